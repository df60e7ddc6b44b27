/*
 * Runs remote calls as tasks: each service wraps its overridable Do in an unstarted Task<bool>
 * that GetTask starts, and subclasses override Do to call GetUserArea, which joins the RestUrl
 * setting with an interface and method name. DoHttpPost adds validateData and validateTime,
 * serializes to JSON, encrypts with TripleDES, posts, and unpacks the reply in layers. Every
 * failure comes back as an empty dictionary, which callers take as failure.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.QB.QingBiaoCommon;
namespace Alvorio.QB.QingBiaoService
{
    public class Service_Base
    {

        protected WebClient _client;
        protected string _restUrl;
        private string _validateData;//接口调用验证参数
        protected string _exceptionInfo;
        /// <summary>
        /// Built unstarted by the public constructor over Do; GetTask starts it, and ExceptionInfo
        /// means something only after it finishes with false.
        /// </summary>
        protected Task<bool> _task;
        /// <summary>
        /// Caller-supplied inputs that each subclass's Do reads by key, such as UID, GGBH and TDBH;
        /// a missing key throws inside Do.
        /// </summary>
        protected Dictionary<string, object> _arguments;
        /// <summary>The product's row guid the download services send as "rowguid"; the first commit holds no value: the setting QingBiaoRowGuid.</summary>
        protected static string Selbs { get { return ConfigurationManager.AppSettings["QingBiaoRowGuid"]; } }
        public string ExceptionInfo
        {
            get
            {
                return _exceptionInfo;
            }
        }
        private Service_Base()
        {
            _restUrl = ConfigurationManager.AppSettings["RestUrl"];
            _validateData = "<validate-data>";
            _client = new WebClient();
            _client.Headers["Content-Type"] = "application/json; charset=UTF-8";
            _client.Encoding = Encoding.UTF8;
        }
        /// <summary>
        /// Repeated calls return the same task; skipping Start once it has left Created avoids the
        /// exception Start throws on a task already running or finished.
        /// </summary>
        public Task<bool> GetTask()
        {
            // Started here, not in the constructor: the callers set the service's properties
            // (isWithOutCnt) after making it, and Do reads them.
            if (_task.Status == TaskStatus.Created)
                _task.Start();
            return _task;
        }
        public Service_Base(Dictionary<string, object> arguments)
        {
            _restUrl = ConfigurationManager.AppSettings["RestUrl"];
            _validateData = "<validate-data>";
            _client = new WebClient();
            _client.Headers["Content-Type"] = "application/json; charset=UTF-8";
            _client.Encoding = Encoding.UTF8;
            _arguments = arguments;
            _task = new Task<bool>(Do);
        }
        protected virtual bool Do()
        {
            if (SysManage.NetWorkStatus())
            {
                return true;
            }
            _exceptionInfo = "网络连接失败";
            return false;
        }
        #region 远程调用
        protected Dictionary<string, object> GetUserArea(string interfaceName, string methodName, Dictionary<string, string> paras)
        {
            string strUrl = _restUrl + interfaceName + "/" + methodName;
            return DoHttpPost(strUrl, paras);
        }
        /// <summary>        
        /// post请求接口
        /// </summary>        
        /// <param name="url">动态接口api</param>
        /// <param name="paras">参数</param>
        /// <returns></returns>
        protected Dictionary<string, object> DoHttpPost(string url, Dictionary<string, string> paras)
        {
            try
            {
                Dictionary<string, object> jsonParas = new Dictionary<string, object>
                {
                    { "validateData",_validateData}
                };
                // A nested timestamp service runs to completion here, blocking on Result; its
                // TimeStamp is used when its task yields false, otherwise the local clock gives
                // Unix-epoch milliseconds, e.g. 1.5 s after the epoch gives "1500".
                string strTimeStamp = "";
                Service_GetCurrentTimeStamp s = new Service_GetCurrentTimeStamp(new Dictionary<string, object>());
                if (!s.GetTask().Result)
                {
                    strTimeStamp = s.TimeStamp;
                }
                else {
                    strTimeStamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString();
                }
                // This adds to the caller's own dictionary; if it already holds validateTime, Add
                // throws and the catch returns an empty result.
                paras.Add("validateTime", strTimeStamp);
                jsonParas.Add("paramsJSon", paras);
                string strPost = JsonConvert.SerializeObject(jsonParas);
                byte[] key = TripleDES.GetSK192();
                byte[] b = Encoding.UTF8.GetBytes(strPost);
                strPost = TripleDES.DES3Encrypt(b, key);
                string strReturn = _client.UploadString(url, "POST", strPost);
                // The client is dropped after one upload, so a second post on this instance fails
                // with a null reference and ends in the catch.
                _client.Dispose();
                _client = null;
                // The reply carries status, returnStr and returnValue, each turned back into JSON
                // text and parsed again; a missing field throws and is caught like a network
                // error.
                var v1 = JsonConvert.DeserializeObject<dynamic>(strReturn);
                Dictionary<string, object> strOut = JsonConvert.DeserializeObject<Dictionary<string, object>>(v1.status.ToString());
                if (strOut["error"].ToString() == "1")
                {
                    Log.Write2LogFiles("网络连接失败：" + Convert.ToString(strOut["reason"]));
                    return new Dictionary<string, object>();
                }
                Dictionary<string, object> strRetrun = JsonConvert.DeserializeObject<Dictionary<string, object>>(v1.returnStr.ToString());
                if (strRetrun["resultCode"].ToString() == "1")
                {
                    Log.Write2LogFiles("同时超过30人（不包含同一账号重复登录），需企业自行联系11b客户经理完成20元补录，登录次数不再消耗一条。如有特殊情况，需提升体验客户人数500个，请联系11b客户，转交至产品经理手中。错误信息：" + Convert.ToString(strRetrun["returnValue"]));
                    return new Dictionary<string, object>();
                }
                // Only this path can yield a non-empty dictionary, holding the service's own
                // result fields such as resultInfo.
                return JsonConvert.DeserializeObject<Dictionary<string, object>>(v1.returnValue.ToString());
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("连接接口：" + url + "发生异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return new Dictionary<string, object>();
            }
        }
        #endregion
    }
}
