using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Alvorio.ZTBIntelligentEvaluation.Entity;

namespace Alvorio.ZTBIntelligentEvaluation.DataBase
{
    /// <summary>What DBTableHelper needs of an entity (the maker's interface, missing from the first commit).</summary>
    public interface IBaseDBEntity
    {
        string TableName { get; }

        /// <summary>The key column and the row's key value, by which a row is updated or deleted.</summary>
        string KeyField { get; }
        string RowGuid { get; }

        /// <summary>The columns whose properties were set, with their values, in the order they were set.</summary>
        IList<DBCmdParameter> RecordedParameters { get; }

        IBaseDBEntity FillEntity(IDataReader dataReader);
    }

    /// <summary>
    /// The maker's base of the table entities (missing from the first commit): each property setter records
    /// its column, type and value, and the commands are built from what was recorded; rows are keyed by
    /// RowGuid.
    /// </summary>
    public abstract class BaseDBEntity : IBaseDBEntity
    {
        protected string m_sTableName;
        protected string _rowGuid;
        protected bool _IsInit;
        protected Dictionary<string, DBCmdParameter> dicDataCmdParameter = new Dictionary<string, DBCmdParameter>(StringComparer.OrdinalIgnoreCase);
        private readonly List<DBCmdParameter> recorded = new List<DBCmdParameter>();

        public string RowGuid
        {
            get { return _rowGuid; }
            set { Record("RowGuid", DbType.String, value); _rowGuid = value; }
        }

        /// <summary>True once the entity was filled from a row.</summary>
        public bool IsInit
        {
            get { return _IsInit; }
        }

        public string TableName
        {
            get { return m_sTableName; }
        }

        public IList<DBCmdParameter> RecordedParameters
        {
            get { return recorded; }
        }

        protected void Record(string fieldName, DbType dbType, object value)
        {
            DBCmdParameter p;
            if (!dicDataCmdParameter.TryGetValue(fieldName, out p))
            {
                p = new DBCmdParameter { FieldName = fieldName };
                dicDataCmdParameter[fieldName] = p;
                recorded.Add(p);
            }
            p.DbType = dbType;
            p.Value = value;
        }

        public abstract IBaseDBEntity FillEntity(IDataReader dataReader);

        /// <summary>The table's columns, separated by '|', ',' or ';'; the first is the row's key.</summary>
        protected abstract string GetTableFields();

        public abstract void Select(DBOperateBase dbOptBase);
        public abstract void Insert(DBOperateBase dbOptBase);
        public abstract void Update(DBOperateBase dbOptBase);
        public abstract void Delete(DBOperateBase dbOptBase);

        /// <summary>
        /// The select of this table's columns whose rows meet sSqlWhere (an SQL condition, may be empty) and
        /// have each parameter's column equal to its value.
        /// </summary>
        public string InitEntitySqlCmd(string sSqlWhere, params DBCmdParameter[] p_lstCmdParameter)
        {
            List<string> conditions = new List<string>();
            if (!string.IsNullOrWhiteSpace(sSqlWhere))
                conditions.Add("(" + sSqlWhere + ")");
            if (p_lstCmdParameter != null)
                conditions.AddRange(p_lstCmdParameter.Select(p => p.FieldName + "=@" + p.FieldName));
            return "select " + SelectList() + " from " + m_sTableName
                + (conditions.Count > 0 ? " where " + string.Join(" and ", conditions) : "");
        }

        /// <summary>The select of this entity's row, by the RowGuid recorded on it.</summary>
        public string GetSelectSqlCommand()
        {
            return InitEntitySqlCmd("", dicDataCmdParameter["RowGuid"]);
        }

        /// <summary>The key column, whose value is RowGuid: the first of the table's columns.</summary>
        public string KeyField
        {
            get { return Fields()[0]; }
        }

        private string SelectList()
        {
            return string.Join(",", Fields());
        }

        private string[] Fields()
        {
            return GetTableFields().Split(new[] { '|', ',', ';' }, StringSplitOptions.RemoveEmptyEntries).Select(f => f.Trim()).ToArray();
        }
    }
}
