namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// 客户端硬件信息存储实体
    /// </summary>
    public class HardwareInfo
    {
        /// <summary>
        /// 当前IP
        /// </summary>
        public string ip;
        /// <summary>
        /// CPU序列号
        /// </summary>
        public string cpuid;
        /// <summary>
        /// 硬件序列号
        /// </summary>
        public string diskid;
        /// <summary>
        /// 网卡地址
        /// </summary>
        public string mac;
        /// <summary>
        /// 当前操作系统
        /// </summary>
        public string os;
        /// <summary>
        /// 操作系统位数
        /// </summary>
        public int cpubit;
        /// <summary>
        /// 专区编码
        /// </summary>
        public string epguid;
        /// <summary>
        /// 操作时间
        /// </summary>
        public string operationdate;
        /// <summary>
        /// 软件编码
        /// </summary>
        public string toolname;
        /// <summary>
        /// 辖区编码
        /// </summary>
        public string xiaqucode;
        /// <summary>
        /// 工具唯一标识
        /// </summary>
        public string softguid;

        /// <summary>
        /// 工具安装日期
        /// </summary>
        public string installdate;

        /// <summary>
        /// 工具当前版本
        /// </summary>
        public string version;
    }
}
