namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// office补丁安装检测
    /// </summary>
    public class  OfficePatchsCheck: CheckBase
    {

        public override MessageObject.Models.ChkMsg Check( object state )
        {
            bool rtnBool = IPCCheckServer.MessageObject.Helpers.SysHelper.IsOfficePatch();
            return new MessageObject.Models.ChkMsg() { rtnResut = rtnBool };
        }

        public override MessageObject.Models.ChkMsg Repair( object state )
        {
            if (Bizlogic.SysUtils.InstallProcess( CommonCmd.cmdSignCodes, "install.bat" ))
                return new MessageObject.Models.ChkMsg() { rtnResut = true };
            else
                return new MessageObject.Models.ChkMsg() { rtnResut = false };
        }
    }
}
