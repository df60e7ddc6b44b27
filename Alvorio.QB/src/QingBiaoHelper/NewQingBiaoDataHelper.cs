/*
 * Loads the data for a bill-review pass from a SQLite-backed database into the shared
 * GlobalQingBiao state, then derives bid-versus-control-price comparisons from it. The SQL text
 * comes from rule lists in GlobalQingBiao.gSql. An entry is picked by the project's area code,
 * falling back to the application's default area. Every query runs through GetDataTable, and the
 * rows are mapped onto model objects by property name. GetQingBiaoDate is the entry point: it
 * fills error lists per check item, and in its FJF_002 branch it loads bill rows into two static
 * lists. When control-price data is wanted, that branch then calls five comparison methods; three
 * of them read those static lists and two run their own queries. BiddingFeature fills the investor
 * bill-information block separately, and the loading and comparison methods catch and log their
 * own exceptions rather than rethrowing them.
 */
using Alvorio.QB.QingBiaoModel;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.DataBase;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Mono.Data.Sqlite;
using SQLiteDataAdapter = Mono.Data.Sqlite.SqliteDataAdapter;
using SQLiteConnection = Mono.Data.Sqlite.SqliteConnection;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using Alvorio.XSDHelper;
using Alvorio.QB.QingBiaoModel.QingBiaoCommonModel;
using Alvorio.QB.QingBiaoHelper;


namespace Alvorio.QB.QingBiaoHelper
{
    /// <summary>
    /// Has no instance state. The two static lists below carry bill rows from GetQingBiaoDate to
    /// the comparison methods, so those methods must run after the FJF_002 branch has filled them,
    /// and the lists keep their values between calls.
    /// </summary>
    public class NewQingBiaoDataHelper
    {
        #region 全局变量
        //清单表清单
        private static List<QD_TB_QingDan> LstQDTBQingDan;

        //清单表措施费
        private static List<QD_TB_QingDan> LstQDCsfQingDan;
        #endregion

        #region 自动获取
        #region 自动获取导入导出数据
        /// <summary>
        /// 获取表的sql信息
        /// </summary>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public static QingBiao_Sql_BSJC GetBsjcSqlInfo(string tableName)
        {
            // Picks the BSJC entries whose Table equals tableName and whose XiaQu contains the
            // project's area code. If none match, it repeats the search with the application's
            // AreaFileType, so a project area with no entry of its own gets the default-area
            // entry.
            List<QingBiao_Sql_BSJC> lst = GlobalQingBiao.gSql.newCheckSql.listNewCheckSqlBsjc.Where(k => k.Table == tableName
            && k.XiaQu.Contains(GlobalQingBiao.gPro.AreaCode)).ToList();
            //区域编号没有数据时，获取默认的区域
            lst = lst != null && lst.Count > 0 ? lst : GlobalQingBiao.gSql.newCheckSql.listNewCheckSqlBsjc.Where(k => k.Table == tableName
            && k.XiaQu.Contains(ApplicationSystemType.GetInstance().AreaFileType)).ToList();
            // When several entries match, the first in list order wins. With no match in either
            // area the result is null, and callers must check for it.
            if (lst != null && lst.Count > 0)
            {
                return lst.First();
            }
            return null;
        }

        /// <summary>
        /// 获取表的sql信息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static QingBiao_Sql_KZJ GetKzjSqlInfo(string type)
        {
            // Uses the same two-step area lookup as GetBsjcSqlInfo, keyed on Type over the
            // control-price entries. This file asks it for "TjZj" and "CsfHj".
            List<QingBiao_Sql_KZJ> lst = GlobalQingBiao.gSql.newCheckSql.listNewCheckSqlKzj.Where(k => k.Type == type
            && k.XiaQu.Contains(GlobalQingBiao.gPro.AreaCode)).ToList();
            //区域编号没有数据时，获取默认的区域
            lst = lst != null && lst.Count > 0 ? lst : GlobalQingBiao.gSql.newCheckSql.listNewCheckSqlKzj.Where(k => k.Type == type
            && k.XiaQu.Contains(ApplicationSystemType.GetInstance().AreaFileType)).ToList();

            if (lst != null && lst.Count > 0)
            {
                return lst.First();
            }
            return null;
        }

        /// <summary>
        /// 获取表的sql信息
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static QingBiao_Sql_TBTZ GetTbtzSqlInfo(string type)
        {
            // Uses the same area lookup over the TBTZ entries, keyed on Type. BiddingFeature asks
            // for "Jbxx" and "SxQdxx", and null comes back when neither area has an entry.
            List<QingBiao_Sql_TBTZ> lst = GlobalQingBiao.gSql.newCheckSql.listNewCheckSqlTbtz.Where(k => k.Type == type
            && k.XiaQu.Contains(GlobalQingBiao.gPro.AreaCode)).ToList();
            //区域编号没有数据时，获取默认的区域
            lst = lst != null && lst.Count > 0 ? lst : GlobalQingBiao.gSql.newCheckSql.listNewCheckSqlTbtz.Where(k => k.Type == type
            && k.XiaQu.Contains(ApplicationSystemType.GetInstance().AreaFileType)).ToList();
            if (lst != null && lst.Count > 0)
            {
                return lst.First();
            }
            return null;
        }

        /// <summary>
        /// 获取清标需要的所有数据
        /// </summary>
        /// <param name="db">数据库对象</param>
        public static void GetQingBiaoDate(DBOperateBase db, bool IsShowKzj)
        {
            try
            {
                Dictionary<string, string> dicErrName_Table = new Dictionary<string, string>();
                string sql = "";
                dicErrName_Table.Add("SXJ_001", "QingDan");
                dicErrName_Table.Add("WT_001", "QingDan");
                dicErrName_Table.Add("FJF_002", "QingDan");
                dicErrName_Table.Add("CSF_001", "QingDan");
                dicErrName_Table.Add("DZXM_456", "QingDan");
                dicErrName_Table.Add("FHTZJ_002_1", "QingDan");
                dicErrName_Table.Add("FDMBQD_001", "QingDan");
                dicErrName_Table.Add("JDXM_001", "QingDan");
                dicErrName_Table.Add("JDXM_002", "QingDan");
                dicErrName_Table.Add("SDF_001", "QingDan");
                dicErrName_Table.Add("SECQD_001", "QingDan");
                dicErrName_Table.Add("YWJ_001", "CsXmQingDan");


                // Reads only unresolved errors (IsOK=0), one row per ErrCode and describe pair.
                // Each row keeps the smallest serialVarchar and the rows are sorted by it, so
                // every error list built below is in that order.
                sql = "SELECT ErrCode,describe,min(serialVarchar) serialVarchar FROM QD_Data_Errors WHERE  IsOK=0 group by ErrCode,describe order by serialVarchar ";
                DataTable dataTable = GetDataTable(db, sql);
                // This single list is filtered by error code in the check-item cases below, each
                // in its own way.
                List<QD_Data_Errors> lstAllErrorInfo = OldQingBiaoDataHelper.DatabTableToList<QD_Data_Errors>(dataTable);

                #region 图纸审查例外
                // Only visible check items whose ItemFrom equals the t_QD enum name are processed,
                // in gSet order. An item whose Table matches no case below is still looked up and
                // then ignored.
                List<QingBiao_Set_DQCheckInfoMx> bsjcList = GlobalQingBiao.gSet.showDQCheckInfo
                    .Where(m => m.IsVisibility && m.ItemFrom == EnumApplication.t_QD.ToString()).ToList();
                foreach (var item in bsjcList)
                {
                    var bsjcSqlInfo = GetBsjcSqlInfo(item.Table);
                    // A missing SQL entry skips only this item. Any exception elsewhere leaves the
                    // whole loop, and earlier items keep what they already wrote.
                    if (bsjcSqlInfo == null)
                    {
                        Log.Write2LogFiles("没有获取到报审检查表：" + item.Mc + "的sql信息");
                        continue;
                    }
                    else
                    {
                        switch (item.Table)
                        {
                            case "SXJ_001":
                                // Keeps rows whose code exactly equals the entry's ErrorCode; the
                                // new list replaces any earlier value under this key.
                                GlobalQingBiao.gDate.DicQDDataErrors["符合性审查"] = lstAllErrorInfo.Where(s => s.ErrorCode == bsjcSqlInfo.ErrorCode).ToList();
                                Log.Write2LogFiles("--更新-符合性审查成功");
                                break;

                            case "FJF_002":
                                // Loads the bill rows. The static lists set in this branch are
                                // what the comparison methods called further down read.
                                dataTable = GetDataTable(db, bsjcSqlInfo.Sql);
                                LstQDTBQingDan = DatabTableToList<QD_TB_QingDan>(dataTable);
                                // AddRange appends to whatever listQDTBQingDan already holds, so
                                // the Dj/DanWeiGuid filter below runs over the combined list, not
                                // just this load.
                                GlobalQingBiao.gDate.listQDTBQingDan.AddRange(LstQDTBQingDan);

                                // Reuses bsjcSqlInfo for the WT_001 entry. When that entry is
                                // absent, no measure-fee rows are added and LstQDCsfQingDan is not
                                // reassigned.
                                bsjcSqlInfo = GetBsjcSqlInfo("WT_001");
                                if (bsjcSqlInfo != null)
                                {
                                    dataTable = GetDataTable(db, bsjcSqlInfo.Sql);
                                    LstQDCsfQingDan = DatabTableToList<QD_TB_QingDan>(dataTable);
                                    GlobalQingBiao.gDate.listQDTBQingDan.AddRange(LstQDCsfQingDan);
                                }
                                //报价清单：dj等于0 且 单位工程guid=BD001
                                GlobalQingBiao.gDate.listQDTBQingDan = GlobalQingBiao.gDate.listQDTBQingDan.Where(x => x.Dj == 0 && x.DanWeiGuid == "BD001").ToList();

                                //仅在是控制价时，加载以下数据                                
                                if (IsShowKzj)
                                {
                                    // Replaces the TbZj, CsfHj, TbDj and RcjDj lists with new
                                    // empty ones on each load. listKzjBj_CsfDj is not recreated
                                    // here; it is cleared inside GetQingBiaoCSZongHeUnitPrice
                                    // instead.
                                    GlobalQingBiao.gDate.listKzjBj_TbZj = new List<string>();
                                    GlobalQingBiao.gDate.listKzjBj_CsfHj = new List<string>();
                                    GlobalQingBiao.gDate.listKzjBj_TbDj = new List<QingBiao_Data_KzjBj_TbDj>();
                                    GlobalQingBiao.gDate.listKzjBj_RcjDj = new List<QingBiao_Data_KzjBj_RcjDj>();

                                    // The five loaders run in this sequence and each catches its
                                    // own errors. One failing leaves its own list empty or partly
                                    // filled without stopping the others.
                                    GetQingBiaoTbZj(db);
                                    GetQingBiaoZongHeUnitPrice(db);
                                    GetQingBiaoLaborUnitPrice(db);
                                    GetQingBiaoCSZongHeUnitPrice(db);
                                    GetQingBiaoCsfHj(db);
                                    //获取标段工程是否是控制价
                                    GlobalQingBiao.gPro.IsKzj = true;
                                }
                                Log.Write2LogFiles("--清标常规数据加载完成");
                                break;

                            case "WT_001":
                                // Matches on the WT_001 entry's ErrorCode with exact equality, the
                                // same way as the SXJ_001 case.
                                GlobalQingBiao.gDate.DicQDDataErrors["实行数量清单"] = lstAllErrorInfo.Where(x => x.ErrorCode == bsjcSqlInfo.ErrorCode).ToList();
                                Log.Write2LogFiles("--更新-实行数量清单成功");
                                break;

                            case "YWJ_001":
                                // Replaces listQDCsXmQingDan outright rather than appending to it,
                                // unlike the bill rows above.
                                dataTable = GetDataTable(db, bsjcSqlInfo.Sql);
                                GlobalQingBiao.gDate.listQDCsXmQingDan = OldQingBiaoDataHelper.DatabTableToList<QD_CsXm_QingDan>(dataTable);
                                Log.Write2LogFiles("--措施项目清单数据加载完成");
                                break;

                            case "CSF_001":
                                GlobalQingBiao.gDate.DicQDDataErrors["措施费"] = lstAllErrorInfo.Where(x => x.ErrorCode == bsjcSqlInfo.ErrorCode).ToList();
                                Log.Write2LogFiles("--更新-措施费成功");
                                break;

                            case "FDMBQD_001":
                                // Searches the entry's ErrorCode string for each row's code, so a
                                // row matches when its code occurs anywhere in that string; for
                                // example, an entry "A01,A02" takes rows "A01" and "A02". IsOK
                                // must also be 0.
                                GlobalQingBiao.gDate.DicQDDataErrors["非定模板清单"] = lstAllErrorInfo.Where(x => bsjcSqlInfo.ErrorCode.Contains(x.ErrorCode) && x.IsOK == 0).ToList();;
                                Log.Write2LogFiles("--更新-非定模板清单成功");
                                break;
                            case "JDXM_001":
                                // Uses a prefix match, so an entry code of "JD" would keep rows
                                // coded "JD01" and "JD02" alike.
                                GlobalQingBiao.gDate.DicQDDataErrors["甲定乙供"] = lstAllErrorInfo.Where(x => x.ErrorCode.StartsWith(bsjcSqlInfo.ErrorCode)).ToList();;
                                Log.Write2LogFiles("--更新-甲定乙供成功");
                                break;
                        }
                    }

                }
                #endregion
            }
            catch (Exception ex)
            {
                // Errors here are only logged. The caller gets no signal, and the global lists
                // keep whatever was set before the failure.
                Log.Write2LogFiles("--进入获取清标需要的数据表方法时，产生的异常信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 获取内存数据库的数据表
        /// </summary>
        /// <param name="db">内存数据库对象</param>
        /// <param name="sql">查询sql</param>
        /// <returns>数据表</returns>
        public static DataTable GetDataTable(DBOperateBase db, string sql)
        {
            #region DataTable数据加载
            // Casts db's connection to the Mono SqliteConnection, so any other connection type
            // makes the cast throw InvalidCastException.
            var sqlDataAdapter = new SQLiteDataAdapter(sql, (SQLiteConnection)db.Connection);
            // Gives each query up to 600 seconds before the command times out.
            sqlDataAdapter.SelectCommand.CommandTimeout = 600;
            var datatable = new DataTable();
            // Loads every result row into memory. An empty result gives a table with no rows, and
            // the callers' row loops then simply do nothing.
            sqlDataAdapter.Fill(datatable);
            // Ends every query with db.CloseConn, including each of the several queries that a
            // single caller issues one after another.
            db.CloseConn();
            return datatable;
            #endregion

        }

        /// <summary>
        /// 将DataTable转为List
        /// </summary>
        public static List<TResult> DatabTableToList<TResult>(DataTable dt) where TResult : class, new()
        {
            //创建一个属性的列表  
            List<PropertyInfo> prlist = new List<PropertyInfo>();
            //获取TResult的类型实例  反射的入口  

            Type t = typeof(TResult);
            //获得TResult 的所有的Public 属性 并找出TResult属性和DataTable的列名称相同的属性(PropertyInfo) 并加入到属性列表   
            Array.ForEach<PropertyInfo>(t.GetProperties(), p => { if (dt.Columns.IndexOf(p.Name) != -1) prlist.Add(p); });
            //创建返回的集合  

            List<TResult> oblist = new List<TResult>();

            // Sets only properties that have a same-named column; the rest keep the defaults from
            // the parameterless constructor, and DBNull cells are skipped the same way. The raw
            // cell value goes straight to SetValue, so its runtime type must be assignable to the
            // property type or reflection throws.
            foreach (DataRow row in dt.Rows)
            {
                //创建TResult的实例  
                TResult ob = new TResult();
                //找到对应的数据  并赋值  
                prlist.ForEach(p => { if (row[p.Name] != DBNull.Value) p.SetValue(ob, row[p.Name], null); });
                //放入到返回的集合中.  
                oblist.Add(ob);
            }
            // Returns an empty list, never null, for a table with no rows.
            return oblist;
        }

        #endregion

        #region 页面赋值

        #region 批注信息--投资人清单信息
        /// <summary>
        /// 清单信息
        /// </summary>
        /// <param name="_db"></param>
        public static void BiddingFeature(DBOperateBase _db)
        {
            try
            {
                // Rebuilds the block on every call, so nothing from an earlier review survives,
                // and all its text fields start as empty strings.
                GlobalQingBiao.gDate.gTbtz_Qdxx = new QingBiao_Data_TbTz_Qdxx();
                GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage = new List<QingBiao_Data_TbTz_QingDanMessage>();
                GlobalQingBiao.gDate.gTbtz_Qdxx.qdxmmc = "";
                GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl = "";
                GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw = "";
                GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj = "";
                GlobalQingBiao.gDate.gTbtz_Qdxx.qdbdbm = "";
                QingBiao_Sql_TBTZ tbtzSqlInfo;
                DataTable dataTable;
                //区域编号为760000时，不需要验证这部分信息
                if (GlobalQingBiao.gPro.AreaCode != "760000")
                {
                    //基本信息
                    tbtzSqlInfo = GetTbtzSqlInfo("Jbxx");
                    // A missing Jbxx entry throws into the catch below. The catch blanks the
                    // fields and the SxQdxx part never runs, so the message list stays empty.
                    if (tbtzSqlInfo == null)
                    {
                        throw new Exception("没有找到本次清标审查项目：“投资人清标信息-项目基本信息” 的查询信息");
                    }
                    // Reads the rows as label/value pairs: column 0 is the label and column 2 the
                    // value. Column 1 of the first row is taken as the project name.
                    dataTable = GetDataTable(_db, tbtzSqlInfo.Sql);
                    if (dataTable.Rows.Count > 0)
                    {
                        GlobalQingBiao.gDate.gTbtz_Qdxx.qdxmmc = dataTable.Rows[0][1].ToString();
                        // Compares labels exactly. If a label appears more than once the last row
                        // wins, and a field whose label never appears stays empty.
                        for (int i = 0; i < dataTable.Rows.Count; i++)
                        {
                            if (dataTable.Rows[i][0].ToString() == "施工最高投标限价")
                            {
                                GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj = dataTable.Rows[i][2].ToString();
                            }
                            else if (dataTable.Rows[i][0].ToString() == "建设单位")
                            {
                                GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl = dataTable.Rows[i][2].ToString();
                            }
                            else if (dataTable.Rows[i][0].ToString() == "代建单位")
                            {
                                GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw = dataTable.Rows[i][2].ToString();
                            }
                        }
                    }
                    else
                    {
                        GlobalQingBiao.gDate.gTbtz_Qdxx.qdxmmc = "";
                        GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl = "";
                        GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw = "";
                        GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj = "";
                    }

                    // Leaves qdbdbm as an empty string; this method never sets it to anything
                    // else.
                    GlobalQingBiao.gDate.gTbtz_Qdxx.qdbdbm = "";

                }

                // Runs this lookup for every area code, 760000 included.
                tbtzSqlInfo = GetTbtzSqlInfo("SxQdxx");
                if (tbtzSqlInfo == null)
                {
                    throw new Exception("没有找到本次清标审查项目：“投资人清标信息-实行清单信息” 的查询信息");
                }

                dataTable = GetDataTable(_db, tbtzSqlInfo.Sql);
                // Creates one message per row, in query order, with Xh counting from 1. Columns 0
                // to 3 are read by position, so the query must return at least four columns.
                for (int i = 0; i <= dataTable.Rows.Count - 1; i++)
                {
                    QingBiao_Data_TbTz_QingDanMessage item = new QingBiao_Data_TbTz_QingDanMessage();
                    item.Xh = i + 1;
                    item.DwgcNo = dataTable.Rows[i][0].ToString();
                    item.Dwgc = dataTable.Rows[i][1].ToString();
                    item.Qdjmssh = dataTable.Rows[i][2].ToString();
                    item.MachineMac = dataTable.Rows[i][3].ToString();
                    GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage.Add(item);
                }
            }
            catch (Exception ex)
            {
                // Blanks the text fields but keeps any message rows that were added before the
                // failure.
                Log.Write2LogFiles("--进入清单信息方法时，产生的异常信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
                GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl = "";
                GlobalQingBiao.gDate.gTbtz_Qdxx.qdxmmc = "";
                GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw = "";
                GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj = "";
                GlobalQingBiao.gDate.gTbtz_Qdxx.qdbdbm = "";
            }
        }
        #endregion

        #region 清标信息--控制价清单价
        /// <summary>
        /// 土建总价
        /// </summary>
        /// <param name="_db"></param>
        public static void GetQingBiaoTbZj(DBOperateBase _db)
        {
            try
            {
                //土建总价添加前先移除之前的数据
                GlobalQingBiao.gDate.listKzjBj_TbZj.Clear();

                QingBiao_Sql_KZJ sqlInfo = GetKzjSqlInfo("TjZj");
                if (sqlInfo == null)
                {
                    throw new Exception("没有找到本次清标审查项目：“清标信息-土建总价” 的查询信息");
                }

                var tbZjTable = GetDataTable(_db, string.Format(sqlInfo.Sql));
                {
                    // Appends each row's column 1 in query order. A row labelled exactly
                    // "折价后:税金:小计" feeds zjhj, and any other row feeds tzhj.
                    int rowCount = tbZjTable.Rows.Count - 1;
                    double zjhj = 0;
                    double tzhj = 0;
                    for (int i = 0; i <= rowCount; i++)
                    {
                        if (tbZjTable.Rows[i][0].ToString() == "折价后:税金:小计")
                        {
                            GlobalQingBiao.gDate.listKzjBj_TbZj.Add(tbZjTable.Rows[i][1].ToString());
                            // Parses zjhj from the list's first entry and tzhj from its second,
                            // not from the row just added. With the labelled row first and one
                            // other row second, the list reads [zjhj, tzhj] before the percentage
                            // is appended.
                            if (!string.IsNullOrEmpty(GlobalQingBiao.gDate.listKzjBj_TbZj[0]))
                            {
                                zjhj = Convert.ToDouble(GlobalQingBiao.gDate.listKzjBj_TbZj[0]);
                            }
                        }
                        else
                        {
                            GlobalQingBiao.gDate.listKzjBj_TbZj.Add(tbZjTable.Rows[i][1].ToString());
                            if (!string.IsNullOrEmpty(GlobalQingBiao.gDate.listKzjBj_TbZj[1]))
                            {
                                tzhj = Convert.ToDouble(GlobalQingBiao.gDate.listKzjBj_TbZj[1]);
                            }
                        }
                    }
                    if (tzhj != 0)
                    {
                        // Works out (zjhj - tzhj) / tzhj and formats it with "0.00%": zjhj 110 and
                        // tzhj 100 give 0.1, shown as "10.00%".
                        string hjPercent = (((zjhj - tzhj) / tzhj)).ToString("0.00%");
                        GlobalQingBiao.gDate.listKzjBj_TbZj.Add(hjPercent);
                    }
                    else
                    {
                        // Appends "--" when tzhj is 0, in place of the percentage, so there is no
                        // division by zero.
                        GlobalQingBiao.gDate.listKzjBj_TbZj.Add("--");
                    }
                }
            }
            catch (Exception ex)
            {
                // The list was cleared at the start, so after a failure it holds only the values
                // added before the error.
                Log.Write2LogFiles("--进入获取土建总价清单信息方法时，产生的异常信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 单价取定
        /// </summary>
        /// <param name="_db"></param>
        public static void GetQingBiaoZongHeUnitPrice(DBOperateBase _db)
        {
            try
            {
                // k numbers the rows from 1 in the order the BD002 bid rows appear in LstQDTBQingDan.
                int k = 1;
                //单价添加前先移除之前的数据
                GlobalQingBiao.gDate.listKzjBj_TbDj.Clear();
                #region 综合合价
                // An empty LstQDTBQingDan leaves the cleared list empty. Count is read directly,
                // so GetQingBiaoDate must already have assigned the static list.
                if (LstQDTBQingDan.Count > 0)
                {
                    // Turns each bid row (BiaoDuanGuid BD002) into an entry, with its Dj kept as
                    // the text ZongHeUnitPrice.
                    LstQDTBQingDan.Where(x => x.DanWeiGuid == "BD001" && x.BiaoDuanGuid == "BD002").ToList().ForEach(s =>
                    {
                        GlobalQingBiao.gDate.listKzjBj_TbDj.Add(new QingBiao_Data_KzjBj_TbDj { DanWeiGCName = s.DanWeiGCName, DanWeiGCNO = s.DanWeiGCNo, QingDanName = s.Mc, QingDanNO = s.Bh, Row_ID = k++, XiangMuTZ = s.Xmtz, ZongHeUnitPrice = Convert.ToString(s.Dj) });
                    });
                    // Matches each BD001 row to entries by bill number Bh alone. The same Bh in
                    // several units updates all of those entries, and a later BD001 row with that
                    // Bh overwrites an earlier one.
                    LstQDTBQingDan.Where(x => x.DanWeiGuid == "BD001" && x.BiaoDuanGuid == "BD001").ToList().ForEach(s =>
                    {
                        GlobalQingBiao.gDate.listKzjBj_TbDj.ForEach(f =>
                        {
                            if (f.QingDanNO == s.Bh)
                            {
                                // Stores "0" when Convert.ToString of Dj yields an empty string,
                                // which is what a null Dj produces.
                                f.ZongHeTotalPrice = string.IsNullOrEmpty(Convert.ToString(s.Dj)) ? "0" : Convert.ToString(s.Dj);
                                // Works out (unit - total) / total: a unit of 95 against a total
                                // of 100 gives -0.05, shown as "-5.00%". A total of 0 gives "--".
                                f.ShowUnitPercent = Convert.ToDouble(f.ZongHeTotalPrice) == 0 ? "--" : ((Convert.ToDouble(f.ZongHeUnitPrice) - Convert.ToDouble(f.ZongHeTotalPrice)) / Convert.ToDouble(f.ZongHeTotalPrice)).ToString("0.00%");
                            }
                        });
                    });
                    // Sets "--" on entries that found no BD001 match, so every entry ends with a
                    // display value.
                    GlobalQingBiao.gDate.listKzjBj_TbDj.Where(y => string.IsNullOrEmpty(y.ShowUnitPercent)).ToList().ForEach(x => x.ShowUnitPercent = "--");
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("--进入单价取定表方法时，产生的异常信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 获取人材机单价取定
        /// </summary>
        /// <param name="_db"></param>
        public static void GetQingBiaoLaborUnitPrice(DBOperateBase _db)
        {
            try
            {
                List<QD_TB_QingDan> listQDTBQingDan = new List<QD_TB_QingDan>();
                // Turns each bid row in BD001/BD002 into an RcjDj entry, in list order. Rgf, Clf,
                // Jxf and Glf go to the Labor, Material, Machine and Overhead price fields as
                // strings.
                LstQDTBQingDan.ForEach(g =>
                {
                    if (g.DanWeiGuid == "BD001" && g.BiaoDuanGuid == "BD002")
                    {
                        listQDTBQingDan.Add(g);
                    }
                });
                listQDTBQingDan.ForEach(x =>
                {
                    // Appends entries without clearing first, so the list must be fresh;
                    // GetQingBiaoDate creates it just before calling this method.
                    GlobalQingBiao.gDate.listKzjBj_RcjDj.Add(new QingBiao_Data_KzjBj_RcjDj { DanWeiGCName = x.DanWeiGCName, DanWeiGCNO = x.DanWeiGCNo, QingDanName = x.Mc, QingDanNO = x.Bh, XiangMuTZ = x.Xmtz, LaborUnitPrice = Convert.ToString(x.Rgf), MaterialUnitPrice = Convert.ToString(x.Clf), MachineUnitPrice = Convert.ToString(x.Jxf), OverheadUnitPrice = Convert.ToString(x.Glf) });
                });
                List<QD_TB_QingDan> LstQDTBQingDanBD001 = new List<QD_TB_QingDan>();
                LstQDTBQingDan.ForEach(g =>
                {
                    if (g.DanWeiGuid == "BD001" && g.BiaoDuanGuid == "BD001")
                    {
                        LstQDTBQingDanBD001.Add(g);
                    }
                });
                GlobalQingBiao.gDate.listKzjBj_RcjDj.ForEach(item =>
                {
                    // Unlike the unit-price method, a match needs both the bill number and the
                    // unit number. With no match, all four control values become 0.
                    QD_TB_QingDan qdInfo = LstQDTBQingDanBD001.FirstOrDefault(o => o.Bh == item.QingDanNO && o.DanWeiGCNo == item.DanWeiGCNO);
                    //投标价
                    double tbRgf = Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(item.LaborUnitPrice)) ? "0" : Convert.ToString(item.LaborUnitPrice));
                    double tbJxf = Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(item.MachineUnitPrice)) ? "0" : Convert.ToString(item.MachineUnitPrice));
                    double tbClf = Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(item.MaterialUnitPrice)) ? "0" : Convert.ToString(item.MaterialUnitPrice));
                    double tbGlf = Convert.ToDouble(string.IsNullOrEmpty(Convert.ToString(item.OverheadUnitPrice)) ? "0" : Convert.ToString(item.OverheadUnitPrice));
                    double kzjRgf = Convert.ToDouble(qdInfo == null || string.IsNullOrEmpty(Convert.ToString(qdInfo.Rgf)) ? "0" : qdInfo.Rgf.ToString());
                    double kzjJxf = Convert.ToDouble(qdInfo == null || string.IsNullOrEmpty(Convert.ToString(qdInfo.Jxf)) ? "0" : qdInfo.Jxf.ToString());
                    double kzjClf = Convert.ToDouble(qdInfo == null || string.IsNullOrEmpty(Convert.ToString(qdInfo.Clf)) ? "0" : qdInfo.Clf.ToString());
                    double kzjGlf = Convert.ToDouble(qdInfo == null || string.IsNullOrEmpty(Convert.ToString(qdInfo.Glf)) ? "0" : qdInfo.Glf.ToString());
                    // Works out each share as (bid - control) / control, or "--" when the control
                    // value is 0. Bid labor 110 against control 100 gives "10.00%".
                    item.ShowLaborUnitPrice = kzjRgf == 0 ? "--" : ((tbRgf - kzjRgf) / kzjRgf).ToString("0.00%");
                    item.ShowMachineUnitPrice = kzjJxf == 0 ? "--" : ((tbJxf - kzjJxf) / kzjJxf).ToString("0.00%");
                    item.ShowMaterialUnitPrice = kzjClf == 0 ? "--" : ((tbClf - kzjClf) / kzjClf).ToString("0.00%");
                    item.ShowOverheadUnitPrice = kzjGlf == 0 ? "--" : ((tbGlf - kzjGlf) / kzjGlf).ToString("0.00%");

                    // Overwrites the price fields with the same ratio unformatted, e.g. "0.1", or
                    // with "--". After this method those fields no longer hold the bid prices.
                    item.LaborUnitPrice = kzjRgf == 0 ? "--" : ((tbRgf - kzjRgf) / kzjRgf).ToString();
                    item.MachineUnitPrice = kzjJxf == 0 ? "--" : ((tbJxf - kzjJxf) / kzjJxf).ToString();
                    item.MaterialUnitPrice = kzjClf == 0 ? "--" : ((tbClf - kzjClf) / kzjClf).ToString();
                    item.OverheadUnitPrice = kzjGlf == 0 ? "--" : ((tbGlf - kzjGlf) / kzjGlf).ToString();
                });
            }
            catch (Exception ex)
            {
                // A failure part-way leaves earlier entries converted and later ones still holding
                // raw bid prices.
                Log.Write2LogFiles("--进入获取人材机单价取定表方法时，产生的异常信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 措施费取定
        /// </summary>
        /// <param name="_db"></param>
        public static void GetQingBiaoCSZongHeUnitPrice(DBOperateBase _db)
        {
            try
            {
                //措施费添加前先移除之前的数据
                GlobalQingBiao.gDate.listKzjBj_CsfDj.Clear();
                #region 请单投标
                int row_id = 1;
                // Reads whatever LstQDCsfQingDan last held. That is the WT_001 rows only when that
                // entry was found on this load.
                foreach (var item in LstQDCsfQingDan)
                {

                    // Only bid (BD002) measure-fee rows with JjcxId "4" under DanWeiGuid BD001 are included.
                    // Row_ID counts just those rows, starting from 1.
                    if (item.DanWeiGuid == "BD001" && item.BiaoDuanGuid == "BD002" && item.JjcxId == "4")
                    {

                        QingBiao_Data_KzjBj_CsfDj kzjCsfQdInfo = new QingBiao_Data_KzjBj_CsfDj();
                        kzjCsfQdInfo.DanWeiGCName = item.DanWeiGCName;
                        kzjCsfQdInfo.DanWeiGCNO = item.DanWeiGCNo;
                        kzjCsfQdInfo.MeasureItemName = item.Mc;
                        kzjCsfQdInfo.MeasureItemId = item.Bh;
                        kzjCsfQdInfo.Row_ID = row_id++;
                        kzjCsfQdInfo.Xmtz = item.Xmtz;
                        // Stores the unit price as a double, unlike the text prices in the
                        // unit-price method.
                        kzjCsfQdInfo.ZongHeUnitPrice = (double)item.Dj;
                        GlobalQingBiao.gDate.listKzjBj_CsfDj.Add(kzjCsfQdInfo);

                    }
                }
                //BD001
                foreach (var item in LstQDCsfQingDan)
                {
                    // Uses BD001 rows with JjcxId "4" as the control value, matched by measure
                    // code Bh alone; a later matching row overwrites an earlier one.
                    if (item.DanWeiGuid == "BD001" && item.BiaoDuanGuid == "BD001" && item.JjcxId == "4")
                    {
                        foreach (QingBiao_Data_KzjBj_CsfDj csfDj in GlobalQingBiao.gDate.listKzjBj_CsfDj)
                        {
                            if (csfDj.MeasureItemId == item.Bh)
                            {
                                csfDj.ZongHeTotalPrice = (double)item.Dj;
                                // Computes the same ratio as the other comparisons: 120 against
                                // 100 gives "20.00%", and a total of 0 gives "--". Entries with no
                                // match keep an unset ShowUnitPercent, because no "--" fallback is
                                // applied here.
                                csfDj.ShowUnitPercent = csfDj.ZongHeTotalPrice == 0 ? "--" : ((csfDj.ZongHeUnitPrice - csfDj.ZongHeTotalPrice) / csfDj.ZongHeTotalPrice).ToString("0.00%");

                            }
                        }
                    }
                }
                #endregion
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("--进入获取措施费取定表方法时，产生的异常信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }

        /// <summary>
        /// 获取措施费汇总
        /// </summary>
        /// <param name="_db"></param>
        public static void GetQingBiaoCsfHj(DBOperateBase _db)
        {
            try
            {
                // Empties the list before refilling it; this is the list GetQingBiaoDate has just
                // created.
                GlobalQingBiao.gDate.listKzjBj_CsfHj.Clear();
                QingBiao_Sql_KZJ sqlInfo = GetKzjSqlInfo("CsfHj");
                if (sqlInfo == null)
                {
                    throw new Exception("没有找到本次清标审查项目：“清标信息-措施费汇总” 的查询信息");
                }

                // Reads each row as column 0 label and column 1 amount.
                var csfHjTable = GetDataTable(_db, sqlInfo.Sql);
                int rowCount = csfHjTable.Rows.Count - 1;
                double tbZj = 0;
                double kzjZj = 0;
                for (int i = 0; i <= rowCount; i++)
                {
                    // Sums rows labelled exactly "投标控制价" into tbZj and every other row into kzjZj.
                    // Rows of 60 and 60 under that label plus 100 under another label give tbZj
                    // 120 and kzjZj 100.
                    if (csfHjTable.Rows[i][0].ToString() == "投标控制价")
                    {
                        tbZj += Convert.ToDouble(csfHjTable.Rows[i][1].ToString());


                    }
                    else
                    {
                        kzjZj += Convert.ToDouble(csfHjTable.Rows[i][1].ToString());

                    }
                }
                // Leaves the list as [tbZj, kzjZj, percentage or "--"].
                GlobalQingBiao.gDate.listKzjBj_CsfHj.Add(tbZj.ToString());
                GlobalQingBiao.gDate.listKzjBj_CsfHj.Add(kzjZj.ToString());

                if (kzjZj != 0)
                {
                    // Works out (tbZj - kzjZj) / kzjZj: 120 and 100 give 0.2, shown as "20.00%".
                    string hjPercent = (((tbZj - kzjZj) / kzjZj)).ToString("0.00%");
                    GlobalQingBiao.gDate.listKzjBj_CsfHj.Add(hjPercent);
                }
                else
                {
                    GlobalQingBiao.gDate.listKzjBj_CsfHj.Add("--");
                }




            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("--进入获取土建总价清单信息方法时，产生的异常信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        #endregion
        #endregion
        #endregion
    }
}
