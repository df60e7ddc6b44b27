/*
 * Hosts the signing ActiveX control on a form that is never shown. The plugin creates the form and
 * reads the public SignControl field. InitializeComponent restores the control's state from the
 * resource key "JITDSign1.OcxState".
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DigitalSignUi
{
	/// <summary>
	/// ClientTool 的摘要说明。
	/// </summary>
	internal class DigitalSignForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		 
		/// <summary>
		/// Public so the plugin can call the control directly.
		/// </summary>
		public AxJITDSIGNLib.AxJITDSign
			SignControl;

		public DigitalSignForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components!=null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DigitalSignForm));
			this.SignControl = new AxJITDSIGNLib.AxJITDSign();
			((System.ComponentModel.ISupportInitialize)(this.SignControl)).BeginInit();
			this.SuspendLayout();
			// 
			// JITDSign1
			// 
			this.SignControl.Enabled = true;
			this.SignControl.Location = new System.Drawing.Point(73, 108);
			this.SignControl.Name = "JITDSign1";
			this.SignControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("JITDSign1.OcxState")));
			this.SignControl.Size = new System.Drawing.Size(100, 50);
			this.SignControl.TabIndex = 0;
			// 
			// ClientTool
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.Controls.Add(this.SignControl);
			this.Name = "ClientTool";
			this.Text = "ClientTool";
			((System.ComponentModel.ISupportInitialize)(this.SignControl)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}

}
