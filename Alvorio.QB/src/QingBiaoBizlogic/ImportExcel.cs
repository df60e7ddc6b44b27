/*
 * Builds an Excel workbook of bid-checking results. ImportAll reads feature flags from
 * GlobalQingBiao.gPro and calls a series of builder methods. Each builder fills a DataTable from
 * the result lists in GlobalQingBiao.gDate, and the table becomes a sheet in the shared DataSet
 * ds, which is finally passed to ExportToExcel.Export. The summary table dtExcel gets its columns
 * in ImportAll and its rows in Sheet_qbjghz, and is added to ds from one of two places depending
 * on the check flags. Seven detail builders choose their source through gPro.IsNewQb, and two
 * price-comparison builders prefer an edited list when it is set. Errors caught inside a step are
 * logged and the remaining sheets still export; an error that escapes a step ends ImportAll in its
 * own catch, and if that happens before the export call no file is written.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Alvorio.QB.QingBiaoModel;
using Alvorio.QB.QingBiaoHelper;
using System.Data.SqlClient;
using Alvorio.QB.QingBiaoCommon;
using System.IO;
using Alvorio.QB.ZLGLEntity;
using Alvorio.CommonUI.Forms;
using Alvorio.ZTBIntelligentEvaluation.Common;
using System.Diagnostics;

namespace Alvorio.QB.QingBiaoBizlogic
{
    /// <summary>
    /// Holds per-export state, so each workbook needs a fresh instance. A DataTable rejects a
    /// second column with an existing name, and a DataSet rejects a table it already holds, so the
    /// column adds and table adds here can each succeed only once per object.
    /// </summary>
    public class ImportExcel
    {
          
        /// <summary>
        /// DataSet DS
        /// </summary>
        DataSet ds = new DataSet();
        /// <summary>
        /// DataTable dtExcel
        /// </summary>
        DataTable dtExcel = new DataTable();
        /// <summary>
        /// 汇总表当前行
        /// </summary>
        private DataRow dr;
        /// <summary>
        /// 检查模块比例权重需要导出的信息
        /// </summary>
        private List<QingBiao_Set_DQCheckInfoMx> importDQCheckInfoMx { get; set; }
        /// <summary>
        /// 导入所有数据方法
        /// </summary>
        /// <param name="FilePath"></param>
        public void ImportAll(string FilePath, int type = 0)
        {
            // Runs the whole export. Sheets go into ds in a fixed order: summary, check details,
            // comparison, range pricing, control-price tables and original warnings, then the
            // requirement check and the download list; then the workbook is written. The type
            // argument only controls the closing success dialog and folder opening: 0 shows them,
            // any other value writes silently. An exception that escapes a step is logged and
            // reported in a dialog here.
            try
            {
                   //创建Sheet_汇总诊断
                dtExcel.TableName = "Sheet_QBJGHZ";
                // These columns are added on every call, so a second ImportAll on the same object
                // throws DuplicateNameException at this point and ends in the catch below, before
                // any sheet is built.
                dtExcel.Columns.Add("诊断内容", typeof(string));
                dtExcel.Columns.Add("异常个数", typeof(string));
                //将汇总表添加到ds中
                if (GlobalQingBiao.gPro.IsEcoCheck)
                {
                    // Must run before Sheet_qbjghz and GetQBJGExcel, which both iterate it. The
                    // filter keeps items with IsVisibility true and ItemFrom equal to "清标" in
                    // their original order, and that order becomes the row order of the summary
                    // and the order of the detail sheets.
                    importDQCheckInfoMx = GlobalQingBiao.gSet.showDQCheckInfo.Where(e => e.IsVisibility == true && e.ItemFrom == "清标").ToList();
                    // When IsEcoCheck is set, the summary goes into ds here. GetABYHExcel adds it
                    // instead only when IsEcoCheck is off and IsTecCheck is on, so the same table
                    // is never added twice. Sheet_qbjghz also appends the IsTecCheck and download
                    // rows, because those flags are already known at this point.
                    ds.Tables.Add(this.Sheet_qbjghz());
                    //导出投标人诊断信息
                    GetQBJGExcel();
                    //招标文件清单对比
                    GetTBTZExcel();
                    //区间报价情况
                    if (GlobalQingBiao.gPro.IsAllowBPHBj)
                    {
                        // On error GetBFHBJExcel returns an unnamed empty table. The DataSet still
                        // accepts it and assigns a default name, so the workbook gets an empty
                        // sheet in place of the range-pricing one.
                        ds.Tables.Add(GetBFHBJExcel());
                    }
                    //控制价上下浮检查
                    if (GlobalQingBiao.gPro.IsKzj)
                    {
                        // GetKzjbjExcel has no try block of its own. A failure there, such as a
                        // price list with fewer than two entries, jumps straight to the catch of
                        // ImportAll and skips every later step, including the write.
                        GetKzjbjExcel();
                    }
                    //原件告警
                    GetYJTXExcel();
                }
                //创建Sheet_按标要求
                if (GlobalQingBiao.gPro.IsTecCheck)
                {
                    // This step also adds the summary sheet when IsEcoCheck is off, so a project
                    // with only IsTecCheck still gets a summary.
                    GetABYHExcel();
                }
                //创建下载清单
                if (GlobalQingBiao.gPro.IsYSQD && GlobalQingBiao.gPro.AreaCode == "430100")
                {
                    // Uses the same flag pair and area code test that gave the summary its
                    // download row, so the row and this sheet appear together or not at all.
                    GetXSDExcel();
                }
                // The write is skipped, not retried, when the target already exists and
                // QingBiaoCommonHelper.IsExcelOpen reports it open. A path with no file goes
                // straight to the write, and the open test is not made.
                if (File.Exists(FilePath) && QingBiaoCommonHelper.IsExcelOpen(FilePath))
                {
                    MessageForm frm = new MessageForm(@"请关闭正在使用的excel表", 2);
                    frm.ShowDialog();
                }
                else
                {
                    // Writes every table collected in ds. The workbook holds whatever sheets the
                    // builders managed to add before this point, including empty ones.
                    ExportToExcel.Export(ds, FilePath);
                    // Only the default type 0 confirms success and opens the folder; callers
                    // passing another value get a silent write.
                    if (type == 0)
                    {
                        MessageForm frm = new MessageForm(@"导出成功！", 1);
                        frm.ShowDialog();
                        // Passes the containing folder rather than the file to Process.Start, so
                        // the shell opens a directory view and the new workbook itself is not
                        // launched.
                        Process.Start(Path.GetDirectoryName(FilePath));
                    }
                }
            }
            catch (Exception ex)
            {
                // Records the message and stack trace in the log file before showing a generic
                // error dialog that does not include the exception text.
                Log.Write2LogFiles("导出清标Excel出错！" + ex.Message + Environment.NewLine + ex.StackTrace);
                MessageForm frm = new MessageForm(@"导出清标Excel出错！", 2);
                frm.ShowDialog();
            }   
        }
        //汇总信息
        public DataTable Sheet_hz()
        {
            // Returns the shared summary table as it currently stands, without building rows. It
            // is empty until Sheet_qbjghz has run and has no columns until ImportAll has started.
            return dtExcel;
        }
        //清标结果汇总
        public DataTable Sheet_qbjghz()
        {

            // Each call appends rows to dtExcel, so calling this twice duplicates them. ImportAll
            // and GetABYHExcel each call it at most once, under flag combinations that exclude
            // each other.
            if (GlobalQingBiao.gPro.IsEcoCheck)
            {
                //计算检查模块异常项目个数
                importDQCheckInfoMx.ForEach(k =>
                {
                    // Each check item yields at most one row, in list order. An item whose Table
                    // matches none of the seven cases gets a row from NewRow that is never added,
                    // so it leaves no trace in the sheet. Example: items for tbl_CSXMFXJC then
                    // tbl_QingDanFXJC give rows "措施项目分项不明确" then "清单分项不明确".
                    dr = dtExcel.NewRow();
                    switch (k.Table)
                    {
                        case "tbl_QingDanFXJC":
                            dr["诊断内容"] = "清单分项不明确";
                            // The count is written as a string into a string column, so text results
                            // can share the column.
                            dr["异常个数"] = Convert.ToString(QingBiaoCommonHelper.getCheckItemResultCnt(k.Table));
                            dtExcel.Rows.Add(dr);
                            break;
                        case "tbl_QingDaKLYLJC":
                            // This second NewRow replaces the row made before the switch. Only the
                            // replacement is filled and added; the earlier one was never attached
                            // to the table.
                            dr = dtExcel.NewRow();
                            dr["诊断内容"] = "清单错漏不明确";
                            // The count query is keyed by the same table name the case matched, so
                            // each row reports the result count of its own check table.
                            dr["异常个数"] = Convert.ToString(QingBiaoCommonHelper.getCheckItemResultCnt(k.Table));
                            dtExcel.Rows.Add(dr);
                            break;
                        case "tbl_CSXMFXJC":
                            dr = dtExcel.NewRow();
                            dr["诊断内容"] = "措施项目分项不明确";
                            dr["异常个数"] = Convert.ToString(QingBiaoCommonHelper.getCheckItemResultCnt(k.Table));
                            dtExcel.Rows.Add(dr);
                            break;
                        case "tbl_CSKLYLJC":
                            dr = dtExcel.NewRow();
                            dr["诊断内容"] = "措施项目错漏不明确";
                            dr["异常个数"] = Convert.ToString(QingBiaoCommonHelper.getCheckItemResultCnt(k.Table));
                            dtExcel.Rows.Add(dr);
                            break;
                        case "tbl_QNXMFXJC":
                            dr = dtExcel.NewRow();
                            dr["诊断内容"] = "其他项目分项不明确";
                            dr["异常个数"] = Convert.ToString(QingBiaoCommonHelper.getCheckItemResultCnt(k.Table));
                            dtExcel.Rows.Add(dr);
                            break;
                        case "tbl_MeasureWakmhx":
                            dr = dtExcel.NewRow();
                            dr["诊断内容"] = "遗漏措施项目情况";
                            dr["异常个数"] = Convert.ToString(QingBiaoCommonHelper.getCheckItemResultCnt(k.Table));
                            dtExcel.Rows.Add(dr);
                            break;
                        case "tbl_JFYBCX":
                            dr = dtExcel.NewRow();
                            dr["诊断内容"] = "计价异常";
                            dr["异常个数"] = Convert.ToString(QingBiaoCommonHelper.getCheckItemResultCnt(k.Table));
                            dtExcel.Rows.Add(dr);
                            break;
                    }
                });
            }
            //计算技术分检查
            if (GlobalQingBiao.gPro.IsTecCheck)
            {

                // The IsTecCheck row takes its count from gDate.AnBiaoInfo.ErrCnt rather than a
                // per-table query, and it always follows all check-item rows.
                dr = dtExcel.NewRow();
                dr["诊断内容"] = "按标要求检查";
                dr["异常个数"] = Convert.ToString(GlobalQingBiao.gDate.AnBiaoInfo.ErrCnt);
                dtExcel.Rows.Add(dr);
            }
            //下载清单信息
            if (GlobalQingBiao.gPro.IsYSQD && GlobalQingBiao.gPro.AreaCode == "430100")
            {
                dr = dtExcel.NewRow();
                dr["诊断内容"] = "工程量清单下载";
                // An empty or null XsdMsg reads as "能下载" and any text as "不能下载"; GetXSDExcel
                // splits the same message into rows for its own sheet.
                dr["异常个数"] = string.IsNullOrEmpty(GlobalQingBiao.gPro.XsdMsg) ? "能下载" : "不能下载";
                dtExcel.Rows.Add(dr);
            }
         
            // Returns the same dtExcel instance each time, not a copy, so whoever adds the result
            // to ds is adding the shared summary table.
            return dtExcel;
        }
        //清标结果汇总
        public void GetQBJGExcel()
        {
            // Adds one detail sheet per check item in importDQCheckInfoMx, using the same order
            // and the same seven table names as the summary rows. The try wraps the whole ForEach,
            // so the first failing builder stops the loop: earlier sheets stay in ds, later ones
            // are skipped, and the failure is only logged. A missing key in DicQDDataErrors is one
            // such failure.
            try
            {
                if (GlobalQingBiao.gPro.IsEcoCheck)
                {
                    //计算检查模块异常项目个数
                    importDQCheckInfoMx.ForEach(k =>
                    {
                        // Two items with the same Table would build two sheets with the same
                        // TableName, and the second Tables.Add would throw DuplicateNameException
                        // into the catch below, ending the loop.
                        DataTable table = null;
                        switch (k.Table)
                        {
                            case "tbl_QingDanFXJC":
                                table = Sheet_qdfhxjc();
                                ds.Tables.Add(table);
                                break;
                            case "tbl_QingDaKLYLJC":
                                table = Sheet_qddjwlylb();
                                ds.Tables.Add(table);
                                break;
                            case "tbl_CSXMFXJC":
                                table = Sheet_csxmfhxjc();
                                ds.Tables.Add(table);
                                break;
                            case "tbl_CSKLYLJC":
                                table = Sheet_csdjwljc();
                                ds.Tables.Add(table);
                                break;
                            case "tbl_QNXMFXJC":
                                table = Sheet_qtxmfhxjc();
                                ds.Tables.Add(table);
                                break;
                            case "tbl_MeasureWakmhx":
                                table = Sheet_qfjc();
                                ds.Tables.Add(table);
                                break;
                            case "tbl_JFYBCX":
                                table = Sheet_jscwjc();
                                ds.Tables.Add(table);
                                break;

                        }
                    });
                }
            }
            catch (Exception ex)
            {
                // Only logs; no dialog is shown, and ImportAll goes on to the comparison sheets.
                Log.Write2LogFiles("导出清标Excel出错！" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// 系统扣分表/下载清单表
        /// </summary>
        /// <returns></returns>
        public void GetXSDExcel()
        {
            try
            {
                // The sheet is added even when XsdMsg is empty, in which case it holds only the
                // 诊断结果 header.
                DataTable table = new DataTable();
                table.TableName = "系统扣分表/下载清单表";
                table.Columns.Add("诊断结果", typeof(string));
                if (!string.IsNullOrEmpty(GlobalQingBiao.gPro.XsdMsg))
                {
                    // Each ';'-separated piece becomes one row, empty pieces included. For
                    // example, "a;b;" gives three rows: "a", "b" and an empty one.
                    string[] strArr = GlobalQingBiao.gPro.XsdMsg.Split(';');
                    for (int i = 0; i < strArr.Length; i++)
                    {
                        DataRow newRow = table.NewRow();
                        newRow["诊断结果"] = strArr[i];
                        table.Rows.Add(newRow);
                    }
                }
                ds.Tables.Add(table);
            }
            catch (Exception ex)
            {
                // Errors are logged without a dialog, and the table is not added because the add
                // comes last in the try.
                Log.Write2LogFiles("获取工程清单下载结论出错！" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// 清单分项不明确的表
        /// </summary>
        /// <returns></returns>
        public DataTable Sheet_qdfhxjc()
        {
            // Builds seven string columns and fills them from one of two sources chosen by
            // gPro.IsNewQb. Both sources map onto the same columns, so the sheet layout does not
            // depend on the flag.
            DataTable table = new DataTable();
            table.TableName = "清单分项不明确的表";
            table.Columns.Add("单位工程编号", typeof(string));
            table.Columns.Add("单位工程名称", typeof(string));
            table.Columns.Add("编号", typeof(string));
            table.Columns.Add("名称", typeof(string));
            table.Columns.Add("问题描述", typeof(string));
            table.Columns.Add(@"不检查原因", typeof(string));
            table.Columns.Add("检查依据", typeof(string));
            if (GlobalQingBiao.gPro.IsNewQb)
            {
                // On this path the list comes from the "PBillItemClassfic" entry of
                // DicQDDataErrors, and the dictionary is indexed again for every field. A missing
                // key throws KeyNotFoundException, which GetQBJGExcel catches.
                for (int i = 0; i < GlobalQingBiao.gDate.DicQDDataErrors["PBillItemClassfic"].Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    // Each field passes through Convert.ToString, so whatever type it has, the
                    // string column stores its text form.
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillItemClassfic"][i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillItemClassfic"][i].DanWeiGCName);
                    newRow["编号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillItemClassfic"][i].Bh);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillItemClassfic"][i].Mc);
                    newRow["问题描述"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillItemClassfic"][i].Summary);
                    newRow["不检查原因"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillItemClassfic"][i].StrError);
                    newRow["检查依据"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillItemClassfic"][i].StrRight);
                    table.Rows.Add(newRow);
                }
            }
            else
            {
                // On this path ErrorType, ErrorContent and RightContent fill the cells that take
                // Summary, StrError and StrRight on the IsNewQb path.
                for (int i = 0; i < GlobalQingBiao.gDate.listQingDanAccordCheck.Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanAccordCheck[i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanAccordCheck[i].DanWeiGCName);
                    newRow["编号"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanAccordCheck[i].QingDanNO);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanAccordCheck[i].QingDanName);
                    newRow["问题描述"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanAccordCheck[i].ErrorType);
                    newRow["不检查原因"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanAccordCheck[i].ErrorContent);
                    newRow["检查依据"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanAccordCheck[i].RightContent);
                    table.Rows.Add(newRow);
                }
            }
          
            return table;
        }
        /// <summary>
        /// 工程量清单对列表
        /// </summary>
        /// <returns></returns>
        public DataTable Sheet_qddjwlylb()
        {
            // Writes quantity, unit and price columns instead of the problem-description columns
            // of the other detail builders. The source is listQDTBQingDan or listQingDanItem,
            // depending on IsNewQb.
            DataTable table = new DataTable();
            table.TableName = "工程量清单对列表";
            table.Columns.Add("单位工程编号", typeof(string));
            table.Columns.Add("单位工程名称", typeof(string));
            table.Columns.Add("编号", typeof(string));
            table.Columns.Add("名称", typeof(string));
            table.Columns.Add(@"数量", typeof(string));
            table.Columns.Add("单位", typeof(string));
            table.Columns.Add("单价", typeof(string));
            if (GlobalQingBiao.gPro.IsNewQb)
            {
                // Both sources are plain lists rather than dictionary entries, so this builder has
                // no missing-key case. An empty list gives a sheet with headers only.
                for (int i = 0; i < GlobalQingBiao.gDate.listQDTBQingDan.Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.listQDTBQingDan[i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.listQDTBQingDan[i].DanWeiGCName);
                    newRow["编号"] = Convert.ToString(GlobalQingBiao.gDate.listQDTBQingDan[i].Bh);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.listQDTBQingDan[i].Mc);
                    newRow["数量"] = Convert.ToString(GlobalQingBiao.gDate.listQDTBQingDan[i].Sl);
                    newRow["单位"] = Convert.ToString(GlobalQingBiao.gDate.listQDTBQingDan[i].Dw);
                    newRow["单价"] = Convert.ToString(GlobalQingBiao.gDate.listQDTBQingDan[i].Dj);
                    table.Rows.Add(newRow);
                }
            }
            else
            {
                for (int i = 0; i < GlobalQingBiao.gDate.listQingDanItem.Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanItem[i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanItem[i].DanWeiGCName);
                    newRow["编号"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanItem[i].QingDanNO);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanItem[i].QingDanName);
                    newRow["数量"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanItem[i].Quantity);
                    newRow["单位"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanItem[i].Unit);
                    // ZongHeUnitPrice fills 单价 on this path, in the place Dj takes on the IsNewQb
                    // path.
                    newRow["单价"] = Convert.ToString(GlobalQingBiao.gDate.listQingDanItem[i].ZongHeUnitPrice);
                    table.Rows.Add(newRow);
                }
            }
           
            return table;
        }
        /// <summary>
        /// 措施项目统一分项表
        /// </summary>
        /// <returns></returns>
        public DataTable Sheet_csxmfhxjc()
        {
            // Same pattern as Sheet_qdfhxjc with a leading 序号 column. Data comes from the
            // "PBillMeasureClassfic" entry or from listMeasureAccordCheck.
            DataTable table = new DataTable();
            table.TableName = "措施项目统一分项表";
            table.Columns.Add("序号", typeof(string));
            table.Columns.Add("单位工程编号", typeof(string));
            table.Columns.Add("单位工程名称", typeof(string));
            table.Columns.Add("名称", typeof(string));
            table.Columns.Add("问题描述", typeof(string));
            table.Columns.Add("编号", typeof(string));
            table.Columns.Add("不检查原因", typeof(string));
            table.Columns.Add("检查依据", typeof(string));
            if (GlobalQingBiao.gPro.IsNewQb)
            {
                for (int i = 0; i < GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureClassfic"].Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["序号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureClassfic"][i].Xh);
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureClassfic"][i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureClassfic"][i].DanWeiGCName);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureClassfic"][i].Mc);
                    newRow["问题描述"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureClassfic"][i].Summary);
                    newRow["编号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureClassfic"][i].Bh);
                    newRow["不检查原因"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureClassfic"][i].StrError);
                    newRow["检查依据"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureClassfic"][i].StrRight);
                    table.Rows.Add(newRow);
                }
            }
            else
            {
                for (int i = 0; i < GlobalQingBiao.gDate.listMeasureAccordCheck.Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["序号"] = Convert.ToString(GlobalQingBiao.gDate.listMeasureAccordCheck[i].XH);
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.listMeasureAccordCheck[i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.listMeasureAccordCheck[i].DanWeiGCName);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.listMeasureAccordCheck[i].MeasureItemName);
                    newRow["问题描述"] = Convert.ToString(GlobalQingBiao.gDate.listMeasureAccordCheck[i].ErrorType);
                    // On this path the 编号 cell is filled from ErrorDescription, while the IsNewQb
                    // path writes Bh there.
                    newRow["编号"] = Convert.ToString(GlobalQingBiao.gDate.listMeasureAccordCheck[i].ErrorDescription);
                    newRow["不检查原因"] = Convert.ToString(GlobalQingBiao.gDate.listMeasureAccordCheck[i].ErrorContent);
                    newRow["检查依据"] = Convert.ToString(GlobalQingBiao.gDate.listMeasureAccordCheck[i].RightContent);
                    table.Rows.Add(newRow);
                }
            }
           
            return table;
        }
        /// <summary>
        /// 措施项目错漏表
        /// </summary>
        /// <returns></returns>
        public DataTable Sheet_csdjwljc()
        {
            // Builds eight string columns from listQDCsXmQingDan or listMeasuresXMCheck. Both
            // lists expose the same field names (lb, xh, mc, fl, Unit, je), so the two loops
            // differ only in their source.
            DataTable table = new DataTable();
            table.TableName = "措施项目错漏表";
            table.Columns.Add("单位工程编号", typeof(string));
            table.Columns.Add("单位工程名称", typeof(string));
            table.Columns.Add("类别", typeof(string));
            table.Columns.Add("序号", typeof(string));
            table.Columns.Add("名称", typeof(string));
            table.Columns.Add("分类", typeof(string));
            table.Columns.Add("单位名称", typeof(string));
            table.Columns.Add("单位金额", typeof(string));
            if (GlobalQingBiao.gPro.IsNewQb)
            {
                // No dictionary lookup is involved here either; an empty list simply yields a
                // header-only sheet.
                for (int i = 0; i < GlobalQingBiao.gDate.listQDCsXmQingDan.Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.listQDCsXmQingDan[i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.listQDCsXmQingDan[i].DanWeiGCName);
                    newRow["类别"] = Convert.ToString(GlobalQingBiao.gDate.listQDCsXmQingDan[i].lb);
                    newRow["序号"] = Convert.ToString(GlobalQingBiao.gDate.listQDCsXmQingDan[i].xh);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.listQDCsXmQingDan[i].mc);
                    newRow["分类"] = Convert.ToString(GlobalQingBiao.gDate.listQDCsXmQingDan[i].fl);
                    newRow["单位名称"] = Convert.ToString(GlobalQingBiao.gDate.listQDCsXmQingDan[i].Unit);
                    newRow["单位金额"] = Convert.ToString(GlobalQingBiao.gDate.listQDCsXmQingDan[i].je);
                    table.Rows.Add(newRow);
                }
            }
            else
            {
                for (int i = 0; i < GlobalQingBiao.gDate.listMeasuresXMCheck.Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.listMeasuresXMCheck[i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.listMeasuresXMCheck[i].DanWeiGCName);
                    newRow["类别"] = Convert.ToString(GlobalQingBiao.gDate.listMeasuresXMCheck[i].lb);
                    newRow["序号"] = Convert.ToString(GlobalQingBiao.gDate.listMeasuresXMCheck[i].xh);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.listMeasuresXMCheck[i].mc);
                    newRow["分类"] = Convert.ToString(GlobalQingBiao.gDate.listMeasuresXMCheck[i].fl);
                    newRow["单位名称"] = Convert.ToString(GlobalQingBiao.gDate.listMeasuresXMCheck[i].Unit);
                    newRow["单位金额"] = Convert.ToString(GlobalQingBiao.gDate.listMeasuresXMCheck[i].je);
                    table.Rows.Add(newRow);
                }
            }
          
            return table;
        }
        /// <summary>
        /// 其他项目统一分项表
        /// </summary>
        /// <returns></returns>
        public DataTable Sheet_qtxmfhxjc()
        {
            // Uses the same eight columns as Sheet_csxmfhxjc in a different order. Data comes from
            // the "PBillOtherClassfic" entry or from listOtherAccordCheck.
            DataTable table = new DataTable();
            table.TableName = "其他项目统一分项表";
            table.Columns.Add("单位工程编号", typeof(string));
            table.Columns.Add("单位工程名称", typeof(string));
            table.Columns.Add("序号", typeof(string));
            table.Columns.Add("名称", typeof(string));
            table.Columns.Add("问题描述", typeof(string));
            table.Columns.Add("编号", typeof(string));
            table.Columns.Add("不检查原因", typeof(string));
            table.Columns.Add("检查依据", typeof(string));
            if (GlobalQingBiao.gPro.IsNewQb)
            {
                // A missing "PBillOtherClassfic" key throws KeyNotFoundException here, which stops
                // GetQBJGExcel's loop.
                for (int i = 0; i < GlobalQingBiao.gDate.DicQDDataErrors["PBillOtherClassfic"].Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillOtherClassfic"][i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillOtherClassfic"][i].DanWeiGCName);
                    newRow["序号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillOtherClassfic"][i].Xh);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillOtherClassfic"][i].Mc);
                    newRow["问题描述"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillOtherClassfic"][i].Summary);
                    newRow["编号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillOtherClassfic"][i].Bh);
                    newRow["不检查原因"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillOtherClassfic"][i].StrError);
                    newRow["检查依据"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillOtherClassfic"][i].StrRight);
                    table.Rows.Add(newRow);
                }
            }
            else
            {
                for (int i = 0; i < GlobalQingBiao.gDate.listOtherAccordCheck.Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.listOtherAccordCheck[i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.listOtherAccordCheck[i].DanWeiGCName);
                    newRow["序号"] = Convert.ToString(GlobalQingBiao.gDate.listOtherAccordCheck[i].XH);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.listOtherAccordCheck[i].ItemName);
                    newRow["问题描述"] = Convert.ToString(GlobalQingBiao.gDate.listOtherAccordCheck[i].ErrorType);
                    newRow["编号"] = Convert.ToString(GlobalQingBiao.gDate.listOtherAccordCheck[i].ErrorDescription);
                    newRow["不检查原因"] = Convert.ToString(GlobalQingBiao.gDate.listOtherAccordCheck[i].ErrorContent);
                    newRow["检查依据"] = Convert.ToString(GlobalQingBiao.gDate.listOtherAccordCheck[i].RightContent);
                    table.Rows.Add(newRow);
                }
            }
          
            return table;
        }
        /// <summary>
        /// 取费计算表
        /// </summary>
        /// <returns></returns>
        public DataTable Sheet_qfjc()
        {
            // Built for check items with Table tbl_MeasureWakmhx. The five columns after 名称 are
            // filled from NumA, NumB, StrRight, Bz2 and StrError on the IsNewQb path, and from
            // QuFeiJS, FeiLv, TouBiaoPriced, GuiDingFL_show and CalPrice otherwise.
            DataTable table = new DataTable();
            table.TableName = "取费计算表";
            table.Columns.Add("单位工程编号", typeof(string));
            table.Columns.Add("单位工程名称", typeof(string));
            table.Columns.Add("名称", typeof(string));
            table.Columns.Add("计算式", typeof(string));
            table.Columns.Add("法", typeof(string));
            table.Columns.Add("投标默认费率", typeof(string));
            table.Columns.Add("定额费率", typeof(string));
            table.Columns.Add("计算结果", typeof(string));
            if (GlobalQingBiao.gPro.IsNewQb)
            {
                // The entry read here is "PBillMeasureCalcClassfic"; every field access indexes
                // the dictionary again.
                for (int i = 0; i < GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureCalcClassfic"].Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureCalcClassfic"][i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureCalcClassfic"][i].DanWeiGCName);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureCalcClassfic"][i].Mc);
                    newRow["计算式"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureCalcClassfic"][i].NumA);
                    newRow["法"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureCalcClassfic"][i].NumB);
                    newRow["投标默认费率"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureCalcClassfic"][i].StrRight);
                    newRow["定额费率"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureCalcClassfic"][i].Bz2);
                    newRow["计算结果"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillMeasureCalcClassfic"][i].StrError);
                    table.Rows.Add(newRow);
                }
            }
            else
            {
                for (int i = 0; i < GlobalQingBiao.gDate.listQuFeiCheck.Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.listQuFeiCheck[i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.listQuFeiCheck[i].DanWeiGCName);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.listQuFeiCheck[i].QuFeiName);
                    newRow["计算式"] = Convert.ToString(GlobalQingBiao.gDate.listQuFeiCheck[i].QuFeiJS);
                    newRow["法"] = Convert.ToString(GlobalQingBiao.gDate.listQuFeiCheck[i].FeiLv);
                    newRow["投标默认费率"] = Convert.ToString(GlobalQingBiao.gDate.listQuFeiCheck[i].TouBiaoPriced);
                    newRow["定额费率"] = Convert.ToString(GlobalQingBiao.gDate.listQuFeiCheck[i].GuiDingFL_show);
                    newRow["计算结果"] = Convert.ToString(GlobalQingBiao.gDate.listQuFeiCheck[i].CalPrice);
                    table.Rows.Add(newRow);
                }
            }
          
            return table;
        }
        /// <summary>
        /// 计算错误检查
        /// </summary>
        /// <returns></returns>
        public DataTable Sheet_jscwjc()
        {
            // Built for tbl_JFYBCX items from the "PBillJsResultClassfic" entry or from
            // listMathErrors. 名称 holds Summary on one path and Formula on the other, and 编号 takes
            // StrError or CalTotalPrice.
            DataTable table = new DataTable();
            table.TableName = "计算错误检查";
            table.Columns.Add("单位工程编号", typeof(string));
            table.Columns.Add("单位工程名称", typeof(string));
            table.Columns.Add("名称", typeof(string));
            table.Columns.Add("类别", typeof(string));
            table.Columns.Add("利润", typeof(string));
            table.Columns.Add("金额", typeof(string));
            table.Columns.Add("编号", typeof(string));
            if (GlobalQingBiao.gPro.IsNewQb)
            {
                for (int i = 0; i < GlobalQingBiao.gDate.DicQDDataErrors["PBillJsResultClassfic"].Count; i++)
                {
                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillJsResultClassfic"][i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillJsResultClassfic"][i].DanWeiGCName);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillJsResultClassfic"][i].Summary);
                    newRow["类别"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillJsResultClassfic"][i].Bh);
                    newRow["利润"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillJsResultClassfic"][i].CheckType);
                    newRow["金额"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillJsResultClassfic"][i].StrRight);
                    newRow["编号"] = Convert.ToString(GlobalQingBiao.gDate.DicQDDataErrors["PBillJsResultClassfic"][i].StrError);
                    table.Rows.Add(newRow);
                }
            }
            else
            {
                for (int i = 0; i < GlobalQingBiao.gDate.listMathErrors.Count; i++)
                {

                    DataRow newRow = table.NewRow();
                    newRow["单位工程编号"] = Convert.ToString(GlobalQingBiao.gDate.listMathErrors[i].DanWeiGCNo);
                    newRow["单位工程名称"] = Convert.ToString(GlobalQingBiao.gDate.listMathErrors[i].DanWeiGCName);
                    newRow["名称"] = Convert.ToString(GlobalQingBiao.gDate.listMathErrors[i].Formula);
                    newRow["类别"] = Convert.ToString(GlobalQingBiao.gDate.listMathErrors[i].ErrorDW);
                    newRow["利润"] = Convert.ToString(GlobalQingBiao.gDate.listMathErrors[i].TSXX);
                    newRow["金额"] = Convert.ToString(GlobalQingBiao.gDate.listMathErrors[i].TotalPrice);
                    newRow["编号"] = Convert.ToString(GlobalQingBiao.gDate.listMathErrors[i].CalTotalPrice);
                    table.Rows.Add(newRow);
                }
            }
           
            return table;
        }
        /// <summary>
        /// 相同项目经理诊断
        /// </summary>
        /// <returns></returns>
        public DataTable Sheet_xmjlzj()
        {
            // Returns the table without adding it to ds, unlike the Get…Excel methods, so the
            // caller decides where it goes. Rows follow the order of gDate.listPMProject, one per
            // entry.
            DataTable table = new DataTable();
            table.TableName = "相同项目经理诊断";
            table.Columns.Add("序号", typeof(string));
            table.Columns.Add("工程名称", typeof(string));
            table.Columns.Add("项目经理姓名", typeof(string));
            table.Columns.Add("中标公示日期", typeof(string));
            table.Columns.Add("代理公告发布日期", typeof(string));
            table.Columns.Add("中标金额（万元）", typeof(string));
            table.Columns.Add("工期（天）", typeof(string));
            table.Columns.Add("工程地点", typeof(string));
            for (int i = 0; i < GlobalQingBiao.gDate.listPMProject.Count; i++)
            {
                DataRow newRow = table.NewRow();
                newRow["序号"] = Convert.ToString(GlobalQingBiao.gDate.listPMProject[i].Xu);
                newRow["工程名称"] = Convert.ToString(GlobalQingBiao.gDate.listPMProject[i].ProjectName);
                newRow["项目经理姓名"] = Convert.ToString(GlobalQingBiao.gDate.listPMProject[i].PMName);
                newRow["中标公示日期"] = Convert.ToString(GlobalQingBiao.gDate.listPMProject[i].ZhongBiaoDate);
                newRow["代理公告发布日期"] = Convert.ToString(GlobalQingBiao.gDate.listPMProject[i].PubDate);
                newRow["中标金额（万元）"] = Convert.ToString(GlobalQingBiao.gDate.listPMProject[i].ZhongBiaoMoneyDes);
                newRow["工期（天）"] = Convert.ToString(GlobalQingBiao.gDate.listPMProject[i].GongQi);
                newRow["工程地点"] = Convert.ToString(GlobalQingBiao.gDate.listPMProject[i].AreaName);
                table.Rows.Add(newRow);
            }
        
            return table;
        }
        /// <summary>
        /// 投标投资信息导出
        /// </summary>
        /// <returns></returns>
        public void GetTBTZExcel()
        {
            // Adds at most one sheet. With IsZnQb set it adds the full comparison from Excel_Bsxx;
            // otherwise it adds Excel_Qdxx, but only when something differs. Both tables carry the
            // same TableName, and the else-if keeps them from colliding in ds.
            try
            {
                //招标文件与投标人一致性
                if (GlobalQingBiao.gPro.IsZnQb)
                {
                    DataTable table1 = Excel_Bsxx();
                    ds.Tables.Add(table1);
                }
                //对比报审基本信息
                else if (GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl != "100.00%" || GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw != "100.00%" || GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj != "100.00%" || (GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage != null && GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage.Count > 0))
                {
                    // Reached when any of the three similarity strings is not exactly "100.00%",
                    // or when the message list has entries. The match is textual, so "100%" counts
                    // as a difference. Example: qdzbdl "98.50%" with the other two at "100.00%"
                    // and an empty list still exports the sheet.
                    DataTable table2 = Excel_Qdxx();
                    ds.Tables.Add(table2);
                }
            }
            catch (Exception ex)
            {
                // Unlike GetQBJGExcel, a failure here is also shown in a dialog, after which
                // ImportAll continues with the next step.
                Log.Write2LogFiles("导出清标Excel错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
                MessageForm frm = new MessageForm(@"导出清标Excel错误！", 2);
                frm.ShowDialog();
            }

        }
        /// <summary>
        /// Lays out rows by position rather than by column meaning. The six columns, which default
        /// to string when no type is given, hold a similarity block, a message block, or both, and
        /// each section's headings are written as ordinary data rows.
        /// </summary>
        private DataTable Excel_Qdxx()
        {
            DataTable table = new DataTable();
            table.Columns.Add("百分比");
            table.Columns.Add("清单值");
            table.Columns.Add("比对编码");
            table.Columns.Add("投标值");
            table.Columns.Add("单位工程编码");
            table.Columns.Add("备注");
            // This row is only attached if the similarity block runs; otherwise it is replaced at
            // the message block and never added.
            DataRow newRow = table.NewRow();
            // Tests only the three similarity values, so a mismatch in any one of them prints both
            // similarity rows in full. The empty row that follows separates them from the message
            // block.
            if (GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl != "100.00%" || GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw != "100.00%" || GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj != "100.00%")
            {
                newRow[0] = "招标人单位相似度";
                newRow[1] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl);
                newRow[2] = "招标人单位/建设单位";
                newRow[3]=Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdbdbm);
                table.Rows.Add(newRow);
                newRow = table.NewRow();
                newRow[0] = "投标文件相似度";
                newRow[1] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw);
                newRow[2] = "备案文件";
                newRow[3] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj);
                table.Rows.Add(newRow);
                newRow = table.NewRow();
                table.Rows.Add(newRow);
            }
            if (GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage != null && GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage.Count > 0)
            {
                // A heading row with five labels comes first, then one row per message in list
                // order. The sixth column is left empty in every row.
                newRow = table.NewRow();
                newRow[0] = "序号";
                newRow[1] = "强电";
                newRow[2] = "清单加密算法";
                newRow[3] = "投标单位MAC地址";
                newRow[4] = "保护号";
                table.Rows.Add(newRow);
                for (int i = 0; i < GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage.Count; i++)
                {

                    newRow = table.NewRow();
                    newRow[0] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage[i].Xh);
                    newRow[1] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage[i].Dwgc);
                    newRow[2] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage[i].Qdjmssh);
                    newRow[3] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage[i].MachineMac);
                    newRow[4] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage[i].Ypxlh);
                    table.Rows.Add(newRow);
                }
            }
          
            // The name is set after filling. Excel_Bsxx uses the same name, which is why
            // GetTBTZExcel adds only one of the two.
            table.TableName = "比对标段信息与基本信息";
            return table;
        }
        /// <summary>
        /// Builds a label/value grid from the first entry of listBidFeature and the similarity
        /// values of gTbtz_Qdxx, followed by a message list like Excel_Qdxx's. Labels sit in the
        /// even-indexed columns and each value in the column after its label.
        /// </summary>
        private DataTable Excel_Bsxx()
        {
            DataTable table = new DataTable();
            table.Columns.Add("表头", typeof(string));
            table.Columns.Add("值1");
            table.Columns.Add("值2");
            table.Columns.Add("值3");
            table.Columns.Add("值4");
            table.Columns.Add("值5");
            table.Columns.Add("值6");
            DataRow newRow = table.NewRow();
            newRow[0] = "项目名称";
            // Each value falls back to "" when listBidFeature is empty or the field converts to an
            // empty string. Only element 0 is read, so further entries never appear.
            newRow[1] = GlobalQingBiao.gDate.listBidFeature.Count < 1 ? "" : string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].PrjName)) ? "" : Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].PrjName);
            table.Rows.Add(newRow);
            newRow = table.NewRow();
            newRow[0] = "招标人";
            newRow[1] = GlobalQingBiao.gDate.listBidFeature.Count < 1 ? "" : string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].DanWeiName)) ? "" : Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].DanWeiName);
            newRow[2] = "建设单位";
            newRow[3] = GlobalQingBiao.gDate.listBidFeature.Count < 1 ? "" : string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].JianSheDanWei)) ? "" : Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].JianSheDanWei);
            table.Rows.Add(newRow);
            newRow = table.NewRow();
            newRow[0] = "标段名称";
            newRow[1] = GlobalQingBiao.gDate.listBidFeature.Count < 1 ? "" : string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].BiaoDuanName)) ? "" : Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].BiaoDuanName);
            table.Rows.Add(newRow);
            newRow = table.NewRow();
            newRow[0] = "标段编号";
            newRow[1] = GlobalQingBiao.gDate.listBidFeature.Count < 1 ? "" : string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].BiaoDuanNo)) ? "" : Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].BiaoDuanNo);
            table.Rows.Add(newRow);
            newRow = table.NewRow();
            newRow[0] = "代理单位";
            newRow[1] = GlobalQingBiao.gDate.listBidFeature.Count < 1 ? "" : string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].DaiLiName)) ? "" : Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].DaiLiName);
            newRow[2] = "开标时间";
            newRow[3] = GlobalQingBiao.gDate.listBidFeature.Count < 1 ? "" : string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].EndBiaoShuDate)) ? "" : Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].EndBiaoShuDate);
            table.Rows.Add(newRow);
            newRow = table.NewRow();
            newRow[0] = "制作单位MAC地址";
            newRow[1] = GlobalQingBiao.gDate.listBidFeature.Count < 1 ? "" : string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].TBMakeMacAddress)) ? "" : Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].TBMakeMacAddress);
            newRow[2] = "制作单位GUID";
            newRow[3] = GlobalQingBiao.gDate.listBidFeature.Count < 1 ? "" : string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].CreateGuid)) ? "" : Convert.ToString(GlobalQingBiao.gDate.listBidFeature[0].CreateGuid);
            table.Rows.Add(newRow);
            // This empty row, and the later one, separate the bid information from the comparison
            // block and the message list.
            newRow = table.NewRow();
            table.Rows.Add(newRow);
            newRow = table.NewRow();
            newRow[0] = "基本信息对比";
            table.Rows.Add(newRow);
            newRow = table.NewRow();
            newRow[0] = "比对编码";
            // These four values are written even when they equal "100.00%", whereas Excel_Qdxx
            // shows them only on a mismatch.
            newRow[1] = string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdbdbm))?"": Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdbdbm);
            newRow[2] = "相似度";
            newRow[3] = string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl)) ? "" : Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl);
            table.Rows.Add(newRow);
            newRow = table.NewRow();
            newRow[0] = "单位";
            newRow[1] = string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw)) ? "" : Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw);
            newRow[2] = "资质条件";
            newRow[3] = string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj)) ? "" : Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj);
            table.Rows.Add(newRow);
            newRow = table.NewRow();
            table.Rows.Add(newRow);
            newRow = table.NewRow();
            newRow[0] = "序号";
            newRow[1] = "强电";
            newRow[2] = "清单加密算法";
            newRow[3] = "投标单位MAC地址";
            newRow[4] = "保护号";
            table.Rows.Add(newRow);
            // Requires listTbTz_QingDanMessage to be non-null. A null list throws
            // NullReferenceException, which GetTBTZExcel catches with a log entry and a dialog,
            // and the whole sheet is dropped.
            for (int i = 0; i < GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage.Count; i++)
            {

                newRow = table.NewRow();
                newRow[0] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage[i].Xh);
                newRow[1] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage[i].Dwgc);
                newRow[2] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage[i].Qdjmssh);
                newRow[3] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage[i].MachineMac);
                newRow[4] = Convert.ToString(GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage[i].Ypxlh);
                table.Rows.Add(newRow);
            }
            table.TableName = "比对标段信息与基本信息";
            return table;
        }
        /// <summary>
        /// 报审项目：区间报价情况
        /// </summary>
        /// <returns></returns>
        public DataTable GetBFHBJExcel()
        {
            // Builds three fixed rows from gDate.BphBjInfo, using a collection initializer that
            // calls Columns.Add(name, type) for each pair. A suffix is appended only when a value
            // is present: CSXMRatio "5" becomes "5%" and CSXMBJ "1200" becomes "1200元", while an
            // empty or null value stays empty.
            try
            {
                DataTable table = new DataTable()
                {
                    TableName = "区间报价情况",
                    Columns = {
                        { "省建设主管机关的规定", typeof(string)},
                        { "备案价所在区间", typeof(string)},
                        { "备案价上浮比例 下浮比例", typeof(string)},
                        { "备案价（元）", typeof(string)},
                        { "分部分项所在区间", typeof(string)},
                        { "投标报价和备案价比值", typeof(string)},
                        { "分部分项单价（元）", typeof(string)}
                    }
                };
                DataRow newRow = table.NewRow();
                newRow[0] = "措施项目报价";
                newRow[1] = string.IsNullOrEmpty(GlobalQingBiao.gDate.BphBjInfo.CSXMRatio) ? "" : GlobalQingBiao.gDate.BphBjInfo.CSXMRatio + "%";
                newRow[2] = "措施项目报价";
                newRow[3] = string.IsNullOrEmpty(GlobalQingBiao.gDate.BphBjInfo.CSXMBJ) ? "" : GlobalQingBiao.gDate.BphBjInfo.CSXMBJ + "元";
                table.Rows.Add(newRow);
                newRow = table.NewRow();
                newRow[0] = "分部分项报价";
                newRow[1] = string.IsNullOrEmpty(GlobalQingBiao.gDate.BphBjInfo.FBFXRatio) ? "" : GlobalQingBiao.gDate.BphBjInfo.FBFXRatio + "%";
                newRow[2] = "分部分项报价";
                newRow[3] = string.IsNullOrEmpty(GlobalQingBiao.gDate.BphBjInfo.FBFXBJ) ? "" : GlobalQingBiao.gDate.BphBjInfo.FBFXBJ + "元";
                table.Rows.Add(newRow);

                // Only the total row uses the fifth and sixth columns, for BphBJRatio; the seventh
                // column stays empty in every row.
                newRow = table.NewRow();
                newRow[0] = "总报价";
                newRow[1] = string.IsNullOrEmpty(GlobalQingBiao.gDate.BphBjInfo.HightRatio) ? "" : GlobalQingBiao.gDate.BphBjInfo.HightRatio + "%";
                newRow[2] = "总报价";
                newRow[3] = string.IsNullOrEmpty(GlobalQingBiao.gDate.BphBjInfo.BphBJPrice) ? "" : GlobalQingBiao.gDate.BphBjInfo.BphBJPrice + "元";
                newRow[4] = "常规措施费占比";
                newRow[5] = string.IsNullOrEmpty(GlobalQingBiao.gDate.BphBjInfo.BphBJRatio) ? "" : GlobalQingBiao.gDate.BphBjInfo.BphBJRatio + "%";
                table.Rows.Add(newRow);
                return table;
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("导出清标结果Excel错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
                // Returns an empty, unnamed table instead of null, so the caller's Tables.Add
                // still succeeds.
                return new DataTable();
            }
        }
        /// <summary>
        /// 控制价bj
        /// </summary>
        private void GetKzjbjExcel()
        {
            // Adds four comparison sheets in a fixed order, with names distinct from one another.
            // The first new DataTable is replaced at once; dt only carries each builder's result
            // to Tables.Add.
            DataTable dt = new DataTable();
            dt = GenExcelTable_TbZj();
            ds.Tables.Add(dt);
            dt = GenExcelTable_TbDj();
            ds.Tables.Add(dt);
            dt = GenExcelTable_Rcj();
            ds.Tables.Add(dt);
            dt = GenExcelTable_CsfHj();
            ds.Tables.Add(dt);
        }
        /// <summary>
        /// 控制价比较--1-1 预算汇总信息
        /// </summary>
        private DataTable GenExcelTable_TbZj()
        {
            // The collection initializer calls Columns.Add(string) twice, giving two string
            // columns. Their names act as headers, while the row labels go in column 0 of each
            // row.
            DataTable dt = new DataTable()
            {
                Columns = { "技术标总价", "备案价文件总价" }
            };
            DataRow newRow = dt.NewRow();
            newRow[0] = "投标文件总价";
            // Requires at least two entries in listKzjBj_TbZj. With fewer, the indexer throws
            // ArgumentOutOfRangeException, which reaches ImportAll's catch.
            newRow[1] = GlobalQingBiao.gDate.listKzjBj_TbZj[0];
            dt.Rows.Add(newRow);
            DataRow newRow2 = dt.NewRow();
            newRow2[0] = "备案价文件总价";
            newRow2[1] = GlobalQingBiao.gDate.listKzjBj_TbZj[1];
            dt.Rows.Add(newRow2);
            DataRow newRow3 = dt.NewRow();
            newRow3[0] = "投备价上下浮比例";
            // The third value is optional. With exactly two entries the 投备价上下浮比例 row is still
            // added, with an empty value cell.
            if (GlobalQingBiao.gDate.listKzjBj_TbZj.Count > 2)
                newRow3[1] = GlobalQingBiao.gDate.listKzjBj_TbZj[2];
            dt.Rows.Add(newRow3);

            dt.TableName = "比对结果";
            return dt;
        }
        /// <summary>
        /// 控制价比较--1-1 预算单价信息
        /// </summary>
        private DataTable GenExcelTable_TbDj()
        {
            DataTable dt = new DataTable();
            // Row_ID is typed int and the two price columns double, and the DataRow converts the
            // strings assigned below to those types, so each must parse. Example: "12" stores 12,
            // while an empty string would throw ArgumentException.
            dt.Columns.Add("Row_ID",typeof(int));
            dt.Columns.Add("清单编码");
            dt.Columns.Add("清单名称");
            dt.Columns.Add("项目特征");
            dt.Columns.Add("技术标预算单位");
            dt.Columns.Add("技术标综合单价",typeof(double));
            dt.Columns.Add("备案价综合单价",typeof(double));
            dt.Columns.Add("比例");

            // A non-null listKzjBj_TbDjSx takes priority over listKzjBj_TbDj even when it is
            // empty, in which case the sheet has headers only.
            if (GlobalQingBiao.gDate.listKzjBj_TbDjSx == null)
            {
                for (int i = 0; i < GlobalQingBiao.gDate.listKzjBj_TbDj.Count; i++)
                {
                    DataRow newRow = dt.NewRow();
                    newRow["Row_ID"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDj[i].Row_ID);
                    newRow["清单编码"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDj[i].QingDanNO);
                    newRow["清单名称"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDj[i].QingDanName);
                    newRow["项目特征"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDj[i].XiangMuTZ);
                    newRow["技术标预算单位"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDj[i].DanWeiGCName);
                    // Empty or null prices become "0" so the double column gets a parsable value.
                    // The 备案价综合单价 cell on this path is filled from ZongHeTotalPrice.
                    newRow["技术标综合单价"] = string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDj[i].ZongHeUnitPrice)) ? "0" : Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDj[i].ZongHeUnitPrice);
                    newRow["备案价综合单价"] = string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDj[i].ZongHeTotalPrice)) ? "0" : Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDj[i].ZongHeTotalPrice);
                    newRow["比例"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDj[i].ShowUnitPercent);
                    dt.Rows.Add(newRow);
                }
            }
            else
            {
                //二次编辑过

                for (int i = 0; i < GlobalQingBiao.gDate.listKzjBj_TbDjSx.Count; i++)
                {
                    DataRow newRow = dt.NewRow();
                    newRow["Row_ID"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDjSx[i].Row_ID);
                    newRow["清单编码"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDjSx[i].QingDanNO);
                    newRow["清单名称"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDjSx[i].QingDanName);
                    newRow["项目特征"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDjSx[i].XiangMuTZ);
                    newRow["技术标预算单位"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDjSx[i].DanWeiGCName);
                    newRow["技术标综合单价"] = string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDjSx[i].ZongHeUnitPrice)) ? "0" : Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDjSx[i].ZongHeUnitPrice);
                    newRow["备案价综合单价"] = string.IsNullOrEmpty(Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDjSx[i].ZongHeTotalPrice)) ? "0" : Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDjSx[i].ZongHeTotalPrice);
                    newRow["比例"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_TbDjSx[i].ShowUnitPercent);
                    dt.Rows.Add(newRow);
                }

            }
            // Names the sheet only after filling, which is harmless because ds is not touched
            // until the table is returned.
            dt.TableName = "单价对比";
            return dt;
        }
        /// <summary>
        /// 控制价比较--1-1 预算人材机信息
        /// </summary>
        private DataTable GenExcelTable_Rcj()
        {
            // All eight columns are untyped strings, so values are stored as given without
            // conversion. As with the unit-price sheet, listKzjBj_RcjDjSx replaces listKzjBj_RcjDj
            // whenever it is not null.
            DataTable dt = new DataTable();
            dt.Columns.Add("清单编码");
            dt.Columns.Add("清单名称");
            dt.Columns.Add("项目特征");
            dt.Columns.Add("投标预算单位");
            dt.Columns.Add("技术标价人工费价");
            dt.Columns.Add("技术标价材料费价");
            dt.Columns.Add("技术标价机械费价");
            dt.Columns.Add("技术标价管理费价");
            if (GlobalQingBiao.gDate.listKzjBj_RcjDjSx == null)
            {
                for (int i = 0; i < GlobalQingBiao.gDate.listKzjBj_RcjDj.Count; i++)
                {
                    DataRow newRow = dt.NewRow();
                    newRow["清单编码"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDj[i].QingDanNO);
                    newRow["清单名称"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDj[i].QingDanName);
                    newRow["项目特征"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDj[i].XiangMuTZ);
                    newRow["投标预算单位"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDj[i].DanWeiGCName);
                    newRow["技术标价人工费价"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDj[i].ShowLaborUnitPrice);
                    newRow["技术标价材料费价"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDj[i].ShowMaterialUnitPrice);
                    newRow["技术标价机械费价"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDj[i].ShowMachineUnitPrice);
                    newRow["技术标价管理费价"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDj[i].ShowOverheadUnitPrice);
                    dt.Rows.Add(newRow);
                }
            }
            else
            {
                for (int i = 0; i < GlobalQingBiao.gDate.listKzjBj_RcjDjSx.Count; i++)
                {
                    DataRow newRow = dt.NewRow();
                    newRow["清单编码"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDjSx[i].QingDanNO);
                    newRow["清单名称"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDjSx[i].QingDanName);
                    newRow["项目特征"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDjSx[i].XiangMuTZ);
                    newRow["投标预算单位"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDjSx[i].DanWeiGCName);
                    newRow["技术标价人工费价"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDjSx[i].ShowLaborUnitPrice);
                    newRow["技术标价材料费价"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDjSx[i].ShowMaterialUnitPrice);
                    newRow["技术标价机械费价"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDjSx[i].ShowMachineUnitPrice);
                    newRow["技术标价管理费价"] = Convert.ToString(GlobalQingBiao.gDate.listKzjBj_RcjDjSx[i].ShowOverheadUnitPrice);
                    dt.Rows.Add(newRow);
                }
            }
            dt.TableName = "人材机单价对比";
            return dt;
        }


        /// <summary>
        /// 控制价比较--1-1 预算措施费汇总
        /// </summary>
        private DataTable GenExcelTable_CsfHj()
        {
            // Same three-row layout as GenExcelTable_TbZj, reading listKzjBj_CsfHj: the first two
            // entries are required and the third is optional. Its TableName differs, so both
            // sheets can sit in ds together.
            DataTable dt = new DataTable()
            {
                Columns = { "技术标措施总价", "备案价文件措施总价" }
            };
            DataRow newRow = dt.NewRow();
            newRow[0] = "投标文件总价";
            newRow[1] = GlobalQingBiao.gDate.listKzjBj_CsfHj[0];
            dt.Rows.Add(newRow);
            DataRow newRow2 = dt.NewRow();
            newRow2[0] = "备案价文件总价";
            newRow2[1] = GlobalQingBiao.gDate.listKzjBj_CsfHj[1];
            dt.Rows.Add(newRow2);
            DataRow newRow3 = dt.NewRow();
            newRow3[0] = "投备价上下浮比例";
            if (GlobalQingBiao.gDate.listKzjBj_CsfHj.Count > 2)
                newRow3[1] = GlobalQingBiao.gDate.listKzjBj_CsfHj[2];
            dt.Rows.Add(newRow3);

            dt.TableName = "预算比对结果";
            return dt;
        }
        //清单表-企业信用数据
        public void GetQYXYExcel()
        {
            // Adds the 不良行为 sheet to ds. Any failure, such as listBadBehavior being null, is
            // logged and shown in a dialog, and ds keeps the sheets it already has.
            try
            {
                DataTable dt = GenQYXYExcelTable();
                ds.Tables.Add(dt);
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("导出清单表-企业信用数据Excel错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
                MessageForm frm = new MessageForm(@"导出投标人诊断信息Excel错误！", 2);
                frm.ShowDialog();
            }

        }
        /// <summary>
        /// 企业信用
        /// </summary>
        private DataTable GenQYXYExcelTable()
        {
            // 序号 is an int column, so Xu is turned into text and then back into an int by the
            // DataRow, and a non-numeric Xu throws. The other three columns take their fields
            // directly, without Convert.ToString.
            DataTable dt = new DataTable();
            dt.Columns.Add("序号", typeof(int));
            dt.Columns.Add("不良行为名称");
            dt.Columns.Add("投诉处理单位");
            dt.Columns.Add("公布时间");
            for (int i = 0; i < GlobalQingBiao.gDate.listBadBehavior.Count; i++)
            {
                DataRow newRow = dt.NewRow();
                newRow["序号"] = Convert.ToString(GlobalQingBiao.gDate.listBadBehavior[i].Xu);
                newRow["不良行为名称"] = GlobalQingBiao.gDate.listBadBehavior[i].BadBehaviorTitle;
                newRow["投诉处理单位"] = GlobalQingBiao.gDate.listBadBehavior[i].Person;
                newRow["公布时间"] = GlobalQingBiao.gDate.listBadBehavior[i].PubDate;
                dt.Rows.Add(newRow);
            }
            dt.TableName = "不良行为";
            return dt;
        }
        //原件告警导出Excel
        public void GetYJTXExcel()
        {
            try
            {
                // The sheet is only added when listOriginalWarn has entries, so a project with no
                // warnings gets no 原件告警 sheet. A null list throws here and is reported by the
                // catch below.
                if (GlobalQingBiao.gDate.listOriginalWarn.Count > 0)
                {
                    DataTable dt = GenYJTXExcelTable();
                    ds.Tables.Add(dt);
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("导出原件告警Excel错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
                MessageForm frm = new MessageForm(@"导出投标人诊断信息Excel错误！", 2);
                frm.ShowDialog();
            }

        }
        /// <summary>
        /// 原件告警
        /// </summary>
        private DataTable GenYJTXExcelTable()
        {
            // Three untyped columns with one row per warning, in list order.
            DataTable dt = new DataTable();
            dt.Columns.Add("序号");
            dt.Columns.Add("所在页码");
            dt.Columns.Add("详细信息");
            for (int i = 0; i < GlobalQingBiao.gDate.listOriginalWarn.Count; i++)
            {
                DataRow newRow = dt.NewRow();
                newRow["序号"] = Convert.ToString(GlobalQingBiao.gDate.listOriginalWarn[i].Xu);
                newRow["所在页码"] = Convert.ToString(GlobalQingBiao.gDate.listOriginalWarn[i].PageNo);
                newRow["详细信息"] = Convert.ToString(GlobalQingBiao.gDate.listOriginalWarn[i].Details);
                dt.Rows.Add(newRow);
            }
            dt.TableName = "原件告警";
            return dt;
        }
        //按标要求诊断结果
        public void GetABYHExcel()
        {
            try
            {
                // Adds the summary here only in the case ImportAll did not, so dtExcel reaches ds
                // once whenever either check flag is on.
                if (!GlobalQingBiao.gPro.IsEcoCheck && GlobalQingBiao.gPro.IsTecCheck)
                    ds.Tables.Add(this.Sheet_qbjghz());
                // Searches the folder returned by AnBiaoHelper.GetAnBiaoFilePath for files
                // matching 大纲*.zip. Directory.GetFiles throws if that folder is missing; the catch
                // only logs it, and the summary added just above stays in ds.
                string[] fileNames = Directory.GetFiles(AnBiaoHelper.GetAnBiaoFilePath().anBiaoFilePath, "大纲*" + ".zip");

                // With no matching file, neither the result sheet nor the detail sheets are added,
                // even when listAnBiaoErrDetail has entries.
                if (fileNames.Length != 0)
                {
                    //Sheet_安标检查结果表单
                    ds.Tables.Add(GetAnBiaoTable(fileNames));

                    //Sheet_安标检查结果详情
                    if (GlobalQingBiao.gDate.listAnBiaoErrDetail.Count > 0)
                    {
                        foreach (QingBiao_Data_AnBiaoErrDetail anBiaoErrDetail in GlobalQingBiao.gDate.listAnBiaoErrDetail)
                        {
                            // Each error detail becomes its own sheet, named from its first check
                            // point. Two details with the same cleaned name throw
                            // DuplicateNameException, which ends the loop, and the earlier detail
                            // sheets remain.
                            ds.Tables.Add(GetAnBiaoErrDatilaTable(anBiaoErrDetail));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("导出清标按标要求诊断Excel错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }

        }
        /// <summary>
        /// 安标检查结果表单
        /// </summary>
        /// <param name="anBiaoFath"></param>
        /// <returns></returns>
        public DataTable GetAnBiaoTable(string[] anBiaoFath)
        {
            // Walks the check list and pairs each entry with its requirement and its result.
            // Requirements are looked up by the entry's value and results by its key, so both
            // dictionaries must hold those keys or KeyNotFoundException is thrown.
            DataTable dt = new DataTable();
            dt.Columns.Add("清单名称", typeof(string));
            dt.Columns.Add("检查结果", typeof(string));
            Dictionary<string, string> checkList = AnBiaoHelper.GetCheckList();
            Dictionary<string, string> checkListRequirement = AnBiaoHelper.GetCheckListRequirement();
            Dictionary<string, string> checkListResult = AnBiaoHelper.GetCheckListResult(anBiaoFath);
            //检查结果为空按异常处理

            if (checkListResult.Count > 0)
            {
                // When checkListResult is empty, this loop is skipped and the sheet has headers
                // only, with no rows marked 异常.
                foreach (KeyValuePair<string, string> pair in checkList)
                {
                    DataRow newRow = dt.NewRow();
                    // The name cell holds two lines joined by CRLF. For a value "X" with
                    // requirement "R", it reads "X检查" and then "检查要求：R".
                    newRow["清单名称"] = pair.Value + "检查" + "\r\n" + "检查要求：" + checkListRequirement[pair.Value];
                    // Only an exact "相符" is written as "符合"; any other result, including an empty
                    // one, becomes "异常".
                    newRow["检查结果"] = !string.IsNullOrEmpty(checkListResult[pair.Key]) && checkListResult[pair.Key] == "相符" ? "符合" : "异常";
                    dt.Rows.Add(newRow);
                }
            }

            // Every call returns the same name, so at most one result sheet can sit in a DataSet.
            dt.TableName = "Sheet_安标检查结果表单";
            return dt;
        }
        /// <summary>
        /// Builds one sheet listing every error of a single check-point entry, in list order, with
        /// columns taken from each CheckPointError.
        /// </summary>
        public DataTable GetAnBiaoErrDatilaTable(QingBiao_Data_AnBiaoErrDetail anBiaoErrDetail)
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("检查项点", typeof(string));
            dt.Columns.Add("检查内容", typeof(string));
            dt.Columns.Add("提示", typeof(string));
            dt.Columns.Add("描述", typeof(string));
            dt.Columns.Add("文件", typeof(string));
            // The 页码 column exists only when gPro.CityCode starts with "42". The row loop tests
            // the same condition, so it never writes to a column that was not added.
            if (GlobalQingBiao.gPro.CityCode.StartsWith("42"))
            {
                dt.Columns.Add("页码", typeof(string));
            }
            dt.Columns.Add("段落号", typeof(string));
            dt.Columns.Add("段落内轮廊线号", typeof(string));
            // The sheet name comes from the first error's CheckPointName, or from "" when the list
            // is empty, in which case the sheet has headers only.
            string checkPointName = anBiaoErrDetail.listAnBiaoErrDetail.Count > 0 ?
                anBiaoErrDetail.listAnBiaoErrDetail.First().CheckPointName : "";
            if (anBiaoErrDetail.listAnBiaoErrDetail.Count > 0)
            {
                foreach (CheckPointError item in anBiaoErrDetail.listAnBiaoErrDetail)
                {
                    DataRow newRow = dt.NewRow();
                    newRow["检查项点"] = item.CheckPointName;
                    newRow["检查内容"] = item.CheckPointRequirement;
                    newRow["提示"] = item.ErrorSummary;
                    newRow["描述"] = item.ErrorSummaryDetail;
                    newRow["文件"] = item.DocName;
                    if (GlobalQingBiao.gPro.CityCode.StartsWith("42"))
                    {
                        newRow["页码"] = item.ErrorPage;
                    }
                    newRow["段落号"] = item.ErrorParagraph;
                    newRow["段落内轮廊线号"] = item.ErrorRun;
                    dt.Rows.Add(newRow);
                }
            }
            // Removes '-', '/', '\' and spaces from the check-point name, so "A-1/ B" becomes
            // "列表_A1B". An empty list gives plain "列表_", so two empty details would clash in ds.
            dt.TableName = @"列表_" + checkPointName.Replace("-", "").Replace("/", "").Replace("\\", "").Replace(" ", "");
            return dt;
        }
    }
}
