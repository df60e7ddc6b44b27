/*
 * Builds paths and names for temporary files, and turns a date-time into text.
 * GetUniqueTempFilePath uses the system temp folder, or inside a web request a folder under the
 * application path that it creates when absent. It then joins that folder with a name from
 * GetUniqueTempFileName, made of the prefix, a separator, a fresh GUID and the extension.
 */
using System;
using System.IO;
using System.Threading;
using System.Web;

namespace Alvorio.PingBiao.Bizlogic2
{
	/// <summary>
	/// The constructor is protected and the class abstract, so it is never created directly; every
	/// member shown is static.
	/// </summary>
	public abstract class Tools
	{

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetUniqueTempFilePath(string beginWith, string fileExtension)
		{
			string tempFolder = System.IO.Path.GetTempPath();
			if (System.Web.HttpContext.Current != null)
			{
				// Maps a path relative to the application root to a physical folder on the server.
				string appTempFolder = System.Web.HttpContext.Current.Server.MapPath(System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(68738));
				if (!System.IO.Directory.Exists(appTempFolder))
				{
					System.IO.Directory.CreateDirectory(appTempFolder);
				}
				tempFolder = appTempFolder;
			}
			System.Threading.Thread.Sleep(1);
			return System.IO.Path.Combine(tempFolder, Tools.GetUniqueTempFileName(beginWith, fileExtension));
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetUniqueTempFileName(string beginWith, string fileExtension)
		{
			System.Threading.Thread.Sleep(1);
			string guidText = System.Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), StringTable.StringTable.GetString2(23263));
			// The separator also used between prefix and GUID is first replaced out of the GUID
			// guidText.
			return beginWith + StringTable.StringTable.GetString2(68788) + guidText + fileExtension;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetDateString(System.DateTime d)
		{
			// Parts are not zero-padded, so month 3 gives "3", not "03", and millisecond 4 gives
			// "4".
			return d.Year.ToString() + StringTable.StringTable.GetString2(68794) + d.Month.ToString() + StringTable.StringTable.GetString2(68794) + d.Day.ToString() + StringTable.StringTable.GetString2(68794) + d.Hour.ToString() + StringTable.StringTable.GetString2(68794) + d.Minute.ToString() + StringTable.StringTable.GetString2(68794) + d.Second.ToString() + StringTable.StringTable.GetString2(68794) + d.Millisecond.ToString();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected Tools()
		{
		}
	}
}
