/*
 * Hosts an AxActiveX control on a form and exposes it as the public PdfViewer field.
 * InitializeComponent creates it, restores its saved state from the form's resources and adds it
 * to the form.
 */
using System.Windows.Forms;

namespace PdfViewerApp
{
    class PdfViewerForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components;
        public AxXSPDFComSDKEpLib.AxActiveX PdfViewer;

        public PdfViewerForm()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool d)
        {
            if (d && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(d);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PdfViewerForm));
            this.PdfViewer = new AxXSPDFComSDKEpLib.AxActiveX();
            ((System.ComponentModel.ISupportInitialize)(this.PdfViewer)).BeginInit();
            this.SuspendLayout();
            this.PdfViewer.Enabled = true;
            this.PdfViewer.Location = new System.Drawing.Point(216, 27);
            this.PdfViewer.Name = StringTable.StringTable.GetString2(2046558);
            this.PdfViewer.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject(StringTable.StringTable.GetString2(2046582))));
            this.PdfViewer.Size = new System.Drawing.Size(400, 200);
            this.PdfViewer.TabIndex = 0;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.PdfViewer);
            this.Name = StringTable.StringTable.GetString2(501592);
            this.Text = StringTable.StringTable.GetString2(501592);
            ((System.ComponentModel.ISupportInitialize)(this.PdfViewer)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
