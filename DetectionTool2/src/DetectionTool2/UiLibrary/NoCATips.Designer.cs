using System;
using DetectionTool2.SkinControl;

namespace DetectionTool2.UiLibrary
{
    partial class NoCATips
    {

        #region 委托

        public delegate void SkipCallBack(object sender, EventArgs e);

        public delegate void HasCACallBack(object sender, EventArgs e);

        #endregion

        private System.ComponentModel.IContainer components = null;

        private SkinPictureBox pictureBox_CA;
        private SkinPictureBox pictureBox_face;
        private SkinLabel label1;
        private SkinPictureBox skipBox;
        private SkinPictureBox hasBox;
        private SkinLabel hasText;
        private SkinLabel skipText;

        public event SkipCallBack skipcallback;
        public event HasCACallBack hasCACallBack;

        public NoCATips()
        {
            InitializeComponent();
            hasText.Parent = hasBox;
            hasText.Location = new System.Drawing.Point(45, 8);
            skipText.Parent = skipBox;
            skipText.Location = new System.Drawing.Point(46, 10);
        }

        private void hasBox_MouseHover(object sender, EventArgs e)
        {
            hasBox.Image = Properties.Resources.没闭眼;
        }

        private void hasBox_MouseLeave(object sender, EventArgs e)
        {
            hasBox.Image = Properties.Resources.有CA橙色;
        }

        private void skipBox_MouseHover(object sender, EventArgs e)
        {
            skipBox.Image = Properties.Resources.跳过是橙色;
        }

        private void skipBox_MouseLeave(object sender, EventArgs e)
        {
            skipBox.Image = Properties.Resources.跳过橙色;
        }

        private void skipBox_Click(object sender, EventArgs e)
        {
            if (skipcallback != null)
            {
                skipcallback(sender, e);
            }
        }

        private void hasBox_Click(object sender, EventArgs e)
        {
            if (hasCACallBack != null)
            {
                hasCACallBack(sender, e);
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

        private void InitializeComponent()
        {
            this.skipText = new DetectionTool2.SkinControl.SkinLabel();
            this.hasText = new DetectionTool2.SkinControl.SkinLabel();
            this.skipBox = new DetectionTool2.SkinControl.SkinPictureBox();
            this.hasBox = new DetectionTool2.SkinControl.SkinPictureBox();
            this.label1 = new DetectionTool2.SkinControl.SkinLabel();
            this.pictureBox_face = new DetectionTool2.SkinControl.SkinPictureBox();
            this.pictureBox_CA = new DetectionTool2.SkinControl.SkinPictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.skipBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.hasBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_face)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_CA)).BeginInit();
            this.SuspendLayout();
            // 
            // skipText
            // 
            this.skipText.ArtTextStyle = DetectionTool2.SkinControl.ArtTextStyle.None;
            this.skipText.AutoSize = true;
            this.skipText.BackColor = System.Drawing.Color.Transparent;
            this.skipText.BorderColor = System.Drawing.Color.White;
            this.skipText.Font = new System.Drawing.Font("微软雅黑", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.skipText.ForeColor = System.Drawing.Color.White;
            this.skipText.Location = new System.Drawing.Point(278, 204);
            this.skipText.Name = "skipText";
            this.skipText.Size = new System.Drawing.Size(66, 19);
            this.skipText.TabIndex = 6;
            this.skipText.Text = "人工介入";
            this.skipText.Click += new System.EventHandler(this.hasBox_Click);
            // 
            // hasText
            // 
            this.hasText.AutoSize = true;
            this.hasText.BackColor = System.Drawing.Color.Transparent;
            this.hasText.BorderColor = System.Drawing.Color.White;
            this.hasText.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.hasText.Location = new System.Drawing.Point(100, 206);
            this.hasText.Name = "hasText";
            this.hasText.Size = new System.Drawing.Size(65, 20);
            this.hasText.TabIndex = 5;
            this.hasText.Text = "使用客户端";
            this.hasText.Click += new System.EventHandler(this.skipBox_Click);
            // 
            // skipBox
            // 
            this.skipBox.BackColor = System.Drawing.Color.Transparent;
            this.skipBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.skipBox.Image = global::DetectionTool2.Properties.Resources.跳过橙色;
            this.skipBox.Location = new System.Drawing.Point(233, 194);
            this.skipBox.Name = "skipBox";
            this.skipBox.Size = new System.Drawing.Size(158, 42);
            this.skipBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.skipBox.TabIndex = 4;
            this.skipBox.TabStop = false;
            this.skipBox.Click += new System.EventHandler(this.hasBox_Click);
            this.skipBox.MouseLeave += new System.EventHandler(this.skipBox_MouseLeave);
            this.skipBox.MouseHover += new System.EventHandler(this.skipBox_MouseHover);
            // 
            // hasBox
            // 
            this.hasBox.BackColor = System.Drawing.Color.Transparent;
            this.hasBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.hasBox.Image = global::DetectionTool2.Properties.Resources.有CA橙色;
            this.hasBox.Location = new System.Drawing.Point(57, 198);
            this.hasBox.Name = "hasBox";
            this.hasBox.Size = new System.Drawing.Size(148, 33);
            this.hasBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.hasBox.TabIndex = 3;
            this.hasBox.TabStop = false;
            this.hasBox.Click += new System.EventHandler(this.skipBox_Click);
            this.hasBox.MouseLeave += new System.EventHandler(this.hasBox_MouseLeave);
            this.hasBox.MouseHover += new System.EventHandler(this.hasBox_MouseHover);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = System.Drawing.Color.Transparent;
            this.label1.BorderColor = System.Drawing.Color.White;
            this.label1.Font = new System.Drawing.Font("微软雅黑", 13F);
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(139, 156);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(188, 18);
            this.label1.TabIndex = 2;
            this.label1.Text = "请疏通网络或者使用客户端";
            // 
            // pictureBox_face
            // 
            this.pictureBox_face.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox_face.Image = global::DetectionTool2.Properties.Resources.闭眼;
            this.pictureBox_face.Location = new System.Drawing.Point(113, 156);
            this.pictureBox_face.Name = "pictureBox_face";
            this.pictureBox_face.Size = new System.Drawing.Size(20, 22);
            this.pictureBox_face.TabIndex = 1;
            this.pictureBox_face.TabStop = false;
            // 
            // pictureBox_CA
            // 
            this.pictureBox_CA.BackColor = System.Drawing.Color.Transparent;
            this.pictureBox_CA.Image = global::DetectionTool2.Properties.Resources.NoCA;
            this.pictureBox_CA.Location = new System.Drawing.Point(169, 38);
            this.pictureBox_CA.Name = "pictureBox_CA";
            this.pictureBox_CA.Size = new System.Drawing.Size(115, 97);
            this.pictureBox_CA.TabIndex = 0;
            this.pictureBox_CA.TabStop = false;
            // 
            // NoCATips
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.ButtonHighlight;
            this.Controls.Add(this.skipText);
            this.Controls.Add(this.hasText);
            this.Controls.Add(this.skipBox);
            this.Controls.Add(this.hasBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.pictureBox_face);
            this.Controls.Add(this.pictureBox_CA);
            this.Name = "NoCATips";
            this.Size = new System.Drawing.Size(439, 257);
            ((System.ComponentModel.ISupportInitialize)(this.skipBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.hasBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_face)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox_CA)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

    }
}
