/*
 * Loads an Excel workbook through NPOI and copies sheet contents into DataTables as text.
 * InitWorkbook must be called first: it reads the file into the workbook field, using XSSF for
 * .xlsx and HSSF for .xls, and the reading methods return null while that field is unset.
 * GetExcelSheets lists sheet names, and both ExcelToDataTable overloads select sheets and pass
 * each one to GetOneSheetData. That method appends rows and adds columns named F1, F2 and so on as
 * wider rows appear. Dispose only drops the workbook reference, after which the reading methods
 * return null again.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;


namespace GalneNix.Bizlogic
{
    /// <summary>
    /// 读取Excel数据类
    /// </summary>
    public class ImportExcelData
    {
        /// <summary>
        /// NPOI的工作簿
        /// </summary>
        private IWorkbook workbook;

        /// <summary>
        /// 初始化工作簿
        /// </summary>
        /// <param name="fileName">文件路径</param>
        public void InitWorkbook(string fileName)
        {
            FileStream stream = null;
            try
            {
                // FileMode.Open throws if the file is missing, and the exception reaches the
                // caller. The workbook constructors read the stream into memory, so closing it in
                // finally leaves the workbook usable.
                stream = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                // The .xlsx test comes first because ".xls" also occurs inside ".xlsx". A match at
                // index 0 does not count, and a match anywhere later does, so "a.xlsx.bak" counts
                // as .xlsx. A name with neither extension leaves workbook unchanged, which may
                // still hold a previously loaded file.
                if (fileName.IndexOf(".xlsx", StringComparison.OrdinalIgnoreCase) > 0) // 2007版本
                    workbook = new XSSFWorkbook(stream);
                else if (fileName.IndexOf(".xls", StringComparison.OrdinalIgnoreCase) > 0) // 2003版本
                    workbook = new HSSFWorkbook(stream);
            }
            catch (Exception e)
            {
                throw e;
            }
            finally
            {
                if (stream != null)
                {
                    stream.Close();
                    stream = null;
                }
            }
        }
        /// <summary>
        /// Not an IDisposable implementation; it only clears the reference, so later calls see no
        /// workbook.
        /// </summary>
        public void Dispose()
        {
            workbook = null;
        }

        /// <summary>
        /// 获取Excel文档结构
        /// </summary>
        /// <returns></returns>
        public DataTable GetExcelSheets()
        {
            // Returns a single-column table with one row per sheet, in workbook order; a
            // three-sheet book gives three rows.
            DataTable dt = new DataTable();
            dt.Columns.Add("Name");
            try
            {
                if (workbook == null)
                    return null;
                int sheetscount = workbook.NumberOfSheets;
                for (int i = 0; i < sheetscount; i++)
                {
                    DataRow row = dt.NewRow();
                    row["Name"] = workbook.GetSheetAt(i).SheetName;
                    dt.Rows.Add(row);
                }
                return dt;
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        public DataTable ExcelToDataTable(string sheetName)
        {
            if (workbook == null)
                return null;
            ISheet sheet = null;
            DataTable data = new DataTable();
            try
            {
                // A null name, or one the workbook does not contain, falls back to the first
                // sheet, so a misspelt name returns sheet 0's data without any error.
                if (sheetName != null)
                {
                    sheet = workbook.GetSheet(sheetName);
                    if (sheet == null)
                    {
                        sheet = workbook.GetSheetAt(0);
                    }
                }
                else
                {
                    sheet = workbook.GetSheetAt(0);
                }
                if (sheet != null)
                {
                    GetOneSheetData(sheet, data);
                }
                return data;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Concatenates sheets into one table. Each sheet found is appended in list order, and null
        /// or unknown names are skipped, so a list with no matches yields an empty table with no
        /// columns. Cells line up by position across sheets.
        /// </summary>
        public DataTable ExcelToDataTable(List<string> lstSheetName)
        {
            if (workbook == null)
                return null;
            ISheet sheet = null;
            DataTable data = new DataTable();
            try
            {
                foreach (string sheetName in lstSheetName)
                {
                    if (sheetName != null)
                    {
                        sheet = workbook.GetSheet(sheetName);
                        if (sheet != null)
                        {
                            GetOneSheetData(sheet, data);
                        }
                    }
                }
                return data;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Each non-null row becomes one DataRow, so table row indexes differ from sheet row
        /// numbers wherever sheet rows are missing.
        /// </summary>
        private void GetOneSheetData(ISheet sheet, DataTable data)
        {
            // maxColumn is the widest row seen so far in this sheet; iColumn numbers the generated
            // column names.
            int maxColumn = 0;
            int iColumn = 0;
            try
            {
                //读取Excel数据,加载excel文件中不为空的数据
                int rowCount = sheet.LastRowNum + 1;
                // GetRow returns null for rows that were never written, and those are skipped
                // rather than added as blank DataRows.
                for (int i = 0; i < rowCount; i++)
                {
                    IRow row = sheet.GetRow(i);
                    if (row == null)
                        continue;
                    int currentRowColCount;
                    // LastCellNum is one past the last cell index, so it acts as a count. For a
                    // row with no cells it is -1, which adds no columns and runs the cell loop
                    // zero times, leaving an all-DBNull row. Rows wider than 255 cells are cut to
                    // their first 255.
                    if (row.LastCellNum <= 255) //xls最大支持256列
                    {
                        currentRowColCount = row.LastCellNum;
                    }
                    else
                    {
                        currentRowColCount = 255;
                    }
                    //因为sheet的所有行和不一定总是相同的，一旦出现了某一行的列数小于前面行的列数，data所表现的结果就会出错
                    //正确的做法必须是sheet全部行中最大列的数为datarow的列数
                    if (maxColumn < currentRowColCount)
                    {
                        // For example, a first row with 3 cells creates F1 to F3. A later row with
                        // 5 cells adds F4 and F5, and the rows already added hold DBNull in those
                        // new columns.
                        int addcount = currentRowColCount - maxColumn;
                        maxColumn = currentRowColCount;
                        for (int k = 0; k < addcount; k++)
                        {
                            DataColumn column = new DataColumn();
                            column.ColumnName = "F" + (iColumn + 1).ToString();
                            data.Columns.Add(column);
                            iColumn++;
                        }
                    }

                    // Only the first currentRowColCount columns are set; any wider columns stay
                    // DBNull for this row.
                    DataRow roww = data.NewRow();
                    for (int j = 0; j < currentRowColCount; j++)
                    {
                        try
                        {
                            ICell cell = row.GetCell(j);
                            if (cell != null)
                            {
                                // Formula cells use the cached result type, so the values are the
                                // last results stored in the file rather than re-evaluated ones.
                                // Error results become empty strings.
                                if (cell.CellType == CellType.Formula)
                                {
                                    switch (cell.CachedFormulaResultType)
                                    {
                                        case CellType.Error:
                                            roww[j] = "";
                                            break;

                                        case CellType.Numeric:
                                            // Numeric results with a date format are written as
                                            // DateTime text in the current culture's format.
                                            if (DateUtil.IsCellDateFormatted(cell))
                                            {
                                                roww[j] = cell.DateCellValue.ToString();
                                            }
                                            else
                                            {
                                                roww[j] = cell.NumericCellValue.ToString();
                                            }
                                            break;
                                        case CellType.String:
                                            roww[j] = cell.StringCellValue;
                                            break;
                                        case CellType.Boolean:
                                            roww[j] = cell.BooleanCellValue.ToString();
                                            break;
                                        case CellType.Blank:
                                            roww[j] = "";
                                            break;
                                        default:
                                            roww[j] = cell.ToString();
                                            break;
                                    }
                                }
                                else
                                {
                                    // Non-formula cells are converted through ICell.ToString and
                                    // trimmed; string results from formulas are not trimmed.
                                    roww[j] = cell.ToString().Trim();
                                }
                            }
                            else
                            {
                                roww[j] = "";
                            }
                        }
                        catch
                        {
                            // A failure on one cell blanks only that cell, and the row is still
                            // added.
                            roww[j] = "";
                        }
                    }
                    data.Rows.Add(roww);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

        }

        
    }
}
