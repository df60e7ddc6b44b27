// Stand-in for the outside panel library BSE.Windows.Forms (XPander panels), which is not served
// here. 019's ResourceCulture only tests a control for being a BSE.Windows.Forms.Panel and sets its
// caption (Text); the panel here is a plain Windows Forms panel that keeps that caption.
namespace BSE.Windows.Forms
{
    public class Panel : System.Windows.Forms.Panel
    {
    }
}
