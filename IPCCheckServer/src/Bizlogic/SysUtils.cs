using System;
using System.Linq;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.ServiceProcess;
using System.Windows.Forms;

namespace IPCCheckServer.Bizlogic
{
    /// <summary>
    /// Static helpers that probe the local machine through WMI, the registry, the service control
    /// manager and the file system, and that start services, run tools and copy files into place.
    /// </summary>
    public class SysUtils
    {

        /// <summary>
        /// 获取系统位宽
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetSysAddressWidth()
        {
            // Any WMI failure falls through to the process pointer size, so a 32-bit process on a
            // 64-bit system reports 32 in that case.
            try
            {
                string sAddressWidth = string.Empty;

                System.Management.ConnectionOptions oConn = new System.Management.ConnectionOptions();
                System.Management.ManagementScope oMs = new System.Management.ManagementScope("\\\\localhost", oConn);
                System.Management.ObjectQuery oQuery = new System.Management.ObjectQuery("select AddressWidth from Win32_Processor");
                System.Management.ManagementObjectSearcher oSearcher = new System.Management.ManagementObjectSearcher(oMs, oQuery);

                // With several processors, the last one enumerated supplies the width. With none,
                // the empty string makes int.Parse throw, which also lands in the fallback.
                foreach (System.Management.ManagementObject oReturn in oSearcher.Get())
                {
                    sAddressWidth = oReturn["AddressWidth"].ToString();
                }

                return int.Parse(sAddressWidth);
            }
            catch
            {
                // IntPtr.Size is 4 in a 32-bit process and 8 in a 64-bit one, so the final throw
                // is only reached on another pointer size.
                if (IntPtr.Size == 4) return 32;
                else if (IntPtr.Size == 8) return 64;
                else throw new Exception("未知系统位宽");
            }
        }

        /// <summary>
        /// 返回系统文件夹路径
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetWinDir()
        {
            // On a 64-bit system, 32-bit system libraries live in SysWOW64, so this returns
            // SysWOW64 there and System32 otherwise. The result always ends with a backslash.
            if (GetSysAddressWidth() == 64)
            {
                return Environment.GetEnvironmentVariable("SystemRoot") + @"\SysWOW64\";
            }
            else
            {
                return Environment.GetEnvironmentVariable("SystemRoot") + @"\System32\";
            }
        }

        /// <summary>
        /// 获取Office版本
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetOfficeVersion()
        {
            // Word takes precedence over WPS, and only one prefix is ever returned. For example,
            // Word 11 gives "MSO_1033_11.0". An empty string means neither Word nor WPS was found.
            string  strVersion = GetInstallWordVersion();
            if (!string.IsNullOrEmpty(strVersion))
            {
                return "MSO_" + strVersion;
            }
            strVersion = GetInstallWPSVersion();
            if (!string.IsNullOrEmpty(strVersion))
            {
                return "WPS_" + strVersion;
            }
            return "";
        }

        /// <summary>
        /// 获取安装的Word版本
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetInstallWordVersion()
        {
            // The variable name suggests HKCU, but it holds HKEY_LOCAL_MACHINE. Only the 8.0
            // lookup below reads HKEY_CURRENT_USER.
            RegistryKey localHKCU = Registry.LocalMachine;

            // Each version counts only if its InstallRoot key exists and WINWORD.EXE exists under
            // its Path value. Path must end with a backslash because the file name is appended
            // directly. When Path is missing, File.Exists("") is false.
            RegistryKey subKeyReg8 = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Office\8.0\Common\InstallRoot");
            if (subKeyReg8 != null)
            {
                if (System.IO.File.Exists(subKeyReg8.GetValue("Path") == null ? "" : subKeyReg8.GetValue("Path").ToString() + @"WINWORD.EXE"))
                {
                    return "1033_8.0";
                }
            }

            // Versions are tried in ascending order, and the first match wins.
            RegistryKey subKeyReg9 = localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\9.0\Common\InstallRoot");
            if (subKeyReg9 != null)
            {
                if (System.IO.File.Exists(subKeyReg9.GetValue("Path") == null ? "" : subKeyReg9.GetValue("Path").ToString() + @"WINWORD.EXE"))
                {
                    return "1033_9.0";
                }
            }

            RegistryKey subKeyReg10 = localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\10.0\Common\InstallRoot");
            if (subKeyReg10 != null)
            {
                if (System.IO.File.Exists(subKeyReg10.GetValue("Path") == null ? "" : subKeyReg10.GetValue("Path").ToString() + @"WINWORD.EXE"))
                {
                    return "1033_10.0";
                }
            }

            RegistryKey subKeyReg11 = localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\11.0\Common\InstallRoot");
            if (subKeyReg11 != null)
            {
                if (System.IO.File.Exists(subKeyReg11.GetValue("Path") == null ? "" : subKeyReg11.GetValue("Path").ToString() + @"WINWORD.EXE"))
                {
                    return "1033_11.0";
                }
            }

            // This Click-to-Run branch returns only when the configured Path contains "x86".
            RegistryKey subKeyReg15C2R = localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun\Configuration");
            if (subKeyReg15C2R != null)
            {
                if (System.IO.File.Exists(subKeyReg15C2R.GetValue("Path") == null ? "" : subKeyReg15C2R.GetValue("Path").ToString() + @"WINWORD.EXE") 
                && subKeyReg15C2R.GetValue("Path").ToString().Contains("x86"))
                {
                    return "1033_9.0";
                }
            }

            localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun");
            if (subKeyReg15C2R != null)
            {
                if (System.IO.File.Exists(subKeyReg15C2R.GetValue("Path") == null ? "" : subKeyReg15C2R.GetValue("Path").ToString() + @"WINWORD.EXE")
                && subKeyReg15C2R.GetValue("Path").ToString().Contains("x64"))
                {
                    return "1033_8.0";
                }
            }

            localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\ClickToRun");
            if (subKeyReg15C2R != null)
            {
                if (System.IO.File.Exists(subKeyReg15C2R.GetValue("Path") == null ? "" : subKeyReg15C2R.GetValue("Path").ToString() + @"WINWORD.EXE")
                && subKeyReg15C2R.GetValue("Path").ToString().Contains("MSO_16.0"))
                {
                    return "MSO_16.0";
                }
            }

            return "";
        }

        /// <summary>
        /// 获取安装的WPS版本
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetInstallWPSVersion()
        {
            // The first subkey name under CurVer becomes the WPS version. A missing key or a key
            // with no subkeys yields an empty string.
            RegistryKey localHKCU = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Classes\KWPS.Application\CurVer");
            if (localHKCU == null || localHKCU.SubKeyCount == 0)
            {
                return "";
            }
            return localHKCU.GetSubKeyNames()[0];
        }

        /// <summary>
        /// 获取支持的Office前缀
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSupportOfficePrefx()
        {
            // Only the exact strings below are matched against the value returned by
            // GetOfficeVersion. Any other value, including a missing Office, yields an empty
            // prefix.
            string strOffice = SysUtils.GetOfficeVersion();
            if (string.IsNullOrEmpty(strOffice))
            {
                return "";
            }
            if (strOffice == "MSO_9.0" || strOffice == "MSO_10.0" || strOffice == "MSO_11.0")
            {
                return "MSO_11.0_";
            }
            else if (strOffice == "MSO_12.0")
            {
                return "MSO_12.0Full_";
            }
            else if (strOffice.StartsWith("WPS_"))
            {
                return "WPS_KWPS.Application_";
            }
            return "";
        }

        /// <summary>
        /// 获取正确的文件过滤名
        /// </summary>
        /// <param name="otherFilter"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFilter(string otherFilter)
        {
            // The prefix is joined with the caller's suffix. The result is "IPCCheckDocSign_O",
            // then that text with every "IPCCheckDocSign_O" removed, then "Filter_", then the
            // joined text unchanged. For example, "WPS_KWPS.Application_" with "X" gives
            // "IPCCheckDocSign_OWPS_KWPS.Application_XFilter_WPS_KWPS.Application_X".
            string s = GetSupportOfficePrefx() + otherFilter;
            return "IPCCheckDocSign_O" + s.Replace("IPCCheckDocSign_O", "") + "Filter_" + s;
        }

        /// <summary>
        /// 检查是否注册Word另存为PDF,True已注册,False未注册
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWordSaveAsPdf()
        {
            // For versions 8.0 and 9.0, true is returned only when WINWORD.EXE exists under
            // InstallRoot Path and that version's DDF key exists.
            RegistryKey localHKCU = Registry.LocalMachine;

            RegistryKey subKeyReg8 = localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\8.0\Common\InstallRoot");
            if (subKeyReg8 != null)
            {
                if (System.IO.File.Exists(subKeyReg8.GetValue("Path") == null ? "" : subKeyReg8.GetValue("Path").ToString() + @"WINWORD.EXE"))
                {
                    if (localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\8.0\DDF") != null)
                    {             
                        return true;
                    }
                }
            }

            RegistryKey subKeyReg9 = localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\9.0\Common\InstallRoot");
            if (subKeyReg9 != null)
            {
                if (System.IO.File.Exists(subKeyReg9.GetValue("Path") == null ? "" : subKeyReg9.GetValue("Path").ToString() + @"WINWORD.EXE"))
                {
                    if (localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\9.0\DDF") != null)
                    {                   
                        return true;
                    }
                }
            }

            RegistryKey subKeyReg10 = localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\10.0\Common\InstallRoot");
            if (subKeyReg10 != null)
            {
                if (System.IO.File.Exists(subKeyReg10.GetValue("Path") == null ? "" : subKeyReg10.GetValue("Path").ToString() + @"WINWORD.EXE"))
                {
                    localHKCU.OpenSubKey(@"SOFTWARE\Microsoft\Office\9.0\DDF");                 
                    return true;
                }
            }

            return true;
        }


        /// <summary>
        /// 检查Access补丁注册表是否存在
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRegedAccdb()
        {
            // This checks only whether the key exists. Its values are not read.
            if (Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Office\11.0\Access Connectivity Engine") != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查SoapSDK是否已经安装
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSoapSDK()
        {
            if (Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SOAP SDK") != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查XCCEDZIP是否已经安装
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsXccedZip()
        {
            // This checks only that the SharedDLLs key exists. No individual entry is examined.
            if (Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Reference\SharedDLLs") != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 检查高版本Office补丁
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsOfficePatch()
        {
            // The default value of this type-library key is treated as a file path, and its file
            // version must be at least 9.9.9.2.
            RegistryKey softwareKeyOffice16 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\CLASSES\TYPELIB\{00020812-0000-0000-C000-000000000046}\9.9\0\win32");
            if (softwareKeyOffice16 != null)
            {
                // If the key has no default value, GetValue returns null and ToString throws, so a
                // missing value does not give false here.
                if (string.IsNullOrEmpty(softwareKeyOffice16.GetValue("").ToString()))
                {
                    return false;
                }
                // When the file is missing, GetFileVersion returns "", and new Version("") throws.
                if (new Version(GetFileVersion(softwareKeyOffice16.GetValue("").ToString())) < new Version("9.9.9.2"))
                {
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取操作系统信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetProductName()
        {
            string productName = "";
            string productVersion = "";

            try
            {
                // A missing key or value throws here. The exception is rethrown to the caller, so
                // no partial string is returned.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows NT\CurrentVersion");
                productName = key.GetValue("ProductName").ToString();
                productVersion = key.GetValue("CurrentVersion").ToString();
            }
            catch (Exception ex)
            {
                productName = "";
                throw ex;
            }

            // The result has the form "<ProductName>  <CurrentVersion>  build:9500". The build
            // suffix is a fixed literal and is not read from the system.
            return productName + "  " + productVersion + "  build:9500";

        }

        /// <summary>
        /// 获取硬件信息.mac地址
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMac()
        {
            string mac = string.Empty ;

            try
            {
                // Only adapters with IPEnabled set contribute an address. Each address is followed
                // by a semicolon, for example "00:11:22:33:44:55;". No enabled adapter gives an
                // empty string.
                System.Management.ManagementClass mc = new System.Management.ManagementClass("Win32_NetworkAdapterConfiguration");
                System.Management.ManagementObjectCollection moc = mc.GetInstances();  /*查取网络连接适配器信息*/

                foreach (System.Management.ManagementObject mo in moc)
                {
                    //判断以当前连接状态,true或false
                    if (( bool)mo["IPEnabled"])
                    {
                        // An enabled adapter with a null MacAddress throws here. That exception is
                        // rethrown and no partial list is returned.
                        mac =mac +  mo["MacAddress"].ToString()+ ";";
                    }
                }
            }
            catch (Exception ex)
            {
                mac = "";
                throw ex;
            }

            return mac;
        }

        /// <summary>
        /// 获取MSDAC全路径
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMDAC()
        {
            string productName = "";
            try
            {
                // Any failure, such as a missing key or value, returns an empty string instead of
                // throwing.
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DataAccess");
                productName = key.GetValue("FullInstallVer").ToString();
            }
            catch 
            {
                productName = "";
            }
            return productName;
        }

        /// <summary>
        /// 获取文件版本号
        /// </summary>
        /// <param name="FileName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetFileVersion(string FileName)
        {
            if (!System.IO.File.Exists(FileName))
            {
                return "";
            }
            System.Diagnostics.FileVersionInfo myFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(FileName);
            return string.Format("{0}.{1}.{2}.{3}", myFileVersion.FileMajorPart, myFileVersion.FileMinorPart, myFileVersion.FileBuildPart, myFileVersion.FilePrivatePart);
        }

        /// <summary>
        /// 判断服务是否成功启动
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsServiceStart(string serviceName)
        {
            // Every status other than Stopped counts as started, including StartPending, Paused
            // and StopPending. An unknown service name throws when Status is read.
            ServiceController service = new ServiceController(serviceName);
            bool bol = false;

            try
            {
                if (!service.Status.Equals(ServiceControllerStatus.Stopped))
                {
                    bol = true;
                }
                return bol;
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }

        /// <summary>
        /// 启动服务
        /// </summary>
        /// <param name="serviceName"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool StartService(string serviceName)
        {
            // A service that does not exist returns true without any attempt to start it.
            bool started = true;
            //判断服务是否存在   
            if (ServiceIsExisted(serviceName))
            {
                //实例化ServiceController   
                ServiceController service = new ServiceController(serviceName);
                //判断服务是否启动   
                if (service.Status != ServiceControllerStatus.Running && service.Status != ServiceControllerStatus.StartPending)
                {
                    // Start is issued only when the service is neither running nor already
                    // starting, so an in-progress start is not requested twice.
                    service.Start();
                }

                // The loop polls once per second for up to 60 seconds. The status is refreshed
                // before the sleep, so the last reading is taken about a second before that check.
                // The result is false only if Running is never seen.
                for (int i = 0; i < 60; i++)
                {
                    service.Refresh();
                    System.Threading.Thread.Sleep(1000);
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        break;
                    }
                    if (i == 59)
                    {
                        started = false;
                    }

                }//for   

            }
            return started;
        }

        /// <summary>
        /// 判断服务是否存在
        /// </summary>
        /// <param name="serviceName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ServiceIsExisted(string serviceName)
        {
            // The name comparison is exact and case-sensitive. Display names are not compared.
            ServiceController[] services = ServiceController.GetServices();

            foreach (ServiceController s in services)
            {
                if (s.ServiceName == serviceName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断是否已经注册
        /// </summary>
        /// <param name="clsid"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsRegistered(string clsid)
        {
            bool bReg = false;
            // A class counts as registered only when its ProgID subkey exists under HKCR\CLSID.
            // The clsid must include braces if the registry key uses them.
            string keypath = string.Format(@"CLSID\{0}\ProgID", clsid);
            if (Registry.ClassesRoot.OpenSubKey(keypath) != null)
            {
                bReg = true;
            }
            return bReg;
        }

        /// <summary>
        /// 安装干扰进程
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool InstallProcess(string strName, string arguments)
        {
            try
            {
                // regsvr32.exe and schtasks.exe are started by bare name and resolved by the
                // system search path. Any other tool is looked up in tools\ first and then in the
                // startup folder.
                if (!strName.Equals("regsvr32.exe") && !strName.Equals("schtasks.exe"))
                {
                    string fileName = strName;
                    strName = Application.StartupPath + @"\tools\" + fileName;
                    if (!System.IO.File.Exists(strName))
                    {
                        strName = Application.StartupPath + "\\" + fileName;
                    }
                }

                System.Diagnostics.Process pro = System.Diagnostics.Process.Start(strName, arguments);
                // The call blocks until the process exits. The return value reflects only that the
                // process was launched, not its exit code.
                pro.WaitForExit();
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 修复启动目录文件
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RepairDllStatrup(string strName)
        {
            try
            {
                // The tools\ copy is preferred. If it is absent, the source falls back to the
                // destination itself, so the file is copied onto its own path.
                string sourceFile = Application.StartupPath + @"\tools\" + strName;
                if (!System.IO.File.Exists(sourceFile))
                {
                    sourceFile = Application.StartupPath + @"\" + strName;
                }
                System.IO.File.Copy(sourceFile, Application.StartupPath + @"\" + strName, true);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        /// <summary>
        /// 修复系统目录文件
        /// </summary>
        /// <param name="strName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool RepairDllSysWinDir(string strName)
        {
            try
            {
                string sourceFile = Application.StartupPath + @"\tools\" + strName;
                if (!System.IO.File.Exists(sourceFile))
                {
                    sourceFile = Application.StartupPath + @"\" + strName;
                }
                // GetWinDir already ends with a backslash, so the path contains a double
                // separator. The target is SysWOW64 on 64-bit systems.
                System.IO.File.Copy(sourceFile, GetWinDir() + @"\" + strName, true);
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }
    }
}
