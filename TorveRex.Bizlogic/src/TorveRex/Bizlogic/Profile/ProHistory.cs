using System.Linq;

namespace TorveRex.Bizlogic.Profile
{
    /// <summary>
    /// The project files opened last in the main program (written for the build: 026's home desks
    /// list them and drop the ones that are gone; the first commit holds no copy). Kept in the start
    /// folder's ini.ini, section ProHistory, one entry per file, keyed by the file's path in the INI
    /// form FileViewHistory uses (Base64, made INI-safe), oldest first.
    /// </summary>
    public class ProHistory
    {
        private const string Section = "ProHistory";

        private static Ini SettingIni()
        {
            return new Ini(TBContext.Instance.GetApplicationStartupPath() + "\\ini.ini");
        }

        /// <summary>The recorded files' paths, oldest first; null when none is recorded.</summary>
        public string[] ShowHistory()
        {
            string[] keys = SettingIni().GetEntryNames(Section);
            if (keys == null) return null;
            return keys.Select(k => ComFunction.DecodeBase64(ComFunction.RevertFormatIniStr(k))).ToArray();
        }

        /// <summary>Drops a file from the list.</summary>
        public void RemoveHistory(string filePath)
        {
            SettingIni().RemoveEntry(Section, ComFunction.GetFormatIniStr(ComFunction.EncodeBase64(filePath)));
        }
    }
}
