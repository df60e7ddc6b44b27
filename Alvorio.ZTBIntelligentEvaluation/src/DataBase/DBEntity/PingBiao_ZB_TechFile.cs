/*
 * Maps a row of the PingBiao_ZB_TechFile table (BiaoDuanGuid, FileCatalog, FileName, TenderLx,
 * nType and FilePath, all strings) to a BaseDBEntity subclass. Each setter passes its value,
 * column name and DbType.String to Record and then stores it. FillEntity instead writes reader
 * values straight into the backing fields and then sets the base-class _IsInit flag. Select,
 * Insert, Update and Delete delegate to a DBTableHelper for this type. The static QueryOne and
 * QueryList build their command with InitEntitySqlCmd from an optional where clause and
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace;
using Alvorio.ZTBIntelligentEvaluation.Entity;

namespace Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity
{
  public class PingBiao_ZB_TechFile : BaseDBEntity
  {
    private string _biaoDuanGuid;
    private string _fileCatalog;
    private string _fileName;
    private string _tenderLx;
    private string _nType;
    private string _filePath;

    public PingBiao_ZB_TechFile() => this.m_sTableName = "PingBiao_ZB_TechFile";

    public string BiaoDuanGuid
    {
      get => this._biaoDuanGuid;
      set
      {
        // All six properties follow this pattern: first Record, with the column name listed in
        // GetTableFields, then the field.
        this.Record("BiaoDuanGuid", DbType.String, value);
        this._biaoDuanGuid = value;
      }
    }

    public string FileCatalog
    {
      get => this._fileCatalog;
      set
      {
        this.Record("FileCatalog", DbType.String, value);
        this._fileCatalog = value;
      }
    }

    public string FileName
    {
      get => this._fileName;
      set
      {
        this.Record("FileName", DbType.String, value);
        this._fileName = value;
      }
    }

    public string TenderLx
    {
      get => this._tenderLx;
      set
      {
        this.Record("TenderLx", DbType.String, value);
        this._tenderLx = value;
      }
    }

    /// <summary>
    /// The lower-case property name is used unchanged as the column name in Record, FillEntity and
    /// GetTableFields, so all three must match.
    /// </summary>
    public string nType
    {
      get => this._nType;
      set
      {
        this.Record("nType", DbType.String, value);
        this._nType = value;
      }
    }

    public string FilePath
    {
      get => this._filePath;
      set
      {
        this.Record("FilePath", DbType.String, value);
        this._filePath = value;
      }
    }

    public override IBaseDBEntity FillEntity(IDataReader dataReader)
    {
      // RowGuid is read without a check. A NULL in any other column arrives as DBNull, whose
      // ToString is empty, so that field becomes an empty string rather than null.
      this._rowGuid = dataReader["RowGuid"].ToString();
      if (dataReader["BiaoDuanGuid"] != null)
        this._biaoDuanGuid = dataReader["BiaoDuanGuid"].ToString();
      if (dataReader["FileCatalog"] != null)
        this._fileCatalog = dataReader["FileCatalog"].ToString();
      if (dataReader["FileName"] != null)
        this._fileName = dataReader["FileName"].ToString();
      if (dataReader["TenderLx"] != null)
        this._tenderLx = dataReader["TenderLx"].ToString();
      if (dataReader["nType"] != null)
        this._nType = dataReader["nType"].ToString();
      if (dataReader["FilePath"] != null)
        this._filePath = dataReader["FilePath"].ToString();
      // The flag is set only after every column has been copied.
      this._IsInit = true;
      return this;
    }

    protected override string GetTableFields()
    {
      return "RowGuid|BiaoDuanGuid|FileCatalog|FileName|TenderLx|nType|FilePath";
    }

    public override void Select(DBOperateBase dbOptBase)
    {
      // Unlike Select in PingBiao_ZB_FBTK, this call passes an empty command text together with
      // the parameter stored under the "rowguid" key of dicDataCmdParameter. ReadEntity then fills
      // this same instance.
      new DBTableHelper<PingBiao_ZB_TechFile>(dbOptBase).QueryTableEntity(new DBTableHelper<PingBiao_ZB_TechFile>.DBReaderEntityHandle(this.ReadEntity), "", this.dicDataCmdParameter["rowguid"]);
    }

    public override void Insert(DBOperateBase dbOptBase)
    {
      new DBTableHelper<PingBiao_ZB_TechFile>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Insert);
    }

    public override void Update(DBOperateBase dbOptBase)
    {
      new DBTableHelper<PingBiao_ZB_TechFile>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Update);
    }

    public override void Delete(DBOperateBase dbOptBase)
    {
      new DBTableHelper<PingBiao_ZB_TechFile>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Delete);
    }

    public static PingBiao_ZB_TechFile QueryOne(
      DBOperateBase dbOptBase,
      string sSqlWhere = "",
      params DBCmdParameter[] p_lstCmdParameter)
    {
      PingBiao_ZB_TechFile entity = new PingBiao_ZB_TechFile();
      // One instance both builds the command from sSqlWhere and the parameters and is the object
      // that the read handler fills and returns.
      return new DBTableHelper<PingBiao_ZB_TechFile>(dbOptBase).QueryTableEntity(new DBTableHelper<PingBiao_ZB_TechFile>.DBReaderEntityHandle(dataReader => (PingBiao_ZB_TechFile) entity.FillEntity(dataReader)), entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
    }

    public static List<PingBiao_ZB_TechFile> QueryList(
      DBOperateBase dbOptBase,
      string sSqlWhere = "",
      params DBCmdParameter[] p_lstCmdParameter)
    {
      PingBiao_ZB_TechFile pingbiaoZbTechFile = new PingBiao_ZB_TechFile();
      // The instance made here only builds the SQL. Each call of the factory creates a new
      // PingBiao_ZB_TechFile, which the row handler gets through sender() and fills.
      return new DBTableHelper<PingBiao_ZB_TechFile>(dbOptBase).QueryTableLstEntity(new DBTableHelper<PingBiao_ZB_TechFile>.CreateEntityHandle(() => new PingBiao_ZB_TechFile()), new DBTableHelper<PingBiao_ZB_TechFile>.DBReaderListEntityHandle((sender, dataReader) => (PingBiao_ZB_TechFile) sender().FillEntity(dataReader)), pingbiaoZbTechFile.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
    }

    /// <summary>
    /// FillEntity returns this, so casting its IBaseDBEntity result back to PingBiao_ZB_TechFile
    /// always succeeds.
    /// </summary>
    private PingBiao_ZB_TechFile ReadEntity(IDataReader dataReader) => (PingBiao_ZB_TechFile) this.FillEntity(dataReader);
  }
}
