/*
 * Adapts a certificate-authority client contract to a COM signing component that is created from a
 * CLSID and driven only through late-bound InvokeMember calls. CAInit must succeed first, because
 * the members that call comObject reach the component only through that field; once CAClose clears
 * it, those members fall into their catch blocks. Many operations first run SelectContainer to
 * pick a key container name, then pass that name or a cached certificate string to the component.
 * Failures are logged through ShowLog and turned into a sentinel result such as "", 0, 2 or a
 * failure string, except in GetEncryptSK's first steps and in GetDeviceNum, where exceptions reach
 * the caller.
 */
#pragma warning disable
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Reflection;
using Microsoft.Win32;
using System.Windows.Forms;
using System.Management;
using System.Runtime.CompilerServices;
using log4net;
using System.Runtime.InteropServices;

namespace SignatureProvider
{
    class CertificateProvider13 : App.ScriptBase2.CertificateAuthorityClient6
    {
        /// <summary>
        /// Late-bound handle to the COM component; it is null until CAInit succeeds and again after
        /// CAClose, and in that state any GetType call on it throws inside the callers' try blocks.
        /// </summary>
        object comObject;
        /// <summary>
        /// Cached certificate strings. signCert is filled by CertInit or GetCertConext and read by
        /// the four certificate-field getters, so before either runs those getters query the
        /// component with "".
        /// </summary>
        string signCert;
        string encryptCert;
        /// <summary>
        /// Set only by SelectContainer; if no non-empty name is found it keeps its previous value,
        /// which starts as "".
        /// </summary>
        string containerName;
        /// <summary>
        /// GetProgID returns this same array instance, so a caller that writes into it changes what
        /// later calls see.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// Fields start as empty strings rather than null, so the getters and SelectContainer pass
        /// "" to the component instead of null before any container is chosen.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertificateProvider13()
        {
            signCert = "";
            encryptCert = "";
            containerName = "";
            progIds = new string[] { "", "" };
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 191;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        //30	int	CAInit	用户初始化
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
        {
            try
            {                            
                // The CLSID string comes from the string table; GetTypeFromCLSID resolves it, and
                // CreateInstance starts the COM server, either of which can throw and lead to the
                // return value 0.
                Type type = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2021974)));
                comObject = Activator.CreateInstance(type);
                return 1;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2022050) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SelectContainer()
        {
            // The component returns the container listing as one delimited string, which the loop
            // below consumes from the front entry by entry.
            object containerList = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79576), BindingFlags.InvokeMethod, null, comObject, null);

            string remaining = containerList.ToString();

            while (remaining != "")
            {
                // Each entry must be followed by the separator, because IndexOf returning -1 makes
                // Substring(0, -1) throw ArgumentOutOfRangeException, which leaves SelectContainer
                // and is handled, or not, by the calling method.
                int separatorIndex = remaining.IndexOf(StringTable.StringTable.GetString2(450380));
                string entry = remaining.Substring(0, separatorIndex);
                // Drops the entry plus three characters from the front of the string. For example,
                // with 20 characters left and the separator found at index 7, the entry is
                // characters 0 to 6 and the remaining text is the last 20 - 10 = 10 characters.
                remaining = remaining.Substring((separatorIndex + 3), (remaining.Length - (separatorIndex + 3)));
                int nameIndex = entry.IndexOf(StringTable.StringTable.GetString2(450390));
                entry.Substring(0, nameIndex);
                // The name is the text after the marker plus two characters; for a 7-character
                // entry with the marker at index 3, the name is characters 5 and 6.
                string name = entry.Substring(nameIndex + 2, entry.Length - (nameIndex + 2));
                // Takes the first non-empty container name and stops there, so successive calls
                // keep the same key instead of alternating when two containers are present.
                if (name != "")
                {
                    this.containerName = name;
                    break;
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, every member that calls comObject.GetType throws NullReferenceException
            // into its catch block until CAInit runs again.
            this.comObject = null;
        }

        //31	int	CertInit	证书初始化
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string container, string password)
        {
            try
            {
                // Refreshes containerName before reading both certificates, so the sign and
                // encryption certificates cached here come from the same container.
                SelectContainer();
                this.signCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comObject, new object[] { containerName }).ToString();

                this.encryptCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, comObject, new object[] { containerName }).ToString();

                return 1;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2022114) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace);
                return 0;
            }
        }

        //42	string	GetCertSN	获取证书序列号
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // GetCertSN, GetCertUnitName, GetCertValidDate and GetCertDN all call the same
                // component method on the cached signing certificate and differ only in the
                // integer selector passed with it (2, 17, 12 and 34).
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 2 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2022148) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace);
                return "";
            }
        }

        // 49	string	GetCertUnitName	证书持有单位名称

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 17 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2022186) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace);
                return "";
            }
        }

        //46	string	GetCertValidDate	证书有效期
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                object validDate = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 12 });
                // The returned value is cut into fixed slices, characters 0-3, 4-5 and 6-7, and
                // joined with one separator string; a result shorter than 8 characters makes
                // Substring throw, and the method then logs and returns "".
                string year = validDate.ToString().Substring(0, 4);
                string month = validDate.ToString().Substring(4, 2);
                string day = validDate.ToString().Substring(6, 2);
                return year + StringTable.StringTable.GetString2(68788) + month + StringTable.StringTable.GetString2(68788) + day;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2022226) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace);
                return "";
            }
        }

        //41	string	GetCertDN	获取证书DN
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string szOID)
        {
            try
            {
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comObject, new object[] { signCert, 34 }).ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2022268) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace);
                return "";
            }
        }

        //40	string	GetCertContext	获取Base64格式的公钥证书
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                SelectContainer();
                // Unlike the field getters, this re-reads the signing certificate from the current
                // container and overwrites the cache, so later getter calls use the fresh value.
                this.signCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comObject, new object[] { containerName }).ToString();
                return this.signCert;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2022310) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace);
                return "";
            }
        }

        //33	string	SignData	数据签名
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short szAlgType)
        {
            try
            {
                SelectContainer();
                // Signing is done by the component with the container's key; szAlgType is not
                // passed on, so the component's own choice of algorithm applies.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), BindingFlags.InvokeMethod, null, comObject, new object[] { containerName, data }).ToString();
            }
            catch (Exception e)
            {
                // On failure the input data is appended to the log entry as well as the exception
                // details.
                ShowLog(StringTable.StringTable.GetString2(2022354) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace + StringTable.StringTable.GetString2(94638) + data);
                return "";
            }
        }

        //35	string	DataVerify	签名验证
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string signatureValue, string encodeCert, short dataType, string szOriData, short blen, short height)
        {
            try
            {
                // The component's result is converted with Convert.ToBoolean, so it must be a
                // boolean or a value convertible to one; anything else throws and lands in the
                // catch block.
                if (Convert.ToBoolean(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), BindingFlags.InvokeMethod, null, comObject, new object[] { signatureValue, data, encodeCert })))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                else
                {
                    // A false result and an exception both produce this same failure string, so
                    // callers cannot tell a bad signature from a component error.
                    return StringTable.StringTable.GetString2(69826);
                }
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2022382) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + signatureValue + StringTable.StringTable.GetString2(94796) + encodeCert);

                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string szSignedData, string szOriginalData, string strExtendInfo)
        {
            // Always returns the same string DataVerify uses for a failed or thrown check, without
            // contacting the component.
            return StringTable.StringTable.GetString2(69826);
        }



        //39	string	GetCertEncrypty	获取加密证书
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                SelectContainer();
                this.encryptCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, comObject, new object[] { containerName }).ToString();
                return this.encryptCert;
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2022410) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace);
                return "";
            }
        }

        //38	string	GetEncryptSK	数字信封相关
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string data, string strCertPath)
        {
            // These first two steps sit outside any try block, so a missing component or a
            // malformed container listing throws to the caller instead of returning "".
            SelectContainer();
            this.encryptCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, comObject, new object[] { containerName }).ToString();
            string result;
            // When a certificate file exists at strCertPath, its text is used as the recipient
            // certificate; otherwise the encryption certificate just read from the container is
            // used.
            if (File.Exists(strCertPath))
            {
                ShowLog(StringTable.StringTable.GetString2(2022454));
                // Four table strings are removed from the file text before it is handed to the
                // component, leaving only what remains after those removals as the certificate
                // argument.
                result = File.ReadAllText(strCertPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                result = result.Replace(StringTable.StringTable.GetString2(80340), "");
                result = result.Replace(StringTable.StringTable.GetString2(80346), "");

                try
                {
                    // Both branches call the same component method with a certificate string and
                    // the data; only the source of the certificate differs.
                    result = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), BindingFlags.InvokeMethod, null, comObject, new object[] { result, data }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(2022488) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(2022524));
                try
                {
                    result = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), BindingFlags.InvokeMethod, null, comObject, new object[] { encryptCert, data }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(2022558) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        //36	string	GetDecryptSK	解密数据
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string szRecipientInfo)
        {
            try
            {
                SelectContainer();
                // Decryption uses the private key of the container chosen by SelectContainer,
                // together with the caller's recipient info.
                return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79020), BindingFlags.InvokeMethod, null, comObject, new object[] { containerName, szRecipientInfo }).ToString();
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2022594) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds the output by appending table strings one per line in a fixed order; any
            // change to the order changes the emitted text.
            var js = new StringBuilder();

            js.AppendLine(StringTable.StringTable.GetString2(2022626));
            js.AppendLine(StringTable.StringTable.GetString2(2022730));

            js.AppendLine(StringTable.StringTable.GetString2(2023528));
            js.AppendLine(StringTable.StringTable.GetString2(2023910));
            js.AppendLine(StringTable.StringTable.GetString2(2024290));
            js.AppendLine(StringTable.StringTable.GetString2(2024668));
            js.AppendLine(StringTable.StringTable.GetString2(2025138));
            js.AppendLine(StringTable.StringTable.GetString2(2025622));
            js.AppendLine(StringTable.StringTable.GetString2(98328));
            js.AppendLine(StringTable.StringTable.GetString2(2025978));
            js.AppendLine(StringTable.StringTable.GetString2(2026338));
            js.AppendLine(StringTable.StringTable.GetString2(99328));
            js.AppendLine(StringTable.StringTable.GetString2(2026990));
            js.AppendLine(StringTable.StringTable.GetString2(2027466));
            js.AppendLine(StringTable.StringTable.GetString2(2027834));
            js.AppendLine(StringTable.StringTable.GetString2(2028268));
            js.AppendLine(StringTable.StringTable.GetString2(2028744));
            js.AppendLine(StringTable.StringTable.GetString2(2029182));
            js.AppendLine(StringTable.StringTable.GetString2(2029672));
            js.AppendLine(StringTable.StringTable.GetString2(2029848));

            return js;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so callers of this member receive no lines for this
            // provider.
            return new StringBuilder();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            // Same pattern as EpClientJS: a fixed sequence of table strings, each followed by a
            // newline.
            var js = new StringBuilder();
            js.AppendLine(StringTable.StringTable.GetString2(2030156));
            js.AppendLine(StringTable.StringTable.GetString2(2030364));
            js.AppendLine(StringTable.StringTable.GetString2(422316));
            js.AppendLine(StringTable.StringTable.GetString2(422524));
            js.AppendLine(StringTable.StringTable.GetString2(369008));
            js.AppendLine(StringTable.StringTable.GetString2(2030608));
            return js;
        }


        //34	int	CheckUserPIN	检验用户口令
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {
                SelectContainer();
                // The component's reply is compared as a string with one table value; only an
                // exact, case-sensitive match counts as a correct PIN.
                object Work = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79692), BindingFlags.InvokeMethod, null, comObject, new object[] { containerName, pin }).ToString();
                if (Work.ToString().Equals(StringTable.StringTable.GetString2(591690)))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog(StringTable.StringTable.GetString2(2030816) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2022084) + e.StackTrace);
                // Returns 1 for a match, 0 for a mismatch and 2 when the check itself throws, so
                // callers can tell an error from a wrong PIN.
                return 2;
            }
        }

        /// <summary>
        ///  获取网关设备号
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            AxiSignaturePortalLib.AxiSignaturePortal axiSignaturePortal = null;
            try
            {
                // This member uses its own control instead of comObject, so it does not depend on
                // CAInit having run.
                axiSignaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();
                // The control is added to a Form between BeginInit and EndInit, so it has a parent
                // container before initialisation completes and before any of its methods are
                // called.
                axiSignaturePortal.BeginInit();
                Form form = new Form();
                form.Controls.Add(axiSignaturePortal);
                axiSignaturePortal.EndInit();
                // Passes false to the control's message setting before the serial number is read.
                axiSignaturePortal.WebShowInternalMsg(false);
                string webGetKeySn = axiSignaturePortal.WebGetKeySn();
                ShowLog(StringTable.StringTable.GetString2(2030858) + webGetKeySn);
                return webGetKeySn;
            }
            catch (Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2030892) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + e.StackTrace);
                // Unlike most members here, errors are logged at Error level through WriteLog and
                // then rethrown rather than turned into an empty result.
                throw e;
            }
            finally
            {
                // The control is disposed whether the read succeeds or throws; the null check
                // covers a failure in its constructor.
                if (axiSignaturePortal != null)
                {
                    axiSignaturePortal.Dispose();
                }
            }
        }

        /// <summary> 
        /// 是否需要根证书检查
        /// </summary>
        /// <returns>始终返回false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Always returns false here, whatever the certificate state.
            return false;
        }
    }
}
