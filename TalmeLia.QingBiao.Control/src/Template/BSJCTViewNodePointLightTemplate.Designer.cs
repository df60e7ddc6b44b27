using System;
using DSkin.DirectUI;
using DSkin.Controls;
using System.Windows.Forms;
using System.Drawing;
using TalmeLia.QingBiao.Control.Properties;
namespace TalmeLia.QingBiao.Control.Template
{
    public class BSJCTViewNodePointLightTemplate : DSkinTreeViewNodeTemplate
    {

        private DuiPictureBox NormalPictureBoxBtn;
        private DuiPictureBox NormalLinePictureBox;
        private DuiPictureBox DownLinePBox;
        private DuiLabel BordenLbl;
        private DuiLabel NormalLbl;
        /// <summary>
        ///组件设计声明
        /// </summary>
        public BSJCTViewNodePointLightTemplate()
        {
            InitializeComponent();
        }
        public BSJCTViewNodePointLightTemplate(System.ComponentModel.IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.NormalPictureBoxBtn = new DSkin.DirectUI.DuiPictureBox();
            this.NormalLinePictureBox = new DSkin.DirectUI.DuiPictureBox();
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
            this.NormalPictureBoxBtn.Location = new System.Drawing.Point(16, 14);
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
            this.NormalLinePictureBox.Location = new System.Drawing.Point(21, 0);
            this.NormalLinePictureBox.Name = "NormalLinePictureBox";
            this.NormalLinePictureBox.Size = new System.Drawing.Size(1, 14);
            this.NormalLinePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // NormalLbl
            // 
            this.NormalLbl.AutoSize = true;
            this.NormalLbl.Cursor = System.Windows.Forms.Cursors.Hand;
            this.NormalLbl.DesignModeCanResize = false;
            this.NormalLbl.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.NormalLbl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(51)))), ((int)(((byte)(51)))));
            this.NormalLbl.Location = new System.Drawing.Point(39, 9);
            this.NormalLbl.Name = "NormalLbl";
            this.NormalLbl.Size = new System.Drawing.Size(87, 21);
            this.NormalLbl.Text = "正常节点状态";
            // 
            // DownLinePBox
            // 
            this.DownLinePBox.AutoSize = false;
            this.DownLinePBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.VerticalLine;
            this.DownLinePBox.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.DownLinePBox.Images = null;
            this.DownLinePBox.Location = new System.Drawing.Point(21, 25);
            this.DownLinePBox.Name = "DownLinePBox";
            this.DownLinePBox.Size = new System.Drawing.Size(1, 14);
            this.DownLinePBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Normal;
            // 
            // BordenLbl
            // 
            this.BordenLbl.AutoSize = true;
            this.BordenLbl.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(146)))), ((int)(((byte)(245)))));
            this.BordenLbl.DesignModeCanResize = false;
            this.BordenLbl.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BordenLbl.Location = new System.Drawing.Point(0, 0);
            this.BordenLbl.Name = "BordenLbl";
            this.BordenLbl.Size = new System.Drawing.Size(2, 39);
            // 
            // BSJCTViewNodePointLightTemplate
            // 
            this.AutoOffset = false;
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(255)))));
            this.Controls.Add(this.NormalPictureBoxBtn);
            this.Controls.Add(this.NormalLinePictureBox);
            this.Controls.Add(this.NormalLbl);
            this.Controls.Add(this.DownLinePBox);
            this.Controls.Add(this.BordenLbl);
            this.Size = new System.Drawing.Size(195, 39);
            this.MouseClick += new System.EventHandler<DSkin.DirectUI.DuiMouseEventArgs>(this.BSJCTViewNodePointTemplate_MouseClick);
            this.Load += new System.EventHandler(this.TreeChildNormalViewNodeTemplate_Load);


        }
        #endregion
        /// <summary>
        /// 加载事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TreeChildNormalViewNodeTemplate_Load(object sender, EventArgs e)
        {
            this.NormalLbl.Text = this.Node.Text;
            if (this.Node.Text == "1")
            {
                this.DownLinePBox.Visible = false;
            }
        }

        /// <summary>
        /// 点击事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BSJCTViewNodePointTemplate_MouseClick(object sender, DuiMouseEventArgs e)
        {
            DSkinTreeViewNodeTemplate t = sender as DSkinTreeViewNodeTemplate;
            DSkinTreeViewNode itemp = t.Node as DSkinTreeViewNode;
            DSkinTreeViewNode itempParentNode = itemp.ParentNode as DSkinTreeViewNode;
            DSkinTreeView View = itempParentNode.ParentNode as DSkinTreeView;

            foreach (DSkinTreeViewNode item in View.Nodes)
            {
                foreach (DSkinTreeViewNode ii in item.Nodes)
                {
                    if (itemp.Text == ii.Text)
                    {
                        this.BordenLbl.Visible = true;
                        this.BackColor = Color.FromArgb((int)(((byte)(244))), (int)(((byte)(248))), (int)(((byte)(255))));
                    }
                    else
                    {
                        ii.Item.Controls[0].BackColor = Color.White;
                        DSkinTreeViewNodeTemplate treetemplate = ii.Item.Controls[0] as DSkinTreeViewNodeTemplate;
                        foreach (var err in treetemplate.Controls)
                        {
                            DuiLabel errlabel = err as DuiLabel;
                            if (errlabel != null && errlabel.Name == "BordenLbl")
                            {
                                errlabel.Visible = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
