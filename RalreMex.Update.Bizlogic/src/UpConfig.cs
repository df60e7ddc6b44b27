/*
 * Holds update settings in one shared instance: a caller sets ConfigPath, then Init reads the XML
 * file there and fills the title, target name, package size, guid and update list address. The
 * other properties are plain stored values, except that CurrentVersion and CurrentName substitute
 * fixed text when empty. Two static helpers time intervals with the Windows performance counter.
 * GetStartTick must run before GetSpanSecond, because only GetStartTick loads the shared
 * frequency.
 */
using Alvorio.CommonUI.Forms;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Xml;

namespace RalreMex.Update.Bizlogic
{
	public class UpConfig
	{
		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceCounter(ref long count);

		[DllImport("Kernel32.dll")]
		private static extern bool QueryPerformanceFrequency(ref long count);

		private static UpConfig m_Instance;

		private string m_CurrentVersion = "";

		private string m_Name = "";

		public bool IsUpdate = true;

		private static long freq;

		private string m_UpStyle;

		private string m_MainHandle;

		private string m_ConfigPath;

		private string m_TargetName;

		private string m_Title;

		private string m_SoftGuid;

		private int m_PackageSize;

		private string m_UpdateListUrl;

		/// <summary>
		/// 更新方式
		/// </summary>
		public string UpStyle
		{
			get
			{
				return this.m_UpStyle;
			}
			set
			{
				this.m_UpStyle = value;
			}
		}

		/// <summary>
		/// 启动父程序的名称
		/// </summary>
		public string MainHandle
		{
			get
			{
				return this.m_MainHandle;
			}
			set
			{
				this.m_MainHandle = value;
			}
		}

		/// <summary>
		/// 配置文件的地址
		/// </summary>
		public string ConfigPath
		{
			get
			{
				return this.m_ConfigPath;
			}
			set
			{
				this.m_ConfigPath = value;
			}
		}

		/// <summary>
		/// 启动文件的名称
		/// </summary>
		public string TargetName
		{
			get
			{
				return this.m_TargetName;
			}
			set
			{
				this.m_TargetName = value;
			}
		}

		/// <summary>
		/// A null or empty stored version reads back as a fixed placeholder text, so callers never
		/// get null or an empty string here.
		/// </summary>
		public string CurrentVersion
		{
			get
			{
				if (!string.IsNullOrEmpty(this.m_CurrentVersion))
				{
					return this.m_CurrentVersion;
				}
				return "无";
			}
			set
			{
				this.m_CurrentVersion = value;
			}
		}

		/// <summary>
		/// A null stored name reads back as an empty string.
		/// </summary>
		public string CurrentName
		{
			get
			{
				if (!string.IsNullOrEmpty(this.m_Name))
				{
					return this.m_Name;
				}
				return "";
			}
			set
			{
				this.m_Name = value;
			}
		}

		/// <summary>
		/// 当前对话框标题
		/// </summary>
		public string Title
		{
			get
			{
				return this.m_Title;
			}
			set
			{
				this.m_Title = value;
			}
		}

		/// <summary>
		/// 已知的 guid
		/// </summary>
		public string SoftGuid
		{
			get
			{
				return this.m_SoftGuid;
			}
			set
			{
				this.m_SoftGuid = value;
			}
		}

		/// <summary>
		/// 包大小
		/// </summary>
		public int PackageSize
		{
			get
			{
				return this.m_PackageSize;
			}
			set
			{
				this.m_PackageSize = value;
			}
		}

		/// <summary>
		/// 更新列表文件的地址
		/// </summary>
		public string UpdateListUrl
		{
			get
			{
				return this.m_UpdateListUrl;
			}
			set
			{
				this.m_UpdateListUrl = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private UpConfig()
		{
		}

		/// <summary>
		/// 获取实例的方法。
		/// </summary>
		public static UpConfig Instance
		{
			// Creates the instance on first access. Later reads return the same object, so
			// settings written through one reference are seen by every caller.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (UpConfig.m_Instance == null)
				{
					UpConfig.m_Instance = new UpConfig();
				}
				return UpConfig.m_Instance;
			}
		}

		/// <summary>
		/// 初始化信息
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool Init()
		{
			// When the file is absent, this shows a message and returns false, leaving earlier
			// property values untouched.
			if (!File.Exists(this.ConfigPath))
			{
				new MessageForm("配置文件不存在！", MessageForm.DialogStyle.Normal);
				return false;
			}
			XmlDocument xmlDocument = new XmlDocument();
			xmlDocument.Load(this.ConfigPath);
			// Each node must exist and package must hold integer text. Otherwise these lines throw
			// instead of returning false.
			this.Title = xmlDocument.SelectSingleNode("root/title").InnerText;
			this.TargetName = xmlDocument.SelectSingleNode("root/mainname").InnerText;
			this.PackageSize = int.Parse(xmlDocument.SelectSingleNode("root/package").InnerText);
			this.SoftGuid = xmlDocument.SelectSingleNode("root/guid").InnerText;
			// The url node text is passed through Trip3DES before it is stored.
			this.UpdateListUrl = new Trip3DES().DecryptString4One(xmlDocument.SelectSingleNode("root/url").InnerText);
			// Appends the guid and ".txt", so a result of "list/" with guid "g1" becomes
			// "list/g1.txt". This relies on SoftGuid being read on the line before.
			this.UpdateListUrl = this.UpdateListUrl + this.SoftGuid + ".txt";
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static long GetStartTick()
		{
			long startTick = 0L;
			// The frequency is queried only on the first call and cached in the static field for
			// all later timings.
			if (UpConfig.freq == 0L)
			{
				UpConfig.QueryPerformanceFrequency(ref UpConfig.freq);
			}
			UpConfig.QueryPerformanceCounter(ref startTick);
			return startTick;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static double GetSpanSecond(long startTick)
		{
			long currentTick = 0L;
			UpConfig.QueryPerformanceCounter(ref currentTick);
			long elapsedTicks = currentTick - startTick;
			// Divides elapsed ticks by ticks per second. With a frequency of 10,000,000 and
			// 25,000,000 elapsed ticks, this returns 2.5. If GetStartTick never ran, freq is zero
			// and the division gives infinity or NaN.
			return (double)elapsedTicks / (double)UpConfig.freq;
		}
	}
}
