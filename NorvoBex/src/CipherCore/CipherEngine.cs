using System;
using System.Security.Cryptography;

namespace CipherCore
{
    /// <summary>
    /// The 8-byte block cipher under TbFileBuilder.EncryptStr / DecryptEx (the machine-bound
    /// strings); the parts call it but don't hold it. Its callers round the length up to whole
    /// 8-byte blocks, pass a text key and read raw blocks back, so it is written as Triple DES in
    /// ECB mode, the key's bytes zero-padded or cut to 16.
    /// </summary>
    public class CipherEngine
    {
        /// <summary>Sets count bytes of buffer, from offset, to value.</summary>
        public void FillBytes(byte[] buffer, int offset, int count, byte value)
        {
            for (int i = offset; i < offset + count && i < buffer.Length; i++)
                buffer[i] = value;
        }

        /// <summary>
        /// Encrypts (decrypt false) or decrypts length bytes of input into output; bytes past the
        /// end of input count as zero.
        /// </summary>
        public void Transform(byte[] output, byte[] input, int length, byte[] key, int keyLength, bool decrypt)
        {
            int size = (length + 7) / 8 * 8;
            byte[] data = new byte[size];
            Array.Copy(input, data, Math.Min(input.Length, size));
            byte[] k = new byte[16];
            Array.Copy(key, k, Math.Min(Math.Min(keyLength, key.Length), 16));
            using (TripleDES des = TripleDES.Create())
            {
                des.Mode = CipherMode.ECB;
                des.Padding = PaddingMode.None;
                des.Key = k;
                using (ICryptoTransform t = decrypt ? des.CreateDecryptor() : des.CreateEncryptor())
                {
                    byte[] result = t.TransformFinalBlock(data, 0, size);
                    Array.Copy(result, output, Math.Min(result.Length, output.Length));
                }
            }
        }
    }
}
