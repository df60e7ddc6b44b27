using System.Windows.Forms;

namespace NorvoBex.SZCA
{
    /// <summary>
    /// The form that hosts SZCA's SZCAPKIA ActiveX control, missing from the parts (its renamed twin is
    /// CertHostUi.CertHostForm): SZCAImp.CAInit creates it and takes the control from axSZCAPKIA1.
    /// </summary>
    internal class Form1 : Form
    {
        public AxSZCAPKIALib2.AxSZCAPKIA axSZCAPKIA1;

        public Form1()
        {
            this.axSZCAPKIA1 = new AxSZCAPKIALib2.AxSZCAPKIA();
            ((System.ComponentModel.ISupportInitialize)(this.axSZCAPKIA1)).BeginInit();
            this.SuspendLayout();
            this.axSZCAPKIA1.Enabled = true;
            this.axSZCAPKIA1.Location = new System.Drawing.Point(57, 58);
            this.axSZCAPKIA1.Name = "axSZCAPKIA1";
            this.axSZCAPKIA1.Size = new System.Drawing.Size(100, 50);
            this.axSZCAPKIA1.TabIndex = 0;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.axSZCAPKIA1);
            this.Name = "Form1";
            this.Text = "Form1";
            ((System.ComponentModel.ISupportInitialize)(this.axSZCAPKIA1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
