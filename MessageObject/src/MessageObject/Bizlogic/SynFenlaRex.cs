/*
 * Queries two remote HTTP services and reads local adapter data. InitSys posts the product name to
 * the cloud address from app settings. Unless the reply's "custom" value is an empty array, it
 * hands that value to DetectionContext.UpdateIniByBQ. GetIsLuckyMan builds a parameter dictionary
 * with the adapter address from GetMACAddr and signs it with FenlaRexHelper.GetSign. It sends the
 * dictionary through GetData, which posts it as JSON and can SM2-encrypt it. The public methods
 * catch their own exceptions and log or return a default instead of throwing.
 */
using ZaldaLio.Common.GMCryptoUti;
using Http;
using log4net;
using MessageObject.Helpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Management;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using HttpVerb = HttpMethod;

namespace MessageObject.Bizlogic
{
    public class SynFenlaRex
    {
        /// <summary>
        /// Named after this class, taken from the declaring type of the running static initializer.
        /// </summary>
        protected static readonly ILog logger = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitSys(object state)
        {
            try
            {
                string productName = DetectionContext.Instance.PRODUCT_NAME_EN;
                HttpRequest request = new HttpRequest();
                // The path is appended with no separator, so the configured CloudUrl must end with
                // a slash.
                request.SetUrl(System.Configuration.ConfigurationManager.AppSettings["MessageObject.CloudUrl"] + "governmentdatahub/govdatahub/getverinfo");
                request.SetVerb(HttpVerb.POST);
                request.SetBody("operation=getCloudIniSoftwareMes&producttype=" + productName + "&producttype_cn=");
                string ret = request.Send();
                // A reply without a "custom" key gives null here, and the ToString call below then
                // throws into the catch.
                var customSettings = JObject.Parse(ret)["custom"];
                // JToken.ToString renders an empty JSON array as "[]", which counts as no match; a
                // non-empty array would instead fail the JObject cast and be logged as an error.
                if (customSettings.ToString() == "[]")
                {
                    logger.Info("品升 - 未匹配");
                    return;
                }
                DetectionContext.UpdateIniByBQ((JObject)customSettings);
            }
            catch (Exception ex)
            {
                // Network, parse and cast failures all end here, so the caller cannot tell a
                // failure from a no-match.
                logger.Error("品升 - 接口异常", ex);
            }
        }



        /// <summary>
        /// 是否开放幸运用户
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool GetIsLuckyMan()
        {
            try
            {
                string source = "YOUR_SYSTEM_ID";
                // A built-in address is used when the app setting is missing.
                string BASE_URL = System.Configuration.ConfigurationManager.AppSettings["MessageObject.HumanServiceUrl"] ?? "http://203.0.113.10:5057/";
                string productCode = "YOUR_PRODUCT_CODE";
                string signKey = "YOUR_SIGN_KEY";
                string clientKey = "YOUR_CLIENT_KEY";
                // This fills the "random" field and is empty when the adapter lookup fails.
                string u = GetMACAddr();
                string url = BASE_URL + "human/webApi/api/getIsOpenHumanService";
                Dictionary<string, string> paras = new Dictionary<string, string>();
                paras.Add("sysdm", source);
                paras.Add("syssj", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
                paras.Add("product", productCode);
                paras.Add("random", u);
                paras.Add("mac", clientKey);
                // The signature is computed from the five entries already in the dictionary, so it
                // must be added last.
                paras.Add("sign", FenlaRexHelper.GetSign(paras, signKey));
                // GetData returns null on any failure, and JObject.Parse then throws, so the catch
                // returns false.
                var retstr = GetData(url, paras, true);
                logger.Info("GetIsHumanService : " + retstr);
                JObject butlerCheck = JObject.Parse(retstr);
                if (butlerCheck["issuccess"].ToString().ToUpper().Equals("SUCCESS"))
                {
                    var canUse = ((JObject)butlerCheck["data"])["canUse"].ToString();
                    var numLimit = ((JObject)butlerCheck["data"])["numLimit"].ToString();
                    // Both flags must read "true" in any letter case; canUse true with numLimit
                    // false returns false.
                    if (canUse.ToLower().Equals("true") && numLimit.ToLower().Equals("true"))
                    {
                        return true;
                    }
                }
                return false;
            }
            catch (Exception ex)
            {
                logger.Error("SynButlerHelper InitConfig Exception",ex);
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected static string GetData(string restUrl, Dictionary<string, string> paras, bool NeedSM2 = true)
        {
            string token = "YOUR_SM2_PUBLIC_KEY";
            WebClient wc = new WebClient();
            wc.Headers["Content-Type"] = "application/json;charset=UTF-8";
            wc.Encoding = Encoding.UTF8;

            try
            {
                string msg = JsonConvert.SerializeObject(paras);
                if (NeedSM2)
                {
                    msg = SM2Utils.EncryptNew(msg, token);
                }
                string retstr = wc.UploadString(restUrl, "POST", msg);
                wc.Dispose();
                wc = null;
                return retstr;
            }
            catch (Exception)
            {
                wc.Dispose();
                wc = null;
                return null;
            }
        }
        /// <summary>
        /// 获取mac地址
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMACAddr()
        {
            try
            {
                string result = "";
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        result = mo["MacAddress"].ToString().Replace(":", "-");
                        break;
                    }
                }
                return result;
            }
            catch
            {
                return "";
            }
        }
    }
}
