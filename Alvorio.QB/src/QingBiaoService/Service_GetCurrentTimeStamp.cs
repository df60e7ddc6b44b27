/*
 * Gets the server's current time stamp by sending one request through the shared _client to
 * _restUrl plus "CA/GetCurrentTimeStampFormTool", rather than going through GetUserArea. The raw
 * text reply is exposed as TimeStamp, and any non-empty reply counts as success.
 */
#region

using System;
using System.Collections.Generic;

#endregion

namespace Alvorio.QB.QingBiaoService
{
    /// <summary>
    ///     获取远程时间戳
    /// </summary>
    public class Service_GetCurrentTimeStamp : Service_Base
    {
        #region Constructors

        /// <summary>
        ///     构造函数
        /// </summary>
        /// <param name="arguments">参数</param>
        public Service_GetCurrentTimeStamp(Dictionary<string, object> arguments)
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
                string result = _client.UploadString(_restUrl + "CA/GetCurrentTimeStampFormTool", "GET");
                // The client is disposed and set to null right after the call, so a second Do on
                // the same instance finds _client null and fails into the catch.
                _client.Dispose();
                _client = null;
                // The reply is not parsed or validated; whatever non-empty text comes back is kept
                // as it is.
                if (!string.IsNullOrEmpty(result))
                {
                    TimeStamp = result;
                    return true;
                }
                else
                {
                    _exceptionInfo = "获取远程时间戳时出错。";
                    return false;
                }
            }
            catch (Exception ex)
            {
                _exceptionInfo = ex.ToString();
                return false;
            }
        }

        #endregion Overrides of Service_Base

        #region Properties

        /// <summary>
        ///     返回的时间戳
        /// </summary>
        public string TimeStamp { get; private set; }

        #endregion Properties
    }
}
