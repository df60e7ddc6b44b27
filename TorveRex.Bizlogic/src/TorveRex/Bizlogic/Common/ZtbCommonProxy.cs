/*
 * Runs an external tool as a request and reply exchanged through JSON files. ExecuteZtbTool
 * serialises the request to a file, starts ZtbToolPath + ZtbToolExeName with that file's base
 * path, waits, then reads the reply file and unwraps its Message and Content. GetExMsgLogPath
 * picks the folder and a unique name for each call, and GetExmsg trims the reply down to its JSON.
 * ZtbToolPath and ZtbToolExeName must be set before a call.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using System.Threading;
using System.Globalization;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// 电子招投标客户端插件通用代理
    /// </summary>
    public class ZtbCommonProxy
    {
        private string m_ZtbToolPath;
        private string m_ZtbToolExeName;

        /// <summary>
        /// CineWare工具的路径
        /// </summary>
        public string ZtbToolPath
        {
            set
            {
                m_ZtbToolPath = value;
            }
            get
            {
                return m_ZtbToolPath;
            }
        }
        /// <summary>
        /// CineWare工具的可执行程序的文件名
        /// </summary>
        public string ZtbToolExeName
        {
            set
            {
                m_ZtbToolExeName = value;
            }
            get
            {
                return m_ZtbToolExeName;
            }
        }
        /// <summary>
        /// 日志记录路径
        /// </summary>
        public string ZtbLogPath { get; set; }

        /// <summary>
        /// 调用工具，返回工具的输出信息
        /// </summary>
        /// <param name="interinfo">输入信息</param>
        /// <param name="timeout">等待超时时间(毫秒)</param>
        /// <returns>返回工具返回的消息字符串</returns>
        public string ExecuteZtbTool(InteraInfo interinfo, int timeout = 3000)
        {
            // The request is written to "<base>_Input", where base is a new "<guid>.json" path.
            // The tool receives that base path, and the reply is read from "<base>_Output".
            interinfo.LogFilePath = GetExMsgLogPath();
            File.WriteAllText(interinfo.LogFilePath + "_Input", JSONHelper.JsonSerializer(interinfo), Encoding.UTF8);
            // Path and exe name are joined with no separator, so ZtbToolPath must end in a
            // backslash.
            string exe = m_ZtbToolPath + m_ZtbToolExeName;

            ProcessStartInfo startInfo = new ProcessStartInfo();
            // UseShellExecute must be false for EnvironmentVariables and output redirection to be
            // allowed.
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.FileName = exe;
            startInfo.CreateNoWindow = true;
            startInfo.Arguments = "\"" + interinfo.LogFilePath + "\"";


            //把主程序当前线程语言文化处理一下
            startInfo.EnvironmentVariables["CUSTOM_CULTURE"] = Thread.CurrentThread.CurrentCulture.ToString();

            Process proc = new Process();
            proc.StartInfo = startInfo;
            proc.Start();

            // Each pass pumps UI messages, sleeps 100 ms and adds one to EscapeTime. Once
            // EscapeTime passes timeout, the tool is killed, and the loop ends when the process
            // reports exit.
            int EscapeTime = 0;
            while (!proc.HasExited)
            {
                Application.DoEvents();
                Thread.Sleep(100);
                EscapeTime++;
                if (EscapeTime > timeout)
                {
                    //获取消息超时，失去响应，强制进程结束退出
                    if (!proc.HasExited)
                        proc.Kill();
                }
            }

            string outputMsg = "";
            if (File.Exists(interinfo.LogFilePath + "_Output"))
            {
                outputMsg = File.ReadAllText(interinfo.LogFilePath + "_Output", Encoding.UTF8);
            }

            // A missing or unreadable reply gives "" and the generic error. Message 1 means
            // success and returns Content; any other value appends Content to the error text.
            string ret = GetExmsg(outputMsg);
            
            if (String.IsNullOrEmpty(ret))
                return "调用服务出现异常，请联系系统管理员！";
            
            InteraInfo ExpInter = JSONHelper.DeserializeObject<InteraInfo>(ret);
            

            if (ExpInter.Message == 1)
                return string.IsNullOrEmpty(ExpInter.Content) ? "" : ExpInter.Content;
            else
                return "调用服务出现异常，请联系系统管理员！\r\n" + ExpInter.Content;
        }

        /// <summary>
        /// 生成日志文件路径
        /// </summary>
        /// <returns></returns>
        private string GetExMsgLogPath()
        {
            // By default each day gets its own folder under the tool path's ResultLogs, named with
            // invariant yyyyMMdd digits. A fresh GUID per call keeps concurrent calls from sharing
            // files.
            string LogPath = String.IsNullOrEmpty(ZtbLogPath) ? m_ZtbToolPath + "ResultLogs\\" + DateTime.Now.ToString("yyyyMMdd", DateTimeFormatInfo.InvariantInfo):ZtbLogPath;
            if (!Directory.Exists(LogPath))
                Directory.CreateDirectory(LogPath);
            return LogPath + "\\" + Guid.NewGuid().ToString() + ".json";
        }

        private string GetExmsg(string exmsg)
        {
            // Text before the first {"Message": is dropped, so output ahead of the JSON does not
            // break deserialisation. Text after it is kept.
            const string str = "{\"Message\":";
            int tt = exmsg.IndexOf(str);
            if (tt < 0)
                return "";
            return exmsg.Substring(tt);
        }
        
    }
}
