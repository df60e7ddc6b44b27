/*
 * A small form hosts one PDF editor ActiveX control. InitializeComponent creates and positions the
 * control and restores its saved OcxState from the form's resources. PdfEditorControl is public so
 * that other code can drive the control directly.
 */
namespace PdfEditorUi
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using CaContracts;
    using NorvoBex;
    using log4net;

    internal class PdfEditorForm : Form
    {
        private IContainer components;
        public AxiWebPDFEditorLib.AxiWebPDFEditor PdfEditorControl;

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public PdfEditorForm()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// InitializeComponent attaches this handler to Load, but it does nothing.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnFormLoad(object sender, EventArgs e)
        {
        }

        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// BeginInit and EndInit bracket the property setup, so OcxState is assigned before the
        /// control finishes initializing.
        /// </summary>
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(PdfEditorForm));
            this.PdfEditorControl = new AxiWebPDFEditorLib.AxiWebPDFEditor();
            ((ISupportInitialize)this.PdfEditorControl).BeginInit();
            base.SuspendLayout();
            this.PdfEditorControl.Enabled = true;
            this.PdfEditorControl.Location = new Point(139, 62);
            this.PdfEditorControl.Name = StringTable.StringTable.GetString2(1923752);
            this.PdfEditorControl.OcxState = (AxHost.State)componentResourceManager.GetObject(StringTable.StringTable.GetString2(1923788));
            this.PdfEditorControl.Size = new Size(80, 32);
            this.PdfEditorControl.TabIndex = 0;
            base.AutoScaleDimensions = new SizeF(6f, 12f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(284, 261);
            base.Controls.Add(this.PdfEditorControl);
            base.Name = StringTable.StringTable.GetString2(501592);
            this.Text = StringTable.StringTable.GetString2(501592);
            base.Load += new EventHandler(this.OnFormLoad);
            ((ISupportInitialize)this.PdfEditorControl).EndInit();
            base.ResumeLayout(false);
        }
    }
}
