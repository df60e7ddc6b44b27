/*
 * Supplies provider type 0x41: a COM-backed certificate provider with two program identifiers, a
 * decryption call made through reflection on the inherited COM instance, and fixed blocks of
 * client script and object markup taken from the string table. The constructor fills the
 * identifier array once, and GetProgID returns that same array on every call. GetDecryptSK reads
 * the inherited comInstance and certificateId, so both must be set before it is called. The other
 * overrides return constants or newly built values.
 */
using System;
using System.Text;
using System.Collections.Generic;
using NorvoBex;
using App.CaClient;
using Bootstrap;

namespace App.CaClient
{
    class CaClientProvider : CaProviders.ComCertificateProvider
    {
        /// <summary>
        /// Filled once by the constructor; GetProgID returns this array itself, not a copy, so a
        /// caller that writes into it changes what later callers see.
        /// </summary>
        private string[] progIds;
        public CaClientProvider()
        {
            NoOpHelper.Initialize(); progIds = new string[] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(238364) };
        }
        /// <summary>
        /// Type code 0x41 sets this provider apart from LegacyCaProvider, which reports 0x40.
        /// </summary>
        public override int CAType() { return 0x41; }
        public override string[] GetProgID() { return this.progIds; }
        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                // Calls a method named by a table string on the COM object, passing the
                // certificate id and the encrypted key. The result is returned as text; a null
                // result makes ToString throw, and that exception is caught below.
                object instance = comInstance; return instance.GetType().InvokeMember(StringTable.StringTable.GetString2(223216), System.Reflection.BindingFlags.InvokeMethod, null, comInstance, new object[] { certificateId, encryptedKey }).ToString();
            }
            catch (Exception ex)
            {
                // Any failure, from the COM call or from a null result, is logged with its message
                // and stack trace, so the empty string is the caller's only sign of failure.
                ShowLog(StringTable.StringTable.GetString2(223270) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(223300) + ex.StackTrace);
                return "";
            }
        }
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Both variants include entries 223364 and 224012 near the top and end with the same
            // seven entries, starting at 227874; the custom layout adds one leading line of its
            // own.
            if (UseCustomLayOut)
            {
                sb.AppendLine(StringTable.StringTable.GetString2(223328));
                sb.AppendLine(StringTable.StringTable.GetString2(223364));
                sb.AppendLine(StringTable.StringTable.GetString2(224012));
                sb.AppendLine(StringTable.StringTable.GetString2(224164));
                sb.AppendLine(StringTable.StringTable.GetString2(224742));
                sb.AppendLine(StringTable.StringTable.GetString2(225124));
                sb.AppendLine(StringTable.StringTable.GetString2(225490));
                sb.AppendLine(StringTable.StringTable.GetString2(225866));
                sb.AppendLine(StringTable.StringTable.GetString2(226124));
                sb.AppendLine(StringTable.StringTable.GetString2(226696));
                sb.AppendLine(StringTable.StringTable.GetString2(226956));
                sb.AppendLine(StringTable.StringTable.GetString2(227504));
                sb.AppendLine(StringTable.StringTable.GetString2(227874));
                sb.AppendLine(StringTable.StringTable.GetString2(228290));
                sb.AppendLine(StringTable.StringTable.GetString2(228758));
                sb.AppendLine(StringTable.StringTable.GetString2(229226));
                sb.AppendLine(StringTable.StringTable.GetString2(229764));
                sb.AppendLine(StringTable.StringTable.GetString2(230220));
                sb.AppendLine(StringTable.StringTable.GetString2(230652));
            }
            else
            {
                sb.AppendLine(StringTable.StringTable.GetString2(223364));
                sb.AppendLine(StringTable.StringTable.GetString2(224012));
                sb.AppendLine(StringTable.StringTable.GetString2(230896));
                sb.AppendLine(StringTable.StringTable.GetString2(231552));
                sb.AppendLine(StringTable.StringTable.GetString2(231990));
                sb.AppendLine(StringTable.StringTable.GetString2(232438));
                sb.AppendLine(StringTable.StringTable.GetString2(232892));
                sb.AppendLine(StringTable.StringTable.GetString2(233238));
                sb.AppendLine(StringTable.StringTable.GetString2(233872));
                sb.AppendLine(StringTable.StringTable.GetString2(234210));
                sb.AppendLine(StringTable.StringTable.GetString2(234820));
                sb.AppendLine(StringTable.StringTable.GetString2(227874));
                sb.AppendLine(StringTable.StringTable.GetString2(228290));
                sb.AppendLine(StringTable.StringTable.GetString2(228758));
                sb.AppendLine(StringTable.StringTable.GetString2(229226));
                sb.AppendLine(StringTable.StringTable.GetString2(229764));
                sb.AppendLine(StringTable.StringTable.GetString2(230220));
                sb.AppendLine(StringTable.StringTable.GetString2(230652));
            }
            return sb;
        }
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // The same two lines are returned whatever the layout setting.
            sb.AppendLine(StringTable.StringTable.GetString2(235314));
            sb.AppendLine(StringTable.StringTable.GetString2(235544));
            return sb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder();
        }
        public override int CheckUserPin(String PinValue)
        {
            // Reports 2 for any PIN, including null or empty, without reading it.
            return 2;
        }
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so a caller's changes never reach later
            // calls. The keys match those of LegacyCaProvider; the second and third values belong
            // to this provider.
            return new Dictionary<string, string>
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920)},
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(235748) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(238016) },
            };
        }
    }
}
