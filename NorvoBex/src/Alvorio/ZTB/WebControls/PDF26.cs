/*
 * Declares part of the nested PDF26 document type, which holds a private configValue string field.
 */
using System.Web.UI;
using System.Web.UI.WebControls;


namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        public partial class PDF26 : AbstractDoc, IPdf
        {
            string configValue;
        }
    }
}
