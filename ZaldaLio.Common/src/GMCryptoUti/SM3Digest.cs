using System;
using System.Text;

namespace ZaldaLio.Common.GMCryptoUti
{
    /// <summary>
    /// SM3 digest (GB/T 32905), used as new SM3Digest(), BlockUpdate, GetDigestSize (32 bytes) and
    /// DoFinal by TBToolLevelUpTool's BiaoqHelper and MessageObject's FenlaRexHelper; the hashing is
    /// Portable.BouncyCastle's. CryptData's national-crypto mode calls the statics in place of MD5's.
    /// </summary>
    public partial class SM3Digest : Org.BouncyCastle.Crypto.Digests.SM3Digest
    {
        /// <summary>The SM3 digest of bts, as the bytes of its lower-case hex text.</summary>
        public static byte[] EncryptByte(byte[] bts)
        {
            SM3Digest digest = new SM3Digest();
            digest.BlockUpdate(bts, 0, bts.Length);
            byte[] hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            return Org.BouncyCastle.Utilities.Encoders.Hex.Encode(hash);
        }

        /// <summary>
        /// As MD5.Encry with the national algorithms: str encrypted (SM4, ECB, PKCS#7) under the first
        /// 16 bytes of the SM3 digest of KeyGuid, as Base64; dt is not used, as in MD5.Encry.
        /// </summary>
        public static string Encry(string str, string KeyGuid, DateTime dt)
        {
            byte[] key = new byte[16];
            Array.Copy(Org.BouncyCastle.Utilities.Encoders.Hex.Decode(EncryptByte(Encoding.UTF8.GetBytes(KeyGuid))), key, 16);
            SM4_Context ctx = new SM4_Context();
            ctx.isPadding = true;
            SM4 sm4 = new SM4();
            sm4.sm4_setkey_enc(ctx, key);
            return Convert.ToBase64String(sm4.sm4_crypt_ecb(ctx, Encoding.UTF8.GetBytes(str)));
        }
    }
}
