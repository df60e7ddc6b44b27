/*
 * Gathers facts about the local machine and its network with static, stateless methods. It pings a
 * list of hosts, takes a MAC address from WMI, finds the first IPv4 address the host name resolves
 * to, and scrapes an IP lookup page. Failures are caught and come back as false or an empty
 * string. The two web methods fetch the same page and differ only in how they parse it.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Net;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace Alvorio.QB.QingBiaoHelper
{
    public class SystemHelper
    {
        /// <summary>
        /// Flag bits that InternetGetConnectedState can set in dwFlag. Each is a distinct power of
        /// two, so they can be tested with a bitwise AND.
        /// </summary>
        private const int INTERNET_CONNECTION_MODEM = 1;

        private const int INTERNET_CONNECTION_LAN = 2;

        private const int INTERNET_CONNECTION_PROXY = 4;

        private const int INTERNET_CONNECTION_MODEM_BUSY = 8;

        [DllImport("winInet.dll")]
        public static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool NetWorkStatus()
        {
            try
            {
                System.Net.NetworkInformation.Ping ping = new System.Net.NetworkInformation.Ping();
                List<string> Ipers = new List<string>();
                Ipers.Add("www.baidu.com");
                Ipers.Add("www.bidchance.com");
                Ipers.Add("www.alipay.com");
                // The setting SystemHelper.NetWorkHosts (comma-separated) replaces the hosts the code names; runs and tests point it away from them.
                string hosts = System.Configuration.ConfigurationManager.AppSettings["SystemHelper.NetWorkHosts"];
                // RemoveEmptyEntries drops blank items, for example those left by a trailing
                // comma. An empty setting therefore leaves the list empty, and no ping is sent.
                if (hosts != null) Ipers = new List<string>(hosts.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                foreach (string Ip in Ipers)
                {
                    // Send throws for a host name that cannot be resolved. That exception ends the
                    // whole loop in the catch below, which returns false, rather than moving on to
                    // the next host.
                    PingReply pingReply = ping.Send(Ip);
                    if (pingReply.Status == IPStatus.Success)
                    {
                        // The first host that answers ends the loop, so later hosts are pinged
                        // only when earlier ones do not reply.
                        return true;
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string WMIGetMACString()
        {
            string mac = "";
            try
            {
                ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection moc = mc.GetInstances();
                foreach (ManagementObject mo in moc)
                {
                    if (mo["IPAddress"] != null && mo["IPAddress"].ToString() != "")
                    {
                        // The first adapter in WMI order with an IPAddress value is taken. If that
                        // adapter has no MacAddress, ToString throws, the catch logs it, and the
                        // empty string is returned.
                        mac = mo["MacAddress"].ToString();
                        break;
                    }
                }
            }
            catch (Exception e)
            {
                Log.Write2LogFiles("WMIGetMACString异常：" + e.Message + Environment.NewLine + e.StackTrace);
            }
            return mac;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSelfIPAddress()
        {
            try
            {
                // Resolving the machine's own name can give IPv6 and several IPv4 addresses. The
                // first IPv4 entry in resolver order is returned, or an empty string when there is
                // none or resolution fails.
                IPAddress[] ips = Dns.GetHostEntry(Dns.GetHostName()).AddressList;
                foreach (IPAddress ip in ips)
                {
                    if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                    {
                        return ip.ToString();
                    }
                }
            }
            catch { }
            return "";
        }

        /// <summary>
        /// 获取IP归属地
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetIPAreaName()
        {
            string tempStr = string.Empty;
            try
            {
                string url = @"http://www.ip138.com/ips138.asp?ip=";
                // The setting SystemHelper.IPLookupUrl replaces the IP lookup page the code names; runs and tests point it at 127.0.0.1.
                url = System.Configuration.ConfigurationManager.AppSettings["SystemHelper.IPLookupUrl"] ?? url;
                WebRequest wRequest = WebRequest.Create(url);
                WebResponse wResponse = wRequest.GetResponse();
                // The page text is decoded with the platform default encoding, not with any
                // charset the server declares.
                StreamReader sReader = new StreamReader(wResponse.GetResponseStream(), System.Text.Encoding.Default);
                tempStr = sReader.ReadToEnd();
            }
            catch (Exception) { }
            Regex reg = new Regex(@"您的IP地址是：\[(?<result>.*)\](.*)", RegexOptions.IgnoreCase);
            MatchCollection mc = reg.Matches(tempStr);
            if (mc.Count != 0)
            {
                return mc[0].Groups["result"].Value;
            }
            return "";

        }

        /// <summary>
        /// 获取IP
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetIPAddress()
        {
            string tempStr = string.Empty;
            try
            {
                string url = @"http://www.ip138.com/ips138.asp?ip=";
                // The setting SystemHelper.IPLookupUrl replaces the IP lookup page the code names; runs and tests point it at 127.0.0.1.
                url = System.Configuration.ConfigurationManager.AppSettings["SystemHelper.IPLookupUrl"] ?? url;
                WebRequest wRequest = WebRequest.Create(url);
                WebResponse wResponse = wRequest.GetResponse();
                StreamReader sReader = new StreamReader(wResponse.GetResponseStream(), System.Text.Encoding.Default);
                tempStr = sReader.ReadToEnd();
            }

            catch (Exception) { }
            string regstr = @"((?:(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d)))\.){3}(?:25[0-5]|2[0-4]\d|((1\d{2})|([1-9]?\d))))";
            return Regex.Match(tempStr, regstr, RegexOptions.IgnoreCase).ToString();

        }
    }
}
