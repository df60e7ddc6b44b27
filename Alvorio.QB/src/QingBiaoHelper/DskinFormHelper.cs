/*
 * Provides helpers for DSkin WinForms screens: swapping the page shown in a tab control, building
 * bound grid columns, and adding hover text to grid cells with optional red text for rows whose
 * seventh cell holds a positive percentage. The methods share no state and can be called in any
 * order.
 */
using DSkin.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Alvorio.QB.QingBiaoHelper
{
    /// <summary>
    /// 备注：为winform窗体操作提供辅助方法
    /// </summary>
    public class DskinFormHelper
    {
        #region 为winform多个页面切换提供方法
        /// <summary>
        /// 更换替换选项卡
        /// </summary>
        public void InitPage(DSkinTabPage showPage, TabControl.TabPageCollection pages, DSkinTabControl showControl)
        {
            //隐藏原选项卡
            foreach (DSkinTabPage page in pages)
            {
                // Removes every listed page from the target control so that only pages outside the
                // collection, plus the one added next, stay visible.
                showControl.TabPages.Remove(page);
            }
            // Added after the removals, so showPage sits after any pages that were not removed.
            showControl.TabPages.Add(showPage);
        }
        #endregion

        #region 获取表格列，方便绑定数据及其它属性
        /// <summary>
        /// 获取列
        /// </summary>
        public DSkinGridListColumn GetColumn(string name,string headerText,int width,Color borderColor,bool isAddBorder,string format="")
        {
            DSkinGridListColumn column = new DSkinGridListColumn();
            // The same name serves as binding member and column name, so grid data must expose a
            // property with this name.
            column.DataPropertyName = name;
            column.Name = name;
            column.Width = width;
            column.Item.Text = headerText;
            if (isAddBorder)
            {
                // Only a 1-pixel left border is set; without isAddBorder the header keeps its
                // default borders.
                column.Item.Borders.LeftWidth = 1;
                column.Item.Borders.LeftColor = borderColor;
            }
            return column;
        }
        #endregion

        #region 为表格列加悬浮显示
        /// <summary>
        /// 为表格列加悬浮显示
        /// </summary>
        public DSkinGridList SetToolTip(DSkinGridList gridList, bool isChangeCellColor=false)
        {
            bool isNotPassed;
            //悬浮显示
            foreach (DSkinGridListRow row in gridList.Rows)
            {
                // Reset for each row so that one failed row does not colour the rows after it.
                isNotPassed = false;
                if (isChangeCellColor)
                {
                  
                    //判断是否通过
                    var checkResultStr = row.Cells.Count > 6 && !string.IsNullOrEmpty(Convert.ToString(row.Cells.InnerList[6].Value)) ?
                        Convert.ToString(row.Cells.InnerList[6].Value).Replace("%", "") : "";
                    if (!string.IsNullOrEmpty(checkResultStr) && Convert.ToDouble(checkResultStr) > 0)
                    {
                        isNotPassed = true;
                    }
                }
             
                foreach (DSkinGridListCell cell in row.Cells)
                {
                    // Every cell gets its own text as a tooltip, so text cut off by the column
                    // width can still be read in full.
                    cell.CellControl.ToolTip = cell.Text;
                    if (isNotPassed)
                    {
                        cell.CellControl.ForeColor = System.Drawing.Color.Red;
                    }
                }
            }
            // The same grid instance is returned after being changed in place.
            return gridList;
        }
        #endregion
    }
}
