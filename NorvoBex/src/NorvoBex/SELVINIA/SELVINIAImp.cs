/*
 * Wraps a COM certificate control behind the CommonCA interface so the rest of the program can
 * sign, verify, envelope-encrypt and decrypt with a USB key's signing and encryption certificates.
 * Certificates are found by key-usage value (32 for signing, 16 for encryption) plus an issuer
 * substring filter. When exactly one matches it is taken; otherwise the control's selection dialog
 * is shown. The chosen certificates go into the Signcrtx and Encrycrtx fields, which most getters
 * read. PIN-protected operations go through checkPin, which reloads both certificates, may take
 * the PIN from an encrypted registry value keyed by the device number, falls back to a password
 * dialog, and caches the accepted PIN until CAClose. The class also emits the browser-side script
 * and object tags that repeat the same selection and PIN flow inside a page.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NetONEX;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using log4net;

using hebca;
using System.Runtime.InteropServices;
using System.Web;


using Alvorio.Ebpu.Api;
using System.IO;
using System.Text.RegularExpressions;

namespace NorvoBex.SELVINIA
{
    /// <summary>
    /// Most public members catch their own exceptions, log them and return an empty string, "0"/"1"
    /// or a numeric code instead, so callers must check return values rather than expect
    /// exceptions.
    /// </summary>
    class SELVINIAImp :CommonCA
    {
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that GetUserPin reads; each value under it is named by a
        /// device number and holds a 3DES-encrypted PIN for that key.
        /// </summary>
        public static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";

        /// <summary>
        /// Returned unchanged by GetProgID; nothing in this class writes to it.
        /// </summary>
        private String[] ProgIDS = new String[] { "", "" };
        /// <summary>
        /// Cached PIN shared by checkPin, CheckUserPin, SignData and GetDecryptSK. It is cleared on
        /// every failed check, dialog cancel or caught exception, and by CAClose, so the next
        /// protected call prompts again.
        /// </summary>
        private string pin = "";

        /// <summary>
        /// Signing certificate (key usage 32) chosen by SignCertInit; read by the getters and
        /// replaced on every checkPin call.
        /// </summary>
        private CertificateX Signcrtx;
        /// <summary>
        /// Encryption certificate (key usage 16); reassigned by EncryCertInit, GetEncryptSK and
        /// GetDecryptSK, so GetCertEncrypt returns whichever of them ran last.
        /// </summary>
        private CertificateX Encrycrtx;
        /// <summary>
        /// Base64 helper, recreated inside each method that uses it rather than kept between calls.
        /// </summary>
        private Base64XClass b64x;
        /// <summary>
        /// COM instance created by CAInit from a fixed class ID.
        /// </summary>
        private object IGetBuffer;
        /// <summary>
        /// Holds the certificate rebuilt from the caller's text in DataVerify, kept apart from
        /// Signcrtx so verifying someone else's signature does not replace the user's own signing
        /// certificate.
        /// </summary>
        private CertificateX Signcrtx_temp;

        #region CA基本操作

        /// <summary>
        /// CA的基本情况；165=天威，164=鸿合，222=方正，162=其它
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 222;
        }

        /// <summary>
        /// 校验Ukey密码，并返回是否正确
        /// </summary>
        /// <param name="userpin"></param>
        /// <returns></returns>
        public bool HuncaVariyPassword(string userpin)
        {
            // Signcrtx is dereferenced here, before the empty-PIN check, so SignCertInit must have
            // run; a null Signcrtx throws out of this method uncaught.
            int pinRes = 0;
            string algo = Signcrtx.Algorithm;
            if (userpin == "")
            {
                MessageBox.Show("EP_Error:Ukey密码不能为空，请重新输入！");
                return false;
            }

            // Length bounds are inclusive: "123" is rejected, while "1234" and a 16-character PIN
            // go on to the key.
            if (userpin.Length < 4 || userpin.Length > 16)
            {
                MessageBox.Show("EP_Error:密码在4~16长度之间，请重新输入！");
                return false;
            }
            try
            {
                // VerifyPin is called through reflection, so a control that lacks the method
                // surfaces as an exception here, which is reported as an outdated driver.
                pinRes = Convert.ToInt32(Signcrtx.GetType().InvokeMember("VerifyPin", System.Reflection.BindingFlags.InvokeMethod, null, Signcrtx, new object[] { userpin }));
            }
            catch (Exception exs)
            {
                MessageBox.Show("EP_Error:控件版本版本过低，请更新驱动！" + exs.ToString());
                return false;
            }
            // The four checks read VerifyPin's result by algorithm. For RSA, -1 is a wrong PIN
            // without a count. For other algorithms, -1 means the key is locked. A positive value
            // is the number of retries left, e.g. 3 shows "3 retries left". Any other value,
            // including 0, falls through to true.
            if (algo == "RSA" && Convert.ToInt32(pinRes) == -1)
            {
                MessageBox.Show("EP_Error:UKey密码不正确，请输入正确的密码！可使用客户端验证密码功能获取Ukey剩余次数！");
                return false;
            }
            if (algo == "RSA" && Convert.ToInt32(pinRes) > 0)
            {
                MessageBox.Show("EP_Error:UKey密码不正确，请输入正确的密码,还剩" + pinRes + "次重试机会！");
                return false;
            }
            if (algo != "RSA" && Convert.ToInt32(pinRes) == -1)
            {
                MessageBox.Show("EP_Error:UKey密码已经被锁死，请联系管理员进行解锁操作");
                return false;
            }
            if (algo != "RSA" && Convert.ToInt32(pinRes) > 0)
            {
                MessageBox.Show("EP_Error:UKey密码不正确，请输入正确的密码,还剩" + pinRes + "次重试机会！");
                return false;
            }
            return true;
        }

        /// <summary>
        ///  验证密码
        /// </summary>
        /// <returns></returns>
        public  bool checkPin()
        {
            // Returns true only when a PIN has been verified against the freshly loaded signing
            // certificate, leaving that PIN in the pin field for the caller to hand to the
            // certificate.
            try
            {
                // Both certificates are reloaded on every call, so a key with several matching
                // certificates shows the selection dialog again each time.
                SignCertInit();
                EncryCertInit();
                string userpin = "";
                // Only under these two executables is the PIN pre-filled from the registry. The
                // registry result overwrites the cached PIN even when it comes back empty, which
                // then forces the dialog below.
                if (Application.ExecutablePath.Contains("DetectionTool2.exe") || Application.ExecutablePath.Contains("IPCCheckServer.exe"))
                {
                    userpin = GetUserPin(GetDeviceNum());
                    pin = userpin;

                }
                // A cached or registry PIN that verifies skips the dialog entirely and reaches the
                // final return true.
                if (pin != "" && pin != null)
                {
                    if (!HuncaVariyPassword(pin))
                    {
                        // A stored PIN that fails gets exactly one dialog retry; a second wrong
                        // entry clears the cache and returns false.
                        frmPassWord fmp = new frmPassWord();
                        fmp.ShowDialog();
                        userpin = fmp.passText;
                        // The dialog's exit marker is tested before the text, so closing the
                        // dialog counts as a cancel even if something was typed.
                        if (fmp.exit == "exit")
                        {
                            pin = "";
                            return false;
                        }
                        if (userpin == "")
                        {
                            pin = "";
                            MessageBox.Show("Ukey密码不能为空！");
                            return false;
                        }
                        if (HuncaVariyPassword(userpin))
                        {
                            pin = userpin;
                            return true;
                        }
                        else
                        {
                            pin = "";
                            MessageBox.Show("Ukey密码输入错误！");
                            return false;
                        }
                    }
                }
                else
                {
                    // With no PIN cached, the user is always asked, with the same single-attempt
                    // rules as the retry branch above.
                    frmPassWord fmp = new frmPassWord();
                    fmp.ShowDialog();
                    userpin = fmp.passText;
                    if (fmp.exit == "exit")
                    {
                        pin = "";
                        return false;
                    }
                    if (userpin == "")
                    {
                        pin = "";
                        MessageBox.Show("Ukey密码不能为空！");
                        return false;
                    }
                    if (HuncaVariyPassword(userpin))
                    {
                        pin = userpin;
                        return true;
                    }
                    else
                    {
                        pin = "";
                        MessageBox.Show("Ukey密码输入错误！");
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                 // Any exception, including one from certificate loading or the dialog, clears the
                 // PIN and returns false without logging.
                 pin = "";
                return false;
            }

        }
        /// <summary>
        /// 得到非接GP卡当前读卡器的编号， 用于识别多个非接GP卡
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // The field's own array is returned, so a caller that writes into it changes what
            // later calls see.
            return ProgIDS;
        }


        public void SignCertInit()
        {

            // Filters: key usage 32 selects signing certificates, and only certificates whose
            // issuer contains the given text are loaded.
            CertificateCollectionXClass colx = new CertificateCollectionXClass();
            colx.CF_KeyUsage = 32;
            colx.CryptoInterface = 3;
            colx.CF_Issuer_Contains = "数字认证";
            // Load returning exactly 1 takes index 0 directly. Any other count, including zero,
            // falls to the selection dialog. Quiet is set only on the dialog path; SignData sets
            // it itself before signing.
            if (colx.Load() == 1)
            {
                Signcrtx = (CertificateX)colx.GetAt(0);
                return;
            }
            Signcrtx = (CertificateX)colx.SelectCertificateDialog();
            Signcrtx.Quiet = 1;
        }
        public void EncryCertInit()
        {
            // Same selection rule as SignCertInit, with key usage 16 to pick the encryption
            // certificate.
            CertificateCollectionXClass colx = new CertificateCollectionXClass();
            colx.CF_KeyUsage = 16;
            colx.CryptoInterface = 3;
            colx.CF_Issuer_Contains = "数字认证";
            if (colx.Load() == 1)
            {
                Encrycrtx = (CertificateX)colx.GetAt(0);
                return;
            }
            Encrycrtx = (CertificateX)colx.SelectCertificateDialog();
            Encrycrtx.Quiet = 1;
        }

        /// <summary>
        /// 初始化CA
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Type.GetTypeFromCLSID does not fail for an unregistered class ID; the failure
                // shows up in CreateInstance, which is caught and turned into 0. The CAType
                // argument is not used.
                Type csInterfaceType = Type.GetTypeFromCLSID(new Guid("EA40E81A-7930-42AE-A2AB-53E335D76557"));
                IGetBuffer = Activator.CreateInstance(csInterfaceType);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNCSCA驱动初始化异常：" + e.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + e.StackTrace);
                return 0;

            }
        }

        /// <summary>
        ///  关闭CA
        /// </summary>
        public override void CAClose()
        {
            // Dropping the certificates and PIN means the next PIN-protected call reloads
            // certificates and prompts again. Signcrtx_temp and IGetBuffer are left as they are.
            Signcrtx = null;
            Encrycrtx = null;
            b64x = null;
            pin = "";
        }

        /// <summary>
        /// 初始化签名,加密证书
        /// </summary>
        /// <param name="CertType">证书类型</param>
        /// <param name="szSignCert">签名证书(16进制字符串)</param>
        /// <param name="szEncCert">加密证书(16进制字符串)</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // The type and certificate arguments are ignored; both certificates come from the key.
            // The result is 1 if both loads finish and 0 if either throws.
            try
            {
                SignCertInit();
                EncryCertInit();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNCSCA证书初始化异常：" + e.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书的证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // If CertInit or checkPin has not run, Signcrtx is null. The resulting exception
                // is caught and logged, and an empty string is returned; the same holds for the
                // other getters below.
                return Signcrtx.SerialNumber;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNCSCA证书获取序列号异常：" + e.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书的使用者单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                string UnitName = "";
                // For one exact issuer name, the unit is everything after the last "CN=" in the
                // subject, e.g. "..., CN=Acme" gives "Acme". Any other issuer goes to the branch
                // below.
                if (Signcrtx.Issuer == "C=CN, O=北京天威诚信电子商务服务有限公司, OU=SM2证书系统, CN=天威诚信数字认证中心CA")
                {
                    int startIndex = Signcrtx.Subject.LastIndexOf("CN=");
                    string temp1 = Signcrtx.Subject.Substring(startIndex);
                    UnitName = temp1.Substring(3, temp1.Length - 3);
                }
                else
                {
                    // Otherwise the unit is the text between the first "G=" and the next comma,
                    // e.g. "G=Acme Ltd, CN=x" gives "Acme Ltd". With no "G=", or no comma after
                    // it, Substring throws and the catch returns an empty string.
                    int startIndex = Signcrtx.Subject.IndexOf("G=");
                    string temp = Signcrtx.Subject.Substring(startIndex);
                    int end = temp.IndexOf(",");
                    UnitName = temp.Substring(2, end - 2);
                }
                return UnitName;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNCSCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书的证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The control's expiry text is passed through unparsed.
                return Signcrtx.NotAfterSystemTime;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNCSCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + e.StackTrace);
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
                // WhichDN is ignored; the issuer of the signing certificate is always returned.
                return Signcrtx.Issuer;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNCSCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书的信公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Content is the form that CreateCertificateBase64 accepts, as the client script's
                // Encrypt shows, so this value can be passed back as the certificate argument of
                // DataVerify.
                return Signcrtx.Content;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNCSCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取加密证书的信公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                return Encrycrtx.Content;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNCSCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData">待签名数据的BASE64编码</param>
        /// <param name="nDigest">摘要算法，0x201：SHA1，0x202：SHA256，0x203：SM3，0x204：MD5</param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The digest argument is ignored. checkPin replaces Signcrtx with a newly loaded
                // certificate, so the PIN and PKCS1String below act on that new instance. A failed
                // PIN check returns an empty string without logging.
                Signcrtx.Quiet = 1;
                if (!checkPin()) { return ""; }
                Signcrtx.UserPIN = pin;
                return Signcrtx.PKCS1String(strData).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNCSCA签名异常：" + ex.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }

        }

        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData">签名原文</param>
        /// <param name="strCer">签名证书公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法，0x201：SHA1，0x202：SHA256，0x203：SM3，0x204：MD5</param>
        /// <param name="strAddress">保留</param>
        /// <param name="intPort">保留</param>
        /// <param name="intSerVerify">保留</param>
        /// <returns>1：验证成功 0：验证不成功</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                CertificateCollectionXClass colx = new CertificateCollectionXClass();
                // The caller's certificate text becomes a certificate object. The original text is
                // base64-encoded before PKCS1Verify, whose 0 means a valid signature and is mapped
                // to "1". The digest, address, port and server-verify arguments are unused.
                Signcrtx_temp = colx.CreateCertificateBase64(strCer);

                b64x = new Base64XClass();
                if (Signcrtx_temp.PKCS1Verify(StrDs, b64x.EncodeString(strOrgData)) == 0)
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNCSCA验签异常：" + ex.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// 在服务端进行签名验证
        /// </summary>
        /// <param name="OrgDate">签名原文</param>
        /// <param name="Cer">签名证书公钥</param>
        /// <param name="Ds">签名值</param>
        /// <returns>0：验证成功 1：验证不成功</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                WriteLog(LogLevel.Debug, "SELVINIA 服务器验签开始");
                // HuncaVerify's code 200 is mapped to "0" (verified); any other code or an
                // exception gives "1". This is the reverse of DataVerify, which uses "1" for
                // success.
                hebca.Hunca hc = new Hunca();
                int result = hc.HuncaVerify(Cer, OrgDate, Ds);
                WriteLog(LogLevel.Debug, "SELVINIA 服务器验签返回值为：" + result);
                if (result == 200)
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
                WriteLog(LogLevel.Error, "SELVINIA 服务器验签失败，异常为：" + ex.ToString() + "\r\n 错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        ///使用证书公钥加密对称密钥
        /// </summary>
        /// <param name="strData">加密密钥</param>
        /// <param name="strCertPath">加密文件路径</param>
        /// <returns>加密成功返回加密后密钥，失败为空</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {

            // Uses a certificate file at strCertPath when one exists, otherwise the key's
            // encryption certificate. Neither branch asks for a PIN. Returns the sealed envelope,
            // or an empty string on any exception.
            String sRet = "";
            // 检查是否存在公钥文件
            if (System.IO.File.Exists(strCertPath))
            {

                try
                {			// 用软证书加密
                    ShowLog("\tHNCSCA使用软证书加密");
                    // The PEM header and footer and all CR/LF characters are stripped, leaving
                    // only the base64 body, e.g. "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB...\r\n-----END CERTIFICATE-----" becomes "MIIB...".
                    string cer = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    cer = cer.Replace("\r", "");

                    cer = cer.Replace("\n", "");

                    b64x = new Base64XClass();
                    CertificateCollectionXClass x = new CertificateCollectionXClass();
                    CertificateX fileCrtx = x.CreateCertificateBase64(cer);

                    // The key text is base64-encoded before sealing; GetDecryptSK decodes after
                    // opening, so the two round-trip plain strings.
                    sRet = fileCrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HNCSCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                try
                {	// 用加密锁加密
                    ShowLog("\tHNCSCA使用CA锁加密");
                    CertificateCollectionXClass x = new CertificateCollectionXClass();
                    b64x = new Base64XClass();
                    // Same selection rule as EncryCertInit. The chosen certificate replaces the
                    // Encrycrtx field, so later calls to GetCertEncrypt see it.
                    x.CF_KeyUsage = 16;
                    x.CryptoInterface = 3;
                    x.CF_Issuer_Contains = "数字认证";
                    if (x.Load() == 1)
                        Encrycrtx = (CertificateX)x.GetAt(0);
                    else
                    {
                        Encrycrtx = (CertificateX)x.SelectCertificateDialog();
                        Encrycrtx.Quiet = 1;
                    }
                    // 加密数据
                    sRet = Encrycrtx.EnvSeal(b64x.EncodeString(strData));
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HNCSCA读Key加密异常：" + ex.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }

            }
            return sRet;

        }

        /// <summary>
        ///使用类自己的私钥解密对称密钥
        /// </summary>
        /// <param name="strData">加密的数据,用BASE64编码形式，字符串类型</param>
        /// <returns>解密成功返回解密后的密钥，失败返回空</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The encryption certificate is selected here, but checkPin calls EncryCertInit
                // again and replaces Encrycrtx, so UserPIN and EnvOpen act on the reloaded
                // instance.
                CertificateCollectionXClass x = new CertificateCollectionXClass();
                b64x = new Base64XClass();
                x.CF_KeyUsage = 16;
                x.CryptoInterface = 3;
                x.CF_Issuer_Contains = "数字认证";
                if (x.Load() == 1)
                    Encrycrtx = (CertificateX)x.GetAt(0);
                else
                {
                    Encrycrtx = (CertificateX)x.SelectCertificateDialog();
                    Encrycrtx.Quiet = 1;
                }

                if (!checkPin()) { return ""; }
                Encrycrtx.UserPIN = pin;
                string cipherData = string.Empty;
                // EnvOpen yields the base64 of the original text, which DecodeString reverses. For
                // example, GetEncryptSK("abc") seals EncodeString("abc"), and this method returns
                // "abc".
                cipherData = Encrycrtx.EnvOpen(strData);

                string sRet = b64x.DecodeString(cipherData);
                return sRet;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HNCSCA数据解密异常：" + ex.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }
        #endregion



        /// <summary>
        /// 生成初始化产品Client端要用到的JS脚本代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds script text that defines methods on EpCaObj.prototype; it relies on the $$
            // helper, ThrowEx and the netonex and DJAx objects from EpClientObj.
            StringBuilder sb = new StringBuilder();
            string pwdPage = "";
            if (System.Web.HttpContext.Current != null)
            {
                // The password page URL is the application path without its trailing slash plus a
                // query of the current millisecond (0–999). For example, "/ep/" at millisecond 42
                // gives "/ep/pages/pwd.htm?id=42". Outside an HTTP request the URL stays empty.
                pwdPage = "" + System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + System.DateTime.Now.Millisecond;
            }
         
            // Page-level globals shared by the script functions. pin is the cached PIN, and bfz
            // holds the last device number seen, which Decrypt uses to drop the PIN when a
            // different key is inserted.
            sb.AppendLine("var Signcrtx = null; var Encrycrtx= null;var colx=''; var b64x ='';var pin = ''; var bfz = ''");
            sb.AppendLine("function gmtTime2LocalTime(gmtTime){ var gt = gmtTime+ ' GMT'; var localTime = new Date(gt); return localTime.toLocaleDateString() +' '+ localTime.toLocaleTimeString();}");    //显示有效期
            // Client-side certificate loading differs from the server side: it sets OEM = 2
            // instead of CryptoInterface, alerts and returns false when nothing matches, and sets
            // Quiet on every path.
            sb.AppendLine("EpCaObj.prototype.SignCertInit = function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.OEM = 2; colx.CF_Issuer_Contains = '数字认证'; var max = colx.Load(); if (max < 1) {  alert(\"对不起，未能获取到数字证书！\"); return false; } else if(max==1) {  Signcrtx = colx.GetAt(0); } else Signcrtx = colx.SelectCertificateDialog(); Signcrtx.Quiet  = 1;return true;}");
            sb.AppendLine("EpCaObj.prototype.EncryCertInit =function (){ colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=16; colx.OEM = 2; colx.CF_Issuer_Contains = '数字认证'; var max = colx.Load(); if (max < 1) {  alert(\"对不起，未能获取到数字证书！\"); return false; } else if(max==1) {  Encrycrtx = colx.GetAt(0); } else Encrycrtx = colx.SelectCertificateDialog();Encrycrtx.Quiet = 1;return true;}");
            // Prepares the b64x and colx globals that VerifyData uses.
            sb.AppendLine("EpCaObj.prototype.SignInit = function (){ b64x=$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); colx.CF_KeyUsage=32; colx.CryptoInterface = 3; colx.load(); }");
            // Loads only certificates that are still null, so repeated calls on one page reuse the
            // first selection.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  var rtn = false ;if(Signcrtx==null) { rtn = this.SignCertInit(); if(!rtn) return false;}if(Encrycrtx ==null) {rtn = this.EncryCertInit(); if(!rtn) return false;}return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter also writes its value into a page element whose id starts with the
            // literal text [PID]; nothing in this method replaces that text.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = Signcrtx.SerialNumber;$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
            // Uses lastIndexOf('G=') and ', ' where GetCertUnitName uses the first "G=" and ",",
            // so a subject with several G= parts can yield different names on the two sides.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{var numb = Signcrtx.Subject.lastIndexOf('G='); var str1 = Signcrtx.Subject.substring(numb); var numb1 = str1.indexOf(', ');var rtn = str1.substring(2, numb1);if(Signcrtx.Issuer == 'C=CN, O=北京天威诚信电子商务服务有限公司, OU=SM2证书系统, CN=天威诚信数字认证中心CA'){numb = Signcrtx.Subject.lastIndexOf('CN=');str1 = Signcrtx.Subject.substring(numb);rtn = str1.substring(3, str1.length);}  $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = Signcrtx.Content; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');} }");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = Encrycrtx.Content;$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}  }");
            // Strips two leading letters, using the same rule as GetDeviceNum: "AB12345" gives
            // "12345", while "1A2345" is kept whole.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER'); var rtn1 = ''; if(rtn.match(/^([a-z]|[A-Z]){2}/)!=null){ rtn1 = rtn.substring(2);}else{ rtn1 = rtn;} $$('[PID]DeviceNum').value=rtn1; return rtn1;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');} }");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = Encrycrtx.GetExtensionString(\"2.5.29.14\", 0).replace(new RegExp(' ','g'),''); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');} }");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () { try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',0,'gif',0,''); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');} }");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{  var rtn = Signcrtx.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Reloads the signing certificate, tries the cached PIN through CheckPin1, and on
            // failure or no cache prompts through CheckPin2; a 0 from CheckPin2 aborts with an
            // empty string.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{$$('[PID]OrgData').value=OrgData; var rtn = '';var rtn = this.SignCertInit();if(!rtn) return ''; if(pin!=null && pin!=''){var flag1 = this.CheckPin1(pin);if(flag1!=1){var f = this.CheckPin2();if(f==0){return '';}} }else{ var f = this.CheckPin2();if(f==0){return '';} } Signcrtx.UserPIN = pin; var rtn = Signcrtx.PKCS1String(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');} }");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ this.SignInit(); var Signcrtx_temp = colx.CreateCertificateBase64(SingCerInfo); return Signcrtx_temp.PKCS1Verify(SinInfo, b64x.EncodeString(OrgData))==0;} catch(ex) { ThrowEx('验证签名失败！');} }");
            // Rebuilds the encryption certificate from its own Content and stores the result back
            // into the global Encrycrtx before sealing.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function(OrgData) { try{ var rtn = this.EncryCertInit();if(!rtn) return ''; b64x =$$('netonex').CreateBase64XInstance(); colx = $$('netonex').CreateCertificateCollectionXInstance(); var b64CertValue = Encrycrtx.Content; Encrycrtx = colx.CreateCertificateBase64(b64CertValue); return Encrycrtx.EnvSeal(b64x.EncodeString(OrgData));}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // When DeviceNum differs from the stored bfz, the cached PIN is cleared so a swapped
            // key forces a prompt. An empty opened value returns an empty string instead of being
            // decoded.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) { try{ var rtn = this.SignCertInit();if(!rtn) return '';rtn =this.EncryCertInit();if(!rtn) return ''; colx = $$('netonex').CreateCertificateCollectionXInstance(); b64x = $$('netonex').CreateBase64XInstance(); colx.CF_KeyUsage=16; colx.CryptoInterface = 3; colx.load();var rtn = '';if(bfz == ''){bfz = this.DeviceNum();}else{if(bfz != this.DeviceNum()){bfz =this.DeviceNum();pin='';}} if(pin!=null && pin!=''){var flag1 = this.CheckPin1(pin);if(flag1!=1){var f = this.CheckPin2();if(f==0){return '';}} }else{ var f = this.CheckPin2();if(f==0){return '';} } Encrycrtx.UserPIN = pin; var cipherData = Encrycrtx.EnvOpen(JiaMiData);var rtn =''; if (cipherData.length!=0) rtn = b64x.DecodeString(cipherData);return rtn; }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return Signcrtx.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{  var rtn = this.SignCertInit(); var rtn = this.HuncaVariyPassword(Signcrtx,pwd); if(rtn) {pin = pwd;return 1}else{pin = '';return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Mirrors the C# HuncaVariyPassword, except that the certificate is passed in, Quiet
            // is set before VerifyPin, and Algorithm is read after it.
            sb.AppendLine("EpCaObj.prototype.HuncaVariyPassword = function(gc,userPin){var pinRes,algo;if(userPin == null || userPin == ''){alert('Ukey密码不能为空，请重新输入！');return false;}if(userPin.length <4 || userPin.length>16){alert('密码在4~16长度之间，请重新输入！'); return false; }gc.Quiet = 1;try{pinRes = gc.VerifyPin(userPin);}catch (e){alert('控件版本版本过低，请更新驱动!'); return false;}algo = gc.Algorithm;  if (algo == 'RSA' && pinRes == -1) {alert('UKey密码不正确，请输入正确的密码！可使用客户端验证密码功能获取Ukey剩余次数！');return false;}if (algo == 'RSA' && pinRes > 0) {alert('UKey密码不正确，请输入正确的密码,还剩' + pinRes + '次重试机会！');return false;}if (algo != 'RSA' && pinRes == -1) {alert('UKey密码已经被锁死，请联系管理员进行解锁操作');return false;}if (algo != 'RSA' && pinRes > 0) {alert('UKey密码不正确，请输入正确的密码,还剩' + pinRes + '次重试机会！'); return false; }return true;}");
            // Returns 2 for an empty password, 1 when it verifies (and caches it), and 0 otherwise
            // (and clears the cache).
            sb.AppendLine("EpCaObj.prototype.CheckPin1 = function (pwd) { if(pwd==''){pin = ''; return 2;} var rtn = this.HuncaVariyPassword(Signcrtx,pwd);if(rtn){pin = pwd; return 1;}else{pin = '';return 0;}}");
            // A closed dialog returns undefined and gives 0 without a message; an entered password
            // goes through CheckPin1 and alerts on empty or wrong input.
            sb.AppendLine("EpCaObj.prototype.CheckPin2 = function () { var pwd=window.showModalDialog('" + pwdPage + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(pwd==undefined){return 0;}  var flag = this.CheckPin1(pwd);if(flag==1){ pin = pwd; return 1;}else{pin ='';if(pwd==''){alert('Ukey密码不能为空！');}else{alert('Ukey密码输入错误！');}return 0;} }");
            return sb;
        }
        /// <summary>
        /// 生成初始化产品Client端要用到的HTML嵌入cap控件代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-size object tags; the ids netonex and DJAx are the names the generated script
            // looks up through $$.
            sb.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' width='0' height='0' id='netonex'></object>");
            sb.AppendLine("<object classid='clsid:EC31B0F3-9A21-4859-ABA9-11A35EFE6379' height='0' width='0' id='DJAx'></object>");

            return sb;
        }

        /// <summary>
        /// 生成初始化产品Client端要用到的Axd控件名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {

            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns>1:SM2证书  2:RSA证书</returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 校验密码
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Creates the same control class as the netonex tag through late binding, outside the
            // try, so a failure here propagates to the caller. Returns 1 on success and caches the
            // PIN, 0 for no certificate or a rejected PIN, and 2 for any other exception, which is
            // logged.
            object csInterface = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("EC336339-69E2-411A-8DE3-7FF7798F8307")));
            object crt = null;
            object ObjCol = null;
            try
            {
                ObjCol = csInterface.GetType().InvokeMember("CreateCertificateCollectionXInstance", System.Reflection.BindingFlags.InvokeMethod, null, csInterface, new object[] { });
                ObjCol.GetType().InvokeMember("CF_KeyUsage", System.Reflection.BindingFlags.SetProperty, null, ObjCol, new object[] { 32 });
                ObjCol.GetType().InvokeMember("OEM", System.Reflection.BindingFlags.SetProperty, null, ObjCol, new object[] { 2 });
                ObjCol.GetType().InvokeMember("CF_Issuer_Contains", System.Reflection.BindingFlags.SetProperty, null, ObjCol, new object[] { "数字认证" });
                // Load's count chooses the path: below 1 returns 0 without any prompt, 1 takes
                // index 0, and more opens the selection dialog.
                int max = Convert.ToInt32(ObjCol.GetType().InvokeMember("Load", System.Reflection.BindingFlags.InvokeMethod, null, ObjCol, null).ToString());
                if (max < 1)
                {
                    return 0;
                }
                else if (max == 1)
                {
                    crt = ObjCol.GetType().InvokeMember("GetAt", System.Reflection.BindingFlags.InvokeMethod, null, ObjCol, new object[] { 0 });
                }
                else
                {
                    crt = ObjCol.GetType().InvokeMember("SelectCertificateDialog", System.Reflection.BindingFlags.InvokeMethod, null, ObjCol, null);
                }
                crt.GetType().InvokeMember("Quiet", System.Reflection.BindingFlags.SetProperty, null, crt, new object[] { 1 });

                int pinRes = 0;

                try
                {
                    pinRes = Convert.ToInt32(crt.GetType().InvokeMember("VerifyPin", System.Reflection.BindingFlags.InvokeMethod, null, crt, new object[] { strPwd }).ToString());
                }
                catch (Exception ex)
                {
                    pin = "";
                    return 0;
                }

                string algo = crt.GetType().InvokeMember("Algorithm", System.Reflection.BindingFlags.GetProperty, null, crt, null).ToString();
                // Both algorithms turn -1 and positive retry counts into 0 with the cache cleared;
                // unlike HuncaVariyPassword, no message is shown.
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

                // Reached for any result other than -1 or a positive count, after which the given
                // PIN becomes the cached one.
                pin = strPwd;
                return 1;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "HNCSCA驱动密码校验失败：" + e.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                crt = null;
                ObjCol = null;
                csInterface = null;
            }
        }

        public override string GetDeviceNum()
        {
            AxHWNJPOSTILLib.AxHWNJPostil axHWNJPostil = null;
            try
            {
                // The ActiveX control is placed on a Form that is never shown, between BeginInit
                // and EndInit, so that it has a container before GetValue is called.
                axHWNJPostil = new AxHWNJPOSTILLib.AxHWNJPostil();
                axHWNJPostil.BeginInit();
                Form temp = new Form();
                temp.Controls.Add(axHWNJPostil);
                axHWNJPostil.EndInit();
                string result = axHWNJPostil.GetValue("GET_KEY_SERIALNUMBER");
                // Two leading ASCII letters are removed, e.g. "HB0012" becomes "0012"; a value
                // starting any other way is returned whole.
                Regex reg = new Regex("^([a-z]|[A-Z]){2}");
                if (reg.IsMatch(result))
                {
                    result = result.Substring(2, result.Length - 2);
                }
                axHWNJPostil.Dispose();
                if (result == null)
                {
                    result = "";
                }
                return result;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNCSCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "HNCSCA错误堆栈为：" + e.StackTrace);
                return "";
            }
            finally
            {
                axHWNJPostil = null;
            }


        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 设置给客户端获取签名信息的字典/KEY(数据原文 ，数据公钥，数据签名值)
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a new dictionary with three fixed entries under the keys named in the
            // summary; nothing is read from the key or the certificates.
            Dictionary<string, string> SW_SignData = new Dictionary<string, string>();
            SW_SignData.Add("数据原文", "MQ==");
            SW_SignData.Add("数据公钥", "MIIEmjCCBD2gAwIBAgIIaeIAOQAClKowDAYIKoEcz1UBg3UFADCBkjELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCea5luWNl+ecgTESMBAGA1UEBwwJ6ZW/5rKZ5biCMTYwNAYDVQQKDC3muZbljZfnnIHmlbDlrZforqTor4HmnI3liqHkuK3lv4PmnInpmZDlhazlj7gxDjAMBgNVBAsMBUhVTkNBMRMwEQYDVQQDDApIVU5BTkNBU00yMB4XDTE3MDIwNzE2MDAwMFoXDTE4MDIwODE1NTk1OVowgbsxETAPBgNVBAEMCDMyMDU4Mi0xMRswGQYDVQQMDBI5MTQzMDAwMDE4Mzc2MzIwMDExCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmuZbljZfnnIExDzANBgNVBAoMBua1i+ivlTEPMA0GA1UECwwG5rWL6K+VMR8wHQYDVQQqDBbmtYvor5XnlKjmi5vmoIfku6PnkIZBMSUwIwYDVQQDDBzmtYvor5XnlKjmi5vmoIfku6PnkIZBMzM3NDM5MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEQfDsgm5kz6m06zudrwyDmP40WL+1SGBhCCOOSNtJ/WuI9e5krmxWM/m8G3uX+fID7BP0LZLgW4peBi/QjwW2lKOCAk4wggJKMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDARBglghkgBhvhCAQEEBAMCAIAwEgYGKoEcCwcDBAgzMjA1ODItMTAfBgNVHSMEGDAWgBQURKJyObq6dUjvB3QA3TUH16eDaTCB4AYDVR0fBIHYMIHVMIHSoIHPoIHMhoGWbGRhcDovLzYxLjE4Ny4xMTUuMTcyOjM4OS9DTj1IVU5BTkNBU00yLENOPUhVTkFOQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89SFVOQ0E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50hjFsZGFwOi8vNjEuMTg3LjExNS4xNzI6Mzg5L2Rvd25sb2FkL0hVTkFOQ0FTTTIuY3JsMIHDBggrBgEFBQcBAQSBtjCBszCBlAYIKwYBBQUHMAKGgYdsZGFwOi8vNjEuMTg3LjExNS4xNzI6Mzg5L0NOPUhVTkFOQ0FTTTIsQ049SFVOQU5DQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89SFVOQ0E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwGgYIKwYBBQUHMAKGDkhVTkFOQ0FTTTIuY2VyMB0GA1UdDgQWBBTTNCB3CeoBhvqftuwUEUaiVZ8Y7zAMBggqgRzPVQGDdQUAA0kAMEYCIQCOulAs+M+mPWUP8yl/VQyzlByDlgDCZy/QPJeP9qgcBQIhAOf6XU7l0xtAWde//BT7w9OAs9gDpRglHf3mdZwaODF4");
            SW_SignData.Add("数据签名值", "MEUCIHnp1aptJzApmPXHDimeKHAl+CgZnYE7r++G45PTrgeZAiEAh+t88fDLQYi2LclKfuKIboLlln+3kDov1Dpj2Dy9KWk=");
            return SW_SignData;
        }

        public static string GetUserPin(string deviceNum)
        {
            try
            {
                //根据Key值从注册表中获取对应的密码
                string pwd = GetRegistryData(Microsoft.Win32.Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                //如果存在则解密返回，否则返回空
                if (pwd != "")
                {
                    // The 3DES key is the device number padded right with '0' and cut to 8
                    // characters: "12345" gives "12345000", and "1234567890" gives "12345678".
                    return ComFunction.Decrypt3DES(pwd, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a missing or undecryptable value, is treated as no stored
                // PIN, which makes checkPin fall back to the dialog.
                return "";
            }

        }

        public static string GetRegistryData(Microsoft.Win32.RegistryKey root, string subkey, string name)
        {
            string sResult = "";
            // The subkey is opened with write access. A missing subkey returns null and leaves the
            // result empty, and a missing value makes ToString throw, which is swallowed, so the
            // result is still empty.
            Microsoft.Win32.RegistryKey key2 = root.OpenSubKey(subkey, true);
            if (key2 != null)
            {
                try
                {
                    sResult = key2.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return sResult;
        }
    }
}
