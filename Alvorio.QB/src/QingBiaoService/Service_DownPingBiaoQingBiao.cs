/*
 * Asks the "CA" area's GetPingBiaoQingBiaoOnRestFul call, through the inherited GetUserArea, for
 * the version information and version number tied to the record in Selbs. It stores the two
 * returned values in public properties for the caller to read after Do has run. The optional
 * isWithOutCnt property is sent to the server as a parameter and also decides how strict the
 * result check is. Every failure path returns false, and all of them except the missing-info case
 * leave a message in _exceptionInfo.
 */
#region

using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Common;

#endregion

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    ///     下载评标清标
    /// </summary>
    public class Service_DownPingBiaoQingBiao : Service_Base
    {
        #region Constructors

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="arguments">
        ///     Argument1:用户身份标识
        /// </param>
        public Service_DownPingBiaoQingBiao(Dictionary<string, object> arguments)
            : base(arguments)
        {
        }

        #endregion Constructors

        #region Overrides of Service_Base

        /// <summary>
        ///     具体服务实现
        /// </summary>
        protected override bool Do()
        {
            try
            {
                Dictionary<string, string> parameters = new Dictionary<string, string>();
                parameters.Add("rowguid", Selbs);
                // isWithOutCnt is sent only when it has a value; when it is null or empty, the key
                // is left out of the request entirely.
                if (!string.IsNullOrEmpty(isWithOutCnt))
                {
                    parameters.Add("isWithOutCnt", isWithOutCnt);
                }
                Dictionary<string, object> LSOnRestFulArguments = GetUserArea("CA", "GetPingBiaoQingBiaoOnRestFul", parameters);
                // An empty reply counts as a failed call. A non-empty reply may still lack either
                // key, in which case the matching property keeps whatever value it had before.
                if (LSOnRestFulArguments.Count > 0)
                {
                    if (LSOnRestFulArguments.ContainsKey("pingbiaoversioninfo"))
                    {
                        PingBiaoQingBiaoInfo = LSOnRestFulArguments["pingbiaoversioninfo"].ToString();
                    }
                    if (LSOnRestFulArguments.ContainsKey("pingbiaoversion"))
                    {
                        PingBiaoQingBiaoVersion = LSOnRestFulArguments["pingbiaoversion"].ToString();
                    }
                    // With isWithOutCnt empty, the info text must be present. For example, a reply
                    // carrying only pingbiaoversion returns false here and leaves _exceptionInfo
                    // untouched, while the same reply with isWithOutCnt = "1" returns true.
                    if (string.IsNullOrEmpty(isWithOutCnt))
                    {
                        if (string.IsNullOrEmpty(PingBiaoQingBiaoInfo))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                _exceptionInfo = "获取评标清标信息时出错。";
                return false;
            }
            catch (Exception ex)
            {
                // This also catches a null value in the reply, because calling ToString on it
                // throws.
                _exceptionInfo = ex.ToString();
                return false;
            }
        }

        #endregion Overrides of Service_Base

        #region Properties

        /// <summary>
        ///     返回的电子评标版本信息
        /// </summary>
        public string PingBiaoQingBiaoInfo { get; set; }

         /// <summary>
        ///     返回的最新电子评标版本号
        /// </summary>
        public string PingBiaoQingBiaoVersion { get; set; }

        /// <summary>
        ///     附加参数isWithOutCnt，为空时要求返回信息不为空
        /// </summary>
        public string isWithOutCnt { get; set; }
        #endregion Properties
    }
}
