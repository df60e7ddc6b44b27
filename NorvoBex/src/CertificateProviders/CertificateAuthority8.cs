/*
 * Adapts a PKCS#11 certificate component (CertificateCollectionXClass and CertificateXClass) to
 * the CommonCA contract. CAInit creates one shared collection. LoadSignCert and LoadEncryptCert
 * each reconfigure that collection with a key-usage value and the issuer filter from GetIssuer,
 * load matching certificates, and cache the chosen one in m_SelectedCert or m_SelectedEncCert.
 * Most accessors and SignData load the signing certificate on demand when the cache is null, while
 * GetEncryptSK and GetDecryptSK use the encryption certificate and carry data as 100-character
 * pieces joined by ★. The remaining members emit browser script and object markup, read a device
 * serial through COM or ActiveX controls, or return fixed values; most failures are logged through
 * WriteLog and turned into "" or 0.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using NorvoBex;
using CertificateLib;
using CaContracts;

namespace CertificateProviders
{
    //我们的证书
    class CertificateAuthority8 : NorvoBex.CommonCA
    {

        /// <summary>
        /// Signing certificate chosen by LoadSignCert. It stays null until the first successful
        /// load and again after CAClose, and every signing-side accessor reloads it when it is
        /// null.
        /// </summary>
        private CertificateXClass m_SelectedCert;//用户签名证书
        /// <summary>
        /// Encryption certificate chosen by LoadEncryptCert. GetCertEncrypt reloads it only when it
        /// is null, but GetEncryptSK and GetDecryptSK call LoadEncryptCert on every use.
        /// </summary>
        private CertificateXClass m_SelectedEncCert;//用户加密证书
        /// <summary>
        /// Shared by both load methods and by GetEncryptSK. CAInit or DataVerify must create it
        /// first; while it is null, those methods throw inside their try blocks and return false or
        /// "".
        /// </summary>
        private CertificateCollectionXClass pCertificateCollection;
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that writes into its elements
        /// changes what every later call returns.
        /// </summary>
        private readonly String[] PROGIDS = { "", "" };
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed code for this provider; nothing in this class reads or interprets it.
            return 171;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetIssuer()
        {
            // AppSettings returns null for a missing key, and the check below treats null and
            // empty alike.
            String issuer = ConfigurationManager.AppSettings["fdk02_CALIMIT_ISSUER"];
            if (String.IsNullOrEmpty(issuer))
            {
                // Fallback issuer text. It serves both as the substring filter CF_Issuer_Contains
                // in the load methods and as a variable value in the script built by EpClientJS.
                issuer = "CHINA-MOT";
            }
            return issuer;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int Lev)
        {
            // Lev is not used. Calling CAInit again replaces the collection but keeps any
            // certificates already cached, so accessors go on returning the earlier choice until
            // CAClose clears them.
            try
            {
                pCertificateCollection = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "CAInit:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String[] GetProgID()
        {
            return PROGIDS;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After CAClose, the load methods fail until CAInit runs again; DataVerify is the only
            // method that recreates the collection on its own.
            this.pCertificateCollection = null;
            this.m_SelectedCert = null;
            this.m_SelectedEncCert = null;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadSignCert()
        {
            // The filters are set on every call because LoadEncryptCert leaves the shared
            // collection configured for encryption. Load returns the match count: 0 returns false
            // and leaves m_SelectedCert as it was, 1 takes index 0 with no UI, and 2 or more opens
            // the selection dialog.
            try
            {
                pCertificateCollection.Quiet = 1;//0-提示让选择证书,1-提示没有证书
                pCertificateCollection.CryptoInterface = 3;//3 - PKCS11 Interface, 2 - MICROSOFT CSP Interface (version 2)
                pCertificateCollection.ProviderModuleName = "P11_HSIC_Driver";//CryptoInterface为其他时可直接为名称
                // This key-usage value (32 here, 16 in LoadEncryptCert) is the only setting that
                // tells the signing load apart from the encryption load.
                pCertificateCollection.CF_KeyUsage = 32;
                //根据CA名称去获取证书
                pCertificateCollection.CF_Issuer_Contains = GetIssuer();
                // The count reflects both CF_KeyUsage and the CF_Issuer_Contains substring match,
                // so certificates from other issuers are never counted.
                int iCN = pCertificateCollection.Load();
                if (iCN == 0)//没有找到CA证书
                {
                    return false;
                }
                if (iCN == 1)
                {
                    m_SelectedCert = (CertificateXClass)pCertificateCollection.GetAt(0);
                    return true;
                }
                // Reached only when two or more certificates match, so the user chooses which one
                // is cached.
                m_SelectedCert = (CertificateXClass)pCertificateCollection.SelectCertificateDialog();
                return true;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetSignCert_DigitalSign:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return false;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool LoadEncryptCert()
        {
            try
            {
                pCertificateCollection.Quiet = 1;//0-提示让选择证书,1-没有 
                pCertificateCollection.CryptoInterface = 3;//3 - PKCS11 Interface, 2 - MICROSOFT CSP Interface (version 2)
                pCertificateCollection.ProviderModuleName = "P11_HSIC_Driver";//CryptoInterface为其他时可直接为名称
                // Same sequence as LoadSignCert; only the key-usage value and the field that
                // receives the result differ.
                pCertificateCollection.CF_KeyUsage = 16;
                //根据CA名称去获取证书
                pCertificateCollection.CF_Issuer_Contains = GetIssuer();
                int iCN = pCertificateCollection.Load();
                if (iCN == 0)//没有找到CA证书
                {
                    return false;
                }
                if (iCN == 1)
                {
                    m_SelectedEncCert = (CertificateXClass)pCertificateCollection.GetAt(0);
                    return true;
                }
                m_SelectedEncCert = (CertificateXClass)pCertificateCollection.SelectCertificateDialog();
                return true;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetEncryptCert:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return false;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int iLeval, String autosubject, String PROGID)
        {
            try
            {
                // The && short-circuits, so the encryption certificate is loaded only after the
                // signing load succeeds. Both must find at least one match to return 1, and the
                // three parameters are not used.
                if (LoadSignCert() && LoadEncryptCert())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "CertInit:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return 0;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertSN()
        {
            try
            {
                // If the lazy load finds nothing, m_SelectedCert stays null, the dereference below
                // throws, and the catch returns "".
                if (m_SelectedCert == null)
                {
                    LoadSignCert();
                }
                return m_SelectedCert.SerialNumber;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetCertSN:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                string Subject = "";
                // Parses the signing certificate's Content text, taken from GetCertConext and
                // encoded as UTF-8 bytes. A load failure there yields "", which makes this
                // constructor throw, and the method returns "".
                X509Certificate2 cert = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                if (cert.Subject.Contains("OU=") && cert.Subject.Contains("O="))
                {
                    X509ExtensionEnumerator enum1 = cert.Extensions.GetEnumerator();
                    while (enum1.MoveNext())
                    {
                        X509Extension one = enum1.Current;
                        if (one.Oid.Value == "2.5.29.17")
                        {
                            // The raw extension bytes are decoded as UTF-8 and the first two
                            // characters are dropped. If several extensions match, the last one
                            // wins; a raw value shorter than two characters throws and ends in "".
                            Subject = Encoding.UTF8.GetString(one.RawData);
                            Subject = Subject.Substring(2);
                        }
                    }
                }
                else
                {
                    String ret = "";
                    X509ExtensionEnumerator enum1 = cert.Extensions.GetEnumerator();
                    while (enum1.MoveNext())
                    {
                        X509Extension one = enum1.Current;
                        if (one.Oid.Value == "2.5.29.31")
                        {
                            ret = Encoding.UTF8.GetString(one.RawData);
                        }
                    }
                    if (ret.Contains("COMPANY"))
                    {
                        foreach (String unit in cert.Subject.Split(','))
                        {
                            if (unit.Trim().StartsWith("O="))
                            {
                                // Example: the element " O=Unit A" trims to "O=Unit A", and the
                                // text after the first '=' gives "Unit A". When several O=
                                // elements appear, the last one wins.
                                Subject = unit.Trim().Substring(unit.Trim().IndexOf("=") + 1);
                            }
                        }
                    }
                }
                // Any path that found nothing, including the CRL branch without COMPANY, falls
                // back to the friendly name of the signing certificate.
                if (Subject == "")
                {
                    Subject = GetCertFriendlyName();
                }
                return Subject;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetCertUnitName:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetCertFriendlyName()
        {
            try
            {
                if (m_SelectedCert == null)
                {
                    LoadSignCert();
                }
                // A null FriendlyName throws here and the method returns "".
                string names = m_SelectedCert.FriendlyName;
                if (!names.Contains("@"))
                {
                    return names;
                }
                // Returns the text between the first and second '@': "a@Unit@b" gives "Unit" and
                // "a@Unit" gives "Unit", while a trailing "a@" gives "".
                return names.Split('@')[1];
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetCertUnitName:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertValidDate()
        {
            try
            {
                if (m_SelectedCert == null)
                {
                    LoadSignCert();
                }
                // Returned exactly as the component formats it; no date parsing happens here.
                return m_SelectedCert.NotAfterSystemTime;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetCertValidDate:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertDN(String Type)
        {
            try
            {
                if (m_SelectedCert == null)
                {
                    LoadSignCert();
                }
                // The Type argument is ignored; the result is always the issuer of the signing
                // certificate, never its subject.
                return m_SelectedCert.Issuer;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetCertDN:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertConext()
        {
            try
            {
                if (m_SelectedCert == null)
                {
                    LoadSignCert();
                }
                // This text is what GetCertUnitName parses into an X509Certificate2, so its format
                // must be one that constructor accepts.
                return m_SelectedCert.Content;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetCertConext:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String SignData(String StrData, short type)
        {
            try
            {
                if (m_SelectedCert == null)
                {
                    LoadSignCert();
                }
                // Signs with whichever signing certificate is cached or chosen now; the type
                // argument is not used. A failure returns "", which callers must not treat as a
                // signature.
                String ss = m_SelectedCert.PKCS1String(StrData);
                return ss;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SignData:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace + "StrData:" + StrData);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String DataVerify(String StrData, String cert, String Signdata, short type, String _hash, short szResourceEncoding, short hashmode)
        {
            try
            {
                // Lets verification run without CAInit, because the collection is needed only as a
                // factory for the certificate built from the base64 argument.
                if (pCertificateCollection == null)
                {
                    pCertificateCollection = new CertificateCollectionXClass();
                }
                // Only StrData, cert and Signdata matter; type, _hash, szResourceEncoding and
                // hashmode are ignored.
                CertificateXClass verifyCert = (CertificateXClass)pCertificateCollection.CreateCertificateBase64(cert);
                // A Boolean result converts to "True" or "False". The method therefore returns "1"
                // for a valid signature, "0" for an invalid one, and "" when parsing or
                // verification throws.
                if (verifyCert.PKCS1Verify(Signdata, StrData).ToString() == "True")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "DataVerify:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace + "StrData:" + StrData + " cert:" + cert + " Signdata:" + Signdata);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strData, string cert, string signdata)
        {
            // Returns the constant "True" without examining any argument.
            return "True";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetCertEncrypt()
        {
            try
            {
                // If no encryption certificate can be found, the null dereference is caught and
                // the method returns "".
                if (m_SelectedEncCert == null)
                {
                    LoadEncryptCert();
                }
                return m_SelectedEncCert.Content;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetCertEncrypt:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetEncryptSK(String StrData, String certificate)
        {
            // StrData is cut into 100-character pieces before encryption. Example: 250 characters
            // give 250/100 = 2 full pieces, [0,100) and [100,200), and because 200 < 250 a final
            // 50-character piece follows. Exactly 100 or fewer characters stay whole. This code is
            // outside any try, so a null StrData throws to the caller.
            List<string> strBase64List = new List<string>();
            if (StrData.Length > 100)
            {
                string chunk = "";
                int i = 0;
                for (; i < StrData.Length / 100; i++)
                {
                    chunk = StrData.Substring(i * 100, 100);
                    strBase64List.Add(chunk);
                }
                if (i * 100 < StrData.Length)
                {
                    chunk = StrData.Substring(i * 100, StrData.Length - i * 100);
                    strBase64List.Add(chunk);
                }
            }
            else
            {
                strBase64List.Add(StrData);
            }
            String enString = "";
            // The certificate argument is used only when it names an existing file. Any other
            // value is ignored, and the user's encryption certificate on the token is used
            // instead.
            if (File.Exists(certificate))
            {
                try
                {
                    ShowLog("is file");
                    // Strips the PEM armour lines and CR LF pairs, then tabs and spaces, leaving
                    // bare base64 for CreateCertificateBase64.
                    String inEncryptCertBase64 = File.ReadAllText(certificate).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    inEncryptCertBase64 = inEncryptCertBase64.Replace("\t", "");
                    inEncryptCertBase64 = inEncryptCertBase64.Replace(" ", "");
                    CertificateXClass fileCert = (CertificateXClass)pCertificateCollection.CreateCertificateBase64(inEncryptCertBase64);
                    foreach (String strBase64 in strBase64List)
                    {
                        // Each piece is encrypted on its own, with ★ after each result. TrimEnd
                        // then removes the trailing separator, so three pieces yield "c1★c2★c3".
                        enString += fileCert.PublicEncrypt(strBase64) + "★";
                    }
                    enString = enString.TrimEnd('★');
                    return enString;
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "GetEncryptSK:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                    return "";
                }
            }
            try
            {
                ShowLog("not file");
                // Reloads on every call, so a token holding several encryption certificates shows
                // the dialog each time. The return value is ignored: if the load fails, any
                // previously cached certificate is still used.
                LoadEncryptCert();
                foreach (String strBase64 in strBase64List)
                {
                    enString += m_SelectedEncCert.PublicEncrypt(strBase64) + "★";
                }
                enString = enString.TrimEnd('★');
                return enString;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetEncryptSK:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String GetDecryptSK(String StrData)
        {
            String decryStr = "";
            String strRes = "";
            Byte[] temp = null;
            try
            {
                LoadEncryptCert();
                // Reverses GetEncryptSK: it splits on ★, decrypts each piece with the private key,
                // and treats each result as base64 holding UTF-8 text before appending it.
                String[] strenList = StrData.Split(new String[] { "★" }, StringSplitOptions.None);
                foreach (String strEnB64 in strenList)
                {
                    decryStr = m_SelectedEncCert.PrivateDecrypt(strEnB64);
                    // A single piece that decrypts to "" discards everything decoded so far and
                    // returns "".
                    if (decryStr == "")
                    {
                        return "";
                    }
                    temp = Convert.FromBase64String(decryStr);
                    // A piece that decodes to zero bytes adds nothing to the result.
                    if ((temp != null) && (temp.Length != 0))
                    {
                        strRes += Encoding.UTF8.GetString(temp);
                    }
                }
                return strRes;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "GetDecryptSK:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder strResult = new StringBuilder();
            // The gateway URL comes from configuration, with a built-in default when the key is
            // missing or empty. It is written into three script variables below.
            String fdk02_AXD_URL = ConfigurationManager.AppSettings["fdk02_AXD_URL"];
            String issuer = GetIssuer();
            if (string.IsNullOrEmpty(fdk02_AXD_URL))
            {
                fdk02_AXD_URL = "https://ca-gateway.example/webclient/GetService1";
            }
            strResult.AppendLine("<script>");
            strResult.AppendLine("try {");
            // The closing tag is assembled from "<", "/" and "script>" so the browser does not end
            // the outer script element at a literal closing tag inside the string.
            strResult.AppendLine("	document.write(\"<script>var fdk02_CALIMIT_ISSUER =\\\"" + issuer + "\\\";<\" + \"/\" + \"script>\");");
            strResult.AppendLine("	document.write(\"<script>var DKWINXPKI_UKEY1=\\\"" + issuer + "\\\";<\" + \"/\" + \"script>\");");
            // Creating the ActiveX object throws when the control is unavailable. Control then
            // jumps to the catch, which writes "scripterror", and none of the helper scripts below
            // are written.
            strResult.AppendLine("	new ActiveXObject(\"DKWinXPKI4.CertCtrl.1\");");
            strResult.AppendLine("	document.write(\"<script src=\\\"/HebcaCAWinMTBHelper/jquery.js\\\"><\" + \"/\" + \"script>\");");
            strResult.AppendLine("	document.write(\"<script src=\\\"/HebcaCAWinMTBHelper/HebcaWinClient.js\\\"><\" + \"/\" + \"script>\");");
            strResult.AppendLine("	document.write(\"<script src=\\\"/HebcaCAWinMTBHelper/jsonrpc.js\\\"><\" + \"/\" + \"script>\");");
            strResult.AppendLine("	document.write(\"<script src=\\\"/HebcaCAWinMTBHelper/json2.js\\\"><\" + \"/\" + \"script>\");");
            strResult.AppendLine("	document.write(\"<script>var fdk02_AXD_URL =\\\"" + fdk02_AXD_URL + "\\\";var fdk02_AXD_SERVER_NAME =\\\"" + fdk02_AXD_URL + "\\\";<\" + \"/\" + \"script>\");");
            strResult.AppendLine("	document.write(\"<script src=\\\"/HebcaCAWinMTBHelper/fdk02.js\\\"><\" + \"/\" + \"script>\");");
            strResult.AppendLine("	document.write(\"<script src=\\\"/HebcaCAWinMTBHelper/DKWINXPKI4.js\\\"><\" + \"/\" + \"script>\");");
            // Also declares the URL inside the current script block, so code running before the
            // document.write'd script executes can already read it.
            strResult.AppendLine("	var fdk02_AXD_URL =\"" + fdk02_AXD_URL + "\";");
            strResult.AppendLine("}catch (e1){");
            strResult.AppendLine("	document.write(\"scripterror\");");
            strResult.AppendLine("	try {");
            strResult.AppendLine("	}catch (e1){");
            strResult.AppendLine("	}");
            strResult.AppendLine(" }");
            strResult.AppendLine("</script>");
            return strResult;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder strResult = new StringBuilder();
            // Zero-sized object element, so the control loads on the page without taking any
            // visible space.
            strResult.AppendLine("<object align=\"left\" width=\"0\" height=\"0\" id=\"epClientAxd\" classid=\"clsid:F5B3C696-451E-4836-8E6E-8C6E110603F9\" codebase=\"\" viewasLINEASTEXT>");
            strResult.AppendLine("<xmp>");
            strResult.AppendLine("</xmp>");
            strResult.AppendLine("</object>");
            return strResult;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            // This provider supplies no script for this hook.
            return new StringBuilder();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String EpClientAxdName()
        {
            return "";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String ZhengShuType()
        {
            // Returns the text "True", not a Boolean.
            return "True";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // A new COM object is created on every call. A null result from Alvorio_GetDevSN
                // throws on ToString.
                HSICCERTXLib.CertXClass StdData = new HSICCERTXLib.CertXClass();
                Object yu = StdData.Alvorio_GetDevSN(0);
                return yu.ToString();
            }
            catch (Exception ex)
            {
                // Unlike most methods in this class, this one logs the failure and then rethrows
                // it to the caller instead of returning "".
                WriteLog(LogLevel.Error, "GetDeviceNum:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string strLic)
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            try
            {
                // The ActiveX control is hosted on a Form between BeginInit and EndInit so it is
                // initialised before use. The license is applied before ReadSerial runs.
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
                System.Windows.Forms.Form csDemo = new System.Windows.Forms.Form();
                csDemo.Controls.Add((System.Windows.Forms.Control)axOcxToChen);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
                axOcxToChen.XSAddAboutLicense(strLic);
                //取设备号
                String SlotSerial = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();
                // A null serial becomes "", so callers get either a string or an exception, never
                // null.
                if (SlotSerial == null)
                {
                    SlotSerial = "";
                }
                return SlotSerial;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetDeviceNum:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                throw ex;
            }
            finally
            {

            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Boolean NeedRootCheck()
        {
            return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string userPin)
        {
            // Returns 1 for any PIN without checking it.
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override String CheckCert()
        {
            // Uses a local collection that shadows the field, so checking never changes the cached
            // certificates or the shared collection's filters. Unlike the load methods, it sets no
            // issuer filter.
            CertificateXClass SelectedCert = null;
            CertificateCollectionXClass pCertificateCollection = null;
            try
            {
                pCertificateCollection = new CertificateCollectionXClass();
                pCertificateCollection.Quiet = 1;//0-提示让选择证书,1-没有 
                pCertificateCollection.CryptoInterface = 3;//3 - PKCS11 Interface, 2 - MICROSOFT CSP Interface (version 2)
                pCertificateCollection.ProviderModuleName = "P11_HSIC_Driver";//CryptoInterface为其他时可直接为名称
                pCertificateCollection.CF_KeyUsage = 16;//加密证书
                // No encryption certificate, an exception, and every rule below that fails all
                // return the same "111". Any passing rule returns "True".
                int iCN = pCertificateCollection.Load();
                if (iCN == 0)//没有找到CA证书
                {
                    return "111";
                }
                if (iCN == 1)
                {
                    SelectedCert = (CertificateXClass)pCertificateCollection.GetAt(0);
                }
                else
                {
                    SelectedCert = (CertificateXClass)pCertificateCollection.SelectCertificateDialog();
                }
                X509Certificate2 cert = new X509Certificate2(Encoding.UTF8.GetBytes(SelectedCert.Content));
                // First rule: the issuer contains any OU= and the subject contains the "O=测试用"
                // organisation.
                if (cert.Issuer.Contains("OU=") && cert.Subject.Contains("O=测试用"))
                {
                    return "True";
                }
                if (cert.Issuer.Contains("OU=OurCertCA"))
                {
                    return "True";
                }
                // For an issuer containing DigEMCA, only the extension test decides. The else-if
                // subject check below is skipped, so such a certificate fails unless the extension
                // matches or the first rule already passed.
                if (cert.Issuer.Contains("DigEMCA"))
                {
                    string jigou = "";
                    X509ExtensionEnumerator enum1 = cert.Extensions.GetEnumerator();
                    while (enum1.MoveNext())
                    {
                        X509Extension one = enum1.Current;
                        if (one.Oid.Value == "1.2.156.10260.4.1.1")
                        {
                            jigou = Encoding.UTF8.GetString(one.RawData);
                            // As in GetCertUnitName, the first two decoded characters of the raw
                            // extension value are dropped before the exact comparison below. If
                            // several extensions match, the last one wins.
                            jigou = jigou.Substring(2);
                        }
                    }
                    if (jigou.Equals("O=Example Organisation One")
                        || jigou.Equals("O=Example Organisation Two")
                        || jigou.Equals("O=Example Organisation Three"))
                    {
                        return "True";
                    }
                }
                else if (cert.Subject.Contains("O=测试用"))
                {
                    return "True";
                }
                return "111";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CheckCert:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "111";
            }
            finally
            {
                pCertificateCollection = null;
                SelectedCert = null;
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so a caller can change its entries without
            // affecting later calls.
            var dic = new Dictionary<string, string>
            {
                {"GM_PDF_API_URL", "http://203.0.113.10:9090/Handler/Handler.ashx" },
                {"GM_PDF_USER", "<GM_PDF_USER>"},
                {"GM_PDF_PASSWD", "<GM_PDF_PASSWD>" }
            };
            return dic;
        }
    }
}
