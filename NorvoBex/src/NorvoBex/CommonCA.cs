/*
 * Collects hardware identifiers through WMI and the .NET network-interface API and joins them into
 * '@'-separated machine key strings in several variants. It also provides helpers that compare the
 * signer of a PKCS#7 signature, or a returned signer value, against expected certificate text.
 * Each single-value getter catches every exception and returns an empty string, so a failing WMI
 * query leaves an empty field in the key rather than raising an error. Most key builders first
 * read a "key" value from a fixed CLSID registry entry. They then concatenate the MAC, disk, CPU
 * and board fields in a fixed order and strip low control and punctuation characters. The variants
 * differ in their fields and in how much they strip, so their outputs for one machine are not
 * interchangeable.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Management;
using System.Runtime.InteropServices;
using System.Text;
using Alvorio.Ebpu.Api.EbpuSaas;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace NorvoBex
{
    internal abstract partial class CommonCA : CaContracts.TbFileBuilder
    {
        #region 微软加密API引入
        /// <summary>
        /// Handles from these CryptoAPI imports follow the usual lifetime: acquire a provider
        /// context, create a hash on it, hash data, derive a key from the hash, then destroy the
        /// key and the hash before releasing the context. A handle that is never destroyed or
        /// released stays allocated in the provider.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CryptDestroyHash")]
        public static extern bool CryptDestroyHash(
            IntPtr hHash);

        /// <summary>
        /// ExactSpelling with the W entry point and the Unicode charset binds straight to the
        /// wide-character export, so the container and provider names are marshalled as UTF-16 with
        /// no A/W name probing.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CryptAcquireContextW", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern bool CryptAcquireContext(ref IntPtr phProv, string pszContainer, string pszProvider, uint dwProvType, uint dwFlags);

        [DllImport("advapi32.dll", EntryPoint = "CryptCreateHash")]
        public static extern bool CryptCreateHash(IntPtr hProv, uint Algid, uint hKey, uint dwFlags, ref IntPtr phHash);

        [DllImport("advapi32.dll", EntryPoint = "CryptHashData")]
        public static extern bool CryptHashData(IntPtr hHash, byte[] pbData, uint dwDataLen, uint dwFlags);

        [DllImport("advapi32.dll", EntryPoint = "CryptDeriveKey")]
        public static extern bool CryptDeriveKey(IntPtr hProv, uint Algid, IntPtr hBaseData, uint dwFlags, ref IntPtr phKey);

        /// <summary>
        /// Only encrypt and decrypt set SetLastError, so Marshal.GetLastWin32Error is meaningful
        /// after these two calls alone. pdwcbEncryptedBuffer goes in as the plaintext length and
        /// comes back as the ciphertext length. dwBufLen is the capacity of pbData, which must
        /// leave room for block padding.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CryptEncrypt", SetLastError = true)]
        public static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, bool Final, int dwFlags, byte[] pbData, ref int pdwcbEncryptedBuffer, int dwBufLen);

        /// <summary>
        /// Decryption runs in place in pbData. pdwDataLen goes in as the ciphertext length and
        /// comes back as the plaintext length, which is shorter when padding is removed on the
        /// final block.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CryptDecrypt", SetLastError = true)]
        public static extern bool CryptDecrypt(IntPtr hKey, IntPtr hHash, bool Final, int dwFlags, byte[] pbData, ref int pdwDataLen);

        [DllImport("advapi32.dll", EntryPoint = "CryptDestroyKey")]
        public static extern bool CryptDestroyKey(IntPtr hKey);

        /// <summary>
        /// Declared as returning uint rather than bool; a nonzero value means success.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CryptReleaseContext")]
        public static extern uint CryptReleaseContext(IntPtr hProv, uint dwFlags);

        #endregion

        #region DiskID
        /// <summary>
        /// Takes the first IP-enabled adapter in WMI enumeration order and turns colons into
        /// dashes, so "00:1A:2B:3C:4D:5E" becomes "00-1A-2B-3C-4D-5E". With no enabled adapter the
        /// result is "".
        /// </summary>
        public override string GetMACAddr()
        {
            try
            {
                string mac = "";
                ManagementClass cimobject2 = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();

                foreach (ManagementObject mo in moc2)
                {
                    // A null IPEnabled or MacAddress value throws on the cast or on ToString, and
                    // the outer catch then turns the whole result into "".
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        mac = mo["MacAddress"].ToString().Replace(":", "-");
                        break;
                    }
                }
                return mac;
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// Only the first baseboard instance is read; a null SerialNumber throws on ToString and
        /// the method returns "".
        /// </summary>
        public override string GetMotherBoardSerialNumber()
        {
            try
            {
                var searcher = new ManagementClass("WIN32_BaseBoard");
                ManagementObjectCollection moc = searcher.GetInstances();

                string strCPUInfo = "";
                foreach (var m in moc)
                {
                    strCPUInfo = ((ManagementObject)m)["SerialNumber"].ToString();
                    break;
                }
                return strCPUInfo;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Works in two passes. The first looks for the first disk whose MediaType reads as a fixed
        /// hard disk. The second, used only if that produced nothing, takes the first disk of any
        /// type.
        /// </summary>
        public override string GetHardDiskID()
        {
            try
            {
                string hdid = "";
                ManagementClass cimobject1 = new ManagementClass("Win32_DiskDrive");
                ManagementObjectCollection moc1 = cimobject1.GetInstances();

                foreach (ManagementObject mo in moc1)
                {
                    // This inner catch lets a disk with a null MediaType be skipped without ending
                    // the search over the remaining disks.
                    try
                    {
                        if ((mo.Properties["MediaType"].Value.ToString() == "Fixed hard disk media" || mo.Properties["MediaType"].Value.ToString() == "Fixed hard disk"))
                        {
                            hdid = (string)mo.Properties["SerialNumber"].Value;
                            break;
                        }
                    }
                    catch { }
                }
                // This branch runs when no fixed disk exists or the chosen disk has a null or
                // empty serial. The serial then comes from the first enumerated disk, whatever its
                // media type.
                if (string.IsNullOrEmpty(hdid))
                {
                    foreach (ManagementObject mo in moc1)
                    {
                        hdid = (string)mo.Properties["SerialNumber"].Value;
                        break;
                    }
                }

                return hdid;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// The loop has no break, so on a machine with several processor instances each one
        /// overwrites the previous one and the last ProcessorId is returned.
        /// </summary>
        public override string GetCPUID()
        {
            try
            {
                string cpuInfo = "";//cpu序列号
                ManagementClass cimobject = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = cimobject.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    cpuInfo = mo.Properties["ProcessorId"].Value.ToString();
                }
                return cpuInfo;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Unlike the other getters, this one keeps every BIOS instance, joined by '@'. For
        /// example, serials "A1" and "B2" give "A1@B2". A null serial appends nothing after its
        /// separator.
        /// </summary>
        public override string GetBiosID()
        {
            try
            {
                string biosid = "";
                ManagementClass mc = new ManagementClass("Win32_BIOS");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (!string.IsNullOrEmpty(biosid))
                    {
                        biosid += "@";
                    }
                    biosid += (string)mo.Properties["SerialNumber"].Value;
                }
                return biosid;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// 检查证书是否过期
        /// </summary>
        /// <returns></returns>
        public override bool IsCheckOverdue()
        {
            // Returns a constant false, so through this override no certificate is ever reported
            // as overdue.
            return false;
        }

        /// <summary>
        /// Builds MAC@disk@CPU@board@registryValue and returns "" when the registry value is
        /// missing, before any hardware query runs. It then removes characters 0–8, 11, 12 and
        /// 14–47. Tab, LF and CR survive. The 14–47 range covers space and punctuation such as '-',
        /// '.', ',' and '/', while digits, letters and '@' stay.
        /// </summary>
        public override string GetCurrentMachineKey()
        {
            try
            {
                object oper = null;
                // A missing CLSID key makes OpenSubKey return null and the chained call throw; the
                // catch below then returns "". Both keys are opened read-only, so read access to
                // HKCR is enough.
                RegistryKey retkey = Registry.ClassesRoot.OpenSubKey("CLSID", false).OpenSubKey("{BB6188B8-1C4E-4AF8-A9BA-518D4E4B10AD}", false);
                if (retkey != null)
                {
                    oper = retkey.GetValue("key");
                }
                // With no registry value no key is built at all, and callers get the same "" as on
                // an exception.
                if (oper == null) return "";

                // The field order is fixed; reordering or adding a field changes every key this
                // method produces.
                string deviceKey = GetMACAddr() + "@" + GetHardDiskID() + "@" + GetCPUID() + "@"
                    + GetMotherBoardSerialNumber()+"@"+(oper != null ? oper.ToString() : null);

                deviceKey = deviceKey.Replace("\0", "");

                //替换分割符之后进行替换\\0\\1\\2…\\47
                for (int i = 0; i <= 8; i++)
                {
                    // Removes U+0000 through U+0008 one character at a time.
                    deviceKey = deviceKey.Replace(((char)i).ToString(), "");
                }

                //\9==\t；\11==\v； \12==\f;\13==\r;
                deviceKey = deviceKey.Replace("\v", "");
                deviceKey = deviceKey.Replace("\f", "");

                //从14到47删除
                for (int i = 14; i < 48; i++)
                {
                    // Removes U+000E through U+002F. For example,
                    // "00-1A-2B-3C-4D-5E@WD-123@BFEBFBFF000906EA@MB 01@abc" becomes
                    // "001A2B3C4D5E@WD123@BFEBFBFF000906EA@MB01@abc".
                    deviceKey = deviceKey.Replace(((char)i).ToString(), "");
                }

                return deviceKey;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Uses the same inputs and registry guard as GetCurrentMachineKey but strips only
        /// characters 0–8, \v and \f. Dashes, spaces and dots therefore survive:
        /// "00-1A-2B-3C-4D-5E@WD-123@…" keeps its dashes. The two methods give different keys
        /// whenever any field holds such characters.
        /// </summary>
        public override string GetCurrentMachineKeyExt()
        {
            try
            {
                object oper = null;
                RegistryKey retkey = Registry.ClassesRoot.OpenSubKey("CLSID", false).OpenSubKey("{BB6188B8-1C4E-4AF8-A9BA-518D4E4B10AD}", false);
                if (retkey != null)
                {
                    oper = retkey.GetValue("key");
                }
                if (oper == null) return "";

                string deviceKey = GetMACAddr() + "@" + GetHardDiskID() + "@" + GetCPUID() + "@"
                    + GetMotherBoardSerialNumber() + "@" + (oper != null ? oper.ToString() : null);

                deviceKey = deviceKey.Replace("\0", "");

                for (int i = 0; i <= 8; i++)
                {
                    deviceKey = deviceKey.Replace(((char)i).ToString(), "");
                }

                //\9==\t；\11==\v； \12==\f;\13==\r;
                deviceKey = deviceKey.Replace("\v", "");
                deviceKey = deviceKey.Replace("\f", "");



                return deviceKey;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Comma-joins the MAC of every IP-enabled adapter rather than the first one, e.g.
        /// "00-1A-2B-3C-4D-5E,00-1B-2C-3D-4E-5F". The final Substring drops the trailing comma, and
        /// with no adapters the result is "".
        /// </summary>
        private string GetMacAddrAll()
        {
            try
            {
                string mac = "";
                ManagementClass cimobject2 = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc2 = cimobject2.GetInstances();

                foreach (ManagementObject mo in moc2)
                {
                    if ((bool)mo["IPEnabled"] == true)
                    {
                        // A null MacAddress throws on ToString, and the outer catch then discards
                        // the MACs already collected and returns "".
                        if (!string.IsNullOrEmpty(mo["MacAddress"].ToString().Replace(":", "-")))
                        {
                            string temp = mo["MacAddress"].ToString().Replace(":", "-") + ",";
                            mac += temp;
                        }
                    }
                }
                if (string.IsNullOrEmpty(mac))
                {
                    return mac;
                }
                return mac.Substring(0, mac.Length - 1);
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// Comma-joins the serials of every fixed disk and skips disks with a null or empty serial.
        /// There is no any-disk fallback, so a machine with no fixed disk yields "".
        /// </summary>
        private string GetHardDiskIDAll()
        {
            try
            {
                string hdid = "";
                ManagementClass cimobject1 = new ManagementClass("Win32_DiskDrive");
                ManagementObjectCollection moc1 = cimobject1.GetInstances();

                foreach (ManagementObject mo in moc1)
                {
                    try
                    {
                        if ((mo.Properties["MediaType"].Value.ToString() == "Fixed hard disk media" || mo.Properties["MediaType"].Value.ToString() == "Fixed hard disk"))
                        {
                            if (!string.IsNullOrEmpty((string)mo.Properties["SerialNumber"].Value))
                            {
                                string temp = (string)mo.Properties["SerialNumber"].Value + ",";
                                hdid += temp;
                            }
                        }
                    }
                    catch { }
                }
                if (string.IsNullOrEmpty(hdid))
                {
                    return hdid;
                }
                return hdid.Substring(0, hdid.Length - 1);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Comma-joins every non-empty ProcessorId. A null ProcessorId throws on ToString and
        /// empties the whole result through the outer catch.
        /// </summary>
        private string GetCPUIDAll()
        {
            try
            {
                string cpuInfo = "";//cpu序列号
                ManagementClass cimobject = new ManagementClass("Win32_Processor");
                ManagementObjectCollection moc = cimobject.GetInstances();

                foreach (ManagementObject mo in moc)
                {
                    if (!string.IsNullOrEmpty(mo.Properties["ProcessorId"].Value.ToString()))
                    {
                        string temp = mo.Properties["ProcessorId"].Value.ToString() + ",";
                        cpuInfo += temp;
                    }
                }
                if (string.IsNullOrEmpty(cpuInfo))
                {
                    return cpuInfo;
                }
                return cpuInfo.Substring(0, cpuInfo.Length - 1);
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Asks the SaaS client for this machine's address and accepts it only when the header code
        /// is the string "200". Any other code, or any exception, is passed to ShowLog and gives
        /// "".
        /// </summary>
        private string GetExternalIP()
        {
            try
            {
                EbpuSaaSClient saaSClient = new EbpuSaaSClient();
                EbpuSaaSObject result = saaSClient.getIPAddress();

                if ("200".Equals(result.getHeader().getCode()))
                {
                    return result.getIDPIPAddressResultObject().getIPAddress();
                }
                else
                {
                    ShowLog("server. errcode: " + result.getHeader().getCode());
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("server. ex: " + ex.ToString() + " ----------" + ex.StackTrace);

                return "";
            }
        }

        /// <summary>
        /// Has the same registry guard and the same light stripping as the Ext variant. The MAC,
        /// disk and CPU fields come from ComFunction calls with the arguments shown, and the board
        /// field comes from GetMotherBoardSerialNumber.
        /// </summary>
        public override string GetCurrentMachineKeyAll()
        {
            try
            {
                object oper = null;
                RegistryKey retkey = Registry.ClassesRoot.OpenSubKey("CLSID", false).OpenSubKey("{BB6188B8-1C4E-4AF8-A9BA-518D4E4B10AD}", false);
                if (retkey != null)
                {
                    oper = retkey.GetValue("key");
                }
                if (oper == null) return "";

                string deviceKey = ComFunction.GetMac("1") + "@" + ComFunction.GetiWeboaHDAll() + "@" + ComFunction.GetiWeboaCPUIDAll() + "@"
                    + GetMotherBoardSerialNumber() + "@" + (oper != null ? oper.ToString() : null);

                deviceKey = deviceKey.Replace("\0", "");

                for (int i = 0; i <= 8; i++)
                {
                    deviceKey = deviceKey.Replace(((char)i).ToString(), "");
                }

                //\9==\t；\11==\v； \12==\f;\13==\r;
                deviceKey = deviceKey.Replace("\v", "");
                deviceKey = deviceKey.Replace("\f", "");



                return deviceKey;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Reads no registry value and builds colon-form MAC@disk@CPU@board@externalIP. Stripping
        /// stops at \f, so the MAC colons and the IP's dots survive. A failed address lookup leaves
        /// an empty last field, so the key ends in '@'.
        /// </summary>
        public override string GetCurrentMachineKeyZJ()
        {
            try
            {
                string mac = GetMACAddr();
                if(!String.IsNullOrEmpty(mac))
                {
                    // GetMACAddr has already turned colons into dashes; this reverses that, so
                    // this key carries the colon form.
                    mac=mac.Replace("-", ":");
                }
                
                string deviceKey = mac + "@" + GetHardDiskID() + "@" + GetCPUID() + "@"
                    + GetMotherBoardSerialNumber() + "@" + GetExternalIP();

                deviceKey = deviceKey.Replace("\0", "");

                for (int i = 0; i <= 8; i++)
                {
                    deviceKey = deviceKey.Replace(((char)i).ToString(), "");
                }

                //\9==\t；\11==\v； \12==\f;\13==\r;
                deviceKey = deviceKey.Replace("\v", "");
                deviceKey = deviceKey.Replace("\f", "");

                return deviceKey;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 广东增强
        /// </summary>
        /// <returns></returns>
        public override string GetCurrentMachineKeyGD()
        {
            // Unlike GetCurrentMachineKey, a missing registry value does not return early: the
            // last field is simply empty and the key ends in '@'. The MAC field comes from
            // GetMacAddressesGD and the board field is manufacturer|product.
            try
            {
                object oper = null;
                RegistryKey retkey = Registry.ClassesRoot.OpenSubKey("CLSID", false).OpenSubKey("{BB6188B8-1C4E-4AF8-A9BA-518D4E4B10AD}", false);
                if (retkey != null)
                {
                    oper = retkey.GetValue("key");
                }
                

                string deviceKey = GetMacAddressesGD() + "@" + GetHardDiskID() + "@" + GetCPUID() + "@"
                    + GetMotherBoardManufacturerAndProduct() + "@" + (oper != null ? oper.ToString() : null);
                
                deviceKey = deviceKey.Replace("\0", "");

                //替换分割符之后进行替换\\0\\1\\2…\\47
                for (int i = 0; i <= 8; i++)
                {
                    deviceKey = deviceKey.Replace(((char)i).ToString(), "");
                }

                //\9==\t；\11==\v； \12==\f;\13==\r;
                deviceKey = deviceKey.Replace("\v", "");
                deviceKey = deviceKey.Replace("\f", "");

                //从14到47删除
                for (int i = 14; i < 48; i++)
                {
                    // The 14–47 strip also removes the spaces and dashes inside the MAC list and
                    // the board field, while '|' is above this range and stays. For example,
                    // "AABBCCDDEEFF | 112233445566" becomes "AABBCCDDEEFF|112233445566" and "Acme
                    // Corp.|X1" becomes "AcmeCorp|X1".
                    deviceKey = deviceKey.Replace(((char)i).ToString(), "");
                }

                return deviceKey;
            }
            catch (Exception)
            {
                return "";
            }
        }


        /// <summary>
        /// Chooses a set of MACs in tiers: active physical interfaces, else inactive physical ones,
        /// else every active one. It then keeps only Ethernet or wireless interfaces from that set
        /// and returns Ethernet MACs in preference to wireless ones.
        /// </summary>
        public static string GetMacAddressesGD()
        {
            try
            {
                // Writes a progress line to standard output on every call.
                Console.WriteLine("正在获取活动网卡信息...");

                // 获取所有网络接口
                NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();

                // 创建列表，分别存储所有活动网卡MAC、活动物理网卡MAC和非活动物理网卡MAC
                List<string> allActiveNicMacs = new List<string>();
                List<string> physicalActiveNicMacs = new List<string>();
                List<string> backupMacs = new List<string>(); // 备用MAC列表

                foreach (NetworkInterface ni in nics)
                {
                    // 筛选活动且非回环的网络接口
                    if (ni.OperationalStatus == OperationalStatus.Up &&
                        ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                    {
                        // PhysicalAddress.ToString gives uppercase hex digits with no separators,
                        // e.g. "001A2B3C4D5E"; an interface with no hardware address gives "".
                        string macAddress = ni.GetPhysicalAddress().ToString();

                        // 只保留有效的MAC地址
                        if (!string.IsNullOrEmpty(macAddress))
                        {
                            // 将:替换为-
                            macAddress = macAddress.Replace(":", "-");

                            // 添加到所有活动网卡列表
                            allActiveNicMacs.Add(macAddress);

                            // 判断是否为物理网卡（非虚拟）
                            if (!IsVirtualNetworkInterface(ni))
                            {
                                physicalActiveNicMacs.Add(macAddress);
                            }
                        }
                    }
                    else
                    {
                        // 将非活动网卡的MAC存入备用列表
                        string macAddress = ni.GetPhysicalAddress().ToString();
                        if (!string.IsNullOrEmpty(macAddress))
                        {
                            macAddress = macAddress.Replace(":", "-");
                            if (!IsVirtualNetworkInterface(ni))
                            {
                                // Physical interfaces that are down are kept as a backup, so a
                                // machine whose adapters are all disconnected still gets a MAC
                                // field.
                                backupMacs.Add(macAddress);
                            }
                        }
                    }
                }

                // 优先选择活动物理网卡，如果没有则使用备用网卡
                List<string> finalSelection = physicalActiveNicMacs.Count > 0
                    ? physicalActiveNicMacs
                    : backupMacs;

                // 如果还是没有MAC地址，则使用所有活动网卡的MAC地址
                if (finalSelection.Count == 0)
                {
                    finalSelection = allActiveNicMacs;
                }

                // 按接口类型分类的MAC地址列表
                List<string> ethernetMacs = new List<string>();
                List<string> wirelessMacs = new List<string>();

                // 先获取MAC地址和网络接口类型的映射
                foreach (NetworkInterface ni in nics)
                {
                    string macAddress = ni.GetPhysicalAddress().ToString();
                    if (!string.IsNullOrEmpty(macAddress))
                    {
                        macAddress = macAddress.Replace(":", "-");
                        if (finalSelection.Contains(macAddress))
                        {
                            // 按接口类型分类
                            if (ni.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                ni.NetworkInterfaceType == NetworkInterfaceType.GigabitEthernet)
                            {
                                ethernetMacs.Add(macAddress);
                            }
                            else if (ni.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                            {
                                wirelessMacs.Add(macAddress);
                            }
                        }
                    }
                }

                // 合并返回结果：如果有以太网MAC地址，优先使用以太网；否则使用无线网
                string macs = "";
                if (ethernetMacs.Count > 0)
                {
                    macs = JoinMacAddresses(ethernetMacs);
                }
                else if (wirelessMacs.Count > 0)
                {
                    // Wireless MACs are used only when no Ethernet MAC exists, and they get a
                    // leading "|". For example, wireless MACs "AABBCCDDEEFF" and "112233445566"
                    // give "|AABBCCDDEEFF | 112233445566".
                    macs = macs + "|" + JoinMacAddresses(wirelessMacs);
                }
                return macs;
            }

            catch
            {
                return "";
            }
        }

        // 判断是否为虚拟网卡（包含VMware、VirtualBox、Hyper-V、VPN等）
        private static bool IsVirtualNetworkInterface(NetworkInterface ni)
        {
            // 通过特征名过滤虚拟网卡
            string name = ni.Name.ToLower();
            string description = ni.Description.ToLower();

            // 虚拟网卡常见标识词
            string[] virtualIdentifiers = new string[] {
            "virtual", "vpn", "tap", "ppp", "bluetooth", "vmware", "virtualbox",
            "hyper-v", "vether", "pseudo", "microsoft km-test", "npcap", "ndis", "wan miniport"
        };

            // Matches each identifier as a substring anywhere in the lowercased name or
            // description, so any interface whose text contains one of the words counts as
            // virtual.
            foreach (var identifier in virtualIdentifiers)
            {
                if (name.Contains(identifier) || description.Contains(identifier))
                {
                    return true;
                }
            }

            // 通过类型过滤
            if (ni.NetworkInterfaceType == NetworkInterfaceType.Ppp ||
                ni.NetworkInterfaceType == NetworkInterfaceType.Tunnel ||
                ni.NetworkInterfaceType == NetworkInterfaceType.Unknown)
            {
                // PPP, tunnel and unknown-type interfaces count as virtual even when their name
                // and description match no identifier.
                return true;
            }

            return false;
        }

        // 优化的MAC地址连接方法（使用StringBuilder提高性能）
        private static string JoinMacAddresses(List<string> macList)
        {
            // Puts " | " between items, with spaces; a single item returns unchanged and an empty
            // list returns "".
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < macList.Count; i++)
            {
                if (i > 0) sb.Append(" | ");
                sb.Append(macList[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// 主板厂家和型号
        /// </summary>
        /// <returns></returns>
        public string GetMotherBoardManufacturerAndProduct()
        {
            try
            {
                // Each baseboard instance overwrites the string, giving "Manufacturer|Product". A
                // null Manufacturer or Product throws on ToString and the method returns "".
                string strCPUInfo = "";
                // 连接到 WMI 的命名空间
                ManagementObjectSearcher scope = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard");

                // 循环每个主板信息
                foreach (ManagementObject board in scope.Get())
                {
                    // 厂家名称
                    strCPUInfo = board["Manufacturer"].ToString(); //制造商

                    // 主板型号
                    strCPUInfo = strCPUInfo + "|" + board["Product"].ToString();//Product

                    if (string.IsNullOrEmpty(strCPUInfo))
                    {
                        break;
                    }
                }
                return strCPUInfo;
            }
            catch
            {
                return "";
                
            }
        }
        #endregion

        #region 签名者校验
        /// <summary>
        /// True when every signer of the PKCS#7 signature (Base64) is the certificate cert (Base64)
        /// and there is at least one signer.
        /// </summary>
        protected static bool IsSignedBy(string signature, string cert)
        {
            // Malformed Base64 or CMS data throws here or on the next line; this method does not
            // catch it, so the caller receives the exception.
            SignedCms cms = new SignedCms();
            cms.Decode(Convert.FromBase64String(signature));
            X509Certificate2 expected = new X509Certificate2(Convert.FromBase64String(cert));
            foreach (SignerInfo si in cms.SignerInfos)
            {
                // Thumbprints are SHA-1 hashes of each certificate's DER encoding, so only the
                // exact same certificate matches. A signer whose certificate is not embedded in
                // the message has a null Certificate and fails the check.
                if (si.Certificate == null || si.Certificate.Thumbprint != expected.Thumbprint)
                {
                    return false;
                }
            }
            // The count check is needed because with zero signers the loop never runs and would
            // otherwise report success.
            return cms.SignerInfos.Count > 0;
        }

        /// <summary>
        /// True when the signer a verify call returned (Base64 text, or a certificate object with
        /// GetEncodedCert) is the certificate cer (Base64), whitespace aside.
        /// </summary>
        protected static bool IsSigner(object signer, string cer)
        {
            // A null signer that is not a string throws NullReferenceException on GetType in the
            // next line.
            if (cer == null) return false;
            // A string signer is used as-is. Any other object has its public GetEncodedCert method
            // called through reflection, and an object without that method throws
            // MissingMethodException.
            object enc = signer as string ?? signer.GetType().InvokeMember("GetEncodedCert", BindingFlags.InvokeMethod, null, signer, null);
            // Split with a null separator and RemoveEmptyEntries breaks the text on any
            // whitespace, and Concat rejoins it, so all whitespace is dropped. For example,
            // "MIIB\r\nQ Z" equals "MIIBQZ". PEM header lines are not removed, so they must match
            // on both sides.
            return enc != null && string.Concat(enc.ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) == string.Concat(cer.Split((char[])null, StringSplitOptions.RemoveEmptyEntries));
        }

        /// <summary>
        /// A certificate's Base64 text without PEM armour, line breaks and spaces, for comparing.
        /// </summary>
        protected static string NormalizeCer(string cer)
        {
            if (cer == null) return "";
            // Tabs and other whitespace inside the text remain; Trim removes only leading and
            // trailing ones. For example, "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
            // CERTIFICATE-----" becomes "MIIB".
            return cer.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "").Replace("\n", "").Replace(" ", "").Trim();
        }
        #endregion
    }
}
