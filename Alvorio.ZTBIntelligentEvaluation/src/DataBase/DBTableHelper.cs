using System.Collections.Generic;
using System.Data;
using System.Linq;
using Alvorio.ZTBIntelligentEvaluation.Entity;

namespace Alvorio.ZTBIntelligentEvaluation.DataBase
{
    /// <summary>
    /// The maker's table access for one entity type (missing from the first commit): queries fill entities
    /// through the caller's handles, and entity commands are built from the entity's recorded columns.
    /// </summary>
    public class DBTableHelper<T> where T : BaseDBEntity, new()
    {
        public delegate T DBReaderEntityHandle(IDataReader dataReader);
        public delegate T CreateEntityHandle();
        public delegate T DBReaderListEntityHandle(CreateEntityHandle sender, IDataReader dataReader);

        private readonly DBOperateBase dbOptBase;

        public DBTableHelper(DBOperateBase dbOptBase)
        {
            this.dbOptBase = dbOptBase;
        }

        /// <summary>
        /// The entity the handle fills from the first row, or null when there is none. An empty sql selects
        /// by the parameters; with no parameters, those recorded on the entity the handle fills are bound.
        /// </summary>
        public T QueryTableEntity(DBReaderEntityHandle handle, string sql, params DBCmdParameter[] parameters)
        {
            if (string.IsNullOrEmpty(sql))
                sql = new T().InitEntitySqlCmd("", parameters);
            parameters = Bind(handle.Target, parameters, sql);
            using (IDataReader reader = dbOptBase.ExecuteReader(sql, parameters))
            {
                return reader.Read() ? handle(reader) : null;
            }
        }

        /// <summary>One entity per row, each made by create and filled by handle.</summary>
        public List<T> QueryTableLstEntity(CreateEntityHandle create, DBReaderListEntityHandle handle, string sql, params DBCmdParameter[] parameters)
        {
            List<T> entities = new List<T>();
            using (IDataReader reader = dbOptBase.ExecuteReader(sql, parameters))
            {
                while (reader.Read())
                    entities.Add(handle(create, reader));
            }
            return entities;
        }

        /// <summary>
        /// Inserts the recorded columns, updates them on the row whose key column holds the entity's
        /// RowGuid, or deletes that row.
        /// </summary>
        public int ExecuteDBCommand(IBaseDBEntity entity, DBCmdType cmdType)
        {
            IList<DBCmdParameter> recorded = entity.RecordedParameters;
            DBCmdParameter key = new DBCmdParameter { FieldName = "Key_" + entity.KeyField, DbType = DbType.String, Value = entity.RowGuid };
            string where = " where " + entity.KeyField + "=@" + key.FieldName;
            switch (cmdType)
            {
                case DBCmdType.Insert:
                    return dbOptBase.ExecuteNonQuery("insert into " + entity.TableName + " (" + string.Join(",", recorded.Select(p => p.FieldName))
                        + ") values (" + string.Join(",", recorded.Select(p => "@" + p.FieldName)) + ")", recorded.ToArray());
                case DBCmdType.Update:
                    List<DBCmdParameter> set = recorded.Where(p => !string.Equals(p.FieldName, entity.KeyField, System.StringComparison.OrdinalIgnoreCase)).ToList();
                    if (set.Count == 0)
                        return 0;
                    return dbOptBase.ExecuteNonQuery("update " + entity.TableName + " set " + string.Join(",", set.Select(p => p.FieldName + "=@" + p.FieldName)) + where,
                        set.Concat(new[] { key }).ToArray());
                default:
                    return dbOptBase.ExecuteNonQuery("delete from " + entity.TableName + where, key);
            }
        }

        private static DBCmdParameter[] Bind(object target, DBCmdParameter[] parameters, string sql)
        {
            if ((parameters == null || parameters.Length == 0) && target is IBaseDBEntity entity)
                return entity.RecordedParameters.Where(p => sql.IndexOf("@" + p.FieldName, System.StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
            return parameters;
        }
    }
}
