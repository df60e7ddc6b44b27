/*
 * A fixed-size, shadowed dialog with no system buttons that shows a check-result control. When it
 * loads, it picks its caption from the project's type code. It then puts a new checkResult
 * control, with isFormat set to true and the caller's file paths, into the result panel. Clicking
 * the close label with the left button closes the dialog.
 */
using DSkin.Forms;
using Alvorio.QB.QingBiaoModel;
using RalreMex.AnBiaoOptimization.CheckControl;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RalreMex.AnBiaoOptimization
{
    public class frmCheckNew : DSkinForm
    {
        private DSkinForm _parentForm;
        private System.ComponentModel.IContainer components = null;
        private DSkin.Controls.DSkinLabel lblSplit;
        private DSkin.Controls.DSkinLabel lblClose;
        private DSkin.Controls.DSkinToolTip dSkinToolTip;
        private DSkin.Controls.DSkinPanel panelResult;

        public frmCheckNew(DSkinForm parentForm)
        {
            InitializeComponent();
            _parentForm = parentForm;
        }

        /// <summary>
        /// This is read only during Load, so set it after construction and before the form is
        /// shown.
        /// </summary>
        public string[] filePath { get; set; }

        private void frmCheckNew_Load(object sender, EventArgs e)
        {
            // Any code other than 1, 7, 8 or 9 goes to the default, which adds the project's area
            // name to the end of the title.
            switch (GlobalQingBiao.gPro.ABTypeCode)
            {
                case "1":
                    this.Text = "安徽省建筑工程（安装）电子招标文件文字格式及错漏检测表";
                    break;
                case "8":
                    this.Text = "建筑工程（土建）电子标底格式及错漏检测表";
                    break;
                case "9":
                    this.Text = "建筑工程（安装）电子标底格式及错漏检测表";
                    break;
                case "7":
                    this.Text = "建筑工程电子投标文件文字格式及错漏检测表";
                    break;
                default:
                    this.Text = "安徽省市政工程电子招标文件文字格式及错漏检测表" + GlobalQingBiao.gPro.AreaName;
                    break;
            }

            // Clearing first leaves the new checkResult as the panel's only child.
            panelResult.Controls.Clear();
            var checkResult = new RalreMex.AnBiaoOptimization.CheckControl.checkResult();
            checkResult.isFormat = true;
            checkResult.filePath = filePath;
            panelResult.Controls.Add(checkResult);
        }

        private void lblClose_MouseClick(object sender, MouseEventArgs e)
        {
            // Right and middle clicks are ignored.
            if (e.Button != MouseButtons.Left) return;
            this.Close();
        }

        protected override void Dispose(bool disposing)
        {
            // The tooltip was created inside components, so disposing components releases it as
            // well.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmCheckNew));
            this.lblSplit = new DSkin.Controls.DSkinLabel();
            this.lblClose = new DSkin.Controls.DSkinLabel();
            this.dSkinToolTip = new DSkin.Controls.DSkinToolTip(this.components);
            this.panelResult = new DSkin.Controls.DSkinPanel();
            this.SuspendLayout();
            // 
            // lblSplit
            // 
            this.lblSplit.BackColor = System.Drawing.Color.FromArgb(223, 231, 234);
            this.lblSplit.Location = new System.Drawing.Point(17, 55);
            this.lblSplit.Margin = new System.Windows.Forms.Padding(0);
            this.lblSplit.Name = "lblSplit";
            this.lblSplit.Size = new System.Drawing.Size(890, 1);
            this.lblSplit.TabIndex = 73;
            // 
            // lblClose
            // 
            this.lblClose.BackgroundImage = RalreMex.AnBiaoOptimization.Properties.Resources.confimDialogClose;
            this.lblClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblClose.Location = new System.Drawing.Point(892, 23);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new System.Drawing.Size(14, 14);
            this.lblClose.TabIndex = 72;
            this.lblClose.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblClose_MouseClick);
            // 
            // dSkinToolTip
            // 
            this.dSkinToolTip.AutoPopDelay = 5000;
            this.dSkinToolTip.InitialDelay = 500;
            this.dSkinToolTip.OwnerDraw = true;
            this.dSkinToolTip.ReshowDelay = 800;
            this.dSkinToolTip.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // panelResult
            // 
            this.panelResult.BackColor = System.Drawing.Color.Transparent;
            this.panelResult.Location = new System.Drawing.Point(0, 56);
            this.panelResult.Name = "panelResult";
            this.panelResult.RightBottom = ((System.Drawing.Image)(resources.GetObject("panelResult.RightBottom")));
            this.panelResult.Size = new System.Drawing.Size(930, 644);
            this.panelResult.TabIndex = 74;
            this.panelResult.Text = "panelResult";
            // 
            // frmCheckNew
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.CanResize = false;
            this.CaptionColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.CaptionFont = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Bold);
            this.CaptionOffset = new System.Drawing.Point(12, 12);
            this.ClientSize = new System.Drawing.Size(930, 700);
            this.Controls.Add(this.panelResult);
            this.Controls.Add(this.lblSplit);
            this.Controls.Add(this.lblClose);
            this.DoubleClickMaximized = false;
            this.DrawIcon = false;
            this.EnableAnimation = false;
            this.ForeColor = System.Drawing.Color.FromArgb(63, 150, 252);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "frmCheckNew";
            this.ShadowColor = System.Drawing.Color.Gray;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ShowShadow = true;
            this.ShowSystemButtons = false;
            this.Text = "frmCheckNew";
            this.Load += new System.EventHandler(this.frmCheckNew_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
