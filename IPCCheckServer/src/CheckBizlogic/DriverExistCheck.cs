/*
 * Checks whether the file named by DetectionContext.Instance.OcxVersionFileName exists in the
 * Windows system folder matching the OS bitness, and offers a repair that opens the FAQ page.
 * Check asks WMI for the OS architecture and falls back to the process pointer size if the query
 * throws. It then builds the folder path and tests for the file. Both methods return a ChkMsg
 * whose rtnResut gives the outcome and whose rtnExtends carries a message under key1 on failure.
 */
using MessageObject;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;

namespace IPCCheckServer.CheckBizlogic
{
	[CheckMethod(GName = CheckGroup.a建议修复项, Des_CN = "驱动安装检测", Xh = 69)]
	public class DriverExistCheck : CheckBase
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ChkMsg Check(object param)
		{
			string osArchitecture = string.Empty;
			try
			{
				ConnectionOptions options = new ConnectionOptions();
				ManagementScope scope = new ManagementScope("\\\\.\\ROOT\\cimv2", options);
				ObjectQuery query = new ObjectQuery("SELECT * FROM Win32_OperatingSystem");
				ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(scope, query);
				ManagementObjectCollection managementObjectCollection = managementObjectSearcher.Get();
				// If several OS objects come back, the last one's OSArchitecture wins; if none
				// come back, osArchitecture stays empty and syswow64 is chosen below.
				foreach (ManagementBaseObject managementBaseObject in managementObjectCollection)
				{
					ManagementObject managementObject = (ManagementObject)managementBaseObject;
					osArchitecture = managementObject["OSArchitecture"].ToString();
				}
			}
			catch (Exception)
			{
				// IntPtr.Size describes the running process, not the OS, so a 32-bit process on a
				// 64-bit OS reports "32-bit" here.
				if (IntPtr.Size == 4)
				{
					osArchitecture = "32-bit";
				}
				else
				{
					if (IntPtr.Size == 8)
					{
						osArchitecture = "64-bit";
					}
					else
					{
						// A pointer size of neither 4 nor 8 makes the check pass with a message
						// instead of failing.
						ChkMsg chkMsg = new ChkMsg();
						chkMsg.rtnResut = true;
						chkMsg.rtnMsg = "未获取到操作系统信息";
						return chkMsg;
					}
				}
			}
			// GetDirectoryName drops the last segment, e.g. C:\Windows\system32 becomes
			// C:\Windows, before the bitness folder is appended.
			string systemDir = Path.GetDirectoryName(Environment.GetFolderPath(Environment.SpecialFolder.System));
			// Text starting with "32" (e.g. "32-bit" or a localized form) selects system32; any
			// other value, including an empty one, selects syswow64.
			if (osArchitecture.StartsWith("32", StringComparison.Ordinal))
			{
				systemDir += "\\system32\\";
			}
			else
			{
				systemDir += "\\syswow64\\";
			}
			ChkMsg result;
			if (!File.Exists(systemDir + DetectionContext.Instance.OcxVersionFileName))
			{
				result = new ChkMsg
				{
					rtnResut = false,
					rtnExtends = new Dictionary<string, string>
					{
						{
							"key1",
							"设备驱动未安装"
						}
					}
				};
			}
			else
			{
				result = new ChkMsg
				{
					rtnResut = true
				};
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ChkMsg Repair(object state)
		{
			Process process = null;
			try
			{
				process = new Process();
				process.StartInfo.Arguments = DetectionContext.Instance.FAQ_Url;
				// mshta.exe is located from SystemRoot, independent of the folder chosen in Check.
				process.StartInfo.FileName = Environment.GetEnvironmentVariable("SystemRoot") + "\\system32\\mshta.exe";
				process.Start();
			}
			catch (Exception)
			{
				return new ChkMsg
				{
					rtnResut = false,
					rtnExtends = new Dictionary<string, string>
					{
						{
							"key1",
							"无法启动帮助网页"
						}
					}
				};
			}
			// Success here means only that Process.Start did not throw.
			return new ChkMsg
			{
				rtnResut = true
			};
		}
	}
}
