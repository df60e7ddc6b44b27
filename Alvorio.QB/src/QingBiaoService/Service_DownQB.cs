/*
 * Fetches from the "CA" area's GetPropertyValue call the list of files that belong to a tool
 * version. It sends the logged-in user's guid and the version passed in Argument2. The JSON string
 * found under qingbiaoFiles becomes a list of DllInfo objects, which is exposed through DllInfos.
 * The constructor starts the list empty, so a failed Do leaves an empty list rather than null.
 */
#region

using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Newtonsoft.Json;
using Alvorio.ZTBIntelligentEvaluation.IDLDJ;

#endregion

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    ///     Service_DownQB
    /// </summary>
    public class Service_DownQB : Service_Base
    {
        #region Constructors

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="arguments">Argument1:用户OID Argument2:清标工具版本号</param>
        public Service_DownQB(Dictionary<string, object> arguments)
            : base(arguments)
        {
            //清空上次返回值
            _dllInfos = new List<DllInfo>();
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
                // Only the first row of SecurityCA.loginUserInfo is read, so that table needs at
                // least one row; an empty table throws here and ends in the catch.
                parameters.Add("userId", SecurityCA.loginUserInfo.Rows[0]["userguid"].ToString());
                parameters.Add("qingbiaoVersion", Convert.ToString(_arguments["Argument2"]));
                Dictionary<string, object> LSOnRestFulArguments = GetUserArea("CA", "GetPropertyValue", parameters);
                if (LSOnRestFulArguments.Count > 0)
                {
                    // A reply without qingbiaoFiles throws KeyNotFoundException and lands in the
                    // catch. An empty string skips deserialization and falls through to the final
                    // false, with _exceptionInfo left unset.
                    if (!string.IsNullOrEmpty(LSOnRestFulArguments["qingbiaoFiles"].ToString()))
                    {
                        // The deserialized list replaces the old one wholesale; JSON "[]" gives an
                        // empty list and still returns true.
                        _dllInfos = JsonConvert.DeserializeObject<List<DllInfo>>(LSOnRestFulArguments["qingbiaoFiles"].ToString());
                        return true;
                    }
                }
                else
                {
                    _exceptionInfo = "获取客户端与版本号的WebService地址时出错。";
                    return false;
                }
            }
            catch (Exception ex)
            {
                _exceptionInfo = ex.ToString();
                return false;
            }

            // Reached only when the reply was non-empty but qingbiaoFiles held an empty string.
            return false;
        }

        #endregion Overrides of Service_Base

        #region Properties

        /// <summary>
        ///     本地DLL信息
        /// </summary>
        public List<DllInfo> DllInfos
        {
            get { return _dllInfos; }
        }

        #region Variables

        /// <summary>
        ///     本地DLL信息
        /// </summary>
        private List<DllInfo> _dllInfos;

        #endregion Variables

        #endregion Properties
    }
}
