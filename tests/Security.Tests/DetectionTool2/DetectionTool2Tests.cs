using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DetectionTool2.Forms;
using MessageObject;
using Newtonsoft.Json.Linq;
using Security.Tests.CommunicationUnitsTests;
using Xunit;

namespace Security.Tests.DetectionTool2Tests
{
    /// <summary>
    /// Runs DetectionTool2 (016) and SignCheckApp (012) code inside a sandbox whose settings are
    /// those of the program's App.config, windows on an STA thread of that domain.
    /// </summary>
    public class DetectionToolRunner : MarshalByRefObject
    {
        private static readonly BindingFlags Private = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic;

        private static T OnSta<T>(Func<T> body)
        {
            T result = default(T);
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                try { result = body(); }
                catch (Exception ex) { failure = ex; }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            if (failure != null)
            {
                throw new Exception(failure.ToString());
            }
            return result;
        }

        /// <summary>
        /// The result line and action button after frmMain judges each set of results in turn
        /// (one window per process: it hosts the IPC channel).
        /// </summary>
        public string[] JudgeResults(string[] keys, string[][] resultSets)
        {
            return OnSta(() =>
            {
                DetectionContext.Instance.PRODUCT_NAME_EN = "dt2test" + Guid.NewGuid().ToString("N").Substring(0, 8);
                List<string> seen = new List<string>();
                using (frmMain form = new frmMain("test"))
                {
                    var messages = (Dictionary<string, IpcMsg>)typeof(frmMain).GetField("ResultMessages", Private).GetValue(form);
                    foreach (string[] results in resultSets)
                    {
                        messages.Clear();
                        for (int i = 0; i < keys.Length; i++)
                        {
                            messages[keys[i]] = new IpcMsg { msgHead = "DoCheckAction", msgType = "Check", rtnResut = results[i], rtnMsg = keys[i] };
                        }
                        // KillSignPage reads the name of every process: one that exits during the scan
                        // throws (a race with the machine's other processes), so the step is retried.
                        for (int attempt = 0; ; attempt++)
                        {
                            try { typeof(frmMain).GetMethod("EvaluateCheckResults", Private).Invoke(form, null); break; }
                            catch (TargetInvocationException ex) when (attempt < 4 && ex.InnerException is InvalidOperationException) { }
                        }
                        seen.Add(Field<Label>(form, "statusLabel").Text);
                        seen.Add(Field<Button>(form, "actionButton").Text);
                    }
                }
                return seen.ToArray();
            });
        }

        /// <summary>
        /// frmMain judges a run in which every check passed, with the renewal setting given: the
        /// windows it opens (each closed as it appears; one window per process).
        /// </summary>
        public string[] JudgeAllPassedWithRenewal(string renewCertUrl)
        {
            return OnSta(() =>
            {
                DetectionContext.Instance.PRODUCT_NAME_EN = "dt2test" + Guid.NewGuid().ToString("N").Substring(0, 8);
                DetectionContext.Instance.BZTRenewCertUrl = renewCertUrl;
                List<string> opened = new List<string>();
                using (frmMain form = new frmMain("test"))
                using (System.Windows.Forms.Timer closer = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    closer.Tick += (sender, e) =>
                    {
                        foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToArray())
                        {
                            opened.Add(open.GetType().FullName);
                            open.Close();
                        }
                    };
                    closer.Start();
                    var messages = (Dictionary<string, IpcMsg>)typeof(frmMain).GetField("ResultMessages", Private).GetValue(form);
                    messages["IECheck"] = new IpcMsg { msgHead = "DoCheckAction", msgType = "Check", rtnResut = "0", rtnMsg = "IECheck" };
                    for (int attempt = 0; ; attempt++)
                    {
                        try { typeof(frmMain).GetMethod("EvaluateCheckResults", Private).Invoke(form, null); break; }
                        catch (TargetInvocationException ex) when (attempt < 4 && ex.InnerException is InvalidOperationException) { }
                    }
                }
                return opened.ToArray();
            });
        }

        /// <summary>
        /// frmMain shows the worker's messages one by one as its listen loop posts them, then
        /// judges them: each row's name and state, then the result line.
        /// </summary>
        public string[] ShowWorkerResults(string[] keys, IpcMsg[] results)
        {
            return OnSta(() =>
            {
                DetectionContext.Instance.PRODUCT_NAME_EN = "dt2test" + Guid.NewGuid().ToString("N").Substring(0, 8);
                List<string> seen = new List<string>();
                using (frmMain form = new frmMain("test"))
                {
                    MethodInfo show = typeof(frmMain).GetMethod("ShowCheckResult", Private);
                    for (int i = 0; i < keys.Length; i++)
                    {
                        show.Invoke(form, new object[] { new KeyValuePair<string, IpcMsg>(keys[i], results[i]) });
                    }
                    foreach (Control control in Field<Control>(form, "OptionsPanel").Controls)
                    {
                        var row = control as DetectionTool2.UiLibrary.CheckOrFixUserControls;
                        if (row != null)
                        {
                            seen.Add(row.CheckName + ":" + row.CheckJobStatus + (row.ismanualcheck ? ":修复" : ""));
                        }
                    }
                    for (int attempt = 0; ; attempt++)
                    {
                        try { typeof(frmMain).GetMethod("EvaluateCheckResults", Private).Invoke(form, null); break; }
                        catch (TargetInvocationException ex) when (attempt < 4 && ex.InnerException is InvalidOperationException) { }
                    }
                    seen.Add(Field<Label>(form, "statusLabel").Text);
                }
                return seen.ToArray();
            });
        }

        /// <summary>Opens frmMain with the product name given; the exception it throws, or "".</summary>
        public string OpenMainWindow(string productName)
        {
            return OnSta(() =>
            {
                DetectionContext.Instance.PRODUCT_NAME_EN = productName;
                try
                {
                    using (new frmMain("test"))
                    {
                        return "";
                    }
                }
                catch (Exception ex)
                {
                    return ex.GetType().Name;
                }
            });
        }

        /// <summary>Where frmMain places the navigation icons that isHiddenNav lists (offsets from picline).</summary>
        public int[] NavigationOffsets(string[] icons)
        {
            return OnSta(() =>
            {
                DetectionContext.Instance.PRODUCT_NAME_EN = "dt2test" + Guid.NewGuid().ToString("N").Substring(0, 8);
                using (frmMain form = new frmMain("test"))
                {
                    Control line = Field<Control>(form, "picline");
                    List<int> offsets = new List<int>();
                    foreach (string icon in icons)
                    {
                        Control pic = form.Controls.Find("pic_" + icon, true)[0];
                        Control name = form.Controls.Find("pic_" + icon + "_Name", true)[0];
                        offsets.AddRange(new[] { pic.Left - line.Left, pic.Top - line.Top, name.Left + name.Width - line.Left, name.Top - line.Top });
                    }
                    return offsets.ToArray();
                }
            });
        }

        /// <summary>Sends the check results through EnvironmentReporter, as frmMain does after a check.</summary>
        public void QueueReport(Dictionary<string, IpcMsg> results)
        {
            Type reporter = typeof(frmMain).Assembly.GetType("EnvironmentCheck.EnvironmentReporter");
            reporter.GetMethod("QueueReport").Invoke(null, new object[] { results });
        }

        /// <summary>SignCheckApp's ReadConfigure, then the settings it filled.</summary>
        public string[] ReadSignPageConfiguration()
        {
            Type startup = Type.GetType("SignCheckApp.Startup, SignCheckApp");
            try
            {
                startup.GetMethod("ReadConfigure", Private).Invoke(null, null);
            }
            catch (TargetInvocationException ex)
            {
                throw new Exception(ex.InnerException.GetType().Name);
            }
            DetectionContext c = DetectionContext.Instance;
            return new[] { c.CAType, c.SignatureName, c.Login_Url, string.Join(",", c.TrueWebAddress), string.Join(",", c.Versions.Select(v => v.Key + "=" + v.Value)), c.DeviceNum };
        }

        /// <summary>SignCheckApp's Main with no argument; the window it opens is read and closed.</summary>
        public string[] RunSignPage()
        {
            return OnSta(() =>
            {
                List<string> seen = new List<string>();
                Application.Idle += (sender, e) =>
                {
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        seen.Add(form.GetType().FullName);
                        seen.Add(form.Text);
                        seen.Add(Thread.CurrentThread.CurrentUICulture.Name);
                        form.Close();
                    }
                };
                Type.GetType("SignCheckApp.Startup, SignCheckApp").GetMethod("Main", Private).Invoke(null, new object[] { new string[0] });
                return seen.ToArray();
            });
        }

        /// <summary>
        /// ShowADPic as the home window builds it: the pictures it took (file=link), its
        /// indicator count and the size of the picture shown.
        /// </summary>
        public string[] ShowAdPictures()
        {
            return OnSta(() =>
            {
                using (var ad = new DetectionTool2.UiLibrary.ShowADPic())
                {
                    string[] paths = Field<string[]>(ad, "_imagePaths");
                    var links = Field<Dictionary<int, string>>(ad, "_imageUrls");
                    List<string> seen = paths.Select((path, i) => Path.GetFileName(path) + "=" + links[i]).OrderBy(x => x).ToList();
                    seen.Add(Field<List<PictureBox>>(ad, "_indicatorPictureBoxes").Count.ToString());
                    System.Drawing.Image shown = Field<PictureBox>(ad, "resultPicbox").Image;
                    seen.Add(shown.Width + "x" + shown.Height);
                    return seen.ToArray();
                }
            });
        }

        public string StartupPath()
        {
            return Application.StartupPath;
        }

        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, Private).GetValue(owner);
        }
    }

    public class DetectionTool2Tests
    {
        private static Dictionary<string, string> WindowSettings(string hiddenNav)
        {
            return new Dictionary<string, string> { { "isHiddenNav", hiddenNav }, { "flag", "" }, { "Language", "zh-CN" } };
        }

        [Fact]
        public void The_main_window_offers_the_repair_when_a_check_fails_and_a_new_check_when_all_pass()
        {
            using (var sandbox = new Sandbox<DetectionToolRunner>(WindowSettings("0")))
            {
                string[] shown = sandbox.Runner.JudgeResults(new[] { "IECheck", "SSLCheck" }, new[] { new[] { "0", "1" }, new[] { "0", "0" } });

                Assert.Equal(new[] { "检测不通过", "一键修复", "检测不通过", "再试一次" }, shown);
            }
        }

        // The renewal page's token comes from an address that is a hidden string (StringLookup
        // 26948/27122), so the page opens and stays empty; that it opens is the window's rule.
        [Fact]
        public void The_main_window_opens_the_certificate_renewal_page_when_all_checks_pass_and_a_renewal_address_is_set()
        {
            using (var sandbox = new Sandbox<DetectionToolRunner>(WindowSettings("0")))
            {
                Assert.Contains("DetectionTool2.Forms.RenewCertMsgWeb", sandbox.Runner.JudgeAllPassedWithRenewal("http://127.0.0.1:1/renew/@app@secret@unit"));
            }
        }

        // frmMain can't start the worker itself (IPCHelper's file name, the run's method name and
        // the queue's address are hidden strings): the test's listener runs 011 and hands its
        // messages to the window as its listen loop does.
        [Fact]
        public void The_main_window_shows_each_result_the_worker_sends_and_offers_repair_of_the_failed()
        {
            var messages = Security.Tests.IPCCheckServerTests.CheckWorker.Run("DoEnvironmentRepair");
            using (var sandbox = new Sandbox<DetectionToolRunner>(WindowSettings("0")))
            {
                string[] shown = sandbox.Runner.ShowWorkerResults(messages.Select(m => m.Key).ToArray(), messages.Select(m => m.Value).ToArray());

                Assert.Equal(new[] { "CheckFirewall:Failed:修复", "CheckHttpsUrl:Failed:修复", "CheckNetworkUrl:Failed:修复", "End:Passed", "检测不通过" }, shown);
            }
        }

        // The queue's port is the product name: without one the window refuses to open.
        [Fact]
        public void The_main_window_does_not_open_without_a_product_name_to_host_its_queue_on()
        {
            using (var sandbox = new Sandbox<DetectionToolRunner>(WindowSettings("0")))
            {
                Assert.Equal("DeException", sandbox.Runner.OpenMainWindow(""));
                Assert.Equal("", sandbox.Runner.OpenMainWindow("dt2test" + Guid.NewGuid().ToString("N").Substring(0, 8)));
            }
        }

        [Fact]
        public void The_navigation_icons_listed_in_isHiddenNav_are_laid_out_by_their_count()
        {
            using (var sandbox = new Sandbox<DetectionToolRunner>(WindowSettings("1;3;")))
            {
                // Two icons: offsets (80,8) and (15,87); each name label ends at its icon's left
                // edge, 7 pixels below its top.
                Assert.Equal(new[] { 80, 8, 80, 15, 15, 87, 15, 94 }, sandbox.Runner.NavigationOffsets(new[] { "1", "3" }));
            }
        }

        [Fact]
        public void A_report_missing_a_check_result_still_reaches_the_counter_service_with_its_stack_trace()
        {
            using (var server = new CertServiceStandIn())
            using (var sandbox = new Sandbox<DetectionToolRunner>(server.Settings()))
            {
                sandbox.Runner.QueueReport(new Dictionary<string, IpcMsg>());
                for (int i = 0; i < 100 && server.ReportSignatureValid.Count == 0; i++)
                {
                    Thread.Sleep(100);
                }

                JObject report = Assert.Single(server.Reports);
                Assert.True(server.ReportSignatureValid[0]);
                Assert.Contains("EnvironmentReporter.SendReport", (string)report["Control"]["StatusCode"]);
            }
        }

        [Fact]
        public void The_mobile_certificate_login_draws_its_qr_code_and_none_for_a_code_too_long()
        {
            int[] drawn = null;
            bool tooLongGivesNone = false;
            Security.Tests.ZaldaLioCommon.TestSupport.RunOnSta(() =>
            {
                using (CAExistForm2 form = new CAExistForm2())
                {
                    MethodInfo create = typeof(CAExistForm2).GetMethod("CreateQrCode", BindingFlags.Instance | BindingFlags.NonPublic);
                    using (var qr = (System.Drawing.Bitmap)create.Invoke(form, new object[] { "qrcodeid-1" }))
                    {
                        // Version 1 (21 modules) at 5 pixels a module: the finder pattern's dark
                        // corner, then its light separator 7 modules in.
                        drawn = new[] { qr.Width, qr.Height, qr.GetPixel(0, 0).R, qr.GetPixel(7 * 5 + 2, 2).R };
                    }
                    tooLongGivesNone = create.Invoke(form, new object[] { new string('x', 4000) }) == null;
                }
            });

            Assert.Equal(new[] { 105, 105, 0, 255 }, drawn);
            Assert.True(tooLongGivesNone);
        }

        // The pictures come from ShowADPic\image_urls.json in the start folder (the test host's):
        // only the files it lists, each with its link, one indicator each.
        [Fact]
        public void The_ad_pictures_are_the_files_image_urls_json_lists_with_their_links()
        {
            using (var sandbox = new Sandbox<DetectionToolRunner>(WindowSettings("0")))
            {
                string folder = Path.Combine(sandbox.Runner.StartupPath(), "ShowADPic");
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
                Directory.CreateDirectory(folder);
                try
                {
                    foreach (var picture in new[] { new { Name = "a.png", Width = 7 }, new { Name = "b.png", Width = 7 }, new { Name = "c.png", Width = 9 } })
                    {
                        using (var bitmap = new System.Drawing.Bitmap(picture.Width, 5))
                        {
                            bitmap.Save(Path.Combine(folder, picture.Name), System.Drawing.Imaging.ImageFormat.Png);
                        }
                    }
                    File.WriteAllText(Path.Combine(folder, "image_urls.json"), "{\"a.png\":\"http://127.0.0.1/a\",\"b.png\":\"http://127.0.0.1/b\"}");

                    Assert.Equal(new[] { "a.png=http://127.0.0.1/a", "b.png=http://127.0.0.1/b", "2", "7x5" }, sandbox.Runner.ShowAdPictures());
                }
                finally
                {
                    Directory.Delete(folder, true);
                }
            }
        }

        // The minimized start runs the main window through Launcher.ToolLauncher's context: the
        // window is shown, minimized, and closing it ends the message loop (else the give-up
        // timer does).
        [Fact]
        public void The_minimized_start_shows_its_window_and_ends_when_it_is_closed()
        {
            List<string> seen = new List<string>();
            Security.Tests.ZaldaLioCommon.TestSupport.RunOnSta(() =>
            {
                Type context = typeof(frmMain).Assembly.GetType("Launcher.ToolLauncher+MinimizedFormContext");
                using (Form form = new Form())
                using (System.Windows.Forms.Timer giveUp = new System.Windows.Forms.Timer { Interval = 5000 })
                {
                    form.Shown += (sender, e) => { seen.Add(form.WindowState.ToString()); form.Close(); };
                    giveUp.Tick += (sender, e) => { seen.Add("gave up"); Application.ExitThread(); };
                    giveUp.Start();
                    Application.Run((ApplicationContext)Activator.CreateInstance(context, form));
                }
            });

            Assert.Equal(new[] { "Minimized" }, seen);
        }

        [Fact]
        public void The_sign_page_opens_its_window_from_the_shipped_ini()
        {
            string shipped = Path.Combine(Security.Tests.IPCCheckServerTests.CheckWorker.OutDir, "..", "DetectionTool2", "Config.ini");
            using (var sandbox = new Sandbox<DetectionToolRunner>(new Dictionary<string, string> { { "MessageObject.ConfigIni", Path.GetFullPath(shipped) } }))
            {
                Assert.Equal(new[] { "ShowSignPage.Form1", "SignCheckApp", "zh-CN" }, sandbox.Runner.RunSignPage());
            }
        }

        [Fact]
        public void The_sign_page_reads_its_settings_from_the_checkers_ini()
        {
            string ini = Path.Combine(Path.GetTempPath(), "signpage-" + Guid.NewGuid().ToString("N") + ".ini");
            File.WriteAllLines(ini, new[]
            {
                "[Setup]", "CAType=7", "KeyType=2", "CSPName=CSP", "PersonalCA=1", "sAddress=s", "lAddress=l",
                "DriverVersions=drv.exe", "ControlType=1", "RegisterKey=rk",
                "[ServerAddress]", "127.0.0.1=1", "localhost=1",
                "[Login]", "URL=http://127.0.0.1/login",
                "[INIT_DATA]", "IE=1",
                "[SignCtrl]", "Name=SignCtrl",
                "[SignCtrlWindow]", "v1=Sign 1.0",
            });
            try
            {
                using (var sandbox = new Sandbox<DetectionToolRunner>(new Dictionary<string, string> { { "MessageObject.ConfigIni", ini } }))
                {
                    Assert.Equal(new[] { "7", "SignCtrl", "http://127.0.0.1/login", "127.0.0.1,localhost", "v1=Sign 1.0", "" }, sandbox.Runner.ReadSignPageConfiguration());
                }
                // A key the file lacks stops the start (GetValue gives null).
                File.WriteAllLines(ini, File.ReadAllLines(ini).Where(line => !line.StartsWith("RegisterKey")).ToArray());
                using (var sandbox = new Sandbox<DetectionToolRunner>(new Dictionary<string, string> { { "MessageObject.ConfigIni", ini } }))
                {
                    Exception ex = Assert.ThrowsAny<Exception>(() => sandbox.Runner.ReadSignPageConfiguration());
                    Assert.Contains("NullReferenceException", ex.Message);
                }
            }
            finally
            {
                File.Delete(ini);
            }
        }
    }
}
