using System;
using System.Data;
using System.Linq;
using Mono.Data.Sqlite;

namespace Alvorio.QB.QingBiaoCommon
{
    /// <summary>
    /// The maker's DataTable-to-SQLite copier (missing from the first commit), as OldQingBiaoDataHelper
    /// .DataTableToDB uses it: the table's rows go into the database's table of the given name, made with
    /// the table's columns when it is not there, in one transaction; values are parameters.
    /// </summary>
    public class DTableToSqlLite
    {
        private readonly DataTable table;
        private readonly string tableName;

        public DTableToSqlLite(DataTable table, string tableName)
        {
            this.table = table;
            this.tableName = tableName;
        }

        /// <summary>Appends the rows of dt to the table in the SQLite database at dbPath.</summary>
        public void ImportToSqliteBatch(DataTable dt, string dbPath)
        {
            string columns = string.Join(",", dt.Columns.Cast<DataColumn>().Select(c => Quote(c.ColumnName)));
            using (SqliteConnection conn = new SqliteConnection("Data Source=" + dbPath))
            {
                conn.Open();
                using (SqliteTransaction transaction = conn.BeginTransaction())
                {
                    using (SqliteCommand create = new SqliteCommand("CREATE TABLE IF NOT EXISTS " + Quote(tableName) + " (" + columns + ")", conn, transaction))
                    {
                        create.ExecuteNonQuery();
                    }
                    string values = string.Join(",", dt.Columns.Cast<DataColumn>().Select((c, i) => "@p" + i));
                    using (SqliteCommand insert = new SqliteCommand("INSERT INTO " + Quote(tableName) + " (" + columns + ") VALUES (" + values + ")", conn, transaction))
                    {
                        for (int i = 0; i < dt.Columns.Count; i++)
                        {
                            insert.Parameters.Add(new SqliteParameter("@p" + i));
                        }
                        foreach (DataRow row in dt.Rows)
                        {
                            for (int i = 0; i < dt.Columns.Count; i++)
                            {
                                insert.Parameters[i].Value = row[i] ?? DBNull.Value;
                            }
                            insert.ExecuteNonQuery();
                        }
                    }
                    transaction.Commit();
                }
            }
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
