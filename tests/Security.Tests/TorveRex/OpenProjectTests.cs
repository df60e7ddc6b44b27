using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Alvorio.Data;
using Security.Tests.ZaldaLioCommon;
using TorveRex;
using TorveRex.Bizlogic;
using Xunit;
using ZaldaLio.Common;

namespace Security.Tests.TorveRexPart
{
    /// <summary>
    /// The basic window opens a project file through the program's own menu (MenuBar.xml, its
    /// ProManage and BDSC entries) and TorveRex.UI's forms: the region's ProjectFileInfo, which
    /// TBContext finds in the region folder beside the start folder, unpacks the file, and the
    /// region's bid-file page lists its nodes and makes the bid file. Messages go to the trace
    /// (MsgBox.ZaldaLioMock).
    /// </summary>
    public class OpenProjectTests : IDisposable
    {
        private static readonly string TestBin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        private readonly string root = Path.Combine(Path.GetTempPath(), "OpenProject_" + Guid.NewGuid().ToString("N"));
        private readonly string menu = Path.Combine(Application.StartupPath, "MenuBar.xml");
        private readonly string region;
        private readonly string savedMenu;
        private readonly bool madeRegion;
        private readonly bool madePlugin;
        private readonly bool wasMock = TBContext.Instance.IsMock;
        private readonly string wasBin = TBContext.Instance.BinPath;
        private readonly string wasTmp = TBContext.Instance.TemplateTmpPath;
        private readonly string wasTBDW = TBContext.Instance.TBDW;
        private readonly TorveRex.Bizlogic.@global.BasicDB.CAModeSelected wasMode = TBContext.Instance.IsSelectedEntity;
        private readonly string backup = Path.Combine(Application.StartupPath, "标书备份");
        private readonly bool hadBackup = Directory.Exists(Path.Combine(Application.StartupPath, "标书备份"));
        private readonly FieldInfo projectField = typeof(TBContext).GetField("m_ProjectFileInfo", BindingFlags.Instance | BindingFlags.NonPublic);
        private readonly object wasProject;
        private readonly Dictionary<string, Type> wasPages = new Dictionary<string, Type>(TBContext.Instance.FormTypelst);
        private readonly List<string> messages = new List<string>();
        private readonly TraceListener listener;

        public OpenProjectTests()
        {
            TestSupport.UseClientConfiguration();
            string bin = Path.Combine(root, "bin");
            Directory.CreateDirectory(Path.Combine(bin, "BasicDB"));
            File.Copy(Path.Combine(TestBin, "BasicDB", "ZJOpenGC.db3"), Path.Combine(bin, "BasicDB", "ZJOpenGC.db3"));
            TBContext.Instance.IsMock = true;
            TBContext.Instance.BinPath = bin;
            TorveRex.Bizlogic.@global.BasicDB.Instance.InitDB();
            // The region's plug-in where TBContext.ProjectFileInfo looks for the region's project class.
            region = Path.Combine(Application.StartupPath, "..", TBContext.Instance.Area);
            madeRegion = !Directory.Exists(region);
            madePlugin = !File.Exists(Path.Combine(region, "投标文件制作.UI.AlraZo.dll"));
            Directory.CreateDirectory(region);
            if (madePlugin) File.Copy(Path.Combine(TestBin, "投标文件制作.UI.AlraZo.dll"), Path.Combine(region, "投标文件制作.UI.AlraZo.dll"));
            wasProject = projectField.GetValue(TBContext.Instance);
            projectField.SetValue(TBContext.Instance, null);
            TBContext.Instance.TemplateTmpPath = null;
            // The region folder beside the start folder, where the context looks for the region's
            // own types (the bid-file maker): none here.
            Directory.CreateDirectory(Path.Combine(root, TBContext.Instance.Area));
            TBContext.CreateInstance();
            // The region's bid-file page, as the splash registers it.
            TBContext.Instance.FormTypelst["-100"] = typeof(TorveRex.UI.AlraZo.GenTouBiaoFile);
            savedMenu = File.Exists(menu) ? File.ReadAllText(menu) : null;
            File.Copy(Path.Combine(TestBin, "MenuBar.xml"), menu, true);
            listener = new Security.Tests.AlraZoPart.AlraZoTests.Catcher(messages);
            Trace.Listeners.Add(listener);
            MsgBox.ZaldaLioMock = true;
        }

        public void Dispose()
        {
            MsgBox.ZaldaLioMock = false;
            Trace.Listeners.Remove(listener);
            HomeWindowsTests.DetachWindows();
            if (savedMenu == null) File.Delete(menu); else File.WriteAllText(menu, savedMenu);
            TBContext.Instance.IsOpened = false;
            TBContext.Instance.ProjectFilePathName = "";
            projectField.SetValue(TBContext.Instance, wasProject);
            TBContext.Instance.FormTypelst.Clear();
            foreach (var page in wasPages) TBContext.Instance.FormTypelst.Add(page.Key, page.Value);
            TBContext.Instance.TemplateTmpPath = wasTmp;
            TBContext.Instance.TemplatePath = null;
            TBContext.Instance.TBDW = wasTBDW;
            TBContext.Instance.IsSelectedEntity = wasMode;
            if (!hadBackup && Directory.Exists(backup)) Directory.Delete(backup, true);
            TBContext.Instance.IsMock = wasMock;
            TBContext.Instance.BinPath = wasBin;
            if (madeRegion) Directory.Delete(region, true);
            else if (madePlugin) File.Delete(Path.Combine(region, "投标文件制作.UI.AlraZo.dll"));
            try { Directory.Delete(root, true); } catch (IOException) { }
        }

        /// <summary>
        /// A project file as the region's CreateProject packs one: its database (ZTBProjectDB.db3,
        /// the template's tables, the project row of the region and two nodes with their PDFs)
        /// zipped under the project password.
        /// </summary>
        private string Project()
        {
            string folder = Path.Combine(root, "p");
            string file = Path.Combine(folder, "ZTBProjectDB.db3");
            TorveRex.Bizlogic.@global.ProjectDB.CreateTemplate(file);
            var db = new TorveRex.Bizlogic.@global.ProjectDB(file);
            db.ExecuteNonQuery("insert into ProjectInfor (GCBH, GCMC, AreaName, XMType) values ('HS-001', @GCMC, @AreaName, '1')",
                new P<string>("霍山测试标段"), new P<string>(TBContext.Instance.Area));
            db.ExecuteNonQuery("insert into TBFileForm (FileName, FileLX, FileCatalog, DisplayType) values ('投标函', '0', '商务标', '2'), ('施工组织设计', '0', '技术标', '1')");
            foreach (string node in new[] { "投标函|商务标", "施工组织设计|技术标" })
            {
                string pdf = Path.Combine(root, node.Split('|')[0] + ".pdf");
                Security.Tests.Zenlanix.TestFiles.WritePdf(pdf, new[] { node });
                db.ExecuteNonQuery("insert into TBFiles (FileName, RealName, FileCatalog, FileType, ZBDYTimes, PDFFile) values (@n, @n, @c, '0', 0, @pdf)",
                    new P<string>(node.Split('|')[0]), new P<string>(node.Split('|')[1]), new P<byte[]>(File.ReadAllBytes(pdf)));
            }
            db.CloseConn();
            string zip = Path.Combine(root, "霍山测试标段.byeectbp");
            Assert.Equal("", new TorveRex.Bizlogic.Common.ZipFile().MakeZipFile(folder + "/", new[] { file }, zip, 6, "ZIP_PASSWORD_PLACEHOLDER", "", false));
            return zip;
        }

        [Fact]
        public void The_basic_window_opens_its_start_file_in_the_bid_file_page_and_says_when_a_recent_file_is_damaged()
        {
            string file = Project();
            string damaged = Path.Combine(root, "损坏.byeectbp");
            File.WriteAllBytes(damaged, new byte[] { 0x50, 0x4B, 3, 4, 1, 2, 3 });
            Reflect.ZaldaLioBinPath = TestBin;
            Reflect.ZaldaLioMock = true;
            try
            {
                TestSupport.RunOnSta(() =>
                {
                    using (frmHome home = new frmHome(TBContext.Instance))
                    {
                        // As Program.Main hands the window the file of its command line.
                        home.CurrentProjectPath = file;
                        typeof(frmHome).GetMethod("InitApp_OnHomePage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(home, null);
                        Assert.True(TBContext.Instance.IsOpened, string.Join(" | ", messages));
                        Assert.Equal("霍山测试标段", TBContext.Instance.ProjectFileInfo.CurrentProject.GCMC);
                        Assert.Equal("TorveRex.UI.GenBiaoShu.BDSC", home.CurrentMainForm.GetType().FullName);
                        DataGridView nodes = (DataGridView)home.mainPanel.Controls.Find("dataGridView1", true).Single();
                        Assert.Equal(new[] { "投标函", "施工组织设计" }, nodes.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                        Assert.Equal(new[] { "已转换", "已转换" }, nodes.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[2].Value));

                        // A node sealed (the seal view keeps its PDF), then 生成投标文件 in the CA mode
                        // frmHomeTab.CheckCA sets with no key plugged in; the bidder confirms the
                        // information. The bid file beside the project reads back as the opening reads one.
                        string sealedPdf = Path.Combine(root, "sealed.pdf");
                        Security.Tests.Zenlanix.TestFiles.WritePdf(sealedPdf, new[] { "sealed" });
                        TBContext.Instance.ProjectFileInfo.SaveSignedPDF("投标函", "商务标", sealedPdf, "");
                        TBContext.Instance.IsSelectedEntity = TorveRex.Bizlogic.@global.BasicDB.CAModeSelected.Off;
                        TBContext.Instance.TBDW = "霍山测试建设有限公司";
                        Timer confirm = new Timer { Interval = 300 };
                        confirm.Tick += delegate
                        {
                            Form dlg = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is TorveRex.UI.AlraZo.BiaoShuInfoConfirm && f.Visible);
                            if (dlg != null) ((Button)dlg.Controls.Find("btnOK", true)[0]).PerformClick();
                        };
                        confirm.Start();
                        // The button's click (PerformClick skips a button of a window not shown).
                        typeof(Button).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(home.mainPanel.Controls.Find("pStepGen", true).Single(), new object[] { EventArgs.Empty });
                        confirm.Stop();
                        string made = Path.Combine(root, "霍山测试标段(不加密)" + TorveRex.Bizlogic.@global.BasicDB.Instance.FileFilter.Replace(".", ".n") + "TF");
                        Assert.True(File.Exists(made), string.Join(" | ", messages));
                        var read = new TorveRex.Bizlogic.@global.TBFileInfo(Path.Combine(root, "read"));
                        read.InitTBInfo(made);
                        DataView files = read.GetTBFileTender();
                        Assert.Equal(2, files.Count);
                        Assert.Equal(File.ReadAllBytes(sealedPdf), (byte[])files[0]["BinFile"]);

                        // Saved, the project opens again from the recent-file menu with its PDFs.
                        Assert.True(TBContext.Instance.SaveProject(false));
                        typeof(frmHome).GetMethod("tsHistoryItem_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(home, new object[] { new ToolStripMenuItem("1 " + file), EventArgs.Empty });
                        Assert.True(TBContext.Instance.ProjectFileInfo.PDFIsGen("施工组织设计", "技术标"));

                        // The recent-file menu opens a damaged file: the project manager says so.
                        ToolStripMenuItem recent = new ToolStripMenuItem("1 " + damaged);
                        typeof(frmHome).GetMethod("tsHistoryItem_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(home, new object[] { recent, EventArgs.Empty });
                        Assert.Contains("文件已经损坏!", messages);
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
        public void Opening_a_project_in_the_default_work_folder_keeps_the_printers_template_database()
        {
            string file = Project();
            string printer = Path.Combine(TBContext.Instance.BinPath, "Template", "Template.db3");
            Directory.CreateDirectory(Path.GetDirectoryName(printer));
            File.Copy(Path.Combine(TestBin, "Template", "Template.db3"), printer);
            TBContext.Instance.TemplatePath = null;
            Assert.True(((TorveRex.Bizlogic.@global.ProjectFileInfo)TBContext.Instance.ProjectFileInfo).OpenProject(file), string.Join(" | ", messages));
            Assert.True(File.Exists(Path.Combine(TBContext.Instance.BinPath, "FileTemp", "Template", "Project.db3")));
            Assert.True(File.Exists(printer));
        }

        [Fact]
        public void The_left_bar_project_manager_asks_for_the_project_file_and_shows_it_in_the_bid_file_page()
        {
            string file = Project();
            Reflect.ZaldaLioBinPath = TestBin;
            Reflect.ZaldaLioMock = true;
            try
            {
                TestSupport.RunOnSta(() =>
                {
                    using (frmHome home = new frmHome(TBContext.Instance))
                    {
                        var button = home.lstLToolbar.Items.Cast<DSkin.DirectUI.DuiBaseControl>().Single(i => i.Name == "项目管理");
                        Control[] shown = home.mainPanel.Controls.Cast<Control>().ToArray();
                        string opened = TBContext.Instance.ProjectFilePathName;
                        HomeWindowsTests.Answer<Form>(dialog => Choose(dialog, null));
                        home.OneTool_MouseClick(button, null);
                        Assert.Equal(shown, home.mainPanel.Controls.Cast<Control>());
                        Assert.Equal(opened, TBContext.Instance.ProjectFilePathName);

                        HomeWindowsTests.Answer<Form>(dialog => Choose(dialog, file));
                        home.OneTool_MouseClick(button, null);
                        Assert.True(TBContext.Instance.IsOpened, string.Join(" | ", messages));
                        Assert.Equal(file, TBContext.Instance.ProjectFilePathName);
                        Assert.Equal("TorveRex.UI.GenBiaoShu.BDSC", home.CurrentMainForm.GetType().FullName);
                        DataGridView nodes = (DataGridView)home.mainPanel.Controls.Find("dataGridView1", true).Single();
                        Assert.Equal(new[] { "投标函", "施工组织设计" }, nodes.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value));
                    }
                });
            }
            finally
            {
                Reflect.ZaldaLioMock = false;
                Reflect.ZaldaLioBinPath = null;
            }
        }

        /// <summary>Answers Mono's open-file dialog, whose controls its owner FileDialog holds: the file, or Cancel for null.</summary>
        private static void Choose(Form dialog, string file)
        {
            object owner = dialog.GetType().GetField("owner", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
            Func<string, object> control = name => typeof(FileDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
            if (file != null) ((ComboBox)control("fileNameComboBox")).Text = file;
            ((Button)control(file == null ? "cancelButton" : "openSaveButton")).PerformClick();
        }
    }
}
