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
        #region 026's home windows
        // What the main windows set on a theme's desk and ask of it (frmHomePro, HomeDeskBQ).

        /// <summary>The program's context.</summary>
        public TorveRex.Bizlogic.TBContext tBContext { get; set; }

        /// <summary>The advanced edition's home window (frmHomePro) the desk sits in.</summary>
        public ZaldaLio.Common.BaseForm.AdvfrmHomeBase parentFormPro { get; set; }

        /// <summary>The tabbed home window (frmHomeTab, through its HomeDeskBQ) the desk sits in.</summary>
        public ZaldaLio.Common.BaseForm.EpHomeBase parentForm { get; set; }

        /// <summary>Lists the project files opened last again; a desk without such a list does nothing.</summary>
        public virtual void LoadFileList()
        {
        }
        #endregion
    }
}
