/*
 * Reuses DRADALIAImp but reports its own type code and emits its own client markup: a zero-sized
 * object tag with id 'xtxsync' and a script tag that loads xtxsync.js.
 */
using System.Text;
using NorvoBex.DRADALIA;

namespace NorvoBex.QUALANEX
{
    /// <summary>
    /// 基于PMCA实现
    /// </summary>
    class QUALANEXImp : DRADALIAImp
    {
        public override int CAType()
        {
            return 368;
        }

        /// <summary>
        /// 生成客户端JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder jsFun = new StringBuilder();
            jsFun.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' height='0' width='0' id='xtxsync' ></object>");
            // Builds the application root with exactly one trailing slash, so "/" stays "/" and
            // "/app" becomes "/app/". This needs a current HTTP request.
            string appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            jsFun.AppendLine("<script type=\"text/javascript\" src=\"" + appPath + "JavaScript/xtxsync.js\"></script>");
            return jsFun;
        }
    }
}
