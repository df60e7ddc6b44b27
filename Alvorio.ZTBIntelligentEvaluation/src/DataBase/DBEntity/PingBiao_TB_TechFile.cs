/*
 * Maps one row of the PingBiao_TB_TechFile table onto an object with fourteen data properties plus
 * the inherited RowGuid. Each property setter hands its column name, DbType and value to the
 * inherited Record before storing its backing field, while FillEntity copies a data reader row
 * straight into the fields and marks the entity initialised. Select, Insert, Update and Delete
 * each create a DBTableHelper over the supplied DBOperateBase and act on this instance. The static
 * QueryOne and QueryList build a command from a WHERE string and parameters and return newly
 * filled entities. The column names used in GetTableFields, the setters and FillEntity have to
 * match one another.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace;
using Alvorio.ZTBIntelligentEvaluation.Common.DbStore;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Entity;

namespace Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity
{

    public class PingBiao_TB_TechFile : BaseDBEntity
    {

        /// <summary>
        /// 字段“PingBiao_TB_TechFile”的构造方法。
        /// </summary>
        /// <returns></returns>
        public PingBiao_TB_TechFile()
        { 
            // m_sTableName is inherited from BaseDBEntity; the constructor sets it to the table
            // whose columns GetTableFields lists.
            m_sTableName = "PingBiao_TB_TechFile";
        }
        /// <summary>
        /// BiaoDuanGuid 的访问器
        /// </summary>
        /// <value>String</value>
        public String BiaoDuanGuid
        {
            get { return _biaoDuanGuid; }
            set
            {
                // Record receives the column name, its DbType and the new value before the field
                // is stored, so setting a property is the path by which a value reaches the base
                // class; FillEntity writes the fields directly and does not call Record.
                Record("BiaoDuanGuid", DbType.String, value);
                _biaoDuanGuid = value;
            }
        }
        /// <summary>
        /// DanWeiGuid 的访问器
        /// </summary>
        /// <value>String</value>
        public String DanWeiGuid
        {
            get { return _danWeiGuid; }
            set
            {
                Record("DanWeiGuid", DbType.String, value);
                _danWeiGuid = value;
            }
        }
        /// <summary>
        /// DanWeiName 的访问器
        /// </summary>
        /// <value>String</value>
        public String DanWeiName
        {
            get { return _danWeiName; }
            set
            {
                Record("DanWeiName", DbType.String, value);
                _danWeiName = value;
            }
        }
        /// <summary>
        /// FileCatalog 的访问器
        /// </summary>
        /// <value>String</value>
        public String FileCatalog
        {
            get { return _fileCatalog; }
            set
            {
                Record("FileCatalog", DbType.String, value);
                _fileCatalog = value;
            }
        }
        /// <summary>
        /// FileGuid 的访问器
        /// </summary>
        /// <value>String</value>
        public String FileGuid
        {
            get { return _fileGuid; }
            set
            {
                Record("FileGuid", DbType.String, value);
                _fileGuid = value;
            }
        }
        /// <summary>
        /// FileName 的访问器
        /// </summary>
        /// <value>String</value>
        public String FileName
        {
            get { return _fileName; }
            set
            {
                Record("FileName", DbType.String, value);
                _fileName = value;
            }
        }
        /// <summary>
        /// FileType 的访问器
        /// </summary>
        /// <value>Int32</value>
        public Int32 FileType
        {
            get { return _fileType; }
            set
            {
                // FileType is recorded as DbType.Int32, as is NodePage further down, while every
                // other column here is recorded as DbType.String.
                Record("FileType", DbType.Int32, value);
                _fileType = value;
            }
        }
        /// <summary>
        /// FileSignature 的访问器
        /// </summary>
        /// <value>String</value>
        public String FileSignature
        {
            get { return _fileSignature; }
            set
            {
                Record("FileSignature", DbType.String, value);
                _fileSignature = value;
            }
        }
        /// <summary>
        /// PbSignatureKey 的访问器
        /// </summary>
        /// <value>String</value>
        public String PbSignatureKey
        {
            get { return _pbSignatureKey; }
            set
            {
                Record("PbSignatureKey", DbType.String, value);
                _pbSignatureKey = value;
            }
        }
        /// <summary>
        /// PFCSID 的访问器
        /// </summary>
        /// <value>String</value>
        public String PFCSID
        {
            get { return _pFCSID; }
            set
            {
                Record("PFCSID", DbType.String, value);
                _pFCSID = value;
            }
        }
        /// <summary>
        /// nType 的访问器
        /// </summary>
        /// <value>String</value>
        public String nType
        {
            get { return _nType; }
            set
            {
                // nType is recorded as DbType.String, unlike the integer FileType.
                Record("nType", DbType.String, value);
                _nType = value;
            }
        }
        /// <summary>
        /// FileHash 的访问器
        /// </summary>
        /// <value>String</value>
        public String FileHash
        {
            get { return _fileHash; }
            set
            {
                Record("FileHash", DbType.String, value);
                _fileHash = value;
            }
        }
        /// <summary>
        /// FilePath 的访问器
        /// </summary>
        /// <value>String</value>
        public String FilePath
        {
            get { return _filePath; }
            set
            {
                Record("FilePath", DbType.String, value);
                _filePath = value;
            }
        }
        /// <summary>
        /// NodePage 的访问器
        /// </summary>
        /// <value>Int32</value>
        public Int32 NodePage
        {
            get { return _nodePage; }
            set
            {
                Record("NodePage", DbType.Int32, value);
                _nodePage = value;
            }
        }
        /// <summary>
        /// Backing fields: FillEntity assigns them directly, so loading a row bypasses Record,
        /// while code that sets a property goes through it.
        /// </summary>
        private String _biaoDuanGuid;
        private String _danWeiGuid;
        private String _danWeiName;
        private String _fileCatalog;
        private String _fileGuid;
        private String _fileName;
        private Int32 _fileType;
        private String _fileSignature;
        private String _pbSignatureKey;
        private String _pFCSID;
        private String _nType;
        private String _fileHash;
        private String _filePath;
        private Int32 _nodePage;
        /// <summary>
        /// 本方法完成了继承自类Object中的函数，方法实现的功能是把一个数据表中一条记录读出并写入实体中。
        /// </summary>
        /// <param name=dataReader>输入的数据参数是IDataReader类型。</param>
        /// <returns></returns>
        public override IBaseDBEntity FillEntity(IDataReader dataReader)
        {
            // RowGuid is read with no null check into the inherited _rowGuid; a NULL from a
            // standard ADO.NET reader arrives as DBNull, whose ToString gives an empty string.
            _rowGuid = dataReader["RowGuid"].ToString();
            // Each remaining column is copied only when the indexer result is not a C# null
            // reference, and string columns are stored through ToString.
            if(dataReader["BiaoDuanGuid"]!=null)
            {
                _biaoDuanGuid = dataReader["BiaoDuanGuid"].ToString();
            }
            if (dataReader["DanWeiGuid"] != null)
            {
                _danWeiGuid = dataReader["DanWeiGuid"].ToString();
            }
            if (dataReader["DanWeiName"] != null)
            {
                _danWeiName = dataReader["DanWeiName"].ToString();
            }
            if (dataReader["FileCatalog"] != null)
            {
                _fileCatalog = dataReader["FileCatalog"].ToString();
            }
            if (dataReader["FileGuid"] != null)
            {
                _fileGuid = dataReader["FileGuid"].ToString();
            }
            if (dataReader["FileName"] != null)
            {
                _fileName = dataReader["FileName"].ToString();
            }
            if (dataReader["FileType"] != null)
            {
                // FileType goes through CommonFunctions.GetDataReaderValue with "0" as its last
                // argument, and int.Parse turns the returned text into the field; text that is not
                // a valid Int32 makes int.Parse throw FormatException or OverflowException.
                _fileType = int.Parse(CommonFunctions.GetDataReaderValue(dataReader, "FileType", "0"));
            }
            if (dataReader["FileSignature"] != null)
            {
                _fileSignature = dataReader["FileSignature"].ToString();
            }
            if (dataReader["PbSignatureKey"] != null)
            {
                _pbSignatureKey = dataReader["PbSignatureKey"].ToString();
            }
            if (dataReader["PFCSID"] != null)
            {
                _pFCSID = dataReader["PFCSID"].ToString();
            }
            if (dataReader["nType"] != null)
            {
                _nType = dataReader["nType"].ToString();
            }
            if (dataReader["FileHash"] != null)
            {
                _fileHash = dataReader["FileHash"].ToString();
            }
            if (dataReader["FilePath"] != null)
            {
                _filePath = dataReader["FilePath"].ToString();
            }
            if (dataReader["NodePage"] != null)
            {
                // NodePage is read the same way as FileType, with "0" passed to GetDataReaderValue
                // before int.Parse.
                _nodePage = int.Parse(CommonFunctions.GetDataReaderValue(dataReader, "NodePage", "0"));
            }
            // _IsInit is set only after every column has been copied, and this is returned so
            // callers can cast the IBaseDBEntity result back to PingBiao_TB_TechFile.
            _IsInit = true;
            return this;
        }
        /// <summary>
        /// 本方法完成了继承自类BaseDBEntity中的函数，是类BaseDBEntity的一个抽象方法的实现。
        /// 方法实现的功能是构造并返回数据表中属性的字符串列名方案，多个字段之间以逗号隔开。
        /// </summary>
        /// <returns></returns>
        protected override String GetTableFields()
        {
            // The list starts with RowGuid and names the same fifteen columns that FillEntity
            // reads; a new column has to be added here, as a property with its Record call, and in
            // FillEntity together.
            return "RowGuid,BiaoDuanGuid,DanWeiGuid,DanWeiName,FileCatalog,FileGuid,FileName,FileType,FileSignature,PbSignatureKey,PFCSID,nType,FileHash,FilePath,NodePage";
        }


        public override void Select(DBOperateBase dbOptBase)
        {
            // Select passes an empty command string and the parameters stored under the key
            // "SelectByUK" in the inherited dicDataCmdParameter, and ReadEntity fills this same
            // instance from the row returned.
            new DBTableHelper<PingBiao_TB_TechFile>(dbOptBase).QueryTableEntity(ReadEntity, "", dicDataCmdParameter["SelectByUK"]);
        }
        public override void Insert(DBOperateBase dbOptBase)
        {
            // A new DBTableHelper is built for each call and the DBCmdType value alone selects the
            // operation on this entity; Update and Delete below follow the same form.
            new DBTableHelper<PingBiao_TB_TechFile>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Insert);
        }
        public override void Update(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_TB_TechFile>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Update);
        }

        public override void Delete(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_TB_TechFile>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Delete);
        }
        /// <summary>
        /// 根据条件，查询返回一个实体
        /// </summary>
        /// <param name="dbOptBase"></param>
        /// <param name="sSqlWhere"></param>
        /// <param name=p_lstCmdParameter></param>
        /// <returns></returns>
        public static PingBiao_TB_TechFile QueryOne(DBOperateBase dbOptBase, string sSqlWhere = "", params DBCmdParameter[] p_lstCmdParameter)
        {
            // QueryOne makes one fresh entity, uses it to build the command through
            // InitEntitySqlCmd, and the reader delegate fills and returns that same entity; the
            // parameters are passed both to build the command and to run it, and sSqlWhere
            // defaults to an empty string.
            PingBiao_TB_TechFile entity = new PingBiao_TB_TechFile();
            return new DBTableHelper<PingBiao_TB_TechFile>(dbOptBase).
                QueryTableEntity(
                    dataReader => (PingBiao_TB_TechFile)entity.FillEntity(dataReader)
                    , entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
        }

        /// <summary>
        /// 根据条件，查询返回列表
        /// </summary>
        /// <param name="dbOptBase"></param>
        /// <param name="sSqlWhere"></param>
        /// <param name=p_lstCmdParameter></param>
        /// <returns></returns>
        public static List<PingBiao_TB_TechFile> QueryList(DBOperateBase dbOptBase, string sSqlWhere = "", params DBCmdParameter[] p_lstCmdParameter)
        {
            // Here entity only builds the SQL command; rows are handled by the second delegate,
            // which calls sender(), the factory passed just before it, so each call creates and
            // fills a new PingBiao_TB_TechFile instead of reusing one object.
            PingBiao_TB_TechFile entity = new PingBiao_TB_TechFile();
            return new DBTableHelper<PingBiao_TB_TechFile>(dbOptBase).
                QueryTableLstEntity(
                () => new PingBiao_TB_TechFile(),
                (sender, dataReader) => (PingBiao_TB_TechFile)sender().FillEntity(dataReader),
                entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
        }

        /// <summary>
        /// Instance helper for Select, so the row is loaded into the object Select was called on
        /// rather than into a new one.
        /// </summary>
        private PingBiao_TB_TechFile ReadEntity(IDataReader dataReader)
        {
            return (PingBiao_TB_TechFile)FillEntity(dataReader);
        }
    }
}
