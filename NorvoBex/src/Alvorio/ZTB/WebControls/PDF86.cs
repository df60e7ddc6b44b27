/*
 * Emits the ActiveX object tag for this document control, with the width, height and prompt text
 * taken from the hosting EpDocShowCtl.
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
    using log4net;

    public partial class EpDocShowCtl
    {
        /// <summary>
        /// 中电光谷
        /// </summary>
        public partial class PDF86 : AbstractDoc, IPdf
        {

            /// <summary>
            /// 初始化脚本
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Width and Height pass through Unit.ToString, so Unit.Pixel(600) gives "600px".
                // The codebase points to a CAB file under the web application's path, and PDFTip
                // becomes the alert param value.
                return "<object id=\"" + parent.ObjId + "\" classid=\"clsid:76EE14D2-181B-4c33-8022-65340CBC125F\" codebase=\"/Alvorio.ZTB.Web/PDFSignActiveX/Zgqz_PDFCtl_x86.CAB#version=1,0,4,80\" " + " width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() + "\"" + ">" +
                "<param name='alert'   value='" + parent.PDFTip + "' />" +
                "</object>";
            }
        }
    }


}
