/*
 * Holds the certificate that a user picks in a selection dialog and exposes its details to the
 * shared CommonCA base. ProcessTBFileRequest runs the dialog and, when the user confirms, copies
 * the signing and encryption certificates, owner data, unit name and organisation code from the
 * context into private fields. The getters then read those fields, so a successful
 * ProcessTBFileRequest has to come first; until then signCert and encryptCert are null and the
 * getters that use them throw. GetEncryptSK wraps a session key through a COM object reached only
 * by late-bound reflection. EpClientJS builds page markup for an ActiveX control, while the verify
 * and decrypt members return fixed values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using NorvoBex;
using tJaRv1n7YJ171NRn5bh;
using CertDialogs;
using Errors;
using TBFile = NorvoBex.TBFile;

namespace CaClient2
{
    /// <summary>
    /// BJCA方式
    /// </summary>
    class CaCertificateClient : NorvoBex.CommonCA
    {

        #region 变量
        private string[] certInfo = new string[] { "", "" };

        //签名证书
        private X509Certificate2 signCert;
        //加密证书
        private X509Certificate2 encryptCert;

        //证书序列号
        private String certSerialNumber = "";
        //证书所属人
        private String certOwner = "";
        //证书所属人的身份证号
        private String ownerIdNumber = "";
        // 单位统一社会信用代码
        private string orgCode = "";
        // 证书所属单位名称
        private string unitName = "";

        #endregion

        #region IKeyFun 成员

        /// <summary>
        /// 证书类型，现固定
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {

            return 404;
        }


        /// <summary>
        /// 获取证书序列号
        /// 说明：序列号是证书的唯一标识，返回小写形式
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertSN()
        {
            // Reads the serial from the signing certificate rather than certSerialNumber and
            // lower-cases it with the current culture, so hex letters such as "AB" become "ab".
            return signCert.SerialNumber.ToLower();
        }

        /// <summary>
        /// 获取证书所属单位
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            return unitName;
        }

        /// <summary>
        /// 获取证书的有效期
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertValidDate()
        {
            // NotAfter is in local time, and the format gives eight digits: four for the year,
            // then two each for month and day.
            return signCert.NotAfter.ToString("yyyyMMdd");
        }


        /// <summary>
        /// 获取证书颁发者信息
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertDN(String d)
        {
            // The parameter d is ignored, and the signing certificate's issuer name is returned
            // whatever is passed.
            return signCert.Issuer;
        }


        /// <summary>
        /// 获取签名证书Base64编码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertConext()
        {
            // X509ContentType.Cert exports only the public DER encoding, with no private key, and
            // the Base64 text that results carries no PEM header lines.
            byte[] certBytes = signCert.Export(X509ContentType.Cert);
            return Convert.ToBase64String(certBytes);
        }


        /// <summary>
        /// 获取静默签名加密证书Base64编码
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetCertEncrypt()
        {
            byte[] certBytes = encryptCert.Export(X509ContentType.Cert);
            return Convert.ToBase64String(certBytes);
        }

        /// <summary>
        /// 摘要验签接口,暂不实现
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerifyOnServer(String data, String signValue, String cert)
        {
            try
            {
                
                // Failure is reported as the string "false" rather than a bool, in the same form
                // DataVerify uses.
                return "false";


            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "服务器端摘要验签失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "false";
            }
        }
        /// <summary>
        /// 静默加密
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetEncryptSK(String sessionKey, String certPath)
        {
            // The COM class is resolved by CLSID and created outside the try, so a missing
            // registration throws to the caller instead of reaching the message box.
            Type comType = Type.GetTypeFromCLSID(new Guid("72971525-BF9D-48CE-A3B2-9B7D02A21DAF"));
            object myobj = Activator.CreateInstance(comType);

            ShowLog("1、骏盟静默加密开始:");

            // Strips the PEM header, the footer and the carriage returns so that only the Base64
            // body with line feeds reaches init2; the file is also read outside the try.
            string certText = File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "");

            string result = "";
            try
            {
                // Request1 is read as a property and enumerated through a late-bound
                // GetEnumerator; only the first element is taken because the loop breaks at once.
                object requests = myobj.GetType().InvokeMember("Request1", System.Reflection.BindingFlags.GetProperty, null, myobj, null);
                IEnumerator requestEnumerator = requests.GetType().InvokeMember("GetEnumerator", System.Reflection.BindingFlags.InvokeMethod, null, requests, null) as IEnumerator;

                object request = null;
                while (requestEnumerator.MoveNext())
                {
                    request = requestEnumerator.Current;
                    break;
                }
                request.GetType().InvokeMember("init2", System.Reflection.BindingFlags.InvokeMethod, null, request, new object[] { certText });

                // Response1 is invoked as a method, unlike Request1, and the response is bound to
                // the initialised request before the key is wrapped.
                object response = myobj.GetType().InvokeMember("Response1", System.Reflection.BindingFlags.InvokeMethod, null, myobj, null);
                response.GetType().InvokeMember("SetRequest", System.Reflection.BindingFlags.InvokeMethod, null, response, new object[] { request });

                // WrapSessionKey receives the session key and the constant 4, and its return value
                // is converted with ToString.
                result = response.GetType().InvokeMember("WrapSessionKey", System.Reflection.BindingFlags.InvokeMethod, null, response, new object[] { sessionKey, 4 }).ToString();
            }
            catch (Exception ex)
            {

                // Any failure inside the try shows a message box with the stack trace, and the
                // caller receives an empty string as the error result.
                MessageBox.Show("骏盟静默加密失败：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);

                return "";
            }

            return result;
        }

        /// <summary>
        /// 静默解密
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetDecryptSK(String encryptedKey)
        {


            return "";
        }
        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ZhengShuType() 
        {
            return CABase.CertType_NewBJCA;
        }


        /// <summary>
        /// 获取用于页面签名控件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            // A null or empty setting falls back to the fixed server name below.
            string serverName = ConfigurationManager.AppSettings["Alvorio.Ldap.SystemCA.BJCAServerName"];
            if (string.IsNullOrEmpty(serverName))
            {
                serverName = "203.0.113.10";
            }
            // codeBase stays empty, so the emitted codebase attribute is an empty string.
            string codeBase = "";
            // Emits an HTML object tag that loads an ActiveX control by CLSID and carries the
            // server name as an attribute, followed by an empty script block.
            script.AppendLine("<object id=\"Alvorio_CA_SignPages_Control\" classid=\"CLSID:7BEB61D2-D067-4528-B8B9-232DD3FF8735\"");
            script.AppendLine("        codebase=\"" + codeBase + "\" servername=\"" + serverName + "\">");
            script.AppendLine("</object>");
            script.AppendLine("<script type=\"text/javascript\">");
            script.AppendLine("</script>");
            return script;
        }
        /// <summary>
        /// 获取用于后台Java处理签名验证的控件
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            return script;
        }

        /// <summary>
        /// 签名验证，暂不实现
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String DataVerify(String data, String message, String signValue, Int16 signType, String certData, Int16 hashType, Int16 encodeType)
        {
            return "false";
        }

        /// <summary>
        /// Shows a borderless dialog centred on its parent and, on OK, copies certificate data from
        /// context into the fields that the getters read. ext is replaced before Init with a
        /// dictionary that holds only imgtype, so the certifier and org code keys read afterwards
        /// must be written by the dialog. Any exception returns an error RtnMsg that carries its
        /// message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override TBFile.RtnMsg ProcessTBFileRequest(TBFile.TBFileCAContext context)
        {
            try
            {
                using (CertSelectDialog dialog = new CertSelectDialog())
                {

                    //关闭状态栏边框
                    dialog.FormBorderStyle = FormBorderStyle.None;
                    Dictionary<string, string> ext = new Dictionary<string, string>();
                    ext.Add("imgtype", ShowImgType.BASE64);
                    context.body.qrinfo.ext = ext;
                    dialog.StartPosition = FormStartPosition.CenterParent;
                    context.AppName = "新北京CA客户端";
                    dialog.Init(context);
                    if (dialog.ShowDialog() == DialogResult.OK)
                    {


                        if (context.body != null && context.body.qrinfo != null && context.body.qrinfo.certobject != null)
                        {
                            // Both certificate strings are turned into UTF-8 bytes before
                            // X509Certificate2 parses them, so they must be in a text form that it
                            // accepts.
                            signCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.signcert));
                            encryptCert = new X509Certificate2(Encoding.UTF8.GetBytes(context.body.qrinfo.certobject.decryptcert));
                            certSerialNumber = context.body.qrinfo.certobject.devicenum;
                            certOwner = context.OwnerName;
                            ownerIdNumber = context.IdCardNumber;
                            // A missing certifier key throws to the outer catch, which returns an
                            // error even though the dialog returned OK. The org code lookup below
                            // has its own empty catch, so a missing key leaves orgCode at its
                            // previous value.
                            unitName = context.body.qrinfo.ext[CABase.ExtPropertyType_Certifier];
                            try
                            {
                                orgCode = context.body.qrinfo.ext[CABase.ExtPropertyType_OrgCode];
                            }
                            catch (Exception)
                            {

                            }
                        }

                        // Good is returned on OK even when certobject is absent; in that case the
                        // fields keep whatever they held before.
                        return TBFile.RtnMsg.Good;
                    }
                    else
                    {
                        // Any result other than OK, such as closing the dialog, maps to the
                        // CANCELCA error.
                        return TBFile.RtnMsg.Error(ErrorCatalog.CANCELCA, "取消CA签名");
                    }


                }



            }
            catch (Exception ex)
            {
                // The error code is empty here, and only the exception message is passed on.
                return TBFile.RtnMsg.Error("", ex.Message);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }


        /// <summary>
        /// Returns an empty string until a successful ProcessTBFileRequest supplies the org code
        /// key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override String GetUnitOrgNum()
        {
            //获取证书上的统一信用代码
            return orgCode;
        }

        /// <summary>
        /// Returns false only when the setting is exactly "true", and the comparison is
        /// case-sensitive, so "True" still yields true. A missing value or any other value means
        /// the decryption test is required.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsNeedTestDecrypt()
        {
            // 目前骏盟无法测试解密
            string configValue = ConfigurationManager.AppSettings["Alvorio.Ldap.SystemCA.NewBJCA"];
            if (!string.IsNullOrEmpty(configValue) && configValue.Equals("true"))
            {
                return false;
            }

            return true;
        }
        #endregion 


    }
}
