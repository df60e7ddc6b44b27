using System;
using System.IO;
using TorveRex.Bizlogic.EntityPro;
using TorveRex.Bizlogic.Helper;
using Xunit;

namespace Security.Tests.TorveRexPart
{
    /// <summary>The user kept from the last login (Global\Login.ini), which the splash signs in with.</summary>
    public class CacheUserTests : IDisposable
    {
        private readonly string iniPath = AppDomain.CurrentDomain.BaseDirectory + "Global\\Login.ini";
        private readonly string saved;

        public CacheUserTests()
        {
            saved = File.Exists(iniPath) ? File.ReadAllText(iniPath) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(iniPath)));
        }

        public void Dispose()
        {
            if (saved == null) File.Delete(iniPath); else File.WriteAllText(iniPath, saved);
        }

        [Fact]
        public void The_kept_user_is_signed_in_until_it_is_cleared()
        {
            File.WriteAllText(iniPath, "[Global]\r\nAutoLogin=1\r\n[CacheUser]\r\nUser={\"UserGuid\":\"u-1\",\"Phone\":\"13800000001\",\"IsVip\":true}\r\n");
            AdvanceTBGlobalInfo.InitAdvTBGlobalInfo();

            Assert.True(CacheUserHelper.GetCacheUserInfo());
            Assert.Equal("u-1", AdvanceTBGlobalInfo.gUser.UserGuid);
            Assert.True(AdvanceTBGlobalInfo.gUser.IsLogin);

            CacheUserHelper.ClearCacheUser();
            AdvanceTBGlobalInfo.InitAdvTBGlobalInfo();
            Assert.False(CacheUserHelper.GetCacheUserInfo());
            Assert.False(AdvanceTBGlobalInfo.gUser.IsLogin);
            Assert.Equal("1", RWIniHelper.ReadValue("Global", "AutoLogin", iniPath));
        }
    }
}
