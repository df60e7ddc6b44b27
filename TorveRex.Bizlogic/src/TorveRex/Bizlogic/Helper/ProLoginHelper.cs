using System.Collections.Generic;
using TorveRex.Bizlogic.EntityPro;
using TorveRex.Bizlogic.Service;

namespace TorveRex.Bizlogic.Helper
{
    /// <summary>
    /// The Pro edition's login steps (written for the build: 026 calls them, the first commit holds
    /// no copy), each through <see cref="Service_LoginPro"/>; a failure gives false and the reason.
    /// </summary>
    public static class ProLoginHelper
    {
        /// <summary>
        /// Reads the user's details into <see cref="AdvanceTBGlobalInfo.gUser"/> (not yet signed in:
        /// the caller checks the password and sets IsLogin).
        /// </summary>
        public static bool GetUserDetail(string userKey, string loginName, string certDogNum, ref string message)
        {
            Service_LoginPro service = new Service_LoginPro(new Dictionary<string, object>());
            TBTool_User user = service.GetUserDetail(userKey, loginName, certDogNum);
            if (user == null)
            {
                message = service.ExceptionInfo;
                return false;
            }
            AdvanceTBGlobalInfo.gUser = user;
            return true;
        }

        public static bool CheckLoginStatus(string userKey, ref string lineStatus, ref string statusCode)
        {
            return new Service_LoginPro(new Dictionary<string, object>()).CheckLoginStatus(userKey, ref lineStatus, ref statusCode);
        }

        public static bool RecordUserLoginTime(string userKey, ref string message, ref string status)
        {
            return new Service_LoginPro(new Dictionary<string, object>()).RecordUserLoginTime(userKey, ref message, ref status);
        }

        /// <summary>Logs the user out on the server and here.</summary>
        public static bool UserLogout(string userGuid, ref string message)
        {
            if (!new Service_LoginPro(new Dictionary<string, object>()).UserLogout(userGuid, ref message))
            {
                return false;
            }
            AdvanceTBGlobalInfo.gUser.IsLogin = false;
            return true;
        }
    }
}
