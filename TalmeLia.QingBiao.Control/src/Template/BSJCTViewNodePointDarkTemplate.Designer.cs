using System;
using System.Drawing;

namespace TalmeLia.QingBiao.Control.Template
{
    public class BSJCTViewNodePointDarkTemplate : DSkin.Controls.DSkinTreeViewNodeTemplate
    {
        #region DirectUI 代码
        private DSkin.DirectUI.DuiPictureBox NormalPictureBoxBtn;
        private DSkin.DirectUI.DuiPictureBox NormalLinePictureBox;
        private DSkin.DirectUI.DuiPictureBox DownLinePBox;
        private DSkin.DirectUI.DuiLabel BordenLbl;
        private DSkin.DirectUI.DuiLabel NormalLbl;

        #endregion

        #region Component Designer generated code

        public BSJCTViewNodePointDarkTemplate()
        {
            InitializeComponent();
        }

        public BSJCTViewNodePointDarkTemplate(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
            InitializeComponent();
        }

        /// <summary> 
        /// Designer support — do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.NormalPictureBoxBtn = new DSkin.DirectUI.DuiPictureBox();
            this.NormalLinePictureBox = new DSkin.DirectUI.DuiPictureBox();
            this.NormalLbl = new DSkin.DirectUI.DuiLabel();
            this.DownLinePBox = new DSkin.DirectUI.DuiPictureBox();
            this.BordenLbl = new DSkin.DirectUI.DuiLabel();
            this.NormalPictureBoxBtn.AutoSize = false;
            this.NormalPictureBoxBtn.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.NormalPictureBoxBtn.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.NormalBtn;
            this.NormalPictureBoxBtn.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.NormalBtn};
            this.NormalPictureBoxBtn.Location = new System.Drawing.Point(16, 14);
            this.NormalPictureBoxBtn.Name = "NormalPictureBoxBtn";
            this.NormalPictureBoxBtn.Size = new System.Drawing.Size(10, 10);
            this.NormalPictureBoxBtn.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.NormalLinePictureBox.AutoSize = false;
            this.NormalLinePictureBox.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.NormalLinePictureBox.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine;
            this.NormalLinePictureBox.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine};
            this.NormalLinePictureBox.Location = new System.Drawing.Point(21, 0);
            this.NormalLinePictureBox.Name = "NormalLinePictureBox";
            this.NormalLinePictureBox.Size = new System.Drawing.Size(1, 14);
            this.NormalLinePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.NormalLbl.AutoSize = true;
            this.NormalLbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.NormalLbl.DesignModeCanResize = false;
            this.NormalLbl.Font = new System.Drawing.Font("Microsoft YaHei", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.NormalLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.NormalLbl.Location = new System.Drawing.Point(39, 9);
            this.NormalLbl.Name = "NormalLbl";
            this.NormalLbl.Size = new System.Drawing.Size(87, 21);
            this.NormalLbl.Text = "单位基本信息";
            this.DownLinePBox.AutoSize = false;
            this.DownLinePBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine;
            this.DownLinePBox.Font = new System.Drawing.Font("Microsoft YaHei", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.DownLinePBox.Images = null;
            this.DownLinePBox.Location = new System.Drawing.Point(21, 25);
            this.DownLinePBox.Name = "DownLinePBox";
            this.DownLinePBox.Size = new System.Drawing.Size(1, 14);
            this.DownLinePBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            this.BordenLbl.AutoSize = true;
            this.BordenLbl.BackColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.BordenLbl.DesignModeCanResize = false;
            this.BordenLbl.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BordenLbl.Location = new System.Drawing.Point(0, 0);
            this.BordenLbl.Name = "BordenLbl";
            this.BordenLbl.Size = new System.Drawing.Size(2, 39);
            this.BordenLbl.Visible = false;

            AutoOffset = false;
            this.Controls.Add(this.NormalPictureBoxBtn);
            this.Controls.Add(this.NormalLinePictureBox);
            this.Controls.Add(this.NormalLbl);
            this.Controls.Add(this.DownLinePBox);
            this.Controls.Add(this.BordenLbl);
            this.Size = new System.Drawing.Size(195, 39);
            this.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(BSJCTViewNodePointTemplate_MouseClick);
            this.Load += new System.EventHandler(this.TreeChildNormalViewNodeTemplate_Load);

        }

        private void TreeChildNormalViewNodeTemplate_Load(object sender, EventArgs e)
        {
            this.NormalLbl.Text = Node.Text;
            if (Node.Text == "标段预算信息" || Node.Text == "子标段封面信息")
            {
                DownLinePBox.Visible = false;
            }
        }

        #endregion

        private void BSJCTViewNodePointTemplate_MouseClick(object sender, DSkin.DirectUI.DuiMouseEventArgs e)
        {
            DSkin.Controls.DSkinTreeViewNodeTemplate viewNode = sender as DSkin.Controls.DSkinTreeViewNodeTemplate;
            DSkin.Controls.DSkinTreeViewNode nowTreeViewNode = viewNode.Node;
            DSkin.Controls.DSkinTreeViewNode nowParentViewNode = nowTreeViewNode.ParentNode as DSkin.Controls.DSkinTreeViewNode;
            DSkin.Controls.DSkinTreeView skinTreeView = nowParentViewNode.ParentNode as DSkin.Controls.DSkinTreeView;
            foreach (DSkin.Controls.DSkinTreeViewNode r0 in skinTreeView.Nodes)
                foreach (DSkin.Controls.DSkinTreeViewNode r1 in r0.Nodes)
                {
                    if (nowTreeViewNode.Text != r1.Text)
                    {
                        r1.Item.Controls[0].BackColor = Color.White;
                        DSkin.Controls.DSkinTreeViewNodeTemplate template = r1.Item.Controls[0] as DSkin.Controls.DSkinTreeViewNodeTemplate;
                        foreach (var k in template.Controls)
                        {
                            if (!(k is DSkin.DirectUI.DuiLabel)) continue;
                            DSkin.DirectUI.DuiLabel lbl = k as DSkin.DirectUI.DuiLabel;
                            if (lbl.Name != "BordenLbl") continue;
                            lbl.Visible = false;
                        }
                    }
                    else
                    {
                        BordenLbl.Visible = true;
                        this.BackColor = Color.FromArgb(244, 248, 255);
                    }
                }


        }

    }
}
