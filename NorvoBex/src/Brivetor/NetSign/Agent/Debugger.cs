/*
 * Appends each message plus CRLF to a fixed log file when isdebug is true; otherwise every call
 * returns at once.
 */
using System.IO;
using System.Text;

// 用于调试系统的一个类，isdebug为false时不输出任何内容

namespace Brivetor.NetSign.Agent
{
	class Debugger
	{
		private static bool isdebug = false;

		private static string file = "c:\\NetSignAgent.log";

		private static FileStream stream;

		internal static void debug(string msg) {
			if (isdebug == false) {
				return;
			}
			// The file stream is opened on the first logged call and reused for later calls.
			if (stream == null) {
				if (File.Exists(file) == false) {
					File.Create(file).Close();
				}
			
				stream = new FileStream(file, FileMode.Append);
			}
			msg += "\r\n";
			byte[] b = System.Text.Encoding.Default.GetBytes(msg);
			stream.Write(b, 0, b.Length);
			stream.Flush();
		}
	}
}
