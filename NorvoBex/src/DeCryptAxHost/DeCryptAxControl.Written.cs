// Written for the build: the constructor of the partial class DeCryptAxControl (DeactiveX.cs), which
// ActiveXHost.ActiveXHostForm and CertificateAgent create with "new DeCryptAxControl()" but whose
// piece holding it no part has. As in its twin NorvoBex.CYRAVEX.AxDeCryptAxLib.AxDeCryptAx, it hands
// AxHost the control's CLSID, the one in the class's Clsid attribute.
using System.Windows.Forms;

namespace DeCryptAxHost
{
    internal partial class DeCryptAxControl : AxHost
    {
        public DeCryptAxControl()
            : base("f87e0652-4ef7-403e-802c-1baf0a74920a")
        {
        }
    }
}
