using System.Xml;
using Alvorio.QB.QingBiaoCommon;

namespace Alvorio.QB.AnBiaoBizlogic
{
    /// <summary>
    /// The maker's 暗标 helpers (missing from the first commit), with the members that 007's AnBiaoHelper
    /// and 021's check window call.
    /// </summary>
    public class Common
    {
        /// <summary>
        /// The path of a new work database (the 清标 tools' new SQLite database, from the library's
        /// template) that the 暗标 engine records its check-point errors in.
        /// </summary>
        public string GetNewDBPath()
        {
            return new TempFileOperate().GetDB3Path();
        }

        /// <summary>
        /// The unit (company) name a project file (the XML of an unpacked hand-over file) carries: the
        /// value of its first DWName attribute, or else of its first DWName element; "" when it has none.
        /// </summary>
        public string GetXMLProjectFileDWName(string xmlFilePath)
        {
            return ReadNamed(xmlFilePath, "DWName");
        }

        /// <summary>The compiling unit (编制单位) of a bid's document file: its first BZDW attribute, or else element; "" when none.</summary>
        public string GetTBBZDW(string bzFilePath)
        {
            return ReadNamed(bzFilePath, "BZDW");
        }

        /// <summary>The unit of a bid's bill (清单单位): its first QDDW attribute, or else element; "" when none.</summary>
        public string GetTBQDDW(string qdFilePath)
        {
            return ReadNamed(qdFilePath, "QDDW");
        }

        private static string ReadNamed(string xmlFilePath, string name)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlFilePath);
            XmlNode node = doc.SelectSingleNode("//@" + name) ?? doc.SelectSingleNode("//" + name);
            return node == null ? "" : (node is XmlAttribute ? node.Value : node.InnerText);
        }
    }
}
