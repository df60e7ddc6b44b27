/*
 * Wraps a hardware signing key, reached through a late-bound COM control, behind the CommonCA
 * interface for signing, verifying, enveloping, reading certificate details, and generating
 * matching browser-side JavaScript and object tags. CAInit creates the control into GDCACom, and
 * most server-side operations then call Login(0) before reading a certificate label and passing
 * its result to the next control call. Login reconnects to the device and prompts for a PIN
 * through a WinForms dialog only when the control reports a non-zero login state or type 1 is
 * requested. Failures are logged and turned into empty strings, 0 or "0" rather than rethrown.
 * EpClientObj emits the object tags whose ids (GDCACom, pObj, pExt) the script from EpClientJS
 * looks up.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;

namespace NorvoBex.LANLEDOR
{
    /// <summary>
    /// Marked Obsolete, so code that references this class gets a warning; it still implements
    /// every override below against the same COM control.
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class LANLEDORImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID; this exact array instance goes to callers, so changes made
        /// by a caller affect later calls.
        /// </summary>
        private string[] ProgIDS = new string[] {                        
            "iWebPDF.PDFReader",//PDF印章
            "Atl_com.Gdca.1"//广东CA控件名
        };

        /// <summary>
        /// Late-bound COM instance that every control call goes through via reflection; it is null
        /// until CAInit or DataVerifyOnServer creates it, and again after CAClose.
        /// </summary>
        private Object GDCACom;

        #region override methods
        /// <summary>
        /// Fixed identifier that this implementation reports for itself; callers compare it, and
        /// nothing here derives it.
        /// </summary>
        public override int CAType() { return 36; }

        /// <summary>
        /// CA实现类型对应的控件ProgID
        /// </summary>
        /// <returns>返回ProgID</returns>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }        

        /// <summary>
        /// CA初始化，创建CA控件对象
        /// </summary>
        /// <param name="CAType">CA类型</param>
        public override int CAInit(int CAType)
        {
            try
            {
                // Resolves the COM class by CLSID rather than by either ProgID in ProgIDS; the
                // same CLSID appears in the object tag emitted by EpClientObj.
                Type GDCA = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                GDCACom = Activator.CreateInstance(GDCA);
                return 1;
            }
            catch (Exception e)
            {
                // Any failure to resolve or instantiate the class, for example when the control is
                // not registered, is logged and reported as 0 instead of 1.
                WriteLog(LogLevel.Error, "QDNCA驱动初始化异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// CA释放关闭接口
        /// </summary>
        public override void CAClose()
        {
            // Dropping the reference ends use of the control here; later calls that touch GDCACom
            // throw inside their try blocks and return their failure value, except
            // DataVerifyOnServer, which recreates it.
            this.GDCACom = null;
        }

        /// <summary>
        /// CertType, szSignCert and szEncCert are not used; the result depends only on whether
        /// Login(0) succeeds, giving 1 or 0.
        /// </summary>
        public override int CertInit(int CertType,string szSignCert, string szEncCert)
        {
            try
            {
                // Login may open the password dialog, so CertInit can block on user input.
                if (this.Login(0))
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "QDNCA证书初始化异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns true without any device work when GDCA_isLogin(2) yields 0 and type is not 1;
        /// otherwise it runs the full reconnect-and-PIN sequence, and type 1 forces that sequence
        /// even when already connected.
        /// </summary>
        public bool Login(int type)
        {
            //和签名锁建立连接
            int IsConnect = Convert.ToInt32(GDCACom.GetType().InvokeMember("GDCA_isLogin", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2 }));
            // Convert.ToInt32 on the returned object means a null or non-numeric COM result throws
            // here; callers either catch it or let it escape.
            if (IsConnect != 0 || type == 1)
            {
                //先断开连接
                GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });

                // The device type read here is passed unchanged to GDCA_SetDeviceType, and
                // GDCA_Finalize is called first so the session always starts fresh.
                object objDeviceType;
                //获取插入的设备类型
                objDeviceType = GDCACom.GetType().InvokeMember("GDCA_GetDevicType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                // A negative device type is the only device check; it shows a message and returns
                // false without calling Finalize again.
                if (Convert.ToInt32(objDeviceType) < 0)
                {
                    ShowLog("请检查锁是否插好!");
                    return false;
                }
                //设置设备类型
                GDCACom.GetType().InvokeMember("GDCA_SetDeviceType", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { objDeviceType });

                //初始化连接
                GDCACom.GetType().InvokeMember("GDCA_Initialize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                
                // GetError is read after GDCA_Initialize, and any non-zero value finalizes the
                // connection so a later call starts over.
                int GetRet = Convert.ToInt32(GDCACom.GetType().InvokeMember("GetError", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { }));
                if (GetRet != 0)
                {
                    GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    return false;
                }

                //使用三方的载入界面
                frmPassWord frm = new frmPassWord();
                // ShowDialog blocks until the form closes; passText is read afterwards whether the
                // user confirmed or cancelled, so a cancel still sends whatever text the form
                // holds.
                frm.ShowDialog();
                String strPassword = frm.passText;

                //登录检验
                if (GDCACom.GetType().InvokeMember("GDCA_Login", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { 2, strPassword }).ToString() == "0")
                {
                    // Only a GDCA_Login result whose string form is exactly "0" counts as success.
                    return true;
                }
                else
                {
                    //登录失败，断开连接。
                    GDCACom.GetType().InvokeMember("GDCA_Finalize", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { });
                    // A wrong PIN finalizes the session first, so the next Login call sees a
                    // non-zero state and prompts again.
                    ShowLog("密码错误！");
                    return false;
                }
            }
            // Reached only on the already-connected path, where no PIN is requested.
            return true;
        }

        public override string GetCertSN()
        {
            try
            {
                // The bool from Login is not checked, so the label read below runs whether or not
                // login succeeded.
                Login(0);
                // The value read from the signing label is passed as an opaque object straight
                // into the next control call.
                Object CertHandle = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
                                
                // The selector 3 chooses which certificate field GDCA_GetCertificateInfo returns;
                // ToString is applied to the result, so a null result throws and is caught below.
                return GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { CertHandle, 3 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "QDNCA证书获取序列号异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same login-then-read pattern as GetCertSN, but the name is taken from the certificate
        /// subject by OID.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                Login(0);
                Object CertHandle = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
                
                return GDCACom.GetType().InvokeMember("GDCA_GetInfoByOID", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new Object[] { CertHandle, 1, "2.5.4.3", 0 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "QDNCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads from the encryption label, not the signing label used by GetCertSN and
        /// GetCertUnitName.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                Login(0);
                // Label name and number are passed as a pair, matching how the encryption label is
                // read in GetCertEncrypt and GetEncryptSK.
                Object CertHandle = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
                // Takes the 9 characters starting at index 14; a string shorter than 23 characters
                // throws ArgumentOutOfRangeException, which is caught below and yields "".
                string endTime=GDCACom.GetType().InvokeMember("GDCA_GetCertificateInfo", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { CertHandle, 6 }).ToString().Substring(14, 9);

                // Splits the 9-character slice as 5, 2 and 2 characters joined by hyphens; for
                // example a slice "ABCDEFGHI" becomes "ABCDE-FG-HI".
                return (endTime.Substring(0,5)+"-"+endTime.Substring(5,2)+"-"+endTime.Substring(7,2));
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "QDNCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns a fixed issuer string; WhichDN is ignored and the device is never
                // touched, so the catch cannot be reached.
                return "C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "QDNCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing-label value itself as text, the same value that SignData passes to
        /// GDCA_Pkcs7Sign.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                Login(0);
                Object CertHandle = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
                return CertHandle.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "QDNCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// nDigest is not used; the signature always comes from GDCA_Pkcs7Sign with the arguments
        /// shown.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                Login(0);
                object Cert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 7 });
                // The original text is Base64-encoded by the control first, because GDCA_Pkcs7Sign
                // receives that encoded form as its data argument.
                object retBase64Data = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });

                // The label name, the selector 4 and the certificate read above are sent together;
                // the signature comes back as the string form of the control's result.
                return GDCACom.GetType().InvokeMember("GDCA_Pkcs7Sign", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_SIG", 4, Cert, retBase64Data }).ToString();
            }
            catch (Exception e)
            {
                // The log entry includes the full original text that was being signed.
                WriteLog(LogLevel.Error, "QDNCA签名异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }

        }

        /// <summary>
        /// Only strOrgData, strCer and StrDs are used; nDigest, strAddress, intPort and
        /// intSerVerify do not affect the result.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                Login(0);
                // GDCA_Pkcs7Verify is expected to return the Base64 content carried in the
                // signature; that content is decoded and compared, rather than relying on a status
                // code.
                object retOriginalData = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Verify", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strCer, StrDs });
                // String.Equals is an exact, case-sensitive ordinal comparison, so a difference in
                // whitespace or line endings yields "0".
                if (GDCACom.GetType().InvokeMember("GDCA_Base64Decode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { retOriginalData }).ToString().Equals(strOrgData))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "QDNCA验签异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // Exceptions map to "0", the same value as a content mismatch, so callers cannot
                // tell the two cases apart.
                return "0";
            }

        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="OrgDate">需要验证的原始数据</param>
        /// <param name="Cer">签名证书</param>
        /// <param name="Ds">签名数据</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Creates the control on demand, so this method works without CAInit and after
            // CAClose, and it never calls Login; unlike the other methods it has no try, so COM
            // errors propagate to the caller.
            if (GDCACom == null)
            {
                Type GDCA = Type.GetTypeFromCLSID(new Guid("2B1D668B-A0D5-492F-8430-04E663D095FB"));
                GDCACom = Activator.CreateInstance(GDCA);
            }
            // Same verify-then-decode steps as DataVerify, without the login step.
            object retBase64Data = GDCACom.GetType().InvokeMember("GDCA_Pkcs7Verify", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { Cer, Ds });
            if((GDCACom.GetType().InvokeMember("GDCA_Base64Decode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[]{retBase64Data}).ToString()).Equals(OrgDate))
            {
                // Returns "0" when the decoded content equals OrgDate and "1" otherwise, the
                // reverse of DataVerify's "1" and "0".
                return "0";
            }
            else
            {
                return "1";
            }

        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                Login(0);
                // Returns the encryption-label value as text; GetEncryptSK passes the same kind of
                // value to GDCA_SealPkcs7Envelope when no certificate file exists.
                object Cert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
                return Cert.ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "QDNCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 加密签名证书公钥
        /// </summary>
        /// <param name="strData">签名证书公钥</param>
        /// <param name="strCertPath">软证书路径</param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string enSK;
            // File.Exists returns false for null, empty or invalid paths, so those cases fall
            // through to reading the certificate from the device.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tQDNCA使用软证书加密");
                // Removes the PEM header and footer lines and then all CR and LF characters,
                // leaving a single-line Base64 certificate body for GDCA_SealPkcs7Envelope.
                String Cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                Cert = Cert.Replace("\r", "");
                Cert = Cert.Replace("\n", "");
                try
                {
                    // The file branch never calls Login, so no PIN prompt appears, but GDCACom
                    // must already exist; if it is null, the exception is caught and "" is
                    // returned.
                    object retBase64Data = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                    // Seals the Base64-encoded data into an envelope for the certificate; 101 is
                    // passed through as the control expects and is shared with the device branch
                    // and the client Encrypt script.
                    enSK = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { Cert, 101, retBase64Data }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "QDNCA证书公钥加密异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }

            else
            {
                // The device branch logs in and reads the encryption label, then runs the same
                // encode-and-seal steps as the file branch.
                ShowLog("\tQDNCA使用CA锁加密");
                try
                {
                    Login(0);
                    object Cert = GDCACom.GetType().InvokeMember("GDCA_ReadLabel", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 8 });
                    object retBase64Data = GDCACom.GetType().InvokeMember("GDCA_Base64Encode", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { strData });
                    enSK = GDCACom.GetType().InvokeMember("GDCA_SealPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { Cert, 101, retBase64Data }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "QDNCA读Key加密异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }

            // enSK is assigned in both branches before it is reached, because each catch returns
            // early.
            return enSK;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData">密文</param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                Login(0);
                // Logs in, then opens the envelope with the encryption label and selector 5 in one
                // call; the result is returned as given, with no Base64 decode step, unlike
                // DataVerify.
                return GDCACom.GetType().InvokeMember("GDCA_OpenPkcs7Envelope", System.Reflection.BindingFlags.InvokeMethod, null, GDCACom, new object[] { "LAB_USERCERT_ENC", 5, strData }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "QDNCA数据解密异常：" + e.Message + Environment.NewLine + "QDNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取客户端控件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // The generated script repeats the server-side call sequences against the page element
            // with id GDCACom, so any change to a control call here usually needs the matching
            // change in the C# methods above.
            StringBuilder js = new StringBuilder();

            // Both branches define the same set of EpCaObj prototype methods; the non-custom
            // branch also writes each result into page elements whose ids begin with the literal
            // text [PID].
            if (this.UseCustomLayOut)
            {
                // InitClientCert uses Login, which only reconnects and never prompts for a PIN;
                // the operations that use the key call LoginPwd instead.
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () {return this.Login(0);}");          

                // Stays empty when there is no current HTTP request, in which case it is inserted
                // as-is into the showModalDialog call in LoginPwd.
                string GDCAPwdURL = "";
                if (System.Web.HttpContext.Current != null)
                {
                     // The id query value is the current millisecond (0 to 999), so the dialog URL
                     // usually differs between requests; Title and Info carry the prompt text that
                     // the page shows.
                     GDCAPwdURL = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
                }
                    // Mirrors the C# Login up to the GetError check but never asks for a PIN, so
                    // after a reconnect it returns true without calling GDCA_Login.
                    js.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}}return true;}");            
                    // Adds the PIN step: a modal dialog at GDCAPwdURL returns the pin, and
                    // GDCA_Login(2, pin) must return 0, otherwise the session is finalized and
                    // ThrowEx reports the wrong password.
                    js.AppendLine("EpCaObj.prototype.LoginPwd = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + GDCAPwdURL + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;} }return true;}");       
                    js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                    js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ return $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.3',0); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                    js.AppendLine("EpCaObj.prototype.SignCert = function () { try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                    js.AppendLine("EpCaObj.prototype.EncCert = function () { try{ return $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                    js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                    js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                    js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                    js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);return endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                    // LoginPwd is called outside the try and its result is ignored, so signing is
                    // attempted even after a failed login; exceptions from the signing calls
                    // become a ThrowEx message.
                    js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {this.LoginPwd(0); try{ return  $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                    js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                    // Signs the output of iWebOA.HashFile, not the file itself, and calls LoginPwd
                    // twice because SignData logs in again.
                    js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {this.LoginPwd(0); try{return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                    js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                    // Encrypt and Decrypt call LoginPwd inside the try, so a ThrowEx from login is
                    // caught and reported as an encrypt or decrypt error.
                    js.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                    js.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                    // Returns the same fixed issuer string as GetCertDN on the server.
                    js.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");
                    // Reads every signature when xh is -1, or only index xh otherwise, from the
                    // pObj control; each entry is "number-name@@@data|||". For one seal named A it
                    // builds "1-A@@@" + data + "|||", and the trailing three characters are then
                    // removed. Totals of 10 characters or fewer, or a truthy LoadSignature(true)
                    // result, give ''.
                    js.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                // Passes the PIN to iWebOA.CheckUserPin; the server-side CheckUserPin override
                // does not use this path and always returns 2.
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(18, pwd, '');}");
            }
            else
            {
                // The non-custom layout keeps the same login behaviour as the custom one; only the
                // read and sign functions below differ, because they also fill [PID] fields.
                js.AppendLine("EpCaObj.prototype.InitClientCert = function () {return this.Login(0);}");

                string GDCAPwdURL = "";
                if (System.Web.HttpContext.Current != null)
                {
                    GDCAPwdURL = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
                }
                js.AppendLine("EpCaObj.prototype.Login = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false}}return true;}");
                // Same LoginPwd body as the custom branch, including the GDCAPwdURL built just
                // above.
                js.AppendLine("EpCaObj.prototype.LoginPwd = function (type) {if($$('GDCACom').GDCA_isLogin(2)!=0 || type==1){$$('GDCACom').GDCA_Finalize();var KeyType=$$('GDCACom').GDCA_GetDevicType();if(KeyType<0){ThrowEx('请检查锁是否插好!');return false}var ret=$$('GDCACom').GDCA_SetDeviceType(KeyType);ret=$$('GDCACom').GDCA_Initialize();if($$('GDCACom').GetError()!=0){$$('GDCACom').GDCA_Finalize();return false} var pin=window.showModalDialog('" + GDCAPwdURL + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if($$('GDCACom').GDCA_Login(2,pin)==0)return true;else{$$('GDCACom').GDCA_Finalize();ThrowEx('密码错误!');return false;} }return true;}");
                // Stores the serial number in the [PID]SN element before returning it, so a form
                // post can carry it; the other reader functions below do the same with their own
                // [PID] suffixes.
                js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 3); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = $$('GDCACom').GDCA_GetInfoByOID($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), 1,'2.5.4.3',0); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 8);$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var endTime = $$('GDCACom').GDCA_GetCertificateInfo($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 6).substring(14, 23);var rtn = endTime.substring(0, 5) + '-' + endTime.substring(5, 7) + '-' + endTime.substring(7);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Writes the original data into [PID]OrgData before signing and the signature into
                // [PID]DS afterwards; if signing throws, only OrgData has been written.
                js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {this.LoginPwd(0); try{ $$('[PID]OrgData').value=OrgData;var rtn = $$('GDCACom').GDCA_Pkcs7Sign('LAB_USERCERT_SIG', 4, $$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_SIG', 7), $$('GDCACom').GDCA_Base64Encode(OrgData));$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == OrgData);}catch(ex) { ThrowEx('验证签名失败！');}}");
                js.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {this.LoginPwd(0); try{return this.SignData($$('iWebOA').HashFile(FilePath));}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                js.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {this.LoginPwd(0); try{ return ($$('GDCACom').GDCA_Base64Decode($$('GDCACom').GDCA_Pkcs7Verify(SingCerInfo, SinInfo)) == $$('iWebOA').HashFile(FilePath)); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                js.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_SealPkcs7Envelope($$('GDCACom').GDCA_ReadLabel('LAB_USERCERT_ENC', 8), 101, $$('GDCACom').GDCA_Base64Encode(OrgData)); } catch (ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                js.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {try {this.LoginPwd(0); return $$('GDCACom').GDCA_OpenPkcs7Envelope('LAB_USERCERT_ENC', 5, JiaMiData); } catch (ex) { ThrowEx('解密出现异常，请检查锁是否插好!'); }}");
                js.AppendLine("EpCaObj.prototype.Bfjg = function () {return 'C=CN S=Guangdong L=Guangzhou O=GDCA Certificate Authority OU=Guangdong Certificate Authority CN=GDCA Guangdong Certificate Authority';}");
                // Identical to the ReadSealInfo emitted in the custom branch; QianZhangInfo above
                // stores its result in [PID]QZ.
                js.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {return $$('iWebOA').CheckUserPin(18, pwd, '');}");
            }
            return js;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder js = new StringBuilder();
            // Each tag is zero-sized and carries an id used by the generated script: GDCACom for
            // the signing control, pObj for seal reading, and pExt for the device serial. The
            // first classid matches the one CAInit instantiates.
            js.AppendLine("<object classid='clsid:2B1D668B-A0D5-492F-8430-04E663D095FB' height='0' width='0' id='GDCACom'></object>");
            js.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            js.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return js;
        }

        /// <summary>
        /// Emits no extra script for this implementation.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Reports no install package name.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型 1：个人证书 2：企业证书
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }
        #endregion
        /// <summary>
        /// Ignores strPwd and always returns 2, without touching the device.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {

            return 2;
        }
        /// <summary>
        /// Always returns 1 and does not consult the certificate.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
