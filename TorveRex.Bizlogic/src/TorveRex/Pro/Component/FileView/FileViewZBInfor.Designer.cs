namespace TorveRex.Pro.Component.FileView
{
    partial class FileViewZBInfor
    {
        private DSkin.Controls.DSkinPanel Panelall;
        private DSkin.Controls.DSkinPanel Panelbott;
        private DSkin.Controls.DSkinPanel PanelTop;
        private System.Windows.Forms.Label labelTip1;
        private System.Windows.Forms.Label labelTip2;
        private System.Windows.Forms.Label labelTip4;
        private System.Windows.Forms.Label labelTip3;
        private DSkin.Controls.ControlHost controlHost1;
        private AlvorioCtlDSkin.Controls.NormalDataGridView TBXXDataGridView;
        private AlvorioCtlDSkin.Controls.NormalDataGridView ZBXXDataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn txtName;
        private System.Windows.Forms.DataGridViewTextBoxColumn txtContent;
        private System.Windows.Forms.DataGridViewTextBoxColumn txtkey;
        private System.Windows.Forms.DataGridViewTextBoxColumn txtvalue;
        private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FileViewZBInfor));
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            this.Panelall = new DSkin.Controls.DSkinPanel();
            this.controlHost1 = new DSkin.Controls.ControlHost();
            this.Panelbott = new DSkin.Controls.DSkinPanel();
            this.labelTip4 = new System.Windows.Forms.Label();
            this.labelTip3 = new System.Windows.Forms.Label();
            this.PanelTop = new DSkin.Controls.DSkinPanel();
            this.labelTip2 = new System.Windows.Forms.Label();
            this.labelTip1 = new System.Windows.Forms.Label();
            this.ZBXXDataGridView = new AlvorioCtlDSkin.Controls.NormalDataGridView();
            this.txtName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtContent = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.TBXXDataGridView = new AlvorioCtlDSkin.Controls.NormalDataGridView();
            this.txtkey = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.txtvalue = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Panelall.SuspendLayout();
            this.controlHost1.SuspendLayout();
            this.Panelbott.SuspendLayout();
            this.PanelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ZBXXDataGridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.TBXXDataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // Panelall
            // 
            this.Panelall.AutoScroll = true;
            this.Panelall.BackColor = System.Drawing.Color.Transparent;
            this.Panelall.Controls.Add(this.controlHost1);
            this.Panelall.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Panelall.Location = new System.Drawing.Point(0, 0);
            this.Panelall.Name = "Panelall";
            this.Panelall.RightBottom = ((System.Drawing.Image)(resources.GetObject("Panelall.RightBottom")));
            this.Panelall.Size = new System.Drawing.Size(896, 445);
            this.Panelall.TabIndex = 10;
            this.Panelall.Text = "dSkinPanel1";
            // 
            // controlHost1
            // 
            this.controlHost1.BackColor = System.Drawing.Color.White;
            this.controlHost1.Controls.Add(this.Panelbott);
            this.controlHost1.Controls.Add(this.PanelTop);
            this.controlHost1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlHost1.Location = new System.Drawing.Point(0, 0);
            this.controlHost1.Name = "controlHost1";
            this.controlHost1.Size = new System.Drawing.Size(896, 445);
            this.controlHost1.TabIndex = 22;
            this.controlHost1.Text = "controlHost1";
            this.controlHost1.TransparencyKey = System.Drawing.Color.Empty;
            // 
            // Panelbott
            // 
            this.Panelbott.BackColor = System.Drawing.Color.Transparent;
            this.Panelbott.Controls.Add(this.TBXXDataGridView);
            this.Panelbott.Controls.Add(this.labelTip4);
            this.Panelbott.Controls.Add(this.labelTip3);
            this.Panelbott.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Panelbott.Location = new System.Drawing.Point(0, 280);
            this.Panelbott.Margin = new System.Windows.Forms.Padding(0);
            this.Panelbott.Name = "Panelbott";
            this.Panelbott.RightBottom = ((System.Drawing.Image)(resources.GetObject("Panelbott.RightBottom")));
            this.Panelbott.Size = new System.Drawing.Size(896, 165);
            this.Panelbott.TabIndex = 13;
            this.Panelbott.Text = "dSkinPanel1";
            // 
            // labelTip4
            // 
            this.labelTip4.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.labelTip4.Location = new System.Drawing.Point(40, 20);
            this.labelTip4.Name = "labelTip4";
            this.labelTip4.Size = new System.Drawing.Size(86, 24);
            this.labelTip4.TabIndex = 23;
            this.labelTip4.Text = "投标信息";
            this.labelTip4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.labelTip4.Visible = false;
            // 
            // labelTip3
            // 
            this.labelTip3.BackColor = System.Drawing.Color.FromArgb(56, 121, 247);
            this.labelTip3.Location = new System.Drawing.Point(30, 20);
            this.labelTip3.Name = "labelTip3";
            this.labelTip3.Size = new System.Drawing.Size(4, 24);
            this.labelTip3.TabIndex = 22;
            this.labelTip3.Visible = false;
            // 
            // PanelTop
            // 
            this.PanelTop.BackColor = System.Drawing.Color.Transparent;
            this.PanelTop.Controls.Add(this.ZBXXDataGridView);
            this.PanelTop.Controls.Add(this.labelTip2);
            this.PanelTop.Controls.Add(this.labelTip1);
            this.PanelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.PanelTop.Location = new System.Drawing.Point(0, 0);
            this.PanelTop.Margin = new System.Windows.Forms.Padding(0);
            this.PanelTop.Name = "PanelTop";
            this.PanelTop.RightBottom = ((System.Drawing.Image)(resources.GetObject("PanelTop.RightBottom")));
            this.PanelTop.Size = new System.Drawing.Size(896, 280);
            this.PanelTop.TabIndex = 12;
            this.PanelTop.Text = "dSkinPanel1";
            // 
            // labelTip2
            // 
            this.labelTip2.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.labelTip2.Location = new System.Drawing.Point(40, 20);
            this.labelTip2.Name = "labelTip2";
            this.labelTip2.Size = new System.Drawing.Size(86, 24);
            this.labelTip2.TabIndex = 21;
            this.labelTip2.Text = "招标信息";
            this.labelTip2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // labelTip1
            // 
            this.labelTip1.BackColor = System.Drawing.Color.FromArgb(56, 121, 247);
            this.labelTip1.Location = new System.Drawing.Point(30, 20);
            this.labelTip1.Name = "labelTip1";
            this.labelTip1.Size = new System.Drawing.Size(4, 24);
            this.labelTip1.TabIndex = 20;
            // 
            // ZBXXDataGridView
            // 
            this.ZBXXDataGridView.AllowUserToAddRows = false;
            this.ZBXXDataGridView.AllowUserToDeleteRows = false;
            this.ZBXXDataGridView.AlternatingCellBackColor = System.Drawing.Color.Empty;
            this.ZBXXDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ZBXXDataGridView.BackgroundColor = System.Drawing.Color.White;
            this.ZBXXDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ZBXXDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.ZBXXDataGridView.ColumnFont = null;
            this.ZBXXDataGridView.ColumnForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.ZBXXDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(247, 246, 239);
            dataGridViewCellStyle1.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle1.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle1.SelectionBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle1.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.ZBXXDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
            this.ZBXXDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.ZBXXDataGridView.ColumnHeadersVisible = false;
            this.ZBXXDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.txtName,
            this.txtContent});
            this.ZBXXDataGridView.ColumnSelectBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.ZBXXDataGridView.ColumnSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle2.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle2.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle2.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle2.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle2.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.ZBXXDataGridView.DefaultCellStyle = dataGridViewCellStyle2;
            this.ZBXXDataGridView.EnableHeadersVisualStyles = false;
            this.ZBXXDataGridView.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ZBXXDataGridView.GridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.ZBXXDataGridView.HeadFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.ZBXXDataGridView.HeadForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.ZBXXDataGridView.HeadSelectBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.ZBXXDataGridView.HeadSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.ZBXXDataGridView.LineNumber = false;
            this.ZBXXDataGridView.LineNumberForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.ZBXXDataGridView.Location = new System.Drawing.Point(30, 54);
            this.ZBXXDataGridView.MouseCellBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.ZBXXDataGridView.Name = "ZBXXDataGridView";
            this.ZBXXDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.ZBXXDataGridView.RowHeadersVisible = false;
            this.ZBXXDataGridView.RowHeadersWidth = 50;
            this.ZBXXDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle3.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle3.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle3.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.ZBXXDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle3;
            this.ZBXXDataGridView.RowTemplate.Height = 36;
            this.ZBXXDataGridView.Size = new System.Drawing.Size(836, 226);
            this.ZBXXDataGridView.SkinGridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.ZBXXDataGridView.TabIndex = 22;
            this.ZBXXDataGridView.TitleBack = null;
            this.ZBXXDataGridView.TitleBackColorBegin = System.Drawing.Color.FromArgb(250, 250, 250);
            this.ZBXXDataGridView.TitleBackColorEnd = System.Drawing.Color.FromArgb(250, 250, 250);
            // 
            // txtName
            // 
            this.txtName.DataPropertyName = "txtName";
            dataGridViewCellStyle4.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle4.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.txtName.DefaultCellStyle = dataGridViewCellStyle4;
            this.txtName.HeaderText = "txtName";
            this.txtName.Name = "txtName";
            this.txtName.Width = 160;
            // 
            // txtContent
            // 
            this.txtContent.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.txtContent.DataPropertyName = "txtContent";
            this.txtContent.HeaderText = "txtContent";
            this.txtContent.Name = "txtContent";
            // 
            // TBXXDataGridView
            // 
            this.TBXXDataGridView.AllowUserToAddRows = false;
            this.TBXXDataGridView.AllowUserToDeleteRows = false;
            this.TBXXDataGridView.AlternatingCellBackColor = System.Drawing.Color.Empty;
            this.TBXXDataGridView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.TBXXDataGridView.BackgroundColor = System.Drawing.Color.White;
            this.TBXXDataGridView.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TBXXDataGridView.ClipboardCopyMode = System.Windows.Forms.DataGridViewClipboardCopyMode.Disable;
            this.TBXXDataGridView.ColumnFont = null;
            this.TBXXDataGridView.ColumnForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.TBXXDataGridView.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
            dataGridViewCellStyle5.BackColor = System.Drawing.Color.FromArgb(247, 246, 239);
            dataGridViewCellStyle5.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle5.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle5.SelectionBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle5.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
            this.TBXXDataGridView.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle5;
            this.TBXXDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.TBXXDataGridView.ColumnHeadersVisible = false;
            this.TBXXDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.txtkey,
            this.txtvalue});
            this.TBXXDataGridView.ColumnSelectBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            this.TBXXDataGridView.ColumnSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            dataGridViewCellStyle6.BackColor = System.Drawing.Color.White;
            dataGridViewCellStyle6.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            dataGridViewCellStyle6.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle6.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle6.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
            this.TBXXDataGridView.DefaultCellStyle = dataGridViewCellStyle6;
            this.TBXXDataGridView.EnableHeadersVisualStyles = false;
            this.TBXXDataGridView.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.TBXXDataGridView.GridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.TBXXDataGridView.HeadFont = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.TBXXDataGridView.HeadForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.TBXXDataGridView.HeadSelectBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.TBXXDataGridView.HeadSelectForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.TBXXDataGridView.LineNumber = false;
            this.TBXXDataGridView.LineNumberForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.TBXXDataGridView.Location = new System.Drawing.Point(30, 54);
            this.TBXXDataGridView.MouseCellBackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.TBXXDataGridView.Name = "TBXXDataGridView";
            this.TBXXDataGridView.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.TBXXDataGridView.RowHeadersVisible = false;
            this.TBXXDataGridView.RowHeadersWidth = 50;
            this.TBXXDataGridView.RowHeadersWidthSizeMode = System.Windows.Forms.DataGridViewRowHeadersWidthSizeMode.DisableResizing;
            dataGridViewCellStyle7.ForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            dataGridViewCellStyle7.SelectionBackColor = System.Drawing.Color.FromArgb(243, 247, 255);
            dataGridViewCellStyle7.SelectionForeColor = System.Drawing.Color.FromArgb(92, 92, 92);
            this.TBXXDataGridView.RowsDefaultCellStyle = dataGridViewCellStyle7;
            this.TBXXDataGridView.RowTemplate.Height = 36;
            this.TBXXDataGridView.Size = new System.Drawing.Size(836, 81);
            this.TBXXDataGridView.SkinGridColor = System.Drawing.Color.FromArgb(232, 232, 232);
            this.TBXXDataGridView.TabIndex = 24;
            this.TBXXDataGridView.TitleBack = null;
            this.TBXXDataGridView.TitleBackColorBegin = System.Drawing.Color.FromArgb(250, 250, 250);
            this.TBXXDataGridView.TitleBackColorEnd = System.Drawing.Color.FromArgb(250, 250, 250);
            // 
            // txtkey
            // 
            this.txtkey.DataPropertyName = "txtkey";
            dataGridViewCellStyle8.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            dataGridViewCellStyle8.Font = new System.Drawing.Font("微软雅黑", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.txtkey.DefaultCellStyle = dataGridViewCellStyle8;
            this.txtkey.HeaderText = "txtkey";
            this.txtkey.Name = "txtkey";
            this.txtkey.Width = 160;
            // 
            // txtvalue
            // 
            this.txtvalue.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.txtvalue.DataPropertyName = "txtvalue";
            this.txtvalue.HeaderText = "txtvalue";
            this.txtvalue.Name = "txtvalue";
            // 
            // FileViewZBInfor
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.Panelall);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "FileViewZBInfor";
            this.Size = new System.Drawing.Size(896, 445);
            this.Load += new System.EventHandler(this.ZBInfor_Load);
            this.Panelall.ResumeLayout(false);
            this.controlHost1.ResumeLayout(false);
            this.Panelbott.ResumeLayout(false);
            this.PanelTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ZBXXDataGridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.TBXXDataGridView)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
