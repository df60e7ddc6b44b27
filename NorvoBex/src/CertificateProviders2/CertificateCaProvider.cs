/*
 * Wraps a COM certificate collection that picks signing and encryption certificates from a token
 * by issuer and key-usage filter. It uses them to sign, verify, seal and open data and to report
 * certificate details. CAInit creates the shared collection, CertInit loads both certificates into
 * fields, and the getters load the signing certificate lazily while its field is still null.
 * Verification builds a throwaway certificate from supplied base64 instead of using the selected
 * ones. Most members catch exceptions, log them and return an empty string, "false" or 0, and the
 * class also emits page script and OBJECT markup for the same steps.
 */
using System;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;

using CertificateLib;
using System.Windows.Forms;
using System.ComponentModel;
using AxIWEBOALib;

using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Management;

namespace CertificateProviders2
{
    /// <summary>
    /// One collection is shared by both load methods, and each load rewrites its filter properties
    /// before calling Load, so the object keeps the filter of the last load.
    /// </summary>
    class CertificateCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Set by LoadSigningCertificate and null until a load finds a match, or again after
        /// CAClose; a null value is what triggers the lazy reload in the getters.
        /// </summary>
        private CertificateXClass SignSelCertX = null;
        /// <summary>
        /// Set by LoadEncryptCertificate and read by GetCertEncrypt, GetEncryptSK and GetDecryptSK.
        /// </summary>
        private CertificateXClass EncryptSelCertX = null;
        /// <summary>
        /// Created by CAInit, or on demand by the two verify methods. The load methods and the
        /// local-file branch of GetEncryptSK use it without a null check, so they throw when it is
        /// missing, and the callers' catch blocks turn that into failure values.
        /// </summary>
        private CertificateCollectionXClass certificateCollectionX = null;
        /// <summary>
        /// GetProgID returns this array itself, so a caller that writes into it changes what every
        /// later call sees.
        /// </summary>
        string[] ProgID = new string[] { "", "" };

        public override int CAType()
        {
            return 178;
        }

        public override string GetIssuer()
        {
            // A missing or empty setting falls back to the fixed root name, which is also the name
            // GetCertUnitName tests for.
            string Issuer = ConfigurationManager.AppSettings["BJCA_Issuer"];
            if (string.IsNullOrEmpty(Issuer))
            {
                Issuer = "BJCA ROOT CA";
            }
            return Issuer;
        }

        /// <summary>
        /// Returns 1 once the collection object exists, or logs and returns 0 if construction
        /// throws; stype is not used.
        /// </summary>
        public override int CAInit(int stype)
        {
            try
            {
                certificateCollectionX = new CertificateCollectionXClass();
                return 1;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA SDK初始化失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }

        }
        public override string[] GetProgID()
        {
            return ProgID;
        }

        public override void CAClose()
        {
            // After this, the load methods throw until CAInit runs again, while DataVerify and
            // DataVerifyOnServer recreate the collection themselves.
            certificateCollectionX = null;
            SignSelCertX = null;
            EncryptSelCertX = null;
        }

        public bool LoadSigningCertificate()
        {
            // Every property is set again on each call because LoadEncryptCertificate reuses the
            // same collection with a different key-usage filter.
            certificateCollectionX.ProviderModuleName = "NetCryptoKit.P11.document.1";
            certificateCollectionX.CryptoInterface = 3;
            certificateCollectionX.Quiet = 1;
            certificateCollectionX.CF_KeyUsage = 0x20;
            certificateCollectionX.CF_Issuer_Contains = GetIssuer();
            // A result of 0 returns false and leaves the field unchanged, 1 takes the single entry
            // at index 0, and any other value opens the selection dialog and returns true whatever
            // the dialog hands back.
            int vv = certificateCollectionX.Load();
            if (vv == 0)
            {
                return false;
            }
            else if (vv == 1)
            {
                SignSelCertX = (CertificateXClass)(certificateCollectionX.GetAt(0));
                return true;
            }
            else
            {
                SignSelCertX = (CertificateXClass)(certificateCollectionX.SelectCertificateDialog());
                return true;
            }
        }

        /// <summary>
        /// Same steps as LoadSigningCertificate, except the key-usage filter is 0x10 and the result
        /// goes to EncryptSelCertX.
        /// </summary>
        public bool LoadEncryptCertificate()
        {
            certificateCollectionX.ProviderModuleName = "NetCryptoKit.P11.document.1";
            certificateCollectionX.CryptoInterface = 3;
            certificateCollectionX.Quiet = 1;
            certificateCollectionX.CF_KeyUsage = 0x10;
            certificateCollectionX.CF_Issuer_Contains = GetIssuer();
            int vv = certificateCollectionX.Load();
            if (vv == 0)
            {
                return false;
            }
            else if (vv == 1)
            {
                EncryptSelCertX = (CertificateXClass)(certificateCollectionX.GetAt(0));
                return true;
            }
            else
            {
                EncryptSelCertX = (CertificateXClass)(certificateCollectionX.SelectCertificateDialog());
                return true;
            }
        }

        public override int CertInit(int stype, string strAppObj, string Tname)
        {
            try
            {
                // The && short-circuits, so if the signing load fails the encryption certificate
                // is never loaded and the result is 0. Exceptions from either load, such as a null
                // collection before CAInit, are logged and also give 0. stype, strAppObj and Tname
                // are not used.
                return LoadSigningCertificate() && LoadEncryptCertificate() ? 1 : 0;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 加载证书失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // The lazy load's return value is ignored, so when nothing matches the field stays
                // null. The property access then throws into the catch, and the method returns an
                // empty string; the getters below follow the same pattern.
                if (SignSelCertX == null)
                {
                    LoadSigningCertificate();
                }
                return SignSelCertX.SerialNumber;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 获取唯一标识失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }

        }

        public override string GetCertUnitName()
        {
            try
            {
                if (SignSelCertX == null)
                {
                    LoadSigningCertificate();
                }
                string certunitname = SignSelCertX.FriendlyName;
                // Only when the issuer contains the default root name are the last six characters
                // of the friendly name cut off, so a 10-character name keeps its first 4. A name
                // shorter than six characters makes Substring throw, and the catch turns that into
                // an empty string.
                if (SignSelCertX.Issuer.ToUpper().Contains("BJCA ROOT CA"))
                {
                    certunitname = certunitname.Substring(0, certunitname.Length - 6);
                }
                return certunitname;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 获取证书用户名称失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }

        }
        public override string GetCertValidDate()
        {
            try
            {
                if (SignSelCertX == null)
                {
                    LoadSigningCertificate();
                }
                // The component's expiry text is returned as is, without parsing or formatting.
                string d = SignSelCertX.NotAfterSystemTime;
                return d;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 获取证书有效期失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string strAppObj)
        {
            try
            {
                if (SignSelCertX == null)
                {
                    LoadSigningCertificate();
                }
                // Returns the issuer of the signing certificate; strAppObj is not used.
                return SignSelCertX.Issuer;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 获取证书DN失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }

        }
        public override string GetCertSubject()
        {
            // There is no try/catch here: a field still null after loading yields an empty string,
            // but an exception from LoadSigningCertificate reaches the caller.
            if (SignSelCertX == null)
            {
                LoadSigningCertificate();
            }
            return SignSelCertX == null ? "" : SignSelCertX.OrganizationCode;
        }

        public override string GetCertConext()
        {
            try
            {
                if (SignSelCertX == null)
                {
                    LoadSigningCertificate();
                }
                // Returns the signing certificate's content, while GetCertEncrypt returns the
                // encryption certificate's content.
                return SignSelCertX.Content;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 获取证书内容失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }


        public override string SignData(string strData, Int16 nSignMethod)
        {
            try
            {
                if (SignSelCertX == null)
                {
                    LoadSigningCertificate();
                }
                // nSignMethod is not used, and every request goes through PKCS1String on the
                // signing certificate. A failure is logged together with the input data.
                string sig = SignSelCertX.PKCS1String(strData);
                return sig;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 正文签章失败：" + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine + strData);
                return "";
            }
        }

        /// <summary>
        /// The certificate is always built from strCertBase64; a collection is created first if
        /// none exists yet. Returns "OK" or "false", never
        /// throws, and the catch also logs the data, certificate and signature.
        /// </summary>
        public override string DataVerify(string strData, string strCertBase64, string strSignValue, Int16 stype, string VerifyDN, Int16 checkDeviceId, Int16 nIsCheck)
        {
            try
            {
                // stype, VerifyDN, checkDeviceId and nIsCheck do not affect the result.
                string signR = "OK";
                if (certificateCollectionX == null)
                {
                    certificateCollectionX = new CertificateCollectionXClass();

                }
                CertificateXClass verifyCertX = (CertificateXClass)(certificateCollectionX.CreateCertificateBase64(strCertBase64));
                // The component's result is compared with the literal text "false", and any other
                // returned text leaves the result at "OK".
                if (((string)verifyCertX.PKCS1Verify(strSignValue, strData)).ToString() == "false")
                {
                    signR = "false";
                }

                return signR;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 正文验签失败：" + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine + strData + Environment.NewLine + strCertBase64 + Environment.NewLine + strSignValue);
                return "false";
            }
        }
        //数据在线验签
        public override string DataVerifyOnServer(string strData, string strCertBase64, string strSignValue)
        {
            try
            {
                // Runs the same local PKCS1Verify as DataVerify, and its catch logs only the
                // message and stack trace, not the inputs.
                string vSignR = "OK";
                if (certificateCollectionX == null)
                {
                    certificateCollectionX = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCertX = (CertificateXClass)(certificateCollectionX.CreateCertificateBase64(strCertBase64));
                if (((string)verifyCertX.PKCS1Verify(strSignValue, strData)).ToString() == "false")
                {
                    vSignR = "false";
                }
                return vSignR;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 正文验签失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "false";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                if (EncryptSelCertX == null)
                {
                    LoadEncryptCertificate();
                }
                return EncryptSelCertX.Content;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 获取证书内容失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strCertBase64, string address)
        {
            string retstr = "";
            // A certificate file at address takes priority over the token's encryption
            // certificate.
            if (File.Exists(address))
            {
                ShowLog("###检测到客户端本地证书，程序将优先使用客户端本地证书加密秘钥...");
                // PEM markers and CRLF pairs are removed first, then lone CR and LF, which leaves
                // a single base64 line for CreateCertificateBase64.
                string CertBaseStr = File.ReadAllText(address).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                CertBaseStr = CertBaseStr.Replace("\r", "");
                CertBaseStr = CertBaseStr.Replace("\n", "");
                try
                {
                    CertificateXClass fileCertX = (CertificateXClass)(certificateCollectionX.CreateCertificateBase64(CertBaseStr));
                    // The strCertBase64 argument is the payload being sealed, and it is enveloped
                    // to the certificate read from the file.
                    retstr = fileCertX.EnvSeal(strCertBase64);
                }
                catch (System.Exception ex)
                {
                    WriteLog(LogLevel.Error, "BJCA 客户端本地证书获取加密秘钥失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("###客户端本地证书，加密秘钥失败，使用服务器证书加密秘钥...");
                try
                {
                    // The token is reloaded on every call. If nothing matches, EncryptSelCertX
                    // keeps its earlier value, and if that is null the EnvSeal call throws into
                    // the catch and the method returns an empty string.
                    LoadEncryptCertificate();
                    retstr = EncryptSelCertX.EnvSeal(strCertBase64);
                }
                catch (System.Exception ex)
                {
                    WriteLog(LogLevel.Error, "BJCA 服务器证书获取加密秘钥失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                    return "";
                }
            }
            return retstr;
        }

        /// <summary>
        /// The token is reloaded on every call. A load failure, an EnvOpen error or bad base64
        /// returns an empty string.
        /// </summary>
        public override string GetDecryptSK(string strEncSymKeyBase64)
        {
            try
            {
                //解密逻辑
                if (!LoadEncryptCertificate())
                {
                    return "";
                }
                // EnvOpen returns base64, which is decoded to bytes and then read as UTF-8 text.
                byte[] decryptbyte = Convert.FromBase64String(EncryptSelCertX.EnvOpen(strEncSymKeyBase64));
                //返回文本
                return Encoding.UTF8.GetString(decryptbyte);
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 解密秘钥失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder vStr = new StringBuilder();
            string issuer = GetIssuer();

            // The version falls back to "0.0.0" and is written into the EpClientVersion property
            // of the generated object.
            string isv = ConfigurationManager.AppSettings["AlvorioBJCAVersion"];
            if (string.IsNullOrEmpty(isv))
            {
                isv = "0.0.0";
            }
            vStr.AppendLine("  /* BJCA */");
            vStr.AppendLine("var _EpClient = {");
            vStr.AppendLine("\tgetSignCert: function(){//$?");
            // The issuer is spliced into the filter expression inside single quotes. The signing
            // lookup accepts key-usage value 0x20 or 0x80, while the encryption lookup below
            // accepts only 0x10, and each lookup returns the first match or null.
            vStr.AppendLine("\t\tvar collection = CertificateCollection.Filter(\"Issuer contains '" + issuer + "' and KeyUsage == 0x20 or Issuer contains '" + issuer + "' and KeyUsage == 0x80\");");
            vStr.AppendLine("\t\tif (collection.Count > 0) return collection.Item(0);");
            vStr.AppendLine("\t\treturn null;");
            vStr.AppendLine("\t},");
            vStr.AppendLine("\tgetEncryptCert: function(){");
            vStr.AppendLine("\t\tvar collection = CertificateCollection.Filter(\"Issuer contains '" + issuer + "' and KeyUsage == 0x10\");");
            vStr.AppendLine("\t\tif (collection.Count > 0)  return collection.Item(0);");
            vStr.AppendLine("\t\treturn null;");
            vStr.AppendLine("\t},");
            vStr.AppendLine("\tSignData: function(plain){");
            vStr.AppendLine("\t\tvar cert = this.getSignCert();");
            vStr.AppendLine("\t\tif (cert == null) return null;");
            vStr.AppendLine("\t\techo(plain);");
            vStr.AppendLine("\t\treturn cert.PKCS1WithAttach(plain);");
            vStr.AppendLine("\t},");
            vStr.AppendLine("\tVerifyData: function(dataValue, signValue){");
            vStr.AppendLine("\t\tvar cert = this.getSignCert();");
            vStr.AppendLine("\t\tvar rsult = cert.PKCS1Verify(signValue, dataValue);");
            vStr.AppendLine("\t\treturn rsult;");
            vStr.AppendLine("\t},");

            vStr.AppendLine("\tEnvSeal: function(plain){//加密文本");
            vStr.AppendLine("\t\tvar cert = this.getEncryptCert();");
            vStr.AppendLine("\t\tif (cert == null) return null;");
            // The generated EnvSeal converts text with encodeUTF16toUTF8 before sealing, and
            // SignData calls echo; this script does not define either function, so the page must
            // supply both.
            vStr.AppendLine("\t\tplain = encodeUTF16toUTF8(plain);");
            vStr.AppendLine("\t\treturn cert.EnvSeal(plain);");
            vStr.AppendLine("\t},");
            vStr.AppendLine("\tEnvOpen: function(plain){//解密加密文本");
            vStr.AppendLine("\t\tvar client = this.getEncryptCert();");
            vStr.AppendLine("\t\tif (client == null) return null;");
            vStr.AppendLine("\t\treturn client.EnvOpen(plain);");
            vStr.AppendLine("\t},");
            vStr.AppendLine("\t\tEpClientVersion:'" + isv + "'");
            vStr.AppendLine("};\r\n");

            // doSign is a top-level wrapper, so page script can sign without referring to
            // _EpClient.
            vStr.AppendLine("function doSign(plain){");
            vStr.AppendLine("\treturn _EpClient.SignData(plain);");
            vStr.AppendLine("}");
            return vStr;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder vStr = new StringBuilder();
            // All three OBJECT tags load from the same CAB and version, and the
            // CertificateCollection ID is the name the generated getSignCert and getEncryptCert
            // call.
            vStr.AppendLine("<OBJECT ID=\"CertificateCollection\" CLASSID=\"CLSID:1721D1DF-C768-4CE9-9936-431DEEB0D6C3\" CODEBASE=\"/tools/BJCA2.0.0/certificate.CAB#version=2,0,0,0\"></OBJECT>");
            vStr.AppendLine("<OBJECT ID=\"Hash\" CLASSID=\"CLSID:14032228-E858-4F7D-B15E-B9DF482878C8\" CODEBASE=\"/tools/BJCA2.0.0/certificate.CAB#version=2,0,0,0\"></OBJECT>");
            vStr.AppendLine("<OBJECT ID=\"Encoder\" CLASSID=\"CLSID:39FF3DEB-F314-46A6-9515-3C58FD89347F\" CODEBASE=\"/tools/BJCA2.0.0/certificate.CAB#version=2,0,0,0\"> </OBJECT>");
            return vStr;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, just as EpClientAxdName returns an empty name.
            StringBuilder vStr = new StringBuilder();
            return vStr;
        }

        public override string EpClientAxdName()
        {
            return "";
        }


        /// <summary>
        /// 返回证书种类
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "BJCA";
        }


        public override string GetDeviceNum()
        {
            try
            {
                // A new COM object is created on each call and queried with argument 0; a failure
                // is logged and rethrown instead of being turned into a value.
                HSICCERTXLib.CertXClass hsicClass = new HSICCERTXLib.CertXClass();
                return hsicClass.Alvorio_GetDevSN(0).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 获取USBKey唯一编码失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                throw ex;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 检测PIN码
        /// </summary>
        /// <param name="strPIN"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPIN)
        {
            AxDocEdit axDocEdit = null;
            Form f = null;
            try
            {
                // The ActiveX control is added to a Form that is never shown, between BeginInit
                // and EndInit, so that it is initialized before CheckUserPin is called on it.
                axDocEdit = new AxDocEdit();
                f = new Form();
                ((ISupportInitialize)(axDocEdit)).BeginInit();
                f.Controls.Add(axDocEdit);
                ((ISupportInitialize)(axDocEdit)).EndInit();
                // The method returns 1 when the component returns 1, 0 for any other component
                // result, and 2 when an exception is thrown.
                int aa = axDocEdit.CheckUserPin(28, strPIN, "");
                if (aa == 1) return 1;
                else return 0;
            }
            catch (System.Exception ex)
            {
                WriteLog(LogLevel.Error, "BJCA 验证PIN码失败：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The form is closed and the control disposed on every path, including the
                // exception path.
                if (f != null)
                {
                    f.Close();
                }
                ((Component)axDocEdit).Dispose();
            }



        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                // Always returns "OK", because nothing inside the try can throw.
                return "OK";
            }
            catch (System.Exception ex)
            {
                return "false";
            }
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns fixed values under the serial, certificate and signature keys, whatever
            // certificate is loaded or not.
            return new Dictionary<string, string>(){
                {Return_CertSN,"162718297128719"},{Return_Cert64,"MIICBTCCAaqgAwIBAgIIG2kuZEszFO8wCgYIKoEcz1UBg3UwXjELMAkGA1UEBhMCY24xETAPBgNVBAoTCEVQb2ludENBMQ0wCwYDVQQLEwRUZXN0MUcwRQYDVQQDEz5FUG9pbnRDQSBQZXJzb25hbCBUZXN0IFNpZ25pbmcgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IC0gRzIwHhcNMTcwMzE1MDIzOTI4WhcNMTcwNTE1MjM1OTU5WjAsMQswCQYDVQQGEwJDTjEdMBsGA1UEAwwU5reu6IKh5Lmf6K6k6K+B5rWLMTAwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQkZSEt1hVYPT05C5WGEVN9VT4l8cmmAMti98Krs4Nc8fQKBXYLjXAbvXxUDvPaHjd4fCwKXCPRmQsLX0WLta6oo3oweDAfBgNVHSMEGDAWgBQVY5rDc8Dl0PhM/TTAX1ew6L5XSjApBgNVHSAEIjAgMB4GBiqBHIbmIAIwFAYOKoEchuYgBgEBEAYIKoEcAYbvOgEwHQYDVR0OBBYEFG1K9ja3lOccvETnSjzop10QCGDAMAsGA1UdDwQEAwIGwDAKBggqgRzPVQGDdQOBSQAwRgIhAMDqG3eFKXlCpAkI1jgbpdwAtCf2UAGxBDtlbLmT4H8mAiEAtix11zoIjHiyEXadVxxpoeOvo+6nVTuXbKY0yEXHOw0="},{Return_Cert64_Signature,"MEYCIQCcIXDsds1BK9OiuVpy2O/jhsyES7/jrtNKYzvqwkzkBwIhALtaIRSzthVFZejfs6BA6+EUiGV9GViuLrbN2ORs2y/t"}
                };
        }
    }
}
