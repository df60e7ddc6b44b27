/*
 * Implements the CommonCA operations for a USB-key certificate provider through the NetONEX COM
 * certificate library: reading certificate fields, signing, verifying, sealing and opening data.
 * The signing certificate (key usage 32) and the encryption certificate (key usage 16) are both
 * found by an issuer-contains filter. Signcrtx and Encrycrtx are loaded lazily by SignCertInit and
 * EncryCertInit, are shared by all instance methods, and are cleared by CAClose. Operations that
 * use the key's private key first call checkPin, which fills the shared pin field from a registry
 * cache or a password dialog and verifies it through HuncaVariyPassword. EpClientJS and
 * EpClientObj emit browser script and object tags that repeat the same flow in a page. Most
 * failures are logged through WriteLog and reported as an empty string, "0" or 0.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
namespace NorvoBex.DRANEZA
{
    class DRANEZAImp:CommonCA
    {
        /// <summary>
        /// Verifies a PIN against the signing certificate's key and shows a message box for each
        /// failure. Signcrtx must already be loaded, because Algorithm is read before the try
        /// block. It returns true when no failure case matches, which means VerifyPin returned 0 or
        /// a negative value other than -1.
        /// </summary>
        public bool HuncaVariyPassword(string userpin)
		{
			int pinRes = 0;
			string algo = this.Signcrtx.Algorithm;

			// Only the empty string is caught here, so callers must not pass null. The length
			// check that follows allows 4 to 16 characters inclusive. A 3-character PIN is
			// therefore rejected before VerifyPin is called.
			if (userpin == "")
			{
				MessageBox.Show("EP_Error:Ukey密码不能为空，请重新输入！");
				return false;
			}

			if (userpin.Length< 4 || userpin.Length > 16)
			{
				MessageBox.Show("EP_Error:密码在4~16长度之间，请重新输入！");
				return false;
			}

			try
			{
                // VerifyPin is late-bound through reflection, so any exception it throws is caught
                // below. This includes the case where the member is not available on the installed
                // control; the user is then told to update the driver.
                object objpinRes = this.Signcrtx.GetType().InvokeMember("VerifyPin", System.Reflection.BindingFlags.InvokeMethod, null, this.Signcrtx, new object[] { userpin });
                pinRes = Convert.ToInt32(objpinRes);
			}
			catch (Exception er)
			{
				MessageBox.Show("EP_Error:控件版本版本过低，请更新驱动！"+ er.ToString());
				return false;
			}
			// For RSA keys, -1 is reported as a wrong PIN with no retry count. For other
			// algorithms, -1 is reported as a locked key.
			if (algo == "RSA" && pinRes == -1)
			{
				MessageBox.Show("EP_Error:UKey密码不正确，请输入正确的密码！可使用客户端验证密码功能获取Ukey剩余次数！");
				return false;
			}
			// A positive result is shown as the number of retries left. For example, a result of 3
			// produces a message ending in "还剩3次重试机会".
			if (algo == "RSA" && pinRes > 0)
			{
				MessageBox.Show("EP_Error:UKey密码不正确，请输入正确的密码,还剩" + pinRes + "次重试机会！");
				return false;
			}
			if (algo != "RSA" && pinRes == -1)
			{
				MessageBox.Show("EP_Error:UKey密码已经被锁死，请联系管理员进行解锁操作");
				return false;
			}
			if (algo != "RSA" && pinRes > 0)
			{
				MessageBox.Show("EP_Error:UKey密码不正确，请输入正确的密码,还剩" + pinRes + "次重试机会！");
				return false;
			}
			return true;
		}
		/***
		 * 检查Pin码是否已经输入，如果没输入弹出Pin码窗口
		 */
		public bool checkPin()
		{
            // Loads any certificate that is not yet loaded, then settles the shared pin field. A
            // held PIN that verifies returns true without a dialog. Otherwise the user gets one
            // password dialog and one verification attempt. Every failure path clears pin,
            // including an exception from certificate loading, so the next call starts over.
            try
            {
                if (this.Signcrtx == null)
                {
                    SignCertInit();
                }
                if (this.Encrycrtx == null)
                {
                    EncryCertInit();
                }
                string userPin = "";
                
                    // The registry cache is consulted only when this helper executable exists next
                    // to the application. In that case pin is overwritten even when no cached
                    // value exists, so a PIN held from an earlier call becomes "" and the dialog
                    // is shown.
                    if (File.Exists(System.Windows.Forms.Application.StartupPath + "\\DetectionTool2.exe"))
                    {
                        userPin = GetUserPin(GetDeviceNum());//在注册表中取出保存的pin码
                    this.pin = userPin;
                    }
                
               
                if (this.pin != "" && this.pin != null)
                {
                    // HuncaVariyPassword has already shown its own error message at this point.
                    // The dialog below is the single retry offered for a held PIN that failed.
                    if (!HuncaVariyPassword(this.pin))
                    {
                        frmPassWord pass = new frmPassWord();
                        pass.ShowDialog();
                        userPin = pass.passText;
                        // When the dialog's exit field is "exit", nothing is verified and the call
                        // fails with pin cleared.
                        if (pass.exit == "exit")
                        {
                            this.pin = "";
                            return false;
                        }
                        else if (userPin == "")
                        {
                            this.pin = "";
                            MessageBox.Show("Ukey密码不能为空！");
                            return false;
                        }
                        else
                        {
                            // Only a PIN that verifies is stored in pin, so later SignData and
                            // GetDecryptSK calls reuse it without prompting.
                            if (HuncaVariyPassword(userPin))
                            {
                                this.pin = userPin;
                                return true;
                            }
                            else
                            {
                                this.pin = "";
                                MessageBox.Show("Ukey密码输入错误！");
                                return false;
                            }
                        }
                    }
                }
                else
                {
                    // This is the same dialog sequence as above, used when no PIN is held at all.
                    frmPassWord pass = new frmPassWord();
                    pass.ShowDialog();
                    userPin = pass.passText;
                    if (pass.exit == "exit")
                    {
                        this.pin = "";
                        return false;
                    }
                    else if (userPin == "")
                    {
                        this.pin = "";
                        MessageBox.Show("Ukey密码不能为空！");
                        return false;
                    }
                    else
                    {
                        if (HuncaVariyPassword(userPin))
                        {
                            this.pin = userPin;
                            return true;
                        }
                        else
                        {
                            this.pin = "";
                            MessageBox.Show("Ukey密码输入错误！");
                            return false;
                        }
                    }
                }
                // Reached only when the held PIN verified on the first try.
                return true;
            }
            catch (Exception)
            {
                this.pin = "";
                return false;
            }
		}
	


        /// <summary>
        /// Two empty entries, returned unchanged by GetProgID.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        /// <summary>
        /// The signing certificate. It stays null until SignCertInit runs, and CAClose resets it.
        /// The getters below read it directly and turn a null into an empty result through their
        /// catch blocks.
        /// </summary>
        NetONEX.CertificateX Signcrtx;
        NetONEX.CertificateX Encrycrtx;
        NetONEX.Base64XClass b64x;
        /// <summary>
        /// The PIN shared by checkPin, CheckUserPin, SignData and GetDecryptSK. It is set only
        /// after a successful verification, and failures and CAClose reset it to "".
        /// </summary>
        private string pin = "";
        private object IGetBuffer;
        private NetONEX.CertificateX Signcrtx_temp;
        /// <summary>
        /// The HKCU subkey GetUserPin reads. Each value under it is named by a device number and
        /// holds that device's 3DES-encrypted PIN.
        /// </summary>
        public static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        public override int CAType()
        {
            return 0xed;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Loads certificates with key usage 32 and CryptoInterface 3 whose issuer contains the
        /// fixed text. If Load reports exactly one match, that certificate is taken directly. Any
        /// other count, including 0, opens the library's selection dialog, and Quiet is set only on
        /// that path.
        /// </summary>
        public void SignCertInit()
        {
            NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();

            colx.CF_KeyUsage = ((ushort)(32));
            colx.CryptoInterface =((ushort)( 3));
            colx.CF_Issuer_Contains = "数字认证";
            short max = ((short)(colx.Load()));
            if (max == 1)
            {
                Signcrtx = ((NetONEX.CertificateX)(colx.GetAt(0)));
            }
            else
            {
                Signcrtx = ((NetONEX.CertificateX)(colx.SelectCertificateDialog()));
                Signcrtx.Quiet = ((int)(1));
            }

        }
        /// <summary>
        /// Same selection as SignCertInit, but with key usage 16, and the result goes into
        /// Encrycrtx.
        /// </summary>
        public void EncryCertInit()
        {
            NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();

            colx.CF_KeyUsage = ((ushort)(16));
            colx.CryptoInterface = ((ushort)(3));
            colx.CF_Issuer_Contains = "数字认证";
            short max = ((short)(colx.Load()));
            if (max == 1)
            {
                Encrycrtx = ((NetONEX.CertificateX)(colx.GetAt(0)));
            }
            else
            {
                Encrycrtx = ((NetONEX.CertificateX)(colx.SelectCertificateDialog()));
                Encrycrtx.Quiet = ((int)(1));
            }
        }
        /// <summary>
        /// The CAType argument is not used. Returns 1 once the COM class for this CLSID is created.
        /// If the class cannot be resolved or instantiated, the error is logged and 0 is returned.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type tp = Type.GetTypeFromCLSID(new Guid("EA40E81A-7930-42AE-A2AB-53E335D76557"));
                IGetBuffer = System.Activator.CreateInstance(tp);

                return (1);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA驱动初始化异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return (0);
            }
        }

        /// <summary>
        /// After this call, the next CertInit or checkPin reloads both certificates and asks for
        /// the PIN again.
        /// </summary>
        public override void CAClose()
        {
            Signcrtx = null;
            Encrycrtx = null;
            b64x = null;
            pin = "";
        }
        /// <summary>
        /// The type and certificate-text arguments are not used. Only the certificates that are
        /// still null are loaded, so calling this again keeps the existing selection.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (this.Signcrtx == null)
                {
                    SignCertInit();
                }
                if (this.Encrycrtx == null)
                {
                    EncryCertInit();
                }
                return (1);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA证书初始化异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return (0);
            }
        }
        /// <summary>
        /// As in the other getters, an unloaded Signcrtx raises a NullReferenceException here,
        /// which is logged and turned into "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return (Signcrtx.SerialNumber);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA证书获取序列号异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return ("");
            }
        }
        /// <summary>
        /// Extracts the subject's organisation-like name in one of two layouts, chosen by matching
        /// the issuer DN exactly.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                String ss = "";
                // For this issuer, the name is everything after the last "CN=". For example, a
                // subject "C=CN, O=x, CN=Acme Ltd" yields "Acme Ltd".
                if (Signcrtx.Issuer == "C=CN, O=北京天威诚信电子商务服务有限公司, OU=SM2证书系统, CN=天威诚信数字认证中心CA")
                {
                    int numb1 = Signcrtx.Subject.LastIndexOf("CN=");
                    String str2 = Signcrtx.Subject.Substring(numb1);
                    ss = str2.Substring(3, str2.Length - 3);
                }
                else
                {
                    // Otherwise the name runs from the first "G=" up to the next comma. For
                    // example, "C=CN, G=Acme Ltd, CN=y" yields "Acme Ltd". If there is no "G=", or
                    // no comma after it, a negative index makes Substring throw, and the method
                    // returns "".
                    int numb = Signcrtx.Subject.IndexOf("G=");
                    String str1 = Signcrtx.Subject.Substring(numb);
                    int numb1 = str1.IndexOf(",");
                    ss = str1.Substring(2, numb1 - 2);
                }
                return ss;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return ("");
            }
        }
        /// <summary>
        /// Returns the expiry as the library formats it, with no parsing.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return (Signcrtx.NotAfterSystemTime);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return ("");
            }
        }
        /// <summary>
        /// WhichDN is ignored; the method always returns the issuer DN of the signing certificate.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return (Signcrtx.Issuer);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return ("");
            }
        }
        public override string GetCertConext()
        {
            try
            {
                return (Signcrtx.Content);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return ("");
            }
        }
        /// <summary>
        /// nDigest is not used. Quiet is set before checkPin would load the certificate, so
        /// Signcrtx must already be loaded, for example by CertInit. An empty result means the PIN
        /// was refused or cancelled, or an exception occurred. On an exception, the original text
        /// is written to the log.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                Signcrtx.Quiet = ((int)(1));
                if (!checkPin())
                {
                    return "";
                }
                Signcrtx.UserPIN= this.pin;
                // The PIN confirmed by checkPin is assigned just before signing, and the raw
                // strData is passed to PKCS1String as is.
                return (Signcrtx.PKCS1String(strData)).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA签名异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return ("");
            }
        }
        /// <summary>
        /// The digest, address, port and server-verify arguments are not used. Signcrtx_temp is
        /// built from the caller's base64 certificate, and the signature is checked against the
        /// base64 encoding of strOrgData. The library's 0 result maps to "1". Any other result, or
        /// any exception, maps to "0", and the log then records the data, certificate and
        /// signature.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();

                Signcrtx_temp = colx.CreateCertificateBase64(strCer);
                b64x = new NetONEX.Base64XClass();
                if (Signcrtx_temp.PKCS1Verify(StrDs, b64x.EncodeString(strOrgData)) == 0)
                {
                    return ("1");

                }
                else
                {
                    return ("0");
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA验签异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return ("0");
            }
        }
        /// <summary>
        /// Server-side verification always reports "0".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }
        public override string GetCertEncrypt()
        {
            try
            {
                return (Encrycrtx.Content);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return ("");
            }
        }
        /// <summary>
        /// Seals strData to a certificate: a certificate file when strCertPath exists, otherwise
        /// the key's encryption certificate. No PIN is requested on either path.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string ss = "";
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tDRANEZA使用软证书加密");
                    string strCert = File.ReadAllText(strCertPath);
                    // Reduces PEM text to bare base64. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes "MIIB".
                    strCert = strCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    //去除字符串中的回车和换行符
                    strCert = strCert.Replace("\r", "");
                    strCert = strCert.Replace("\n", "");

                    b64x = new NetONEX.Base64XClass();
                    NetONEX.CertificateCollectionXClass colx1 = new NetONEX.CertificateCollectionXClass();
                    NetONEX.CertificateX fileCrtx = colx1.CreateCertificateBase64(strCert);

                    // The data is base64-encoded before EnvSeal. GetDecryptSK undoes this with
                    // DecodeString after EnvOpen.
                    ss = fileCrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "DRANEZA证书公钥加密异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                try
                {
                    ShowLog("\tDRANEZA使用CA锁加密");
                    
                    // This path repeats EncryCertInit's selection inline and replaces Encrycrtx on
                    // every call, even when one is already loaded.
                    NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();

                     b64x = new NetONEX.Base64XClass();
                     colx.CF_KeyUsage = ((ushort)(16));
                     colx.CryptoInterface = ((ushort)(3));
                     colx.CF_Issuer_Contains = "数字认证";
                    short max = ((short)(colx.Load()));
                    if (max == 1)
                    {
                        Encrycrtx = ((NetONEX.CertificateX)(colx.GetAt(0)));
                    }
                    else
                    {
                        Encrycrtx = ((NetONEX.CertificateX)(colx.SelectCertificateDialog()));
                        Encrycrtx.Quiet = ((int)(1));
                    }

                    ss = (Encrycrtx.EnvSeal(b64x.EncodeString(strData)));
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "DRANEZA读Key加密异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return ((ss).ToString());
        }
        /// <summary>
        /// Reloads the encryption certificate on every call, then runs checkPin. checkPin verifies
        /// the PIN against Signcrtx, and the same PIN is then set on Encrycrtx before EnvOpen. The
        /// opened content is base64-decoded back to text. Any failure, including a refused PIN,
        /// gives "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                NetONEX.CertificateCollectionXClass colx = new NetONEX.CertificateCollectionXClass();

                b64x = new NetONEX.Base64XClass();
                colx.CF_KeyUsage = ((ushort)(16));
                colx.CryptoInterface = ((ushort)(3));
                colx.CF_Issuer_Contains = "数字认证";
                short max = ((short)(colx.Load()));
                if (max == 1)
                {
                    Encrycrtx = ((NetONEX.CertificateX)(colx.GetAt(0)));
                }
                else
                {
                    Encrycrtx = ((NetONEX.CertificateX)(colx.SelectCertificateDialog()));
                    Encrycrtx.Quiet = ((int)(1));
                }
                if (!checkPin())
                {
                    return "";
                }
                Encrycrtx.UserPIN= this.pin;
                string strA = Encrycrtx.EnvOpen(strData);
                return b64x.DecodeString(strA);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA数据解密异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds page-side JavaScript, one function per line, that mirrors this class's
        /// certificate, signing, sealing and PIN logic. The script calls $$, ThrowEx and EpCaObj
        /// without defining them, so the page must provide them.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            string strPwd = "";
            if (System.Web.HttpContext.Current != null)
            {
                // Outside an HTTP request, strPwd stays "", and CheckPin2 would open an empty
                // dialog URL. Inside a request, the URL ends with the current millisecond (0–999)
                // as id, for example "/app/pages/pwd.htm?id=537".
                strPwd = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond;
            }

            // These script globals play the role of this class's fields. pin holds the verified
            // PIN, and bfz holds the device number last seen by Decrypt. CheckPin1 treats '' as
            // code 2, a verified PIN as 1 and a failure as 0. CheckPin2 shows the modal password
            // page, returns 0 when it is closed with no value, and otherwise defers to CheckPin1.
            // SignData and Decrypt try the held pin first and fall back to CheckPin2.
            sb.AppendLine("var Signcrtx = null; var Encrycrtx= null;" + "var colx=''; var b64x ='';" + "var pin = ''; var bfz = ''");

            //SignCertInit
            sb.AppendLine("function gmtTime2LocalTime(gmtTime)" + "{ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt);" + " return localTime.toLocaleDateString() +' '+ " + "localTime.toLocaleTimeString();}");
            // The script versions of SignCertInit and EncryCertInit set OEM = 2 instead of
            // CryptoInterface. When nothing is found they alert and return false, and they set
            // Quiet on both branches. DeviceNum strips two leading letters the same way
            // GetDeviceNum does. VerifyData returns a boolean instead of "1"/"0". Encrypt
            // re-creates the encryption certificate from its base64 content before sealing.
            sb.AppendLine("EpCaObj.prototype.SignCertInit = function (){"
                + " colx = $$('netonex').CreateCertificateCollectionXInstance(); " +
                "colx.CF_KeyUsage=32; colx.OEM = 2; " +
                "colx.CF_Issuer_Contains = '数字认证'; " +
                "var max = colx.Load(); if (max < 1) { " +
                 " alert(\"对不起，未能获取到数字证书！\"); return false; } else if(max==1) { " +
                 " Signcrtx = colx.GetAt(0); } else Signcrtx = colx.SelectCertificateDialog(); " +
                 "Signcrtx.Quiet  = 1;return true;}");

            //EncryCertInit
            sb.AppendLine("EpCaObj.prototype.EncryCertInit =function (){" +
                " colx = $$('netonex').CreateCertificateCollectionXInstance(); " +
                "colx.CF_KeyUsage=16; colx.OEM = 2; " +
                "colx.CF_Issuer_Contains = '数字认证'; var max = colx.Load(); " +
                "if (max < 1) {  alert(\"对不起，未能获取到数字证书！\"); return false; " +
                "} else if(max==1) {  Encrycrtx = colx.GetAt(0); } " +
                "else Encrycrtx = colx.SelectCertificateDialog();Encrycrtx.Quiet = 1;return true;}");

            //SignInit
            sb.AppendLine("EpCaObj.prototype.SignInit = function (){ b64x=$$('netonex').CreateBase64XInstance(); " +
                "colx = $$('netonex').CreateCertificateCollectionXInstance(); " +
                "colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }");

            //InitClientCert
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function ()" +
                " { try{  var rtn = false ;if(Signcrtx==null) " +
                "{ rtn = this.SignCertInit(); if(!rtn) return false;}if(Encrycrtx ==null) " +
                "{rtn = this.EncryCertInit(); if(!rtn) return false;}return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            //ClientSignCertSN
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () " +
                "{ try{ var rtn = Signcrtx.SerialNumber;" +
                "$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");

            //ClientSignCertCN
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{var numb = Signcrtx.Subject.lastIndexOf('G='); var str1 = Signcrtx.Subject.substring(numb); var numb1 = str1.indexOf(', ');var rtn = str1.substring(2, numb1);if(Signcrtx.Issuer == 'C=CN, O=北京天威诚信电子商务服务有限公司, OU=SM2证书系统, CN=天威诚信数字认证中心CA'){numb = Signcrtx.Subject.lastIndexOf('CN=');str1 = Signcrtx.Subject.substring(numb);rtn = str1.substring(3, str1.length);}  $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");

            //SignCert
            sb.AppendLine("EpCaObj.prototype.SignCert = function () " +
              "{ try{ var rtn = Signcrtx.Content; " +
              "$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");

            //EncCert
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = Encrycrtx.Content;$$('[PID]EPublicKey').value=rtn; return rtn;" +
                " }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");

            //DeviceNum
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function ()" +
                " { try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');"+ 
                " var rtn1 = ''; if(rtn.match(/^([a-z]|[A-Z]){2}/)!=null){ "+
                "rtn1 = rtn.substring(2);}else{ rtn1 = rtn;} $$('[PID]DeviceNum').value=rtn1; return rtn1;"+
                "}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");

            //CertSubjectKeyID
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function ()" +
                " { try{ var rtn = Encrycrtx.GetExtensionString(\"2.5.29.14\", 0).replace(new RegExp(' ','g'),'')"+
                "; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");

            //QianZhangInfo
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function ()" +
                " { try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,''); " +
                "$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");

            //CertYouXiaoQi
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function ()" +
                " { try{  var rtn = Signcrtx.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            //SignData
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData)" +
                " { try{$$('[PID]OrgData').value=OrgData; var rtn = '';var rtn = this.SignCertInit();if(!rtn) return ''; " +
                "if(pin!=null && pin!=''){var flag1 = this.CheckPin1(pin);if(flag1!=1){var f = this.CheckPin2();" +
                "if(f==0){return '';}} }else{ var f = this.CheckPin2();if(f==0){return '';} } Signcrtx.UserPIN = pin; " +
                "var rtn = Signcrtx.PKCS1String(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");

            //VerifyData
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo)" +
                " { try{ this.SignInit(); var Signcrtx_temp = colx.CreateCertificateBase64(SingCerInfo); " +
                "return Signcrtx_temp.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;}" +
                " catch(ex) { ThrowEx('验证签名失败！');} }");

            //Encrypt
            sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ var rtn = this.EncryCertInit();" +
                "if(!rtn) return ''; b64x =$$('netonex').CreateBase64XInstance(); " +
                "colx = $$('netonex').CreateCertificateCollectionXInstance();" +
                " var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); " +
                "return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            //Decrypt
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ " +
                "var rtn = this.SignCertInit();if(!rtn) return '';rtn =this.EncryCertInit();if(!rtn) return ''; " +
                "colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); " +
                "colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load();var rtn = '';if(bfz == ''){bfz = this.DeviceNum();}" +
                "else{if(bfz != this.DeviceNum()){bfz =this.DeviceNum();pin='';}} "+
                "if(pin!=null && pin!=''){var flag1 = this.CheckPin1(pin);if(flag1!=1){var f = this.CheckPin2();" +
                "if(f==0){return '';}} }else{ var f = this.CheckPin2();if(f==0){return '';} } Encrycrtx.UserPIN = pin; var cipherData "+
                "= Encrycrtx.EnvOpen(JiaMiData);var rtn =''; if (cipherData.length!=0) rtn =" +
                " b64x.DecodeString(cipherData);return rtn; }" +
                "catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            //Bfjg
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            //CheckPin
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{  var rtn = this.SignCertInit(); var rtn = this.HuncaVariyPassword(Signcrtx,pwd);"+
                " if(rtn) {pin = pwd;return 1}else{pin = '';return 0;}"+
                "}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");


            //huncavariypassword
            sb.AppendLine("EpCaObj.prototype.HuncaVariyPassword = function(gc,userPin){"+
            "var pinRes,algo;"+"if(userPin == null || userPin == ''){alert('Ukey密码不能为空，请重新输入！');"+
            "return false;}if(userPin.length <4 || userPin.length>16){alert('密码在4~16长度之间，请重新输入！'); "+
            "return false; }gc.Quiet = 1;try{pinRes = gc.VerifyPin(userPin);}"+
            "catch (e){alert('控件版本版本过低，请更新驱动!'); return false;}algo = gc.Algorithm; " +
            " if (algo == 'RSA' && pinRes == -1) {alert('UKey密码不正确，请输入正确的密码！可使用客户端验证密码功能获取Ukey剩余次数！');" +
            "return false;}if (algo == 'RSA' && pinRes > 0) {alert('UKey密码不正确，请输入正确的密码,还剩' + pinRes + '次重试机会！');" +
            "return false;}if (algo != 'RSA' && pinRes == -1) {alert('UKey密码已经被锁死，请联系管理员进行解锁操作');"+
            "return false;}if (algo != 'RSA' && pinRes > 0) {alert('UKey密码不正确，请输入正确的密码,还剩' + pinRes + '次重试机会！'); "+
            "return false; }return true;}");

           

            //CheckPin1
            sb.AppendLine("EpCaObj.prototype.CheckPin1 = function (pwd) { if(pwd==''){pin = ''; return 2;} " +
                "var rtn = this.HuncaVariyPassword(Signcrtx,pwd);if(rtn){pin = pwd; return 1;}else{pin = '';return 0;}}");
            
            //CheckPin2
            sb.AppendLine("EpCaObj.prototype.CheckPin2 = function () { " +
                "var pwd=window.showModalDialog('" + strPwd + "', null, " +
                "'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;" +
                "resizable:no;center:yes');if(pwd==undefined){return 0;}  " +
                "var flag = this.CheckPin1(pwd);if(flag==1){ pin = pwd; return 1;}else{pin ='';if(pwd==''){alert('Ukey密码不能为空！');}else{alert('Ukey密码输入错误！');}return 0;} }");
            // In the emitted Decrypt, a DeviceNum value that differs from bfz clears pin, so
            // swapping keys forces a new PIN prompt.
            return sb;
        }

        /// <summary>
        /// Emits zero-size objects with ids netonex and DJAx, which the emitted script looks up
        /// through $$. The first CLSID is the same one CheckUserPin instantiates.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            sb.AppendLine("<object classid='clsid:EC31B0F3-9A21-4859-ABA9-11A35EFE6379' height='0' width='0' id='DJAx'></object>");
            return sb;
        }
        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return ("2");
        }
        /// <summary>
        /// 验证密码，成功则返回1，密码输出错误返回0，其他错误返回2
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            object netOnex = System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("EC336339-69E2-411A-8DE3-7FF7798F8307")));
            object CarSecx = null;
            object colx = null;
            try
            {
                colx = netOnex.GetType().InvokeMember("CreateCertificateCollectionXInstance", System.Reflection.BindingFlags.InvokeMethod, null, netOnex, new object[] { });
                colx.GetType().InvokeMember("CF_KeyUsage", System.Reflection.BindingFlags.SetProperty, null, colx, new object[] { 32 });
                colx.GetType().InvokeMember("OEM", System.Reflection.BindingFlags.SetProperty, null, colx, new object[] { 2 });
                colx.GetType().InvokeMember("CF_Issuer_Contains", System.Reflection.BindingFlags.SetProperty, null, colx, new object[] { "数字认证" });
                object loadResult = colx.GetType().InvokeMember("Load", System.Reflection.BindingFlags.InvokeMethod, null, colx, new object[] { });
                // Load's result is converted through its string form. A count of 0 returns 0 here,
                // and a count above 1 opens the selection dialog, as in SignCertInit.
                int max = Convert.ToInt32(loadResult.ToString());
                if (max < 1)
                {
                    return 0;
                }
                else if (max == 1)
                {
                    CarSecx = colx.GetType().InvokeMember("GetAt", System.Reflection.BindingFlags.InvokeMethod, null, colx, new object[] { 0 });
                }
                else
                {
                    CarSecx = colx.GetType().InvokeMember("SelectCertificateDialog", System.Reflection.BindingFlags.InvokeMethod, null, colx, new object[] { });
                }
                CarSecx.GetType().InvokeMember("Quiet", System.Reflection.BindingFlags.SetProperty, null, CarSecx, new object[] { 1 });
                int pinRes;
                try
                {
                    // An exception from VerifyPin is treated as a wrong password (0), not as
                    // another error (2).
                    object pinResult = CarSecx.GetType().InvokeMember("VerifyPin", System.Reflection.BindingFlags.InvokeMethod, null, CarSecx, new object[] { strPwd });
                    pinRes = Convert.ToInt32(pinResult.ToString());
                }
                catch (Exception)
                {
                    pin = "";
                    return 0;
                }


                string algo = CarSecx.GetType().InvokeMember("Algorithm", System.Reflection.BindingFlags.GetProperty, null, CarSecx, new object[] { }).ToString();

                if (algo == "RSA" && pinRes == -1)
                {
                    pin = "";
                    return 0;
                }
                if (algo == "RSA" && pinRes > 0)
                {
                    pin = "";
                    return 0;
                }
                if (algo != "RSA" && pinRes == -1)
                {
                    pin = "";
                    return 0;
                }
                if (algo != "RSA" && pinRes > 0)
                {
                    pin = "";
                    return 0;
                }
                // Reached when VerifyPin returned 0 or a negative value other than -1. Only then
                // does strPwd become the shared pin.
                pin = strPwd;
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA驱动密码校验失败：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                CarSecx = null;
                colx = null;
                netOnex = null;
            }
        }
        /// <summary>
        /// 获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            AxHWNJPOSTILLib.AxHWNJPostil axHWNJPOSTIL1 = null;
            try
            {
                axHWNJPOSTIL1 = new AxHWNJPOSTILLib.AxHWNJPostil();
                ((System.ComponentModel.ISupportInitialize)(axHWNJPOSTIL1)).BeginInit();
                Form f = new Form();
                f.Controls.Add(axHWNJPOSTIL1);
                ((System.ComponentModel.ISupportInitialize)(axHWNJPOSTIL1)).EndInit();
                string strSerialNumber = axHWNJPOSTIL1.GetValue("GET_KEY_SERIALNUMBER");
                // Drops exactly two leading ASCII letters. For example, "AB12345678" becomes
                // "12345678", while "12345678" is unchanged. A null serial makes IsMatch throw, so
                // that case ends in the catch and returns "".
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex("^([a-z]|[A-Z]){2}");
                if (r.IsMatch(strSerialNumber))
                {
                    strSerialNumber = strSerialNumber.Substring(2, strSerialNumber.Length - 2);
                }
                axHWNJPOSTIL1.Dispose();
                if (strSerialNumber == null)
                {
                    strSerialNumber = "";
                }
                return (strSerialNumber);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "DRANEZA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "DRANEZA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally { axHWNJPOSTIL1 = null; }
        }
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Builds a new dictionary on each call. It holds three fixed base64 entries labelled
        /// original data, certificate and signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { "数据原文","MQ=="},
                { "数据公钥","MIIEmjCCBD2gAwIBAgIIaeIAOQAClKowDAYIKoEcz1UBg3UFADCBkjELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCea5luWNl+ecgTESMBAGA1UEBwwJ6ZW/5rKZ5biCMTYwNAYDVQQKDC3muZbljZfnnIHmlbDlrZforqTor4HmnI3liqHkuK3lv4PmnInpmZDlhazlj7gxDjAMBgNVBAsMBUhVTkNBMRMwEQYDVQQDDApIVU5BTkNBU00yMB4XDTE3MDIwNzE2MDAwMFoXDTE4MDIwODE1NTk1OVowgbsxETAPBgNVBAEMCDMyMDU4Mi0xMRswGQYDVQQMDBI5MTQzMDAwMDE4Mzc2MzIwMDExCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmuZbljZfnnIExDzANBgNVBAoMBua1i+ivlTEPMA0GA1UECwwG5rWL6K+VMR8wHQYDVQQqDBbmtYvor5XnlKjmi5vmoIfku6PnkIZBMSUwIwYDVQQDDBzmtYvor5XnlKjmi5vmoIfku6PnkIZBMzM3NDM5MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEQfDsgm5kz6m06zudrwyDmP40WL+1SGBhCCOOSNtJ/WuI9e5krmxWM/m8G3uX+fID7BP0LZLgW4peBi/QjwW2lKOCAk4wggJKMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDARBglghkgBhvhCAQEEBAMCAIAwEgYGKoEcCwcDBAgzMjA1ODItMTAfBgNVHSMEGDAWgBQURKJyObq6dUjvB3QA3TUH16eDaTCB4AYDVR0fBIHYMIHVMIHSoIHPoIHMhoGWbGRhcDovLzYxLjE4Ny4xMTUuMTcyOjM4OS9DTj1IVU5BTkNBU00yLENOPUhVTkFOQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89SFVOQ0E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50hjFsZGFwOi8vNjEuMTg3LjExNS4xNzI6Mzg5L2Rvd25sb2FkL0hVTkFOQ0FTTTIuY3JsMIHDBggrBgEFBQcBAQSBtjCBszCBlAYIKwYBBQUHMAKGgYdsZGFwOi8vNjEuMTg3LjExNS4xNzI6Mzg5L0NOPUhVTkFOQ0FTTTIsQ049SFVOQU5DQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89SFVOQ0E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwGgYIKwYBBQUHMAKGDkhVTkFOQ0FTTTIuY2VyMB0GA1UdDgQWBBTTNCB3CeoBhvqftuwUEUaiVZ8Y7zAMBggqgRzPVQGDdQUAA0kAMEYCIQCOulAs+M+mPWUP8yl/VQyzlByDlgDCZy/QPJeP9qgcBQIhAOf6XU7l0xtAWde//BT7w9OAs9gDpRglHf3mdZwaODF4" },
                { "数据签名值","MEUCIHnp1aptJzApmPXHDimeKHAl+CgZnYE7r++G45PTrgeZAiEAh+t88fDLQYi2LclKfuKIboLlln+3kDov1Dpj2Dy9KWk=" },
            };
        }
        /// <summary>
        /// Looks up the value named by deviceNum and 3DES-decrypts it. The key is deviceNum padded
        /// with '0' or cut to eight characters, so "12345" becomes "12345000" and "1234567890"
        /// becomes "12345678". An absent value, or any exception, returns "".
        /// </summary>
        public static string GetUserPin(string deviceNum)
        {
            try
            {
                string encryptPin = GetRegistryData(Microsoft.Win32.Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (encryptPin != "")
                {
                    return NorvoBex.ComFunction.Decrypt3DES(encryptPin, deviceNum.PadRight(8, '0').Substring(0, 8));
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
        /// Opens the subkey with write access and reads one value. A subkey that does not exist
        /// returns "". A value that does not exist also returns "", because calling ToString on
        /// null throws and that exception is swallowed.
        /// </summary>
        public static string GetRegistryData(Microsoft.Win32.RegistryKey root, string subkey, string name)
        {
            string registrydata = "";
            Microsoft.Win32.RegistryKey registry = root.OpenSubKey(subkey, true);
            if (registry != null)
            {
                try
                {
                    registrydata = registry.GetValue(name).ToString();
                }
                catch (Exception)
                {

                }
            }
            return registrydata;
        }
    }
}
