using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Alvorio.QB.QingBiaoModel.QingBiaoCommonModel;

namespace Alvorio.QB.QingBiaoModel
{
    // The maker's 清标 state classes that GlobalQingBiao holds (missing from the first commit), with the
    // members their callers use.

    /// <summary>The machine and the 清标 settings of the areas (GlobalQingBiao.gInfo).</summary>
    public class QingBiao_Info
    {
        public string IP { get; set; }
        public string IPAreaName { get; set; }
        public string OSVersion { get; set; }
        public string SoftwareVersion { get; set; }
        public string Mac { get; set; }

        /// <summary>The service's settings of every area, as Service_InitInfo reads them.</summary>
        public List<QingBiaoInfo> listQingBiaoInfo { get; set; }

        /// <summary>The settings of the area chosen for the current run.</summary>
        public QingBiaoInfo CurQBInfo { get; set; }
    }

    /// <summary>The current 清标 run: area, files, and which checks it makes (GlobalQingBiao.gPro).</summary>
    public class QingBiao_Pro
    {
        public string AreaCode { get; set; }
        public string AreaName { get; set; }
        public string CityCode { get; set; }

        /// <summary>The area whose plug-ins are used, when not the run's own area.</summary>
        public string DllAreaCode { get; set; }

        /// <summary>The kind of check chosen ("qingbiao", "jichu", "JianLi", …) and its name.</summary>
        public string ABTypeCode { get; set; }
        public string ABTypeName { get; set; }

        public string DWName { get; set; }
        public string ZBFilePath { get; set; }
        public string ZBQDFilePath { get; set; }
        public string TBFilePath { get; set; }
        public string TechDocFilePath { get; set; }
        public string AnBiaoFormatPath { get; set; }
        public string CheckXsdCode { get; set; }
        public string XsdMsg { get; set; }
        public string BackXsdMsg { get; set; }
        public string UseMoneyType { get; set; }

        public bool IsInitSuccess { get; set; }
        public bool IsEcoCheck { get; set; }
        public bool IsTecCheck { get; set; }
        public bool IsKzj { get; set; }
        public bool IsNewQb { get; set; }
        public bool IsYSQD { get; set; }
        public bool IsZnQb { get; set; }
        public bool IsAdvanced { get; set; }
        public bool IsAllowAnBiao { get; set; }
        public bool IsAllowBPHBj { get; set; }
    }

    /// <summary>The area settings read from the library's resources (GlobalQingBiao.gSet).</summary>
    public class QingBiao_Set
    {
        public Instance Instance { get; set; }
        public List<QingBiao_Set_DQCheckInfo> listDQCheckInfo { get; set; }

        /// <summary>The comparison items of the current area.</summary>
        public List<QingBiao_Set_DQCheckInfoMx> showDQCheckInfo { get; set; }

        public List<QingBiao_Set_NewDBCheckInfo> listNewDBCheckInfo { get; set; }
        public List<QingBiao_Set_DQDecompress> listDQDecompress { get; set; }
        public List<QingBiao_Set_XsdCheck> listDQXsdCheck { get; set; }
        public List<ZLGL_Set_LicenseID> listLicenseID { get; set; }

        /// <summary>The licence service codes of the current city.</summary>
        public ZLGL_Set_LicenseID LicenseID { get; set; }
    }

    /// <summary>The check statements of the old and the new 清标 database (GlobalQingBiao.gSql).</summary>
    public class QingBiao_Sql
    {
        public QingBiao_Sql_OldCheck oldCheckSql { get; set; }
        public QingBiao_Sql_NewCheck newCheckSql { get; set; }
    }

    /// <summary>The results of a 清标 run (GlobalQingBiao.gDate): those of the intelligent evaluation.</summary>
    public class QingBiao_Date
    {
        public List<PFDEntity> listPFD { get; set; }
        public List<BidFeatureEntity> listBidFeature { get; set; }
        public List<OriginalWarnEntity> listOriginalWarn { get; set; }
        public List<QualificationInfoEntity> listQualificationInfo { get; set; }
        public List<BadBehaviorEntity> listBadBehavior { get; set; }
        public List<PMProjectEntity> listPMProject { get; set; }

        // The old engine's check results (OldQingBiaoDataHelper.GetQingBiaoDate), one list per kind of check.
        public List<QingBiao_Date_QingDanAccordCheck> listQingDanAccordCheck { get; set; }
        public List<QingBiao_Date_QingDanItem> listQingDanItem { get; set; }
        public List<QingBiao_Date_MeasureAccordCheck> listMeasureAccordCheck { get; set; }
        public List<QingBiao_Date_MeasuresXMCheck> listMeasuresXMCheck { get; set; }
        public List<QingBiao_Date_OtherAccordCheck> listOtherAccordCheck { get; set; }
        public List<QingBiao_Date_QuFeiCheck> listQuFeiCheck { get; set; }
        public List<QingBiao_Date_MathErrors> listMathErrors { get; set; }

        // The control-price comparison (控制价比较): totals and ratios as text, unit prices per row.
        public List<string> listKzjBj_TbZj { get; set; }
        public List<string> listKzjBj_CsfHj { get; set; }
        public List<QingBiao_Data_KzjBj_TbDj> listKzjBj_TbDj { get; set; }
        public List<QingBiao_Data_KzjBj_RcjDj> listKzjBj_RcjDj { get; set; }
        public List<QingBiao_Data_KzjBj_CsfDj> listKzjBj_CsfDj { get; set; }
        public List<QingBiao_Data_KzjBj_TbDj> listKzjBj_TbDjSx { get; set; }
        public List<QingBiao_Data_KzjBj_RcjDj> listKzjBj_RcjDjSx { get; set; }

        /// <summary>The bid's features read from its bill (投标特征).</summary>
        public QingBiao_Data_TbTz_Qdxx gTbtz_Qdxx { get; set; }

        // The new engine's results: the errors per kind of check, the bills of the bid.
        public Dictionary<string, List<QD_Data_Errors>> DicQDDataErrors { get; set; }
        public List<QD_TB_QingDan> listQDTBQingDan { get; set; }
        public List<QD_CsXm_QingDan> listQDCsXmQingDan { get; set; }
        public QingBiao_Data_BphBjInfo BphBjInfo { get; set; }

        // The 暗标 check: the errors per check point type and their count (the engines reset and set the
        // count on it and never assign it, so every date set starts with one).
        public List<QingBiao_Data_AnBiaoErrDetail> listAnBiaoErrDetail { get; set; }
        public QingBiao_Data_AnBiaoInfo AnBiaoInfo { get; set; } = new QingBiao_Data_AnBiaoInfo();
    }

    /// <summary>The user's project of a 清标 run (GlobalQingBiao.gMyProject); its callers read no fields.</summary>
    public class MyProject
    {
    }
}
