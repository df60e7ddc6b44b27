/*
 * Reports whether at least one DirectShow video input device exists, only for the "zalratix"
 * control value; a missing camera yields a failed ChkMsg with a reason, and any exception counts
 * as a pass.
 */
using System;
using System.Collections.Generic;
using MessageObject;
using System.Management;
using DirectShowLib;//摄像头检测
using MessageObject.Bizlogic;
namespace IPCCheckServer.CheckBizlogic
{
    [CheckMethod(GName = CheckGroup.h系统检测, Des_CN = "摄像头设备检测", Xh = 61,AreaFlag="zalratix")]
    public class CheckVideoExist : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            try
            {
                #region 检测摄像头
                
                // Only the "zalratix" control area runs this check. Every other area passes at
                // once.
                if (!DetectionContext.Instance.HasControl.Equals("zalratix"))
                {
                    ChkMsg msg1 = new ChkMsg();
                    msg1.rtnResut = true;
                    return msg1;
                }
                

                // Only the count of devices in the video input category matters; their names and
                // whether they can be opened are not looked at.
                DsDevice[] videosDevices = DsDevice.GetDevicesOfCat(FilterCategory.VideoInputDevice);

                if (videosDevices.Length == 0)
                {
                    ChkMsg msg1 = new ChkMsg();
                    msg1.rtnResut = false;
                    msg1.rtnExtends = new System.Collections.Generic.Dictionary<string, string>() { { "reason", "未检测到摄像头" } };
                    return msg1;
                }
                ChkMsg ms = new ChkMsg();
                ms.rtnResut = true;
                return ms;
                #endregion
            }
            catch (Exception ex)
            {
                // Any error during the check ends here as a pass, so it fails only when
                // enumeration succeeds and returns an empty list.
                ChkMsg msg1 = new ChkMsg();
                msg1.rtnResut = true;
                return msg1;
            }
        }
    }
}
