using System;
using System.Text;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X9;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Utilities.Encoders;

namespace ZaldaLio.Common.GMCryptoUti
{
    /// <summary>
    /// SM2 public-key encryption (GB/T 32918) on the curve sm2p256v1, done with Portable.BouncyCastle.
    /// </summary>
    public static class SM2Utils
    {
        /// <summary>
        /// Encrypts the UTF-8 bytes of plain with the public key given as hex of the uncompressed point
        /// ("04" + X + Y, 130 hex digits). Returns upper-case hex of C1 || C3 || C2, the order of the
        /// 2012 standard ("new"; BouncyCastle gives the older C1 || C2 || C3). C1 keeps its leading 04.
        /// A key that is not a point of the curve throws.
        /// </summary>
        public static string EncryptNew(string plain, string publicKeyHex)
        {
            X9ECParameters curve = GMNamedCurves.GetByName("SM2P256V1");
            ECDomainParameters domain = new ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H);
            ECPublicKeyParameters key = new ECPublicKeyParameters(curve.Curve.DecodePoint(Hex.Decode(publicKeyHex)), domain);

            SM2Engine engine = new SM2Engine();
            engine.Init(true, new ParametersWithRandom(key, new SecureRandom()));
            byte[] data = Encoding.UTF8.GetBytes(plain);
            byte[] c1c2c3 = engine.ProcessBlock(data, 0, data.Length);

            int c1Length = 1 + 2 * ((curve.Curve.FieldSize + 7) / 8);
            int c3Length = 32;
            byte[] c1c3c2 = new byte[c1c2c3.Length];
            Array.Copy(c1c2c3, 0, c1c3c2, 0, c1Length);
            Array.Copy(c1c2c3, c1c2c3.Length - c3Length, c1c3c2, c1Length, c3Length);
            Array.Copy(c1c2c3, c1Length, c1c3c2, c1Length + c3Length, c1c2c3.Length - c1Length - c3Length);
            return Hex.ToHexString(c1c3c2).ToUpperInvariant();
        }
    }
}
