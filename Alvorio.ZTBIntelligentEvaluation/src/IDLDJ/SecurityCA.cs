using System.Data;

namespace Alvorio.ZTBIntelligentEvaluation.IDLDJ
{
    /// <summary>
    /// The maker's CA login state (missing from the first commit): the logged-in user's row, with its
    /// "userguid", which 007's Service_DownQB sends. The login that fills it is not in the first commit, so
    /// it stays null until a caller sets it.
    /// </summary>
    public static class SecurityCA
    {
        public static DataTable loginUserInfo { get; set; }
    }
}
