/*
 * Shows a fixed-size prompt holding an image and a title bar. The renew button closes it with
 * DialogResult.OK and the close button with DialogResult.Cancel, so a caller using ShowDialog
 * reads the choice from the result.
 */
using System;
using System.Windows.Forms;

namespace DetectionTool2.Forms
{
	public class RenewCertMsg : BaseForm
	{
		private System.ComponentModel.IContainer components;
		private DetectionTool2.SkinControl.SkinButton buttonRenew;
		private DetectionTool2.SkinControl.SkinPanel skinPanelMain;
		private System.Windows.Forms.Panel panelTitle;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.PictureBox pictureBox;
		private DetectionTool2.SkinControl.SkinButton buttonClose;

		public RenewCertMsg()
		{
			// Writes an info log entry before any control exists.
			logger.Info(ResourceStrings.StringLookup.UDFpzHcC5w(27792));
			InitializeComponent();
		}

		private void RenewCertMsg_Load(object sender, EventArgs e)
		{
		}

		private void buttonRenew_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.OK;
			Close();
		}

		private void buttonClose_Click(object sender, EventArgs e)
		{
			base.DialogResult = DialogResult.Cancel;
			Close();
		}

		/// <summary>
		/// Disposes the designer container only on an explicit dispose, then lets the base form
		/// release the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			skinPanelMain = new DetectionTool2.SkinControl.SkinPanel();
			buttonRenew = new DetectionTool2.SkinControl.SkinButton();
			pictureBox = new System.Windows.Forms.PictureBox();
			panelTitle = new System.Windows.Forms.Panel();
			buttonClose = new DetectionTool2.SkinControl.SkinButton();
			labelTitle = new System.Windows.Forms.Label();
			skinPanelMain.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)pictureBox).BeginInit();
			panelTitle.SuspendLayout();
			SuspendLayout();
			skinPanelMain.BackColor = System.Drawing.Color.White;
			skinPanelMain.BorderColor = System.Drawing.Color.FromArgb(84, 171, 255);
			skinPanelMain.Controls.Add(buttonRenew);
			skinPanelMain.Controls.Add(pictureBox);
			skinPanelMain.Controls.Add(panelTitle);
			skinPanelMain.ControlState = DetectionTool2.SkinClass.ControlState.Normal;
			skinPanelMain.DownBack = null;
			skinPanelMain.Location = new System.Drawing.Point(0, 0);
			skinPanelMain.Margin = new System.Windows.Forms.Padding(6);
			skinPanelMain.MouseBack = null;
			skinPanelMain.Name = ResourceStrings.StringLookup.UDFpzHcC5w(14466);
			skinPanelMain.NormlBack = null;
			skinPanelMain.Size = new System.Drawing.Size(1227, 817);
			skinPanelMain.TabIndex = 2;
			buttonRenew.BackColor = System.Drawing.Color.Transparent;
			buttonRenew.BaseColor = System.Drawing.Color.FromArgb(70, 145, 255);
			buttonRenew.ControlState = DetectionTool2.SkinClass.ControlState.Normal;
			buttonRenew.DownBack = null;
			buttonRenew.ForeColor = System.Drawing.Color.White;
			buttonRenew.IsDrawBorder = false;
			buttonRenew.IsDrawGlass = false;
			buttonRenew.Location = new System.Drawing.Point(979, 637);
			buttonRenew.Margin = new System.Windows.Forms.Padding(6);
			buttonRenew.MouseBack = null;
			buttonRenew.Name = ResourceStrings.StringLookup.UDFpzHcC5w(25700);
			buttonRenew.NormlBack = null;
			buttonRenew.Radius = 32;
			buttonRenew.RoundStyle = DetectionTool2.SkinClass.RoundStyle.All;
			buttonRenew.Size = new System.Drawing.Size(109, 46);
			buttonRenew.TabIndex = 1;
			buttonRenew.Text = ResourceStrings.StringLookup.UDFpzHcC5w(27834);
			buttonRenew.UseVisualStyleBackColor = false;
			buttonRenew.Click += new EventHandler(buttonRenew_Click);
			pictureBox.Image = DetectionTool2.Properties.Resources.a6ol8EmoPQ();
			pictureBox.Location = new System.Drawing.Point(0, 46);
			pictureBox.Margin = new System.Windows.Forms.Padding(6);
			pictureBox.Name = ResourceStrings.StringLookup.UDFpzHcC5w(3548);
			pictureBox.Size = new System.Drawing.Size(1227, 771);
			pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			pictureBox.TabIndex = 2;
			pictureBox.TabStop = false;
			panelTitle.BackColor = System.Drawing.Color.White;
			panelTitle.Controls.Add(buttonClose);
			panelTitle.Controls.Add(labelTitle);
			panelTitle.Location = new System.Drawing.Point(0, 0);
			panelTitle.Margin = new System.Windows.Forms.Padding(6);
			panelTitle.Name = ResourceStrings.StringLookup.UDFpzHcC5w(5640);
			panelTitle.Size = new System.Drawing.Size(1227, 46);
			panelTitle.TabIndex = 3;
			buttonClose.BackColor = System.Drawing.Color.Transparent;
			buttonClose.BaseColor = System.Drawing.Color.Transparent;
			buttonClose.BorderColor = System.Drawing.Color.Transparent;
			buttonClose.ControlState = DetectionTool2.SkinClass.ControlState.Normal;
			buttonClose.Cursor = System.Windows.Forms.Cursors.Hand;
			buttonClose.DownBack = null;
			buttonClose.DownBaseColor = System.Drawing.Color.Transparent;
			buttonClose.ForeColor = System.Drawing.Color.Black;
			buttonClose.Image = DetectionTool2.Properties.Resources.YrD7Xty2EI();
			buttonClose.ImageSize = new System.Drawing.Size(10, 10);
			buttonClose.IsDrawBorder = false;
			buttonClose.IsDrawGlass = false;
			buttonClose.Location = new System.Drawing.Point(1183, 6);
			buttonClose.Margin = new System.Windows.Forms.Padding(6);
			buttonClose.MouseBack = null;
			buttonClose.MouseBaseColor = System.Drawing.Color.Transparent;
			buttonClose.Name = ResourceStrings.StringLookup.UDFpzHcC5w(25612);
			buttonClose.NormlBack = null;
			buttonClose.Size = new System.Drawing.Size(32, 32);
			buttonClose.TabIndex = 1;
			buttonClose.UseVisualStyleBackColor = false;
			buttonClose.Click += new EventHandler(buttonClose_Click);
			labelTitle.AutoSize = true;
			labelTitle.BackColor = System.Drawing.Color.Transparent;
			labelTitle.Font = new System.Drawing.Font(ResourceStrings.StringLookup.UDFpzHcC5w(1268), 10.125f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 134);
			labelTitle.ForeColor = System.Drawing.Color.Black;
			labelTitle.Location = new System.Drawing.Point(6, 5);
			labelTitle.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
			labelTitle.Name = ResourceStrings.StringLookup.UDFpzHcC5w(27690);
			labelTitle.Size = new System.Drawing.Size(160, 35);
			labelTitle.TabIndex = 0;
			labelTitle.Text = ResourceStrings.StringLookup.UDFpzHcC5w(27742);
			AutoScaleDimensions = new System.Drawing.SizeF(12f, 24f);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(1230, 818);
			Controls.Add(skinPanelMain);
			KeyPreview = true;
			Margin = new System.Windows.Forms.Padding(6);
			Name = ResourceStrings.StringLookup.UDFpzHcC5w(27848);
			Text = ResourceStrings.StringLookup.UDFpzHcC5w(27876);
			Load += new EventHandler(RenewCertMsg_Load);
			skinPanelMain.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)pictureBox).EndInit();
			panelTitle.ResumeLayout(false);
			panelTitle.PerformLayout();
			ResumeLayout(false);
		}
	}
}
