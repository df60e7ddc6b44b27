/*
 * Maps rows of the PingBiao_BiaoDuan table to objects holding one tender section's fields, and
 * runs insert, select, update and delete through DBTableHelper. Each property setter passes its
 * column name, DbType.String and the new value to Record before storing it, while FillEntity
 * writes the backing fields straight from an IDataReader. Column names match across
 * GetTableFields, Record and FillEntity, and the ProjectName property is stored in the ProgramName
 * column. The static QueryOne and QueryList build their SQL with InitEntitySqlCmd and fill results
 * row by row through FillEntity.
 */
using Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using System;
using System.Collections.Generic;
using System.Data;

namespace Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity
{
    /// <summary>
    /// 标段信息
    /// </summary>
    public class PingBiao_BiaoDuan : BaseDBEntity
    {
        #region Constructor
        public PingBiao_BiaoDuan()
        {
            // The table name is set here so the base class and DBTableHelper know which table this
            // entity reads and writes.
            m_sTableName = "PingBiao_BiaoDuan";
        }
        #endregion

        #region Propertys

        private string _biaoDuanGuid;
        private string _biaoDuanName;
        private string _biaoDuanNo;
        private string _kaiBiaoDate;
        private string _jianSheDw;
        private string _zhaoBiaoDL;
        private string _programName;

        /// <summary>
        /// 标段信息GUID
        /// </summary>
        public string BiaoDuanGuid
        {
            get { return _biaoDuanGuid; }
            set
            {
                // Record runs before the field is assigned, so the column value is registered for
                // later commands as well as stored locally.
                Record("BiaoDuanGuid", DbType.String, value);
                _biaoDuanGuid = value;
            }
        }

        /// <summary>
        /// 标段名称
        /// </summary>
        public string BiaoDuanName
        {
            get { return _biaoDuanName; }
            set
            {
                Record("BiaoDuanName", DbType.String, value);
                _biaoDuanName = value;
            }
        }

        /// <summary>
        /// 标段编号
        /// </summary>
        public string BiaoDuanNo
        {
            get { return _biaoDuanNo; }
            set
            {
                Record("BiaoDuanNo", DbType.String, value);
                _biaoDuanNo = value;
            }
        }

        /// <summary>
        /// 开标日期
        /// </summary>
        public string KaiBiaoDate
        {
            get { return _kaiBiaoDate; }
            set
            {
                Record("KaiBiaoDate", DbType.String, value);
                _kaiBiaoDate = value;
            }
        }

        /// <summary>
        /// 建设单位
        /// </summary>
        public string JianSheDw
        {
            get { return _jianSheDw; }
            set
            {
                Record("JianSheDw", DbType.String, value);
                _jianSheDw = value;
            }
        }

        /// <summary>
        /// 招标代理机构
        /// </summary>
        public string ZhaoBiaoDL
        {
            get { return _zhaoBiaoDL; }
            set
            {
                Record("ZhaoBiaoDL", DbType.String, value);
                _zhaoBiaoDL = value;
            }
        }

        /// <summary>
        /// 项目名称
        /// </summary>
        public string ProjectName
        {
            get { return _programName; }
            set
            {
                // The column name differs from the property name, so SQL and reader lookups must
                // use ProgramName, not ProjectName.
                Record("ProgramName", DbType.String, value);
                _programName = value;
            }
        }


        #endregion

        #region Methods
        public override IBaseDBEntity FillEntity(IDataReader dataReader)
        {
            // The row identity comes from the BiaoDuanGuid column, making the section GUID the key
            // for this entity.
            _rowGuid = dataReader["BiaoDuanGuid"].ToString();
            if (dataReader["BiaoDuanGuid"] != null)
            {
                // Fields are written directly rather than through the setters, so loading a row
                // does not call Record.
                _biaoDuanGuid = dataReader["BiaoDuanGuid"].ToString();
            }
            if (dataReader["BiaoDuanName"] != null)
            {
                _biaoDuanName = dataReader["BiaoDuanName"].ToString();
            }
            if (dataReader["BiaoDuanNo"] != null)
            {
                _biaoDuanNo = dataReader["BiaoDuanNo"].ToString();
            }
            if (dataReader["KaiBiaoDate"] != null)
            {
                _kaiBiaoDate = dataReader["KaiBiaoDate"].ToString();
            }
            if (dataReader["JianSheDw"] != null)
            {
                _jianSheDw = dataReader["JianSheDw"].ToString();
            }
            if (dataReader["ZhaoBiaoDL"] != null)
            {
                _zhaoBiaoDL = dataReader["ZhaoBiaoDL"].ToString();
            }
            if (dataReader["ProgramName"] != null)
            {
                _programName = dataReader["ProgramName"].ToString();
            }
            // Marks the entity as loaded from the database once every column has been copied.
            _IsInit = true;
            return this;
        }

        /// <summary>
        /// Semicolon-separated column list in the order the columns appear in FillEntity; a new
        /// column must be added here and in FillEntity.
        /// </summary>
        protected override string GetTableFields()
        {
            return "BiaoDuanGuid;BiaoDuanName;BiaoDuanNo;KaiBiaoDate;JianSheDw;ZhaoBiaoDL;ProgramName";
        }

        public override void Insert(DBOperateBase dbOptBase)
        {
            // Insert, Update and Delete each build a fresh helper over the caller's dbOptBase and
            // differ only in the DBCmdType passed.
            new DBTableHelper<PingBiao_BiaoDuan>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Insert);
        }

        public override void Select(DBOperateBase dbOptBase)
        {
            // Needs a BiaoDuanGuid entry in dicDataCmdParameter; in this class only the
            // BiaoDuanGuid setter passes that name to Record. The empty string is passed as the
            // SQL argument, and FillSelf loads the result into this same instance.
            new DBTableHelper<PingBiao_BiaoDuan>(dbOptBase).QueryTableEntity(new DBTableHelper<PingBiao_BiaoDuan>.DBReaderEntityHandle(this.FillSelf), "", dicDataCmdParameter["BiaoDuanGuid"]);
        }

        public override void Update(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_BiaoDuan>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Update);
        }

        public override void Delete(DBOperateBase dbOptBase)
        {
            new DBTableHelper<PingBiao_BiaoDuan>(dbOptBase).ExecuteDBCommand(this, DBCmdType.Delete);
        }

        public static PingBiao_BiaoDuan QueryOne(DBOperateBase dbOptBase, string sSqlWhere = "", params DBCmdParameter[] p_lstCmdParameter)
        {
            // This one instance builds the SQL and also receives the row, so the returned object
            // is the same instance that built the command.
            var entity = new PingBiao_BiaoDuan();
            return new DBTableHelper<PingBiao_BiaoDuan>(dbOptBase).QueryTableEntity(dataReader =>
                (PingBiao_BiaoDuan)entity.FillEntity(dataReader), entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
        }

        public static List<PingBiao_BiaoDuan> QueryList(DBOperateBase dbOptBase, string sSqlWhere = "", params DBCmdParameter[] p_lstCmdParameter)
        {
            var entity = new PingBiao_BiaoDuan();
            // The factory lambda is called through sender for each row, so every row fills its own
            // new object and earlier rows are not overwritten.
            return new DBTableHelper<PingBiao_BiaoDuan>(dbOptBase).QueryTableLstEntity(() =>
            {
                return new PingBiao_BiaoDuan();
            }, (sender, dataReader) =>
            {
                return (PingBiao_BiaoDuan)sender().FillEntity(dataReader);
            }, entity.InitEntitySqlCmd(sSqlWhere, p_lstCmdParameter), p_lstCmdParameter);
        }

        /// <summary>
        /// Casts FillEntity's interface result back to this type so it fits the helper's typed
        /// reader delegate used by Select.
        /// </summary>
        private PingBiao_BiaoDuan FillSelf(IDataReader dataReader)
        {
            return (PingBiao_BiaoDuan)FillEntity(dataReader);
        }
        #endregion
    }
}
