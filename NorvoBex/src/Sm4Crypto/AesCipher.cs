using System.Security.Cryptography;
using FlushableCrypto;

namespace Sm4Crypto
{
    /// <summary>
    /// SM4 (128-bit key and block) as a .NET SymmetricAlgorithm, so that the bid-file code can use
    /// it where it uses TripleDES or Rijndael. The cipher itself is BouncyCastle's SM4Engine.
    /// </summary>
    public class AesCipher : SymmetricAlgorithm
    {
        public AesCipher()
        {
            LegalBlockSizesValue = new[] { new KeySizes(128, 128, 0) };
            LegalKeySizesValue = new[] { new KeySizes(128, 128, 0) };
            BlockSizeValue = 128;
            KeySizeValue = 128;
            ModeValue = CipherMode.CBC;
            PaddingValue = PaddingMode.PKCS7;
        }

        public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new EncryptionTransform(true, rgbKey, rgbIV, Mode, Padding);
        }

        public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
        {
            return new EncryptionTransform(false, rgbKey, rgbIV, Mode, Padding);
        }

        public override void GenerateKey()
        {
            KeyValue = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(KeyValue);
            }
        }

        public override void GenerateIV()
        {
            IVValue = new byte[16];
            using (RandomNumberGenerator random = RandomNumberGenerator.Create())
            {
                random.GetBytes(IVValue);
            }
        }
    }
}
