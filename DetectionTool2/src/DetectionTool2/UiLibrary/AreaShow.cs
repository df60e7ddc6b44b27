/*
 * Builds a grid of TextShow controls, two per row, from the shared DetectionContext address list
 * inside a scrolling, double-buffered panel. Each entry is split at '@' into an area name and an
 * address, which are handed to TextShow.ShowArea. The grid spacing depends on whether the list
 * holds more than six entries.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using MessageObject;
using ResourceStrings;

namespace DetectionTool2.UiLibrary
{
	public class AreaShow : UserControl
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public AreaShow()
		{
			this.InitializeComponent();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void GetOpenBidUrl()
		{
			// Each call adds new TextShow controls to the ones already on the panel.
			try
			{
				int index = 0;
				int row = 0;
				TextShow textShow = null;
				// More than six entries use a 100-pixel column step with an 8-pixel margin; six or
				// fewer use 102 and 16, so the second entry sits at x 118 instead of 108.
				if (DetectionContext.Instance.OBAddressList.Count > 6)
				{
					foreach (string entry in DetectionContext.Instance.OBAddressList)
					{
						textShow = new TextShow();
						string[] parts = entry.Split(new char[]
						{
							'@'
						});
						string areaName = parts[0];
						// An entry without '@' makes parts[1] throw, and the empty catch ends the
						// loop, keeping the controls added before it.
						string address = parts[1];
						// Alternates columns: index 0 gives x 8, index 1 gives x 108, and the row
						// advances after each odd index.
						int left = (index + 2) % 2 * 100;
						textShow.Location = new Point(left + 8, row * 40 + 8);
						textShow.ShowArea(areaName, address);
						base.Controls.Add(textShow);
						if (index % 2 != 0)
						{
							// Rows are 40 pixels apart, so indices 2 and 3 land at y 48.
							row++;
						}
						index++;
					}
					// Returning here skips the layout loop below.
					return;
				}
				foreach (string entry in DetectionContext.Instance.OBAddressList)
				{
					textShow = new TextShow();
					string[] parts = entry.Split(new char[]
					{
						'@'
					});
					string areaName = parts[0];
					string address = parts[1];
					int left = (index + 2) % 2 * 102;
					textShow.Location = new Point(left + 16, row * 40 + 8);
					textShow.ShowArea(areaName, address);
					base.Controls.Add(textShow);
					if (index % 2 != 0)
					{
						row++;
					}
					index++;
				}
			}
			catch
			{
			}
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
			base.SuspendLayout();
			this.AutoScaleDimensions = new SizeF(6f, 12f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.AutoScroll = true;
			this.BackColor = SystemColors.ControlLightLight;
			this.DoubleBuffered = true;
			this.Name = StringLookup.UDFpzHcC5w(3158);
			this.Size = new Size(218, 146);
			base.ResumeLayout(false);
		}

		private IContainer components;
	}
}
