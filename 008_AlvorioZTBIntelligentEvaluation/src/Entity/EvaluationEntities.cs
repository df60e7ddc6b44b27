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
    }
}
