namespace NorvoBex.JSSEPCA
{
    /// <summary>
    /// Plain holder of one seal's details, all kept as strings, so no field is parsed,
    /// range-checked or required here; any value, including null, passes through as given.
    /// </summary>
    public class JSQZInfo
    {
        /// <summary>
        /// 序号
        /// </summary>
        public string index;
        /// <summary>
        /// 印章名称
        /// </summary>
        public string sealname;
        /// <summary>
        /// 印章图片
        /// </summary>
        public string sealimg;
        /// <summary>
        /// 签名类型
        /// </summary>
        public string sealtype;
        /// <summary>
        /// 签名值密文
        /// </summary>
        public string sealdata;
        /// <summary>
        /// 印章唯一标识
        /// </summary>
        public string sealguid;
        /// <summary>
        /// 签章加密类型
        /// </summary>
        public string encrypttype;
        /// <summary>
        /// 证书
        /// </summary>
        public string signcert;
        public string dealimgtype;
        /// <summary>
        /// 盖章时间
        /// </summary>
        public string sealtime;
        /// <summary>
        /// 数字证书持有者名称
        /// </summary>
        public string certname;
        /// <summary>
        /// Height and width are stored as text, with no unit fixed by this class.
        /// </summary>
        public string sealPicH;
        public string sealPicW;
    }
}
