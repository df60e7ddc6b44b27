namespace ZaldaLio.Common
{
    partial class ErrorSender
    {
        private System.ComponentModel.IContainer components = null;
        private DSkin.Controls.DSkinCheckBox chkSendProjectFile;
        private AlvorioCtlDSkin.Controls.BlueButton SubmitBtn;
        private System.Windows.Forms.Label lblName;
        private DSkin.Controls.DSkinTextBox txtName;
        private DSkin.Controls.DSkinTextBox txtTel;
        private System.Windows.Forms.Label lblTel;
        private DSkin.Controls.DSkinTextBox txtEmail;
        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.Label lblError;
        private DSkin.Controls.DSkinTextBox txtError;
        private DSkin.Controls.DSkinTextBox txtSysInfo;
        private System.Windows.Forms.Label lblSysInfo;
        private DSkin.Controls.DSkinTextBox txtDes;
        private System.Windows.Forms.Label lblDes;
        private AlvorioCtlDSkin.Controls.WhiteBlueButton CancelBtn;
        private System.Windows.Forms.Label lblNameRequired;
        private System.Windows.Forms.Label lblTelRequired;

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
            this.chkSendProjectFile = new DSkin.Controls.DSkinCheckBox();
            this.SubmitBtn = new AlvorioCtlDSkin.Controls.BlueButton();
            this.lblName = new System.Windows.Forms.Label();
            this.txtName = new DSkin.Controls.DSkinTextBox();
            this.txtTel = new DSkin.Controls.DSkinTextBox();
            this.lblTel = new System.Windows.Forms.Label();
            this.txtEmail = new DSkin.Controls.DSkinTextBox();
            this.lblEmail = new System.Windows.Forms.Label();
            this.lblError = new System.Windows.Forms.Label();
            this.txtError = new DSkin.Controls.DSkinTextBox();
            this.txtSysInfo = new DSkin.Controls.DSkinTextBox();
            this.lblSysInfo = new System.Windows.Forms.Label();
            this.txtDes = new DSkin.Controls.DSkinTextBox();
            this.lblDes = new System.Windows.Forms.Label();
            this.CancelBtn = new AlvorioCtlDSkin.Controls.WhiteBlueButton();
            this.lblNameRequired = new System.Windows.Forms.Label();
            this.lblTelRequired = new System.Windows.Forms.Label();
            this.mainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // panTop
            // 
            this.panTop.Size = new System.Drawing.Size(478, 48);
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.chkSendProjectFile);
            this.mainPanel.Controls.Add(this.CancelBtn);
            this.mainPanel.Controls.Add(this.SubmitBtn);
            this.mainPanel.Size = new System.Drawing.Size(478, 353);
            // 
            // chkSendProjectFile
            // 
            this.chkSendProjectFile.CheckAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.chkSendProjectFile.Checked = false;
            this.chkSendProjectFile.CheckFlagColor = System.Drawing.Color.FromArgb(93, 151, 2);
            this.chkSendProjectFile.CheckFlagColorDisabled = System.Drawing.Color.Gray;
            this.chkSendProjectFile.CheckRectBackColorDisabled = System.Drawing.Color.Silver;
            this.chkSendProjectFile.CheckRectBackColorHighLight = System.Drawing.Color.White;
            this.chkSendProjectFile.CheckRectBackColorNormal = System.Drawing.Color.White;
            this.chkSendProjectFile.CheckRectBackColorPressed = System.Drawing.Color.FromArgb(239, 226, 188);
            this.chkSendProjectFile.CheckRectColor = System.Drawing.Color.DodgerBlue;
            this.chkSendProjectFile.CheckRectColorDisabled = System.Drawing.Color.Gray;
            this.chkSendProjectFile.CheckRectWidth = 14;
            this.chkSendProjectFile.CheckState = System.Windows.Forms.CheckState.Unchecked;
            this.chkSendProjectFile.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.chkSendProjectFile.ForeColor = System.Drawing.Color.Black;
            this.chkSendProjectFile.InnerPaddingWidth = 2;
            this.chkSendProjectFile.InnerRectInflate = 3;
            this.chkSendProjectFile.Location = new System.Drawing.Point(19, 307);
            this.chkSendProjectFile.Name = "chkSendProjectFile";
            this.chkSendProjectFile.Size = new System.Drawing.Size(124, 21);
            this.chkSendProjectFile.SpaceBetweenCheckMarkAndText = 3;
            this.chkSendProjectFile.TabIndex = 0;
            this.chkSendProjectFile.Text = "发送项目文件";
            this.chkSendProjectFile.TextColorDisabled = System.Drawing.Color.Gray;
            this.chkSendProjectFile.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
            // 
            // SubmitBtn
            // 
            this.SubmitBtn.AutoSize = false;
            this.SubmitBtn.BaseColor = System.Drawing.Color.FromArgb(46, 108, 249);
            this.SubmitBtn.ButtonBorderWidth = 1;
            this.SubmitBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.SubmitBtn.DialogResult = System.Windows.Forms.DialogResult.None;
            this.SubmitBtn.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.SubmitBtn.ForeColor = System.Drawing.Color.White;
            this.SubmitBtn.HoverColor = System.Drawing.Color.FromArgb(72, 128, 255);
            this.SubmitBtn.HoverImage = null;
            this.SubmitBtn.Location = new System.Drawing.Point(289, 302);
            this.SubmitBtn.Margin = new System.Windows.Forms.Padding(0);
            this.SubmitBtn.Name = "SubmitBtn";
            this.SubmitBtn.NormalImage = null;
            this.SubmitBtn.PressColor = System.Drawing.Color.FromArgb(72, 128, 255);
            this.SubmitBtn.PressedImage = null;
            this.SubmitBtn.Radius = 4;
            this.SubmitBtn.ShowButtonBorder = true;
            this.SubmitBtn.Size = new System.Drawing.Size(74, 32);
            this.SubmitBtn.TabIndex = 1;
            this.SubmitBtn.Text = "提交";
            this.SubmitBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.SubmitBtn.TextInnerPadding = new System.Windows.Forms.Padding(13, 6, 13, 5);
            this.SubmitBtn.TextPadding = 0;
            this.SubmitBtn.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            this.SubmitBtn.Click += new System.EventHandler(this.SubmitBtn_Click);
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.ForeColor = System.Drawing.Color.Black;
            this.lblName.Location = new System.Drawing.Point(28, 100);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(56, 17);
            this.lblName.TabIndex = 2;
            this.lblName.Text = "姓名：";
            // 
            // txtName
            // 
            this.txtName.BitmapCache = false;
            this.txtName.BorderColor = System.Drawing.Color.Silver;
            this.txtName.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtName.ForeColor = System.Drawing.Color.Black;
            this.txtName.Location = new System.Drawing.Point(80, 98);
            this.txtName.Name = "txtName";
            this.txtName.Size = new System.Drawing.Size(367, 21);
            this.txtName.TabIndex = 3;
            this.txtName.TransparencyKey = System.Drawing.Color.Empty;
            this.txtName.WaterFont = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtName.WaterText = "";
            this.txtName.WaterTextOffset = new System.Drawing.Point(0, 0);
            // 
            // txtTel
            // 
            this.txtTel.BitmapCache = false;
            this.txtTel.BorderColor = System.Drawing.Color.Silver;
            this.txtTel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtTel.ForeColor = System.Drawing.Color.Black;
            this.txtTel.Location = new System.Drawing.Point(80, 130);
            this.txtTel.Name = "txtTel";
            this.txtTel.Size = new System.Drawing.Size(367, 21);
            this.txtTel.TabIndex = 5;
            this.txtTel.TransparencyKey = System.Drawing.Color.Empty;
            this.txtTel.WaterFont = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtTel.WaterText = "";
            this.txtTel.WaterTextOffset = new System.Drawing.Point(0, 0);
            // 
            // lblTel
            // 
            this.lblTel.AutoSize = true;
            this.lblTel.ForeColor = System.Drawing.Color.Black;
            this.lblTel.Location = new System.Drawing.Point(16, 132);
            this.lblTel.Name = "lblTel";
            this.lblTel.Size = new System.Drawing.Size(68, 17);
            this.lblTel.TabIndex = 4;
            this.lblTel.Text = "联系电话：";
            // 
            // txtEmail
            // 
            this.txtEmail.BitmapCache = false;
            this.txtEmail.BorderColor = System.Drawing.Color.Silver;
            this.txtEmail.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtEmail.Location = new System.Drawing.Point(80, 162);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(367, 21);
            this.txtEmail.TabIndex = 7;
            this.txtEmail.TransparencyKey = System.Drawing.Color.Empty;
            this.txtEmail.WaterFont = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtEmail.WaterText = "";
            this.txtEmail.WaterTextOffset = new System.Drawing.Point(0, 0);
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.ForeColor = System.Drawing.Color.Black;
            this.lblEmail.Location = new System.Drawing.Point(16, 164);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Size = new System.Drawing.Size(68, 17);
            this.lblEmail.TabIndex = 6;
            this.lblEmail.Text = "电子邮箱：";
            // 
            // lblError
            // 
            this.lblError.AutoSize = true;
            this.lblError.ForeColor = System.Drawing.Color.Black;
            this.lblError.Location = new System.Drawing.Point(16, 195);
            this.lblError.Name = "lblError";
            this.lblError.Size = new System.Drawing.Size(68, 17);
            this.lblError.TabIndex = 8;
            this.lblError.Text = "错误信息：";
            // 
            // txtError
            // 
            this.txtError.BackColor = System.Drawing.Color.White;
            this.txtError.BitmapCache = false;
            this.txtError.BorderColor = System.Drawing.Color.Silver;
            this.txtError.Location = new System.Drawing.Point(80, 193);
            this.txtError.Multiline = true;
            this.txtError.Name = "txtError";
            this.txtError.ReadOnly = true;
            this.txtError.Size = new System.Drawing.Size(367, 32);
            this.txtError.TabIndex = 9;
            this.txtError.TransparencyKey = System.Drawing.Color.Empty;
            this.txtError.WaterFont = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtError.WaterText = "";
            this.txtError.WaterTextOffset = new System.Drawing.Point(0, 0);
            // 
            // txtSysInfo
            // 
            this.txtSysInfo.BackColor = System.Drawing.Color.White;
            this.txtSysInfo.BitmapCache = false;
            this.txtSysInfo.BorderColor = System.Drawing.Color.Silver;
            this.txtSysInfo.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.txtSysInfo.Location = new System.Drawing.Point(80, 67);
            this.txtSysInfo.Name = "txtSysInfo";
            this.txtSysInfo.ReadOnly = true;
            this.txtSysInfo.Size = new System.Drawing.Size(367, 21);
            this.txtSysInfo.TabIndex = 12;
            this.txtSysInfo.TransparencyKey = System.Drawing.Color.Empty;
            this.txtSysInfo.WaterFont = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtSysInfo.WaterText = "";
            this.txtSysInfo.WaterTextOffset = new System.Drawing.Point(0, 0);
            // 
            // lblSysInfo
            // 
            this.lblSysInfo.AutoSize = true;
            this.lblSysInfo.ForeColor = System.Drawing.Color.Black;
            this.lblSysInfo.Location = new System.Drawing.Point(28, 69);
            this.lblSysInfo.Name = "lblSysInfo";
            this.lblSysInfo.Size = new System.Drawing.Size(56, 17);
            this.lblSysInfo.TabIndex = 11;
            this.lblSysInfo.Text = "系统：";
            // 
            // txtDes
            // 
            this.txtDes.AcceptsReturn = true;
            this.txtDes.AcceptsTab = true;
            this.txtDes.BitmapCache = false;
            this.txtDes.BorderColor = System.Drawing.Color.Silver;
            this.txtDes.Location = new System.Drawing.Point(80, 234);
            this.txtDes.Multiline = true;
            this.txtDes.Name = "txtDes";
            this.txtDes.Size = new System.Drawing.Size(367, 98);
            this.txtDes.TabIndex = 14;
            this.txtDes.TransparencyKey = System.Drawing.Color.Empty;
            this.txtDes.WaterFont = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.txtDes.WaterText = "";
            this.txtDes.WaterTextOffset = new System.Drawing.Point(0, 0);
            // 
            // lblDes
            // 
            this.lblDes.AutoSize = true;
            this.lblDes.ForeColor = System.Drawing.Color.Black;
            this.lblDes.Location = new System.Drawing.Point(16, 236);
            this.lblDes.Name = "lblDes";
            this.lblDes.Size = new System.Drawing.Size(68, 17);
            this.lblDes.TabIndex = 13;
            this.lblDes.Text = "问题描述：";
            // 
            // CancelBtn
            // 
            this.CancelBtn.ButtonBorderWidth = 1;
            this.CancelBtn.Cursor = System.Windows.Forms.Cursors.Hand;
            this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelBtn.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.CancelBtn.ForeColor = System.Drawing.Color.FromArgb(46, 108, 249);
            this.CancelBtn.HoverColor = System.Drawing.Color.FromArgb(245, 248, 255);
            this.CancelBtn.HoverImage = null;
            this.CancelBtn.Location = new System.Drawing.Point(373, 302);
            this.CancelBtn.Margin = new System.Windows.Forms.Padding(0);
            this.CancelBtn.Name = "CancelBtn";
            this.CancelBtn.NormalImage = null;
            this.CancelBtn.PressColor = System.Drawing.Color.FromArgb(245, 248, 255);
            this.CancelBtn.PressedImage = null;
            this.CancelBtn.Radius = 4;
            this.CancelBtn.ShowButtonBorder = true;
            this.CancelBtn.Size = new System.Drawing.Size(74, 32);
            this.CancelBtn.TabIndex = 15;
            this.CancelBtn.Text = "取消";
            this.CancelBtn.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.CancelBtn.TextInnerPadding = new System.Windows.Forms.Padding(13, 6, 13, 5);
            this.CancelBtn.TextPadding = 0;
            this.CancelBtn.TextRenderMode = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // lblNameRequired
            // 
            this.lblNameRequired.AutoSize = true;
            this.lblNameRequired.ForeColor = System.Drawing.Color.Red;
            this.lblNameRequired.Location = new System.Drawing.Point(447, 102);
            this.lblNameRequired.Name = "lblNameRequired";
            this.lblNameRequired.Size = new System.Drawing.Size(13, 17);
            this.lblNameRequired.TabIndex = 16;
            this.lblNameRequired.Text = "*";
            // 
            // lblTelRequired
            // 
            this.lblTelRequired.AutoSize = true;
            this.lblTelRequired.ForeColor = System.Drawing.Color.Red;
            this.lblTelRequired.Location = new System.Drawing.Point(447, 134);
            this.lblTelRequired.Name = "lblTelRequired";
            this.lblTelRequired.Size = new System.Drawing.Size(13, 17);
            this.lblTelRequired.TabIndex = 17;
            this.lblTelRequired.Text = "*";
            // 
            // ErrorSender
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.CancelBtn;
            this.ClientSize = new System.Drawing.Size(478, 401);
            this.CloseBox.Size = new System.Drawing.Size(45, 45);
            this.Controls.Add(this.txtTel);
            this.Controls.Add(this.txtName);
            this.Controls.Add(this.lblTelRequired);
            this.Controls.Add(this.lblNameRequired);
            this.Controls.Add(this.txtDes);
            this.Controls.Add(this.lblDes);
            this.Controls.Add(this.txtSysInfo);
            this.Controls.Add(this.lblSysInfo);
            this.Controls.Add(this.txtError);
            this.Controls.Add(this.lblError);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.lblTel);
            this.Controls.Add(this.lblName);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "errorsend";
            this.ShowMaxButton = false;
            this.ShowMinButton = false;
            this.Text = "错误反馈";
            this.Load += new System.EventHandler(this.ErrorSender_Load);
            this.Controls.SetChildIndex(this.panTop, 0);
            this.Controls.SetChildIndex(this.mainPanel, 0);
            this.Controls.SetChildIndex(this.lblName, 0);
            this.Controls.SetChildIndex(this.lblTel, 0);
            this.Controls.SetChildIndex(this.lblEmail, 0);
            this.Controls.SetChildIndex(this.txtEmail, 0);
            this.Controls.SetChildIndex(this.lblError, 0);
            this.Controls.SetChildIndex(this.txtError, 0);
            this.Controls.SetChildIndex(this.lblSysInfo, 0);
            this.Controls.SetChildIndex(this.txtSysInfo, 0);
            this.Controls.SetChildIndex(this.lblDes, 0);
            this.Controls.SetChildIndex(this.txtDes, 0);
            this.Controls.SetChildIndex(this.lblNameRequired, 0);
            this.Controls.SetChildIndex(this.lblTelRequired, 0);
            this.Controls.SetChildIndex(this.txtName, 0);
            this.Controls.SetChildIndex(this.txtTel, 0);
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
