// Stand-in for the vendor's PDF e-seal SDK EpSignature.dll (utils.PDFMergeUtil), which is not served
// here: the digest of a PDF that the CA signs before the seal is put on (019's PDFShowHelper:
// degist4PDFSign(bytes, "SM3")). SM3 (GB/T 32905) is written out here, as Stubs takes no crypto
// package; "SHA1"/"SHA256"/"MD5" go to the framework.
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

        private static uint Rotl(uint x, int n)
        {
            n &= 31;
            return n == 0 ? x : (x << n) | (x >> (32 - n));
        }

        private static byte[] Sm3(byte[] msg)
        {
            uint[] v = { 0x7380166F, 0x4914B2B9, 0x172442D7, 0xDA8A0600, 0xA96F30BC, 0x163138AA, 0xE38DEE4D, 0xB0FB0E4E };
            long bitLen = (long)msg.Length * 8;
            int padLen = ((msg.Length + 9 + 63) / 64) * 64;
            byte[] m = new byte[padLen];
            Buffer.BlockCopy(msg, 0, m, 0, msg.Length);
            m[msg.Length] = 0x80;
            for (int i = 0; i < 8; i++) m[padLen - 1 - i] = (byte)(bitLen >> (8 * i));
            uint[] w = new uint[68];
            uint[] w1 = new uint[64];
            for (int off = 0; off < padLen; off += 64)
            {
                for (int j = 0; j < 16; j++)
                    w[j] = (uint)(m[off + 4 * j] << 24 | m[off + 4 * j + 1] << 16 | m[off + 4 * j + 2] << 8 | m[off + 4 * j + 3]);
                for (int j = 16; j < 68; j++)
                {
                    uint x = w[j - 16] ^ w[j - 9] ^ Rotl(w[j - 3], 15);
                    w[j] = (x ^ Rotl(x, 15) ^ Rotl(x, 23)) ^ Rotl(w[j - 13], 7) ^ w[j - 6];
                }
                for (int j = 0; j < 64; j++) w1[j] = w[j] ^ w[j + 4];
                uint a = v[0], b = v[1], c = v[2], d = v[3], e = v[4], f = v[5], g = v[6], h = v[7];
                for (int j = 0; j < 64; j++)
                {
                    uint t = j < 16 ? 0x79CC4519u : 0x7A879D8Au;
                    uint ss1 = Rotl(Rotl(a, 12) + e + Rotl(t, j), 7);
                    uint ss2 = ss1 ^ Rotl(a, 12);
                    uint ff = j < 16 ? a ^ b ^ c : (a & b) | (a & c) | (b & c);
                    uint gg = j < 16 ? e ^ f ^ g : (e & f) | (~e & g);
                    uint tt1 = ff + d + ss2 + w1[j];
                    uint tt2 = gg + h + ss1 + w[j];
                    d = c; c = Rotl(b, 9); b = a; a = tt1;
                    h = g; g = Rotl(f, 19); f = e; e = tt2 ^ Rotl(tt2, 9) ^ Rotl(tt2, 17);
                }
                v[0] ^= a; v[1] ^= b; v[2] ^= c; v[3] ^= d; v[4] ^= e; v[5] ^= f; v[6] ^= g; v[7] ^= h;
            }
            byte[] outp = new byte[32];
            for (int i = 0; i < 8; i++)
            {
                outp[4 * i] = (byte)(v[i] >> 24); outp[4 * i + 1] = (byte)(v[i] >> 16);
                outp[4 * i + 2] = (byte)(v[i] >> 8); outp[4 * i + 3] = (byte)v[i];
            }
            return outp;
        }
    }
}
