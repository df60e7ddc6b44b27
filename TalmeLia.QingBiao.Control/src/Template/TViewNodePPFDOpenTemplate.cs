/*
 * A tree-view node template showing an open/close button, a short vertical line above it and a
 * label. Clicking the button opens or closes the bound node, swaps the button image and redraws
 * the tree. On load, the label takes the node's text.
 */
using System;
using System.Security;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using DSkin.Common;
using DSkin.Controls;
using DSkin.DirectUI;

namespace TalmeLia.QingBiao.Control.Template
{
    public class TViewNodePPFDOpenTemplate : DSkinTreeViewNodeTemplate
    {
        private DuiLabel duiLabel1;
        private DuiPictureBox TreeViewPictureBoxBtn;
        private DuiPictureBox UpLinePBox;
        /// <summary>
        /// Starts true to match the open-button image set in InitializeComponent; if the two
        /// disagree, the first click does the opposite of what the icon shows.
        /// </summary>
        bool isOpen = true;
        public TViewNodePPFDOpenTemplate()
        {
            InitializeComponent();
        }
        public TViewNodePPFDOpenTemplate(System.ComponentModel.IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }
        private void InitializeComponent()
        {
            this.TreeViewPictureBoxBtn = new DuiPictureBox();
            this.duiLabel1 = new DuiLabel();
            this.UpLinePBox = new DuiPictureBox();
            // 
            // TreeViewPictureBoxBtn
            // 
            this.TreeViewPictureBoxBtn.AutoSize = false;
            this.TreeViewPictureBoxBtn.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.treeopenbtn;
            this.TreeViewPictureBoxBtn.Font = new System.Drawing.Font(ResourceStrings.StringTable.ZZjUuhaX4(16406), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.TreeViewPictureBoxBtn.Images = null;
            this.TreeViewPictureBoxBtn.Location = new System.Drawing.Point(13, 14);
            this.TreeViewPictureBoxBtn.Name = "TreeViewPictureBoxBtn";
            this.TreeViewPictureBoxBtn.Size = new System.Drawing.Size(13, 13);
            this.TreeViewPictureBoxBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.TreeViewPictureBoxBtn.MouseClick += TreeViewPictureBoxBtn_MouseClick;
            // 
            // duiLabel1
            // 
            this.duiLabel1.AutoSize = true;
            this.duiLabel1.DesignModeCanResize = false;
            this.duiLabel1.Font = new System.Drawing.Font(ResourceStrings.StringTable.ZZjUuhaX4(16460), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.duiLabel1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.duiLabel1.Location = new System.Drawing.Point(39, 10);
            this.duiLabel1.Name = "duiLabel1";
            this.duiLabel1.Size = new System.Drawing.Size(99, 24);
            this.duiLabel1.Text = "2.思想根源性";
            // 
            // UpLinePBox
            // 
            this.UpLinePBox.AutoSize = false;
            this.UpLinePBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine;
            this.UpLinePBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.ZZjUuhaX4(16512), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.UpLinePBox.Images = null;
            this.UpLinePBox.Location = new System.Drawing.Point(19, 0);
            this.UpLinePBox.Name = "UpLinePBox";
            this.UpLinePBox.Size = new System.Drawing.Size(1, 15);
            this.UpLinePBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;

            this.Controls.Add(this.TreeViewPictureBoxBtn);
            this.Controls.Add(this.duiLabel1);
            this.Controls.Add(this.UpLinePBox);
            this.Size = new System.Drawing.Size(188, 29);
            this.Load += BSJCTreeParentViewNodeTemplate_Load;
        }

        private void TreeViewPictureBoxBtn_MouseClick(object sender, DuiMouseEventArgs e)
        {
            if (!isOpen)
            {
                this.Node.Open();
                this.TreeViewPictureBoxBtn.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.treeopenbtn;
                isOpen = true;
            }
            else
            {
                this.Node.Close();
                this.TreeViewPictureBoxBtn.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.treeclosebtn;
                isOpen = false;
            }
            // Redraws the whole tree so the rows below reflect the new open or closed state.
            this.Node.TreeView.Invalidate();
        }
        private void BSJCTreeParentViewNodeTemplate_Load(object sender, EventArgs e)
        {
            // Replaces the designer placeholder text with the bound node's text.
            duiLabel1.Text = this.Node.Text;
        }
    }
}
