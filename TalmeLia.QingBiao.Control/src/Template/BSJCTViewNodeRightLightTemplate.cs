/*
 * Draws one tree-view row: a 12x12 button image with connector lines above, below and to its
 * right, a text label, and a thin coloured bar on the left edge. On load, the label takes the
 * bound node's Text and Name. A click walks every second-level node in the tree. Rows whose text
 * differs get a white background and a hidden bar, and the clicked row gets its bar and tint in
 * either error or correct colours. Which colours it gets depends on the label's ForeColor.
 */
using DSkin.Common;
using DSkin.DirectUI.Controls;
using DSkin.Controls;
using DSkin.DirectUI;
using TalmeLia.QingBiao.Control.Properties;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalmeLia.QingBiao.Control.Template
{
    public class BSJCTViewNodeRightLightTemplate : DSkinTreeViewNodeTemplate
    {
        private DuiPictureBox BSJCTLinePictureBox;
        private DuiPictureBox BSJCVLineDownPictureBox;
        private DuiLabel BSJCRightLbl;
        private DuiPictureBox BSJCLinePBox;
        /// <summary>
        /// 2x34 bar on the row's left edge that marks the highlighted row; its colour follows the
        /// error or correct state.
        /// </summary>
        private DuiLabel BordenLbl;
        private DuiPictureBox BSJCRightBtnPictureBox;
        /// <summary>
        /// The correct and error colours are paired; JudgeCheckItem tells them apart only by
        /// comparing the label's ForeColor to errColor.
        /// </summary>
        private Color rightColor = Color.FromArgb(61, 146, 245);
        /// <summary>
        /// Only a ForeColor equal to this Color value triggers the error look; any other label
        /// colour falls through to the correct look.
        /// </summary>
        private Color errColor = Color.FromArgb(240, 47, 102);
        private Color errBackColor = Color.FromArgb(255, 247, 249);
        /// <summary>
        /// Same tint that InitializeComponent gives the row, so rows start out looking highlighted
        /// in the correct colours.
        /// </summary>
        private Color rightBackColor = Color.FromArgb(244, 248, 255);

        public BSJCTViewNodeRightLightTemplate()
        {
            InitializeComponent();
        }

        public BSJCTViewNodeRightLightTemplate(IContainer container)
        {
            // Adds the template to the container before its child controls are built.
            container.Add(this);

            InitializeComponent();
        }

        /// <summary>
        /// Geometry on the 200x34 row: the button sits at (14,11), so x spans 14 to 25. The
        /// vertical lines at x=21 run from 0 to 11 and from 23 to 34. The horizontal line starts at
        /// x=27, is 10 wide and ends at 37, just before the label at x=39.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BSJCTViewNodeRightLightTemplate));
            BSJCRightBtnPictureBox = new DSkin.DirectUI.DuiPictureBox();
            BSJCTLinePictureBox = new DSkin.DirectUI.DuiPictureBox();
            BSJCVLineDownPictureBox = new DSkin.DirectUI.DuiPictureBox();
            BSJCRightLbl = new DSkin.DirectUI.DuiLabel();
            BSJCLinePBox = new DSkin.DirectUI.DuiPictureBox();
            BordenLbl = new DuiLabel();
            // 
            // BSJCRightBtnPictureBox
            // 
            this.BSJCRightBtnPictureBox.AutoSize = false;
            this.BSJCRightBtnPictureBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.TreeRightBtn;
            this.BSJCRightBtnPictureBox.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BSJCRightBtnPictureBox.Images = null;
            this.BSJCRightBtnPictureBox.Location = new System.Drawing.Point(14, 11);
            this.BSJCRightBtnPictureBox.Name = "TankuangDuiPictureBox";
            this.BSJCRightBtnPictureBox.Size = new System.Drawing.Size(12, 12);
            this.BSJCRightBtnPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // BSJCTLinePictureBox
            // 
            this.BSJCTLinePictureBox.AutoSize = false;
            this.BSJCTLinePictureBox.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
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
            this.BSJCVLineDownPictureBox.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BSJCVLineDownPictureBox.Images = null;
            this.BSJCVLineDownPictureBox.Location = new System.Drawing.Point(21, 0);
            this.BSJCVLineDownPictureBox.Name = "LineDownPictureBox";
            this.BSJCVLineDownPictureBox.Size = new System.Drawing.Size(1, 11);
            this.BSJCVLineDownPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // LeafLbl
            // 
            this.BSJCRightLbl.AutoSize = true;
            this.BSJCRightLbl.Cursor = Cursors.Hand;
            this.BSJCRightLbl.DesignModeCanResize = false;
            this.BSJCRightLbl.Font = new System.Drawing.Font("虚拟Font Awesome 5 Free Solid", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.BSJCRightLbl.ForeColor = Color.FromArgb(61, 146, 245);
            this.BSJCRightLbl.Location = new System.Drawing.Point(39, 9);
            this.BSJCRightLbl.Name = "LeafLbl";
            this.BSJCRightLbl.Size = new System.Drawing.Size(87, 21);
            this.BSJCRightLbl.Text = "国家评标办法";
            // 
            // LinePBox
            // 
            this.BSJCLinePBox.AutoSize = false;
            this.BSJCLinePBox.BackgroundImage = resources.GetObject("LinePBox.BackgroundImage") as Image;
            this.BSJCLinePBox.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BSJCLinePBox.Images = null;
            this.BSJCLinePBox.Location = new System.Drawing.Point(21, 23);
            this.BSJCLinePBox.Name = "LinePBox";
            this.BSJCLinePBox.Size = new System.Drawing.Size(1, 11);
            this.BSJCLinePBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // BordenLbl
            // 
            this.BordenLbl.AutoSize = true;
            this.BordenLbl.BackColor = Color.FromArgb(61, 146, 245);
            this.BordenLbl.DesignModeCanResize = false;
            this.BordenLbl.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BordenLbl.Location = new System.Drawing.Point(0, 0);
            this.BordenLbl.Name = "BordenLbl";
            this.BordenLbl.Size = new System.Drawing.Size(2, 34);
            // 
            // BSJCTViewNodeRightLightTemplate
            // 
            this.AutoOffset = false;
            this.BackColor = Color.FromArgb(244, 248, 255);
            this.Controls.Add(this.BSJCRightBtnPictureBox);
            this.Controls.Add(this.BSJCTLinePictureBox);
            this.Controls.Add(this.BSJCVLineDownPictureBox);
            this.Controls.Add(this.BSJCRightLbl);
            this.Controls.Add(this.BSJCLinePBox);
            this.Controls.Add(BordenLbl);
            this.Size = new System.Drawing.Size(200, 34);
            this.MouseClick += BSJCTViewNodeErrTemplate_MouseClick;
            this.Load += BSJCTreeChildRightViewNodeTemplate_Load;
        }
        private void BSJCTreeChildRightViewNodeTemplate_Load(object sender, EventArgs e)
        {
            DSkinTreeViewNodeTemplate viewNodeTemplate = sender as DSkinTreeViewNodeTemplate;
            // Casts the parent node; throws if the parent is not a DSkinTreeViewNode.
            DSkinTreeViewNode dSkinTreeViewNode = (DSkinTreeViewNode)viewNodeTemplate.Node.ParentNode;
            // Replaces the design-time label text with the node's own text on each load.
            this.BSJCRightLbl.Text = Node.Text;
            this.BSJCRightLbl.Name = Node.Name;
        }
        /// <summary>
        /// Walks every second-level node: nodes whose text matches the clicked one get highlighted,
        /// all others get a white background and a hidden BordenLbl.
        /// </summary>
        private void BSJCTViewNodeErrTemplate_MouseClick(object sender, DuiMouseEventArgs e)
        {
            DSkinTreeViewNodeTemplate viewNodeTemplate = sender as DSkinTreeViewNodeTemplate;
            DSkinTreeViewNode clickedNode = viewNodeTemplate.Node;
            DSkinTreeViewNode groupNode = (DSkinTreeViewNode)clickedNode.ParentNode;
            // Assumes the clicked node sits exactly two levels under the tree view; a different
            // depth makes these casts fail.
            DSkinTreeView treeView = (DSkinTreeView)groupNode.ParentNode;
            // Only top-level nodes and their direct children are visited, so deeper nodes are
            // never reset.
            foreach (DSkinTreeViewNode dSkinTreeViewNode in (IEnumerable)treeView.Nodes)
            {
                foreach (DSkinTreeViewNode leafNode in (IEnumerable)dSkinTreeViewNode.Nodes)
                {
                    // Matching is by Text, so when nodes share a text JudgeCheckItem runs once for
                    // each of them.
                    if (clickedNode.Text == leafNode.Text)
                    {
                        JudgeCheckItem();
                    }
                    else
                    {
                        // Rows not matching the clicked text lose their highlight tint.
                        leafNode.Item.Controls[0].BackColor = Color.White;
                        // Assumes each node's first item control is its template.
                        DSkinTreeViewNodeTemplate item = (DSkinTreeViewNodeTemplate)leafNode.Item.Controls[0];
                        foreach (object control in item.Controls)
                        {
                            DuiLabel duiLabel = control as DuiLabel;
                            // Hides only the label named "BordenLbl".
                            if (duiLabel != null && !(duiLabel.Name != "BordenLbl"))
                            {
                                duiLabel.Visible = false;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shows the side bar and picks the error or correct colours from the label's current
        /// ForeColor.
        /// </summary>
        private void JudgeCheckItem()
        {
            // Shown again because an earlier click on another row may have hidden it.
            this.BordenLbl.Visible = true;
            if (this.BSJCRightLbl.ForeColor == errColor)
            {
                this.BordenLbl.BackColor = errColor;
                this.BackColor = errBackColor;
            }
            else
            {
                this.BordenLbl.BackColor = rightColor;
                this.BackColor = rightBackColor;
            }
        }
    }
}
