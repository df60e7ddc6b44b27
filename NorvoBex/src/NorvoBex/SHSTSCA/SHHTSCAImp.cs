/*
 * Implements a CA driver on top of a UKey service that is reached through HTTPS JSON POST
 * requests, and generates the browser script for a local client. Most certificate queries repeat
 * the same chain. A type 100 request lists the keys and the keySN of the last entry is kept. A
 * type 200 request then fetches that key's certificate: usage 2 for the signing certificate, usage
 * 1 for the encryption certificate. A decode endpoint turns the certificate into fields such as
 * the serial number, the owner CN, the end of validity and the issuer parts. SignData and
 * GetDecryptSK first fill the cached PIN in hbpin from the registry or a password dialog, check it
 * with a type 101 request, and clear the cache when the check fails. Failures are logged and
 * reported as "" or "0" instead of being thrown.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;

namespace NorvoBex.SHSTSCA
{
    /// <summary>
    /// Each query makes its own round trips to the service. Between calls the class keeps only the
    /// PIN in hbpin, so a changed key list is seen on the next call.
    /// </summary>
    class SHHTSCAImp : NorvoBex.CommonCA
    {
        #region 全局变量

        /// <summary>
        /// Two empty entries, handed out by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        /// <summary>
        /// 缓存锁密码
        /// </summary>
        private string hbpin = "";

        /// <summary>
        /// GetPinFromUser reads a saved PIN from the registry only when this executable exists next
        /// to the application; otherwise it goes straight to the password dialog.
        /// </summary>
        private String DetectionToolPath = Application.StartupPath + "\\DetectionTool2.exe";

        /// <summary>
        /// CA证书验证URL
        /// </summary>
        private string caverifyurl = "";

        /// <summary>
        /// CA证书验证AppCode
        /// </summary>
        private string caverifyappcode = "";

        /// <summary>
        /// CA证书验证应用密码
        /// </summary>
        private string caverifyapppwd = "";

        #endregion

        #region 接口函数

        /// <summary>
        /// 获取CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed type code for this driver; nothing in this class reads it back.
            return 410;
        }
        /// <summary>
        /// 获取进程名称数组
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the shared field itself, so a caller that writes into the array changes what
            // every later call sees.
            return ProgIDS;
        }
        /// <summary>
        /// 驱动初始化
        /// </summary>
        /// <param name="CAType">CA类型</param>
        /// <returns>1成功，0失败</returns>
        public override int CAInit(int CAType)
        {
            // No setup is needed because each query contacts the service when it runs, so
            // initialisation reports 1 and the CAType argument is not used.
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LORVEBEX驱动初始化异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 释放驱动资源
        /// </summary>
        public override void CAClose()
        {

        }
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType">CA类型</param>
        /// <param name="szSignCert">字节流证书</param>
        /// <param name="szEncCert">字节流证书</param>
        /// <returns>成功1，失败0</returns>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            // Certificate data is fetched from the key on every query, so the certificate
            // arguments are not stored and the method reports 1.
            try
            {
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LORVEBEX证书初始化异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override String GetCertSN()
        {
            try
            {
                // Type 100 asks the service for the list of keys; its "data" member holds a JSON
                // array of key entries.
                String type = string.Format("{{\"type\":100}}");
                String GetUKeySsNInfoInfo = HttpPost(@"https://xk.sheca.com:18456/uk/action", type, "application/json");
                String keySN = "";
                // The "data" token is turned back into text and parsed again as an array. If
                // HttpPost returned null, the parse throws and the catch returns "".
                JArray GetUKeySsNInfoInfoArray = JArray.Parse(JObject.Parse(GetUKeySsNInfoInfo)["data"].ToString());
                // The loop overwrites keySN on each entry, so with several keys the last one wins.
                // With an empty array keySN stays "" and is still sent in the next request.
                foreach (JToken GetUKeySsNInfoInfoArrayChild in GetUKeySsNInfoInfoArray)
                {
                    keySN = ((JObject)GetUKeySsNInfoInfoArrayChild)["keySN"].ToString();
                }
                // Usage 2 selects the signing certificate of that key (GetCertEncrypt uses usage 1
                // for the encryption certificate). keySN is placed into the JSON text without
                // escaping.
                String certRequest = string.Format("{{\"type\":200,\"keySN\":\"{0}\",\"asymid\":1,\"usage\":2}}", keySN);
                // The "data" member is the certificate text; it is pasted unescaped into the
                // decode request below.
                String GetX509CertificateInfo = JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action", certRequest, "application/json"))["data"].ToString();
                // The OID list is sent as one comma-separated string, not as a JSON array.
                String DecodeX509Cert = string.Format("{{\"cert\":\"{0}\",\"oidArr\":\"{1}\"}}", GetX509CertificateInfo, "1.2.156.112570.11.205,1.2.156.112570.11.210");
                // Reads data.sn.value from the decoded certificate. A missing node throws inside
                // the indexer chain and ends in the catch, which returns "".
                return (String)JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/cert/decorder", DecodeX509Cert, "application/json"))["data"]["sn"]["value"];
            }
            catch (Exception ex)
            {
                // Network failures, parse errors and missing fields all end here, so callers see
                // only "" and must check the log for the reason.
                WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取单位名称
        /// </summary>
        /// <returns>用户名</returns>
        public override String GetCertUnitName()
        {
            try
            {
                // Same three-request chain as GetCertSN: list the keys, fetch the signing
                // certificate, decode it.
                String type = string.Format("{{\"type\":100}}");
                String GetUKeySsNInfoInfo = HttpPost(@"https://xk.sheca.com:18456/uk/action", type, "application/json");
                String keySN = "";
                JArray GetUKeySsNInfoInfoArray = JArray.Parse(JObject.Parse(GetUKeySsNInfoInfo)["data"].ToString());
                foreach (JToken GetUKeySsNInfoInfoArrayChild in GetUKeySsNInfoInfoArray)
                {
                    keySN = ((JObject)GetUKeySsNInfoInfoArrayChild)["keySN"].ToString();
                }
                String certRequest = string.Format("{{\"type\":200,\"keySN\":\"{0}\",\"asymid\":1,\"usage\":2}}", keySN);
                String GetX509CertificateInfo = JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action", certRequest, "application/json"))["data"].ToString();
                String DecodeX509Cert = string.Format("{{\"cert\":\"{0}\",\"oidArr\":\"{1}\"}}", GetX509CertificateInfo, "1.2.156.112570.11.205,1.2.156.112570.11.210");
                // The unit name is the CN of the owner's subject (data.ownerInfo.value.CN), not a
                // separate organisation field.
                return (String)JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/cert/decorder", DecodeX509Cert, "application/json"))["data"]["ownerInfo"]["value"]["CN"];
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效起始日期
        /// </summary>
        /// <returns></returns>
        public override String GetCertValidDate()
        {
            try
            {
                // Same list, fetch and decode chain as GetCertSN.
                String type = string.Format("{{\"type\":100}}");
                String GetUKeySsNInfoInfo = HttpPost(@"https://xk.sheca.com:18456/uk/action", type, "application/json");
                String keySN = "";
                JArray GetUKeySsNInfoInfoArray = JArray.Parse(JObject.Parse(GetUKeySsNInfoInfo)["data"].ToString());
                foreach (JToken GetUKeySsNInfoInfoArrayChild in GetUKeySsNInfoInfoArray)
                {
                    keySN = ((JObject)GetUKeySsNInfoInfoArrayChild)["keySN"].ToString();
                }
                String certRequest = string.Format("{{\"type\":200,\"keySN\":\"{0}\",\"asymid\":1,\"usage\":2}}", keySN);
                String GetX509CertificateInfo = JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action", certRequest, "application/json"))["data"].ToString();
                String DecodeX509Cert = string.Format("{{\"cert\":\"{0}\",\"oidArr\":\"{1}\"}}", GetX509CertificateInfo, "1.2.156.112570.11.205,1.2.156.112570.11.210");
                // Returns validEndDate, the end of validity, in whatever text format the decode
                // service uses.
                return (String)JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/cert/decorder", DecodeX509Cert, "application/json"))["data"]["date"]["value"]["validEndDate"];
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(String WhichDN)
        {
            try
            {
                // Same chain as GetCertSN, but the whole decoded object is kept so that three
                // issuer fields can be read from it.
                String type = string.Format("{{\"type\":100}}");
                String GetUKeySsNInfoInfo = HttpPost(@"https://xk.sheca.com:18456/uk/action", type, "application/json");
                String keySN = "";
                JArray GetUKeySsNInfoInfoArray = JArray.Parse(JObject.Parse(GetUKeySsNInfoInfo)["data"].ToString());
                foreach (JToken GetUKeySsNInfoInfoArrayChild in GetUKeySsNInfoInfoArray)
                {
                    keySN = ((JObject)GetUKeySsNInfoInfoArrayChild)["keySN"].ToString();
                }
                String certRequest = string.Format("{{\"type\":200,\"keySN\":\"{0}\",\"asymid\":1,\"usage\":2}}", keySN);
                String GetX509CertificateInfo = JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action", certRequest, "application/json"))["data"].ToString();
                String DecodeX509Cert = string.Format("{{\"cert\":\"{0}\",\"oidArr\":\"{1}\"}}", GetX509CertificateInfo, "1.2.156.112570.11.205,1.2.156.112570.11.210");
                // The decoded response is parsed once and reused for the three issuer reads below.
                JObject DecodeX509CertInfo = JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/cert/decorder", DecodeX509Cert, "application/json"));
                // The member name issueerInfo is used exactly as the service spells it.
                String issueriC = (String)DecodeX509CertInfo["data"]["issueerInfo"]["value"]["C"];
                String issueriO = (String)DecodeX509CertInfo["data"]["issueerInfo"]["value"]["O"];
                String issueriCN = (String)DecodeX509CertInfo["data"]["issueerInfo"]["value"]["CN"];
                // Builds a DN string in the fixed order C, O, CN. For example, C "a", O "b" and CN
                // "c" give "C=a,O=b,CN=c". A missing part becomes empty, as in "C=,O=b,CN=c".
                // WhichDN does not affect the result.
                String issueriAll = "C=" + issueriC + ",O=" + issueriO + ",CN=" + issueriCN;
                return issueriAll;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书公钥
        /// </summary>
        /// <returns>公钥</returns>
        public override string GetCertConext()
        {
            try
            {
                // Only the list and fetch steps are used; the certificate is returned as the
                // service sends it, without decoding.
                String type = string.Format("{{\"type\":100}}");
                String GetUKeySsNInfoInfo = HttpPost(@"https://xk.sheca.com:18456/uk/action", type, "application/json");
                String keySN = "";
                JArray GetUKeySsNInfoInfoArray = JArray.Parse(JObject.Parse(GetUKeySsNInfoInfo)["data"].ToString());
                foreach (JToken GetUKeySsNInfoInfoArrayChild in GetUKeySsNInfoInfoArray)
                {
                    keySN = ((JObject)GetUKeySsNInfoInfoArrayChild)["keySN"].ToString();
                }
                String certRequest = string.Format("{{\"type\":200,\"keySN\":\"{0}\",\"asymid\":1,\"usage\":2}}", keySN);
                // Returns the raw "data" of the usage 2 request, the signing certificate text that
                // callers pass to DataVerify as strCer.
                return JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action", certRequest, "application/json"))["data"].ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override String SignData(String strData, Int16 nDigest)
        {
            try
            {                
                // With an empty cache, GetPinFromUser fills hbpin as a side effect. Its return
                // value is not needed because the next step reads hbpin directly.
                if (hbpin == "")
                {
                    GetPinFromUser();
                }
                // CheckUserPin returns 1 only when the service answers code "0". Any other result
                // clears the cache, so the next signing attempt asks for the PIN again instead of
                // reusing a wrong one.
                int intPinLogin = CheckUserPin(hbpin);
                if (intPinLogin != 1)
                {
                    hbpin = "";
                    return "";
                }
                // GetDeviceNum repeats the type 100 lookup with the same last-entry rule, so
                // signing targets the key the PIN was just checked against, as long as the key
                // list has not changed in between.
                String deviceNum = GetDeviceNum();
                // The PIN and strData are inserted without JSON escaping, so a quote or backslash
                // in either breaks the request. Base64 input such as the sample "MQ==" passes
                // through unchanged. nDigest is not used; the method id sent is fixed.
                String type = string.Format("{{\"type\":300,\"keySN\":\"{0}\",\"asymid\":1,\"pin\":\"{1}\",\"raw\":\"{2}\",\"wrapperType\":0,\"signMethodID\":65538}}", deviceNum, hbpin, strData);
                // The signature value is the response's "data" member, returned as text.
                return JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action/300", type, "application/json"))["data"].ToString();
            }
            catch (Exception ex)
            {
                // On failure the original data is written into the log together with the stack
                // trace.
                WriteLog(CABase.LogLevel.Error, "LORVEBEX签名异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 获取用户输入PIN码
        /// </summary>
        /// <returns></returns>
        public string GetPinFromUser()
        {
            try
            {
                // A cached PIN is returned as is; the registry and the dialog are consulted only
                // when hbpin is empty.
                if (hbpin == "")
                {
                    // The saved-PIN path runs only when the detection tool is present.
                    if (System.IO.File.Exists(DetectionToolPath))
                    {
                        var deviceNum = GetDeviceNum();
                        // GetDeviceNum reports its own failures as "" rather than null, so this
                        // check stops only a null result.
                        if (deviceNum == null) { return ""; }
                        String strPin = "";

                        //从注册表读取PIN码
                        strPin = SHHTSCAImp.GetUserPin(deviceNum);

                        // An empty or missing saved PIN falls through to the dialog.
                        if (!String.IsNullOrEmpty(strPin))
                        {
                            hbpin = strPin;
                            return hbpin;
                        }
                    }

                    // ShowDialog blocks until the form closes. passText is taken whatever it
                    // holds; if it is empty, hbpin stays "" and the caller's PIN check runs with
                    // an empty PIN.
                    frmPassWord fPass = new frmPassWord();
                    fPass.ShowDialog();
                    hbpin = fPass.passText;          
                }

                return hbpin;
            }
            catch (Exception)
            {
                // Any exception, including one from the dialog, is swallowed and reported as ""
                // without logging.
                return "";
            }
        }


        /// <summary>
        /// 根据介质号获取用户PIN
        /// </summary>
        /// <param name="deviceNum">设备唯一标识符</param>
        /// <returns>PIN</returns>
        public static String GetUserPin(String deviceNum)
        {
            try
            {
                // Reads the value named deviceNum under HKEY_CURRENT_USER\REGSOFTKEYNAME.
                String str = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (str != "")
                {
                    // The decryption key is deviceNum padded with '0' and cut to eight characters.
                    // For example, "AB12" becomes "AB120000" and "1234567890" becomes "12345678".
                    return ComFunction.Decrypt3DES(str, deviceNum.PadRight(8, '0').Substring(0, 8));
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Registry path under HKEY_CURRENT_USER where saved PINs are stored, one value per device
        /// number.
        /// </summary>
        public static String REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";

        /// <summary>
        /// 获取注册表数据
        /// </summary>
        /// <param name="root"></param>
        /// <param name="subkey"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static String GetRegistryData(RegistryKey root, String subkey, String name)
        {
            String ret = "";
            // The key is opened with write access even though it is only read. This call sits
            // outside the try, so an exception from it propagates to the caller; GetUserPin
            // catches it.
            RegistryKey key2 = root.OpenSubKey(subkey, true);
            if (key2 != null)
            {
                try
                {
                    // A missing value makes GetValue return null and ToString throw; the catch
                    // leaves ret as "", which GetUserPin treats as "no saved PIN".
                    ret = key2.GetValue(name).ToString();
                }
                catch (Exception)
                {
                    // ignored
                }
            }
            return ret;
        }

        /// <summary>
        /// 数据验签
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">数字证书公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">时戳服务器地址：没有则传空</param>
        /// <param name="intPort">时戳服务器端口：没有则为0</param>
        /// <param name="intSerVerify">服务器验签：不使用则为0</param>
        /// <returns>成功1，失败0</returns>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {               
                // Type 301 posts the certificate, the signature and the original data, all
                // unescaped. nDigest, strAddress, intPort and intSerVerify are not used.
                String type = string.Format("{{\"type\":301,\"cert\":\"{0}\",\"asymid\":1,\"signData\":\"{1}\",\"raw\":\"{2}\",\"wrapperType\":0,\"signMethodID\":65538}}", strCer, StrDs, strOrgData);
                // Only the response's "code" is read; any returned data is ignored.
                String code = JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action/301", type, "application/json"))["code"].ToString();
                // The result is the string "1" or "0", matching the base signature rather than an
                // int.
                if(code == "0")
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
                WriteLog(CABase.LogLevel.Error, "LORVEBEX验签异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // A thrown exception, including a null response from HttpPost, counts as failed
                // verification ("0").
                return "0";
            }
        }
        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            try
            {
                // Returns "0" without any network call, and the arguments are not used.
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "SHDZYYZZCA服务器验签异常：" + ex.Message + System.Environment.NewLine + "SHDZYYZZCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// 获取CA证书密钥
        /// </summary>
        /// <returns></returns>
        public override String GetCertEncrypt()
        {
            try
            {
                // Same list and fetch steps as GetCertConext, but with usage 1.
                String type = string.Format("{{\"type\":100}}");
                String GetUKeySsNInfoInfo = HttpPost(@"https://xk.sheca.com:18456/uk/action", type, "application/json");
                String keySN = "";
                JArray GetUKeySsNInfoInfoArray = JArray.Parse(JObject.Parse(GetUKeySsNInfoInfo)["data"].ToString());
                foreach (JToken GetUKeySsNInfoInfoArrayChild in GetUKeySsNInfoInfoArray)
                {
                    keySN = ((JObject)GetUKeySsNInfoInfoArrayChild)["keySN"].ToString();
                }
                // Usage 1 selects the key's encryption certificate, which GetEncryptSK uses when
                // no certificate file is given.
                String certRequest = string.Format("{{\"type\":200,\"keySN\":\"{0}\",\"asymid\":1,\"usage\":1}}", keySN);
                return JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action", certRequest, "application/json"))["data"].ToString();
                
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LORVEBEX证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取加密密钥
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override String GetEncryptSK(String strData, string strCertPath)
        {
            String encryptstrdata = "";
            // An existing file at strCertPath selects the file certificate; any other path,
            // including null or "", falls back to the encryption certificate on the key.
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tLORVEBEX使用软证书加密");
                    // Strips the PEM header and footer lines and then all CR and LF characters,
                    // leaving a single base64 line. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\nAAA\r\n-----END CERTIFICATE-----" becomes
                    // "MIIBAAA".
                    String _CExt = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    _CExt = _CExt.Replace("\r", "");
                    _CExt = _CExt.Replace("\n", "");
                    // Both branches send the same type 302 request; only the source of the
                    // certificate differs. Neither the certificate nor the data is escaped.
                    String type = string.Format("{{\"type\":302,\"cert\":\"{0}\",\"asymid\":1,\"raw\":\"{1}\",\"wrapperType\":0}}", _CExt, strData);
                    encryptstrdata = JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action/302", type, "application/json"))["data"].ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "LORVEBEX证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                    encryptstrdata = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tLORVEBEX使用CA锁加密");
                    // If GetCertEncrypt failed it returns "", and that empty certificate is still
                    // posted; whatever the service then answers decides whether the catch is
                    // reached.
                    String Encryptcert = GetCertEncrypt();
                    String type = string.Format("{{\"type\":302,\"cert\":\"{0}\",\"asymid\":1,\"raw\":\"{1}\",\"wrapperType\":0}}", Encryptcert, strData);
                    encryptstrdata = JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action/302", type, "application/json"))["data"].ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "LORVEBEX读Key加密异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                    encryptstrdata = "";
                }
            }
            // "" means either that encryption failed in one of the branches or that the service
            // returned an empty "data".
            return encryptstrdata;
        }

        /// <summary>
        /// 获取解密密钥
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override String GetDecryptSK(String strData)
        {
            try
            {
                // Same PIN gate as SignData: fill the cache if needed, check the PIN, and clear
                // the cache when the check fails.
                if (hbpin == "")
                {
                    GetPinFromUser();
                }
                int intPinLogin = CheckUserPin(hbpin);
                if (intPinLogin != 1)
                {
                    hbpin = "";
                    return "";
                }
                String deviceNum = GetDeviceNum();
                // Type 303 carries the key, the PIN and the ciphertext unescaped, with usage 0 and
                // no asymid member.
                String type = string.Format("{{\"type\":303,\"keySN\":\"{0}\",\"pin\":\"{1}\",\"raw\":\"{2}\",\"usage\":0}}", deviceNum, hbpin, strData);

                // The service's "data" is base64. Invalid base64 throws FormatException and a
                // missing "data" throws on ToString; both end in the catch, which returns "".
                byte[] buffer = Convert.FromBase64String(JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action/303", type, "application/json"))["data"].ToString());
                // The decrypted bytes are read as UTF-8 text, so binary plaintext would not
                // survive this method intact.
                return Encoding.UTF8.GetString(buffer);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LORVEBEX数据解密异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        
        /// <summary>
        /// 客户端上写入Js代码
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder JS = new System.Text.StringBuilder();
            // Each setting falls back to a built-in default when it is missing or empty.
            string iWebNetURL = System.Configuration.ConfigurationManager.AppSettings["IWebNetUrl"];

            if (string.IsNullOrEmpty(iWebNetURL))
            {
                iWebNetURL = "https://local.example";
            }

            string iWebNetPort = System.Configuration.ConfigurationManager.AppSettings["IWebNetPort"];
            if (string.IsNullOrEmpty(iWebNetPort))
            {
                // Default port of the local client; the generated script uses it as both the
                // starting and the default port.
                iWebNetPort = "21345";
            }

            string iWebNetPDFType = System.Configuration.ConfigurationManager.AppSettings["IWebNetPDFType"];
            if (string.IsNullOrEmpty(iWebNetPDFType))
            {
                // Default PDF type, passed to the client only through QianZhangInfo.
                iWebNetPDFType = "163";
            }

            string iWebNetLicenseKey = System.Configuration.ConfigurationManager.AppSettings["IWebNetLicenseKey"];
            if (string.IsNullOrEmpty(iWebNetLicenseKey))
            {
                // With no license key configured the script sends an empty key.
                iWebNetLicenseKey = "";
            }

            string iWebNetTip = System.Configuration.ConfigurationManager.AppSettings["iWebNetTip"];
            if (string.IsNullOrEmpty(iWebNetTip))
            {
                // Message shown by the generated script when it cannot connect to the client.
                iWebNetTip = "程序启动失败，请重装驱动后重启电脑尝试。";
            }
            // Settings are pasted into double-quoted JavaScript literals without escaping, so a
            // setting containing a quote breaks the generated script.
            JS.AppendLine("var IsHttps =\"" + iWebNetURL + "\";");
            JS.AppendLine("var strIWebNetPDFType =\"" + iWebNetPDFType + "\";");
            JS.AppendLine("var strIWebNetLicenseKey =\"" + iWebNetLicenseKey + "\";");

            //IWebNet连接方法
            JS.AppendLine("var iWebNet={config:{rootUrl:\"" + iWebNetURL + "\",catype:-1,def_port:" + iWebNetPort + ",port:" + iWebNetPort + "},Init:function(catype,port){if(!catype)return;iWebNet.config.catype=catype;csp=$.cookie(catype+'_port');if(csp){iWebNet.config.port=csp}if(port){iWebNet.config.def_port=port}iWebNet.connect(iWebNet.config).done(function(data){if(data.CAType==iWebNet.config.catype){$.cookie(catype+\"_port\",port)}else{iWebNet.recon(catype)}}).fail(function(data){iWebNet.recon(catype)})},recon:function(catype){var i=iWebNet.config.def_port;for(;i<iWebNet.config.def_port+1;i++){iWebNet.config.port=i;iWebNet.connect(iWebNet.config).done(function(data){i=999999;$.cookie(catype+\"_port\",i)})}if(i==1000000){}else{iWebNet.showMsg('" + iWebNetTip + "')}},connect:function(cfg){$.support.cors=true;return $.ajax({type:'get',dataType:'json',async:false,beforeSend: function(){},url:cfg.rootUrl+\":\"+cfg.port,timeout:150})},showMsg:function(s){if(!window.alvorio){alert(s)}else{alert(s)}},PostMsg:function(data){var rtn='';$.ajax({type:'post',dataType:'json',async:false,beforeSend: function(){},data:JSON.stringify(data),url:iWebNet.config.rootUrl+\":\"+iWebNet.config.port,timeout:6000}).done(function(d){rtn=d}).fail(function(jqXHR,textStatus,errorThrown){throw errorThrown;});return rtn},Prepare:function(qrtype){return{'body':{'qrinfo':{'qrcodetype':qrtype}}}}};");
            //根据七类函数名称，生成客户端js扩展方法
            //获取mac地址
            JS.AppendLine("EpCaObj.prototype.iWebOAMacAddress = function (type) {var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'iWebOAMac'}}}; var iwmac = iWebNet.PostMsg(mddata); if(iwmac!='') return iwmac.body.qrinfo.ext['Mac']}");
            // Same request as iWebOAMacAddress but with qrcodetype 'Mac'. Like most helpers here,
            // it returns undefined when the reply is ''.
            JS.AppendLine("EpCaObj.prototype.MacAddress = function (type) {var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'Mac'}}}; var iwmac = iWebNet.PostMsg(mddata);  if(iwmac!='') return iwmac.body.qrinfo.ext['Mac']}");
            //获取IP地址
            JS.AppendLine("EpCaObj.prototype.iWebOAIP = function () {var iprtn = iWebNet.PostMsg(iWebNet.Prepare('iWebOAIp')); if(iprtn!='') return iprtn.body.qrinfo.ext['Ip']}");
            // IP runs iWebNet.Init with this.IWebCA before posting, so it can be the first call on
            // a page; most other helpers assume Init has already run.
            JS.AppendLine("EpCaObj.prototype.IP = function () {iWebNet.Init('" + this.IWebCA + "'); var iprtn = iWebNet.PostMsg(iWebNet.Prepare('ActiveIp')); if(iprtn!='') return iprtn.body.qrinfo.ext['Ip']}");
            //获取机器名
            JS.AppendLine("EpCaObj.prototype.HostName = function () {var hdrtn = iWebNet.PostMsg(iWebNet.Prepare('HostName')); if(hdrtn!='') return hdrtn.body.qrinfo.ext['HostName']}");
            //获取硬盘ID
            JS.AppendLine("EpCaObj.prototype.HardID = function () {var hnrtn = iWebNet.PostMsg(iWebNet.Prepare('HardID')); if(hnrtn!='') return hnrtn.body.qrinfo.ext['HardID']}");
            // Uses the 'HardDeskIDExt' request and reads the 'HDExt' field of the reply.
            JS.AppendLine("EpCaObj.prototype.HardIDExt = function () {var hdrtnext = iWebNet.PostMsg(iWebNet.Prepare('HardDeskIDExt')); if(hdrtnext!='') return hdrtnext.body.qrinfo.ext['HDExt']}");
            //获取CPUID
            JS.AppendLine("EpCaObj.prototype.CPUID = function () {var cpurtn = iWebNet.PostMsg(iWebNet.Prepare('CPUID')); if(cpurtn!='') return cpurtn.body.qrinfo.ext['CPUID']}");
            // Unlike most helpers, it returns '' instead of undefined when the client's reply is
            // empty.
            JS.AppendLine("EpCaObj.prototype.CPUIDExt = function() { var rtnCPU=iWebNet.PostMsg(iWebNet.Prepare('CPUIDExt'));if (rtnCPU!='')return rtnCPU.body.qrinfo.ext['CPUIDExt'];else return '';}");
            //获取主板序列号
            JS.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber = function () {var msnum = iWebNet.PostMsg(iWebNet.Prepare('MotherBoardSerialNumber')); if(msnum!='') return msnum.body.qrinfo.ext['MotherBoardSerialNumber']}");
            //获取wmi硬盘
            JS.AppendLine("EpCaObj.prototype.HardDeskID4WMI = function () {var hdwmi = iWebNet.PostMsg(iWebNet.Prepare('HardDeskID4WMI')); if(hdwmi!='') return hdwmi.body.qrinfo.ext['HardDeskID4WMI']}");
            //获取版本号
            JS.AppendLine("EpCaObj.prototype.DriverVersion = function (DQCode) {iWebNet.Init('" + this.IWebCA + "');var dvdata={'body':{'qrinfo':{'ext':{'DQCode':DQCode },'qrcodetype':'DriverVersion'}}}; var dvversion = iWebNet.PostMsg(dvdata);  if(dvversion!='') return dvversion.body.qrinfo.ext['DriverVersion']}");
            

            // Connects, announces the platform code with a 'CAType' message, then sends 'CAInit'.
            // It returns true only when qrstatus is '1'; any exception turns into the install or
            // browser hint.
            JS.AppendLine("EpCaObj.prototype.InitClientCert=function(){try{ iWebNet.Init('" + this.IWebCA + "'); var pDataChange=iWebNet.Prepare('CAType');pDataChange.body.qrinfo.platformcode='" + this.IWebCA + "';iWebNet.PostMsg(pDataChange);var pData=iWebNet.Prepare('CAInit');pData.body.qrinfo.platformcode='" + this.IWebCA + "';var rtn=iWebNet.PostMsg(pData);if(rtn.body.qrstatus=='1')return true;else return false}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!')}}\r\n");

            // This helper and the ones below share one pattern: post one qrcodetype, read one
            // field from certobject, copy it into the element with id '[PID]' plus a suffix, and
            // return it. Errors are raised through ThrowEx.
            JS.AppendLine("EpCaObj.prototype.ClientSignCertSN=function(){try{var rtnSN=iWebNet.PostMsg(iWebNet.Prepare('ClientSignCertSN'));if(rtnSN!=''){var rtn=rtnSN.body.qrinfo.certobject['sn'];$$('[PID]SN').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!')}}");
            // Reads the certificate's cn and stores it in '[PID]CN'.
            JS.AppendLine("EpCaObj.prototype.ClientSignCertCN=function(){try{var rtnCN=iWebNet.PostMsg(iWebNet.Prepare('ClientSignCertCN'));if(rtnCN!=''){var rtn=rtnCN.body.qrinfo.certobject['cn'];$$('[PID]CN').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!')}}");
            // Reads the signing certificate into '[PID]PublicKey'.
            JS.AppendLine("EpCaObj.prototype.SignCert=function(){try{var rtnSC=iWebNet.PostMsg(iWebNet.Prepare('SignCert'));if(rtnSC!=''){var rtn=rtnSC.body.qrinfo.certobject['signcert'];$$('[PID]PublicKey').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!')}}");
            // The encryption certificate is read from the field 'decryptcert' and stored in
            // '[PID]EPublicKey'.
            JS.AppendLine("EpCaObj.prototype.EncCert=function(){try{var rtnEC=iWebNet.PostMsg(iWebNet.Prepare('EncCert'));if(rtnEC!=''){var rtn=rtnEC.body.qrinfo.certobject['decryptcert'];$$('[PID]EPublicKey').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
            // Reads the device number into '[PID]DeviceNum'.
            JS.AppendLine("EpCaObj.prototype.DeviceNum=function(){try{var rtnDCN=iWebNet.PostMsg(iWebNet.Prepare('DeviceNum'));if(rtnDCN!=''){var rtn=rtnDCN.body.qrinfo.certobject['devicenum'];$$('[PID]DeviceNum').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!')}}");
            // Reads the subject key identifier into '[PID]CK'.
            JS.AppendLine("EpCaObj.prototype.CertSubjectKeyID=function(){try{var rtnCKID=iWebNet.PostMsg(iWebNet.Prepare('CertSubjectKeyID'));if(rtnCKID!=''){var rtn=rtnCKID.body.qrinfo.certobject['skid'];$$('[PID]CK').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!')}}");
            // Sends the configured PDF type and license key inside ext, and writes the returned
            // 'Image' into '[PID]QZ'. An empty reply writes ''.
            JS.AppendLine("EpCaObj.prototype.QianZhangInfo=function(){try{var CPData={ 'body':{'qrinfo':{'ext':{'PDFType':'" + iWebNetPDFType + "','LicenseKey':'" + iWebNetLicenseKey + "'},'qrcodetype': 'QianZhangInfo'}}}; var rtnQZInfo=iWebNet.PostMsg(CPData);var rtn=''; if(rtnQZInfo!='') rtn=rtnQZInfo.body.qrinfo.ext['Image'];$$('[PID]QZ').value=rtn;return rtn}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!')}}");
            // Reads the validity value 'yxq' into '[PID]YXQ'.
            JS.AppendLine("EpCaObj.prototype.CertYouXiaoQi=function(){try{var rtnYXQ=iWebNet.PostMsg(iWebNet.Prepare('CertYouXiaoQi'));if(rtnYXQ!=''){var rtn=rtnYXQ.body.qrinfo.certobject['yxq'];$$('[PID]YXQ').value=rtn;return rtn;}else return'';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!')}}");
            // OrgData is written to '[PID]OrgData' before signing, so that field is filled even
            // when signing fails. The signature goes into '[PID]DS'.
            JS.AppendLine("EpCaObj.prototype.SignData= function(OrgData){$$('[PID]OrgData').value=OrgData;try{var SignData={'body':{'qrinfo':{'signatureobjects':[{'org':OrgData}],'qrcodetype':'SignData'}}};var rtnSigned=iWebNet.PostMsg(SignData);if(rtnSigned!=''){var rtn=rtnSigned.body.qrinfo.signatureobjects[0]['signed'];$$('[PID]DS').value=rtn;return rtn;}else return'';}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
            // Returns true only when the first signature object's desc is '1'; an empty reply or
            // any other desc gives false.
            JS.AppendLine("EpCaObj.prototype.VerifyData =  function (OrgData, SingCerInfo, SinInfo) {try{var VerifyData={'body':{'qrinfo':{'signatureobjects':[{'org':OrgData,'signed':SinInfo,'cert':SingCerInfo}],'qrcodetype':'VerifyData'}}};var rtnVRRes=iWebNet.PostMsg(VerifyData);if(rtnVRRes!=''){if(rtnVRRes.body.qrinfo.signatureobjects[0]['desc']=='1')return true;}return false;}catch(ex){ThrowEx('数据验签出现异常!')}}");
            // Sends an empty CertPath and returns the 'encryed' field of the first decrypt object.
            JS.AppendLine("EpCaObj.prototype.Encrypt=function(OrgData){try{var EncData={'body':{'qrinfo':{'ext':{'CertPath':''},'decryptobjects':[{'org':OrgData}],'qrcodetype':'Encrypt'}}};var rtnVRRes=iWebNet.PostMsg(EncData);if(rtnVRRes!=''){return rtnVRRes.body.qrinfo.decryptobjects[0]['encryed'];}else return'';}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!')}}");
            // Returns the 'org' field of the first object; the error text appends ex.description.
            JS.AppendLine("EpCaObj.prototype.Decrypt= function(JiaMiData){try{var DecData={'body':{'qrinfo':{'decryptobjects':[{'encryed':JiaMiData}],'qrcodetype':'Decrypt'}}};var rtnDec=iWebNet.PostMsg(DecData);if(rtnDec!='')return rtnDec.body.qrinfo.decryptobjects[0]['org'];else return''}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Returns the issuer DN from certobject['dn'], without writing it to any page element.
            JS.AppendLine("EpCaObj.prototype.Bfjg=function(){try{var rtnBfjg=iWebNet.PostMsg(iWebNet.Prepare('Bfjg'));if(rtnBfjg!='')return rtnBfjg.body.qrinfo.certobject['dn'];else return''}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!')}}");
            // Returns the client's ext.pwd, or 0 when the reply is empty.
            JS.AppendLine("EpCaObj.prototype.CheckPin= function(pwd){try{var CPData={'body':{'qrinfo':{'ext':{'pwd':pwd },'qrcodetype':'CheckPin'}}};var rtnckp=iWebNet.PostMsg(CPData);if(rtnckp!=''){return rtnckp.body.qrinfo.ext['pwd']}return 0}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!')}}");
            // This assignment runs after the earlier DriverVersion definition, so pages get this
            // variant, which does not call iWebNet.Init first.
            JS.AppendLine("EpCaObj.prototype.DriverVersion= function(area){try{var SSData={'body':{'qrinfo':{'ext':{'DQCode':area },'qrcodetype':'DriverVersion'}}};var rtndev=iWebNet.PostMsg(SSData);if(rtndev!=''){return rtndev.body.qrinfo.ext['DriverVersion']}return''}catch(ex){ThrowEx('获取版本号异常，可能的原因：'+ex.description)}}");
            // Returns the device maker from certobject['devcompany'].
            JS.AppendLine("EpCaObj.prototype.DevCompany= function(){try{var rtnCpname = iWebNet.PostMsg(iWebNet.Prepare('DevCompany'));if(rtnCpname !=''){return rtnCpname.body.qrinfo.certobject['devcompany'];}return''}catch(ex){ThrowEx('获取设备厂商失败，可能的原因：'+ex.description)}}");
            // Logs the request to the console. Errors are swallowed, so failures give undefined,
            // while an empty reply gives '0'.
            JS.AppendLine("EpCaObj.prototype.NewBrowserPage = function(url) {try { var CPData = {'body': {'qrinfo': {'ext': {'PageAddress': url,'BrowserType': ''},'qrcodetype': 'NewBrowserPage'}}}; console.log(CPData); var rtnourl = iWebNet.PostMsg(CPData); if (rtnourl != '') { return rtnourl.body.qrinfo.ext['res']; } else return '0'; } catch(ex) {}}");
            // Has no try/catch, so a failed PostMsg throws out to the page.
            JS.AppendLine("EpCaObj.prototype.GetMacExt = function() { var rtnMac=iWebNet.PostMsg(iWebNet.Prepare('GetMacExt'));if (rtnMac!='')return rtnMac.body.qrinfo.ext['MacExt'];else return '';}");
            //获取组织机构代码
            JS.AppendLine("EpCaObj.prototype.ClientOrganizationID = function(){try{var rtnOrganizationCode=iWebNet.PostMsg(iWebNet.Prepare('OrganizationCode'));if(rtnOrganizationCode!='')return rtnOrganizationCode.body.qrinfo.certobject['OrganizationCode'];else return''}catch(ex){ThrowEx('读取证书组织机构代码证号出现异常，请检查锁是否插好!')}}");
            //获取当前证书
            JS.AppendLine("EpCaObj.prototype.GetCerType = function(){ try { var certType = iWebNet.PostMsg(iWebNet.Prepare('GetCerType')); if (certType != '') return certType.body.qrinfo.ext['GetCerType']; else return ''} catch (ex) { ThrowEx('获取当前证书类型发生异常，请检查锁是否插好!')} }");
            //返回当前驱动是为单位证书 true-单位  flase-个人
            JS.AppendLine("EpCaObj.prototype.IsUnit = function(){ try { var rtn=''; var certType = iWebNet.PostMsg(iWebNet.Prepare('GetCerType')); if (certType != '') {rtn= certType.body.qrinfo.ext['GetCerType']; if(rtn=='2') return true; else return false;} else return '';} catch (ex) { ThrowEx('获取当前证书类型发生异常，请检查锁是否插好!')} }");

            
            // The caller receives the builder itself and can append to it further.
            return JS;
        }

        /// <summary>
        /// 客户端上写入Obj代码
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder Obj = new System.Text.StringBuilder();
            // No object markup is produced for this driver.
            return Obj;
        }


        /// <summary>
        /// 服务端JS版写入CA配置
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder JS = new System.Text.StringBuilder();
            // No JS-only configuration is produced.
            return JS;
        }
        /// <summary>
        /// Com名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // No COM component name is used.
            return "";
        }

        /// <summary>
        /// 证书验证方式
        /// </summary>
        /// <returns>0-软证书 1-CA证书 2-动态证书</returns>
        public override string ZhengShuType()
        {
            // "2" selects the dynamic certificate mode listed in the summary.
            return "2";
        }

        /// <summary>
        /// 校验PIN码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(String strPwd)
        {
            try
            {
                // CheckUserPin does its own type 100 lookup with the same last-entry rule instead
                // of using GetDeviceNum.
                String type = string.Format("{{\"type\":100}}");
                String GetUKeySsNInfoInfo = HttpPost(@"https://xk.sheca.com:18456/uk/action", type, "application/json");
                String keySN = "";
                JArray GetUKeySsNInfoInfoArray = JArray.Parse(JObject.Parse(GetUKeySsNInfoInfo)["data"].ToString());
                foreach (JToken GetUKeySsNInfoInfoArrayChild in GetUKeySsNInfoInfoArray)
                {
                    keySN = ((JObject)GetUKeySsNInfoInfoArrayChild)["keySN"].ToString();
                }
                // Type 101 sends the PIN unescaped to the key's PIN check.
                String pinRequest = string.Format("{{\"type\":101,\"keySN\":\"{0}\",\"asymid\":1,\"pin\":\"{1}\"}}", keySN, strPwd);
                String code = JObject.Parse(HttpPost(@"https://xk.sheca.com:18456/uk/action/101", pinRequest, "application/json"))["code"].ToString();
                // Code "0" maps to 1; any other code maps to 2.
                if (code == "0")
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LORVEBEX驱动密码校验失败：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                // Exceptions also return 2, so callers cannot tell a wrong PIN from an unreachable
                // service.
                return 2;
            }
        }

        /// <summary>
        /// 获取设备唯一标识符
        /// </summary>
        /// <returns></returns>
        public override String GetDeviceNum()
        {
            try
            {
                
                // Only the listing step is used, with no certificate fetch.
                String type = string.Format("{{\"type\":100}}");
                String GetUKeySsNInfoInfo = HttpPost(@"https://xk.sheca.com:18456/uk/action", type, "application/json");
                String keySN = "";
                JArray GetUKeySsNInfoInfoArray = JArray.Parse(JObject.Parse(GetUKeySsNInfoInfo)["data"].ToString());
                foreach (JToken GetUKeySsNInfoInfoArrayChild in GetUKeySsNInfoInfoArray)
                {
                    keySN = ((JObject)GetUKeySsNInfoInfoArrayChild)["keySN"].ToString();
                }
                // This is the last listed keySN, or "" when the list is empty.
                return keySN;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "LORVEBEX驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "LORVEBEX错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Fixed certificate type for this driver.
            return 1;
        }


        /// <summary>
        /// UKEy签名步骤演示信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed demo values for the signing walkthrough: original data, certificate and
            // signature value. Nothing here is read from the key.
            return new Dictionary<string, string>
            {
                {"数据原文", "MQ=="},
                {"数据公钥", "MIIGCDCCBPCgAwIBAgIQZUJvbAmSP1306cidwVLL6jANBgkqhkiG9w0BAQsFADAzMQswCQYDVQQGEwJDTjERMA8GA1UECgwIVW5pVHJ1c3QxETAPBgNVBAMMCFNIRUNBIEcyMB4XDTIwMDgzMTA4MjkxN1oXDTIwMTEzMDE1NTk1OVowgZgxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnkuIrmtbfluIIxEjAQBgNVBAcMCeS4iua1t+W4gjEfMB0GA1UECgwW5rWL6K+V55So5oub5qCH5Luj55CGQjEfMB0GA1UECwwW5rWL6K+V55So5oub5qCH5Luj55CGQjEfMB0GA1UEAwwW5rWL6K+V55So5oub5qCH5Luj55CGQjCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBAIIzfXIm753q7h4w0LEmpjRQfn2xTOSLOYhH5NJ6SyV1iSat55QhbwkI200I0wo0IXSNEN8sMeO9GsLJqh8H+FynF4EfxSR675V/sjPd509aMLnqLD0CVIoBcprXAg/d0QgWBX9IrQ9SV8EzhsnV8oR99f9FA8mOGRUx9fyY3uGDBCH5F8e5B0Io+vCb1bDf1kBtVlpe1xstxBeJC3iPJ4BrusGr3x1yhF7TuduWbmlZv/zwyNWYYY/SApCsBIqhaxw7DY0efgniYFBRfsYAUx+27DY8NJ6kpPZAETZDC/mOErZjQtroSfNY74ehaYaRB9lUDqDJzsVGL/J0k9Vrb2ECAwEAAaOCArAwggKsMB8GA1UdIwQYMBaAFFaI3uMYQ4K3cqQm60SpYtCHxKwmMB0GA1UdDgQWBBS0wFj2zJai/o/3/bUEuYSjYmPkrjALBgNVHQ8EBAMCBsAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMEIGA1UdIAQ7MDkwNwYJKoEcAYbvOoEVMCowKAYIKwYBBQUHAgEWHGh0dHA6Ly93d3cuc2hlY2EuY29tL3BvbGljeS8wCQYDVR0TBAIwADB9BggrBgEFBQcBAQRxMG8wOAYIKwYBBQUHMAGGLGh0dHA6Ly9vY3NwMy5zaGVjYS5jb20vb2NzcC9zaGVjYS9zaGVjYS5vY3NwMDMGCCsGAQUFBzAChidodHRwOi8vbGRhcDIuc2hlY2EuY29tL3Jvb3Qvc2hlY2FnMi5kZXIwgeoGA1UdHwSB4jCB3zA8oDqgOIY2aHR0cDovL2xkYXAyLnNoZWNhLmNvbS9DQTIwMDExL1JBMTIwNTAxMDAvQ1JMNjI1MDEuY3JsMIGeoIGboIGYhoGVbGRhcDovL2xkYXAyLnNoZWNhLmNvbTozODkvY249Q1JMNjI1MDEuY3JsLG91PVJBMTIwNTAxMDAsb3U9Q0EyMDAxMSxvdT1jcmwsbz1VbmlUcnVzdD9jZXJ0aWZpY2F0ZVJldm9jYXRpb25MaXN0P2Jhc2U/b2JqZWN0Q2xhc3M9Y1JMRGlzdHJpYnV0aW9uUG9pbnQwgYIGBiqBHAHFOAR4MHYwSQYIKoEcAcU4gRAEPWxkYXA6Ly9sZGFwMi5zaGVjYS5jb20vb3U9c2hlY2EgY2VydGlmaWNhdGUgY2hhaW4sbz1zaGVjYS5jb20wEQYIKoEcAcU4gRMEBTY2MDU1MBYGCCqBHAHFOIEUBApKSjYxMDExMi0yMA0GCSqGSIb3DQEBCwUAA4IBAQAQYAxoKS3H2PH+uJ3FmXGIUtwvsqWc7NwAOUd298+OtLBDOeZQKps4q1ypsXcPvapAel9SIfF32PQduYghdLpuk7Ydp2qmStOpYtRFHS8Qht2WnIotg1LTdC6j9JFXO7m12S2Sj1XEN0OdkIfimuj9ku8UFP2f+GfCpJ+5EQeQAuCampHRNWzvAmITSvWo6fGX89/hCGJXVrBmDYYl+BzZg6eXSCX9yePDsIWWtgSmn4bVUljbzpZYtgH65sosRGY+U63TSvfirCHxBc7w0x203mTx6pTiLWPNyIsKKL4wkzlefPr6xCuJ4nc7wMuVREuV+Yqx5ORDtNRUxb1N70Xs"},
                {"数据签名值", "eHLciqWNTW5ORVbDhsSjhTgPUcmhhpGo4c9mlTJr1Pgj8IRnoVxULK6IQxw/cK1M/JKJYs+fr4G7AMznFl7Y6U3WhTJ7e2FF220K8wjWCDKz7yB/Huypu5cOnzGCHR8OQGr8rXR6OVxRQkBMM1JQHS8u9sZiOH23Ox7BZKwY/WvKVd00auv24MiTz4Q3cQrpeAcAGNSJArJbs5PGvgHhIkpZ3yGlZerEw6pAzpmC6GxdTe+GgRNSsZ+Zuka9UFX7wTSDbMVTN8QSAPVFl9ZicpMTLzOTIP2/GtUidYNPbqiNyBfMDPqUQH/Ri9NiFe93W4PtNCwJXTPwNwHSseu+rg=="}
            };
        }

        #endregion
        #region 方法函数

        /// <summary>
        /// 向UKey服务发送POST请求
        /// </summary>
        /// <param name="Url">请求地址</param>
        /// <param name="postDataStr">请求数据</param>
        /// <param name="contentType">请求内容类型</param>
        private String HttpPost(String Url, String postDataStr, String contentType)
        {
            try
            {
                // ServicePointManager settings are process-wide, so every call changes them for
                // all HttpWebRequest traffic in the process. The callback accepts a server
                // certificate only when there are no policy errors.
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(CheckValidationResult);
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;
                // Asks the framework to check revocation of the server's certificate during the
                // handshake.
                System.Net.ServicePointManager.CheckCertificateRevocationList = true;
                // Allows up to 100 concurrent connections per endpoint.
                System.Net.ServicePointManager.DefaultConnectionLimit = 100;
                System.Net.ServicePointManager.Expect100Continue = true;
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls | System.Net.SecurityProtocolType.Tls11 | System.Net.SecurityProtocolType.Tls12;

                // Each call creates a new request; the only state shared between calls is the
                // static settings above.
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
                request.Method = "POST";
                request.ContentType = contentType;
                byte[] postData = Encoding.UTF8.GetBytes(postDataStr);
                // ContentLength counts UTF-8 bytes, not characters. For example, a body with two
                // Chinese characters adds 6 bytes, not 2.
                request.ContentLength = postData.Length;
                using (Stream requestStream = request.GetRequestStream())
                {
                    requestStream.Write(postData, 0, postData.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream responseStream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(responseStream, Encoding.UTF8))
                        {
                            String respsoneInfoStr = reader.ReadToEnd();
                            // The request is aborted only after the body has been read completely,
                            // so the returned text is whole.
                            if (request != null)
                            {
                                request.Abort();
                            }
                            return respsoneInfoStr;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Every failure becomes null, with no logging here. The callers' JObject.Parse
                // then throws, and their own catch logs the error.
                return null;
            }
        }

        /// <summary>
        /// HTTPS请求证书验证
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="errors"></param>
        /// <returns></returns>
        private static bool CheckValidationResult(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors errors)
        {
            // Accepts the server certificate only when the SSL policy reports no errors.
            return errors == System.Net.Security.SslPolicyErrors.None;
        }

        /// <summary>
        /// 获取单位自定义标识
        /// </summary>
        /// <returns></returns>
        public override String GetUnitOrgNum()
        {
            // No unit identifier is available from this driver.
            return "";
        }

        /// <summary>
        /// 检查根证书是否合法
        /// </summary>
        /// <returns></returns>
        public override bool NeedRootCheck()
        {
            // Root certificate checking is not requested for this driver.
            return false;
        }
        #endregion
    }
}
