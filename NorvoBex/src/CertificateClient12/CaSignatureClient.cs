/*
 * Connects the certificate framework's base class to a USB signing device by sending form-encoded
 * commands to an HTTP service and reading its JSON replies. Every request goes through
 * PostToService, which puts a fixed outer prefix in front of the command and returns null on any
 * failure. CheckDevice runs the device handshake and fills deviceId and vendorCertType; signing,
 * encryption and PIN methods then put these into their own commands, and with its PIN flag set it
 * also obtains and verifies the PIN. CertInit must run before the certificate-info getters,
 * because they send the cached signCert; CAClose clears the cached device state. Errors are mostly
 * swallowed and turned into empty strings or failure codes, logged through ShowLog or WriteLog.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using NorvoBex;
using Microsoft.Win32;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace CertificateClient12
{
    class CaSignatureClient : NorvoBex.CommonCA
    {
        #region

        /// <summary>
        /// Target of every PostToService call, read from the string table once when the type is
        /// first used.
        /// </summary>
        private static string serviceUrl = StringTable.StringTable.GetString2(1520594);
        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that ReadSavedPin searches; each saved PIN is stored
        /// encrypted in a value named by the device id.
        /// </summary>
        private static string pinRegistryPath = @"Software\SafeT\ZKey\Pubkey\Mykey";
        #endregion

        #region
        /// <summary>
        /// Sign certificate text from CertInit's query with "0". The certificate-info getters send
        /// it to the service and GetCertConext returns it. It is null before CertInit and empty
        /// after CAClose.
        /// </summary>
        string signCert;
        /// <summary>
        /// Encryption certificate text from CertInit's query with "1", returned as it is by
        /// GetCertEncrypt.
        /// </summary>
        string encryptCert;
        /// <summary>
        /// First '|'-separated segment of the device's VENDOR_INFO, set by CheckDevice and sent as
        /// certType in the sign, DH and certificate commands.
        /// </summary>
        string vendorCertType;
        /// <summary>
        /// Device UUID from the getCertList reply. It identifies the key in every device command
        /// and names the registry value that holds a saved PIN.
        /// </summary>
        string deviceId;
        /// <summary>
        /// Cached PIN, where empty means not known yet. GetPin fills it, and a failed verification
        /// in CheckDevice clears it so the next PIN-checked call asks again. The value "000" is
        /// treated the same as no PIN.
        /// </summary>
        string pin;
        /// <summary>
        /// Only the existence of this file is checked, as a gate before the registry PIN lookup;
        /// its contents are never read here.
        /// </summary>
        string keyFilePath;
        
        
        /// <summary>
        /// Type code sent with signCert when GetCertSN asks the service for a certificate field;
        /// the three codes below do the same for unit name, validity and DN.
        /// </summary>
        string serialNumberType;
        
        
        string unitNameType;
        string validDateType;
        string dnType;
        /// <summary>
        /// ProgIDs handed back unchanged by GetProgID.
        /// </summary>
        string[] progIds;
        

        /// <summary>
        /// 构造函数
        /// </summary>
        public CaSignatureClient()
        {
            // Starting with an empty PIN makes the first CheckDevice(true) call GetPin.
            pin = "";
            // The key file is looked for next to the running executable.
            keyFilePath = Application.StartupPath + "\\EpKey.txt";
            serialNumberType = "000";
            unitNameType = "2";
            validDateType = "3";
            dnType = "1";
            progIds = new[] { "GUSHAFJ.GUSHAFJCtrl" };
        }

        /// <summary>
        /// 获取CA类型
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Fixed identifier reported to the framework; it does not depend on the device.
            return 305;
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        /// <param name="dwTimeout">超时值</param>
        /// <returns>操作状态码</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAInit(int dwTimeout)
        {
            // Nothing is set up here; the device is contacted lazily by CheckDevice in later
            // calls, so this always reports success.
            try
            {
                return 1;
            }
            catch (System.Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="dwTimeout">超时时间</param>
        /// <param name="certType">'1'-验证证书  '2'-加密证书  '3'-双证书</param>
        /// <param name="friendlyName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CertInit(int dwTimeout, string certType, string friendlyName)
        {
            try
            {
                // The device handshake supplies deviceId and vendorCertType for the template; no
                // PIN is needed just to read certificates.
                if (CheckDevice(false))
                {
                    // The template is run through string.Format twice, with "0" for the sign
                    // certificate and "1" for the encryption certificate.
                    string strPostData = StringTable.StringTable.GetString2(1502512) + deviceId + StringTable.StringTable.GetString2(1502614) + vendorCertType + StringTable.StringTable.GetString2(1502656);
                    string result = PostToService(serviceUrl, string.Format(strPostData, "0"));
                    if (!string.IsNullOrEmpty(result))
                    {
                        // A reply without ra_svs_cert makes the indexer return null, and ToString
                        // then throws; the catch logs this and returns 0.
                        JObject o = JObject.Parse(result);
                        signCert = o["ra_svs_cert"].ToString();
                    }

                    result = PostToService(serviceUrl, string.Format(strPostData, "1"));
                    if (!string.IsNullOrEmpty(result))
                    {
                        JObject o = JObject.Parse(result);
                        encryptCert = o["ra_svs_cert"].ToString();
                    }

                    // Succeeds only when both certificate fields end up non-empty; either query
                    // coming back empty leads to 0.
                    if (!string.IsNullOrEmpty(encryptCert) && !string.IsNullOrEmpty(signCert))
                    {
                        return 1;
                    }
                }

                return 0;
            }
            catch (System.Exception ex)
            {
                ShowLog("CertInit " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Runs the device handshake in a fixed order: getDevPwdState must return CODE "1",
        /// getCertList supplies DEVICE, loginDevice must return CODE "1", and getSKFInfo supplies
        /// VENDOR_INFO. Each step depends on the previous one, so an empty reply, a code other than
        /// "1", a missing key or any exception ends the handshake with false. Without needCheckPin
        /// it returns true after VENDOR_INFO; with it, the PIN is also obtained and verified.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool CheckDevice(bool needCheckPin)
        {
            try
            {
                string strPostData = "function=getDevPwdState";
                string result = PostToService(serviceUrl, strPostData);
                if (!string.IsNullOrEmpty(result))
                {
                    JObject o = JObject.Parse(result);
                    string err = o["CODE"].ToString();
                    if (!string.IsNullOrEmpty(err) && err == "1")
                    {
                        strPostData = "function=getCertList";
                        result = PostToService(serviceUrl, strPostData);
                        if (!string.IsNullOrEmpty(result))
                        {
                            o = JObject.Parse(result);
                            // deviceId is overwritten on every handshake, so later commands always
                            // use the device found most recently.
                            deviceId = o["DEVICE"].ToString();
                            strPostData = "function=loginDevice&uuid=" + deviceId + StringTable.StringTable.GetString2(1503232);
                            result = PostToService(serviceUrl, strPostData);
                            if (!string.IsNullOrEmpty(result))
                            {
                                o = JObject.Parse(result);
                                err = o["CODE"].ToString();
                                if (!string.IsNullOrEmpty(err) && err == "1")
                                {
                                    strPostData = "function=getSKFInfo&uuid=" + deviceId + StringTable.StringTable.GetString2(1272004);
                                    result = PostToService(serviceUrl, strPostData);
                                    if (!string.IsNullOrEmpty(result))
                                    {
                                        o = JObject.Parse(result);
                                        string vendorInfo = o["VENDOR_INFO"].ToString();
                                        if (!string.IsNullOrEmpty(vendorInfo))
                                        {
                                            // Only the text before the first '|' is kept; for
                                            // example "A|B|C" gives vendorCertType "A". A value
                                            // with no '|' is used whole.
                                            string[] vendorInfolist = vendorInfo.Split(new[] { '|', '|' });
                                            vendorCertType = vendorInfolist[0];

                                            if (needCheckPin)
                                            {
                                                // GetPin works through the pin field; its return
                                                // value is ignored here.
                                                if (pin == "")
                                                {
                                                    GetPin();
                                                }
                                                // A cancelled or empty dialog, or the value "000",
                                                // fails at once without sending the PIN to the
                                                // device.
                                                if (pin == "" || pin == "000")
                                                {
                                                    return false;
                                                }
                                                else
                                                {
                                                    strPostData = "function=verifyUserPin&uuid=" + deviceId + "&certType=2&pin=" + pin + StringTable.StringTable.GetString2(1272004);
                                                    result = PostToService(serviceUrl, strPostData);
                                                    if (!string.IsNullOrEmpty(result))
                                                    {
                                                        o = JObject.Parse(result);
                                                        err = o["CODE"].ToString();
                                                        // On a rejected PIN the cached value is cleared so
                                                        // it is asked for again next time. The remaining
                                                        // retry count is then fetched and shown to the user.
                                                        // A non-numeric COUNT makes Convert.ToInt32 throw,
                                                        // which the outer catch turns into false.
                                                        if (string.IsNullOrEmpty(err) || err != "1")
                                                        {
                                                            pin = "";
                                                            strPostData = "function=getUserPinRetryCount&uuid=" + deviceId + StringTable.StringTable.GetString2(1272004);
                                                            result = PostToService(serviceUrl, strPostData);
                                                            if (!string.IsNullOrEmpty(result))
                                                            {
                                                                o = JObject.Parse(result);
                                                                err = o["COUNT"].ToString();
                                                                MessageBox.Show(StringTable.StringTable.GetString2(831362) + Convert.ToInt32(err).ToString());
                                                            }
                                                            return false;
                                                        }
                                                        else
                                                        {
                                                            return true;
                                                        }
                                                    }
                                                    // An empty reply to verifyUserPin fails, but unlike
                                                    // a rejected PIN it keeps the cached pin.
                                                    return false;
                                                }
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

            return false;
        }

        /// <summary>
        /// 获取CA组件的ProgId
        /// </summary>
        /// <returns>组件名称列表</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// 关闭CA
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void CAClose()
        {
            // Clears the device state; pin and the type codes are left as they are, so a cached
            // PIN survives closing.
            signCert = "";
            encryptCert = "";
            vendorCertType = "";
            deviceId = "";
        }

        /// <summary>
        /// Does anything only while pin is empty. If the key file exists and a device id is known,
        /// it first tries the registry copy. Otherwise it shows the PIN dialog modally and takes
        /// strPIN1 from it. A failure returns "" and leaves pin unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        string GetPin()
        {
            try
            {
                if (pin == "")
                {
                    if (File.Exists(keyFilePath) && !string.IsNullOrEmpty(deviceId))
                    {
                        string sPin = "";
                        // The registry lookup is keyed by device, so a saved PIN only applies to
                        // the device it was stored for.
                        sPin = ReadSavedPin(deviceId);
                        if (!string.IsNullOrEmpty(sPin))
                        {
                            pin = sPin;
                            return pin;
                        }
                    }

                    PinDialogs.PinDialog fmGetPin = new PinDialogs.PinDialog();
                    fmGetPin.ShowDialog();
                    pin = fmGetPin.strPIN1();
                }

                return pin;
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Looks up the value named by deviceNum under pinRegistryPath and passes it to
        /// ComFunction.Decrypt3DES. The key is deviceNum padded with '0' and cut to 8 characters:
        /// "1234" becomes "12340000" and "ABCDEFGHIJ" becomes "ABCDEFGH". A missing value or any
        /// exception gives "".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string ReadSavedPin(string deviceNum)
        {
            try
            {
                string Result;
                string pin = ReadRegistryValue(Registry.CurrentUser, pinRegistryPath, deviceNum);
                if (pin != "")
                    Result = ComFunction.Decrypt3DES(pin, deviceNum.PadRight(8, '0').Substring(0, 8));
                else
                    Result = "";

                return Result;
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Returns "" when the subkey does not exist. When the named value is missing, GetValue
        /// returns null, ToString throws, and the catch also leaves "". The subkey is opened with
        /// write access although it is only read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static string ReadRegistryValue(RegistryKey Hkey, string Path, string KeyName)
        {
            string Value = "";
            RegistryKey myKey = Hkey.OpenSubKey(Path, true);
            if (myKey != null)
            {
                try
                {
                    Value = myKey.GetValue(KeyName).ToString();
                }
                catch (Exception)
                {
                }
            }
            return Value;
        }

        /// <summary>
        /// 从证书中获取证书的序列号
        /// </summary>
        /// <returns>证书序列号</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertSN()
        {
            try
            {
                // Sends the cached sign certificate with the serial-number type code and returns
                // RESULT as the service gives it. Before CertInit, signCert is null and adds
                // nothing to the string.
                string postdata = StringTable.StringTable.GetString2(1503658) + signCert + "&type=" + serialNumberType + "&returnType=B64";
                string result = PostToService(serviceUrl, postdata);
                if (!string.IsNullOrEmpty(result))
                {
                    JObject o = JObject.Parse(result);
                    return o["RESULT"].ToString();
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("GetCertSN " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }

            return "";
        }

        /// <summary>
        /// 从证书中获取证书使用者
        /// </summary>
        /// <returns>证书使用者名称</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            try
            {
                // Same request as GetCertSN but with unitNameType, so the service returns the unit
                // name.
                string postdata = StringTable.StringTable.GetString2(1503658) + signCert + "&type=" + unitNameType + "&returnType=B64";
                string result = PostToService(serviceUrl, postdata);
                if (!string.IsNullOrEmpty(result))
                {
                    JObject o = JObject.Parse(result);
                    return o["RESULT"].ToString();
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("GetCertUnitName " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }

            return "";
        }

        /// <summary>
        /// 从S/MIME签名证书中获取证书的有效期
        /// 结果为8/16位的数字字符串，代表签名证书的有效期
        /// </summary>
        /// <returns>证书有效期</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
        {
            try
            {
                string postdata = StringTable.StringTable.GetString2(1503658) + signCert + "&type=" + validDateType + "&returnType=B64";
                string result = PostToService(serviceUrl, postdata);
                if (!string.IsNullOrEmpty(result))
                {
                    JObject o = JObject.Parse(result);
                    // RESULT is parsed with the current culture and shifted forward 8 hours before
                    // formatting; for example, a returned time of 16:30 becomes 00:30 of the next
                    // day. A value that cannot be parsed throws and is logged, giving "".
                    DateTime dt = Convert.ToDateTime(o["RESULT"].ToString());
                    dt = dt.AddHours(8);
                    return dt.ToString("yyyy-MM-dd HH:mm:ss");
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("GetCertValidDate " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }

            return "";
        }

        /// <summary>
        /// 从S/MIME证书中获取证书的DN项
        /// DN项构成见证书结构
        /// </summary>
        /// <param name="strDNType">SERIALNUMBER：快证申请表证书组合名称
        /// SELF：申请表加签名证书组合名称
        /// SELFSM2CERT：申请表加证书编号
        /// SELFSM2CERTSN：申请表加证书序列号
        /// SELFSM2CERTORG：申请表加网安证书组织机构代码
        /// SELFSM2CERTSPELL：申请表加网安证书人名拼音
        /// GROUPUSERENT：证书组织机构代码证上的名称
        /// </param>
        /// <returns>证书的DN项数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertDN(string strDNType)
        {
            try
            {
                // The request always uses the fixed dnType code, so every call produces the same
                // request.
                string postdata = StringTable.StringTable.GetString2(1503658) + signCert + "&type=" + dnType + "&returnType=B64";
                string result = PostToService(serviceUrl, postdata);
                if (!string.IsNullOrEmpty(result))
                {
                    JObject o = JObject.Parse(result);
                    return o["RESULT"].ToString();
                }
                return "";
            }
            catch (System.Exception ex)
            {
                ShowLog("GetCertDN " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 当取印章信息的时候由于不同厂商印章制作规范不同所以用厂商提供的接口取信息返回一个字符串
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached certificate text unchanged, so it stays null or empty until
                // CertInit has stored it.
                return signCert;
            }
            catch (System.Exception ex)
            {
                ShowLog("GetCertConext " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 使用证书对数据进行P1消息签名
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="nFlag">'1'-分离式签名  '2'-不分离式签名</param>
        /// <returns>签名后数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string strData, short nFlag)
        {
            try
            {
                // Signing needs the handshake with PIN verification, followed by a verifyUuid
                // check on the sign certificate slot (certType=2). Only then is p1Signature sent;
                // any failed step returns "".
                if (CheckDevice(true))
                {
                    string postData1 = "function=verifyUuid&uuid=" + deviceId + "&certType=2";
                    string verifyResponse = PostToService(serviceUrl, postData1);
                    if (!string.IsNullOrEmpty(verifyResponse))
                    {
                        JObject o1 = JObject.Parse(verifyResponse);
                        string err1 = o1["CODE"].ToString();
                        if (!string.IsNullOrEmpty(err1) && err1 == "1")
                        {
                            // The data travels as UTF-8 Base64, while dataLen is strData.Length, a
                            // count of UTF-16 characters: "签名" gives dataLen 2 but 6 UTF-8 bytes.
                            string base64Data = ToBase64(strData);
                            string postData2 = "function=p1Signature&uuid=" + deviceId + "&certType=" + vendorCertType + "&srcType=" + base64Data
                                + "&dataLen=" + strData.Length + "&signType=" + "2";
                            string signResponse = PostToService(serviceUrl, postData2);
                            if (!string.IsNullOrEmpty(signResponse))
                            {
                                JObject o2 = JObject.Parse(signResponse);
                                // SIGN_VALUE is returned exactly as the service sent it; a missing
                                // key throws and gives "" through the catch.
                                string signResult = o2["SIGN_VALUE"].ToString();
                                return signResult;
                            }
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // The log line includes the plaintext that was to be signed.
                ShowLog("SignData " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace + "data:" + strData);
            }

            return "";
        }

        /// <summary>
        /// 对数据进行P1消息签名验证
        /// </summary>
        /// <param name="strData">原文数据，分离是签名的全文</param>
        /// <param name="strSignData">签名数据，如果是不分离的话，最后会把全文和签名取出来放在strData里面</param>
        /// <param name="strCert">验签的证书 验签可以用证书来进行，也可以忽略</param>
        /// <param name="type">'1'-分离式签名  '2'-不分离式签名</param>
        /// <param name="strErrMsg"></param>
        /// <param name="nIdentifyFlag">CERT_INITIAL_FLAG 证书初始化数据以此方式验证签名  SIGN_INITIAL_FLAG 签名初始化数据以此方式验证签名 </param>
        /// <param name="SDW_INITIAL_FLAG"></param>
        /// <returns>验证结果为“0”则验签成功，否则失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerify(string strData, string strSignData, string strCert, short type, string strErrMsg, short nIdentifyFlag, short SDW_INITIAL_FLAG)
        {
            // Returns "0" for a valid signature and "1" otherwise, the reverse of
            // DataVerifyOnServer. No device handshake is needed, because the signature and
            // certificate come from the caller.
            try
            {
                // The original text is sent as UTF-8 Base64, matching how SignData encodes what it
                // signs.
                string base64Data = ToBase64(strData);
                string postData1 = StringTable.StringTable.GetString2(1504506) + strSignData + "&srcType=" + base64Data + "&cert=" + strCert
                    + "&signType=1";
                string verifyResponse = PostToService(serviceUrl, postData1);
                if (!string.IsNullOrEmpty(verifyResponse))
                {
                    JObject o1 = JObject.Parse(verifyResponse);
                    string err1 = o1["CODE"].ToString();
                    if (!string.IsNullOrEmpty(err1) && err1 == "1")
                    {
                        return "0";
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("DataVerify " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace + "data:" + strData + ",signData:" + strSignData + ",cert:" + strCert);
            }

            return "1";
        }

        /// <summary>
        /// 在服务端用证书验证签名
        /// </summary>
        /// <param name="strData">原文数据</param>
        /// <param name="strSignData">签名数据</param>
        /// <param name="strCert">验签的证书</param>
        /// <returns>验签成功返回“1”，否则返回“0”</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string strData, string strSignData, string strCert)
        {
            try
            {
                // Verifies locally without the HTTP service. The certificate and signature are
                // Base64-decoded, the data is taken as UTF-8 bytes, and all three go to
                // GMUtil.verifyByCert. A decode error or exception is logged and gives "0".
                if (EpSignature.epsignature.utils.GMUtil.verifyByCert(EpSignature.epsignature.utils.Base64Util.decode(strCert), Encoding.UTF8.GetBytes(strData), EpSignature.epsignature.utils.Base64Util.decode(strSignData)))
                {
                    return "1";
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1504838) + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }

            return "0";
        }

        /// <summary>
        /// 从加密证书中获取S/MIME协议所需的证书
        /// </summary>
        /// <returns>返回证书信息</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the cached encryption certificate from CertInit, which is empty after
                // CAClose.
                return encryptCert;
            }
            catch (System.Exception ex)
            {
                ShowLog("GetCertEncrypt " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 用DH协议加密数据
        /// </summary>
        /// <param name="strSK">待加密数据</param>
        /// <param name="strCert">加密证书</param>
        /// <returns>加密后数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string strSK, string strCert)
        {
            try
            {
                // Encryption only needs the handshake, not the PIN; decryption in GetDecryptSK
                // does require it.
                if (CheckDevice(false))
                {
                    List<string> chunks = new List<string>();
                    // The input is cut into 200-character chunks, each encrypted separately. For
                    // example, 450 characters give chunks of 200, 200 and 50, while exactly 400
                    // give two chunks because the remainder test fails. Input of 200 characters or
                    // fewer, including empty, is sent as one chunk; null throws and gives "".
                    if (strSK.Length > 200)
                    {
                        string substr = "";
                        int index = 0;
                        for (index = 0; index < (strSK.Length / 200); index++)
                        {
                            substr = strSK.Substring(index * 200, 200);
                            chunks.Add(substr);
                        }
                        if (index * 200 < strSK.Length)
                        {
                            substr = strSK.Substring(index * 200, strSK.Length - 200 * index);
                            chunks.Add(substr);
                        }
                    }
                    else
                    {
                        chunks.Add(strSK);
                    }
                    // Fetches the DH parameters once and reuses them for every chunk.
                    string strPostData = "function=getDHEncryptInfo&uuid=" + deviceId + "&certType=" + vendorCertType + StringTable.StringTable.GetString2(1505064);
                    string result = PostToService(serviceUrl, strPostData);
                    if (!string.IsNullOrEmpty(result))
                    {
                        JObject o1 = JObject.Parse(result);
                        string signResult1 = o1["DH_INFO"].ToString();
                        if (!string.IsNullOrEmpty(signResult1))
                        {
                            string fenggeResult = "";
                            foreach (string chunk in chunks)
                            {
                                // Each chunk is sent as UTF-8 Base64 with srcType=B64;
                                // GetDecryptSK reverses this with FromBase64.
                                string signSource = ToBase64(chunk);
                                strPostData = "function=DHEncrypt&uuid=" + deviceId + StringTable.StringTable.GetString2(1505258) + signResult1 + StringTable.StringTable.GetString2(1505288) + signSource + "&srcType=B64";
                                result = PostToService(serviceUrl, strPostData);
                                if (!string.IsNullOrEmpty(result))
                                {
                                    JObject o2 = JObject.Parse(result);
                                    string signResult2 = o2["RESULT"].ToString();
                                    if (!string.IsNullOrEmpty(signResult2))
                                    {
                                        // Encrypted chunks are joined with "__", the separator
                                        // GetDecryptSK splits on. A chunk whose reply is empty is
                                        // left out without any error.
                                        fenggeResult = fenggeResult + signResult2 + "__";
                                    }
                                }
                            }
                            // Removes the trailing "__" left after the last chunk; if no chunk
                            // succeeded the result is "".
                            return fenggeResult.TrimEnd('_');
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("GetEncryptSK " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }

            return "";
        }

        /// <summary>
        /// 用DH协议解密数据
        /// </summary>
        /// <param name="strSK">待解密数据</param>
        /// <returns>解密后的数据</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string strSK)
        {
            try
            {
                // Decryption needs the handshake with a verified PIN.
                if (CheckDevice(true))
                {
                    // Splits on the "__" separator written by GetEncryptSK. Input without a
                    // separator is decrypted as a single part.
                    string[] encryptedParts = strSK.Split(new string[] { "__" }, StringSplitOptions.None);
                    string fenggeResult = "";
                    foreach (string data in encryptedParts)
                    {
                        string strPostData = "function=DHDecrypt&uuid=" + deviceId + "&certType=" + vendorCertType + "&source=" + data + "&srcType=B64";
                        string result = PostToService(serviceUrl, strPostData);
                        if (!string.IsNullOrEmpty(result))
                        {
                            JObject o1 = JObject.Parse(result);
                            string signResult = o1["RESULT"].ToString();
                            if (!string.IsNullOrEmpty(signResult))
                            {
                                // Each decrypted part is Base64-decoded to UTF-8 and appended,
                                // rebuilding the original text in chunk order.
                                fenggeResult += FromBase64(signResult);
                            }
                            else
                            {
                                // Any part that fails ends the whole call with "", so no partial
                                // plaintext is returned.
                                ShowLog("两次传入参数不一致，请核对第二次传入的参数");
                                return "";
                            }
                        }
                        else
                        {
                            ShowLog("两次传入参数不一致，请核对第二次传入的参数");
                            return "";
                        }
                    }
                    return fenggeResult;
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("GetDecryptSK " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }

            return "";
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
        {
            // Builds a block of lines from the string table. Inside a web request, one line
            // carries the application path with a "?_=" query of the current millisecond (0 to
            // 999). Outside a request that part is empty.
            StringBuilder builder = new StringBuilder();
            string data = "";
            if (System.Web.HttpContext.Current != null)
            {
                data = System.Web.HttpContext.Current.Request.ApplicationPath + "?_=" + DateTime.Now.Millisecond.ToString();
            }
            builder.AppendLine(StringTable.StringTable.GetString2(1505642));
            builder.AppendLine(StringTable.StringTable.GetString2(1505724));
            builder.AppendLine(StringTable.StringTable.GetString2(1505874) + data + StringTable.StringTable.GetString2(1506924));
            builder.AppendLine(StringTable.StringTable.GetString2(1507378));
            builder.AppendLine(StringTable.StringTable.GetString2(1507632));
            builder.AppendLine(StringTable.StringTable.GetString2(1508044));
            builder.AppendLine(StringTable.StringTable.GetString2(1508458));
            builder.AppendLine(StringTable.StringTable.GetString2(1508876));
            builder.AppendLine(StringTable.StringTable.GetString2(1509298));
            builder.AppendLine(StringTable.StringTable.GetString2(176552));
            builder.AppendLine(StringTable.StringTable.GetString2(1510014));
            builder.AppendLine(StringTable.StringTable.GetString2(1510354));
            builder.AppendLine(StringTable.StringTable.GetString2(1510682));
            builder.AppendLine(StringTable.StringTable.GetString2(1511058));
            builder.AppendLine(StringTable.StringTable.GetString2(1511674));
            builder.AppendLine(StringTable.StringTable.GetString2(1512108));
            builder.AppendLine(StringTable.StringTable.GetString2(1513546));
            builder.AppendLine(StringTable.StringTable.GetString2(1514290));
            builder.AppendLine(StringTable.StringTable.GetString2(1514674));
            builder.AppendLine(StringTable.StringTable.GetString2(1514842));
            builder.AppendLine(StringTable.StringTable.GetString2(1516030));
            builder.AppendLine(StringTable.StringTable.GetString2(1517458));
            builder.AppendLine(StringTable.StringTable.GetString2(1518518));
            builder.AppendLine(StringTable.StringTable.GetString2(1519544));
            builder.AppendLine(StringTable.StringTable.GetString2(1520112));

            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
        {
            StringBuilder builder = new StringBuilder();
            // Two fixed string-table lines, rebuilt on each call.
            builder.AppendLine(StringTable.StringTable.GetString2(1520242));
            builder.AppendLine(StringTable.StringTable.GetString2(247480));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder builder = new StringBuilder();
            // Only usable during a web request: HttpContext.Current is dereferenced directly, so
            // outside a request the call throws.
            string root = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
            builder.AppendLine(StringTable.StringTable.GetString2(188918) + root + StringTable.StringTable.GetString2(1520428));
            return builder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string strPin)
        {
            try
            {
                // Checks the PIN supplied by the caller rather than the cached one, and does not
                // store it. The result is 1 when the device accepts the PIN and 2 for every other
                // outcome, including a failed handshake or an exception.
                if (CheckDevice(false))
                {
                    string strPostData = "function=verifyUserPin&uuid=" + deviceId + "&certType=2&pin=" + strPin + StringTable.StringTable.GetString2(1272004);
                    string result = PostToService(serviceUrl, strPostData);
                    if (!string.IsNullOrEmpty(result))
                    {
                        JObject o = JObject.Parse(result);
                        string err = o["CODE"].ToString();
                        if (!string.IsNullOrEmpty(err) && err == "1")
                        {
                            return 1;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "CheckUserPin " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }
            return 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
        {
            try
            {
                // Runs the full handshake on every call, so the returned id is always for the
                // device present now; "" if no device responds.
                if (CheckDevice(false))
                {
                    return deviceId;
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "CheckUserPin " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetDeviceNumWithLic(string strSignValue)
        {
            try
            {
                // Same handshake and result as GetDeviceNum.
                if (CheckDevice(false))
                {
                    return deviceId;
                }
            }
            catch (System.Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "CheckUserPin " + ex.Message + Environment.NewLine + "StackTrace: " + ex.StackTrace);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // Fixed value reported to the framework, independent of the device.
            return 1;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool NeedRootCheck()
        {
            return false;
        }

        #region 获取签章配置信息

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
        { 
            // A new dictionary is built on every call, so callers can change it without affecting
            // later calls.
            Dictionary<string, string> dic = new Dictionary<string, string>(); 
            dic.Add("EnableAll","1") ;
            dic.Add("EnableStamp", "9");//盖章
            dic.Add("EnableDraw", "2");//手写
            return dic;
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string PostToService(string url, string postData)
        {
            try
            {
                // Every command, including its own '&'-separated parameters, is added after a
                // fixed outer prefix. The service's reply is returned as raw text for the caller
                // to parse.
                postData = "function=PkI002&_GSHAestr_=" + postData;
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength is the character count, and the ASCII writer writes one byte per
                // character, so the two agree. Non-ASCII characters are written as '?', which
                // Base64 payloads avoid.
                request.ContentLength = postData.Length;
                StreamWriter requestStream = new StreamWriter(request.GetRequestStream(), Encoding.ASCII);
                requestStream.Write(postData);
                requestStream.Flush();
                requestStream.Close();
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    string contentEncoding = response.ContentEncoding;
                    if ((contentEncoding == null) || (contentEncoding.Length < 1))
                    {
                        // The response is decoded as UTF-8 when the response gives no content
                        // encoding.
                        contentEncoding = "UTF-8";
                    }
                    using (StreamReader responseStream = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(contentEncoding)))
                    {
                        return responseStream.ReadToEnd();
                    }
                }
            }
            catch (System.Exception)
            {
                // Any network, HTTP-status or decoding failure gives null, which every caller
                // treats the same as an empty reply.
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ToBase64(string text)
        {
            string encoded = "";
            // The text is encoded as UTF-8 before Base64; for example "abc" becomes "YWJj". A null
            // argument throws here, outside the try, and reaches the caller.
            byte[] bytes = Encoding.GetEncoding("UTF-8").GetBytes(text);
            try
            {
                encoded = Convert.ToBase64String(bytes);
            }
            catch
            {
                encoded = text;
            }
            return encoded;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string FromBase64(string text)
        {
            string decoded = "";
            // Decoding happens outside the try, so invalid Base64 throws FormatException to the
            // caller; GetDecryptSK catches it and returns "". For example "YWJj" decodes to "abc".
            byte[] buffer = Convert.FromBase64String(text);
            try
            {
                decoded = Encoding.GetEncoding("UTF-8").GetString(buffer);
            }
            catch
            {
                decoded = text;
            }
            return decoded;
        } 
    }
}
