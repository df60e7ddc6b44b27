/*
 * Adapts one kind of certificate device to the CommonCA contract by hosting an ActiveX control on
 * a hidden Windows Form. Most device calls reach that control through reflection by member name.
 * CAInit must run before any method that uses CryptoAgent, and CAClose drops the control again.
 * CertInit and SignData share the Istrue flag, so a successful certificate selection is reused for
 * later signing. Failures are written to the log and turned into an empty string, "0" or 0 rather
 * than thrown, except in GetDeviceNum. The class also produces the browser-side script and object
 * tags that do the same device work in the client page.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Net;
using System.Web;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace NorvoBex.SDJNCA
{
    class SDJNCAImp : CommonCA
    {
        /// <summary>
        /// Holds the result of SelectCertificate converted to bool. CertInit and SignData set it,
        /// and CAInit and CAClose reset it to false; SignData selects again only while it is false.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Holds the string that SelectEncryptCertificate returned, stored by CertInit,
        /// GetEncryptSK and GetDecryptSK.
        /// </summary>
        private string Istrue1;
        /// <summary>
        /// Hidden form that acts as the parent container of the ActiveX control; it is never shown.
        /// </summary>
        private Form form1;
        /// <summary>
        /// Created by CAInit and set to null by CAClose. Before CAInit or after CAClose, every
        /// CryptoAgent.GetType() call throws NullReferenceException, which the calling method's
        /// catch block logs and turns into its failure value.
        /// </summary>
        private AxCryptoKitJNSCtrlLib.AxCryptoKitJNSCtrl CryptoAgent;

        /// <summary>
        /// Native stdcall export whose return value is marshalled from a BSTR. Only GetCertUnitName
        /// calls it, and a missing DLL surfaces there as an exception that is caught.
        /// </summary>
        [DllImport("CryptoKit.JNS.dll", CallingConvention = CallingConvention.StdCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public static extern string GetComName();

        #region 实现ICommonCA接口
        /// <summary>
        /// Returns a fixed type code of 226 to the common layer.
        /// </summary>
        public override int CAType()
        {
            return 226;
        }

        /// <summary>
        /// Two empty entries. GetProgID returns this same array instance each time, so a caller
        /// that changes an element changes it for later calls too.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The CAType argument is not read. The control is created between BeginInit and EndInit
        /// and added to the form before EndInit, so its initialization finishes only once it has a
        /// container. Returns 1 on success, or 0 after logging any exception.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Istrue = false;
                Istrue1 = "";
                CryptoAgent = new AxCryptoKitJNSCtrlLib.AxCryptoKitJNSCtrl();
                ((System.ComponentModel.ISupportInitialize)(this.CryptoAgent)).BeginInit();
                this.form1 = new System.Windows.Forms.Form();
                this.form1.Controls.Add(this.CryptoAgent);
                ((System.ComponentModel.ISupportInitialize)(this.CryptoAgent)).EndInit();
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA驱动初始化异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// Only drops the references; the control is not disposed and the form is not closed. Call
        /// CAInit again before using any device method.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
            form1 = null;
        }

        /// <summary>
        /// The arguments are not read. Both selections are made with three empty strings. Only the
        /// signing selection decides the result: 1 when it converts to true, otherwise 0. If the
        /// control returns something Convert.ToBoolean cannot parse, a FormatException leads to 0.
        /// If SelectEncryptCertificate returns null, the ToString call throws and the result is 0,
        /// even though Istrue may already be true.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                this.Istrue = Convert.ToBoolean(this.CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }));
                this.Istrue1 = this.CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }).ToString();
                if (Istrue)
                    return 1;
                else
                    return 0;

            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA证书初始化异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                // Besides logging, this method shows the error in a modal message box, which
                // blocks until the user dismisses it.
                MessageBox.Show("SDJNCA证书初始化异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Asks the control for the signing certificate's SerialNumber field. A null result throws
        /// in ToString, and the catch block returns "".
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                object serialNumber = this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "SerialNumber" });
                if (!string.IsNullOrEmpty(serialNumber.ToString()))
                {
                    return serialNumber.ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA证书获取序列号异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Goes through the native export instead of CryptoAgent, so it does not need CAInit.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                return GetComName();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA证书获取单位名称异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's CertTimeOut field in whatever text form the control
        /// gives; a null result or missing control yields "".
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                return this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertTimeOut" }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA证书获取证书有效期异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Requests the IssuerDN field of the signing certificate from the control.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "IssuerDN" }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA证书获取证书颁发者异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the signing certificate's CertContent field. EpClientJS's SignCert reads the
        /// same field on the client side.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return this.CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA证书获取签名证书公钥异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Makes a lazy certificate selection when CertInit was skipped or failed. The SignMsgPKCS7
        /// call is made whatever that selection returns. The log entry on failure includes the
        /// plain data that was being signed.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (!this.Istrue)
                {
                    this.Istrue = Convert.ToBoolean(this.CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }));
                }

                return this.CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA签名异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// Only the signature value StrDs is passed to VerifyMsgSignaturePKCS7Attached; the other
        /// arguments appear only in the error log. Returns the string "1" when the control reports
        /// true, and "0" for false, for an unparsable result or for an exception.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (Convert.ToBoolean(this.CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Attached", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { StrDs })))
                    return "1"; ;

                return "0";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA验签异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        //SDJNCA可以在服务器端验证签名
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // The URL comes from the CAVerifyURL app setting and stays "" when the setting is
            // absent.
            string wzzfurl = "";
            if (System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"] != null)
            {
                wzzfurl = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];
            }
            WebClient wc = new WebClient();
            NameValueCollection parameters = new NameValueCollection();
            parameters.Add("Merchant_Id", "<MERCHANT_ID>");
            parameters.Add("Merchant_Coding", "<MERCHANT_CODING>");
            // The signature goes in the base64P7SignedData field and the original data in the
            // sourceData field of the posted form.
            parameters.Add("base64P7SignedData", Ds);
            parameters.Add("sourceData", OrgDate);
            try
            {
                // The response bytes are decoded with Encoding.Default, the system ANSI code page,
                // and searched for the substring "true". The method returns "0" when it is found
                // and "1" when it is not or when the request throws.
                byte[] responseBytes = wc.UploadValues(wzzfurl, "POST", parameters);
                if (System.Text.Encoding.Default.GetString(responseBytes).Contains("true"))
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA服务器验签异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        //获取加密公钥
        public override string GetCertEncrypt()
        {
            // Returns the encryption certificate's CertContent field. GetEncryptSK's device branch
            // passes this value as the recipient certificate.
            try
            {
                return this.CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA证书获取加密证书公钥异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Chooses the recipient certificate by whether strCertPath names an existing file. A null
        /// or missing path makes File.Exists return false and selects the device branch. Either
        /// branch returns the envelope text, or "" after logging a control failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string retResult;

            if (System.IO.File.Exists(strCertPath))
            {//file exist
                ShowLog("\tSDJNCA使用软证书加密");
                //read File
                string strB64 = System.IO.File.ReadAllText(strCertPath);
                //略过分组符
                strB64 = strB64.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                //特殊字符处理
                strB64 = strB64.Replace("\r", "");
                // After this step, a PEM file with a header, a footer and wrapped lines becomes
                // one base64 line. For example, "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\nAAAA\r\n-----END CERTIFICATE-----" becomes
                // "MIIBAAAA". Spaces and tabs are left in place.
                strB64 = strB64.Replace("\n", "");
                try
                {
                    retResult = this.CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, strB64 }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "SDJNCA证书公钥加密异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                    retResult = "";
                }
            }
            else
            {
                ShowLog("\tSDJNCA使用CA锁加密");
                try
                {
                    // Selects the encryption certificate on the device before its content is read.
                    // GetCertEncrypt catches its own errors and returns "", so a read failure
                    // there still reaches EncryptMsgCMSEnvelopeEx, with an empty certificate.
                    Istrue1 = this.CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }).ToString();
                    retResult = this.CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData, GetCertEncrypt() }).ToString();
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "SDJNCA读Key加密异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                    retResult = "";
                }

            }

            return retResult;
        }


        /// <summary>
        /// Decrypts with the device's encryption certificate, selecting it first. A failed
        /// selection or a null result ends in the catch block and returns "".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                Istrue1 = this.CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { "", "", "" }).ToString();

                return this.CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, this.CryptoAgent, new object[] { strData }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "SDJNCA数据解密异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds client script text that defines methods on EpCaObj.prototype. Each method calls a
        /// device function and writes the result into a page element found through $$ with an id
        /// made of the '[PID]' prefix and a suffix such as SN, CN or DS. It returns the value and
        /// reports failures through ThrowEx with a message. The page-level istrue and istrue1
        /// variables play the same role as the server-side fields.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbEpClientJS = new StringBuilder();

            sbEpClientJS.AppendLine("var istrue = false;var istrue1= ''; var DN = '';");
            // Returns true only when SignInit left istrue set; otherwise it returns undefined, and
            // a thrown error becomes the browser/driver message.
            sbEpClientJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit();if(istrue)return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // OnLoad runs before each selection. An empty signing selection or an empty encryption
            // selection (in EncryInit) is reported through ThrowEx.
            sbEpClientJS.AppendLine("function SignInit(){OnLoad();istrue = SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}");
            sbEpClientJS.AppendLine("function EncryInit(){OnLoad();istrue1=SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}");
            sbEpClientJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sbEpClientJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = getComName();$$('[PID]CN').value=cn; return cn;}catch(ex){ThrowEx('读取使用者名称出现异常，请检查锁是否插好!');}}");
            sbEpClientJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = GetSignCertInfo('CertContent');$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            sbEpClientJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit();var rtn = GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sbEpClientJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn= GetDevKeyNumInfo();$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            // Always clears the CK field and returns an empty string, without asking the device.
            sbEpClientJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sbEpClientJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sbEpClientJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = GetSignCertInfo('CertTimeOut');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The original data is stored in the OrgData field before signing, and an undefined
            // signature is turned into '' before being written to the DS field.
            sbEpClientJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn =SignMsgPKCS7(OrgData);if(rtn == undefined) rtn = '';$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sbEpClientJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return VerifyMsgSignaturePKCS7Attached(SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Calls EncryptMsgCMSEnvelopeEx directly on the page element with id CryptoAgent,
            // declared by EpClientObj, and passes the encryption certificate read just before.
            sbEpClientJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();var cert = GetEncryptCertInfo('CertContent');return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,cert);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sbEpClientJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{EncryInit(); var rtn = DecryptMsgCMSEnvelopeEx(JiaMiData);if(rtn == undefined) rtn = '';return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：');}}");
            sbEpClientJS.AppendLine("EpCaObj.prototype.Bfjg = function () {return GetSignCertInfo('IssuerDN');}");
            // Returns 0 for an empty or null password without touching the device, returns 1 when
            // verifyPIN gives a truthy result, and returns 0 otherwise.
            sbEpClientJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {try{OnLoad();if(pwd==''|| pwd == null){ return 0;}var rtn = verifyPIN(pwd);if(rtn){return 1;}return 0;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Reads seals from the pObj element only when LoadSignature(true) is falsy. xh of -1
            // takes every seal; any other value takes only that index. Each seal adds
            // "number-name@@@data|||", where data is ImgValue with its first 65 characters dropped
            // and then re-encoded. One seal named A with data xyz gives "1-A@@@xyz|||" (12
            // characters, more than 10), and the trailing three characters are cut, giving
            // "1-A@@@xyz". Shorter results return ''.
            sbEpClientJS.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

            return sbEpClientJS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sbExtLoad = new StringBuilder();
            // Declares the two zero-size objects with ids CryptoAgent and pObj that the script
            // from EpClientJS looks up.
            sbExtLoad.AppendLine("<object classid='clsid:E26F6F19-7CA8-4992-9BAA-65D799E1C474' width='0' height='0' id='CryptoAgent' ></object>");
            sbExtLoad.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            return sbExtLoad;
        }

        /// <summary>
        /// This implementation supplies no client control name and returns an empty string.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Reads HttpContext.Current, so it must run inside an HTTP request; outside one the call
        /// throws NullReferenceException.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder JS = new StringBuilder();
            string urlPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            JS.AppendLine("<script type=\"text/javascript\" src=\"http://203.0.113.10:9000/tradecenter/CryptoKit/CryptoKitJNSCtrl.js\"></script>");

            return JS;
        }

        /// <summary>
        /// Returns the fixed certificate type string "2".
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Uses its own short-lived control and form, so it does not depend on CAInit or disturb
        /// CryptoAgent. Returns 0 when verifyPIN returns 0, 1 for any other value, and 2 when an
        /// exception is logged. The finally block closes the temporary form on every path.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxCryptoKitJNSCtrlLib.AxCryptoKitJNSCtrl axCryptoAgent = null;
            System.Windows.Forms.Form frm = null;

            try
            {
                axCryptoAgent = new AxCryptoKitJNSCtrlLib.AxCryptoKitJNSCtrl();
                ((System.ComponentModel.ISupportInitialize)(axCryptoAgent)).BeginInit();
                frm = new System.Windows.Forms.Form();
                frm.Controls.Add(axCryptoAgent);
                ((System.ComponentModel.ISupportInitialize)(axCryptoAgent)).EndInit();

                int ret = axCryptoAgent.verifyPIN(strPwd);
                if (ret == 0)
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "SDJNCA驱动密码校验失败：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
            finally
            {
                if (frm != null)
                {
                    frm.Close();
                    frm = null;
                }
                axCryptoAgent = null;
            }
        }

        /// <summary>
        /// Creates its own temporary control like CheckUserPin, and a null device number becomes
        /// "". Unlike the other methods, it rethrows the exception after logging, so callers must
        /// handle failures themselves.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxCryptoKitJNSCtrlLib.AxCryptoKitJNSCtrl axCryptoAgent = null;
            System.Windows.Forms.Form frm = null;

            try
            {
                axCryptoAgent = new AxCryptoKitJNSCtrlLib.AxCryptoKitJNSCtrl();
                ((System.ComponentModel.ISupportInitialize)(axCryptoAgent)).BeginInit();
                frm = new System.Windows.Forms.Form();
                frm.Controls.Add(axCryptoAgent);
                ((System.ComponentModel.ISupportInitialize)(axCryptoAgent)).EndInit();

                string deviceNum = axCryptoAgent.GetDevKeyNumInfo();
                // The control is disposed as soon as the number has been read; the finally block
                // then closes the form.
                axCryptoAgent.Dispose();
                if (deviceNum == null)
                {
                    deviceNum = "";
                }
                return deviceNum;
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "SDJNCA读取硬件介质号异常：" + e.Message + System.Environment.NewLine + "SDJNCA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
                if (frm != null)
                {
                    frm.Close();
                    frm = null;
                }
                axCryptoAgent = null;
            }
        }
        /// <summary>
        /// 获取CA类型
        /// </summary>
        /// <returns>1 OA  2 CA</returns>
        public override int GetCerType()
        {
            return 1;
        }
        //无需加载根证书
        public override bool NeedRootCheck()
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Returns a new dictionary on each call, holding a fixed sample set under three labels:
        /// original data, signing certificate and signature value, each as a base64 string.
        /// </summary>
        public override Dictionary<string,string> T_SignInfo()
        {
            Dictionary<String, String> li = new Dictionary<string, string>();
            li.Add("数据原文", "MQ==");
            li.Add("数据公钥", "MIIC+DCCAp2gAwIBAgIUb9WKT0f3ceWVEIEOo4pkdbeiFuAwDAYIKoEcz1UBg3UFADCBgDELMAkGA1UEBhMCQ04xLTArBgNVBAoMJOmdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuDERMA8GA1UECwwIQ0HkuK3lv4MxLzAtBgNVBAMMJumdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuENBMB4XDTE5MDgyOTA1NTk0OVoXDTIwMDgyODA1NTk0OVowgbMxETAPBgNVBAsMCENB5Lit5b+DMS0wKwYDVQQKDCTpnZLlspvnpo/ojrHmmJPpgJrova/ku7bmnInpmZDlhazlj7gxNTAzBgNVBAsMLEFJRDrkvIHkuJrmtYvor5Xlia/plIHkuINAMzcwMjExMTk1MDAxMDMwMDA3MRgwFgYDVQQLDA9PSUQ6NTY0NDI4MDQtNSAxHjAcBgNVBAMMFeS8geS4mua1i+ivleWJr+mUgeS4gzBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABGwhlq5htrviNA9GgbTbKLOKtIM6iUTSpbWsxh60DMtllhl93d39mVx5c15fzDn+GoSjICUrkH3pWeTTbJRif/Ojgb0wgbowHQYDVR0OBBYEFFtZUajzSqj7dgEpp5AIneOsc1fhMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMBYGA1UdJQEB/wQMMAoGCCsGAQUFBwMIMGkGA1UdHwEB/wRfMF0wW6BZoFeGVWh0dHA6Ly90b3BjYS5pdHJ1cy5jb20uY24vcHVibGljL2l0cnVzY3JsP0NBPTdDOUY0QUYzRTM3RDU2RTdGREFBREQyQkVDOTQ3MDEwODE1NkNCN0QwDAYIKoEcz1UBg3UFAANHADBEAiBQ1Ux1UbA3rWr7XaTOQcvRK1/hHWg26yIFhMdnNVyGMgIgK+Hk6Dea3HhqAi3LREVfNnaoJ67j9Jg4DLouNmVKZ88=");
            li.Add("数据签名值", "MIIESwYKKoEcz1UGAQQCAqCCBDswggQ3AgEBMQ4wDAYIKoEcz1UBgxEFADAUBgoqgRzPVQYBBAIBoAYEBE1RPT2gggL8MIIC+DCCAp2gAwIBAgIUb9WKT0f3ceWVEIEOo4pkdbeiFuAwDAYIKoEcz1UBg3UFADCBgDELMAkGA1UEBhMCQ04xLTArBgNVBAoMJOmdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuDERMA8GA1UECwwIQ0HkuK3lv4MxLzAtBgNVBAMMJumdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuENBMB4XDTE5MDgyOTA1NTk0OVoXDTIwMDgyODA1NTk0OVowgbMxETAPBgNVBAsMCENB5Lit5b+DMS0wKwYDVQQKDCTpnZLlspvnpo/ojrHmmJPpgJrova/ku7bmnInpmZDlhazlj7gxNTAzBgNVBAsMLEFJRDrkvIHkuJrmtYvor5Xlia/plIHkuINAMzcwMjExMTk1MDAxMDMwMDA3MRgwFgYDVQQLDA9PSUQ6NTY0NDI4MDQtNSAxHjAcBgNVBAMMFeS8geS4mua1i+ivleWJr+mUgeS4gzBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABGwhlq5htrviNA9GgbTbKLOKtIM6iUTSpbWsxh60DMtllhl93d39mVx5c15fzDn+GoSjICUrkH3pWeTTbJRif/Ojgb0wgbowHQYDVR0OBBYEFFtZUajzSqj7dgEpp5AIneOsc1fhMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMBYGA1UdJQEB/wQMMAoGCCsGAQUFBwMIMGkGA1UdHwEB/wRfMF0wW6BZoFeGVWh0dHA6Ly90b3BjYS5pdHJ1cy5jb20uY24vcHVibGljL2l0cnVzY3JsP0NBPTdDOUY0QUYzRTM3RDU2RTdGREFBREQyQkVDOTQ3MDEwODE1NkNCN0QwDAYIKoEcz1UBg3UFAANHADBEAiBQ1Ux1UbA3rWr7XaTOQcvRK1/hHWg26yIFhMdnNVyGMgIgK+Hk6Dea3HhqAi3LREVfNnaoJ67j9Jg4DLouNmVKZ88xggEKMIIBBgIBATCBmTCBgDELMAkGA1UEBhMCQ04xLTArBgNVBAoMJOmdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuDERMA8GA1UECwwIQ0HkuK3lv4MxLzAtBgNVBAMMJumdkuWym+emj+iOseaYk+mAmui9r+S7tuaciemZkOWFrOWPuENBAhRv1YpPR/dx5ZUQgQ6jimR1t6IW4DAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEgwRgIhAOqHvZhsYjC1VGn33MJznX2UPYtC2OkQ15uVAqD89459AiEA9udadq4gu0VwrWlbqM4rY1lBvLXno4oh4Lcm3w+FLQI=");
            return li;
        }
    }
}
