/*
 * Builds a form whose only child is the ActiveX key control, placed and sized at fixed pixel
 * values, with its saved OCX state and its name loaded from resources between BeginInit and
 * EndInit.
 */
namespace UsbKeyForms
{
    using UsbKeyControl = AxSecNdjzLib.AxSecNdjz;
    using System.ComponentModel;
    using System.Drawing;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    /// <summary>
    /// Hidden host form that exists to site the ActiveX control; callers reach the device only
    /// through KeyControl.
    /// </summary>
    internal class UsbKeyForm : Form
    {
        private IContainer components;
        public UsbKeyControl KeyControl;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public UsbKeyForm()
        {
            // The constructor builds the control here, so KeyControl is set before any caller can
            // use it.
            this.InitializeComponent();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool d)
        {
            if (d && (this.components != null))
            {
                this.components.Dispose();
            }
            // The base Dispose must always run, even when only unmanaged cleanup is done.
            base.Dispose(d);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            ComponentResourceManager manager = new ComponentResourceManager(typeof(UsbKeyForm));
            this.KeyControl = new UsbKeyControl();
            this.KeyControl.BeginInit();
            this.SuspendLayout();
            this.KeyControl.Enabled = true;
            this.KeyControl.Location = new Point(0xe2, 70);
            this.KeyControl.Name = Resources.ResourceStrings.Get(302116);
            this.KeyControl.OcxState = (AxHost.State) manager.GetObject(Resources.ResourceStrings.Get(302140));
            this.KeyControl.Size = new Size(0x2f, 0x11);
            this.KeyControl.TabIndex = 0;
            this.AutoScaleDimensions = new SizeF(6f, 12f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x11c, 0x105);
            base.Controls.Add(this.KeyControl);
            this.Name = Resources.ResourceStrings.Get(290820);
            this.Text = Resources.ResourceStrings.Get(290820);
            this.KeyControl.EndInit();
            this.ResumeLayout(false);
        }
    }
}
