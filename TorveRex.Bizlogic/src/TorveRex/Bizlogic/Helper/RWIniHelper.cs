namespace TorveRex.Bizlogic.Helper
{
    /// <summary>
    /// Reads and writes one entry of an INI file (written for the build: 026 calls it, the first
    /// commit holds no copy; 007's Alvorio.QB copy has ReadValue and WriteValue through the Win32
    /// profile calls, which cut values at 254 characters). Here the file goes through
    /// <see cref="Ini"/>; ReadValue keeps the 254-character limit and ReadAllValue reads the whole
    /// value (the login settings' JSON). A missing file, section or entry reads as "".
    /// </summary>
    public class RWIniHelper
    {
        private const int MaxValueLength = 254;

        public static void WriteValue(string section, string key, string value, string sPath)
        {
            new Ini(sPath).SetValue(section, key, value);
        }

        public static string ReadValue(string section, string key, string sPath)
        {
            string value = ReadAllValue(section, key, sPath);
            return value.Length > MaxValueLength ? value.Substring(0, MaxValueLength) : value;
        }

        public static string ReadAllValue(string section, string key, string sPath)
        {
            if (!System.IO.File.Exists(sPath))
            {
                return "";
            }
            return new Ini(sPath).GetValue(section, key, "");
        }
    }
}
