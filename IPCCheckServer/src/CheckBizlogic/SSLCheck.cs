/*
 * Clears files through CleariWebOAFile, ignoring its errors, and then clears the SSL cache through
 * SSLHelper. The check passes whatever clearSslCatch returns.
 */
namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// SSL缓存检查
    /// </summary>
    [CheckMethod( GName = CheckGroup.h系统检测, Des_CN = "清除SSL缓存", Xh = 2, AreaFlag = "nomoralsys" )]
    public class SSLCheck : CheckBase
    {
        public override ChkMsg Check( object param )
        {
            try
            {
                // Errors here are swallowed so that the SSL clearing below still runs.
                MessageObject.Bizlogic.CheckCommon.CleariWebOAFile( null );
            }
            catch
            {

            }

            if (MessageObject.Bizlogic.SSLHelper.Instance.clearSslCatch())
                return new ChkMsg() { rtnResut = true };
            else
                return new ChkMsg() { rtnResut = true };
        }
    }
}
