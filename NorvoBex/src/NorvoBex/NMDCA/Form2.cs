/*
 * Hosts an AxOcxToChen ActiveX control on a form so that other code can reach it through the
 * public axOcxToChen1 field. InitializeComponent creates the control, restores its saved state
 * from the form's resources and adds it to the form.
 */
using static NorvoBex.CABase;
using System.Windows.Forms;






namespace NorvoBex.NMDCA
{
    public class Form2 : System.Windows.Forms.Form
    {

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        public AxOCXTOCHENLib.AxOcxToChen axOcxToChen1;

        public Form2()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form2));
            this.axOcxToChen1 = new AxOCXTOCHENLib.AxOcxToChen();
            ((System.ComponentModel.ISupportInitialize)(this.axOcxToChen1)).BeginInit();
            this.SuspendLayout();
            this.axOcxToChen1.Enabled = true;
            this.axOcxToChen1.Location = new System.Drawing.Point(107, 76);
            this.axOcxToChen1.Name = StringTable.StringTable.GetString2(1235668);
            this.axOcxToChen1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject(StringTable.StringTable.GetString2(2046624))));
            this.axOcxToChen1.Size = new System.Drawing.Size(100, 50);
            this.axOcxToChen1.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.axOcxToChen1);
            this.Name = StringTable.StringTable.GetString2(93994);
            this.Text = StringTable.StringTable.GetString2(93994);
            ((System.ComponentModel.ISupportInitialize)(this.axOcxToChen1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
