namespace TalmeLia.QingBiao.Control.App
{
    partial class QingBiaoChoseFile
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblSplit = new DSkin.Controls.DSkinLabel();
            this.lblClose = new DSkin.Controls.DSkinLabel();
            this.txtZBFilePath = new DSkin.Controls.DSkinLabel();
            this.btnZBScan = new DSkin.Controls.DSkinButton();
            this.baseZBFilePath = new DSkin.Controls.DSkinBaseControl();
            this.lblSelectZBFile = new System.Windows.Forms.Label();
            this.txtTBFilePath = new DSkin.Controls.DSkinLabel();
            this.btnTBScan = new DSkin.Controls.DSkinButton();
            this.baseTBFilePath = new DSkin.Controls.DSkinBaseControl();
            this.lblSelectTBFile = new System.Windows.Forms.Label();
            this.btnQBStart = new DSkin.Controls.DSkinPictureBox();
            this.txtKZJFilePath = new DSkin.Controls.DSkinLabel();
            this.btnKZJScan = new DSkin.Controls.DSkinButton();
            this.baseKZJFilePath = new DSkin.Controls.DSkinBaseControl();
            this.lblSelectKZJFile = new System.Windows.Forms.Label();
            this.lblAsterisk1 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.dSkinToolTip = new DSkin.Controls.DSkinToolTip(this.components);
            this.SuspendLayout();
            // 
            // lblSplit
            // 
            this.lblSplit.BackColor = System.Drawing.Color.FromArgb(223, 231, 243);
            this.lblSplit.Location = new System.Drawing.Point(6, 53);
            this.lblSplit.Margin = new System.Windows.Forms.Padding(0);
            this.lblSplit.Name = "lblSplit";
            this.lblSplit.Size = new System.Drawing.Size(605, 1);
            this.lblSplit.TabIndex = 73;
            // 
            // lblClose
            // 
            this.lblClose.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.confimDialogClose;
            this.lblClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.lblClose.Location = new System.Drawing.Point(595, 19);
            this.lblClose.Name = "lblClose";
            this.lblClose.Size = new System.Drawing.Size(14, 14);
            this.lblClose.TabIndex = 72;
            this.lblClose.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblClose_MouseClick);
            // 
            // txtZBFilePath
            // 
            this.txtZBFilePath.AutoEllipsis = true;
            this.txtZBFilePath.AutoSize = false;
            this.txtZBFilePath.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.txtZBFilePath.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.txtZBFilePath.Location = new System.Drawing.Point(73, 107);
            this.txtZBFilePath.Name = "txtZBFilePath";
            this.txtZBFilePath.Size = new System.Drawing.Size(386, 23);
            this.txtZBFilePath.TabIndex = 118;
            this.txtZBFilePath.Text = "请选择文件路径";
            // 
            // btnZBScan
            // 
            this.btnZBScan.AdaptImage = true;
            this.btnZBScan.BaseColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.btnZBScan.ButtonBorderColor = System.Drawing.Color.Gray;
            this.btnZBScan.ButtonBorderWidth = 1;
            this.btnZBScan.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnZBScan.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnZBScan.Font = new System.Drawing.Font("微软雅黑", 13F);
            this.btnZBScan.ForeColor = System.Drawing.Color.White;
            this.btnZBScan.HoverColor = System.Drawing.Color.Empty;
            this.btnZBScan.HoverImage = null;
            this.btnZBScan.IsPureColor = true;
            this.btnZBScan.Location = new System.Drawing.Point(476, 97);
            this.btnZBScan.Margin = new System.Windows.Forms.Padding(0);
            this.btnZBScan.Name = "btnZBScan";
            this.btnZBScan.NormalImage = null;
            this.btnZBScan.PressColor = System.Drawing.Color.Empty;
            this.btnZBScan.PressedImage = null;
            this.btnZBScan.Radius = 3;
            this.btnZBScan.ShowButtonBorder = false;
            this.btnZBScan.Size = new System.Drawing.Size(90, 42);
            this.btnZBScan.TabIndex = 117;
            this.btnZBScan.Text = "浏览";
            this.btnZBScan.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnZBScan.TextPadding = 0;
            this.btnZBScan.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnZBScan_MouseClick);
            // 
            // baseZBFilePath
            // 
            this.baseZBFilePath.BackColor = System.Drawing.Color.White;
            this.baseZBFilePath.Borders.AllColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseZBFilePath.Borders.BottomColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseZBFilePath.Borders.LeftColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseZBFilePath.Borders.RightColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseZBFilePath.Borders.TopColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseZBFilePath.Location = new System.Drawing.Point(70, 97);
            this.baseZBFilePath.Margin = new System.Windows.Forms.Padding(0);
            this.baseZBFilePath.Name = "baseZBFilePath";
            this.baseZBFilePath.Size = new System.Drawing.Size(390, 42);
            this.baseZBFilePath.TabIndex = 116;
            // 
            // lblSelectZBFile
            // 
            this.lblSelectZBFile.AutoSize = true;
            this.lblSelectZBFile.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblSelectZBFile.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.lblSelectZBFile.Location = new System.Drawing.Point(84, 69);
            this.lblSelectZBFile.Margin = new System.Windows.Forms.Padding(0);
            this.lblSelectZBFile.Name = "lblSelectZBFile";
            this.lblSelectZBFile.Size = new System.Drawing.Size(213, 24);
            this.lblSelectZBFile.TabIndex = 115;
            this.lblSelectZBFile.Text = "请选择投标文件";
            this.lblSelectZBFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // txtTBFilePath
            // 
            this.txtTBFilePath.AutoEllipsis = true;
            this.txtTBFilePath.AutoSize = false;
            this.txtTBFilePath.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.txtTBFilePath.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.txtTBFilePath.Location = new System.Drawing.Point(72, 196);
            this.txtTBFilePath.Name = "txtTBFilePath";
            this.txtTBFilePath.Size = new System.Drawing.Size(386, 23);
            this.txtTBFilePath.TabIndex = 122;
            this.txtTBFilePath.Text = "请选择文件路径";
            // 
            // btnTBScan
            // 
            this.btnTBScan.AdaptImage = true;
            this.btnTBScan.BaseColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.btnTBScan.ButtonBorderColor = System.Drawing.Color.Gray;
            this.btnTBScan.ButtonBorderWidth = 1;
            this.btnTBScan.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnTBScan.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnTBScan.Font = new System.Drawing.Font("微软雅黑", 13F);
            this.btnTBScan.ForeColor = System.Drawing.Color.White;
            this.btnTBScan.HoverColor = System.Drawing.Color.Empty;
            this.btnTBScan.HoverImage = null;
            this.btnTBScan.IsPureColor = true;
            this.btnTBScan.Location = new System.Drawing.Point(476, 185);
            this.btnTBScan.Margin = new System.Windows.Forms.Padding(0);
            this.btnTBScan.Name = "btnTBScan";
            this.btnTBScan.NormalImage = null;
            this.btnTBScan.PressColor = System.Drawing.Color.Empty;
            this.btnTBScan.PressedImage = null;
            this.btnTBScan.Radius = 3;
            this.btnTBScan.ShowButtonBorder = false;
            this.btnTBScan.Size = new System.Drawing.Size(90, 42);
            this.btnTBScan.TabIndex = 121;
            this.btnTBScan.Text = "浏览";
            this.btnTBScan.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnTBScan.TextPadding = 0;
            this.btnTBScan.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnTBScan_MouseClick);
            // 
            // baseTBFilePath
            // 
            this.baseTBFilePath.BackColor = System.Drawing.Color.White;
            this.baseTBFilePath.Borders.AllColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseTBFilePath.Borders.BottomColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseTBFilePath.Borders.LeftColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseTBFilePath.Borders.RightColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseTBFilePath.Borders.TopColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseTBFilePath.Location = new System.Drawing.Point(69, 185);
            this.baseTBFilePath.Margin = new System.Windows.Forms.Padding(0);
            this.baseTBFilePath.Name = "baseTBFilePath";
            this.baseTBFilePath.Size = new System.Drawing.Size(390, 42);
            this.baseTBFilePath.TabIndex = 120;
            // 
            // lblSelectTBFile
            // 
            this.lblSelectTBFile.AutoSize = true;
            this.lblSelectTBFile.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblSelectTBFile.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.lblSelectTBFile.Location = new System.Drawing.Point(89, 157);
            this.lblSelectTBFile.Margin = new System.Windows.Forms.Padding(0);
            this.lblSelectTBFile.Name = "lblSelectTBFile";
            this.lblSelectTBFile.Size = new System.Drawing.Size(262, 24);
            this.lblSelectTBFile.TabIndex = 119;
            this.lblSelectTBFile.Text = "请选择招标文件";
            this.lblSelectTBFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // btnQBStart
            // 
            this.btnQBStart.BackgroundImage = global::TalmeLia.QingBiao.Control.Properties.Resources.qbbtn;
            this.btnQBStart.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnQBStart.Image = null;
            this.btnQBStart.Images = null;
            this.btnQBStart.Location = new System.Drawing.Point(218, 331);
            this.btnQBStart.Name = "btnQBStart";
            this.btnQBStart.Size = new System.Drawing.Size(175, 42);
            this.btnQBStart.TabIndex = 124;
            this.btnQBStart.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnQB_MouseClick);
            // 
            // txtKZJFilePath
            // 
            this.txtKZJFilePath.AutoEllipsis = true;
            this.txtKZJFilePath.AutoSize = false;
            this.txtKZJFilePath.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.txtKZJFilePath.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
            this.txtKZJFilePath.Location = new System.Drawing.Point(72, 280);
            this.txtKZJFilePath.Name = "txtKZJFilePath";
            this.txtKZJFilePath.Size = new System.Drawing.Size(386, 23);
            this.txtKZJFilePath.TabIndex = 128;
            this.txtKZJFilePath.Text = "请选择文件路径";
            // 
            // btnKZJScan
            // 
            this.btnKZJScan.AdaptImage = true;
            this.btnKZJScan.BaseColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.btnKZJScan.ButtonBorderColor = System.Drawing.Color.Gray;
            this.btnKZJScan.ButtonBorderWidth = 1;
            this.btnKZJScan.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnKZJScan.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnKZJScan.Font = new System.Drawing.Font("微软雅黑", 13F);
            this.btnKZJScan.ForeColor = System.Drawing.Color.White;
            this.btnKZJScan.HoverColor = System.Drawing.Color.Empty;
            this.btnKZJScan.HoverImage = null;
            this.btnKZJScan.IsPureColor = true;
            this.btnKZJScan.Location = new System.Drawing.Point(476, 269);
            this.btnKZJScan.Margin = new System.Windows.Forms.Padding(0);
            this.btnKZJScan.Name = "btnKZJScan";
            this.btnKZJScan.NormalImage = null;
            this.btnKZJScan.PressColor = System.Drawing.Color.Empty;
            this.btnKZJScan.PressedImage = null;
            this.btnKZJScan.Radius = 3;
            this.btnKZJScan.ShowButtonBorder = false;
            this.btnKZJScan.Size = new System.Drawing.Size(90, 42);
            this.btnKZJScan.TabIndex = 127;
            this.btnKZJScan.Text = "浏览";
            this.btnKZJScan.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.btnKZJScan.TextPadding = 0;
            this.btnKZJScan.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnKZJScan_MouseClick);
            // 
            // baseKZJFilePath
            // 
            this.baseKZJFilePath.BackColor = System.Drawing.Color.White;
            this.baseKZJFilePath.Borders.AllColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseKZJFilePath.Borders.BottomColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseKZJFilePath.Borders.LeftColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseKZJFilePath.Borders.RightColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseKZJFilePath.Borders.TopColor = System.Drawing.Color.FromArgb(195, 209, 233);
            this.baseKZJFilePath.Location = new System.Drawing.Point(69, 269);
            this.baseKZJFilePath.Margin = new System.Windows.Forms.Padding(0);
            this.baseKZJFilePath.Name = "baseKZJFilePath";
            this.baseKZJFilePath.Size = new System.Drawing.Size(390, 42);
            this.baseKZJFilePath.TabIndex = 126;
            // 
            // lblSelectKZJFile
            // 
            this.lblSelectKZJFile.AutoSize = true;
            this.lblSelectKZJFile.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblSelectKZJFile.ForeColor = System.Drawing.Color.FromArgb(65, 65, 65);
            this.lblSelectKZJFile.Location = new System.Drawing.Point(84, 241);
            this.lblSelectKZJFile.Margin = new System.Windows.Forms.Padding(0);
            this.lblSelectKZJFile.Name = "lblSelectKZJFile";
            this.lblSelectKZJFile.Size = new System.Drawing.Size(244, 24);
            this.lblSelectKZJFile.TabIndex = 125;
            this.lblSelectKZJFile.Text = "请选择控制价文件";
            this.lblSelectKZJFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblAsterisk1
            // 
            this.lblAsterisk1.AutoSize = true;
            this.lblAsterisk1.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lblAsterisk1.ForeColor = System.Drawing.Color.Red;
            this.lblAsterisk1.Location = new System.Drawing.Point(68, 70);
            this.lblAsterisk1.Margin = new System.Windows.Forms.Padding(0);
            this.lblAsterisk1.Name = "lblAsterisk1";
            this.lblAsterisk1.Size = new System.Drawing.Size(21, 25);
            this.lblAsterisk1.TabIndex = 130;
            this.lblAsterisk1.Text = "*";
            this.lblAsterisk1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(68, 157);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(21, 25);
            this.label1.TabIndex = 131;
            this.label1.Text = "*";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // dSkinToolTip
            // 
            this.dSkinToolTip.AutoPopDelay = 5000;
            this.dSkinToolTip.BackColor = System.Drawing.Color.White;
            this.dSkinToolTip.Border = System.Drawing.Color.Transparent;
            this.dSkinToolTip.InitialDelay = 500;
            this.dSkinToolTip.Opacity = 0.9D;
            this.dSkinToolTip.OwnerDraw = true;
            this.dSkinToolTip.ReshowDelay = 800;
            this.dSkinToolTip.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // QingBiaoChoseFile
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.CanResize = false;
            this.CaptionColor = System.Drawing.Color.FromArgb(61, 146, 245);
            this.CaptionFont = new System.Drawing.Font("微软雅黑", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.CaptionHeight = 50;
            this.CaptionOffset = new System.Drawing.Point(5, 10);
            this.ClientSize = new System.Drawing.Size(632, 400);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblAsterisk1);
            this.Controls.Add(this.txtKZJFilePath);
            this.Controls.Add(this.btnKZJScan);
            this.Controls.Add(this.baseKZJFilePath);
            this.Controls.Add(this.lblSelectKZJFile);
            this.Controls.Add(this.btnQBStart);
            this.Controls.Add(this.txtTBFilePath);
            this.Controls.Add(this.btnTBScan);
            this.Controls.Add(this.baseTBFilePath);
            this.Controls.Add(this.lblSelectTBFile);
            this.Controls.Add(this.txtZBFilePath);
            this.Controls.Add(this.btnZBScan);
            this.Controls.Add(this.baseZBFilePath);
            this.Controls.Add(this.lblSelectZBFile);
            this.Controls.Add(this.lblSplit);
            this.Controls.Add(this.lblClose);
            this.Cursor = System.Windows.Forms.Cursors.No;
            this.DoubleClickMaximized = false;
            this.DrawIcon = false;
            this.EnableAnimation = false;
            this.ForeColor = System.Drawing.Color.FromArgb(63, 150, 252);
            this.Name = "QingBiaoChoseFile";
            this.ShadowColor = System.Drawing.Color.FromArgb(226, 231, 238);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ShowShadow = true;
            this.ShowSystemButtons = false;
            this.Text = "清标";
            this.Load += new System.EventHandler(this.QingBiaoChoseFile_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private DSkin.Controls.DSkinLabel lblSplit;
        private DSkin.Controls.DSkinLabel lblClose;
        private DSkin.Controls.DSkinLabel txtZBFilePath;
        private DSkin.Controls.DSkinButton btnZBScan;
        private DSkin.Controls.DSkinBaseControl baseZBFilePath;
        private System.Windows.Forms.Label lblSelectZBFile;
        private DSkin.Controls.DSkinLabel txtTBFilePath;
        private DSkin.Controls.DSkinButton btnTBScan;
        private DSkin.Controls.DSkinBaseControl baseTBFilePath;
        private System.Windows.Forms.Label lblSelectTBFile;
        private DSkin.Controls.DSkinPictureBox btnQBStart;
        private DSkin.Controls.DSkinLabel txtKZJFilePath;
        private DSkin.Controls.DSkinButton btnKZJScan;
        private DSkin.Controls.DSkinBaseControl baseKZJFilePath;
        private System.Windows.Forms.Label lblSelectKZJFile;
        private System.Windows.Forms.Label lblAsterisk1;
        private System.Windows.Forms.Label label1;
        private DSkin.Controls.DSkinToolTip dSkinToolTip;
    }
}
