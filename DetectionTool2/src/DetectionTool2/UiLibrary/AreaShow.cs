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
			try
			{
				int num = 0;
				int num2 = 0;
				TextShow textShow = null;
				// More than six entries use a tighter layout with a smaller column step and left
				// margin, presumably leaving room for the scrollbar.
				if (DetectionContext.Instance.OBAddressList.Count > 6)
				{
					foreach (string obj in DetectionContext.Instance.OBAddressList)
					{
						textShow = new TextShow();
						// Each entry must be "area@address"; an entry without '@' throws on
						// parts[1], and the empty catch then stops adding the remaining rows.
						string[] parts = obj.Split(new char[]
						{
							'@'
						});
						string areaName = parts[0];
						string text = parts[1];
						// Alternates columns: num 0 gives x 8, num 1 gives x 108, and the row
						// advances after each odd index.
						int num3 = (num + 2) % 2 * 100;
						textShow.Location = new Point(num3 + 8, num2 * 40 + 8);
						textShow.ShowArea(areaName, text);
						base.Controls.Add(textShow);
						if (num % 2 != 0)
						{
							num2++;
						}
						num++;
					}
					return;
				}
				foreach (string obj2 in DetectionContext.Instance.OBAddressList)
				{
					textShow = new TextShow();
					string[] parts2 = obj2.Split(new char[]
					{
						'@'
					});
					string areaName2 = parts2[0];
					string text2 = parts2[1];
					int num4 = (num + 2) % 2 * 102;
					textShow.Location = new Point(num4 + 16, num2 * 40 + 8);
					textShow.ShowArea(areaName2, text2);
					base.Controls.Add(textShow);
					if (num % 2 != 0)
					{
						num2++;
					}
					num++;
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
