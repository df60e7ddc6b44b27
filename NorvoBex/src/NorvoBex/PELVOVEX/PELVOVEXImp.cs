/*
 * Connects a USB-key certificate component to the CommonCA interface. It loads signing and
 * encryption certificates from a shared COM certificate collection, reads their fields, signs,
 * verifies, seals and opens data, and emits browser script and object tags that repeat the same
 * flow inside a page. CAInit creates the collection. InitSignCer and InitEncCer reconfigure and
 * reload it, then store the chosen certificate in SignCer or EncCer, which the getters load on
 * first use. Signing and decryption first settle the pin field, from a registry store or a
 * password dialog, and continue only when it is non-empty. Device numbers come from an ActiveX
 * control hosted on a hidden form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using CertificateLib;
using AxOCXTOCHENLib;
using AlvorioServiceSecurity;
using Microsoft.Win32;
using static NorvoBex.CABase;
using System.Configuration;
using System.Data;
using System.IO;

namespace NorvoBex.PELVOVEX
{
    /// <summary>
    /// Driver for CA type 213. The fields below are the session state that the instance methods
    /// share. Call CAInit before any method that uses CertificateCollectionX without a null check.
    /// </summary>
    class PELVOVEXImp : CommonCA
    {
        /// <summary>
        /// Cached user pin. Empty means it is unknown or the last check failed, and SignData and
        /// GetDecryptSK return "" when it is still empty after GetPin.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Set by InitSignCer, which filters the collection with key usage 0x20. Null until first
        /// loaded, and reloaded before every signing.
        /// </summary>
        CertificateXClass SignCer;
        /// <summary>
        /// Set by InitEncCer, which filters with key usage 0x10. Null until first loaded, and
        /// reloaded before every decryption and key-based sealing.
        /// </summary>
        CertificateXClass EncCer;
        /// <summary>
        /// One collection serves both certificates. Each Init method overwrites its interface mode,
        /// provider and filter before calling Load, so whichever Init ran last decides the current
        /// settings.
        /// </summary>
        CertificateCollectionXClass CertificateCollectionX;
        
        public override int CAType()
        {
            return 213;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Only creates the COM object. No device is read here, so a return of 1 does not
                // mean a key is inserted.
                CertificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX驱动初始化异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Both ProgIDs are empty strings.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override void CAClose()
        {
            // Resets all session state, so the next signing asks for the pin again. Methods that
            // use the collection without a null check need CAInit again after this.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;
            pin = "";
        }

        /// <summary>
        /// Load's return is handled as a match count. Zero in both device mode 2 and file mode 1
        /// returns false and leaves SignCer unchanged. One match is taken without asking. More than
        /// one opens a selection dialog.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                //设置接口模式 0-选择模式 1-文件模式 2-设备模式
                CertificateCollectionX.CryptoInterface = 2;
                //证书存储介质驱动名称
                CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                //设置静默选择
                CertificateCollectionX.Quiet = 1;
                //设置证书选择过滤的密钥用法
                CertificateCollectionX.CF_KeyUsage = 0x20;
                //执行加载操作
                int index = CertificateCollectionX.Load();

                // No match in device mode, so the same settings are retried once in file mode 1.
                if (index == 0)
                {
                    CertificateCollectionX.CryptoInterface = 1;
                    CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                    CertificateCollectionX.Quiet = 1;
                    CertificateCollectionX.CF_KeyUsage = 0x20;
                    index = CertificateCollectionX.Load();
                }
                if (index == 0)
                {
                    return false;
                }
                if (index == 1)
                {
                    SignCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                // Two or more matches: the user picks one in the component's dialog, and true is
                // returned.
                SignCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX签名证书初始化异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Same flow as InitSignCer, but with key-usage filter 0x10, and the result goes into
        /// EncCer.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                //设置接口模式 0-选择模式 1-文件模式 2-设备模式
                CertificateCollectionX.CryptoInterface = 2;
                //证书存储介质驱动名称
                CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                //设置静默选择
                CertificateCollectionX.Quiet = 1;
                //设置证书选择过滤的密钥用法
                CertificateCollectionX.CF_KeyUsage = 0x10;
                //执行加载操作
                int index = CertificateCollectionX.Load();
                if (index == 0)
                {
                    CertificateCollectionX.CryptoInterface = 1;
                    CertificateCollectionX.ProviderModuleName = "SKF_APP_XS.dll";
                    CertificateCollectionX.Quiet = 1;
                    CertificateCollectionX.CF_KeyUsage = 0x10;
                    index = CertificateCollectionX.Load();
                }
                if (index == 0)
                {
                    return false;
                }
                if (index == 1)
                {
                    EncCer = (CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                EncCer = (CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                return true;
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX加密证书初始化异常：" + e.Message + Environment.NewLine + "PELVOVEX加密错误堆栈为：" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// CertType, szSignCert and szEncCert are not read. Because &amp;&amp; short-circuits, the
        /// encryption certificate is not loaded when the signing one fails. The result is 1 only
        /// when both load.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                int temp = 0;
                if (InitSignCer() && InitEncCer())
                {
                    temp = 1;
                }
                return temp;
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX证书初始化异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Loads lazily. If InitSignCer fails while SignCer is null, the property access throws,
        /// and the catch returns "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX证书获取序列号异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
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
                // FriendlyName holds the subject name, sometimes followed by a parenthesised
                // number.
                string temp = SignCer.FriendlyName;
                //使用者旧格式转新格式
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"(.+)(\(\d+\))", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
                System.Text.RegularExpressions.MatchCollection ms = reg.Matches(temp);
                if (ms.Count > 0)
                {
                    temp = ms[0].Groups[1].Value;
                }
                return temp;
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX证书获取单位名称异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the component's NotAfterSystemTime string without parsing it.
        /// </summary>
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
            catch (Exception e)
            {
                ShowLog("PELVOVEX证书获取证书有效期异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not read, so the signing certificate's issuer is always returned.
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
            catch (Exception e)
            {
                ShowLog("PELVOVEX证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's OrganizationCode property.
        /// </summary>
        public override string GetCertSubject()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.OrganizationCode;
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX获取证书使用者异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's Content, which the log text calls its public key.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return SignCer.Content;
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Takes a stored pin only when DetectionTool2.exe sits in the application folder. In that
        /// case the pin field is overwritten, even with "". Otherwise "" is returned and pin is
        /// left as it was.
        /// </summary>
        public string GetPinFromUser()
        {
            string devicenum = GetDeviceNum();
            string strdenhu = "";
            //检查新黑盒易是否存在，存在则读取，优先使用新黑盒易的pin
            if (System.IO.File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))
            {
                strdenhu = GetUserPin(devicenum);
                pin = strdenhu;
            }
            return strdenhu;

        }

        /// <summary>
        /// Leaves pin either verified or empty. If a cached pin passes VerifyUserPin, no dialog
        /// appears. Otherwise one dialog is shown and its entry is checked once, with no retry.
        /// Cancel, an empty entry or a wrong entry all clear pin.
        /// </summary>
        public void GetPin()
        {
            string inputPwd = "";

            if (pin != "" && pin != null)
            {
                //先使用读取的pin尝试证书访问，若校验失败则弹出对话框输入
                if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", System.Reflection.BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[] { pin }).ToString() != "0")
                {
                    frmPassWord frm = new frmPassWord();
                    frm.ShowDialog();
                    inputPwd = frm.passText;
                    // The form's exit field set to "exit" marks a cancelled dialog.
                    if (frm.exit == "exit")
                    {
                        pin = "";
                        return;
                    }
                    if (inputPwd == "")
                    {
                        pin = "";
                        MessageBox.Show("Ukey密码不能为空！");
                        return;
                    }
                    if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", System.Reflection.BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[] { inputPwd }).ToString() != "0")
                    {
                        pin = "";
                        MessageBox.Show("Ukey密码输入错误！");
                    }
                    else
                    {
                        //对话框输入pin正确才赋给pin
                        pin = inputPwd;
                    }
                }
            }
            else
            {
                // No cached pin, so the user is asked directly.
                frmPassWord frm = new frmPassWord();
                frm.ShowDialog();
                inputPwd = frm.passText;
                if (frm.exit == "exit")
                {
                    pin = "";
                    return;
                }
                if (inputPwd == "")
                {
                    pin = "";
                    MessageBox.Show("Ukey密码不能为空！");
                    return;
                }
                if (CertificateCollectionX.GetType().InvokeMember("VerifyUserPin", System.Reflection.BindingFlags.InvokeMethod, null, CertificateCollectionX, new object[] { inputPwd }).ToString() != "0")
                {
                    pin = "";
                    MessageBox.Show("Ukey密码输入错误！");
                }
                else
                {
                    pin = inputPwd;
                }
            }
        }

        /// <summary>
        /// nDigest is not read. The steps run in order: take the registry pin when the helper
        /// executable exists, resolve it through GetPin, reload the signing certificate, set
        /// UserPIN, then produce the PKCS1String signature. Any exception, including a failed
        /// device-number read, gives "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            var strpin = "";
            try
            {
                if (System.IO.File.Exists(Application.StartupPath + "\\DetectionTool2.exe"))
                {
                    // The device number read here passes a license first. GetDeviceNumWithLic
                    // rethrows on failure, which ends in the catch below.
                    strpin = GetUserPin(GetDeviceNumWithLic(@"YOUR_LICENSE_KEY"));
                    pin = strpin;
                }
                GetPin();
                if (pin == "")
                {
                    return "";
                }
                // The return value is not checked. When loading fails, SignCer keeps its previous
                // value, and a null one throws into the catch.
                InitSignCer();
                SignCer.UserPIN = pin;
                return SignCer.PKCS1String(strData);
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX签名异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// nDigest, strAddress, intPort and intSerVerify are not read. A new collection is made if
        /// needed, so this works without CAInit. PKCS1Verify returning 0 maps to "1" (valid). Any
        /// other result, or an exception, gives "0".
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
                if (verifyCer.PKCS1Verify(StrDs,strOrgData).ToString()=="0")
                {
                    return "1";
                }
                //错误
                return "0";
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX验签异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// The codes are the reverse of DataVerify: "0" means the signature checked out, and "1"
        /// means it did not or an exception occurred. Errors go to WriteLog rather than ShowLog.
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
                //符正确
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    return "0";
                }
                else
                { 
                    //错误
                    return "1";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "PELVOVEX服务器验签异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Loads EncCer lazily and returns its Content, or "" when loading leaves it null.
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
            catch (Exception e)
            {
                ShowLog("PELVOVEX证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If strCertPath names an existing file, that PEM certificate seals the data. Otherwise
        /// the key's encryption certificate is loaded and used. Either failure returns "". The file
        /// path uses CertificateCollectionX without a null check, so CAInit must have run.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string GetEncryptSK = "";
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tPELVOVEX使用软证书加密");
                    //文件中的公钥
                    string EncCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    EncCert = EncCert.Replace("\r", "");
                    EncCert = EncCert.Replace("\n", "");
                    CertificateXClass fileCer = (CertificateXClass)CertificateCollectionX.CreateCertificateBase64(EncCert);

                    GetEncryptSK = fileCer.EnvSeal(strData);
                }
                catch (Exception e)
                {
                    ShowLog("PELVOVEX证书公钥加密异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tPELVOVEX使用CA锁加密");
                    if (!InitEncCer())
                    {
                        return "";
                    }
                    GetEncryptSK = EncCer.EnvSeal(strData);
                }
                catch (Exception e)
                {
                    ShowLog("PELVOVEX读Key加密异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            return GetEncryptSK;
        }


        /// <summary>
        /// Unlike SignData, no registry pin is read here, so the cached pin is used or the user is
        /// asked. EnvOpen returns base64, which is decoded and read as UTF-8. For example, "aGk="
        /// gives bytes 0x68 0x69, which is "hi".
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
                // The return value is not checked. A stale or null EncCer is used as is, and a
                // null one throws into the catch.
                InitEncCer();
                EncCer.UserPIN = pin;
                byte[] plainBytes = System.Convert.FromBase64String(EncCer.EnvOpen(strData));
                return System.Text.Encoding.UTF8.GetString(plainBytes);
            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX数据解密异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client-side script that repeats the server flow with the page's ActiveX objects.
        /// The license key comes from the XJCJILicenseKey app setting, or the literal fallback when
        /// that is empty.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            var licstr = ConfigurationManager.AppSettings["XJCJILicenseKey"];
            if (string.IsNullOrEmpty(licstr))
            {
                licstr = @"YOUR_LICENSE_KEY";
            }
            string frmurl = "";
            // Outside an ASP.NET request, frmurl stays empty, and the script's pin dialog gets an
            // empty URL.
            if (System.Web.HttpContext.Current != null)
            {
                // The current millisecond in the id parameter makes the dialog URL vary between
                // calls.
                frmurl = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=密码输入框&Info=密码:";
            }

            // Script-side cache: pin holds the verified pin, and id holds the device serial that
            // pin belongs to.
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var pin = '';var id = '';");
            // A standard base64 decoder that returns '' for input whose length is not a multiple
            // of 4 or that has characters outside the alphabet. The output is a byte string, not
            // text.
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            sb.AppendLine("function InitSignCer(){ try{$$('CertificateCollectionX').CryptoInterface = '2';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20; var rtn = $$('CertificateCollectionX').Load();if(rtn == 0){$$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x20;  rtn = $$('CertificateCollectionX').Load();} if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CryptoInterface = '2';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 0){$$('CertificateCollectionX').CryptoInterface = '1';$$('CertificateCollectionX').ProviderModuleName = 'SKF_APP_XS.dll'; $$('CertificateCollectionX').Quiet = 1; $$('CertificateCollectionX').CF_KeyUsage = 0x10;  rtn = $$('CertificateCollectionX').Load();}if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {  InitSignCer(); InitEncCer(); return true; } ");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{  var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // This regex also removes an optional trailing _digits suffix, so "Unit(12)_3" becomes
            // "Unit".
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = SignCer.FriendlyName; rtn = rtn.replace(/(.+)(\\(\\d+\\))(_\\d+)?/g,'$1');$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{  var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Tries the read with the license added first. If that throws, it reads the serial
            // again without the license.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';var licensekey = '" + licstr + "';try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + licstr + "');rtn = $$('JSAx').ReadSerial(4);}catch(ex){ rtn = $$('JSAx').ReadSerial(4);} $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{  var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + licstr + "';try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + licstr + "');rtn = $$('JSAx').ReadSealInfo();}catch(ex){ rtn = $$('JSAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Keeps the cached pin only while the device serial is unchanged. When ID() differs
            // from the stored id, pin is cleared, so a swapped key asks for its own pin.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{$$('[PID]OrgData').value=OrgData; var rtn = '';if(id ==''){id =ID(); }if(ID()!=id){pin = '';id = ID();}if(GetPin()){SignCer.UserPIN = pin;rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;} return '';}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false; if($$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)== 0){return true;}else{return false;} }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{InitEncCer();return EncCer.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // After EnvOpen, the base64 text is decoded to bytes, and
            // decodeURIComponent(escape(...)) turns those UTF-8 bytes into a string, matching
            // GetDecryptSK.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';InitEncCer();if(id ==''){id =ID(); }if(ID()!=id){pin = '';id = ID();}if(GetPin()){EncCer.UserPIN = pin; rtn = EncCer.EnvOpen(JiaMiData); if(rtn !==''){rtn = decodeURIComponent(escape(decode64(rtn))); return rtn;}}return '';} catch(ex){ThrowEx('解密过程出现异常');}}");
            // Returns 2 for an empty password, 1 when VerifyUserPin accepts it (and caches it),
            // and 0 when it is rejected (and clears the cache).
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { if(pwd==''){return 2;} var rtn = $$('CertificateCollectionX').VerifyUserPin(pwd);if(rtn==0){pin = pwd; return 1;}else{pin = ''; return 0;}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {  return SignCer.Issuer;}");
            // Asks only while pin is empty. An undefined dialog result counts as cancel. A
            // rejected entry clears pin and shows a message saying whether the entry was empty or
            // wrong.
            sb.AppendLine("function GetPin() { if(pin == ''){var pwd=window.showModalDialog('" + frmurl + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(pwd==undefined){return false;}  var flag = $$('CertificateCollectionX').VerifyUserPin(pwd);if(flag==0){ pin = pwd; return true;}else{pin ='';if(pwd==''){alert('Ukey密码不能为空！');}else{alert('Ukey密码输入错误！');}return false;}}return true; }");
            // Same two-step license-then-plain serial read as DeviceNum, but it does not write to
            // a field.
            sb.AppendLine("function ID() {try{ var rtn = '';var licensekey = '" + licstr + "';try{if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + licstr + "');rtn = $$('JSAx').ReadSerial(4);}catch(ex){ rtn = $$('JSAx').ReadSerial(4);}  return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            return sb;
        }

        /// <summary>
        /// The object ids match the $$('CertificateCollectionX') and $$('JSAx') lookups in
        /// EpClientJS. The first CLSID is the same one CheckUserPin instantiates.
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
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// The ActiveX control is placed on a Form that is never shown, inside BeginInit/EndInit,
        /// before ReadSerial is called. Unlike GetDeviceNumWithLic, no license is added, and errors
        /// are logged and turned into "" instead of thrown.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxOcxToChen Ax = new AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(Ax)).BeginInit();
            Form tmpf = new Form();
            tmpf.Controls.Add(Ax);
            ((System.ComponentModel.ISupportInitialize)(Ax)).EndInit();
            try
            {
                string jhh = "";

                jhh = Ax.ReadSerial(4);
                Ax.Dispose();

                if (string.IsNullOrEmpty(jhh))
                {
                    return "";
                }else
                {
                    return jhh;
                }

            }
            catch (Exception e)
            {
                ShowLog("PELVOVEX驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
            finally
            {
                Ax = null;
            }
        }

        /// <summary>
        /// Adds the license before reading the serial. A null result becomes "". Exceptions are
        /// logged and then rethrown to the caller.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOcxToChen Ax = null;
            try
            {
                Ax = new AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(Ax)).BeginInit();
                Form tmpf = new Form();
                tmpf.Controls.Add(Ax);
                ((System.ComponentModel.ISupportInitialize)(Ax)).EndInit();
                Ax.XSAddAboutLicense(lic);
                string deviceNum = Ax.ReadSerial(4);
                Ax.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "PELVOVEX介质号读取异常：" + ex.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Uses a fresh COM instance made from the CLSID, not CertificateCollectionX, and does not
        /// store the pin. The while body returns on its first pass, so it acts as an if. The result
        /// is 1 when the pin is accepted, 0 when rejected, and 2 when the call throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            object CertCol = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("68210AC9-5DD1-45E1-AAC8-631FCB55456F")));
            try
            {

                while (CertCol.GetType().InvokeMember("VerifyUserPin", System.Reflection.BindingFlags.InvokeMethod, null, CertCol, new object[] { strPwd }).ToString() != "0")
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("PELVOVEX驱动密码校验失败：" + ex.Message + Environment.NewLine + "PELVOVEX错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                CertCol = null;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Always returns "1".
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return "1";

            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        /// <summary>
        /// Fixed sample entries keyed by the labels shown: original data, a base64 certificate and
        /// a signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIICpTCCAkmgAwIBAgIFEjYjRwkwDAYIKoEcz1UBg3UFADAlMQswCQYDVQQGEwJDTjEWMBQGA1UECgwNQ0ZDQSBTTTIgT0NBMTAeFw0xOTA1MjAwNzQxMjBaFw0yNDA1MjAwNzQxMjBaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UECgwJQ0ZDQSBPQ0ExMRQwEgYDVQQLDAtzaGFyZXN1bnNtMjEOMAwGA1UECwwFVW5pdHMxOTA3BgNVBAMMMDA0MUBOOTE1MTAwMDAyMDE4NzIyODZNQOa1i+ivleWNleS9jeS6jEAwMDAwMDAwMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABPlv9/0ZF3BrnJztIDhGoP++44O/MSGhJKxzED6+L1C8fR1x3joNdpXUv0w+min4AQuG42rqJP3rEUBcnYw26QejggEEMIIBADAfBgNVHSMEGDAWgBRck1ggWiRzVhAbZFAQ7OmnygdBETAMBgNVHRMBAf8EAjAAMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wNwYDVR0fBDAwLjAsoCqgKIYmaHR0cDovL2NybC5jZmNhLmNvbS5jbi9TTTIvY3JsMzg5MC5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBSsIP2Z7WW31VBRXom91Lbz4eojyDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYIKoEcz1UBg3UFAANIADBFAiAaWZV8Pgvm7qhie5QxYd0kkXQI7DK9hzYQtxz6/8zifgIhAJNSP/vRLIesqmoIp7/Mepd4OUdncdW5xXyLf73HFAOB");
            dic.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADiEjvNUtctoP6mi+DslsMF/fU2ZcRUpqGmELuZLjL67wAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAtMRTd3CC1ta8UNLGV8K16gJx6SrHi5DxTbuQZkhN3n4=");
            return dic;
        }

        /// <summary>
        /// The registry value is named by the device number. Its 3DES key is that number padded
        /// with '0' to at least 8 characters and cut to the first 8, so "AB12" gives "AB120000" and
        /// "1234567890" gives "12345678". A null device number or any decryption error returns "".
        /// </summary>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                string storedPin = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (storedPin != "")
                {
                    return ComFunction.Decrypt3DES(storedPin,
                        deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Subkey under HKEY_CURRENT_USER where GetUserPin looks for stored pins.
        /// </summary>
        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        /// <summary>
        /// Opens the subkey writable. A missing subkey gives "". A missing value makes GetValue
        /// return null, and the ToString call then throws into the empty catch, which also gives
        /// "".
        /// </summary>
        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string temp = "";
            RegistryKey key2 = root.OpenSubKey(subkey, true);
            if (key2 != null)
            {
                try
                {
                    temp = key2.GetValue(name).ToString();

                }
                catch
                {
                }
            }
            return temp;

        }
    }
}
