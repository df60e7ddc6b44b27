/*
 * Loads a project file that is either a ZIP archive or a bare XML document. A ZIP is unpacked into
 * a temporary directory and its TB.xml is parsed. The root XiangMuInfo element's attributes and
 * TBInfo rows are copied into fields and a DataTable. The query methods then build DataViews from
 * the same loaded XmlDocument, and SeparateTBFile writes an embedded Base64 ZIP into the temporary
 * directory, so InitTBInfo must run before any of them. SepEconFile and SeparateZSFile work from a
 * path they are given instead. Close and the finalizer delete the temporary directory, and the
 * remaining classes only hold properties.
 */
using System;
using ZaldaLio.Common;
using  System.Xml;
using System.Data;
using System.IO;
using System.Collections.Generic;
using Base64Encoding = ElnoLia.Base64Encoding;

namespace TorveRex.Bizlogic.@global
{
    /// <summary>
    /// Holds the parsed state of one loaded file. Every value comes from InitTBInfo, and the
    /// DataView methods re-query the XmlDocument that it keeps.
    /// </summary>
    public class TBFileInfo
    {
        /// <summary>
        /// Set from required attributes of the root XiangMuInfo element. They stay null if
        /// InitTBInfo finds no such root.
        /// </summary>
        protected string m_XiangMuMC;
        protected string m_BiaoDuanBM;
        protected string m_BiaoDuanMC;
        protected string m_ZhaoBiaoDL;
        protected string m_JianSheDW;
        protected string m_TBDW;
        /// <summary>
        /// Rows hold key, value, keyExt and keyType, taken from each TBInfo child of the root in
        /// document order.
        /// </summary>
        protected DataTable m_KbInfor;

        //加载文件完成后标识
        protected string m_CheckNo;

        //标书结束时间
        protected string m_EndBiaoShuDate;

        //文件软件
        protected string m_SoftWare;

        protected string m_QBResult;

        /// <summary>
        /// Working directory for unpacked content. Close and the finalizer delete it recursively,
        /// including anything else stored under it.
        /// </summary>
        public string TmpPath = "";//临时目录

        /// <summary>
        /// Stays null until InitTBInfo loads it. SeparateTBFile and the Get methods dereference it
        /// without checking.
        /// </summary>
        protected XmlDocument xDoc = null;

        /// <summary>
        /// Set by InitTBInfo to the BiaoShu subfolder of TmpPath for ZIP input, or to TmpPath
        /// itself for plain XML input.
        /// </summary>
        public string BiaoShuPath = "";

        public TBFileInfo()
        {
        }
        /// <summary>
        /// Runs when the garbage collector finalizes the object and removes TmpPath with all its
        /// contents. Any failure is swallowed, because an exception escaping a finalizer would end
        /// the process.
        /// </summary>
        ~TBFileInfo()
        {
            try
            {
                if (Directory.Exists(TmpPath))
                    Directory.Delete(TmpPath,true);
            }
            catch { }
        }
        
        /// <summary>
        /// Area is not passed on. The new instance gets TmpPath, or the default FileTemp folder if
        /// TmpPath is null or empty.
        /// </summary>
        public static TBFileInfo CreateInstance(string Area,string TmpPath)
        {
            return new TBFileInfo(TmpPath);
        }

        /// <summary>
        /// 关闭打开的对象
        /// </summary>
        public void  Close()
        {
         // Same recursive delete as the finalizer, but the caller decides when it runs. Errors
         // such as files still being open are ignored.
         try
         {
           if(Directory.Exists(TmpPath)) Directory.Delete(TmpPath,true);
         }catch { }  
        }



        public string XiangMuMC
        {
            get { return m_XiangMuMC; }
        }

        public string BiaoDuanBM
        {
            get { return m_BiaoDuanBM; }
        }

        public string BiaoDuanMC
        {
            get { return m_BiaoDuanMC; }
        }

        public string ZhaoBiaoDL
        {
            get { return m_ZhaoBiaoDL; }
        }

        public string JianSheDW
        {
            get { return m_JianSheDW; }
        }

        public string TBDW
        {
            get { return m_TBDW; }
            // Besides being read from the optional TBDW attribute, TBDW can also be set from
            // outside.
            set { m_TBDW = value; }
        }


        public DataTable KbInfor
        {
            get { return m_KbInfor; }
        }
       

        public string CheckNo
        {
            get { return m_CheckNo; }
        }

        /// <summary>
        /// 文件路径
        /// </summary>
        public string TBFileName { get; set; }

        /// <summary>
        /// 机器码
        /// </summary>
        public MachineKey MachineKey { get; set; }
        /// <summary>
        /// 清单锁
        /// </summary>
        public string QdLock { get; set; }

        /// <summary>
        /// 导入日期
        /// </summary>
        public string ImportDate { get; set; }

        /// <summary>
        /// 其它文件信息在这保存
        /// </summary>
        public object OtherInfo { get; set; }

        public string EndBiaoShuDate
        {
            get { return m_EndBiaoShuDate; }
        }

        public string SoftWare
        {
            get { return m_SoftWare; }
        }

        /// <summary>
        /// 技术文件信息
        /// </summary>
        public TechFileInfo TechFileInfo { get; set; }

        public string QBResult
        {
            get { return m_QBResult; }
        }

        /// <summary>
        /// 打开文件时是否显示清比
        /// </summary>
        public bool ShowEcoQB { get; set; }
        /// <summary>
        /// 清比文件路径
        /// </summary>
        public string EcoQBPath { get; set; }
        /// <summary>
        /// 清比文件Guid
        /// </summary>
        public string CompareFileGuid { get; set; }

        #region 清比信息

        /// <summary>
        /// Holds comparison rows that the caller supplies. None of the methods shown here fill it.
        /// </summary>
        public List<QDCompareResult> QBData { get; set; }

        #endregion

        #region 电子标书新增可扩展参数    2018-10-10   
        
        /// <summary>
        /// Open-ended key/value bag for extra file parameters. Nothing here fills or reads it.
        /// </summary>
        public Dictionary<string, object> dicTbFileInfoExt { get; set; }
        #endregion



        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="TmpPath">临时目录</param>
        public TBFileInfo(string TmpPath)
        {
            this.TmpPath = TmpPath;
            // With an empty path, instances share StartupPath\FileTemp. Close on any of them then
            // deletes that shared folder.
            if (string.IsNullOrEmpty(this.TmpPath))
                this.TmpPath = TBContext.Instance.GetApplicationStartupPath() + @"\FileTemp";

        }

        public virtual void InitTBInfo(string Filepath)
        {
            // Only the first two bytes are read to choose between the archive and plain XML
            // branches. The stream is closed right after.
            FileStream headerStream = File.OpenRead(Filepath);
            byte[] data= new byte[2];
            headerStream.Read(data, 0, 2);
            headerStream.Close();

            // These two bytes begin a ZIP archive, so the file is unpacked into TmpPath. The
            // archive must contain TB.xml at its top level, or Load throws.
            if (data[0] == 80 && data[1] == 75)
            {
                Common.ZipFile zipfile = new Common.ZipFile();
                zipfile.UnZipFile(Filepath, this.TmpPath,"");
                this.xDoc = new XmlDocument();
                this.xDoc.Load(this.TmpPath + @"\TB.xml");
                this.BiaoShuPath = TmpPath + @"\BiaoShu\";
            }
            else
            {
                // Any other file is loaded as XML directly. Nothing is extracted, so BiaoShuPath
                // just points at TmpPath.
                this.xDoc = new XmlDocument();
                this.xDoc.Load(Filepath);
                this.BiaoShuPath = this.TmpPath;
            }
            

            XmlNode bodyNode = xDoc.SelectSingleNode("/XiangMuInfo");
            // A document whose root is not XiangMuInfo leaves every field, including KbInfor, as
            // it was.
            if (bodyNode == null)
                return;

            // Indexing a missing attribute returns null, so .Value throws. Only TBDW and SoftWare
            // are allowed to be absent.
            m_XiangMuMC = bodyNode.Attributes["XiangMuMC"].Value;
            m_BiaoDuanBM = bodyNode.Attributes["BiaoDuanBM"].Value;
            m_BiaoDuanMC = bodyNode.Attributes["BiaoDuanMC"].Value;
            m_ZhaoBiaoDL = bodyNode.Attributes["ZhaoBiaoDL"].Value;
            m_JianSheDW = bodyNode.Attributes["JianSheDW"].Value;
            if(bodyNode.Attributes["TBDW"] != null)
                m_TBDW = bodyNode.Attributes["TBDW"].Value;
            m_CheckNo = bodyNode.Attributes["CheckNo"].Value;
            if (bodyNode.Attributes["SoftWare"] != null)
                m_SoftWare = bodyNode.Attributes["SoftWare"].Value;

            // A BiaoShu child is required here. Without it node is null and reading EndBiaoShuDate
            // throws.
            XmlNode node = xDoc.SelectSingleNode("/XiangMuInfo/BiaoShu");
            m_EndBiaoShuDate = node.Attributes["EndBiaoShuDate"].Value;

            XmlNodeList nodeList = bodyNode.ChildNodes;
            DataTable dtInfor = new DataTable();
            dtInfor.Columns.Add("key");
            dtInfor.Columns.Add("value");
            dtInfor.Columns.Add("keyExt");
            dtInfor.Columns.Add("keyType");

            foreach (XmlNode xNode in nodeList)
            {
                // Only TBInfo children become rows. Each one must have Key, Value, KeyExt and
                // KeyType attributes.
                if (xNode.Name != "TBInfo")
                {
                    continue;
                }
                DataRow dr = dtInfor.NewRow();
                dr["key"] = xNode.Attributes["Key"].Value;
                dr["value"] = xNode.Attributes["Value"].Value;
                dr["keyExt"] = xNode.Attributes["KeyExt"].Value;
                dr["keyType"] = xNode.Attributes["KeyType"].Value;
                dtInfor.Rows.Add(dr);
            }
            m_KbInfor = dtInfor;
        }
        /// <summary>
        /// 将ZB文件从TB文件中分离
        /// </summary>
        public void SeparateTBFile()
        {
            // Searches the whole tree below the root for the first TBFileContent element. Its
            // inner XML must be pure Base64 text.
            XmlNode nodeTBFileContent = xDoc.DocumentElement.SelectSingleNode("descendant::TBFileContent");
            if (nodeTBFileContent != null)
            {
                byte[] fileBytes = Convert.FromBase64String(nodeTBFileContent.InnerXml);
                string tfileName = "zb.zip";
                // The decoded bytes are written as zb.zip in TmpPath, overwriting any earlier
                // copy.
                File.WriteAllBytes(TmpPath + "\\" + tfileName, fileBytes);
                // The old ZB folder is removed before unpacking, so files from an earlier
                // extraction do not mix with the new ones.
                if (Directory.Exists(TmpPath + @"\ZB"))
                    Directory.Delete(TmpPath + @"\ZB", true);
                Common.ZipFile zipfile = new Common.ZipFile();
                zipfile.UnZipFile(TmpPath + "\\" + tfileName, TmpPath + "\\ZB","");
            }
        }

        /// <summary>
        /// 分离造价类型的投标文件
        /// </summary>
        /// <param name="TBFilePath"></param>
        public XmlDocument SepEconFile(string TBFilePath)
        {
            System.Xml.XmlDocument tmpDoc = new System.Xml.XmlDocument();
            // Works on a fresh copy of the given file. Neither xDoc nor the file on disk is
            // changed.
            tmpDoc.Load(TBFilePath);
            XmlNodeList nodelist = tmpDoc.SelectSingleNode("XiangMuInfo").ChildNodes;
            for (int i = 0; i < nodelist.Count; i++)
            {
                XmlNode xNode = nodelist[i];
                if (xNode.Name == "BiaoShu")
                {
                    // XmlNodeList from ChildNodes is live, so removing a node shifts later nodes
                    // down. With children [A, BiaoShu, B], removal at i=1 leaves [A, B]; i-- then
                    // the loop's ++ brings i back to 1, so B is checked next.
                    xNode.ParentNode.RemoveChild(xNode);
                    i--;
                    continue;
                }
            }
            return tmpDoc;
        }

        /// <summary>
        /// 获取投标人文件
        /// </summary>
        /// <returns></returns>
        public DataView GetTBFileTender()
        {
          
                // Each TBFiles element under BiaoShu becomes one row. FileName, FileType, TBFileLx
                // and FileCatalog are required attributes.
                XmlNodeList nodelist = this.xDoc.SelectNodes("/XiangMuInfo/BiaoShu/TBFiles");
                DataTable tb = new DataTable();
                tb.Columns.Add("FileName");
                tb.Columns.Add("BinFile", typeof (Byte[]));
                tb.Columns.Add("FileType");
                tb.Columns.Add("FileLx");
                tb.Columns.Add("FileCatalog");
                tb.Columns.Add("TBFileLx");//标段分包名称
                tb.Columns.Add("TenderName");
                tb.Columns.Add("SignatureType");

                // Rows go into the table behind the returned DefaultView, so callers get a
                // sortable and filterable view of the same data.
                DataView dataV = tb.DefaultView;

                foreach (XmlNode xn in nodelist)
                {
                    DataRow dr = dataV.Table.NewRow();
                    dr["FileName"] = xn.Attributes["FileName"].Value;
                    // BinFile holds the file content as Base64 text. If the attribute is absent
                    // the cell stays DBNull.
                    if (xn.Attributes["BinFile"] != null)
                        dr["BinFile"] = Convert.FromBase64String(xn.Attributes["BinFile"].InnerText);
                    dr["FileType"] = xn.Attributes["FileType"].Value;
                    // FileLx and TBFileLx both take the TBFileLx attribute, so the two columns
                    // always hold the same value.
                    dr["FileLx"] = xn.Attributes["TBFileLx"].Value;
                    dr["FileCatalog"] = xn.Attributes["FileCatalog"].Value;
                    dr["TBFileLx"] = xn.Attributes["TBFileLx"].Value;
                    if (xn.Attributes["TenderName"] != null)
                        dr["TenderName"] = xn.Attributes["TenderName"].Value;
                    if (xn.Attributes["SignatureType"] != null)
                        dr["SignatureType"] = xn.Attributes["SignatureType"].Value;

                    dataV.Table.Rows.Add(dr);
                }
                // Marks every row Unchanged, so later edits by the caller can be told apart from
                // the loaded data.
                dataV.Table.AcceptChanges();
                return dataV;


        }

        /// <summary>
        /// 分离开评标文件
        /// </summary>
        /// <param name="Filepath"></param>
        /// <returns></returns>
        public string SeparateZSFile(string Filepath)
        {
            try
            {
                try
                {
                    // Uses its own folder, named with a new Guid under StartupPath\FileTemp, not
                    // TmpPath. Repeated calls therefore never overwrite each other, and Close does
                    // not remove these folders unless TmpPath is that FileTemp folder.
                    string path = System.Windows.Forms.Application.StartupPath + @"\FileTemp\" + Guid.NewGuid().ToString();
                    System.IO.Directory.CreateDirectory(path);
                    string tmpFile = "zs.tmp";
                    string zipFile = "zs.zip";

                    FileStream fs = File.Open(path + "\\" + tmpFile, FileMode.Create);
                    // Streams the XML rather than loading it whole, so a large Base64 payload is
                    // never held in memory at once.
                    System.Xml.XmlReader xmlReader = System.Xml.XmlReader.Create(Filepath);

                    while (xmlReader.Read())
                    {
                        if (xmlReader.NodeType != System.Xml.XmlNodeType.Element)
                        {
                            continue;
                        }
                        if (xmlReader.Name != "Cryptograph")
                        {
                            continue;
                        }

                        // Moves from the Cryptograph start tag to its text node so that
                        // ReadValueChunk can read that text.
                        xmlReader.Read();

                        // The text is read 1000 characters at a time. ReadValueChunk returns 0
                        // once the text node is used up.
                        char[] data = new char[1000];
                        int iRet;
                        while (true)
                        {
                            iRet = xmlReader.ReadValueChunk(data, 0, 1000);
                            if (iRet == 0)
                            {
                                break;
                            }
                            for (int i = 0; i < iRet; i++)
                            {
                                // Each Base64 character becomes one byte, and spaces (32) are
                                // dropped. A character above 255 makes Convert.ToByte throw, which
                                // lands in the catch below. Text from every Cryptograph element is
                                // appended to the same zs.tmp.
                                byte tmp = Convert.ToByte(data[i]);
                                if (tmp != 32)
                                    fs.WriteByte(tmp);
                            }
                        }
                    }
                    fs.Close();
                    xmlReader.Close();

                    // Decodes the collected Base64 text file into zs.zip in the same Guid folder.
                    Base64Encoding.FilesEncoding.FilesBase64Decoder shareDecoder = new Base64Encoding.FilesEncoding.FilesBase64Decoder(path + "\\" + tmpFile, path + "\\" + zipFile);
                    shareDecoder.Decode();

                    // On success the caller gets the path of the decoded ZIP. After any exception
                    // a message is shown and the original path is returned unchanged.
                    Filepath = path + "\\" + zipFile;
                }
                catch
                {
                    MsgBox.ShowInformation("查看资审文件出错，请联系客服人员！");
                }
            }
            finally
            {
            }
            return Filepath;
        }

        /// <summary>
        /// 网上传输:投标人投标文件
        /// </summary>
        /// <returns></returns>
        public DataView GetTBNetFileInfo()
        {
            // Flattens a two-level structure into one table. Each TBNetFileBT under a TBDWInfo
            // becomes a row that repeats its parent's DWGuid and DWName.
            XmlNodeList nodelist = this.xDoc.SelectNodes("/XiangMuInfo/BiaoShu/TBNetFileInfo/TBDWInfo");
            DataTable tb = new DataTable();
            tb.Columns.Add("DWGuid");
            tb.Columns.Add("DWName");
            tb.Columns.Add("ZLLX");
            tb.Columns.Add("ZLMC");
            tb.Columns.Add("Name");
            tb.Columns.Add("NameGuid");
            tb.Columns.Add("Xh");

            DataView dataV = tb.DefaultView;

            foreach (XmlNode xn in nodelist)
            {
                string DWGuid = xn.Attributes["DWGuid"].Value;
                string DWName = xn.Attributes["DWName"].Value;
                // A TBDWInfo element with no TBNetFileBT children adds no rows at all.
                XmlNodeList xnl = xn.SelectNodes("TBNetFileBT");

                foreach (XmlNode xntemp in xnl)
                {

                    DataRow dr = dataV.Table.NewRow();
                    dr["DWGuid"] = DWGuid;
                    dr["DWName"] = DWName;
                    dr["ZLLX"] = xntemp.Attributes["ZLLX"].Value;
                    dr["ZLMC"] = xntemp.Attributes["ZLMC"].Value;
                    dr["Name"] = xntemp.Attributes["Name"].Value;
                    dr["NameGuid"] = xntemp.Attributes["NameGuid"].Value;
                    dr["Xh"] = xntemp.Attributes["Xh"].Value;
                    dataV.Table.Rows.Add(dr);

                }
            }
            dataV.Table.AcceptChanges();
            return dataV;
        }

        /// <summary>
        /// 网上传输扫描件明细
        /// </summary>
        /// <returns></returns>
        public DataView GetTBScanFileMX()
        {
            DataTable tb = new DataTable();
            tb.Columns.Add("Type");
            tb.Columns.Add("Fileid");

            XmlNodeList nodelist = this.xDoc.SelectNodes("/XiangMuInfo/BiaoShu/TBNetFileInfo/TBDWInfo");

            foreach (XmlNode xn in nodelist)
            {
                // Walks four levels: TBDWInfo, TBNetFileBT, a child carrying ZLLX, and its
                // children carrying FileID. Every child at the third and fourth levels must have
                // those attributes.
                XmlNodeList xnl = xn.SelectNodes("TBNetFileBT");
                foreach (XmlNode xntemp in xnl)
                {
                    foreach (XmlNode xntemp2 in xntemp.ChildNodes)
                    {
                        string Type = xntemp2.Attributes["ZLLX"].Value;
                        foreach (XmlNode xntemp3 in xntemp2.ChildNodes)
                        {
                            DataRow dr = tb.NewRow();
                            dr["Type"] = Type;
                            dr["Fileid"] = xntemp3.Attributes["FileID"].Value;
                            tb.Rows.Add(dr);
                        }
                    }
                }
            }

            // ToTable(true) keeps only distinct rows across both columns. Rows (A,1), (A,1) and
            // (B,1) come out as (A,1) and (B,1).
            tb = tb.DefaultView.ToTable(true);
            return tb.DefaultView;
        }

        /// <summary>
        /// 获取投标扩展信息
        /// </summary>
        /// <returns></returns>
        public DataView GetTBExtInfo()
        {
            XmlNode xn = this.xDoc.SelectSingleNode("/XiangMuInfo/TBExtInfo");
            DataTable tb =  new DataTable();
            tb.Columns.Add("Xh");
            tb.Columns.Add("Key");
            tb.Columns.Add("Value");
            tb.Columns.Add("KeyExt");
            DataView dataV=tb.DefaultView;
            // A file without a TBExtInfo node makes xn null and yields an empty view.
            if (xn == null)
                return dataV;
            // Each TBExtInfoMX child of TBExtInfo becomes one row, and Xh, Key, Value and KeyExt
            // are all required attributes.
            XmlNodeList xnl = xn.SelectNodes("TBExtInfoMX");
            foreach (XmlNode xntemp in xnl)
            {
                DataRow dr = dataV.Table.NewRow();
                dr["Xh"] = xntemp.Attributes["Xh"].Value; 
                dr["Key"] = xntemp.Attributes["Key"].Value;
                dr["Value"] = xntemp.Attributes["Value"].Value;
                dr["KeyExt"] = xntemp.Attributes["KeyExt"].Value;
                dataV.Table.Rows.Add(dr);
            }

            dataV.Table.AcceptChanges();
            return dataV;
        }

       
    }

    /// <summary>
    /// 机器授权码操作类
    /// </summary>
    public class MachineKey
    {
        /// <summary>
        /// Plain property holder whose values are set by callers. Nothing in this class reads
        /// hardware.
        /// </summary>
        public string macAddress { get; set; }
        public string hardDiskNo { get; set; }
        public string cpuNo { get; set; }
        public string mainBoardNo { get; set; }

        public MachineKey()
        {
        }
    }

    /// <summary>
    /// 清标比对结果
    /// </summary>
    public class QDCompareResult
    {
        /// <summary>
        /// 序号
        /// </summary>
        public int Xh { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string FileName { get; set; }
        /// <summary>
        /// 比对模板guid
        /// </summary>
        public string TemplateGuid { get; set; }
        /// <summary>
        /// 差错类型
        /// </summary>
        public string CompareErr { get; set; }
        /// <summary>
        /// 单位工程编号
        /// </summary>
        public string DanweiGCNo { get; set; }
        /// <summary>
        /// 单位工程名称
        /// </summary>
        public string DanweiGCName { get; set; }
         /// <summary>
        /// 清单编号
        /// </summary>
        public string QingDanNo { get; set; }
        /// <summary>
        /// 清单名称
        /// </summary>
        public string QingDanName { get; set; }
        
        /// <summary>
        /// 错误类型
        /// </summary>
        public string ErrorType { get; set; }
        /// <summary>
        /// 差错内容
        /// </summary>
        public string A { get; set; }

        /// <summary>
        /// Plain data holder. Nothing here fills or checks its values.
        /// </summary>
        public QDCompareResult()
        {
        }
    }

    /// <summary>
    /// 清标比对信息
    /// </summary>
    public class QDCompareInfo
    {
        /// <summary>
        /// 差错类型
        /// </summary>
        public string CompareErr { get; set; }
        /// <summary>
        /// 单位工程编号
        /// </summary>
        public string DanweiGCNo { get; set; }
        /// <summary>
        /// 单位工程名称
        /// </summary>
        public string DanweiGCName { get; set; }
        /// <summary>
        /// 清单编号
        /// </summary>
        public string QingDanNo { get; set; }
        /// <summary>
        /// 清单名称
        /// </summary>
        public string QingDanName { get; set; }

        /// <summary>
        /// 错误类型
        /// </summary>
        public string ErrorType { get; set; }
        /// <summary>
        /// 差错内容
        /// </summary>
        public string A { get; set; }

        /// <summary>
        /// Same fields as QDCompareResult without Xh, FileName and TemplateGuid. Nothing here
        /// converts between the two.
        /// </summary>
        public QDCompareInfo()
        {
        }
    }

    /// <summary>
    /// 技术文件节点信息
    /// </summary>
   public   class TechFileInfo
    {
       //技术文件压缩包Guid
       public string ZipGuid { get; set; }

       //校验Guid
       public string CheckGuid { get; set; }

       //根节点目录
       public string TechFileCatalog { get; set; }
       //根节点名称
       public string TechFileNodeName { get; set; }

        //PDF文件内容
       public List<TechPDFFile> TechPDFFileList { get; set; }

        /// <summary>
        /// Plain holder. TechPDFFileList stays null until a caller assigns it.
        /// </summary>
        public TechFileInfo()
        {
        }
    }

   /// <summary>
   /// 一个节点下面的PDF文件列表
   /// </summary>
   public class TechPDFFile
   {
       //节点名称
       public string NodeName { get; set; }
       //节点目录
       public string NodeFileCatalog { get; set; }
       //投标人编辑名称
       public List<string> TenderNameList { get; set; }
       //文件列表
       public List<TechPDFDetail> TechPDFDetailList { get; set; }
   }
   /// <summary>
   /// 文件信息
   /// </summary>
   public class TechPDFDetail
   {
       /// <summary>
       /// 文件名称
       /// </summary>
       public string FileName { get; set; }
       /// <summary>
       /// 文件路径
       /// </summary>
       public string FilePath { get; set; }
       /// <summary>
       /// 签章类型
       /// </summary>
       public string SignatureType { get; set; }
   }   
}
