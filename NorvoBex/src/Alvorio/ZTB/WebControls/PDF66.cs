/*
 * Declares the PDF66 variant of EpDocShowCtl, whose CreateObjScript emits an object tag with a
 * fixed clsid, the given size and the parent's PDFTip.
 */
using System.Security;
using System.Management;
using System.Security.Cryptography;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        /// <summary>
        /// PDF.NET 6.0
        /// </summary>
        public partial class PDF66 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            /// <summary>
            /// 创建对象
            /// </summary>
            /// <param name="Width"></param>
            /// <param name="Height"></param>
            /// <returns></returns>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Matches the PDF64 markup except for the name EpDocCtl.Doc and the clsid; page
                // scripts reach this control through the id taken from parent.ObjId.
                return "<object id=\"" + parent.ObjId + "\" name=\"EpDocCtl.Doc\" classid=\"clsid:5FA56D8B-0B5F-4BC9-A625-482038F7F196\" Width=\"" + Width.ToString() + "\" Height=\"" + Height.ToString() + "\"><param name=\"BackColor\" value=\"-2147483633\" /><param name=\"SignתƬ\" value=\"" + parent.PDFTip + "\" /></object>";
            }
        }
    }
}
