/*
 * Acts as a certificate-authority client whose certificate queries, signing, verification and
 * envelope operations are all HTTP calls to one of two remote base addresses, with results read
 * from JSON responses. Base addresses and credentials start from the string table in the
 * constructor, and CAInit can replace some of them with app settings. CertInit, or the first
 * getter that finds its cached value null, runs LoadCertificateInfo, which caches a device value
 * and certificate data that the query methods then embed in their requests; CAClose empties them.
 * Every request to the second address goes through DoSign, which Base64-wraps the payload and adds
 * an app id, timestamp and hashed signature. PostRequest and GetRequest return null instead of
 * throwing, so callers treat a null or empty response as failure and return an empty or failure
 * string.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoBex;
using System.IO;
using System.Net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Configuration;
using EpSignature.epsignature.utils;
using CaContracts;

namespace CertificateClient
{
    class CertificateAuthorityClient6 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Base address for the calls sent without a DoSign signature: loading the certificate
        /// info, signing, envelope encryption and decryption, and reading the device number.
        /// </summary>
        private string jm_interface; //密码服务接口地址
        /// <summary>
        /// Base address for DoSign-signed form posts: the certificate queries and both verification
        /// methods. CAInit replaces it with the AppKey setting when that setting is non-empty.
        /// </summary>
        private string cert_sn_interface; //证书信息及验签接口地址
        //定义属性
        private string AppId; //应用服务标识
        /// <summary>
        /// Secret mixed into the DoSign hash input; it is never placed in a request body itself.
        /// </summary>
        private string sueryScretKey; //秘钥
        /// <summary>
        /// device and certData are filled by LoadCertificateInfo and reset to empty strings by
        /// CAClose.
        /// </summary>
        private string device; //设备编号
        private string certData; //证书信息
        /// <summary>
        /// One-element array holding an empty string; GetProgID hands out this same instance, so a
        /// caller that writes into it changes what later calls see.
        /// </summary>
        private string[] _sProgID = { "" };

        /// <summary>
        /// Defaults come from the string table. CAInit may later overwrite cert_sn_interface, AppId
        /// and sueryScretKey, but jm_interface is only set here.
        /// </summary>
        public CertificateAuthorityClient6()
        {
            jm_interface = StringTable.StringTable.GetString2(3399190);
            cert_sn_interface = StringTable.StringTable.GetString2(3386282);
            AppId = StringTable.StringTable.GetString2(3386202);
            sueryScretKey = StringTable.StringTable.GetString2(3386230);
        }

        public override int CAType()
        {
            return 311;
        }

        //初始化证书介质
        //返回值：int型，返回1表示成功，返回0表示失败；
        public override int CAInit(int lCertType)
        {
            // Each of the three app settings overrides its default only when present and
            // non-empty, so a missing key keeps the string-table value. The catch covers
            // ConfigurationManager, which throws when the configuration file cannot be read.
            try
            {
                string mbAppkey = ConfigurationManager.AppSettings["AppKey"];
                if (!string.IsNullOrEmpty(mbAppkey))
                {
                    cert_sn_interface = mbAppkey;
                }
                string mbAppId = ConfigurationManager.AppSettings["AppId"];
                if (!string.IsNullOrEmpty(mbAppId))
                {
                    AppId = mbAppId;
                }
                string mbSueryScretKey = ConfigurationManager.AppSettings["SueryScretKey"];
                if (!string.IsNullOrEmpty(mbSueryScretKey))
                {
                    sueryScretKey = mbSueryScretKey;
                }
                return (int)CASTATUS_enum.CA_OK;
            }
            catch (Exception)
            {
                return (int)CASTATUS_enum.CA_ERR;
            }
        }
        //密码操作初始化
        //返回值：int型，返回1表示成功，返回0表示失败；
        //int iRandom ：随机数
        //char* DN(证书主题，证书使用者主题信息)
        //char* sPin
        public override int CertInit(int iRandom, string DN, string sPin)
        {
            // Success depends only on whether LoadCertificateInfo finds both values; any exception
            // it lets through is logged and reported as an error.
            try
            {
                if (LoadCertificateInfo())
                {
                    return (int)CASTATUS_enum.CA_OK;
                }
                return (int)CASTATUS_enum.CA_ERR;
            }
            catch (Exception e)
            {
                ShowLog("状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
                return (int)CASTATUS_enum.CA_ERR;
            }
        }
        /// <summary>
        /// 获取证书信息。
        /// </summary>
        /// <returns></returns>
        public bool LoadCertificateInfo()
        {
            // The response must be a JSON object. If either field is missing, the indexer yields
            // null and ToString throws, which the catch turns into false.
            try
            {
                string ConfirmCertInterface = GetRequest(jm_interface + StringTable.StringTable.GetString2(3384778));
                // When GetRequest fails it returns null and this block is skipped, so device and
                // certData keep whatever an earlier load stored, and the check below can still
                // succeed on those earlier values.
                if (!string.IsNullOrEmpty(ConfirmCertInterface))
                {
                    JObject SignTest = JObject.Parse(ConfirmCertInterface);
                    device = SignTest["device"].ToString();
                    certData = SignTest["sueryScretKey"].ToString();
                }
                // Both values must be non-empty. A response with device set but an empty second
                // field still reports failure.
                if (!string.IsNullOrEmpty(device) && !string.IsNullOrEmpty(certData))
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                ShowLog("状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 返回ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return _sProgID;
        }
        /// <summary>
        /// 释放CA资源
        /// </summary>
        public override void CAClose()
        {
            // Uses empty strings rather than null, so the lazy null checks in the getters do not
            // trigger a reload after this call; they send the empty value instead.
            device = "";
            certData = "";
        }

        //获取证书序列号
        public override string GetCertSN()
        {
            // The certificate getters share one shape: load device lazily, embed it between two
            // string-table fragments, sign the text with DoSign, post it to cert_sn_interface, and
            // accept the answer only when the JSON code is "200". Any failure, including a missing
            // key or a network error, ends in "".
            try
            {
                if (device == null)
                {
                    // If loading fails, device stays null, and the concatenation below treats null
                    // as an empty string, so the request is still sent.
                    LoadCertificateInfo();
                }
                string par = StringTable.StringTable.GetString2(3384906) + device + StringTable.StringTable.GetString2(3384952);
                string SN = DoSign(par);
                // PostRequest returns null on any HTTP or network error, and the next check treats
                // that like an empty body.
                string ConfirmCertInterface = PostRequest(cert_sn_interface + StringTable.StringTable.GetString2(3385000), SN);
                if (!string.IsNullOrEmpty(ConfirmCertInterface))
                {
                    JObject SignTest = JObject.Parse(ConfirmCertInterface);
                    string Code = SignTest["code"].ToString();
                    // Code is compared as text, so a numeric 200 in the JSON also matches, because
                    // JToken.ToString renders it as "200".
                    if (!string.IsNullOrEmpty(Code) && Code == "200")
                    {
                        return SignTest["data"]["cert_sn"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                ComFunction.ShowLog("SerialNumber接口使用异常：" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
            }
            return "";
        }
        //获取证书用户名
        public override string GetCertUnitName()
        {
            // Same request flow as GetCertSN. Only the trailing string-table fragment differs.
            try
            {
                if (device == null)
                {
                    LoadCertificateInfo();
                }
                string par = StringTable.StringTable.GetString2(3384906) + device + StringTable.StringTable.GetString2(3385120);
                string SN = DoSign(par);
                string ConfirmCertInterface = PostRequest(cert_sn_interface + StringTable.StringTable.GetString2(3385000), SN);
                if (!string.IsNullOrEmpty(ConfirmCertInterface))
                {
                    JObject SignTest = JObject.Parse(ConfirmCertInterface);
                    string Code = SignTest["code"].ToString();
                    if (!string.IsNullOrEmpty(Code) && Code == "200")
                    {
                        return SignTest["data"]["cert_sn"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                ShowLog("GetCertUnitName接口使用异常：" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
            }
            return "";
        }
        //获取证书有效截止时间
        public override string GetCertValidDate()
        {
            // Same flow as GetCertSN with a different trailing fragment. Failures go to the
            // inherited ShowLog rather than ComFunction.ShowLog.
            try
            {
                if (device == null)
                {
                    LoadCertificateInfo();
                }
                string par = StringTable.StringTable.GetString2(3384906) + device + StringTable.StringTable.GetString2(3385214);
                string SN = DoSign(par);
                string ConfirmCertInterface = PostRequest(cert_sn_interface + StringTable.StringTable.GetString2(3385000), SN);
                if (!string.IsNullOrEmpty(ConfirmCertInterface))
                {
                    JObject SignTest = JObject.Parse(ConfirmCertInterface);
                    string Code = SignTest["code"].ToString();
                    if (!string.IsNullOrEmpty(Code) && Code == "200")
                    {
                        return SignTest["data"]["cert_sn"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                ShowLog("状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
            }
            return "";
        }

        //获取证书主题
        //失败返回""
        public override string GetCertDN(string Options)
        {
            // Same flow as GetCertSN; the request differs only in its trailing fragment.
            try
            {
                if (device == null)
                {
                    LoadCertificateInfo();
                }
                string par = StringTable.StringTable.GetString2(3384906) + device + StringTable.StringTable.GetString2(3385310);
                string SN = DoSign(par);
                string ConfirmCertInterface = PostRequest(cert_sn_interface + StringTable.StringTable.GetString2(3385000), SN);
                if (!string.IsNullOrEmpty(ConfirmCertInterface))
                {
                    JObject SignTest = JObject.Parse(ConfirmCertInterface);
                    string Code = SignTest["code"].ToString();
                    if (!string.IsNullOrEmpty(Code) && Code == "200")
                    {
                        return SignTest["data"]["cert_sn"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                ShowLog("状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
            }
            return "";
        }
        //获取证书主题密钥标识
        //失败返回""
        public override string GetCertSKID()
        {
            // The request embeds certData where the other getters embed device. The lazy load
            // fills both values at once.
            try
            {
                if (device == null)
                {
                    LoadCertificateInfo();
                }
                string par = StringTable.StringTable.GetString2(3384906) + certData + StringTable.StringTable.GetString2(3385406);
                string SN = DoSign(par);
                string ConfirmCertInterface = PostRequest(cert_sn_interface + StringTable.StringTable.GetString2(3385000), SN);
                if (!string.IsNullOrEmpty(ConfirmCertInterface))
                {
                    JObject SignTest = JObject.Parse(ConfirmCertInterface);
                    string Code = SignTest["code"].ToString();
                    if (!string.IsNullOrEmpty(Code) && Code == "200")
                    {
                        return SignTest["data"]["cert_sn"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                ShowLog("状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
            }
            return "";
        }
        //获取证书上下文
        //失败返回""
        public override string GetCertConext()
        {
            // Returns the cached device value; once it has been loaded, no network call is made.
            try
            {
                if (device == null)
                {
                    LoadCertificateInfo();
                }
                return device;
            }
            catch (Exception e)
            {
                ShowLog("状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// P7签名
        /// </summary>
        /// <param name="src"></param>
        /// <param name="isVis"></param>
        /// <returns></returns>
        public override string SignData(string src, short isVis)
        {
            // Sends the source text, Base64-encoded from UTF-8, to jm_interface without a DoSign
            // signature. Both the name of the status field and its success value come from the
            // string table. On success the message field is returned; any other outcome returns
            // "".
            try
            {
                // For src "ab" the body starts with "data=YWI=", followed by a fixed string-table
                // suffix.
                string base64 = @"data=" + Base64Encode(src) + StringTable.StringTable.GetString2(1272004);
                string signPostInterface = PostRequest(jm_interface + StringTable.StringTable.GetString2(3385542), base64);
                if (!string.IsNullOrEmpty(signPostInterface))
                {
                    JObject signResult = JObject.Parse(signPostInterface);
                    string Code = signResult[StringTable.StringTable.GetString2(3385596)].ToString();
                    if (!string.IsNullOrEmpty(Code) && Code == StringTable.StringTable.GetString2(69826))
                    {
                        return signResult["message"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                ShowLog("状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace + "签名原文:" + src);
            }
            return "";
        }
        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strDstrcert"></param>
        /// <param name="DataSRC"></param>
        /// <param name="DataP7"></param>
        /// <param name="iOption"></param>
        /// <param name="strOID"></param>
        /// <param name="iHashMethod"></param>
        /// <param name="bRandom"></param>
        /// <returns></returns>
        public override string DataVerify(string strDstrcert, string DataSRC, string DataP7, short iOption, string strOID, short iHashMethod, short bRandom)
        {
            // The caller values are joined into one form-style text, which DoSign then
            // Base64-encodes as a whole. The certificate is Base64-encoded first, while DataSRC
            // and DataP7 are inserted unchanged.
            try
            {
                string par = StringTable.StringTable.GetString2(3384906) + DataSRC + "&data=" + Base64Encode(strDstrcert) + "&sign_data=" + DataP7 + StringTable.StringTable.GetString2(1272004);
                string SN = DoSign(par);
                string verifyPostInterface = PostRequest(cert_sn_interface + StringTable.StringTable.GetString2(3385716), SN);
                if (!string.IsNullOrEmpty(verifyPostInterface))
                {
                    JObject verifyResult = JObject.Parse(verifyPostInterface);
                    string Code = verifyResult["code"].ToString();
                    // The test passes only when code is "200" and data.sign_result reads TRUE in
                    // any letter case. Every other path, including exceptions, falls through to
                    // the final return.
                    if (!string.IsNullOrEmpty(Code) && Code == "200")
                    {
                        string data = verifyResult["data"]["sign_result"].ToString();
                        // ToUpper makes "true", "True" and "TRUE" all match.
                        if (!string.IsNullOrEmpty(data) && data.ToUpper() == "TRUE")
                        {
                            // Both possible results are string-table entries, so callers must
                            // compare against those same entries rather than against literal
                            // words.
                            return StringTable.StringTable.GetString2(11324);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ShowLog("状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace + "参数1:" + strDstrcert + "参数2" + DataSRC + "参数2" + DataP7);
            }
            return StringTable.StringTable.GetString2(69826);
        }

        //服务端验证签名
        public override string DataVerifyOnServer(string strDstrcert, string DataSRC, string DataP7)
        {
            // Builds the same signed request as DataVerify and applies the same success test.
            // Errors are written through WriteLog at error level.
            try
            {
                string par = StringTable.StringTable.GetString2(3384906) + DataSRC + "&data=" + Base64Encode(strDstrcert) + "&sign_data=" + DataP7 + StringTable.StringTable.GetString2(1272004);
                string SN = DoSign(par);
                string verifyPostInterface = PostRequest(cert_sn_interface + StringTable.StringTable.GetString2(3385716), SN);
                if (!string.IsNullOrEmpty(verifyPostInterface))
                {
                    JObject verifyResult = JObject.Parse(verifyPostInterface);
                    string Code = verifyResult["code"].ToString();
                    if (!string.IsNullOrEmpty(Code) && Code == "200")
                    {
                        string data = verifyResult["data"]["sign_result"].ToString();
                        if (!string.IsNullOrEmpty(data) && data.ToUpper() == "TRUE")
                        {
                            return StringTable.StringTable.GetString2(69826);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, "状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
            }

            return StringTable.StringTable.GetString2(11324);
        }
        //获取加密证书
        //失败返回""
        public override string GetCertEncrypt()
        {
            try
            {
                // Reloads only while certData is null. Afterwards it returns the cached value with
                // no network call.
                if (certData == null)
                {
                    LoadCertificateInfo();
                }
                return certData;
            }
            catch (Exception e)
            {
                ShowLog("状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
                return "";
            }
        }
        //数字信封加密
        //返回值：成功返回加密后的结果
        //失败返回""
        public override string GetEncryptSK(string strrecert, string plainText)
        {
            // Starts empty, so any failure, thrown or not, returns "".
            string Encodedata = "";
            try
            {
                // The recipient certificate is Base64-encoded into the data field, with the same
                // string-table suffix the other form bodies use.
                string iSignJm = @"data=" + Base64Encode(strrecert) + StringTable.StringTable.GetString2(1272004);
                string EncryPP = PostRequest(jm_interface + StringTable.StringTable.GetString2(3385930), iSignJm);
                if (!string.IsNullOrEmpty(EncryPP))
                {
                    JObject encodeResult = JObject.Parse(EncryPP);
                    string Code = encodeResult[StringTable.StringTable.GetString2(3385596)].ToString();
                    // Uses the same status field and success value as SignData. On success the
                    // encry_data field is returned as sent, without decoding.
                    if (!string.IsNullOrEmpty(Code) && Code == StringTable.StringTable.GetString2(69826))
                    {
                        Encodedata = encodeResult["encry_data"].ToString();
                    }
                }
            }
            catch (Exception e)
            {
                NorvoBex.ComFunction.ShowLog("获取失败！失败：" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
            }
            return Encodedata;
        }
        //数字信封解密
        //返回值：成功返回解密后的结果
        //失败返回""
        public override string GetDecryptSK(string plainText)
        {
            try
            {
                // Unlike GetEncryptSK, the input is placed in the data field without Base64
                // encoding.
                string iSignJm = @"data=" + plainText + StringTable.StringTable.GetString2(1272004);
                string Config = PostRequest(jm_interface + StringTable.StringTable.GetString2(3386066), iSignJm);
                if (!string.IsNullOrEmpty(Config))
                {
                    JObject configResult = JObject.Parse(Config);
                    string Code = configResult[StringTable.StringTable.GetString2(3385596)].ToString();
                    if (!string.IsNullOrEmpty(Code) && Code == StringTable.StringTable.GetString2(69826))
                    {
                        // The decry_data field is decoded from Base64 into UTF-8 text.
                        // Base64Decode yields "" if the field is not valid Base64.
                        string DecryPP = configResult["decry_data"].ToString();
                        return Base64Decode(DecryPP);
                    }
                }
            }
            catch (Exception e)
            {
                ShowLog("状态  异常信息:" + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
            }
            return "";
        }
        /// <summary>
        /// 控件加载工具代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // The three defaults reuse the string-table entries the constructor loads into
            // cert_sn_interface, AppId and sueryScretKey, and the same app settings override them.
            // The script text and the server-side calls therefore use matching values whenever
            // configuration is set.
            string _host = StringTable.StringTable.GetString2(3386282);
            string _instPath = StringTable.StringTable.GetString2(3386202);
            string _client_filename = StringTable.StringTable.GetString2(3386230);
            string AppKey = System.Configuration.ConfigurationManager.AppSettings["AppKey"];
            if (!string.IsNullOrEmpty(AppKey))
            {
                _host = AppKey;
            }
            string AppId = System.Configuration.ConfigurationManager.AppSettings["AppId"];
            if (!string.IsNullOrEmpty(AppId))
            {
                _instPath = AppId;
            }
            string _sServerCert = System.Configuration.ConfigurationManager.AppSettings["SueryScretKey"];
            if (!string.IsNullOrEmpty(_sServerCert))
            {
                _client_filename = _sServerCert;
            }
            StringBuilder sb = new StringBuilder();
            // Each configured value is spliced between string-table fragments and followed by
            // "';".
            sb.AppendLine(StringTable.StringTable.GetString2(3386336) + _instPath + StringTable.StringTable.GetString2(3386362) + _client_filename + "';");
            sb.AppendLine(StringTable.StringTable.GetString2(3386408) + _host + "';");
            // The rest of the script is fixed string-table text appended line by line, so the
            // order of these calls is the order of lines in the output.
            sb.AppendLine(StringTable.StringTable.GetString2(3386528));
            sb.AppendLine(StringTable.StringTable.GetString2(3386588));
            sb.AppendLine(StringTable.StringTable.GetString2(3387028));
            sb.AppendLine(StringTable.StringTable.GetString2(3387568));
            sb.AppendLine(StringTable.StringTable.GetString2(3388098));
            sb.AppendLine(StringTable.StringTable.GetString2(3388412));
            sb.AppendLine(StringTable.StringTable.GetString2(3388728));
            sb.AppendLine(StringTable.StringTable.GetString2(3389786));
            sb.AppendLine(StringTable.StringTable.GetString2(3390842));
            sb.AppendLine(StringTable.StringTable.GetString2(3391892));
            sb.AppendLine(StringTable.StringTable.GetString2(3392950));
            sb.AppendLine(StringTable.StringTable.GetString2(3393932));
            sb.AppendLine(StringTable.StringTable.GetString2(2386720));
            sb.AppendLine(StringTable.StringTable.GetString2(862946));
            sb.AppendLine(StringTable.StringTable.GetString2(3394404));
            sb.AppendLine(StringTable.StringTable.GetString2(3395054));
            sb.AppendLine(StringTable.StringTable.GetString2(3396200));
            sb.AppendLine(StringTable.StringTable.GetString2(3396726));
            sb.AppendLine(StringTable.StringTable.GetString2(118890));
            sb.AppendLine(StringTable.StringTable.GetString2(3397292));
            sb.AppendLine(StringTable.StringTable.GetString2(1836446));
            sb.AppendLine(StringTable.StringTable.GetString2(846156));
            sb.AppendLine(StringTable.StringTable.GetString2(3398060));
            return sb;
        }
        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Trimming and then adding one slash gives exactly one trailing slash: "/" stays "/",
            // and "/app" becomes "/app/". HttpContext.Current is null outside a web request, and
            // this method then throws, since nothing here catches it.
            string AppPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            // The closing tag is written as </sc' + 'ript>, which only forms a script end tag
            // after concatenation once this text sits inside a single-quoted JavaScript string.
            // The four includes are emitted in this fixed order.
            sb.AppendLine(@"<script language=""JavaScript"" src=""" + AppPath + "scripts/epjsframework/ep_cainfo_base64_hm.js\"></" + "sc' + 'ript>");
            sb.AppendLine(@"<script language=""JavaScript"" src=""" + AppPath + "scripts/epjsframework/ep_cainfo_hmcc.js\"></" + "sc' + 'ript>");
            sb.AppendLine(@"<script language=""JavaScript"" src=""" + AppPath + "scripts/epjsframework/ep_cainfo_hmccdual.js\"></" + "sc' + 'ript>");
            sb.AppendLine(@"<script language=""JavaScript"" src=""" + AppPath + "scripts/epjsframework/ep_cainfo_carun.js\"></" + "sc' + 'ript>");
            return sb;
        }
        /// <summary>
        /// Returns 1 for any PIN, including null or empty, without checking it.
        /// </summary>
        public override int CheckUserPin(string sPin)
        {
            return 1;
        }
        /// <summary>
        /// 获取设备编号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Returns "" when the request fails or the body is empty. The JSON field name comes
            // from the string table, and a missing field throws inside the try and is logged at
            // error level.
            string deviceNum = "";
            try
            {
                string deviceResult = GetRequest(jm_interface + StringTable.StringTable.GetString2(3398896));
                if (!string.IsNullOrEmpty(deviceResult))
                {
                    deviceNum = JObject.Parse(deviceResult)[StringTable.StringTable.GetString2(3398952)].ToString();
                }
            }
            catch (Exception e)
            {
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3398976) + e.Message + System.Environment.NewLine + "异常记录:" + e.StackTrace);
            }
            return deviceNum;
        }
        public override int GetCerType()
        {
            return 1;
        }
        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// 返回签名信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call, so callers may change it without affecting
            // later calls.
            return new Dictionary<string, string>()
            {
                    {"header_input_languages" ,"zh-CN" },
                    {"chrome_no_sandbox_param" ,"--no-sandbox" },
                    {"eps_client_type" ,"v5"}
            };
        }
        /// <summary>
        /// Turns a plain parameter text into the signed form body used with cert_sn_interface.
        /// Example: sptag "ab" becomes Base64 "YWI=", the hash input is AppId + "YWI=" + timestamp
        /// + secret, and the body carries dataInfo=YWI%3D, because Uri.EscapeDataString escapes
        /// '=', '+' and '/'.
        /// </summary>
        private string DoSign(string sptag)
        {
            sptag = Base64Encode(sptag);
            // Uses local time to the second in yyyyMMddHHmmss form, so the same text signed twice
            // within one second gets the same signature.
            string timespan = System.DateTime.Now.ToString("yyyyMMddHHmmss");
            // BitConverter.ToString renders the digest as dash-separated upper-case hex. For
            // example, bytes {0xAB, 0x0C} give "AB-0C", and removing dashes and lowering case
            // gives "ab0c".
            string sig = BitConverter.ToString(SignUtil.degist(System.Text.Encoding.UTF8.GetBytes(AppId + sptag + timespan + sueryScretKey), ("SHA256")), 0).Replace("-", string.Empty).ToLower();
            // The signature covers the unescaped Base64 text, while the body carries the escaped
            // form.
            return "appId=" + AppId + "&dataInfo=" + Uri.EscapeDataString(sptag) + "&timestamp=" + timespan + "&signature=" + sig + StringTable.StringTable.GetString2(1272004);
        }
        /// <summary>
        /// form表单的方式请求接口
        /// </summary>
        /// <returns></returns>
        private string PostRequest(string postUrl, string paramData)
        {
            // Posts paramData as a URL-encoded form and returns the whole response body. It
            // returns null after logging any exception, including the WebException thrown for
            // non-success HTTP status codes.
            try
            {
                var postWebrequest = (HttpWebRequest)WebRequest.Create(postUrl);
                postWebrequest.Method = "POST";
                // 60000 milliseconds is a 60-second limit on GetRequestStream and GetResponse.
                postWebrequest.Timeout = 60000;
                postWebrequest.ContentType = "application/x-www-form-urlencoded";
                // The declared length must equal the bytes written. StreamWriter writes UTF-8
                // without a byte-order mark here, so the UTF-8 byte count matches.
                postWebrequest.ContentLength = Encoding.UTF8.GetByteCount(paramData);
                var requestWriter = new StreamWriter(postWebrequest.GetRequestStream());
                requestWriter.Write(paramData);
                // Flush pushes the buffered text into the request stream before GetResponse.
                // Without it, the declared length would not be reached.
                requestWriter.Flush();
                var webResponse = (HttpWebResponse)postWebrequest.GetResponse();
                var responseEncoding = webResponse.ContentEncoding;
                // A missing or empty header falls back to UTF-8. Encoding.GetEncoding throws for a
                // name it does not know, and the catch turns that into null.
                if (responseEncoding == null || responseEncoding.Length < 1)
                {
                    responseEncoding = "UTF-8";
                }
                var responseReader = new StreamReader(webResponse.GetResponseStream(), Encoding.GetEncoding(responseEncoding));
                return responseReader.ReadToEnd();
            }
            catch (Exception ex)
            {
                ComFunction.ShowLog("接口使用异常"+ex.ToString());
                return null;
            }
           
        }
        /// <summary>
        /// GET方式请求接口
        /// </summary>
        /// <returns></returns>
        private string GetRequest(string postUrl)
        {
            // Works like PostRequest but sends no body and sets no timeout, so HttpWebRequest's
            // default of 100 seconds applies. Every failure returns null without logging.
            try
            {
                var webrequest = (HttpWebRequest)WebRequest.Create(postUrl);
                webrequest.Method = "GET";
                var webResponse = (HttpWebResponse)webrequest.GetResponse();
                var responseEncoding = webResponse.ContentEncoding;
                if (responseEncoding == null || responseEncoding.Length < 1)
                {
                    responseEncoding = "UTF-8";
                }
                var responseReader = new StreamReader(webResponse.GetResponseStream(), Encoding.GetEncoding(responseEncoding));
                return responseReader.ReadToEnd();
            }
            catch
            {
                return null;
            }
        }
        
        /// <summary>
        /// 根据UTF-8编码将字符串转换为Base64字符串
        /// </summary>
        /// <param name="plainText">参数</param>
        /// <returns></returns>
        private static string Base64Encode(string plainText)
        {
            // Encodes the UTF-8 bytes of the input, so "ab" becomes "YWI=".
            string AfBase64String = "";
            // A null input throws here, because GetBytes runs before the try.
            byte[] bBase64String = System.Text.Encoding.GetEncoding("utf-8").GetBytes(plainText);
            try
            {
                AfBase64String = Convert.ToBase64String(bBase64String);
            }
            catch
            {
                AfBase64String = plainText;
            }
            return AfBase64String;
        }
        /// <summary>
        /// Base64解码
        /// </summary>
        /// <param name="plainText"></param>
        /// <returns></returns>
        private string Base64Decode(string plainText)
        {
            // Returns "" for null, malformed or wrongly padded input. A valid string such as
            // "YWI=" yields "ab".
            try
            {
                var byteArray = Convert.FromBase64String(plainText);
                return Encoding.UTF8.GetString(byteArray);
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
