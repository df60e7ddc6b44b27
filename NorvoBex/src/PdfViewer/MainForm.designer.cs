namespace PdfViewer{

    class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public MainForm()
        {
            InitializeComponent();
        }

        private void MainForm_Load(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.pdfEditor = new AxiWebPDFEditorLib.AxiWebPDFEditor();
            ((System.ComponentModel.ISupportInitialize)(this.pdfEditor)).BeginInit();
            this.SuspendLayout();
            // 
            // pdfEditor
            // 
            this.pdfEditor.Enabled = true;
            this.pdfEditor.Location = new System.Drawing.Point(139, 62);
            this.pdfEditor.Name = "axiWebPDFEditor";
            this.pdfEditor.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axiWebPDFEditor.OcxState")));
            this.pdfEditor.Size = new System.Drawing.Size(80, 32);
            this.pdfEditor.TabIndex = 0;
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 261);
            this.Controls.Add(this.pdfEditor);
            this.Name = "frm_LoadOfficeActiveX";
            this.Text = "frm_LoadOfficeActiveX";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pdfEditor)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

    public AxiWebPDFEditorLib.AxiWebPDFEditor pdfEditor;
}
}
