/*
 * Adapts a certificate-collection COM component and a serial-reading ActiveX control to the
 * CommonCA contract, covering certificate lookup, signing, verification, envelope encryption and
 * PIN handling for a hardware key. CAInit must create the shared collection object first;
 * InitSignCer and InitEncCer then reconfigure that same object and load the signing or encryption
 * certificate into fields that the getters fill lazily when null. PIN state lives in the private
 * pin field: SignData may prefill it from a per-device registry value, GetPin verifies it or
 * prompts, and an empty pin ends the operation with "". EpClientJS and EpClientObj emit matching
 * browser-side script and object tags that repeat the same flow in the page.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Text;
using System.Windows.Forms;
using CertificateLib;
using Microsoft.Win32;
using System.Web;
using System.Text.RegularExpressions;
using System.Reflection;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel.Design;
using System.Data;
using System.Windows.Forms.VisualStyles;
using System.Runtime.InteropServices;
using System.Data.Odbc;
namespace NorvoBex.XYZCCA
{
    class XYZCCAImp : CommonCA
    {
        /// <summary>
        /// Signing certificate chosen by InitSignCer; null until then and again after CAClose.
        /// </summary>
        CertificateXClass SignCer = null;
        CertificateXClass EncCer = null;
        /// <summary>
        /// Created in CAInit. InitSignCer, InitEncCer, GetPin and the file branch of GetEncryptSK
        /// use it without a null check, so CAInit must run before them; only DataVerify and
        /// DataVerifyOnServer create it on demand.
        /// </summary>
        CertificateCollectionXClass CertificateCollectionX = null;
        public override int CAType()
        {
            return 217;
        }
        /// <summary>
        /// The CAType argument is ignored; returns 1 when the COM object can be created and 0,
        /// after logging, when construction throws.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA驱动初始化异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Also clears the cached PIN, so the next SignData or GetDecryptSK prompts again unless
        /// the registry prefill supplies one.
        /// </summary>
        public override void CAClose()
        {
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
            pin = "";
        }
        /// <summary>
        /// Filters the collection by key usage 32 and tries crypto interface 2 first, repeating the
        /// load with interface 1 when Load returns 0. A result of 0 after both attempts returns
        /// false, 1 takes the first entry without a dialog, and any other value lets the user pick
        /// through SelectCertificateDialog. Both non-zero paths return true whatever they assign.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                CertificateCollectionX.CryptoInterface = 2;
                CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CF_KeyUsage = 32;
                int rtn = CertificateCollectionX.Load();
                if (rtn == 0)
                {
                    // Fallback pass: same provider module, quiet flag and usage filter, only the
                    // crypto interface changes.
                    CertificateCollectionX.CryptoInterface = 1;
                    CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                    CertificateCollectionX.Quiet = 1;
                    CertificateCollectionX.CF_KeyUsage = 32;
                    rtn = CertificateCollectionX.Load();
                }
                if (rtn == 0)
                {

                    return false;
                }
                else if (rtn == 1)
                {
                    SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                else
                {
                    SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA签名证书初始化异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Mirrors InitSignCer with key usage 16 and stores into EncCer. Because both methods
        /// rewrite the filter on the one shared collection, whichever ran last decides what the
        /// collection currently holds.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                CertificateCollectionX.CryptoInterface = 2;
                CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CF_KeyUsage = 16;
                int rtn = CertificateCollectionX.Load();
                if (rtn == 0)
                {
                    CertificateCollectionX.CryptoInterface = 1;
                    CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                    CertificateCollectionX.Quiet = 1;
                    CertificateCollectionX.CF_KeyUsage = 16;
                    rtn = CertificateCollectionX.Load();
                }
                if (rtn == 0)
                {

                    return false;
                }
                else if (rtn == 1)
                {
                    EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                else
                {
                    EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA加密证书初始化异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA加密错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Both arguments are ignored. The &amp;&amp; short-circuits, so when the signing
        /// certificate cannot be loaded the encryption certificate is never attempted; 1 is
        /// returned only when both load.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (InitSignCer() && InitEncCer())
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA证书初始化异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // The boolean from InitSignCer is discarded; if loading fails, SignCer stays null,
                // the dereference below throws, and the catch logs and returns "". Each
                // certificate getter in this class follows this pattern.
                if (SignCer == null)
                {
                    InitSignCer();
                }

                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA证书获取序列号异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                string Name = SignCer.FriendlyName;
                // Strips a trailing parenthesised number from the friendly name: "Unit A(0123)"
                // gives "Unit A". Because (.+) is greedy, "A(1)(2)" gives "A(1)", and since
                // nothing is anchored, any text after the matched number is dropped. A name with
                // no such group is returned unchanged.
                Regex regex = new Regex(@"(.+)(\(\d+\))", RegexOptions.IgnoreCase | RegexOptions.Compiled);
                MatchCollection matches = regex.Matches(Name);
                if (matches.Count > 0)
                {
                    Name = matches[0].Groups[1].Value;
                }
                return Name;
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA证书获取单位名称异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not consulted; the issuer of the signing certificate is returned for any
        /// argument.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }

                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertSubject()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }

                // The signing certificate's OrganizationCode property is what this override
                // returns as the subject.
                return SignCer.OrganizationCode;
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA获取证书使用者异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }

                // Returns the signing certificate's Content; the client script's SignCert writes
                // the same property into the PublicKey field.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Fills the PIN from the registry only when DetectionTool2.exe sits in the startup folder,
        /// reading the device number without a license. Otherwise it returns "" and leaves the
        /// cached pin untouched.
        /// </summary>
        public string GetPinFromUser()
        {
            string deviceNum = GetDeviceNum();
            string pwd = "";
            if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + @"\DetectionTool2.exe"))
            {
                pwd = GetUserPin(deviceNum);
                pin = pwd;
            }
            
            return pwd;
        }

        /// <summary>
        /// A non-empty cached pin is first checked with VerifyUserPin, called late-bound through
        /// InvokeMember, where a result of "0" means accepted; an accepted pin leaves everything as
        /// is. A rejected or missing pin gets exactly one dialog prompt. Cancel, empty input or a
        /// wrong PIN leave pin as "", which callers test afterwards; only a verified entry is
        /// stored.
        /// </summary>
        public void GetPin()
        {
            string Password = "";
            if (pin != "" && pin !=null)
            {
                if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[] { pin }).ToString() != "0")
                {
                    frmPassWord fmw = new frmPassWord();
                    fmw.ShowDialog();
                    Password = fmw.passText;
                    // The dialog's exit field equal to "exit" ends the prompt silently with no
                    // message box and an empty pin.
                    if (fmw.exit =="exit")
                    {
                        pin = "";
                        return;
                    }
                    if (Password == "")
                    {
                        pin = "";
                        MessageBox.Show("Ukey密码不能为空！");
                        return;
                    }
                    if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[] { Password }).ToString() == "0")
                    {
                        pin = Password;
                    }
                    else
                    {
                        pin = "";
                        MessageBox.Show("Ukey密码输入错误！");
                    }
                }
            }
            else
            {
                // Same prompt-and-verify sequence as the branch above, reached when no PIN is
                // cached.
                frmPassWord fmw = new frmPassWord();
                fmw.ShowDialog();
                Password = fmw.passText;
                if (fmw.exit == "exit")
                {
                    pin = "";
                    return;
                }
                if (Password == "")
                {
                    pin = "";
                    MessageBox.Show("Ukey密码不能为空！");
                    return;
                }
                if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[] { Password }).ToString() == "0")
                {
                    pin = Password;
                }
                else
                {
                    pin = "";
                    MessageBox.Show("Ukey密码输入错误！");
                }
            }
        }

        /// <summary>
        /// nDigest is unused. When the detection tool is present, the registry lookup overwrites
        /// any cached pin, possibly with "", and GetPin then verifies it or prompts.
        /// GetDeviceNumWithLic rethrows on failure, so a serial-read error lands in this catch and
        /// yields "". InitSignCer runs again on every call, so the dialog may reappear when Load
        /// does not return 1.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            string pwd = "";
            try
            {
                if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + @"\DetectionTool2.exe"))
                {
                    pwd = GetUserPin(GetDeviceNumWithLic("XS_LICENSE_KEY_PLACEHOLDER"));
                    pin = pwd;
                }
                GetPin();
                if (pin == "")
                {
                    return "";
                }
                InitSignCer();
                // The PIN is set on the certificate object immediately before PKCS1String, which
                // produces the returned signature string.
                SignCer.UserPIN = pin;
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA签名异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only the data, certificate and signature arguments are used. The certificate string is
        /// parsed by CreateCertificateBase64; a PKCS1Verify result of 0 maps to "1" (valid), and
        /// any other result or an exception maps to "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA验签异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData
                    + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Uses the opposite convention to DataVerify: "0" means the signature verified, while "1"
        /// covers both a failed check and an exception. Errors go to WriteLog rather than ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                if (CertificateCollectionX == null)
                {
                    CertificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(Cer);
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XYZCCA服务器验签异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Same lazy-load pattern as the signing getters, but for EncCer; if InitEncCer fails, the
        /// null dereference is caught and "" is returned.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the encryption certificate by whether strCertPath names an existing file. A file
        /// is read as PEM text and reduced to its base64 body before sealing; otherwise the
        /// encryption certificate is reloaded from the key. Sealing needs no PIN in either branch,
        /// and any failure returns "".
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtn = "";
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tXYZCCA使用软证书加密");
                    // Example: "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nxyz\r\n-----END
                    // CERTIFICATE-----" becomes "MIIBxyz".
                    string cer = File.ReadAllText(strCertPath)
                        .Replace("-----BEGIN CERTIFICATE-----", "")
                        .Replace("-----END CERTIFICATE-----", "")
                        .Replace("\r\n", "");
                    // Handles files with bare CR or LF line endings that the CRLF replacement
                    // above leaves behind.
                    cer = cer.Replace("\r", "");
                    cer = cer.Replace("\n", "");
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(cer);

                    rtn = fileCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("XYZCCA证书公钥加密异常：" + ex.Message + Environment.NewLine
                        + "XYZCCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tXYZCCA使用CA锁加密");
                    // Reloads the key's encryption certificate on every call instead of reusing
                    // EncCer.
                    InitEncCer();
                    rtn = EncCer.EnvSeal(strData);
                }
                catch (Exception ex)
                {
                    ShowLog("XYZCCA读Key加密异常：" + ex.Message + Environment.NewLine
                        + "XYZCCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return rtn;
        }
        /// <summary>
        /// Unlike SignData, there is no registry prefill here; GetPin alone decides the PIN.
        /// EnvOpen's result is base64-decoded and read as UTF-8. A result that is not valid base64
        /// makes FromBase64String throw, which the catch turns into "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {

            try
            {
                GetPin();
                if (pin == "")
                {
                    return "";
                }
                InitEncCer();

                EncCer.UserPIN = pin;
                byte[] tempData = Convert.FromBase64String(EncCer.EnvOpen(strData));
                return System.Text.Encoding.UTF8.GetString(tempData);
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA数据解密异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds the page script. The license key comes from the XYZCLicenseKey app setting,
        /// falling back to a built-in constant, and is spliced directly into single-quoted
        /// JavaScript strings. The script keeps SignCer, EncCer, pin and id as page globals shared
        /// by all the prototype methods below.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string licensekey = ConfigurationManager.AppSettings["XYZCLicenseKey"];
            if (string.IsNullOrEmpty(licensekey))
            {
                licensekey = @"XS_LICENSE_KEY_PLACEHOLDER";
            }
            string UPinPath = "";
            // The PIN page URL is only built inside a web request; outside one, GetPin in the
            // script opens an empty URL. The current millisecond (0 to 999) is appended as id so
            // repeated requests use a varying URL.
            if (HttpContext.Current != null)
            {
                UPinPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond + "&Title=密码输入框&Info=密码:";
            }
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var pin = '';var id = '';");
            // Returns '' for input whose length is not a multiple of 4 or that has characters
            // outside the base64 alphabet. Each decoded byte becomes one character code, so
            // multi-byte UTF-8 text is not reassembled the way GetDecryptSK's UTF-8 step does.
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Repeats the C# two-pass load, but only a result of 1 is tested, so a result of 0
            // after both passes still falls through to the selection dialog.
            sb.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '2';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load();if(rtn == 0){$$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20;  rtn = $$('CertificateCollectionX').Load();} if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '2';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 0){$$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10;  rtn = $$('CertificateCollectionX').Load();}if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {  InitSignCer(); InitEncCer(); return true; } ");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // Besides the parenthesised number, this pattern also removes an optional "_digits"
            // suffix after it, which the server-side GetCertUnitName regex does not.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Registers the license unless it is empty or the text 'null', then reads serial 4. If
            // registration or the read throws, the read is retried once without a license.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';var licensekey = '" + licensekey + "';try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + licensekey + "');rtn = $$('JSAx').ReadSerial(4);}catch(ex){ rtn = $$('JSAx').ReadSerial(4);} $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + licensekey + "';try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + licensekey + "');rtn = $$('JSAx').ReadSealInfo();}catch(ex){ rtn = $$('JSAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // id remembers the key serial from the first call; when ID() later returns a different
            // serial, the cached pin is cleared so GetPin prompts for the newly inserted key.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{$$('[PID]OrgData').value=OrgData; var rtn = '';if(id ==''){id =ID(); }if(ID()!=id){pin = '';id = ID();}if(GetPin()){SignCer.UserPIN = pin;rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;} return '';}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; if($$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0){return true;}else{return false;} }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Returns '' for empty input, a declined PIN or an empty EnvOpen result; otherwise the
            // opened data goes through decode64.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();if(id ==''){id =ID(); }if(ID()!=id){pin = '';id = ID();}if(GetPin()){EncCer.UserPIN = pin; rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decode64(rtn); return rtn;}}return '';} catch(ex){ThrowEx('解密过程出现异常');}}");
            // Result codes: 2 for an empty password, 1 when VerifyUserPin returns 0 (which also
            // caches the PIN), and 0 otherwise (which clears it).
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;} var rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);if(rtn==0){pin = pwd; return 1;}else{pin = ''; return 0;}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {  return SignCer.Issuer;}");
            // Prompts only when no PIN is cached and, unlike the C# GetPin, does not re-verify a
            // cached one. A dialog closed without a value returns undefined, which aborts with
            // false.
            sb.AppendLine("function GetPin() { if(pin == ''){var pwd=window.showModalDialog('" + UPinPath + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(pwd==undefined){return false;}  var flag = $$('CertificateCollectionX').VerifyUserPin(pwd);if(flag==0){ pin = pwd; return true;}else{pin ='';if(pwd==''){alert('Ukey密码不能为空！');}else{alert('Ukey密码输入错误！');}return false;}}return true; }");
            // Same license-then-fallback serial read as DeviceNum, without writing a page field;
            // SignData and Decrypt use it to detect a changed key.
            sb.AppendLine("function ID() {try{ var rtn = '';var licensekey = '" + licensekey + "';try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + licensekey + "');rtn = $$('JSAx').ReadSerial(4);}catch(ex){ rtn = $$('JSAx').ReadSerial(4);}  return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            return sb;
        }
        /// <summary>
        /// The ids here are the names that the script's $$('CertificateCollectionX') and $$('JSAx')
        /// look up; the first class id is the same one CheckUserPin instantiates.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return sb;
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        public override string EpClientAxdName()
        {
            string AxdName = "";
            return AxdName;
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// The control is sited on an unshown Form between BeginInit and EndInit so its
        /// initialisation completes before ReadSerial. No license is registered here. A null or
        /// empty serial and any exception both produce "".
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen Chenzhu = new AxOCXTOCHENLib.AxOcxToChen();
            Chenzhu.BeginInit();
            Form MyForm = new Form();
            MyForm.Controls.Add(Chenzhu);
            Chenzhu.EndInit();

            try
            {
                string DeviceNum = "";
                DeviceNum = Chenzhu.ReadSerial(4);
                Chenzhu.Dispose();
                if (!string.IsNullOrEmpty(DeviceNum))
                {
                    return DeviceNum;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                Chenzhu = null;
            }
        }

        /// <summary>
        /// Same hosting pattern as GetDeviceNum but registers lic before reading; a null serial
        /// becomes "". Exceptions are logged and rethrown, so callers must catch them, as SignData
        /// does.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen Chenzhu = null;
            try
            {
                Chenzhu = new AxOCXTOCHENLib.AxOcxToChen();
                Chenzhu.BeginInit();
                Form MyForm = new Form();
                MyForm.Controls.Add(Chenzhu);
                Chenzhu.EndInit();
                Chenzhu.XSAddAboutLicense(lic);
                string DeviceNum = Chenzhu.ReadSerial(4);
                Chenzhu.Dispose();
                if (DeviceNum == null)
                {
                    DeviceNum = "";
                }
                return DeviceNum;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "XYZCCA介质号读取异常：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }
        /// <summary>
        /// Cached verified PIN; "" means none. It is written by GetPin, GetPinFromUser and
        /// SignData's registry prefill, and cleared by CAClose and by failed or cancelled prompts.
        /// </summary>
        private string pin = "";

        /// <summary>
        /// Creates a separate COM instance from the class id, so it works before CAInit and never
        /// touches the shared collection or the cached pin. Returns 1 when VerifyUserPin gives "0",
        /// 0 for any other result, and 2 when creation or the call throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            object _ICertificateCollectionXClass = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB55456F")));
            try
            {
                if (_ICertificateCollectionXClass.GetType().InvokeMember("VerifyUserPin", BindingFlags.InvokeMethod, null, _ICertificateCollectionXClass, new object[] { strPwd }).ToString() == "0")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("XYZCCA驱动密码校验失败：" + ex.Message + Environment.NewLine
                    + "XYZCCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                _ICertificateCollectionXClass = null;
            }
        }
        /// <summary>
        /// Builds a new fixed three-entry dictionary on every call; the keys label original data,
        /// certificate and signature value, and the values are constants.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>() { 
                { "数据原文", "MQ==" }, 
                { 
                    "数据公钥", 
                    "MIICpTCCAkmgAwIBAgIFEjYjRwkwDAYIKoEcz1UBg3UFADAlMQswCQYDVQQGEwJDTjEWMBQGA1UECgwNQ0ZDQSBTTTIgT0NBMTAeFw0xOTA1MjAwNzQxMjBaFw0yNDA1MjAwNzQxMjBaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UECgwJQ0ZDQSBPQ0ExMRQwEgYDVQQLDAtzaGFyZXN1bnNtMjEOMAwGA1UECwwFVW5pdHMxOTA3BgNVBAMMMDA0MUBOOTE1MTAwMDAyMDE4NzIyODZNQOa1i+ivleWNleS9jeS6jEAwMDAwMDAwMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABPlv9/0ZF3BrnJztIDhGoP++44O/MSGhJKxzED6+L1C8fR1x3joNdpXUv0w+min4AQuG42rqJP3rEUBcnYw26QejggEEMIIBADAfBgNVHSMEGDAWgBRck1ggWiRzVhAbZFAQ7OmnygdBETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wNwYDVR0fBDAwLjAsoCqgKIYmaHR0cDovL2NybC5jZmNhLmNvbS5jbi9TTTIvY3JsMzg5MC5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBSsIP2Z7WW31VBRXom91Lbz4eojyDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYIKoEcz1UBg3UFAANIADBFAiAaWZV8Pgvm7qhie5QxYd0kkXQI7DK9hzYQtxz6/8zifgIhAJNSP/vRLIesqmoIp7/Mepd4OUdncdW5xXyLf73HFAOB" 
                }, 
                { 
                    "数据签名值", 
                    "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADiEjvNUtctoP6mi+DslsMF/fU2ZcRUpqGmELuZLjL67wAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAtMRTd3CC1ta8UNLGV8K16gJx6SrHi5DxTbuQZkhN3n4=" 
                } 
            };
        }

        #region 固定方法或属性
        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }

        }

        /// <summary>
        /// GetProgID hands out this same two-element array each time, so a caller that changes an
        /// element changes what later calls see.
        /// </summary>
        private string[] ProgIDS = new string[2] { "", "" };
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER whose value names are device numbers; GetUserPin reads
        /// encrypted PINs from it.
        /// </summary>
        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        #endregion

        /// <summary>
        /// 根据设备号获取用户PIN
        /// </summary>
        /// <param name="deviceNum"></param>
        /// <returns></returns>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                // The encrypted value is stored under the device number, and the 3DES key is that
                // number right-padded with '0' and cut to 8 characters: "AB12" gives "AB120000",
                // "0123456789AB" gives "01234567". A missing value and any exception, including a
                // failed decryption, give "".
                string strpwd = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (strpwd != "")
                {
                    return ComFunction.Decrypt3DES(strpwd, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 根据注册表和键读取值
        /// </summary>
        /// <param name="root"></param>
        /// <param name="subkey"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string value = "";
            // A missing subkey leaves value as "". A missing name makes GetValue return null, so
            // ToString throws, the exception is swallowed, and "" is returned as well.
            RegistryKey rk = root.OpenSubKey(subkey, true);
            if (rk != null)
            {
                try
                {
                    value = rk.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return value;
        }
    }
}
