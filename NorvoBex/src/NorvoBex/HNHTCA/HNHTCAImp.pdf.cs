/*
 * Supplies the page markup for the control: a zero-size object tag with the driver's CLSID and the
 * id SecCtrl that the generated script calls. The other page hooks return empty or fixed answers.
 */
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.HNHTCA
{
    partial class HNHTCAImp
    {
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:17F8D3CF-857C-4D7C-9355-7A2398930B68' height='0' width='0' id='SecCtrl'></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }
    }
}
