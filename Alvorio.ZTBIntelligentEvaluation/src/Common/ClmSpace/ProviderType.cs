namespace Alvorio.ZTBIntelligentEvaluation.Common.ClmSpace
{
    /// <summary>
    /// The maker's database kinds a DBOperateBase connects to (missing from the first commit); the evaluation
    /// database is a SQLite file.
    /// </summary>
    public enum ProviderType
    {
        Sqlite,
    }
}
