namespace DecryptViewer
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    internal class DecryptForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        public AxDECRYPTAXLib.AxDeCryptAx decryptControl;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public DecryptForm()
        {
            this.InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool d)
        {
            if (d && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(DecryptForm));
            this.decryptControl = new AxDECRYPTAXLib.AxDeCryptAx();
            this.decryptControl.BeginInit();
            base.SuspendLayout();

            // decryptControl
            this.decryptControl.Enabled = true;
            this.decryptControl.Location = new System.Drawing.Point(0x8f, 0x7a);
            this.decryptControl.Name = global::StringTable.StringTable.GetString2(551498);
            this.decryptControl.OcxState = (System.Windows.Forms.AxHost.State)resources.GetObject(global::StringTable.StringTable.GetString2(551526));
            this.decryptControl.Size = new System.Drawing.Size(100, 50);
            this.decryptControl.TabIndex = 0;

            // Form
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 12f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            base.ClientSize = new System.Drawing.Size(0x192, 0x14e);
            base.Controls.Add(this.decryptControl);
            base.Name = global::StringTable.StringTable.GetString2(501592);
            base.Text = global::StringTable.StringTable.GetString2(501592);
            this.decryptControl.EndInit();
            base.ResumeLayout(false);
        }
    }
}
