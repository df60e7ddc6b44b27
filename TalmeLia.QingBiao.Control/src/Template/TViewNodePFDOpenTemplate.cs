/*
 * Draws a collapsible tree row with a toggle picture and a label, and opens or closes its node
 * when the picture is clicked. The click handler checks isOpen, calls Node.Open or Node.Close,
 * sets the matching image and flips the flag. The label shows the node's text, with its name as
 * the tooltip.
 */
using DSkin.Controls;
using DSkin.DirectUI;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TalmeLia.QingBiao.Control.Properties;

namespace TalmeLia.QingBiao.Control.Template
{
    public class TViewNodePFDOpenTemplate : DSkinTreeViewNodeTemplate
    {
        private DSkin.DirectUI.DuiLabel duiLabel1;
        private DSkin.DirectUI.DuiPictureBox TreeViewPictureBoxBtn;
        //节点是否展开
        bool isOpen = true;
        public TViewNodePFDOpenTemplate()
        {
            InitializeComponent();
        }

        public TViewNodePFDOpenTemplate(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }
       

        private void InitializeComponent()
        {
            this.TreeViewPictureBoxBtn = new DSkin.DirectUI.DuiPictureBox();
            this.duiLabel1 = new DSkin.DirectUI.DuiLabel();            
            // 
            // TreeViewPictureBoxBtn
            // 
            this.TreeViewPictureBoxBtn.AutoSize = false;
            this.TreeViewPictureBoxBtn.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.treeopenbtn;
            this.TreeViewPictureBoxBtn.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.TreeViewPictureBoxBtn.Images = null;
            this.TreeViewPictureBoxBtn.Location = new System.Drawing.Point(14, 13);
            this.TreeViewPictureBoxBtn.Name = "TreeViewPictureBoxBtn";
            this.TreeViewPictureBoxBtn.Size = new System.Drawing.Size(13, 13);
            this.TreeViewPictureBoxBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.TreeViewPictureBoxBtn.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(this.TreeViewPictureBoxBtn_MouseClick);
            // 
            // duiLabel1
            // 
            this.duiLabel1.AutoSize = true;
            this.duiLabel1.DesignModeCanResize = false;
            this.duiLabel1.EffectColor =System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.duiLabel1.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.duiLabel1.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.duiLabel1.Location = new System.Drawing.Point(39, 10);
            this.duiLabel1.Name = "lbl";
            this.duiLabel1.Size = new System.Drawing.Size(87, 21);            
            this.duiLabel1.Text = "是否需要结算";
            // 
            // TViewNodePFDOpenTemplate
            // 
            this.Controls.Add(this.TreeViewPictureBoxBtn);
            this.Controls.Add(this.duiLabel1);
            this.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.Size = new System.Drawing.Size(187, 26);
            this.Load += new System.EventHandler(this.BSJCTreeParentViewNodeTemplate_Load);
        }

        private void TreeViewPictureBoxBtn_MouseClick(object sender, DuiMouseEventArgs e)
        {
            // The flag lives only in this template and starts true to match the open image, so
            // opening or closing the node elsewhere does not update it.
            if (isOpen == false)
            {
                Node.Open();
                TreeViewPictureBoxBtn.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.treeopenbtn;
                isOpen = true;
            }
            else
            {
                Node.Close();
                TreeViewPictureBoxBtn.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.treeclosebtn;
                isOpen = false;
            }
            // Repaints the whole tree so the changed open state is drawn.
            Node.TreeView.Invalidate();
        }

        private void BSJCTreeParentViewNodeTemplate_Load(object sender, EventArgs e)
        {
            duiLabel1.Text = Node.Text;
            duiLabel1.ToolTip = Node.Name;
        }
    }
}
