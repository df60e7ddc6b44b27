namespace Alvorio.ZTBIntelligentEvaluation.Entity
{
    /// <summary>
    /// The maker's 清标 settings of one area as the service's ZRPB-GetVersionInfo answer lists them (missing
    /// from the first commit): only the fields 007, 015 and 023 read.
    /// </summary>
    public class QingBiaoInfo
    {
        public string AreaCode { get; set; }
        public string CityCode { get; set; }
        public string XsdCode { get; set; }

        /// <summary>"1" or "0"; null when the service does not say.</summary>
        public string IsAnBiao { get; set; }

        /// <summary>"1" or "0"; null when the service does not say.</summary>
        public string IsBPHBJ { get; set; }

        public string DllVersion { get; set; }
        public string PingBiaoQingBiaoVersion { get; set; }
        public string ZTBCoreVersion { get; set; }
        public string XsdCheckVersion { get; set; }

        /// <summary>The XSD check path handed to XSDCommonHelper for this area.</summary>
        public string DBSJDecrypt { get; set; }

        /// <summary>File suffixes, comma-separated (".zbqd,.xml").</summary>
        public string ZBSuffix { get; set; }
        public string TBSuffix { get; set; }
        public string KZJSuffix { get; set; }
        public string ZBFileSuffix { get; set; }
        public string UnencryptedTBFileSuffix { get; set; }

        /// <summary>Order of the entries of one area.</summary>
        public int SortCode { get; set; }
    }

    /// <summary>
    /// The maker's question record of the service's question list (missing from the first commit); the
    /// callers read none of its fields.
    /// </summary>
    public class QuestionInfo
    {
    }
}
