/*
 * Wraps one security ActiveX control behind the NorvoBex.CommonCA contract. CAInit builds a Form1
 * and keeps its control in SecControl, and most overrides then call SOF_* methods on that shared
 * field. Several of them call SOF_Login first and return an empty string or 0 when it refuses,
 * while the certificate-info getters export the user certificate without logging in. Each control
 * call sits in a try/catch that writes the message and stack trace through ShowLog and returns a
 * failure value instead of throwing. A null SecControl, before CAInit or after CAClose, therefore
 * shows up as a logged failure. The Ep* methods return HTML and script for a browser page that
 * embeds the same control.
 */
using System;
using System.Text;
using CaContracts;
using System.IO;
using AxRacloudSecCtrlLib;
using System.Windows.Forms;
using static NorvoBex.CABase;
using NorvoBex.TALVIRO;

namespace CertificateBridge49
{
    class CertificateProvider13 : NorvoBex.CommonCA
    {
        #region 成员变量
        /// <summary>
        /// Holds the three entries set by the constructor, and GetProgID hands out this same array
        /// instance.
        /// </summary>
        string[] progIds;
        /// <summary>
        /// Keeps the Form1 that owns SecControl referenced; CAInit, CAClose and CheckUserPin always
        /// set or clear it together with SecControl.
        /// </summary>
        Form1 hostForm;
        /// <summary>
        /// This control is used by every SOF_* wrapper except GetDeviceNum; it is null until CAInit
        /// or CheckUserPin assigns it and null again after CAClose.
        /// </summary>
        public AxRacloudSecCtrlLib.AxRacloudSecCtrl SecControl;
        #endregion

        public CertificateProvider13()
        {
            progIds = new string[] { "", "", "" };
        }

        #region 成员方法

        public override int CAType() 
        {
            // Constant type code that identifies this provider to callers of CAType.
            return 298;
        }

        public override string[] GetProgID() 
        {
            return progIds;
        }

        /// <summary>
        /// Returns 1 once a new Form1 exists and its control is stored, or 0 after logging if
        /// construction throws; no login happens here.
        /// </summary>
        public override int CAInit(int d) 
        {
            try 
            {
                hostForm = new Form1();                
                SecControl = hostForm.axRacloudSecCtrl1;
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CA初始化异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose() 
        {
            // After this, wrappers that use SecControl fail through their catch blocks until
            // CAInit or CheckUserPin builds a new control.
            SecControl = null;
            hostForm = null;
        }

        public override int CertInit(int d, string caIP, string caPort) 
        {
            try
            {
                // Reports SOF_Login's outcome as 1 or 0; an exception also yields 0, including the
                // NullReferenceException raised when CAInit has not run.
                if (SecControl.SOF_Login("", ""))
                {
                    return 1;
                }
                else
                {
                    ShowLog("证书初始化操作,登录失败！");
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog("证书初始化操作,异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN() 
        {
            try
            {
                // Logs in, exports the user certificate and queries it with info code 2;
                // Convert.ToString turns a null result into an empty string instead of throwing.
                if (SecControl.SOF_Login("", ""))
                {
                    string strPEMCert = SecControl.SOF_ExportUserCert("");
                    return Convert.ToString(SecControl.SOF_GetCertInfo(strPEMCert, 2));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("获取签名证书序列号操作,异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // This follows the same export-then-query path as GetCertSN, with code 23, but it
                // makes no SOF_Login call first; a null result makes ToString throw, and the catch
                // returns an empty string.
                string strPEMCert = SecControl.SOF_ExportUserCert("");
                return SecControl.SOF_GetCertInfo(strPEMCert, 23).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取签名证书单位信息,异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Uses the same path with info code 162 and, again, no login.
                string strPEMCert = SecControl.SOF_ExportUserCert("");
                return SecControl.SOF_GetCertInfo(strPEMCert, 162).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取签名证书有效期,异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string strUniqueID)
        {
            try
            {
                // Uses the same path with info code 8 and, again, no login.
                string strPEMCert = SecControl.SOF_ExportUserCert("");
                return SecControl.SOF_GetCertInfo(strPEMCert, 8).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取EmailDN,异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (!SecControl.SOF_Login("", ""))
                {
                    ShowLog("获取签名证书信息操作,登录失败！");
                    return "";
                }
                // Returns the exported user certificate text itself, which is the same export that
                // the info getters parse.
                return SecControl.SOF_ExportUserCert("");
            }
            catch (Exception ex)
            {
                ShowLog("获取签名证书信息操作,异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string s, short nFlag)
        {
            try
            {
                if (!SecControl.SOF_Login("", ""))
                {
                    ShowLog("获取签名证书信息操作,登录失败！");
                    return "";
                }
                // The nFlag argument does not reach the control; the result is whatever
                // SOF_SignData returns for s.
                return SecControl.SOF_SignData("", s);
            }
            catch (Exception ex)
            {
                // Adds s to the log line so the input that made signing fail can be seen.
                ShowLog("对文件签名操作000,异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace+"   __"+s);
                return "";
            }
        }

        public override string DataVerify(string s, string strCert, string strQM, short nFlag, string strBackInValue, short sAlgorithmFlag, short nNeedCert)
        {
            try
            {
                // A valid signature maps to "0". An invalid signature or any exception maps to
                // "-1". No login is made before verifying.
                if (SecControl.SOF_VerifySignedData(strCert, s, strQM))
                    return "0";
                else
                    return "-1";
            }
            catch (Exception ex)
            {
                ShowLog("验证签名操作,异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace +"   _____"+ s+"   ____" + strCert + "   _____" + strQM);
                return "-1";
            }
        }

        /// <summary>
        /// Always returns "-1"; the control and form are left as they are for later key calls.
        /// </summary>
        public override string DataVerifyOnServer(string s, string strCert, string strQM)
        {
            try
            {
                return "-1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "在服务端验签异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "0";
            }
        }

        /// <summary>
        /// Works like GetCertConext but exports the exchange certificate through
        /// SOF_ExportExChangeUserCert; GetEncryptSK's store branch uses this value.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (!SecControl.SOF_Login("", ""))
                {
                    ShowLog("获取签名证书信息操作,登录失败！");
                    return "";
                }
                return SecControl.SOF_ExportExChangeUserCert("");
            }
            catch (Exception ex)
            {
                ShowLog("获取加密证书信息操作,异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Picks the certificate source by whether strFilePath names an existing file, then passes
        /// that text and strCert to SOF_PubKeyEncryptLongData. A thrown control call leaves an
        /// empty result.
        /// </summary>
        public override string GetEncryptSK(string strCert, string strFilePath)
        {
            string sEv;
            if (File.Exists(strFilePath))
            {
                ShowLog("采用文件形式的证书加密对称密钥");

                // Removes the PEM header and footer and then strips spaces. For example, a file
                // with header, body "AB CD" and footer yields "ABCD" with the file's line breaks
                // still around it.
                sEv = File.ReadAllText(strFilePath).Replace("-----BEGIN CERTIFICATE-----", "")
                    .Replace("-----END CERTIFICATE-----", "");
                sEv = sEv.Replace(" ", "");
                try
                {
                    sEv = SecControl.SOF_PubKeyEncryptLongData(sEv, strCert).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("加密密钥操作,000异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                    sEv = "";
                }

            }
            else
            {
                ShowLog("采用证书库形式进行证书加密对称密钥");

                try
                {
                    // GetCertEncrypt catches its own failures and returns an empty string, and
                    // that value is still passed on to the encryption call.
                    string sEvCert = GetCertEncrypt();
                    sEv = SecControl.SOF_PubKeyEncryptLongData(sEvCert, strCert).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("加密密钥操作,111异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                    sEv = "";
                }
            }
            return sEv;
        }

        public override string GetDecryptSK(string s)
        {
            try
            {
                // A refused login and an exception both return an empty string, so callers cannot
                // tell them apart from the value alone.
                if (!SecControl.SOF_Login("", ""))
                {
                    ShowLog("获取签名证书信息操作,登录失败！");
                    return "";
                }
                return SecControl.SOF_PriKeyDecryptLongData("", s).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("对对称密钥解密操作,异常：" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
        }

        #region ip新加方法

        /// <summary>
        /// Builds a positioned wrapper div around an object element whose id, axRacloudSecCtrl1, is
        /// the name the script below binds to. The element is 100x50, the same as the control's
        /// size in Form1.
        /// </summary>
        public override StringBuilder EpClientJS() 
        {
            StringBuilder strHTMLInfo = new StringBuilder();
            strHTMLInfo.AppendLine("<div id='ep_control_outerparent' style='z-index:99; position: absolute;left: 300px;top: 200px;width: 101px; height: 51px;'><div id='ep_control_parent' >");
            strHTMLInfo.AppendLine("<object classid='clsid:840A6B8B-0519-4EDF-B7F6-99D09C63E74D' codebase='RacloudSecCtrl.cab#version=3,1,0,0' width=100 height=50 id='axRacloudSecCtrl1'>");
            strHTMLInfo.AppendLine("<param name='_Version' value='65536'>");
            strHTMLInfo.AppendLine("<param name='_ExtentX' value='2181'>");
            strHTMLInfo.AppendLine("<param name='_ExtentY' value='1058'>");
            strHTMLInfo.AppendLine("<param name='_StockProps' value='0'>");
            strHTMLInfo.AppendLine("</object>");
            strHTMLInfo.AppendLine("<script Language='JScript'> ");
            // JScript's object::event syntax attaches this function to the control's
            // OnActionEventCallBackFromIE event.
            strHTMLInfo.AppendLine("function axRacloudSecCtrl1::OnActionEventCallBackFromIE(eParamJson)	");
            strHTMLInfo.AppendLine("{");
            strHTMLInfo.AppendLine("if (eParamJson) ");
            strHTMLInfo.AppendLine("{");
            // The event argument is JSON text that is parsed with eval; a falsy argument skips the
            // whole handler.
            strHTMLInfo.AppendLine("var eParam = eval('('+eParamJson+')');");
            // A result of '1' shrinks the control to 1x1, and any other result restores the 100x50
            // size.
            strHTMLInfo.AppendLine("if(eParam.szResult == '1')");
            strHTMLInfo.AppendLine("{ axRacloudSecCtrl1.width=1; axRacloudSecCtrl1.height=1; }");
            strHTMLInfo.AppendLine("else");
            strHTMLInfo.AppendLine("{ axRacloudSecCtrl1.width=100; axRacloudSecCtrl1.height=50; }");
            strHTMLInfo.AppendLine("if (window.ePCACallBack != null)");
            strHTMLInfo.AppendLine("{");
            // Joins the fields for the page callback. With result '1', signed data 'abc', message
            // 'ok' and message ID '7', QianZhangCall yields "1|abc|ok@:@7", while any other method
            // yields "1|abc|ok@:@". Nothing is called when window.ePCACallBack is null.
            strHTMLInfo.AppendLine("if(eParam.szMethodName=='QianZhangCall')");
            strHTMLInfo.AppendLine("window.ePCACallBack(eParam.szResult + '|' + eParam.szSignedData + '|' + eParam.szMessage+'@:@'+eParam.szMessageID);");
            strHTMLInfo.AppendLine("else");
            strHTMLInfo.AppendLine("window.ePCACallBack(eParam.szResult + '|' + eParam.szSignedData + '|' + eParam.szMessage+'@:@');");
            strHTMLInfo.AppendLine("}");
            strHTMLInfo.AppendLine("}");
            strHTMLInfo.AppendLine("}");
            strHTMLInfo.AppendLine("</script>");
            strHTMLInfo.AppendLine("</div></div>");
            return strHTMLInfo;
        }

        /// <summary>
        /// Returns one table cell with an empty line inside; in this class the object element comes
        /// only from EpClientJS.
        /// </summary>
        public override StringBuilder EpClientObj() 
        {
            StringBuilder strHTMLInfo = new StringBuilder();
            //显示控件
            strHTMLInfo.AppendLine("<td style=\"width: 100%;height: 100%;\" >");
            strHTMLInfo.AppendLine("");
            strHTMLInfo.AppendLine("</td>");
            return strHTMLInfo;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            // Reports the EpCertType member's integer value as text.
            return ((int)EpCertType.JSZnc2jZnVVbUsU93eX).ToString();
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns 1 when SOF_Login accepts UserPin, 0 when it refuses (after SOF_Reset), and 2
        /// when any call throws.
        /// </summary>
        public override int CheckUserPin(string UserPin)
        {
            try
            {
                // Rebuilds the control when CAInit has not run or CAClose has cleared it.
                if (SecControl ==null)
                {
                    hostForm = new Form1();
                    SecControl = hostForm.axRacloudSecCtrl1;
                }

                if (SecControl.SOF_Login("", UserPin))
                {
                    return 1;
                }
                else
                {
                    //清理控件
                    SecControl.SOF_Reset();
                    return 0;
                }
            }
            catch (Exception ex)
            {
                ShowLog("检测密码异常:" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Reads from a control on a fresh Form1 instead of SecControl, so it works without CAInit
        /// and leaves the shared control alone. Device info is read only after a successful login;
        /// otherwise the result is empty.
        /// </summary>
        public override string GetDeviceNum()
        {

            AxRacloudSecCtrlLib.AxRacloudSecCtrl axRacloudSecCtrl1 = null;
            try
            {
                axRacloudSecCtrl1 = new Form1().axRacloudSecCtrl1;
                string sDeviceNum = "";
                if (axRacloudSecCtrl1.SOF_Login("", ""))
                {
                    sDeviceNum = axRacloudSecCtrl1.SOF_GetDeviceInfo();
                }
                return sDeviceNum;
            }
            catch (Exception ex)
            {
                ShowLog("获取设备号异常:" + ex.Message + Environment.NewLine + "堆栈：" + ex.StackTrace);
                return "";
            }
            finally
            {
                axRacloudSecCtrl1 = null;
            }
        }

        /// <summary>
        /// These fixed answers turn off the root check and the serial-number check and report
        /// certificate type 1.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        #endregion

        #endregion
    }
}
