/*
 * Runs a bid-clearing review: it loads a region-specific external assembly, imports tender (ZB),
 * bid (TB) and optional control-price (KZJ) lists into a SQLite database through types found by
 * reflection, runs the comparison checks, and loads the results into GlobalQingBiao global state
 * for display. The constructor must run first, because it loads the assembly, registers a custom
 * round function and opens the connection that every import and the check share. StartQingBiao
 * handles one ZB/TB pair. StartQingBiaoHuiZongBiao imports several discipline pairs into the same
 * database before one check run. Both update the progress bar through two handlers wired to events
 * of the external types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Mono.Data.Sqlite;
using SQLiteFunction = Mono.Data.Sqlite.SqliteFunction;
using SQLiteFunctionAttribute = Mono.Data.Sqlite.SqliteFunctionAttribute;
using System.IO;
using System.Reflection;
using System.Xml;
using log4net;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoModel;
using Alvorio.QB.QingBiaoHelper;
using DSkin.Controls;
using DSkin.Forms;
using Alvorio.CommonUI.Forms;
using Alvorio.PingBiao.QingBiao;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.XSDHelper;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using System.Data.Common;

namespace Alvorio.QB.QingBiaoBizlogic
{
    /// <summary>
    /// Holds one database connection and one loaded assembly for its whole life. The import
    /// methods, DoQingBiao and the result readers all run against that same connection and those
    /// globals, so an instance is built once per review and its entry points are called on that
    /// instance.
    /// </summary>
    public class OldQingDanPlug
    {
        private static readonly ILog logger = LogManager.GetLogger("OldQingDanPlug");
        private TempFileOperate tfo;//临时文件操作    
        /// <summary>
        /// Loaded once in the constructor and also published to QingBiaoFactory.QDassembly, so
        /// other code that reads that static uses the same assembly. Every reflected type name
        /// below, such as QingBiaoSoft.ZBQingDanImport, is looked up in it.
        /// </summary>
        private Assembly _assWrite;//QingBiaoSoft.dll动态库
        private string _fileWrite;//QingBiaoSoft.dll全路径
        private string _areaCode;
        private string _projectType;//项目类型i
        private Database db;//数据库
        private DbConnection conn;//数据库连接
        /// <summary>
        /// 进度条控件
        /// </summary>
        private DSkinProgressBar _processBar;
        /// <summary>
        /// 进度条控制提示文本显示
        /// </summary>
        private DSkinLabel _processMsgLabel;
        /// <summary>
        /// 进度条当前进度显示控件
        /// </summary>
        private DSkinLabel _processPerLabel;
        private DSkinForm _showForm;
        /// <summary>
        /// 招标清单
        /// </summary>
        private string _zbQDFile;
        /// <summary>
        /// 投标清单
        /// </summary>
        private string _tbQDFile;
        /// <summary>
        /// 控制价qd
        /// </summary>
        private string _kzjQDFile;
        /// <summary>
        /// 数据库路径
        /// </summary>
        private string _dbPath;
        /// <summary>
        /// 合规性检查配置
        /// </summary>
        private string _xsdCheckPath;
        /// <summary>
        /// 招标文件是否检查
        /// </summary>
        private bool _isZBNeedXsd;
        /// <summary>
        /// 投标文件是否检查
        /// </summary>
        private bool _isTBNeedXsd;
        /// <summary>
        /// 控制价文件是否检查
        /// </summary>
        private bool _isKZJNeedXsd;

        /// <summary>
        /// Names the sub-folder of the application directory that holds QingBiaoSoft.dll. It is the
        /// global DllAreaCode when that is set, otherwise the area code passed to the constructor.
        /// </summary>
        private string _dllAreaCode;

        /// <summary>
        /// Used only on the "宁夏" paths of ImportZB and ImportTB, for tender or bid lists that hold
        /// several files; its MultiZBQDImport/MultiTBQDImport results are dictionaries with
        /// "result" and "msg" keys.
        /// </summary>
        private MultiQDImport mQDImport;
        /// <summary>
        /// 汇总表后续专业导入时不删除已导入数据
        /// </summary>
        private bool _isAppendImport;
        private FormControlShow formControlShow;
        private SplitZTBFileUtil splitZTB;

        /// <param name="bar">进度条</param>
        /// <param name="msgLb">提示文件</param>
        /// <param name="percentLb">当前进度</param>
        /// <param name="dbPath">本地数据库路径</param>
        /// <param name="areaCode">本地地市名称</param>
        /// <param name="zbQDFile">招标清单路径</param>
        /// <param name="tbQDFile">投标清单路径</param>
        /// <param name="kzjQDFile">控制价清单路径</param>
        /// <param name="projectType">项目类型</param>
        /// <param name="xsdCheckPath">合规性检查配置</param>
        /// <param name="isJY">是否检查数据</param>
        public OldQingDanPlug(DSkinProgressBar bar,
            DSkinLabel msgLb,
            DSkinLabel percentLb,
            DSkinForm showForm,
            string dbPath,
            string areaCode,
            string zbQDFile,
            string tbQDFile,
            string kzjQDFile,
            string projectType,
            string xsdCheckPath,
            bool isJY=true)
        {
            // Helpers are created before the assembly check so that they exist even though the
            // constructor may throw below.
            tfo = new TempFileOperate();
            formControlShow = new FormControlShow();
            splitZTB = new SplitZTBFileUtil();

            _processBar = bar;
            _processMsgLabel = msgLb;
            _processPerLabel = percentLb;
            _showForm = showForm;

            _zbQDFile = zbQDFile;
            _tbQDFile = tbQDFile;
            _kzjQDFile = kzjQDFile;
            _dbPath = dbPath;

            _xsdCheckPath = xsdCheckPath;
            _isZBNeedXsd = isJY;
            _isTBNeedXsd = isJY;
            _isKZJNeedXsd = isJY;
            _areaCode = areaCode;
            // For example, with an empty global DllAreaCode and areaCode "宁夏", the assembly path
            // becomes BaseDirectory + "\宁夏\QingBiaoSoft.dll".
            _dllAreaCode = string.IsNullOrEmpty(GlobalQingBiao.gPro.DllAreaCode) ? areaCode : GlobalQingBiao.gPro.DllAreaCode;
            _projectType = projectType;
            _fileWrite = AppDomain.CurrentDomain.BaseDirectory + "\\" + _dllAreaCode + "\\QingBiaoSoft.dll";
            // A missing assembly stops construction with an exception, so no instance exists
            // without a loadable assembly and an open connection.
            if (!File.Exists(_fileWrite))
            {
                Log.Write2LogFiles("拷贝" + _dllAreaCode + "清标文件失败");
                throw new Exception("更新" + _dllAreaCode + "电子标书文件失败,请查看客户端日志文件夹下是否生成异常日志文件夹");
            }


            // The custom round is registered before the connection below is created and opened, so
            // SQL run on that connection uses Round for two-argument round calls.
            SQLiteFunction.RegisterFunction(typeof(Round));
            db = DatabaseFactory.CreateDatabase("Data Source=" + _dbPath, "SQLiteProviderNew");// 创建一个SQLite数据库并连接
            conn = db.CreateConnection();
            // The connection stays open across all imports and is closed only by DoQingBiao after
            // a successful check run.
            conn.Open();//打开数据库
            _assWrite = Assembly.LoadFile(_fileWrite);//外部dll程序
            QingBiaoFactory.QDassembly = _assWrite;
        }


        /// <summary>
        /// 开始清标
        /// </summary>
        /// <returns></returns>
        public Boolean StartQingBiao()
        {
            // The whole import and check sequence runs only when the global IsEcoCheck flag is
            // set. Without it the method skips straight to the hidden-bid error count and returns
            // true. Every failure shows a message dialog and returns false, and the first failure
            // stops the sequence.
            try
            {
                if (GlobalQingBiao.gPro.IsEcoCheck)
                {
                    GlobalQingBiao.gPro.IsYSQD = false;
                    // Both lists are read with the same area, city and validation settings, so
                    // their version strings can be compared directly. A mismatch stops the review
                    // before anything is imported.
                    XSDCommonHelper zbXSDCommonHelper = new XSDCommonHelper(_zbQDFile, _areaCode, GlobalQingBiao.gPro.CityCode, EnumHelper.BizType.QB.ToString(), EnumHelper.CheckType.Validation.ToString(), "", false);
                    string zbxsdQdVersion = zbXSDCommonHelper.RequireQDVersion();
                    XSDCommonHelper tbXSDCommonHelper = new XSDCommonHelper(_tbQDFile, _areaCode, GlobalQingBiao.gPro.CityCode, EnumHelper.BizType.QB.ToString(), EnumHelper.CheckType.Validation.ToString(), "", false);
                    string tbxsdQdVersion = tbXSDCommonHelper.RequireQDVersion();
                    if (zbxsdQdVersion != tbxsdQdVersion)
                    {
                        new MessageForm("招标清单版本与投标清单版本不一致，请检查", 2).ShowDialog();
                        return false;
                    }
                    // The tender list keeps its schema check only when JudgeQD accepts it and its
                    // version is exactly "6307". Otherwise ImportZB skips the XSD step.
                    if (!Alvorio.XSDHelper.Bizlogic.XSDCheckHelper.JudgeQD(_zbQDFile) || zbxsdQdVersion != "6307")///不符合条件不检查
                    {
                        _isZBNeedXsd = false;
                    }
                    // When the bid list passes JudgeQD with version "6311", IsYSQD is set and a
                    // standard check of both files runs. A non-empty message is stored in XsdMsg
                    // and logged, but it does not stop the import.
                    if (Alvorio.XSDHelper.Bizlogic.XSDCheckHelper.JudgeQD(_tbQDFile) && tbxsdQdVersion == "6311")///符合条件进行检查
                    {
                        GlobalQingBiao.gPro.IsYSQD = true;
                        string msg = Alvorio.XSDHelper.Bizlogic.XSDCheckHelper.XsdCheck(_zbQDFile, _tbQDFile, _areaCode);
                        if (!string.IsNullOrEmpty(msg))
                        {
                            GlobalQingBiao.gPro.XsdMsg = msg;
                            Log.Write2LogFiles("做标准性检查出错" + msg);
                        }
                    }
                    // Each Import* method returns a two-item list: item 0 is "true" or "false" and
                    // item 1 is the message to show. Only item 0 decides whether to continue.
                    List<string> zbqd = ImportZB();//招标清单
                    if (zbqd[0] == "false")
                    {
                        new MessageForm(zbqd[1], 2).ShowDialog();
                        return false;
                    }
                    Log.Write2LogFiles("导入招标清单结束");


                    List<string> tbqd = ImportTB();//投标清单
                    if (tbqd[0] == "false")
                    {
                        new MessageForm(tbqd[1], 2).ShowDialog();
                        return false;
                    }
                    Log.Write2LogFiles("导入投标清单结束");


                    // IsKzj is cleared first, so it is true only when this run imported a
                    // control-price file successfully. A missing or empty path simply leaves it
                    // false and is not an error.
                    GlobalQingBiao.gPro.IsKzj = false;
                    if (!string.IsNullOrEmpty(_kzjQDFile) && File.Exists(_kzjQDFile))
                    {
                        List<string> kzj = ImportKZJ();//控制价
                        if (kzj[0] == "false")
                        {
                            new MessageForm(kzj[1], 2).ShowDialog();
                            return false;
                        }
                        else
                        {
                            Log.Write2LogFiles("导入控制价清单结束");
                            GlobalQingBiao.gPro.IsKzj = true;
                        }
                    }

                    // The results are read only after DoQingBiao succeeds. Both the check-result
                    // read and the bid-feature read must succeed, or the chart-generation error is
                    // shown.
                    if (DoQingBiao())
                    {
                        bool qbResultRead = GetOldQBQBResult(db, GlobalQingBiao.gPro.IsKzj);
                        bool tbtzRead = GetOldQBTBTZ(db, _tbQDFile);
                        if (!qbResultRead || !tbtzRead)
                        {
                            new MessageForm("生成图形失败,请检查文件是否为最新版本,生成图表前请不要关闭客户端", 2).ShowDialog();
                            return false;
                        }
                    }
                    else
                    {
                        new MessageForm("清标插件出错，请检查日志文件ErrInfo.txt", 2).ShowDialog();
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("清标插件清标结果出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
                new MessageForm("清标插件出错，请检查日志文件ErrInfo.txt", 2).ShowDialog();
                return false;
            }
            // The hidden-bid error count is reset to zero and recomputed only when IsTecCheck is
            // set. A failure there is logged but does not change the true result.
            GlobalQingBiao.gDate.AnBiaoInfo.ErrCnt = 0;
            try
            {
                if (GlobalQingBiao.gPro.IsTecCheck)
                {
                    AnBiaoHelper.GetAnBiaoErrCnt();
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("清标插件客户端清标结果(获取暗标问题点数量)出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            // Forces the bar to 100 with a final label, then switches the form display to mode 1.
            ImportProgressBar("最终结果……", 100, "");
            formControlShow.SetFormShow(_showForm, 1);
            return true;
        }

        /// <summary>
        /// 汇总表清标
        /// </summary>
        /// <param name="dicHZZB">各专业招标清单</param>
        /// <param name="dicHZTB">各专业投标清单</param>
        /// <returns></returns>
        public bool StartQingBiaoHuiZongBiao(Dictionary<string, string> dicHZZB, Dictionary<string, string> dicHZTB)
        {
            // Imports every discipline pair into the same database and runs one check over all of
            // them. A key in dicHZZB that is missing from dicHZTB makes the indexer throw, which
            // the catch turns into false.
            try
            {
                _projectType = "HZ";
                _isAppendImport = false;
                GlobalQingBiao.gPro.IsKzj = false;
                // Tracks the bid file of the last pair that was actually imported. GetOldQBTBTZ
                // reads bid features from that file only.
                string lastTbQDFile = "";
                DataRow row;
                foreach (string key in dicHZZB.Keys)
                {
                    // The summary entry itself has no list pair of its own and is skipped.
                    if (key == "汇总")
                    {
                        continue;
                    }
                    _zbQDFile = dicHZZB[key];
                    _tbQDFile = dicHZTB[key];
                    // Pairs with an empty or missing file are skipped silently and do not end the
                    // loop.
                    if (!string.IsNullOrEmpty(_zbQDFile) && !string.IsNullOrEmpty(_tbQDFile) && File.Exists(_zbQDFile) && File.Exists(_tbQDFile))
                    {
                        // Keys other than the three listed keep the previous project type. That is
                        // "HZ" before any match, or the type of the last matched discipline.
                        switch (key)
                        {
                            case "建筑":
                                _projectType = "JZ";
                                break;
                            case "安装":
                                _projectType = "AZ";
                                break;
                            case "市政":
                                _projectType = "SZ";
                                break;
                        }
                        List<string> importResult = ImportZB();//招标清单
                        if (importResult[0] == "false")
                        {
                            new MessageForm(importResult[1], 2).ShowDialog();
                            return false;
                        }
                        Log.Write2LogFiles("导入招标清单结束");

                        lastTbQDFile = _tbQDFile;
                        importResult = ImportTB();//投标清单
                        if (importResult[0] == "false")
                        {
                            new MessageForm(importResult[1], 2).ShowDialog();
                            return false;
                        }
                        Log.Write2LogFiles("导入投标清单结束");
                        // From the second imported pair on, ImportZB and ImportTB skip their
                        // DeleteData calls, so each discipline's rows add to the earlier ones. For
                        // example, with 建筑 then 安装, 建筑 clears and imports, and 安装 only imports.
                        _isAppendImport = true;

                        // The control price is imported once, with the first discipline that has
                        // files; IsKzj stays set for the later pairs.
                        if (!GlobalQingBiao.gPro.IsKzj && !string.IsNullOrEmpty(_kzjQDFile) && File.Exists(_kzjQDFile))
                        {
                            importResult = ImportKZJ();//控制价
                            if (importResult[0] == "false")
                            {
                                new MessageForm(importResult[1], 2).ShowDialog();
                                return false;
                            }
                            Log.Write2LogFiles("导入控制价清单结束");
                            GlobalQingBiao.gPro.IsKzj = true;
                        }
                    }
                }

                // The append flag is cleared before the check, so a later single-pair import on
                // this instance deletes old data again. The catch clears it as well.
                _isAppendImport = false;
                // A single summary row is written to ProjectInfo in the database file through
                // _dbPath, not through the open connection.
                DataTable projectTable = new DataTable() { Columns = { "ProjectType", "ProjectName", "Remark" } };
                row = projectTable.NewRow();
                row["ProjectType"] = "HZ";
                row["ProjectName"] = "汇总";
                row["Remark"] = "汇总表";
                projectTable.Rows.Add(row);
                OldQingBiaoDataHelper.DataTableToDB(projectTable, _dbPath, "ProjectInfo");

                // DoQingBiao runs with whatever _projectType the loop left. That is the type of
                // the last matched discipline, or "HZ" when none matched.
                if (DoQingBiao())
                {
                    bool qbResultRead = GetOldQBQBResult(db, GlobalQingBiao.gPro.IsKzj);
                    bool tbtzRead = GetOldQBTBTZ(db, lastTbQDFile);
                    if (!qbResultRead || !tbtzRead)
                    {
                        new MessageForm("生成图形失败,请检查文件是否为最新版本,生成图表前请不要关闭客户端", 2).ShowDialog();
                        return false;
                    }
                }
                else
                {
                    new MessageForm("清标插件出错，请检查日志文件ErrInfo.txt", 2).ShowDialog();
                    return false;
                }
            }
            catch (Exception ex)
            {
                _isAppendImport = false;
                Log.Write2LogFiles("清标插件汇总表清标结果出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
                new MessageForm("清标插件出错，请检查日志文件ErrInfo.txt", 2).ShowDialog();
                return false;
            }
            GlobalQingBiao.gDate.AnBiaoInfo.ErrCnt = 0;
            try
            {
                if (GlobalQingBiao.gPro.IsTecCheck)
                {
                    AnBiaoHelper.GetAnBiaoErrCnt();
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("清标插件客户端清标结果(获取暗标问题点数量)出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            ImportProgressBar("最终结果……", 100, "");
            formControlShow.SetFormShow(_showForm, 1);
            return true;
        }

        /// <summary>
        /// 导入招标清单
        /// </summary>
        /// <returns></returns>
        public List<string> ImportZB()
        {
            try
            {
                // GetZBQDFile resolves the actual list file inside the tender file, and its
                // extension picks the path. Only a ".zip" for "宁夏" goes to the multi-file
                // importer, which skips the XSD check and the temp copy.
                string extension = Path.GetExtension(new SplitZTBFileUtil().GetZBQDFile(_zbQDFile)).ToLower();
                if (_areaCode == "宁夏" && extension == ".zip")
                {
                    Dictionary<string, string> multiResult = mQDImport.MultiZBQDImport();
                    if (!Convert.ToBoolean(multiResult["result"]))
                    {
                        Log.Write2LogFiles("导入招标清单失败:" + multiResult["msg"]);
                        return new List<string>() { "false", multiResult["msg"] };
                    }
                }
                else
                {
                    if (_isZBNeedXsd)
                    {
                        // A "flag" value other than "1" means the schema check failed. Its "msg"
                        // becomes the message shown to the user.
                        Dictionary<string, string> xsdResult = QingBiaoHelper.XSDHelper.ChecXSD(_projectType, _areaCode, _zbQDFile, "", "", _xsdCheckPath, false);
                        if (xsdResult["flag"] != "1")
                        {
                            Log.Write2LogFiles("招标清单合规性检查不通过");
                            return new List<string>() { "false", xsdResult["msg"] };
                        }
                    }
                    // The external importer reads a temporary copy (tagged "ZB") and never the
                    // original file. A copy that does not exist afterwards ends the import with
                    // false.
                    string tempFile = tfo.CopyFile(_zbQDFile, "ZB");
                    if (!File.Exists(tempFile))
                    {
                        Log.Write2LogFiles("拷贝招标清单临时文件失败");
                        return new List<string>() { "false", "拷贝招标清单临时文件失败" };
                    }
                    Type importType = _assWrite.GetType("QingBiaoSoft.ZBQingDanImport");
                    dynamic importObj = Activator.CreateInstance(importType);
                    // AreaCode is set only when the loaded importer type declares that property,
                    // so importers without it still work.
                    if (importType.GetProperty("AreaCode") != null)
                    {
                        importObj.AreaCode = _areaCode;
                    }
                    EventInfo processEvent = importType.GetEvent("ProcessEvent");
                    // The handler is found by name among non-public instance methods.
                    // CreateDelegate needs ImportProgressBar's (string, int, string) signature to
                    // match the event's delegate type; a mismatch or a missing event throws, and
                    // the catch turns that into a false result.
                    MethodInfo handler = GetType().GetMethod("ImportProgressBar", BindingFlags.Instance | BindingFlags.NonPublic);
                    Delegate handlerDelegate = Delegate.CreateDelegate(processEvent.EventHandlerType, this, handler);
                    processEvent.AddEventHandler(importObj, handlerDelegate);
                    // Existing tender data is deleted before the new import, except for later
                    // disciplines of a summary review, so running the import again does not
                    // duplicate rows.
                    if (!_isAppendImport)
                    {
                        importObj.DeleteData("ZB", db, conn);
                    }
                    // Data goes to the shared db/conn under the current project type, and progress
                    // is reported through the handler wired above.
                    importObj.ImportData("ZB", tfo.FileToStream(tempFile), db, conn, _projectType, "");
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("导入招标清单出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return new List<string>() { "false", "导入招标清单出现异常:" + ex.Message };
            }
            return new List<string>() { "true", "导入招标清单成功" };
        }

        /// <summary>
        /// 导入投标清单
        /// </summary>
        /// <returns></returns>
        public List<string> ImportTB()
        {
            try
            {
                // For "宁夏" a bid file that JudgeNXTBMultiQD accepts goes to the multi-file
                // importer. On failure only the log gets the importer's message; the user sees a
                // fixed text.
                if (_areaCode == "宁夏" && splitZTB.JudgeNXTBMultiQD(_tbQDFile))
                {
                    Dictionary<string, string> multiResult = mQDImport.MultiTBQDImport();
                    if (!Convert.ToBoolean(multiResult["result"]))
                    {
                        Log.Write2LogFiles("导入投标清单失败:" + multiResult["msg"]);
                        return new List<string>() { "false", "导入投标清单失败" };
                    }
                }
                else
                {
                    if (_isTBNeedXsd)
                    {
                        // The bid file goes in the fourth argument and the last argument is true.
                        // The tender and control-price calls pass their file in other positions
                        // with false.
                        Dictionary<string, string> xsdResult = QingBiaoHelper.XSDHelper.ChecXSD(_projectType, _areaCode, "", _tbQDFile, "", _xsdCheckPath, true);
                        if (xsdResult["flag"] != "1")
                        {
                            Log.Write2LogFiles("投标清单合规性检查不通过");
                            return new List<string>() { "false", xsdResult["msg"] };
                        }
                    }
                    string tempFile = tfo.CopyFile(_tbQDFile, "TB");
                    if (!File.Exists(tempFile))
                    {
                        Log.Write2LogFiles("拷贝投标清单临时文件失败");
                        return new List<string>() { "false", "拷贝投标清单临时文件失败" };
                    }
                    Type importType = _assWrite.GetType("QingBiaoSoft.TBQingDanImport");
                    dynamic importObj = Activator.CreateInstance(importType);
                    if (importType.GetProperty("AreaCode") != null)
                    {
                        importObj.AreaCode = _areaCode;
                    }
                    EventInfo processEvent = importType.GetEvent("ProcessEvent");
                    MethodInfo handler = GetType().GetMethod("ImportProgressBar", BindingFlags.Instance | BindingFlags.NonPublic);
                    Delegate handlerDelegate = Delegate.CreateDelegate(processEvent.EventHandlerType, this, handler);
                    processEvent.AddEventHandler(importObj, handlerDelegate);
                    // The bid is stored as unit "1" with the name "投标单位". Only that unit's earlier
                    // data is removed first, except for later disciplines of a summary review.
                    if (!_isAppendImport)
                    {
                        importObj.DeleteData("TB", "1", db, conn);
                    }
                    // Unit id "1" matches the id that DeleteData just cleared, so re-importing
                    // replaces this bid instead of adding to it.
                    importObj.ImportData("TB", "1", "投标单位", tfo.FileToStream(tempFile), db, conn, _projectType, "");
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("导入投标清单出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return new List<string>() { "false", "导入投标清单出现异常:" + ex.Message };
            }
            return new List<string>() { "true", "导入投标清单成功" };
        }

        /// <summary>
        /// 导入控制价清单
        /// </summary>
        /// <returns></returns>
        public List<string> ImportKZJ()
        {
            try
            {
                if (_isKZJNeedXsd)
                {
                    Dictionary<string, string> xsdResult = QingBiaoHelper.XSDHelper.ChecXSD(_projectType, _areaCode, "", "", _kzjQDFile, _xsdCheckPath, false);
                    if (xsdResult["flag"] != "1")
                    {
                        Log.Write2LogFiles("控制价清单合规性检查不通过");
                        return new List<string>() { "false", xsdResult["msg"] };
                    }
                }
                string tempFile = tfo.CopyFile(_kzjQDFile, "KZJ");
                if (!File.Exists(tempFile))
                {
                    Log.Write2LogFiles("拷贝控制价临时文件失败");
                    return new List<string>() { "false", "拷贝控制价临时文件失败" };
                }
                // Control price uses the same bid importer type, stored as unit "0" named "控制价" so
                // it stays apart from bid unit "1". There is no DeleteData call here.
                Type importType = _assWrite.GetType("QingBiaoSoft.TBQingDanImport");
                dynamic importObj = Activator.CreateInstance(importType);
                if (importType.GetProperty("AreaCode") != null)
                {
                    importObj.AreaCode = _areaCode;
                }
                EventInfo processEvent = importType.GetEvent("ProcessEvent");
                MethodInfo handler = GetType().GetMethod("ImportProgressBar", BindingFlags.Instance | BindingFlags.NonPublic);
                Delegate handlerDelegate = Delegate.CreateDelegate(processEvent.EventHandlerType, this, handler);
                processEvent.AddEventHandler(importObj, handlerDelegate);
                importObj.ImportData("KZJ", "0", "控制价", tfo.FileToStream(tempFile), db, conn, _projectType, "");
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("导入控制价出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return new List<string>() { "false", "导入控制价出现异常:" + ex.Message };
            }
            return new List<string>() { "true", "导入控制价成功" };
        }

        /// <summary>
        /// 执行清标
        /// </summary>
        /// <returns></returns>
        public bool DoQingBiao()
        {
            try
            {
                // The helper is built from the same assembly path. QingBiaoReset clears earlier
                // results for all items first, then CheckItem compares the "ZB" data against "TB"
                // for every item.
                Alvorio.PingBiao.QingBiao.QingBiaoHelper qingBiaoHelper = new Alvorio.PingBiao.QingBiao.QingBiaoHelper(_fileWrite);
                qingBiaoHelper.processEvent += new Alvorio.PingBiao.QingBiao.QingBiaoHelper.ProcessHandle(QingBiaoProgressBar);
                qingBiaoHelper.QingBiaoReset("ALL", db, conn, _areaCode, _projectType);
                qingBiaoHelper.CheckItem("ALL", "ZB", "TB", db, conn, _areaCode, _projectType);
                // The connection is closed only after both steps succeed. After an exception the
                // method returns false and leaves it open.
                conn.Close();
                return true;
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("清标出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Builds the label from the check helper's events. For example, dWGCName "A" and stepName
        /// "B" give "A-B", while an empty dWGCName gives just "B". Messages containing "完成" are
        /// dropped, so the bar keeps its last running step until StartQingBiao sets it to 100.
        /// </summary>
        protected void QingBiaoProgressBar(string stepName, string dWName, string dWGCName, int process)
        {
            string msg = "";
            if (string.IsNullOrEmpty(dWGCName))
            {
                msg = stepName;
            }
            else
            {
                msg = dWGCName + "-" + stepName;
            }
            if (!msg.Contains("完成"))
            {
                formControlShow.SetProgressBar(_processBar, _processMsgLabel, _processPerLabel, process, msg);
            }
        }

        /// <summary>
        /// Wired by reflection in the import methods, so its name, its non-public instance binding
        /// and its (string, int, string) parameters have to stay as they are.
        /// </summary>
        protected void ImportProgressBar(string stepName, int percent, string stepUserTime)
        {
            formControlShow.SetProgressBar(_processBar, _processMsgLabel, _processPerLabel, percent, stepName);
        }

        /// <summary>
        /// 获取清标结果
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="isHasKzj">是否有控制价</param>
        /// <returns></returns>
        public bool GetOldQBQBResult(Database db, bool isHasKzj)
        {
            try
            {
                // The check-point configuration for the area must load at least one entry, or the
                // method returns false before any data is read.
                QingBiaoCommonHelper.GetShowQBCheckPoint(_areaCode);
                if (GlobalQingBiao.gSet.showDQCheckInfo == null || GlobalQingBiao.gSet.showDQCheckInfo.Count < 1)
                {
                    logger.DebugFormat("未获取到清标检查点配置");
                    return false;
                }
                OldQingBiaoDataHelper.GetQingBiaoDate(db, _areaCode);
                // IsKzj is cleared here and set again only after every control-price read
                // succeeds. An exception part way through leaves it false and returns false.
                GlobalQingBiao.gPro.IsKzj = false;
                if (isHasKzj)
                {
                    // The four control-price lists are replaced with empty ones before the helpers
                    // fill them, so repeated runs do not pile up entries.
                    GlobalQingBiao.gDate.listKzjBj_TbZj = new List<string>();
                    GlobalQingBiao.gDate.listKzjBj_CsfHj = new List<string>();
                    GlobalQingBiao.gDate.listKzjBj_TbDj = new List<QingBiao_Data_KzjBj_TbDj>();
                    GlobalQingBiao.gDate.listKzjBj_RcjDj = new List<QingBiao_Data_KzjBj_RcjDj>();
                    OldQingBiaoDataHelper.GetQingBiaoTbZj(db, _areaCode);
                    OldQingBiaoDataHelper.GetQingBiaoCsfHj(db, conn, _areaCode);
                    OldQingBiaoDataHelper.GetQingBiaoZongHeUnitPrice(db);
                    // The extra measure-item unit price read depends on the global AreaCode, not
                    // on the area code passed to this instance.
                    if (GlobalQingBiao.gPro.AreaCode == "宁夏")
                    {
                        OldQingBiaoDataHelper.GetQingBiaoCSZongHeUnitPrice(db);
                    }
                    GlobalQingBiao.gPro.IsKzj = true;
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.DebugFormat("获取清标结果出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// 获取投标特征信息
        /// </summary>
        /// <param name="db">数据库</param>
        /// <param name="tbQDFile">投标清单路径</param>
        /// <returns></returns>
        public bool GetOldQBTBTZ(Database db, string tbQDFile)
        {
            // The inner catch clears the five basic fields and still lets the method return true.
            // Only an exception thrown outside that inner handler gives false.
            try
            {
                try
                {
                    // Bid feature data is rebuilt from scratch on each call. A missing bid file
                    // leaves an empty message list and still returns true.
                    GlobalQingBiao.gDate.gTbtz_Qdxx = new QingBiao_Data_TbTz_Qdxx();
                    GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage = new List<QingBiao_Data_TbTz_QingDanMessage>();
                    if (File.Exists(tbQDFile))
                    {
                        DataTable dt;
                        QingBiao_Sql_TBTZ sqlInfo;
                        try
                        {
                            logger.DebugFormat("开始读取投标清单基本信息");
                            GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl = "";
                            GlobalQingBiao.gDate.gTbtz_Qdxx.qdxmmc = "";
                            GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw = "";
                            GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj = "";
                            GlobalQingBiao.gDate.gTbtz_Qdxx.qdbdbm = "";
                            // Each field is read in its own try, so one getter that throws leaves
                            // that field empty and the others still load. Each getter is called
                            // twice, once for the empty test and once for the value.
                            dynamic qdReader = Activator.CreateInstance(_assWrite.GetType("QingBiaoSoft.QingDanInfoReader"));
                            try
                            {
                                GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl = string.IsNullOrEmpty(qdReader.GetZbdl(tbQDFile)) ? "" : qdReader.GetZbdl(tbQDFile);
                            }
                            catch
                            {
                            }
                            try
                            {
                                GlobalQingBiao.gDate.gTbtz_Qdxx.qdxmmc = string.IsNullOrEmpty(qdReader.GetXmmc(tbQDFile)) ? "" : qdReader.GetXmmc(tbQDFile);
                            }
                            catch
                            {
                            }
                            try
                            {
                                GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw = string.IsNullOrEmpty(qdReader.GetTbdw(tbQDFile)) ? "" : qdReader.GetTbdw(tbQDFile);
                            }
                            catch
                            {
                            }
                            try
                            {
                                GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj = string.IsNullOrEmpty(Convert.ToString(qdReader.GetTbzj(tbQDFile))) ? "" : Convert.ToString(qdReader.GetTbzj(tbQDFile));
                            }
                            catch
                            {
                            }
                            try
                            {
                                GlobalQingBiao.gDate.gTbtz_Qdxx.qdbdbm = string.IsNullOrEmpty(qdReader.GetBdbm(tbQDFile)) ? "" : qdReader.GetBdbm(tbQDFile);
                            }
                            catch
                            {
                            }
                        }
                        catch (Exception ex)
                        {
                            logger.DebugFormat("读取投标清单基本信息出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
                        }
                        dt = null;
                        // Lock and MAC rows come from the first source that has them: the query
                        // configured under "QDXX", then the XML in qdLock, then one "全部" row built
                        // from qdLock and qdMackey.
                        sqlInfo = OldQingBiaoDataHelper.GetTbtzSqlInfo("QDXX");
                        if (sqlInfo == null)
                        {
                            logger.DebugFormat("未获取到投标特征查询配置");
                        }
                        else
                        {
                            dt = OldQingBiaoDataHelper.GetDataTable(db, sqlInfo.Sql);
                        }
                        if (dt != null && dt.Rows.Count > 0)
                        {
                            for (int i = 0; i <= dt.Rows.Count - 1; i++)
                            {
                                QingBiao_Data_TbTz_QingDanMessage message = new QingBiao_Data_TbTz_QingDanMessage();
                                // Xh follows the row index even when rows are skipped. For
                                // example, if row 0 has neither a lock code nor a MAC, row 1 is
                                // added with Xh 2.
                                message.Xh = i + 1;
                                message.DwgcNo = dt.Rows[i][0].ToString();
                                message.Dwgc = dt.Rows[i][1].ToString();
                                message.Qdjmssh = dt.Rows[i][2].ToString().Trim();
                                // Column 4 is preferred for the machine MAC, and column 3 is used
                                // when column 4 is null or empty. Both are trimmed.
                                message.MachineMac = string.IsNullOrEmpty(Convert.ToString(dt.Rows[i][4])) ? dt.Rows[i][3].ToString().Trim() : dt.Rows[i][4].ToString().Trim();
                                if (!string.IsNullOrEmpty(message.Qdjmssh) || !string.IsNullOrEmpty(message.MachineMac))
                                {
                                    GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage.Add(message);
                                }
                            }
                        }
                        else if (!string.IsNullOrEmpty(GlobalQingBiao.gDate.gTbtz_Qdxx.qdLock) && GlobalQingBiao.gDate.gTbtz_Qdxx.qdLock.Contains("<DwgcLock>") && GlobalQingBiao.gDate.gTbtz_Qdxx.qdLock.Contains("</DwgcLock>"))
                        {
                            int xh = 1;
                            XmlDocument lockDoc = new XmlDocument();
                            // With no resolver, no external DTDs or entities are fetched while the
                            // lock XML is parsed.
                            lockDoc.XmlResolver = null;
                            lockDoc.LoadXml(GlobalQingBiao.gDate.gTbtz_Qdxx.qdLock);
                            // Each DwgcLock element needs DwgcName and LockCode children. A
                            // missing one makes the [0] lookup null, and the exception ends up in
                            // the inner catch.
                            foreach (XmlElement lockNode in lockDoc.SelectNodes("//DwgcLock"))
                            {
                                QingBiao_Data_TbTz_QingDanMessage message = new QingBiao_Data_TbTz_QingDanMessage();
                                message.Xh = xh;
                                message.Dwgc = lockNode.GetElementsByTagName("DwgcName")[0].InnerText;
                                message.Qdjmssh = lockNode.GetElementsByTagName("LockCode")[0].InnerText;
                                GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage.Add(message);
                                xh++;
                            }
                            // MAC keys are matched to lock rows by unit project name. Every row
                            // with that name gets the key, and a name with no lock row is ignored.
                            // The text "无" means no MAC XML is present.
                            if (!string.IsNullOrEmpty(GlobalQingBiao.gDate.gTbtz_Qdxx.qdMackey) && GlobalQingBiao.gDate.gTbtz_Qdxx.qdMackey != "无")
                            {
                                XmlDocument macDoc = new XmlDocument();
                                macDoc.XmlResolver = null;
                                macDoc.LoadXml(GlobalQingBiao.gDate.gTbtz_Qdxx.qdMackey);
                                foreach (XmlElement macNode in macDoc.SelectNodes("//DwgcMac"))
                                {
                                    string dwgcName = macNode.GetElementsByTagName("DwgcName")[0].InnerText;
                                    string macKey = macNode.GetElementsByTagName("MacKey")[0].InnerText;
                                    foreach (QingBiao_Data_TbTz_QingDanMessage message in GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage)
                                    {
                                        if (message.Dwgc == dwgcName)
                                        {
                                            message.MachineMac = macKey;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            QingBiao_Data_TbTz_QingDanMessage message = new QingBiao_Data_TbTz_QingDanMessage();
                            message.Xh = 1;
                            // Values containing "<" are treated as unusable here and become "无".
                            // The single row is added only when both the MAC and the lock code are
                            // real values.
                            if (string.IsNullOrEmpty(GlobalQingBiao.gDate.gTbtz_Qdxx.qdMackey) || GlobalQingBiao.gDate.gTbtz_Qdxx.qdMackey.Contains("<"))
                            {
                                message.MachineMac = "无";
                            }
                            else
                            {
                                message.MachineMac = GlobalQingBiao.gDate.gTbtz_Qdxx.qdMackey;
                            }
                            if (string.IsNullOrEmpty(GlobalQingBiao.gDate.gTbtz_Qdxx.qdLock) || GlobalQingBiao.gDate.gTbtz_Qdxx.qdLock.Contains("<"))
                            {
                                message.Qdjmssh = "无";
                            }
                            else
                            {
                                message.Qdjmssh = string.IsNullOrEmpty(GlobalQingBiao.gDate.gTbtz_Qdxx.qdLock) ? "无" : GlobalQingBiao.gDate.gTbtz_Qdxx.qdLock;
                            }
                            message.Dwgc = "全部";
                            if (message.MachineMac != "无" && message.Qdjmssh != "无")
                            {
                                GlobalQingBiao.gDate.gTbtz_Qdxx.listTbTz_QingDanMessage.Add(message);
                            }
                        }
                        logger.DebugFormat("读取投标清单基本信息结束");
                    }
                }
                catch (Exception ex)
                {
                    logger.DebugFormat("获取投标特征出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
                    GlobalQingBiao.gDate.gTbtz_Qdxx.qdzbdl = "";
                    GlobalQingBiao.gDate.gTbtz_Qdxx.qdxmmc = "";
                    GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbdw = "";
                    GlobalQingBiao.gDate.gTbtz_Qdxx.qdtbzj = "";
                    GlobalQingBiao.gDate.gTbtz_Qdxx.qdbdbm = "";
                }
                return true;
            }
            catch (Exception ex)
            {
                logger.DebugFormat("获取投标特征出现异常:" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// SQLite四舍五入函数
        /// </summary>
        [SQLiteFunction(Name = "round", Arguments = 2, FuncType = FunctionType.Scalar)]
        public class Round : SQLiteFunction
        {
            /// <summary>
            /// Rounds half away from zero through decimal formatting. For example, 2.345 with 2
            /// digits uses format "0.00" and gives 2.35, and -2.345 is rounded as 2.345 and then
            /// negated back to -2.35. Digits 0 uses format "0", so 2.5 becomes 3. Negative digits
            /// return the value unchanged.
            /// </summary>
            public override object Invoke(object[] args)
            {
                // Both arguments go through Convert, so a null or non-numeric SQL value throws
                // here instead of producing a result.
                decimal value = Convert.ToDecimal(args[0]);
                int digits = Convert.ToInt32(args[1]);
                if (digits < 0)
                {
                    return value;
                }
                StringBuilder format = new StringBuilder();
                bool isNegative = false;
                if (digits > 0)
                {
                    format.Append("0.");
                    for (int i = 1; i <= digits; i++)
                    {
                        format.Append("0");
                    }
                }
                else
                {
                    format.Append("0");
                }
                if (value < decimal.Zero)
                {
                    isNegative = true;
                    value = -value;
                }
                // The format and the parse both use the current culture, so the decimal separator
                // written by ToString is the one that Parse expects.
                value = decimal.Parse(value.ToString(format.ToString()));
                if (isNegative)
                {
                    value = -value;
                }
                return value;
            }
        }
    }
}
