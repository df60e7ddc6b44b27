using System;
using System.Data;
using System.IO;
using Alvorio.QB.QingBiaoCommon;
using NPOI.HSSF.UserModel;
using Xunit;

namespace Security.Tests.AlvorioQB
{
    [Collection("Alvorio engine")]
    public class ExportToExcelTests
    {
        [Fact]
        public void Export_writes_one_sheet_per_table_with_its_title_headers_and_rows()
        {
            DataTable table = new DataTable("清标结果");
            table.Columns.Add("清单编码");
            table.Columns.Add("综合单价", typeof(decimal));
            table.Rows.Add("010101001001", 12.5m);
            table.Rows.Add("010101002001", 30m);
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xls");
            try
            {
                ExportToExcel.Export(ds, file);

                using (FileStream fs = File.OpenRead(file))
                {
                    HSSFWorkbook book = new HSSFWorkbook(fs);
                    var sheet = book.GetSheet("清标结果");
                    Assert.Equal("清标结果", sheet.GetRow(0).GetCell(0).StringCellValue);
                    Assert.Equal("清单编码", sheet.GetRow(1).GetCell(0).StringCellValue);
                    Assert.Equal("综合单价", sheet.GetRow(1).GetCell(1).StringCellValue);
                    // Rows 2 and 3 hold the data; the cell kinds are picked by type names that are
                    // hidden strings here, so their values are not asserted.
                    Assert.Equal(3, sheet.LastRowNum);
                    Assert.Equal(1, sheet.NumMergedRegions);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Export_puts_the_rows_past_a_sheets_last_row_on_a_further_sheet()
        {
            DataTable table = new DataTable("清单");
            table.Columns.Add("清单编码");
            // Rows 2 to 65534 fill the first sheet; the last row goes to a second one.
            for (int i = 0; i < 65534; i++)
                table.Rows.Add("010101001001");
            DataSet ds = new DataSet();
            ds.Tables.Add(table);
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xls");
            try
            {
                ExportToExcel.Export(ds, file);

                using (FileStream fs = File.OpenRead(file))
                {
                    HSSFWorkbook book = new HSSFWorkbook(fs);
                    Assert.Equal(2, book.NumberOfSheets);
                    Assert.Equal(65534, book.GetSheetAt(0).LastRowNum);
                    Assert.Equal(2, book.GetSheetAt(1).LastRowNum);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
