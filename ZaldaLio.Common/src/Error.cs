namespace ZaldaLio.Common {
	using System;
	using System.Data;
	using System.Diagnostics;
	using System.IO;
	using System.Text;

	public class Error
	{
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
			var str=strMsg.Replace("\r\n", "").Replace("\n", "")+"\r\n"+DateTime.Now.ToString()+"\r\n";
			var str1=Config.AppPath+"\\log\\log.log";
			try
			{
				if(!Directory.Exists(Config.AppPath+"\\log"))
				{
					Directory.CreateDirectory(Config.AppPath+"\\log");
				}
				if(!File.Exists(str1))
				{
					File.Create(str1).Close();
				}
				var fileStream1=File.OpenRead(str1);
				if(fileStream1.Length>1000000)
				{
					var str2=DateTime.Now.ToString().Replace("/", "");
					var str3="log("+str2+").log";
					File.Copy(str1, str3);
					fileStream1.Close();
					File.Delete(str1);
					fileStream1=File.Create(str1);
				}
				fileStream1.Close();
				var streamWriter=new StreamWriter(str1, true, Encoding.GetEncoding("Unicode"));
				streamWriter.WriteLine(str);
				streamWriter.Close();
			}
			catch(Exception)
			{
			}
		}
	}
}
