/*
 * Supplies a CommonCA implementation whose overrides return fixed data without touching a device
 * or prompting a user. The script and object fragments for the web page are built line by line
 * from entries in the shared string table. The type code, PIN check result, certificate type and
 * sign-info pairs are constants. No field changes after construction, so every call returns the
 * same content.
 */
using System.Collections.Generic;
using System.Text;

namespace BrowserPlugin
{
    using StringTable = global::ResourceStrings.StringTable;
    class GenericPluginProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Starts as an empty array and is never reassigned here, so GetProgID always hands back a
        /// zero-length array rather than null.
        /// </summary>
        private string[] m_progIds = new string[0];

        public override int CAType()
        {
            return 276;
        }

        public override string[] GetProgID()
        {
            return m_progIds;
        }

        public override StringBuilder EpClientJS()
        {
            // Each table entry becomes its own line in this fixed order, so the emitted script is
            // these eighteen entries joined by line breaks.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.Get(1126178));
            sb.AppendLine(StringTable.Get(4055156));
            sb.AppendLine(StringTable.Get(4055852));
            sb.AppendLine(StringTable.Get(4056556));
            sb.AppendLine(StringTable.Get(1130462));
            sb.AppendLine(StringTable.Get(1130814));
            sb.AppendLine(StringTable.Get(1131220));
            sb.AppendLine(StringTable.Get(4056804));
            sb.AppendLine(StringTable.Get(1131896));
            sb.AppendLine(StringTable.Get(1132252));
            sb.AppendLine(StringTable.Get(4057216));
            sb.AppendLine(StringTable.Get(1134418));
            sb.AppendLine(StringTable.Get(1134776));
            sb.AppendLine(StringTable.Get(4057528));
            sb.AppendLine(StringTable.Get(4058096));
            sb.AppendLine(StringTable.Get(4058826));
            sb.AppendLine(StringTable.Get(1117554));
            sb.AppendLine(StringTable.Get(273728));
            return sb;
        }

        /// <summary>
        /// 网页端需要嵌入object的部分
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(StringTable.Get(1125176));
            sb.AppendLine(StringTable.Get(4059590));
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return StringTable.Get(70226);
        }

        /// <summary>
        /// Ignores the pin and reports the same code for every input, including null or empty.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Dictionary.Add throws on a repeated key, so the three key entries must stay
            // distinct.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic.Add(StringTable.Get(277746), StringTable.Get(277758));
            dic.Add(StringTable.Get(277770), StringTable.Get(1137252));
            dic.Add(StringTable.Get(280594), StringTable.Get(1139472));

            return dic;
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // A new empty builder is returned on each call, so callers get no extra script from
            // this provider.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

    }


}
