using System;
using System.Data;
using System.IO;
using System.Linq;
using LorroLin.ViewZBFile;
using Xunit;

namespace Security.Tests.TorveRexBizlogicPart
{
    public class PBBFTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "PBBF_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>Reads the grids the viewer fills.</summary>
        private class Probe : PBBF
        {
            public string MethodName { get { return lblpbbf.Text; } }
            public DataView Econ { get { return (DataView)ecoxxps.DataSource; } }
            public DataView Reject { get { return (DataView)fbtkList.DataSource; } }
            public DataView First { get { return (DataView)cbpslist.DataSource; } }
            public string Choice { get { return epRadioButtonList1.Value; } set { epRadioButtonList1.Value = value; } }
            public string[] ScoreTabs { get { return tabControl2.TabPages.Cast<System.Windows.Forms.TabPage>().Select(t => t.Text).ToArray(); } }
            public string EconMode { get { return lbljjb11.Text; } }
        }

        private static string[] Column(DataView dv, string name)
        {
            return dv.Cast<DataRowView>().Select(r => r[name].ToString()).ToArray();
        }

        [Fact]
        public void ShowsTheReviewMethodOfABidFileInItsOrder()
        {
            Directory.CreateDirectory(dir);
            string xml = Path.Combine(dir, "XiangMuInfo.xml");
            File.WriteAllText(xml,
                "<XiangMuInfo AreaName=\"霍山专区\"><BiaoShu><PFMethod>" +
                "<PBBFSet PBBFCode=\"ZHPF\" PBBFName=\"综合评估法\" EconPFLX=\"1\" EconomicPWS=\"-1\" Remark=\"1:价格分;11:初审\" />" +
                "<CBPS PSType=\"4\"><CBPSMX Xh=\"1\" PSYS=\"投标函签字盖章\" PSBZ=\"有效\" /></CBPS>" +
                "<CBPS PSType=\"5\"><CBPSMX Xh=\"1\" PSYS=\"营业执照\" PSBZ=\"有效\" /><CBPSMX Xh=\"2\" PSYS=\"安全生产许可证\" PSBZ=\"有效\" /></CBPS>" +
                "<FBTK><FBTKMX Xh=\"10\" FBNR=\"未按要求密封\" /><FBTKMX Xh=\"9\" FBNR=\"报价超过最高限价\" /></FBTK>" +
                "<XXPS><EconomicPS>" +
                "<EconomicCS Xh=\"1.10\" Psys=\"单价\" MaxDF=\"5\" Psbz=\"\" />" +
                "<EconomicCS Xh=\"1.2.1\" Psys=\"总价\" MaxDF=\"50\" Psbz=\"\" />" +
                "<EconomicCS Xh=\"附\" Psys=\"说明\" MaxDF=\"0\" Psbz=\"\" />" +
                "<EconomicCS Xh=\"0.5\" Psys=\"工期\" MaxDF=\"5\" Psbz=\"\" />" +
                "</EconomicPS></XXPS></PFMethod></BiaoShu></XiangMuInfo>");

            using (Probe view = new Probe())
            {
                view.InitData(xml);

                Assert.Equal("综合评估法", view.MethodName);
                // Rejection clauses by number: 9 before 10.
                Assert.Equal(new[] { "9", "10" }, Column(view.Reject, "XH"));
                // Only the economic category has items, under its name from Remark.
                Assert.Equal(new[] { "价格分" }, view.ScoreTabs);
                Assert.Equal("分数汇总模式", view.EconMode);
                // Items by their number, "1.10" as 1.1 and "1.2.1" as 1.21; an unnumbered item last.
                Assert.Equal(new[] { "0.5", "1.10", "1.2.1", "附" }, Column(view.Econ, "XH"));
                // The first preliminary review group is chosen and its items listed; choosing the
                // other group lists its items.
                Assert.Equal("4", view.Choice);
                Assert.Equal(new[] { "投标函签字盖章" }, Column(view.First, "PFDMC"));
                view.Choice = "5";
                Assert.Equal(new[] { "营业执照", "安全生产许可证" }, Column((DataView)view.First, "PFDMC"));
            }
        }
    }
}
