/*
 * Starts, probes and ends helper processes, and runs background repair jobs. CallIPCServer starts
 * an executable from the application's startup folder with no window, and hands the Process back
 * through a ref parameter, or null if it fails. CheckIPC, ServerIsLive, KillSignPage and
 * InitIPCEnv each scan every running process and match its upper-cased name against a name held by
 * DetectionContext.Instance, so a stored name with lower-case letters never matches. The nested
 * ExecTools_i class queues each repair on the thread pool, so its Do methods return at once and
 * any failure shows up only in the shared logger.
 */
namespace MessageObject.Helpers
{
    using log4net;
    using lR2KGa6nQfEUU6ykRa;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    public class IPCHelper
    {
        /// <summary>
        /// Set once by the static constructor and also used by the nested ExecTools_i class.
        /// </summary>
        protected static readonly ILog logger;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CallIPCServer(ref Process exep, string commandArgs)
        {
            // Whatever Process the caller passed in is replaced, so the ref argument always ends
            // up as this new object or as null.
            exep = new Process();
            try
            {
                exep.StartInfo.FileName = Path.Combine(Application.StartupPath, StringDecoder.ikhQPQs4TM(0x2dc4));
                exep.StartInfo.Arguments = commandArgs;
                exep.StartInfo.CreateNoWindow = true;
                // CreateNoWindow only takes effect when the shell is not used, so both settings
                // are needed to start the server with no visible window.
                exep.StartInfo.UseShellExecute = false;
                exep.Start();
            }
            catch (Exception exception)
            {
                logger.Error(exception);
                // Callers must test for null, because a failed start is logged here and never
                // rethrown.
                exep = null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CheckIPC()
        {
            // Returns false at the first matching process that has not exited, so true means no
            // live server was found. This is the opposite of ServerIsLive.
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.ToUpper().Contains(DetectionContext.Instance.IPCSERVER_NAME) && !process.HasExited)
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void KillSignPage()
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.ToUpper().Contains(DetectionContext.Instance.SHOWSIGNPAGE_NAME) && !process.HasExited)
                {
                    process.Kill();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitIPCEnv()
        {
            foreach (Process process in Process.GetProcesses())
            {
                // Unlike the other scans, this does not check HasExited and kills every process
                // whose name matches.
                if (process.ProcessName.ToUpper().Contains(DetectionContext.Instance.IPCSERVER_NAME))
                {
                    process.Kill();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void CloseIPC()
        {
            // Closing is the same as resetting the environment: every matching server process is
            // killed.
            InitIPCEnv();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ServerIsLive()
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.ToUpper().Contains(DetectionContext.Instance.IPCSERVER_NAME) && !process.HasExited)
                {
                    return true;
                }
            }
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static IPCHelper()
        {
            // The logger is named after IPCHelper itself, found by reflection on this constructor.
            logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        }

        public class ExecTools_i
        {
            [DllImport("DelCertificates.dll")]
            public static extern bool deleteReg();
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void DoRepairToolReg()
            {
                // Returns at once; the drive scan runs later on a pool thread.
                ThreadPool.QueueUserWorkItem(new WaitCallback(RunRepairTools), null);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void RunRepairTools(object state)
            {
                try
                {
                    // Each drive has its own try block, so an unreadable drive or missing folder
                    // skips only that drive and the scan goes on.
                    foreach (string drive in new List<string>(Directory.GetLogicalDrives()))
                    {
                        DirectoryInfo toolRoot = new DirectoryInfo(drive + StringDecoder.ikhQPQs4TM(0x5af6));
                        try
                        {
                            DriveType driveType = new DriveInfo(drive).DriveType;
                            // Removable and network drives are skipped, so only fixed and similar
                            // local drives are searched.
                            if (driveType == DriveType.Removable || driveType == DriveType.Network)
                            {
                                continue;
                            }
                            toolRoot.GetFiles();
                            DirectoryInfo[] subDirectories = toolRoot.GetDirectories();
                            toolRoot.GetFileSystemInfos();
                            foreach (DirectoryInfo subDirectory in subDirectories)
                            {
                                // The candidate path is built from the drive root, a fixed folder,
                                // the subfolder name and a fixed file suffix. Subfolders without
                                // that file are passed over.
                                string toolPath = drive + StringDecoder.ikhQPQs4TM(0x5af6) + subDirectory.ToString() + StringDecoder.ikhQPQs4TM(0x5b08);
                                if (File.Exists(toolPath))
                                {
                                    Process process;
                                    this.StartRepairTool(out process, toolPath);
                                    if (process != null)
                                    {
                                        // Waiting here makes the tools run one after another,
                                        // never at the same time.
                                        process.WaitForExit();
                                    }
                                }
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch
                {
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void StartRepairTool(out Process process, string toolPath)
            {
                // Same pattern as CallIPCServer: on failure the out parameter becomes null, and
                // RunRepairTools checks for that before waiting.
                process = new Process();
                try
                {
                    process.StartInfo.FileName = toolPath;
                    process.StartInfo.Arguments = StringDecoder.ikhQPQs4TM(0x5b22);
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.UseShellExecute = false;
                    process.Start();
                }
                catch (Exception exception)
                {
                    IPCHelper.logger.Error(StringDecoder.ikhQPQs4TM(0x5b2a) + exception.Message + exception.StackTrace);
                    process = null;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void DoRepairDrivers()
            {
                // Returns at once; the driver tool runs and is waited for on a pool thread.
                ThreadPool.QueueUserWorkItem(new WaitCallback(RunDriverRepair), null);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void RunDriverRepair(object state)
            {
                try
                {
                    Process process = new Process {
                        StartInfo = { FileName = Path.Combine(Application.StartupPath, StringDecoder.ikhQPQs4TM(0x5b4c)), Arguments = StringDecoder.ikhQPQs4TM(0x268), CreateNoWindow = true, UseShellExecute = false }
                    };
                    process.Start();
                    // The Info line is written only after the tool has exited, so it marks
                    // completion, not just launch.
                    process.WaitForExit();
                    IPCHelper.logger.Info(StringDecoder.ikhQPQs4TM(0x5b72));
                }
                catch (Exception exception)
                {
                    IPCHelper.logger.Error(StringDecoder.ikhQPQs4TM(0x5b86), exception);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void DoRepairTrustSite()
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(RunTrustSiteRepair), null);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void RunTrustSiteRepair(object state)
            {
                try
                {
                    // An exception from one address ends the loop, so later addresses in the list
                    // are not added.
                    foreach (string address in DetectionContext.Instance.AddressList)
                    {
                        TrustSiteHelper.addTrustSite(address);
                    }
                }
                catch (Exception exception)
                {
                    IPCHelper.logger.Error(StringDecoder.ikhQPQs4TM(0x5b9a), exception);
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void DoRepairClearCert()
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(RunClearCert), null);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            private void RunClearCert(object state)
            {
                try
                {
                    // Only an exception, such as a missing DLL, reaches the log.
                    deleteReg();
                }
                catch (Exception exception)
                {
                    IPCHelper.logger.Error(StringDecoder.ikhQPQs4TM(0x5bb0), exception);
                }
            }
        }
    }
}
