using System.Windows.Forms;

namespace NorvoBex.CA
{
    /// <summary>
    /// The form that hosts the iWebPDFEditor seal control, missing from the parts: SDDZCAImp.GetDeviceNum
    /// creates it, takes the control from axiWebPDFEditor1 and reads the key's device ID through it.
    /// </summary>
    internal class Form1 : Form
    {
        public AxiWebPDFEditorLib.AxiWebPDFEditor axiWebPDFEditor1;

        public Form1()
        {
            this.axiWebPDFEditor1 = new AxiWebPDFEditorLib.AxiWebPDFEditor();
            ((System.ComponentModel.ISupportInitialize)(this.axiWebPDFEditor1)).BeginInit();
            this.SuspendLayout();
            this.axiWebPDFEditor1.Enabled = true;
            this.axiWebPDFEditor1.Location = new System.Drawing.Point(0, 0);
            this.axiWebPDFEditor1.Name = "axiWebPDFEditor1";
            this.axiWebPDFEditor1.Size = new System.Drawing.Size(100, 50);
            this.axiWebPDFEditor1.TabIndex = 0;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.axiWebPDFEditor1);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.axiWebPDFEditor1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
