using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Alvorio.CommonUI.Forms;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RalreMex.Forms.Common;
using Security.Tests.AlvorioXSDHelper;
using Xunit;

namespace Security.Tests.RalreMexFormsCommon
{
    /// <summary>The bid-checking tool's home window.</summary>
    [Collection("Alvorio engine")]
    public class BaseFormTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
        private readonly List<string> seen = new List<string>();

        public BaseFormTests()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            string url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            // The tool's settings (RalreMex/App.config) with its servers on this stand-in.
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings>"
                + "<add key=\"CityName\" value=\"南京\" /><add key=\"AreaName\" value=\"南京市\" />"
                + "<add key=\"SoftwareVersion\" value=\"1.00.18\" /><add key=\"RestUrl\" value=\"" + url + "\" />"
                + "<add key=\"SystemHelper.NetWorkHosts\" value=\"127.0.0.1\" /><add key=\"SystemHelper.IPLookupUrl\" value=\"" + url + "ip\" />"
                + "<add key=\"SysManage.NetWorkHosts\" value=\"127.0.0.1\" /><add key=\"Version\" value=\"1.00.18\" />"
                + "</appSettings></configuration>");
        }

        public void Dispose()
        {
            listener.Close();
            File.Delete(config);
        }

        /// <summary>
        /// The IP lookup page, the time stamp and the init service, which decrypts the request and
        /// answers the 清标 areas of the user it names (南京 for any user).
        /// </summary>
        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string path = ctx.Request.Url.AbsolutePath;
                lock (seen) seen.Add(path);
                string answer;
                if (path == "/ip")
                {
                    answer = "您的IP地址是：[" + ctx.Request.RemoteEndPoint.Address + " 本机]";
                }
                else if (path.EndsWith("/CA/GetCurrentTimeStampFormTool"))
                {
                    answer = ((long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds).ToString();
                }
                else
                {
                    JObject request = JObject.Parse(TripleDES.DES3Decrypt(Convert.FromBase64String(body), TripleDES.GetSK192()));
                    string user = (string)request["paramsJSon"]["user_guid"];
                    object value = path.EndsWith("/ZRPB-GetVersionInfo") && !string.IsNullOrEmpty(user)
                        ? (object)new { QingBiaoInfo = JsonConvert.SerializeObject(new[] { new { AreaCode = "320100", CityCode = "320100", IsAnBiao = "1", IsBPHBJ = "0" } }) }
                        : new { };
                    answer = JsonConvert.SerializeObject(new
                    {
                        status = new { error = "0", reason = "" },
                        returnStr = new { resultCode = "0", returnValue = "" },
                        returnValue = value,
                    });
                }
                byte[] bytes = Encoding.UTF8.GetBytes(answer);
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        /// <summary>
        /// Opens the home window as RalreMex.exe does, lets its start-up checks run, then clicks the
        /// named tiles (left button). Every message or confirm box that comes up is recorded and
        /// answered with its first button (confirms: cancel). Returns the title, the licence set picked
        /// and the boxes, one per line.
        /// </summary>
        public static string OpenAndClick(string[] tiles)
        {
            List<string> boxes = new List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().ToList())
                    {
                        if (box is MessageForm message)
                        {
                            boxes.Add(message.Message);
                            box.Close();
                        }
                        else if (box is ConfirmDialogForm confirm)
                        {
                            boxes.Add("? " + confirm.Message);
                            confirm.DialogResult = DialogResult.Cancel;
                        }
                        else if (box.GetType().FullName == "System.Windows.Forms.MessageBox+MessageBoxForm")
                        {
                            // Mono's MessageBox.Show window.
                            boxes.Add("! " + box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box));
                            box.Close();
                        }
                    }
                };
                timer.Start();
                using (BaseForm form = new BaseForm())
                {
                    form.Show();
                    // BaseForm_Shown waits a second, then checks the six licences of the dongle.
                    DateTime until = DateTime.Now.AddSeconds(4);
                    while (DateTime.Now < until)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    string start = string.Join("\n", boxes);
                    boxes.Clear();
                    List<string> lines = new List<string>
                    {
                        form.Controls.Find("lblTitle", true)[0].Text,
                        GlobalQingBiao.gSet.LicenseID.CityCode + "/" + GlobalQingBiao.gSet.LicenseID.QingBiaoServiceCode,
                        start,
                    };
                    foreach (string tile in tiles)
                    {
                        typeof(BaseForm).GetMethod(tile + "_MouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                            .Invoke(form, new object[] { form, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0) });
                        lines.Add(tile + ": " + string.Join(" | ", boxes));
                        boxes.Clear();
                    }
                    form.Close();
                    return string.Join("\n", lines);
                }
            }
        }

        [Fact]
        public void The_home_window_opens_on_the_Jiangsu_area_with_the_licences_of_its_city_and_no_dongle_grants_any()
        {
            string[] shown = ((string)InProgramFolder.RunWithConfig(config, GetType(), nameof(OpenAndClick), (object)new string[0])).Split('\n');

            Assert.Equal("江苏建造验评–南京检测软件", shown[0]);
            // The area list (QingBiaoAreas.xml) names 南京 320100; the init service's project of that
            // area picks the licence set by the first two digits of its city code.
            Assert.Equal("320100/3201", shown[1]);
            Assert.Equal("安全：加密锁无效，无法使用加密锁中未设置该功能：3202<br/>散粮加密锁无效，无法使用加密锁中未设置该功能：3203<br/>"
                + "基础加密锁无效，无法使用加密锁中未设置该功能：3204<br/>监理加密锁无效，无法使用加密锁中未设置该功能：3205<br/>"
                + "青博加密锁无效，无法使用加密锁中未设置该功能：3201<br/>程序库加密锁无效，无法使用加密锁中未设置该功能：3206<br/>", shown[2]);
            Assert.Contains("/pingbiao/zrpbClientIn.ashx/ZRPB-GetVersionInfo", seen);
        }

        [Fact]
        public void Each_dongle_checked_tile_refuses_with_the_code_s_own_message()
        {
            string[] shown = ((string)InProgramFolder.RunWithConfig(config, GetType(), nameof(OpenAndClick),
                (object)new[] { "lblBSJC", "lblABYH", "lblCXK" })).Split('\n');

            // 编审检测: the licence check's message, then the tile's own.
            Assert.Equal("lblBSJC: 未检测到加密锁或加密锁中未设置该功能！ | 您没有此模块的使用权限！", shown[3]);
            // 安标优化: four silent checks, then the tile's message.
            Assert.Equal("lblABYH: 您没有此模块的使用权限(加密锁权限错误)！", shown[4]);
            // 程序库: the licence check's message; CZConsole.exe is not started.
            Assert.Equal("lblCXK: 未检测到加密锁或加密锁中未设置该功能！", shown[5]);
        }

        [Fact]
        public void The_tiles_of_outside_tools_that_are_not_installed_offer_their_download()
        {
            string[] shown = ((string)InProgramFolder.RunWithConfig(config, GetType(), nameof(OpenAndClick),
                (object)new[] { "lblBSZZ", "lblSWB" })).Split('\n');

            // No registry entry names BSZP.exe, CSBJC.exe or QB-PMAJChecker.exe; the offer is declined.
            Assert.Equal("lblBSZZ: ? 您还没有安装报审组配助手，是否立即下载安装？", shown[3]);
            Assert.Equal("lblSWB: ? 您还没有安装市城建围标围串检查软件，是否立即下载安装？", shown[4]);
        }

        [Fact]
        public void The_update_button_asks_for_the_updater_beside_the_program()
        {
            string[] shown = ((string)InProgramFolder.RunWithConfig(config, GetType(), nameof(OpenAndClick),
                (object)new[] { "btnUpdate" })).Split('\n');

            // The network probe answers (127.0.0.1); the test host's folder holds no update.exe.
            Assert.Equal("btnUpdate: ! 在程序目录下缺少升级所需要的文件update.exe", shown[3]);
        }

        [Fact]
        public void Without_the_init_service_the_project_list_is_unset_and_the_constructor_throws()
        {
            // Fails the test instead of hanging it if a message box comes up.
            string shown = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 200 })
            {
                timer.Tick += (s, e) =>
                {
                    MessageForm box = Application.OpenForms.OfType<MessageForm>().FirstOrDefault();
                    if (box == null) return;
                    shown = box.Message;
                    box.Close();
                };
                timer.Start();

                // The tests' own settings answer as a machine with no network: InitQingBiao succeeds
                // and loads the licences, the Jiangsu area list is read, but the project list, which
                // only the init service fills, stays null and the lookup in it throws before any
                // licence is picked.
                ArgumentNullException ex = Assert.Throws<ArgumentNullException>(() => new BaseForm());
                Assert.Contains("BaseForm..ctor", ex.StackTrace);
            }
            Assert.Null(shown);
            Assert.NotEmpty(GlobalQingBiao.gSet.listLicenseID);
            Assert.Equal("南京市", GlobalQingBiao.gSet.Instance.AreasInfo.Single().AreaSmallName);
            Assert.Null(GlobalQingBiao.gInfo.listQingBiaoInfo);
            Assert.Null(GlobalQingBiao.gSet.LicenseID);
        }
    }
}
