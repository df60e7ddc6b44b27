/*
 * Reads and writes INI-file entries through the Win32 profile-string APIs. Reads grow the buffer
 * until the value fits, and the result is trimmed.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace Alvorio.QB.ZLGLCommon
{
	public class ini
	{
		[DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
		private static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

		[DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
		private static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ProfileWriteValue(string section, string key, string value, string path)
		{
			// The API's return value is ignored, so a failed write passes silently.
			WritePrivateProfileString(section, key, value, path);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ProfileReadValue(string section, string key, string path)
		{
			int bufferSize = 255;
			StringBuilder retVal;
			while (true)
			{
				retVal = new StringBuilder(bufferSize);
				// When the value is cut off, the API returns size minus 1. The buffer is then
				// doubled (255, 510, 1020, …) until the returned length is smaller than that, so
				// long values come back complete.
				if (GetPrivateProfileString(section, key, "", retVal, bufferSize, path) < bufferSize - 1)
				{
					break;
				}
				bufferSize *= 2;
			}
			return retVal.ToString().Trim();
		}
	}
}
