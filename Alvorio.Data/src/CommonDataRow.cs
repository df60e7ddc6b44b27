using System;
using System.Collections.Generic;
using System.Data;

namespace Alvorio.Data
{
    /// <summary>
    /// A field of a table and its value: the key a CommonDataRow finds its row by (written for the
    /// build: 027's ZDYZiLiaoInfo sets R_KeyField.FieldValue to the row's ID; 024 builds one as
    /// new DataField("ID", typeof(String), 1)).
    /// </summary>
    public class DataField
    {
        public DataField(string fieldName, Type fieldType, object fieldValue)
        {
            FieldName = fieldName;
            FieldType = fieldType;
            FieldValue = fieldValue;
        }

        public string FieldName { get; set; }
        public Type FieldType { get; set; }
        public object FieldValue { get; set; }
    }

    /// <summary>
    /// One row of a table, found by its key field (written for the build from 027's ZDYZiLiaoInfo,
    /// which gets one from ProjectFileInfo.GetCommonDataRow(table), sets R_KeyField.FieldValue,
    /// calls Init, reads and sets columns by name and writes the changes back with Update).
    /// </summary>
    public class CommonDataRow
    {
        private readonly DB m_DB;
        private readonly string m_Table;
        private DataRow m_Row;
        private readonly Dictionary<string, object> m_Changes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public CommonDataRow(DB db, string tableName, DataField keyField)
        {
            m_DB = db;
            m_Table = tableName;
            R_KeyField = keyField;
        }

        /// <summary>The key field and the value of the row's key.</summary>
        public DataField R_KeyField { get; private set; }

        /// <summary>Reads the row whose key has R_KeyField's value (no row: every column reads null).</summary>
        public void Init()
        {
            m_Changes.Clear();
            DataView dv = m_DB.ExecuteDataView("select * from [" + m_Table + "] where [" + R_KeyField.FieldName + "]=@key",
                new P<object>(R_KeyField.FieldValue));
            m_Row = dv.Count > 0 ? dv[0].Row : null;
        }

        /// <summary>A column's value (null when it is NULL or there is no row); setting one marks it for Update.</summary>
        public object this[string fieldName]
        {
            get
            {
                if (m_Changes.ContainsKey(fieldName))
                    return m_Changes[fieldName];
                if (m_Row == null || !m_Row.Table.Columns.Contains(fieldName) || m_Row[fieldName] == DBNull.Value)
                    return null;
                return m_Row[fieldName];
            }
            set { m_Changes[fieldName] = value; }
        }

        /// <summary>Writes the columns set since Init to the row, as parameters.</summary>
        public int Update()
        {
            if (m_Changes.Count == 0)
                return 0;
            List<string> sets = new List<string>();
            List<IP> args = new List<IP>();
            int i = 0;
            foreach (KeyValuePair<string, object> pair in m_Changes)
            {
                sets.Add("[" + pair.Key + "]=@v" + i++);
                args.Add(new P<object>(pair.Value));
            }
            args.Add(new P<object>(R_KeyField.FieldValue));
            int n = m_DB.ExecuteNonQuery("update [" + m_Table + "] set " + string.Join(",", sets) + " where [" + R_KeyField.FieldName + "]=@key", args.ToArray());
            Init();
            return n;
        }

        #region 024's region project
        // Members that 024's ProjectFileInfo calls, written from its calls: it makes a new row of a
        // project table on an open connection (GetCommonDataRow(table[, keyField], db, conn)), sets
        // its columns by name and writes it with Insert.

        private readonly System.Data.Common.DbConnection m_Conn;

        /// <summary>A new row of the table, written on the open connection by Insert; keyField names the column that tells its rows apart.</summary>
        public CommonDataRow(System.Data.Common.DbConnection conn, string tableName, string keyField)
        {
            m_Conn = conn;
            m_Table = tableName;
            R_KeyField = new DataField(keyField, typeof(string), null);
        }

        /// <summary>Inserts the row: the columns set, as parameters.</summary>
        public int Insert()
        {
            List<string> names = new List<string>();
            List<string> marks = new List<string>();
            using (System.Data.Common.DbCommand cmd = m_Conn.CreateCommand())
            {
                int i = 0;
                foreach (KeyValuePair<string, object> pair in m_Changes)
                {
                    names.Add("[" + pair.Key + "]");
                    marks.Add("@v" + i);
                    System.Data.Common.DbParameter p = cmd.CreateParameter();
                    p.ParameterName = "@v" + i++;
                    p.Value = pair.Value ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
                cmd.CommandText = "insert into [" + m_Table + "] (" + string.Join(",", names) + ") values (" + string.Join(",", marks) + ")";
                return cmd.ExecuteNonQuery();
            }
        }
        #endregion
    }
}
