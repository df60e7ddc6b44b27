/*
 * GlobalQingBiao is process-wide shared state: static slots for the user, system info, current
 * project flags, dates, settings, SQL text and project, plus progress bar and label references.
 * InitQingBiao builds every slot at startup. When the network is up it also fills machine details
 * and fetches the project info list, and it then loads check-item lists and SQL. InitQB and
 * InitQBProInfo later reset the per-project state from one QingBiaoInfo, and InitQBSetInfo
 * rebuilds the check settings. All members are static with no locking, so every caller reads and
 * overwrites the same objects.
 */
using DSkin.Controls;
using Alvorio.QB.QingBiaoHelper;
using Alvorio.QB.QingBiaoService;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using System;
using System.Configuration;
using System.Linq;

namespace Alvorio.QB.QingBiaoModel
{
    public static class GlobalQingBiao
    {
        #region 变量
        /// <summary>
        /// These backing fields stay null until InitQingBiao runs, so reading a property earlier
        /// returns null.
        /// </summary>
        private static QingBiao_User _gUser;
        private static QingBiao_Info _gInfo;
        private static QingBiao_Pro _gPro;
        private static QingBiao_Date _gDate;
        private static QingBiao_Set _gSet;
        //临时变量，缓存QingBiao_Set
        private static QingBiao_Set _gSetItem;
        private static QingBiao_Sql _gSql;
        private static MyProject _gMyProject;
        /// <summary>
        /// 进度条
        /// </summary>
        private static DSkinProgressBar _processBar;
        /// <summary>
        /// 进度提示信息
        /// </summary>
        private static DSkinLabel _processMsgLabel;
        /// <summary>
        /// 百分比,字符
        /// </summary>
        private static DSkinLabel _processPerLabel;
        #endregion

        #region 属性
        public static QingBiao_User gUser { get { return _gUser; } set { _gUser = value; } }
        public static QingBiao_Info gInfo { get { return _gInfo; } set { _gInfo = value; } }
        public static QingBiao_Pro gPro { get { return _gPro; } set { _gPro = value; } }
        public static QingBiao_Date gDate { get { return _gDate; } set { _gDate = value; } }
        public static QingBiao_Set gSet { get { return _gSet; } set { _gSet = value; } }
        public static QingBiao_Set gSetItem { get { return _gSetItem; } set { _gSetItem = value; } }
        public static QingBiao_Sql gSql { get { return _gSql; } set { _gSql = value; } }
        public static MyProject gMyProject { get { return _gMyProject; } set { _gMyProject = value; } }
        public static DSkinProgressBar processBar { get => _processBar; set => _processBar = value; }
        public static DSkinLabel processMsgLabel { get => _processMsgLabel; set => _processMsgLabel = value; }
        public static DSkinLabel processPerLabel { get => _processPerLabel; set => _processPerLabel = value; }
        /// <summary>
        /// Created once when the class is first used and has no setter, so unlike the other slots
        /// the init methods never replace it.
        /// </summary>
        public static CommonInfo commonInfo { get; } = new CommonInfo();
        #endregion

        #region 函数
        /// <summary>
        /// 初始化清标系统，主要一次性加载的一些信息，此函数必须在GlobalQingbiao.gInfo.getIPAddress()
        //  方法之后，当前服务器地址正确才行
        /// </summary>
        /// <returns></returns>
        public static ReturnInfo InitQingBiao()
        {
            // Starts as success with an empty message; only the outer catch turns it into a
            // failure.
            ReturnInfo returnmsg = new ReturnInfo();
            returnmsg.msg = "";
            returnmsg.isSuccess = true;
            try
            {
                // Every slot is replaced with a fresh object, so references captured before this
                // call keep pointing at the old instances.
                gUser = new QingBiao_User();
                gInfo = new QingBiao_Info();
                gPro = new QingBiao_Pro();
                gDate = new QingBiao_Date();
                gSet = new QingBiao_Set();
                // gSet.Instance is filled only here; the separate gSetItem gets no Instance.
                gSet.Instance = new Instance();
                gSetItem = new QingBiao_Set();
                gSql = new QingBiao_Sql();
                gMyProject = new MyProject();
                //默认进行评经
                gPro.IsEcoCheck = true;
                gPro.IsTecCheck = false;
                //初始化常量
                //初始化当前软件服务器IP地址、IP城市、OSVersion(window版本号)、SoftwareVersion(清标软件版本号)、Mac
                if (SystemHelper.NetWorkStatus())
                {
                    gInfo.IP = SystemHelper.GetIPAddress();
                    gInfo.IPAreaName = SystemHelper.GetIPAreaName();
                    gInfo.OSVersion = System.Environment.OSVersion.VersionString;
                    gInfo.SoftwareVersion = ConfigurationManager.AppSettings["SoftwareVersion"];
                    gInfo.Mac = SystemHelper.WMIGetMACString();
                    gPro.IsInitSuccess = true;
                    try
                    {
                        Service_InitInfo service_InitInfo = new Service_InitInfo();
                        // GetTask().Result blocks until the service task finishes. A false result
                        // is only logged, and an exception from the task is caught just below, so
                        // neither makes InitQingBiao fail.
                        if (service_InitInfo.GetTask().Result)
                        {
                            gInfo.listQingBiaoInfo = service_InitInfo.QingBiaoInfos;
                        }
                        else
                        {
                            Log.Write2LogFiles("小谷提示您：" + service_InitInfo.ExceptionInfo);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Write2LogFiles("小谷提示您：GlobalQingbiao.IniQingBiao发生异常,\n" + ex.Message + Environment.NewLine + ex.StackTrace);
                    }
                }
                //初始化gSet
                gSet.listDQCheckInfo = DQCheckItemHelper.GetDQCheckInfo();
                // These loads run whether or not the network check passed. An exception from any
                // of them jumps to the outer catch and skips the remaining assignments.
                gSet.listNewDBCheckInfo = DQCheckItemHelper.GetNewDBCheckInfo();
                gSet.listDQDecompress = DQCheckItemHelper.GetDQDecompressInfo();
                gSet.listDQXsdCheck = DQCheckItemHelper.GetXsdCode();
                gSet.listLicenseID = DQCheckItemHelper.GetLicenseID();
                gSql.oldCheckSql = DQCheckSearchItemHelper.GetOldDQCheckSql();
                gSql.newCheckSql = DQCheckSearchItemHelper.GetNewDQCheckSql();

            }
            catch (Exception ex)
            {
                // Objects assigned before the failure stay in place, so callers must check
                // isSuccess rather than test for null slots.
                Log.Write2LogFiles("小谷提示您：GlobalQingbiao.IniQingBiao发生异常,\n" + ex.Message + Environment.NewLine + ex.StackTrace);
                returnmsg.msg = "初始化失败!";
                returnmsg.isSuccess = false;
            }
            return returnmsg;
        }
        /// <summary>
        /// 初始化单个清标项目信息
        /// </summary>
        public static void InitQBProInfo(QingBiaoInfo qbInfo)
        {
            // Restores the same IsEcoCheck/IsTecCheck defaults as InitQingBiao on every call,
            // overriding what the previous project left.
            gPro.IsEcoCheck = true;
            gPro.IsTecCheck = false;

            // Both flags default to false and are parsed only when IsAnBiao and IsBPHBJ are both
            // non-null. A null qbInfo throws NullReferenceException at the check below.
            gPro.IsAllowAnBiao = false;
            gPro.IsAllowBPHBj = false;
            if (qbInfo.IsAnBiao != null && qbInfo.IsBPHBJ != null)
            {
                // Each value goes through ToInt32 then ToBoolean: "1" becomes 1 then true, "0"
                // becomes false, any other non-zero number such as "2" is true, and non-numeric
                // text throws, which nothing here catches.
                gPro.IsAllowAnBiao = Convert.ToBoolean(Convert.ToInt32(qbInfo.IsAnBiao));
                gPro.IsAllowBPHBj = Convert.ToBoolean(Convert.ToInt32(qbInfo.IsBPHBJ));
            }
            // Null or empty codes become "", so gPro never holds null for these three.
            gPro.AreaCode = !string.IsNullOrEmpty(qbInfo.AreaCode) ? qbInfo.AreaCode : "";
            gPro.CityCode = !string.IsNullOrEmpty(qbInfo.CityCode) ? qbInfo.CityCode : "";
            gPro.CheckXsdCode = !string.IsNullOrEmpty(qbInfo.XsdCode) ? qbInfo.XsdCode : "";

            // Stored last, so a later InitQB reuses this same project info instead of searching
            // the list.
            gInfo.CurQBInfo = qbInfo;
        }
        /// <summary>
        /// Reapplies project info after a reset. It prefers gInfo.CurQBInfo and otherwise takes the
        /// first listQingBiaoInfo entry whose AreaCode equals gSet.Instance.AreasInfo[0].AreaCode.
        /// An empty AreasInfo throws ArgumentOutOfRangeException, and when nothing matches,
        /// FirstOrDefault gives null, which makes InitQBProInfo throw.
        /// </summary>
        public static void InitQB()
        {
            // New gDate and gPro discard all per-project date and flag state before InitQBProInfo
            // refills the flags and codes.
            gDate = new QingBiao_Date();
            gPro = new QingBiao_Pro();
            var curQingbiaoInfo =
            gInfo.CurQBInfo ?? gInfo.listQingBiaoInfo.Where(s => s.AreaCode == GlobalQingBiao.gSet.Instance.AreasInfo[0].AreaCode).FirstOrDefault();

            //初始化项目所有点数相关信息
            InitQBProInfo(curQingbiaoInfo);
        }

        /// <summary>
        /// Rebuilds only the four check-item lists in a fresh gSet. Unlike InitQingBiao it does not
        /// load listLicenseID, so the new gSet holds only what QingBiao_Set's constructor gives it,
        /// and gSql keeps its earlier SQL.
        /// </summary>
        public static void InitQBSetInfo()
        {
            //默认进行评经
            gPro.IsEcoCheck = true;
            gPro.IsTecCheck = false;
            //清空set
            gSet = new QingBiao_Set();
            //初始化绿色通道检查项
            gSet.listDQCheckInfo = DQCheckItemHelper.GetDQCheckInfo();
            //初始化数据库检查项
            gSet.listNewDBCheckInfo = DQCheckItemHelper.GetNewDBCheckInfo();
            //初始化解压检查项
            gSet.listDQDecompress = DQCheckItemHelper.GetDQDecompressInfo();
            //初始化XSD检查项
            gSet.listDQXsdCheck = DQCheckItemHelper.GetXsdCode();
        }
        #endregion
    }
}
