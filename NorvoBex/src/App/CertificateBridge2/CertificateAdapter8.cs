/*
 * Adapts an external certificate toolkit to the NorvoBex CommonCA contract: it answers certificate
 * queries, signs and verifies data, encrypts and decrypts a session key, and emits browser markup
 * for a client certificate control. CAInit creates the shared certificate collection.
 * LoadSigningCertificate and LoadEncryptCertificate configure that collection with a key-usage
 * filter and the issuer text from GetIssuer, then cache the chosen certificate in a field. Most
 * getters load the signing certificate lazily and turn any exception into a logged empty string or
 * "false". CAClose drops all three references, so CAInit must run again before loads can succeed;
 * DataVerify is the one method that recreates the collection itself.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
namespace App.CertificateBridge2
{
    class CertificateAdapter8 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Filled by LoadSigningCertificate and null until then; the serial, name, validity, DN,
        /// content and signing methods read it.
        /// </summary>
        EpCertToolLib.CertificateX signCertificate;
        /// <summary>
        /// Filled by LoadEncryptCertificate; GetCertEncrypt and the session-key methods use it.
        /// </summary>
        EpCertToolLib.CertificateX encryptCertificate;
        /// <summary>
        /// One collection serves both load methods, and each overwrites its filter properties
        /// before Load, so the last caller's settings remain in effect.
        /// </summary>
        EpCertToolLib.CertificateCollectionX certificateCollection;
        string[] progIds;
        public CertificateAdapter8()
            : base()
        {
            // GetProgID hands out this same two-entry array, so a caller that changes an element
            // changes what later calls return.
            progIds = new string[] { "" ,""};
        }
        /// <summary>
        /// Constant type code reported for this adapter.
        /// </summary>
        public override int CAType()
        {
            return 267;//哈尔滨信安
        }
        /// <summary>
        /// Only creates the collection and reports 1; no certificate is read here. A failure
        /// creating it is logged and reported as 0.
        /// </summary>
        public override int CAInit(int initType)
        {
            try
            {
                
                certificateCollection = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CA初始化失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID()
        {
            return progIds;
        }
        /// <summary>
        /// Clears the collection as well as both certificates, so later lazy loads throw inside
        /// their try blocks and return false or "" until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            certificateCollection = null;
            signCertificate = null;
            encryptCertificate = null;
        }
        public override string GetIssuer()
        {
            // An empty setting counts as absent, so both "" and a missing IssuerContains key give
            // the built-in default.
            string Issuer = System.Configuration.ConfigurationManager.AppSettings["IssuerContains"];
            if (string.IsNullOrEmpty(Issuer))
                Issuer = "信安世纪";
            return Issuer;
        }

        /// <summary>
        /// Loads certificates matching filter value 32 and the configured issuer. Load returning 0
        /// gives false; 1 takes the first entry without prompting; any other value, negatives
        /// included, opens the selection dialog. Any exception gives false.
        /// </summary>
        public bool LoadSigningCertificate()
        {
            try
            {
                certificateCollection.Quiet = 1;
                certificateCollection.CryptoInterface = 3;
                certificateCollection.ProviderModuleName = "HLJCache";
                certificateCollection.CF_KeyUsage = 32;
                certificateCollection.CF_Issuer_Contains = GetIssuer();
                int ret = certificateCollection.Load();
                // On false the field is left as it was, so a certificate loaded earlier stays
                // cached.
                if (ret == 0)
                    return false;
                if (ret == 1)
                {
                    signCertificate = certificateCollection.GetAt(0);
                    signCertificate.Quiet = 1;
                    return true;
                }
                else
                {
                    // Several matches, e.g. a result of 3, let the user choose; Quiet is then set
                    // on whichever certificate the dialog returns.
                    signCertificate = certificateCollection.SelectCertificateDialog();
                    signCertificate.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Same steps as LoadSigningCertificate, with filter value 16 and the result stored in
        /// encryptCertificate.
        /// </summary>
        public bool LoadEncryptCertificate()
        {
            try
            {
                certificateCollection.Quiet = 1;
                certificateCollection.CryptoInterface = 3;
                certificateCollection.ProviderModuleName = "HLJCache";
                certificateCollection.CF_KeyUsage = 16;
                certificateCollection.CF_Issuer_Contains = GetIssuer();
                int ret = certificateCollection.Load();
                if (ret == 0)
                    return false;
                if (ret == 1)
                {
                    encryptCertificate = certificateCollection.GetAt(0);
                    encryptCertificate.Quiet = 1;
                    return true;
                }
                else
                {
                    encryptCertificate = certificateCollection.SelectCertificateDialog();
                    encryptCertificate.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        public override int CertInit(int certType, string certName, string certPassword)
        {
            try
            {
                // && short-circuits, so the encryption certificate is sought only after the
                // signing one loads, and both must succeed to return 1.
                if (LoadSigningCertificate() && LoadEncryptCertificate())
                    return 1;
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // If the lazy load fails the field stays null, the next line throws, and the catch
                // logs the error and returns "".
                if (signCertificate == null)
                    LoadSigningCertificate();
                return signCertificate.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书序列号失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (signCertificate == null)
                    LoadSigningCertificate();
                return signCertificate.FriendlyName;
            }
            catch (Exception ex)
            {
                // Unlike its neighbours, this getter logs through WriteLog at error level rather
                // than ShowLog.
                WriteLog(NorvoBex.CABase.LogLevel.Error,"获取证书主体名失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (signCertificate == null)
                    LoadSigningCertificate();
                return signCertificate.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("获取有效期失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string dnName)
        {
            try
            {
                if (signCertificate == null)
                    LoadSigningCertificate();
                // The value returned is the signing certificate's Issuer property.
                return signCertificate.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("获取有效期失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (signCertificate == null)
                    LoadSigningCertificate();
                return signCertificate.Content;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书内容失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string data, short flag)
        {
            try
            {
                if (signCertificate == null)
                    LoadSigningCertificate();
                // The signature text comes from PKCS1String on the signing certificate. On failure
                // the log also records the input data and the method returns "".
                return signCertificate.PKCS1String(data);
            }
            catch (Exception ex)
            {
                ShowLog("签名数据失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "签名值：" + data);
                return "";
            }
        }
        public override string DataVerify(string signedData, string certContent, string originalData, short dataType, string reserved, short verifyType, short checkFlag)
        {
            try
            {
                // Recreates the collection when it is null, so verification also works after
                // CAClose or before CAInit without any user certificate loaded.
                if (certificateCollection == null)
                    certificateCollection = new EpCertToolLib.CertificateCollectionXClass();
                // The verifying certificate is built from the base64 certContent argument, not
                // from the cached fields.
                EpCertToolLib.CertificateX verifyCertificate = certificateCollection.CreateCertificateBase64(certContent);
                // Comparing the text form while ignoring case accepts both "True" and "true"; any
                // other result, and any exception, gives "false".
                if (string.Equals(verifyCertificate.PKCS1Verify(originalData, signedData).ToString(), "true", StringComparison.OrdinalIgnoreCase))
                    return "true";
                else
                    return "false";
            }
            catch (Exception ex)
            {
                ShowLog("验证数据失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + Environment.NewLine + "签名值：" + signedData + Environment.NewLine + "加密证书：" + certContent + Environment.NewLine + "原文：" + originalData);
                return "false";
            }
        }

        public override string DataVerifyOnServer(string signedData, string certContent, string originalData)
        {
            // This adapter offers no server-side verification, so every call reports "false".
            return "false";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Same lazy-load pattern as the signing getters, but for the encryption
                // certificate.
                if (encryptCertificate == null)
                    LoadEncryptCertificate();
                return encryptCertificate.Content;
            }
            catch (Exception ex)
            {
                ShowLog("获取加密证书：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If encCertRoot names an existing file, the public key comes from that PEM file;
        /// otherwise the encryption certificate is reloaded on each call. Either branch returns ""
        /// on error.
        /// </summary>
        public override string GetEncryptSK(string askEncryptyStr, string encCertRoot)
        {
            string pubCert, EncryptedText;
            if (System.IO.File.Exists(encCertRoot))
            {
                try
                {
                    ShowLog("加密证书文件存在：");
                    // Example: "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAbc=\r\n-----END
                    // CERTIFICATE-----" becomes "MIIBAbc=". The next two replaces also remove
                    // commas and the two-character text backslash-n, leaving bare base64 for
                    // CreateCertificateBase64.
                    pubCert = System.IO.File.ReadAllText(encCertRoot).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    pubCert = pubCert.Replace(@",", "");
                    pubCert = pubCert.Replace(@"\n", "");
                    // This uses certificateCollection, so CAInit must have run first; a null
                    // collection throws here and the method returns "".
                    EpCertToolLib.CertificateX fileCertificate = certificateCollection.CreateCertificateBase64(pubCert);
                    EncryptedText = fileCertificate.PublicEncrypt(askEncryptyStr);
                }
                catch (Exception ex)
                {
                    ShowLog("加密证书不是重庆，根据加密证书获取Autopass错误：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    EncryptedText = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("加密证书文件不存在:");
                    // The certificate is reloaded even if one is cached, so when several
                    // certificates match, the selection dialog appears on every call.
                    LoadEncryptCertificate();
                    EncryptedText = encryptCertificate.PublicEncrypt(askEncryptyStr);
                }
                catch (Exception ex)
                {
                    ShowLog("加密SK失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    EncryptedText = "";
                }
            }
            return EncryptedText;
        }

        public override string GetDecryptSK(string ecry)
        {
            try
            {
                // Reloads the same way as GetEncryptSK, so the decryption key belongs to whichever
                // certificate the load selects.
                LoadEncryptCertificate();
                return encryptCertificate.PrivateDecrypt(ecry);
            }
            catch (Exception ex)
            {
                ShowLog("解密SK失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds ep_setCert and ep_getCert script functions that drive the CertCtrl object written
        /// by EpClientObj, so both fragments must be on the same page.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            string cs = "";
            string issue = GetIssuer();
            string iss = System.Configuration.ConfigurationManager.AppSettings["IssuerContains"];
            if (System.Web.HttpContext.Current != null)
            {
                // Example: ApplicationPath "/app/" at millisecond 42 gives "/app/ca/ep42". The
                // trim prevents a double slash, and without an HttpContext cs stays "" and the
                // script src is empty.
                cs = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/ca/ep" + System.DateTime.Now.Millisecond.ToString();
            }
            // Repeats GetIssuer's fallback on the raw setting, so the client filter and the server
            // filter use the same issuer text.
            if (string.IsNullOrEmpty(iss))
                iss = "信安世纪";

            s.AppendLine("<script language=\"javascript\">\r\n    <!--\r\n    function ep_setCert() {");
            s.AppendLine("        document.all.CertCtrl.ForegroundColor = 0x000000; ");
            s.AppendLine("        document.all.CertCtrl.BackgroundColor = 0xFFFFFF;");
            s.AppendLine("    }");
            s.AppendLine("    ");
            s.AppendLine("    function ep_getCert() { ");
            s.AppendLine("        document.all.CertCtrl.ClearUp();    ");
            s.AppendLine("        document.all.CertCtrl.Quiet = 1; ");
            s.AppendLine("        document.all.CertCtrl.CheckTimeVaild = 1; ");
            s.AppendLine("        document.all.CertCtrl.CheckRevocationList = 1; ");
            s.AppendLine("       // 加载符合过滤条件的证书列表到证书控件列表框中。");
            // The client-side filter matches any issuer that contains iss, like CF_Issuer_Contains
            // on the server.
            s.AppendLine("        document.all.CertCtrl.FilterExpression = \"Issuer like '%" + iss + "%'\"; ");
            s.AppendLine("        document.all.CertCtrl.LoadCertificateList2();       ");
            s.AppendLine("        var retInt = document.all.CertCtrl.RecordCount;  ");
            // Mirrors LoadSigningCertificate: one certificate is used directly, several open a
            // chooser, and none shows an alert and returns false.
            s.AppendLine("        //如果只有一张证书，则直接使用该证书。\r\n        if(retInt==1) {   \r\n            document.all.CertCtrl.LoadCertificateFromListBox(0);");
            s.AppendLine("        }\r\n        else if(retInt>1) {    \r\n            // 弹出证书对话框，让用户选定使用的证书。\r\n            document.all.CertCtrl.SelectCert();  \r\n        }\r\n        else if(retInt==0) {\r\n            ShowAlertDiv(\"当前系统允许使用的证书列表为空，请确认“CA主体名称包含”配置是否正确，或插入U-KEY?\");\r\n            return false; ");
            s.AppendLine("        }");
            s.AppendLine("    }");
            s.AppendLine("    //-->\r\n    </script> \r\n    ");
            s.AppendLine("    <!-- 引入点击印章控件的事件函数 -->\r\n    <script src=" + cs + "></script>");

            return s;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();

            s.AppendLine("<!-- 证书控件对象 -->");
            // A hidden, zero-size object with id CertCtrl, which the script from EpClientJS
            // reaches through document.all.
            s.AppendLine("<object classid=\"clsid:F76EDF7F-867D-4FED-8256-CDA707A12C93\" style=\"display:none\"");
            s.AppendLine("   id=\"CertCtrl\" width=\"0\" height=\"0\" >");
            s.AppendLine("   <param name=\"_Version\" value=\"65536\">  ");
            s.AppendLine("</object>");
            return s;
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "true";
        }

        /// <summary>
        /// Sites a fresh ActiveX control on a new Form between BeginInit and EndInit before calling
        /// it, and passes through the control's return code. An exception gives 2, and finally
        /// closes the form and disposes the control on every path.
        /// </summary>
        public override  int CheckUserPin(string pin)
        {
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            Form hostForm = null;
            try
            {
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                hostForm = new Form();
                hostForm.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();
                return axDocEdit.CheckUserPin(100, pin, "");
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error,"读取设备编号失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 2;
            }
            finally
            {
                if (hostForm != null)
                    hostForm.Close();
                if (axDocEdit != null)
                    axDocEdit.Dispose();
            }
        }

        public override string GetDeviceNum()
        {
            try
            {
                // Each call creates a new instance and returns the result of Alvorio_GetDevSN(0)
                // as text; an exception is logged at error level and gives "".
                HSICCERTXLib.CertXClass cert = new HSICCERTXLib.CertXClass();
                return cert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "读取设备编号失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
            finally { }
        }

        public override string  GetDeviceNumWithLic(string sLicInfo)
        {
            try
            {
                // Same lookup as GetDeviceNum, with the same "" result on failure.
                HSICCERTXLib.CertXClass cert = new HSICCERTXLib.CertXClass();
                return cert.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "读取设备编号失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
            finally { }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                // The try body cannot fail, so this always returns "true".
                return "true";
            }
            catch
            {
                return "false";
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Returns a new fixed three-entry dictionary on each call, with keys giftname, cer and
            // cert; nothing here reads the loaded certificates.
            return new Dictionary<string, string> { { "giftname", "王小明" },{ "cer", "LS2f+LIVJVqY4F2p1AFZ6IDj81UGtwBgvE4XaO82ZcM0rgrng9ZJqy3YePkVExLk1+lKwXkCBqp/LsuNpb1/+A==" },{ "cert", "MIII8jCCCJigAwIBAgIIJaYMvh1v3c4wCgYIKoZIzj0EAwIwQDELMAkGA1UEBhMCQ04xFTATBgNVBAoTDENGQ0EgQ1MgT0NBMRIwEAYDVQQDEwlDZmNhX1J0MDEgMB4XDTE4MDIxNDEzNThHDzIwNjMwODE1MDAwMDAwWowIPzELMAkGA1UEBhMCY24xEzARBgNVBAgTChdlXXZODlbIu7P/MRAwDgYDVQQHEwf4T7tcMUgwRgYDVQQDEz/nrb7lkI3or4HkuabkuK3lv4PnnJ/lrp7mgKflrqHmoLjmoLjlr7nmlrnlpZTpkYHpopborrjor4HkuabkuK0wXzAIBgoqgRyG5i0FAAEBA1ACBgeB6ygBAQICAwAGCSqBHIbvOgECAQECAgkAIFKJvj2hIGmMm/8ACP3k7hs0o8n3lwG2elqDrMP9mpgGIFCiShfrWvUOFTDY7MYUJqf3IkDOAjMFm2SvgQG5gy1zo3smsKPYAluO6cGMLEpLo2sKmLgvSISOcQEiUCnnFGj7pl6GMon+3kH6mKBl62XDUuOBiRBkBUQY1PuwxotKo4HRMIHOMA4GA1UdDwEB/wQEAwIA/zAgBgNVHSUBAf8EFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwOgYDVR0gBDMwMTAvBglghnYChUADAQEwIjAgBggrBgEFBQcCARYUaHR0cDovL3d3dy5jZmNhLmNvbS5jbjB7BgNVHSAEdDByMHAGCGCCbgEBQQABMGQwLAYIKwYBBQUHAgEWIGh0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDQGCCsGAQUFBwICMCgMJjE0LtCe0YDQs9Cw0L3QuNC30LDRhtC40Lgg0p7RgNCz0LDQvTA7BgNVHR8ENDAyMDCgLqAshipodHRwOi8vbGRhcC5jZmNhLmNvbS5jbi9jcmwvQ0ZDQVJTQTM0MTQueDFjAyJkhQAABWuCIDMxMDQwMjNXMkQwNjMgOTMyNEhggAADfEEwCgYIKoZIzj0EAwIDRwAwRAIgGuCSt0GXOKAXQhUM9uSvRnH0eGAhN5Hhj0mxmBMdS8ECIBk6gj2rYg394ohtme1lAhlt+V9kqAHlId1E/JA3hqL2" } };
        }
    }
}
