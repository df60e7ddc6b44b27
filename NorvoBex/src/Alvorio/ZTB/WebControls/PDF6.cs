/*
 * PDF6 contributes an OBJECT tag fragment built from the parent's ObjId, size and PDFTip, with no
 * codebase or type attributes.
 */
using Alvorio.ZTB.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        public partial class PDF6 : AbstractDoc, IPdf
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height)
            {
                // This is a + "..." fragment for joining into a larger script string. Its quotes
                // are escaped as \" and it ends with an escaped line break.
                return "+\"<OBJECT  ID=\\\"" + parent.ObjId + "\\\" WIDTH=\\\"" + Width.ToString() + "\\\" HEIGHT=\\\"" + Height.ToString() + "\\\" classid=\\\"" + parent.PDFTip + "\\\">\\r\\n\"";
            }            
        }
    }
}
