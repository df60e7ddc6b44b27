using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using TorveRex.Bizlogic;

namespace TorveRex.UI.GenBiaoShu
{
    /// <summary>
    /// The standard page that checks (清标) the bid's bill of quantities against the tender's
    /// (written for the build: 024's CheckBSForm derives from it, the first commit holds no copy).
    /// CallQDCheck runs the check into a work database; ShowTable shows one view of its results in
    /// dgDataShow, the unit-project views filtered to the one picked in cbxDWGC. Only the members
    /// that 024 calls or overrides.
    /// </summary>
    public class CheckBSForm : BaseForm
    {
        /// <summary>The grid that shows a view of the results.</summary>
        protected DataGridView dgDataShow;

        /// <summary>The unit projects (单位工程) of the bill; the unit-project views show the one picked.</summary>
        protected ComboBox cbxDWGC;

        /// <summary>The rows of the summary view.</summary>
        protected DataTable table;

        /// <summary>The error counts of the summary view, by check.</summary>
        protected string txtQDFHX = "";
        protected string txtQDDJ = "";
        protected string txtCSXM = "";
        protected string txtQTXM = "";
        protected string txtQF = "";
        protected string txtJS = "";

        /// <summary>The name of the check, as the progress and error messages say it.</summary>
        public string CheckName { get; set; } = "清标";

        public CheckBSForm()
        {
            Text = CheckName;
            cbxDWGC = new ComboBox();
            cbxDWGC.Name = "cbxDWGC";
            cbxDWGC.Dock = DockStyle.Top;
            cbxDWGC.DropDownStyle = ComboBoxStyle.DropDownList;
            dgDataShow = new DataGridView();
            dgDataShow.Name = "dgDataShow";
            dgDataShow.Dock = DockStyle.Fill;
            dgDataShow.ReadOnly = true;
            dgDataShow.AllowUserToAddRows = false;
            mainPanel.Controls.Add(dgDataShow);
            mainPanel.Controls.Add(cbxDWGC);
        }

        /// <summary>The error codes of the results, with the check each belongs to.</summary>
        private static readonly Dictionary<string, string> ErrorTypes = new Dictionary<string, string>
        {
            { "10", "清单符合性检查" },
            { "11", "措施项目符合性检查" },
            { "12", "其他项目符合性检查" },
            { "20", "取费检查" },
            { "21", "取费检查" },
            { "34", "计算错误检查" },
            { "35", "计算错误检查" },
            { "36", "计算错误检查" },
            { "37", "计算错误检查" }
        };

        /// <summary>
        /// Runs the check of the bid's bill (TBQDXML) against the tender's (ZBQDXML), and the
        /// control price's (BDQDXML) when given, for the region DQInfo, into the work database.
        /// The checks are the region's: its page overrides this, which runs none.
        /// </summary>
        public virtual void CallQDCheck(string ZBQDXML, string TBQDXML, string BDQDXML, string DQInfo)
        {
        }

        /// <summary>
        /// Shows the rows of a result table (its own columns) in dgDataShow; tp 1 and 2 (the
        /// tender's and the bid's unit-project tables) only those of the unit project picked.
        /// </summary>
        protected virtual void ShowTable(string Title, string TableName, int tp, Alvorio.Data.DB db)
        {
            if (string.IsNullOrEmpty(TableName))
            {
                return;
            }
            dgDataShow.Columns.Clear();
            string sql = "select * from " + TableName;
            DataView dv;
            if (tp == 1 || tp == 2)
            {
                dv = db.ExecuteDataView(sql + " where DanWeiGcNo=@DanWeiGcNo", new Alvorio.Data.P<string>(Convert.ToString(cbxDWGC.SelectedValue)));
            }
            else
            {
                dv = db.ExecuteDataView(sql, null);
            }
            ReplaceErrorTypeCode(dv);
            dgDataShow.AutoGenerateColumns = true;
            dgDataShow.DataSource = dv;
        }

        /// <summary>
        /// Adds a text column bound to field: width above 0 is fixed, -1 (the default) fills the rest
        /// of the grid, -2 fits the cells; format is the cells' number format.
        /// </summary>
        protected void AddColumn(DataGridView dgv, string headerText, string field, int width = -1, string format = "")
        {
            DataGridViewTextBoxColumn col = new DataGridViewTextBoxColumn();
            col.Name = field + dgv.Columns.Count;
            col.HeaderText = headerText;
            col.DataPropertyName = field;
            col.SortMode = DataGridViewColumnSortMode.NotSortable;
            if (width > 0)
            {
                col.Width = width;
            }
            else if (width == -2)
            {
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            }
            else
            {
                col.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            }
            if (!string.IsNullOrEmpty(format))
            {
                col.DefaultCellStyle.Format = format;
            }
            dgv.Columns.Add(col);
        }

        /// <summary>Replaces the error codes of the rows (their ErrorCode column) by the name of the check they belong to.</summary>
        protected void ReplaceErrorTypeCode(DataView dv)
        {
            if (dv == null || !dv.Table.Columns.Contains("ErrorCode"))
            {
                return;
            }
            DataColumn col = dv.Table.Columns["ErrorCode"];
            if (col.DataType != typeof(string))
            {
                // A numeric column can't hold the names: it is given a text column of the same values.
                DataColumn textColumn = new DataColumn("ErrorCode_", typeof(string));
                dv.Table.Columns.Add(textColumn);
                foreach (DataRow row in dv.Table.Rows)
                {
                    row[textColumn] = Convert.ToString(row[col]);
                }
                int ordinal = col.Ordinal;
                dv.Table.Columns.Remove(col);
                textColumn.ColumnName = "ErrorCode";
                textColumn.SetOrdinal(ordinal);
                col = textColumn;
            }
            foreach (DataRow row in dv.Table.Rows)
            {
                string name;
                if (ErrorTypes.TryGetValue(Convert.ToString(row[col]), out name))
                {
                    row[col] = name;
                }
            }
        }

        /// <summary>The progress of the bill import (the region's QingDanImport importProcess event).</summary>
        protected void ImportProgressBar(string stepName, decimal percent)
        {
            TBContext.FireDoProcess(stepName, percent);
        }

        /// <summary>The progress of the checks (Alvorio.PingBiao.QingBiao.QingBiaoHelper's processEvent).</summary>
        protected void QingBiaoProgressBar(string stepName, string dWName, string dWGCName, int process)
        {
            TBContext.FireDoProcess(stepName + " " + dWGCName, process);
        }

        #region 024's GenTouBiaoFile: the check of a bid file just made
        /// <summary>
        /// Checks the bid's bill (TBQDXML) against the tender's (ZBQDXML) and the control price's
        /// (BDQDXML, when given) through CallQDCheck, for the region DQInfo (the open one when
        /// empty). IsShowForm: the results are then shown in this page, as a window of its own;
        /// IsCheckBS: the check is the one of a bid file just made (named so in the progress).
        /// </summary>
        public virtual void CheckBS(string TBQDXML, string ZBQDXML, bool IsShowForm, bool IsCheckBS, string BDQDXML, string DQInfo)
        {
            if (IsCheckBS)
            {
                CheckName = "标书校验";
            }
            CallQDCheck(ZBQDXML, TBQDXML, BDQDXML, string.IsNullOrEmpty(DQInfo) ? TBContext.Area : DQInfo);
            if (IsShowForm)
            {
                ShowDialog();
            }
        }
        #endregion
    }
}
