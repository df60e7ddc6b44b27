using System.Collections.Generic;

namespace TorveRex.Bizlogic.EntityPro
{
    public class QBCheckResult
    {
        /// <summary>
        /// 清标检查结果，以JSON格式传输，具体参照通用清标方案格式
        /// </summary>
        public Anbiaoformat anbiaoformat { get; set; }
    }

    /// <summary>
    /// With default Newtonsoft.Json settings the lower-case member names become the JSON keys, so
    /// renaming a member changes the format read and written.
    /// </summary>
    public class Anbiaoformat
    {
        public List<QBCheckResultItem> sites { get; set; }
    }

    public class QBCheckResultItem
    {
        /// <summary>
        /// 标段名称
        /// </summary>
        public string sitename { get; set; }
        /// <summary>
        /// 检查项列表
        /// </summary>
        public List<QBCheckResultItemNode> nodes { get; set; }
    }

    /// <summary>
    /// Every member is text, isRenGong included, so its values are whatever the JSON carries.
    /// </summary>
    public class QBCheckResultItemNode
    {
        /// <summary>
        /// 检查项编码
        /// </summary>
        public string NodeCode { get; set; }
        /// <summary>
        /// 检查项名称
        /// </summary>
        public string NodeName { get; set; }
        /// <summary>
        /// 检查项不符合值
        /// </summary>
        public string NodeValue { get; set; }
        /// <summary>
        /// 是否需要人工确认
        /// 例如图片盖章类型判断，如果版本最新则无法准确判断盖章数量及与实质不符合的盖章，需要人工确认
        /// </summary>
        public string isRenGong { get; set; }
        /// <summary>
        /// 检查结果
        /// 检查结果需要说明到明细位置，指明问题点（链接到问题位置）
        /// </summary>
        public string CheckResult { get; set; }
        /// <summary>
        /// 优化结果
        /// </summary>
        public string OptimizeResult { get; set; }
    }
}
