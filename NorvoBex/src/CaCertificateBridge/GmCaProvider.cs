/*
 * Adapts a certificate ActiveX control to the CommonCA provider contract, so the caller can read
 * certificate details, sign, verify, envelope data or check a PIN. CAInit must run first to obtain
 * the control from CertControlFactory. Most methods then call SelectSignCertificate or
 * SelectEncryptCertificate, which change the control's current certificate, so each later
 * GetCertInfo call reads from whichever certificate was chosen last. Most methods catch failures,
 * log them through ShowLog, and return an empty string, "false" or a numeric code instead of
 * throwing. The remaining members return fixed values or HTML and script text for a browser page
 * that embeds the same control.
 */
using System;
using System.Collections.Generic;
using System.Text;

using NorvoBex;
using System.IO;

namespace CaCertificateBridge
{
    class GmCaProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Null until CAInit, CheckUserPin or GetDeviceNum creates it, and cleared again by
        /// CAClose; the methods that use it do not create it themselves.
        /// </summary>
        public AxHncaCtrlLibNYG.AxHncaCtrl CaControl;
        /// <summary>
        /// GetProgID hands out this array instance itself, so a caller that changes an element
        /// changes it for every later call.
        /// </summary>
        string[] progIds;

        public GmCaProvider()
        {
            progIds = new string[] { "PROG_ID" };
        }

        public override int CAType()
        {
            return 440;
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// The type argument is ignored. Returns 1 once the factory supplies a control, and 0 if
        /// constructing the factory throws.
        /// </summary>
        public override int CAInit(int type)
        {
            try
            {
                CertControlFactory factory = new CertControlFactory();
                this.CaControl = factory.CaControl;
                return 1;
            }
            catch (Exception ex)
            {

                ShowLog("CA初始化失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // After this, any method that uses the control and does not recreate it hits a null
            // reference, and its catch block returns that method's failure value.
            CaControl = null;
        }

        public string SelectSignCertificate()
        {
            // The SetCertEx result is returned as text, but every caller in this class discards
            // it, so a failed selection shows up only in the calls that follow.
            CaControl.SetCertChooseType(1);
            return CaControl.SetCertEx("SM2", "", "", "", "", "", "").ToString();
        }

        public string SelectEncryptCertificate()
        {
            CaControl.SetCertChooseType(1);
            return CaControl.SetCertEx("SM2-ENC", "", "", "", "", "", "").ToString();
        }

        /// <summary>
        /// All three arguments are ignored. The signing certificate is selected, and the text from
        /// GetCertInfo(0, "") must contain a fixed authority name for the method to return 1; any
        /// other text returns 0.
        /// </summary>
        public override int CertInit(int type, string certfilepath, string pfxpass)
        {
            try
            {
                this.SelectSignCertificate();
                if (!CaControl.GetCertInfo(0, "").Contains("湖北省数字证书认证中心"))
                {
                    ComFunction.ShowLog("证书非数字安徽颁发的CA，请检查！");
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CA初始化失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                this.SelectSignCertificate();
                return CaControl.GetCertInfo(2, "");
            }
            catch (Exception ex)
            {

                ShowLog("获取证书序列号失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Extracts the value after the first "O=" in GetCertInfo(0, "") and cuts it at ",DC". For
        /// example, "CN=A,O=B Unit,DC=C" gives "B Unit,DC=C" and then "B Unit". Without "O=" the
        /// result is "", and fields after O= other than DC stay in the result.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                this.SelectSignCertificate();
                string dname = CaControl.GetCertInfo(0, "");
                string o;
                int oindex = dname.IndexOf("O=");
                o = oindex == -1 ? "" : dname.Substring(oindex + 2);
                int odcindex = o.IndexOf(",DC");
                if (odcindex != -1)
                {
                    o = o.Substring(0, odcindex);
                }
                return o;
            }
            catch (Exception ex)
            {
                ShowLog("获取证书使用者姓名失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                this.SelectSignCertificate();
                return CaControl.GetCertInfo(6, "");
            }
            catch (Exception ex)
            {

                ShowLog("获取证书失效日期失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The certBase64 argument is unused, and no certificate is selected here, so the DN comes
        /// from whichever certificate the control selected last.
        /// </summary>
        public override string GetCertDN(string certBase64)
        {
            try
            {
                return CaControl.GetCertInfo(1, "");
            }
            catch (Exception ex)
            {

                ShowLog("获取DN失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                this.SelectSignCertificate();
                return CaControl.GetCertInfo(8, "");
            }
            catch (Exception ex)
            {

                ShowLog("获取签名证书失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// certID is unused. The signing certificate is reselected before each signature, and on
        /// failure the log includes the plaintext.
        /// </summary>
        public override string SignData(string toBeSigned, short certID)
        {
            try
            {
                this.SelectSignCertificate();
                return CaControl.SM2AttachSign("", toBeSigned).ToString(); ;
            }
            catch (Exception ex)
            {

                ShowLog("签名失败," + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine + "源文：" + toBeSigned);
                return "";
            }
        }

        /// <summary>
        /// Succeeds only when SM2VerifyAttachSign returns 0 and the source embedded in the
        /// signature equals plain exactly. The &amp;&amp; short-circuits, so GetAttachedSignSource
        /// is read only after a successful verification; plain2 and the other parameters only
        /// appear in the failure log.
        /// </summary>
        public override string DataVerify(string plain, string plain2, string signedValue, short mType, string cerbase64, short ismobil, short iscert)
        {
            try
            {
                if (CaControl.SM2VerifyAttachSign(signedValue) == 0 && CaControl.GetAttachedSignSource() == plain)
                {
                    return "true";
                }
                return "false";
            }
            catch (Exception ex)
            {

                ShowLog("验签失败," + ex.Message + Environment.NewLine + ex.StackTrace + Environment.NewLine + "原文一:" + plain + Environment.NewLine + "原文二：" + plain2 + Environment.NewLine + "签名值：" + signedValue);
                return "false";
            }
        }

        public override string DataVerifyOnServer(string encdata, string certvaluebase64, string plainvalue)
        {
            try
            {
                WriteLog(CABase.LogLevel.Info, "KT此功能不使用");
                return "true";
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, "加密服务器验签失败" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "true";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                this.SelectEncryptCertificate();
                return CaControl.GetCertInfo(8, "");
            }
            catch (Exception ex)
            {
                ShowLog("获取加密证书失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the recipient certificate by whether certPath exists. An existing file is
        /// enveloped with SoftEncryptEnvelop; otherwise the control's own encryption certificate,
        /// taken as GetCertInfo(8, ""), is used with GMSM2EncryptEnvelop. Either branch returns ""
        /// on a control failure.
        /// </summary>
        public override string GetEncryptSK(string data, string certPath)
        {
            string result;
            if (File.Exists(certPath))
            {
                ShowLog("获取加密证书信任列表...");
                // Both the "ENCRYPT CERTIFICATE" and the plain "CERTIFICATE" PEM markers are
                // stripped, so either label works; line breaks inside the body are left in place.
                // The file read sits outside the try, so I/O errors reach the caller.
                string cer = File.ReadAllText(certPath).Replace("-----BEGIN ENCRYPT CERTIFICATE-----", "").Replace("-----END ENCRYPT CERTIFICATE-----", "");
                cer = cer.Replace("-----BEGIN CERTIFICATE-----", "");
                cer = cer.Replace("-----END CERTIFICATE-----", "");
                try
                {
                    result = CaControl.SoftEncryptEnvelop(data, cer);
                }
                catch (Exception ex)
                {

                    ShowLog("加密加密服务器据失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog("获取加密服务器源数据...");
                try
                {
                    this.SelectEncryptCertificate();
                    string base64 = CaControl.GetCertInfo(8, "");
                    string encstr = CaControl.GMSM2EncryptEnvelop(data, base64);
                    ShowLog("加密后: " + encstr);
                    result = encstr;
                }
                catch (Exception ex)
                {
                    ShowLog("加密加密服务器据失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Unlike GetEncryptSK, no certificate is selected before the call, so decryption runs
        /// against the control's current state.
        /// </summary>
        public override string GetDecryptSK(string SK)
        {
            try
            {
                return CaControl.GMSM2DecryptEnvelop(SK);
            }
            catch (Exception ex)
            {

                ShowLog("解密服务器返回数据失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Emits the object tag plus an initAll script that returns false if the control is not
        /// loaded, or if SetCertEx returns less than 1 for the SM2 signing certificate and then for
        /// SM2-ENC. These are the same two selections this class makes on the server side.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<OBJECT id=\"Document_alvorio_ca\" name=\"Document_alvorio_ca\"codeBase=\"SecurityClientSetupSM2.exe#version=8,0,1662,273\"width=\"0\"height=\"0\" border=\"0\"  classid=\"CLSID:AD66D411-7292-4724-9A88-2D5AF773D92C\">");
            sb.AppendLine("</OBJECT> ");
            sb.AppendLine(" <script>");
            sb.AppendLine("function initAll(){ ");
            sb.AppendLine("if (!document.Document_alvorio_ca.object ){");
            sb.AppendLine("alert(\"请先加载控件\");");
            sb.AppendLine("  return false;");
            sb.AppendLine("} ");
            sb.AppendLine("if (document.Document_alvorio_ca.SetCertEx('SM2', '', '', '', '', '', '') < 1) {");
            sb.AppendLine("alert('无法获取签名证书权益');");
            sb.AppendLine("return false;");
            sb.AppendLine(" }");
            sb.AppendLine(" if (document.Document_alvorio_ca.SetCertEx('SM2-ENC', '', '', '', '', '', '') < 1) {");
            sb.AppendLine("alert('无法获取加密证书权益');");
            sb.AppendLine("return false;");
            sb.AppendLine("}");
            sb.AppendLine(" return true;");
            sb.AppendLine("}");
            sb.AppendLine("</script>");
            return sb;
        }

        /// <summary>
        /// Produces the same object element as EpClientJS, without the initialization script.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object id=\"Document_alvorio_ca\" name=\"Document_alvorio_ca\" codeBase=\"SecurityClientSetupSM2.exe#version=8,0,1662,273\" width=\"0\" height=\"0\" border=\"0\" classid=\"CLSID:AD66D411-7292-4724-9A88-2D5AF773D92C\"> ");
            sb.AppendLine("</object>");
            return sb;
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
            return "24010000010000480000009b782156a2a0cec34094f5120dc52880ce67784ff5ffb12a7d4d38b9c7b3f7506698804fa08d23ed1260fbcb16cdb0f6e99e66e40610dba9c41fa88b8bd871018d3bc55ac8ab6066bdf98af88bdf5d626eb481e36f11b61f280da3affc46028d438f29d6d69ed4939c04e5377a1018eed7040";
        }

        /// <summary>
        /// Returns three values: 1 when CheckUkey accepts the PIN (returns 0), 0 when it rejects
        /// it, and 2 when anything throws. The encryption certificate is selected first, and its
        /// GetCertInfo(0, "") text is passed along with the PIN.
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            try
            {
                if (CaControl == null)
                {
                    CertControlFactory factory = new CertControlFactory();
                    CaControl = factory.CaControl;
                }
                CaControl.SetCertChooseType(1);
                CaControl.SetCertEx("SM2-ENC", "", "", "", "", "", "");
                string certDN = CaControl.GetCertInfo(0, "");

                if (CaControl.CheckUkey(pin, certDN) == 0)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {

                ShowLog("验证口令失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return 2;
            }

        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Creates the control if needed and selects the signing certificate, then returns
        /// GetCertInfo(9, ""), or "" when an exception is caught.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                if (CaControl == null)
                {
                    CertControlFactory factory = new CertControlFactory();
                    CaControl = factory.CaControl;
                }
                CaControl.SetCertChooseType(1);
                CaControl.SetCertEx("SM2", "", "", "", "", "", "");

                string certBase64 = CaControl.GetCertInfo(9, "").ToString();
                if (certBase64 == null)
                {
                    return "";
                }
                return certBase64;


            }
            catch (Exception ex)
            {

                ShowLog("获取证书设备标识号失败," + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }

        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Maps the signing field names plainValue, signedValue and Json to their descriptions, for
        /// display rather than processing.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                {"plainValue","上传的签名原文"},
                {"signedValue","上传的B64签名值"},
                {"Json","返回的Json数据，有5个属性，Rs（标题为1的RS值）【R，S是B64编码的DER编码的值】,Code(200标示成功),Msg(状态码的消息信息),MsgOut(签名生成的消息摘要),sign(结构体签名值)"}
            };
        }

        /// <summary>
        /// Makes the same authority-name check as CertInit but returns "true" or "false" as text,
        /// and on an exception it returns "false" without logging.
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                this.SelectSignCertificate();
                if (!CaControl.GetCertInfo(0, "").Contains("湖北省数字证书认证中心"))
                {
                    ComFunction.ShowLog("证书非数字安徽颁发的CA，请检查！");
                    return "false";
                }
                return "true";
            }
            catch (Exception)
            {
                return "false";
            }
        }
    }
}
