/*
 * Shows a white strip holding a tip label and a link that copies Url to the clipboard. Set Url and
 * TipContent before the control loads, because Load reads TipContent only once, while Resize keeps
 * the inner panel centred horizontally.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using ZaldaLio.Common;
using TorveRex.Bizlogic.Common;

namespace LorroLin
{
    public partial class TipControl : UserControl
    {
        public TipControl()
        {
            InitializeComponent();
        }

        #region 公共属性

        public string Url { get; set; }

        public string TipContent { get; set; }

        #endregion


        private void linkCopy_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // A null or empty Url only shows a message and leaves the clipboard untouched.
            if (String.IsNullOrEmpty(Url))
            {
                MsgBox.ShowInformation("链接不存在！");
                return;
            }
            Clipboard.SetText(Url);
            MsgBox.ShowInformation("链接地址复制成功！");
        }

        private void TipControl_Resize(object sender, EventArgs e)
        {
                // Keeps Y and centres the fixed-width panel, e.g. width 621 minus panel 395 gives
                // X = 113.
                panBase.Location = new Point((this.Width - panBase.Width) / 2, panBase.Location.Y);
        }

        private void TipControl_Load(object sender, EventArgs e)
        {
            if (!String.IsNullOrEmpty(TipContent))
            {
                this.lblTip.Text = TipContent;
            }
            else
            {
                // Without TipContent the label falls back to the designer's default text.
                this.lblTip.Text = "如果无反应，则手动复制此地址至浏览器地址栏操作。";
            }

            ResourceCulture.SetUIChanges(this);
        }

    }
}
