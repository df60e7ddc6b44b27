/*
 * Wraps an ActiveX crypto control as a CommonCA driver. CAInit creates one control inside a hidden
 * Form, and the certificate, signing, verification and envelope-encryption methods then call the
 * control's methods by name through reflection. Failures are logged and turned into "" or "0"
 * rather than thrown; GetDeviceNum is the exception and rethrows. Istrue and Istrue1 hold the
 * results of selecting the signing and encryption certificates: CertInit fills both, SignData
 * reselects while Istrue is false, and the encrypt and decrypt methods reselect the encryption
 * certificate on every call. CheckUserPin and GetDeviceNum build their own short-lived control,
 * and EpClientJS and EpClientObj emit page script and object tags that repeat the same control
 * calls in a browser.
 */
using AxCryptoKitSDYCCtrlLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.SDYJCA
{
    /// <summary>
    /// SDYJCA实现
    /// </summary>
    class SDYJCAImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID; both entries are empty strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// Boolean result of SelectCertificate. It is reset to false by CAInit and CAClose, and
        /// SignData selects the signing certificate again while it is false.
        /// </summary>
        bool Istrue;
        /// <summary>
        /// String result of SelectEncryptCertificate. It is overwritten each time the encryption
        /// certificate is selected and cleared by CAInit and CAClose.
        /// </summary>
        string Istrue1;
        /// <summary>
        /// Form the control is added to in CAInit, kept in a field so the host lives as long as the
        /// shared control.
        /// </summary>
        Form form1;
        /// <summary>
        /// Shared control instance for the instance methods. It is null before CAInit and after
        /// CAClose, so calls made then throw NullReferenceException, which each method's catch logs
        /// before returning its default value.
        /// </summary>
        AxCryptoKitSDYCCtrl CryptoAgent;

        #region 最重要的二个方法
        /// <summary>
        /// 类型号， 要与服务器DES文件EpointCA.Des对应
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 280;
        }
        /// <summary>
        /// 提供URL安装时调用
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }
        #endregion

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            // Returns 1 on success and 0 after logging an exception. The CAType argument is not
            // read.
            try
            {
                // Clearing the cached selection state means a re-initialised driver selects the
                // signing certificate again on the next SignData.
                Istrue = false;
                Istrue1 = "";
                // The control is created, BeginInit runs, the control is added to the Form, and
                // only then EndInit completes initialisation inside that container.
                CryptoAgent = new AxCryptoKitSDYCCtrl();
                (this.CryptoAgent as System.ComponentModel.ISupportInitialize).BeginInit();
                form1 = new Form();
                form1.Controls.Add(CryptoAgent);
                (this.CryptoAgent as System.ComponentModel.ISupportInitialize).EndInit();
                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        #region 一大堆方法

        /// <summary>
        /// Only drops references; instance methods that use CryptoAgent fail, and return their
        /// defaults, until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false; Istrue1 = "";
            form1 = null;
        }


        /// <summary>
        /// Selects both certificates, passing three empty strings each time. The parameters are not
        /// read, and 1 is returned even when SelectCertificate yields false; only an exception
        /// gives 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // InvokeMember with BindingFlags.InvokeMethod calls the named control method at
                // run time, and Convert.ToBoolean turns the returned object into a bool.
                Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                return 1;

            }

            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA证书初始化异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                // Unlike the other methods, a failure here also shows a modal message box with the
                // same text, which blocks until the user closes it.
                MessageBox.Show("SDYJCA证书初始化异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // GetSignCertInfo takes a field name and returns that field of the signing
                // certificate; here it is the serial number.
                object strKeyContainer = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" });
                // A null return makes ToString throw, and the catch below returns ""; an empty
                // string also leads to "".
                if (!string.IsNullOrEmpty(strKeyContainer.ToString()))
                {
                    return strKeyContainer.ToString();
                }
                else
                {
                    return "";
                }

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Takes the part after the first '@'. For example, "abc@Unit@x" gives "Unit". If
                // there is no '@', index 1 throws IndexOutOfRangeException, which is logged and
                // yields "".
                string Name = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" }).ToString().Split('@')[1];
                return Name;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        public override string GetCertValidDate()
        {
            try
            {

                // The "CertTimeOut" field is returned as the control's raw text, unparsed.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeOut" }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {

                // The result is the raw issuer DN text of the signing certificate; any exception
                // yields "".
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();


            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // "CertContent" of the signing certificate, the same field the page script stores
                // as PublicKey.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Selects the certificate lazily when CertInit was skipped or its selection
                // returned false. The new result is not checked, so a failed selection shows up
                // only as an exception or as whatever SignMsgPKCS7 returns.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                // Only strData is passed; nDigest does not reach the control.
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData }).ToString();
            }
            catch (Exception ex)
            {
                // The log entry includes the full data that was being signed.
                WriteLog(CABase.LogLevel.Error, "SDYJCA签名异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only StrDs is given to the attached-signature check. True gives "1" and false
                // gives "0", and the catch also returns "0", so a caller sees a failed check and
                // an exception the same way.
                if (true == Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs })))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA验签异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// No server-side check is made here; the result is "0" for every input.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "0";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the encryption certificate's content, which GetEncryptSK uses as the
                // recipient certificate for the hardware-key branch.
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string rtnStr;

            // A file at strCertPath selects a soft certificate; otherwise the encryption
            // certificate on the hardware key is used. File.Exists is false for null or empty
            // paths, so those take the key branch.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSDYJCA使用软证书加密");
                // Removes the PEM header and footer and, on the next line, all CR and LF
                // characters. For example, "-----BEGIN CERTIFICATE-----\r\nABC\r\nDEF\r\n-----END
                // CERTIFICATE-----" becomes "ABCDEF", a single base64 line.
                string myCer = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                myCer = myCer.Replace("\r", ""); myCer = myCer.Replace("\n", "");

                try
                {
                    rtnStr = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, myCer }).ToString();
                    return rtnStr;
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "SDYJCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tSDYJCA使用CA锁加密");
                try
                {
                    // Selects the encryption certificate again before reading it, so this branch
                    // does not depend on CertInit having run.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                    // GetCertEncrypt catches its own errors and returns "", so an unreadable
                    // certificate passes "" into EncryptMsgCMSEnvelopeEx rather than reaching this
                    // catch.
                    rtnStr = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, GetCertEncrypt() }).ToString();
                    return rtnStr;
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "SDYJCA读Key加密异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Selects the encryption certificate first so the envelope is opened with that
                // key, whether or not CertInit ran.
                Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();

                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData }).ToString();

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA数据解密异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #endregion

        #region 二大JS
        /// <summary>
        /// WEB上需要使用的JavaScript
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds page script line by line. It defines EpClientObj prototype methods on EpCaObj
            // that call the object with id CryptoAgent, and relies on $$, ThrowEx and EpCaObj
            // being defined by the page. "[PID]" is emitted literally inside the element ids.
            StringBuilder script = new StringBuilder();

            // Page-side counterparts of Istrue and Istrue1; their initial values make SignInit and
            // EncryInit select a certificate only once per page load.
            script.AppendLine("var istrue = false;var istrue1= '';");
            // Selection happens only while istrue is false; if it still fails, ThrowEx is raised
            // so callers' catch blocks report it.
            script.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
            // Same pattern for the encryption certificate, with an empty string standing for "not
            // selected".
            script.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
            // Any failure from either selection is replaced by one generic message about the
            // browser, the key and the driver.
            script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();EncryInit();return true; }catch(ex){ThrowEx('请使用IE浏览器，插入激活CA锁并确保驱动已正确安装！');}}");
            script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber');$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            // The unit name comes from getComName below, not from a single control field.
            script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = getComName();$$('[PID]CN').value=cn; return cn;}catch(ex){ThrowEx('读取使用者名称出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('CryptoAgent').GetDevKeyNumInfo();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Clears the CK field and returns an empty string without asking the control.
            script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Reads from the KG_HADR_FACE object that EpClientObj emits.
            script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = $$('KG_HADR_FACE').ReadSignature();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Stores the original data and the signature in hidden fields; an undefined result
            // from the control becomes ''.
            script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit();var rtn = $$('CryptoAgent').SignMsgPKCS7(OrgData);if(rtn == undefined) rtn = '';$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // As in DataVerify, only the signature value is passed to the control.
            script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('CryptoAgent').VerifyMsgSignaturePKCS7Attached(SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Selects the encryption certificate and envelopes the data to that same certificate.
            script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();var cert = $$('CryptoAgent').GetEncryptCertInfo('CertContent');return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{EncryInit(); var rtn = $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData);if(rtn == undefined) rtn = '';return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：');}}");
            script.AppendLine("EpCaObj.prototype.Bfjg = function () {return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}");
            // Empty or null input gives 0 without calling the control, and a truthy verifyPIN
            // result gives 1. CheckUserPin in C# instead returns 0 when verifyPIN yields 0.
            script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {try{if(pwd==''|| pwd == null){ return 0;}var rtn = $$('CryptoAgent').verifyPIN(pwd);if(rtn){return 1;}return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // Reads the issuer and subject DNs and extracts a name only when the issuer contains a
            // fixed marker; otherwise it returns ''. With '|', "CN=a@XUnit|b" gives "XUnit", then
            // "Unit" after substr(1); without '|', "CN=a@Unit" gives "Unit". If both DNs are empty
            // it returns undefined, and on error it shows GetLastErrorDesc in an alert.
            script.AppendLine("function getComName() { try { var CompanyName=''; var CompanyName1=''; var SubjectDN=''; var InfoContent = $$('CryptoAgent').GetSignCertInfo('IssuerDN'); var InfoContentDN = $$('CryptoAgent').GetSignCertInfo('SubjectDN'); if(!InfoContent&&!InfoContentDN) { return; } if( InfoContent.indexOf('CFCA')!=-1) { if(InfoContentDN.indexOf('|') != -1) { SubjectDN = InfoContentDN.split('@') ; CompanyName1 = SubjectDN[1]; CompanyName1 = CompanyName1.split('|')[0]; CompanyName = CompanyName1.substr(1); } else { SubjectDN = InfoContentDN.split('@') ; CompanyName = SubjectDN[1]; }}return CompanyName;}catch(e){ var errorDesc = $$('CryptoAgent').GetLastErrorDesc();alert(errorDesc);}}");

            return script;
        }

        /// <summary>
        ///  WEB页面上需要新增的非XHTML控件（如涉及layout布局控件）
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Three zero-sized object tags whose ids, CryptoAgent, pObj and KG_HADR_FACE, are the
            // names the script looks up through $$.
            StringBuilder script = new StringBuilder();
            script.AppendLine("<object classid='clsid:E26F6F19-7CA8-4992-9BAA-040899E1C474' width='0' height='0' id='CryptoAgent' ></object>");
            script.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            script.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");
            return script;
        }

        #endregion
        /// <summary>
        /// 返回签章script控件的名字
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // No control name is supplied.
            return "";
        }

        /// <summary>
        /// Web页面放入签章可用的JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so nothing is added to the page.
            StringBuilder script = new StringBuilder();
            return script;
        }

        public override string ZhengShuType()
        {
            // Fixed value for every call.
            return "2";
        }

        /// <summary>
        /// 校验用户PIN码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns>0:正确；1：错误； 2：异常 </returns>
        public override int CheckUserPin(string strPwd)
        {
            // Uses its own local control and Form, which shadow the fields, so PIN checking works
            // without CAInit. It returns 0 when verifyPIN returns 0, 1 for any other value, and 2
            // after an exception.
            AxCryptoKitSDYCCtrl CryptoAgent = null;
            Form Form1 = null;

            try
            {
                CryptoAgent = new AxCryptoKitSDYCCtrl();
                (CryptoAgent as ISupportInitialize).BeginInit();
                Form1 = new Form();
                Form1.Controls.Add(CryptoAgent);
                (CryptoAgent as ISupportInitialize).EndInit();
                //校验PIN
                int pinResult = CryptoAgent.verifyPIN(strPwd);
                if (0 == pinResult) return 0;
                return 1;

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA驱动密码校验失败：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // Closes the temporary Form on success and on failure alike, then clears the local
                // reference.
                if (Form1 != null)
                {
                    Form1.Close();
                    Form1 = null;
                }

                CryptoAgent = null;
            }
        }

        /// <summary>
        /// 获取CA锁硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Same self-contained control setup as CheckUserPin, independent of the shared
            // instance.
            AxCryptoKitSDYCCtrl CryptoAgent = null;
            Form Form1 = null;
            try
            {
                CryptoAgent = new AxCryptoKitSDYCCtrl();
                (CryptoAgent as ISupportInitialize).BeginInit();
                Form1 = new Form();
                Form1.Controls.Add(CryptoAgent);
                (CryptoAgent as ISupportInitialize).EndInit();

                string rtnStr = CryptoAgent.GetDevKeyNumInfo();
                // The control is disposed right after reading, before the null check and the
                // return.
                CryptoAgent.Dispose();
                // A null device number becomes "", so callers get a string on success.
                if (rtnStr == null) rtnStr = "";
                return rtnStr;

            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SDYJCA读取硬件介质号异常：" + ex.Message + Environment.NewLine + "SDYJCA错误堆栈为：" + ex.StackTrace);
                // Unlike the other readers here, the error propagates to the caller after it is
                // logged.
                throw ex;
            }
            finally
            {
                if (Form1 != null)
                {
                    Form1.Close();
                    Form1 = null;
                }

                CryptoAgent = null;
            }
        }


        /// <summary>
        /// 获取CA证书类型
        /// </summary>
        /// <returns>1个人 2单位 3服务器 -1未知类型 </returns>
        public override int GetCerType()
        {
            // Fixed result; per the return doc above, 1 means a personal certificate.
            return 1;
        }



        /// <summary>
        /// 要根证书验证时打开此项
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Fixed false, so no root-certificate check is requested.
            return false;
        }
        /// <summary>
        /// 测试签名验签数据
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a fixed set of test values: the original data, a certificate and a signature
            // value, keyed by the Chinese labels. Callers must look them up by those exact
            // strings.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIC+DCCAp2gAwIBAgIUb9WKT0f3ceWVEIEOo4pkdbeiFuAwDAYIKoEcz1UBg3UFADCBgDELMAkGA1UEBhMCQ04xLTArBgNVBAoMJOmdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuDERMA8GA1UECwwIQ0HkuK3lv4MxLzAtBgNVBAMMJumdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuENBMB4XDTE5MDgyOTA1NTk0OVoXDTIwMDgyODA1NTk0OVowgbMxETAPBgNVBAsMCENB5Lit5b+DMS0wKwYDVQQKDCTpnZLlspvnpo/ojrHmmJPpgJrova/ku7bmnInpmZDlhazlj7gxNTAzBgNVBAsMLEFJRDrkvIHkuJrmtYvor5Xlia/plIHkuINAMzcwMjExMTk1MDAxMDMwMDA3MRgwFgYDVQQLDA9PSUQ6NTY0NDI4MDQtNSAxHjAcBgNVBAMMFeS8geS4mua1i+ivleWJr+mUgeS4gzBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABGwhlq5htrviNA9GgbTbKLOKtIM6iUTSpbWsxh60DMtllhl93d39mVx5c15fzDn+GoSjICUrkH3pWeTTbJRif/Ojgb0wgbowHQYDVR0OBBYEFFtZUajzSqj7dgEpp5AIneOsc1fhMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMBYGA1UdJQEB/wQMMAoGCCsGAQUFBwMIMGkGA1UdHwEB/wRfMF0wW6BZoFeGVWh0dHA6Ly90b3BjYS5pdHJ1cy5jb20uY24vcHVibGljL2l0cnVzY3JsP0NBPTdDOUY0QUYzRTM3RDU2RTdGREFBREQyQkVDOTQ3MDEwODE1NkNCN0QwDAYIKoEcz1UBg3UFAANHADBEAiBQ1Ux1UbA3rWr7XaTOQcvRK1/hHWg26yIFhMdnNVyGMgIgK+Hk6Dea3HhqAi3LREVfNnaoJ67j9Jg4DLouNmVKZ88=");
            dic.Add("数据签名值", "MIIESwYKKoEcz1UGAQQCAqCCBDswggQ3AgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYEBE1RPT2gggL8MIIC+DCCAp2gAwIBAgIUb9WKT0f3ceWVEIEOo4pkdbeiFuAwDAYIKoEcz1UBg3UFADCBgDELMAkGA1UEBhMCQ04xLTArBgNVBAoMJOmdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuDERMA8GA1UECwwIQ0HkuK3lv4MxLzAtBgNVBAMMJumdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuENBMB4XDTE5MDgyOTA1NTk0OVoXDTIwMDgyODA1NTk0OVowgbMxETAPBgNVBAsMCENB5Lit5b+DMS0wKwYDVQQKDCTpnZLlspvnpo/ojrHmmJPpgJrova/ku7bmnInpmZDlhazlj7gxNTAzBgNVBAsMLEFJRDrkvIHkuJrmtYvor5Xlia/plIHkuINAMzcwMjExMTk1MDAxMDMwMDA3MRgwFgYDVQQLDA9PSUQ6NTY0NDI4MDQtNSAxHjAcBgNVBAMMFeS8geS4mua1i+ivleWJr+mUgeS4gzBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABGwhlq5htrviNA9GgbTbKLOKtIM6iUTSpbWsxh60DMtllhl93d39mVx5c15fzDn+GoSjICUrkH3pWeTTbJRif/Ojgb0wgbowHQYDVR0OBBYEFFtZUajzSqj7dgEpp5AIneOsc1fhMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMBYGA1UdJQEB/wQMMAoGCCsGAQUFBwMIMGkGA1UdHwEB/wRfMF0wW6BZoFeGVWh0dHA6Ly90b3BjYS5pdHJ1cy5jb20uY24vcHVibGljL2l0cnVzY3JsP0NBPTdDOUY0QUYzRTM3RDU2RTdGREFBREQyQkVDOTQ3MDEwODE1NkNCN0QwDAYIKoEcz1UBg3UFAANHADBEAiBQ1Ux1UbA3rWr7XaTOQcvRK1/hHWg26yIFhMdnNVyGMgIgK+Hk6Dea3HhqAi3LREVfNnaoJ67j9Jg4DLouNmVKZ88xggEKMIIBBgIBATCBmTCBgDELMAkGA1UEBhMCQ04xLTArBgNVBAoMJOmdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuDERMA8GA1UECwwIQ0HkuK3lv4MxLzAtBgNVBAMMJumdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuENBAhRv1YpPR/dx5ZUQgQ6jimR1t6IW4DAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEgwRgIhAOqHvZhsYjC1VGn33MJznX2UPYtC2OkQ15uVAqD89459AiEA9udadq4gu0VwrWlbqM4rY1lBvLXno4oh4Lcm3w+FLQI=");
            return dic;
        }

    }
}
