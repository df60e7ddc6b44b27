/*
 * Wraps a certificate COM control behind the CommonCA interface, driving it entirely through
 * late-bound InvokeMember calls on the object held in certControl. CAInit creates that object and
 * CertInit has it list and select a certificate; selection clears the cached signing and
 * encryption contexts. The getter, signing and key-wrapping methods then reload those contexts on
 * demand and pass them back to the same object. DataVerifyOnServer can create the control itself
 * and falls back to a second, lazily created verifier object. The EpClient methods emit HTML and
 * script for a hosting page that uses the same class ids, and most failures are logged and turned
 * into "", "false" or 0.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using AxIWEBOALib;
using NorvoBex;
using static NorvoBex.CABase;
using log4net;
using Microsoft.Win32;


namespace CertificateBridge2
{
    /// <summary>
    /// Each certificate operation is a reflection call by method name on a COM object, so a
    /// misspelled name or a wrong argument count fails only at run time and lands in the caller's
    /// catch block.
    /// </summary>
    internal class CertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Main COM object created by CAInit (or DataVerifyOnServer when still null) and set back
        /// to null by CAClose; when it is null, the InvokeMember calls below throw and their catch
        /// blocks return the failure value.
        /// </summary>
        private object certControl;
        /// <summary>
        /// Second COM object, created only by DataVerifyOnServer the first time a server check does
        /// not answer "true", and reused after that.
        /// </summary>
        private object verifyControl;
        /// <summary>
        /// Cached result of the control's certcontext call; an empty string means "not loaded yet",
        /// so getters call LoadCachedCert before using it.
        /// </summary>
        private string signCertContext;
        /// <summary>
        /// Cached result of certkxcontext, following the same empty-means-unloaded rule as
        /// signCertContext.
        /// </summary>
        private string encryptCertContext;
        /// <summary>
        /// Returned as is by GetProgID; the constructor sets it to two empty strings.
        /// </summary>
        private string[] progIds;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 104;
        }

        /// <summary>
        /// Returns 1 when the COM object is created and 0 after logging any failure, leaving
        /// certControl unchanged in that case.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int option)
        {
            try
            {
                // GetTypeFromCLSID yields a COM type even when the class is not registered;
                // CreateInstance then throws and the catch returns 0.
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("8DC20F4D-0155-4e77-8193-5FCEB077E5D7"));
                certControl = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception exception)
            {
                ShowLog("初始化天威西安CAOCX控件异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace);
                return 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            certControl = null;
        }

        /// <summary>
        /// Returns 1 when the control reports a non-empty selection and 0 otherwise, including when
        /// any call throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int option, string param1, string param2)
        {
            try
            {
                // Runs before openxml; if the call returns null, ToString throws and the method
                // reports 0.
                certControl.GetType().InvokeMember("listCertificates", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[1] { "16" }).ToString();
                // The same fixed module list is the default in EpClientJS, so the selection XML
                // sent here has the same shape as the one embedded in the page script.
                string moduleList = "SecEngineX_net.dll;TrustAX_iWebBR.dll;secxcontrol.dll;SEWebSign.dll;NPolicyCtrl.dll;WebViewerPro.dll;TrustAXSign.dll;BCWebAgent.dll;Sep10CaActiveX.ocx";
                char[] separator = new char[1] { ';' };
                string[] moduleNames = moduleList.Split(separator);
                XmlDocument certListDoc = new XmlDocument();
                XmlElement certListElement = certListDoc.CreateElement("CertList");
                certListDoc.AppendChild(certListElement);
                // Builds
                // <CertList><Cert><CertID>name</CertID><result>0</result></Cert>…</CertList> with
                // one Cert per name, for example nine Cert elements for the nine names above.
                for (int j = 0; j < moduleNames.Length; j++)
                {
                    XmlElement certElement = certListDoc.CreateElement("Cert");
                    certListElement.AppendChild(certElement);
                    XmlElement certIdElement = certListDoc.CreateElement("CertID");
                    certIdElement.InnerText = moduleNames[j];
                    certElement.AppendChild(certIdElement);
                    XmlElement resultElement = certListDoc.CreateElement("result");
                    resultElement.InnerText = "0";
                    certElement.AppendChild(resultElement);
                }
                // The control receives the XML as GB2312 bytes encoded in base64, not as raw text.
                Encoding encoding = Encoding.GetEncoding("gb2312");
                byte[] certListBytes = encoding.GetBytes(certListDoc.InnerXml.ToString());
                string certListBase64 = Convert.ToBase64String(certListBytes, 0, certListBytes.Length);
                certControl.GetType().InvokeMember("openxml", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[2] { certListBase64, 0 }).ToString();
                string selectedCert = certControl.GetType().InvokeMember("selectedcert", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[1] { "50" }).ToString();
                // Clearing both caches after a new selection makes the next getter fetch the
                // contexts of the newly chosen certificate rather than return the previous one.
                signCertContext = "";
                encryptCertContext = "";
                if (!string.IsNullOrEmpty(selectedCert))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception exception)
            {
                ShowLog("选择证书异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Fills signCertContext from the control. On failure it stores "", so the next getter
        /// simply retries the load.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadCachedCert()
        {
            try
            {
                // With a null argument array the control method is called with no arguments.
                signCertContext = certControl.GetType().InvokeMember("certcontext", System.Reflection.BindingFlags.InvokeMethod, null, certControl, null).ToString();
            }
            catch (Exception)
            {
                signCertContext = "";
            }
        }

        /// <summary>
        /// Same pattern as LoadCachedCert, but for the key-exchange context used by GetCertEncrypt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void LoadCachedEncryptCert()
        {
            try
            {
                encryptCertContext = certControl.GetType().InvokeMember("certkxcontext", System.Reflection.BindingFlags.InvokeMethod, null, certControl, null).ToString();
            }
            catch (Exception)
            {
                encryptCertContext = "";
            }
        }

        /// <summary>
        /// Lazily loads the signing context and passes it with a fixed selector to getcertinfo; any
        /// failure is logged and gives "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                if (string.IsNullOrEmpty(signCertContext))
                {
                    LoadCachedCert();
                }
                return certControl.GetType().InvokeMember("getcertinfo", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[2] { signCertContext, 5 }).ToString();
            }
            catch (Exception ex)
            {
                Exception ex2 = ex;
                ShowLog("获取证书的序列号异常：" + ex2.Message + Environment.NewLine + "详细信息" + ex2.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads two getcertinfo fields for the signing certificate: the one with selector 2 is the
        /// candidate name, and the one with selector 1 decides which extraction rule applies.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (string.IsNullOrEmpty(signCertContext))
                {
                    LoadCachedCert();
                }
                string unitName = certControl.GetType().InvokeMember("getcertinfo", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[2] { signCertContext, 2 }).ToString();
                string issuer = certControl.GetType().InvokeMember("getcertinfo", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[2] { signCertContext, 1 }).ToString();
                string companyName = unitName;
                // Uppercasing first makes the issuer test case-insensitive. For matching issuers,
                // the third '@'-separated field is returned, for example "a@b@c@d" gives "c".
                // Fewer than three fields throws IndexOutOfRangeException, which the catch turns
                // into "".
                if (issuer.ToUpper().Contains("NETPLUE-CA"))
                {
                    companyName = unitName.Split('@')[2];
                    return companyName;
                }
                // Each alternative matches the text after the marker "、OU=" up to one of the
                // listed final characters, with that character at the end of the input and no
                // carriage return in between.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("(?<=、OU=)[^\\r]*?(部$)|(?<=、OU=)[^\\r]*?(局$)|(?<=、OU=)[^\\r]*?(院$)|(?<=、OU=)[^\\r]*?(会$)|(?<=、OU=)[^\\r]*?(所$)|(?<=、OU=)[^\\r]*?(社$)|(?<=、OU=)[^\\r]*?(馆$)|(?<=、OU=)[^\\r]*?(委$)|(?<=、OU=)[^\\r]*?(厅$)|(?<=、OU=)[^\\r]*?(府$)|(?<=、OU=)[^\\r]*?(会$)|(?<=、OU=)[^\\r]*?(校$)|(?<=、OU=)[^\\r]*?(社$)|(?<=、OU=)[^\\r]*?(队$)|(?<=、OU=)[^\\r]*?(站$)", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
                System.Text.RegularExpressions.MatchCollection matchCollection = regex.Matches(unitName);
                if (matchCollection.Count > 0)
                {
                    // Only the first match is used, and it is taken whole.
                    unitName = matchCollection[0].Value;
                    // If the match still contains a comma, everything from the first comma on is
                    // dropped, for example "X,Y" becomes "X".
                    if (unitName.Contains(","))
                    {
                        unitName = unitName.Substring(0, unitName.IndexOf(','));
                    }
                }
                // Returns "ABC" for "ABC123456", because the last six characters are digits and
                // the name is longer than six.
                bool endsWithDigits = EndsWithSixDigits(unitName);
                if (endsWithDigits)
                {
                    return unitName.Substring(0, unitName.Length - 6);
                }
                return unitName;
            }
            catch (Exception exception)
            {
                ShowLog("获取证书的单位名称异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The length check means a string of exactly six digits, such as "123456", returns false
        /// and is never stripped to an empty name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool EndsWithSixDigits(string value)
        {
            if (value.Length <= 6)
            {
                return false;
            }
            string s = value.Substring(value.Length - 6);
            foreach (char c in s)
            {
                // ASCII codes 48 to 57 are '0' to '9'. A non-ASCII character encodes as '?' (63),
                // so it also fails the test.
                int charCode = Encoding.ASCII.GetBytes(c.ToString())[0];
                if (charCode < 48 || charCode > 57)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Same lazy-load and getcertinfo pattern as GetCertSN, with a different fixed selector.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (string.IsNullOrEmpty(signCertContext))
                {
                    LoadCachedCert();
                }
                return certControl.GetType().InvokeMember("getcertinfo", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[2] { signCertContext, 4 }).ToString();
            }
            catch (Exception ex)
            {
                Exception ex2 = ex;
                ShowLog("获取证书的有效日期异常：" + ex2.Message + Environment.NewLine + "详细信息" + ex2.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the getcertinfo field with selector 1, the same one GetCertUnitName checks for
        /// the issuer marker.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string field)
        {
            try
            {
                if (string.IsNullOrEmpty(signCertContext))
                {
                    LoadCachedCert();
                }
                return certControl.GetType().InvokeMember("getcertinfo", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[2] { signCertContext, 1 }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog("得到证书DightName异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the cached signing context itself, loading it first if empty. A failed load
        /// yields "" without reaching the catch, because LoadCachedCert handles its own errors.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (string.IsNullOrEmpty(signCertContext))
                {
                    LoadCachedCert();
                }
                return signCertContext;
            }
            catch (Exception exception)
            {
                ShowLog("得到证书公钥异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs with the cached signing context and returns the control's result string. On
        /// failure it logs the data being signed and returns "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string data, short mode)
        {
            try
            {
                if (string.IsNullOrEmpty(signCertContext))
                {
                    LoadCachedCert();
                }
                string certContext = signCertContext;
                return certControl.GetType().InvokeMember("signdata", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[4] { data, certContext, 0, 1 }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog("天威西安业签名异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace + "待签名数据=>" + data);
                return "";
            }
        }

        /// <summary>
        /// Calls the control's verifydata and returns the strings "true" or "false".
        /// Convert.ToBoolean on a result that is neither boolean nor "True"/"False" text throws,
        /// which also gives "false".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string data, string original, string signature, short type, string certificate, short flag, short option)
        {
            try
            {
                if (Convert.ToBoolean(certControl.GetType().InvokeMember("verifydata", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[3] { data, signature, 0 })))
                {
                    return "true";
                }
                return "false";
            }
            catch (Exception exception)
            {
                ShowLog("验签异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace + "，待验签数据：" + data + "，原文：" + original + "，签名值：" + signature);
                return "false";
            }
        }

        /// <summary>
        /// Returns "true" if the server check answers exactly "true", or if that answer is some
        /// other non-empty value and the local verifier then returns "true". An empty server answer
        /// gives "false" without trying the local verifier.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string data, string certificate, string signature)
        {
            try
            {
                // Creating the control here lets server verification run even when CAInit was
                // never called or CAClose has cleared the field.
                if (certControl == null)
                {
                    Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("8DC20F4D-0155-4e77-8193-5FCEB077E5D7"));
                    certControl = Activator.CreateInstance(typeFromCLSID);
                }
                // AppSettings returns null for a missing key, and that null is passed to
                // setTelSeurl unchanged.
                string serverUrl = ConfigurationManager.AppSettings["XianUrl"];
                certControl.GetType().InvokeMember("setTelSeurl", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[1] { serverUrl });
                certControl.GetType().InvokeMember("getcertinfo", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[1] { "CERTSN" });
                // A null result makes the ToString below throw, so the catch returns "false".
                object serverVerifyResult = certControl.GetType().InvokeMember("verifydataOnServer", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[4] { data, signature, certificate, 0 });
                if (!string.IsNullOrEmpty(serverVerifyResult.ToString()))
                {
                    // The comparison is exact and case-sensitive, so "True" from the server falls
                    // through to the local verifier.
                    if (serverVerifyResult.ToString() == "true")
                    {
                        return "true";
                    }
                    if (verifyControl == null)
                    {
                        Type typeFromCLSID2 = Type.GetTypeFromCLSID(new Guid("C0F9EBDD-8D4E-4E52-9EA4-19771B143FAB"));
                        verifyControl = Activator.CreateInstance(typeFromCLSID2);
                    }
                    // Arguments go in the order data, certificate, signature, then fixed flag
                    // values. The result is converted to text before the comparison below.
                    object verifyResult = verifyControl.GetType().InvokeMember("verify", System.Reflection.BindingFlags.InvokeMethod, null, verifyControl, new object[7] { data, certificate, signature, (short)0, "", (short)0, (short)1 }).ToString();
                    if (verifyResult != null && Convert.ToString(verifyResult) == "true")
                    {
                        return "true";
                    }
                    return "false";
                }
                return "false";
            }
            catch (Exception exception)
            {
                WriteLog(LogLevel.ERROR, "服务器端验签异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace);
                return "false";
            }
        }

        /// <summary>
        /// Parses the text as UTF-8 bytes into an X509Certificate2 and checks the uppercased issuer
        /// for a fixed CN. The trailing comma means another name component must follow that CN. A
        /// parse failure is not caught here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsOcsServerIssued(string certificate)
        {
            byte[] certBytes = Encoding.UTF8.GetBytes(certificate);
            System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(certBytes);
            if (x509Certificate.IssuerName.Name.ToUpper().Contains("CN=NETPLUE-CA OCS SERVER CA,"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Lazily loads the key-exchange context and returns it; a failed load yields "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (string.IsNullOrEmpty(encryptCertContext))
                {
                    LoadCachedEncryptCert();
                }
                return encryptCertContext;
            }
            catch (Exception exception)
            {
                ShowLog("得到证书I公钥异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Wraps a session key with a certificate: from the PEM file at certPath if it exists,
        /// otherwise from the key-exchange context of the selected certificate. File.Exists returns
        /// false for a null or empty path, so that case takes the second route.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sessionKey, string certPath)
        {
            string text;
            if (File.Exists(certPath))
            {
                ShowLog("ccSDK证书加密密钥");
                // Removing the PEM header and footer lines and all line breaks leaves only the
                // base64 body, for example "-----BEGIN CERTIFICATE-----\r\nMIIB…\r\n-----END
                // CERTIFICATE-----" becomes "MIIB…".
                text = File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----", string.Empty).Replace("-----END CERTIFICATE-----", string.Empty)
                    .Replace("\n", string.Empty);
                text = text.Replace("\r", "");
                text = text.Replace("\r\n", "");
                try
                {
                    return certControl.GetType().InvokeMember("getrandomsessionkeyenc", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[3] { sessionKey, text, 0 }).ToString();
                }
                catch (Exception exception)
                {
                    ShowLog("ccSDK证书密钥加密异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace);
                    return "";
                }
            }
            ShowLog("云盾SDK证书加密密钥");
            try
            {
                // This reads certkxcontext directly instead of using encryptCertContext, so it
                // always reflects the control's current selection.
                string exchangeCertContext = certControl.GetType().InvokeMember("certkxcontext", System.Reflection.BindingFlags.InvokeMethod, null, certControl, null).ToString();
                text = certControl.GetType().InvokeMember("getrandomsessionkeyenc", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[3] { sessionKey, exchangeCertContext, 0 }).ToString();
                return text;
            }
            catch (Exception exception2)
            {
                ShowLog("云盾SDK证书密钥加密异常：" + exception2.Message + Environment.NewLine + "详细信息" + exception2.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unwraps a session key with the control's getrandomsessionkeydec and returns "" after
        /// logging any failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                return certControl.GetType().InvokeMember("getrandomsessionkeydec", System.Reflection.BindingFlags.InvokeMethod, null, certControl, new object[2] { encryptedKey, 0 }).ToString();
            }
            catch (Exception exception)
            {
                ShowLog("SDK解密对称密钥异常：" + exception.Message + Environment.NewLine + "详细信息" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the page script. The server address falls back to a fixed local address when the
        /// XianUrl setting is missing or empty, and the module list comes from the CaTypeFilter
        /// setting when that is non-empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string serverUrl = ConfigurationManager.AppSettings["XianUrl"];
            if (string.IsNullOrEmpty(serverUrl))
            {
                serverUrl = "http://127.0.0.1:8085/TelTranSec";
            }
            string caTypeFilter = ConfigurationManager.AppSettings["CaTypeFilter"];
            string[] moduleNames = null;
            if (!string.IsNullOrEmpty(caTypeFilter))
            {
                string configuredModules = caTypeFilter;
                char[] separator = new char[1] { ';' };
                moduleNames = configuredModules.Split(separator);
            }
            else
            {
                string defaultModules = "SecEngineX_net.dll;TrustAX_iWebBR.dll;secxcontrol.dll;SEWebSign.dll;NPolicyCtrl.dll;WebViewerPro.dll;TrustAXSign.dll;BCWebAgent.dll;Sep10CaActiveX.ocx";
                char[] separator = new char[1] { ';' };
                moduleNames = defaultModules.Split(separator);
            }
            XmlDocument certListDoc = new XmlDocument();
            XmlElement certListElement = certListDoc.CreateElement("CertList");
            certListDoc.AppendChild(certListElement);
            for (int j = 0; j < moduleNames.Length; j++)
            {
                XmlElement certElement = certListDoc.CreateElement("Cert");
                certListElement.AppendChild(certElement);
                XmlElement certIdElement = certListDoc.CreateElement("CertID");
                certIdElement.InnerText = moduleNames[j];
                certElement.AppendChild(certIdElement);
                XmlElement resultElement = certListDoc.CreateElement("result");
                resultElement.InnerText = "0";
                certElement.AppendChild(resultElement);
            }
            // Encoded as in CertInit, so the page script passes openxml the same base64 form that
            // the desktop path uses.
            Encoding encoding = Encoding.GetEncoding("gb2312");
            byte[] certListBytes = encoding.GetBytes(certListDoc.InnerXml.ToString());
            string certListBase64 = Convert.ToBase64String(certListBytes, 0, certListBytes.Length);
            // The CertChoosed handler reads the exchange context and checks it with the page's
            // DataVerifyOnServer. On "true" it loads the module list and logs on. Otherwise it
            // restores the original context and calls CertChoosed(value) again.
            script.AppendLine("<SCRIPT language='JScript' for='Cert' event='CertChoosed(value)' >\r\n");
            script.AppendLine("   var retxml=strxml=Cert.GetCertInfo(\"certkxcontext\"); \r\n\t");
            script.AppendLine("strxml=DataVerifyOnServer(\"" + serverUrl + "\",value,strxml);  \r\n\tif(strxml==\"true\"){Cert.openxml(\"" + certListBase64 + "\",0); Cert.CertLogon(certSel,\"000000\",1);}else{strxml=retxml;CertChoosed(value);}");
            script.AppendLine("</SCRIPT>");
            // The form's OnLoad runs fun_Init. Inside fun_Init, script errors in the try block are
            // swallowed, and Cert.setTelSeurl still runs after it.
            script.AppendLine("<SCRIPT language='VBScript' for='thisform' event='OnLoad' >");
            script.AppendLine("   fun_Init();\r\n");
            script.AppendLine("</SCRIPT>");
            script.AppendLine("<Script language='JavaScript'>\r\n");
            script.AppendLine(" function fun_Init()\r\n");
            script.AppendLine(" { \r\n");
            script.AppendLine("try{\r\n");
            script.AppendLine(" DocEdit.ShowPopMenu=false;\r\n");
            script.AppendLine("  ini.LoadJS(\"" + serverUrl + "\");\r\n");
            script.AppendLine("    fun_RecordEvent(0, '0','0','0','1') ;\r\n");
            script.AppendLine("  fun_CertLoad();\r\n");
            script.AppendLine("}catch(e){}\r\n");
            script.AppendLine("  Cert.setTelSeurl(\"" + serverUrl + "\");\r\n");
            script.AppendLine("   }\r\n");
            script.AppendLine("   </Script>");
            // Forwards the document control's ready event to the page's OnWebOfficeCtrlReady_Doc.
            script.AppendLine("<script event=OnWebOfficeCtrlReady for=\"DocEdit\"> \r\n ");
            script.AppendLine("      OnWebOfficeCtrlReady_Doc();\r\n ");
            script.AppendLine("</script> \r\n ");
            return script;
        }

        /// <summary>
        /// Emits two zero-size object tags. Their ids "Cert" and "ini" are the names the EpClientJS
        /// script calls, and their class ids match the ones CAInit and DataVerifyOnServer create.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            html.AppendLine("<OBJECT id=Cert style=\"LEFT: 0px; WIDTH: 0px; TOP: 0px; HEIGHT: 0px\" tabIndex=2\r\ncodeBase=TrustAXSign.dll#version=5,0,0,2 classid=clsid:8DC20F4D-0155-4e77-8193-5FCEB077E5D7  >");
            html.AppendLine("      <param name=\"_ExtentX\" value=\"20055\">\r\n      <param name=\"_ExtentY\" value=\"5292\">");
            html.AppendLine("\r\n      <param name=\"InvokeURL\" value=\"\">\r\n      <param name=\"Enabled\" value=\"1\">");
            html.AppendLine("    </object>\r\n");
            html.AppendLine("    <OBJECT id=ini style=\"LEFT: 0px; WIDTH: 0px; TOP: 0px; HEIGHT: 0px\" tabIndex=2\r\n      codeBase=TrustAX_iWebBR.dll#version=5,0,0,2 classid=clsid:C0F9EBDD-8D4E-4E52-9EA4-19771B143FAB  >");
            html.AppendLine("\r\n    </object>\r\n");
            return html;
        }

        /// <summary>
        /// Returns a new empty builder, so this provider adds no script by this route.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder script = new StringBuilder();
            return script;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// The return value is the string "true", not a boolean.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "true";
        }

        /// <summary>
        /// Returns 1 when the document control reports 1 for the PIN check, 0 for any other result,
        /// and 2 if creating or calling the control throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            Form form = new Form();
            try
            {
                // The ActiveX wrapper is added to a form's controls between BeginInit and EndInit
                // so it is sited before CheckUserPin is called.
                AxDocEdit axDocEdit = new AxDocEdit();
                axDocEdit.BeginInit();
                form.Controls.Add(axDocEdit);
                axDocEdit.EndInit();
                if (axDocEdit.CheckUserPin(28, pin, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception)
            {
                return 2;
            }
            finally
            {
                // This only clears the local reference to the form.
                form = null;
            }
        }

        /// <summary>
        /// Returns the device serial number from a separate COM class, or "" when that value is
        /// empty. Unlike the other methods, it lets exceptions reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            HSICCERTXLib.CertXClass certXClass = null;
            try
            {
                certXClass = new HSICCERTXLib.CertXClass();
                string deviceSn = certXClass.Alvorio_GetDevSN(0).ToString();
                if (!string.IsNullOrEmpty(deviceSn))
                {
                    return deviceSn;
                }
                return "";
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                certXClass = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary with three fixed entries on each call, so callers may change it
        /// freely.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("SignType", "cc_tww");
            signInfo.Add("SignVersion", "8.0.0.8040");
            signInfo.Add("CompanyCode", "AlvoRio");
            return signInfo;
        }

        /// <summary>
        /// Runs an installer from a fixed subfolder of Application.StartupPath and blocks until it
        /// exits. It returns the installer's exit code, or 1 if the process cannot be started or
        /// waited on.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int Repair4D2(int option)
        {
            try
            {
                System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo(Application.StartupPath + "\\CA驱动\\天威西安\\cisetup.exe");
                System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo);
                process.WaitForExit();
                int exitCode = process.ExitCode;

                return exitCode;
            }
            catch (Exception)
            {
                return 1;
            }
        }

        /// <summary>
        /// Starting both contexts at "" makes the first getter call trigger a load, and progIds is
        /// never null for GetProgID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertProvider()
        {
            signCertContext = "";
            encryptCertContext = "";
            progIds = new string[] { "", "" };
        }
    }
}
