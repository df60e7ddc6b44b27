using System.Collections.Generic;
using Alvorio.QB.QingBiaoModel;
using Alvorio.QB.QingBiaoService;

namespace Alvorio.QB.QingBiaoHelper
{
    /// <summary>
    /// The maker's bridge from the tools to the 清标 service (missing from the first commit), with the
    /// member RecordHelper calls: a 暗标 use is reported through Service_UseAnBiao.
    /// </summary>
    public class BridgeInvokeHel
    {
        /// <summary>
        /// Reports one 暗标 use of the current user for the area; true when the service was reached.
        /// The version and the tool's name go along with the request's other arguments.
        /// </summary>
        public bool LogUseAnBiao(string areaCode, string biaoDuanId, string version, string userType, string toolName)
        {
            Dictionary<string, object> arguments = new Dictionary<string, object>
            {
                { "Code", areaCode },
                { "BiaoDuanID", biaoDuanId },
                { "Version", version },
                { "UserType", userType },
                { "ToolName", toolName },
                { "UserGuid", GlobalQingBiao.gUser.UserGuid },
                { "UserName", GlobalQingBiao.gUser.UserName },
            };
            return new Service_UseAnBiao(arguments).GetTask().Result;
        }
    }
}
