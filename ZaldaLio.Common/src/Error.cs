/*
 * Turns exceptions or plain messages into text and appends that text, with a timestamp, to
 * AppPath\log\log.log. The ErrorMsg overloads add stack locations or the failing SQL only when
 * Config.IsDebug is set. Each overload then hands the text to writeFile and returns it.
 */
namespace ZaldaLio.Common {
	using System;
	using System.Data;
	using System.Diagnostics;
	using System.IO;
	using System.Text;

	public class Error
	{
		/// <summary>
		/// Reads the current call stack at the moment of the call, not ex's own trace, and keeps
		/// only frames 3 and 4, so at most two lines appear.
		/// </summary>
		private static string Getline(Exception ex)
		{
			var stackTrace=new StackTrace(true);
			StackFrame frame=null;
			var result="";
			var path="";
			for(var i=0; i<stackTrace.FrameCount; i++)
			{
				frame=stackTrace.GetFrame(i);
				path=frame.GetFileName();
				if(i>2&&i<5&&(
				path!="")
				)
				{
					result=result+"文件："+path+" 方法："+frame.GetMethod()+" 行："+frame.GetFileLineNumber()+" 列："+frame.GetFileColumnNumber()+"\r\n";
				}
			}
			return result;
		}

		public static string ErrorMsg(Exception ex)
		{
			var errorMsg="";
			errorMsg=ex.Message+"\r\n";
			if(Config.IsDebug)
			{
				errorMsg=errorMsg+Getline(ex);
			}
			writeFile(errorMsg);
			return errorMsg;
		}

		public static void ErrorMsg(string strMsg)
		{
			writeFile(strMsg);
		}

		public static string ErrorMsg(DataException ex, string inSQL)
		{
			string errorMsg;
			errorMsg=ex.Message+"\r\n";
			if(Config.IsDebug)
			{
				errorMsg=errorMsg+"SQL："+inSQL+"\r\n";
			}
			writeFile(errorMsg);
			return errorMsg;
		}

		private static void writeFile(string strMsg)
		{
			// Line breaks are removed so each message fits on one line, with the timestamp on the
			// line after it.
			var logLine=strMsg.Replace("\r\n", "").Replace("\n", "")+"\r\n"+DateTime.Now.ToString()+"\r\n";
			var logPath=Config.AppPath+"\\log\\log.log";
			// Every I/O failure in this block is caught and discarded, so logging never throws
			// back into the caller.
			try
			{
				if(!Directory.Exists(Config.AppPath+"\\log"))
				{
					Directory.CreateDirectory(Config.AppPath+"\\log");
				}
				if(!File.Exists(logPath))
				{
					File.Create(logPath).Close();
				}
				var logFile=File.OpenRead(logPath);
				// Above 1,000,000 bytes the log is copied to log(stamp).log, a relative path
				// resolved against the current directory, and is then recreated empty.
				if(logFile.Length>1000000)
				{
					var stamp=DateTime.Now.ToString().Replace("/", "");
					var backupName="log("+stamp+").log";
					File.Copy(logPath, backupName);
					logFile.Close();
					File.Delete(logPath);
					logFile=File.Create(logPath);
				}
				logFile.Close();
				// "Unicode" here means UTF-16; opening in append mode keeps earlier entries.
				var writer=new StreamWriter(logPath, true, Encoding.GetEncoding("Unicode"));
				writer.WriteLine(logLine);
				writer.Close();
			}
			catch(Exception)
			{
			}
		}
	}
}
