/*
 * Windows Forms host that creates the HncaCtrl ActiveX control and restores its saved OcxState
 * from the form's resources. HncaCaProvider builds an instance and uses only the public
 * hncaControl field.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using AxHncaCtrlLib = AxHncaCtrlLibN;

namespace Hnca.Ui
{
    internal class HncaHostForm : Form
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Public so the provider can take the control out of the form. InitializeComponent assigns
        /// it.
        /// </summary>
        public AxHncaCtrlLib.AxHncaCtrl hncaControl;

        public HncaHostForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HncaHostForm));
            this.hncaControl = new AxHncaCtrlLib.AxHncaCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.hncaControl)).BeginInit();
            this.SuspendLayout();
            // 
            // axHncaCtrl1
            // 
            this.hncaControl.Enabled = true;
            this.hncaControl.Location = new System.Drawing.Point(110, 79);
            this.hncaControl.Name = "axHncaCtrl1";
            this.hncaControl.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axHncaCtrl1.OcxState")));
            this.hncaControl.Size = new System.Drawing.Size(100, 50);
            this.hncaControl.TabIndex = 0;
            // 
            // HncaHostForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(363, 262);
            this.Controls.Add(this.hncaControl);
            this.Name = "解决";
            this.Text = "解决";
            ((System.ComponentModel.ISupportInitialize)(this.hncaControl)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
