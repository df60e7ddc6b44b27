/*
 * Supplies a CommonCA provider of type 293 that mostly emits client-side page code built from
 * string table entries. EpClientJS reads a server address from the application's appSettings,
 * falls back to a table default when it is missing or empty, and splices it into the generated
 * script. EpClientJS4JS builds its output from the current web request's application path, so it
 * needs an active HttpContext. Other members return fixed values, such as the ProgID pair, the
 * signing info map and the PIN check result.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace CaProviders
{
    class AppSettingsCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set once by the constructor from two string table entries.
        /// </summary>
        string[] progIds;

        public override int CAType()
        {
            return 293;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        public override StringBuilder EpClientJS() //使用COM控件的js代码
        {
            string ocxServerIpAndPort = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2792706)];
            // A missing or empty appSettings value falls back to the default address from the
            // string table.
            if (string.IsNullOrEmpty(ocxServerIpAndPort))
            {
                ocxServerIpAndPort = StringTable.StringTable.GetString2(2792744);
            }

            StringBuilder sbHTML = new StringBuilder();
            sbHTML.AppendLine(StringTable.StringTable.GetString2(199042));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2797436));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2797836));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2804976));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2805424));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2799242));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2612186));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2799600));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2800438));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(434806));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2800832));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2801362));
            // The only line of the script that depends on configuration; the rest is fixed table
            // text.
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2801612) + ocxServerIpAndPort + StringTable.StringTable.GetString2(2801848));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2802712));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2803136));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(118890));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2805728));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2806144));
            sbHTML.AppendLine(StringTable.StringTable.GetString2(2804214));
            return sbHTML;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sbHTML2 = new StringBuilder();
            // The object markup comes entirely from two table strings.
            sbHTML2.AppendLine(StringTable.StringTable.GetString2(2804438));
            sbHTML2.AppendLine(StringTable.StringTable.GetString2(2804654));
            return sbHTML2;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbHTML = new StringBuilder();
            // HttpContext.Current is null outside a request, so calling this without one throws
            // NullReferenceException.
            string apppath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            sbHTML.AppendLine(StringTable.StringTable.GetString2(188918) + apppath + StringTable.StringTable.GetString2(2804878));
            return sbHTML;
        }

        public override int GetCerType()
        {
            return 0;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed pairs of table strings.
            return new Dictionary<string, string>
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2615668) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2619600) },
            };
        }

        public override int CheckUserPin(string userpin)
        {
            // Returns 1 for every PIN without checking it.
            return 1;
        }

        public AppSettingsCaProvider()
        {
            // GetProgID returns this same two-element array.
            progIds = new string[2] { StringTable.StringTable.GetString2(554286), StringTable.StringTable.GetString2(299186) };
        }
    }
}
