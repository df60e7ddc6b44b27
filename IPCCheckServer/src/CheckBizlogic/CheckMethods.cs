using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace IPCCheckServer.CheckBizlogic
{
	/// <summary>
	/// Registry helper; the hive is chosen by its full name, e.g. "HKEY_CURRENT_USER".
	/// </summary>
	public class CheckMethods
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CheckReg(string registryType, string registryPath)
		{
			// A null hive name skips the lookup entirely.
			bool flag = registryType != null;
			if (flag)
			{
				bool flag2 = registryType == "HKEY_LOCAL_MACHINE";
				RegistryKey registryKey;
				if (flag2)
				{
					registryKey = Registry.LocalMachine.OpenSubKey(registryPath);
				}
				else
				{
					bool flag3 = registryType == "HKEY_CURRENT_USER";
					if (flag3)
					{
						registryKey = Registry.CurrentUser.OpenSubKey(registryPath);
					}
					else
					{
						bool flag4 = registryType == "HKEY_CLASSES_ROOT";
						if (flag4)
						{
							registryKey = Registry.ClassesRoot.OpenSubKey(registryPath);
						}
						else
						{
							bool flag5 = registryType == "HKEY_USERS";
							if (flag5)
							{
								registryKey = Registry.Users.OpenSubKey(registryPath);
							}
							else
							{
								bool flag6 = registryType == "HKEY_CURRENT_CONFIG";
								if (flag6)
								{
									registryKey = Registry.CurrentConfig.OpenSubKey(registryPath);
								}
								else
								{
									// Any unrecognized hive name leaves the key null.
									registryKey = null;
								}
							}
						}
					}
				}
				bool flag7 = registryKey != null;
				if (flag7)
				{
					return true;
				}
			}
			return false;
		}
	}
}
