using System;
using System.Data;
using System.IO;
using System.Linq;
using DB = Alvorio.Data.DB;
using ProviderType = Alvorio.Data.ProviderType;
using GalneNixCommon = GalneNix.Bizlogic.Common;
using GalneNix;
using GalneNix.Bizlogic;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace Security.Tests.GalneNixImport
{
    /// <summary>The Excel import dialog: a sheet's columns mapped to a report's fields, its rows saved to the project database.</summary>
    public class ExcelImportTests
    {
        private static void WriteSheet(string path)
        {
            // The sheet's columns stand in another order than the report's fields; the last column
            // is one the report does not have.
            object[][] rows =
            {
                new object[] { "清单项目名称", "序号", "金额(元)", "备注" },
                new object[] { "暂列金额", "1", 50000, "" },
                new object[] { "专业工程暂估价", "2", 30000, "" },
                new object[] { "计日工", "3", 2000, "按实" },
                new object[] { "合计", "", 82000, "" },
            };
            IWorkbook book = new XSSFWorkbook();
            ISheet sheet = book.CreateSheet("其他项目清单与计价汇总表");
            for (int r = 0; r < rows.Length; r++)
            {
                IRow row = sheet.CreateRow(r);
                for (int c = 0; c < rows[r].Length; c++)
                {
                    if (rows[r][c] is int)
                        row.CreateCell(c).SetCellValue((int)rows[r][c]);
                    else
                        row.CreateCell(c).SetCellValue((string)rows[r][c]);
                }
            }
            using (FileStream fs = File.Create(path))
                book.Write(fs);
        }

        /// <summary>A project database with a section, the report "其他项目清单与计价汇总表" and its three fields, and the sheet beside it.</summary>
        private static string MakeProject(string dir, out string excel)
        {
            string project = Path.Combine(dir, "project.mdb");
            excel = Path.Combine(dir, "其他项目.xlsx");
            GalneNixCommon.GenProjectFile(project);
            DB db = new DB(project, "", ProviderType.SQLite);
            db.ExecuteNonQuery("create table PingBiao_BiaoDuan (BiaoDuanGuid text, BiaoDuanName text, BiaoDuanNo text)");
            db.ExecuteNonQuery("insert into PingBiao_BiaoDuan values ('bd1', '某中学教学楼', 'BD-2026-01')");
            db.ExecuteNonQuery("create table TableInfo (TableGuid text, TableName text, SaveDateTable text, \"Where\" text, \"Check\" text, ListText text, ListLb text, StartField text)");
            db.ExecuteNonQuery("insert into TableInfo values ('t1', '其他项目清单与计价汇总表', 'PingBiao_TB_OtherItem', '', '', "
                + "'其他,暂列金额,专业工程暂估价,计日工,总承包服务费,合计,无效', '0,1,2,3,4,5,-1', '1')");
            db.ExecuteNonQuery("create table TableHeaderInfo (TableGuid text, \"Row\" integer, Col integer, Colspan integer, CellName text, ShowLength integer, CellOrderNum integer, FieldName text)");
            db.ExecuteNonQuery("insert into TableHeaderInfo values ('t1', 1, 1, 1, '序号', 8, 1, 'Xh'), ('t1', 1, 2, 1, '清单项目名称', 30, 2, 'Xmmc'), ('t1', 1, 3, 1, '金额(元)', 12, 3, 'Je')");
            db.CloseConn();
            WriteSheet(excel);
            return project;
        }

        /// <summary>The import dialog as the converter opens it by name, for unit 01 (土建) of the section.</summary>
        private static ExcelImport OpenDialog(string project, string excel)
        {
            ExcelImport form = (ExcelImport)new GalneNixCommon().GetFrm("ExcelImport", null, "32");
            ConvertContext.Instance.ProjectPath = project;
            ConvertContext.Instance.BiaoDuanGuid = "bd1";
            ConvertContext.Instance.DanWeiGuid = "dw1";
            form.TableGuid = "t1";
            form.ProjectType = "1";
            form.ExcelPath = excel;
            form.DanWeiGCNo = "01";
            form.DanWeiGCName = "土建";
            form.IsBatchImport = true;
            return form;
        }

        private static string[] Saved(string project)
        {
            DB db = new DB(project, "", ProviderType.SQLite);
            DataView saved = db.ExecuteDataView("select DanWeiGCNo, Lb, Xh, Xmmc, Je from PingBiao_TB_OtherItem order by DanWeiGCNo, Xh");
            db.CloseConn();
            return saved.Cast<DataRowView>().Select(r => string.Join("|", r.Row.ItemArray)).ToArray();
        }

        [Fact]
        public void A_sheet_is_mapped_to_the_report_fields_and_its_data_rows_replace_the_units_earlier_rows()
        {
            string dir = Path.Combine(Path.GetTempPath(), "galnenix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string excel;
                string project = MakeProject(dir, out excel);
                DB db = new DB(project, "", ProviderType.SQLite);
                db.ExecuteNonQuery("create table PingBiao_TB_OtherItem (RowGuid text, BiaoDuanGuid text, DanWeiGuid text, DanWeiGCNo text, DanWeiGCName text, Lb text, Xh text, Xmmc text, Je text)");
                db.ExecuteNonQuery("insert into PingBiao_TB_OtherItem values ('old1', 'bd1', 'dw1', '01', '土建', '1', '1', '旧的暂列金额', '1'), "
                    + "('old2', 'bd1', 'dw1', '02', '安装', '1', '1', '安装的暂列金额', '2')");
                db.CloseConn();

                using (ExcelImport form = OpenDialog(project, excel))
                {
                    form.Show();

                    Assert.Equal("标段名称：某中学教学楼", form.Controls.Find("label2", true).Single().Text);
                    form.btnImport_Click(form, EventArgs.Empty);

                    Assert.Equal("成功导入3条数据！", form.ImportInfo);
                }
                Assert.Equal(new[] { "01|1|1|暂列金额|50000", "01|2|2|专业工程暂估价|30000", "01|3|3|计日工|2000", "02|1|1|安装的暂列金额|2" }, Saved(project));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void The_automatic_import_reads_the_sheet_before_it_builds_the_mapping_and_saves_without_showing_the_dialog()
        {
            string dir = Path.Combine(Path.GetTempPath(), "galnenix-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string excel;
                string project = MakeProject(dir, out excel);

                using (ExcelImport form = OpenDialog(project, excel))
                {
                    Assert.True(form.ImportExcel(true));
                    Assert.False(form.Visible);
                }
                Assert.Equal(new[] { "01|1|1|暂列金额|50000", "01|2|2|专业工程暂估价|30000", "01|3|3|计日工|2000" }, Saved(project));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
