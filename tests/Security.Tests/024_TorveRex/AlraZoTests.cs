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

        private class Catcher : TraceListener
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
            // TBContext.ProjectFileInfo looks for the region's plug-in folder beside the start folder.
            Directory.CreateDirectory(Path.Combine(Path.GetDirectoryName(Application.StartupPath.TrimEnd('/', '\\')), TBContext.Instance.Area));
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

        /// <summary>A project database with the tables the pages write (TBFiles, ProjectInforEx).</summary>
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
            return file;
        }

        /// <summary>
        /// Answers the next file dialog (Mono's own dialog form) with the file: types its path in the
        /// dialog's file-name box and presses its open button, once the dialog shows.
        /// </summary>
        private static Timer AnswerFileDialog(string file)
        {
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
            DataView rows = db.ExecuteDataView("select RealName, FileCatalog, FileType, BinFile from TBFiles order by FileType");
            db.CloseConn();
            Assert.Equal(2, rows.Count);
            Assert.Equal("工程量清单", rows[0]["RealName"]);
            Assert.Equal("0", rows[0]["FileType"]);
            Assert.Equal("投标原始清单", rows[1]["RealName"]);
            Assert.Equal("330", rows[1]["FileType"]);
            Assert.Equal(File.ReadAllBytes(bill), (byte[])rows[1]["BinFile"]);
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
            DataView rows = db.ExecuteDataView("select RealName, FileCatalog, FileLX, BinFile, PDFFile from TBFiles");
            db.CloseConn();
            Assert.Single(rows.Cast<DataRowView>());
            Assert.Equal("营业执照", rows[0]["RealName"]);
            Assert.Equal("资格审查", rows[0]["FileCatalog"]);
            Assert.Equal("83", Convert.ToString(rows[0]["FileLX"]));   // an imported PDF
            Assert.Equal(File.ReadAllBytes(licence), (byte[])rows[0]["BinFile"]);
            Assert.Equal(File.ReadAllBytes(licence), (byte[])rows[0]["PDFFile"]);
            form.Close();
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
    }
}
