/*
 * Implements the CommonCA operations for a USB key reached through the NetONEX COM certificate
 * objects. These operations load the signing and encryption certificates, read their fields, sign
 * and verify with PKCS#1, seal and open data envelopes, and check the key PIN. CAInit creates the
 * COM object that HuncaGetBuffer later asks for a buffered PIN, so it must run before any call
 * that needs a PIN for a non-RSA certificate. CertInit fills the shared Signcrtx and Encrycrtx
 * fields once, and the getters read those cached fields. SignData, GetDecryptSK and the key path
 * of GetEncryptSK reload their certificate on each call. The EpClient methods return browser
 * script and object tags that repeat the same steps on the client page.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Collections.Generic;
using  System.Text;
using AxHWNJPOSTILLib;
using NetONEX;
using System.Security.Cryptography.X509Certificates;

namespace NorvoBex.CYRATOR
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [System.Obsolete("作废，具体咨询CA组")]
    class CYRATORImp : CommonCA
    {
        //动态链接程序集对象
        NetONEX.CertificateX Signcrtx = null;
        /// <summary>
        /// Encryption certificate; Signcrtx above is the signing one. EncryCertInit fills it, and
        /// so do the key paths of GetEncryptSK and GetDecryptSK, which overwrite it on every call.
        /// CAClose sets both back to null, so the next CertInit loads them again.
        /// </summary>
        NetONEX.CertificateX Encrycrtx = null;
        /// <summary>
        /// Base64 helper that DataVerify, GetEncryptSK and GetDecryptSK each replace with a new
        /// instance before using it, so no encoding state carries over between calls.
        /// </summary>
        NetONEX.Base64XClass b64x = null;

        /// <summary>
        /// GetProgID hands out this same array instance on every call, so a caller that writes into
        /// it changes what later callers receive.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// Late-bound COM object created by CAInit. HuncaGetBuffer calls it through reflection, and
        /// while CAInit has not succeeded it is null, so IGetBuffer.GetType() throws a
        /// NullReferenceException.
        /// </summary>
        object IGetBuffer;

        public override int CAType()
        {
            return 108;
        }


        ///// 获取Ukey密码
        public String HuncaGetBuffer()
        {
            // The buffered PIN is read first and stored in the field, then the error report. A
            // report of "-1" with an empty buffer is the only case that prompts the user. A report
            // of "-3" logs a message and returns "", though pin keeps the buffer value. Any other
            // report returns the buffer as it is, even when empty.
            pin = IGetBuffer.GetType().InvokeMember("GetGolBuffer", System.Reflection.BindingFlags.InvokeMethod, null, IGetBuffer, new object[] { }).ToString();
            string res = IGetBuffer.GetType().InvokeMember("GetErrorReport", System.Reflection.BindingFlags.InvokeMethod, null, IGetBuffer, new object[] { }).ToString();
            if (res == "-1" && pin == "")
            {
                // ShowDialog blocks until the password form closes; its passText is then cached in
                // pin, so later calls that find an empty buffer prompt again rather than reuse it.
                frmPassWord frmPassWord = new frmPassWord();
                frmPassWord.ShowDialog();
                pin = frmPassWord.passText;
                return pin;
            }
            else if (res == "-3")
            {
                ShowLog("未知错误，请确保UKey已经插入计算机！");
                return "";
            }
            return pin;
        }
        /// <summary>
        /// Shared across calls: HuncaGetBuffer writes it, and SignData and GetDecryptSK store their
        /// result in it again before assigning UserPIN.
        /// </summary>
        string pin = "";

        #region 程序集版本

        public override String[] GetProgID()
        {
            return ProgIDS;
        }
        #endregion

        #region 通用方法新增20140930
        /// <summary>
        /// Looks for the signing certificate with key usage 32, crypto interface 3 and an issuer
        /// substring filter. When Load reports exactly one match, that match is taken without a
        /// prompt. Any other count, zero included, opens the selection dialog, and Quiet = 1 is set
        /// only on a certificate chosen there.
        /// </summary>
        public void SignCertInit()
        {
            CertificateCollectionXClass colx = new CertificateCollectionXClass();
            colx.CF_KeyUsage = 32;
            colx.CryptoInterface = 3;
            colx.CF_Issuer_Contains = "湖南";
            if (colx.Load() == 1)
            {
                Signcrtx = colx.GetAt(0);
            }
            else
            {
                Signcrtx = colx.SelectCertificateDialog();
                Signcrtx.Quiet = 1;
            }
        }

        /// <summary>
        /// Same lookup as SignCertInit, with key usage 16. GetEncryptSK and GetDecryptSK repeat
        /// this filter inline, so a change to the filter has to be made in all three places.
        /// </summary>
        public void EncryCertInit()
        {
            CertificateCollectionXClass colx = new CertificateCollectionXClass();
            colx.CF_KeyUsage = 16;
            colx.CryptoInterface = 3;
            colx.CF_Issuer_Contains = "湖南";
            if (colx.Load() == 1)
            {
                Encrycrtx = colx.GetAt(0);
            }
            else
            {
                Encrycrtx = colx.SelectCertificateDialog();
                Encrycrtx.Quiet = 1;
            }
        }

        /// 驱动初始化
        public override int CAInit(int CAType)
        {
            try
            {
                // Creates the COM object that backs IGetBuffer from its class id. Failing to
                // create it is logged and returns 0, and success returns 1; nothing else is
                // prepared here.
                Type t = Type.GetTypeFromCLSID(new Guid(@"EA40E81A-7930-42AE-A2AB-53E335D76557"));
                IGetBuffer = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// 页面关闭函数
        public override void CAClose()
        {
            // Only the certificate and Base64 references are dropped. IGetBuffer and the cached
            // pin stay as they are, so a later CertInit reloads both certificates while
            // HuncaGetBuffer keeps working without a new CAInit.
            Signcrtx = null;
            Encrycrtx = null;
            b64x = null;
        }

        /// 证书初始化
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {

            try
            {

                // Each certificate loads only while its field is null, so repeated calls reuse the
                // cached ones. If SignCertInit throws, EncryCertInit is not reached; the error is
                // logged and 0 is returned.
                if (Signcrtx == null)
                {
                    SignCertInit();
                }
                if (Encrycrtx == null)
                {
                    EncryCertInit();
                }

                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA证书初始化异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// 获取数字证书序列号
        public override String GetCertSN()
        {
            try
            {
                // Reads the cached signing certificate. When CertInit has not run, or CAClose
                // cleared the field, the null access is caught and "" comes back;
                // GetCertValidDate, GetCertDN and GetCertConext behave the same way.
                return Signcrtx.SerialNumber;

            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// 获取数字证书用户名
        public override String GetCertUnitName()
        {


            try
            {
                // The client script's ClientSignCertCN cuts at lastIndexOf("G=") and the first ",
                // ", while this cuts at the first "G=" and the first ",". Both give the same name
                // only when the subject holds a single "G=" part.
                String Name = Signcrtx.Subject.Substring(Signcrtx.Subject.IndexOf("G="));
                int commaIndex = Name.IndexOf(",");
                // The value after "G=" runs up to the first comma, and the first two characters
                // are the "G=" prefix. Example: Name "G=AB, CN=X" gives commaIndex = 4, so Substring(2,
                // 2) = "AB". If there is no comma, or no "G=", Substring throws and the catch
                // returns "".
                return Name.Substring(2, commaIndex - 2);
            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// 获取数字证书有效期
        public override String GetCertValidDate()
        {
            try
            {
                // Returned as the component formats the expiry time; it is not parsed or converted
                // here.
                return Signcrtx.NotAfterSystemTime;

            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// 获取数字证书颁发者
        public override String GetCertDN(String WhichDN)
        {

            try
            {
                return Signcrtx.Issuer;

            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// 获取数字证书签名证书
        public override String GetCertConext()
        {

            try
            {
                // Content is the certificate text that CreateCertificateBase64 accepts back, as
                // the client Encrypt script does. This is the form DataVerify expects in strCer.
                return Signcrtx.Content;

            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// Signature sign
        public override String SignData(String strData, short nDigest)
        {
            try
            {
                // The signing certificate is reloaded on every call, so it follows the key that is
                // plugged in now.
                SignCertInit();

                // A PIN is fetched and assigned only for non-RSA certificates; RSA certificates
                // sign without UserPIN being set here. HuncaGetBuffer may open the password dialog
                // at this point.
                if (Signcrtx.Algorithm != "RSA")
                {
                    pin = HuncaGetBuffer();
                    Signcrtx.UserPIN = pin;
                }
            // The data is signed as given, and the returned string is the signature value that
            // DataVerify takes as StrDs. Any failure is logged together with the original text and
            // returns "".
            String scontext = Signcrtx.PKCS1String(strData).ToString();
            return scontext;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA签名异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// 签名验证
        public override String DataVerify(String strOrgData, String strCer, String StrDs, short nDigest, String strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The signer certificate is rebuilt from strCer, and StrDs is verified against the
                // Base64 encoding of strOrgData. A PKCS1Verify result of 0 maps to "1", and any
                // other result or an exception maps to "0". For example, a tampered original gives
                // a non-zero result, so "0".
                CertificateCollectionXClass Certificatex = new CertificateCollectionXClass();
                NetONEX.CertificateX verifyCrtx = Certificatex.CreateCertificateBase64(strCer);

                b64x = new Base64XClass();

                if (verifyCrtx.PKCS1Verify(StrDs, b64x.EncodeString(strOrgData)) == 0)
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
                WriteLog(LogLevel.Error, "HNYYCA验签异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs); return "0";
            }
        }

        //服务器验签
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {

                return "0";

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CYRATOR 服务器验签失败，异常为：" + ex.ToString() + ex.Message + Environment.NewLine + "CYRATOR 错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// 获取证书公钥
        public override String GetCertEncrypt()
        {
            try
            {
                // Reads the cached encryption certificate, which may have been replaced by a later
                // GetEncryptSK or GetDecryptSK call. A null field returns "" through the catch.
                return Encrycrtx.Content;

            }

            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// 使用证书公钥加密
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            // The certificate source depends on whether strCertPath names an existing file: a file
            // uses that certificate, and anything else uses the key's encryption certificate. A
            // null or empty path makes File.Exists false, so it takes the key path.
            string result = "";

            //判断文件存在不存在
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tHNYYCA使用软证书加密");
                    // The PEM header and footer lines and all CR/LF are removed, so only the
                    // Base64 body reaches CreateCertificateBase64. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes "MIIB".
                    String certdir = System.IO.File.ReadAllText(@strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    certdir = certdir.Replace("\r", "");
                    certdir = certdir.Replace("\n", "");

                    b64x = new Base64XClass();

                    CertificateCollectionXClass colx = new CertificateCollectionXClass();
                    NetONEX.CertificateX fileCrtx = colx.CreateCertificateBase64(certdir);
                    // The data is Base64-encoded before EnvSeal, and GetDecryptSK undoes this with
                    // EnvOpen followed by DecodeString.
                    result = fileCrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HNYYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                //根据Key中的公钥信息加密
                try
                {
                    // Repeats the EncryCertInit lookup and stores the result in the shared
                    // Encrycrtx field, so after this call GetCertEncrypt reports this
                    // certificate's content.
                    ShowLog("\tHNYYCA使用CA锁加密");
                    CertificateCollectionX colx = new CertificateCollectionXClass();
                    b64x = new Base64XClass();
                    colx.CF_KeyUsage = 16;
                    colx.CryptoInterface = 3;
                    colx.CF_Issuer_Contains = "湖南";
                    if (colx.Load() == 1)
                    {
                        Encrycrtx = colx.GetAt(0);
                    }
                    else
                    {
                        Encrycrtx = colx.SelectCertificateDialog();
                        Encrycrtx.Quiet = 1;
                    }
                    result = Encrycrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HNYYCA读Key加密异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            // Both error paths have already returned ""; reaching this line means EnvSeal produced
            // the result.
            return result;
        }

        /// 解密
        public override String GetDecryptSK(String strData)
        {
            try
            {
                // The encryption certificate is reloaded on every call. For non-RSA certificates a
                // PIN is set, and EnvOpen yields the Base64 text that GetEncryptSK sealed. For
                // example, GetEncryptSK("abc") seals EncodeString("abc"), and here EnvOpen returns
                // that text and DecodeString gives back "abc".
                string result = "";
                CertificateCollectionX colx = new CertificateCollectionXClass();
                b64x = new Base64XClass();
                colx.CF_KeyUsage = 16;
                colx.CryptoInterface = 3;
                colx.CF_Issuer_Contains = "湖南";

                if (colx.Load() == 1)
                {
                    Encrycrtx = colx.GetAt(0);
                }
                else
                {
                    Encrycrtx = colx.SelectCertificateDialog();
                    Encrycrtx.Quiet = 1;
                }

                // When HuncaGetBuffer returns "" (report "-3"), UserPIN is set to an empty string
                // before EnvOpen runs.
                if (Encrycrtx.Algorithm != "RSA")
                {
                    pin = HuncaGetBuffer();
                    Encrycrtx.UserPIN = pin;
                }
                string cipherData = Encrycrtx.EnvOpen(strData);


                result = b64x.DecodeString(cipherData);


                return result;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA数据解密异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #endregion

        #region 美化九评方法
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder strvbscript = new StringBuilder();
            return strvbscript;
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder strvbscript = new StringBuilder();

            // Each AppendLine adds one script statement or one BelreLixObj.prototype function. The
            // globals declared first are shared by every function, and InitClientCert's null
            // checks depend on them starting as null. The script SignCertInit and EncryCertInit
            // set OEM = 2 where the C# code sets CryptoInterface. They alert and return false when
            // Load finds nothing, and they set Quiet on the chosen certificate in both the
            // single-match and dialog cases.
            strvbscript.AppendLine("var Signcrtx = null; var Encrycrtx= null;var colx=''; var b64x ='';var obj ='';var id = '';var info = ''; ");
            // Appends " GMT" to the given time text so Date parses it as UTC, then formats it as
            // local date and time.
            strvbscript.AppendLine(@"function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");

            //signCert
            strvbscript.AppendLine(@"BelreLixObj.prototype.SignCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.OEM = 2; colx.CF_Issuer_Contains = '湖南'; var max = colx.Load(); if (max < 1) {  alert(""对不起，未能获取到数字证书！""); return false; } else if(max==1) {  Signcrtx = colx.GetAt(0); } else Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet  = 1;return true;}");
            //encryCert
            strvbscript.AppendLine(@"BelreLixObj.prototype.EncryCertInit =function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.OEM = 2; colx.CF_Issuer_Contains = '湖南'; var max = colx.Load(); if (max < 1) {  alert(""对不起，未能获取到数字证书！""); return false; } else if(max==1) {  Encrycrtx = colx.GetAt(0); } else Encrycrtx = colx.SelectCertificateDialog();Encrycrtx.Quiet = 1;return true;}");
            //initParam
            strvbscript.AppendLine(@"BelreLixObj.prototype.SignInit = function (){ b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }");
            //InitClientCert
            strvbscript.AppendLine(@"BelreLixObj.prototype.InitClientCert = function () { try{  var rtn = false ;if(Signcrtx==null) { rtn = this.SignCertInit(); if(!rtn) return false;}if(Encrycrtx ==null) {rtn = this.EncryCertInit(); if(!rtn) return false;}return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // These getters copy their value into a page field found through $$ and also return
            // it. Any exception goes to ThrowEx with a message about the key.
            strvbscript.AppendLine(@"BelreLixObj.prototype.ClientSignCertSN = function () { try{ var rtn = Signcrtx.SerialNumber;$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
            // Example: the subject "CN=X, G=AB, O=Y" gives str1 "G=AB, O=Y" and numb1 = 4, so
            // substring(2, 4) = "AB". An empty result raises an alert but is still written and
            // returned.
            strvbscript.AppendLine(@"BelreLixObj.prototype.ClientSignCertCN = function () { try{ var numb = Signcrtx.Subject.lastIndexOf('G='); var str1 = Signcrtx.Subject.substring(numb); var numb1 = str1.indexOf(', ');var rtn = str1.substring(2, numb1); $$('[PID]CN').value=rtn; if (rtn.length==0) alert(""获取单位名称失败！"");  return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
            strvbscript.AppendLine(@"BelreLixObj.prototype.SignCert = function () { try{ var rtn = Signcrtx.Content; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
            strvbscript.AppendLine(@"BelreLixObj.prototype.EncCert = function () { try{ var rtn = Encrycrtx.Content;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
            // Two leading letters are stripped from the key serial. For example, "AB123" becomes
            // "123", while "1A23" stays as it is. GetDeviceNum in C# reads the same value without
            // this step.
            strvbscript.AppendLine(@"BelreLixObj.prototype.DeviceNum = function () { try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER'); var rtn1 = ''; if(rtn.match(/^([a-z]|[A-Z]){2}/)!=null){ rtn1 = rtn.substring(2);}else{ rtn1 = rtn;} $$('[PID]DeviceNum').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
            strvbscript.AppendLine(@"BelreLixObj.prototype.CertSubjectKeyID = function () { try{ var rtn = Encrycrtx.GetExtensionString(""2.5.29.14"", 0).replace(new RegExp(' ','g'),''); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
            strvbscript.AppendLine(@"BelreLixObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,''); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
            strvbscript.AppendLine(@"BelreLixObj.prototype.CertYouXiaoQi = function () { try{  var rtn = Signcrtx.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The client version sets the PIN whenever the buffer is non-empty, whatever the
            // algorithm. It also stores both the original and the signature in page fields.
            strvbscript.AppendLine(@"BelreLixObj.prototype.SignData = function (OrgData) { try{$$('[PID]OrgData').value=OrgData; var Pin = this.HuncaGetBuffer();if(Pin !='')Signcrtx.UserPIN = Pin; var rtn = Signcrtx.PKCS1String(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            //VerifyData
            strvbscript.AppendLine(@"BelreLixObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var Signcrtx_temp = colx.CreateCertificateBase64(SingCerInfo); return Signcrtx_temp.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
            //Encrypt
            strvbscript.AppendLine(@"BelreLixObj.prototype.Encrypt = function(OrgData) { try{ this.EncryCertInit(); b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            //Decrypt
            strvbscript.AppendLine(@"BelreLixObj.prototype.Decrypt = function(JiaMiData) { try{ this.EncryCertInit(); colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load();var Pin = this.HuncaGetBuffer();if(Pin !='') Encrycrtx.UserPIN = Pin; var cipherData = Encrycrtx.EnvOpen(JiaMiData);var rtn =''; if (cipherData.length!=0) rtn = b64x.DecodeString(cipherData);return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            strvbscript.AppendLine(@"BelreLixObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Loads the certificates first, checks pwd against the signing certificate, and on
            // success caches it as UserPIN on both certificates, returning 1. Otherwise it returns
            // 0.
            strvbscript.AppendLine(@"BelreLixObj.prototype.CheckPin = function (pwd) { try{ this.InitClientCert(); var rtn = this.HuncaVariyPassword(Signcrtx,pwd); if(rtn) {Signcrtx.UserPIN = pwd;Encrycrtx.UserPIN = pwd;return 1};return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            //IGetBuffer
            strvbscript.AppendLine(@"BelreLixObj.prototype.HuncaGetBuffer = function (){ var userPin; userPin = $$('IGetBuffer').GetGolBuffer(); var rtn = $$('IGetBuffer').GetErrorReport(); if(rtn == 0 && userPin =='' ){return ''; }  return userPin; }");
            //IVariyPassword
            strvbscript.AppendLine(@"BelreLixObj.prototype.HuncaVariyPassword = function(gc,userPin){var pinRes,algo;if(userPin == null || userPin == ''){alert('Ukey密码不能为空，请重新输入！');return false;}if(userPin.length <4 || userPin.length>16){alert('密码在4~16长度之间，请重新输入！'); return false; }gc.Quiet = 1;try{pinRes = gc.VerifyPin(userPin);}catch (e){alert('控件版本版本过低，请更新驱动!'); return false;}algo = gc.Algorithm;  if (algo == 'RSA' && pinRes == -1) {alert('UKey密码不正确，请输入正确的密码！可使用客户端验证密码功能获取Ukey剩余次数！');return false;}if (algo == 'RSA' && pinRes > 0) {alert('UKey密码不正确，请输入正确的密码,还剩' + pinRes + '次重试机会！');return false;}if (algo != 'RSA' && pinRes == -1) {alert('UKey密码已经被锁死，请联系管理员进行解锁操作');return false;}if (algo != 'RSA' && pinRes > 0) {alert('UKey密码不正确，请输入正确的密码,还剩' + pinRes + '次重试机会！'); return false; }return true;}");
            // The script HuncaGetBuffer never prompts; it returns the buffered PIN or "".
            // HuncaVariyPassword rejects empty passwords and lengths outside 4 to 16 before it
            // calls VerifyPin. It then reads results the way CheckUserPin does, with -1 or a
            // positive count meaning rejection, and shows a different message for each algorithm.
            return strvbscript;
        }

        public override StringBuilder EpClientObj()
        {
            // The ids netonex, DJAx and IGetBuffer are the names the EpClientJS script looks up
            // through $$, so renaming either side breaks those lookups. The IGetBuffer class id is
            // the one CAInit creates.
            StringBuilder strvbscript = new StringBuilder();
            //netonex
            strvbscript.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            //DJAx
            strvbscript.AppendLine("<object classid='clsid:EC31B0F3-9A21-4859-ABA9-11A35EFE6379' height='0' width='0' id='DJAx'></object>");
            //IGetBuffer
            strvbscript.AppendLine("<object classid='clsid:EA40E81A-7930-42AE-A2AB-53E335D76557' height='0' width='0' id='IGetBuffer'></object>");
            return strvbscript;

        }
        public override string EpClientAxdName()
        {
            return "";
        }

        #endregion
        /// <summary>
        /// CA类型（1：个人证书 2：企业证书 3：个人代表企业证书 4：工商注册号 5：个人身份证号）
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 密码校验
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            // Works with the same component late-bound through reflection. The component is
            // created outside the try, so a failure to create it reaches the caller rather than
            // returning 2.
            object netOnex = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(@"EC336339-69E2-411A-8DE3-7FF7798F8307")));
            object certobj = null, certs = null;

            try
            {
                certs = netOnex.GetType().InvokeMember("CreateCertificateCollectionXInstance", System.Reflection.BindingFlags.InvokeMethod, null, netOnex, new object[] { });
                certs.GetType().InvokeMember("CF_KeyUsage", System.Reflection.BindingFlags.SetProperty, null, certs, new object[] { 32 });
                certs.GetType().InvokeMember("OEM", System.Reflection.BindingFlags.SetProperty, null, certs, new object[] { 2 });
                certs.GetType().InvokeMember("CF_Issuer_Contains", System.Reflection.BindingFlags.SetProperty, null, certs, new object[] { "湖南" });
                // Load gives the match count. Zero returns 0 without a prompt, unlike
                // SignCertInit, which opens the dialog. One match takes index 0, and several open
                // the selection dialog.
                int max = Convert.ToInt32(certs.GetType().InvokeMember("Load", System.Reflection.BindingFlags.InvokeMethod, null, certs, new object[] { }).ToString());
                if (max < 1)
                {
                    return 0;
                }
                else if (max == 1)
                {
                    certobj = certs.GetType().InvokeMember("GetAt", System.Reflection.BindingFlags.InvokeMethod, null, certs, new object[] { 0 });
                }
                else
                {
                    certobj = certs.GetType().InvokeMember("SelectCertificateDialog", System.Reflection.BindingFlags.InvokeMethod, null, certs, new object[] { });
                }

                certobj.GetType().InvokeMember("Quiet", System.Reflection.BindingFlags.SetProperty, null, certobj, new object[] { 1 });
                int pinRes;
                try
                {
                    // An exception from VerifyPin returns 0 without logging, whereas other
                    // exceptions in this method are logged and return 2.
                    pinRes = Convert.ToInt32(certobj.GetType().InvokeMember("VerifyPin", System.Reflection.BindingFlags.InvokeMethod, null, certobj, new object[] { strPwd }).ToString());
                }
                catch (Exception)
                {
                    return 0;
                }

                string algo = certobj.GetType().InvokeMember("Algorithm", System.Reflection.BindingFlags.GetProperty, null, certobj, new object[] { }).ToString();


                // Both algorithms reject -1 and any positive count, so 1 is returned only for 0 or
                // a negative value other than -1. For example, pinRes 3 gives 0 and pinRes 0 gives
                // 1.
                if (algo == "RSA" && pinRes == -1)
                {
                    return 0;
                }

                if (algo == "RSA" && pinRes > 0)
                {
                    return 0;
                }

                if (algo != "RSA" && pinRes == -1)
                {
                    return 0;
                }

                if (algo != "RSA" && pinRes > 0)
                {
                    return 0;
                }

                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                certobj = null;
                certs = null;
                netOnex = null;
            }
        }


        /// <summary>
        /// 获取设备唯一编号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // The ActiveX wrapper is initialized between BeginInit and EndInit and is parented to
            // a new Form that is never shown before it is queried. It returns the raw serial, so
            // any two-letter prefix is kept.
            AxHWNJPostil wnj = new AxHWNJPostil();
            wnj.BeginInit();
            try
            {
                Form fm = new Form();
                fm.Controls.Add(wnj);
                wnj.EndInit();
                string ukid = wnj.GetValue("GET_KEY_SERIALNUMBER");
                wnj.Dispose();
                return ukid;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNYYCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "HNYYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                wnj = null;
            }
        }


        /// <summary>
        /// 获取证书类型（暂时只有KEY和软证书的区分）
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }


        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, filled with fixed Base64 sample values for the
            // original data, the certificate and the signature. Callers can change the returned
            // map without affecting later calls.
            Dictionary<string, string> map = new Dictionary<string, string>
          {
              { "数据原文", "MQ==" },
              { "数据公钥", "MIIEnzCCBEOgAwIBAgIIaeIAnwACgXcwDAYIKoEcz1UBg3UFADCBkjELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCea5luWNl+ecgTESMBAGA1UEBwwJ6ZW/5rKZ5biCMTYwNAYDVQQKDC3muZbljZfnnIHmlbDlrZforqTor4HmnI3liqHkuK3lv4PmnInpmZDlhazlj7gxDjAMBgNVBAsMBUhVTkNBMRMwEQYDVQQDDApIVU5BTkNBU00yMB4XDTE2MTAyMDE2MDAwMFoXDTE3MTAyMTE1NTk1OVowgbExETAPBgNVBAEMCDMyMDU4Mi0xMREwDwYDVQQMDAgzMjA1ODItMTELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCea5luWNl+ecgTEPMA0GA1UECgwG5rWL6K+VMQ8wDQYDVQQLDAbmtYvor5UxHzAdBgNVBCoMFua1i+ivleeUqOaLm+agh+S7o+eQhkExJTAjBgNVBAMMHOa1i+ivleeUqOaLm+agh+S7o+eQhkE1ODQyNzEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATLy9bVW51chLYMQBk8N8qduSZWp83LO8B1iYDWllDvJbeqMMuQHL1duEAO41sG+5CYKgmrn3F8kb2LExGMhEs8o4ICXjCCAlowDAYDVR0TBAUwAwEBADAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwCwYDVR0PBAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDAOBggqgRyGnHEBAQQCNTcwEgYGKoEcCwcDBAgzMjA1ODItMTAfBgNVHSMEGDAWgBQURKJyObq6dUjvB3QA3TUH16eDaTCB4AYDVR0fBIHYMIHVMIHSoIHPoIHMhoGWbGRhcDovLzYxLjE4Ny4xMTUuMTcyOjM4OS9DTj1IVU5BTkNBU00yLENOPUhVTkFOQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89SFVOQ0E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50hjFsZGFwOi8vNjEuMTg3LjExNS4xNzI6Mzg5L2Rvd25sb2FkL0hVTkFOQ0FTTTIuY3JsMIHDBggrBgEFBQcBAQSBtjCBszCBlAYIKwYBBQUHMAKGgYdsZGFwOi8vNjEuMTg3LjExNS4xNzI6Mzg5L0NOPUhVTkFOQ0FTTTIsQ049SFVOQU5DQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89SFVOQ0E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwGgYIKwYBBQUHMAKGDkhVTkFOQ0FTTTIuY2VyMB0GA1UdDgQWBBRiONBrgWhqViLLyJEAsoqnE1s9hTAMBggqgRzPVQGDdQUAA0gAMEUCIFgmu7vLE6HPmAQa39g/jm4K/6yyo2SKiOSBrnkNf21NAiEAvCg0wEFXQZzS2DRo/gbIHvn8SXOtwr/FEIMsJzVHbl0=" },
              { "数据签名值", "MEQCIAHf5CnyD6NMdLfmfhCAqMAYXQ560oIJpBW37dtka0EaAiBiGylO8CD5ZuDoUEHsWVUCk2bgpDZo3reGK/wZX6fe7g==" }
          };
            return map;
        }

        /// <summary>
        /// 校验设备类型（密码校验次数）
        /// </summary>
        /// <returns></returns>
        public override int CheckPinLevel()
        {
            return 2;
        }
    }
}
