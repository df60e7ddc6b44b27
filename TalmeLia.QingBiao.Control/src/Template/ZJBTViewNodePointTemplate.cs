/*
 * Draws a selectable tree row with a dot, upper and lower connector lines, a label and a 2-pixel
 * blue bar. Clicking the row resets every leaf row under the node's parent to white with its
 * "BordenLbl" bar hidden. It then shows this row's bar and tints its background. On load, the row
 * whose text equals that of the parent's first child hides its upper line and starts out selected.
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
    public class ZJBTViewNodePointTemplate : DSkinTreeViewNodeTemplate
    {
        private DSkin.DirectUI.DuiLabel lbl;
        private DSkin.DirectUI.DuiPictureBox TreeViewPictureBoxBtn;
        private DSkin.DirectUI.DuiPictureBox DownLinePBox;
        private DSkin.DirectUI.DuiPictureBox UpLinePBox;
        private DSkin.DirectUI.DuiLabel BordenLbl;

        public ZJBTViewNodePointTemplate()
        {
            InitializeComponent();
        }

        public ZJBTViewNodePointTemplate(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.TreeViewPictureBoxBtn = new DSkin.DirectUI.DuiPictureBox();
            this.lbl = new DSkin.DirectUI.DuiLabel();
            this.DownLinePBox = new DSkin.DirectUI.DuiPictureBox();
            this.UpLinePBox = new DSkin.DirectUI.DuiPictureBox();
            this.BordenLbl = new DSkin.DirectUI.DuiLabel();
            // 
            // TreeViewPictureBoxBtn
            // 
            this.TreeViewPictureBoxBtn.AutoSize = false;
            this.TreeViewPictureBoxBtn.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.NormalBtn;
            this.TreeViewPictureBoxBtn.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.TreeViewPictureBoxBtn.Images = null;
            this.TreeViewPictureBoxBtn.Location = new System.Drawing.Point(14, 11);
            this.TreeViewPictureBoxBtn.Name = "TreeViewPictureBoxBtn";
            this.TreeViewPictureBoxBtn.Size = new System.Drawing.Size(10, 10);
            this.TreeViewPictureBoxBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // lbl
            // 
            this.lbl.AutoSize = true;
            this.lbl.DesignModeCanResize = false;
            this.lbl.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.lbl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.lbl.Location = new System.Drawing.Point(39, 5);
            this.lbl.Name = "lbl";
            this.lbl.Size = new System.Drawing.Size(99, 24);
            this.lbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lbl.Text = "直接条目";
            // 
            // DownLinePBox
            // 
            this.DownLinePBox.AutoSize = false;
            this.DownLinePBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine;
            this.DownLinePBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.DownLinePBox.Images = null;
            this.DownLinePBox.Location = new System.Drawing.Point(19, 21);
            this.DownLinePBox.Name = "DownLinePBox";
            this.DownLinePBox.Size = new System.Drawing.Size(1, 10);
            this.DownLinePBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // UpLinePBox
            // 
            this.UpLinePBox.AutoSize = false;
            this.UpLinePBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine;
            this.UpLinePBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.UpLinePBox.Images = null;
            this.UpLinePBox.Location = new System.Drawing.Point(19, 0);
            this.UpLinePBox.Name = "UpLinePBox";
            this.UpLinePBox.Size = new System.Drawing.Size(1, 12);
            this.UpLinePBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // BordenLbl
            // 
            this.BordenLbl.AutoSize = true;
            this.BordenLbl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(146)))), ((int)(((byte)(245)))));
            this.BordenLbl.DesignModeCanResize = false;
            this.BordenLbl.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BordenLbl.Location = new System.Drawing.Point(0, 0);
            this.BordenLbl.Name = "BordenLbl";
            this.BordenLbl.Size = new System.Drawing.Size(2, 30);
            // 
            // ZJBTViewNodePointTemplate
            // 
            this.Controls.Add(this.TreeViewPictureBoxBtn);
            this.Controls.Add(this.lbl);
            this.Controls.Add(this.DownLinePBox);
            this.Controls.Add(this.UpLinePBox);
            this.Controls.Add(this.BordenLbl);
            this.Size = new System.Drawing.Size(180, 30);
            this.MouseClick += new EventHandler<DuiMouseEventArgs>(ZJBTViewNodePointTemplate_MouseClick);
            this.Load += new EventHandler(ZJBTreeParentViewNodeTemplate_Load);
        }

        private void ZJBTViewNodePointTemplate_MouseClick(object sender, DuiMouseEventArgs e)
        {
            DSkinTreeViewNodeTemplate SheetBtn = sender as DSkinTreeViewNodeTemplate;
            // The parent node is cast to DSkinTreeView, so the reset covers only the rows under
            // that parent.
            DSkinTreeView Tree = (DSkinTreeView)SheetBtn.Node.ParentNode;
            foreach (DSkinTreeViewNode item in Tree.Nodes)

            {
                InitTreeView(item);
            }
            // This must come after the reset loop, which hides this row's bar too.
            BordenLbl.Visible = true;
            BackColor = Color.FromArgb(244, 248, 255);
        }

        private void InitTreeView(DSkinTreeViewNode node)
        {
            if (node.Nodes.Count > 0)
            {
                foreach (DSkinTreeViewNode n in node.Nodes)
                {
                    InitTreeView(n);
                }
            }
            else
            {
                node.Item.Controls[0].BackColor = Color.White;
                DSkinTreeViewNodeTemplate nodeControl = (DSkinTreeViewNodeTemplate)node.Item.Controls[0];
                foreach (var control in nodeControl.Controls)
                {
                    var BordenLbState = control as DuiLabel;
                    if (BordenLbState == null || BordenLbState.Name != "BordenLbl")
                    {
                    }
                    else
                    {
                        BordenLbState.Visible = false;
                    }
                }
            }
        }
        private void ZJBTreeParentViewNodeTemplate_Load(object sender, EventArgs e)
        {
            DSkinTreeViewNodeTemplate SheetBtn = sender as DSkinTreeViewNodeTemplate;
            DSkinTreeView Tree = (DSkinTreeView)SheetBtn.Node.ParentNode;

            lbl.Text = Node.Text;
            BordenLbl.Visible = false;
            // The first row is found by comparing text, not identity. For example, if the first
            // and third children are both named "直接条目", both hide their upper line and both start
            // highlighted.
            if (Node.Text == Tree.Nodes[0].Text)
            {
                UpLinePBox.Visible = false;
                BordenLbl.Visible = true;
                BackColor = Color.FromArgb(244, 248, 255);
            }
        }
    }
}
