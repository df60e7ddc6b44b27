/*
 * Runs each tool.exe found one folder deep on the fixed drives, on a thread-pool thread, so Check
 * returns at once with whatever base.Repair gives. RepairToolReg walks the logical drives and
 * skips removable and network ones. For each top-level folder holding tool.exe, it starts the tool
 * through DoActionTool without a window and waits for it to exit before the next. An error on one
 * drive moves on to the next drive.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace IPCCheckServer.CheckBizlogic
{
    public class ExecTools_i : CheckBase
    {
        public override ChkMsg Check( object state )
        {
            // The work is queued, not awaited, so the returned result never reflects what the
            // tools did.
            ThreadPool.QueueUserWorkItem( new WaitCallback( RepairToolReg ) );

            return base.Repair( state );
        }

        /// <summary>
        /// 开启线程执行工具
        /// </summary>
        /// <param name="state"></param>
        private void RepairToolReg( object state )
        {
            try
            {
                //第一步，获取所有盘符；
                List<string> strDrivers = new List<string>( Directory.GetLogicalDrives() );
                foreach (string myDrive in strDrivers)
                {//第一级 主机盘的盘符
                    DirectoryInfo myDrcInfo = new DirectoryInfo( myDrive + @"\" );
                    try
                    {
                        DriveType driveType = new DriveInfo( myDrive ).DriveType;
                        if (driveType == DriveType.Removable || driveType == DriveType.Network)
                        {
                            continue;
                        }
                        //开始检查电脑所有的文件夹目录
                        FileInfo[] myFileArr = myDrcInfo.GetFiles();   //可以获取主机盘下的文件
                        DirectoryInfo[] myDirectArr = myDrcInfo.GetDirectories();//可以获取主机盘下的目录
                        FileSystemInfo[] myFSI = myDrcInfo.GetFileSystemInfos();//合并所有文件和文件夹

                        foreach (DirectoryInfo dinfo in myDirectArr)     //目录文件夹循环
                        {
                            // For example, drive "C:\" and folder Tools give "C:\\Tools\tool.exe".
                            // Only the top level of each drive is searched.
                            string strToolPath = myDrive + @"\" + dinfo.ToString() + @"\tool.exe";
                            if (File.Exists( strToolPath ))
                            {
                                Process exep;
                                // Tools run one at a time because WaitForExit blocks this worker
                                // thread until each one ends. A failed start yields null and is
                                // skipped.
                                DoActionTool( out exep, strToolPath );
                                if (exep != null)
                                    exep.WaitForExit();
                            }
                        }
                    }
                    catch (Exception es)
                    {
                        // An access error on one drive, such as a drive that is not ready, skips
                        // only that drive.
                        continue;
                    }
                }
            }
            catch
            { }

        }


        /// <summary>
        /// Starts filePath directly, without the shell, with no arguments and no window. Any start
        /// failure sets exep to null instead of throwing.
        /// </summary>
        public void DoActionTool( out System.Diagnostics.Process exep, string filePath )
        {
            exep = new Process();
            try
            {
                exep.StartInfo.FileName = filePath;
                exep.StartInfo.Arguments = "";
                exep.StartInfo.CreateNoWindow = true;
                exep.StartInfo.UseShellExecute = false;
                exep.Start();
            }
            catch (Exception ex)
            {
                exep = null;
            }
        }

        /// <summary>
        /// Repair adds nothing to the base behaviour.
        /// </summary>
        public override ChkMsg Repair( object obj )
        {
            return base.Repair( obj );
        }
    }
}
