// Stand-in for Microsoft.Practices.EnterpriseLibrary.Data (Enterprise Library Data Access Application Block),
// which is not served: only the members that 007, 008 and 024 call, over plain ADO.NET.
using System;
using System.Data;
using System.Data.Common;
using System.IO;

namespace Microsoft.Practices.EnterpriseLibrary.Data
{
    /// <summary>A database reached through one ADO.NET provider and one connection string.</summary>
    public class Database
    {
        private readonly DbProviderFactory factory;

        public Database(string connectionString, DbProviderFactory factory)
        {
            this.factory = factory;
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; private set; }

        /// <summary>A new, closed connection to the database.</summary>
        public DbConnection CreateConnection()
        {
            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = ConnectionString;
            return conn;
        }

        /// <summary>A text command, with no connection yet.</summary>
        public DbCommand GetSqlStringCommand(string query)
        {
            DbCommand cmd = factory.CreateCommand();
            cmd.CommandType = CommandType.Text;
            cmd.CommandText = query;
            return cmd;
        }

        /// <summary>The command's rows as a view; runs on a connection of its own.</summary>
        public DataView ExecuteDataView(DbCommand command)
        {
            DataTable table = new DataTable();
            Run(command, c =>
            {
                using (DbDataReader reader = c.ExecuteReader())
                    table.Load(reader);
                return null;
            });
            return table.DefaultView;
        }

        /// <summary>The first column of the command's first row; runs on a connection of its own.</summary>
        public object ExecuteScalar(DbCommand command)
        {
            return Run(command, c => c.ExecuteScalar());
        }

        private object Run(DbCommand command, Func<DbCommand, object> action)
        {
            using (DbConnection conn = CreateConnection())
            {
                conn.Open();
                command.Connection = conn;
                try
                {
                    return action(command);
                }
                finally
                {
                    command.Connection = null;
                }
            }
        }
    }

    /// <summary>Makes a Database from a connection string and a provider's invariant name.</summary>
    public static class DatabaseFactory
    {
        /// <summary>
        /// "System.Data.SQLite" and "SQLiteProviderNew" name SQLite (Mono.Data.Sqlite over the system's
        /// libsqlite3), "System.Data.SqlClient" SQL Server, "System.Data.OleDb" OLE DB; other names are
        /// looked up among the machine's registered providers.
        /// </summary>
        public static Database CreateDatabase(string connectionString, string providerName)
        {
            switch (providerName)
            {
                case "System.Data.SQLite":
                case "SQLiteProviderNew":
                    return new Database(NormalizeSqlite(connectionString), Mono.Data.Sqlite.SqliteFactory.Instance);
                case "System.Data.SqlClient":
                    return new Sql.SqlDatabase(connectionString);
                case "System.Data.OleDb":
                    return new Database(connectionString, System.Data.OleDb.OleDbFactory.Instance);
                default:
                    return new Database(connectionString, DbProviderFactories.GetFactory(providerName));
            }
        }

        /// <summary>
        /// The code builds file paths with backslashes, which on a Unix file system are separators only to
        /// the managed file API, not to the native SQLite library.
        /// </summary>
        private static string NormalizeSqlite(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            if (Path.DirectorySeparatorChar == '/' && builder.ContainsKey("Data Source"))
                builder["Data Source"] = ((string)builder["Data Source"]).Replace('\\', '/');
            return builder.ConnectionString;
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Data.Sql
{
    /// <summary>A SQL Server database.</summary>
    public class SqlDatabase : Database
    {
        public SqlDatabase(string connectionString)
            : base(connectionString, System.Data.SqlClient.SqlClientFactory.Instance)
        {
        }
    }
}
