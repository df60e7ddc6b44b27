/*
 * Logs the user in by sending the bid section ID, the request code and this machine's IP, area,
 * OS, software version and MAC from GlobalQingBiao.gInfo to "QingBiao-Login". The outcome is
 * recorded in loginEntity. Success needs a non-empty reply with a non-empty "UserName"; the GUID,
 * name and picture URL are then copied in and IfLoginSuccess is set. Failures are turned into an
 * ErrorMsg on the entity instead of being thrown, so callers inspect loginEntity after a false
 * return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Alvorio.QB.QingBiaoModel;

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    /// 登录用
    /// </summary>
    public class Service_Login : Service_Base
    {
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="arguments"></param>
        public Service_Login(Dictionary<string, object> arguments)
            : base(arguments)
        {
            // Created in the constructor so Do can write into it directly and callers always have
            // an entity to read.
            this.loginEntity = new LoginEntity();
        }

        private LoginEntity _loginEntity;
        public LoginEntity loginEntity
        {
            get
            {
                return _loginEntity;
            }
            private set
            {
                _loginEntity = value;
            }
        }

        /// <summary>
        /// 执行服务
        /// </summary>
        /// <returns></returns>
        protected override bool Do()
        {
            // The base Do runs before the request, and its return value is ignored.
            base.Do();
            try
            {                
                // "Address" is always sent as an empty string.
                Dictionary<string, string> dic = new Dictionary<string, string>() 
                {
                    {"BiaoDuanID", Convert.ToString(_arguments["BiaoDuanID"])},
                    {"ReqCode", Convert.ToString(_arguments["ReqCode"])},
                    {"IP", GlobalQingBiao.gInfo.IP},
                    {"IPAreaName", GlobalQingBiao.gInfo.IPAreaName},
                    {"OSVersion", GlobalQingBiao.gInfo.OSVersion},
                    {"SoftwareVersion", GlobalQingBiao.gInfo.SoftwareVersion},
                    {"Address", ""},
                    {"MAC", GlobalQingBiao.gInfo.Mac}
                };
                Dictionary<string, object> ResultDic = GetUserArea("ZTBClientHandlerIn.ashx","QingBiao-Login", dic);
                if (ResultDic.Count > 0)
                {
                    // A non-empty reply whose UserName is empty falls through to the final return
                    // false, and this method writes neither IfLoginSuccess nor ErrorMsg on that
                    // path.
                    if (!string.IsNullOrEmpty(ResultDic["UserName"].ToString()))
                    {
                        loginEntity.UserGuid = ResultDic["UserGuid"].ToString();
                        loginEntity.UserName = ResultDic.ContainsKey("UserName")?ResultDic["UserName"].ToString(): Convert.ToString(_arguments["UserName"]);
                        // HeadPicUrl becomes an empty string when the reply omits it.
                        loginEntity.HeadPicUrl = !ResultDic.ContainsKey("HeadPicUrl")?"": ResultDic["HeadPicUrl"].ToString();
                        loginEntity.IfLoginSuccess = true;
                        return true;
                    }
                }
                else
                {
                    // The generic account error is written only while _exceptionInfo is still
                    // empty; otherwise loginEntity is left untouched and only false is returned.
                    if (string.IsNullOrEmpty(_exceptionInfo))
                    {
                        loginEntity.IfLoginSuccess = false;
                        loginEntity.ErrorMsg = "用户绑定账号或账号密码错误！";
                    }
                    return false;
                }
            }
            catch(Exception ex)
            {
                // The full message and stack trace are logged before the message is reduced to the
                // text shown to the user.
                Alvorio.ZTBIntelligentEvaluation.Common.Log.Write2LogFiles("登录时候出错，错误信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
                loginEntity.IfLoginSuccess = false;
                // Exception text containing "False" or "false" is treated as a message meant for
                // display. Its "By user:False"/"By user:false" marker is removed, so "Locked By
                // user:False" becomes "Locked ". Any other exception gets the generic message.
                if (ex.Message.Contains("False") || ex.Message.Contains("false"))
                {
                    loginEntity.ErrorMsg = ex.Message.Replace("By user:False", "").Replace("By user:false", "");
                }
                else
                {
                    loginEntity.ErrorMsg = "登录时候出错！";
                }

                return false;
            }
            // Reached only when the reply is non-empty but its UserName is empty.
            return false;
        }
    }
}
