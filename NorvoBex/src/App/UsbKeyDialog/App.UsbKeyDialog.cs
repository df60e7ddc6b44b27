/*
 * Hosts the USB key ActiveX control on a Windows Forms form. InitializeComponent creates the
 * control, restores its saved OcxState from the form's resources and adds it to the form, and the
 * public UsbKeyControl field exposes it to the certificate provider.
 */
using UsbKeyControl = AxSecNdjzLib.AxSecNdjz;
namespace App.UsbKeyDialog
{
    class UsbKeyForm : global::System.Windows.Forms.Form
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public UsbKeyForm()
        {
            this.InitializeComponent();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(UsbKeyForm));
            this.UsbKeyControl = new UsbKeyControl();
            ((global::System.ComponentModel.ISupportInitialize)(this.UsbKeyControl)).BeginInit();
            this.SuspendLayout();
            this.UsbKeyControl.Enabled = true;
            this.UsbKeyControl.Location = new global::System.Drawing.Point(226, 70);
            this.UsbKeyControl.Name = "axSecNdjz1";
            this.UsbKeyControl.OcxState = ((global::System.Windows.Forms.AxHost.State)(resources.GetObject("axSecNdjz1.OcxState")));
            this.UsbKeyControl.Size = new global::System.Drawing.Size(47, 17);
            this.UsbKeyControl.TabIndex = 0;
            this.AutoScaleDimensions = new global::System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new global::System.Drawing.Size(284, 261);
            this.Controls.Add(this.UsbKeyControl);
            this.Name = "Form1";
            this.Text = "Form1";
            ((global::System.ComponentModel.ISupportInitialize)(this.UsbKeyControl)).EndInit();
            this.ResumeLayout(false);
        }
        private global::System.ComponentModel.IContainer components;
        /// <summary>
        /// Assigned at the start of InitializeComponent, before any of its properties are set.
        /// </summary>
        public UsbKeyControl UsbKeyControl;
    }
}
