/*
 * Wraps a late-bound COM signing component behind the CommonCA contract, calling every device
 * operation by name through reflection on the object held in SafeEngineCtl. CAInit creates that
 * object and must run before CertInit, which reads a container name from the device's user list
 * and caches its certificate in signCer for the certificate-info getters. Signing, encryption and
 * decryption first go through LX_login, which asks for a PIN once, caches it in pin and opens a
 * session. Each COM call's success is judged by reading its ErrorCode property afterwards, with 0
 * meaning success. GetDeviceNum, CheckUserPin and, when the field is null, DataVerifyOnServer put
 * an instance of a second COM class into the field, so calls made after them use that instance.
 * The remaining members emit browser script that repeats the same container and certificate flow
 * on the client.
 */
using System;

namespace NorvoBex.BELTEDOR
{
    /// <summary>
    /// Each instance keeps its own COM object, cached PIN and cached signing certificate, and the
    /// methods read or replace these three fields rather than passing them between each other.
    /// </summary>
    internal class BELTEDORImp : CommonCA
    {
        /// <summary>
        /// Every device call goes through this object via Type.InvokeMember. It is null before
        /// CAInit and after CAClose, and most methods then throw NullReferenceException inside
        /// their try block and return their failure value.
        /// </summary>
        object SafeEngineCtl;
        public override int CAType()
        {
            return 358;
        }
        /// <summary>
        /// Returns the ProgIDS array itself, not a copy, so a caller that writes into it changes
        /// what later calls return.
        /// </summary>
        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }


        /// <summary>
        /// Creates the COM object from the first CLSID and stores it. Returns 1 on success and 0
        /// when creation throws, for example when the class isn't registered on the machine; the
        /// exception is logged.
        /// </summary>
        public override int CAInit(int CAType)                //com对象初始化等工作
        {
            try
            {
                Type t = Type.GetTypeFromCLSID(new Guid("0F95258B-E0C3-46FB-A3B4-C145860C0BEF"));
                SafeEngineCtl = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA驱动初始化异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Only drops the reference. DataVerifyOnServer, GetDeviceNum and CheckUserPin create a new
        /// object themselves; the other methods fail until CAInit runs again.
        /// </summary>
        public override void CAClose()
        {
            SafeEngineCtl = null;
        }

        /// <summary>
        /// PIN from the last successful login, or entered in the dialog; empty means LX_login must
        /// prompt. It is cleared after a failed login, a failed decryption or a failed
        /// CheckUserPin.
        /// </summary>
        string pin = "";
        /// <summary>
        /// Signing certificate text set by CertInit and handed to SOF_GetCertInfo by the getters;
        /// it stays empty until CertInit succeeds.
        /// </summary>
        string signCer = "";
        string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// The user list is split on the literal "||" and element 1 is taken as the container name,
        /// so "A||B||C" yields "B". A list with no "||" splits into one element, so indexing [1]
        /// throws; this is logged, 0 is returned and signCer keeps its old value.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                string usrlist = SafeEngineCtl.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { }).ToString();
                string strConName = System.Text.RegularExpressions.Regex.Split(usrlist, "\\|\\|", System.Text.RegularExpressions.RegexOptions.IgnoreCase)[1];
                signCer = SafeEngineCtl.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { strConName }).ToString();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA证书初始化异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns whatever SOF_GetCertInfo gives for selector 2 on the cached certificate. Any
        /// exception, including one from a null COM object, yields an empty string.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                string SN;
                SN = SafeEngineCtl.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { signCer, 2 }).ToString();
                return SN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same pattern as GetCertSN, using selector 49.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                string UnitName;
                UnitName = SafeEngineCtl.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { signCer, 49 }).ToString();
                return UnitName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same pattern as GetCertSN, using selector 6.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                string ValidDate;
                ValidDate = SafeEngineCtl.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { signCer, 6 }).ToString();
                return ValidDate;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same pattern as GetCertSN, using selector 5.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                string DN;
                DN = SafeEngineCtl.GetType().InvokeMember("SOF_GetCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { signCer, 5 }).ToString();
                return DN;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Reads the certificate from the device again instead of returning signCer, using the same
        /// "||" split and element 1 as CertInit. It works without CertInit but still needs CAInit
        /// to have created the COM object.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                string context;
                string strConName;
                string usrlist;

                usrlist = SafeEngineCtl.GetType().InvokeMember("SOF_GetUserList", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { }).ToString();
                strConName = System.Text.RegularExpressions.Regex.Split(usrlist, "\\|\\|", System.Text.RegularExpressions.RegexOptions.IgnoreCase)[1];

                context = SafeEngineCtl.GetType().InvokeMember("SOF_ExportUserCert", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { strConName }).ToString().ToString();
                return context;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Signing needs a session, so LX_login runs first and an empty string comes back when the
        /// PIN is rejected. Otherwise it returns the ESE_SignData result as a string, or empty if
        /// any call throws.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (!LX_login())
                {
                    return "";
                }
                string signedData;

                signedData = SafeEngineCtl.GetType().InvokeMember("ESE_SignData", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { strData, "" }).ToString();
                return signedData;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA签名异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

       


        /// <summary>
        /// Returns true only when ESE_InitialSession leaves ErrorCode at 0. With no cached PIN it
        /// shows the frmPassWord dialog modally and takes its passText. The session is reopened on
        /// every call, even when a PIN is cached. On failure it shows a message box and clears pin,
        /// so the next call prompts again instead of reusing the rejected PIN.
        /// </summary>
        public bool LX_login()       //加载ocx时自动弹出验证密码框
        {
            if (pin == "")
            {
                frmPassWord f = new frmPassWord();
                f.ShowDialog();
                pin = f.passText;
            }
            SafeEngineCtl.GetType().InvokeMember("ESE_InitialSession", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { 36, "com1", pin, 0, 36, "com1", "" });
            // The call's outcome is only visible through this property, and any nonzero value is
            // treated as a wrong PIN, whatever its cause.
            int RtnCodes = Convert.ToInt32(SafeEngineCtl.GetType().InvokeMember("ErrorCode", System.Reflection.BindingFlags.GetProperty, null, SafeEngineCtl, null));
            if (RtnCodes != 0)
            {
                System.Windows.Forms.MessageBox.Show("密码输入错误！");
                pin = "";
                return false;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Returns "1" when ErrorCode is 0, and "0" when it is nonzero or any exception occurs. No
        /// session is opened here, so the check runs on whatever session an earlier call left on
        /// the object.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The COM method receives the original data, an empty string, the signature value
                // and then the certificate. This is not the order of this method's parameters.
                SafeEngineCtl.GetType().InvokeMember("ESE_VerifySignData", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { strOrgData,"",StrDs, strCer});
                int RtnCodes = Convert.ToInt32(SafeEngineCtl.GetType().InvokeMember("ErrorCode", System.Reflection.BindingFlags.GetProperty, null, SafeEngineCtl, null));
                if (RtnCodes != 0)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA验签异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Uses the opposite encoding from DataVerify: "0" means ErrorCode was 0, and "1" means it
        /// was nonzero or an exception occurred. It creates an object from the second CLSID only
        /// when the field is null, and always opens a fresh session with the 2/empty-string
        /// arguments before verifying.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {

                if (this.SafeEngineCtl == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("B48B9648-E9F0-48A3-90A5-8C588CE0898F"));
                    this.SafeEngineCtl = Activator.CreateInstance(t);
                }
                SafeEngineCtl.GetType().InvokeMember("ESE_InitialSession", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { 2, "", "", 0, 2, "", "" });
                SafeEngineCtl.GetType().InvokeMember("ESE_VerifySignData", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { OrgDate, "", Ds, Cer });
                int RtnCodes = Convert.ToInt32(SafeEngineCtl.GetType().InvokeMember("ErrorCode", System.Reflection.BindingFlags.GetProperty, null, SafeEngineCtl, null));
                if (RtnCodes != 0)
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
                WriteLog(LogLevel.Error, "BHZXCA服务器验签异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }

        }

        /// <summary>
        /// Reads the device's own certificate through ESE_GetSelfCertificate with 65572 and "com1".
        /// No LX_login or session call comes before it in this method.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                string EncryptCert;
                EncryptCert = SafeEngineCtl.GetType().InvokeMember("ESE_GetSelfCertificate", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { 65572, "com1" }).ToString();
                return EncryptCert;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Envelopes strData to a certificate. It uses the PEM file at strCertPath when that file
        /// exists, and the device's own certificate otherwise. LX_login runs outside any try block
        /// here, so an exception from it reaches the caller instead of being logged. Both branches
        /// reopen the session with the 65572/"com1" arguments and the cached pin, and return empty
        /// when ErrorCode is nonzero.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            if(!LX_login())
            {
                return "";
            }
            string encResult = "";
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tBHZXCA使用软证书加密");

                // Strips the exact PEM header and footer, then line breaks, to leave the base64
                // body. For example "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAAA=\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAAA=".
                string publicKey = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                publicKey = publicKey.Replace("\r", "");
                publicKey = publicKey.Replace("\n", "");
                try
                {
                    // Reopens the session after the 36/"com1" session that LX_login opened. pin at
                    // this point is the value LX_login just had accepted.
                    SafeEngineCtl.GetType().InvokeMember("ESE_InitialSession", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { 65572, "com1", pin, 0, 65572, "com1", "" });


                    object EncryptData = SafeEngineCtl.GetType().InvokeMember("ESE_Envelope_P7", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { strData, "", "", publicKey });


                    int RtnCodes = Convert.ToInt32(SafeEngineCtl.GetType().InvokeMember("ErrorCode", System.Reflection.BindingFlags.GetProperty, null, SafeEngineCtl, null));
                    if (RtnCodes != 0)
                    {
                        return "";
                    }
                    encResult = EncryptData.ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "BHZXCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }

            }
            else
            {
                ShowLog("\tBHZXCA使用CA锁加密");
                try
                {
                    // Fetches the device certificate before the session is reopened. The returned
                    // object goes straight into ESE_Envelope_P7, whereas the file branch passes a
                    // string.
                    object PubKey = SafeEngineCtl.GetType().InvokeMember("ESE_GetSelfCertificate", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { 65572, "com1" });
                    SafeEngineCtl.GetType().InvokeMember("ESE_InitialSession", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { 65572, "com1", pin, 0, 65572, "com1", "" });
                    object EncryptData = SafeEngineCtl.GetType().InvokeMember("ESE_Envelope_P7", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { strData, "", "", PubKey });
                    int RtnCodes = Convert.ToInt32(SafeEngineCtl.GetType().InvokeMember("ErrorCode", System.Reflection.BindingFlags.GetProperty, null, SafeEngineCtl, null));
                    if (RtnCodes != 0)
                    {
                        return "";
                    }
                    encResult = EncryptData.ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "BHZXCA读Key加密异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            return encResult;
        }

        /// <summary>
        /// Logs in, then opens the envelope. A nonzero ErrorCode clears pin, so the next decryption
        /// prompts again, and returns empty. Here LX_login runs inside the try, unlike in
        /// GetEncryptSK.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                if (!LX_login())
                {
                    return "";
                }

                object decodeText = SafeEngineCtl.GetType().InvokeMember("ESE_DecodeEnvelope_P7", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { strData });
                int RtnCodes = Convert.ToInt32(SafeEngineCtl.GetType().InvokeMember("ErrorCode", System.Reflection.BindingFlags.GetProperty, null, SafeEngineCtl, null));
                if (RtnCodes != 0)
                {
                    pin = "";
                    return "";
                }
                return decodeText.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "BHZXCA数据解密异常：" + ex.Message + Environment.NewLine + "BHZXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds JavaScript that adds methods to EpCaObj.prototype on the page. InitClientCert
        /// must run first: it creates the client control and fills ocxPI, containerName and
        /// strCert, which every other generated method reads. It uses the same "||" split and
        /// element 1 as CertInit. The leading ";" ends any unterminated statement in the script
        /// placed before this text.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder epClientJS = new System.Text.StringBuilder();
            epClientJS.AppendLine(";");
            string Pwd = "";
            // Pwd is the PIN dialog URL under the application root, with the current millisecond
            // (0 to 999) as id. An ApplicationPath of "/app/" gives "/app/pages/pwd.htm?id=...",
            // and "/" gives "/pages/pwd.htm?id=...". Without an HTTP context Pwd stays empty and
            // is embedded in LX_CheckPin as an empty string.
            if (System.Web.HttpContext.Current != null)
            {
                Pwd = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" +
                    System.DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }

            // These script-level variables are shared by all the generated methods. The pin here
            // is the browser's cached PIN and is separate from the C# pin field.
            epClientJS.AppendLine("var ocxPI=''; var userList='';var containerName='';var strCert='';var eCer='';var pin='';");
            epClientJS.AppendLine("EpCaObj.prototype.InitClientCert = function () {ocxPI = new YhcaActiveX();if (ocxPI) ocxPI.InitActiveX(); userList = ocxPI.SOF_GetUserList();containerName = userList.split(\"||\")[1];strCert = ocxPI.SOF_ExportUserCert(containerName);return true;}");
            epClientJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn=ocxPI.SOF_GetCertInfo(strCert, ocxPI.SGD_CERT_SUBJECT_CN);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            epClientJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{var rtn =ocxPI.SOF_GetCertInfo(strCert, ocxPI.SGD_CERT_SERIAL);$$('[PID]SN').value=rtn;return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            epClientJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('[PID]PublicKey').value=strCert;return strCert; }catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            epClientJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{eCer = ocxPI.SOF_ExportExChangeUserCert(containerName); $$('[PID]EPublicKey').value=eCer;return eCer; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            ///获取设备唯一标识号
            epClientJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn =ocxPI.SOF_GetUkeySn(containerName);$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            epClientJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn =ocxPI.SOF_GetCertInfoByOid(strCert, '2.5.29.14');$$('[PID]CK').value=rtn;return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符出现异常，请检查锁是否插好!');}}");
            epClientJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ''; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            epClientJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var rtn =ocxPI.SOF_GetCertInfo(strCert, ocxPI.SGD_CERT_VALID_TIME);$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // SOF_SignData is called only when LX_CheckPin succeeds. Otherwise the value written
            // to DS is an empty string.
            epClientJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{var strSigned=''; ocxPI.SOF_SetSignMethod('0x00020201'); $$('[PID]OrgData').value=OrgData; if(LX_CheckPin()) {strSigned = ocxPI.SOF_SignData(containerName,OrgData);}$$('[PID]DS').value = strSigned;return strSigned;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns true only when SOF_VerifySignedData gives exactly 1. Its arguments go in the
            // order certificate, original data, signature.
            epClientJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var ret = ocxPI.SOF_VerifySignedData(SingCerInfo,OrgData,SinInfo );return ret==1;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            epClientJS.AppendLine("EpCaObj.prototype.Bfjg = function () {return ocxPI.SOF_GetCertInfo(strCert, ocxPI.SGD_CERT_ISSUE);}");
            // Returns 2 for an empty password without touching the device, 1 when SOF_Login
            // accepts the password, and 0 otherwise. Unlike LX_CheckPin, it doesn't cache the PIN.
            epClientJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) {if(pwd=='')return 2; if(ocxPI.SOF_Login(containerName,pwd)){return 1;}else{return 0;}}");

            // Prompts only while the script-level pin is empty or undefined. A PIN accepted by
            // SOF_Login is cached, so later signing calls skip the dialog; a rejected one calls
            // ThrowEx and returns false. Any exception inside is caught and yields false.
            epClientJS.AppendLine("function LX_CheckPin(){try{var temppin='';if(pin==''||pin==undefined){temppin=window.showModalDialog('" + Pwd + "',null,'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes');if(ocxPI.SOF_Login(containerName,temppin)){pin=temppin;return true;}else{ThrowEx('密码输入错误!');return false;}}return true;}catch(e){return false;}}");

            return epClientJS;
        }

        /// <summary>
        /// Returns a builder holding one empty line, so no object markup is emitted.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder epClientObj = new System.Text.StringBuilder();
            epClientObj.AppendLine("");
            return epClientObj;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Emits script tags for three files in the JavaScript folder under the application root.
        /// It reads HttpContext.Current.Request directly, so it needs an active request, unlike
        /// EpClientJS, which checks for null.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder epClientJS = new System.Text.StringBuilder();
            // An ApplicationPath of "/app" gives "/app/", so the first tag loads
            // "/app/JavaScript/base64.js"; a root of "/" gives "/JavaScript/base64.js".
            String tdir = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            epClientJS.AppendLine("<script type=\"text/javascript\" src=\"" + tdir + "JavaScript/base64.js\"></script>");
            epClientJS.AppendLine("<script type=\"text/javascript\" src=\"" + tdir + "JavaScript/YhMiddleware.js\"></script>");
            epClientJS.AppendLine("<script type=\"text/javascript\" src=\"" + tdir + "JavaScript/YhMiddlewareOper.js\"></script>");
            return epClientJS;
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Puts a new object from the second CLSID into SafeEngineCtl, opens a session with the
        /// 2/empty-string arguments, and then asks for the serial with 36 and "usb1". A nonzero
        /// ErrorCode is only logged, and the serial call still runs. Exceptions are logged and
        /// rethrown, whereas most other methods return a failure value.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                Type t = Type.GetTypeFromCLSID(new Guid("B48B9648-E9F0-48A3-90A5-8C588CE0898F"));
                SafeEngineCtl = Activator.CreateInstance(t);
                SafeEngineCtl.GetType().InvokeMember("ESE_InitialSession", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { 2, "", "", 0, 2, "", ""  });

                //判断是否插入， 调动驱动函数 返回0 则插入
                int RtnCodes = Convert.ToInt32(SafeEngineCtl.GetType().InvokeMember("ErrorCode", System.Reflection.BindingFlags.GetProperty, null, SafeEngineCtl, null));
                if (RtnCodes != 0)
                {
                    WriteLog(LogLevel.Error, "SDLCLX驱动获取硬件介质号异常111：" + RtnCodes);
                }
                return SafeEngineCtl.GetType().InvokeMember("GetDeviceSerialNumber", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { 36, "usb1" }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SDLCLX驱动获取硬件介质号异常222：" + ex.Message + Environment.NewLine + "SDLCLX错误堆栈为222：" + ex.StackTrace);
                throw ex;
            }
        }
        /// <summary>
        /// 签名证书PIN码校验
        /// </summary>
        /// <param name="strPwd">PIN</param>
        /// <returns>1:成功 0:失败 2:异常</returns>
        public override int CheckUserPin(string strPwd)
        {
            

            // Each call discards the current COM object for a new one from the second CLSID, so
            // any session opened earlier on the old object is no longer used. On success strPwd
            // becomes the cached pin, letting LX_login skip its dialog; on a nonzero ErrorCode pin
            // is cleared.
            try
            {
                Type t = Type.GetTypeFromCLSID(new Guid("B48B9648-E9F0-48A3-90A5-8C588CE0898F"));
                SafeEngineCtl = Activator.CreateInstance(t);
                SafeEngineCtl.GetType().InvokeMember("ESE_InitialSession", System.Reflection.BindingFlags.InvokeMethod, null, SafeEngineCtl, new object[] { 36, "com1", strPwd, 0, 36, "com1", "" });

                //判断是否插入， 调动驱动函数 返回0 则插入
                int RtnCodes = Convert.ToInt32(SafeEngineCtl.GetType().InvokeMember("ErrorCode", System.Reflection.BindingFlags.GetProperty, null, SafeEngineCtl, null));
                if (RtnCodes != 0)
                {
                    pin = "";
                    return 0;
                }
                else
                {
                    pin = strPwd;
                    return 1;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SDLCLX驱动密码校验失败：" + ex.Message + Environment.NewLine + "SDLCLX错误堆栈为：" + ex.StackTrace);
                return 2;
            }

        }

        /// <summary>
        /// -1:签名证书
        /// 1:加密证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
