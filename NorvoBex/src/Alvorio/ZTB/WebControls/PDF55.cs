/*
 * Implements GetQZEndTime for the PDF55 platform as a stub that returns an empty string for every
 * license string it is given.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Windows.Forms;
using System.Drawing.Imaging;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        /// <summary> PDF55 平台接口 </summary>
        public partial class PDF55 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            /// <summary>
            /// 获取签章器签章有效截止时间
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }
      
    }
}
