namespace NorvoBex.DYCA
{
	partial class Form1
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form1));
			this.axDeCryptAx1 = new AxDECRYPTAXLib.AxDeCryptAx();
			((System.ComponentModel.ISupportInitialize)(this.axDeCryptAx1)).BeginInit();
			this.SuspendLayout();
			// 
			// axDeCryptAx1
			// 
			this.axDeCryptAx1.Enabled = true;
			this.axDeCryptAx1.Location = new System.Drawing.Point(143, 122);
			this.axDeCryptAx1.Name = "axDeCryptAx1";
			this.axDeCryptAx1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axDeCryptAx1.OcxState")));
			this.axDeCryptAx1.Size = new System.Drawing.Size(100, 50);
			this.axDeCryptAx1.TabIndex = 0;
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(402, 334);
			this.Controls.Add(this.axDeCryptAx1);
			this.Name = "Form1";
			this.Text = "Form1";
			((System.ComponentModel.ISupportInitialize)(this.axDeCryptAx1)).EndInit();
			this.ResumeLayout(false);

		}

		#endregion

		public AxDECRYPTAXLib.AxDeCryptAx axDeCryptAx1;
	}
}
