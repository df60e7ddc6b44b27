using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Xunit;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;

namespace Security.Tests.ZaldaLioCommon
{
    /// <summary>
    /// frmHomeBase as a program derives it: its own OpenCustomForm makes a menu entry's form by
    /// class name. The subclass only keeps the process alive on quit and hands a WM_HOTKEY
    /// message to the window (under Mono no system hot key is registered: RegisterHotKey goes
    /// to getpid through ZaldaLio.Common.dll.config's dllmap, so WM_HOTKEY never arrives).
    /// </summary>
    public class TestFrmHome : frmHomeBase
    {
        public int Exits;
        protected override void ExitApplication() { Exits++; }
        public void HotKeyPressed(int id)
        {
            var m = Message.Create(Handle, 0x0312, (IntPtr)id, IntPtr.Zero);
            WndProc(ref m);
        }
    }

    /// <summary>
    /// AdvfrmHomeBase as a program derives it (026's frmHomePro): the entry's form is made by class
    /// name and shown as a dialog for a "blank" target.
    /// </summary>
    public class TestAdvHome : AdvfrmHomeBase
    {
        public readonly List<string> Dialogs = new List<string>();
        public override void OpenCustomForm(EpModule moduleItem, object[] args)
        {
            var f = (Form)Reflect.GetFormObject(moduleItem.AssemblyName_Form, moduleItem.FullClassName_Form);
            if (moduleItem.Target != ZaldaLio.Common.Enum.FormTarget.blank) return;
            f.Text = moduleItem.ModuleName;
            f.StartPosition = FormStartPosition.CenterScreen;
            f.Shown += (s, e) => { Dialogs.Add(f.Text + "|" + f.Modal); f.Close(); };
            f.ShowDialog(this);
        }
        protected override void ExitApplication() { }
        /// <summary>What the window's Activated and Leave events run (frmHomePro wires them so).</summary>
        public void Activated_() => frmHome_Activated(this, EventArgs.Empty);
        public void Leave_() => frmHome_Leave(this, EventArgs.Empty);
        public void HotKeyPressed(int id)
        {
            var m = Message.Create(Handle, 0x0312, (IntPtr)id, IntPtr.Zero);
            WndProc(ref m);
        }
    }

    [Collection("ZaldaLio.Common")]
    public class HomeBaseTests
    {
        public HomeBaseTests()
        {
            TestSupport.UseClientConfiguration();
        }

        private const string Menu =
            "<menubar><topbar>" +
            "<menu id=\"Report\" ModuleName=\"报表 (通)\" ModuleCode=\"Report\" MToolTip=\"报表\" IconDLL=\"ZaldaLio.Common;ZaldaLio.Common.Properties.Resources.print\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"tab\"/>" +
            "<menu id=\"Feedback\" ModuleName=\"错误反馈\" ModuleCode=\"Feedback\" MToolTip=\"反馈\" IconDLL=\"ZaldaLio.Common;ZaldaLio.Common.Properties.Resources.Help\" HoverIconDLL=\"\" ModuleDLL=\"ZaldaLio.Common;ZaldaLio.Common.ErrorSender\" Target=\"blank\"/>" +
            "</topbar><leftbar>" +
            "<menu id=\"Tool\" ModuleName=\"工具\" ModuleCode=\"Tool\" MToolTip=\"工具\" IconDLL=\"ZaldaLio.Common;ZaldaLio.Common.Properties.Resources.OtherTool\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"tab\"/>" +
            "</leftbar><rightbar>" +
            "<menu id=\"Quit\" ModuleName=\"退出\" ModuleCode=\"Quit\" MToolTip=\"退出系统\" IconDLL=\"ZaldaLio.Common;ZaldaLio.Common.Properties.Resources.close\" HoverIconDLL=\"ZaldaLio.Common;ZaldaLio.Common.Properties.Resources.close_Hover\" ModuleDLL=\"\" Target=\"blank\"/>" +
            "</rightbar></menubar>";

        /// <summary>
        /// A folder holding the assemblies the home window loads by name (Reflect.LoadAssembly in
        /// its developer mode, ZaldaLioMock). The code joins folder and name with a backslash:
        /// under MONO_IOMAP=all (as runs set it) that is a file in the folder, without it a file
        /// of that very name beside it, so both are written.
        /// </summary>
        private static string AssemblyFolder(string root)
        {
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            foreach (string dll in new[] { "Security.Tests.dll", "ZaldaLio.Common.dll", "Common.TQ.dll" })
            {
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, dll), Path.Combine(bin, dll));
                if (!File.Exists(bin + "\\" + dll)) File.Copy(Path.Combine(bin, dll), bin + "\\" + dll);
            }
            return bin;
        }

        /// <summary>
        /// Sets (null: removes) an appSetting in the configuration that Mono's configuration system
        /// holds for this process, from which every read of ConfigurationManager.AppSettings is made.
        /// </summary>
        internal static void SetAppSetting(string key, string value)
        {
            object system = typeof(System.Configuration.ConfigurationManager)
                .GetField("configSystem", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            var config = (System.Configuration.Configuration)system.GetType()
                .GetProperty("Configuration", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(system);
            config.AppSettings.Settings.Remove(key);
            if (value != null) config.AppSettings.Settings.Add(key, value);
        }

        [Fact]
        public void FrmHomeBase_BuildsItsMenuToolbarsAndSkinFromMenuBarXml_AndOpensAMenuEntrysFormByClassNameInATabOrAsADialog()
        {
            string menu = Application.StartupPath + "\\MenuBar.xml";
            string autoLogin = Application.StartupPath + "\\AutoLogin.Config";
            bool existed = File.Exists(menu);
            string saved = existed ? File.ReadAllText(menu) : null;
            bool hadAutoLogin = File.Exists(autoLogin);
            string savedAutoLogin = hadAutoLogin ? File.ReadAllText(autoLogin) : null;
            string root = Path.Combine(Path.GetTempPath(), "zl_home_" + Guid.NewGuid().ToString("N"));
            string oldAppPath = Config.AppPath;
            File.WriteAllText(menu, Menu, Encoding.UTF8);
            if (hadAutoLogin) File.Delete(autoLogin);
            try
            {
                Reflect.ZaldaLioBinPath = AssemblyFolder(root);
                Reflect.ZaldaLioMock = true;
                // The skin "Blue" (4Am2QtfXPDM= is its CryptData code under the key SkinName).
                SetAppSetting("SkinName", "4Am2QtfXPDM=");
                TestSupport.RunOnSta(() =>
                {
                    MsgBox.ZaldaLioMock = true;
                    using (var home = new TestFrmHome())
                    {
                        home.Parent_TabControl = new TabControl { Dock = DockStyle.Fill };
                        home.mainPanel.Controls.Add(home.Parent_TabControl);
                        home.Show();
                        Application.DoEvents();

                        // The skin's top image comes from Common.TQ, and the choice is kept in AutoLogin.Config.
                        Assert.NotNull(home.panelTop.BackgroundImage);
                        Assert.Equal("Blue", frmHomeBase.GetDefaultSkin());

                        // The drop-down menu: one 28-pixel row per topbar entry, 5 pixels above and
                        // below, each with its icon from ZaldaLio.Common's resources.
                        var rows = home.panelTipMenu.Controls.OfType<DSkin.Controls.DSkinButton>().ToList();
                        Assert.Equal(new[] { "报表 (通)", "错误反馈" }, rows.Select(b => b.Text));
                        Assert.Equal(5 * 2 + 28 * 2, home.panelTipMenu.Height);
                        Assert.Equal(33, rows[1].Location.Y);
                        Assert.All(rows, r => Assert.NotNull(r.Image));
                        var tool = (AlvorioCtlDSkin.Template.ToolBarLItemTemplate)Assert.Single(home.lstLToolbar.Items);
                        Assert.Equal("工具", tool.Caption.Text);
                        Assert.NotNull(tool.Icon.Image);
                        var quit = Assert.IsType<DSkin.DirectUI.DuiButton>(Assert.Single(home.lstRToolbar.Items));
                        Assert.NotNull(quit.HoverImage);

                        // A click on a tab entry makes its form by assembly and class name and
                        // opens it in a tab of the home window.
                        home.panelTipMenu.Visible = true;
                        home.OneBtn_MouseClick(rows[0], new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                        Assert.False(home.panelTipMenu.Visible);
                        var page = Assert.Single(home.Parent_TabControl.TabPages.Cast<TabPage>());
                        Assert.Equal("  报表  ", page.Text);
                        Assert.Equal("MenuTargetForm", page.Name);
                        var form = Assert.IsAssignableFrom<Form>(Assert.Single(page.Controls.Cast<Control>()));
                        Assert.Equal(typeof(MenuTargetForm).FullName, form.GetType().FullName);
                        Assert.False(form.TopLevel);
                        Assert.True(form.Visible);
                        // The same entry again brings the open tab to the front instead of a second one.
                        home.OneBtn_MouseClick(rows[0], new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                        Assert.Single(home.Parent_TabControl.TabPages.Cast<TabPage>());

                        // A "blank" entry opens its form as a dialog titled with the entry's name.
                        string dialog = null;
                        var closer = new Timer { Interval = 50 };
                        closer.Tick += (s, e) =>
                        {
                            var shown = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Visible && f.GetType().FullName == typeof(ErrorSender).FullName);
                            if (shown == null) return;
                            dialog = shown.Text + "|" + shown.Modal;
                            shown.Close();
                        };
                        closer.Start();
                        home.OneBtn_MouseClick(rows[1], new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                        closer.Stop();
                        Assert.Equal("错误反馈|True", dialog);

                        // Ctrl+F12 (hot key 100) saves a screen capture in Config.AppPath + "Capture\".
                        Config.AppPath = root + Path.DirectorySeparatorChar;
                        home.HotKeyPressed(100);
                        Assert.Single(Directory.GetFiles(root, "*CAPTURE_*.jpg", SearchOption.AllDirectories));

                        // The quit button confirms (yes under the mock) and ends the application.
                        home.OneTool_MouseClick(quit, null);
                        Assert.Equal(1, home.Exits);
                    }
                });
            }
            finally
            {
                MsgBox.ZaldaLioMock = false;
                Reflect.ZaldaLioMock = false;
                Reflect.ZaldaLioBinPath = null;
                Config.AppPath = oldAppPath;
                SetAppSetting("SkinName", null);
                if (existed) File.WriteAllText(menu, saved); else File.Delete(menu);
                if (hadAutoLogin) File.WriteAllText(autoLogin, savedAutoLogin); else File.Delete(autoLogin);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void AdvfrmHomeBase_BuildsItsToolbarsFromTheRootMenu_AndAPanelButtonOpensTheEntrysFormAsADialog()
        {
            string menu = Application.StartupPath + "\\MenuBar.xml";
            bool existed = File.Exists(menu);
            string saved = existed ? File.ReadAllText(menu) : null;
            File.WriteAllText(menu,
                "<Root><ToolbarLMenu>" +
                "<menu code=\"0101\" ModuleName=\"新建项目\" ModuleCode=\"0101\" MToolTip=\"新建\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"tab\"/>" +
                "<menu code=\"0102\" ModuleName=\"打开项目\" ModuleCode=\"0102\" MToolTip=\"打开\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"tab\"/>" +
                "</ToolbarLMenu><ToolbarRMenu>" +
                "<menu code=\"0397\" ModuleName=\"帮助\" ModuleCode=\"0397\" MToolTip=\"帮助\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"blank\"/>" +
                "<menu code=\"0398\" ModuleName=\"修改密码\" ModuleCode=\"0398\" MToolTip=\"密码\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"blank\"/>" +
                "</ToolbarRMenu></Root>", Encoding.UTF8);
            try
            {
                TestSupport.RunOnSta(() =>
                {
                    MsgBox.ZaldaLioMock = true;
                    using (var home = new TestAdvHome())
                    {
                        home.Show();
                        home.DynamicLoadToolbar();
                        Application.DoEvents();

                        Assert.Equal(new[] { "新建项目", "打开项目" },
                            home.lstLToolbar.Items.Cast<AlvorioCtlDSkin.Template.AdvToolBarLItemTemplate>().Select(t => t.Caption.Text));
                        // The right-hand buttons are laid out from the right edge of panLogin3, 94 pixels each.
                        var buttons = home.panLogin3.Controls.OfType<DSkin.Controls.DSkinButton>().ToList();
                        Assert.Equal(new[] { "帮助", "修改密码" }, buttons.Select(b => b.Name));
                        Assert.Equal(home.panLogin3.Width - 94, buttons[0].Location.X);
                        Assert.Equal(home.panLogin3.Width - 188, buttons[1].Location.X);

                        home.OneTool_MouseClick(buttons[0], new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                        // The password entry is looked up in the menu file by its code.
                        home.OpenFormByModuleCode("0398", null);
                        Assert.Equal(new[] { "帮助|True", "修改密码|True" }, home.Dialogs);
                    }
                });
            }
            finally
            {
                MsgBox.ZaldaLioMock = false;
                if (existed) File.WriteAllText(menu, saved); else File.Delete(menu);
            }
        }

        [Fact]
        public void AdvfrmHomeBase_MoreButton_PopsAMenuFormUnderItWithOneRowPerShownEntry()
        {
            string menu = Application.StartupPath + "\\MenuBar.xml";
            bool existed = File.Exists(menu);
            string saved = existed ? File.ReadAllText(menu) : null;
            File.WriteAllText(menu,
                "<Root><MoreToolbarMMenu>" +
                "<menu code=\"0501\" ModuleName=\"导入\" ModuleCode=\"0501\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"blank\"/>" +
                "<menu code=\"0502\" ModuleName=\"隐藏\" ModuleCode=\"0502\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"\" Target=\"blank\" IfHide=\"yes\"/>" +
                "<menu code=\"0503\" ModuleName=\"导出\" ModuleCode=\"0503\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"blank\"/>" +
                "</MoreToolbarMMenu></Root>", Encoding.UTF8);
            try
            {
                TestSupport.RunOnSta(() =>
                {
                    MsgBox.ZaldaLioMock = true;
                    using (var home = new TestAdvHome())
                    {
                        home.Show();
                        home.InitMenus();
                        Application.DoEvents();

                        // PopMenuForm asks dwmapi whether the desktop composes (a dllmap answers
                        // under Mono) and rounds its corners through gdi32/user32.
                        home.lblMore.PerformClick();
                        Application.DoEvents();
                        var pop = Assert.Single(Application.OpenForms.OfType<PopMenuForm>());
                        try
                        {
                            Assert.Same(home, pop.Owner);
                            Assert.True(pop.Visible);
                            // 120 wide, 5 pixels above and below two 28-pixel rows (the hidden entry takes none),
                            // centred under the "more" label.
                            Assert.Equal(new System.Drawing.Size(120, 5 * 2 + 28 * 2), pop.Size);
                            Assert.Equal(new System.Drawing.Point(
                                home.Location.X + home.lstTopMenu.Location.X + home.lblMore.Location.X - 60 + 5,
                                home.Location.Y + home.lstTopMenu.Location.Y + home.lblMore.Location.Y + home.lblMore.Height + 7), pop.Location);
                            var rows = pop.Controls.OfType<DSkin.Controls.DSkinPanel>().Single().Controls.OfType<DSkin.Controls.DSkinButton>().ToList();
                            Assert.Equal(new[] { "导入", "导出" }, rows.Select(b => b.Text));
                            Assert.Equal(new[] { 5, 33 }, rows.Select(b => b.Location.Y));
                        }
                        finally
                        {
                            if (!pop.IsDisposed) pop.Close();
                        }
                    }
                });
            }
            finally
            {
                MsgBox.ZaldaLioMock = false;
                if (existed) File.WriteAllText(menu, saved); else File.Delete(menu);
            }
        }

        [Fact]
        public void AdvfrmHomeBase_CtrlF12HotKey_RegisteredOnActivation_SavesAScreenCaptureInSecretFault()
        {
            string root = Path.Combine(Path.GetTempPath(), "zl_hot_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            string oldAppPath = Config.AppPath;
            try
            {
                Config.AppPath = root + Path.DirectorySeparatorChar;
                TestSupport.RunOnSta(() =>
                {
                    MsgBox.ZaldaLioMock = true;
                    using (var home = new TestAdvHome())
                    {
                        home.Show();
                        Application.DoEvents();
                        // RegisterHotKey / UnregisterHotKey are user32 (a dllmap answers under Mono).
                        home.Activated_();
                        home.HotKeyPressed(103);
                        Assert.Empty(Directory.GetFiles(root, "*.jpg", SearchOption.AllDirectories));
                        home.HotKeyPressed(100);
                        string shot = Assert.Single(Directory.GetFiles(root, "*.jpg", SearchOption.AllDirectories));
                        Assert.Contains("SecretFault", shot);
                        home.Leave_();
                    }
                });
            }
            finally
            {
                MsgBox.ZaldaLioMock = false;
                Config.AppPath = oldAppPath;
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void Config_AppPathAndIsDebug_DecideWhereTheErrorLogGoesAndWhetherItHoldsTheSql()
        {
            string oldPath = Config.AppPath;
            bool oldDebug = Config.IsDebug;
            string dir = Path.Combine(Path.GetTempPath(), "zl_cfg_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string log = dir + "\\log\\log.log";
            try
            {
                Config.AppPath = dir;
                Config.IsDebug = true;
                Assert.Equal("no table\r\nSQL：select * from T\r\n", Error.ErrorMsg(new DataException("no table"), "select * from T"));
                Config.IsDebug = false;
                Assert.Equal("bad row\r\n", Error.ErrorMsg(new DataException("bad row"), "select * from U"));

                string text = File.ReadAllText(log, Encoding.Unicode);
                Assert.Contains("no tableSQL：select * from T", text);
                Assert.Contains("bad row", text);
                Assert.DoesNotContain("select * from U", text);
            }
            finally
            {
                Config.AppPath = oldPath;
                Config.IsDebug = oldDebug;
                if (File.Exists(log)) File.Delete(log);
                if (Directory.Exists(dir + "\\log")) Directory.Delete(dir + "\\log", true);
                Directory.Delete(dir, true);
            }
        }
    }
}
