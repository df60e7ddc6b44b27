/*
 * Scores bidders' tender prices with a pluggable price formula and a deduction formula, and lists
 * the formulas that can be chosen. SettingFormula must run first, because it creates the shared
 * BiaoJiaCalcHelper that both CalcDanWeiMark overloads use; before that call the field is null.
 * Each scoring pass computes one base price for the whole set of rows, then writes that base
 * price, an economic mark and a deduction value into every row. Formula choices are read from an
 * embedded XML resource, and the resource is picked by the cached area code.
 */
using System;
using System.Collections.Generic;
using Alvorio.ZTBIntelligentEvaluation.Evaluation.BaoJiaCalc;
using Alvorio.ZTBIntelligentEvaluation.Common;

using System.Data;
using Microsoft.Practices.EnterpriseLibrary.Data;
using System.Data.Common;
using Alvorio.ZTBIntelligentEvaluation.Entity;

namespace Alvorio.ZTBIntelligentEvaluation.Model
{
    /// <summary>
    /// 投标报价计算
    /// </summary>
    public class TBPriceCalculation
    {
        /// <summary>
        /// 智能评标通用接口
        /// </summary>
        protected ZTBIntelEvalHelper m_ztbIntelEvalHelper;

        /// <summary>
        /// 报价计算Helper
        /// </summary>
        protected BiaoJiaCalcHelper m_oBjCalcHelper = null;

        /// <summary>
        /// 初始化
        /// </summary>
        public TBPriceCalculation(ZTBIntelEvalHelper p_ztbIntelEvalHelper)
        {
            m_ztbIntelEvalHelper = p_ztbIntelEvalHelper;
        }

        /// <summary>
        /// 设置公式
        /// </summary>
        public void SettingFormula(FormulaInfo BidFormula, FormulaInfo KouFenFormula, Dictionary<string, object> dicExtParams)
        {
            // The full score is fixed at 100 here and handed to the helper as the ceiling for the
            // economic mark.
            decimal overallScore = 100;
            // Each call replaces the helper, so later scoring uses only the most recent pair of
            // formulas.
            m_oBjCalcHelper = new BiaoJiaCalcHelper(overallScore, BidFormula, KouFenFormula);
        }
        /// <summary>
        /// 计算单位标书分数
        /// </summary>
        /// <param name="dtTBDanWei"></param>
        public DataTable CalcDanWeiMark(DataTable dtTBDanWei)
        {
            try
            {
                Dictionary<string, object> dicParam = new Dictionary<string, object>();
                // The control price is always passed as 0, so CalcBasePrice gets no real control
                // price from this class.
                dicParam.Add(CalcParameterKey.ControlPrice.ToString(), 0);
                // The base price is computed once from all rows in the view and rounded to two
                // decimals, with halves rounded away from zero; for example, 1234.565 becomes
                // 1234.57.
                decimal basePrice = Math.Round(m_oBjCalcHelper.CalcBasePrice(dtTBDanWei.DefaultView, dicParam), 2, MidpointRounding.AwayFromZero);

                DataView nowDv = dtTBDanWei.DefaultView;
                foreach (DataRowView drTmp in nowDv)
                {
                    Dictionary<string, object> dicDwParam = new Dictionary<string, object>();
                    // Each row's sDanWeiGuid goes into its own parameter dictionary, so the helper
                    // can tell which bidder a mark belongs to.
                    dicDwParam.Add(CalcParameterKey.DanWeiGuid.ToString(), drTmp["sDanWeiGuid"].ToString());

                    //报价
                    decimal price = Convert.ToDecimal(drTmp["sTenderPrice"]);

                    // Every row gets the same rounded base price.
                    drTmp["fBasePrice"] = basePrice;
                    drTmp["sMarkValue"] = m_oBjCalcHelper.CalcEconMark(price, basePrice, dicDwParam);
                    // This is read from the deduction calculator right after CalcEconMark for the
                    // same row and divided by 100 before it is stored.
                    drTmp["fKouFen"] = m_oBjCalcHelper.KouFenBaoJiaCalc.GetChaElv() / 100;
                }

                // Only the DefaultView is sorted, highest mark first; the table's own row order
                // stays unchanged.
                nowDv.Sort = "sMarkValue desc";

                return dtTBDanWei;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// This overload does the same scoring on a list: it converts the list to a DataTable,
        /// scores it in the same steps, then converts it back.
        /// </summary>
        public List<CalcDanWeiEntity> CalcDanWeiMark(List<CalcDanWeiEntity> lstTBDanWei)
        {
            try
            {
                // The columns read below (sDanWeiGuid, sTenderPrice) and written (fBasePrice,
                // sMarkValue, fKouFen) must exist in the converted table.
                DataTable dtTBDanWei = Common.Convert4DtAndList.ListToDt<CalcDanWeiEntity>(lstTBDanWei);

                Dictionary<string, object> dicParam = new Dictionary<string, object>();
                dicParam.Add(CalcParameterKey.ControlPrice.ToString(), 0);
                decimal basePrice = Math.Round(m_oBjCalcHelper.CalcBasePrice(dtTBDanWei.DefaultView, dicParam),2, MidpointRounding.AwayFromZero);

                DataView nowDv = dtTBDanWei.DefaultView;
                foreach (DataRowView drTmp in nowDv)
                {
                    Dictionary<string, object> dicDwParam = new Dictionary<string, object>();
                    dicDwParam.Add(CalcParameterKey.DanWeiGuid.ToString(), drTmp["sDanWeiGuid"].ToString());

                    //报价
                    decimal price = Convert.ToDecimal(drTmp["sTenderPrice"]);

                    drTmp["fBasePrice"] = basePrice;
                    drTmp["sMarkValue"] = m_oBjCalcHelper.CalcEconMark(price, basePrice, dicDwParam);
                    drTmp["fKouFen"] = m_oBjCalcHelper.KouFenBaoJiaCalc.GetChaElv() / 100;
                }

                nowDv.Sort = "sMarkValue desc";

                return Common.Convert4DtAndList.DtToList<CalcDanWeiEntity>.ConvertToModel(dtTBDanWei);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获取投标报价计算公式
        /// </summary>
        /// <returns></returns>
        public List<FormulaInfo> GetBidFormulaList()
        {
            // Returns the formulas whose sType is 报价计算, taken from the resource selected for the
            // cached area code.
            return GetFormulaList("报价计算", ZTBIntelligentEvaluationGlobalCache.Instance.AreaCode);
        }

        /// <summary>
        /// 获取扣分计算公式
        /// </summary>
        /// <returns></returns>
        public List<FormulaInfo> GetKouFenFormulaList()
        {

            // Returns the formulas whose sType is 偏离率或扣分标准, taken from the same resource as the
            // price formulas.
            return GetFormulaList("偏离率或扣分标准", ZTBIntelligentEvaluationGlobalCache.Instance.AreaCode);
        }

        protected static List<FormulaInfo> GetFormulaList(string sType, string XiaQuCode)
        {
            string resourceName = "Alvorio.ZTBIntelligentEvaluation.Evaluation.BaoJiaCalc.BiaoJiaCalcHelper.xml";
            // Only this one area code switches to a different embedded resource; any other code,
            // including null, keeps the default file.
            if (XiaQuCode != null && XiaQuCode == "XIAQU_CODE_PLACEHOLDER")
            {
                resourceName = "FORMULA_RESOURCE_PLACEHOLDER.xml";
            }
            System.IO.Stream stream = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
            DataTable formulaTable = new DataTable();
            // The whole XML resource is loaded into a DataTable before it is filtered.
            formulaTable.ReadXml(stream);
            List<FormulaInfo> lstInfo = new List<FormulaInfo>();
            for (int i = 0; i < formulaTable.Rows.Count; i++)
            {
                // The match is exact: a row's sType is compared with the requested type as an
                // object, so case or spacing differences exclude the row.
                if (formulaTable.Rows[i]["sType"].Equals(sType))
                {
                    // sID must parse as an int, or int.Parse throws and no list is returned.
                    lstInfo.Add(new FormulaInfo(formulaTable.Rows[i]["sName"].ToString(), int.Parse(formulaTable.Rows[i]["sID"].ToString()), formulaTable.Rows[i]["sValue1Title"].ToString(), formulaTable.Rows[i]["sDefVal1"].ToString(), formulaTable.Rows[i]["sValue2Title"].ToString(), formulaTable.Rows[i]["sDefVal2"].ToString(), formulaTable.Rows[i]["sRootClass"].ToString()));
                }
            }
            return lstInfo;
        }
    }
}
