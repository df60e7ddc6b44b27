using System.Data;
using System.Data.Common;
using Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace;
using Alvorio.ZTBIntelligentEvaluation.Common.DbStore;
using Alvorio.ZTBIntelligentEvaluation.Entity;

namespace Alvorio.ZTBIntelligentEvaluation.DataBase
{
    /// <summary>
    /// The maker's database access object (missing from the first commit): one connection to the evaluation
    /// database, opened for each command and closed after it.
    /// </summary>
    public class DBOperateBase
    {
        private readonly DbProviderFactory factory;
        private readonly DbConnection connection;

        public DBOperateBase(string connectionString, ProviderType providerType)
        {
            factory = ProviderFactories.Get(providerType);
            connection = factory.CreateConnection();
            connection.ConnectionString = providerType == ProviderType.Sqlite ? ProviderFactories.NormalizeSqlite(connectionString) : connectionString;
        }

        /// <summary>The shared connection; callers that open it close it with CloseConn.</summary>
        public DbConnection Connection
        {
            get { return connection; }
        }

        public void CloseConn()
        {
            if (connection.State != ConnectionState.Closed)
                connection.Close();
        }

        public int ExecuteNonQuery(string sql, params DBCmdParameter[] parameters)
        {
            using (DbCommand cmd = CreateCommand(sql, parameters))
            {
                try
                {
                    Open();
                    return cmd.ExecuteNonQuery();
                }
                finally
                {
                    CloseConn();
                }
            }
        }

        public DataView ExecuteDataView(string sql, params DBCmdParameter[] parameters)
        {
            DataTable table = new DataTable();
            using (DbCommand cmd = CreateCommand(sql, parameters))
            {
                try
                {
                    Open();
                    using (DbDataReader reader = cmd.ExecuteReader())
                        table.Load(reader);
                }
                finally
                {
                    CloseConn();
                }
            }
            return table.DefaultView;
        }

        /// <summary>A reader over the command's rows; disposing it closes the connection.</summary>
        public IDataReader ExecuteReader(string sql, params DBCmdParameter[] parameters)
        {
            DbCommand cmd = CreateCommand(sql, parameters);
            Open();
            return cmd.ExecuteReader(CommandBehavior.CloseConnection);
        }

        private void Open()
        {
            if (connection.State != ConnectionState.Open)
                connection.Open();
        }

        private DbCommand CreateCommand(string sql, DBCmdParameter[] parameters)
        {
            DbCommand cmd = connection.CreateCommand();
            cmd.CommandText = sql;
            if (parameters != null)
            {
                foreach (DBCmdParameter p in parameters)
                {
                    DbParameter dp = cmd.CreateParameter();
                    dp.ParameterName = "@" + p.FieldName;
                    dp.DbType = p.DbType;
                    dp.Value = p.Value ?? System.DBNull.Value;
                    cmd.Parameters.Add(dp);
                }
            }
            return cmd;
        }
    }
}
