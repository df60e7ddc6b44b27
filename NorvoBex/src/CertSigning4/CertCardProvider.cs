/*
 * Wraps a COM signing component that is created from a fixed CLSID and called only through
 * late-bound reflection, and also produces the page markup the client side needs. CAInit must run
 * first: it creates the component into ObjCSignature and then CheckInit initialises it, sends it a
 * trust list and asks it for a CA certificate. The trust list is built the same way in CheckInit
 * and EpClientJS, from the semicolon-separated issuer list that GetIssuer returns. PIN checks and
 * device serial reads use separate component instances that are created per call and do not touch
 * ObjCSignature.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using CaContracts;
using CertSigning4;



namespace CertSigning4
{
    internal class CertCardProvider : NorvoBex.CommonCA
    {

        /// <summary>
        /// Empty array; GetProgID returns this same instance on every call.
        /// </summary>
        private string[] ProgID = new string[] { };
        /// <summary>
        /// Created in CAInit; it stays null until then, so a reflection call on it throws and the
        /// caller's catch handles it.
        /// </summary>
        private object ObjCSignature = null;

        /// <summary>
        /// Cleared by CheckInit and filled by RefreshSignature; it is "" whenever the component
        /// call fails.
        /// </summary>
        private string t_ServerSignCert = "";
        private string dataToBeSigned = "";

        public override int CAType()
        {
            return 104;
        }

        public override string[] GetProgID()
        {
            return ProgID;
        }

        public override int CAInit(int nPDFProperty)
        {
            try
            {
                // If the CLSID isn't registered, CreateInstance throws, and the catch below logs
                // the error and returns 0.
                Type type = Type.GetTypeFromCLSID(new Guid("5B226D5F-10C0-4110-A80F-25A73DF0639D"));
                ObjCSignature = Activator.CreateInstance(type);
                // Returns 1 only when CheckInit gets back a non-empty CA certificate; otherwise it
                // returns 0.
                if (CheckInit())
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                ShowLog("【HH_DraleRia.dll】初始化异常，" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetIssuer()
        {
            // Reads the CAList app setting; a missing or empty setting falls back to the default
            // list below.
            string sCAList = System.Configuration.ConfigurationManager.AppSettings["CAList"];
            if (string.IsNullOrEmpty(sCAList))
            {
                // Splitting this default on ';' gives four entries, so the trust-list XML gets
                // four sub_item elements.
                sCAList = "证书链CA;SERIALNUMBER;C;CN";
            }
            return sCAList;
        }

        private bool CheckInit()
        {
            try
            {
                // Calls InitOCA with an empty-string argument; its result is stringified but never
                // examined.
                object initResult = ObjCSignature.GetType().InvokeMember("InitOCA", BindingFlags.InvokeMethod, null, ObjCSignature, new object[] { "" }).ToString();
                // For example, "A;B" becomes
                // <list><sub_item><st_item>A</st_item><lb_item>BGYZJ</lb_item></sub_item><sub_item>…B…</sub_item></list>.
                string[] ss = GetIssuer().Split(';');
                XmlDocument XmlDoc = new XmlDocument();
                XmlElement root1 = XmlDoc.CreateElement("list");
                XmlDoc.AppendChild(root1);
                for (int i = 0; i < ss.Length; i++)
                {
                    XmlElement root = XmlDoc.CreateElement("sub_item");
                    root1.AppendChild(root);

                    XmlElement subitem = XmlDoc.CreateElement("st_item");
                    subitem.InnerText = ss[i];
                    root.AppendChild(subitem);
                    XmlElement subitem1 = XmlDoc.CreateElement("lb_item");
                    subitem1.InnerText = "BGYZJ";
                    root.AppendChild(subitem1);

                }
                // Encoding.GetBytes adds no byte-order mark, so the Base64 text covers just the
                // UTF-8 bytes of the XML string.
                Byte[] arrResult = System.Text.Encoding.GetEncoding("utf-8").GetBytes(XmlDoc.InnerXml.ToString());
                string sTrustCAMulti = System.Convert.ToBase64String(arrResult, 0, arrResult.Length);
                // Hands the Base64 trust list to the component together with a second argument of
                // 0; the result is not checked.
                object trustListResult = ObjCSignature.GetType().InvokeMember("SetTrustListInfo", BindingFlags.InvokeMethod, null, ObjCSignature, new object[] { sTrustCAMulti, 0 }).ToString();
                // Whether initialisation counts as a success depends only on this call returning a
                // non-empty string.
                string s_FailureOfAccessingTheDevice = ObjCSignature.GetType().InvokeMember("GetCacert", BindingFlags.InvokeMethod, null, ObjCSignature, new object[] { "sm2" }).ToString();
                // Resets the cached certificate and data, so a later RefreshSignature starts from
                // empty values.
                t_ServerSignCert = "";
                dataToBeSigned = "";
                if (!string.IsNullOrEmpty(s_FailureOfAccessingTheDevice))
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                ShowLog("【HH_DraleRia.dll】检查初始化状态异常，" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                // Any exception while checking returns false, so CAInit reports failure (0)
                // when InitOCA, SetTrustListInfo or GetCacert throws; a successful call
                // that returns an empty CA certificate also yields false.
                return false;
            }
        }


        public void RefreshSignature()
        {
            try
            {
                // A null argument array invokes GetCacert with no parameters; any failure leaves
                // the cached certificate empty.
                t_ServerSignCert = ObjCSignature.GetType().InvokeMember("GetCacert", BindingFlags.InvokeMethod, null, ObjCSignature, null).ToString();
            }
            catch (Exception)
            {
                t_ServerSignCert = "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder sbSZCAScript = new StringBuilder();
            // A missing PresetCert setting becomes "", so the hidden field value and the raw lines
            // below are simply empty.
            string sPresetCert = System.Configuration.ConfigurationManager.AppSettings["PresetCert"];
            if (string.IsNullOrEmpty(sPresetCert))
            {
                sPresetCert = "";
            }
            // Builds the same Base64 trust-list payload that CheckInit sends, so the page and the
            // component get identical lists.
            string[] ss = GetIssuer().Split(';');
            XmlDocument XmlDoc = new XmlDocument();
            XmlElement root1 = XmlDoc.CreateElement("list");
            XmlDoc.AppendChild(root1);
            for (int i = 0; i < ss.Length; i++)
            {
                XmlElement root = XmlDoc.CreateElement("sub_item");
                root1.AppendChild(root);

                XmlElement subitem = XmlDoc.CreateElement("st_item");
                subitem.InnerText = ss[i];
                root.AppendChild(subitem);
                XmlElement subitem1 = XmlDoc.CreateElement("lb_item");
                subitem1.InnerText = "BGYZJ";
                root.AppendChild(subitem1);

            }
            Byte[] arrResult = System.Text.Encoding.GetEncoding("utf-8").GetBytes(XmlDoc.InnerXml.ToString());
            string sTrustCAMulti = Convert.ToBase64String(arrResult, 0, arrResult.Length);
            sbSZCAScript.AppendLine("<!--电子签章服务-->");
            sbSZCAScript.AppendLine("<!--    此页所有变量，函数以及HTML元素ID都是由系统定义的，请勿修改-->");

            string sSignHashData = System.Configuration.ConfigurationManager.AppSettings["SignHashData"];
            if (string.IsNullOrEmpty(sSignHashData))
            {
                // SignHashData defaults to "0" when it is not configured.
                sSignHashData = "0";
            }
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(SignHashData)\" styleId=\"SignHashData\" value=\"" + sSignHashData + "\"/>");
            // Setting values are concatenated straight into the attribute text without any
            // escaping.
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(PresetCert)\" styleId=\"PresetCert\" value=\"" + sPresetCert + "\"/>\r\n    <html:hidden property=\"form(TrustCAMulti)\" styleId=\"TrustCAMulti\" value=\"" + sTrustCAMulti + "\"/>");
            sbSZCAScript.AppendLine("<!--    提交验签数据 ，如已设置默认提交数据域ID,可随意赋值-->");
            sbSZCAScript.AppendLine("<html:hidden property=\"form(HH_RsaCA_wrSign)\" styleId=\"HH_RsaCA_wrSign\" value=\"\"/>");
            sbSZCAScript.AppendLine("<html:hidden property=\"form(HH_RsaCA_unique)\" styleId=\"HH_RsaCA_unique\" value=\"\"/>");
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(SignType)\" styleId=\"SignType\" value=\"0\"/>");
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(SaveSeals)\" styleId=\"SaveSeals\" value=\"0\"/>");
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(SpecifyLocation)\" styleId=\"SpecifyLocation\" value=\"0\"/>");
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(HardSNVerify)\" styleId=\"HardSNVerify\" value=\"0\"/>");
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(SealsServerVerification)\" styleId=\"SealsServerVerification\" value=\"0\"/>");
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(UserCert)\" styleId=\"UserCert\" value=\"\"/>");
            // The PresetCert value is also written out verbatim as its own line, here and again
            // after RealTimeSignature.
            sbSZCAScript.AppendLine(sPresetCert);
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(EncryptCert)\" styleId=\"EncryptCert\" value=\"\"/>");
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(PDFInfo)\" styleId=\"PDFInfo\" value=\"\"/>");
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(RealTimeSignature)\" styleId=\"RealTimeSignature\" value=\"0\"/>");
            sbSZCAScript.AppendLine(sPresetCert);
            sbSZCAScript.AppendLine("    <html:hidden property=\"form(RealTimeStamping)\" styleId=\"RealTimeStamping\" value=\"0\"/>");
            sbSZCAScript.AppendLine("");
            sbSZCAScript.AppendLine("");
            sbSZCAScript.AppendLine("");
            sbSZCAScript.AppendLine("");
            return sbSZCAScript;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sbSZCAObj = new StringBuilder();
            // Fixed OBJECT markup followed by five blank lines; it does not depend on any state or
            // configuration.
            sbSZCAObj.AppendLine("<OBJECT ID=\"HH_SignServer\" classid=\"clsid:86F455D8-F4DA-4DB1-9259-2F4D8E9F7C52\" CODEBASE=\"EpSignature.dll#version=2.0.0.0\"> </OBJECT>");
            sbSZCAObj.AppendLine("");
            sbSZCAObj.AppendLine("");
            sbSZCAObj.AppendLine("");
            sbSZCAObj.AppendLine("");
            sbSZCAObj.AppendLine("");
            return sbSZCAObj;
        }

        public override int CheckUserPin(string UserPIN)
        {
            AxIWEBOALib.AxDocEdit oOffice = null;
            Form frmOpen = null;
            try
            {
                // A temporary control is created for each call and hosted on a throwaway Form
                // between BeginInit and EndInit, which lets the ActiveX control be used without a
                // visible window.
                oOffice = new AxIWEBOALib.AxDocEdit();
                frmOpen = new Form();
                ((System.ComponentModel.ISupportInitialize)(oOffice)).BeginInit();
                frmOpen.Controls.Add(oOffice);
                ((System.ComponentModel.ISupportInitialize)(oOffice)).EndInit();
                // Tries mode 36 first. A result of 1 is returned directly, 0 triggers a retry with
                // mode 28, and any other value is passed through unchanged. For example, 0
                // followed by 1 returns 1.
                int nRetValue = oOffice.CheckUserPin(36, UserPIN, "");
                if (nRetValue == 1)
                {
                    return 1;
                }
                else if (nRetValue == 0)
                {
                    return oOffice.CheckUserPin(28, UserPIN, "");
                }
                else
                {
                    return nRetValue;
                }
            }
            catch (Exception ex)
            {
                ShowLog("【HH_DraleRia.dll】校验UserPIN异常失败，" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);
                // Any exception, including a failure to create the control, is reported to the
                // caller as 2.
                return 2;
            }
            finally
            {
                // Runs on every path, so the form is closed and the control disposed even when the
                // code returns early or throws.
                if (frmOpen != null)
                {
                    frmOpen.Close();
                }
                if (oOffice != null)
                {
                    oOffice.Dispose();
                }
            }
        }

        public override string GetDeviceNum()
        {           
            try
            {
                // Calls a fresh CertXClass instance with argument 0; a null result makes ToString
                // throw, which is then handled by the catch.
                string oRet = new HSICCERTXLib.CertXClass().Alvorio_GetDevSN(0).ToString();
                if (!string.IsNullOrEmpty(oRet))
                {
                    return oRet;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("【HH_DraleRia.dll】获取设备ID异常失败，" + ex.Message + Environment.NewLine + "\r\n" + ex.StackTrace);

                // After logging, the exception is rethrown, so callers must handle failures
                // themselves, unlike in the other methods, which return codes.
                throw ex;
            }
            finally
            {
               
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Builds a new dictionary on each call, so a caller can change it without affecting later
        /// calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            //获取签名数据的参数配置
            Dictionary<string, string> DeviceInfoDic = new Dictionary<string, string>();
            DeviceInfoDic["SignName"] = "Signature";
            DeviceInfoDic["Result_AttachedData"] = "InnerSignature";
            DeviceInfoDic["Result_Content"] = "SourceData";
            return DeviceInfoDic;
        }
    }
}
