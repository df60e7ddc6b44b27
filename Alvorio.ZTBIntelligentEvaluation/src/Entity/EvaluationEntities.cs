namespace Alvorio.ZTBIntelligentEvaluation.Entity
{
    /// <summary>
    /// The maker's row of the scoring items and their source documents (missing from the first commit), as
    /// ScoreAndBid fills it.
    /// </summary>
    public class PFDEntity
    {
        /// <summary>The review file code the item came from ("5" or "13").</summary>
        public string PFDType { get; set; }

        public string PFDName { get; set; }

        public string PFDMapUrl { get; set; }

        public string PFDMapPath { get; set; }
    }

    /// <summary>
    /// The maker's certificate found in a bid (missing from the first commit), as QualificationExpDate fills
    /// it: its name, its expiry text ("长期" or a date) and whether it has run out.
    /// </summary>
    public class QualificationInfoEntity
    {
        public string ZiZhiName { get; set; }

        public string ZiZhiExpDate { get; set; }

        public bool IfOutDate { get; set; }

        /// <summary>The 1-based row number in the list.</summary>
        public int Xu { get; set; }
    }

    /// <summary>
    /// The maker's project of a bidder's project manager (missing from the first commit), as
    /// ManagerConstruction fills it and 007's result grid and Excel export read it: an award notice
    /// of the credit platform.
    /// </summary>
    public class PMProjectEntity
    {
        public int Xu { get; set; }

        public string ProjectName { get; set; }

        public string PMName { get; set; }

        /// <summary>The date the award was announced (中标公示日期).</summary>
        public string ZhongBiaoDate { get; set; }

        /// <summary>The date the agency published the tender notice (代理公告发布日期).</summary>
        public string PubDate { get; set; }

        /// <summary>The award sum in ten thousand yuan, as text (中标金额（万元）).</summary>
        public string ZhongBiaoMoneyDes { get; set; }

        /// <summary>The construction period in days (工期（天）).</summary>
        public string GongQi { get; set; }

        /// <summary>Where the works are (工程地点).</summary>
        public string AreaName { get; set; }
    }
}
