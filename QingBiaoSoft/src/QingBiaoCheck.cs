// Part of the stand-in for a region's 清标 plug-in QingBiaoSoft.dll (see QingBiaoSoft.csproj): the checks
// that Alvorio.PingBiao.QingBiao.QingBiaoHelper runs (the class with QingBiaoReset and CheckItem), on the
// bills the importers stored. They fill the result tables that the area's check statements (007's
// DQCheckSearchItem) read, and the error-type table 007's OldQingBiaoDataHelper reads.
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;

namespace QingBiaoSoft
{
    /// <summary>A step of the checks: its name, the unit and unit project it is at, and the percent done.</summary>
    public delegate void CheckProcessHandler(string stepName, string dWName, string dWGCName, int process);

    public class QingBiaoCheck
    {
        /// <summary>The error types the checks report, by code.</summary>
        private static readonly string[][] ErrorTypes =
        {
            new[] { "1", "招标清单项目缺失" },
            new[] { "2", "投标清单项目多出" },
            new[] { "3", "综合单价高于控制价" },
        };

        public event CheckProcessHandler processEvent;

        private static void EnsureTables(DbConnection conn)
        {
            QingDanStore.EnsureTables(conn);
            QingDanStore.Execute(conn, "CREATE TABLE IF NOT EXISTS QingBiao_Sys_ErrorType (ErrorTypeCode TEXT, ErrorType TEXT)");
            QingDanStore.Execute(conn, "CREATE TABLE IF NOT EXISTS QingBiao_Data_QDBM (DanWeiGuid TEXT, DanWeiName TEXT, Xh INTEGER, Code TEXT, Name TEXT, ErrorType TEXT)");
            QingDanStore.Execute(conn, "CREATE TABLE IF NOT EXISTS QingBiao_Data_ZHDJ (DanWeiGuid TEXT, DanWeiName TEXT, Xh INTEGER, Code TEXT, Name TEXT, KzjPrice NUMERIC, TbPrice NUMERIC, ErrorType TEXT)");
            QingDanStore.Execute(conn, "CREATE TABLE IF NOT EXISTS QingBiao_Data_TBTZ (DanWeiGuid TEXT, DanWeiName TEXT, ItemCount INTEGER, Total NUMERIC)");
        }

        /// <summary>Clears the results of the checks ("ALL": every check) and writes the error types.</summary>
        public void QingBiaoReset(string checkItems, object db, DbConnection conn, string areaCode, string projectType)
        {
            EnsureTables(conn);
            foreach (string table in Tables(checkItems))
                QingDanStore.Execute(conn, "DELETE FROM " + table);
            QingDanStore.Execute(conn, "DELETE FROM QingBiao_Sys_ErrorType");
            foreach (string[] type in ErrorTypes)
                QingDanStore.Execute(conn, "INSERT INTO QingBiao_Sys_ErrorType (ErrorTypeCode, ErrorType) VALUES (@p0, @p1)", type[0], type[1]);
        }

        /// <summary>
        /// Runs the checks ("ALL", or the result table names, comma-separated) of every bid unit of
        /// tbType against the tender bill of zbType: 清单项目编码一致性 (QDBM: tender items the bid
        /// lacks, bid items the tender lacks), 综合单价异常 (ZHDJ: unit prices above the control
        /// price, when one was imported) and the bid's features (TBTZ: items and total).
        /// </summary>
        public void CheckItem(string checkItems, string zbType, string tbType, object db, DbConnection conn, string areaCode, string projectType)
        {
            EnsureTables(conn);
            List<string> tables = Tables(checkItems);
            List<QingDanItem> tender = QingDanStore.Read(conn, zbType, null);
            List<QingDanItem> control = QingDanStore.Read(conn, "KZJ", "0");
            List<string> units = QingDanStore.Units(conn, tbType);
            for (int u = 0; u < units.Count; u++)
            {
                string unit = units[u];
                List<QingDanItem> bid = QingDanStore.Read(conn, tbType, unit);
                string name = Name(conn, tbType, unit);
                Progress("清单项目编码一致性", name, "", 100 * u / units.Count);
                if (tables.Contains("QingBiao_Data_QDBM"))
                {
                    HashSet<string> bidCodes = new HashSet<string>(bid.Select(i => i.Code));
                    HashSet<string> tenderCodes = new HashSet<string>(tender.Select(i => i.Code));
                    foreach (QingDanItem item in tender.Where(i => !bidCodes.Contains(i.Code)))
                        QingDanStore.Execute(conn, "INSERT INTO QingBiao_Data_QDBM (DanWeiGuid, DanWeiName, Xh, Code, Name, ErrorType) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", unit, name, item.Xh, item.Code, item.Name, "1");
                    foreach (QingDanItem item in bid.Where(i => !tenderCodes.Contains(i.Code)))
                        QingDanStore.Execute(conn, "INSERT INTO QingBiao_Data_QDBM (DanWeiGuid, DanWeiName, Xh, Code, Name, ErrorType) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", unit, name, item.Xh, item.Code, item.Name, "2");
                }
                Progress("综合单价异常", name, "", 100 * u / units.Count);
                if (tables.Contains("QingBiao_Data_ZHDJ"))
                {
                    foreach (QingDanItem item in bid)
                    {
                        QingDanItem limit = control.FirstOrDefault(c => c.Code == item.Code);
                        if (limit != null && item.Price > limit.Price)
                            QingDanStore.Execute(conn, "INSERT INTO QingBiao_Data_ZHDJ (DanWeiGuid, DanWeiName, Xh, Code, Name, KzjPrice, TbPrice, ErrorType) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7)", unit, name, item.Xh, item.Code, item.Name, limit.Price, item.Price, "3");
                    }
                }
                if (tables.Contains("QingBiao_Data_TBTZ"))
                {
                    QingDanStore.Execute(conn, "INSERT INTO QingBiao_Data_TBTZ (DanWeiGuid, DanWeiName, ItemCount, Total) VALUES (@p0, @p1, @p2, @p3)", unit, name, bid.Count, bid.Sum(i => decimal.Round(i.Quantity * i.Price, 2)));
                }
            }
            Progress("清标完成", "", "", 100);
        }

        private void Progress(string step, string unit, string project, int percent)
        {
            CheckProcessHandler handler = processEvent;
            if (handler != null) handler(step, unit, project, percent);
        }

        private static List<string> Tables(string checkItems)
        {
            string[] all = { "QingBiao_Data_QDBM", "QingBiao_Data_ZHDJ", "QingBiao_Data_TBTZ" };
            if (string.IsNullOrEmpty(checkItems) || checkItems == "ALL") return all.ToList();
            return checkItems.Split(',').Select(s => s.Trim()).Where(all.Contains).ToList();
        }

        private static string Name(DbConnection conn, string fileType, string unit)
        {
            using (DbCommand command = conn.CreateCommand())
            {
                command.CommandText = "SELECT DanWeiName FROM QingBiao_QingDan WHERE FileType = @p0 AND DanWeiGuid = @p1 LIMIT 1";
                DbParameter p0 = command.CreateParameter(); p0.ParameterName = "@p0"; p0.Value = fileType; command.Parameters.Add(p0);
                DbParameter p1 = command.CreateParameter(); p1.ParameterName = "@p1"; p1.Value = unit; command.Parameters.Add(p1);
                return System.Convert.ToString(command.ExecuteScalar());
            }
        }
    }
}
