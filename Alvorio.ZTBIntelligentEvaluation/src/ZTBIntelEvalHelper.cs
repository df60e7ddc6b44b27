/*
 * Sets up a new, self-contained workspace for one user session and exposes its database and
 * models. The constructor first stores the user and environment values in the global cache
 * singleton. It then picks a new section guid with a matching root folder, writes a SQLite file
 * from embedded resource bytes into that folder, and opens the database layer on it. Finally it
 * builds the two models with this helper and inserts one section row and one bidder row for the
 * user. BidFeature and EnterpriseCredit, which query by the cached section guid, therefore find
 * data.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.DataBase;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Alvorio.ZTBIntelligentEvaluation.Model;
using Alvorio.PingBiao.QingBiao;
using System;
using System.IO;
using Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity;
using System.Net;
using ICSharpCode.SharpZipLib.Zip;
using Alvorio.ZTBIntelligentEvaluation.Properties;

namespace Alvorio.ZTBIntelligentEvaluation
{
    /// <summary>
    /// 智能文件类
    /// </summary>
    public class ZTBIntelEvalHelper
    {
        protected readonly DBOperateBase _dbOptBase;
        protected readonly ZTBFileIntelEval zTBFileIntelEval;
        protected readonly TBPriceCalculation tBPriceCalculation;

        public ZTBIntelEvalHelper(string userGuid, string userName, string ipAddress, string ipAreaName, string osVersion, string softwareVersion, string mac, string areaCode, string appStartupPath)
        {
            ZTBIntelligentEvaluationGlobalCache.Instance.UserGuid = userGuid;
            ZTBIntelligentEvaluationGlobalCache.Instance.UserName = userName;
            ZTBIntelligentEvaluationGlobalCache.Instance.IPAddress = ipAddress;
            ZTBIntelligentEvaluationGlobalCache.Instance.IPAreaName = ipAreaName;
            ZTBIntelligentEvaluationGlobalCache.Instance.OSVersion = osVersion;
            ZTBIntelligentEvaluationGlobalCache.Instance.SoftwareVersion = softwareVersion;
            ZTBIntelligentEvaluationGlobalCache.Instance.Mac = mac;
            ZTBIntelligentEvaluationGlobalCache.Instance.AreaCode = areaCode;
            ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath = appStartupPath;

            //标段id
            for (int i = 1; i <= 3; i++)
            {
                ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid = Guid.NewGuid().ToString();
                ZTBIntelligentEvaluationGlobalCache.Instance.RootDirPath = ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath + @"QingBiaoIntelligentDocument\"
                    + ZTBIntelligentEvaluationGlobalCache.Instance.UserGuid + @"\"
                    + ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid; //根目录

                int zhiFir = 3;//最多尝试3次
                if (!Directory.Exists(ZTBIntelligentEvaluationGlobalCache.Instance.RootDirPath) || i == zhiFir)
                {
                    Directory.CreateDirectory(ZTBIntelligentEvaluationGlobalCache.Instance.RootDirPath);
                    break;
                }
            }

            //数据库
            ZTBIntelligentEvaluationGlobalCache.Instance.DBSourceFilePath = ZTBIntelligentEvaluationGlobalCache.Instance.RootDirPath + @"\db.db";
            // Any earlier file at this path is removed, so the database starts from the resource
            // bytes alone.
            if (File.Exists(ZTBIntelligentEvaluationGlobalCache.Instance.DBSourceFilePath))
            {
                File.Delete(ZTBIntelligentEvaluationGlobalCache.Instance.DBSourceFilePath);
            }
            File.WriteAllBytes(ZTBIntelligentEvaluationGlobalCache.Instance.DBSourceFilePath, Resources.db2);

            // The database file is already in place here. The models built next get a helper whose
            // DBOptBase is already set.
            _dbOptBase = new DBOperateBase(ZTBIntelligentEvaluationGlobalCache.Instance.GetConnectionString(), Common.ClmSpace.ProviderType.Sqlite);
            zTBFileIntelEval = new ZTBFileIntelEval(this);
            tBPriceCalculation = new TBPriceCalculation(this);

            //用户当前标段信息
            new PingBiao_BiaoDuan()
            {
                RowGuid = Guid.NewGuid().ToString(),
                BiaoDuanGuid = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid,
                BiaoDuanName = ZTBIntelligentEvaluationGlobalCache.Instance.UserName + "的标段" + ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid,
                KaiBiaoDate = DateTime.Now.ToString("yyyy-MM-dd ")
            }.Insert(_dbOptBase);

            //用户当前标段的投标企业信息
            new PingBiao_KaiBiaoTouBiao()
            {
                // Registers the user as the section's bidder, using the user guid as the unit
                // guid. EnterpriseCredit reads this row's name.
                RowGuid = Guid.NewGuid().ToString(),
                BiaoDuanGuid = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid,
                DanWeiGuid = ZTBIntelligentEvaluationGlobalCache.Instance.UserGuid,
                DanWeiName = ZTBIntelligentEvaluationGlobalCache.Instance.UserName,
                UseToolName = ZTBIntelligentEvaluationGlobalCache.Instance.UserName
            }.Insert(_dbOptBase);
        }

        /// <summary>
        /// 基础类
        /// </summary>
        public DBOperateBase DBOptBase
        {
            get
            {
                return _dbOptBase;
            }
        }
        /// <summary>
        /// 标段文件类
        /// </summary>
        public ZTBFileIntelEval ZTBFileIntelEvalModel
        {
            get
            {
                return zTBFileIntelEval;
            }
        }
        /// <summary>
        /// 清单比对类
        /// </summary>
        public TBPriceCalculation TBPriceCalculationModel
        {
            get
            {
                return tBPriceCalculation;
            }
        }
    }
}
