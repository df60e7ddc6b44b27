/*
 * Wraps a USB-key certificate driver object (SXHTV40) behind the CommonCA interface, covering
 * certificate fields, signing, verification and key encryption/decryption, and it emits
 * browser-side JavaScript and ActiveX object tags for the same key. CAInit must run first because
 * it creates the driver instance that most members call, and GetDeviceNum also replaces that
 * instance on each call. Signing and key operations share one flow: GetPinFromUser supplies a PIN
 * cached in the pin field as "PIN;deviceNum", taken from the registry or a password dialog, and
 * CheckUserPin must return 1 before the driver is called. Most failures are logged with ShowLog
 * and turned into "" or 0.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows.Forms;
using Microsoft.Win32;

namespace NorvoBex.SXHTCA
{
    /// <summary>
    /// Holds one driver instance and one cached PIN per object, so the PIN cache is tied to this
    /// object and to the device number it was captured for.
    /// </summary>
    internal class SXHTCAImp : CommonCA
    {
        public SXHTCAImp()
        {
        }

        /// <summary>
        /// Two empty entries, returned unchanged by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER where each value name is a device number and each value's
        /// data is that device's PIN, 3DES-encrypted and readable by GetUserPin.
        /// </summary>
        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        private SXHTV40 ZTMulTiCAVerifyOCX;
        /// <summary>
        /// Cache in the form "PIN;deviceNum", or "" when nothing is cached; it is reset by CAInit
        /// and by every failed PIN check.
        /// </summary>
        private string pin = "";

        public override int CAType()
        {
            return 300;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override int CAInit(int CAType)
        {
            try
            {
                // Clearing the cache here makes the first signing or key operation after a re-init
                // ask for the PIN again.
                pin = "";
                ZTMulTiCAVerifyOCX = new SXHTV40();
                // The driver's own init result is passed through, and an exception becomes 0.
                return ZTMulTiCAVerifyOCX.CAInit();
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The driver instance is kept after close, so later calls reuse it without a new CAInit.
        /// </summary>
        public override void CAClose()
        {
            //驱动一直使用
        }

        //就一个证书不需要初始化
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Always reports success, because the certificate arguments are not used.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA证书初始化异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        //证书序列号
        public override string GetCertSN()
        {
            try
            {
                return ZTMulTiCAVerifyOCX.GetCertSN();
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //单位名称
        public override string GetCertUnitName()
        {
            try
            {
                // Removes a fixed parenthesized suffix from the unit name, so callers get the bare
                // name; the JS ClientSignCertCN strips the same text.
                return ZTMulTiCAVerifyOCX.GetCertUnitName().Replace("（陕西省公共资源交易）", "");
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //有效期
        public override string GetCertValidDate()
        {
            try
            {
                return ZTMulTiCAVerifyOCX.GetCertValidDate();
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //获取颁发者，陕西公共资源交易中心CA
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not passed on, so every request returns the same DN from the driver.
                return ZTMulTiCAVerifyOCX.GetCertDN();
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //证书内容，证书公钥
        public override string GetCertConext()
        {
            // Unlike its neighbours this has no try/catch, so a driver exception reaches the
            // caller.
            return ZTMulTiCAVerifyOCX.GetCertConext();
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // This may open a password dialog; the returned PIN is checked on the key before
                // anything is signed.
                string Pin = GetPinFromUser();
                //验证密码
                if (CheckUserPin(Pin) != 1)
                {
                    // Dropping the cache after a wrong PIN makes the next call prompt again
                    // instead of reusing the bad value.
                    pin = "";
                    System.Windows.Forms.MessageBox.Show("您的证书KEY密码输入错误！");
                    return "";
                }
                // nDigest is not passed to the driver; only the data is signed.
                return ZTMulTiCAVerifyOCX.SignData(strData);
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA签名异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        //用于读取数据时获取验证方法
        public string GetPinFromUser()
        {
            try
            {
                // GetDeviceNum also recreates the driver object, so the PIN check that follows
                // runs on a fresh instance.
                string deviceNum = GetDeviceNum();
                // The empty test comes first so Split is only indexed when a cached
                // "PIN;deviceNum" exists; a different device number (e.g. another key inserted)
                // makes the cache stale and forces a new lookup.
                if (pin == "" || pin.Split(';')[1] != deviceNum)
                {
                    string rPin = "";
                    // With the helper executable at the startup path, a PIN saved in the registry
                    // for this device is tried before asking the user.
                    if (File.Exists(Application.StartupPath + @"\DetectionTool2.exe"))
                    {
                        rPin = GetUserPin(deviceNum);
                        if (rPin == "" || rPin == null)
                        {
                            // A modal dialog blocks until the user closes it, and its passText
                            // becomes the PIN even when empty; an empty PIN is cached as
                            // ";deviceNum" until a failed check clears it.
                            frmPassWord f = new frmPassWord();
                            f.ShowDialog();
                            pin = f.passText;
                        }
                        else
                        {
                            pin = rPin;
                        }
                        // Appending the device number lets the check above detect a key swap on
                        // the next call.
                        pin = pin + ";" + deviceNum;
                    }
                    else
                    {
                        // Without the helper executable no registry lookup runs, so this path
                        // always shows the dialog.
                        if (rPin == "")
                        {
                            frmPassWord f = new frmPassWord();
                            f.ShowDialog();
                            pin = f.passText;
                        }
                        else
                        {
                            pin = rPin;
                        }
                        pin = pin + ";" + deviceNum;
                    }
                }
                // Returns only the PIN part of "PIN;deviceNum".
                return pin.Split(';')[0];
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA获取PIN码异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public static string GetUserPin(string deviceNum)
        {
            try
            {
                // The device number is used as the registry value name, so each key has its own
                // stored PIN.
                string userPin = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (userPin != "")
                {
                    // The 3DES key is the device number padded with '0' or cut to 8 chars: "AB12"
                    // gives "AB120000", "ABCDEFGHIJ" gives "ABCDEFGH".
                    return ComFunction.Decrypt3DES(userPin, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                // A decrypt failure also returns "", which makes GetPinFromUser fall back to the
                // dialog.
                return "";
            }
        }

        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string registData = "";
            // The subkey is opened with write access; if it does not exist, null is returned and
            // the method gives "".
            RegistryKey myKey = root.OpenSubKey(subkey, true);
            if (myKey != null)
            {
                try
                {
                    // A missing value makes GetValue return null, and the ToString call then
                    // throws; the empty catch turns that into "".
                    registData = myKey.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return registData;
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the original data and the signature value reach the driver; the
                // certificate, digest and server arguments are not passed.
                return ZTMulTiCAVerifyOCX.DataVerify(strOrgData, StrDs);
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA验签异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                // On exception the result is "0", the same string form the driver result is
                // returned in.
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Returns the constant "0" without contacting any server.
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SXHTCA服务器验签异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        //获取加密证书公钥
        public override string GetCertEncrypt()
        {
            try
            {
                return ZTMulTiCAVerifyOCX.GetCertEncrypt();
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                // Same PIN gate as SignData: the driver is reached only when CheckUserPin returns
                // exactly 1.
                string Pin = GetPinFromUser();
                //验证密码
                if (CheckUserPin(Pin) != 1)
                {
                    pin = "";
                    System.Windows.Forms.MessageBox.Show("您的证书KEY密码输入错误！");
                    return "";
                }
                return ZTMulTiCAVerifyOCX.GetEncryptSK(strData);
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Same PIN gate as SignData, so decryption prompts or uses the cached PIN first.
                string Pin = GetPinFromUser();
                //验证密码
                if (CheckUserPin(Pin) != 1)
                {
                    pin = "";
                    System.Windows.Forms.MessageBox.Show("您的证书KEY密码输入错误！");
                    return "";
                }
                return ZTMulTiCAVerifyOCX.GetDecryptSK(strData);
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        // 这个函数必须要把< 这个特殊char 替换掉 改成&#60; 要不在JS调用时会变成报错不能解析.
        public override StringBuilder EpClientJS()
        {
            StringBuilder strJS = new StringBuilder();

            // Each line defines one EpCaObj method that calls the page's hidden ActiveX objects by
            // id ('ZTMulTiCAVerifyOCX' or 'eCert', emitted by EpClientObj); '[PID]' is kept
            // literally in field ids, and sleep(500) follows AssignClient before the key is used.
            strJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{$$('ZTMulTiCAVerifyOCX').AssignClient('6100_01');sleep(500); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{var rtn = $$('ZTMulTiCAVerifyOCX').GetSerialNumber();  $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The '证书持有者>' marker is 6 characters, so indexOf + 6 starts right after the '>' of
            // the opening tag, and lastIndexOf of the closing tag ends the slice.
            strJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn = $$('ZTMulTiCAVerifyOCX').EnumKeyInfo();var rtn1 = rtn.substring(rtn.indexOf('证书持有者>') + 6, rtn.lastIndexOf('</证书持有者>')); rtn1=rtn1.replace('（陕西省公共资源交易）', ''); $$('[PID]CN').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn= $$('ZTMulTiCAVerifyOCX').GetCert('true');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{  var rtn= $$('ZTMulTiCAVerifyOCX').GetCert('false');$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn =$$('ZTMulTiCAVerifyOCX').GetSerialNumber();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always writes and returns an empty key identifier.
            strJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn ='';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn =$$('ZTMulTiCAVerifyOCX').GetSeal(\"\"); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // The marker here is 7 characters; then 年 and 月 become '-', 日 becomes a space and the
            // text is cut at that space, so "YYYY年MM月DD日 hh:mm" yields "YYYY-MM-DD".
            strJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('ZTMulTiCAVerifyOCX').EnumKeyInfo();var rtn1 = rtn.substring(rtn.indexOf('证书到期时间>') + 7, rtn.lastIndexOf('</证书到期时间>'));rtn1=rtn1.replace('年', '-').replace('月', '-').replace('日', ' ');rtn1 = rtn1.substring(0,rtn1.indexOf(' '));$$('[PID]YXQ').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn =$$('ZTMulTiCAVerifyOCX').Signature(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // A truthy Verify result is mapped to 1 and anything else to 0.
            strJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var rtn = $$('ZTMulTiCAVerifyOCX').Verify(OrgData,SinInfo);if(rtn)return 1;return 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strJS.AppendLine("EpCaObj.prototype.OnlineVerify = function (PIN) {try{$$('eCert').AssignClient('6100_01');var PIN=''; var rtn = $$('eCert').OnlineVerify('',PIN);if(parseInt(rtn.Statue)==1)return 1;return 0;}catch(ex){ThrowEx('在线签名验签出现异常!');}}");
            // The result is joined as Cipher + '@@@' + Ciphertext; Decrypt below splits in this
            // same order, so both must change together.
            strJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('eCert').AssignClient('6100_01');sleep(500); var rtn =eval('(' + $$('eCert').Encrypt(OrgData) + ')');;return rtn.Cipher+'@@@'+rtn.Ciphertext; }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            strJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{$$('eCert').AssignClient('6100_01');sleep(500); var Ciphertext=JiaMiData.split('@@@')[1];var Cipher=JiaMiData.split('@@@')[0];  var rtn =$$('eCert').Decrypt(Ciphertext, Cipher);return  rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            strJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn = $$('ZTMulTiCAVerifyOCX').EnumKeyInfo();var rtn1 = rtn.substring(rtn.indexOf('证书颁发者>') + 6, rtn.lastIndexOf('</证书颁发者>')); return rtn1;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // An empty password returns 2 without touching the key; otherwise 1 is returned only
            // when the reply contains 'Statue':'1' after position 0, and 0 otherwise.
            strJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd=='') return 2; $$('eCert').AssignClient('6100_01');sleep(500);var rtn = $$('eCert').VerifyUserPIN(pwd, \"\");if(rtn.indexOf('\\'Statue\\':\\'1\\'')>0)return 1;return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // A busy-wait loop that blocks the page thread for the given milliseconds, since these
            // calls run synchronously.
            strJS.AppendLine("function sleep(numberMillis){var now=new Date();var exitTime=now.getTime()+numberMillis;while(true){now=new Date();if(now.getTime()>exitTime){return}}};");

            return strJS;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strJS = new StringBuilder();
            // An empty builder is returned, so no extra script is emitted for this case.
            return strJS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder strJS = new StringBuilder();
            // Zero-sized object tags whose ids must match the ids used in the EpClientJS script.
            strJS.AppendLine("<object classid='clsid:547029A8-8985-463E-99EA-6D42795934D9' height='0' width='0' id='ZTMulTiCAVerifyOCX' ></object>"); //UKEY组件
            strJS.AppendLine("<object classid='clsid:1943F89F-61EB-4D82-8AE4-D7B36BCD0D68' height='0' width='0' id='eCert' ></object>");
            strJS.AppendLine("<object classid='clsid:8537D1E8-73B4-4060-8AC5-8817E3344C8E' width='0' height='0' id='Seal'></object>"); //印章组件

            return strJS;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        //获取证书类型用来判断当前证书是否换了，换了就重新打开相关服务器资源
        public override string ZhengShuType()
        {
            //为了严谨这里最好结合 设备唯一标识 使用者密钥标识符 有效期到期时间 才能判断出证书持有者是否是换了
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Callers treat any value other than 1 as a wrong PIN; an exception becomes 0.
                return ZTMulTiCAVerifyOCX.CheckUserPin(strPwd);
            }
            catch (Exception ex)
            {
                ShowLog("SXHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SXHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetDeviceNum()
        {
            try
            {
                // Each call replaces the shared driver field with a new instance, discarding the
                // one from CAInit.
                ZTMulTiCAVerifyOCX = new SXHTV40();
                return ZTMulTiCAVerifyOCX.GetDeviceNum();
            }
            catch (Exception)
            {
                // Any failure gives "", which GetPinFromUser then compares with the cached device
                // number.
                return "";
            }
        }

        public override int GetCerType()
        {
            // A fixed type code, returned no matter which key is inserted.
            return 1;   //陕西汇通是数字证书
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Three fixed Base64 entries: original data, public certificate and signature value,
            // keyed by their Chinese labels.
            Dictionary<string, string> dc = new Dictionary<string, string>();
            dc.Add("数据原文", "MQ==");
            dc.Add("数据公钥", "MIIC1zCCAnygAwIBAgIIICERGQKQBIQwCgYIKoEcz1UBg3UwbzELMAkGA1UEBhMCQ04xEDAOBgNVBAgMB1NIQUFOWEkxDTALBgNVBAcMBFhJQU4xKzApBgNVBAoMIlNoYWFueGlEaWdpdGFsQ2VydGlmaWNhdGVBdXRob3JpdHkxEjAQBgNVBAMMCVNoYWFueGlDQTAeFw0yMTExMTkwODEwMTNaFw0yNjExMTcxNjAwMDBaMIGEMQswCQYDVQQGEwJDTjESMBAGA1UECAwJ6ZmV6KW/55yBMRIwEAYDVQQHDAnopb/lronluIIxEzARBgNVBAoMCuWNleS9jTAwMjcxJDAiBgNVBAsMG+mZleilv+ecgeWFrOWFsei1hOa6kOS6pOaYkzESMBAGA1UEAwwJ5byg5YWt5rWLMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEgDt3g9PlW0UonOQdtQmESqSbiQyX/PZjwYPyMS8jGCfje7nw3I5VlU2gI70OSeSZo924OWn1XZqN3AsgNjPkXqOB6zCB6DAfBgNVHSMEGDAWgBQcKBgXb7Dm9vVofDTlNs9qnmrCPTAdBgNVHQ4EFgQUA1N52TD6W9vrFZcUM68bwHe02T0wDgYDVR0PAQH/BAQDAgbAMEoGA1UdHwRDMEEwP6A9oDuGOWh0dHA6Ly8xMTcuMzIuMTMyLjc0OjM2OTAxL0NDQTIwMTUwNTIwMDAwMDAxNDFjcmwvY3JsLmNybDAJBgNVHRMEAjAAMBYGA1UdIAQPMA0wCwYJKoEch4QiBAEKMBgGBSpWCwcLBA8MDTUwMDQ5OTkwMTQ5MDYwDQYFKlYLBw8EBAwCMDEwCgYIKoEcz1UBg3UDSQAwRgIhAMtTCYv382+VCT2S6Gk00FS4wAw4BtaTTq3PNMvNjUzWAiEAxwC9lEmJ4CxH4WPWm6Zh7OayXX/8rxLbGK+A0EOkehY=");
            dc.Add("数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADjj6x5t+HyqM+cpz0q2Hb+BDjE+KpDF+1H2ni2SoA8OAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAlzg2qIYVQeO0ZM3m8/sNAJQP6H9Nn/0NCtZz6Rs31/w=");
            return dc;
        }

        //用于确定GetCertSN如果出异常是否要提示没有插入USBkey
        public override bool IsNeedCheckGetCertSN()
        {
            //key:XL9FA09AA400，陕西汇通安全产品设备序列号比较特殊，只能读使用者的序列号才能确定有没有插锁，所以在判断是应该进行单独判断
            return false;
        }
    }
}
