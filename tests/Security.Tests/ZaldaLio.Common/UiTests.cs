using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using Xunit;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;

namespace Security.Tests.ZaldaLioCommon
{
    /// <summary>A module form a menu entry opens by class name (used by the home window test).</summary>
    public class MenuTargetForm : Form, ZaldaLio.Common.Interfaces.IModule
    {
        public static int Runs;
        public MenuTargetForm() { Name = "MenuTargetForm"; }
        public string DisplayInfo => "";
        public void RunModule(object[] args) { Runs++; }
    }

    /// <summary>
    /// A home window as a program derives it from frmTabHomeBase: a menu entry's form is made by
    /// class name (Reflect.GetFormObject) and shown in a page of the tab strip.
    /// </summary>
    public class TestHome : frmTabHomeBase
    {
        public readonly List<EpModule> Opened = new List<EpModule>();
        public DSkin.Controls.DSkinTabControl Tabs => mainTabControl;

        public override void OpenCustomForm(EpModule moduleItem, object[] args)
        {
            Opened.Add(moduleItem);
            object obj = Reflect.GetFormObject(moduleItem.AssemblyName_Form, moduleItem.FullClassName_Form);
            (obj as ZaldaLio.Common.Interfaces.IModule)?.RunModule(new object[0]);
            var form = (Form)obj;
            AddMenuTabItem(moduleItem);
            var page = new TabPage(moduleItem.ModuleName) { Name = moduleItem.ModuleCode };
            form.TopLevel = false;
            form.FormBorderStyle = FormBorderStyle.None;
            form.Dock = DockStyle.Fill;
            page.Controls.Add(form);
            mainTabControl.TabPages.Add(page);
            mainTabControl.SelectedTab = page;
            form.Visible = true;
        }

        protected override void ExitApplication() { }
    }

    [Collection("ZaldaLio.Common")]
    public class UiTests
    {
        public UiTests()
        {
            TestSupport.UseClientConfiguration();
        }

        [Fact]
        public void HomeWindow_ReadsMenuBarXml_AndOpensTheHomeModuleFormByClassName()
        {
            string menu = Application.StartupPath + "\\MenuBar.xml";
            bool existed = File.Exists(menu);
            string saved = existed ? File.ReadAllText(menu) : null;
            File.WriteAllText(menu,
                "<menubar><topbar><menu id=\"Home_index\" ModuleName=\"首页\" ModuleCode=\"Home_index\" MToolTip=\"首页\" " +
                "IconDLL=\"\" HoverIconDLL=\"\" ModuleDLL=\"Security.Tests;Security.Tests.ZaldaLioCommon.MenuTargetForm\" Target=\"tab\" IfVIP=\"yes\"/>" +
                "</topbar></menubar>", Encoding.UTF8);
            try
            {
                TestSupport.RunOnSta(() =>
                {
                    MsgBox.ZaldaLioMock = true;
                    using (var home = new TestHome())
                    {
                        home.Show();
                        Application.DoEvents();
                        home.OpenFormByModuleCode(ModuleCodes.Home_index, null);
                        Application.DoEvents();

                        var module = Assert.Single(home.Opened);
                        Assert.Equal("首页", module.ModuleName);
                        Assert.Equal(ZaldaLio.Common.Enum.FormTarget.tab, module.Target);
                        Assert.True(module.IfVIP);
                        Assert.Equal("Security.Tests.ZaldaLioCommon.MenuTargetForm", module.FullClassName_Form);
                        Assert.Equal(1, MenuTargetForm.Runs);
                        Assert.IsType<MenuTargetForm>(home.Tabs.SelectedTab.Controls[0]);
                        var tab = Assert.IsType<MenuTabItem>(Assert.Single(home.tabBar.Items));
                        Assert.Equal("首页", tab.Text);
                        Assert.True(tab.IsSelected);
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
        public void Reflect_GetFormObject_UnknownClass_ReportsAndReturnsNull()
        {
            MsgBox.ZaldaLioMock = true;
            try
            {
                Assert.Null(Reflect.GetFormObject("ZaldaLio.Common", "ZaldaLio.Common.NoSuchForm"));
                Assert.IsType<ErrorSender>(Reflect.GetFormObject("ZaldaLio.Common", "ZaldaLio.Common.ErrorSender"));
            }
            finally
            {
                MsgBox.ZaldaLioMock = false;
            }
        }

        [Fact]
        public void MsgBox_Question_ShowsAMessageForm_AndAnswersWithTheButtonPressed()
        {
            var seen = new List<string>();
            TestSupport.RunOnSta(() =>
            {
                // Press the given button of the message box once it is up.
                Func<string, Timer> press = text =>
                {
                    var timer = new Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        var box = Application.OpenForms.OfType<MessageForm>().FirstOrDefault();
                        if (box == null) return;
                        timer.Stop();
                        seen.Add(box.Text + "|" + box.Message + "|" + box.MsgType);
                        box.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
                    };
                    timer.Start();
                    return timer;
                };

                using (press("是")) Assert.True(MsgBox.ShowQuestionYesNo("是否确定退出系统?"));
                using (press("否")) Assert.False(MsgBox.ShowQuestionYesNo("是否确定退出系统?"));
                using (press("保存")) Assert.True(MsgBox.ShowQuestionOKCancel("退出系统？", "询问", "保存"));
                using (press("取消")) Assert.False(MsgBox.ShowQuestionOKCancel("退出系统？"));
                using (press("确定")) MsgBox.ShowError("出错了", new InvalidOperationException("boom"));
            });
            Assert.Equal("提示|是否确定退出系统?|" + MsgBoxType.QuestionYesNo, seen[0]);
            Assert.Equal("询问|退出系统？|" + MsgBoxType.QuestionOKCancel, seen[2]);
            Assert.Equal("提示|出错了|" + MsgBoxType.Error, seen[4]);
            // A null message asks nothing and counts as yes.
            Assert.True(MsgBox.ShowQuestion(null));
        }

        [Fact]
        public void ErrorSender_ReportsTheErrorAndLogThroughTheSoapService()
        {
            int port = TestSupport.ErrorServicePort;
            var calls = new List<string>();
            string logText = null;
            using (TestSupport.Serve(port, (req, body) =>
            {
                var doc = new XmlDocument();
                doc.LoadXml(body);
                var ns = new XmlNamespaceManager(doc.NameTable);
                ns.AddNamespace("a", "http://alvorio.com.cn");
                var op = doc.DocumentElement.FirstChild.FirstChild; // Envelope/Body/<operation>
                lock (calls) calls.Add(op.LocalName);
                string result;
                if (op.LocalName == "InsertErrorBasicInfo")
                {
                    // The report id the stand-in hands back is made from the contact name.
                    result = "ERR-" + op.SelectSingleNode("a:Contacter", ns).InnerText.ToUpperInvariant();
                }
                else
                {
                    if (op.LocalName == "SaveLogFile")
                        logText = op.SelectSingleNode("a:RowGuid", ns)?.InnerText + ":" +
                                  Encoding.UTF8.GetString(Convert.FromBase64String(op.LastChild.InnerText));
                    result = "true";
                }
                return "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>" +
                       "<" + op.LocalName + "Response xmlns=\"http://alvorio.com.cn\"><" + op.LocalName + "Result>" + result +
                       "</" + op.LocalName + "Result></" + op.LocalName + "Response></soap:Body></soap:Envelope>";
            }, "text/xml; charset=utf-8"))
            {
                string dir = Path.Combine(Path.GetTempPath(), "zl_err_" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(dir);
                string log = Path.Combine(dir, "Debug.txt");
                File.WriteAllText(log, "stack of the failure");
                try
                {
                    TestSupport.KeepingConfiguration(() => TestSupport.RunOnSta(() =>
                    {
                        using (var sender = new ErrorSender { ErrorInfo = "NullReferenceException", SysNameAndVersion = "TorveRex 5.2", LogFile = log })
                        {
                            Field<TextBox>(sender, "txtName").Text = "zhang";
                            Field<TextBox>(sender, "txtTel").Text = "123";
                            Field<TextBox>(sender, "txtEmail").Text = "z@127.0.0.1";
                            typeof(ErrorSender).GetMethod("ErrorSend", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(sender, null);
                        }
                    }));
                }
                finally
                {
                    Directory.Delete(dir, true);
                }
            }
            Assert.Equal(new[] { "InsertErrorBasicInfo", "SaveLogFile" }, calls);
            Assert.EndsWith(":stack of the failure", logText);
        }

        private static T Field<T>(object o, string name) =>
            (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
    }
}
