using System.Collections.Generic;
using TorveRex.Bizlogic.Entities;

namespace TorveRex.Bizlogic.EntityPro
{
    public class SealCheckResult
    {
        public List<SealCheckResultItem> ResultItem { get; set; }
    }

    /// <summary>
    /// Every field, including the sequence number Xh, is text, so sorting by Xh compares strings:
    /// "10" sorts before "9".
    /// </summary>
    public class SealCheckResultItem
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string Xh { get; set; }
        /// <summary>
        /// 标题名
        /// </summary>
        public string NodeName { get; set; }
        /// <summary>
        /// 是否需要签章
        /// </summary>
        public string IsNeedQianZhang { get; set; }
        /// <summary>
        /// 结果
        /// </summary>
        public string Result { get; set; }
        /// <summary>
        /// 印章情况
        /// </summary>
        public string SignSituation { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public string Detail { get; set; }
    }

    /// <summary>
    /// Each detail carries one SignCheckResult; several findings for one file need several
    /// SealCheckDetail objects.
    /// </summary>
    public class SealCheckDetail
    {
        /// <summary>
        /// 签名盖章结果可能多个，如1页不完整，2页没签字，等
        /// </summary>
        public BSCheckEntity.SignCheckResult SignCheckResult { get; set; }
        /// <summary>
        /// 明细
        /// </summary>
        public string Detail { get; set; }
    }
}
