using System;
using System.IO;
using System.Windows.Forms;
using TorveRex.Bizlogic.Component;

namespace TorveRex.UI.WordShow
{
    /// <summary>
    /// The standard page of a node whose document is imported (资料导入, display types 8 and 25;
    /// written for the build: 024's MeterialImport derives from it, the first commit holds no copy).
    /// Until the node has a document a notice asks for one; 导入 (btnImportFile) imports it, and its
    /// PDF is shown in fileShowCtl1. Only the members that 024 calls or overrides; the region's page
    /// overrides the import.
    /// </summary>
    public class MeterialImport : TorveRex.BaseForm
    {
        /// <summary>The node's PDF, and the copy of an imported Word, Excel or image file converted to it.</summary>
        protected string pdfPath = "";
        protected string docPath = "";

        /// <summary>Where the conversion's progress stands on the progress bar.</summary>
        protected int convertPos;

        protected Button btnImportFile;
        protected Label lblWarning;
        protected FileShowCtl fileShowCtl1;

        public MeterialImport()
        {
            btnImportFile = new Button();
            btnImportFile.Name = "btnImportFile";
            btnImportFile.Text = "导入";
            btnImportFile.Dock = DockStyle.Top;
            btnImportFile.Click += delegate (object sender, EventArgs e) { btnImportFile_Click(sender, e); };
            lblWarning = new Label();
            lblWarning.Name = "lblWarning";
            lblWarning.Text = "请导入资料文件（PDF、Word、Excel或图片）";
            lblWarning.Dock = DockStyle.Fill;
            lblWarning.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            fileShowCtl1 = new FileShowCtl();
            fileShowCtl1.Dock = DockStyle.Fill;
            fileShowCtl1.Visible = false;
            mainPanel.Controls.Add(fileShowCtl1);
            mainPanel.Controls.Add(lblWarning);
            mainPanel.Controls.Add(btnImportFile);
        }

        /// <summary>Imports the node's document (the region's page does it).</summary>
        protected virtual void btnImportFile_Click(object sender, EventArgs e)
        {
        }

        /// <summary>Takes the notice away: the node's document is shown instead.</summary>
        protected void HideWarningPage()
        {
            lblWarning.Visible = false;
            fileShowCtl1.Visible = true;
        }
    }
}
