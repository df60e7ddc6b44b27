using Alvorio.Data;

namespace TorveRex.Bizlogic.global
{
    /// <summary>
    /// The project database read into entities of type T (written for the build: 024's
    /// ProjectFileInfo reads its ProjectInfor row through it, the first commit holds no copy).
    /// </summary>
    public class ProjectDB2<T> : ProjectDB where T : new()
    {
        public ProjectDB2(string file)
            : base(file)
        {
        }

        /// <summary>The row of the table whose key field has the given value.</summary>
        public CommonDataRow2<T> GetCommonDataRow(string tableName, DataField keyField)
        {
            return new CommonDataRow2<T>(this, tableName, keyField);
        }
    }
}
