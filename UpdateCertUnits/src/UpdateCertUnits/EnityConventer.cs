using Newtonsoft.Json;

namespace UpdateCertUnits
{
    /// <summary>
    /// 设备端数据实体
    /// </summary>
    public class DeviceDataEnity
    {
        /// <summary>
        /// 设备编号
        /// </summary>
        public string deviceNum { get; set; }
        /// <summary>
        /// 签名证书
        /// </summary>
        public string signatureCert { get; set; }
        /// <summary>
        /// 狗号
        /// </summary>
        public string dogNum { get; set; }

        /// <summary>
        /// 加密证书
        /// </summary>
        public string encryptionCert { get; set; }

        /// <summary>
        /// 设备DN值
        /// </summary>
        [JsonProperty("dn")]
        public string distinguishedName { get; set; }
    }

    /// <summary>
    /// 设备端P10数据实体
    /// </summary>
    public class DeviceDataEnity_P10 : DeviceDataEnity
    {
        /// <summary>
        /// PKCS10证书申请文件
        /// </summary>
        [JsonProperty("p10")]
        public string P10Request { get; set; }
    }

    /// <summary>
    /// 支付端数据实体
    /// </summary>
    public class ZhiFuDataEnity : DeviceDataEnity
    {
        /// <summary>
        /// 续费时长
        /// </summary>
        public string renewalDuration { get; set; }
        /// <summary>
        /// 渠道号
        /// </summary>
        public string paywaycode { get; set; }
        /// <summary>
        /// 服务到期时间
        /// </summary>
        public string endtime { get; set; }
    }

    /// <summary>
    /// 订单申请实体
    /// </summary>
    public class OrderDataEnity
    {
        /// <summary>
        /// 商户订单号
        /// </summary>
        public string merchantorderno { get; set; }
        /// <summary>
        /// 渠道号
        /// </summary>
        public string paywaycode { get; set; }
    }

    #region 证书更新状态通知
    /// <summary>
    /// Certificate update status notification. It does not derive from DeviceDataEnity, so of the
    /// device fields it carries only deviceNum and signatureCert, not dogNum, encryptionCert or dn.
    /// None of its members has a JsonProperty attribute, so Newtonsoft.Json reads and writes each
    /// one under its declared name, and renaming a property changes its JSON key. Here status is a
    /// plain string, not a StatusEnity or any other IStatus type.
    /// </summary>
    public class CAStatusEnity
    {
        /// <summary>
        /// 状态
        /// </summary>
        public string status { get; set; }
        /// <summary>
        /// 日志
        /// </summary>
        public string logs { get; set; }
        /// <summary>
        /// 设备编号
        /// </summary>
        public string deviceNum { get; set; }
        /// <summary>
        /// 签名证书
        /// </summary>
        public string signatureCert { get; set; }
    }
    #endregion

    /// <summary>
    /// 结果集
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="R"></typeparam>
    public class ResultEnity<T, R> where T : ICustom where R : IStatus
    {
        /// <summary>
        /// Controls
        /// </summary>
        public string controls { get; set; }
        /// <summary>
        /// Custom
        /// </summary>
        public T custom { get; set; }

        /// <summary>
        /// Status
        /// </summary>
        public R status { get; set; }
    }

    /// <summary>
    /// 结果集
    /// </summary>
    /// <typeparam name="R"></typeparam>
    public class ResultEnity<R> where R : IStatus
    {
        /// <summary>
        /// Controls
        /// </summary>
        public string controls { get; set; }
        /// <summary>
        /// Custom
        /// </summary>
        public string custom { get; set; }

        /// <summary>
        /// StatusEnity
        /// </summary>
        public R status { get; set; }
    }

    /// <summary>
    /// 状态实体
    /// </summary>
    public class StatusEnity : IStatus
    {
        /// <summary>
        /// 状态编码
        /// </summary>
        public string code { get; set; }

        /// <summary>
        /// 状态文本
        /// </summary>
        public string text { get; set; }
    }

    /// <summary>
    /// 状态实体
    /// </summary>
    public class PayStatusEnity : IStatus
    {
        /// <summary>
        /// 支付状态
        /// </summary>
        public string paystatus { get; set; }

        /// <summary>
        /// 描述
        /// </summary>
        public string text { get; set; }
    }

    /// <summary>
    /// 订单Custom
    /// </summary>
    public class CertStatusCustomEnity : ICustom
    {
        /// <summary>
        /// 状态
        /// </summary>
        public string status { get; set; }

        /// <summary>
        /// renewal_signature_cert
        /// </summary>
        public string renewalSignatureCert { get; set; }

        /// <summary>
        /// renewal_encryption_cert
        /// </summary>
        public string renewalEncryptionCert { get; set; }

        /// <summary>
        /// renewal_encryption_private_key
        /// </summary>
        public string renewalEncryptionPrivateKey { get; set; }
    }

    /// <summary>
    /// 订单Custom
    /// </summary>
    public class UpdateCertCustomEnity : ICustom
    {
        /// <summary>
        /// serialNo
        /// </summary>
        public string serialNo { get; set; }
        /// <summary>
        /// startTime
        /// </summary>
        public string startTime { get; set; }

        /// <summary>
        /// endTime
        /// </summary>
        public string endTime { get; set; }
        /// <summary>
        /// renewal_signature_cert
        /// </summary>
        public string renewalSignatureCert { get; set; }

        /// <summary>
        /// renewal_encryption_cert
        /// </summary>
        public string renewalEncryptionCert { get; set; }

        /// <summary>
        /// renewal_encryption_private_key
        /// </summary>
        public string renewalEncryptionPrivateKey { get; set; }
    }

    /// <summary>
    /// 支付Custom
    /// </summary>
    public class ZhiFuCustomEnity : ICustom
    {
        /// <summary>
        /// 资金通商户订单号
        /// </summary>
        public string merchantorderno { get; set; }

        /// <summary>
        /// 二维码内容
        /// </summary>
        public string codeurl { get; set; }
    }
}
