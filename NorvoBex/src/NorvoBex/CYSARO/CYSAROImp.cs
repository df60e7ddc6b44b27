/*
 * Wraps a hardware key's SOFSDK API behind the CommonCA contract and also emits matching
 * browser-side JavaScript that drives a SecX object. On the desktop side, most operations first
 * make sure the container string conStr is known by calling UserList, then export certificates,
 * sign, verify, encrypt or decrypt through SOFSDK objects. State is shared through instance
 * fields: conStr, the cached signing and encryption certificates, the lazily built certificate
 * collection and the PIN. The PIN is fetched once, from the registry or from a password dialog,
 * and is cleared when a check fails. A server-side verification path posts JSON over HTTP instead
 * of using the local key.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;
using System.Reflection;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace NorvoBex.CYSARO
{
    class CYSAROImp : CommonCA
    {
        /// <summary>
        /// GetProgID returns this array itself, so callers get two empty strings rather than null,
        /// and any write into the array changes what later calls see.
        /// </summary>
        private string[] ProgIDS = new string[] {"", ""};
        /// <summary>
        /// Filled only from the second segment of SOF_GetUserList's "||"-separated text when there
        /// are exactly two segments. A later lookup that doesn't yield two segments leaves the
        /// previous value in place.
        /// </summary>
        public string conStr;//连接句柄
        public string signCer;//签名证书
        public string encCer;//加密证书
        /// <summary>
        /// Holds the last signature produced by SignData, and encStr the last ciphertext produced
        /// by GetEncryptSK.
        /// </summary>
        public string signStr;//签名值
        public string encStr;//加密基因
        /// <summary>
        /// An empty string means no PIN has been obtained yet. GetPinFromUser fills it, and
        /// CheckUserPin resets it to empty on any failed check so the next operation asks again.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER in which GetUserPin looks for a value whose name is the
        /// device number.
        /// </summary>
        private static string REGSOFTKEYNAME = @"SOFTWARE\AlvorioDetecitonTool\Keys";
        /// <summary>
        /// Only this file's existence matters: the stored-PIN lookup in GetPinFromUser is tried
        /// only when it is present next to the executable.
        /// </summary>
        string DetectionToolPath = Application.StartupPath + @"\DetectionTool2.exe";

        /// <summary>
        /// Created on first need by whichever method uses it and then reused for the life of the
        /// instance.
        /// </summary>
        SOFSDK.ICertificateCollectionX certificateCollectionX;


        /// <summary> 
        /// 调用供应商CA驱动得到CA的类型
        /// </summary>
        /// <returns>CA 类型 </returns>
        public override int CAType()
        {
            // Returns a fixed value; no device call is made.
            return 372;
        }

        /// <summary> 
        /// 调用供应商CA驱动初始化
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns>int</returns>
        public override int CAInit(int CAType)
        {
            // Nothing inside the try can throw, so the result is always 1.
            try
            {
                //没有初始化动作，直接返回
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CYSARO驱动初始化异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取注册ID
        /// </summary>
        /// <returns>注册ID</returns>
        public override string[] GetProgID()
        {
            // Returns the field reference, not a copy.
            return this.ProgIDS;
        }

        /// <summary>
        /// 注销CA
        /// </summary>
        public override void CAClose()
        {
            // No teardown happens, so conStr, cached certificates and the PIN remain on the
            // instance after this call.
            return;
        }

        /// <summary>
        /// 根据证书获取签发者
        /// </summary>
        /// <returns>string签发者</returns>
        public override string GetIssuer()
        {
            // The issuer comes from the CYSAROIssuer app setting, not from a certificate. A
            // missing or empty setting yields "" rather than null.
            string epointca_paramthree = System.Configuration.ConfigurationManager.AppSettings["CYSAROIssuer"];
            if (string.IsNullOrEmpty(epointca_paramthree)) epointca_paramthree = "";
            return epointca_paramthree;
        }

        /// <summary>
        /// Exports the signing certificate into signCer, finding the container first if needed. Any
        /// exception returns false without logging and leaves signCer unchanged, so callers that
        /// ignore the result continue with an empty value.
        /// </summary>
        public bool InitSignCer()
        {

            try
            {
                // The container is looked up only once; later calls reuse the cached conStr.
                if (this.conStr == "" || this.conStr == null)
                {
                    this.UserList();
                }
                if (certificateCollectionX == null)
                {
                    certificateCollectionX = new SOFSDK.ICertificateCollectionX();
                }
                // Cached in signCer so GetCertUnitName and GetCertSKID can read it without
                // exporting again.
                this.signCer = certificateCollectionX.SOF_ExportUserCert(this.conStr);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Same pattern as InitSignCer, but fills encCer, which GetEncryptSK uses when no
        /// certificate file is given.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                if (this.conStr == "" || this.conStr == null)
                {
                    this.UserList();
                }
                if (certificateCollectionX == null)
                {
                    certificateCollectionX = new SOFSDK.ICertificateCollectionX();
                }
                this.encCer = certificateCollectionX.SOF_ExportExChangeUserCert(this.conStr);
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// User对象列表
        /// </summary>
        /// <returns>int 列表数量</returns>
        public int UserList()
        {
            // Returns 1 whenever a container is known and 0 when none is known or the SDK throws.
            // For example, "a||b" splits into two parts and sets conStr to "b". "a" or "a||b||c"
            // leave conStr as it was, and because empty entries are removed, "a||" gives one part
            // and is ignored too.
            try
            {
                SOFSDK.User user = new SOFSDK.User();
                string rtn = user.SOF_GetUserList();
                string[] arrX500 = rtn.Split(new string[] {"||"}, System.StringSplitOptions.RemoveEmptyEntries);
                if (arrX500.Length == 2)
                {
                    this.conStr = arrX500[1];
                }
                // This tests the field, not this call's parse, so a container found by an earlier
                // call still yields 1 even if this list didn't split into two parts.
                if (this.conStr == null) return 0;
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("CYSARO的UserList异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 初始化签名证书和加密证书
        /// </summary>
        /// <param name="CertType">证书类型</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns>int 初始化成功返回1</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // All three arguments are ignored; success means only that a container could be
                // found.
                return UserList();
            }
            catch (Exception ex)
            {
                ShowLog("CYSARO证书初始化异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>string证书序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // The serial number is read through GetSignCertInfo on the collection without
                // passing conStr or signCer, so this does not depend on UserList having run.
                if (certificateCollectionX == null)
                {
                    certificateCollectionX = new SOFSDK.ICertificateCollectionX();
                }
               
                return certificateCollectionX.GetSignCertInfo().SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("CYSARO证书获取单位名称异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns>证书单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                // Exports the signing certificate on first use. If InitSignCer fails it does so
                // silently, and SOF_GetCertInfo is then called with the still-empty signCer; any
                // exception lands in the catch and yields "".
                if (this.signCer == "" || this.signCer == null)
                {
                    this.InitSignCer();
                }
                if (certificateCollectionX == null)
                {
                    certificateCollectionX = new SOFSDK.ICertificateCollectionX();
                }
                return certificateCollectionX.SOF_GetCertInfo(this.signCer).SubjectCN;
            }
            catch (Exception ex)
            {
                // This getter logs through WriteLog at Error level, while the neighbouring getters
                // use ShowLog.
                WriteLog(LogLevel.Error, "CYSARO证书获取单位名称异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>证书有效期</returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (certificateCollectionX == null)
                {
                    certificateCollectionX = new SOFSDK.ICertificateCollectionX();
                }
                // The NotAfterSystemTime property is returned as the SDK formats it; no parsing
                // happens here.
                return certificateCollectionX.GetSignCertInfo().NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("CYSARO证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的用户DN
        /// </summary>
        /// <param name="WhichDN">预留参数</param>
        /// <returns>证书的用户DN</returns>
        public override string GetCertDN(string WhichDN)
        {
            // WhichDN is ignored; the value returned is the Issuer property of the signing
            // certificate info.
            try
            {
                if (certificateCollectionX == null)
                {
                    certificateCollectionX = new SOFSDK.ICertificateCollectionX();
                }
                return certificateCollectionX.GetSignCertInfo().Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("CYSARO证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书的公钥
        /// </summary>
        /// <returns>string签名证书的公钥</returns>
        public override string GetCertConext()
        {
            try
            {
                // Unlike GetCertUnitName, this exports on every call and overwrites the cached
                // signCer with the fresh value.
                if (this.conStr == "" || this.conStr == null)
                {
                    this.UserList();
                }
                if (certificateCollectionX == null)
                {
                    certificateCollectionX = new SOFSDK.ICertificateCollectionX();
                }
                this.signCer = certificateCollectionX.SOF_ExportUserCert(this.conStr);
                return this.signCer;

            }
            catch (Exception ex)
            {
                ShowLog("CYSARO证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Steps run in a fixed order: obtain the PIN, reject empty or "undefined", verify it with
        /// CheckUserPin, make sure a container is known, then sign. nDigest is not used. Each early
        /// exit and any exception returns "".
        /// </summary>
        public override String SignData(String strData, Int16 nDigest)
        {
            try
            {
                if (this.pin == "")
                {
                    this.GetPinFromUser();
                }
                // The literal text "undefined" is refused the same way as an empty PIN.
                if (this.pin == "" || this.pin == "undefined")
                {
                    return "";
                }
                // CheckUserPin logs in with the PIN. On any result other than 1 it has already
                // cleared pin, so the next SignData call asks for it again.
                if (this.CheckUserPin(this.pin) != 1)
                {
                    return "";
                }
                // CheckUserPin sets conStr itself when the list splits into two parts, so this
                // lookup usually finds it already filled.
                if (this.conStr == "" || this.conStr == null)
                {
                    this.UserList();
                }
                SOFSDK.Crypto crypto = new SOFSDK.Crypto();

                this.signStr = crypto.SOF_SignData(this.conStr, strData);

                return this.signStr;
            }
            catch (Exception ex)
            {
                ShowLog("CYSARO签名异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer"> 证书</param>
        /// <param name="StrDs">签名</param>
        /// <param name="nDigest">HASH算法</param>
        /// <param name="strAddress">预留参数</param>
        /// <param name="intPort">预留参数</param>
        /// <param name="intSerVerify">预留参数</param>
        /// <returns> string 验签成功返回1 </returns>
        public override string DataVerify(String strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Local verification only: nDigest, address, port and server-verify flag are not used.
            // The result is the string "1" when the SDK reports a valid signature, and "0"
            // otherwise or on any exception.
            try
            {
                SOFSDK.Crypto crypto = new SOFSDK.Crypto();
                bool rtn = crypto.SOF_VerifySignedData(strCer, strOrgData, StrDs);
                if (rtn)
                {
                    return "1";
                }
                else { return "0"; }
            }
            catch (Exception ex)
            {
                ShowLog("CYSARO验签异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// Sends jsonParas as a UTF-8 JSON POST body and returns the response body as text. When
        /// the server answers with an error status, the body of that error reply is read and
        /// returned instead of throwing.
        /// </summary>
        public static string Post(string Url, string jsonParas)
        {
            HttpWebRequest request = (HttpWebRequest) WebRequest.Create(Url);
            request.Method = "POST";
            request.ContentType = "application/json";
            string strPara = jsonParas;
            byte[] bytes = Encoding.UTF8.GetBytes(strPara);
            // ContentLength must be the byte count, not the character count: for example, two CJK
            // characters are 6 UTF-8 bytes, so using the string length would declare 2 and
            // truncate the body.
            request.ContentLength = bytes.Length; //设置写入的长度
            //写入一个请求
            Stream stream;
            try
            {
                stream = request.GetRequestStream();
            }
            catch (Exception ex)
            {
                stream = null;
            }
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();
            HttpWebResponse response;
            //得到响应结果
            try {
                response = (HttpWebResponse) request.GetResponse();
            }
            catch (WebException webExc)
            {
                // GetResponse throws WebException for 4xx and 5xx statuses, but the reply still
                // carries a body; taking the response from the exception lets the caller parse the
                // server's JSON in those cases too.
                response = (webExc.Response as HttpWebResponse);
            }
            StreamReader responseReader = new StreamReader(response.GetResponseStream());//读入信息
            //读取反馈
            string quest_return = responseReader.ReadToEnd(); //读取返回的数据
            responseReader.Close();
            return quest_return;
        }

        /// <summary>
        /// Uses Encoding.Default, which on .NET Framework is the machine's ANSI code page rather
        /// than the UTF-8 used by Post. The Base64 text sent to the server therefore depends on
        /// that code page for any non-ASCII input.
        /// </summary>
        public string encode64(string asiStr)
        {
            return Convert.ToBase64String(Encoding.Default.GetBytes(asiStr));
        }

        /// <summary>
        /// Server-side verification: the URL comes from the ZGJCJTURL app setting, with a built-in
        /// fallback when the setting is empty. The return values run the other way from DataVerify:
        /// "0" when the server's code is 1, and "1" for any other code, a missing field or any
        /// exception.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                string url = System.Configuration.ConfigurationManager.AppSettings["ZGJCJTURL"];
                if (string.IsNullOrEmpty(url)) url = "http://svs-server.example:8813/api/svs/v1/APP_ID_PLACEHOLDER/verify";
                // Stays 0 unless the reply parses, so any path that skips the assignment ends up
                // returning "1".
                int result = 0;
                string temp = encode64(OrgDate);
                // requestId, type and verifyLevel are fixed values and algo is "SM2". The original
                // text goes as Base64 from encode64, while the certificate and signature are
                // passed exactly as received.
                string clientJson = new JObject { { "requestId", "1234" }, { "type", 1 }, { "cert", Cer }, { "inData", temp }, { "algo", "SM2" }, { "signature", Ds }, { "verifyLevel", 0 }
                }.ToString();
                JObject json = JObject.Parse(Post(url, clientJson));
                if (json != null)
                {
                    
                    // The code field must parse as an integer. A missing "code", "msg" or "data"
                    // field makes ToString throw on null, so the catch returns "1".
                    result = Convert.ToInt32(json["code"].ToString());
                    string rtnMsg = json["msg"].ToString();
                    string rtnData = json["data"].ToString();
                }

                
                if (result == 1)
                {
                    return "0";
                }
                else return "1";

            }
            catch (Exception ex)
            {
                ShowLog("CYSARO验签异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace + "验签原文：" + OrgDate + "验签签名证书公钥：" + Cer + "验签签名值：" + Ds);
                return "1";
            }
        }
        /// <summary>
        /// 获取加密证书的公钥
        /// </summary>
        /// <returns>string 加密证书的公钥</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Re-exports on every call and overwrites encCer, so a later GetEncryptSK without
                // a file path uses this fresh value.
                if (this.conStr == "" || this.conStr == null)
                {
                    this.UserList();
                }
                if (certificateCollectionX == null)
                {
                    certificateCollectionX = new SOFSDK.ICertificateCollectionX();
                }
                this.encCer = certificateCollectionX.SOF_ExportExChangeUserCert(this.conStr);
                return this.encCer;
            }
            catch (Exception ex)
            {
                ShowLog("CYSARO证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData">加密请求参数</param>
        /// <param name="strCertPath">加密证书路径</param>
        /// <returns>string 加密值</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Chooses a certificate source by path. If strCertPath names an existing file, that
            // PEM file is used; otherwise, including for a null path, for which File.Exists
            // returns false, the key's encryption certificate is used.
            string result;
            if (File.Exists(strCertPath))
            {
                ShowLog("\tCYSARO使用软证书加密");
                // Strips the PEM armour and line breaks to leave the bare Base64 body. For
                // example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\nAb==\r\n-----END
                // CERTIFICATE-----" becomes "MIIBAb==". Reading the file sits outside the try, so
                // I/O errors reach the caller.
                string cer_str = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "")
                    .Replace("-----END CERTIFICATE-----", "");
                cer_str = cer_str.Replace("\r", "");
                cer_str = cer_str.Replace("\n", "");
                try
                {
                    SOFSDK.Crypto crypto = new SOFSDK.Crypto();
                    // The encryption method is set on each new Crypto instance before
                    // SOF_EncryptData; both branches do this because each creates its own
                    // instance.
                    crypto.SOF_SetEncryptMethod(1025);
                    this.encStr = crypto.SOF_EncryptData(cer_str, strData);
                    result = this.encStr;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "CYSARO证书公钥加密异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                    result = "";
                }
            }
            else
            {
                try
                {
                    // InitEncCer fails silently, so if it cannot export, the empty encCer is what
                    // gets passed to SOF_EncryptData.
                    if (this.encCer == "" || this.encCer == null)
                    {
                        this.InitEncCer();
                    }
                    SOFSDK.Crypto crypto = new SOFSDK.Crypto();
                    crypto.SOF_SetEncryptMethod(1025);
                    this.encStr = crypto.SOF_EncryptData(this.encCer, strData);
                    result = this.encStr;
                }
                catch (Exception ex)
                {
                    ShowLog("CYSARO读Key加密异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                    result = "";
                }
            }
            return result;
        }

        /// <summary>
        /// Looks up a stored value named after the device number and passes it to
        /// ComFunction.Decrypt3DES with a key string made from the device number padded with '0' or
        /// cut to 8 characters. For example, "AB12" becomes "AB120000" and "0123456789AB" becomes
        /// "01234567". A missing value or any exception gives "".
        /// </summary>
        private static string GetUserPin(string deviceNum)
        {
            try
            {
                string data =
                    GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME,
                        deviceNum);

                if (data != "")
                {
                    return NorvoBex.ComFunction.Decrypt3DES(data, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                return "";
            }
            catch (Exception)
            {
                return "";
            }

        }


        /// <summary>
        /// Returns "" when the subkey is absent. A missing value also gives "", because GetValue
        /// returns null and the ToString exception is swallowed.
        /// </summary>
        private static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string result = "";
            RegistryKey openSubKey = root.OpenSubKey(subkey, true);
            if (openSubKey != null)
            {
                try
                {
                    result = openSubKey.GetValue(name).ToString();
                }
                catch (Exception)
                {
                }
            }
            return result;
        }


        /// <summary>
        /// A stored PIN is tried first, and only when the detection tool file exists and a device
        /// number is returned. A non-empty stored PIN is used without prompting. Otherwise a modal
        /// password dialog runs and its passText becomes the PIN. Callers inspect the pin field
        /// rather than the return value.
        /// </summary>
        private string GetPinFromUser()
        {
            try
            {
                if (this.pin == "")
                {
                    if (File.Exists(DetectionToolPath))
                    {
                        string deviceNum = GetDeviceNum();
                        if (deviceNum != null)
                        {
                            string data = "";
                            data = GetUserPin(deviceNum);
                            this.pin = data;
                            if (this.pin != "")
                                return this.pin;
                        }
                    }
                    // Reached when the tool file is absent, the device number is null, or the
                    // registry gave no PIN.
                    frmPassWord passwordForm = new frmPassWord();
                    passwordForm.ShowDialog();
                    this.pin = passwordForm.passText;
                }
                return this.pin;
            }
            catch (Exception)
            {
                return "";
            }

        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData">通过加密方法获取到的加密基因（密钥密文）。</param>
        /// <returns> string 解密值</returns>
        public override string GetDecryptSK(string strData)
        {
            // Unlike SignData, this does not call CheckUserPin. The cached PIN goes straight to
            // SOF_DecryptData together with the container, after the same empty and "undefined"
            // checks.
            try
            {
                if (this.pin == "")
                {
                    this.GetPinFromUser();
                }
                if (this.pin == "" || this.pin == "undefined")
                {
                    return "";
                }
                if (this.conStr == "" || this.conStr == null)
                {
                    this.UserList();
                }
                SOFSDK.Crypto crypto = new SOFSDK.Crypto();
                // Uses the same encryption method value as GetEncryptSK, so data produced there is
                // decrypted with matching settings.
                crypto.SOF_SetEncryptMethod(1025);

                return crypto.SOF_DecryptData(this.conStr, this.pin, strData);
            }
            catch (Exception ex)
            {
                ShowLog("CYSARO数据解密异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 浏览器插件JS函数文本
        /// </summary>
        /// <returns>插件JS函数文本-StringBuilder</returns>
        public override StringBuilder EpClientJS()
        {
            // Builds JavaScript text in which each step calls one SecX function and continues in
            // its callback, storing the result in a page-level variable. connect fills con,
            // signcert, encert, yxq, dn, sn, cn, divcenum and subjectId in that order and calls
            // callback(true) only after the last step. A synchronous exception in any step calls
            // callback(false). The [PID] markers are left as literal text here.
            StringBuilder js = new StringBuilder();
            js.AppendLine("const secX = new SecX(); let process = false;");
            js.AppendLine("function apiBeforeAct() { process = true; }");
            js.AppendLine(
                "var con = ''; var sn = ''; var cn = ''; var signcert = ''; var encert = ''; var yxq = '';var ck = ''; var dn = ''; var tt = ''; var pin = ''; var pindes = ''; var divcenum = '';var subjectId = '';");
            // con is the second '||' segment, as in UserList. The JavaScript split keeps empty
            // entries, though, so "a||" gives con = "" where the C# side would leave conStr
            // unchanged.
            js.AppendLine(
                "function connect(callback){try{ apiBeforeAct(); secX.SOF_GetUserList(function(ret){  con = ret.list.split('||')[1]; GetSignCert(callback); })}catch(exception){callback(false);}}");
            js.AppendLine(
                "function GetSignCert(callback){try{ apiBeforeAct(); secX.SOF_ExportUserCert(con, function(ret){  signcert = ret.cert; GetEncerCert(callback); })}catch(exception){callback(false);}}");
            js.AppendLine(
                "function GetEncerCert(callback){try{ apiBeforeAct(); secX.SOF_ExportExChangeUserCert(con, function(ret){  encert = ret.cert; GetCertYouXiaoQi(callback); })}catch(exception){callback(false);}}");

            // Each of these steps reads one certInfo value into its own variable; the numeric
            // selectors are passed through as they are.
            js.AppendLine(
                "function GetCertYouXiaoQi(callback){try{ apiBeforeAct(); secX.SOF_GetCertInfo(signcert, 54, function(ret){ yxq = ret.certInfo;  GetDN(callback); })}catch(exception){callback(false);}}");
            js.AppendLine(
                "function GetDN(callback){try{ apiBeforeAct(); secX.SOF_GetCertInfo(signcert, 5, function(ret){  dn = ret.certInfo; GetSN(callback); })}catch(exception){callback(false);}}");
            js.AppendLine(
                "function GetSN(callback){try{ apiBeforeAct(); secX.SOF_GetCertInfo(signcert, 2, function(ret){  sn = ret.certInfo; GetCN(callback); })}catch(exception){callback(false);}}");
            js.AppendLine(
                "function GetCN(callback){try{ apiBeforeAct(); secX.SOF_GetCertInfo(signcert, 49, function(ret){  cn = ret.certInfo;  GetDiviceNUM(callback); })}catch(exception){callback(false);}}");
            js.AppendLine(
                "function GetDiviceNUM(callback){try{ apiBeforeAct(); secX.SOF_GetDeviceInfo(con, 520, function(ret){  divcenum = ret.devInfo; GetSubjectID(callback); })}catch(exception){callback(false);}}");
            js.AppendLine(
                "function GetSubjectID(callback){try{ apiBeforeAct(); secX.SOF_GetCertInfo(signcert, 18, function(ret){  subjectId = ret.certInfo;  callback(true); })}catch(exception){callback(false);}}");


            //检查pin码
            js.AppendLine(
                "function checkpin(pwd, callback){try{ apiBeforeAct(); secX.SOF_GetUserList(function(ret){  con = ret.list.split('||')[1]; checkpin2(pwd, callback); })}catch(exception){callback(0);}}");
            js.AppendLine(
                "function checkpin2(pwd, callback){try{ apiBeforeAct(); secX.SOF_Login(pwd, con, function(ret){ if(ret.errCode == '0'){pindes = pwd; callback(1);} else{pindes = '';checkpincount();callback(0);} })}catch(exception){pindes = '';checkpincount();callback(0);}}");
            js.AppendLine(
                "function checkpincount(){try{ apiBeforeAct(); secX.SOF_GetPinRetryCount(con, function(ret){ alert('密码校验剩余次数：'+ret.remainCount); })}catch(exception){}}");

            //签名
            js.AppendLine(
                "function SignData(OrgData, callback){try{ apiBeforeAct(); secX.SOF_GetUserList(function(ret){  con = ret.list.split('||')[1]; SignData1(OrgData, callback); })}catch(exception){$$('[PID]DS').value=''; callback('');}}");
            js.AppendLine(
                "function SignData1(OrgData, callback){try{ apiBeforeAct(); secX.SOF_ExportUserCert(con, function(ret){  signcert = ret.cert; SignData2(OrgData, callback); })}catch(exception){$$('[PID]DS').value=''; callback('');}}");
            js.AppendLine(
                "function SignData2(OrgData, callback){try{ apiBeforeAct(); secX.SOF_SignData(con, OrgData, function(ret){  var rtn = ret.signValue; $$('[PID]DS').value=rtn; callback(rtn); })}catch(exception){callback('');}}");

            //验签
            js.AppendLine(
                "function VerifyData(OrgData, SingCerInfo, SinInfo, callback){try{ apiBeforeAct(); secX.SOF_VerifySignedData(SingCerInfo, OrgData, SinInfo, function(ret){  var rtn = ret.errCode; if(rtn == 0)callback(true); else{callback(false);} })}catch(exception){callback(false);}}");

            //加密
            js.AppendLine(
                "function Encrypt(OrgData, callback){try{ apiBeforeAct(); secX.SOF_GetUserList(function(ret){  con = ret.list.split('||')[1]; Encrypt1(OrgData, callback); });}catch(exception){callback('');}}");
            js.AppendLine(
                "function Encrypt1(OrgData, callback){try{ apiBeforeAct(); secX.SOF_SetEncryptMethod(1025, function(ret){   Encrypt2(OrgData, callback);})}catch(exception){callback('');}}");
            js.AppendLine(
                "function Encrypt2(OrgData, callback){try{ apiBeforeAct(); secX.SOF_ExportExChangeUserCert(con, function(ret){  encert = ret.cert; Encrypt3(encert, OrgData, callback);})}catch(exception){callback('');}}");
            js.AppendLine(
                "function Encrypt3(encert, OrgData, callback){try{ apiBeforeAct(); secX.SOF_EncryptData(encert, OrgData, function(ret){  var rtn = ret.encData; callback(rtn); })}catch(exception){callback('');}}");

            //解密
            js.AppendLine(
                "function Decrypt(JiaMiData, callback){try{ apiBeforeAct(); secX.SOF_GetUserList(function(ret){  con = ret.list.split('||')[1]; Decrypt2(JiaMiData, callback); });}catch(exception){callback('');}}");
            js.AppendLine(
                "function Decrypt2(JiaMiData, callback){try{ if(pindes == ''){callback('');}apiBeforeAct(); secX.SOF_DecryptData(con,JiaMiData, pindes, function(ret){ callback(ret.outData); });}catch(exception){callback('');}}");


            // These bodies are empty, so their catch branches never run.
            js.AppendLine("function InitSignCer(){ try{ }catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            js.AppendLine("function InitEncCer(){ try{ }catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            //初始化控件
            js.AppendLine(
                "EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            js.AppendLine(
                "EpCaObj.prototype.InitClientCertAsync = function (callback) { try{ connect(callback);}catch(ex){ThrowEx('请安装最新版驱动程序后再次进行相关操作!');}}");

            //基本信息
            js.AppendLine(
                "EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = sn; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine(
                "EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = cn; $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine(
                "EpCaObj.prototype.SignCert = function () { try{ var rtn = signcert;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            js.AppendLine(
                "EpCaObj.prototype.EncCert = function () { try{ var rtn = encert; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine(
                "EpCaObj.prototype.DeviceNum = function () { try{ var rtn = divcenum; $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine(
                "EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = subjectId; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            js.AppendLine(
                "EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = yxq; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Opens a local WebSocket, using wss when the page is served over https, and asks for
            // the certificate list. The onmessage handler is then replaced so that the next reply,
            // the seal list, goes to the second handler. That handler joins the seals as
            // "1-name@@@pic", separated by "|||"; two seals A and B give "1-A@@@p1|||2-B@@@p2".
            js.AppendLine(
                "EpCaObj.prototype.QianZhangInfo = function (callback) { let webSocket=new WebSocket(\"https:\"==document.location.protocol?\"wss://localhost:16088\":\"ws://localhost:16088\");webSocket.onopen=function(){let certId=\"\";webSocket.send('{\"name\":\"OESV4_GetCertList\",\"id\":1} ');webSocket.onmessage=function(res){let data=JSON.parse(res.data);certId=JSON.parse(data.list)[0].certId;webSocket.send('{\"name\":\"OESV4_GetSealListex\",\"isOnline\":0} ');webSocket.onmessage=function(res){let sealList=JSON.parse(res.data);let sealListInfo;let split = '|||';let seals = JSON.parse(sealList.seals);let sealInfo;for(let index=0;index<seals.length;index++){sealInfo = seals[index]; if(index != 0) {sealListInfo += split+(index+1)+'-'+sealInfo.sealName+'@@@'+sealInfo. sealPic;}else{sealListInfo = index+1+'-'+sealInfo.sealName+'@@@'+sealInfo. sealPic;}  }var rtn = sealListInfo; $$('[PID]QZ').value=rtn; callback(rtn);};};};}");
            //加密解密签名验签类
            js.AppendLine(
                "EpCaObj.prototype.SignDataAsync = function (OrgData ,callback) { try{  $$('[PID]OrgData').value=OrgData; SignData(OrgData, callback); }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            js.AppendLine(
                "EpCaObj.prototype.VerifyDataAsync = function (OrgData, SingCerInfo, SinInfo ,callback) { try{ VerifyData(OrgData, SingCerInfo, SinInfo, callback); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                
            js.AppendLine(
                "EpCaObj.prototype.EncryptAsync = function (OrgData, callback) {try{  Encrypt(OrgData, callback);  } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            js.AppendLine(
                "EpCaObj.prototype.DecryptAsync = function (JiaMiData, callback){try{ Decrypt(JiaMiData, callback); }catch(ex) { ThrowEx('解密过程出现异常');}}");

            //检查pin码
            js.AppendLine(
                "EpCaObj.prototype.CheckPinAsync = function (pwd ,callback) { try{ checkpin(pwd, callback);  } catch(ex){return 0;}}");

            // Returns dn as filled by the connect chain, without writing any page field.
            js.AppendLine(
                "EpCaObj.prototype.Bfjg = function () { try{ return dn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            return js;
        }


        /// <summary>
        /// 插件HTML对象文本
        /// </summary>
        /// <returns>插件HTML对象文本-StringBuilder</returns>
        public override StringBuilder EpClientObj()
        {
            // Returns a new, empty builder; no object markup is produced.
            return new StringBuilder();
        }


        /// <summary>
        /// 插件JS模板文本
        /// </summary>
        /// <returns>插件JS模板文本-StringBuilder</returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            // Requires an ASP.NET request context: HttpContext.Current is null outside a request,
            // and the resulting exception is not caught here. ApplicationPath "/" gives "/", while
            // "/app" or "/app/" both give "/app/".
            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            js.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/SecX.js\"></script>");
            return js;
        }


        /// <summary>
        /// Cab/JRE引用名称接口
        /// </summary>
        /// <returns>Cab/JRE引用名称</returns>
        public override string EpClientAxdName()
        {
            // Returns an empty name.
            return "";
        }


        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>证书类型</returns>
        public override string ZhengShuType()
        {
            // Returns a fixed value; the same holds for GetCerType below.
            return "2";
        }

        /// <summary>
        /// 校验pin码
        /// </summary>
        /// <param name="strPwd">pin码</param>
        /// <returns>MC_USERPIN_CHECK_1验证成功 MC_USERPIN_CHECK_2验证失败 MC_USERPIN_CHECK_0验证异常</returns>
        public override int CheckUserPin(String strPwd)
        {
            try
            {
                // The container is re-read on every check. The result is 1 on successful login and
                // 2 when there is no container, the login fails or anything throws; 0 is never
                // returned.
                SOFSDK.User user = new SOFSDK.User();
                string rtn = user.SOF_GetUserList();
                string[] arrX500 = rtn.Split(new string[] {"||"}, System.StringSplitOptions.RemoveEmptyEntries);
                if (arrX500.Length == 2)
                {
                    this.conStr = arrX500[1];
                }
                if (this.conStr == null)
                {
                    this.pin = "";
                    return 2;
                }
                if (user.SOF_Login(this.conStr, strPwd))
                    return 1;
                else
                {
                    // The retry count is fetched by reflection: the SOFSDK assembly is loaded by
                    // name, a new User is created and SOF_GetPinRetryCount is invoked with conStr.
                    // An int -1 shows the failure message; any other value is shown as is. If the
                    // method is not found, the resulting exception is caught and 2 is returned.
                    var type = Assembly.Load("SOFSDK").GetType(@"SOFSDK.User");
                    var sofUser = Activator.CreateInstance(type);
                    var pinRetryCount = type.GetMethod(@"SOF_GetPinRetryCount").Invoke(sofUser, new object[] {this.conStr});
                    if (pinRetryCount is int && ((int) pinRetryCount) == -1)
                        MessageBox.Show($"获取密码校验剩余次数失败！");
                    else
                        MessageBox.Show($"密码校验剩余次数：{pinRetryCount}");
                    // Clearing the PIN makes the next SignData or GetDecryptSK obtain a new one
                    // instead of reusing the rejected value.
                    this.pin = "";
                    return 2;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CYSARO驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 获取设备序列号
        /// </summary>
        /// <returns>设备序列号</returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Refreshes conStr from the user list on every call, unlike GetDeviceNumWithLic,
                // and returns "" when no container is known or on any exception. The selector is
                // passed as is.
                SOFSDK.User user = new SOFSDK.User();
                string rtn = user.SOF_GetUserList();
                string[] arrX500 = rtn.Split(new string[] {"||"}, System.StringSplitOptions.RemoveEmptyEntries);
                if (arrX500.Length == 2)
                {
                    this.conStr = arrX500[1];
                }
                if (this.conStr == null)
                {

                    return "";
                }
                SOFSDK.Device device = new SOFSDK.Device();
                //获取唯一标识符
                string uuidNumber = device.SOF_GetDeviceInfo(conStr, 520);
                return uuidNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CYSARO驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// lic is not used; the container is looked up only when conStr is empty.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                if (this.conStr == "" || this.conStr == null)
                {
                    this.UserList();
                }
                SOFSDK.Device device = new SOFSDK.Device();
                //获取唯一标识符
                string uuidNumber = device.SOF_GetDeviceInfo(conStr, 520);
                return uuidNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CYSARO驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取设备厂商
        /// </summary>
        /// <returns>设备厂商</returns>
        public override string GetDevCompany()
        {
            try
            {
                if (this.conStr == "" || this.conStr == null)
                {
                    this.UserList();
                }
                SOFSDK.Device device = new SOFSDK.Device();
                // Reads a different device-info selector from the same container, returning "" on
                // any exception.
                return device.SOF_GetDeviceInfo(this.conStr, 516);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "CYSARO驱动获取介质厂商异常：" + ex.Message + Environment.NewLine + "CYSARO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>证书类型</returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 自定义获取UKKEY序列号规则
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            // Nothing inside the try can throw, so the result is always "1".
            try
            {
                return "1";
            }
            catch (Exception ex)
            {
                return "0";
            }
        }

        /// <summary>
        /// 是否需要验证CA根证书(默认TRUE，国密过程中，无法有效验证)
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Returns false, so callers skip the root certificate check for this implementation.
            return false;
        }

        /// <summary>
        /// Builds a new dictionary on every call with three fixed Base64 entries: original data,
        /// certificate and signature value. Nothing in it is read from the device, so it is the
        /// same for every key.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dicSignInfo = new Dictionary<string, string>()
            {
                {
                    "数据原文",
                    "MQ=="
                },
                {
                    "数据公钥",
                    "MIIE+zCCBJ+gAwIBAgIIeQAAAAALBkQwDAYIKoEcz1UBg3UFADCBlTELMAkGA1UEBhMCQ04xITAfBgNVBAgMGOaWsOeWhue7tOWQvuWwlOiHquayu+WMujEVMBMGA1UEBwwM5LmM6bKB5pyo6b2QMScwJQYDVQQKDB7mlrDnlobmlbDlrZfor4HkuaborqTor4HkuK3lv4MxETAPBgNVBAsMCOaWsOeWhkNBMRAwDgYDVQQDDAdYSkNBU00yMB4XDTIxMDYwNzEwMjgyOFoXDTIyMDYwNzEwMjgyN1owggETMQswCQYDVQQGEwJDTjEPMA0GA1UECAwG5paw55aGMRgwFgYDVQQHDA/kuYzpsoHmnKjpvZDluIIxPDA6BgNVBAoMM+WFteWbouWFrOWFsei1hOa6kOS6pOaYk+S/oeaBr+S4gOS9k+WMluW5s+WPsOezu+e7nzEnMCUGA1UECwwe5YW15Zui5YWs5YWx6LWE5rqQ5Lqk5piT57O757ufMRswGQYDVQQqDBLmtYvor5Xkuozkuow4NzAwODQxGzAZBgNVBAEMEjIxMjEyMTIxMjEyMTIxMjEyMTEbMBkGA1UEFAwSMjEyMTIxMjEyMTIxMjEyMTIxMRswGQYDVQQDDBLmtYvor5Xkuozkuow4NzAwODQwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASjrqaHbIyBqCHxMt4leU14NDWI/7zwbf1fWYMTIxWcYPHRpmXxuHCFOT/BYDSU78qw2jAQhz+cna1DY2YfqaWuo4ICVDCCAlAwDAYDVR0TBAUwAwEBADAgBgNVHSUBAf8EFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwCwYDVR0PBAQDAgDAMBEGCWCGSAGG+EIBAQQEAwIAgDAfBgNVHSMEGDAWgBRyxUMJe5w/L/JeBXL/5THFPVGeVjCB3QYDVR0fBIHVMIHSMIGYoIGVoIGShoGPbGRhcDovLzEyNC4xMTcuMjQ1LjY4OjM4OS9DTj1YSkNBU00yLENOPVhKQ0FTTTIsIE9VPUNSTERpc3RyaWJ1dGVQb2ludHMsIG89eGpjYT9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Y2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwNaAzoDGGL2h0dHA6Ly8xMjQuMTE3LjI0NS42ODo4ODgwL2Rvd25sb2FkL1hKQ0FTTTIuY3JsMIHdBggrBgEFBQcBAQSB0DCBzTCBjQYIKwYBBQUHMAKGgYBsZGFwOi8vMTI0LjExNy4yNDUuNjg6Mzg5L0NOPVhKQ0FTTTIsQ049WEpDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89eGpjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTA7BggrBgEFBQcwAoYvaHR0cDovLzEyNC4xMTcuMjQ1LjY4Ojg4ODAvZG93bmxvYWQvWEpDQVNNMi5jZXIwHQYDVR0OBBYEFAKO1fJE31n7TXIzGqOJCUnNtIRFMAwGCCqBHM9VAYN1BQADSAAwRQIgSMzP1H1Pi2UqtDJgEVvgz47XBXH0PKhWzNHQBqTBsIUCIQDh6oGUX7VEFDUjNgaswCWwMzqwdI/f6P8E8BnFzQeSCg=="
                },
                {
                    "数据签名值",
                    "AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADqXhxMV/A2YWb4f5Y6z0TxA3pLQtORdkb8hEXXa4H/hwAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAA/oJCY1cJMjStxvGXVlvxp2s5uqmyMVSSc7sArGNFEJ8="
                }
            };

            return dicSignInfo;
        }

        /// <summary>
        /// Unlike the other getters there is no try/catch, so SDK exceptions reach the caller. The
        /// signing certificate cached by InitSignCer is reused rather than exported again.
        /// </summary>
        public override string GetCertSKID()
        {
            if (this.signCer == "" || this.signCer == null)
            {
                this.InitSignCer();
            }
            if (certificateCollectionX == null)
            {
                certificateCollectionX = new SOFSDK.ICertificateCollectionX();
            }
            return certificateCollectionX.SOF_GetCertInfo(this.signCer).SubjectKeyIDEntifier;
        }
    }
}
