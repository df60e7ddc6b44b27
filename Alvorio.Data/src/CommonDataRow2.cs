using System;
using System.Data;
using System.Reflection;

namespace Alvorio.Data
{
    /// <summary>
    /// One row of a table read into an entity (written for the build: 024's ProjectFileInfo reads the
    /// project's ProjectInfor row as ProjectDB2&lt;ProjectInfor&gt;.GetCommonDataRow(table, key), Init,
    /// POCO_Entity; the first commit holds no copy): each public settable property of T takes the
    /// column of its name, converted to the property's type (NULL and missing columns leave it unset).
    /// </summary>
    public class CommonDataRow2<T> where T : new()
    {
        private readonly DB m_DB;
        private readonly string m_Table;

        public CommonDataRow2(DB db, string tableName, DataField keyField)
        {
            m_DB = db;
            m_Table = tableName;
            R_KeyField = keyField;
        }

        public DataField R_KeyField { get; private set; }

        /// <summary>The row read by Init (a new T when there is none).</summary>
        public T POCO_Entity { get; private set; }

        /// <summary>Reads the row whose key has R_KeyField's value into POCO_Entity.</summary>
        public void Init()
        {
            DataView dv;
            try
            {
                dv = m_DB.ExecuteDataView("select * from [" + m_Table + "] where [" + R_KeyField.FieldName + "]=@key", new P<object>(R_KeyField.FieldValue));
            }
            finally
            {
                m_DB.CloseConn();
            }
            T entity = new T();
            if (dv.Count > 0)
            {
                DataRow row = dv[0].Row;
                foreach (PropertyInfo prop in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (!prop.CanWrite || !row.Table.Columns.Contains(prop.Name) || row[prop.Name] == DBNull.Value)
                        continue;
                    object value = row[prop.Name];
                    Type type = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                    prop.SetValue(entity, type == typeof(string) ? Convert.ToString(value) : Convert.ChangeType(value, type), null);
                }
            }
            POCO_Entity = entity;
        }
    }
}
