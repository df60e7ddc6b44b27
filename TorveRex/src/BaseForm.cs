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
    public class BaseForm : DSkinForm, IPageForm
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

        #region 027's and 024's page forms
        // Members that the page forms of 027 (ZDYZiLiaoInfo, GetHuiYuanInfo, PMYeJiSelector) and
        // 024 call on their base, written from those calls: the form's content stands on
        // mainPanel, which a main window takes into its own tab (GetMailPanel) and then loads
        // (ShowLoad); a form shown on its own loads it when it loads.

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

        /// <summary>The node (file) of the bid the page shows, its catalog and display type.</summary>
        public string OpenNodeName { get; set; } = "";
        public string FileCatalog { get; set; } = "";
        public string DisplayType { get; set; } = "";

        /// <summary>True while the bid file is made from the pages (nothing is shown to the user).</summary>
        public bool IsOnGen { get; set; }

        /// <summary>Loads the page's content; pages override it.</summary>
        public virtual void ShowLoad()
        {
        }

        /// <summary>Sets the controls' default look; pages override it.</summary>
        public virtual void SetControlsDefault()
        {
        }

        /// <summary>Asked before the page closes; false keeps it open.</summary>
        public virtual bool OnPrepareClose()
        {
            return true;
        }

        /// <summary>Saves what the page shows; pages that edit override it.</summary>
        public virtual void SaveCurrentNode()
        {
        }

        /// <summary>Shows the page again from the project.</summary>
        public virtual void RefreshPage()
        {
        }

        /// <summary>Makes the node's PDF; pages override it.</summary>
        public virtual void ConvertToPDF()
        {
        }

        /// <summary>The node's PDF in the project ("" when none was made).</summary>
        public virtual string GetPDFPath()
        {
            return TBContext.ProjectFileInfo.GetPDFFile(OpenNodeName, FileCatalog);
        }

        /// <summary>Disposes the form once its tab is closed.</summary>
        public virtual void ControlDispose()
        {
            Dispose();
        }

        private System.Windows.Forms.Control opaqueLayer;

        /// <summary>
        /// Lays a grey layer of the given opacity (0-255) over the control while the page works,
        /// with a "loading" text when asked; HideOpaqueLayer takes it away.
        /// </summary>
        public void ShowOpaqueLayer(System.Windows.Forms.Control control, int alpha, bool showLoadingImage)
        {
            HideOpaqueLayer();
            var layer = new System.Windows.Forms.Label();
            layer.Dock = System.Windows.Forms.DockStyle.Fill;
            layer.BackColor = System.Drawing.Color.FromArgb(System.Math.Max(0, System.Math.Min(255, alpha)), System.Drawing.Color.Gray);
            layer.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            layer.Text = showLoadingImage ? "正在加载..." : "";
            control.Controls.Add(layer);
            layer.BringToFront();
            opaqueLayer = layer;
        }

        public void HideOpaqueLayer()
        {
            if (opaqueLayer == null)
                return;
            if (opaqueLayer.Parent != null)
                opaqueLayer.Parent.Controls.Remove(opaqueLayer);
            opaqueLayer.Dispose();
            opaqueLayer = null;
        }

        private System.Windows.Forms.Label warningPage;

        /// <summary>
        /// Lays a notice over the part of the parent at the location and size: the message of the
        /// message code (TBContext.MsgCodeList: its title and content), or the code where the list
        /// has none; HideWarningPage takes it away.
        /// </summary>
        public void InitWarningPage(System.Windows.Forms.Control parent, System.Drawing.Point location, System.Drawing.Size size, string msgCode)
        {
            HideWarningPage();
            string warningText = msgCode;
            try
            {
                if (TBContext.MsgCodeList.ContainsKey(msgCode))
                    warningText = TBContext.MsgCodeList[msgCode].MsgTitle + "\r\n" + TBContext.MsgCodeList[msgCode].Msgcontent;
            }
            catch (System.Exception)
            {
            }
            warningPage = new System.Windows.Forms.Label();
            warningPage.Location = location;
            warningPage.Size = size;
            warningPage.BackColor = System.Drawing.Color.White;
            warningPage.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            warningPage.Text = warningText;
            parent.Controls.Add(warningPage);
            warningPage.BringToFront();
        }

        public void HideWarningPage()
        {
            if (warningPage == null)
                return;
            if (warningPage.Parent != null)
                warningPage.Parent.Controls.Remove(warningPage);
            warningPage.Dispose();
            warningPage = null;
        }

        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);
            // Shown on its own (its panel not taken into a main window), the form loads its page.
            if (mainPanel.Parent == this)
                ShowLoad();
        }
        #endregion

        #region 026's advanced home windows (frmHomePro, frmHomeTab)
        /// <summary>Asked before the tabbed window shows another tab; false keeps this one.</summary>
        public virtual bool OnSwitchTab()
        {
            return true;
        }
        #endregion
    }
}
