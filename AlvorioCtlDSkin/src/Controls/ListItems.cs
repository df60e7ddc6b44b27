using System.Drawing;
using System.Windows.Forms;
using DSkin.Controls;
using DSkin.DirectUI;

namespace AlvorioCtlDSkin.Controls
{
    /// <summary>One step of a step menu list: a button (btnStep) showing the step's name.</summary>
    public class StepMenuItem : DuiBaseControl
    {
        public StepMenuItem()
        {
            Size = new Size(160, 40);
            btnStep = new DuiButton { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft };
            Controls.Add(btnStep);
            btnStep.MouseClick += (s, e) => OnMouseClick(e);
        }

        public DuiButton btnStep { get; }
    }

    /// <summary>Tab of a DSkinTabBar marked by a blue line under it while selected.</summary>
    public class BlueLineTabItem : DSkinTabItem
    {
        public BlueLineTabItem()
        {
            Size = new Size(120, 36);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (IsSelected)
            {
                using (var b = new SolidBrush(Color.FromArgb(46, 108, 249)))
                {
                    e.Graphics.FillRectangle(b, 0, Height - 2, Width, 2);
                }
            }
        }
    }

    /// <summary>The maker's grid list: a DSkinGridList with its flat look.</summary>
    public class NormalGridList : DSkinGridList
    {
        public NormalGridList()
        {
            BackColor = Color.White;
            GridLineColor = Color.FromArgb(232, 232, 232);
            HeaderForeColor = Color.FromArgb(92, 92, 92);
        }
    }
}
