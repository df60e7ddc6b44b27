/*
 * Drives one bid evaluation session over a shared ZTBIntelEvalHelper. The constructor builds an
 * importer and six analysers, all on that same helper. ExecValuation loads the tender, bid and
 * addendum files, then prunes old per-user temp folders. Each Get method runs its analyser on the
 * first call and then returns the cached list. Because nothing clears these caches, lists fetched
 * before a later import keep their earlier results.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Alvorio.ZTBIntelligentEvaluation.Evaluation.ZTBImport;
using Alvorio.ZTBIntelligentEvaluation.Util;
using System;
using System.Collections.Generic;
using System.IO;

namespace Alvorio.ZTBIntelligentEvaluation.Model
{
    /// <summary>
    /// 智能评标，主文件目录
    /// </summary>
    public class ZTBFileIntelEval
    {
        /// <summary>
        /// 智能评标通用接口
        /// </summary>
        protected ZTBIntelEvalHelper m_ztbIntelEvalHelper;

        /// <summary>
        /// 智能评标导入接口
        /// </summary>
        protected ZTBFileImport m_ztbFileImport;

        /// <summary>
        /// 原始警告接口
        /// </summary>
        protected OriginalWarn orgWarn;

        /// <summary>
        /// 投标文件特征接口
        /// </summary>
        protected BidFeature bidF;

        /// <summary>
        /// 资质过期时间接口
        /// </summary>
        protected QualificationExpDate qeDate;

        /// <summary>
        /// 项目经理施工情况接口
        /// </summary>
        protected ManagerConstruction pm;

        /// <summary>
        /// 企业不良行为接口
        /// </summary>
        protected EnterpriseCredit ec;

        /// <summary>
        /// 专家评分接口
        /// </summary>
        protected ScoreAndBid pfd;

        /// <summary>
        /// These cached result lists start as null and are filled the first time their getter runs.
        /// </summary>
        private List<OriginalWarnEntity> orgWarns;

        private List<BidFeatureEntity> bidFs;

        private List<QualificationInfoEntity> qeDates;

        private List<PMProjectEntity> pmPrjs;

        private List<BadBehaviorEntity> badBehaviors;

        private List<PFDEntity> pfds;

        /// <summary>
        /// 智能评标主体初始化
        /// </summary>
        public ZTBFileIntelEval(ZTBIntelEvalHelper p_ztbIntelEvalHelper)
        {
            m_ztbIntelEvalHelper = p_ztbIntelEvalHelper;

            // 智能评标导入初始化
            InitZTBImportModel(p_ztbIntelEvalHelper);
            // Every analyser gets the same helper instance, so they all work on whatever data the
            // importer loaded into it.
            orgWarn = new OriginalWarn(p_ztbIntelEvalHelper);
            bidF = new BidFeature(p_ztbIntelEvalHelper);
            qeDate = new QualificationExpDate(p_ztbIntelEvalHelper);
            pm = new ManagerConstruction(p_ztbIntelEvalHelper);
            ec = new EnterpriseCredit(p_ztbIntelEvalHelper);
            pfd = new ScoreAndBid(p_ztbIntelEvalHelper);
        }

        /// <summary>
        /// 智能评标导入初始化
        /// </summary>
        protected void InitZTBImportModel(ZTBIntelEvalHelper p_ztbIntelEvalHelper)
        {
            string XiaQuCode = ZTBIntelligentEvaluationGlobalCache.Instance.AreaCode;

            // A null area code also passes this test; only the code "1" leaves m_ztbFileImport
            // unset, and ExecValuation relies on this field.
            if (XiaQuCode == null || XiaQuCode != "1")
            {
                // 智能评标导入初始化
                m_ztbFileImport = new ZTBFileImport(p_ztbIntelEvalHelper);
            }
        }

        /// <summary>
        /// 导入招标、投标及补遗文件，并清除7天前的缓存目录
        /// </summary>
        public void ExecValuation(string p_sZBFilePath, string p_sTBFilePath, string p_sBDFilePath)
        {
            // 导入数据
            m_ztbFileImport.ImportZBFile(p_sZBFilePath);
            // The tender and bid files are always imported, in this order.
            m_ztbFileImport.ImportTBFile(p_sTBFilePath);
            // The addendum file is optional: a path that does not exist, or a null or empty path,
            // skips that import.
            if (File.Exists(p_sBDFilePath))
            {
                m_ztbFileImport.ImportBDFile(p_sBDFilePath);
            }
            //清除7天前的缓存目录
            try
            {
                // Cleanup covers only the subfolders of AppStartupPath\temp\<UserGuid>; if that
                // folder is missing, GetDirectories throws after the imports have already
                // finished.
                DirectoryInfo TheFolder = new DirectoryInfo(ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath + "\\temp\\" + ZTBIntelligentEvaluationGlobalCache.Instance.UserGuid);
                foreach (DirectoryInfo folder in TheFolder.GetDirectories())
                {
                    DateTime dTime = folder.CreationTime;
                    // TimeSpan.Days counts whole days and drops the rest, so a folder that is 7
                    // days and 23 hours old is kept, while one that is 8 days old is removed.
                    if ((DateTime.Now - dTime).Days > 7)
                    {
                        // The delete is recursive, so it removes the folder together with
                        // everything inside it.
                        folder.Delete(true);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取报价录入源文件信息，如遇错误或废标等情况，会有警告
        /// </summary>
        public List<OriginalWarnEntity> GetOriginalInfo()
        {

            // The analyser runs only while the cache is null, so if it returns null, the next call
            // runs it again.
            if (orgWarns == null)
            {
                orgWarns = orgWarn.GetOriginalWarnInfo();
            }
            return orgWarns;
        }

        /// <summary>
        /// 表格投标文件判断，独立按钮
        /// </summary>
        /// <returns></returns>
        public List<BidFeatureEntity> GetBidFeatureInfo()
        {

            if (bidFs == null)
            {
                // The result is cached the same way as GetOriginalInfo, so the first result is
                // reused until this object is replaced.
                bidFs = bidF.GetBidFeatureInfo();
            }
            return bidFs;
        }

        /// <summary>
        /// 资质过期日期独立按钮
        /// </summary>
        /// <returns></returns>
        public List<QualificationInfoEntity> GetZiZhiExpDate()
        {
            if (qeDates == null)
            {
                // Qualification results are cached once per instance.
                qeDates = qeDate.GetQualificationInfo();
            }
            return qeDates;
        }

        /// <summary>
        /// 提取项目经理注册有效：过期、在建项目、完成项目
        /// </summary>
        /// <returns></returns>
        public List<PMProjectEntity> GetPMProjects()
        {
            if (pmPrjs == null)
            {
                // Project manager results are cached once per instance.
                pmPrjs = pm.GetPMProjectsInfo();
            }
            return pmPrjs;
        }

        /// <summary>
        /// 企业不良信用
        /// </summary>
        /// <returns></returns>
        public List<BadBehaviorEntity> GetCompanyBadBehavior()
        {

            if (badBehaviors == null)
            {
                // Bad behaviour results are cached once per instance.
                badBehaviors = ec.GetBadBehaviorInfo();
            }
            return badBehaviors;
        }

        /// <summary>
        /// 专家评分系统，计算预评情况
        /// </summary>
        /// <returns></returns>
        public List<PFDEntity> GetScoreAndBidInfo()
        {

            if (pfds == null)
            {
                // Expert scoring results are cached once per instance.
                pfds = pfd.GetScoreAndBidInfo();
            }
            return pfds;
        }
    }
}
