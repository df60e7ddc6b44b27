namespace Alvorio.ZTBIntelligentEvaluation.Entity
{
    /// <summary>
    /// The maker's keys of the parameter dictionaries that TBPriceCalculation hands BiaoJiaCalcHelper (missing
    /// from the first commit): the tender's control price and the bidder of a score.
    /// </summary>
    public enum CalcParameterKey
    {
        ControlPrice,
        DanWeiGuid,
    }
}
