using DSkin.Controls;

namespace TorveRex.Pro.Base
{
    /// <summary>
    /// The base of the home desks that a theme plug-in supplies (written for the build: 026's
    /// splash and main windows use it, the first commit holds no copy). The splash registers each
    /// plug-in type that derives from it as the general theme's home desk; the main windows create
    /// that type and place it in their centre panel.
    /// </summary>
    public class HomeDeskCtlBase : DSkinUserControl
    {
    }
}
