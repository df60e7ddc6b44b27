/*
 * Reads a hardware key's signing and encryption certificates through a COM certificate control
 * that is called only by late-bound reflection. With them it signs, verifies, envelope-encrypts
 * and decrypts data, and it also emits the browser script and object tags that repeat the same
 * logic in the page. One collection object, certs_obj, is created by CAInit; InitSignCer and
 * InitEncCer set its filters, load it and cache the single matching certificate in Signcert or
 * EncCert, and most getters call these lazily when the cache is null. The PIN lives in a static
 * field shared by every instance: it is prompted through frmPassWord when empty and cleared after
 * a failed operation or a change of certificate serial. Server-side verification posts form data
 * to a URL read from configuration.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Text;

namespace NorvoBex.HBHRCA
{
    /// <summary>
    /// Adapter registered under the fixed type code below. Apart from CheckUserPin and
    /// GetDeviceNum, every method that touches certs_obj expects CAInit to have created it first;
    /// otherwise the reflection call fails on null and the method logs and returns its failure
    /// value, or throws where there is no catch.
    /// </summary>
    class HBHRCAImp : CommonCA
    {
        /// <summary>
        /// Returned as is by GetProgID, so callers receive this same array instance.
        /// </summary>
        private string[] ProgIDS = new string[] { "iSignatureManage.SignatureManageCtrl", "iWebPDF.PDFReader", "CSVS_C_SDK.1" };
        /// <summary>
        /// Certificate collection control. CAInit and CheckUserPin create it, CAClose sets it to
        /// null, and GetDeviceNum swaps it temporarily. InitSignCer and InitEncCer reconfigure this
        /// one object, so they overwrite each other's filter settings.
        /// </summary>
        private object certs_obj = null;
        /// <summary>
        /// Cached signing certificate returned by GetAt(0). Null means not yet loaded, or dropped
        /// after a failed signature so that the next call reloads it.
        /// </summary>
        private object Signcert = null;
        /// <summary>
        /// Certificate built from caller-supplied base64 in DataVerify; each call overwrites it and
        /// CAClose leaves it as is.
        /// </summary>
        private object SigncertVerify = null;
        /// <summary>
        /// Cached encryption certificate used by GetEncryptSK, GetCertEncrypt and GetDecryptSK;
        /// null means it must be loaded again.
        /// </summary>
        private object EncCert = null;

        /// <summary>
        /// PIN shared by every instance because it is static. Null or empty makes SignData and
        /// GetDecryptSK show the password dialog; a failed operation or a changed certificate
        /// serial resets it to empty.
        /// </summary>
        public static string strPin;
        /// <summary>
        /// Serial of the signing certificate used by the last SignData call; a different serial on
        /// a later call clears strPin so the user is asked again.
        /// </summary>
        public static string sign;
        /// <summary>
        /// Same role as sign, but for the encryption certificate in GetDecryptSK.
        /// </summary>
        public static string encCertSn;
        /// <summary>
        /// Within this class it is only ever set to false, after a failed signature.
        /// </summary>
        public static bool isSetPin;
        /// <summary>
        /// Within this class it is only ever set to false, in the GetDecryptSK catch path.
        /// </summary>
        public static bool isSetPinEnc;
        /// <summary>
        /// Becomes true when a loaded certificate reports the rsa algorithm together with the
        /// provider name literal checked in SignData and GetDecryptSK; nothing in this class sets
        /// it back to false.
        /// </summary>
        public static bool bIsHHRSA = false;

        /// <summary>
        /// Constant type code identifying this adapter to the base class.
        /// </summary>
        public override int CAType()
        {
            return 117;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The CAType argument is ignored. Creates the control from its CLSID and returns 1; any
        /// failure, such as an unregistered class making Activator.CreateInstance throw, is logged
        /// and returns 0 with certs_obj left unchanged.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type objType;
                objType = Type.GetTypeFromCLSID(new Guid("18201FEF-1AC1-4900-8862-5EC6154BB307"));
                certs_obj = Activator.CreateInstance(objType);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBHRCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the object references. The static PIN, the serial fields and bIsHHRSA
        /// survive, so the next session still sees them.
        /// </summary>
        public override void CAClose()
        {
            certs_obj = null;
            EncCert = null;
            Signcert = null;
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public override string CheckKey()
        {
            return null;
        }

        /// <summary>
        /// Selects the encryption certificate, identified by the key-usage value 0x10, trying SM2
        /// first and RSA second. If exactly one certificate matches, it is cached. With more than
        /// one, a message is shown and EncCert keeps whatever it held before. Only when both
        /// algorithms find nothing is EncCert set to null. Exceptions from the control propagate to
        /// the caller.
        /// </summary>
        public void InitEncCer()
        {
            certs_obj.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
            certs_obj.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, certs_obj, new object[] { 0x10 });
            certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null, certs_obj, new object[] { "sm2" });
            certs_obj.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, certs_obj, null);

            // Size is read again in each branch, so every comparison makes a separate late-bound
            // call on the loaded collection.
            if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size", BindingFlags.GetProperty, null, certs_obj, new object[] { })) == 1)
            {
                EncCert = certs_obj.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
            }
            else if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size", BindingFlags.GetProperty, null, certs_obj, new object[] { })) > 1)
            {
                // EncCert is not assigned here, so an earlier cached certificate, or null, stays
                // in place.
                ShowLog("插入多把key！！！");
            }
            else
            {
                // No SM2 match: all three filter properties are set again before the second Load,
                // with only the algorithm changed to rsa.
                certs_obj.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
                certs_obj.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, certs_obj, new object[] { 0x10 });
                certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null, certs_obj, new object[] { "rsa" });
                certs_obj.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, certs_obj, null);
                if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size", BindingFlags.GetProperty, null, certs_obj, new object[] { })) == 1)
                {
                    EncCert = certs_obj.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
                }
                else if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size", BindingFlags.GetProperty, null, certs_obj, new object[] { })) > 1)
                {
                    ShowLog("插入多把key！！！");
                }
                else
                {
                    // Neither algorithm matched; the explicit null lets callers test for a missing
                    // certificate.
                    ShowLog("未识别到key内证书！！！");
                    EncCert = null;
                }
            }

        }

        /// <summary>
        /// Same two-step search as InitEncCer, but with key usage 0x20, and the result goes to
        /// Signcert. The GetCert* methods and SignData call it whenever Signcert is null. Because
        /// it reconfigures the shared certs_obj, the filters that InitEncCer set do not survive
        /// this call.
        /// </summary>
        public void InitSignCer()
        {
            certs_obj.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
            certs_obj.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, certs_obj, new object[] { 0x20 });
            certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null, certs_obj, new object[] { "sm2" });
            certs_obj.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, certs_obj, null);
            if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size", BindingFlags.GetProperty, null, certs_obj, new object[] { })) == 1)
            {
                Signcert = certs_obj.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
            }
            else if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size", BindingFlags.GetProperty, null, certs_obj, new object[] { })) > 1)
            {
                // Several matching certificates: Signcert is left as it was, which may be null.
                ShowLog("插入多把key！！！");
            }
            else
            {
                // Retry with the rsa algorithm after the SM2 load found nothing.
                certs_obj.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
                certs_obj.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, certs_obj, new object[] { 0x20 });
                certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null, certs_obj, new object[] { "rsa" });
                certs_obj.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, certs_obj, null);

                if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size", BindingFlags.GetProperty, null, certs_obj, new object[] { })) == 1)
                {
                    Signcert = certs_obj.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
                }
                else if (Convert.ToInt32(certs_obj.GetType().InvokeMember("Size", BindingFlags.GetProperty, null, certs_obj, new object[] { })) > 1)
                {
                    ShowLog("插入多把key！！！");
                }
                else
                {
                    ShowLog("未识别到key内证书！！！");
                    Signcert = null;
                }
            }
        }

        /// <summary>
        /// CertType and both certificate strings are ignored. Only the certificates that are not
        /// cached yet are loaded, so an already cached pair is never reloaded here.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                if (EncCert == null)
                {
                    InitEncCer();
                }

                // Returns 1 only when both certificates are present; for example, a key holding
                // only a signing certificate gives 0.
                if (Signcert == null || EncCert == null)
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBHRCA证书初始化异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// If InitSignCer leaves Signcert null, the property read throws a null reference, which is
        /// logged and turned into an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                return Signcert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, Signcert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBHRCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Derives a unit name from the issuer and FriendlyName. The issuer's first comma-separated
        /// part is split on '=', so "CN=X,O=Y" yields "X". If that equals the literal, the second
        /// '@' field of FriendlyName is returned. Otherwise, when the issuer contains the marker
        /// substring, FriendlyName "041@A@B" yields "B" and "A@B" also yields "B". In every other
        /// case the whole FriendlyName is returned. Too few fields throw IndexOutOfRangeException,
        /// which is logged, and the method returns "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                string IssusS = Signcert.GetType().InvokeMember("Issuer", BindingFlags.GetProperty, null, Signcert, null).ToString();
                if (IssusS.Split(',')[0].Split('=')[1] == "CFCA ACS SM2 OCA31")
                {
                    return Signcert.GetType().InvokeMember("FriendlyName", BindingFlags.GetProperty, null, Signcert, null).ToString().Split('@')[1];
                }
                else
                {
                    if (IssusS.IndexOf("CFCA") > -1)
                    {
                        object tempObj = Signcert.GetType().InvokeMember("FriendlyName", BindingFlags.GetProperty, null, Signcert, null);
                        // FriendlyName values that start with "041" carry one extra leading field,
                        // so the third part is taken instead of the second.
                        if (tempObj.ToString().StartsWith("041"))
                        {
                            return tempObj.ToString().Split('@')[2];
                        }
                        return tempObj.ToString().Split('@')[1];
                    }
                    else
                    {
                        return Signcert.GetType().InvokeMember("FriendlyName", BindingFlags.GetProperty, null, Signcert, null).ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBHRCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the string form of NotAfterSystemTime exactly as the control reports it; it is
        /// not parsed into a date here.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                return Signcert.GetType().InvokeMember("NotAfterSystemTime", BindingFlags.GetProperty, null, Signcert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBHRCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not consulted; the signing certificate's Issuer string is returned for any
        /// argument.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                return Signcert.GetType().InvokeMember("Issuer", BindingFlags.GetProperty, null, Signcert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBHRCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's Content property as text; the page script reads the
        /// same property in SignCert.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                return Signcert.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, Signcert, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBHRCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signs strData with the key's signing certificate through PKCS1String. First it makes
        /// sure a certificate is loaded and that its serial matches the last one used. It then
        /// prompts for a PIN if none is cached, applies the PIN and signs. nDigest is not used. Any
        /// failure returns an empty string. Signature failures also drop Signcert and the PIN, so
        /// the next call reloads the certificate and asks the user again.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (Signcert == null)
                {
                    InitSignCer();
                }
                // First signature in the process: remember the serial, then reload the
                // certificate.
                if (sign == null)
                {
                    sign = Signcert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, Signcert, null).ToString();
                    InitSignCer();
                }
                // Serial changed. Example: sign is "01"; a failed signature nulled Signcert; a new
                // key with serial "02" is loaded at the top of this method. The mismatch clears
                // strPin, reloads the certificate and stores "02", so the dialog below is shown.
                if (!string.Equals(sign, Signcert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, Signcert, null).ToString()))
                {
                    strPin = "";
                    InitSignCer();
                    sign = Signcert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, Signcert, null).ToString();
                }
                string AlgName = Signcert.GetType().InvokeMember("Algorithm", BindingFlags.GetProperty, null, Signcert, null).ToString();
                string Name = Signcert.GetType().InvokeMember("ProviderName", BindingFlags.GetProperty, null, Signcert, null).ToString();
                // Records that the selected certificate is an RSA one from the named provider;
                // nothing else in this method reads the flag.
                if (AlgName.ToLower().Equals("rsa") && Name.Equals("HHUK JDZY CSP V3.0"))
                {
                    bIsHHRSA = true;
                }
                // The dialog is modal; whatever its passText holds afterwards becomes the shared
                // PIN for later signing and decryption.
                if ((strPin == "") || (strPin == null))
                {
                    frmPassWord fp = new frmPassWord();
                    fp.ShowDialog();
                    strPin = fp.passText;
                }
                if (Signcert != null)
                    Signcert.GetType().InvokeMember("UserPIN", BindingFlags.SetProperty, null, Signcert, new object[] { strPin });  //签名时需要你用户输入个人信息
                try
                {
                    object o = Signcert.GetType().InvokeMember("PKCS1String", BindingFlags.InvokeMethod, null, Signcert, new object[] { strData });
                    // A null or empty signature counts as failure, for example after a wrong PIN.
                    // Clearing the cache and the PIN makes the next call start again from loading
                    // and prompting.
                    if ((o == null) || (o.ToString() == ""))
                    {
                        Signcert = null;
                        strPin = "";
                        isSetPin = false;
                        return "";
                    }

                    return o.ToString();
                }
                catch (Exception)
                {
                    // An exception from the control is handled the same way as an empty signature.
                    Signcert = null;
                    strPin = "";
                    isSetPin = false;
                    return "";
                }
            }
            catch (Exception ex)
            {
                // The original text is written to the log along with the error.
                WriteLog(LogLevel.Error, "HBHRCA签名异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies a signature against a base64 certificate supplied by the caller. The control's
        /// PKCS1Verify takes the signature first and the original data second. A control result of
        /// "0" maps to "1" (valid); any other result, or any exception, gives "0". The digest,
        /// address, port and server flag parameters are not used. Note that the convention is the
        /// reverse of DataVerifyOnServer, where "0" means success.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                SigncertVerify = certs_obj.GetType().InvokeMember("CreateCertificateBase64", BindingFlags.InvokeMethod, null, certs_obj, new object[] { strCer });
                object temp = SigncertVerify.GetType().InvokeMember("PKCS1Verify", BindingFlags.InvokeMethod, null, SigncertVerify, new object[] { StrDs, strOrgData });
                if (temp.ToString() == "0")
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
                WriteLog(LogLevel.Error, "HBHRCA验签异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Asks a remote service to verify a signature and returns "0" on success or "1" otherwise.
        /// An AppSettings value of "PASS" skips the request and returns "0". A missing setting
        /// makes VerifyUrl null; the Equals call then throws and the method returns "1". If Cer
        /// cannot be parsed as a certificate, the exception also gives "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string CaType = "";
                var VerifyUrl = ConfigurationManager.AppSettings["CAVerifyURL"];
                if (VerifyUrl.Equals("PASS"))
                {
                    return "0";
                }

                X509Certificate2 cert2 = new X509Certificate2(Encoding.UTF8.GetBytes(Cer));
                // caType is "1" when the issuer contains the checked marker and empty otherwise.
                if (cert2.Issuer.Contains("HBCA"))
                {
                    CaType = "1";
                }
                // Each value is escaped because the body is form-encoded. Example: the base64 text
                // "a+b=" becomes "a%2Bb%3D"; left unescaped, the '+' would be read back as a
                // space.
                OrgDate = Uri.EscapeDataString(OrgDate);
                Cer = Uri.EscapeDataString(Cer);
                Ds = Uri.EscapeDataString(Ds);
                string post_data = "jyptCode=PLATFORM_CODE_PLACEHOLDER&srcStr=" + OrgDate + "&signStr=" + Ds + "&cert=" + Cer + "&caType=" + CaType;
                string sendresult = RequestWebAPI(VerifyUrl,post_data);
                // The response is tested with substring checks, not parsed. Any body that contains
                // both "0" and "success" anywhere counts as verified, for example
                // {"code":0,"msg":"success"}.
                if (sendresult.Contains("0") && sendresult.Contains("success"))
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
                WriteLog(LogLevel.Error, "HBHRCA服务器验签异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Sends a synchronous form POST and returns the whole response body decoded as UTF-8.
        /// Every exception is rethrown, including the WebException that GetResponse raises for
        /// timeouts and error statuses; DataVerifyOnServer catches them and returns "1".
        /// </summary>
        public static string RequestWebAPI(string url, string sendData)
        {
            string result = "";
            try
            {
                #region  请求数据
                WebRequest request = WebRequest.Create(url);
                request.Method = "POST";
                // The 5000 ms limit applies to opening the request stream and to waiting for the
                // response.
                request.Timeout = 5000;
                request.ContentType = "application/x-www-form-urlencoded;charset=UTF-8";
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(sendData);
                Stream sendStream = null;
                // Empty or null data sends the POST without writing a body.
                if (!string.IsNullOrEmpty(sendData))
                {
                    sendStream = request.GetRequestStream();
                    sendStream.Write(bytes, 0, bytes.Length);
                    sendStream.Close();
                }
                #endregion

                #region 获取ResponseStream=>文字内容
                Stream datastream = request.GetResponse().GetResponseStream();
                StreamReader objReader = new StreamReader(datastream, System.Text.Encoding.UTF8);
                result = objReader.ReadToEnd();
                #endregion

                #region 关闭
                objReader.Close();
                objReader.Dispose();
                if (sendStream != null)
                {
                    sendStream.Dispose();
                }
                datastream.Close();
                datastream.Dispose();
                #endregion
            }
            catch (Exception)
            {
                throw;
            }
            return result;
        }

        /// <summary>
        /// Loads the encryption certificate if it is not cached and returns its Content. A missing
        /// certificate throws a null reference, which is logged and returned as "".
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (EncCert == null)
                {
                    InitEncCer();
                }
                return EncCert.GetType().InvokeMember("Content", BindingFlags.GetProperty, null, EncCert, new object[] { }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBHRCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Envelope-encrypts strData with EnvSeal. When strCertPath names an existing file, that
        /// file's PEM certificate is used. Otherwise the key's own encryption certificate is used.
        /// Either way, failures inside the encryption are logged and give an empty string.
        /// InitEncCer runs in both branches when EncCert is null, even though the file branch seals
        /// with the certificate built from the file.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            ShowLog("软证书路径:" + strCertPath);
            string result = "";
            if (File.Exists(strCertPath))
            {
                if (EncCert == null)
                {
                    InitEncCer();
                }
                // Example: "-----BEGIN CERTIFICATE-----\r\nMIIB...\r\n-----END CERTIFICATE-----"
                // first loses both markers; the following Replace calls then drop the CR and LF,
                // leaving the bare base64 "MIIB...".
                string strpath = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", ""); ;
                ShowLog("加密证书公钥:" + strpath);
                strpath = strpath.Replace("\r", "");
                strpath = strpath.Replace("\n", "");
                try
                {
                    // A file containing only the markers and line breaks is empty at this point.
                    // It is then read again with only the markers removed, so its line breaks are
                    // kept.
                    if ((strpath == "") || (strpath == null))                    
                    {
                        InitEncCer();
                        strpath = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", ""); ;
                    }
                    ShowLog("加密证书公钥1:" + strpath);
                    // The filter properties are set on certs_obj before CreateCertificateBase64
                    // builds a certificate object from the base64 text.
                    certs_obj.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
                    certs_obj.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, certs_obj, new object[] { 0x10 });
                    certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null, certs_obj, new object[] { "rsa" });
                    object lpDisp = certs_obj.GetType().InvokeMember("CreateCertificateBase64", BindingFlags.InvokeMethod, null, certs_obj, new object[] { strpath });
                    result = lpDisp.GetType().InvokeMember("EnvSeal", BindingFlags.InvokeMethod, null, lpDisp, new object[] { strData }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "HBHRCA证书公钥加密异常：" + e.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + e.StackTrace);
                    result = "";
                }
            }
            else
            {
                try
                {
                    // No certificate file: seal with the encryption certificate read from the key.
                    if (EncCert == null)
                    {
                        InitEncCer();
                    }
                    string sn = EncCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, EncCert, new object[] { }).ToString();
                    result = EncCert.GetType().InvokeMember("EnvSeal", BindingFlags.InvokeMethod, null, EncCert, new object[] { strData }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "HBHRCA读Key加密异常：" + e.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + e.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Decrypts an envelope with the key's encryption certificate, following the same serial
        /// check and PIN prompt pattern as SignData. The loading, serial comparison and prompting
        /// steps sit outside the try block, so exceptions there reach the caller instead of
        /// returning "". The control is put into Quiet mode before EnvOpen.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            if (EncCert == null)
            {
                InitEncCer();
            }
            // The first decryption records the serial and reloads, mirroring the first-signature
            // path in SignData.
            if (encCertSn == null)
            {
                encCertSn = EncCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, EncCert, null).ToString();
                InitEncCer();
            }
            // A different serial means another key was inserted; the PIN is cleared and the serial
            // replaced, so the dialog is shown again.
            if (!string.Equals(encCertSn, EncCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, EncCert, null).ToString()))
            {
                strPin = "";
                InitEncCer();
                encCertSn = EncCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, EncCert, null).ToString();
            }
            string AlgName = EncCert.GetType().InvokeMember("Algorithm", BindingFlags.GetProperty, null, EncCert, null).ToString();
            string Name = EncCert.GetType().InvokeMember("ProviderName", BindingFlags.GetProperty, null, EncCert, null).ToString();
            if (AlgName.ToLower().Equals("rsa") && Name.Equals("HHUK JDZY CSP V3.0"))
            {
                bIsHHRSA = true;
            }
            if ((strPin == "") || (strPin == null))
            {
                frmPassWord fp = new frmPassWord();
                fp.ShowDialog();
                strPin = fp.passText;
            }
            // GetCertEncrypt runs InitEncCer again when the certificate is still missing.
            if (EncCert == null)
            {
                GetCertEncrypt();
            }
            if (EncCert != null)
            {
                EncCert.GetType().InvokeMember("UserPIN", BindingFlags.SetProperty, null, EncCert, new object[] { strPin });  //解密敏感数据时需要你用户输入个人信息
            }
            try
            {
                string sn = EncCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, EncCert, new object[] { }).ToString();
                EncCert.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, EncCert, new object[] { 1 });
                object o = EncCert.GetType().InvokeMember("EnvOpen", BindingFlags.InvokeMethod, null, EncCert, new object[] { strData });
                // Empty or null output triggers one retry. The PIN is cleared, the control is
                // reloaded with the rsa filter, GetAt(0) is taken without checking Size, and that
                // certificate's EnvOpen result is returned directly.
                if ((o == null) || (o.ToString() == ""))
                {
                    //解密失败后清除控件,让控件重新加载
                    EncCert = null;
                    strPin = "";
                    certs_obj.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
                    certs_obj.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, certs_obj, new object[] { 0x10 });
                    certs_obj.GetType().InvokeMember("CF_CertAlg", BindingFlags.SetProperty, null, certs_obj, new object[] { "rsa" });
                    certs_obj.GetType().InvokeMember("Load", BindingFlags.InvokeMethod, null, certs_obj, null);
                    EncCert = certs_obj.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod, null, certs_obj, new object[] { 0 });
                    return EncCert.GetType().InvokeMember("EnvOpen", BindingFlags.InvokeMethod, null, EncCert, new object[] { strData }).ToString();

                }

                return o.ToString();
            }
            catch (Exception)
            {
                // On an exception the signing cache and the PIN are reset and an empty string is
                // returned.
                Signcert = null;
                strPin = "";
                isSetPinEnc = false;
                return "";
            }
        }
        /// <summary>
        /// 页面用户自定义输入框时启用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // The script depends on the page's $$ lookup, the EpCaObj prototype and the ThrowEx
            // function. It uses the control placed by EpClientObj under the id certs_obj. With
            // UseCustomLayOut the functions only return values. Otherwise they also write each
            // value into a page field whose id begins with the [PID] token.
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                //公共代码 标准nok
                sb.AppendLine("var Signcert =null; var EncCert=null;var EncCertZBR=null;");//全局定义
                // In this layout InitClientCert only reports success; the certificates load lazily
                // on first use.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //签名
                sb.AppendLine("function InitSignCer(){ $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x20; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); if($$('certs_obj').Size==1){ Signcert = $$('certs_obj').GetAt(0); } else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x20; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load();  if($$('certs_obj').Size==1){ Signcert = $$('certs_obj').GetAt(0);}else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！');Signcert=null;}}}");

                //加解密
                sb.AppendLine("function InitEncCer(){ $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); if($$('certs_obj').Size==1){ EncCert = $$('certs_obj').GetAt(0); }else if($$('certs_obj').Size>1){alert('插入多把key！！！');} else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load();  if($$('certs_obj').Size==1){ EncCert = $$('certs_obj').GetAt(0); }else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！');EncCert=null;}}}");

                //兼容指标人解密
                sb.AppendLine("function InitEncCerZBR(){ $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); if($$('certs_obj').Size==1){ EncCertZBR = $$('certs_obj').GetAt(0);}else if($$('certs_obj').Size>1){alert('插入多把key！！！');} else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load(); if($$('certs_obj').Size==1){ EncCertZBR = $$('certs_obj').GetAt(0); } else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！'); EncCertZBR=null; }}}");


                //公共代码 标准ok
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if(Signcert==null) InitSignCer();return Signcert.SerialNumber; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//获取序列号
                // Mirrors GetCertUnitName, except that the issuer is split on 'CN=' and the marker
                // test is lastIndexOf(...)>0. That test is false when the marker sits at position
                // 0, whereas the C# IndexOf check is true there.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(Signcert==null) InitSignCer();var rtn = ''; if(Signcert.Issuer.split(',')[0].split('CN=')[1] == 'CFCA ACS SM2 OCA31'){return Signcert.FriendlyName.split('@')[1]; }else if(Signcert.Issuer.lastIndexOf('CFCA')>0){if(Signcert.FriendlyName.substring(0,3)=='041'){return Signcert.FriendlyName.split('@')[2];}else{return Signcert.FriendlyName.split('@')[1];}}else{return Signcert.FriendlyName ;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//获取CN
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(Signcert==null) InitSignCer(); return Signcert.Content;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");//签名证书公钥
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ if(EncCert==null) InitEncCer(); return EncCert.Content; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");//加密证书公钥
                // In this layout the key serial comes straight from GetKeySN, without the
                // interface and Quiet switching used in the other layout.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ return $$('certs_obj').GetKeySN(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//设备唯一标识符
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(EncCert==null) InitEncCer();return EncCert.SubjectUniqueIdPrintable; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");//使用者密钥标识符
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(Signcert==null) InitSignCer();return Signcert.NotAfterSystemTime; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");//有效期
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('KG_HADR_FACE').ReadSignature(); }catch(ex){ThrowEx('读取签章信息出现异常!');}}");//签章信息
                // An empty signature makes the script reload the signing certificate and sign once
                // more; the second result is returned whatever it is.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ if(Signcert==null) InitSignCer(); var signdata = Signcert.PKCS1String(OrgData); var rtn = ''; if(signdata!='') return signdata; else{InitSignCer(); return Signcert.PKCS1String(OrgData);} }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");//签名
                // true when PKCS1Verify returns 0, the same success value DataVerify checks.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return $$('certs_obj').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");//验签
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(EncCert==null) InitEncCer(); return EncCert.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");//证书加密
                // Decryption tries three certificates in turn. First the cached one; if that
                // returns empty, a forced rsa reload taking GetAt(0); if that is also empty, a
                // full InitEncCer, whose result is returned as is.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { try{if(EncCert==null) InitEncCer(); var enc = EncCert.EnvOpen(JiaMiData);if(enc== ''|| enc == undefined){$$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load(); EncCert = $$('certs_obj').GetAt(0);var encr = EncCert.EnvOpen(JiaMiData);if(encr == ''|| encr == undefined){InitEncCer();return EncCert.EnvOpen(JiaMiData);}else{ return encr;}}else{return enc;}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");//证书解密
                // EncCertZBR has its own cache. An empty result clears it so the next call reloads
                // it from the key.
                sb.AppendLine("EpCaObj.prototype.DecryptZBR = function (JiaMiData) { try{ if(EncCertZBR==null) InitEncCerZBR(); var rtn = EncCertZBR.EnvOpen(JiaMiData); if(rtn!='') return rtn; else{ EncCertZBR = null; return ''; }}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");//证书解密兼容指标人
                // Checks the password by setting it on both certificates and signing the probe
                // text '111'. An empty signature clears both PINs and returns 0; a signature
                // returns 1.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''|| pwd == null){ return 0;}if(Signcert==null) InitSignCer(); Signcert.UserPIN = pwd; if(EncCert==null) InitEncCer();EncCert.UserPIN = pwd;if(Signcert.PKCS1String('111') == ''|| Signcert.PKCS1String('111') ==null){Signcert.UserPIN ='';EncCert.UserPIN = ''; return 0;}else{return 1;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");//密码缓存
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(Signcert==null) InitSignCer(); return Signcert.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");//颁发机构
                // Reads the extension string at the quoted OID, index 0, from the signing
                // certificate.
                sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ if(Signcert==null) InitSignCer(); return Signcert.GetExtensionString(\"1.2.86.11.7.3\", 0);}catch(ex){ThrowEx('读取组织机构代码证信息出现异常，请检查锁是否插好!');}}");//证书中扩展的组织机构代码证
            }
            else
            {
                //公共代码 标准nok
                sb.AppendLine("var Signcert =null; var EncCert=null;var EncCertZBR=null;var temppwd='';");//全局定义
                // This layout resets the cached password and loads both certificates as soon as
                // InitClientCert is called.
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ temppwd='';InitSignCer();InitEncCer();return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //签名
                sb.AppendLine("function InitSignCer(){Signcert =null; $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x20; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); if($$('certs_obj').Size==1){ Signcert = $$('certs_obj').GetAt(0); } else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x20; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load();  if($$('certs_obj').Size==1){ Signcert = $$('certs_obj').GetAt(0);}else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！');Signcert=null;}}}");

                //加解密
                sb.AppendLine("function InitEncCer(){EncCert=null; $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); if($$('certs_obj').Size==1){ EncCert = $$('certs_obj').GetAt(0); }else if($$('certs_obj').Size>1){alert('插入多把key！！！');} else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load();  if($$('certs_obj').Size==1){ EncCert = $$('certs_obj').GetAt(0); }else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！');EncCert=null;}}}");

                //兼容指标人解密
                sb.AppendLine("function InitEncCerZBR(){ $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'sm2'; $$('certs_obj').Load(); if($$('certs_obj').Size==1){ EncCertZBR = $$('certs_obj').GetAt(0);}else if($$('certs_obj').Size>1){alert('插入多把key！！！');} else { $$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load(); if($$('certs_obj').Size==1){ EncCertZBR = $$('certs_obj').GetAt(0); } else if($$('certs_obj').Size>1){alert('插入多把key！！！');}else {alert('未识别到key内证书！'); EncCertZBR=null; }}}");

                //公共代码 标准ok
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ if(Signcert==null) InitSignCer();var rtn = Signcert.SerialNumber; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//获取序列号
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ if(Signcert==null) InitSignCer();var rtn = ''; if(Signcert.Issuer.split(',')[0].split('CN=')[1] == 'CFCA ACS SM2 OCA31'){rtn =Signcert.FriendlyName.split('@')[1]; }else if(Signcert.Issuer.lastIndexOf('CFCA')>0){if(Signcert.FriendlyName.substring(0,3)=='041'){rtn =Signcert.FriendlyName.split('@')[2];}else{rtn =Signcert.FriendlyName.split('@')[1];}}else{rtn =Signcert.FriendlyName ;} $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//获取CN
                sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ if(Signcert==null) InitSignCer(); var rtn = Signcert.Content; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");//签名证书公钥
                sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ if(EncCert==null) InitEncCer(); var rtn = EncCert.Content; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");//加密证书公钥
                // Mirrors GetDeviceNum. In Quiet mode it tries interface 2 and then 1 with
                // GetKeySNEx, falls back to GetKeySN if that throws, and switches Quiet back to 0
                // afterwards.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{if(Signcert==null) InitSignCer();$$('certs_obj').CryptoInterface = 2;$$('certs_obj').Quiet = 1;var rtn = '';try{rtn = $$('certs_obj').GetKeySNEx(); if(rtn==null||rtn ==''){$$('certs_obj').CryptoInterface = 1;rtn = $$('certs_obj').GetKeySNEx();}}catch(ex){$$('certs_obj').CryptoInterface = 2;rtn = $$('certs_obj').GetKeySN(); if(rtn==null||rtn ==''){$$('certs_obj').CryptoInterface = 1;rtn = $$('certs_obj').GetKeySN();}}$$('certs_obj').Quiet = 0;$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//设备唯一标识符
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ if(EncCert==null) InitEncCer();var rtn = EncCert.SubjectUniqueIdPrintable; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");//使用者密钥标识符
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ if(Signcert==null) InitSignCer();var rtn = Signcert.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");//有效期
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('KG_HADR_FACE').ReadSignature(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");//签章信息
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData;if(Signcert==null) InitSignCer(); var signdata = Signcert.PKCS1String(OrgData); var rtn = ''; if(signdata!='') rtn = signdata; else{InitSignCer(); rtn =Signcert.PKCS1String(OrgData);} $$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");//签名
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ return $$('certs_obj').CreateCertificateBase64(SingCerInfo).PKCS1Verify(SinInfo, OrgData)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");//验签
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) { try{ if(EncCert==null) InitEncCer(); return EncCert.EnvSeal(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");//证书加密
                // Adds an early empty-string return for missing input. Before the last attempt it
                // also reapplies the password that CheckPin cached in temppwd.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { if(JiaMiData == ''|| JiaMiData == undefined || JiaMiData ==null) return '';try{if(EncCert==null)InitEncCer(); var enc = EncCert.EnvOpen(JiaMiData);if(enc== ''|| enc == undefined){$$('certs_obj').CryptoInterface = 1; $$('certs_obj').CF_KeyUsage = 0x10; $$('certs_obj').CF_CertAlg = 'rsa';$$('certs_obj').Load(); EncCert = $$('certs_obj').GetAt(0);var encr = EncCert.EnvOpen(JiaMiData);if(encr == ''|| encr == undefined){InitEncCer();if(temppwd!=''&&temppwd!=undefined)EncCert.UserPIN = temppwd;encr = EncCert.EnvOpen(JiaMiData);if(encr == ''|| encr == undefined)return '';return encr;}else{ return encr;}}else{return enc;}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");//证书解密
                sb.AppendLine("EpCaObj.prototype.DecryptZBR = function (JiaMiData) { try{ if(EncCertZBR==null) InitEncCerZBR(); var rtn = EncCertZBR.EnvOpen(JiaMiData); if(rtn!='') return rtn; else{ EncCertZBR = null; return ''; }}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");//证书解密兼容指标人
                // Reloads both certificates before the probe signature and stores the password in
                // temppwd only when the probe succeeds, so Decrypt can reapply it later.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''|| pwd == null){ return 0;} InitSignCer(); Signcert.UserPIN = pwd; InitEncCer();EncCert.UserPIN = pwd;if(Signcert.PKCS1String('111') == ''|| Signcert.PKCS1String('111') ==null){Signcert.UserPIN ='';EncCert.UserPIN = '';temppwd=''; return 0;}else{temppwd =pwd; return 1;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");//密码缓存
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(Signcert==null) InitSignCer(); return Signcert.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");//颁发机构
                sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ if(Signcert==null) InitSignCer(); return Signcert.GetExtensionString(\"1.2.86.11.7.3\", 0);}catch(ex){ThrowEx('读取组织机构代码证信息出现异常，请检查锁是否插好!');}}");//证书中扩展的组织机构代码证
            }
            return sb;
        }
        /// <summary>
        /// 在页面放置对象,请在IE中运行如下示例代码，看能否正确执行!!!
        /// </summary>
        /// <returns>需要放到页面的对象</returns>
        public override StringBuilder EpClientObj()
        {
            // The certs_obj tag uses the same CLSID that CAInit instantiates, and its id is the
            // name the script looks up. KG_HADR_FACE is the object QianZhangInfo reads from.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");//签章
            sb.AppendLine("<object classid='clsid:18201FEF-1AC1-4900-8862-5EC6154BB307' height='0' width='0' id='certs_obj' ></object>");//签名、加解密
            return sb;
        }


        /// <summary>
        /// 通过JS调用时启用
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Always returns an empty builder.
            return new StringBuilder();

        }



        public override string EpClientAxdName()
        {
            // Always returns an empty string.
            return "";
        }

        public override string ZhengShuType()
        {
            // Constant "2", returned for any state.
            return "2";
        }
        /// <summary>
        /// 验证PIN码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns>0表示密码错误 1表示验证成功 2表示验证失败,检查驱动是否安装</returns>
        public override int CheckUserPin(string strPwd)
        {
            // The new control is created outside the try block, so a creation failure throws to
            // the caller instead of returning 2. It replaces certs_obj, so both certificates are
            // reloaded from the fresh instance.
            Type objType;
            objType = Type.GetTypeFromCLSID(new Guid("18201FEF-1AC1-4900-8862-5EC6154BB307"));
            certs_obj = Activator.CreateInstance(objType);
            try
            {
                // The password becomes the shared PIN before it is checked, and a failed check
                // leaves it there.
                strPin = strPwd;//全局pin赋值
                InitSignCer();
                InitEncCer();
                Signcert.GetType().InvokeMember("UserPIN", BindingFlags.SetProperty, null, Signcert, new object[] { strPwd });
                Signcert.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, Signcert, new object[] { 1 });
                EncCert.GetType().InvokeMember("UserPIN", BindingFlags.SetProperty, null, EncCert, new object[] { strPwd });
                // The probe signature over "111" decides the result: null or empty gives 0. A
                // missing certificate throws on the property calls above, which gives 2.
                object o = Signcert.GetType().InvokeMember("PKCS1String", BindingFlags.InvokeMethod, null, Signcert, new object[] { "111" });
                if ((o == null) || (o.ToString() == ""))
                {
                    return 0;
                }

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBHRCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 判断软硬证
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Always 1 for this adapter.
            return 1;
        }

        /// <summary>
        /// 获取硬证唯一标识符
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Keeps the current control so the finally block can restore it; the identifier is
            // read from a fresh control in Quiet mode. If Signcert is null, InitSignCer runs
            // against this fresh control. The GetKeySNEx calls try interface 2 first and interface
            // 1 second. If either throws, the same order is repeated with GetKeySN.
            object previous = certs_obj;
            string hardid = "";
            try
            {
                Type objType;
                objType = Type.GetTypeFromCLSID(new Guid("18201FEF-1AC1-4900-8862-5EC6154BB307"));
                certs_obj = Activator.CreateInstance(objType);
                certs_obj.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
                if (Signcert == null)
                {
                    InitSignCer();
                }
                try
                {
                    certs_obj.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, certs_obj, new object[] { 2 });//用户证书(硬证)
                    hardid = certs_obj.GetType().InvokeMember("GetKeySNEx", BindingFlags.InvokeMethod, null, certs_obj, null).ToString();
                    // An empty identifier from interface 2 leads to a second read with interface
                    // 1.
                    if (hardid == null || hardid == "")
                    {
                        certs_obj.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
                        hardid = certs_obj.GetType().InvokeMember("GetKeySNEx", BindingFlags.InvokeMethod, null, certs_obj, null).ToString();
                    }
                }
                catch (Exception)
                {
                    // GetKeySNEx threw, possibly from a null result hitting ToString, so the older
                    // GetKeySN is tried in the same interface order.
                    certs_obj.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, certs_obj, new object[] { 2 });
                    hardid = certs_obj.GetType().InvokeMember("GetKeySN", BindingFlags.InvokeMethod, null, certs_obj, null).ToString();
                    if (hardid == null || hardid == "")
                    {
                        certs_obj.GetType().InvokeMember("CryptoInterface", BindingFlags.SetProperty, null, certs_obj, new object[] { 1 });
                        hardid = certs_obj.GetType().InvokeMember("GetKeySN", BindingFlags.InvokeMethod, null, certs_obj, null).ToString();
                    }
                }
                return hardid;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HBHRCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HBHRCA错误堆栈为：" + ex.StackTrace);
                // Besides logging, a modal message box is shown before returning an empty string.
                MessageBox.Show("未安装驱动或者驱动有异常!");
                return "";
            }
            finally
            {
                // Runs on both success and failure, so callers keep their original certs_obj while
                // the fresh instance is dropped.
                certs_obj = previous;
            }
        }

        public override string CheckCert()
        {
            // Always reports "1" without inspecting any certificate.
            return "1";
        }

        /// <summary>
        /// 自定义电子签名签名示例
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary on each call, holding three fixed base64 sample strings
            // keyed by labels for the original text, the certificate and the signature value; none
            // of them is derived from the inserted key.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("数据原文", "MQ==");
            signInfo.Add("数据公钥", "MIIDXjCCAwKgAwIBAgIFQIVDFVIwDAYIKoEcz1UBg3UFADBcMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRswGQYDVQQDDBJDRkNBIEFDUyBTTTIgT0NBMzEwHhcNMTgwMTIzMDgwNTE4WhcNMTkwMTIzMDgwNTE4WjCBkjELMAkGA1UEBhMCQ04xFzAVBgNVBAoMDkNGQ0EgQUNTIE9DQTMxMRAwDgYDVQQLDAdIQlNHR1pZMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMT0wOwYDVQQDDDRIQlNHR1pZQOWbveazsOa1i+ivlTIwMTgwMTIzQTJAWjQyMDUwMDIwMTgwMTIzQTAwMkAxMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEgWk4plWWG+EwdnLy+/VlI06nLRwjYqmZJpXQNKTpUlUWAhULRdr9WHMr9pJmhN59AQbtE4Cizr/q7/nDKTMHMKOCAXYwggFyMGwGCCsGAQUFBwEBBGAwXjAoBggrBgEFBQcwAYYcaHR0cDovL29jc3AuY2ZjYS5jb20uY24vb2NzcDAyBggrBgEFBQcwAoYmaHR0cDovL2NybC5jZmNhLmNvbS5jbi9vY2EzMS9vY2EzMS5jZXIwHwYDVR0jBBgwFoAUCNjRJsRIfZzsrJjp8X9iuYDOqUUwDAYDVR0TAQH/BAIwADBIBgNVHSAEQTA/MD0GCGCBHIbvKgEEMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDsGA1UdHwQ0MDIwMKAuoCyGKmh0dHA6Ly9jcmwuY2ZjYS5jb20uY24vb2NhMzEvU00yL2NybDgwLmNybDAOBgNVHQ8BAf8EBAMCBsAwHQYDVR0OBBYEFEu7nXpE/HEliPqzd2G4p7w0FjkbMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDAMBggqgRzPVQGDdQUAA0gAMEUCIBTZmJLJueumC9vn14OwTr9wnYQ3y3OEueRxIS6Cr15vAiEAslt9t5A2BLlukENBgEAii6PH/H7RvgFeFBmFmt+YiC8=");
            signInfo.Add("数据签名值", "MEUCICZGe7j1Y3hPYmqfj7Kyg6Ha/mYd1L4mU2Pcq1dr4KbmAiEAkIeHAiJiz6jBobMvesY04897rNzCA7G6YtEMXOfA+zY=");
            return signInfo;
        }
    }
}
