using System.IO;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// Members of ComFunction that the main program's start (026's splash and home window) calls
    /// (written for the build; the first commit holds no copy of them).
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>
        /// The internal resource repository the program works on, when it is not the released
        /// one: the text of Repository.txt in the start folder ("" when there is none). The windows
        /// show it beside the version, the checks tell the user.
        /// </summary>
        public static string GetRepositoryFile()
        {
            string file = TBContext.Instance.GetApplicationStartupPath() + "\\Repository.txt";
            return File.Exists(file) ? File.ReadAllText(file).Trim() : "";
        }
    }
}
