/*
 * Draws a selectable tree row with a dot, a short vertical connector, a label and a 2-pixel blue
 * bar that stays hidden until the row is clicked. A click walks every node from the tree's root
 * and resets each leaf row's template to a white background with its "BordenLbl" label hidden. It
 * then shows this row's own bar and tints its background. The reset finds bars by the control name
 * "BordenLbl", which the other row templates here also use.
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
    public class TViewNodePFDTemplate : DSkinTreeViewNodeTemplate
    {
        private DSkin.DirectUI.DuiPictureBox NormalPictureBoxBtn;
        private DSkin.DirectUI.DuiPictureBox NormalLinePictureBox;
        private DSkin.DirectUI.DuiLabel BordenLbl;
        private DSkin.DirectUI.DuiLabel NormalLbl;

        public TViewNodePFDTemplate()
        {
            InitializeComponent();
        }

        public TViewNodePFDTemplate(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.NormalPictureBoxBtn = new DSkin.DirectUI.DuiPictureBox();
            this.NormalLinePictureBox = new DSkin.DirectUI.DuiPictureBox();
            this.NormalLbl = new DSkin.DirectUI.DuiLabel();
            this.BordenLbl = new DSkin.DirectUI.DuiLabel();            
            // 
            // NormalPictureBoxBtn
            // 
            this.NormalPictureBoxBtn.AutoSize = false;
            this.NormalPictureBoxBtn.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.NormalPictureBoxBtn.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.NormalBtn;
            this.NormalPictureBoxBtn.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.NormalBtn};
            this.NormalPictureBoxBtn.Location = new System.Drawing.Point(61, 15);
            this.NormalPictureBoxBtn.Name = "NormalPictureBoxBtn";
            this.NormalPictureBoxBtn.Size = new System.Drawing.Size(10, 10);
            this.NormalPictureBoxBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // NormalLinePictureBox
            // 
            this.NormalLinePictureBox.AutoSize = false;
            this.NormalLinePictureBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.NormalLinePictureBox.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine;
            this.NormalLinePictureBox.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine};
            this.NormalLinePictureBox.Location = new System.Drawing.Point(66, 0);
            this.NormalLinePictureBox.Name = "NormalLinePictureBox";
            this.NormalLinePictureBox.Size = new System.Drawing.Size(1, 15);
            this.NormalLinePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // NormalLbl
            // 
            this.NormalLbl.AutoSize = true;
            this.NormalLbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.NormalLbl.DesignModeCanResize = false;
            this.NormalLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.NormalLbl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.NormalLbl.Location = new System.Drawing.Point(87, 9);
            this.NormalLbl.Name = "NormalLbl";
            this.NormalLbl.Size = new System.Drawing.Size(87, 21);            
            this.NormalLbl.Text = "条例总则";
            // 
            // BordenLbl
            // 
            this.BordenLbl.AutoSize = true;
            this.BordenLbl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(146)))), ((int)(((byte)(245)))));
            this.BordenLbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BordenLbl.DesignModeCanResize = false;
            this.BordenLbl.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BordenLbl.Location = new System.Drawing.Point(0, 0);
            this.BordenLbl.Name = "BordenLbl";
            this.BordenLbl.Size = new System.Drawing.Size(2, 27);
            // 
            // TViewNodePFDTemplate
            // 
            this.AutoOffset = false;
            this.Controls.Add(this.NormalPictureBoxBtn);
            this.Controls.Add(this.NormalLinePictureBox);
            this.Controls.Add(this.NormalLbl);
            this.Controls.Add(this.BordenLbl);
            this.Size = new System.Drawing.Size(215, 27);
            this.MouseClick += new EventHandler<DuiMouseEventArgs>(TViewNodePFDTemplate_MouseClick);
            this.Load += new EventHandler(TViewNodePFDTemplate_Load);
        }

        private void TViewNodePFDTemplate_Load(object sender, EventArgs e)
        {
            NormalLbl.Text = Node.Text;
            NormalLbl.ToolTip = Node.Name;
            BordenLbl.Visible = false;
        }

        private void TViewNodePFDTemplate_MouseClick(object sender, DuiMouseEventArgs e)
        {
            DSkinTreeViewNodeTemplate SheetBtn = sender as DSkinTreeViewNodeTemplate;
            DSkinTreeView Tree = SheetBtn.Node.TreeView;
            foreach (DSkinTreeViewNode item in Tree.Nodes)

            {
                InitTreeView(item);
            }
            // The highlight comes after the reset, because the reset hides every leaf's bar,
            // including this row's own.
            BordenLbl.Visible = true;
            BackColor = Color.FromArgb(244, 248, 255);
        }

        private void InitTreeView(DSkinTreeViewNode node)
        {
            // Only leaves are reset, so a parent row keeps whatever background it already has.
            if (node.Nodes.Count > 0)
            {
                foreach (DSkinTreeViewNode n in node.Nodes)
                {
                    InitTreeView(n);
                }
            }
            else
            {
                // This assumes the first control in each node's item is its template; the cast
                // below throws if it is some other control.
                node.Item.Controls[0].BackColor = Color.White;
                DSkinTreeViewNodeTemplate nodeControl = (DSkinTreeViewNodeTemplate)node.Item.Controls[0];
                foreach (var control in nodeControl.Controls)
                {
                    var BordenLbState = control as DuiLabel;
                    // Only a DuiLabel whose Name is exactly "BordenLbl" is hidden; every other
                    // child control is left as it is.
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
    }
}
