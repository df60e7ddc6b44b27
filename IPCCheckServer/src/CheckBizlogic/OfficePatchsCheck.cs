/*
 * Passes when SysUtils.IsOfficePatch reports the patch present. Repair runs install.bat for the
 * cmdSignCodes command set through SysUtils.InstallProcess and reports whether that succeeded.
 */
namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// office补丁安装检测
    /// </summary>
    public class  OfficePatchsCheck: CheckBase
    {

        public override ChkMsg Check( object state )
        {
            bool rtnBool = Bizlogic.SysUtils.IsOfficePatch();
            return new ChkMsg() { rtnResut = rtnBool };
        }

        public override ChkMsg Repair( object state )
        {
            if (Bizlogic.SysUtils.InstallProcess( CommonCmd.cmdSignCodes, "install.bat" ))
                return new ChkMsg() { rtnResut = true };
            else
                return new ChkMsg() { rtnResut = false };
        }
    }
}
