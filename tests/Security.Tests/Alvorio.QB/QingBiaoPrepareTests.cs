using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using DSkin.Controls;
using DSkin.Forms;
using Security.Tests.AlvorioXSDHelper;
using Xunit;

namespace Security.Tests.AlvorioQB
{
    /// <summary>
    /// 清标 preparation (QingBiaoCommonHelper.QBPrepare) on a tender and a bid bill made here, and the
    /// tender-file splitters it rests on (the control-price file, the Nanning list package).
    /// </summary>
    [Collection("Alvorio engine")]
    public class QingBiaoPrepareTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "qbprep-" + Guid.NewGuid().ToString("N"));

        public QingBiaoPrepareTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>The state InitQingBiao sets up for the region plug-in's area (450100).</summary>
        internal static void SetUpArea()
        {
            GlobalQingBiao.gUser = new QingBiao_User { UserGuid = "U-1", UserName = "张三" };
            GlobalQingBiao.gInfo = new QingBiao_Info { listQingBiaoInfo = new List<QingBiaoInfo> { new QingBiaoInfo { AreaCode = "450100", CityCode = "450100", DBSJDecrypt = "" } } };
            GlobalQingBiao.gPro = new QingBiao_Pro();
            GlobalQingBiao.gDate = new QingBiao_Date();
            GlobalQingBiao.gSql = new QingBiao_Sql();
            GlobalQingBiao.InitQBSetInfo();
            GlobalQingBiao.InitQBProInfo(GlobalQingBiao.gInfo.listQingBiaoInfo[0]);
        }

        internal static void Zip(string path, string entry, string content)
        {
            using (ZipArchive a = ZipFile.Open(path, ZipArchiveMode.Create))
            using (StreamWriter w = new StreamWriter(a.CreateEntry(entry).Open(), new UTF8Encoding(false)))
                w.Write(content);
        }

        /// <summary>
        /// Runs QBPrepare in the program's folder as the tool's process window does after the dongle check:
        /// the area's settings come from the service (here set as Service_InitInfo would).
        /// Returns the result and what the run logged.
        /// </summary>
        public static string Prepare(string zbFile, string tbFile)
        {
            // The state InitQingBiao sets up, without its network probe (it pings public hosts): the
            // area settings from the library, the area's service settings as Service_InitInfo gives them.
            SetUpArea();
            string logFolder = (AppDomain.CurrentDomain.BaseDirectory.EndsWith("\\") ? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"../../") : AppDomain.CurrentDomain.BaseDirectory) + @"\\Logs\\";
            string log = logFolder + "log-" + DateTime.Now.ToString("yyyy-MM-dd") + ".txt";
            long before = File.Exists(log) ? new FileInfo(log).Length : 0;

            bool done;
            // The engine reports its failures in message boxes: recorded and closed.
            List<string> boxes = new List<string>();
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            using (DSkinForm form = new DSkinForm())
            using (DSkinProgressBar bar = new DSkinProgressBar())
            using (DSkinLabel msg = new DSkinLabel())
            using (DSkinLabel percent = new DSkinLabel())
            {
                timer.Tick += (o, e) =>
                {
                    foreach (Alvorio.CommonUI.Forms.MessageForm box in System.Windows.Forms.Application.OpenForms.OfType<Alvorio.CommonUI.Forms.MessageForm>().ToList())
                    {
                        boxes.Add(box.Message);
                        box.Close();
                    }
                };
                timer.Start();
                done = QingBiaoCommonHelper.QBPrepare(zbFile, tbFile, "", "450100", form, bar, msg, percent, "1");
            }
            byte[] all = File.Exists(log) ? File.ReadAllBytes(log) : new byte[0];
            string logged = Encoding.Default.GetString(all, (int)before, all.Length - (int)before);
            // The items the region plug-in stored in the run's work database (the newest one).
            string stored = "";
            string work = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "temp", "db2");
            if (Directory.Exists(work))
            {
                string db2 = new DirectoryInfo(work).GetFiles("db2.mdb", SearchOption.AllDirectories).OrderBy(f => f.LastWriteTimeUtc).Last().FullName;
                var db = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase("Data Source=" + db2, "SQLiteProviderNew");
                stored = Convert.ToString(db.ExecuteScalar(db.GetSqlStringCommand("SELECT group_concat(FileType || ':' || Code || ':' || Quantity, ',') FROM QingBiao_QingDan")));
            }
            return done + "|" + string.Join("/", boxes) + "|" + stored + "|" + logged;
        }

        [Fact]
        public void QBPrepare_imports_the_bills_through_the_region_plugin_and_runs_its_checks()
        {
            string zb = Path.Combine(dir, "招标清单.zbqd");
            string tb = Path.Combine(dir, "投标清单.tbqd");
            Zip(zb, "qd.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><qdfile Xmmc=\"某办公楼\"><Item Code=\"010101001001\" Name=\"平整场地\" Quantity=\"100\" />"
                + "<Item Code=\"010101002001\" Name=\"挖一般土方\" Quantity=\"50\" /></qdfile>");
            Zip(tb, "qd.xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><qdfile Xmmc=\"某办公楼\" Tbdw=\"某某建设有限公司\"><Item Code=\"010101001001\" Name=\"平整场地\" Quantity=\"100\" Price=\"12.5\" />"
                + "<Item Code=\"010103001001\" Name=\"回填方\" Quantity=\"20\" Price=\"30\" /></qdfile>");

            string[] result = ((string)InProgramFolder.Run(typeof(QingBiaoPrepareTests), "Prepare", zb, tb)).Split(new[] { '|' }, 4);

            // The area has no new-engine configuration, so the old engine runs on a fresh work
            // database: the plug-in (450100\QingBiaoSoft.dll) imports both bills, after the bid's
            // format check has passed.
            Assert.Equal("True", result[0]);
            Assert.Equal("", result[1]);
            Assert.Equal("ZB:010101001001:100,ZB:010101002001:50,TB:010101001001:100,TB:010103001001:20", result[2]);
            Assert.Contains("导入招标清单结束", result[3]);
        }

        public static string Evaluate(string zbFile, string tbFile)
        {
            GlobalQingBiao.gUser = new QingBiao_User { UserGuid = Guid.NewGuid().ToString(), UserName = "张三" };
            GlobalQingBiao.gInfo = new QingBiao_Info { IP = "127.0.0.1", IPAreaName = "本机", OSVersion = "Linux", SoftwareVersion = "1.0", Mac = "" };
            GlobalQingBiao.gDate = new QingBiao_Date();
            // The evaluation clears this user's cache folders afterwards; the program keeps one per user.
            Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\temp\\" + GlobalQingBiao.gUser.UserGuid);

            bool done = QingBiaoCommonHelper.IntellectQB(zbFile, tbFile, "450100");

            var db = new Alvorio.ZTBIntelligentEvaluation.DataBase.DBOperateBase(
                Alvorio.ZTBIntelligentEvaluation.Common.ZTBIntelligentEvaluationGlobalCache.Instance.GetConnectionString(),
                Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace.ProviderType.Sqlite);
            var bidder = Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity.PingBiao_KaiBiaoTouBiao.QueryList(db);
            return done + "|" + string.Join(",", bidder.ConvertAll(b => b.DanWeiName));
        }

        [Fact]
        public void IntellectQB_evaluates_the_tender_and_bid_into_the_sections_database()
        {
            string zb = Security.Tests.AlvorioZTBIntelligentEvaluation.IntelligentEvaluationTests.MakeTenderFile(dir);
            string tb = Security.Tests.AlvorioZTBIntelligentEvaluation.IntelligentEvaluationTests.MakeBidFile(dir);

            Assert.Equal("True|某某建设有限公司", InProgramFolder.Run(GetType(), nameof(Evaluate), zb, tb));
        }

        [Fact]
        public void A_control_price_file_gives_up_its_bill_for_Fujian()
        {
            string content = "<BiaodiFile><FileContent><Bus_File_Attach Key=\"1\" FileCode=\"102\" FileName=\"kzj.dat\"><Data>"
                + Convert.ToBase64String(Encoding.UTF8.GetBytes("控制价清单")) + "</Data></Bus_File_Attach></FileContent></BiaodiFile>";
            string encoded = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
            string kzj = Path.Combine(dir, "控制价.kzj");
            // The envelope's Base64 is broken over lines, as the files carry it.
            File.WriteAllText(kzj, "<root><filecontent>" + encoded.Substring(0, 40) + "\n" + encoded.Substring(40) + "</filecontent></root>");

            // In the program's folder: the splitter works under its Temp folder.
            string bill = (string)InProgramFolder.Run(GetType(), nameof(SeparateControlPrice), kzj);

            Assert.EndsWith("kzj.dat", bill);
            Assert.Equal("控制价清单", File.ReadAllText(bill, Encoding.UTF8));
        }

        public static string SeparateControlPrice(string kzj)
        {
            return new KzjOperate().SeparateBDFile(kzj, "DQFujian");
        }

        [Fact]
        public void A_Nanning_tender_package_is_split_into_its_list_files()
        {
            string package = Path.Combine(dir, "package.zip");
            using (ZipArchive a = ZipFile.Open(package, ZipArchiveMode.Create))
            {
                using (StreamWriter w = new StreamWriter(a.CreateEntry("ZBQD.Xml").Open(), new UTF8Encoding(false)))
                    w.Write("<DirectoryList><Directory opreteType=\"ZBZF\" Name=\"zbzf.xml\" /></DirectoryList>");
                using (StreamWriter w = new StreamWriter(a.CreateEntry("zbzf.xml").Open(), new UTF8Encoding(false)))
                    w.Write("<ZBZF />");
            }
            string tender = Path.Combine(dir, "招标文件.NXNZ");
            File.WriteAllText(tender, "<ZBFile><filecontent>" + Convert.ToBase64String(File.ReadAllBytes(package)) + "</filecontent></ZBFile>");

            Dictionary<string, string> parts = new SplitZTBFileUtil().SplitNXZBZipFile(tender);
            try
            {
                Assert.Equal("true", parts["isSuccess"]);
                Assert.EndsWith("zbzf.xml", parts["tbQDXmlFile"]);
                Assert.Equal("<ZBZF />", File.ReadAllText(parts["tbQDXmlFile"]));
            }
            finally
            {
                // The splitter works under the program's start folder (Temp\<guid>): removed again here.
                if (parts["tbQDXmlFile"] != "")
                    Directory.Delete(Path.GetDirectoryName(parts["tbQDXmlFile"]), true);
            }
        }
    }
}
