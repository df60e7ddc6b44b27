using System.Collections.Generic;

namespace TorveRex.Bizlogic.EntityPro
{
    public class TBPriceCheckResult
    {
        public List<TBPriceCheckResultItem> TBPriceCheckResultItems { get; set; }
    }

    /// <summary>
    /// uppercase and lowercase carry the amount in Chinese capital numerals and in ordinary
    /// figures, both as text, so any comparison between them is done elsewhere.
    /// </summary>
    public class TBPriceCheckResultItem
    {

        /// <summary>
        /// 大写文字
        /// </summary>
        public string uppercase { get; set; }
        /// <summary>
        /// 摘要信息
        /// </summary>
        public string summary { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string filename { get; set; }
        /// <summary>
        /// 小写文字
        /// </summary>
        public string lowercase { get; set; }
        /// <summary>
        /// 金额在报价文件的中的页码
        /// </summary>
        public string pagenumber { get; set; }
        /// <summary>
        /// 问题项
        /// </summary>
        public string problemitem { get; set; }
    }
}
