// The sign page's INI reader (ShowSignPage.Bizlogic.Ini), defined nowhere in the parts: the
// shortest that Startup.ReadConfigure calls, on 014's ZaldaLio.Common.Ini. It reads the
// checker's INI file, DetectionContext.IniPath (the setting "MessageObject.ConfigIni", default
// Config.ini in the start folder).
using System.Collections.Generic;
using MessageObject;

namespace ShowSignPage.Bizlogic
{
    internal class Ini : ZaldaLio.Common.Ini
    {
        public Ini() : base(DetectionContext.IniPath)
        {
        }

        /// <summary>The value of key in section, or null when the file has none.</summary>
        public object GetValue(string section, string key)
        {
            return GetValue(section, key, null);
        }

        /// <summary>The section's keys and values (empty when the file has no such section).</summary>
        public Dictionary<string, string> GetDicts(string section)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string key in GetEntryNames(section) ?? new string[0])
            {
                values[key] = (string)GetValue(section, key, "");
            }
            return values;
        }
    }
}
