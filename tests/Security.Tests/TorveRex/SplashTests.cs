using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using TorveRex;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.EntityPro;
using Xunit;
using ZaldaLio.Common;

namespace Security.Tests.TorveRexPart
{
    /// <summary>
    /// The splash (026's frmScreen) made as Program.Main makes it, in the start folder beside the
    /// tests (the shipped region database, Config\Screen.jpg, Global\Login.ini): its automatic login
    /// against the stand-in login server, and the licence check the main window repeats.
    /// </summary>
    public class SplashTests : IDisposable
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        private readonly string iniPath = AppDomain.CurrentDomain.BaseDirectory + "Global\\Login.ini";
        private readonly string saved;

        /// <summary>The splash with its login step reachable.</summary>
        private class Splash : frmScreen
        {
            public void AutoLogin() { DoAutoLogin(); }
        }

        /// <summary>The messages MsgBox shows (in test mode it writes them to the trace).</summary>
        private class Messages : TraceListener
        {
            public readonly List<string> Lines = new List<string>();
            public override void Write(string message) { }
            public override void WriteLine(string message) { Lines.Add(message); }
        }

        public SplashTests()
        {
            Security.Tests.ZaldaLioCommon.TestSupport.UseClientConfiguration();
            TBContext.Instance.IsMock = true;
            TBContext.Instance.BinPath = Bin;
            saved = File.Exists(iniPath) ? File.ReadAllText(iniPath) : null;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(iniPath)));
        }

        public void Dispose()
        {
            if (saved == null) File.Delete(iniPath); else File.WriteAllText(iniPath, saved);
        }

        private static TBTool_User SignIn()
        {
            AdvanceTBGlobalInfo.InitAdvTBGlobalInfo();
            TBTool_User user = null;
            Security.Tests.ZaldaLioCommon.TestSupport.RunOnSta(() =>
            {
                using (Splash splash = new Splash())
                {
                    splash.TBContext = TBContext.Instance;
                    splash.AutoLogin();
                }
                user = AdvanceTBGlobalInfo.gUser;
            });
            return user;
        }

        [Fact]
        public void The_automatic_login_asks_the_login_server_and_signs_in_only_with_the_users_password()
        {
            string content = "{\"XZQHDM\":\"" + LoginServer.Region + "\",\"LoginName\":\"" + LoginServer.LoginName + "\",\"PassWord\":\"{0}\"}";
            using (LoginServer server = new LoginServer())
            {
                File.WriteAllText(iniPath, "[Global]\r\nAutoLogin=0\r\nAutoLoginContent=" + content.Replace("{0}", LoginServer.Password) + "\r\n");
                TBTool_User user = SignIn();
                Assert.True(user.IsLogin);
                Assert.Equal(LoginServer.UserGuid, user.UserGuid);
                Assert.Contains(server.Requests, r => r.StartsWith("GetUserDetail ") && r.Contains(LoginServer.LoginName));

                // A wrong password: the server knows the user, the splash refuses him (silently, as written).
                File.WriteAllText(iniPath, "[Global]\r\nAutoLogin=0\r\nAutoLoginContent=" + content.Replace("{0}", "wrong") + "\r\n");
                user = SignIn();
                Assert.False(user.IsLogin);
            }
        }

        [Fact]
        public void Without_a_licence_or_a_dongle_the_software_check_refuses_with_the_licence_tip()
        {
            Messages messages = new Messages();
            Trace.Listeners.Add(messages);
            MsgBox.ZaldaLioMock = true;
            try
            {
                MethodInfo checkSoft = typeof(frmScreen).GetMethod("CheckSoft", BindingFlags.NonPublic | BindingFlags.Static);
                Assert.False((bool)checkSoft.Invoke(null, new object[] { true, TBContext.Instance }));
                Assert.Contains(TBContext.Instance.GetTips(), messages.Lines);
                Assert.Equal("", TBContext.Instance.DogNum);
            }
            finally
            {
                MsgBox.ZaldaLioMock = false;
                Trace.Listeners.Remove(messages);
            }
        }
    }
}
