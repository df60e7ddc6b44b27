/*
 * Gives one certificate provider its behaviour. GetCertUnitName and IsPersionalKey read the
 * certificate text from GetCertConext, parse its UTF-8 bytes as an X509Certificate2 and inspect
 * the subject, sharing the parsed result through the certificate field. GetEncryptSK reads a
 * PEM-style file, strips its armour and line breaks, and passes it with the caller's certificate
 * string to a COM object that is created by CLSID and called by late binding. EpClientJS builds a
 * JavaScript SignData wrapper from app settings and ExtInfo unless UseCustomLayOut is set.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace CertificateProvider12
{
    /// <summary>
    /// 省级CA
    /// </summary>
    class CaCertificateProvider3 : CertificateAdapter2.CaCertificateProvider3
    {
        /// <summary>
        /// Cached parsed certificate: GetCertUnitName replaces it on every call, while
        /// IsPersionalKey parses only when it is still null.
        /// </summary>
        private X509Certificate2 certificate;

        public override int CAType()
        {

            return 195;
        }

        public override string GetCertUnitName()
        {

            string certstring_cs = GetCertConext();
            string qq = "";
            certificate = new X509Certificate2(Encoding.UTF8.GetBytes(certstring_cs));
            string subj = certificate.Subject;
            if (subj.ToLower().Contains("c=cn") || subj.ToLower().Contains("c=中国"))
            {
                string a = subj;
                // Both branches extract the same way: the text after the first "CN=" up to the
                // next comma. For example, with "CN=Acme Ltd, O=X, C=CN", b=0 and c=11, so
                // Substring(3, 8) gives "Acme Ltd".
                int b = a.IndexOf("CN=");
                int c = a.IndexOf(',', b);
                if (c == -1)
                {
                    // No comma follows, so CN is the last component and the rest of the string is
                    // taken.
                    qq = a.Substring(b + 3, a.Length - b - 3);
                }
                else
                {
                    qq = a.Substring(b + 3, c - b - 3);
                }
            }
            else
            {
                //如果是其他类型姓名
                string a = subj;
                int b = a.IndexOf("CN=");
                int c = a.IndexOf(',', b);
                if (c == -1)
                {
                    qq = a.Substring(b + 3, a.Length - b - 3);
                }
                else
                {
                    qq = a.Substring(b + 3, c - b - 3);
                }
            }
            return qq;
        }
        /// <summary>
        /// Returns "" when skfile does not exist, and also when the COM call throws (after the
        /// error is logged).
        /// </summary>
        public override string GetEncryptSK(string certstring_cs, string skfile)
        {
            // The algorithm type, key password and encryption algorithm type are fixed at "1", and
            // mac and pubkey are empty; all are passed to the COM methods as they are.
            string algotype = 1.ToString();
            string keypwd = 1.ToString();
            string mac = "";
            string encalgotype = 1.ToString();
            string pubkey = "";

            string retString = "";
            if (File.Exists(skfile))
            {
                ShowLog("调用江苏省农担版加密驱动对口令进行加密.");
                try
                {
                    Type type = Type.GetTypeFromCLSID(new Guid("FC522594-A4B2-4F22-A769-374F6AFA2E39"));
                    object AlgObj = Activator.CreateInstance(type);
                    // SetRootCert is called on the same instance before GetEncryptTK.
                    AlgObj.GetType().InvokeMember("SetRootCert", BindingFlags.InvokeMethod, null, AlgObj, new object[] { algotype });

                    string c1 = File.ReadAllText(skfile).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");//读取Content
                    // "\r\n" is removed before "\n" so that both Windows and Unix line endings
                    // leave a single-line base64 body.
                    c1 = c1.Replace("\r\n", "");
                    c1 = c1.Replace("\n", "");
                    // Arguments are passed in order: file body, certificate string, key password,
                    // mac, public key, encryption type. The result is converted with ToString.
                    retString = AlgObj.GetType().InvokeMember("GetEncryptTK", BindingFlags.InvokeMethod, null, AlgObj, new object[] { c1, certstring_cs, keypwd, mac, pubkey, encalgotype }).ToString();

                }
                catch (Exception e)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "加密出错:" + e.Message + Environment.NewLine + "堆栈:" + e.StackTrace);
                    retString = "";
                }
            }
            else
            {
                return "";
            }
            return retString;
        }
        public override string GetDecryptSK(string hexTK)
        {
            return "";
        }
        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "PROVINCECA";
        }



        public override StringBuilder EpClientJS()
        {
            StringBuilder sbStringBuilder = new StringBuilder();
            // SignType comes from app settings, defaults to "1" when missing or empty, and an
            // ExtInfo "SignType" entry overrides it.
            string signType = ConfigurationManager.AppSettings["SignType"];
            if (string.IsNullOrEmpty(signType))
            {
                signType = "1";
            }
            string applicationId = "";
            if (this.ExtInfo != null)
            {
                foreach (string key in this.ExtInfo.Keys)
                {
                    if (key == "tenantId")
                    {
                        // The tenantId entry becomes applicationId, the second argument of the
                        // emitted Sign call; it stays "" if absent.
                        applicationId = ExtInfo[key].ToString();
                    }
                    else if (key == "tenantId_P7")
                    {
                        string tenantId_p7 = ExtInfo[key].ToString();
                    }
                    else if (key == "SignType")
                    {

                        signType = ExtInfo[key].ToString();
                    }
                }
            }
            // When a custom layout is used, an empty builder is returned.
            if (UseCustomLayOut == false)
            {
                sbStringBuilder.AppendLine("function SignData(ContentN,strInputN){");
                sbStringBuilder.AppendLine(" return  Sign(ContentN, '" + applicationId + "','" + signType + StringTable.StringTable.GetString2(2073730) + signType + "');");
                sbStringBuilder.AppendLine("}");
                sbStringBuilder.AppendLine(StringTable.StringTable.GetString2(1340378));
            }
            return sbStringBuilder;

        }

        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// 是否是个人私钥(判断是否是个人私钥)
        /// </summary>
        /// <returns></returns>
        public override bool IsPersionalKey()
        {

            try
            {
                // IsPersionalKey treats a subject containing "c=cn" or "c=中国" (case-insensitive)
                // as not personal and any other subject as personal; any exception is logged and
                // yields false.
                if (certificate == null)
                {
                    string certstring_cs = GetCertConext();
                    certificate = new X509Certificate2(Encoding.UTF8.GetBytes(certstring_cs));
                }
                string subj = certificate.Subject;
                if (subj.ToLower().Contains("c=cn") || subj.ToLower().Contains("c=中国"))
                {
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "江苏农担CA 判断是否个人证书出错:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return false;

            }
        }

    }
}
