/*
 * Reads and writes single keys of an INI-style profile file through the kernel32 profile
 * functions. The section, key and file path are passed on every call, so nothing is cached between
 * calls.
 */
using System.Text;
using System.Runtime.CompilerServices;

namespace Alvorio.QB.QingBiaoHelper
{
    public class RWIniHelper
    {
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        [System.Runtime.InteropServices.DllImport("kernel32")]
        private static extern int GetPrivateProfileString(string section, string key, string def, System.Text.StringBuilder retVal, int size, string filePath);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void WriteValue(string section, string key, string value,string sPath)
        {
            WritePrivateProfileString(section, key, value, sPath);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadValue(string section, string key,string sPath)
        {
            System.Text.StringBuilder temp = new System.Text.StringBuilder(255);
            // The buffer holds 255 characters, so a longer value comes back cut short. A missing
            // key or file yields the empty default.
            int i = GetPrivateProfileString(section, key, "", temp, 255, sPath);
            return temp.ToString();
        }
    }
}
