/*
 * Reads the major OS version and adds a repair message when it is 5, as on Windows XP. The result
 * is always success, and an exception produces the same message as an old system.
 */
using System;
using System.Collections.Generic;

namespace IPCCheckServer.CheckBizlogic
{
    [CheckMethodAttribute(GName = CheckGroup.f手机证书检测, Des_CN = "操作系统版本检测", Xh = 76, AreaFlag = "MobileCert")]
    public class CheckSysVersion_alvelio : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            string tempVersion = "";
            try
            {
                tempVersion = Environment.OSVersion.Version.Major.ToString();
                if (tempVersion == "" || tempVersion == "5")
                {
                    return new ChkMsg() { rtnResut = true, rtnExtends = new Dictionary<string, string>() { { ChkMsg.ExtendKey.RepaireMsg, "您的操作系统为Window7以下系列系统！" } } };
                }

                return new ChkMsg() { rtnResut = true };
            }
            catch (Exception)
            {
                return new ChkMsg() { rtnResut = true, rtnExtends = new Dictionary<string, string>() { { ChkMsg.ExtendKey.RepaireMsg, "您的操作系统为Window7以下系列系统！" } } };
            }
        }
    }
}
