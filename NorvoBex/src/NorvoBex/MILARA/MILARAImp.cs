/*
 * Adapts an ActiveX cryptography control to the CommonCA driver contract, both inside the .NET
 * process and in the browser through generated script and object tags. CAInit creates the shared
 * control instance, and CAClose drops it. CertInit, the certificate getters, SignData, DataVerify,
 * GetEncryptSK and GetDecryptSK all call that instance. GetDeviceNum builds a temporary control of
 * its own, and DataVerifyOnServer calls a native library instead. Two integer fields remember
 * whether the signing and encryption certificates have been selected, so repeated calls can skip
 * selection. Most members catch their exceptions, log them, and return an empty string, 0 or "1"
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;   
using System.Web;
using System.Runtime.InteropServices;
using static NorvoBex.CABase;

namespace NorvoBex.MILARA
{
    class MILARAImp : CommonCA
    {
        /// <summary>
        /// Shared control instance: null until CAInit succeeds and null again after CAClose.
        /// Members that use it while it is null throw NullReferenceException, which their catch
        /// blocks log and turn into an empty or failure result.
        /// </summary>
        private AxCryptoKitQDGCtrlLib.AxCryptoKitQDGCtrl CryptoAgent;
        /// <summary>
        /// Result of the last SelectCertificate call. 0 means no signing certificate is selected
        /// yet, so CertInit and SignData call SelectCertificate again; any non-zero value skips the
        /// call.
        /// </summary>
        private int  Istrue=0;
        /// <summary>
        /// Plays the same role as Istrue for the encryption certificate. CertInit selects only
        /// while it is 0, but GetEncryptSK and GetDecryptSK select again regardless and overwrite
        /// it.
        /// </summary>
        private int  Istrue1=0;
        /// <summary>
        /// Two empty program IDs, returned unchanged by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// Native verification entry called by DataVerifyOnServer, so that path needs the native
        /// library but not the control. A library that cannot be loaded raises an exception, which
        /// DataVerifyOnServer catches.
        /// </summary>
        [DllImport("SADK.Standard.x86.dll", EntryPoint = "VerifyDataSignature_PKCS1")]
        public static extern int VerifyDataSignature_PKCS1(string strAlgorithm, byte[] pbySourceData, int nSourceSize, string strBase64CertContent, string strHashAlg, string strBase64PKCS1Signature);

        /// <summary>
        /// 标识驱动类型的int
        /// </summary>
        /// <returns>驱动类型</returns>
        public override int CAType()
        {
            return 246;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 初始化驱动
        /// </summary>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // The control is sited on a new, never-shown Form between BeginInit and EndInit so
            // that the wrapped ActiveX control gets created. The Form is not stored in a field.
            // Returns 1 on success and 0 after logging any exception; CAInit must succeed before
            // the members that use CryptoAgent can work.
            try
            {

                CryptoAgent = new AxCryptoKitQDGCtrlLib.AxCryptoKitQDGCtrl();

                Form ccc = new System.Windows.Forms.Form();
                System.ComponentModel.ISupportInitialize ss = (System.ComponentModel.ISupportInitialize)CryptoAgent;
                ss.BeginInit();
                ccc.Controls.Add(CryptoAgent);
                ss.EndInit();
                return 1;
            }
            catch (Exception exp)
            {
                ShowLog("MILARA驱动初始化异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Drops the reference and clears the selection results; the hosting form is not closed here.
            CryptoAgent = null;
            Istrue = 0;
            Istrue1 = 0;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            // Selects each certificate only while its flag is still 0, so repeated calls do not
            // select again. The method returns 1 whenever no exception occurs, whatever values the
            // selection calls returned.
            try
            {
                if (Istrue==0)
                {
                    Istrue = CryptoAgent.SelectCertificate("", "", "");
                }
                if (Istrue1==0)
                {
                    Istrue1 = CryptoAgent.SelectEncryptCertificate("", "", "");
                }
                return 1;
            }
            catch(Exception exp)
            {
                ShowLog("MILARA证书初始化异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Does not select a certificate itself; it relies on an earlier CertInit or
                // SignData having done so.
                return CryptoAgent.GetSignCertInfo("SerialNumber");
            }
            catch (Exception exp)
            {
                ShowLog("MILARA证书获取序列号异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                 
                string temp = CryptoAgent.GetSignCertInfo("SubjectCN");

                // Drops the first three characters of the subject CN. A CN shorter than three
                // characters makes Substring throw, and the catch returns "".
                string GetUnitName = temp.Substring(3, temp.Length - 3);
                string SigingCertificateCpDesc = CryptoAgent.GetSignCertInfo("IssuerDN");

                // For these two issuer DNs the unit name becomes the second '@'-separated piece:
                // "abcUser@Unit" turns into "User@Unit" and then "Unit". If such a name has no
                // '@', indexing [1] throws and the method returns "". ClientSignCertCN in the
                // browser script applies the same rule.
                if (SigingCertificateCpDesc == "C=CN, O=China Financial Certification Authority, CN=CFCA TEST SM2 OCA11, " || SigingCertificateCpDesc == "C=CN, O=China Financial Certification Authority, CN=CFCA CS SM2 OCA11, ")
                {
                    GetUnitName= GetUnitName.Split('@')[1];
                }
                return GetUnitName;
            }
            catch (Exception exp)
            {
                ShowLog("MILARA证书获取单位名称异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                    string CertTimeOut = CryptoAgent.GetSignCertInfo("CertTimeOut");
                    // Cuts the last four characters off the control's expiry string, so a
                    // 14-character value keeps its first 10. A value shorter than four characters
                    // throws and yields "". CertYouXiaoQi in the script trims the same way.
                    CertTimeOut = CertTimeOut.Substring(0, CertTimeOut.Length - 4);
                    return CertTimeOut;
            }
            catch (Exception exp)
            {
                ShowLog("MILARA证书获取证书有效期异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }
        
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Reads the issuer DN whatever WhichDN holds, then removes its last two
                // characters. The issuer strings compared in GetCertUnitName end in ", ", which is
                // exactly what this trim drops. Bfjg in the script does the same.
                string CpDesc = CryptoAgent.GetSignCertInfo("IssuerDN");
                CpDesc = CpDesc.Substring(0, CpDesc.Length - 2);
                return CpDesc;
            }
            catch (Exception exp)
            {
                ShowLog("MILARA证书获取证书颁发者异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the signing certificate content as the control reports it; SignCert in
                // the browser script reads the same field.
                return CryptoAgent.GetSignCertInfo("CertContent");
            }
            catch (Exception exp)
            {
                ShowLog("MILARA证书获取签名证书公钥异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData,short nDigest)
        {
            try
            {

                // Selects the signing certificate only if none is selected yet, then signs
                // strData. nDigest is not passed to the control.
                if (Istrue == 0)
                {
                    Istrue = CryptoAgent.SelectCertificate("", "", "");
                }

                return CryptoAgent.SignMsgPKCS1(strData);
            }
            catch (Exception exp)
            {
                ShowLog("MILARA签名异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest,string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The control takes the signature first, then the original text, then the
                // certificate, which is not the order of this method's parameters. A 0 from the
                // control maps to "0"; any other value, or an exception, maps to "1".
                int result = CryptoAgent.VerifyMsgSignaturePKCS1(StrDs, strOrgData, strCer);
                if (result == 0)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception exp)
            {
                ShowLog("MILARA验签异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "1";
            }
        }
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                //Buffer byOrigDataArray
                byte[] byOrigDataArray;
                // The text is encoded as UTF-8 before verification, so the signature must have
                // been made over the same UTF-8 bytes.
                byOrigDataArray = System.Text.Encoding.UTF8.GetBytes(OrgDate);

                //verify data signature
                int nResult;
                // Verifies with SM2 and SM3, passing the certificate and signature as the base64
                // strings that the native parameter names call for. A result of 0 maps to "0" and
                // anything else to "1".
                nResult = VerifyDataSignature_PKCS1("SM2", byOrigDataArray, byOrigDataArray.Length, Cer, "SM3", Ds);
                WriteLog(LogLevel.Error, "nResult:" + nResult.ToString());

                if (nResult == 0)//成功
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception exp)
            {
                // Exceptions, including a native library that fails to load, go through WriteLog
                // rather than ShowLog, and the method reports "1".
                WriteLog(LogLevel.Error, "\r\n==========================我是分隔符=========================\r\nMILARA服务器验签异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return "1";
            }
        }
        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate chosen earlier by CertInit or by an encrypt or
                // decrypt call; nothing is selected here.
                return CryptoAgent.GetEncryptCertInfo("CertContent");
            }
            catch (Exception exp)
            {
                ShowLog("MILARA证书获取加密证书公钥异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return "";
            }

        }
        public override string GetEncryptSK(string strData, string strCertPath)
        {

            string result;
            // A path naming an existing file selects software-certificate encryption. Any other
            // value, including null or an empty string, falls through to the certificate on the
            // key device.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tMILARA使用软证书加密");
                // Strips the PEM header and footer, then every CR and LF, leaving the base64 body
                // on a single line. That single line is what EncryptMsgCMSEnvelopeEx receives as
                // the recipient certificate.
                string temp = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                temp = temp.Replace("\r", "");
                temp = temp.Replace("\n", "");
                try
                {
                    result = CryptoAgent.EncryptMsgCMSEnvelopeEx(strData, temp);
                }
                catch (Exception exp)
                {
                    ShowLog("MILARA证书公钥加密异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                    result = "";
                }
            }
            else
            {
                ShowLog("\tMILARA使用CA锁加密");
                try
                {
                    // Always selects the encryption certificate again, then envelopes the data for
                    // that same certificate's content taken from the device.
                    Istrue1 = CryptoAgent.SelectEncryptCertificate("", "", "");
                    //Encrypt
                    string strTempEncryptingCertConent = CryptoAgent.GetEncryptCertInfo("CertContent");
                    result = CryptoAgent.EncryptMsgCMSEnvelopeEx(strData, strTempEncryptingCertConent);
                }
                catch (Exception exp)
                {
                    ShowLog("MILARA读Key加密异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                    result = "";
                }

            }
            return result;
        }


        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Selects the encryption certificate again before every decryption, overwriting
                // Istrue1. Returns "" on any exception.
                Istrue1 = CryptoAgent.SelectEncryptCertificate("", "", "");
                return CryptoAgent.DecryptMsgCMSEnvelopeEx(strData);
            }
            catch (Exception exp)
            {
                ShowLog("MILARA数据解密异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 客户端执行的javascript语句
        /// </summary>
        /// <returns>客户端执行的javascript语句</returns>
        public override StringBuilder EpClientJS()
        {
            // Builds browser script that mirrors the server members on the client. Each EpCaObj
            // prototype method reaches the page objects through the ids emitted by EpClientObj and
            // copies its result into page fields whose ids carry the [PID] token.
            StringBuilder scriptStr = new StringBuilder();
            scriptStr.AppendLine("var istrue = false;var istrue1= '';var INPUT_BASE64= 0x01;");
            // SignInit treats any falsy selection result as failure. EncryInit fails when the
            // result loosely equals '', which in JavaScript also matches 0.
            scriptStr.AppendLine("function SignInit(){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}");
            scriptStr.AppendLine("function EncryInit(){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}");
            // Selects both certificates. Any exception raised inside is reported through ThrowEx
            // with a single generic message.
            scriptStr.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();EncryInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，插入激活CA锁并确保驱动已正确安装！');}}");//客户端初始化CA驱动
            scriptStr.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber');$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");//读取证书序列号
            scriptStr.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var rtn = cn.substr(3,cn.length-3);var dn = $$('CryptoAgent').GetSignCertInfo('IssuerDN'); if (dn == 'C=CN, O=China Financial Certification Authority, CN=CFCA TEST SM2 OCA11, ' || dn == 'C=CN, O=China Financial Certification Authority, CN=CFCA CS SM2 OCA11, '){rtn = rtn.split('@')[1]; }$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");//读取证书持有者
            scriptStr.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            scriptStr.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            scriptStr.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('CryptoAgent').GetDevKeyNumInfo();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");//读取设备编号
            scriptStr.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = ''; $$('[PID]CK').value=rtn ;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");//读取总线读取使用者密钥标识符
            // Reads the stamp through AlvorioDevTool first and falls back to SMObj when that
            // returns ''.
            scriptStr.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('AlvorioDevTool').Alvorio_GetStampInfo();if(rtn==''){rtn=$$('SMObj').ReadSignature();} return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");//总线读取签章数据
            scriptStr.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');rtn = rtn.substr(0,rtn.length-4);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            scriptStr.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original text, selects the signing certificate again on every call
            // (unlike the server-side SignData), signs, and stores the signature in the DS field.
            scriptStr.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; SignInit(); var rtn = $$('CryptoAgent').SignMsgPKCS1(OrgData); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");//签名
            scriptStr.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var rtn =  $$('CryptoAgent').VerifyMsgSignaturePKCS1(SinInfo,OrgData,SingCerInfo); return rtn;}catch(ex){ThrowEx('数据验签出现异常!');}}");//验签：参数 原文 签名证书数据 签名值
            // Envelopes the data for the device's own encryption certificate, obtained through
            // EncCert; as a side effect, EncCert also fills the EPublicKey field.
            scriptStr.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,this.EncCert());}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");//加密
            scriptStr.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ EncryInit(); var rtn = $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            scriptStr.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn = $$('CryptoAgent').GetSignCertInfo('IssuerDN');rtn = rtn.substr(0,rtn.length-2);return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");//证书颁发机构
            // Returns 2 for an empty PIN without touching the device, 1 when verifyPIN returns
            // exactly true, and 0 otherwise. The server-side CheckUserPin returns 1 every time.
            scriptStr.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ if(pwd==''){return 2;} var rtn = $$('CryptoAgent').verifyPIN(pwd);if(rtn == true){return 1;} return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Walks the seals loaded by pObj: an xh of -1 keeps every seal, while any other value
            // keeps only the seal at that index. Each kept seal adds "index+1-name@@@data|||", and
            // the trailing "|||" is cut when the result is longer than 10 characters, so one seal
            // at index 0 named A gives "1-A@@@" followed by its re-encoded image. A true
            // LoadSignature result or a short result returns ''.
            scriptStr.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

            return scriptStr;
        }

        /// <summary>
        /// 客户端对象
        /// </summary>
        /// <returns>客户端对象</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder scriptStr = new StringBuilder();
            // Emits four zero-size object tags. Their ids are the names EpClientJS looks up with
            // $$, so a changed id here must be changed in the script too.
            scriptStr.AppendLine("<object classid='clsid:E26F6F19-7CA8-4992-9BAA-220899E1C474' width='0' height='0' id='CryptoAgent' ></object>");
            scriptStr.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            scriptStr.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='SMObj' ></object>");
            scriptStr.AppendLine("<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' width='0' height='0' id='AlvorioDevTool' ></object>");
            return scriptStr;
        }

        /// <summary>
        /// 客户端对象
        /// </summary>
        /// <returns>客户端对象</returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 客户端JS对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// 证书类型 1单证书，2双证书(默认)
        /// </summary>
        /// <returns>单证书双证书 1单证书，2双证书</returns>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// 在服务器端解密数据
        /// </summary>
        /// <returns></returns>
        public override string DecryptDataOnServer(string strdata)
        {
            // Always returns an empty string; decryption goes through GetDecryptSK and the device
            // instead.
            return "";
        }

        /// <summary>
        /// 是否需要ROOT权限签名
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int CheckUserPin(string strPwd)
        {
            // Always reports success. PIN verification against the device happens in the
            // browser-side CheckPin.
            return 1;

        }

        public override string GetDeviceNum()
        {
            // Uses its own temporary control and form rather than CryptoAgent, so it works without
            // CAInit and leaves the shared instance untouched. The finally block closes the form
            // whether the read succeeds or fails.
            AxCryptoKitQDGCtrlLib.AxCryptoKitQDGCtrl axCryptoAgent = null;
            Form trueFrm = null;
            try
            {
                axCryptoAgent = new AxCryptoKitQDGCtrlLib.AxCryptoKitQDGCtrl();
                trueFrm = new Form();
                System.ComponentModel.ISupportInitialize ax = (System.ComponentModel.ISupportInitialize)axCryptoAgent;
                ax.BeginInit();
                trueFrm.Controls.Add(axCryptoAgent);
                ax.EndInit();

                string devnum = axCryptoAgent.GetDevKeyNumInfo();
                // A null device number and an empty one both come back as "".
                if (!string.IsNullOrEmpty(devnum))
                {
                    return devnum;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception exp)
            {
                ShowLog("MILARA驱动获取硬件介质号异常：" + exp.Message + Environment.NewLine + "MILARA错误堆栈为：" + exp.StackTrace);
                return "";
            }
            finally
            {
                if (trueFrm!=null)
                {
                    trueFrm.Close();
                    trueFrm = null;
                }
                axCryptoAgent = null;
            }



        }

        public override string CheckCert()
        {
            try
            {
                // Always returns "1".
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a fixed sample of original data, certificate and signature, all as base64
            // constants under the original-text, public-key and signature-value keys. The values
            // do not depend on any inserted device.
            return new Dictionary<string, string>{
                     {"数据原文","MQ=="},
                     { "数据公钥","MIIC+TCCApygAwIBAgIUc/yjk4TIYzMawcfXrqZe5x51MIgwDAYIKoEcz1UBg3UFADCBhzELMAkGA1UEBhMCQ04xKjAoBgNVBAoMIeS4tOayguW4guWFrOWFsei1hOa6kOS6pOaYk+S4reW/gzEeMBwGA1UECwwV572R57uc5L+h5oGv5YyW5Lit5b+DMSwwKgYDVQQDDCPkuLTmsoLluILlhazlhbHotYTmupDkuqTmmJPkuK3lv4NDQTAeFw0xOTEwMjIwODM1MTFaFw0yMDExMTIwMTMyMzhaMIGqMRswGQYJKoZIhvcNAQkBFgx0ZXN0QDE2My5jb20xHjAcBgNVBAsMFee9kee7nOS/oeaBr+WMluS4reW/gzEqMCgGA1UECgwh5Li05rKC5biC5YWs5YWx6LWE5rqQ5Lqk5piT5Lit5b+DMR4wHAYDVQQLDBVJRDo5MTMyMDYyMzM0NjI4NTQ5NkoxHzAdBgNVBAMMFua1i+aVsOeUqOaKleagh+WNleS9jUIwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAARyp0Y0P9A5I/+YtxUOWgumtQA65Mwz4cFjePfTA8MGf8p8mes2G+PkoAN4ZohPVBh6tyoBYIh3ApXx0Dy3Dkp2o4G+MIG7MB0GA1UdDgQWBBRUqOk/gqMFrdCc9gvvKLExkE0Z8jAJBgNVHRMEAjAAMAsGA1UdDwQEAwIGwDAWBgNVHSUBAf8EDDAKBggrBgEFBQcDCDBqBgNVHR8BAf8EYDBeMFygWqBYhlZodHRwOi8vaXRydXNkZW1vLmNvbS9Ub3BDQS9wdWJsaWMvaXRydXNjcmw/Q0E9MDVGOUMyM0ZFQ0ZGNDVFNEM5ODczOEI3OTZBMzBEN0EwMjQ4QjNENDAMBggqgRzPVQGDdQUAA0kAMEYCIQCM6b21oVEyLcEkVmcwv8RkOtLrlw6iN6MS9J1DM5t50wIhAJrEtfoLl8Y6DDvttSIXJ3kEW/SMXrHYSelN/bp1++0X"},
                     { "数据签名值", "MEUCIGXGYmyIR/m5lnAwkhF8fcuHX616yPokhq8DLaj+erpuAiEAlh6ShqTfw2nMKnsK2U22BRjzkHBKtiT358+t5i+OB3Y=" }
                    };
        }
    }
}
