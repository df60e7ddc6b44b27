/*
 * Adapts a certificate component to the NorvoBex.CommonCA contract. It picks a signing and an
 * encryption certificate from the local store, reports their serial number, subject, issuer,
 * expiry and content, signs and verifies PKCS#1 data, and seals or opens envelopes. The getters
 * read m_cert and m_certEncrypt, which are set by the pick methods and the envelope methods, so
 * CertInit has to succeed before the getters return anything; CAClose clears both fields. Most
 * certificate methods catch exceptions, log them with a numbered message and return "", 0 or
 * "False" instead of throwing. The remaining members emit fixed HTML and JavaScript that let a
 * browser page create the device object and load its scripts.
 */
using System;
using System.IO;
using System.Web;
using NetONEX;
using NorvoBex;

namespace CertificateBridge29
{
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Filter values assigned to CF_KeyUsage when loading signing (32) or encryption (16)
        /// certificates; CryptoInterfaceSoft and QuietYes are passed unchanged to the component's
        /// CryptoInterface and Quiet properties.
        /// </summary>
        private const int KeyUsageDigitalSignature = 32;
        private const int KeyUsageKeyEncipherment = 16;
        private const int CryptoInterfaceSoft = 3;
        private const int QuietYes = 1;

        /// <summary>
        /// Two empty strings returned by GetProgID; the array itself is returned, so any change a
        /// caller makes to it persists in this instance.
        /// </summary>
        private string[] m_sProgid = { "", "" };
        /// <summary>
        /// Signing certificate read by GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN,
        /// GetCertConext and SignData; while it is null those calls throw internally, log, and
        /// return "".
        /// </summary>
        private CertificateX m_cert;  //当前证书  
        /// <summary>
        /// Encryption certificate read by GetCertEncrypt; it is overwritten by
        /// PickEncryptCertificate, GetEncryptSK's store branch and GetDecryptSK.
        /// </summary>
        private CertificateX m_certEncrypt;  //当前证书  
        /// <summary>
        /// A new instance is created in every method that uses it, so it carries no state from one
        /// call to the next.
        /// </summary>
        private Base64XClass m_Base64;  //Base64转换类  

        public override int CAType()
        {
            return 276;
        }

        /// <summary>
        /// 返回加载本CA证书控件时的PROGID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return m_sProgid;
        }

        /// <summary>
        /// 选取签名证书
        /// </summary>
        /// <returns></returns>
        private bool PickSignatureCertificate()
        {

            // Loads the signing-usage certificates and chooses by count: 0 returns false and
            // leaves m_cert as it was, 1 takes that certificate without any UI, and 2 or more
            // shows the selection dialog.
            CertificateCollectionXClass m_collection = new CertificateCollectionXClass();
            m_collection.CF_KeyUsage = KeyUsageDigitalSignature;
            m_collection.CryptoInterface = CryptoInterfaceSoft;
            int n = m_collection.Load();
            if (n == 0)
            {
                return false;
            }

            if (n == 1)
            {
                m_cert = m_collection.GetAt(0);
            }
            else
            {
                m_cert = m_collection.SelectCertificateDialog();
            }

            // Quiet is set on whichever certificate was chosen, before any later PKCS1String call
            // uses it.
            m_cert.Quiet = QuietYes;
            return true;
        }

        /// <summary>
        /// 选取加密证书
        /// </summary>
        /// <returns></returns>
        private bool PickEncryptCertificate()
        {

            // Same count-based choice as PickSignatureCertificate, but filtered on key
            // encipherment and stored in m_certEncrypt.
            CertificateCollectionXClass m_collection = new CertificateCollectionXClass();
            m_collection.CF_KeyUsage = KeyUsageKeyEncipherment;
            m_collection.CryptoInterface = CryptoInterfaceSoft;
            int n = m_collection.Load();
            if (n == 0)
            {
                return false;
            }
            if (n == 1)
            {
                m_certEncrypt = m_collection.GetAt(0);
            }
            else
            {
                m_certEncrypt = m_collection.SelectCertificateDialog();
            }

            m_certEncrypt.Quiet = QuietYes;
            return true;
        }

        /// <summary>
        /// CA环境初始化
        /// </summary>
        /// <param name="connectType">连接类型</param>
        /// <returns></returns>
        public override int CAInit(int connectType)
        {
            try
            {
                // No environment is set up here; the method returns 1 without doing any work.
                return 1; //1 成功  
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误1:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭CA连接
        /// </summary>
        /// <returns></returns>
        public override void CAClose()
        {
            // After this, every getter that reads these fields fails internally and returns ""
            // until CertInit runs again.
            m_cert = null;
            m_certEncrypt = null;
        }

        /// <summary>
        /// 获取证书 连接
        /// </summary>
        /// <param name="destType">签名设备类型</param>
        /// <param name="pin">密码</param>
        /// <param name="signOrEncKey">标识</param>
        /// <returns></returns>
        public override int CertInit(int destType, string pin, string signOrEncKey)
        {
            try
            {
                // The && short-circuits, so the encryption certificate is picked only when a
                // signing certificate was found. The result is 1 only if both were found;
                // destType, pin and signOrEncKey are not used.
                if (PickSignatureCertificate() && PickEncryptCertificate())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误2:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获得证书序列号
        /// </summary>
        /// <returns>Return cerSn  0 error</returns>
        public override string GetCertSN()
        {
            try
            {
                // Reads the serial as the component's hex string; before CertInit m_cert is null
                // and the catch returns "".
                return m_cert.SerialNumberHex;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误3:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns>Return 单位  0 error</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Takes the text after the first '=' in the last comma-separated part of the
                // subject: "CN=a, O=b, C=CN" splits into "CN=a", " O=b" and " C=CN", and the last
                // part yields "CN". A last part with no '=' raises an index error, which is caught
                // and gives "".
                string[] vCertXXX = m_cert.Subject.Split(',');
                return vCertXXX[vCertXXX.Length - 1].Split('=')[1].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误4:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获得证书有效期
        /// </summary>
        /// <returns>Return 证书期yyyyMMdd  0 error</returns>
        public override string GetCertValidDate()
        {


            try
            {
                // Returns the component's NotAfterSystemTime string as it is, without reformatting
                // it.
                return m_cert.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误5:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }

        }

        public override string GetCertDN(string port)
        {
            try
            {
                // Returns the issuer of the signing certificate; the port argument is ignored.
                return m_cert.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误6:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Content of the signing certificate, the counterpart of GetCertEncrypt's
                // m_certEncrypt.Content.
                return m_cert.Content;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误7:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// p1签名
        /// </summary>
        /// <param name="src"></param>
        /// <param name="usage"></param>
        /// <returns></returns>
        public override string SignData(string src, short usage)
        {
            try
            {
                // Re-picks on every call, so signing can show the selection dialog each time there
                // are several certificates. The bool result is ignored: with no certificates
                // m_cert keeps its earlier value, or stays null and the catch returns "".
                PickSignatureCertificate();
                // PKCS1String receives src unchanged.
                return m_cert.PKCS1String(src).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误8:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "\r\n" + src);
                return "";
            }
        }
        /// <summary>
        /// p1验证签名
        /// </summary>
        /// <param name="originalData"></param>
        /// <param name="base64Cert"></param>
        /// <param name="signValue"></param>
        /// <returns></returns>
        public override string DataVerify(string originalData, string base64Cert, string signValue,
            short cert, string szCaPath, short usage, short checkCrl)
        {
            try
            {


                // The verifying certificate is built from the caller's base64Cert, not from
                // m_cert, so verification needs no prior CertInit.
                CertificateCollectionXClass vCollection = new CertificateCollectionXClass();
                CertificateX verifyCert = vCollection.CreateCertificateBase64(base64Cert);
                m_Base64 = new Base64XClass();
                // The original text is base64-encoded before PKCS1Verify, and a return of 0 maps
                // to "True". Any other return value, or any exception, yields "False".
                if (verifyCert.PKCS1Verify(signValue, m_Base64.EncodeString(originalData)) == 0)
                {
                    return "True";
                }
                else
                {
                    return "False";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误9:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "\r\n" + originalData + "\r\n" + base64Cert + "\r\n" + signValue);
                return "False";
            }
        }

        /// <summary>
        /// 验证服务器签名
        /// </summary>
        /// <param name="originalData"></param>
        /// <param name="signValue"></param>
        /// <param name="yamDataText"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string originalData, string signValue, string yamDataText)
        {
            // Server-side verification is not performed; the method returns "False" for any input.
            return "False";
        }

        /// <summary>
        /// 获取加密证书base64
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Empty until CertInit, GetEncryptSK's store branch or GetDecryptSK has set
                // m_certEncrypt.
                return m_certEncrypt.Content;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误10:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string data, string cer)
        {
            string result = "";

            // cer is treated as a path first: an existing file supplies the recipient certificate,
            // otherwise one is taken from the local store.
            if (System.IO.File.Exists(cer))
            {
                ShowLog("读取公钥文件   ");
                // Strips the PEM markers and line breaks to leave bare base64: "-----BEGIN
                // CERTIFICATE-----\nMIIB\nAAA\n-----END CERTIFICATE-----" becomes "MIIBAAA". This
                // read sits outside the try, so I/O errors propagate to the caller.
                string filePath = System.IO.File.ReadAllText(cer).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                filePath = filePath.Replace("\n", "");
                filePath = filePath.Replace("\r", "");
                try
                {
                    m_Base64 = new Base64XClass();
                    CertificateCollectionXClass m_collection = new CertificateCollectionXClass();
                    CertificateX fileCert = m_collection.CreateCertificateBase64(filePath);
                    // data is base64-encoded before EnvSeal; GetDecryptSK undoes both steps in the
                    // reverse order.
                    result = fileCert.EnvSeal(m_Base64.EncodeString(data));
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "错误11:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("读取硬件key");
                try
                {
                    // Loads the key-encipherment certificates and assigns the chosen one to
                    // m_certEncrypt, so a later GetCertEncrypt returns this certificate.
                    CertificateCollectionXClass m_collection = new CertificateCollectionXClass();
                    m_Base64 = new Base64XClass();
                    m_collection.CF_KeyUsage = KeyUsageKeyEncipherment;
                    m_collection.CryptoInterface = CryptoInterfaceSoft;
                    int n = m_collection.Load();
                    if (n == 0)
                    {
                        m_certEncrypt = m_collection.GetAt(0);
                    }
                    else
                    {
                        m_certEncrypt = m_collection.SelectCertificateDialog();
                        m_certEncrypt.Quiet = QuietYes;
                    }

                    // Same base64-then-seal sequence as the file branch, using the store
                    // certificate.
                    result = m_certEncrypt.EnvSeal(m_Base64.EncodeString(data));
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "错误12:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }

            return result;
        }

        public override string GetDecryptSK(string data)
        {
            try
            {
                // The count from Load is ignored here; the selection dialog is shown whatever the
                // number of certificates.
                CertificateCollectionXClass collection = new CertificateCollectionXClass();
                m_Base64 = new Base64XClass();
                collection.CF_KeyUsage = KeyUsageKeyEncipherment;
                collection.CryptoInterface = CryptoInterfaceSoft;
                collection.Load();
                m_certEncrypt = collection.SelectCertificateDialog();
                m_certEncrypt.Quiet = QuietYes;
                // EnvOpen recovers the base64 text that GetEncryptSK sealed, and DecodeString
                // turns it back into the original string.
                string envOpen = m_certEncrypt.EnvOpen(data);
                return m_Base64.DecodeString(envOpen);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "错误13:" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 省平台环境
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // Emits an epInit function that creates the EpSignDevice object if the page has none
            // and then probes connect types for it.
            System.Text.StringBuilder vResult = new System.Text.StringBuilder();
            vResult.AppendLine("function epInit() {");
            // The window.EpSignDevice check creates the object only once, so epInit can be called
            // again without adding duplicate elements.
            vResult.AppendLine("    if (window.EpSignDevice == null) {");
            vResult.AppendLine("        var epSDObject = document.createElement(\"object\");");
            vResult.AppendLine("        epSDObject.name = \"EpSignDevice\";");
            vResult.AppendLine("        epSDObject.id = \"EpSignDevice\";");
            vResult.AppendLine("        epSDObject.width = 0;");
            vResult.AppendLine("        epSDObject.height = 0;");
            vResult.AppendLine("        epSDObject.classid = \"CLSID:9B96E7B5-39A7-4A3B-B13E-1B9FE3974B69\";");
            vResult.AppendLine("        epSDObject.codebase = \"EpCabSetup.CAB#version=8,0,1,10792\";");
            vResult.AppendLine("        document.body.insertAdjacentElement(\"afterBegin\", epSDObject);");
            vResult.AppendLine("    }");
            // d doubles before each attempt, so the loop tries 2, 4, 8, … up to 2^64. It returns
            // the first d for which caInit is nonzero and the page's certInit(d) returns a
            // non-empty value. A thrown error skips to the next d, and 0 means no value worked.
            vResult.AppendLine("    d = 1;");
            vResult.AppendLine("    for (var e = 0; e < 64; ++e) {");
            vResult.AppendLine("        d = d * 2;");
            vResult.AppendLine("        try {");
            vResult.AppendLine("            if (0 == EpSignDevice.caInit(d))");
            vResult.AppendLine("                continue;");
            vResult.AppendLine("            if (certInit(d) != \"\")");
            vResult.AppendLine("                return d;");
            vResult.AppendLine("        } catch (f) {");
            vResult.AppendLine("            continue;");
            vResult.AppendLine("        }");
            vResult.AppendLine("    }");
            vResult.AppendLine("    return 0;");
            vResult.AppendLine("}");
            return vResult;
        }
        /// <summary>
        /// 省平台环境
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder vResult = new System.Text.StringBuilder();
            // Static markup for the same object, with the same class id and element id that epInit
            // uses.
            vResult.AppendLine("<object width=\"0\" height=\"0\" classid=\"CLSID:9B96E7B5-39A7-4A3B-B13E-1B9FE3974B69\" id=\"EpSignDevice\"></object>");
            return vResult;
        }
        /// <summary>
        /// 省平台环境
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed "True"; the trailing comment lists True, File and Index as the recognised
            // values.
            return "True";//True|File|Index
        }

        #region 具体服务用

        /// <summary>
        /// 验证PIN码
        /// </summary>
        /// <param name="CerDataText"></param>
        /// <returns></returns>
        public override int CheckUserPin(string CerDataText)
        {
            // Returns 2 without inspecting CerDataText.
            return 2;
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 获取 IE导航至云签平台版本信息  用于兼容CAB版本定制化需求	
        /// </summary>
        /// <returns></returns>
        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Fixed version and class-id data; CaTypeJS is left empty.
            return new System.Collections.Generic.Dictionary<string, string>() { 
                { "CaTypeJS",""},
                {"SysIndex","8.0.0.10792"},
                {"ClassID","9B96E7B5-39A7-4A3B-B13E-1B9FE3974B69"}
            };
        }
        #endregion

        #region JS页面提交服务器数据源

        /// <summary>
        /// 页面引用的脚本
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            // Needs HttpContext.Current, so it only works during an ASP.NET request. Script paths
            // are built under the application path plus "caCertApp/".
            string vPath = HttpContext.Current.Request.ApplicationPath + "caCertApp/";
            System.Text.StringBuilder vResult = new System.Text.StringBuilder();
            // Each script URL carries the same sysrand query value.
            vResult.AppendLine("    <script language=\"javascript\" src=\"" + vPath + "js/epCaSign.js?sysrand=8.0.0.10792\"></script>");
            vResult.AppendLine("    <script language=\"javascript\" src=\"" + vPath + "js/CABase.js?sysrand=8.0.0.10792\"></script>");
            vResult.AppendLine("    <script language=\"javascript\" src=\"" + vPath + "js/epclient.js?sysrand=8.0.0.10792\"></script>");
            vResult.AppendLine("    <script language=\"javascript\" src=\"" + vPath + "js/SXCABase.js?sysrand=8.0.0.10792\"></script>");
            vResult.AppendLine("    <script language=\"javascript\" src=\"" + vPath + "js/base64.js?sysrand=8.0.0.10792\"></script>");
            return vResult;

        }
        #endregion

    }
}
