/*
 * Writes browser-control feature settings under registry keys named for the running executable. It
 * maps a version number to an emulation value, and it can also read the installed browser version
 * from the registry.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.AccessControl;
using System.Security.Permissions;
using Microsoft.Win32;

namespace Alvorio.QB.ZLGLCommon
{
	public class WebBrowserBiz
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetWebBrowserFeatures(int ieVersion)
		{
			// Skips the registry writes when the code runs inside a designer rather than in the
			// running application.
			if (!LicenseManager.UsageMode.Equals(LicenseUsageMode.Runtime))
			{
				return;
			}
			string fileName = Path.GetFileName(Process.GetCurrentProcess().MainModule.FileName);
			uint emulationMode = GeoEmulationModee(ieVersion);
			string name = EncryptedStrings.Get(2198);
			// Registry.SetValue creates the key if it is missing. The value name is the bare
			// executable file name, so the setting follows that exe name.
			Registry.SetValue(name + EncryptedStrings.Get(2352), fileName, emulationMode, RegistryValueKind.DWord);
			Registry.SetValue(name + EncryptedStrings.Get(2406), fileName, 1, RegistryValueKind.DWord);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static int GetBrowserVersion()
		{
			int result = 0;
			using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(EncryptedStrings.Get(2490), RegistryKeyPermissionCheck.ReadSubTree, RegistryRights.QueryValues))
			{
				object value = registryKey.GetValue(EncryptedStrings.Get(2566));
				if (value == null)
				{
					value = registryKey.GetValue(EncryptedStrings.Get(2590));
					if (value == null)
					{
						throw new ApplicationException(EncryptedStrings.Get(2608));
					}
				}
				// Keeps only the text before the first dot, so "11.0.9600" gives 11. If the parse
				// fails, result stays 0 and the check below throws.
				int.TryParse(value.ToString().Split('.')[0], out result);
			}
			if (result < 7)
			{
				throw new ApplicationException(EncryptedStrings.Get(2692));
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static uint GeoEmulationModee(int browserVersion)
		{
			// The starting value is the fallback: any version outside 7–11, such as 6 or 12, maps
			// to 11000.
			uint result = 11000u;
			switch (browserVersion)
			{
			case 7:
				result = 7000u;
				break;
			case 8:
				result = 8000u;
				break;
			case 9:
				result = 9000u;
				break;
			case 10:
				result = 10000u;
				break;
			case 11:
				result = 11000u;
				break;
			}
			return result;
		}
	}
}
