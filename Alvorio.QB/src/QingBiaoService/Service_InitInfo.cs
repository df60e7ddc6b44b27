/*
 * Requests version and usage information from the "pingbiao/zrpbClientIn.ashx" handler with method
 * "ZRPB-GetVersionInfo". It sends a fixed user GUID and the software version "1.00.18", then
 * deserializes the reply's "QingBiaoInfo" entry as a JSON array of QingBiaoInfo. Do succeeds only
 * when that list holds at least one element.
 */
using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Newtonsoft.Json;

namespace Alvorio.QB.QingBiaoService
{
    public class Service_InitInfo : Service_Base
    {
        public Service_InitInfo()
            : base(null)
        {
            
        }

        public Service_InitInfo(Dictionary<string, object> arguments)
            : base(arguments)
        { 

        }

        /// <summary>
        /// The public field and the read-only property expose the same list, and Do replaces it on
        /// every run.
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
            // The list is reset first, so a failed call leaves an empty list rather than the
            // previous run's data.
            _qingbiaoInfos = new List<QingBiaoInfo>();
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>() 
                {
                    {"user_guid","YOUR_USER_GUID"},
                    {"software_version","1.00.18"}
                };
                Dictionary<string, object> ResultDic = GetUserArea("pingbiao/zrpbClientIn.ashx","ZRPB-GetVersionInfo", dic);

                if (ResultDic.Count > 0)
                {
                    // The reply value is stringified and parsed as JSON; malformed text throws and
                    // ends in the catch below.
                    _qingbiaoInfos = JsonConvert.DeserializeObject<List<QingBiaoInfo>>(ResultDic["QingBiaoInfo"].ToString());
                    if(_qingbiaoInfos.Count>0)
                    {
                        return true;
                    }
                    // An empty list counts as failure, but this branch leaves _exceptionInfo
                    // unchanged, unlike the empty-reply branch.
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
