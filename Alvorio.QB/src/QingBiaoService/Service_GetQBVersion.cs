/*
 * Asks the "CA" area's GetPropertyValue call for the tool's version number on the server. It sends
 * the fixed userId "getqbversion" with Argument1 as the path. A non-empty reply value is kept in
 * _version, and callers read it through GetVersion after Do. Both constructors set the version to
 * an empty string first.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    ///     获取服务器的清标工具版本号
    /// </summary>
    public class Service_GetQBVersion : Service_Base
    {
        #region Constructors

        /// <summary>
        ///     构造函数
        /// </summary>
        public Service_GetQBVersion()
            : base(null)
        {
            // The field is only ever assigned an empty string here or a non-empty reply in Do, so
            // GetVersion never returns null.
            _version = "";
        }

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="arguments">Argument1:用户OID</param>
        public Service_GetQBVersion(Dictionary<string, object> arguments)
            : base(arguments)
        {
            _version = "";
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        ///     获取版本序列号
        /// </summary>
        /// <returns></returns>
        public string GetVersion()
        {
            // This returns an empty string until a Do call receives a non-empty version.
            return _version;
        }

        #endregion Methods

        #region Overrides of Service_Base

        /// <summary>
        ///     具体服务实现
        /// </summary>
        protected override bool Do()
        {
            try
            {
                // userId carries the fixed text "getqbversion" instead of a user guid. This is the
                // same GetPropertyValue call that Service_DownQB makes with different parameters.
                Dictionary<string, string> parameters = new Dictionary<string, string> {{"userId", "getqbversion"}};
                parameters.Add("path", Convert.ToString(_arguments["Argument1"]));
                Dictionary<string, object> LSOnRestFulArguments = GetUserArea("CA", "GetPropertyValue", parameters);
                if (LSOnRestFulArguments.Count > 0)
                {
                    // A missing version key throws into the catch. An empty one falls through to
                    // the final false without a message.
                    if (!string.IsNullOrEmpty(LSOnRestFulArguments["version"].ToString()))
                    {
                        _version = LSOnRestFulArguments["version"].ToString();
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

            // Reached only when the reply was non-empty but its version was an empty string.
            return false;
        }

        #endregion Overrides of Service_Base

        #region Variables

        /// <summary>
        ///     服务器清标工具版本号
        /// </summary>
        private string _version;

        #endregion Variables
    }
}
