/*
 * A tree-node template that shows an expand/collapse picture button beside a label. Clicking the
 * button toggles the node between open and closed, swaps the button image to match and repaints
 * the tree. Loading replaces the label's placeholder with the node's text.
 */
using DSkin.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using DSkin.DirectUI;
using DSkin;
namespace TalmeLia.QingBiao.Control.Template
{
    public class TViewNodeOpenTemplate : DSkinTreeViewNodeTemplate
    {
        private DuiLabel duiLabel1;
        private DuiPictureBox TreeViewPictureBoxBtn;
        /// <summary>
        /// Starts true in both constructors to match the open-button image set in
        /// InitializeComponent, and each click must keep the flag and image in step.
        /// </summary>
        private bool isOpen;

        public TViewNodeOpenTemplate()
        {
            this.isOpen = true;
            this.InitializeComponent();
        }

        public TViewNodeOpenTemplate(IContainer container)
        {
            this.isOpen = true;
            container.Add(this);
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.TreeViewPictureBoxBtn = new DuiPictureBox();
            this.duiLabel1 = new DuiLabel();
            this.TreeViewPictureBoxBtn.AutoSize = false;
            this.TreeViewPictureBoxBtn.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.treeopenbtn;
            this.TreeViewPictureBoxBtn.Font = new Font("宋体", 9f, FontStyle.Regular, GraphicsUnit.Point, 134);
            this.TreeViewPictureBoxBtn.Images = null;
            this.TreeViewPictureBoxBtn.Location = new Point(14, 4);
            this.TreeViewPictureBoxBtn.Name = "TreeViewPictureBoxBtn";
            this.TreeViewPictureBoxBtn.Size = new Size(13, 13);
            this.TreeViewPictureBoxBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.TreeViewPictureBoxBtn.MouseClick += new EventHandler<DuiMouseEventArgs>(this.TreeViewPictureBoxBtn_MouseClick);
            this.duiLabel1.AutoSize = true;
            this.duiLabel1.DesignModeCanResize = false;
            this.duiLabel1.Font = new Font("微软雅黑", 16f, FontStyle.Regular, GraphicsUnit.Pixel, 134);
            this.duiLabel1.ForeColor = Color.FromArgb(51, 51, 51);
            this.duiLabel1.Location = new Point(39, 0);
            this.duiLabel1.Name = "duiLabel1";
            this.duiLabel1.Size = new Size(99, 24);
            this.duiLabel1.Text = "父标签";
            base.Controls.Add(this.TreeViewPictureBoxBtn);
            base.Controls.Add(this.duiLabel1);
            base.Size = new Size(187, 20);
            base.Load += new EventHandler(this.BSJCTreeParentViewNodeTemplate_Load);
        }

        private void TreeViewPictureBoxBtn_MouseClick(object sender, DuiMouseEventArgs e)
        {
            if (!this.isOpen)
            {
                base.Node.Open();
                this.TreeViewPictureBoxBtn.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.treeopenbtn;
                this.isOpen = true;
            }
            else
            {
                base.Node.Close();
                this.TreeViewPictureBoxBtn.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.treeclosebtn;
                this.isOpen = false;
            }
            // Invalidate the owning tree so it redraws after the node opens or closes.
            base.Node.TreeView.Invalidate();
        }

        private void BSJCTreeParentViewNodeTemplate_Load(object sender, EventArgs e)
        {

            // Overwrites the placeholder label text set in InitializeComponent.
            this.duiLabel1.Text = base.Node.Text;
        }
    }
}
