/*
 * Fetches the questions for the bid section given by the "BiaoDuanID" argument through
 * "GetQuestion". It deserializes the reply's "QuestionInfo" JSON into a list of QuestionInfo.
 * Unlike the init services, an empty list still counts as success.
 */
using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Newtonsoft.Json;

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    /// 网络服务（获取问题）
    /// </summary>
    public class Service_Question:Service_Base
    {
        /// <summary>
        /// Null until the first successful Do, and never cleared on failure, so a failed rerun
        /// leaves the previous list in place.
        /// </summary>
        private List<QuestionInfo> _QuestionInfos;

        public Service_Question(Dictionary<string, object> arguments)
            :base(arguments)
        { 

        }

        public List<QuestionInfo> QuestionInfos
        {
            get
            {
                return _QuestionInfos;
            }
        }

        /// <summary>
        /// 执行
        /// </summary>
        /// <returns></returns>
        protected override bool Do()
        {
            try
            {
                Dictionary<string, string> dic = new Dictionary<string, string>() 
                {
                    {"BiaoDuanID",System.Convert.ToString(_arguments["BiaoDuanID"])}
                };
                Dictionary<string, object> ResultDic = GetUserArea("ZTBClientHandlerIn.ashx","GetQuestion",dic);


                if (ResultDic.Count > 0)
                {
                    // A missing key or invalid JSON throws and is reported through the catch.
                    _QuestionInfos = JsonConvert.DeserializeObject<List<QuestionInfo>>(ResultDic["QuestionInfo"].ToString());

                    return true;
                }
                else
                {
                    _exceptionInfo = "获取询问情况出错";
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
