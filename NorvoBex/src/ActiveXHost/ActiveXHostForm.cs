/*
 * Hosts one ActiveX control inside a Windows Forms window. The constructor runs
 * InitializeComponent, which creates the control and restores its saved OcxState from the form's
 * resources between BeginInit and EndInit. It then sizes the control and adds it to the form, and
 * Dispose releases the components container.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ActiveXHost
{
    class ActiveXHostForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components;
        public DeCryptAxHost.DeCryptAxControl certControl;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ActiveXHostForm()
		{
			InitializeComponent();
		}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager r = new System.ComponentModel.ComponentResourceManager(System.Type.GetTypeFromHandle(MetadataResolution.MetadataHandleResolver.GetTypeHandle(33554894)));
			certControl = new DeCryptAxHost.DeCryptAxControl();
			((System.ComponentModel.ISupportInitialize)(this.certControl)).BeginInit();
			this.SuspendLayout();
			this.certControl.Enabled = true;
			this.certControl.Location = new System.Drawing.Point(111, 57);
			this.certControl.Name = StringTable.StringTable.GetString2(551498);
			this.certControl.OcxState = ((System.Windows.Forms.AxHost.State)(r.GetObject(StringTable.StringTable.GetString2(551526))));
			this.certControl.Size = new System.Drawing.Size(100, 50);
			this.certControl.TabIndex = 0;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(433, 261);
			this.Controls.Add(this.certControl);
			this.Name = StringTable.StringTable.GetString2(501592);
			this.Text = StringTable.StringTable.GetString2(501592);
			((System.ComponentModel.ISupportInitialize)(this.certControl)).EndInit();
			this.ResumeLayout(false);
		}
    }

}
