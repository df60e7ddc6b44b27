/*
 * Hosts one ActiveX control, axJITDSign1, on a small window. InitializeComponent restores the
 * control's saved OcxState from the form's resources between BeginInit and EndInit, and Dispose
 * releases the components container.
 */
namespace NorvoBex.BRAVOLIX
{
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;

	/// <summary>
	/// Form1 的摘要说明。
	/// </summary>
	internal class Form1 : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;
        public AxJITDSIGNLib.SELTATRO.AxJITDSign axJITDSign1;
		public Form1()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
            this.axJITDSign1 = new AxJITDSIGNLib.SELTATRO.AxJITDSign();
            ((System.ComponentModel.ISupportInitialize)(this.axJITDSign1)).BeginInit();
            this.SuspendLayout();
            // 
            // axJITDSign1
            // 
            this.axJITDSign1.Enabled = true;
            this.axJITDSign1.Location = new System.Drawing.Point(82, 108);
            this.axJITDSign1.Name = "axJITDSign1";
            this.axJITDSign1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axJITDSign1.OcxState")));
            this.axJITDSign1.Size = new System.Drawing.Size(100, 50);
            this.axJITDSign1.TabIndex = 0;
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.axJITDSign1);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.axJITDSign1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
	}
}
