using System;
using System.Data;
using System.IO;
using System.Xml;

namespace TorveRex.Bizlogic.global
{
    /// <summary>
    /// Makes the bid file's XML from the open project (written for the build: 024's GenTouBiaoFile
    /// calls it through TBContext.BiaoShuManage, the first commit holds no copy). The file is the
    /// one the first commit's TBFileInfo reads back: the root XiangMuInfo with the project's names,
    /// the bidder and a check number, one TBInfo per field of the confirmed bid-opening summary, and
    /// BiaoShu with the bid's documents (TBFiles: the nodes' PDFs and, in the economic part, the
    /// bid's bill of quantities, file type 330), each in base64.
    /// </summary>
    public class BiaoShuManage
    {
        /// <summary>Which part of the bid a file holds: all of it, the economic or the technical part.</summary>
        public enum GenType
        {
            UNKNOWN,
            ECONOMIC,
            TECHNOLOGY
        }

        /// <summary>The part the next CreatXMLFiles writes.</summary>
        public GenType genType = GenType.UNKNOWN;

        protected TBContext context;

        public BiaoShuManage(TBContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Writes the bid file's XML of the part genType names at TBPath, with the confirmed
        /// bid-opening summary KBYLB (Key, value, keyExt, Type; none when null). The technical part
        /// holds the nodes of the technical catalog (技术…), the economic part the others and the
        /// bill. Returns the file's check number (a new GUID), which links the encrypted file to it.
        /// </summary>
        public virtual string CreatXMLFiles(string TBPath, DataTable KBYLB)
        {
            TorveRex.Bizlogic.ProjectFileInfo project = context.ProjectFileInfo;
            Entities.ProjectInfor info = project.CurrentProject;
            string checkNo = Guid.NewGuid().ToString();

            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("XiangMuInfo");
            doc.AppendChild(root);
            root.SetAttribute("XiangMuMC", info.XiangMuMC ?? "");
            root.SetAttribute("BiaoDuanBM", info.GCBH ?? "");
            root.SetAttribute("BiaoDuanMC", info.GCMC ?? "");
            root.SetAttribute("ZhaoBiaoDL", info.ZBDL ?? "");
            root.SetAttribute("JianSheDW", info.JSDW ?? "");
            root.SetAttribute("TBDW", context.TBDW ?? "");
            root.SetAttribute("CheckNo", checkNo);
            root.SetAttribute("SoftWare", BasicDB.Instance.SoftWareArea ?? "");

            if (KBYLB != null)
            {
                foreach (DataRow row in KBYLB.Rows)
                {
                    XmlElement tbInfo = doc.CreateElement("TBInfo");
                    tbInfo.SetAttribute("Key", Convert.ToString(row["Key"]));
                    tbInfo.SetAttribute("Value", Convert.ToString(row["value"]));
                    tbInfo.SetAttribute("KeyExt", Convert.ToString(row["keyExt"]));
                    tbInfo.SetAttribute("KeyType", Convert.ToString(row["Type"]));
                    root.AppendChild(tbInfo);
                }
            }

            XmlElement biaoShu = doc.CreateElement("BiaoShu");
            biaoShu.SetAttribute("EndBiaoShuDate", project.GetProjectInforEx("EndBiaoShuDate"));
            root.AppendChild(biaoShu);

            DataView nodes = project.ExecuteDataView(
                "select f.FileName, f.FileCatalog, ifnull(f.FileLX,'') as FileLX, ifnull(t.FileType,'0') as FileType, ifnull(t.SignatureType,'') as SignatureType"
                + " from TBFileForm f join TBFiles t on t.RealName=f.FileName and t.FileCatalog=f.FileCatalog order by f.FileCatalog, f.ID", null);
            foreach (DataRowView node in nodes)
            {
                bool technical = Convert.ToString(node["FileCatalog"]).Contains("技术");
                if ((genType == GenType.TECHNOLOGY && !technical) || (genType == GenType.ECONOMIC && technical))
                    continue;
                string pdf = project.GetPDFFile(Convert.ToString(node["FileName"]), Convert.ToString(node["FileCatalog"]));
                if (pdf == "")
                    continue;
                biaoShu.AppendChild(FileEntry(doc, Convert.ToString(node["FileName"]) + ".pdf", File.ReadAllBytes(pdf),
                    Convert.ToString(node["FileType"]), Convert.ToString(node["FileLX"]), Convert.ToString(node["FileCatalog"]), Convert.ToString(node["SignatureType"])));
            }

            if (genType != GenType.TECHNOLOGY)
            {
                int times = project.ExecuteToInt("select max(ZBDYTimes) from TBFiles", null);
                string billName;
                byte[] bill = project.GetFileByFileType("330", out billName, times);
                if (bill != null)
                    biaoShu.AppendChild(FileEntry(doc, billName, bill, "330", "", "", ""));
            }

            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(TBPath)));
            doc.Save(TBPath);
            return checkNo;
        }

        private static XmlElement FileEntry(XmlDocument doc, string fileName, byte[] content, string fileType, string fileLx, string catalog, string signatureType)
        {
            XmlElement file = doc.CreateElement("TBFiles");
            file.SetAttribute("FileName", fileName);
            file.SetAttribute("BinFile", Convert.ToBase64String(content));
            file.SetAttribute("FileType", fileType);
            file.SetAttribute("TBFileLx", fileLx);
            file.SetAttribute("FileCatalog", catalog);
            file.SetAttribute("SignatureType", signatureType);
            return file;
        }
    }
}
