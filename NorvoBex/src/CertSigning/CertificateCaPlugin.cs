/*
 * Adapts a COM certificate component to the CommonCA plugin contract, calling it by late binding
 * through reflection. CAInit creates the component, and InitCertificateObject and
 * InitEncryptObject configure it to pick a signing certificate and an encryption certificate. The
 * getters, SignData and the key encrypt/decrypt methods then call members on those picked
 * certificate objects. Most of these run the matching Init method when their certificate field is
 * still null, and they return an empty string when selection fails. Verification, file-based key
 * encryption and PIN checks create the component themselves if CAInit was not called. Failures are
 * logged and mapped to "", 0 or CodeDefine.FAIL_STR, except in GetDeviceNumWithLic, which
 * rethrows.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Web.Services.Protocols;
using Hbca_InteropServices;
using System.Data;
using AlvorioServiceSecurity;
using System.Security.Cryptography;
using ThoughtWorks.QRCode.Codec;
using System.Drawing.Imaging;
using NorvoBex;

namespace CertSigning
{
    /// <summary>
    /// 
    /// GARSANIA CAPI
    /// 
    /// </summary>
    class CertificateCaPlugin : CommonCA
    {
        /// <summary>
        /// Late-bound COM component shared by every method. It holds the selection settings
        /// (ChooseType, KeyUsage, SubjectName and others) and produces certificate objects through
        /// GetSOSCert, GetMatchedCert and LoadCert. It is null until CAInit runs or a method
        /// creates it on demand, and CAClose resets it.
        /// </summary>
        private object m_clsCertObj = null;
        /// <summary>
        /// Signing certificate object chosen by InitCertificateObject; the certificate getters and
        /// SignData read from it.
        /// </summary>
        private object m_clsCertInfoObject = null;
        /// <summary>
        /// Encryption certificate object chosen by InitEncryptObject; GetCertEncrypt, GetDecryptSK
        /// and the default branch of GetEncryptSK use it.
        /// </summary>
        private object m_clsCertEncObject = null;
        /// <summary>
        /// Used as the SubjectName filter in both Init methods and as the element id that the
        /// EpClientJS markup binds its event handlers to.
        /// </summary>
        private string m_strSealCode = string.Empty;
        /// <summary>
        /// GetProgID hands out this same array instance. readonly fixes only the reference, so a
        /// caller that writes into the returned array changes what later calls return.
        /// </summary>
        readonly string[] m_hashStr = new string[] { "", "" };

        public override int CAType()
        {
            return 324;
        }

        /// <summary>
        /// Creating the instance can fail, for example when the class is not registered; any
        /// exception is logged and reported as 0. A return of 1 means m_clsCertObj is ready.
        /// </summary>
        public override int CAInit(int iVer)
        {
            try
            {
                Type t = Type.GetTypeFromCLSID(new Guid("{2906B376-28CB-46F6-B088-9B3A3BC4FF61}"));
                m_clsCertObj = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("DRAVELIO_ESIGN2初始化错误" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return this.m_hashStr;
        }

        /// <summary>
        /// Only drops the references. Afterwards the getters' lazy Init call fails on the null
        /// component and they return "". DataVerify, DataVerifyOnServer, GetEncryptSK and
        /// CheckUserPin instead create a new component.
        /// </summary>
        public override void CAClose()
        {
            m_clsCertObj = null;
            m_clsCertInfoObject = null;
            m_clsCertEncObject = null;
        }

        /// <summary>
        /// 自动选择签名证书
        /// </summary>
        public bool InitCertificateObject()
        {
            //自动选取证书
            try
            {
                // All five properties are set again on every call because InitEncryptObject writes
                // the same properties on the shared component with another KeyUsage. Skipping one
                // would let that method's setting carry into this lookup.
                m_clsCertObj.GetType().InvokeMember("ChooseType", BindingFlags.SetProperty, null, m_clsCertObj, new object[] { 3 });
                m_clsCertObj.GetType().InvokeMember("Password", BindingFlags.SetProperty, null, m_clsCertObj, new object[] { string.Empty });//签名证书密码
                m_clsCertObj.GetType().InvokeMember("Unidirectional", BindingFlags.SetProperty, null, m_clsCertObj, new object[] { 1 });
                m_clsCertObj.GetType().InvokeMember("KeyUsage", BindingFlags.SetProperty, null, m_clsCertObj, new object[] { 32 });//签名证书用途
                m_clsCertObj.GetType().InvokeMember("SubjectName", BindingFlags.SetProperty, null, m_clsCertObj, new object[] { m_strSealCode });

                // IsCertExist must return a boxed int for this cast; any other type throws and the
                // method returns false. A result of 1 takes the certificate from GetSOSCert(0),
                // anything else from GetMatchedCert.
                if ((int)m_clsCertObj.GetType().InvokeMember("IsCertExist", BindingFlags.InvokeMethod, null, m_clsCertObj, new object[] { }) == 1)
                {
                    m_clsCertInfoObject = m_clsCertObj.GetType().InvokeMember("GetSOSCert", BindingFlags.InvokeMethod, null, m_clsCertObj, new object[] { 0 });
                }
                else
                {
                    m_clsCertInfoObject = m_clsCertObj.GetType().InvokeMember("GetMatchedCert", BindingFlags.InvokeMethod, null, m_clsCertObj, new object[] { });
                }
                // true only means no exception was thrown; the returned object is not checked.
                return true;
            }
            catch (Exception ex)
            {
                // This catches everything, including the NullReferenceException raised when CAInit
                // has not created m_clsCertObj. A failure before the assignment leaves
                // m_clsCertInfoObject at its previous value.
                return false;
            }
        }

        /// <summary>
        /// 选择加密证书
        /// </summary>
        public bool InitEncryptObject()
        {
            try
            {
                // Same sequence as InitCertificateObject except for KeyUsage, with the result
                // going to m_clsCertEncObject. Running it leaves the shared component's KeyUsage
                // at this value.
                m_clsCertObj.GetType().InvokeMember("ChooseType", BindingFlags.SetProperty, null, m_clsCertObj, new object[] { 3 });
                m_clsCertObj.GetType().InvokeMember("Password", BindingFlags.SetProperty, null, m_clsCertObj, new object[] { string.Empty });//签名证书密码
                m_clsCertObj.GetType().InvokeMember("Unidirectional", BindingFlags.SetProperty, null, m_clsCertObj, new object[] { 1 });
                m_clsCertObj.GetType().InvokeMember("KeyUsage", BindingFlags.SetProperty, null, m_clsCertObj, new object[] { 16 });//加密证书用途
                m_clsCertObj.GetType().InvokeMember("SubjectName", BindingFlags.SetProperty, null, m_clsCertObj, new object[] { m_strSealCode });

                if ((int)m_clsCertObj.GetType().InvokeMember("IsCertExist", BindingFlags.InvokeMethod, null, m_clsCertObj, new object[] { }) == 1)
                {
                    m_clsCertEncObject = m_clsCertObj.GetType().InvokeMember("GetSOSCert", BindingFlags.InvokeMethod, null, m_clsCertObj, new object[] { 0 });
                }
                else
                {
                    m_clsCertEncObject = m_clsCertObj.GetType().InvokeMember("GetMatchedCert", BindingFlags.InvokeMethod, null, m_clsCertObj, new object[] { });
                }

                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        public override int CertInit(int iVer, string strSealData, string strPwd)
        {
            try
            {
                // The && short-circuits, so InitEncryptObject runs only after the signing
                // certificate was selected, and both must succeed for 1.
                if (InitCertificateObject() && InitEncryptObject())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("DRAVELIO_ESIGN2印章初始化错误" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书信息
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                // Lazy selection. If it fails, the field stays null and the InvokeMember below
                // throws, which the catch turns into "".
                if (m_clsCertInfoObject == null)
                {
                    InitCertificateObject();
                }

                return (string)m_clsCertInfoObject.GetType().InvokeMember("SerialNumberSubject", BindingFlags.GetProperty, null, m_clsCertInfoObject, new object[] { });
            }
            catch (Exception ex)
            {
                ShowLog("获取证书SN错误" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取单位名称
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (m_clsCertInfoObject == null)
                {
                    InitCertificateObject();
                }

                // A non-string SubjectCN throws InvalidCastException and a null one fails at
                // Split; both end in the catch and return "".
                string strTemp = (string)m_clsCertInfoObject.GetType().InvokeMember("SubjectCN", BindingFlags.GetProperty, null, m_clsCertInfoObject, new object[] { });
                // Keeps the text before the first '@', so "Unit A@123" gives "Unit A". A CN
                // without '@' is returned whole.
                return strTemp.Split('@')[0];

            }
            catch (Exception ex)
            {
                // Unlike its neighbours, this method logs through WriteLog at Error level rather
                // than ShowLog.
                WriteLog(LogLevel.Error, "HZCA印章取单位名称错误：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (m_clsCertInfoObject == null)
                {
                    InitCertificateObject();
                }
                return (string)m_clsCertInfoObject.GetType().InvokeMember("ValidTime", BindingFlags.GetProperty, null, m_clsCertInfoObject, new object[] { });
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效期错误" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书主题
        /// </summary>
        public override string GetCertDN(string b64Cert)
        {
            try
            {
                if (m_clsCertInfoObject == null)
                {
                    InitCertificateObject();
                }
                return (string)m_clsCertInfoObject.GetType().InvokeMember("SubjectDN", BindingFlags.GetProperty, null, m_clsCertInfoObject, new object[] { });
            }
            catch (Exception ex)
            {
                ShowLog("获取证书有效期错误" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (m_clsCertInfoObject == null)
                {
                    InitCertificateObject();
                }
                // GetCertEncrypt reads this same Cert property from the encryption certificate
                // instead.
                return (string)m_clsCertInfoObject.GetType().InvokeMember("Cert", BindingFlags.GetProperty, null, m_clsCertInfoObject, new object[] { });
            }
            catch (Exception ex)
            {
                ShowLog("获取证书错误：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 电子签名
        /// </summary>
        /// <param name="SourceData"></param>
        public override string SignData(string SourceData, short i)
        {
            try
            {
                if (m_clsCertInfoObject == null)
                {
                    InitCertificateObject();
                }
                // P7AttachSignText on the signing certificate receives SourceData unchanged, and
                // its string result is returned. On failure the log records the source text and ""
                // is returned.
                return (string)m_clsCertInfoObject.GetType().InvokeMember("P7AttachSignText", BindingFlags.InvokeMethod, null, m_clsCertInfoObject, new object[] { SourceData });
            }
            catch (Exception ex)
            {
                ShowLog("签名错误：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace + "签名原文：" + SourceData);
                return "";
            }
        }


        /// <summary>
        /// 验签功能，用于终端验证服务端是否可信
        /// </summary>
        /// <param name="sCert">服务端单位证书</param>
        public override string DataVerify(string SourceData, string sCert, string sSignResult, short lVer, string SaveKeyValue, short DecodeWay, short FontNameLength)
        {
            try
            {
                // The component is created here if needed, so verification works without CAInit or
                // a selected certificate. Only the certificate loaded from sCert is used.
                if (m_clsCertObj == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("{2906B376-28CB-46F6-B088-9B3A3BC4FF61}"));
                    m_clsCertObj = Activator.CreateInstance(t);
                }
                // The loaded certificate lives only in this local; m_clsCertInfoObject and
                // m_clsCertEncObject are left untouched.
                object m_rootCert = m_clsCertObj.GetType().InvokeMember("LoadCert", BindingFlags.InvokeMethod, null, m_clsCertObj, new object[] { sCert });

                // Convert.ToString accepts whatever P7AttachVerifyText returns and turns null into
                // "". The method returns CodeDefine.SUCCESS_STR exactly when that text equals
                // CodeDefine.FAIL_STR. Otherwise, and after any exception, it returns
                // CodeDefine.FAIL_STR.
                if (Convert.ToString(m_rootCert.GetType().InvokeMember("P7AttachVerifyText", BindingFlags.InvokeMethod, null, m_rootCert, new object[] { sSignResult, SourceData })) == CodeDefine.FAIL_STR)
                {
                    return CodeDefine.SUCCESS_STR;
                }
                else
                {
                    return CodeDefine.FAIL_STR;
                }
            }
            catch (Exception ex)
            {
                ShowLog("验签错误：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace + "签名原文：" + SourceData + "CA证书：" + sCert + "签名结果" + sSignResult);
                return CodeDefine.FAIL_STR;
            }
        }

        public override string DataVerifyOnServer(string SourceData, string sCert, string sSignResult)
        {

            try
            {
                if (m_clsCertObj == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("{2906B376-28CB-46F6-B088-9B3A3BC4FF61}"));
                    m_clsCertObj = Activator.CreateInstance(t);
                }
                object m_rootCert = m_clsCertObj.GetType().InvokeMember("LoadCert", BindingFlags.InvokeMethod, null, m_clsCertObj, new object[] { sCert });

                // Same mapping as DataVerify, but the result is cast. A non-string return
                // therefore throws InvalidCastException, and the catch returns
                // CodeDefine.FAIL_STR.
                if ((string)m_rootCert.GetType().InvokeMember("P7AttachVerifyText", BindingFlags.InvokeMethod, null, m_rootCert, new object[] { sSignResult, SourceData }) == CodeDefine.FAIL_STR)
                {
                    return CodeDefine.SUCCESS_STR;
                }
                else
                {
                    return CodeDefine.FAIL_STR;
                }

            }
            catch (Exception ex)
            {
                ShowLog("验签错误：" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace + "签名原文：" + SourceData + "CA证书：" + sCert + "签名结果" + sSignResult);
                return CodeDefine.FAIL_STR;
            }
        }

        /// <summary>
        /// 获加密证书BASE64
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (m_clsCertEncObject == null)
                {
                    InitEncryptObject();
                }
                // Lazy like the signing getters: if InitEncryptObject fails, the null field makes
                // this call throw and "" is returned.
                return (string)m_clsCertEncObject.GetType().InvokeMember("Cert", BindingFlags.GetProperty, null, m_clsCertEncObject, new object[] { });
            }
            catch (Exception ex)
            {
                ShowLog("获取加密证书错误" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string certItem, string certfile)
        {
            // File.Exists is false for a null, empty or missing path, so all of these take the
            // branch that uses the selected encryption certificate.
            if (File.Exists(certfile))
            {
                try
                {
                    ShowLog("HZCA自加密使用证书文件");
                    // Strips the PEM markers and line breaks to leave one base64 line for
                    // LoadCert. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nAAAA\r\nBBBB\r\n-----END CERTIFICATE-----" becomes
                    // "AAAABBBB".
                    string cert = File.ReadAllText(certfile).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    // The separate "\r" and "\n" removals cover files whose lines do not end in
                    // "\r\n".
                    cert = cert.Replace("\r", "");
                    cert = cert.Replace("\n", "");
                    if (m_clsCertObj == null)
                    {
                        Type t = Type.GetTypeFromCLSID(new Guid("{2906B376-28CB-46F6-B088-9B3A3BC4FF61}"));
                        m_clsCertObj = Activator.CreateInstance(t);
                    }
                    // The file's certificate is loaded for this call only; m_clsCertEncObject is
                    // not replaced.
                    object pobjCert = m_clsCertObj.GetType().InvokeMember("LoadCert", BindingFlags.InvokeMethod, null, m_clsCertObj, new object[] { cert });
                    // SymmetricKeyEncrypt on the file certificate encrypts certItem, and its
                    // string result is returned directly.
                    return (string)pobjCert.GetType().InvokeMember("SymmetricKeyEncrypt", BindingFlags.InvokeMethod, null, pobjCert, new object[] { certItem });
                }
                catch (Exception ex)
                {
                    ShowLog("HZCA自加密错误" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("HZCA自加密区分不同证书");
                    if (m_clsCertEncObject == null)
                    {
                        InitEncryptObject();
                    }
                    // Same SymmetricKeyEncrypt call as the file branch, made on the encryption
                    // certificate picked by InitEncryptObject.
                    return (string)m_clsCertEncObject.GetType().InvokeMember("SymmetricKeyEncrypt", BindingFlags.InvokeMethod, null, m_clsCertEncObject, new object[] { certItem });
                }
                catch (Exception ex)
                {
                    ShowLog("HZCA自加密（默认）错误" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string certItem)
        {
            try
            {
                if (m_clsCertEncObject == null)
                {
                    InitEncryptObject();
                }

                // SymmetricKeyDecrypt must return base64 text, whose bytes are read as UTF-8. A
                // non-base64 result throws FormatException and a non-string one
                // InvalidCastException; both are logged and end in "".
                byte[] arrByte = Convert.FromBase64String((string)m_clsCertEncObject.GetType().InvokeMember("SymmetricKeyDecrypt", BindingFlags.InvokeMethod, null, m_clsCertEncObject, new object[] { certItem }));
                // An empty decrypted string gives a zero-length array and falls through to the ""
                // return.
                if (arrByte != null && arrByte.Length > 0)
                {
                    return Encoding.UTF8.GetString(arrByte);
                }
            }   
            catch (Exception ex)
            {
                ShowLog("HZCA解密错误" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
            }
            // Shared exit for an empty payload and for every caught failure.
            return "";
        }


        /// <summary>
        /// 获取JS执行字符串，可以获取多个js
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // Builds an <object> for the COM component with id m_strSealCode, then script blocks
            // whose for/event attributes attach to that same id. The id must therefore stay
            // identical in every block.
            StringBuilder sb = new StringBuilder();
            // The leading blank line separates this block from whatever the caller appended before
            // it.
            sb.AppendLine();
            sb.AppendLine("<object id=\"" + m_strSealCode + "\" classid=\"clsid:2906B376-28CB-46F6-B088-9B3A3BC4FF61\"></object>");
            sb.AppendLine("<script language=javascript for=" + m_strSealCode + " event=\"FireErrorInfo(ErrCode, ErrMsg)\">");
            // Error code 5 is dropped here; every other code is forwarded to the page's OnError.
            sb.AppendLine("if(ErrCode != 5)");
            sb.AppendLine("{");
            sb.AppendLine("OnError(ErrCode, ErrMsg);");
            sb.AppendLine("}");
            sb.AppendLine("</script>");

            sb.AppendLine("<script language=javascript for=" + m_strSealCode + " event=\"OnClose(lEvent)\">");
            sb.AppendLine("</script>");

            sb.AppendLine("<script language=javascript for=" + m_strSealCode + " event=\"OnNotify(lEvent,lMessage)\">");
            // This and the handlers below forward to page-level functions: DoOnNotify,
            // OnMouseDown, OnMouseMove, OnMouseUp, OnInitOCX and OnSTAEvent. Each must exist on
            // the page, or the event raises a JavaScript ReferenceError.
            sb.AppendLine("DoOnNotify(lEvent,lMessage);");
            sb.AppendLine("</script>");

            #region 鼠标时间

            sb.AppendLine("<script language=javascript for=" + m_strSealCode + " event=\"OnMouseDown(Button, Shift, X, Y)\">");
            sb.AppendLine("OnMouseDown(Button, Shift, X, Y);");
            sb.AppendLine("</script>");

            sb.AppendLine("<script language=javascript for=" + m_strSealCode + " event=\"OnMouseMove(Button, Shift, X, Y)\">");
            sb.AppendLine("OnMouseMove(Button, Shift, X, Y);");
            sb.AppendLine("</script>");

            sb.AppendLine("<script language=javascript for=" + m_strSealCode + " event=\"OnMouseUp(Button, Shift, X, Y)\">");
            sb.AppendLine("OnMouseUp(Button, Shift, X, Y);");
            sb.AppendLine("</script>");

            #endregion

            sb.AppendLine("<script language=javascript for=" + m_strSealCode + " event=\"CtrlInitOK()\">");
            // The control's readiness is reported to the page as OnInitOCX(1,'').
            sb.AppendLine("OnInitOCX(1,'');");
            sb.AppendLine("</script>");

            sb.AppendLine("<script language=javascript for=" + m_strSealCode + " event=\"AfterCtrlReceiveData(lngChannelID, strEvent, strEventContent)\">");
            sb.AppendLine("OnSTAEvent(lngChannelID, strEvent, strEventContent);");
            sb.AppendLine("</script>");

            return sb;
        }

        /// <summary>
        /// 获取前台JS
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            // Emits two hidden <object> elements that do not depend on m_strSealCode or on any
            // selected certificate.
            StringBuilder sbResult = new StringBuilder();
            sbResult.AppendLine("<object id=\"WindowsTouchScreenKeyboard\" classid=\"clsid:4F161B61-49F9-47F0-ABF0-9B184112B055\" class=\"hidden\"></object>");
            sbResult.AppendLine("<object id=\"WindowsTouchScreenKeyboardFinalize\" classid=\"clsid:6A310E39-9C4D-43D8-8E66-8BEE45063C3B\" class=\"hidden\"></object>");
            return sbResult;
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
            return CodeDefine.SUCCESS_STR;
        }

        /// <summary>
        /// 获取电子钥匙唯一编号
        /// </summary>
        public override string GetDeviceNumWithLic(string licFilePath)
        {
            // Hosts the ActiveX wrapper on a Form that is never shown. The control is added
            // between BeginInit and EndInit, and ReadSerial is called only after EndInit.
            AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
            System.Windows.Forms.Form aForm = null;
            try
            {
                axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).BeginInit();
                aForm = new System.Windows.Forms.Form();
                aForm.Controls.Add(axOcxToChen);
                ((System.ComponentModel.ISupportInitialize)(axOcxToChen)).EndInit();
                String upkey = axOcxToChen.ReadSerial(4);
                axOcxToChen.Dispose();
                // A null serial is returned as "", so callers never receive null.
                if (upkey == null)
                {
                    upkey = "";
                }
                return upkey;
            }
            catch (Exception exp)
            {
                ShowLog("读取UKEY序列号时发生异常，" + exp.Message + Environment.NewLine + "异常堆栈：" + exp.StackTrace);
                // Unlike the other methods, this one logs and then rethrows, so callers must
                // handle the exception.
                throw exp;
            }
            finally
            {
                // Runs on both success and failure, closing the form and disposing the control.
                if (aForm != null)
                    aForm.Close();
                if (axOcxToChen != null)
                    axOcxToChen.Dispose();
            }
        }

        /// <summary>
        /// 检验签名证书pin码
        /// </summary>
        public override int CheckUserPin(string pwd)
        {
            try
            {
                // Creates the component on demand, so the PIN check works without CAInit.
                if (m_clsCertObj == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("{2906B376-28CB-46F6-B088-9B3A3BC4FF61}"));
                    m_clsCertObj = Activator.CreateInstance(t);
                }

                // The checkPin result is compared as text. A match with CodeDefine.FAIL_STR yields
                // 1 and any other value yields 0; a null result fails at ToString and, like any
                // exception, also yields 0.
                if (m_clsCertObj.GetType().InvokeMember("checkPin", BindingFlags.InvokeMethod, null, m_clsCertObj, new object[] { pwd }).ToString() == CodeDefine.FAIL_STR)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("检验签名证书pin码错误" + ex.Message + Environment.NewLine + "异常堆栈：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取版本类型
        /// </summary>
        public override int GetCerType()
        {
            // This and NeedRootCheck return fixed answers that do not depend on the component or
            // on any selected certificate.
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new three-entry dictionary on every call, so a caller may modify its copy
            // without affecting later calls.
            return new Dictionary<string, string>() { { "SS_SIGN", "F_SS_SIGN" }, { "F_SS_DIGIT", "PlutoCode" }, { "SS_SIGN_PARAM", "F_SS_SIGN_PARAM" } };
        }
    }
}
