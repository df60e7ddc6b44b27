using System;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Component;

namespace TorveRex_UI.QDManage
{
    /// <summary>
    /// The standard page of the bid's bill of quantities (工程量清单, display type 3; written for the
    /// build: 024's frmXMLQD derives from it, the first commit holds no copy). 导入 (toolAdd) imports
    /// an XML bill for the node (OpenNodeName) and lists its items in dgvList; 生成清单 (toolBtnSCQD)
    /// checks it and converts it to the node's PDF, shown in basePdf2. Only the members that 024
    /// calls or overrides; the region's page overrides the work.
    /// </summary>
    public class frmXMLQD : TorveRex.BaseForm
    {
        /// <summary>The bill of the node (the file last imported).</summary>
        protected string filePath = "";

        /// <summary>The listed items of the bill.</summary>
        protected DataTable dt;

        protected ToolStrip toolStrip;
        protected ToolStripButton toolAdd;
        protected ToolStripButton toolBtnSCQD;
        protected DataGridView dgvList;

        /// <summary>The viewer of the bill's PDF.</summary>
        protected FileShowCtl basePdf2;

        /// <summary>The panel that imports a bill from Excel, where the page offers one (none here).</summary>
        protected QDImportPanel excelQDImportPanel;

        /// <summary>The bill's instructions page and cover, put before the bill in its PDF ("" for none).</summary>
        protected string SMPDFFile = "";
        protected string CoverPDFFile = "";

        /// <summary>Where the converter's progress starts on the progress bar, and the share of the bar it takes.</summary>
        protected int startPos;
        protected int Percent = 100;

        public frmXMLQD()
        {
            toolStrip = new ToolStrip();
            toolAdd = new ToolStripButton("导入清单");
            toolAdd.Name = "toolAdd";
            toolAdd.Click += delegate (object sender, EventArgs e) { toolAdd_Click(sender, e); };
            toolBtnSCQD = new ToolStripButton("生成清单");
            toolBtnSCQD.Name = "toolBtnSCQD";
            toolBtnSCQD.Click += delegate (object sender, EventArgs e) { toolBtnSCQD_Click(sender, e); };
            toolStrip.Items.Add(toolAdd);
            toolStrip.Items.Add(toolBtnSCQD);

            dgvList = new DataGridView();
            dgvList.Name = "dgvList";
            dgvList.Dock = DockStyle.Fill;
            dgvList.ReadOnly = true;
            dgvList.AllowUserToAddRows = false;
            AddColumn("XH", "序号", 60);
            AddColumn("BH", "单项工程编号", 160);
            AddColumn("Name", "单项工程名称", -1);

            basePdf2 = new FileShowCtl();
            basePdf2.Dock = DockStyle.Bottom;
            basePdf2.Visible = false;

            mainPanel.Controls.Add(dgvList);
            mainPanel.Controls.Add(basePdf2);
            mainPanel.Controls.Add(toolStrip);
        }

        private void AddColumn(string field, string header, int width)
        {
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.Name = field;
            col.DataPropertyName = field;
            col.HeaderText = header;
            if (width > 0)
                col.Width = width;
            else
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            dgvList.Columns.Add(col);
        }

        /// <summary>Lists the node's bill when the page loads.</summary>
        public override void ShowLoad()
        {
            string xmlPath = TBContext.TemplateTmpPath + OpenNodeName + ".xml";
            if (File.Exists(xmlPath))
            {
                filePath = xmlPath;
            }
            InitDataGrid(filePath);
        }

        /// <summary>Imports a bill for the node (the region's page does it).</summary>
        protected virtual void toolAdd_Click(object sender, EventArgs e)
        {
        }

        /// <summary>Lists the items of the bill at filePath in dgvList (the region's page does it).</summary>
        protected virtual void InitDataGrid(string filePath)
        {
        }

        /// <summary>Checks the bill and converts it to the node's PDF (the region's page does it).</summary>
        protected virtual void toolBtnSCQD_Click(object sender, EventArgs e)
        {
        }

        /// <summary>Converts the bill to a PDF (the region's page does it).</summary>
        protected virtual void ConvertXML2PDF(string XMLPath, string OutPDF)
        {
        }

        /// <summary>Checks the bill against its XSD rules; true when it may be converted.</summary>
        protected virtual bool XSDCheckQD(string XMLPath)
        {
            return true;
        }

        /// <summary>
        /// Whether the imported file is a bill this page can list: an XML document whose root is
        /// JingJiBiao (economic part) with at least one 单项工程 (Dxgcxx); else it says so.
        /// </summary>
        protected bool CheckRealName(string xmlPath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.Load(xmlPath);
                if (doc.DocumentElement != null && doc.DocumentElement.Name == "JingJiBiao" && doc.SelectNodes("JingJiBiao/Dxgcxx").Count > 0)
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("清单文件读取失败", ex);
            }
            TorveRex.Bizlogic.Common.MsgBoxA.ShowError("导入的文件不是有效的工程量清单文件!");
            return false;
        }

        /// <summary>A new bill voids the node's PDF: the one made from the former bill is removed.</summary>
        protected void ClearGenPDF()
        {
            TorveRex.Bizlogic.Common.FileOpi.Delete(TBContext.TemplateTmpPath + OpenNodeName + ".pdf");
            basePdf2.Visible = false;
        }

        /// <summary>Saves the node's bill and its PDF in the project, adding the time taken to timeInfo.</summary>
        protected void SaveXMLPDFFile(string XMLPath, string PDFPath, ref string timeInfo, ref long start)
        {
            TBContext.FireDoProcess("保存清单", 90);
            TBContext.ProjectFileInfo.SaveFile(OpenNodeName, FileCatalog, XMLPath, "0", "");
            TBContext.ProjectFileInfo.SavePDF(OpenNodeName, FileCatalog, PDFPath);
            timeInfo += "保存用时:" + TorveRex.UI.ComFunction.GetSpanSecond(start) + "\r\n";
            start = TorveRex.UI.ComFunction.GetStartTick();
            basePdf2.Visible = true;
        }

        /// <summary>The converter's progress (its convertProcess event), placed in the page's share of the bar.</summary>
        public void QDConvertProcess(string message, int percent)
        {
            TBContext.FireDoProcess(message, startPos + (decimal)percent * Percent / 100);
        }
    }

    /// <summary>A panel that imports the bill from another format and gives it as XML.</summary>
    public abstract class QDImportPanel : UserControl
    {
        /// <summary>Whether the bill was imported through the panel.</summary>
        public bool IsUsed { get; set; }

        /// <summary>Writes the imported bill as XML and returns its path.</summary>
        public abstract string ConvertToXML();
    }
}
