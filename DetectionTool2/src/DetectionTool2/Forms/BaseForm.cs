// The base window of DetectionTool2's forms (DetectionTool2.Forms.BaseForm), missing from the
// parts. 023's RalreMex.Forms.Common.BaseForm shares the name but is another window: it starts the
// QingBiao project and licence (Alvorio.QB) in its constructor, which the checker has no part in.
// Written here with what the checker's forms use of it: a borderless form, centred on its owner.
using System.Drawing;
using System.Windows.Forms;
using log4net;

namespace DetectionTool2.Forms
{
    public class BaseForm : Form
    {
        protected readonly ILog logger = LogManager.GetLogger(typeof(BaseForm));

        private Point dragStart;

        private bool dragging;

        public BaseForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterParent;
        }

        // The window has no title bar: these handlers, hooked to a form's mouse events, move it
        // while the left button is held.
        protected void Form_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                dragging = true;
                dragStart = e.Location;
            }
        }

        protected void Form_MouseMove(object sender, MouseEventArgs e)
        {
            if (dragging)
            {
                Location = new Point(Location.X + e.X - dragStart.X, Location.Y + e.Y - dragStart.Y);
            }
        }

        protected void Form_MouseUp(object sender, MouseEventArgs e)
        {
            dragging = false;
        }
    }
}
