/*
 * Supplies the script text and signing metadata for provider type 250 by overriding members of
 * CertificateAuthorityClient6. EpClientJS reads an address from configuration, falls back to a
 * table default, and places it between fixed StringTable fragments. EpClientObj and T_SignInfo
 * return only fixed table values. Each call builds a new object, and the members share no state.
 */
using System.Text;
using System.Configuration;
using System.Collections.Generic;

namespace App.LegacyClientScripts
{
    class LegacyClientScriptProvider : App.ScriptBase2.CertificateAuthorityClient6
    {
        /// <summary>
        /// Fixed identifier for this provider. Unlike the type-308 builder, this EpClientJS does
        /// not write the number into its script.
        /// </summary>
        public override int CAType()
        {
            return 250;
        }

        public override StringBuilder EpClientJS()
        {
            // The table default below is used when the setting is absent, which makes AppSettings
            // return null, or when it is empty.
            string URL6 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1600580)];
            if (string.IsNullOrEmpty(URL6))
            {
                URL6 = StringTable.StringTable.GetString2(1600612);
            }
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(199042));
            script.AppendLine(StringTable.StringTable.GetString2(271666));
            script.AppendLine(StringTable.StringTable.GetString2(278404));
            script.AppendLine(StringTable.StringTable.GetString2(272748));
            script.AppendLine(StringTable.StringTable.GetString2(273186));
            // This line and two similar ones below each place URL6 twice between three fragments,
            // so a single setting change updates six spots in the output.
            script.AppendLine(StringTable.StringTable.GetString2(1452288) + URL6 + StringTable.StringTable.GetString2(1601176) + URL6 + StringTable.StringTable.GetString2(1601334));
            script.AppendLine(StringTable.StringTable.GetString2(273630));
            script.AppendLine(StringTable.StringTable.GetString2(1358264) + URL6 + StringTable.StringTable.GetString2(999404) + URL6 + StringTable.StringTable.GetString2(1383246));
            script.AppendLine(StringTable.StringTable.GetString2(274422));
            script.AppendLine(StringTable.StringTable.GetString2(1452956) + URL6 + StringTable.StringTable.GetString2(1601176) + URL6 + StringTable.StringTable.GetString2(1601682));
            script.AppendLine(StringTable.StringTable.GetString2(274794));
            script.AppendLine(StringTable.StringTable.GetString2(268986));
            script.AppendLine(StringTable.StringTable.GetString2(269392));
            script.AppendLine(StringTable.StringTable.GetString2(269676));
            script.AppendLine(StringTable.StringTable.GetString2(1602026));
            script.AppendLine(StringTable.StringTable.GetString2(1602276));
            return script;
        }

        /// <summary>
        /// Returns five fixed lines and takes in no configured or request values.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine(StringTable.StringTable.GetString2(275236));
            script.AppendLine(StringTable.StringTable.GetString2(275464));
            script.AppendLine(StringTable.StringTable.GetString2(275688));
            script.AppendLine(StringTable.StringTable.GetString2(275910));
            script.AppendLine(StringTable.StringTable.GetString2(265148));
            return script;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Holds three pairs, with keys and values both taken from the table. The initializer
            // calls Add, which throws ArgumentException if two keys resolve to the same string. A
            // new dictionary is built on each call, so callers can change it without affecting
            // later results.
            Dictionary<string, string> jsInfo = new Dictionary<string, string> { 
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) }
                , { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1602946) }
                , { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1605438) }
            };
            return jsInfo;
        }
    }
}
