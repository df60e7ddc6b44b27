/*
 * Starts the program by hooking exception logging and setting up a log4net rolling file log, then
 * filling the shared iWebContext parameter dictionary from either one URL-style argument or
 * flag/value arguments. Without the key from entry 890 it stops at once. With the entry 4042 key
 * present it first writes or refreshes a classes-root registry entry that points at this
 * executable. A named mutex built from the product name and the 890 value lets the first such
 * instance go on to HttpServer.Init, and any later one exits.
 */
using iWebNet;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Layout;
using Microsoft.Win32;
using StringTable;
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace iWebNet
{
	class Program
	{
		/// <summary>
		/// Kept in a static field so the owned Mutex stays referenced after ExistRunningInstance
		/// returns.
		/// </summary>
		static Mutex mutex;
		[MethodImpl(MethodImplOptions.NoInlining)]
		[STAThread]
		static void Main(string[] args)
		{
			Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);  //UI线程未捕获异常处理事件（UI主线程）
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);  //非UI线程未捕获异常处理事件(例如自己创建的一个子线程)
			InitLog4netCfg(Level.Info);

			// Only the first argument decides the branch; when it lacks entry 3998, every argument
			// is scanned as a flag instead.
			if (args.Length > 0 && args[0].Contains(StringTable.LocalizedStrings.x18ZyIKtY(3998)))
			{
				// Trailing slashes are stripped so they don't stick to the last value, e.g. a tail
				// "#a=1&b=2/" gives b = "2".
				args[0] = args[0].TrimEnd('/');
				string[] urlInfo1 = args[0].Replace(StringTable.LocalizedStrings.x18ZyIKtY(3998), StringTable.LocalizedStrings.x18ZyIKtY(4008)).Split('#');
				iWebContext.Instance.Dic_Param.Clear();
				// Parameters are read only when exactly one '#' is present. A '&' pair without
				// '=' is skipped, and a repeated key keeps its last value.
				if (urlInfo1.Length == 2)
				{
					foreach (var item in urlInfo1[1].Split('&'))
					{
						// Only the first two parts are used, so "a=1=2" stores "1".
						var kvInfo = item.Split('=');
						if (kvInfo.Length < 2)
							continue;
						iWebContext.Instance.Dic_Param[kvInfo[0]] = kvInfo[1];
					}
				}
			}
			else
			{
				for (int i = 0; i < args.Length; i++)
				{
					if (args[i].Equals(StringTable.LocalizedStrings.x18ZyIKtY(4014), StringComparison.OrdinalIgnoreCase))
					{
						// A flag given as the last argument has no value and is ignored; the value
						// after a flag is not skipped and is tested as a flag on the next pass.
						if (i + 1 < args.Length)
						{
							// Add throws on a repeated flag, and that exception escapes Main.
							iWebContext.Instance.Dic_Param.Add(StringTable.LocalizedStrings.x18ZyIKtY(890), args[i + 1]);
						}
					}
					else if (args[i].Equals(StringTable.LocalizedStrings.x18ZyIKtY(4024), StringComparison.OrdinalIgnoreCase))
					{
						if (i + 1 < args.Length)
						{
							iWebContext.Instance.Dic_Param.Add(StringTable.LocalizedStrings.x18ZyIKtY(968), args[i + 1]);
						}
					}
					else if (args[i].StartsWith(StringTable.LocalizedStrings.x18ZyIKtY(4036)))
					{
						// Substring(1) removes just the first character; the rest becomes a key
						// with an empty value.
						iWebContext.Instance.Dic_Param.Add(args[i].Substring(1), "");
					}
				}
			}

			if (!iWebContext.Instance.Dic_Param.ContainsKey(StringTable.LocalizedStrings.x18ZyIKtY(890)))
			{
				return;
			}

			// Only the key's presence matters, not its value.
			if (iWebContext.Instance.Dic_Param.ContainsKey(StringTable.LocalizedStrings.x18ZyIKtY(4042)))   //install URLProtol
			{
				installURLProtocol(iWebContext.Instance.Dic_Param[StringTable.LocalizedStrings.x18ZyIKtY(890)]);
			}

			if (ExistRunningInstance(iWebContext.Instance.Dic_Param[StringTable.LocalizedStrings.x18ZyIKtY(890)]))
			{
				// Exit ends the process here, so the return below is not reached.
				Environment.Exit(0);
				return;
			}
			HttpServer httpService = new HttpServer();
			httpService.Init();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void CurrentDomain_ProcessExit(object sender, EventArgs e)
		{

		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// A thrown object that is not an Exception leaves ex null, and only the message is
			// logged.
			Exception ex = e.ExceptionObject as Exception;
			// The logger is null if the handler runs before InitLog4netCfg finishes.
			if (iWebContext.Instance.myLogger != null)
			{
				iWebContext.Instance.myLogger.Error(StringTable.LocalizedStrings.x18ZyIKtY(4048), ex);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
		{
			if (iWebContext.Instance.myLogger != null)
			{
				iWebContext.Instance.myLogger.Error(StringTable.LocalizedStrings.x18ZyIKtY(4116), e.Exception);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool ExistRunningInstance(string CAType)
		{
			bool firstInstatce;
			// createdNew is false when another process already holds this name, so each CAType
			// value gets its own single instance.
			mutex = new Mutex(true, string.Format(StringTable.LocalizedStrings.x18ZyIKtY(4174), Application.ProductName, CAType), out firstInstatce);
			return !firstInstatce;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void installURLProtocol(string CAType)
		{
			// Any exception, such as lacking write access to the classes root, is swallowed so
			// startup continues.
			try
			{
				string registryPath = string.Format(StringTable.LocalizedStrings.x18ZyIKtY(4192), StringTable.LocalizedStrings.x18ZyIKtY(4208), CAType);
				string iwebnetpath = Application.ExecutablePath;
				// When the key exists but its command subkey does not, control falls through and
				// the key is rebuilt.
				if (Registry.ClassesRoot.OpenSubKey(registryPath) != null)
				{
					RegistryKey cmdpath = Registry.ClassesRoot.OpenSubKey(registryPath + StringTable.LocalizedStrings.x18ZyIKtY(4226), true);
					if (cmdpath != null)
					{
						// A missing default value makes ToString throw, which lands in the catch.
						string versionnetpath = cmdpath.GetValue("").ToString();
						var readpath = string.Format(StringTable.LocalizedStrings.x18ZyIKtY(4268), iwebnetpath);
						// The command is rewritten only when the stored path differs, ignoring
						// case, e.g. after the executable moved.
						if (!versionnetpath.Equals(readpath, StringComparison.CurrentCultureIgnoreCase))
						{
							cmdpath.SetValue("", readpath);
						}
						return;
					}

				}
				// CreateSubKey also opens the key if it already exists.
				RegistryKey register = Registry.ClassesRoot.CreateSubKey(registryPath);
				register.SetValue("", registryPath + StringTable.LocalizedStrings.x18ZyIKtY(4292));
				register.SetValue(StringTable.LocalizedStrings.x18ZyIKtY(4314), "");
				RegistryKey shellkey = register.CreateSubKey(StringTable.LocalizedStrings.x18ZyIKtY(4342));
				RegistryKey open = shellkey.CreateSubKey(StringTable.LocalizedStrings.x18ZyIKtY(4356));
				RegistryKey openURL = open.CreateSubKey(StringTable.LocalizedStrings.x18ZyIKtY(4368));
				openURL.SetValue("", string.Format(StringTable.LocalizedStrings.x18ZyIKtY(4268), iwebnetpath));

			}
			catch (Exception)
			{

			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void InitLog4netCfg(Level level)
		{
			log4net.Repository.Hierarchy.Hierarchy hierarchy = (log4net.Repository.Hierarchy.Hierarchy)LogManager.CreateRepository(StringTable.LocalizedStrings.x18ZyIKtY(4386));
			RollingFileAppender appender = new RollingFileAppender();
			appender.Name = StringTable.LocalizedStrings.x18ZyIKtY(4412);
			appender.AppendToFile = true;
			appender.File = string.Format(StringTable.LocalizedStrings.x18ZyIKtY(4448));
			appender.ImmediateFlush = true;
			appender.MaxSizeRollBackups = 30;
			// With StaticLogFileName false, the date pattern is added to each file name, and up to
			// 30 dated files are kept.
			appender.StaticLogFileName = false;
			appender.DatePattern = StringTable.LocalizedStrings.x18ZyIKtY(4470);
			appender.RollingStyle = RollingFileAppender.RollingMode.Date;
			PatternLayout layout = new PatternLayout();
			layout.ConversionPattern = StringTable.LocalizedStrings.x18ZyIKtY(4516);
			// ActivateOptions must run after the properties are set, or the settings are not
			// applied.
			layout.ActivateOptions();
			appender.Layout = layout;
			appender.Encoding = Encoding.UTF8;
			appender.ActivateOptions();
			hierarchy.Root.Level = level;
			hierarchy.Root.AddAppender(appender);
			hierarchy.Configured = true;
			// This also attaches the appender to the default repository, which is where the
			// GetLogger call below, given no repository name, takes its logger from.
			BasicConfigurator.Configure(appender);
			iWebContext.Instance.myLogger = LogManager.GetLogger(StringTable.LocalizedStrings.x18ZyIKtY(4548));
		}

	}
}
