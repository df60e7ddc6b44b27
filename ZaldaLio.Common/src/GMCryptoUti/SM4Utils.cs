using System;
using System.Text;

namespace ZaldaLio.Common.GMCryptoUti
{
    /// <summary>
    /// 字符串 SM4 加解密（国密模式下 CryptData 代替 Trip3DES 使用）：与 Trip3DES 相同的约定——
    /// 密钥为口令的 MD5（16 字节），ECB、PKCS#7 填充，UTF-8 文本，密文为 Base64。
    /// </summary>
    public class SM4Utils
    {
        public string EncryptString(string plainText, string key)
        {
            SM4_Context ctx = new SM4_Context();
            ctx.isPadding = true;
            SM4 sm4 = new SM4();
            sm4.sm4_setkey_enc(ctx, KeyOf(key));
            return Convert.ToBase64String(sm4.sm4_crypt_ecb(ctx, Encoding.UTF8.GetBytes(plainText)));
        }

        public string DecryptString(string cipherText, string key)
        {
            SM4_Context ctx = new SM4_Context();
            ctx.isPadding = true;
            SM4 sm4 = new SM4();
            sm4.sm4_setkey_dec(ctx, KeyOf(key));
            return Encoding.UTF8.GetString(sm4.sm4_crypt_ecb(ctx, Convert.FromBase64String(cipherText)));
        }

        private static byte[] KeyOf(string key)
        {
            return System.Security.Cryptography.MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(key));
        }
    }
}
