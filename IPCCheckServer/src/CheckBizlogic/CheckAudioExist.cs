/*
 * Reports whether the machine has at least one DirectShow audio input device, but only when the
 * detection context's control value is "zalratix"; elsewhere it passes. A missing device gives a
 * failed ChkMsg with a reason entry, and any exception is treated as a pass rather than a failure.
 */
using System;
using System.Collections.Generic;
using MessageObject;
using System.Management;
using DirectShowLib;//麦克风
using MessageObject.Bizlogic;
namespace IPCCheckServer.CheckBizlogic
{
    [CheckMethod(GName = CheckGroup.h系统检测, Des_CN = "麦克风设备检测", Xh = 62,AreaFlag="zalratix")]
    public class CheckAudioExist : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            try
            {
                #region 检测麦克风

                // Outside the "zalratix" control area the microphone check passes at once.
                if (!DetectionContext.Instance.HasControl.Equals("zalratix"))
                {
                    ChkMsg msg1 = new ChkMsg();
                    msg1.rtnResut = true;
                    return msg1;
                }

                // Enumerates the DirectShow audio input category; the check only looks at how many
                // devices come back, not at their names or state.
                DsDevice[] audioDevice = DsDevice.GetDevicesOfCat(FilterCategory.AudioInputDevice);
                
                if (audioDevice.Length == 0)
                {
                    ChkMsg msg1 = new ChkMsg();
                    msg1.rtnResut = false;
                    msg1.rtnExtends = new System.Collections.Generic.Dictionary<string, string>() { { "reason", "未检测到麦克风" } };
                    return msg1;
                }
                ChkMsg ms = new ChkMsg();
                ms.rtnResut = true;
                return ms;
                #endregion

            }
            catch (Exception ex)
            {
                ChkMsg msg1 = new ChkMsg();
                msg1.rtnResut = true;
                return msg1;
            }
        }
    }
}
