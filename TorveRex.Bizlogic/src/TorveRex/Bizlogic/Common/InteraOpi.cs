/*
 * Plain data records for messages and replies exchanged with outside components: get/set
 * properties only, with no behavior. None of them has a JsonProperty attribute, so Newtonsoft.Json
 * maps each property by its C# name and matches case-insensitively when reading.
 */
using NorvoBex;
using TorveRex.Bizlogic.Common;
using Newtonsoft.Json;
using System.Windows.Forms;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// Message is an int here, while QingBiaoInfo and SaveInfo keep Message as a string, so the
    /// same JSON field name carries different types across these classes.
    /// </summary>
    public class InteraInfo
    {
        // 消息状态，用于通知交互框架进行回调
        public int Message { get; set; }
        public string TaskName { get; set; }
        public string ParamData { get; set; }
        public string LogFilePath { get; set; }
        public string Content { get; set; }
    }

    #region
    /// <summary>
    /// Every field, dates included, is kept as a string; nothing here parses or checks the values.
    /// </summary>
    public class CaCerInfo
    {
        //CA返回用户信息
        public string CertSN { get; set; }
        public string CertUnitName { get; set; }
        public string CertValidDate { get; set; }
        public string CertConext { get; set; }
        public string SerialNo { get; set; }
        public string CertEncrypt { get; set; }
        public string DecryptSK { get; set; }
        public string SignData { get; set; }
        public string MachineKey { get; set; }
        public string ErrorInfo { get; set; }
    }

    public class AllOneInfo
    {
        // 枫蜂返回加密数据
        public string DogNum { get; set; }
        public string CompanyName { get; set; }
        public string ProductYXQ { get; set; }
        public string ErrorInfo { get; set; }

    }

    public class QingBiaoInfo
    {
        // 第三方清标标的返回
        public string Message { get; set; }
        public string ErrorInfo { get; set; }
    }

    /// <summary>
    /// The lower-case property names are written exactly as declared when serialized.
    /// </summary>
    public class HuiYuanInfo
    {
        // 会员信息返回
        public string msg { get; set; }
        public string danweitype { get; set; }

    }

    public class SaveInfo
    {
        // 标书加密
        public string Message { get; set; }
        public string ErrorInfo { get; set; }
    }

    public class LoginInfo
    {
        // 小区用户信息
        public string XiaoQuCode { get; set; }
        public string ErrorInfo { get; set; }
    }

    #endregion
}
