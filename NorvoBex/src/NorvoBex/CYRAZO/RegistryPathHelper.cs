/*
 * Writes a fixed string into an HKLM subkey on a thread-pool thread. OSBitChecker picks the subkey
 * through GetRegistryPath, and WriteCertificateAsync queues RunRegister, so the caller gets no
 * result or error back.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Threading;

namespace NorvoBex.CYRAZO
{
    public static class OSBitChecker
    {
        // 导入IsWow64Process API
        [DllImport("Kernel32.dll", EntryPoint = "IsWow64Process", CharSet = CharSet.Auto)]
        private static extern bool IsWow64Process(IntPtr hProcess, out bool lpSystemInfo);

        /// <summary>
        /// Returns true only when the IsWow64Process call succeeds and reports the current process
        /// as running under WOW64. A missing DLL yields false.
        /// </summary>
        public static bool Is64BitOS()
        {
            bool is64BitOS;

            try
            {
                return IsWow64Process(System.Diagnostics.Process.GetCurrentProcess().Handle, out is64BitOS)
                       && is64BitOS;
            }
            catch (DllNotFoundException) // 可能缺少kernel32.dll或其他系统问题导致DllNotFoundException
            {
                return false; // 默认假设为32位系统
            }
        }
    }

    public class RegistryPathManager
    {
        private string _registryPath;
        private Storage.CaSealProvider _sealProvider;

        public static string GetRegistryPath()
        {
            // A WOW64 process gets the Wow6432Node branch, and any other result gets the plain
            // SOFTWARE branch.
            if (!OSBitChecker.Is64BitOS())
            {
                return "SOFTWARE\\calbenia\\证书助手\\";
            }
            return "SOFTWARE\\Wow6432Node\\calbenia\\证书助手\\";

        }

        public RegistryPathManager()
        {
            _registryPath = "";
            _sealProvider = new Storage.CaSealProvider();
        }

        public void WriteCertificateAsync()
        {
            System.Threading.ThreadPool.QueueUserWorkItem(new WaitCallback(RunRegister));
        }

        private  void RunRegister(object o)
        {
            try
            {
                using (Microsoft.Win32.RegistryKey rkey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(GetRegistryPath()))
                {
                    // The name stays empty from the constructor, so SetValue writes the key's
                    // default value. Any exception is swallowed.
                    rkey.SetValue(_registryPath, "talmerex");
                }
            }
            catch (Exception)
            {
                 
            }
        }
    }
}
