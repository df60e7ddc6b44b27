using System;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

namespace ZaldaLio.Common.GMCryptoUti
{
    /// <summary>
    /// SM4 分组密码（GB/T 32907，128 位密钥与分组），由 Portable.BouncyCastle 的 SM4Engine 计算。
    /// </summary>
    public class SM4
    {
        public const int SM4_ENCRYPT = 1;
        public const int SM4_DECRYPT = 0;

        /// <summary>设定加密密钥（16 字节）。</summary>
        public void sm4_setkey_enc(SM4_Context ctx, byte[] key)
        {
            ctx.mode = SM4_ENCRYPT;
            ctx.key = CheckKey(key);
        }

        /// <summary>设定解密密钥（16 字节）。</summary>
        public void sm4_setkey_dec(SM4_Context ctx, byte[] key)
        {
            ctx.mode = SM4_DECRYPT;
            ctx.key = CheckKey(key);
        }

        /// <summary>ECB 模式加/解密；ctx.isPadding 时加密补 PKCS#7、解密去除。</summary>
        public byte[] sm4_crypt_ecb(SM4_Context ctx, byte[] input)
        {
            return Run(ctx, new SM4Engine(), new KeyParameter(ctx.key), input);
        }

        /// <summary>CBC 模式加/解密（iv 16 字节）；ctx.isPadding 时加密补 PKCS#7、解密去除。</summary>
        public byte[] sm4_crypt_cbc(SM4_Context ctx, byte[] iv, byte[] input)
        {
            return Run(ctx, new CbcBlockCipher(new SM4Engine()), new ParametersWithIV(new KeyParameter(ctx.key), iv), input);
        }

        private static byte[] Run(SM4_Context ctx, IBlockCipher cipher, ICipherParameters parameters, byte[] input)
        {
            if (ctx.key == null)
            {
                throw new InvalidOperationException("SM4 key not set");
            }
            BufferedBlockCipher buffered = ctx.isPadding
                ? new PaddedBufferedBlockCipher(cipher, new Pkcs7Padding())
                : new BufferedBlockCipher(cipher);
            buffered.Init(ctx.mode == SM4_ENCRYPT, parameters);
            return buffered.DoFinal(input);
        }

        private static byte[] CheckKey(byte[] key)
        {
            if (key == null || key.Length != 16)
            {
                throw new ArgumentException("SM4 key must be 16 bytes", "key");
            }
            return (byte[])key.Clone();
        }
    }
}
