/*
 * PDF72 document type nested in EpDocShowCtl, holding two private string fields.
 */
using System.Web.UI.WebControls;
using System.Web.UI;
using System.Net.Sockets;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {

        public partial class PDF72 : AbstractDoc, IPdf
        {
            private string licenseKey;
            private string fileTag;
        }
    }
}
