using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Windows.Forms;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.Component;
using TorveRex.Bizlogic.global;

namespace TorveRex.UI.GenBiaoShu
{
    /// <summary>
    /// The standard page that makes the bid file (生成投标文件; written for the build: 024's
    /// GenTouBiaoFile, registered under -100, derives from it, the first commit holds no copy).
    /// dataGridView1 lists the bid's nodes (the project's TBFileForm) with their state: filled,
    /// turned into PDF, sealed. Its steps: turn the nodes into PDF (pStepConvert), seal them in the
    /// PDF view (frmViewPDF, whose AfterSign keeps the sealed PDF), make the bid file (pStepGen):
    /// the checks Check1–Check5, the confirmation of the bid's information, then the bid file's XML
    /// (TBContext.BiaoShuManage) and, with a CA key, its encrypted copy. The region's page
    /// overrides the steps; these are the members it calls.
    /// </summary>
    public class GenTouBiaoFile : BaseForm
    {
        /// <summary>The nodes of the bid and their state (GetListData's columns).</summary>
        protected DataGridView dataGridView1;
        /// <summary>The notes above the list (lblStatus), with the link that fetches the credit data again.</summary>
        protected Panel panel1;
        protected Label lblStatus;
        protected Label label1;
        protected LinkLabel linkSync;
        /// <summary>The step the bid is at (SetCurrentStep).</summary>
        protected Label lblStep;
        protected Button pStepConvert;
        protected Button pStepGen;
        /// <summary>The PDF viewers the sealed PDFs are shown in (the two kinds of PDF control).</summary>
        protected FileShowCtl basepdf1;
        protected FileShowCtl basepdf2;
        /// <summary>Where a project opened read-only has its bid files saved.</summary>
        protected FolderBrowserDialog dlgSaveTBFile;

        public GenTouBiaoFile()
        {
            Text = "生成投标文件";
            dataGridView1 = new DataGridView();
            dataGridView1.Name = "dataGridView1";
            dataGridView1.Dock = DockStyle.Fill;
            dataGridView1.AutoGenerateColumns = false;
            dataGridView1.AllowUserToAddRows = false;
            dataGridView1.ReadOnly = true;
            dataGridView1.RowHeadersVisible = false;
            dataGridView1.Columns.Add(Column("Column1", "文件名称", "FileName"));
            dataGridView1.Columns.Add(Column("Column2", "是否完成", "IsFinishText"));
            dataGridView1.Columns.Add(Column("Column3", "是否转换PDF", "IsPDFMarkedText"));
            dataGridView1.Columns.Add(Column("Column4", "是否需签章", "IsNeedQianZhangText"));
            dataGridView1.CellDoubleClick += dataGridView1_CellDoubleClick;

            panel1 = new Panel { Name = "panel1", Dock = DockStyle.Top, Height = 50 };
            lblStatus = new Label { Name = "lblStatus", Dock = DockStyle.Fill, AutoSize = false };
            label1 = new Label { Name = "label1", Text = "同步诚信资料", Visible = false, AutoSize = true, Dock = DockStyle.Right };
            linkSync = new LinkLabel { Name = "linkSync", Text = "同步", Visible = false, AutoSize = true, Dock = DockStyle.Right };
            panel1.Controls.Add(lblStatus);
            panel1.Controls.Add(label1);
            panel1.Controls.Add(linkSync);

            lblStep = new Label { Name = "lblStep", Dock = DockStyle.Left, AutoSize = true };
            pStepConvert = new Button { Name = "pStepConvert", Text = "批量转换PDF", AutoSize = true, Dock = DockStyle.Right };
            pStepGen = new Button { Name = "pStepGen", Text = "生成投标文件", AutoSize = true, Dock = DockStyle.Right };
            pStepConvert.Click += (s, e) => pStepConvert_Click(s, e);
            pStepGen.Click += (s, e) => pStepGen_Click(s, e);
            Panel steps = new Panel { Dock = DockStyle.Bottom, Height = 32 };
            steps.Controls.Add(lblStep);
            steps.Controls.Add(pStepConvert);
            steps.Controls.Add(pStepGen);

            basepdf1 = new FileShowCtl { Visible = false };
            basepdf2 = new FileShowCtl { Visible = false };
            dlgSaveTBFile = new FolderBrowserDialog { Description = "请选择投标文件保存位置" };

            mainPanel.Controls.Add(dataGridView1);
            mainPanel.Controls.Add(panel1);
            mainPanel.Controls.Add(steps);
            mainPanel.Controls.Add(basepdf1);
            mainPanel.Controls.Add(basepdf2);
        }

        private static DataGridViewTextBoxColumn Column(string name, string header, string field)
        {
            return new DataGridViewTextBoxColumn
            {
                Name = name,
                HeaderText = header,
                DataPropertyName = field,
                SortMode = DataGridViewColumnSortMode.NotSortable,
                AutoSizeMode = field == "FileName" ? DataGridViewAutoSizeColumnMode.Fill : DataGridViewAutoSizeColumnMode.AllCells
            };
        }

        public override void ShowLoad()
        {
            base.ShowLoad();
            ShowDataView();
        }

        public override void RefreshPage()
        {
            ShowDataView();
        }

        #region The list of nodes
        /// <summary>
        /// The bid's nodes (TBFileForm) with their state: IsFinish "1" when the node's file or PDF is
        /// kept in the project, IsPDFMarked "1" when its PDF is made, and the same as text for the list.
        /// </summary>
        protected DataView GetListData()
        {
            DataView dv = TBContext.ProjectFileInfo.ExecuteDataView(
                "select f.FileName, f.FileCatalog, f.DisplayType, f.FileLX, ifnull(f.IsNeedQianZhang,'0') as IsNeedQianZhang, '0' as IsFinish, '0' as IsPDFMarked"
                + " from TBFileForm f order by f.FileCatalog, f.ID", null);
            DataTable table = dv.Table;
            table.Columns.Add("IsFinishText");
            table.Columns.Add("IsPDFMarkedText");
            table.Columns.Add("IsNeedQianZhangText");
            foreach (DataRow row in table.Rows)
            {
                bool pdf = TBContext.ProjectFileInfo.PDFIsGen(row["FileName"].ToString(), row["FileCatalog"].ToString());
                row["IsPDFMarked"] = pdf ? "1" : "0";
                row["IsFinish"] = pdf || TBContext.ProjectFileInfo.FileIsSave(row["FileName"].ToString(), row["FileCatalog"].ToString()) ? "1" : "0";
                row["IsFinishText"] = Convert.ToString(row["IsFinish"]) == "1" ? "已完成" : "未完成";
                row["IsPDFMarkedText"] = Convert.ToString(row["IsPDFMarked"]) == "1" ? "已转换" : "未转换";
                row["IsNeedQianZhangText"] = Convert.ToString(row["IsNeedQianZhang"]) == "1" ? "需签章" : "";
            }
            return table.DefaultView;
        }

        /// <summary>Shows the nodes and the step the bid is at.</summary>
        protected virtual void ShowDataView()
        {
            DataView dv = GetListData();
            dataGridView1.DataSource = dv;
            SetCurrentStep(dv);
            dv.RowFilter = "";
        }

        /// <summary>
        /// The step the bid is at: 1 while a node is not filled or not turned into PDF, else 2
        /// (seal, then make the bid file).
        /// </summary>
        protected void SetCurrentStep(DataView dv)
        {
            dv.RowFilter = "IsFinish<>'1' or IsPDFMarked<>'1'";
            lblStep.Text = dv.Count > 0 ? "第一步：完成各节点并转换PDF" : "第二步：签章并生成投标文件";
            dv.RowFilter = "";
        }

        /// <summary>A double click on a node turned into PDF opens its PDF to seal (frmViewPDF).</summary>
        private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0)
            {
                return;
            }
            DataRowView row = dataGridView1.Rows[e.RowIndex].DataBoundItem as DataRowView;
            if (row == null || Convert.ToString(row["IsPDFMarked"]) != "1")
            {
                MsgBoxA.ShowInformation("请先转换PDF！");
                return;
            }
            string pdf = TBContext.ProjectFileInfo.GetPDFFile(row["FileName"].ToString(), row["FileCatalog"].ToString());
            frmViewPDF view = new frmViewPDF();
            view.TBContext = TBContext;
            view.OpenNodeName = row["FileName"].ToString();
            view.OpenFileCatalog = row["FileCatalog"].ToString();
            view.IsQianZhang = Convert.ToString(row["IsNeedQianZhang"]) == "1";
            view.AfterSign += cvrtFrm_AfterSign;
            view.OpenPDF(pdf);
            view.ShowDialog();
        }
        #endregion

        #region The steps
        /// <summary>Turns one node into PDF through its page (the page type registered under its DisplayType).</summary>
        protected virtual void ConvertPDF(string FileName, string DisplayType, string FileCatalog)
        {
        }

        /// <summary>Turns every node not yet in PDF into PDF (the region's page does it).</summary>
        protected virtual void pStepConvert_Click(object sender, EventArgs e)
        {
        }

        /// <summary>A node's PDF was sealed in the view: the region's page keeps it.</summary>
        protected virtual void cvrtFrm_AfterSign(object sender, EventArgs e)
        {
        }

        /// <summary>Makes the bid file (the region's page does it).</summary>
        protected virtual void pStepGen_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Asks the bidder to confirm the bid's information (BiaoShuInfoConfirm); false when it is
        /// not confirmed. The region's page opens its own confirmation.
        /// </summary>
        protected virtual bool ShowConvertFrm(ref bool IsRegistCert, ref DataTable KBYLB, ref bool IsNeedCheckBS, ref bool IsLimitBS, List<string> lstPdfLinks)
        {
            BiaoShuInfoConfirm confirm = new BiaoShuInfoConfirm();
            confirm.TBContext = TBContext;
            confirm.lstPdfLinks = lstPdfLinks;
            if (confirm.ShowDialog() != DialogResult.OK)
            {
                return false;
            }
            KBYLB = confirm.KBYLB;
            IsRegistCert = confirm.IsRegistCert;
            IsNeedCheckBS = confirm.IsNeedCheckBS;
            IsLimitBS = confirm.IsLimitBS;
            return true;
        }

        /// <summary>Checks a bid file just made (not encrypted) as the opening will read it; "" when it passes.</summary>
        protected virtual string CheckBS(string UnJMFile, BiaoShuManage.GenType TBFileType)
        {
            return "";
        }

        /// <summary>
        /// Checks the bid read back into the work database (DBPath) by KaiBiaoManage.ImportBiaoShu:
        /// its bid-opening summary must be the project's (TBYiLanBiao); "" when it is, else what differs.
        /// </summary>
        protected string CheckBSExtern(string DBPath)
        {
            Alvorio.Data.DB db = new Alvorio.Data.DB(DBPath, "", Alvorio.Data.ProviderType.SQLite);
            DataView read;
            try
            {
                read = db.ExecuteDataView("select MC, Value from TBYiLanBiao", null);
            }
            finally
            {
                db.CloseConn();
            }
            DataView kept = TBContext.ProjectFileInfo.ExecuteDataView("select MC, ifnull(Value,'') as Value from TBYiLanBiao", null);
            StringBuilder message = new StringBuilder();
            foreach (DataRowView row in kept)
            {
                read.RowFilter = "MC='" + Convert.ToString(row["MC"]).Replace("'", "''") + "'";
                if (read.Count == 0 || Convert.ToString(read[0]["Value"]) != Convert.ToString(row["Value"]))
                {
                    message.Append(row["MC"]).Append("与标书中的不一致\r\n");
                }
            }
            return message.ToString();
        }
        #endregion

        #region The checks before the bid file is made
        private bool Refuse(string title, List<string> nodes)
        {
            if (nodes.Count == 0)
            {
                return true;
            }
            MsgBoxA.ShowInformation(title + "\r\n" + string.Join("\r\n", nodes.ToArray()));
            return false;
        }

        /// <summary>Every node is filled (its file is kept in the project).</summary>
        protected bool Check1(DataView dv)
        {
            List<string> open = new List<string>();
            foreach (DataRowView row in dv)
            {
                if (Convert.ToString(row["IsFinish"]) != "1")
                    open.Add(row["FileName"].ToString());
            }
            return Refuse("以下文件未完成，请先完成：", open);
        }

        /// <summary>Every node is turned into PDF.</summary>
        protected bool Check2(DataView dv)
        {
            List<string> open = new List<string>();
            foreach (DataRowView row in dv)
            {
                if (Convert.ToString(row["IsPDFMarked"]) != "1")
                    open.Add(row["FileName"].ToString());
            }
            return Refuse("以下文件未转换PDF，请先转换：", open);
        }

        /// <summary>
        /// The links in the nodes' PDFs (their link annotations' URIs) go into lstPdfLinks; a link to
        /// a file of this machine, which the bid's readers don't have, fails the check.
        /// </summary>
        protected bool Check3(DataView dv, ref List<string> lstPdfLinks)
        {
            lstPdfLinks = new List<string>();
            List<string> local = new List<string>();
            foreach (DataRowView row in dv)
            {
                string pdf = TBContext.ProjectFileInfo.GetPDFFile(row["FileName"].ToString(), row["FileCatalog"].ToString());
                if (string.IsNullOrEmpty(pdf) || !File.Exists(pdf))
                    continue;
                foreach (string uri in PdfLinks(pdf))
                {
                    if (uri.StartsWith("file:", StringComparison.OrdinalIgnoreCase) || (uri.Length > 2 && uri[1] == ':') || uri.StartsWith("\\\\"))
                        local.Add(row["FileName"] + "：" + uri);
                    else
                        lstPdfLinks.Add(uri);
                }
            }
            return Refuse("以下文件中的超链接指向本机文件，请修改：", local);
        }

        private static List<string> PdfLinks(string pdf)
        {
            List<string> links = new List<string>();
            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(pdf);
            try
            {
                for (int page = 1; page <= reader.NumberOfPages; page++)
                {
                    iTextSharp.text.pdf.PdfArray annots = reader.GetPageN(page).GetAsArray(iTextSharp.text.pdf.PdfName.Annots);
                    if (annots == null)
                        continue;
                    for (int i = 0; i < annots.Size; i++)
                    {
                        iTextSharp.text.pdf.PdfDictionary annot = annots.GetAsDict(i);
                        if (annot == null || !iTextSharp.text.pdf.PdfName.Link.Equals(annot.GetAsName(iTextSharp.text.pdf.PdfName.Subtype)))
                            continue;
                        iTextSharp.text.pdf.PdfDictionary action = annot.GetAsDict(iTextSharp.text.pdf.PdfName.A);
                        iTextSharp.text.pdf.PdfString uri = action == null ? null : action.GetAsString(iTextSharp.text.pdf.PdfName.Uri);
                        if (uri != null)
                            links.Add(uri.ToUnicodeString());
                    }
                }
            }
            finally
            {
                reader.Close();
            }
            return links;
        }

        /// <summary>Every node that needs a seal has one in its PDF.</summary>
        protected bool CheckSignCount()
        {
            DataView dv = GetListData();
            List<string> unsealed = new List<string>();
            foreach (DataRowView row in dv)
            {
                if (Convert.ToString(row["IsNeedQianZhang"]) != "1")
                    continue;
                string pdf = TBContext.ProjectFileInfo.GetPDFFile(row["FileName"].ToString(), row["FileCatalog"].ToString());
                if (string.IsNullOrEmpty(pdf) || EpSignature.epsignature.api.EpSignatureApi.getPdfSealCount(pdf) == 0)
                    unsealed.Add(row["FileName"].ToString());
            }
            return Refuse("以下文件需要签章，请先签章：", unsealed);
        }

        /// <summary>The bid has the nodes the tender asks for (its TBFileForm is not empty).</summary>
        protected bool CheckTBFileForm()
        {
            if (TBContext.ProjectFileInfo.ExecuteToInt("select count(*) from TBFileForm", null) == 0)
            {
                MsgBoxA.ShowInformation("投标文件目录为空，不符合招标文件要求，请检查招标文件！");
                return false;
            }
            return true;
        }

        /// <summary>Every node kept in the project holds its content (no node left half made: a row without file or PDF).</summary>
        protected bool IfAllNodesFinish()
        {
            DataView dv = TBContext.ProjectFileInfo.ExecuteDataView(
                "select t.RealName, t.FileCatalog from TBFiles t join TBFileForm f on t.RealName=f.FileName and t.FileCatalog=f.FileCatalog", null);
            List<string> open = new List<string>();
            foreach (DataRowView row in dv)
            {
                if (!TBContext.ProjectFileInfo.FileIsSave(row["RealName"].ToString(), row["FileCatalog"].ToString())
                    && !TBContext.ProjectFileInfo.PDFIsGen(row["RealName"].ToString(), row["FileCatalog"].ToString()))
                    open.Add(row["RealName"].ToString());
            }
            return Refuse("以下节点尚未完成：", open);
        }

        /// <summary>
        /// The validity of the CA key's certificate; true without a key (nothing to check) and while
        /// the certificate's end date is not past.
        /// </summary>
        protected bool Check5(DataView dv)
        {
            if (string.IsNullOrEmpty(TBContext.CAContext.GetCertSN()) || TBContext.CAContext.cbase == null)
            {
                return true;
            }
            DateTime end;
            if (DateTime.TryParse(TBContext.CAContext.cbase.GetCertValidDate(), out end) && end < DateTime.Now)
            {
                MsgBoxA.ShowInformation("CA证书已过期（有效期至" + end.ToString("yyyy-MM-dd") + "），请更新证书！");
                return false;
            }
            return true;
        }

        /// <summary>Whether the bid goes as two files, economic and technical (the tender's setting IsXSFXF = 1).</summary>
        protected bool IXSXF()
        {
            return TBContext.ProjectFileInfo.GetProjectInforEx("IsXSFXF") == "1";
        }

        /// <summary>Whether the region's bid files are encrypted (BasicDB.JiaMi, the encryption kind, above 0).</summary>
        protected bool IsNeedJM()
        {
            return BasicDB.Instance.JiaMi > 0;
        }

        /// <summary>An encrypted bid file just copied: it must be there and not empty.</summary>
        protected void CheckTBREncrpt(string path)
        {
            if (!File.Exists(path) || new FileInfo(path).Length == 0)
            {
                throw new Exception("加密投标文件生成失败：" + Path.GetFileName(path));
            }
        }

        /// <summary>The progress of the CA's bid-file encryption (CABase.importProcess).</summary>
        protected void ImportProgressBar(string stepName, decimal percent)
        {
            TBContext.FireDoProcess(stepName, percent);
        }
        #endregion
    }
}
