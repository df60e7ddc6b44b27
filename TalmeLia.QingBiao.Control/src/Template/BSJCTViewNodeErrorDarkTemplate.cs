/*
 * Draws one child node of a tree view as a row of small line images, a coloured text label and a
 * hidden side bar. On Load, the label takes the node's Text and Name. On a mouse click, the
 * handler walks every top-level node's children. Children whose text matches the clicked one
 * trigger JudgeCheckItem on this template; the rest get a white background and their named labels
 * hidden. JudgeCheckItem shows the bar and picks the error or success palette from the label's
 * foreground colour.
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
    public class BSJCTViewNodeErrorDarkTemplate : DSkinTreeViewNodeTemplate
    {
        private DuiPictureBox BSJCTLinePictureBox;
        private DuiPictureBox BSJCVLineDownPictureBox;
        private DuiLabel BSJCRightLbl;
        private DuiPictureBox BSJCLinePBox;
        private DuiLabel BordenLbl;
        private DuiPictureBox BSJCRightBtnPictureBox;
        /// <summary>
        /// errColor equals the ForeColor that InitializeComponent gives BSJCRightLbl, so
        /// JudgeCheckItem takes its error branch until that ForeColor is changed.
        /// </summary>
        Color rightColor = Color.FromArgb(61, 146, 245);
        Color errColor = Color.FromArgb(240, 47, 102);

        /// <summary>
        /// Pale row backgrounds, paired with errColor and rightColor for the highlighted state.
        /// </summary>
        Color errBackColor = Color.FromArgb(255, 247, 249);
        Color rightBackColor = Color.FromArgb(244, 248, 255);
        public BSJCTViewNodeErrorDarkTemplate()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Adding this template to the container lets the container dispose it along with its other
        /// components.
        /// </summary>
        public BSJCTViewNodeErrorDarkTemplate(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
        }

        /// <summary>
        /// Places the child controls at fixed pixel positions inside a 200 by 34 row; BordenLbl is
        /// a narrow bar at the left edge, hidden until JudgeCheckItem shows it.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BSJCTViewNodeErrorDarkTemplate));
            this.BSJCRightBtnPictureBox = new DuiPictureBox();
            this.BSJCTLinePictureBox = new DuiPictureBox();
            this.BSJCVLineDownPictureBox = new DuiPictureBox();
            this.BSJCRightLbl = new DuiLabel();
            this.BSJCLinePBox = new DuiPictureBox();
            this.BordenLbl = new DuiLabel();
            // 
            // BSJCRightBtnPictureBox
            // 
            this.BSJCRightBtnPictureBox.AutoSize = false;
            this.BSJCRightBtnPictureBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.TreeErrBtn;
            this.BSJCRightBtnPictureBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.ZZjUuhaX4(16036), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BSJCRightBtnPictureBox.Images = null;
            this.BSJCRightBtnPictureBox.Location = new System.Drawing.Point(14, 11);
            this.BSJCRightBtnPictureBox.Name = "BSJCRightBtnPictureBox";
            this.BSJCRightBtnPictureBox.Size = new System.Drawing.Size(12, 12);
            this.BSJCRightBtnPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // BSJCTLinePictureBox
            // 
            this.BSJCTLinePictureBox.AutoSize = false;
            this.BSJCTLinePictureBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.ZZjUuhaX4(16092), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BSJCTLinePictureBox.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.TransverseLine;
            this.BSJCTLinePictureBox.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.TransverseLine};
            this.BSJCTLinePictureBox.Location = new System.Drawing.Point(27, 18);
            this.BSJCTLinePictureBox.Name = "BSJCTLinePictureBox";
            this.BSJCTLinePictureBox.Size = new System.Drawing.Size(10, 1);
            this.BSJCTLinePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // BSJCVLineDownPictureBox
            // 
            this.BSJCVLineDownPictureBox.AutoSize = false;
            this.BSJCVLineDownPictureBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine;
            this.BSJCVLineDownPictureBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.ZZjUuhaX4(16142), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BSJCVLineDownPictureBox.Images = null;
            this.BSJCVLineDownPictureBox.Location = new System.Drawing.Point(21, 0);
            this.BSJCVLineDownPictureBox.Name = "BSJCVLineDownPictureBox";
            this.BSJCVLineDownPictureBox.Size = new System.Drawing.Size(1, 11);
            this.BSJCVLineDownPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // BSJCRightLbl
            // 
            this.BSJCRightLbl.AutoSize = true;
            this.BSJCRightLbl.DesignModeCanResize = false;
            this.BSJCRightLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.ZZjUuhaX4(16200), 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.BSJCRightLbl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(47)))), ((int)(((byte)(102)))));
            this.BSJCRightLbl.Location = new System.Drawing.Point(39, 9);
            this.BSJCRightLbl.Name = "BSJCRightLbl";
            this.BSJCRightLbl.Size = new System.Drawing.Size(87, 21);
            this.BSJCRightLbl.Cursor = Cursors.Hand;
            this.BSJCRightLbl.Text = "1.这是啥情况";
            // 
            // BSJCLinePBox
            // 
            this.BSJCLinePBox.AutoSize = false;
            this.BSJCLinePBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("BSJCLinePBox.BackgroundImage")));
            this.BSJCLinePBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.ZZjUuhaX4(16318), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BSJCLinePBox.Images = null;
            this.BSJCLinePBox.Location = new System.Drawing.Point(21, 23);
            this.BSJCLinePBox.Name = "BSJCLinePBox";
            this.BSJCLinePBox.Size = new System.Drawing.Size(1, 11);
            this.BSJCLinePBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // BordenLbl
            // 
            this.BordenLbl.AutoSize = true;
            this.BordenLbl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(240)))), ((int)(((byte)(47)))), ((int)(((byte)(102)))));
            this.BordenLbl.DesignModeCanResize = false;
            this.BordenLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.ZZjUuhaX4(16354), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BordenLbl.Location = new System.Drawing.Point(0, 0);
            this.BordenLbl.Name = "BordenLbl";
            this.BordenLbl.Size = new System.Drawing.Size(2, 34);
            this.BordenLbl.Visible = false;

            this.AutoOffset = false;
            this.Controls.Add(this.BSJCRightBtnPictureBox);
            this.Controls.Add(this.BSJCTLinePictureBox);
            this.Controls.Add(this.BSJCVLineDownPictureBox);
            this.Controls.Add(this.BSJCRightLbl);
            this.Controls.Add(this.BSJCLinePBox);
            this.Controls.Add(this.BordenLbl);
            this.Size = new System.Drawing.Size(200, 34);
            this.MouseClick += BSJCTViewNodeErrTemplate_MouseClick;
            this.Load += BSJCTreeChildRightViewNodeTemplate_Load;
        }

        private void BSJCTreeChildRightViewNodeTemplate_Load(object sender, EventArgs e)
        {
            var js = sender as DSkinTreeViewNodeTemplate;
            // parentnode is not used afterwards.
            var parentnode = (DSkinTreeViewNode)js.Node.ParentNode;
        
            // Replaces the design-time text, and overwrites the label's Name with the node's Name,
            // so it no longer carries "BSJCRightLbl".
            BSJCRightLbl.Text = this.Node.Text;
            BSJCRightLbl.Name = this.Node.Name;
        }

         private void BSJCTViewNodeErrTemplate_MouseClick(object sender, DuiMouseEventArgs e)
        {
            var js = sender as DSkinTreeViewNodeTemplate;
            var mynodexj1 = js.Node;
            var myparentnode1 = (DSkinTreeViewNode)mynodexj1.ParentNode;
            // Throws if the clicked node is top-level, since its parent is then not a tree node.
            var mytreeview = (DSkinTreeView)myparentnode1.ParentNode;
            // Scans every child of every top-level node, so a click clears the bars of nodes in
            // other groups too; the tree is assumed to be exactly two levels deep.
            foreach (DSkinTreeViewNode item in mytreeview.Nodes)
            {
                foreach (DSkinTreeViewNode childitem in item.Nodes)
                {
                    // Matching is by Text, so every child whose text equals the clicked node's
                    // text gets this template's highlight rather than being cleared.
                    if (mynodexj1.Text==childitem.Text)
                    {
                        // Acts on this template rather than on childitem's template, and runs
                        // again for each further child with the same text.
                        JudgeCheckItem();
                    }
                    else
                    {
                        // Assumes each child's first item control is its node template; another
                        // layout would make the cast throw.
                        childitem.Item.Controls[0].BackColor = System.Drawing.Color.White;
                        // This is the same control whose background was just set to white; its
                        // labels are searched next.
                        var sTreeViewNodeTemplate = (DSkinTreeViewNodeTemplate)childitem.Item.Controls[0];
                        foreach (var control in sTreeViewNodeTemplate.Controls)
                        {
                            var mylbl = control as DuiLabel;
                            // Only labels whose Name equals the looked-up string are hidden; every
                            // other control keeps its visibility.
                            if (mylbl!=null&& mylbl.Name==ResourceStrings.StringTable.ZZjUuhaX4(16384))
                            {
                                mylbl.Visible = false;
                            }
                        }
                    }
                }
            }
        }

        private void JudgeCheckItem()
        {
            BordenLbl.Visible = true;
            // The error or success choice is read back from the label's colour, so it only works
            // while ForeColor is set exactly to errColor for failed checks.
            if (BSJCRightLbl.ForeColor== errColor)
            {//文字显示错误
                BordenLbl.BackColor = errColor;
               this.BackColor = errBackColor;
                
            }
            else//显示正确
            {
                // This branch applies for any label colour other than errColor: a blue bar on a
                // pale blue row.
                BordenLbl.BackColor = rightColor;
                this.BackColor = rightBackColor;
            }
        }
    }
}
