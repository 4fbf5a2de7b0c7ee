/*
 * Stores the alarm clock's settings as key/value pairs in an INI file in the application folder,
 * using the Win32 profile-string functions, and keeps one flag as a registry value under
 * HKEY_LOCAL_MACHINE. Each getter passes a section, a key and a default from StringTable to
 * ReadValue and converts the text it gets back. Each setter writes value.ToString() through
 * WriteValue. No property caches anything, so every access goes to the file or the registry, and
 * edits made outside the program show up on the next read.
 */
using ALARM_CLOCK_WPF;
using Microsoft.Win32;
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Runtime.CompilerServices;

namespace ALARM_CLOCK_WPF
{
    public static class SettingsClass
    {
        /// <summary>
        /// Full INI path, set once by the static constructor before any property runs, and shared
        /// by every read and write.
        /// </summary>
        private static string iniFilePath;

        [MethodImpl(MethodImplOptions.NoInlining)]
        static SettingsClass()
        {
            iniFilePath = AppDomain.CurrentDomain.BaseDirectory + StringTable.Get(1534);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReadValue(string section, string key, string defaultValue, string filePath)
        {
            // The capacity matches the size argument, so the API copies at most 1023 characters
            // plus a terminator and longer values come back truncated.
            StringBuilder stringBuilder = new StringBuilder(1024);
            // A failure of the native call is swallowed and leaves the builder empty, so callers
            // get an empty string rather than the default.
            try
            {
                GetPrivateProfileString(section, key, defaultValue, stringBuilder, 1024, filePath);
            }
            catch
            {
            }
            // When the section or key is missing, the API copies defaultValue into the buffer, so
            // the default is returned.
            return stringBuilder.ToString();
        }

        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        private static extern long WriteValue(string section, string key, string value, string filePath);

        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        private static extern int GetPrivateProfileString(string section, string key, string defaultValue, StringBuilder result, int size, string filePath);

        public static bool Music_IsFirstTime
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
              
                // Convert.ToBoolean accepts only "True" or "False", ignoring case and surrounding
                // whitespace, and throws FormatException for anything else, including an empty
                // result.
                return Convert.ToBoolean(ReadValue(StringTable.Get(654), StringTable.Get(668), StringTable.Get(690), iniFilePath));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
               
                WriteValue(StringTable.Get(702), StringTable.Get(716), value.ToString(), iniFilePath);
            }
        }
        public static string Music_MusicDirPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
              
                string path = Music_CustomPath;
                // An empty custom path and a path to a folder that no longer exists both fall back
                // to the built-in music folder.
                if (path == string.Empty || !Directory.Exists(path))
                {
                    return (AppDomain.CurrentDomain.BaseDirectory + StringTable.Get(738));
                }
                return path;
            }
        }
        public static string Music_DefaultMusicFile
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
           
                return (AppDomain.CurrentDomain.BaseDirectory + StringTable.Get(756));
            }
        }
        public static int Alarm_Duration
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
               
                // int.Parse throws FormatException for non-numeric text and OverflowException for
                // values outside the Int32 range.
                return int.Parse(ReadValue(StringTable.Get(796), StringTable.Get(810), StringTable.Get(828), iniFilePath));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                WriteValue(StringTable.Get(836), StringTable.Get(850), value.ToString(), iniFilePath);
            }
        }
        public static bool RandomPlayAllMusics
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The comparison is exact and case-sensitive against "True", so "true" reads as
                // false, and a missing key yields the "False" default.
                return (ReadValue(StringTable.Get(868), StringTable.Get(882), bool.FalseString, iniFilePath) != bool.TrueString) ? false : true;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                WriteValue(StringTable.Get(924), StringTable.Get(938), value.ToString(), iniFilePath);
            }
        }
        public static bool isAutoStartup
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                bool flag;
                RegistryKey registryKey = null;
                registryKey = Registry.LocalMachine.OpenSubKey(StringTable.Get(1226));
                if (registryKey == null)
                {
                    flag = false;
                }
                else
                {
                    string value = StringTable.Get(1320);
                    // Only the presence of the value counts; its contents are not compared with
                    // the current executable path.
                    flag = registryKey.GetValue(value) != null;
                    registryKey.Close();
                }
                return flag;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                RegistryKey registryKey = null;
                // The key is opened writable because SetValue and DeleteValue need write access,
                // and it is created if it is absent.
                registryKey = Registry.LocalMachine.OpenSubKey(StringTable.Get(980), true);
                if (registryKey == null)
                {
                    registryKey = Registry.LocalMachine.CreateSubKey(StringTable.Get(1074));
                }
                string str = Assembly.GetExecutingAssembly().Location + StringTable.Get(1168);
                string name = StringTable.Get(1190);
                if (value)
                {
                    registryKey.SetValue(name, str);
                }
                else
                {
                    // Passing false makes deletion a no-op when the value does not exist, so
                    // switching the flag off twice does not throw.
                    registryKey.DeleteValue(name, false);
                }
                if (registryKey != null)
                {
                    registryKey.Close();
                }
            }
        }
        public static string language
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return ReadValue(StringTable.Get(1356), StringTable.Get(1376), StringTable.Get(1388), iniFilePath);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                WriteValue(StringTable.Get(1394), StringTable.Get(1414), value, iniFilePath);
            }
        }
        public static string Music_CustomPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                string str = ReadValue(StringTable.Get(1426), StringTable.Get(1440), "", iniFilePath);
                // An empty value stays empty so Music_MusicDirPath can detect that no custom path
                // is set; otherwise the suffix is appended unless the text already ends with the
                // checked string.
                if (str != "" && !str.EndsWith(StringTable.Get(1474)))
                {
                    str = str + StringTable.Get(1480);
                }
                return str;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                WriteValue(StringTable.Get(1486), StringTable.Get(1500), value, iniFilePath);
            }
        }
    }
}
