/*
 * Shows an image from a file under the startup folder, stretched over the whole form, and keeps
 * the window above others. InitializeComponent builds the picture box and wires the Load handler
 * that does this work.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

namespace SplashApp
{
    internal class SplashForm : Form
    {
		private System.ComponentModel.IContainer components;

		[DllImport("user32.dll", EntryPoint = "SetWindowPos", CharSet = CharSet.Auto)]
		private static extern int SetWindowPos(IntPtr hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int flags);
		public SplashForm()
        {
            InitializeComponent();
        }

		private System.Windows.Forms.PictureBox pictureBox;

		private void SplashForm_Load(Object d, EventArgs e)
		{
			pictureBox.Dock = DockStyle.Fill;
			pictureBox.BackColor = Color.Transparent;
			// The name from the string table is joined straight onto the startup path, with no
			// separator added between them.
			Image i = System.Drawing.Image.FromFile(Application.StartupPath + StringTable.StringTable.GetString2(2405344));
			pictureBox.Image = i;
			pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
			// Inserting after -1 makes the window topmost, and flag 3 keeps its current position
			// and size, so the zero coordinates are ignored.
			SetWindowPos(Handle, -1, 0, 0, 0, 0, 3);
		}

		protected override void Dispose(bool d)
		{
			if (d && components != null)
			{
				components.Dispose();
			}
			base.Dispose(d);
		}

		private void InitializeComponent()
		{
			pictureBox = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(pictureBox)).BeginInit();
			SuspendLayout();
			pictureBox.Location = new System.Drawing.Point(-2, 1);
			pictureBox.Name = StringTable.StringTable.GetString2(1270746);
			pictureBox.Size = new System.Drawing.Size(288, 262);
			pictureBox.TabIndex = 0;
			pictureBox.TabStop = false;
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			ClientSize = new System.Drawing.Size(284, 261);
			Controls.Add(pictureBox);
			Name = StringTable.StringTable.GetString2(501592);
			Text = StringTable.StringTable.GetString2(2410596);
			Load += new System.EventHandler(SplashForm_Load);
			((System.ComponentModel.ISupportInitialize)(pictureBox)).EndInit();
			ResumeLayout(false);
		}
    }
}
