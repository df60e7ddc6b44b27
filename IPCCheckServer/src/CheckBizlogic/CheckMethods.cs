/*
 * Reports whether a registry key exists by opening a subkey under the hive named by the root
 * string; a null or unrecognised root name yields false without touching the registry.
 */
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace IPCCheckServer.CheckBizlogic
{
	public class CheckMethods
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CheckReg(string registryType, string registryPath)
		{
			if (registryType != null)
			{
				RegistryKey registryKey;
				// Hive names are matched case-sensitively and in full, so "HKLM" or
				// "hkey_local_machine" falls through to a null key and a false result.
				if (registryType == "HKEY_LOCAL_MACHINE")
				{
					registryKey = Registry.LocalMachine.OpenSubKey(registryPath);
				}
				else
				{
					if (registryType == "HKEY_CURRENT_USER")
					{
						registryKey = Registry.CurrentUser.OpenSubKey(registryPath);
					}
					else
					{
						if (registryType == "HKEY_CLASSES_ROOT")
						{
							registryKey = Registry.ClassesRoot.OpenSubKey(registryPath);
						}
						else
						{
							if (registryType == "HKEY_USERS")
							{
								registryKey = Registry.Users.OpenSubKey(registryPath);
							}
							else
							{
								if (registryType == "HKEY_CURRENT_CONFIG")
								{
									registryKey = Registry.CurrentConfig.OpenSubKey(registryPath);
								}
								else
								{
									registryKey = null;
								}
							}
						}
					}
				}
				// OpenSubKey opens the key read-only and returns null when the subkey is absent,
				// so a non-null key is taken as proof that it exists.
				if (registryKey != null)
				{
					return true;
				}
			}
			return false;
		}
	}
}
