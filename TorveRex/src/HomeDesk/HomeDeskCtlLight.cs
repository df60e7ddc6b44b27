/*
 * Shows a home-page panel with a welcome title carrying the version, a description that can come
 * from app settings, a logo, a picture, two buttons and an info icon whose hover reveals a small
 * tooltip panel. The host sets parentForm and tBContext after construction; Load reads tBContext,
 * and both button handlers cast parentForm to EpHomeBase. The buy button hands purchasing to the
 * host, while the try button builds an EpModule naming a form class in another assembly and passes
 * it to the host's DoItemClick. On every resize the content panel is widened and recentred.
 */
using AlvorioCtlDSkin.Controls;
using TorveRex.Bizlogic.global;
using TorveRex.Bizlogic;
using TorveRex.HomeDesk;
using TorveRex.Properties;
using ZaldaLio.Common;
using ZaldaLio.Common.BaseForm;
using ZaldaLio.Common.Entity;
using ZaldaLio.Common.Enum;
using System;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Common;
using DSkin.Controls;

namespace TorveRex.HomeDesk
{
    public class HomeDeskCtlLight : DSkinUserControl
    {
        /// <summary>
        /// Backing field for parentForm. If it is null, both button handlers throw
        /// NullReferenceException, and if it holds a form that is not an EpHomeBase, they throw
        /// InvalidCastException.
        /// </summary>
        private frmHomePro cr;
        private TBContext cs;
        private System.ComponentModel.IContainer components;
        private DSkinPanel pnlContent;
        private DSkinPictureBox picInfo;
        private BlueButton btnTry;
        private BlueButton btnBuy;
        private ContentLabel lbl1;
        private DSkinPictureBox picRight;
        private DSkinPictureBox pnlLogo;
        private DSkinPanel pnlToolTip;
        private ContentLabel contentLabel2;
        private ContentLabel lblDesc;
        private DSkinIcon dSkinIcon1;

        public frmHomePro parentForm
        {
            get { return cr; }
            set { cr = value; }
        }
        public TBContext tBContext { get => cs; set => cs = value; }

        public HomeDeskCtlLight()
        {
            InitializeComponent();
        }

        private void HomeDeskCtl_Load(object sender, EventArgs e)
        {
            // Runs on Load rather than in the constructor because tBContext is assigned after
            // construction; it must be set before the control loads.
            lbl1.Text = "欢迎使用大易标书制作工具主平台 v" + tBContext.GetTitle();

            // Overrides the designer's MiddleLeft so a multi-line description starts at the top of
            // the 130-pixel-high label.
            lblDesc.TextAlign = ContentAlignment.TopLeft;
            // An empty or missing HomeDescribe setting leaves the designer text in place.
            if (!string.IsNullOrEmpty(System.Configuration.ConfigurationManager.AppSettings["HomeDescribe"]))
            {
                lblDesc.Text = System.Configuration.ConfigurationManager.AppSettings["HomeDescribe"];
            }

        }

        private void HomeDeskCtlLight_SizeChanged(object sender, EventArgs e)
        {
            // 60% of this control's width, then clamped by pnlContent's MinimumSize (700 wide) and
            // MaximumSize (1000 wide): at 1000 wide this gives 600, raised to 700, so the left
            // edge lands at 150.
            pnlContent.Width = Convert.ToInt32(this.Width * 0.6);
            // Only X is recomputed so the panel stays horizontally centred; Y keeps its designer
            // value.
            pnlContent.Location=new Point((this.Width- pnlContent.Width)/2, pnlContent.Location.Y);
        }

        private void PicInfo_MouseEnter(object sender, EventArgs e)
        {
            // pnlToolTip sits just right of picInfo and is shown only while the pointer is over
            // the icon.
            pnlToolTip.Visible = true;
        }

        private void PicInfo_MouseLeave(object sender, EventArgs e)
        {
            pnlToolTip.Visible = false;
        }

        private void BtnBuy_Click(object sender, EventArgs e)
        {
           
                ((EpHomeBase)this.parentForm).ShowBuyVip("", "");  
        }


        /// <summary>
        /// All fields except IfVIP are fixed strings, so they must match the module that the host's
        /// DoItemClick is meant to open.
        /// </summary>
        private void BtnTry_Click(object sender, EventArgs e)
        {
            EpModule m = new EpModule();
            m.ModuleCode = "102731";
            m.AssemblyName_Form = "TorveRex.TenderDocument.dll";
            m.FullClassName_Form = "TorveRex.TenderDocument.FormOpenExpert";
            m.ModuleName = "专家抽取系统（开放端）";
            m.Target = FormTarget.none;
            // The VIP requirement follows the current project-check setting at click time, not a
            // fixed value.
            m.IfVIP = BasicDB.Instance.IfProjectCheckVip;
            ((EpHomeBase)this.parentForm).DoItemClick(m);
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
        /// Every child control goes inside pnlContent, so the resize handler moves them all
        /// together. Fonts are sized in pixels from the default font family, and layout stays
        /// suspended until all properties are set.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HomeDeskCtlLight));
            FontFamily fontFamily = SystemFonts.DefaultFont.FontFamily;
            this.pnlContent = new DSkinPanel();
            this.pnlToolTip = new DSkinPanel();
            this.contentLabel2 = new ContentLabel();
            this.dSkinIcon1 = new DSkinIcon();
            this.lblDesc = new ContentLabel();
            this.picInfo = new DSkinPictureBox();
            this.btnTry = new BlueButton();
            this.btnBuy = new BlueButton();
            this.lbl1 = new ContentLabel();
            this.picRight = new DSkinPictureBox();
            this.pnlLogo = new DSkinPictureBox();
            this.pnlContent.SuspendLayout();
            this.pnlToolTip.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlContent
            // 
            this.pnlContent.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.pnlContent.BackColor = Color.Transparent;
            this.pnlContent.Controls.Add(this.pnlToolTip);
            this.pnlContent.Controls.Add(this.lblDesc);
            this.pnlContent.Controls.Add(this.picInfo);
            this.pnlContent.Controls.Add(this.btnTry);
            this.pnlContent.Controls.Add(this.btnBuy);
            this.pnlContent.Controls.Add(this.lbl1);
            this.pnlContent.Controls.Add(this.picRight);
            this.pnlContent.Controls.Add(this.pnlLogo);
            this.pnlContent.Location = new Point(114, 146);
            this.pnlContent.MaximumSize = new Size(1000, 0);
            this.pnlContent.MinimumSize = new Size(700, 326);
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.RightBottom = (Image)resources.GetObject("pnlContent.RightBottom");
            this.pnlContent.Size = new Size(729, 326);
            this.pnlContent.TabIndex = 0;
            this.pnlContent.Text = "";
            // 
            // pnlToolTip
            // 
            this.pnlToolTip.BackColor = Color.Transparent;
            this.pnlToolTip.Controls.Add(this.contentLabel2);
            this.pnlToolTip.Controls.Add(this.dSkinIcon1);
            this.pnlToolTip.Location = new Point(190, 143);
            this.pnlToolTip.Name = "pnlToolTip";
            this.pnlToolTip.RightBottom = (Image)resources.GetObject("pnlToolTip.RightBottom");
            this.pnlToolTip.Size = new Size(240, 24);
            this.pnlToolTip.TabIndex = 5;
            this.pnlToolTip.Text = "";
            this.pnlToolTip.Visible = false;
            // 
            // contentLabel2
            // 
            this.contentLabel2.AutoEllipsis = true;
            this.contentLabel2.AutoSize = false;
            this.contentLabel2.BackColor = Color.Black;
            this.contentLabel2.Dock = DockStyle.Right;
            this.contentLabel2.DuiBackgroundRender.Radius = 5;
            this.contentLabel2.DuiBackgroundRender.RenderBorders = true;
            this.contentLabel2.Font = new Font(fontFamily, 12F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.contentLabel2.ForeColor = Color.White;
            this.contentLabel2.Location = new Point(12, 0);
            this.contentLabel2.Margin = new Padding(0);
            this.contentLabel2.Name = "contentLabel2";
            this.contentLabel2.Size = new Size(228, 24);
            this.contentLabel2.TabIndex = 1;
            this.contentLabel2.Text = "";
            this.contentLabel2.TextAlign = ContentAlignment.MiddleCenter;
            this.contentLabel2.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // dSkinIcon1
            // 
            this.dSkinIcon1.Icon = FontAwesomeChars.icon_caret_left;
            this.dSkinIcon1.Location = new Point(2, 1);
            this.dSkinIcon1.Name = "dSkinIcon1";
            this.dSkinIcon1.Size = new Size(12, 24);
            this.dSkinIcon1.TabIndex = 2;
            this.dSkinIcon1.TextAlign = ContentAlignment.MiddleRight;
            // 
            // lblDesc
            // 
            this.lblDesc.AutoEllipsis = true;
            this.lblDesc.AutoSize = false;
            this.lblDesc.Font = new Font(fontFamily, 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.lblDesc.ForeColor = Color.FromArgb(92, 92, 92);
            this.lblDesc.Location = new Point(0, 193);
            this.lblDesc.Margin = new Padding(0);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new Size(431, 130);
            this.lblDesc.TabIndex = 4;
            this.lblDesc.Text = "";
            this.lblDesc.TextAlign = ContentAlignment.MiddleLeft;
            this.lblDesc.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // picInfo
            // 
            this.picInfo.Image = Properties.Resources.info;
            this.picInfo.Images = new Image[] { Properties.Resources.info };
            this.picInfo.Location = new Point(170, 144);
            this.picInfo.Name = "picInfo";
            this.picInfo.Size = new Size(22, 22);
            this.picInfo.SizeMode = PictureBoxSizeMode.Zoom;
            this.picInfo.TabIndex = 3;
            this.picInfo.Text = "";
            this.picInfo.MouseEnter += new EventHandler(this.PicInfo_MouseEnter);
            this.picInfo.MouseLeave += new EventHandler(this.PicInfo_MouseLeave);
            // 
            // btnTry
            // 
            this.btnTry.BaseColor = Color.FromArgb(46, 108, 249);
            this.btnTry.ButtonBorderWidth = 1;
            this.btnTry.Cursor = Cursors.Hand;
            this.btnTry.DialogResult = DialogResult.None;
            this.btnTry.DuiBackgroundRender.BorderColor = Color.FromArgb(46, 108, 249);
            this.btnTry.DuiBackgroundRender.Radius = 4;
            this.btnTry.DuiBackgroundRender.RenderBorders = true;
            this.btnTry.Font = new Font(fontFamily, 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.btnTry.ForeColor = Color.White;
            this.btnTry.HoverColor = Color.FromArgb(72, 128, 255);
            this.btnTry.HoverImage = null;
            this.btnTry.Location = new Point(103, 141);
            this.btnTry.Margin = new Padding(0);
            this.btnTry.Name = "btnTry";
            this.btnTry.NormalImage = null;
            this.btnTry.PressColor = Color.FromArgb(72, 128, 255);
            this.btnTry.PressedImage = null;
            this.btnTry.Radius = 4;
            this.btnTry.ShowButtonBorder = true;
            this.btnTry.Size = new Size(60, 32);
            this.btnTry.TabIndex = 0;
            this.btnTry.Text = "";
            this.btnTry.TextAlign = ContentAlignment.MiddleCenter;
            this.btnTry.TextInnerPadding = new Padding(13, 6, 13, 5);
            this.btnTry.TextPadding = 0;
            this.btnTry.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.btnTry.Click += new EventHandler(this.BtnTry_Click);
            // 
            // btnBuy
            // 
            this.btnBuy.BaseColor = Color.FromArgb(46, 108, 249);
            this.btnBuy.ButtonBorderWidth = 1;
            this.btnBuy.Cursor = Cursors.Hand;
            this.btnBuy.DialogResult = DialogResult.None;
            this.btnBuy.DuiBackgroundRender.BorderColor = Color.FromArgb(46, 108, 249);
            this.btnBuy.DuiBackgroundRender.Radius = 4;
            this.btnBuy.DuiBackgroundRender.RenderBorders = true;
            this.btnBuy.Font = new Font(fontFamily, 14F, FontStyle.Regular, GraphicsUnit.Pixel);
            this.btnBuy.ForeColor = Color.White;
            this.btnBuy.HoverColor = Color.FromArgb(72, 128, 255);
            this.btnBuy.HoverImage = null;
            this.btnBuy.Location = new Point(1, 141);
            this.btnBuy.Margin = new Padding(0);
            this.btnBuy.Name = "btnBuy";
            this.btnBuy.NormalImage = null;
            this.btnBuy.PressColor = Color.FromArgb(72, 128, 255);
            this.btnBuy.PressedImage = null;
            this.btnBuy.Radius = 4;
            this.btnBuy.ShowButtonBorder = true;
            this.btnBuy.Size = new Size(89, 32);
            this.btnBuy.TabIndex = 0;
            this.btnBuy.Text = "";
            this.btnBuy.TextAlign = ContentAlignment.MiddleCenter;
            this.btnBuy.TextInnerPadding = new Padding(13, 6, 13, 5);
            this.btnBuy.TextPadding = 0;
            this.btnBuy.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.btnBuy.Click += new EventHandler(this.BtnBuy_Click);
            // 
            // lbl1
            // 
            this.lbl1.AutoEllipsis = true;
            this.lbl1.AutoSize = false;
            this.lbl1.Font = new Font(fontFamily, 16F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.lbl1.ForeColor = Color.Black;
            this.lbl1.Location = new Point(0, 98);
            this.lbl1.Margin = new Padding(0);
            this.lbl1.Name = "lbl1";
            this.lbl1.Size = new Size(399, 22);
            this.lbl1.TabIndex = 2;
            this.lbl1.Text = "";
            this.lbl1.TextAlign = ContentAlignment.MiddleLeft;
            this.lbl1.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // picRight
            // 
            this.picRight.Anchor = AnchorStyles.Right;
            this.picRight.BackgroundImage = Properties.Resources.AlvorioHomeIcon;
            this.picRight.BackgroundImageLayout = ImageLayout.Zoom;
            this.picRight.Image = null;
            this.picRight.Images = null;
            this.picRight.Location = new Point(412, 20);
            this.picRight.Name = "picRight";
            this.picRight.Size = new Size(311, 306);
            this.picRight.TabIndex = 1;
            this.picRight.Text = "";
            // 
            // pnlLogo
            // 
            this.pnlLogo.BackgroundImage = Properties.Resources.AlvorioLogo;
            this.pnlLogo.BackgroundImageLayout = ImageLayout.Stretch;
            this.pnlLogo.Image = null;
            this.pnlLogo.Images = null;
            this.pnlLogo.Location = new Point(0, 17);
            this.pnlLogo.Name = "pnlLogo";
            this.pnlLogo.Size = new Size(142, 50);
            this.pnlLogo.TabIndex = 0;
            this.pnlLogo.Text = "";
            // 
            // HomeDeskCtlLight
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = Properties.Resources.HomeBackground;
            this.BackgroundImageLayout = ImageLayout.Stretch;
            this.Controls.Add(this.pnlContent);
            this.Name = "HomeDeskCtlLight";
            this.Size = new Size(1000, 636);
            this.Load += new EventHandler(this.HomeDeskCtl_Load);
            this.SizeChanged += new EventHandler(this.HomeDeskCtlLight_SizeChanged);
            this.pnlContent.ResumeLayout(false);
            this.pnlContent.PerformLayout();
            this.pnlToolTip.ResumeLayout(false);
            this.pnlToolTip.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
