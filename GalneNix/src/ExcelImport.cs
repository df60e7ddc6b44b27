/*
 * Reads one worksheet of the workbook at ExcelPath into a DataTable, shows it in a grid where the
 * user checks each row's type and each column's header mapping, and passes the table to
 * ConvertContext for import. FillData loads sheet and table settings and inserts a mapping row at
 * index 0 holding, per sheet column, a header cell's Col number. InitForm or btnReload_Click
 * builds the grid, and CheckData writes a row-type code into column FF. GetColIndex, CheckData and
 * ShowCalcInfo all read that mapping row, and several methods change HeaderTbl's RowFilter and
 * Sort in turn. FillData must run before InitForm and btnImport_Click.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using CCWin;
using System.Linq;

namespace GalneNix
{
    public partial class ExcelImport : Alvorio.CtlSkin.PopupBaseForm
    {
        /// <summary>
        /// Running sum of the widths added by the grid's type column: InitForm resets it to 0 and
        /// adds the 120-pixel dropdown column, btnReload_Click adds 120 without resetting, and
        /// dataGridView1_ColumnWidthChanged swaps the old width of column 0 for the new one.
        /// </summary>
        public int allwidth = 0;
        public int allHeight = 0;
        /// <summary>
        /// Current width of grid column 0, the FF dropdown column, kept so a resize can subtract
        /// exactly what was added to allwidth before adding the new width.
        /// </summary>
        public int cbowith = 0;
        /// <summary>
        /// Settings for the table being imported. Every use reads only its first row, taking
        /// TableName, ListText, ListLb, SaveDateTable, Where, StartField, Check and TableGuid from
        /// it, so GetTableInfo must return at least one row for TableGuid.
        /// </summary>
        protected System.Data.DataView tableInfo;
        /// <summary>
        /// Header cells of the target layout, one row per cell with CellName, Col, Row, Colspan,
        /// ShowLength and CellOrderNum. CheckData2, InitForm, btnReload_Click, GetColIndex and
        /// CheckData each reassign RowFilter and some assign Sort, so which rows are seen, and in
        /// which order, depends on the last method that touched this view.
        /// </summary>
        protected System.Data.DataView HeaderTbl;
        /// <summary>
        /// Sheet contents bound to the grid: row 0 is the mapping row built by CheckData2, the
        /// other rows are sheet rows, and the trailing FF column holds each row's type code as
        /// text.
        /// </summary>
        protected System.Data.DataTable data;
        protected System.Data.DataTable data1;
        /// <summary>
        /// Sheet list of the workbook; FillData reads its Name column to fill comboBox1 and, for
        /// the merged case, to pick the numbered sheets.
        /// </summary>
        protected System.Data.DataTable sheets;

        public ExcelImport()
        {
            InitializeComponent();
            // InitializeComponent has to run first so dataGridView1 exists before its default
            // style is applied.
            this.dataGridView1.SetDefaultStyle();
        }

        #region Basic Props
        public string DQInfo { get; set; }
        //项目类型---招标/投标
        public string ProjectType { get; set; }

        /// <summary>
        /// Key passed to ConvertContext in FillData to fetch tableInfo and HeaderTbl.
        /// </summary>
        public string TableGuid { get; set; }
        /// <summary>
        /// Workbook path handed to imExcel.InitWorkbook each time FillData runs, including on
        /// reload.
        /// </summary>
        public string ExcelPath { get; set; }
        /// <summary>
        /// Unit number used when clearing old rows before an import; when it equals the empty
        /// string, btnImport_Click clears by DanWeiGCName instead.
        /// </summary>
        public string DanWeiGCNo { get; set; }
        public string DanWeiGCName { get; set; }
        /// <summary>
        /// Overwritten by InitForm: "2" when HeaderTbl has rows, which selects the grid import
        /// through ImportTable, and "1" otherwise, which selects ImportPDF from PDFPath. A value
        /// set by a caller does not survive InitForm.
        /// </summary>
        public string ShowType { get; set; }
        #endregion
        #region Advance Props
        /// <summary>
        /// Source file for the ImportPDF branch of btnImport_Click, read only when ShowType is not
        /// "2".
        /// </summary>
        public string PDFPath { get; set; }
        protected GalneNix.Bizlogic.ReadExcel reExcel = new GalneNix.Bizlogic.ReadExcel();
        /// <summary>
        /// Holds the opened workbook: FillData calls InitWorkbook on it and then reads the sheet
        /// list and the chosen sheet, and Getexcel reuses it for each merged sheet.
        /// </summary>
        protected GalneNix.Bizlogic.ImportExcelData imExcel = new GalneNix.Bizlogic.ImportExcelData();
        #endregion

        #region Events
        /// <summary>
        /// FillData has to come first, because InitForm reads tableInfo, HeaderTbl and the grid's
        /// DataSource, all of which FillData assigns.
        /// </summary>
        public virtual void Form_ExcelImport_Load(object sender, EventArgs e)
        {
            FillData();
            InitForm();
        }
        /// <summary>
        /// Matches strings made only of digits, and also the empty string because \d* accepts zero
        /// characters. InitForm and btnReload_Click pass a column name without its first letter, so
        /// "F12" gives "12" and passes while "FF" gives "F" and fails.
        /// </summary>
        public bool IsInteger(string s)
        {
            string pattern = @"^\d*$"; ;
            return System.Text.RegularExpressions.Regex.IsMatch(s, pattern);
        }
        /// <summary>
        /// Sets the window title and section labels, decides ShowType from whether HeaderTbl has
        /// rows, and in grid mode builds the columns by hand, since AutoGenerateColumns is off: an
        /// FF dropdown first, then one read-only text column per sheet column. It then turns row 0
        /// into a row of header dropdowns and runs CheckData and ShowCalcInfo. btnReload_Click
        /// repeats the same build after clearing the columns.
        /// </summary>
        public virtual void InitForm()
        {
            string TableName =tableInfo[0]["TableName"].ToString();
            this.Text=this.lblTitle.Text  =TableName;
            // Section info must have at least one row; only its first row is shown in the two
            // labels.
            System.Data.DataView dv= GalneNix.Bizlogic.ConvertContext.Instance.GetBiaoDuanInfo();
            this.label2.Text = "标段名称："+ dv[0]["BiaoDuanName"] ;
            this.label3.Text = "标段编号："+ dv[0]["BiaoDuanNo"] ;
            // A table without header cells is treated as the PDF case, and the whole grid build
            // below is skipped.
            if (HeaderTbl != null && HeaderTbl.Count > 0)
            {
                ShowType = "2";
            }
            else
            {
                ShowType = "1";
            }
            if (ShowType == "2")
            {
                // Starts the width sum again because the columns are about to be created.
                this.allwidth = 0;
                // With a DataError handler attached, the grid no longer shows its default error
                // dialog, for example when an FF value is not one of the dropdown keys.
                this.dataGridView1.DataError += dataGridView1_DataError;
                DataGridViewComboBoxColumn dc = new DataGridViewComboBoxColumn();

                System.Data.DataTable dt1 = new System.Data.DataTable();
                dt1.Columns.Add("Key");
                dt1.Columns.Add("Value");
                // ListText holds display names and ListLb the matching codes, paired by position:
                // ListText "人工,材料" with ListLb "1,2" gives Key 1 shown as 人工. ListLb is indexed
                // with the same i, so it needs at least as many entries as ListText.
                string[] kvstr = tableInfo[0]["ListText"].ToString().Split(',');
                string[] lbnumstr = tableInfo[0]["ListLb"].ToString().Split(',');
                for (int i = 0; i < kvstr.Length; i++)
                {
                    System.Data.DataRow kr = dt1.NewRow();
                    kr["Key"] = lbnumstr[i];
                    kr["Value"] = kvstr[i];
                    dt1.Rows.Add(kr);
                }
                // Bound to FF, so the dropdown shows the Value for the code CheckData wrote, and
                // picking an entry writes its Key, a ListLb code, back into that row's FF.
                dc.DataPropertyName = "FF";
                dc.DisplayMember = "Value";
                dc.ValueMember = "Key";
                dc.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
                dc.Resizable = DataGridViewTriState.True;
                dc.SortMode = DataGridViewColumnSortMode.Automatic;
                dc.DisplayStyleForCurrentCellOnly = true;
                dc.DataSource = dt1;
                dc.Width = 120;
                dc.ReadOnly = false;
                // Records the starting width so a later resize of this column can be tracked in
                // allwidth.
                this.cbowith = dc.Width;
                this.allwidth += dc.Width;
                this.dataGridView1.Columns.Add(dc);
                // Only columns named one letter followed by digits get a grid column, in DataTable
                // order; FF and any column CheckData adds later fail the digit test and stay
                // hidden. A sheet with F1 to F8 yields eight text columns after the dropdown at
                // index 0.
                foreach (DataColumn cl in (this.dataGridView1.DataSource as System.Data.DataTable).Columns)
                {
                    if (IsInteger(cl.ColumnName.ToString().Substring(1)))
                    {
                        DataGridViewTextBoxColumn dt = new DataGridViewTextBoxColumn();
                        
                        dt.HeaderText = cl.ColumnName.ToString() ;
                        dt.DataPropertyName = cl.ColumnName.ToString();
                        dt.ReadOnly = true;
                        dt.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                        dt.DefaultCellStyle.SelectionBackColor = Color.FromArgb(255, 255, 192);
                        dt.DefaultCellStyle.SelectionForeColor = Color.Black;
                        this.dataGridView1.Columns.Add(dt);
                    }
                }
                // Row heights follow cell contents, headers excluded, so the wrapped text columns
                // show in full.
                this.dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;

                // The second header row holds group captions that span several first-row cells;
                // they are copied out only when present, otherwise the empty table leaves the
                // renaming loop below with nothing to do.
                this.HeaderTbl.RowFilter = "Row=2 and ShowLength >0";
                System.Data.DataTable dtrow2 = new System.Data.DataTable(); ;
                if (this.HeaderTbl.Count > 0)
                {
                    dtrow2 = this.HeaderTbl.ToTable();
                }
                this.HeaderTbl.RowFilter = "Row=1 and ShowLength >0";
                // First-row cells in CellOrderNum order become the dropdown items. ToTable copies
                // them, so the renaming below never changes HeaderTbl itself; the Sort, however,
                // stays on HeaderTbl and decides the order GetColIndex sees during the CheckData
                // call further down.
                this.HeaderTbl.Sort = "CellOrderNum"; //排序字段
                System.Data.DataTable others = this.HeaderTbl.ToTable();
                // Extra first item with Col 0, so mapping cells that CheckData2 set to 0 display
                // as 无效行 instead of having no matching item.
                System.Data.DataRow dr = others.NewRow();
                dr["CellName"] = "无效行";
                dr["Col"] = 0;
                others.Rows.InsertAt(dr, 0);
                DataView dcrow2;
                dcrow2 = others.DefaultView;
                // Prefixes each first-row cell under a group with the group caption: a group 金额 at
                // Col 5 with Colspan 2 selects the cells at Col 5 and 6 and renames them 金额|单价 and
                // 金额|合价. The 无效行 item keeps its name unless a group's range includes Col 0.
                for (int i = 0; i < dtrow2.Rows.Count; i++)
                {
                    int orderCol = System.Convert.ToInt32(dtrow2.Rows[i]["Col"]);
                    int OrderColSpan = System.Convert.ToInt32(dtrow2.Rows[i]["Colspan"]);
                    string ReColName = dtrow2.Rows[i]["CellName"].ToString();
                    dcrow2.RowFilter = "Col>=" + orderCol.ToString() +
                        " and Col<=" + (orderCol + OrderColSpan - 1).ToString();
                    foreach (System.Data.DataRowView dvr in dcrow2)
                    {
                        dvr["CellName"] = ReColName + '|' + dvr["CellName"]?.ToString();
                    }
                }
                // Clearing the filter and copying again gives every item, 无效行 first, with the
                // prefixed names, as one table for all dropdown cells.
                dcrow2.RowFilter = "";
                others = dcrow2.ToTable();
                // Row 0 is the mapping row, not data: its FF value is blanked and its type cell is
                // replaced by a read-only text cell, so it shows no row-type dropdown.
                this.dataGridView1.Rows[0].Cells[0].Value = "";
                this.dataGridView1.Rows[0].Cells[0] = new DataGridViewTextBoxCell();
                this.dataGridView1.Rows[0].Cells[0].ReadOnly = true;
                // Each sheet column's cell in row 0 becomes a dropdown over the header items,
                // displaying the CellName whose Col equals the number CheckData2 stored there.
                // Choosing another item changes which header that sheet column feeds, and
                // dataGridView1_CellValueChanged reacts to that.
                for (int Colindex = 1; Colindex < this.dataGridView1.Columns.Count; Colindex++)
                {
                    DataGridViewComboBoxCell cb = new DataGridViewComboBoxCell();

                    cb.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
                    cb.DisplayStyleForCurrentCellOnly = true;
                    cb.DataSource = others;
                    cb.DisplayMember = "CellName"; //对DataGridView控件显示的集合数据指定名称，也就是列名
                    cb.ValueMember = "Col"; //对值成员指定名称
                    DataGridViewCellStyle cs = new DataGridViewCellStyle();
                    cs.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
                    cb.Style.ApplyStyle(cs);
                    cb.DropDownWidth=200;
                    this.dataGridView1.Rows[0].Cells[Colindex] = cb;
                    this.dataGridView1.Rows[0].Cells[Colindex].ReadOnly = false;
                }
                // Classification needs the mapping row, which CheckData2 filled in FillData, so it
                // runs here before the rows are counted.
                CheckData(this.dataGridView1.DataSource as System.Data.DataTable);
                ShowCalcInfo();
                dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
            }
        }

        /// <summary>
        /// Setting Cancel cancels the operation that raised the error instead of letting it go
        /// through.
        /// </summary>
        private void dataGridView1_DataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// With IsAutoImport the form is never shown, so Load does not fire and the same steps run
        /// directly; the result is true without looking at the import outcome. Otherwise the
        /// dialog's Load fills and classifies, and the result is true only when btnImport_Click set
        /// DialogResult.OK.
        /// </summary>
        public virtual bool ImportExcel(bool IsAutoImport)
        {
            if (IsAutoImport)
            {
                // These calls stand in for the Load handler, which does not run when the form
                // stays hidden.
                FillData();
                this.InitForm();
                btnImport_Click(this, EventArgs.Empty);
                return true;
            }
            else
            {
                // ShowDialog raises Load, so FillData and InitForm run before the user sees the
                // grid.
                if (this.ShowDialog() == DialogResult.OK)
                {
                    return true;
                }
                else { return false; }
            }
        }

        /// <summary>
        /// Opens the workbook, fills the sheet list once, reloads table and header settings, then
        /// reads the chosen sheet or, for project type 2 bill items with Where Xmbm='tb1', several
        /// numbered sheets merged. Every path ends in the same shape: a mapping row at index 0, the
        /// sheet columns, and FF added last. The result is bound to the grid and becomes data.
        /// </summary>
        public virtual void FillData()
        {
            #region Load Excel
            
                this.imExcel.InitWorkbook(this.ExcelPath);
                this.sheets = this.imExcel.GetExcelSheets();
                // Remembered before the list could be rebuilt; on the first call it is null, so
                // the fallbacks below decide the selection.
                Object selectedSheet = this.comboBox1.SelectedItem;
                // The list is only filled while empty, so on reload the user's current choice is
                // kept and that sheet is read below.
                if (this.comboBox1.Items.Count == 0)
                {
                    foreach (System.Data.DataRow row in this.sheets.Rows)
                    {
                        this.comboBox1.Items.Add(row["Name"].ToString());
                    }
                    this.comboBox1.SelectedItem = selectedSheet;
                    // Fallback order: the previous selection, a sheet whose name equals lblTitle's
                    // text, the same name plus {PDF}, then the first sheet. On the Load path this
                    // runs before InitForm writes the table name into lblTitle.
                    if (this.comboBox1.Items.Count > 0 && this.comboBox1.SelectedIndex == -1)
                        this.comboBox1.SelectedItem = this.lblTitle.Text;
                    if (this.comboBox1.Items.Count > 0 && this.comboBox1.SelectedIndex == -1)
                        this.comboBox1.SelectedItem = this.lblTitle.Text + "{PDF}";
                    if (this.comboBox1.Items.Count > 0 && this.comboBox1.SelectedIndex == -1)
                        this.comboBox1.SelectedIndex = 0;
                }
                #endregion
                // Reloaded on every call, which also gives HeaderTbl a fresh view with no leftover
                // filter or sort.
                this.tableInfo = GalneNix.Bizlogic.ConvertContext.Instance.GetTableInfo(this.TableGuid);
                this.HeaderTbl = GalneNix.Bizlogic.ConvertContext.Instance.GetTableHeaderInfo(this.TableGuid);
                string SavetableStr = this.tableInfo[0]["SaveDateTable"].ToString();
                string whereStr = this.tableInfo[0]["Where"].ToString();
                // Sheets whose names equal one of these strings exactly are merged in sheet-list
                // order; a sheet named "1000" or "100 " is not picked.
                string[] indexName = new string[] { "100", "200", "300", "400", "500", "600", "700", "800", "900" };
                System.Collections.ArrayList Tablelists = new System.Collections.ArrayList();

                // Only project type "2" has a special read path; every other type reads the
                // selected sheet alone.
                if (this.ProjectType == "2")
                {
                    if (SavetableStr == "PingBiao_ZB_QingDanItem" || SavetableStr == "PingBiao_TB_QingDanItem")
                    {
                        if (whereStr == "Xmbm='tb1'")
                        {
                            foreach (DataRowView drv in this.sheets.DefaultView)
                            {
                                foreach (string sinx in indexName)
                                {
                                    if (drv["Name"].ToString() == sinx)
                                    {
                                        Tablelists.Add(drv["Name"].ToString());
                                    }
                                }
                            }
                            // Merge first; if no numbered sheet exists or none has rows, fall back
                            // to the sheet chosen in comboBox1.
                            this.data = Getexcel(Tablelists);
                            if (data.Rows.Count == 0)
                            {
                                this.data = this.imExcel.ExcelToDataTable(this.comboBox1.SelectedItem.ToString());
                            }
                            // NewRow is taken before FF exists, so CheckData2 fills only the sheet
                            // columns; inserting it at 0 makes it the mapping row, and FF is added
                            // afterwards, leaving the mapping row's FF empty.
                            System.Data.DataRow rowCols = data.NewRow();
                            CheckData2(this.data, rowCols);
                            this.data.Rows.InsertAt(rowCols, 0);
                            this.data.Columns.Add("FF");
                        }
                        else
                        {
                            System.Data.DataRow rowCols = null;
                            // Same shape as the merged case: mapping row from CheckData2 at index
                            // 0, FF appended last.
                            System.Data.DataTable dt = this.imExcel.ExcelToDataTable(this.comboBox1.SelectedItem.ToString());
                            rowCols = dt.NewRow();
                            CheckData2(dt, rowCols);
                            dt.Rows.InsertAt(rowCols, 0);
                            dt.Columns.Add("FF");
                            data = dt;
                        }
                    }
                    else
                    {
                        System.Data.DataRow rowCols = null;
                        System.Data.DataTable dt = this.imExcel.ExcelToDataTable(this.comboBox1.SelectedItem.ToString());
                        rowCols = dt.NewRow();
                        CheckData2(dt, rowCols);
                        dt.Rows.InsertAt(rowCols, 0);
                        dt.Columns.Add("FF");
                        data = dt;
                    }
                }
                else
                {
                    // Default path for project types other than "2".
                    System.Data.DataRow rowCols = null;
                    System.Data.DataTable dt = this.imExcel.ExcelToDataTable(this.comboBox1.SelectedItem.ToString());
                    rowCols = dt.NewRow();
                    CheckData2(dt, rowCols);
                    dt.Rows.InsertAt(rowCols, 0);
                    dt.Columns.Add("FF");
                    data = dt;
                }
               

                // Columns come from InitForm or btnReload_Click, not from the table, so binding
                // alone shows nothing until one of them runs.
                this.dataGridView1.AutoGenerateColumns = false;
                this.dataGridView1.DataSource = this.data;
                // Keeps allwidth in step when the user resizes the type column.
                dataGridView1.ColumnWidthChanged += new DataGridViewColumnEventHandler(dataGridView1_ColumnWidthChanged);
        }

        /// <summary>
        /// Fills dr, the mapping row, with one header Col number per sheet column. For each
        /// first-row header cell, in Col order, it finds the sheet column holding a cell whose
        /// trimmed text equals the header name and stores that header's Col there; sheet columns
        /// matching nothing get 0. Example: header 序号 with Col 1 found in the sheet's first column
        /// sets dr[0] to 1.
        /// </summary>
        public virtual void CheckData2(System.Data.DataTable excelTable, System.Data.DataRow dr)
        {
            this.HeaderTbl.RowFilter = "ShowLength>0 and Row=1";
            this.HeaderTbl.Sort = "Col asc";
            int ColCount = 1;
            foreach (System.Data.DataRowView drv in this.HeaderTbl)
            {
                string ColName = drv["CellName"].ToString();
                int evalueCol = -1;
                // Scans every row and every column but the last one; when the name occurs several
                // times, the last occurrence in row-by-row order picks the column. The j !=
                // evalueCol test only stops re-matching the column already chosen.
                for (int i = 0; i < excelTable.Rows.Count; i++)
                {
                    System.Data.DataRow r = excelTable.Rows[i];
                    for (int j = 0; j < excelTable.Columns.Count - 1; j++)
                    {
                        if (j != evalueCol && r[excelTable.Columns[j].ToString()].ToString().Trim() == ColName)
                        {
                            evalueCol = j;
                        }
                    }
                }
                // When two headers match the same sheet column, the later one in Col order
                // overwrites the earlier value.
                if (evalueCol != -1)
                {
                    dr[evalueCol] = drv["Col"];
                }
              
                ColCount++;
            }
            var i1 = 0;
            // Blank entries become 0, the Col of the 无效行 item, which ShowCalcInfo and GetColIndex
            // treat as unmapped.
            for (i1 = 0; i1 < excelTable.Columns.Count; i1++)
            {
                if (dr[i1].ToString() == "")
                {
                    dr[i1] = 0;
                }
            }
        }

        /// <summary>
        /// Only column 0 is tracked: widening it from 120 to 150 raises allwidth by 30, and Refresh
        /// repaints the form with the new value.
        /// </summary>
        protected void dataGridView1_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            if (e.Column.Index == 0)
            {
                this.allwidth -= cbowith;
                this.cbowith = this.dataGridView1.Columns[0].Width;
                this.allwidth += cbowith;
                this.Refresh();
            }
        }

        /// <summary>
        /// Concatenates the given sheets into one table. The first sheet with rows is taken whole,
        /// header rows included; from each later sheet the first three rows are dropped and the
        /// rest appended. A later, wider sheet adds its extra columns by name; a narrower one
        /// leaves the remaining columns at their defaults. Example: sheets of 10 and 8 rows give 15
        /// rows.
        /// </summary>
        public virtual System.Data.DataTable Getexcel(System.Collections.ArrayList TableNames)
        {
            System.Data.DataTable tb = new System.Data.DataTable();
            GalneNix.Bizlogic.ReadExcel bi = new GalneNix.Bizlogic.ReadExcel();
            int Colcount = 0;
            for (int i = 0; i < TableNames.Count; i++)
            {

                System.Data.DataTable dt = this.imExcel.ExcelToDataTable(TableNames[i].ToString());
                // While tb is still empty, each sheet replaces it, so sheets without rows at the
                // start are passed over.
                if (tb.Rows.Count == 0)
                {
                    tb = dt;
                    Colcount = dt.Columns.Count;
                }
                else
                {
                    object[] rowValues = new object[dt.Columns.Count];
                    // Extra columns are added by the later sheet's names before rows are copied,
                    // so every value in rowValues has a column to land in.
                    if (dt.Columns.Count > Colcount)
                    {
                        for (int j = 0; j < dt.Columns.Count - Colcount; j++)
                        {
                            tb.Columns.Add(dt.Columns[Colcount + j].ColumnName);
                        }
                        Colcount = dt.Columns.Count;
                    }
                    // Rows from index 3 on are copied by position through an array sized to this
                    // sheet's width.
                    for (int k = 3; k < dt.Rows.Count; k++)
                    {
                        dt.Rows[k].ItemArray.CopyTo(rowValues, 0);
                        tb.Rows.Add(rowValues);
                    }
                }
            }
            return tb;
        }

        /// <summary>
        /// In grid mode counts rows whose FF is -1, coloured pink, against all other rows, coloured
        /// white, and shows both in lblInfo; otherwise clears the label. The mapping row has an
        /// empty FF and falls in the second count: a sheet of 20 rows with 5 marked -1 shows 16
        /// records and 5 invalid rows.
        /// </summary>
        public virtual void ShowCalcInfo()
        {
            if (this.ShowType == "2")
            {
                int yx = 0;
                int wx = 0;
                for (int i = 0; i < this.dataGridView1.Rows.Count; i++)
                {
                    // FF is read from the DataRow behind each grid row, where CheckData wrote it.
                    System.Data.DataRow dtr = ((System.Data.DataRowView)this.dataGridView1.Rows[i].DataBoundItem).Row; 
                    if (dtr["FF"].ToString() == "-1")
                    {
                        yx++;
                        this.dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.Pink;
                    }
                    else
                    {
                        wx++;
                        this.dataGridView1.Rows[i].DefaultCellStyle.BackColor = Color.White;
                    }
                }
                // Skips the type column; a sheet column whose mapping value is "0", the 无效行 item,
                // gets a pink header cell.
                for (int j = 1; j < this.dataGridView1.Columns.Count; j++)
                {
                    if (this.dataGridView1.Rows[0].Cells[j].Value.ToString() == "0")
                    {
                        this.dataGridView1.Columns[j].HeaderCell.Style.BackColor = Color.Pink;
                    }
                    else
                    {
                        this.dataGridView1.Columns[j].HeaderCell.Style.BackColor = Color.White;  
                    }
                }

                this.lblInfo.Text = "记录总条数：" + wx.ToString() + "，其中" + yx.ToString() + "条无效行";

            }
            else
            {
                this.lblInfo.Text = "";
            }
        }

        /// <summary>
        /// Writes a row-type code into FF, with rules chosen by ProjectType ("1", "2" or "3") and
        /// the target table in SaveDateTable. Codes are stored as text; -1 marks a row to skip,
        /// other codes come from keywords found in key columns. Key columns are found either
        /// through GetColIndex, which follows the mapping row, or straight from a header's Col read
        /// as column F{Col}, which ignores the mapping row. Rows no branch reaches keep their
        /// earlier FF.
        /// </summary>
        public virtual void CheckData(System.Data.DataTable dt)
        {
            // StartField must parse as an int, or this throws before any row is classified.
            int columnstart = int.Parse(this.tableInfo[0]["StartField"].ToString());
            string ListText = this.tableInfo[0]["ListText"].ToString();
            string ListLb = this.tableInfo[0]["ListLb"].ToString();
            string SavetableStr = this.tableInfo[0]["SaveDateTable"].ToString();
            string TableName = this.tableInfo[0]["TableName"].ToString();
            string whereStr = this.tableInfo[0]["Where"].ToString();

            if (this.ProjectType == "1")
            {
                if (SavetableStr == "PingBiao_ZB_QingDanItem" || SavetableStr == "PingBiao_TB_QingDanItem")
                {
                    // GetColIndex returns a 1-based sheet column position and 0 when the header is
                    // missing or unmapped, so these > 0 tests require all four columns.
                    int indexOfXH = this.GetColIndex("序号", dt);
                    int indexOfQDBM = this.GetColIndex("项目编码", dt);
                    int indexOfXMTZMS = this.GetColIndex("项目特征描述", dt);
                    int indexOfQDXMMC = this.GetColIndex("清单项目名称", dt);
                    if (indexOfXH > 0 && indexOfQDBM > 0 && indexOfXMTZMS > 0 && indexOfQDXMMC > 0)
                    {
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString();
                            string xmtzms = dt.Rows[i]["F" + indexOfXMTZMS.ToString()].ToString();
                            string qdmc = dt.Rows[i]["F" + indexOfQDXMMC.ToString()].ToString();
                            string qdbm = dt.Rows[i]["F" + indexOfQDBM.ToString()].ToString(); ;
                            // A row with a number and a code but no feature description gets 3 if
                            // its name mentions 措施, else 1. Otherwise a 10-character code, or one
                            // containing B, b or 补, gives 2 and anything else -1; a row with a
                            // 12-character code and a description therefore gets -1.
                            if (xh != "" && qdbm != "" && xmtzms == "")
                            {
                                if (qdmc.Contains("措施"))
                                {
                                    dt.Rows[i]["FF"] = 3;
                                }
                                else 
                                {
                                    dt.Rows[i]["FF"] = 1;
                                }
                            }
                            else
                            {
                                if (qdbm.Length == 10 || qdbm.ToUpper().Contains("B") || qdbm.Contains("补"))
                                {
                                    dt.Rows[i]["FF"] = 2;
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }

                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_ZB_MeasureItem_Main" || SavetableStr == "PingBiao_TB_Csxm1Mx")
                {
                    int indexOfQDBM = -1;
                    indexOfQDBM = this.GetColIndex("项目编码", dt);
                    int indexOfXH = this.GetColIndex("序号", dt);
                    if (indexOfQDBM > 0 && indexOfXH > 0)
                    {
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            string qdmc = dt.Rows[i]["F" + indexOfQDBM.ToString()].ToString().Trim();
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString().Trim();
                            // Code and number both present, and the code cell not the caption 名称,
                            // gives 1; a code without a number gives 2; everything else -1.
                            if (!string.IsNullOrEmpty(qdmc) && !string.IsNullOrEmpty(xh) && qdmc != "名称")
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                if (string.IsNullOrEmpty(xh) && !string.IsNullOrEmpty(qdmc))
                                {
                                    dt.Rows[i]["FF"] = 2;
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                            }
                        }
                    }
                }

                else if (SavetableStr == "PingBiao_ZB_JiaGongCL" || SavetableStr == "PingBiao_TB_Resource" || SavetableStr == "PingBiao_TB_FbrgyclMx")
                {
                    // The first header in view order whose name contains 材料 supplies the column,
                    // read as F{Col} without the mapping row.
                    int indexOfXMBM = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "材料名称" || this.HeaderTbl[i]["CellName"].ToString().Contains("材料"))
                        {
                            indexOfXMBM = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfXMBM > -1)
                    {
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            // xh comes from the column just left of the material name; when Col is
                            // 0 it stays empty and every row becomes -1. Rows with both values get
                            // 0 unless the name contains 合计.
                            string xm = dt.Rows[i]["F" + indexOfXMBM.ToString()].ToString().Replace(" ", "");
                            string xh = "";
                            if (indexOfXMBM > 0)
                            {
                                xh = dt.Rows[i]["F" + (indexOfXMBM - 1).ToString()].ToString().Replace(" ", "");
                            }
                            if (!string.IsNullOrEmpty(xm) && !string.IsNullOrEmpty(xh))
                            {
                                if (xm.Contains("合计"))
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = 0;
                                }
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_ZB_MeasureItem" || SavetableStr == "PingBiao_TB_MeasureItem")
                {
                    // The 项目名称 header's Col is used directly as the sheet column F{Col}.
                    int indexOfGCMC = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "项目名称")
                        {
                            indexOfGCMC = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfGCMC > -1)
                    {
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            string gcmc = dt.Rows[i]["F" + indexOfGCMC.ToString()].ToString().Trim();
                            // Names containing 计 (合计, 小计, 总计 and the like), 投标人 or 新点 are marked
                            // -1, as are empty names.
                            if (gcmc.Length > 0 && !gcmc.Contains("计") && !gcmc.Contains("投标人") && !gcmc.Contains("新点"))
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_ZB_OtherItem" || SavetableStr == "PingBiao_TB_OtherItem")
                {
                    int indexOfXH = -1;
                    indexOfXH = this.GetColIndex("序号", dt);
                    int indexOfXMMC = this.GetColIndex("清单项目名称", dt);
                    if (indexOfXH > 0 && indexOfXMMC > 0)
                    {

                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            string xmbm = dt.Rows[i]["F" + indexOfXMMC.ToString()].ToString();
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString();
                            // Needs both values and skips the repeated caption row where xh reads
                            // 序号.
                            if (xmbm != "" && xh != "" && xh != "序号")
                            {
                                // The tests run in order and the first Contains hit wins, so a
                                // name with several keywords gets the earliest code; codes here
                                // are strings such as "1.1".
                                if (xmbm.Contains("其他"))
                                {
                                    dt.Rows[i]["FF"] = "0";
                                }
                                else if (xmbm.Contains("暂列金额"))
                                {
                                    dt.Rows[i]["FF"] = "1";
                                }
                                else if (xmbm.Contains("暂列金额明细"))
                                {
                                    dt.Rows[i]["FF"] = "1.1";
                                }
                                else if (xmbm.Contains("专业工程暂估价"))
                                {
                                    dt.Rows[i]["FF"] = "2";
                                }
                                else if (xmbm.Contains("专业工程暂估价明细"))
                                {
                                    dt.Rows[i]["FF"] = "2.1";
                                }
                                else if (xmbm.Contains("计日工"))
                                {
                                    dt.Rows[i]["FF"] = "3";
                                }
                                else if (xmbm.Contains("计日工明细"))
                                {
                                    dt.Rows[i]["FF"] = "3.1";
                                }
                                else if (xmbm.Contains("总承包服务费"))
                                {
                                    dt.Rows[i]["FF"] = "4";
                                }
                                else if (xmbm.Contains("总承包服务费明细"))
                                {
                                    dt.Rows[i]["FF"] = "4.1";
                                }
                                else if (xh.Replace(" ", "").Contains("合计"))
                                {
                                    dt.Rows[i]["FF"] = "5";
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = 0;
                                }
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }

                    }
                }
                // From here the checks are separate ifs, not part of the chain above, so a table
                // name that also matches a later check is classified again and the later result
                // overwrites the earlier one.
                if (SavetableStr == "PingBiao_ZB_ZanLieJEMX" || SavetableStr == "PingBiao_TB_ZanLieJEMX")
                {
                    int indexOfXMBM = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "项目名称")
                        {
                            indexOfXMBM = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfXMBM > -1)
                    {
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            // Only the exact text 合计 is excluded; a longer total name such as
                            // 暂列金额合计 still gets 1.
                            string xm = dt.Rows[i]["F" + indexOfXMBM.ToString()].ToString().Trim();
                            if (xm.Length > 0  && xm!="合计")
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                if (SavetableStr == "PingBiao_TB_TsxmzgMx" || SavetableStr == "PingBiao_ZB_TsxmzgMx")
                {
                    // GetColIndex matches by Contains, so 名称 can hit any header containing it; the
                    // last such header in view order wins.
                    int indexOfXMBM = -1;
                    indexOfXMBM = this.GetColIndex("名称", dt);
                    int indexOfXH = this.GetColIndex("序号", dt);
                    if (indexOfXMBM > 0 && indexOfXH > 0)
                    {
                        // Starts at row 0, the mapping row, whose FF is reset to empty at the end
                        // of CheckData.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xmmc = dt.Rows[i]["F" + indexOfXMBM.ToString()].ToString().Replace(" ", "");
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString().Replace(" ", "");
                            // Numbered rows with a name other than 合计 get 1; unnumbered named rows
                            // get 3 for totals and 2 otherwise.
                            if (xh != "" && xmmc != "" && xmmc.Replace(" ", "")!="合计" && xh != "序号")
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else if (xh=="" && xmmc!="")
                            {
                                if (xmmc.Replace(" ","").Contains("合计"))
                                {
                                    dt.Rows[i]["FF"] = 3;
                                }
                                else
                                { 
                                    dt.Rows[i]["FF"] = 2;
                                }
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                if (SavetableStr == "PingBiao_ZB_CaiLiaoZGMX" || SavetableStr == "PingBiao_TB_CaiLiaoZGMX")
                {
                    int indexOfXMBM = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        // Any of three exact captions identifies the material name column.
                        if (this.HeaderTbl[i]["CellName"].ToString() == "材料名称" || this.HeaderTbl[i]["CellName"].ToString() == "材料名称、规格、型号" || this.HeaderTbl[i]["CellName"].ToString() == "材料(工程设备)名称、规格、型号")
                        {
                            indexOfXMBM = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfXMBM > -1)
                    {
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            if (dt.Rows[i]["F" + indexOfXMBM.ToString()].ToString().Trim().Length >0)
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                if (SavetableStr == "PingBiao_ZB_ZhuanYeGCZGJ" || SavetableStr == "PingBiao_TB_ZhuanYeGCZGJMX")
                {
                    int indexOfXMBM = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        // Whichever of 序号 or 工程名称 comes first in view order supplies the column.
                        if (this.HeaderTbl[i]["CellName"].ToString() == "序号" || this.HeaderTbl[i]["CellName"].ToString() == "工程名称")
                        {
                            indexOfXMBM = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfXMBM > -1)
                    {
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            string xm = dt.Rows[i]["F" + indexOfXMBM.ToString()].ToString().Trim();
                            // Names containing 计 or 新点 are treated as totals or footers and marked
                            // -1.
                            if (xm.Length > 0 && !xm.Contains("计") && !xm.Contains("新点"))
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                if (SavetableStr == "PingBiao_ZB_JiRiGMX" || SavetableStr == "PingBiao_TB_JiRiGMX")
                {
                    int indexOfXMBM = -1;
                    int indexOfXMBM2 = -1;
                    this.HeaderTbl.RowFilter = "";
                    // The first header named 项目名称 or 编号 fills indexOfXMBM; every later one
                    // overwrites indexOfXMBM2, so with three such headers the second column
                    // checked is the last of them.
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "项目名称" || this.HeaderTbl[i]["CellName"].ToString() == "编号")
                        {
                            if (indexOfXMBM < 0)
                            {
                                indexOfXMBM = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            }
                            else
                            {
                                indexOfXMBM2 = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            }
                        }
                    }
                    if (indexOfXMBM > -1)
                    {
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            string xm = dt.Rows[i]["F" + indexOfXMBM.ToString()].ToString().Trim();
                            string xm1 = xm.Replace(" ", "");
                            // Exact labels mark headings and subtotals, xm1 without spaces also
                            // catches spaced subtotals such as 人工 小计 giving 11, and partial
                            // matches mark items. Order matters: 施工机械 is tested exactly before the
                            // Contains(机械) rule turns other machinery names into 3.
                            if (xm.Length > 0)
                            {
                                if (xm == "人工")
                                {
                                    dt.Rows[i]["FF"] = 4;
                                }
                                else if (xm == "材料")
                                {
                                    dt.Rows[i]["FF"] = 5;
                                }
                                else if (xm == "施工机械")
                                {
                                    dt.Rows[i]["FF"] = 6;
                                }
                                else if (xm == "其他类别")
                                {
                                    dt.Rows[i]["FF"] = 7;
                                }
                                else if (xm == "人工小计" || xm1 == "人工小计")
                                {
                                    dt.Rows[i]["FF"] = 11;
                                }
                                else if (xm == "材料小计" || xm1 == "材料小计")
                                {
                                    dt.Rows[i]["FF"] = 8;
                                }
                                else if (xm == "施工机械小计" || xm1 == "施工机械小计")
                                {
                                    dt.Rows[i]["FF"] = 9;
                                }
                                else if (xm == "合计" || xm == "总计")
                                {
                                    dt.Rows[i]["FF"] = 13;
                                }
                                else if (xm.Contains("人工"))
                                {
                                    dt.Rows[i]["FF"] = 1;
                                }
                                else if (xm.Contains("材料"))
                                {
                                    dt.Rows[i]["FF"] = 2;
                                }
                                else if (xm.Contains("机械"))
                                {
                                    dt.Rows[i]["FF"] = 3;
                                }
                                else if (xm.Contains("其他类别"))
                                {
                                    dt.Rows[i]["FF"] = 11;
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                    // Second pass over the other column, using the same table of labels.
                    if (indexOfXMBM2 > -1)
                    {
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            string xm = dt.Rows[i]["F" + indexOfXMBM2.ToString()].ToString().Trim();
                            string xm1 = xm.Replace(" ", "");
                            // Rows with text here, or with a code from the first pass, are
                            // re-tested and a recognised label overrides; an unrecognised label
                            // keeps the first-pass code. Example: an empty first column (-1) with
                            // 材料小计 here gives 8.
                            if (xm.Length > 0 || dt.Rows[i]["FF"].ToString()!="-1")
                            {
                                if (xm == "人工")
                                {
                                    dt.Rows[i]["FF"] = 4;
                                }
                                else if (xm == "材料")
                                {
                                    dt.Rows[i]["FF"] = 5;
                                }
                                else if (xm == "施工机械")
                                {
                                    dt.Rows[i]["FF"] = 6;
                                }
                                else if (xm == "其他类别")
                                {
                                    dt.Rows[i]["FF"] = 7;
                                }
                                else if (xm == "人工小计" || xm1 == "人工小计")
                                {
                                    dt.Rows[i]["FF"] = 11;
                                }
                                else if (xm == "材料小计" || xm1 == "材料小计")
                                {
                                    dt.Rows[i]["FF"] = 8;
                                }
                                else if (xm == "施工机械小计" || xm1 == "施工机械小计")
                                {
                                    dt.Rows[i]["FF"] = 9;
                                }
                                else if (xm == "合计" || xm == "总计")
                                {
                                    dt.Rows[i]["FF"] = 13;
                                }
                                else if (xm.Contains("人工"))
                                {
                                    dt.Rows[i]["FF"] = 1;
                                }
                                else if (xm.Contains("材料"))
                                {
                                    dt.Rows[i]["FF"] = 2;
                                }
                                else if (xm.Contains("机械"))
                                {
                                    dt.Rows[i]["FF"] = 3;
                                }
                                else if (xm.Contains("其他类别"))
                                {
                                    dt.Rows[i]["FF"] = 11;
                                }
                                else if (dt.Rows[i]["FF"].ToString() == "-1")
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }

                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                if (SavetableStr == "PingBiao_TB_ZongChengBFWFMX" || SavetableStr == "PingBiao_ZB_ZongChengBFWFMX")
                {

                    int indexOfXMBM = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "项目名称")
                        {
                            indexOfXMBM = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    // The number column is found by exact caption 序号 and read as F{Col}.
                    int indexOfXH;
                    indexOfXH = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "序号")
                        {
                            indexOfXH = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "项目名称")
                        {
                            indexOfXMBM = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfXMBM > -1)
                    {
                        for (int i = 1; i < dt.Rows.Count; i++)
                        {
                            string xm = dt.Rows[i]["F" + indexOfXMBM.ToString()].ToString().Trim();
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString().Trim();
                            string xm1 = xm.Replace(" ", "");
                            xh = xh.Replace(" ", "");
                            // Both the name and the number must be non-blank after removing spaces
                            // for a row to get 1.
                            if (xm1.Length > 0 && xh.Length > 0)
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                // For these tables the codes come from the ListText and ListLb pairs through
                // checklist.
                if (SavetableStr == "PingBiao_TB_FeiYongWj" || SavetableStr == "PingBiao_Eval_GuiFeiProjectSet" ||
                    SavetableStr == "PingBiao_ZB_FeiYongWj" )
                {
                    int indexOfGCMC = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "项目名称")
                        {
                            indexOfGCMC = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfGCMC > -1)
                    {
                        checklist(dt, ListText, ListLb, indexOfGCMC);
                    }
                }

                if (SavetableStr == "PingBiao_ZB_CbrZyClMxZjxx" || SavetableStr == "PingBiao_ZB_CbrgyclMx" || SavetableStr == "PingBiao_TB_CbrZyClMxZjxx" || SavetableStr == "PingBiao_TB_CbrgyclMx")
                {
                    int indexOfXH = -1;
                    this.HeaderTbl.RowFilter = "";
                    // These searches start at the view's second entry, so the first header row in
                    // the view is never matched.
                    for (int i = 1; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "序号")
                        {
                            indexOfXH = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    int indexOfXMMC = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 1; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "名称、规格、型号")
                        {
                            indexOfXMMC = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfXH > -1)
                    {
                        // A row needs both a number and a 名称、规格、型号 value, spaces ignored, to get
                        // 1.
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString().Replace(" ", "");
                            string xmmc = dt.Rows[i]["F" + indexOfXMMC.ToString()].ToString().Replace(" ", "");
    
                            if (!string.IsNullOrEmpty(xh) && !string.IsNullOrEmpty(xmmc))
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }

                        }
                    }
                }
                // Starts a new if/else-if chain; for PingBiao_ZB_JiaGongCL it runs after the 材料
                // branch above and, where the exact 材料名称 column exists, replaces its 0 codes with
                // 1.
                if (SavetableStr == "PingBiao_ZB_JiaGongCL")
                {
                    int indexOfXMBM = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "材料名称")
                        {
                            indexOfXMBM = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfXMBM > -1)
                    {
                        for (int i = 1; i < dt.Rows.Count;  i++)
                        {
                            if (!string.IsNullOrEmpty(dt.Rows[i]["F" + indexOfXMBM.ToString()].ToString().Replace(" ", "")))
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }

                    }
                }
                else if (SavetableStr == "PingBiao_TB_FywjMx")
                {
                    // Both columns must be mapped (> 0); keyword tests then run in order, first
                    // hit winning, and unmatched or empty names get -1.
                    int indexOfXMMC = this.GetColIndex("汇总内容", dt);
                    int indexOfXH = this.GetColIndex("序号", dt);
                    if (indexOfXMMC > 0 && indexOfXH > 0)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xmmc = dt.Rows[i]["F" + indexOfXMMC.ToString()].ToString();
                            if (xmmc != "")
                            {
                                if (xmmc.Contains("分类分项工程"))
                                {
                                    dt.Rows[i]["FF"] = "1";
                                }
                                else if (xmmc.Contains("建筑工程"))
                                {
                                    dt.Rows[i]["FF"] = "1.1";
                                }
                                else if (xmmc.Contains("安装工程工程"))
                                {
                                    dt.Rows[i]["FF"] = "1.2";
                                }
                                else if (xmmc.Contains("措施项目"))
                                {
                                    dt.Rows[i]["FF"] = "2";
                                }
                                else if (xmmc.Contains("其他项目费"))
                                {
                                    dt.Rows[i]["FF"] = "3";
                                }
                                else if (xmmc.Contains("零星工作项目"))
                                {
                                    dt.Rows[i]["FF"] = "4";
                                }
                                else if (xmmc.Contains("税金"))
                                {
                                    dt.Rows[i]["FF"] = "5";
                                }
                                else if (xmmc.Contains("工程造价"))
                                {
                                    dt.Rows[i]["FF"] = "6";
                                }
                                else if (xmmc.Contains("其他费用（在工程造价内）"))
                                {
                                    dt.Rows[i]["FF"] = "7";
                                }
                                else if (xmmc.Contains("其他费用（不在工程造价内）"))
                                {
                                    dt.Rows[i]["FF"] = "8";
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_TB_FbrgyclMx" || SavetableStr == "PingBiao_TB_Resource" || SavetableStr == "PingBiao_ZB_JiaGongCL")
                {
                    // Same rule as the earlier 材料 branch but starting from row 0; for
                    // PingBiao_TB_FbrgyclMx and PingBiao_TB_Resource it reruns after that branch
                    // with the same result on rows 1 and up.
                    int indexOfXMBM = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString() == "材料名称" || this.HeaderTbl[i]["CellName"].ToString().Contains("材料"))
                        {
                            indexOfXMBM = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfXMBM > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xm = dt.Rows[i]["F" + indexOfXMBM.ToString()].ToString().Replace(" ", "");
                            string xh = "";
                            if (indexOfXMBM > 0)
                            {
                                xh = dt.Rows[i]["F" + (indexOfXMBM - 1).ToString()].ToString().Replace(" ", "");
                            }
                            if (!string.IsNullOrEmpty(xm) && !string.IsNullOrEmpty(xh))
                            {
                                if (xm.Contains("合计"))
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = 0;
                                }
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_ZB_ZbgyclMx" || SavetableStr == "PingBiao_TB_ZyclsbMx")
                {
                    int indexOfXMBM = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString().Contains("序号"))
                        {
                            indexOfXMBM = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (indexOfXMBM > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xm = dt.Rows[i]["F" + indexOfXMBM.ToString()].ToString().Replace(" ", "");
                            // The number column is joined with the column to its left when that
                            // one is F1 or later, so a row with text in either and no 合计 gets 1.
                            if (indexOfXMBM-1 >0)
                            {
                                xm = dt.Rows[i]["F" + (indexOfXMBM - 1).ToString()].ToString().Replace(" ", "")+xm;
                            }
                            if (!string.IsNullOrEmpty(xm) && !xm.Contains("合计"))
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }

                    }
                }
                if (SavetableStr == "PingBiao_TB_QingDanItemDEZJ")
                {
                    int colIndex = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString().Contains("定额编号"))
                        {
                            colIndex = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    int colIndex2 = -1;
                    this.HeaderTbl.RowFilter = "";
                    for (int i = 0; i < this.HeaderTbl.Count; i++)
                    {
                        if (this.HeaderTbl[i]["CellName"].ToString().Contains("子目名称"))
                        {
                            colIndex2 = int.Parse(this.HeaderTbl[i]["Col"].ToString());
                            break;
                        }
                    }
                    if (colIndex > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string bm = dt.Rows[i]["F" + colIndex.ToString()].ToString().Replace(" ", "");
                            string mc = dt.Rows[i]["F" + colIndex2.ToString()].ToString().Replace(" ", "");
                            // Rows with a sub-item name other than the caption get 2 when they
                            // carry a quota number and 1 when the number is blank.
                            if (!string.IsNullOrEmpty(mc) && mc!="子目名称")
                            {
                                if (bm == "")
                                {
                                    dt.Rows[i]["FF"] = 1;
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = 2;
                                }
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
            }

            else if (this.ProjectType == "2")
            {
                if (SavetableStr == "PingBiao_ZB_QingDanItem_BiaoTi" || SavetableStr == "PingBiao_TB_QdFb")
                {
                    int indexOfZC = this.GetColIndex("章次", dt);
                    // For these ConvertContext DQInfo values the key column is found under 科目名称
                    // instead of 章次.
                    if (GalneNix.Bizlogic.ConvertContext.Instance.DQInfo == "13" || GalneNix.Bizlogic.ConvertContext.Instance.DQInfo == "97" || GalneNix.Bizlogic.ConvertContext.Instance.DQInfo == "30")
                    {
                        indexOfZC = this.GetColIndex("科目名称", dt);
                    }
                    if (indexOfZC > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string qdmc = dt.Rows[i]["F" + indexOfZC.ToString()].ToString();
                            // Codes here are letters, stored in the text column FF like the
                            // numeric ones. Example: 第100章合计 gives A, 暂估价合计 gives B, the same text
                            // with 减去 gives C, and a plain chapter line gives 0.
                            if (string.IsNullOrEmpty(qdmc))
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                            else if (qdmc.Contains("第") && qdmc.Contains("章") && qdmc.Contains("合计"))
                            {
                                dt.Rows[i]["FF"] = "A";
                            }
                            else if (qdmc.Contains("暂估价合计") && !qdmc.Contains("减去"))
                            {
                                dt.Rows[i]["FF"] = "B";
                            }
                            else if (qdmc.Contains("暂估价合计") && qdmc.Contains("减去"))
                            {
                                dt.Rows[i]["FF"] = "C";
                            }
                            else if (qdmc.Contains("计日工合计"))
                            {
                                dt.Rows[i]["FF"] = "D";
                            }
                            else if (qdmc.Contains("暂列金额"))
                            {
                                dt.Rows[i]["FF"] = "E";
                            }
                            else if (qdmc.Contains("投标报价"))
                            {
                                dt.Rows[i]["FF"] = "Z";
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = 0;
                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_ZB_QingDanItem" || SavetableStr == "PingBiao_TB_QingDanItem")
                {
                    if (whereStr == "Xmbm='tb1'")
                    {
                        int indexOfZMH = this.GetColIndex("子目号", dt);
                        int indexOfZMMC = this.GetColIndex("子目名称", dt);
                        string pqdbm = "";//父清单编码
                        string qdbm = "";
                        // Adds Parent_Qdbm to the bound table to hold each item's parent code; its
                        // name fails IsInteger, so it gets no grid column.
                        dt.Columns.Add("Parent_Qdbm");
                        if (indexOfZMH > -1 && indexOfZMMC > -1)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string zmh = dt.Rows[i]["F" + indexOfZMH.ToString()].ToString();
                                string zmmc = dt.Rows[i]["F" + indexOfZMMC.ToString()].ToString();
                                if (!string.IsNullOrEmpty(zmh))
                                {
                                    if (!zmh.Contains("合计") && zmh != "子目号")
                                    {

                                        // Walks rows keeping two running codes taken from F1: a
                                        // row with 子目号 but no name is a heading (0) and sets qdbm;
                                        // a plain item (1) takes qdbm as parent and becomes pqdbm;
                                        // a 子目号 starting with - is a sub-item (2) under pqdbm.
                                        // Example: heading 101, item 101-1, sub-item -a give
                                        // parents 101's F1 and 101-1's F1.
                                        if (string.IsNullOrEmpty(zmmc))
                                        {
                                            dt.Rows[i]["FF"] = 0;
                                            qdbm = dt.Rows[i]["F1"].ToString();
                                        }
                                        else if (zmh.Substring(0, 1) == "-")
                                        {
                                            dt.Rows[i]["FF"] = 2;
                                            dt.Rows[i]["Parent_Qdbm"] = pqdbm;
                                        }
                                        else
                                        {
                                            dt.Rows[i]["FF"] = 1;
                                            pqdbm = dt.Rows[i]["F1"].ToString();
                                            dt.Rows[i]["Parent_Qdbm"] = qdbm; ;
                                        }
                                    }

                                    else
                                    {
                                        dt.Rows[i]["FF"] = -1;
                                    }
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                            }
                        }
                    }
                    else if (whereStr == "Xmbm='ZY'")
                    {
                        // Rows need both a number and a specialty name; totals and the repeated 序号
                        // caption are -1.
                        int indexOfzyIndex = this.GetColIndex("序号", dt);
                        int indexOfzyMC = this.GetColIndex("专业工程名称", dt);
                        if (indexOfzyIndex > -1 && indexOfzyMC > -1)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string xh = dt.Rows[i]["F" + indexOfzyIndex.ToString()].ToString();
                                string zymc = dt.Rows[i]["F" + indexOfzyMC.ToString()].ToString();
                                if (xh.Contains("合计"))
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                                else if (xh == "序号")
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                                else if (!string.IsNullOrEmpty(xh) && !string.IsNullOrEmpty(zymc))
                                {
                                    dt.Rows[i]["FF"] = 1;
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_ZB_JiRiGMX" || SavetableStr == "PingBiao_TB_JiRiGMX")
                {
                    int indexOfBH = this.GetColIndex("编号", dt);
                    int indexOfZMMC = this.GetColIndex("子目名称", dt);
                    if (indexOfBH > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string bh = dt.Rows[i]["F" + indexOfBH.ToString()].ToString();
                            string zmmc = dt.Rows[i]["F" + indexOfZMMC.ToString()].ToString();
                            // The code comes from the table's title, tested in order: 劳务 gives 1,
                            // 材料 2, 机械 3, for rows with both 编号 and 子目名称.
                            if (TableName.Contains("劳务") && !string.IsNullOrEmpty(bh) && !string.IsNullOrEmpty(zmmc))
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else if (TableName.Contains("材料") && !string.IsNullOrEmpty(bh) && !string.IsNullOrEmpty(zmmc))
                            {
                                dt.Rows[i]["FF"] = 2;
                            }
                            else if (TableName.Contains("机械") && !string.IsNullOrEmpty(bh) && !string.IsNullOrEmpty(zmmc))
                            {
                                dt.Rows[i]["FF"] = 3;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }

                    }
                }
                else if (SavetableStr == "PingBiao_ZB_JiaGongCL" || SavetableStr == "PingBiao_TB_FbrgyclMx")
                {
                    // Any row with a material name gets 1.
                    int indexOfJGCLBH = this.GetColIndex("材料名称", dt);
                    if (indexOfJGCLBH > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(dt.Rows[i]["F" + indexOfJGCLBH.ToString()].ToString()))
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_ZB_ZhuanYeGCZGJ" || SavetableStr == "PingBiao_TB_ZhuanYeGCZGJMX")
                {
                    // Any row with a sub-item name gets 1.
                    int index = this.GetColIndex("子目名称", dt);
                    if (index > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            if (!string.IsNullOrEmpty(dt.Rows[i]["F" + index.ToString()].ToString()))
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_ZB_RcjhzMx" || SavetableStr == "PingBiao_TB_RcjhzMx")
                {
                    // The Where filter of the table selects which rule applies to the resource
                    // summary.
                    if (whereStr == "Pblb='CL'")
                    {
                        int indexOfMC = this.GetColIndex("名称", dt);
                        if (indexOfMC > -1)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                if (!string.IsNullOrEmpty(dt.Rows[i]["F" + indexOfMC.ToString()].ToString()))
                                {
                                    dt.Rows[i]["FF"] = 2;
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                            }
                        }

                    }
                    else if (whereStr == "Pblb='RCJ'")
                    {
                        int indexOfMC = this.GetColIndex("名称", dt);
                        int indexOfDW = this.GetColIndex("单位", dt);
                        if (indexOfMC > -1 && indexOfDW > -1)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                string mc = dt.Rows[i]["F" + indexOfMC.ToString()].ToString();
                                string dw = dt.Rows[i]["F" + indexOfDW.ToString()].ToString();

                                if (!string.IsNullOrEmpty(mc) && !string.IsNullOrEmpty(dw))
                                {
                                    // The unit decides first (工日 gives 1, 台班 gives 3), then the
                                    // name (砼 or 混凝土 gives 4, 设备暂估价 gives 5), and every other
                                    // named row with a unit gets 2.
                                    if (dw.Contains("工日"))
                                    {
                                        dt.Rows[i]["FF"] = 1;
                                    }
                                    else if (dw.Contains("台班"))
                                    {
                                        dt.Rows[i]["FF"] = 3;
                                    }
                                    else if (mc.Contains("砼") || mc.Contains("混凝土"))
                                    {
                                        dt.Rows[i]["FF"] = 4;
                                    }
                                    else if (mc.Contains("设备暂估价"))
                                    {
                                        dt.Rows[i]["FF"] = 5;
                                    }
                                    else
                                    {
                                        dt.Rows[i]["FF"] = 2;
                                    }
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                            }
                        }

                    }
                    else if (whereStr == "Pblb='GC'")
                    {
                        int indexOfMC = this.GetColIndex("名称", dt);
                        if (indexOfMC > -1)
                        {
                            for (int i = 0; i < dt.Rows.Count; i++)
                            {
                                if (!string.IsNullOrEmpty(dt.Rows[i]["F" + indexOfMC.ToString()].ToString()))
                                {
                                    dt.Rows[i]["FF"] = 5;
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = -1;
                                }
                            }
                        }
                    }
                }
            }
            else if (this.ProjectType == "3")
            {
                if (SavetableStr == "PingBiao_TB_FywjMx")
                {
                    int indexOfXH = this.GetColIndex("序号", dt);
                    int indexOfXMMC = this.GetColIndex("工程项目名称", dt);
                    if (indexOfXH > -1 && indexOfXMMC > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString();
                            string xmmc = dt.Rows[i]["F" + indexOfXMMC.ToString()].ToString();
                            // Numbered rows: first keyword hit wins, with 建筑工程 and 安装工程 stored as
                            // 1.1 and 1.2 and unknown names as 8; among unnumbered rows only 合计
                            // counts, as 6.
                            if (xh != "" && xmmc != "")
                            {
                                if (xmmc.Contains("分类分项"))
                                {
                                    dt.Rows[i]["FF"] = 1;
                                }
                                else if (xmmc.Contains("措施"))
                                {
                                    dt.Rows[i]["FF"] = 2;
                                }
                                else if (xmmc.Contains("其他"))
                                {
                                    dt.Rows[i]["FF"] = 3;
                                }
                                else if (xmmc.Contains("零星"))
                                {
                                    dt.Rows[i]["FF"] = 4;
                                }
                                else if (xmmc.Contains("税金"))
                                {
                                    dt.Rows[i]["FF"] = 5;
                                }
                                else if (xmmc.Contains("合计"))
                                {
                                    dt.Rows[i]["FF"] = 6;
                                }
                                else if (xmmc.Contains("建筑工程"))
                                {
                                    dt.Rows[i]["FF"] = 1.1;
                                }
                                else if (xmmc.Contains("安装工程"))
                                {
                                    dt.Rows[i]["FF"] = 1.2;
                                }
                                else
                                {
                                    dt.Rows[i]["FF"] = 8;
                                }
                            }
                            else if (xmmc.Contains("合计"))
                            {
                                dt.Rows[i]["FF"] = 6;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_TB_QingDanItem" || SavetableStr == "PingBiao_TB_QingDanItemDEZJ" || SavetableStr == "PingBiao_TB_Csxm1Mx"
                    || SavetableStr == "PingBiao_TB_OtherItem" || SavetableStr == "PingBiao_TB_GCDJHZ" ||
                    SavetableStr == "PingBiao_ZB_QingDanItem" || SavetableStr == "PingBiao_ZB_MeasureItem" || SavetableStr == "PingBiao_ZB_OtherItem" ||
                    SavetableStr == "PingBiao_ZB_ZbgyssMx" || SavetableStr == "PingBiao_TB_ZbgyssMx")
                {
                    // Shared rule for many tables: a number and a name present, and the name not
                    // the caption 项目名称, gives 1.
                    int indexOfXH = this.GetColIndex("序号", dt);
                    int indexOfGCMC = this.GetColIndex("项目名称", dt);
                    if (indexOfXH > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString();
                            string mc = dt.Rows[i]["F" + indexOfGCMC.ToString()].ToString();
                            if (!string.IsNullOrEmpty(xh) && !string.IsNullOrEmpty(mc) && mc != "项目名称")
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }

                else if (SavetableStr == "PingBiao_TB_LxgzMx" || SavetableStr == "PingBiao_ZB_LxgzMx")
                {
                    int indexOfXH = this.GetColIndex("序号", dt);
                    int indexOfMC = this.GetColIndex("名称", dt);
                    // LB carries the current category down the rows: headings 人工, 材料 or 施工机械 set
                    // it and get 7, 8 or 9, numbered items take it, and unnumbered subtotal rows
                    // get 4, 5 or 6. Example: 人工, 1 普工, 人工小计, 材料, 1 水泥 yield 7, 1, 4, 8, 2.
                    int LB = 1;
                    if (indexOfXH > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString();
                            string mc = dt.Rows[i]["F" + indexOfMC.ToString()].ToString();
                            if (mc == "人工")
                            {
                                LB = 1;
                                dt.Rows[i]["FF"] = 7;
                            }
                            else if (mc == "材料")
                            {
                                LB = 2;
                                dt.Rows[i]["FF"] = 8;
                            }
                            else if (mc == "施工机械" || mc == "机械")
                            {
                                LB = 3;
                                dt.Rows[i]["FF"] = 9;
                            }
                            else if (!string.IsNullOrEmpty(xh) && !string.IsNullOrEmpty(mc))
                            {
                                dt.Rows[i]["FF"] = LB;
                            }
                            else if (string.IsNullOrEmpty(xh) && mc.Contains("人工小计"))
                            {
                                dt.Rows[i]["FF"] = 4;
                            }
                            else if (string.IsNullOrEmpty(xh) && mc.Contains("材料小计"))
                            {
                                dt.Rows[i]["FF"] = 5;
                            }
                            else if (string.IsNullOrEmpty(xh) && (mc.Contains("施工机械小计") || mc.Contains("机械小计")))
                            {
                                dt.Rows[i]["FF"] = 6;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_TB_Gcslbmx")
                {
                    int indexOfXH = GetColIndex("序号", dt);
                    int indexOfZMMC = GetColIndex("工程类别", dt);
                    if (indexOfXH > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString();
                            string zmmc = dt.Rows[i]["F" + indexOfZMMC.ToString()].ToString();
                            // Rows with a category other than the caption 取费基础 and a number other
                            // than 序号 get 0.
                            if (zmmc.Length > 0 && xh != "序号" && zmmc != "取费基础")
                            {
                                dt.Rows[i]["FF"] = 0;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;

                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_TB_RcjhzMx")
                {
                    int indexOfXH = GetColIndex("序号", dt);
                    int indexOfZMMC = GetColIndex("材料名称", dt);
                    if (indexOfXH > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString();
                            string zmmc = dt.Rows[i]["F" + indexOfZMMC.ToString()].ToString();
                            // Numbered rows with a material name, except the 序号 caption row, get
                            // 0.
                            if (xh.Length > 0 && zmmc.Length > 0 && xh != "序号")
                            {
                                dt.Rows[i]["FF"] = 0;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;

                            }
                        }
                    }
                }
                else if (SavetableStr == "PingBiao_TB_SCHNTPHBCLF" || SavetableStr == "PingBiao_TB_ZbgyclMx" || 
                    SavetableStr == "PingBiao_TB_Zxcgzyclysjghz" || SavetableStr == "PingBiao_ZB_Sgjxtsfhz" || 
                    SavetableStr == "PingBiao_TB_Sgjxtsfhz" || SavetableStr=="PingBiao_TB_GCDJJS" ||
                    SavetableStr == "PingBiao_ZB_ZbgyclMx" || SavetableStr == "PingBiao_ZB_JiaGongCL"|| SavetableStr == "PingBiao_TB_FbrgyclMx")
                {
                    int indexOfXH = GetColIndex("序号", dt);
                    int indexOfMC = GetColIndex("材料名称", dt);
                    if (indexOfXH > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString();
                            string mc = dt.Rows[i]["F" + indexOfMC.ToString()].ToString();
                            bool isTrue = true;
                            // Dots are removed before the decimal check, so 1.2 becomes 12 and
                            // passes, while 一 or an empty cell throws and the row gets -1; the
                            // stripped xh is also what the empty test then sees.
                            try
                            {
                                xh = xh.Replace(".", "");

                                Convert.ToDecimal(xh);
                            }
                            catch
                            {
                                isTrue = false;
                            }
                            if (!string.IsNullOrEmpty(xh) && !string.IsNullOrEmpty(mc) && isTrue)
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }


                else if (SavetableStr == "PingBiao_ZB_ZbgySbMx")
                {
                    int indexOfXH = GetColIndex("序号", dt);
                    int indexOfZMMC = GetColIndex("机械名称", dt);
                    if (indexOfXH > -1)
                    {
                        for (int i = 0; i < dt.Rows.Count; i++)
                        {
                            string xh = dt.Rows[i]["F" + indexOfXH.ToString()].ToString();
                            string zmmc = dt.Rows[i]["F" + indexOfZMMC.ToString()].ToString();
                            // Same decimal check as above, with the name taken from the 机械名称
                            // column.
                            bool isTrue = true;
                            try
                            {
                                xh = xh.Replace(".", "");

                                Convert.ToDecimal(xh);
                            }
                            catch
                            {
                                isTrue = false;
                            }
                            if (!string.IsNullOrEmpty(xh) && !string.IsNullOrEmpty(zmmc) && isTrue)
                            {
                                dt.Rows[i]["FF"] = 1;
                            }
                            else
                            {
                                dt.Rows[i]["FF"] = -1;
                            }
                        }
                    }
                }
            }
            // Whatever a branch wrote, the mapping row never carries a row-type code; this relies
            // on row 0 existing, which FillData's inserted mapping row guarantees.
            dt.Rows[0]["FF"] = "";
        }
		/// <summary>
		/// Classifies rows 1 and up by keywords in column F{j}: every ListText entry found in the
		/// space-free name sets FF to the ListLb code at the same position, so the last hit wins; a
		/// name with no hit gets 1, and an empty name gets -1. Example: ListText 税金,规费 with ListLb
		/// 5,4 turns 规费合计 into 4.
		/// </summary>
		protected virtual void checklist (System.Data.DataTable dt, string ListText, string ListLb, int j) {
			for (int i = 1; i < dt.Rows.Count; i++) {
				string gcmc = dt.Rows[i]["F" + j.ToString()].ToString().Replace(" ", "");
				if (gcmc.Length > 0) {
					string[] kvstr = ListText.Split(',');
					string[] lbnumstr = ListLb.Split(',');
					for (int ik = 0; ik < kvstr.Length; ik++) {
						string valuestr = kvstr[ik];
						if (gcmc.Contains(valuestr)) {
							dt.Rows[i]["FF"] = lbnumstr[ik];
						}
					}
					// DBNull and empty both read as ""; a code left from an earlier CheckData run
					// also stops this fallback.
					if (dt.Rows[i]["FF"].ToString() == "") {
						dt.Rows[i]["FF"] = 1;
					}
				}
				else {
					dt.Rows[i]["FF"] = -1;
				}
			}
		}

		/// <summary>
		/// 根据列描述（表头内容）字段名称获取转换表的下标值
		/// </summary>
		/// <param name="ColHeadName">列描述（表头内容）</param>
		/// <param name="dt">excel实际内容</param>
		/// <returns>对应转换表下标值</returns>
		public virtual int GetColIndex (string ColHeadName, System.Data.DataTable dt) {
			// Two steps: find the Col of the last header, any row with ShowLength > 0 in the
			// view's current sort, whose trimmed name contains ColHeadName; then find the last
			// sheet column whose mapping-row value equals that Col. Returns that position plus
			// one, matching names F1, F2 and so on; 0 means not found or unmapped. Example: 序号 has
			// Col 3 and the mapping row holds 3 at position 1, so 2 comes back and callers read
			// F2.
			this.HeaderTbl.RowFilter = "ShowLength>0";
			int orderCol = 0;
			int fix = 0;
			foreach (System.Data.DataRowView drv in this.HeaderTbl) {
				if (drv["CellName"].ToString().Trim().Contains(ColHeadName)) {
					orderCol = int.Parse(drv["Col"].ToString());
				}
			}
			for (int i = 0; i < dt.Columns.Count; i++) {
				// An orderCol of 0 means no header matched, so it is excluded and unmapped (0)
				// mapping cells are never returned.
				if (dt.Rows[0][i].ToString() == orderCol.ToString() && orderCol != 0) {
					fix = i + 1;
				}
			}
			return fix;
		}
		#endregion
		/// <summary>
		/// When true, btnImport_Click skips the result message box; the summary is still left in
		/// ImportInfo.
		/// </summary>
		public bool IsBatchImport { get; set; }
		/// <summary>
		/// Result summary set by btnImport_Click, for callers of a batch run to read.
		/// </summary>
		public string ImportInfo { get; set; }
		/// <summary>
		/// In grid mode calls ClearDataxm or ClearData for the target table and then imports the
		/// bound table, mapping row included, through ImportTable; otherwise imports the PDF. It
		/// then builds ImportInfo, shows it unless IsBatchImport is set, and sets DialogResult.OK,
		/// which closes the dialog and makes ImportExcel return true.
		/// </summary>
		public virtual void btnImport_Click (object sender, EventArgs e) {
			int Count = 0;
			string ErrInfo = "";
			int ImportErr = 0;
			string SavetableStr = "";
			string guid = "";
			string checkInfo = this.tableInfo[0]["Check"].ToString();
			if (this.ShowType == "2")
			{
				// The grid's source is the same table FillData built and CheckData classified.
				System.Data.DataTable dt = this.dataGridView1.DataSource as System.Data.DataTable;
				SavetableStr = this.tableInfo[0]["SaveDateTable"].ToString();
				string whereStr = this.tableInfo[0]["where"].ToString();
				if (!string.IsNullOrEmpty(SavetableStr))
				{
					// An empty unit number selects the by-name clear; a null value does not
					// compare equal to the empty string, so it takes the by-number call.
					if (this.DanWeiGCNo == "")
					{
						GalneNix.Bizlogic.ConvertContext.Instance.ClearDataxm(SavetableStr, this.DanWeiGCName, whereStr);
					}
					else
					{
						GalneNix.Bizlogic.ConvertContext.Instance.ClearData(SavetableStr, this.DanWeiGCNo, whereStr);
					}

				}
				// HeaderTbl.Table is the underlying table, so the RowFilter values set on the view
				// earlier do not limit what ImportTable receives.
				Count = GalneNix.Bizlogic.ConvertContext.Instance.ImportTable
					(dt, this.HeaderTbl.Table, SavetableStr, GalneNix.Bizlogic.ConvertContext.Instance.BiaoDuanGuid, GalneNix.Bizlogic.ConvertContext.Instance.DanWeiGuid, DanWeiGCNo, DanWeiGCName, out ErrInfo, out ImportErr);
			}
			else
			{
				SavetableStr = this.tableInfo[0]["SaveDateTable"].ToString();
				guid = this.tableInfo[0]["TableGuid"].ToString();
				// The PDF call reports no format-mismatch count, so ImportErr stays 0 and the
				// warning below never appears for it.
				Count = GalneNix.Bizlogic.ConvertContext.Instance.ImportPDF
					(this.PDFPath, SavetableStr, guid, GalneNix.Bizlogic.ConvertContext.Instance.BiaoDuanGuid, GalneNix.Bizlogic.ConvertContext.Instance.DanWeiGuid, DanWeiGCNo, DanWeiGCName, out ErrInfo);
            }
            // A nonzero mismatch count shows a warning first; the summary message still follows.
            if (ImportErr > 0) {
                ZaldaLio.Common.MsgBox.ShowInformation("表格格式与规定报表格式不一致，请确认是否选择正确的表格进行导入！");
			}
			// An empty ErrInfo means success; otherwise the count is reported together with the
			// error text.
			if (string.IsNullOrEmpty(ErrInfo))
			{
				this.ImportInfo = "成功导入" + Count.ToString() + "条数据！";
			}
			else
			{
				this.ImportInfo = "导入" + Count.ToString() + "条数据！但出错:" + ErrInfo;
			}
			if (!this.IsBatchImport)
			{
				ZaldaLio.Common.MsgBox.ShowInformation(this.ImportInfo);
			}
			// Closes the modal dialog with OK, the only outcome ImportExcel treats as an import.
			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// These three Paint handlers have empty bodies, so the panels paint with their base
		/// behaviour.
		/// </summary>
		public virtual void panel1_Paint (object sender, PaintEventArgs e) {

		}

		public virtual void panHeader_Paint (object sender, PaintEventArgs e) {

		}

		public virtual void panBottom_Paint (object sender, PaintEventArgs e) {

		}

		/// <summary>
		/// Re-reads the sheet currently selected in comboBox1 and rebuilds the grid as InitForm
		/// does, but without resetting allwidth, deciding ShowType again or attaching the DataError
		/// handler.
		/// </summary>
		public virtual void btnReload_Click (object sender, EventArgs e) {
			FillData();
			#region 装载表头

			// Old columns have to go before the rebuild, or the dropdown and F columns would
			// appear twice.
			this.dataGridView1.Columns.Clear();

			DataGridViewComboBoxColumn dc = new DataGridViewComboBoxColumn();

			System.Data.DataTable dt1 = new System.Data.DataTable();
			dt1.Columns.Add("Key");
			dt1.Columns.Add("Value");
			string[] kvstr = this.tableInfo[0]["ListText"].ToString().Split(',');
			string[] lbnumstr = this.tableInfo[0]["ListLb"].ToString().Split(',');
			for (int i = 0; i < kvstr.Length; i++)
			{
				System.Data.DataRow kr = dt1.NewRow();
				kr["Key"] = lbnumstr[i];
				kr["Value"] = kvstr[i];
				dt1.Rows.Add(kr);
			}
			dc.DataPropertyName = "FF";
			dc.DisplayMember = "Value";
			dc.ValueMember = "Key";
			dc.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
			dc.Resizable = DataGridViewTriState.True;
			dc.SortMode = DataGridViewColumnSortMode.Automatic;
			dc.DisplayStyleForCurrentCellOnly = true;
			dc.DataSource = dt1;
			dc.Width = 120;
			dc.ReadOnly = false;
			this.cbowith = dc.Width;
			// allwidth is not reset here, so each reload adds another 120 to it.
			this.allwidth += dc.Width;
			this.dataGridView1.Columns.Add(dc);
			foreach (DataColumn cl in (this.dataGridView1.DataSource as System.Data.DataTable).Columns)
			{
                if (IsInteger(cl.ColumnName.ToString().Substring(1)))
                {
                    DataGridViewTextBoxColumn dt = new DataGridViewTextBoxColumn();
                    
                    dt.HeaderText = cl.ColumnName.ToString();
                    dt.DataPropertyName = cl.ColumnName.ToString();
                    dt.ReadOnly = true;
                    dt.DefaultCellStyle.WrapMode = DataGridViewTriState.True;
                    dt.DefaultCellStyle.SelectionBackColor = Color.FromArgb(255, 255, 192);
                    dt.DefaultCellStyle.SelectionForeColor = Color.Black;
                    this.dataGridView1.Columns.Add(dt);
                }
            }
			this.dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;

			this.HeaderTbl.RowFilter = "Row=2 and ShowLength >0";
			System.Data.DataTable dtrow2 = new System.Data.DataTable(); ;
			if (this.HeaderTbl.Count > 0)
			{
				dtrow2 = this.HeaderTbl.ToTable();
			}
			this.HeaderTbl.RowFilter = "Row=1 and ShowLength >0";
			this.HeaderTbl.Sort = "CellOrderNum"; //排序字段
			System.Data.DataTable others = this.HeaderTbl.ToTable();
			System.Data.DataRow dr = others.NewRow();
			dr["CellName"] = "无效行";
			dr["Col"] = 0;
			others.Rows.InsertAt(dr, 0);
			DataView dcrow2;
			dcrow2 = others.DefaultView;
			for (int i = 0; i < dtrow2.Rows.Count; i++)
			{
				int orderCol = System.Convert.ToInt32(dtrow2.Rows[i]["Col"]);
				int OrderColSpan = System.Convert.ToInt32(dtrow2.Rows[i]["Colspan"]);
				string ReColName = dtrow2.Rows[i]["CellName"].ToString();
				// Col < start + span is the same integer range as the Col <= start + span - 1 used
				// in InitForm: Col 5 with span 2 covers 5 and 6 either way.
				dcrow2.RowFilter = "Col>=" + orderCol.ToString() +
					" and Col<" + (orderCol + OrderColSpan).ToString();
				foreach (System.Data.DataRowView dvr in dcrow2)
				{
					dvr["CellName"] = ReColName + '|' + dvr["CellName"]?.ToString();
				}
			}
			dcrow2.RowFilter = "";
			others = dcrow2.ToTable();
			// FillData inserted a fresh mapping row, so it has to be turned into the read-only
			// cell and header dropdowns again.
			this.dataGridView1.Rows[0].Cells[0].Value = "";
			this.dataGridView1.Rows[0].Cells[0] = new DataGridViewTextBoxCell();
			this.dataGridView1.Rows[0].Cells[0].ReadOnly = true;
			for (int Colindex = 1; Colindex < this.dataGridView1.Columns.Count; Colindex++)
			{
				DataGridViewComboBoxCell cb = new DataGridViewComboBoxCell();
				cb.DisplayStyle = System.Windows.Forms.DataGridViewComboBoxDisplayStyle.ComboBox;
				cb.DisplayStyleForCurrentCellOnly = true;
				cb.DataSource = others;
				cb.DisplayMember = "CellName"; //对DataGridView控件显示的集合数据指定名称，也就是列名
				cb.ValueMember = "Col"; //对值成员指定名称
				DataGridViewCellStyle cs = new DataGridViewCellStyle();
				cs.Font = new System.Drawing.Font("宋体", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
				cb.Style.ApplyStyle(cs);
				cb.DropDownWidth = 200;
				this.dataGridView1.Rows[0].Cells[Colindex] = cb;
				this.dataGridView1.Rows[0].Cells[Colindex].ReadOnly = false;
			}
			// Reclassifies the freshly read sheet with the new mapping row before counting.
			CheckData(this.dataGridView1.DataSource as System.Data.DataTable);
			ShowCalcInfo();
			#endregion
			dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCellsExceptHeaders;
		}

		/// <summary>
		/// Recounts the rows and recolours the header cells after a cell's value is validated.
		/// </summary>
		public virtual void epDataGridView1_CellValidated (object sender, DataGridViewCellEventArgs e) {
			ShowCalcInfo();
		}

		/// <summary>
		/// Scroll and Paint handlers are wired in the designer, and their bodies do nothing.
		/// </summary>
		private void dataGridView1_Scroll (object sender, ScrollEventArgs e) {

		}

		private void dataGridView1_Paint (object sender, PaintEventArgs e) {

		}

		/// <summary>
		/// Recolours the edited row and, when the mapping row changed, reclassifies everything,
		/// since GetColIndex reads that row. An edit outside column 0, or any type other than -1,
		/// turns the row white. CheckData rewrites FF for the rows its branch covers, so manual
		/// type choices on those rows are replaced after a mapping change.
		/// </summary>
		private void dataGridView1_CellValueChanged (object sender, DataGridViewCellEventArgs e) {
			// Column 0 is the FF dropdown, and -1 is the code that marks an invalid row.
			if (e.ColumnIndex == 0 && this.dataGridView1.Rows [e.RowIndex].Cells[0].Value.ToString() == "-1")
			{
				this.dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.Pink;
			}
			else
			{
				this.dataGridView1.Rows[e.RowIndex].DefaultCellStyle.BackColor = Color.White;
			}
			// Row 0 is the mapping row; a value of 0 means the column was set to 无效行, so its cells
			// turn pink.
			if (e.RowIndex == 0 && this.dataGridView1.Rows [0].Cells[e.ColumnIndex].Value.ToString() == "0")
			{
                CheckData(dataGridView1.DataSource as System.Data.DataTable);
				ShowCalcInfo();
				this.dataGridView1.Columns[e.ColumnIndex].DefaultCellStyle.BackColor = Color.Pink;
			}
			else if (e.RowIndex == 0 && this.dataGridView1.Rows [0].Cells[e.ColumnIndex].Value.ToString() != "0")
			{
                CheckData(dataGridView1.DataSource as System.Data.DataTable);
				ShowCalcInfo();
				this.dataGridView1.Columns[e.ColumnIndex].DefaultCellStyle.BackColor = Color.White;
			}
		}
	}
}
