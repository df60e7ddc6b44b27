using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TorveRex.Bizlogic.EntityPro;

namespace TorveRex.Bizlogic.Service
{
    /// <summary>
    /// The Pro edition's login service (written for the build: 026 calls it, the first commit holds
    /// no copy): the user's details and login state, the regions with VIP products, and the
    /// addresses the server hands out. See <see cref="Service_Base"/> for the server and its answer.
    /// </summary>
    public class Service_LoginPro : Service_Base
    {
        public Service_LoginPro(Dictionary<string, object> arguments)
            : base(arguments)
        {
        }

        /// <summary>The VIP products of all regions; null when the server can't be asked.</summary>
        public List<VipProductInfo> GetAllAreaVipList()
        {
            JObject ret = DoHttpPost("GetAllAreaVipList", new Dictionary<string, object>());
            if (ret == null || ret["list"] == null)
            {
                return null;
            }
            return ret["list"].ToObject<List<VipProductInfo>>();
        }

        /// <summary>Where the standard edition (标版) is downloaded from; "" when the user may not have it.</summary>
        public string GetLightSoftPath()
        {
            JObject ret = DoHttpPost("GetLightSoftPath", new Dictionary<string, object>());
            return ret == null ? "" : ((string)ret["path"] ?? "");
        }

        /// <summary>
        /// The details of the user named by <paramref name="userKey"/> (region code, user id or login
        /// token), <paramref name="loginName"/> and <paramref name="certDogNum"/>; null with the
        /// server's reason in ExceptionInfo when there is no such user.
        /// </summary>
        public TBTool_User GetUserDetail(string userKey, string loginName, string certDogNum)
        {
            JObject ret = DoHttpPost("GetUserDetail", new Dictionary<string, object>
            {
                { "userKey", userKey },
                { "loginName", loginName },
                { "certDogNum", certDogNum }
            });
            return ret == null ? null : ret.ToObject<TBTool_User>();
        }

        /// <summary>Whether the user may log in now: the server's line status ("0": not) and status code.</summary>
        public bool CheckLoginStatus(string userKey, ref string lineStatus, ref string statusCode)
        {
            JObject ret = DoHttpPost("CheckLoginStatus", new Dictionary<string, object> { { "userKey", userKey } });
            if (ret == null)
            {
                return false;
            }
            lineStatus = (string)ret["lineStatus"];
            statusCode = (string)ret["statusCode"];
            return true;
        }

        /// <summary>Notes the user's login time on the server.</summary>
        public bool RecordUserLoginTime(string userKey, ref string message, ref string status)
        {
            JObject ret = DoHttpPost("RecordUserLoginTime", new Dictionary<string, object> { { "userKey", userKey } });
            if (ret == null)
            {
                message = ExceptionInfo;
                return false;
            }
            message = (string)ret["message"];
            status = (string)ret["status"];
            return true;
        }

        /// <summary>Logs the user out on the server.</summary>
        public bool UserLogout(string userGuid, ref string message)
        {
            JObject ret = DoHttpPost("UserLogout", new Dictionary<string, object> { { "userGuid", userGuid } });
            message = ret == null ? ExceptionInfo : "";
            return ret != null;
        }
    }
}
