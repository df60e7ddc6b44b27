/*
 * Hosts the security-tool ActiveX control on a form that is never shown. The plugin creates the
 * form and reads the public SecurityTool field. InitializeComponent restores the control's state
 * from the resource key "JITSecurityTool1.OcxState".
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace SecurityToolUi
{
	/// <summary>
	/// ClientTool 的摘要说明。
	/// </summary>
	internal class SecurityToolForm : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
		 
		/// <summary>
		/// Public so the plugin can call the control directly.
		/// </summary>
		public AxJITSECURITYTOOLLib.AxJITSecurityTool
			SecurityTool;

		public SecurityToolForm()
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SecurityToolForm));
			this.SecurityTool = new AxJITSECURITYTOOLLib.AxJITSecurityTool();
			((System.ComponentModel.ISupportInitialize)(this.SecurityTool)).BeginInit();
			this.SuspendLayout();
			// 
			// JITSecurityTool1
			// 
			this.SecurityTool.Enabled = true;
			this.SecurityTool.Location = new System.Drawing.Point(115, 108);
			this.SecurityTool.Name = "JITSecurityTool1";
			this.SecurityTool.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("JITSecurityTool1.OcxState")));
			this.SecurityTool.Size = new System.Drawing.Size(100, 50);
			this.SecurityTool.TabIndex = 0;
			// 
			// ClientTool
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(284, 262);
			this.Controls.Add(this.SecurityTool);
			this.Name = "ClientTool";
			this.Text = "ClientTool";
			((System.ComponentModel.ISupportInitialize)(this.SecurityTool)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}

}
