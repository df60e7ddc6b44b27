/*
 * Adapts a hardware signing key, reached as a late-bound COM object, to the CommonCA contract.
 * Every device call goes through reflection InvokeMember on the GDCACom field. CAInit,
 * CheckUserPin and GetDeviceNum each create that object from one CLSID, and CAClose drops it; a
 * device call made while it is null throws, and methods with a catch log it and return an empty or
 * zero result. Login2 re-initializes the device when GDCA_isLogin reports nonzero, and Login does
 * the same and then asks for the PIN in a modal frmPassWord dialog. SignData and GetDecryptSK call
 * Login first, while the certificate getters call Login2 or neither. EpClientJS and EpClientObj
 * emit browser script and object tags that repeat the same call sequences against an element with
 * id GDCACom.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Security.Cryptography;
using System.Web;
using System.Text;

namespace NorvoBex.HYCA
{
    /// <summary>
    /// 实现广东CA接口
    /// </summary>
    class HYCAImp : CommonCA
    {

        /// <summary>
        /// 广东CA对象
        /// </summary>
        private object GDCACom;

        /// <summary>
        /// 要使用的控件类
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// 厂商id
        /// </summary>
        public override int CAType()
        {
            // A fixed vendor identifier, returned as is without regard to device state.
            return 128;
        }
        /// <summary>
        /// 要使用的控件类
        /// </summary>
        public override string[] GetProgID()
        {
            // Returns the field itself, an array of two empty strings. Arrays are reference types,
            // so a caller that writes into the result changes what later GetProgID calls on this
            // instance return.
            return ProgIDS;
        }

        /// <summary>
        /// 初始化接口和驱动
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // The COM class is resolved by CLSID alone; the CAType argument plays no part. The
                // same CLSID appears in CheckUserPin, GetDeviceNum and the first object tag from
                // EpClientObj.
                Type gdcaComType = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                // Replaces any instance already held in GDCACom. Every later InvokeMember call in
                // the class targets this object.
                GDCACom = Activator.CreateInstance(gdcaComType);
                return 1;
            }
            catch (Exception ex)
            {
                // A failure to resolve or create the COM class is logged with its stack trace and
                // reported as 0. If creation threw, GDCACom keeps its previous value.
                this.WriteLog(CABase.LogLevel.Error, "HYCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭接口和驱动
        /// </summary>
        public override void CAClose()
        {
            // Only drops the reference; no GDCA_Finalize is invoked. After this, any device call
            // throws until CAInit, CheckUserPin or GetDeviceNum creates a new instance.
            GDCACom = null;
        }

        /// <summary>
        /// 初始化证书控件
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Maps Login2's bool to 1 or 0 without a PIN prompt. An exception from Login2,
                // such as a null GDCACom before CAInit, is caught below and also gives 0.
                if (this.Login2() == true)
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 登录证书密码
        /// </summary>
        public bool Login()
        {
            // Argument 2 is the same value later passed to GDCA_Login. A zero result skips the
            // whole block and returns true with no dialog.
            int i = Convert.ToInt32(GDCACom.GetType().InvokeMember("GDCA_isLogin", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { (int)2 }));
            if (i != 0)
            {
                // A nonzero state is torn down before the device is probed and initialized again.
                // The sequence Finalize, GetDevicType, SetDeviceType, Initialize, GetError,
                // GDCA_Login is the same one the Login function in EpClientJS runs in the browser.
                GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });

                Object intDevType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // A negative device type is treated as a missing key: the user sees a prompt, and
                // false is returned before Initialize is attempted.
                if (Convert.ToInt32(intDevType) < 0)
                {
                    ShowLog("请检查锁是否插好!");
                    return false;
                }
                // The probed type is passed back as the same boxed object GDCA_GetDevicType
                // returned.
                GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { intDevType });
                GDCACom.GetType().InvokeMember("GDCA_Initialize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // Initialize's own return value is discarded. Success is judged only by GetError
                // returning 0, and on failure the device is finalized again before false is
                // returned.
                if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { })) != 0)
                {
                    GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    return false;
                }
                frmPassWord frm = new frmPassWord();
                // Blocks the calling thread until the dialog closes; the PIN is then taken from
                // its passText property.
                frm.ShowDialog();
                string pass = frm.passText;
                // Success is a result that prints as "0". Comparing through ToString gives the
                // same answer whether the COM call returns a number or a string. Any other result
                // finalizes the device and tells the user the password is wrong.
                if (GDCACom.GetType().InvokeMember("GDCA_Login", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2, pass }).ToString() != "0")
                {
                    GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    this.ShowLog("密码错误！");
                    return false;
                }
            }
            // Reached both when GDCA_isLogin returned 0 and after a successful PIN login.
            return true;
        }

        /// <summary>
        /// 初始化证书设备
        /// </summary>
        public bool Login2()
        {
            // Uses the same state check as Login, but this path never asks for a PIN: it only
            // re-detects and re-initializes the device.
            int i = Convert.ToInt32(GDCACom.GetType().InvokeMember("GDCA_isLogin", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { (int)2 }));
            if (i != 0)
            {
                GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });

                Object intDevType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                if (Convert.ToInt32(intDevType) < 0)
                {
                    this.ShowLog("请检查锁是否插好!");
                    return false;
                }
                GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { intDevType });
                GDCACom.GetType().InvokeMember("GDCA_Initialize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // As in Login, GetError decides success. On failure, GetErrorInfo and
                // GDCA_Finalize are called in that order and false is returned.
                if (Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { })) != 0)
                {
                    GDCACom.GetType().InvokeMember("GetErrorInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    return false;
                }
            }
            // Returns true either without touching the device, when GDCA_isLogin gave 0, or after
            // a successful re-initialization.
            return true;
        }

        /// <summary>
        /// 证书序列号
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Neither Login nor Login2 is called, so this read depends on the device state
                // left by an earlier call such as CertInit. The signing label is always paired
                // with selector 7, and the encryption label with 8, here and in EpClientJS.
                Object obj_buff = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", (int)7 });
                // Selector 3 yields the text returned as the serial number; GetCertValidDate uses
                // selector 6 with the same call.
                return GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { obj_buff, (int)3 }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                // An empty string is the failure result for this and the other string getters.
                return "";
            }

        }

        /// <summary>
        /// 证书单位
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                Object obj_buff = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", (int)7 });
                return GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { obj_buff, (int)1, "2.5.4.10", 0 }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                // Unlike the other getters, this reads the encryption certificate label; the
                // browser CertYouXiaoQi does the same.
                Object obj_buff = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", (int)8 });
                // Substring(14, 9) keeps characters 14 through 22, so the info string must be at
                // least 23 characters long. A shorter string throws ArgumentOutOfRangeException
                // and ends in the catch below.
                string datestr = GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { obj_buff, 6 }).ToString().Substring(14, 9);
                // The 9-character slice is split 5 + 2 + 2 with dashes, so "ABCDEFGHI" becomes
                // "ABCDE-FG-HI".
                return datestr.Substring(0, 5) + "-" + datestr.Substring(5, 2) + "-" + datestr.Substring(7, 2);
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书颁发者
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns one fixed issuer string for every WhichDN value without contacting the
                // device. The Bfjg function in EpClientJS returns the same text.
                return "C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority";
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                // Login2 may finalize and re-initialize the device, without a PIN prompt, before
                // the label is read.
                this.Login2();
                // The label value is returned as text. The browser SignCert function reads the
                // same label with the same selector.
                return GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", (int)7 }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 基本签名
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Login opens the modal PIN dialog whenever GDCA_isLogin reports nonzero, so this
                // method may block on user input.
                this.Login();
                // The signing certificate is read first because GDCA_Pkcs7Sign takes it as an
                // argument alongside the label name.
                Object obj_buff = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", (int)7 });
                // The COM object Base64-encodes the input before signing. DataVerify relies on
                // this: it Base64-decodes the verified content before comparing it with the
                // original.
                Object obj_B64_Data = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                // Selector 4 and the argument order (label, selector, certificate, encoded data)
                // match the browser SignData function.
                return GDCACom.GetType().InvokeMember("GDCA_Pkcs7Sign", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 4, obj_buff, obj_B64_Data }).ToString();
            }
            catch (Exception ex)
            {
                // The log entry includes the original text that was being signed.
                this.WriteLog(CABase.LogLevel.Error, "HYCA签名异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 客户端验签
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // GDCA_Pkcs7Verify receives the signer certificate and the signature value, and
                // its result is treated as Base64 content.
                Object obj_b64_buff = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Verify", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strCer, StrDs });
                // Passes only when the decoded content equals strOrgData exactly under ordinal
                // String.Equals. A signature over "abc" checked against "abc " returns "0".
                if (GDCACom.GetType().InvokeMember("GDCA_Base64Decode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { obj_b64_buff }).ToString().Equals(strOrgData))
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA验签异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // An exception also yields "0", the same as a content mismatch. The log keeps the
                // original text, the certificate and the signature value.
                return "0";
            }
        }

        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                this.Login2();
                // As in GetCertConext, Login2 runs first; here the encryption label with selector
                // 8 is returned.
                return GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", (int)8 }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string enctypto_str;
            // File.Exists returns false for a null, empty or missing path. All of these fall
            // through to encrypting with the certificate stored on the device.
            if (File.Exists(strCertPath))//加密证书存在
            {
                ShowLog("\tHYCA使用软证书加密");
                // The file is read as PEM text: the BEGIN and END markers are removed, then every
                // CR and LF, leaving one continuous Base64 body used as the recipient certificate.
                // This read sits outside the try, so an I/O error propagates to the caller instead
                // of producing an empty string.
                string certstr = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certstr = certstr.Replace("\r", "");
                certstr = certstr.Replace("\n", "");
                try
                {
                    Object obj_B64_Data = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                    // Both branches Base64-encode the input through the COM object and seal with
                    // selector 101. They differ only in where the recipient certificate comes
                    // from.
                    enctypto_str = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { certstr, 101, obj_B64_Data }).ToString();
                }
                catch (Exception ex)
                {
                    this.WriteLog(CABase.LogLevel.Error, "HYCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else // 加密证书不存在
            {
                ShowLog("\tHYCA使用CA锁加密");
                try
                {
                    // Neither Login nor Login2 runs first; the encryption certificate label is
                    // read directly.
                    Object obj_buff = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", (int)8 });
                    Object obj_B64_Data = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                    enctypto_str = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { obj_buff, 101, obj_B64_Data }).ToString();

                }
                catch (Exception ex)
                {
                    this.WriteLog(CABase.LogLevel.Error, "HYCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            // Reached only after one branch assigned a result; every failure path has already
            // returned an empty string.
            return enctypto_str;
        }

        /// <summary>
        /// 解密
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption uses the key on the device, so Login runs first and may show the PIN
                // dialog.
                this.Login();
                // The envelope is opened with the encryption label and selector 5, and its text is
                // returned as GDCA_OpenPkcs7Envelope produces it.
                return GDCACom.GetType().InvokeMember("GDCA_OpenPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC",5, strData }).ToString();
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA数据解密异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 服务端验签
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Always reports "0" without reading any argument.
            return "0";
        }

        /// <summary>
        /// js部分
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Builds one script line per function on EpCaObj.prototype. The functions call the
            // object that EpClientObj emits with id GDCACom, looked up through $$.
            StringBuilder clientJSON = new StringBuilder();
            string keypath = "";
            // keypath is built only inside an HTTP request. Outside one it stays empty, and the
            // script Login passes an empty URL to showModalDialog.
            if (HttpContext.Current != null)
            {
                // The URL is the application path with trailing slashes removed, then the PIN page
                // path. An ApplicationPath of "/" gives "/pages/pwd.htm?id=…", and "/app/" gives
                // "/app/pages/pwd.htm?id=…". The id is the current millisecond, 0 to 999.
                keypath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + @"/pages/pwd.htm?id=" + DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            // InitClientCert wraps Login(0) and turns any exception into a message asking for
            // Internet Explorer and an installed driver.
            clientJSON.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return this.Login(0); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Login follows the C# Login: it re-initializes when GDCA_isLogin(2) is nonzero or
            // when type is 1, then prompts through keypath and calls GDCA_Login(2, pin).
            clientJSON.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + keypath + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
            // The condition ends in 1==1, so this Login2 always finalizes, re-initializes and
            // prompts for a PIN through the given path, unlike the C# Login2, which never prompts.
            clientJSON.AppendLine("EpCaObj.prototype.Login2 = function (path) {if($$('GDCACom').GDCA_isLogin(2)!=0 || 1==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}var pin=window.showModalDialog(path, null, 'dialogWidth:300px;dialogHeight:70px;help:no;unadorned:no;resizable:no;status:no');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
            // This getter and those below, apart from DeviceNum and QianZhangInfo, call Login(0)
            // first. Each stores its result in a page element whose id begins with the literal
            // [PID] text, then returns it.
            clientJSON.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            clientJSON.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            clientJSON.AppendLine("EpCaObj.prototype.SignCert = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            clientJSON.AppendLine("EpCaObj.prototype.EncCert = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Reads the user data file with the same arguments as GetDeviceNum and Base64-decodes
            // it, but with no login step.
            clientJSON.AppendLine("EpCaObj.prototype.DeviceNum = function () {try {var readResult = new Array; readResult[0] = '';readResult[0] = $$('GDCACom').GDCA_ReadUsrDataFile(0xFFEA,1,0,1024);var rtn = $$('GDCACom').GDCA_Base64Decode(readResult[0]); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always stores and returns an empty string.
            clientJSON.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {this.Login(0); try{ var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // QianZhangInfo and ReadQianZhangInfo use the second object, CFAx, rather than
            // GDCACom.
            clientJSON.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('CFAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // JavaScript substring(14, 23) takes an end index, so it selects the same 9 characters
            // as Substring(14, 9) in GetCertValidDate. The 5, 2 and remaining-2 split gives the
            // same dashed form.
            clientJSON.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { this.Login(0); try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn = endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            clientJSON.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original text in [PID]OrgData and the signature in [PID]DS, using the
            // same call order as the C# SignData.
            clientJSON.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  this.Login(0); try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData)); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns a boolean from a loose == comparison rather than the "1" or "0" strings of
            // the C# DataVerify.
            clientJSON.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
            // Always seals to the certificate on the device; the PEM-file option exists only in
            // GetEncryptSK.
            clientJSON.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try {return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Decrypt goes through InitClientCert and alerts on an empty result, returning
            // undefined in that case. Decrypt2 calls Login(0) directly and returns whatever the
            // envelope call gives.
            clientJSON.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { this.InitClientCert();var rtn =  $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);if(rtn == '') alert('解密失败！！'); else  return rtn; } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
            clientJSON.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) { this.Login(0); try{ return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);}catch(ex){ThrowEx('解密出现异常，请检查锁是否插好!');}}");
            // Returns the same fixed issuer text as GetCertDN.
            clientJSON.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Returns 1 for any argument.
            clientJSON.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // A new builder is made on each call, so a caller can append to it without affecting
            // other calls.
            return clientJSON;
        }
        /// <summary>
        /// 要调用控件的对象
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder clientobj = new StringBuilder();
            // Both objects are zero-sized. Their ids, GDCACom and CFAx, are the names the
            // EpClientJS functions look up, and the first classid is the CLSID used in CAInit.
            clientobj.AppendLine("<object classid='clsid:2B1D668B-A0D5-492F-8430-04E663D095FB' height='0' width='0' id='GDCACom'></object>");
            clientobj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return clientobj;
        }
        /// <summary>
        /// 客户端组件名称
        /// </summary>
        public override string EpClientAxdName()
        {
            // No client component name is supplied; the result is an empty string.
            return "";
        }
        /// <summary>
        /// 证书类型
        /// </summary>
        public override string ZhengShuType()
        {
            // A fixed certificate type code returned as text, separate from the integer GetCerType
            // returns.
            return "2";
        }
        /// <summary>
        /// 要调用的驱动名称
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns a new empty builder, so no extra script is produced.
            return new StringBuilder();
        }
        /// <summary>
        /// PIN检测
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // A fresh COM instance is created on every PIN check, replacing whatever GDCACom
                // held. The method therefore works without a prior CAInit.
                Type gdcaComType = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                GDCACom = Activator.CreateInstance(gdcaComType);
                // Short-circuit order runs Login2 before the empty-PIN test. The device is
                // re-initialized even for an empty strPwd, which then yields 0.
                if (Login2() && !string.IsNullOrEmpty(strPwd))
                {
                    // A result other than "0" finalizes the device and returns 0. A "0" returns 1
                    // without finalizing.
                    if (GDCACom.GetType().InvokeMember("GDCA_Login", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2, strPwd }).ToString() != "0")
                    {
                        GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                        return 0;
                    }
                    else return 1;
                }
                else return 0;
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                // 2 marks an exception, such as a COM class that cannot be created, as distinct
                // from a rejected PIN (0) or an accepted one (1).
                return 2;
            }
        }
        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                // Like CheckUserPin, this recreates GDCACom and then requires Login2 to succeed
                // before reading.
                Type gdcaComType = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                GDCACom = Activator.CreateInstance(gdcaComType);
                if (this.Login2())
                {
                    // The arguments 0xFFEA, 1, 0 and 1024 match the browser DeviceNum function.
                    // The value read is Base64-decoded before it is returned as text.
                    var g = GDCACom.GetType().InvokeMember("GDCA_ReadUsrDataFile", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 0xFFEA, 1, 0, 1024 });
                    return GDCACom.GetType().InvokeMember("GDCA_Base64Decode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { g }).ToString();
                }
                else return "";
            }
            catch (Exception ex)
            {
                this.WriteLog(CABase.LogLevel.Error, "HYCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "HYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        /// <summary>
        /// 检测证书可用性
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                // Reports the certificate as usable without querying the device or the
                // certificate.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }
        /// <summary>
        /// 获取当前签名证书类型
        /// </summary>
        public override int GetCerType()
        {
            // A fixed value; the certificate on the device is not inspected.
            return 1;
        }

        /// <summary>
        /// 获取签名结果的重要数据
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so callers may modify it. Its three entries
            // are fixed Base64 constants and do not reflect the device or any earlier SignData
            // call.
            Dictionary<string, string> retds = new Dictionary<string, string>();
            // The keys are Chinese labels for the original data, the public key certificate and
            // the signature value.
            retds["数据原文"] = "MQ==";
            retds["数据公钥"] = "MIIDpjCCAw+gAwIBAgIPBwACIBcJBREAAAABh2cFMA0GCSqGSIb3DQEBBQUAMIIBJDENMAsGA1UEBh4EAEMATjEbMBkGA1UECB4SAEcAdQBhAG4AZwBkAG8AbgBnMRswGQYDVQQHHhIARwB1AGEAbgBnAHoAaABvAHUxPTA7BgNVBAoeNABHAEQAQwBBACAAQwBlAHIAdABpAGYAaQBjAGEAdABlACAAQQB1AHQAaABvAHIAaQB0AHkxRzBFBgNVBAsePgBHAHUAYQBuAGcAZABvAG4AZwAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MVEwTwYDVQQDHkgARwBEAEMAQQAgAEcAdQBhAG4AZwBkAG8AbgBnACAAQwBlAHIAdABpAGYAaQBjAGEAdABlACAAQQB1AHQAaABvAHIAaQB0AHkwHhcNMTcwOTA0MTYwMDAwWhcNMTgwOTA0MTYwMDAwWjByMQ0wCwYDVQQGHgQAQwBOMQ8wDQYDVQQIHgZef04cdwExDzANBgNVBAceBlNXbXdTOjETMBEGA1UECh4KZzpnhG1Li9UAMjENMAsGA1UECx4EZ05W2zEbMBkGA1UEAx4SZzpnhG1Li9UAMgAobUuL1QApMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCtY/qsQBCdsIc7ZQmI7KfYTFc/yryfb9bNM6GxSnx1b+OPSm3hdS9VDAWzbAdCr78wP1qhTS0fV0luAaaHXeud9qEy89oFTwNviOZ+3xhnq5eL5y7JW8c5+P+nImeugqihFAw0yh9OXd3snTvmuAljRoUMd2dDbzEZhun+3aOSUQIDAQABo4GJMIGGMB8GA1UdIwQYMBaAFHdDCRD3FYs6sBHSTHsHlATwFFRGMB0GA1UdDgQWBBSQR33nKnNFkLGDtcmEzSX53aN6yzALBgNVHQ8EBAMCBsAwGAYFKlYLBwMEDxMNMTIzNDU2Nzg5MDAwMjAdBgUqVhUBAwQUDBIwMDcwMjIwMTcwOTA1OTAyNzUwDQYJKoZIhvcNAQEFBQADgYEAiNmCCacrFc54swoTmN+m3iibIx5o8iw14uSl9PNATfRe7h9qif4xJTYCINTIz1E6/DegtiFQF+HMID/9Ura9nbBMnKevgMcRCIXwQvzKB38NhuILTvRbBPHYZ77WI02ndCkB69/ryFtIc/OcmHXLufGgFyAlGLGu6saS3eh9y4U=";
            retds["数据签名值"] = "MIIFywYJKoZIhvcNAQcCoIIFvDCCBbgCAQExCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIIDqjCCA6YwggMPoAMCAQICDwcAAiAXCQURAAAAAYdnBTANBgkqhkiG9w0BAQUFADCCASQxDTALBgNVBAYeBABDAE4xGzAZBgNVBAgeEgBHAHUAYQBuAGcAZABvAG4AZzEbMBkGA1UEBx4SAEcAdQBhAG4AZwB6AGgAbwB1MT0wOwYDVQQKHjQARwBEAEMAQQAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MUcwRQYDVQQLHj4ARwB1AGEAbgBnAGQAbwBuAGcAIABDAGUAcgB0AGkAZgBpAGMAYQB0AGUAIABBAHUAdABoAG8AcgBpAHQAeTFRME8GA1UEAx5IAEcARABDAEEAIABHAHUAYQBuAGcAZABvAG4AZwAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MB4XDTE3MDkwNDE2MDAwMFoXDTE4MDkwNDE2MDAwMFowcjENMAsGA1UEBh4EAEMATjEPMA0GA1UECB4GXn9OHHcBMQ8wDQYDVQQHHgZTV213UzoxEzARBgNVBAoeCmc6Z4RtS4vVADIxDTALBgNVBAseBGdOVtsxGzAZBgNVBAMeEmc6Z4RtS4vVADIAKG1Li9UAKTCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEArWP6rEAQnbCHO2UJiOyn2ExXP8q8n2/WzTOhsUp8dW/jj0pt4XUvVQwFs2wHQq+/MD9aoU0tH1dJbgGmh13rnfahMvPaBU8Db4jmft8YZ6uXi+cuyVvHOfj/pyJnroKooRQMNMofTl3d7J075rgJY0aFDHdnQ28xGYbp/t2jklECAwEAAaOBiTCBhjAfBgNVHSMEGDAWgBR3QwkQ9xWLOrAR0kx7B5QE8BRURjAdBgNVHQ4EFgQUkEd95ypzRZCxg7XJhM0l+d2jesswCwYDVR0PBAQDAgbAMBgGBSpWCwcDBA8TDTEyMzQ1Njc4OTAwMDIwHQYFKlYVAQMEFAwSMDA3MDIyMDE3MDkwNTkwMjc1MA0GCSqGSIb3DQEBBQUAA4GBAIjZggmnKxXOeLMKE5jfpt4omyMeaPIsNeLkpfTzQE30Xu4faon+MSU2AiDUyM9ROvw3oLYhUBfhzCA//VK2vZ2wTJynr4DHEQiF8EL8ygd/DYbiC070WwTx2Ge+1iNNp3QpAevf68hbSHPznJh1y7nxoBcgJRixrurGkt3ofcuFMYIB4TCCAd0CAQEwggE5MIIBJDENMAsGA1UEBh4EAEMATjEbMBkGA1UECB4SAEcAdQBhAG4AZwBkAG8AbgBnMRswGQYDVQQHHhIARwB1AGEAbgBnAHoAaABvAHUxPTA7BgNVBAoeNABHAEQAQwBBACAAQwBlAHIAdABpAGYAaQBjAGEAdABlACAAQQB1AHQAaABvAHIAaQB0AHkxRzBFBgNVBAsePgBHAHUAYQBuAGcAZABvAG4AZwAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MVEwTwYDVQQDHkgARwBEAEMAQQAgAEcAdQBhAG4AZwBkAG8AbgBnACAAQwBlAHIAdABpAGYAaQBjAGEAdABlACAAQQB1AHQAaABvAHIAaQB0AHkCDwcAAiAXCQURAAAAAYdnBTAJBgUrDgMCGgUAMA0GCSqGSIb3DQEBAQUABIGAPAlfN4vfasFhyKLrCVIJJBKBbYZ0OJR9ZntfDvWfE6oUVd8oBantMG6ZWtIhBnxsxAAiCZOqCqv7C7Ec4ZzsHTw8XRAROmKwIOUg1Rc07ONylbYGMuz+vUoCFnUyNYBlFOKpzJf89hwal16AdmAVRHQ0gaYm/QgM5Um3gaIBmVw=";
            return retds;
        }

    }
}
