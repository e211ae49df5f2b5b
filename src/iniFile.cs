using System;
using System.IO;
using System.Text;

namespace ElnoDor
{
    /// <summary>
    /// Reads an ini file of [section] and key=value lines.
    /// </summary>
    class iniFile
    {
        private string path;

        public iniFile(string INIPath)
        {
            path = INIPath;
        }
        public bool ExistINIFile()
        {
            return File.Exists(path);
        }
        //读取键值，找不到时为空
        public string IniReadValue(string Section, string Key)
        {
            string section = "";
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string l = line.Trim();
                int eq = l.IndexOf('=');
                if (l.StartsWith("[") && l.EndsWith("]"))
                {
                    section = l.Substring(1, l.Length - 2).Trim();
                }
                else if (eq > 0 && string.Equals(section, Section, StringComparison.OrdinalIgnoreCase) && string.Equals(l.Substring(0, eq).Trim(), Key, StringComparison.OrdinalIgnoreCase))
                {
                    return l.Substring(eq + 1).Trim();
                }
            }
            return "";
        }
    }
}
