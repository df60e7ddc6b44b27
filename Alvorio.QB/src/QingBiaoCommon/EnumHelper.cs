namespace Alvorio.QB.QingBiaoCommon
{
    /// <summary>
    /// The maker's enumerations of the 清标 tools (missing from the first commit), with the members that
    /// OldQingDanPlug passes to 004's XSDCommonHelper by name.
    /// </summary>
    public class EnumHelper
    {
        /// <summary>The business the check is for: QB is 清标.</summary>
        public enum BizType
        {
            QB,
        }

        /// <summary>The kind of check: Validation is the bill's format check.</summary>
        public enum CheckType
        {
            Validation,
        }
    }
}
