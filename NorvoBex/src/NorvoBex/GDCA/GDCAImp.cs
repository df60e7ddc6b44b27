/*
 * Wraps a late-bound COM certificate-device component, created from a fixed CLSID, behind the
 * CommonCA overrides for reading certificate fields, signing, verifying, enveloping and opening
 * data. Every device call goes through reflection (InvokeMember) on the shared GDCACom field, so
 * CAInit, GetDeviceNum or CheckUserPin must create that object before any other member can reach
 * the device. Login2 opens a device session without a PIN, while Login also asks for one through a
 * dialog; the operation methods call one of them and then read labels such as LAB_USERCERT_SIG or
 * LAB_USERCERT_ENC. Most failures are caught, written through ShowLog and turned into an empty
 * string or a 0 code. EpClientJS and EpClientObj emit the matching browser-side script and object
 * tag, which drive the same COM methods from the page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using System.Web;

namespace NorvoBex.GDCA
{
    /// <summary>
    /// Each device call is bound by name at run time, so a misspelled method name or a wrong
    /// argument count surfaces only as an exception when that call runs.
    /// </summary>
    class GDCAImp : CommonCA 
    {
        /// <summary>
        /// Holds the COM instance shared by every method; it is null until CAInit, GetDeviceNum or
        /// CheckUserPin creates it, and CAClose sets it back to null. A call made while it is null
        /// throws on GetType(), which the try blocks catch and log.
        /// </summary>
        private Object GDCACom = null;
        /// <summary>
        /// GetProgID returns this array itself, so two entries (the second empty) reach the caller
        /// as the same array instance.
        /// </summary>
        private string[] ProgIDS = new string[] { "Foxit.FoxitReaderSDKCtrl.3", "" };

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // A fixed type code for this CA implementation; callers compare it against CommonCA's
            // other implementations.
            return 4;
        }

        /// <summary>
        /// ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The same CLSID appears in GetDeviceNum, CheckUserPin and the classid of the tag
                // in EpClientObj, so the server and the page load the same component.
                Type oType = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                // This creates a new instance each time CAInit runs and replaces any earlier one
                // in GDCACom; no device session is opened here.
                GDCACom = Activator.CreateInstance(oType);
                return 1;
            }
            catch (Exception ex)
            {
                // Creation fails with an exception when the CLSID is not registered on the
                // machine; the failure is reduced to a 0 return code.
                ShowLog("GDCA驱动初始化异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// GDCA关闭
        /// </summary>
        public override void CAClose()
        {
            // Dropping the reference is all that happens here; no GDCA_Finalize is sent, and later
            // device calls throw until CAInit runs again.
            GDCACom = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Certificate initialisation only opens the device session, without a PIN;
                // CertType, szSignCert and szEncCert are not read.
                if (Login2())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("GDCA证书初始化异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 登录
        /// </summary>
        public bool Login()
        {
            // Returns true when GDCA_isLogin(2) gives 0, without touching the device; any other
            // value runs a full reset and login, ending with the user's PIN.
            if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GDCA_isLogin", BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 })) != 0)
            {
                // The device is finalised first so that GDCA_Initialize below starts from a closed
                // state.
                GDCACom.GetType().InvokeMember("GDCA_Finalize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                Object DeviceType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // A negative device type means no usable key was detected; the user is told to
                // check the key, and no PIN dialog is shown.
                if (Convert.ToInt32(DeviceType) < 0)
                {
                    ShowLog("请检查锁是否插好!");
                    return false;
                }

                // The detected type is passed back unchanged before initialisation; rt1 and rt2
                // are never read, so success is judged only by GetError afterwards.
                object rt1 = GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", BindingFlags.InvokeMethod, null, GDCACom, new object[] { DeviceType });
                object rt2 = GDCACom.GetType().InvokeMember("GDCA_Initialize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // A nonzero GetError closes the device again and returns false, so a failed
                // initialisation never reaches the PIN prompt.
                if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError", BindingFlags.InvokeMethod, null, GDCACom, new object[] { })) != 0)
                {
                    GDCACom.GetType().InvokeMember("GDCA_Finalize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    return false;
                }
                // This shows a modal form in the process running the code and blocks until it
                // closes, so this path needs an interactive desktop session.
                frmPassWord frm = new frmPassWord();
                frm.ShowDialog();
                // Whatever passText holds when the dialog closes, an empty value included, is sent
                // to GDCA_Login with slot 2.
                string PassWord = frm.passText;
                Object rt = GDCACom.GetType().InvokeMember("GDCA_Login", BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2, PassWord });
                // Only the string "0" counts as success; any other result (this C# side does not
                // tell retry counts apart) finalises the device and logs a wrong-password message.
                if (rt.ToString() == "0")
                {
                    return true;
                }
                else
                {
                    GDCACom.GetType().InvokeMember("GDCA_Finalize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    ShowLog("密码错误！");
                    return false;
                }
            }
            else
            {
                // Already-open sessions are reused as they are; no PIN is asked again.
                return true;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Reads the signing certificate from label LAB_USERCERT_SIG with type 7; no login
                // is done first, so this relies on an earlier session.
                Object SignCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom,
                    new Object[] { "LAB_USERCERT_SIG", 7 });
                Object cn = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", BindingFlags.InvokeMethod, null, GDCACom,
                    new Object[] { SignCert, 2, "1.2.86.21.1.1", 0 });
                // The result joins the value for OID 1.2.86.21.1.3 first and the value for
                // 1.2.86.21.1.1 after it; with "A" and "B" returned the serial is "AB".
                // GetDeviceNum builds the same string.
                return GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", BindingFlags.InvokeMethod, null, GDCACom,
                   new Object[] { SignCert, 2, "1.2.86.21.1.3", 0 }).ToString() + cn.ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GDCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                Object SignCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom,
                    new Object[] { "LAB_USERCERT_SIG", 7 });
                return GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", BindingFlags.InvokeMethod, null, GDCACom,
                    new Object[] { SignCert, 1, "2.5.4.10", 0 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GDCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The validity date is read from the encryption certificate label
                // (LAB_USERCERT_ENC, 8), even though the variable is named SignCert.
                Object SignCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom,
                    new Object[] { "LAB_USERCERT_ENC", 8 });
                // Certificate info item 6 is sliced to the 9 characters from index 14; a string
                // shorter than 23 characters throws ArgumentOutOfRangeException, which is caught
                // and yields "".
                string endTime = GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", BindingFlags.InvokeMethod, null, GDCACom,
                    new Object[] { SignCert, 6 }).ToString().Substring(14, 9);
                // The 9 characters are split 5-2-2 with dashes: a slice "ABCDEFGHI" becomes
                // "ABCDE-FG-HI". The page-side CertYouXiaoQi applies the same slicing.
                return endTime.Substring(0, 5) + "-" + endTime.Substring(5, 2) + "-" + endTime.Substring(7, 2);
            }
            catch (Exception ex)
            {
                ShowLog("GDCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns this fixed issuer string whatever WhichDN holds; nothing is read from
                // the device, so the catch cannot be reached.
                return "C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority";
            }
            catch (Exception ex)
            {
                ShowLog("GDCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns name="string"></returns>
        public override string GetCertConext()
        {
            try
            {
                // The bool from Login2 is not checked; the label read runs either way and throws
                // if the device cannot supply it.
                Login2();
                // Returns the signing certificate content as the COM object renders it with
                // ToString().
                return GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom, new Object[] { "LAB_USERCERT_SIG", 7 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GDCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Login may block on the PIN dialog; its result is not checked, so a failed login
                // surfaces only as an exception or a failing sign call below.
                Login();
                object SignCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom,
                    new Object[] { "LAB_USERCERT_SIG", 7 });
                // The plain text is Base64-encoded by the component before signing, so the
                // signature covers that encoded form. DataVerify decodes it again before
                // comparing.
                object orgData = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", BindingFlags.InvokeMethod, null, GDCACom,
                    new Object[] { strData });
                // Produces a PKCS#7 signature with the signing key (algorithm selector 4), the
                // signing certificate and the encoded data. On an exception the log also records
                // the original text.
                return GDCACom.GetType().InvokeMember("GDCA_Pkcs7Sign", BindingFlags.InvokeMethod, null, GDCACom, new Object[] { "LAB_USERCERT_SIG", 4, SignCert, orgData }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GDCA签名异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 签名验证
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // GDCA_Pkcs7Verify returns the signed content taken from StrDs using certificate
                // strCer; nDigest, strAddress, intPort and intSerVerify are not used.
                Object orgData = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Verify", BindingFlags.InvokeMethod, null, GDCACom,
                    new Object[] { strCer, StrDs });
                // The recovered content is Base64-decoded and compared to strOrgData with an
                // exact, case-sensitive ordinal match; only equality returns "1".
                if (GDCACom.GetType().InvokeMember("GDCA_Base64Decode", BindingFlags.InvokeMethod, null, GDCACom,
                    new Object[] { orgData }).ToString().Equals(strOrgData))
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
                // Exceptions, including a failed verify inside the component, are reported as "0"
                // in the same way as a content mismatch, with inputs logged.
                ShowLog("GDCA验签异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns name="string"></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // As in GetCertConext, the session result is ignored and the encryption
                // certificate from LAB_USERCERT_ENC (type 8) is returned.
                Login2();
                return GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom, new Object[] { "LAB_USERCERT_ENC", 8 }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GDCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 公钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string szEnvelope = "";
            // A file on disk at strCertPath chooses the software-certificate branch; File.Exists
            // returns false for null, empty or missing paths, so those fall back to the key's own
            // encryption certificate.
            if (File.Exists(strCertPath))//有软证书，用证书加密  
            {
                ShowLog("\tGDCA使用软证书加密");
                // Removing the PEM header and footer lines and then every CR and LF leaves a
                // single Base64 string, the form this method passes to GDCA_SealPkcs7Envelope.
                string certBase64 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certBase64 = certBase64.Replace("\r", "");
                certBase64 = certBase64.Replace("\n", "");
                try
                {
                    object orgData = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", BindingFlags.InvokeMethod, null, GDCACom, new Object[] { strData });
                    // Seals the Base64-encoded data in a PKCS#7 envelope for the file's
                    // certificate, using algorithm code 101.
                    szEnvelope = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", BindingFlags.InvokeMethod, null, GDCACom,
                        new Object[] { certBase64, 101, orgData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("GDCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else//没有，用key加密
            {
                ShowLog("\tGDCA使用CA锁加密");
                try
                {
                    // Without a file, the encryption certificate is read from the device with no
                    // login call, so an open session is assumed.
                    object encCer = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom, new Object[] { "LAB_USERCERT_ENC", 8 });
                    object orgData = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", BindingFlags.InvokeMethod, null, GDCACom, new Object[] { strData });
                    szEnvelope = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", BindingFlags.InvokeMethod, null, GDCACom,
                        new Object[] { encCer, 101, orgData }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("GDCA读Key加密异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            // Reached only after one branch succeeds; either catch returns "" directly.
            return szEnvelope;
        }

        /// <summary>
        /// 私钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Opening the envelope needs the private key, so the PIN-checking Login runs
                // first; its result is not checked.
                Login();
                // Decrypts with the key under LAB_USERCERT_ENC (selector 5) and returns the
                // component's output as a string.
                return GDCACom.GetType().InvokeMember("GDCA_OpenPkcs7Envelope", BindingFlags.InvokeMethod, null, GDCACom, new Object[] { "LAB_USERCERT_ENC", 5, strData }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("GDCA数据解密异常：" + ex.Message + Environment.NewLine + "GDCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端驱动
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Each AppendLine below adds one prototype method to EpCaObj; all of them drive the
            // element with id 'GDCACom', which EpClientObj emits. The page-side Login, unlike the
            // C# Login, reports retry counts when the result is positive and a locked key at -1.
            StringBuilder sb = new StringBuilder();
            // Used as the URL of the page-side PIN dialog; when there is no HTTP context it stays
            // empty and is embedded that way.
            string mStrXFilePath = "";
            if (HttpContext.Current != null)
            {
                // The application path loses any trailing slash before "/pages/pwd.htm" is added;
                // the current millisecond (0–999) changes the query string between calls.
                mStrXFilePath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + System.DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            //初始化
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return this.Login2(); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //设备登录
            sb.AppendLine("EpCaObj.prototype.Login =function() {"
                + "if ($$('GDCACom').GDCA_isLogin(2) != 0) {"
                + "$$('GDCACom').GDCA_Finalize();"
                + "var KeyType = $$('GDCACom').GDCA_GetDevicType();"
                + "if (KeyType < 0) {"
                + "alert('请检查锁是否插好!'); return false; "
                + "}"
                + "var ret = $$('GDCACom').GDCA_SetDeviceType(KeyType);"
                + "ret = $$('GDCACom').GDCA_Initialize();"
                + "if ($$('GDCACom').GetError() != 0) {"
                + "$$('GDCACom').GDCA_Finalize();"
                + "return false;"
                + "}"
                + "var pin = window.showModalDialog('" + mStrXFilePath + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');"
                + "var rtn = $$('GDCACom').GDCA_Login(2, pin);"
                + "if (rtn ==0) return true;"
                + "else if (rtn > 0) alert('密码错误，剩余重试次数' + rtn);"
                + "else if (rtn == -1) alert('介质已被锁定!');"
                + "$$('GDCACom').GDCA_Finalize();"
                + "return false;"
                + "}"
                + "return true;}");
            //设备登录
            sb.AppendLine("EpCaObj.prototype.Login2 = function ()"
                + "{ if($$('GDCACom').GDCA_isLogin(2)!=0){ $$('GDCACom').GDCA_Finalize(); var KeyType=$$('GDCACom').GDCA_GetDevicType(); if(KeyType<0){ ThrowEx('请检查锁是否插好!'); return false; }var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType); ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GetErrorInfo();$$('GDCACom').GDCA_Finalize();return false;} return true; } return true; }");
            //签名证书序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function ()"
                + " { try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //证书使用者、主体
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function ()"
                + " {try{ var rtn = $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //签名证书
            sb.AppendLine("EpCaObj.prototype.SignCert = function ()"
                + " {try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            //加密证书
            sb.AppendLine("EpCaObj.prototype.EncCert = function ()"
                + " {try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //设备唯一标识
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function ()"
                + " {try { var rtn = ''; $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //使用者密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function ()"
                + " {try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //签章信息
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = ''; $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn = endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //读取指定签章
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            //签名
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  try{this.Login(); $$('[PID]OrgData').value=OrgData; var rtn = $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData)); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //签名验证
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
            //加密
            sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try {return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            //解密使用登陆方法登陆
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { this.Login();return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
            //解密不使用登陆方法登陆
            sb.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) { this.Login(0); try{ return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);}catch(ex){ThrowEx('解密出现异常，请检查锁是否插好!');}}");
            //证书颁发者
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //动态密码
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ this.InitClientCert(); if(pwd=='') return 0; var rtn = $$('GDCACom').GDCA_Login(2, pwd);if(rtn ==0) return 1; $$('GDCACom').GDCA_Finalize();return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // The page-side methods use literal '[PID]' prefixes in element ids such as '[PID]SN'
            // and '[PID]DS', exactly as written here. DeviceNum, QianZhangInfo and
            // ReadQianZhangInfo return empty strings, and Bfjg returns the same fixed issuer text
            // as GetCertDN.
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The zero-size object tag gives the page the id 'GDCACom' that every script method
            // looks up, and loads the same CLSID as CAInit.
            sb.AppendLine("<object classid='clsid:2B1D668B-A0D5-492F-8430-04E663D095FB' height='0' width='0' id='GDCACom'></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            // No control package name is supplied for this implementation.
            return "";
        }

        /// <summary>
        /// 证书类型标识
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // A fixed certificate type code returned as a string.
            return "2";
        }

        public override StringBuilder EpClientJS4JS()
        {
           // Returns an empty builder, so no script is added for this hook.
           return new StringBuilder();
        }

        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Creates a new COM instance on each call, replacing the shared GDCACom, so this
                // method works even if CAInit was never called.
                Type oType = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                GDCACom = Activator.CreateInstance(oType);
                string strHardwareKeyNumber = "";
                // When Login2 fails, the empty strHardwareKeyNumber is returned; the "hardware
                // number" is built from the same two certificate fields and in the same order as
                // GetCertSN.
                if (Login2())
                {
                    Object SignCert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom,
                        new Object[] { "LAB_USERCERT_SIG", 7 });
                    Object cn = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", BindingFlags.InvokeMethod, null, GDCACom,
                        new Object[] { SignCert, 2, "1.2.86.21.1.1", 0 });
                    return GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", BindingFlags.InvokeMethod, null, GDCACom,
                       new Object[] { SignCert, 2, "1.2.86.21.1.3", 0 }).ToString() + cn.ToString();
                }
                // Reached only when Login2 returns false.
                return strHardwareKeyNumber;
            }
            catch (Exception ex)
            {
                // The log text names FSCA here, not GDCA.
                ShowLog("GDCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书用户密码校验
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Like GetDeviceNum, this method builds its own COM instance and overwrites
                // GDCACom before checking the PIN.
                Type oType = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                GDCACom = Activator.CreateInstance(oType);

                // Login2 is evaluated before the emptiness check, so the device is reset and
                // initialised even when strPwd is null or empty; such input then returns 0.
                if (Login2() && !string.IsNullOrEmpty(strPwd))
                {
                    // Slot 2 matches the slot used by Login and the page-side CheckPin; only a "0"
                    // result counts as a correct PIN.
                    Object rt = GDCACom.GetType().InvokeMember("GDCA_Login", BindingFlags.InvokeMethod, null, GDCACom, new Object[] { 2, strPwd });
                    if (rt.ToString() == "0")
                    {
                        return 1;
                    }
                    else
                    {
                        // A rejected PIN closes the device, so the next call goes through Login2's
                        // full reset again.
                        GDCACom.GetType().InvokeMember("GDCA_Finalize", BindingFlags.InvokeMethod, null, GDCACom, new Object[] { });
                        return 0;
                    }
                }
                // Returns 0 when Login2 fails or the PIN is empty. Callers tell a wrong PIN (0)
                // apart from an exception (2) by these codes.
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("GDCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "FSCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 登录2
        /// </summary>
        public bool Login2()
        {
            // Same opening sequence as Login without the PIN step; a 0 from GDCA_isLogin(2) is
            // taken as an open session and returned as true unchanged.
            if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GDCA_isLogin", BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 })) != 0)
            {
                // Finalising before re-detecting the device type lets GDCA_Initialize start from a
                // closed state.
                GDCACom.GetType().InvokeMember("GDCA_Finalize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                Object DeviceType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // A negative type means no key was found; this logs and returns false before any
                // initialisation.
                if (Convert.ToInt32(DeviceType) < 0)
                {
                    ShowLog("请检查锁是否插好!");
                    return false;
                }

                // The SetDeviceType and Initialize results are not inspected; GetError decides
                // success.
                object rt1 = GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", BindingFlags.InvokeMethod, null, GDCACom, new object[] { DeviceType });
                object rt2 = GDCACom.GetType().InvokeMember("GDCA_Initialize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError", BindingFlags.InvokeMethod, null, GDCACom, new object[] { })) != 0)
                {
                    // GetErrorInfo is called before finalising, but its value is discarded and not
                    // logged.
                    GDCACom.GetType().InvokeMember("GetErrorInfo", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    GDCACom.GetType().InvokeMember("GDCA_Finalize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    return false;
                }
                // True here means the device is initialised but no PIN has been given, which is
                // enough for the certificate reads in CertInit and GetDeviceNum.
                return true;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override Int32 GetCerType()
        {
            // A fixed certificate category code.
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns three fixed Base64 sample values keyed by Chinese labels for the original
            // data, the public certificate and the signature value; the values are returned
            // exactly as stored.
            return new Dictionary<string, string>(){
                    { "数据原文","MQ==" },
                    { "数据公钥","MIIEmDCCA4CgAwIBAgIQNbo8AuGKMKV/gEpsskT+IjANBgkqhkiG9w0BAQUFADB7MQswCQYDVQQGEwJDTjEkMCIGA1UEChMbTkVUQ0EgQ2VydGlmaWNhdGUgQXV0aG9yaXR5MR8wHQYDVQQLExZPcmdhbml6YXRpb24gQ2xhc3NBIENBMSUwIwYDVQQDExxORVRDQSBPcmdhbml6YXRpb24gQ2xhc3NBIENBMB4XDTE3MTIwMTA0MTM1N1oXDTIwMTIwMTA0MTM1N1owgc0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIEwlHdWFuZ2RvbmcxIzAhBgNVBAceGl5/Xd5eAlkpbLNTOlkpbaaN7wAzADMAM1P3MScwJQYDVQQKHh5ef13eUWxRcY1EbpBOpGYTTi1fw3z7ft+P0IQlkOgxHzAdBgNVBAseFmc6Z4RtS4vVU1VPTQAzThpSoYvBTmYxHzAdBgNVBAMeFmc6Z4RtS4vVU1VPTQAzThpSoYvBTmYxGjAYBgkqhkiG9w0BCQEWC3pzQGNuY2EubmV0MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDxj07lSUM4cjLNn/uINiftSV730xzvvUKwVr1kuyRBIi3aepFfz8y3eVvOlJVRvIHjlkyupmlYwOHl27b6hCqU1ddetGe/UGvQjYXwtjtLOz+bcpIwvs9u252GeC4591hxU7vnn7+s7Bfm+2Blyt7FAZxJ/oIDeu9ckM9PUOL37QIDAQABo4IBRzCCAUMwHwYDVR0jBBgwFoAULQlDgvlKV2qEJrB197Or1PncwW8wHQYDVR0OBBYEFA6f2SP5sC6BRZtTpE4kHWDtRH+BMFcGA1UdIARQME4wTAYKKwYBBAGBkkgBCjA+MDwGCCsGAQUFBwIBFjBodHRwOi8vd3d3LmNuY2EubmV0L2NzL2tub3dsZWRnZS93aGl0ZXBhcGVyL2Nwcy8wFgYDVR0RBA8wDYELenNAY25jYS5uZXQwDAYDVR0TAQH/BAIwADAOBgNVHQ8BAf8EBAMCBsAwQQYDVR0fBDowODA2oDSgMoYwaHR0cDovL2NsYXNzYWNhMS5jbmNhLm5ldC9jcmwvT3JnYW5pemF0aW9uQ0EuY3JsMC8GCysGAQQBgZJIAQwLBCAMHjEwMDA1NEAwMDA2SFoxTURnNE1qRTJNalF0TXc9PTANBgkqhkiG9w0BAQUFAAOCAQEAi+GSSfs7VlCbDTjDasWC7w37LB3h26CoiNw+X9/Lsdx1SNcbfjRCXzaC4S6LhXFKkI/WyIg0HXTVVn2asbk3Oj8Zg8hmd8S1XEczWiUDWrjKxwoc3an0dTUVGcLhXLAHb2qF4B2JYfNX3A7P/r4pSaDtM1jAFujPgpwIfII0y2B5F69iG1pWsxaTZLCJkCP9aXC1qjbeIhkWct0kXYoQGEudSk/WySnj6xw5a+abp4WdZ6E0gH6QRfxgwLgTqblMG0zrqeZ8lh7eG1Cn/jYDAbGNPVasV5LhqYn3+0lQP/F3uzHZ/g5PR/ab1Tw3KZSyKudGTb/QyTPlviT7xdp8QQ==" },
                    { "数据签名值","MIIGEgYJKoZIhvcNAQcCoIIGAzCCBf8CAQExCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIIEnDCCBJgwggOAoAMCAQICEDW6PALhijClf4BKbLJE/iIwDQYJKoZIhvcNAQEFBQAwezELMAkGA1UEBhMCQ04xJDAiBgNVBAoTG05FVENBIENlcnRpZmljYXRlIEF1dGhvcml0eTEfMB0GA1UECxMWT3JnYW5pemF0aW9uIENsYXNzQSBDQTElMCMGA1UEAxMcTkVUQ0EgT3JnYW5pemF0aW9uIENsYXNzQSBDQTAeFw0xNzEyMDEwNDEzNTdaFw0yMDEyMDEwNDEzNTdaMIHNMQswCQYDVQQGEwJDTjESMBAGA1UECBMJR3Vhbmdkb25nMSMwIQYDVQQHHhpef13eXgJZKWyzUzpZKW2mje8AMwAzADNT9zEnMCUGA1UECh4eXn9d3lFsUXGNRG6QTqRmE04tX8N8+37fj9CEJZDoMR8wHQYDVQQLHhZnOmeEbUuL1VNVT00AM04aUqGLwU5mMR8wHQYDVQQDHhZnOmeEbUuL1VNVT00AM04aUqGLwU5mMRowGAYJKoZIhvcNAQkBFgt6c0BjbmNhLm5ldDCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA8Y9O5UlDOHIyzZ/7iDYn7Ule99Mc771CsFa9ZLskQSIt2nqRX8/Mt3lbzpSVUbyB45ZMrqZpWMDh5du2+oQqlNXXXrRnv1Br0I2F8LY7Szs/m3KSML7PbtudhnguOfdYcVO755+/rOwX5vtgZcrexQGcSf6CA3rvXJDPT1Di9+0CAwEAAaOCAUcwggFDMB8GA1UdIwQYMBaAFC0JQ4L5SldqhCawdfezq9T53MFvMB0GA1UdDgQWBBQOn9kj+bAugUWbU6ROJB1g7UR/gTBXBgNVHSAEUDBOMEwGCisGAQQBgZJIAQowPjA8BggrBgEFBQcCARYwaHR0cDovL3d3dy5jbmNhLm5ldC9jcy9rbm93bGVkZ2Uvd2hpdGVwYXBlci9jcHMvMBYGA1UdEQQPMA2BC3pzQGNuY2EubmV0MAwGA1UdEwEB/wQCMAAwDgYDVR0PAQH/BAQDAgbAMEEGA1UdHwQ6MDgwNqA0oDKGMGh0dHA6Ly9jbGFzc2FjYTEuY25jYS5uZXQvY3JsL09yZ2FuaXphdGlvbkNBLmNybDAvBgsrBgEEAYGSSAEMCwQgDB4xMDAwNTRAMDAwNkhaMU1EZzRNakUyTWpRdE13PT0wDQYJKoZIhvcNAQEFBQADggEBAIvhkkn7O1ZQmw04w2rFgu8N+ywd4dugqIjcPl/fy7HcdUjXG340Ql82guEui4VxSpCP1siINB101VZ9mrG5Nzo/GYPIZnfEtVxHM1olA1q4yscKHN2p9HU1FRnC4VywB29qheAdiWHzV9wOz/6+KUmg7TNYwBboz4KcCHyCNMtgeRevYhtaVrMWk2SwiZAj/Wlwtao23iIZFnLdJF2KEBhLnUpP1skp4+scOWvmm6eFnWehNIB+kEX8YMC4E6m5TBtM66nmfJYe3htQp/42AwGxjT1WrFeS4amJ9/tJUD/xd7sx2f4OT0f2m9U8NymUsirnRk2/0Mkz5b4k+8XafEExggE2MIIBMgIBATCBjzB7MQswCQYDVQQGEwJDTjEkMCIGA1UEChMbTkVUQ0EgQ2VydGlmaWNhdGUgQXV0aG9yaXR5MR8wHQYDVQQLExZPcmdhbml6YXRpb24gQ2xhc3NBIENBMSUwIwYDVQQDExxORVRDQSBPcmdhbml6YXRpb24gQ2xhc3NBIENBAhA1ujwC4YowpX+ASmyyRP4iMAkGBSsOAwIaBQAwDQYJKoZIhvcNAQEBBQAEgYDDhrZyj7FJgReDXTM79gAtxjircRHrtizYyuTO+q96hKM175sxJH14qGLjqZEtL8ZaH1M22MQTiAvZG9ve/p1E7/cI5cdJs+i7fgZ6ABHukhebjrBzvB2xFJWVp+gEeaUvzi75fagHruz7Tmc13tjhPpA/EIT2k4ibmkEke3/4WQ==" }
                };
        }

        public override bool IsNeedCheckGetCertSN()
        {
            // Returning false tells callers that the certificate serial number from GetCertSN does
            // not need to be checked for this implementation.
            return false;
        }

    }
}
