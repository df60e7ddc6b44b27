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
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(xmlFilePath);
            XmlNode node = doc.SelectSingleNode("//@DWName") ?? doc.SelectSingleNode("//DWName");
            return node == null ? "" : (node is XmlAttribute ? node.Value : node.InnerText);
        }
    }
}
