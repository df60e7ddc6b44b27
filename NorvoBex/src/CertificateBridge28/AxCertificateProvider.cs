/*
 * Adapts an ActiveX crypto control and a native signature library to the NorvoBex.CommonCA
 * contract: certificate selection, reading certificate fields by OID, PKCS#1 signing and
 * verifying, envelope encryption of keys, and the HTML/JavaScript that embeds the same control in
 * a browser page. CAInit must run first because it creates the shared cryptoCtrl. Every method
 * that uses cryptoCtrl depends on it, so before CAInit they fail inside their try and return a
 * sentinel. CertInit and SignData cache certificate handles in fields, and CAClose clears the
 * control and both handles. Nearly every member catches exceptions, logs them, and returns "", 0
 * or "error" instead of throwing.
 */
using CaContracts;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
namespace CertificateBridge28
{
    class AxCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// The library is an x86 build, so it loads only into a 32-bit process; DataVerifyOnServer
        /// is its only caller and does not need CAInit.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("SADK.Standard.x86.dll", EntryPoint = "VerifyDataSignature_PKCS1")]
        public static extern int VerifyDataSignature_PKCS1(string errorText, byte[] signedData, int signedDataLength, string source, string rootCert, string signCert);

        /// <summary>
        /// Two empty strings, returned as they are by GetProgID.
        /// </summary>
        private string[] progIds;
        /// <summary>
        /// Created by CAInit and set to null by CAClose.
        /// </summary>
        private AxCryptoKitQDGCtrlLib.AxCryptoKitQDGCtrl cryptoCtrl = null;
        /// <summary>
        /// Zero means no signing certificate has been selected yet; CertInit and SignData select
        /// one only while it is zero.
        /// </summary>
        private int signCertHandle = 0;
        /// <summary>
        /// Zero means no encryption certificate is selected. CertInit checks it, while GetEncryptSK
        /// and GetDecryptSK overwrite it on every call.
        /// </summary>
        private int encryptCertHandle = 0;

        public AxCertificateProvider()
        {
            progIds = new string[] { "", "" };
        }

        public override int CAType()
        {
            return 246;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Each call builds a new control. It is placed on a Form that is never shown, so it has a
        /// container to initialise in, and the Add sits between BeginInit and EndInit. Returns 1 on
        /// success and 0 after logging a failure.
        /// </summary>
        public override int CAInit(int CAFlag)
        {
            try
            {
                cryptoCtrl = new AxCryptoKitQDGCtrlLib.AxCryptoKitQDGCtrl();
                Form hostForm = new Form();
                ((System.ComponentModel.ISupportInitialize)(cryptoCtrl)).BeginInit();
                hostForm.Controls.Add(cryptoCtrl);
                ((System.ComponentModel.ISupportInitialize)(cryptoCtrl)).EndInit();
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("[CAInit]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the reference and resets both handles, so the next CertInit or SignData
        /// selects certificates again.
        /// </summary>
        public override void CAClose()
        {
            cryptoCtrl = null;
            signCertHandle = 0;
            encryptCertHandle = 0;
        }

        /// <summary>
        /// The arguments are not passed to the control. Because selection is skipped while a handle
        /// is non-zero, repeated calls reuse the first selection until CAClose.
        /// </summary>
        public override int CertInit(int v, string certName, string certPassword)
        {
            try
            {
                if (signCertHandle == 0)
                {
                    signCertHandle = cryptoCtrl.SelectCertificate("", "", "");
                }
                if (encryptCertHandle == 0)
                {
                    encryptCertHandle = cryptoCtrl.SelectEncryptCertificate("", "", "");
                }

                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("[CertInit]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Each certificate field is read by passing an OID string to GetSignCertInfo.
                return cryptoCtrl.GetSignCertInfo("1.2.156.10260.4.1.1");
            }
            catch (System.Exception ex)
            {
                ShowLog("[GetCertSN]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                string rawUnitName = cryptoCtrl.GetSignCertInfo("2.16.840.1.113732.2");

                // Drops the first three characters, so "abcXYZ@unit" becomes "XYZ@unit". A value
                // shorter than three characters throws, and the catch returns "".
                string unitName = rawUnitName.Substring(3, rawUnitName.Length - 3);
                string certKind = cryptoCtrl.GetSignCertInfo("2.5.4.15");
                // Only for these two field values is the part after the first '@' kept, so
                // "XYZ@unit" becomes "unit". Without an '@', index 1 throws and the method returns
                // "".
                if (certKind == "jE/vo6f6" || certKind == "XsvvgL3iQexv5Q3RRKY9")
                {
                    unitName = unitName.Split('@')[1];
                }


                return unitName;
            }
            catch (System.Exception ex)
            {
                ShowLog("[GetCertUnitName]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                string validDate = cryptoCtrl.GetSignCertInfo("1.2.156.10260.4.1.4.209");
                // Drops the last four characters, so a 12-character value keeps its first 8. A
                // value shorter than four characters throws, and the method returns "".
                validDate = validDate.Substring(0, validDate.Length - 4);


                return validDate;
            }
            catch (System.Exception ex)
            {
                ShowLog("[GetCertValidDate]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string certDN)
        {
            try
            {
                string dn = cryptoCtrl.GetSignCertInfo("2.5.4.15");
                dn = dn.Substring(0, dn.Length - 2);

                return dn;
            }
            catch (System.Exception ex)
            {
                ShowLog("[GetCertDN]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // The same OID is read from the encryption certificate by GetCertEncrypt and
                // GetEncryptSK.
                return cryptoCtrl.GetSignCertInfo("2.16.156.10260.4.1.4.1");
            }
            catch (System.Exception ex)
            {
                ShowLog("[GetCertConext]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// signType is not used. If no signing certificate is cached, one is selected first, so
        /// SignData also works without CertInit.
        /// </summary>
        public override string SignData(string data, short signType)
        {
            try
            {
                if (signCertHandle == 0)
                {
                    signCertHandle = cryptoCtrl.SelectCertificate("", "", "");

                }

                string signature = cryptoCtrl.SignMsgPKCS1(data);

                return signature;
            }
            catch (System.Exception ex)
            {
                // The failure log includes the full input data.
                ShowLog("[SignData]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace + "\r\n[p7Msg]\r\n" + data);
                return "";
            }
        }

        /// <summary>
        /// Only signCert, p7Msg and orgSource reach the control. A return of 0 maps to "error", any
        /// other value to "success", and an exception also yields "error".
        /// </summary>
        public override string DataVerify(string p7Msg, string orgSource, string signCert, short verifyType, string rootCert, short checkFlag, short encodeFlag)
        {
            try
            {
                if (cryptoCtrl.VerifyMsgSignaturePKCS1(signCert, p7Msg, orgSource) == 0)
                {
                    return "error";
                }
                else
                {
                    return "success";
                }

            }
            catch (System.Exception ex)
            {
                ShowLog("[DataVerify]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace + "\r\n[p7Msg]\r\n" + p7Msg + "\r\n[OrgSource]\r\n" + orgSource + "\r\n[SignCert]\r\n" + signCert);
                return "error";
            }
        }
        /// <summary>
        /// Uses the native library instead of the control, with a fixed root certificate. p7Msg is
        /// sent as its UTF-8 bytes together with their count.
        /// </summary>
        public override string DataVerifyOnServer(string p7Msg, string orgSource, string signCert)
        {
            try
            {
                byte[] p7MsgByte = System.Text.Encoding.UTF8.GetBytes(p7Msg);
                int iResult = VerifyDataSignature_PKCS1("Error", p7MsgByte, p7MsgByte.Length, orgSource, "B/DyHyTKeJ9m+WicJ4u1CC4Rl2jD3Up+X+d9HKu1SyAYsIFdfCfbmNulueSV7UfL7cP5PutUl4lmxecrLXwkPHzkCjRAKv38+wLzsRSEVpOauc67vVWT8bq45zfTDbAkSAqboE9QBrlSJIJ2Q0Zu+iWk5Kt+3uJdCK6LzqPIoIpymODpl+/PrY/WXgWynB7YOWWG4CZa/Lbv45952R6zwgH17BpKrIItaqy261rZZwsylLb+XmOUzDNIOtvTD+V/W+IsIvdXNj2pBiMJsv2L2O/ZxOTNSNCXghMOuIrQbzqpFODBvWU35bNa+23ok5wbCORH2LMStVrLJQ9ZA1mo4Q==", signCert);
                // The result code is logged at Error level on every call, including successful
                // ones.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[DataVerifyOnServer]" + iResult.ToString());

                // As in DataVerify, only 0 counts as a failed verification.
                if (iResult == 0)
                {
                    return "error";
                }
                else
                {
                    return "success";
                }

            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[DataVerifyOnServer]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return "error";
            }
        }
        public override string GetCertEncrypt()
        {
            try
            {
                return cryptoCtrl.GetEncryptCertInfo("2.16.156.10260.4.1.4.1");
            }
            catch (System.Exception ex)
            {
                ShowLog("[GetCertEncrypt]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// If certPath names an existing file, the recipient is that PEM file's body. Otherwise the
        /// current encryption certificate is used. Either way a failure inside the try yields "".
        /// </summary>
        public override string GetEncryptSK(string sourceKey, string certPath)
        {
            string certContent;
            string encryptedKey;

            if (System.IO.File.Exists(certPath))
            {
                ShowLog("[GetEncryptSK]读取证书路径");


                // Removing the PEM markers and every CR and LF leaves the certificate body on one
                // line, the same single-string form the control gets from GetEncryptCertInfo
                // below. The file read is outside the try, so I/O errors reach the caller.
                certContent = System.IO.File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certContent = certContent.Replace("\r", "");
                certContent = certContent.Replace("\n", "");

                try
                {
                    encryptedKey = cryptoCtrl.EncryptMsgCMSEnvelopeEx(sourceKey, certContent);
                }
                catch (System.Exception ex)
                {
                    ShowLog("[GetEncryptSK]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                    encryptedKey = "";
                }
            }
            else
            {
                ShowLog("[GetEncryptSK]当前证书");
                try
                {

                    // Reselects the encryption certificate on every call, replacing any handle
                    // cached by CertInit.
                    encryptCertHandle = cryptoCtrl.SelectEncryptCertificate("", "", "");
                    string encryptCert = cryptoCtrl.GetEncryptCertInfo("2.16.156.10260.4.1.4.1");
                    encryptedKey = cryptoCtrl.EncryptMsgCMSEnvelopeEx(sourceKey, encryptCert);
                }
                catch (System.Exception ex)
                {
                    ShowLog("[GetEncryptSK]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                    encryptedKey = "";
                }
            }

            return encryptedKey;
        }

        public override string GetDecryptSK(string encryptedKey)
        {
            // SelectEncryptCertificate 是选择证书
            try
            {
                // As in GetEncryptSK, the encryption certificate is selected again before each
                // decryption and replaces the cached handle.
                encryptCertHandle = cryptoCtrl.SelectEncryptCertificate("", "", "");
                return cryptoCtrl.DecryptMsgCMSEnvelopeEx(encryptedKey);
            }
            catch (System.Exception ex)
            {
                ShowLog("[GetDecryptSK]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds page markup that embeds the control with the id axCryptoKitQDGCtrl. The script
        /// checks for a key, logs in to the device, and selects a certificate.
        /// initCertificateCallback, when defined, runs on every path, including the catch, in place
        /// of the alert.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();

            // ie下


            script.AppendLine("<Object ID=\"axCryptoKitQDGCtrl\" CodeBase='epClient.cab#Version=8,1,4,0' ClassID=\"clsid:DD81EB62-A925-4083-8289-15732FBE4D4C\"></Object>\r\n");
            script.AppendLine("<script language=\"javascript\" type=\"text/javascript\">");
            // checkUserKey and userSign are declared later inside this same try block. Being
            // function declarations, they are hoisted to the top of the block, so the early call
            // works.
            script.AppendLine("try{");
            // 是否已插入密钥
            script.AppendLine("var isKeyInserted = checkUserKey();");

            // 证书初始化
            script.AppendLine("if(!isKeyInserted){");
            script.AppendLine("	alert('未检测到您的电子印章密钥，请检查是否插入密钥或是否正确安装《U-Key密码控件》！（' + axCryptoKitQDGCtrl.ErrCode + '）');");
            script.AppendLine("	if(typeof initCertificateCallback != 'undefined') initCertificateCallback();");
            script.AppendLine("}");
            script.AppendLine("else{");

            // 弹出密码
            script.AppendLine("if(userSign() && ");
            // The step succeeds when login succeeds and either the signing or the encryption
            // certificate can be selected. The || stops after the first truthy selection.
            script.AppendLine("(axCryptoKitQDGCtrl.SelectCertificate('', '', '') || axCryptoKitQDGCtrl.SelectEncryptCertificate('', '', ''))){");
            script.AppendLine("	if(typeof initCertificateCallback != 'undefined') initCertificateCallback();");
            script.AppendLine("	else alert('数字证书客户端设置完成！');");
            script.AppendLine("}");
            script.AppendLine("else{");
            script.AppendLine("	if(typeof initCertificateCallback != 'undefined') initCertificateCallback();");
            script.AppendLine("	else alert('初始化失败');");
            script.AppendLine("}");
            script.AppendLine("}");

            script.AppendLine("//业务逻辑判断是否插入密钥");
            script.AppendLine("function checkUserKey(){");
            // The key counts as absent only when both the device number and the slot list are
            // empty strings.
            script.AppendLine("if(axCryptoKitQDGCtrl.GetDevKeyNumInfo() == '' &&");
            script.AppendLine("	axCryptoKitQDGCtrl.GetSlotList('', 1) == '')");
            script.AppendLine("	return false;");

            script.AppendLine("return true;}");


            script.AppendLine("function userSign(){");
            script.AppendLine("//输入口令");
            script.AppendLine("var result = axCryptoKitQDGCtrl.LogInDevice0('');");

            // Login counts as successful only when LogInDevice0 returns 0.
            script.AppendLine("return (result == 0);}");

            script.AppendLine("}catch(e){");
            script.AppendLine("alert(e.message + '，请检查客户端控件是否正确安装！');");

            script.AppendLine("if(typeof initCertificateCallback != 'undefined') initCertificateCallback();");
            script.AppendLine("}");


            script.AppendLine("</script>");
            return script;

        }

        /// <summary>
        /// Writes a zero-size object with the same id as EpClientJS but a different class id, and
        /// alerts the user if document.write throws.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder objectScript = new StringBuilder();

            objectScript.AppendLine("<script>try{document.write('<object id=\"axCryptoKitQDGCtrl\" width=\"0\" height=\"0\" classid=\"CLSID:AF102D40-D9BC-4eb3-A7AC-052B45A90CA5\"></object>');}catch(e){alert(e.message + '，请检查客户端控件是否正确安装！');}</script>");

            return objectScript;

        }
        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();

        }

        /// <summary>
        /// Matches GetCerType, which returns 1.
        /// </summary>
        public override string ZhengShuType()
        {
            return "rsa";

        }

        public override string DecryptDataOnServer(string encryptedData)
        {
            return "";
        }
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Always returns 1, whatever pin is passed.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            return 1;
        }

        /// <summary>
        /// Uses its own temporary control and form instead of cryptoCtrl, so it works without
        /// CAInit. The finally block closes the form on every path. An empty or null device number
        /// becomes "".
        /// </summary>
        public override string GetDeviceNum()
        {
            AxCryptoKitQDGCtrlLib.AxCryptoKitQDGCtrl devHandler = null;
            Form hostForm = null;
            try
            {
                devHandler = new AxCryptoKitQDGCtrlLib.AxCryptoKitQDGCtrl();
                hostForm = new Form();
                ((System.ComponentModel.ISupportInitialize)(devHandler)).BeginInit();
                hostForm.Controls.Add(devHandler);
                ((System.ComponentModel.ISupportInitialize)(devHandler)).EndInit();
                string deviceNum = devHandler.GetDevKeyNumInfo();

                if (string.IsNullOrEmpty(deviceNum) == false)
                {
                    return deviceNum;
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {


                ShowLog("[GetDeviceNum]\r\n" + ex.Message + System.Environment.NewLine + "\r\n[Trace]\r\n" + ex.StackTrace);
                return "";
            }
            finally
            {
                if (hostForm != null)
                {
                    hostForm.Close();
                    hostForm = null;
                }
                devHandler = null;
            }
        }

        /// <summary>
        /// Nothing in the try can throw, so this always returns "success".
        /// </summary>
        public override string CheckCert()
        {
            try
            {

                return "success";
            }
            catch (System.Exception)
            {
                return "error";
            }
        }

        public override int GetCerType()
        {
            // 0为gm 1为rsa 2为both
            return 1;
        }

        /// <summary>
        /// Maps signature attribute column names to values: two OID strings and the literal
        /// "preview".
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {

            return new Dictionary<string, string>() { { "AttrColumn_DigestValue", "1.2.156.10260.4.11.1" }, { "AttrColumn_SigningTime", "1.2.156.10260.4.11.2" }, { "AttrColumn_ReportTime", "preview" } };

        }
    }
}
