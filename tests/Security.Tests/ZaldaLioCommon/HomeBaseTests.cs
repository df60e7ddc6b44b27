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
    /// frmHomeBase as a program derives it. Its own OpenCustomForm loads the form's assembly through
    /// Reflect.LoadAssembly, which takes the start folder from the exe path cut at its last
    /// backslash: a Linux path has none, so under Mono it loads nothing and no form opens (left as
    /// written, Windows paths). This subclass only notes the module asked for.
    /// </summary>
    public class TestFrmHome : frmHomeBase
    {
        public readonly List<EpModule> Asked = new List<EpModule>();
        public int Exits;
        public override void OpenCustomForm(EpModule moduleItem, object[] args) { Asked.Add(moduleItem); }
        protected override void ExitApplication() { Exits++; }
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
    }

    [Collection("ZaldaLio.Common")]
    public class HomeBaseTests
    {
        public HomeBaseTests()
        {
            TestSupport.UseClientConfiguration();
        }

        // No icons: ResourceHelper.GetImage loads them through Reflect.LoadAssembly as well.
        private const string Menu =
            "<menubar><topbar>" +
            "<menu id=\"Report\" ModuleName=\"报表 (通)\" ModuleCode=\"Report\" MToolTip=\"报表\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"tab\"/>" +
            "<menu id=\"Feedback\" ModuleName=\"错误反馈\" ModuleCode=\"Feedback\" MToolTip=\"反馈\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"ZaldaLio.Common;ZaldaLio.Common.ErrorSender\" Target=\"blank\"/>" +
            "</topbar><leftbar>" +
            "<menu id=\"Tool\" ModuleName=\"工具\" ModuleCode=\"Tool\" MToolTip=\"工具\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"tab\"/>" +
            "</leftbar><rightbar>" +
            "<menu id=\"Quit\" ModuleName=\"退出\" ModuleCode=\"Quit\" MToolTip=\"退出系统\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"\" Target=\"blank\"/>" +
            "</rightbar></menubar>";

        [Fact]
        public void FrmHomeBase_BuildsItsMenuAndToolbarsFromMenuBarXml_AMenuClickAsksForTheEntrysForm_AndItOpensInATab()
        {
            string menu = Application.StartupPath + "\\MenuBar.xml";
            bool existed = File.Exists(menu);
            string saved = existed ? File.ReadAllText(menu) : null;
            File.WriteAllText(menu, Menu, Encoding.UTF8);
            try
            {
                TestSupport.RunOnSta(() =>
                {
                    MsgBox.ZaldaLioMock = true;
                    using (var home = new TestFrmHome())
                    {
                        home.Parent_TabControl = new TabControl { Dock = DockStyle.Fill };
                        home.mainPanel.Controls.Add(home.Parent_TabControl);
                        home.Show();
                        Application.DoEvents();

                        // The drop-down menu: one 28-pixel row per topbar entry, 5 pixels above and below.
                        var rows = home.panelTipMenu.Controls.OfType<DSkin.Controls.DSkinButton>().ToList();
                        Assert.Equal(new[] { "报表 (通)", "错误反馈" }, rows.Select(b => b.Text));
                        Assert.Equal(5 * 2 + 28 * 2, home.panelTipMenu.Height);
                        Assert.Equal(33, rows[1].Location.Y);
                        Assert.Equal("工具", ((AlvorioCtlDSkin.Template.ToolBarLItemTemplate)Assert.Single(home.lstLToolbar.Items)).Caption.Text);
                        var quit = Assert.IsType<DSkin.DirectUI.DuiButton>(Assert.Single(home.lstRToolbar.Items));

                        // A click on a menu row asks for that entry's form by assembly and class name.
                        home.panelTipMenu.Visible = true;
                        home.OneBtn_MouseClick(rows[0], new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
                        Assert.False(home.panelTipMenu.Visible);
                        var asked = Assert.Single(home.Asked);
                        Assert.Equal("Report", asked.ModuleCode);
                        Assert.Equal(ZaldaLio.Common.Enum.FormTarget.tab, asked.Target);

                        // The form made by class name opens in a tab of the home window.
                        var form = (Form)Reflect.GetFormObject(asked.AssemblyName_Form, asked.FullClassName_Form);
                        home.OpenFormInTab(form, asked.ModuleName);
                        var page = Assert.Single(home.Parent_TabControl.TabPages.Cast<TabPage>());
                        Assert.Equal("  报表  ", page.Text);
                        Assert.Equal("MenuTargetForm", page.Name);
                        Assert.Same(page, form.Parent);
                        Assert.False(form.TopLevel);
                        Assert.True(form.Visible);

                        // The quit button confirms (yes under the mock) and ends the application.
                        home.OneTool_MouseClick(quit, null);
                        Assert.Equal(1, home.Exits);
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
