/*
 * Keeps the program's options in settings.ini in the program folder, reading or writing the file
 * through ZCore.INI on every property access with no copy held in memory. A missing key gives the
 * default passed to Read. A fresh install therefore runs with a 10 minute ringing time, random
 * play off, no custom music folder and language "0". Autostart is kept apart, as a shortcut file
 * in the user's Startup folder.
 */
using System;
using System.IO;

namespace ALARM_CLOCK_WPF
{
    public static class Settings
    {
        static string path = System.AppDomain.CurrentDomain.BaseDirectory + "\\settings.ini";
        public static bool Music_IsFirstTime
        {
            get
            {
                // bool.Parse accepts "True" or "False" in any case and throws on other text.
                return bool.Parse(ZCore.INI.Read(path, "Music", "FirstTime", "true"));
            }
            set
            {
                ZCore.INI.Write(path, "Music", "FirstTime", value.ToString());
            }
        }
        public static string Music_MusicDirPath
        {
            get
            {
                string path = Music_CustomPath;
                // A custom folder that is unset or no longer exists falls back to the Music folder
                // beside the program; both results end with a backslash, so a file name can be
                // appended directly.
                if (path == "" || !Directory.Exists(path))
                {
                    return System.AppDomain.CurrentDomain.BaseDirectory + "\\Music\\";
                }
                else return path;
            }
        }
        public static string Music_DefaultMusicFile
        {
            get
            {
                return System.AppDomain.CurrentDomain.BaseDirectory + "\\Music\\Default.mp3";
            }
        }
        public static int Alarm_Duration
        {
            get
            {
                // Text that is not a whole number makes int.Parse throw.
                return int.Parse(ZCore.INI.Read(path, "Alarm", "Timeout", "10"));
            }
            set
            {
                ZCore.INI.Write(path, "Alarm", "Timeout", value.ToString());
            }
        }
        public static bool RandomPlayAllMusics
        {
            get
            {
                // Only the exact text "True", which bool.ToString writes, reads as true; "true"
                // reads as false.
                return ZCore.INI.Read(path, "Music", "RandomPlayAllMusics", bool.FalseString) == bool.TrueString ? true : false;
            }
            set
            {
                ZCore.INI.Write(path, "Music", "RandomPlayAllMusics", value.ToString());
            }
        }
        public static bool IsAutoStartup
        {
            get
            {
                string lnk = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\LittleAlarmClock.lnk";
                return File.Exists(lnk);
            }
            set
            {
                string lnk = Environment.GetFolderPath(Environment.SpecialFolder.Startup) + "\\LittleAlarmClock.lnk";
                if (value)
                {
                    // The shortcut starts the program minimized with -autorun.
                    ZCore.ZShortcut.Create(lnk, System.AppDomain.CurrentDomain.BaseDirectory + "LittleAlarmClock.exe", ZCore.ZShortcut.WindowStyle.Minimized, "-autorun", "Little Alarm Clock");
                }
                else
                {
                    try
                    {
                        File.Delete(lnk);
                    }
                    catch { };
                }
            }
        }
        public static string Language
        {
            get
            {
                return ZCore.INI.Read(path, "Language", "Lang", "0");
            }
            set
            {
                ZCore.INI.Write(path, "Language", "Lang", value);
            }
        }

        public static string Music_CustomPath
        {
            get
            {
                string path = ZCore.INI.Read(
                    Settings.path,
                    "Music", "CustomMusicPath", "");
                // The backslash is added on reading only, so "C:\Songs" is stored as written and
                // read back as "C:\Songs\".
                if (path != "")
                {
                    if (!path.EndsWith(@"\"))
                        path += @"\";
                }
                return path;
            }
            set
            {
                ZCore.INI.Write(
                    Settings.path,
                    "Music", "CustomMusicPath", value);
            }
        }
    }
}
