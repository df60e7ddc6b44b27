/*
 * Passes when RegHelper.regIslocked reports the registry unlocked. The variable isLock holds the
 * negation, so true means not locked.
 */
namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// 检查注册表是否被锁定
    /// </summary>
    [CheckMethod( GName = CheckGroup.h系统检测, Des_CN = "解除注册表锁定", Xh = 1, AreaFlag = "nomoralsys" )]
    public class RegCheck : CheckBase
    {
        public override ChkMsg Check( object param )
        {
            bool isLock = !MessageObject.Bizlogic.RegHelper.regIslocked();
            return new ChkMsg() { rtnResut = isLock };
        }
    }
}
