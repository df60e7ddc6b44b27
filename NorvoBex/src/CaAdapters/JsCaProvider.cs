/*
 * Implements a certificate provider on top of CertificateProvider13 that reports a fixed CA type
 * code, an issuer value taken from application settings, and client-side script text. EpClientJS
 * calls GetIssuer on every build, encodes the result as GB2312 bytes and then Base64, and splices
 * that text into lines fetched from a string table. EpClientObj assembles two further table lines.
 * The remaining members return empty values, and ZhengShuType returns a fixed label.
 */
using CaCertificates3;
using System;
using System.Text;

namespace CaAdapters
{
    /// <summary>
    ///制证客户端
    /// </summary>
    internal class JsCaProvider : CaCertificates3.CertificateProvider13
    {
        public override int CAType()
        {
            return 259;
        }
        public override string GetIssuer()
        {
            // A missing key and an empty value both fall through to the fixed literal below, so
            // this method never returns null or empty.
            string topid = System.Configuration.ConfigurationManager.AppSettings["Topaz_CA_appid"];
            if (string.IsNullOrEmpty(topid))
            {
                topid = "YOUR_CA_APP_ID";
            }
            return topid;
        }
        //浙江互信
        public override StringBuilder EpClientJS()
        {
            StringBuilder js = new StringBuilder();
            string appid = GetIssuer();
            // Characters that GB2312 cannot represent are replaced by the encoder's fallback
            // rather than throwing; ASCII maps unchanged, so for example "abc" gives bytes 61 62
            // 63 and the Base64 text "YWJj".
            byte[] bytes = System.Text.Encoding.GetEncoding("GB2312").GetBytes(appid);
            string ConvertStr = Convert.ToBase64String(bytes, 0, bytes.Length);
            js.AppendLine(StringTable.StringTable.GetString2(1224254));
            js.AppendLine(StringTable.StringTable.GetString2(846156));
            // The same Base64 value is embedded twice, here and on the next line, each time
            // between a table prefix and a table suffix.
            js.AppendLine(StringTable.StringTable.GetString2(1224574) + ConvertStr + StringTable.StringTable.GetString2(1225166));
            js.AppendLine(StringTable.StringTable.GetString2(1225616) + ConvertStr + StringTable.StringTable.GetString2(1226208));
            js.AppendLine(StringTable.StringTable.GetString2(1226658));
            js.AppendLine(StringTable.StringTable.GetString2(1227002));
            js.AppendLine(StringTable.StringTable.GetString2(1227348));
            js.AppendLine(StringTable.StringTable.GetString2(1227882));
            js.AppendLine(StringTable.StringTable.GetString2(1228214));
            js.AppendLine(StringTable.StringTable.GetString2(1228548));
            js.AppendLine(StringTable.StringTable.GetString2(1228924));
            js.AppendLine(StringTable.StringTable.GetString2(1229286));
            js.AppendLine(StringTable.StringTable.GetString2(1341398));
            js.AppendLine(StringTable.StringTable.GetString2(1230198));
            js.AppendLine(StringTable.StringTable.GetString2(1230612));
            js.AppendLine(StringTable.StringTable.GetString2(1231034));
            js.AppendLine(StringTable.StringTable.GetString2(1341704));
            js.AppendLine(StringTable.StringTable.GetString2(1035426));
            js.AppendLine(StringTable.StringTable.GetString2(1233652));
            // AppendLine ends each fragment with Environment.NewLine, so the caller receives one
            // fragment per line in append order.
            return js;
        }
        //浙江互信
        public override StringBuilder EpClientObj()
        {
            StringBuilder js = new StringBuilder();
            js.AppendLine(StringTable.StringTable.GetString2(1235036));
            js.AppendLine(StringTable.StringTable.GetString2(1038612));
            return js;
        }
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder rather than null, so callers can call ToString or append
            // without a null check.
            return new StringBuilder(); ;
        }
        public override string EpClientAxdName()
        {
            // Returns an empty string rather than null.
            return "";
        }
        public override string ZhengShuType()
        {
            return "浙江互信";
        }
    }
}
