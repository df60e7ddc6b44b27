/*
 * Wraps a certificate-device COM component, reached through late-bound `InvokeMember` calls,
 * behind the `CommonCA` contract, and also emits the matching browser-side object tags and
 * JavaScript. `CAInit` creates the component into `XTXAPP`, and every certificate, sign, verify,
 * encrypt and decrypt method then goes through that one shared instance. Most device calls begin
 * with `GetCertID`, which parses the device's user list into the identifier that export, login,
 * sign and decrypt operations take. A PIN is cached in `strPin` after the first password dialog,
 * reused by `SignData` and `GetDecryptSK`, and cleared by `CertInit` or by a failed login.
 * Failures are logged and turned into empty strings or zero rather than thrown.
 */
using System;
using System.Text;
using System.IO;
using System.Reflection;


namespace NorvoBex.XLHTCA
{
    /// <summary>
    /// 作废，具体咨询CA组imp「XLHTCA」
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class XLHTCAImp : CommonCA
    {
        #region imp[XLHTCA]
        /// <summary>
        /// 支持的控件的progid
        /// </summary>
        /// <returns>支持的控件的progid</returns>
        private string[] ProgIDS = new string[] { "HWPOSTIL.HWPostilCtrl.1", "BJCASecCOM.BJCASecCOMV2.1" };
        /// <summary>
        /// Cached device PIN; empty means no PIN has been entered yet, which makes the next
        /// `SignData` or `GetDecryptSK` show the password dialog before logging in.
        /// </summary>
        private string strPin = "";

        /// <summary>
        /// Late-bound COM instance shared by all device methods; it is null until `CAInit` succeeds
        /// and again after `CAClose`, and any call made then throws inside its `try` and yields an
        /// empty result.
        /// </summary>
        private object XTXAPP;

        /// <summary>
        /// 锁编号
        /// </summary>
        /// <returns>编号</returns>
        public override int CAType()
        {
            // Fixed value that does not depend on `CAInit` or on a device being present.
            return 39;
        }
        /// <summary>
        /// 返回支持的progID列表
        /// </summary>
        /// <returns>支持的供应商的ProgID的列表，供DotNet动态创建当前供应商的COM对象，防止出现属性不一致的情况</returns>
        public override string[] GetProgID()
        {
            // Returns the field's own array rather than a copy, so a caller that changes an
            // element changes what later calls see.
            return ProgIDS;
        }
        
        /// <summary>
        /// 初始化类
        /// </summary>
        /// <param name="CAType">第几个一卡通</param>
        /// <returns>1-成功 非1-失败</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // The CLSID is the same one that `EpClientObj` writes into the page's object tag
                // with id `XTXAPP`, so server-side and browser-side code drive the same component.
                Type objType = Type.GetTypeFromCLSID(new Guid("3F367B74-92D9-4C5E-AB93-234F8A91D5E6"));
                // If the class is not registered, `CreateInstance` throws here, and the catch
                // below reports failure with 0 instead of 1.
                XTXAPP = System.Activator.CreateInstance(objType);
                return 1;
            }
            catch (Exception ex)
            {

                WriteLog(CABase.LogLevel.Error, "XLHTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            
        }

        /// <summary>
        /// 关闭驱动
        /// </summary>
        public override void CAClose()
        {
            // Only the reference is dropped; `strPin` is kept, so a PIN cached before closing is
            // reused once `CAInit` runs again.
            XTXAPP = null;
            //释放类资源
        }
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">为1时，szSignCert指证书Base64编码，为0时szSignCert,szEncCert为证书存储路径</param>
        /// <param name="szSignCert">证书，为1时Base64编码</param>
        /// <param name="szEncCert">证书，为1时为空</param>
        /// <returns>1-成功 非1失败</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Only resets the cached PIN, so the next sign or decrypt call prompts for it
                // again; no certificate is loaded from the arguments here.
                strPin = "";
                return 1;
            }
            catch (Exception ex)
            {
                
                WriteLog(CABase.LogLevel.Error, "XLHTCA证书初始化异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// GetCertID
        /// </summary>
        /// <returns>致行一卡通的ID，供签名等使用</returns>
        public string GetCertID()
        {
            try
            {
                // Asks the component for its user list with no arguments; if `XTXAPP` is null or
                // the result is null, the exception is caught below.
                string strUserList = XTXAPP.GetType().InvokeMember("SOF_GetUserList", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { }).ToString();//获取用户列表
                // The list is expected to contain "&&&"; if it is absent, `IndexOf` gives -1 and
                // the `Substring` on the next line throws, which ends in the empty-string return.
                int i = strUserList.IndexOf("&&&");//分割符
                string strOption = strUserList.Substring(0, i);//strOption返回：驱动厂商||网站名||序列号||是否已登录
                // Returns everything after the first "||" in the first entry; for "X||Y&&&Z",
                // strOption is "X||Y", `IndexOf` gives 1, and `Substring(3, 1)` yields "Y".
                return strOption.Substring(strOption.IndexOf("||") + 2, strOption.Length - strOption.IndexOf("||") - 2);//返回序列号
            }
            catch (Exception)
            {
                // Every caller that uses `GetCertID` shows this message when the device cannot be
                // read, and then carries on with the empty ID it receives.
                ShowLog("获取证书信息失败，请检查您的锁是否插好！");
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书的序列号
        /// </summary>
        /// <returns>签名证书的序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // Exports the signing certificate for the ID from `GetCertID`; an empty ID is
                // still passed through.
                object strCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { GetCertID() });
                // An empty export is treated as "no certificate": the user is told and no info
                // query is made.
                if (strCert.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }
                // Requests item 2 of the certificate info, which this method returns as the serial
                // number.
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCert, 2 }).ToString();
            }
            catch ( Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "XLHTCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书的使用者（汉字形式）
        /// </summary>
        /// <returns>签名证书的使用者（汉字形式）</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Same export-and-check sequence as `GetCertSN`; only the requested info item
                // differs.
                object strCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { GetCertID() });
                if (strCert.ToString() == "")
                {
                    ShowLog("获取证书信息错误！");
                    return "";
                }
                // Item 14 is the value this method returns as the subject name.
                return XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCert, 14 }).ToString();
            }
            catch ( Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "XLHTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书的有效期
        /// </summary>
        /// <returns>证书的有效期</returns>
        public override string GetCertValidDate()
        {
            
            try
            {
                
                // Unlike `GetCertSN`, there is no check for an empty export before the info query.
                object strCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { GetCertID() });
                // Item 12 is read as the validity end date, expected as at least eight leading
                // digits.
                object endDate = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCert, 12 });
                // Inserts dashes after the fourth and sixth characters, so "12345678…" becomes
                // "1234-56-78"; a value shorter than eight characters makes `Substring` throw and
                // the method return "".
                return (endDate.ToString().Substring(0, 4) + "-" + endDate.ToString().Substring(4, 2) + "-" + endDate.ToString().Substring(6, 2)).ToString();
            }
            catch ( Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "XLHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            
        }
        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN">No Use</param>
        /// <returns>证书颁发者</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // `WhichDN` is not consulted; the issuer is always returned regardless of the
                // argument.
                object strCert = XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { GetCertID() });
                object endDate = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCert, 12 });
                // Item 34 is the value returned as the issuer.
                object dn = XTXAPP.GetType().InvokeMember("SOF_GetCertInfo", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCert, 34 });
                return dn.ToString();
            }
            catch ( Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "XLHTCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns>签名证书公钥</returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the exported signing certificate text as-is, with no empty check.
                return XTXAPP.GetType().InvokeMember("SOF_ExportUserCert", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { GetCertID() }).ToString();
            }
            catch ( Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "XLHTCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData">strData</param>
        /// <param name="nDigest">nDigest</param>
        /// <returns>签名值</returns>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                // The certificate ID is read before the PIN prompt, so a missing device shows its
                // message first and the login below then uses an empty ID.
                string CerID = GetCertID();
                // The dialog is shown only when no PIN is cached; whatever `passText` holds
                // afterwards, even empty, is used as the PIN.
                if (strPin == "")
                {
                    frmPassWord Pass = new frmPassWord();
                    Pass.ShowDialog();
                    strPin = Pass.passText;
                }
                // The login result is converted with `Convert.ToBoolean`; a login is attempted on
                // every signing call, even when the PIN is already cached.
                if (!Convert.ToBoolean(XTXAPP.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { CerID, strPin })))//登录 
                {
                    ShowLog("登录失败！");
                    // Clearing the cached PIN after a failed login makes the next call ask again
                    // instead of repeating a wrong PIN.
                    strPin = "";
                    return "";
                }
                else
                {
                    // Signs with the component's own settings; `nDigest` is not passed to the
                    // device.
                    return XTXAPP.GetType().InvokeMember("SOF_SignData", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { CerID, strData }).ToString();
                }
            }
            catch ( Exception ex)
            {
                
                // The logged message includes the data that was being signed.
                WriteLog(CABase.LogLevel.Error, "XLHTCA签名异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace + "签名原文："+strData);
                return "";
            }
        }
        /// <summary>
        ///  数据验证
        /// </summary>
        /// <param name="strOrgData">strOrgData</param>
        /// <param name="strCer">strCer</param>
        /// <param name="StrDs">StrDs</param>
        /// <param name="nDigest">nDigest</param>
        /// <param name="strAddress">strAddress</param>
        /// <param name="intPort">intPort</param>
        /// <param name="intSerVerify">intSerVerify</param>
        /// <returns>1-成功 0-失败</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // The component takes its arguments in the order certificate, original data,
                // signature, which differs from this method's parameter order.
                if (Convert.ToBoolean(XTXAPP.GetType().InvokeMember("SOF_VerifySignedData", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCer, strOrgData, StrDs })))
                {
                    // The result is the string "1" or "0", not a number; the address, port and
                    // server-verify parameters do not affect it.
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch ( Exception ex)
            {
                
                WriteLog(CABase.LogLevel.Error, "XLHTCA验签异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // An exception also yields "0", so a caller cannot tell a failed verification from
                // an error.
                return "0";
            }
        }
        /// <summary>
        /// 获取加密证书公钥
        /// </summary>
        /// <returns>证书公钥</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Exports the exchange (encryption) certificate rather than the signing one, using
                // the ID from `GetCertID`.
                return XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { GetCertID() }).ToString();
            }
            catch ( Exception ex)
            {
                
                WriteLog(CABase.LogLevel.Error, "XLHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
      
  
        /// <summary>
        /// 确定加密网站是否使用的是软证书加密
        /// </summary>
        /// <param name="strData">待加密数据</param>
        /// <param name="strCertPath">服务器端证书路径</param>
        /// <returns>加密后的密文</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // An existing file at `strCertPath` selects a software certificate; any other path,
            // including a missing file, falls through to the device's exchange certificate.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tXLHTCA使用软证书加密");
                // `ReadAllText` sits outside the `try`, so read errors here reach the caller
                // instead of being logged; the PEM markers are removed to leave the Base64 body.
                string strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                // With both "\r" and "\n" removed, the Base64 body is a single line when it is
                // handed to the component.
                strCert = strCert.Replace("\n", "");
                try
                {
                    // Encrypts `strData` for the certificate text read from the file; no PIN or
                    // device login is involved.
                    return XTXAPP.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCert, strData }).ToString();
                }
                catch ( Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "XLHTCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tXLHTCA使用CA锁加密");
                try
                {
                    // Despite its name, `strUserList` holds the parsed certificate ID from
                    // `GetCertID`, not the raw list.
                    string strUserList = GetCertID();//获取用户列表
                    if (strUserList == "")
                    {
                        ShowLog("未检测到证书，请检查证书是否插好！");
                        return "";
                    }
                    // The exported exchange certificate is passed on without an empty check.
                    object strCert = XTXAPP.GetType().InvokeMember("SOF_ExportExChangeUserCert", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strUserList });
                    // Encrypting with the public exchange certificate needs no login, so `strPin`
                    // is not touched on this path.
                    return XTXAPP.GetType().InvokeMember("SOF_EncryptData", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strCert, strData }).ToString();
                }
               catch ( Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "XLHTCA读Key加密异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }
        /// <summary>
        /// 解密   该方法应用于服务器端解密
        /// </summary>
        /// <param name="strData">strData</param>
        /// <returns>解密后的结果</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // The PIN is requested before the device is checked, so the dialog can appear even
                // when no certificate is present.
                if (strPin == "")
                {
                    frmPassWord Pass = new frmPassWord();
                    Pass.ShowDialog();
                    strPin = Pass.passText;
                }
                string strUserList = GetCertID();

                // An empty ID from `GetCertID` stops here with a message, and the PIN just entered
                // stays cached.
                if (strUserList == "")
                {
                    ShowLog("未检测到证书，请检查证书是否插好！");
                    return "";
                }
                else
                {
                    // Logs in with the device ID and cached PIN; decryption needs the private key
                    // behind this login.
                    if (!Convert.ToBoolean(XTXAPP.GetType().InvokeMember("SOF_Login", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strUserList, strPin })))//登录 
                    {
                        ShowLog("密码错误！");
                        // A wrong PIN is discarded so the next decrypt prompts for it again.
                        strPin = "";
                        return "";
                    }
                    else
                    {
                        // Returns whatever text the component produces; an empty result is not
                        // treated as an error here.
                        return XTXAPP.GetType().InvokeMember("SOF_DecryptData", BindingFlags.InvokeMethod, null, XTXAPP, new object[] { strUserList, strData }).ToString();
                    }
                }
            }
            catch ( Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "XLHTCA数据解密异常：" + ex.Message + Environment.NewLine + "XLHTCA错误堆栈为："+ex.StackTrace);
                return "";
            }
            
        }
        /// <summary>
        /// 浏览器控件输入html格式文本
        /// </summary>
        /// <returns>浏览器控件输入html格式文本</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-size hidden object; the id `DJAx` is what the generated script's `DeviceNum`
            // and `QianZhangInfo` look up.
            sb.AppendLine(@"<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            // The id `XTXAPP` must match the `$$('XTXAPP')` lookups in `EpClientJS`, and the CLSID
            // matches the one `CAInit` uses.
            sb.AppendLine(@"<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='XTXAPP'></object>");
            return sb;
        }
        /// <summary>
        /// 输出http格式azax名
        /// </summary>
        /// <returns>输出http格式azax名</returns>
        public override string EpClientAxdName()
        {
            // No handler name is needed for this device, so an empty name is returned.
            return "";
        }
        /// <summary>
        /// 输出Client阶段js方法
        /// </summary>
        /// <returns>输出Client阶段js方法</returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            
            // Stays empty outside a web request, and that empty URL is then written into the
            // script's password dialog call.
            string pwdurl = "";
            if (System.Web.HttpContext.Current != null)
            {
                // Builds a URL under the application root for the password page; the current
                // millisecond (0–999) is added as `id`, so the URL usually changes between
                // renders.
                pwdurl = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString() + "&Title=输入口令&Info=请输入设备的用户口令:";
            }
            

            // Both branches define the same script API; the default branch also copies each result
            // into page fields whose ids start with the literal "[PID]" prefix, while the
            // custom-layout branch only returns values.
            if (UseCustomLayOut)
            {
                // Script version of `GetCertID`: JavaScript `substring` takes an end index, so it
                // also returns everything after the first "||" up to "&&&".
                sb.AppendLine("function GetCertID() {try{var strUserList=$$('XTXAPP').SOF_GetUserList();var i=strUserList.indexOf('&&&');var strOption=strUserList.substring(0,i);return strOption.substring(strOption.indexOf('||')+2,strOption.length);}catch(ex){ThrowEx('读取锁信息出错！');}}");
                // strPin is a page-level script variable, so the PIN entered once is reused by
                // later SignData and Decrypt calls on the same page until a login fails.
                sb.AppendLine("var strPin ='';");
                //初始化
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //获取客户端证书ID
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}return $$('XTXAPP').SOF_GetCertInfo(strCert,2);}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //获取客户端证书DN

                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}return $$('XTXAPP').SOF_GetCertInfo(strCert,14)}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}"); sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('XTXAPP').SOF_ExportUserCert(GetCertID());}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}"); sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{return $$('XTXAPP').SOF_ExportExChangeUserCert(GetCertID());}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                // The device serial number comes from the `DJAx` object, not from `XTXAPP`.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Always yields an empty key identifier.
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // Reads a predefined seal image, as GIF, for the index `xh`.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Same date formatting as `GetCertValidDate`: dashes after the fourth and sixth
                // characters of item 12.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID());var endDate=$$('XTXAPP').SOF_GetCertInfo(strCert,12);var youXiaoQi=endDate.substring(0,4)+'-'+endDate.substring(4,6)+'-'+endDate.substring(6,8);return youXiaoQi;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Mirrors the server `SignData`: prompt through `showModalDialog` only while
                // `strPin` is empty, clear it after a failed login, and return '' in that case.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var CerID=GetCertID(); var url='" + pwdurl + "';if(strPin==''){strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} if(!$$('XTXAPP').SOF_Login(CerID,strPin)){strPin='';alert('用户登录失败！');return''}else{return $$('XTXAPP').SOF_SignData(CerID,OrgData)}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                
                // Passes the certificate first, then the data, then the signature, matching the
                // server-side `DataVerify` call.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('XTXAPP').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");

            
                // Uses the exchange certificate and, unlike the info getters, returns ''
                // immediately when it is empty.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var CerID=GetCertID();var strCert=$$('XTXAPP').SOF_ExportExChangeUserCert(CerID);if(strCert==''){alert('获取用户证书错误！');return''}return $$('XTXAPP').SOF_EncryptData(strCert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Same PIN caching as `SignData`; an empty decryption result raises an alert but
                // is still returned.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var CerID=GetCertID();var url='" + pwdurl + "';if(strPin==''){strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');}if(!$$('XTXAPP').SOF_Login(CerID,strPin)){strPin='';alert('用户登录失败！');return''}else{var rtn= $$('XTXAPP').SOF_DecryptData(CerID,JiaMiData);if(rtn==''){ alert('解密失败！');}return rtn;}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // The `strPin` parameter shadows the page variable, so this variant neither reads
                // nor clears the cached PIN and shows no dialog.
                sb.AppendLine("EpCaObj.prototype.Decrypt1 = function (JiaMiData,strPin) {try{ var CerID=GetCertID(); if(!$$('XTXAPP').SOF_Login(CerID,strPin)) return '';else var rtn= $$('XTXAPP').SOF_DecryptData(CerID,JiaMiData); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            
                // Script version of `GetCertDN`, reading item 34 from the signing certificate.
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}return $$('XTXAPP').SOF_GetCertInfo(strCert,34);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                //密码

                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(15, pwd, 'EnterSafe CSP (ePass3000) v1.0 for BJCA');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                // Same parsing as the custom-layout `GetCertID`, so both layouts derive the same
                // ID.
                sb.AppendLine("function GetCertID() {try{var strUserList=$$('XTXAPP').SOF_GetUserList();var i=strUserList.indexOf('&&&');var strOption=strUserList.substring(0,i);return strOption.substring(strOption.indexOf('||')+2,strOption.length);}catch(ex){ThrowEx('读取锁信息出错！');}}");
                // Page-level PIN cache shared by this branch's `SignData` and `Decrypt`.
                sb.AppendLine("var strPin ='';");
                //初始化
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //获取客户端证书ID

                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')} var rtn = $$('XTXAPP').SOF_GetCertInfo(strCert,2);$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //获取客户端证书DN
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')} var rtn = $$('XTXAPP').SOF_GetCertInfo(strCert,14); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                // Writes the exported signing certificate into the "[PID]PublicKey" field before
                // returning it.
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('XTXAPP').SOF_ExportUserCert(GetCertID());$$('[PID]PublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                // Writes the exchange certificate into "[PID]EPublicKey".
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{ var rtn = $$('XTXAPP').SOF_ExportExChangeUserCert(GetCertID()); $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");

                // Besides returning the device serial, stores it in "[PID]DeviceNum".
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('DJAx').GetValue('GET_KEY_SERIALNUMBER');$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                // Always writes an empty value into "[PID]CK".
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                // Writes the seal image data into "[PID]QZ".
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('DJAx').GetValueEx('GET_SEAL_PREDEFBMP',xh,'gif',0,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Writes the formatted date into "[PID]YXQ".
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID());var endDate=$$('XTXAPP').SOF_GetCertInfo(strCert,12);var youXiaoQi=endDate.substring(0,4)+'-'+endDate.substring(4,6)+'-'+endDate.substring(6,8);var rtn = youXiaoQi; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Stores the original data in "[PID]OrgData" before signing, and after a failed
                // login writes '' into "[PID]DS" instead of returning early.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var CerID=GetCertID(); var url='" + pwdurl + "';if(strPin==''){strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');} var rtn =''; if(!$$('XTXAPP').SOF_Login(CerID,strPin)){strPin='';alert('用户登录失败！'); }else{ rtn = $$('XTXAPP').SOF_SignData(CerID,OrgData);} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");



                // Identical to the custom-layout `VerifyData`; no field is written.
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return $$('XTXAPP').SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo);}catch(ex){ThrowEx('数据验签出现异常!');}}");


                // Identical to the custom-layout `Encrypt`; the ciphertext is only returned.
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var CerID=GetCertID();var strCert=$$('XTXAPP').SOF_ExportExChangeUserCert(CerID);if(strCert==''){alert('获取用户证书错误！');return''}return $$('XTXAPP').SOF_EncryptData(strCert,OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Identical to the custom-layout `Decrypt`; this branch defines no `Decrypt1`.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var CerID=GetCertID();var url='" + pwdurl + "';if(strPin==''){strPin=window.showModalDialog(url,null,'dialogHeight=60px;dialogWidth=80px;resizable:yes');}if(!$$('XTXAPP').SOF_Login(CerID,strPin)){strPin='';alert('用户登录失败！');return''}else{var rtn= $$('XTXAPP').SOF_DecryptData(CerID,JiaMiData);if(rtn==''){ alert('解密失败！');}return rtn;}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                // Returns the issuer without writing a field.
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var strCert=$$('XTXAPP').SOF_ExportUserCert(GetCertID());if(strCert==''){alert('获取用户证书错误！')}return $$('XTXAPP').SOF_GetCertInfo(strCert,34);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                //密码

                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(15, pwd, 'EnterSafe CSP (ePass3000) v1.0 for BJCA');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            // The caller receives one script block that holds only the branch chosen by
            // `UseCustomLayOut`.
            return sb;
        }
        /// <summary>
        /// 输出协同js用的html格式文本
        /// </summary>
        /// <returns>输出协同js用的html格式文本</returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder; no collaborative script is produced.
            StringBuilder sb = new StringBuilder();
            return sb;
        }
        /// <summary>
        /// 验证密码是否正确用
        /// </summary>
        /// <param name="strPwd">strPwd</param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {

            // The result is the constant 2 for any `strPwd`, and no device call is made.
            return 2;
        }
        /// <summary>
        ///0-明文；1-密文；2-密文，调用Decrypt解密时需要用户确认PIN码
        /// </summary>
        /// <returns>0-明文；1-密文；2-密文，调用Decrypt解密时需要用户确认PIN码</returns>
        public override int GetCerType()
        {
            // Per the summary, 1 selects ciphertext with no extra PIN confirmation step on
            // `Decrypt`.
            return 1;
        }
        #endregion
    }
}
