/*
 * Starts an external updater from the application folder and blocks the caller until it finishes.
 * SoftUpdate checks network status and the presence of update.exe and Ver.INI. It builds a command
 * line from the main form's window handle, a mode word, the configured version and the Ver.INI
 * path, then polls the updater process while pumping UI messages.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Alvorio.QB.QingBiaoCommon;

namespace RalreMex.AnBiaoOptimization.Bizlogic
{
    public class UpdateThread
    {
        public static int ReceiveParm = 0;   // 接收主进程标记

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SoftUpdate(bool ShowDialog, Form mainfrm)
        {
            bool ret = SysManage.NetWorkStatus();
            if (!ret) return;

            string sUpfileName = Path.Combine(Application.StartupPath, "update.exe");
            string sSrvConfigInfo = Path.Combine(Application.StartupPath, "Ver.INI");

            ret = File.Exists(sUpfileName);
            if (!ret)
            {
                // Missing files are reported only in interactive mode; the forced mode returns
                // silently.
                if (ShowDialog)
                {
                    MessageBox.Show("在程序目录下缺少升级所需要的文件update.exe");
                }
                return;
            }
            ret = File.Exists(sSrvConfigInfo);
            if (!ret)
            {
                if (ShowDialog)
                {
                    MessageBox.Show("在程序目录下缺少升级所需要的文件Ver.INI");
                }
                return;
            }
            Process GXProcess = null;
            if (ShowDialog)
            {
                // The pieces are joined with no separators: for a handle of 1234 and version 2.1
                // the argument is UPN0011234Select2.1H followed by the full Ver.INI path.
                GXProcess = Process.Start(sUpfileName,
                              "UPN001" + mainfrm.Handle.ToString() + "Select" + GetVersion() + "H" + sSrvConfigInfo);
            }
            else
            {
                GXProcess = Process.Start(sUpfileName,
                                          "UPN001" + mainfrm.Handle.ToString() + "Force" + GetVersion() + "H" + sSrvConfigInfo);
            }
         
            if (GXProcess != null)
            {
                // Each round sleeps 10 ms and calls DoEvents so the form keeps repainting; the
                // wait also ends if the form is disposed.
                while (!GXProcess.HasExited && !mainfrm.IsDisposed)
                {
                    System.Threading.Thread.Sleep(10);
                    Application.DoEvents();
                }
            }

        }

        //获取当前程序版本号
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVersion()
        {
            string ProductVersion = ConfigurationManager.AppSettings["Version"].ToString();
            return ProductVersion;
        }
    }
}
