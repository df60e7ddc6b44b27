// Part of the stand-in for a region's 清标 plug-in QingBiaoSoft.dll (see QingBiaoSoft.csproj): the
// details of a bid's bill that 007's OldQingDanPlug shows as the bid's features.
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace QingBiaoSoft
{
    /// <summary>Reads a bill file's project details from its root's attributes.</summary>
    public class QingDanInfoReader
    {
        /// <summary>招标代理 (Zbdl).</summary>
        public string GetZbdl(string file) { return Root(file, "Zbdl"); }

        /// <summary>项目名称 (Xmmc).</summary>
        public string GetXmmc(string file) { return Root(file, "Xmmc"); }

        /// <summary>投标单位 (Tbdw).</summary>
        public string GetTbdw(string file) { return Root(file, "Tbdw"); }

        /// <summary>标段编码 (Bdbm).</summary>
        public string GetBdbm(string file) { return Root(file, "Bdbm"); }

        /// <summary>投标总价: the root's Tbzj, else the sum of quantity times unit price over the items.</summary>
        public decimal GetTbzj(string file)
        {
            XDocument doc = Load(file);
            string total = (string)doc.Root.Attribute("Tbzj");
            if (!string.IsNullOrEmpty(total)) return QingDanFile.Number(total, 0m);
            return QingDanFile.Items(doc).Sum(i => decimal.Round(i.Quantity * i.Price, 2));
        }

        private static string Root(string file, string name)
        {
            return (string)Load(file).Root.Attribute(name) ?? "";
        }

        private static XDocument Load(string file)
        {
            using (FileStream stream = File.OpenRead(file))
                return QingDanFile.Load(stream);
        }
    }
}
