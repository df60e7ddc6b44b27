/*
 * Adapts a certificate-collection COM library and two ActiveX components to the CommonCA base
 * class. CAInit creates the shared certificate collection. CertInit, or the first getter that
 * finds its field empty, fills the cached signing and encryption certificates from that
 * collection, filtered by the configured issuer. Signing, serial, name, validity and content calls
 * read the cached signing certificate, while key wrapping and unwrapping use the encryption
 * certificate. Verification parses a caller-supplied Base64 certificate instead. The rest emits
 * client-side script and object markup from the string table, checks a PIN through an ActiveX
 * control in a hidden form, and reads a device serial. CAClose drops all cached state.
 */
using System.Security.AccessControl;
using System.Text;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Web;
using System.Windows.Forms;
using CaContracts;
using AxIWEBOALib;
using HSICCERTXLib;
using EpCertToolLib;
using Strings = StringTable.StringTable;

namespace CertificateAccess
{
    internal class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Cached signing certificate, set only by LoadSigningCertificate and cleared by CAClose;
        /// the getters and SignData load it on first use when it is null.
        /// </summary>
        CertificateX signCertificate;

        /// <summary>
        /// Cached encryption certificate; GetEncryptSK's fallback branch and GetDecryptSK reload it
        /// on every call rather than trusting this cache.
        /// </summary>
        CertificateX encryptCertificate;
        /// <summary>
        /// Shared collection used by both loaders. Each loader overwrites the filter properties
        /// before calling Load, so the filters from the most recent call stay in effect.
        /// </summary>
        CertificateCollectionX certCollection;

        /// <summary>
        /// Returned by reference from GetProgID, so a caller that edits an element changes what
        /// later callers see.
        /// </summary>
        string[] progIds;

        [MethodImplAttribute(MethodImplOptions.NoInlining)]
        public CertificateProvider13()
        {
            // Two empty entries, fixed for the life of the instance.
            progIds = new string[] { "", "" };
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override int CAType()
        {

            // Constant type code that never depends on the loaded certificates.
            return 279;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override int CAInit(int iNativeBaseID)
        {

            // Returns 1 when the collection is created and 0 if construction throws; iNativeBaseID
            // is not used. CertInit, the loaders and GetEncryptSK's file branch read
            // certCollection without a null check, so this must run first.
            try
            {
                certCollection = new CertificateCollectionX();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CAInit : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                return 0;
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string[] GetProgID()
        {

            return progIds;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override void CAClose()
        {
            // After this, a lazy getter calls a loader with a null collection. The loader catches
            // the resulting exception and returns false, the field stays null, the getter throws
            // in turn, and it returns "".
            certCollection = null;
            signCertificate = null;
            encryptCertificate = null;

        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetIssuer()
        {

            // A missing or empty setting both fall back to the built-in issuer. The value is used
            // as a "contains" filter by both loaders and is also spliced into the script built by
            // EpClientJS.
            string issuer = ConfigurationManager.AppSettings["EPOINTCACONFIG_ISSUER"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "ISD_ROOT_CA_SHANGHAI";
            }
            return issuer;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public bool LoadSigningCertificate()
        {
            try
            {
                // The filters are reapplied on every call because LoadEncryptionCertificate sets a
                // different key usage on the same collection.
                certCollection.Quiet = 1;
                certCollection.CryptoInterface = 3;
                certCollection.ProviderModuleName = "nciphert01.dll";
                certCollection.CF_KeyUsage = 32;     //签名证书
                certCollection.CF_Issuer_Contains = GetIssuer();

                // With 0 matches the method returns false without touching signCertificate, so any
                // previously loaded certificate stays cached.
                int certs_count = certCollection.Load();
                if (certs_count == 0)
                {
                    return false;
                }
                else if (certs_count == 1)
                {
                    // A single match is taken without prompting the user.
                    signCertificate = certCollection.GetAt(0);
                    signCertificate.Quiet = 1;
                    return true;
                }
                else
                {
                    // Two or more matches open the library's selection dialog. Any exception from
                    // the dialog or from setting Quiet on its result ends in the catch below and
                    // returns false.
                    signCertificate = certCollection.SelectCertificateDialog();
                    signCertificate.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public bool LoadEncryptionCertificate()
        {
            try
            {
                // Same sequence as LoadSigningCertificate, differing only in the key-usage filter
                // and the field it fills. On 0 matches, encryptCertificate keeps its earlier
                // value.
                certCollection.Quiet = 1;
                certCollection.CryptoInterface = 3;
                certCollection.ProviderModuleName = "nciphert01.dll";
                certCollection.CF_KeyUsage = 16; //加密证书
                certCollection.CF_Issuer_Contains = GetIssuer();

                int certs_count = certCollection.Load();
                if (certs_count == 0)
                {
                    return false;
                }
                else if (certs_count == 1)
                {
                    encryptCertificate = certCollection.GetAt(0);
                    encryptCertificate.Quiet = 1;
                    return true;
                }
                else
                {
                    encryptCertificate = certCollection.SelectCertificateDialog();
                    encryptCertificate.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override int CertInit(int iNativeBaseID, string sCertificateDevice, string sPassword)
        {
            try
            {
                // Short-circuit: the encryption certificate is only loaded if the signing load
                // succeeded. Each load can open a selection dialog, so a user with several
                // matching certificates may be prompted twice. The device and password arguments
                // are not used.
                if (LoadSigningCertificate() && LoadEncryptionCertificate())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("CertInit : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                return 0;
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetCertSN()
        {
            try
            {
                // Lazy load. If loading fails, the field stays null, the property access below
                // throws, and the method logs and returns "". The same pattern applies to the
                // other signing-certificate getters.
                if (signCertificate == null)
                {
                    LoadSigningCertificate();
                }
                return signCertificate.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertSN : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                return "";
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetCertUnitName()
        {
            try
            {
                if (signCertificate == null)
                {
                    LoadSigningCertificate();
                }
                return signCertificate.FriendlyName;
            }
            catch (Exception ex)
            {
                // Unlike its neighbours, this path logs through WriteLog at Error level rather
                // than ShowLog.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetCertUnitName : " + ex.Message + Environment.NewLine + Strings.GetString2(1437090) + ex.StackTrace);
                return "";
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetCertValidDate()
        {
            try
            {
                if (signCertificate == null)
                {
                    LoadSigningCertificate();
                }
                // Returns the library's expiry string as-is, with no date parsing or reformatting.
                return signCertificate.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                return "";
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetCertDN(string sCertificateDevice)
        {
            try
            {
                if (signCertificate == null)
                {
                    LoadSigningCertificate();
                }
                // Returns the certificate's Issuer property; sCertificateDevice is ignored.
                return signCertificate.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertValidDate : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                return "";
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetCertConext()
        {
            try
            {
                if (signCertificate == null)
                {
                    LoadSigningCertificate();
                }
                // Returns the Content property of the signing certificate, not of the encryption
                // one.
                return signCertificate.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertConext : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                return "";
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string SignData(string sSignDataEx, short sSignDataAlg)
        {
            try
            {
                if (signCertificate == null)
                {
                    LoadSigningCertificate();
                }
                // PKCS#1 signature over the given string; sSignDataAlg is ignored. On failure the
                // log line includes the input data and the result is "".
                return signCertificate.PKCS1String(sSignDataEx);
            }
            catch (Exception ex)
            {
                ShowLog("SignData : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace + " | " + sSignDataEx);
                return "";
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string DataVerify(string DS, string Cert, string sSourceData, short sSignType, string cert_ID, short cert_fun, short algorithmId)
        {
            try
            {
                // Creates the collection on demand, so verification works even if CAInit was never
                // called.
                if (certCollection == null)
                {
                    certCollection = new CertificateCollectionX();
                }
                CertificateX verifyCertificate = certCollection.CreateCertificateBase64(Cert);
                // The verify result is compared as text: "-1" from the library maps to "1", and
                // any other value maps to "-1". Only DS, Cert and sSourceData are used.
                if (verifyCertificate.PKCS1Verify(sSourceData, DS).ToString() == "-1")
                {
                    return "1";
                }
                else
                {
                    return "-1";
                }
            }
            catch (Exception ex)
            {
                // An exception also yields "-1", so callers cannot tell a thrown error from a
                // non-matching result.
                ShowLog("DataVerify: " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace + " | " + DS + " | " + Cert + " | " + sSourceData);
                return "-1";
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string DataVerifyOnServer(string DS, string Cert, string sSourceData)
        {
            // Server-side verification is not performed; the result is always "-1" whatever the
            // input.
            return "-1";
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetCertEncrypt()
        {
            try
            {
                // Same lazy-load pattern as the signing getters, applied to the encryption
                // certificate.
                if (encryptCertificate == null)
                {
                    LoadEncryptionCertificate();
                }
                return encryptCertificate.Content;
            }
            catch (Exception ex)
            {
                ShowLog("GetCertEncrypt : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                return "";
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetEncryptSK(string sSymmetricKey, string sPubCertB64)
        {
            string sEncryptSK;
            // sPubCertB64 is first treated as a file path. Only if no such file exists does the
            // method ignore the argument and use this provider's own encryption certificate.
            if (File.Exists(sPubCertB64))
            {
                try
                {
                    ShowLog("ProviderTrace-A");
                    // Strips ";;", "\;" and doubled quotes from the file text before parsing. For
                    // example, the text "";;ABC becomes ABC.
                    string sTmpB64 = File.ReadAllText(sPubCertB64).Replace(@";;", "")
                        .Replace(@"\;", "").Replace("\"\"", "");
                    // Further fixed literal words are removed before the text is parsed as a
                    // Base64 certificate.
                    sTmpB64 = sTmpB64.Replace("Administrator", "");
                    sTmpB64 = sTmpB64.Replace("张三", "");
                    // Uses certCollection without creating it, so this branch needs CAInit to have
                    // run.
                    CertificateX fileCertificate = certCollection.CreateCertificateBase64(sTmpB64);
                    sEncryptSK = fileCertificate.PublicEncrypt(sSymmetricKey);
                }
                catch (Exception ex)
                {
                    ShowLog("GetEncryptSK : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                    sEncryptSK = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("ProviderTrace-B");
                    // Reloads on every call, so the selection dialog can appear each time. If the
                    // load returns false, a previously cached encryptCertificate is still used; if
                    // none exists, the call throws and the result is "".
                    LoadEncryptionCertificate();
                    sEncryptSK = encryptCertificate.PublicEncrypt(sSymmetricKey);
                }
                catch (Exception ex)
                {
                    ShowLog("GetEncryptSK : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                    sEncryptSK = "";
                }
            }
            return sEncryptSK;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetDecryptSK(string sEncryptSK)
        {
            try
            {
                // Also reloads on every call before decrypting with the private key; any failure,
                // including a null certificate, returns "".
                LoadEncryptionCertificate();
                return encryptCertificate.PrivateDecrypt(sEncryptSK);
            }
            catch (Exception ex)
            {
                ShowLog("GetDecryptSK : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                return "";
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override StringBuilder EpClientJS()
        {
            // Assembles client script line by line from the string table. The issuer is inserted
            // in three places, the client ProgID in one and the nonce in one.
            StringBuilder sb = new StringBuilder();
            string issuer = GetIssuer();

            // A missing or empty setting falls back to the default ProgID.
            string clientProgID = ConfigurationManager.AppSettings["EPOINTCACONFIG_CLIENTPROGID"];
            if (string.IsNullOrEmpty(clientProgID))
            {
                clientProgID = "EpClientX.EpClient";
            }

            string nonce = "";
            if (HttpContext.Current != null)
            {
                // For example, application path "/app" at millisecond 347 gives "/app/347/". Only
                // the 0–999 millisecond part varies, so values repeat. Outside an HTTP request the
                // nonce stays "".
                nonce = HttpContext.Current.Request.ApplicationPath + "/" + DateTime.Now.Millisecond.ToString() + "/";
            }

            sb.AppendLine(Strings.GetString2(2276636));
            sb.AppendLine(Strings.GetString2(2860208));
            sb.AppendLine(Strings.GetString2(846156));
            sb.AppendLine(Strings.GetString2(1342926) + issuer + Strings.GetString2(1343364));
            sb.AppendLine(Strings.GetString2(1344042) + issuer + Strings.GetString2(1344478));
            sb.AppendLine(Strings.GetString2(1345148));
            sb.AppendLine(Strings.GetString2(1740586));
            sb.AppendLine(Strings.GetString2(1438902));
            sb.AppendLine(Strings.GetString2(1346122));
            sb.AppendLine(Strings.GetString2(1346454));
            sb.AppendLine(Strings.GetString2(1346788));
            sb.AppendLine(Strings.GetString2(1347168));
            sb.AppendLine(Strings.GetString2(1347530));
            sb.AppendLine(Strings.GetString2(2860440) + clientProgID + Strings.GetString2(2860614));
            sb.AppendLine(Strings.GetString2(1348160));
            sb.AppendLine(Strings.GetString2(1348578));
            sb.AppendLine(Strings.GetString2(1349220));
            sb.AppendLine(Strings.GetString2(2861486));
            sb.AppendLine(Strings.GetString2(1035426));
            sb.AppendLine(Strings.GetString2(1233652));
            sb.AppendLine(Strings.GetString2(2862258));
            sb.AppendLine(Strings.GetString2(2863384) + nonce + Strings.GetString2(2863526));
            sb.AppendLine(Strings.GetString2(2864210));
            sb.AppendLine(Strings.GetString2(2865060) + issuer + Strings.GetString2(2865426));
            return sb;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Fixed markup lines with no configured values.
            sb.AppendLine(Strings.GetString2(1350012));
            sb.AppendLine(Strings.GetString2(2865962));
            sb.AppendLine(Strings.GetString2(1038612));
            sb.AppendLine(Strings.GetString2(1536564));
            sb.AppendLine(Strings.GetString2(2575220));
            sb.AppendLine(Strings.GetString2(2291354));
            sb.AppendLine(Strings.GetString2(265148));
            return sb;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override StringBuilder EpClientJS4JS()
        {
            // Always an empty builder.
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string EpClientAxdName()
        {
            // Always an empty name.
            return "";
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string ZhengShuType()
        {
            // Fixed type label, independent of the loaded certificate.
            return "MOTP";
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override int CheckUserPin(string UserPin)
        {
            AxDocEdit axDocEdit = null;
            Form frmWidth = null;
            try
            {
                // The ActiveX control is initialised between BeginInit and EndInit with a Form as
                // its parent. The form is never shown and exists only to host the control for this
                // call.
                axDocEdit = new AxDocEdit();
                axDocEdit.BeginInit();

                frmWidth = new Form();
                frmWidth.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                // The first and last arguments are fixed. A return of 1 is mapped to the Success
                // value, and every other code is passed back unchanged, so a raw code can coincide
                // with an enum value.
                int ret = axDocEdit.CheckUserPin(100, UserPin, "");
                if (ret == 1)
                {
                    return (int)NorvoBex.CABase.VerifyPDFResult.Success;
                }
                else
                {
                    return ret;
                }
            }
            catch (Exception exx)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "VerifyPDF : " + exx.Message + Environment.NewLine + Strings.GetString2(2854558) + exx.StackTrace);

                return (int)NorvoBex.CABase.VerifyPDFResult.Failed;
            }
            finally
            {
                // Runs on every exit path, so the form and the control are released even when
                // CheckUserPin throws.
                if (frmWidth != null)
                {
                    frmWidth.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetDeviceNum()
        {
            CertX certx = null;
            try
            {
                // A fresh CertX is created per call and queried at index 0; any exception returns
                // "".
                certx = new CertX();
                return certx.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetDeviceNum : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                return "";
            }
        }

        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override string GetDeviceNumWithLic(string sJSLicInfo)
        {
            CertX certx = null;
            try
            {
                // Same as GetDeviceNum; sJSLicInfo is ignored.
                certx = new CertX();
                return certx.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "GetDeviceNum : " + ex.Message + Environment.NewLine + Strings.GetString2(2854558) + ex.StackTrace);
                return "";
            }
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override int GetCerType()
        {
            // Constant, not read from the loaded certificates.
            return 1;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override bool NeedRootCheck()
        {
            // Constant: this provider reports that no root check is needed.
            return false;
        }
        [MethodImplAttribute(MethodImplOptions.NoInlining)]

        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed key/value pairs from the string table. Indexer assignment means a
            // repeated key would overwrite its value rather than throw.
            Dictionary<string, string> rlt = new Dictionary<string, string>();
            rlt[Strings.GetString2(122908)] = Strings.GetString2(122920);
            rlt[Strings.GetString2(122932)] = Strings.GetString2(2866230);
            rlt[Strings.GetString2(125756)] = Strings.GetString2(2869074);
            return rlt;
        }


    }
}
