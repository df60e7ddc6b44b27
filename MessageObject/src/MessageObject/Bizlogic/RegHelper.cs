using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;

namespace MessageObject.Bizlogic
{
    /// <summary>
    /// Registry look-ups of the checking tools. The tool's own values live under
    /// HKEY_CURRENT_USER\Software\&lt;PRODUCT_NAME_EN&gt; (Software\MessageObject while no
    /// product name is set).
    /// </summary>
    public class RegHelper
    {
        private static string ProductKeyPath
        {
            get
            {
                string product = DetectionContext.Instance.PRODUCT_NAME_EN;
                return @"Software\" + (string.IsNullOrEmpty(product) ? "MessageObject" : product);
            }
        }

        /// <summary>
        /// Stores now as the time of the last check ("yyyy-MM-dd HH:mm:ss"), which
        /// GetLoadRecTime reads back for the usage reports.
        /// </summary>
        public static void SaveRecTime()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProductKeyPath))
            {
                key.SetValue("LoadRecTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
            }
        }

        /// <summary>
        /// The time of the last check as SaveRecTime stored it, or "" when no check was
        /// recorded.
        /// </summary>
        public static string GetLoadRecTime()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProductKeyPath))
            {
                object value = key == null ? null : key.GetValue("LoadRecTime");
                return value == null ? "" : value.ToString();
            }
        }

        /// <summary>
        /// True when root\subkey is there and its default value is the given name (a CLSID
        /// key whose class name is "IAAP64 Class").
        /// </summary>
        public static bool IsRegistryExist(RegistryKey root, string subkey, string name)
        {
            using (RegistryKey key = root.OpenSubKey(subkey))
            {
                return key != null && name == Convert.ToString(key.GetValue(""));
            }
        }

        /// <summary>
        /// True when a policy forbids editing the registry (DisableRegistryTools set for the
        /// current user or the machine).
        /// </summary>
        public static bool regIslocked()
        {
            const string policy = @"Software\Microsoft\Windows\CurrentVersion\Policies\System";
            foreach (RegistryKey root in new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                using (RegistryKey key = root.OpenSubKey(policy))
                {
                    object value = key == null ? null : key.GetValue("DisableRegistryTools");
                    if (value != null && Convert.ToInt32(value) != 0)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>The CLSID registered for a COM ProgID (Guid.Empty when none is).</summary>
        [DllImport("ole32.dll", CharSet = CharSet.Unicode)]
        public static extern int CLSIDFromProgID(string lpszProgID, ref Guid pclsid);

        /// <summary>
        /// The file version of the COM server registered for the CLSID ("" when it is not
        /// registered or its file is missing).
        /// </summary>
        public static string GetVersion(string clsid)
        {
            string id = clsid.StartsWith("{") ? clsid : "{" + clsid + "}";
            foreach (string server in new string[] { "InprocServer32", "LocalServer32" })
            {
                using (RegistryKey key = Registry.ClassesRoot.OpenSubKey(@"CLSID\" + id + @"\" + server))
                {
                    string file = key == null ? "" : Convert.ToString(key.GetValue("")).Trim('"');
                    if (file != "" && File.Exists(file))
                    {
                        return FileVersionInfo.GetVersionInfo(file).FileVersion ?? "";
                    }
                }
            }
            return "";
        }

        /// <summary>The screen's scaling factor: its DPI over 96 (1.0 at 100 %).</summary>
        public static double getDpi()
        {
            using (Graphics graphics = Graphics.FromHwnd(IntPtr.Zero))
            {
                return graphics.DpiX / 96.0;
            }
        }

        private const string BrowserEmulationPath = @"Software\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION";

        private const int IE11Emulation = 11001;

        private static string ExeName
        {
            get { return Path.GetFileName(System.Windows.Forms.Application.ExecutablePath); }
        }

        /// <summary>
        /// The web-page kernel set for this program ("升级内核" in the callers): its
        /// FEATURE_BROWSER_EMULATION value for the current user, or "" when none is set.
        /// </summary>
        public static string GetKey2()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(BrowserEmulationPath))
            {
                object value = key == null ? null : key.GetValue(ExeName);
                return value == null ? "" : value.ToString();
            }
        }

        /// <summary>
        /// The program version that last set the kernel (0.0 when none did), so that a newer
        /// version sets it again.
        /// </summary>
        public static Version GetKey2Version()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ProductKeyPath))
            {
                object value = key == null ? null : key.GetValue("Key2Version");
                Version version;
                return value != null && Version.TryParse(value.ToString(), out version) ? version : new Version(0, 0);
            }
        }

        /// <summary>
        /// Sets the IE 11 kernel for this program's web pages and records the running
        /// version (DetectionContext.AppVersion) as the one that set it.
        /// </summary>
        public static void CreateAndSaveNewKey2()
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(BrowserEmulationPath))
            {
                key.SetValue(ExeName, IE11Emulation, RegistryValueKind.DWord);
            }
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ProductKeyPath))
            {
                key.SetValue("Key2Version", DetectionContext.Instance.AppVersion);
            }
        }

        /// <summary>
        /// Opens the big-file upload ActiveX control once, so that its first use in a page does not
        /// wait for its set-up (the check "BigFileUpOCXOpen"). The control's ProgID is not in the
        /// parts: the call says so, and the check reports it.
        /// </summary>
        public static void OpenBigFileUpOCX()
        {
            throw new NotSupportedException("the big-file upload control's ProgID is not in the parts");
        }
    }
}
