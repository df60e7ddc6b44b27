using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Alvorio.Data;

namespace GalneNix.Bizlogic
{
    /// <summary>
    /// The converter's context for one region (missing from the parts; written from its callers,
    /// Common.GetFrm and ExcelImport): the region code, the windows it opens by name, and the
    /// project database the Excel import reads its report definitions from and writes its rows to.
    /// The project database is the file Common.GenProjectFile makes (ImportCommon.CopyDB): a SQLite
    /// file here, opened through the maker's DB class (ACE OLEDB is a Windows driver). It holds
    /// PingBiao_BiaoDuan (the section), TableInfo (one row per report: TableGuid, TableName,
    /// SaveDateTable, Where, Check, ListText, ListLb, StartField), TableHeaderInfo (the report's
    /// header cells: TableGuid, Row, Col, Colspan, CellName, ShowLength, CellOrderNum, and FieldName,
    /// the column of SaveDateTable a Row 1 cell is saved to) and the report tables the import fills,
    /// which it makes when they are missing.
    /// </summary>
    public class ConvertContext
    {
        private static ConvertContext m_Instance;

        /// <summary>The current region's context; a context without region until one is made.</summary>
        public static ConvertContext Instance
        {
            get
            {
                if (m_Instance == null)
                    m_Instance = CreateInstance("");
                return m_Instance;
            }
            set { m_Instance = value; }
        }

        /// <summary>A new context for the region code diqu, with the converter's windows by name.</summary>
        public static ConvertContext CreateInstance(string diqu)
        {
            ConvertContext context = new ConvertContext();
            context.DQInfo = diqu;
            foreach (Type type in typeof(ConvertContext).Assembly.GetTypes())
            {
                if (typeof(Form).IsAssignableFrom(type) && !type.IsAbstract)
                    context.FormTypelst[type.Name] = type;
            }
            return context;
        }

        /// <summary>The region code (e.g. "13", "97", "30").</summary>
        public string DQInfo { get; set; }

        /// <summary>The windows Common.GetFrm opens, by name.</summary>
        public Dictionary<string, Type> FormTypelst = new Dictionary<string, Type>();

        /// <summary>The project database file.</summary>
        public string ProjectPath { get; set; }

        /// <summary>The section and the unit the imported rows belong to.</summary>
        public string BiaoDuanGuid { get; set; }
        public string DanWeiGuid { get; set; }

        private T Use<T>(Func<Alvorio.Data.DB, T> work)
        {
            Alvorio.Data.DB db = new Alvorio.Data.DB(ProjectPath, "", ProviderType.SQLite);
            try
            {
                return work(db);
            }
            finally
            {
                db.CloseConn();
            }
        }

        /// <summary>The section's name and number (BiaoDuanName, BiaoDuanNo).</summary>
        public DataView GetBiaoDuanInfo()
        {
            return Use(db => db.ExecuteDataView("select * from PingBiao_BiaoDuan where BiaoDuanGuid=@BiaoDuanGuid", new P<string>(BiaoDuanGuid)));
        }

        /// <summary>The report's definition, one row.</summary>
        public DataView GetTableInfo(string tableGuid)
        {
            return Use(db => db.ExecuteDataView("select * from TableInfo where TableGuid=@TableGuid", new P<string>(tableGuid)));
        }

        /// <summary>The report's header cells.</summary>
        public DataView GetTableHeaderInfo(string tableGuid)
        {
            return Use(db => db.ExecuteDataView("select * from TableHeaderInfo where TableGuid=@TableGuid order by \"Row\", Col", new P<string>(tableGuid)));
        }

        /// <summary>Deletes the section's rows of the unit numbered danWeiGCNo from the report table (and the report's Where).</summary>
        public void ClearData(string tableName, string danWeiGCNo, string where)
        {
            Clear(tableName, "DanWeiGCNo", danWeiGCNo, where);
        }

        /// <summary>Deletes the section's rows of the unit named danWeiGCName from the report table (and the report's Where).</summary>
        public void ClearDataxm(string tableName, string danWeiGCName, string where)
        {
            Clear(tableName, "DanWeiGCName", danWeiGCName, where);
        }

        private void Clear(string tableName, string unitField, string unit, string where)
        {
            Use(db =>
            {
                // A report table that was never filled has nothing to clear.
                if (!TableExists(db, tableName))
                    return 0;
                string sql = "delete from " + Quote(tableName) + " where BiaoDuanGuid=@BiaoDuanGuid and DanWeiGuid=@DanWeiGuid and " + unitField + "=@Unit";
                if (!string.IsNullOrEmpty(where))
                    sql += " and (" + where + ")";
                return db.ExecuteNonQuery(sql, new P<string>(BiaoDuanGuid), new P<string>(DanWeiGuid), new P<string>(unit));
            });
        }

        /// <summary>
        /// Saves the rows of the sheet into the report table: row 0 of dt maps each sheet column
        /// (F1, F2, …) to a header Col (0: not mapped), FF is each row's category (-1: not a data
        /// row, not saved; saved to Lb). importErr counts the report's fields (Row 1) no column is
        /// mapped to; errInfo holds the rows that could not be saved. Returns the rows saved.
        /// </summary>
        public int ImportTable(DataTable dt, DataTable header, string tableName, string biaoDuanGuid, string danWeiGuid,
            string danWeiGCNo, string danWeiGCName, out string errInfo, out int importErr)
        {
            errInfo = "";
            importErr = 0;
            Dictionary<string, string> fieldOfCol = new Dictionary<string, string>();
            foreach (DataRow h in header.Rows)
            {
                if (Convert.ToString(h["Row"]) == "1" && Convert.ToString(h["FieldName"]) != "")
                    fieldOfCol[Convert.ToString(h["Col"])] = Convert.ToString(h["FieldName"]);
            }
            List<KeyValuePair<string, string>> columns = new List<KeyValuePair<string, string>>();
            for (int j = 0; j < dt.Columns.Count; j++)
            {
                string field;
                if (dt.Columns[j].ColumnName != "FF" && fieldOfCol.TryGetValue(Convert.ToString(dt.Rows[0][j]), out field)
                    && !columns.Any(c => c.Value == field))
                    columns.Add(new KeyValuePair<string, string>(dt.Columns[j].ColumnName, field));
            }
            foreach (DataRow h in header.Rows)
            {
                if (Convert.ToString(h["Row"]) == "1" && Convert.ToDouble(h["ShowLength"]) > 0
                    && !columns.Any(c => c.Value == Convert.ToString(h["FieldName"])))
                    importErr++;
            }

            string[] fixedFields = { "RowGuid", "BiaoDuanGuid", "DanWeiGuid", "DanWeiGCNo", "DanWeiGCName", "Lb" };
            List<string> fields = fixedFields.Concat(columns.Select(c => c.Value)).ToList();
            string insert = "insert into " + Quote(tableName) + " (" + string.Join(",", fields.Select(Quote)) + ") values ("
                + string.Join(",", fields.Select((f, i) => "@p" + i)) + ")";
            List<string> errors = new List<string>();
            int count = Use(db =>
            {
                if (!TableExists(db, tableName))
                    db.ExecuteNonQuery("create table " + Quote(tableName) + " (" + string.Join(",", fields.Select(f => Quote(f) + " text")) + ")");
                int saved = 0;
                for (int i = 1; i < dt.Rows.Count; i++)
                {
                    DataRow row = dt.Rows[i];
                    string lb = Convert.ToString(row["FF"]);
                    if (lb == "-1")
                        continue;
                    List<IP> values = new List<IP>
                    {
                        new P<string>(Guid.NewGuid().ToString()), new P<string>(biaoDuanGuid), new P<string>(danWeiGuid),
                        new P<string>(danWeiGCNo), new P<string>(danWeiGCName), new P<string>(lb)
                    };
                    values.AddRange(columns.Select(c => (IP)new P<string>(Convert.ToString(row[c.Key]))));
                    try
                    {
                        db.ExecuteNonQuery(insert, values.ToArray());
                        saved++;
                    }
                    catch (Exception ex)
                    {
                        errors.Add("第" + i + "行：" + ex.Message);
                    }
                }
                return saved;
            });
            errInfo = string.Join("；", errors);
            return count;
        }

        /// <summary>Saves the report's PDF into the report table (one row with the file). Returns the rows saved.</summary>
        public int ImportPDF(string pdfPath, string tableName, string tableGuid, string biaoDuanGuid, string danWeiGuid,
            string danWeiGCNo, string danWeiGCName, out string errInfo)
        {
            errInfo = "";
            if (string.IsNullOrEmpty(pdfPath) || !File.Exists(pdfPath))
            {
                errInfo = "PDF文件不存在：" + pdfPath;
                return 0;
            }
            byte[] content = File.ReadAllBytes(pdfPath);
            return Use(db =>
            {
                if (!TableExists(db, tableName))
                    db.ExecuteNonQuery("create table " + Quote(tableName) + " (RowGuid text, BiaoDuanGuid text, DanWeiGuid text, DanWeiGCNo text, DanWeiGCName text, TableGuid text, FileName text, FileContent blob)");
                return db.ExecuteNonQuery("insert into " + Quote(tableName) + " (RowGuid, BiaoDuanGuid, DanWeiGuid, DanWeiGCNo, DanWeiGCName, TableGuid, FileName, FileContent)"
                    + " values (@RowGuid, @BiaoDuanGuid, @DanWeiGuid, @DanWeiGCNo, @DanWeiGCName, @TableGuid, @FileName, @FileContent)",
                    new P<string>(Guid.NewGuid().ToString()), new P<string>(biaoDuanGuid), new P<string>(danWeiGuid), new P<string>(danWeiGCNo),
                    new P<string>(danWeiGCName), new P<string>(tableGuid), new P<string>(Path.GetFileName(pdfPath)), new P<byte[]>(content));
            });
        }

        private static bool TableExists(Alvorio.Data.DB db, string tableName)
        {
            return db.ExecuteToInt("select count(*) from sqlite_master where type='table' and name=@name", new P<string>(tableName)) > 0;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }
    }
}
