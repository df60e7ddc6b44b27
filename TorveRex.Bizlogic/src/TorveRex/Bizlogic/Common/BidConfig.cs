/*
 * Defines the shapes that Newtonsoft.Json maps bid-section evaluation settings onto. An outer
 * object carries two settings blocks as JSON text, and a separate tree holds method, review-group,
 * review-item, rejection-clause and flow records, rooted at BidMeasureConfig with one basic-info
 * object and lists of the others. The classes hold data only. Open-ended parts are typed object,
 * dynamic or Dictionary<string, object>, so their content reaches callers as untyped JSON values.
 * Nullable value types let an absent or null field stay null instead of becoming false or zero.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.ComponentModel;

/// <summary>
/// 标段配置评标办法、评审流程、评标信息（评审专家）、角色（权限管理）
/// </summary>

namespace TorveRex.Bizlogic.Common
{
    #region
    /// <summary>
    /// Both properties are strings, so the matching JSON values must themselves be strings, such as
    /// an escaped JSON document; a nested JSON object in either place makes deserialization fail.
    /// </summary>
    public class BidConfig
    {
        /// <summary>
        /// The JSON name differs from the property name, so serializing this class writes
        /// "BidMeasureConfig", not "BidMeasureConfigJson".
        /// </summary>
        [JsonProperty("BidMeasureConfig")]
        public string BidMeasureConfigJson { get; set; }

        [JsonProperty("BidFlowConfig")]
        public string BidFlowConfig { get; set; }

    }
    #endregion


    #region 评标办法
    /// <summary>
    /// 评标办法（rootMeasureConfig)
    /// </summary>
    public class BidMeasureConfig
    {
        [JsonProperty("measureConfigFormatData")]
        public MeasureConfigFormatData MeasureConfigFormatData { get; set; }

        [JsonProperty("assessBlockConfigFormatDataList")]
        public List<AssessBlockConfig> AssessBlockConfigFormatDataList { get; set; }

        [JsonProperty("assessItemConfigFormatDataList")]
        public List<AssessItemConfig> AssessItemConfigFormatDataList { get; set; }

        [JsonProperty("rejectionClauseDataList")]
        public List<RejectionClause> RejectionClauseDataList { get; set; }

        [JsonProperty("generalMeasureConfigFormatDataList")]
        public List<GeneralMeasureConfig> GeneralMeasureConfigFormatDataList { get; set; }

        /// <summary>
        /// Typed object, so Newtonsoft fills it with a JObject, a JArray or a plain value, or
        /// leaves it null when the field is absent or null.
        /// </summary>
        [JsonProperty("extendMeasureConfig")]
        public object ExtendMeasureConfig { get; set; }
    }

    /// <summary>
    /// 评标办法基本信息（measureConfigFormatData）
    /// </summary>
    public class MeasureConfigFormatData
    {
        [JsonProperty("platformCode")]
        public string PlatformCode { get; set; }

        [JsonProperty("bidMeasureCode")]
        public string BidMeasureCode { get; set; }

        /// <summary>
        /// Null here means the field was absent or null, which callers can tell apart from an
        /// explicit false; the other bool? fields below follow the same rule.
        /// </summary>
        [JsonProperty("enableStandard")]
        public bool? EnableStandard { get; set; }

        [JsonProperty("enableWeight")]
        public bool? EnableWeight { get; set; }

        [JsonProperty("bidMeasureName")]
        public string BidMeasureName { get; set; }

        [JsonProperty("generalMeasure")]
        public bool? GeneralMeasure { get; set; }

        [JsonProperty("measureFlowPathType")]
        public string MeasureFlowPathType { get; set; }

        [JsonProperty("bidProjectType")]
        public string BidProjectType { get; set; }

        /// <summary>
        /// ProjectType2 has no JsonProperty attributes. Its Key and Description are matched
        /// case-insensitively on read and written back with their capitalised C# names.
        /// </summary>
        [JsonProperty("bidProjectType2")]
        public ProjectType2 BidProjectType2 { get; set; }

        /// <summary>
        /// Newtonsoft treats dynamic like object, so this holds a JToken or a plain value. Member
        /// access on it is resolved only at run time and fails then, not at compile time, if the
        /// member is missing.
        /// </summary>
        [JsonProperty("gatherRankRule")]
        public dynamic GatherRankRule { get; set; }

        [JsonProperty("summaryScoreRule")]
        public string SummaryScoreRule { get; set; }

        /// <summary>
        /// Nested JSON objects and arrays in this map arrive as JObject or JArray values, while
        /// numbers, strings and booleans arrive as plain .NET values such as long, double, string
        /// and bool.
        /// </summary>
        [JsonProperty("customData")]
        public Dictionary<string, object> CustomData { get; set; }

        [JsonProperty("bidBasicSceneApplyConfig")]
        public object BidBasicSceneApplyConfig { get; set; }

        [JsonProperty("bidProfessorSceneApplyConfig")]
        public object BidProfessorSceneApplyConfig { get; set; }

        [JsonProperty("bidSeniorSceneApplyConfig")]
        public object BidSeniorSceneApplyConfig { get; set; }

        [JsonProperty("sharedDomainSceneConfig")]
        public object SharedDomainSceneConfig { get; set; }

    }

    /// <summary>
    /// 评标办法类型
    /// </summary>
    public class ProjectType2
    {
        /// <summary>
        /// 评标办法类型code
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// 评标办法类型名称
        /// </summary>
        public string Description { get; set; }
    }

    /// <summary>
    /// 评审组配置（assessBlockConfigFormatData）
    /// </summary>
    public class AssessBlockConfig
    {
        [JsonProperty("assessBlockTag")]
        public string AssessBlockTag { get; set; }

        [JsonProperty("assessBlockName")]
        public string AssessBlockName { get; set; }

        /// <summary>
        /// An integer here, whereas AssessItemConfig and RejectionClause keep orderNum as a string;
        /// compared as strings, "10" sorts before "2".
        /// </summary>
        [JsonProperty("orderNum")]
        public int? OrderNum { get; set; }

        [JsonProperty("partakeRoleType")]
        public List<string> PartakeRoleType { get; set; }//角色类型/投标人、招标人、专业分组

        [JsonProperty("allowAssessType")]
        public List<string> AllowAssessType { get; set; }//允许评分类型/单人评分、多人评分

        /// <summary>
        /// A missing weight stays null rather than 0, and nullable arithmetic with it yields null.
        /// </summary>
        [JsonProperty("weightRatio")]
        public double? WeightRatio { get; set; }

        [JsonProperty("securityMode")]
        public string SecurityMode { get; set; }//小组类型/ 默认，必选

        [JsonProperty("gatherRuleWay")]
        public string GatherRuleWay { get; set; }

        /// <summary>
        /// 数值型分值汇总规则/平均分，去掉最高最低分后的平均分
        /// </summary>
        [JsonProperty("numericalGatherRule")]
        public FormulaConfig NumericalGatherRule { get; set; }

        /// <summary>
        /// 有效性总分汇总规则/平均分，去最高去最低平均分
        /// </summary>
        [JsonProperty("effectiveGatherRule")]
        public FormulaConfig EffectiveGatherRule { get; set; }

        /// <summary>
        /// 子项数值型分值汇总规则
        /// </summary>
        [JsonProperty("subNumericalGatherRule")]
        public FormulaConfig SubNumericalGatherRule { get; set; }

        /// <summary>
        /// 子项有效性分值汇总规则
        /// </summary>
        [JsonProperty("subEffectiveGatherRule")]
        public FormulaConfig SubEffectiveGatherRule { get; set; }

        /// <summary>
        /// 是否参与分值汇总不计
        /// </summary>
        [JsonProperty("reckonInGatherTotal")]
        public bool? ReckonInGatherTotal { get; set; }

        /// <summary>
        /// 分值汇总方式实现类名称/默认
        /// </summary>
        [JsonProperty("gatherRuleImpl")]
        public string GatherRuleImpl { get; set; }

        [JsonProperty("customData")]
        public Dictionary<string, object> CustomData { get; set; }

        [JsonProperty("arithmeticEarlyWarning")]
        public dynamic ArithmeticEarlyWarning { get; set; }

        /// <summary>
        /// 汇总结果保留小数
        /// </summary>
        [JsonProperty("fractionOfGatherFinal")]
        public int? FractionOfGatherFinal { get; set; }

        /// <summary>
        /// 计算过程保留小数
        /// </summary>
        [JsonProperty("fractionOfGatherTrace")]
        public int? FractionOfGatherTrace { get; set; }

        [JsonProperty("standardScore")]
        public dynamic StandardScore { get; set; }
    }

    /// <summary>
    /// 评审项配置（assessItemConfigFormatData）
    /// </summary>
    public class AssessItemConfig
    {
        [JsonProperty("orderNum")]
        public string OrderNum { get; set; }

        /// <summary>
        /// Uses the same JSON name as AssessBlockConfig.AssessBlockTag. The two classes hold no
        /// reference to each other, so this string is the only field they share.
        /// </summary>
        [JsonProperty("assessBlockTag")]
        public string AssessBlockTag { get; set; }

        [JsonProperty("assessGuid")]
        public string AssessGuid { get; set; }

        [JsonProperty("assessName")]
        public string AssessName { get; set; }

        [JsonProperty("assessScoreType")]
        public string AssessScoreType { get; set; } //评审项类型/NUMBER,NUMBERRANGE,EFFECTIVENESS

        [JsonProperty("bidEvalDescription")]
        public string BidEvalDescription { get; set; }

        /// <summary>
        /// Items are stored flat in one list. ParentGuid and AssessGuid are plain strings, and the
        /// types themselves contain no nesting.
        /// </summary>
        [JsonProperty("parentGuid")]
        public string ParentGuid { get; set; }

        /// <summary>
        /// When the JSON field is absent this nested object stays null, so its flags need a null
        /// check before use.
        /// </summary>
        [JsonProperty("assessScoreConfig")]
        public AssessScoreConfig AssessScoreConfig { get; set; }

        [JsonProperty("enableMustInputReason")]
        public bool? EnableMustInputReason { get; set; }

        [JsonProperty("assessGatherRule")]
        public FormulaConfig AssessGatherRule { get; set; }

        [JsonProperty("customData")]
        public Dictionary<string, object> CustomData { get; set; }

        [JsonProperty("assessScoreImpl")]
        public string AssessScoreImpl { get; set; }
    }

    /// <summary>
    /// 评审项分值配置
    /// </summary>
    public class AssessScoreConfig
    {
        [JsonProperty("mustInputReasonWhenUnPass")]
        public bool? MustInputReasonWhenUnPass { get; set; }

        [JsonProperty("requiredPassItem")]
        public bool? RequiredPassItem { get; set; }

        /// <summary>
        /// AllowZero and the properties below have no JsonProperty attribute. Newtonsoft reads them
        /// by case-insensitive name, so "allowZero" still binds, but writes them with their
        /// capitalised C# names, unlike the attributed fields above.
        /// </summary>
        public bool? AllowZero { get; set; }

        public dynamic EarlyWarningConfig { get; set; }

        public double? HighestScore { get; set; }

        public double? LowestScore { get; set; }

        public Dictionary<string, object> ScoreValidlyRule { get; set; }
    }

    /// <summary>
    /// 公式配置
    /// </summary>
    public class FormulaConfig
    {
        [JsonProperty("formulaName")]
        public string FormulaName { get; set; }

        /// <summary>
        /// The parameters are a single string, so any structure inside them reaches callers still
        /// encoded.
        /// </summary>
        [JsonProperty("formulaParams")]
        public string FormulaParams { get; set; }
    }

    /// <summary>
    /// 废标条款（rejectionClauseDataList）
    /// </summary>
    public class RejectionClause
    {
        [JsonProperty("orderNum")]
        public string OrderNum { get; set; }

        [JsonProperty("content")]
        public string Content { get; set; }

        [JsonProperty("linkCode")]
        public string LinkCode { get; set; }
    }

    /// <summary>
    /// 通用评标管理配置（假留标专用）
    /// </summary>
    public class GeneralMeasureConfig
    {
        /// <summary>
        /// No property in this class has an attribute. Each binds to its own name
        /// case-insensitively on read and is written with its capitalised C# name.
        /// </summary>
        public int? OrderNum { get; set; }

        public string BidFlowGuid { get; set; }

        public string TemplateGuid { get; set; }

        public string BidFlowName { get; set; }

        public string FlowStage { get; set; }

        public List<string> BidAssessBlocks { get; set; }

        /// <summary>
        /// Each list element is one untyped map, with nested JSON objects stored as JObject values.
        /// </summary>
        public List<Dictionary<string, object>> BidFlowDetail { get; set; }

        public string SlotFlowGuid { get; set; }
    }
    #endregion
}
