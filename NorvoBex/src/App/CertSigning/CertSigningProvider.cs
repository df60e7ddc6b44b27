/*
 * Acts as a certificate-authority provider: it obtains a signing certificate and an encryption
 * certificate through a QR login dialog, exposes their details, and verifies signatures and builds
 * or opens digital envelopes through the AxphEncAndDecAtv control. The constructor loads the
 * encryption settings from application config, and EpClientJS loads them again.
 * ProcessTBFileRequest must succeed before the certificate getters are used, because it is the
 * only place that sets signCert and encryptCert. GetEncryptSK returns ciphertext and emergency
 * data joined by '★', and GetDecryptSK expects that same format back. Each cryptographic call
 * creates a new control hosted on a Form before calling it.
 */
namespace App.CertSigning
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Windows.Forms;
    using AxphEncAndDecAtvLib;
    using CertificateAdapter2;
    using NorvoBex;
    using NorvoBex.TBFile;
    using QrCodeLogin;

    internal class CertSigningProvider : CaCertificateProvider3
    {
        private string[] certCodes;
        /// <summary>
        /// Set only by ProcessTBFileRequest; every getter that reads it, except GetCertUnitName,
        /// dereferences it without a null check.
        /// </summary>
        private X509Certificate2 signCert;
        private X509Certificate2 encryptCert;
        private string deviceNum;
        private string appId;
        private string appSecret;
        private string caPageUrl;
        private string clientArguments;
        private string dataEncArguments;
        private string dataEncArithmeticType;
        /// <summary>
        /// Parsed once in the constructor; EpClientJS reloads the other three settings but not this
        /// one, so the config value at construction time stays in use.
        /// </summary>
        private int dataEncParamFormat;

        /// <summary>
        /// 获取CA提供单位的编号
        /// 1、吉大正元
        /// 51、安徽省电子认证中心
        /// 101、河南省电子认证服务中心
        /// 201、贵州省电子认证中心
        /// 221、重庆市电子认证中心
        /// 261、内蒙古自治区电子认证中心
        /// 271、广州市电子商务认证中心
        /// 301、深圳市电子认证中心
        /// 321、浙江省数字证书认证中心
        /// </summary>
        /// <returns>CA种类</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            return 321;
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>返回证书序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            // SerialNumber is a hex string; lowercasing it gives callers one fixed letter case to
            // compare against.
            return this.signCert.SerialNumber.ToLower();
        }

        /// <summary>
        /// 获取单位
        /// </summary>
        /// <returns>单位名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            // Before a certificate has been loaded, this returns an empty unit name instead of
            // throwing.
            if (this.signCert == null)
            {
                return "";
            }
            string unitName = "";
            string input = this.signCert.Subject;
            // Takes the value of the first OU component only; for example, in the subject "CN=A,
            // OU=Sales, O=Org" ouIndex points at "OU=", the next comma follows "Sales", and the
            // substring of length index-ouIndex-3 is "Sales".
            int ouIndex = input.IndexOf("OU=");
            if (ouIndex == -1)
            {
                return unitName;
            }
            int index = input.IndexOf(',', ouIndex);
            if (index == -1)
            {
                // No comma follows, so OU is the last component and its value runs to the end of
                // the subject.
                return input.Substring(ouIndex + 3, input.Length - ouIndex - 3);
            }
            return input.Substring(ouIndex + 3, index - ouIndex - 3);
        }

        /// <summary>
        /// 获取Token失效时间
        /// </summary>
        /// <returns>返回证书有效日期</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            // NotAfter is formatted as a date only, so its time of day is dropped.
            return this.signCert.NotAfter.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// 获取DN号
        /// </summary>
        /// 
        /// <param name="str"></param>
        /// 
        /// <returns>返回DN号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string str)
        {
            // The argument is ignored; the result is always the issuer name of the signing
            // certificate.
            return this.signCert.Issuer;
        }

        /// <summary>
        /// 获取证书公钥
        /// </summary>
        /// <returns>将DER格式的内存对象数组转成的base64字符串格式</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            // Export with X509ContentType.Cert yields the DER bytes of the public certificate
            // only, and these are returned as base64.
            return Convert.ToBase64String(this.signCert.Export(X509ContentType.Cert));
        }

        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns>将DER格式的内存对象数组转成的base64字符串格式</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            // Same encoding as GetCertConext, applied to the encryption certificate; it needs
            // encryptCert to be set by ProcessTBFileRequest.
            return Convert.ToBase64String(this.encryptCert.Export(X509ContentType.Cert));
        }

        /// <summary>
        /// 验证服务器签名
        /// </summary>
        ///
        /// <param name="myData">数据</param>
        /// 
        /// <param name="strCertificate">服务器证书</param>
        ///
        /// <param name="strSignValue">签名结果</param>
        /// 
        /// <returns>返回验证结果，true成功，false失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string myData, string strCertificate, string strSignValue)
        {
            try
            {
                // The control is added to a Form between BeginInit and EndInit so that it is
                // initialized before its methods are called; the using block disposes the form on
                // every path.
                using (Form form = new Form())
                {
                    AxphEncAndDecAtv atv = new AxphEncAndDecAtv();
                    atv.BeginInit();
                    form.Controls.Add(atv);
                    atv.EndInit();
                    // A result code of 0 means the signature matches; the answer is returned as
                    // the string "true" or "false", not as a bool.
                    int resultCode = atv.SOF_VerifySign(strCertificate, strSignValue, myData, 1);
                    if (resultCode == 0)
                    {
                        return "true";
                    }
                    // Failures here go through WriteLog at Error level, whereas the other methods
                    // report through ShowLog.
                    this.WriteLog(CABase.LogLevel.Error, "登录验签失败，resultCode: " + resultCode);
                    return "false";
                }
            }
            catch (Exception exception)
            {
                this.WriteLog(CABase.LogLevel.Error, "登录验签异常:" + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                return "false";
            }
        }

        /// <summary>
        /// 获取数字信封
        /// </summary>
        ///
        /// <param name="myData">要进行数字信封的数据</param>
        /// 
        /// <param name="delshsj">客户端校验可否赎回数据</param>
        /// 
        /// <returns>返回数字信封</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string myData, string delshsj)
        {
            string extInfoStr = "";
            string outData = "";
            string outEmergencyData = "";
            AxphEncAndDecAtv atv = null;
            Form form = null;
            this.ShowLog("extInfoStr: ");
            try
            {
                atv = new AxphEncAndDecAtv();
                Form hostForm = new Form();
                atv.BeginInit();
                hostForm.Controls.Add(atv);
                atv.EndInit();
                // Encrypts with the settings loaded by the constructor or by EpClientJS, leaving
                // the extension info and the two following arguments empty; on success the control
                // exposes the ciphertext and the emergency data as properties.
                int resultCode = atv.SOF_EncryptData(this.clientArguments, this.dataEncArguments, extInfoStr, "", "", myData, this.dataEncArithmeticType, this.dataEncParamFormat);
                if (resultCode == 0)
                {
                    outData = atv.outData;
                    outEmergencyData = atv.outEmergencyData;
                }
                else
                {
                    this.ShowLog("SOF_EncryptData resultCode: " + resultCode);
                    // An empty string signals failure to the caller, both here and in the catch
                    // block.
                    return "";
                }
                // Packs both parts into one string, so "AAA" and "BBB" become "AAA★BBB";
                // GetDecryptSK splits this string on '★'.
                return (outData + "★" + outEmergencyData);
            }
            catch (Exception exception)
            {
                this.ShowLog("非对称加密异常：" + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                return "";
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                }
                // The control is disposed on success, on failure and on exception alike.
                if (atv != null)
                {
                    atv.Dispose();
                }
            }
        }

        /// <summary>
        /// 获取解密后的数字信封
        /// </summary>
        ///
        /// <param name="myData">要解密的数据</param>
        /// 
        /// <returns>返回解密后的数字信封</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string myData)
        {
            // myData must contain '★'; without it, indexing [1] throws before the try block, so
            // that exception reaches the caller rather than becoming an empty result.
            string data = myData.Split(new char[] { '★' })[0];
            string token = myData.Split(new char[] { '★' })[1];
            string outData = "";
            try
            {
                AxphEncAndDecAtv atv = new AxphEncAndDecAtv();
                Form form = new Form();
                ((ISupportInitialize) atv).BeginInit();
                form.Controls.Add(atv);
                ((ISupportInitialize) atv).EndInit();
                // The normal decryption runs first, and its result is the value that is returned.
                int resultCode = atv.SOF_DecryptData(this.clientArguments, this.dataEncArguments, data, this.dataEncArithmeticType, this.dataEncParamFormat);
                if (resultCode == 0)
                {
                    outData = atv.outData;
                }
                else
                {
                    this.ShowLog("SOF_DecryptData resultCode: " + resultCode);
                    return "";
                }
                string extInfoStr = "";
                string recvJobAndUnitStr = "";
                // If the token verifies, its two output fields feed the emergency decryption; if
                // it does not, both stay empty and the emergency step still runs.
                resultCode = atv.SOF_VerifyToken(token);
                if (resultCode == 0)
                {
                    extInfoStr = atv.outBussId;
                    recvJobAndUnitStr = atv.outUnisCid;
                }
                // This is a cross-check: when the emergency decryption succeeds, its plaintext
                // must equal outData or the result is rejected; when it fails, outData is still
                // returned.
                resultCode = atv.SOF_DecryptDataEmergency(data, token, extInfoStr, recvJobAndUnitStr);
                if (resultCode == 0)
                {
                    string emergencyOutData = atv.outData;
                    if (!outData.Equals(emergencyOutData))
                    {
                        this.ShowLog("密码台解密数据失败，校对值为: " + outData + ", 紧急赎回数据为: " + emergencyOutData);
                        return "";
                    }
                }
                return outData;
            }
            catch (Exception exception)
            {
                this.ShowLog("C#对称解密异常：" + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
        {
            return "SERIALNUMBER";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder builder = new StringBuilder();
            // The encryption settings are reloaded from config here, which overwrites what the
            // constructor read.
            this.clientArguments = ConfigurationManager.AppSettings["HB.Encryption.ClientArguments"];
            this.dataEncArguments = ConfigurationManager.AppSettings["HB.Encryption.DataEncArguments"];
            this.dataEncArithmeticType = ConfigurationManager.AppSettings["HB.Encryption.DataEncArithmeticType"];
            string paramFormatSetting = ConfigurationManager.AppSettings["HB.Encryption.DataEncParamFormat"];
            string pluginType = ConfigurationManager.AppSettings["NorvoBex.PluginType"];
            if (string.IsNullOrEmpty(pluginType))
            {
                // This is the plugin type used when config has no value; an ExtInfo "PluginType"
                // entry overrides both.
                pluginType = "NorvoBex.PluginSignOnly";
            }
            string configString = "";
            if (base.ExtInfo != null)
            {
                foreach (string extKey in base.ExtInfo.Keys)
                {
                    if (extKey == "SealName")
                    {
                        // The SealName value becomes CertClientName in the generated script.
                        configString = base.ExtInfo[extKey].ToString();
                        continue;
                    }
                    if (extKey == "SealID")
                    {
                        base.ExtInfo[extKey].ToString();
                        continue;
                    }
                    if (extKey == "PluginType")
                    {
                        pluginType = base.ExtInfo[extKey].ToString();
                    }
                }
            }
            // With a custom layout the returned builder is empty, and no script is emitted.
            if (!base.UseCustomLayOut)
            {
                builder.AppendLine("var ep_getcertobjects =function(linenum){");
                // The generated function returns one client object whose arguments form a single
                // semicolon-separated key=value string; with settings "a", "b", "c" and format 0
                // it ends
                // "ClientArguments=a;…ServerPublicCertPath=b;…DataEncArithmeticType=c;…DataEncParamFormat=0;".
                // The values are inserted as they are, without escaping.
                builder.AppendLine("return [{CertClientName:\"" + configString + "\",CertClientType:\"" + pluginType + "\",CertClientArguments:\"AlvorioCA.Encryption.ClientArguments=" + this.clientArguments + ";AlvorioCA.Encryption.ServerPublicCertPath=" + this.dataEncArguments + ";AlvorioCA.Encryption.DataEncArithmeticType=" + this.dataEncArithmeticType + ";AlvorioCA.Encryption.DataEncParamFormat=" + this.dataEncParamFormat.ToString() + ";\"}];");
                builder.AppendLine("}");
                // EpClientObj's script assigns this variable, so this script must run before that
                // one.
                builder.AppendLine("var CertClientObj= new Alvorio.CA.ClientCaPlugin.Alvorio();");
                builder.AppendLine();
            }
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // This refers to CertClientObj, which is declared by the script that EpClientJS emits.
            builder.AppendLine("CaObject = CertClientObj");
            return builder;
        }

        /// <summary>
        /// 验证签名
        /// </summary>
        ///
        /// <param name="strCertSN">签名人证书序列号</param>
        /// 
        /// <param name="strCert">证书中状态字段</param>
        ///
        /// <param name="strSignValue">签名值</param>
        /// 
        /// <param name="iAlg">签名hash算法，如果为0，C#方法内需要自行计算文件hash</param>
        ///
        /// <param name="strDigest">原文件的hash</param>
        /// 
        /// <param name="iFileNo">解密的第几个文件</param>
        /// 
        /// <returns>验签返回结果，验签失败返回false</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strCertSN, string strCert, string strSignValue, short iAlg, string strDigest, short iEncoding, short iFileNo)
        {
            string verifyResult;
            try
            {
                // This value is also passed to SOF_VerifySign in DataVerifyOnServer.
                int cMD5 = 1;
                AxphEncAndDecAtv atv = null;
                Form form = null;
                this.ShowLog("extInfoStr: " + "");
                try
                {
                    atv = new AxphEncAndDecAtv();
                    Form hostForm = new Form();
                    atv.BeginInit();
                    hostForm.Controls.Add(atv);
                    atv.EndInit();
                    // strCert is passed as the certificate and strCertSN as the signed data; iAlg,
                    // strDigest, iEncoding and iFileNo are not used.
                    int resultCode = atv.SOF_VerifySign(strCert, strSignValue, strCertSN, cMD5);
                    if (resultCode == 0)
                    {
                        return "true";
                    }
                    this.ShowLog("SOF_EncryptData resultCode: " + resultCode);
                    return "false";
                }
                catch (Exception exception)
                {
                    // The inner catch already returns "false", so the outer catch is reached only
                    // by exceptions raised in the finally block.
                    this.ShowLog("非对称加密异常：" + exception.Message + Environment.NewLine + "StackTrace:" + exception.StackTrace);
                    return "false";
                }
                finally
                {
                    if (form != null)
                    {
                        form.Close();
                    }
                    atv.Dispose();
                }
            }
            catch (Exception exception2)
            {
                // The failure is logged together with the certificate number, the certificate and
                // the signature value.
                this.ShowLog("登录验签异常:" + exception2.Message + Environment.NewLine + "StackTrace:" + exception2.StackTrace + "\r\nstrCertNo:" + strCertSN + "\r\nstrDigest:" + strCert + "\r\nstrSignValue:" + strSignValue);
                verifyResult = "false";
            }
            return verifyResult;
        }

        /// <summary>
        /// POST请求证书信息
        /// </summary>
        /// <param name="context">
        /// 上下文的实例对象
        /// </param>
        /// <returns>
        /// 处理的结果对象，成功返回ResultMessage.Good，失败返回Error("错误代码","错误详细信息")
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ResultMessage ProcessTBFileRequest(TBFileCAContext context)
        {
            try
            {
                using (QrLoginForm f = new QrLoginForm())
                {
                    f.FormBorderStyle = FormBorderStyle.None;
                    Dictionary<string, string> qrExt = new Dictionary<string, string>();
                    // Replaces any existing ext map on qrinfo; this line dereferences
                    // context.body.qrinfo before the null check further down, so a null there
                    // throws and the catch turns it into an Error result.
                    qrExt.Add("cainterface_1876736", "HB.Encryption.DataEncParamFormat=0");
                    context.body.qrinfo.ext = qrExt;
                    f.StartPosition = FormStartPosition.CenterParent;
                    // AppName is set before SetCaContext so that the dialog receives it with the
                    // context.
                    context.AppName = "浙江数安CA";
                    f.SetCaContext(context);
                    if (f.ShowDialog() == DialogResult.OK)
                    {
                        // If the dialog returns OK without a certificate object, Good is still
                        // returned, but the certificates and other fields keep their previous
                        // values.
                        if (((context.body != null) && (context.body.qrinfo != null)) && (context.body.qrinfo.certobject != null))
                        {
                            // The UTF-8 bytes of the certificate text go to the X509Certificate2
                            // constructor, so the text must be in a form that constructor accepts,
                            // such as base64 or PEM.
                            this.signCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.signcert));
                            this.encryptCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.decryptcert));
                            this.deviceNum = context.body.qrinfo.certobject.devicenum;
                            this.appId = context.AppId;
                            this.appSecret = context.AppSecret;
                            // Fills the server URL into the template, so server "S" gives
                            // "S/Module/Ca/Default.cshtml"; after that first call the placeholder
                            // is gone, and later calls leave the URL unchanged.
                            this.caPageUrl = string.Format(this.caPageUrl, context.mp_serverurl);
                        }
                        return ResultMessage.Good;
                    }
                    // Any dialog result other than OK becomes an Error built from the resource
                    // strings.
                    return ResultMessage.Error(ConfigStrings.StringResources.LookupString29, StringTable.StringTable.GetString2(2101974));
                }
            }
            catch (Exception exception)
            {
                // Any exception becomes an Error with an empty code and the exception message.
                return ResultMessage.Error("", exception.Message);
            }
        }


        /// <summary>
        /// 是否需要检查证书和数字信封匹配
        /// </summary>
        /// <returns>返回需要检查证书和数字信封匹配</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CertSigningProvider()
        {
            // certCodes is assigned here but is not read anywhere in this class.
            this.certCodes = new string[] { "140101001", "230101001" };
            this.deviceNum = "";
            this.appId = "";
            this.appSecret = "";
            // This template holds a {0} placeholder for the server URL, which ProcessTBFileRequest
            // fills in.
            this.caPageUrl = "{0}/Module/Ca/Default.cshtml";
            this.clientArguments = ConfigurationManager.AppSettings["HB.Encryption.ClientArguments"];
            this.dataEncArguments = ConfigurationManager.AppSettings["HB.Encryption.DataEncArguments"];
            this.dataEncArithmeticType = ConfigurationManager.AppSettings["HB.Encryption.DataEncArithmeticType"];
            // Convert.ToInt32 turns a missing setting (null) into 0, but a non-numeric value
            // throws FormatException, so construction fails.
            this.dataEncParamFormat = Convert.ToInt32(ConfigurationManager.AppSettings["HB.Encryption.DataEncParamFormat"]);
        }
    }
}
