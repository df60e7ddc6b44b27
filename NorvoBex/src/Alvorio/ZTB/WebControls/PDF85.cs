/*
 * Declares no members beyond a parameterless constructor, so every behaviour of this control comes
 * from PDF9 as it stands.
 */
namespace Alvorio.ZTB.WebControls
{
    using System.Xml.Xsl;
    using System.Xml.XPath;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Alvorio.ZTB.WebControls;

    public partial class EpDocShowCtl
    {
        /// <summary>
        /// 福昕PDF 9.1版   
        /// 0612 用2018 最新的编写
        /// </summary>
        public class PDF85 : PDF9
        {

            #region 第二版签章接口方法

            /// <summary>
            /// The constructor body is empty; the base PDF9 constructor runs implicitly before it.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF85()
            {
            }
            #endregion

        }
    }


}
