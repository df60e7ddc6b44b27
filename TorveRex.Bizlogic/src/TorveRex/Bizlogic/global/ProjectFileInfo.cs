using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Xml;
using Alvorio.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;

namespace TorveRex.Bizlogic.global
{
    /// <summary>
    /// A region's project (written for the build: 024's TorveRex.Bizlogic.霍山专区.ProjectFileInfo
    /// derives from it and TBContext.ProjectFileInfo builds that one for the region, the first commit
    /// holds no copy). A project file is a zip (its password is the region's) of the project's
    /// database and, once saved, an inner zip of its node files, which a project is unpacked from
    /// into TBContext.TemplatePath (the node files into saveData) and read from there.
    /// The region's class makes and opens its projects; this gives it the database access it uses.
    /// </summary>
    public abstract class ProjectFileInfo : TorveRex.Bizlogic.ProjectFileInfo
    {
        /// <summary>Makes a new project file from a tender.</summary>
        public abstract void CreateProject(string ProjectName, ZBFileInfo zbInfo);

        /// <summary>Opens a project file; false when this tool can't open it (the user was told why).</summary>
        public abstract bool OpenProject(string FileName);

        /// <summary>The tender's own documents in the project (of the given round of amendments; null when none).</summary>
        public abstract DataView GetZBFileForm(int ZBDYTimes = 0);

        /// <summary>The project's database, for work on one connection.</summary>
        protected Database GetDataBase()
        {
            return DatabaseFactory.CreateDatabase("Data Source=" + ProjectFile + ";Version=3;", "System.Data.SQLite");
        }

        /// <summary>A new row of a project table, written on the connection by its Insert.</summary>
        protected CommonDataRow GetCommonDataRow(string tableName, Database db, DbConnection conn)
        {
            return new CommonDataRow(conn, tableName, "ID");
        }

        /// <summary>A new row of a project table whose rows keyField tells apart.</summary>
        protected CommonDataRow GetCommonDataRow(string tableName, string keyField, Database db, DbConnection conn)
        {
            return new CommonDataRow(conn, tableName, keyField);
        }

        /// <summary>Adds a node file to TBFiles with the content of the file at FilePath (none when it is missing).</summary>
        protected void InsertFiles(string FileName, string RealName, string FilePath, string FileType, string FileLX, string FileCatalog,
            Database db, DbConnection conn, string FileGuid, int ZBDYTimes, string SignatureType)
        {
            byte[] data = File.Exists(FilePath) ? File.ReadAllBytes(FilePath) : null;
            CommonDataRow row = GetCommonDataRow("TBFiles", db, conn);
            row["FileName"] = FileName;
            row["RealName"] = RealName;
            row["BinFile"] = data;
            row["FileType"] = FileType;
            row["FileLX"] = FileLX;
            row["FileCatalog"] = FileCatalog;
            row["FileGuid"] = FileGuid;
            row["ZBDYTimes"] = ZBDYTimes;
            row["SignatureType"] = SignatureType;
            row.Insert();
        }

        /// <summary>Adds a node file to TBFiles with the given content (the bid's own forms, amendment round 0).</summary>
        protected void InsertFiles(string FileName, string RealName, byte[] BinFile, string FileType, string FileLX, string FileCatalog,
            Database db, DbConnection conn)
        {
            CommonDataRow row = GetCommonDataRow("TBFiles", db, conn);
            row["FileName"] = FileName;
            row["RealName"] = RealName;
            row["BinFile"] = BinFile;
            row["FileType"] = FileType;
            row["FileLX"] = FileLX;
            row["FileCatalog"] = FileCatalog;
            row["ZBDYTimes"] = 0;
            row.Insert();
        }

        /// <summary>
        /// Brings a project database made by an older version up to this one's tables: the tables
        /// and columns of the template that it lacks are added (its data stay).
        /// </summary>
        protected void CheckDBVersion(string file, string DBVersion)
        {
            string template = Path.Combine(Path.GetTempPath(), "ProjectTemplate_" + Guid.NewGuid().ToString("N") + ".db3");
            ProjectDB.CreateTemplate(template);
            DB tdb = new ProjectDB(template);
            DB pdb = new ProjectDB(file);
            try
            {
                foreach (DataRowView table in tdb.ExecuteDataView("select name, sql from sqlite_master where type='table' and name<>'sqlite_sequence'"))
                {
                    string name = table["name"].ToString();
                    if (pdb.ExecuteToInt("select count(*) from sqlite_master where type='table' and name=@name", new P<string>(name)) == 0)
                    {
                        pdb.ExecuteNonQuery(table["sql"].ToString());
                        continue;
                    }
                    List<string> have = new List<string>();
                    foreach (DataRowView col in pdb.ExecuteDataView("pragma table_info([" + name + "])"))
                        have.Add(col["name"].ToString().ToLower());
                    foreach (DataRowView col in tdb.ExecuteDataView("pragma table_info([" + name + "])"))
                    {
                        if (!have.Contains(col["name"].ToString().ToLower()))
                            pdb.ExecuteNonQuery("alter table [" + name + "] add column [" + col["name"] + "] " + col["type"]);
                    }
                }
            }
            finally
            {
                tdb.CloseConn();
                pdb.CloseConn();
                File.Delete(template);
            }
            Golobal.Log.Info("工程文件版本:" + DBVersion);
        }

        /// <summary>
        /// Whether the CA type the tender asks for (ProjectInfor.ZBFileCAType) is the region's
        /// (BasicDB.Bid_CAType); a tender that names none is fine. Else the user is told.
        /// </summary>
        protected bool CheckZBFileCAType()
        {
            string caType = m_currentProject == null ? "" : m_currentProject.ZBFileCAType;
            if (string.IsNullOrEmpty(caType) || caType == context.BasicDB.Bid_CAType.ToString())
                return true;
            TorveRex.Bizlogic.Common.MsgBoxA.ShowInformation("此招标文件要求使用的CA证书类型(" + caType + ")与本投标文件制作软件不一致，不能打开!");
            return false;
        }

        /// <summary>Records the hash of every file in the project's saveData folder.</summary>
        protected void InitFileNameEhashTable()
        {
            FileNameEhashTable.Clear();
            if (!Directory.Exists(SaveDataPath))
                return;
            foreach (string file in Directory.GetFiles(SaveDataPath, "*", SearchOption.AllDirectories))
                FileNameEhashTable[file] = FileHash(file);
        }

        /// <summary>Takes the project code (XiangMuBM) from the tender's PBZB.xml when the project has none.</summary>
        protected void GetXiangMuBMFromPBZB()
        {
            if (m_currentProject == null || !string.IsNullOrEmpty(m_currentProject.XiangMuBM))
                return;
            string pbzb = PbzbPath;
            if (string.IsNullOrEmpty(pbzb))
                return;
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(pbzb);
            XmlNode root = doc.SelectSingleNode("/XiangMuInfo");
            if (root != null && root.Attributes["XiangMuBM"] != null)
            {
                m_currentProject.XiangMuBM = root.Attributes["XiangMuBM"].Value;
                ExecuteNonQuery("update ProjectInfor set XiangMuBM=@XiangMuBM", new P<string>(m_currentProject.XiangMuBM));
            }
        }

        /// <summary>Where the weakened functions are on (type 3), opening a project waits a while, as the region's WeakenDelay.</summary>
        protected void WeakenOpenProject()
        {
            if (context.BasicDB.ExistsWeakenedFunctionType("3"))
                ComFunction.Delay(100);
        }

        /// <summary>
        /// A linked library (关联库, display type 11) whose table (XML) carries its files in a bin
        /// column: each file is written to the library's folder under its FileName (or its row
        /// number) and the table is returned without the column.
        /// </summary>
        protected DataTable GetLHTTable(string folder, string tableFile)
        {
            DataTable table = new DataTable();
            table.ReadXml(tableFile);
            Directory.CreateDirectory(folder);
            for (int i = 0; i < table.Rows.Count; i++)
            {
                DataRow row = table.Rows[i];
                object bin = row["bin"];
                if (bin == DBNull.Value)
                    continue;
                byte[] data = bin as byte[] ?? Convert.FromBase64String(bin.ToString());
                string name = table.Columns.Contains("FileName") && row["FileName"] != DBNull.Value ? Path.GetFileName(row["FileName"].ToString()) : i.ToString();
                File.WriteAllBytes(Path.Combine(folder, name), data);
            }
            table.Columns.Remove("bin");
            return table;
        }

        #region The bid-file page's check (024's GenTouBiaoFile)
        /// <summary>
        /// Whether the files recorded when the project was opened (InitFileNameEhashTable) or kept
        /// since are all still there with the same hash; false when one was changed or removed.
        /// </summary>
        public override bool CheckMemoryHashTable()
        {
            foreach (KeyValuePair<string, string> file in FileNameEhashTable)
            {
                if (!File.Exists(file.Key) || FileHash(file.Key) != file.Value)
                    return false;
            }
            return true;
        }
        #endregion
    }
}
