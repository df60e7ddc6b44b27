using System.IO;
using TorveRex.Bizlogic.@global;

namespace TorveRex.Bizlogic.Helper
{
    /// <summary>
    /// The splash's checks of the installation (written for the build: 026's frmScreen calls them,
    /// the first commit holds no copy).
    /// </summary>
    public static class CheckVerHelper
    {
        /// <summary>
        /// Whether the region database is one this program reads: its settings were read (the
        /// region, SoftWareArea, is set). When not, the start stops.
        /// </summary>
        public static bool CheckBasicDBVersion()
        {
            if (string.IsNullOrEmpty(BasicDB.Instance.SoftWareArea))
            {
                Golobal.Log.Error("区域配置库未读取到专区信息");
                return false;
            }
            return true;
        }

        /// <summary>
        /// Whether the installation carries the update client's configuration (UPconfig.xml, in
        /// SoftUpdate or the start folder, where UpdateThread looks): then the repair of missing
        /// parts runs beside the start; otherwise before it goes on.
        /// </summary>
        public static bool VerifyNew()
        {
            string startPath = TBContext.Instance.GetApplicationStartupPath();
            return File.Exists(startPath + "\\SoftUpdate\\UPconfig.xml") || File.Exists(startPath + "\\UPconfig.xml");
        }
    }
}
