/*
 * Adapts a USB key ActiveX control to the NorvoBex.CommonCA contract. CAInit, or CheckUserPin when
 * nothing is set, builds a UsbKeyForm and keeps its control in UsbKey, and the certificate,
 * signing, verification and decryption methods all work through that shared field. Most of these
 * calls first open the key and re-read its certificate, then query, sign or decrypt, so they don't
 * depend on an earlier CertInit. Exceptions are caught, logged through ShowLog, and turned into a
 * neutral result such as 0, an empty string or the failure text, so they don't propagate.
 */
using NorvoBex;
using UsbKeyControl = AxSecNdjzLib.AxSecNdjz;

namespace App.CertificateBridge
{
    class UsbKeyCertProvider : NorvoBex.CommonCA
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // A constant type code for this provider; CAType takes no input, so the only way to
            // change what it returns is to edit this value.
            return 138;
        }
        /// <summary>
        /// Set once by the constructor; GetProgID hands out this same array instance, so a caller
        /// that writes into it changes what later calls return.
        /// </summary>
        private string[] progIds;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        private App.UsbKeyDialog.UsbKeyForm usbKeyForm;
        public UsbKeyControl UsbKey;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int flag)
        {
            try
            {
                // Constructing the form runs InitializeComponent, which creates the control and
                // restores its saved state. The form is kept in usbKeyForm, and its control
                // becomes the shared UsbKey. Returns 1 on success and 0 if construction throws.
                usbKeyForm = new App.UsbKeyDialog.UsbKeyForm();
                UsbKey = usbKeyForm.UsbKeyControl;
                return 1;
            }
            catch (System.Exception ex)
            {
                this.ShowLog("初始化控件出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // After this, methods that use UsbKey inside a try block hit a NullReferenceException,
            // log it and return their failure value. This lasts until CAInit or CheckUserPin sets
            // UsbKey again.
            UsbKey = null;
            usbKeyForm = null;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int flag, string certSn, string password)
        {
            try
            {
                // The open result is captured first, but ReadCertFromKey runs either way. The
                // return depends only on the open: 1 if it succeeded, 0 if it didn't or if
                // anything threw.
                bool opened = UsbKey.OpenUSBKeyWithPassword("");
                UsbKey.ReadCertFromKey();
                if (opened)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                this.ShowLog("个人证书验证出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // The same steps recur in the getters below: open the key, re-read its
                // certificate, fetch the certificate data, then query it. A failed open returns an
                // empty string before the certificate is touched.
                if (!UsbKey.OpenUSBKeyWithPassword(""))
                {
                    return "";
                }
                UsbKey.ReadCertFromKey();
                string certData = UsbKey.GetCertData();
                // Passes selector 2 with the certificate data to SOF_GetCertInfo; the next getters
                // make the same call with other selectors.
                return UsbKey.SOF_GetCertInfo(certData, 2);
            }
            catch (System.Exception ex)
            {
                this.ShowLog("获取证书序列号出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                if (!UsbKey.OpenUSBKeyWithPassword(""))
                {
                    return "";
                }
                UsbKey.ReadCertFromKey();
                string certData = UsbKey.GetCertData();
                // Differs from GetCertSN only in the selector: 23 here, 18 in GetCertValidDate and
                // 32 in GetCertDN.
                return UsbKey.SOF_GetCertInfo(certData, 23).ToString();
            }
            catch (System.Exception ex)
            {
                this.ShowLog("获取证书所有者单位名称出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                if (!UsbKey.OpenUSBKeyWithPassword(""))
                {
                    return "";
                }
                UsbKey.ReadCertFromKey();
                string certData = UsbKey.GetCertData();
                return UsbKey.SOF_GetCertInfo(certData, 18).ToString();
            }
            catch (System.Exception ex)
            {
                this.ShowLog("获取证书有效期出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string option)
        {
            try
            {
                if (!UsbKey.OpenUSBKeyWithPassword(""))
                {
                    return "";
                }
                UsbKey.ReadCertFromKey();
                string certData = UsbKey.GetCertData();
                return UsbKey.SOF_GetCertInfo(certData, 32).ToString();
            }
            catch (System.Exception ex)
            {
                this.ShowLog("获取证书DN出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                if (!UsbKey.OpenUSBKeyWithPassword(""))
                {
                    return "";
                }
                UsbKey.ReadCertFromKey();
                // Returns the raw certificate data string, which is the same value the field
                // getters pass into SOF_GetCertInfo.
                return UsbKey.GetCertData();
            }
            catch (System.Exception ex)
            {
                this.ShowLog("获取证书出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string data, short flag)
        {
            try
            {
                if (!UsbKey.OpenUSBKeyWithPassword(""))
                {
                    return "";
                }
                UsbKey.ReadCertFromKey();
                // The signature is fetched by a separate GetSignData call, and only after
                // SignDataWithKey returns true. A false result gives an empty string.
                if (UsbKey.SignDataWithKey(data))
                {
                    return UsbKey.GetSignData().ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                this.ShowLog("企业签名出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace + " signedString:" + data);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string inData, string certData, string signedData, short flag, string extra, short mode, short encoding)
        {
            try
            {
                // The control's result goes through Convert.ToBoolean, so if it is numeric, any
                // nonzero value counts as verified. The length argument is inData.Length, a UTF-16
                // character count. For "abc" it is 3, and for a two-character Chinese string it is
                // 2, not a byte count.
                if (System.Convert.ToBoolean(UsbKey.SOF_VerifySignedData(certData, inData, inData.Length, signedData)))
                {
                    return "验证成功";
                }
                else
                {
                    return "验证失败";
                }
            }
            catch (System.Exception ex)
            {
                // Any exception, including a null inData before the call, is logged together with
                // all three inputs and reported as the failure text.
                this.ShowLog("验证签名数据出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace + " inData:" + inData + " certData:" + certData + " signedData:" + signedData);
                return "验证失败";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string inData, string certData, string signedData)
        {
            try
            {
                return "验证失败";
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "验证服务器签名数据出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "验证成功";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                if (!UsbKey.OpenUSBKeyWithPassword(""))
                {
                    return "";
                }
                UsbKey.ReadCertFromKey();
                // The encryption certificate is read separately from the certificate loaded by
                // ReadCertFromKey. GetEncryptCertData is consulted only when
                // ReadEncryptCertFromUsbKey returns true.
                if (UsbKey.ReadEncryptCertFromUsbKey())
                {
                    return UsbKey.GetEncryptCertData().ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                this.ShowLog("读取加密证书出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string sessionKey, string certPath)
        {
            // This null check guards only the next line. The branches below use UsbKey inside
            // their try blocks, where a null ends in the catch with an empty result.
            if (UsbKey != null)
            {
                UsbKey.ReadCertFromKey();
            }
            string certText, result;
            if (System.IO.File.Exists(certPath))
            {
                this.ShowLog("文件存在指定路径.");
                // Reduces a PEM file to its base64 body: first the BEGIN and END markers are
                // removed, then every remaining hyphen. For example, "-----BEGIN
                // CERTIFICATE-----\nMIIB\n-----END CERTIFICATE-----" becomes "\nMIIB\n", and its
                // line breaks stay in the text. Standard base64 has no hyphen, so the second
                // Replace only strips leftover dashes.
                certText = System.IO.File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certText = certText.Replace("-", "");
                try
                {
                    result = UsbKey.SOF_PubKeyEncryptLongData(certText, sessionKey).ToString();
                }
                catch (System.Exception ex)
                {
                    this.ShowLog("获取加密会话密钥出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                this.ShowLog("文件存在,不存在指定路径.");
                try
                {
                    // Without a file, the certificate comes from the key through GetCertEncrypt.
                    // That method reopens the key itself and returns an empty string instead of
                    // throwing when it can't read one. Whatever it returns is passed on as the
                    // certificate argument.
                    string encryptCert = GetCertEncrypt();
                    result = UsbKey.SOF_PubKeyEncryptLongData(encryptCert, sessionKey).ToString();
                }
                catch (System.Exception ex)
                {
                    this.ShowLog("从key中读取证书：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                if (!UsbKey.OpenUSBKeyWithPassword(""))
                {
                    return "";
                }
                UsbKey.ReadCertFromKey();
                // Decryption runs on the key after the same open-and-read steps the getters use. A
                // failed open returns an empty string.
                return UsbKey.SOF_PriKeyDecryptLongData("", encryptedKey).ToString();
            }
            catch (System.Exception ex)
            {
                this.ShowLog("解密会话密钥出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // A missing SYS_CERT setting makes AppSettings return null, and string concatenation
            // turns that into the empty literal '' in the script.
            string sysCert = System.Configuration.ConfigurationManager.AppSettings["SYS_CERT"];
            // Emits a JavaScript function header and its variable declarations line by line. The
            // returned text ends after the declarations, before any closing brace.
            builder.AppendLine("function KAxLgIjZb5o(e0ce3e82) {");
            builder.AppendLine("	var gs = null;");
            builder.AppendLine("	var pecTime;");
            builder.AppendLine("	var dZkw;");
            builder.AppendLine("	var tBks;");
            builder.AppendLine("	var lvMw;");
            builder.AppendLine("	var qQjB;");
            builder.AppendLine("	var euTC;");
            builder.AppendLine("	var SYS_CERT = '" + sysCert + "';");
            builder.AppendLine("	var key_password = null;");
            // Object IDs are written as string literals. The first one matches the CLASSID of the
            // EpClient object that EpClientObj emits.
            builder.AppendLine("	var EpClient_OBJECT_ID_XZ = '3B7DA919-5AA5-4221-8C49-4C3062AB3D16';");
            builder.AppendLine("	var EpClient_OBJECT_ID_BJ = '5D4E2438-CAC8-4523-9E12-6C27915D08E1';");
            builder.AppendLine("	var EpClient_OBJECT_FA = '3766EF8E-E512-4E21-827C-EBCD7F593BEF';");
            builder.AppendLine("	var EpClient_OBJECT_ID_LS = '183617DC-DE6E-4732-8547-2296294D9713';");
            builder.AppendLine("	var EpClient_OBJECT_ID_SNGJ = '03f67a70-7f6e-8bc1-d297-023383a1c681';");
            builder.AppendLine("	var EpClient_textpwd = '';");
            builder.AppendLine("	var EpClient;");
            return builder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // Append adds no line breaks, so both object tags come out on one line, each sized 0
            // by 0.
            builder.Append("	<object ID=\"EpClient\" CLASSID=\"clsid:3B7DA919-5AA5-4221-8C49-4C3062AB3D16\" name=\"EpClient\" width=\"0\" height=\"0\"></object>");
            builder.Append("	<object ID=\"NGA\" CLASSID=\"CLSID:C1BE83F5-DB12-4E24-B067-6E2DC9520ACD\" width=\"0\" height=\"0\"></object>");
            return builder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
        {
            return "";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "USBKey";
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            return builder;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            try
            {
                // Rebuilds the form and control when none are set, for example before CAInit or
                // after CAClose, so a PIN check can start a session on its own.
                if (UsbKey == null)
                {
                    usbKeyForm = new App.UsbKeyDialog.UsbKeyForm();
                    UsbKey = usbKeyForm.UsbKeyControl;
                }
                // The PIN is passed as the password for opening the key. The result is 1 when the
                // key opens, 0 when the open is refused, and 2 when anything throws, so callers
                // can tell a refused open from an exception.
                if (UsbKey.OpenUSBKeyWithPassword(pin))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                this.ShowLog("通过UsbKey获取key出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 2;
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // Builds a fresh form and control on every call instead of using UsbKey, so this
                // works whether or not CAInit has run. The new form is not stored.
                return new App.UsbKeyDialog.UsbKeyForm().UsbKeyControl.SOF_GetDeviceInfoOnUsbKey();
            }
            catch (System.Exception ex)
            {
                this.ShowLog("通过UsbKey获取key出错：" + ex.Message + System.Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            return 1;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UsbKeyCertProvider()
        {
            // The constructor sets only the ProgIDs that GetProgID reports; the control is created
            // later by CAInit or CheckUserPin.
            progIds = new string[] { "SecNdjz.secNdjz", "Hjca.HjcaFun" };
        }
    }
}
