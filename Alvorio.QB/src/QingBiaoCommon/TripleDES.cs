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
            MemoryStream memoryStream = new MemoryStream();
            TripleDESCryptoServiceProvider tDES = new TripleDESCryptoServiceProvider();
            tDES.Mode = CipherMode.CBC;
            tDES.Padding = PaddingMode.PKCS7;
            CryptoStream cs = new CryptoStream(memoryStream, tDES.CreateEncryptor(key, IV), CryptoStreamMode.Write);
            cs.Write(data, 0, data.Length);
            cs.FlushFinalBlock();
            byte[] arr = memoryStream.ToArray();
            cs.Close();
            memoryStream.Close();
            return Convert.ToBase64String(arr);
        }

        public static string DES3Decrypt(byte[] data, byte[] key)
        {
            MemoryStream memoryStream = new MemoryStream(data);
            TripleDESCryptoServiceProvider tDES = new TripleDESCryptoServiceProvider();
            tDES.Mode = CipherMode.CBC;
            tDES.Padding = PaddingMode.PKCS7;
            CryptoStream cs = new CryptoStream(memoryStream, tDES.CreateDecryptor(key, IV), CryptoStreamMode.Read);
            byte[] temp = new byte[data.Length];
            int count = cs.Read(temp, 0, temp.Length);
            return Encoding.UTF8.GetString(temp, 0, count);
        }
    }
}
