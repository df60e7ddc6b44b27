/*
 * Turns a GUID into eight bytes by XOR-ing its bytes with a key kept in a shared static field,
 * then keeping alternate bytes with their top bit cleared.
 */
using System;

namespace GuidEncoding
{
    class ShortGuid
    {
        static int xorKey;
        static int GetXorKey() { return xorKey; }
        static void SetXorKey(int key) { xorKey = key; }

        public static byte[] EncodeToBytes(Guid guid, int key = 255)
        {
            // The key must be stored before Encode runs, because Encode reads it back from the
            // static field.
            SetXorKey(key);
            return Encode(guid);
        }

        public static string ToBase64(Guid guid)
        {
            byte[] c = guid.ToByteArray();
            return Convert.ToBase64String(c);
        }


        static byte[] Encode(Guid guid)
        {
            byte[] xor = guid.ToByteArray();
            byte[] result = new byte[xor.Length];
            byte[] longBytes = new byte[8];
            for (int i = 0; i < xor.Length; i++)
            {
                // Only the key's low eight bits survive the byte cast, so with the default 255 the
                // byte 0x10 becomes 0xEF.
                result[i] = (byte)(xor[i] ^ GetXorKey());
            }
            for (int j = 0; j < longBytes.Length; j++)
            {
                // Reads indices 15, 13, …, 1, so the even-indexed bytes are dropped.
                longBytes[j] = result[result.Length - 1 - 2 * j];
            }
            for (int j = 0; j < longBytes.Length; j++)
            {
                // Subtracting 128 clears bit 7, giving 0 to 127, so 0xEF (239) becomes 111.
                if (longBytes[j] > 127) longBytes[j] = (byte)(longBytes[j] - 128);
            }
            return longBytes;
        }
    }
}
