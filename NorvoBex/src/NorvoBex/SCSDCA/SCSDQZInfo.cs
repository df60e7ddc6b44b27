using System.Runtime.Serialization.Formatters.Binary;
using System.Security;
using System.Drawing.Imaging;

namespace NorvoBex.SCSDCA
{
    /// <summary>
    /// 签章信息
    /// </summary>
    public class SCSDQZInfo
    {
        /// <summary>
        /// 签章序号
        /// </summary>
        public string index;
        /// <summary>
        /// 签章名称
        /// </summary>
        public string sealname;
        /// <summary>
        /// 签章图片,png
        /// </summary>
        public string sealimg;
        /// <summary>
        /// 类型:印章SEAL、印模（PIC）
        /// </summary>
        public string sealtype;
        /// <summary>
        /// 签章数据，base64
        /// </summary>
        public string sealdata;
        /// <summary>
        /// 签章标识
        /// </summary>
        public string sealguid;
        /// <summary>
        /// 签章的验证类型：medicare/usbkey默认，private（自己私钥）
        /// </summary>
        public string encrypttype;
        /// <summary>
        /// 签名证书
        /// </summary>
        public string signcert;
        /// <summary>
        /// 处理标识图片类型  Local 本地文件/Base64 64位/Web 网络图片
        /// </summary>
        public string dealimgtype;
        /// <summary>
        /// 盖章时间
        /// </summary>
        public string sealtime;
        /// <summary>
        /// 印章名称
        /// </summary>
        public string certname;
        /// <summary>
        /// 图片高度
        /// </summary>
        public string sealPicH;
        /// <summary>
        /// 图片宽度
        /// </summary>
        public string sealPicW;
    }
}
