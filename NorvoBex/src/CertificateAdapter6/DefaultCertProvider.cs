/*
 * Adapts a certificate library to the NorvoBex.CommonCA contract, so the host can read certificate
 * details, sign and verify PKCS#7 data, and wrap or unwrap a symmetric key in a PKCS#7 envelope.
 * CAInit configures the library's server connection. CertInit then caches the first certificate in
 * the store, and the getters for serial number, subject, validity, issuer and Base64 body all read
 * that cached certificate, so they depend on CertInit having succeeded first. Signing and
 * GetDeviceNum list the store again instead of using the cache. The methods with try blocks log
 * exceptions through ShowLog and return 0 or an empty string, except GetDeviceNum, which rethrows.
 */
using topesa.topesa;
using System;
using System.Text;
using System.Web;

namespace CertificateAdapter6
{
    class DefaultCertProvider : NorvoBex.CommonCA
    {
        // 控件ID
        private String[] progIds;
        // 证书集合
        private CertSet certSet;
        // 当前证书
        private Certificate certificate;

        public DefaultCertProvider()
        {
            progIds = new String[] { "", "" };
        }

        //CA类型
        public override int CAType()
        {
            return 192;
        }
        //控件ID
        public override String[] GetProgID()
        {
            return progIds;
        }
        //CA初始化
        public override int CAInit(int mode)
        {
            try
            {
                // The mode argument is ignored; success is reported as 1, and any exception from
                // config is reported as 0.
                TCA.config("<TopESA Host='203.0.113.10' Port='80' Path='/TopESAServer' Time='0' />");
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return 0;
            }
        }
        //证书初始化
        public override int CertInit(int mode, String certFilter, String pin)
        {
            try
            {
                // The mode, certFilter and pin arguments are not used; each call lists the store
                // again and replaces both cached fields.
                certSet = CertStore.listAllCerts();
                certificate = certSet.get(0);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return 0;
            }
        }
        //CA关闭
        public override void CAClose()
        {
        }
        //获取证书序列号
        public override String GetCertSN()
        {
            try
            {
                return certificate.serialNumber();
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }
        //获取证书单位名称
        public override String GetCertUnitName()
        {
            try
            {
                String subject = certificate.subject();
                int commaIndex = subject.IndexOf(',');
                // Skips the first three characters of the subject and takes the text up to the
                // first comma, so "CN=Acme,O=X" yields "Acme"; a subject with no comma gives
                // IndexOf -1, a negative length, and an exception that the catch turns into "".
                return subject.Substring(3, commaIndex - 3);
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }
        //获取证书有效期
        public override String GetCertValidDate()
        {
            try
            {
                // The library's date is turned into text and any "T" separator becomes a space, so
                // DateTime.Parse gets a "date time" form it accepts.
                DateTime notAfter = DateTime.Parse(certificate.notAfter().ToString().Replace("T", " "));
                // Fields are joined with "-" and no zero padding, then "-000" is appended, so a
                // time of 08:05:09 appears as "...-8-5-9-000".
                return notAfter.Year.ToString() + "-" + notAfter.Month.ToString() + "-" + notAfter.Day.ToString() + "-" + notAfter.Hour.ToString() + "-" + notAfter.Minute.ToString() + "-" + notAfter.Second.ToString() + "-000";
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }
        //获取证书DN
        public override String GetCertDN(String dnType)
        {
            try
            {
                // dnType is ignored, and the issuer name is returned whatever the caller asks for.
                return certificate.issuer();
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }
        //获取证书base64编码信息
        public override String GetCertConext()
        {
            try
            {
                // Returns the same cached Base64 certificate as GetCertEncrypt.
                return certificate.toBase64();
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }

        }
        //PKCS7签名
        private static byte[] SignP7(byte[] data)
        {
            // Lists the store afresh on every call and signs with its first certificate,
            // independent of the cached certificate field.
            return CertStore.listAllCerts().get(0).signP7(data);
        }
        //签名，p7格式
        public override String SignData(String data, short flag)
        {
            try
            {
                // The Base64 encode and decode cancel out, so the signed content is the UTF-8
                // bytes of data; flag is not used, and the PKCS#7 result is returned as Base64.
                return Convert.ToBase64String(SignP7(Convert.FromBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(data)))));
            }
            catch (Exception ex)
            {
                // The log line carries the input text after the stack trace.
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace + ",untrusted data ---> " + data);
                return "";
            }
        }
        //验证签名
        private static Certificate VerifyP7(byte[] signedData)
        {
            // Returns the signer certificate that the library reports for the signed message.
            return (new Pkcs7(signedData)).verify();
        }

        public override String DataVerify(String originalText, String hashAlgorithm, String signedData, short flag1, String cert, short flag2, short flag3)
        {
            try
            {
                // Only signedData is decoded and checked, and the returned certificate is
                // discarded; "1" means verify did not throw, and "" covers bad Base64 or a failed
                // check.
                VerifyP7(Convert.FromBase64String(signedData));
                return "1";
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace + ",untrusted data ---> OriginalText:" + originalText + ",hashAlgorithm:" + hashAlgorithm + ",SignedData:" + signedData);
                return "";
            }

        }
        public override String DataVerifyOnServer(String originalText, String hashAlgorithm, String signedData)
        {
            // Always returns this fixed text without contacting anything.
            return "Not SoapService";
        }
        //获取加密数字证书的base64编码信息
        public override String GetCertEncrypt()
        {
            try
            {
                return certificate.toBase64();
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }
        //用证书以PKCS7数字信封加密数据
        private static String EncryptP7(String certBase64, String plainText)
        {
            // Expects the certificate as bare Base64 with no PEM lines. The plain text is encoded
            // as UTF-8, which GetDecryptSK reverses.
            Certificate cert = new Certificate(certBase64);
            byte[] bytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(cert.encryptP7(bytes));
        }
        //得到加密的对称密钥，证书文件存在时用对方的加密证书，否则用本地证书
        //params sKey --对称密钥
        //params encryptCertPath--对方加密证书所在路径
        //return  经过数字证书pk7加密的对称密钥
        public override String GetEncryptSK(String sKey, String encryptCertPath)
        {
            String certText = "";
            // When the file is missing, the key is wrapped for the locally cached certificate
            // instead.
            if (System.IO.File.Exists(encryptCertPath))
            {
                ShowLog("[Info]:读取证书消息：");
                // Strips the PEM header and footer lines and the line feeds, leaving only the
                // Base64 body.
                certText = System.IO.File.ReadAllText(encryptCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\n", "");
                certText = certText.Replace("\n", "");
                // Carriage returns are removed as well, so files saved with CRLF line endings give
                // the same Base64 text.
                certText = certText.Replace("\r", "");

                try
                {
                    return EncryptP7(certText, sKey);
                }
                catch (Exception ex)
                {
                    ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("[Info]:读取本地证书消息");
                try
                {
                    // GetCertEncrypt reads the cached certificate, so this branch depends on an
                    // earlier successful CertInit.
                    return EncryptP7(GetCertEncrypt(), sKey);
                }
                catch (Exception ex)
                {
                    ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                    return "";
                }
            }

        }
        //解密PKCS7数字信封，获取明文
        private static byte[] DecryptP7(byte[] envelope)
        {
            return (new Pkcs7(envelope)).decrypt();
        }

        public override String GetDecryptSK(String encryptedKey)
        {
            try
            {
                // Reverses GetEncryptSK: decodes the Base64 envelope, decrypts it with the
                // library, and reads the bytes as UTF-8; any failure returns "".
                byte[] bytes = DecryptP7(Convert.FromBase64String(encryptedKey));
                return Encoding.UTF8.GetString(bytes);
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                return "";
            }
        }

        //JS模式的客户端脚本
        public override StringBuilder EpClientJS()
        {
            StringBuilder s = new StringBuilder();
            // Each script tag carries the same query suffix; the order of the tags here is the
            // order in which the page loads them.
            s.AppendLine("<script src=\"CA_JS/Javascript/DWSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/EsecSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/FZJZSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/VallemexSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/GWCASignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/HebcaSignSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/HzcaSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/IBMEseal4SignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/InspursafeSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/IsignatureSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/NJCASignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/SdecaSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/SdhcaSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/WseningSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/ZhisignSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/TopesaSignatureAndSeal.js?v=extTXCA\"></script>");
            s.AppendLine("<script src=\"CA_JS/Javascript/haitoolunbiSignatureAndSeal.js?v=extTXCA\"></script>");
            // Inserts a markup line taken from the string table at this point, after the
            // per-vendor scripts and before the bridge script.
            s.AppendLine(StringTable.StringTable.GetString2(1575180));
            s.AppendLine("<script src=\"/alvorio/CAInterface/UnHtmlBridge.js?v=4\"></script>");
            s.AppendLine("<script src=\"sign.js?v=extTXCA\"></script>");
            return s;
        }
        //.Net模式客户端对象
        public override StringBuilder EpClientObj()
        {
            StringBuilder s = new StringBuilder();
            // The codebase attribute is left empty, so the page gives no download location for the
            // control.
            s.AppendLine("<object name=\"EpExtObj\" id=\"EpExtObj\" type=\"application/x-itst-activex\" clsid=\"{C82022F6-90FD-4873-A345-F783E749A335}\" codebase=\"\"></object>");
            return s;
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder s = new StringBuilder();
            // TrimEnd keeps the path from getting a double slash: an application at "/" gives
            // "/CAInterface/", and "/app" gives "/app/CAInterface/". HttpContext.Current must be
            // set, so this only works during a web request.
            String appName = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/CAInterface/";
            s.AppendLine("<iframe id=\"SignIfrm\" src=\"" + appName + "UnHtml.htm?t=5\" frameborder=\"0\" height=\"0\" width=\"0\"></iframe>");
            return s;
        }
        public override String EpClientAxdName()
        {
            return "";
        }
        //证书类型
        public override String ZhengShuType()
        {
            return "";
        }
        //校验证书PIN码
        public override int CheckUserPin(String pin)
        {
            // Returns 1 without examining pin.
            return 1;
        }
        //获取证书RSA类型 
        public override int GetCerType()
        {
            return 1;
        }
        //获取服务器数字证书信息
        public override String CheckCert()
        {
            return "";
        }
        // 获取设备编号
        public override String GetDeviceNum()
        {
            try
            {
                // Repeats the CAInit configuration so this works even when CAInit was never
                // called, then returns the serial number of the first certificate in a freshly
                // listed store.
                TCA.config("<TopESA Host='203.0.113.10' Port='80' Path='/TopESAServer' Time='0' />");
                return CertStore.listAllCerts().get(0).serialNumber();
            }
            catch (Exception ex)
            {
                ShowLog("[Error]:" + ex.Message + Environment.NewLine + "Stack:" + ex.StackTrace);
                // Unlike the other methods, failure reaches the caller as an exception rather than
                // an empty string.
                throw ex;
            }
        }
        // 获取是否需要根证书验证
        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
