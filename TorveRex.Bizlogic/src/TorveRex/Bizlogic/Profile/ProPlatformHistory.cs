using System.Linq;
using TorveRex.Bizlogic.Entities;

namespace TorveRex.Bizlogic.Profile
{
    /// <summary>
    /// The trading platform the user chose for a region (written for the build: 026's splash and
    /// home desk read it, the platform choice page saves it; the first commit holds no copy). Kept
    /// in the start folder's ini.ini, section ProPlatformHistory: the region's prefectureguid and
    /// the platform's platformguid.
    /// </summary>
    public class ProPlatformHistory
    {
        private const string Section = "ProPlatformHistory";

        private static Ini SettingIni()
        {
            return new Ini(TBContext.Instance.GetApplicationStartupPath() + "\\ini.ini");
        }

        /// <summary>
        /// The platform chosen before for the region, among the platforms it lists now; null when
        /// none was chosen or the chosen one is no longer listed.
        /// </summary>
        public PrefecturePlatform GetNowPlatformInfo(PrefectureInfo prefectureInfo)
        {
            if (prefectureInfo == null || prefectureInfo.basic == null || prefectureInfo.basic.xiaqulist == null || prefectureInfo.basic.prefectureguid == null)
                return null;
            string platformGuid = SettingIni().GetValue(Section, prefectureInfo.basic.prefectureguid, "");
            if (string.IsNullOrEmpty(platformGuid))
                return null;
            return prefectureInfo.basic.xiaqulist
                .Where(x => x.platformlist != null)
                .SelectMany(x => x.platformlist)
                .FirstOrDefault(p => p.platformguid == platformGuid);
        }

        /// <summary>Records the platform the user chose for the region.</summary>
        public void SavePlatformInfo(PrefectureInfo prefectureInfo, PrefecturePlatform platform)
        {
            SettingIni().SetValue(Section, prefectureInfo.basic.prefectureguid, platform.platformguid);
        }
    }
}
