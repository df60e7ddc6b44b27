using Alvorio.Data;

namespace TorveRex.Bizlogic.global
{
    /// <summary>
    /// The database inside a project (bid) file, a SQLite file (written for the build: 026 opens one
    /// to read T_ProjectInfo, the first commit holds no copy). It opens like BasicDB's database.
    /// </summary>
    public class ProjectDB : DB
    {
        public ProjectDB(string file)
            : base(file, "AlvorioBZBTB", ProviderType.SQLite)
        {
        }

        #region 024's region project
        // Members that 024's ProjectFileInfo calls, written from its calls.

        /// <summary>The database itself, to query.</summary>
        public DB GetProjectDB()
        {
            return this;
        }

        /// <summary>
        /// The tables of a new project (the template database that TBContext.CopyTemplateDB copies),
        /// with the columns the project's pages write: the project row, its extra settings, the
        /// node files and the bid file's forms, the tenderer's keys, the drawings, the online
        /// documents, the technical and BIM outlines and the bid-opening summary.
        /// </summary>
        private static readonly string[] TemplateTables =
        {
            "create table ProjectInfor (ID integer primary key autoincrement, XiangMuMC text, XiangMuBM text, GCBH text, GCMC text, JSDW text, ZBDL text, TBDW text, AreaName text, XMType text, BiaoDuanType text, UseZBTempCode text, UseZBTempName text, DBVersion text, IsZGYS text, IsZGHS text, BanBenHao text, UseZBFileGuid text, CreateDate text, TechAB text, TechPFLX text, ZBMoBanFileName text, ZBQDFileName text, ZBQDPDFFileName text, ZBDYFileName text, CreateGuid text, PlatFormCode text, ZBFileCAType text, DanWeType text, FetchHuiYuanInfoDate text, WaterPath text, EncryptIV text, EncryptKey text)",
            "create table ProjectInforEx (ID integer primary key autoincrement, KeyName text, KeyValue text)",
            "create table TBFiles (ID integer primary key autoincrement, FileName text, RealName text, FileType text, FileLX text, FileCatalog text, FileGuid text, ZBDYTimes integer default 0, SignatureType text, BinFile blob, PDFFile blob)",
            "create table TBFileForm (ID integer primary key autoincrement, FileName text, FileLX text, FileCatalog text, DisplayType text, IsNeedQianZhang text)",
            "create table ZBRPubKey (ID integer primary key autoincrement, ZBREncryptPubKey blob, ZBRPubKey blob, ZBRQianMingBase64 blob)",
            "create table CADFile (ID integer primary key autoincrement, RealName text, FileName text, NodeDepth text, IsDaoRu text, MotherXh text, Realxh text, ZBDYTimes integer, IsUrl text, BinFile blob)",
            "create table NetZiLiao (ID integer primary key autoincrement, CLMC text, CLBM text, Depth text, NetType text, BeiZhu text)",
            "create table TechTreeList (ID integer primary key autoincrement, NodeName text, NodeType text, NodeDepth text, BookMark text, FileType text, NodePage text, IsZBHave text)",
            "create table BIMTreeList (ID integer primary key autoincrement, NodeName text, NodeType text, NodeDepth text, BookMark text, FileType text, NodePage text, IsZBHave text)",
            "create table TBYiLanBiao (ID integer primary key autoincrement, MC text, DW text, Type text, AttributeBeiZhu text, Value text)"
        };

        /// <summary>Writes a new project database with the template's tables at path (one there is replaced).</summary>
        public static void CreateTemplate(string path)
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)));
            if (System.IO.File.Exists(path))
                System.IO.File.Delete(path);
            System.IO.File.WriteAllBytes(path, new byte[0]);   // SQLite takes an empty file as an empty database
            ProjectDB db = new ProjectDB(path);
            try
            {
                foreach (string sql in TemplateTables)
                    db.ExecuteNonQuery(sql);
            }
            finally
            {
                db.CloseConn();
            }
        }
        #endregion
    }
}
