/*
 * Packs a Guid into 8 bytes: its 16 bytes are XORed with a static key, every odd-indexed byte is
 * taken from the end backwards, and each has its top bit cleared.
 */
using GuidEncoding;
using System;

namespace GuidEncoding
{
    class ShortGuid
    {
        private static int key;

        private static int GetKey()
        {
            return key;
        }

        private static void SetKey(int b)
        {
            key = b;
        }

        public static byte[] PackWithKey(Guid b, int e = 255)
        {
            // The key is static, so it stays set for later Pack calls.
            SetKey(e);
            return Pack(b);
        }

        public static string ToBase64(Guid b)
        {
            byte[] e = b.ToByteArray();
            return Convert.ToBase64String(e);
        }

        private static byte[] Pack(Guid b)
        {
            byte[] e = b.ToByteArray();
            byte[] o = new byte[e.Length];
            byte[] p = new byte[8];
            for (int w = 0; w < e.Length; w++)
            {
                o[w] = (byte)(e[w] ^ GetKey());
            }
            for (int x = 0; x < p.Length; x++)
            {
                // For x=0 this takes o[15] and for x=7 it takes o[1].
                p[x] = o[o.Length - 1 - 2 * x];
            }
            for (int y = 0; y < p.Length; y++)
            {
                // Keeps each byte in 0 to 127, so 200 becomes 72.
                if (p[y] > 127)
                {
                    p[y] = (byte)(p[y] - 128);
                }
            }
            return p;
        }
    }
}
