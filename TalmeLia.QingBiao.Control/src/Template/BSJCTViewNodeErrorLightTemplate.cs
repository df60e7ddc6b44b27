/*
 * Draws one child row of a two-level tree in an error style: a red left border, a red caption and
 * a pale background, linked to the tree by connector-line images. On load, the caption takes the
 * bound node's text. A click highlights this row and clears the highlight on every other child row
 * by matching rows on their text. The colour pair for the highlight depends on whether the caption
 * still has the error colour.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;
using DSkin.DirectUI;
using TalmeLia.QingBiao.Control.Properties;

namespace TalmeLia.QingBiao.Control.Template
{
	public class BSJCTViewNodeErrorLightTemplate : DSkinTreeViewNodeTemplate
	{
		private DuiPictureBox BSJCTLinePictureBox;

		private DuiPictureBox BSJCVLineDownPictureBox;

		private DuiLabel BSJCRightLbl;

		private DuiPictureBox BSJCLinePBox;

		private DuiLabel BordenLbl;

		private DuiPictureBox BSJCRightBtnPictureBox;

		/// <summary>
		/// These four colours are the accent and background pairs that JudgeCheckItem chooses
		/// between. Both constructors assign them.
		/// </summary>
		private Color rightColor;

		private Color errColor;

		private Color errBackColor;

		private Color rightBackColor;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BSJCTViewNodeErrorLightTemplate()
		{
			rightColor = Color.FromArgb(61, 146, 245);
			errColor = Color.FromArgb(240, 47, 102);
			errBackColor = Color.FromArgb(255, 247, 249);
			rightBackColor = Color.FromArgb(244, 248, 255);
			InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public BSJCTViewNodeErrorLightTemplate(IContainer container)
		{
			rightColor = Color.FromArgb(61, 146, 245);
			errColor = Color.FromArgb(240, 47, 102);
			errBackColor = Color.FromArgb(255, 247, 249);
			rightBackColor = Color.FromArgb(244, 248, 255);
			// Adds the template to the container so that it is disposed with the container, then
			// builds the child controls in the same way as the parameterless constructor.
			container.Add(this);
			InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TalmeLia.QingBiao.Control.Template.BSJCTViewNodeErrorLightTemplate));
			this.BSJCRightBtnPictureBox = new DSkin.DirectUI.DuiPictureBox();
			this.BSJCTLinePictureBox = new DSkin.DirectUI.DuiPictureBox();
			this.BSJCVLineDownPictureBox = new DSkin.DirectUI.DuiPictureBox();
			this.BSJCRightLbl = new DSkin.DirectUI.DuiLabel();
			this.BSJCLinePBox = new DSkin.DirectUI.DuiPictureBox();
			this.BordenLbl = new DSkin.DirectUI.DuiLabel();
			// 
			// BSJCRightBtnPictureBox
			// 
			this.BSJCRightBtnPictureBox.AutoSize = false;
			this.BSJCRightBtnPictureBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.TreeErrBtn;
			this.BSJCRightBtnPictureBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.BSJCRightBtnPictureBox.Images = null;
			this.BSJCRightBtnPictureBox.Location = new System.Drawing.Point(14, 11);
			this.BSJCRightBtnPictureBox.Name = "BSJCRightBtnPictureBox";
			this.BSJCRightBtnPictureBox.Size = new System.Drawing.Size(12, 12);
			this.BSJCRightBtnPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
			// 
			// BSJCTLinePictureBox
			// 
			this.BSJCTLinePictureBox.AutoSize = false;
			this.BSJCTLinePictureBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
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
			this.BSJCVLineDownPictureBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.BSJCVLineDownPictureBox.Images = null;
			this.BSJCVLineDownPictureBox.Location = new System.Drawing.Point(21, 0);
			this.BSJCVLineDownPictureBox.Name = "BSJCVLineDownPictureBox";
			this.BSJCVLineDownPictureBox.Size = new System.Drawing.Size(1, 11);
			this.BSJCVLineDownPictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
			// 
			// BSJCRightLbl
			// 
			this.BSJCRightLbl.AutoSize = true;
			this.BSJCRightLbl.Cursor = System.Windows.Forms.Cursors.Hand;
			this.BSJCRightLbl.DesignModeCanResize = false;
			this.BSJCRightLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.BSJCRightLbl.ForeColor = System.Drawing.Color.FromArgb(240, 47, 102);
			this.BSJCRightLbl.Location = new System.Drawing.Point(39, 9);
			this.BSJCRightLbl.Name = "BSJCRightLbl";
			this.BSJCRightLbl.Size = new System.Drawing.Size(87, 21);
			this.BSJCRightLbl.Text = "类型\r\n";
			// 
			// BSJCLinePBox
			// 
			this.BSJCLinePBox.AutoSize = false;
			this.BSJCLinePBox.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("BSJCLinePBox.BackgroundImage")));
			this.BSJCLinePBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.BSJCLinePBox.Images = null;
			this.BSJCLinePBox.Location = new System.Drawing.Point(21, 23);
			this.BSJCLinePBox.Name = "BSJCLinePBox";
			this.BSJCLinePBox.Size = new System.Drawing.Size(1, 11);
			this.BSJCLinePBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
			// 
			// BordenLbl
			// 
			this.BordenLbl.AutoSize = true;
			this.BordenLbl.BackColor = System.Drawing.Color.FromArgb(240, 47, 102);
			this.BordenLbl.DesignModeCanResize = false;
			this.BordenLbl.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.BordenLbl.Location = new System.Drawing.Point(0, 0);
			this.BordenLbl.Name = "BordenLbl";
			this.BordenLbl.Size = new System.Drawing.Size(2, 34);
			// 
			// BSJCTViewNodeErrorLightTemplate
			// 
			this.AutoOffset = false;
			this.BackColor = System.Drawing.Color.FromArgb(255, 247, 249);
			this.Controls.Add(this.BSJCRightBtnPictureBox);
			this.Controls.Add(this.BSJCTLinePictureBox);
			this.Controls.Add(this.BSJCVLineDownPictureBox);
			this.Controls.Add(this.BSJCRightLbl);
			this.Controls.Add(this.BSJCLinePBox);
			this.Controls.Add(this.BordenLbl);
			this.Size = new System.Drawing.Size(200, 34);
			this.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(this.BSJCTViewNodeErrTemplate_MouseClick);
			this.Load += new System.EventHandler(this.BSJCTreeChildRightViewNodeTemplate_Load);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BSJCTreeChildRightViewNodeTemplate_Load(object sender, EventArgs e)
		{
			DSkinTreeViewNodeTemplate l_template = sender as DSkinTreeViewNodeTemplate;
			DSkinTreeViewNode l_parentNode = (DSkinTreeViewNode)l_template.Node.ParentNode;
			// Only the caption label is renamed after the node. BordenLbl keeps its name, because
			// SetTemplate finds border labels by that exact name.
			BSJCRightLbl.Text = base.Node.Text;
			BSJCRightLbl.Name = base.Node.Name;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BSJCTViewNodeErrTemplate_MouseClick(object sender, DuiMouseEventArgs e)
		{
			DSkinTreeViewNodeTemplate l_template = sender as DSkinTreeViewNodeTemplate;
			DSkinTreeViewNode templateNodes = l_template.Node;
			DSkinTreeViewNode l_parentNode = (DSkinTreeViewNode)templateNodes.ParentNode;
			// This cast assumes the node sits under a top-level node whose ParentNode is the tree
			// view. A row placed at any other depth makes the cast fail.
			DSkinTreeView dSkinTreeView = (DSkinTreeView)l_parentNode.ParentNode;
			SetTemplate(templateNodes, dSkinTreeView);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetTemplate(DSkinTreeViewNode node, DSkinTreeView treeView)
		{
			// Walks each child of each top-level node. Rows are matched by Text, so any other
			// child with the same text is neither reset nor highlighted.
			foreach (DSkinTreeViewNode item in treeView.Nodes)
			{
				foreach (DSkinTreeViewNode childNode in item.Nodes)
				{
					if (node.Text == childNode.Text)
					{
						JudgeCheckItem();
						continue;
					}
					// Item.Controls[0] is taken to be that row's template. Turning it white and
					// hiding its BordenLbl removes any earlier highlight.
					childNode.Item.Controls[0].BackColor = Color.White;
					DSkinTreeViewNodeTemplate template = (DSkinTreeViewNodeTemplate)childNode.Item.Controls[0];
					foreach (object control in template.Controls)
					{
						if (control is DuiLabel && ((DuiLabel)control).Name == "BordenLbl")
						{
							DuiLabel label = (DuiLabel)control;
							label.Visible = false;
						}
					}
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void JudgeCheckItem()
		{
			BordenLbl.Visible = true;
			// InitializeComponent gives the caption ForeColor (240, 47, 102), which equals
			// errColor. Unless other code recolours the caption, the error pair is chosen here.
			if (BSJCRightLbl.ForeColor == errColor)
			{
				BordenLbl.BackColor = errColor;
				BackColor = errBackColor;
			}
			else
			{
				BordenLbl.BackColor = rightColor;
				BackColor = rightBackColor;
			}
		}
	}

}
