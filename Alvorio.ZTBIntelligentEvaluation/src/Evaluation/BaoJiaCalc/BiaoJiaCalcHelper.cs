/*
 * Works out bid-price results through two calculator instances: one derives the base price from
 * the bid formula and the other scores each bidder from the deduction formula. The constructor
 * picks the calculator class from the region code held in the global cache. Before each call, the
 * formula text has its named parameters replaced with their values by GetForulma.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Alvorio.ZTBIntelligentEvaluation.Evaluation.BaoJiaCalc.RegionIndividuation;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace Alvorio.ZTBIntelligentEvaluation.Evaluation.BaoJiaCalc
{
    /// <summary>
    /// 报价计算帮助类
    /// </summary>
    public class BiaoJiaCalcHelper
    {
        /// <summary>
        /// 评标总分
        /// </summary>
        protected Decimal _totalMark= 0;
        /// <summary>
        /// 报价计算公式
        /// </summary>
        protected FormulaInfo _bidFormula;
        /// <summary>
        /// 抠分计算公式
        /// </summary>
        protected FormulaInfo _kouFenFormula;

        /// <summary>
        /// 报价计算实例
        /// </summary>
        protected BiaoJiaCalc baseBaoJiaCalc;
        /// <summary>
        /// 抠分计算实例
        /// </summary>
        protected BiaoJiaCalc kouFenBaoJiaCalc;


        /// <summary>
        /// 初始化报价计算帮助类
        /// </summary>
        /// <param name="TotalMark">总分</param>
        /// <param name="baseFormulaInfo">报价计算公式, 公式类型应该相同</param>
        /// <param name="kouFenFormulaInfo">抠分计算公式</param>
        public BiaoJiaCalcHelper(decimal TotalMark, FormulaInfo baseFormulaInfo, FormulaInfo kouFenFormulaInfo)
        {
            _totalMark = TotalMark;
            _bidFormula = baseFormulaInfo;
            _kouFenFormula = kouFenFormulaInfo;

            // Only the code "340000" selects the regional subclass for both instances. Any other
            // value, including an empty one, falls to the default calculator.
            string regionCode = ZTBIntelligentEvaluationGlobalCache.Instance.AreaCode;
            switch (regionCode)
            {
                case "340000":  //安徽省
                    // Both instances are built from the bid formula's DQInfo. The deduction
                    // formula's DQInfo is not read here.
                    baseBaoJiaCalc = new Evaluation.BaoJiaCalc.RegionIndividuation.BiaoJiaCalc_AnHui(baseFormulaInfo.DQInfo);
                    kouFenBaoJiaCalc = new Evaluation.BaoJiaCalc.RegionIndividuation.BiaoJiaCalc_AnHui(baseFormulaInfo.DQInfo);
                    break;
                default:
                    baseBaoJiaCalc = new Evaluation.BaoJiaCalc.BiaoJiaCalc(baseFormulaInfo.DQInfo);
                    kouFenBaoJiaCalc = new Evaluation.BaoJiaCalc.BiaoJiaCalc(baseFormulaInfo.DQInfo);
                    break;
            }
        }


        /// <summary>
        /// 获取抠分计算实例
        /// </summary>
        public BiaoJiaCalc KouFenBaoJiaCalc
        {
            get { return kouFenBaoJiaCalc; }
        }

        /// <summary>
        /// 获取基准价
        /// </summary>
        /// <param name="p_sTBDanWeiLst">投标单位报价表</param>
        public decimal CalcBasePrice(DataView p_sTBDanWeiLst, Dictionary<string, object> keyValuePairs)
        {
            // keyValuePairs must hold the ControlPrice key, or the indexer throws. Its value goes
            // through Convert.ToDecimal, so a numeric string or boxed number both work.
            string formula = GetForulma(this._bidFormula.FormulaName, this._bidFormula.ParamValues);

            return this.baseBaoJiaCalc.GetJJZ(p_sTBDanWeiLst,
                Convert.ToDecimal(keyValuePairs[CalcParameterKey.ControlPrice.ToString()]),
                formula);
        }
        /// <summary>
        /// 获取经济分
        /// </summary>
        /// <param name="TBPrice">报价</param>
        public decimal CalcEconMark(decimal TBPrice, decimal BasePrice, Dictionary<string, object> keyValuePairs)
        {
            // The DanWeiGuid entry must exist and is passed as text. The base price is usually the
            // result of CalcBasePrice.
            string formula = GetForulma(this._kouFenFormula.FormulaName, this._kouFenFormula.ParamValues);
            return this.kouFenBaoJiaCalc.GetEconMark(_totalMark, BasePrice, TBPrice,
                keyValuePairs[CalcParameterKey.DanWeiGuid.ToString()].ToString(), formula);
        }

        /// <summary>
        /// Takes comma-separated "name:value" pairs and textually replaces every occurrence of each
        /// name in the formula. For example, "A*B" with "A:0.95,B:100" becomes "0.95*100". Entries
        /// without exactly one colon are skipped. Pairs are applied in list order, so an earlier
        /// name that appears inside a later name is replaced first.
        /// </summary>
        protected string GetForulma(string Formula, string FormulaParams)
        {
            string[] paras = FormulaParams.Split(',');
            foreach (string item in paras)
            { 
                string[] paramItem=item.Split(':');
                if (paramItem.Length == 2)
                {
                    Formula = Formula.Replace(paramItem[0], paramItem[1]);
                }
            }
            return Formula;
        }
    }
}
