/*
 * Checks network connectivity and launches an external updater program, keeping the calling form's
 * message loop running until the updater exits. SoftUpdate first asks the WinINet connected-state
 * API. It then looks for the updater executable and its config file in several places under the
 * startup folder, falling back to an older updater and config pair when either file is missing. It
 * starts the updater with the main window handle and the Version app setting, then pumps messages
 * until the process exits or the form is disposed. NetWorkStatus is a separate check based on a
 * ping.
 */
using System;
using System.Text;
using System.Net.NetworkInformation;
using ZaldaLio.Common;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Configuration;

namespace GalneNix.Bizlogic
{
    public class UpdateThread
    {
        //创建标识，即用来判断是否存在网络连接的变量，1表示使用调制解调器上网，2表示使用局域网，4表示使用代理服务器
        private const int INTERNET_CONNECTION_MODEM = 1;
        private const int INTERNET_CONNECTION_LAN = 2;
        private const int INTERNET_CONNECTION_PROXY = 4;
        private const int INTERNET_CONNECTION_MODEM_BUSY = 8;

        /// <summary>
        /// 如果有网络连接则返回值为true，否则返回值为false
        /// </summary>
        /// <param name="dwFlag"></param>
        /// <param name="dwReserved"></param>
        /// <returns></returns>
        [System.Runtime.InteropServices.DllImport("winInet.dll ", EntryPoint = "InternetGetConnectedState")]
        public static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);
        /// <summary>
        /// ShowDialog selects -normal or -automation mode and also decides whether missing files
        /// are reported. With no connection the method returns silently in either mode.
        /// </summary>
        public void SoftUpdate(bool ShowDialog, string Area, Form mainfrm)
        {
            if (!IsNetConnect()) return;
            // Candidate paths are tried in order. The executable is looked for two folders above
            // the startup folder, then under SoftUpdate beside it; the config is looked for under
            // SoftUpdate, then in the startup folder itself.
            string FilePath = Application.StartupPath + "\\..\\..\\SoftUpdate\\AlvorioSoftUpdateClient.exe";
            if (!File.Exists(FilePath))
                FilePath = Application.StartupPath + "\\SoftUpdate\\AlvorioSoftUpdateClient.exe";
            string ConfigPath = Application.StartupPath + "\\SoftUpdate\\UPconfig.xml";
            if (!File.Exists(ConfigPath))
                ConfigPath = Application.StartupPath + "\\UPconfig.xml";
            //如果新程序不存在,使用旧版本
            if (!File.Exists(FilePath) || !File.Exists(ConfigPath))
            {
                // If either file is missing, both paths switch to the older pair, so a new
                // executable found without a new config is not used.
                FilePath = Application.StartupPath + "\\SoftUpdate\\MagicUpdateWizard.exe";
                ConfigPath = Application.StartupPath + "\\ClientConfig.muc";
            }
            if (!File.Exists(FilePath))
            {
                if (ShowDialog)
                    MsgBox.ShowError("更新程序不存在或已被删除!");
                return;
            }
            if (!File.Exists(ConfigPath))
            {
                if (ShowDialog)
                    MsgBox.ShowError("配置文件不存在或已被删除!");
                return;
            }
            Process p = null;
            if (ShowDialog)
            {
                // The config path is quoted so that a startup folder containing spaces stays a
                // single argument.
                p = Process.Start(FilePath, "-normal -close:" + mainfrm.Handle.ToString() + ",16,0 -version:" + ConfigurationManager.AppSettings["Version"] + " \"" + ConfigPath + "\"");
            }
            else
            {
                p = Process.Start(FilePath, " -automation -close:" + mainfrm.Handle.ToString() + ",16,0 -version:" + ConfigurationManager.AppSettings["Version"] + " \"" + ConfigPath + "\"");
            }
            if (p != null)
            {
                // Waits in 10 ms steps while calling DoEvents, so the form keeps processing
                // messages. The wait also ends if the form is disposed before the process exits.
                while (!p.HasExited && !mainfrm.IsDisposed)
                {
                    Thread.Sleep(10);
                    Application.DoEvents();
                }
            }
        }

        public static bool IsNetConnect()
        {
            try
            {
                int dwFlag = 0;
                // dwFlag receives the connection-type bits, but only the return value decides the
                // result. Any exception, for example the DLL failing to load, counts as offline.
                if (!InternetGetConnectedState(ref dwFlag, 0))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool NetWorkStatus()
        {
            Ping objPing = new Ping();
            PingOptions options = new PingOptions();
            // 数据包是否可拆分.. 
            options.DontFragment = true;
            // 设置发送的数据.. 
            string data = "";
            byte[] buffer = System.Text.Encoding.ASCII.GetBytes(data);
            // 超时值 
            int timeout = 1000;
            // 调用同步 send 方法发送数据,将返回结果保存至 PingReply 实例.. 
            PingReply reply = objPing.Send("203.0.113.10", timeout, buffer, options);

            if (reply.Status == IPStatus.Success)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }


}
