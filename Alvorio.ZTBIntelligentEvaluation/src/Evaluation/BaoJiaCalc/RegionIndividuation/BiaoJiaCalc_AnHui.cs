/*
 * Resolves region-specific named scoring functions for a bid-price calculation by overriding the
 * base class's extension hook. The caller passes a function name, an argument list and a ref
 * result, and each recognised name runs its own branch. Most branches check the argument count,
 * aggregate the 投标人监理报酬（万元） column over the shared row view m_dvDanWeiList, often through the base
 * helpers GetAverageValue and GetAssignedRowValue, and write the figure into dValue. Most of them
 * round it to two decimals away from zero. Two branches read the base fields m_dTouBiaoPrice and
 * m_dJiZhunZhi instead of the view, one of them also changes m_ChaElv in place, and one draws
 * values at random through GetRandomIndex.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Alvorio.ZTBIntelligentEvaluation.Evaluation.BaoJiaCalc.RegionIndividuation
{
    /// <summary>
    /// Adds no state of its own: every branch reads the inherited row view and fields, so those
    /// must already be populated before any function is evaluated.
    /// </summary>
    public class BiaoJiaCalc_AnHui : BiaoJiaCalc
    {
        /// <summary>
        /// Passes the region string straight to the base constructor without looking at it.
        /// </summary>
        public BiaoJiaCalc_AnHui(string DQInfo)
            : base(DQInfo)
        {

        }

        /// <summary>
        /// Returns true once a branch has set dValue and false for any other name, so the caller
        /// can try other handlers. Names are matched after ToUpper, so case does not matter, and a
        /// null fname throws. Arguments go through Convert, so a non-numeric entry throws rather
        /// than being skipped.
        /// </summary>
        protected override bool CallExtFunction(string fname, System.Collections.ArrayList parlist, ref decimal dValue)
        {
            if (fname.ToUpper().Equals("ZHJJSJJDL"))//安徽的综合经济数据计算-优秀奖
            {
                // A wrong argument count throws before any value is read, so dValue keeps whatever
                // the caller passed in.
                if (parlist.Count != 3)
                {
                    throw new Exception("函数[ZHJJSJJDL]参数个数错误");
                }

                #region 安徽定制计算规则


                // The weighted blend below treats K as a fraction, not a percentage: with Ka 100,
                // K 0.6, C 50 and T 2, the result is 60 + 100 × 0.4 = 100.
                decimal K = Convert.ToDecimal(parlist[0]);
                decimal C = Convert.ToDecimal(parlist[1]);
                decimal T = Convert.ToDecimal(parlist[2]);
                // Unlike the other branches, this average is taken over the 业绩（万元） column.
                decimal Ka = this.GetAverageValue(this.m_dvDanWeiList, "业绩（万元）", 0, 0);

                // AwayFromZero rounds 2.345 to 2.35, where the default banker's rounding would
                // give 2.34; every rounded branch below uses the same mode.
                dValue = Math.Round(Ka * K + C * T * (1 - K), 2, MidpointRounding.AwayFromZero);

                #endregion

                return true;
            }

            // Ignores parlist entirely, and its looked-up value is returned without rounding.
            if (fname.ToUpper().Equals("ZZSTHSS"))//安徽的资质数计算-黄山市
            {
                //此处不需要传入参数

                #region 安徽定制计算规则

                dValue = this.GetAssignedRowValue(this.m_dvDanWeiList, "内容", 1, "注册监理工程师个数");

                #endregion

                return true;
            }

            // This is the plain average with zero passed for both trailing integers of the helper,
            // the same call the other branches treat as their untrimmed fallback.
            if (fname.ToUpper().Equals("AVGYJ"))//安徽的业绩-平均值
            {
                //此处不需要传入参数

                #region 安徽定制计算规则

                dValue = Math.Round(this.GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0), 2, MidpointRounding.AwayFromZero);

                #endregion

                return true;
            }
            //安徽省是否执行分包单位打分
            if (fname.ToUpper().Equals("AVGYJFB"))//安徽的业绩-平均值
            {
                if (parlist.Count != 1)
                {
                    throw new Exception("函数[AVGYJFB]参数个数错误");
                }
                // K is a percentage of the average, so K 90 sets the threshold at 90% of the mean
                // fee.
                decimal K = Convert.ToDecimal(parlist[0]);    //分包占比
                // The sentinel makes the loop keep the smallest fee above the threshold. If no fee
                // is above it, including when the view is empty, the result stays
                // decimal.MaxValue.
                dValue = decimal.MaxValue; //最大值

                // Example: fees 80, 100 and 120 with K 90 give an average of 100 and a threshold
                // of 90, so the fees above it are 100 and 120 and the result is 100.
                decimal AvgYj = this.GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0) * K / 100; //平均业绩
                foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                {
                    // Convert.ToDecimal throws on a DBNull cell, so every row needs a numeric fee.
                    decimal thisYJ = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);
                    if (thisYJ > AvgYj)
                    {
                        // A fee equal to the threshold does not qualify, because the test above is
                        // strictly greater.
                        dValue = dValue > thisYJ ? thisYJ : dValue;
                    }
                }

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
                return true;
            }
            if (fname.ToUpper().Equals("GDYJ"))//安徽的业绩-固定值
            {
                if (parlist.Count != 1)
                {
                    throw new Exception("函数[GDYJ]参数个数错误");
                }

                #region 安徽定制计算规则

                // Returns the caller's fixed value and only rounds it.
                dValue = Math.Round(Convert.ToDecimal(parlist[0]), 2, MidpointRounding.AwayFromZero);

                #endregion

                return true;
            }
            if (fname.ToUpper().Equals("YCZXZD"))//安徽的业绩-优秀与最低值  宿州市
            {
                if (parlist.Count != 1)
                {
                    throw new Exception("函数[YCZXZD]参数个数错误");
                }

                #region 安徽定制计算规则

                decimal K = Convert.ToDecimal(parlist[0]);

                // Five or more rows switch the helper's trailing integers from 0,0 to 1,1. With
                // four rows the plain average is used.
                if (this.m_dvDanWeiList.Count >= 5)
                {
                    dValue = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 1, 1);
                }
                else
                {
                    dValue = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0);
                }

                // K multiplies directly, not as a percentage: an average of 200 with K 0.9 gives
                // 180.
                dValue = Math.Round(dValue * K, 2, MidpointRounding.AwayFromZero);

                #endregion

                return true;
            }
            if (fname.ToUpper().Equals("YCZXHZDAVG"))//安徽的业绩-优秀与最低值的平均值  宿州市
            {
                //此处不需要传入参数

                #region 安徽定制计算规则

                decimal ZDYJ = 0;

                // The row-count split matches YCZXZD, and the lookup mode passed to
                // GetAssignedRowValue changes along with it, 2 for large lists and 1 otherwise.
                if (this.m_dvDanWeiList.Count >= 5)
                {
                    dValue = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 1, 1);
                    ZDYJ = GetAssignedRowValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 2, "最低值");
                }
                else
                {
                    dValue = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0);
                    ZDYJ = GetAssignedRowValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 1, "最低值");
                }

                // The result is the midpoint of the average and the looked-up value: 180 and 160
                // give 170.
                dValue = (dValue + ZDYJ) / 2;

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                #endregion

                return true;
            }
            if (fname.ToUpper().Equals("JRSNDYC"))//安徽的业绩-不高于平均值的业绩的平均值
            {
                //此处不需要传入参数

                #region 安徽定制计算规则

                decimal avgyj = this.GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0);
                // Fees equal to the overall average are included here, unlike the strict "below"
                // tests in CZSPJJZ, EZXJYC and DXZDE.
                decimal dSum = 0;
                int iCount = 0;

                foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                {
                    decimal currentyj = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);

                    if (currentyj <= avgyj)
                    {
                        dSum = dSum + currentyj;
                        iCount = iCount + 1;
                    }
                }

                // Example: fees 80, 100 and 150 average 110, so 80 and 100 qualify and the result
                // is 90.
                dValue = Math.Round(dSum / iCount, 2, MidpointRounding.AwayFromZero);

                #endregion

                return true;
            }
            //安徽省安庆市
            if (fname.ToUpper().Equals("AQS"))//安庆市-安徽-合肥-安庆市
            {
                if (parlist.Count != 3)
                {
                    throw new Exception("函数[AQS]参数个数错误");
                }

                #region 安徽定制计算规则

                decimal JZGJ = Convert.ToDecimal(parlist[0]);  //基准价
                // The middle argument arrives as a percentage and becomes a fraction here, so 40
                // means 40% weight on the base price.
                decimal ABval = Convert.ToDecimal(parlist[1]) / 100;
                decimal DYJ = Convert.ToDecimal(parlist[2]); //调和系数

                // Only fees of at least 90% of the base price take part in the competitive
                // average.
                decimal DWJDYX = JZGJ * new decimal(0.9);

                decimal DWJSum = 0;
                int ICount = 0;
                decimal ZC, Max, Min;
                // Max and Min start at opposite extremes, so the first qualifying fee sets both.
                Max = decimal.MinValue;
                Min = decimal.MaxValue;

                foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                {
                    decimal DWJ = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);

                    if (DWJ >= DWJDYX)
                    {
                        DWJSum = DWJSum + DWJ;
                        ICount = ICount + 1;

                        Max = DWJ > Max ? DWJ : Max;
                        Min = DWJ < Min ? DWJ : Min;
                    }
                }

                // With five or more qualifying fees, one highest and one lowest are dropped. Ties
                // at either end still lose only one copy.
                if (ICount >= 5)
                {
                    // Example: qualifying fees 92, 95, 100, 105 and 120 give (512 − 120 − 92) / 3
                    // = 100; with base 100, weight 40% and coefficient 1 the result is (40 + 60) ×
                    // 1 = 100.
                    ZC = (DWJSum - Max - Min) / (ICount - 2);
                    dValue = (JZGJ * ABval + ZC * (1 - ABval)) * DYJ;
                }
                else
                {
                    // If nothing reaches 90% of the base price, the competitive part is 0 and only
                    // the weighted base price remains.
                    ZC = ICount == 0 ? 0 : DWJSum / ICount;
                    dValue = (JZGJ * ABval + ZC * (1 - ABval)) * DYJ;
                }

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                #endregion
                return true;
            }
            //安徽省---亳州市
            if (fname.ToUpper().Equals("BZSPJJZ"))//安徽的业绩平均数-亳州市置顶比例范围
            {
                if (parlist.Count != 3)
                {
                    throw new Exception("函数[BZSPJJZ]参数个数错误");
                }

                #region 安徽定制计算规则

                decimal JZGJ = Convert.ToDecimal(parlist[0]);
                decimal SDBL = Convert.ToDecimal(parlist[1]);
                decimal XDBL = Convert.ToDecimal(parlist[2]);

                // Both bounds are percentages of the first argument. If the second bound is below
                // the first, nothing qualifies and the result is 0.
                decimal SDVal = JZGJ * SDBL / 100;
                decimal XDVal = JZGJ * XDBL / 100;

                decimal Ka = 0;
                int sortNum = 0;//有效的个数
                foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                {
                    decimal thisYJ = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);
                    if (thisYJ >= SDVal && thisYJ <= XDVal)
                    {
                        Ka += thisYJ;
                        sortNum = sortNum + 1;

                    }
                }
                // The first pass gives the mean inside the band, and the second pass averages only
                // the fees from the lower bound up to that mean.
                decimal newka = sortNum == 0 ? 0 : Ka / sortNum;
                Ka = 0;
                sortNum = 0;
                foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                {
                    decimal thisYJ = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);
                    if (thisYJ >= SDVal && thisYJ <= newka)
                    {
                        Ka += thisYJ;
                        sortNum = sortNum + 1;

                    }
                }
                // Example: base 100 with bounds 80 and 110 keeps 85, 95 and 105 out of 70, 85, 95,
                // 105 and 120, so newka is 95. The second pass keeps 85 and 95 and the result is
                // 90.
                dValue = sortNum == 0 ? 0 : Ka / sortNum;
                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("BZSZDPJZ"))//安徽的业绩平均数-亳州市置顶比例范围
            {
                if (parlist.Count != 3)
                {
                    throw new Exception("函数[BZSZDPJZ]参数个数错误");
                }

                #region 安徽定制计算规则

                decimal JZGJ = Convert.ToDecimal(parlist[0]);
                decimal SDBL = Convert.ToDecimal(parlist[1]);
                decimal XDBL = Convert.ToDecimal(parlist[2]);

                decimal SDVal = JZGJ * SDBL / 100;
                decimal XDVal = JZGJ * XDBL / 100;

                decimal Ka = 0;
                int sortNum = 0;//有效的个数
                foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                {
                    decimal thisYJ = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);
                    if (thisYJ >= SDVal && thisYJ <= XDVal)
                    {
                        Ka += thisYJ;
                        sortNum = sortNum + 1;

                    }
                }


                // This is the first pass of BZSPJJZ alone: the mean of fees inside the percentage
                // band, or 0 if none fall in it.
                dValue = sortNum == 0 ? 0 : Ka / sortNum;
                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("FDPJZ"))//安徽的业绩-分段平均值
            {
                if (parlist.Count != 4)
                {
                    throw new Exception("函数[FDPJZ]参数个数错误");
                }

                #region 安徽定制计算规则

                int QWJS = Convert.ToInt32(parlist[0]);//去掉最高最低值的家数界值
                int ZDJS = Convert.ToInt32(parlist[1]);//取最低段值的家数界值
                decimal JZGJ = Convert.ToDecimal(parlist[2]);
                decimal XDBL = Convert.ToDecimal(parlist[3]);

                List<decimal> lstData = new List<decimal>();
                foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                {
                    lstData.Add(Convert.ToDecimal(rowView["投标人监理报酬（万元）"]));
                }
                // The list is sorted ascending, so index 0 is always the current lowest fee. Both
                // branches below depend on this order.
                lstData.Sort();

                if (m_dvDanWeiList.Count >= ZDJS)
                {
                    // Math.Round on a double uses banker's rounding, so 15 rows give 1.5, which
                    // rounds to 2, and 25 rows give 2.5, which also rounds to 2.
                    int removeNum = (int)Math.Round(m_dvDanWeiList.Count * 0.1, 0);
                    // Removes the lowest values until removeNum distinct levels are gone, so the
                    // result is the (removeNum+1)-th smallest distinct fee. Example: 10, 10, 12,
                    // 15 with removeNum 1 removes both 10s, because the count drops only when the
                    // next value differs, and the result is 12.
                    while (removeNum != 0)
                    {
                        // Stops before the list would empty, so the last remaining value is
                        // returned even if removeNum is not yet used up.
                        if (lstData.Count == 1)
                        {
                            break;
                        }
                        decimal lowest = lstData[0];
                        lstData.RemoveAt(0);
                        if (lowest != lstData[0])
                        {
                            removeNum--;
                        }
                    }
                    dValue = lstData[0];
                }
                else
                {
                    // Below the ZDJS count, dropping the single highest and lowest fee needs at
                    // least QWJS rows.
                    if (m_dvDanWeiList.Count >= QWJS)
                    {
                        lstData.RemoveAt(lstData.Count - 1);
                        lstData.RemoveAt(0);
                    }

                    int upperPercent = 100;
                    List<List<decimal>> lstSections = new List<List<decimal>>();
                    // Builds twenty bands of 5% of the base price, running from 100% down to 0%.
                    // Fees above the base price fall in no band.
                    while (upperPercent != 0)
                    {
                        decimal upperVal = JZGJ * upperPercent / 100;
                        upperPercent -= 5;
                        decimal lowerVal = JZGJ * upperPercent / 100;
                        List<decimal> section = new List<decimal>();
                        foreach (decimal price in lstData)
                        {
                            // Only the top band, 95% to 100%, includes its upper bound. Every
                            // lower band is half-open, so a fee exactly on a boundary goes into
                            // the higher band.
                            if (upperPercent + 5 == 100)
                            {
                                if (price >= lowerVal && price <= upperVal)
                                {
                                    section.Add(price);
                                }
                            }
                            else if (price >= lowerVal && price < upperVal)
                            {
                                section.Add(price);
                            }
                        }
                        lstSections.Add(section);
                    }

                    decimal dSum = 0;
                    int iCount = 0;
                    // Each non-empty band contributes its own mean with equal weight, however many
                    // fees it holds.
                    foreach (List<decimal> section in lstSections)
                    {
                        if (section.Count != 0)
                        {
                            decimal sectionSum = 0;
                            foreach (decimal price in section)
                            {
                                sectionSum += price;
                            }
                            dSum += sectionSum / section.Count;
                            iCount++;
                        }
                    }
                    // Example: base 100 with fees 98, 96, 91 and 89 gives band means 97, 91 and
                    // 89, which average 92.33. With XDBL 10 the result is 83.1.
                    dValue = iCount == 0 ? 0 : dSum / iCount * (1 - XDBL / 100);
                }

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("CZSPJJZ"))//安徽的业绩平均数-亳州市置顶比例范围
            {
                if (parlist.Count != 3)
                {
                    throw new Exception("函数[CZSPJJZ]参数个数错误");
                }

                #region 安徽定制计算规则

                int JZH = Convert.ToInt32(parlist[0]);//界值下限参数
                int JZS = Convert.ToInt32(parlist[1]);//界值上限参数
                decimal XDBL = Convert.ToDecimal(parlist[2]);

                // The three tiers expect JZH to be at or below JZS. With JZH 3 and JZS 10, three
                // rows use the lookup, seven rows use the discounted average and twelve rows use
                // the mean of below-average fees.
                if (m_dvDanWeiList.Count <= JZH)//如果投标单位个数不大于储备界值下限
                {
                    dValue = this.GetAssignedRowValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 1, "最低值(储备范围的最低值)");
                }
                else if (m_dvDanWeiList.Count <= JZS)//如果投标单位个数大于储备界值下限，且小于等于储备界值上限
                {
                    // XDBL is a percentage discount: an average of 200 with XDBL 5 gives 190.
                    dValue = this.GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0) * (1 - XDBL / 100);
                }
                else
                {
                    decimal ka = this.GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0);
                    decimal dSum = 0;
                    int iCount = 0;

                    foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                    {
                        decimal currentyj = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);

                        // The test is strict, so fees equal to the average are left out, unlike in
                        // JRSNDYC.
                        if (currentyj < ka)
                        {
                            dSum = dSum + currentyj;
                            iCount = iCount + 1;
                        }
                    }
                    dValue = iCount == 0 ? 0 : dSum / iCount;
                }
                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("EZXJYC"))//安徽的业绩-优秀与最低值  宿州市
            {
                if (parlist.Count != 4)
                {
                    throw new Exception("函数[EZXJYC]参数个数错误");
                }

                #region 安徽定制计算规则

                int ZDSX = Convert.ToInt32(parlist[0]);
                int JZH = Convert.ToInt32(parlist[1]);//界值下限参数
                int JZS = Convert.ToInt32(parlist[2]);//界值上限参数
                decimal XDBL = Convert.ToDecimal(parlist[3]);

                // The tiers are checked in order, so they only all apply when ZDSX < JZH < JZS.
                // Unlike CZSPJJZ, the upper two bounds are exclusive.
                if (m_dvDanWeiList.Count <= ZDSX)
                {
                    dValue = this.GetAssignedRowValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 1, "最低值(储备范围的最低值)");
                }
                else if (m_dvDanWeiList.Count < JZH)//如果投标单位个数小于储备界值下限
                {
                    dValue = this.GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0) * (1 - XDBL / 100);
                }
                else if (m_dvDanWeiList.Count < JZS)
                {
                    decimal ka = this.GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0);
                    decimal dSum = 0;
                    int iCount = 0;

                    foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                    {
                        decimal currentyj = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);

                        if (currentyj < ka)
                        {
                            dSum = dSum + currentyj;
                            iCount = iCount + 1;
                        }
                    }
                    dValue = iCount == 0 ? 0 : dSum / iCount;
                }
                else
                {
                    // ZY is computed from the total row count with banker's rounding, but it
                    // indexes the list of distinct fees. Duplicates therefore shift which fee is
                    // picked.
                    int ZY = (int)Math.Round(m_dvDanWeiList.Count * 0.1, 0);
                    List<decimal> lstData = new List<decimal>();
                    foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                    {
                        decimal tbval = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);
                        // Duplicate fees are kept once, so ZY counts distinct price levels.
                        // Example: 20 rows give ZY 2, and distinct fees 50, 55, 60 and so on give
                        // 60.
                        if (!lstData.Contains(tbval))
                        {
                            lstData.Add(tbval);
                        }
                    }
                    lstData.Sort();
                    // When there are fewer distinct fees than ZY + 1, the highest distinct fee is
                    // used instead.
                    if (ZY < lstData.Count)
                    {
                        dValue = lstData[ZY];
                    }
                    else
                    {
                        dValue = lstData[lstData.Count - 1];
                    }
                }

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("DXZDE"))//安徽的业绩-储备范围最低的投标报价得分  宿州市
            {
                if (parlist.Count != 1)
                {
                    throw new Exception("函数[DXZDE]参数个数错误");
                }

                #region 安徽定制计算规则

                int ZDSX = Convert.ToInt32(parlist[0]);

                // Unlike EZXJYC, the lookup applies only when the count is strictly below ZDSX. At
                // ZDSX rows or more, the strict below-average mean applies.
                if (m_dvDanWeiList.Count < ZDSX)
                {
                    dValue = this.GetAssignedRowValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 1, "最低值(储备范围的最低值)");
                }
                else
                {
                    decimal ka = this.GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0);
                    decimal dSum = 0;
                    int iCount = 0;

                    foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                    {
                        decimal currentyj = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);

                        if (currentyj < ka)
                        {
                            dSum = dSum + currentyj;
                            iCount = iCount + 1;
                        }
                    }
                    dValue = iCount == 0 ? 0 : dSum / iCount;
                }



                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("BLQWPJZ"))//安徽的业绩-按比例去掉最高最低值后的平均值
            {
                if (parlist.Count != 3)
                {
                    throw new Exception("函数[BLQWPJZ]参数个数错误");
                }

                #region 安徽定制计算规则

                decimal ZDJS = Convert.ToDecimal(parlist[0]);
                decimal QWBL1 = Convert.ToDecimal(parlist[1]);
                decimal QWBL2 = Convert.ToDecimal(parlist[2]);

                if (m_dvDanWeiList.Count >= ZDJS)
                {
                    // These counts use decimal rounding away from zero, unlike the double banker's
                    // rounding in FDPJZ: 15 rows at 10% give 2, and at 20% give 3.
                    int removeNum1 = Convert.ToInt32(Math.Round(m_dvDanWeiList.Count * QWBL1 / 100, 0, MidpointRounding.AwayFromZero));
                    int removeNum2 = Convert.ToInt32(Math.Round(m_dvDanWeiList.Count * QWBL2 / 100, 0, MidpointRounding.AwayFromZero));
                    // The second percentage's count goes first and the first percentage's count
                    // second, so the trailing integers are swapped relative to parlist order.
                    dValue = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", removeNum2, removeNum1);
                }
                else
                {
                    dValue = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0);
                }

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("PCQWPJZ"))//安徽的业绩-偏差范围内去掉最高最低值后的平均值
            {
                if (parlist.Count != 7)
                {
                    throw new Exception("函数[PCQWPJZ]参数个数错误");
                }

                #region 安徽定制计算规则

                decimal ZDJS = Convert.ToDecimal(parlist[0]);
                decimal PCBL = Convert.ToDecimal(parlist[1]);
                decimal QWJS = Convert.ToDecimal(parlist[2]);
                int removeHigh = Convert.ToInt32(parlist[3]);
                int removeLow = Convert.ToInt32(parlist[4]);
                decimal XS1 = Convert.ToDecimal(parlist[5]);
                decimal XS2 = Convert.ToDecimal(parlist[6]);

                List<decimal> lstData = new List<decimal>();
                // With ZDJS or more rows, only fees whose absolute deviation from the average is
                // within PCBL percent are kept. Otherwise every fee is kept.
                if (m_dvDanWeiList.Count >= ZDJS)
                {
                    decimal avgyj = this.GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0);
                    foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                    {
                        decimal yj = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);
                        // Example: fees 80, 95, 100, 105 and 120 average 100. With PCBL 10 the
                        // deviations are 20%, 5%, 0%, 5% and 20%, so 95, 100 and 105 remain.
                        if (Math.Abs(yj - avgyj) / avgyj * 100 <= PCBL)
                        {
                            lstData.Add(yj);
                        }
                    }
                }
                else
                {
                    foreach (System.Data.DataRowView rowView in this.m_dvDanWeiList)
                    {
                        lstData.Add(Convert.ToDecimal(rowView["投标人监理报酬（万元）"]));
                    }
                }
                lstData.Sort();

                // Lists at or below QWJS entries are averaged whole, and the caller's trim counts
                // are ignored.
                if (lstData.Count <= QWJS)
                {
                    removeLow = 0;
                    removeHigh = 0;
                }

                decimal dSum = 0;
                // Because the list is ascending, removeLow skips from the front and removeHigh
                // from the back. Continuing the example with one of each trimmed, only 100 is
                // summed.
                for (int i = removeLow; i < lstData.Count - removeHigh; i++)
                {
                    dSum += lstData[i];
                }
                // If the trims cover the whole list, nothing is summed and the result is 0 rather
                // than a division error.
                if (lstData.Count - removeLow - removeHigh != 0)
                {
                    dSum /= (lstData.Count - removeLow - removeHigh);
                }

                // Both factors multiply the trimmed mean: 100 × 0.95 × 1 gives 95.
                dValue = Math.Round(dSum * XS1 * XS2, 2, MidpointRounding.AwayFromZero);

                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("KFGYJ"))//安徽的业绩-开发区网站算法（COPY）  铜陵
            {
                if (parlist.Count != 4)
                {
                    throw new Exception("函数[KFGYJ]参数个数错误");
                }
                #region 铜陵市 开发区网站算法（COPY）
                decimal K = Convert.ToDecimal(parlist[0]); //基准值
                decimal BGJ = Convert.ToDecimal(parlist[1]);  //报价系数
                decimal DYHX = Convert.ToDecimal(parlist[2]);  //下限比例
                decimal DYZX = Convert.ToDecimal(parlist[3]);  //上限比例

                // Despite the names, ParValue is the upper bound and AvgValue the lower bound,
                // both scaled from K.
                decimal ParValue = K * DYZX;  //上限值
                decimal AvgValue = K * DYHX;//下限值
                List<decimal> ljListValue = new List<decimal>();
                decimal dValue2;

                foreach (DataRowView rowView in this.m_dvDanWeiList)
                {
                    decimal dwYJ = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);
                    if (dwYJ >= AvgValue && dwYJ <= ParValue)
                    {
                        ljListValue.Add(dwYJ);
                    }
                }
                dValue2 = 0;
                // validNum starts at 1 so the final division still has a divisor when no fee falls
                // inside the bounds. In that case dValue2 stays 0 and the result is K × BGJ.
                int validNum = 1;
                if (ljListValue.Count > 0)
                {
                    ljListValue.Sort();

                    int remove_1 = 0;
                    int remove_2 = 2;
                    //如果合格投标人低于5家
                    if (ljListValue.Count <= 5)
                    {
                        remove_1 = 0;
                        remove_2 = 2;
                    }
                    else if (ljListValue.Count > 5 && ljListValue.Count <= 10)//如果合格投标人大于 5家低于等于10家
                    {
                        remove_1 = 1;
                        remove_2 = 3;
                    }
                    else if (ljListValue.Count > 10 && ljListValue.Count <= 20)//投标人大于 10家低于等于20家
                    {
                        remove_1 = 2;
                        remove_2 = 4;
                    }
                    else//如果合格投标人大于 20家
                    {
                        int ptj = 20;
                        remove_1 = 3;
                        remove_2 = 6;
                        // For more than twenty fees, remove_1 grows by one for each further block
                        // of ten. Thirty-five fees pass the 20 block, bump remove_1 to 4, and stop
                        // in the block from 30 to 40.
                        while (true)
                        {
                            if (ljListValue.Count > ptj && ljListValue.Count <= ptj + 10)
                            {
                                break;
                            }
                            else
                            {
                                remove_1 = remove_1 + 1;
                                ptj = ptj + 10;
                            }
                        }
                    }

                    //删除无效得算数
                    List<decimal> ljListWVale = new List<decimal>();
                    // Keeps indices remove_1 through Count − remove_1 − 1: eight sorted fees with
                    // remove_1 1 keep indices 1 to 6.
                    for (int i = remove_1; i < (ljListValue.Count - remove_1); i++)
                    {
                        ljListWVale.Add(ljListValue[i]);
                    }

                    // Draws without replacement, because each picked value is removed. The loop
                    // stops early if the trimmed list runs out, so fewer than remove_2 values can
                    // be summed.
                    for (; validNum <= remove_2; validNum++)
                    {
                        if (ljListWVale.Count == 0)
                        {
                            break;
                        }

                        int randValue = GetRandomIndex(ljListWVale.Count);
                        dValue2 = dValue2 + ljListWVale[randValue];
                        ljListWVale.RemoveAt(randValue);
                    }

                    // After the loop, validNum is one past the last successful draw. Subtracting
                    // one gives the number of values actually drawn, which is the divisor below.
                    validNum = validNum - 1;
                }

                // BGJ weights the base value against the mean of the random draws: K 110, BGJ 0.3
                // and a draw mean of 100 give 33 + 70 = 103. The random draws mean repeated calls
                // can return different results.
                dValue = K * BGJ + ((dValue2 / validNum) * (1 - BGJ));


                dValue = System.Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
                #endregion

                return true;
            }
            if (fname.ToUpper().Equals("YCZXZDHS"))//安徽的业绩-优秀与最低值  黄山
            {
                if (parlist.Count != 1)
                {
                    throw new Exception("函数[YCZXZD]参数个数错误");
                }

                #region 安徽定制计算规则

                decimal K = Convert.ToDecimal(parlist[0]);

                // Row-count tiers choose the helper's trailing integers: 0,0 below five rows, 1,1
                // up to twenty, 5,5 up to forty and 10,10 beyond.
                if (this.m_dvDanWeiList.Count < 5)//五家以下取平均值
                {
                    dValue = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0);
                }
                else if (this.m_dvDanWeiList.Count <= 20)
                {
                    dValue = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 1, 1);
                }
                else if (this.m_dvDanWeiList.Count <= 40)
                {
                    dValue = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 5, 5);
                }
                else
                {
                    dValue = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 10, 10);
                }

                // K is a percentage discount here, unlike in YCZXZD: an average of 200 with K 5
                // gives 190.
                dValue = dValue * (1 - K / 100);
                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                #endregion

                return true;
            }
            if (fname.ToUpper().Equals("PJEBL"))//安徽的业绩-平均额部分（和黄山）--宿州市
            {
                if (parlist.Count != 4)
                {
                    throw new Exception("函数[PJEBL]参数个数错误");
                }

                #region 安徽定制计算规则

                decimal AVGVal = 0;
                // Only strictly more rows than parlist[0] switch to the trimmed average. The third
                // and second arguments are passed in that order as the helper's trailing integers.
                if (this.m_dvDanWeiList.Count > Convert.ToDouble(parlist[0]))
                {
                    AVGVal = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", Convert.ToInt32(parlist[2]), Convert.ToInt32(parlist[1]));
                }
                else
                {
                    AVGVal = GetAverageValue(this.m_dvDanWeiList, "投标人监理报酬（万元）", 0, 0);
                }

                // The last argument is a percentage of the average: 200 × 95 / 100 gives 190.
                dValue = AVGVal * Convert.ToDecimal(parlist[3]) / 100;

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);

                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("PJYJ"))//安徽的业绩-平均——芜湖
            {
                if (parlist.Count != 2)
                {
                    throw new Exception("函数[PJYJ]参数个数错误");
                }

                #region 安徽定制计算规则

                decimal JAVG = Convert.ToDecimal(parlist[0]);

                decimal LVBL = Convert.ToDecimal(parlist[1]);

                // The threshold is LVBL percent of the first argument, and only fees strictly
                // below it are averaged. If none are below it, the result is 0.
                decimal ava = JAVG * LVBL / 100;
                decimal sum = 0;
                decimal count = 0;
                foreach (DataRowView rowView in this.m_dvDanWeiList)
                {
                    decimal yj = Convert.ToDecimal(rowView["投标人监理报酬（万元）"]);
                    if (yj < ava)
                    {
                        sum += yj;
                        count++;

                    }
                }

                dValue = count == 0 ? 0 : sum / count;

                dValue = Math.Round(dValue, 2, MidpointRounding.AwayFromZero);
                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("PJYJHZJZBL"))//安徽的业绩-芜湖市(业绩平均值和基准价的百分比)
            {
                if (parlist.Count != 1)
                {
                    throw new Exception("函数[PJYJHZJZBL]参数个数错误");
                }

                #region 安徽定制计算规则

                // Uses the base price fields rather than the row view. The percentage deviation is
                // scaled by the argument: price 95 against base 100 is a 5% deviation, and times 2
                // gives 10.
                decimal sign = Math.Abs(this.m_dTouBiaoPrice - this.m_dJiZhunZhi) / this.m_dJiZhunZhi * new decimal(100) * Convert.ToDecimal(parlist[0]);

                dValue = Math.Round(sign, 2, MidpointRounding.AwayFromZero);

                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("KCFWYJJZXG"))//安徽的业绩-科创城 体育馆算法 
            {
                // 此处不需要传入参数

                #region 安徽定制计算规则
                dValue = Math.Round(this.m_dTotalMark - (decimal.One - Math.Abs(this.m_dTouBiaoPrice - this.m_dJiZhunZhi) / this.m_dJiZhunZhi) * this.m_dTotalMark, 2, MidpointRounding.AwayFromZero);

                #endregion
                return true;
            }
            if (fname.ToUpper().Equals("CHHWLCZJSMHJ"))//安徽的业绩-滁州会展中心综合算法 
            {
                if (parlist.Count != 5)
                {
                    throw new Exception("函数[CHHWLCZJSMHJ]参数个数错误");
                }

                #region 安徽定制计算规则
                decimal a1 = Convert.ToDecimal(parlist[0]);
                decimal a2 = Convert.ToDecimal(parlist[1]);
                decimal a3 = Convert.ToDecimal(parlist[2]);
                decimal a4 = Convert.ToDecimal(parlist[3]);
                decimal a5 = Convert.ToDecimal(parlist[4]);

                //低于或高于基准价的指定倍数时，取2倍偏差值进入评分范围
                if (this.m_dTouBiaoPrice < a1 * a2 || this.m_dTouBiaoPrice > a1 * a3)
                {
                    m_ChaElv *= 2;
                }

                decimal scaledDeviation = new decimal(0);

                // Positive deviations scale by a4 and negative ones by their magnitude times a5,
                // and zero stays 0. Example: m_ChaElv −3 doubled to −6 with a5 0.5 gives 3.
                if (m_ChaElv > 0)
                {
                    scaledDeviation = m_ChaElv * Convert.ToDecimal(a4);
                }
                else if (m_ChaElv < 0)
                {
                    scaledDeviation = Math.Abs(m_ChaElv) * Convert.ToDecimal(a5);
                }


                // This branch does not round its result, unlike most of the others.
                dValue = scaledDeviation;

                #endregion
                return true;
            }
            // Reached only when no name above matched; dValue is left untouched.
            return false;
        }

        /// <summary>
        /// Returns a uniformly drawn index in [0, maxValue), or 0 for a non-positive bound, so
        /// callers can always index a non-empty list with it.
        /// </summary>
        private static int GetRandomIndex(int maxValue)
        {
            if (maxValue <= 0)
            {
                return 0;
            }

            byte[] bytes = new byte[4];
            // A new cryptographic generator is created and disposed on every call, and only four
            // of its bytes are used.
            using (System.Security.Cryptography.RNGCryptoServiceProvider rng = new System.Security.Cryptography.RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            // The four bytes are read as an unsigned integer and reduced modulo maxValue: with
            // maxValue 6, a draw of 20 gives index 2.
            return (int)(BitConverter.ToUInt32(bytes, 0) % (uint)maxValue);
        }
    }
}
