/*
 * Supplies the filter and projection helpers this control uses over bid records. One group matches
 * a record's area code against the global project's area code. The other group gives Below, Above
 * and Equal tests for two record kinds. Each test compares either a stripped percentage string or
 * the unit price minus the total price with the number typed in xflTextBox. The tests read the
 * textbox on every call, so its text must parse as a number in the current culture whenever they
 * run.
 */
using DSkin.Controls;
using Alvorio.QB;
using Alvorio.QB.QingBiaoModel;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using TalmeLia.QingBiao.Control.Template;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Text;
using System.Windows.Forms;

namespace TalmeLia.QingBiao.Control.Component
{
    public partial class QBResultKZJBJ : DSkinUserControl
    {
        /// <summary>
        /// Returns false for a record with no area code instead of throwing; otherwise it is an
        /// ordinal, case-sensitive match against the current global project's code.
        /// </summary>
        private static bool IsSameArea(QingBiaoInfo x)
        {
            return x.AreaCode != null && x.AreaCode.Equals(GlobalQingBiao.gPro.AreaCode);
        }

        private static string GetAreaCode(QingBiaoInfo o)
        {
            return o.AreaCode;
        }

        /// <summary>
        /// Prefixes the given text with a fixed resource label.
        /// </summary>
        private static string PrependLabel(string d)
        {
            return ResourceStrings.StringTable.GetString(14382) + d;
        }

        /// <summary>
        /// Removes a resource string from the percentage text and parses what remains. The
        /// threshold is the textbox text with another resource string prepended before parsing,
        /// unlike the Above and Equal variants, which parse the text as typed. A null
        /// ShowUnitPercent throws, and unparsable text throws FormatException.
        /// </summary>
        private bool IsTbPercentBelow(QingBiao_Data_KzjBj_TbDj x)
        {
            return Convert.ToDouble(x.ShowUnitPercent.Replace(ResourceStrings.StringTable.GetString(14390), "")) < Convert.ToDouble(ResourceStrings.StringTable.GetString(14396) + xflTextBox.Text);
        }

        private bool IsTbPercentAbove(QingBiao_Data_KzjBj_TbDj x)
        {
            return Convert.ToDouble(x.ShowUnitPercent.Replace(ResourceStrings.StringTable.GetString(14402), "")) > Convert.ToDouble(xflTextBox.Text);
        }

        private bool IsTbPercentEqual(QingBiao_Data_KzjBj_TbDj x)
        {
            // Uses exact double equality, so "12.50" after stripping matches textbox text "12.5".
            return Convert.ToDouble(x.ShowUnitPercent.Replace(ResourceStrings.StringTable.GetString(14408), "")) == Convert.ToDouble(xflTextBox.Text);
        }

        private bool IsCsfPercentBelow(QingBiao_Data_KzjBj_CsfDj x)
        {
            return Convert.ToDouble(x.ShowUnitPercent.Replace(ResourceStrings.StringTable.GetString(14414), "")) < Convert.ToDouble(ResourceStrings.StringTable.GetString(14420) + xflTextBox.Text);
        }

        private bool IsCsfPercentAbove(QingBiao_Data_KzjBj_CsfDj x)
        {
            return Convert.ToDouble(x.ShowUnitPercent.Replace(ResourceStrings.StringTable.GetString(14426), "")) > Convert.ToDouble(xflTextBox.Text);
        }

        private bool IsCsfPercentEqual(QingBiao_Data_KzjBj_CsfDj x)
        {
            return Convert.ToDouble(x.ShowUnitPercent.Replace(ResourceStrings.StringTable.GetString(14432), "")) == Convert.ToDouble(xflTextBox.Text);
        }

        private bool IsTbPriceGapBelow(QingBiao_Data_KzjBj_TbDj x)
        {
            // Converts unit price and total price separately, then subtracts: for 120 and 100 the
            // gap of 20 is compared with the parsed threshold.
            return Convert.ToDouble(x.ZongHeUnitPrice) - Convert.ToDouble(x.ZongHeTotalPrice) < Convert.ToDouble(ResourceStrings.StringTable.GetString(14438) + xflTextBox.Text);
        }

        private bool IsTbPriceGapAbove(QingBiao_Data_KzjBj_TbDj x)
        {
            return Convert.ToDouble(x.ZongHeUnitPrice) - Convert.ToDouble(x.ZongHeTotalPrice) > Convert.ToDouble(xflTextBox.Text);
        }

        private bool IsTbPriceGapEqual(QingBiao_Data_KzjBj_TbDj x)
        {
            return Convert.ToDouble(x.ZongHeUnitPrice) - Convert.ToDouble(x.ZongHeTotalPrice) == Convert.ToDouble(xflTextBox.Text);
        }

        private bool IsCsfPriceGapBelow(QingBiao_Data_KzjBj_CsfDj x)
        {
            // Subtracts the two fields first and converts only their difference to double.
            return Convert.ToDouble(x.ZongHeUnitPrice - x.ZongHeTotalPrice) < Convert.ToDouble(ResourceStrings.StringTable.GetString(14444) + xflTextBox.Text);
        }

        private bool IsCsfPriceGapAbove(QingBiao_Data_KzjBj_CsfDj x)
        {
            return Convert.ToDouble(x.ZongHeUnitPrice - x.ZongHeTotalPrice) > Convert.ToDouble(xflTextBox.Text);
        }

        private bool IsCsfPriceGapEqual(QingBiao_Data_KzjBj_CsfDj x)
        {
            return Convert.ToDouble(x.ZongHeUnitPrice - x.ZongHeTotalPrice) == Convert.ToDouble(xflTextBox.Text);
        }
    }
}
