/*
 * Follows the same request-and-parse flow as Service_InitInfo. The differences are that it posts
 * "ZRPB-GetVersionInfo" to "ZTBClientHandlerIn.ashx" and sends the software version "1.00.20". Do
 * succeeds only when the reply's "QingBiaoInfo" JSON yields a non-empty list of QingBiaoInfo.
 */
using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Newtonsoft.Json;

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    /// 不验证客端是否升级
    /// </summary>
    public class Service_InitInfo2 : Service_Base
    {
        public Service_InitInfo2()
            : base(null)
        {
            
        }

        public Service_InitInfo2(Dictionary<string, object> arguments)
            : base(arguments)
        { 

        }

        /// <summary>
        /// The public field and the QingBiaoInfos property share one list, which Do replaces on
        /// each run.
        /// </summary>
        public List<QingBiaoInfo> _qingbiaoInfos;
        public List<QingBiaoInfo> QingBiaoInfos
        {
            get
            {
                return _qingbiaoInfos;
            }
        }

        /// <summary>
        /// 执行服务
        /// </summary>
        /// <returns></returns>
        protected override bool Do()
        {
            // The list is cleared before the request, so any false result leaves callers with an
            // empty list rather than stale entries.
            _qingbiaoInfos = new List<QingBiaoInfo>();
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>() 
                {
                    {"user_guid", "YOUR_USER_GUID"},
                    {"software_version", "1.00.20"}
                };
                Dictionary<string, object> ResultDic = GetUserArea("ZTBClientHandlerIn.ashx", "ZRPB-GetVersionInfo", dic);

                if (ResultDic.Count > 0)
                {
                    // Throws if "QingBiaoInfo" is missing or is not valid JSON for a list; the
                    // catch then stores the exception text and returns false.
                    _qingbiaoInfos = JsonConvert.DeserializeObject<List<QingBiaoInfo>>(ResultDic["QingBiaoInfo"].ToString());
                    if(_qingbiaoInfos.Count>0)
                    {
                        return true;
                    }
                    // A parsed but empty list returns false without setting _exceptionInfo.
                    return false;
                }
                else
                {
                    _exceptionInfo = "获取青裱使用情况出错";
                    return false;
                }
            }
            catch (Exception ex)
            {
                _exceptionInfo = ex.ToString();
                return false;
            }
        }
    }
}
