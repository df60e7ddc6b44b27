using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using TorveRex;
using TorveRex.Bizlogic;
using TorveRex.HomeDesk;
using TorveRex.Pro.Component;
using Security.Tests.ZaldaLioCommon;
using Xunit;
using ZaldaLio.Common;

namespace Security.Tests.TorveRexPart
{
    /// <summary>What a desk's item opens: the main windows run a registered runner with the window.</summary>
    public class DeskOpenRunner : IRunner
    {
        public static readonly List<object[]> Runs = new List<object[]>();
        public TBContext TBContext { get; set; }
        public void RunModule(params object[] args) { Runs.Add(args); }
    }

    /// <summary>What a desk's VIP item would open.</summary>
    public class DeskVipRunner : IRunner
    {
        public static readonly List<object[]> Runs = new List<object[]>();
        public TBContext TBContext { get; set; }
        public void RunModule(params object[] args) { Runs.Add(args); }
    }

    /// <summary>
    /// The home desks of the main windows: a desk lists the menu's functions and the
    /// project files opened last (newest first, files no longer there left out), and a click on a
    /// function opens what it names through the window, whose VIP check stays in force. The start
    /// folder (ini.ini, the file history, the shipped region database) is a temporary folder (TBContext
    /// mock); the menu is MenuBar.xml in the start folder of the process, as the program reads it.
    /// </summary>
    public class HomeDeskTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "HomeDesk_" + Guid.NewGuid().ToString("N"));
        private readonly string bin;
        private readonly string menu = Application.StartupPath + "\\MenuBar.xml";
        private readonly string savedMenu;
        private readonly bool wasMock;
        private readonly string wasBin;

        public HomeDeskTests()
        {
            TestSupport.UseClientConfiguration();
            bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(bin);
            savedMenu = File.Exists(menu) ? File.ReadAllText(menu) : null;
            wasMock = TBContext.Instance.IsMock;
            wasBin = TBContext.Instance.BinPath;
            TBContext.Instance.IsMock = true;
            TBContext.Instance.BinPath = bin;
            // The settings, from the shipped region database, as the splash reads them.
            Directory.CreateDirectory(Path.Combine(bin, "BasicDB"));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BasicDB", "ZJOpenGC.db3"), Path.Combine(bin, "BasicDB", "ZJOpenGC.db3"));
            TorveRex.Bizlogic.@global.BasicDB.Instance.InitDB();
            TBContext.Instance.FormTypelst["DeskOpen"] = typeof(DeskOpenRunner);
            TBContext.Instance.FormTypelst["DeskVip"] = typeof(DeskVipRunner);
            DeskOpenRunner.Runs.Clear();
            DeskVipRunner.Runs.Clear();
            MsgBox.ZaldaLioMock = true;
        }

        public void Dispose()
        {
            MsgBox.ZaldaLioMock = false;
            HomeWindowsTests.DetachWindows();
            TBContext.Instance.FormTypelst.Remove("DeskOpen");
            TBContext.Instance.FormTypelst.Remove("DeskVip");
            TBContext.Instance.IsMock = wasMock;
            TBContext.Instance.BinPath = wasBin;
            if (savedMenu == null) File.Delete(menu); else File.WriteAllText(menu, savedMenu);
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>Two project files, written one after the other, and a third that is gone, in the history.</summary>
        private string[] RecordHistory()
        {
            string older = Path.Combine(bin, "旧项目.tbp");
            string newer = Path.Combine(bin, "新项目.tbp");
            File.WriteAllBytes(older, new byte[1572864]);
            File.WriteAllBytes(newer, new byte[1024]);
            var ini = new TorveRex.Bizlogic.Ini(bin + "\\ini.ini");
            foreach (string p in new[] { older, Path.Combine(bin, "已删除.tbp"), newer })
                ini.SetValue("ProHistory", ComFunction.GetFormatIniStr(ComFunction.EncodeBase64(p)), "");
            return new[] { older, newer };
        }

        private static List<T> Find<T>(Control root) where T : Control
        {
            var found = new List<T>();
            foreach (Control c in root.Controls)
            {
                if (c is T) found.Add((T)c);
                found.AddRange(Find<T>(c));
            }
            return found;
        }

        private static void Click(Control c)
        {
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(c, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) });
        }

        /// <summary>
        /// Clicks, cancelling every dialog the click opens (a login the window asks for) on each tick
        /// until the click returns.
        /// </summary>
        private static void ClickCancellingDialogs(Control c, params Form[] keep)
        {
            using (var timer = new Timer { Interval = 200 })
            {
                timer.Tick += delegate
                {
                    foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => !keep.Contains(f) && f.Modal).ToList())
                        f.DialogResult = DialogResult.Cancel;
                };
                timer.Start();
                Click(c);
            }
        }

        [Fact]
        public void The_advanced_windows_desk_lists_the_menus_functions_and_the_recent_files_and_opens_a_function_but_not_a_VIP_one_without_login()
        {
            File.WriteAllText(menu,
                "<root>" +
                "<menu ModuleName=\"投标文件制作\" ModuleCode=\"DeskOpen\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.TorveRexPart.DeskOpenRunner\"/>" +
                "<menu ModuleName=\"标书检查\" ModuleCode=\"DeskVip\" IfVIP=\"yes\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.TorveRexPart.DeskVipRunner\"/>" +
                "</root>", Encoding.UTF8);
            RecordHistory();

            TestSupport.RunOnSta(() =>
            {
                using (var home = new frmHomePro(TBContext.Instance))
                using (var host = new Form { Size = new System.Drawing.Size(1200, 800) })
                {
                    var desk = new HomeDeskCtlT1 { parentForm = home, tBContext = TBContext.Instance, Dock = DockStyle.Fill };
                    host.Controls.Add(desk);
                    host.Show();
                    Application.DoEvents();

                    var items = Find<OneFuctionItemT1>(desk);
                    Assert.Equal(new[] { "投标文件制作", "标书检查" }, items.Select(i => i.FunName));
                    var files = Find<OneFileInfoItemT1>(desk);
                    Assert.Equal(new[] { "新项目.tbp", "旧项目.tbp" }, files.Select(f => f.FileName));
                    Assert.Equal("1.50M", files[1].FileSize);

                    Click(items[0].lblFunName);
                    Assert.Same(home, Assert.Single(DeskOpenRunner.Runs)[0]);

                    // No one is logged in: the window's VIP check keeps the VIP function shut (a
                    // login it asks for is cancelled).
                    ClickCancellingDialogs(items[1].lblFunName, host, home);
                    Assert.Empty(DeskVipRunner.Runs);
                }
            });
        }

        [Fact]
        public void The_tabbed_windows_desk_offline_lists_its_menu_the_offline_functions_and_the_recent_files_and_opens_a_function_but_not_a_VIP_one()
        {
            File.WriteAllText(menu,
                "<ModuleList>" +
                "<Module ModuleName=\"首页\" ModuleCode=\"Home\" ModuleType=\"菜单\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"\"/>" +
                "<Module ModuleName=\"投标文件制作\" ModuleCode=\"DeskOpen\" IfOutLine=\"yes\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.TorveRexPart.DeskOpenRunner\"/>" +
                "<Module ModuleName=\"在线商城\" ModuleCode=\"Shop\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"\"/>" +
                "<Module ModuleName=\"标书检查\" ModuleCode=\"DeskVip\" IfOutLine=\"yes\" IfVIP=\"yes\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.TorveRexPart.DeskVipRunner\"/>" +
                "</ModuleList>", Encoding.UTF8);
            RecordHistory();
            // The region's plug-in folder beside the start folder, where the desk's type is looked for first.
            Directory.CreateDirectory(Path.Combine(bin, "..", TBContext.Instance.Area ?? ""));

            TestSupport.RunOnSta(() =>
            {
                using (var home = new frmHomeTab(TBContext.Instance))
                using (var host = new Form { Size = new System.Drawing.Size(1200, 800) })
                {
                    // The window's desk: its menu column, and in its centre the home page
                    // (HomeDeskCtlT7), offline (no network under the tests): the functions usable offline.
                    var desk = new HomeDeskBQ { ParentForm = home, TBContext = TBContext.Instance, Dock = DockStyle.Fill };
                    host.Controls.Add(desk);
                    host.Show();
                    Application.DoEvents();

                    var menuItem = Assert.Single(Find<OneFuctionItem1T7>(desk));
                    Assert.Equal("首页", menuItem.FunName);
                    Assert.True(menuItem.IfSelect);
                    var page = Assert.IsType<HomeDeskCtlT7>(Assert.Single(desk.pnlMid.Controls.Cast<Control>()));
                    Assert.Same(home, page.parentForm);

                    var items = Find<OneFuctionItem2T7>(page);
                    Assert.Equal(new[] { "投标文件制作", "标书检查" }, items.Select(i => i.FunName));
                    Assert.Single(Find<CtrLoginInfoNoNet>(page));
                    var files = Find<OneFileInfoItemT7>(page);
                    Assert.Equal(new[] { "新项目.tbp", "旧项目.tbp" }, files.Select(f => f.FileName));
                    Assert.Equal("1.5M", files[1].FileSize);
                    Assert.Equal(bin, files[1].FilePath);

                    Click(items[0].pnlContent);
                    var run = Assert.Single(DeskOpenRunner.Runs);
                    Assert.Same(home, run[0]);
                    Assert.Equal("DeskOpen", ((ZaldaLio.Common.Entity.EpModule)run[1]).ModuleCode);

                    ClickCancellingDialogs(items[1].lblFunName, host, home);
                    Assert.Empty(DeskVipRunner.Runs);
                }
            });
        }
            private static List<string> Texts(Control root)
        {
            var texts = new List<string>();
            foreach (Control c in root.Controls)
            {
                texts.Add(c.Text);
                texts.AddRange(Texts(c));
            }
            return texts;
        }

        /// <summary>
        /// The theme setting picks the advanced window's desk (frmHomePro.ShowDesk); each desk reads
        /// its edition's menu (each its own form of MenuBar.xml, here one function) and shows it,
        /// and the desks with a file list show the recent file. (Desk T1 and the tabbed window's
        /// desk have tests of their own.)
        /// </summary>
        [Theory]
        [InlineData("", "<AlvorioToolMenuBar><menuitems><menuitem ButtonType=\"OneIcon\" {0}/></menuitems></AlvorioToolMenuBar>", typeof(HomeDeskCtl), false)]
        [InlineData("3", "<tbMenuBar><tbItem {0}/></tbMenuBar>", typeof(HomeDeskCtlT3), true)]
        [InlineData("4", "<Root><APP><Parent Name=\"员工桌面\"><Items><Item URL=\"ForTest\" {0}/></Items></Parent></APP></Root>", typeof(HomeDeskCtlT4), false)]
        [InlineData("5", "<functions><function {0}/></functions>", typeof(HomeDeskCtlT5), false)]
        [InlineData("6", "<Items><Item {0}/></Items>", typeof(HomeDeskCtlT6), false)]
        [InlineData("8", "<Root><Modules><Module {0}/></Modules></Root>", typeof(HomeDeskCtlT8), false)]
        [InlineData("2", "<APP><MainModuleCollection><MainModule {0}/></MainModuleCollection></APP>", typeof(HomeDeskCtlLYT), true)]
        [InlineData("9", "<root><MyPanel><MyGroup><MyMenu MenuName=\"快捷菜单\"><MyEle Page=\"home\" {0}/></MyMenu></MyGroup></MyPanel></root>", typeof(HomeDeskCtlT9), false)]
        public void The_theme_setting_picks_the_advanced_windows_desk_which_shows_its_editions_menu_and_the_recent_file(string theme, string menuXml, Type desk, bool listsFiles)
        {
            File.WriteAllText(menu, string.Format(menuXml,
                "ModuleName=\"投标文件制作\" ModuleCode=\"DeskOpen\" IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.TorveRexPart.DeskOpenRunner\""), Encoding.UTF8);
            RecordHistory();
            TorveRex.Bizlogic.@global.BasicDB.Instance.ThemeType = theme;
            // The theme images (Skins.dll) are looked for beside the program, here the tests' folder.
            Reflect.ZaldaLioBinPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
            Reflect.ZaldaLioMock = true;
            try
            {
                TestSupport.RunOnSta(() =>
                {
                    using (var home = new frmHomePro(TBContext.Instance))
                    using (var host = new Form { Size = new System.Drawing.Size(1200, 800) })
                    {
                        home.ShowDesk();
                        Control shown = Assert.Single(home.mainPanel.Controls.Cast<Control>());
                        Assert.IsType(desk, shown);
                        // The desk on screen (the window itself is not shown: closing it ends the process).
                        host.Controls.Add(shown);
                        host.Show();
                        Application.DoEvents();
                        List<string> texts = Texts(shown);
                        Assert.Contains("投标文件制作", texts);
                        Assert.Equal(listsFiles, texts.Contains("新项目.tbp") && texts.Contains("旧项目.tbp"));
                    }
                });
            }
            finally
            {
                Reflect.ZaldaLioMock = false;
                Reflect.ZaldaLioBinPath = null;
                TorveRex.Bizlogic.@global.BasicDB.Instance.InitDB();
            }
        }
    }
}
