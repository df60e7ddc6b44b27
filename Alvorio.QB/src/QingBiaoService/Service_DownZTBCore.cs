/*
 * Asks the "CA" area's GetZTBCoreVinfo call for the version information and latest version number
 * tied to the record in Selbs. It stores them in ZTBCoreInfo and ZTBCoreVersion for reading after
 * Do. The class has no access modifier, so it is internal and usable only inside its own assembly.
 * The optional isWithOutCnt property is forwarded when set and, when empty, requires the info text
 * to be present. Other failures and exceptions return false with a message in _exceptionInfo.
 */
#region

using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Common;

#endregion

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    ///     下载电子评标核心库
    /// </summary>
    class Service_DownZTBCore : Service_Base
    {
        #region Constructors

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="arguments">
        ///     Argument1:用户身份标识
        /// </param>
        public Service_DownZTBCore(Dictionary<string, object> arguments)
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
                // The extra parameter goes out only when isWithOutCnt is non-empty.
                if (!string.IsNullOrEmpty(isWithOutCnt))
                {
                    parameters.Add("isWithOutCnt", isWithOutCnt);
                }
                Dictionary<string, object> LSOnRestFulArguments = GetUserArea("CA", "GetZTBCoreVinfo", parameters);
                // An empty reply counts as failure. A non-empty reply that is missing either key
                // leaves the matching property holding its previous value.
                if (LSOnRestFulArguments.Count > 0)
                {
                    if (LSOnRestFulArguments.ContainsKey("ztbcoreversioninfo"))
                    {
                        ZTBCoreInfo = LSOnRestFulArguments["ztbcoreversioninfo"].ToString();
                    }
                    if (LSOnRestFulArguments.ContainsKey("ztbcoreversion"))
                    {
                        ZTBCoreVersion = LSOnRestFulArguments["ztbcoreversion"].ToString();
                    }
                    // In strict mode a missing or empty ztbcoreversioninfo returns false without
                    // recording a message. With isWithOutCnt set, the same reply returns true.
                    if (string.IsNullOrEmpty(isWithOutCnt))
                    {
                        if (string.IsNullOrEmpty(ZTBCoreInfo))
                        {
                            return false;
                        }
                    }
                    return true;
                }
                _exceptionInfo = "获取电子评标核心库信息时出错。";
                return false;
            }
            catch (Exception ex)
            {
                // A null value in the reply throws on ToString and is reported here as well.
                _exceptionInfo = ex.ToString();
                return false;
            }
        }

        #endregion Overrides of Service_Base

        #region Properties

        /// <summary>
        ///     返回的电子评标版本信息
        /// </summary>
        public string ZTBCoreInfo { get; set; }

         /// <summary>
        ///     返回的最新电子评标版本号
        /// </summary>
        public string ZTBCoreVersion { get; set; }

        /// <summary>
        ///     附加参数isWithOutCnt，为空时要求返回信息不为空
        /// </summary>
        public string isWithOutCnt { get; set; }
        #endregion Properties
    }
}
