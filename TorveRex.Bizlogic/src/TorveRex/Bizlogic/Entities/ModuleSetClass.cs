namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// 二级功能类型列表
    /// </summary>
    public class ModuleSetClass
    {
        /// <summary>
        /// 功能模块名称
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// 功能模块guid
        /// </summary>
        public string ApplicationGuid { get; set; }

        /// <summary>
        /// 功能模块类型
        /// </summary>
        public string ApplicationType { get; set; }

        /// <summary>
        /// 模块是否启用
        /// </summary>
        public bool IsChecked { get; set; }

        /// <summary>
        /// 模块顺序
        /// </summary>
        public int SelOrderNum { get; set; }
    }
}
