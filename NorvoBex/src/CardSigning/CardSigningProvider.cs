using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.CompilerServices;
using CardSigning;

namespace CardSigning
{
    internal class CardSigningProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>2为加密证书 其他为非加密证书</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CAType()
        {
            // Any value other than 2 means a non-encryption certificate, so 0 reports the default
            // type.
            return 0;
        }
        /// <summary>
        /// 校验用户PIN码
        /// </summary>
        /// <param name="pin">pin码</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string pin)
        {
            //1 成功
            //2 未插入KEY 或证书
            //3 口令错误
            //4 证书过期
            //5 证书作废
            return 2;
        }
        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns>0：国密 1：广密</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetCerType()
        {
            // 0 selects the first certificate type listed in the return description.
            return 0;
        }
        /// <summary>
        /// 获取厂商标识
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string[] GetProgID()
        {
            // Returns null rather than an empty array, so a caller that iterates the vendor
            // identifiers must check for null first.
            return null;
        }
        /// <summary>
        /// 对数据进行签名
        /// </summary>
        /// <param name="pin">pin码</param>
        /// <param name="data">数据</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string SignData(string pin,short data)
        {
            // An empty string, not an exception, is the result whatever pin and data are given.
            return "";
        }
        /// <summary>
        /// 获取证书的单位名称
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
        {
            // Empty rather than null, so callers can use the result without a null check.
            return "";
        }
    }
}
