using System;
using System.Data.Common;
using System.IO;
using Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace;

namespace Alvorio.ZTBIntelligentEvaluation.Common.DbStore
{
    /// <summary>
    /// Where a DBOperateBase gets its ADO.NET provider (the maker's store layer, missing from the first
    /// commit). SQLite is Mono.Data.Sqlite over the system's libsqlite3.
    /// </summary>
    public static class ProviderFactories
    {
        public static DbProviderFactory Get(ProviderType type)
        {
            switch (type)
            {
                case ProviderType.Sqlite:
                    return Mono.Data.Sqlite.SqliteFactory.Instance;
                default:
                    throw new NotSupportedException(type.ToString());
            }
        }

        /// <summary>
        /// The connection string with its data source in the form the native SQLite library opens: the
        /// code builds paths with backslashes, which on a Unix file system are separators only to the
        /// managed file API.
        /// </summary>
        public static string NormalizeSqlite(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder { ConnectionString = connectionString };
            if (Path.DirectorySeparatorChar == '/' && builder.ContainsKey("Data Source"))
            {
                builder["Data Source"] = ((string)builder["Data Source"]).Replace('\\', '/');
            }
            return builder.ConnectionString;
        }
    }
}
