/*
 * Encrypts a UTF-8 string with AES in ECB mode and returns the ciphertext, using the first 16
 * bytes of the SHA-1 hash of the UTF-8 key string as a 128-bit key.
 */
using System;
using System.Text;

using System.Security.Cryptography;

namespace Encryption
{
    class AesEcbEncryptor
    {
        public static byte[] EncryptWithHashedKey(string str, string key)
        {
            byte[] buffers = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] k = System.Text.Encoding.UTF8.GetBytes(key);
            SHA1 sha = new SHA1CryptoServiceProvider();
            byte[] key_byte = sha.ComputeHash(k);
            Rijndael ri1 = new RijndaelManaged();
            byte[] btAESKey = new byte[16];
            // SHA-1 yields 20 bytes; the last four are dropped.
            Array.Copy(key_byte, btAESKey, 16);
            ri1.Key = btAESKey;
            ri1.Mode = CipherMode.ECB;
            ICryptoTransform ct = ri1.CreateEncryptor();
            // With the default padding the output is the input rounded up to the next 16-byte
            // multiple, e.g. 5 bytes give 16 and 16 give 32.
            byte[] bytes = ct.TransformFinalBlock(buffers, 0, buffers.Length);
            return bytes;
        }
    }
}
