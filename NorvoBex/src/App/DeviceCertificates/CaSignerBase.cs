/*
 * Builds machine-identity strings for license or device binding from WMI hardware properties, a
 * registry value, the host name and a public IP address, and declares advapi32 CryptoAPI entry
 * points for callers. Each single-value getter (MAC, disk, CPU, board, BIOS) queries one WMI class
 * through ManagementClass.GetInstances and returns "" on any exception. The GetCurrentMachineKey
 * variants join those values with the separator from string 87024 and replace low control and
 * punctuation characters, with different combinations and cleanup rules per variant. GetIpAddress
 * asks a SaaS web service first and falls back to a configured URL whose response is scanned with
 * a regex; the GD variant cleans each part separately through CleanKeyPart before joining.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoBex;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Configuration;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Alvorio.Ebpu.Api.EbpuSaas;
using System.Web.Services.Protocols;
using System.Net;
using System.Text.RegularExpressions;



namespace App.DeviceCertificates
{
    internal abstract partial class CaSignerBase : CABase
    {
		/// <summary>
		/// Public static fields, so every instance and any outside code share one value each; each
		/// starts at 0 until something assigns it.
		/// </summary>
		public static uint CryptoProviderType;
		public static uint CryptoHashFlags;
		public static uint BufferSize;
		public static uint CryptoExportFlags;
		public static uint CryptoAcquireFlags;
		public static uint CryptoSignatureFlags;
		public static uint CryptoDeriveFlags;
        /// <summary>
        /// The P/Invoke declarations below mirror the CryptoAPI handle lifecycle: acquire a
        /// provider context, create and feed a hash, derive a key from it, encrypt or decrypt, then
        /// destroy the key and hash and release the context.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern bool CryptDestroyHash(IntPtr hHash);
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, ExactSpelling = true)]
        public static extern bool CryptAcquireContextW(ref IntPtr phProv, [MarshalAs(UnmanagedType.LPWStr)] String pszContainer, [MarshalAs(UnmanagedType.LPWStr)] String pszProvider, UInt32 dwProvType, UInt32 dwFlags);
        [DllImport("advapi32.dll")]
        public static extern bool CryptCreateHash(IntPtr hProv, uint Algid, uint hKey, uint dwFlags, ref IntPtr phHash);
        /// <summary>
        /// SizeParamIndex = 2 tells the marshaller that dwDataLen gives the number of bytes of
        /// pbData to pass.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern bool CryptHashData(IntPtr hHash, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 2)]byte[] pbData, uint dwDataLen, uint dwFlags);
        [DllImport("advapi32.dll")]
        public static extern bool CryptDeriveKey(IntPtr hProv, uint algId, IntPtr hHash, uint dwFlags, ref IntPtr phKey);
        /// <summary>
        /// dwDataLen is in/out: on entry the plaintext length, on return the ciphertext length;
        /// dwBufLen is the capacity of pbData. SetLastError = true makes Marshal.GetLastWin32Error
        /// meaningful after a false return.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, [MarshalAs(UnmanagedType.Bool)] bool Final, int dwFlags, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 4)]byte[] pbData, ref int dwDataLen, int dwBufLen);
        /// <summary>
        /// Decrypts in place; dwDataLen comes back as the plaintext length.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptDecrypt(IntPtr hKey, IntPtr hHash, bool Final, int dwFlags, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1)] byte[] pbData, ref int dwDataLen);
        [DllImport("advapi32.dll")]
        public static extern bool CryptDestroyKey(IntPtr hKey);
        [DllImport("advapi32.dll")]
        public static extern uint CryptReleaseContext(IntPtr hProv, uint dwFlags);

        private string configValue;
        private string ValueSeparator;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMACAddr()
        {
            // Any exception, including a null property cast to bool, ends the whole method with
            // "", even if a later adapter would have qualified.
            try
            {
                string strMac = "";
                ManagementClass managementClass = new ManagementClass(Localization.StringTable.GetString(87064));
                ManagementObjectCollection objReturn = managementClass.GetInstances();
                foreach (ManagementObject obj in objReturn)
                {
                    // Picks the first instance whose boolean property 87134 is true and stops;
                    // instances are taken in WMI enumeration order.
                    if ((bool)obj[Localization.StringTable.GetString(87134)])
                    {
                        // The replacement rewrites every occurrence of string 85868 with string
                        // 69476; GetCurrentMachineKeyZJ applies the reverse replacement to this
                        // result.
                        strMac = obj[Localization.StringTable.GetString(87156)].ToString().Replace(Localization.StringTable.GetString(85868), Localization.StringTable.GetString(69476));
                        break;
                    }
                }
                return strMac;
            }
            catch
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMotherBoardSerialNumber()
        {
            try
            {
                ManagementClass managementClass = new ManagementClass(Localization.StringTable.GetString(89112));
                ManagementObjectCollection objReturn = managementClass.GetInstances();
                string strMac = "";
                foreach (ManagementObject obj in objReturn)
                {
                    // Only the first returned instance is read; ToString on a null property value
                    // throws and yields "".
                    strMac = obj[Localization.StringTable.GetString(87488)].ToString();
                    break;
                }
                return strMac;
            }
            catch
            {
                return "";

            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetHardDiskID()
        {
            try
            {
                string strHardDiskID = "";
                ManagementClass driveClass = new ManagementClass(Localization.StringTable.GetString(87352));
                ManagementObjectCollection driveObjReturn = driveClass.GetInstances();
                foreach (ManagementObject obj in driveObjReturn)
                {
                    try
                    {
                        // Two accepted values of property 87386 select the preferred drive; the
                        // first matching drive wins.
                        if (obj.Properties[Localization.StringTable.GetString(87386)].Value.ToString() == Localization.StringTable.GetString(87408)
                            || obj.Properties[Localization.StringTable.GetString(87386)].Value.ToString() == Localization.StringTable.GetString(87454))
                        {
                            strHardDiskID = (string)obj.Properties[Localization.StringTable.GetString(87488)].Value;
                            break;
                        }
                    }
                    catch
                    {

                    }
                }
                // Fallback when no drive matched or the matching one had an empty value: take
                // property 87488 of the first enumerated drive regardless of 87386. The collection
                // is enumerated a second time here.
                if (String.IsNullOrEmpty(strHardDiskID))
                {
                    foreach (ManagementObject obj in driveObjReturn)
                    {
                        strHardDiskID = (string)obj.Properties[Localization.StringTable.GetString(87488)].Value;
                        break;
                    }
                }
                return strHardDiskID;
            }
            catch
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCPUID()
        {
            try
            {
                string strCPUID = "";
                ManagementClass managementClass = new ManagementClass(Localization.StringTable.GetString(89146));
                ManagementObjectCollection objReturn = managementClass.GetInstances();
                // There is no break, so with several instances the value of the last one
                // enumerated is returned.
                foreach (ManagementObject obj in objReturn)
                {
                    strCPUID = obj.Properties[Localization.StringTable.GetString(89180)].Value.ToString();
                }
                return strCPUID;
            }
            catch
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetBiosID()
        {
            try
            {
                string strHardDiskID = "";

                ManagementClass driveClass = new ManagementClass(Localization.StringTable.GetString(89206));
                ManagementObjectCollection driveObjReturn = driveClass.GetInstances();
                // Joins property 87488 of every instance with the 87024 separator, placed only
                // between values; a null value adds nothing but still causes a separator before
                // the next one.
                foreach (ManagementObject obj in driveObjReturn)
                {
                    if (!String.IsNullOrEmpty(strHardDiskID))
                    {
                        strHardDiskID += Localization.StringTable.GetString(87024);
                    }
                    strHardDiskID += (string)obj.Properties[Localization.StringTable.GetString(87488)].Value;
                }

                return strHardDiskID;
            }
            catch
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsCheckOverdue()
        {
            // Always reports not overdue.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCurrentMachineKey()
        {
            try
            {
                object strKeyValue = null;
                // The key is opened read-only. If the parent key is absent, the exception is
                // caught below and the whole machine key is "".
                RegistryKey theSubKey = Registry.ClassesRoot.OpenSubKey(Localization.StringTable.GetString(89230), false);
                RegistryKey subKey = theSubKey.OpenSubKey(Localization.StringTable.GetString(89244), false);
                if (subKey != null)
                {
                    // GetValue returns null when the named value is absent, which leads to the
                    // GUID fallback below.
                    strKeyValue = subKey.GetValue(Localization.StringTable.GetString(89324));
                }
                if (strKeyValue == null)
                {
                    // A new GUID is generated on each call in this case, so the last segment of
                    // the key then differs from call to call.
                    strKeyValue = System.Guid.NewGuid();
                }
                // Order of the segments: MAC, disk, CPU, board, registry value, each joined with
                // string 87024. Any getter that failed contributes "" but its separator remains.
                string strMachineKey = GetMACAddr() + Localization.StringTable.GetString(87024) + GetHardDiskID() + Localization.StringTable.GetString(87024) + GetCPUID() + Localization.StringTable.GetString(87024)
                    + GetMotherBoardSerialNumber() + Localization.StringTable.GetString(87024) + strKeyValue;
                string isIgnoreWangkaString = ConfigurationManager.AppSettings[Localization.StringTable.GetString(89334)];
                // When the AppSettings value for key 89334 equals string 11968, the MAC is left
                // out here and prepended only after the character cleanup at the end.
                if (Localization.StringTable.GetString(11968) == isIgnoreWangkaString)
                {
                    strMachineKey = GetHardDiskID() + Localization.StringTable.GetString(87024) + GetCPUID() + Localization.StringTable.GetString(87024) + GetMotherBoardSerialNumber()
                        + Localization.StringTable.GetString(87024) + strKeyValue;
                }
                strMachineKey = strMachineKey.Replace(Convert.ToChar(0).ToString(), Localization.StringTable.GetString(87994));
                // Replaces characters 0 through 8 with string 87994; characters 9, 10 and 13 are
                // not in any replaced range and survive.
                for (int i = 0; i <= 8; i++)
                {
                    strMachineKey = strMachineKey.Replace(Convert.ToChar(i).ToString(), Localization.StringTable.GetString(87994));
                }
                strMachineKey = strMachineKey.Replace(Convert.ToChar(11).ToString(), Localization.StringTable.GetString(87994));
                strMachineKey = strMachineKey.Replace(Convert.ToChar(12).ToString(), Localization.StringTable.GetString(87994));
                // Characters 14 to 47 cover space, most ASCII punctuation and '/', stopping just
                // before '0' (48). Separators already inserted are subject to the same replacement
                // if they fall in this range.
                for (int i = 14; i < 48; i++)
                {
                    strMachineKey = strMachineKey.Replace(Convert.ToChar(i).ToString(), Localization.StringTable.GetString(87994));
                }
                if (Localization.StringTable.GetString(11968) == isIgnoreWangkaString)
                {
                    // Because the MAC is added after cleanup, its characters and the separator in
                    // front of it keep their original form.
                    strMachineKey = GetMACAddr() + Localization.StringTable.GetString(87024) + strMachineKey;
                }
                return strMachineKey;
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCurrentMachineKeyExt()
        {
            try
            {
                //获取注册表里面的GUID用来防止系统被克隆
                object strKeyValue = null;
                RegistryKey theSubKey = Registry.ClassesRoot.OpenSubKey(Localization.StringTable.GetString(89230), false);
                RegistryKey subKey = theSubKey.OpenSubKey(Localization.StringTable.GetString(89244), false);
                if (subKey != null)
                {
                    strKeyValue = subKey.GetValue(Localization.StringTable.GetString(89324));
                }
                if (strKeyValue == null)
                {
                    strKeyValue = System.Guid.NewGuid();
                }
                // Same segment order as GetCurrentMachineKey, but without the configuration switch
                // and without the 14–47 pass, so spaces and punctuation are kept.
                string strMachineKey = GetMACAddr() + Localization.StringTable.GetString(87024) + GetHardDiskID() + Localization.StringTable.GetString(87024) + GetCPUID() + Localization.StringTable.GetString(87024)
                    + GetMotherBoardSerialNumber() + Localization.StringTable.GetString(87024) + strKeyValue;
                strMachineKey = strMachineKey.Replace(Convert.ToChar(0).ToString(), Localization.StringTable.GetString(87994));
                for (int i = 0; i <= 8; i++)
                {
                    strMachineKey = strMachineKey.Replace(Convert.ToChar(i).ToString(), Localization.StringTable.GetString(87994));
                }
                strMachineKey = strMachineKey.Replace(Convert.ToChar(11).ToString(), Localization.StringTable.GetString(87994));
                strMachineKey = strMachineKey.Replace(Convert.ToChar(12).ToString(), Localization.StringTable.GetString(87994));

                return strMachineKey;
            }
            catch (System.Exception)
            {
                return "";
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetEnabledMacAddresses()
        {
            try
            {
                string strMac = "";
                ManagementClass managementClass = new ManagementClass(Localization.StringTable.GetString(87064));
                ManagementObjectCollection objReturn = managementClass.GetInstances();
                foreach (ManagementObject obj in objReturn)
                {
                    // Besides the boolean flag, an adapter counts only when its address is
                    // non-empty after the same 85868-to-69476 replacement.
                    if ((bool)obj[Localization.StringTable.GetString(87134)] && !String.IsNullOrEmpty(obj[Localization.StringTable.GetString(87156)].ToString().Replace(Localization.StringTable.GetString(85868), Localization.StringTable.GetString(69476))))
                    {
                        // Each address is followed by the 87058 separator, so the accumulated
                        // string ends with one trailing separator.
                        string strMac1 = obj[Localization.StringTable.GetString(87156)].ToString().Replace(Localization.StringTable.GetString(85868), Localization.StringTable.GetString(69476)) + Localization.StringTable.GetString(87058);
                        strMac += strMac1;
                    }
                }
                if (String.IsNullOrEmpty(strMac))
                {
                    return strMac;
                }
                else
                {
                    // Drops the final character, which removes the trailing separator when that
                    // separator is a single character. Example: "A;B;" becomes "A;B".
                    return strMac.Substring(0, strMac.Length - 1);
                }
            }
            catch
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetDiskSerialNumbers()
        {
            try
            {
                string strHardDiskID = "";
                ManagementClass driveClass = new ManagementClass(Localization.StringTable.GetString(87352));
                ManagementObjectCollection driveObjReturn = driveClass.GetInstances();
                foreach (ManagementObject obj in driveObjReturn)
                {
                    try
                    {
                        // Uses the same two accepted values of property 87386 as GetHardDiskID but
                        // collects every matching drive instead of stopping at the first.
                        if (obj.Properties[Localization.StringTable.GetString(87386)].Value.ToString() == Localization.StringTable.GetString(87408)
                            || obj.Properties[Localization.StringTable.GetString(87386)].Value.ToString() == Localization.StringTable.GetString(87454))
                        {
                            // Drives with an empty or null value are skipped so no empty entries
                            // or doubled separators appear.
                            if (!String.IsNullOrEmpty((string)obj.Properties[Localization.StringTable.GetString(87488)].Value))
                            {
                                string strHardDiskID2 = (string)obj.Properties[Localization.StringTable.GetString(87488)].Value + Localization.StringTable.GetString(87058);
                                strHardDiskID += strHardDiskID2;
                            }
                        }
                    }
                    catch
                    {

                    }

                }

                if (String.IsNullOrEmpty(strHardDiskID))
                {
                    return strHardDiskID;
                }
                else
                {
                    return strHardDiskID.Substring(0, strHardDiskID.Length - 1);
                }
            }
            catch
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCpuIdList()
        {
            try
            {
                string strCPUID = "";
                ManagementClass managementClass = new ManagementClass(Localization.StringTable.GetString(89146));
                ManagementObjectCollection objReturn = managementClass.GetInstances();
                foreach (ManagementObject obj in objReturn)
                {
                    // Unlike GetCPUID, every instance contributes, and empty values are skipped.
                    if (!String.IsNullOrEmpty(obj.Properties[Localization.StringTable.GetString(89180)].Value.ToString()))
                    {
                        string strCPUID1 = obj.Properties[Localization.StringTable.GetString(89180)].Value.ToString() + Localization.StringTable.GetString(87058);
                        strCPUID += strCPUID1;
                    }
                }
                if (String.IsNullOrEmpty(strCPUID))
                {
                    return strCPUID;
                }
                else
                {
                    // Removes the trailing separator appended after the last CPU value.
                    return strCPUID.Substring(0, strCPUID.Length - 1);
                }
            }
            catch
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetIpAddress()
        {
            try
            {
                EbpuSaaSClient wsClient = new Alvorio.Ebpu.Api.EbpuSaas.EbpuSaaSClient();
                List<string> ext = new List<string>();
                // The request carries an empty extension list; the reply header code is compared
                // with string 89354 to decide success.
                var resume = wsClient.getIPAddress(ext);
                if (Localization.StringTable.GetString(89354).Equals(resume.getHeader().getCode()))
                {
                    return resume.getIDPIPAddressResultObject().getIPAddress();
                }
                else
                {
                    // ToString on a missing setting throws; the outer catch then logs the
                    // exception and returns "".
                    string alternateUrl = ConfigurationManager.AppSettings[Localization.StringTable.GetString(89364)].ToString();
                    if (!String.IsNullOrEmpty(alternateUrl))
                    {
                        return FetchIpFromUrl(alternateUrl);
                    }
                    else
                    {
                        // No fallback URL: the failing header code is logged and the caller gets
                        // "".
                        ShowLog(Localization.StringTable.GetString(89392) + resume.getHeader().getCode());
                        return "";
                    }
                }
            }
            catch (Exception ee)
            {
                // Logs the full exception text followed by the stack trace; callers still receive
                // "" and never see the exception.
                ShowLog(Localization.StringTable.GetString(89430) + ee.ToString() + Localization.StringTable.GetString(89458) + ee.StackTrace);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string FetchIpFromUrl(string url)
        {
            try
            {
                // ServicePointManager is process-wide, so this switches every later request in the
                // process to TLS 1.2 only. A runtime that rejects the value throws
                // NotSupportedException, which is logged and the request is still attempted.
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            }
            catch (NotSupportedException)
            {
                ShowLog(Localization.StringTable.GetString(89484));
            }

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                // Both the connect/response and the stream read are limited to 2000 ms, so an
                // unresponsive endpoint costs at most about two seconds per phase.
                request.Timeout = 2000;
                request.ReadWriteTimeout = 2000;

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            string result = reader.ReadToEnd();

                            // The whole response body is read, and only the first IP-like
                            // substring in it is returned; other text around it is ignored.
                            string ip = ExtractIpAddress(result);
                            if (!string.IsNullOrEmpty(ip))
                            {
                                return ip;
                            }
                            else
                            {
                                ShowLog(Localization.StringTable.GetString(89574));
                                return "";
                            }
                        }
                    }
                }
            }
            catch (WebException webEx)
            {
                // A timeout is logged with its own message; other web failures log the exception
                // message. Both return "".
                if (webEx.Status == WebExceptionStatus.Timeout)
                {
                    ShowLog(Localization.StringTable.GetString(89596));
                }
                else
                {
                    ShowLog(Localization.StringTable.GetString(89608) + webEx.Message);
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog(Localization.StringTable.GetString(89624) + ex.Message);
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ExtractIpAddress(string ipString)
        {
            if (string.IsNullOrEmpty(ipString))
            {
                return "";
            }
            string ipv4 = Localization.StringTable.GetString(89640);
            string ipv6 = Localization.StringTable.GetString(89802);

            try
            {
                // The pattern is built as a prefix, the IPv4 pattern, a joiner and the IPv6
                // pattern, then a suffix, matched case-insensitively; the first match anywhere in
                // the input is returned.
                Match match = Regex.Match(ipString, Localization.StringTable.GetString(69488) + ipv4 + Localization.StringTable.GetString(90598) + ipv6 + Localization.StringTable.GetString(69552), RegexOptions.IgnoreCase);
                if (match.Success)
                {
                    return match.Value;
                }
            }
            catch (Exception ex)
            {
                // An invalid pattern or other regex failure is logged and falls through to "".
                ShowLog(Localization.StringTable.GetString(90604) + ex.Message);
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCurrentMachineKeyAll()
        {
            try
            {
                //获取注册表里面的GUID用来防止系统被克隆
                object strKeyValue = null;
                RegistryKey theSubKey = Registry.ClassesRoot.OpenSubKey(Localization.StringTable.GetString(89230), false);
                RegistryKey subKey = theSubKey.OpenSubKey(Localization.StringTable.GetString(89244), false);
                if (subKey != null)
                {
                    strKeyValue = subKey.GetValue(Localization.StringTable.GetString(89324));
                }
                if (strKeyValue == null)
                {
                    strKeyValue = System.Guid.NewGuid();
                }
                // The MAC, disk and CPU segments come from ComFunction rather than this class's
                // getters; the board segment and registry value are the same as in the other
                // variants, with the same GUID fallback.
                string strMachineKey = ComFunction.GetMac(Localization.StringTable.GetString(11968)) + Localization.StringTable.GetString(87024) + ComFunction.GetiWeboaHDAll() + Localization.StringTable.GetString(87024) + ComFunction.GetiWeboaCPUIDAll() + Localization.StringTable.GetString(87024)
                    + GetMotherBoardSerialNumber() + Localization.StringTable.GetString(87024) + strKeyValue;
                // Only characters 0–8, 11 and 12 are replaced; punctuation and spaces remain.
                strMachineKey = strMachineKey.Replace(Convert.ToChar(0).ToString(), Localization.StringTable.GetString(87994));
                for (int i = 0; i <= 8; i++)
                {
                    strMachineKey = strMachineKey.Replace(Convert.ToChar(i).ToString(), Localization.StringTable.GetString(87994));
                }
                strMachineKey = strMachineKey.Replace(Convert.ToChar(11).ToString(), Localization.StringTable.GetString(87994));
                strMachineKey = strMachineKey.Replace(Convert.ToChar(12).ToString(), Localization.StringTable.GetString(87994));

                return strMachineKey;
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCurrentMachineKeyZJ()
        {
            try
            {
                string strMachineKey0 = GetMACAddr();
                if (!string.IsNullOrEmpty(strMachineKey0))
                {
                    // Reverses the replacement done in GetMACAddr by turning string 69476 back
                    // into string 85868.
                    strMachineKey0 = strMachineKey0.Replace(Localization.StringTable.GetString(69476), Localization.StringTable.GetString(85868));
                }
                // This variant uses no registry value and instead ends with the public IP from
                // GetIpAddress, which is "" when both the service and the fallback URL fail.
                string strMachineKey = strMachineKey0 + Localization.StringTable.GetString(87024) + GetHardDiskID() + Localization.StringTable.GetString(87024) + GetCPUID() + Localization.StringTable.GetString(87024)
                    + GetMotherBoardSerialNumber() + Localization.StringTable.GetString(87024) + GetIpAddress();
                strMachineKey = strMachineKey.Replace(Convert.ToChar(0).ToString(), Localization.StringTable.GetString(87994));
                for (int i = 0; i <= 8; i++)
                {
                    strMachineKey = strMachineKey.Replace(Convert.ToChar(i).ToString(), Localization.StringTable.GetString(87994));
                }
                strMachineKey = strMachineKey.Replace(Convert.ToChar(11).ToString(), Localization.StringTable.GetString(87994));
                strMachineKey = strMachineKey.Replace(Convert.ToChar(12).ToString(), Localization.StringTable.GetString(87994));

                return strMachineKey;
            }
            catch (System.Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCurrentMachineKeyGD()
        {
            try
            {
                //获取注册表里面的GUID用来防止系统被克隆
                object strKeyValue = null;
                // Unlike the other variants there is no GUID fallback, so when the value is absent
                // strKeyValue stays null and concatenates as an empty final segment.
                RegistryKey theSubKey = Registry.ClassesRoot.OpenSubKey(Localization.StringTable.GetString(89230), false);
                RegistryKey subKey = theSubKey.OpenSubKey(Localization.StringTable.GetString(89244), false);
                if (subKey != null)
                {
                    strKeyValue = subKey.GetValue(Localization.StringTable.GetString(89324));
                }
                string strMacs = GetPreferredMacAddress();
                string strHardDiskID = GetHardDiskID();
                string strCPUID = GetCPUID();
                string strUserNames = GetHardDiskId();

                // Each part is cleaned separately before joining, so the 87024 separators are
                // never altered by the replacement. The first argument true keeps '.' (46) in the
                // MAC part and the part from GetHardDiskId.
                string mac = CleanKeyPart(strMacs, true);
                string userName = CleanKeyPart(strUserNames, true);
                string hardDisk = CleanKeyPart(strHardDiskID, false);
                string cpuId = CleanKeyPart(strCPUID, false);
                // Segment order here is MAC, disk, CPU, the GetHardDiskId result, then the
                // registry value.
                return mac + Localization.StringTable.GetString(87024) + hardDisk + Localization.StringTable.GetString(87024) + cpuId + Localization.StringTable.GetString(87024)
                    + userName + Localization.StringTable.GetString(87024) + strKeyValue;
            }
            catch (System.Exception)
            {
                return "";
            }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCurrentMachineKeyWithIP()
        {
            string s = "";
            try
            {
                // GetIpAddress already catches its own exceptions; this guard keeps s at "" in any
                // other case.
                s = GetIpAddress();
            }
            catch (System.Exception)
            {
            }
            // The IP is appended after the GetCurrentMachineKeyExt result with the 87024
            // separator, even when the IP is empty.
            return GetCurrentMachineKeyExt() + Localization.StringTable.GetString(87024) + s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCurrentMachineKeyWithHostName()
        {
            string s = "";
            try
            {
                // Environment.MachineName can throw InvalidOperationException; then the host-name
                // segment is "".
                s = Environment.MachineName;
            }
            catch (System.Exception)
            {
            }
            // The host name is appended to GetCurrentMachineKey, which may already have the MAC
            // moved to the front by the configuration switch.
            return GetCurrentMachineKey() + Localization.StringTable.GetString(87024) + s;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string CleanKeyPart(string src, bool flag)
        {
            // Null or empty input is replaced with string 90630 before cleaning, so an empty part
            // never collapses to nothing in the joined key.
            if (string.IsNullOrEmpty(src))
            {
                src = Localization.StringTable.GetString(90630);
            }
            src = src.Replace(Convert.ToChar(0).ToString(), Localization.StringTable.GetString(87994));
            for (int i = 0; i <= 8; i++)
            {
                src = src.Replace(Convert.ToChar(i).ToString(), Localization.StringTable.GetString(87994));
            }
            src = src.Replace(Convert.ToChar(11).ToString(), Localization.StringTable.GetString(87994));
            src = src.Replace(Convert.ToChar(12).ToString(), Localization.StringTable.GetString(87994));
            // Replaces characters 14 to 47 with string 87994. When flag is true, character 46
            // ('.') is skipped and stays in the result; when false it is replaced like the rest.
            // Example: "1.2 3" with flag true keeps the dot but loses the space.
            for (int i = 14; i < 48; i++)
            {
                if (!flag || i != 46)
                {
                    src = src.Replace(Convert.ToChar(i).ToString(), Localization.StringTable.GetString(87994));
                }
            }
            return src;
        }

    }
}
