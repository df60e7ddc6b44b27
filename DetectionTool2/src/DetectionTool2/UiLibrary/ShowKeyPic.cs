/*
 * A scrollable user control that shows the files of one directory as pictures in a four-column
 * grid, but only once DisplayKeyPic is called; the constructor loads nothing. DisplayKeyPic defers
 * to LoadKeyPictures. That method derives the directory from the running executable's path, loads
 * each file there as a bitmap and adds one picture box per bitmap. Each call adds a further set of
 * boxes at the same grid positions without removing earlier ones.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace DetectionTool2.UiLibrary
{
    public class ShowKeyPic : UserControl
    {
        private IContainer components = null;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ShowKeyPic()
        {
            InitializeComponent();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DisplayKeyPic()
        {
            LoadKeyPictures();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void LoadKeyPictures()
        {
            // The directory is the executable's full path with one looked-up string replaced by
            // another. If the first string does not occur, Replace returns the executable path
            // itself, Directory.Exists is then false, and nothing is shown.
            string picDir = Process.GetCurrentProcess().MainModule.FileName.Replace(ResourceStrings.StringLookup.GetString(4428), ResourceStrings.StringLookup.GetString(4468));
            if (!global::System.IO.Directory.Exists(picDir))
            {
                return;
            }
            // Every file is loaded as a bitmap; a file that is not an image is skipped and takes
            // no place in the grid.
            string[] files = global::System.IO.Directory.GetFiles(picDir);
            if (files.Length == 0)
            {
                return;
            }
            // With a margin of 56, picture n sits at column n % 4 and row n / 4; the fifth picture (n
            // = 4) lands at (56, 162).
            int margin = 56;
            int index = 0;
            foreach (string picPath in files)
            {
                int row = index / 4;
                int column = index % 4;
                Bitmap bitmap;
                try
                {
                    // The Bitmap constructor throws ArgumentException for a file that is not a
                    // readable image. Only that exception is caught, so any other failure leaves
                    // this method.
                    bitmap = new Bitmap(picPath);
                }
                catch (ArgumentException)
                {
                    continue;
                }
                global::DetectionTool2.SkinControl.SkinPictureBox skinPictureBox = new global::DetectionTool2.SkinControl.SkinPictureBox();
                skinPictureBox.Image = bitmap;
                // Cells step 216 pixels across (160 + 56) and 106 down (50 + 56). The box width
                // follows the bitmap, so an image wider than 216 pixels overlaps the next column.
                skinPictureBox.Location = new Point(margin + column * (160 + margin), margin + row * (50 + margin));
                skinPictureBox.Width = bitmap.Width;
                base.Controls.Add(skinPictureBox);
                index++;
            }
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
        /// AutoScroll lets rows beyond the 919x383 area be reached by scrolling.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            base.SuspendLayout();
            base.AutoScaleDimensions = new global::System.Drawing.SizeF(6f, 12f);
            base.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
            base.AutoScroll = true;
            base.BackColor = global::System.Drawing.Color.AliceBlue;
            base.Name = ResourceStrings.StringLookup.GetString(4498);
            base.Size = new global::System.Drawing.Size(919, 383);
            base.ResumeLayout(false);
        }
    }
}
