/*
 * Defines an enum naming four HTTP request methods.
 */
using Newtonsoft.Json;

namespace TBToolLevelUpTool.Bizlogic
{
    #region 请求协议枚举
    public enum HttpVerb
    {
        /// <summary>
        /// First member is zero, so an unset HttpVerb reads as GET.
        /// </summary>
        GET,
        POST,
        PUT,
        DELETE
    }


    #endregion

}
