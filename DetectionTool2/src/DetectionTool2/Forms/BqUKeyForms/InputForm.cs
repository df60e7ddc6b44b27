// The PIN dialog of the checker (DetectionTool2.Forms.BqUKeyForms.InputForm), missing from the
// parts: frmMain shows it and reads UserPin after OK.
using System.Drawing;
using System.Windows.Forms;

namespace DetectionTool2.Forms.BqUKeyForms
{
    public class InputForm : Form
    {
        private readonly TextBox pinBox = new TextBox { UseSystemPasswordChar = true, Location = new Point(12, 32), Width = 276 };

        public InputForm()
        {
            Text = "PIN";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ClientSize = new Size(300, 110);
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(120, 70) };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(208, 70) };
            Controls.Add(new Label { Text = "PIN:", AutoSize = true, Location = new Point(12, 10) });
            Controls.Add(pinBox);
            Controls.Add(ok);
            Controls.Add(cancel);
            AcceptButton = ok;
            CancelButton = cancel;
        }

        public string UserPin
        {
            get { return pinBox.Text; }
        }
    }
}
