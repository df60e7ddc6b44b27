/*
 * Static helpers that drive one bid-clearing run: they check and unpack the tender, bid and
 * optional control-price files, choose between a configuration-driven new checking plugin and an
 * older one, and then turn the results held in global state into counts and DSkin grid layouts.
 * QBPrepare is the entry point. It calls PrepareZBTBBDFile, which calls SplitUnencryptedTBFile and
 * DecompressFile. It then uses the area's new-DB settings, GetFiles and the tender's framework
 * version to pick NewQingDanPlug or OldQingDanPlug. All state is shared through the GlobalQingBiao
 * singletons gInfo, gSet, gPro, gDate and gUser, so call order matters: QBPrepare sets
 * gPro.IsNewQb, and getCheckItemResultCnt and the column builders read it. GetShowQBCheckPoint
 * must fill gSet.showDQCheckInfo before GetAllQBCheckResultCnt runs. Several lookups load an
 * area-specific DLL from QBFile\ConfigFile by reflection and return an empty string when the DLL
 * or its type is absent.
 */
using DSkin.Controls;
using DSkin.Forms;
using Alvorio.CommonUI.Forms;
using Alvorio.QB.QingBiaoBizlogic;
using Alvorio.QB.QingBiaoCommon;
using Alvorio.QB.QingBiaoModel;
using Alvorio.ZTBIntelligentEvaluation;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Microsoft.Practices.EnterpriseLibrary.Data;
using Newtonsoft.Json;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows.Forms;


using System.Xml.Serialization;



namespace Alvorio.QB.QingBiaoHelper
{
    /// <summary>
    /// 清标助手方法集合类
    /// </summary>
    public class QingBiaoCommonHelper
    {
        
       

        #region "WINDOWS API 相关"
        /// <summary>
        /// These two Win32 flags are OR-ed into the mode argument of _lopen in IsExcelOpen. The
        /// call asks for read-write access without denying sharing to others, so the open fails
        /// only when another process holds the file in a way that blocks this request.
        /// </summary>
        public const int OF_READWRITE = 2;
        public const int OF_SHARE_DENY_NONE = 0x40;
        /// <summary>
        /// The handle value _lopen returns on failure. IsExcelOpen compares against it to decide
        /// whether the file is in use.
        /// </summary>
        public static readonly IntPtr HFILE_ERROR = new IntPtr(-1);
       

        /// <summary>
        /// Kernel32 open by path and mode. It returns a raw handle or HFILE_ERROR, and is used here
        /// as a probe in IsExcelOpen rather than for reading.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern IntPtr _lopen(string lpPathName, int iReadWrite);

        /// <summary>
        /// Releases the handle obtained from _lopen, so the probe does not keep the file open.
        /// </summary>
        [DllImport("Kernel32.dll")]
        public static extern bool CloseHandle(IntPtr hObject);

        #endregion

        #region QB_Prepare，清标前准备工作，1.判断清标文件信息，2.判断新老清标数据库
        /// <summary>
        /// 清标前准备，判断文件是否是正常文件，根据清标文件的情况初始化清标数据库，准备清标界面展示。
        /// </summary>
        /// <param name="_zbFilePath">招标文件路劲</param>
        /// <param name="_tbFilePath">投标文件路劲</param>
        /// <param name="_areaCode">地区编码</param>
        public static bool QBPrepare(string _zbFilePath, string _tbFilePath,string _kzjFilePath,string _areaCode, DSkinForm _showForm, DSkinProgressBar _bar, DSkinLabel _msgLb, DSkinLabel _percentLb, string _projectType)
        {
            // These receive the unpacked paths from PrepareZBTBBDFile and are what the plugins
            // work on. The raw arguments stay untouched because gPro later stores the originals.
            string zbFilePath = "";
            string tbFilePath = "";
            string kzjFilePath = "";
            // Precondition: _areaCode must have an entry in gInfo.listQingBiaoInfo. This lookup
            // sits before the try, so an unmatched code makes FirstOrDefault return null and the
            // property access throws to the caller instead of yielding false.
            string DBSJVersion = GlobalQingBiao.gInfo.listQingBiaoInfo.FirstOrDefault(d => d.AreaCode == _areaCode).DBSJDecrypt;
            
            try
            {
                // The returned dictionary holds all three path keys on every exit, so the indexers
                // below cannot throw. When unpacking fails, the paths are empty strings and the
                // "result" key, which this method does not read, is "no".
                Dictionary<string, string> fileDic = PrepareZBTBBDFile(_zbFilePath, _tbFilePath, _kzjFilePath, _projectType, true);
                zbFilePath = fileDic["zbFilePath"];
                tbFilePath = fileDic["tbFilePath"];
                kzjFilePath = fileDic["kzjFilePath"];

                // 1..初始化DB3文件路径
                TempFileOperate tempFileOperate = new TempFileOperate();
                string db3Path = "";
                string mdbConnStr = "";

                // GetDB3Path supplies the SQLite work file used by the new plugin. Its absence
                // ends preparation with false before any plugin is built.
                db3Path = tempFileOperate.GetDB3Path();
                if (!File.Exists(db3Path))
                {
                    Log.Write2LogFiles("请检查临时文件夹，无法找到db3临时文件！");
                    
                    return false;
                }
                // System.Data.SQLite keywords: pooled connections, and FailIfMissing=false means
                // opening would create a missing file. The File.Exists check above is what
                // actually requires the prepared file to be present.
                mdbConnStr = @"Data Source=" + db3Path + ";Pooling=true;FailIfMissing=false";

                //2.判断使用新老数据库

                bool isRunSuccess = false;
                // isZJTypJudgeCorr becomes true only when both framework checks return empty
                // lists. isChaoJiDing becomes true only when a config folder matching the tender's
                // framework version exists. Together they select one of the three branches further
                // down.
                bool isZJTypJudgeCorr = false;
                bool isChaoJiDing = false;
                

                //创建清标功能模块Plug
                NewQingDanPlug newPlug = new NewQingDanPlug(_bar, _msgLb, _percentLb, _showForm, mdbConnStr, _areaCode, "", zbFilePath, tbFilePath, kzjFilePath, _projectType);
                // A null result means the area has no new-mode configuration. The flags then stay
                // false and control falls through to the old plugin.
                QingBiao_Set_NewDBCheckInfo newDBCheckInfo = GlobalQingBiao.gSet.listNewDBCheckInfo.Where(s => s.AreaCode == _areaCode).FirstOrDefault();
                 
                string zbbackZjtype = "";
                string tbbackZjtype = "";
                if (newDBCheckInfo != null)
                {

                    // AppDomain.BaseDirectory normally ends with a separator, so DataFrom is
                    // expected to be a relative folder appended as is.
                    string configPath = System.AppDomain.CurrentDomain.BaseDirectory + newDBCheckInfo.DataFrom;

                    newPlug = new NewQingDanPlug(_bar, _msgLb, _percentLb, _showForm, mdbConnStr, _areaCode, configPath, zbFilePath, tbFilePath, kzjFilePath, _projectType);
                    
                    // GetFiles lists only immediate subfolders of the config folder. A missing
                    // folder throws DirectoryNotFoundException, which the outer catch turns into a
                    // logged false.
                    List<string> listFile = GetFiles(configPath);

                    //检测招标是否可以用最新解析模式
                    Alvorio.XSDHelper.XSDCommonHelper xsdCommonHelper = new Alvorio.XSDHelper.XSDCommonHelper(zbFilePath, _areaCode, GlobalQingBiao.gPro.CityCode, _projectType, ((int)Alvorio.XSDHelper.XSDCommonHelper.XSDCheckFileType.招标文件).ToString(), DBSJVersion, false);
                    // Reads the framework version from the tender file. Subfolder names in the
                    // config folder are matched against this string next.
                    string zbVersion = xsdCommonHelper.RequireQDVersion();

                //配置文件夹内是否有数据解析配置文件夹名字和当前文件框架版本号一致的文件夹
                string cfgTempPfile = listFile.FirstOrDefault(s => s.Contains(zbVersion));


                        if (!string.IsNullOrEmpty(cfgTempPfile))
                        {
                            isChaoJiDing = true;

                            // Rebuilds the plugin so its configuration comes from the matched
                            // version folder instead of the parent config folder.
                            newPlug = new NewQingDanPlug(_bar, _msgLb, _percentLb, _showForm, mdbConnStr, _areaCode, cfgTempPfile, zbFilePath, tbFilePath, kzjFilePath, _projectType);
                            List<string> zbZJtypeList, tbZJtypeList;

                            //判断招标文件、投标文件框架类型
                            zbZJtypeList = newPlug.JudgeQBZJType(zbFilePath, 0);
                             tbZJtypeList = newPlug.JudgeQBZJType(tbFilePath, 1);

                            // Both lists must be empty for the new mode. If either side reports
                            // anything, the run is rejected in the branch below.
                            if (zbZJtypeList.Count == 0 && tbZJtypeList.Count == 0)
                            {
                                isZJTypJudgeCorr = true;
                            }
                            else
                            {
                                // Only the first reported framework type of each side goes into
                                // the message. An empty side contributes an empty string.
                                zbbackZjtype = zbZJtypeList.Count > 0 ? zbZJtypeList[0] : "";
                                tbbackZjtype = tbZJtypeList.Count > 0 ? tbZJtypeList[0] : "";
                                isZJTypJudgeCorr = false;
                            }

                        }
                    }
                    // gPro keeps the caller's original (packed) paths, not the unpacked XML paths
                    // handed to the plugins.
                    GlobalQingBiao.gPro.ZBQDFilePath = _zbFilePath;
                    GlobalQingBiao.gPro.TBFilePath = _tbFilePath;
                    // Three outcomes. A matching version folder with a failed framework check
                    // stops with false and a message. A passed check runs the new plugin on
                    // SQLite. Anything else (no area settings or no matching folder) runs the old
                    // plugin.
                    if (isChaoJiDing && !isZJTypJudgeCorr)
                    {
                        string backMsg = "超级顶清单文件终检错误！招标文件检查框架为：" + zbbackZjtype + ",请联系作为投标文件检查框架为：" + tbbackZjtype;

                        // The message goes into gPro.BackXsdMsg as well as the log, so the calling
                        // UI can show why preparation returned false.
                        GlobalQingBiao.gPro.BackXsdMsg = backMsg; 

                        Log.Write2LogFiles(backMsg);

                        return false;
                    }
                    else if (isZJTypJudgeCorr)
                    {
                        // IsNewQb is set before the run starts. getCheckItemResultCnt and the
                        // column helpers branch on this flag to choose new-mode tables.
                        GlobalQingBiao.gPro.IsNewQb = true;
                        // The new plugin's function database is initialised for SQLite before
                        // StartQingBiao. Starting first would leave it without that provider
                        // setup.
                        newPlug.InitFunsDB(DataBaseInterFace.DbProviderType.SQLite);
                        isRunSuccess = newPlug.StartQingBiao();
                    }
                    else
                    {
                        // The old mode uses a different temp database from GetTempDB2Path, stored
                        // in the same local variable. It must exist as well, or preparation ends
                        // with false.
                        db3Path = new TempFileOperate().GetTempDB2Path();
                        if (!File.Exists(db3Path))
                        {
                            Log.Write2LogFiles("请检查临时文件夹，无法找到db3临时文件！");

                            return false;
                        }
                        GlobalQingBiao.gPro.IsNewQb = false;
                        // Unlike the new plugin, the old one takes the database file path rather
                        // than a connection string, together with DBSJVersion and a true flag.
                        OldQingDanPlug oldPlug = new OldQingDanPlug(_bar, _msgLb, _percentLb, _showForm, db3Path, _areaCode, zbFilePath, tbFilePath, kzjFilePath, _projectType, DBSJVersion, true);
                        isRunSuccess = oldPlug.StartQingBiao();
                    }
                // The plugin's own StartQingBiao result is the method's result. Only the rejection
                // and missing-file exits return false before a plugin runs.
                return isRunSuccess;
            }
            catch (Exception e)
            {
                // Any exception inside the try is logged with message and stack trace, and control
                // falls through to return false.
                Alvorio.ZTBIntelligentEvaluation.Common.Log.Write2LogFiles("清标出现错误:" + e.Message + Environment.NewLine + e.StackTrace);
            }

            return false;
        }
        #endregion

        #region "智能评标分析运行核心方法"
        /// <summary>
        /// 清标智能分析方法
        /// </summary>
        /// <param name="zbFilePath_ZnQb">入参，招标清单文件，业务与其他页面保持一致。service返回信封或者清单。</param>
        public static bool IntellectQB(string zbFilePath_ZnQb,string tbFilePath ,string areaCode)
        {
            // b starts true and turns false only when the tender path is empty or missing, or an
            // unexpected exception occurs. A failing getter below leaves its list empty without
            // changing b.
            bool b = true;
            try
            {
                // The three result lists are replaced before analysis, so results from a previous
                // run are not counted or shown if this run produces nothing. "原始文件错误检查" counts
                // read listOriginalWarn directly.
                GlobalQingBiao.gDate.listBidFeature = new List<BidFeatureEntity>();
                GlobalQingBiao.gDate.listOriginalWarn = new List<OriginalWarnEntity>();
                GlobalQingBiao.gDate.listPFD = new List<PFDEntity>();

                //清标智能招标参数录入
                if (!string.IsNullOrEmpty(zbFilePath_ZnQb) && File.Exists(zbFilePath_ZnQb))
                {
                    // The evaluation helper is built from the current user, machine and software
                    // details kept in gUser and gInfo, plus the area code and the application
                    // folder.
                    ZTBIntelEvalHelper helper = new ZTBIntelEvalHelper(GlobalQingBiao.gUser.UserGuid, GlobalQingBiao.gUser.UserName, GlobalQingBiao.gInfo.IP, GlobalQingBiao.gInfo.IPAreaName, GlobalQingBiao.gInfo.OSVersion, GlobalQingBiao.gInfo.SoftwareVersion, GlobalQingBiao.gInfo.Mac, areaCode, AppDomain.CurrentDomain.BaseDirectory);
                    //执行清标智能分析
                    helper.ZTBFileIntelEvalModel.ExecValuation(zbFilePath_ZnQb, tbFilePath,"");

                    //取值
                    try
                    {
                        // Each getter has its own try, so one failing result set does not stop the
                        // other two. A failed set keeps the empty list assigned above.
                        GlobalQingBiao.gDate.listPFD = helper.ZTBFileIntelEvalModel.GetScoreAndBidInfo();
                    }
                    catch (Exception e)
                    {

                    }

                    try
                    {
                        GlobalQingBiao.gDate.listBidFeature = helper.ZTBFileIntelEvalModel.GetBidFeatureInfo();
                    }
                    catch (Exception e)
                    {

                    }

                    try
                    {
                        GlobalQingBiao.gDate.listOriginalWarn = helper.ZTBFileIntelEvalModel.GetOriginalInfo();
                    }
                    catch (Exception e)
                    {

                    }

                }
                else
                {
                    // Only the tender file is required here. tbFilePath is passed through
                    // unchecked.
                    b = false;
                }

            }
            catch (Exception e)
            {
                // Exceptions from helper construction or ExecValuation are swallowed. Callers see
                // only false, with nothing logged.
                b = false;
            }

            return b;
        }
        #endregion

        #region  清标文件准备公共方法，将招标文件和投标文件解压到DCtempFile文件夹下，并返回文件地址的字典

        /// <summary>
        /// 清标文件准备公共方法，将招标文件和投标文件解压到DCtempFile文件夹下，并返回文件地址的字典
        /// </summary>
        /// <param name="zbFilePath">招标文件路径</param>
        /// <param name="tbFilePath">投标文件路径</param>
        /// <param name="kzjFilePath">控制价文件路径</param>
        /// <param name="IsNeedDecompress">是否需要解压</param>
        /// <returns>
        /// 文件路径字典
        /// </returns>
        public static Dictionary<string, string> PrepareZBTBBDFile(string zbFilePath, string tbFilePath, string kzjFilePath, string projectType, bool IsNeedDecompress = true)
        {

            // Every exit returns this dictionary, so its four keys are always present. "result"
            // becomes "yes" only at the two success exits, and the paths stay empty until then.
            Dictionary<string, string> backDic = new Dictionary<string, string>();
            backDic.Add("zbFilePath", "");
            backDic.Add("tbFilePath", "");
            backDic.Add("kzjFilePath", "");
            backDic.Add("result", "no");

            try
            {
                // Each call gets its own GUID folder under TempFiles, so parallel or repeated runs
                // do not overwrite each other's unpacked files.
                string tempDecompressedPath = AppDomain.CurrentDomain.BaseDirectory + @"\TempFiles\" + Guid.NewGuid().ToString() + @"\";
                // The tender and bid files are mandatory. The control-price file is optional and
                // checked only later.
                if (string.IsNullOrEmpty(zbFilePath) || !File.Exists(zbFilePath))
                {
                    return backDic;
                }

                if (string.IsNullOrEmpty(tbFilePath) || !File.Exists(tbFilePath))
                {
                    return backDic;
                }

                //检测修改的约定格式未标化压缩包
                tbFilePath = SplitUnencryptedTBFile(tbFilePath);

                // Without decompression the inputs are returned as given, apart from the possibly
                // replaced bid path. kzjFilePath is not checked on this path.
                if (!IsNeedDecompress)
                {
                    backDic["zbFilePath"] = zbFilePath;
                    backDic["tbFilePath"] = tbFilePath;
                    backDic["kzjFilePath"] = kzjFilePath;
                    backDic["result"] = "yes";
                    return backDic;
                }

                // The GUID folder is created only after both required files have passed
                // validation.
                if (!Directory.Exists(tempDecompressedPath))
                {
                    Directory.CreateDirectory(tempDecompressedPath);
                }

                // The 1-, 2- and 3- prefixes keep the three outputs distinct in the shared folder
                // even when sources share a name: "A.zb" and "A.tb" become "1-A.xml" and
                // "2-A.xml". With no control-price file the third name is "3-.xml" and stays
                // unused.
                string decompressedZBFilePath = Path.Combine(tempDecompressedPath, "1-" + Path.GetFileNameWithoutExtension(zbFilePath) + ".xml");
                string decompressedTBFilePath = Path.Combine(tempDecompressedPath, "2-" + Path.GetFileNameWithoutExtension(tbFilePath) + ".xml");
                string decompressedKZJFilePath = Path.Combine(tempDecompressedPath, "3-" + Path.GetFileNameWithoutExtension(kzjFilePath) + ".xml");

                // The scratch path is the GUID folder plus "招标". The folder path already ends with
                // a separator, so this is a subfolder.
                Dictionary<string, string> decompressedFileDic = DecompressFile(zbFilePath, tempDecompressedPath + "招标", decompressedZBFilePath);
                // Success is signalled only by the exact string "已解压". Any other result aborts
                // with the empty defaults, discarding paths unpacked so far.
                if (decompressedFileDic["result"] == "已解压")
                {
                    zbFilePath = decompressedFileDic["filePath"];
                }
                else
                {
                    return backDic;
                }
                decompressedFileDic = DecompressFile(tbFilePath, tempDecompressedPath + "投标", decompressedTBFilePath);
                if (decompressedFileDic["result"] == "已解压")
                {
                    tbFilePath = decompressedFileDic["filePath"];
                }
                else
                {
                    return backDic;
                }
                // The control-price file is unpacked only if given and present. If it is present
                // but cannot be unpacked, the whole preparation fails.
                if (!string.IsNullOrEmpty(kzjFilePath) && File.Exists(kzjFilePath))
                {
                    decompressedFileDic = DecompressFile(kzjFilePath, tempDecompressedPath + "控制价", decompressedKZJFilePath);
                    if (decompressedFileDic["result"] == "已解压")
                    {
                        kzjFilePath = decompressedFileDic["filePath"];
                    }
                    else
                    {
                        return backDic;
                    }
                }
                backDic["zbFilePath"] = zbFilePath;
                backDic["tbFilePath"] = tbFilePath;
                backDic["kzjFilePath"] = kzjFilePath;
                backDic["result"] = "yes";
                return backDic;
            }
            catch (System.Exception e)
            {
                // backDic is filled only at the success exits, so an exception returns the initial
                // empty paths with "no".
                return backDic;
            }

        }

        /// <summary>
        /// Returns the input path unchanged unless its extension is in the configured
        /// unencrypted-bid list. In that case the file is extracted into a fresh folder and the
        /// helper's returned path is used instead.
        /// </summary>
        public static string SplitUnencryptedTBFile(string unencryptedTBFilePath)
        {
            string singlePath = unencryptedTBFilePath;
            // The folder sits under TempFiles with a new GUID and is created only when the
            // extension matches.
            string decompressPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempFiles", Guid.NewGuid().ToString(), "decompress");

            // The extension is lower-cased before comparison with GetUnencryptedTBFileSuffixLst,
            // which also lower-cases and adds the dot. With "zip" configured, "Bid.ZIP" gives
            // ".zip" and matches.
            if (GetUnencryptedTBFileSuffixLst().Contains(Path.GetExtension(unencryptedTBFilePath).ToLower()))//检测文件类型
            {

                if (!Directory.Exists(decompressPath))
                {
                    Directory.CreateDirectory(decompressPath);
                }

                // TechDocFilePath points at the extraction folder even if extraction later finds
                // no usable content.
                GlobalQingBiao.gPro.TechDocFilePath = decompressPath;


                #region 信封、清单获取 20180524 清标助手新样式

                singlePath = new QBFileDecompressHelper().UnEncryptedTBDecompress(unencryptedTBFilePath, decompressPath);
                // A non-zero Length from AnBiaoHelper.GetTecDocFile turns technical checking on.
                // This code never turns IsTecCheck off.
                if (AnBiaoHelper.GetTecDocFile().Length != 0)
                {
                    GlobalQingBiao.gPro.IsTecCheck = true;
                }
                // Economic checking is switched off when the returned string lacks "Yes" or names
                // no existing file. The same string is still returned to the caller.
                if (!singlePath.Contains("Yes") || !File.Exists(singlePath))//若检索清单没有，不进行检测
                {
                    GlobalQingBiao.gPro.IsEcoCheck = false;
                } 

                #endregion

            }

            return singlePath;
        }

        /// <summary>
        /// 对文件进行解压缩
        /// </summary>
        /// <param name="tempZTBPath">目标文件路径</param>
        /// <param name="zlibTempPath">解压目标路径</param>
        /// <param name="decompressedFilePath">解压文件路径</param>
        /// <returns>
        /// 解压后的文件路径和解压结果
        /// </returns>
        public static Dictionary<string, string> DecompressFile(string tempZTBPath, string zlibTempPath, string decompressedFilePath)
        {
            // Any result other than "已解压" means failure, and filePath then stays empty.
            Dictionary<string, string> backDic = new Dictionary<string, string>();
            backDic.Add("filePath", "");
            backDic.Add("result", "解压出现问题！");
            // The file type is detected first. Its message carries the detected type, which
            // selects how GetDecompressFilePath unpacks.
            ReturnInfo judgeResult = new QBFileTypeHelper().JudgeQBFile(tempZTBPath);

            if (judgeResult.isSuccess)
            {
                // "已解压" is set whenever type detection succeeds, whatever path
                // GetDecompressFilePath returns.
                backDic["filePath"] = new QBFileDecompressHelper().GetDecompressFilePath(judgeResult.msg, tempZTBPath, zlibTempPath, decompressedFilePath);
                backDic["result"] = "已解压";
            }

            return backDic;
        }

        /// <summary>
        /// 字典数据解压文件
        /// </summary>
        /// <param name="dicHuiZong">字典</param>
        /// <param name="ztbType">标记</param>
        public static Dictionary<string, string> DicDecompress(Dictionary<string, string> dicHuiZong, string ztbType)
        {
            // Keys from dicHuiZong are written into this dictionary. Keys other than the three
            // preset ones are added as new entries, and preset keys whose file is missing or fails
            // to unpack keep "".
            Dictionary<string, string> backDic = new Dictionary<string, string>();
            backDic.Add("zbFilePath", "");
            backDic.Add("tbFilePath", "");
            backDic.Add("kzjFilePath", "");
            backDic.Add("result", "解压出现问题！");

            // A fresh GUID folder named 分段文件 holds the unpacked XML files for this call.
            string decompressFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TempFiles", Guid.NewGuid().ToString(), "分段文件");
            if (!Directory.Exists(decompressFolder))
            {
                Directory.CreateDirectory(decompressFolder);
            }
            foreach (var item in dicHuiZong)
            {
                // The "_未标化文件" entry is skipped and never unpacked.
                if (item.Key != "_未标化文件")
                {
                    //解压每一个文件
                    if (!string.IsNullOrEmpty(item.Value) && File.Exists(item.Value))
                    {
                        string xmlName = Path.Combine(decompressFolder, ztbType + item.Key + ".xml");
                        // The scratch path joins folder, ztbType and key without a separator, so
                        // it is a sibling of the folder rather than a child. With ztbType "TB" and
                        // key "zbFilePath" the scratch path is "...\分段文件TBzbFilePath" and the XML
                        // is "...\分段文件\TBzbFilePath.xml".
                        Dictionary<string, string> fileDic = DecompressFile(item.Value, decompressFolder + ztbType + item.Key, xmlName);

                        if (fileDic["result"] == "已解压")
                        {
                            backDic[item.Key] = fileDic["filePath"];
                        }
                    }
                }
            }

            // "yes" is set even when no entry could be unpacked, so callers must check each path
            // for emptiness.
            backDic["result"] = "yes";
            return backDic;
        }

        #endregion

        #region 获取满足修改后缀的文件列表
        /// <summary>
        /// 获取满足修改后缀的文件列表
        /// </summary>
        public static List<string> GetUnencryptedTBFileSuffixLst()
        {
            // Merges the comma-separated suffix strings of every area entry, lower-cased and
            // de-duplicated by Union, then prefixes each with a dot. "zip,rar" and "zip" give
            // ".zip" and ".rar". Items are not trimmed, so "zip, rar" yields ". rar".
            List<string> listAllExt = null;

            try
            {
                listAllExt = new List<string>();
                // Select runs eagerly through ToList. A null suffix on any entry throws before any
                // Union, and the catch then leaves an empty list.
                GlobalQingBiao.gInfo.listQingBiaoInfo.Select(d => d.UnencryptedTBFileSuffix.ToLower()).ToList().ForEach(f =>
                {
                    listAllExt = listAllExt.Union(f.Split(',')).ToList();
                });
                listAllExt = listAllExt.Select(x => "." + x).ToList();
            }
            catch (Exception e)
            {

            }

            return listAllExt;
        }
        #endregion

        #region 根据地区编码获取xsd并进行检测，检查xsd是否合法
        /// <summary>
        /// 根据地区编码加载对应的xsd检测插件，检查清单文件
        /// </summary>
        public static string GetXsdCheckCode(string areacode, string qdpath, string ProjectType)
        {
            // An empty string is returned when the area's Xsd.dll, its type or its method is
            // missing.
            string xsdCheckCode = "";
            string strPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\QBFile\ConfigFile\" + areacode + @"Xsd.dll";

            if (!File.Exists(strPath))
            {
                return xsdCheckCode;
            }
            else
            {
                // The type name carries no namespace, so Assembly.GetType finds it only if it is
                // declared in the plugin's global namespace.
                Assembly asb = Assembly.LoadFile(strPath);
                Type type = asb.GetType("ReadXSDStreamData");
                if (type == null)
                {
                    return xsdCheckCode;
                }
                dynamic activatorTypeObj = Activator.CreateInstance(type);
                // GetMethod only confirms a method of that name exists. The actual call is
                // dynamic, so the runtime binder picks the overload by argument count.
                MethodInfo method = type.GetMethod("ReadXSDFromUploadQDFile");
                if (method != null)
                {
                    try
                    {
                        // The two-argument call is tried first. If it throws, the three-argument
                        // form with the area code is tried, and an exception from that retry
                        // propagates to the caller.
                        xsdCheckCode = activatorTypeObj.ReadXSDFromUploadQDFile(qdpath, ProjectType);
                    }
                    catch (Exception e)
                    {
                        xsdCheckCode = activatorTypeObj.ReadXSDFromUploadQDFile(qdpath, ProjectType, areacode);
                    }
                }
            }
            return xsdCheckCode;
            
            

        }
        #endregion

        #region 智能20170424
        /// <summary>
        /// Same reflection pattern as GetXsdCheckCode, but for the area's Zjcs.dll and its
        /// DanWeiBidInfoCS type. Any exception in loading or calling yields "".
        /// </summary>
        public static string GetZjcs(string areacode, string BiaoDuanGuid, string DanWeiGuid, Database db, DbConnection conn)
        {
            try
            {
                string strPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\QBFile\ConfigFile\" + areacode + @"Zjcs.dll";

                if (!File.Exists(strPath))
                {
                    return "";
                }
                else
                {
                    Assembly asb = Assembly.LoadFile(strPath);
                    Type type = asb.GetType("DanWeiBidInfoCS");
                    if (type == null)
                    {
                        return "";
                    }
                    dynamic activatorTypeObj = Activator.CreateInstance(type);
                    MethodInfo method = type.GetMethod("GetData");
                    if (method != null)
                    {

                        // The plugin result is converted with Convert.ToString. An empty result
                        // triggers one more identical GetData call, whose result is returned
                        // without a further check.
                        string retzjcs = Convert.ToString(activatorTypeObj.GetData(BiaoDuanGuid, DanWeiGuid, db, conn));
                        if (retzjcs== "")
                        {
                            return Convert.ToString(activatorTypeObj.GetData(BiaoDuanGuid, DanWeiGuid, db, conn));
                        }
                        return retzjcs;
                    }
                }
            }
            catch (Exception)
            {
            }
            return "";

        }
        #endregion

        #region 清标配置信息初始化

        /// <summary>
        /// Loads the area's _SupportType.dll and returns its GetData result serialized with
        /// Json.NET. A missing DLL, type or method gives "".
        /// </summary>
        public static string GetSupportProjectTypeJson(string areacode)
        {
            string backStr = "";

            string strPath = System.AppDomain.CurrentDomain.BaseDirectory + @"\QBFile\ConfigFile\" + areacode + @"_SupportType.dll";

            if (!File.Exists(strPath))
            {
                return backStr;
            }
            else
            {
                // Unlike GetZjcs, nothing here is caught, so load, construction or GetData
                // failures reach the caller.
                Assembly asb = Assembly.LoadFile(strPath);
                Type type = asb.GetType("AreaSupportTypeInfo");
                if (type == null)
                {
                    return backStr;
                }
                dynamic activatorTypeObj = Activator.CreateInstance(type);
                MethodInfo method = type.GetMethod("GetData");
                if (method != null)
                {
                    backStr = JsonConvert.SerializeObject(activatorTypeObj.GetData());
                }
            }
            return backStr;
        }
        #endregion

        #region 获取评标办法类型，以备地方库区分使用
        /// <summary>
        /// Maps gPro.IsAdvanced to one of two literal keys. Consumers must compare against these
        /// exact strings.
        /// </summary>
        public static string GetCostType()
        {
            if (!GlobalQingBiao.gPro.IsAdvanced)
            {
                return "DefalutCost";
            }
            else
            {
                return "AdvancedCost";
            }
        }
        #endregion

        #region 公用方法
        #region 文件分析方法，获取总结果个数

        /// <summary>
        /// Sums the result counts of the visible check items whose ItemFrom is "经济标", and only
        /// while IsEcoCheck is true. Otherwise it returns 0. gSet.showDQCheckInfo must already be
        /// set by GetShowQBCheckPoint. Example: visible items with counts 3 and 0 give 3.
        /// </summary>
        public static int GetAllQBCheckResultCnt()
        {
            int errCnt = 0;
            if (GlobalQingBiao.gPro.IsEcoCheck)
            {
                GlobalQingBiao.gSet.showDQCheckInfo.Where(s => s.IsVisibility && s.ItemFrom == "经济标").ToList().ForEach(k =>
                {
                    errCnt = errCnt + getCheckItemResultCnt(k.Table);
                });
            }

            return errCnt;
        
        }
        /// <summary>
        /// 获取检测结果的个数，如果为0，则不显示对应检测界面
        /// </summary>
        /// <param name="tableName"></param>
        public static int getCheckItemResultCnt(string tableName)
        {
            // Maps a check's table name to the size of its result list in gDate, choosing the name
            // set by gPro.IsNewQb. Unknown names give 0. The DicQDDataErrors indexers throw
            // KeyNotFoundException if the new plugin has not filled that key.
            int cnt = 0;
            if (GlobalQingBiao.gPro.IsNewQb)
            {
                switch (tableName)
                {
                    case "清单查错":
                        cnt = GlobalQingBiao.gDate.DicQDDataErrors["工程量错误"].Count;
                        break;
                    case "清单对比":
                        cnt = GlobalQingBiao.gDate.listQDTBQingDan.Count;
                        break;
                    case "项目特征错误":
                        cnt = GlobalQingBiao.gDate.DicQDDataErrors["描述错误"].Count;
                        break;
                    case "措施项目分析":
                        cnt = GlobalQingBiao.gDate.listQDCsXmQingDan.Count;
                        break;
                    case "重大错漏项错误":
                        cnt = GlobalQingBiao.gDate.DicQDDataErrors["漏项错误"].Count;
                        break;
                    case "重复添加项":
                        cnt = GlobalQingBiao.gDate.DicQDDataErrors["重复项错误"].Count;
                        break;
                    case "暂估价错误":
                        cnt = GlobalQingBiao.gDate.DicQDDataErrors["暂估价错误"].Count;
                        break;
                    // In new mode "资格性检查" reads listQualificationInfo. In old mode the same list
                    // is counted under "清标围标串标检查".
                    case "资格性检查":
                        cnt = GlobalQingBiao.gDate.listQualificationInfo.Count;
                        break;

                    // These last three names map to the same lists in both modes, so their counts
                    // do not depend on IsNewQb.
                    case "投标人工商信息":
                        cnt = GlobalQingBiao.gDate.listPMProject.Count;
                        break;
                    case "围标串标预警":
                        cnt = GlobalQingBiao.gDate.listBadBehavior.Count;
                        break;
                    case "原始文件错误检查":
                        cnt = GlobalQingBiao.gDate.listOriginalWarn.Count;
                        break;
                    default:
                        break;
                }


            }
            else
            {
                //根据表名获取检测结果
                switch (tableName)
                {
                    case "清标符合性检查":
                        cnt = GlobalQingBiao.gDate.listQingDanAccordCheck.Count;
                        break;
                    case "清标项目正确性检查":
                        cnt = GlobalQingBiao.gDate.listQingDanItem.Count;
                        break;
                    case "清标价格合理性检查":
                        cnt = GlobalQingBiao.gDate.listMeasureAccordCheck.Count;
                        break;
                    case "清单算术性检查":
                        cnt = GlobalQingBiao.gDate.listMeasuresXMCheck.Count;
                        break;
                    case "分部分项测量措施项目分析":
                        cnt = GlobalQingBiao.gDate.listOtherAccordCheck.Count;
                        break;
                    case "围标串标分析的雷同性8大项":
                        cnt = GlobalQingBiao.gDate.listQuFeiCheck.Count;
                        break;
                    case "清标数据算术性检查":
                        cnt = GlobalQingBiao.gDate.listMathErrors.Count;
                        break;
                    case "清标围标串标检查":
                        cnt = GlobalQingBiao.gDate.listQualificationInfo.Count;
                        break;
                    case "投标人工商信息":
                        cnt = GlobalQingBiao.gDate.listPMProject.Count;
                        break;
                    case "围标串标预警":
                        cnt = GlobalQingBiao.gDate.listBadBehavior.Count;
                        break;
                    case "原始文件错误检查":
                        cnt = GlobalQingBiao.gDate.listOriginalWarn.Count;
                        break;
                    default:
                        break;
                }

            }
            return cnt;
        }

       
        #endregion


        #region 获取path内的所有文件夹
        /// <summary>
        /// 获取path内的所有文件夹
        /// </summary>
        /// <param name="path"></param>
        public static List<string> GetFiles(string path)
        {
            // Returns the full paths of immediate subdirectories only, not files and not
            // recursively. GetDirectories gives no guaranteed order, which matters because
            // QBPrepare takes the first path containing the version string.
            List<string> listFile = new List<string>();

            DirectoryInfo TheFolder = new DirectoryInfo(path);
            // 遍历文件夹  
            string strFilePath = "";
            foreach (DirectoryInfo NextFolder in TheFolder.GetDirectories())
            {
                strFilePath = NextFolder.FullName;
                listFile.Add(strFilePath);
            }
            return listFile;
        }
        #endregion

        #region 读文件操作 返回字节文件
        /// <summary>
        /// An instance method, unlike the rest of the class, so a QingBiaoCommonHelper object is
        /// needed to call it.
        /// </summary>
        public byte[] readFile(string path)
        {
            // A full garbage collection is forced before the file is opened.
            System.GC.Collect();
            //打开文件
            FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read);
            // The FileStream is opened before the try, so open failures such as a missing file
            // reach the caller. Only failures while allocating or reading return null.
            byte[] bytes = null;
            try
            {
                //建立文件字节流			
                bytes = new byte[(int)fs.Length];
                //将文件内容写到字节流
                fs.Read(bytes, 0, bytes.Length);
                fs.Close();

            }
            catch (Exception e)
            {
                return null;
            }
            finally
            {
                //关闭文件流
                fs.Close();
            }
            //返回文件字节流
            return bytes;
        }
        #endregion

        #region 判断Excel是否被打开
        /// <summary>
        /// 判断Excel是否被打开
        /// </summary>
        /// <param name="FilePath">文件路径</param>
        public static bool IsExcelOpen(string FilePath)
        {
            // A missing file counts as not open, and false is returned without calling the Win32
            // API.
            bool isOpen = false;
            if (!File.Exists(FilePath))
                return isOpen;

            // The probe asks for read-write access with no sharing restriction. It fails only if
            // another process holds the file in a way that blocks this, which includes files held
            // by programs other than Excel.
            IntPtr vHandle = _lopen(FilePath, OF_READWRITE | OF_SHARE_DENY_NONE);
            // Any failed open is reported as "open", including failures for reasons other than
            // another process holding the file.
            if (vHandle == HFILE_ERROR)
            {
                isOpen = true;
            }
            // The probe handle is released right away, so the check itself does not lock the file.
            CloseHandle(vHandle);
            return isOpen;
        }
        #endregion

        #region 获取DataGrid列表头信息
        /// <summary>
        /// 获取DataGrid列表头信息
        /// </summary>
        /// <param name="value"></param>
        /// <param name="borderColor"></param>
        /// <param name="gridList"></param>
        public static QBItemResult GetNewQBListColumn(string value, Color borderColor, DSkinGridList gridList)
        {
            // Builds the column list and data source for one new-mode check name. Each width is a
            // fraction of the grid width. Names that match no branch yield no columns and a bare
            // object as the data source.
            QBItemResult backResult = new QBItemResult();

            #region 初始化新清标清单查错列表头信息
            DskinFormHelper dskinFormHelper = new DskinFormHelper();
            object dataSource = new object();
            List<DSkinGridListColumn> listColumn = new List<DSkinGridListColumn>();
            if (value == "清单查错")
            {
                // In each branch the fractions add up to 1.0, and some layouts take 1 or 2 pixels
                // off the last column. With a grid 1000 wide this layout gives four columns of
                // 150, one of 200, one of 100 and a last of 99.
                listColumn.Add(dskinFormHelper.GetColumn("RECID_QD", "序号", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "错误类型", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ORDERNUM", "清单编号", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("BASENAME", "清单名称", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTFEATURE", "更多详情", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ZBQD_PROJECTFEATURE", "招标文件", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("TBQD_PROJECTFEATURE", "投标文件", Convert.ToInt32((gridList.Width) * 0.1 - 1), borderColor, true, ""));
                // DicQDDataErrors must already hold the key. Otherwise the indexer throws before
                // any result is returned.
                dataSource = GlobalQingBiao.gDate.DicQDDataErrors["工程量错误"];

            }
            else if (value == "清单对比")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID_QB", "序号", Convert.ToInt32((gridList.Width) * 0.14), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "错误类型", Convert.ToInt32((gridList.Width) * 0.14), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ORDERNUM", "清单编号", Convert.ToInt32((gridList.Width) * 0.12), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("BASENAME", "清单名称", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ZBQJ", "招标清单", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("TBQJ", "投标清单", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                // "gridListNotEmpty" is passed through to GetColumn for this column only. Other
                // columns here pass an empty string.
                listColumn.Add(dskinFormHelper.GetColumn("RESULTREMARK", "说明", Convert.ToInt32((gridList.Width) * 0.1 - 1), borderColor, true, "gridListNotEmpty"));
                dataSource = GlobalQingBiao.gDate.listQDTBQingDan;
            }
            else if (value == "项目特征错误")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID_QD", "序号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "错误类型", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULTREMARK", "说明", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("BASENAME", "清单名称", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTFEATURE", "项目特征", Convert.ToInt32((gridList.Width) * 0.13), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ZBQD_PROJECTFEATURE", "招标文件值", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("TBQD_PROJECTFEATURE", "投标文件值", Convert.ToInt32((gridList.Width) * 0.17), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("BTMC", "新比通安编号", Convert.ToInt32((gridList.Width) * 0.1 - 1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.DicQDDataErrors["描述错误"];
            }

            else if (value == "措施项目分析")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID_BC", "序号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "错误类型", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULTREMARK", "说明", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("MSTR", "措施项目", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("CSFMCZ", "是否做、不做措施费", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("CSFJF", "措施费是否系列与分部分项工程类似？", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("DEPERATEBEHAVIORREMARK", "系列与分部分项的措施费", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("BTMC", "新比通安编号", Convert.ToInt32((gridList.Width) * 0.1 - 1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listQDCsXmQingDan;
            }
            else if (value == "重大错漏项错误")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID_ZC", "序号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "错误类型", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULTREMARK", "说明", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTNAME", "省统一编码", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTCODE", "清单编码", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("BASENAME", "清单名称", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTZB", "招标清单", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTTB", "投标清单", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.DicQDDataErrors["漏项错误"];
            }

            else if (value == "重复添加项")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID_CF", "序号", Convert.ToInt32((gridList.Width) * 0.14), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "错误类型", Convert.ToInt32((gridList.Width) * 0.14), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULTREMARK", "说明", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTNAME", "省统一编码", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTCODE", "清单编码", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, "gridListNotEmpty"));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTZB", "招标清单", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("BASENAME", "清单名称", Convert.ToInt32((gridList.Width) * 0.12), borderColor, true, "gridListNotEmpty"));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTTB", "投标清单", Convert.ToInt32((gridList.Width) * 0.1 - 1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.DicQDDataErrors["重复项错误"];
            }
            else if (value == "暂估价错误")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "序号", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "错误类型", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULTREMARK", "说明", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTNAME", "省统一编码", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTCODE", "清单编码", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTZB", "招标清单", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTTB", "投标清单", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.DicQDDataErrors["暂估价错误"];
            }
            else if (value == "资格性检查")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID_ZG", "序号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROCHKSTANDARD", "名称", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("SYSFETCHFILE", "系统取值", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("BIDDERVALUE", "投标人填写值/答案", Convert.ToInt32((gridList.Width) * 0.3 - 1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listQualificationInfo;
            }
            else if (value == "投标人工商信息")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID_GS", "序号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTNAME", "名称", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("BIDDERVALUE", "对应投标人名称", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("SYSFETCHFILE", "信息来源", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROCHKSTANDARD", "工商存储的信息", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "审核结果", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("REMARK", "备注", Convert.ToInt32((gridList.Width) * 0.2 - 1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listPMProject;
            }
            else if (value == "围标串标预警")
            {
                // The 围标串标预警 layout binds DWRESULT here, while the old-mode layout binds
                // DEPERATEBEHAVIORREMARK for the same header. The bound list's items must expose
                // whichever property the active mode uses.
                listColumn.Add(dskinFormHelper.GetColumn("RECID_DW", "单位序号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("DWNAME", "单位名称", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("DWRESULT", "围标概率", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("OUTCONTEXT", "报告文本", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listBadBehavior;
            }
            else if (value == "原始文件错误检查")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID_YSWB", "序号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "错误类型", Convert.ToInt32((gridList.Width) * 0.45), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULTREMARK", "说明", Convert.ToInt32((gridList.Width) * 0.45 - 2), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listOriginalWarn;
            }
            #endregion

            // The caller receives the data source and columns as a pair, so grid and binding
            // always come from the same branch.
            backResult.dataSource = dataSource;
            backResult.listColumn = listColumn;
            return backResult;

        }



        #region 老清标列表头信息
        /// <summary>
        /// 获取DataGrid列表头信息
        /// </summary>
        /// <param name="value"></param>
        /// <param name="borderColor"></param>
        /// <param name="gridList"></param>
        public static QBItemResult GetOldQBListColumn(string value, Color borderColor, DSkinGridList gridList)
        {
            // Old-mode counterpart of GetNewQBListColumn, keyed by the old check names used in
            // getCheckItemResultCnt. It follows the same width scheme and the same empty result
            // for unknown names.
            QBItemResult backResult = new QBItemResult();
            #region 初始化老清标清单查错列表头信息
            DskinFormHelper dskinFormHelper = new DskinFormHelper();
            object dataSource = new object();
            List<DSkinGridListColumn> listColumn = new List<DSkinGridListColumn>();
            if (value == "清标符合性检查")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "明细编号", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMNAME", "审核项目名称", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKCODE", "审核编码", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMRISKNAME", "风险概述", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMREASON", "风险原因", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ZBITEM", "招标文件", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("TBITEM", "投标文件", Convert.ToInt32((gridList.Width) * 0.1 - 1), borderColor, true, ""));
                // Each branch binds the gDate list that getCheckItemResultCnt counts for the same
                // name, so the shown rows match the reported count.
                dataSource = GlobalQingBiao.gDate.listQingDanAccordCheck;

            }
            else if (value == "清标项目正确性检查")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "错误清单序号", Convert.ToInt32((gridList.Width) * 0.14), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKNAME", "错误原因", Convert.ToInt32((gridList.Width) * 0.14), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKCODE", "审核编码", Convert.ToInt32((gridList.Width) * 0.12), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKPOINT", "审核点", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ZBITEM", "招标清单值", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("TBITEM", "投标清单值", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("CHECKREMARK", "备注", Convert.ToInt32((gridList.Width) * 0.1 - 1), borderColor, true, "gridListNotEmpty"));
                dataSource = GlobalQingBiao.gDate.listQingDanItem;
            }
            else if (value == "清标价格合理性检查")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "明细编号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKNAME", "审核项目名称", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKCODE", "审核编码", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKPOINT", "审核点", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMRISKNAME", "风险概述", Convert.ToInt32((gridList.Width) * 0.13), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ZBITEM", "招标文件值", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("TBITEM", "投标文件值", Convert.ToInt32((gridList.Width) * 0.17), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("CHECKREMARK", "备注", Convert.ToInt32((gridList.Width) * 0.1 - 1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listMeasureAccordCheck;
            }
            else if (value == "清单算术性检查")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "明细编号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKNAME", "审核项目名称", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKCODE", "审核编码", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKPOINT", "审核点", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMRISKNAME", "风险概述", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ZBITEM", "招标文件值", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("TBITEM", "投标文件值", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("CHECKREMARK", "备注", Convert.ToInt32((gridList.Width) * 0.1 - 1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listMeasuresXMCheck;
            }
            else if (value == "分部分项测量措施项目分析")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "明细编号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKNAME", "审核项目名称", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKCODE", "审核编码", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKPOINT", "分析项", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMRISKNAME", "风险概述", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ZBITEM", "招标文件值", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("TBITEM", "投标文件值", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("CHECKREMARK", "备注", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listOtherAccordCheck;
            }
            else if (value == "围标串标分析的雷同性8大项")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "明细编号", Convert.ToInt32((gridList.Width) * 0.14), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKTYPE", "围串标异常现象", Convert.ToInt32((gridList.Width) * 0.14), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKPOINT", "分析点", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("BIDDERNAME", "投标人", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("SIMILARENGAGENAME", "类似投标人", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, "gridListNotEmpty"));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMRISKNAME", "风险情况", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("SIMILARPER", "相似比例", Convert.ToInt32((gridList.Width) * 0.12), borderColor, true, "gridListNotEmpty"));
                listColumn.Add(dskinFormHelper.GetColumn("DEALREMARK", "处理措施", Convert.ToInt32((gridList.Width) * 0.1 - 1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listQuFeiCheck;
            }
            else if (value == "清标数据算术性检查")
            {
                // This layout binds ITEMCHECKCODE under the header 明细编号 instead of RECID, and it
                // takes nothing off its last column.
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKCODE", "明细编号", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMRISKNAME", "审核项目名称", Convert.ToInt32((gridList.Width) * 0.15), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKPOINT", "审核点", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ZBITEM", "招标文件值", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("TBITEM", "投标文件值", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMRESULT", "审核结果", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("REMARK", "审核备注", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listMathErrors;
            }
            else if (value == "清标围标串标检查")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "明细编号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTNAME", "审核项目名称", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("VALUE", "审核值", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "审核结果", Convert.ToInt32((gridList.Width) * 0.3 - 1), borderColor, true, ""));
                // The old check name "清标围标串标检查" shows listQualificationInfo, the same list the
                // new-mode "资格性检查" shows, with different column bindings.
                dataSource = GlobalQingBiao.gDate.listQualificationInfo;
            }
            else if (value == "投标人工商信息")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "明细编号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROJECTNAME", "名称", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROCHKVALUE", "对应投标人名称", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("VALUE", "信息来源", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("PROCHKSTANDARD", "工商存储的信息", Convert.ToInt32((gridList.Width) * 0.2), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("RESULT", "审核结果", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("REMARK", "备注", Convert.ToInt32((gridList.Width) * 0.2 - 1), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listPMProject;
            }
            else if (value == "围标串标预警")
            {
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "单位序号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("DWNAME", "单位名称", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("DEPERATEBEHAVIORREMARK", "围标概率", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("OUTCONTEXT", "报告文本", Convert.ToInt32((gridList.Width) * 0.3), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listBadBehavior;
            }
            else if (value == "原始文件错误检查")
            {
                // Old-mode warnings bind ITEMCHECKNAME and ITEMCHECKCODE, while the new layout
                // binds RESULT and RESULTREMARK for the same list.
                listColumn.Add(dskinFormHelper.GetColumn("RECID", "明细编号", Convert.ToInt32((gridList.Width) * 0.1), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKNAME", "错误类型", Convert.ToInt32((gridList.Width) * 0.45), borderColor, true, ""));
                listColumn.Add(dskinFormHelper.GetColumn("ITEMCHECKCODE", "错误原因", Convert.ToInt32((gridList.Width) * 0.45 - 2), borderColor, true, ""));
                dataSource = GlobalQingBiao.gDate.listOriginalWarn;
            }
            #endregion

            // As in the new-mode builder, an unmatched name returns an empty column list with a
            // plain object as the data source.
            backResult.dataSource = dataSource;
            backResult.listColumn = listColumn;
            return backResult;

        }
        #endregion
        #endregion

        #region 运行地调接口文件
        /// <summary>
        /// 调用地调综合前置-流程导航直接运行EXE
        /// </summary>
        /// <param name="fileUrl"></param>
        public static void CallWebBrowserRun(string fileUrl)
        {
            // Embedded double quotes are removed and the whole value is wrapped in quotes, so it
            // reaches the program as one argument. a"b c becomes "ab c", and null becomes "".
            string quotedUrl = "\"" + (fileUrl ?? "").Replace("\"", "") + "\"";
            // Three launch attempts follow in order: explorer.exe with the quoted URL, then
            // Internet Explorer under Program Files, then a shell start of the raw URL. Only when
            // all three throw is a message shown.
            try
            {
                var proc = new Process();
                proc.StartInfo.FileName = "explorer.exe";
                proc.StartInfo.Arguments = quotedUrl;
                proc.Start();
            }
            catch
            {
                try
                {
                    Process.Start(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Internet Explorer\\iexplore.exe"), quotedUrl);
                }
                catch
                {
                    try
                    {
                        Process proc = new Process();
                        // This last attempt uses the unquoted original, so the shell opens it with
                        // whatever handler is registered for it.
                        proc.StartInfo.FileName = fileUrl;
                        proc.Start();
                    }
                    catch
                    {
                        // The dialog is modal, so the calling UI thread waits until the user
                        // closes it.
                        MessageForm messageForm = new MessageForm("请确定是否安装IE浏览器。", 2);
                        messageForm.ShowDialog();
                        return;
                    }
                }
            }

        }
        #endregion

        #region 格式化单位名称

        public static string FormatDanWeiName(string dwName)
        {
            // Null or empty input becomes "", so callers can compare results without null checks.
            if (string.IsNullOrEmpty(dwName))
            {
                dwName = "";
            }
            else
            {
                // Full-width parentheses become ASCII ones and outer whitespace is trimmed. " A（B）
                // " becomes "A(B)", so names written either way compare equal.
                dwName = dwName.Replace("（", "(").Replace("）", ")").Trim();
            }
            return dwName;
        }
        #endregion
        #endregion

        #region 清标检查界面配置信息
        /// <summary>
        /// 获取清标配置需展示的检查点
        /// </summary>
        /// <param name="areaCode">地区编码</param>
        public static void GetShowQBCheckPoint(string areaCode)
        {
            // Picks the area's check-point entry by XiaQu and uses it only if its detail list is
            // non-empty. Otherwise the "全国" entry is tried, and an empty list is used if neither
            // applies.
            QingBiao_Set_DQCheckInfo setDQCheckInfo = GlobalQingBiao.gSet.listDQCheckInfo.Where(o => o.XiaQu == areaCode).FirstOrDefault();
            // An area entry with zero detail rows is treated like a missing entry and replaced by
            // the "全国" entry, which may itself be null.
            setDQCheckInfo = setDQCheckInfo != null && setDQCheckInfo.QingBiao_Set_DQCheckInfoMxLst.Count > 0 ? setDQCheckInfo : GlobalQingBiao.gSet.listDQCheckInfo.Where(o => o.XiaQu == "全国").FirstOrDefault();
            if (setDQCheckInfo != null && setDQCheckInfo.QingBiao_Set_DQCheckInfoMxLst.Count > 0)
            {
                // GetAllQBCheckResultCnt iterates this list, so this method must have run first in
                // each session.
                GlobalQingBiao.gSet.showDQCheckInfo = setDQCheckInfo.QingBiao_Set_DQCheckInfoMxLst;
            }
            else
            {
                // An empty list rather than null, so later LINQ over showDQCheckInfo yields zero
                // items instead of throwing.
                GlobalQingBiao.gSet.showDQCheckInfo = new List<QingBiao_Set_DQCheckInfoMx>();
            }
        }
        #endregion

        #region 判断是否为数字
        /// <summary>
        /// 检查Num字符串是否是数字
        /// Judgment of whether the string is a numeric
        /// </summary>
        /// <param name="num">需要检查的字符串</param>
        /// <returns>如果是数字返回True，如果不是数字返回False</returns>

        public static bool CheckIsNum(string num)
        {
            // Accepts an optional single leading sign, then ASCII digits with at most one dot and
            // digits on both sides. "-12.5" and "+7" pass. "12.", ".5", "+" and "1.2.3" fail.
            if (string.IsNullOrEmpty(num))
            {
                return false;
            }
            // Only one sign character is removed, so "--1" leaves "-1", which fails the digit
            // test.
            num = ((num.Substring(0, 1) == "+" || num.Substring(0, 1) == "-") ? num.Substring(1) : num);
            string[] strs = num.Split('.');
            if (strs.Length > 2 || strs.Length < 1)
            {
                return false;
            }
            else
            {
                foreach (string part in strs)
                {
                    // Empty parts reject forms like "12." or ".5". Splitting "+" after stripping
                    // leaves one empty part, which is rejected here.
                    if (string.IsNullOrEmpty(part))
                    {
                        return false;
                    }
                    // Each part is trimmed before matching, so outer spaces such as " 12" pass,
                    // while inner ones such as "1 2" fail.
                    if (!Regex.IsMatch(part.Trim(), "^[0-9]*$"))
                    {
                        return false;
                    }
                }
                return true;
            }
        } 
        #endregion

        #region 修改配置文件中的路径

        /// <summary>
        /// Returns the text of an embedded resource selected by an exact, case-sensitive key.
        /// Callers pass either an area code or the literal resource file name.
        /// </summary>
        public static string GetResourceXml(string areaCode)
        {
            string backStr = "";

            // Only these four area codes, and the Jiangsu tool's area list by its file name, have
            // embedded resources. Any other code returns an empty string.
            switch (areaCode)
            {
                case "500000":
                    backStr = Properties.Resources.Area_DQChongQi;
                    break;
                case "210000":
                    backStr = Properties.Resources.Area_DQLiaoNing;
                    break;
                case "450000":
                    backStr =Properties.Resources.Area_DQGuangXi;
                    break;
                case "370000":
                    backStr = Properties.Resources.Area_DQShangDong;
                    break;
                case "QingBiaoAreas.xml":
                    backStr = Properties.Resources.QingBiaoAreas;
                    break;
                
                default:
                    break;
            }

            // Unknown keys return "", so callers need to treat an empty result as "no resource for
            // this key".
            return backStr;
        }
        #endregion

        /// <summary>
        /// 文件类型枚举
        /// </summary>
        public enum 文件类型 : int
        {
            /// <summary>
            /// Values are explicit and jump from 6 to 11, so the integer, not the declaration
            /// order, is what callers should store or compare.
            /// </summary>
            招标文件 = 1,
            投标文件 = 2,
            最高限价文件 = 3,
            技术标文件 = 4,
            资格预审文件 = 5,
            资格预审申请文件 = 6,
            /// <summary>
            /// Members from 11 onward cover envelope, list and combined file kinds. Their numbers
            /// follow on without gaps up to 23.
            /// </summary>
            招标文件信封 = 11,
            答疑文件信封 = 12,
            最高限价信封 = 13,
            投标文件信封 = 14,
            招标清单文件 = 15,
            投标清单文件 = 16,
            最高限价清单文件 = 17,
            清单单价分析文件 = 18,
            定额单价分析文件 = 19,
            资格申请文件信封 = 20,
            招标文件含清单 = 21,
            最高限价文件含清单 = 22,
            答疑文件含清单 = 23
        }
    }
}
