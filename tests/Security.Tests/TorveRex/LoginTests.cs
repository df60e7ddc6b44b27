using System.Linq;
using TorveRex.Bizlogic.EntityPro;
using TorveRex.Bizlogic.Helper;
using Xunit;

namespace Security.Tests.TorveRexPart
{
    /// <summary>The Pro edition's login steps (ProLoginHelper / Service_LoginPro) against the stand-in login server.</summary>
    public class LoginTests
    {
        public LoginTests()
        {
            // LoginProUrl comes from the test App.config, which an earlier SOAP test may have swapped out.
            Security.Tests.ZaldaLioCommon.TestSupport.UseClientConfiguration();
        }

        [Fact]
        public void GetUserDetail_reads_the_user_the_server_knows_without_signing_in()
        {
            AdvanceTBGlobalInfo.InitAdvTBGlobalInfo();
            using (LoginServer server = new LoginServer())
            {
                string message = "";
                Assert.True(ProLoginHelper.GetUserDetail(LoginServer.Region, LoginServer.LoginName, "", ref message));
                Assert.Equal(LoginServer.UserGuid, AdvanceTBGlobalInfo.gUser.UserGuid);
                Assert.Equal(LoginServer.Password, AdvanceTBGlobalInfo.gUser.Password);
                Assert.True(AdvanceTBGlobalInfo.gUser.IsVip);
                Assert.False(AdvanceTBGlobalInfo.gUser.IsLogin);
                Assert.StartsWith("GetUserDetail ", server.Requests.Single());
            }
        }

        [Fact]
        public void GetUserDetail_of_an_unknown_user_fails_with_the_servers_reason_and_keeps_the_user()
        {
            AdvanceTBGlobalInfo.InitAdvTBGlobalInfo();
            TBTool_User before = AdvanceTBGlobalInfo.gUser;
            using (new LoginServer())
            {
                string message = "";
                Assert.False(ProLoginHelper.GetUserDetail(LoginServer.Region, "13900000009", "", ref message));
                Assert.Equal("用户不存在", message);
                Assert.Same(before, AdvanceTBGlobalInfo.gUser);
            }
        }

        [Fact]
        public void GetUserDetail_without_a_server_fails_with_the_network_message()
        {
            string message = "";
            Assert.False(ProLoginHelper.GetUserDetail(LoginServer.Region, LoginServer.LoginName, "", ref message));
            Assert.StartsWith("网络连接失败", message);
        }

        [Fact]
        public void UserLogout_signs_the_user_out_only_when_the_server_agrees()
        {
            using (new LoginServer())
            {
                string message = "";
                AdvanceTBGlobalInfo.gUser = new TBTool_User { UserGuid = "someone-else", IsLogin = true };
                Assert.False(ProLoginHelper.UserLogout("someone-else", ref message));
                Assert.True(AdvanceTBGlobalInfo.gUser.IsLogin);
                Assert.Equal("用户不存在", message);

                AdvanceTBGlobalInfo.gUser = new TBTool_User { UserGuid = LoginServer.UserGuid, IsLogin = true };
                Assert.True(ProLoginHelper.UserLogout(LoginServer.UserGuid, ref message));
                Assert.False(AdvanceTBGlobalInfo.gUser.IsLogin);
            }
        }
    }
}
