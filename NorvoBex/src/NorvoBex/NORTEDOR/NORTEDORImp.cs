/*
 * Puts a COM signing component behind the CommonCA driver interface, calling it only through
 * late-bound reflection. CAInit creates the component and keeps it in the GDCACom field; every
 * server-side operation after that goes through that one instance. Most certificate, signing and
 * verification methods call Login(0) first. Login re-initialises the device and asks for a PIN
 * through frmPassWord only when the component reports no active login. DataVerifyOnServer instead
 * sends the signature to an AGWService web service configured from appSettings. EpClientObj and
 * EpClientJS emit browser object tags and script that repeat the same component calls on the
 * client.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Collections.Generic;
using System.Configuration;
using NorvoBex.AGWServiceMELRILIX;


namespace NorvoBex.NORTEDOR
{
    /// <summary>
    /// 广东CA驱动接口实现类
    /// </summary>
    internal class NORTEDORImp : CommonCA
    {
        /// <summary>
        /// 广东CA调用寄存器操作对象
        /// </summary>
        private Object GDCACom;

        /// <summary>
        /// 获取驱动类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 94;
        }

        /// <summary>
        /// 获取驱动运行时ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }


        /// <summary>
        /// GetProgID returns this array instance itself, not a copy, so a caller that writes into
        /// the returned array changes what later calls return.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        ///  驱动初始化
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The CLSID here is the same one EpClientObj emits for the browser object with id
                // GDCACom, so server and client talk to the same component class.
                Type gdcaComType = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                // The created instance is stored in GDCACom, which every other server-side method
                // dereferences. Until this succeeds, or after CAClose, those calls throw, and most
                // of them catch the exception and return an empty string or "0".
                this.GDCACom = Activator.CreateInstance(gdcaComType);
                return 1;
            }
            catch (Exception ex)
            {
                // Creation fails with an exception when the class cannot be instantiated on this
                // machine; the message and stack are logged and the failure is reported as 0
                // instead of 1.
                WriteLog(CABase.LogLevel.Error, "YFCA驱动初始化异常：" + ex.Message + Environment.NewLine
                    + "YFCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 释放CA操作对象
        /// </summary>
        public override void CAClose()
        {
            // Clearing the reference lets the COM object be released. Any later method call will
            // hit a null GDCACom until CAInit runs again.
            this.GDCACom = null;
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">证书颁发类型</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Certificate initialisation succeeds exactly when Login(0) succeeds. That means
                // it opens a session and prompts for a PIN if none is open; any exception inside
                // Login, for example a null GDCACom, is logged and gives 0.
                if (Login(0))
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
                WriteLog(CABase.LogLevel.Error, "YFCA证书初始化异常：" + ex.Message + Environment.NewLine
                   + "YFCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 密钥登录
        /// </summary>
        /// <returns></returns>
        public bool Login(int type)
        {
            // GDCA_isLogin(2) returning non-zero means no login is active, so the full re-login
            // sequence runs. Passing type 1 forces the sequence even with an active login. With an
            // active login and any other type, the method skips straight to returning true without
            // touching the device.
            if (Convert.ToInt32(this.GDCACom.GetType().InvokeMember("GDCA_isLogin", BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 })) != 0
                 || type == 1)
            {
                // The session is finalised before the device type is re-detected, so each re-login
                // starts from a closed state rather than stacking on an earlier one.
                this.GDCACom.GetType().InvokeMember("GDCA_Finalize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                object KeyType = this.GDCACom.GetType().InvokeMember("GDCA_GetDevicType", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });

                // A negative device type is treated as no usable key: the user is asked to check
                // the key is inserted and the method returns false without initialising anything.
                if (Convert.ToInt32(KeyType) < 0)
                {
                    ShowLog("请检查锁是否插好!");
                    return false;
                }

                // The detected type must be set before GDCA_Initialize, because initialisation
                // works on whatever device type the component currently holds.
                this.GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", BindingFlags.InvokeMethod, null, GDCACom, new object[] { KeyType });
                this.GDCACom.GetType().InvokeMember("GDCA_Initialize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });

                // A non-zero GetError after initialisation finalises the half-open session and
                // returns false, with no message shown to the user in this branch.
                if (Convert.ToInt32(this.GDCACom.GetType().InvokeMember("GetError", BindingFlags.InvokeMethod, null, GDCACom, new object[] { })) != 0)
                {
                    this.GDCACom.GetType().InvokeMember("GDCA_Finalize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    return false;
                }


                // The dialog is modal, so execution waits here until the form closes; the PIN is
                // then read from the form's passText field.
                frmPassWord frm = new frmPassWord();
                frm.ShowDialog();
                //获取输入的密码
                string pin = frm.passText;

                // The result of GDCA_Login is compared as a string, so only a value whose
                // ToString() is exactly "0" counts as success.
                if (this.GDCACom.GetType().InvokeMember("GDCA_Login", BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2, pin }).ToString() == "0")
                {
                    return true;
                }
                else
                {
                    // A wrong PIN finalises the session before returning false. The next Login(0)
                    // call therefore sees no login and prompts again.
                    this.GDCACom.GetType().InvokeMember("GDCA_Finalize", BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    ShowLog("密码错误！");
                    return false;
                }
            }

            // Reached only when a login was already active and type was not 1; no device calls or
            // prompts happen on this path.
            return true;
        }

        /// <summary>
        /// 获取CA证书唯一标识
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Login(0) opens a session first, prompting for a PIN only if needed. The signing
                // certificate is then read from label LAB_USERCERT_SIG with the numeric argument
                // 7, the same pair used wherever the signing certificate is needed.
                Login(0);
                Object Certificate = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
                // Both identifier values come from GDCA_GetInfoByOID with mode 2 on the same
                // signing certificate; SBH1 holds the value for the OID ending in .1.
                Object SBH1 = GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", BindingFlags.InvokeMethod, null, GDCACom, new object[] { Certificate, 2, "1.2.86.21.1.1", 0 });

                // The result is the .3 value followed by the .1 value. For example, values "AB"
                // and "12" give "AB12". The emitted DeviceNum script joins the same two values in
                // the opposite order, .1 then .3.
                return (GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", BindingFlags.InvokeMethod, null, GDCACom, new object[] { Certificate, 2, "1.2.86.21.1.3", 0 }).ToString()) + SBH1.ToString();

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YFCA证书获取序列号异常：" + ex.Message + Environment.NewLine
                    + "YFCA错误堆栈为：" + ex.StackTrace);
                // On any exception, including a missing key or a null GDCACom, the message is
                // logged and an empty string is returned instead of an identifier.
                return "";
            }
        }

        /// <summary>
        /// 证书持有者的组织机构
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                Login(0);
                Object Certificate = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
                return GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", BindingFlags.InvokeMethod, null, GDCACom, new object[] { Certificate, 1, "2.5.4.10", 0 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YFCA证书获取单位名称异常：" + ex.Message + Environment.NewLine
                    + "YFCA错误堆栈为：" + ex.StackTrace);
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
                // After Login(0), the encryption certificate (LAB_USERCERT_ENC, 8) is read and
                // info item 6 is fetched. Characters 14 to 22 are cut out and split 5/2/2 with
                // dashes, so a slice "abcdefghi" becomes "abcde-fg-hi". An info string shorter
                // than 23 characters makes Substring throw, which is caught below and returns an
                // empty string.
                Login(0);
                //取证书内容
                Object certificate = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
                //获取证书有效时间
                string validTime = GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", BindingFlags.InvokeMethod, null, GDCACom, new object[] { certificate, 6 }).ToString().Substring(14, 9);
                //显示有效期时间
                return validTime.Substring(0, 5) + "-" + validTime.Substring(5, 2) + "-" + validTime.Substring(7, 2);

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YFCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine
                   + "YFCA错误堆栈为：" + ex.StackTrace);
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
                // The issuer text is a fixed literal and is returned whatever WhichDN holds. The
                // same literal is emitted as the client-side Bfjg function, so both sides report
                // identical text.
                return "C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority";

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YFCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine
                    + "YFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                Login(0);
                // Returns the signing certificate content exactly as GDCA_ReadLabel gives it,
                // converted with ToString(). This is the same value SignData passes as the
                // certificate to GDCA_Pkcs7Sign.
                return GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YFCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine
                    + "YFCA错误堆栈为：" + ex.StackTrace);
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
                // Login(0) runs before reading the signing certificate, so an unlogged key causes
                // a PIN prompt in the middle of the signing call.
                Login(0);
                Object sdata = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });//签名证书
                // The data is base64-encoded before signing. DataVerify relies on this: it
                // base64-decodes the verified content before comparing it with the original text.
                Object tmp1 = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                //调用签名函数       
                return GDCACom.GetType().InvokeMember("GDCA_Pkcs7Sign", BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 4, sdata, tmp1 }).ToString();

            }
            catch (Exception ex)
            {
                // The log entry includes the full original text, so log size grows with the data
                // being signed.
                WriteLog(CABase.LogLevel.Error, "YFCA签名异常：" + ex.Message + Environment.NewLine
                        + "YFCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 验证签名结果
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
                // The verification call on the next line takes the certificate and signature from
                // the caller, yet Login(0) still runs first and can prompt for a PIN.
                Login(0);

                //调用验签函数
                Object retOrg = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Verify", BindingFlags.InvokeMethod, null, GDCACom, new object[] { strCer, StrDs });

                // GDCA_Pkcs7Verify returns the signed content, which is decoded and compared with
                // strOrgData using exact, case-sensitive equality. "1" means it matched, and "0"
                // covers both a mismatch and any exception.
                if (GDCACom.GetType().InvokeMember("GDCA_Base64Decode", BindingFlags.InvokeMethod, null, GDCACom, new object[] { retOrg }).ToString().Equals(strOrgData))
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
                // The log records the original data, the signing certificate and the signature
                // value together, so one entry is enough to repeat the failing verification.
                WriteLog(CABase.LogLevel.Error, "YFCA验签异常：" + ex.Message + Environment.NewLine
                    + "YFCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData
                    + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // The three settings come from the application configuration. A missing key yields
                // null, which is passed on to the service URL or request fields unchanged.
                String CAVerifyURL = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
                String CAVerifyAppID = System.Configuration.ConfigurationManager.AppSettings["CAVerifyAppID"];
                String CAVerifyOperID = System.Configuration.ConfigurationManager.AppSettings["CAVerifyOperID"];

                AGWService agws = new AGWService();
                // Pointing Url at the configured address makes the proxy call that endpoint
                // instead of whatever address the proxy class was built with.
                agws.Url = CAVerifyURL;

                P7VerifyReq req = new P7VerifyReq();
                req.appID = CAVerifyAppID;  //申请的应用ID
                req.operID = CAVerifyOperID;//申请的操作员ID

                req.sigCert = Cer;   //待验签的签名证书   
                // Only the certificate and signature are sent; the original text stays local and
                // is checked against what the service returns.
                req.signedData = Ds;//待验签的签名值   

                P7VerifyResp resp = new P7VerifyResp();
                resp = agws.WS_P7Verify(req);
                // Success needs both a service result of 0 and returned orgData equal to OrgDate.
                // This method returns "0" for a valid signature and "1" otherwise, which is the
                // reverse of DataVerify's "1"/"0" convention.
                if (resp.result == 0 && resp.orgData == OrgDate)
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
                WriteLog(CABase.LogLevel.Error, "YFCA服务器验签异常：" + ex.Message + Environment.NewLine
                   + "YFCA错误堆栈为：" + ex.StackTrace);
                // A network failure, a missing setting or a service exception all end here and are
                // reported as "1", the same code as a failed verification.
                return "1";

            }

        }


        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                Login(0);
                // Reads the encryption certificate from label LAB_USERCERT_ENC with argument 8,
                // the same pair used by GetCertValidDate and by the encrypt branch of
                // GetEncryptSK.
                return GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YFCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine
                    + "YFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书公钥加密数据
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // tmp1 stays empty unless one of the two envelope calls below succeeds; each failure
            // path returns an empty string directly.
            string tmp1 = "";

            // An existing file at strCertPath selects the certificate-file branch. A null or
            // missing path falls to the branch that reads the encryption certificate from the key.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tYFCA使用软证书加密");

                string Cer = File.ReadAllText(strCertPath);

                // The PEM header, footer and line breaks are stripped to leave only the base64
                // body. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
                // CERTIFICATE-----" becomes "MIIB". Any other whitespace, such as spaces, is kept.
                Cer = Cer.Replace("-----BEGIN CERTIFICATE-----", "");//去掉开头
                Cer = Cer.Replace("-----END CERTIFICATE-----", "");//去掉结尾
                Cer = Cer.Replace("\r", "");//去掉换行符回车
                Cer = Cer.Replace("\n", "");//去掉换行符


                try
                {
                    Object data = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                    // The data is base64-encoded first, then sealed into a PKCS#7 envelope for the
                    // stripped certificate using mode 101, the same mode as the key branch.
                    tmp1 = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", BindingFlags.InvokeMethod, null, GDCACom, new object[] { Cer, 101, data }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "YFCA证书公钥加密异常：" + ex.Message + Environment.NewLine
                        + "YFCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("\tYFCA使用CA锁加密");

                try
                {
                    // This branch does not call Login before reading the label, so it depends on
                    // whatever session the component already holds.
                    Object certificate = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
                    Object data = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                    tmp1 = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", BindingFlags.InvokeMethod, null, GDCACom, new object[] { certificate, 101, data }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "YFCA读Key加密异常：" + ex.Message + Environment.NewLine
                        + "YFCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

            // Both branches produce an envelope string in the same way; only the certificate
            // source differs.
            return tmp1;
        }

        /// <summary>
        /// 证书私钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Opens the envelope with the key's encryption label and mode 5. No Login call is
                // made here, so an open session from an earlier call is a precondition for
                // decryption.
                return GDCACom.GetType().InvokeMember("GDCA_OpenPkcs7Envelope", BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 5, strData }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "YFCA数据解密异常：" + ex.Message + Environment.NewLine
                    + "YFCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端JS实现
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // tmp becomes the URL of the password page opened by the emitted Login script. It
            // stays empty when there is no current HTTP context, in which case the script opens
            // the dialog with an empty URL.
            string tmp = "";
            if (HttpContext.Current != null)
            {
                // The trailing '/' is trimmed so a root application gives "/pages/pwd.htm" and an
                // application at "/app" gives "/app/pages/pwd.htm". The millisecond value makes
                // the query string differ between page renders.
                tmp = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm" + "?id=" +
                    DateTime.Now.Millisecond + "&Title=输入口令&Info=请输入设备的用户口令:";
            }


            // Both branches define the same set of EpCaObj prototype functions. The custom-layout
            // branch only returns values, while the default branch also writes each result into
            // page elements whose ids carry the literal "[PID]" prefix.
            if (this.UseCustomLayOut)
            {
             #region 手写JS
                // InitClientCert wraps Login(0) so that a failure to reach the component, for
                // example a browser without the ActiveX object, becomes one ThrowEx message.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return this.Login(0); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // The client Login repeats the server Login step for step: it checks
                // GDCA_isLogin(2), finalises, detects and sets the device type, initialises and
                // checks GetError. It then collects the PIN in a modal dialog at the tmp URL and
                // calls GDCA_Login(2, pin).
                sb.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + tmp + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                // Login2 differs from Login in two ways: its condition ends in 1==1, so it always
                // takes the re-login path, and the caller supplies the dialog URL.
                sb.AppendLine("EpCaObj.prototype.Login2 = function (path) {if($$('GDCACom').GDCA_isLogin(2)!=0 || 1==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}var pin=window.showModalDialog(path, null, 'dialogWidth:300px;dialogHeight:70px;help:no;unadorned:no;resizable:no;status:no');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {this.Login(0); try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {this.Login(0); try{ return $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {this.Login(0); try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {this.Login(0); try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum does not call Login first and joins the .1 and .3 OID values in that
                // order, the reverse of the server-side GetCertSN.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7),2,'1.2.86.21.1.1',0)+$$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7),2,'1.2.86.21.1.3',0);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {this.Login(0); try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Uses the same 14–23 slice and 5/2/2 dash split as GetCertValidDate, so both
                // sides format the validity date alike.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { this.Login(0); try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);return endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Signing on the client mirrors the server SignData: it base64-encodes the data
                // and signs with label LAB_USERCERT_SIG, mode 4 and the signing certificate.
                // Signatures from either side can therefore be checked by DataVerify.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  this.Login(0); try{return  $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // Returns a boolean match of the decoded verified content against OrgData, rather
                // than the "1"/"0" strings the server DataVerify returns.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try { return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // In this branch an empty decryption result shows an alert and the function
                // returns nothing. The default branch's Decrypt instead returns the empty string
                // after the alert.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { var rtn=\"\"; rtn= $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);  if(rtn ==\"\") alert(\"解密失败,请使用正确的锁解密\"); else return rtn;} catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                // Decrypt2 is Decrypt preceded by Login(0), so it can prompt for a PIN before
                // opening the envelope.
                sb.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) { this.Login(0); try{ var rtn =$$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);if(rtn ==\"\") alert(\"解密失败,请使用正确的锁解密\"); else return rtn;}catch(ex){ThrowEx('解密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
       // ReadSealInfo reads seals from the pObj object when LoadSignature(true) returns a falsy
       // value. An xh of -1 takes every seal, and any other index takes only that one. Each seal
       // adds "n-name@@@data|||". For two seals A and B the result is "1-A@@@d1|||2-B@@@d2" after
       // the last "|||" is cut; a total of 10 characters or fewer returns an empty string.
       sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                // CheckPin calls GDCA_Login(2, pwd) directly, without the finalise and initialise
                // steps of Login, and returns 1 when it yields 0.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if($$('GDCACom').GDCA_Login(2,pwd)==0) return 1; else 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            #endregion
            }
            else
            {
             #region 默认JS
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return this.Login(0); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + tmp + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                sb.AppendLine("EpCaObj.prototype.Login2 = function (path) {if($$('GDCACom').GDCA_isLogin(2)!=0 || 1==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}var pin=window.showModalDialog(path, null, 'dialogWidth:300px;dialogHeight:70px;help:no;unadorned:no;resizable:no;status:no');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;}}return true;}");
                // The default branch stores the certificate info item 3 it reads in the [PID]SN
                // element as well as returning it.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.10',0); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // As in the custom branch, but the joined identifier is also written into
                // [PID]DeviceNum.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn3 =$$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7),2,'1.2.86.21.1.1',0)+$$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7),2,'1.2.86.21.1.3',0); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {this.Login(0); try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // With -1, ReadSealInfo gathers every seal, and the joined string is copied into
                // [PID]QZ.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn4 = ReadSealInfo(-1);$$('[PID]QZ').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { this.Login(0); try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn = endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original data is written to [PID]OrgData before signing, and the signature
                // to [PID]DS afterwards. If signing throws, OrgData is already stored but DS is
                // left unchanged.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {  this.Login(0); try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData)); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { this.Login(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try { return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                // Here an empty result still shows the alert but then returns the empty string to
                // the caller.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try { var rtn= $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);if(rtn =='') alert(\"解密失败,请使用正确的锁解密\"); return rtn; } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt2 = function (JiaMiData) { this.Login(0); try{ var rtn= $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData);if(rtn =='') alert(\"解密失败,请使用正确的锁解密\"); return rtn;}catch(ex){ThrowEx('解密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
       sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if($$('GDCACom').GDCA_Login(2,pwd)==0) return 1; else 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
              #endregion
            }

            // The builder holds only JavaScript function text. The matching object tags with ids
            // GDCACom and pObj come from EpClientObj and must be on the page for these functions
            // to work.
            return sb;
        }

        /// <summary>
        /// 客户端JS对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The id GDCACom is what every emitted $$('GDCACom') call resolves to, and the CLSID
            // matches the one CAInit creates on the server.
            sb.AppendLine("<object classid='clsid:2B1D668B-A0D5-492F-8430-04E663D095FB' height='0' width='0' id='GDCACom'></object>");
            // The id pObj is the object ReadSealInfo queries for seal data.
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");//印章服务
            // The pExt object is emitted with the others, though none of the script produced by
            // EpClientJS looks it up.
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");//延展对象
            return sb;
        }

        /// <summary>
        /// 驱动要放在客户端的axd
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书参数类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 客户端JS实现
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 校验USBKEY口令
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 regardless of strPwd; the component is never consulted for this check.
            return 2;
        }

        /// <summary>
        /// 证书颁发类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 构建输入框实现
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns fixed base64 sample values for the original data, the public certificate and
            // a signature, keyed by Chinese labels for those three inputs; the key names are what
            // callers look the values up by.
            return new Dictionary<string, string>
            {
                {"数据原文", "MQ=="},
                {"数据公钥", "MIID4zCCA0ygAwIBAgIPBwACIBcHBxEAAAAIFocyMA0GCSqGSIb3DQEBBQUAMIIBJDENMAsGA1UEBh4EAEMATjEbMBkGA1UECB4SAEcAdQBhAG4AZwBkAG8AbgBnMRswGQYDVQQHHhIARwB1AGEAbgBnAHoAaABvAHUxPTA7BgNVBAoeNABHAEQAQwBBACAAQwBlAHIAdABpAGYAaQBjAGEAdABlACAAQQB1AHQAaABvAHIAaQB0AHkxRzBFBgNVBAsePgBHAHUAYQBuAGcAZABvAG4AZwAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MVEwTwYDVQQDHkgARwBEAEMAQQAgAEcAdQBhAG4AZwBkAG8AbgBnACAAQwBlAHIAdABpAGYAaQBjAGEAdABlACAAQQB1AHQAaABvAHIAaQB0AHkwHhcNMTcwNzA2MTYwMDAwWhcNMTgwMTA2MTYwMDAwWjCBijENMAsGA1UEBh4EAEMATjEPMA0GA1UECB4GXn9OHHcBMQ8wDQYDVQQHHgZef13eXgIxITAfBgNVBAoeGILPXd6R0Wg8Y+FZRwBSAFMAQW1Li9UAMzERMA8GA1UECx4IAEcARABDAEExITAfBgNVBAMeGILPXd6R0Wg8Y+FZRwBSAFMAQW1Li9UAMzCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA7AXwiKH6sRuApPuPJ7lyVics/lDSQtJ0D9xhvGhglfFeC/8W8xa0Z/85dQ9Hhqu9AeAEMt+axgyd80h3taQlcbOI1NGu9dpligQlZPXU24dnWXsXkfB4G73KIxSjp/tXlTabP9RY0SkSMQr44FEwWvG32gJtX33IP2dkzf0MX2cCAwEAAaOBrTCBqjAfBgNVHSMEGDAWgBR3QwkQ9xWLOrAR0kx7B5QE8BRURjAdBgNVHQ4EFgQUUoS7TkQ7g7GRKSIK3WIDsNu5zjYwCwYDVR0PBAQDAgbAMBYGBSpWCwcDBA0TCzIwMTcwNzA3MDAzMCQGBipWCweBfwQaDBjkvZvlsbHlhazlhbHotYTmupDmtYvor5UwHQYFKlYVAQMEFAwSMDA3MDIyMDE3MDcwNzQxNTU5MA0GCSqGSIb3DQEBBQUAA4GBADr9TBssuHZEHbVxv3g6RQY2DCw9N/pw6stBDNdBNN5b6O2OcoYO5D2AqDWXjjh28UEh0mQJEd0n7FJnmeOuJ2HQj6Oiurjz88XGalnsXowh2doshqCHZMLfa7e3Wph/gkpyFQBpYQudz7CRemxo4sEQKbyVbA4Zxp9Wa0erQa3i"},
                {"数据签名值",
                    "MIIGCAYJKoZIhvcNAQcCoIIF+TCCBfUCAQExCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIID5zCCA+MwggNMoAMCAQICDwcAAiAXBwcRAAAACBaHMjANBgkqhkiG9w0BAQUFADCCASQxDTALBgNVBAYeBABDAE4xGzAZBgNVBAgeEgBHAHUAYQBuAGcAZABvAG4AZzEbMBkGA1UEBx4SAEcAdQBhAG4AZwB6AGgAbwB1MT0wOwYDVQQKHjQARwBEAEMAQQAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MUcwRQYDVQQLHj4ARwB1AGEAbgBnAGQAbwBuAGcAIABDAGUAcgB0AGkAZgBpAGMAYQB0AGUAIABBAHUAdABoAG8AcgBpAHQAeTFRME8GA1UEAx5IAEcARABDAEEAIABHAHUAYQBuAGcAZABvAG4AZwAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MB4XDTE3MDcwNjE2MDAwMFoXDTE4MDEwNjE2MDAwMFowgYoxDTALBgNVBAYeBABDAE4xDzANBgNVBAgeBl5/Thx3ATEPMA0GA1UEBx4GXn9d3l4CMSEwHwYDVQQKHhiCz13ekdFoPGPhWUcAUgBTAEFtS4vVADMxETAPBgNVBAseCABHAEQAQwBBMSEwHwYDVQQDHhiCz13ekdFoPGPhWUcAUgBTAEFtS4vVADMwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAOwF8Iih+rEbgKT7jye5clYnLP5Q0kLSdA/cYbxoYJXxXgv/FvMWtGf/OXUPR4arvQHgBDLfmsYMnfNId7WkJXGziNTRrvXaZYoEJWT11NuHZ1l7F5HweBu9yiMUo6f7V5U2mz/UWNEpEjEK+OBRMFrxt9oCbV99yD9nZM39DF9nAgMBAAGjga0wgaowHwYDVR0jBBgwFoAUd0MJEPcVizqwEdJMeweUBPAUVEYwHQYDVR0OBBYEFFKEu05EO4OxkSkiCt1iA7Dbuc42MAsGA1UdDwQEAwIGwDAWBgUqVgsHAwQNEwsyMDE3MDcwNzAwMzAkBgYqVgsHgX8EGgwY5L2b5bGx5YWs5YWx6LWE5rqQ5rWL6K+VMB0GBSpWFQEDBBQMEjAwNzAyMjAxNzA3MDc0MTU1OTANBgkqhkiG9w0BAQUFAAOBgQA6/UwbLLh2RB21cb94OkUGNgwsPTf6cOrLQQzXQTTeW+jtjnKGDuQ9gKg1l444dvFBIdJkCRHdJ+xSZ5njridh0I+jorq48/PFxmpZ7F6MIdnaLIagh2TC32u3t1qYf4JKchUAaWELnc+wkXpsaOLBECm8lWwOGcafVmtHq0Gt4jGCAeEwggHdAgEBMIIBOTCCASQxDTALBgNVBAYeBABDAE4xGzAZBgNVBAgeEgBHAHUAYQBuAGcAZABvAG4AZzEbMBkGA1UEBx4SAEcAdQBhAG4AZwB6AGgAbwB1MT0wOwYDVQQKHjQARwBEAEMAQQAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MUcwRQYDVQQLHj4ARwB1AGEAbgBnAGQAbwBuAGcAIABDAGUAcgB0AGkAZgBpAGMAYQB0AGUAIABBAHUAdABoAG8AcgBpAHQAeTFRME8GA1UEAx5IAEcARABDAEEAIABHAHUAYQBuAGcAZABvAG4AZwAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5Ag8HAAIgFwcHEQAAAAgWhzIwCQYFKw4DAhoFADANBgkqhkiG9w0BAQEFAASBgDGuT4zudmPo2DifHnYSKZk8NCUqBsbUVp0cSBdFpRJ7XeDHwepOjkO8EJp4TgebmUsjcGJBaBBYCqkWuc+VV90bJn5fF+ba8DdXPbzFuz0pjn5ovIOImLTi815Lbqbw1B9fGd1kQMUxovrOIoJPKWeVdW7nWw4iunb4lL8AeM1I"
                }
            };
        }

        /// <summary>
        /// 获取证书ID，是否需要检测CertSN必填项
        /// </summary>
        /// <returns></returns>
        public override bool IsNeedCheckGetCertSN()
        {
            // Returning false tells the caller that GetCertSN is not a required value for this
            // driver.
            return false;
        }


    }
}
