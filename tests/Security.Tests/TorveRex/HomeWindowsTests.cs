using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using LorroLin;
using Security.Tests.ZaldaLioCommon;
using TorveRex;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.EntityPro;
using TorveRex.Pro.Component;
using Xunit;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;
using ZaldaLio.Common.Enum;

namespace Security.Tests.TorveRexPart
{
    /// <summary>
    /// The advanced edition's main windows, frmHomePro and frmHomeTab, made on the
    /// shipped region database (a temporary start folder, TBContext mock) and driven through their
    /// own commands, as the program's menu (MenuBar.xml in the start folder of the process) offers
    /// them; a dialog a command opens is answered as a user would, and the windows' message boxes
    /// go to the trace (MsgBox.ZaldaLioMock). The windows are not closed: closing asks to end the
    /// program, which ends the process.
    /// </summary>
    public class HomeWindowsTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "HomeWindows_" + Guid.NewGuid().ToString("N"));
        private readonly string menu = Application.StartupPath + "\\MenuBar.xml";
        private readonly string savedMenu;
        private readonly bool wasMock;
        private readonly string wasBin;
        private readonly string areaBesideHost;
        private readonly bool madeAreaBesideHost;

        public HomeWindowsTests()
        {
            TestSupport.UseClientConfiguration();
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(Path.Combine(bin, "BasicDB"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BasicDB", "ZJOpenGC.db3"), Path.Combine(bin, "BasicDB", "ZJOpenGC.db3"));
            wasMock = TBContext.Instance.IsMock;
            wasBin = TBContext.Instance.BinPath;
            TBContext.Instance.IsMock = true;
            TBContext.Instance.BinPath = bin;
            TorveRex.Bizlogic.@global.BasicDB.Instance.InitDB();
            // The region's plug-in folder beside the start folder: it defines none of the types the
            // windows ask for, so they make their own.
            Directory.CreateDirectory(Path.Combine(bin, "..", TBContext.Instance.Area ?? ""));
            // The one beside the process's start folder, where the context looks for the region's
            // ProjectFileInfo (Application.StartupPath, the test host's folder): made if missing.
            areaBesideHost = Path.Combine(Application.StartupPath, "..", TBContext.Instance.Area ?? "");
            madeAreaBesideHost = !Directory.Exists(areaBesideHost);
            Directory.CreateDirectory(areaBesideHost);
            AdvanceTBGlobalInfo.InitAdvTBGlobalInfo();
            // The advanced window's tool bar: its own commands.
            savedMenu = File.Exists(menu) ? File.ReadAllText(menu) : null;
            File.WriteAllText(menu,
                "<Root><ToolbarLMenu>" +
                "<menu ModuleName=\"关于\" ModuleCode=\"HMC_About\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"\"/>" +
                "<menu ModuleName=\"关闭项目\" ModuleCode=\"HMC_CloseProject\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"\"/>" +
                "</ToolbarLMenu></Root>", System.Text.Encoding.UTF8);
            MsgBox.ZaldaLioMock = true;
        }

        public void Dispose()
        {
            MsgBox.ZaldaLioMock = false;
            DetachWindows();
            if (savedMenu == null) File.Delete(menu); else File.WriteAllText(menu, savedMenu);
            TBContext.Instance.ProjectFileInfo.CurrentProject = null;
            TBContext.Instance.FormTypelst.Remove("TestPage");
            TBContext.Instance.IsMock = wasMock;
            TBContext.Instance.BinPath = wasBin;
            AdvanceTBGlobalInfo.InitAdvTBGlobalInfo();
            if (madeAreaBesideHost) Directory.Delete(areaBesideHost, true);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>
        /// Takes the windows the tests made (never closed: closing ends the process) off the context's
        /// events, which they join when made, so that later progress events don't go to a dead window.
        /// </summary>
        internal static void DetachWindows()
        {
            foreach (System.Reflection.FieldInfo field in typeof(TBContext).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic))
            {
                Delegate handlers = field.GetValue(TBContext.Instance) as Delegate;
                if (handlers == null) continue;
                foreach (Delegate handler in handlers.GetInvocationList())
                    if (handler.Target is System.Windows.Forms.Form)
                        handlers = Delegate.Remove(handlers, handler);
                field.SetValue(TBContext.Instance, handlers);
            }
        }

        /// <summary>A page a plug-in registers for a menu code, as the splash registers [TBUI] forms.</summary>
        public class TestPage : BaseForm
        {
        }

        /// <summary>Answers the first shown dialog of type T on a tick of the UI thread's loop.</summary>
        internal static void Answer<T>(Action<T> answer) where T : Form
        {
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                T dialog = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible);
                if (dialog == null)
                    return;
                timer.Dispose();
                answer(dialog);
            };
            timer.Start();
        }

        /// <summary>Clicks the advanced window's tool bar item of the command, as the user does.</summary>
        private static void ClickTool(frmHomePro home, string moduleCode)
        {
            object item = home.lstLToolbar.Items.Cast<object>().First(i => ((DSkin.DirectUI.DuiBaseControl)i).Tag is EpModule
                && ((EpModule)((DSkin.DirectUI.DuiBaseControl)i).Tag).ModuleCode == moduleCode);
            home.OneTool_MouseClick(item, (DSkin.DirectUI.DuiMouseEventArgs)null);
        }

        private static void LogIn(LoginForm dialog, string password)
        {
            dialog.Controls["txtRegion"].Text = LoginServer.Region;
            dialog.Controls["txtLoginName"].Text = LoginServer.LoginName;
            dialog.Controls["txtPassword"].Text = password;
            ((Button)dialog.Controls["btnOK"]).PerformClick();
        }

        [Fact]
        public void The_advanced_windows_HMC_About_opens_the_about_box_with_the_program_and_its_version()
        {
            TestSupport.RunOnSta(() =>
            {
                using (frmHomePro home = new frmHomePro(TBContext.Instance))
                {
                    string product = null, version = null;
                    EpHomeBase opener = null;
                    Answer<frmAbout>(about =>
                    {
                        product = about.Controls["lblProduct"].Text;
                        version = about.Controls["lblVersion"].Text;
                        opener = about.homeBase;
                        ((Button)about.Controls["btnOK"]).PerformClick();
                    });
                    ClickTool(home, EpModuleCode.SPM.HMC_About);
                    Assert.Same(home, opener);
                    Assert.Equal(string.IsNullOrEmpty(TBContext.Instance.BasicDB.ProjectName) ? TBContext.Instance.BasicDB.SysName : TBContext.Instance.BasicDB.ProjectName, product);
                    Assert.Equal("版本：v" + TBContext.Instance.BasicDB.BanBenHao, version);
                }
            });
        }

        [Fact]
        public void The_advanced_windows_HMC_CloseProject_closes_the_open_project()
        {
            TestSupport.RunOnSta(() =>
            {
                using (frmHomePro home = new frmHomePro(TBContext.Instance))
                {
                    // A project is open (as a region's OpenProject leaves it): the window shows its name.
                    TBContext.Instance.ProjectFileInfo.CurrentProject = new TorveRex.Bizlogic.Entities.ProjectInfor { GCMC = "某工程" };
                    TBContext.Instance.ProjectFilePathName = Path.Combine(root, "某工程.tbp");
                    TBContext.Instance.IsOpened = true;
                    ClickTool(home, EpModuleCode.SPM.HMC_CloseProject);
                    Assert.False(TBContext.Instance.IsOpened);
                    Assert.Equal("", TBContext.Instance.ProjectFilePathName);
                }
            });
        }

        [Fact]
        public void The_advanced_windows_login_panel_refuses_a_wrong_password_and_lets_the_VIP_it_signs_in_open_a_VIP_module()
        {
            using (new LoginServer())
            {
                TestSupport.RunOnSta(() =>
                {
                    using (frmHomePro home = new frmHomePro(TBContext.Instance))
                    {
                        LoginParams vip = new LoginParams { IsOpenForm = true };
                        string refusal = null;
                        Answer<LoginForm>(dialog =>
                        {
                            LogIn(dialog, "wrong");
                            refusal = dialog.Controls["lblMessage"].Text;
                            ((Button)dialog.Controls["btnCancel"]).PerformClick();
                        });
                        Assert.False(home.CheckUserType(vip));
                        Assert.Equal("密码错误", refusal);
                        Assert.False(AdvanceTBGlobalInfo.gUser.IsLogin);

                        Answer<LoginForm>(dialog => LogIn(dialog, LoginServer.Password));
                        Assert.True(home.CheckUserType(vip));
                        Assert.True(AdvanceTBGlobalInfo.gUser.IsLogin);
                        Assert.Equal(LoginServer.UserGuid, AdvanceTBGlobalInfo.gUser.UserGuid);
                    }
                });
            }
        }

        [Fact]
        public void The_tabbed_window_opens_a_menu_page_in_a_tab_and_closes_the_tab()
        {
            TestSupport.RunOnSta(() =>
            {
                using (frmHomeTab home = new frmHomeTab(TBContext.Instance))
                {
                    TBContext.Instance.FormTypelst["TestPage"] = typeof(TestPage);
                    home.OpenCustomForm(new EpModule { ModuleCode = "TestPage", ModuleName = "测试页", AssemblyName_Form = "Security.Tests", Target = FormTarget.tab }, null);
                    Control tab = Assert.Single(home.Controls.Find("TestPage", true));
                    TestPage page = Assert.IsType<TestPage>(Assert.Single(tab.Controls.Cast<Control>()));
                    Assert.Same(home, page.frmHomeBase);

                    home.CloseTabPage("TestPage");
                    Assert.Empty(home.Controls.Find("TestPage", true));
                    page.Dispose();  // the window leaves the page to its owner (TabBaseForms is never filled)
                }
            });
        }

        [Fact]
        public void The_tabbed_windows_login_signs_in_through_its_login_panel()
        {
            using (new LoginServer())
            {
                TestSupport.RunOnSta(() =>
                {
                    using (frmHomeTab home = new frmHomeTab(TBContext.Instance))
                    {
                        home.LoadLoginTop(new CtrLoginRightLight { TBContext = TBContext.Instance });
                        Answer<LoginForm>(dialog => LogIn(dialog, LoginServer.Password));
                        home.ShowLogin();
                        Assert.True(AdvanceTBGlobalInfo.gUser.IsLogin);
                        Assert.True(home.CheckUserType(new LoginParams { IsOpenForm = true }));
                    }
                });
            }
        }
            [Fact]
        public void The_basic_window_opens_the_file_it_was_started_with_in_the_menus_bid_file_form()
        {
            // The basic edition's menu (menubar form): its bid-file entry (Const.MenuCode_BDSC) opens a form by class name.
            File.WriteAllText(menu,
                "<menubar><topbar/><leftbar>" +
                "<menu ModuleName=\"标书生成\" ModuleCode=\"BDSC\" IconDLL=\"ZaldaLio.Common;ZaldaLio.Common.Properties.Resources.Help\" HoverIconDLL=\"ZaldaLio.Common;ZaldaLio.Common.Properties.Resources.Help\" ModuleDLL=\"Security.Tests;Security.Tests.TorveRexPart.BidFileForm\" Target=\"blank\"/>" +
                "</leftbar><rightbar/></menubar>", System.Text.Encoding.UTF8);
            string file = Path.Combine(root, "某工程.byeectbp");
            File.WriteAllBytes(file, new byte[16]);
            Reflect.ZaldaLioBinPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            Reflect.ZaldaLioMock = true;
            try
            {
                TestSupport.RunOnSta(() =>
                {
                    using (frmHome home = new frmHome(TBContext.Instance))
                    {
                        // As Program.Main hands the window the file of its command line.
                        home.CurrentProjectPath = file;
                        string opened = null;
                        // The form may come from its own load of the test assembly (Reflect loads it by path): found by name.
                        Timer closer = new Timer { Interval = 100 };
                        closer.Tick += (s, e) =>
                        {
                            Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().FullName == typeof(BidFileForm).FullName);
                            if (dialog == null) return;
                            closer.Dispose();
                            opened = dialog.Text + "|" + dialog.Tag;
                            dialog.Close();
                        };
                        closer.Start();
                        typeof(frmHome).GetMethod("InitApp_OnHomePage", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(home, null);
                        Assert.Equal("标书生成|" + file, opened);
                    }
                });
            }
            finally
            {
                Reflect.ZaldaLioMock = false;
                Reflect.ZaldaLioBinPath = null;
            }
        }

        [Fact]
        public void The_advanced_window_opens_a_menu_entrys_page_in_place_of_its_desk()
        {
            TestSupport.RunOnSta(() =>
            {
                using (frmHomePro home = new frmHomePro(TBContext.Instance))
                {
                    home.ShowDesk();
                    Control desk = Assert.Single(home.mainPanel.Controls.Cast<Control>());
                    TBContext.Instance.FormTypelst["TestPage"] = typeof(TestPage);
                    // A menu entry as the desk's function items hand it to the window.
                    home.DoItemClick(new EpModule { ModuleCode = "TestPage", ModuleName = "测试页", AssemblyName_Form = "Security.Tests", Target = FormTarget.tab });
                    Control shown = Assert.Single(home.mainPanel.Controls.Cast<Control>());
                    TestPage page = Assert.IsType<TestPage>(typeof(frmHomePro).GetField("CurrentMainForm", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(home));
                    Assert.Same(page.GetMailPanel(), shown);
                    Assert.Same(home, page.frmHomeBase);
                    Assert.True(desk.IsDisposed);
                    page.Dispose();
                }
            });
        }

        [Fact]
        public void An_error_in_the_running_program_goes_to_the_error_report_with_the_project_and_the_programs_version()
        {
            Type program = typeof(frmHome).Assembly.GetType("TorveRex.Program");
            System.Reflection.FieldInfo mainForm = program.GetField("MainForm", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic);
            TestSupport.RunOnSta(() =>
            {
                using (frmHomePro home = new frmHomePro(TBContext.Instance))
                {
                    // The main window is running (the splash has made it) with a project open.
                    mainForm.SetValue(null, home);
                    TBContext.Instance.ProjectFilePathName = Path.Combine(root, "某工程.tbp");
                    Exception error;
                    try { throw new InvalidOperationException("页面数据读取失败"); } catch (Exception e) { error = e; }
                    string report = null;
                    Answer<ErrorSender>(dialog =>
                    {
                        report = dialog.ErrorInfo + "|" + dialog.ProjectFilePath + "|" + dialog.SysNameAndVersion;
                        dialog.Close();
                    });
                    try
                    {
                        program.GetMethod("Application_ThreadException", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                            .Invoke(null, new object[] { home, new System.Threading.ThreadExceptionEventArgs(error) });
                    }
                    finally
                    {
                        mainForm.SetValue(null, null);
                        TBContext.Instance.ProjectFilePathName = "";
                    }
                    TorveRex.Bizlogic.@global.BasicDB db = TorveRex.Bizlogic.@global.BasicDB.Instance;
                    Assert.Equal("页面数据读取失败|" + Path.Combine(root, "某工程.tbp") + "|" + db.SysName + " V" + db.BanBenHao + "\\" + Application.ProductVersion, report);
                }
            });
        }
    }

    /// <summary>The form a menu's bid-file entry names: made with the project file it is to open.</summary>
    public class BidFileForm : Form, ZaldaLio.Common.Interfaces.IModule
    {
        public BidFileForm(string projectFile) { Tag = projectFile; }
        public string DisplayInfo => "";
        public void RunModule(object[] args) { }
    }
}
