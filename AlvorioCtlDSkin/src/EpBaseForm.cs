using System;
using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;
using DSkin.Forms;

namespace AlvorioCtlDSkin
{
    /// <summary>
    /// Base dialog of the maker's windows: a title bar (panTop) showing the form's Text with a
    /// close box, and a content panel (mainPanel) below it. Derived forms add their controls to
    /// mainPanel or place them over it.
    /// </summary>
    public class EpBaseForm : DSkinForm
    {
        protected DSkinPanel panTop;
        protected DSkinPanel mainPanel;
        private readonly DSkinLabel lblTitle;

        public EpBaseForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            BackColor = Color.White;

            panTop = new DSkinPanel
            {
                Name = "panTop",
                Dock = DockStyle.Top,
                Height = 48,
                BackColor = Color.FromArgb(46, 108, 249)
            };
            lblTitle = new DSkinLabel
            {
                Name = "lblTitle",
                AutoSize = false,
                Dock = DockStyle.Fill,
                ForeColor = Color.White,
                Font = new Font("微软雅黑", 14F, FontStyle.Regular, GraphicsUnit.Pixel),
                TextAlign = ContentAlignment.MiddleLeft,
                Padding = new Padding(12, 0, 0, 0)
            };
            CloseBox = new DSkinButton
            {
                Name = "CloseBox",
                Dock = DockStyle.Right,
                Size = new Size(45, 45),
                Text = "×",
                ForeColor = Color.White,
                BaseColor = Color.Transparent,
                HoverColor = Color.FromArgb(232, 17, 35),
                ShowButtonBorder = false,
                TabStop = false
            };
            CloseBox.Click += (s, e) => Close();
            panTop.Controls.Add(lblTitle);
            panTop.Controls.Add(CloseBox);
            panTop.MouseDown += TitleMouseDown;
            lblTitle.MouseDown += TitleMouseDown;

            mainPanel = new DSkinPanel
            {
                Name = "mainPanel",
                Dock = DockStyle.Fill,
                BackColor = Color.White
            };
            Controls.Add(mainPanel);
            Controls.Add(panTop);
        }

        /// <summary>The close button at the right of the title bar.</summary>
        public DSkinButton CloseBox { get; }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            lblTitle.Text = Text;
        }

        private void TitleMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                DSkin.NativeMethods.MouseToMoveControl(Handle);
            }
        }
    }
}
