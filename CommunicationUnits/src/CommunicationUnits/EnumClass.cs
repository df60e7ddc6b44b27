/*
 * Holds shared enums: StatusCode is compared against numeric response codes, and CertStatus
 * numbers a certificate's stages from 0 (no record) to 5.
 */
namespace CommunicationUnits
{
    public class EnumClass
    {
        public enum StatusCode {
            成功=200,
            未授权=401,
            重定向=307,
            服务端报错=503
        }

        public enum ErrorCode {
            保存pin码=1001
        }

        public enum CertStatus {
            无记录=0,
            发起支付请求=1,
            已支付成功=2,
            证书下载成功=3,
            证书写入成功=4,
            证书更新成功=5
        }
    }
}
