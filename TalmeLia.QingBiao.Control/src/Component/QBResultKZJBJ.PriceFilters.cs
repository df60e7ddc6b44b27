/*
 * Filters the price-comparison grids by a number typed by the user. It then rebinds each grid to
 * either a filtered copy or the full shared list in GlobalQingBiao.gDate. Which list is used
 * depends on the current treeNodeName and on the compare operator or button. After each rebind,
 * the KZJBJTBJDGridList field is replaced by the result of formHelper.SetToolTip. The combo-box
 * handlers only switch label text and visibility. Exceptions are logged and not rethrown, so a
 * failed filter leaves the grid on its previous data source.
 */
using DSkin;
using DSkin.Controls;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
namespace TalmeLia.QingBiao.Control.Component
{
    public partial class QBResultKZJBJ : DSkinUserControl
	{
		/// <summary>
		/// Rebinds KZJBJTBJDGridList from the node name and compareType; an empty xflTextBox resets
		/// it to the unfiltered list for two node names.
		/// </summary>
		private void DJGridCECompare(string compareType)
		{
			try
			{
				if (this.xflTextBox.Text == "")
				{
					if (this.treeNodeName == "工程清单评标结果")
					{
						this.KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_TbDj;
					}
					else if (this.treeNodeName == "措施清单评标结果")
					{
						this.KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_CsfDj;
					}
				}
				else if (this.treeNodeName == "投标单位合同价评分统计")
				{
					// Each of "=", ">" and "<" selects its own predicate. Any other operator
					// string binds the full list.
					if (compareType == "=")
					{
						// ToList makes a new list holding the matching rows, while the fallback
						// branches bind the shared global list itself.
						this.KZJBJTBJDGridList.DataSource = ((from p in GlobalQingBiao.gDate.listKzjBj_TbDj
						where this.IsTbPriceGapBelow(p)
						select p).ToList<QingBiao_Data_KzjBj_TbDj>());
					}
					else if (compareType == ">")
					{
						this.KZJBJTBJDGridList.DataSource = ((from p in GlobalQingBiao.gDate.listKzjBj_TbDj
						where this.IsTbPriceGapAbove(p)
						select p).ToList<QingBiao_Data_KzjBj_TbDj>());
					}
					else if (compareType == "<")
					{
						this.KZJBJTBJDGridList.DataSource = ((from p in GlobalQingBiao.gDate.listKzjBj_TbDj
						where this.IsTbPriceGapEqual(p)
						select p).ToList<QingBiao_Data_KzjBj_TbDj>());
					}
					else
					{
						this.KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_TbDj;
					}
				}
				else if (this.treeNodeName == "措施费用报价评分统计")
				{
					if (compareType == "=")
					{
						this.KZJBJTBJDGridList.DataSource = ((from p in GlobalQingBiao.gDate.listKzjBj_CsfDj
						where this.IsCsfPriceGapBelow(p)
						select p).ToList<QingBiao_Data_KzjBj_CsfDj>());
					}
					else if (compareType == ">")
					{
						this.KZJBJTBJDGridList.DataSource = ((from p in GlobalQingBiao.gDate.listKzjBj_CsfDj
						where this.IsCsfPriceGapAbove(p)
						select p).ToList<QingBiao_Data_KzjBj_CsfDj>());
					}
					else if (compareType == "<")
					{
						this.KZJBJTBJDGridList.DataSource = ((from p in GlobalQingBiao.gDate.listKzjBj_CsfDj
						where this.IsCsfPriceGapEqual(p)
						select p).ToList<QingBiao_Data_KzjBj_CsfDj>());
					}
					else
					{
						this.KZJBJTBJDGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_CsfDj;
					}
				}
				// Runs even when no node-name branch matched and DataSource was left as it was.
				// The returned control replaces the field, so later code sees SetToolTip's result.
				this.KZJBJTBJDGridList = this.formHelper.SetToolTip(this.KZJBJTBJDGridList, false);
			}
			catch (Exception ex)
			{
				// Logging replaces propagation: a FormatException or null-reference from the
				// predicates ends here and the grid keeps its old source.
				Log.Write2LogFiles("评标结果详情中DJGrid差额设置Error，SelctType：" + compareType + "，错误信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
			}
		}

		/// <summary>
		/// Left-click filter that keeps labour/material/machine rows where any one of the four
		/// displayed unit prices is below the threshold.
		/// </summary>
		private void XFLRCJXYBtn_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				try
				{
					// Filled completely before it is bound, so an exception partway through the
					// loop never shows a half-filtered grid.
					List<QingBiao_Data_KzjBj_RcjDj> matchedRows = new List<QingBiao_Data_KzjBj_RcjDj>();
					if (this.XFLRCJXYTBox.Text != "")
					{
						foreach (QingBiao_Data_KzjBj_RcjDj rcjRow in GlobalQingBiao.gDate.listKzjBj_RcjDj)
						{
							// The currency suffix is stripped before parsing, and the row matches
							// if one field is enough. Example: threshold "10", material "12.5元",
							// labour "8元": 12.5<10 is false, 8<10 is true, so the row is kept. A
							// null price field throws here.
							if (Convert.ToDouble(rcjRow.ShowMaterialUnitPrice.Replace("元", "")) < Convert.ToDouble(this.XFLRCJXYTBox.Text) || Convert.ToDouble(rcjRow.ShowLaborUnitPrice.Replace("元", "")) < Convert.ToDouble(this.XFLRCJXYTBox.Text) || Convert.ToDouble(rcjRow.ShowMachineUnitPrice.Replace("元", "")) < Convert.ToDouble(this.XFLRCJXYTBox.Text) || Convert.ToDouble(rcjRow.ShowOverheadUnitPrice.Replace("元", "")) < Convert.ToDouble(this.XFLRCJXYTBox.Text))
							{
								matchedRows.Add(rcjRow);
							}
						}
						this.KZJBJRCJGridList.DataSource = matchedRows;
						this.KZJBJTBJDGridList = this.formHelper.SetToolTip(this.KZJBJTBJDGridList, false);
					}
					else
					{
						// An empty threshold restores the unfiltered shared list.
						this.KZJBJRCJGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_RcjDj;
						this.KZJBJTBJDGridList = this.formHelper.SetToolTip(this.KZJBJTBJDGridList, false);
					}
				}
				catch (Exception ex)
				{
					Log.Write2LogFiles("评标结果详情中RCJ限额设置Error，错误信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
				}
			}
		}

		/// <summary>
		/// Same flow as the below-threshold button, but a row is kept when any of the four prices
		/// is greater than the value in XFLRCJDYTBox.
		/// </summary>
		private void XFLRCJDYBtn_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				try
				{
					List<QingBiao_Data_KzjBj_RcjDj> matchedRows = new List<QingBiao_Data_KzjBj_RcjDj>();
					if (this.XFLRCJDYTBox.Text != "")
					{
						foreach (QingBiao_Data_KzjBj_RcjDj rcjRow in GlobalQingBiao.gDate.listKzjBj_RcjDj)
						{
							// Example: threshold "10", prices "8元", "9元", "15元", "3元": only 15>10
							// holds, and that single match is enough to keep the row.
							if (Convert.ToDouble(rcjRow.ShowMaterialUnitPrice.Replace("元", "")) > Convert.ToDouble(this.XFLRCJDYTBox.Text) || Convert.ToDouble(rcjRow.ShowLaborUnitPrice.Replace("元", "")) > Convert.ToDouble(this.XFLRCJDYTBox.Text) || Convert.ToDouble(rcjRow.ShowMachineUnitPrice.Replace("元", "")) > Convert.ToDouble(this.XFLRCJDYTBox.Text) || Convert.ToDouble(rcjRow.ShowOverheadUnitPrice.Replace("元", "")) > Convert.ToDouble(this.XFLRCJDYTBox.Text))
							{
								matchedRows.Add(rcjRow);
							}
						}
						this.KZJBJRCJGridList.DataSource = matchedRows;
						this.KZJBJTBJDGridList = this.formHelper.SetToolTip(this.KZJBJTBJDGridList, false);
					}
					else
					{
						this.KZJBJRCJGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_RcjDj;
						this.KZJBJTBJDGridList = this.formHelper.SetToolTip(this.KZJBJTBJDGridList, false);
					}
				}
				catch (Exception ex)
				{
					Log.Write2LogFiles("评标结果详情中RCJ大于设置Error，错误信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
				}
			}
		}

		/// <summary>
		/// Same flow again with exact equality against XFLRCJDDYTBox. Both sides are parsed first,
		/// so "10" matches "10.00元".
		/// </summary>
		private void XFLRCJDDYBtn_MouseClick(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				try
				{
					List<QingBiao_Data_KzjBj_RcjDj> matchedRows = new List<QingBiao_Data_KzjBj_RcjDj>();
					if (this.XFLRCJDDYTBox.Text != "")
					{
						foreach (QingBiao_Data_KzjBj_RcjDj rcjRow in GlobalQingBiao.gDate.listKzjBj_RcjDj)
						{
							// Compares parsed doubles exactly, so a price equals the threshold
							// only if the parsed values are identical.
							if (Convert.ToDouble(rcjRow.ShowMaterialUnitPrice.Replace("元", "")) == Convert.ToDouble(this.XFLRCJDDYTBox.Text) || Convert.ToDouble(rcjRow.ShowLaborUnitPrice.Replace("元", "")) == Convert.ToDouble(this.XFLRCJDDYTBox.Text) || Convert.ToDouble(rcjRow.ShowMachineUnitPrice.Replace("元", "")) == Convert.ToDouble(this.XFLRCJDDYTBox.Text) || Convert.ToDouble(rcjRow.ShowOverheadUnitPrice.Replace("元", "")) == Convert.ToDouble(this.XFLRCJDDYTBox.Text))
							{
								matchedRows.Add(rcjRow);
							}
						}
						this.KZJBJRCJGridList.DataSource = matchedRows;
						this.KZJBJTBJDGridList = this.formHelper.SetToolTip(this.KZJBJTBJDGridList, false);
					}
					else
					{
						this.KZJBJRCJGridList.DataSource = GlobalQingBiao.gDate.listKzjBj_RcjDj;
						this.KZJBJTBJDGridList = this.formHelper.SetToolTip(this.KZJBJTBJDGridList, false);
					}
				}
				catch (Exception ex)
				{
					Log.Write2LogFiles("评标结果详情中RCJ大于设置Error，错误信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
				}
			}
		}

		private void XFLDYTBox_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
		{
		}

		private void combSelectType_TextChanged(object sender, EventArgs e)
		{
			// The null check falls through to the default label text when nothing is selected,
			// rather than throwing.
			if (this.combSelectType.SelectedDuiControl != null && this.combSelectType.SelectedDuiControl.Text == "允许投标人偏离")
			{
				this.BFHTBJDDDYLbl.Text = "限定投标人的报价不允许低于";
				return;
			}
			this.BFHTBJDDDYLbl.Text = "限定投标人的报价不允许等于";
		}

		private void combCompareType_TextChanged(object sender, EventArgs e)
		{
			// symbolLbl is visible only for the one compare mode tested here and is hidden for
			// every other selection or none.
			if (this.combCompareType.SelectedDuiControl != null && this.combCompareType.SelectedDuiControl.Text == "差额设置")
			{
				this.symbolLbl.Visible = true;
				return;
			}
			this.symbolLbl.Visible = false;
		}

		/// <summary>
		/// Standard designer dispose: the component container is released only on explicit
		/// disposal, then the base control cleans up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
