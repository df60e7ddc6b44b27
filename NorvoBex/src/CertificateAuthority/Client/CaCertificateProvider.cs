/*
 * Wraps two certificate back-ends behind one CA client: a COM engine created from a CLSID and
 * driven only through late-bound InvokeMember calls, and an EpCertToolLib certificate collection.
 * CAInit creates both and hands the engine an issuer list serialized as Base64 XML. CertInit first
 * asks the engine for signing-certificate content and, if none comes back, selects certificates
 * from the collection and sets _useCertCollection. The getters and the sign, encrypt and decrypt
 * methods then branch on that flag, reloading a cached value lazily when it is null or empty. The
 * remaining members build configuration-driven page script text and wrap device, PIN and repair
 * utilities.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Windows.Forms;
using Localization;

namespace CertificateAuthority.Client
{
    using StringTable = global::Localization.StringTable;
    internal class CaCertificateProvider : NorvoBex.CommonCA
    {
        #region ICA Members
        /// <summary>
        /// Late-bound COM object created in CAInit, or lazily in DataVerifyOnServer. Every call on
        /// it goes through reflection, so the method names come from StringTable rather than from a
        /// compiled interface. CAClose sets it to null.
        /// </summary>
        object CertEngine = null;
        /// <summary>
        /// Second COM object, created on first use only by DataVerifyOnServer and kept afterwards.
        /// </summary>
        object VerifyEngine = null;
        /// <summary>
        /// Signing-certificate content read from CertEngine. An empty string means "not loaded or
        /// load failed", which makes the getters call LoadSignCertContent again. InitCertEngine
        /// resets this and EncryptCertContent to empty.
        /// </summary>
        string SignCertContent = "";
        string EncryptCertContent = "";
        /// <summary>
        /// Created fresh inside GetDeviceNum and Repair4D2 and set back to null in their finally
        /// blocks, so no instance survives between calls.
        /// </summary>
        HSICCERTXLib.CertXClass CertXLib = null;
        /// <summary>
        /// Chooses the back-end for the getters and key operations. CertInit clears it and sets it
        /// to true only when the engine returned no signing content and a signing certificate is
        /// held from the collection.
        /// </summary>
        bool _useCertCollection;
        bool _hasSelectedOrgCert;
        EpCertToolLib.CertificateX signCert;
        EpCertToolLib.CertificateX encryptCert;
        /// <summary>
        /// Created in CAInit with any failure swallowed, so it can still be null. DataVerify and
        /// DataVerifyOnServer create it on demand. LoadSignCert and LoadEncryptCert then fail
        /// inside their try blocks and return false.
        /// </summary>
        EpCertToolLib.CertificateCollectionX certCollection;
        /// <summary>
        /// Last non-empty serial number passed to CertInit. An empty argument keeps the previous
        /// value. CheckCert compares it with the signing certificate.
        /// </summary>
        string CertSN = "";
        /// <summary>
        /// Returned by GetProgID as the same array instance, so a caller that writes into it
        /// changes what later callers see.
        /// </summary>
        string[] progIds = new string[] { "", "" };

        /// <summary>
        /// 返回CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 104;
        }

        /// <summary>
        /// Reads the issuer from app settings and falls back to a StringTable default when the
        /// setting is missing or empty. The value may hold several issuers separated by ';', and
        /// InitCertEngine and EpClientJS split it into one XML item each.
        /// </summary>
        public override string GetIssuer()
        {
            //CA中心的SubjectCommonName
            string issuer = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(2624912)];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = StringTable.Get(4616970);
            }
            return issuer;
        }

        /// <summary>
        /// Same fallback pattern as GetIssuer. The result is used as a substring filter
        /// (CF_Issuer_Contains) on the collection and is also written into the page script by
        /// EpClientJS.
        /// </summary>
        public string GetIssuerFilter()
        {
            string issuerFilter = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4618614)];
            if (string.IsNullOrEmpty(issuerFilter))
            {
                issuerFilter = StringTable.Get(4618640);
            }
            return issuerFilter;
        }

        /// <summary>
        /// Loads signing certificates from the shared collection with key usage 32 and the issuer
        /// filter. A count of 0 returns false and leaves signCert as it was, 1 takes the only entry
        /// without UI, and more than 1 opens the collection's selection dialog. Any exception,
        /// including a null collection, returns false.
        /// </summary>
        public bool LoadSignCert()
        {
            try
            {
                // These properties are set again on every call because LoadEncryptCert
                // reconfigures the same collection with key usage 16. The collection keeps
                // whichever filter was set last.
                certCollection.Quiet = 1;
                certCollection.CryptoInterface = 3;
                certCollection.ProviderModuleName = StringTable.Get(1533654);
                certCollection.CF_KeyUsage = 32;
                certCollection.CF_Issuer_Contains = GetIssuerFilter();
                int certCount = certCollection.Load();
                if (certCount == 0)
                {
                    return false;
                }
                if (certCount == 1)
                {
                    signCert = certCollection.GetAt(0);
                    signCert.Quiet = 1;
                    return true;
                }
                // If the dialog gives back no certificate, setting Quiet on null throws, and the
                // catch turns that into false.
                signCert = certCollection.SelectCertificateDialog();
                signCert.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Mirror of LoadSignCert that filters on key usage 16 and fills encryptCert. GetCertSKID,
        /// GetEncryptSK and GetDecryptSK call it on every collection-path call, so with several
        /// matching certificates the selection dialog appears each time.
        /// </summary>
        public bool LoadEncryptCert()
        {
            try
            {
                certCollection.Quiet = 1;
                certCollection.CryptoInterface = 3;
                certCollection.ProviderModuleName = StringTable.Get(1533654);
                certCollection.CF_KeyUsage = 16;
                certCollection.CF_Issuer_Contains = GetIssuerFilter();
                int certCount = certCollection.Load();
                if (certCount == 0)
                {
                    return false;
                }
                if (certCount == 1)
                {
                    encryptCert = certCollection.GetAt(0);
                    encryptCert.Quiet = 1;
                    return true;
                }
                encryptCert = certCollection.SelectCertificateDialog();
                encryptCert.Quiet = 1;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns 1 only when the engine can be created and InitCertEngine reports success;
        /// otherwise it returns 0. Failure to create the collection is ignored here, so a machine
        /// with only the engine still initializes, and certCollection stays null.
        /// </summary>
        public override int CAInit(int signType)
        {
            try
            {
                try
                {
                    certCollection = new EpCertToolLib.CertificateCollectionXClass();
                }
                catch (Exception)
                {
                }
                Type certEngineType = Type.GetTypeFromCLSID(new Guid(StringTable.Get(276608)));
                // Type.GetTypeFromCLSID returns a type even for an unregistered CLSID, so a
                // missing COM registration surfaces here as an exception from CreateInstance,
                // which is logged and gives 0.
                CertEngine = Activator.CreateInstance(certEngineType);
                if (InitCertEngine())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4616910) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Drops only the engine reference. The collection, any loaded certificates and the cached
        /// content strings remain. Engine-path getters called afterwards fail inside their try
        /// blocks and return an empty string.
        /// </summary>
        public override void CAClose()
        {
            CertEngine = null;
        }

        /// <summary>
        /// 根据证书的序列号、证书的持有者，证书持有者的单位 证书的是否已经过期
        /// 来判断此证书是否合法
        /// </summary>
        /// <param name="certSN"></param>
        /// <returns></returns>
        public override int CertInit(int signType, string certSN, string password)
        {
            // An empty certSN leaves CertSN at its previous value and only writes a log entry;
            // SignData relies on this when it passes "".
            if (!string.IsNullOrEmpty(certSN))
            {
                CertSN = certSN;  //传入的证书SN
            }
            else
            {
                NorvoBex.ComFunction.ShowLog(StringTable.Get(1568334) + certSN);
            }

            // Both flags are reset on every call, so each CertInit decides the back-end again from
            // scratch. The engine is tried first, and the collection only when the engine yields
            // no signing content.
            _useCertCollection = false;
            _hasSelectedOrgCert = false;
            LoadSignCertContent();
            if (SignCertContent == "")
            {
                LoadSignCert();
                // This tests signCert rather than LoadSignCert's return value, so a certificate
                // kept from an earlier call also switches this call to the collection path.
                if (signCert != null)
                {
                    LoadEncryptCert();
                    _useCertCollection = true;
                    _hasSelectedOrgCert = true;
                }
            }

            string certCheckFlag = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4639804)];
            // The status query runs on every call, even on the collection path where
            // SignCertContent is "". CertInit has no try block, so a null CertEngine or a failing
            // engine call throws to the caller.
            string certStatus = CertEngine.GetType().InvokeMember(StringTable.Get(324512), BindingFlags.InvokeMethod, null, CertEngine, new object[] { SignCertContent, 8 }).ToString();
            // Unless the check setting equals the StringTable value that the prompt check below
            // also compares against, one specific engine status makes CertInit return 0.
            if (string.IsNullOrEmpty(certCheckFlag) || certCheckFlag != StringTable.Get(11968))
            {
                if (certStatus == StringTable.Get(4654044))
                {
                    return 0;
                }
            }

            string certPromptFlag = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4639836)];
            // When the prompt setting equals that same value, any status other than the expected
            // one shows a message box and returns 0. This is modal UI, so it blocks the calling
            // thread.
            if (!string.IsNullOrEmpty(certPromptFlag) && certPromptFlag == StringTable.Get(11968) && certStatus != StringTable.Get(4654058))
            {
                MessageBox.Show(StringTable.Get(4654072));
                return 0;
            }

            return 1;
        }

        /// <summary>
        /// Configures the engine in three steps: an initial call with a fixed argument, then the
        /// issuer list as Base64 XML with flag 0, then a call whose non-empty result counts as
        /// success. For example, an issuer setting "A;B" yields a root element with two item
        /// elements, each holding a name child ("A" or "B") and a type child with a constant value.
        /// </summary>
        private bool InitCertEngine()
        {
            try
            {
                CertEngine.GetType().InvokeMember(StringTable.Get(729486), BindingFlags.InvokeMethod, null, CertEngine, new object[] { StringTable.Get(736784) }).ToString();

                // Split keeps empty entries, so "A;" produces two items, the second with empty
                // name text.
                string[] issuers = GetIssuer().Split(new char[] { ';' });
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement rootNode = xmlDoc.CreateElement(StringTable.Get(1349010));
                xmlDoc.AppendChild(rootNode);

                byte[] bytes;
                string issuerConfig;
                for (int i = 0; i < issuers.Length; i++)
                {
                    XmlElement itemNode = xmlDoc.CreateElement(StringTable.Get(1349038));
                    rootNode.AppendChild(itemNode);

                    XmlElement nameNode = xmlDoc.CreateElement(StringTable.Get(1349064));
                    nameNode.InnerText = issuers[i];
                    itemNode.AppendChild(nameNode);

                    XmlElement typeNode = xmlDoc.CreateElement(StringTable.Get(1349080));
                    typeNode.InnerText = StringTable.Get(70508);
                    itemNode.AppendChild(typeNode);
                }

                // No XML declaration is appended, so InnerXml is just the root element. It is
                // encoded with a named encoding from StringTable and Base64-encoded before being
                // passed to the engine.
                bytes = Encoding.GetEncoding(StringTable.Get(1349092)).GetBytes(xmlDoc.InnerXml.ToString());
                issuerConfig = Convert.ToBase64String(bytes, 0, bytes.Length);
                CertEngine.GetType().InvokeMember(StringTable.Get(1349108), BindingFlags.InvokeMethod, null, CertEngine, new object[] { issuerConfig, 0 }).ToString();

                string result = CertEngine.GetType().InvokeMember(StringTable.Get(729510), BindingFlags.InvokeMethod, null, CertEngine, new object[] { StringTable.Get(4618694) }).ToString();
                // Clearing the caches here means the first getter after initialization reads fresh
                // content from the engine.
                SignCertContent = "";
                EncryptCertContent = "";
                if (!string.IsNullOrEmpty(result))
                {
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4618778) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return true;
            }
        }

        /// <summary>
        /// Any failure, including a null engine or a null result from the engine, leaves
        /// SignCertContent as "", which the getters treat as "not loaded".
        /// </summary>
        public void LoadSignCertContent()
        {
            try
            {
                SignCertContent = CertEngine.GetType().InvokeMember(StringTable.Get(286326), BindingFlags.InvokeMethod, null, CertEngine, null).ToString();
            }
            catch (Exception)
            {
                SignCertContent = "";
            }
        }

        /// <summary>
        /// Same pattern as LoadSignCertContent, for the encryption certificate, with its own engine
        /// method.
        /// </summary>
        public void LoadEncryptCertContent()
        {
            try
            {
                EncryptCertContent = CertEngine.GetType().InvokeMember(StringTable.Get(286550), BindingFlags.InvokeMethod, null, CertEngine, null).ToString();
            }
            catch (Exception)
            {
                EncryptCertContent = "";
            }
        }

        #region 签名验签类

        /// <summary>
        /// 获取证书SN
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // The collection path returns SerialNumber. The engine path queries the signing
            // content with info code 5. If no certificate can be loaded, the null dereference is
            // caught, logged, and "" is returned.
            try
            {
                if (_useCertCollection)
                {
                    if (signCert == null)
                    {
                        LoadSignCert();
                    }
                    return signCert.SerialNumber;
                }
                if (string.IsNullOrEmpty(SignCertContent))
                {
                    LoadSignCertContent();
                }
                return CertEngine.GetType().InvokeMember(StringTable.Get(324512), BindingFlags.InvokeMethod, null, CertEngine, new object[] { SignCertContent, 5 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4654172) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (_useCertCollection)
                {
                    if (signCert == null)
                    {
                        LoadSignCert();
                    }
                    // The collection path returns FriendlyName directly and skips all of the DN
                    // parsing below.
                    return signCert.FriendlyName;
                }
                if (string.IsNullOrEmpty(SignCertContent))
                {
                    LoadSignCertContent();
                }

                // Two engine queries on the same content: info code 2 gives the name text that
                // gets parsed, and info code 1 gives the subject DN, which is only used to pick
                // the parsing rule.
                string LaterName = CertEngine.GetType().InvokeMember(StringTable.Get(324512), BindingFlags.InvokeMethod, null, CertEngine, new object[] { SignCertContent, 2 }).ToString();
                string SubjectDN = CertEngine.GetType().InvokeMember(StringTable.Get(324512), BindingFlags.InvokeMethod, null, CertEngine, new object[] { SignCertContent, 1 }).ToString();

                string cu_name;
                // When the upper-cased DN contains either marker, the result is the third
                // '@'-separated field, e.g. "x@y@z" gives "z". Fewer than three fields throws,
                // which is caught and gives "".
                if (SubjectDN.ToUpper().Contains(StringTable.Get(84410)) || SubjectDN.ToUpper().Contains(StringTable.Get(1450714)))
                {
                    cu_name = LaterName.Split('@')[2];
                }
                else
                {
                    //证书后面拼接了几个0
                    Regex r = new Regex(StringTable.Get(4598530), RegexOptions.IgnoreCase | RegexOptions.Compiled);
                    MatchCollection m = r.Matches(LaterName);
                    if (m.Count > 0)
                    {
                        // The first regex match loses its first three characters, e.g.
                        // "xyzABC,DEF" becomes "ABC,DEF". If the marker is present, only the text
                        // before the first comma is kept, giving "ABC".
                        LaterName = m[0].Value.Substring(3, m[0].Value.Length - 3);
                        if (LaterName.Contains(StringTable.Get(87058)))
                        {
                            LaterName = LaterName.Substring(0, LaterName.IndexOf(','));
                        }
                    }

                    // A name ending in six ASCII digits loses them, e.g. "ORG123000000" (12 chars)
                    // becomes "ORG123". Shorter names are returned unchanged.
                    if (isDigit(LaterName))
                    {
                        //单位数字证书后面拼接了几个0，去除
                        cu_name = LaterName.Substring(0, LaterName.Length - 6);
                    }
                    else
                    {
                        cu_name = LaterName;
                    }
                }
                return cu_name;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4654208) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 判断是否在牌照后加6个0
        /// </summary>
        /// <param name="cu_name"></param>
        /// <returns></returns>
        private bool isDigit(string cu_name)
        {
            // Names of six characters or fewer return false, so a name made only of six digits is
            // never cut down to an empty string.
            if (cu_name.Length <= 6)
            {
                return false;
            }

            string newstr = cu_name.Substring(cu_name.Length - 6);
            for (int i = 0; i < newstr.Length; i++)
            {
                char c = newstr[i];
                // Encoding.ASCII turns any non-ASCII character into '?' (63), so full-width digits
                // fail the 48–57 range check for '0'–'9'.
                int ab = Encoding.ASCII.GetBytes(c.ToString())[0];
                if (ab < 48 || ab > 57)
                {
                    //如果有一个字母不是数字，就直接返回false
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // The collection path returns NotAfterSystemTime; the engine path uses info code 4.
            // The text format depends on which back-end answered.
            try
            {
                if (_useCertCollection)
                {
                    if (signCert == null)
                    {
                        LoadSignCert();
                    }
                    return signCert.NotAfterSystemTime;
                }
                if (string.IsNullOrEmpty(SignCertContent))
                {
                    LoadSignCertContent();
                }
                return CertEngine.GetType().InvokeMember(StringTable.Get(324512), BindingFlags.InvokeMethod, null, CertEngine, new object[] { SignCertContent, 4 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4654246) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取证书持有者ID
        /// </summary>
        /// <returns></returns>
        public override string GetCertSKID()
        {
            // Uses the encryption certificate, not the signing one. The collection path reloads it
            // on every call instead of reusing encryptCert; the engine path queries the cached
            // encryption content with info code 6.
            try
            {
                if (_useCertCollection)
                {
                    LoadEncryptCert();
                    return encryptCert.CertSubjectKeyID;
                }
                if (string.IsNullOrEmpty(EncryptCertContent))
                {
                    LoadEncryptCertContent();
                }
                return CertEngine.GetType().InvokeMember(StringTable.Get(324512), BindingFlags.InvokeMethod, null, CertEngine, new object[] { EncryptCertContent, 6 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4654286) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书上的信息
        /// </summary>
        /// <param name="infoTypeStr">证书信息类型</param>
        /// <returns></returns>
        public override string GetCertDN(string infoTypeStr)
        {
            try
            {
                // The collection path returns the signing certificate's Issuer; the engine path
                // returns the info-code-1 field of the signing content.
                if (_useCertCollection)
                {
                    if (signCert == null)
                    {
                        LoadSignCert();
                    }
                    return signCert.Issuer;
                }
                if (string.IsNullOrEmpty(SignCertContent))
                {
                    LoadSignCertContent();
                }
                return CertEngine.GetType().InvokeMember(StringTable.Get(324512), BindingFlags.InvokeMethod, null, CertEngine, new object[] { SignCertContent, 1 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4654340) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the raw certificate content: Content from the collection path, or the cached
        /// engine string, which is reloaded once when empty.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (_useCertCollection)
                {
                    if (signCert == null)
                    {
                        LoadSignCert();
                    }
                    return signCert.Content;
                }
                if (string.IsNullOrEmpty(SignCertContent))
                {
                    LoadSignCertContent();
                }
                return SignCertContent;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4654380) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return "";
            }
        }


        public override string SignData(string strData, short calgType)
        {
            // Re-runs back-end selection before every signature. Its return value is not checked,
            // and because certSN is "", each call also writes the empty-serial log entry and may
            // show CertInit's message box.
            CertInit(1, "", "");

            string strRet;
            try
            {
                if (_useCertCollection)
                {
                    if (signCert == null)
                    {
                        LoadSignCert();
                    }
                    // Signs strData with the selected certificate's private key through
                    // PKCS1String.
                    strRet = signCert.PKCS1String(strData);
                }
                else
                {
                    if (string.IsNullOrEmpty(SignCertContent))
                    {
                        LoadSignCertContent();
                    }
                    string signCertContent = SignCertContent;
                    // The engine signs strData with the signing content passed alongside it and
                    // the fixed flags 0 and 1.
                    strRet = CertEngine.GetType().InvokeMember(StringTable.Get(1349376), BindingFlags.InvokeMethod, null, CertEngine, new object[] { strData, signCertContent, 0, 1 }).ToString();
                }
            }
            catch (Exception ex)
            {
                // The log message includes the full data that was to be signed.
                ShowLog(StringTable.Get(4654422) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace + StringTable.Get(266450) + strData);
                strRet = "";
            }
            return strRet;
        }

        /// <summary>
        /// 数据验证
        /// </summary>
        /// <param name="common_name_in_certificate"></param>
        /// <param name="strCertUnit"></param>
        /// <param name="signature"></param>
        /// <param name="cryptType"></param>
        /// <param name="extraInfo"></param>
        /// <param name="extraType"></param>
        /// <param name="verifyType"></param>
        /// <returns></returns>
        public override string DataVerify(string common_name_in_certificate, string strCertUnit, string signature, short cryptType, string extraInfo, short extraType, short verifyType)
        {
            try
            {
                // strCertUnit is parsed as UTF-8 bytes only to read the issuer. A parse failure
                // lands in the catch, which returns the same value as the non-matching engine
                // branch.
                X509Certificate2 pubCert = new X509Certificate2(Encoding.UTF8.GetBytes(strCertUnit));
                if (pubCert.Issuer.Contains(StringTable.Get(3177764)))
                {
                    if (certCollection == null)
                    {
                        certCollection = new EpCertToolLib.CertificateCollectionXClass();
                    }
                    // For issuers that contain the marker, verification goes through a
                    // CertificateX built from the Base64 text. The first parameter is passed to
                    // PKCS1Verify together with the signature.
                    EpCertToolLib.CertificateX verifyCert = certCollection.CreateCertificateBase64(strCertUnit);
                    if (verifyCert.PKCS1Verify(signature, common_name_in_certificate).ToString() == StringTable.Get(70514))
                    {
                        return StringTable.Get(11968);
                    }
                    return StringTable.Get(70514);
                }

                // Other certificates are checked by the engine using the caller's own text,
                // signature and certificate with flag 0. The engine's answer is mapped to the
                // other StringTable value on each branch, so both branches produce the same output
                // convention.
                if (CertEngine.GetType().InvokeMember(StringTable.Get(1349432), BindingFlags.InvokeMethod, null, CertEngine, new object[] { common_name_in_certificate, signature, strCertUnit, 0 }).ToString() == StringTable.Get(70514))
                {
                    return StringTable.Get(11968);
                }
                return StringTable.Get(70514);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4654448) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace + StringTable.Get(266572) + common_name_in_certificate + StringTable.Get(266586) + strCertUnit + StringTable.Get(266608) + signature);
                return StringTable.Get(70514);
            }
        }

        public override string DataVerifyOnServer(string common_name_in_certificate, string certificate, string signature)
        {
            string result;
            try
            {
                // Works without CAInit: it creates the collection and the engine itself when they
                // are missing.
                X509Certificate2 pubCert = new X509Certificate2(Encoding.UTF8.GetBytes(certificate));
                if (pubCert.Issuer.Contains(StringTable.Get(3177764)))
                {
                    if (certCollection == null)
                    {
                        certCollection = new EpCertToolLib.CertificateCollectionXClass();
                    }
                    // The certificate being verified is kept in a local, so signCert still holds
                    // the user's own certificate for later SignData or getter calls.
                    EpCertToolLib.CertificateX verifyCert = certCollection.CreateCertificateBase64(certificate);
                    if (verifyCert.PKCS1Verify(signature, common_name_in_certificate).ToString() == StringTable.Get(70514))
                    {
                        result = StringTable.Get(70514);
                    }
                    else
                    {
                        result = StringTable.Get(11968);
                    }
                    return result;
                }

                if (CertEngine == null)
                {
                    Type certEngineType = Type.GetTypeFromCLSID(new Guid(StringTable.Get(276608)));
                    CertEngine = Activator.CreateInstance(certEngineType);
                }

                // Unlike InitCertEngine, the issuer configuration is taken as-is from app settings
                // and passed to the same engine call. A missing setting passes null.
                string issuerConfig = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4618822)];
                CertEngine.GetType().InvokeMember(StringTable.Get(729486), BindingFlags.InvokeMethod, null, CertEngine, new object[] { issuerConfig });
                CertEngine.GetType().InvokeMember(StringTable.Get(729510), BindingFlags.InvokeMethod, null, CertEngine, new object[] { StringTable.Get(4618694) });

                object tmpresult = CertEngine.GetType().InvokeMember(StringTable.Get(1349432), BindingFlags.InvokeMethod, null, CertEngine, new object[] { common_name_in_certificate, signature, certificate, 0 });
                // An empty engine answer gives StringTable 11968. An answer equal to 70514 gives
                // 70514. Any other answer is checked a second time by VerifyEngine with seven
                // fixed-typed arguments.
                if (!string.IsNullOrEmpty(tmpresult.ToString()))
                {
                    if (tmpresult.ToString() == StringTable.Get(70514))
                    {
                        result = StringTable.Get(70514);
                    }
                    else
                    {
                        if (VerifyEngine == null)
                        {
                            Type verifyEngineType = Type.GetTypeFromCLSID(new Guid(StringTable.Get(1049080)));
                            VerifyEngine = Activator.CreateInstance(verifyEngineType);
                        }

                        Object CAVeriResult = VerifyEngine.GetType().InvokeMember(StringTable.Get(277170), BindingFlags.InvokeMethod, null, VerifyEngine, new object[] { common_name_in_certificate, certificate, signature, (short)0, "", (short)0, (short)1 }).ToString();

                        // The second check's 11968 answer becomes 70514; anything else becomes
                        // 11968.
                        if (CAVeriResult != null && Convert.ToString(CAVeriResult) == StringTable.Get(11968))
                        {
                            result = StringTable.Get(70514);
                        }
                        else
                        {
                            result = StringTable.Get(11968);
                        }
                    }
                }
                else
                {
                    result = StringTable.Get(11968);
                }
            }
            catch (Exception ex)
            {
                // Failures here go to WriteLog at Error level rather than ShowLog, and give
                // StringTable 11968.
                WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.Get(4618852) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                result = StringTable.Get(11968);
            }

            return result;
        }


        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Loads the encryption certificate only when encryptCert is null, unlike
                // GetCertSKID, which reloads it every time.
                if (_useCertCollection)
                {
                    if (encryptCert == null)
                    {
                        LoadEncryptCert();
                    }
                    return encryptCert.Content;
                }
                if (string.IsNullOrEmpty(EncryptCertContent))
                {
                    LoadEncryptCertContent();
                }
                return EncryptCertContent;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4654474) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取加密sk
        /// </summary>
        /// <param name="signature"></param>
        /// <param name="pathName"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string signature, string pathName)
        {
            // When pathName names an existing file, the public key comes from that file's
            // certificate. Otherwise it comes from the user's own encryption certificate.
            if (File.Exists(pathName))
            {
                ShowLog(StringTable.Get(4654516));
                // Five StringTable strings are removed from the file text before it is parsed and
                // passed on as certificate content.
                string certContent = File.ReadAllText(pathName).Replace(StringTable.Get(88944), "").Replace(StringTable.Get(89002), "").Replace(StringTable.Get(81380), "");
                certContent = certContent.Replace(StringTable.Get(85696), "");
                certContent = certContent.Replace(StringTable.Get(85702), "");
                try
                {
                    X509Certificate2 cert = new X509Certificate2(Encoding.UTF8.GetBytes(certContent));
                    // Certificates whose issuer contains the marker are encrypted through a
                    // CertificateX built from the cleaned text; others go to the engine with the
                    // text and flag 0.
                    if (cert.Issuer.Contains(StringTable.Get(3177764)))
                    {
                        certContent = certContent.Replace(StringTable.Get(85696), "");
                        certContent = certContent.Replace(StringTable.Get(85702), "");
                        EpCertToolLib.CertificateX fileCert = certCollection.CreateCertificateBase64(certContent);
                        return fileCert.PublicEncrypt(signature);
                    }
                    return CertEngine.GetType().InvokeMember(StringTable.Get(286656), BindingFlags.InvokeMethod, null, CertEngine, new object[] { signature, certContent, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.Get(4654548) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.Get(4654582));
                try
                {
                    if (_useCertCollection)
                    {
                        LoadEncryptCert();
                        return encryptCert.PublicEncrypt(signature);
                    }
                    // Reads the encryption content straight from the engine on each call, with the
                    // same method LoadEncryptCertContent uses, and does not touch the
                    // EncryptCertContent cache.
                    string encCert = CertEngine.GetType().InvokeMember(StringTable.Get(286550), BindingFlags.InvokeMethod, null, CertEngine, null).ToString();
                    return CertEngine.GetType().InvokeMember(StringTable.Get(286656), BindingFlags.InvokeMethod, null, CertEngine, new object[] { signature, encCert, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.Get(4654614) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 获取解密sk
        /// </summary>
        /// <param name="signature"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string signature)
        {
            // Decrypts with the private key. The collection path reloads encryptCert first; the
            // engine call receives only the data and flag 0, so the engine supplies the key
            // itself.
            try
            {
                if (_useCertCollection)
                {
                    LoadEncryptCert();
                    return encryptCert.PrivateDecrypt(signature);
                }
                return CertEngine.GetType().InvokeMember(StringTable.Get(286806), BindingFlags.InvokeMethod, null, CertEngine, new object[] { signature, 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4654648) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return "";
            }
        }
        #endregion

        /// <summary>
        /// 印章处理js片段（页面中引用）
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Builds the page script from fixed StringTable lines, five script paths read from app
            // settings with defaults, the issuer filter, both CertInit flags, the client setting,
            // and a Base64 issuer XML.
            StringBuilder strBuilder = new StringBuilder();

            string mainJsPath = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4618884)];
            if (string.IsNullOrEmpty(mainJsPath))
            {
                mainJsPath = StringTable.Get(4618920);
            }
            string jsPath2 = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4623420)];
            if (string.IsNullOrEmpty(jsPath2))
            {
                jsPath2 = StringTable.Get(4623456);
            }
            string jsPath3 = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4627758)];
            if (string.IsNullOrEmpty(jsPath3))
            {
                jsPath3 = StringTable.Get(4627790);
            }
            string jsPath4 = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4631748)];
            if (string.IsNullOrEmpty(jsPath4))
            {
                jsPath4 = StringTable.Get(4631782);
            }
            string jsPath5 = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4635740)];
            if (string.IsNullOrEmpty(jsPath5))
            {
                jsPath5 = StringTable.Get(4635772);
            }

            string issuerFilter = GetIssuerFilter();
            string[] issuers = GetIssuer().Split(new char[] { ';' });
            // This XML is built exactly as in InitCertEngine, so the client script and the engine
            // receive the same issuer list. Both copies must change together.
            XmlDocument xmlDoc = new XmlDocument();
            XmlElement rootNode = xmlDoc.CreateElement(StringTable.Get(1349010));
            xmlDoc.AppendChild(rootNode);

            byte[] bytes;
            string issuerConfig, certCheckFlag, certPromptFlag, clientSetting, mainScriptTag, scriptTag2, scriptTag3, scriptTag4, scriptTag5;
            for (int i = 0; i < issuers.Length; i++)
            {
                XmlElement itemNode = xmlDoc.CreateElement(StringTable.Get(1349038));
                rootNode.AppendChild(itemNode);

                XmlElement nameNode = xmlDoc.CreateElement(StringTable.Get(1349064));
                nameNode.InnerText = issuers[i];
                itemNode.AppendChild(nameNode);

                XmlElement typeNode = xmlDoc.CreateElement(StringTable.Get(1349080));
                typeNode.InnerText = StringTable.Get(70508);
                itemNode.AppendChild(typeNode);
            }

            bytes = Encoding.GetEncoding(StringTable.Get(1349092)).GetBytes(xmlDoc.InnerXml.ToString());
            issuerConfig = Convert.ToBase64String(bytes, 0, bytes.Length);

            strBuilder.AppendLine(StringTable.Get(4609276));
            strBuilder.AppendLine(StringTable.Get(4639730));

            certCheckFlag = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4639804)];
            if (string.IsNullOrEmpty(certCheckFlag))
            {
                // A missing check or prompt setting defaults to StringTable 70514 here. CertInit
                // itself treats a missing value as "not equal".
                certCheckFlag = StringTable.Get(70514);
            }
            certPromptFlag = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4639836)];
            if (string.IsNullOrEmpty(certPromptFlag))
            {
                certPromptFlag = StringTable.Get(70514);
            }
            clientSetting = System.Configuration.ConfigurationManager.AppSettings[StringTable.Get(4639868)];
            // A missing client setting is only logged. String concatenation treats the null as
            // empty text in the output below.
            if (string.IsNullOrEmpty(clientSetting))
            {
                NorvoBex.ComFunction.ShowLog(StringTable.Get(4639892));
            }

            strBuilder.AppendLine(StringTable.Get(4639932));
            strBuilder.AppendLine(StringTable.Get(1505244) + issuerFilter + StringTable.Get(1505682));
            strBuilder.AppendLine(StringTable.Get(1506360) + issuerFilter + StringTable.Get(1506796));
            strBuilder.AppendLine(StringTable.Get(4640072) + certCheckFlag + StringTable.Get(4640172));
            strBuilder.AppendLine(StringTable.Get(4640538) + certPromptFlag + StringTable.Get(4640638));
            strBuilder.AppendLine(StringTable.Get(1349782) + mainJsPath + StringTable.Get(4641162) + issuerConfig + StringTable.Get(4654678));
            strBuilder.AppendLine(StringTable.Get(4642162));
            strBuilder.AppendLine(StringTable.Get(4642766));
            strBuilder.AppendLine(StringTable.Get(4643974));
            strBuilder.AppendLine(StringTable.Get(4644262));
            strBuilder.AppendLine(StringTable.Get(4644550));
            strBuilder.AppendLine(StringTable.Get(4645066));
            strBuilder.AppendLine(StringTable.Get(1453596));
            strBuilder.AppendLine(StringTable.Get(4645572));
            strBuilder.AppendLine(StringTable.Get(4646172));

            mainScriptTag = StringTable.Get(4646776) + mainJsPath + StringTable.Get(4646816);
            scriptTag2 = StringTable.Get(4646776) + jsPath2 + StringTable.Get(4647064);
            scriptTag3 = StringTable.Get(4646776) + jsPath3 + StringTable.Get(4647064);
            scriptTag4 = StringTable.Get(4646776) + jsPath4 + StringTable.Get(4647064);
            scriptTag5 = StringTable.Get(4646776) + jsPath5 + StringTable.Get(4647064);

            // The five script tags share one prefix; the main tag has its own suffix. They are
            // emitted in the order 3, 4, 5, 2, main.
            strBuilder.AppendLine(StringTable.Get(4655548) + scriptTag3 + StringTable.Get(4647554) + scriptTag4 + StringTable.Get(4647648) + scriptTag5 + StringTable.Get(4647740) + scriptTag2 + StringTable.Get(4647760) + mainScriptTag + StringTable.Get(4647780));
            strBuilder.AppendLine(StringTable.Get(4647952));
            strBuilder.AppendLine(StringTable.Get(4648640));
            strBuilder.AppendLine(StringTable.Get(4649838));
            strBuilder.AppendLine(StringTable.Get(4650382) + mainJsPath + StringTable.Get(4650748));
            strBuilder.AppendLine(StringTable.Get(4651292));
            strBuilder.AppendLine(StringTable.Get(4651704));
            strBuilder.AppendLine(StringTable.Get(4652172));
            strBuilder.AppendLine(StringTable.Get(4652324));
            strBuilder.AppendLine(StringTable.Get(4652474));
            strBuilder.AppendLine(StringTable.Get(4653182) + clientSetting + StringTable.Get(4653384) + clientSetting + StringTable.Get(4653744));

            return strBuilder;
        }


        /// <summary>
        /// 印章对象（页面中使用）
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Fixed lines only, with no configuration or state involved.
            StringBuilder strBuilder = new StringBuilder();
            strBuilder.AppendLine(StringTable.Get(294504));
            strBuilder.AppendLine(StringTable.Get(285574));
            strBuilder.AppendLine(StringTable.Get(1459828));
            strBuilder.AppendLine(StringTable.Get(4653766));
            strBuilder.AppendLine(StringTable.Get(434060));
            strBuilder.AppendLine(StringTable.Get(433614));
            strBuilder.AppendLine(StringTable.Get(1529380));
            strBuilder.AppendLine(StringTable.Get(521652));

            return strBuilder;
        }

        /// <summary>
        /// 印章处理JS封装（Alvorio.JS.4类型，HTML中调用）
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strBuilder = new StringBuilder();

            // HttpContext.Current is only set during an ASP.NET request. Outside one this line
            // throws, and the method has no catch.
            string AppPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.Get(265538);

            strBuilder.AppendLine(StringTable.Get(265544) + AppPath + StringTable.Get(265620));

            return strBuilder;
        }

        /// <summary>
        /// 将ios软件的AXD名称返回给前台
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        #region 印章制作类
        /// <summary>
        /// 印章制作机构可以提供的证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Same constant that InitCertEngine and EpClientJS write as each issuer's type value.
            return StringTable.Get(70508);
        }
        public override string CheckCert()
        {
            try
            {
                string retStr = "";
                // Throws when no collection certificate was selected, because signCert is null;
                // the catch then returns a fixed string.
                string xmcode = signCert.CertXMCode;
                // An empty CertSN never matches, so the mismatch text, which embeds CertSN, is
                // returned.
                if (!string.IsNullOrEmpty(CertSN) && CertSN == xmcode)
                {
                    retStr = StringTable.Get(1540936);
                }
                else
                {
                    retStr = StringTable.Get(4655852) + CertSN + StringTable.Get(4655920);
                }
                return retStr;
            }
            catch (Exception)
            {
                return StringTable.Get(1540936);
            }
        }


        public override int CheckUserPin(string pinCode)
        {
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            Form frm = null;
            try
            {
                // The ActiveX wrapper is sited in a Form that is never shown, because the control
                // needs a host before its methods work. BeginInit and EndInit bracket adding it to
                // the form.
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                frm = new Form();

                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                frm.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();

                // Tries mode 36 first. A result of 1 is final, 0 retries with mode 28 and returns
                // that result, and any other value passes through unchanged. Exceptions give 2.
                int tempRes = axDocEdit.CheckUserPin(36, pinCode, "");
                if (tempRes == 1)
                {
                    return 1;
                }
                else if (tempRes == 0)
                {
                    return axDocEdit.CheckUserPin(28, pinCode, "");
                }
                else
                {
                    return tempRes;
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4653970) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The form and the control are released on every path, including after an
                // exception.
                if (frm != null)
                {
                    frm.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }

        }

        /// <summary>
        /// 获取设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // A new library instance is created per call and queries device 0. A null or empty
                // serial gives "". Unlike the other methods, a failure is logged and then rethrown
                // to the caller.
                CertXLib = new HSICCERTXLib.CertXClass();
                string devSN = CertXLib.Alvorio_GetDevSN(0).ToString();
                if (!string.IsNullOrEmpty(devSN))
                {
                    return devSN;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4654004) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                throw ex;
            }
            finally
            {
                CertXLib = null;
            }
        }

        /// <summary>
        /// 返回安证通印章类型代码
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }


        /// <summary>
        /// 安证通制作印章返回值
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary with three fixed StringTable pairs on each call, so callers
            // may modify it freely.
            return new Dictionary<string, string>() {
                        { StringTable.Get(294708), StringTable.Get(294720) },
                        { StringTable.Get(294732), StringTable.Get(1632536) },
                        { StringTable.Get(297556), StringTable.Get(1635284) }
                     };
        }

        /// <summary>
        /// 修复D2控件
        /// </summary>
        /// <param name="repairType">第1级，部分修复
        ///                          第2级，完全修复
        ///                         </param>
        /// <returns></returns>
        public override int Repair4D2(int repairType)
        {
            try
            {
                // A repairType other than 1 or 2 matches no case and returns -1. Any exception
                // returns 1.
                int repairResult = -1;
                int tmpResult = -1;
                switch (repairType)
                {
                    case 1:

                        // Level 1 runs an executable beside the application, blocks until it
                        // exits, and returns its exit code.
                        System.Diagnostics.Process p = System.Diagnostics.Process.Start(Application.StartupPath + StringTable.Get(4655932), "");
                        p.WaitForExit();

                        repairResult = p.ExitCode;
                        break;
                    case 2:
                        //证书管理库对象
                        CertXLib = new HSICCERTXLib.CertXClass();

                        // Level 2 queries the certificate count for device 0. A result of 2 is
                        // reported as 0; any other value is returned unchanged.
                        tmpResult = CertXLib.Alvorio_GetDevCertNum(0);
                        if (tmpResult == 2)
                        {
                            repairResult = 0;
                        }
                        else
                        {
                            repairResult = tmpResult;
                        }
                        break;
                }
                return repairResult;

            }
            catch (Exception ex)
            {
                ShowLog(StringTable.Get(4655976) + ex.Message + Environment.NewLine + StringTable.Get(4616942) + ex.StackTrace);
                return 1;
            }
            finally
            {
                CertXLib = null;
            }
        }

        #endregion
        #endregion
    }
}
