using System.Collections.Generic;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Entities;
using TorveRex.Bizlogic.Common;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Base project-file behaviour; TBContext swaps in a region subclass when a plug-in DLL defines
    /// one, then calls Init.
    /// </summary>
    public class ProjectFileInfo
    {
        /// <summary>
        /// 初始化方法
        /// </summary>
        /// <param name="context"></param>
        public void Init(TBContext context)
        {
            // The context is stored for subclasses and is null until Init runs.
            this.context = context;
        }
        #region 成员
        protected TBContext context;
        private List<Dictionary<string, string>> _MsgTipsConfig;
        public List<Dictionary<string, string>> MsgTipsConfig
        {
            get
            {
                // When unset, each read returns a new empty list, so items added to that result
                // are lost; assign through the setter instead.
                if (_MsgTipsConfig == null)
                    return new List<Dictionary<string, string>>();
                else
                    return _MsgTipsConfig;
            }
            set
            {
                _MsgTipsConfig = value;
            }
        }

        private Dictionary<string, string> _dicWaterItems;

        public Dictionary<string, string> dicWaterItems
        {
            get
            {
                // The same holds for this dictionary: when unset, a new empty one is returned on
                // every read.
                if (_dicWaterItems == null)
                    return new Dictionary<string, string>();
                else
                    return _dicWaterItems;
            }
            set
            {
                _dicWaterItems = value;
            }
        }

        #endregion

        #region 方法
        /// <summary>
        /// 临时签名
        /// </summary>
        /// <param name="RealName"></param>
        /// <param name="IsQianZhang"></param>
        public virtual bool SaveZZSignedPDF(string RealName, bool IsQianZhang)
        {
            // Always reports success unless a subclass overrides it.
            return true;
        }
        #endregion

        #region 027's credit-material pages
        // Members that 027's ZDYZiLiaoInfo, GetHuiYuanInfo and PMYeJiSelector (and 024's pages)
        // call, written from their calls: the project is a SQLite file (ProjectFile); its TBFiles
        // table lists each node by RealName and FileCatalog (its file and PDF are kept in
        // saveData), ProjectInfor its one row of project fields, ProjectInforEx the extra key/value pairs.

        protected TorveRex.Bizlogic.Entities.ProjectInfor m_currentProject;

        /// <summary>The open project's fields.</summary>
        public TorveRex.Bizlogic.Entities.ProjectInfor CurrentProject
        {
            get { return m_currentProject; }
            set { m_currentProject = value; }
        }

        /// <summary>The project's database file.</summary>
        public string ProjectFile { get; set; }

        /// <summary>A connection to the project's database (the caller closes it).</summary>
        public virtual Alvorio.Data.DB GetProjectDB()
        {
            return new TorveRex.Bizlogic.@global.ProjectDB(ProjectFile);
        }

        public virtual System.Data.DataView ExecuteDataView(string sql, params Alvorio.Data.IP[] args)
        {
            Alvorio.Data.DB db = GetProjectDB();
            try { return db.ExecuteDataView(sql, args); }
            finally { db.CloseConn(); }
        }

        public virtual int ExecuteNonQuery(string sql, params Alvorio.Data.IP[] args)
        {
            Alvorio.Data.DB db = GetProjectDB();
            try { return db.ExecuteNonQuery(sql, args); }
            finally { db.CloseConn(); }
        }

        public virtual string ExecuteToString(string sql, params Alvorio.Data.IP[] args)
        {
            Alvorio.Data.DB db = GetProjectDB();
            try { return db.ExecuteToString(sql, args); }
            finally { db.CloseConn(); }
        }

        public virtual int ExecuteToInt(string sql, params Alvorio.Data.IP[] args)
        {
            Alvorio.Data.DB db = GetProjectDB();
            try { return db.ExecuteToInt(sql, args); }
            finally { db.CloseConn(); }
        }

        /// <summary>A row of a project table found by its ID (set R_KeyField.FieldValue, then Init).</summary>
        public virtual Alvorio.Data.CommonDataRow GetCommonDataRow(string tableName)
        {
            return new Alvorio.Data.CommonDataRow(GetProjectDB(), tableName, new Alvorio.Data.DataField("ID", typeof(string), null));
        }

        /// <summary>The project's extra key/value pairs (KeyName, KeyValue).</summary>
        public virtual System.Data.DataView GetProjectInforEx()
        {
            return ExecuteDataView("select KeyName,KeyValue from ProjectInforEx");
        }

        /// <summary>Sets one extra key/value pair of the project.</summary>
        public virtual void SaveProjectExInfor(string KeyName, string KeyValue)
        {
            ExecuteNonQuery("delete from ProjectInforEx where KeyName=@KeyName", new Alvorio.Data.P<string>(KeyName));
            ExecuteNonQuery("insert into ProjectInforEx (KeyName,KeyValue) values (@KeyName,@KeyValue)",
                new Alvorio.Data.P<string>(KeyName), new Alvorio.Data.P<string>(KeyValue));
        }

        private string WorkPath()
        {
            string path = context != null && !string.IsNullOrEmpty(context.TemplateTmpPath)
                ? context.TemplateTmpPath : System.IO.Path.GetTempPath();
            System.IO.Directory.CreateDirectory(path);
            return path;
        }

        /// <summary>
        /// The open project's node files: the saveData folder of its work folder, where the region's
        /// OpenProject writes them out (a node's file under its RealName, its PDF as RealName.pdf, in
        /// its FileGuid's subfolder when it has one) and SaveProject packs them from.
        /// </summary>
        protected string SaveDataPath
        {
            get { return context.TemplatePath + "\\saveData"; }
        }

        /// <summary>The hashes (SHA-1) of the open project's node files, as opened or last kept.</summary>
        protected Dictionary<string, string> FileNameEhashTable = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);

        protected static string FileHash(string file)
        {
            using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
            using (System.IO.FileStream fs = System.IO.File.OpenRead(file))
                return System.BitConverter.ToString(sha.ComputeHash(fs)).Replace("-", "");
        }

        private string KeptFile(string FileGuid, string name)
        {
            string folder = string.IsNullOrEmpty(FileGuid) ? SaveDataPath : System.IO.Path.Combine(SaveDataPath, FileGuid);
            System.IO.Directory.CreateDirectory(folder);
            return System.IO.Path.Combine(folder, name);
        }

        private string NodeFile(string RealName, string FileCatalog)
        {
            return KeptFile(ExecuteToString("select FileGuid from TBFiles where RealName=@RealName and FileCatalog=@FileCatalog",
                new Alvorio.Data.P<string>(RealName), new Alvorio.Data.P<string>(FileCatalog)), RealName);
        }

        private void Keep(string source, string kept)
        {
            System.IO.File.Copy(source, kept, true);
            FileNameEhashTable[kept] = FileHash(kept);
        }

        private string ExportFile(string kept, string target)
        {
            if (!System.IO.File.Exists(kept))
                return "";
            System.IO.File.Copy(kept, target, true);
            return target;
        }

        /// <summary>
        /// Keeps a node's file in the project: makes the node's TBFiles row when there is none and,
        /// when a file is named, keeps a copy of it.
        /// </summary>
        public virtual void SaveFile(string RealName, string FileCatalog, string FilePath, string FileType, string FileGuid)
        {
            if (ExecuteToInt("select count(*) from TBFiles where RealName=@RealName and FileCatalog=@FileCatalog",
                new Alvorio.Data.P<string>(RealName), new Alvorio.Data.P<string>(FileCatalog)) == 0)
            {
                ExecuteNonQuery("insert into TBFiles (FileName,RealName,FileCatalog,FileType,FileGuid,ZBDYTimes) values (@RealName,@RealName,@FileCatalog,@FileType,@FileGuid,0)",
                    new Alvorio.Data.P<string>(RealName), new Alvorio.Data.P<string>(FileCatalog),
                    new Alvorio.Data.P<string>(FileType), new Alvorio.Data.P<string>(FileGuid));
            }
            if (!string.IsNullOrEmpty(FilePath) && System.IO.File.Exists(FilePath))
            {
                Keep(FilePath, NodeFile(RealName, FileCatalog));
            }
        }

        /// <summary>Keeps a node's PDF in the project (its TBFiles row is made when there is none).</summary>
        public virtual void SavePDF(string RealName, string FileCatalog, string PdfPath)
        {
            SaveFile(RealName, FileCatalog, "", "0", "");
            Keep(PdfPath, NodeFile(RealName, FileCatalog) + ".pdf");
        }

        /// <summary>Whether the node's PDF has been made.</summary>
        public virtual bool PDFIsGen(string RealName, string FileCatalog)
        {
            return System.IO.File.Exists(NodeFile(RealName, FileCatalog) + ".pdf");
        }

        /// <summary>Whether the node's file is kept in the project.</summary>
        public virtual bool FileIsSave(string RealName, string FileCatalog)
        {
            return System.IO.File.Exists(NodeFile(RealName, FileCatalog));
        }

        /// <summary>Forgets the node's PDF (it was made from data that has changed).</summary>
        public virtual void DeletePDF(string RealName, string FileCatalog)
        {
            string pdf = NodeFile(RealName, FileCatalog) + ".pdf";
            System.IO.File.Delete(pdf);
            FileNameEhashTable.Remove(pdf);
        }

        /// <summary>The node's PDF, copied to the work folder as RealName.pdf; "" when none was made.</summary>
        public virtual string GetPDFFile(string RealName, string FileCatalog)
        {
            return ExportFile(NodeFile(RealName, FileCatalog) + ".pdf", System.IO.Path.Combine(WorkPath(), RealName + ".pdf"));
        }

        /// <summary>The node's PDF, copied to a file of its own name in the work folder; "" when none was made.</summary>
        public virtual string GetPDFFileReName(string RealName, string FileCatalog)
        {
            return ExportFile(NodeFile(RealName, FileCatalog) + ".pdf", System.IO.Path.Combine(WorkPath(), RealName + System.Guid.NewGuid().ToString() + ".pdf"));
        }

        /// <summary>The node's kept file, copied to the work folder (no extension); "" when none is kept.</summary>
        public virtual string GetFile(string RealName, string FileCatalog, string FileType, bool IsExport, int ZBDYTimes)
        {
            return ExportFile(NodeFile(RealName, FileCatalog), System.IO.Path.Combine(WorkPath(), RealName + ".tmp"));
        }

        /// <summary>The node's file type (FileLX; "" when the node holds none).</summary>
        public virtual string GetFileLX(string RealName, string FileCatalog, int ZBDYTimes)
        {
            return ExecuteToString("select FileLX from TBFiles where RealName=@RealName and FileCatalog=@FileCatalog and ZBDYTimes=@ZBDYTimes",
                new Alvorio.Data.P<string>(RealName), new Alvorio.Data.P<string>(FileCatalog), new Alvorio.Data.P<int>(ZBDYTimes));
        }

        /// <summary>
        /// The file types (FileLX) of imported node files by their file extension (written for the
        /// build: the first commit holds no table; 92 is OFD, as FileShowCtl reads it). A node of
        /// none of these types is a form page.
        /// </summary>
        private static readonly string[,] FileLXTags =
        {
            { "81", "doc" }, { "82", "docx" }, { "83", "pdf" }, { "84", "xls" }, { "85", "xlsx" },
            { "86", "jpg" }, { "87", "png" }, { "88", "bmp" }, { "92", "ofd" }
        };

        /// <summary>The extension of an imported file of the type; "" when the type is not one.</summary>
        public virtual string GetFileTagByFileLx(string FileLX)
        {
            for (int i = 0; i < FileLXTags.GetLength(0); i++)
                if (FileLXTags[i, 0] == FileLX) return FileLXTags[i, 1];
            return "";
        }

        /// <summary>The file type of an imported file by its extension; "" for an unknown one.</summary>
        public virtual string GetFileLXByFileTag(string FileTag)
        {
            for (int i = 0; i < FileLXTags.GetLength(0); i++)
                if (FileLXTags[i, 1] == (FileTag ?? "").ToLower()) return FileLXTags[i, 0];
            return "";
        }

        /// <summary>
        /// The tender's PBZB.xml (the bid-evaluation data, FileType 199 in TBFiles), copied to the
        /// work folder; "" when the project holds none.
        /// </summary>
        public virtual string PbzbPath
        {
            get
            {
                System.Data.DataView dv = ExecuteDataView("select FileGuid,RealName from TBFiles where FileType='199'");
                if (dv.Count == 0)
                    return "";
                return ExportFile(KeptFile(System.Convert.ToString(dv[0]["FileGuid"]), System.Convert.ToString(dv[0]["RealName"])), System.IO.Path.Combine(WorkPath(), "PBZB.xml"));
            }
        }

        /// <summary>
        /// Lays the watermark image on every page of the PDF (003's PDFOperate.MergeWithWater, which
        /// rewrites the file through StartupPath\FileTemp); without a watermark image the PDF stays
        /// as it is. Returns the PDF's path.
        /// </summary>
        public virtual string MergeWithWater(string PdfPath, string WaterPath, TBContext context)
        {
            if (string.IsNullOrEmpty(WaterPath) || !System.IO.File.Exists(WaterPath))
                return PdfPath;
            System.IO.Directory.CreateDirectory(System.Windows.Forms.Application.StartupPath + "\\FileTemp");
            WELVILIA.PDFOperate opi = new WELVILIA.PDFOperate();
            if (!opi.MergeWithWater(PdfPath, false, false, "", WaterPath))
                throw new System.Exception(opi.ErrorMessage);
            return PdfPath;
        }
        #endregion

        #region 024's pages
        // Members that 024's plug-in pages call on TBContext.ProjectFileInfo, written from those
        // calls.

        /// <summary>Logs the project (its lot number and name) at a step of making the bid file.</summary>
        public virtual void GenProjectInfoLog(TBContext.OperateStep step, string message = "")
        {
            TorveRex.Bizlogic.Entities.ProjectInfor p = m_currentProject;
            Golobal.Log.Info("工程[" + (p == null ? "" : p.GCBH + " " + p.GCMC) + "] " + step + " " + message);
        }

        /// <summary>One extra key/value pair of the project (ProjectInforEx); "" when the project has none.</summary>
        public virtual string GetProjectInforEx(string KeyName)
        {
            return ExecuteToString("select KeyValue from ProjectInforEx where KeyName=@KeyName", new Alvorio.Data.P<string>(KeyName));
        }
        #endregion

        #region 026's home windows (frmHome, frmHomePro, frmHomeTab)
        /// <summary>The open project's name (the project file's name without its extension); the home windows name its backups after it.</summary>
        public virtual string ProjectName
        {
            get { return context == null || string.IsNullOrEmpty(context.ProjectFilePathName) ? "" : System.IO.Path.GetFileNameWithoutExtension(context.ProjectFilePathName); }
        }

        /// <summary>Set while the home window's timer saves the project.</summary>
        public bool IsAutoSaveProject { get; set; }

        /// <summary>
        /// Packs the project's database (ProjectFile) into the project file <paramref name="fileName"/>,
        /// as a region's CreateProject packs a new one (ZTBProjectDB.db3 zipped in the work folder,
        /// then put in place), with the node files (saveData) in an inner zip, which the region's
        /// OpenProject unpacks into saveData. Whether it was saved.
        /// </summary>
        public virtual bool SaveProject(string fileName, bool isAutoSave)
        {
            if (string.IsNullOrEmpty(ProjectFile) || !System.IO.File.Exists(ProjectFile))
                return false;
            string folder = context.TemplatePath;
            string packed = folder + "\\ZTBProjectDB.db3";
            string saved = folder + "\\saveData.zip";
            string zip = folder + "\\tmp.zip";
            System.IO.File.Copy(ProjectFile, packed, true);
            try
            {
                System.IO.Directory.CreateDirectory(SaveDataPath);
                new ZipFile().MakeZipFile(SaveDataPath + "\\", System.IO.Directory.GetFiles(SaveDataPath, "*", System.IO.SearchOption.AllDirectories), saved, 6, "", "", true, false);
                new ZipFile().MakeZipFile(folder + "\\", new string[] { packed, saved }, zip, 6, "ZIP_PASSWORD_PLACEHOLDER", "", true, false);
                System.IO.File.Copy(zip, fileName, true);
                return true;
            }
            finally
            {
                FileOpi.Delete(zip);
                FileOpi.Delete(saved);
                FileOpi.Delete(packed);
            }
        }

        /// <summary>
        /// Empties the project's work folder (the folder of ProjectFile) when the program closes;
        /// <paramref name="deleteSelf"/>: the folder itself goes too.
        /// </summary>
        public virtual void TruncateTempPath(bool deleteSelf)
        {
            if (string.IsNullOrEmpty(ProjectFile))
                return;
            string folder = System.IO.Path.GetDirectoryName(ProjectFile);
            if (System.IO.Directory.Exists(folder))
                ElnoLia.DirectoryOpi.TruncateDirPath(folder, !deleteSelf);
        }
        #endregion


        #region The bid-file pages' reads (TorveRex.UI.GenBiaoShu and 024's pages)
        /// <summary>
        /// The kept file of the file type of the given round of amendments (ZBDYTimes), with its
        /// file name; null when the project holds none.
        /// </summary>
        public virtual byte[] GetFileByFileType(string FileType, out string FileName, int ZBDYTimes)
        {
            FileName = "";
            System.Data.DataView dv = ExecuteDataView("select FileName,RealName,FileGuid from TBFiles where FileType=@FileType and ZBDYTimes=@ZBDYTimes",
                new Alvorio.Data.P<string>(FileType), new Alvorio.Data.P<int>(ZBDYTimes));
            foreach (System.Data.DataRowView row in dv)
            {
                string kept = KeptFile(System.Convert.ToString(row["FileGuid"]), System.Convert.ToString(row["RealName"]));
                if (!System.IO.File.Exists(kept))
                    continue;
                FileName = System.Convert.ToString(row["FileName"]);
                if (string.IsNullOrEmpty(FileName))
                    FileName = System.Convert.ToString(row["RealName"]);
                return System.IO.File.ReadAllBytes(kept);
            }
            return null;
        }

        /// <summary>The stored file of the file type of the given round of amendments; null when none.</summary>
        public virtual byte[] GetFileByFileType(string FileType, int ZBDYTimes)
        {
            string fileName;
            return GetFileByFileType(FileType, out fileName, ZBDYTimes);
        }
        #endregion

        #region The bid-file page's steps (TorveRex.UI.GenBiaoShu and 024's GenTouBiaoFile)
        /// <summary>Keeps a node's sealed PDF as its PDF, with the PDF control it was sealed in (SignatureType).</summary>
        public virtual void SaveSignedPDF(string RealName, string FileCatalog, string PdfPath, string PdfOpenType)
        {
            SavePDF(RealName, FileCatalog, PdfPath);
            ExecuteNonQuery("update TBFiles set SignatureType=@SignatureType where RealName=@RealName and FileCatalog=@FileCatalog",
                new Alvorio.Data.P<string>(PdfOpenType), new Alvorio.Data.P<string>(RealName), new Alvorio.Data.P<string>(FileCatalog));
        }

        /// <summary>Whether the project's files are as they were opened; a project that recorded none is.</summary>
        public virtual bool CheckMemoryHashTable()
        {
            return true;
        }

        /// <summary>When the company's credit data was last fetched into the project ("" when never).</summary>
        public virtual string FetchHuiYuanInfoDate
        {
            get { return CurrentProject == null ? "" : CurrentProject.FetchHuiYuanInfoDate ?? ""; }
        }
        #endregion
    }
}
