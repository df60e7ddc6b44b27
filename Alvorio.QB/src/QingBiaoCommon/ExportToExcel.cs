/*
 * Converts between ADO.NET data and binary Excel (.xls) workbooks through NPOI's HSSF classes.
 * Export(DataSet) turns each DataTable into one or more sheets: a merged title in row 0, a header
 * in row 1 and data from row 2. It returns the built workbook in a MemoryStream, and the file
 * overload only copies that stream to disk. ExcelToDataTable reads the same layout back, taking
 * row 1 as the header and row 2 onward as data, and renames default column names through
 * ReplaceColumnName. The four styles created at the start of Export are state shared by every
 * sheet of one call.
 */
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.SS.Util;
using System;
using System.Data;
using System.IO;
using System.Runtime.CompilerServices;

namespace Alvorio.QB.QingBiaoCommon
{
    public static class ExportToExcel
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void Export(DataSet ds, string strFileName)
        {
            // The workbook is built fully in memory before the file is opened, so an exception
            // during export leaves any existing file untouched. After that, FileMode.Create
            // creates the file or truncates an existing one.
            using (System.IO.MemoryStream workbookStream = Export(ds))
            {
                using (System.IO.FileStream fileStream = new System.IO.FileStream(strFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    // ToArray copies the whole stream content whatever its Position is, so the
                    // position Export leaves on the stream does not affect what is written.
                    byte[] workbookBytes = workbookStream.ToArray();
                    fileStream.Write(workbookBytes, 0, workbookBytes.Length);
                    fileStream.Flush();
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static System.IO.MemoryStream Export(DataSet ds)
        {
            // All sheets share these four styles. Each is set up again for every table, but a
            // style object is shared, so the last table's settings apply to every sheet.
            NPOI.HSSF.UserModel.HSSFWorkbook workbook = new NPOI.HSSF.UserModel.HSSFWorkbook();
            NPOI.HSSF.UserModel.HSSFCellStyle titleStyle = (NPOI.HSSF.UserModel.HSSFCellStyle)workbook.CreateCellStyle();
            NPOI.HSSF.UserModel.HSSFCellStyle headerStyle = (NPOI.HSSF.UserModel.HSSFCellStyle)workbook.CreateCellStyle();
            NPOI.HSSF.UserModel.HSSFCellStyle cellStyle = (NPOI.HSSF.UserModel.HSSFCellStyle)workbook.CreateCellStyle();
            NPOI.HSSF.UserModel.HSSFCellStyle dateStyle = (NPOI.HSSF.UserModel.HSSFCellStyle)workbook.CreateCellStyle();
            NPOI.HPSF.DocumentSummaryInformation documentSummaryInformation = PropertySetFactory.CreateDocumentSummaryInformation();
            documentSummaryInformation.Company = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37500);
            workbook.DocumentSummaryInformation = documentSummaryInformation;
            NPOI.HPSF.SummaryInformation summaryInformation = PropertySetFactory.CreateSummaryInformation();
            summaryInformation.Author = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37516);
            summaryInformation.ApplicationName = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37532);
            summaryInformation.LastAuthor = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37548);
            summaryInformation.Comments = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37566);
            summaryInformation.Title = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37578);
            summaryInformation.Subject = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37590);
            // CreateDateTime records the local time at the moment the workbook is built.
            summaryInformation.CreateDateTime = new DateTime?(DateTime.Now);
            workbook.SummaryInformation = summaryInformation;
            for (int i = 0; i < ds.Tables.Count; i++)
            {
                DataTable dataTable = ds.Tables[i];
                NPOI.HSSF.UserModel.HSSFSheet sheet = (NPOI.HSSF.UserModel.HSSFSheet)workbook.CreateSheet(dataTable.TableName);
                // CreateDataFormat gives access to the workbook's format table. It is fetched for
                // each table but used only for the date format below.
                NPOI.HSSF.UserModel.HSSFDataFormat dataFormat = (NPOI.HSSF.UserModel.HSSFDataFormat)workbook.CreateDataFormat();
                // For each column ordinal, columnWidths ends up holding the largest byte length,
                // under code page 936, of the header name or any cell text. A character that
                // encodes to two bytes counts twice.
                int[] columnWidths = new int[dataTable.Columns.Count];
                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    columnWidths[dataColumn.Ordinal] = System.Text.Encoding.GetEncoding(936).GetBytes(dataColumn.ColumnName.ToString()).Length;
                }
                for (int j = 0; j < dataTable.Rows.Count; j++)
                {
                    for (int k = 0; k < dataTable.Columns.Count; k++)
                    {
                        // DBNull values give an empty string from ToString, so null cells count as
                        // length 0.
                        int length = System.Text.Encoding.GetEncoding(936).GetBytes(dataTable.Rows[j][k].ToString()).Length;
                        if (length > columnWidths[k])
                        {
                            columnWidths[k] = length;
                        }
                    }
                }
                NPOI.HSSF.UserModel.HSSFRow titleRow = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(0);
                titleRow.HeightInPoints = 25f;
                titleRow.CreateCell(0).SetCellValue(dataTable.TableName);
                titleStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                NPOI.HSSF.UserModel.HSSFFont titleFont = (NPOI.HSSF.UserModel.HSSFFont)workbook.CreateFont();
                titleFont.FontHeightInPoints = 20;
                titleFont.Boldweight = 700;
                titleStyle.SetFont(titleFont);
                titleRow.GetCell(0).CellStyle = titleStyle;
                // The Region arguments are first row, first column, last row, last column, so the
                // title spans row 0 from column 0 to the last column; with 4 columns that is cells
                // 0 through 3.
                sheet.AddMergedRegion(new NPOI.SS.Util.Region(0, 0, 0, dataTable.Columns.Count - 1));
                NPOI.HSSF.UserModel.HSSFRow headerRow = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(1);
                headerStyle.Alignment = NPOI.SS.UserModel.HorizontalAlignment.Center;
                NPOI.HSSF.UserModel.HSSFFont headerFont = (NPOI.HSSF.UserModel.HSSFFont)workbook.CreateFont();
                headerFont.FontHeightInPoints = 10;
                headerFont.Boldweight = 700;
                headerStyle.SetFont(headerFont);
                foreach (DataColumn headerColumn in dataTable.Columns)
                {
                    headerRow.CreateCell(headerColumn.Ordinal).SetCellValue(headerColumn.ColumnName);
                    headerRow.GetCell(headerColumn.Ordinal).CellStyle = headerStyle;
                    // Only columns whose measured length exceeds 255 bytes get a fixed width.
                    // SetColumnWidth takes units of 1/256 of a character, so 20000 is about 78
                    // characters. Every other column keeps the default width.
                    if (columnWidths[headerColumn.Ordinal] > 255)
                    {
                        sheet.SetColumnWidth(headerColumn.Ordinal, 20000);
                    }
                }
                // A rowIndex of 0 means no data row has been written yet, and the first pass moves
                // it to 2, below the title and header. With this counting the first sheet holds
                // data at indexes 2 through 65534, which is 65533 rows, and the 65534th data row
                // starts a new sheet.
                int rowIndex = 0;
                foreach (DataRow dataRow in dataTable.Rows)
                {
                    // An HSSF sheet holds at most 65536 rows. When row index 65535 is reached, the
                    // remaining rows go to a new sheet and start again at row 2. That new sheet
                    // has no title or header rows, and it is created under the table name with the
                    // current sheet count appended.
                    if (rowIndex == 65535 || rowIndex == 0)
                    {
                        if (rowIndex != 0)
                        {
                            // NumberOfSheets is read before the new sheet exists. For a DataSet
                            // with one table named T, the first overflow sheet is therefore named
                            // T_1.
                            sheet = (NPOI.HSSF.UserModel.HSSFSheet)workbook.CreateSheet(dataTable.TableName + "_" + workbook.NumberOfSheets);
                        }
                        rowIndex = 2;
                    }
                    NPOI.HSSF.UserModel.HSSFRow sheetRow = (NPOI.HSSF.UserModel.HSSFRow)sheet.CreateRow(rowIndex);
                    foreach (DataColumn column in dataTable.Columns)
                    {
                        NPOI.HSSF.UserModel.HSSFCell cell = (NPOI.HSSF.UserModel.HSSFCell)sheetRow.CreateCell(column.Ordinal);
                        string cellText = dataRow[column].ToString();
                        // The branch is chosen by comparing the column's full type name as a
                        // string. A type that matches no branch is written as an empty text cell.
                        string typeName = column.DataType.ToString();
                        if (typeName == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37602))
                        {
                            cell.SetCellValue(cellText);
                        }
                        else if (typeName == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37632))
                        {
                            DateTime dateValue;
                            // When parsing fails, including on the empty text of DBNull, dateValue
                            // stays DateTime.MinValue and the cell gets that value.
                            DateTime.TryParse(cellText, out dateValue);
                            cell.SetCellValue(dateValue);
                            // Date cells use their own shared dateStyle, so other cells keep
                            // cellStyle without this format.
                            dateStyle.DataFormat = dataFormat.GetFormat(a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37900));
                            cell.CellStyle = dateStyle;
                            // continue skips the cellStyle assignment at the end of the loop,
                            // which would otherwise replace the date style just set.
                            continue;
                        }
                        else if (typeName == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37666))
                        {
                            bool boolValue = false;
                            // Text that does not parse, such as the empty text of DBNull, becomes
                            // false.
                            bool.TryParse(cellText, out boolValue);
                            cell.SetCellValue(boolValue);
                        }
                        else if (typeName == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37698)
                            || typeName == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37726)
                            || typeName == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37754)
                            || typeName == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37782))
                        {
                            int intValue = 0;
                            // int.TryParse gives 0 for text that is empty, fractional or outside
                            // the Int32 range, so such a value is exported as 0; for example,
                            // 5000000000 becomes 0.
                            int.TryParse(cellText, out intValue);
                            cell.SetCellValue((double)intValue);
                        }
                        else if (typeName == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37808)
                            || typeName == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37840))
                        {
                            double doubleValue = 0d;
                            // double.TryParse reads the text with the current culture, the same
                            // culture ToString used to produce it. A failed parse leaves 0.
                            double.TryParse(cellText, out doubleValue);
                            cell.SetCellValue(doubleValue);
                        }
                        else
                        {
                            cell.SetCellValue("");
                        }
                        // No property of cellStyle is set in this method, so non-date cells get
                        // the workbook's default appearance.
                        cell.CellStyle = cellStyle;
                    }
                    // rowIndex counts rows on the current sheet, not rows of the DataTable, which
                    // is why it can restart at 2.
                    rowIndex++;
                }
            }
            // The stream is returned open at position 0, and the caller disposes it.
            System.IO.MemoryStream workbookStream = new System.IO.MemoryStream();
            {
                workbook.Write(workbookStream);
                workbookStream.Flush();
                workbookStream.Position = 0L;
                return workbookStream;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static DataTable ExcelToDataTable(string fileName)
        {
            // result stays null if no sheet has a row 1 that contains cells.
            DataTable result = null;
            // The whole file is read while the workbook is built, so the stream is closed after that.
            NPOI.HSSF.UserModel.HSSFWorkbook workbook;
            using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // The constructor reads the entire stream, so closing the file right afterwards
                // does not affect the workbook.
                workbook = new NPOI.HSSF.UserModel.HSSFWorkbook(fileStream);
            }
            int numberOfSheets = workbook.NumberOfSheets;
            // Each qualifying sheet replaces result with a new table, so only the table built from
            // the last sheet with a non-empty row 1 is returned.
            for (int i = 0; i < numberOfSheets; i++)
            {
                NPOI.SS.UserModel.ISheet sheet = workbook.GetSheetAt(i);
                if (sheet != null)
                {
                    // Row 1 is where Export writes its header. Here its cells only fix the column
                    // range, and their texts are not read.
                    NPOI.SS.UserModel.IRow headerRow = sheet.GetRow(1);
                    if (headerRow != null)
                    {
                        int firstCellNum = headerRow.FirstCellNum;
                        int lastCellNum = headerRow.LastCellNum;
                        // An empty row reports the same value for FirstCellNum and LastCellNum.
                        // LastCellNum is one past the last cell, so cells in columns 0 to 3 give 0
                        // and 4, which makes 4 columns.
                        if (firstCellNum != lastCellNum)
                        {
                            result = new DataTable(sheet.SheetName);
                            for (int j = firstCellNum; j < lastCellNum; j++)
                            {
                                // Columns.Add() with no arguments adds a string column with a
                                // default name such as Column1 or Column2.
                                result.Columns.Add();
                            }
                            for (int k = firstCellNum; k < lastCellNum; k++)
                            {
                                // Each default name goes through ReplaceColumnName, which returns
                                // the name unchanged unless it equals one of the fixed names it
                                // checks.
                                result.Columns[k].ColumnName = ExportToExcel.ReplaceColumnName(result.Columns[k].ColumnName);
                            }
                            // An extra column is appended after the sheet's columns. Its index is
                            // lastCellNum, and each row fills it with a new GUID string below.
                            result.Columns.Add(a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37924));
                            // Data rows run from row 2 through LastRowNum inclusive, matching
                            // Export's layout. Each of these rows, and each of its cells in range,
                            // must exist, because the results of GetRow and GetCell are used
                            // without a null check.
                            for (int l = 2; l <= sheet.LastRowNum; l++)
                            {
                                // Adding an empty value array creates a row whose fields start as
                                // DBNull until the loop fills them.
                                DataRow dataRow = result.Rows.Add(new object[0]);
                                for (int m = firstCellNum; m < lastCellNum + 1; m++)
                                {
                                    if (m == 0)
                                    {
                                        // Column 0 is read as text. Its cell must already hold a
                                        // string, because StringCellValue throws on a numeric
                                        // cell.
                                        dataRow[m] = sheet.GetRow(l).GetCell(m).StringCellValue;
                                    }
                                    else if (m == lastCellNum)
                                    {
                                        dataRow[m] = System.Guid.NewGuid().ToString();
                                    }
                                    else
                                    {
                                        sheet.GetRow(l).GetCell(m).SetCellType(NPOI.SS.UserModel.CellType.String);
                                        dataRow[m] = System.Convert.ToDouble(sheet.GetRow(l).GetCell(m).StringCellValue);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Matches the name exactly and case-sensitively against a fixed set of names and returns
        /// the replacement for the first match. A null or unmatched name is returned as given.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string ReplaceColumnName(string Name)
        {
            if (Name != null)
            {
                if (!(Name == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37948)))
                {
                    if (Name == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37966))
                    {
                        Name = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38080);
                    }
                    else if (Name == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(37984))
                    {
                        Name = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38098);
                    }
                    else if (Name == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38002))
                    {
                        Name = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38126);
                    }
                    else if (Name == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38020))
                    {
                        Name = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38148);
                    }
                    else if (Name == a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38038))
                    {
                        Name = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38164);
                    }
                }
                else
                {
                    Name = a.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(38056);
                }
            }
            return Name;
        }
    }
}
