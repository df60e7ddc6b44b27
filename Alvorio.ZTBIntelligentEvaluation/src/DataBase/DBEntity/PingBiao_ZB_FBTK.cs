/*
 * Maps one row of the PingBiao_ZB_FBTK table (BiaoDuanGuid, OrderNum and FeiBiaoReason) to a
 * BaseDBEntity subclass. Each setter passes its value, column name and DbType to Record before
 * storing it, while FillEntity copies a reader row straight into the backing fields. Select,
 * Insert, Update and Delete hand the entity to a DBTableHelper for this type. The static QueryOne
 * and QueryList build their command through InitEntitySqlCmd from an optional where clause and
 * parameters.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace;
using Alvorio.ZTBIntelligentEvaluation.Entity;

namespace Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity
{
  internal class PingBiao_ZB_FBTK : BaseDBEntity
  {
    private string _biaoDuanGuid;
    private int _orderNum;
    private string _feiBiaoReason;

    public PingBiao_ZB_FBTK() => this.m_sTableName = "PingBiao_ZB_FBTK";

    public string BiaoDuanGuid
    {
      get => this._biaoDuanGuid;
      set
      {
        // Record is called before the field changes, with the same column name that GetTableFields
        // lists.
        this.Record("BiaoDuanGuid", DbType.String, value);
        this._biaoDuanGuid = value;
      }
    }

    public int OrderNum
    {
      get => this._orderNum;
      set
      {
        this.Record("OrderNum", DbType.Int32, value);
        this._orderNum = value;
      }
    }

    public string FeiBiaoReason
    {
      get => this._feiBiaoReason;
      set
      {
        this.Record("FeiBiaoReason", DbType.String, value);
        this._feiBiaoReason = value;
      }
    }

    public override IBaseDBEntity FillEntity(IDataReader dataReader)
    {
      // RowGuid is read without any check, and the other columns go through the checks below.
      // Fields are assigned directly, so loaded values never pass through Record.
      this._rowGuid = dataReader["RowGuid"].ToString();
      if (dataReader["BiaoDuanGuid"] != null)
        this._biaoDuanGuid = dataReader["BiaoDuanGuid"].ToString();
      if (dataReader["OrderNum"] != null)
        this._orderNum = int.Parse(CommonFunctions.GetDataReaderValue(dataReader, "OrderNum", "0"));
      if (dataReader["FeiBiaoReason"] != null)
        this._feiBiaoReason = dataReader["FeiBiaoReason"].ToString();
      this._IsInit = true;
      return this;
    }

    protected override string GetTableFields()
    {
      // Column names are separated by '|' and match the reader columns that FillEntity reads.
      return "RowGuid|BiaoDuanGuid|OrderNum|FeiBiaoReason";
    }

    public override void Select(DBOperateBase dbOptBase)
    {
      // The read handler fills this same instance, using the command from GetSelectSqlCommand.
      new DBTableHelper<PingBiao_ZB_FBTK>(dbOptBase).QueryTableEntity(new DBTableHelper<PingBiao_ZB_FBTK>.DBReaderEntityHandle(this.ReadEntity), this.GetSelectSqlCommand());
    }

    public override void Insert(DBOperateBase dbOptBase)
    {
      new DBTableHelper<PingBiao_ZB_FBTK>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Insert);
    }

    public override void Update(DBOperateBase dbOptBase)
    {
      new DBTableHelper<PingBiao_ZB_FBTK>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Update);
    }

    public override void Delete(DBOperateBase dbOptBase)
    {
      new DBTableHelper<PingBiao_ZB_FBTK>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Delete);
    }

    public static PingBiao_ZB_FBTK QueryOne(
      DBOperateBase dbOptBase,
      string sSqlWhere = "",
      params DBCmdParameter[] p_lstCmdParameter)
    {
      // The one instance created here both builds the SQL command and is the object that the read
      // handler fills and returns.
      PingBiao_ZB_FBTK entity = new PingBiao_ZB_FBTK();
      return new DBTableHelper<PingBiao_ZB_FBTK>(dbOptBase).QueryTableEntity(new DBTableHelper<PingBiao_ZB_FBTK>.DBReaderEntityHandle(dataReader => (PingBiao_ZB_FBTK) entity.FillEntity(dataReader)), entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
    }

    public static List<PingBiao_ZB_FBTK> QueryList(
      DBOperateBase dbOptBase,
      string sSqlWhere = "",
      params DBCmdParameter[] p_lstCmdParameter)
    {
      PingBiao_ZB_FBTK pingbiaoZbFbtk = new PingBiao_ZB_FBTK();
      // This instance only builds the SQL. The factory lambda makes a new entity on each call, and
      // the row handler fills whatever sender() returns.
      return new DBTableHelper<PingBiao_ZB_FBTK>(dbOptBase).QueryTableLstEntity(new DBTableHelper<PingBiao_ZB_FBTK>.CreateEntityHandle(() => new PingBiao_ZB_FBTK()), new DBTableHelper<PingBiao_ZB_FBTK>.DBReaderListEntityHandle((sender, dataReader) => (PingBiao_ZB_FBTK) sender().FillEntity(dataReader)), pingbiaoZbFbtk.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
    }

    /// <summary>
    /// FillEntity returns this, so casting its IBaseDBEntity result back to this type always
    /// succeeds.
    /// </summary>
    private PingBiao_ZB_FBTK ReadEntity(IDataReader dataReader) => (PingBiao_ZB_FBTK) this.FillEntity(dataReader);
  }
}
