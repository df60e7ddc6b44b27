/*
 * Passes when SysUtils.IsWordSaveAsPdf reports the SaveAsPdf component present. Repair runs
 * install.bat for the cmdPdfTools command set through SysUtils.InstallProcess and returns its
 * result.
 */
namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// SaveAsPdf控件检测
    /// </summary>
    [CheckMethod( GName = CheckGroup.h系统检测, Des_CN = "SaveAsPdf控件检测", Xh = 20, AreaFlag = "nomoralsys" )]
    public class WordSaveAsPdfCheck : CheckBase
    {
        public override ChkMsg Check( object state )
        {
            bool rtnBool = Bizlogic.SysUtils.IsWordSaveAsPdf();
            return new ChkMsg() { rtnResut = rtnBool };
        }

        public override ChkMsg Repair( object state )
        {
            bool rtnBool = Bizlogic.SysUtils.InstallProcess( CommonCmd.cmdPdfTools, "install.bat" );
            return new ChkMsg() { rtnResut = rtnBool };
        }
    }
}
