using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Xml;

namespace TorveRex.Bizlogic.@global
{
    /// <summary>
    /// A tender (招标) or control-price (标底) file as the file viewer opens it (written for the build:
    /// the first commit's FileViewHelper and FileViewZBInfor call TorveRex.Bizlogic.@global.ZBFileInfo
    /// beside TBFileInfo, but no part holds it; 013's ElnoLia.ZBFileInfo is the bid-checking tools'
    /// own class, with a lower-case tmpPath and only GetEcoXml, in another namespace).
    /// Built like TBFileInfo: a tender file is the zip package that a bid file carries in its
    /// TBFileContent (PBZB.xml, EcoMain.xml and the tender documents), unpacked into TmpPath\ZB; a
    /// control-price package holds bd.xml and is unpacked into TmpPath\BD, while a plain XML
    /// control-price file is copied to TmpPath\bd.xml. The project data are the attributes of the
    /// XiangMuInfo root, as in a bid file.
    /// </summary>
    public class ZBFileInfo
    {
        public string TmpPath = "";//临时目录

        /// <summary>The file given to InitFormFile.</summary>
        public string FilePath { get; private set; }

        protected XmlDocument xDoc = null;

        public string XiangMuMC { get; protected set; }
        public string BiaoDuanBM { get; protected set; }
        public string BiaoDuanMC { get; protected set; }
        public string ZhaoBiaoDL { get; protected set; }
        public string JianSheDW { get; protected set; }
        /// <summary>项目类型 (1 to 4, as FileViewZBInfor's labels tell them apart).</summary>
        public string ProjectType { get; protected set; }
        /// <summary>标段类型: "1" when the tender has an economic part (bill of quantities).</summary>
        public string BiaoDuanType { get; protected set; }
        public string UseZBTempName { get; protected set; }
        public string UseZBTempCode { get; protected set; }
        /// <summary>The lots of a tender for several lots (null for one lot).</summary>
        public string[] MultBiaoDuanNo { get; protected set; }
        public string[] MultBiaoDuanName { get; protected set; }

        public ZBFileInfo(string TmpPath)
        {
            this.TmpPath = TmpPath;
            if (string.IsNullOrEmpty(this.TmpPath))
                this.TmpPath = TBContext.Instance.GetApplicationStartupPath() + @"\FileTemp";
        }

        /// <summary>Area is not used, as in TBFileInfo.CreateInstance.</summary>
        public static ZBFileInfo CreateInstance(string Area, string TmpPath)
        {
            return new ZBFileInfo(TmpPath);
        }

        /// <summary>Takes the file to open; SeparateZBFile or SeparateBDFile unpack it.</summary>
        public virtual void InitFormFile(string Filepath)
        {
            FilePath = Filepath;
        }

        private bool IsZip()
        {
            byte[] data = new byte[2];
            using (FileStream fs = File.OpenRead(FilePath))
                fs.Read(data, 0, 2);
            return data[0] == 80 && data[1] == 75;
        }

        /// <summary>将招标文件解开到临时目录的ZB下，读取PBZB.xml中的项目信息</summary>
        public virtual void SeparateZBFile()
        {
            string zbPath = TmpPath + @"\ZB";
            if (Directory.Exists(zbPath))
                Directory.Delete(zbPath, true);
            new Common.ZipFile().UnZipFile(ReadEnvelope(), zbPath, "");
            LoadInfo(zbPath + @"\PBZB.xml");
        }

        /// <summary>将标底文件解开：压缩包解到临时目录的BD下，XML文件复制为临时目录的bd.xml</summary>
        public virtual void SeparateBDFile()
        {
            if (IsZip())
            {
                string bdPath = TmpPath + @"\BD";
                if (Directory.Exists(bdPath))
                    Directory.Delete(bdPath, true);
                new Common.ZipFile().UnZipFile(FilePath, bdPath, "");
                LoadInfo(bdPath + @"\bd.xml");
            }
            else
            {
                File.Copy(FilePath, TmpPath + @"\bd.xml", true);
                LoadInfo(TmpPath + @"\bd.xml");
            }
        }

        private void LoadInfo(string xmlPath)
        {
            xDoc = new XmlDocument();
            xDoc.XmlResolver = null;
            xDoc.Load(xmlPath);
            XmlNode bodyNode = xDoc.SelectSingleNode("/XiangMuInfo");
            if (bodyNode == null)
                return;
            XiangMuMC = Attr(bodyNode, "XiangMuMC");
            BiaoDuanBM = Attr(bodyNode, "BiaoDuanBM");
            BiaoDuanMC = Attr(bodyNode, "BiaoDuanMC");
            ZhaoBiaoDL = Attr(bodyNode, "ZhaoBiaoDL");
            JianSheDW = Attr(bodyNode, "JianSheDW");
            ProjectType = Attr(bodyNode, "ProjectType");
            BiaoDuanType = Attr(bodyNode, "BiaoDuanType");
            UseZBTempName = Attr(bodyNode, "UseZBTempName");
            UseZBTempCode = Attr(bodyNode, "UseZBTempCode");
            // 多标段：XiangMuInfo下的每个BiaoDuan节点是一个标段
            XmlNodeList lots = bodyNode.SelectNodes("BiaoDuan");
            if (lots.Count > 0)
            {
                List<string> no = new List<string>();
                List<string> name = new List<string>();
                foreach (XmlNode lot in lots)
                {
                    no.Add(Attr(lot, "BiaoDuanBM"));
                    name.Add(Attr(lot, "BiaoDuanMC"));
                }
                MultBiaoDuanNo = no.ToArray();
                MultBiaoDuanName = name.ToArray();
            }
        }

        private static string Attr(XmlNode node, string name)
        {
            return node.Attributes[name] == null ? "" : node.Attributes[name].Value;
        }

        /// <summary>
        /// 招标文件中的文件清单 (PBZB.xml: XiangMuInfo/BiaoShu/ZBFileTender/ZBFile); TenderLx 99 is
        /// the bill of quantities.
        /// </summary>
        public DataView GetZBFileTender()
        {
            return GetFileTender(xDoc, "/XiangMuInfo/BiaoShu/ZBFileTender/ZBFile");
        }

        /// <summary>标底文件中的文件清单 (bd.xml: XiangMuInfo/BiaoShu/BDFileTender/BDFile), with the files' content when they carry it.</summary>
        public DataView GetBDFileTender(string BDXmlPath)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(BDXmlPath);
            return GetFileTender(doc, "/XiangMuInfo/BiaoShu/BDFileTender/BDFile");
        }

        private static DataView GetFileTender(XmlDocument doc, string xpath)
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("FileName");
            tb.Columns.Add("RealName");
            tb.Columns.Add("BinFile", typeof(byte[]));
            tb.Columns.Add("FileType");
            tb.Columns.Add("FileLX");
            tb.Columns.Add("TenderLx");
            tb.Columns.Add("SignatureType");
            DataView dataV = tb.DefaultView;
            foreach (XmlNode xn in doc.SelectNodes(xpath))
            {
                DataRow dr = tb.NewRow();
                dr["FileName"] = xn.Attributes["FileName"].Value;
                foreach (string column in new[] { "RealName", "FileType", "FileLX", "TenderLx", "SignatureType" })
                {
                    if (xn.Attributes[column] != null)
                        dr[column] = xn.Attributes[column].Value;
                }
                if (xn.Attributes["BinFile"] != null)
                    dr["BinFile"] = Convert.FromBase64String(xn.Attributes["BinFile"].Value);
                tb.Rows.Add(dr);
            }
            tb.AcceptChanges();
            return dataV;
        }

        #region 024's region project
        // Members that 024's ProjectFileInfo.CreateProject reads, written from its reads. A tender
        // file (.zbf) is the envelope 018's CommonCA.CreateZBFile_NJSL writes: a <ZBFile> XML
        // document whose ZBFileContent is the tender package (the zip SeparateZBFile unpacks) in
        // base64, beside the tender's id, version, the tenderer's signing and encryption
        // certificates and its signature of the tender; a bare package has none of these. The
        // project's other data are in the package's PBZB.xml: attributes of its XiangMuInfo root
        // and sections under XiangMuInfo/BiaoShu.

        public string XiangMuBM { get { return RootAttr("XiangMuBM"); } }
        public string AreaName { get { return RootAttr("AreaName"); } }
        /// <summary>技术标是否AB形式 ("1": AB).</summary>
        public string TechAB { get { return RootAttr("TechAB"); } }
        /// <summary>是否允许资格后审 ("0" yes, "1" no; "" not said).</summary>
        public string IsAllowZGYS { get { return RootAttr("IsAllowZGYS"); } }
        /// <summary>评标类型.</summary>
        public string TechPFLX { get { return RootAttr("TechPFLX"); } }
        public string ZBMoBanFileName { get { return RootAttr("ZBMoBanFileName"); } }
        public string ZBQDFileName { get { return RootAttr("ZBQDFileName"); } }
        public string ZBQDPDFFileName { get { return RootAttr("ZBQDPDFFileName"); } }
        public string ZBDYFileName { get { return RootAttr("ZBDYFileName"); } }
        public string PlatFormCode { get { return RootAttr("PlatFormCode"); } }
        public string ZBFileCAType { get { return RootAttr("ZBFileCAType"); } }

        /// <summary>The envelope's fields ("" for a bare package).</summary>
        public string ZBGuid { get; protected set; } = "";
        public string Version { get; protected set; } = "";
        /// <summary>The tenderer's signing and encryption certificates (base64 DER) and its signature of the tender (base64).</summary>
        public string ZBRPublicKey { get; protected set; } = "";
        public string ZBREncryptPublicKey { get; protected set; } = "";
        public string ZBRQianMingBase64 { get; protected set; } = "";

        private string RootAttr(string name)
        {
            XmlNode root = xDoc == null ? null : xDoc.SelectSingleNode("/XiangMuInfo");
            return root == null ? "" : Attr(root, name);
        }

        /// <summary>
        /// Reads the envelope of the tender file, when it is one, and writes its package to the
        /// temporary folder; returns the package to unpack (the file itself when it is one).
        /// </summary>
        private string ReadEnvelope()
        {
            if (IsZip())
                return FilePath;
            XmlDocument env = new XmlDocument();
            env.XmlResolver = null;
            env.Load(FilePath);
            XmlNode root = env.SelectSingleNode("/ZBFile");
            if (root == null)
                throw new Exception("招标文件格式不正确!");
            ZBGuid = Node(root, "ZBGuid");
            Version = Node(root, "Version");
            ZBRPublicKey = Node(root, "ZBRPublicKey");
            ZBREncryptPublicKey = Node(root, "ZBREncryptPublicKey");
            ZBRQianMingBase64 = Node(root, "ZBFileDigitalSignal");
            Directory.CreateDirectory(TmpPath);
            string package = Path.Combine(TmpPath, "ZBFileContent.zip");
            File.WriteAllBytes(package, Convert.FromBase64String(Node(root, "ZBFileContent")));
            return package;
        }

        private static string Node(XmlNode root, string name)
        {
            XmlNode node = root.SelectSingleNode(name);
            return node == null ? "" : node.InnerText.Trim();
        }

        private XmlNode Section(string name)
        {
            return xDoc == null ? null : xDoc.SelectSingleNode("/XiangMuInfo/BiaoShu/" + name);
        }

        /// <summary>
        /// The bid file's forms the tender asks for (BiaoShu/TBFileTender/TBFile: FileName, RealName,
        /// FileLX, FileCatalog, DisplayType, IsNeedQianZhang), each with its template (BinFile): the
        /// package's file of its FileName.
        /// </summary>
        public DataView GetTBFileTender()
        {
            return GetTBFiles("TBFileTender");
        }

        /// <summary>The further forms of the bid file (BiaoShu/TBFileTenderOther/TBFile), as GetTBFileTender.</summary>
        public DataView GetTBFileTenderOther()
        {
            return GetTBFiles("TBFileTenderOther");
        }

        private DataView GetTBFiles(string section)
        {
            DataTable tb = new DataTable();
            string[] columns = { "FileName", "RealName", "FileLX", "FileCatalog", "DisplayType", "IsNeedQianZhang" };
            foreach (string column in columns)
                tb.Columns.Add(column);
            tb.Columns.Add("BinFile", typeof(byte[]));
            XmlNode node = Section(section);
            if (node != null)
            {
                foreach (XmlNode xn in node.SelectNodes("TBFile"))
                {
                    DataRow dr = tb.NewRow();
                    foreach (string column in columns)
                        dr[column] = Attr(xn, column);
                    string file = Path.Combine(TmpPath, "ZB", Path.GetFileName(Attr(xn, "FileName")));
                    if (Attr(xn, "FileName") != "" && File.Exists(file))
                        dr["BinFile"] = File.ReadAllBytes(file);
                    tb.Rows.Add(dr);
                }
            }
            tb.AcceptChanges();
            return tb.DefaultView;
        }

        /// <summary>The tender's drawings (BiaoShu/CADFile: MuLu folders of File entries); an empty node when it has none.</summary>
        public XmlNode GetZBFileCAD()
        {
            return Section("CADFile") ?? new XmlDocument().CreateElement("CADFile");
        }

        /// <summary>The documents the bidder takes from the member library (BiaoShu/NetFile: ZiLiao groups of ZiLiao); an empty node when none.</summary>
        public XmlNode GetNetFile()
        {
            return Section("NetFile") ?? new XmlDocument().CreateElement("NetFile");
        }

        /// <summary>The technical review items (BiaoShu/TechPS/PS: PSYS, MapUrl, PFDMapDesp).</summary>
        public DataView GetTechPS()
        {
            return AttributeRows("TechPS", "PS", "PSYS", "MapUrl", "PFDMapDesp");
        }

        /// <summary>The fields of the bid-opening summary (BiaoShu/KBInfo: entries with MC, DW, Type, AttributeBeiZhu); null when the tender has none.</summary>
        public XmlNode GetKBInfo()
        {
            return Section("KBInfo");
        }

        /// <summary>The tender's further settings (BiaoShu/ZBExInfo/Info: KeyName, Value).</summary>
        public DataView GetZBExInfo()
        {
            return AttributeRows("ZBExInfo", "Info", "KeyName", "Value");
        }

        private DataView AttributeRows(string section, string entry, params string[] columns)
        {
            DataTable tb = new DataTable();
            foreach (string column in columns)
                tb.Columns.Add(column);
            XmlNode node = Section(section);
            if (node != null)
            {
                foreach (XmlNode xn in node.SelectNodes(entry))
                {
                    DataRow dr = tb.NewRow();
                    foreach (string column in columns)
                        dr[column] = Attr(xn, column);
                    tb.Rows.Add(dr);
                }
            }
            tb.AcceptChanges();
            return tb.DefaultView;
        }

        /// <summary>Done with the tender: its unpacked package is removed.</summary>
        public void Close()
        {
            string zbPath = TmpPath + @"\ZB";
            if (Directory.Exists(zbPath))
                Directory.Delete(zbPath, true);
            string package = Path.Combine(TmpPath, "ZBFileContent.zip");
            if (File.Exists(package))
                File.Delete(package);
        }
        #endregion
    }
}
