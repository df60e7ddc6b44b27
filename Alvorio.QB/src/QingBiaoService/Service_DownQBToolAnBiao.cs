/*
 * Asks the "CA" area's GetQBToolAnBiaoOnRestFul call for the version information and latest
 * version number of the tool component. It sends the record in Selbs and the caller's version from
 * Argument2. The two values are stored in AnBiaoInfo and AnBiaoVersion for reading after Do. The
 * optional isWithOutCnt property is forwarded to the server and also relaxes the final check.
 * Errors and exceptions return false with a message in _exceptionInfo, except when the info is
 * simply missing.
 */
#region

using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Common;

#endregion

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    ///     下载清标工具暗标
    /// </summary>
    public class Service_DownQBToolAnBiao : Service_Base
    {
        #region Constructors

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="arguments">
        ///     Argument1:用户身份标识
        ///     Argument2:暗标版本号
        /// </param>
        public Service_DownQBToolAnBiao(Dictionary<string, object> arguments)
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
                // Convert.ToString turns a null Argument2 into an empty string, but a missing
                // Argument2 key throws and ends in the catch.
                parameters.Add("anbiaoversion", Convert.ToString(_arguments["Argument2"]));
                // The key is added only when isWithOutCnt is non-empty, so the server sees it only
                // in the relaxed mode.
                if (!string.IsNullOrEmpty(isWithOutCnt))
                {
                    parameters.Add("isWithOutCnt", isWithOutCnt);
                }
                Dictionary<string, object> LSOnRestFulArguments = GetUserArea("CA", "GetQBToolAnBiaoOnRestFul", parameters);
                // An empty reply counts as failure. Keys absent from a non-empty reply leave the
                // matching property unchanged.
                if (LSOnRestFulArguments.Count > 0)
                {
                    if (LSOnRestFulArguments.ContainsKey("anbiaoversioninfo"))
                    {
                        AnBiaoInfo = LSOnRestFulArguments["anbiaoversioninfo"].ToString();
                    }
                    if (LSOnRestFulArguments.ContainsKey("anbiaoversion"))
                    {
                        AnBiaoVersion = LSOnRestFulArguments["anbiaoversion"].ToString();
                    }
                    // With isWithOutCnt empty, a reply lacking anbiaoversioninfo, or holding it
                    // empty, returns false without setting _exceptionInfo. With isWithOutCnt set
                    // to, say, "1", the same reply returns true.
                    if (string.IsNullOrEmpty(isWithOutCnt))
                    {
                        if (string.IsNullOrEmpty(AnBiaoInfo))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                _exceptionInfo = "获取暗标版本信息时出错。";
                return false;
            }
            catch (Exception ex)
            {
                // This also covers a null reply value, whose ToString throws.
                _exceptionInfo = ex.ToString();
                return false;
            }
        }

        #endregion Overrides of Service_Base

        #region Properties

        /// <summary>
        ///     返回的暗标版本信息
        /// </summary>
        public string AnBiaoInfo { get; set; }

        /// <summary>
        ///     返回的最新暗标工具版本号
        /// </summary>
        public string AnBiaoVersion { get; set; }

        /// <summary>
        ///     附加参数isWithOutCnt，为空时要求返回信息不为空
        /// </summary>
        public string isWithOutCnt { get; set; }
        #endregion Properties
    }
}
