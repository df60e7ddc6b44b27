/*
 * Passes when a HEAD request to a fixed test page returns HTTP 200, and fails on any other status
 * or on a WebException.
 */
namespace IPCCheckServer.CheckBizlogic
{
    using System.Net;
    /// <summary>
    /// iwebnet检测
    /// </summary>
    [CheckMethod( GName = CheckGroup.h系统检测, Des_CN = "iwebnet检测", Xh = 22, AreaFlag = "zalratix" )]
    public class iwebnetCheck : CheckBase
    {

        public override ChkMsg Check( object param )
        {
            bool re = true;
            HttpWebRequest request = (HttpWebRequest)HttpWebRequest.Create( "http://server.example/iwebnet/test.aspx" );
            request.UserAgent = "Mozilla/4.0 (compatible; MSIE 8.0; Windows NT 5.1; Trident/4.0; .NET CLR 2.0.50727; .NET CLR 3.0.4506.2152; .NET CLR 3.5.30729)";
            // HEAD fetches only the status and headers, not the page body.
            request.Method = "HEAD";
            try
            {
                // GetResponse throws WebException for most error statuses, which the catch maps to
                // false. Other exceptions are not caught here and propagate to the caller.
                var result = request.GetResponse() as HttpWebResponse;
                if (result.StatusCode != HttpStatusCode.OK)
                {
                    re = false;
                }
            }
            catch (WebException)
            {
                re = false;
            }
            return new ChkMsg() { rtnResut = re };
        }
    }
}
