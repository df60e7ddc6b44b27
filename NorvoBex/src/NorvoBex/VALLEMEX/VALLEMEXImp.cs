/*
 * Wraps a COM certificate control, reached only through late-bound reflection, so it fits the
 * CommonCA contract. CAInit creates the control by CLSID and stores it in a shared field. The
 * certificate getters, signing, verification, encryption and decryption then invoke members on
 * that field. Each of these logs any exception and returns "" or a "0"/"1" flag rather than
 * throwing. DataVerifyOnServer always clears the field, and CAClose clears it unless configured
 * not to, so the field-based methods work only after CAInit runs again. EpClientObj, EpClientJS
 * and EpClientJS4JS build the HTML object tag, the JavaScript prototype methods and the script
 * includes that let browser code drive the same control.
 */
using System;
using System.Text;
using System.Reflection;

using System.Web;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Configuration;

namespace NorvoBex.VALLEMEX
{
    /// <summary>
    /// Besides the driver field, the only state is the ProgIDS array. Every override either calls
    /// the control or returns a fixed value.
    /// </summary>
    class VALLEMEXImp : CommonCA
    {
         /// <summary>
        /// 驱动对象
        /// </summary>
        private object VALLEMEXToolKits;
        /// <summary>
        /// 驱动编号
        /// </summary>
        /// <returns>返回6表示福建CA</returns>
        public override int CAType()
        {
            return 6;
        }

        /// <summary>
        /// GetProgID hands this same array instance to callers, so anything a caller writes into it
        /// changes what later calls see.
        /// </summary>
        string[] ProgIDS = {"KTSEDOCAXEX.KTSEDocAxExCtrl.1",
                                "KTSimCryptor.Certificate.1"};

        public override string[] GetProgID()
        {
            return ProgIDS;
        }


        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                Type TheType;
                // This CLSID must match the classid in the object tag emitted by EpClientObj,
                // because the client script reaches the control by the id 'VALLEMEXToolKits'.
                TheType = Type.GetTypeFromCLSID(new Guid("904EB813-4554-4BF9-8440-D4F68FD20ECE"));
                
                // GetTypeFromCLSID does not fail on an unregistered CLSID by default; the failure
                // surfaces here from CreateInstance and is handled by the catch below.
                VALLEMEXToolKits = Activator.CreateInstance(TheType);
                // Returns 1 when the COM object is created and 0 on any failure. Every method that
                // uses the VALLEMEXToolKits field depends on this having succeeded first.
                return 1;
            }
            catch (Exception Ex)
            {
                ShowLog("FJCA驱动初始化异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public override void CAClose()
        {
           // Keeps the driver only when the setting is exactly "1". An absent, empty or other
           // value drops the reference below.
           String noCloseSetting= System.Configuration.ConfigurationManager.AppSettings["EpDataVerifyOnServerNoClose"];
           if (!string.IsNullOrEmpty(noCloseSetting) && noCloseSetting == "1")
           {
               return;
           }
           
            // Only the reference is cleared; the field-based getters then fail into their catch
            // blocks and return "" until CAInit runs again.
            VALLEMEXToolKits = null;
        }
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                

                // CertType and both certificate strings are ignored and success is always
                // reported. Certificate data is read from the control on demand by the getters
                // instead.
                return 1;
            }
            catch (Exception Ex)
            {
                ShowLog("FJCA证书初始化异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Reads the signature certificate at index 0. If the field is null because CAInit
                // was not called or the instance was closed, this throws and the catch returns "".
                object Toolkits = VALLEMEXToolKits.GetType().InvokeMember("GetSignatureCertificate",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { 0 }
                               );
                // Strips every space from the serial text, so a spaced form such as "01 AB 3F"
                // comes back as "01AB3F".
                return Toolkits.GetType().InvokeMember("SerialNumber",
                               BindingFlags.GetProperty,
                               null,
                               Toolkits,
                               null
                               ).ToString().Replace(" ", "");
            }
            catch (Exception Ex)
            {
                ShowLog("FJCA证书获取序列号异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书使用者
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                object Toolkits = VALLEMEXToolKits.GetType().InvokeMember("GetSignatureCertificate",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { 0 }
                               );
                // Uses the same signature certificate as GetCertSN, so the serial number and the
                // name always describe one certificate.
                string result= Toolkits.GetType().InvokeMember("CommonName",
                               BindingFlags.GetProperty,
                               null,
                               Toolkits,
                               null
                               ).ToString();
                // The test is case-insensitive because of ToUpper. The client script's
                // ClientSignCertCN uses a case-sensitive indexOf(...) > 0, which skips a match at
                // position 0.
                if (result.ToUpper().Contains("CFCA"))
                {
                    // Keeps only the text after the first '@': "A@B@C" gives "B". If there is no
                    // '@', index 1 is out of range, and the catch returns "".
                    result = result.Split('@')[1];
                }
                return result;
            }
            catch (Exception Ex)
            {
                ShowLog("FJCA证书获取单位名称异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 密钥标识符
        /// </summary>
        /// <returns></returns>
        public override string GetCertSKID()
        {
            try
            {
                // Unlike GetCertSN, this reads the encryption certificate and returns the text of
                // GetString called with argument 10, unchanged. The client script's
                // CertSubjectKeyID makes the same call.
                object Toolkits = VALLEMEXToolKits.GetType().InvokeMember("GetEncryptCertificate",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { 0 }
                               );
                return Toolkits.GetType().InvokeMember("GetString",
                              BindingFlags.InvokeMethod,
                              null,
                              Toolkits,
                              new object[] { 10 }
                              ).ToString();
            }
            catch (Exception Ex)
            {
                ShowLog("FJCA证书获取密钥标识符异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                object Toolkits = VALLEMEXToolKits.GetType().InvokeMember("GetEncryptCertificate",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { 0 }
                               );
                // Turns the Chinese date and time markers into separators, so "Y年M月D日h时m分s秒"
                // becomes "Y-M-D h:m:s " with a trailing space. The client script's CertYouXiaoQi
                // removes the final marker instead of spacing it.
                return Toolkits.GetType().InvokeMember("ValidityNotAfter",
                               BindingFlags.GetProperty,
                               null,
                               Toolkits,
                               null
                               ).ToString().Replace('年', '-').Replace('月', '-').Replace('日', ' ').Replace('时', ':').Replace('分', ':').Replace('秒',' ');
                               
            }
            catch (Exception Ex)
            {
                ShowLog("FJCA证书获取证书有效期异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return "";
            }

        }


        /// <summary>
        /// 证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is ignored and the issuer is a fixed string, the same text the client
                // script's Bfjg returns. It does not change with the certificate actually
                // inserted.
                return "C = CN S = 福建省 L = 福州市  O = 福建省数字安全证书管理有限公司 CN = 福建省运营CA"; 
            }
            catch (Exception Ex)
            {
                ShowLog("FJCA证书获取证书颁发者异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return ""; 
            }
        }


        /// <summary>
        /// 签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                object Toolkits = VALLEMEXToolKits.GetType().InvokeMember("GetSignatureCertificate",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { 0 }
                               );
                // GetString with argument 0 on the signature certificate. GetCertEncrypt makes the
                // same call on the encryption certificate, and the client script's SignCert
                // mirrors this one.
                return Toolkits.GetType().InvokeMember("GetString",
                               BindingFlags.InvokeMethod,
                               null,
                               Toolkits,
                               new object[] { 0 }
                               ).ToString();
            }
            catch (Exception Ex)
            {
                ShowLog("FJCA证书获取签名证书公钥异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            { 
                // nDigest is ignored. The control is always called with 0 and 0, the same
                // arguments as the client script's SignData, so server and browser signing use
                // matching parameters.
                return VALLEMEXToolKits.GetType().InvokeMember("SignData",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { strData,0, 0 }
                               ).ToString();  
            }
            catch (Exception Ex)
            {
                // The log line includes the full data being signed.
                ShowLog("FJCA签名异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace+"签名原文："+strData );
                return "";
            }
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData,
            string strCer,
            string StrDs,
            short nDigest,
            string strAddress,
            short intPort,
            short intSerVerify)
        {
            try
            {

                // Only the original data, certificate and signature reach the control. nDigest,
                // strAddress, intPort and intSerVerify are accepted but unused.
                object tooks = VALLEMEXToolKits.GetType().InvokeMember("VerifyData",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { strOrgData, strCer, StrDs }
                               );
                // Any non-empty result counts as verified and returns "1". An empty result returns
                // "0", and a null result throws into the catch, which also returns "0".
                if (tooks.ToString() != "")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception Ex)
            {
                // The log includes the original data, the certificate and the signature value.
                ShowLog("FJCA验签异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Creates the control lazily when the field is null. This step sits outside the try,
            // so a creation failure propagates to the caller instead of becoming "1".
            if (VALLEMEXToolKits == null)
            {
                Type TheType;
                TheType = Type.GetTypeFromCLSID(new Guid("904EB813-4554-4BF9-8440-D4F68FD20ECE"));
                VALLEMEXToolKits = Activator.CreateInstance(TheType);
            }
            try
            {

                object tooks = VALLEMEXToolKits.GetType().InvokeMember("VerifyData",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { OrgDate, Cer, Ds }
                               );
                // The flag meaning here is the reverse of DataVerify: a non-empty result returns
                // "0", while an empty or null result returns "1".
                if (tooks!=null && tooks.ToString() != "")
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception Ex)
            {
                
                // Failures are written through WriteLog at error level rather than ShowLog, and
                // they yield "1", the same value as a failed check.
                WriteLog(LogLevel.Error, "FJCA服务器验签异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return "1";
            }
            finally
            {
                // Runs on every path, success or failure, so any instance left by CAInit is
                // discarded too. Later calls to the field-based getters return "" until CAInit or
                // this method creates the control again.
                VALLEMEXToolKits = null;
            }
        }

        /// <summary>
        /// 加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // This is the GetCertConext call applied to the encryption certificate instead of
                // the signature certificate.
                object Toolkits = VALLEMEXToolKits.GetType().InvokeMember("GetEncryptCertificate",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { 0 }
                               );
                return Toolkits.GetType().InvokeMember("GetString",
                               BindingFlags.InvokeMethod,
                               null,
                               Toolkits,
                               new object[] { 0 }
                               ).ToString();
            }
            catch (Exception Ex)
            {
                WriteLog(LogLevel.Error, "FJCA证书获取加密证书公钥异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                // On failure this returns "".
                return "";
            }
        }

        /// <summary>
        /// 数据加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            String encryptedData;
            // File.Exists returns false for a null, empty or missing path, so every such input
            // takes the key-device branch below.
            if (System.IO.File.Exists(strCertPath))
            {
                
                ShowLog("\tFJCA使用软证书加密");
                string tem = System.IO.File.ReadAllText(strCertPath);
                // Reduces a PEM file to its bare base64 body by removing both marker lines and all
                // CR and LF characters. The control receives that body as its third argument.
                tem = tem.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                tem = tem.Replace("\r", "");
                tem = tem.Replace("\n", "");
                
                try
                {
                    
                    // Uses the same data and mode arguments as the device branch; only the third
                    // argument differs.
                    encryptedData = VALLEMEXToolKits.GetType().InvokeMember("EncryptData",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { strData, 0, tem }
                               ).ToString();  
                    
                }
                catch (Exception Ex)
                {
                    ShowLog("FJCA证书公钥加密异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.ToString());
                    encryptedData = "";
                }
            }
            else
            {
                ShowLog("\tFJCA使用CA锁加密");
                //CA锁加密时 需要写 strCertPath=""
                try
                {
                    encryptedData = VALLEMEXToolKits.GetType().InvokeMember("EncryptData",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { strData, 0, "" }
                               ).ToString();  
                    
                }
                catch (Exception Ex)
                {
                    ShowLog("FJCA读Key加密异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                    encryptedData = "";
                }

            }
            // Both branches leave encryptedData set to the control's output or "", so "" is the
            // only failure signal the caller gets.
            return encryptedData;
        }

        /// <summary>
        /// 数据解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {

            try
            {

                // Called with mode 0, the same arguments as the client script's Decrypt.
                return VALLEMEXToolKits.GetType().InvokeMember("DecryptData",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { strData, 0 }
                               ).ToString();  

            }
            catch (Exception Ex)
            {
                ShowLog("FJCA数据解密异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取印章信息
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public override string GetSealInfo(string index)
        {
            // This local variable hides the shared field, so the control created here is used only
            // for the certificate call below. Nothing in this method is wrapped in a try, so
            // errors from creating the control, the HTTP exchange or JSON parsing reach the
            // caller.
            object VALLEMEXToolKits;
            Type TheType;
            TheType = Type.GetTypeFromCLSID(new Guid("904EB813-4554-4BF9-8440-D4F68FD20ECE"));
            VALLEMEXToolKits = Activator.CreateInstance(TheType);
            object Toolkits = VALLEMEXToolKits.GetType().InvokeMember("GetSignatureCertificate",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { 0 }
                               );

            // Sends a POST to a local plugin service on the loopback interface. The call fails if
            // no response arrives within 10 seconds.
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://127.0.0.1:31220");
            request.Method = "POST";
            request.Timeout = 10000;

            // A fresh GUID without dashes tags each request.
            String PluginRequestID = Guid.NewGuid().ToString().Replace("-", "");
            String PluginRequestValue = "{\"PluginRequestID\":\"" + PluginRequestID + "\",\"PluginRequest\":\"Experts_GetLocalSealInfos\",\"retSealInfos\":\"1\",\"shieldSealName\":\"\",\"shieldSealFlag\":\"1\"}";
            byte[] requestBytes = System.Text.Encoding.UTF8.GetBytes(PluginRequestValue);
            // The StreamWriter below writes UTF-8 without a byte order mark. The bytes it sends
            // therefore equal requestBytes, and ContentLength matches the body.
            request.ContentLength = requestBytes.Length;

            using (System.IO.StreamWriter requestStreamWriter = new System.IO.StreamWriter(request.GetRequestStream()))
            {
            requestStreamWriter.Write(PluginRequestValue);
            requestStreamWriter.Flush();
            }

            String responseContent;
            using (System.Net.HttpWebResponse response = (System.Net.HttpWebResponse)request.GetResponse())
            {
            // Uses the response's Content-Encoding header as the character set name and falls back
            // to UTF-8 when it is absent or empty.
            String encoding = response.ContentEncoding;
            if (encoding == null || encoding.Length < 1)
            {
                encoding = "UTF-8";
            }
            using (System.IO.StreamReader httpStreamReader = new System.IO.StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encoding)))
            {
            responseContent = httpStreamReader.ReadToEnd();
            }
            }
            // A blank response body yields "" rather than an empty array.
            if (String.IsNullOrEmpty(responseContent))
            {
                return "";
            }
            // PluginResponseValue holds JSON encoded as a string, so it is read out as text and
            // parsed a second time below.
            JObject responseValueliste = JObject.Parse(responseContent);
            string result = responseValueliste["PluginResponseValue"].ToString();
            if (String.IsNullOrEmpty(result))
            {
                return "";
            }

            JObject PluginResponseValue = JObject.Parse(result);
            // sealInfos is parsed from its text form, so an array of objects is expected. Each
            // element is cast to JObject by the loop.
            JArray sealInfos = JArray.Parse(PluginResponseValue["sealInfos"].ToString());
            JArray jar = new JArray();
            int sealIndex=0;
            foreach (JObject item in sealInfos)
            {
                JObject temp = new JObject();
                // Numbering starts at 1 and follows the order the service returns.
                sealIndex++;
                temp.Add("index", sealIndex.ToString());
                temp.Add("sealname", item["sealName"].ToString());
                temp.Add("sealimg", item["sealPic"].ToString());
                temp.Add("sealtype", "");
                temp.Add("sealdata", "");
                temp.Add("sealguid", "");
                temp.Add("encrypttype", "");
                // GetCertConext and GetCertUnitName run once per seal. They use the VALLEMEXToolKits
                // field, not the local driver created above, so they return "" if that field has
                // not been initialised.
                temp.Add("signcert", GetCertConext());
                temp.Add("dealimgtype", "");
                temp.Add("sealtime", item["stamp_endtime"].ToString());
                temp.Add("certname", GetCertUnitName());
                // Converts millimetres to pixels at 96 DPI. Each size is rounded to an integer
                // before scaling and rounded again afterwards, so 40 becomes 40 * 96 / 25.4 ≈
                // 151.18, which becomes "151".
                temp.Add("sealPicH", Convert.ToInt32(Convert.ToInt32(item["sealPicH"]) * 96 / 25.4).ToString());
                temp.Add("sealPicW", Convert.ToInt32(Convert.ToInt32(item["sealPicW"]) * 96 / 25.4).ToString());
                jar.Add(temp);
            }
            // Each element carries index, sealname, sealimg, signcert, sealtime, certname and the
            // two pixel sizes. The other keys are always empty strings.
            return jar.ToString();

        }


        /// <summary>
        /// 客户端js
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            // When set, this value is placed unescaped inside a single-quoted JavaScript string in
            // the initC call below.
            string hardCAImgJs = System.Configuration.ConfigurationManager.AppSettings["KeyLable"];

            StringBuilder newLine = new StringBuilder();
            // InitClientCert always returns true. Its catch only fires if the try body itself
            // throws.
            newLine.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each generated getter calls the control through the object id from EpClientObj. It
            // also writes its result into a page element whose id carries the [PID] prefix and
            // returns that value, or calls ThrowEx on failure.
            newLine.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('VALLEMEXToolKits').GetSignatureCertificate(0).SerialNumber; rtn = rtn.replace(/\\s/g, '');$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            newLine.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('VALLEMEXToolKits').GetSignatureCertificate(0).CommonName;if(rtn.indexOf('CFCA')>0)rtn = rtn.split('@')[1];$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            newLine.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('VALLEMEXToolKits').GetSignatureCertificate(0).GetString(0);$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            newLine.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn =  $$('VALLEMEXToolKits').GetEncryptCertificate(0).GetString(0);$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            newLine.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('VALLEMEXToolKits').QueryDeviceSN(0); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            newLine.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('VALLEMEXToolKits').GetEncryptCertificate(0).GetString(10);$$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Without a callback this returns "" and stores "" in the QZ element. With a callback
            // it defers to QianZhangInfoAsync.
            newLine.AppendLine("EpCaObj.prototype.QianZhangInfo = function (dognum,callback) {if(callback) { return this.QianZhangInfoAsync(dognum,callback);} else {var rtn ='';$$('[PID]QZ').value=rtn; return rtn;}} ");
            // The two variants differ only in whether kinsecHtmlSeal.initC is called with the
            // configured value before key_seal.
            if (string.IsNullOrEmpty(hardCAImgJs))
            {
                // The callback parses the JSON reply and builds "1-个人章@@@" followed by the image.
                // It stores that in QZ and passes it to the caller's callback.
                newLine.AppendLine("EpCaObj.prototype.QianZhangInfoAsync = function (dognum,callback) { var rtn =''; if(callback){var ktcallback = function(e,jsonStr){ var dataJson = JSON.parse(jsonStr);var img=dataJson.img; rtn = '1-个人章@@@' + img; $$('[PID]QZ').value=rtn; callback(rtn);}; kinsecHtmlSeal.key_seal('111',ktcallback);}else return '';}");
            }
            else
            {
                newLine.AppendLine("EpCaObj.prototype.QianZhangInfoAsync = function (dognum,callback) { var rtn =''; if(callback){var ktcallback = function(e,jsonStr){ var dataJson = JSON.parse(jsonStr);var img=dataJson.img; rtn = '1-个人章@@@' + img; $$('[PID]QZ').value=rtn; callback(rtn);}; kinsecHtmlSeal.initC('"+ hardCAImgJs+"'); kinsecHtmlSeal.key_seal('111',ktcallback);}else return '';}");
            }
            
            // These Async wrappers run the synchronous methods and hand the result to the
            // callback, which is skipped when absent.
            newLine.AppendLine("EpCaObj.prototype.SignDataAsync = function (org, callBack) {callBack && callBack(this.SignData(org));}");
            newLine.AppendLine("EpCaObj.prototype.VerifyDataAsync = function (org, signcert, signed, callBack) {callBack && callBack(this.VerifyData(org, signcert, signed));}");
            newLine.AppendLine("EpCaObj.prototype.EncryptAsync = function (org, callBack) {callBack && callBack(this.Encrypt(org));}");
            // A string is decrypted once. A one-element array decrypts org[0].encryed. Any other
            // array yields a list of {org, result} objects, where result is true when the
            // decrypted text is non-empty.
            newLine.AppendLine("EpCaObj.prototype.DecryptAsync = function (org, callBack) {if (typeof org == 'string') {callBack && callBack(this.Decrypt(org));}else {if (org instanceof Array) {if (org.length == 1) {callBack && callBack(this.Decrypt(org[0].encryed));}else {var arr = [];$.each(org, function (i, item) {var org = this.Decrypt(item.encryed);var result = false;if (org) {result = true;}var decryptobject = { org: org, result: result };arr.push(decryptobject);});callBack && callBack(arr);}}}}");
            // The client-side counterpart of GetCertValidDate. Here the final marker is removed
            // rather than turned into a space.
            newLine.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn =  $$('VALLEMEXToolKits').GetEncryptCertificate(0).ValidityNotAfter.replace('年', '-').replace('月', '-').replace('日', ' ').replace('时', ':').replace('分', ':').replace('秒', ''); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Always calls ThrowEx. That error is caught by the surrounding catch, which calls
            // ThrowEx again with the read-failure text.
            newLine.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ ThrowEx('FJCA暂不支持公告签章。');}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original data in OrgData and the signature in DS, and signs with the same
            // 0, 0 arguments as the server-side SignData.
            newLine.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('VALLEMEXToolKits').SignData(OrgData, 0, 0);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns true exactly when the control's VerifyData result is non-empty, the same
            // rule DataVerify applies on the server.
            newLine.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('VALLEMEXToolKits').VerifyData(OrgData, SingCerInfo, SinInfo) != '');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            newLine.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ return $$('VALLEMEXToolKits').SignFile(FilePath, 0, 0);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            newLine.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ return ($$('VALLEMEXToolKits').VerifyFile(FilePath, SingCerInfo, SinInfo));}catch(ex){ThrowEx('文件验签出现异常!');}}");
            // Always passes "" as the certificate, which is the key-device path of GetEncryptSK.
            newLine.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('VALLEMEXToolKits').EncryptData(OrgData, 0, '');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            newLine.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('VALLEMEXToolKits').DecryptData(JiaMiData, 0);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            newLine.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'C = CN S = 福建省 L = 福州市  O = 福建省数字安全证书管理有限公司 CN = 福建省运营CA';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Always returns 1, so no PIN is actually checked, the same as the server-side
            // CheckUserPin.
            newLine.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            // These hardware queries go to a separate element, iWebOA, not the certificate
            // control. They have no try/catch, so errors reach the caller unchanged.
            newLine.AppendLine("EpCaObj.prototype.CPUID = function () { return $$('iWebOA').GetCPUID();}");
            newLine.AppendLine("EpCaObj.prototype.HardDeskID4WMI = function (pwd) { return $$('iWebOA').GetHardDeskID4WMI();}");
            newLine.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber = function () { return $$('iWebOA').GetMotherBoardSerialNumber();}");
            newLine.AppendLine("EpCaObj.prototype.GetMac = function (type) { return $$('iWebOA').GetMac(type); }");
            newLine.AppendLine("EpCaObj.prototype.DriverVersion = function (code) { return $$('iWebOA').GetDevVersion(code); }");
            return newLine;
        }

        /// <summary>
        /// 客户端标签
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            StringBuilder newLine = new StringBuilder();
            // The classid and id here must stay equal to the CLSID used in CAInit and to the id
            // the generated script passes in every control lookup.
            newLine.AppendLine("<object classid='clsid:904EB813-4554-4BF9-8440-D4F68FD20ECE' height='0' width='0' id='VALLEMEXToolKits'></object>");

            return newLine;
        }


        /// <summary>
        /// 不需要
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }


        /// <summary>
        /// 获取驱动类型 工行1 建行2	农行3	中行4
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }
        public override System.Text.StringBuilder EpClientJS4JS()
        {

            StringBuilder sb = new StringBuilder();
            // ApplicationPath is read from HttpContext.Current, so this works only during a
            // request. Trimming the trailing '/' turns a root application "/" into "", which gives
            // paths like "/JavaScript/...".
            string path = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "/JavaScript/kinsec_html_seal.js\"></script>");
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "/JavaScript/axios.min.js\"></script>");
            sb.AppendLine("<link href=\"" + path + "/JavaScript/assets/css/seal.css\" rel=\"stylesheet\">");
            return sb;
        }


        public override int CheckUserPin(string strPwd)
        {
            // Always reports success without checking strPwd.
            return 1;
        }


        /// <summary>
        /// 获取设备硬件号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {

            // This local variable hides the shared field, so each call creates its own control and
            // never depends on CAInit or CAClose.
            object VALLEMEXToolKits = null;
            try
            {
                Type TheType;
                TheType = Type.GetTypeFromCLSID(new Guid("904EB813-4554-4BF9-8440-D4F68FD20ECE"));
                VALLEMEXToolKits = Activator.CreateInstance(TheType);
                // QueryDeviceSN is called with 0, the same argument as the client script's
                // DeviceNum. Any failure, including creating the control, is logged and returns
                // "".
                return VALLEMEXToolKits.GetType().InvokeMember("QueryDeviceSN",
                               BindingFlags.InvokeMethod,
                               null,
                               VALLEMEXToolKits,
                               new object[] { 0 }
                               ).ToString();
            }
            catch (Exception Ex)
            {
                ShowLog("FJCA驱动获取硬件介质号异常：" + Ex.Message + Environment.NewLine + "FJCA错误堆栈为：" + Ex.StackTrace);
                return "";
            }
            finally
            {
                // Clears only the local reference; the shared field is untouched.
                VALLEMEXToolKits = null;
            }
        }
        public override bool NeedRootCheck()
        {
            return false;
        }
         public override int GetCerType()
        {
            return 1;
        }
    }
}
