/*
 * Plain data-carrier classes whose public properties are filled and read by other code, with no
 * logic of their own besides FormulaInfo's constructor. Every class except FormulaInfo has an
 * empty parameterless constructor, so its properties start at their type defaults (null strings,
 * zero numbers, false). FormulaInfo fixes most of its values at construction and leaves only
 * ParamValues open to outside change.
 */
using System;
using System.Data;

namespace Alvorio.ZTBIntelligentEvaluation.Entity
{
    public class BadBehaviorEntity
    {
        public BadBehaviorEntity()
        {
        }

        public string BadBehaviorTitle { get; set; }

        public string Person { get; set; }

        /// <summary>
        /// Kept as a string, so nothing here parses or checks the date format.
        /// </summary>
        public string PubDate { get; set; }

        public int Xu { get; set; }
    }

    public class BidFeatureEntity
    {
        public BidFeatureEntity()
        {
        }

        public string BiaoDuanName { get; set; }

        public string BiaoDuanNo { get; set; }

        public string CreateGuid { get; set; }

        public string DanWeiName { get; set; }

        public string DanweiGuid { get; set; }

        public string DaiLiName { get; set; }

        public string EndBiaoShuDate { get; set; }

        public string JianSheDanWei { get; set; }

        public string PrjName { get; set; }

        public string TBMakeMacAddress { get; set; }
    }

    public class CalcDanWeiEntity
    {
        public CalcDanWeiEntity()
        {
        }

        /// <summary>
        /// These decimals are stored exactly as assigned; the class does no calculation or rounding
        /// with them.
        /// </summary>
        public decimal BasePrice { get; set; }

        public decimal ChaELv { get; set; }

        public string DanWeiGuid { get; set; }

        public string DanWeiName { get; set; }

        public decimal EcoMark { get; set; }

        public decimal JiZhunZhi { get; set; }

        public decimal TouBiaoPrice { get; set; }

        public decimal XiaFuLv { get; set; }
    }

    public class DBCmdParameter
    {
        public DBCmdParameter()
        {
        }

        public string FieldName { get; set; }

        /// <summary>
        /// When left unset this is DbType.AnsiString, the enum's zero value.
        /// </summary>
        public DbType DbType { get; set; }

        /// <summary>
        /// Typed as object, so any boxed value or null is accepted, with no check that it matches
        /// DbType.
        /// </summary>
        public object Value { get; set; }
    }

    public class DllInfo
    {
        public DllInfo()
        {
        }

        public string Base64 { get; set; }

        public string Name { get; set; }

        public string PingBiaoQingBiaoInfo { get; set; }

        public string PingBiaoQingBiaoVersion { get; set; }

        public string Version { get; set; }

        public string XsdCheckInfo { get; set; }

        public string XsdCheckVersion { get; set; }

        public string ZTBCoreInfo { get; set; }

        public string ZTBCoreVersion { get; set; }
    }

    public class FormulaInfo
    {
        /// <summary>
        /// Each argument is copied to its matching property, for example p_sDqInfo to DQInfo and
        /// p_iFormulaId to FormulaId. ParamValues is not among them and starts as null.
        /// </summary>
        public FormulaInfo(string p_sDqInfo, int p_iFormulaId, string p_sFormulaName, string p_sFormulaText, string p_sParam, string p_sNote, string p_sType)
        {
            DQInfo = p_sDqInfo;
            FormulaId = p_iFormulaId;
            FormulaName = p_sFormulaName;
            FormulaText = p_sFormulaText;
            Param = p_sParam;
            Note = p_sNote;
            Type = p_sType;
        }

        /// <summary>
        /// Protected setters mean that, after construction, only a derived class can change these
        /// values.
        /// </summary>
        public string DQInfo { get; protected set; }

        public int FormulaId { get; protected set; }

        public string FormulaName { get; protected set; }

        public string FormulaText { get; protected set; }

        public string Note { get; protected set; }

        public string Param { get; protected set; }

        /// <summary>
        /// The only FormulaInfo property that outside code can assign after construction.
        /// </summary>
        public string ParamValues { get; set; }

        public string Type { get; protected set; }
    }

    public class LoginEntity
    {
        public LoginEntity()
        {
        }

        public string ErrorMsg { get; set; }

        public string HeadPicUrl { get; set; }

        /// <summary>
        /// Defaults to false, so a new LoginEntity reads as a failed login until this is set.
        /// </summary>
        public bool IfLoginSuccess { get; set; }

        public string UserGuid { get; set; }

        public string UserName { get; set; }
    }

    public class OriginalWarnEntity
    {
        public OriginalWarnEntity()
        {
        }

        public string Details { get; set; }

        public string PageNo { get; set; }

        public int Xu { get; set; }
    }
}
