using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Management;
using System.Runtime.InteropServices;
using System.IO;
using System.Data.OleDb;
using Microsoft.Win32;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Alvorio.QB.QingBiaoCommon
{
    /// <summary>
    /// Static helpers for the network check, the local clock, the MAC address, the public IP
    /// lookup, the ACE engine check and the HKLM Run autostart entry; only GetSelfIPAddress needs
    /// an instance.
    /// </summary>
    public class SysManage
    {
        /// <summary>
        /// Bit flags that InternetGetConnectedState reports in dwFlag; several can be set at once,
        /// so test them with a bitwise AND.
        /// </summary>
        private const int INTERNET_CONNECTION_MODEM = 1;

        private const int INTERNET_CONNECTION_LAN = 2;

        private const int INTERNET_CONNECTION_PROXY = 4;

        private const int INTERNET_CONNECTION_MODEM_BUSY = 8;

        [DllImport("winInet.dll ", EntryPoint = "InternetGetConnectedState")]
        public static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why the clock change failed, for
        /// example a missing time-change privilege.
        /// </summary>
        [DllImport("Kernel32.dll", EntryPoint = "SetLocalTime", SetLastError = true)]
        private static extern int SetLocalTime(ref SystemTime lpSystemTime);

        /// <summary>
        /// Field order and the 16-bit width must match the Win32 SYSTEMTIME layout that
        /// SetLocalTime receives by reference; reordering or widening a field corrupts the
        /// marshalled time.
        /// </summary>
        public struct SystemTime
        {
            public short wYear;

            public short wMonth;

            public short wDayOfWeek;

            public short wDay;

            public short wHour;

            public short wMinute;

            public short wSecond;

            public short wMilliseconds;
        }

        /// <summary>
        /// 检查网络是否可用
        /// </summary>
        /// <returns></returns>
        public static bool NetWorkStatus()
        {
            // Any exception, such as an unresolvable host name, reports the network as down.
            try
            {
                Ping ping = new Ping();
                List<string> iplist = new List<string>();
                iplist.Add("172.16.200.30");
                iplist.Add("172.16.200.31");
                iplist.Add("172.16.200.32");
                // The setting SysManage.NetWorkHosts (comma-separated) replaces the hosts the code names; runs and tests point it away from them.
                string hosts = System.Configuration.ConfigurationManager.AppSettings["SysManage.NetWorkHosts"];
                // An empty setting gives an empty list, so the method returns false without
                // sending any ping.
                if (hosts != null) iplist = new List<string>(hosts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                // Hosts are tried in order and the first reply wins; every unreachable host costs
                // one full default Ping timeout.
                foreach (string ip in iplist)
                    if (ping.Send(ip).Status == IPStatus.Success)
                    {
                        return true;
                    }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 修改系统日期
        /// </summary>
        /// <param name="dt"></param>
        public static void SetSysDate(DateTime dt)
        {
            // Starting from default leaves wMilliseconds and wDayOfWeek at zero, so the clock is
            // set to whole seconds. Every DateTime part fits in a short, because years stop at
            // 9999.
            SystemTime st = default(SystemTime);
            st.wDay = Convert.ToInt16(dt.Day);
            st.wMonth = Convert.ToInt16(dt.Month);
            st.wYear = Convert.ToInt16(dt.Year);
            st.wHour = Convert.ToInt16(dt.Hour);
            st.wMinute = Convert.ToInt16(dt.Minute);
            st.wSecond = Convert.ToInt16(dt.Second);
            SetLocalTime(ref st);
        }

        /// <summary>
        /// 获取当前物理MAC地址
        /// </summary>
        /// <returns></returns>
        public static string WMIGetMACString()
        {
            string str = "";
            // Returns the MAC of the first IP-enabled adapter in WMI enumeration order, or "" when
            // none qualifies.
            ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
            foreach (ManagementObject mo in mc.GetInstances())
            {
                if ((mo["IPEnabled"] != null) && Convert.ToBoolean(mo["IPEnabled"]) && (mo["MacAddress"] != null))
                {
                    str = mo["MacAddress"].ToString();
                    break;
                }
            }
            return str;
        }

        /// <summary>
        /// 取得自身IP地址
        /// </summary>
        /// <returns></returns>
        public string GetSelfIPAddress()
        {
            try
            {
                // Only the first IPv4 address is returned and IPv6 entries are skipped; a lookup
                // failure or no IPv4 address gives "".
                foreach (IPAddress _IPAddress in Dns.GetHostEntry(Dns.GetHostName()).AddressList)
                {
                    if (_IPAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        return _IPAddress.ToString();
                    }
                }
            }
            catch
            {
            }
            return "";
        }

        /// <summary>
        /// 获取IP地址区域
        /// </summary>
        /// <returns></returns>
        public static string GetIPAreaName()
        {
            string strReturn = string.Empty;
            string strURL = "http://iframe.ip138.com/city.asp";
            // Encoding.Default is the system ANSI code page. Network errors are not caught and
            // reach the caller.
            StreamReader sr = new StreamReader(WebRequest.Create(new Uri(strURL)).GetResponse().GetResponseStream(), Encoding.Default);
            string all = sr.ReadToEnd();
            var regip = new Regex(@"\[(\d+\.\d+\.\d+\.\d+)\](.+?)</li>", RegexOptions.IgnoreCase);
            var mcip = regip.Matches(all);
            if (mcip.Count != 0)
            {
                // Groups["2"] is the numbered group 2, the text after the bracketed address up to
                // "</li>".
                return mcip[0].Groups["2"].Value;
            }
            return "";
        }

        /// <summary>
        /// 获取IP
        /// </summary>
        /// <returns></returns>
        public static string GetIPAddress()
        {
            string strReturn = string.Empty;
            string strURL = "http://1212.ip138.com/ic.asp";
            var strResult = new StreamReader(WebRequest.Create(new Uri(strURL)).GetResponse().GetResponseStream(), Encoding.Default).ReadToEnd();
            string matchString = @"(\d+)\.(\d+)\.(\d+)\.(\d+)";
            // Returns the first dotted quad in the page, or "" when none matches; request errors
            // reach the caller.
            return Regex.Match(strResult, matchString, RegexOptions.IgnoreCase).ToString();
        }

        /// <summary>
        /// 检查access2007数据库引擎是否存在
        /// </summary>
        /// <param name="TestAccess"></param>
        /// <returns></returns>
        public static bool IsRegedAccdb(string TestAccess, string passWord)
        {
            // True only when the ACE 12.0 registry key exists and the file actually opens with the
            // given password; exceptions other than the two caught types reach the caller.
            if (Registry.LocalMachine.OpenSubKey("Software\\OLEDB 12.0") != null)
            {
                OleDbConnection oleDbConnection = null;
                try
                {
                    string connectionString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source= " + TestAccess + @";Jet OLEDB:Database Password=" + passWord + ";"; ;
                    oleDbConnection = new OleDbConnection();
                    oleDbConnection.ConnectionString = connectionString;
                    oleDbConnection.Open();
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
                catch (OleDbException)
                {
                    return false;
                }
                finally
                {
                    if (oleDbConnection != null)
                        oleDbConnection.Close();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// 设置开机自启动
        /// </summary>
        /// <param name="onOff"></param>
        /// <returns></returns>
        public static bool SetMeStart(bool onOff)
        {
            // The module file name becomes the Run value name and the full path its data.
            string appName = Process.GetCurrentProcess().MainModule.ModuleName;
            string appPath = Process.GetCurrentProcess().MainModule.FileName;
            return SetAutoStart(onOff, appName, appPath);
        }

        /// <summary>
        /// 设置开机自启动
        /// </summary>
        /// <param name="onOff"></param>
        /// <param name="appName"></param>
        /// <param name="appPath"></param>
        /// <returns></returns>
        public static bool SetAutoStart(bool onOff, string appName, string appPath)
        {
            // The registry is written only when the requested state differs from the current one;
            // no change needed returns true.
            bool IsAutoSet = true;
            if (!(IsExistKey(appName)) & onOff)//注册表中不存在放在开机自启动注册表的项且允许开机自动启动
                IsAutoSet = SelfRunning(onOff, appName, appPath);//设置自动启动
            else if (IsExistKey(appName) && !onOff)
                IsAutoSet = SelfRunning(onOff, appName, appPath);
            return IsAutoSet;
        }

        /// <summary>
        /// 注册表中是否存在自启动字段
        /// </summary>
        /// <param name="keyName"></param>
        /// <returns></returns>
        private static bool IsExistKey(string keyName)
        {
            try
            {
                bool _exist = false;
                RegistryKey local = Registry.LocalMachine;
                // Opening HKLM for writing needs administrator rights; a failure returns false,
                // which SetAutoStart reads as "no entry".
                RegistryKey runs = local.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);
                if (runs == null)//若指定的「子项」不存在
                    runs = local.CreateSubKey("SOFTWARE").CreateSubKey("Microsoft").CreateSubKey("Windows").CreateSubKey("CurrentVersion").CreateSubKey("Run");
                string[] runsName = runs.GetValueNames();//取得该「项」下所有键值的名称
                foreach (string strName in runsName)
                {
                    // Compared case-insensitively, as registry value names are.
                    if (strName.ToUpper() == keyName.ToUpper())
                    {
                        _exist = true;
                        return _exist;
                    }
                }
                return _exist;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 写入注册表
        /// </summary>
        /// <param name="isStart"></param>
        /// <param name="exeName"></param>
        /// <param name="path"></param>
        /// <returns></returns>
        private static bool SelfRunning(bool isStart, string exeName, string path)
        {
            try
            {
                RegistryKey local = Microsoft.Win32.Registry.LocalMachine;
                RegistryKey key = local.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true);

                //判断系统中是否存在自启动项的键值
                if (key == null)
                    key = local.CreateSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run");//则创建相应键值

                // SetValue overwrites an existing value of the same name.
                if (isStart)
                {
                    //在某一项里添加一条键值:名，数据
                    key.SetValue(exeName, path);
                    key.Close();
                }
                else
                {
                    string[] keyNames = key.GetValueNames();
                    //取得该项下所有键值的名称
                    foreach (string keyName in keyNames)
                    {
                        if (keyName.ToUpper() == exeName.ToUpper())
                        {
                            key.DeleteValue(exeName);//删除该项下某键值
                            key.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The message is kept only locally; callers see just false.
                string message = ex.Message;
                return false;
            }
            return true;
        }
    }
}
