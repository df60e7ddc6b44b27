/*
 * Wraps a COM smart-card driver so it fits the SZCA.SZCAImp base class, covering certificate
 * details, signing, verifying, encrypting and decrypting. The driver is created by class id and
 * every call to it is a late-bound InvokeMember. Most public methods create the control and load
 * the signing certificate on demand through CAInit and then CertInit when the control field is
 * null, and then pass the cached signCert to the driver. The signCert, PresignCert, pin and MZFlag
 * fields work together as a login cache: a successful MZLogin stores the PIN and the certificate
 * it unlocked, and CertInit clears both once a different certificate is exported. EpClientJS and
 * EpClientObj emit browser script and object tags that repeat the same flow in the page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Configuration;
using System.Reflection;
using System.Security.Cryptography;

namespace NorvoBex.GDMZNCA
{
    /// <summary>
    /// Each driver call passes a method name and an argument array to InvokeMember and turns the
    /// reply into a string with ToString. For AxLogin and AxVerifyData a reply of "0" means
    /// success, and the methods here translate that into their own return codes.
    /// </summary>
    class GDMZNCAImp : SZCA.SZCAImp
    {
        /// <summary>
        /// 锁证书
        /// </summary>
        private string signCert = "";
        /// <summary>
        /// 加密证书
        /// </summary>
        private string encCert = "";
        /// <summary>
        /// 记录上一次签名的证书，用于切换CA锁时，清空密码
        /// </summary>
        private string PresignCert = "";

        /// <summary>
        /// 记录PIN码，用于登录
        /// </summary>
        private string pin = "";

        /// <summary>
        /// GetProgID returns this same array instance with its two empty entries, so a caller that
        /// writes into it changes what later callers see.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// SZCA driver object
        /// </summary>
        private object SZCACtrl;

        /// <summary>
        /// 记录网证通用户是否已经登录
        /// </summary>
        private bool MZFlag;

        public override int CAType()
        {
            return 227;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The CAType argument is ignored. Returns 1 when the control is created and 0 after
        /// logging a failure. When creation throws, SZCACtrl keeps its previous value, so a null
        /// stays null and the next on-demand check tries again.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type objType;
                objType = Type.GetTypeFromCLSID(new Guid("31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6"));
                SZCACtrl = Activator.CreateInstance(objType);
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA驱动初始化异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // After this, the next call that checks for null recreates the control. GetCertEncrypt
            // and GetDecryptSK also check for null.
            SZCACtrl = null;
        }

        /// <summary>
        /// All three arguments are ignored; the signing certificate is always exported from the key
        /// with selector 1. Returns 0 when the export is empty, for example when no key is present.
        /// On failure signCert keeps its earlier value.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                signCert = SZCACtrl.GetType().InvokeMember("AxExportUserCert", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { 1, ""}).ToString();

                if (string.IsNullOrEmpty(signCert))
                    return 0;
                // PresignCert is written only by a successful MZLogin, so this compares the key in
                // the reader with the one last unlocked. Example: after logging in with
                // certificate A, PresignCert is A. If the user swaps to key B, the export gives B,
                // which differs from A, so MZFlag and pin are cleared and the next signature
                // prompts again.
                if (signCert != PresignCert)
                {
                    MZFlag = false;
                    pin = "";
                }
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA证书初始化异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // If CAInit fails, the control stays null and CertInit's own catch logs the error
                // and returns 0. The InvokeMember below then throws into this method's catch, so
                // the caller gets an empty string.
                if (SZCACtrl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                // The four certificate getters differ only in the selector number passed with the
                // cached signCert. If CertInit never succeeded, an empty certificate string is
                // sent.
                return SZCACtrl.GetType().InvokeMember("AxGetB64CertInfo", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { signCert, 2}).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (SZCACtrl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                return SZCACtrl.GetType().InvokeMember("AxGetB64CertInfo", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { signCert, 49}).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (SZCACtrl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }

                return SZCACtrl.GetType().InvokeMember("AxGetB64CertInfo", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { signCert, 54 }).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not passed on; the same fixed selector is used whatever the caller asks for.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (SZCACtrl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                return SZCACtrl.GetType().InvokeMember("AxGetB64CertInfo", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { signCert, 5}).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// No driver call is made. The result is whatever CertInit or GetDeviceNum last stored in
        /// signCert.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (SZCACtrl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                return signCert;
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// nDigest is not used. Returns the driver's signature string, or an empty string when
        /// login fails or any call throws.
        /// </summary>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                if (SZCACtrl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                // CertInit runs again even right after the on-demand setup, so a key swapped since
                // the last call clears the cached login before MZFlag is checked below.
                CertInit(0, "", "");

                // Prompting happens only when no cached login exists for the current certificate;
                // MZLogin may open a modal password dialog.
                if (!MZFlag)
                {
                    if (!MZLogin()) //调用网证通的登录
                    {
                        ShowLog("GDMZNCA签名登录失败");
                        return "";
                    }
                }
                // The user certificate is exported again before signing, but the result is
                // discarded; the cached-login check was refreshed by the CertInit call above.
                SZCACtrl.GetType().InvokeMember("AxExportUserCert", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { 1, ""}).ToString();
                // Exceptions here are logged together with the original data and turn into an
                // empty result.
                return SZCACtrl.GetType().InvokeMember("AxSignData", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { strData}).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA签名异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Takes the PIN from the cache, or from a modal frmPassWord dialog when none is cached,
        /// and submits it to AxLogin with an empty second argument. Returns true only when the
        /// driver replies "0".
        /// </summary>
        private bool MZLogin()
        {
            string rtc = "-1";
            string tempPin = "";
            if (String.IsNullOrEmpty(pin))//第一次签名，需要输入密码
            {
                frmPassWord frmp = new frmPassWord();
                frmp.ShowDialog();
                tempPin = frmp.passText;
            }
            else
                tempPin = pin;

            // An empty PIN, such as from a cancelled or blank dialog, skips AxLogin. rtc then
            // stays "-1" and control falls into the failure branch below.
            if (!String.IsNullOrEmpty(tempPin))
            {
                rtc = SZCACtrl.GetType().InvokeMember("AxLogin",
                    BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { tempPin, "" }).ToString();
            }

            // On success the PIN and the certificate it unlocked are cached together, so CertInit
            // can later tell whether the same key is still present.
            if ("0".Equals(rtc))
            {
                MZFlag = true;
                pin = tempPin;
                PresignCert = signCert;
                return true;
            }
            else
            {
                // On failure MZFlag, pin and PresignCert are left as they were, and a message box
                // is shown.
                System.Windows.Forms.MessageBox.Show("密码输入错误，请重新输入！");
                return false;
            }
        }

        /// <summary>
        /// Only the original data, the certificate and the signature reach the driver; the digest,
        /// address, port and validation flag are not used. The driver reply "0" becomes "1", and
        /// any other reply or an exception becomes "0".
        /// </summary>
        public override string DataVerify(string
            strOrgData /*原文数据*/,
            string strCer /*签名证书公钥*/,
            string StrDs /*签名值*/,
            Int16 nDigest,
            string
            strAddress /*源码证书服务器地址*/,
            Int16 intPort /*源码证书服务器端口*/,
            Int16 intSerVerify /*是否验证客户端证书有效性*/)
        {
            try
            {
                if (SZCACtrl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                string rtn = SZCACtrl.GetType().InvokeMember("AxVerifyData",
                    BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { StrDs, strOrgData, strCer }).ToString();
                if ("0".Equals(rtn))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA验签异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Uses the opposite convention to DataVerify: "0" means accepted and "1" means rejected.
        /// The certificate is checked by a web service first. The signature is then tried by up to
        /// three checks in order, and the first one that passes accepts it.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            object objVerify = null;
            try
            {
                // The address setting is optional; when it is missing or empty, the proxy keeps
                // its built-in Url.
                string szcaCAValidateAddr = System.Configuration.ConfigurationManager.AppSettings["szcaCAValidateAddr"];
                szcaService.SZCASafeServiceService tobj = new NorvoBex.szcaService.SZCASafeServiceService();
                if (!string.IsNullOrEmpty(szcaCAValidateAddr))
                    tobj.Url = szcaCAValidateAddr;

                // Any certificate-check result other than 1 rejects the signature before any
                // signature check is made.
                if (tobj.szcaWSCertValidate(Cer) != 1)
                {
                    return "1";
                }

                // Service replies are Base64 text. A reply that is not valid Base64 decodes to an
                // empty string, so it counts as a failure and the next check is tried.
                string rtnCode = tobj.szcaWSSignatureValidateSM2(Cer, Ds, OrgDate);
                if (!"1".Equals(DecodeBase64(rtnCode)))
                {
                    rtnCode = tobj.szcaWSSignatureValidateString(Cer, Ds, OrgDate);
                    if (!"1".Equals(DecodeBase64(rtnCode)))
                    {
                        // As the last resort, a second COM control is created by its own class id
                        // and used locally.
                        if (objVerify == null)
                            objVerify = Activator.CreateInstance(Type.GetTypeFromCLSID(new System.Guid("CFD8258D-24C3-418A-9279-6D1268FB7F2C")));

                        // The control checks the signature data alone (the third argument is its
                        // message text), so the signer is then matched against Cer.
                        string strCertA = "";
                        object txtReturn = objVerify.GetType().InvokeMember("Adv_VerifyDetachB64", BindingFlags.InvokeMethod, null, objVerify, new object[] { Ds, OrgDate, strCertA });
                        // All three conditions must hold for acceptance. A null reply or any value
                        // other than 1 rejects. A non-numeric reply makes Convert.ToInt32 throw,
                        // which ends in the catch with "1".
                        if (txtReturn != null && Convert.ToInt32(txtReturn) == 1 && IsSignedBy(Ds, Cer))
                        {
                            return "0";
                        }
                        else
                        {
                            return "1";
                        }
                    }
                }
                return "0";
            }
            catch (System.Exception ex)
            {
                // Every exception, including web-service errors, is logged and treated as
                // rejection.
                WriteLog(CABase.LogLevel.Error, "GDMZNCA服务器验签异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
            finally
            {
                objVerify = null;
            }
        }

        /// <summary>
        /// Creates the control directly without CertInit, so signCert and the login cache are
        /// untouched. It maps results the same way DataVerify does, but exceptions reach the
        /// caller.
        /// </summary>
        private string DataVerifyOnServerBySZCANew(string OrgDate, string Cer, string Ds)
        {
            if (SZCACtrl == null)
            {
                Type objType;
                objType = Type.GetTypeFromCLSID(new Guid("31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6"));
                SZCACtrl = Activator.CreateInstance(objType);
            }
            string rtn = SZCACtrl.GetType().InvokeMember("AxVerifyData",
                    BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { Ds, OrgDate, Cer }).ToString();
            if ("0".Equals(rtn))
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Returns the UTF-8 text of the decoded bytes. Null or malformed input yields an empty
        /// string instead of an exception.
        /// </summary>
        private string DecodeBase64(string input)
        {
            try
            {
                Byte[] buf = Convert.FromBase64String(input);
                return System.Text.Encoding.UTF8.GetString(buf);
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Exports with selector 2 and an empty second argument. The result is returned only and is
        /// not stored in encCert.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (SZCACtrl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                return SZCACtrl.GetType().InvokeMember("AxExportUserCert", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { 2, "" }).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The on-demand setup and the version check below sit outside any try, so failures there
        /// reach the caller. Later failures return an empty string.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (SZCACtrl == null)
            {
                CAInit(0);
                CertInit(0, "", "");
            }

            string strJiaMi = "";
            // The driver's version string must match one entry of the allowed list before any
            // encryption happens.
            string strVersion = SZCACtrl.GetType().InvokeMember("AxGetClientVersion", System.Reflection.BindingFlags.InvokeMethod, null, SZCACtrl, null).ToString();

            string szcaCAVersion = System.Configuration.ConfigurationManager.AppSettings["szcaCAVersion"];
            // With no setting, a built-in list of two versions separated by '@' is used.
            if (string.IsNullOrEmpty(szcaCAVersion))
                szcaCAVersion = "V3.7.2.3GGZY@V3.7.2.4GGZY";

            string[] allVersion = szcaCAVersion.Split(new char[] { '@' });
            // Example with the list "A@B": version "B" fails i=0 but i is not the last index, then
            // matches at i=1 and breaks. Version "C" also fails at i=1, which is the last index,
            // so a message box is shown and an empty string is returned.
            for (int i = 0; i < allVersion.Length; i++)
            {
                if (strVersion == allVersion[i])
                    break;
                if (strVersion != allVersion[i] && i == allVersion.Length - 1)
                {
                    System.Windows.Forms.MessageBox.Show("您当前驱动版本不正确，请确保驱动安装正常，加密失败");
                    return strJiaMi;
                }
            }

            // When strCertPath names an existing file, that file's certificate is used instead of
            // the key's encryption certificate.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tGDMZNCA使用软证书加密");
                // The PEM markers and line breaks are stripped to leave bare Base64 for the
                // driver. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
                // CERTIFICATE-----" becomes "MIIB".
                string strcert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strcert = strcert.Replace("\r", "");
                strcert = strcert.Replace("\n", "");
                try
                {
                    strJiaMi = strJiaMi + SZCACtrl.GetType().InvokeMember("AxAsymmEncryptData",
                        BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { strData, strcert }).ToString();
                    return strJiaMi;
                }
                catch (System.Exception ex)
                {
                    ShowLog("GDMZNCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            ShowLog("\tGDMZNCA使用CA锁加密");
            try
            {
                // Unlike GetCertEncrypt, this export passes true as the second argument and caches
                // the result in encCert.
                encCert = SZCACtrl.GetType().InvokeMember("AxExportUserCert", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { 2, true }).ToString();

                // strJiaMi is still empty here, so the concatenation yields just the ciphertext;
                // for example, "" + "XYZ" gives "XYZ".
                strJiaMi = strJiaMi + (strJiaMi = SZCACtrl.GetType().InvokeMember("AxAsymmEncryptData",
                    BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { strData, encCert }).ToString());
                return strJiaMi;
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA读Key加密异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Unlike SignData, CertInit is not rerun before MZFlag is checked, so the login cache
        /// reflects whichever certificate the last CertInit saw.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (SZCACtrl == null)
                {
                    CAInit(0);
                    CertInit(0, "", "");
                }
                if (!MZFlag)
                {
                    if (!MZLogin()) //调用网证通的登录
                    {
                        ShowLog("GDMZNCA签名登录失败");
                        return "";
                    }
                }
                return SZCACtrl.GetType().InvokeMember("AxAsymmDecryptData", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { strData}).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GDMZNCA数据解密异常：" + ex.Message + Environment.NewLine + "GDMZNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 生成js，使网页拥有签名、解密等功能
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // The script keeps its own signcert, enccert, pin, MZFlag and Presigncert variables in
            // the page, mirroring this class's fields and login-cache rule.
            StringBuilder stb = new StringBuilder();
            string pwdaddress = "";
            if (System.Web.HttpContext.Current != null)
            {
                // TrimEnd removes a trailing slash before the page path is appended. An
                // application path of "/app/" gives "/app/pages/pwd.htm?id=" followed by the
                // current millisecond (0–999), and a root path of "/" gives "/pages/pwd.htm?id=…".
                // The address stays empty when there is no HttpContext.
                pwdaddress = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
            }

            //客户端方法
            stb.AppendLine("var signcert=\"\";var enccert=\"\";var pin =\"\";var MZFlag = false;var Presigncert ;");
            // Like CertInit, this clears the cached PIN and login flag when the exported
            // certificate differs from the previous one, but here Presigncert is updated at once
            // rather than on login.
            stb.AppendLine("EpCaObj.prototype.InitClientCert = function(){ enccert=\"\";signcert = $$('SZCACtrl').AxExportUserCert(1,true); if(signcert=='') {return false;}else{ if(Presigncert != signcert) { Presigncert = signcert ; pin = '';MZFlag = false;}return true;}}");
            stb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { try{var rtn = $$('SZCACtrl').AxGetB64CertInfo(signcert,2);$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function() { try{var rtn = $$('SZCACtrl').AxGetB64CertInfo(signcert,0x00000031); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.SignCert = function() { try{$$('[PID]PublicKey').value=signcert; return signcert;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.EncCert = function() { try{ enccert = $$('SZCACtrl').AxExportUserCert(2,true); $$('[PID]EPublicKey').value=enccert; return enccert;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{var rtn = $$('SZCACtrl').AxGetKeySeriesNumber(); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{$$('[PID]CK').value=''; return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn =$$('SZCASealOcx').GetSealImageForAlvoRio(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = $$('SZCACtrl').AxGetB64CertInfo(signcert,0x00000036);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh){try{ return ''; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The inner "var rtn" refers to the same function-scoped variable, so the signature
            // reaches the DS field. When login fails, an empty string is written instead.
            stb.AppendLine("EpCaObj.prototype.SignData = function (OrgData){ try{ var rtn ='';$$('[PID]OrgData').value=OrgData; if(MZFlag||MZLogin()) { var rtn =$$('SZCACtrl').AxSignData(OrgData);}$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            stb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo){try{ var rtn =$$('SZCACtrl').AxVerifyData(SinInfo,OrgData,SingCerInfo);return rtn==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            stb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{if(enccert==\"\"){enccert=$$('SZCACtrl').AxExportUserCert(2,true)}var rtn=$$('SZCACtrl').AxAsymmEncryptData(OrgData,enccert);return rtn}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // The ciphertext is split on '★' and each piece is decrypted and appended in order. An
            // empty result for any piece makes the whole call return an empty string.
            stb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{var rtn = '';if(MZFlag||MZLogin()){ var OrgstrData = new Array();OrgstrData = JiaMiData.split('★'); for (var i=0;i<OrgstrData.length;i++) { var rtn1 = $$('SZCACtrl').AxAsymmDecryptData(OrgstrData[i]);  if(rtn1=='') return ''; if(rtn1!='') rtn = rtn +rtn1;} }return rtn;} catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            stb.AppendLine("EpCaObj.prototype.Bfjg = function () { var rtn = $$('SZCACtrl').AxGetB64CertInfo(signcert,5); return rtn;}");
            // Maps the driver's 0 reply to 1 and every other reply to 0, matching CheckUserPin's
            // success and failure codes.
            stb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {var rtn= $$('SZCACtrl').AxLogin(pwd, \"\"); if(rtn==0)return 1;return 0;}");
            // Opens the password page as a modal dialog only when no PIN is cached in the page,
            // then sets MZFlag from the AxLogin reply.
            stb.AppendLine("function MZLogin(){try{ if(pin ==''){var tempPin=window.showModalDialog('" + pwdaddress + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');}else{tempPin = pin;}var rtn= $$('SZCACtrl').AxLogin(tempPin, \"\"); if(rtn==0) { MZFlag = true;return true;}else{ MZFlag = false; return false;} }catch(ex){ThrowEx('登录失败!');}}");
            return stb;
        }

        /// <summary>
        /// 生成控件对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // The element ids match the $$('SZCACtrl') and $$('SZCASealOcx') lookups in
            // EpClientJS; the first class id is the same one CAInit creates.
            StringBuilder stb = new StringBuilder();
            stb.AppendLine("<object classid='CLSID:31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6' height='0' width='0' id='SZCACtrl' ></object>");
            stb.AppendLine("<object classid='CLSID:23B3BD4A-B503-4263-BBBF-27ADB0FC196D' height='0' width='0' id='SZCASealOcx' ></object>");
            return stb;
        }

        /// <summary>
        /// 生成控件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 检验锁的PIN码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 1 for a correct PIN, 0 for a rejected one, and 2 when the driver call
            // throws.
            try
            {
                if (SZCACtrl == null)
                {
                    // Only the control is created here. No certificate is exported, and the login
                    // cache is neither read nor changed.
                    CAInit(0);
                }
                string rtc = SZCACtrl.GetType().InvokeMember("AxLogin",
                    BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { strPwd, "" }).ToString();
                if ("0".Equals(rtc))
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDMZCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "GDNCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The control is dropped after every check, so the next method's on-demand setup
                // recreates it and re-exports the certificate. MZFlag and pin are kept.
                SZCACtrl = null;
            }
        }

        /// <summary>
        /// 静态测试环境中的证书、签名等内容
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call with three fixed Base64 sample values:
            // original data, certificate and signature.
            return new Dictionary<string, string>(){
                { "数据原文","MQ==" },
                { "数据公钥",
"MIIE0jCCBDugAwIBAgIIJCY8QMN5TaYwDQYJKoZIhvcNAQEFBQAwezELMAkGA1UEB"
+"hMCQ04xEjAQBgNVBAgTCUd1YW5nZG9uZzERMA8GA1UEBxMIU2hlbnpoZW4xJzAl"
+"BgNVBAoTHlNoZW5aaGVuIENlcnRpZmljYXRlIEF1dGhvcml0eTENMAsGA1UECxM"
+"Ec3pjYTENMAsGA1UEAxMEU1pDQTAeFw0xNTA0MDkwNjU1MDNaFw0xNjA0MDgwNjU"
+"1MDNaMIGHMQswCQYDVQQGEwJDTjESMBAGA1UECAwJ6LS15bee55yBMRIwEAYDVQQ"
+"HDAnotLXpmLPluIIxHzAdBgNVBAoMFua1i+aVsOeUqOaKleagh+WNleS9jUMxCzA"
+"JBgNVBAsTAlRSMREwDwYDVQQLEwg2MTAxMTItMjEPMA0GA1UEAwwG5byg5LqUMIG"
+"fMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDMlLpTJZQ1+s/yY+a5B99M5qtT+2E"
+"nlBCFnRcTbSkjiknuj0aVqRMueoyA+9hhKmgo5gG+X0c7VHMME+YHkh+AAZzTT6"
+"T/vYH/t1XahrMjVfUG8YWjjp/59h5wzVDu8doZbitsCAXRO8kGSv3Nxz+IgD9Ed"
+"K59kMV3vmelUvkzawIDAQABo4ICUDCCAkwwFgYIKlYLB4PM6gwECgwINjEwMTEyL"
+"TIwFAYIKlYLB4PM6gUECAwGR0FKSlpYMCYGCCpWCweDzOoEBBoMGE1qSXdNVEExT"
+"VRrMk9EQTNNak00TmpJeTAPBggqVgsHg8zqAwQDDAFSMA8GCCpWCweDzOoCBAMMA"
+"VAwCwYDVR0PBAQDAgbAMCAGA1UdDgEB/wQWBBQfnZAYtrxkha6i9q9moP7pywvqn"
+"DAiBgNVHSMBAf8EGDAWgBSlBTtINmJynpU8CEr2Qafw4Os+0jCB1QYDVR0gBIHNM"
+"IHKMDIGBFUdIAAwKjAoBggrBgEFBQcCARYcaHR0cDovLzE5Mi4xNjguOS4xNDkvY"
+"3BzLmh0bTBJBgpggRyCUwEBAQIBMDswOQYIKwYBBQUHAgEWLWh0dHA6Ly93d3cuc"
+"3pjYS5jb20uY24vZG93bmZpbGUvY3BzL3lnY3BzLnBkZjBJBgpggRyCUwEBAgIBM"
+"DswOQYIKwYBBQUHAgEWLWh0dHA6Ly93d3cuc3pjYS5jb20uY24vZG93bmZpbGUvY"
+"3BzL3lnY3BzLnBkZjCBpgYDVR0fBIGeMIGbMHGgb6BthmtsZGFwOi8vc3pjYS5keW5kbnM"
+"ub3JnL2NuPWNybDkzLE9VPUNSTCxDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxE"
+"aXN0cmlidXRpb25Qb2ludDAmoCSgIoYgaHR0cDovL3N6Y2EuZHluZG5zLm9yZy9jcmw5My5jcmwwDQYJKoZIhvcNAQEFBQADgY"
+"EAD2IO1nd/1UYc19VGOXnljjupBOm+Z5ejk//JFnxUH1ZaIP700k//J6NbNKdPCk5ReQfq3uNhsL4k/97eMB/91UeReYEz6HCe"
+"FPZ3E69XSC1Lwq6YWMfzeETc5uFAETqlc7oGoZoaP3AKuRaGgMjjzzQigDvbosEDvKpBtLn6KhQ="
}
                ,
                { "数据签名值",
"MIIGPAYJKoZIhvcNAQcCoIIGLTCCBikCAQ"
+"ExCzAJBgUrDgMCGgUAMAsGCSqGSIb3DQEHAaCCBNYwggTSMIIEO6ADAgECAggkJ"
+"jxAw3lNpjANBgkqhkiG9w0BAQUFADB7MQswCQYDVQQGEwJDTjESMBAGA1UECBMJ"
+"R3Vhbmdkb25nMREwDwYDVQQHEwhTaGVuemhlbjEnMCUGA1UEChMeU2hlblpoZW4"
+"gQ2VydGlmaWNhdGUgQXV0aG9yaXR5MQ0wCwYDVQQLEwRzemNhMQ0wCwYDVQQDEw"
+"RTWkNBMB4XDTE1MDQwOTA2NTUwM1oXDTE2MDQwODA2NTUwM1owgYcxCzAJBgNVBAY"
+"TAkNOMRIwEAYDVQQIDAnotLXlt57nnIExEjAQBgNVBAcMCei0temYs+W4gjEfMB0G"
+"A1UECgwW5rWL5pWw55So5oqV5qCH5Y2V5L2NQzELMAkGA1UECxMCVFIxETAPBgNVB"
+"AsTCDYxMDExMi0yMQ8wDQYDVQQDDAblvKDkupQwgZ8wDQYJKoZIhvcNAQEBBQAD"
+"gY0AMIGJAoGBAMyUulMllDX6z/Jj5rkH30zmq1P7YSeUEIWdFxNtKSOKSe6PRpWpE"
+"y56jID72GEqaCjmAb5fRztUcwwT5geSH4ABnNNPpP+9gf+3VdqGsyNV9QbxhaOOn"
+"/n2HnDNUO7x2hluK2wIBdE7yQZK/c3HP4iAP0R0rn2QxXe+Z6VS+TNrAgMBAAGjggJ"
+"QMIICTDAWBggqVgsHg8zqDAQKDAg2MTAxMTItMjAUBggqVgsHg8zqBQQIDAZHQUpKW"
+"lgwJgYIKlYLB4PM6gQEGgwYTWpJd01UQTFNVGsyT0RBM01qTTROakl5MA8GCCpWCwe"
+"DzOoDBAMMAVIwDwYIKlYLB4PM6gIEAwwBUDALBgNVHQ8EBAMCBsAwIAYDVR0OAQH/B"
+"BYEFB+dkBi2vGSFrqL2r2ag/unLC+qcMCIGA1UdIwEB/wQYMBaAFKUFO0g2YnKelTwI"
+"SvZBp/Dg6z7SMIHVBgNVHSAEgc0wgcowMgYEVR0gADAqMCgGCCsGAQUFBwIBFhxodHR"
+"wOi8vMTkyLjE2OC45LjE0OS9jcHMuaHRtMEkGCmCBHIJTAQEBAgEwOzA5BggrBgEFBQcC"
+"ARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmlsZS9jcHMveWdjcHMucGRmMEkGCmC"
+"BHIJTAQECAgEwOzA5BggrBgEFBQcCARYtaHR0cDovL3d3dy5zemNhLmNvbS5jbi9kb3duZmls"
+"ZS9jcHMveWdjcHMucGRmMIGmBgNVHR8EgZ4wgZswcaBvoG2Ga2xkYXA6Ly9zemNhLmR5bmRucy5"
+"vcmcvY249Y3JsOTMsT1U9Q1JMLEM9Q04/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29"
+"iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MCagJKAihiBodHRwOi8vc3pjYS5keW5kbnMub"
+"3JnL2NybDkzLmNybDANBgkqhkiG9w0BAQUFAAOBgQAPYg7Wd3/VRhzX1UY5eeWOO6kE6b5nl6OT/8"
+"kWfFQfVlog/vTST/8no1s0p08KTlF5B+re42GwviT/3t4wH/3VR5F5gTPocJ4U9ncTr1dILUvCrphYx"
+"/N4RNzm4UAROqVzugahmho/cAq5FoaAyOPPNCKAO9uiwQO8qkG0ufoqFDGCAS4wggEqAgEBMIGHMHs"
+"xCzAJBgNVBAYTAkNOMRIwEAYDVQQIEwlHdWFuZ2RvbmcxETAPBgNVBAcTCFNoZW56aGVuMScwJQYDVQQ"
+"KEx5TaGVuWmhlbiBDZXJ0aWZpY2F0ZSBBdXRob3JpdHkxDTALBgNVBAsTBHN6Y2ExDTALBgNVBAMTBF"
+"NaQ0ECCCQmPEDDeU2mMAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYAaZ3glEnc2BDtKejzw6QZKZ"
+"GHeNe7MePub/EUxXIINp/KUg/l5nHpzHNJLuGyB3VHgILkaQOBOQlnHZSKkfZbAkmUZWnFnfRe5q/HLWkVj"
+"RF/DAJU1VnriZ5U5bNEUuChnhxjgUaxBfhptBslcicvvXlp8De98LQm54Mi0Dt801A=="
}
            };
        }

        /// <summary>
        /// 读取硬件的唯一介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Always creates a fresh control, whatever SZCACtrl held. A certificate must be
            // exported after AxSelectCert before the device number is read; an empty certificate
            // or an empty number yields an empty string.
            try
            {
                Type objType;
                objType = Type.GetTypeFromCLSID(new System.Guid("31D9C2D1-3BEC-4B25-87D6-16F6C3D75DE6"));
                SZCACtrl = Activator.CreateInstance(objType);
                SZCACtrl.GetType().InvokeMember("AxSelectCert", BindingFlags.InvokeMethod, null, SZCACtrl, null);
                signCert = SZCACtrl.GetType().InvokeMember("AxExportUserCert", BindingFlags.InvokeMethod, null, SZCACtrl, new object[] { 1, "" }).ToString();
                if (string.IsNullOrEmpty(signCert))
                    return "";
                string unUsNum = SZCACtrl.GetType().InvokeMember("AxGetKeySeriesNumber", BindingFlags.InvokeMethod, null, SZCACtrl, null).ToString();
                if (string.IsNullOrEmpty(unUsNum))
                    return "";
                return unUsNum;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDMZCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "GDMZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                // The control is released on every path, but signCert keeps the value exported
                // above, so later accessors use this certificate until CertInit runs again.
                SZCACtrl = null;
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
