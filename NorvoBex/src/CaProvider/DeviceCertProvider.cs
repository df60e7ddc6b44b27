/*
 * Puts three COM agents, created from CLSID constants, and an ActiveX decryption control behind
 * the CommonCA overrides: a signing agent, a verify agent, an envelope agent, and a control taken
 * from a DecryptForm. Through them it reads certificate fields, makes and checks PKCS#7
 * signatures, and wraps and unwraps envelope keys. CAInit must run first, because the certificate,
 * signing, verify and envelope methods dereference the fields it fills; CAClose sets those fields
 * back to null. Agent calls are late-bound through reflection InvokeMember, and most failures are
 * logged and turned into "" or 0. The class also emits HTML object tags and a JavaScript
 * dispatcher for browser pages, and reads a machine serial through a separate ActiveX control.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Windows.Forms;
using System.Web;
using AxDECRYPTAXLib;
using NorvoBex;
using CaContracts;
using DecryptViewer;

namespace CaProvider
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class DeviceCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Signing agent used for Initialize, SelectCert, the certificate getters and
        /// P7SignMessage; set by CAInit and cleared by CAClose.
        /// </summary>
        private object agentObj; //客户端实例
        /// <summary>
        /// Verify agent used by DataVerify and DataVerifyOnServer; the second creates it on demand
        /// when it is null.
        /// </summary>
        private object agentObj_v;
        /// <summary>
        /// Envelope agent, used only by GetEncryptSK.
        /// </summary>
        private object agentObj_e;
        /// <summary>
        /// Decryption control taken from decryptForm in CAInit; GetEncryptSK's in-memory path and
        /// GetDecryptSK call it.
        /// </summary>
        public AxDECRYPTAXLib.AxDeCryptAx DeCryptControl;
        /// <summary>
        /// Form that owns DeCryptControl; CAClose clears the control field but leaves this
        /// reference in place.
        /// </summary>
        private DecryptForm decryptForm;
        /// <summary>
        /// Two ProgID constants, returned by GetProgID as this same array instance, so a caller
        /// that edits the array changes what later calls see.
        /// </summary>
        private string[] sProgID = { BJCA_AGENT_ENTERPRISE_PRGID, BJCA_AGENT_ENTERPRISE_PRGID_X64 };
        /// <summary>
        /// Returns the same CACertClass member that ZhengShuType returns as a string.
        /// </summary>
        public override int CAType()
        {
            return (int)CACertClass.BJCA_HB;
        }

        public override string[] GetProgID()
        {
            return sProgID;
        }
        /// <summary>
        /// 初始化CA
        /// </summary>
        /// <returns>1成功，0失败</returns>
        public override int CAInit(int vendor)
        {
            // Creates signing, verify and envelope agents in that order, then the decryption
            // control, logging after each step. If one step throws, the later ones are skipped and
            // 0 is returned, but fields already assigned keep their new objects.
            try
            {
                //创建对象
                System.Type agentType = System.Type.GetTypeFromCLSID(new Guid(BJCA_XJTRUSTSIGN_AGENT2));
                agentObj = Activator.CreateInstance(agentType);
                ShowLog("初始化:BJCA_XJTRUSTSIGN_AGENT2:");

                System.Type verifyAgentType = System.Type.GetTypeFromCLSID(new Guid(BJCA_XJTRUSTSIGN_AGENT_VERIFY));
                agentObj_v = Activator.CreateInstance(verifyAgentType);
                ShowLog("初始化:BJCA_XJTRUSTSIGN_AGENT_VERIFY:");

                System.Type envelopeAgentType = System.Type.GetTypeFromCLSID(new Guid(BJCA_XJTRUSTSIGN_AGENT_ENVELOPE));
                agentObj_e = Activator.CreateInstance(envelopeAgentType);
                ShowLog("初始化:BJCA_XJTRUSTSIGN_AGENT_ENVELOPE:");

                // The control is not created directly; it is read from a new DecryptForm's
                // decryptControl member.
                decryptForm = new DecryptForm();
                DeCryptControl = decryptForm.decryptControl;
                ShowLog("初始化:DeCryptControl:");
                // 1 is returned only after all four objects exist.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("初始化失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭CA
        /// </summary>
        public override void CAClose()
        {
            // Only references are dropped. Later agent calls then throw NullReferenceException
            // inside their try blocks and end up logged with an empty or zero result. The
            // exception is DataVerifyOnServer, which recreates the verify agent.
            agentObj = null;
            agentObj_v = null;
            agentObj_e = null;
            DeCryptControl = null;
        }

        /// <summary>
        /// Calls the agent's Initialize with no arguments and maps its result to 1 when the result
        /// converts to a non-empty string. An empty string, a null result (ToString then throws) or
        /// any other exception gives 0.
        /// </summary>
        public override int CertInit(int iType, string EncPrivateKey, string Password)
        {
            try
            {
                //初始化
                if (agentObj.GetType().InvokeMember("Initialize", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { }).ToString() != "")
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog("设置证书失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Certificate 1 is selected again on every call before the serial number is read,
                // so the result does not depend on an earlier selection.
                agentObj.GetType().InvokeMember("SelectCert", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { 1 });
                return agentObj.GetType().InvokeMember("GetCertSN", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书序列号失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                // This method does not call SelectCert itself. When GetUnitName gives an empty
                // string, the organisation value is cut out of the subject DN instead.
                string s = agentObj.GetType().InvokeMember("GetUnitName", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { }).ToString();
                //如果为空则再读取另一个
                if (s == "")
                {
                    object oDSN = agentObj.GetType().InvokeMember("GetSubjectDN", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { });

                    // Takes the text between the last "O=" and the last ",C=". For example, with
                    // "CN=Ops,O=Unit1,C=CN", "O=" is at index 7 and ",C=" at 14, so Substring(9,
                    // 14 - 7 - 2 = 5) gives "Unit1". "O=" at index 0 fails the "> 0" test and
                    // falls to the lower-case branch.
                    if (oDSN.ToString().LastIndexOf("O=") > 0)
                    {
                        return oDSN.ToString().Substring(oDSN.ToString().LastIndexOf("O=") + 2, oDSN.ToString().LastIndexOf(",C=") - oDSN.ToString().LastIndexOf("O=") - 2);
                    }
                    else
                    {
                        // Same cut with "o=" and ",c=". When these markers are absent or out of
                        // order, the computed length can be negative; Substring then throws and
                        // the catch returns "".
                        return oDSN.ToString().Substring(oDSN.ToString().LastIndexOf("o=") + 2, oDSN.ToString().LastIndexOf(",c=") - oDSN.ToString().LastIndexOf("o=") - 2);
                    }
                }
                else
                {
                    return s;
                }
            }
            catch (Exception ex)
            {
                ShowLog("获取证书单位名称失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书到期时间
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // Returns the agent's expiry text unchanged; no date parsing is done here.
                return agentObj.GetType().InvokeMember("GetNotAfter", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书到期时间失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书主题
        /// </summary>
        /// <param name="sCertDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string sCertDN)
        {
            try
            {
                // The subject DN comes from the agent; the sCertDN argument takes no part in the
                // call.
                return agentObj.GetType().InvokeMember("GetSubjectDN", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("获取证书生效时间失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书上下文
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                // Selects certificate 1, the same one used for signing and the serial number, then
                // returns its Base64 encoding.
                agentObj.GetType().InvokeMember("SelectCert", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { 1 });// 选择证书
                return agentObj.GetType().InvokeMember("GetCertBase64", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { }).ToString();


            }
            catch (Exception ex)
            {
                ShowLog("获取证书上下文失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="Indata">原文</param>
        /// <param name="InMode">原文类型：0=文本、1=Hash1、2= Hash256，大于256小于512：原文类型215表示选用 SHA-384 算法计算原文的化杂值；大于512小于768：原 文类型512 表示选用 SHA-512 算法计算原文的化杂值。 </param>
        /// <returns></returns>
        public override string SignData(string Indata, short InMode)
        {
            try
            {
                // Selects certificate 1 before each signature. InMode is passed through as a
                // short, so the hash choice described above is left to P7SignMessage. On failure
                // the original data is written into the log.
                agentObj.GetType().InvokeMember("SelectCert", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { 1 });
                return agentObj.GetType().InvokeMember("P7SignMessage", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new object[] { Indata, InMode }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("签名失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace + "\r\nSignData:" + Indata);
                return "";
            }
        }
        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="Indata"></param>
        /// <param name="Signeddata"></param>
        /// <param name="OID"></param>
        /// <param name="k"></param>
        /// <param name="sVerMod"></param>
        /// <param name="flags">验签方式。为 0 表示系统内部验签，值为 1 表示调用服务器验签。</param>
        /// <param name="itype">P7 签名类型。值为 1 表示附加签名，值为 0 表示分离签名。</param>
        /// <returns></returns>
        public override string DataVerify(string Indata, string Signeddata, string OID, short k, string sVerMod, short flags, short itype)
        {
            try
            {
                // Forwards all seven arguments, in declaration order, to P7VerifyMessage and
                // returns its text. On an exception the fixed string 验证签名 is returned, not "".
                return agentObj_v.GetType().InvokeMember("P7VerifyMessage", System.Reflection.BindingFlags.InvokeMethod, null, agentObj_v, new object[] { Indata, Signeddata, OID, k, sVerMod, flags, itype }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("验证签名失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace + "\r\nIndata:" + Indata + "\r\nSigneddata:" + Signeddata + "\r\nOID:" + OID);
                return "验证签名";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Selects certificate 2 instead of 1 and returns that certificate's Base64 text,
                // using the same call as GetCertConext.
                agentObj.GetType().InvokeMember("SelectCert", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { 2 });// 选择证书
                return agentObj.GetType().InvokeMember("GetCertBase64", System.Reflection.BindingFlags.InvokeMethod, null, agentObj, new Object[] { }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog("获取证书上下文失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取信封密钥
        /// </summary>
        /// <param name="Mode"></param>
        /// <param name="CertStr"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string Mode, string CertStr)
        {
            // If CertStr names an existing file, it is passed as a path to GenerateDESKey_Soft.
            // Otherwise only Mode reaches the envelope agent. A failure in either path returns "",
            // even when s had already been assigned.
            string s = "";
            if (System.IO.File.Exists(CertStr))
            {
                ShowLog("加密，文件方式");
                try
                {
                    s = agentObj_e.GetType().InvokeMember("GenerateDESKey_Soft", System.Reflection.BindingFlags.InvokeMethod, null, agentObj_e, new Object[] { Mode, CertStr }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("GetEncryptSK：封装DES密钥失败10" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                // The envelope result is handed to the decryption control, and the value it
                // extracts is written to disk through WriteCertFile. The method still returns the
                // envelope string s, not that extracted value. An exception from WriteCertFile is
                // caught here as well.
                ShowLog("加密，内存方式");
                try
                {
                    s = agentObj_e.GetType().InvokeMember("EnvelopeMessage_Soft", System.Reflection.BindingFlags.InvokeMethod, null, agentObj_e, new Object[] { Mode }).ToString();
                    string value = DeCryptControl.GetCertFromTwiceEncryptedSK(s);
                    WriteCertFile(value);

                }
                catch (Exception ex)
                {
                    ShowLog("GetEncryptSK：封装DES密钥失败10:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                    return "";
                }
            }
            return s;
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="SignData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string SignData)
        {
            try
            {
                // Delegates wholly to the control that CAInit set up.
                return DeCryptControl.GetDeCryptSK(SignData);
            }
            catch (Exception ex)
            {
                ShowLog("GetDecryptSK" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Writes certStr as UTF-8 bytes without a byte-order mark to Deskey_temp/certdata.txt,
        /// creating the folder when needed.
        /// </summary>
        private void WriteCertFile(string certStr)
        {
            string filePath = "";
            try
            {
                // The folder sits under the desktop startup path first. If resolving or creating
                // it throws, the catch below maps the same folder name through the current HTTP
                // context instead.
                filePath = Application.StartupPath + "/Deskey_temp";
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
            }
            catch (Exception)
            {
                // This fallback has no try of its own, so its exceptions reach GetEncryptSK's
                // catch.
                filePath = HttpContext.Current.Server.MapPath("/Deskey_temp");
                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }
            }
            string certFilePath = filePath + "/certdata.txt";

            try
            {
                // The old file is removed first. A failed delete is only logged, and writing
                // continues.
                if (System.IO.File.Exists(certFilePath))
                {
                    System.IO.File.Delete(certFilePath);
                }
            }
            catch (Exception)
            {
                ShowLog("文件被占用，权限不够");
            }
            // Append mode means that when the delete above failed, the new text follows the old
            // content instead of replacing it.
            FileStream fs = File.Open(certFilePath, FileMode.Append, FileAccess.Write);
            byte[] by = System.Text.Encoding.UTF8.GetBytes(certStr);
            fs.Write(by, 0, by.Length);
            fs.Close();
        }

        /// <summary>
        /// The generated script looks up the three object tags from EpClientObj by their ids, so
        /// the ids here and there must match, and reads a page element with id ___ept. SelectCertEx
        /// returns 1 only for the string "0".
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbx = new StringBuilder();
            //签名与密钥相关
            sbx.AppendLine("var eptoken = document.getElementById(\"___ept\").value;");
            sbx.AppendLine("var BJCAAgent = document.getElementById('cqxjclient');");
            sbx.AppendLine("var agentV = document.getElementById('cqxjclientv');");
            sbx.AppendLine("var agentE = document.getElementById('cqxjclientexp');");
            sbx.AppendLine("function SelectCertEx(exarg)");
            sbx.AppendLine("{");
            sbx.AppendLine("    if(exarg==\"0\"){");
            sbx.AppendLine("        return 1;");
            sbx.AppendLine("    }else{");
            sbx.AppendLine("        return 0;");
            sbx.AppendLine("    }");
            sbx.AppendLine("}");

            // Maps method names to properties of the page objects; an unlisted name falls through
            // the switch and the function returns undefined. The GetCaList case needs a DB.Manager
            // object on the page.
            sbx.AppendLine("function Exp5ClientToJS(sMethod)");
            sbx.AppendLine("{");
            sbx.AppendLine("   switch(sMethod)");
            sbx.AppendLine("   {");
            sbx.AppendLine("       case \"CAType\":return BJCAAgent.CAType;break;");
            sbx.AppendLine("       case \"GetBJCAEnvelopeAgentVersion\":");
            sbx.AppendLine("           return agentE.GetBJCAEnvelopeAgentVersion;");
            sbx.AppendLine("           break;");
            sbx.AppendLine("       case \"GetBJCASignAgentVersion\":"); //获取版本
            sbx.AppendLine("           return BJCAAgent.GetBJCASignAgentVersion;");
            sbx.AppendLine("           break;");
            sbx.AppendLine("       case \"GetCaList\":");
            sbx.AppendLine("           return DB.Manager.GetCaList;");
            sbx.AppendLine("           break;");
            sbx.AppendLine("       case \"GetXTagType\":"); //获取扩展域类型
            sbx.AppendLine("           return BJCAAgent.GetXTagType;");
            sbx.AppendLine("           break;");
            sbx.AppendLine("       case \"Initialize\":"); //证书初始化
            sbx.AppendLine("           return BJCAAgent.Initialize;");
            sbx.AppendLine("           break;");
            sbx.AppendLine("       case \"ReadCertificate\":");
            sbx.AppendLine("           return BJCAAgent.ReadCertificate;");
            sbx.AppendLine("           break;");
            sbx.AppendLine("   }");
            sbx.AppendLine("}");
            // Forwards GetExtApi to epaction_JD, which the page has to provide.
            sbx.AppendLine("function Exp5JSToClient(sMethod)");
            sbx.AppendLine("{");
            sbx.AppendLine("   switch(sMethod)");
            sbx.AppendLine("   {");
            sbx.AppendLine("       case \"GetExtApi\":return epaction_JD(\"GetExtApi\");break;");
            sbx.AppendLine("   }");
            sbx.AppendLine("}");


            return sbx;

        }
        /// <summary>
        /// Emits three hidden object tags with ids, download codebases under client/ with pinned
        /// versions, and class ids. The script from EpClientJS reaches the agents through these
        /// tags.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbx = new StringBuilder();

            sbx.AppendLine("<object id=\"cqxjclient\" codebase=\"client/BJCAOAPAgent.cab#Version=1,0,1,49\" classid=\"clsid:E2FFC31D-43A6-46e8-9309-6D3EA3841535\" style=\"display:none\">");
            sbx.AppendLine("	<param name=\"_Version\" value=\"65539\">");
            sbx.AppendLine("	<param name=\"_ExtentX\" value=\"4657\">");
            sbx.AppendLine("	<param name=\"_ExtentY\" value=\"3833\">");
            sbx.AppendLine("	<param name=\"_StockProps\" value=\"0\">");
            sbx.AppendLine("</object>");

            sbx.AppendLine("<object id=\"cqxjclientv\" codebase=\"client/BJCASignAgent.cab#Version=1,0,1,97\" classid=\"clsid:C64218EA-B321-43df-B6EE-624BAE3807F2\" style=\"display:none\">");
            sbx.AppendLine("	<param name=\"_Version\" value=\"65539\">");
            sbx.AppendLine("	<param name=\"_ExtentX\" value=\"4657\">");
            sbx.AppendLine("	<param name=\"_ExtentY\" value=\"3833\">");
            sbx.AppendLine("	<param name=\"_StockProps\" value=\"0\">");
            sbx.AppendLine("</object>");

            sbx.AppendLine("<object id=\"cqxjclientexp\" codebase=\"client/BJCAEnvelopeAgent.cab#Version=1,0,1,45\" classid=\"clsid:E587FEA6-2126-418a-ADCD-F5A02DFB1E78\" style=\"display:none\">");
            sbx.AppendLine("	<param name=\"_Version\" value=\"65539\">");
            sbx.AppendLine("	<param name=\"_ExtentX\" value=\"2646\">");
            sbx.AppendLine("	<param name=\"_ExtentY\" value=\"1323\">");
            sbx.AppendLine("	<param name=\"_StockProps\" value=\"0\">");
            sbx.AppendLine("</object>");
            return sbx;
        }



        /// <summary>
        /// 申请规范：对应的DLL  动态链接库，最新的系统兼容x64和x32
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // An empty string is returned, so no DLL name is reported.
            return "";
        }

        public override string ZhengShuType()
        {
            // Same value as CAType, as decimal text.
            return ((int)CACertClass.BJCA_HB).ToString();
        }

        public override string DataVerifyOnServer(string Indata, string Signeddata, string OID)
        {
            //该标识不可删除
            //servers:true
            try
            {
                // Needs no CAInit: the verify agent is created here if it is missing, and the
                // instance is kept for later calls.
                if (agentObj_v == null)
                {
                    System.Type verifyAgentType = System.Type.GetTypeFromCLSID(new Guid(BJCA_XJTRUSTSIGN_AGENT_VERIFY));
                    agentObj_v = Activator.CreateInstance(verifyAgentType);
                }
                // Verifies with k 0, an empty sVerMod, flags 0 and itype 1, which by DataVerify's
                // parameter notes means in-agent verification of an attached signature.
                var temp = agentObj_v.GetType().InvokeMember("P7VerifyMessage", System.Reflection.BindingFlags.InvokeMethod, null, agentObj_v, new object[] { Indata, Signeddata, OID, 0, "", 0, 1 }).ToString();
                // Only the exact text "true" counts as success. Any other reply, or an exception
                // (logged through WriteLog), yields "false".
                if (temp != null && Convert.ToString(temp) == "true")
                {
                    return "true";
                }
                return "false";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "验证签名失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                return "false";
            }
        }

        public override StringBuilder EpClientJS4JS()
        {
            // No script is produced; callers get an empty builder.
            StringBuilder sbx = new StringBuilder();

            return sbx;
        }
        public override int CheckUserPin(string pin)
        {
            // Returns 1 for every pin without calling any agent.
            return 1;
        }



        public override string GetDeviceNum()
        {
            // Creates a second ActiveX control just for this read and disposes it in finally; the
            // Form that hosts it is not kept.
            AxOCXTOCHENLib.AxOcxToChen Machine_CHen = null;
            try
            {
                Machine_CHen = new AxOCXTOCHENLib.AxOcxToChen();
                // The control is added to a new Form between BeginInit and EndInit so that it has
                // a container before ReadSerial is called.
                Machine_CHen.BeginInit();
                Form CKJCAPP = new Form();
                CKJCAPP.Controls.Add(Machine_CHen);
                Machine_CHen.EndInit();
                string devicecode = Machine_CHen.ReadSerial(4);
                // A null or empty serial is normalised to "".
                if (string.IsNullOrEmpty(devicecode))
                {
                    return "";
                }
                return devicecode;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获取DeviceNum失败:" + ex.Message + Environment.NewLine + "堆栈:" + ex.StackTrace);
                // Unlike the certificate methods, failures here are logged and then rethrown to
                // the caller.
                throw ex;
            }
            finally
            {
                if (Machine_CHen != null)
                {
                    Machine_CHen.Dispose();
                }
            }

        }
        public override string GetDeviceNumWithLic(string path)
        {
            // Same hosting and serial read as GetDeviceNum, but an exception is rethrown without
            // being logged.
            AxOCXTOCHENLib.AxOcxToChen Machine_CHen = null;
            try
            {
                Machine_CHen = new AxOCXTOCHENLib.AxOcxToChen();
                Machine_CHen.BeginInit();
                Form CKJCAPP = new Form();
                CKJCAPP.Controls.Add(Machine_CHen);
                Machine_CHen.EndInit();
                string devicecode = Machine_CHen.ReadSerial(4);
                if (string.IsNullOrEmpty(devicecode))
                {
                    return "";
                }
                return devicecode;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                if (Machine_CHen != null)
                {
                    Machine_CHen.Dispose();
                }
            }
        }
        public override int GetCerType()
        {
            // Returns the constant 1.
            return 1;
        }
    }



}
