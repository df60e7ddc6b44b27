namespace App.Signing
{
    using AxIWEBOALib;
    using AxOCXTOCHENLib;
    using CaContracts;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;

    internal class SignatureCertProvider : NorvoBex.CommonCA
    {
        private const string CertPin = "CERT_PIN_PLACEHOLDER";

        private string[] progIds;
        private object caObject;
        private bool passwordSet;
        private string machineCode;
        private bool certInitialized;

        public SignatureCertProvider()
        {
            this.progIds = new string[] { "", "" };
            this.machineCode = "";
        }

        public override int CAType()
        {
            return 219;
        }

        public override string[] GetProgID()
        {
            return this.progIds;
        }

        public override int CAInit(int option)
        {
            try
            {
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("09D81E88-8950-4F51-A603-79FDCA72B122"));
                this.caObject = Activator.CreateInstance(typeFromCLSID);
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog("CAInit异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            this.caObject = null;
            this.passwordSet = false;
            this.certInitialized = false;
            this.machineCode = "";
        }

        public override int CertInit(int option, string certId, string pin)
        {
            try
            {
                if (!this.certInitialized)
                {
                    this.certInitialized = Convert.ToBoolean(this.caObject.GetType().InvokeMember("IsCertInit", BindingFlags.InvokeMethod, null, this.caObject, new object[] { "" }));
                    if (!this.passwordSet)
                    {
                        this.passwordSet = Convert.ToBoolean(this.caObject.GetType().InvokeMember("SetCertPassword", BindingFlags.InvokeMethod, null, this.caObject, new object[] { CertPin, "", "" }));
                    }
                    if (string.IsNullOrEmpty(this.machineCode))
                    {
                        this.machineCode = this.caObject.GetType().InvokeMember("GetMachineCode", BindingFlags.InvokeMethod, null, this.caObject, new object[] { CertPin, "", "" }).ToString();
                    }
                }
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog("CertInit异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                object info = this.caObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, this.caObject, new object[] { "5" });
                if (!string.IsNullOrEmpty(info.ToString()))
                {
                    return info.ToString();
                }
                return "";
            }
            catch (Exception exception)
            {
                this.ShowLog("获取证书序列号异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                return this.caObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, this.caObject, new object[] { "10" }).ToString().Split(new char[] { '@' })[1].ToString().Substring(0);
            }
            catch (Exception exception)
            {
                this.ShowLog("获取单位异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                return this.caObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, this.caObject, new object[] { "PKI_CERT_VALIDTODATE" }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("获取证书时间异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string certId)
        {
            try
            {
                return this.caObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, this.caObject, new object[] { "PKI_CERT_SUBJECTCN" }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("GetCertDN异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                return this.caObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, this.caObject, new object[] { "2" }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("获取Base64编码字符串异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return "";
            }
        }

        public override string SignData(string data, short signMode)
        {
            try
            {
                if (!this.passwordSet)
                {
                    this.passwordSet = Convert.ToBoolean(this.caObject.GetType().InvokeMember("SetCertPassword", BindingFlags.InvokeMethod, null, this.caObject, new object[] { CertPin, "", "" }));
                }
                return this.caObject.GetType().InvokeMember("SignMessage", BindingFlags.InvokeMethod, null, this.caObject, new object[] { data, "", true }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new object[] { "SignData异常:", exception.Message, Environment.NewLine, "堆栈:", exception.StackTrace, "原文数据:", data }));
                return "";
            }
        }

        public override string DataVerify(string plainText, string charset, string signature, short signMode, string certificate, short verifyFlag, short checkFlag)
        {
            try
            {
                if (Convert.ToBoolean(this.caObject.GetType().InvokeMember("VerifySignedData", BindingFlags.InvokeMethod, null, this.caObject, new object[] { signature, "" })))
                {
                    return "OK";
                }
                return "失败";
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new object[] { "用户证书验签异常:", exception.Message, Environment.NewLine, "堆栈:", exception.StackTrace, "签名的原文明文:", plainText, "签名的原文明文的字符集编码:", charset, "待验签的base64签名串:", signature }));
                return "失败";
            }
        }

        public override string DataVerifyOnServer(string plainText, string charset, string signature)
        {
            return "失败";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                return this.caObject.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, this.caObject, new object[] { "2" }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("获取加密证书异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string data, string certFilePath)
        {
            string result;
            if (File.Exists(certFilePath))
            {
                string certText = File.ReadAllText(certFilePath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certText = certText.Replace("\r\n", "");
                certText = certText.Replace("\n", "");
                try
                {
                    this.ShowLog("使用单位加密证书");
                    this.machineCode = this.caObject.GetType().InvokeMember("SetEncCertOfDn", BindingFlags.InvokeMethod, null, this.caObject, new object[] { certText, "PKI_CERT_SUBJECTCN", data, "" }).ToString();
                    result = this.machineCode;
                }
                catch (Exception exception)
                {
                    this.ShowLog("获取单位加密私钥异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                    result = "";
                }
            }
            else
            {
                try
                {
                    this.ShowLog("使用个人加密证书");
                    this.machineCode = this.caObject.GetType().InvokeMember("GetMachineCode", BindingFlags.InvokeMethod, null, this.caObject, new object[] { CertPin, "", "" }).ToString();
                    result = this.caObject.GetType().InvokeMember("GetEncCert", BindingFlags.InvokeMethod, null, this.caObject, new object[] { data, "" }).ToString();
                }
                catch (Exception exception2)
                {
                    this.ShowLog("获取个人加密私钥异常:" + exception2.Message + Environment.NewLine + "堆栈:" + exception2.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        public override string GetDecryptSK(string encryptedKey)
        {
            try
            {
                this.machineCode = this.caObject.GetType().InvokeMember("GetMachineCode", BindingFlags.InvokeMethod, null, this.caObject, new object[] { CertPin, "", "" }).ToString();
                return this.caObject.GetType().InvokeMember("Decrypt", BindingFlags.InvokeMethod, null, this.caObject, new object[] { encryptedKey, "" }).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog("获取对称密钥异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            string serverUrl = ConfigurationManager.AppSettings["AbsNewVerify"];
            if (string.IsNullOrEmpty(serverUrl))
            {
                serverUrl = "https://127.0.0.1:9012";
            }
            builder.AppendLine("<script language='javascript' type='text/javascript'>");
            builder.AppendLine("//创建插件对象");
            builder.AppendLine("function LoadCertificate(code) {");
            builder.AppendLine("epclient.SignVersion = \"V7\";");
            builder.AppendLine("epclient.direction = 0;");
            builder.AppendLine("epclient.backColor = \"#343432\";");
            builder.AppendLine("epclient.foreColor = \"#FF0000\";");
            builder.AppendLine("epclient.fontSize = 24;");
            builder.AppendLine("epclient.text = \"绿色为正常状态，有刻度为已插入正确的KEY\";");
            builder.AppendLine("epclient.sealPicPath = \"" + serverUrl + "seal/\"; epclient.serverName = \"" + serverUrl + "\";");
            builder.AppendLine("epclient.SetProp(\"text\", epclient.text);");
            builder.AppendLine("epclient.SetProp(\"SealPicPath\", \"" + serverUrl + "seal/\"); epclient.SetProp(\"serverName\", \"" + serverUrl + "\");");
            builder.AppendLine("epclient.SetProp(\"backColor\", epclient.backColor);");
            builder.AppendLine("epclient.SetProp(\"foreColor\",epclient.foreColor);");
            builder.AppendLine("epclient.SetProp(\"fontSize\", epclient.fontSize);");
            builder.AppendLine("epclient.SetProp(\"direction\", epclient.direction);");
            builder.AppendLine("epclient.SetProp(\"height\",$(\"#epclient\").height());");
            builder.AppendLine("epclient.SetProp(\"width\",$(\"#epclient\").width());");
            builder.AppendLine("}");
            builder.AppendLine("</script>");
            return builder;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            builder.AppendLine("<object name='epclient' classid='clsid:D249BB62-C9A6-4144-9C2B-C41716D92127'></object>");
            builder.AppendLine("<object name='epclient4js' classid='clsid:7EAAED69-A1FB-40E9-8E09-78090B2BD8CB'></object>");
            return builder;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string ZhengShuType()
        {
            return "失败";
        }

        public override int CheckUserPin(string pin)
        {
            AxDocEdit edit = null;
            Form hostForm = null;
            try
            {
                edit = new AxDocEdit();
                hostForm = new Form();
                edit.BeginInit();
                hostForm.Controls.Add(edit);
                edit.EndInit();
                if (edit.CheckUserPin(4, pin, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception exception)
            {
                this.ShowLog("校验Key上的PIN码异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return 2;
            }
            finally
            {
                if (hostForm != null)
                {
                    hostForm.Close();
                }
                if (edit != null)
                {
                    edit.Dispose();
                }
            }
        }

        public override string GetDeviceNumWithLic(string license)
        {
            AxOcxToChen device = null;
            try
            {
                device = new AxOcxToChen();
                device.BeginInit();
                Form form = new Form();
                form.Controls.Add(device);
                device.EndInit();
                device.XSAddAboutLicense(license);
                string str = device.ReadSerial(4);
                device.Dispose();
                if (str == null)
                {
                    str = "";
                }
                return str;
            }
            catch (Exception exception)
            {
                this.ShowLog("获取连接Key编号异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                return "";
            }
        }

        public override string GetDeviceNum()
        {
            AxOcxToChen device = null;
            Form hostForm = null;
            try
            {
                device = new AxOcxToChen();
                device.BeginInit();
                hostForm = new Form();
                hostForm.Controls.Add(device);
                device.EndInit();
                string deviceNum = device.ReadSerial(4);
                device.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception exception)
            {
                this.ShowLog("获取连接Key编号异常:" + exception.Message + Environment.NewLine + "堆栈:" + exception.StackTrace);
                throw exception;
            }
            finally
            {
                if (hostForm != null)
                {
                    hostForm.Close();
                }
                device.Dispose();
            }
        }

        public override string CheckCert()
        {
            try
            {
                return "OK";
            }
            catch (Exception)
            {
                return "失败";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string> { { "cl_ysjb", "MOI_CA_SIGN_LEVEL_NORMAL" }, { "cl_qmysf", "0" }, { "cl_qdfs", "MOI_CA_SIGN_MODE_FIRST_SEAL" } };
        }

        public override bool NeedRootCheck()
        {
            return false;
        }
    }
}
