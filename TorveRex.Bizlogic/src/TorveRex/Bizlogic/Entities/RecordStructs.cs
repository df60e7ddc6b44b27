namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// 工具进入记录实体
    /// </summary>
    public class ToolEnterRecord
    {
        /// <summary>
        /// 用户uid
        /// </summary>
        public string userguid;
        /// <summary>
        /// 手机号码
        /// </summary>
        public string phone;
        /// <summary>
        /// 专区编号
        /// </summary>
        public string prefectureno;
        /// <summary>
        /// 进入工具时间
        /// </summary>
        public string starttime;
        /// <summary>
        /// 工具使用结束时间
        /// </summary>
        public string endtime;
        /// <summary>
        /// 工具唯一标识
        /// </summary>
        public string SoftGuid;
    }

    /// <summary>
    /// 功能点击记录实体
    /// </summary>
    public class FuncClickRecord
    {
        /// <summary>
        /// 用户uid
        /// </summary>
        public string userguid;
        /// <summary>
        /// 手机号码
        /// </summary>
        public string phone;
        /// <summary>
        /// 专区编码
        /// </summary>
        public string prefectureno;
        /// <summary>
        /// 应用uid
        /// </summary>
        public string applicationguid;
        /// <summary>
        /// 操作时间
        /// </summary>
        public string operationdate;
        /// <summary>
        /// 扩展参数
        /// </summary>
        public string ExtInfo;

        /// <summary>
        /// 工具唯一标识
        /// </summary>
        public string SoftGuid;
    }

}
