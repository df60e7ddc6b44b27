/*
 * Wraps a single open database connection, chosen by provider type (SQL Server client, Oracle
 * client or OLE DB for Access), and runs raw SQL text through it. The constructor opens only the
 * connection that matches the type, and later calls reuse it, so the object must be built before
 * any query and CloseConn should be called when work is finished. The public ExecuteDataView,
 * ExecuteToInt, ExecuteToString and ExecuteNonQuery methods switch on DBProviderType and forward
 * to the provider-specific internal methods. Schema and table-listing helpers build catalog
 * queries as text, passing quoted values through SQL_Encode.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.OracleClient;
using System.Data.SqlClient;

namespace GalneNix.Bizlogic
{
    /// <summary>
    /// 数据库类
    /// </summary>
    public class DB
    {
        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="_ConnectionString">连接字符串</param>
        /// <param name="_ProviderType">数据提供者类型</param>
        public DB(String _ConnectionString, ProviderType _ProviderType)
        {
            // Kept so GetTableSchema_Oracle can build a second, independent connection from the
            // same string.
            this.ConnectionString = _ConnectionString;
            this.DBProviderType = _ProviderType;

            // Only the field for the chosen provider is created and opened; the other two stay
            // null, so callers must use only the methods of the family that matches
            // DBProviderType. Open throws if the connection string is invalid, and the constructor
            // then fails.
            switch (DBProviderType)
            {
                case ProviderType.SqlClient:
                    connection_sql = new System.Data.SqlClient.SqlConnection(_ConnectionString);
                    connection_sql.Open();
                    break;
                case ProviderType.OracleClient:
                    connection_oracle = new System.Data.OracleClient.OracleConnection(_ConnectionString);
                    connection_oracle.Open();
                    break;
                case ProviderType.Access2007:
                    connection_oledb = new System.Data.OleDb.OleDbConnection(_ConnectionString);
                    connection_oledb.Open();
                    break;

            }
        }
        #endregion

        #region 公共属性
        /// <summary>
        /// ConnectionString 
        /// </summary>
        public String ConnectionString
        {
            get;
            set;
        }
        /// <summary>
        /// 数据库的类型
        /// </summary>
        public ProviderType DBProviderType
        {
            get;
            set;
        }
        #endregion

        #region 公共字段
        /// <summary>
        /// After construction this stays open for the object's lifetime. It is public, unlike the
        /// Oracle and SQL fields, so callers can reach the Access connection directly.
        /// </summary>
        public System.Data.OleDb.OleDbConnection connection_oledb;
        private System.Data.OracleClient.OracleConnection connection_oracle;
        private System.Data.SqlClient.SqlConnection connection_sql;
        #endregion

        #region 公共方法

        #region Access
        /// <summary>
        /// 非查询操作
        /// </summary>
        /// <param name="SQLString"></param>
        /// <returns></returns>
        internal int ExecuteNoQuery_Access(string SQLString)
        {
            // The using block disposes the command after the call, while the shared connection
            // stays open for later calls.
            using (OleDbCommand cmd = new OleDbCommand(SQLString, this.connection_oledb))
            {
                try
                {
                    int rows = cmd.ExecuteNonQuery();
                    return rows;
                }
                catch (OleDbException ex)
                {
                    // Rewraps the error as a plain Exception that carries only the message, so
                    // callers catch Exception rather than OleDbException, and the provider's error
                    // collection is not carried over.
                    throw (new Exception(ex.Message));
                }
            }
        }

        /// <summary>
        /// Fills a new DataSet into a table named "ds". Because the DataSet starts empty, Tables[0]
        /// is that filled table, and its default view is returned.
        /// </summary>
        internal DataView ExecuteDataView_Access(string strSql)
        {
            DataSet ds = new DataSet();
            try
            {
                System.Data.OleDb.OleDbDataAdapter odda = new OleDbDataAdapter(strSql, connection_oledb);
                odda.Fill(ds, "ds");
            }
            catch (System.Data.OleDb.OleDbException E)
            {
                throw new Exception(E.Message);
            }
            return ds.Tables[0].DefaultView;
        }
        internal int ExecuteToInt_Access(string strSql)
        {
            OleDbCommand MyOleDbCommand = new OleDbCommand(strSql, connection_oledb);
            try
            {
                // Convert.ToInt32 turns a null scalar (no rows returned) into 0 and a numeric
                // string such as "42" into 42. A DBNull column value raises InvalidCastException,
                // and non-numeric text raises FormatException; neither is caught here, because
                // only OleDbException is.
                int intReturnValue = System.Convert.ToInt32(MyOleDbCommand.ExecuteScalar());
                return intReturnValue;
            }
            catch (System.Data.OleDb.OleDbException E)
            {
                throw new Exception(E.Message);
            }
        }
        internal string ExecuteToString_Access(string strSql)
        {
            OleDbCommand MyOleDbCommand = new OleDbCommand(strSql, connection_oledb);
            try
            {
                // Convert.ToString yields String.Empty both when no row comes back (null) and when
                // the value is DBNull, so callers cannot tell those cases apart.
                string strReturnValue = System.Convert.ToString(MyOleDbCommand.ExecuteScalar());
                return strReturnValue;
            }
            catch (System.Data.OleDb.OleDbException E)
            {
                throw new Exception(E.Message);
            }
        }
        #endregion

        #region Oracle
        /// <summary>
        /// Unlike the Access methods, the Oracle methods let provider exceptions pass through
        /// unchanged. Fill leaves the already open connection open.
        /// </summary>
        internal DataView ExecuteDataView_Oracle(string strSql)
        {
            OracleDataAdapter readmdaOa = new OracleDataAdapter(strSql, this.connection_oracle);
            DataTable dtblitem = new DataTable("ORA");
            readmdaOa.Fill(dtblitem);
            return dtblitem.DefaultView;
        }

        internal int ExecuteToInt_Oracle(string strSql)
        {
            OracleCommand MyOracleCommand = new OracleCommand(strSql, this.connection_oracle);
            // The same conversion rules apply as in the Access version: no rows gives 0, and a
            // DBNull value throws.
            int intReturnValue = System.Convert.ToInt32(MyOracleCommand.ExecuteScalar());
            return intReturnValue;
        }
        internal string ExecuteToString_Oracle(string strSql)
        {
            OracleCommand MyOracleCommand = new OracleCommand(strSql, this.connection_oracle);
            string strReturnValue = System.Convert.ToString(MyOracleCommand.ExecuteScalar());
            return strReturnValue;
        }

        /// <summary>
        /// A null trans runs the statement outside any transaction. A non-null one must have been
        /// begun on connection_oracle, and the caller remains responsible for committing or rolling
        /// it back.
        /// </summary>
        internal void Execute_Trans_Oracle(string strSql,OracleTransaction trans)
        {
            OracleCommand Command = new OracleCommand();
            Command.Connection = this.connection_oracle;
            Command.CommandText= strSql;
            if (trans != null)
            {
                Command.Transaction = trans;
            }
            Command.ExecuteNonQuery();

        }
        #endregion

        #region SQL
        /// <summary>
        /// Same contract as the Oracle version. While a local transaction is pending on the
        /// connection, SqlClient refuses commands whose Transaction property is unset, so trans
        /// must then be supplied.
        /// </summary>
        internal void Execute_Trans_SQL(string strSql, System.Data.SqlClient.SqlTransaction trans)
        {
            System.Data.SqlClient.SqlCommand Command = new System.Data.SqlClient.SqlCommand();
            Command.Connection = this.connection_sql;
            Command.CommandText = strSql;
            if (trans != null)
            {
                Command.Transaction = trans;
            }
            Command.ExecuteNonQuery();
        }

        internal DataView ExecuteDataView_SQL(string strSql)
        {
            System.Data.SqlClient.SqlDataAdapter readmdaOa = new SqlDataAdapter(strSql, this.connection_sql);
            // 600 seconds (ten minutes) replaces the default 30-second command timeout. Only this
            // SQL DataView path gets it; the scalar and non-query SQL calls keep the default.
            readmdaOa.SelectCommand.CommandTimeout = 600;
            DataTable dtblitem = new DataTable();
            readmdaOa.Fill(dtblitem);
            return dtblitem.DefaultView;
        }
        internal int ExecuteToInt_SQL(string strSql)
        {

            System.Data.SqlClient.SqlCommand MyOleDbCommand = new System.Data.SqlClient.SqlCommand(strSql, this.connection_sql);
            // Follows the same conversion rules as the other ExecuteToInt variants.
            int intReturnValue = System.Convert.ToInt32(MyOleDbCommand.ExecuteScalar());
            return intReturnValue;
        }
        internal string ExecuteToString_SQL(string strSql)
        {

            System.Data.SqlClient.SqlCommand MyOleDbCommand = new System.Data.SqlClient.SqlCommand(strSql, this.connection_sql);
            string strReturnValue = System.Convert.ToString(MyOleDbCommand.ExecuteScalar());
            return strReturnValue;
        }
        #endregion

        #region 共用处理
        /// <summary>
        /// An undefined DBProviderType value, reachable only through a cast because the enum has
        /// three members, returns null instead of throwing.
        /// </summary>
        public System.Data.DataView ExecuteDataView(string strSql)
        {
            switch (DBProviderType)
            {
                case ProviderType.SqlClient:
                    return this.ExecuteDataView_SQL(strSql);
                case ProviderType.OracleClient:
                    return this.ExecuteDataView_Oracle(strSql);
                case ProviderType.Access2007:
                    return this.ExecuteDataView_Access(strSql);
                default:
                    return null;
            }
        }

        /// <summary>
        /// The default case returns 0, which looks the same as a real zero result.
        /// </summary>
        public int ExecuteToInt(string strSql)
        {
            switch (DBProviderType)
            {
                case ProviderType.SqlClient:
                    return this.ExecuteToInt_SQL(strSql);
                case ProviderType.OracleClient:
                    return this.ExecuteToInt_Oracle(strSql);
                case ProviderType.Access2007:
                    return this.ExecuteToInt_Access(strSql);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// The default case returns null, whereas an empty result from a real query comes back as
        /// String.Empty.
        /// </summary>
        public string ExecuteToString(string strSql)
        {
            switch (DBProviderType)
            {
                case ProviderType.SqlClient:
                    return this.ExecuteToString_SQL(strSql);
                case ProviderType.OracleClient:
                    return this.ExecuteToString_Oracle(strSql);
                case ProviderType.Access2007:
                    return this.ExecuteToString_Access(strSql);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Row counts are discarded for every provider. The Access branch rewraps OleDbException,
        /// while the SQL and Oracle branches let provider exceptions through. None of these
        /// commands is attached to a transaction.
        /// </summary>
        public void ExecuteNonQuery(string strSql)
        {
            switch (DBProviderType)
            {
                case ProviderType.SqlClient:
                    System.Data.SqlClient.SqlCommand MySqlCommand = new System.Data.SqlClient.SqlCommand(strSql, this.connection_sql);
                    MySqlCommand.ExecuteNonQuery();
                    break;
                case ProviderType.OracleClient:
                    System.Data.OracleClient.OracleCommand MyOracleCommand = new System.Data.OracleClient.OracleCommand(strSql, this.connection_oracle);
                    MyOracleCommand.ExecuteNonQuery();
                    break;
                case ProviderType.Access2007:
                    this.ExecuteNoQuery_Access(strSql);
                    break;
            }
        }
        #endregion

        #region SQL
        /// <summary>
        /// Nested inside DB, so callers refer to it as DB.ProviderType.
        /// </summary>
        public enum ProviderType
        {
            SqlClient, OracleClient, Access2007
        }
        #endregion
        #region 取表结构
        public System.Data.DataView GetTableSchema_SQL(string strTableName)
        {
            // Reads per-column metadata from syscolumns joined to systypes, ordered by column
            // position. OBJECT_ID returns NULL for an unknown name, which gives an empty view. A
            // null name is treated as empty, and quotes are doubled, so O'Brien becomes O''Brien
            // inside the literal.
            string  strSql = "	SELECT syscolumns.name as ColumnName, systypes.name AS DataType, syscolumns.length as ColumnLength," +
                                "syscolumns.isnullable as AllowNull,syscolumns.xprec,syscolumns.xscale " +
                                "FROM syscolumns INNER JOIN systypes ON syscolumns.xusertype = systypes.xusertype " +
                                "WHERE syscolumns.id = OBJECT_ID('" + SQL_Encode(strTableName ?? "") + "') ORDER BY syscolumns.colid";
            return this.ExecuteDataView_SQL(strSql);
        }

        public System.Data.DataView GetTableSchema_Sybase(string strTableName)
        {

            return null;
        }
        public System.Data.DataView GetTableSchema_Access(string strTableName)
        {
            // The OLE DB Columns restriction array is ordered catalog, schema, table, column, so
            // only the table name filters the result; a null name returns the columns of every
            // table.
            return this.connection_oledb.GetOleDbSchemaTable(System.Data.OleDb.OleDbSchemaGuid.Columns, new object[] { null, null, strTableName, null }).DefaultView;
        }

        public System.Data.DataView GetTableSchema_Oracle(string strLoginID,string strTableName)
        {
            // The "where 1=1" clause lets each optional filter be appended with a leading "and",
            // whichever filters apply.
            string strSql = "select TABLE_NAME,COLUMN_NAME as ColumnName,DATA_LENGTH as ColumnLength,DATA_TYPE as DataType,DATA_SCALE as ColumnScale,DATA_PRECISION,NULLABLE,COLUMN_ID from ALL_TAB_COLUMNS where 1=1 ";
            // An empty string skips the OWNER filter. Null is not equal to "", so it still adds
            // the filter, encoded as an empty literal.
            if (strLoginID != "")
            {
                strSql += " and OWNER='" + SQL_Encode(strLoginID ?? "") + "'";
            }
            if (strTableName != "")
            {
                strSql += " and TABLE_NAME='" + SQL_Encode(strTableName ?? "") + "'";
            }
            // Queries through a new connection built from ConnectionString rather than through
            // connection_oracle. Fill opens that closed connection for the call and closes it
            // again afterwards.
            System.Data.OracleClient.OracleConnection m_Connection = new System.Data.OracleClient.OracleConnection(ConnectionString);
            System.Data.OracleClient.OracleDataAdapter readmdaSource = new System.Data.OracleClient.OracleDataAdapter(strSql, m_Connection);
            System.Data.DataTable dtblSource = new DataTable("ORA");
            readmdaSource.Fill(dtblSource);
            return dtblSource.DefaultView;
        }

        #endregion

        #region 列出当前数据库中的表
        public System.Data.DataView ListAllTables_SQL(string strConnctionString)
        {

            // xtype 'U' and 'V' in sysobjects mark user tables and views respectively.
            return ExecuteDataView_SQL("select name,id from sysobjects where xtype='u' or xtype='V'  and status>=0 order by name");
        }
        public System.Data.DataView ListAllTables_Oracle(string strConnectionString,string OWNER)
        {
            // Builds a union of tables and views, either for one owner or, when OWNER is empty,
            // for every visible owner. UNION also drops duplicate (OWNER, name) rows, and the
            // outer select orders the combined set by name.
            string strSql = "select * from (select OWNER,TABLE_NAME as name from ALL_TABLES where 1=1 ";
            if (OWNER != "")
            {
                strSql += " and OWNER='" + SQL_Encode(OWNER ?? "") + "' ";
            }
            strSql += " union ";
            strSql += "select OWNER,View_NAME as name from all_views where 1=1 ";
            if (OWNER != "")
            {
                strSql += " and OWNER='" + SQL_Encode(OWNER ?? "") + "' ";
            }
            strSql += ") order by name";
            return ExecuteDataView_Oracle(strSql);
        }
        #endregion

        #region Generate_Top_Select
        /// <summary>
        /// 生成Top查询语句
        /// </summary>
        /// <param name="strSql"></param>
        /// <param name="topRows"></param>
        /// <returns></returns>
        public string Generate_Top_Select_Oracle(string strSql,int topRows)
        {

            string strGenerateSql;
            // A topRows of 0 returns the SQL unchanged. Otherwise the SQL is wrapped so that
            // Oracle's ROWNUM keeps the first rows: "select a from t" with 5 becomes "select *
            // from (select a from t) where RowNum<=5". A negative value produces a filter that no
            // row passes.
            if (topRows == 0)
            {
                strGenerateSql = strSql;
            }
            else
            {
                strGenerateSql = "select * from (" + strSql + ") where RowNum<=" + topRows.ToString();
            }
            return strGenerateSql;
        }
        #endregion

        #region SQL_Encode
        public string SQL_Encode(string strParam)
        {
            // Doubles single quotes so the value fits inside a '...' literal; for example, it's
            // becomes it''s. A null argument throws NullReferenceException, so callers in this
            // class pass strParam ?? "".
            return strParam.Replace("'", "''");
        }
        #endregion
        public void CloseConn()
        {
            try
            {
                // Any error from Close, including a null connection field, is swallowed. Calling
                // Close on an already closed connection does nothing, so repeated calls have no
                // visible effect.
                switch (DBProviderType)
                {
                    case ProviderType.SqlClient:


                        this.connection_sql.Close();
                        break;
                    case ProviderType.OracleClient:


                        this.connection_oracle.Close();
                        break;
                    case ProviderType.Access2007:
                        this.connection_oledb.Close();
                        break;
                }
            }
            catch
            {
            }
        }

        #endregion
    }


}
