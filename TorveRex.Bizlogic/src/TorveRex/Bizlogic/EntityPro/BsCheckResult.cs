/*
 * Holds the check output for one bidding unit. It has fixed CheckResult slots for the link,
 * signature, form, price and name checks, and a dictionary of extra named results that starts
 * empty with each new instance.
 */
using System.Collections.Generic;

namespace TorveRex.Bizlogic.EntityPro
{
    /// <summary>
    /// 标段系统检测
    /// </summary>
    public class BSCheckResult
    {
        public string TBDW;
        public string UnitOrgNum;
        public CheckResult PDFLink;
        public CheckResult PDFSign;
        public CheckResult TBFileForm;
        public CheckResult TBPriceCheck;//输出单位投标报价数据
        public CheckResult TBNameCheck;//输出职务人员姓名
        public Dictionary<string, CheckResult> Result = new Dictionary<string, CheckResult>();
    }

    public class CheckResult
    {
        public bool result;
        public string content;
    }
}
