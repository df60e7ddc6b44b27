/*
 * A 90x40 clickable button made of a stretched picture with a label over it. ShowArea sets the
 * label text, nudges the label right for two- or three-character text, and stores a URL. A click
 * on either the picture or the label passes the stored URL to Common.StartIE.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace DetectionTool2.UiLibrary
{
    public class TextShow : UserControl
    {
        private string targetUrl = null;

        private IContainer components = null;

        private global::DetectionTool2.SkinControl.SkinPictureBox backgroundPicture;

        private global::DetectionTool2.SkinControl.SkinLabel areaLabel;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public TextShow()
        {
            targetUrl = "";
            InitializeComponent();
            // Parenting the label to the picture makes the label's transparent background show the
            // picture. The picture sits at (0,0), so the label's coordinates still match.
            areaLabel.Parent = backgroundPicture;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void ShowArea(string area, string url)
        {
            areaLabel.Text = area;
            // The shifts add to the current position rather than set it. A label starting at x = 8
            // moves to 25 for two characters and to 19 for three, and a second two-character call
            // moves it on to 42. A null area throws here after Text is set.
            if (area.Length == 2)
            {
                int x = areaLabel.Location.X + 17;
                int y = areaLabel.Location.Y;
                areaLabel.Location = new Point(x, y);
            }
            if (area.Length == 3)
            {
                int x2 = areaLabel.Location.X + 11;
                int y2 = areaLabel.Location.Y;
                areaLabel.Location = new Point(x2, y2);
            }
            targetUrl = url;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnAreaClick(object sender, EventArgs e)
        {
            // Until ShowArea runs, this passes the empty string set in the constructor.
            global::DetectionTool2.Bizlogic.Common.StartIE(targetUrl);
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

        /// <summary>
        /// Both the picture and the label are wired to OnAreaClick, so clicking the text opens the
        /// URL too.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            backgroundPicture = new global::DetectionTool2.SkinControl.SkinPictureBox();
            areaLabel = new global::DetectionTool2.SkinControl.SkinLabel();
            ((global::System.ComponentModel.ISupportInitialize)backgroundPicture).BeginInit();
            base.SuspendLayout();
            backgroundPicture.BackColor = global::System.Drawing.Color.Transparent;
            backgroundPicture.Cursor = System.Windows.Forms.Cursors.Hand;
            backgroundPicture.Image = global::DetectionTool2.Properties.Resources.AreaButtonImage();
            backgroundPicture.Location = new global::System.Drawing.Point(0, 0);
            backgroundPicture.Name = ResourceStrings.StringLookup.GetString(4522);
            backgroundPicture.Size = new global::System.Drawing.Size(90, 40);
            backgroundPicture.SizeMode = global::System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            backgroundPicture.TabIndex = 0;
            backgroundPicture.TabStop = false;
            backgroundPicture.Click += OnAreaClick;
            areaLabel.ArtTextStyle = global::DetectionTool2.SkinControl.ArtTextStyle.None;
            areaLabel.AutoSize = true;
            areaLabel.BackColor = global::System.Drawing.Color.Transparent;
            areaLabel.BorderColor = global::System.Drawing.Color.White;
            areaLabel.Font = new global::System.Drawing.Font(ResourceStrings.StringLookup.GetString(4542), 12f, global::System.Drawing.FontStyle.Bold);
            areaLabel.ForeColor = global::System.Drawing.SystemColors.ControlLightLight;
            areaLabel.Location = new global::System.Drawing.Point(8, 11);
            areaLabel.Name = ResourceStrings.StringLookup.GetString(4550);
            areaLabel.Size = new global::System.Drawing.Size(76, 16);
            areaLabel.TabIndex = 1;
            areaLabel.Text = ResourceStrings.StringLookup.GetString(4568);
            areaLabel.Click += OnAreaClick;
            base.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            base.Controls.Add(areaLabel);
            base.Controls.Add(backgroundPicture);
            base.Name = ResourceStrings.StringLookup.GetString(4580);
            base.Size = new global::System.Drawing.Size(90, 40);
            ((global::System.ComponentModel.ISupportInitialize)backgroundPicture).EndInit();
            base.ResumeLayout(false);
            PerformLayout();
        }
    }
}
