/*
 * Declares a WinForms form hosting one ActiveX control, whose saved state is restored from the
 * form's resources between BeginInit and EndInit before the control joins the form.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace SignerForms
{
	internal class JitSignForm : Form
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public JitSignForm()
		{
			this.InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(JitSignForm));
			this.JitSignControl = new AxJITDSIGNLib_JXCA.AxJITDSign();
			((ISupportInitialize)this.JitSignControl).BeginInit();
			base.SuspendLayout();
			this.JitSignControl.Enabled = true;
			this.JitSignControl.Location = new Point(41, 58);
			this.JitSignControl.Name = StringTable.StringTable.GetString2(636180);
			this.JitSignControl.OcxState = (AxHost.State)componentResourceManager.GetObject(StringTable.StringTable.GetString2(636206));
			this.JitSignControl.Size = new Size(84, 50);
			this.JitSignControl.TabIndex = 0;
			base.AutoScaleDimensions = new SizeF(6f, 12f);
			base.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new Size(284, 261);
			base.Controls.Add(this.JitSignControl);
			base.Name = StringTable.StringTable.GetString2(501592);
			this.Text = StringTable.StringTable.GetString2(501592);
			((ISupportInitialize)this.JitSignControl).EndInit();
			base.ResumeLayout(false);
		}

		private IContainer components;

		public AxJITDSIGNLib_JXCA.AxJITDSign JitSignControl;
	}
}
