using DSkin.Controls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalmeLia.QingBiao.Control.Component
{
    public partial class QBResultKZJBJ : DSkinUserControl
    {
        /// <summary>
        /// Builds nested tabs; the outer one swaps between the results view and the empty-state
        /// page.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QBResultKZJBJ));
            DSkin.Controls.BlendColor blendColor1 = new DSkin.Controls.BlendColor();
            this.BSJCLeftTabCtr = new DSkin.Controls.DSkinTabControl();
            this.KZJBJLeftTabPage = new DSkin.Controls.DSkinTabPage();
            this.KZJBJTreeVeiw = new DSkin.Controls.DSkinTreeView();
            this.KZJBJRightTabCtr = new DSkin.Controls.DSkinTabControl();
            this.KZJBJRightTabPage = new DSkin.Controls.DSkinTabPage();
            this.XFLValueLbl = new DSkin.Controls.DSkinLabel();
            this.KZJZJValueLbl = new DSkin.Controls.DSkinLabel();
            this.TBBJZJValueLbl = new DSkin.Controls.DSkinLabel();
            this.XFLLbl = new DSkin.Controls.DSkinLabel();
            this.KZJZJLbl = new DSkin.Controls.DSkinLabel();
            this.TBBJZJLbl = new DSkin.Controls.DSkinLabel();
            this.XFLPictureBox = new DSkin.Controls.DSkinPictureBox();
            this.KZJZJPictureBox = new DSkin.Controls.DSkinPictureBox();
            this.TBBJZJPictureBox = new DSkin.Controls.DSkinPictureBox();
            this.XFLBackPictureBox = new DSkin.Controls.DSkinPictureBox();
            this.KZJZJBackPictureBox = new DSkin.Controls.DSkinPictureBox();
            this.TBBJZJBackPictureBox = new DSkin.Controls.DSkinPictureBox();
            this.KZJBJTJDJGridTabPage = new DSkin.Controls.DSkinTabPage();
            this.xflTextBox = new DSkin.Controls.DSkinTextBox();
            this.symbolLbl = new DSkin.Controls.DSkinLabel();
            this.combSelectType = new DSkin.Controls.DSkinComboBox();
            this.combCompareType = new DSkin.Controls.DSkinComboBox();
            this.SearchBtn = new DSkin.Controls.DSkinButton();
            this.BFHTBJDDDYLbl = new DSkin.Controls.DSkinLabel();
            this.XFLValueBox = new DSkin.Controls.DSkinTextBox();
            this.XFLTBJDXYLbl = new DSkin.Controls.DSkinLabel();
            this.KZJBJTBJDGridList = new DSkin.Controls.DSkinGridList();
            this.KZJBJGradientBrush = new DSkin.Controls.DSkinLinearGradientBrush();
            this.KZJBJRCJGridTabPage = new DSkin.Controls.DSkinTabPage();
            this.XFLRCJDDYBtn = new DSkin.Controls.DSkinButton();
            this.XFLRCJDDYTBox = new DSkin.Controls.DSkinTextBox();
            this.BFHRCJDDYLbl = new DSkin.Controls.DSkinLabel();
            this.XFLRCJDDYLbl = new DSkin.Controls.DSkinLabel();
            this.KZJBJRCJGridList = new DSkin.Controls.DSkinGridList();
            this.XFLRCJDYBtn = new DSkin.Controls.DSkinButton();
            this.XFLRCJXYBtn = new DSkin.Controls.DSkinButton();
            this.XFLRCJDYTBox = new DSkin.Controls.DSkinTextBox();
            this.BFRCJHDYLbl = new DSkin.Controls.DSkinLabel();
            this.BFHRCJXYLbl = new DSkin.Controls.DSkinLabel();
            this.XFLRCJXYTBox = new DSkin.Controls.DSkinTextBox();
            this.XFLRCJDYLbl = new DSkin.Controls.DSkinLabel();
            this.XFLRCJXYLbl = new DSkin.Controls.DSkinLabel();
            this.KZJBJAllTabCtr = new DSkin.Controls.DSkinTabControl();
            this.KZJBJHDTabPage = new DSkin.Controls.DSkinTabPage();
            this.KZJBJNDTabPage = new DSkin.Controls.DSkinTabPage();
            this.ImportKzjPictureBoxBtn = new DSkin.Controls.DSkinPictureBox();
            this.dSkinLabel1 = new DSkin.Controls.DSkinLabel();
            this.NoDatePictureBox = new DSkin.Controls.DSkinPictureBox();
            this.BSJCLeftTabCtr.SuspendLayout();
            this.KZJBJLeftTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.KZJBJTreeVeiw)).BeginInit();
            this.KZJBJRightTabCtr.SuspendLayout();
            this.KZJBJRightTabPage.SuspendLayout();
            this.KZJBJTJDJGridTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.combSelectType.InnerListBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.combCompareType.InnerListBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.KZJBJTBJDGridList)).BeginInit();
            this.KZJBJRCJGridTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.KZJBJRCJGridList)).BeginInit();
            this.KZJBJAllTabCtr.SuspendLayout();
            this.KZJBJHDTabPage.SuspendLayout();
            this.KZJBJNDTabPage.SuspendLayout();
            this.SuspendLayout();
            // 
            // BSJCLeftTabCtr
            // 
            this.BSJCLeftTabCtr.BackColor = System.Drawing.Color.White;
            this.BSJCLeftTabCtr.BitmapCache = false;
            this.BSJCLeftTabCtr.Controls.Add(this.KZJBJLeftTabPage);
            this.BSJCLeftTabCtr.HoverBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.Transparent,
        System.Drawing.Color.FromArgb(100, 255, 255, 255)};
            this.BSJCLeftTabCtr.ItemBackgroundImage = null;
            this.BSJCLeftTabCtr.ItemBackgroundImageHover = null;
            this.BSJCLeftTabCtr.ItemBackgroundImageSelected = null;
            this.BSJCLeftTabCtr.Location = new System.Drawing.Point(3, 6);
            this.BSJCLeftTabCtr.Name = ResourceStrings.StringTable.Get(11366);
            this.BSJCLeftTabCtr.NormalBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(100, 128, 128, 128),
        System.Drawing.Color.FromArgb(100, 255, 255, 255)};
            this.BSJCLeftTabCtr.PageImagePosition = DSkin.Controls.ePageImagePosition.Left;
            this.BSJCLeftTabCtr.SelectedBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(100, 255, 255, 255),
        System.Drawing.Color.FromArgb(200, 255, 255, 255)};
            this.BSJCLeftTabCtr.Size = new System.Drawing.Size(227, 538);
            this.BSJCLeftTabCtr.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.BSJCLeftTabCtr.TabIndex = 2;
            this.BSJCLeftTabCtr.UpdownBtnArrowNormalColor = System.Drawing.Color.Black;
            this.BSJCLeftTabCtr.UpdownBtnArrowPressColor = System.Drawing.Color.Gray;
            this.BSJCLeftTabCtr.UpdownBtnBackColor = System.Drawing.Color.White;
            this.BSJCLeftTabCtr.UpdownBtnBorderColor = System.Drawing.Color.Black;
            // 
            // KZJBJLeftTabPage
            // 
            this.KZJBJLeftTabPage.BackColor = System.Drawing.Color.White;
            this.KZJBJLeftTabPage.Controls.Add(this.KZJBJTreeVeiw);
            this.KZJBJLeftTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.KZJBJLeftTabPage.Location = new System.Drawing.Point(0, 22);
            this.KZJBJLeftTabPage.Name = ResourceStrings.StringTable.Get(11398);
            this.KZJBJLeftTabPage.Size = new System.Drawing.Size(227, 516);
            this.KZJBJLeftTabPage.TabIndex = 0;
            this.KZJBJLeftTabPage.TabItemImage = null;
            // 
            // KZJBJTreeVeiw
            // 
            this.KZJBJTreeVeiw.BackColor = System.Drawing.Color.White;
            this.KZJBJTreeVeiw.CloseHover = ((System.Drawing.Image)(resources.GetObject(ResourceStrings.StringTable.Get(11434))));
            this.KZJBJTreeVeiw.CloseNormal = ((System.Drawing.Image)(resources.GetObject(ResourceStrings.StringTable.Get(11486))));
            this.KZJBJTreeVeiw.ClosePressed = ((System.Drawing.Image)(resources.GetObject(ResourceStrings.StringTable.Get(11540))));
            this.KZJBJTreeVeiw.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJTreeVeiw.ItemBackColorHover = System.Drawing.Color.Transparent;
            this.KZJBJTreeVeiw.ItemBorderColorHover = System.Drawing.Color.Transparent;
            this.KZJBJTreeVeiw.ItemSelectedBackColor = System.Drawing.Color.Transparent;
            this.KZJBJTreeVeiw.ItemSelectedBorderColor = System.Drawing.Color.Transparent;
            this.KZJBJTreeVeiw.Location = new System.Drawing.Point(15, -8);
            this.KZJBJTreeVeiw.Name = ResourceStrings.StringTable.Get(11596);
            this.KZJBJTreeVeiw.OpenHover = ((System.Drawing.Image)(resources.GetObject(ResourceStrings.StringTable.Get(11626))));
            this.KZJBJTreeVeiw.OpenNormal = ((System.Drawing.Image)(resources.GetObject(ResourceStrings.StringTable.Get(11676))));
            this.KZJBJTreeVeiw.OpenPressed = ((System.Drawing.Image)(resources.GetObject(ResourceStrings.StringTable.Get(11728))));
            this.KZJBJTreeVeiw.Size = new System.Drawing.Size(209, 520);
            this.KZJBJTreeVeiw.TabIndex = 0;
            // 
            // KZJBJRightTabCtr
            // 
            this.KZJBJRightTabCtr.BackColor = System.Drawing.Color.White;
            this.KZJBJRightTabCtr.BitmapCache = false;
            this.KZJBJRightTabCtr.Controls.Add(this.KZJBJRightTabPage);
            this.KZJBJRightTabCtr.Controls.Add(this.KZJBJTJDJGridTabPage);
            this.KZJBJRightTabCtr.Controls.Add(this.KZJBJRCJGridTabPage);
            this.KZJBJRightTabCtr.HoverBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.Transparent,
        System.Drawing.Color.FromArgb(100, 255, 255, 255)};
            this.KZJBJRightTabCtr.ItemBackgroundImage = null;
            this.KZJBJRightTabCtr.ItemBackgroundImageHover = null;
            this.KZJBJRightTabCtr.ItemBackgroundImageSelected = null;
            this.KZJBJRightTabCtr.ItemSize = new System.Drawing.Size(96, 1);
            this.KZJBJRightTabCtr.Location = new System.Drawing.Point(236, 6);
            this.KZJBJRightTabCtr.Name = ResourceStrings.StringTable.Get(11782);
            this.KZJBJRightTabCtr.NormalBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(100, 128, 128, 128),
        System.Drawing.Color.FromArgb(100, 255, 255, 255)};
            this.KZJBJRightTabCtr.PageImagePosition = DSkin.Controls.ePageImagePosition.Left;
            this.KZJBJRightTabCtr.SelectedBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(100, 255, 255, 255),
        System.Drawing.Color.FromArgb(200, 255, 255, 255)};
            this.KZJBJRightTabCtr.Size = new System.Drawing.Size(958, 538);
            this.KZJBJRightTabCtr.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.KZJBJRightTabCtr.TabIndex = 1;
            this.KZJBJRightTabCtr.UpdownBtnArrowNormalColor = System.Drawing.Color.Black;
            this.KZJBJRightTabCtr.UpdownBtnArrowPressColor = System.Drawing.Color.Gray;
            this.KZJBJRightTabCtr.UpdownBtnBackColor = System.Drawing.Color.White;
            this.KZJBJRightTabCtr.UpdownBtnBorderColor = System.Drawing.Color.Black;
            // 
            // KZJBJRightTabPage
            // 
            this.KZJBJRightTabPage.BackColor = System.Drawing.Color.Transparent;
            this.KZJBJRightTabPage.Controls.Add(this.XFLValueLbl);
            this.KZJBJRightTabPage.Controls.Add(this.KZJZJValueLbl);
            this.KZJBJRightTabPage.Controls.Add(this.TBBJZJValueLbl);
            this.KZJBJRightTabPage.Controls.Add(this.XFLLbl);
            this.KZJBJRightTabPage.Controls.Add(this.KZJZJLbl);
            this.KZJBJRightTabPage.Controls.Add(this.TBBJZJLbl);
            this.KZJBJRightTabPage.Controls.Add(this.XFLPictureBox);
            this.KZJBJRightTabPage.Controls.Add(this.KZJZJPictureBox);
            this.KZJBJRightTabPage.Controls.Add(this.TBBJZJPictureBox);
            this.KZJBJRightTabPage.Controls.Add(this.XFLBackPictureBox);
            this.KZJBJRightTabPage.Controls.Add(this.KZJZJBackPictureBox);
            this.KZJBJRightTabPage.Controls.Add(this.TBBJZJBackPictureBox);
            this.KZJBJRightTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.KZJBJRightTabPage.Location = new System.Drawing.Point(0, 1);
            this.KZJBJRightTabPage.Name = ResourceStrings.StringTable.Get(11818);
            this.KZJBJRightTabPage.Size = new System.Drawing.Size(958, 537);
            this.KZJBJRightTabPage.TabIndex = 0;
            this.KZJBJRightTabPage.TabItemImage = null;
            this.KZJBJRightTabPage.Text = ResourceStrings.StringTable.Get(11856);
            // 
            // XFLValueLbl
            // 
            this.XFLValueLbl.AutoSize = false;
            this.XFLValueLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(11862), 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.XFLValueLbl.ForeColor = System.Drawing.Color.FromArgb(251, 166, 66);
            this.XFLValueLbl.Location = new System.Drawing.Point(626, 231);
            this.XFLValueLbl.Name = ResourceStrings.StringTable.Get(11874);
            this.XFLValueLbl.Size = new System.Drawing.Size(250, 31);
            this.XFLValueLbl.TabIndex = 11;
            this.XFLValueLbl.Text = ResourceStrings.StringTable.Get(11900);
            this.XFLValueLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // KZJZJValueLbl
            // 
            this.KZJZJValueLbl.AutoSize = false;
            this.KZJZJValueLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(11918), 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.KZJZJValueLbl.ForeColor = System.Drawing.Color.FromArgb(59, 141, 236);
            this.KZJZJValueLbl.Location = new System.Drawing.Point(353, 231);
            this.KZJZJValueLbl.Name = ResourceStrings.StringTable.Get(11930);
            this.KZJZJValueLbl.Size = new System.Drawing.Size(250, 31);
            this.KZJZJValueLbl.TabIndex = 10;
            this.KZJZJValueLbl.Text = ResourceStrings.StringTable.Get(11960);
            this.KZJZJValueLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TBBJZJValueLbl
            // 
            this.TBBJZJValueLbl.AutoSize = false;
            this.TBBJZJValueLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(11988), 24F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.TBBJZJValueLbl.ForeColor = System.Drawing.Color.FromArgb(59, 141, 236);
            this.TBBJZJValueLbl.Location = new System.Drawing.Point(77, 231);
            this.TBBJZJValueLbl.Name = ResourceStrings.StringTable.Get(12000);
            this.TBBJZJValueLbl.Size = new System.Drawing.Size(250, 31);
            this.TBBJZJValueLbl.TabIndex = 9;
            this.TBBJZJValueLbl.Text = ResourceStrings.StringTable.Get(12032);
            this.TBBJZJValueLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // XFLLbl
            // 
            this.XFLLbl.AutoSize = false;
            this.XFLLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12060), 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.XFLLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.XFLLbl.Location = new System.Drawing.Point(626, 176);
            this.XFLLbl.Name = ResourceStrings.StringTable.Get(12072);
            this.XFLLbl.Size = new System.Drawing.Size(250, 28);
            this.XFLLbl.TabIndex = 8;
            this.XFLLbl.Text = ResourceStrings.StringTable.Get(12088);
            this.XFLLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // KZJZJLbl
            // 
            this.KZJZJLbl.AutoSize = false;
            this.KZJZJLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12098), 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.KZJZJLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.KZJZJLbl.Location = new System.Drawing.Point(353, 176);
            this.KZJZJLbl.Name = ResourceStrings.StringTable.Get(12110);
            this.KZJZJLbl.Size = new System.Drawing.Size(250, 28);
            this.KZJZJLbl.TabIndex = 7;
            this.KZJZJLbl.Text = ResourceStrings.StringTable.Get(12130);
            this.KZJZJLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // TBBJZJLbl
            // 
            this.TBBJZJLbl.AutoSize = false;
            this.TBBJZJLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12148), 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.TBBJZJLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.TBBJZJLbl.Location = new System.Drawing.Point(77, 176);
            this.TBBJZJLbl.Name = ResourceStrings.StringTable.Get(12160);
            this.TBBJZJLbl.Size = new System.Drawing.Size(250, 28);
            this.TBBJZJLbl.TabIndex = 6;
            this.TBBJZJLbl.Text = ResourceStrings.StringTable.Get(12182);
            this.TBBJZJLbl.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // XFLPictureBox
            // 
            this.XFLPictureBox.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.XFL;
            this.XFLPictureBox.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.XFL};
            this.XFLPictureBox.Location = new System.Drawing.Point(638, 85);
            this.XFLPictureBox.Name = ResourceStrings.StringTable.Get(12198);
            this.XFLPictureBox.Size = new System.Drawing.Size(52, 52);
            this.XFLPictureBox.TabIndex = 5;
            // 
            // KZJZJPictureBox
            // 
            this.KZJZJPictureBox.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.KZJZJ;
            this.KZJZJPictureBox.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.KZJZJ};
            this.KZJZJPictureBox.Location = new System.Drawing.Point(364, 85);
            this.KZJZJPictureBox.Name = ResourceStrings.StringTable.Get(12228);
            this.KZJZJPictureBox.Size = new System.Drawing.Size(52, 52);
            this.KZJZJPictureBox.TabIndex = 4;
            this.KZJZJPictureBox.Text = ResourceStrings.StringTable.Get(12262);
            // 
            // TBBJZJPictureBox
            // 
            this.TBBJZJPictureBox.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.TBBJZJ;
            this.TBBJZJPictureBox.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.TBBJZJ};
            this.TBBJZJPictureBox.Location = new System.Drawing.Point(87, 85);
            this.TBBJZJPictureBox.Name = ResourceStrings.StringTable.Get(12298);
            this.TBBJZJPictureBox.Size = new System.Drawing.Size(52, 52);
            this.TBBJZJPictureBox.TabIndex = 3;
            this.TBBJZJPictureBox.Text = ResourceStrings.StringTable.Get(12334);
            // 
            // XFLBackPictureBox
            // 
            this.XFLBackPictureBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.XFLBackground;
            this.XFLBackPictureBox.Image = null;
            this.XFLBackPictureBox.Images = null;
            this.XFLBackPictureBox.Location = new System.Drawing.Point(625, 72);
            this.XFLBackPictureBox.Name = ResourceStrings.StringTable.Get(12370);
            this.XFLBackPictureBox.Size = new System.Drawing.Size(252, 310);
            this.XFLBackPictureBox.TabIndex = 2;
            // 
            // KZJZJBackPictureBox
            // 
            this.KZJZJBackPictureBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.KZJZJBackground;
            this.KZJZJBackPictureBox.Image = null;
            this.KZJZJBackPictureBox.Images = null;
            this.KZJZJBackPictureBox.Location = new System.Drawing.Point(352, 72);
            this.KZJZJBackPictureBox.Name = ResourceStrings.StringTable.Get(12408);
            this.KZJZJBackPictureBox.Size = new System.Drawing.Size(252, 310);
            this.KZJZJBackPictureBox.TabIndex = 1;
            // 
            // TBBJZJBackPictureBox
            // 
            this.TBBJZJBackPictureBox.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.TBZJBackground;
            this.TBBJZJBackPictureBox.Image = null;
            this.TBBJZJBackPictureBox.Images = null;
            this.TBBJZJBackPictureBox.Location = new System.Drawing.Point(76, 72);
            this.TBBJZJBackPictureBox.Name = ResourceStrings.StringTable.Get(12450);
            this.TBBJZJBackPictureBox.Size = new System.Drawing.Size(252, 310);
            this.TBBJZJBackPictureBox.TabIndex = 0;
            // 
            // KZJBJTJDJGridTabPage
            // 
            this.KZJBJTJDJGridTabPage.BackColor = System.Drawing.Color.Transparent;
            this.KZJBJTJDJGridTabPage.Controls.Add(this.xflTextBox);
            this.KZJBJTJDJGridTabPage.Controls.Add(this.symbolLbl);
            this.KZJBJTJDJGridTabPage.Controls.Add(this.combSelectType);
            this.KZJBJTJDJGridTabPage.Controls.Add(this.combCompareType);
            this.KZJBJTJDJGridTabPage.Controls.Add(this.SearchBtn);
            this.KZJBJTJDJGridTabPage.Controls.Add(this.BFHTBJDDDYLbl);
            this.KZJBJTJDJGridTabPage.Controls.Add(this.XFLValueBox);
            this.KZJBJTJDJGridTabPage.Controls.Add(this.XFLTBJDXYLbl);
            this.KZJBJTJDJGridTabPage.Controls.Add(this.KZJBJTBJDGridList);
            this.KZJBJTJDJGridTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.KZJBJTJDJGridTabPage.Location = new System.Drawing.Point(0, 1);
            this.KZJBJTJDJGridTabPage.Name = ResourceStrings.StringTable.Get(12494);
            this.KZJBJTJDJGridTabPage.Size = new System.Drawing.Size(958, 537);
            this.KZJBJTJDJGridTabPage.TabIndex = 1;
            this.KZJBJTJDJGridTabPage.TabItemImage = null;
            // 
            // xflTextBox
            // 
            this.xflTextBox.BitmapCache = false;
            this.xflTextBox.BorderColor = System.Drawing.Color.Transparent;
            this.xflTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.xflTextBox.FocusedBorderColor = System.Drawing.Color.Transparent;
            this.xflTextBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12538), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.xflTextBox.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.xflTextBox.HoverBorderColor = System.Drawing.Color.Transparent;
            this.xflTextBox.Location = new System.Drawing.Point(553, 12);
            this.xflTextBox.Name = ResourceStrings.StringTable.Get(12550);
            this.xflTextBox.Size = new System.Drawing.Size(92, 22);
            this.xflTextBox.TabIndex = 31;
            this.xflTextBox.TransparencyKey = System.Drawing.Color.Empty;
            this.xflTextBox.WaterColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.xflTextBox.WaterFont = new System.Drawing.Font(ResourceStrings.StringTable.Get(12574), 10F);
            this.xflTextBox.WaterText = "";
            this.xflTextBox.WaterTextOffset = new System.Drawing.Point(0, 0);
            // 
            // symbolLbl
            // 
            this.symbolLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12586), 15F);
            this.symbolLbl.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.symbolLbl.Location = new System.Drawing.Point(521, 5);
            this.symbolLbl.Name = ResourceStrings.StringTable.Get(12598);
            this.symbolLbl.Size = new System.Drawing.Size(28, 29);
            this.symbolLbl.TabIndex = 30;
            this.symbolLbl.Text = ResourceStrings.StringTable.Get(12620);
            this.symbolLbl.Visible = false;
            // 
            // combSelectType
            // 
            this.combSelectType.AdaptImage = true;
            this.combSelectType.AutoDrawSelecedItem = true;
            this.combSelectType.BaseColor = System.Drawing.Color.Empty;
            this.combSelectType.Borders.AllColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.combSelectType.Borders.BottomColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.combSelectType.Borders.LeftColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.combSelectType.Borders.RightColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.combSelectType.Borders.TopColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.combSelectType.ButtonBorderColor = System.Drawing.Color.Empty;
            this.combSelectType.ButtonBorderWidth = 1;
            this.combSelectType.DialogResult = System.Windows.Forms.DialogResult.None;
            this.combSelectType.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12626), 12F);
            this.combSelectType.ForeColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.combSelectType.HoverColor = System.Drawing.Color.Empty;
            this.combSelectType.HoverImage = null;
            this.combSelectType.InnerListBox.BackColor = System.Drawing.Color.White;
            this.combSelectType.InnerListBox.Location = new System.Drawing.Point(0, 0);
            this.combSelectType.InnerListBox.Name = "";
            this.combSelectType.InnerListBox.ScrollBarWidth = 5;
            this.combSelectType.InnerListBox.TabIndex = 0;
            this.combSelectType.InnerListBox.Value = 0D;
            this.combSelectType.IsDrawText = false;
            this.combSelectType.IsPureColor = true;
            this.combSelectType.ItemHoverBackColor = System.Drawing.Color.FromArgb(241, 246, 255);
            this.combSelectType.Location = new System.Drawing.Point(250, 5);
            this.combSelectType.Margin = new System.Windows.Forms.Padding(0);
            this.combSelectType.Name = ResourceStrings.StringTable.Get(12638);
            this.combSelectType.NormalImage = null;
            this.combSelectType.PaddingLeft = 2;
            this.combSelectType.PressColor = System.Drawing.Color.Empty;
            this.combSelectType.PressedImage = null;
            this.combSelectType.Radius = 0;
            this.combSelectType.SelectedIndex = -1;
            this.combSelectType.ShowArrow = true;
            this.combSelectType.ShowButtonBorder = true;
            this.combSelectType.Size = new System.Drawing.Size(100, 36);
            this.combSelectType.TabIndex = 28;
            this.combSelectType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.combSelectType.TextPadding = 3;
            this.combSelectType.ToolStripDropDown.BorderColor = System.Drawing.Color.Empty;
            this.combSelectType.ToolStripDropDown.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.combSelectType.ToolStripDropDown.MinimumSize = new System.Drawing.Size(18, 18);
            this.combSelectType.ToolStripDropDown.Name = "";
            this.combSelectType.ToolStripDropDown.Padding = new System.Windows.Forms.Padding(0);
            this.combSelectType.ToolStripDropDown.Resizable = false;
            this.combSelectType.ToolStripDropDown.ResizeGridColor = System.Drawing.Color.White;
            this.combSelectType.ToolStripDropDown.ResizeGridSize = new System.Drawing.Size(16, 16);
            this.combSelectType.ToolStripDropDown.Size = new System.Drawing.Size(18, 18);
            this.combSelectType.ToolStripDropDown.WhereIsResizeGrid = DSkin.ResizeGridLocation.BottomRight;
            this.combSelectType.TextChanged += new System.EventHandler(this.combSelectType_TextChanged);
            // 
            // combCompareType
            // 
            this.combCompareType.AdaptImage = true;
            this.combCompareType.AutoDrawSelecedItem = true;
            this.combCompareType.BaseColor = System.Drawing.Color.Empty;
            this.combCompareType.Borders.AllColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.combCompareType.Borders.BottomColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.combCompareType.Borders.LeftColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.combCompareType.Borders.RightColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.combCompareType.Borders.TopColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.combCompareType.ButtonBorderColor = System.Drawing.Color.Empty;
            this.combCompareType.ButtonBorderWidth = 1;
            this.combCompareType.DialogResult = System.Windows.Forms.DialogResult.None;
            this.combCompareType.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12670), 12F);
            this.combCompareType.ForeColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.combCompareType.HoverColor = System.Drawing.Color.Empty;
            this.combCompareType.HoverImage = null;
            this.combCompareType.InnerListBox.BackColor = System.Drawing.Color.White;
            this.combCompareType.InnerListBox.Location = new System.Drawing.Point(0, 0);
            this.combCompareType.InnerListBox.Name = "";
            this.combCompareType.InnerListBox.ScrollBarWidth = 5;
            this.combCompareType.InnerListBox.TabIndex = 0;
            this.combCompareType.InnerListBox.Value = 0D;
            this.combCompareType.IsDrawText = false;
            this.combCompareType.IsPureColor = true;
            this.combCompareType.ItemHoverBackColor = System.Drawing.Color.FromArgb(241, 246, 255);
            this.combCompareType.Location = new System.Drawing.Point(391, 5);
            this.combCompareType.Margin = new System.Windows.Forms.Padding(0);
            this.combCompareType.Name = ResourceStrings.StringTable.Get(12682);
            this.combCompareType.NormalImage = null;
            this.combCompareType.PaddingLeft = 2;
            this.combCompareType.PressColor = System.Drawing.Color.Empty;
            this.combCompareType.PressedImage = null;
            this.combCompareType.Radius = 0;
            this.combCompareType.SelectedIndex = -1;
            this.combCompareType.ShowArrow = true;
            this.combCompareType.ShowButtonBorder = true;
            this.combCompareType.Size = new System.Drawing.Size(100, 36);
            this.combCompareType.TabIndex = 28;
            this.combCompareType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.combCompareType.TextPadding = 3;
            this.combCompareType.ToolStripDropDown.BorderColor = System.Drawing.Color.Empty;
            this.combCompareType.ToolStripDropDown.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.combCompareType.ToolStripDropDown.MinimumSize = new System.Drawing.Size(18, 18);
            this.combCompareType.ToolStripDropDown.Name = "";
            this.combCompareType.ToolStripDropDown.Padding = new System.Windows.Forms.Padding(0);
            this.combCompareType.ToolStripDropDown.Resizable = false;
            this.combCompareType.ToolStripDropDown.ResizeGridColor = System.Drawing.Color.White;
            this.combCompareType.ToolStripDropDown.ResizeGridSize = new System.Drawing.Size(16, 16);
            this.combCompareType.ToolStripDropDown.Size = new System.Drawing.Size(18, 18);
            this.combCompareType.ToolStripDropDown.WhereIsResizeGrid = DSkin.ResizeGridLocation.BottomRight;
            this.combCompareType.TextChanged += new System.EventHandler(this.combCompareType_TextChanged);
            // 
            // SearchBtn
            // 
            this.SearchBtn.AdaptImage = true;
            this.SearchBtn.BaseColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.SearchBtn.ButtonBorderColor = System.Drawing.Color.Gray;
            this.SearchBtn.ButtonBorderWidth = 0;
            this.SearchBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.SearchBtn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.SearchBtn.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12716), 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.SearchBtn.ForeColor = System.Drawing.Color.White;
            this.SearchBtn.HoverColor = System.Drawing.Color.Empty;
            this.SearchBtn.HoverImage = null;
            this.SearchBtn.IsPureColor = true;
            this.SearchBtn.Location = new System.Drawing.Point(719, 3);
            this.SearchBtn.Name = ResourceStrings.StringTable.Get(12728);
            this.SearchBtn.NormalImage = null;
            this.SearchBtn.PressColor = System.Drawing.Color.Empty;
            this.SearchBtn.PressedImage = null;
            this.SearchBtn.Radius = 10;
            this.SearchBtn.ShowButtonBorder = true;
            this.SearchBtn.Size = new System.Drawing.Size(77, 40);
            this.SearchBtn.TabIndex = 12;
            this.SearchBtn.Text = ResourceStrings.StringTable.Get(12750);
            this.SearchBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.SearchBtn.TextPadding = 0;
            this.SearchBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.SearchBtn_MouseClick);
            // 
            // BFHTBJDDDYLbl
            // 
            this.BFHTBJDDDYLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12758), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.BFHTBJDDDYLbl.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.BFHTBJDDDYLbl.Location = new System.Drawing.Point(657, 11);
            this.BFHTBJDDDYLbl.Name = ResourceStrings.StringTable.Get(12770);
            this.BFHTBJDDDYLbl.Size = new System.Drawing.Size(20, 24);
            this.BFHTBJDDDYLbl.TabIndex = 11;
            this.BFHTBJDDDYLbl.Text = ResourceStrings.StringTable.Get(12800);
            // 
            // XFLValueBox
            // 
            this.XFLValueBox.BitmapCache = false;
            this.XFLValueBox.Borders.AllColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.XFLValueBox.Borders.BottomColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.XFLValueBox.Borders.LeftColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.XFLValueBox.Borders.RightColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.XFLValueBox.Borders.TopColor = System.Drawing.Color.FromArgb(192, 209, 233);
            this.XFLValueBox.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12806), 16F);
            this.XFLValueBox.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.XFLValueBox.Location = new System.Drawing.Point(550, 5);
            this.XFLValueBox.Multiline = true;
            this.XFLValueBox.Name = ResourceStrings.StringTable.Get(12818);
            this.XFLValueBox.Size = new System.Drawing.Size(100, 36);
            this.XFLValueBox.TabIndex = 10;
            this.XFLValueBox.TextAlign = System.Windows.Forms.HorizontalAlignment.Center;
            this.XFLValueBox.TransparencyKey = System.Drawing.Color.Empty;
            this.XFLValueBox.WaterFont = new System.Drawing.Font(ResourceStrings.StringTable.Get(12844), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.XFLValueBox.WaterText = "";
            this.XFLValueBox.WaterTextOffset = new System.Drawing.Point(0, 0);
            // 
            // XFLTBJDXYLbl
            // 
            this.XFLTBJDXYLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12852), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.XFLTBJDXYLbl.ForeColor = System.Drawing.Color.FromArgb(102, 102, 102);
            this.XFLTBJDXYLbl.Location = new System.Drawing.Point(198, 11);
            this.XFLTBJDXYLbl.Margin = new System.Windows.Forms.Padding(0);
            this.XFLTBJDXYLbl.Name = ResourceStrings.StringTable.Get(12864);
            this.XFLTBJDXYLbl.Size = new System.Drawing.Size(55, 24);
            this.XFLTBJDXYLbl.TabIndex = 1;
            this.XFLTBJDXYLbl.Text = ResourceStrings.StringTable.Get(12892);
            this.XFLTBJDXYLbl.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // KZJBJTBJDGridList
            // 
            this.KZJBJTBJDGridList.BackPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.KZJBJTBJDGridList.BackPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJTBJDGridList.BackPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJTBJDGridList.BackPageButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12902), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJTBJDGridList.BackPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJTBJDGridList.BackPageButton.IsPureColor = true;
            this.KZJBJTBJDGridList.BackPageButton.Location = new System.Drawing.Point(795, 4);
            this.KZJBJTBJDGridList.BackPageButton.Name = ResourceStrings.StringTable.Get(12914);
            this.KZJBJTBJDGridList.BackPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.KZJBJTBJDGridList.BackPageButton.Radius = 0;
            this.KZJBJTBJDGridList.BackPageButton.Size = new System.Drawing.Size(50, 24);
            this.KZJBJTBJDGridList.BackPageButton.Text = ResourceStrings.StringTable.Get(12940);
            this.KZJBJTBJDGridList.BackPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.KZJBJTBJDGridList.BackPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.KZJBJTBJDGridList.Borders.AllColor = System.Drawing.Color.Transparent;
            this.KZJBJTBJDGridList.Borders.BottomColor = System.Drawing.Color.Transparent;
            this.KZJBJTBJDGridList.Borders.LeftColor = System.Drawing.Color.Transparent;
            this.KZJBJTBJDGridList.Borders.RightColor = System.Drawing.Color.Transparent;
            this.KZJBJTBJDGridList.Borders.TopColor = System.Drawing.Color.Transparent;
            this.KZJBJTBJDGridList.ColumnFill = true;
            this.KZJBJTBJDGridList.ColumnHeaderBrush = this.KZJBJGradientBrush;
            this.KZJBJTBJDGridList.ColumnHeaderPressBrush = this.KZJBJGradientBrush;
            this.KZJBJTBJDGridList.ColumnHeight = 30;
            this.KZJBJTBJDGridList.DoubleItemsBackColor = System.Drawing.Color.FromArgb(245, 245, 245);
            this.KZJBJTBJDGridList.EnabledOrder = false;
            this.KZJBJTBJDGridList.EnablePage = false;
            this.KZJBJTBJDGridList.FirstPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.KZJBJTBJDGridList.FirstPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJTBJDGridList.FirstPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJTBJDGridList.FirstPageButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12950), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJTBJDGridList.FirstPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJTBJDGridList.FirstPageButton.IsPureColor = true;
            this.KZJBJTBJDGridList.FirstPageButton.Location = new System.Drawing.Point(747, 4);
            this.KZJBJTBJDGridList.FirstPageButton.Name = ResourceStrings.StringTable.Get(12962);
            this.KZJBJTBJDGridList.FirstPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.KZJBJTBJDGridList.FirstPageButton.Radius = 0;
            this.KZJBJTBJDGridList.FirstPageButton.Size = new System.Drawing.Size(44, 24);
            this.KZJBJTBJDGridList.FirstPageButton.Text = ResourceStrings.StringTable.Get(12988);
            this.KZJBJTBJDGridList.FirstPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.KZJBJTBJDGridList.FirstPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.KZJBJTBJDGridList.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(12996), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.KZJBJTBJDGridList.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.KZJBJTBJDGridList.GoPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.KZJBJTBJDGridList.GoPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(30, 0, 0, 0);
            this.KZJBJTBJDGridList.GoPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJTBJDGridList.GoPageButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13008), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJTBJDGridList.GoPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJTBJDGridList.GoPageButton.IsPureColor = true;
            this.KZJBJTBJDGridList.GoPageButton.Location = new System.Drawing.Point(290, 4);
            this.KZJBJTBJDGridList.GoPageButton.Name = ResourceStrings.StringTable.Get(13020);
            this.KZJBJTBJDGridList.GoPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.KZJBJTBJDGridList.GoPageButton.Radius = 0;
            this.KZJBJTBJDGridList.GoPageButton.Size = new System.Drawing.Size(44, 24);
            this.KZJBJTBJDGridList.GoPageButton.Text = ResourceStrings.StringTable.Get(13042);
            this.KZJBJTBJDGridList.GoPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.KZJBJTBJDGridList.GoPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.KZJBJTBJDGridList.GridLineColor = System.Drawing.Color.Transparent;
            this.KZJBJTBJDGridList.HeaderFont = new System.Drawing.Font(ResourceStrings.StringTable.Get(13050), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.KZJBJTBJDGridList.HeaderForeColor = System.Drawing.Color.FromArgb(100, 102, 143);
            this.KZJBJTBJDGridList.HScrollBar.AutoSize = false;
            this.KZJBJTBJDGridList.HScrollBar.Fillet = true;
            this.KZJBJTBJDGridList.HScrollBar.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13062), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJTBJDGridList.HScrollBar.Location = new System.Drawing.Point(0, 56);
            this.KZJBJTBJDGridList.HScrollBar.Name = "";
            this.KZJBJTBJDGridList.HScrollBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.KZJBJTBJDGridList.HScrollBar.ScrollBarPartitionWidth = new System.Windows.Forms.Padding(5);
            this.KZJBJTBJDGridList.HScrollBar.Size = new System.Drawing.Size(951, 12);
            this.KZJBJTBJDGridList.HScrollBar.Visible = false;
            this.KZJBJTBJDGridList.LastPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.KZJBJTBJDGridList.LastPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJTBJDGridList.LastPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJTBJDGridList.LastPageButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13070), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJTBJDGridList.LastPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJTBJDGridList.LastPageButton.IsPureColor = true;
            this.KZJBJTBJDGridList.LastPageButton.Location = new System.Drawing.Point(903, 4);
            this.KZJBJTBJDGridList.LastPageButton.Name = ResourceStrings.StringTable.Get(13082);
            this.KZJBJTBJDGridList.LastPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.KZJBJTBJDGridList.LastPageButton.Radius = 0;
            this.KZJBJTBJDGridList.LastPageButton.Size = new System.Drawing.Size(44, 24);
            this.KZJBJTBJDGridList.LastPageButton.Text = ResourceStrings.StringTable.Get(13108);
            this.KZJBJTBJDGridList.LastPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.KZJBJTBJDGridList.LastPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.KZJBJTBJDGridList.Location = new System.Drawing.Point(4, 47);
            this.KZJBJTBJDGridList.Name = ResourceStrings.StringTable.Get(13116);
            this.KZJBJTBJDGridList.NextPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.KZJBJTBJDGridList.NextPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJTBJDGridList.NextPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJTBJDGridList.NextPageButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13154), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJTBJDGridList.NextPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJTBJDGridList.NextPageButton.IsPureColor = true;
            this.KZJBJTBJDGridList.NextPageButton.Location = new System.Drawing.Point(849, 4);
            this.KZJBJTBJDGridList.NextPageButton.Name = ResourceStrings.StringTable.Get(13166);
            this.KZJBJTBJDGridList.NextPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.KZJBJTBJDGridList.NextPageButton.Radius = 0;
            this.KZJBJTBJDGridList.NextPageButton.Size = new System.Drawing.Size(50, 24);
            this.KZJBJTBJDGridList.NextPageButton.Text = ResourceStrings.StringTable.Get(13192);
            this.KZJBJTBJDGridList.NextPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.KZJBJTBJDGridList.NextPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.KZJBJTBJDGridList.PageSize = 10000;
            this.KZJBJTBJDGridList.SelectedItem = null;
            this.KZJBJTBJDGridList.Size = new System.Drawing.Size(951, 485);
            this.KZJBJTBJDGridList.TabIndex = 0;
            this.KZJBJTBJDGridList.VScrollBar.AutoSize = false;
            this.KZJBJTBJDGridList.VScrollBar.BitmapCache = true;
            this.KZJBJTBJDGridList.VScrollBar.Fillet = true;
            this.KZJBJTBJDGridList.VScrollBar.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13202), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJTBJDGridList.VScrollBar.LargeChange = 1000;
            this.KZJBJTBJDGridList.VScrollBar.Location = new System.Drawing.Point(938, 1);
            this.KZJBJTBJDGridList.VScrollBar.Margin = new System.Windows.Forms.Padding(1);
            this.KZJBJTBJDGridList.VScrollBar.Maximum = 10000;
            this.KZJBJTBJDGridList.VScrollBar.Name = "";
            this.KZJBJTBJDGridList.VScrollBar.ScrollBarPartitionWidth = new System.Windows.Forms.Padding(5);
            this.KZJBJTBJDGridList.VScrollBar.Size = new System.Drawing.Size(12, 452);
            this.KZJBJTBJDGridList.VScrollBar.SmallChange = 500;
            this.KZJBJTBJDGridList.VScrollBar.Visible = false;
            // 
            // KZJBJGradientBrush
            // 
            blendColor1.Color = System.Drawing.Color.White;
            blendColor1.Position = 1F;
            this.KZJBJGradientBrush.Colors.AddRange(new DSkin.Controls.BlendColor[] {
            blendColor1});
            this.KZJBJGradientBrush.GammaCorrection = false;
            this.KZJBJGradientBrush.WrapMode = System.Drawing.Drawing2D.WrapMode.Tile;
            // 
            // KZJBJRCJGridTabPage
            // 
            this.KZJBJRCJGridTabPage.BackColor = System.Drawing.Color.Transparent;
            this.KZJBJRCJGridTabPage.Controls.Add(this.XFLRCJDDYBtn);
            this.KZJBJRCJGridTabPage.Controls.Add(this.XFLRCJDDYTBox);
            this.KZJBJRCJGridTabPage.Controls.Add(this.BFHRCJDDYLbl);
            this.KZJBJRCJGridTabPage.Controls.Add(this.XFLRCJDDYLbl);
            this.KZJBJRCJGridTabPage.Controls.Add(this.KZJBJRCJGridList);
            this.KZJBJRCJGridTabPage.Controls.Add(this.XFLRCJDYBtn);
            this.KZJBJRCJGridTabPage.Controls.Add(this.XFLRCJXYBtn);
            this.KZJBJRCJGridTabPage.Controls.Add(this.XFLRCJDYTBox);
            this.KZJBJRCJGridTabPage.Controls.Add(this.BFRCJHDYLbl);
            this.KZJBJRCJGridTabPage.Controls.Add(this.BFHRCJXYLbl);
            this.KZJBJRCJGridTabPage.Controls.Add(this.XFLRCJXYTBox);
            this.KZJBJRCJGridTabPage.Controls.Add(this.XFLRCJDYLbl);
            this.KZJBJRCJGridTabPage.Controls.Add(this.XFLRCJXYLbl);
            this.KZJBJRCJGridTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.KZJBJRCJGridTabPage.Location = new System.Drawing.Point(0, 1);
            this.KZJBJRCJGridTabPage.Name = ResourceStrings.StringTable.Get(13210);
            this.KZJBJRCJGridTabPage.Size = new System.Drawing.Size(958, 537);
            this.KZJBJRCJGridTabPage.TabIndex = 2;
            this.KZJBJRCJGridTabPage.TabItemImage = null;
            // 
            // XFLRCJDDYBtn
            // 
            this.XFLRCJDDYBtn.AdaptImage = true;
            this.XFLRCJDDYBtn.BaseColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.XFLRCJDDYBtn.ButtonBorderColor = System.Drawing.Color.Gray;
            this.XFLRCJDDYBtn.ButtonBorderWidth = 1;
            this.XFLRCJDDYBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.XFLRCJDDYBtn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.XFLRCJDDYBtn.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13252), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.XFLRCJDDYBtn.ForeColor = System.Drawing.Color.White;
            this.XFLRCJDDYBtn.HoverColor = System.Drawing.Color.Empty;
            this.XFLRCJDDYBtn.HoverImage = null;
            this.XFLRCJDDYBtn.IsPureColor = true;
            this.XFLRCJDDYBtn.Location = new System.Drawing.Point(544, 10);
            this.XFLRCJDDYBtn.Name = ResourceStrings.StringTable.Get(13264);
            this.XFLRCJDDYBtn.NormalImage = null;
            this.XFLRCJDDYBtn.PressColor = System.Drawing.Color.Empty;
            this.XFLRCJDDYBtn.PressedImage = null;
            this.XFLRCJDDYBtn.Radius = 10;
            this.XFLRCJDDYBtn.ShowButtonBorder = true;
            this.XFLRCJDDYBtn.Size = new System.Drawing.Size(74, 24);
            this.XFLRCJDDYBtn.TabIndex = 21;
            this.XFLRCJDDYBtn.Text = ResourceStrings.StringTable.Get(13292);
            this.XFLRCJDDYBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.XFLRCJDDYBtn.TextPadding = 0;
            this.XFLRCJDDYBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.XFLRCJDDYBtn_MouseClick);
            // 
            // XFLRCJDDYTBox
            // 
            this.XFLRCJDDYTBox.BitmapCache = false;
            this.XFLRCJDDYTBox.Location = new System.Drawing.Point(426, 13);
            this.XFLRCJDDYTBox.Name = ResourceStrings.StringTable.Get(13300);
            this.XFLRCJDDYTBox.Size = new System.Drawing.Size(83, 21);
            this.XFLRCJDDYTBox.TabIndex = 20;
            this.XFLRCJDDYTBox.TransparencyKey = System.Drawing.Color.Empty;
            this.XFLRCJDDYTBox.WaterFont = new System.Drawing.Font(ResourceStrings.StringTable.Get(13330), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.XFLRCJDDYTBox.WaterText = "";
            this.XFLRCJDDYTBox.WaterTextOffset = new System.Drawing.Point(0, 0);
            // 
            // BFHRCJDDYLbl
            // 
            this.BFHRCJDDYLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13338), 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BFHRCJDDYLbl.Location = new System.Drawing.Point(521, 13);
            this.BFHRCJDDYLbl.Name = ResourceStrings.StringTable.Get(13350);
            this.BFHRCJDDYLbl.Size = new System.Drawing.Size(18, 21);
            this.BFHRCJDDYLbl.TabIndex = 19;
            this.BFHRCJDDYLbl.Text = ResourceStrings.StringTable.Get(13378);
            // 
            // XFLRCJDDYLbl
            // 
            this.XFLRCJDDYLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13384), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.XFLRCJDDYLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.XFLRCJDDYLbl.Location = new System.Drawing.Point(334, 12);
            this.XFLRCJDDYLbl.Name = ResourceStrings.StringTable.Get(13396);
            this.XFLRCJDDYLbl.Size = new System.Drawing.Size(88, 24);
            this.XFLRCJDDYLbl.TabIndex = 18;
            this.XFLRCJDDYLbl.Text = ResourceStrings.StringTable.Get(13424);
            // 
            // KZJBJRCJGridList
            // 
            this.KZJBJRCJGridList.BackPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.KZJBJRCJGridList.BackPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJRCJGridList.BackPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJRCJGridList.BackPageButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13438), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJRCJGridList.BackPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJRCJGridList.BackPageButton.IsPureColor = true;
            this.KZJBJRCJGridList.BackPageButton.Location = new System.Drawing.Point(795, 4);
            this.KZJBJRCJGridList.BackPageButton.Name = ResourceStrings.StringTable.Get(13450);
            this.KZJBJRCJGridList.BackPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.KZJBJRCJGridList.BackPageButton.Radius = 0;
            this.KZJBJRCJGridList.BackPageButton.Size = new System.Drawing.Size(50, 24);
            this.KZJBJRCJGridList.BackPageButton.Text = ResourceStrings.StringTable.Get(13476);
            this.KZJBJRCJGridList.BackPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.KZJBJRCJGridList.BackPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.KZJBJRCJGridList.Borders.AllColor = System.Drawing.Color.Transparent;
            this.KZJBJRCJGridList.Borders.BottomColor = System.Drawing.Color.Transparent;
            this.KZJBJRCJGridList.Borders.LeftColor = System.Drawing.Color.Transparent;
            this.KZJBJRCJGridList.Borders.RightColor = System.Drawing.Color.Transparent;
            this.KZJBJRCJGridList.Borders.TopColor = System.Drawing.Color.Transparent;
            this.KZJBJRCJGridList.ColumnFill = true;
            this.KZJBJRCJGridList.ColumnHeaderBrush = this.KZJBJGradientBrush;
            this.KZJBJRCJGridList.ColumnHeaderPressBrush = this.KZJBJGradientBrush;
            this.KZJBJRCJGridList.ColumnHeight = 30;
            this.KZJBJRCJGridList.DoubleItemsBackColor = System.Drawing.Color.FromArgb(245, 245, 245);
            this.KZJBJRCJGridList.EnabledOrder = false;
            this.KZJBJRCJGridList.EnablePage = false;
            this.KZJBJRCJGridList.FirstPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.KZJBJRCJGridList.FirstPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJRCJGridList.FirstPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJRCJGridList.FirstPageButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13486), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJRCJGridList.FirstPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJRCJGridList.FirstPageButton.IsPureColor = true;
            this.KZJBJRCJGridList.FirstPageButton.Location = new System.Drawing.Point(747, 4);
            this.KZJBJRCJGridList.FirstPageButton.Name = ResourceStrings.StringTable.Get(13498);
            this.KZJBJRCJGridList.FirstPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.KZJBJRCJGridList.FirstPageButton.Radius = 0;
            this.KZJBJRCJGridList.FirstPageButton.Size = new System.Drawing.Size(44, 24);
            this.KZJBJRCJGridList.FirstPageButton.Text = ResourceStrings.StringTable.Get(13524);
            this.KZJBJRCJGridList.FirstPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.KZJBJRCJGridList.FirstPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.KZJBJRCJGridList.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13532), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.KZJBJRCJGridList.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.KZJBJRCJGridList.GoPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.KZJBJRCJGridList.GoPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(30, 0, 0, 0);
            this.KZJBJRCJGridList.GoPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJRCJGridList.GoPageButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13544), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJRCJGridList.GoPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJRCJGridList.GoPageButton.IsPureColor = true;
            this.KZJBJRCJGridList.GoPageButton.Location = new System.Drawing.Point(290, 4);
            this.KZJBJRCJGridList.GoPageButton.Name = ResourceStrings.StringTable.Get(13556);
            this.KZJBJRCJGridList.GoPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.KZJBJRCJGridList.GoPageButton.Radius = 0;
            this.KZJBJRCJGridList.GoPageButton.Size = new System.Drawing.Size(44, 24);
            this.KZJBJRCJGridList.GoPageButton.Text = ResourceStrings.StringTable.Get(13578);
            this.KZJBJRCJGridList.GoPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.KZJBJRCJGridList.GoPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.KZJBJRCJGridList.GridLineColor = System.Drawing.Color.Transparent;
            this.KZJBJRCJGridList.HeaderFont = new System.Drawing.Font(ResourceStrings.StringTable.Get(13586), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.KZJBJRCJGridList.HeaderForeColor = System.Drawing.Color.FromArgb(100, 102, 143);
            this.KZJBJRCJGridList.HScrollBar.AutoSize = false;
            this.KZJBJRCJGridList.HScrollBar.Fillet = true;
            this.KZJBJRCJGridList.HScrollBar.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13598), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJRCJGridList.HScrollBar.Location = new System.Drawing.Point(0, 56);
            this.KZJBJRCJGridList.HScrollBar.Name = "";
            this.KZJBJRCJGridList.HScrollBar.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.KZJBJRCJGridList.HScrollBar.ScrollBarPartitionWidth = new System.Windows.Forms.Padding(5);
            this.KZJBJRCJGridList.HScrollBar.Size = new System.Drawing.Size(951, 12);
            this.KZJBJRCJGridList.HScrollBar.Visible = false;
            this.KZJBJRCJGridList.LastPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.KZJBJRCJGridList.LastPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJRCJGridList.LastPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJRCJGridList.LastPageButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13606), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJRCJGridList.LastPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJRCJGridList.LastPageButton.IsPureColor = true;
            this.KZJBJRCJGridList.LastPageButton.Location = new System.Drawing.Point(903, 4);
            this.KZJBJRCJGridList.LastPageButton.Name = ResourceStrings.StringTable.Get(13618);
            this.KZJBJRCJGridList.LastPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.KZJBJRCJGridList.LastPageButton.Radius = 0;
            this.KZJBJRCJGridList.LastPageButton.Size = new System.Drawing.Size(44, 24);
            this.KZJBJRCJGridList.LastPageButton.Text = ResourceStrings.StringTable.Get(13644);
            this.KZJBJRCJGridList.LastPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.KZJBJRCJGridList.LastPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.KZJBJRCJGridList.Location = new System.Drawing.Point(4, 48);
            this.KZJBJRCJGridList.Name = ResourceStrings.StringTable.Get(13652);
            this.KZJBJRCJGridList.NextPageButton.BaseColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.KZJBJRCJGridList.NextPageButton.ButtonBorderColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJRCJGridList.NextPageButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.KZJBJRCJGridList.NextPageButton.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13688), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJRCJGridList.NextPageButton.HoverColor = System.Drawing.Color.FromArgb(219, 219, 219);
            this.KZJBJRCJGridList.NextPageButton.IsPureColor = true;
            this.KZJBJRCJGridList.NextPageButton.Location = new System.Drawing.Point(849, 4);
            this.KZJBJRCJGridList.NextPageButton.Name = ResourceStrings.StringTable.Get(13700);
            this.KZJBJRCJGridList.NextPageButton.PressColor = System.Drawing.Color.FromArgb(179, 179, 179);
            this.KZJBJRCJGridList.NextPageButton.Radius = 0;
            this.KZJBJRCJGridList.NextPageButton.Size = new System.Drawing.Size(50, 24);
            this.KZJBJRCJGridList.NextPageButton.Text = ResourceStrings.StringTable.Get(13726);
            this.KZJBJRCJGridList.NextPageButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.KZJBJRCJGridList.NextPageButton.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.KZJBJRCJGridList.PageSize = 10000;
            this.KZJBJRCJGridList.SelectedItem = null;
            this.KZJBJRCJGridList.Size = new System.Drawing.Size(951, 469);
            this.KZJBJRCJGridList.TabIndex = 17;
            this.KZJBJRCJGridList.VScrollBar.AutoSize = false;
            this.KZJBJRCJGridList.VScrollBar.BitmapCache = true;
            this.KZJBJRCJGridList.VScrollBar.Fillet = true;
            this.KZJBJRCJGridList.VScrollBar.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13736), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.KZJBJRCJGridList.VScrollBar.LargeChange = 1000;
            this.KZJBJRCJGridList.VScrollBar.Location = new System.Drawing.Point(938, 1);
            this.KZJBJRCJGridList.VScrollBar.Margin = new System.Windows.Forms.Padding(1);
            this.KZJBJRCJGridList.VScrollBar.Maximum = 10000;
            this.KZJBJRCJGridList.VScrollBar.Name = "";
            this.KZJBJRCJGridList.VScrollBar.ScrollBarPartitionWidth = new System.Windows.Forms.Padding(5);
            this.KZJBJRCJGridList.VScrollBar.Size = new System.Drawing.Size(12, 413);
            this.KZJBJRCJGridList.VScrollBar.SmallChange = 500;
            this.KZJBJRCJGridList.VScrollBar.Visible = false;
            // 
            // XFLRCJDYBtn
            // 
            this.XFLRCJDYBtn.AdaptImage = true;
            this.XFLRCJDYBtn.BaseColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.XFLRCJDYBtn.ButtonBorderColor = System.Drawing.Color.Gray;
            this.XFLRCJDYBtn.ButtonBorderWidth = 1;
            this.XFLRCJDYBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.XFLRCJDYBtn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.XFLRCJDYBtn.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13744), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.XFLRCJDYBtn.ForeColor = System.Drawing.Color.White;
            this.XFLRCJDYBtn.HoverColor = System.Drawing.Color.Empty;
            this.XFLRCJDYBtn.HoverImage = null;
            this.XFLRCJDYBtn.IsPureColor = true;
            this.XFLRCJDYBtn.Location = new System.Drawing.Point(860, 10);
            this.XFLRCJDYBtn.Name = ResourceStrings.StringTable.Get(13756);
            this.XFLRCJDYBtn.NormalImage = null;
            this.XFLRCJDYBtn.PressColor = System.Drawing.Color.Empty;
            this.XFLRCJDYBtn.PressedImage = null;
            this.XFLRCJDYBtn.Radius = 10;
            this.XFLRCJDYBtn.ShowButtonBorder = true;
            this.XFLRCJDYBtn.Size = new System.Drawing.Size(74, 24);
            this.XFLRCJDYBtn.TabIndex = 16;
            this.XFLRCJDYBtn.Text = ResourceStrings.StringTable.Get(13782);
            this.XFLRCJDYBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.XFLRCJDYBtn.TextPadding = 0;
            this.XFLRCJDYBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.XFLRCJDYBtn_MouseClick);
            // 
            // XFLRCJXYBtn
            // 
            this.XFLRCJXYBtn.AdaptImage = true;
            this.XFLRCJXYBtn.BaseColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.XFLRCJXYBtn.ButtonBorderColor = System.Drawing.Color.Gray;
            this.XFLRCJXYBtn.ButtonBorderWidth = 1;
            this.XFLRCJXYBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.XFLRCJXYBtn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.XFLRCJXYBtn.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13790), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.XFLRCJXYBtn.ForeColor = System.Drawing.Color.White;
            this.XFLRCJXYBtn.HoverColor = System.Drawing.Color.Empty;
            this.XFLRCJXYBtn.HoverImage = null;
            this.XFLRCJXYBtn.IsPureColor = true;
            this.XFLRCJXYBtn.Location = new System.Drawing.Point(218, 10);
            this.XFLRCJXYBtn.Name = ResourceStrings.StringTable.Get(13802);
            this.XFLRCJXYBtn.NormalImage = null;
            this.XFLRCJXYBtn.PressColor = System.Drawing.Color.Empty;
            this.XFLRCJXYBtn.PressedImage = null;
            this.XFLRCJXYBtn.Radius = 10;
            this.XFLRCJXYBtn.ShowButtonBorder = true;
            this.XFLRCJXYBtn.Size = new System.Drawing.Size(74, 24);
            this.XFLRCJXYBtn.TabIndex = 15;
            this.XFLRCJXYBtn.Text = ResourceStrings.StringTable.Get(13828);
            this.XFLRCJXYBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.XFLRCJXYBtn.TextPadding = 0;
            this.XFLRCJXYBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.XFLRCJXYBtn_MouseClick);
            // 
            // XFLRCJDYTBox
            // 
            this.XFLRCJDYTBox.BitmapCache = false;
            this.XFLRCJDYTBox.Location = new System.Drawing.Point(742, 13);
            this.XFLRCJDYTBox.Name = ResourceStrings.StringTable.Get(13836);
            this.XFLRCJDYTBox.Size = new System.Drawing.Size(83, 21);
            this.XFLRCJDYTBox.TabIndex = 14;
            this.XFLRCJDYTBox.TransparencyKey = System.Drawing.Color.Empty;
            this.XFLRCJDYTBox.WaterFont = new System.Drawing.Font(ResourceStrings.StringTable.Get(13864), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.XFLRCJDYTBox.WaterText = "";
            this.XFLRCJDYTBox.WaterTextOffset = new System.Drawing.Point(0, 0);
            this.XFLRCJDYTBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.XFLDYTBox_PreviewKeyDown);
            // 
            // BFRCJHDYLbl
            // 
            this.BFRCJHDYLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13872), 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BFRCJHDYLbl.Location = new System.Drawing.Point(837, 13);
            this.BFRCJHDYLbl.Name = ResourceStrings.StringTable.Get(13884);
            this.BFRCJHDYLbl.Size = new System.Drawing.Size(18, 21);
            this.BFRCJHDYLbl.TabIndex = 13;
            this.BFRCJHDYLbl.Text = ResourceStrings.StringTable.Get(13910);
            // 
            // BFHRCJXYLbl
            // 
            this.BFHRCJXYLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13916), 10.5F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.BFHRCJXYLbl.Location = new System.Drawing.Point(195, 13);
            this.BFHRCJXYLbl.Name = ResourceStrings.StringTable.Get(13928);
            this.BFHRCJXYLbl.Size = new System.Drawing.Size(18, 21);
            this.BFHRCJXYLbl.TabIndex = 12;
            this.BFHRCJXYLbl.Text = ResourceStrings.StringTable.Get(13954);
            // 
            // XFLRCJXYTBox
            // 
            this.XFLRCJXYTBox.BitmapCache = false;
            this.XFLRCJXYTBox.Location = new System.Drawing.Point(103, 13);
            this.XFLRCJXYTBox.Name = ResourceStrings.StringTable.Get(13960);
            this.XFLRCJXYTBox.Size = new System.Drawing.Size(83, 21);
            this.XFLRCJXYTBox.TabIndex = 11;
            this.XFLRCJXYTBox.TransparencyKey = System.Drawing.Color.Empty;
            this.XFLRCJXYTBox.WaterFont = new System.Drawing.Font(ResourceStrings.StringTable.Get(13988), 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.XFLRCJXYTBox.WaterText = "";
            this.XFLRCJXYTBox.WaterTextOffset = new System.Drawing.Point(0, 0);
            this.XFLRCJXYTBox.PreviewKeyDown += new System.Windows.Forms.PreviewKeyDownEventHandler(this.XFLDYTBox_PreviewKeyDown);
            // 
            // XFLRCJDYLbl
            // 
            this.XFLRCJDYLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(13996), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.XFLRCJDYLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.XFLRCJDYLbl.Location = new System.Drawing.Point(650, 12);
            this.XFLRCJDYLbl.Name = ResourceStrings.StringTable.Get(14008);
            this.XFLRCJDYLbl.Size = new System.Drawing.Size(88, 24);
            this.XFLRCJDYLbl.TabIndex = 10;
            this.XFLRCJDYLbl.Text = ResourceStrings.StringTable.Get(14034);
            // 
            // XFLRCJXYLbl
            // 
            this.XFLRCJXYLbl.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(14048), 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel, ((byte)(134)));
            this.XFLRCJXYLbl.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
            this.XFLRCJXYLbl.Location = new System.Drawing.Point(11, 12);
            this.XFLRCJXYLbl.Name = ResourceStrings.StringTable.Get(14060);
            this.XFLRCJXYLbl.Size = new System.Drawing.Size(88, 24);
            this.XFLRCJXYLbl.TabIndex = 9;
            this.XFLRCJXYLbl.Text = ResourceStrings.StringTable.Get(14086);
            // 
            // KZJBJAllTabCtr
            // 
            this.KZJBJAllTabCtr.BitmapCache = false;
            this.KZJBJAllTabCtr.Controls.Add(this.KZJBJHDTabPage);
            this.KZJBJAllTabCtr.Controls.Add(this.KZJBJNDTabPage);
            this.KZJBJAllTabCtr.HoverBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.Transparent,
        System.Drawing.Color.FromArgb(100, 255, 255, 255)};
            this.KZJBJAllTabCtr.ItemBackgroundImage = null;
            this.KZJBJAllTabCtr.ItemBackgroundImageHover = null;
            this.KZJBJAllTabCtr.ItemBackgroundImageSelected = null;
            this.KZJBJAllTabCtr.ItemSize = new System.Drawing.Size(96, 1);
            this.KZJBJAllTabCtr.Location = new System.Drawing.Point(0, 0);
            this.KZJBJAllTabCtr.Name = ResourceStrings.StringTable.Get(14100);
            this.KZJBJAllTabCtr.NormalBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(100, 128, 128, 128),
        System.Drawing.Color.FromArgb(100, 255, 255, 255)};
            this.KZJBJAllTabCtr.PageImagePosition = DSkin.Controls.ePageImagePosition.Left;
            this.KZJBJAllTabCtr.SelectedBackColors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(100, 255, 255, 255),
        System.Drawing.Color.FromArgb(200, 255, 255, 255)};
            this.KZJBJAllTabCtr.Size = new System.Drawing.Size(1194, 566);
            this.KZJBJAllTabCtr.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.KZJBJAllTabCtr.TabIndex = 3;
            this.KZJBJAllTabCtr.UpdownBtnArrowNormalColor = System.Drawing.Color.Black;
            this.KZJBJAllTabCtr.UpdownBtnArrowPressColor = System.Drawing.Color.Gray;
            this.KZJBJAllTabCtr.UpdownBtnBackColor = System.Drawing.Color.White;
            this.KZJBJAllTabCtr.UpdownBtnBorderColor = System.Drawing.Color.Black;
            // 
            // KZJBJHDTabPage
            // 
            this.KZJBJHDTabPage.BackColor = System.Drawing.Color.Transparent;
            this.KZJBJHDTabPage.Controls.Add(this.BSJCLeftTabCtr);
            this.KZJBJHDTabPage.Controls.Add(this.KZJBJRightTabCtr);
            this.KZJBJHDTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.KZJBJHDTabPage.Location = new System.Drawing.Point(0, 1);
            this.KZJBJHDTabPage.Name = ResourceStrings.StringTable.Get(14132);
            this.KZJBJHDTabPage.Size = new System.Drawing.Size(1194, 565);
            this.KZJBJHDTabPage.TabIndex = 0;
            this.KZJBJHDTabPage.TabItemImage = null;
            // 
            // KZJBJNDTabPage
            // 
            this.KZJBJNDTabPage.AutoScroll = true;
            this.KZJBJNDTabPage.BackColor = System.Drawing.Color.White;
            this.KZJBJNDTabPage.Controls.Add(this.ImportKzjPictureBoxBtn);
            this.KZJBJNDTabPage.Controls.Add(this.dSkinLabel1);
            this.KZJBJNDTabPage.Controls.Add(this.NoDatePictureBox);
            this.KZJBJNDTabPage.Dock = System.Windows.Forms.DockStyle.Fill;
            this.KZJBJNDTabPage.Location = new System.Drawing.Point(0, 1);
            this.KZJBJNDTabPage.Name = ResourceStrings.StringTable.Get(14164);
            this.KZJBJNDTabPage.Size = new System.Drawing.Size(1194, 565);
            this.KZJBJNDTabPage.TabIndex = 1;
            this.KZJBJNDTabPage.TabItemImage = null;
            // 
            // ImportKzjPictureBoxBtn
            // 
            this.ImportKzjPictureBoxBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.ImportKzjPictureBoxBtn.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.ImportKZJBtn;
            this.ImportKzjPictureBoxBtn.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.ImportKZJBtn};
            this.ImportKzjPictureBoxBtn.Location = new System.Drawing.Point(511, 298);
            this.ImportKzjPictureBoxBtn.Name = ResourceStrings.StringTable.Get(14196);
            this.ImportKzjPictureBoxBtn.Size = new System.Drawing.Size(180, 38);
            this.ImportKzjPictureBoxBtn.TabIndex = 2;
            this.ImportKzjPictureBoxBtn.Visible = false;
            this.ImportKzjPictureBoxBtn.MouseClick += new System.Windows.Forms.MouseEventHandler(this.ImportKzjPictureBoxBtn_MouseClick);
            // 
            // dSkinLabel1
            // 
            this.dSkinLabel1.AutoSize = false;
            this.dSkinLabel1.Font = new System.Drawing.Font(ResourceStrings.StringTable.Get(14244), 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.dSkinLabel1.ForeColor = System.Drawing.Color.FromArgb(158, 167, 196);
            this.dSkinLabel1.Location = new System.Drawing.Point(1, 238);
            this.dSkinLabel1.Name = ResourceStrings.StringTable.Get(14256);
            this.dSkinLabel1.Size = new System.Drawing.Size(1192, 27);
            this.dSkinLabel1.TabIndex = 1;
            this.dSkinLabel1.Text = ResourceStrings.StringTable.Get(14282);
            this.dSkinLabel1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // NoDatePictureBox
            // 
            this.NoDatePictureBox.Image = global::TalmeLia.QingBiao.Control.Properties.Resources.NoDate;
            this.NoDatePictureBox.Images = new System.Drawing.Image[] {
        global::TalmeLia.QingBiao.Control.Properties.Resources.NoDate};
            this.NoDatePictureBox.Location = new System.Drawing.Point(519, 130);
            this.NoDatePictureBox.Name = ResourceStrings.StringTable.Get(14316);
            this.NoDatePictureBox.Size = new System.Drawing.Size(156, 102);
            this.NoDatePictureBox.TabIndex = 0;
            // 
            // QBResultKZJBJ
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.KZJBJAllTabCtr);
            this.Name = ResourceStrings.StringTable.Get(14352);
            this.Size = new System.Drawing.Size(1194, 566);
            this.Load += new System.EventHandler(this.QBResultKZJBJ_Load);
            this.BSJCLeftTabCtr.ResumeLayout(false);
            this.KZJBJLeftTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.KZJBJTreeVeiw)).EndInit();
            this.KZJBJRightTabCtr.ResumeLayout(false);
            this.KZJBJRightTabPage.ResumeLayout(false);
            this.KZJBJTJDJGridTabPage.ResumeLayout(false);
            this.KZJBJTJDJGridTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.combSelectType.InnerListBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.combCompareType.InnerListBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.KZJBJTBJDGridList)).EndInit();
            this.KZJBJRCJGridTabPage.ResumeLayout(false);
            this.KZJBJRCJGridTabPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.KZJBJRCJGridList)).EndInit();
            this.KZJBJAllTabCtr.ResumeLayout(false);
            this.KZJBJHDTabPage.ResumeLayout(false);
            this.KZJBJNDTabPage.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
