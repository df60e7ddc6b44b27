/*
 * Sets up and launches a single-instance Windows Forms tool. Main first registers handlers for
 * UI-thread and other-thread exceptions and parses switches into DetectionContext.Instance. A
 * named event then keeps a second launch from going on. After that, log4net is configured from the
 * parsed level and several background jobs are queued on the thread pool. Configuration, resource
 * install, optional IPC and the UI culture are then set up on the main thread, and the work ends
 * in a StartupStep run by a TaskRunner.
 */
using System;
using System.Configuration;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Bootstrap;
using DetectionTool2;
using Launcher;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using MessageObject;
using MessageObject.Bizlogic;
using MessageObject.Helpers;
using OsVersionCheck;
using ResourceInstaller;
using ResourceStrings;
using TaskHosting;

namespace AppStartup
{
	internal static class Program
	{
		/// <summary>
		/// [STAThread] puts the main thread in a single-threaded apartment, which Windows Forms
		/// dialogs and controls need.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		[STAThread]
		private static void Main(string[] args)
		{
			// Handlers go on first so later startup failures reach them. ThreadException covers
			// the Windows Forms UI thread, and UnhandledException covers other threads, such as
			// the pool work queued below.
			Application.ThreadException += Program.OnThreadException;
			AppDomain.CurrentDomain.UnhandledException += Program.OnUnhandledException;
			// Must run before ConfigureLogging, because it may set the LogLevel passed there.
			Program.ParseArguments(args);
			bool createdNew;
			// Auto-reset and unsignaled at first; createdNew is false when another process already
			// holds an event of this name.
			Program.InstanceHandle = new EventWaitHandle(false, EventResetMode.AutoReset, StringLookup.UDFpzHcC5w(1954), out createdNew);
			if (!createdNew)
			{
				// A later launch only signals the running instance's event and exits, before
				// logging or any background work starts.
				Program.InstanceHandle.Set();
				return;
			}
			Program.ConfigureLogging(DetectionContext.Instance.LogLevel);
			// Until this point log is null, which is why both exception handlers test it before
			// logging.
			Program.log = LogManager.GetLogger(StringLookup.UDFpzHcC5w(1982));
			// Pool work items run alongside the rest of Main and nothing here waits for them, so
			// their order against InitializeConfiguration and each other is not fixed.
			ThreadPool.QueueUserWorkItem(new WaitCallback(SynFenlaRex.InitSys), null);
			// Queued only when the URL is not empty and IsWindows11 returns false.
			if (DetectionContext.Instance.Download_UrlIEx86 != "" && !WindowsVersionChecker.IsWindows11())
			{
				ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadSetup.GetSetup), null);
			}
			if (DetectionContext.Instance.Download_UrlFAQ != "")
			{
				ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadSetup.DownFaqtxt), null);
			}
			ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadSetup.StartCADriver), null);
			ThreadPool.QueueUserWorkItem(new WaitCallback(CheckCommon.CleariWebOAFile), null);
			ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadSetup.StartiWebNet), null);
			// Queued only when BQADInfo is neither empty nor equal to the looked-up value.
			if (DetectionContext.Instance.BQADInfo != "" && DetectionContext.Instance.BQADInfo != StringLookup.UDFpzHcC5w(1998))
			{
				ThreadPool.QueueUserWorkItem(new WaitCallback(DownloadSetup.DownADInfo), null);
			}
			Program.InitializeConfiguration();
			if (DetectionContext.Instance.UseIPCMode)
			{
				// Runs only when ParseArguments saw the IPC switch.
				IPCHelper.InitIPCEnv();
			}
			// Only the main thread's UI culture is set here, so pool threads started above keep
			// their own.
			Program.ApplyUICulture();
			DetectionContext.Instance.myLogger = Program.log;
			// ToolLauncher gets the raw arguments; Main ends once ExecuteTask returns.
			StartupStep step = new StartupStep(new ToolLauncher(args));
			TaskRunner runner = new TaskRunner();
			runner.SetTask(step);
			runner.ExecuteTask();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ConfigureLogging(log4net.Core.Level logLevel)
		{
			// The repository name includes TOOL_NAME, so each tool gets its own log repository.
			Hierarchy hierarchy = (Hierarchy)LogManager.CreateRepository(StringLookup.UDFpzHcC5w(2010) + DetectionContext.Instance.TOOL_NAME);
			// Rolls by date; with StaticLogFileName false the date pattern becomes part of the
			// file name, up to 90 old files are kept, and ImmediateFlush writes each event at
			// once.
			RollingFileAppender rollingFileAppender = new RollingFileAppender
			{
				Name = StringLookup.UDFpzHcC5w(2022) + DetectionContext.Instance.TOOL_NAME,
				AppendToFile = true,
				File = string.Format(StringLookup.UDFpzHcC5w(2044), new object[0]),
				ImmediateFlush = true,
				MaxSizeRollBackups = 90,
				StaticLogFileName = false,
				DatePattern = StringLookup.UDFpzHcC5w(2066),
				RollingStyle = RollingFileAppender.RollingMode.Date
			};
			PatternLayout patternLayout = new PatternLayout
			{
				ConversionPattern = StringLookup.UDFpzHcC5w(2098)
			};
			// log4net applies layout and appender settings only when ActivateOptions is called
			// after they are set.
			patternLayout.ActivateOptions();
			rollingFileAppender.Layout = patternLayout;
			rollingFileAppender.Encoding = Encoding.UTF8;
			rollingFileAppender.ActivateOptions();
			hierarchy.Root.Level = logLevel;
			hierarchy.Root.AddAppender(rollingFileAppender);
			hierarchy.Configured = true;
			// Also attaches the appender to the default repository, which is where the GetLogger
			// call in Main gets its logger.
			log4net.Config.BasicConfigurator.Configure(rollingFileAppender);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ParseArguments(string[] args)
		{
			// Matches ignore case and skip unknown switches; if both log-level switches are given,
			// the later one wins.
			foreach (string arg in args)
			{
				if (arg.Equals(StringLookup.UDFpzHcC5w(2130), StringComparison.OrdinalIgnoreCase))
				{
					DetectionContext.Instance.DebugFlag = true;
				}
				else if (arg.Equals(StringLookup.UDFpzHcC5w(2142), StringComparison.OrdinalIgnoreCase))
				{
					DetectionContext.Instance.runMode = RunMode.CaServerMode;
				}
				else if (arg.Equals(StringLookup.UDFpzHcC5w(2150), StringComparison.OrdinalIgnoreCase))
				{
					DetectionContext.Instance.UseIPCMode = true;
				}
				else if (arg.Equals(StringLookup.UDFpzHcC5w(2162), StringComparison.OrdinalIgnoreCase))
				{
					DetectionContext.Instance.LogLevel = log4net.Core.Level.Info;
				}
				else if (arg.Equals(StringLookup.UDFpzHcC5w(2174), StringComparison.OrdinalIgnoreCase))
				{
					DetectionContext.Instance.LogLevel = log4net.Core.Level.Debug;
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void InitializeConfiguration()
		{
			DetectionContext.Instance.InitConfigParam();
			ResourceExtractor.Instance().InstallResources();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnThreadException(object sender, ThreadExceptionEventArgs e)
		{
			if (e.Exception is DeException)
			{
				DeException ex = e.Exception as DeException;
				if (Program.log != null)
				{
					Program.log.Error(StringLookup.UDFpzHcC5w(2188) + ex.ErrorCode, ex.InnerException);
				}
				// The error code and the message are the two arguments to string.Format.
				MessageBoxEx.Show(null, string.Format(ResourceTable.ResourceStrings.VICr0bfiaQ() + StringLookup.UDFpzHcC5w(2274), ex.ErrorCode, ex.Message), ResourceTable.ResourceStrings.提示, MessageBoxButtons.OK, new object[]
				{
					ResourceTable.ResourceStrings.确定
				});
				return;
			}
			if (Program.log != null)
			{
				Program.log.Error(StringLookup.UDFpzHcC5w(2292), e.Exception);
			}
			// Other exceptions show only their Message text.
			MessageBoxEx.Show(null, e.Exception.Message, ResourceTable.ResourceStrings.提示, MessageBoxButtons.OK, new object[]
			{
				ResourceTable.ResourceStrings.确定
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			if (e.ExceptionObject is DeException)
			{
				DeException ex = e.ExceptionObject as DeException;
				if (Program.log != null)
				{
					Program.log.Error(StringLookup.UDFpzHcC5w(2188) + ex.ErrorCode, ex.InnerException);
				}
				// A DeException with an empty ErrorCode is logged but shows no dialog.
				if (!ex.ErrorCode.Equals(""))
				{
					MessageBoxEx.Show(null, string.Format(ResourceTable.ResourceStrings.VICr0bfiaQ() + StringLookup.UDFpzHcC5w(2274), ex.ErrorCode, ex.Message), ResourceTable.ResourceStrings.提示, MessageBoxButtons.OK, new object[]
					{
						ResourceTable.ResourceStrings.确定
					});
				}
			}
			else
			{
				Exception exception = e.ExceptionObject as Exception;
				if (Program.log != null)
				{
					Program.log.Error(StringLookup.UDFpzHcC5w(2350), exception);
				}
				MessageBoxEx.Show(null, exception.Message, ResourceTable.ResourceStrings.提示, MessageBoxButtons.OK, new object[]
				{
					ResourceTable.ResourceStrings.确定
				});
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void ApplyUICulture()
		{
			string language = ConfigurationManager.AppSettings[StringLookup.UDFpzHcC5w(2496)];
			if (string.IsNullOrEmpty(language))
			{
				language = CultureInfo.InstalledUICulture.Name;
				// String.Contains is a substring test, so any culture name found within the
				// looked-up text is accepted; otherwise the fixed fallback is used.
				if (language == null || language == "" || !StringLookup.UDFpzHcC5w(2516).Contains(language))
				{
					language = StringLookup.UDFpzHcC5w(2542);
				}
				// Written back so later runs read the setting directly and skip this detection.
				SysHelper.ModifyAppSettings(StringLookup.UDFpzHcC5w(2496), language);
			}
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(language);
		}

		/// <summary>
		/// A static reference keeps the named event open for the life of the process, so later
		/// launches find it already created.
		/// </summary>
		public static EventWaitHandle InstanceHandle;

		private static ILog log;

		public static string ConfigText = "";
	}
}
