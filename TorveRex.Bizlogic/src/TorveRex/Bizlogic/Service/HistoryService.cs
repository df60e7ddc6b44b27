using System;
using System.IO;

namespace TorveRex.Bizlogic.Service
{
    /// <summary>
    /// The history records of the national edition (written for the build: 026's Program calls it
    /// when BasicDB.EnableNationalSupport is on; the first commit holds no copy, so this is worked
    /// out from its name and its one call).
    /// </summary>
    public class HistoryService
    {
        /// <summary>The record database the program ships (BasicDB\Record.db3 of the start folder).</summary>
        public static string ShippedRecordDB
        {
            get { return TBContext.Instance.GetApplicationStartupPath() + "\\BasicDB\\Record.db3"; }
        }

        /// <summary>The user's record database, which every edition of the national support shares.</summary>
        public static string UserRecordDB
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "TorveRex", "Record.db3"); }
        }

        /// <summary>
        /// Gives the user the shipped record database when the user has none yet; the user's
        /// records are never overwritten. Failures are logged, the start goes on.
        /// </summary>
        public static void CopyRecordDB()
        {
            try
            {
                if (File.Exists(UserRecordDB) || !File.Exists(ShippedRecordDB))
                    return;
                Directory.CreateDirectory(Path.GetDirectoryName(UserRecordDB));
                File.Copy(ShippedRecordDB, UserRecordDB);
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("复制记录库时出现异常", ex);
            }
        }
    }
}
