/*
 * Runs an update end to end. dojob stops processes whose names contain TBToolLevelUpTool, then
 * DownloadFile asks the REST service for a download URL and streams the MSI next to the
 * executable. InstallFile runs only if that download succeeded: it installs silently with msiexec,
 * reports usage through BiaoqHelper.PushUpdataStatus and deletes a desktop shortcut. Progress goes
 * through UpdateUIDelegate on a 0–100 scale: the download fills 0..DOWNLOAD_PERCENT and installing
 * adds up to INSTALL_PERCENT. TaskCallBack gives the outcome: false with a message on failure,
 * true when finished. Both events are invoked without null checks, so handlers must be attached
 * before dojob runs.
 */
using System;
using Newtonsoft.Json.Linq;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.Text;
using System.Net;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace TBToolLevelUpTool.Bizlogic
{
    public class DownLoadAndInstall
    {
        /// <summary>
        /// 下载读秒区间比例
        /// </summary>
        public static int DOWNLOAD_PERCENT = 50;

        /// <summary>
        /// 刷新安装界面时间
        /// </summary>
        static int INSTALL_PERCENT = 50;

        /// <summary>
        /// Shell folder ID of the desktop folder shared by all users.
        /// </summary>
        private const int CSIDL_COMMON_DESKTOPDIRECTORY = 25;

        /// <summary>
        /// step is the progress value 0–100; name is the status text shown with it.
        /// </summary>
        public delegate void UpdateUI(int step, string name);

        public event UpdateUI UpdateUIDelegate;

        /// <summary>
        /// end is true on success; meg holds the failure text and is empty on success.
        /// </summary>
        public delegate void AccomplishTask(bool end, string meg);

        public event AccomplishTask TaskCallBack;

        /// <summary>
        /// Set true only after the whole file has been written; dojob installs only then.
        /// </summary>
        private bool downloadOk;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void dojob(object obj)
        {
            // The MSI is saved beside the running executable and replaced on each run.
            string destpath = Application.StartupPath + "\\BackTools.msi";
            //对方发布的工具中有启动项，避免干扰此刻要强制关闭
            FinishPro("TBToolLevelUpTool");
            // DownloadFile reports its own failures through TaskCallBack, so dojob needs only the
            // flag.
            DownloadFile(destpath);
            if (downloadOk)
            {
                InstallFile(destpath);
            }

        }

        /// <summary>
        /// 安装下载文件
        /// </summary>
        /// <param name="destpath"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void InstallFile(string destpath)
        {

            // Stopped again just before msiexec runs, covering any instance started since dojob's
            // first call.
            FinishPro("TBToolLevelUpTool");

            using (Process process = new Process())
            {
                process.StartInfo.FileName = "msiexec.exe";
                // /i installs the package; /qn runs it with no user interface.
                process.StartInfo.Arguments = "/i \"" + destpath + "\" /qn";
                process.StartInfo.UseShellExecute = false;
                process.StartInfo.RedirectStandardOutput = true;
                process.StartInfo.RedirectStandardError = true;
                process.StartInfo.CreateNoWindow = true;
                process.Start();
                process.WaitForExit();

                //进度条数字动态展示得到优化
                bool isinstalling = false;
                int i = 0;
                // Polls once a second while any process named TBToolLevelUpTool exists. Each pass
                // adds one step until INSTALL_PERCENT: i=1 shows 51, i=49 shows 99, and from i=50
                // nothing is sent. The loop ends after a full scan finds no such process.
                while (!isinstalling)
                {
                    isinstalling = true;
                    foreach (Process pro in Process.GetProcesses())
                    {
                        if (pro.ProcessName == "TBToolLevelUpTool")
                        {
                            isinstalling = false;
                            i++;
                            // Pumps pending window messages on the calling thread between polls.
                            Application.DoEvents();
                            if (i < INSTALL_PERCENT)
                            {
                                UpdateUIDelegate(DOWNLOAD_PERCENT + i, "正在安装...");
                            }
                            Thread.Sleep(1000);
                            break;
                        }
                    }
                }
                // Failures inside the report are logged there and do not stop the steps below.
                BiaoqHelper.PushUpdataStatus();
                UpdateUIDelegate(DOWNLOAD_PERCENT + INSTALL_PERCENT, "完成");
                Thread.Sleep(1000);
                LogHelper.LoggerWrite("[DownLoadAndInstall-InstallFile] 正在安装：" + destpath, LogHelper.LogLevel.Info);

                // The same shortcut name is removed from the current user's desktop and then from
                // the all-users desktop.
                string deskbmpath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\备战工具.lnk";
                if (File.Exists(deskbmpath))
                {
                    // Clears attributes such as read-only so File.Delete can succeed.
                    File.SetAttributes(deskbmpath.Trim(), FileAttributes.Normal);
                    File.Delete(deskbmpath);
                }
                deskbmpath = GetAllUsersDesktopFolderPath() + "\\备战工具.lnk";
                if (File.Exists(deskbmpath))
                {
                    File.SetAttributes(deskbmpath.Trim(), FileAttributes.Normal);
                    File.Delete(deskbmpath);
                }
                // The only success signal; exceptions in this method are not caught here and reach
                // dojob's caller.
                TaskCallBack(true, "");
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetAllUsersDesktopFolderPath()
        {
            // The buffer receives the folder path written by SHGetFolderPath.
            StringBuilder szPath = new StringBuilder(100000);
            SHGetFolderPath(IntPtr.Zero,
                CSIDL_COMMON_DESKTOPDIRECTORY,
                IntPtr.Zero,
                100000,
                szPath);
            return szPath.ToString();
        }
        [DllImport("shfolder.dll", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr hwndOwner,
          int nFolder, IntPtr hToken, int dwFlags,
          StringBuilder lpszPath);



        /// <summary>
        /// 下载文件
        /// </summary>
        /// <param name="destpath"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void DownloadFile(string destpath)
        {
            // Reset so a previous successful run cannot trigger an install now.
            downloadOk = false;
            try
            {
                string url = "";
                try
                {
                    // Expects the JSON path Data.Attrs.DownLoadUrl; a missing level throws and is
                    // reported below as a network error.
                    url = ((JObject)((JObject)JObject.Parse(new RESTHelper()
                    {
                        EndPoint = (System.Configuration.ConfigurationManager.AppSettings["RestUrl"] ?? "http://203.0.113.11:8080/zwzblinkRest/app/rest/v2/") + "UploadAndDownRest/DownloadApkNew?appKey=YOUR_APP_KEY&versionNo=withsafeSetup&appVersion=2.0.0.110",
                        Method = HttpVerb.POST,
                        PostData = ""
                    }.MakeRequest())["Data"])["Attrs"])["DownLoadUrl"].ToString();
                }
                catch (Exception ex)
                {
                    LogHelper.LoggerWrite("[DownLoadAndInstall-DownloadFile] " + ex.ToString(), LogHelper.LogLevel.Info);
                    TaskCallBack(false, "网络异常！");
                    // Returns with downloadOk still false, so no install follows.
                    return;
                }

                //在destpath路径不为空的情况下将返回的结果另存为destpath路径中
                string dic = Path.GetDirectoryName(destpath);

                if (!Directory.Exists(dic))
                {
                    Directory.CreateDirectory(dic);
                }
                // Removes any earlier download before writing a new one.
                if (File.Exists(destpath))
                {
                    File.Delete(destpath);
                }

                // The callback fires but the method does not return; the request below is still
                // attempted.
                if (!IsNetConnect())
                {
                    TaskCallBack(false, "无网络连接！");
                }
                HttpWebRequest hwr = (HttpWebRequest)WebRequest.Create(url);
                // A null Proxy bypasses the system proxy settings.
                hwr.Proxy = null; // 设为空代理
                HttpWebResponse response = (HttpWebResponse)hwr.GetResponse();

                // Taken from the Content-Length header; the value is -1 when the server omits it.
                long totalDownloadedByte = response.ContentLength;
                Stream stream = response.GetResponseStream();
                FileStream fs = new FileStream(destpath, FileMode.Create);
                long totalBytes = 0;
                byte[] bytes = new byte[1024];
                // Reads 1 KB chunks until Read returns 0 at end of stream.
                for (int osize = stream.Read(bytes, 0, (int)bytes.Length); osize > 0; osize = stream.Read(bytes, 0, (int)bytes.Length))
                {
                    totalBytes += (long)osize;
                    fs.Write(bytes, 0, osize);
                    // Scales into 0..DOWNLOAD_PERCENT: 512 KB of 1024 KB gives 0.5 × 50 = 25.
                    UpdateUIDelegate(Convert.ToInt32(((double)totalBytes / (double)totalDownloadedByte) * DOWNLOAD_PERCENT), "正在下载...");
                }
                fs.Close();
                stream.Close();
                // Set last, after the file is fully written and closed.
                downloadOk = true;
            }
            catch (Exception ex)
            {
                LogHelper.LoggerWrite("[DownLoadAndInstall-DownloadFile] " + ex.ToString(), LogHelper.LogLevel.Info);
                // Any failure in the request or the write ends here with downloadOk false.
                TaskCallBack(false, "下载失败！");
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsNetConnect()
        {
            try
            {
                int dwFlag = 0;// 本地系统中是否有Modem
                // Requires InternetGetConnectedState and then a DNS lookup; an address string
                // longer than six characters counts as connected.
                if (InternetGetConnectedState(ref dwFlag, 0))
                {
                    if (Dns.GetHostAddresses("www.baidu.com").GetValue(0).ToString().Length > 6)
                        return true;
                    else
                        return false;
                }
                else
                {
                    return false;
                }

            }
            catch
            {
                // DNS errors or an empty address list throw and end here as false.
                return false;
            }
        }
        /// <summary>
        /// dwFlag receives connection-type flags, which are not used here.
        /// </summary>
        [DllImport("winInet.dll ")]
        public static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);





        /// <summary>
        /// 杀进程
        /// </summary>
        /// <param name="uninstallinfo"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void FinishPro(string uninstallinfo)
        {
            try
            {
                foreach (Process pro in Process.GetProcesses())
                {
                    // Matches by substring, so a process such as "TBToolLevelUpToolHelper" is
                    // killed as well.
                    if (pro.ProcessName.Contains(uninstallinfo))
                    {
                        pro.Kill();
                        // Waits for each process to exit before checking the next one.
                        pro.WaitForExit();
                    }
                }
                LogHelper.LoggerWrite("[DownLoadAndInstall-FinishPro] 杀进程完成：" + uninstallinfo, LogHelper.LogLevel.Info);
            }
            catch (Exception ex)
            {
                // One failed Kill, e.g. access denied, ends the loop and leaves later matches
                // running.
                LogHelper.LoggerWrite("[DownLoadAndInstall-FinishPro] 杀进程" + uninstallinfo + "失败" + ex?.ToString(), LogHelper.LogLevel.Info);
            }
        }
    }
}
