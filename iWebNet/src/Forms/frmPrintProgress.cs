using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Windows.Forms;

using log4net;
using System.Drawing.Printing;
using System.Reflection;
using O2S.Components.PDFRender4NET;
using O2S.Components.PDFRender4NET.Printing;


namespace iWebNet.Forms
{
    public class frmPrintProgress : Form
    {

        /// <summary>
        /// Used by the print loop to log a file that fails to print.
        /// </summary>
        public static ILog EpCALogger = LogManager.GetLogger
                        (MethodBase.GetCurrentMethod().DeclaringType);

        private bool isCancelPrint = false;
        private bool isPrinting = false;

        /// <summary>
        /// Static, so settings picked in the dialog stay set for every later instance of the form
        /// until the dialog is accepted again.
        /// </summary>
        private static PrinterSettings printerSettings = null;


        /// <summary>
        /// The key is a local path or a URL to print; for a URL, the value is the file name to save
        /// it under inside the data folder.
        /// </summary>
        internal Dictionary<string, string> PrintFiles;
        // 020's HttpServer hands over the page's cookie; this older copy downloads without it.
        internal string userCookie;
        /// <summary>
        /// A 1-based number for the current file, raised before initPrintAction runs, so the label
        /// reads "1 of 3" for the first of three files.
        /// </summary>
        private int index_PDF = 0;
        
        /// <summary>
        /// "Y" shows the print dialog before every file. Any other value, including null, shows it
        /// only for the first file and only while no settings are stored.
        /// </summary>
        internal string isUseDefaultPrintsetting;

        private IContainer components = null;
        private ProgressBar progrssBar;
        private Label lblCurrentFileName;
        private Button btnCancel;
        private Label lblPrinterName;
        private Label lblActionMsg;
        private Label printName;
        private Label label2;
        private Label label3;

        public frmPrintProgress()
        {
            InitializeComponent();
            this.lblPrinterName.Text = "";
        }

        private void initPrintAction(string fileName)
        {
            // index_PDF has already been raised by the caller, so the count here starts at 1.
            this.lblCurrentFileName.Text = String.Format("正在打印文件 {0} 第 {1} 个，共 {2} 个。", fileName, index_PDF, PrintFiles.Count);
            this.lblActionMsg.Text = "";
            this.progrssBar.Value = 0;
        }
        
        /// <summary>
        /// 下载完文件后添加进度条Maximum
        /// </summary>
        /// <param name="PageCount"></param>
        private void initPrintActionAfterDownload(int PageCount)
        {
            // When the dialog chose pages 3 to 5, this is 3 rather than the document's page count.
            this.progrssBar.Maximum = PageCount;            
        }
        
        /// <summary>
        /// Runs before each page is printed: once cancel is set, it stops that page and asks the
        /// form to close.
        /// </summary>
        private void validatePrintProcess(PrintPageEventArgs args)
        {
            if (isCancelPrint)
            {
                args.Cancel = true;
                this.Close();
            }
        }


        /// <summary>
        /// 若是网络文件，则下载至本地
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        private string DownRealPDF(string url, string filename)
        {
            try
            {
                string appPath = Application.StartupPath;
                // GetFullPath resolves any ".." in filename, so the prefix check below sees the
                // real target. "..\x.pdf" ends up outside the data folder and is rejected.
                string dirpath = Path.GetFullPath(appPath + @"\data");
                string path = Path.GetFullPath(dirpath + @"\" + filename);
                // The trailing backslash keeps a sibling folder such as "data2" from passing the
                // prefix test.
                string dirPrefix = dirpath.EndsWith(@"\") ? dirpath : dirpath + @"\";
                if (!path.StartsWith(dirPrefix, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException("文件名无效： " + filename, "filename");
                }
                // With an empty url nothing is fetched and the checked local path is returned as
                // is.
                if (url != "")
                {
                    if (!Directory.Exists(dirpath))
                    {
                        Directory.CreateDirectory(dirpath);
                    }
                    WebClient myClient = new WebClient();
                    myClient.DownloadFile(url, path);
                }
                return path;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        private void button1_Click(object sender, EventArgs e)
        {
            isCancelPrint = true;
        }

        int idx_PrintPage = 0;

        #region EVENT_HANDLER
        private void print_BeforePrintPage(object o, PrintPageEventArgs args)
        {
            validatePrintProcess(args);
        }

        /// <summary>
        /// 显示进度条
        /// </summary>
        /// <param name="o"></param>
        /// <param name="args"></param>
        private void print_AfterPrintPage(object o, PrintPageEventArgs args)
        {
            // Printing runs on the UI thread inside the Shown handler, so DoEvents lets the window
            // repaint and the Cancel click be handled between pages.
            Application.DoEvents();
            idx_PrintPage++;
            // idx_PrintPage is reset to 0 for each file, so it counts pages within the current
            // file only.
            this.progrssBar.Value = idx_PrintPage;
            this.lblActionMsg.Text = String.Format("正在打印第 {0} 页, 共 {1} 页。", idx_PrintPage, i_TotalPageCount);
            Application.DoEvents();

        }
        #endregion

        /// <summary>
        /// The number of pages expected for the current file: the whole document, or the length of
        /// the chosen range.
        /// </summary>
        int i_TotalPageCount = 0;


        private void frmPrintProgress_Shown(object sender, EventArgs e)
        {
            string fileName;
            foreach (KeyValuePair<string, string> pair in this.PrintFiles)
            {
                // Cancel is checked here only between files; within a file, the page events stop
                // printing.
                if (this.isCancelPrint)
                {
                    break;
                }
                index_PDF++;
                idx_PrintPage = 0;
                initPrintAction(pair.Key);
                fileName = pair.Key;
                if (pair.Key.Contains("http://"))
                {
                    fileName = this.DownRealPDF(pair.Key, pair.Value);
                }

                //初始化打印信息
                this.lblActionMsg.Text = "正在初始化打印信息";

                // With the flag "Y", the dialog runs for every file. Otherwise it runs only for
                // the first file, and only while the static settings are still null.
                if ("Y".Equals(this.isUseDefaultPrintsetting) || (this.index_PDF == 1 && !"Y".Equals(this.isUseDefaultPrintsetting) && frmPrintProgress.printerSettings == null))
                {
                    this.lblActionMsg.Text = "正在准备打印设置，请在对话框选择打印设置...";
                    PrintDialog printDialog = new PrintDialog();
                    printDialog.AllowSomePages = true;
                    printDialog.ShowHelp = false;
                    printDialog.AllowSelection = false;

                    if (printDialog.ShowDialog() == DialogResult.OK)
                    {
                        frmPrintProgress.printerSettings = printDialog.PrinterSettings;
                        this.lblPrinterName.Text = printDialog.PrinterSettings.PrinterName;
                    }
                    else { // 点击 取消 若不退出，会报错
                        // isPrinting is cleared before Close so the closing handler lets the form
                        // close without a prompt, which ends the whole run.
                        this.isPrinting = false;
                        this.Close();
                        return;
                    }
                }

                this.isPrinting = true;
                using (PDFFile file = PDFFile.Open(fileName))
                {
                    try
                    {
                        i_TotalPageCount = file.PageCount;

                        // With a page range chosen, FromPage 2 and ToPage 5 give 5 - 2 + 1 = 4
                        // pages.
                        if (frmPrintProgress.printerSettings != null && PrintRange.AllPages != frmPrintProgress.printerSettings.PrintRange)
                        {
                            i_TotalPageCount = printerSettings.ToPage - printerSettings.FromPage + 1;
                        }
                        //设置打印总量
                        this.initPrintActionAfterDownload(this.i_TotalPageCount);


                        //Print the doc
                        PDFPrintSettings settings = null;
                        if (printerSettings != null)
                        {
                            settings = new O2S.Components.PDFRender4NET.Printing.PDFPrintSettings(frmPrintProgress.printerSettings);
                        }


                        //设置缩放方式为实际大小
                        settings.PageScaling = PageScaling.None;

                        // Handlers are attached to this file object only, so each new file gets
                        // its own pair.
                        file.BeforePrintPage += new EventHandler<PrintPageEventArgs>(print_BeforePrintPage);
                        file.AfterPrintPage += new EventHandler<PrintPageEventArgs>(print_AfterPrintPage);
                        file.Print(settings);

                    }
                    catch (Exception exp)
                    {
                        // The failure is logged and the loop goes on to the next file.
                        EpCALogger.Error("打印文件时出错： " + fileName, exp);
                    }
                }
            }

            // Reached after the last file or after a cancel breaks the loop.
            this.isPrinting = false;
            this.lblActionMsg.Text = "打印完成。";
            this.Close();
        }


        private void btnCancel_Click(object sender, EventArgs e)
        {
            // While printing, a confirmed click only sets the flag, and the next page event acts
            // on it. When not printing, the form closes at once.
            if (isPrinting)
            {
                if (MessageBox.Show("正在打印，是否强行终止，继续？", "警告", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    isCancelPrint = true;
                }
            }
            else
            {
                this.Close();
            }
        }

        /// <summary>
        /// While printing, a confirmed prompt sets the cancel flag and lets the close go through.
        /// Declining the prompt, or any close request made after cancel is already set, is refused.
        /// </summary>
        private void frmPrintProgress_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (isPrinting)
            {
                if (!isCancelPrint && MessageBox.Show("正在打印，是否强行终止，继续？", "警告", MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.isCancelPrint = true;
                    return;
                }
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Releases designer components before the base form cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. It wires the Cancel button, FormClosing and Shown, and the Shown
        /// handler is what starts printing.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(frmPrintProgress));
            this.progrssBar = new ProgressBar();
            this.lblCurrentFileName = new Label();
            this.btnCancel = new Button();
            this.lblPrinterName = new Label();
            this.lblActionMsg = new Label();
            this.printName = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.SuspendLayout();
            // 
            // progrssBar
            // 
            this.progrssBar.Location = new Point(3, 123);
            this.progrssBar.Name = "progrssBar";
            this.progrssBar.Size = new Size(445, 30);
            this.progrssBar.TabIndex = 0;
            // 
            // lblCurrentFileName
            // 
            this.lblCurrentFileName.AutoSize = true;
            this.lblCurrentFileName.Location = new Point(143, 16);
            this.lblCurrentFileName.Name = "lblCurrentFileName";
            this.lblCurrentFileName.Size = new Size(112, 15);
            this.lblCurrentFileName.TabIndex = 1;
            this.lblCurrentFileName.Text = "当前文件";
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new Point(346, 158);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(102, 34);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "取消";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            // 
            // lblPrinterName
            // 
            this.lblPrinterName.AutoSize = true;
            this.lblPrinterName.Location = new Point(143, 41);
            this.lblPrinterName.Name = "lblPrinterName";
            this.lblPrinterName.Size = new Size(97, 15);
            this.lblPrinterName.TabIndex = 3;
            this.lblPrinterName.Text = "打印机";
            // 
            // lblActionMsg
            // 
            this.lblActionMsg.AutoSize = true;
            this.lblActionMsg.Location = new Point(12, 65);
            this.lblActionMsg.Name = "lblActionMsg";
            this.lblActionMsg.Size = new Size(143, 15);
            this.lblActionMsg.TabIndex = 4;
            this.lblActionMsg.Text = "状态";
            // 
            // printName
            // 
            this.printName.AutoSize = true;
            this.printName.Location = new Point(12, 16);
            this.printName.Name = "printName";
            this.printName.Size = new Size(98, 15);
            this.printName.TabIndex = 5;
            this.printName.Text = "打印文件：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 41);
            this.label2.Name = "label2";
            this.label2.Size = new Size(97, 15);
            this.label2.TabIndex = 6;
            this.label2.Text = "打印机：";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(12, 96);
            this.label3.Name = "label3";
            this.label3.Size = new Size(82, 15);
            this.label3.TabIndex = 7;
            this.label3.Text = "打印进度：";
            // 
            // frmPrintProgress
            // 
            this.AutoScaleDimensions = new SizeF(8F, 15F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(454, 195);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.printName);
            this.Controls.Add(this.lblActionMsg);
            this.Controls.Add(this.lblPrinterName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblCurrentFileName);
            this.Controls.Add(this.progrssBar);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "frmPrintProgress";
            this.Text = "打印进度";
            this.FormClosing += new FormClosingEventHandler(this.frmPrintProgress_FormClosing);
            this.Shown += new EventHandler(this.frmPrintProgress_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();
        }


    }
}
