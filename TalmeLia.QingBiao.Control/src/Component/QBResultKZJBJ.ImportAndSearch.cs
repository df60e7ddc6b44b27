/*
 * Builds and filters the price-adjustment grids of this control and starts the import flow for a
 * price-adjustment file. SetKzjGrid lays out the columns of one of two grids for the chosen
 * adjustment type and binds it to the matching list held in GlobalQingBiao.gDate. The search
 * handlers later rebind the second grid to a filtered copy of one of those lists, or to the full
 * list, chosen by treeNodeName and two combo boxes. The import handler builds the file filter from
 * the area's suffix setting, asks for confirmation and hands the chosen file to a QingBiaoProcess
 * dialog. Every rebinding is followed by formHelper.SetToolTip, whose returned grid replaces the
 * field.
 */
using Aspose.Words.Tables;
using DSkin;
using DSkin.Controls;
using DSkin.DirectUI;
using DSkin.Forms;
using TalmeLia.QingBiao.Control.App;
using Alvorio.CommonUI.Forms;
using Util = Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.QB.QingBiaoCommon;
using static Alvorio.QB.QingBiaoCommon.MyEnum;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace TalmeLia.QingBiao.Control.Component
{
    public partial class QBResultKZJBJ : DSkinUserControl
    {
        /// <summary>
        /// Both grids lose their columns first, so after a call only the grid for the given type
        /// has columns, and a type outside the three branches leaves both empty. The 土建 and 措施费
        /// types share the second grid and an identical column layout; only the bound list differs.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        private void SetKzjGrid(KzjType kzjType)
        {
            // The same colour is used for the header borders and passed to every GetColumn call,
            // so header and columns match.
            Color color = Color.FromArgb(169, 187, 239);
            KZJBJRCJGridList.InnerColumnHeadBaseControl.Borders.AllColor = color;
            KZJBJRCJGridList.InnerColumnHeadBaseControl.Borders.AllWidth = 1;
            KZJBJTBJDGridList.InnerColumnHeadBaseControl.Borders.AllColor = color;
            KZJBJTBJDGridList.InnerColumnHeadBaseControl.Borders.AllWidth = 1;

            // Clearing first keeps repeated calls, such as switching type, from stacking duplicate
            // columns.
            KZJBJRCJGridList.Columns.Clear();
            KZJBJTBJDGridList.Columns.Clear();

            if (kzjType == KzjType.人材机调价)
            {
                // Widths are fractions of the grid's current width and sum to 1.0
                // (0.15+0.1+0.13+0.1+0.13+0.12+0.12+0.15). With a 1000 px grid the first column
                // gets 150 px.
                KZJBJRCJGridList.Columns.Add(formHelper.GetColumn("材料机名称", "材料机名称", Convert.ToInt32(KZJBJRCJGridList.Width * 0.15), color, true, ""));
                KZJBJRCJGridList.Columns.Add(formHelper.GetColumn("影响因数", "影响因数", Convert.ToInt32(KZJBJRCJGridList.Width * 0.1), color, true, ""));
                KZJBJRCJGridList.Columns.Add(formHelper.GetColumn("波动前价格（元）", "波动前价格(元)", Convert.ToInt32(KZJBJRCJGridList.Width * 0.13), color, true, ""));
                KZJBJRCJGridList.Columns.Add(formHelper.GetColumn("波动前数量", "波动前数量", Convert.ToInt32(KZJBJRCJGridList.Width * 0.1), color, true, ""));
                // The amount columns read their own amount fields, separate from the price fields.
                KZJBJRCJGridList.Columns.Add(formHelper.GetColumn("波动前金额（元）", "波动前金额（元）", Convert.ToInt32(KZJBJRCJGridList.Width * 0.13), color, true, ""));
                KZJBJRCJGridList.Columns.Add(formHelper.GetColumn("波动后价格（元）", "波动后价格(元)", Convert.ToInt32(KZJBJRCJGridList.Width * 0.12), color, true, ""));
                KZJBJRCJGridList.Columns.Add(formHelper.GetColumn("波动后数量", "波动后数量", Convert.ToInt32(KZJBJRCJGridList.Width * 0.12), color, true, ""));
                // The last column takes 3 px less than its share, so with a 1000 px grid it gets
                // 147 px instead of 150.
                KZJBJRCJGridList.Columns.Add(formHelper.GetColumn("波动后金额（元）", "波动后金额（元）", Convert.ToInt32(KZJBJRCJGridList.Width * 0.15 - 3), color, true, ""));

                // ColumnFill is set before the data source is bound, and the widths are computed
                // from the width at the time of the call.
                KZJBJRCJGridList.ColumnFill = true;
                KZJBJRCJGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_RcjDj;
                // SetToolTip returns the grid, and the field is reassigned from that return value,
                // so later code uses what it hands back.
                KZJBJRCJGridList = formHelper.SetToolTip(KZJBJRCJGridList, false);
            }
            else if (kzjType == KzjType.土建工程调价)
            {
                // These fractions also sum to 1.0 (0.05+0.15+0.15+0.15+0.12+0.1+0.15+0.13), with
                // the last column trimmed by 3 px.
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("序号", "序号", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.05), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("项目名称", "项目名称", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.15), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("清单中项目特征", "清单中项目特征", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.15), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("清单项描述", "清单项描述", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.15), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("工程量", "工程量", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.12), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("规则代码", "规则代码", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.1), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("规则名称", "规则名称", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.15), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("变化前数值", "变化前数值", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.13 - 3), color, true, ""));

                KZJBJTBJDGridList.ColumnFill = true;
                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_TbDj;
                KZJBJTBJDGridList = formHelper.SetToolTip(KZJBJTBJDGridList, false);
            }
            else if (kzjType == KzjType.措施费调价)
            {
                // The layout is the same as the 土建 branch; only listKzjBj_CsfDj is bound instead
                // of listKzjBj_TbDj.
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("序号", "序号", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.05), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("项目名称", "项目名称", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.15), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("清单中项目特征", "清单中项目特征", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.15), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("清单项描述", "清单项描述", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.15), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("工程量", "工程量", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.12), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("规则代码", "规则代码", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.1), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("规则名称", "规则名称", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.15), color, true, ""));
                KZJBJTBJDGridList.Columns.Add(formHelper.GetColumn("变化前数值", "变化前数值", Convert.ToInt32(KZJBJTBJDGridList.Width * 0.13 - 3), color, true, ""));
                KZJBJTBJDGridList.ColumnFill = true;
                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_CsfDj;
                KZJBJTBJDGridList = formHelper.SetToolTip(KZJBJTBJDGridList, false);
            }
        }

        /// <summary>
        /// Only a left click starts the import; any other button does nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

        private void ImportKzjPictureBoxBtn_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                string importFileFilter = "";
                // Only the first matching entry, the one with the lowest SortCode, supplies the
                // allowed suffixes.
                var lst = GlobalQingBiao.gInfo.listQingBiaoInfo.Where(IsSameArea).OrderBy(n => n.SortCode)
                            .ToList();
                if (lst.Count > 0)
                {
                    var listString = new List<string>();
                    // Union with an empty list drops repeated suffixes and keeps their order. For
                    // example ".xml,.zip,.xml" becomes "*.xml;*.zip" after the next step. When no
                    // entry matches, the filter patterns stay empty.
                    listString = listString.Union(lst[0].KZJSuffix.Split(',')).ToList();
                    if (listString.Count > 0)
                        importFileFilter = string.Join(";", listString.Select(n => "*" + n));
                }

                // This is the Microsoft.Win32 dialog, whose ShowDialog returns a nullable bool, so
                // the comparison with true treats both cancel and null as no selection.
                Microsoft.Win32.OpenFileDialog importKzjQingBiaoFileDialog = new Microsoft.Win32.OpenFileDialog();
                importKzjQingBiaoFileDialog.Multiselect = false;
                importKzjQingBiaoFileDialog.Title = "\\指标维护\\";
                // Both filter entries use the same pattern list, so the second one does not widen
                // the choice.
                importKzjQingBiaoFileDialog.Filter = "请选择导入的文件|" + importFileFilter + "|所有文件|" + importFileFilter;
                if (importKzjQingBiaoFileDialog.ShowDialog() == true)
                {
                    string filename = Path.GetFileName(importKzjQingBiaoFileDialog.FileName);
                    // The shortened name only feeds the prompt text. For example,
                    // "abcdefghijklmn.xml" becomes "abcdefghij...".
                    if (filename.Length > 10)
                    {
                        filename = filename.Substring(0, 10) + "...";
                    }
                    string tipMsg = "正在进入【" + Path.GetFileName(importKzjQingBiaoFileDialog.FileName) + "】流程，若昵称看不全，请将窗口放大，或部分昵称为“" + filename + "”";
                    // Anything other than OK in the confirmation dialog ends the handler before
                    // any process is created.
                    if ((new ConfirmDialogForm("操作指引", "您是否要继续操作【" + tipMsg + "】？", Path.GetFileName(importKzjQingBiaoFileDialog.FileName))).ShowDialog(this) != DialogResult.OK)
                    {
                        return;
                    }

                    // The process receives the current bid and tender file paths, the area code,
                    // both forms, the "infoCheck" mode string and the full path of the chosen
                    // file.
                    QingBiaoProcess importKzjProcess = new QingBiaoProcess(
                        GlobalQingBiao.gPro.TBFilePath,
                        GlobalQingBiao.gPro.ZBFilePath,
                        GlobalQingBiao.gPro.AreaCode,
                        ResultForm,
                        baseForm,
                    "infoCheck",
                        importKzjQingBiaoFileDialog.FileName);
                    // The result form is hidden before the process opens modally over baseForm.
                    ResultForm.Hide();
                    importKzjProcess.ShowDialog(baseForm);
                }
            }
        }

        /// <summary>
        /// The search uses the text box and two combo boxes: one picks the field (bill code or item
        /// description) and the other picks how to compare.
        /// </summary>
        private void SearchBtn_MouseClick(object sender, MouseEventArgs e)
        {
            // Contains is used instead of equality, so any text that still includes the
            // placeholder phrase counts as empty input.
            if (xflTextBox.Text.Contains("编号/名称/特征/描述模糊搜索"))
            {
                MessageForm samMessage = new MessageForm("请输入要搜索的字符", 2);
                samMessage.ShowDialog();
                return;
            }
            // If either combo box has no selection, the grid goes back to the full list for the
            // current tree node. A node other than 土建 or 措施费 leaves the data source unchanged.
            if (combSelectType.SelectedDuiControl == null || combCompareType.SelectedDuiControl == null)
            {
                if (treeNodeName == "土建")
                {
                    KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_TbDj;
                }
                else if (treeNodeName == "措施费")
                {
                    KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_CsfDj;
                }

                KZJBJTBJDGridList = formHelper.SetToolTip(KZJBJTBJDGridList, false);
                return;
            }

            // The two selected texts are joined into one key, for example "清单编码" + "包含" gives
            // "清单编码包含".
            string combineStr = combSelectType.SelectedDuiControl.Text + combCompareType.SelectedDuiControl.Text;
            switch (combineStr)
            {
                case "清单编码等于":
                    DJGridXFLCompare("等于");
                    return;
                case "清单编码包含":
                    DJGridXFLCompare("包含");
                    return;
                case "清单编码开头是":
                    // The UI wording "开头是" is passed on as "开始是", because that is the value the
                    // compare methods switch on.
                    DJGridXFLCompare("开始是");
                    return;
                case "清单项描述等于":
                    DJGridCECompare("等于");
                    return;
                case "清单项描述包含":
                    DJGridCECompare("包含");
                    return;
                case "清单项描述开头是":
                    DJGridCECompare("开始是");
                    return;

            }

            // A combination that matches no case falls through to here and shows the full list
            // again.
            if (treeNodeName == "土建")
            {
                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_TbDj;
            }
            else if (treeNodeName == "措施费")
            {
                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_CsfDj;
            }


            KZJBJTBJDGridList = formHelper.SetToolTip(KZJBJTBJDGridList, false);
        }

        /// <summary>
        /// Filters the current node's list by each row's Number field, using the given compare
        /// mode, and binds the result to the grid.
        /// </summary>
        private void DJGridXFLCompare(string compareType)
        {
            try
            {
                // An empty text box shows the full list whatever the compare mode.
                if (xflTextBox.Text == "")
                {
                    if (treeNodeName == "土建")
                    {
                        KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_TbDj;
                    }
                    else if (treeNodeName == "措施费")
                    {
                        KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_CsfDj;
                    }
                }
                else
                {
                    if (treeNodeName == "土建")
                    {
                        switch (compareType)
                        {
                            case "等于":
                                // ToList binds a new filtered list, so the list in
                                // GlobalQingBiao.gDate is not changed and the grid does not follow
                                // later changes to it.
                                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_TbDj.Where(n => n.Number == xflTextBox.Text).ToList();
                                break;
                            case "包含":
                                // Contains does an ordinal, case-sensitive match. For example, the
                                // search text "0101" keeps the Number "010101001".
                                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_TbDj.Where(n => n.Number.Contains(xflTextBox.Text)).ToList();
                                break;
                            case "开始是":
                                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_TbDj.Where(n => n.Number.StartsWith(xflTextBox.Text)).ToList();
                                break;
                            // An unknown mode shows the full list instead of an empty grid.
                            default:
                                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_TbDj;
                                break;

                        }
                    }
                    else if (treeNodeName == "措施费")
                    {
                        switch (compareType)
                        {
                            case "等于":
                                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_CsfDj.Where(n => n.Number == xflTextBox.Text).ToList();
                                break;
                            case "包含":
                                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_CsfDj.Where(n => n.Number.Contains(xflTextBox.Text)).ToList();
                                break;
                            case "开始是":
                                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_CsfDj.Where(n => n.Number.StartsWith(xflTextBox.Text)).ToList();
                                break;
                            default:
                                KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_CsfDj;
                                break;

                        }
                    }

                }
                // Tooltips are rebuilt after every rebinding, including the empty-text case.
                KZJBJTBJDGridList = formHelper.SetToolTip(KZJBJTBJDGridList, false);
            }
            catch (Exception ex)
            {
                // Any exception while filtering or binding is written to the log files and not
                // rethrown. The grid keeps its data source if the failure happens before the
                // assignment.
                Util.Log.Write2LogFiles("过滤数据库中【"+ compareType + "】数据发生异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }

        }


    }
}
