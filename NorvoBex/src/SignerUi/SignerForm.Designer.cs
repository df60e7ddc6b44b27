using System;

namespace SignerUi
{
    internal class SignerForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        public AxJITDSIGNLib.SELTATRO.AxJITDSign jitSigner;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public SignerForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SignerForm));
            this.jitSigner = new AxJITDSIGNLib.SELTATRO.AxJITDSign();
            ((System.ComponentModel.ISupportInitialize)(this.jitSigner)).BeginInit();
            this.SuspendLayout();
            this.jitSigner.Enabled = true;
            this.jitSigner.Location = new System.Drawing.Point(82, 108);
            this.jitSigner.Name = StringTable.StringTable.GetString2(532594);
            this.jitSigner.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject(StringTable.StringTable.GetString2(532620))));
            this.jitSigner.Size = new System.Drawing.Size(100, 50);
            this.jitSigner.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.jitSigner);
            this.Name = StringTable.StringTable.GetString2(501592);
            this.Text = StringTable.StringTable.GetString2(501592);
            ((System.ComponentModel.ISupportInitialize)(this.jitSigner)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
