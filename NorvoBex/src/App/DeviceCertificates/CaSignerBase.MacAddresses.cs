/*
 * Builds hardware identification strings for the machine: a preferred list of MAC addresses, a
 * disk identifier from a WMI query, and a combined machine key. GetPreferredMacAddress sorts
 * adapters into tiers, narrows them to wired or else wireless addresses, and joins them with
 * JoinMacAddresses. IsVirtualAdapter filters adapters by name, description and interface type.
 * GetCurrentMachineKeyWithAllMac reads a registry value, joins the device-id keys with several
 * hardware ids, and strips control and punctuation characters. Every public method here returns an
 * empty string when anything inside it throws.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Text;
using System.Management;
using NorvoBex;
using System.Runtime.CompilerServices;

namespace App.DeviceCertificates
{
	internal abstract partial class CaSignerBase : CABase
	{
		/// <summary>
		/// Picks MACs in tiers: non-virtual adapters that are up come first, then non-virtual
		/// adapters that are down or loopback, then any adapter that is up. Only wired addresses
		/// are kept, or wireless ones if no wired ones exist.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetPreferredMacAddress()
		{
			try
			{
				Console.WriteLine(Localization.StringTable.YmrNjh9vkR9(90642));
				NetworkInterface[] networkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
				List<string> allMacs = new List<string>();
				List<string> ethernetAndGigabitEthernetMacs = new List<string>();
				List<string> otherValidMacs = new List<string>();
				NetworkInterface[] array = networkInterfaces;
				foreach (NetworkInterface nic in array)
				{
					// Up, non-loopback adapters feed allMacs and the first-choice list; every
					// other adapter falls through to otherValidMacs below.
					if (nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback)
					{
						string mac = nic.GetPhysicalAddress().ToString();
						if (!string.IsNullOrEmpty(mac))
						{
							// The same replacement is applied in both loops so that the strings
							// compared by Contains in the second loop match.
							mac = mac.Replace(Localization.StringTable.YmrNjh9vkR9(85868), Localization.StringTable.YmrNjh9vkR9(69476));
							allMacs.Add(mac);
							if (!IsVirtualAdapter(nic))
							{
								ethernetAndGigabitEthernetMacs.Add(mac);
							}
						}
						continue;
					}
					string mac2 = nic.GetPhysicalAddress().ToString();
					if (!string.IsNullOrEmpty(mac2))
					{
						mac2 = mac2.Replace(Localization.StringTable.YmrNjh9vkR9(85868), Localization.StringTable.YmrNjh9vkR9(69476));
						if (!IsVirtualAdapter(nic))
						{
							otherValidMacs.Add(mac2);
						}
					}
				}
				// Example: one physical NIC that is up plus a Wi-Fi card that is down gives only
				// the NIC's MAC; with no physical NIC up, the down card's MAC is used.
				List<string> preferredMacs = ((ethernetAndGigabitEthernetMacs.Count > 0) ? ethernetAndGigabitEthernetMacs : otherValidMacs);
				if (preferredMacs.Count == 0)
				{
					preferredMacs = allMacs;
				}
				List<string> wiredMacs = new List<string>();
				List<string> wirelessMacs = new List<string>();
				array = networkInterfaces;
				// Second pass classifies the chosen MACs by interface type. Types other than
				// Ethernet, GigabitEthernet and Wireless80211 are dropped here, so the result can
				// be empty even when preferredMacs is not.
				foreach (NetworkInterface nic2 in array)
				{
					string mac3 = nic2.GetPhysicalAddress().ToString();
					if (string.IsNullOrEmpty(mac3))
					{
						continue;
					}
					mac3 = mac3.Replace(Localization.StringTable.YmrNjh9vkR9(85868), Localization.StringTable.YmrNjh9vkR9(69476));
					if (preferredMacs.Contains(mac3))
					{
						if (nic2.NetworkInterfaceType == NetworkInterfaceType.Ethernet || nic2.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet)
						{
							wiredMacs.Add(mac3);
						}
						else if (nic2.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
						{
							wirelessMacs.Add(mac3);
						}
					}
				}
				string finalMacAddresses = "";
				// Wired addresses win outright; wireless ones are used only when no wired one was
				// found.
				if (wiredMacs.Count > 0)
				{
					finalMacAddresses = JoinMacAddresses(wiredMacs);
				}
				else if (wirelessMacs.Count > 0)
				{
					if (string.IsNullOrEmpty(finalMacAddresses))
					{
						finalMacAddresses = JoinMacAddresses(wirelessMacs);
					}
					else
					{
						finalMacAddresses = finalMacAddresses + Localization.StringTable.YmrNjh9vkR9(90672) + JoinMacAddresses(wirelessMacs);
					}
				}
				return finalMacAddresses;
			}
			catch
			{
				return "";
			}
		}

		/// <summary>
		/// Returns true when the lowercased name or description contains any of the fourteen marker
		/// strings, or when the type is Ppp, Tunnel or Unknown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static bool IsVirtualAdapter(NetworkInterface nic)
		{
			string nicName = nic.Name.ToLower();
			string nicDesc = nic.Description.ToLower();
			string[] array = new string[14]
			{
				Localization.StringTable.YmrNjh9vkR9(90678),
				Localization.StringTable.YmrNjh9vkR9(90696),
				Localization.StringTable.YmrNjh9vkR9(90706),
				Localization.StringTable.YmrNjh9vkR9(90716),
				Localization.StringTable.YmrNjh9vkR9(90726),
				Localization.StringTable.YmrNjh9vkR9(90748),
				Localization.StringTable.YmrNjh9vkR9(90764),
				Localization.StringTable.YmrNjh9vkR9(90788),
				Localization.StringTable.YmrNjh9vkR9(90806),
				Localization.StringTable.YmrNjh9vkR9(90822),
				Localization.StringTable.YmrNjh9vkR9(90838),
				Localization.StringTable.YmrNjh9vkR9(90876),
				Localization.StringTable.YmrNjh9vkR9(90890),
				Localization.StringTable.YmrNjh9vkR9(90902)
			};
			foreach (string str in array)
			{
				if (nicName.Contains(str) || nicDesc.Contains(str))
				{
					return true;
				}
			}
			return nic.NetworkInterfaceType == NetworkInterfaceType.Ppp || nic.NetworkInterfaceType == NetworkInterfaceType.Tunnel || nic.NetworkInterfaceType == NetworkInterfaceType.Unknown;
		}

		/// <summary>
		/// The separator goes before every entry except the first, so three MACs give two
		/// separators and an empty list gives an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string JoinMacAddresses(List<string> macList)
		{
			StringBuilder result = new StringBuilder();
			for (int i = 0; i < macList.Count; i++)
			{
				if (i > 0)
				{
					result.Append(Localization.StringTable.YmrNjh9vkR9(90930));
				}
				result.Append(macList[i]);
			}
			return result.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetHardDiskId()
		{
			try
			{
				string PCCpuSerial = "";
				ManagementObjectSearcher searcher = new ManagementObjectSearcher(Localization.StringTable.YmrNjh9vkR9(90940), Localization.StringTable.YmrNjh9vkR9(90964));
				// Each returned object overwrites the string, so with several results only the
				// last object's two properties are returned.
				foreach (ManagementObject managementObject in searcher.Get())
				{
					PCCpuSerial = managementObject[Localization.StringTable.YmrNjh9vkR9(91026)].ToString();
					PCCpuSerial = PCCpuSerial + Localization.StringTable.YmrNjh9vkR9(90672) + managementObject[Localization.StringTable.YmrNjh9vkR9(91054)].ToString();
					if (string.IsNullOrEmpty(PCCpuSerial))
					{
						break;
					}
				}
				return PCCpuSerial;
			}
			catch
			{
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCurrentMachineKeyWithAllMac()
		{
			try
			{
				object MachineGuid = null;
				// OpenSubKey returns null for a missing key, so a missing outer key makes the
				// chained call throw and the catch returns an empty string.
				Microsoft.Win32.RegistryKey MachineG = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(Localization.StringTable.YmrNjh9vkR9(89230), writable: false).OpenSubKey(Localization.StringTable.YmrNjh9vkR9(89244), writable: false);
				if (MachineG != null)
				{
					MachineGuid = MachineG.GetValue(Localization.StringTable.YmrNjh9vkR9(89324));
				}
				// Without this registry value no key is produced at all.
				if (MachineGuid == null)
				{
					return "";
				}
				string macAddresses = "";
				Dictionary<string, string> Macs = GetAllDeviceIds();
				if (Macs != null && Macs.Count > 0)
				{
					List<string> macList = new List<string>();
					// Only the dictionary keys are used; the values are ignored, and null or empty
					// keys are skipped.
					foreach (KeyValuePair<string, string> ssdd in Macs)
					{
						if (!string.IsNullOrEmpty(ssdd.Key))
						{
							macList.Add(ssdd.Key);
						}
					}
					macAddresses = string.Join(Localization.StringTable.YmrNjh9vkR9(90598), macList.ToArray());
				}
				// The five parts are joined in a fixed order: MACs, disk, CPU, motherboard,
				// registry value.
				string r = macAddresses + Localization.StringTable.YmrNjh9vkR9(87024) + GetHardDiskID() + Localization.StringTable.YmrNjh9vkR9(87024) + GetCPUID() + Localization.StringTable.YmrNjh9vkR9(87024) + GetMotherBoardSerialNumber() + Localization.StringTable.YmrNjh9vkR9(87024) + MachineGuid.ToString();
				r = r.Replace('\0'.ToString(), "");
				// Removes code points 0–8, 11, 12 and 14–47, keeping tab, line feed, carriage
				// return, digits and letters; for example "AA-BB 01" becomes "AABB01". A separator
				// made only of such characters would vanish as well.
				for (int i = 0; i <= 8; i++)
				{
					r = r.Replace(((char)i).ToString(), "");
				}
				r = r.Replace('\v'.ToString(), "");
				r = r.Replace('\f'.ToString(), "");
				for (int j = 14; j < 48; j++)
				{
					r = r.Replace(((char)j).ToString(), "");
				}
				return r;
			}
			catch (Exception)
			{
				return "";
			}
		}
	}
}
