// Part of the stand-in for a region's 清标 plug-in QingBiaoSoft.dll (see QingBiaoSoft.csproj): the bill
// rows in the work database that the importers fill and the checks read.
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml.Linq;

namespace QingBiaoSoft
{
    /// <summary>One item of a bill of quantities (清单): its position, code, name, unit, quantity and unit price.</summary>
    public class QingDanItem
    {
        public int Xh;
        public string Code;
        public string Name;
        public string Unit;
        public decimal Quantity;
        public decimal Price;
    }

    /// <summary>
    /// The bill tables of the work database: QingBiao_QingDan holds every imported item under its file
    /// type (ZB tender, TB bid, KZJ control price) and unit (投标单位 "1", 控制价 "0").
    /// </summary>
    internal static class QingDanStore
    {
        internal static void Execute(DbConnection conn, string sql, params object[] values)
        {
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter p = command.CreateParameter();
                    p.ParameterName = "@p" + i;
                    p.Value = values[i] ?? DBNull.Value;
                    command.Parameters.Add(p);
                }
                command.ExecuteNonQuery();
            }
        }

        internal static void EnsureTables(DbConnection conn)
        {
            Execute(conn, "CREATE TABLE IF NOT EXISTS QingBiao_QingDan (FileType TEXT, DanWeiGuid TEXT, DanWeiName TEXT, ProjectType TEXT, Xh INTEGER, Code TEXT, Name TEXT, Unit TEXT, Quantity NUMERIC, Price NUMERIC)");
        }

        internal static void Delete(DbConnection conn, string fileType, string danWeiGuid)
        {
            EnsureTables(conn);
            if (danWeiGuid == null)
                Execute(conn, "DELETE FROM QingBiao_QingDan WHERE FileType = @p0", fileType);
            else
                Execute(conn, "DELETE FROM QingBiao_QingDan WHERE FileType = @p0 AND DanWeiGuid = @p1", fileType, danWeiGuid);
        }

        internal static void Insert(DbConnection conn, string fileType, string danWeiGuid, string danWeiName, string projectType, QingDanItem item)
        {
            Execute(conn, "INSERT INTO QingBiao_QingDan (FileType, DanWeiGuid, DanWeiName, ProjectType, Xh, Code, Name, Unit, Quantity, Price) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)",
                fileType, danWeiGuid, danWeiName, projectType, item.Xh, item.Code, item.Name, item.Unit, item.Quantity, item.Price);
        }

        internal static List<QingDanItem> Read(DbConnection conn, string fileType, string danWeiGuid)
        {
            List<QingDanItem> items = new List<QingDanItem>();
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "SELECT Xh, Code, Name, Unit, Quantity, Price FROM QingBiao_QingDan WHERE FileType = @p0" + (danWeiGuid == null ? "" : " AND DanWeiGuid = @p1") + " ORDER BY Xh";
                DbParameter p0 = command.CreateParameter();
                p0.ParameterName = "@p0";
                p0.Value = fileType;
                command.Parameters.Add(p0);
                if (danWeiGuid != null)
                {
                    DbParameter p1 = command.CreateParameter();
                    p1.ParameterName = "@p1";
                    p1.Value = danWeiGuid;
                    command.Parameters.Add(p1);
                }
                using (DbDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        items.Add(new QingDanItem
                        {
                            Xh = Convert.ToInt32(reader[0]),
                            Code = Convert.ToString(reader[1]),
                            Name = Convert.ToString(reader[2]),
                            Unit = Convert.ToString(reader[3]),
                            Quantity = Convert.ToDecimal(reader[4]),
                            Price = Convert.ToDecimal(reader[5]),
                        });
                    }
                }
            }
            return items;
        }

        internal static List<string> Units(DbConnection conn, string fileType)
        {
            List<string> units = new List<string>();
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "SELECT DISTINCT DanWeiGuid FROM QingBiao_QingDan WHERE FileType = @p0 ORDER BY DanWeiGuid";
                DbParameter p0 = command.CreateParameter();
                p0.ParameterName = "@p0";
                p0.Value = fileType;
                command.Parameters.Add(p0);
                using (DbDataReader reader = command.ExecuteReader())
                    while (reader.Read()) units.Add(Convert.ToString(reader[0]));
            }
            return units;
        }
    }

    /// <summary>
    /// Reads a bill file: XML (or a zip holding it) whose items are the elements with a Code attribute,
    /// with Name, Unit, Quantity (1 when absent) and Price (the all-in unit price) attributes; the root's
    /// attributes carry the project's details (Xmmc, Tbdw, Zbdl, Bdbm, Tbzj).
    /// </summary>
    internal static class QingDanFile
    {
        internal static XDocument Load(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            if (copy.Length > 1 && copy.GetBuffer()[0] == (byte)'P' && copy.GetBuffer()[1] == (byte)'K')
            {
                using (ZipArchive zip = new ZipArchive(copy, ZipArchiveMode.Read))
                {
                    ZipArchiveEntry entry = zip.Entries.First(e => e.FullName.EndsWith(".xml", StringComparison.OrdinalIgnoreCase));
                    using (Stream xml = entry.Open())
                        return XDocument.Load(xml);
                }
            }
            return XDocument.Load(copy);
        }

        internal static List<QingDanItem> Items(XDocument doc)
        {
            List<QingDanItem> items = new List<QingDanItem>();
            foreach (XElement e in doc.Descendants().Where(e => e.Attribute("Code") != null))
            {
                items.Add(new QingDanItem
                {
                    Xh = items.Count + 1,
                    Code = (string)e.Attribute("Code"),
                    Name = (string)e.Attribute("Name") ?? "",
                    Unit = (string)e.Attribute("Unit") ?? "",
                    Quantity = Number((string)e.Attribute("Quantity"), 1m),
                    Price = Number((string)e.Attribute("Price"), 0m),
                });
            }
            return items;
        }

        internal static decimal Number(string text, decimal absent)
        {
            if (string.IsNullOrEmpty(text)) return absent;
            return decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture);
        }
    }
}
