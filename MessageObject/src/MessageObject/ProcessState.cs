/*
 * Ends or looks for running processes by name. KillProce runs CloseEXE through a delegate and
 * discards any exception, while CheckEXE scans the process list.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;

namespace MessageObject
{
    /// <summary>
    /// 进程状态类
    /// </summary>
    public class ProcessState
    {
        /// <summary>
        /// 关闭进程
        /// </summary>
        /// <param name="killName">进程名称</param>
        public static void KillProce(string killName)
        {

            try
            {
                // The delegate runs synchronously, so if one Kill throws, the remaining matches
                // are left running and the error is swallowed.
                CloseExeDelegate kills = CloseEXE;
                kills(killName);
            }
            catch (Exception e)
            {

            }

        }

        /// <summary>
        /// 委托
        /// </summary>
        private delegate void CloseExeDelegate(string str);

        /// <summary>
        /// 关闭进程
        /// </summary>
        public static void CloseEXE(string exeName)
        {
            // The name is matched exactly and without the .exe extension.
            Process[] myProcesses = System.Diagnostics.Process.GetProcessesByName(exeName);

            foreach (Process myProcess in myProcesses)
            {
                myProcess.Kill();
            }
        }

        /// <summary>
        /// 检查进程是否存在 true 不存在   false 存在
        /// </summary>
        /// <param name="exename">进程名称</param>
        public static bool CheckEXE(string exename)
        {
            System.Diagnostics.Process[] pes = System.Diagnostics.Process.GetProcesses();

            foreach (System.Diagnostics.Process pe in pes)
            {
                // This is a case-insensitive substring match: "note" finds "notepad", and an empty
                // name matches any process, which returns false.
                if (pe.ProcessName.ToUpper().Contains(exename.ToUpper()))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
