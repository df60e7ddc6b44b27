/*
 * Shows a progress window that prints a set of PDF files one after another. When the form is
 * shown, its Shown handler walks PrintFiles and downloads entries whose key contains a marker
 * string into a folder under the application directory. It then picks printer settings from the
 * default printer or a print dialog, opens each PDF with PDFRender4NET and prints it, advancing
 * the progress bar per page. Cancellation is cooperative: the cancel button and closing the form
 * set isCancelPrint, which is checked before each file and before each page.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

using NorvoBex;

using log4net;

using O2S.Components.PDFRender4NET;
using O2S.Components.PDFRender4NET.Printing;

using static StringResources.ResourceStrings;
using AlvorioServiceSecurity;
using AlvorioServiceSecurity.Auth;

using AlvorioServiceSecurity.Util;
using System.Net.Security;

namespace iWebNet.Forms
{
    public class frmPrintProgress : Form
    {
        public static ILog EpCALogger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Set by the cancel paths and read before each file in the Shown loop and before each page
        /// in validatePrintProcess.
        /// </summary>
        private bool isCancelPrint = false;
        /// <summary>
        /// True while the Shown loop is printing; it decides whether cancelling or closing asks for
        /// confirmation or closes at once.
        /// </summary>
        private bool isPrinting = false;
        /// <summary>
        /// Static, so settings chosen for one file are reused for later files and by later
        /// instances of this form; while null on the first file, the print dialog is shown.
        /// </summary>
        private static System.Drawing.Printing.PrinterSettings printerSettings = null;
        /// <summary>
        /// The key is either a local path or a download URL; for downloads, the value is the file
        /// name given to the local copy.
        /// </summary>
        internal Dictionary<string, string> PrintFiles;
        /// <summary>
        /// Sent as a request header on downloads only when non-empty; the log shows only a mask.
        /// </summary>
        internal string userCookie;
        /// <summary>
        /// The 1-based number of the current file, used in the status text and to detect the first
        /// file.
        /// </summary>
        int index_PDF = 0;

        /// <summary>
        /// Compared with two resource strings to choose between using the default printer and
        /// showing the print dialog.
        /// </summary>
        internal string isUseDefaultPrintsetting;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ProgressBar progrssBar;
        private System.Windows.Forms.Label lblCurrentFileName;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Label lblPrinterName;
        private System.Windows.Forms.Label lblActionMsg;
        private System.Windows.Forms.Label printName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;

        public enum EpCreateTBFileEnvelopeAlgorithm
        {
            /// <summary>
            /// 未使用传输加密检验算法
            /// </summary>
            NONE = 0,
            /// <summary>
            /// 传输加密检验算法使用TripleDES加密
            /// </summary>
            TripDes = 1,
            /// <summary>
            /// 传输加密检验算法使用AES加密
            /// </summary>
            AES = 2,
            /// <summary>
            /// 传输加密检验算法使用SM4加密
            /// </summary>
            SM4 = 3
  
        }

        public frmPrintProgress()
        {
            InitializeComponent();
            // Stays empty until a printer is picked in the dialog.
            lblPrinterName.Text = "";
        }

        /// <summary>
        /// Shows the file name and its position, for example file 3 of 5 when index_PDF is 3 and
        /// PrintFiles holds five entries, and resets the progress bar for the new file.
        /// </summary>
        private void initPrintAction(string fileName)
        {
            lblCurrentFileName.Text = string.Format(GetString(5474), fileName, index_PDF, PrintFiles.Count);
            lblActionMsg.Text = GetString(5504);
            progrssBar.Value = 0;
        }

        private void initPrintActionAfterDownload(int PageCount)
        {
            progrssBar.Maximum = PageCount;
        }

        /// <summary>
        /// Runs before each page; on cancel it marks the page event cancelled so the print job
        /// stops, then asks the form to close.
        /// </summary>
        private void validatePrintProcess(PrintPageEventArgs args)
        {
            if (this.isCancelPrint)
            {
                args.Cancel = true;
                this.Close();
            }
        }
        


        /// <summary>
        /// Builds the target path inside an application subfolder and rejects names that resolve
        /// outside it. It then downloads the URL with a freshly created token appended and returns
        /// the local path. When url is empty, nothing is downloaded, but the path is still
        /// returned.
        /// </summary>
        private string DownRealPDF(string url,string filename)
        {
            try
            {
                string dirPath = Application.StartupPath + GetString(5530);
                string num2 = dirPath + GetString(5544) + filename;
                // Adds exactly one trailing separator so the prefix test matches only files inside
                // the folder, not a sibling such as dir2 when the folder is dir.
                string fullDirPath = Path.GetFullPath(dirPath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
                // A name such as "..\x.pdf" resolves outside the folder and is rejected before any
                // directory is created or request is sent.
                if (!Path.GetFullPath(num2).StartsWith(fullDirPath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new ArgumentException(null, nameof(filename));
                }
                if (url != "")
                {
                    if (!Directory.Exists(dirPath))
                    {
                        Directory.CreateDirectory(dirPath);
                    }
                    string s = GetString(5550);
                    string s2 = GetString(5582);
                    ComFunction.GetUTCTime();
                    // A new token is created for every download and appended to the URL when the
                    // file is fetched.
                    string value = TokenAuth.CreateToken(new Mac(s, Encoding.UTF8.GetBytes(s2)),120);

                    // These ServicePointManager settings are process-wide, so they also apply to
                    // every later request in the process.
                    ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CheckValidationResult);
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Ssl3;
                    ServicePointManager.CheckCertificateRevocationList = true;
                    ServicePointManager.DefaultConnectionLimit = 100000;
                    ServicePointManager.Expect100Continue = true;
                    // This assignment replaces the one two lines above, so TLS 1.0 to 1.2 are the
                    // protocols that take effect.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    WebClient client = new WebClient();
                    EpCALogger.Info(GetString(5658) + url);
                    client.Headers.Add(GetString(5704), GetString(5728));
                    EpCALogger.Info(GetString(5954) + (string.IsNullOrEmpty(userCookie) ? "" : "***"));
                    if (!string.IsNullOrEmpty(userCookie))
                    {
                        client.Headers.Add(GetString(5980), userCookie);
                    }
                    // Blocks the UI thread until the file has been written.
                    client.DownloadFile(url + GetString(5686) + value, num2);
                }
                return num2;
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }

        /// <summary>
        /// Accepts a server certificate only when there are no SSL policy errors.
        /// </summary>
        private static bool CheckValidationResult(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certificate, System.Security.Cryptography.X509Certificates.X509Chain chain, SslPolicyErrors errors)
        {
            return errors == SslPolicyErrors.None;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.isCancelPrint = true;
        }

        private void frmPrintProgress_Shown(object sender, EventArgs e)
        {
            int idx_PrintPage = 0;
            
            foreach (var item in PrintFiles)
            {
                // Checked before each file, so a cancel during one file also skips the remaining
                // files.
                if (this.isCancelPrint)
                {
                    break;
                }
                index_PDF++;
                // Reset for each file so the progress bar and page text start again from zero.
                idx_PrintPage = 0;
                initPrintAction(item.Key);
                var filename = item.Key;
                // Only keys containing the marker are downloaded; other keys are opened directly
                // as local paths.
                if (item.Key.Contains(GetString(5996)))
                {
                    filename = DownRealPDF(item.Key, item.Value);
                }
                lblActionMsg.Text = GetString(6008);

                // In this mode the default printer's settings are taken for every file and no
                // dialog is shown.
                if (GetString(6028).Equals(isUseDefaultPrintsetting))
                {
                    var PrintDialog = new PrintDocument();
                    Externs.SetDefaultPrinter(PrintDialog.PrinterSettings.PrinterName);
                    printerSettings = PrintDialog.PrinterSettings;
                }
                else if (GetString(2682).Equals(isUseDefaultPrintsetting) || (index_PDF == 1 && !GetString(2682).Equals(isUseDefaultPrintsetting) && printerSettings == null))
                {
                    lblActionMsg.Text = GetString(6034);
                    var printDialog = new PrintDialog();
                    printDialog.AllowSomePages = true;
                    printDialog.ShowHelp = false;
                    printDialog.AllowSelection = false;
                    if (printDialog.ShowDialog() == DialogResult.OK)
                    {
                        printerSettings = printDialog.PrinterSettings;
                        lblPrinterName.Text = printDialog.PrinterSettings.PrinterName;
                    }
                    else
                    {
                        // Cancelling the dialog abandons the remaining files; isPrinting is still
                        // false here, so the close is not blocked.
                        this.Close();
                        return;
                    }
                }

                isPrinting = true;

                PDFFile document = null;
                try
                {
                    document = O2S.Components.PDFRender4NET.PDFFile.Open(filename);
                    int i_TotalPageCount = document.PageCount;

                    if (printerSettings != null)
                    {
                        // When a page range is chosen, progress counts only that range; for
                        // example, pages 3 to 7 give 7 - 3 + 1 = 5.
                        if (!PrintRange.AllPages.Equals(printerSettings.PrintRange))
                        {
                            i_TotalPageCount = printerSettings.ToPage - printerSettings.FromPage + 1;
                        }
                    }
                    initPrintActionAfterDownload(i_TotalPageCount);

                    PDFPrintSettings options = null;
                    if (printerSettings!=null)
                    {
                        options = new PDFPrintSettings(printerSettings);
                    }
                    options.PageScaling = PageScaling.FitToPrintableArea;
                    document.BeforePrintPage += delegate (object o, PrintPageEventArgs args) { this.validatePrintProcess(args); };

                    
                    document.AfterPrintPage += delegate (object o, PrintPageEventArgs args)
                    {
                        // Print runs synchronously on the UI thread, so DoEvents lets button
                        // clicks and label repaints happen between pages.
                        Application.DoEvents();
                        this.progrssBar.Value = ++idx_PrintPage;
                        this.lblActionMsg.Text = string.Format(GetString(6598), idx_PrintPage, i_TotalPageCount);
                        
                        Application.DoEvents();
                    };
                    

                    document.Print(options);

                }
                catch (Exception ex)
                {
                    // Any failure to open or print a file logs it, tells the user and stops the
                    // whole run; isPrinting is cleared first so FormClosing lets the form close.
                    EpCALogger.Error(GetString(6060) + filename, ex);
                    MessageBox.Show(GetString(6100), GetString(6146));
                    this.isPrinting = false;
                    this.Close();
                    return;
                }
                finally
                {
                    // Each document is released after its file, whether printing succeeded or
                    // failed.
                    if (document != null)
                    {
                        document.Dispose();
                    }
                }
            }
            // Cleared before Close so FormClosing closes the form without asking.
            isPrinting = false;
            lblActionMsg.Text = GetString(6154);
            this.Close();
        }



        /// <summary>
        /// While printing, it asks for confirmation and then only sets the flag; printing stops at
        /// the next page or file check. Otherwise it closes at once.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (this.isPrinting)
            {
                if (MessageBox.Show(GetString(6166), GetString(6200), MessageBoxButtons.YesNo) == DialogResult.Yes)
                {
                    this.isCancelPrint = true;

                }
            }
            else
            {
                this.Close();
            }
        }


        /// <summary>
        /// While printing and not yet cancelled, it asks the user: Yes sets the flag and lets the
        /// close go ahead, and No keeps the form open. If a cancel is already pending, the close is
        /// refused; when not printing, it always closes.
        /// </summary>
        private void frmPrintProgress_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.isPrinting)
            {
                if (!this.isCancelPrint)
                {
                    if (MessageBox.Show(GetString(6166), GetString(6200), MessageBoxButtons.YesNo) == DialogResult.Yes)
                    {
                        this.isCancelPrint = true;
                        return;
                    }
                }
                e.Cancel = true;
            }
            else
            {
                e.Cancel = false;
            }
            
        }

        /// <summary>
        /// Releases the designer's component container before the base form is disposed.
        /// </summary>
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
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmPrintProgress));
            this.progrssBar = new System.Windows.Forms.ProgressBar();
            this.lblCurrentFileName = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.lblPrinterName = new System.Windows.Forms.Label();
            this.lblActionMsg = new System.Windows.Forms.Label();
            this.printName = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // progrssBar
            // 
            this.progrssBar.Location = new System.Drawing.Point(3, 123);
            this.progrssBar.Name = GetString(6208);
            this.progrssBar.Size = new System.Drawing.Size(445, 30);
            this.progrssBar.TabIndex = 0;
            // 
            // lblCurrentFileName
            // 
            this.lblCurrentFileName.AutoSize = true;
            this.lblCurrentFileName.Location = new System.Drawing.Point(143, 16);
            this.lblCurrentFileName.Name = GetString(6232);
            this.lblCurrentFileName.Size = new System.Drawing.Size(112, 15);
            this.lblCurrentFileName.TabIndex = 1;
            this.lblCurrentFileName.Text = GetString(6272);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(346, 158);
            this.btnCancel.Name = GetString(6290);
            this.btnCancel.Size = new System.Drawing.Size(102, 34);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = GetString(6312);
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // lblPrinterName
            // 
            this.lblPrinterName.AutoSize = true;
            this.lblPrinterName.Location = new System.Drawing.Point(143, 41);
            this.lblPrinterName.Name = GetString(6320);
            this.lblPrinterName.Size = new System.Drawing.Size(97, 15);
            this.lblPrinterName.TabIndex = 3;
            this.lblPrinterName.Text = GetString(6352);
            // 
            // lblActionMsg
            // 
            this.lblActionMsg.AutoSize = true;
            this.lblActionMsg.Location = new System.Drawing.Point(12, 65);
            this.lblActionMsg.Name = GetString(6368);
            this.lblActionMsg.Size = new System.Drawing.Size(143, 15);
            this.lblActionMsg.TabIndex = 4;
            this.lblActionMsg.Text = GetString(6396);
            // 
            // printName
            // 
            this.printName.AutoSize = true;
            this.printName.Location = new System.Drawing.Point(12, 16);
            this.printName.Name = GetString(6420);
            this.printName.Size = new System.Drawing.Size(98, 15);
            this.printName.TabIndex = 5;
            this.printName.Text = GetString(6442);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 41);
            this.label2.Name = GetString(6460);
            this.label2.Size = new System.Drawing.Size(97, 15);
            this.label2.TabIndex = 6;
            this.label2.Text = GetString(6476);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 96);
            this.label3.Name = GetString(6492);
            this.label3.Size = new System.Drawing.Size(82, 15);
            this.label3.TabIndex = 7;
            this.label3.Text = GetString(6508);
            // 
            // frmPrintProgress
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(454, 195);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.printName);
            this.Controls.Add(this.lblActionMsg);
            this.Controls.Add(this.lblPrinterName);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblCurrentFileName);
            this.Controls.Add(this.progrssBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject(GetString(6522))));
            this.MinimizeBox = false;
            this.Name = GetString(6546);
            this.Text = GetString(6582);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmPrintProgress_FormClosing);
            this.Shown += new System.EventHandler(this.frmPrintProgress_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
