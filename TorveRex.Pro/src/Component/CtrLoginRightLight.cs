using System.Drawing;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// the login panel of the light edition's home window (theme 9), which the window may take from a region plug-in (TBContext.GetExtType), written for the build (026's frmHomePro places it; the first commit holds no copy): the
    /// top bar's login panel (CtrLoginTop) set out in a taller block.
    /// </summary>
    public class CtrLoginRightLight : CtrLoginTop
    {
        public CtrLoginRightLight()
        {
            lblUser.Location = new Point(4, 4);
            btnLogin.Location = new Point(4, 30);
            Size = new Size(168, 64);
        }
    }
}
