using System.Security.Cryptography;
using Org.BouncyCastle.Crypto.Digests;

namespace Sm3Factory
{
    /// <summary>SM3 as a .NET HashAlgorithm (BouncyCastle's SM3Digest), for the bid-file hashes.</summary>
    public class HashProvider : HashAlgorithm
    {
        private readonly SM3Digest digest = new SM3Digest();

        public HashProvider()
        {
            HashSizeValue = 256;
        }

        public static new HashProvider Create()
        {
            return new HashProvider();
        }

        public override void Initialize()
        {
            digest.Reset();
        }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            digest.BlockUpdate(array, ibStart, cbSize);
        }

        protected override byte[] HashFinal()
        {
            byte[] result = new byte[digest.GetDigestSize()];
            digest.DoFinal(result, 0);
            return result;
        }
    }
}
