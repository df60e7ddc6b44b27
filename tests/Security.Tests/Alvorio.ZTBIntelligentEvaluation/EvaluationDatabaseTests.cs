using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Resources;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace;
using Alvorio.ZTBIntelligentEvaluation.Common.ScriptCalc;
using Alvorio.ZTBIntelligentEvaluation.DataBase;
using Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Alvorio.ZTBIntelligentEvaluation.Evaluation.BaoJiaCalc;
using Xunit;

namespace Security.Tests.AlvorioZTBIntelligentEvaluation
{
    [Collection("Alvorio engine")]
    public class EvaluationDatabaseTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "eval-" + Guid.NewGuid().ToString("N"));

        public EvaluationDatabaseTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>A fresh evaluation database from the library's template, as ZTBIntelEvalHelper writes it.</summary>
        private DBOperateBase NewDatabase()
        {
            byte[] template = (byte[])new ResourceManager("Alvorio.ZTBIntelligentEvaluation.Properties.Resources",
                typeof(DBOperateBase).Assembly).GetObject("db2");
            ZTBIntelligentEvaluationGlobalCache.Instance.DBSourceFilePath = dir + "\\db.db";
            File.WriteAllBytes(ZTBIntelligentEvaluationGlobalCache.Instance.DBSourceFilePath, template);
            return new DBOperateBase(ZTBIntelligentEvaluationGlobalCache.Instance.GetConnectionString(), ProviderType.Sqlite);
        }

        [Fact]
        public void A_section_written_to_the_template_database_is_read_back_and_updated()
        {
            DBOperateBase db = NewDatabase();
            string section = Guid.NewGuid().ToString();
            new PingBiao_BiaoDuan { RowGuid = Guid.NewGuid().ToString(), BiaoDuanGuid = section, BiaoDuanName = "张三的标段", KaiBiaoDate = "2026-12-13 " }.Insert(db);
            new PingBiao_KaiBiaoTouBiao { RowGuid = Guid.NewGuid().ToString(), BiaoDuanGuid = section, DanWeiGuid = "u1", DanWeiName = "张三建设有限公司", UseToolName = "张三" }.Insert(db);

            DBCmdParameter bySection = new DBCmdParameter { FieldName = "BiaoDuanGuid", DbType = DbType.String, Value = section };
            PingBiao_BiaoDuan read = PingBiao_BiaoDuan.QueryOne(db, "", bySection);
            Assert.Equal("张三的标段", read.BiaoDuanName);
            read.JianSheDw = "某市住房和城乡建设局";
            read.Update(db);

            Assert.Equal("某市住房和城乡建设局", PingBiao_BiaoDuan.QueryOne(db, "", bySection).JianSheDw);
            List<PingBiao_KaiBiaoTouBiao> bidders = PingBiao_KaiBiaoTouBiao.QueryList(db, "", bySection);
            Assert.Equal("张三建设有限公司", Assert.Single(bidders).DanWeiName);
            Assert.True(File.Exists(Path.Combine(dir, "db.db")));
        }

        [Fact]
        public void Price_scores_follow_the_benchmark_and_the_deduction_formula()
        {
            // Benchmark f1fenzhong(min bidders, drop high, drop low, percent): with fewer than 5 bidders the
            // mean of all prices; deduction a1(below, above): points per percent of deviation.
            ZTBIntelligentEvaluationGlobalCache.Instance.AreaCode = "320000";
            FormulaInfo bid = new FormulaInfo("", 1, "f1fenzhong(N,1,1,P)", "", "", "", "") { ParamValues = "N:5,P:100" };
            FormulaInfo kouFen = new FormulaInfo("", 2, "a1(LOW,HIGH)", "", "", "", "") { ParamValues = "LOW:0.5,HIGH:1" };
            BiaoJiaCalcHelper calc = new BiaoJiaCalcHelper(100, bid, kouFen);

            DataTable bidders = new DataTable();
            bidders.Columns.Add("sDanWeiGuid");
            bidders.Columns.Add("bjffqj", typeof(decimal));
            bidders.Columns.Add("ggppbsxh");
            bidders.Rows.Add("A", 1000000m, "1");
            bidders.Rows.Add("B", 980000m, "2");

            decimal basePrice = calc.CalcBasePrice(bidders.DefaultView, new Dictionary<string, object> { { CalcParameterKey.ControlPrice.ToString(), 0 } });
            Assert.Equal(990000m, basePrice);
            Assert.Equal(98.99m, calc.CalcEconMark(1000000m, basePrice, new Dictionary<string, object> { { CalcParameterKey.DanWeiGuid.ToString(), "A" } }));
            Assert.Equal(99.50m, calc.CalcEconMark(980000m, basePrice, new Dictionary<string, object> { { CalcParameterKey.DanWeiGuid.ToString(), "B" } }));
        }

        [Fact]
        public void A_formula_takes_products_before_sums_and_subtracts_from_the_left()
        {
            Assert.Equal(14m, ScriptCalc.CalcStr("2+3*4"));
            Assert.Equal(3m, ScriptCalc.CalcStr("10-4-3"));
        }

        [Fact]
        public void A_benchmark_over_a_price_band_leaves_the_bidder_list_whole()
        {
            // f2fenzhong(low %, high %, min bidders, drop low, drop high): the mean of the prices within
            // 80% to 120% of the plain mean (85), here A, B and C.
            ZTBIntelligentEvaluationGlobalCache.Instance.AreaCode = "320000";
            FormulaInfo bid = new FormulaInfo("", 1, "f2fenzhong(80,120,5,1,1)", "", "", "", "") { ParamValues = "" };
            FormulaInfo kouFen = new FormulaInfo("", 2, "a1(0.5,1)", "", "", "", "") { ParamValues = "" };
            BiaoJiaCalcHelper calc = new BiaoJiaCalcHelper(100, bid, kouFen);
            DataTable bidders = new DataTable();
            bidders.Columns.Add("sDanWeiGuid");
            bidders.Columns.Add("bjffqj", typeof(decimal));
            bidders.Columns.Add("ggppbsxh");
            bidders.Rows.Add("A", 100m, "1");
            bidders.Rows.Add("B", 100m, "2");
            bidders.Rows.Add("C", 100m, "3");
            bidders.Rows.Add("D", 40m, "4");

            Assert.Equal(100m, calc.CalcBasePrice(bidders.DefaultView, new Dictionary<string, object> { { CalcParameterKey.ControlPrice.ToString(), 0 } }));
            Assert.Equal(4, bidders.DefaultView.Count);
        }
    }
}
