/*
 * Reads executable paths from registry values and checks whether a matching process is running.
 * Each lookup returns an empty string when the input, key or value is absent.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Microsoft.Win32;

namespace Alvorio.QB.ZLGLCommon
{
	public class Reg
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetExePath(string SoftReg)
		{
			if (string.IsNullOrEmpty(SoftReg))
			{
				return "";
			}
			// Reads the unnamed default value of a key under HKEY_CLASSES_ROOT, then strips two
			// fixed fragments from that text and trims the result.
			RegistryKey registryKey = Registry.ClassesRoot.OpenSubKey(SoftReg);
			if (registryKey == null)
			{
				return "";
			}
			object value = registryKey.GetValue("");
			if (value == null)
			{
				return "";
			}
			return value.ToString().Replace(EncryptedStrings.Get(2020), "").Replace(EncryptedStrings.Get(2032), "")
				.Trim();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetExePath(string softReg, string regKeyName)
		{
			if (string.IsNullOrEmpty(softReg))
			{
				return "";
			}
			// Picks the 64-bit or 32-bit registry view to match the operating system, so a 32-bit
			// process still reads the native LocalMachine hive.
			RegistryKey registryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, Environment.Is64BitOperatingSystem ? RegistryView.Registry64 : RegistryView.Registry32).OpenSubKey(softReg);
			if (registryKey == null)
			{
				return "";
			}
			object value = registryKey.GetValue(regKeyName);
			if (value == null)
			{
				return "";
			}
			return value.ToString().Replace(EncryptedStrings.Get(2040), "").Trim();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CheckIfOpenProcess(string processName)
		{
			Process[] processes = Process.GetProcesses();
			foreach (Process process in processes)
			{
				// Case-sensitive substring match on names without ".exe": with processName "note",
				// a process named "notepad" returns true.
				if (process.ProcessName.Contains(processName))
				{
					return true;
				}
			}
			return false;
		}
	}
}
