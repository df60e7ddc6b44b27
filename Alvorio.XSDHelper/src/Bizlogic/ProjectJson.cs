namespace Alvorio.XSDHelper.Bizlogic
{
    /// <summary>
    /// The maker's message from XSDCommonHelper to a region class (missing from the first commit): only the
    /// fields XSDCommonHelper fills.
    /// </summary>
    public class ProjectJson
    {
        public string QDAreaCode { get; set; }
        public string QDFilePath { get; set; }
        public string QDProjectType { get; set; }
        public string QDExtension { get; set; }
        public bool IsZLGL { get; set; }
    }
}
