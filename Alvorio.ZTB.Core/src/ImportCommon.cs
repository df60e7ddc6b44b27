using System.IO;
using Mono.Data.Sqlite;

namespace Alvorio.ZTB.Core
{
    /// <summary>
    /// The maker's import helpers (missing from the parts): the work databases that a bill import
    /// fills. The callers copy a fresh one before each import and open it themselves; the tables are
    /// made by the import plug-ins that fill them (QingBiaoSoft.dll, the region's 清单 plug-ins), so the
    /// template is an empty database. The old engine's and the project files' Access databases are
    /// SQLite databases here (ACE OLEDB is a Windows driver): 007 opens its copy through SQLite already.
    /// </summary>
    public static class ImportCommon
    {
        /// <summary>Writes a fresh, empty work database (SQLite) at path, replacing what is there.</summary>
        public static void CopyDB2(string path)
        {
            WriteEmpty(path);
        }

        /// <summary>Writes a fresh, empty project database at path (the .mdb of the project files), replacing what is there.</summary>
        public static void CopyDB(string path)
        {
            WriteEmpty(path);
        }

        private static void WriteEmpty(string path)
        {
            string folder = Path.GetDirectoryName(Path.GetFullPath(path));
            Directory.CreateDirectory(folder);
            if (File.Exists(path))
                File.Delete(path);
            SqliteConnection.CreateFile(path);
        }
    }
}
