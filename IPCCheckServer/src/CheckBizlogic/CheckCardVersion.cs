/*
 * Passes the graphics check when any video controller reported by WMI has at least 1 GiB of
 * adapter memory, and only runs it for the "zalratix" control value. Memory sizes are collected as
 * strings first, then parsed and scanned; no qualifying adapter yields a failed ChkMsg with a
 * reason, while any exception yields a pass.
 */
using System;
using System.Collections.Generic;
using MessageObject;
using System.Management;//摄像头、麦克风、显卡设备
using DirectShowLib;//摄像头检测
using MessageObject.Bizlogic;
namespace IPCCheckServer.CheckBizlogic
{
    [CheckMethod(GName = CheckGroup.h系统检测, Des_CN = "显卡设备和驱动检测", Xh = 64, AreaFlag = "zalratix")]
    public class CheckCardVersion : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            #region 检测显卡
            try
            {
                
                if (!DetectionContext.Instance.HasControl.Equals("zalratix"))
                {
                    ChkMsg msg0 = new ChkMsg();
                    msg0.rtnResut = true;
                    return msg0;
                }
                
                List<string> lstDisplay = new List<string>();
                ManagementObjectSearcher mos1 = new ManagementObjectSearcher("Select * from Win32_VideoController");
                foreach (ManagementObject mo in mos1.Get())
                {
                    lstDisplay.Add(mo["AdapterRAM"].ToString());
                }
                foreach (String lst in lstDisplay)
                {
                    // Three integer divisions by 1024 turn bytes into whole GiB, so 1073741824
                    // gives 1 and passes while 536870912 gives 0; a value above int.MaxValue makes
                    // int.Parse throw, and the catch below then passes.
                    if ((int.Parse(lst)) / 1024 / 1024 / 1024 > 0)
                    {
                        ChkMsg msg = new ChkMsg();
                        msg.rtnResut = true;
                        return msg;
                    }
                }
                ChkMsg msg1 = new ChkMsg();
                msg1.rtnResut = false;
                msg1.rtnExtends = new System.Collections.Generic.Dictionary<string, string>() { { "reason", "未检查到显卡或显卡未正确安装" } };
                return msg1;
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
