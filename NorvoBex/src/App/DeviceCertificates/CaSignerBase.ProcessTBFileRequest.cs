/*
 * Fills a signing request with this device's certificate data, signs its payloads and decrypts its
 * ciphertexts, then gathers network-adapter hardware addresses from two sources.
 * ProcessTBFileRequest initializes the CA and certificate, copies device number, serial and both
 * certificates into the request's certobject, and rewrites each signature and decryption entry in
 * place. The adapter helpers either enumerate .NET NetworkInterface objects, or query WMI
 * management objects. Both feed dictionaries keyed by address with the adapter description as
 * value, and GetAllDeviceIds merges them. Every helper logs and returns whatever it collected when
 * an exception occurs.
 */
using System;
using System.Collections.Generic;
using System.Net.NetworkInformation;
using System.Management;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using NorvoBex.TBFile;

namespace App.DeviceCertificates
{
    internal abstract partial class CaSignerBase : NorvoBex.CABase
    {
            #region TBFile

            /// <summary>
            /// Works in place on the request d: the same qrinfo object is read and written, so the
            /// caller sees the filled certobject and the updated signature and decryption entries
            /// after the call returns.
            /// </summary>
            public override NorvoBex.TBFile.RtnMsg ProcessTBFileRequest(NorvoBex.TBFile.TBFileCAContext d)
            {

                // Creating the holder first lets the four assignments below run without a null
                // check; an existing certobject is reused, and those fields are overwritten.
                if (d.body.qrinfo.certobject == null)
                {
                    d.body.qrinfo.certobject = new NorvoBex.TBFile.CertObject();
                }

                // Both init calls run before any Get call below, so the device number, serial and
                // certificates are read from the state these calls set up.
                CAInit(-1);
                CertInit(0, "", "");

                // Device number, serial, signing certificate and encryption certificate are each
                // fetched once per request and stored on the shared certobject.
                d.body.qrinfo.certobject.devicenum = GetDeviceNum();
                d.body.qrinfo.certobject.dognum = GetCertSN();
                d.body.qrinfo.certobject.signcert = GetCertConext();
                d.body.qrinfo.certobject.decryptcert = GetCertEncrypt();

                #region //签名

                // Each entry is signed independently with SignData(org, 0) and the result goes
                // into its own signed field. An empty list signs nothing, and a null list throws
                // here, before any decryption.
                for (int i = 0; i < d.body.qrinfo.signatureobjects.Count; i++)
                {
                    NorvoBex.TBFile.SignBean zBean1 = d.body.qrinfo.signatureobjects[i];
                    zBean1.signed = SignData(zBean1.org, 0);
                }

                #endregion


                #region //解密

                // Each entry's encryed value is passed to GetDecryptSK and the result replaces
                // org, so decrypted output lands in the same object the caller passed in.
                for (int i = 0; i < d.body.qrinfo.decryptobjects.Count; i++)
                {
                    NorvoBex.TBFile.DecryBean zBean1 = d.body.qrinfo.decryptobjects[i];
                    zBean1.org = GetDecryptSK(zBean1.encryed);
                }
                #endregion

                // Failures inside the calls above are not caught here, so they propagate to the
                // caller instead of producing a different return code.
                return RtnMsg.Good;
            }

            #region GetIssuer

            // 获取证书颁发者
            public override string GetIssuer()
            {
                // Always returns an empty issuer string, whatever certificate was loaded.
                return "";
            }


            // 证书更新
            public override string RenewalKey(int CertId, String PassWord)
            {
                // Renewal is never carried out: every call throws with code 0 and an empty
                // message.
                throw new NorvoBex.AlvorioCAException(0, "", null);
            }

            #endregion

            public override bool IsNeedTestDecrypt()
            {
                // Always returns true, for every certificate.
                return true;
            }

            /// <summary>
            /// Returns an empty string without using either argument.
            /// </summary>
            public override string GetEncryptSKExt(string text, string encptcert)
            {
                return "";
            }

            /// <summary>
            /// Returns an empty string without using the argument.
            /// </summary>
            public override string GetDecryptSKExt(string text)
            {
                return "";
            }

            /// <summary>
            /// Merges two address sources into one dictionary, NetworkInterface results first and
            /// WMI results second. On a duplicate key, the first entry kept wins, so the
            /// NetworkInterface description takes priority over the WMI one.
            /// </summary>
            private Dictionary<string, string> GetAllDeviceIds()
            {
                Dictionary<string, string> macDictionary = new Dictionary<string, string>();

                try
                {
                    // 方法1：从网络接口中获取
                    Dictionary<string, string> mac1 = GetNetworkInterfaceMacs();
                    // 方法2：从ManagementObject中获取
                    Dictionary<string, string> mac2 = GetSerialDescriptions();

                    // 合并两个结果，去重
                    foreach (var item in mac1)
                    {
                        // ContainsKey guards Add, which would throw on a duplicate key and abort
                        // the merge through the catch below.
                        if (!macDictionary.ContainsKey(item.Key))
                        {
                            macDictionary.Add(item.Key, item.Value);
                        }
                    }
                    foreach (var item in mac2)
                    {
                        if (!macDictionary.ContainsKey(item.Key))
                        {
                            macDictionary.Add(item.Key, item.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // On failure the log gets the message plus the exception text, and the
                    // dictionary is returned with whatever entries were merged before the throw.
                    ShowLog(Localization.StringTable.YmrNjh9vkR9(101246) + ex.ToString());
                }

                return macDictionary;
            }

            /// <summary>
            /// Keeps only non-virtual Ethernet and Wi-Fi adapters, and splits them into those that
            /// have received IPv4 bytes and the rest. Adapters are added in this order: active
            /// Ethernet, active Wi-Fi, inactive Ethernet, inactive Wi-Fi.
            /// </summary>
            private Dictionary<string, string> GetNetworkInterfaceMacs()
            {
                Dictionary<string, string> macDictionary = new Dictionary<string, string>();

                try
                {
                    // 获取所有网络接口
                    List<NetworkInterface> activeList = new List<NetworkInterface>();
                    List<NetworkInterface> inactiveList = new List<NetworkInterface>();

                    foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        // 跳过虚拟设备
                        if (IsVirtualAdapter2(adapter))
                            continue;

                        // 只处理有线网卡和WiFi
                        if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                            adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                        {
                            // GetIPv4Statistics can throw for some adapters. The inner catch keeps
                            // such an adapter as inactive, so one bad adapter does not end the
                            // whole enumeration.
                            try
                            {
                                // 已收到数据的网卡优先
                                if (adapter.GetIPv4Statistics().BytesReceived != 0)
                                {
                                    activeList.Add(adapter);
                                }
                                else
                                {
                                    inactiveList.Add(adapter);
                                }
                            }
                            catch
                            {
                                // 无法获取统计信息时，也添加到列表里
                                inactiveList.Add(adapter);
                            }
                        }
                    }

                    // 先处理已收到数据的网卡，再处理其余网卡
                    AddMacAddresses(activeList, macDictionary);
                    // The inactive list is added second, so an address already added from the
                    // active list keeps its active-adapter description.
                    AddMacAddresses(inactiveList, macDictionary);
                }
                catch (Exception ex)
                {
                    ShowLog(Localization.StringTable.YmrNjh9vkR9(101276) + ex.ToString());
                }

                return macDictionary;
            }

            /// <summary>
            /// Makes two passes over the same list, Ethernet first and Wi-Fi second, so within one
            /// list wired adapters are always added first. Addresses that FormatMacAddress rejects
            /// (empty or not 12 characters) are skipped, as are keys already present.
            /// </summary>
            private void AddMacAddresses(List<NetworkInterface> adapters, Dictionary<string, string> macDictionary)
            {
                foreach (NetworkInterface adapter in adapters)
                {
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet)
                    {
                        string mac = FormatMacAddress(adapter.GetPhysicalAddress().ToString());
                        if (!string.IsNullOrEmpty(mac) && !macDictionary.ContainsKey(mac))
                        {
                            macDictionary.Add(mac, adapter.Description);
                        }
                    }
                }

                foreach (NetworkInterface adapter in adapters)
                {
                    if (adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211)
                    {
                        string mac = FormatMacAddress(adapter.GetPhysicalAddress().ToString());
                        if (!string.IsNullOrEmpty(mac) && !macDictionary.ContainsKey(mac))
                        {
                            macDictionary.Add(mac, adapter.Description);
                        }
                    }
                }
            }

            /// <summary>
            /// Returns the enabled instances of the WMI class named by the lookup string, matched
            /// on a name property first. Only when that finds nothing does it fall back to matching
            /// the description property against two other strings.
            /// </summary>
            private List<ManagementObject> GetNetworkAdapterObjects()
            {
                List<ManagementObject> networkCards = new List<ManagementObject>();

                try
                {
                    ManagementClass managementClass = new ManagementClass(Localization.StringTable.YmrNjh9vkR9(101314));
                    ManagementObjectCollection adapters = managementClass.GetInstances();

                    // 先按名称筛选已启用的适配器
                    foreach (ManagementObject adapter in adapters)
                    {
                        // The cast to bool throws if the enabled property is null. The outer catch
                        // then logs and returns the cards collected so far.
                        if ((bool)adapter.GetPropertyValue(Localization.StringTable.YmrNjh9vkR9(101358)) &&
                            adapter[Localization.StringTable.YmrNjh9vkR9(101392)] != null &&
                            adapter[Localization.StringTable.YmrNjh9vkR9(101392)].ToString().Contains(Localization.StringTable.YmrNjh9vkR9(101418)))
                        {
                            networkCards.Add(adapter);
                        }
                    }

                    // 如果没有找到，再从描述中查找
                    if (networkCards.Count == 0)
                    {
                        // The same instance collection is enumerated a second time. Adapters must
                        // again pass the enabled check, and a null description is skipped, not
                        // matched.
                        foreach (ManagementObject adapter in adapters)
                        {
                            if ((bool)adapter.GetPropertyValue(Localization.StringTable.YmrNjh9vkR9(101358)) &&
                                adapter[Localization.StringTable.YmrNjh9vkR9(101428)] != null)
                            {
                                string description = adapter[Localization.StringTable.YmrNjh9vkR9(101428)].ToString();
                                if (description.Contains(Localization.StringTable.YmrNjh9vkR9(101454)) ||
                                    description.Contains(Localization.StringTable.YmrNjh9vkR9(101474)))
                                {
                                    networkCards.Add(adapter);
                                }
                            }
                        }
                    }

                    // These disposals run only on the success path; after an exception the catch
                    // skips them.
                    adapters.Dispose();
                    managementClass.Dispose();

                }
                catch (Exception ex)
                {
                    ShowLog(Localization.StringTable.YmrNjh9vkR9(101494) + ex.ToString());
                }

                return networkCards;
            }

            /// <summary>
            /// A stable partition: cards whose lowercased description contains the lookup string
            /// come first, and the rest follow, each group in original order. Example: [A match, B
            /// no, C match] becomes [A, C, B].
            /// </summary>
            private List<ManagementObject> OrderPhysicalFirst(List<ManagementObject> networkCards)
            {
                List<ManagementObject> ethernetCards = new List<ManagementObject>();
                List<ManagementObject> otherCards = new List<ManagementObject>();

                foreach (ManagementObject adapter in networkCards)
                {
                    // The description is lowercased before the match, so case in the description
                    // does not change which group a card falls into.
                    if (adapter[Localization.StringTable.YmrNjh9vkR9(101428)] != null &&
                        adapter[Localization.StringTable.YmrNjh9vkR9(101428)].ToString().ToLower().Contains(Localization.StringTable.YmrNjh9vkR9(101454)))
                    {
                        ethernetCards.Add(adapter);
                    }
                    else
                    {
                        otherCards.Add(adapter);
                    }
                }

                // The matching list itself is extended and returned, so the result is a new list
                // and the input list is left unchanged.
                ethernetCards.AddRange(otherCards);
                return ethernetCards;
            }

            /// <summary>
            /// Reads the address property of the first card, in physical-first order, that passes
            /// the null check, after replacing one lookup string with another. It returns an empty
            /// string if no card qualifies or an exception is logged.
            /// </summary>
            private string GetFirstSerialNumber()
            {
                string mac = "";

                try
                {
                    List<ManagementObject> networkCards = GetNetworkAdapterObjects();
                    List<ManagementObject> sortedCards = OrderPhysicalFirst(networkCards);

                    foreach (ManagementObject adapter in sortedCards)
                    {
                        if (adapter[Localization.StringTable.YmrNjh9vkR9(87180)] != null)
                        {
                            // The break keeps only the first qualifying card; later cards are not
                            // read.
                            mac = adapter[Localization.StringTable.YmrNjh9vkR9(87156)].ToString().Replace(Localization.StringTable.YmrNjh9vkR9(85868), Localization.StringTable.YmrNjh9vkR9(69476));
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(Localization.StringTable.YmrNjh9vkR9(101528) + ex.ToString());
                }

                return mac;
            }

            /// <summary>
            /// 方法2：从ManagementObject中获取
            /// </summary>
            private Dictionary<string, string> GetSerialDescriptions()
            {
                // Like GetFirstSerialNumber, but collects every qualifying card, in physical-first
                // order, into an address-to-description dictionary. It does not pass the address
                // through FormatMacAddress.
                Dictionary<string, string> macDictionary = new Dictionary<string, string>();

                try
                {
                    List<ManagementObject> networkCards = GetNetworkAdapterObjects();
                    List<ManagementObject> sortedCards = OrderPhysicalFirst(networkCards);

                    foreach (ManagementObject networkCard in sortedCards)
                    {
                        if (networkCard[Localization.StringTable.YmrNjh9vkR9(87180)] != null)
                        {
                            string mac = networkCard[Localization.StringTable.YmrNjh9vkR9(87156)].ToString().Replace(Localization.StringTable.YmrNjh9vkR9(85868), Localization.StringTable.YmrNjh9vkR9(69476));
                            // A card with no description still gets an entry, with a fixed lookup
                            // string as its value in place of null.
                            string description = networkCard[Localization.StringTable.YmrNjh9vkR9(101428)] != null ? networkCard[Localization.StringTable.YmrNjh9vkR9(101428)].ToString() : Localization.StringTable.YmrNjh9vkR9(101568);
                            // Because cards arrive in physical-first order and the first key wins,
                            // a duplicate address keeps the description of the card sorted
                            // earlier.
                            if (!string.IsNullOrEmpty(mac) && !macDictionary.ContainsKey(mac))
                            {
                                macDictionary.Add(mac, description);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(Localization.StringTable.YmrNjh9vkR9(101586) + ex.ToString());
                }

                return macDictionary;
            }

            /// <summary>
            /// Returns the formatted address of the first non-virtual Ethernet or Wi-Fi adapter
            /// that is Up and has received IPv4 bytes. The order is that of
            /// GetAllNetworkInterfaces, and the result is an empty string if none qualifies.
            /// </summary>
            private string GetActiveMacAddress()
            {
                string mac = "";
                try
                {
                    foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
                    {
                        if (IsVirtualAdapter2(adapter))
                            continue;

                        // Short-circuit evaluation means GetIPv4Statistics is called only for
                        // adapters that are Up and of the two types. If that call throws, the
                        // whole search stops, the error is logged and an empty string is returned.
                        if ((adapter.NetworkInterfaceType == NetworkInterfaceType.Ethernet ||
                                adapter.NetworkInterfaceType == NetworkInterfaceType.Wireless80211) &&
                                    adapter.OperationalStatus == OperationalStatus.Up &&
                                        adapter.GetIPv4Statistics().BytesReceived !=0)
                        {
                            mac = FormatMacAddress(adapter.GetPhysicalAddress().ToString());

                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    ShowLog(Localization.StringTable.YmrNjh9vkR9(101630) + ex.ToString());
                }

                return mac;
            }

            /// <summary>
            /// Normalizes an address string to a 12-character core and reformats it with a regex.
            /// Any input that is null, empty or the wrong length yields an empty string, and
            /// callers test for that to skip the adapter.
            /// </summary>
            private string FormatMacAddress(string mac)
            {
                if (string.IsNullOrEmpty(mac))
                    return "";

                string m = mac.Replace(Localization.StringTable.YmrNjh9vkR9(85868), "").Replace(Localization.StringTable.YmrNjh9vkR9(69476), "");
                // Example: PhysicalAddress.ToString() gives 12 hex digits such as 001A2B3C4D5E,
                // which passes. An adapter with no physical address gives an empty string, which
                // fails here and returns an empty string.
                if (m.Length != 12)
                    return "";

                // 使用正则表达式格式化MAC地址
                string formatted = Regex.Replace(m, Localization.StringTable.YmrNjh9vkR9(87030), Localization.StringTable.YmrNjh9vkR9(87048));
                // Trim removes dashes only at the two ends of the regex result, leaving any inner
                // dashes.
                return formatted.Trim('-');
            }

            /// <summary>
            /// An adapter counts as virtual when its lowercased description contains any exclusion
            /// string, also lowercased, as a substring. The loop stops at the first match, and the
            /// array is rebuilt on every call.
            /// </summary>
            private bool IsVirtualAdapter2(NetworkInterface adapter)
            {
                string[] exclusions = {
                    Localization.StringTable.YmrNjh9vkR9(90678), Localization.StringTable.YmrNjh9vkR9(90748), Localization.StringTable.YmrNjh9vkR9(90764), Localization.StringTable.YmrNjh9vkR9(90788),
                    Localization.StringTable.YmrNjh9vkR9(101670), Localization.StringTable.YmrNjh9vkR9(101698), Localization.StringTable.YmrNjh9vkR9(101710), Localization.StringTable.YmrNjh9vkR9(101722), Localization.StringTable.YmrNjh9vkR9(101732), Localization.StringTable.YmrNjh9vkR9(101742),
                    Localization.StringTable.YmrNjh9vkR9(101764), Localization.StringTable.YmrNjh9vkR9(101784), Localization.StringTable.YmrNjh9vkR9(101794), Localization.StringTable.YmrNjh9vkR9(101810), Localization.StringTable.YmrNjh9vkR9(101828), Localization.StringTable.YmrNjh9vkR9(101850),
                    Localization.StringTable.YmrNjh9vkR9(101874), Localization.StringTable.YmrNjh9vkR9(90696), Localization.StringTable.YmrNjh9vkR9(90706), Localization.StringTable.YmrNjh9vkR9(101896), Localization.StringTable.YmrNjh9vkR9(101922), Localization.StringTable.YmrNjh9vkR9(101932),
                    Localization.StringTable.YmrNjh9vkR9(101948), Localization.StringTable.YmrNjh9vkR9(101966), Localization.StringTable.YmrNjh9vkR9(101988), Localization.StringTable.YmrNjh9vkR9(102000), Localization.StringTable.YmrNjh9vkR9(102012), Localization.StringTable.YmrNjh9vkR9(102026),
                    Localization.StringTable.YmrNjh9vkR9(102040), Localization.StringTable.YmrNjh9vkR9(102064), Localization.StringTable.YmrNjh9vkR9(102092), Localization.StringTable.YmrNjh9vkR9(102110), Localization.StringTable.YmrNjh9vkR9(102128), Localization.StringTable.YmrNjh9vkR9(102138),
                    Localization.StringTable.YmrNjh9vkR9(102148), Localization.StringTable.YmrNjh9vkR9(102164), Localization.StringTable.YmrNjh9vkR9(102192), Localization.StringTable.YmrNjh9vkR9(102208), Localization.StringTable.YmrNjh9vkR9(102220), Localization.StringTable.YmrNjh9vkR9(102234),
                    Localization.StringTable.YmrNjh9vkR9(102260), Localization.StringTable.YmrNjh9vkR9(102274), Localization.StringTable.YmrNjh9vkR9(90876), Localization.StringTable.YmrNjh9vkR9(102286), Localization.StringTable.YmrNjh9vkR9(102304), Localization.StringTable.YmrNjh9vkR9(102326),
                    Localization.StringTable.YmrNjh9vkR9(102350), Localization.StringTable.YmrNjh9vkR9(102372), Localization.StringTable.YmrNjh9vkR9(102386), Localization.StringTable.YmrNjh9vkR9(102410), Localization.StringTable.YmrNjh9vkR9(102428), Localization.StringTable.YmrNjh9vkR9(102444),
                    Localization.StringTable.YmrNjh9vkR9(102454), Localization.StringTable.YmrNjh9vkR9(102468), Localization.StringTable.YmrNjh9vkR9(102484), Localization.StringTable.YmrNjh9vkR9(102500), Localization.StringTable.YmrNjh9vkR9(102510), Localization.StringTable.YmrNjh9vkR9(102524),
                    Localization.StringTable.YmrNjh9vkR9(102546), Localization.StringTable.YmrNjh9vkR9(102562), Localization.StringTable.YmrNjh9vkR9(102594), Localization.StringTable.YmrNjh9vkR9(90822), Localization.StringTable.YmrNjh9vkR9(102628), Localization.StringTable.YmrNjh9vkR9(90726),
                    Localization.StringTable.YmrNjh9vkR9(102648), Localization.StringTable.YmrNjh9vkR9(102664), Localization.StringTable.YmrNjh9vkR9(90890), Localization.StringTable.YmrNjh9vkR9(102680), Localization.StringTable.YmrNjh9vkR9(102720), Localization.StringTable.YmrNjh9vkR9(102738),
                    Localization.StringTable.YmrNjh9vkR9(102756), Localization.StringTable.YmrNjh9vkR9(102794), Localization.StringTable.YmrNjh9vkR9(90838), Localization.StringTable.YmrNjh9vkR9(102832), Localization.StringTable.YmrNjh9vkR9(102860), Localization.StringTable.YmrNjh9vkR9(102882),
                    Localization.StringTable.YmrNjh9vkR9(102410), Localization.StringTable.YmrNjh9vkR9(102428), Localization.StringTable.YmrNjh9vkR9(102910), Localization.StringTable.YmrNjh9vkR9(102936), Localization.StringTable.YmrNjh9vkR9(102950), Localization.StringTable.YmrNjh9vkR9(102968)
                };

                // Both sides are lowercased, so the match ignores case. A null Description would
                // throw here, and the callers' catch blocks handle that.
                string description = adapter.Description.ToLower();
                bool shouldExclude = false;

                foreach (string exclusion in exclusions)
                {
                    if (description.Contains(exclusion.ToLower()))
                    {
                        shouldExclude = true;
                        break;
                    }
                }

                return shouldExclude;
            }


            #endregion
    }
}
