/*
 * Draws one top-level row of a tree, with a bullet image, vertical connector lines above and below
 * it, and a blue left border that marks the selected row. On load, the first row starts out
 * highlighted and the end rows drop their outer connector line. A click highlights this row and
 * resets every other top-level row.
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
	public class KZJBJTViewNodePointTemplate : DSkinTreeViewNodeTemplate
	{
		private DuiPictureBox NormalPictureBoxBtn;

		private DuiPictureBox UpLinePBox;

		private DuiPictureBox DownLinePBox;

		private DuiLabel BordenLbl;

		private DuiLabel NormalLbl;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public KZJBJTViewNodePointTemplate()
		{
			InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public KZJBJTViewNodePointTemplate(IContainer container)
		{
			// Adds the template to the container so that it is disposed with the container, then
			// builds the child controls.
			container.Add(this);
			InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.NormalPictureBoxBtn = new DSkin.DirectUI.DuiPictureBox();
			this.UpLinePBox = new DSkin.DirectUI.DuiPictureBox();
			this.NormalLbl = new DSkin.DirectUI.DuiLabel();
			this.DownLinePBox = new DSkin.DirectUI.DuiPictureBox();
			this.BordenLbl = new DSkin.DirectUI.DuiLabel();
			// 
			// NormalPictureBoxBtn
			// 
			this.NormalPictureBoxBtn.AutoSize = false;
			this.NormalPictureBoxBtn.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.NormalPictureBoxBtn.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.NormalBtn;
			this.NormalPictureBoxBtn.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.NormalBtn};
			this.NormalPictureBoxBtn.Location = new System.Drawing.Point(16, 8);
			this.NormalPictureBoxBtn.Name = "NormalPictureBoxBtn";
			this.NormalPictureBoxBtn.Size = new System.Drawing.Size(10, 10);
			this.NormalPictureBoxBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
			// 
			// UpLinePBox
			// 
			this.UpLinePBox.AutoSize = false;
			this.UpLinePBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.UpLinePBox.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine;
			this.UpLinePBox.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine};
			this.UpLinePBox.Location = new System.Drawing.Point(21, 0);
			this.UpLinePBox.Name = "UpLinePBox";
			this.UpLinePBox.Size = new System.Drawing.Size(1, 7);
			this.UpLinePBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
			// 
			// NormalLbl
			// 
			this.NormalLbl.AutoSize = true;
			this.NormalLbl.DesignModeCanResize = false;
			this.NormalLbl.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
			this.NormalLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
			this.NormalLbl.Location = new System.Drawing.Point(39, 4);
			this.NormalLbl.Name = "NormalLbl";
			this.NormalLbl.Size = new System.Drawing.Size(99, 24);
			this.NormalLbl.Cursor = System.Windows.Forms.Cursors.Hand;
			this.NormalLbl.Text = "DFD测试";
			// 
			// DownLinePBox
			// 
			this.DownLinePBox.AutoSize = false;
			this.DownLinePBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine;
			this.DownLinePBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.DownLinePBox.Images = null;
			this.DownLinePBox.Location = new System.Drawing.Point(21, 19);
			this.DownLinePBox.Name = "DownLinePBox";
			this.DownLinePBox.Size = new System.Drawing.Size(1, 10);
			this.DownLinePBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
			// 
			// BordenLbl
			// 
			this.BordenLbl.AutoSize = true;
			this.BordenLbl.BackColor = System.Drawing.Color.FromArgb(61, 146, 245);
			this.BordenLbl.DesignModeCanResize = false;
			this.BordenLbl.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
			this.BordenLbl.Location = new System.Drawing.Point(0, 0);
			this.BordenLbl.Name = "BordenLbl";
			this.BordenLbl.Size = new System.Drawing.Size(2, 27);
			// 
			// KZJBJTViewNodePointTemplate
			// 
			this.AutoOffset = false;
			this.Controls.Add(this.NormalPictureBoxBtn);
			this.Controls.Add(this.UpLinePBox);
			this.Controls.Add(this.NormalLbl);
			this.Controls.Add(this.DownLinePBox);
			this.Controls.Add(this.BordenLbl);
			this.Size = new System.Drawing.Size(175, 26);
			this.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(this.BSJCTViewNodePointTemplate_MouseClick);
			this.Load += new System.EventHandler(this.TreeChildNormalViewNodeTemplate_Load);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TreeChildNormalViewNodeTemplate_Load(object sender, EventArgs e)
		{
			DSkinTreeViewNodeTemplate l_template = sender as DSkinTreeViewNodeTemplate;
			// The node's ParentNode is cast straight to the tree view, so this template only works
			// for top-level nodes.
			DSkinTreeView l_treeView = (DSkinTreeView)l_template.Node.ParentNode;
			NormalLbl.Text = base.Node.Text;
			BordenLbl.Visible = false;
			// The first and last rows are found by comparing Text. In a one-row tree, both lines
			// are hidden and the row starts highlighted.
			if (base.Node.Text == l_treeView.Nodes[0].Text)
			{
				UpLinePBox.Visible = false;
				BordenLbl.Visible = true;
				BackColor = Color.FromArgb(244, 248, 255);
			}
			if (base.Node.Text == l_treeView.Nodes[l_treeView.Nodes.Count - 1].Text)
			{
				DownLinePBox.Visible = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void BSJCTViewNodePointTemplate_MouseClick(object sender, DuiMouseEventArgs e)
		{
			DSkinTreeViewNodeTemplate l_template = sender as DSkinTreeViewNodeTemplate;
			DSkinTreeViewNode templateNodes = l_template.Node;
			DSkinTreeView l_treeView = (DSkinTreeView)templateNodes.ParentNode;
			// Rows are matched by Text. Every non-matching row has its template (Item.Controls[0])
			// set to white and its label named "BordenLbl" hidden. The matching row gets the
			// border and the light blue background.
			foreach (DSkinTreeViewNode item in l_treeView.Nodes)
			{
				if (templateNodes.Text == item.Text)
				{
					BordenLbl.Visible = true;
					BackColor = Color.FromArgb(244, 248, 255);
				}
				else
				{
					item.Item.Controls[0].BackColor = Color.White;
					DSkinTreeViewNodeTemplate template = (DSkinTreeViewNodeTemplate)item.Item.Controls[0];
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
	}

}
