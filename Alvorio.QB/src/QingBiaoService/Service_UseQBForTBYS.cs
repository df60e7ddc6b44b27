/*
 * Records an automatic QingBiao use through "AutoUseQingBiao" with type "4". Declaration, project
 * and code details come from the arguments. The user GUID and machine details come from
 * ZTBIntelligentEvaluationGlobalCache.Instance instead of GlobalQingBiao, so this service relies
 * on that cache having been filled. Do reports success whenever no exception is thrown.
 */
using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Common;

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    /// 投标人身份联合评审发起人点击认可（之前版本）和在评标系统中回标答疑之后调用
    /// </summary>
    public class Service_UseQBForTBYS:Service_Base
    {
        public Service_UseQBForTBYS(Dictionary<string, object> arguments)
            : base(arguments)
        { 

        }

        protected override bool Do()
        {
            try
            {
                // Every argument key listed here must be present; a missing key throws before the
                // request and yields false with the exception text.
                Dictionary<string, string> dic = new Dictionary<string, string>() 
                {
                    {"user_guid", ZTBIntelligentEvaluationGlobalCache.Instance.UserGuid},
                    {"type","4"},//开标前调用-发起人认可调用
                    {"BiaoDuanDeclareGguid", Convert.ToString(_arguments["BiaoDuanDeclareGguid"])},
                    {"BiaoDuanName", Convert.ToString(_arguments["BiaoDuanName"])},
                    {"TenderProjectName", Convert.ToString(_arguments["TenderProjectName"])},
                    {"Code", Convert.ToString(_arguments["Code"])},
                    {"DeclareTime", Convert.ToString(_arguments["DeclareTime"])},
                    {"BiaoDuanID", Convert.ToString(_arguments["BiaoDuanID"])},
                    {"IP", ZTBIntelligentEvaluationGlobalCache.Instance.IPAddress},
                    {"IPAreaName", ZTBIntelligentEvaluationGlobalCache.Instance.IPAreaName},
                    {"OSVersion", ZTBIntelligentEvaluationGlobalCache.Instance.OSVersion},
                    {"SoftwareVersion", ZTBIntelligentEvaluationGlobalCache.Instance.SoftwareVersion},
                    {"MAC", ZTBIntelligentEvaluationGlobalCache.Instance.Mac},
                    {"UseSoftwareType", Convert.ToString(_arguments["UseSoftwareType"])}
                };
                // The handler path is passed with a trailing slash, unlike the other services in
                // this namespace.
                Dictionary<string, object> ResultDic = GetUserArea("ZTBClientHandlerIn.ashx/", "AutoUseQingBiao", dic);
                // The reply is not read, so any reply GetUserArea returns without throwing yields
                // true.
                return true;
            }
            catch (Exception ex)
            {
                _exceptionInfo = ex.ToString();
                return false;
            }
        }
    }
}
