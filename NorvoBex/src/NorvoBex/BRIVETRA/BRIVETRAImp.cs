/*
 * Adapts a certificate library (the topesa TCA, CertStore, Certificate and Pkcs7 types) to the
 * CommonCA contract. On the server it configures the library, keeps the first certificate the
 * store lists, reads that certificate's fields and signs, verifies, encrypts and decrypts PKCS#7
 * data. CAInit runs before CertInit, and CertInit fills the certobj field that the reader and
 * encryption methods share. Until then those calls throw inside their try blocks, log through
 * ShowLog and return "". EpClientJS, EpClientObj and EpClientJS4JS emit browser script and markup
 * that repeat the same operations in the page.
 */
using topesa.topesa;
using System;
using System.Web;

namespace NorvoBex.BRIVETRA
{
    class BRIVETRAImp : CommonCA
    {
        /// <summary>
        /// Certificate set from the last successful listing in CertInit; only its first entry is
        /// kept, in certobj.
        /// </summary>
        private CertSet certsobj;
        /// <summary>
        /// Certificate read by every getter and by GetCertEncrypt. It stays null until CertInit
        /// succeeds, so earlier calls land in their catch blocks.
        /// </summary>
        private Certificate certobj;
        /// <summary>
        /// Returned unchanged by GetProgID.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Fixed type code reported for this implementation.
        /// </summary>
        public override int CAType()
        {
            return 192;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Configures the library with a JSON-like settings string and returns 1. Any exception
        /// from TCA.config is logged and becomes 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // In a verbatim string the doubled backslashes stay as two characters each, so the
                // library receives the paths with both backslashes. The tabs and newlines are kept
                // as well.
                var license = @"{
	            'license' : 'YOUR_LICENSE_HERE',
	            'trustCa' : {
		            'caCertPath' : 'C:\\caCert.cer',
		            'checkMode' : true,
		            'crlUrl' : 'C:\\',
		            'retryPolicy' : [5, 10, 15]
	                }
                }";
                TCA.config(license);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("WHCA驱动初始化异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Lists all certificates and keeps the first. If the listing or get(0) throws, the
        /// exception is logged, 0 is returned and certobj keeps its previous value.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                certsobj = CertStore.listAllCerts();
                certobj = certsobj.get(0);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("WHCA证书初始化异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Leaves certobj and the library configuration in place, so later calls still see the
        /// certificate chosen in CertInit.
        /// </summary>
        public override void CAClose()
        {
        }

        public override string GetCertSN()
        {
            try
            {
                return certobj.serialNumber();
            }
            catch (Exception ex)
            {
                ShowLog("WHCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the value of the subject's leading attribute, taken from index 3 up to the first
        /// comma. For example, "CN=Acme Ltd, O=Acme" has its comma at 11, so Substring(3, 8) gives
        /// "Acme Ltd". A subject with no comma makes IndexOf return -1, the length becomes
        /// negative, and the catch path returns "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string issuerstr = certobj.subject();
                int nposition = issuerstr.IndexOf(',');
                return issuerstr.Substring(3, nposition - 3);
            }
            catch (Exception ex)
            {
                ShowLog("WHCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // The fixed " GMT+0800 (...)" suffix of the library's date text is replaced by a
                // space so that DateTime.Parse, using the current culture, can read the rest.
                DateTime x = DateTime.Parse(certobj.notAfter().ToString().Replace(" GMT+0800 (中国标准时间)", " "));
                // Uses Chinese unit characters with no zero padding, so month 3 and minute 5
                // appear as "3月" and "5分".
                return x.Year.ToString() + "年" + x.Month.ToString() + "月" + x.Day.ToString() + "日" + x.Hour.ToString() + "时" + x.Minute.ToString() + "分" + x.Second.ToString() + "秒";
            }
            catch (Exception ex)
            {
                ShowLog("WHCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the issuer of certobj for any WhichDN value.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return certobj.issuer();
            }
            catch (Exception ex)
            {
                ShowLog("WHCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Base64 of the whole certificate, the same value GetCertEncrypt returns.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return certobj.toBase64();
            }
            catch (Exception ex)
            {
                ShowLog("WHCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Lists the store again on each call and signs with its first certificate, separately from
        /// certobj and CertInit.
        /// </summary>
        static byte[] signExample(byte[] binPlain)
        {
            var certset = CertStore.listAllCerts();
            var cert = certset.get(0);
            return cert.signP7(binPlain);
        }
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The Base64 encode and decode pair gives back the same bytes, so what gets signed
                // is the UTF-8 encoding of strData.
                var data = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strData));
                byte[] buff = Convert.FromBase64String(data);

                var result = signExample(buff);

                // The PKCS#7 signature is returned as Base64, the form DataVerify expects in
                // StrDs.
                return Convert.ToBase64String(result);
            }
            catch (Exception ex)
            {
                ShowLog("WHCA签名异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Parses a PKCS#7 blob and returns the signer certificate that verify yields.
        /// </summary>
        static topesa.topesa.Certificate verifyExample(byte[] sign)
        {
            Pkcs7 p7 = new Pkcs7(sign);
            return p7.verify();
        }

        /// <summary>
        /// Success here means no exception was thrown: the signer returned by verifyExample is
        /// discarded and "1" is returned. Parse or verification failures log the original text, the
        /// certificate and the signature, then return "".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                verifyExample(Convert.FromBase64String(StrDs));

                return "1";
            }
            catch (Exception ex)
            {
                ShowLog("WHCA验签异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }

        /// <summary>
        /// Returns the constant "0" for every input.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        /// <summary>
        /// Encryption uses the same certificate as signing, so this gives the same Base64 as
        /// GetCertConext.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return certobj.toBase64();
            }
            catch (Exception ex)
            {
                ShowLog("WHCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds a certificate from Base64 DER text and encrypts the UTF-8 bytes of plainStr into
        /// PKCS#7 data, returned as Base64.
        /// </summary>
        static string encString(string b64Cert, string plainStr)
        {
            var cert = new topesa.topesa.Certificate(b64Cert);
            var plain =System.Text.Encoding.UTF8.GetBytes(plainStr);

            return Convert.ToBase64String(cert.encryptP7(plain));
        }
        /// <summary>
        /// An existing file at strCertPath is used as the recipient certificate; otherwise certobj
        /// is used through GetCertEncrypt. Each branch logs which source it took and returns "" on
        /// failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("WHCA使用软证书加密");
                // Strips the PEM armour and line breaks so only the Base64 body reaches encString.
                // Removing "\r\n" first and then lone "\r" and "\n" covers CRLF, CR and LF line
                // endings.
                string cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");
                try
                {
                    return encString(cert, strData);
                }
                catch (Exception ex)
                {
                    ShowLog("WHCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("WHCA使用CA锁加密");
                try
                {
                    return encString(GetCertEncrypt(), strData);
                }
                catch (Exception ex)
                {
                    ShowLog("WHCA读Key加密异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            
        }

        /// <summary>
        /// No certificate is passed in, so the choice of decryption key is left to the Pkcs7 type.
        /// </summary>
        static byte[] decryptExample(byte[] binEncData)
        {
            Pkcs7 p7 = new Pkcs7(binEncData);
            return p7.decrypt();
        }
        public override string GetDecryptSK(string strData)
        {
            try
            {
                var plain = decryptExample(Convert.FromBase64String(strData));
                // UTF-8 decoding reverses the encoding applied in encString.
                return System.Text.Encoding.UTF8.GetString(plain);
            }
            catch (Exception ex)
            {
                ShowLog("WHCA数据解密异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Each line is a statement for the page. Methods are added to EpCaObj.prototype and share
        /// page-global state: flag, cert and certs.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // flag starts at 1 so that refreshCertList lists the store only on its first call;
            // later calls reuse certs.
            sb.AppendLine("var flag = 1;var UnitSN ='';var UnitCN='';var BfDN='';var CertData ='';var cert=null;var P7 = null;var certs='';");
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () {if(ready())return true;return false;}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(cert!=null){UnitSN = cert.serialNumber();}$$('[PID]SN').value=UnitSN;return UnitSN;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{if(cert!=null){UnitCN = getCNFromSubject(cert);}$$('[PID]CN').value=UnitCN;return UnitCN;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('[PID]PublicKey').value=cert.toBase64();return cert.toBase64();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('[PID]EPublicKey').value=cert.toBase64();return cert.toBase64();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // DeviceNum and QianZhangInfo create an ActiveX control, so they work only where
            // ActiveXObject exists. Otherwise they go to ThrowEx.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var sealControl = new ActiveXObject(\"BCPdfSealLib.PdfDocument\");var dev_seri = sealControl.GetDevSerialNumber();$$('[PID]DeviceNum').value=dev_seri;return dev_seri;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var sealControl = new ActiveXObject(\"BCPdfSealLib.PdfDocument\");var rtn = sealControl.GetDevSeals();$$('[PID]QZ').value=rtn;return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(cert!=null){CertData = cert.notAfter();CertData=GMTToStr(CertData);}$$('[PID]YXQ').value=CertData;return CertData;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Signing, Encrypt and Decrypt call ready() first so that the library is configured
            // and cert is refreshed before use.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ ready();$$('[PID]OrgData').value=OrgData; var signedData = cert.signMessage(OrgData);$$('[PID]DS').value=signedData;return signedData;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var p7 = new Pkcs7(SinInfo);var signer = p7.verify();if(signer!=null){return true;}return false;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ready();var rtn = cert.encryptMessage(OrgData);return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ready();var P7 = new Pkcs7(JiaMiData);var rtn = P7.decryptMessage(); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {if(cert!=null){BfDN =cert.issuer();}return BfDN;}");
            // Configures TCA on every call and then refreshes the global cert. The local cert
            // declared here is not the one refreshCertList assigns.
            sb.AppendLine("function ready(){var cert=null;var config = new Array();config.license = 'YOUR_LICENSE_HERE';try{TCA.config(config);refreshCertList();return true;}catch(e){return false;}}");
            // cert is set only when exactly one certificate is listed. With zero or several, cert
            // keeps its previous value (null at first), and the getters that check cert!=null
            // return the empty strings set up on load.
            sb.AppendLine("function refreshCertList(){ if(flag ==1){ certs = CertStore.listAllCerts();flag =0; } if( certs.size()==0 || certs.size()>1 ) return false; cert = certs.get(0);}");
            // The regex splits the subject into attribute=value pieces that end at ", " or at the
            // end of the string. For "CN=Acme, O=Acme" the pieces are "CN=Acme" and "O=Acme", and
            // the text after "CN=", "Acme", is returned.
            sb.AppendLine("function getCNFromSubject(cert){try {var t = cert.subject().match(/(S(?!N)|L|O(?!U)|OU|SN|CN|E)=([^=]+)(?=, |$)/g);for (var i = 0; i < t.length; i++) {if (t[i].indexOf('CN=') === 0)return t[i].substr(3, t[i].length);}return null;} catch (e) {if (e instanceof TCACErr) {alert(e.toStr());} else {}}}");
            // Produces local time as y-M-d H:m:s with no zero padding.
            sb.AppendLine("function GMTToStr(DateTime) {var date = new Date(DateTime);Str = date.getFullYear() + '-' +(date.getMonth() + 1) + '-' +date.getDate() + ' ' +date.getHours() + ':' +date.getMinutes() + ':' +date.getSeconds();return Str;}");
            // Reports 1 for any password.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return  1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return sb;
        }

        /// <summary>
        /// A single zero-size object tag with a fixed class id, placed on the page as ienroll_ie.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            sb.AppendLine("<object classid='clsid:DD2257CE-4FEE-455A-AD8B-860BEEE25ED6' width='0' height='0' id='ienroll_ie'></object>");
            return sb;
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Gives a rooted script path in both cases: an ApplicationPath of "/" becomes "/", and
            // "/app" becomes "/app/". It needs HttpContext.Current, so it only works during a
            // request.
            var path = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/topEsa.min.efde3647.js\"></script>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "1";
        }

        /// <summary>
        /// Accepts any password.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            return "1";
        }

        /// <summary>
        /// Configures TCA with its own settings string and returns the serial number of the first
        /// listed certificate. That certificate may differ from certobj.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                var license = @"{
	            'license' : 'YOUR_DEVICE_LICENSE_HERE',
	            'trustCa' : {
		            'caCertPath' : 'C:\\caCert.cer',
		            'checkMode' : true,
		            'crlUrl' : 'C:\\',
		            'retryPolicy' : [5, 10, 15]
	                }
                }";

                TCA.config(license);
                return CertStore.listAllCerts().get(0).serialNumber();
            }
            catch (Exception ex)
            {
                ShowLog("WHCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "WHCA错误堆栈为：" + ex.StackTrace);
                // Unlike the other methods, failures are rethrown after logging, so callers must
                // handle the exception.
                throw ex;
            }
        }

        /// <summary>
        /// Reports that no root certificate check is required for this implementation.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
