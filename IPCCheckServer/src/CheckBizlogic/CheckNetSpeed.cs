/*
 * Estimates download bandwidth by timing a download of the file named by the FileUrl app setting
 * into a TempStorage folder under the startup path, and fails when the rate is below 5 MB/s. It
 * runs only for the "zalratix" control value. The inner try turns any exception into a pass, and
 * the outer finally deletes the temporary file on every exit, including the early returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Configuration;
using System.IO;
using MessageObject;
using MessageObject.Helpers;
using System.Net.NetworkInformation;//网络速度
using MessageObject.Bizlogic;
namespace IPCCheckServer.CheckBizlogic
{
    [CheckMethod(GName = CheckGroup.h系统检测, Des_CN = "当前带宽检测", Xh = 64, AreaFlag = "zalratix")]
    public class CheckNetSpeed : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            // Built before the try so the finally block can reach the same path.
            string tempDir = Application.StartupPath + "\\TempStorage\\";
            try
            {

                #region 请求网速
                try
                {

                    if (!DetectionContext.Instance.HasControl.Equals("zalratix"))
                    {
                        ChkMsg msg1 = new ChkMsg();
                        msg1.rtnResut = true;
                        return msg1;
                    }

                    if (!Directory.Exists(tempDir))
                    {
                        Directory.CreateDirectory(tempDir);
                    }

                    //获取媒体地址
                    string mUrl = System.Configuration.ConfigurationManager.AppSettings["FileUrl"];
                    //获取开始时间
                    DateTime srtartTime = DateTime.Now;
                    //下载文件
                    bool result = WebDownload.DownLoad(mUrl, tempDir + "网速文件.ipf");
                    // A failed download is reported with the same slow-bandwidth reason as a
                    // measured low rate.
                    if (!result)
                    {
                        ChkMsg msg1 = new ChkMsg();
                        msg1.rtnResut = false;
                        msg1.rtnExtends = new System.Collections.Generic.Dictionary<string, string>() { { "reason", "检测到当前带宽小于5MB/S,下载速度过慢" } };
                        return msg1;
                    }
                    //获取结束时间
                    DateTime endTime = DateTime.Now;
                    //获取总耗时
                    TimeSpan ts = endTime - srtartTime;
                    // The measured time spans the whole WebDownload.DownLoad call, not only the
                    // transfer itself.
                    double sumtime = ts.TotalSeconds;
                    //获取文件大小
                    FileInfo fof = new FileInfo(tempDir + "网速文件.ipf");
                    // 1048576 bytes per MB, so the rate is in MiB per second; for example 20971520
                    // bytes in 2.5 s gives 20 / 2.5 = 8 and passes, while the same file in 5 s
                    // gives 4 and fails.
                    double fileSizeM = fof.Length / 1048576d;
                    //计算速率
                    double tick = fileSizeM / sumtime;
                    tick = Math.Round(tick, 2);
                    if (tick < 5)
                    {
                        ChkMsg msg1 = new ChkMsg();
                        msg1.rtnResut = false;
                        msg1.rtnExtends = new System.Collections.Generic.Dictionary<string, string>() { { "reason", "检测到当前带宽小于5MB/S,下载速度过慢" } };
                        return msg1;
                    }
                    ChkMsg msg = new ChkMsg();
                    msg.rtnResut = true;
                    return msg;

                }
                catch (Exception ex)
                {
                    ChkMsg msg1 = new ChkMsg();
                    msg1.rtnResut = true;
                    return msg1;
                }
                #endregion

            }
            finally
            {
                //删除下载临时文件
                if (File.Exists(tempDir + "网速文件.ipf"))
                {
                    // Runs after every return above, so no downloaded file stays in the folder
                    // after the check.
                    File.Delete(tempDir + "网速文件.ipf");
                }
            }

        }
    }
}
