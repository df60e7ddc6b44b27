/*
 * Wraps a native signing library through P/Invoke behind the CommonCA overrides. CertInit logs in,
 * then exports the signing and exchange certificates into two fields. The info getters and
 * GetCertConext read the signing certificate, while GetCertEncrypt and one branch of GetEncryptSK
 * read the exchange one. CertInit must therefore run first or these members work on empty strings,
 * and CAClose empties both again. Native calls fill preallocated StringBuilder buffers whose text
 * becomes the result; caught exceptions are logged and turned into "" or 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.IO;
using CaContracts;

namespace CertificateSigning4
{
    class JDunCertificateProvider : NorvoBex.CommonCA
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public JDunCertificateProvider()
        {
            {
                progIds = new string[0];
            }
            // Both certificate fields start as empty strings, so the getters return "" before
            // CertInit rather than passing null to native code.
            signCert = "";
            encryptCert = "";
        }

        private string[] progIds;
        /// <summary>
        /// Signing certificate text from SOF_ExportUserCert; it is the certificate queried by every
        /// SOF_GetCertInfo call in this class.
        /// </summary>
        private string signCert;
        /// <summary>
        /// Exchange certificate text from SOF_ExportExChangeUserCert, returned by GetCertEncrypt
        /// and encrypted by GetEncryptSK when no file is given.
        /// </summary>
        private string encryptCert;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 268;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int p_iSecKey)
        {
            try
            {
                // The argument is ignored; device login and certificate export happen later, in
                // CertInit.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("初始化CA主程序异常" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return 0;
            }


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Resetting to "" rather than null keeps the later string.IsNullOrEmpty checks and
            // native string arguments working after close.
            signCert = "";
            encryptCert = "";

        }

        /// <summary>
        /// With no CharSet given, C# DllImport marshals strings as ANSI. Each StringBuilder is
        /// passed as a writable buffer whose capacity limits how much the library can write.
        /// </summary>
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_Login")]//SOF_Login
        private static extern byte SOF_Login(string userId, string pin);
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_ExportUserCert")]//SOF_ExportUserCert
        private static extern byte SOF_ExportUserCert(StringBuilder cert);
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_ExportExChangeUserCert")]//SOF_ExportExChangeUserCert
        private static extern byte SOF_ExportExChangeUserCert(StringBuilder cert);

        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_GetCertInfo")]//SOF_GetCertInfo
        private static extern byte SOF_GetCertInfo(string cert, int infoType, StringBuilder info);

        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_SignData")]//SOF_SignData
        private static extern byte SOF_SignData(string data, StringBuilder signature);

        /// <summary>
        /// A bool return is marshalled by default as a 4-byte Win32 BOOL, so any nonzero native
        /// result reads as true.
        /// </summary>
        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_VerifySignedData")]//SOF_VerifySignedData
        private static extern bool SOF_VerifySignedData(string originalData, string cert, string signedData);


        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_PubKeyEncryptLongData")]//SOF_PubKeyEncryptLongData
        private static extern byte SOF_PubKeyEncryptLongData(string data, string cert, StringBuilder output);

        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_PriKeyDecryptLongData")]//SOF_PriKeyDecryptLongData
        private static extern byte SOF_PriKeyDecryptLongData(string cryptogram, StringBuilder output);


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int p_iCertOperateCode, string p_sCertInitPassword, string tmppwd)
        {
            try
            {
                // Login uses an empty user id and PIN. Its return value is not used; success is
                // judged only by whether both exports below produce text.
                SOF_Login("", "");

                StringBuilder tb = new StringBuilder(4096);
                SOF_ExportUserCert(tb);
                signCert = tb.ToString();

                StringBuilder tb2 = new StringBuilder(4096);
                SOF_ExportExChangeUserCert(tb2);
                encryptCert = tb2.ToString();

                // Both certificates are required. If only one export produced text, 0 is returned,
                // but that text stays in its field until the next CertInit or CAClose.
                if (string.IsNullOrEmpty(signCert) || string.IsNullOrEmpty(encryptCert))
                {
                    ShowLog("初始化CA证书失败：未能导出证书");
                    return 0;
                }
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("初始化CA证书异常" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return 0;
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                StringBuilder tb = new StringBuilder(1024);
                // Each info getter differs only in the info-type code passed here and its log
                // text; all query signCert, so they return "" before a successful CertInit.
                SOF_GetCertInfo(signCert, 2, tb);
                return tb.ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("证书对应的唯一序列号" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return "";
            }

        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                StringBuilder tb = new StringBuilder(1024);
                SOF_GetCertInfo(signCert, 23, tb);
                return tb.ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("证书对应的证书持有者" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                StringBuilder tb = new StringBuilder(1024);
                SOF_GetCertInfo(signCert, 162, tb);
                return tb.ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("证书对应的有效期" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string p_sCertDN)
        {
            try
            {
                StringBuilder tb = new StringBuilder(1024);
                // p_sCertDN is ignored; the DN always comes from the cached signing certificate.
                SOF_GetCertInfo(signCert, 8, tb);
                return tb.ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("用户的DN" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached text without a native call; the catch only covers that
                // trivial read.
                return signCert;
            }
            catch (System.Exception ex)
            {
                ShowLog("读取Base64证书异常" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return "";
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string p_sValue, short p_iAlgId)
        {
            try
            {
                StringBuilder tb = new StringBuilder(4096);
                // p_iAlgId is not passed on, so the library's own algorithm choice applies; the
                // signature must fit the 4096-character buffer.
                SOF_SignData(p_sValue, tb);
                return tb.ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("数字签名异常" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + p_sValue);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string p_strCert, string p_sOriginalData, string p_strSignedData, short p_iCertType, string p_strDeviceNum, short p_iCertKeyLen, short p_iType)
        {
            try
            {
                // Only the certificate, original data and signed data reach the library; the four
                // remaining parameters are ignored. A true result maps to entry 11324 and false to
                // entry 69826.
                return SOF_VerifySignedData(p_sOriginalData, p_strCert, p_strSignedData)
                    ? StringTable.StringTable.GetString2(11324)
                    : StringTable.StringTable.GetString2(69826);
            }
            catch (System.Exception ex)
            {
                ShowLog("验证签名出错" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + p_strCert + "原文" + p_sOriginalData + "签名后数据" + p_strSignedData);
                // An exception yields the same entry as a failed verification.
                return StringTable.StringTable.GetString2(69826);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string p_strCert, string p_sOriginalData, string p_strSignedData)
        {
            // Returns the failed-verification entry without calling the library.
            return StringTable.StringTable.GetString2(69826);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                return encryptCert;
            }
            catch (System.Exception ex)
            {
                ShowLog("获取加密证书异常" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return "";
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string p_sPublicKeyCert, string p_sPasswordInfo)
        {
            try
            {
                // If p_sPasswordInfo names an existing file, its text is encrypted after removing
                // two string-table entries and every CR and LF. For example, contents "AB\r\nCD\n"
                // containing neither entry become "ABCD".
                if (File.Exists(p_sPasswordInfo))
                {
                    ShowLog("加密会话密钥1");
                    string SessionKey = File.ReadAllText(p_sPasswordInfo).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                    SessionKey = SessionKey.Replace("\r", "");
                    SessionKey = SessionKey.Replace("\n", "");
                    try
                    {
                        StringBuilder tb = new StringBuilder(30000);
                        // The result is the text written into the 30000-character buffer under the
                        // public-key certificate passed in.
                        SOF_PubKeyEncryptLongData(SessionKey, p_sPublicKeyCert, tb);
                        return tb.ToString();
                    }
                    catch (System.Exception ex)
                    {
                        ShowLog("加密异常" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                        return "";
                    }
                }
                // Reached when the path does not exist, including null or empty paths, for which
                // File.Exists returns false. The cached exchange certificate is then encrypted in
                // place of file contents.
                ShowLog("加密会话密钥2");
                try
                {
                    StringBuilder tb = new StringBuilder(30000);
                    SOF_PubKeyEncryptLongData(encryptCert, p_sPublicKeyCert, tb);
                    return tb.ToString();
                }
                catch (System.Exception ex)
                {
                    ShowLog("加密异常2" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("加密会话密钥异常" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return "";
            }


        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string p_sCryptogram)
        {
            try
            {
                StringBuilder tb = new StringBuilder(30000);
                // Decryption uses the device's private key; plaintext longer than the
                // 30000-character buffer cannot be returned in full.
                SOF_PriKeyDecryptLongData(p_sCryptogram, tb);
                return tb.ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("解密异常" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder sA = new StringBuilder();
            // The 16 entries are emitted one per line in array order; unlike the fallback
            // provider, no configuration value is inserted.
            int[] scriptParts =
            {
                2997590, 3334396, 3334944, 3335350, 3335750, 3336070, 3336396, 3336784,
                2386720, 3337200, 3337600, 3338054, 3338464, 3338834, 3339292, 3339622
            };
            foreach (int part in scriptParts)
            {
                sA.AppendLine(StringTable.StringTable.GetString2(part));
            }
            return sA;

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder sB = new StringBuilder();
            // A single entry followed by a newline.
            sB.AppendLine(StringTable.StringTable.GetString2(3340012));
            return sB;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return StringTable.StringTable.GetString2(69820);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 检查用户口令
        /// </summary>
        /// <param name="p_sPassword">UKey口令</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string p_sPassword)
        {
            try
            {
                // Login with an empty user id and the given PIN: a native 0 maps to 0, any nonzero
                // byte to 1, and an exception to 2.
                if (SOF_Login("", p_sPassword) == 0)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("检查用户口令" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return 2;
            }

        }

        [DllImport("JDunXDSecLib.dll", EntryPoint = "SOF_GetDeviceInfo")]
        private static extern bool SOF_GetDeviceInfo(StringBuilder info);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                StringBuilder tb = new StringBuilder(1024);
                SOF_GetDeviceInfo(tb);

                // Returns whatever device text the library wrote, or "" when it wrote nothing; the
                // bool result of SOF_GetDeviceInfo is not consulted.
                if (string.IsNullOrEmpty(tb.ToString()))
                {
                    return "";
                }
                else
                {
                    return tb.ToString();
                }
            }
            catch (System.Exception ex)
            {
                // This catch logs through WriteLog at error level, where the other catches use
                // ShowLog.
                WriteLog(LogLevel.Error, "获取UKEy的设备号" + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3333730) + ex.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckGetCertSN()
        {
            // Fixed answer; callers get false regardless of certificate state.
            return false;
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            // Fixed false, independent of the loaded certificates.
            return false;
        }

        //CA打开证书类型
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call holding three fixed keys whose values are
            // expression texts, not computed results. For example, "PublicKey" maps to the literal
            // "GetCertInfo(2)", and nothing is called here. The keys are distinct, so Add never
            // throws.
            Dictionary<string, string> Result = new Dictionary<string, string>();

            Result.Add("PublicKey", "GetCertInfo(2)");//证书的公钥
            Result.Add("CertInfo", "GetCertInfo(1)");//证书的主题
            Result.Add("Signature", "SignData(T_SignInfo[\"SourceData\"], T_SignInfo[\"HashAlgID\"])");//证书对原文签名后数据

            return Result;
        }

    }

}
