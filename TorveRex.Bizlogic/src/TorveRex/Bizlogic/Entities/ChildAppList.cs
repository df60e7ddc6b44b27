namespace TorveRex.Bizlogic.Entities
{
    /// <summary>
    /// 子模块实体类
    /// </summary>
    public class ChildAppList
    {
        /// <summary>
        /// 父模块guid
        /// </summary>
        public string parentguid;
        /// <summary>
        /// 应用guid
        /// </summary>
        public string applicationguid;
        /// <summary>
        /// 功能模块guid
        /// </summary>
        public string functionguid;
        /// <summary>
        /// 应用名称
        /// </summary>
        public string applicationname;
        /// <summary>
        /// 应用编号
        /// </summary>
        public string applicationno;
        /// <summary>
        /// 是否使用链接
        /// </summary>
        public string isuselink;
        /// <summary>
        /// 应用url
        /// </summary>
        public string applicationurl;
        /// <summary>
        /// 是否使用
        /// </summary>
        public string isuse;
        /// <summary>
        /// 是否需要登录才能使用
        /// </summary>
        public string isneededlogin;
        /// <summary>
        /// 是否需要VIP
        /// </summary>
        public string isneededvip;
        /// <summary>
        /// 是否需要beta
        /// </summary>
        public string isneededbeta;

        /// <summary>
        /// 功能模块打开前是否需要同意协议
        /// {0:不需要}
        /// {1:需要}
        /// </summary>
        public string isneedagree;
        /// <summary>
        /// 模块前需要同意的协议文本内容
        /// </summary>
        public string agreement;

        /// <summary>
        /// 登录模式：
        /// {0:其他模块登录}
        /// {1:券宝工具统一登录}
        /// </summary>
        public string loginmode;
    }
}
