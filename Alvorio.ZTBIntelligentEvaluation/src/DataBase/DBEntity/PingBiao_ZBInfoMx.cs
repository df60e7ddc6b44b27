/*
 * Maps a row of the PingBiao_ZBInfoMx table, made of BiaoDuanGuid, the integer Xh, BookMarkName
 * and MarkValue plus the inherited RowGuid, onto an object. Setters pass each column name, DbType
 * and value to the inherited Record before storing the field, and FillEntity loads a reader row
 * straight into the fields. Instance Select, Insert, Update and Delete run through a new
 * DBTableHelper per call. The static QueryOne and QueryList build a command from a WHERE string
 * and parameters and return newly filled entities.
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

    public class PingBiao_ZBInfoMx : BaseDBEntity
    {

        /// <summary>
        /// 字段“PingBiao_ZBInfoMx”的构造方法。
        /// </summary>
        /// <returns></returns>
        public PingBiao_ZBInfoMx()
        {
            m_sTableName = "PingBiao_ZBInfoMx";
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
                base.Record("BiaoDuanGuid", DbType.String, value);
                _biaoDuanGuid = value;
            }
        }
        /// <summary>
        /// Xh 的访问器
        /// </summary>
        /// <value>Int32</value>
        public Int32 Xh
        {
            get { return _xh; }
            set
            {
                // Xh is the only column recorded as DbType.Int32; the other three go as
                // DbType.String.
                base.Record("Xh", DbType.Int32, value);
                _xh = value;
            }
        }
        /// <summary>
        /// BookMarkName 的访问器
        /// </summary>
        /// <value>String</value>
        public String BookMarkName
        {
            get { return _bookMarkName; }
            set
            {
                base.Record("BookMarkName", DbType.String, value);
                _bookMarkName = value;
            }
        }
        /// <summary>
        /// MarkValue 的访问器
        /// </summary>
        /// <value>String</value>
        public String MarkValue
        {
            get { return _markValue; }
            set
            {
                base.Record("MarkValue", DbType.String, value);
                _markValue = value;
            }
        }
        private String _biaoDuanGuid;
        private Int32 _xh;
        private String _bookMarkName;
        private String _markValue;
        /// <summary>
        /// 本方法完成了继承自类BaseDBEntity中的函数，是类BaseDBEntity的一个抽象方法的实现。
        /// 方法实现的功能是构造并返回数据表中属性的字符串列名方案，多个字段之间以逗号隔开。
        /// </summary>
        /// <returns></returns>
        protected override String GetTableFields()
        {
            // Names the same five columns FillEntity reads, with RowGuid first; a new column has
            // to be added here, as a property and in FillEntity together.
            return "RowGuid,BiaoDuanGuid,Xh,BookMarkName,MarkValue";
        }
        /// <summary>
        /// 本方法完成了继承自类Object中的函数，方法实现的功能是把一个数据表中一条记录读出并写入实体中。
        /// </summary>
        /// <param name=dataReader>输入的数据参数是IDataReader类型。</param>
        /// <returns></returns>
        public override IBaseDBEntity FillEntity(IDataReader dataReader)
        {
            // Unlike PingBiao_TB_TechFile, no column is checked before use: every value is taken
            // through ToString, where a DBNull from a standard ADO.NET reader gives an empty
            // string.
            _rowGuid = dataReader["RowGuid"].ToString();
            _biaoDuanGuid = dataReader["BiaoDuanGuid"].ToString();
            // Xh is parsed straight from the column text, so a NULL (empty text) or a non-integer
            // value makes int.Parse throw FormatException after RowGuid and BiaoDuanGuid have
            // already been assigned, and _IsInit is not set by this call.
            _xh = int.Parse(dataReader["Xh"].ToString());
            _bookMarkName = dataReader["BookMarkName"].ToString();
            _markValue = dataReader["MarkValue"].ToString();
            // Setting _IsInit last and returning this lets callers cast the IBaseDBEntity result
            // back to PingBiao_ZBInfoMx.
            _IsInit = true;
            return this;
        }

        public override void Select(DBOperateBase dbOptBase)
        {
            // Select here builds its command from the inherited GetSelectSqlCommand and passes no
            // separate parameters, then ReadEntity fills this instance.
            new DBTableHelper<PingBiao_ZBInfoMx>(dbOptBase).QueryTableEntity(ReadEntity, this.GetSelectSqlCommand());
        }
        public override void Insert(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_ZBInfoMx>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Insert);
        }

        public override void Delete(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_ZBInfoMx>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Delete);
        }
        public override void Update(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_ZBInfoMx>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Update);
        }

        /// <summary>
        /// 根据条件，查询返回一个实体
        /// </summary>
        /// <param name="dbOptBase"></param>
        /// <param name="sSqlWhere"></param>
        /// <param name=p_lstCmdParameter></param>
        /// <returns></returns>
        public static PingBiao_ZBInfoMx QueryOne(DBOperateBase dbOptBase, string sSqlWhere, params DBCmdParameter[] p_lstCmdParameter)
        {
            // sSqlWhere has no default here, so callers must pass a WHERE string; the single
            // entity both builds the command and receives the row.
            PingBiao_ZBInfoMx entity = new PingBiao_ZBInfoMx();
            return new DBTableHelper<PingBiao_ZBInfoMx>(dbOptBase).
                QueryTableEntity(
                dataReader => (PingBiao_ZBInfoMx)entity.FillEntity(dataReader)
                , entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
        }

        /// <summary>
        /// 根据条件，查询返回列表
        /// </summary>
        /// <param name="dbOptBase"></param>
        /// <param name="sSqlWhere"></param>
        /// <param name=p_lstCmdParameter></param>
        /// <returns></returns>
        public static List<PingBiao_ZBInfoMx> QueryList(DBOperateBase dbOptBase, string sSqlWhere, params DBCmdParameter[] p_lstCmdParameter)
        {
            // entity only builds the command; each call of the row delegate asks the factory
            // sender() for a new instance, so list items are separate objects.
            PingBiao_ZBInfoMx entity = new PingBiao_ZBInfoMx();
            return new DBTableHelper<PingBiao_ZBInfoMx>(dbOptBase).
                QueryTableLstEntity(
                () => new PingBiao_ZBInfoMx(),
                (sender, dataReader) => (PingBiao_ZBInfoMx)sender().FillEntity(dataReader),
                entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
        }

        private PingBiao_ZBInfoMx ReadEntity(IDataReader dataReader)
        {
            return (PingBiao_ZBInfoMx)FillEntity(dataReader);
        }
    }
}
