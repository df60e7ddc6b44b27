/*
 * Drives a COM certificate component, created from a fixed CLSID and reached only through
 * late-bound reflection calls, to load a signing certificate, read its fields, sign and verify
 * PKCS#7 data and decode encrypted data. CAInit must run first to create the COM object. CertInit
 * then selects the signing certificate and caches its context string in certContext, which the
 * field readers and SignData pass back to the component. Most methods catch exceptions, log them
 * and return 0, an empty string or the failure text, but DataVerifyOnServer and GetDeviceNum let
 * them reach the caller. Other members emit client-side script or HTML, or host ActiveX controls
 * in a Form to check a PIN or read a device serial.
 */
#region

using NorvoBex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Text;
using System.Windows.Forms;

#endregion

namespace Security.CertificateAuthority
{
    internal class CertificateAuthorityClient : NorvoBex.CommonCA
    {
        /// <summary>
        /// COM instance that every late-bound call targets; null until CAInit or DataVerifyOnServer
        /// creates it and reset to null by CAClose, so calls made in between fail inside their try
        /// blocks and return their failure value.
        /// </summary>
        private object caComObject;
        /// <summary>
        /// Context string returned by GetCertContext2 in CertInit and passed as the first argument
        /// to GetCertInfo and PKCS7Sign2; null before CertInit and after CAClose.
        /// </summary>
        private string certContext;
        /// <summary>
        /// Returned by GetProgID as the same array instance, so a caller that changes its elements
        /// changes what later calls return.
        /// </summary>
        private string[] progIds;

        public CertificateAuthorityClient()
        {
            progIds = new string[] { "", "" };
        }

        public override int CAType()
        {
            return 152;
        }

        public override int CAInit(int d)
        {
            try
            {
                // The same CLSID is used by DataVerifyOnServer; if no class is registered under
                // it, CreateInstance throws and the catch logs the error and returns 0.
                Type ObjType = Type.GetTypeFromCLSID(new Guid("728DD1B5-76E3-49E1-80E7-D2D7C71F1C23"));
                caComObject = Activator.CreateInstance(ObjType);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "初始化对象类型异常：" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        public override void CAClose()
        {
            caComObject = null;
            certContext = null;
        }

        /// <summary>
        /// None of the three parameters is used; the certificate is always chosen by calling
        /// SetSignCert with an empty string, and the result of that call is discarded.
        /// </summary>
        public override int CertInit(int lngHandle, string p10Data, string p7Data)
        {
            try
            {
                caComObject.GetType()
                    .InvokeMember("SetSignCert", System.Reflection.BindingFlags.InvokeMethod, null,
                        caComObject, new object[] { "" }).ToString();

                // Cached so the field readers and SignData can run without asking the component
                // for the context again; if this call or ToString throws, certContext keeps its
                // previous value and 0 is returned.
                certContext = caComObject.GetType()
                    .InvokeMember("GetCertContext2", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, null).ToString();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "初始化证书失败：" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // The second argument of GetCertInfo picks which field is returned; this method
                // always asks for index 5 and returns the text unchanged.
                var certSN = caComObject.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { certContext, 5 }).ToString();
                return certSN;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "获取证书失败：" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Index 2 yields an '@'-separated string, and the segment to keep depends on the
                // DN checked below.
                var certOrgName = caComObject.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { certContext
                    , 2 }).ToString();
                string OrgName = caComObject.GetType().InvokeMember("GetCertDN", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, null).ToString();
                // The match is case-insensitive because of ToUpper; for a value "a@b@c" a DN
                // containing "personal" gives "c", any other DN gives "b". A value with too few
                // segments throws IndexOutOfRangeException, which the catch turns into "".
                if (OrgName.ToUpper().Contains("PERSONAL"))
                {
                    certOrgName = certOrgName.Split('@')[2];
                }
                else
                    certOrgName = certOrgName.Split('@')[1];
                return certOrgName;

            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "获取证书单位名称失败：" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Same call pattern as the other field readers, asking GetCertInfo for index 4.
                var certOrgName = caComObject.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { certContext
                    , 4 }).ToString();
                return certOrgName;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "获取证书单位名称失败：" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// DNType is not used; the whole value for index 1 is returned whatever type is asked for.
        /// </summary>
        public override string GetCertDN(string DNType)
        {
            try
            {
                var dn = caComObject.GetType().InvokeMember("GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { certContext
                    , 1 }).ToString();
                return dn;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "获取证书失败：" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the string cached by CertInit without calling the component, so it is null if
        /// CertInit has not succeeded or CAClose has run.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return certContext;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "获取证书失败：" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// signLen is not used; the data and the cached context go to PKCS7Sign2 with the fixed
        /// trailing arguments 0 and 1. On failure the log entry also records the original data.
        /// </summary>
        public override string SignData(string pvData, short signLen)
        {
            try
            {
                var result = caComObject.GetType().InvokeMember("PKCS7Sign2", System.Reflection.BindingFlags.InvokeMethod, null, caComObject
                    , new object[] { pvData, certContext, 0, 1 }).ToString();
                return result;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "签名失败：" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace + "原文为：" + pvData);
                return "";
            }
        }

        /// <summary>
        /// Only clientCertB64 and signatureData reach PKCS7Verify2; sourceData, signLen,
        /// clientCert, type and isTimeStamped are not used.
        /// </summary>
        public override string DataVerify(string clientCertB64, string sourceData, string signatureData, short signLen, string clientCert, short type, short isTimeStamped)
        {
            try
            {
                var result = caComObject.GetType().InvokeMember("PKCS7Verify2", System.Reflection.BindingFlags.InvokeMethod, null, caComObject
                    , new object[] { clientCertB64, signatureData, 0 });
                // Convert.ToBoolean accepts a bool or the strings "true"/"false"; any other string
                // throws FormatException, which lands in the catch and yields the failure text.
                if (Convert.ToBoolean(result))
                {
                    return "验证成功";
                }
                else
                {
                    return "验证失败";
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "验证签名失败：" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return "验证失败";
            }
        }

        /// <summary>
        /// Has no try/catch, so COM or configuration errors propagate to the caller instead of
        /// being logged.
        /// </summary>
        public override string DataVerifyOnServer(string clientCertB64, string sourceData, string signatureData)
        {
            // Creates the COM object on demand so this method can run without a prior CAInit call.
            if (caComObject == null)
            {
                var ObjType2 = Type.GetTypeFromCLSID(new Guid("728DD1B5-76E3-49E1-80E7-D2D7C71F1C23"));
                caComObject = Activator.CreateInstance(ObjType2);

            }

            // If the ClientCert setting is absent, AppSettings returns null and null is passed to
            // SetSignCert.
            string cert = ConfigurationManager.AppSettings["ClientCert"];

            caComObject.GetType()
                .InvokeMember("SetSignCert", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { cert });
            var result = caComObject.GetType().InvokeMember("PKCS7Verify2", System.Reflection.BindingFlags.InvokeMethod, null, caComObject
                , new object[] { clientCertB64, signatureData, 0 });
            // An empty result is treated as a failed verification without trying the boolean
            // conversion.
            if (!String.IsNullOrEmpty(result.ToString()))
            {
                if (Convert.ToBoolean(result))
                {
                    return "验证成功";
                }
                else
                {
                    return "验证失败";
                }
            }
            return "验证失败";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Also used by GetEncryptSK when no P7 file is given, so both methods read the
                // same value from the component.
                var result = caComObject.GetType().InvokeMember("GetCertContext3", System.Reflection.BindingFlags.InvokeMethod, null, caComObject
                    , null).ToString();

                return result;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "获取加密证书失败：" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string encLogonName, string p10Data)
        {
            string p7;
            // p10Data is treated as a file path; when the file exists its contents replace the
            // value fetched from the component.
            if (File.Exists(p10Data))
            {
                ShowLog("使用文件P7");
                // Strips the listed PEM marker lines, then CRLF pairs and tabs, so only the
                // remaining text is handed to Base64Decode.
                p7 = File.ReadAllText(p10Data).Replace("-----BEGIN PKCS 7-----", "").Replace("-----END PKCS 7-----", "").Replace("-----BEGIN PKCS #7 SIGNED DATA-----", "");

                p7 = p7.Replace("\r\n", "");
                p7 = p7.Replace("\t", "");

                try
                {

                    var result =
                        caComObject.GetType()
                            .InvokeMember("Base64Decode", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { encLogonName, p7, 0 })
                            .ToString();
                    return result;
                }
                catch (Exception e)
                {
                    WriteLog(CABase.LogLevel.Error, "解密数据失败:" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            ShowLog("使用参数P7");
            try
            {
                // With no file, the P7 text comes from GetCertContext3 and is decoded together
                // with encLogonName.
                p7 = caComObject.GetType()
                    .InvokeMember("GetCertContext3", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, null).ToString();
                var result =
                    caComObject.GetType()
                        .InvokeMember("Base64Decode", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { encLogonName, p7, 0 })
                        .ToString();
                return result;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "解密数据失败:" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetDecryptSK(string p7Data)
        {
            try
            {
                // Base64Decode is called here with two arguments and in GetEncryptSK with three;
                // because binding happens only at runtime, an argument list the component rejects
                // shows up as an exception caught below.
                var result =
                    caComObject.GetType()
                        .InvokeMember("Base64Decode", System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[] { p7Data, 0 })
                        .ToString();
                return result;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "解密数据失败:" + e.Message + Environment.NewLine + "异常堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            var strJS = new StringBuilder();

            // The ClientCert setting is written into the generated script inside single quotes,
            // exactly as read.
            var strip = ConfigurationManager.AppSettings["ClientCert"];

            strJS.AppendLine("var strip = '" + strip + "';");
            strJS.AppendLine("var icount = 0;");
            // The generated CAInit function repeats the same SetSignCert and getCertContext2 calls
            // in its catch block, so one failed attempt is retried once and a second failure
            // escapes to the page.
            strJS.AppendLine("function CAInit() {");
            strJS.AppendLine("icount = 0;");
            strJS.AppendLine("try {");
            strJS.AppendLine("document.esDocCert.SetSignCert(strip);");
            strJS.AppendLine("AlvorioCertPath = document.esDocCert.getCertContext2();");
            strJS.AppendLine("} catch (e) {");
            strJS.AppendLine("document.esDocCert.SetSignCert(strip);");
            strJS.AppendLine("AlvorioCertPath = document.esDocCert.getCertContext2();");

            strJS.AppendLine("}");
            strJS.AppendLine("}");
            strJS.AppendLine("");
            strJS.AppendLine("");
            strJS.AppendLine("");
            strJS.AppendLine("");

            return strJS;
        }

        public override StringBuilder EpClientObj()
        {
            var strJS = new StringBuilder();
            strJS.AppendLine("<!-- jszt -->");
            // Emits a fixed object tag with the control's classid and the cab file it is installed
            // from.
            strJS.AppendLine("<object id='DocView' name='DocView' classid='clsid:7C2455D4-5C67-48A3-9234-578820307AAA' codebase=\"/Resources/20061215FileView.cab#version=1.0.0.0\" style=\"border:1 black solid\" width=100% height=99% width=802> </object>");
            return strJS;
        }

        public override StringBuilder EpClientJS4JS()
        {
            var strJS = new StringBuilder();

            return strJS;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override int CheckUserPin(string title)
        {
            try
            {
                // The ActiveX wrapper is placed in a Form between BeginInit and EndInit so it has
                // a container when initialisation finishes and the underlying control can be
                // created.
                var iwebOcx = new AxIWEBOALib.AxDocEdit();
                var wForm = new Form();
                ((ISupportInitialize)iwebOcx).BeginInit();
                wForm.Controls.Add(iwebOcx);
                ((ISupportInitialize)iwebOcx).EndInit();
                // Returns 1 only when the control itself returns 1, 0 for any other result, and 2
                // if creating the control or the call throws.
                if (iwebOcx.CheckUserPin(19, title, "") == 1)
                {
                    return 1;
                }

                return 0;
            }
            catch (Exception)
            {
                return 2;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so callers may change it without affecting
            // later calls.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("T_SignInfo", "SignerInfo");
            dic.Add("T_OriginalText", "OriginalText");
            dic.Add("T_CACert", "CACert");
            return dic;
        }

        public override string GetDeviceNum()
        {
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            Form wForm = null;
            try
            {

                // Hosted the same way as the control in CheckUserPin so the ActiveX object is
                // created before ReadSerial is called.
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((ISupportInitialize)axOcxToChen).BeginInit();
                wForm = new Form();
                wForm.Controls.Add(axOcxToChen);

                ((ISupportInitialize)axOcxToChen).EndInit();
                var serial = axOcxToChen.ReadSerial(4);

                // The control is disposed only on the success path; on an exception it is not
                // disposed and the exception is rethrown to the caller.
                axOcxToChen.Dispose();
                return serial;
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                // Clears only the local reference; the Form itself is not disposed here.
                wForm = null;
            }
        }
    }
}
