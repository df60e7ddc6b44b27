using System.Drawing.Text;
using System.Windows.Forms;
using DSkin.Controls;

namespace AlvorioCtlDSkin.Controls
{
    /// <summary>
    /// A label for running text (written for the build: 026's light home desk uses it, the first
    /// commit holds no copy): a skinned label that draws its text with the rendering hint given.
    /// </summary>
    public class ContentLabel : DSkinLabel
    {
        public TextRenderingHint TextRenderMode { get; set; } = TextRenderingHint.SystemDefault;

        protected override void OnPaint(PaintEventArgs e)
        {
            e.Graphics.TextRenderingHint = TextRenderMode;
            base.OnPaint(e);
        }
    }
}
