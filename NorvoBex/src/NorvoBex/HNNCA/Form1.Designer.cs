namespace NorvoBex.HNNCA
{
    partial class Form1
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

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.axHncaCtrl = new AxHncaCtrlLibN.AxHncaCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.axHncaCtrl)).BeginInit();
            this.SuspendLayout();
            // 
            // axHncaCtrl
            // 
            this.axHncaCtrl.Enabled = true;
            this.axHncaCtrl.Location = new System.Drawing.Point(102, 42);
            this.axHncaCtrl.Name = "axHncaCtrl";
            this.axHncaCtrl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axHncaCtrl.OcxState")));
            this.axHncaCtrl.Size = new System.Drawing.Size(100, 50);
            this.axHncaCtrl.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.axHncaCtrl);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.axHncaCtrl)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public AxHncaCtrlLibN.AxHncaCtrl axHncaCtrl;
    }
}
