using System.Drawing;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// the right-hand login panel of themes 5 and 8, written for the build (026's frmHomePro places it; the first commit holds no copy): the
    /// top bar's login panel (CtrLoginTop) set out in a taller block.
    /// </summary>
    public class CtrLoginRight3 : CtrLoginTop
    {
        public CtrLoginRight3()
        {
            lblUser.Location = new Point(4, 4);
            btnLogin.Location = new Point(4, 30);
            Size = new Size(168, 64);
        }
    }
}
