namespace Alvorio.ZTBIntelligentEvaluation.Common.ScriptCalc
{
    /// <summary>
    /// The maker's token kind of a formula command (missing from the first commit). Commands carries one;
    /// nothing reads its values.
    /// </summary>
    enum Token
    {
    }
}
