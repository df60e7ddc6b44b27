using System;
using System.Text;
using System.Security.Cryptography;
using System.IO;

namespace Alvorio.QB.QingBiaoCommon
{
    public class TripleDES
    {
        private const string ENCRYPT_KEY = "REPLACE_WITH_24_BYTE_KEY";

        private const string ENCRYPT_IV = "12345678";

        private static byte[] IV;

        static TripleDES()
        {
            IV = GetLegalIV();
        }

        private static byte[] GetLegalIV()
        {
            return Encoding.UTF8.GetBytes(ENCRYPT_IV);
        }

        public static byte[] GetSK192()
        {
            return Encoding.UTF8.GetBytes(ENCRYPT_KEY);
        }

        public static string DES3Encrypt(byte[] data, byte[] key)
        {
            MemoryStream cipherStream = new MemoryStream();
            TripleDESCryptoServiceProvider tDES = new TripleDESCryptoServiceProvider();
            tDES.Mode = CipherMode.CBC;
            tDES.Padding = PaddingMode.PKCS7;
            CryptoStream cs = new CryptoStream(cipherStream, tDES.CreateEncryptor(key, IV), CryptoStreamMode.Write);
            cs.Write(data, 0, data.Length);
            cs.FlushFinalBlock();
            byte[] cipherBytes = cipherStream.ToArray();
            cs.Close();
            cipherStream.Close();
            return Convert.ToBase64String(cipherBytes);
        }

        public static string DES3Decrypt(byte[] data, byte[] key)
        {
            MemoryStream cipherStream = new MemoryStream(data);
            TripleDESCryptoServiceProvider tDES = new TripleDESCryptoServiceProvider();
            tDES.Mode = CipherMode.CBC;
            tDES.Padding = PaddingMode.PKCS7;
            CryptoStream cs = new CryptoStream(cipherStream, tDES.CreateDecryptor(key, IV), CryptoStreamMode.Read);
            byte[] plainBytes = new byte[data.Length];
            int count = cs.Read(plainBytes, 0, plainBytes.Length);
            return Encoding.UTF8.GetString(plainBytes, 0, count);
        }
    }
}
