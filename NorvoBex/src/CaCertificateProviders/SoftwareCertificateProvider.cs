/*
 * Implements a certificate provider whose signer and encryptor components are reached only through
 * reflection, with every method name, log prefix and script line looked up by number from the
 * string table. GetCertUnitName asks the signer for a name and, if that comes back empty, cuts one
 * out of a second signer value. GetEncryptSK either exports from the file at cpath, when that file
 * exists, or fetches by csn alone, pulls a certificate out of the result and writes it to disk.
 * The client script and object builders emit fixed line sequences. The remaining overrides return
 * constants.
 */
using System;
using System.Text;
using NorvoBex;
using System.Reflection;
using System.IO;
using CaProviderBaseLib;
using CaCertificateProviders;
using StringTable;
using App.ScriptBase2;
using System.Timers;

namespace CaCertificateProviders
{
    /// <summary>
    ///虚拟证书
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class SoftwareCertificateProvider : CertificateAuthorityClient6
    {
        public override int CAType()
        {
            return 60;
        }

        public override string GetCertUnitName()
        {
            try
            {
                // The method is found by name on the runtime type of SignerComponent and called
                // with no arguments; a null return makes ToString throw, which the catch turns
                // into "".
                string CN = SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105038), BindingFlags.InvokeMethod, null, SignerComponent, new object[] { }).ToString();
                if (CN == "")
                {
                    CN = SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105182), BindingFlags.InvokeMethod, null, SignerComponent, null).ToString();
                    // Keeps the text after the first '=' of the first comma-separated part, up to
                    // any '('; for "X=Unit A(01),Y=Z" this gives "Unit A". A first part without
                    // '=' throws IndexOutOfRangeException, so the method logs and returns "".
                    CN = CN.Split(',')[0].Split('=')[1].Split('(')[0].ToString();
                }
                return CN;
            }
            catch (Exception ex)
            {
                // The log entry holds two string-table prefixes, the exception message and the
                // stack trace; callers see only the empty result.
                WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(265572) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(265608) + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string csn, string cpath)
        {
            // Every path either sets p7 from a component call or returns "" early, so the initial
            // value is never returned.
            string p7 = "";
            // File.Exists is false for a null, empty or missing path, so all of those take the
            // fetch-by-csn branch.
            if (File.Exists(cpath))
            {
                ShowLog(StringTable.StringTable.GetString2(265634));
                try
                {
                    //导出文件里的数字证书
                    p7 = EncryptorComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(265664),
                        BindingFlags.InvokeMethod, null, EncryptorComponent, new object[] { csn, cpath }
                        ).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(265696) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(265608) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(265728));
                try
                {
                    p7 = EncryptorComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105716),
                        BindingFlags.InvokeMethod, null, EncryptorComponent, new object[] { csn }
                        ).ToString();

                    // Only this branch extracts a certificate and writes it with WriteCertFile; if
                    // either step throws, the p7 already fetched is discarded and "" is returned.
                    string cert = DecryptControl.GetCertFromTwiceEncryptedSK(p7);

                    WriteCertFile(cert);

                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(265758) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(265608) + ex.StackTrace);
                    return "";
                }
            }
            return p7;
        }
        /// <summary>
        /// 客户端JS调用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // The two sequences are seventeen lines each and emitted in this order, one per
            // AppendLine; they share the first entry, the tenth and the final five, so a change to
            // those shared entries affects both layouts.
            if (UseCustomLayOut == true)
            {
                StringBuilder lbClientJS = new StringBuilder();

                lbClientJS.AppendLine(StringTable.StringTable.GetString2(199042));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(265790));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(266154));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(266762));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(267114));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(256810));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(267466));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(267840));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(268104));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(268398));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(268686));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(268986));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(269392));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(269676));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(269996));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(270264));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(270626));

                return lbClientJS;
            }
            else
            {
                StringBuilder lbClientJS = new StringBuilder();
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(199042));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(271666));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(272110));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(272748));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(273186));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(262946));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(273630));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(274082));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(274422));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(268398));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(274794));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(268986));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(269392));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(269676));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(269996));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(270264));
                lbClientJS.AppendLine(StringTable.StringTable.GetString2(270626));

                return lbClientJS;
            }
        }

        public override StringBuilder EpClientObj()
        {
            // The last of these five lines is the same string-table entry the USB-key provider
            // ends its object block with.
            StringBuilder clientObj = new StringBuilder();
            clientObj.AppendLine(StringTable.StringTable.GetString2(275236));
            clientObj.AppendLine(StringTable.StringTable.GetString2(275464));
            clientObj.AppendLine(StringTable.StringTable.GetString2(275688));
            clientObj.AppendLine(StringTable.StringTable.GetString2(275910));
            clientObj.AppendLine(StringTable.StringTable.GetString2(265148));
            return clientObj;
        }

        /// <summary>
        /// No script text and no handler name are supplied for these two hooks.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }


        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        public override int CheckUserPin(string pin)
        {
            // The pin is ignored, and the result is always 2, the value the USB-key provider
            // returns when its own check throws.
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
}
