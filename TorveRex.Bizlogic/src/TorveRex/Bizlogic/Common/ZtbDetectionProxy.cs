/*
 * Locates a detection tool through an App Paths registry entry, then launches it or restarts a
 * companion CLT program found relative to it. IsSupportDetection stores the tool path in a field
 * that DoDetection and ReStartCLTExe read, so it must run first on the same instance; until then,
 * both return without doing anything. The CLT executable is expected two folders above the tool's
 * exe.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using TorveRex.Bizlogic.@global;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// 电子招投标客户端插件通用代理
    /// </summary>
    public class ZtbDetectionProxy
    {
        /// <summary>
        /// This is filled by IsSupportDetection and read by the launch methods, which check that it
        /// names an existing file.
        /// </summary>
        string strToolPath = "";
        /// <summary>
        /// 检测环境
        /// </summary>
        public bool IsSupportDetection(string AreaAliasName)
        {
            try
            {
                // Without an area tool code, the App Paths key name is built from the CA type and
                // PDF open type, e.g. "DetectionTool2 for 2;<type>". The key is opened read-only.
                // Failures are logged and clear the path.
                string ToolCode = BasicDB.GetDetectionToolCodeByAreaName(AreaAliasName);

                if (String.IsNullOrEmpty(ToolCode))
                {
                    //兼容旧的逻辑
                    int CaType = BasicDB.Instance.Bid_CAType;
                    string pdfOpenType = BasicDB.Instance.PdfOpenType;
                    ToolCode = "DetectionTool2 for " + CaType + ";" + pdfOpenType;
                }

                RegistryKey LocalMachineKey = Registry.LocalMachine;
                RegistryKey CurrentKey = LocalMachineKey.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + ToolCode, false);
                if (CurrentKey != null)
                {
                    object obj_GetProvidersPath = CurrentKey.GetValue("App Path");
                    if (obj_GetProvidersPath != null)
                    {
                        string detectionToolDir = obj_GetProvidersPath.ToString();
                        // The tool exe is expected at "<App
                        // Path>\DetectionTool2\DetectionTool2.exe". A path that does not exist is
                        // cleared.
                        strToolPath = detectionToolDir + @"\DetectionTool2\DetectionTool2.exe";
                        if (!File.Exists(strToolPath))
                            strToolPath = "";
                    }
                }
            }
            catch (Exception ex)
            {
                strToolPath = "";
                Golobal.Log.Error("获取检测工具路径出错：", ex);
            }
           
            // The result comes from the field, which keeps any earlier value when the registry key
            // or its App Path value is missing.
            return FileOpi.Exists(strToolPath);
        }

        public void DoDetection()
        {
            if (!File.Exists(strToolPath))
                return;
            Process myp = new Process();

            myp.StartInfo.FileName = strToolPath;
            // The tool is started with -CheckRun and is not waited on.
            myp.StartInfo.Arguments = "-CheckRun";
            myp.StartInfo.UseShellExecute = false;
            myp.Start();
        }

        /// <summary>
        /// 杀掉老的CLT程序，重启新版的CLT程序
        /// </summary>
        public void ReStartCLTExe()
        {
            if (!File.Exists(strToolPath))
                return;
            try
            {
                //获取当前CLT程序路径
                string CLTPath = Path.GetFullPath(Path.Combine(strToolPath, @"..\..\Alvorio_CLT.exe"));
                // "<dir>\DetectionTool2\DetectionTool2.exe" plus "..\.." resolves to "<dir>", so
                // the CLT path is "<dir>\<CLT exe>".
                if (!File.Exists(CLTPath))
                    return;
                Process[] processes;
                
                processes = Process.GetProcessesByName("Alvorio_CLT");

                // Processes are visited in order, and each one running from another path is
                // killed. One running from CLTPath ends the method without a restart, and if none
                // matches a new instance is started. Errors, such as reading another process's
                // module, are logged.
                foreach (Process p in processes)
                {
                    string cpath = p.MainModule.FileName.ToString();
                    if (cpath == CLTPath)
                        return;
                    p.Kill();
                    Golobal.Log.Info("CLT开始杀掉了进程：" + cpath);
                }

                
                StartCLTProcess(CLTPath);
                Golobal.Log.Info("启动CLT成功！");
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("启动CLT失败！错误信息：", ex);
            }
        }


        /// <summary>
        /// Starts the given exe directly and returns without waiting.
        /// </summary>
        public void StartCLTProcess(string CltPath)
        {
            Process myp = new Process();

            myp.StartInfo.FileName = CltPath;
            myp.StartInfo.UseShellExecute = false;
            myp.Start();
        }
    }
}
