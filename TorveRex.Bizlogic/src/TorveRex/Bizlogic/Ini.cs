using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TorveRex.Bizlogic.Profile;
using ZaldaLio.Common;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// An INI file ("[section]" lines, then "entry=value" lines), as IProfile describes it
    /// (written for the build: the first commit uses Bizlogic.Ini in FileViewHistory,
    /// OptimizationHelper and ResourceCulture but holds no copy). Every read and write goes to the
    /// file, so two instances on one file see each other's changes. Changing fires before a change
    /// and may cancel it; Changed fires after it.
    /// </summary>
    public class Ini : IProfile
    {
        private string m_Name;

        public Ini()
        {
            m_Name = DefaultName;
        }

        public Ini(string fileName)
        {
            m_Name = fileName;
        }

        public Ini(Ini ini)
        {
            m_Name = ini.m_Name;
            ReadOnly = ini.ReadOnly;
        }

        public event ProfileChangingHandler Changing;
        public event ProfileChangedHandler Changed;

        public string Name
        {
            get { return m_Name; }
            set
            {
                if (ReadOnly) throw new InvalidOperationException("Ini: the profile is read-only");
                if (!RaiseChanging(ProfileChangeType.Name, null, null, value)) return;
                m_Name = value;
                RaiseChanged(ProfileChangeType.Name, null, null, value);
            }
        }

        /// <summary>The executing program's config file name with ".ini" in place of ".config".</summary>
        public string DefaultName
        {
            get
            {
                string config = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile ?? "";
                return config.EndsWith(".config", StringComparison.OrdinalIgnoreCase)
                    ? config.Substring(0, config.Length - ".config".Length) + ".ini"
                    : config + ".ini";
            }
        }

        public bool ReadOnly { get; set; }

        public object Clone()
        {
            return new Ini(this);
        }

        public IReadOnlyProfile CloneReadOnly()
        {
            Ini ini = new Ini(this);
            ini.ReadOnly = true;
            return ini;
        }

        private bool RaiseChanging(ProfileChangeType type, string section, string entry, object value)
        {
            if (Changing == null) return true;
            ProfileChangingArgs e = new ProfileChangingArgs(type, section, entry, value);
            Changing(this, e);
            return !e.Cancel;
        }

        private void RaiseChanged(ProfileChangeType type, string section, string entry, object value)
        {
            if (Changed != null)
                Changed(this, new ProfileChangedArgs(type, section, entry, value));
        }

        private List<string> ReadLines()
        {
            return File.Exists(m_Name) ? File.ReadAllLines(m_Name, Encoding.Default).ToList() : new List<string>();
        }

        private void WriteLines(List<string> lines)
        {
            File.WriteAllLines(m_Name, lines, Encoding.Default);
        }

        private static bool IsSection(string line, out string name)
        {
            string t = line.Trim();
            name = t.Length > 1 && t[0] == '[' && t[t.Length - 1] == ']' ? t.Substring(1, t.Length - 2).Trim() : null;
            return name != null;
        }

        /// <summary>The line index of [section], or -1.</summary>
        private static int FindSection(List<string> lines, string section)
        {
            string name;
            for (int i = 0; i < lines.Count; i++)
                if (IsSection(lines[i], out name) && string.Equals(name, section, StringComparison.OrdinalIgnoreCase))
                    return i;
            return -1;
        }

        /// <summary>The index after the last line of the section that starts at <paramref name="start"/>.</summary>
        private static int SectionEnd(List<string> lines, int start)
        {
            string name;
            int i = start + 1;
            while (i < lines.Count && !IsSection(lines[i], out name)) i++;
            return i;
        }

        private static int FindEntry(List<string> lines, string section, string entry)
        {
            int start = FindSection(lines, section);
            if (start < 0) return -1;
            int end = SectionEnd(lines, start);
            for (int i = start + 1; i < end; i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0 && string.Equals(lines[i].Substring(0, eq).Trim(), entry, StringComparison.OrdinalIgnoreCase))
                    return i;
            }
            return -1;
        }

        /// <summary>The entry's text, or null when the section or entry is missing.</summary>
        public object GetValue(string section, string entry)
        {
            List<string> lines = ReadLines();
            int i = FindEntry(lines, section, entry);
            return i < 0 ? null : lines[i].Substring(lines[i].IndexOf('=') + 1).Trim();
        }

        public string GetValue(string section, string entry, string defaultValue)
        {
            object value = GetValue(section, entry);
            return value == null ? defaultValue : value.ToString();
        }

        public int GetValue(string section, string entry, int defaultValue)
        {
            int result;
            object value = GetValue(section, entry);
            return value != null && int.TryParse(value.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public double GetValue(string section, string entry, double defaultValue)
        {
            double result;
            object value = GetValue(section, entry);
            return value != null && double.TryParse(value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out result) ? result : defaultValue;
        }

        public bool GetValue(string section, string entry, bool defaultValue)
        {
            object value = GetValue(section, entry);
            if (value == null) return defaultValue;
            string s = value.ToString().Trim();
            bool b;
            if (bool.TryParse(s, out b)) return b;
            int n;
            return int.TryParse(s, out n) ? n != 0 : defaultValue;
        }

        public bool HasEntry(string section, string entry)
        {
            return FindEntry(ReadLines(), section, entry) >= 0;
        }

        public bool HasSection(string section)
        {
            return FindSection(ReadLines(), section) >= 0;
        }

        public string[] GetEntryNames(string section)
        {
            List<string> lines = ReadLines();
            int start = FindSection(lines, section);
            if (start < 0) return null;
            int end = SectionEnd(lines, start);
            List<string> names = new List<string>();
            for (int i = start + 1; i < end; i++)
            {
                int eq = lines[i].IndexOf('=');
                if (eq > 0) names.Add(lines[i].Substring(0, eq).Trim());
            }
            return names.ToArray();
        }

        public string[] GetSectionNames()
        {
            string name;
            List<string> names = new List<string>();
            foreach (string line in ReadLines())
                if (IsSection(line, out name)) names.Add(name);
            return names.ToArray();
        }

        /// <summary>One table per section, with one row per entry (columns "Entry" and "Value").</summary>
        public DataSet GetDataSet()
        {
            DataSet ds = new DataSet(Path.GetFileNameWithoutExtension(m_Name));
            foreach (string section in GetSectionNames())
            {
                DataTable dt = ds.Tables.Add(section);
                dt.Columns.Add("Entry");
                dt.Columns.Add("Value");
                foreach (string entry in GetEntryNames(section))
                    dt.Rows.Add(entry, GetValue(section, entry));
            }
            return ds;
        }

        public void SetDataSet(DataSet ds)
        {
            foreach (DataTable dt in ds.Tables)
                foreach (DataRow row in dt.Rows)
                    SetValue(dt.TableName, row["Entry"].ToString(), row["Value"]);
        }

        public void SetValue(string section, string entry, object value)
        {
            if (value == null)
            {
                RemoveEntry(section, entry);
                return;
            }
            if (ReadOnly) throw new InvalidOperationException("Ini: the profile is read-only");
            if (!RaiseChanging(ProfileChangeType.SetValue, section, entry, value)) return;
            List<string> lines = ReadLines();
            string line = entry + "=" + Convert.ToString(value, CultureInfo.InvariantCulture);
            int i = FindEntry(lines, section, entry);
            if (i >= 0)
                lines[i] = line;
            else
            {
                int start = FindSection(lines, section);
                if (start < 0)
                {
                    lines.Add("[" + section + "]");
                    lines.Add(line);
                }
                else
                {
                    int end = SectionEnd(lines, start);
                    while (end > start + 1 && lines[end - 1].Trim().Length == 0) end--;
                    lines.Insert(end, line);
                }
            }
            WriteLines(lines);
            RaiseChanged(ProfileChangeType.SetValue, section, entry, value);
        }

        public void RemoveEntry(string section, string entry)
        {
            if (ReadOnly) throw new InvalidOperationException("Ini: the profile is read-only");
            List<string> lines = ReadLines();
            int i = FindEntry(lines, section, entry);
            if (i < 0) return;
            if (!RaiseChanging(ProfileChangeType.RemoveEntry, section, entry, null)) return;
            lines.RemoveAt(i);
            WriteLines(lines);
            RaiseChanged(ProfileChangeType.RemoveEntry, section, entry, null);
        }

        public void RemoveSection(string section)
        {
            if (ReadOnly) throw new InvalidOperationException("Ini: the profile is read-only");
            List<string> lines = ReadLines();
            int start = FindSection(lines, section);
            if (start < 0) return;
            if (!RaiseChanging(ProfileChangeType.RemoveSection, section, null, null)) return;
            lines.RemoveRange(start, SectionEnd(lines, start) - start);
            WriteLines(lines);
            RaiseChanged(ProfileChangeType.RemoveSection, section, null, null);
        }
    }
}
