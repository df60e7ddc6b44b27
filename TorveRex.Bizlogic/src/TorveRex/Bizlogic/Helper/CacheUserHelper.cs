using System;
using Newtonsoft.Json;
using TorveRex.Bizlogic.EntityPro;

namespace TorveRex.Bizlogic.Helper
{
    /// <summary>
    /// The user kept from the last login (written for the build: 026 reads and clears it, the first
    /// commit holds no copy). It stands in Global\Login.ini, section "CacheUser", entry "User", as the
    /// user's JSON; the splash signs in with it when BasicDB.IsUseCacheInfo is on.
    /// </summary>
    public static class CacheUserHelper
    {
        private static string IniPath
        {
            get { return AppDomain.CurrentDomain.BaseDirectory + "Global\\Login.ini"; }
        }

        /// <summary>Takes the kept user as <see cref="AdvanceTBGlobalInfo.gUser"/>; false when none is kept.</summary>
        public static bool GetCacheUserInfo()
        {
            string json = RWIniHelper.ReadAllValue("CacheUser", "User", IniPath);
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }
            TBTool_User user;
            try
            {
                user = JsonConvert.DeserializeObject<TBTool_User>(json);
            }
            catch (JsonException)
            {
                return false;
            }
            if (user == null || string.IsNullOrEmpty(user.UserGuid))
            {
                return false;
            }
            user.IsLogin = true;
            AdvanceTBGlobalInfo.gUser = user;
            return true;
        }

        /// <summary>Forgets the kept user.</summary>
        public static void ClearCacheUser()
        {
            if (System.IO.File.Exists(IniPath))
            {
                RWIniHelper.WriteValue("CacheUser", "User", "", IniPath);
            }
        }
    }
}
