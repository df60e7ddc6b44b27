using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TorveRex;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Entities;
using TorveRex.Bizlogic.global;
using Xunit;
using ZaldaLio.Common;

namespace Security.Tests.AlraZoPart
{
    /// <summary>
    /// 024's plug-in pages (the 霍山 region's TorveRex.UI.AlraZo) through their own code. The main
    /// program finds them as its splash's LoadAssembly does: every BaseForm of the plug-in marked
    /// [TBUI(code, replace)] is registered in TBContext.FormTypelst under its code (a replacing one
    /// takes the place of one already there); the page is then made from the registered type.
    /// TBContext and BasicDB are process-wide, as in 019's tests. Messages go to the trace log
    /// (MsgBox.ZaldaLioMock), where the tests read them. Run with MONO_IOMAP=all.
    /// </summary>
    [Collection("TorveRex.Bizlogic context")]
    public class AlraZoTests : IDisposable
    {
        private static readonly string TestBin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        private readonly string work;
        private readonly List<string> messages = new List<string>();
        private readonly TraceListener listener;

        internal class Catcher : TraceListener
        {
            private readonly List<string> into;
            public Catcher(List<string> into) { this.into = into; }
            public override void Write(string message) { }
            public override void WriteLine(string message) { lock (into) into.Add(message); }
        }

        public AlraZoTests()
        {
            work = Path.Combine(Path.GetTempPath(), "AlraZo_" + Guid.NewGuid().ToString("N"));
            string bin = Path.Combine(work, "bin");
            Directory.CreateDirectory(Path.Combine(bin, "BasicDB"));
            File.Copy(Path.Combine(TestBin, "BasicDB", "ZJOpenGC.db3"), Path.Combine(bin, "BasicDB", "ZJOpenGC.db3"));
            TBContext.Instance.IsMock = true;
            TBContext.Instance.BinPath = bin;
            BasicDB.Instance.InitDB();
            // The region's project class, as TBContext.ProjectFileInfo takes it from the region's
            // plug-in (TorveRex.Bizlogic.<region>.ProjectFileInfo, made and given the context). The
            // plug-in folder TBContext scans lies beside the test host's, shared by every run, so the
            // class is taken from the plug-in assembly the tests load.
            Type type = typeof(TorveRex.UI.AlraZo.CheckBSForm).Assembly.GetType("TorveRex.Bizlogic." + TBContext.Instance.Area + ".ProjectFileInfo");
            var project = (TorveRex.Bizlogic.ProjectFileInfo)Activator.CreateInstance(type);
            project.Init(TBContext.Instance);
            typeof(TBContext).GetField("m_ProjectFileInfo", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(TBContext.Instance, project);
            TBContext.Instance.TemplateTmpPath = Path.Combine(work, "tmp") + "\\";
            Directory.CreateDirectory(Path.Combine(work, "tmp"));
            TBContext.Instance.QDHandAreaPath = "";
            TBContext.Instance.ProjectFileInfo.CurrentProject = new ProjectInfor { XMType = "1", BiaoDuanType = "1", GCBH = "HS-001", GCMC = "霍山测试标段" };
            listener = new Catcher(messages);
            Trace.Listeners.Add(listener);
            MsgBox.ZaldaLioMock = true;
        }

        public void Dispose()
        {
            MsgBox.ZaldaLioMock = false;
            Trace.Listeners.Remove(listener);
            TBContext.Instance.QDHandAreaPath = "";
            TBContext.Instance.TemplatePath = null;
        }

        /// <summary>Registers the plug-in's marked forms as the splash's LoadAssembly does.</summary>
        private static Dictionary<string, Type> Register(Assembly plugin)
        {
            TBContext.Instance.FormTypelst.Clear();
            foreach (Type type in plugin.GetTypes())
            {
                if (!ComFunction.IsBaseOfType(type, typeof(BaseForm)))
                    continue;
                foreach (TBUIAttribute attr in type.GetCustomAttributes(typeof(TBUIAttribute), true))
                {
                    if (!TBContext.Instance.FormTypelst.ContainsKey(attr.DisplayType))
                        TBContext.Instance.FormTypelst.Add(attr.DisplayType, type);
                    else if (attr.ReplaceBZB)
                        TBContext.Instance.FormTypelst[attr.DisplayType] = type;
                }
            }
            return TBContext.Instance.FormTypelst;
        }

        private static BaseForm Open(string code)
        {
            Type type = Register(typeof(TorveRex.UI.AlraZo.CheckBSForm).Assembly)[code];
            BaseForm form = (BaseForm)Activator.CreateInstance(type);
            form.TBContext = TBContext.Instance;
            return form;
        }

        /// <summary>A project database with the tables the pages write (TBFiles, ProjectInforEx), its node files in its work folder's saveData.</summary>
        private string MakeProject(params string[] sql)
        {
            string folder = Path.Combine(work, "Template");
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "Project.db3");
            Alvorio.ZTB.Core.ImportCommon.CopyDB2(file);
            var db = new Alvorio.Data.DB(file, "", Alvorio.Data.ProviderType.SQLite);
            db.ExecuteNonQuery("create table TBFiles (ID integer primary key, FileName text, RealName text, FileCatalog text, FileType text, FileGuid text, FileLX text, ZBDYTimes int, BinFile blob, PDFFile blob)");
            db.ExecuteNonQuery("create table ProjectInforEx (KeyName text, KeyValue text)");
            foreach (string q in sql) db.ExecuteNonQuery(q);
            db.CloseConn();
            TBContext.Instance.ProjectFileInfo.ProjectFile = file;
            TBContext.Instance.TemplatePath = folder;
            return file;
        }

        /// <summary>
        /// Answers the next file dialog (Mono's own dialog form) with the file: types its path in the
        /// dialog's file-name box and presses its open button, once the dialog shows.
        /// </summary>
        private static Timer AnswerFileDialog(string file)
        {
            // Mono's dialog opens in the folder it showed last (~/.mono/mwf_config) and hangs where
            // that folder is gone: it opens in the file's folder instead.
            typeof(Form).Assembly.GetType("System.Windows.Forms.MWFConfig")?
                .GetMethod("SetValue", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)?
                .Invoke(null, new object[] { "FileDialog", "LastFolder", Path.GetDirectoryName(file) });
            Timer timer = new Timer { Interval = 200 };
            timer.Tick += delegate
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (!f.Visible || f is BaseForm)
                        continue;
                    ComboBox name = null;
                    Button open = null;
                    Find(f, ref name, ref open);
                    if (name == null || open == null)
                        continue;
                    timer.Stop();
                    name.Text = file;
                    open.PerformClick();
                    return;
                }
            };
            timer.Start();
            return timer;
        }

        private static void Find(Control parent, ref ComboBox name, ref Button open)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is ComboBox && ((ComboBox)c).DropDownStyle == ComboBoxStyle.DropDown && name == null)
                    name = (ComboBox)c;
                if (c is Button && c.Text.Replace("&", "") == "Open")
                    open = (Button)c;
                Find(c, ref name, ref open);
            }
        }

        [Fact]
        public void FrmXMLQDImportsAnXmlBillListsItsItemsAndKeepsItInTheProject()
        {
            string project = MakeProject("insert into ProjectInforEx values ('TBQDFile', 'xml')");
            var form = (TorveRex.UI.AlraZo.frmXMLQD)Open("3");
            form.OpenNodeName = "工程量清单";
            form.FileCatalog = "经济标";
            string bill = Path.Combine(work, "bill.xml");
            File.WriteAllText(bill, "<JingJiBiao Xmmc=\"霍山测试\"><Dxgcxx Dxgcbh=\"DX01\" Dxgcmc=\"主楼\"/><Dxgcxx Dxgcbh=\"DX02\" Dxgcmc=\"附楼\"/></JingJiBiao>");
            form.Show();
            ToolStripButton add = (ToolStripButton)typeof(TorveRex_UI.QDManage.frmXMLQD).GetField("toolAdd", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            Timer answer = AnswerFileDialog(bill);

            add.PerformClick();
            answer.Stop();

            Assert.DoesNotContain(messages, m => m.StartsWith("请导入正确清单"));
            DataGridView grid = (DataGridView)typeof(TorveRex_UI.QDManage.frmXMLQD).GetField("dgvList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            DataTable items = (DataTable)grid.DataSource;
            Assert.Equal(2, items.Rows.Count);
            Assert.Equal("2", items.Rows[1]["XH"]);
            Assert.Equal("DX02", items.Rows[1]["BH"]);
            Assert.Equal("附楼", items.Rows[1]["Name"]);
            // The node's copy (type 0) and the bill as imported (type 330) are kept in the project.
            var db = new Alvorio.Data.DB(project, "", Alvorio.Data.ProviderType.SQLite);
            DataView rows = db.ExecuteDataView("select RealName, FileCatalog, FileType from TBFiles order by FileType");
            db.CloseConn();
            Assert.Equal(2, rows.Count);
            Assert.Equal("工程量清单", rows[0]["RealName"]);
            Assert.Equal("0", rows[0]["FileType"]);
            Assert.Equal("投标原始清单", rows[1]["RealName"]);
            Assert.Equal("330", rows[1]["FileType"]);
            Assert.Equal(File.ReadAllBytes(bill), File.ReadAllBytes(Path.Combine(work, "Template", "saveData", "投标原始清单")));

            // Converting the bill to its PDF needs the region's converter (清单\QDPDFWriterDlg.dll
            // beside the program), which this machine lacks: the page says so and stays usable.
            ToolStripButton convert = (ToolStripButton)typeof(TorveRex_UI.QDManage.frmXMLQD).GetField("toolBtnSCQD", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            convert.PerformClick();
            Assert.Contains("转换PDF处理程序不存在!", messages);
            Assert.True(convert.Enabled);
            form.Close();
        }

        [Fact]
        public void MeterialImportImportsAPdfForTheNode()
        {
            // The largest document a page takes (MB), a setting of the region database.
            var basic = new Alvorio.Data.DB(Path.Combine(TBContext.Instance.BinPath, "BasicDB", "ZJOpenGC.db3"), "AlvorioBZBTB", Alvorio.Data.ProviderType.SQLite);
            basic.ExecuteNonQuery("insert into Frame_Config (ConfigName, ConfigValue) values ('FileSize', @v)", new Alvorio.Data.P<string>(new Trip3DES().EncryptString("20", "FileSize")));
            basic.CloseConn();
            string project = MakeProject();
            Assert.Same(Register(typeof(TorveRex.UI.AlraZo.MeterialImport).Assembly)["8"], TBContext.Instance.FormTypelst["25"]);
            var form = (TorveRex.UI.AlraZo.MeterialImport)Open("25");
            form.OpenNodeName = "营业执照";
            form.FileCatalog = "资格审查";
            form.Show();
            Button import = (Button)typeof(TorveRex.UI.WordShow.MeterialImport).GetField("btnImportFile", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);

            string licence = Path.Combine(work, "licence.pdf");
            Security.Tests.Zenlanix.TestFiles.WritePdf(licence, new[] { "Huoshan licence" });
            Timer answer = AnswerFileDialog(licence);
            import.PerformClick();
            answer.Stop();

            var db = new Alvorio.Data.DB(project, "", Alvorio.Data.ProviderType.SQLite);
            DataView rows = db.ExecuteDataView("select RealName, FileCatalog, FileLX from TBFiles");
            db.CloseConn();
            Assert.Single(rows.Cast<DataRowView>());
            Assert.Equal("营业执照", rows[0]["RealName"]);
            Assert.Equal("资格审查", rows[0]["FileCatalog"]);
            Assert.Equal("83", Convert.ToString(rows[0]["FileLX"]));   // an imported PDF
            Assert.Equal(File.ReadAllBytes(licence), File.ReadAllBytes(Path.Combine(work, "Template", "saveData", "营业执照")));
            Assert.Equal(File.ReadAllBytes(licence), File.ReadAllBytes(Path.Combine(work, "Template", "saveData", "营业执照.pdf")));
            form.Close();
        }

        /// <summary>A Windows-style (UNC) form of a local path: with MONO_IOMAP=all "\\\\tmp\\x" is /tmp/x.</summary>
        private static string AsUnc(string path)
        {
            return @"\\" + Path.GetFullPath(path).TrimStart('/').Replace('/', '\\');
        }

        /// <summary>
        /// A tender file (.zbf) as 018's CommonCA.CreateZBFile_NJSL writes it: the envelope with the
        /// tender's id, version, the tenderer's certificates and signature, and the package (a zip of
        /// PBZB.xml and the tender's documents) in base64.
        /// </summary>
        private string MakeTender(string area = "霍山专区", string encryptCert = null)
        {
            string package = Path.Combine(work, "package");
            Directory.CreateDirectory(package);
            File.WriteAllText(Path.Combine(package, "PBZB.xml"),
                "<XiangMuInfo XiangMuMC=\"霍山县城区道路工程\" XiangMuBM=\"XM-2026-01\" BiaoDuanBM=\"HS-BD-01\" BiaoDuanMC=\"一标段\" ZhaoBiaoDL=\"霍山招标代理\" JianSheDW=\"霍山县住建局\""
                + " ProjectType=\"1\" BiaoDuanType=\"1\" UseZBTempName=\"施工招标文件\" UseZBTempCode=\"HSSG\" AreaName=\"" + area + "\" TechAB=\"1\" TechPFLX=\"1\" ZBQDFileName=\"EcoMain.xml\">"
                + "<BiaoShu>"
                + "<ZBFileTender><ZBFile FileName=\"招标公告.pdf\" RealName=\"招标公告\" FileType=\"1\" FileLX=\"83\" SignatureType=\"0\"/></ZBFileTender>"
                + "<TBFileTender>"
                + "<TBFile FileName=\"投标函.xml\" RealName=\"投标函\" FileLX=\"0\" FileCatalog=\"商务标\" DisplayType=\"2\" IsNeedQianZhang=\"1\"/>"
                + "<TBFile FileName=\"\" RealName=\"工程量清单\" FileLX=\"0\" FileCatalog=\"经济标\" DisplayType=\"3\" IsNeedQianZhang=\"0\"/>"
                + "<TBFile FileName=\"\" RealName=\"施工组织设计\" FileLX=\"0\" FileCatalog=\"技术标\" DisplayType=\"1\" IsNeedQianZhang=\"1\"/>"
                + "</TBFileTender>"
                + "<TechPS><PS PSYS=\"施工方案与技术措施\" MapUrl=\"技术标/施工组织设计\" PFDMapDesp=\"0\"/><PS PSYS=\"BIM模型\" MapUrl=\"技术标\" PFDMapDesp=\"1\"/></TechPS>"
                + "<KBInfo><Attribute MC=\"投标总价\" DW=\"元\" Type=\"1\" AttributeBeiZhu=\"Tbzj\"/><Attribute MC=\"工期\" DW=\"日历天\" Type=\"0\" AttributeBeiZhu=\"Gq\"/></KBInfo>"
                + "<ZBExInfo><Info KeyName=\"TBQDFile\" Value=\"xml\"/><Info KeyName=\"XSDCode\" Value=\"\"/></ZBExInfo>"
                + "</BiaoShu></XiangMuInfo>");
            File.WriteAllText(Path.Combine(package, "投标函.xml"), "<TouBiaoHan/>");
            File.WriteAllText(Path.Combine(package, "招标公告.pdf"), "%PDF-1.4 招标公告");
            File.WriteAllText(Path.Combine(package, "EcoMain.xml"), "<JingJiBiao><Dxgcxx Dxgcbh=\"DX01\" Dxgcmc=\"道路\"/></JingJiBiao>");
            string zip = Path.Combine(work, "package.zip");
            System.IO.Compression.ZipFile.CreateFromDirectory(package, zip);
            string signCert = Convert.ToBase64String(new byte[] { 0x30, 0x01, 0x02 });
            string zbf = Path.Combine(work, "霍山县城区道路工程.HSZF");
            File.WriteAllText(zbf, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<ZBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n"
                + "<ZBGuid>9a1b6e20-0000-4000-8000-000000000024</ZBGuid><UserIdentifier>KEY-1</UserIdentifier>"
                + "<ZBFileContent>" + Convert.ToBase64String(File.ReadAllBytes(zip)) + "</ZBFileContent>\r\n"
                + "<ZBRPublicKey>" + signCert + "</ZBRPublicKey><ZBREncryptPublicKey>" + (encryptCert ?? signCert) + "</ZBREncryptPublicKey>"
                + "<ZBFileDigitalSignal>" + Convert.ToBase64String(new byte[] { 9, 8, 7 }) + "</ZBFileDigitalSignal>"
                + "<IsHaveCAD>0</IsHaveCAD><BiaoDuanNo>HS-BD-01</BiaoDuanNo><BiaoDuanName>一标段</BiaoDuanName><UnitName>霍山县住建局</UnitName>"
                + "<Version>3.1</Version><SoftName>招标文件制作</SoftName></ZBFile>");
            return zbf;
        }

        [Fact]
        public void ProjectFileInfoCreatesAProjectFromATenderAndOpensIt()
        {
            var project = (TorveRex.Bizlogic.global.ProjectFileInfo)TBContext.Instance.ProjectFileInfo;
            TBContext.Instance.TemplatePath = AsUnc(Path.Combine(work, "Template"));
            TBContext.Instance.OpenModel = TBContext.OCType.Normal;

            var zbInfo = new ZBFileInfo(Path.Combine(work, "zbtmp"));
            zbInfo.InitFormFile(MakeTender());
            zbInfo.SeparateZBFile();
            string prj = AsUnc(Path.Combine(work, "霍山县城区道路工程.HSTF"));
            project.CreateProject(prj, zbInfo);

            Assert.True(File.Exists(Path.Combine(work, "霍山县城区道路工程.HSTF")));
            Assert.Equal("HS-BD-01", project.CurrentProject.GCBH);
            Assert.Equal(0, project.CurrentProject.IsZGYS);

            // Open it again, as a fresh start of the program would.
            project.CurrentProject = null;
            Assert.True(project.OpenProject(prj));

            Assert.True(TBContext.Instance.IsOpened);
            Assert.Equal("霍山县城区道路工程", project.CurrentProject.XiangMuMC);
            Assert.Equal("霍山专区", TBContext.Instance.DQInfo);
            Assert.Equal("9a1b6e20-0000-4000-8000-000000000024", project.ExecuteToString("select UseZBFileGuid from ProjectInfor"));
            Assert.Equal("1", project.ExecuteToString("select TechAB from ProjectInfor"));
            Assert.Equal("xml", project.GetProjectInforEx("TBQDFile"));
            // The tender's documents are the project's (amendment round 0), under the tender's id.
            DataView zb = project.GetZBFileForm();
            Assert.Equal("招标公告", zb[0]["RealName"]);
            Assert.Equal("9a1b6e20-0000-4000-8000-000000000024", project.ExecuteToString("select FileGuid from TBFiles where RealName='招标公告'"));
            Assert.Equal(3, project.ExecuteToInt("select count(*) from TBFileForm"));
            Assert.Equal(2, project.ExecuteToInt("select count(*) from TBYiLanBiao"));
            // The technical outline: the root, its three parts, the attachments, and the tender's review item for the Word outline.
            Assert.Equal(1, project.ExecuteToInt("select count(*) from TechTreeList where NodeName='施工方案与技术措施'"));
            Assert.Equal(0, project.ExecuteToInt("select count(*) from TechTreeList where NodeName='BIM模型'"));
            // The bid letter's template was written out to the project's files when it opened.
            Assert.Equal("<TouBiaoHan/>", File.ReadAllText(Path.Combine(work, "Template", "saveData", "投标函")));
        }

        /// <summary>The region's project class, made from a tender into a project file (as the program's new-project step).</summary>
        private TorveRex.Bizlogic.global.ProjectFileInfo CreateFrom(string tender, string prj)
        {
            var project = (TorveRex.Bizlogic.global.ProjectFileInfo)TBContext.Instance.ProjectFileInfo;
            TBContext.Instance.TemplatePath = AsUnc(Path.Combine(work, "Template"));
            TBContext.Instance.OpenModel = TBContext.OCType.Normal;
            var zbInfo = new ZBFileInfo(Path.Combine(work, "zbtmp"));
            zbInfo.InitFormFile(tender);
            zbInfo.SeparateZBFile();
            project.CreateProject(AsUnc(prj), zbInfo);
            return project;
        }

        [Fact]
        public void ProjectFileInfoRefusesAProjectOfAnotherRegion()
        {
            string prj = Path.Combine(work, "外地工程.HSTF");
            var project = CreateFrom(MakeTender("某地专区"), prj);
            TBContext.Instance.IsOpened = false;

            Assert.False(project.OpenProject(AsUnc(prj)));

            Assert.Contains("此投标文件制作软件不能打开此文件，请选择对应的投标文件制作软件!", messages);
            Assert.False(TBContext.Instance.IsOpened);
        }

        [Fact]
        public void ProjectFileInfoWithEncryptionNeedsTheTenderersEncryptionCertificate()
        {
            var basic = new Alvorio.Data.DB(Path.Combine(TBContext.Instance.BinPath, "BasicDB", "ZJOpenGC.db3"), "AlvorioBZBTB", Alvorio.Data.ProviderType.SQLite);
            basic.ExecuteNonQuery("insert into Frame_Config (ConfigName, ConfigValue) values ('JiaMi', @v)", new Alvorio.Data.P<string>(new Trip3DES().EncryptString("2", "JiaMi")));
            basic.CloseConn();

            Exception ex = Assert.ThrowsAny<Exception>(() => CreateFrom(MakeTender(encryptCert: ""), Path.Combine(work, "无加密证书.HSTF")));

            Assert.Equal("您使用的招标文件加密证书有误，请联系代理！", ex.Message);
            Assert.False(File.Exists(Path.Combine(work, "无加密证书.HSTF")));
        }

        [Fact]
        public void CheckBSFormWithoutTheRegionsBillConverterSaysSo()
        {
            BaseForm form = Open("-101");
            Assert.IsType<TorveRex.UI.AlraZo.CheckBSForm>(form);
            string zb = Path.Combine(work, "zb.xml"), tb = Path.Combine(work, "tb.xml");
            File.WriteAllText(zb, "<JingJiBiao/>");
            File.WriteAllText(tb, "<JingJiBiao/>");

            ((TorveRex.UI.AlraZo.CheckBSForm)form).CallQDCheck(zb, tb, "", "霍山专区");

            // The older mode loads the region's QDPDFWriterDlg.dll first; this machine has none.
            Assert.Contains("转换PDF处理程序不存在!", messages);
            form.Dispose();
        }

        [Fact]
        public void CheckBSFormSummaryShowsDashesBeforeAnyCheckAndCountsErrorsAfter()
        {
            var form = (TorveRex.UI.AlraZo.CheckBSForm)Open("-101");
            TBContext.Instance.QDHandAreaPath = Path.Combine(work, "handler");
            string file = Path.Combine(work, "123.db3");
            Alvorio.ZTB.Core.ImportCommon.CopyDB2(file);
            var db = new Alvorio.Data.DB(file, "", Alvorio.Data.ProviderType.SQLite);
            db.ExecuteNonQuery("create table if not exists QD_BiaoDuan (Bh text)");
            db.ExecuteNonQuery("create table if not exists QD_Eval_Errors (DanWeiGCNo text, IsOK text, ErrorCode text)");
            db.ExecuteNonQuery("create table if not exists QD_TB_QingDan (DanWeiGCNo text, Dj real)");
            MethodInfo show = typeof(TorveRex.UI.AlraZo.CheckBSForm).GetMethod("ShowTable", BindingFlags.Instance | BindingFlags.NonPublic);
            FieldInfo tableField = typeof(TorveRex.UI.GenBiaoShu.CheckBSForm).GetField("table", BindingFlags.Instance | BindingFlags.NonPublic);

            show.Invoke(form, new object[] { "汇总", "QBHZ", 0, db });
            DataTable summary = (DataTable)tableField.GetValue(form);
            Assert.Equal(6, summary.Rows.Count);
            foreach (DataRow row in summary.Rows)
                Assert.Equal("-", row["Value"]);

            db.ExecuteNonQuery("insert into QD_BiaoDuan values ('1')");
            db.ExecuteNonQuery("insert into QD_Eval_Errors values ('D1','0','10'), ('D1','0','10'), ('D1','1','10'), ('D1','0','35')");
            db.ExecuteNonQuery("insert into QD_TB_QingDan values ('D1', 0), ('D1', 12.5)");
            show.Invoke(form, new object[] { "汇总", "QBHZ", 0, db });
            summary = (DataTable)tableField.GetValue(form);
            Assert.Equal("2", summary.Rows[0]["Value"]);   // 清单符合性: the two open code-10 errors
            Assert.Equal("1", summary.Rows[1]["Value"]);   // 单价为零
            Assert.Equal("1", summary.Rows[5]["Value"]);   // 计算错误 (code 35)

            // The detail list of a check shows its open errors, their code named by the check.
            show.Invoke(form, new object[] { "清单符合性检查", "QD_Eval_Errors", 0, db });
            DataGridView grid = (DataGridView)typeof(TorveRex.UI.GenBiaoShu.CheckBSForm).GetField("dgDataShow", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
            DataView rows = (DataView)grid.DataSource;
            Assert.Equal(2, rows.Count);
            Assert.Equal("清单符合性检查", rows[0]["ErrorCode"]);
            db.CloseConn();
            form.Dispose();
        }


        [Fact]
        public void BiaoShuInfoConfirmHoldsTheBidPriceToTheBillAndKeepsTheConfirmedValues()
        {
            string area = BasicDB.Instance.XSDCheckArea;
            BasicDB.Instance.XSDCheckArea = "145";   // a region whose bills hold the price at JingJiBiao/TouBiaoXx@Tbzj
            try
            {
                MakeProject(
                    "create table TBYiLanBiao (ID integer primary key autoincrement, MC text, DW text, Type text, AttributeBeiZhu text, Value text)",
                    "insert into TBYiLanBiao (MC,DW,Type,AttributeBeiZhu,Value) values ('投标总价','元','1','Tbzj','1000.00')",
                    "insert into TBYiLanBiao (MC,DW,Type,AttributeBeiZhu,Value) values ('工期','日历天','0','Gq','')",
                    "insert into TBYiLanBiao (MC,DW,Type,AttributeBeiZhu,Value) values ('备注','','0','Bz','')");
                TBContext.Instance.ProjectFileInfo.ExecuteNonQuery("insert into TBFiles (FileName,RealName,FileType,ZBDYTimes) values ('投标清单.xml','投标清单','330',0)");
                Directory.CreateDirectory(Path.Combine(work, "Template", "saveData"));
                File.WriteAllText(Path.Combine(work, "Template", "saveData", "投标清单"), "<JingJiBiao><TouBiaoXx Tbzj=\"1200.00\"/></JingJiBiao>");
                TBContext.Instance.ProjectFileInfo.CurrentProject.UseZBTempCode = "HSSG";

                // As GenTouBiaoFile's ShowConvertFrm opens it; the bidder fills the term in
                // full-width digits and confirms, is told the price differs from the bill's, puts
                // the bill's price and confirms again.
                var dlg = new TorveRex.UI.AlraZo.BiaoShuInfoConfirm { TBContext = TBContext.Instance, lstPdfLinks = new List<string>() };
                int step = 0;
                Timer timer = new Timer { Interval = 300 };
                timer.Tick += delegate
                {
                    if (!dlg.Visible) return;
                    Button ok = (Button)dlg.Controls.Find("btnOK", true)[0];
                    if (step == 0)
                    {
                        dlg.KBYLB.Rows[1]["value"] = "３６５";
                        ok.PerformClick();
                        step = 1;
                    }
                    else if (step == 1)
                    {
                        dlg.KBYLB.Rows[0]["value"] = "1200.00";
                        ok.PerformClick();
                        step = 2;
                    }
                    else
                    {
                        dlg.Close();   // a third tick: the dialog did not close on the second OK
                    }
                };
                timer.Start();
                DialogResult result = dlg.ShowDialog();
                timer.Stop();

                Assert.Contains(messages, m => m.Contains("投标总价与清单中的不一致") && m.Contains("标书信息确认：1000.00元") && m.Contains("清单：1200.00元"));
                Assert.Equal(DialogResult.OK, result);
                Assert.Equal(2, step);
                DataView kept = TBContext.Instance.ProjectFileInfo.ExecuteDataView("select MC,Value from TBYiLanBiao order by ID", null);
                Assert.Equal("1200.00", kept[0]["Value"]);
                Assert.Equal("365", kept[1]["Value"]);   // the full-width digits made plain
                Assert.Equal(" ", kept[2]["Value"]);     // the remark may stay empty: a space
                dlg.Dispose();
            }
            finally
            {
                BasicDB.Instance.XSDCheckArea = area;
            }
        }

        /// <summary>A one-page PDF with the text, written by hand (objects, cross-reference table, trailer).</summary>
        private string MakePdf(string name, string text)
        {
            string content = "BT /F1 12 Tf 72 720 Td (" + text + ") Tj ET";
            string[] objs =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>"
            };
            var pdf = new System.Text.StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objs.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objs.Length + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objs.Length + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            string path = Path.Combine(work, name);
            File.WriteAllBytes(path, System.Text.Encoding.ASCII.GetBytes(pdf.ToString()));
            return path;
        }

        /// <summary>
        /// A project of two nodes (投标函, 施工组织设计) with its bid-opening summary, open for the
        /// bid-file page: the nodes' PDFs as given (null: the node is kept without a PDF), no CA key.
        /// </summary>
        private void MakeGenProject(string letterPdf, string designPdf)
        {
            string folder = Path.Combine(work, "Template");
            Directory.CreateDirectory(folder);
            string db = Path.Combine(folder, "Project.db3");
            ProjectDB.CreateTemplate(db);
            var project = TBContext.Instance.ProjectFileInfo;
            project.ProjectFile = db;
            project.ExecuteNonQuery("insert into ProjectInfor (XiangMuMC,GCBH,GCMC,ZBDL,JSDW) values ('霍山测试项目','HS-001','霍山测试标段','霍山招标代理','霍山建设单位')");
            project.ExecuteNonQuery("insert into TBFileForm (FileName,FileLX,FileCatalog,DisplayType,IsNeedQianZhang) values ('投标函','0','商务标','2','0'), ('施工组织设计','0','技术标','1','0')");
            project.ExecuteNonQuery("insert into TBYiLanBiao (MC,DW,Type,AttributeBeiZhu,Value) values ('投标总价','元','1','Tbzj','1200.00'), ('工期','日历天','0','Gq','365')");
            TBContext.Instance.TemplatePath = Path.Combine(work, "gen");
            Directory.CreateDirectory(TBContext.Instance.TemplatePath);
            project.SavePDF("投标函", "商务标", letterPdf);
            if (designPdf != null)
                project.SavePDF("施工组织设计", "技术标", designPdf);
            else
                project.SaveFile("施工组织设计", "技术标", letterPdf, "0", "");
            ProjectInfor info = project.CurrentProject;
            info.XiangMuMC = "霍山测试项目"; info.ZBDL = "霍山招标代理"; info.JSDW = "霍山建设单位"; info.UseZBTempCode = "HSSG";
            TBContext.Instance.ProjectFilePathName = Path.Combine(work, "霍山测试标段.prj");
            TBContext.Instance.TBDW = "霍山测试建设有限公司";
            TBContext.Instance.IsSelectedEntity = BasicDB.CAModeSelected.Off;
            // The region's folder beside the program's, where the context looks for the region's
            // own types (the bid-file maker): none here, so the standard one makes the file.
            Directory.CreateDirectory(Path.Combine(work, TBContext.Instance.Area));
        }

        private static void PressGen(BaseForm page)
        {
            typeof(TorveRex.UI.AlraZo.GenTouBiaoFile).GetMethod("pStepGen_Click", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(page, new object[] { null, EventArgs.Empty });
        }

        [Fact]
        public void GenTouBiaoFileMakesTheBidFileFromTheProjectWithoutAKey()
        {
            MakeGenProject(MakePdf("tbh.pdf", "letter"), MakePdf("sgzz.pdf", "design"));
            string backup = Path.Combine(Application.StartupPath, "标书备份");
            bool hadBackup = Directory.Exists(backup);

            // The main program opens the page registered under -100; the bidder confirms the
            // information dialog and makes the bid file (no CA key: the plain file only).
            BaseForm page = Open("-100");
            Assert.IsType<TorveRex.UI.AlraZo.GenTouBiaoFile>(page);
            page.OnPrepareOpen();
            page.ShowLoad();
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += delegate
            {
                Form confirm = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f is TorveRex.UI.AlraZo.BiaoShuInfoConfirm && f.Visible);
                if (confirm != null)
                    ((Button)confirm.Controls.Find("btnOK", true)[0]).PerformClick();
            };
            try
            {
                timer.Start();
                PressGen(page);
                timer.Stop();

                Assert.Contains("未检测到CA锁，将无法生成加密文件！是否继续？", messages);
                Assert.True(messages.Contains("文件生成成功!\r\n请务必携带当前生成标书时所插的CA锁按招标文件要求进行解密!"), string.Join(" | ", messages));
                // Its last step shows the file in Windows' Explorer, which this machine has not:
                // the start fails and the page's catch says so (the files are already saved).
                Assert.Equal("生成失败:Cannot find the specified file", messages.Last());
                string ext = BasicDB.Instance.FileFilter.Replace(".", ".n") + "TF";
                string made = Path.Combine(work, "霍山测试标段(不加密)" + ext);
                Assert.True(File.Exists(made), made);

                // The bid file reads back as the opening reads one (019's TBFileInfo).
                var read = new TBFileInfo(Path.Combine(work, "read"));
                read.InitTBInfo(made);
                Assert.Equal("霍山测试项目", read.XiangMuMC);
                Assert.Equal("HS-001", read.BiaoDuanBM);
                Assert.Equal("霍山测试建设有限公司", read.TBDW);
                Assert.Equal("1200.00", read.KbInfor.Rows[0]["value"]);
                Assert.Equal("元", read.KbInfor.Rows[0]["keyExt"]);
                DataView files = read.GetTBFileTender();
                Assert.Equal(2, files.Count);
                Assert.Equal(File.ReadAllBytes(Path.Combine(work, "tbh.pdf")), (byte[])files[0]["BinFile"]);
                Assert.Equal("商务标", files[0]["FileCatalog"]);
            }
            finally
            {
                timer.Stop();
                page.Dispose();
                TBContext.Instance.IsSelectedEntity = BasicDB.CAModeSelected.NoSelected;
                TBContext.Instance.TemplatePath = null;
                TBContext.Instance.TBDW = null;
                if (!hadBackup && Directory.Exists(backup))
                    Directory.Delete(backup, true);
            }
        }

        [Fact]
        public void GenTouBiaoFileRefusesWhileANodeIsNotInPdf()
        {
            MakeGenProject(MakePdf("tbh.pdf", "letter"), null);
            BaseForm page = Open("-100");
            try
            {
                PressGen(page);

                Assert.Contains("以下文件未转换PDF，请先转换：\r\n施工组织设计", messages);
                Assert.Empty(Directory.GetFiles(work, "霍山测试标段*"));
            }
            finally
            {
                page.Dispose();
                TBContext.Instance.IsSelectedEntity = BasicDB.CAModeSelected.NoSelected;
                TBContext.Instance.TemplatePath = null;
                TBContext.Instance.TBDW = null;
            }
        }

        [Fact]
        public void GenTouBiaoFileAsksForTheCertificateModeFirst()
        {
            MakeGenProject(MakePdf("tbh.pdf", "letter"), MakePdf("sgzz.pdf", "design"));
            TBContext.Instance.IsSelectedEntity = BasicDB.CAModeSelected.NoSelected;
            BaseForm page = Open("-100");
            try
            {
                PressGen(page);

                Assert.Equal(new[] { "请先选择证书认证方式！" }, messages);
            }
            finally
            {
                page.Dispose();
                TBContext.Instance.TemplatePath = null;
                TBContext.Instance.TBDW = null;
            }
        }

        [Fact]
        public void BiaoShuInfoConfirmHoldsTheManagerToTheOnePickedFromTheCreditData()
        {
            MakeProject(
                "create table TBYiLanBiao (ID integer primary key autoincrement, MC text, DW text, Type text, AttributeBeiZhu text, Value text)",
                "insert into TBYiLanBiao (MC,DW,Type,AttributeBeiZhu,Value) values ('项目经理','','0','Xmjl','张三')",
                "create table QyPMList (Guid text, PmName text, IsNode int, IsChoose boolean)",
                "insert into QyPMList values ('pm1','李四',0,1), ('pm2','王五',0,0)");
            TBContext.Instance.ProjectFileInfo.CurrentProject.UseZBTempCode = "HSSG";
            var dlg = new TorveRex.UI.AlraZo.BiaoShuInfoConfirm { TBContext = TBContext.Instance };
            bool clicked = false;
            Timer timer = new Timer { Interval = 300 };
            timer.Tick += delegate
            {
                if (!dlg.Visible) return;
                if (!clicked)
                {
                    clicked = true;
                    ((Button)dlg.Controls.Find("btnOK", true)[0]).PerformClick();
                }
                else
                {
                    dlg.Close();
                }
            };
            timer.Start();
            DialogResult result = dlg.ShowDialog();
            timer.Stop();
            dlg.Dispose();

            Assert.NotEqual(DialogResult.OK, result);
            Assert.Contains("项目经理与诚信库中挑选的项目经理不一致\r\n标书信息确认：张三\r\n诚信库：李四", messages);
            Assert.Equal("张三", TBContext.Instance.ProjectFileInfo.ExecuteToString("select Value from TBYiLanBiao", null));
        }
    }
}
