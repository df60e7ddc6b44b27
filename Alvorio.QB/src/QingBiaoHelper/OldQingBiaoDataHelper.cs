/*
 * Loads check results and price-comparison figures from a database into the shared
 * GlobalQingBiao.gDate lists. The SQL text comes from configured lists in GlobalQingBiao.gSql,
 * chosen by GlobalQingBiao.gPro.AreaCode, with a fallback to entries whose XiaQu holds "null".
 * GetQingBiaoDate fills the check tables, one per visible check item. The total methods append a
 * "com" figure, an "Other" figure and their relative difference to a list, and the unit-price
 * methods fill per-item lists with bid-versus-average ratios. The reflection helpers map DataTable
 * rows to objects, and objects to rows, by property name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json.Linq;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoModel;
using Alvorio.ZTBIntelligentEvaluation.Common;
using System.Reflection;


namespace Alvorio.QB.QingBiaoHelper
{
    /// <summary>
    /// Has only static members; everything it reads or writes between calls lives in
    /// GlobalQingBiao, so callers must set gSql and gPro before using it.
    /// </summary>
    public class OldQingBiaoDataHelper
    {
        /// <summary>
        /// 获取基础检查Sql
        /// </summary>
        /// <param name="tableName">表名</param>
        /// <returns></returns>
        public static string GetBsjcSql(string tableName)
        {
            string sql = "";
            // XiaQu is matched with Contains, so one entry whose XiaQu lists several area codes
            // serves each of those areas; it is a substring test, not an exact match.
            var areaSqls = GlobalQingBiao.gSql.oldCheckSql.listOldCheckSqlBsjc.Where(k => k.Table == tableName && k.XiaQu.Contains(GlobalQingBiao.gPro.AreaCode)).ToList();
            // Falls back to entries whose XiaQu is exactly "null" only when no area-specific entry
            // matched; area entries always take priority.
            areaSqls = areaSqls != null && areaSqls.Count > 0 ? areaSqls : GlobalQingBiao.gSql.oldCheckSql.listOldCheckSqlBsjc.Where(k => k.Table == tableName && k.XiaQu == "null").ToList();

            if (areaSqls != null && areaSqls.Count > 0)
            {
                // When several entries match, the first in list order wins; with no match the
                // empty string is returned, which GetQingBiaoDate treats as missing configuration.
                sql = areaSqls.First().Sql;
            }
            return sql;
        }

        /// <summary>
        /// 获取快中价查额或根据名称取值
        /// </summary>
        public static QingBiao_Sql_KZJ GetKzjSqlInfo(string type)
        {
            // Same area-then-fallback lookup as GetBsjcSql, keyed by Type, but here the fallback
            // tests XiaQu with Contains("null") rather than equality.
            var areaSqls = GlobalQingBiao.gSql.oldCheckSql.listOldCheckSqlKzj.Where(k => k.Type == type && k.XiaQu.Contains(GlobalQingBiao.gPro.AreaCode)).ToList();
            areaSqls = areaSqls != null && areaSqls.Count > 0 ? areaSqls : GlobalQingBiao.gSql.oldCheckSql.listOldCheckSqlKzj.Where(k => k.Type == type && k.XiaQu.Contains("null")).ToList();
            if (areaSqls != null && areaSqls.Count > 0)
            {
                return areaSqls.First();
            }
            // Callers check for null and throw or skip with their own message, so an unconfigured
            // Type never reaches a query.
            return null;
        }
        /// <summary>
        /// 获取投标文件
        /// </summary>
        public static QingBiao_Sql_TBTZ GetTbtzSqlInfo(string type)
        {
            // Same lookup scheme as GetKzjSqlInfo, applied to the listOldCheckSqlTbtz entries.
            var areaSqls = GlobalQingBiao.gSql.oldCheckSql.listOldCheckSqlTbtz.Where(k => k.Type == type && k.XiaQu.Contains(GlobalQingBiao.gPro.AreaCode)).ToList();
            areaSqls = areaSqls != null && areaSqls.Count > 0 ? areaSqls : GlobalQingBiao.gSql.oldCheckSql.listOldCheckSqlTbtz.Where(k => k.Type == type && k.XiaQu.Contains("null")).ToList();
            if (areaSqls != null && areaSqls.Count > 0)
            {
                return areaSqls.First();
            }
            return null;
        }


        /// <summary>
        /// 获取旧青标数据
        /// </summary>
        /// <param name="db"></param>
        /// <param name="AreaCode"></param>
        /// <returns></returns>
        public static Boolean GetQingBiaoDate(Microsoft.Practices.EnterpriseLibrary.Data.Database db, string AreaCode)
        {
            try
            {
                #region 查出来要赋值的数据源
                // Every target list is reset first, so a table whose check item is hidden or
                // unknown ends up empty rather than keeping data from an earlier load.
                GlobalQingBiao.gDate.listMeasureAccordCheck = new List<QingBiao_Date_MeasureAccordCheck>();
                GlobalQingBiao.gDate.listQingDanAccordCheck = new List<QingBiao_Date_QingDanAccordCheck>();
                GlobalQingBiao.gDate.listQingDanItem = new List<QingBiao_Date_QingDanItem>();
                GlobalQingBiao.gDate.listQuFeiCheck = new List<QingBiao_Date_QuFeiCheck>();
                GlobalQingBiao.gDate.listOtherAccordCheck = new List<QingBiao_Date_OtherAccordCheck>();
                GlobalQingBiao.gDate.listMathErrors = new List<QingBiao_Date_MathErrors>();
                GlobalQingBiao.gDate.listMeasuresXMCheck = new List<QingBiao_Date_MeasuresXMCheck>();
                //获取所有异常类型，错误编码
                Dictionary<string, string> dicErrorTypeCode = new Dictionary<string, string>();
                string checkSql = "";
                // Names are keyed by the error-type code in column 0 and map to the name in column
                // 1. A duplicate code makes Add throw and fails the load.
                DbCommand getAllErrorTypeCommond = db.GetSqlStringCommand(@"SELECT [ErrorTypeCode],[ErrorType] FROM QingBiao_Sys_ErrorType");
                // Runs before the check tables are loaded because getErrType needs the full
                // code-to-name map when the error types are rewritten.
                DataView allErrorTable = db.ExecuteDataView(getAllErrorTypeCommond);
                for (int l = 0; l < allErrorTable.Table.Rows.Count; l++)
                {
                    Object[] objs = allErrorTable.Table.Rows[l].ItemArray;
                    dicErrorTypeCode.Add(objs[0].ToString(), objs[1].ToString());
                }
                //获取检查项
                var lstCheckItem = GlobalQingBiao.gSet.showDQCheckInfo.Where(f => f.IsVisibility == true && f.ItemFrom == "OldQingBiao").ToList();
                foreach (var item in lstCheckItem)
                {
                    checkSql = GetBsjcSql(item.Table);
                    // A single visible item without SQL stops the whole load with false, and lists
                    // already filled for earlier items keep their new data.
                    if (String.IsNullOrEmpty(checkSql))
                    {
                        Log.Write2LogFiles("oldCheckSql配置表中" + item.Mc + "查额类型未配置");
                        return false;
                    }
                    DataTable dt = GetDataTable(db, checkSql);
                    // Table names not listed below still run their query, but the rows are dropped
                    // by the default branch.
                    switch (item.Table)
                    {
                        case "QingBiao_Date_QingDanAccordCheck":
                            GlobalQingBiao.gDate.listQingDanAccordCheck = DatabTableToList<QingBiao_Date_QingDanAccordCheck>(dt);
                            // Error types arrive as numeric codes or text; getErrType turns codes
                            // into display names in place.
                            GlobalQingBiao.gDate.listQingDanAccordCheck.ForEach(s => s.ErrorType = getErrType(s.ErrorType, dicErrorTypeCode));
                            Log.Write2LogFiles("QingBiao_Date_QingDanAccordCheck：");
                            break;
                        case "QingBiao_Date_QingDanItem":
                            GlobalQingBiao.gDate.listQingDanItem = DatabTableToList<QingBiao_Date_QingDanItem>(dt);
                            Log.Write2LogFiles("QingBiao_Date_QingDanItem：");
                            break;
                        case "QingBiao_Date_MeasureAccordCheck":
                            GlobalQingBiao.gDate.listMeasureAccordCheck = DatabTableToList<QingBiao_Date_MeasureAccordCheck>(dt);
                            GlobalQingBiao.gDate.listMeasureAccordCheck.ForEach(s => s.ErrorType = getErrType(s.ErrorType, dicErrorTypeCode));
                            Log.Write2LogFiles("QingBiao_Date_MeasureAccordCheck：");
                            break;
                        case "QingBiao_Date_MeasuresXMCheck":
                            GlobalQingBiao.gDate.listMeasuresXMCheck = DatabTableToList<QingBiao_Date_MeasuresXMCheck>(dt);
                            Log.Write2LogFiles("QingBiao_Date_MeasuresXMCheck：");
                            break;
                        case "QingBiao_Date_OtherAccordCheck"://三量一致性=其他一致性
                            GlobalQingBiao.gDate.listOtherAccordCheck = DatabTableToList<QingBiao_Date_OtherAccordCheck>(dt);
                            Log.Write2LogFiles("QingBiao_Date_OtherAccordCheck：");
                            break;
                        case "QingBiao_Date_QuFeiCheck":
                            GlobalQingBiao.gDate.listQuFeiCheck = DatabTableToList<QingBiao_Date_QuFeiCheck>(dt);
                            // The display copy of GuiDingFL is set here so that later edits to the
                            // display field leave the loaded value intact.
                            GlobalQingBiao.gDate.listQuFeiCheck.ForEach(s => s.GuiDingFL_show = s.GuiDingFL);
                            Log.Write2LogFiles("QingBiao_Date_QuFeiCheck：");
                            break;
                        case "QingBiao_Date_MathErrors":
                            GlobalQingBiao.gDate.listMathErrors = DatabTableToList<QingBiao_Date_MathErrors>(dt);
                            Log.Write2LogFiles("QingBiao_Date_MathErrors：");
                            break;
                        default:
                            break;
                    }
                }
                return true;
                #endregion
            }
            catch (Exception ex)
            {
                // Any exception, including a failed query, a missing error-code key or a type
                // mismatch in DatabTableToList, is logged and reported as false.
                Log.Write2LogFiles("报表数据表生成出错：" + ex.Message + Environment.NewLine + ex.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// Turns a stored error type into display text: blank becomes "异常清单", an integer from 1 to
        /// 25 becomes the name from the map, and anything else passes through unchanged. For
        /// example, "3" returns the map's entry for "3", while "30" and "abc" come back as they
        /// are.
        /// </summary>
        private static string getErrType(string errType, Dictionary<string, string> errorTypeCodeDic)
        {
            var errorType = "";
            if (!string.IsNullOrWhiteSpace(errType))
            {
                int etcode = 0;
                // A failed parse leaves etcode at 0, so non-numeric text falls to the pass-through
                // branch.
                int.TryParse(errType, out etcode);
                if (etcode > 0 && etcode < 26)
                {
                    // The lookup uses the original text rather than etcode, so the text must equal
                    // a map key exactly; a missing key throws KeyNotFoundException, which
                    // GetQingBiaoDate's catch handles.
                    errorType = errorTypeCodeDic[errType];
                }
                else
                {
                    errorType = errType;
                }
            }
            else
            {
                errorType = "异常清单";
            }
            return errorType;
        }


        /// <summary>
        /// 通过sql得到数据集
        /// </summary>
        /// <param name="db"></param>
        /// <param name="sql"></param>
        /// <returns></returns>
        public static System.Data.DataTable GetDataTable(Database db, string sql)
        {
            DbCommand dbc = db.GetSqlStringCommand(sql);
            var dv = db.ExecuteDataView(dbc);
            // ToTable copies the rows the view exposes into a new standalone DataTable, which is
            // what the callers filter and convert.
            return dv.ToTable();
        }
        /// <summary>
        /// Maps each row to a new TResult, matching public properties to columns by name.
        /// Properties with no column and DBNull cells keep their default values, and a cell whose
        /// type can't be assigned to the property makes SetValue throw.
        /// </summary>
        public static List<TResult> DatabTableToList<TResult>(DataTable dt) where TResult : class, new()
        {
            PropertyInfo[] pros = typeof(TResult).GetProperties();
            List<PropertyInfo> prlist = new List<PropertyInfo>();
            // The property-to-column match is worked out once per table, not once per row.
            Array.ForEach(pros, p =>
            {
                if (dt.Columns.IndexOf(p.Name) != -1)
                {
                    prlist.Add(p);
                }
            });
            List<TResult> oblist = new List<TResult>();
            foreach (DataRow row in dt.Rows)
            {
                //创建泛型对象  
                TResult ob = new TResult();
                //给对象赋值  
                prlist.ForEach(p =>
                {
                    if (row[p.Name] != DBNull.Value)
                    {
                        p.SetValue(ob, row[p.Name], null);
                    }
                });
                oblist.Add(ob);
            }
            return oblist;
        }
        /// <summary>
        /// Does the reverse of DatabTableToList: one column per public instance property, using the
        /// underlying type for Nullable properties, and one row per item with values in the same
        /// property order.
        /// </summary>
        public static DataTable ListToDatabTable<T>(List<T> items)
        {
            DataTable tb = new DataTable(typeof(T).Name);

            PropertyInfo[] props = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (PropertyInfo prop in props)
            {
                Type t = GetCoreType(prop.PropertyType);
                // DataColumn does not accept Nullable<T> as a type, which is why GetCoreType
                // unwraps it first.
                tb.Columns.Add(prop.Name, t);
            }

            foreach (T item in items)
            {
                var values = new object[props.Length];

                for (var i = 0; i < props.Length; i++)
                {
                    values[i] = props[i].GetValue(item, null);
                }

                tb.Rows.Add(values);
            }

            return tb;
        }
        /// <summary>
        /// Returns the type a column can store: int? gives int, while string and int come back
        /// unchanged; reference types pass through because IsNullable is true for them but they
        /// aren't value types.
        /// </summary>
        public static Type GetCoreType(Type t)
        {
            if (t != null && IsNullable(t))
            {
                if (!t.IsValueType)
                {
                    return t;
                }
                else
                {
                    return Nullable.GetUnderlyingType(t);
                }
            }
            else
            {
                return t;
            }
        }
        public static bool IsNullable(Type t)
        {
            // True for every reference type and for Nullable<T>; false for plain value types such
            // as int or double.
            return !t.IsValueType || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Nullable<>));
        }


        #region DataTable 转换
        /// <summary>  
        /// datatable数据存到Sqlite数据库表里  
        /// </summary>  
        /// <param name="dt"></param>  
        /// <param name="dbPath"></param>  
        /// <param name="tableName"></param>  
        public static void DataTableToDB(System.Data.DataTable dt, string dbPath, string tableName)
        {

            // The table and its target name go to DTableToSqlLite, which writes the rows to the
            // SQLite file at dbPath.
            DTableToSqlLite td = new DTableToSqlLite(dt, tableName);
            td.ImportToSqliteBatch(dt, dbPath);
        }
        #endregion


        /// <summary>
        /// 拆零标价
        /// </summary>
        /// <param name="db"></param>
        /// <param name="AreaCode"></param>
        public static void GetQingBiaoTbZj(Microsoft.Practices.EnterpriseLibrary.Data.Database db, string AreaCode)
        {
            // All total rows are read once and then split by DanWeiGuid in GetDec, so only one
            // query runs for both figures.
            List<QingBiao_Data_KzjBj_TbZj> lstAllTotal = GetAllTotal(db);
            double TouBiaoTotal = GetDec("com", lstAllTotal, AreaCode);
            // Convert.ToString of a double is never empty, so these checks always pass and the
            // figure's own text is stored.
            string CETBTotalPrice1 = string.IsNullOrEmpty(Convert.ToString(TouBiaoTotal)) ? "0" : TouBiaoTotal.ToString();
            // The list is appended to and never cleared here, so it holds three entries in a fixed
            // order after each call: the "com" total, the "Other" total, then their ratio.
            GlobalQingBiao.gDate.listKzjBj_TbZj.Add(CETBTotalPrice1);
            double ConstructionTotal = GetDec("Other", lstAllTotal, AreaCode);
            string CETBTotalPrice2 = string.IsNullOrEmpty(Convert.ToString(ConstructionTotal)) ? "0" : ConstructionTotal.ToString();
            GlobalQingBiao.gDate.listKzjBj_TbZj.Add(CETBTotalPrice2);
            // Only a zero "Other" total reaches the else branch, which stores "0" so the list
            // still gets its third entry.
            if (!string.IsNullOrEmpty(Convert.ToString(TouBiaoTotal)) && !string.IsNullOrEmpty(Convert.ToString(ConstructionTotal)) && ConstructionTotal != 0)
            {
                // Relative difference as a fraction, not a percentage. For example, 110 and 100
                // give (110 - 100) / 100 = 0.1, stored as "0.10".
                string CETBTotalPricePercent = ((TouBiaoTotal - ConstructionTotal) / ConstructionTotal).ToString("f2");

                GlobalQingBiao.gDate.listKzjBj_TbZj.Add(CETBTotalPricePercent);
            }
            else
            {
                GlobalQingBiao.gDate.listKzjBj_TbZj.Add("0");
            }
            Log.Write2LogFiles("#method# GetQingBiaoTbZj\r\n\r\n");
        }

        /// <summary>
        /// 拆水费合计
        /// </summary>
        /// <param name="db"></param>
        /// <param name="AreaCode"></param>
        public static void GetQingBiaoCsfHj(Microsoft.Practices.EnterpriseLibrary.Data.Database db, DbConnection conn, string AreaCode)
        {

            string tbzj = GetZj(QingBiaoCommonHelper.GetZjcs(AreaCode, "com", "com", db, conn), db, "com");
            // Convert.ToDecimal throws on non-numeric text and nothing here catches it, so callers
            // see the exception after the first entry has already been appended.
            decimal CETBTotalPrice1 = Convert.ToDecimal(tbzj);
            GlobalQingBiao.gDate.listKzjBj_CsfHj.Add(tbzj);
            string csfhj = GetZj(QingBiaoCommonHelper.GetZjcs(AreaCode, "Other", "Other", db, conn), db, "Other");
            decimal CETBTotalPrice2 = Convert.ToDecimal(csfhj);
            GlobalQingBiao.gDate.listKzjBj_CsfHj.Add(csfhj);
            if (CETBTotalPrice2 != 0)
            {
                // The decimal ratio is rounded to two places, so 250 against 200 gives "0.25".
                string CETBTotalPricePercent = ((CETBTotalPrice1 - CETBTotalPrice2) / CETBTotalPrice2).ToString("f2");
                GlobalQingBiao.gDate.listKzjBj_CsfHj.Add(CETBTotalPricePercent);

            }
            else
            {
                GlobalQingBiao.gDate.listKzjBj_CsfHj.Add("0");
            }
            Log.Write2LogFiles("#method# GetQingBiaoCsfHj");
        }
        /// <summary>
        /// 从数据库带数据
        /// </summary>
        /// <param name="db"></param>
        /// <returns></returns>
        public static List<QingBiao_Data_KzjBj_TbZj> GetAllTotal(Microsoft.Practices.EnterpriseLibrary.Data.Database db)
        {
            try
            {
                QingBiao_Sql_KZJ info = GetKzjSqlInfo("GetAllTotal");
                if (info == null)
                {
                    throw new Exception("GetAllTotal SQL未配置");
                }
                // string.Format with no arguments still parses braces, so doubled braces in the
                // configured SQL collapse to one and a lone brace throws.
                string TBZJsql = string.Format(info.Sql);
                System.Data.DataTable TBZJTable = GetDataTable(db, TBZJsql);
                List<QingBiao_Data_KzjBj_TbZj> lstTbZj = DatabTableToList<QingBiao_Data_KzjBj_TbZj>(TBZJTable);
                return lstTbZj;
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("获取招标文件与受检文件标价方法错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
                // A failure gives an empty list, which GetDec turns into 0 for both totals.
                return new List<QingBiao_Data_KzjBj_TbZj>();
            }
        }

        /// <summary>
        /// 算拆零标价
        /// </summary>
        /// <param name="DanWeiGuid"></param>
        /// <param name="LstTbZj"></param>
        /// <returns></returns>
        public static double GetDec(string DanWeiGuid, List<QingBiao_Data_KzjBj_TbZj> LstTbZj, string areacode)
        {

            try
            {
                // Rows for one DanWeiGuid are grouped by OrderNum converted to double, so "1" and
                // "1.0" fall into the same group.
                var o = from s in LstTbZj where s.DanWeiGuid == DanWeiGuid group s by Convert.ToDouble(s.OrderNum) into g select g;

                // With no rows for this DanWeiGuid, FirstOrDefault returns null and Count throws;
                // the catch then returns 0.
                int groupCount = o.FirstOrDefault().Count();
                //确定key值
                double key = o.FirstOrDefault().Key;
                // Picks the group with the fewest rows, and only a strictly smaller count replaces
                // the choice, so ties keep the earliest group. For groups 1 with 3 rows, 2 with 1
                // row and 3 with 1 row, the key becomes 2.
                foreach (var sg in o)
                {
                    var count = sg.Count();
                    if (count < groupCount)
                    {
                        groupCount = count;
                        key = sg.Key;
                    }
                }

                // For "Other", a configured getZjNumcon2 Key overrides the chosen group; a missing
                // entry or empty Key keeps it.
                if (DanWeiGuid == "Other")
                {
                    var info = GetKzjSqlInfo("getZjNumcon2");
                    key = info == null || String.IsNullOrEmpty(info.Key) ? key : Convert.ToDouble(info.Key);
                }

                // The result is the sum of TouBiaoTotal over rows of the chosen group; a value
                // that won't convert to double throws and yields 0 through the catch.
                return (from s in LstTbZj where s.DanWeiGuid == DanWeiGuid && Convert.ToDouble(s.OrderNum) == key select s).Sum(s => Convert.ToDouble(s.TouBiaoTotal));
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("#DecTree" + ex.Message + Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取中间数据库中的算出根据标价方案算出的标价
        /// </summary>
        /// <param name="zj">如果不为空返回</param>
        /// <param name="db"></param>
        /// <param name="DanWeiGuid"></param>
        /// <returns></returns>
        public static string GetZj(string zj, Microsoft.Practices.EnterpriseLibrary.Data.Database db, string DanWeiGuid)
        {
            // Only the empty string triggers a query; any other value, null included, is returned
            // unchanged.
            if (zj == "")
            {
                //根据文件表达式查询模块获取模块，对报价货工作量数据按照文件表达式查询出模块集合字符串
                QingBiao_Sql_KZJ info;
                if (DanWeiGuid == "Other")
                {
                    info = GetKzjSqlInfo("GetOtherPrice");
                    if (info == null)
                    {
                        // A missing configuration throws out of GetZj and is not caught here,
                        // unlike the query errors that GetCSFHJ absorbs.
                        throw new Exception("未配置厂水费SQL");
                    }

                }
                else
                {
                    info = GetKzjSqlInfo("GetZjNum");
                    if (info == null)
                    {
                        throw new Exception("未配置 GetZjNum SQL");
                    }
                }
                // The configured Key becomes the second format argument of the SQL, the one after
                // DanWeiGuid.
                string fyxlb = info.Key;
                zj = GetCSFHJ(db, DanWeiGuid, info, fyxlb);
                //地市特殊性处理
                if (GlobalQingBiao.gPro.AreaCode == "1190000" && zj == "0.00")
                {
                    zj = GetCSFHJ(db, DanWeiGuid, info, "228f35d3-7637-47d4-88ba-6f81e30e1e6c");
                }

            }
            return zj;
        }
        private static string GetCSFHJ(Microsoft.Practices.EnterpriseLibrary.Data.Database db, string DanWeiGuid, QingBiao_Sql_KZJ kzjInfo, string fyxlb)
        {
            string zj = "0.00";
            try
            {
                // The configured SQL must use {0} for DanWeiGuid and {1} for the key, because both
                // are inserted as text before the query runs.
                string sql = string.Format(kzjInfo.Sql, DanWeiGuid, fyxlb);
                DbCommand zjnumcommond = db.GetSqlStringCommand(sql);
                object zjnumO = db.ExecuteScalar(zjnumcommond);
                // A null or DBNull scalar converts to an empty string, so it becomes "0".
                zj = string.IsNullOrEmpty(Convert.ToString(zjnumO)) ? "0" : Convert.ToString(zjnumO);
            }
            catch (Exception ex)
            {
                // Errors are logged and the "0.00" default is returned, so the caller still gets a
                // numeric string.
                Log.Write2LogFiles("获取标价方案异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return zj;
        }

        #region 综合其他单价
        /// <summary>
        /// 清单单价
        /// </summary>
        /// <param name="db"></param>
        public static void GetQingBiaoZongHeUnitPrice(Microsoft.Practices.EnterpriseLibrary.Data.Database db)
        {
            try
            {
                QingBiao_Sql_KZJ info = GetKzjSqlInfo("ZongHeUnitPrice");
                if (info == null)
                {
                    throw new Exception("ZongHeUnitPrice SQL未配置");
                }

                //清单平均单价均值
                //更新GlobalQingBiao.listKzjbjTbdj方法
                System.Data.DataTable dtJunZhi = GetDataTable(db, info.Sql);
                // Replaces the whole list with the averages query result, dropping entries from
                // any earlier call.
                GlobalQingBiao.gDate.listKzjBj_TbDj = DatabTableToList<QingBiao_Data_KzjBj_TbDj>(dtJunZhi);

                //清单投标单价
                info = GetKzjSqlInfo("getqdbj");
                if (info == null)
                {
                    throw new Exception("getqdbj SQL未配置");
                }
                System.Data.DataTable dtTouBiao = GetDataTable(db, info.Sql);

                int rowId = 1;
                foreach (var item in GlobalQingBiao.gDate.listKzjBj_TbDj)
                {
                    // The numbers are quoted into a DataTable filter, so they must not contain a
                    // single quote. More than one matching bid row makes SingleOrDefault throw,
                    // and the catch below then skips GetQingBiaoLaborUnitPrice.
                    DataRow TBdr = dtTouBiao.Select("QingDanNO='" + item.QingDanNO + "' and DanWeiGCNO='" + item.DanWeiGCNO + "'").SingleOrDefault();
                    // A missing bid row or empty price is stored as "0", which turns the ratios
                    // below into 0 and an empty display string.
                    item.ZongHeTotalPrice = TBdr == null || string.IsNullOrEmpty(Convert.ToString(TBdr["PiPeiTotalPrice"])) ? "0" : (TBdr["PiPeiTotalPrice"].ToString());
                    // (average - bid) / bid. For example, an average of 120 against a bid of 100
                    // gives 0.2, and ShowUnitPercent gets "0.20".
                    item.UnitPercent = Convert.ToDouble(item.ZongHeTotalPrice) == 0 ? 0 : ((Convert.ToDouble(item.ZongHeUnitPrice) - Convert.ToDouble(item.ZongHeTotalPrice)) / (Convert.ToDouble(item.ZongHeTotalPrice)));
                    item.ShowUnitPercent = Convert.ToDouble(item.ZongHeTotalPrice) == 0 ? "" : (((Convert.ToDouble(item.ZongHeUnitPrice) - Convert.ToDouble(item.ZongHeTotalPrice)) / (Convert.ToDouble(item.ZongHeTotalPrice))).ToString("F2"));
                    // Row numbers start at 1 and follow list order.
                    item.Row_ID = rowId++;
                }
                Log.Write2LogFiles("#method# GetQingBiaoZongHeUnitPrice\r\n\r\n");
                // Runs only after the list above is built without error; its own exceptions,
                // including missing configuration, are caught by this method's catch.
                GetQingBiaoLaborUnitPrice(db);
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("获取招标文件与受检文件标价方法错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 清单人材机单价
        /// </summary>
        /// <param name="db"></param>
        public static void GetQingBiaoLaborUnitPrice(Microsoft.Practices.EnterpriseLibrary.Data.Database db)
        {
            //清单人材机均值
            QingBiao_Sql_KZJ info = GetKzjSqlInfo("GetLaborUnitPrice");
            if (info == null)
            {
                throw new Exception("GetLaborUnitPrice SQL未配置");
            }
            DataTable dtJunZhi = GetDataTable(db, info.Sql);
            GlobalQingBiao.gDate.listKzjBj_RcjDj = DatabTableToList<QingBiao_Data_KzjBj_RcjDj>(dtJunZhi);

            //清单投标单价
            info = GetKzjSqlInfo("GetQDRCJ");
            if (info == null)
            {
                throw new Exception("GetQDRCJ SQL未配置");
            }
            DataTable dttoubiao = GetDataTable(db, info.Sql);
            foreach (var item in GlobalQingBiao.gDate.listKzjBj_RcjDj)
            {
                DataRow TBdr = dttoubiao.Select("QingDanNO='" + item.QingDanNO + "' and DanWeiGCNO='" + item.DanWeiGCNO + "'").SingleOrDefault();
                double laborUnitPriceJunzhi = Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(item.LaborUnitPrice)) ? "0" : Convert.ToString(item.LaborUnitPrice));
                double machineUnitPriceJunzhi = Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(item.MachineUnitPrice)) ? "0" : Convert.ToString(item.MachineUnitPrice));
                double materialUnitPriceJunzhi = Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(item.MaterialUnitPrice)) ? "0" : Convert.ToString(item.MaterialUnitPrice));
                double overheadUnitPriceJunzhi = Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(item.OverheadUnitPrice)) ? "0" : Convert.ToString(item.OverheadUnitPrice));
                double laborUnitPriceTouBiao = Convert.ToDouble(TBdr == null || string.IsNullOrEmpty(Convert.ToString(TBdr["TBLaborUnitPrice"])) ? "0" : (TBdr["TBLaborUnitPrice"].ToString()));
                double machineUnitPriceTouBiao = Convert.ToDouble(TBdr == null || string.IsNullOrEmpty(Convert.ToString(TBdr["TBMachineUnitPrice"])) ? "0" : (TBdr["TBMachineUnitPrice"].ToString()));
                double materialUnitPriceTouBiao = Convert.ToDouble(TBdr == null || string.IsNullOrEmpty(Convert.ToString(TBdr["TBMaterialUnitPrice"])) ? "0" : (TBdr["TBMaterialUnitPrice"].ToString()));
                double overheadUnitPriceTouBiao = Convert.ToDouble(TBdr == null || string.IsNullOrEmpty(Convert.ToString(TBdr["TBOverheadUnitPrice"])) ? "0" : (TBdr["TBOverheadUnitPrice"].ToString()));

                // A zero bid gives an empty display string instead of dividing by zero.
                item.ShowLaborUnitPrice = laborUnitPriceTouBiao == 0 ? "" : ((laborUnitPriceJunzhi - laborUnitPriceTouBiao) / (laborUnitPriceTouBiao)).ToString("F2");
                item.ShowMachineUnitPrice = machineUnitPriceTouBiao == 0 ? "" : ((machineUnitPriceJunzhi - machineUnitPriceTouBiao) / (machineUnitPriceTouBiao)).ToString("F2");
                item.ShowMaterialUnitPrice = materialUnitPriceTouBiao == 0 ? "" : ((materialUnitPriceJunzhi - materialUnitPriceTouBiao) / (materialUnitPriceTouBiao)).ToString("F2");
                item.ShowOverheadUnitPrice = overheadUnitPriceTouBiao == 0 ? "" : ((overheadUnitPriceJunzhi - overheadUnitPriceTouBiao) / (overheadUnitPriceTouBiao)).ToString("F2");
                // The average fields are overwritten with full-precision ratios. After a call the
                // original averages are gone from the list; the ratios use the local copies, so
                // the order of these assignments doesn't matter.
                item.LaborUnitPrice = laborUnitPriceTouBiao == 0 ? "" : Convert.ToString((laborUnitPriceJunzhi - laborUnitPriceTouBiao) / (laborUnitPriceTouBiao));
                item.MachineUnitPrice = machineUnitPriceTouBiao == 0 ? "" : Convert.ToString((machineUnitPriceJunzhi - machineUnitPriceTouBiao) / (machineUnitPriceTouBiao));
                item.MaterialUnitPrice = materialUnitPriceTouBiao == 0 ? "" : Convert.ToString((materialUnitPriceJunzhi - materialUnitPriceTouBiao) / (materialUnitPriceTouBiao));
                item.OverheadUnitPrice = overheadUnitPriceTouBiao == 0 ? "" : Convert.ToString((overheadUnitPriceJunzhi - overheadUnitPriceTouBiao) / (overheadUnitPriceTouBiao));
            }
            Log.Write2LogFiles("#method# GetQingBiaoLaborUnitPrice\r\n\r\n");
        }
        /// <summary>
        /// 措施费
        /// </summary>
        /// <param name="db"></param>
        public static void GetQingBiaoCSZongHeUnitPrice(Microsoft.Practices.EnterpriseLibrary.Data.Database db)
        {
            try
            {
                // Uses fixed SQL rather than configuration: rows named 'Result' hold the average,
                // and rows named 'TbResult' hold the bid.
                string getCsfDjSql = @"select DanWeiGCName,DanWeiGCNO,MeasureItemName,MeasureItemId,Xmtz,TotalPrice as ZongHeTotalPrice from QingBiao_Date_MeasuresXMCheck where Name = 'Result'";
                var dtCsfJunZhi = GetDataTable(db, getCsfDjSql);
                // Entries are appended without clearing the list, and Row_ID restarts at 1 on each
                // call.
                int rowIndex = 1;
                //循环:每个单项的平均综合单价
                foreach (DataRow dr in dtCsfJunZhi.Rows)
                {
                    QingBiao_Data_KzjBj_CsfDj model = new QingBiao_Data_KzjBj_CsfDj();
                    model.DanWeiGCName = Convert.ToString(dr["DanWeiGCName"]);
                    model.DanWeiGCNO = Convert.ToString(dr["DanWeiGCNO"]);
                    model.MeasureItemName = Convert.ToString(dr["MeasureItemName"]);
                    model.MeasureItemId = Convert.ToString(dr["MeasureItemId"]);
                    model.Row_ID = rowIndex++;
                    model.Xmtz = Convert.ToString(dr["Xmtz"]);
                    model.ZongHeUnitPrice = Convert.ToDouble(dr["ZongHeTotalPrice"]);
                    GlobalQingBiao.gDate.listKzjBj_CsfDj.Add(model);
                }
                string getTouBiaoCsfSql = "Select MeasureItemId,DanWeiGCNO,PiPeiTotalPrice as ZongHeTotalPrice From QingBiao_Date_MeasuresXMCheck Where Name='TbResult'";
                var dtCsfTouBiao = GetDataTable(db, getTouBiaoCsfSql);
                // Loops over the whole list, so entries left from earlier calls are matched again
                // too.
                foreach (var item in GlobalQingBiao.gDate.listKzjBj_CsfDj)
                {
                    DataRow TBdr = dtCsfTouBiao.Select("MeasureItemId='" + item.MeasureItemId + "' and DanWeiGCNO='" + item.DanWeiGCNO + "'").SingleOrDefault();
                    string c1 = TBdr == null ? "0" : TBdr["ZongHeTotalPrice"].ToString();
                    item.ZongHeTotalPrice = Convert.ToDouble(c1);
                    // Same ratio as the bill-item unit prices: an average of 90 against a bid of
                    // 100 gives -0.1, shown as "-0.10".
                    item.UnitPercent = item.ZongHeTotalPrice == 0 ? 0 : ((item.ZongHeUnitPrice - item.ZongHeTotalPrice) / (item.ZongHeTotalPrice));
                    item.ShowUnitPercent = item.ZongHeTotalPrice == 0 ? "" : (((item.ZongHeUnitPrice - item.ZongHeTotalPrice) / (item.ZongHeTotalPrice)).ToString("F2"));
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("获取招标文件与受检文件标价方法错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion


    }
}
