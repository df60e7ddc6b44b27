/*
 * Wraps three COM components, created by CLSID in CAInit, plus a control taken from an
 * ActiveXHostForm, behind the NorvoBex.CommonCA overrides. Through them the host reads certificate
 * details, signs data, verifies signatures and wraps or unwraps symmetric keys. Most members call
 * a component late-bound through InvokeMember with a method-name string, catch every exception,
 * write its message and stack through WriteLog and return a fixed fallback instead of throwing.
 * CAInit must succeed before the certificate, signing and key members run, because they
 * dereference the fields it fills; DataVerifyOnServer alone creates its component when it is
 * missing. EpClientJS and EpClientObj emit page markup that embeds the same controls in a browser.
 */
using System;
using System.Text;
using CaContracts;
using DeCryptAxHost;
using ActiveXHost;

namespace CertificateAgent
{
    [Obsolete("作废，具体咨询CA组")]
    internal class CertificateAgentPlugin : NorvoBex.CommonCA
    {
        /// <summary>
        /// Decrypt component that DataVerify calls; DataVerifyOnServer recreates it when it is
        /// null, so server-side verification works without CAInit.
        /// </summary>
        object objDeCryptAxNative = null;
        /// <summary>
        /// Certificate-management component behind the serial, unit name, due date, DN, context,
        /// certificate-init and signing calls; null until CAInit reaches it and again after
        /// CAClose.
        /// </summary>
        object objCertMagAxNative = null;
        /// <summary>
        /// Component used only by GetEncryptSK, for its Enveloped and Enveloped1 calls.
        /// </summary>
        object objDeCryptAxTSP = null;

        /// <summary>
        /// Control taken from the host form in CAInit; GetDecryptSK calls it directly as a typed
        /// member rather than through reflection.
        /// </summary>
        public DeCryptAxControl objDeCryptAx;
        ActiveXHostForm objDeCryptAxLibwTool;
        /// <summary>
        /// GetProgID returns this array itself, not a copy, so anything a caller writes into it is
        /// seen by later calls.
        /// </summary>
        private string[] m_ProgID = new string[] { "svs.CertAx","SDecryptAX.DDeCryptAX" };
        public override int CAType()
        {
            return 47;
        }
        public override string[] GetProgID()
        {
            return m_ProgID;
        }

        /// <summary>
        /// 初始化CA控件
        /// </summary>
        /// <param name="Formhanle"></param>
        /// <returns></returns>
        public override int CAInit(int Formhanle)
        {
           
            // Creates the three COM objects in this order and then the host form; if a step
            // throws, the fields set before it keep their instances, the later ones stay null and
            // 0 is returned, so callers must check for 1 before using other members.
            try
            {
                ///获取证书管理控件
                Type tpCertMagAxNative = Type.GetTypeFromCLSID(new Guid("152BB975-2FDF-4BE6-B624-FBFC8A24C494"));
                // Type.GetTypeFromCLSID yields a type even for an unregistered CLSID; the failure
                // then comes from CreateInstance and lands in the catch below.
                objCertMagAxNative = Activator.CreateInstance(tpCertMagAxNative);
                ///获取解密控件
                Type tpDeCryptAxNative = Type.GetTypeFromCLSID(new Guid("32F6F7BE-2669-461C-80DB-31D114437B83"));
                objDeCryptAxNative = Activator.CreateInstance(tpDeCryptAxNative);
                ///获取解密控件
                Type tpDeCryptAxTSP = Type.GetTypeFromCLSID(new Guid("C69A52BD-0DF3-4F0D-9C81-BDB275C7A399"));
                objDeCryptAxTSP = Activator.CreateInstance(tpDeCryptAxTSP);

                ///声明本地验签工具
                objDeCryptAxLibwTool = new ActiveXHostForm();
                // Only the control is used by other members; the form that hosts it stays
                // referenced through objDeCryptAxLibwTool.
                objDeCryptAx = objDeCryptAxLibwTool.certControl;

                return 1;
            }
            catch (Exception er)
            {

                // The error is logged and swallowed; the caller sees only the 0 result.
                WriteLog(LogLevel.Error, "【初始化CA】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 关闭CA
        /// </summary>
        public override void CAClose()
        {

            // Clears references only. After this, members that use these fields hit a
            // NullReferenceException in their try blocks and return their fallback values, except
            // DataVerifyOnServer, which creates a new decrypt object. objDeCryptAxLibwTool is not
            // cleared.
            objCertMagAxNative = null;
            objDeCryptAxNative = null;
            objDeCryptAxTSP = null;

            objDeCryptAx = null;
        }
        /// <summary>
        /// 初始化证书
        /// </summary>
        /// <param name="Formhanle">界面句柄，无句柄时填0</param>
        /// <param name="UserPIN">用户密码（控件弹出框密码）</param>
        /// <returns>1：成功 0：失败</returns>
        public override int CertInit(int Formhanle, string UserPIN,string CardNo)
        {
            // None of the three parameters is used; the result depends only on what SetCertSN
            // returns. Any non-empty string counts as success (1) and an empty one as failure (0).
            try
            {
                // A null return from the component makes ToString throw, which ends in the catch
                // and yields 0.
                string ret = objCertMagAxNative.GetType().InvokeMember("SetCertSN", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[]{}).ToString();
                if (ret != "")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
                
            }
            catch (Exception er)
            {

                WriteLog(LogLevel.Error, "【CA初始化证书】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            // Init is called with 1 before SerialNumber is read; GetCertConext passes the same 1,
            // while GetCertEncrypt passes 2 before reading CertContext.
            try
            {
                objCertMagAxNative.GetType().InvokeMember("Init", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[] { 1 });
                return objCertMagAxNative.GetType().InvokeMember("SerialNumber", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[] { }).ToString();
                
            }
            catch (Exception er)
            {

                WriteLog(LogLevel.Error, "【获取证书序列号】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                // An empty string is the failure value, so callers cannot tell a failed read from
                // an empty serial.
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
                // Unlike GetCertSN, no Init call comes first; the read goes straight to the
                // component in whatever state CAInit or earlier calls left it.
                return objCertMagAxNative.GetType().InvokeMember("UnitName", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[] { }).ToString();


            }
            catch (Exception er)
            {

                WriteLog(LogLevel.Error, "【获取证书单位名称】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                return "";

            }
        }

        /// <summary>
        /// 获取证书有效期截止日
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The component's value is returned in its string form with no date parsing, so
                // its format is whatever the component produces.
                return objCertMagAxNative.GetType().InvokeMember("DueDateTime", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[] { }).ToString();


            }
            catch (Exception er)
            {

                WriteLog(LogLevel.Error, "【获取证书申请人】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                return "";

            }
        }

/// <summary>
/// 获取证书DN
/// </summary>
/// <param name="cert"></param>
/// <returns></returns>
public override string GetCertDN(string cert)
{
    try
    {
        // The cert argument is not passed on; the result comes from CertAttrAbstract, called with
        // no arguments.
        return objCertMagAxNative.GetType().InvokeMember("CertAttrAbstract", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[] { }).ToString();


    }
    catch (Exception er)
    {

        WriteLog(LogLevel.Error, "【获取证书信息】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
        return "";

    }
}

        /// <summary>
        /// 获取证书上下文，有些CA加解密时会用到
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {

                // Init(1) runs again before each read, so this does not rely on GetCertSN having
                // been called first.
                objCertMagAxNative.GetType().InvokeMember("Init", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[] { 1 });
                return objCertMagAxNative.GetType().InvokeMember("CertContext", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[] { }).ToString();
                
            }
            catch (Exception er)
            {

                WriteLog(LogLevel.Error, "【获取证书上下文】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                return "";

            }
        }
        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="toSignData"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public override string SignData(string toSignData, short type)
        {
            try
            {
                // The text and the type code go to SetSignSource unchanged, and its result is
                // returned as the signature string; on failure the log entry also holds the
                // original text and the result is empty.
                return objCertMagAxNative.GetType().InvokeMember("SetSignSource", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[] { toSignData, type }).ToString();
            }
            catch (Exception er)
            {
                WriteLog(LogLevel.Error, "【SignData加签】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace + Environment.NewLine + "【原文】" + toSignData);
                return "";
            }
        }
        /// <summary>
        /// 验签
        /// </summary>
        /// <param name="Cert">数字证书（BASE64编码格式，无数字证书时可填空）</param>
        /// <param name="SignData">原文（数字证书明文）</param>
        /// <param name="SignedData">签名</param>
        /// <param name="Radio">数字证书类型选择</param>
        /// <param name="DigType">摘要方式标识 无摘要算法标识：0 MD2：1 MD5：2 SHA1：3 SHA256：4 SHA384：5 SHA512：6 SHA224：7</param>
        /// <param name="reserved1">P1 [in,optional] reserved，should be set to null </param>
        /// <param name="reserved2">P2 [in,optional] reserved，should be set to 0</param>
        /// <returns>  return: M21000=验签成功 其他为失败</returns>
        public override string DataVerify(string Cert, string SignData, string SignedData, short Radio, string DigType, short reserved1, short reserved2)
        {
            try
            {
                // All seven arguments are forwarded in order. Per the return doc, M21000 means
                // success and any other code means failure.
                return objDeCryptAxNative.GetType().InvokeMember("DataVerify", System.Reflection.BindingFlags.InvokeMethod, null, objDeCryptAxNative, new object[] { Cert, SignData, SignedData, Radio, DigType, reserved1, reserved2 }).ToString();
            }
            catch (Exception er)
            {

                WriteLog(LogLevel.Error, "验签错误" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace + Environment.NewLine + "【证书】" + Cert + Environment.NewLine + "【原文】" + SignData + Environment.NewLine + "【签名】" + SignedData);
                // "1" is not the M21000 success code, so a caller that compares against M21000
                // treats an exception as a failed verification.
                return "1";
            }
        }

        /// <summary>
        /// 验签（服务端用）
        /// </summary>
        /// <param name="Cert">数字证书（BASE64编码格式，无数字证书时可填空）</param>
        /// <param name="SignData">原文（数字证书明文）</param>
        /// <param name="SignedData">签名</param>
        /// <returns>  return: 1=验签成功 其他为失败</returns>
        public override string DataVerifyOnServer(string Cert, string SignData, string SignedData)
        {
            try
            {
                // Lazy creation, using the same CLSID as CAInit, lets this member run even when
                // CAInit was never called or CAClose has cleared the field.
                if (objDeCryptAxNative == null)
                {
                    Type tpDeCryptAxNative = Type.GetTypeFromCLSID(new Guid("32F6F7BE-2669-461C-80DB-31D114437B83"));
                    objDeCryptAxNative = Activator.CreateInstance(tpDeCryptAxNative);
                }
                // The fixed values 0, "", 0, 1 fill Radio, DigType and the two reserved slots in
                // DataVerify's order. ToString already makes the result a string, so oPoint is not
                // null after this line; a null result throws and reaches the catch.
                object oPoint = objDeCryptAxNative.GetType().InvokeMember("DataVerify", System.Reflection.BindingFlags.InvokeMethod, null, objDeCryptAxNative, new object[] { Cert, SignData, SignedData, 0, "", 0, 1 }).ToString();
                if (oPoint != null)
                {
                    // The component's M21000 becomes "1"; any other result, and any exception
                    // below, yields the string "M21000".
                    if (Convert.ToString(oPoint) == "M21000")
                    {
                        return "1";
                    }
                    else
                    {
                        return "M21000";
                    }
                }
                else
                {
                    return "M21000";
                }

            }
            catch (Exception er)
            {

                WriteLog(LogLevel.Error, "验签错误" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                return "M21000";
            }
        }


        /// <summary>
        /// Same steps as GetCertConext, but Init is called with 2 instead of 1 before CertContext
        /// is read.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                objCertMagAxNative.GetType().InvokeMember("Init", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[] { 2 });
                return objCertMagAxNative.GetType().InvokeMember("CertContext", System.Reflection.BindingFlags.InvokeMethod, null, objCertMagAxNative, new object[] { }).ToString();


            }
            catch (Exception er)
            {

                WriteLog(LogLevel.Error, "【获取批量加密证书】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                return "";

            }
        }






        /// <summary>
        /// 获取用户证书加密后的对称密钥
        /// </summary>
        /// <param name="EnCert"></param>
        /// <param name="PFXpath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string EnCert, string PFXpath)
        {
            // The call depends on whether PFXpath names an existing file: Enveloped receives the
            // certificate and the path, otherwise Enveloped1 receives the certificate alone.
            // File.Exists returns false for a null or empty path, so such paths take the second
            // branch.
            string encryptSK = "";
            if (System.IO.File.Exists(PFXpath))
            {
                ShowLog("批量加密：证书路径:PFX文件使用");
                try
                {
                    // A null result makes ToString throw; the catch then logs the error and
                    // returns an empty string instead of encryptSK.
                    encryptSK = objDeCryptAxTSP.GetType().InvokeMember("Enveloped", System.Reflection.BindingFlags.InvokeMethod, null, objDeCryptAxTSP, new object[] { EnCert, PFXpath }).ToString();
                }
                catch (Exception er)
                {

                    WriteLog(LogLevel.Error, "【批量加密】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("批量加密：驱动使用");
                try
                {
                    encryptSK = objDeCryptAxTSP.GetType().InvokeMember("Enveloped1", System.Reflection.BindingFlags.InvokeMethod, null, objDeCryptAxTSP, new object[] { EnCert }).ToString();
                }
                catch (Exception er)
                {

                    WriteLog(LogLevel.Error, "【批量加密】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                    return "";
                }
            }

            // Reached only when the chosen call succeeded; both failure paths return early.
            return encryptSK;
        }
        /// <summary>
        /// 获取解密后的对称密钥
        /// </summary>
        /// <param name="EnCert"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string EnCert)
        {
            try
            {

                // The control's return value is passed through unchanged, including a null.
                return objDeCryptAx.GetDeCryptSK(EnCert);
            }
            catch (Exception er)
            {

                WriteLog(LogLevel.Error, "【解密对称密钥】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取【客户端插入控件必须的JS】
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbReturn = new StringBuilder();
            // Both branches emit the same script, apart from the div size written as 0 versus 0px
            // and one trailing space. The script builds a zero-size div holding OBJECT tags when
            // os.isIE is true and EMBED tags otherwise, appends it to the body, and sets the
            // DeCryptAx and OCXToChen globals. The page must provide OsInfo with Init and isIE.
            if (this.UseCustomLayOut)
            {
                sbReturn.AppendLine("var os = new OsInfo();");
                sbReturn.AppendLine("os.Init();");
                sbReturn.AppendLine("var HTML='';");
                sbReturn.AppendLine("HTML += '<div id=\"epointclient1\" style=\"height:0;width:0\">'");
                sbReturn.AppendLine("if (os.isIE){");
                sbReturn.AppendLine("HTML += '<OBJECT id=\"axeps\" classID=\"CLSID:A7AE60E9-946F-4eea-9586-71736BE98626\" WIDTH=0 HEIGHT=0></OBJECT>'");
                sbReturn.AppendLine("HTML += '<OBJECT id=\"svsCertPars\" classID=\"CLSID:152bb975-2fdf-4be6-b624-fbfc8a24c494\"></OBJECT>'");
                sbReturn.AppendLine("HTML += '<OBJECT id=\"DeCryptX\" classID=\"CLSID:32F6F7BE-2669-461C-80DB-31D114437B83\"></OBJECT>'");
                sbReturn.AppendLine("HTML += '<OBJECT id=\"ocxMiddle\" classID=\"CLSID:1CDE7410-4AA7-4B00-BEEE-EA2A3905B909\"></OBJECT>'");
                sbReturn.AppendLine("}else{ ");//非IE浏览器
                sbReturn.AppendLine("HTML += '<EMBED ID=\"DeCryptX\" width=0 height=0 TYPE=\"application/svscom\">'");
                sbReturn.AppendLine("HTML += '<EMBED ID=\"ocxMiddle\" width=0 height=0 TYPE=\"application/ocxmiddle\">'");
                sbReturn.AppendLine("} ");
                // ocxToChen is added outside the browser check, so it is emitted in both cases.
                sbReturn.AppendLine("HTML += '<OBJECT id=\"ocxToChen\" classID=\"CLSID:4543A84E-F605-4056-B1A7-C49950434120\"></OBJECT>'");
                sbReturn.AppendLine("HTML += '</div>'");
                sbReturn.AppendLine("document.body.insertAdjacentHTML(\"BeforeEnd\", HTML);");
                sbReturn.AppendLine("DeCryptAx=document.all('DeCryptX');");
                sbReturn.AppendLine("OCXToChen = document.getElementById('ocxToChen');");
            }
            else
            {
                sbReturn.AppendLine("var os = new OsInfo();");
                sbReturn.AppendLine("os.Init();");
                sbReturn.AppendLine("var HTML='';");
                sbReturn.AppendLine("HTML += '<div id=\"epointclient1\" style=\"height:0px;width:0px\">'");
                sbReturn.AppendLine("if (os.isIE){");
                sbReturn.AppendLine("HTML += '<OBJECT id=\"axeps\" classID=\"CLSID:A7AE60E9-946F-4eea-9586-71736BE98626\" WIDTH=0 HEIGHT=0></OBJECT>'");
                sbReturn.AppendLine("HTML += '<OBJECT id=\"svsCertPars\" classID=\"CLSID:152bb975-2fdf-4be6-b624-fbfc8a24c494\"></OBJECT>'");
                sbReturn.AppendLine("HTML += '<OBJECT id=\"DeCryptX\" classID=\"CLSID:32F6F7BE-2669-461C-80DB-31D114437B83\"></OBJECT>'");
                sbReturn.AppendLine("HTML += '<OBJECT id=\"ocxMiddle\" classID=\"CLSID:1CDE7410-4AA7-4B00-BEEE-EA2A3905B909\"></OBJECT>'");
                sbReturn.AppendLine("}else{ ");
                sbReturn.AppendLine("HTML += '<EMBED ID=\"DeCryptX\" width=0 height=0 TYPE=\"application/svscom\">'");
                sbReturn.AppendLine("HTML += '<EMBED ID=\"ocxMiddle\" width=0 height=0 TYPE=\"application/ocxmiddle\">' ");
                sbReturn.AppendLine("} ");
                sbReturn.AppendLine("HTML += '<OBJECT id=\"ocxToChen\" classID=\"CLSID:4543A84E-F605-4056-B1A7-C49950434120\"></OBJECT>'");
                sbReturn.AppendLine("HTML += '</div>'");
                sbReturn.AppendLine("document.body.insertAdjacentHTML(\"BeforeEnd\", HTML);");
                sbReturn.AppendLine("DeCryptAx=document.all('DeCryptX');");
                sbReturn.AppendLine("OCXToChen = document.getElementById('ocxToChen');");
            }

            return sbReturn;
        }

        /// <summary>
        /// 获取【客户端插入控件必须的对象】
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Static version of the same five objects as the IE branch of EpClientJS, written
            // directly with no browser check.
            StringBuilder sbReturn = new StringBuilder();
            sbReturn.AppendLine("  <object id=\"axeps\" classID=\"CLSID:A7AE60E9-946F-4eea-9586-71736BE98626\" WIDTH=0 HEIGHT=0></object>");
            sbReturn.AppendLine("  <object id=\"svsCertPars\" classID=\"CLSID:152bb975-2fdf-4be6-b624-fbfc8a24c494\"></object>");
            sbReturn.AppendLine("  <object id=\"DeCryptX\" classID=\"CLSID:32F6F7BE-2669-461C-80DB-31D114437B83\"></object>");
            sbReturn.AppendLine("  <object id=\"ocxMiddle\" classID=\"CLSID:1CDE7410-4AA7-4B00-BEEE-EA2A3905B909\"></object>");
            sbReturn.AppendLine("  <object id=\"ocxToChen\" classID=\"CLSID:4543A84E-F605-4056-B1A7-C49950434120\"></object>");
            
       
            return sbReturn;
        }

        /// <summary>
        /// Returns an empty builder, so callers get no extra script from this member.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbReturn = new StringBuilder();
            return sbReturn;
        }


        /// <summary>
        /// An empty name is returned.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }


        public override string ZhengShuType()
        {
            return "0";
        }
    
        /// <summary>
        /// 检查CA厂商用户的Pin码（待用户输入的证书口令）
        /// </summary>
        /// <param name="userPlugPin"></param>
        /// <returns></returns>
        public override int CheckUserPin(string userPlugPin)
        {

            try
            {
                // The control is placed on a new form between BeginInit and EndInit so it is
                // initialised before its method is called. The result is 1 only when the control
                // reports exactly 1, 0 for any other value and 2 on an exception.
                AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form frmTest = new System.Windows.Forms.Form();
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).BeginInit();
                frmTest.Controls.Add(axDocEdit);
                ((System.ComponentModel.ISupportInitialize)(axDocEdit)).EndInit();
                // The first argument 1 and the empty third argument are fixed; only the PIN
                // varies.
                if (axDocEdit.CheckUserPin(1, userPlugPin, "") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception er)
            {

                WriteLog(LogLevel.Error, "【CA厂商】验证用户PIN码出错" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);
                return 2;//2：出现异常
            }

        }

        public override string GetDeviceNum()
        {
            try
            {
                // Uses the same hosting steps as CheckUserPin, but the control is disposed once
                // the serial has been read.
                AxOCXTOCHENLib.AxOcxToChen OCXToChen = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(OCXToChen)).BeginInit();
                System.Windows.Forms.Form frmTest = new System.Windows.Forms.Form();
                frmTest.Controls.Add(OCXToChen);
                ((System.ComponentModel.ISupportInitialize)(OCXToChen)).EndInit();
                // ReadSerial is called with a fixed 4, and a null result is turned into an empty
                // string below.
                string serial = OCXToChen.ReadSerial(4);
                ((System.ComponentModel.Component)(OCXToChen)).Dispose();
                if (serial == null)
                {
                    serial = "";
                }
                return serial;

               
            }
            catch (Exception er)
            {
                WriteLog(LogLevel.Error, "【读取KEY序列号】" + er.Message + Environment.NewLine + "【堆栈】" + er.StackTrace);

                // Unlike the other members, the exception is logged and then rethrown, so callers
                // must handle it themselves.
                throw;
            }
        }

        public override int GetCerType()
        {
            return 1;
        }


    }
}
