/*
 * Reads Excel files through the ACE OLE DB provider with HDR=NO, so the first row is treated as
 * data and columns are named F1, F2 and so on, and with IMEX=1, so mixed-type columns are read as
 * text. One method fills a DataTable from a named sheet, and the other lists tables from the
 * schema. Each call opens its own connection and closes it before returning.
 */
using System;
using System.Data;
using System.Data.OleDb;


namespace GalneNix.Bizlogic
{
   public class ReadExcel
    {
       /// <summary>
       /// 读取Excel文件
       /// </summary>
       /// <param name="FilePath"></param>
       /// <param name="tableName"></param>
       /// <returns></returns>
       public DataTable ReadExcelFromFile(string FilePath, string tableName)
       {
           string strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source = " + FilePath + ";Extended Properties = 'Excel 12.0;HDR=NO;IMEX=1'";
           OleDbConnection conn = new OleDbConnection(strConn);
           conn.Open();
           string strExcel = tableName;
           // The sheet name is wrapped as [name$] with any ] doubled, so Data becomes [Data$]; a
           // null name becomes [$].
           OleDbDataAdapter myCommand = new OleDbDataAdapter("SELECT * FROM [" + (strExcel ?? "").Replace("]", "]]") + "$]", conn);
           DataTable ds = new DataTable(strExcel);
           myCommand.Fill(ds);
           conn.Close();
           return ds;
       }
       /// <summary>
       /// 获取Excel所有Sheets
       /// </summary>
       /// <param name="FilePath"></param>
       /// <returns></returns>
       public DataTable GetAllSheets(string FilePath)
       {
           string strConn = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source = " + FilePath + ";Extended Properties = 'Excel 12.0;HDR=NO;IMEX=1'";
           OleDbConnection conn = new OleDbConnection(strConn);
           conn.Open();
           //获取excel全部Sheet
           DataTable dt = conn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, new object[] { null, null, null, "TABLE" });
           conn.Close();
           return dt;
       }
    }
}
