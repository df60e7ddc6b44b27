// The maker's EpSignature (utils.PDFMergeUtil): the digest of a PDF that the CA signs before the seal
// is put on (019's PDFShowHelper: degist4PDFSign(bytes, "SM3"); SM3 on BouncyCastle, "SHA1", "SHA256"
// and "MD5" on the framework). 018's PDFSignCombiner asks for "bx.SHA1", a scheme not in the parts.
using System;
using System.Security.Cryptography;

namespace EpSignature.epsignature.utils
{
    public static class PDFMergeUtil
    {
        public static byte[] degist4PDFSign(byte[] data, string algorithm)
        {
            switch ((algorithm ?? "").ToUpperInvariant())
            {
                case "SM3":
                    return Sm3(data);
                case "SHA1":
                    using (SHA1 h = SHA1.Create()) return h.ComputeHash(data);
                case "SHA256":
                    using (SHA256 h = SHA256.Create()) return h.ComputeHash(data);
                case "MD5":
                    using (MD5 h = MD5.Create()) return h.ComputeHash(data);
                default:
                    throw new ArgumentException("EpSignature: unknown digest " + algorithm);
            }
        }

        private static byte[] Sm3(byte[] msg)
        {
            var digest = new Org.BouncyCastle.Crypto.Digests.SM3Digest();
            digest.BlockUpdate(msg, 0, msg.Length);
            byte[] hash = new byte[digest.GetDigestSize()];
            digest.DoFinal(hash, 0);
            return hash;
        }
    }
}
