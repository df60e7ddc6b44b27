/*
 * Builds a machine fingerprint and holds the CryptoAPI imports used for TB files. Each hardware
 * getter reads one WMI class whose class and property names come from StringTable, and returns ""
 * on any exception. GetCurrentMachineKey and GetCurrentMachineKeyExt join the MAC, disk, CPU and
 * board values with a registry value or a new Guid, then strip control characters. AbandonTBFile
 * is the cleanup path when a TB file's session key cannot be derived.
 */
namespace CaContracts
{
    using System;
    using System.Management;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using Microsoft.Win32;

    internal abstract partial class TbFileBuilder: NorvoBex.CABase
    {
        // Public Static Fields
        public static uint AcquireFlagsPrimary;
        /// <summary>
        /// These static flag and algorithm fields are zero until assigned, and no code here assigns
        /// them.
        /// </summary>
        public static uint AcquireFlagsFallbackOne;
        public static uint AcquireFlagsFallbackTwo;
        public static uint AcquireFlagsFallbackThree;
        public static uint FallbackProviderType;
        public static uint HashAlgorithmId;
        public static uint KeyAlgorithmId;
        
        // Instance Fields
        private string compactSeparator;
        private string VLidsiswDf;
        // CommonCA's own: the pieces here call it under several names.
        protected abstract string GeneralEncryTBRCer(string str);
        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("advapi32.dll")]
        public static extern bool CryptDestroyHash(IntPtr hashHandle);
        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("advapi32.dll", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern bool CryptAcquireContextW(ref IntPtr providerHandle, string container, string provider, uint providerType, uint flags);
        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("advapi32.dll")]
        public static extern bool CryptCreateHash(IntPtr providerHandle, uint algorithmId, uint keyHandle, uint flags, ref IntPtr hashHandle);
        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("advapi32.dll")]
        public static extern bool CryptHashData(IntPtr hashHandle, byte[] data, uint dataLength, uint flags);
        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("advapi32.dll")]
        public static extern bool CryptDeriveKey(IntPtr providerHandle, uint algorithmId, IntPtr baseData, uint flags, ref IntPtr keyHandle);
        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CryptEncrypt(IntPtr keyHandle, IntPtr hashHandle, bool final, int flags, byte[] data, ref int dataLength, int bufferLength);
        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CryptDecrypt(IntPtr keyHandle, IntPtr hashHandle, bool final, int flags, byte[] data, ref int dataLength);
        [return: MarshalAs(UnmanagedType.Bool)]
        [DllImport("advapi32.dll")]
        public static extern bool CryptDestroyKey(IntPtr keyHandle);
        /// <summary>
        /// Unlike the other imports, this one returns a raw uint instead of a marshalled bool.
        /// </summary>
        [DllImport("advapi32.dll")]
        public static extern uint CryptReleaseContext(IntPtr providerHandle, uint flags);
        /// <summary>
        /// Gives up a TB file whose session key could not be derived: releases the provider,
        /// closes both streams, deletes both files and returns the caller's failure result.
        /// </summary>
        protected static string AbandonTBFile(IntPtr provider, System.IO.Stream first, System.IO.Stream second, string firstPath, string secondPath, string result)
        {
            // A zero handle means acquisition never succeeded, so there is nothing to release.
            if (provider != IntPtr.Zero)
            {
                CryptReleaseContext(provider, 0u);
            }
            // Both streams are closed before deleting, because a file still open through a stream
            // may not be deletable on Windows. Null streams throw here.
            first.Close();
            second.Close();
            // File.Delete does not throw when the file is already absent, so a partly created pair
            // is cleaned up too.
            System.IO.File.Delete(firstPath);
            System.IO.File.Delete(secondPath);
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMACAddr()
        {
            try
            {
                string result = "";
                foreach (ManagementObject adapter in new ManagementClass(StringTable.StringTable.GetString2(82870)).GetInstances())
                {
                    // The cast to bool throws if the property is null, and the outer catch then
                    // makes the whole method return "".
                    if ((bool)adapter[StringTable.StringTable.GetString2(82940)])
                    {
                        // The first adapter passing the test wins. Its address has one StringTable
                        // substring replaced by another.
                        result = adapter[StringTable.StringTable.GetString2(82962)].ToString().Replace(StringTable.StringTable.GetString2(80512), StringTable.StringTable.GetString2(68788));
                        break;
                    }
                }
                return result;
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
                // Only the first board instance is read; an empty collection leaves the result "".
                ManagementObjectCollection boards = new ManagementClass(StringTable.StringTable.GetString2(82986)).GetInstances();
                string result = "";
                foreach (ManagementBaseObject board in boards)
                {
                    result = ((ManagementObject)board)[StringTable.StringTable.GetString2(81956)].ToString();
                    break;
                }
                return result;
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
                string result = "";
                // The collection is kept so the fallback loop below can enumerate it a second
                // time.
                ManagementObjectCollection disks = new ManagementClass(StringTable.StringTable.GetString2(81820)).GetInstances();
                foreach (ManagementObject disk in disks)
                {
                    try
                    {
                        // A disk qualifies when one property equals either of two StringTable
                        // values. A null property throws on ToString, and the inner catch skips
                        // that disk.
                        if (disk.Properties[StringTable.StringTable.GetString2(81854)].Value.ToString() == StringTable.StringTable.GetString2(81876) || disk.Properties[StringTable.StringTable.GetString2(81854)].Value.ToString() == StringTable.StringTable.GetString2(81922))
                        {
                            // A non-string property value makes this cast throw. The outer catch
                            // turns that into "", not the next disk.
                            result = (string)disk.Properties[StringTable.StringTable.GetString2(81956)].Value;
                            break;
                        }
                        continue;
                    }
                    catch
                    {
                        continue;
                    }
                }
                // No disk matched, so fall back to the first disk's value whatever its type.
                if (string.IsNullOrEmpty(result))
                {
                    foreach (ManagementBaseObject disk in disks)
                    {
                        result = (string)((ManagementObject)disk).Properties[StringTable.StringTable.GetString2(81956)].Value;
                        break;
                    }
                }
                return result;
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
                string result = "";
                // There is no break, so with several processors the last one's value is returned.
                foreach (ManagementBaseObject processor in new ManagementClass(StringTable.StringTable.GetString2(83020)).GetInstances())
                {
                    result = ((ManagementObject)processor).Properties[StringTable.StringTable.GetString2(83054)].Value.ToString();
                }
                return result;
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
                string result = "";
                foreach (ManagementObject bios in new ManagementClass(StringTable.StringTable.GetString2(83080)).GetInstances())
                {
                    // Values from all BIOS instances are joined with the StringTable separator.
                    // The separator only goes between values, so one instance gives its value
                    // alone.
                    if (!string.IsNullOrEmpty(result))
                    {
                        result += StringTable.StringTable.GetString2(81668);
                    }
                    result = result + ((string)bios.Properties[StringTable.StringTable.GetString2(81956)].Value);
                }
                return result;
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
                object storedId = null;
                // If the first subkey is missing, the chained OpenSubKey call throws and the catch
                // returns "". Only a missing second subkey reaches the null check.
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(StringTable.StringTable.GetString2(83104), false).OpenSubKey(StringTable.StringTable.GetString2(83118), false);
                if (key!=null)
                {
                    storedId = key.GetValue(StringTable.StringTable.GetString2(83198));
                }
                if (storedId==null)
                {
                    // With no stored value, a freshly generated Guid takes its place in the key.
                    storedId = Guid.NewGuid();
                }
                // A failing getter contributes "", so its slot is left empty between separators.
                string result = GetMACAddr() + StringTable.StringTable.GetString2(81668) + GetHardDiskID() + StringTable.StringTable.GetString2(81668) + GetCPUID() + StringTable.StringTable.GetString2(81668) + GetMotherBoardSerialNumber() + StringTable.StringTable.GetString2(81668) + storedId;
                result = result.Replace('\0'.ToString(), "");
                // Removes characters 0–8. Tab, LF and CR (9, 10, 13) are not removed here and stay
                // in the result.
                for (int code = 0; code <= 8; code++)
                {
                    result = result.Replace(((char)code).ToString(), "");
                }
                result = result.Replace('\u000b'.ToString(), "");
                result = result.Replace('\f'.ToString(), "");
                // Removes characters 14–47, which covers space and ASCII punctuation up to '/'.
                // For example, "AB-12 CD/9" becomes "AB12CD9". Any separator character in this
                // range is removed too.
                for (int code = 14; code < 0x30; code++)
                {
                    result = result.Replace(((char)code).ToString(), "");
                }
                return result;
            }
            catch (Exception)
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCurrentMachineKeyExt()
        {
            try
            {
                object storedId = null;
                RegistryKey key = Registry.ClassesRoot.OpenSubKey(StringTable.StringTable.GetString2(83104), false).OpenSubKey(StringTable.StringTable.GetString2(83118), false);
                if (key!=null)
                {
                    storedId = key.GetValue(StringTable.StringTable.GetString2(83198));
                }
                if (storedId==null)
                {
                    storedId = Guid.NewGuid();
                }
                // The key is built the same way as GetCurrentMachineKey.
                string result = GetMACAddr() + StringTable.StringTable.GetString2(81668) + GetHardDiskID() + StringTable.StringTable.GetString2(81668) + GetCPUID() + StringTable.StringTable.GetString2(81668) + GetMotherBoardSerialNumber() + StringTable.StringTable.GetString2(81668) + storedId;
                result = result.Replace('\0'.ToString(), "");
                for (int code = 0; code <= 8; code++)
                {
                    result = result.Replace(((char)code).ToString(), "");
                }
                result = result.Replace('\u000b'.ToString(), "");
                result = result.Replace('\f'.ToString(), "");
                // The 14–47 pass is not applied here, so spaces, '-', '/' and similar characters
                // stay. The two methods therefore give different strings for the same machine.
                return result;
            }
            catch (Exception)
            {
                return "";
            }
        }
    }
}
