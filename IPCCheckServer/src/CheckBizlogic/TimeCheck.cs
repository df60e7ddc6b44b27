/*
 * Applies the expected date-time format through TimeHelper.SetDateTimeFormat and passes exactly
 * when that call reports success, so running the check also changes the setting.
 */
namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// 检查计算机时间格式
    /// </summary>
    [CheckMethod( GName = CheckGroup.h系统检测, Des_CN = "计算机时间格式检测", Xh = 3, AreaFlag = "nomoralsys" )]
    public class TimeCheck : CheckBase
    {
        public override ChkMsg Check( object param )
        {
            if (MessageObject.Bizlogic.TimeHelper.SetDateTimeFormat())
                return new ChkMsg() { rtnResut = true };
            else
                return new ChkMsg() { rtnResut = false };
        }
    }
}
