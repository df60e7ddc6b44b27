/*
 * Asks the "CA" area's GetStringCalOnRestFul call for the version information and latest version
 * number tied to the record in Selbs. The returned text is kept in StringCalInfo and
 * StringCalVersion for the caller to read after Do. The optional isWithOutCnt property travels
 * with the request when set and, when empty, makes a non-empty info text mandatory. An empty reply
 * or any exception returns false with a message in _exceptionInfo.
 */
#region

using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Newtonsoft.Json;

#endregion

namespace Alvorio.QB.QingBiaoService
{
    public class Service_DownStringCal : Service_Base
    {
        #region Constructors

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="arguments">Argument1:用户身份标识</param>
        public Service_DownStringCal(Dictionary<string, object> arguments)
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
                // When isWithOutCnt is null or empty, the request carries only rowguid.
                if (!string.IsNullOrEmpty(isWithOutCnt))
                {
                    parameters.Add("isWithOutCnt", isWithOutCnt);
                }
                Dictionary<string, object> LSOnRestFulArguments = GetUserArea("CA", "GetStringCalOnRestFul", parameters);
                // Success needs at least one entry in the reply. Either key may still be absent,
                // which leaves its property as it was.
                if (LSOnRestFulArguments.Count > 0)
                {
                    if (LSOnRestFulArguments.ContainsKey("stringcalversioninfo"))
                    {
                        StringCalInfo = LSOnRestFulArguments["stringcalversioninfo"].ToString();
                    }
                    if (LSOnRestFulArguments.ContainsKey("stringcalversion"))
                    {
                        StringCalVersion = LSOnRestFulArguments["stringcalversion"].ToString();
                    }
                    // In strict mode (isWithOutCnt empty), missing or empty stringcalversioninfo
                    // returns false with no message recorded. When isWithOutCnt is set, true is
                    // returned even if neither key came back.
                    if (string.IsNullOrEmpty(isWithOutCnt))
                    {
                        if (string.IsNullOrEmpty(StringCalInfo))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                _exceptionInfo = "获取字符修正信息时出错。";
                return false;
            }
            catch (Exception ex)
            {
                // Any exception, including a null value hit by ToString, is turned into false
                // here.
                _exceptionInfo = ex.ToString();
                return false;
            }
        }

        #endregion Overrides of Service_Base

        #region Properties

        /// <summary>
        ///     返回的字符修正信息
        /// </summary>
        public string StringCalInfo { get; set; }

        /// <summary>
        ///     返回的最新字符修正版本号
        /// </summary>
        public string StringCalVersion { get; set; }

        /// <summary>
        ///     附加参数isWithOutCnt，为空时要求返回信息不为空
        /// </summary>
        public string isWithOutCnt { get; set; }
        #endregion Properties
    }
}
