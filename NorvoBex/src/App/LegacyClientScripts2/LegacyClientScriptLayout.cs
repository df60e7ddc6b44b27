/*
 * Supplies a legacy certificate-authority client variant to the same CaCertificateProvider3 hooks,
 * and the class is marked obsolete. Its script builder reads the current HTTP request, when there
 * is one, to make a path-plus-millisecond fragment and splices it into fixed StringTable lines.
 * The inherited UseCustomLayOut flag picks which line sequence is used. Object markup and the pin
 * check return fixed content, and each call builds fresh output without storing anything on the
 * instance.
 */
using CertificateProvider5;

namespace App.LegacyClientScripts2
{
    /// <summary>
    /// The attribute marks the class as withdrawn, so code that still refers to it gets an obsolete
    /// warning.
    /// </summary>
    [System.Obsolete("作废，具体咨询CA组")]
    internal class LegacyClientScriptLayout : CaCertificateProvider3
    {
        /// <summary>
        /// Fixed code for this variant, distinct from the 116 used by the newer layout.
        /// </summary>
        public override int CAType()
        {
            return 111;
        }
        public override System.Text.StringBuilder EpClientJS()
        {
            var sbf = new System.Text.StringBuilder();
            // Stays empty when there is no HttpContext, for example outside a request; the table
            // strings around it are then joined with nothing between them.
            var epevCheck = "";
            if (System.Web.HttpContext.Current != null)
            {
                // Joins the application's virtual root, a table string, the millisecond part of
                // the current time and another table string. Millisecond runs from 0 to 999, so at
                // 10:15:02.347 the number part is "347"; the fragment changes from call to call
                // but can repeat.
                epevCheck = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + System.DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
            }
            // The custom layout has 21 lines, and epevCheck is spliced only into the last one.
            if (UseCustomLayOut)
            {
                sbf.AppendLine(StringTable.StringTable.GetString2(1146498));
                sbf.AppendLine(StringTable.StringTable.GetString2(958872));
                sbf.AppendLine(StringTable.StringTable.GetString2(1146728));
                sbf.AppendLine(StringTable.StringTable.GetString2(1147470));
                sbf.AppendLine(StringTable.StringTable.GetString2(960152));
                sbf.AppendLine(StringTable.StringTable.GetString2(976276));
                sbf.AppendLine(StringTable.StringTable.GetString2(960966));
                sbf.AppendLine(StringTable.StringTable.GetString2(1148216));
                sbf.AppendLine(StringTable.StringTable.GetString2(961560));
                sbf.AppendLine(StringTable.StringTable.GetString2(961802));
                sbf.AppendLine(StringTable.StringTable.GetString2(1148766));
                sbf.AppendLine(StringTable.StringTable.GetString2(1149072));
                sbf.AppendLine(StringTable.StringTable.GetString2(1149396));
                sbf.AppendLine(StringTable.StringTable.GetString2(962862));
                sbf.AppendLine(StringTable.StringTable.GetString2(1149728));
                sbf.AppendLine(StringTable.StringTable.GetString2(963416));
                sbf.AppendLine(StringTable.StringTable.GetString2(963928));
                sbf.AppendLine(StringTable.StringTable.GetString2(1150934));
                sbf.AppendLine(StringTable.StringTable.GetString2(965444));
                sbf.AppendLine(StringTable.StringTable.GetString2(1152616));
                sbf.AppendLine(StringTable.StringTable.GetString2(1153392) + epevCheck + StringTable.StringTable.GetString2(1154226));
            }
            else
            {
                // The default layout has 20 lines and shares several entries with the custom
                // branch, but it places epevCheck in two lines, the fifteenth and the eighteenth.
                sbf.AppendLine(StringTable.StringTable.GetString2(1146498));
                sbf.AppendLine(StringTable.StringTable.GetString2(958872));
                sbf.AppendLine(StringTable.StringTable.GetString2(1154874));
                sbf.AppendLine(StringTable.StringTable.GetString2(1147470));
                sbf.AppendLine(StringTable.StringTable.GetString2(960152));
                sbf.AppendLine(StringTable.StringTable.GetString2(976276));
                sbf.AppendLine(StringTable.StringTable.GetString2(1047630));
                sbf.AppendLine(StringTable.StringTable.GetString2(1155618));
                sbf.AppendLine(StringTable.StringTable.GetString2(1048660));
                sbf.AppendLine(StringTable.StringTable.GetString2(1048994));
                sbf.AppendLine(StringTable.StringTable.GetString2(1156220));
                sbf.AppendLine(StringTable.StringTable.GetString2(1156618));
                sbf.AppendLine(StringTable.StringTable.GetString2(1049804));
                sbf.AppendLine(StringTable.StringTable.GetString2(982308));
                sbf.AppendLine(StringTable.StringTable.GetString2(1157022) + epevCheck + StringTable.StringTable.GetString2(1157284));
                sbf.AppendLine(StringTable.StringTable.GetString2(963416));
                sbf.AppendLine(StringTable.StringTable.GetString2(963928));
                sbf.AppendLine(StringTable.StringTable.GetString2(1158494) + epevCheck + StringTable.StringTable.GetString2(1159064));
                sbf.AppendLine(StringTable.StringTable.GetString2(1160318));
                sbf.AppendLine(StringTable.StringTable.GetString2(1160448));
            }
            return sbf;
        }
        /// <summary>
        /// Object markup is three table strings, appended in this order.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            var sbf = new System.Text.StringBuilder();
            sbf.AppendLine(StringTable.StringTable.GetString2(973066));
            sbf.AppendLine(StringTable.StringTable.GetString2(247480));
            sbf.AppendLine(StringTable.StringTable.GetString2(1054750));
            return sbf;
        }

        /// <summary>
        /// Returns 2 whatever userPin holds, null included; the argument is not read.
        /// </summary>
        public override int CheckUserPin(string userPin)
        {
            return 2;
        }
    }
}
