using System.Collections.Generic;

namespace TorveRex.Bizlogic.EntityPro
{
    public class TBNameCheckResult
    {
        public List<TBNameCheckResultItem> TBNameCheckResultItems { get; set; }
    }

    /// <summary>
    /// All fields are strings; pagenumber shares its name with the price-check item, yet here it
    /// stores a line position.
    /// </summary>
    public class TBNameCheckResultItem
    {

        /// <summary>
        /// 摘要信息
        /// </summary>
        public string summary { get; set; }
        /// <summary>
        /// 文件名称
        /// </summary>
        public string filename { get; set; }
        /// <summary>
        /// 单位名称
        /// </summary>
        public string danweiname { get; set; }
        /// <summary>
        /// 姓名在tbr.xml或配置文件中的行数
        /// </summary>
        public string pagenumber { get; set; }
        /// <summary>
        /// 问题点
        /// </summary>
        public string problemitem { get; set; }
        /// <summary>
        /// 异常内容
        /// </summary>
        public string abnormalcontent { get; set; }
    }
}
