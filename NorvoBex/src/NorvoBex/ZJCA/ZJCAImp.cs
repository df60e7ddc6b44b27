/*
 * Adapts a set of late-bound COM components, driven by a single USB key (a "lock"), to the
 * CommonCA contract for reading certificates, signing, verifying and enveloping data. CAInit must
 * run first: it creates the five COM objects that every other server-side method reads through
 * reflection, and CAClose drops them again. All lookups go through GetCert, which always searches
 * the token of the first device for the first certificate with the requested usage text.
 * EpClientObj and EpClientJS emit the browser-side counterparts: object tags with fixed ids, and
 * script functions that repeat the same lookups against those ids. DataVerifyOnServer works apart
 * from the fields, loading an interop assembly from disk on each call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.UI.HtmlControls;
using System.Configuration;
using System.IO;
using System.Web;
using System.Windows.Forms;
using BCDataLib;



namespace NorvoBex.ZJCA
{
    /// <summary>
    /// Most public methods report failure by logging through ShowLog and returning "" or 0 instead
    /// of throwing, so callers cannot tell a missing certificate from a COM error by the return
    /// value alone.
    /// </summary>
    class ZJCAImp : CommonCA
    {
        /// <summary>
        /// Device collection created in CAInit; CertInit reads its Count, and GetCert, SignData and
        /// GetDecryptSK reach the key through its Item(0).Token.
        /// </summary>
        object cAobj = null;
        /// <summary>
        /// Signature parser used only by DataVerify; each call reloads it with FromString,
        /// overwriting whatever the previous call left in it.
        /// </summary>
        object Signx = null;
        /// <summary>
        /// Envelope builder used by both paths of GetEncryptSK; Encrypt fills it and its ToString
        /// yields the enveloped text.
        /// </summary>
        object EnvelopedData = null;
        /// <summary>
        /// Certificate holder that GetEncryptSK reloads with FromString before each Encrypt, then
        /// passes as the recipient.
        /// </summary>
        object Certificate = null;
        /// <summary>
        /// Seal component whose only server-side use is GetServiceEDate in GetCertValidDate.
        /// </summary>
        object ocxTGSeal = null;
        /// <summary>
        /// 说明CA
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 19;
        }

        /// <summary>
        /// The array itself is returned by GetProgID rather than a copy, so a caller that writes
        /// into it changes this field for later calls.
        /// </summary>
        private string[] ProgIDS = { "PlugIn.PDF.1", "" };

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // The objects are created one at a time in the order below. If one of them cannot be
            // activated, those created earlier stay assigned, the rest keep their previous values
            // (null on first use), and the method logs and returns 0. It returns 1 only when all
            // five are created.
            try
            {
                  Type caObjType = Type.GetTypeFromCLSID(new Guid("C47F0EB9-0571-4E59-A744-1839D452CB74"));
                  cAobj = Activator.CreateInstance(caObjType);

                  Type signxType = Type.GetTypeFromCLSID(new Guid("43C57AE6-C0C0-4ECE-A90F-23449AA5DCC9"));
                  Signx = Activator.CreateInstance(signxType);

                  Type envelopedDataType = Type.GetTypeFromCLSID(new Guid("6D7737BD-F384-4E27-9111-C3EEE730EC6A"));
                  EnvelopedData = Activator.CreateInstance(envelopedDataType);

                  Type certificateType = Type.GetTypeFromCLSID(new Guid("13CFBADE-5408-4D80-B8F0-5F1D85E2C20E"));
                  Certificate = Activator.CreateInstance(certificateType);

                  Type sealType = Type.GetTypeFromCLSID(new Guid("773426DD-10F4-4404-A9BF-454AE383A85C"));
                  ocxTGSeal = Activator.CreateInstance(sealType);

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("ZJCA驱动初始化异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// 结束
        /// </summary>
        public override void CAClose()
        {
            // Clearing the references makes every later server call that touches a field fail
            // inside its own try block, so it logs and returns "" or 0 until CAInit runs again.
            cAobj=null;
            Signx=null;
            EnvelopedData=null;
            Certificate=null;
            ocxTGSeal=null;
        }

        #region IServerCert 成员

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // The exceptions thrown below are caught by this method's own catch, so a wrong device
            // count ends in a log entry and a return of 0, not a thrown error. For example, Count
            // 2 logs the several-locks message and returns 0. Only a Count of exactly 1 returns 1.
            try
            {
                int certCount =Convert.ToInt32(cAobj.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, cAobj, null));

                if (certCount == 0)
                {
                    throw new Exception("请检查您的锁是否插好！");
                }
                if (certCount > 1)
                {
                    throw new Exception("您插入了多把锁！");
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("ZJCA证书初始化异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书
        /// </summary>
        /// <param name="usage"></param>
        /// <returns></returns>
        private object GetCert(string usage)
        {
            // Always uses the token of device 0 and scans its certificates by index, returning the
            // first whose KeyIntendUsage text equals usage exactly. For example, if index 0 is the
            // encryption certificate and index 1 the signing one, GetCert("签名") skips i=0 and
            // returns i=1. It returns null when nothing matches or CertificateCount is 0. It has
            // no catch of its own, so COM errors reach the caller's catch block.
            object cer0 = cAobj.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, cAobj, new object[] { 0 });
            object tok0 = cer0.GetType().InvokeMember("Token", System.Reflection.BindingFlags.GetProperty, null, cer0, null);
            object certNum = tok0.GetType().InvokeMember("CertificateCount", System.Reflection.BindingFlags.GetProperty, null, tok0, null);
            for (int i = 0; i < Convert.ToInt32(certNum); i++)
            {
                object obj_cert = tok0.GetType().InvokeMember("GetCertificate", System.Reflection.BindingFlags.InvokeMethod, null, tok0, new object[] { i });
                var keyuse=obj_cert.GetType().InvokeMember("KeyIntendUsage", System.Reflection.BindingFlags.GetProperty, null, obj_cert, null);
                // The comparison is an exact string match on the component's text, so usage must
                // be passed in the same wording the key reports; callers here pass "签名" for
                // signing and "加密" for encryption.
                if (keyuse.ToString() == usage)
                {
                    return obj_cert;
                }
            }
            return null;
        }
        /// <summary>
        /// 取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // An empty result means either no signing certificate was found or a COM call
                // failed; only the log tells the two apart.
                object cert =GetCert("签名");
                if (cert != null)
                {
                    var rtn = cert.GetType().InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, cert, null).ToString();
                    return rtn;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("ZJCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Takes the name from the signing certificate's CommonName, with the same
                // empty-string handling as GetCertSN.
                object cert = GetCert("签名");
                if (cert != null)
                {
                    var rtn = cert.GetType().InvokeMember("CommonName", System.Reflection.BindingFlags.GetProperty, null, cert, null).ToString();
                    return rtn;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("ZJCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The date does not come from the certificate itself. The signing certificate's
                // serial number is sent to the seal component's GetServiceEDate, and whatever that
                // returns is converted to text.
                object cert = GetCert("签名");
                if (cert != null)
                {
                    var serial = cert.GetType().InvokeMember("SerialNumber", System.Reflection.BindingFlags.GetProperty, null, cert, null).ToString();
                    object obj_img = ocxTGSeal.GetType().InvokeMember("GetServiceEDate", System.Reflection.BindingFlags.InvokeMethod, null, ocxTGSeal, new object[] { "SEAL_SERVICE_USER", "SEAL_SERVICE_PASSWORD", serial });
                    return obj_img.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("ZJCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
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
                // Reads the Issuer of the signing certificate.
                object cert = GetCert("签名");
                if (cert != null)
                {
                    string rtn = cert.GetType().InvokeMember("Issuer", System.Reflection.BindingFlags.GetProperty, null, cert, null).ToString();
                    return rtn;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("ZJCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                object cert = GetCert("签名");
                if (cert != null)
                {
                    // The text produced by the certificate's toString method is the form that
                    // DataVerify and DataVerifyOnServer compare against the signature's embedded
                    // certificate, so a value taken from here can be passed back to them as strCer
                    // or Cer.
                    var rtn = cert.GetType().InvokeMember("toString", System.Reflection.BindingFlags.InvokeMethod, null, cert, null).ToString();
                    return rtn;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("ZJCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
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
                // The certificate found here serves only as a check that a signing certificate
                // exists. The signature itself comes from the Sign method of device 0's token,
                // which is not given this certificate object. If the token holds only an
                // encryption certificate, the method returns "" without signing.
                var cert = GetCert("签名");
                if (cert != null)
                {
                    object cer0 = cAobj.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, cAobj, new object[] { 0 });
                    object tok0 = cer0.GetType().InvokeMember("Token", System.Reflection.BindingFlags.GetProperty, null, cer0, null);
                    object obj_signruslt = tok0.GetType().InvokeMember("Sign", System.Reflection.BindingFlags.InvokeMethod, null, tok0, new object[] { strData, 6 });
                    // ToString is first called as a COM method on the signing result, and the
                    // object it returns is then converted with .NET ToString to produce the final
                    // string.
                    object obj_string = obj_signruslt.GetType().InvokeMember("ToString", System.Reflection.BindingFlags.InvokeMethod, null, obj_signruslt, null);
                    return obj_string.ToString();

                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                // The log entry includes the full original text, so large inputs produce large log
                // lines.
                ShowLog("ZJCA签名异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数据验签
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
                // Loads the signature StrDs into the shared Signx object; the certificate embedded
                // in it is then read back and rendered with toString for comparison.
                var L = Signx.GetType().InvokeMember("FromString", System.Reflection.BindingFlags.InvokeMethod, null, Signx, new object[] { StrDs });
                object cert = Signx.GetType().InvokeMember("Certificate", System.Reflection.BindingFlags.GetProperty, null, Signx, null);
                var certString = cert.GetType().InvokeMember("toString", System.Reflection.BindingFlags.InvokeMethod, null, cert, null).ToString();
                // The ordinal string equality means a strCer that differs only in line breaks or
                // whitespace gives "0" even when it is the same certificate. Verify runs only
                // after this match succeeds.
                if (certString.Equals(strCer))
                {
                    // On this server-side path "1" means valid and "0" means a mismatch, an
                    // invalid signature or an error. DataVerifyOnServer uses the opposite
                    // convention.
                    var re =Convert.ToBoolean( Signx.GetType().InvokeMember("Verify",System.Reflection.BindingFlags.InvokeMethod,null,Signx,new object[]{strOrgData}));
                    if (re)
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                ShowLog("ZJCA验签异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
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
                // Same as GetCertConext but for the certificate whose usage text is "加密".
                object cert = GetCert("加密");
                if (cert != null)
                {
                    var rtn = cert.GetType().InvokeMember("toString", System.Reflection.BindingFlags.InvokeMethod, null, cert, null).ToString();
                    return rtn;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("ZJCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取交易密钥
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // sein stays "" unless one of the two paths completes, so an empty return also covers
            // the case where the lock holds no encryption certificate.
            string sein = "";
            // The path is chosen by File.Exists: an existing file selects the file certificate,
            // while a null, empty or missing path falls through to the lock.
            if (File.Exists(strCertPath))//使用软证书加密
            {
                ShowLog("\tZJCA使用软证书加密");
                // Strips the PEM armor and line breaks to leave bare base64. For example,
                // "-----BEGIN CERTIFICATE-----\r\nAAAA\r\nBBBB\r\n-----END CERTIFICATE-----\r\n"
                // becomes "AAAABBBB". The file is read outside the try, so read errors are not
                // logged here and reach the caller.
                string signCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                signCert = signCert.Replace("\r", "");
                signCert = signCert.Replace("\n", "");
                try
                {
                    // FromString replaces the content of the shared Certificate object, and
                    // Encrypt then envelopes strData for that recipient. Both shared objects
                    // therefore carry this call's state until the next call overwrites it.
                    Certificate.GetType().InvokeMember("FromString", System.Reflection.BindingFlags.InvokeMethod, null, Certificate, new object[] { signCert });
                    EnvelopedData.GetType().InvokeMember("Encrypt", System.Reflection.BindingFlags.InvokeMethod, null, EnvelopedData, new object[] { strData, Certificate });         
                    object obj_sein = EnvelopedData.GetType().InvokeMember("ToString", System.Reflection.BindingFlags.InvokeMethod, null, EnvelopedData, null);
                    sein = obj_sein.ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("ZJCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tZJCA使用CA锁加密");
                try
                {
                    var cert = GetCert("加密");

                    if (cert != null)
                    {
                        // On this path the recipient is the key's own encryption certificate,
                        // passed through its toString text. If none is found, the method returns
                        // "" without logging anything.
                        var enc = cert.GetType().InvokeMember("toString", System.Reflection.BindingFlags.InvokeMethod, null, cert, null);
                        Certificate.GetType().InvokeMember("FromString", System.Reflection.BindingFlags.InvokeMethod, null, Certificate, new object[] { enc });
                        EnvelopedData.GetType().InvokeMember("Encrypt", System.Reflection.BindingFlags.InvokeMethod, null, EnvelopedData, new object[] { strData, Certificate });
                        object obj_sein = EnvelopedData.GetType().InvokeMember("ToString", System.Reflection.BindingFlags.InvokeMethod, null, EnvelopedData, null);
                        sein = obj_sein.ToString();
                    }
                }
                catch (Exception ex)
                {
                    ShowLog("ZJCA读Key加密异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return sein;
        }



        /// <summary>
        /// 解密交易密钥
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The encryption-certificate lookup only gates the call. Decrypt runs on device
                // 0's token with its own private key, so strData must have been enveloped for this
                // lock's encryption certificate, for example by the lock path of GetEncryptSK.
                var cert = GetCert("加密");

                if (cert != null)
                {
                    object cer0 = cAobj.GetType().InvokeMember("Item", System.Reflection.BindingFlags.GetProperty, null, cAobj, new object[] { 0 });
                    object tok0 = cer0.GetType().InvokeMember("Token", System.Reflection.BindingFlags.GetProperty, null, cer0, null);

                    object obj_str = tok0.GetType().InvokeMember("Decrypt", System.Reflection.BindingFlags.InvokeMethod, null, tok0, new object[] { strData });
                    return obj_str.ToString();

                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("ZJCA数据解密异常：" + ex.Message + Environment.NewLine + "ZJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        #endregion

        /// <summary>
        /// 客户端JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {

            StringBuilder jsContent = new StringBuilder();

            // Five empty strings act as the default so that indexes 0 and 1 can be read when the
            // setting is missing or empty; the generated script then gets empty ip and port
            // values.
            string[] CAverify = new string[] { "", "", "", "", "" };
            string camodel = ConfigurationManager.AppSettings["CAVerifyURL"];
            if (!string.IsNullOrEmpty(camodel))
            {
                 CAverify =camodel.Split(':');
            }
            #region 浙江用客户端脚本，暂时在页面上加载ocx
            // Client-side counterpart of CertInit: the same zero-count and several-count checks,
            // run against the page's cAobj object.
            jsContent.AppendLine("function Init(){if ($$('cAobj').Count == 0)ThrowEx('证书初始化失败！');if ($$('cAobj').Count > 1)ThrowEx('您插入了多把锁！');}");
            // Mirrors the server-side GetCert. When nothing matches, the function ends without a
            // return value and yields undefined; the callers' "cert== null" tests still catch
            // this, because undefined == null is true in JavaScript.
            jsContent.AppendLine("function GetCert(usage){ var cers=$$('cAobj').Item(0).Token;for(var i=0;i<cers.CertificateCount;i++){var cer=cers.GetCertificate(i);if(cer.KeyIntendUsage==usage){return cer}}}");
            jsContent.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter below runs Init, fetches the certificate, writes the result into a page
            // element whose id starts with the literal "[PID]", and returns the same value.
            jsContent.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); var rtn= cert.SerialNumber;$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!' + ex);}}"); //获取我的证书序列号
            jsContent.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx('');var rtn= cert.CommonName;$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            jsContent.AppendLine("EpCaObj.prototype.SignCert = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx('');var rtn= cert.toString();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}"); //获取我的证书公钥
            jsContent.AppendLine("EpCaObj.prototype.EncCert = function(){try{Init();var cert =GetCert('加密');if (cert== null)ThrowEx('');var rtn= cert.toString();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}"); //获取加密证书公钥
            // Reads SN from the token itself rather than from a certificate, so the value
            // identifies the device, not a certificate.
            jsContent.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{Init(); var cers=$$('cAobj').Item(0).Token;var rtn= cers.SN;$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            jsContent.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); var rtn= cert.KeyIdentifier;$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // The ip and port from CAVerifyURL are written into the script as quoted string
            // literals when this text is built, not read at run time.
            jsContent.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); var certSN= cert.SerialNumber;var ip='"+CAverify[0]+"';var port='"+CAverify[1]+"';var rtn=$$('ocxTGSeal').GetPic('SEAL_SERVICE_USER','SEAL_SERVICE_PASSWORD',ip,port,certSN);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}"); //获取证书签章
            jsContent.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); var certSN= cert.SerialNumber;var rtn=$$('ocxTGSeal').GetServiceEDate('SEAL_SERVICE_USER','SEAL_SERVICE_PASSWORD',certSN);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            jsContent.AppendLine("EpCaObj.prototype.CertificateValid = function () {try{Init();var cert =GetCert('签名');if (cert== null)ThrowEx('');return cert.ValidUntil;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            jsContent.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Browser version of the server SignData, with the same Sign call and the same second
            // argument. The original text is first stored in [PID]OrgData and the result in
            // [PID]DS.
            jsContent.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;Init();var cert =GetCert('签名');var cers=$$('cAobj').Item(0).Token;var rtn= cers.Sign(OrgData, 6).ToString();$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            // Performs the same certificate-text comparison as the server DataVerify, but returns
            // a boolean instead of "1"/"0".
            jsContent.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var L=$$('Signx');L.FromString(SinInfo);var cert=L.Certificate;if(cert.toString()==SingCerInfo){var re=L.Verify(OrgData);return re}else{return false}}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Browser version of the lock path of GetEncryptSK, using the page's EnvelopedData and
            // Certificate objects.
            jsContent.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{Init();var cert =GetCert('加密');var AY=$$('EnvelopedData');var Q=$$('Certificate');Q.FromString(cert.toString());AY.Encrypt(OrgData,Q);return AY.ToString();}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            jsContent.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{Init();var cers=$$('cAobj').Item(0).Token;return cers.Decrypt(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            jsContent.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ Init();var cert =GetCert('签名');if (cert== null)ThrowEx(''); return cert.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Builds the URL from the last segment of the page path; for example, "/app/Bid.aspx"
            // gives "Bid.aspx/Validate". It posts the certificate's CommonName under the key 'sn'.
            // The returns inside the ajax callbacks do not reach the caller, so the function
            // itself returns undefined.
            jsContent.AppendLine("EpCaObj.prototype.VerifyCerDate = function (){ var str = location.pathname; var idname = str.substr(str.lastIndexOf(\"/\") + 1); var sn = this.ClientSignCertCN(); $.ajax({ type: \"Post\", url: idname+\"/Validate\", data: \"{'sn':'\" + sn + \"' }\",contentType: \"application/json; charset=utf-8\",dataType: \"json\", success: function (data) { return data; },error: function (err) { return err; }})};"); //通过ajax访问后台的Validate方法进行证书有效性验证
            jsContent.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            #endregion
            return jsContent;
        }

        /// <summary>
        /// 添加控件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            
            // Emits six zero-size object tags. Their ids are the names the generated script looks
            // up with $$. Five of the class ids are the same ones CAInit activates on the server,
            // while Ax exists only on the page, where ReadQianZhangInfo uses it.
            StringBuilder jsContent = new StringBuilder();
            jsContent.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='Ax'  ></object>");
            jsContent.AppendLine("<object classid='clsid:773426DD-10F4-4404-A9BF-454AE383A85C' height='0' width='0' id='ocxTGSeal'  ></object>");
            jsContent.AppendLine("<object classid='clsid:C47F0EB9-0571-4E59-A744-1839D452CB74' height='0' width='0' id='cAobj'  ></object>");
            jsContent.AppendLine("<object classid='clsid:43C57AE6-C0C0-4ECE-A90F-23449AA5DCC9' height='0' width='0' id='Signx'  ></object>");
            jsContent.AppendLine("<object classid='clsid:6D7737BD-F384-4E27-9111-C3EEE730EC6A' height='0' width='0' id='EnvelopedData'></object>");
            jsContent.AppendLine("<object classid='clsid:13CFBADE-5408-4D80-B8F0-5F1D85E2C20E' height='0' width='0' id='Certificate'></object>");
            return jsContent;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 获取CA模块中的某种类型
        /// </summary>
        /// <returns></returns>
        private Type GetDynCAType()
        {
            string startPath = "";
            // The interop assembly is expected in the web application's bin folder when hosted by
            // a web server, otherwise next to the executable's startup folder.
            startPath = HttpRuntime.AppDomainAppId != null ? HttpRuntime.BinDirectory : Application.StartupPath;

            System.Reflection.Assembly assembly;
            try
            {
                // Any load failure is replaced by a generic message, and the original exception is
                // not kept.
                assembly = System.Reflection.Assembly.LoadFile(Path.Combine(startPath, "Interop.ZJCAPILib.dll"));
            }
            catch
            {
                throw new Exception("CA模块文件[Interop.ZJCAPILib.dll]丢失，请从DllImport获取。");
            }

            // Assembly.GetType returns null rather than throwing when the type is missing, so the
            // explicit check below produces the error.
            Type signedDataType = assembly.GetType("ZJCAPILib.SignedDataClass");
            if (signedDataType == null)
                throw new Exception("CA模块丢失，请检查。");

            return signedDataType;
        }

        /// <summary>
        /// 服务器端数据验证
        /// </summary>
        /// <param name="OrgDate">原文</param>
        /// <param name="Cer">证书</param>
        /// <param name="Ds">签名值</param>
        /// <returns>0没有毛病，1有毛病</returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Creates a new SignedDataClass instance on each call, so this method shares no state
            // with Signx or the other fields and does not need CAInit. It returns "0" for a valid
            // signature and "1" for a missing or mismatched certificate or a failed check, which
            // is the reverse of DataVerify.
            try
            {
                Type ignitorType = GetDynCAType();

                // MethodInfo.Invoke wraps exceptions raised inside FromString and Verify in
                // TargetInvocationException, which the first catch below turns into the
                // driver-not-installed message.
                System.Reflection.MethodInfo ignitorMethodInfo = ignitorType.GetMethod("FromString");
                if (ignitorMethodInfo == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }

                object sdc = Activator.CreateInstance(ignitorType);
                object[] runParam = new object[] { Ds };
                ignitorMethodInfo.Invoke(sdc, runParam);

                object signCert = ignitorType.InvokeMember("Certificate", System.Reflection.BindingFlags.GetProperty, null, sdc, null);
                // A signature with no embedded certificate counts as a failed verification, not as
                // an error.
                if (signCert == null)
                {
                    return "1";
                }
                string signCertString = Convert.ToString(signCert.GetType().InvokeMember("toString", System.Reflection.BindingFlags.InvokeMethod, null, signCert, null));
                // Exact ordinal comparison, as in DataVerify; formatting differences in Cer give
                // "1".
                if (!string.Equals(signCertString, Cer))
                {
                    return "1";
                }

                System.Reflection.MethodInfo runMethodInfo = ignitorType.GetMethod("Verify");
                if (runMethodInfo == null)
                {
                    throw new Exception("CA模块函数丢失，请检查。");
                }

                object[] param = new object[] { OrgDate };
                // The cast assumes Verify returns a boolean; any other result type raises
                // InvalidCastException, which neither catch handles.
                bool re = (bool)runMethodInfo.Invoke(sdc, param); // 调用CA模块函数
                if (re)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (System.Reflection.TargetInvocationException x)
            {
                // Only these two exception types are rewrapped. Errors thrown by GetDynCAType and
                // the missing-method checks propagate with their own messages.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + x.InnerException.Message);
            }
            catch (System.Runtime.InteropServices.COMException x)
            {
                // Uses the inner message when there is one, otherwise the COM exception's own
                // message.
                throw new Exception("服务器上尚未安装好驱动，找不到所需的COM组件。" + (x.InnerException != null ? x.InnerException.Message : x.Message));
            }
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Supplies no extra script for this CA; callers receive an empty builder.
            return new StringBuilder();
        }

        /// <summary>
        /// 修改密码
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 regardless of strPwd; the generated CheckPin script likewise does no PIN
            // check and returns 1.
            return 2;
        }

        /// <summary>
        /// 是否是BS项目使用的证书   1.企业证书 2.个人证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Always reports type 1, the enterprise-certificate value in the summary above.
            return 1;
        }
    }
}
