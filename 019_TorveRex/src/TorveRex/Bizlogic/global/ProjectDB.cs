using Alvorio.Data;

namespace TorveRex.Bizlogic.global
{
    /// <summary>
    /// The database inside a project (bid) file, a SQLite file (written for the build: 026 opens one
    /// to read T_ProjectInfo, the first commit holds no copy). It opens like BasicDB's database.
    /// </summary>
    public class ProjectDB : DB
    {
        public ProjectDB(string file)
            : base(file, "AlvorioBZBTB", ProviderType.SQLite)
        {
        }
    }
}
