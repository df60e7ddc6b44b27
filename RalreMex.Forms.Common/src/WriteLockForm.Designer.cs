namespace RalreMex.Forms.Common
{
  partial class WriteLockForm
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

    #region Windows 窗体设计器生成的代码

    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(WriteLockForm));
      this.lblYTJ = new System.Windows.Forms.Label();
      this.lblClose = new DSkin.Controls.DSkinLabel();
      this.lblSplit = new DSkin.Controls.DSkinLabel();
      this.btnConfirm = new DSkin.Controls.DSkinButton();
      this.baseSMFile = new DSkin.Controls.DSkinBaseControl();
      this.btnSelectFile = new DSkin.Controls.DSkinButton();
      this.lblStarYTJ = new DSkin.Controls.DSkinLabel();
      this.lblSMFile = new DSkin.Controls.DSkinLabel();
      this.fileTooltip = new System.Windows.Forms.ToolTip(this.components);
      this.lblLocklInfo = new DSkin.Controls.DSkinLabel();
      this.SuspendLayout();
      // 
      // lblYTJ
      // 
      this.lblYTJ.AutoSize = true;
      this.lblYTJ.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.lblYTJ.ForeColor = System.Drawing.Color.FromArgb(51, 51, 51);
      this.lblYTJ.Location = new System.Drawing.Point(64, 81);
      this.lblYTJ.Margin = new System.Windows.Forms.Padding(0);
      this.lblYTJ.Name = "lblYTJ";
      this.lblYTJ.Size = new System.Drawing.Size(136, 24);
      this.lblYTJ.TabIndex = 59;
      this.lblYTJ.Text = "升级锁文件";
      this.lblYTJ.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // lblClose
      // 
      this.lblClose.AutoSize = false;
      this.lblClose.BackgroundImage = global::RalreMex.Properties.Resources.commonClose;
      this.lblClose.Cursor = System.Windows.Forms.Cursors.Hand;
      this.lblClose.Location = new System.Drawing.Point(662, 23);
      this.lblClose.Margin = new System.Windows.Forms.Padding(0);
      this.lblClose.Name = "lblClose";
      this.lblClose.Size = new System.Drawing.Size(14, 14);
      this.lblClose.TabIndex = 66;
      this.lblClose.MouseClick += new System.Windows.Forms.MouseEventHandler(this.lblClose_MouseClick);
      // 
      // lblSplit
      // 
      this.lblSplit.BackColor = System.Drawing.Color.FromArgb(223, 231, 243);
      this.lblSplit.Location = new System.Drawing.Point(19, 52);
      this.lblSplit.Margin = new System.Windows.Forms.Padding(0);
      this.lblSplit.Name = "lblSplit";
      this.lblSplit.Size = new System.Drawing.Size(660, 1);
      this.lblSplit.TabIndex = 67;
      // 
      // btnConfirm
      // 
      this.btnConfirm.AdaptImage = true;
      this.btnConfirm.BackColor = System.Drawing.Color.White;
      this.btnConfirm.BackgroundImage = global::RalreMex.Properties.Resources.commonBtnBg;
      this.btnConfirm.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.btnConfirm.BaseColor = System.Drawing.Color.Empty;
      this.btnConfirm.ButtonBorderColor = System.Drawing.Color.Gray;
      this.btnConfirm.ButtonBorderWidth = 1;
      this.btnConfirm.Cursor = System.Windows.Forms.Cursors.Hand;
      this.btnConfirm.DialogResult = System.Windows.Forms.DialogResult.None;
      this.btnConfirm.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
      this.btnConfirm.ForeColor = System.Drawing.Color.White;
      this.btnConfirm.HoverColor = System.Drawing.Color.Empty;
      this.btnConfirm.HoverImage = null;
      this.btnConfirm.IsPureColor = true;
      this.btnConfirm.Location = new System.Drawing.Point(268, 165);
      this.btnConfirm.Margin = new System.Windows.Forms.Padding(0);
      this.btnConfirm.Name = "btnConfirm";
      this.btnConfirm.NormalImage = null;
      this.btnConfirm.PressColor = System.Drawing.Color.Empty;
      this.btnConfirm.PressedImage = null;
      this.btnConfirm.Radius = 3;
      this.btnConfirm.ShowButtonBorder = false;
      this.btnConfirm.Size = new System.Drawing.Size(175, 42);
      this.btnConfirm.TabIndex = 100;
      this.btnConfirm.Text = "升级";
      this.btnConfirm.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.btnConfirm.TextPadding = 0;
      this.btnConfirm.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnSure_MouseClick);
      // 
      // baseSMFile
      // 
      this.baseSMFile.BackColor = System.Drawing.Color.White;
      this.baseSMFile.Borders.AllColor = System.Drawing.Color.FromArgb(195, 209, 233);
      this.baseSMFile.Borders.BottomColor = System.Drawing.Color.FromArgb(195, 209, 233);
      this.baseSMFile.Borders.LeftColor = System.Drawing.Color.FromArgb(195, 209, 233);
      this.baseSMFile.Borders.RightColor = System.Drawing.Color.FromArgb(195, 209, 233);
      this.baseSMFile.Borders.TopColor = System.Drawing.Color.FromArgb(195, 209, 233);
      this.baseSMFile.Location = new System.Drawing.Point(55, 116);
      this.baseSMFile.Margin = new System.Windows.Forms.Padding(0);
      this.baseSMFile.Name = "baseSMFile";
      this.baseSMFile.Size = new System.Drawing.Size(470, 40);
      this.baseSMFile.TabIndex = 102;
      // 
      // btnSelectFile
      // 
      this.btnSelectFile.AdaptImage = true;
      this.btnSelectFile.BaseColor = System.Drawing.Color.FromArgb(61, 146, 245);
      this.btnSelectFile.ButtonBorderColor = System.Drawing.Color.Gray;
      this.btnSelectFile.ButtonBorderWidth = 1;
      this.btnSelectFile.Cursor = System.Windows.Forms.Cursors.Hand;
      this.btnSelectFile.DialogResult = System.Windows.Forms.DialogResult.None;
      this.btnSelectFile.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.btnSelectFile.ForeColor = System.Drawing.Color.White;
      this.btnSelectFile.HoverColor = System.Drawing.Color.Empty;
      this.btnSelectFile.HoverImage = null;
      this.btnSelectFile.IsPureColor = true;
      this.btnSelectFile.Location = new System.Drawing.Point(546, 116);
      this.btnSelectFile.Margin = new System.Windows.Forms.Padding(0);
      this.btnSelectFile.Name = "btnSelectFile";
      this.btnSelectFile.NormalImage = null;
      this.btnSelectFile.PressColor = System.Drawing.Color.Empty;
      this.btnSelectFile.PressedImage = null;
      this.btnSelectFile.Radius = 3;
      this.btnSelectFile.ShowButtonBorder = false;
      this.btnSelectFile.Size = new System.Drawing.Size(90, 40);
      this.btnSelectFile.TabIndex = 103;
      this.btnSelectFile.Text = "选择";
      this.btnSelectFile.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.btnSelectFile.TextPadding = 0;
      this.btnSelectFile.MouseClick += new System.Windows.Forms.MouseEventHandler(this.btnUp_MouseClick);
      // 
      // lblStarYTJ
      // 
      this.lblStarYTJ.BackColor = System.Drawing.Color.White;
      this.lblStarYTJ.EffectColor = System.Drawing.Color.Empty;
      this.lblStarYTJ.Font = new System.Drawing.Font("微软雅黑", 12F);
      this.lblStarYTJ.ForeColor = System.Drawing.Color.Red;
      this.lblStarYTJ.Location = new System.Drawing.Point(48, 81);
      this.lblStarYTJ.Name = "lblStarYTJ";
      this.lblStarYTJ.Size = new System.Drawing.Size(13, 24);
      this.lblStarYTJ.TabIndex = 109;
      this.lblStarYTJ.Text = "*";
      // 
      // lblSMFile
      // 
      this.lblSMFile.AutoEllipsis = true;
      this.lblSMFile.AutoSize = false;
      this.lblSMFile.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.lblSMFile.ForeColor = System.Drawing.Color.FromArgb(153, 153, 153);
      this.lblSMFile.Location = new System.Drawing.Point(60, 121);
      this.lblSMFile.Margin = new System.Windows.Forms.Padding(0);
      this.lblSMFile.Name = "lblSMFile";
      this.lblSMFile.Size = new System.Drawing.Size(460, 30);
      this.lblSMFile.TabIndex = 113;
      this.lblSMFile.Text = "请选择您需要升级的升级锁文件...";
      this.lblSMFile.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      this.lblSMFile.TextInnerPadding = new System.Windows.Forms.Padding(5);
      // 
      // fileTooltip
      // 
      this.fileTooltip.BackColor = System.Drawing.Color.White;
      // 
      // lblLocklInfo
      // 
      this.lblLocklInfo.AutoEllipsis = true;
      this.lblLocklInfo.AutoSize = false;
      this.lblLocklInfo.BackColor = System.Drawing.Color.FromArgb(255, 248, 235);
      this.lblLocklInfo.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
      this.lblLocklInfo.ForeColor = System.Drawing.Color.FromArgb(255, 128, 0);
      this.lblLocklInfo.Location = new System.Drawing.Point(0, 221);
      this.lblLocklInfo.Margin = new System.Windows.Forms.Padding(0);
      this.lblLocklInfo.Name = "lblLocklInfo";
      this.lblLocklInfo.Size = new System.Drawing.Size(700, 79);
      this.lblLocklInfo.TabIndex = 115;
      this.lblLocklInfo.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      this.lblLocklInfo.TextInnerPadding = new System.Windows.Forms.Padding(5);
      // 
      // WriteLockForm
      // 
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
      this.BackColor = System.Drawing.Color.White;
      this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
      this.CanResize = false;
      this.CaptionColor = System.Drawing.Color.FromArgb(61, 146, 245);
      this.CaptionFont = new System.Drawing.Font("微软雅黑", 20F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
      this.CaptionHeight = 55;
      this.CaptionOffset = new System.Drawing.Point(10, 10);
      this.CaptionShowMode = DSkin.TextShowModes.Ordinary;
      this.ClientSize = new System.Drawing.Size(700, 300);
      this.Controls.Add(this.lblLocklInfo);
      this.Controls.Add(this.lblSMFile);
      this.Controls.Add(this.lblStarYTJ);
      this.Controls.Add(this.btnSelectFile);
      this.Controls.Add(this.baseSMFile);
      this.Controls.Add(this.btnConfirm);
      this.Controls.Add(this.lblSplit);
      this.Controls.Add(this.lblClose);
      this.Controls.Add(this.lblYTJ);
      this.DoubleClickMaximized = false;
      this.DrawIcon = false;
      this.EnableAnimation = false;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
      this.Name = "WriteLockForm";
      this.Padding = new System.Windows.Forms.Padding(0);
      this.Radius = 8;
      this.ShadowColor = System.Drawing.Color.FromArgb(224, 224, 224);
      this.ShowInTaskbar = false;
      this.ShowShadow = true;
      this.ShowSystemButtons = false;
      this.Text = "软件写锁";
      this.Load += new System.EventHandler(this.WriteLockForm_Load);
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    private System.Windows.Forms.Label lblYTJ;
    private DSkin.Controls.DSkinLabel lblClose;
    private DSkin.Controls.DSkinLabel lblSplit;
    private DSkin.Controls.DSkinButton btnConfirm;
    private DSkin.Controls.DSkinBaseControl baseSMFile;
    private DSkin.Controls.DSkinButton btnSelectFile;
    private DSkin.Controls.DSkinLabel lblStarYTJ;
    private DSkin.Controls.DSkinLabel lblSMFile;
    private System.Windows.Forms.ToolTip fileTooltip;
    private DSkin.Controls.DSkinLabel lblLocklInfo;
  }
}
