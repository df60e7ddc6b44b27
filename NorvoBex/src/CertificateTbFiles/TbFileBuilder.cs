/*
 * Collects hardware identifiers through WMI and a registry value, and folds them into one machine
 * key string. GetCurrentMachineKey calls GetMACAddr, GetHardDiskID, GetCPUID and
 * GetBaseBoardSerial in that order. It joins their results and the registry value with one
 * resource separator, then strips a set of low characters. Each WMI getter catches its own
 * failures and returns a fallback string instead of throwing, so a missing device changes the key
 * rather than aborting it. The class also declares CryptoAPI entry points from advapi32 and static
 * provider, flag and algorithm fields.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Management;

namespace CertificateTbFiles
{
    /// <summary>
    /// 抽象产品类，所有产品类的父类
    /// 负责完成对象共有的业务方法的实现或声明
    /// </summary>
    internal abstract partial class TbFileBuilder : NorvoBex.CABase
    {
        /// <summary>
        /// Provider type, flag and algorithm values, passed as uint to the CryptoAPI calls below;
        /// as static uint fields they hold zero until assigned.
        /// </summary>
        public static uint PrimaryProviderType;
        public static uint AcquireFlagNewKeyset;
        public static uint AcquireFlagMachineKeyset;
        public static uint AcquireFlagSilent;
        public static uint FallbackProviderType;
        public static uint HashAlgorithmId;
        public static uint KeyAlgorithmId;

        /// <summary>
        /// Per-instance provider and container names for CryptAcquireContextW; both start as null.
        /// </summary>
        private string ProviderName = null;
        private string ContainerName = null;

        [DllImport("advapi32.dll", EntryPoint = "CryptDestroyHash")]
        public static extern bool CryptDestroyHash(IntPtr hHash);

        [DllImport("advapi32.dll", EntryPoint = "CryptAcquireContextW", ExactSpelling = true, CharSet = CharSet.Unicode)]
        public static extern bool CryptAcquireContextW(ref IntPtr hProv, string container, string provider, uint provType, uint flags);

        [DllImport("advapi32.dll", EntryPoint = "CryptCreateHash")]
        public static extern bool CryptCreateHash(IntPtr hProv, uint algId, uint hKey, uint flags, ref IntPtr hHash);

        [DllImport("advapi32.dll", EntryPoint = "CryptHashData")]
        public static extern bool CryptHashData(IntPtr hHash, byte[] data, uint dataLen, uint flags);

        [DllImport("advapi32.dll", EntryPoint = "CryptDeriveKey")]
        public static extern bool CryptDeriveKey(IntPtr hProv, uint algId, IntPtr hBaseData, uint flags, ref IntPtr hKey);

        /// <summary>
        /// dataLen is in/out: on entry it is the plaintext length and on return the ciphertext
        /// length. bufLen is the capacity of data, which must leave room for block padding.
        /// SetLastError lets callers read the failure code through Marshal.GetLastWin32Error.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "CryptEncrypt", SetLastError = true)]
        public static extern bool CryptEncrypt(IntPtr hKey, IntPtr hHash, bool final, int flags, byte[] data, ref int dataLen, int bufLen);

        [DllImport("advapi32.dll", EntryPoint = "CryptDecrypt", SetLastError = true)]
        public static extern bool CryptDecrypt(IntPtr hKey, IntPtr hHash, bool final, int flags, byte[] data, ref int dataLen);

        [DllImport("advapi32.dll", EntryPoint = "CryptDestroyKey")]
        public static extern bool CryptDestroyKey(IntPtr hKey);

        [DllImport("advapi32.dll", EntryPoint = "CryptReleaseContext")]
        public static extern uint CryptReleaseContext(IntPtr hProv, uint flags);

        /// <summary>
        /// 获取MAC地址
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetMACAddr()
        {
            // Any WMI failure, including a null property value cast to bool, lands in the catch
            // and returns a resource fallback rather than an empty string.
            try
            {
                string mac = "";
                ManagementClass infos = new ManagementClass(LocalizedResources.TextResources.tBpGVyvFAV(0));
                ManagementObjectCollection mos = infos.GetInstances();
                // Takes the first instance whose boolean property is true and ignores later ones;
                // if none match, mac stays empty and "" is returned.
                foreach (ManagementObject mo in mos)
                {
                    if ((bool)mo[LocalizedResources.TextResources.tBpGVyvFAV(70)])
                    {
                        // One resource substring in the address is replaced by another before
                        // returning, so the address format depends on both resources.
                        mac = mo[LocalizedResources.TextResources.tBpGVyvFAV(92)].ToString().Replace(LocalizedResources.TextResources.tBpGVyvFAV(116), LocalizedResources.TextResources.tBpGVyvFAV(122));
                        break;
                    }
                }
                return mac;
            }
            catch
            {
                return LocalizedResources.TextResources.tBpGVyvFAV(128);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetBaseBoardSerial()
        {
            try
            {
                ManagementClass cimobject2 = new ManagementClass(LocalizedResources.TextResources.tBpGVyvFAV(144));
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                string _ProcessorId = "";
                // Only the first instance is read. An empty collection leaves the result empty,
                // and any failure also returns "", unlike the other getters, which return the
                // fallback resource.
                foreach (ManagementObject mo in moc2)
                {
                    _ProcessorId = mo[LocalizedResources.TextResources.tBpGVyvFAV(178)].ToString();
                    break;
                }
                return _ProcessorId;
            }
            catch
            {
                return "";
            }
        }
        /// <summary>
        /// 获取硬盘ID
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetHardDiskID()
        {
            try
            {
                string str = "";
                ManagementClass cimobject2 = new ManagementClass(LocalizedResources.TextResources.tBpGVyvFAV(206));
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                foreach (ManagementObject mo in moc2)
                {
                    // The inner catch skips instances whose property is null or unreadable, so one
                    // bad instance does not stop the search.
                    try
                    {
                        // An instance matches when its property equals either of two resource
                        // values, and the first match wins.
                        if (mo.Properties[LocalizedResources.TextResources.tBpGVyvFAV(240)].Value.ToString() == LocalizedResources.TextResources.tBpGVyvFAV(262) || mo.Properties[LocalizedResources.TextResources.tBpGVyvFAV(240)].Value.ToString() == LocalizedResources.TextResources.tBpGVyvFAV(308))
                        {
                            str = (string)mo.Properties[LocalizedResources.TextResources.tBpGVyvFAV(178)].Value;
                            break;
                        }
                    }
                    catch
                    {
                    }
                }
                // With no match, the first instance's value of the same property is used, whatever
                // its other values. A non-string value makes the cast throw, and the outer catch
                // then returns the fallback resource.
                if (string.IsNullOrEmpty(str))
                {
                    foreach (ManagementObject mo2 in moc2)
                    {
                        str = (string)mo2.Properties[LocalizedResources.TextResources.tBpGVyvFAV(178)].Value;
                        break;
                    }
                }
                return str;
            }
            catch
            {
                return LocalizedResources.TextResources.tBpGVyvFAV(128);
            }
        }
        /// <summary>
        /// 获取CPU标识
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCPUID()
        {
            try
            {
                string str = "";
                ManagementClass cimobject2 = new ManagementClass(LocalizedResources.TextResources.tBpGVyvFAV(342));
                ManagementObjectCollection moc2 = cimobject2.GetInstances();
                // There is no break here, so with several instances the last one's value wins; an
                // empty collection returns "".
                foreach (ManagementObject mo in moc2)
                {
                   str = mo.Properties[LocalizedResources.TextResources.tBpGVyvFAV(376)].Value.ToString();
                }
                return str;
            }
            catch
            {
                return LocalizedResources.TextResources.tBpGVyvFAV(128);
            }
        }

        /// <summary>
        /// 默认的根证书信任列表
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override List<string> GetDefaultIssuer()
        {
            // Returns null, not an empty list, so callers must check for null before enumerating.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsCheckOverdue()
        {
            // Always reports false, whatever the certificate state.
            return false;
        }

        /// <summary>
        /// 得到当前机器的机器码
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCurrentMachineKey()
        {
            try
            {
                object uuid = null;
                // Both keys are opened read-only. A failure to open, or a null first key,
                // throws, and the catch below turns that into an empty machine key.
                Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(LocalizedResources.TextResources.tBpGVyvFAV(402), false);
                Microsoft.Win32.RegistryKey rk2 = rk.OpenSubKey(LocalizedResources.TextResources.tBpGVyvFAV(416), false);
                // A missing second subkey leaves uuid null, which then falls through to the GUID
                // below.
                if (rk2 != null)
                {
                    uuid = rk2.GetValue(LocalizedResources.TextResources.tBpGVyvFAV(496));
                }
                if (uuid == null)
                {
                    // A fresh GUID makes the key differ on every call, so the key repeats across
                    // calls only when the registry value exists. A boxed Guid prints in its
                    // default hyphenated form, and the hyphens are stripped below.
                    uuid = System.Guid.NewGuid();
                }
                // The five parts are joined with the same separator resource; when a getter fails,
                // its fallback text takes that getter's place.
                string key = GetMACAddr() + LocalizedResources.TextResources.tBpGVyvFAV(506) + GetHardDiskID() + LocalizedResources.TextResources.tBpGVyvFAV(506) + GetCPUID() + LocalizedResources.TextResources.tBpGVyvFAV(506) + GetBaseBoardSerial() + LocalizedResources.TextResources.tBpGVyvFAV(506) + uuid;
                key = key.Replace('\0'.ToString(), "");
                // Removes U+0000 through U+0008. Tab, line feed and carriage return (9, 10 and 13)
                // are left in place.
                for (int i = 0; i <= 8; i++)
                {
                    key = key.Replace(((char)i).ToString(), "");
                }
                key = key.Replace('\u000B'.ToString(), "");
                key = key.Replace('\u000C'.ToString(), "");
                // Removes U+000E through U+002F, which covers space and punctuation such as '-',
                // '.' and '/'; digits start at 48 and are kept. Example: "00-1A 2B.3C" becomes
                // "001A2B3C". A separator character that falls in this range disappears too.
                for (int i = 14; i < 48; i++)
                {
                    key = key.Replace(((char)i).ToString(), "");
                }
                return key;
            }
            catch (System.Exception)
            {
                // Any registry or concatenation failure yields an empty key.
                return "";
            }
        }

    }
}
