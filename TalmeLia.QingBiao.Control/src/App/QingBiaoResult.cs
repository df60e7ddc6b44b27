/*
 * Hosts two result panels in a borderless dialog and switches between them with two picture-box
 * tabs. Both constructors create a QBResultBSJCNew and a QBResultKZJBJ up front, docked to fill,
 * and store the caller's options. The Load handler then copies those options into the panels and
 * calls InitStyle, so public fields changed after construction but before the form loads still
 * take effect. InitStyle empties the lower panel, resets both tab images, and adds back only the
 * panel for the requested page along with its highlighted image, so the same two panel instances
 * are reused on every switch.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoHelper;
using static Alvorio.QB.QingBiaoCommon.MyEnum;

namespace TalmeLia.QingBiao.Control.App
{
    public class QingBiaoResult : DSkin.Forms.DSkinForm
    {
        /// <summary>
        /// Handed to the 报审检查 panel's resultFrom at load; the parameterized constructor defaults it
        /// to 1.
        /// </summary>
        public int _bajcResultFrom;
        /// <summary>
        /// 父菜单 
        /// </summary>
        public DSkin.Forms.DSkinForm _baseForm;
        /// <summary>
        /// 页面类型
        /// </summary>
        public FromPage _pageType;
        //业主清单
        public bool _IsYSQD = false;
        //XsdMsg
        public string _XsdMsg;

        /// <summary>
        /// 报审检查组件2
        /// </summary>
        private Component.QBResultBSJCNew qbResultBSJC;

        /// <summary>
        /// 控制价比价组件
        /// </summary>
        private Component.QBResultKZJBJ qbResultKZJBJ;

        private System.ComponentModel.IContainer components = null;
        private DSkin.Controls.DSkinPanel QBResultTabPan;
        private DSkin.Controls.DSkinPanel QBResultUnderPel;
        private DSkin.Controls.DSkinPictureBox KZJBJPictureBoxBtn;
        private DSkin.Controls.DSkinPictureBox BSJCPictureBoxBtn;
        private DSkin.Controls.DSkinLabel lblSplit;
        private DSkin.Controls.DSkinLabel lblClose;
        private DSkin.Controls.DSkinLabel lblTopBorder;

        /// <summary>
        /// 构造
        /// </summary>
        public QingBiaoResult()
        {
            // The panels are built before InitializeComponent so they exist when Load runs; this
            // constructor leaves the page type and options at their defaults.
            qbResultBSJC = new Component.QBResultBSJCNew();
            qbResultBSJC.Dock = DockStyle.Fill;
            qbResultKZJBJ = new Component.QBResultKZJBJ();
            qbResultKZJBJ.Dock = DockStyle.Fill;
            InitializeComponent();
        }

        /// <summary>
        /// 加载
        /// </summary>
        public QingBiaoResult(FromPage pageType, DSkin.Forms.DSkinForm baseForm, bool IsYSQD, string XsdMsg, int bajcResultFrom = 1)
        {
            qbResultBSJC = new Component.QBResultBSJCNew();
            qbResultBSJC.Dock = DockStyle.Fill;
            qbResultKZJBJ = new Component.QBResultKZJBJ();
            qbResultKZJBJ.Dock = DockStyle.Fill;
            _pageType = pageType;
            _baseForm = baseForm;

            _bajcResultFrom = bajcResultFrom;


            _IsYSQD = IsYSQD;
            _XsdMsg = XsdMsg;
            InitializeComponent();
        }

        private void QingBiaoResult_Load(object sender, EventArgs e)
        {
            // Options reach the panels here rather than in the constructor, so the values in the
            // fields at load time are the ones used.
            qbResultBSJC.resultFrom = _bajcResultFrom;
            qbResultBSJC.IsYSQD = _IsYSQD;
            qbResultBSJC.XsdMsg = _XsdMsg;
            // Only the 控制价比价 panel gets the parent form; the 报审检查 panel gets the other three
            // options.
            qbResultKZJBJ.baseForm = _baseForm;
            InitStyle(_pageType);
        }

        /// <summary>
        /// 界面初始化
        /// </summary>
        /// <param name="pageType"></param>
        private void InitStyle(FromPage pageType)
        {
            // Clear removes the current panel without disposing it, so the kept instances can be
            // added again on a later switch and keep their state.
            QBResultUnderPel.Controls.Clear();
            BSJCPictureBoxBtn.Image = TalmeLia.QingBiao.Control.Properties.Resources.BSJCBtn;
            KZJBJPictureBoxBtn.Image = TalmeLia.QingBiao.Control.Properties.Resources.KZJBJBtn;
            // Any page type other than the two handled cases leaves the lower panel empty and both
            // tabs unselected.
            switch (pageType)
            {
                case FromPage.报审检查:
                    QBResultUnderPel.Controls.Add(qbResultBSJC);
                    BSJCPictureBoxBtn.Image = TalmeLia.QingBiao.Control.Properties.Resources.BSJCHonerBtn;
                    break;
                case FromPage.控制价比价:
                    // Gives the panel a reference back to this dialog; it is set again on each
                    // switch to this page.
                    qbResultKZJBJ.ResultForm = this;
                    QBResultUnderPel.Controls.Add(qbResultKZJBJ);
                    KZJBJPictureBoxBtn.Image = TalmeLia.QingBiao.Control.Properties.Resources.KZJBJHonerBtn;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 报审检查
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BSJCPictureBoxBtn_MouseClick(object sender, MouseEventArgs e)
        {
            // Only left clicks switch tabs, as in the other click handlers; other buttons do
            // nothing.
            if (e.Button == MouseButtons.Left)
            {
                InitStyle(FromPage.报审检查);
            }
            
        }

        /// <summary>
        /// 控制价比价
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void KZJBJPictureBoxBtn_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                InitStyle(FromPage.控制价比价);
            }
        }

        /// <summary>
        /// 质检报
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ZJBPictureBoxBtn_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // 投标评价 has no case in InitStyle, so this clears the lower panel and unhighlights
                // both tabs.
                InitStyle(FromPage.投标评价);
            }
        }

        //关闭
        private void lblClose_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                this.Close();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out the tab strip at y 47, a 1-pixel split line at the same height, the 1194 by 566
        /// content panel at y 105 and the close label. It also hooks up the Load and click
        /// handlers. Control names and texts are read from the shared string table.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QingBiaoResult));
            this.QBResultTabPan = new DSkin.Controls.DSkinPanel();
            this.KZJBJPictureBoxBtn = new DSkin.Controls.DSkinPictureBox();
            this.BSJCPictureBoxBtn = new DSkin.Controls.DSkinPictureBox();
            this.QBResultUnderPel = new DSkin.Controls.DSkinPanel();
            this.lblSplit = new DSkin.Controls.DSkinLabel();
            this.lblClose = new DSkin.Controls.DSkinLabel();
            this.lblTopBorder = new DSkin.Controls.DSkinLabel();
            this.QBResultTabPan.SuspendLayout();
            this.SuspendLayout();
            // 
            // QBResultTabPan
            // 
            this.QBResultTabPan.BackColor = System.Drawing.Color.FromArgb(244, 248, 255);
            this.QBResultTabPan.Controls.Add(this.KZJBJPictureBoxBtn);
            this.QBResultTabPan.Controls.Add(this.BSJCPictureBoxBtn);
            this.QBResultTabPan.ForeColor = System.Drawing.Color.Transparent;
            this.QBResultTabPan.Location = new System.Drawing.Point(0, 47);
            this.QBResultTabPan.Name = ResourceStrings.StringTable.GetString(8552);
            this.QBResultTabPan.RightBottom = (System.Drawing.Image)resources.GetObject(ResourceStrings.StringTable.GetString(8584));
            this.QBResultTabPan.Size = new System.Drawing.Size(1194, 61);
            this.QBResultTabPan.TabIndex = 1;
            // 
            // KZJBJPictureBoxBtn
            // 
            this.KZJBJPictureBoxBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJPictureBoxBtn.Image = TalmeLia.QingBiao.Control.Properties.Resources.KZJBJBtn;
            this.KZJBJPictureBoxBtn.Images = new System.Drawing.Image[] {
                TalmeLia.QingBiao.Control.Properties.Resources.KZJBJBtn};
            this.KZJBJPictureBoxBtn.Location = new System.Drawing.Point(200, 21);
            this.KZJBJPictureBoxBtn.Name = ResourceStrings.StringTable.GetString(8640);
            this.KZJBJPictureBoxBtn.Size = new System.Drawing.Size(175, 38);
            this.KZJBJPictureBoxBtn.TabIndex = 5;
            this.KZJBJPictureBoxBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.KZJBJPictureBoxBtn_MouseClick);
            // 
            // BSJCPictureBoxBtn
            // 
            this.BSJCPictureBoxBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.BSJCPictureBoxBtn.Image = TalmeLia.QingBiao.Control.Properties.Resources.BSJCBtn;
            this.BSJCPictureBoxBtn.Images = new System.Drawing.Image[] {
                TalmeLia.QingBiao.Control.Properties.Resources.BSJCBtn};
            this.BSJCPictureBoxBtn.Location = new System.Drawing.Point(19, 21);
            this.BSJCPictureBoxBtn.Name = ResourceStrings.StringTable.GetString(8680);
            this.BSJCPictureBoxBtn.Size = new System.Drawing.Size(175, 38);
            this.BSJCPictureBoxBtn.TabIndex = 4;
            this.BSJCPictureBoxBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.BSJCPictureBoxBtn_MouseClick);
            // 
            // QBResultUnderPel
            // 
            this.QBResultUnderPel.BackColor = System.Drawing.Color.Transparent;
            this.QBResultUnderPel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.QBResultUnderPel.Location = new System.Drawing.Point(0, 105);
            this.QBResultUnderPel.Name = ResourceStrings.StringTable.GetString(8718);
            this.QBResultUnderPel.RightBottom = (System.Drawing.Image)resources.GetObject(ResourceStrings.StringTable.GetString(8754));
            this.QBResultUnderPel.Size = new System.Drawing.Size(1194, 566);
            this.QBResultUnderPel.TabIndex = 2;
            this.QBResultUnderPel.Text = ResourceStrings.StringTable.GetString(8814);
            // 
            // lblSplit
            // 
            this.lblSplit.BackColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.lblSplit.Location = new System.Drawing.Point(13, 47);
            this.lblSplit.Margin = new System.Windows.Forms.Padding(0);
            this.lblSplit.Name = ResourceStrings.StringTable.GetString(8840);
            this.lblSplit.Size = new System.Drawing.Size(1170, 1);
            this.lblSplit.TabIndex = 75;
            // 
            // lblClose
            // 
            this.lblClose.BackgroundImage = TalmeLia.QingBiao.Control.Properties.Resources.confimDialogClose;
            this.lblClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblClose.Location = new System.Drawing.Point(1165, 16);
            this.lblClose.Name = ResourceStrings.StringTable.GetString(8860);
            this.lblClose.Size = new System.Drawing.Size(14, 14);
            this.lblClose.TabIndex = 76;
            this.lblClose.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblClose_MouseClick);
            // 
            // lblTopBorder
            // 
            this.lblTopBorder.BackColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.lblTopBorder.Location = new System.Drawing.Point(0, 0);
            this.lblTopBorder.Margin = new System.Windows.Forms.Padding(0);
            this.lblTopBorder.Name = ResourceStrings.StringTable.GetString(8880);
            this.lblTopBorder.Size = new System.Drawing.Size(1196, 3);
            this.lblTopBorder.TabIndex = 77;
            // 
            // QingBiaoResult
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.CanResize = false;
            this.CaptionColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.CaptionFont = new System.Drawing.Font(ResourceStrings.StringTable.GetString(8908), 15F, System.Drawing.FontStyle.Bold);
            this.ClientSize = new System.Drawing.Size(1196, 673);
            this.Controls.Add(this.lblTopBorder);
            this.Controls.Add(this.lblClose);
            this.Controls.Add(this.lblSplit);
            this.Controls.Add(this.QBResultUnderPel);
            this.Controls.Add(this.QBResultTabPan);
            this.DoubleClickMaximized = false;
            this.DrawIcon = false;
            this.EnableAnimation = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = ResourceStrings.StringTable.GetString(8920);
            this.ShadowColor = System.Drawing.Color.FromArgb(226, 231, 238);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ShowShadow = true;
            this.ShowSystemButtons = false;
            this.Text = ResourceStrings.StringTable.GetString(8952);
            this.Load += new System.EventHandler(this.QingBiaoResult_Load);
            this.QBResultTabPan.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
