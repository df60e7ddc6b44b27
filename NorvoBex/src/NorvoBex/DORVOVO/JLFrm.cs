/*
 * Hosts the AxAXSecurity ActiveX control on a Windows Forms form. InitializeComponent creates the
 * control, restores its state from resources and adds it, and other code reaches it through the
 * public axAXSecurity1 field.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxAXSECURITYLib.JL;

namespace NorvoBex.DORVOVO
{
    public class JLFrm : Form
    {
        private IContainer components;
        public AxAXSecurity axAXSecurity1;

        public JLFrm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(JLFrm));
            this.axAXSecurity1 = new AxAXSecurity();
            ((ISupportInitialize)this.axAXSecurity1).BeginInit();
            this.SuspendLayout();
            this.axAXSecurity1.Enabled = true;
            this.axAXSecurity1.Location = new Point(36, 12);
            this.axAXSecurity1.Name = StringTable.StringTable.GetString2(93916);
            this.axAXSecurity1.OcxState = (AxHost.State)resources.GetObject(StringTable.StringTable.GetString2(93946));
            this.axAXSecurity1.Size = new Size(204, 164);
            this.axAXSecurity1.TabIndex = 0;
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(284, 261);
            this.Controls.Add(this.axAXSecurity1);
            this.Name = StringTable.StringTable.GetString2(675944);
            this.Text = StringTable.StringTable.GetString2(501592);
            ((ISupportInitialize)this.axAXSecurity1).EndInit();
            this.ResumeLayout(false);
        }
    }
}
