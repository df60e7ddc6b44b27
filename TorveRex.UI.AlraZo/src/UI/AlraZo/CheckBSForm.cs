/*
 * Fills the check-result grid and runs the check, replacing the base form's behaviour only when
 * TBContext.QDHandAreaPath is set. ShowTable picks a column set and a WHERE filter from tp,
 * TableName and Title, then queries the given db and binds the rows to dgDataShow. Its QBHZ case
 * builds a Name/Value summary instead: AddRow writes counts into the shared table field.
 * CallQDCheck has two modes. With no hand-area path it copies a scratch database, imports the XML
 * files and runs a checker, with both importer and checker loaded from DLLs by reflection and
 * called in a fixed order on one open connection. Otherwise it hands the files to
 * ZtbQingBiaoProxy, and both modes report progress through the TBContext Fire* calls.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Alvorio.CtlSkin;
using System.Data;
using System.Reflection;
using System.IO;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Alvorio.Data;
using Alvorio;
using TorveRex.Bizlogic;

namespace TorveRex.UI.AlraZo
{
    [TorveRex.Bizlogic.TBUI("-101", true)]
    [ComVisibleAttribute(true)]
    public class CheckBSForm : TorveRex.UI.GenBiaoShu.CheckBSForm
    {
        /// <summary>
        /// Rebuilds dgDataShow for one result table. Values 0 and -1 of tp handle the summary and
        /// the error lists; 1 and 2 filter on the unit selected in cbxDWGC and add a fixed column
        /// set per TableName. Every path except the QBHZ summary ends at the shared query at the
        /// bottom, so a branch only needs to set strwhere and add columns. A TableName that no
        /// branch matches is still queried, with whatever filter its tp set, but it gets no
        /// columns.
        /// </summary>
        protected override void ShowTable(string Title, string TableName, int tp, Alvorio.Data.DB db)
        {

            // Without a hand-area path the base form's display is used unchanged, and nothing
            // below runs.
            if (string.IsNullOrEmpty(TBContext.QDHandAreaPath))
            {
                base.ShowTable(Title, TableName, tp, db);
                return;
            }
            // An empty table name leaves the grid exactly as it was, because this return comes
            // before the columns are cleared.
            if (string.IsNullOrEmpty(TableName))
            {
                return;
            }
            // Stays empty unless a branch sets it, in which case the final query returns every row
            // of the table.
            string strwhere = "";
            // Columns from the previously shown table are removed first, so the AddColumn calls
            // below start from an empty grid and don't stack up.
            dgDataShow.Columns.Clear();
            if (tp == 0 || tp == -1)
            {
                // AddRow writes into this field by column index, so both columns must exist before
                // the first AddRow call.
                table = new DataTable();
                table.Columns.Add("Name");
                table.Columns.Add("Value");

                if (TableName == "QBHZ")
                {
                    // If QD_BiaoDuan has no rows, the placeholder branch runs: every label gets a
                    // dash and none of the error counts are queried.
                    int count = db.ExecuteToInt("select count(1) from QD_BiaoDuan", null);
                    if (count == 0)
                    {
                        // XMType "1" gets six summary rows and "2" or "5" gets one. Any other
                        // value adds no rows, so the grid shows an empty Name/Value table.
                        if (TBContext.ProjectFileInfo.CurrentProject.XMType == "1")
                        {
                            AddRow("清单符合性检查错误：", "-");
                            AddRow("清单单价为零检查错误：", "-");
                            AddRow("措施项目符合性检查错误：", "-");
                            AddRow("其他项目符合性检查错误：", "-");
                            AddRow("取费检查错误：", "-");
                            AddRow("计算错误检查：", "-");

                        }
                        else if (TBContext.ProjectFileInfo.CurrentProject.XMType == "2" || TBContext.ProjectFileInfo.CurrentProject.XMType == "5")
                        {
                            AddRow("计算错误检查：", "-");
                        }
                    }
                    else
                    {
                        if (TBContext.ProjectFileInfo.CurrentProject.XMType == "1")
                        {
                            // Each count is kept in its own field (txtQDFHX and the others) as
                            // well as being shown as a row in the summary.
                            string sql1 = "select count(1) from QD_Eval_Errors where IsOK = '0' and ErrorCode='10'";
                            txtQDFHX = db.ExecuteToString(sql1, null);
                            AddRow("清单符合性检查错误：", txtQDFHX);

                            string sql2 = "select count(1) from QD_TB_QingDan WHERE Dj=0";
                            txtQDDJ = db.ExecuteToString(sql2, null);
                            AddRow("清单单价为零检查错误：", txtQDDJ);

                            string sql3 = "select count(1) from QD_Eval_Errors where IsOK = '0' and ErrorCode='11'";
                            txtCSXM = db.ExecuteToString(sql3, null);
                            AddRow("措施项目符合性检查错误：", txtCSXM);

                            string sql4 = "select count(1) from QD_Eval_Errors where IsOK = '0' and ErrorCode='12'";
                            txtQTXM = db.ExecuteToString(sql4, null);
                            AddRow("其他项目符合性检查错误：", txtQTXM);

                            // Two error codes are counted together here and four in the next
                            // query. They are the same code groups that ShowTable's detail filters
                            // for QD_Eval_Errors use further down.
                            string sql5 = "select count(1) from QD_Eval_Errors where IsOK = '0' and (ErrorCode='20' or ErrorCode='21')";
                            txtQF = db.ExecuteToString(sql5, null);
                            AddRow("取费检查错误：", txtQF);

                            string sql6 = "select count(1) from QD_Eval_Errors where IsOK = '0' and (ErrorCode='34' or ErrorCode='35' or ErrorCode='36' or ErrorCode='37')";
                            txtJS = db.ExecuteToString(sql6, null);
                            AddRow("清单错误检查：", txtJS);
                        }
                        else if (TBContext.ProjectFileInfo.CurrentProject.XMType == "2" || TBContext.ProjectFileInfo.CurrentProject.XMType == "5")
                        {
                            string sql6 = "select count(1) from QD_Eval_Errors where IsOK = '0' and (ErrorCode='34' or ErrorCode='35' or ErrorCode='36' or ErrorCode='37')";
                            txtJS = db.ExecuteToString(sql6, null);
                            AddRow("计算错误检查：", txtJS);
                        }
                    }
                    // The grid columns were cleared above and no AddColumn call describes this
                    // table, so auto-generation is what makes Name and Value appear. Returning
                    // here skips the shared query at the end.
                    dgDataShow.AutoGenerateColumns = true;
                    dgDataShow.DataSource = table;
                    return;
                }
                else if (TableName == "QD_Eval_Errors")
                {
                    // The Title text chooses the error codes. A title not listed leaves strwhere
                    // empty, which lists every row of QD_Eval_Errors whatever its IsOK value.
                    switch (Title)
                    {
                        case "清单符合性检查":
                            strwhere = " where IsOK = '0' and ErrorCode='10'";
                            break;
                        case "措施项目符合性检查":
                            strwhere = " where IsOK = '0' and ErrorCode='11'";
                            break;
                        case "其他项目符合性检查":
                            strwhere = " where IsOK = '0' and ErrorCode='12'";
                            break;
                        case "取费检查":
                            strwhere = " where IsOK = '0' and (ErrorCode='20' or ErrorCode='21')";
                            break;
                        case "计算错误检查":
                            strwhere = " where IsOK = '0' and (ErrorCode='34' or ErrorCode='35' or ErrorCode='36' or ErrorCode='37')";
                            break;
                        default:
                            break;
                    }

                    // QD_Eval_Errors and the QD_TB_QingDan list below are given this same
                    // eight-column set.
                    AddColumn(dgDataShow, "单位工程编号", "DanWeiGCNo", -2, "");
                    AddColumn(dgDataShow, "单位工程名称", "DanWeiGCName", -2, "");
                    AddColumn(dgDataShow, "清单项编码", "Bh", -2, "");
                    AddColumn(dgDataShow, "清单项名称", "Mc", -2, "");
                    AddColumn(dgDataShow, "错误描述", "Summary", -2, "");
                    AddColumn(dgDataShow, "错误类型", "ErrorCode", -2, "");
                    AddColumn(dgDataShow, "错误项", "StrError", -2, "");
                    AddColumn(dgDataShow, "正确项", "StrRight", -2, "");
                }
                else if (TableName == "QD_TB_QingDan")
                {
                    // Only this exact title adds the Dj=0 filter. Any other title lists every row
                    // of QD_TB_QingDan under the same columns as the error list.
                    if (Title.Equals("清单单价为零一览表"))
                    {
                        strwhere = " where Dj=0";
                    }
                    AddColumn(dgDataShow, "单位工程编号", "DanWeiGCNo", -2, "");
                    AddColumn(dgDataShow, "单位工程名称", "DanWeiGCName", -2, "");
                    AddColumn(dgDataShow, "清单项编码", "Bh", -2, "");
                    AddColumn(dgDataShow, "清单项名称", "Mc", -2, "");
                    AddColumn(dgDataShow, "错误描述", "Summary", -2, "");
                    AddColumn(dgDataShow, "错误类型", "ErrorCode", -2, "");
                    AddColumn(dgDataShow, "错误项", "StrError", -2, "");
                    AddColumn(dgDataShow, "正确项", "StrRight", -2, "");
                }

            }
            else if (tp == 1)
            {
                // Single quotes in the selected unit number are doubled so the value stays one SQL
                // string literal: A'1 becomes 'A''1'. Convert.ToString gives an empty string when
                // SelectedValue is null, so the filter then matches only rows whose DanWeiGcNo is
                // empty.
                strwhere = " where  DanWeiGcNo='" + Convert.ToString(cbxDWGC.SelectedValue).Replace("'", "''") + "'";
                if (TableName == "QD_ZB_QingDan")
                {
                    AddColumn(dgDataShow, "序号", "Row_id", 50);
                    AddColumn(dgDataShow, "清单编码", "Bh", 100);
                    AddColumn(dgDataShow, "项目名称", "Mc", 100);
                    AddColumn(dgDataShow, "项目特征", "Xmtz");
                    AddColumn(dgDataShow, "计量单位", "Dw", 60);
                    AddColumn(dgDataShow, "工程数量", "Sl", 100, "0.000");
                }
                else if (TableName == "QD_ZB_QiTaXm")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 100);
                    AddColumn(dgDataShow, "项目名称", "Mc");
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName", 100);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "计量单位", "DW", 100);
                    AddColumn(dgDataShow, "金额(元)", "Hj", 100);
                    AddColumn(dgDataShow, "备注", "Bz");
                }
                else if (TableName == "QD_ZB_ZanLieJe")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 100);
                    AddColumn(dgDataShow, "项目名称", "Mc");
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName", 100);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "计量单位", "Dw", 100);
                    AddColumn(dgDataShow, "暂定金额(元)", "Hj", 100);
                    AddColumn(dgDataShow, "备注", "Bz");
                }
                else if (TableName == "QD_ZB_CaiLiaoZg")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 100);
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName", 100);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "材料、名称、规格型号", "Mc", 200);
                    AddColumn(dgDataShow, "计量单位", "Dw", 100);
                    AddColumn(dgDataShow, "单价(元)", "Dj", 100);
                    AddColumn(dgDataShow, "备注", "Bz");
                }
                else if (TableName == "QD_ZB_ZhuanYeGczg")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 100);
                    AddColumn(dgDataShow, "工程名称", "Mc", 100);
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName", 100);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "工程内容", "Gcnr");
                    AddColumn(dgDataShow, "金额(元)", "Hj", 100);
                    AddColumn(dgDataShow, "备注", "Bz");
                }
                else if (TableName == "QD_ZB_JiRiGmx")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 100);
                    AddColumn(dgDataShow, "名称", "Mc");
                    AddColumn(dgDataShow, "单位", "Dw", 50);
                    AddColumn(dgDataShow, "暂定数量(确认)", "Sl", 100);
                    AddColumn(dgDataShow, "综合单价(确认)", "Dj", 100);
                    AddColumn(dgDataShow, "合价(确认)", "Hj", 100);
                }
                else if (TableName == "QD_ZB_ZongChengBfwf")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 50);
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName", 100);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "工程名称", "Mc", 100);
                    AddColumn(dgDataShow, "项目价值(元)", "Xmjz", 100);
                    AddColumn(dgDataShow, "服务内容", "Fwnr");
                    AddColumn(dgDataShow, "费率(%)", "Fl", 100);
                    AddColumn(dgDataShow, "金额(元)", "Hj", 100);
                }
                else if (TableName == "QD_ZB_FaBaoRgycl")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 50);
                    AddColumn(dgDataShow, "材料编码", "Bh", 100);
                    AddColumn(dgDataShow, "材料名称", "Mc", 100);
                    AddColumn(dgDataShow, "规格、型号等特殊要求", "Gg");
                    AddColumn(dgDataShow, "单位", "Dw", 50);
                    AddColumn(dgDataShow, "数量", "Sl", 50);
                    AddColumn(dgDataShow, "单价(元)", "Dj", 100);
                    AddColumn(dgDataShow, "合价(元)", "Hj", 100);
                    AddColumn(dgDataShow, "备注", "Bz");

                }
                else if (TableName == "QD_ZB_GuiFeiSj")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 50);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "名称", "Mc", 100);
                    AddColumn(dgDataShow, "费率", "Mc", 100);
                }
            }
            else if (tp == 2)
            {
                // Uses the same per-unit filter as tp 1, but this branch covers the QD_TB tables
                // instead of the QD_ZB ones.
                strwhere = " where  DanWeiGcNo='" + Convert.ToString(cbxDWGC.SelectedValue).Replace("'", "''") + "'";
                if (TableName == "QD_TB_GuiFeiSj")
                {
                    AddColumn(dgDataShow, "序号", "Row_ID", 50);
                    AddColumn(dgDataShow, "单位工程名称", "DanWeiGcName");
                    AddColumn(dgDataShow, "金额(元)", "Hj", 100);
                    AddColumn(dgDataShow, "暂估价", "Zgj", 100);
                }
                else if (TableName == "QD_TB_FeiYongWj")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 50);
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName", -2);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "汇总内容", "Mc");
                    AddColumn(dgDataShow, "金额(元)", "Hj", 150);
                    AddColumn(dgDataShow, "其中：暂估价(元)", "Zgj", 150);
                }
                else if (TableName == "QD_TB_QingDan")
                {
                    AddColumn(dgDataShow, "序号", "Row_ID", 50);
                    AddColumn(dgDataShow, "清单编码", "QingDanNO", 100);
                    AddColumn(dgDataShow, "项目名称", "QingDanName", 100);
                    AddColumn(dgDataShow, "项目特征", "Xmtz");
                    AddColumn(dgDataShow, "计量单位", "Dw", 50);
                    AddColumn(dgDataShow, "工程数量", "Sl", 100);
                    AddColumn(dgDataShow, "综合单价", "Dj", 100);
                    AddColumn(dgDataShow, "其中：暂估价", "Zgj", 100);
                }
                else if (TableName == "QD_TB_QiTaXm")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 100);
                    AddColumn(dgDataShow, "项目名称", "Mc");
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName", 100);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "计量单位", "Dw", 100);
                    AddColumn(dgDataShow, "金额(元)", "Hj", 100);
                    AddColumn(dgDataShow, "备注", "Bz");
                }
                else if (TableName == "QD_TB_ZanLieJe")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 100);
                    AddColumn(dgDataShow, "项目名称", "Mc", -1);
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName", 100);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "计量单位", "Dw", 100);
                    AddColumn(dgDataShow, "暂定金额(元)", "Hj", 100);
                    AddColumn(dgDataShow, "备注", "Bz");
                }
                else if (TableName == "QD_TB_CaiLiaoZg")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 100);
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName");
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "材料名称", "Mc", 200);
                    AddColumn(dgDataShow, "规格型号等要求", "Gg", 100);
                    AddColumn(dgDataShow, "计量单位", "Dw", 100);
                    AddColumn(dgDataShow, "数量", "Sl", 100);
                    AddColumn(dgDataShow, "单价(元)", "Dj", 100);
                    AddColumn(dgDataShow, "合价(元)", "Hj", 100);
                    AddColumn(dgDataShow, "备注", "Bz");
                }
                else if (TableName == "QD_TB_ZhuanYeGczg")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 100);
                    AddColumn(dgDataShow, "工程名称", "Mc", 100);
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName", 100);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "名称", "Mc", 100);
                    AddColumn(dgDataShow, "工程内容", "Gcnr");
                    AddColumn(dgDataShow, "金额(元)", "Hj", 100);
                    AddColumn(dgDataShow, "备注", "Bz");
                }
                else if (TableName == "QD_TB_JiRiGmx")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 100);
                    AddColumn(dgDataShow, "名称", "Mc");
                    AddColumn(dgDataShow, "单位", "Dw", 50);
                    AddColumn(dgDataShow, "暂定数量(确认)", "Sl", 100);
                    AddColumn(dgDataShow, "综合单价(确认)", "Dj", 100);
                    AddColumn(dgDataShow, "合价(确认)", "Hj", 100);
                }
                else if (TableName == "QD_TB_ZongChengBfwf")
                {
                    AddColumn(dgDataShow, "序号", "Xh", 50);
                    AddColumn(dgDataShow, "工程名称", "DanWeiGCName", 100);
                    AddColumn(dgDataShow, "工程编号", "DanWeiGCNo", 100);
                    AddColumn(dgDataShow, "名称", "Mc");
                    AddColumn(dgDataShow, "项目价值(元)", "Xmjz", 100);
                    AddColumn(dgDataShow, "服务内容", "Fwnr");
                    AddColumn(dgDataShow, "费率(%)", "Fl", 100);
                    AddColumn(dgDataShow, "金额(元)", "Hj", 100);
                }
                else if (TableName == "QD_TB_FeiYongWj")
                {
                    AddColumn(dgDataShow, "序号", "Row_ID", 50);
                    AddColumn(dgDataShow, "项目名称", "Mc", 100);
                    AddColumn(dgDataShow, "计算基础", "JsJc", 100);
                    AddColumn(dgDataShow, "费率(%)", "Fl", 100);
                    AddColumn(dgDataShow, "金额(元)", "Hj");
                }
            }
            // Switched off again so that only the columns added above appear, not one for every
            // field that select * returns.
            dgDataShow.AutoGenerateColumns = false;
            // TableName is inserted unquoted, and strwhere brings its own leading space. For
            // example, tp 1 with QD_ZB_QingDan and unit DW01 runs select * from QD_ZB_QingDan
            // where  DanWeiGcNo='DW01'.
            DataView dvQD = db.ExecuteDataView("select * from " + TableName + " " + strwhere, null);
            // This inherited step runs on the view before binding, so the grid receives the view
            // only after it has run.
            ReplaceErrorTypeCode(dvQD);

            // Row heights follow the content of every cell in each bound row.
            dgDataShow.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
            dgDataShow.DataSource = dvQD;
        }

        /// <summary>
        /// Appends one row to the table field, with Name in column 0 and Value in column 1. The
        /// table must already have at least two columns, as ShowTable builds just before it fills
        /// the summary.
        /// </summary>
        private void AddRow(string Name,string Value)
        {
            DataRow dr = table.NewRow();
            dr[0] = Name;
            dr[1] = Value;
            table.Rows.Add(dr);
        }
        /// <summary>
        /// Runs the check over the ZBQDXML and TBQDXML files and, if given, BDQDXML. With no
        /// hand-area path it imports every file into a scratch database and runs a checker, both
        /// loaded from DLLs. Otherwise it passes the files to ZtbQingBiaoProxy. Both modes start a
        /// progress display and report completion through TBContext.
        /// </summary>
        public override void CallQDCheck(string ZBQDXML, string TBQDXML,string BDQDXML, string DQInfo)
        {
            if (string.IsNullOrEmpty(TBContext.QDHandAreaPath))
            {
                #region 老清标模式
                string path = "";
                try
                {
                    // IsSpliteQB chooses the scratch file format: SQLite .db3 or Access .mdb, both
                    // under TemplateTmpPath with the same base name. The extension chosen here
                    // later decides the provider and the connection string.
                    if (TorveRex.Bizlogic.@global.BasicDB.Instance.IsSpliteQB)
                    {
                        path = TBContext.TemplateTmpPath + "123.db3";
                        Alvorio.ZTB.Core.ImportCommon.CopyDB2(path);
                    }
                    else
                    {
                        path = TBContext.TemplateTmpPath + "123.mdb";
                        Alvorio.ZTB.Core.ImportCommon.CopyDB(path);
                    }
                }
                catch { }
                // Three locations are tried in order: Area\清单, then Area, then the startup folder
                // itself. The first path that exists is used.
                string QDpath = Application.StartupPath + "\\"+TBContext.Area+"\\清单\\QDPDFWriterDlg.dll";
                if (!File.Exists(QDpath))
                {
                    QDpath = Application.StartupPath +"\\"+TBContext.Area+"\\QDPDFWriterDlg.dll";
                }
                if (!File.Exists(QDpath))
                {
                    QDpath = Application.StartupPath + @"\QDPDFWriterDlg.dll";
                }
                // Collapses doubled backslashes. With an empty Area, for example, StartupPath plus
                // "\" plus "" plus "\清单\..." produces two backslashes in a row, and this turns
                // them into one. The collapse happens after the first two existence checks, so
                // those checks used the uncollapsed text.
                QDpath = QDpath.Replace("\\\\", "\\");
                if (!File.Exists(QDpath))
                {
                    TorveRex.Bizlogic.Common.MsgBoxA.ShowError("转换PDF处理程序不存在!");
                    return;
                }
                // The progress display starts only after the importer DLL has been found, so a
                // missing DLL returns before it is started.
                TBContext.FireInitProcessBar(CheckName);
                string ConnectString = "";
                Database origDB;
                // ToLower makes the .mdb test case-insensitive. Any other ending, .db3 included,
                // is opened through the SQLite provider.
                if (path.ToLower().EndsWith(".mdb"))
                {
                    ConnectString = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + path + ";Persist Security Info=True";
                    origDB = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(ConnectString, "System.Data.OleDb");
                }
                else
                {
                    ConnectString = "Data Source=" + path + ";Version=3;";
                    origDB = Microsoft.Practices.EnterpriseLibrary.Data.DatabaseFactory.CreateDatabase(ConnectString, "System.Data.SQLite");
                }
                // The connection is created outside the try so that the finally block can close it
                // on every exit, including the early return when the checker DLL is missing. It is
                // opened inside the try so that an open failure reaches the catch.
                DbConnection conn = origDB.CreateConnection();
                try
                {

                    conn.Open();

                    // The DLL is loaded from this exact path, and its type, event, property and
                    // methods are then looked up by name. A name that doesn't match gives a null
                    // here, and the next call on it throws into the catch.
                    Assembly asm = System.Reflection.Assembly.LoadFile(QDpath);
                    Type type = asm.GetType("QingDanImport.TBImport");
                    var instance = Activator.CreateInstance(type);

                    // Binds the importer's importProcess event to this form's non-public
                    // ImportProgressBar method. CreateDelegate throws if that method's signature
                    // doesn't fit the event's handler type, and the catch reports it.
                    EventInfo evnInfo = type.GetEvent("importProcess");
                    MethodInfo mdInfo = this.GetType().GetMethod("ImportProgressBar", BindingFlags.Instance | BindingFlags.NonPublic);
                    Delegate handler = Delegate.CreateDelegate(evnInfo.EventHandlerType, this, mdInfo);
                    evnInfo.AddEventHandler(instance, handler);

                    TBContext.FireDoProcess("开始导入投标文件", 0);

                    // DQInfo is set on the instance before DelInfo and ImportEco, and it is set
                    // again before each later import pass.
                    PropertyInfo proInfo = type.GetProperty("DQInfo");
                    proInfo.SetValue(instance, DQInfo, null);
                    // DelInfo is called before ImportEco with the same "Test" and "TestDW" keys.
                    // The TBQDXML file is read whole into memory and passed as bytes, together
                    // with the project's XMType and BiaoDuanType.
                    type.GetMethod("DelInfo", new Type[] { typeof(string), typeof(string), typeof(Database), typeof(DbConnection) }).Invoke(instance, new object[] { "Test", "TestDW", origDB, conn });
                    type.GetMethod("ImportEco", new Type[] { typeof(string), typeof(string), typeof(string), typeof(byte[]), typeof(Database), typeof(DbConnection), typeof(string), typeof(string) }).Invoke(instance, new object[] { "Test", "TestDW", "TestDW", File.ReadAllBytes(TBQDXML), origDB, conn, TBContext.ProjectFileInfo.CurrentProject.XMType, TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType });

                    // The BDQDXML import is optional. It reuses the same instance, database and
                    // connection, but uses the key "BD001" where the first import used "TestDW".
                    if (!string.IsNullOrEmpty(BDQDXML))
                    {
                        TBContext.FireDoProcess("开始导入标底文件", 0);

                        proInfo = type.GetProperty("DQInfo");
                        proInfo.SetValue(instance, DQInfo, null);
                        type.GetMethod("DelInfo", new Type[] { typeof(string), typeof(string), typeof(Database), typeof(DbConnection) }).Invoke(instance, new object[] { "Test", "BD001", origDB, conn });
                        type.GetMethod("ImportEco", new Type[] { typeof(string), typeof(string), typeof(string), typeof(byte[]), typeof(Database), typeof(DbConnection), typeof(string), typeof(string) }).Invoke(instance, new object[] { "Test", "BD001", "BD001", File.ReadAllBytes(BDQDXML), origDB, conn, TBContext.ProjectFileInfo.CurrentProject.XMType, TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType });
                    }

                    TBContext.FireDoProcess("开始导入招标文件", 0);
                    // ZBImport comes from the same assembly, but its DelInfo and ImportEco take no
                    // unit keys, so their argument-type arrays differ from the TBImport ones. If
                    // an array doesn't match, GetMethod returns null and the Invoke throws.
                    type = asm.GetType("QingDanImport.ZBImport");
                    instance = Activator.CreateInstance(type);

                    evnInfo = type.GetEvent("importProcess");
                    mdInfo = this.GetType().GetMethod("ImportProgressBar", BindingFlags.Instance | BindingFlags.NonPublic);
                    handler = Delegate.CreateDelegate(evnInfo.EventHandlerType, this, mdInfo);
                    evnInfo.AddEventHandler(instance, handler);

                    proInfo = type.GetProperty("DQInfo");
                    proInfo.SetValue(instance, DQInfo, null);
                    type.GetMethod("DelInfo", new Type[] { typeof(string), typeof(Database), typeof(DbConnection) }).Invoke(instance, new object[] { "Test", origDB, conn });
                    type.GetMethod("ImportEco", new Type[] { typeof(string), typeof(byte[]), typeof(Database), typeof(DbConnection), typeof(string), typeof(string) }).Invoke(instance, new object[] { "Test", File.ReadAllBytes(ZBQDXML), origDB, conn, TBContext.ProjectFileInfo.CurrentProject.XMType, TBContext.ProjectFileInfo.CurrentProject.BiaoDuanType });

                    TBContext.FireDoProcess("开始" + this.CheckName, 0);

                    //清标
                    QDpath = Application.StartupPath + "\\" + TBContext.Area + "\\清单\\Alvorio.PingBiao.QingBiao.dll";
                    // The checker DLL is found by the same three-location search used for the
                    // importer.
                    if (!File.Exists(QDpath))
                    {
                        QDpath = Application.StartupPath + "\\" + TBContext.Area + "\\Alvorio.PingBiao.QingBiao.dll";
                    }
                    if (!File.Exists(QDpath))
                    {
                        QDpath = Application.StartupPath + "\\Alvorio.PingBiao.QingBiao.dll";
                    }
                    QDpath = QDpath.Replace("\\\\", "\\");
                    if (!File.Exists(QDpath))
                    {
                        TorveRex.Bizlogic.Common.MsgBoxA.ShowError(this.CheckName + "处理程序不存在!");
                        // This return is inside the try, so the finally block still closes the
                        // connection.
                        return;
                    }

                    asm = System.Reflection.Assembly.LoadFile(QDpath);
                    type = asm.GetType("Alvorio.PingBiao.QingBiao.QingBiaoHelper");
                    instance = Activator.CreateInstance(type);

                    // Here the event is processEvent and the handler is QingBiaoProgressBar. Both
                    // names must match the checker DLL and this form, or the lookups return null.
                    evnInfo = type.GetEvent("processEvent");
                    mdInfo = this.GetType().GetMethod("QingBiaoProgressBar", BindingFlags.Instance | BindingFlags.NonPublic);
                    handler = Delegate.CreateDelegate(evnInfo.EventHandlerType, this, mdInfo);
                    evnInfo.AddEventHandler(instance, handler);

                    // QingBiaoReset runs before CheckItem on the same connection. CheckItem is
                    // passed the "TestDW" key that the first import used.
                    type.GetMethod("QingBiaoReset", new Type[] { typeof(string), typeof(Database), typeof(DbConnection), typeof(string), typeof(string) }).Invoke(instance, new object[] { "Test", origDB, conn, DQInfo, TBContext.ProjectFileInfo.CurrentProject.XMType });
                    type.GetMethod("CheckItem", new Type[] { typeof(string), typeof(string), typeof(string), typeof(Database), typeof(DbConnection), typeof(string), typeof(string) }).Invoke(instance, new object[] { "Test", "TestDW", "TestDW", origDB, conn, DQInfo, TBContext.ProjectFileInfo.CurrentProject.XMType });

                    // The CheckEnd step is logged only when every call above has succeeded. Any
                    // exception skips it and goes straight to the catch.
                    TBContext.ProjectFileInfo.GenProjectInfoLog(TBContext.OperateStep.CheckEnd);

                    TBContext.FireDoProcess("完成", 100);
                    TBContext.FireProcessEnd();

                }
                catch (Exception err)
                {
                    // Exceptions thrown inside the reflected calls arrive wrapped in
                    // TargetInvocationException. So err.Message is the wrapper's text, while the
                    // logged err still carries the inner exception.
                    TorveRex.Bizlogic.Golobal.Log.Error("清标出错", err);
                    TorveRex.Bizlogic.Common.MsgBoxA.ShowError(this.CheckName + "出错：" + err.Message);
                }
                finally
                {
                    // Runs on success, on error and on the early return alike. DoEvents lets
                    // pending window messages be handled, and then GC.Collect forces a collection,
                    // which takes in the reflection-created instances that are no longer
                    // referenced.
                    conn.Close();
                    System.Windows.Forms.Application.DoEvents();
                    System.GC.Collect();
                }
                #endregion
            }
            else
            {
                #region 更新的清标模式
                // This mode always targets an SQLite .db3 under TemplateTmpPath, whatever
                // IsSpliteQB says.
                string xmldb = TBContext.TemplateTmpPath + "123.db3";
                try
                {
                    TBContext.FireInitProcessBar(CheckName);
                    TBContext.FireDoProcess("开始清标", 30);
                    TorveRex.Bizlogic.Common.ZtbQingBiaoProxy proxy = new Bizlogic.Common.ZtbQingBiaoProxy();
                    // BDQDXML and DQInfo are not used in this mode, and the last argument is an
                    // empty string.
                    var info = proxy.DoQingBiao(TBContext.QDHandAreaPath, ZBQDXML, TBQDXML, xmldb, "");
                    // A non-empty ErrorInfo is turned into an exception, so this failure takes the
                    // same log, message and FireProcessEnd path as any thrown error.
                    if (!string.IsNullOrEmpty(info.ErrorInfo))
                    {
                        throw new Exception(info.ErrorInfo);
                    }
                    TBContext.FireDoProcess("完成", 100);
                    TBContext.FireProcessEnd();
                }
                catch (Exception err)
                {
                    TorveRex.Bizlogic.Golobal.Log.Error("清标出错", err);
                    ZaldaLio.Common.MsgBox.ShowError(this.CheckName + "出错：" + err.Message);
                    // The progress display is ended here as well as on success, so in this mode it
                    // is closed on both outcomes.
                    TBContext.FireProcessEnd();
                }
                #endregion
            }
        }

    }
}
