using System;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;
using ZaldaLio.Common;

namespace TorveRex.Pro.Component
{
    /// <summary>
    /// One entry of the left menu column of the tabbed home window's desk (026's HomeDeskBQ),
    /// written for the build: the first commit holds no copy. An icon above the module's name; the
    /// selected entry is drawn highlighted and with its hover icon. The caller hangs the module on
    /// pnlContent, picFunIcon and lblFunName (Tag) and handles their clicks.
    /// </summary>
    public class OneFuctionItem1T7 : DSkinUserControl
    {
        public DSkinPanel pnlContent;
        public DSkinPictureBox picFunIcon;
        public DSkinLabel lblFunName;

        private static readonly Color NormalColor = Color.FromArgb(237, 243, 249);
        private static readonly Color SelectColor = Color.FromArgb(13, 94, 250);

        private bool ifSelect;
        private bool hover;

        public OneFuctionItem1T7()
        {
            pnlContent = new DSkinPanel { Dock = DockStyle.Fill, BackColor = NormalColor };
            picFunIcon = new DSkinPictureBox { Size = new Size(32, 32), Location = new Point(24, 10), SizeMode = PictureBoxSizeMode.Zoom, BackColor = Color.Transparent };
            lblFunName = new DSkinLabel { AutoSize = false, Location = new Point(0, 46), Size = new Size(80, 22), TextAlign = ContentAlignment.MiddleCenter, BackColor = Color.Transparent };
            pnlContent.Controls.Add(picFunIcon);
            pnlContent.Controls.Add(lblFunName);
            Controls.Add(pnlContent);
            Size = new Size(80, 76);
            foreach (Control c in new Control[] { pnlContent, picFunIcon, lblFunName })
            {
                c.MouseEnter += delegate { hover = true; ShowState(); };
                c.MouseLeave += delegate { hover = false; ShowState(); };
            }
        }

        /// <summary>The module's name, shown under the icon.</summary>
        public string FunName
        {
            get { return lblFunName.Text; }
            set { lblFunName.Text = value; }
        }

        /// <summary>The module's tip text.</summary>
        public string ToolTip { get; set; }

        public string IconAssemblyName { get; set; }
        public string IconResourceName { get; set; }
        public string HoverIconAssemblyName { get; set; }
        public string HoverIconResourceName { get; set; }

        /// <summary>Whether this entry is the selected one (drawn highlighted).</summary>
        public bool IfSelect
        {
            get { return ifSelect; }
            set { ifSelect = value; ShowState(); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            ShowState();
        }

        private void ShowState()
        {
            bool lit = ifSelect || hover;
            pnlContent.BackColor = ifSelect ? SelectColor : NormalColor;
            lblFunName.ForeColor = ifSelect ? Color.White : Color.FromArgb(51, 51, 51);
            Image icon = lit ? ItemIcons.Load(HoverIconAssemblyName, HoverIconResourceName) : null;
            picFunIcon.Image = icon ?? ItemIcons.Load(IconAssemblyName, IconResourceName);
        }
    }

    /// <summary>The icons of the desks' items, read from the assembly and resource the module names.</summary>
    internal static class ItemIcons
    {
        /// <summary>The image, or null when none is named or the assembly or resource is not there.</summary>
        public static Image Load(string assemblyName, string resourceName)
        {
            if (string.IsNullOrEmpty(assemblyName) || string.IsNullOrEmpty(resourceName))
            {
                return null;
            }
            try
            {
                return ResourceHelper.GetImage(assemblyName, resourceName);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
