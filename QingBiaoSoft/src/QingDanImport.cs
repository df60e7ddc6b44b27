// Part of the stand-in for a region's 清标 plug-in QingBiaoSoft.dll (see QingBiaoSoft.csproj): the
// importers of the tender bill and of a bid's (or the control price's) bill, as 007's OldQingDanPlug
// calls them.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;

namespace QingBiaoSoft
{
    /// <summary>A step of an import: its name, the percent done and the time it took.</summary>
    public delegate void ProcessHandler(string stepName, int percent, string stepUserTime);

    /// <summary>Imports the tender's bill (招标清单) into the work database.</summary>
    public class ZBQingDanImport
    {
        public string AreaCode { get; set; }

        public event ProcessHandler ProcessEvent;

        /// <summary>Deletes the rows of the file type (ZB) from the work database.</summary>
        public void DeleteData(string fileType, object db, DbConnection conn)
        {
            QingDanStore.Delete(conn, fileType, null);
        }

        /// <summary>Reads the bill and stores its items under the file type.</summary>
        public void ImportData(string fileType, Stream file, object db, DbConnection conn, string projectType, string other)
        {
            Import(ProcessEvent, fileType, "", "招标单位", file, conn, projectType);
        }

        internal static void Import(ProcessHandler progress, string fileType, string danWeiGuid, string danWeiName, Stream file, DbConnection conn, string projectType)
        {
            System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
            if (progress != null) progress("读取" + danWeiName + "清单", 10, "");
            List<QingDanItem> items = QingDanFile.Items(QingDanFile.Load(file));
            QingDanStore.EnsureTables(conn);
            for (int i = 0; i < items.Count; i++)
            {
                QingDanStore.Insert(conn, fileType, danWeiGuid, danWeiName, projectType, items[i]);
                if (progress != null) progress("导入" + danWeiName + "清单", 10 + 80 * (i + 1) / items.Count, "");
            }
            if (progress != null) progress("导入" + danWeiName + "清单完成", 100, watch.ElapsedMilliseconds + "ms");
        }
    }

    /// <summary>Imports a bid's bill (投标清单) or the control price's (控制价, unit "0") into the work database.</summary>
    public class TBQingDanImport
    {
        public string AreaCode { get; set; }

        public event ProcessHandler ProcessEvent;

        /// <summary>Deletes the rows of one unit of the file type.</summary>
        public void DeleteData(string fileType, string danWeiGuid, object db, DbConnection conn)
        {
            QingDanStore.Delete(conn, fileType, danWeiGuid);
        }

        /// <summary>Reads the bill and stores its items under the file type and unit.</summary>
        public void ImportData(string fileType, string danWeiGuid, string danWeiName, Stream file, object db, DbConnection conn, string projectType, string other)
        {
            ZBQingDanImport.Import(ProcessEvent, fileType, danWeiGuid, danWeiName, file, conn, projectType);
        }
    }
}
