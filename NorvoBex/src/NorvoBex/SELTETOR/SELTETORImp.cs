/*
 * Adapts a USB-key certificate component to the CommonCA contract, so the host can sign, verify,
 * encrypt and decrypt with certificates held on a hardware token. CAInit creates one certificate
 * collection. InitSignCer and InitEncCer filter that collection by key usage and by the issuer
 * list from GetIssuer, then cache the chosen signing or encryption certificate in a field; most
 * getters call them lazily when the cached certificate is null. Seal reading and PIN checking host
 * ActiveX controls in short-lived hidden Forms. EpClientObj and EpClientJS emit object tags and
 * JavaScript that repeat the same certificate selection in the browser. Most methods catch
 * exceptions, log them, and return an empty string or a fixed failure value instead of throwing.
 */
using EpCertToolLib;
using System;
using System.Collections.Generic;
using System.Text;

using System.Windows.Forms;
using System.Management;

namespace NorvoBex.SELTETOR
{
    /// <summary>
    /// Stateful per instance: the cached certificates and the shared collection persist between
    /// calls until CAClose clears them, so one instance serves one token session.
    /// </summary>
    class SELTETORImp : CommonCA
    {
        private CertificateLib.CertificateXClass SignCer2 = null;
        private CertificateLib.CertificateCollectionXClass CertificateCollectionX2 = null;

        /// <summary>
        /// Signing certificate chosen by InitSignCer; it stays null until the first successful
        /// load, and every signing-side getter checks it before use.
        /// </summary>
        private CertificateX SignCer = null;
        /// <summary>
        /// Encryption certificate chosen by InitEncCer; the encrypt and decrypt paths reload it on
        /// each call instead of trusting this cached value.
        /// </summary>
        private CertificateX EncCer = null;
        /// <summary>
        /// Shared by both Init methods, which overwrite its filter properties before each Load, so
        /// its contents reflect whichever load ran last; certificates already copied into SignCer
        /// or EncCer keep their own references.
        /// </summary>
        private CertificateCollectionX certX;
        /// <summary>
        /// Handed out unchanged by GetProgID; nothing in this class modifies the array.
        /// </summary>
        private string[] ProgIDS = { "", "" };
        public override int CAType()
        {
            return 0x0180;
        }

        /// <summary>
        /// Must run before InitSignCer or InitEncCer, because those use certX without creating it;
        /// a failure here is logged and reported as 0.
        /// </summary>
        public override int CAInit(int CAType)
        {

            try
            {

                // Only the collection is created here; no token is read until a certificate is
                // requested.
                this.certX = new CertificateCollectionXClass();

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("JMSCA驱动初始化异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }
        /// <summary>
        /// After this, any getter whose cached certificate is null calls an Init method on a null
        /// certX, which throws inside its try block; those Init methods then return false. Only
        /// DataVerify and DataVerifyOnServer recreate the collection.
        /// </summary>
        public override void CAClose()
        {
            this.certX = null;
            SignCer = null;
            EncCer = null;
        }

        /// <summary>
        /// A non-empty "SELTETORIssuer" app setting wins; a missing or empty setting falls back to
        /// a built-in list of issuer names separated by '|'.
        /// </summary>
        public override string GetIssuer()
        {
            string Issuer = System.Configuration.ConfigurationManager.AppSettings["SELTETORIssuer"];
            // The same string is used as the issuer filter here and spliced into the browser
            // script by EpClientJS, so changing it affects both sides.
            if (string.IsNullOrEmpty(Issuer)) Issuer = "C=CN,O=BJCA,OU = BJCA,CN=Beijing SM2 CA|C=CN,S=HeiLongJiang,L=HaErBin,O = HeiLongJiang Provincial Certificate Authority co.Ltd,OU = HeiLongJiang Provincial Certificate Authority co.Ltd,CN = HeiLongJiang security CA|C=CN,O = GuiZhou Electronic Certificate CO.，LTD.,OU = GuiZhou Certification Authority,CN = GZCA SMTrust E1 Generic CA|C=CN S=贵州 L=贵阳 O=贵州省电子证书有限公司 OU=运营部 CN=GZCAOPERROOT";
            return Issuer;
        }
        /// <summary>
        /// Selects the signing certificate and returns true only when one was assigned; every
        /// exception, including a null certX, becomes false with nothing logged.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                // Quiet, the crypto interface, the provider module and the key usage of 32 are set
                // before Load on every call, because InitEncCer reuses the same collection with a
                // different key usage.
                this.certX.Quiet = 1;
                this.certX.CryptoInterface = 3;
                this.certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                this.certX.CF_KeyUsage = 32;
                this.certX.CF_Issuer_Contains = GetIssuer();
                // The branches below read Load's result as a count: 0 means nothing matched, 1
                // means exactly one certificate, and anything else means the user must choose.
                int tempLoad = this.certX.Load();

                if (tempLoad == 0)
                {
                    return false;
                }
                else if (tempLoad == 1)
                {
                    this.SignCer = this.certX.GetAt(0);
                    this.SignCer.Quiet = 1;

                    return true;
                }
                else
                {
                    // With several matches a selection dialog opens, so this call can block on
                    // user input; if the dialog yields null, the Quiet assignment throws and the
                    // catch returns false.
                    this.SignCer = this.certX.SelectCertificateDialog();
                    this.SignCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ce)
            {
                return false;
            }

        }
        /// <summary>
        /// Reads seal information for the given index through a seal ActiveX control. A null or
        /// empty result and any exception both become "", so callers cannot tell "no seal" from
        /// failure.
        /// </summary>
        public override string GetSealInfo(string index)
        {
            AxEpH5ToolLib.AxEpH5Tool seal = null;
            Form sealForm = null;
            try
            {
                // The control is wrapped in BeginInit/EndInit and added to a Form that is never
                // shown, which gives it a container before GetSealInfo is called on it.
                seal = new AxEpH5ToolLib.AxEpH5Tool();
                sealForm = new Form();
                ((System.ComponentModel.ISupportInitialize)seal).BeginInit();
                sealForm.Controls.Add(seal);
                ((System.ComponentModel.ISupportInitialize)seal).EndInit();

                string sealinfo = seal.GetSealInfo(index);
                if (string.IsNullOrEmpty(sealinfo))
                {
                    return "";
                }
                else
                {
                    return sealinfo;
                }
            }
            catch (Exception ce)
            {
                return "";
            }
            finally
            {
                // Disposing the Form also disposes the controls in its Controls collection, which
                // covers the seal control.
                if (sealForm != null)
                {
                    sealForm.Dispose();
                    sealForm = null;
                }
            }
        }

        /// <summary>
        /// Mirrors InitSignCer with key usage 16 and stores the result in EncCer; the same
        /// Load-count rules apply: 0 fails, 1 takes the first certificate, and more opens the
        /// dialog.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                this.certX.Quiet = 1;
                this.certX.CryptoInterface = 3;
                this.certX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                this.certX.CF_KeyUsage = 16;
                this.certX.CF_Issuer_Contains = GetIssuer();
                int tempLoad = this.certX.Load();

                if (tempLoad == 0)
                {
                    return false;
                }
                else if (tempLoad == 1)
                {
                    this.EncCer = this.certX.GetAt(0);
                    this.EncCer.Quiet = 1;

                    return true;
                }
                else
                {
                    this.EncCer = this.certX.SelectCertificateDialog();
                    this.EncCer.Quiet = 1;
                    return true;
                }
            }
            catch (Exception ce)
            {
                return false;
            }
        }


        /// <summary>
        /// Loads the signing certificate first and the encryption certificate second; if the
        /// signing load fails, the encryption load is never attempted. It returns 1 only when both
        /// succeed.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {

            try
            {

                if (!InitSignCer())
                {
                    return 0;
                }

                if (!InitEncCer())
                {
                    return 0;
                }
                else
                {
                    return 1;
                }


            }
            catch (Exception ex)
            {
                ShowLog("JMSCA证书初始化异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }

        /// <summary>
        /// Lazily loads the signing certificate. If that load fails, SignCer stays null, the
        /// property access throws, and the method logs and returns "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }

                return this.SignCer.SerialNumber;

            }
            catch (Exception ex)
            {
                ShowLog("JMSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's FriendlyName. It uses the same lazy-load and
        /// empty-on-failure pattern as GetCertSN but writes to WriteLog instead of ShowLog.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                return this.SignCer.FriendlyName;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JMSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Same logic and result as GetCertUnitName.
        /// </summary>
        public string GetPUName()
        {
            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                return this.SignCer.FriendlyName;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JMSCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

 
        /// <summary>
        /// Returns NotAfterSystemTime as the component formats it; no parsing or conversion happens
        /// here.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                return SignCer.NotAfterSystemTime;

            }
            catch (Exception ex)
            {
                ShowLog("JMSCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Always returns the signing certificate's Issuer after the usual lazy load, whatever
        /// WhichDN holds.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                return SignCer.Issuer;

            }
            catch (Exception ex)
            {
                ShowLog("JMSCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the signing certificate's Content, which is what a verifier later passes back as
        /// strCer to DataVerify.
        /// </summary>
        public override string GetCertConext()
        {

            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                return this.SignCer.Content;

            }
            catch (Exception ex)
            {
                ShowLog("JMSCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Signs strData with the token's signing key through PKCS1String; on any failure it logs,
        /// including the original text, and returns "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (this.SignCer == null)
                {
                    this.InitSignCer();
                }
                string Str1 = SignCer.PKCS1String(strData);
                return Str1;
            }
            catch (Exception ex)
            {
                ShowLog("JMSCA签名异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Verifies a signature against a base64 certificate without needing the token. It returns
        /// "1" for a valid signature and "0" for an invalid one or any exception.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {

                // Recreated here so verification still works after CAClose or without CAInit.
                if (this.certX == null)
                {
                    this.certX = new CertificateCollectionXClass();
                }
                CertificateX verifyCer = this.certX.CreateCertificateBase64(strCer);
                // The component reports success as 0. For example, a PKCS1Verify result of 0
                // becomes "1", and a result of 5 becomes "0".
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                else return "0";
            }
            catch (Exception ex)
            {
                ShowLog("JMSCA验签异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Uses the opposite encoding from DataVerify: a PKCS1Verify result of 0 returns "0", any
        /// other result returns "1", and an exception also returns "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {

                if (this.certX == null)
                {
                    this.certX = new CertificateCollectionXClass();
                }
                CertificateX verifyCer = this.certX.CreateCertificateBase64(Cer);
                verifyCer.Quiet = 1;
                // Quiet is set on the created certificate before verifying; DataVerify does not
                // set it.
                if (verifyCer.PKCS1Verify(Ds, OrgDate).ToString() == "0")
                {
                    return "0";
                }
                else return "1";
            }
            catch (Exception ex)
            {
                ShowLog("JMSCA验签异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }

        /// <summary>
        /// 加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            // Returns the encryption certificate's Content after a lazy load; if the load fails,
            // the null access is caught and "" is returned.
            try
            {
                if (this.EncCer == null)
                {
                    this.InitEncCer();
                }
                return this.EncCer.Content;

            }
            catch (Exception ex)
            {
                ShowLog("JMSCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Encrypts strData with a certificate file when strCertPath names an existing file, and
        /// otherwise with the token's encryption certificate. Either branch returns "" on failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {

            string miwen;
            if (System.IO.File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("JMSCA使用软证书加密");
                    string strSignCert = System.IO.File.ReadAllText(strCertPath);//缓存密钥所使用的证书路径
                    // Reduces PEM text to bare base64 for CreateCertificateBase64. For example,
                    // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes
                    // "MIIB"; the next two lines also strip lone \r or \n from files with Unix or
                    // mixed line endings.
                    string encCert = strSignCert.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    encCert = encCert.Replace("\r", "");
                    encCert = encCert.Replace("\n", "");
                    // This branch uses certX directly, so with no prior CAInit the null reference
                    // lands in the catch and the result is "".
                    CertificateX fileCer = certX.CreateCertificateBase64(encCert);
                    miwen = fileCer.PublicEncrypt(strData);
                    //用加密证书对缓存密码加密
                }
                catch (Exception ce)
                {
                    ShowLog("JMSCA证书公钥加密异常：" + ce.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ce.StackTrace);
                    miwen = "";
                }

            }
            else
            {
                try
                {
                    ShowLog("JMSCA使用CA锁加密");
                    // The encryption certificate is reloaded on every call, which can show the
                    // selection dialog each time several certificates match.
                    this.InitEncCer();
                    miwen = this.EncCer.PublicEncrypt(strData);
                }
                catch (Exception ce)
                {
                    ShowLog("JMSCA读Key加密异常：" + ce.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ce.StackTrace);
                    miwen = "";
                }
                //用加密证书对缓存密码加密
            }
            return miwen;
        }


        /// <summary>
        /// Decrypts with the token's private key after reloading the encryption certificate. If
        /// that reload fails, the previously cached EncCer is still used; if there is none, the
        /// null access is caught and "" is returned.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                this.InitEncCer();
                string miwen = this.EncCer.PrivateDecrypt(strData);
                return miwen;
            }
            catch (Exception ce)
            {
                ShowLog("JMSCA数据解密异常：" + ce.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ce.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds the browser-side script: global certificate variables, a base64 decoder, two
        /// selection functions, and methods attached to EpCaObj.prototype. The script reaches the
        /// hosted controls through $$ using the ids emitted by EpClientObj.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {

            StringBuilder result = new StringBuilder();
            string Issuer = GetIssuer();
            string licensekey = System.Configuration.ConfigurationManager.AppSettings["SELTETORLicenseKey"];
            // A non-empty "SELTETORLicenseKey" app setting replaces the built-in key; the value is
            // spliced into QianZhangInfo as a quoted literal.
            if (string.IsNullOrEmpty(licensekey)) licensekey = "3LKzp8gknhTBrYi1xoUCHJs3rdbeMSjTabufvyVSkis5s/47y9PRwnoy923L09tYjUhxtrGxXLDV1lAGAP5t7r/LlRKM3xe39elUfaQOkJrpwBYB5ZK4aWKS7bgkuKGXIP7v+XxFp9rIWv8JothGtVr7J1JUUX4tBHj6pyYLGZhI7CTszRbhDgZla7kdKPXghzCfbK8ZdKFwEyiNx+V5a98C+DbgfjlvMfVgMu9Il90RcVRhCVtAJ9lhuXSwCRJjO6/aQE0jiUd6M6w4fDbcgw==*3LKzp8gknhTBrYi1xoUCHJs3rdbeMSjTabufvyVSkis5s/47y9PRwnoy923L09tYjUhxtrGxXLDV1lAGAP5t7r/LlRKM3xe39elUfaQOkJrpwBYB5ZK4aWKS7bgkuKGXIP7v+XxFp9rIWv8JothGtVr7J1JUUX4tBHj6pyYLGZhI7CTszRbhDgZla7kdKPXghzCfbK8ZdKFwEyiNx+V5a+QgVPDnjHoAct6BIrJ1mvIRvCtZ/OWO34WzCuZORcKLIsLcU+gOGK5Iav8INTMDJQ==*|ZXBvaW50LWxpY2Vuc2UDMzY1eyJzcGxpdE1hcmsiOiJXQVE9IiwiYXBwbHlUaW1lIjoxNzExMDc2OTQ0MjY3LCJwdWJsaWNLZXlzIjoiTUlHZk1BMEdDU3FHU0liM0RRRUJBUVVBQTRHTkFEQ0JpUUtCZ1FDMXgvdzlNSEcrdDlyeEpFM3BhQnA5YWpoazF4MUV1NEczOTVaZEdORjRGTlRnMEU5OERTVXF2bDNaQzd2MWluRVg2VHRPZUNtbXZtdzhqQVNYT2lSVXlPc2FVVWVtby93WWcxTUJodVZKeUt6VmZWODNpKzVZSmpmS2FhSmpaRVVHYVNkMTRoTTQraW8yNFFBS3hGVktxN0Z0K1dLTGtLdm56alF3S3F1VDh3SURBUUFCIiwiZXhwaXJlVGltZSI6MzMyNjc5ODU3NDM2MjksIm1kNSI6IjM1OWNiYjkzOGE3NzU1YzRlMTQ4ZTE3OWIxMGU2NWE3Iiwic291cmNlRGF0YSI6bnVsbH0NMTcxMTA3Njk0NDI2Nw4zMzI2Nzk4NTc0MzYyOQMxNjIwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBALXH/D0wcb632vEkTeloGn1qOGTXHUS7gbf3ll0Y0XgU1ODQT3wNJSq+XdkLu/WKcRfpO054Kaa+bDyMBJc6JFTI6xpRR6aj/BiDUwGG5UnIrNV9XzeL7lgmN8ppomNkRQZpJ3XiEzj6KjbhAArEVUqrsW35YouQq+fONDAqq5PzAgMBAAGAnCfx9wYLfEmIxbzxJohJvB4B1QIt5opkIQxjgml2er5FIIGO+PzsNIcsynVqZLPBirwu0v6F/v+NK5CBvKz23iplfNw45g+TJwgRb3SncEJoewcs++jpDvvk90qdFfXkxbBOk04gkFE5W228zekIFZzbRFF2BuAn2lXPUXkjPbuAhkykB70QOo44HPPxJG+i+WDULooF82Qg0y3DYUPZHJDhaD0Oc68fXO2Nx0WwziGsFipZeItRisqzfpOz9/rgtc7gYY2dJI5f9S/oV48PDctsTiRSDi3isnfy7sE6jBnBzQyNQ627MrSQXMT/LPa/6Q3Jt+byHXxFGAAsRaWr7rWAiXRXfRNVi6ZmHmacpc/QsF990jSQ25lj4d7sHDTYaF9QR7Pqyb8zNQkSPInn9N2MQgU+o4ODTZKCUH3ITSSzWsHPR91nKnJv6HBlTQFtn46O54C1dmoqz7Un3kVJamBeLCt3vru8BO5k6yUNgNRsW6gThJxNEDGQU3VQUji5cF+AIJtR4NxqvKrcSkVGRooHscL/V455tBwdM4Lqo5ivVrrfY94JSCc59wVmg+adCp9HcA4xPkJE+WE9bZNLjJzjhEU1XLyFzFguHtc80rP9Z9ShhpJNFKTN/rBfqk9xsBMVCFT091LAheNjaD0qmKZxVGClViJq1R9YYe1nkuClplaAZnJrz6CFBNNd7KQTwlaYoJ4NxR8ePnhBTucqvsJ9EIsCwhuqdfbcE2eRTq+UdXoQGPs2dbrXef/EiMycAZDV/zdzvTotK6G0tGDC7VwzqXPRk9tbpL6+T+x6/fXEJecWdzWS2r0M2njtv+DIqwwcjIAVtg2LdeSna9/aVirGuzaABCmtQ5Bq369scHU00TYOE/BMw+ojG8HNGkW0ek9FIfUD4c0LyU7T8+KGk4VBHVnVyt0GQczcOHw1CzUrfyCR7IMSRXLiFzv6JVUfewNlYr0CnpnC56H236ZOlezOZpjxFmYhEkyQEcEp6D1wGR7fymHu0CcyT/8n4Xm+E8KI04KABwJZmu5nWYlYjFIat7qLs9rJ0SiiEZXuFBSPFBzrId5BFMInwSf6EgyiHHJDAYo9ml6KBf7jdkXIRUxRO6YnFFb8hjgQ3f3oTb43hOias5ioO07zWYQVBbbHq65trqO4NEVI4rJTV+gPmKK/TghO+k+r2ZZ4iigVde3EY7mFz/iAE8vtjOH7bBsWJRY872VwkhOuKQkiQgn9aHwI5KjJ7DVhGgjw0WMoQbG6sZUW3pKl/3W/p1MhMiUQM7LkdkUa+mIOHtuZz/HBv52iKMvdUk3ngij1ws8QnF0dHl45873thrRgI6s1iS3OnH33zeD1QZJsHFIwkyMc6OuLe4B1xjyAhrkLMKRkp+RANh9nle2NDihi7pCCeHcq0tklf03kJQBRwQcLDAD6OfQlYbLgmYYN5MUCO/w22BAdjP6J4LxEAdHR17VzZjQCidoyIxjY4u00RoHAMJRYgVb4LbEU/QufNZb6+NvGb0lEifrb/ydNJn/Djl+c4mMT8LtG3mer+raAHY/6RdQuhXwYMfnTzo5Tjqu8HG+eHmEEtjLCppnSIU4qKrc5IYd2kiCj7HCCunBE021CfEbdPmRIQX4oJW2zcDNMnq5eV8v5kyDTbBk0rHQb4xpA4cu2rMZUet7OdGHwzVPOlg3xBs+4FusPxrn7pVSF6s1oQFxqp95d2ctXhWEA";
            result.AppendLine("var nowState = 0; ");
            // These globals are filled by the script's InitSignCer and InitEncCer, so
            // InitClientCert must run before the prototype methods that read SignCer or EncCer.
            result.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';var OldEncCer=null;");
            // Returns '' when the input length is not a multiple of 4 or it contains a character
            // outside the alphabet. For example, "TWFu" maps to indexes 19,22,5,46, giving
            // (19<<2)|(22>>4)=77 'M', ((22&15)<<4)|(5>>2)=97 'a', ((5&3)<<6)|46=110 'n'; '=' has
            // index 64, so padding suppresses output characters.
            result.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            // Applies the same filters as the C# InitSignCer, but any Load result other than 1,
            // including 0, opens the selection dialog, and a null choice leaves SignCer null
            // instead of failing.
            result.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(SignCer!=null)SignCer.Quiet = 1;}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            result.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX').CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuer + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}if(EncCer!=null)EncCer.Quiet = 1;}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Loads the signing certificate and then the encryption certificate; errors inside
            // either are already turned into ThrowEx calls there.
            result.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            result.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            result.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName; $$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            result.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            result.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Like most of the prototype methods, it writes its result into an element whose id
            // contains [PID] and also returns the value; the [PID] text is emitted as written.
            result.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            result.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            result.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // ReadImgData is called only when the key is neither the text 'null' nor empty;
            // otherwise rtn stays undefined and that is what is stored and returned. The xh
            // argument is not passed on.
            result.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            result.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns false early for an empty certificate or signature, or when the certificate
            // cannot be built, and true only when PKCS1Verify returns 0, matching the success rule
            // of the C# DataVerify.
            result.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Like the C# GetEncryptSK key branch, it reselects the encryption certificate before
            // every call.
            result.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            result.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); var rtn = EncCer.PrivateDecrypt(JiaMiData); return rtn; }catch(ex) { ThrowEx('解密过程出现异常');}}");
            // Calls CheckUserPin with the same arguments as the C# CheckUserPin below (100, the
            // password, and an empty string).
            result.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(100, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            result.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return result;
        }

        /// <summary>
        /// Emits zero-size object tags; their ids CertificateCollectionX, DeviceAx and EpAx are the
        /// names the EpClientJS script looks up.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            StringBuilder result = new StringBuilder();
            result.AppendLine("<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            result.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            result.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return result;
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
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
        /// Checks the token PIN through an editor ActiveX control and returns the control's result
        /// code unchanged; an exception is logged and reported as 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            Form form = null;
            try
            {
                // The control gets the same hidden-Form hosting and BeginInit/EndInit sequence
                // used in GetSealInfo before CheckUserPin is called.
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                form = new Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                form.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();
                int key = axDocEdit.CheckUserPin(100, strPwd, "");
                if (key == 1)
                {
                    return 1;
                }
                return key;
            }
            catch (Exception ce)
            {
                WriteLog(LogLevel.Error, "JMSCA驱动获取硬件介质号异常：" + ce.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ce.StackTrace);
                return 2;
            }
            finally
            {
                // The Form is closed and the control is disposed separately, and each step runs
                // only if that object was created before any failure.
                if (form != null)
                {
                    form.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
        }

        /// <summary>
        /// Creates a new device component on each call and returns the serial of device index 0 as
        /// a string, or "" on failure.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                HSICCERTXLib.CertXClass certX = new HSICCERTXLib.CertXClass();
                return certX.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ce)
            {
                WriteLog(LogLevel.Error, "JMSCA驱动获取硬件介质号异常：" + ce.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ce.StackTrace);
                return "";
            }
            finally
            {
               
            }
        }

        /// <summary>
        /// Produces the same value as GetDeviceNum; lic does not affect the call.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                HSICCERTXLib.CertXClass certX = new HSICCERTXLib.CertXClass();
                return certX.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ce)
            {
                WriteLog(LogLevel.Error, "JMSCA驱动获取硬件介质号异常：" + ce.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ce.StackTrace);
                return "";
            }
            finally
            {
             
            }
        }

        /// <summary>
        /// 含拿取厂商
        /// </summary>
        /// <returns></returns>
        public override string GetDevCompany()
        {
            // Reads the manufacturer for device index 0 in the same way and returns "" on failure.
            try
            {
                HSICCERTXLib.CertXClass certX = new HSICCERTXLib.CertXClass();
                return certX.Alvorio_GetDevCompany(0).ToString();
            }
            catch (Exception ce)
            {
                WriteLog(LogLevel.Error, "JMSCA驱动获取介质厂商异常：" + ce.Message + Environment.NewLine + "JMSCA错误堆栈为：" + ce.StackTrace);
                return "";
            }
            finally
            {

            }
        }

        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Always returns "1", because the try block cannot throw.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return "1";
            }
            catch (Exception ce)
            {
                return "0";
            }

        }
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 跨国离线验签获取原文，公钥，签名值
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns fixed sample values for original data, public-key certificate and signature,
            // keyed by the Chinese labels; a new dictionary is built on each call, so callers may
            // modify it freely.
            return new Dictionary<string, string>() { { "数据原文", "MQ==" }, { "数据公钥", "MIIE+zCCBJ+gAwIBAgIIeQAAAAALBkQwDAYIKoEcz1UBg3UFADCBlTELMAkGA1UEBhMCQ04xITAfBgNVBAgMGOaWsOeWhue7tOWQvuWwlOiHquayu+WMujEVMBMGA1UEBwwM5LmM6bKB5pyo6b2QMScwJQYDVQQKDB7mlrDnlobmlbDlrZfor4HkuaborqTor4HkuK3lv4MxETAPBgNVBAsMCOaWsOeWhkNBMRAwDgYDVQQDDAdYSkNBU00yMB4XDTIxMDYwNzEwMjgyOFoXDTIyMDYwNzEwMjgyN1owggETMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5paw55aGMRgwFgYDVQQHDA/kuYzpsoHmnKjpvZDluIIxPDA6BgNVBAoMM+WFteWbouWFrOWFsei1hOa6kOS6pOaYk+S/oeaBr+S4gOS9k+WMluW5s+WPsOezu+e7nzEnMCUGA1UECwwe5YW15Zui5YWs5YWx6LWE5rqQ5Lqk5piT57O757ufMRswGQYDVQQqDBLmtYvor5Xkuozkuow4NzAwODQxGzAZBgNVBAEMEjIxMjEyMTIxMjEyMTIxMjEyMTEbMBkGA1UEFAwSMjEyMTIxMjEyMTIxMjEyMTIxMRswGQYDVQQDDBLmtYvor5Xkuozkuow4NzAwODQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASjrqaHbIyBqCHxMt4leU14NDWI/7zwbf1fWYMTIxWcYPHRpmXxuHCFOT/BYDSU78qw2jAQhz+cna1DY2YfqaWuo4ICVDCCAlAwDAYDVR0TBAUwAwEBADAgBgNVHSUBAf8EFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwCwYDVR0PBAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDAfBgNVHSMEGDAWgBRyxUMJe5w/L/JeBXL/5THFPVGeVjCB3QYDVR0fBIHVMIHSMIGYoIGVoIGShoGPbGRhcDovLzEyNC4xMTcuMjQ1LjY4OjM4OS9DTj1YSkNBU00yLENOPVhKQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89eGpjYT9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwNaAzoDGGL2h0dHA6Ly8xMjQuMTE3LjI0NS42ODo4ODgwL2Rvd25sb2FkL1hKQ0FTTTIuY3JsMIHdBggrBgEFBQcBAQSB0DCBzTCBjQYIKwYBBQUHMAKGgYBsZGFwOi8vMTI0LjExNy4yNDUuNjg6Mzg5L0NOPVhKQ0FTTTIsQ049WEpDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89eGpjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA7BggrBgEFBQcwAoYvaHR0cDovLzEyNC4xMTcuMjQ1LjY4Ojg4ODAvZG93bmxvYWQvWEpDQVNNMi5jZXIwHQYDVR0OBBYEFAKO1fJE31n7TXIzGqOJCUnNtIRFMAwGCCqBHM9VAYN1BQADSAAwRQIgSMzP1H1Pi2UqtDJgEVvgz47XBXH0PKhWzNHQBqTBsIUCIQDh6oGUX7VEFDUjNgaswCWwMzqwdI/f6P8E8BnFzQeSCg==" }, { "数据签名值", "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADqXhxMV/A2YWb4f5Y6z0TxA3pLQtORdkb8hEXXa4H/hwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA/oJCY1cJMjStxvGXVlvxp2s5uqmyMVSSc7sArGNFEJ8=" } };
        }

        /// <summary>
        /// Unlike the other getters, it calls InitEncCer outside any try block; InitEncCer swallows
        /// its own errors, so a failed load ends in the "" branch below.
        /// </summary>
        public override string GetCertSKID()
        {
            this.InitEncCer();
            return this.EncCer == null ? "" : this.EncCer.CertSubjectKeyID;
        }

    }
}
