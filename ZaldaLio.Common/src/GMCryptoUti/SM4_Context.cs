namespace ZaldaLio.Common.GMCryptoUti
{
    /// <summary>
    /// SM4 运算上下文：方向（1 加密、0 解密）、是否 PKCS#7 填充，以及 sm4_setkey_* 设定的密钥。
    /// </summary>
    public class SM4_Context
    {
        public int mode = 1;

        public bool isPadding = true;

        internal byte[] key;
    }
}
