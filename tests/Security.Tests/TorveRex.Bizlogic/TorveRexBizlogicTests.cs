using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Nancy.Hosting.Self;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.global;
using TorveRex.Bizlogic.Profile;
using Xunit;

namespace Security.Tests.TorveRexBizlogicPart
{
    /// <summary>
    /// 019's jobs through its own code. TBContext and BasicDB are process-wide singletons, so the
    /// tests share one start folder (TBContext.BinPath: a temporary folder with the shipped region
    /// database) and run one after another. Paths in the code are Windows paths: run with
    /// MONO_IOMAP=all, as .ci/run does.
    /// </summary>
    [Collection("TorveRex.Bizlogic context")]
    public class TorveRexBizlogicTests
    {
        private static readonly string TestBin = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/', '\\');
        private static readonly string Bin = MakeStartFolder();

        private static string MakeStartFolder()
        {
            string bin = Path.Combine(Path.GetTempPath(), "TorveRexBizlogic_" + Guid.NewGuid().ToString("N"), "bin");
            Directory.CreateDirectory(Path.Combine(bin, "BasicDB"));
            File.Copy(Path.Combine(TestBin, "BasicDB", "ZJOpenGC.db3"), Path.Combine(bin, "BasicDB", "ZJOpenGC.db3"));
            return bin;
        }

        public TorveRexBizlogicTests()
        {
            TBContext.Instance.IsMock = true;
            TBContext.Instance.BinPath = Bin;
        }

        [Fact]
        public void InitDBReadsTheRegionSettingsFromTheShippedDatabase()
        {
            Assert.True(File.Exists(Path.Combine(Bin, "BasicDB", "ZJOpenGC.db3")));

            BasicDB.Instance.InitDB();

            Assert.Equal("霍山专区", BasicDB.Instance.SoftWareArea);
            Assert.Equal("霍山专区", TBContext.Instance.Area);
            Assert.Equal(195, BasicDB.Instance.Bid_CAType);
            Assert.Equal(195, BasicDB.Instance.BZT_CAType);
            Assert.Equal("99", BasicDB.Instance.PdfOpenType);
            // No FileFilter row: the filter is the area prefix with a dot.
            Assert.Equal(".HSTF", BasicDB.Instance.FileFilter);
            Assert.False(BasicDB.Instance.IWebNetMode);
            Assert.Equal("0", BasicDB.Instance.IsShowPBBF);
            // The area folder is made beside the start folder.
            Assert.True(Directory.Exists(Path.Combine(Bin, "霍山专区")));

            // The region's DQBasicInfo row replaces IsShowPBBF; an unknown region changes nothing.
            BasicDB.Instance.ReloadBasinInfo("霍山专区");
            Assert.Equal("1", BasicDB.Instance.IsShowPBBF);
            Assert.Equal("DetectionTool2 for 霍山专区", BasicDB.GetDetectionToolCodeByAreaName("霍山专区"));
            Assert.Equal("", BasicDB.GetDetectionToolCodeByAreaName("某地"));
        }

        /// <summary>A start folder of its own, holding a copy of the shipped database changed by <paramref name="sql"/>.</summary>
        private static string StartFolderWith(params string[] sql)
        {
            string bin = Path.Combine(Path.GetTempPath(), "TorveRexBizlogic_" + Guid.NewGuid().ToString("N"), "bin");
            Directory.CreateDirectory(Path.Combine(bin, "BasicDB"));
            string file = Path.Combine(bin, "BasicDB", "ZJOpenGC.db3");
            File.Copy(Path.Combine(TestBin, "BasicDB", "ZJOpenGC.db3"), file);
            Alvorio.Data.DB db = new Alvorio.Data.DB(file, "AlvorioBZBTB", Alvorio.Data.ProviderType.SQLite);
            foreach (string q in sql) db.ExecuteNonQuery(q);
            db.CloseConn();
            return bin;
        }

        [Fact]
        public void InitDBFailsWithoutTheDatabaseAndWithoutTheCaType()
        {
            TBContext.Instance.BinPath = Path.Combine(Path.GetTempPath(), "TorveRexBizlogic_" + Guid.NewGuid().ToString("N"));
            Assert.Equal("未找到数据库文件", Assert.Throws<Exception>(() => BasicDB.Instance.InitDB()).Message);

            // Bid_CA类型 has no default: a missing row reaches int.Parse as "".
            TBContext.Instance.BinPath = StartFolderWith("delete from Frame_Config where ConfigName='Bid_CA类型'");
            Exception e = Assert.Throws<Exception>(() => BasicDB.Instance.InitDB());
            Assert.Equal("读取配置库失败", e.Message);
            Assert.IsType<FormatException>(e.InnerException);
        }

        [Fact]
        public void SwitchPdfOpenTypeAppliesTheSwitchRowsInOrder()
        {
            TBContext.Instance.BinPath = StartFolderWith(
                "insert into PdfOpenTypeSwitch values ('99', '65')",
                "insert into PdfOpenTypeSwitch values ('65', '200')",
                "insert into PdfOpenTypeSwitch values ('99', '70')");
            BasicDB.Instance.InitDB();

            BasicDB.Instance.SwitchPdfOpenType();

            // 99 becomes 65, then 65 becomes 200; the later 99 row no longer matches.
            Assert.Equal("200", BasicDB.Instance.PdfOpenType);
            Assert.Equal("99", BasicDB.Instance.OrgPdfOpenType);
        }

        private static string Call(string method, string url, string body, out int status, out WebHeaderCollection headers)
        {
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = method;
            if (body != null)
            {
                byte[] b = Encoding.UTF8.GetBytes(body);
                req.ContentType = "application/json";
                req.ContentLength = b.Length;
                using (Stream s = req.GetRequestStream()) s.Write(b, 0, b.Length);
            }
            HttpWebResponse resp;
            try { resp = (HttpWebResponse)req.GetResponse(); }
            catch (WebException e) when (e.Response != null) { resp = (HttpWebResponse)e.Response; }
            using (resp)
            using (StreamReader sr = new StreamReader(resp.GetResponseStream()))
            {
                status = (int)resp.StatusCode;
                headers = resp.Headers;
                return sr.ReadToEnd();
            }
        }

        [Fact]
        public void TheLocalPdfServiceAnswersEachOfItsRoutes()
        {
            BasicDB.Instance.InitDB();
            TBContext.Instance.ResetPDFBaseUrl(41000 + new Random().Next(2000));
            string url = TBContext.Instance.PDFBaseUrl;                 // the port search of PDFShowHelper
            Assert.StartsWith("http://127.0.0.1:", url);
            // The service serves files under the program's folder.
            Directory.CreateDirectory(Path.Combine(TestBin, TBContext.Instance.PDF_SPACE));
            File.WriteAllText(Path.Combine(TestBin, TBContext.Instance.PDF_SPACE, "page.txt"), "第一页");
            // PDFShowHelper.ThreadProc's host; its routes are the modules Index and IwebNetModule.
            using (NancyHost host = new NancyHost(new Uri(url)))
            {
                host.Start();
                int status;
                WebHeaderCollection headers;

                Assert.Equal("第一页", Call("GET", url + "/WorkSpace/page.txt", null, out status, out headers));
                Assert.Equal(200, status);
                Call("GET", url + "/WorkSpace/none.txt", null, out status, out headers);
                Assert.Equal(404, status);
                // The seal SDK's viewer page is not installed.
                Call("GET", url + "/generic/web/viewer.html", null, out status, out headers);
                Assert.Equal(404, status);

                string action = Call("POST", url + "/common/doAction", "{\"action\":\"getSealList\"}", out status, out headers);
                Assert.Equal(200, status);
                Assert.Contains("\"action\":\"getSealList\"", action);

                // The region's WebNetBiz is looked for in the area folder beside the start folder;
                // it holds none, so the base class answers with the query it was given.
                Directory.CreateDirectory(Path.Combine(Bin, "..", TBContext.Instance.Area));
                string query = "{\"head\":null,\"body\":null}";
                Assert.Equal(query, Call("POST", url + "/", query, out status, out headers));
                Assert.Equal("*", headers["Access-Control-Allow-Origin"]);

                Assert.Equal("", Call("POST", url + "/zzcallback", "{}", out status, out headers));
                Assert.Equal(200, status);

                Call("GET", url + "/", null, out status, out headers);
                Assert.Equal(200, status);
                Assert.StartsWith("application/json", headers["Content-Type"]);

                Call("OPTIONS", url + "/", null, out status, out headers);
                Assert.Equal("POST, GET, OPTIONS", headers["Access-Control-Allow-Methods"]);
            }
        }

        [Fact]
        public void TheFileToolProxyStartsItsToolWithTheTaskAndReadsTheAnswer()
        {
            string toolDir = Path.Combine(Bin, "EpZtbFileTool");
            Directory.CreateDirectory(toolDir);
            string tool = Path.Combine(toolDir, "EpZtbFileTool.exe");
            // A stand-in tool: reads the task from <log>_Input and answers in <log>_Output. The log
            // path comes quoted as one argument, with Windows separators.
            File.WriteAllText(tool,
                "#!/bin/sh\n" +
                "log=$(printf '%s' \"$1\" | tr '\\\\' '/')\n" +
                "task=$(sed -n 's/.*\"TaskName\":\"\\([^\"]*\\)\".*/\\1/p' \"${log}_Input\")\n" +
                "printf '{\"Message\":1,\"Content\":\"%s done\"}' \"$task\" > \"${log}_Output\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();

            string answer = new ZtbFileExternalProxy().InstallPrinter();

            Assert.Equal("InstallPrinter done", answer);

            // An answer other than Message 1 is reported as a failure with the tool's content.
            File.WriteAllText(tool, File.ReadAllText(tool).Replace("\"Message\":1", "\"Message\":0"));
            Assert.Equal("调用服务出现异常，请联系系统管理员！\r\nInstallPrinter done", new ZtbFileExternalProxy().InstallPrinter());
            string input = Directory.GetFiles(Path.Combine(toolDir, "ResultLogs"), "*_Input", SearchOption.AllDirectories)
                .OrderBy(File.GetLastWriteTime).Last();
            Assert.Contains("\"TaskName\":\"InstallPrinter\"", File.ReadAllText(input));
        }

        [Fact]
        public void FileViewHistoryKeepsTheLatestOpenOfEachFile()
        {
            Directory.CreateDirectory(Path.Combine(Bin, "查看工具"));
            string ini = Path.Combine(Bin, "查看工具", "ini.ini");
            if (File.Exists(ini)) File.Delete(ini);
            FileViewHistory history = new FileViewHistory();

            history.InsertHistory(@"D:\标书\投标文件.tbf", "2026-12-01 09:00");
            history.InsertHistory(@"D:\标书\招标文件.zbf", "2026-12-02 10:00");
            history.InsertHistory(@"D:\标书\投标文件.tbf", "2026-12-03 11:00");

            Assert.Equal(new[] { @"D:\标书\招标文件.zbf★2026-12-02 10:00", @"D:\标书\投标文件.tbf★2026-12-03 11:00" }, history.ShowHistory());
            history.RemoveHistory(@"D:\标书\招标文件.zbf");
            Assert.Equal(new[] { @"D:\标书\投标文件.tbf★2026-12-03 11:00" }, history.ShowHistory());
        }

        [Fact]
        public void TheViewerShowsTheLotsOfATenderPackage()
        {
            // A tender package as a bid file carries it: PBZB.xml with the project data and the
            // list of tender documents, beside the documents.
            string src = Path.Combine(Bin, "..", "zbsrc_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(src);
            File.WriteAllText(Path.Combine(src, "PBZB.xml"),
                "<XiangMuInfo XiangMuMC='河道整治工程' BiaoDuanBM='HS-01' BiaoDuanMC='一标段' ZhaoBiaoDL='某代理' JianSheDW='某水利局'" +
                " ProjectType='4' BiaoDuanType='1' UseZBTempName='资格预审文件范本' UseZBTempCode='ZGYS01'>" +
                "<BiaoDuan BiaoDuanBM='HS-01' BiaoDuanMC='一标段' /><BiaoDuan BiaoDuanBM='HS-02' BiaoDuanMC='二标段' />" +
                "<BiaoShu><ZBFileTender><ZBFile FileName='招标公告.pdf' TenderLx='1' /><ZBFile FileName='清单.xml' TenderLx='99' /></ZBFileTender></BiaoShu>" +
                "</XiangMuInfo>", Encoding.UTF8);
            File.WriteAllText(Path.Combine(src, "招标公告.pdf"), "%PDF-1.4");
            string package = Path.Combine(Bin, "..", "霍山.HSZF");
            // The maker's packages name their entries in GBK, as 019's ZipFile reads them.
            ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = 936;
            new ICSharpCode.SharpZipLib.Zip.FastZip().CreateZip(package, src, false, null);
            string tmp = Path.Combine(Bin, "..", "zbtmp_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(tmp);

            ZBFileInfo zb = ZBFileInfo.CreateInstance("霍山专区", tmp);
            zb.InitFormFile(package);
            zb.SeparateZBFile();

            Assert.True(File.Exists(Path.Combine(tmp, "ZB", "招标公告.pdf")));
            Assert.Equal(new[] { "招标公告.pdf", "清单.xml" }, zb.GetZBFileTender().Cast<System.Data.DataRowView>().Select(r => r["FileName"].ToString()));
            using (TorveRex.Pro.Component.FileView.FileViewZBInfor view = new TorveRex.Pro.Component.FileView.FileViewZBInfor())
            {
                view.BindZBInfo(zb, "ZF", tmp);
                System.Windows.Forms.DataGridView grid = view.Controls.Find("ZBXXDataGridView", true).OfType<System.Windows.Forms.DataGridView>().Single();
                System.Data.DataTable rows = (System.Data.DataTable)grid.DataSource;
                // A prequalification tender of type 4 keeps the lot labels; several lots are joined.
                Assert.Equal(new[] { "标段编号", "标段名称", "招标代理", "建设单位", "范本名称", "范本编号" },
                    rows.Rows.Cast<System.Data.DataRow>().Select(r => r[0].ToString()));
                Assert.Equal(new[] { "HS-01、HS-02", "一标段、二标段", "某代理", "某水利局", "资格预审文件范本", "ZGYS01" },
                    rows.Rows.Cast<System.Data.DataRow>().Select(r => r[1].ToString()));
            }
        }

        [Fact]
        public void ProgressEventsCarryTheBarSettingsAndAPluginlessLookupBuildsTheBaseType()
        {
            List<ProcessEventArgs> seen = new List<ProcessEventArgs>();
            TBContext.ProcessHandler handler = e => seen.Add(e);
            TBContext.Instance.InitProcessBar += handler;
            TBContext.Instance.DoProcess += handler;
            try
            {
                TBContext.Instance.FireInitProcessBar("生成投标文件", 0, 100);
                TBContext.Instance.FireDoProcess("压缩中", 2.5m);
            }
            finally
            {
                TBContext.Instance.InitProcessBar -= handler;
                TBContext.Instance.DoProcess -= handler;
            }
            Assert.Equal("生成投标文件", seen[0].Message);
            Assert.Equal(100, seen[0].MaxVal);
            Assert.True(seen[0].IsShowCloseBox);
            Assert.Equal(2, seen[1].CurrentVal);                          // rounded to even

            // No area plug-in defines the type: GetExtType builds T itself.
            Directory.CreateDirectory(Path.Combine(Bin, "..", TBContext.Instance.Area ?? ""));
            Assert.IsType<PDFShowHelper>(TBContext.Instance.GetExtType<PDFShowHelper>("PDFShowHelper"));
        }

        [Fact]
        public void TheEmptyDocResourceLoadsAsAnEmptyFile()
        {
            // The splash writes it as the document of its Word-to-PDF check.
            Assert.Empty(TorveRex.Bizlogic.Properties.Resources.EmptyDoc);
        }

        [Fact]
        public void MakeZipFilePacksOnlyToARootedTarget()
        {
            string file = Path.Combine(Bin, "BasicDB", "ZJOpenGC.db3");
            string zip = Path.Combine(Bin, "packed.zip");
            Assert.Equal("", new ZipFile().MakeZipFile(Bin + "/", new[] { file }, zip, 6, "", "", false));
            Assert.True(File.Exists(zip));
            Assert.Equal("压缩文件的路径有误!", new ZipFile().MakeZipFile(Bin + "/", new[] { file }, "packed_" + Guid.NewGuid().ToString("N") + ".zip", 6, "", "", false));
        }
    }

    [CollectionDefinition("TorveRex.Bizlogic context")]
    public class TorveRexBizlogicContext
    {
    }
}
