using System.Drawing.Text;
using System.Windows.Forms;
using DSkin.Controls;

namespace AlvorioCtlDSkin.Controls
{
    /// <summary>Section title label of the home desk panels, drawn with the given text rendering.</summary>
    public class GridTitle : DSkinLabel
    {
        public TextRenderingHint TextRenderMode { get; set; } = TextRenderingHint.SystemDefault;

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = TextRenderMode;
            base.OnPaint(e);
        }
    }
}
