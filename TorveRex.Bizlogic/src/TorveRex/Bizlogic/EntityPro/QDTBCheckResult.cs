using System.Collections.Generic;

namespace TorveRex.Bizlogic.EntityPro
{
    public class QDTBCheckResult
    {
        public List<QDTBCheckResultItem> ResultItem { get; set; }
    }

    /// <summary>
    /// Every field is text, XH included, so sorting by XH compares strings rather than numbers.
    /// </summary>
    public class QDTBCheckResultItem
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string XH { get; set; }
        /// <summary>
        /// 检查项
        /// </summary>
        public string CheckItems { get; set; }
        /// <summary>
        /// 检查结果
        /// </summary>
        public string Result { get; set; }
        /// <summary>
        /// 投标文件
        /// </summary>
        public string TBWJ { get; set; }
        /// <summary>
        /// 对应清单文件
        /// </summary>
        public string QDFile { get; set; }
    }
}
