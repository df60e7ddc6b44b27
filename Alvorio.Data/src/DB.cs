using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Alvorio.Data
{
    /// <summary>
    /// One database file and its connection (BasicDB: new DB(file, "AlvorioBZBTB", ProviderType.SQLite),
    /// then ExecuteToString / ExecuteDataView, then CloseConn). The connection opens on the first
    /// query and stays open until CloseConn; a query after CloseConn opens it again.
    /// The password is the one the maker's files are keyed with; the system libsqlite3 has no
    /// codec, so it is kept but only plain (unkeyed) files open here.
    /// </summary>
    public class DB
    {
        private readonly string m_File;
        private readonly string m_Password;
        private SqliteConnection m_Conn;

        public DB(string file, string password, ProviderType providerType)
        {
            if (providerType != ProviderType.SQLite)
                throw new NotSupportedException("Alvorio.Data: only SQLite files open here, not " + providerType);
            m_File = file;
            m_Password = password;
            ProviderType = providerType;
        }

        public ProviderType ProviderType { get; private set; }

        public IDbConnection CreateConnection()
        {
            if (m_Conn == null)
                m_Conn = new SqliteConnection("Data Source=" + m_File + ";Version=3;FailIfMissing=True");
            if (m_Conn.State != ConnectionState.Open)
                m_Conn.Open();
            return m_Conn;
        }

        public void CloseConn()
        {
            if (m_Conn != null)
            {
                m_Conn.Close();
                m_Conn.Dispose();
                m_Conn = null;
            }
        }

        private SqliteCommand Command(string sql, IP[] args)
        {
            SqliteCommand cmd = ((SqliteConnection)CreateConnection()).CreateCommand();
            cmd.CommandText = sql;
            if (args != null && args.Length > 0)
            {
                List<string> names = new List<string>();
                foreach (Match m in Regex.Matches(sql, @"[@:$][A-Za-z_][A-Za-z0-9_]*"))
                    if (!names.Contains(m.Value)) names.Add(m.Value);
                if (names.Count != args.Length)
                    throw new ArgumentException("Alvorio.Data: " + args.Length + " values for " + names.Count + " parameters in: " + sql);
                for (int i = 0; i < names.Count; i++)
                    cmd.Parameters.Add(new SqliteParameter(names[i], args[i].Value ?? DBNull.Value));
            }
            return cmd;
        }

        /// <summary>The rows of a query, as a view on a new table.</summary>
        public DataView ExecuteDataView(string sql, params IP[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
            using (SqliteDataReader reader = cmd.ExecuteReader())
            {
                DataTable dt = new DataTable();
                dt.Load(reader);
                return dt.DefaultView;
            }
        }

        /// <summary>The first column of the first row as text; "" when there is no row or it is NULL.</summary>
        public string ExecuteToString(string sql, params IP[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
            {
                object scalar = cmd.ExecuteScalar();
                return scalar == null || scalar == DBNull.Value ? "" : Convert.ToString(scalar);
            }
        }

        /// <summary>The first column of the first row as a number; 0 when there is no row or it is NULL.</summary>
        public int ExecuteToInt(string sql, params IP[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
            {
                object scalar = cmd.ExecuteScalar();
                return scalar == null || scalar == DBNull.Value ? 0 : Convert.ToInt32(scalar);
            }
        }

        /// <summary>Runs a statement and returns the number of rows it changed.</summary>
        public int ExecuteNonQuery(string sql, params IP[] args)
        {
            using (SqliteCommand cmd = Command(sql, args))
                return cmd.ExecuteNonQuery();
        }

        #region 027's credit-data tables
        // Members that 027's GetHuiYuanInfo and ZDYZiLiaoInfo call, written from their calls.

        /// <summary>The database kind (the same as ProviderType).</summary>
        public ProviderType DBProviderType
        {
            get { return ProviderType; }
        }

        /// <summary>
        /// Inserts every row of the table into the database table of that name, in one transaction;
        /// each row's values go in as parameters, in the columns the rows hold (a NULL where a value
        /// is missing). Columns the database fills itself (an auto-increment key, or an ID the rows
        /// leave empty) are left out.
        /// </summary>
        public int InsertBatch(string tableName, DataTable dt)
        {
            List<DataColumn> cols = new List<DataColumn>();
            foreach (DataColumn col in dt.Columns)
            {
                bool anyValue = false;
                foreach (DataRow row in dt.Rows)
                    if (row.RowState != DataRowState.Deleted && row[col] != DBNull.Value) { anyValue = true; break; }
                if (col.AutoIncrement)
                    continue;
                if (anyValue || !col.ColumnName.Equals("ID", StringComparison.OrdinalIgnoreCase))
                    cols.Add(col);
            }
            if (cols.Count == 0 || dt.Rows.Count == 0)
                return 0;
            List<string> names = new List<string>();
            List<string> marks = new List<string>();
            for (int i = 0; i < cols.Count; i++)
            {
                names.Add("[" + cols[i].ColumnName + "]");
                marks.Add("@p" + i);
            }
            string sql = "insert into [" + tableName + "] (" + string.Join(",", names) + ") values (" + string.Join(",", marks) + ")";
            SqliteConnection conn = (SqliteConnection)CreateConnection();
            int count = 0;
            using (SqliteTransaction tran = conn.BeginTransaction())
            {
                foreach (DataRow row in dt.Rows)
                {
                    if (row.RowState == DataRowState.Deleted)
                        continue;
                    using (SqliteCommand cmd = conn.CreateCommand())
                    {
                        cmd.Transaction = tran;
                        cmd.CommandText = sql;
                        for (int i = 0; i < cols.Count; i++)
                            cmd.Parameters.Add(new SqliteParameter("@p" + i, row[cols[i]] ?? DBNull.Value));
                        count += cmd.ExecuteNonQuery();
                    }
                }
                tran.Commit();
            }
            return count;
        }
        #endregion

        #region 024's GenTouBiaoFile
        /// <summary>A SQLite database file without a password (the work databases of the checks).</summary>
        public DB(string file)
            : this(file, "", ProviderType.SQLite)
        {
        }
        #endregion
    }
}
