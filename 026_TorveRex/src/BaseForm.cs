using DSkin.Forms;
using TorveRex.Bizlogic;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;

namespace TorveRex
{
    /// <summary>
    /// The form that the main windows open from a menu item (written for the build: 026's main
    /// windows and splash use it and 027's plug-in forms derive from it as TorveRex.BaseForm; the
    /// first commit holds no copy). Before showing it, the window sets its home window, context and
    /// menu item, then asks <see cref="OnPrepareOpen"/>, and opens it only when that answers true;
    /// a form that has nothing to prepare opens.
    /// </summary>
    public class BaseForm : DSkinForm
    {
        /// <summary>The main window that opens the form.</summary>
        public EpHomeBase frmHomeBase { get; set; }

        /// <summary>The context of that window.</summary>
        public TBContext TBContext { get; set; }

        /// <summary>The menu item the form is opened from.</summary>
        public EpModule moduleItem { get; set; }

        /// <summary>Prepares the form before it opens; false keeps it closed.</summary>
        public virtual bool OnPrepareOpen()
        {
            return true;
        }

        #region 026's home desks
        /// <summary>Loads the form's content afresh (the desk asks an open tab's form after a platform change); a form with nothing to load does nothing.</summary>
        public virtual void ShowLoad()
        {
        }
        #endregion

        #region 026's advanced home windows (frmHomePro, frmHomeTab)
        // What the tabbed and advanced home windows ask of the form they open in their tab, written
        // from those calls (as 027's pages ask it): the form's content stands on mainPanel, which
        // the window takes into its tab (GetMailPanel); before the tab is left or closed the form
        // is asked (OnSwitchTab, OnPrepareClose), and disposed once it is closed (ControlDispose).

        /// <summary>The panel that holds the form's content (docked to fill the form).</summary>
        protected DSkin.Controls.DSkinPanel mainPanel;

        public BaseForm()
        {
            mainPanel = new DSkin.Controls.DSkinPanel();
            mainPanel.Name = "mainPanel";
            mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            Controls.Add(mainPanel);
        }

        /// <summary>The panel a main window shows in its tab.</summary>
        public DSkin.Controls.DSkinPanel GetMailPanel()
        {
            return mainPanel;
        }

        /// <summary>Asked before the page closes; false keeps it open.</summary>
        public virtual bool OnPrepareClose()
        {
            return true;
        }

        /// <summary>Asked before the window shows another tab; false keeps this one.</summary>
        public virtual bool OnSwitchTab()
        {
            return true;
        }

        /// <summary>Disposes the form once its tab is closed.</summary>
        public virtual void ControlDispose()
        {
            Dispose();
        }
        #endregion
    }
}
