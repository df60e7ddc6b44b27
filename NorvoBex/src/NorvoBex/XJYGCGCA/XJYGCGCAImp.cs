/*
 * Wraps one hardware-token certificate provider behind the CommonCA base class. It sends JSON
 * commands, one per HTTP POST, to a local service that drives the token, and it also generates
 * browser-side script that calls a plugin object the same way. LoadLibrary is the shared entry for
 * device-bound calls: it loads the driver, stores the first device and first certificate container
 * in fields, and logs in with a cached PIN when asked. CertInit must run before the
 * certificate-info getters, because they all query the stored signing certificate. Device and
 * certificate methods catch exceptions and report failure as empty strings or status codes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Windows.Forms;
using NorvoBex;
using System.Web;
using System.IO;
using Newtonsoft.Json.Linq;
using Microsoft.Win32;

namespace NorvoBex.XJYGCGCA
{
    class XJYGCGCAImp : NorvoBex.CommonCA
    {
        /// <summary>
        /// Cached token PIN. An empty value means not yet known. It is filled by GetPinFromUser and
        /// reset only after a failed SOF_Login. CAClose does not clear it, so a session keeps its
        /// PIN across close and re-init.
        /// </summary>
        private string pin = "";
        /// <summary>
        /// Endpoint of the local token service. Every command in this class goes through HttpPost
        /// to this one address.
        /// </summary>
        private static string url = "http://127.0.0.1:51235/alpha";
        /// <summary>
        /// The registry PIN lookup in GetPinFromUser is attempted only when this file exists beside
        /// the application executable.
        /// </summary>
        private string DetectionToolPath = Application.StartupPath + "\\DetectionTool2.exe";//咨询信息驱动检测工具
        /// <summary>
        /// Returned as is by GetProgID: an array with a single empty string.
        /// </summary>
        private string[] ProgIDS = new string[] { "" };
        /// <summary>
        /// Registry subkey under the current user's hive. GetUserPin reads a value named after the
        /// device there.
        /// </summary>
        private static string REGSOFTKEYNAME = "SOFTWARE\\AlvorioDetecitonTool\\Keys";
        /// <summary>
        /// Base64 signing certificate from SOF_ExportUserCert with keySpec 1. Every SOF_GetCertInfo
        /// query in this class sends this value, so it stays null until CertInit succeeds.
        /// </summary>
        private string sigCert;
        /// <summary>
        /// Base64 encryption certificate from SOF_ExportUserCert with keySpec 0. It is returned by
        /// GetCertEncrypt.
        /// </summary>
        private string encCert;

        /// <summary>
        /// Overwritten by every LoadLibrary call with the first entry of the token's container
        /// list.
        /// </summary>
        private string containerName;//容器名称
        /// <summary>
        /// Overwritten by every LoadLibrary call with the text of the SOF_EnumDevice reply's
        /// "array" value. It is then sent in most later commands and returned by GetDeviceNum.
        /// </summary>
        private string deviceName;

        /// <summary>
        /// These strings are inserted unquoted as the numeric "type" field of SOF_GetCertInfo. Each
        /// getter below picks one of them to choose which certificate field the service returns.
        /// </summary>
        private string SGD_CERT_SERIAL = "2";
        private string SGD_CERT_SUBJECT_CN = "49";//使用者CN
        private string SGD_CERT_VALID_TIME = "6";
        private string SGD_CERT_ISSUE = "5";
        /// <summary>
        /// Fixed provider code reported to the base class.
        /// </summary>
        public override int CAType()
        {
            return 305;
        }

        /// <summary>
        /// Does no device work. It always returns 1, and device access is deferred to LoadLibrary.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 初始化所有证书,方便下次直接调用
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Runs without a PIN. This fills deviceName and containerName, which the two
                // export requests below need.
                if (LoadLibrary(false))
                {
                    //获取签名证书
                    string req = "{{\"function\":\"SOF_ExportUserCert\", \"deviceName\":\"" + deviceName + "\",\"containerName\":\"" + containerName + "\", \"keySpec\":{0}}}";
                    // The template doubles its braces so string.Format emits literal JSON braces
                    // and fills only {0}, the keySpec. Here it is 1 for the signing certificate;
                    // the next request uses 0 for the encryption certificate.
                    String result = HttpPost(url, string.Format(req, "1"));
                    if (!string.IsNullOrEmpty(result))
                    {
                        this.sigCert = JObject.Parse(result)["cert"].ToString();
                    }
                    //获取加密证书
                    result = HttpPost(url, string.Format(req, "0"));
                    if (!string.IsNullOrEmpty(result))
                    {
                        this.encCert = JObject.Parse(result)["cert"].ToString();
                    }

                    // Success is judged from the fields, not from this call's replies. A
                    // certificate left from an earlier CertInit still counts if an export here
                    // returned nothing; CAClose empties both fields.
                    if (!string.IsNullOrEmpty(encCert) && !string.IsNullOrEmpty(sigCert))
                    {
                        return 1;
                    }
                }
                return 0;
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA证书初始化异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 加载驱动并打开设备，需要时验证密码
        /// </summary>
        /// <returns></returns>
        private bool LoadLibrary(bool isNeedPwd)
        {
            try
            {
                //加载驱动
                string req = "{\"function\":\"SOF_LoadLibrary\", \"winDllName\":\"mtoken_gm3000.dll\", \"linuxSOName\":\"libgm3000.1.0.so\", \"macDylibName\":\"libgm3000.1.0.dylib\"}";
                // Each step runs only if the previous reply was non-empty and its "rtn" was the
                // string "0". The order is fixed: load driver, enumerate devices, get instance,
                // enumerate containers, then optionally log in. If a reply lacks the expected key,
                // ToString on null throws, and the catch at the end turns that into false.
                string result = HttpPost(url, req);
                if (!string.IsNullOrEmpty(result))
                {
                    JObject reply = JObject.Parse(result);
                    string strLoadLibResult = reply["rtn"].ToString();
                    if (!string.IsNullOrEmpty(strLoadLibResult) && strLoadLibResult == "0")
                    {
                        //enum device
                        req = "{\"function\":\"SOF_EnumDevice\"}";
                        result = HttpPost(url, req);
                        if (!string.IsNullOrEmpty(result))
                        {
                            reply = JObject.Parse(result);
                            // The whole "array" token is stored as text. No element is picked
                            // here; the value is sent back as is in every later deviceName field.
                            deviceName = reply["array"].ToString();
                            //get device instance
                            req = "{\"function\":\"SOF_GetDeviceInstance\", \"deviceName\":\"" + deviceName + "\", \"applicationName\":\"\"}";
                            // The empty applicationName is sent as part of the instance request
                            // exactly as shown.
                            result = HttpPost(url, req);
                            if (!string.IsNullOrEmpty(result))
                            {
                                reply = JObject.Parse(result);
                                strLoadLibResult = reply["rtn"].ToString();
                                if (!string.IsNullOrEmpty(strLoadLibResult) && strLoadLibResult == "0")
                                {
                                    //获取证书容器名称
                                    req = "{\"function\":\"SOF_EnumCertContiner\", \"deviceName\":\"" + deviceName + "\"}";
                                    result = HttpPost(url, req);
                                    if (!string.IsNullOrEmpty(result))
                                    {
                                        reply = JObject.Parse(result);
                                        strLoadLibResult = reply["containerName"].ToString();
                                        if (!string.IsNullOrEmpty(strLoadLibResult))
                                        {
                                            // Both separator arguments are the same character, so
                                            // this splits on each single '|'. For "c1||c2" the
                                            // parts are "c1", "" and "c2", and only the first is
                                            // kept.
                                            string[] containerNames = strLoadLibResult.Split('|', '|');
                                            containerName = containerNames[0];

                                            if (isNeedPwd)
                                            {
                                                // The PIN is cached in the pin field, so the user is
                                                // asked again only after a failed login. GetPinFromUser's
                                                // return value is ignored; only the field matters.
                                                if (pin == "")
                                                {
                                                    GetPinFromUser();
                                                }
                                                // The value "undefined" is rejected along with an
                                                // empty PIN. No login is attempted and the caller
                                                // sees false.
                                                if (pin == "" || pin == "undefined")
                                                {
                                                    return false;
                                                }

                                                //登录验证
                                                req = "{\"function\":\"SOF_Login\", \"deviceName\":\"" + deviceName + "\", \"passWd\":\"" + pin + "\"}";
                                                result = HttpPost(url, req);
                                                if (!string.IsNullOrEmpty(result))
                                                {
                                                    reply = JObject.Parse(result);
                                                    strLoadLibResult = reply["rtn"].ToString();
                                                    // Clearing the PIN on a rejected login makes the
                                                    // next LoadLibrary(true) ask again through
                                                    // GetPinFromUser instead of reusing the wrong value.
                                                    if (string.IsNullOrEmpty(strLoadLibResult) || strLoadLibResult != "0")
                                                    {
                                                        pin = "";
                                                        //加载错误，获取重试次数
                                                        req = "{\"function\":\"SOF_GetPinRetryCount\", \"deviceName\":\"" + deviceName + "\"}";
                                                        result = HttpPost(url, req);
                                                        if (!string.IsNullOrEmpty(result))
                                                        {
                                                            reply = JObject.Parse(result);
                                                            strLoadLibResult = reply["retryCount"].ToString();
                                                            // Shows the remaining retries from "retryCount" to
                                                            // the user. If that value is not numeric,
                                                            // Convert.ToInt32 throws, and the outer catch still
                                                            // yields false.
                                                            MessageBox.Show("剩余密码重试次数 " + Convert.ToInt32(strLoadLibResult).ToString());
                                                        }
                                                        return false;
                                                    }
                                                    else
                                                    {
                                                        return true;
                                                    }
                                                }
                                                // An empty reply from the login request counts as
                                                // failure, but the cached PIN is kept.
                                                return false;
                                            }
                                            else
                                            {
                                                return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
            // Reached on any failed step or any exception. Fields set before the failure keep
            // their new values.
            return false;
        }

        /// <summary>
        /// 获取客户端标识
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the shared array itself, so a caller that writes into it changes what later
            // calls see.
            return ProgIDS;
        }

        /// <summary>
        /// 清空证书及设备信息
        /// </summary>
        public override void CAClose()
        {
            // Clears certificate and device state only. The pin field survives, and the next
            // LoadLibrary repopulates deviceName and containerName.
            this.sigCert = "";
            this.encCert = "";
            this.containerName = "";
            this.deviceName = "";
        }

        /// <summary>
        /// Fills the pin field and returns it. It tries the registry-stored PIN first, and falls
        /// back to the frmPassWord dialog when that yields nothing. Any exception returns "" and
        /// leaves pin as it was at that point.
        /// </summary>
        private string GetPinFromUser()
        {
            try
            {
                if (pin == "")
                {
                    // The registry route needs both the tool file and a known deviceName, because
                    // the device name is both the registry value name and the key source.
                    if (File.Exists(DetectionToolPath) && !string.IsNullOrEmpty(deviceName))
                    {
                        string userPin = "";
                        userPin = GetUserPin(deviceName);
                        pin = userPin;
                        if (pin != "")
                            return pin;
                    }
                    // Modal dialog. Whatever passText holds after it closes becomes the cached
                    // PIN, including an empty string.
                    frmPassWord pass = new frmPassWord();
                    pass.ShowDialog();
                    pin = pass.passText;
                }
                return pin;
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads the stored ciphertext for this device and decrypts it with
        /// ComFunction.Decrypt3DES. A missing value or any exception yields "".
        /// </summary>
        private static string GetUserPin(string deviceNum)
        {
            try
            {
                string deviceNums = GetRegistryData(Registry.CurrentUser, REGSOFTKEYNAME, deviceNum);
                if (deviceNums != "")
                {
                    // The key text is the device name right-padded with '0' and cut to 8
                    // characters. For example, "AB12" becomes "AB120000", and "0123456789AB"
                    // becomes "01234567".
                    return ComFunction.Decrypt3DES(deviceNums, deviceNum.PadRight(8, '0').Substring(0, 8));
                }

                return "";
            }
            catch (Exception e)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns the named value as text, or "" when the subkey or value is absent.
        /// </summary>
        private static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            string registData = "";


            // Opened writable (second argument true) even though only a read follows. A null
            // result means the subkey does not exist.
            RegistryKey aimdir = root.OpenSubKey(subkey, true);
            if (aimdir == null)
            {
                return registData;
            }
            try
            {
                // A missing value makes GetValue return null, so ToString throws. The empty catch
                // then leaves registData as "".
                registData = aimdir.GetValue(name).ToString();
            }
            catch (Exception e)
            {

            }
            return registData;
        }

        public override string GetCertSN()
        {
            try
            {
                // Queries the stored signing certificate with the SGD_CERT_SERIAL type and returns
                // the reply's "info" text. Before CertInit, sigCert is null and the concatenation
                // sends an empty certificate.
                string req = "{\"function\":\"SOF_GetCertInfo\", \"base64EncodeCert\":\"" + sigCert + "\", \"type\":" + SGD_CERT_SERIAL + "}";
                string result = HttpPost(url, req);
                if (!string.IsNullOrEmpty(result))
                {
                    return JObject.Parse(result)["info"].ToString();
                }
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA证书获取序列号异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Always returns 5. The catch path logs and returns the same value.
        /// </summary>
        private int GetCAType()
        {
            try
            {
                return 5;

            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA证书获取锁CA公司类型异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
                return 5;
            }
        }

        /// <summary>
        /// Same query as GetCertSN with the SGD_CERT_SUBJECT_CN type. It returns "" on an empty
        /// reply or an exception.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                //获取签名证书CN值
                string req = "{\"function\":\"SOF_GetCertInfo\", \"base64EncodeCert\":\"" + sigCert + "\", \"type\":" + SGD_CERT_SUBJECT_CN + "}";
                string result = HttpPost(url, req);
                if (!string.IsNullOrEmpty(result))
                {
                    return JObject.Parse(result)["info"].ToString();
                }
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
            }
            return "";
        }

        public override string GetCertValidDate()
        {
            try
            {
                //获取签名证书有效期
                string req = "{\"function\":\"SOF_GetCertInfo\", \"base64EncodeCert\":\"" + sigCert + "\", \"type\":" + SGD_CERT_VALID_TIME + "}";
                string result = HttpPost(url, req);
                if (!string.IsNullOrEmpty(result))
                {
                    JObject reply = JObject.Parse(result);
                    // The "info" text is parsed with the current culture's date rules, and a
                    // format it cannot read throws into the catch below.
                    DateTime endDate_var = Convert.ToDateTime(reply["info"].ToString());
                    // Shifts the parsed time by eight hours before formatting. For example,
                    // 04:22:58 becomes 12:22:58, and 20:00:00 rolls into the next day at 04:00:00.
                    endDate_var = endDate_var.AddHours(8);
                    return endDate_var.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Always sends the SGD_CERT_ISSUE type, whatever WhichDN holds, and returns the reply's
        /// "info" text.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                string req = "{\"function\":\"SOF_GetCertInfo\", \"base64EncodeCert\":\"" + sigCert + "\", \"type\":" + SGD_CERT_ISSUE + "}";
                string result = HttpPost(url, req);
                if (!string.IsNullOrEmpty(result))
                {
                    return JObject.Parse(result)["info"].ToString();
                }
                return "";
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the cached signing certificate as is: null before CertInit, "" after CAClose.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                return sigCert;
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Signing needs the logged-in path, so this may prompt for a PIN. The digest
                // method must be set before SOF_SignDataEx; if that request fails, nothing is
                // signed.
                if (LoadLibrary(true))
                {
                    string req = "{\"function\":\"SOF_SetDigestMethod\",\"deviceName\":\"" + deviceName + "\", \"digestMethod\":1}";
                    string result = HttpPost(url, req);
                    if (!string.IsNullOrEmpty(result))
                    {
                        JObject reply = JObject.Parse(result);
                        string intResult = reply["rtn"].ToString();
                        if (!string.IsNullOrEmpty(intResult) && intResult == "0")
                        {
                            // inData is the base64 of the UTF-8 bytes of strData. inDataLen
                            // carries strData.Length, the character count of the original string,
                            // not the byte count.
                            string Src = EncodeBase64(strData);
                            req = "{\"function\":\"SOF_SignDataEx\", \"deviceName\":\"" + deviceName + "\", \"containerName\":\"" + containerName + "\", \"keySpec\":1, \"inData\":\"" + Src + "\", \"inDataLen\":" + strData.Length.ToString() + ", \"mode\":0}";
                            result = HttpPost(url, req);
                            if (!string.IsNullOrEmpty(result))
                            {
                                reply = JObject.Parse(result);
                                string strSource = reply["signed"].ToString();
                                // Returns the service's "signed" value unchanged. Any failed step
                                // falls through to "".
                                return strSource;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA签名异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
            }
            return "";
        }

        /// <summary>
        /// Verifies with the certificate passed in, not the cached one, and sends an empty
        /// deviceName, so no LoadLibrary call is made. It returns "1" only when the service replies
        /// with rtn "0", and "0" otherwise.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                string Src = EncodeBase64(strOrgData);
                string req = "{\"function\":\"SOF_VerifySignedDataEx\",\"deviceName\":\"\", \"base64EncodeCert\":\"" + strCer + "\", \"digestMethod\":1, \"inData\":\"" + Src + "\", \"signedValue\":\"" + StrDs + "\", \"mode\":undefined}";
                string result = HttpPost(url, req);
                if (!string.IsNullOrEmpty(result))
                {
                    string intResult = JObject.Parse(result)["rtn"].ToString();
                    if (!string.IsNullOrEmpty(intResult) && intResult == "0")
                    {
                        return "1";
                    }
                }
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA验签异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
            }

            return "0";
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Verification happens in-process: the signature and certificate are
                // base64-decoded, and the original text is passed as UTF-8 bytes.
                if (EpSignature.epsignature.utils.GMUtil.verifyByCert(EpSignature.epsignature.utils.Base64Util.decode(Ds), System.Text.Encoding.UTF8.GetBytes(OrgDate), EpSignature.epsignature.utils.Base64Util.decode(Cer)))
                {
                    // The result codes here are "0" when verification succeeds and "1" on failure
                    // or exception, the opposite of DataVerify.
                    return "0";
                }
            }
            catch (Exception e)
            {
                base.WriteLog(LogLevel.Error, "XJYGCGCA服务器验签异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
            }
            return "1";
        }

        /// <summary>
        /// Returns the cached encryption certificate: null before CertInit.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return encCert;
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            try
            {
                // Runs without a PIN; only the public key is needed. Input of exactly 200
                // characters or fewer is sent as one chunk.
                if (LoadLibrary(false))
                {
                    List<string> strings = new List<string>();
                    // Splits into 200-character chunks. Length 450 gives chunks 0–199, 200–399 and
                    // a 50-character remainder. When the length is an exact multiple of 200, no
                    // remainder chunk is added.
                    if (strData.Length > 200)
                    {
                        string small = "";
                        int i = 0;
                        for (; i < strData.Length / 200; i++)
                        {
                            small = strData.Substring(i * 200, 200);
                            strings.Add(small);
                        }
                        if (i * 200 < strData.Length)
                        {
                            small = strData.Substring(i * 200, strData.Length - i * 200);
                            strings.Add(small);
                        }
                    }
                    else
                    {
                        strings.Add(strData);
                    }

                    //获取加密证书公钥
                    string req = "{\"function\":\"SOF_ExportPubKeyEx\",\"deviceName\":\"" + deviceName + "\",  \"containerName\":\"" + containerName + "\", \"keySpec\":0, \"expType\":undefined}";
                    // Exports the public key of container keySpec 0. The same key encrypts every
                    // chunk in the loop below.
                    string result = HttpPost(url, req);
                    if (!string.IsNullOrEmpty(result))
                    {
                        JObject reply = JObject.Parse(result);
                        string strPubKeyInfo = reply["pubKey"].ToString();
                        if (!string.IsNullOrEmpty(strPubKeyInfo))
                        {
                            string finalResult = "";
                            foreach (string s in strings)
                            {
                                string Src = EncodeBase64(s);
                                req = "{\"function\":\"SOF_EncryptByPubKey\", \"deviceName\":\"" + deviceName + "\", \"pubKey\":\"" + strPubKeyInfo + "\", \"asymPlain\":\"" + Src + "\", \"keySpec\":0}";
                                result = HttpPost(url, req);
                                if (!string.IsNullOrEmpty(result))
                                {
                                    reply = JObject.Parse(result);
                                    string strEncryptData = reply["asymCipher"].ToString();
                                    // A chunk whose reply is empty is skipped without error, so
                                    // the output can hold fewer '_'-separated parts than there
                                    // were chunks.
                                    if (!string.IsNullOrEmpty(strEncryptData))
                                    {
                                        finalResult += strEncryptData + "_";
                                    }
                                }
                            }
                            // Each part was appended with a trailing '_'. TrimEnd removes the last
                            // one, so three chunks give "c1_c2_c3". No chunks at all give "".
                            return finalResult.TrimEnd('_');
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA数据加密异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
            }
            return "";
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption uses the private key, so this takes the logged-in path and may prompt
                // for a PIN.
                if (LoadLibrary(true))
                {
                    // Reverses the '_' joining done by GetEncryptSK. Empty parts from doubled or
                    // trailing separators are kept and sent as they are.
                    string[] datas = strData.Split(new string[] { "_" }, StringSplitOptions.None);
                    string decryptResult = "";
                    foreach (string data in datas)
                    {
                        string req = "{\"function\":\"SOF_DecryptByPrvKey\",\"deviceName\":\"" + deviceName + "\",  \"containerName\":\"" + containerName + "\", \"asymCipher\":\"" + data + "\", \"keySpec\":0}";
                        string result = HttpPost(url, req);
                        if (!string.IsNullOrEmpty(result))
                        {
                            string strData1 = JObject.Parse(result)["asymPlain"].ToString();
                            if (!string.IsNullOrEmpty(strData1))
                            {
                                // The plaintext comes back base64-encoded and is decoded as UTF-8.
                                // Pieces are concatenated in order, so chunks that GetEncryptSK
                                // produced rejoin into the original text.
                                decryptResult += DecodeBase64(strData1);
                            }
                            else
                            {
                                // The first part that fails aborts the whole result with "", so
                                // partly decrypted text is never returned.
                                ShowLog("XJYGCGCA数据解密失败");
                                return "";
                            }
                        }
                        else
                        {
                            ShowLog("XJYGCGCA数据解密失败");
                            return "";
                        }
                    }
                    return decryptResult;
                }
            }
            catch (Exception e)
            {
                ShowLog("XJYGCGCA数据解密异常：" + e.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + e.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Builds client-side script that gives EpCaObj methods mirroring this class. Those methods
        /// call an mToken plugin object instead of the HTTP service. It also defines the base64,
        /// UTF-8 and date helpers those methods use.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            string src = "";
            // Without a current HTTP request the dialog path stays empty, so the script's PIN
            // dialog opens an empty URL.
            if (HttpContext.Current != null)
            {
                // The current millisecond (0–999) is appended as the id query value of the
                // password page.
                src = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/pages/pwd.htm?id=" + DateTime.Now.Millisecond.ToString();
            }
            // Page-level variables are shared by all generated methods. enumDevice fills
            // containerName and deviceName, SignCert and EncCert fill signcert and enccert, and
            // tempPin caches the PIN across calls.
            script.AppendLine("var token = new mToken(\"mTokenPlugin\");");
            script.AppendLine("var containerName = '',deviceName='', signcert='', enccert='',tempPin='';");
            // Mirrors LoadLibrary. It takes the first device and the first container (the list is
            // split on "||"). When type is 1 it logs in, asking through a modal dialog only if
            // tempPin is empty, and clears tempPin on a rejected login.
            script.AppendLine("EpCaObj.prototype.enumDevice = function(type) { var ret = 0; ret = token.SOF_LoadLibrary(token.GM3000); if (ret != 0) { return false; } var deviceNameList = token.SOF_EnumDevice(); if (deviceNameList == null) { return false; } deviceName = deviceNameList[0]; var ret = token.SOF_GetDeviceInstance(deviceName, ''); if (ret != 0) { return false; } var cerList = token.SOF_EnumCertContiner().split(\"||\"); containerName = cerList[0]; if (type == 1) { if (tempPin == '' || tempPin == undefined)  tempPin=window.showModalDialog('" + src + "', null, 'dialogHeight:50px;dialogWidth:100px;edge:raised;center:Yes;help:No;unadorned:no;status:no;resizable:no;center:yes'); var ret = token.SOF_Login(tempPin); if (ret != 0) { tempPin = ''; return false; } } return true; }");
            script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return this.enumDevice(); }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            script.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = token.SOF_ExportUserCert(containerName, '1'); $$('[PID]PublicKey').value=rtn; signcert=rtn;return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = token.SOF_ExportUserCert(containerName, '0'); $$('[PID]EPublicKey').value=rtn; enccert=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = token.SOF_GetCertInfo(signcert, token.SGD_CERT_SERIAL); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');} }");
            script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = token.SOF_GetCertInfo(signcert, token.SGD_CERT_SUBJECT_CN); $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');} }");
            script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{var certtime= token.SOF_GetCertInfo(signcert, token.SGD_CERT_VALID_TIME); var rtn='';if(certtime) { rtn = new Date(certtime.replace(/-/g,'/'));var timeNum = 8; rtn.setHours(rtn.getHours() + timeNum); rtn=dateformate(rtn);} $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = '';$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn = token.SOF_GetCertInfo(signcert, token.SGD_CERT_ISSUE); return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = deviceName;$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn= $$('DJAx').GetValue('GET_KEY_SEALLIST');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Calls enumDevice(1) first so the token is logged in. The digest method is set to 1
            // before signing, and the same value fills the DS field.
            script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{  $$('[PID]OrgData').value=OrgData;this.enumDevice(1);token.SOF_SetDigestMethod(1);var rtn= token.SOF_SignData(containerName, '1', _Base64encode(OrgData), OrgData.length,0); $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var rtn = token.SOF_VerifySignedData(SingCerInfo, 1, _Base64encode(OrgData), SinInfo); return rtn == 0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Splits into 200-character pieces differently from the server. For 450 characters the
            // loop runs only for i=0 (450/200-1 is 1.25), giving 0–199 plus a 250-character tail.
            // For 150 characters there is a single piece. Results are joined with '_' and the last
            // '_' is removed.
            script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ if(containerName=='')this.enumDevice(); var strPubKey = token.SOF_ExportPubKey(containerName, '0');var SingLstSingLst = new Array(); if(OrgData.length>200){ var Small ='';var i = 0; for(i;i<OrgData.length/200-1;i++){ Small = OrgData.substring(i * 200, i * 200+200); SingLstSingLst[i] = Small;} Small = OrgData.substring(i * 200, OrgData.length); SingLstSingLst[i] = Small;} else SingLstSingLst[0] = OrgData; var rtn =''; for (var j=0;j<SingLstSingLst.length;j++) {var rtn1 = token.SOF_EncryptByPubKey(strPubKey, _Base64encode(SingLstSingLst[j]), '0'); rtn +=rtn1+'_';} rtn = rtn.substring(0,rtn.length - 1); return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Decrypts each '_'-separated piece with the private key after a logged-in enumDevice,
            // and concatenates the base64-decoded plaintexts.
            script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{var ret='';this.enumDevice(1);var OrgstrData = new Array(); OrgstrData = JiaMiData.split('_');for (var i = 0; i< OrgstrData.length; i++){var decryptdata = token.SOF_DecryptByPrvKey(containerName, '0', OrgstrData[i]);ret+=_Base64decode(decryptdata); }return ret;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Returns 1 or 0 here, unlike the server-side CheckUserPin, which returns 1 or 2. A
            // rejected PIN also clears tempPin.
            script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ this.enumDevice(); var ret = token.SOF_Login(pwd); if (ret != 0) {tempPin=''; return 0;} return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            //公用JS
            script.AppendLine("var _keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\";");

            // Converts to UTF-8 first, then packs each 3 bytes into 4 characters of _keyStr.
            // Missing second or third bytes use index 64, the '=' padding: one byte gives two
            // characters plus "==".
            script.AppendLine("function _Base64encode(input) { var output = ''; var chr1, chr2, chr3, enc1, enc2, enc3, enc4; var i = 0; input = _utf8_encode(input); while (i < input.length) { chr1 = input.charCodeAt(i++); chr2 = input.charCodeAt(i++); chr3 = input.charCodeAt(i++); enc1 = chr1 >> 2; enc2 = ((chr1 & 3) << 4) | (chr2 >> 4); enc3 = ((chr2 & 15) << 2) | (chr3 >> 6); enc4 = chr3 & 63; if (isNaN(chr2)) { enc3 = enc4 = 64; } else if (isNaN(chr3)) { enc4 = 64; } output = output + this._keyStr.charAt(enc1) + this._keyStr.charAt(enc2) + this._keyStr.charAt(enc3) + this._keyStr.charAt(enc4); } return output; }");
            // Strips any character outside the base64 alphabet before decoding. Padding characters
            // suppress the output bytes they stand for, and the result is then decoded from UTF-8.
            script.AppendLine("function _Base64decode(input) { var output = ''; var chr1, chr2, chr3; var enc1, enc2, enc3, enc4; var i = 0; input = input.replace( /[^A-Za-z0-9\\+\\/\\=]/g, ''); while (i < input.length) { enc1 = this._keyStr.indexOf(input.charAt(i++)); enc2 = this._keyStr.indexOf(input.charAt(i++)); enc3 = this._keyStr.indexOf(input.charAt(i++)); enc4 = this._keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4; output = output + String.fromCharCode(chr1); if (enc3 != 64) { output = output + String.fromCharCode(chr2); } if (enc4 != 64) { output = output + String.fromCharCode(chr3); } } output = _utf8_decode(output); return output; }");
            // Replaces CRLF with LF first, so such text is encoded with LF only. Code units below
            // 128 take 1 byte, those below 2048 take 2, and all others take 3. For example, U+4E2D
            // becomes three bytes.
            script.AppendLine("function _utf8_encode(string) { string = string.replace(/\\r\\n/g, '\\n'); var utftext = \"\"; for (var n = 0; n < string.length; n++) { var c = string.charCodeAt(n); if (c < 128) { utftext += String.fromCharCode(c); } else if ((c > 127) && (c < 2048)) { utftext += String.fromCharCode((c >> 6) | 192); utftext += String.fromCharCode((c & 63) | 128); } else { utftext += String.fromCharCode((c >> 12) | 224); utftext += String.fromCharCode(((c >> 6) & 63) | 128); utftext += String.fromCharCode((c & 63) | 128); } } return utftext; }");
            // Reads 1-, 2- or 3-byte sequences, chosen by the lead byte's range, and advances i by
            // the same count.
            script.AppendLine("function _utf8_decode(utftext) { var string = \"\"; var i = 0; var c = c1 = c2 = 0; while (i < utftext.length) { c = utftext.charCodeAt(i); if (c < 128) { string += String.fromCharCode(c); i++; } else if ((c > 191) && (c < 224)) { c2 = utftext.charCodeAt(i + 1); string += String.fromCharCode(((c & 31) << 6) | (c2 & 63)); i += 2; } else { c2 = utftext.charCodeAt(i + 1); c3 = utftext.charCodeAt(i + 2); string += String.fromCharCode(((c & 15) << 12) | ((c2 & 63) << 6) | (c3 & 63)); i += 3; } } return string; } ");

            // Formats as year-month-day hours:minutes:seconds. dFormat pads single digits, so
            // month 3 and minute 5 become "03" and "05".
            script.AppendLine("function dateformate(d) {var ar_date = [d.getFullYear(), d.getMonth() + 1, d.getDate(), d.getHours(), d.getMinutes(), d.getSeconds()];for (var i = 0; i < ar_date.length; i++) ar_date[i] = dFormat(ar_date[i]); return ar_date.slice(0, 3).join('-') + ' ' + ar_date.slice(3).join(':');}");
            // Values of 10 and above are returned as numbers. join turns them into text.
            script.AppendLine("function dFormat(i) { return i < 10 ? '0' + i.toString() : i; }");
            return script;
        }

        /// <summary>
        /// Emits the hidden plugin router element and the ActiveX object with id DJAx, which the
        /// generated QianZhangInfo method reads.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("<embed id='id_mPluginV2Router' type='application/mPluginV2Router'  width='0' height='0' /> ");
            script.AppendLine("<object classid='clsid:FF1FE7A0-0578-4FEE-A34E-FB21B277D561' height='0' width='0' id='DJAx'></object>");
            return script;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder js = new StringBuilder();
            // Unlike EpClientJS, there is no null check here, so this needs a current HTTP
            // request.
            string src = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            js.AppendLine(@"<script type=""text/javascript"" src=""" + src + @"JavaScript/zenlato/mToken.js""></script>");
            return js;
        }

        public override int CheckUserPin(string strPwd)
        {
            // 检测PIN码是否正确
            try
            {
                // Tests the given password directly, without touching the cached PIN. It returns 1
                // when the login reply has rtn "0", and 2 in every other case, including
                // exceptions.
                if (LoadLibrary(false))
                {
                    // A successful call leaves the token logged in with strPwd, but the pin field
                    // is not updated.
                    string req = "{\"function\":\"SOF_Login\", \"deviceName\":\"" + deviceName + "\", \"passWd\":\"" + strPwd + "\"}";
                    string result = HttpPost(url, req);
                    if (!string.IsNullOrEmpty(result))
                    {
                        string strLoadLibResult = JObject.Parse(result)["rtn"].ToString();
                        if (!string.IsNullOrEmpty(strLoadLibResult) && strLoadLibResult == "0")
                        {
                            return 1;
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                base.WriteLog(LogLevel.Error, "XJYGCGCA驱动获取硬件介质号异常：" + exp.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + exp.StackTrace);
            }
            return 2;
        }

        /// <summary>
        /// Reruns the full LoadLibrary sequence without a PIN, so the returned name reflects the
        /// device present now. Any failure returns "".
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                if (LoadLibrary(false))
                {
                    return deviceName;
                }
            }
            catch (Exception exp)
            {
                base.WriteLog(LogLevel.Error, "XJYGCGCA驱动获取硬件介质号异常：" + exp.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + exp.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Behaves like GetDeviceNum and ignores nothing else: the lic argument is never sent to
        /// the service.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                if (LoadLibrary(false))
                {
                    return deviceName;
                }
            }
            catch (Exception exp)
            {
                base.WriteLog(LogLevel.Error, "XJYGCGCA驱动获取硬件介质号异常：" + exp.Message + Environment.NewLine + "XJYGCGCA错误堆栈为：" + exp.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Fixed certificate kind reported to the base class.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Always false for this provider.
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Returns a fresh dictionary of three fixed base64 entries — original data,
            // certificate and signature value — under Chinese labels. The values are the same on
            // every call.
            return new Dictionary<string, string>
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIIFKjCCBM2gAwIBAgIIeQAAAAAG3VAwDAYIKoEcz1UBg3UFADCBlTELMAkGA1UEBhMCQ04xITAfBgNVBAgMGOaWsOeWhue7tOWQvuWwlOiHquayu+WMujEVMBMGA1UEBwwM5LmM6bKB5pyo6b2QMScwJQYDVQQKDB7mlrDnlobmlbDlrZfor4HkuaborqTor4HkuK3lv4MxETAPBgNVBAsMCOaWsOeWhkNBMRAwDgYDVQQDDAdYSkNBU00yMB4XDTIxMDIyNjA0MjI1OFoXDTIzMDIyNjA0MjI1OFowgf0xCzAJBgNVBAYTAkNOMQ8wDQYDVQQIDAbmlrDnloYxFTATBgNVBAcMDOS5jOmygeacqOm9kDEnMCUGA1UECgwe5YW15Zui5YWs5YWx6LWE5rqQ5Lqk5piT57O757ufMScwJQYDVQQLDB7lhbXlm6LlhazlhbHotYTmupDkuqTmmJPns7vnu58xHDAaBgNVBCoME+a1i+ivleaLm+agh+WNleS9jTUxGzAZBgNVBAEMEjExMTExMTExMTExMTExMTIxNTEbMBkGA1UEFAwSMTExMTExMTExMTExMTExMjE1MRwwGgYDVQQDDBPmtYvor5Xmi5vmoIfljZXkvY01MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEmOibODjiaWM5WrIATgNoeOMyzsk4HdV9Yl5crrxaBfJzrX6BYXeWx39Z0qhImAGLEMJRkj7J7i6w+6miFGHKqaOCApkwggKVMAwGA1UdEwQFMAMBAQAwIAYDVR0lAQH/BBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDARBglghkgBhvhCAQEEBAMCAIAwEgYFKlYLBwEECdQNgPOgNQOwNTASBgUqVgsHCAQJ1A2A86A1A7A8MBsGCGCGSAFxhVwCBA/YDXoDzjQDUDXXcDvfYDYwHwYDVR0jBBgwFoAUcsVDCXucPy/yXgVy/+UxxT1RnlYwgd0GA1UdHwSB1TCB0jCBmKCBlaCBkoaBj2xkYXA6Ly8xMjQuMTE3LjI0NS42ODozODkvQ049WEpDQVNNMixDTj1YSkNBU00yLCBPVT1DUkxEaXN0cmlidXRlUG9pbnRzLCBvPXhqY2E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MDWgM6Axhi9odHRwOi8vMTI0LjExNy4yNDUuNjg6ODg4MC9kb3dubG9hZC9YSkNBU00yLmNybDCB3QYIKwYBBQUHAQEEgdAwgc0wgY0GCCsGAQUFBzAChoGAbGRhcDovLzEyNC4xMTcuMjQ1LjY4OjM4OS9DTj1YSkNBU00yLENOPVhKQ0FTTTIsIE9VPWNBQ2VydGlmaWNhdGVzLCBvPXhqY2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwOwYIKwYBBQUHMAKGL2h0dHA6Ly8xMjQuMTE3LjI0NS42ODo4ODgwL2Rvd25sb2FkL1hKQ0FTTTIuY2VyMB0GA1UdDgQWBBTaV19PyZJUcjWyrD8lAEx0QPC4ODAMBggqgRzPVQGDdQUAA0kAMEYCIQDdQ6fb/Wl5+IbCUpTyRoCjNddupiDOFNdqOd9jRriAkwIhALFmdyUqZEAPaZoAaycIbqNASPt/vMCeEHwVCub12XuQ"},
                {"数据签名值","AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAABvTz5yIP3VKI4AYtePJ6LtLfSLEq1TSG7VoN4qrohiZAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAIwB/UOmHAa+sbSVOZK/CZefHx5tREHwfQnbdr2UcuaI="}
            };
        }


        /// <summary>
        /// POST data
        /// </summary>
        /// <param name="Url"></param>
        /// <param name="postDataStr"></param>
        /// <returns></returns>
        private static string HttpPost(string Url, string postDataStr)
        {
            try
            {
                // The service expects the JSON under a "json" form field, so the request body
                // becomes json={...}.
                postDataStr = "json=" + postDataStr;
                HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create(Url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // Content length is the character count of the body, written with ASCII encoding.
                request.ContentLength = postDataStr.Length;
                StreamWriter writer = new StreamWriter(request.GetRequestStream(), Encoding.ASCII);
                writer.Write(postDataStr);
                writer.Flush();
                writer.Close();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    string encoding = response.ContentEncoding;
                    // The response's Content-Encoding header is used as the charset name, and
                    // UTF-8 is used when the header is missing or empty.
                    if (encoding == null || encoding.Length < 1)
                    {
                        encoding = "UTF-8"; //默认编码  
                    }
                    using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)))
                    {
                        string retString = reader.ReadToEnd();
                        return retString;
                    }
                }
            }
            catch (Exception ex)
            {
                // Every failure, such as a refused connection, an HTTP error status or an unknown
                // encoding name, becomes null. Callers treat null and "" alike through
                // IsNullOrEmpty.
                return null;
            }

        }

        /// <summary>
        /// UTF-8 bytes to base64. If conversion throws, the original text is returned unchanged.
        /// </summary>
        private static string EncodeBase64(string code)
        {
            string encode = "";
            byte[] bytes = Encoding.GetEncoding("utf-8").GetBytes(code);
            try
            {
                encode = Convert.ToBase64String(bytes);
            }
            catch
            {
                encode = code;
            }

            return encode;
        }

        private static string DecodeBase64(string code)
        {
            string decode = "";
            // Invalid base64 throws here, outside the try, so the exception reaches the caller. In
            // GetDecryptSK that means the catch logs the error and returns "".
            byte[] bytes = Convert.FromBase64String(code);
            try
            {
                decode = Encoding.GetEncoding("utf-8").GetString(bytes);
            }
            catch
            {
                // Falls back to returning the base64 input itself if UTF-8 decoding throws.
                decode = code;
            }
            return decode;
        }
    }
}
