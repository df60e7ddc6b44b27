/*
 * Maps rows of the PingBiao_KaiBiaoTouBiao table to objects and back. Every property setter stores
 * its value and also passes the column name, DbType and value to the inherited Record method.
 * FillEntity writes the backing fields directly from an IDataReader, so loading a row does not go
 * through Record. Insert, Update and Delete hand the whole entity to DBTableHelper with a command
 * type. Select reads the RowGuid entry from dicDataCmdParameter, so that entry has to be recorded
 * before Select is called. The static QueryOne and QueryList build a WHERE-based command through
 * InitEntitySqlCmd and fill new entities from the reader.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using System;
using System.Collections.Generic;
using System.Data;

namespace Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity
{
    public class PingBiao_KaiBiaoTouBiao : BaseDBEntity
    {
        #region 实体对象
        /// <summary>
        /// The fields hold the last value set or loaded. RowGuid has no field here and is written
        /// to the inherited _rowGuid by FillEntity.
        /// </summary>
        private string _biaoDuanGuid;
        private string _danWeiGuid;
        private string _danWeiName;
        private string _useToolName;
        private string _touBiaoTotal;
        private string _xiangMuJL;
        private string _baoZhengJin;
        private string _gongQi;
        private string _zlcn;
        private string _faRenDb;
        private string _tBMakeMacAddress;
        /// <summary>
        /// The DateTime fields start as DateTime.MinValue until a setter or FillEntity assigns
        /// them, because DateTime is a value type and cannot be null.
        /// </summary>
        private DateTime _tBCreateDate;
        private DateTime _endBiaoShuDate;
        private string _suoNumber;
        private string _jiaoYanNumber;
        private string _createGuid;
        #endregion
        /// <summary>
        /// 表名类构造函数
        /// </summary>
        public PingBiao_KaiBiaoTouBiao()
        {
            // This table name has to name the same table whose columns GetTableFields lists and
            // FillEntity reads.
            m_sTableName = "PingBiao_KaiBiaoTouBiao";
        }

        #region 实体属性


        public string BiaoDuanGuid
        {
            get
            {
                return _biaoDuanGuid;
            }
            set
            {
                // Record runs before the field is assigned, and every setter below follows the
                // same order. The column name string must match a name in GetTableFields.
                Record("BiaoDuanGuid", DbType.String, value);
                _biaoDuanGuid = value;
            }
        }

        public string DanWeiGuid
        {
            get
            {
                return _danWeiGuid;
            }
            set
            {
                Record("DanWeiGuid", DbType.String, value);
                _danWeiGuid = value;
            }
        }

        public string DanWeiName
        {
            get
            {
                return _danWeiName;
            }
            set
            {
                Record("DanWeiName", DbType.String, value);
                _danWeiName = value;
            }
        }

        public string UseToolName
        {
            get
            {
                return _useToolName;
            }
            set
            {
                Record("UseToolName", DbType.String, value);
                _useToolName = value;
            }
        }

        public string TouBiaoTotal
        {
            get
            {
                return _touBiaoTotal;
            }
            set
            {
                Record("TouBiaoTotal", DbType.String, value);
                _touBiaoTotal = value;
            }
        }

        public string XiangMuJL
        {
            get
            {
                return _xiangMuJL;
            }
            set
            {
                Record("XiangMuJL", DbType.String, value);
                _xiangMuJL = value;
            }
        }

        public string BaoZhengJin
        {
            get
            {
                return _baoZhengJin;
            }
            set
            {
                Record("BaoZhengJin", DbType.String, value);
                _baoZhengJin = value;
            }
        }

        public string GongQi
        {
            get
            {
                return _gongQi;
            }
            set
            {
                Record("GongQi", DbType.String, value);
                _gongQi = value;
            }
        }

        public string Zlcn
        {
            get
            {
                return _zlcn;
            }
            set
            {
                Record("Zlcn", DbType.String, value);
                _zlcn = value;
            }
        }

        public string FaRenDb
        {
            get
            {
                return _faRenDb;
            }
            set
            {
                Record("FaRenDb", DbType.String, value);
                _faRenDb = value;
            }
        }

        public string TBMakeMacAddress
        {
            get
            {
                return _tBMakeMacAddress;
            }
            set
            {
                Record("TBMakeMacAddress", DbType.String, value);
                _tBMakeMacAddress = value;
            }
        }

        public DateTime TBCreateDate
        {
            get
            {
                return _tBCreateDate;
            }
            set
            {
                // The date columns are recorded with DbType.DateTime. All other columns go in as
                // DbType.String, including ones whose names suggest numbers, such as TouBiaoTotal
                // and BaoZhengJin.
                Record("TBCreateDate", DbType.DateTime, value);
                _tBCreateDate = value;
            }
        }

        public DateTime EndBiaoShuDate
        {
            get
            {
                return _endBiaoShuDate;
            }
            set
            {
                Record("EndBiaoShuDate", DbType.DateTime, value);
                _endBiaoShuDate = value;
            }
        }

        public string SuoNumber
        {
            get
            {
                return _suoNumber;
            }
            set
            {
                Record("SuoNumber", DbType.String, value);
                _suoNumber = value;
            }
        }

        public string JiaoYanNumber
        {
            get
            {
                return _jiaoYanNumber;
            }
            set
            {
                Record("JiaoYanNumber", DbType.String, value);
                _jiaoYanNumber = value;
            }
        }

        public string CreateGuid
        {
            get
            {
                return _createGuid;
            }
            set
            {
                Record("CreateGuid", DbType.String, value);
                _createGuid = value;
            }
        }

        #endregion

        #region 基础方法
        /// <summary>
        /// 实体填充
        /// </summary>
        /// <param name="dataReader">IDataReader</param>
        public override IBaseDBEntity FillEntity(IDataReader dataReader)
        {
            // RowGuid is read with no check and goes straight into the inherited field. This is
            // the key that Select later looks up among the recorded parameters.
            _rowGuid = dataReader["RowGuid"].ToString();
            // With an IDataReader, a NULL column comes back as DBNull.Value rather than null. It
            // passes this check, and its ToString gives an empty string, so a NULL text column
            // loads as "".
            if (dataReader["BiaoDuanGuid"] != null)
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
            if (dataReader["UseToolName"] != null)
            {
                _useToolName = dataReader["UseToolName"].ToString();
            }
            if (dataReader["TouBiaoTotal"] != null)
            {
                _touBiaoTotal = dataReader["TouBiaoTotal"].ToString();
            }
            if (dataReader["XiangMuJL"] != null)
            {
                _xiangMuJL = dataReader["XiangMuJL"].ToString();
            }
            if (dataReader["BaoZhengJin"] != null)
            {
                _baoZhengJin = dataReader["BaoZhengJin"].ToString();
            }
            if (dataReader["GongQi"] != null)
            {
                _gongQi = dataReader["GongQi"].ToString();
            }
            if (dataReader["Zlcn"] != null)
            {
                _zlcn = dataReader["Zlcn"].ToString();
            }
            if (dataReader["FaRenDb"] != null)
            {
                _faRenDb = dataReader["FaRenDb"].ToString();
            }
            if (dataReader["TBMakeMacAddress"] != null)
            {
                _tBMakeMacAddress = dataReader["TBMakeMacAddress"].ToString();
            }
            // The third argument is the current local time formatted in the current culture.
            // DateTime.Parse reads that text under the same culture, so the default round-trips.
            // For example, a default of "2/3/2021 4:05:06 PM" parses under en-US.
            if (dataReader["TBCreateDate"] != null)
            {
                _tBCreateDate = DateTime.Parse(CommonFunctions.GetDataReaderValue(dataReader, "TBCreateDate", DateTime.Now.ToString()));
            }
            if (dataReader["EndBiaoShuDate"] != null)
            {
                // This follows the same pattern as TBCreateDate. Whatever string
                // GetDataReaderValue returns must be parseable by DateTime.Parse in the current
                // culture, or a FormatException escapes FillEntity.
                _endBiaoShuDate = DateTime.Parse(CommonFunctions.GetDataReaderValue(dataReader, "EndBiaoShuDate", DateTime.Now.ToString()));
            }
            if (dataReader["SuoNumber"] != null)
            {
                _suoNumber = dataReader["SuoNumber"].ToString();
            }
            if (dataReader["JiaoYanNumber"] != null)
            {
                _jiaoYanNumber = dataReader["JiaoYanNumber"].ToString();
            }
            if (dataReader["CreateGuid"] != null)
            {
                _createGuid = dataReader["CreateGuid"].ToString();
            }
            // Marks the entity as loaded from the database. Because the fields were set directly,
            // no Record calls were made for these values.
            _IsInit = true;
            // Returns the same instance, which lets FillSelf and the lambdas in QueryOne and
            // QueryList cast the IBaseDBEntity result back to this type.
            return this;
        }

        /// <summary>
        /// 获取表所有字段串
        /// </summary>
        protected override string GetTableFields()
        {
            // There are 17 names: RowGuid plus the 16 columns that have fields. Adding or renaming
            // a column means changing this list, the matching setter's Record name and the read in
            // FillEntity together.
            return "RowGuid,BiaoDuanGuid,DanWeiGuid,DanWeiName,UseToolName,TouBiaoTotal,XiangMuJL,BaoZhengJin,GongQi,Zlcn,FaRenDb,TBMakeMacAddress,TBCreateDate,EndBiaoShuDate,SuoNumber,JiaoYanNumber,CreateGuid";
        }

        /// <summary>
        /// 查询
        /// </summary>
        /// <param name="dbOptBase">数据库基础操作类</param>
        public override void Select(DBOperateBase dbOptBase)
        {
            // A new helper is built for each call around the caller's DBOperateBase, so nothing
            // about the connection is stored on the entity.
            DBTableHelper<PingBiao_KaiBiaoTouBiao> dthelper = new DBTableHelper<PingBiao_KaiBiaoTouBiao>(dbOptBase);
            // The SQL text is empty and the only parameter is the recorded RowGuid. FillSelf is
            // the callback, so the row found is written into this instance rather than a new one.
            dthelper.QueryTableEntity(FillSelf, "", this.dicDataCmdParameter["RowGuid"]);
        }

        /// <summary>
        /// 插入
        /// </summary>
        /// <param name="dbOptBase">数据库基础操作类</param>
        public override void Insert(DBOperateBase dbOptBase)
        {
            DBTableHelper<PingBiao_KaiBiaoTouBiao> dthelper = new DBTableHelper<PingBiao_KaiBiaoTouBiao>(dbOptBase);
            // The helper receives this entity itself, so the insert uses whatever the setters have
            // recorded up to now.
            dthelper.ExecuteDBCommand(this, DBCmdType.Insert);
        }
        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="dbOptBase">数据库基础操作类</param>
        public override void Update(DBOperateBase dbOptBase)
        {
            DBTableHelper<PingBiao_KaiBiaoTouBiao> dthelper = new DBTableHelper<PingBiao_KaiBiaoTouBiao>(dbOptBase);
            
            // Like Insert, this depends on the values recorded by the setters. Fields changed only
            // by FillEntity were never recorded.
            dthelper.ExecuteDBCommand(this, DBCmdType.Update);
        }
        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="dbOptBase">数据库基础操作类</param>
        public override void Delete(DBOperateBase dbOptBase)
        {
            DBTableHelper<PingBiao_KaiBiaoTouBiao> dthelper = new DBTableHelper<PingBiao_KaiBiaoTouBiao>(dbOptBase);
            // Delete passes the entity with DBCmdType.Delete. The rows affected follow from what
            // has been recorded on it.
            dthelper.ExecuteDBCommand(this, DBCmdType.Delete);
        }
        #endregion

        #region 查询单个实体
        /// <summary>
        /// 查询单个实体
        /// </summary>
        /// <param name="dbOptBase">数据库基础操作对象</param>
        public static PingBiao_KaiBiaoTouBiao QueryOne(DBOperateBase dbOptBase,string sSqlWhere="",params DBCmdParameter[] p_lstCmdParameter)
        {
            // This entity is a temporary one. It builds the SQL text and is the object the reader
            // row is filled into, so the returned value is this same instance once the helper
            // calls the lambda.
            PingBiao_KaiBiaoTouBiao entity = new PingBiao_KaiBiaoTouBiao();
            DBTableHelper<PingBiao_KaiBiaoTouBiao> dthelper = new DBTableHelper<PingBiao_KaiBiaoTouBiao>(dbOptBase);
            // p_lstCmdParameter is used twice: InitEntitySqlCmd combines it with sSqlWhere to make
            // the command text, and the helper binds the same parameters when it runs that text.
            return dthelper.QueryTableEntity(( dataReader )=>{ return (PingBiao_KaiBiaoTouBiao)entity.FillEntity( dataReader ); }, entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
        }
        #endregion
        /// <summary>
        /// 查询列表
        /// </summary>
        /// <param name="dbOptBase">数据库基础操作对象</param>
        public static List<PingBiao_KaiBiaoTouBiao> QueryList(DBOperateBase dbOptBase, string sSqlWhere = "", params DBCmdParameter[] p_lstCmdParameter)
        {
            // This instance is used only to call InitEntitySqlCmd. No row is filled into it.
            PingBiao_KaiBiaoTouBiao entity = new PingBiao_KaiBiaoTouBiao();
            DBTableHelper<PingBiao_KaiBiaoTouBiao> dthelper = new DBTableHelper<PingBiao_KaiBiaoTouBiao>(dbOptBase);

            // The first lambda creates a new, empty entity each time it is called. The second
            // calls sender() to get an entity and fills it from the current reader row, so each
            // returned element is a separate object.
            return dthelper.QueryTableLstEntity(() => { return new PingBiao_KaiBiaoTouBiao(); }, (sender, dataReader) => { return (PingBiao_KaiBiaoTouBiao)sender().FillEntity(dataReader); }, entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
        }

        /// <summary>
        /// Adapts FillEntity to the callback shape QueryTableEntity expects, so Select can load the
        /// row into the current instance.
        /// </summary>
        private PingBiao_KaiBiaoTouBiao FillSelf(IDataReader dataReader)
        {
            return (PingBiao_KaiBiaoTouBiao)FillEntity(dataReader);
        }
    }
}
