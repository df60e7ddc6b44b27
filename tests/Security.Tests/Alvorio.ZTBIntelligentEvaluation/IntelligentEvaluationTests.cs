using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Alvorio.ZTBIntelligentEvaluation;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Alvorio.ZTBIntelligentEvaluation.Util;
using Newtonsoft.Json.Linq;
using Security.Tests.AlvorioXSDHelper;
using Xunit;

namespace Security.Tests.AlvorioZTBIntelligentEvaluation
{
    /// <summary>
    /// The intelligent evaluation (智能评标) through ZTBIntelEvalHelper: a tender and a bid file made here are
    /// imported into the section's SQLite database and the bids are scored with the library's formula list;
    /// the tender PDF is searched for its warning clauses; the credit lookups ask a stand-in server on 127.0.0.1.
    /// </summary>
    [Collection("Alvorio engine")]
    public class IntelligentEvaluationTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "zneval-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;

        public IntelligentEvaluationTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>The tender file: the section file, zipped and Base64-encoded under BidEvaluation_SectionFile.</summary>
        internal static string MakeTenderFile(string dir)
        {
            string zbDocInfo =
                "<BidEvaluation_SectionFile>" +
                "<Project_Info JianSheDw=\"某市住房和城乡建设局\" BiaoDuanName=\"一号楼施工\" BiaoDuanNo=\"BD-001\" ZhaoBiaoDL=\"某招标代理有限公司\" ProjectName=\"某市一号楼\" />" +
                "<TechnicalDocuments><BDAssets Gylx=\"2\" Cljd=\"1\" AttachFileName=\"招标文件正文\" bidAttachZipName=\"zbwj.pdf\" /></TechnicalDocuments>" +
                "<FBTK OrderNum=\"1\" FeiBiaoReason=\"未按要求提交投标保证金\" />" +
                "<EconomicDocuments><Bill_Item Code=\"010101001001\" /></EconomicDocuments>" +
                "</BidEvaluation_SectionFile>";
            byte[] zip;
            using (MemoryStream ms = new MemoryStream())
            {
                using (ZipArchive archive = new ZipArchive(ms, ZipArchiveMode.Create, true))
                using (StreamWriter w = new StreamWriter(archive.CreateEntry("ZBDocInfo.xml").Open(), new UTF8Encoding(false)))
                    w.Write(zbDocInfo);
                zip = ms.ToArray();
            }
            string path = Path.Combine(dir, "tender.ZJZBJ");
            File.WriteAllText(path, "<ZBFile><BidEvaluation_SectionFile>" + Convert.ToBase64String(zip) + "</BidEvaluation_SectionFile></ZBFile>");
            return path;
        }

        /// <summary>The bid file: a zip of the technical and economic documents.</summary>
        internal static string MakeBidFile(string dir)
        {
            string tech =
                "<TechnicalDocument>" +
                "<DocMakeInfo MacAddress=\"00-11-22-33-44-55\" />" +
                "<BidDocDetailInfo CreateDate=\"2026-12-01 09:00:00\" BuilderTime=\"2026-12-02 17:30:00\" MarkNumber=\"M-7\" VerifyMark=\"V-7\" CreateGuid=\"C-7\" />" +
                "<TechnicalProposeBasicInfo BuilderName=\"某某建设有限公司\" />" +
                "<BidAttachment BidAttachName=\"施工组织设计.pdf\" nType=\"1\" ObjType=\"1\" BidAttachHash=\"ABC\" />" +
                "</TechnicalDocument>";
            string path = Path.Combine(dir, "bid.ZJTBJ");
            using (ZipArchive archive = System.IO.Compression.ZipFile.Open(path, ZipArchiveMode.Create))
            {
                using (StreamWriter w = new StreamWriter(archive.CreateEntry("TechnicalDocument.xml").Open(), new UTF8Encoding(false)))
                    w.Write(tech);
                using (StreamWriter w = new StreamWriter(archive.CreateEntry("EconomicDocument.xml").Open(), new UTF8Encoding(false)))
                    w.Write("<EconomicDocument />");
            }
            return path;
        }

        [Fact]
        public void An_evaluation_imports_the_tender_and_bid_into_its_database_and_scores_the_prices()
        {
            string user = Guid.NewGuid().ToString();
            // ExecValuation clears this user's cache folders older than 7 days afterwards; the folder is there.
            Directory.CreateDirectory(dir + "\\temp\\" + user);
            ZTBIntelEvalHelper helper = new ZTBIntelEvalHelper(user, "张三", "127.0.0.1", "本机", "Linux", "1.0", "00-11-22-33-44-55", "320000", dir);
            Assert.True(File.Exists(ZTBIntelligentEvaluationGlobalCache.Instance.DBSourceFilePath));

            helper.ZTBFileIntelEvalModel.ExecValuation(MakeTenderFile(dir), MakeBidFile(dir), "");

            DBCmdParameter bySection = new DBCmdParameter { FieldName = "BiaoDuanGuid", DbType = DbType.String, Value = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid };
            PingBiao_BiaoDuan section = PingBiao_BiaoDuan.QueryOne(helper.DBOptBase, "", bySection);
            Assert.Equal("一号楼施工", section.BiaoDuanName);
            Assert.Equal("某市住房和城乡建设局", section.JianSheDw);
            PingBiao_KaiBiaoTouBiao bidder = Assert.Single(PingBiao_KaiBiaoTouBiao.QueryList(helper.DBOptBase, "", bySection));
            Assert.Equal("某某建设有限公司", bidder.DanWeiName);
            Assert.Equal("00-11-22-33-44-55", bidder.TBMakeMacAddress);
            Assert.Equal("M-7", bidder.SuoNumber);
            Assert.Equal("招标文件正文", Assert.Single(PingBiao_ZB_TechFile.QueryList(helper.DBOptBase, "", bySection)).FileName);
            PingBiao_TB_TechFile attachment = Assert.Single(PingBiao_TB_TechFile.QueryList(helper.DBOptBase, "", bySection));
            Assert.Equal("施工组织设计.pdf", attachment.FileName);

            // Price scoring with the library's own formulas and their default parameters.
            FormulaInfo bid = helper.TBPriceCalculationModel.GetBidFormulaList().First();
            FormulaInfo kouFen = helper.TBPriceCalculationModel.GetKouFenFormulaList().First();
            bid.ParamValues = bid.Param;
            kouFen.ParamValues = kouFen.Param;
            helper.TBPriceCalculationModel.SettingFormula(bid, kouFen, new Dictionary<string, object>());
            DataTable bids = new DataTable();
            bids.Columns.Add("sDanWeiGuid");
            bids.Columns.Add("sTenderPrice", typeof(decimal));
            bids.Columns.Add("bjffqj", typeof(decimal));
            bids.Columns.Add("ggppbsxh");
            bids.Columns.Add("fBasePrice", typeof(decimal));
            bids.Columns.Add("sMarkValue", typeof(decimal));
            bids.Columns.Add("fKouFen", typeof(decimal));
            bids.Rows.Add(user, 1000000m, 1000000m, "1");
            bids.Rows.Add("B", 980000m, 980000m, "2");

            DataTable scored = helper.TBPriceCalculationModel.CalcDanWeiMark(bids);

            // Fewer than 5 bids: the benchmark is the mean; 1% above it costs 1 point, 1% below 0.5.
            Assert.Equal(990000m, scored.Rows[0]["fBasePrice"]);
            Assert.Equal(98.99m, scored.Rows[0]["sMarkValue"]);
            Assert.Equal(99.50m, scored.Rows[1]["sMarkValue"]);
            Assert.Equal("B", scored.DefaultView[0]["sDanWeiGuid"]);
        }

        [Fact]
        public void A_bid_in_plain_xml_form_is_imported_as_the_zipped_one()
        {
            string user = Guid.NewGuid().ToString();
            Directory.CreateDirectory(dir + "\\temp\\" + user);
            ZTBIntelEvalHelper helper = new ZTBIntelEvalHelper(user, "张三", "127.0.0.1", "本机", "Linux", "1.0", "00-11-22-33-44-55", "320000", dir);
            string bid = Path.Combine(dir, "bid.xml");
            File.WriteAllText(bid, "<TBFile><BidDocDetailInfo CreateDate=\"2026-12-01 09:00:00\" BuilderTime=\"2026-12-02 17:30:00\" />" +
                "<TechnicalInfoXml><DocMakeInfo MacAddress=\"00-11-22-33-44-55\" /></TechnicalInfoXml>" +
                "<TechnicalProposeBasicInfo BuilderName=\"某某建设有限公司\" /><EconomicInfoXml /></TBFile>");

            helper.ZTBFileIntelEvalModel.ExecValuation(MakeTenderFile(dir), bid, "");

            DBCmdParameter bySection = new DBCmdParameter { FieldName = "BiaoDuanGuid", DbType = DbType.String, Value = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid };
            PingBiao_KaiBiaoTouBiao bidder = Assert.Single(PingBiao_KaiBiaoTouBiao.QueryList(helper.DBOptBase, "", bySection));
            Assert.Equal("某某建设有限公司", bidder.DanWeiName);
            Assert.Equal("00-11-22-33-44-55", bidder.TBMakeMacAddress);
        }

        [Fact]
        public void A_tender_file_without_a_section_file_is_refused()
        {
            string user = Guid.NewGuid().ToString();
            ZTBIntelEvalHelper helper = new ZTBIntelEvalHelper(user, "张三", "127.0.0.1", "本机", "Linux", "1.0", "", "320000", dir);
            string path = Path.Combine(dir, "empty.ZJZBJ");
            File.WriteAllText(path, "<ZBFile><Other /></ZBFile>");

            Exception e = Assert.ThrowsAny<Exception>(() => helper.ZTBFileIntelEvalModel.ExecValuation(path, MakeBidFile(dir), ""));
            Assert.Contains("无法解析通过标段导出的zip文件或标段文件", e.Message);
        }

        /// <summary>A one-page PDF whose lines are the given texts (Helvetica).</summary>
        private static byte[] MakePdf(params string[] lines)
        {
            StringBuilder content = new StringBuilder("BT /F1 12 Tf 72 720 Td 14 TL\n");
            foreach (string line in lines)
                content.Append("(" + line + ") Tj T*\n");
            content.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Resources << /Font << /F1 5 0 R >> >> /Contents 4 0 R >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            foreach (int offset in offsets)
                pdf.Append(offset.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        [Fact]
        public void The_warning_clauses_of_a_tender_pdf_are_listed_with_their_page()
        {
            string pdf = Path.Combine(dir, "zbwj.pdf");
            File.WriteAllBytes(pdf, MakePdf("1", "Bid bond: WARN if missing", "Other terms apply"));

            // In the program's folder, where PDFium (pdfium.so) sits beside Docnet.Core.
            string found = (string)InProgramFolder.Run(typeof(IntelligentEvaluationTests), "FindWarnings", pdf, "WARN");

            // One entry: the page's text cut at the colon, the piece that holds the keyword.
            string[] warn = found.Split('|').Single().Split(new[] { ':' }, 2);
            Assert.Equal("第1页", warn[0]);
            Assert.Contains("WARN if missing", warn[1]);
            Assert.DoesNotContain("Bid bond", warn[1]);
        }

        public static string FindWarnings(string pdf, string keyWords)
        {
            List<OriginalWarnEntity> warns = new OriginalWarn(null).GetOriginalWarnInfo(pdf, keyWords);
            return string.Join("|", warns.Select(w => w.PageNo + ":" + w.Details));
        }

        // The credit platform stand-in: answers the misconduct query for the company it is asked about.
        private static int Serve(HttpListener listener, List<string> asked)
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); } catch { return; }
                    JObject request = JObject.Parse(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd());
                    string company = (string)request["pageparams"]["ospbusinesstype"];
                    lock (asked) asked.Add(ctx.Request.Url.AbsolutePath + " " + company);
                    JArray rows = new JArray();
                    if (company == "某某建设有限公司")
                        rows.Add(new JObject { { "businessname", "拖欠农民工工资" }, { "owner", company }, { "registeredtime", "2026-03-01" } });
                    byte[] reply = Encoding.UTF8.GetBytes(new JObject { { "custom", new JObject { { "rows", rows } } } }.ToString());
                    ctx.Response.ContentType = "application/json; charset=utf-8";
                    ctx.Response.OutputStream.Write(reply, 0, reply.Length);
                    ctx.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return port;
        }

        public static string LookUpMisconduct(string startPath, string company)
        {
            ZTBIntelEvalHelper helper = new ZTBIntelEvalHelper(Guid.NewGuid().ToString(), company, "127.0.0.1", "本机", "Linux", "1.0", "", "320000", startPath);
            List<BadBehaviorEntity> found = helper.ZTBFileIntelEvalModel.GetCompanyBadBehavior();
            return string.Join("|", found.Select(b => b.Xu + ":" + b.BadBehaviorTitle + ":" + b.PubDate));
        }

        [Fact]
        public void The_bidders_misconduct_comes_from_the_credit_platform_setting()
        {
            List<string> asked = new List<string>();
            using (HttpListener listener = new HttpListener())
            {
                int port = Serve(listener, asked);
                string config = Path.Combine(dir, "credit.config");
                File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"ZTBIntelligentEvaluation.CreditUrl\" value=\"http://127.0.0.1:" + port + "/api/ztbplatform/ospreturnblackinfo\" /></appSettings></configuration>");

                string found = (string)InProgramFolder.RunWithConfig(config, typeof(IntelligentEvaluationTests), "LookUpMisconduct", dir, "某某建设有限公司");

                Assert.Equal("1:拖欠农民工工资:2026-03-01", found);
                Assert.Equal(new[] { "/api/ztbplatform/ospreturnblackinfo 某某建设有限公司" }, asked);
            }
        }
    }
}
