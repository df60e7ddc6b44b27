using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ZaldaLio.Common
{
    /// <summary>
    /// INI 文件：[节] 下的 键=值。每次读写都直接读写文件。
    /// </summary>
    public class Ini
    {
        private readonly string fileName;

        public Ini(string fileName)
        {
            this.fileName = fileName;
        }

        public string Name
        {
            get { return fileName; }
        }

        /// <summary>
        /// 取值；节或键不存在时返回 defaultValue。
        /// </summary>
        public object GetValue(string section, string entry, object defaultValue)
        {
            List<string> lines = ReadLines();
            int index = FindEntry(lines, section, entry);
            if (index < 0)
            {
                return defaultValue;
            }
            string line = lines[index];
            return line.Substring(line.IndexOf('=') + 1).Trim();
        }

        /// <summary>
        /// 设值；节或键不存在时新增。
        /// </summary>
        public void SetValue(string section, string entry, object value)
        {
            List<string> lines = ReadLines();
            string line = entry + "=" + (value == null ? "" : value.ToString());
            int index = FindEntry(lines, section, entry);
            if (index >= 0)
            {
                lines[index] = line;
            }
            else
            {
                int sectionIndex = FindSection(lines, section);
                if (sectionIndex < 0)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(line);
                }
                else
                {
                    int end = SectionEnd(lines, sectionIndex);
                    lines.Insert(end, line);
                }
            }
            WriteLines(lines);
        }

        /// <summary>
        /// 删除节下的键。
        /// </summary>
        public void RemoveEntry(string section, string entry)
        {
            List<string> lines = ReadLines();
            int index = FindEntry(lines, section, entry);
            if (index >= 0)
            {
                lines.RemoveAt(index);
                WriteLines(lines);
            }
        }

        /// <summary>
        /// 节下所有键名；节不存在时为 null。
        /// </summary>
        public string[] GetEntryNames(string section)
        {
            List<string> lines = ReadLines();
            int sectionIndex = FindSection(lines, section);
            if (sectionIndex < 0)
            {
                return null;
            }
            List<string> names = new List<string>();
            int end = SectionEnd(lines, sectionIndex);
            for (int i = sectionIndex + 1; i < end; i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0 && !IsComment(lines[i]))
                {
                    names.Add(lines[i].Substring(0, eq).Trim());
                }
            }
            return names.ToArray();
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(fileName))
            {
                return new List<string>();
            }
            return new List<string>(File.ReadAllLines(fileName, Encoding.Default));
        }

        private void WriteLines(List<string> lines)
        {
            File.WriteAllLines(fileName, lines.ToArray(), Encoding.Default);
        }

        private static bool IsComment(string line)
        {
            string t = line.TrimStart();
            return t.StartsWith(";") || t.StartsWith("#");
        }

        private static int FindSection(List<string> lines, string section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string t = lines[i].Trim();
                if (t.StartsWith("[") && t.EndsWith("]") &&
                    string.Equals(t.Substring(1, t.Length - 2).Trim(), section, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }

        private static int SectionEnd(List<string> lines, int sectionIndex)
        {
            int i = sectionIndex + 1;
            while (i < lines.Count && !lines[i].Trim().StartsWith("["))
            {
                i++;
            }
            // New entries go after the last non-empty line of the section.
            while (i - 1 > sectionIndex && lines[i - 1].Trim() == "")
            {
                i--;
            }
            return i;
        }

        private static int FindEntry(List<string> lines, string section, string entry)
        {
            int sectionIndex = FindSection(lines, section);
            if (sectionIndex < 0)
            {
                return -1;
            }
            int end = SectionEnd(lines, sectionIndex);
            for (int i = sectionIndex + 1; i < end; i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0 && !IsComment(lines[i]) &&
                    string.Equals(lines[i].Substring(0, eq).Trim(), entry, StringComparison.OrdinalIgnoreCase))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
