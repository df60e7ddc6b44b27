namespace Alvorio.ZTBIntelligentEvaluation.DataBase
{
    /// <summary>The maker's kinds of entity command (missing from the first commit).</summary>
    public enum DBCmdType
    {
        Insert,
        Update,
        Delete,
    }
}
