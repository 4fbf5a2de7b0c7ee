// Stand-in for ZCore, an outside library that can't be had here: only the members this program
// calls, written from their callers. The Windows shell's .lnk writer is not rebuilt: a shortcut is
// a small text file naming its target.
using System;
using System.Collections.Generic;
using System.IO;

namespace ZCore
{
    /// <summary>
    /// Reads and writes an INI file of "[section]" lines, each followed by its "key=value" lines.
    /// </summary>
    public static class INI
    {
        /// <summary>
        /// Gives the value, or defaultValue when the file, the section or the key is missing.
        /// </summary>
        public static string Read(string path, string section, string key, string defaultValue)
        {
            if (!File.Exists(path))
                return defaultValue;
            List<string> lines = new List<string>(File.ReadAllLines(path));
            int end;
            int i = Find(lines, section, key, out end);
            return i < 0 ? defaultValue : lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// Changes the key in place, or adds it at the end of its section; the section and the file
        /// are added when missing.
        /// </summary>
        public static void Write(string path, string section, string key, string value)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            int end;
            int i = Find(lines, section, key, out end);
            if (i >= 0)
                lines[i] = key + "=" + value;
            else if (end >= 0)
                lines.Insert(end, key + "=" + value);
            else
            {
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            File.WriteAllLines(path, lines);
        }

        /// <summary>
        /// Gives the index of the key's line in the section, or -1. end is the index just past the
        /// section's last line, or -1 when there is no such section.
        /// </summary>
        static int Find(List<string> lines, string section, string key, out int end)
        {
            end = -1;
            bool inSection = false;
            for (int i = 0; i < lines.Count; i++)
            {
                string text = lines[i].Trim();
                if (text.StartsWith("["))
                    inSection = text == "[" + section + "]";
                else if (inSection && text.Contains("=") && text.Substring(0, text.IndexOf('=')).Trim() == key)
                    return i;
                if (inSection)
                    end = i + 1;
            }
            return -1;
        }
    }

    public static class ZString
    {
        /// <summary>
        /// The number left-padded with zeros to width digits, e.g. 7 and 2 give "07".
        /// </summary>
        public static string FillZero(int number, int width)
        {
            return number.ToString().PadLeft(width, '0');
        }
    }

    public static class ZShortcut
    {
        public enum WindowStyle
        {
            Minimized
        }

        /// <summary>
        /// Writes the shortcut at linkPath as a text file holding the target and its arguments.
        /// </summary>
        public static void Create(string linkPath, string targetPath, WindowStyle windowStyle, string arguments, string description)
        {
            File.WriteAllText(linkPath, "\"" + targetPath + "\" " + arguments + Environment.NewLine);
        }
    }
}
