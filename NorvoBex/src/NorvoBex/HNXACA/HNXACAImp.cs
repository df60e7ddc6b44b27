/*
 * Wraps a COM signing control behind the CommonCA interface. The control is created from a fixed
 * CLSID and driven only through late-bound reflection calls. CAInit stores the control instance in
 * TCSafeTool, and every other server-side method reads that field; CAClose clears it. After that,
 * calls fail into their catch blocks, except DataVerifyOnServer, which recreates the control on
 * demand. Each wrapper turns the control's result into a string or a 1/0 status, logs any
 * exception through WriteLog, and returns an empty or failure value instead of throwing.
 * EpClientObj and EpClientJS emit the browser-side markup and script that reach the same control
 * through an element with id TCSafeTool.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.IO;

namespace NorvoBex.HNXACA
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
     [Obsolete("作废，具体咨询CA组")]
    class HNXACAImp:CommonCA
    {

        /// <summary>
        /// Holds the COM control created by CAInit. It is typed as object, so every call goes
        /// through Type.InvokeMember with a member name string. Calling any wrapper while it is
        /// null raises a NullReferenceException, which that wrapper's catch logs and then returns
        /// its failure value.
        /// </summary>
        private Object TCSafeTool;
        /// <summary>
        /// GetProgID hands this same array instance to callers, so any change made through the
        /// returned reference shows up on later calls.
        /// </summary>
        string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "TCSAFETOOL.TCSafeToolCtrl.1" };
        
        /// <summary>
        /// Returns a fixed identifier for this implementation without touching the control.
        /// </summary>
        public override int CAType()
        {
            return 23;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The CAType argument is not used. The control is created from its CLSID, and the result
        /// is 1 on success or 0 when the type cannot be resolved or instantiated, with the
        /// exception logged.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type tf = Type.GetTypeFromCLSID(new Guid("322EC89B-8138-51F2-B324-8dd4C0CFA46E"));
                TCSafeTool = Activator.CreateInstance(tf);
                return 1;

            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA驱动初始化异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the reference and does not call into the control; later wrappers other than
        /// DataVerifyOnServer will fail and return their failure values until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            TCSafeTool = null;
        }

        /// <summary>
        /// All three arguments are ignored. The control's InitClientCert is called with no
        /// arguments, and its status code is inverted into this API's convention: a control result
        /// of 0 becomes 1 here, and any other result or an exception becomes 0.
        /// </summary>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {

            try
            {
                if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("InitClientCert", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new Object[0])) == 0)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA证书初始化异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        
        /// <summary>
        /// Returns the control's ClientSignCertSN result as text, or an empty string if the call
        /// throws.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return TCSafeTool.GetType().InvokeMember("ClientSignCertSN", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA证书获取序列号异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                return "";
            }
            
        }

        /// <summary>
        /// Pulls the OU value out of the subject string. For "CN=a,OU=Sales,O=b", nStart is 5 and
        /// nStop is 13, so Substring(8, 5) yields "Sales". If there is no "OU=", IndexOf receives
        /// -1 and throws. If OU is the last component and no comma follows, the substring length is
        /// negative. Both cases land in the catch and return an empty string.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string DN = TCSafeTool.GetType().InvokeMember("CertSubject", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null).ToString();
                int nStart = DN.IndexOf("OU=");
                int nStop = DN.IndexOf(",", nStart, DN.Length - nStart);
                return DN.Substring(nStart + 3, nStop - nStart - 3);
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA证书获取单位名称异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns whatever text the control's CertNotAffter member produces, with no date parsing
        /// here.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return TCSafeTool.GetType().InvokeMember("CertNotAffter", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not used; the full subject string from CertSubject is returned, the same
        /// source GetCertUnitName parses.
        /// </summary>
        public override string GetCertDN(String WhichDN)
        {
            try
            {
                return TCSafeTool.GetType().InvokeMember("CertSubject", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the control's ClientSignCert output as a string, or an empty string on any
        /// exception.
        /// </summary>
        public override string GetCertConext()
        {
            
            try
            {
                return TCSafeTool.GetType().InvokeMember("ClientSignCert", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null).ToString();

            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// nDigest is not passed to the control; only strData goes to DetachedSignData. On failure
        /// the log entry includes the data that was to be signed.
        /// </summary>
        public override string SignData(String strData, Int16 nDigest)
        {
            try
            {
                return TCSafeTool.GetType().InvokeMember("DetachedSignData", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new Object[] { strData }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA签名异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
            
        }

        /// <summary>
        /// Only strOrgData and StrDs reach the control. strCer, nDigest, strAddress, intPort and
        /// intSerVerify are ignored, although strCer appears in the error log.
        /// </summary>
        public override string DataVerify(String strOrgData, String strCer, String StrDs, Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                String nRet = TCSafeTool.GetType().InvokeMember("VerifyDetachedSign", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new Object[] { strOrgData, StrDs }).ToString();
                // The control reports success as "0", so this maps it to "1" for success and "0"
                // for anything else.
                if (nRet == "0")
                    return "1";
                return "0";

            }
            catch (Exception e)
            {  
                WriteLog(LogLevel.Error, "HNXACA验签异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
            
        }

        /// <summary>
        /// Unlike DataVerify, this method returns "0" when the control reports "0" and "1"
        /// otherwise, including when an exception is caught. Cer is not passed to the control.
        /// </summary>
        public override string DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            try
            {


                // Creates the control lazily from the same CLSID as CAInit, so this method also
                // works when CAInit was never called or CAClose ran. The new instance is kept in
                // the field for later calls.
                if (TCSafeTool == null)
                {
                    Type tf = Type.GetTypeFromCLSID(new Guid("322EC89B-8138-51F2-B324-8dd4C0CFA46E"));
                    TCSafeTool = Activator.CreateInstance(tf);
                }
                String nRet = TCSafeTool.GetType().InvokeMember("VerifyDetachedSign", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new Object[] { OrgDate, Ds }).ToString();
                if (nRet == "0")
                    return "0";
                return "1";

            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA服务器验签异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Returns the control's ClientEncCert output as a string, or an empty string on failure.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return TCSafeTool.GetType().InvokeMember("ClientEncCert", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, null).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                return "";
            }
            
        }

        /// <summary>
        /// Picks the encryption source by whether strCertPath names an existing file. If it does,
        /// the certificate in that file is loaded into the control and encryption uses mode 2.
        /// Otherwise the control's own certificate is used with mode 1.
        /// </summary>
        public override string GetEncryptSK(String strData, String strCertPath)
        {
            //是不是软证书进来的
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("	HNXACA使用软证书加密");
                // Strips the PEM header and footer lines and every CR and LF, leaving only the
                // Base64 body as one continuous string, which InitServerCert receives.
                string strTemp = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strTemp = strTemp.Replace("\r", "");
                strTemp = strTemp.Replace("\n", "");
                try
                {

                    // Encryption runs only when InitServerCert returns 0; any other status yields
                    // an empty string without calling SOF_PubKeyEncrypt.
                    if (Convert.ToInt32(TCSafeTool.GetType().InvokeMember("InitServerCert", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new Object[] { "", strTemp })) == 0)
                    {   //调用加密 并返回加密结果
                        return TCSafeTool.GetType().InvokeMember("SOF_PubKeyEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new Object[] { strData, 2 }).ToString();
                    }
                    else
                    {
                        return "";
                    }
                    

                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "HNXACA证书公钥加密异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("	HNXACA使用CA锁加密");
                // No certificate is loaded here; SOF_PubKeyEncrypt relies on whatever certificate
                // state the control already has.
                try
                {

                    //调用加密 并返回加密结果
                    return TCSafeTool.GetType().InvokeMember("SOF_PubKeyEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new Object[] { strData, 1 }).ToString();

                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "HNXACA读Key加密异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// Passes strData straight to SOF_PriKeyDecrypt and returns its text, or an empty string if
        /// the call throws.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return TCSafeTool.GetType().InvokeMember("SOF_PriKeyDecrypt", System.Reflection.BindingFlags.InvokeMethod, null, TCSafeTool, new Object[] { strData }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "HNXACA数据解密异常：" + e.Message + Environment.NewLine + "HNXACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds JavaScript that adds methods to EpCaObj.prototype, each calling the element found
        /// by $$('TCSafeTool') and turning exceptions into ThrowEx messages. The two branches
        /// define the same method names. The non-custom branch also copies results into elements
        /// whose ids contain the [PID] token, while the custom-layout branch only returns the
        /// values.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            if (UseCustomLayOut)
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var nRet=$$('TCSafeTool').InitClientCert();return nRet==0; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('TCSafeTool').ClientSignCertSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Mirrors GetCertUnitName in script: it takes the subject from "OU=" onward and
                // returns the text between the three-character prefix and the first comma.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var temp=$$('TCSafeTool').CertSubject();var start=temp.indexOf('OU=');var temp2=temp.substring(start,temp.length);var stop=temp2.indexOf(',');return temp2.substring(3,stop); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return $$('TCSafeTool').ClientSignCert(); }catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('TCSafeTool').ClientEncCert(); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('TCSafeTool').GetKeySN(); }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var cert= $$('TCSafeTool').ClientEncCert(); return $$('TCSafeTool').SOF_GetCertInfoByOid( cert, '2.13.7.2')}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1); }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('TCSafeTool').CertNotAffter(); }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('TCSafeTool').DetachedSignData(OrgData); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('TCSafeTool').VerifyDetachedSign(OrgData,SinInfo) == 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                // Encrypt and Decrypt call InitClientCert first in the page, so they do not depend
                // on an earlier InitClientCert call from the caller.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('TCSafeTool').InitClientCert();return $$('TCSafeTool').SOF_PubKeyEncrypt(OrgData,1); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').InitClientCert();return $$('TCSafeTool').SOF_PriKeyDecrypt(JiaMiData)}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('TCSafeTool').CertSubject();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(21, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // ReadSealInfo reads signatures from the pObj element. With xh equal to -1 it
                // collects every signature; otherwise it collects only index xh. Each entry is
                // written as "position-name@@@data|||", and the final three characters are trimmed
                // only when the total length exceeds 10.
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            else
            {
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var nRet=$$('TCSafeTool').InitClientCert();return nRet==0; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Same as the custom-layout version, but the serial number is also stored in the
                // element whose id is [PID]SN.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('TCSafeTool').ClientSignCertSN();$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var temp=$$('TCSafeTool').CertSubject();var start=temp.indexOf('OU=');var temp2=temp.substring(start,temp.length);var stop=temp2.indexOf(',');var rtn= temp2.substring(3,stop);$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('TCSafeTool').ClientSignCert(); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('TCSafeTool').ClientEncCert(); $$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('TCSafeTool').GetKeySN(); $$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var cert= $$('TCSafeTool').ClientEncCert(); var rtn = $$('TCSafeTool').SOF_GetCertInfoByOid( cert, '2.13.7.2');$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn=  $$('TCSafeTool').CertNotAffter(); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Records both the original data and the signature value in page elements so they
                // are submitted alongside each other.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn = $$('TCSafeTool').DetachedSignData(OrgData);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('TCSafeTool').VerifyDetachedSign(OrgData,SinInfo) == 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ $$('TCSafeTool').InitClientCert();return $$('TCSafeTool').SOF_PubKeyEncrypt(OrgData,1); }catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('TCSafeTool').InitClientCert();return $$('TCSafeTool').SOF_PriKeyDecrypt(JiaMiData)}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('TCSafeTool').CertSubject();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(21, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            return sb;
        }

        /// <summary>
        /// Emits two zero-size object tags with ids TCSafeTool and pObj. These are the ids that the
        /// script from EpClientJS looks up with $$, so both outputs must be placed on the same
        /// page.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:322EC89B-8138-51F2-B324-8dd4C0CFA46E' height='0' width='0' id='TCSafeTool'></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            return sb;
        }

        /// <summary>
        /// Returns an empty builder; this implementation contributes no extra script through this
        /// hook.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// Returns an empty name, so no ActiveX package name is supplied for this implementation.
        /// </summary>
        public override String EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Returns a fixed value with no call into the control.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// strPwd is ignored and a fixed 2 is returned on the server side; the page-side CheckPin
        /// script instead calls the iWebOA element.
        /// </summary>
        public override int CheckUserPin(String strPwd)
        {
            return 2;
        }
        /// <summary>
        /// Returns a constant 1 regardless of which certificate is loaded.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
