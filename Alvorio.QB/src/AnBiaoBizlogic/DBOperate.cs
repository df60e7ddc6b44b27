using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using Alvorio.QB.ZLGLEntity;
using Mono.Data.Sqlite;

namespace Alvorio.QB.AnBiaoBizlogic
{
    /// <summary>
    /// The maker's reader of the 暗标 results (missing from the first commit): the check-point errors the
    /// engine recorded in the work database, one row of table CheckPointError each, whose columns are
    /// named after CheckPointError's properties.
    /// </summary>
    public class DBOperate
    {
        private readonly string dbPath;

        public DBOperate(string dbPath)
        {
            this.dbPath = dbPath;
        }

        /// <summary>The recorded errors of one check point type (CheckPointType), in the order recorded.</summary>
        public List<CheckPointError> GetErrorInfo(string checkType)
        {
            return GetShowErrorInfo().FindAll(e => e.CheckPointType == checkType);
        }

        /// <summary>Every recorded error, in the order recorded; a database without the table throws.</summary>
        public List<CheckPointError> GetShowErrorInfo()
        {
            List<CheckPointError> errors = new List<CheckPointError>();
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                using (SqliteCommand cmd = new SqliteCommand("SELECT * FROM CheckPointError ORDER BY rowid", conn))
                using (IDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        CheckPointError error = new CheckPointError();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            PropertyInfo property = typeof(CheckPointError).GetProperty(reader.GetName(i));
                            if (property != null && !reader.IsDBNull(i))
                                property.SetValue(error, Convert.ToString(reader.GetValue(i)), null);
                        }
                        errors.Add(error);
                    }
                }
            }
            return errors;
        }
    }
}
