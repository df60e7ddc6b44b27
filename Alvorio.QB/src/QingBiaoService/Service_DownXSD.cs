/*
 * Asks the "CA" area's GetXSDVInfo call for the version information and latest version number tied
 * to the record in Selbs. The results are stored in XSDInfo and XSDVersion, which the caller reads
 * once Do has run. The optional isWithOutCnt property is sent only when set, and it controls
 * whether an empty info text still counts as success. Failures and exceptions return false with a
 * message, apart from the missing-info case.
 */
#region

using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Common;

#endregion

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    ///     下载XSD
    /// </summary>
    public class Service_DownXSD : Service_Base
    {
        #region Constructors

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="arguments">Argument1:用户身份标识</param>
        public Service_DownXSD(Dictionary<string, object> arguments)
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
                // isWithOutCnt is sent only when it has a value, so a null or empty value adds
                // nothing to the request.
                if (!string.IsNullOrEmpty(isWithOutCnt))
                {
                    parameters.Add("isWithOutCnt", isWithOutCnt);
                }
                Dictionary<string, object> LSOnRestFulArguments = GetUserArea("CA", "GetXSDVInfo", parameters);
                // An empty reply is the only case reported with the fixed message below; a reply
                // that lacks a key simply leaves that property unchanged.
                if (LSOnRestFulArguments.Count > 0)
                {
                    if (LSOnRestFulArguments.ContainsKey("xsdversioninfo"))
                    {
                        XSDInfo = LSOnRestFulArguments["xsdversioninfo"].ToString();
                    }
                    if (LSOnRestFulArguments.ContainsKey("xsdversion"))
                    {
                        XSDVersion = LSOnRestFulArguments["xsdversion"].ToString();
                    }
                    // For example, a reply holding only xsdversion returns false here when
                    // isWithOutCnt is empty, with _exceptionInfo untouched, but returns true when
                    // isWithOutCnt is set.
                    if (string.IsNullOrEmpty(isWithOutCnt))
                    {
                        if (string.IsNullOrEmpty(XSDInfo))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                _exceptionInfo = "获取XSD验证信息时出错。";
                return false;
            }
            catch (Exception ex)
            {
                // This also catches a null reply value, whose ToString throws.
                _exceptionInfo = ex.ToString();
                return false;
            }
        }

        #endregion Overrides of Service_Base

        #region Properties

        /// <summary>
        ///     返回的XSD验证信息
        /// </summary>
        public string XSDInfo { get; set; }

        /// <summary>
        ///     返回的最新XSD验证版本号
        /// </summary>
        public string XSDVersion { get; set; }

        /// <summary>
        ///     附加参数isWithOutCnt，为空时要求返回信息不为空
        /// </summary>
        public string isWithOutCnt { get; set; }
        #endregion Properties
    }
}
