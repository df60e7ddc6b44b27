/*
 * Static string crypto helpers: TripleDES in ECB mode with PKCS7 padding over UTF-8 text, plus a
 * hash-to-text helper. Encrypt returns URL-encoded base64 ready for a query string, as
 * GetUpdateList uses it, while Decrypt expects plain base64. The one-argument overloads supply
 * fixed keys from b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4, and CheckMd5 pairs Decrypt with MD5. Cipher
 * failures are written to the console and become a null result.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace RalreMex.Update.Bizlogic
{
    public class Crypt
    {
        /// <summary>
        /// Encodes strData as UTF-8, encrypts it with the given key and returns base64 passed
        /// through HttpUtility.UrlEncode, so characters such as '+', '/' and '=' come out escaped.
        /// </summary>
        public static string Encrypt(byte[] key,string strData)
        {
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(strData);

                MemoryStream mStream = new MemoryStream();
                TripleDESCryptoServiceProvider csProvider = new TripleDESCryptoServiceProvider();

                csProvider.Mode = CipherMode.ECB;

                csProvider.Padding = PaddingMode.PKCS7;

                // ECB uses no IV, so null is passed; a key of a size TripleDES rejects raises a
                // CryptographicException that lands in the catch below.
                CryptoStream cStream = new CryptoStream(mStream, csProvider.CreateEncryptor(key, null), CryptoStreamMode.Write);

                cStream.Write(data, 0, data.Length);

                // Writes the final padded block; reading the stream before this would miss the
                // last 1 to 8 bytes of ciphertext.
                cStream.FlushFinalBlock();

                byte[] retBytes = mStream.ToArray();

                cStream.Close();

                mStream.Close();

                return HttpUtility.UrlEncode(Convert.ToBase64String(retBytes));
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(0), e.Message);
                return null;
            }
        }

        /// <summary>
        /// Same steps and output as Encrypt(byte[], string); only the console message on failure
        /// differs.
        /// </summary>
        public static string Encrypt1(byte[] key, string strData)
        {
            try
            {
                byte[] data = Encoding.UTF8.GetBytes(strData);

                MemoryStream mStream = new MemoryStream();
                TripleDESCryptoServiceProvider csProvider = new TripleDESCryptoServiceProvider();

                csProvider.Mode = CipherMode.ECB;

                csProvider.Padding = PaddingMode.PKCS7;

                CryptoStream cStream = new CryptoStream(mStream, csProvider.CreateEncryptor(key, null), CryptoStreamMode.Write);

                cStream.Write(data, 0, data.Length);

                cStream.FlushFinalBlock();

                byte[] retBytes = mStream.ToArray();

                cStream.Close();

                mStream.Close();

                return HttpUtility.UrlEncode(Convert.ToBase64String(retBytes));
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(74), e.Message);
                return null;
            }
        }

        /// <summary>
        /// Expects plain base64; URL-escaped input such as %2B makes Convert.FromBase64String throw
        /// a FormatException, which this catch does not handle.
        /// </summary>
        public static string Decrypt(byte[] key, string strData)
        {
            try
            {
                byte[] data = Convert.FromBase64String(strData);

                MemoryStream mStream = new MemoryStream(data);
                TripleDESCryptoServiceProvider csProvider = new TripleDESCryptoServiceProvider();

                csProvider.Mode = CipherMode.ECB;

                csProvider.Padding = PaddingMode.PKCS7;

                CryptoStream cStream = new CryptoStream(mStream, csProvider.CreateDecryptor(key, null), CryptoStreamMode.Read);

                // The buffer matches the ciphertext length, which PKCS7 makes longer than the
                // plaintext, so its tail stays zero: 5 plaintext bytes give 8 ciphertext bytes, 5
                // are filled and TrimEnd removes the 3 zeros, along with any trailing NUL
                // characters of the real text.
                byte[] tmp = new Byte[data.Length];

                cStream.Read(tmp, 0, tmp.Length);

                return Encoding.UTF8.GetString(tmp).TrimEnd('\0');
            }
            catch (CryptographicException e)
            {
                Console.WriteLine(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(148), e.Message);
                return null;
            }
        }

        /// <summary>
        /// Null or empty input returns an empty string without encrypting; otherwise the key is the
        /// base64-decoded string from ZZjUuhaX4(222).
        /// </summary>
        public static string Encrypt(string SourceData)
        {
            if (String.IsNullOrEmpty(SourceData))
            {
                return "";
            }

            return Crypt.Encrypt(Convert.FromBase64String(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(222)),SourceData);
        }

        public static string Decrypt(string SourceData)
        {
            if (String.IsNullOrEmpty(SourceData))
            {
                return "";
            }

            return Crypt.Decrypt(Convert.FromBase64String(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(290)), SourceData);
        }

        /// <summary>
        /// Replaces list with its decryption under a key made from the raw UTF-8 bytes of a string,
        /// not base64-decoded as in the other overloads; list becomes null on a
        /// CryptographicException.
        /// </summary>
        public static void FormatParams(ref string list)
        {
            list = Crypt.Decrypt(Encoding.UTF8.GetBytes(b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(358)), list.ToString());
        }

        /// <summary>
        /// 检查密码
        /// </summary>
        /// <param name="str"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool CheckMd5(string str, string value)
        {
            //将输入密码进行解密
            value = Crypt.Decrypt(value);
            //将解密后密码进行MD5加密
            str = Crypt.MD5(str);
            // Ordinal comparison of the hash of str with the decrypted value; if Decrypt returned
            // null this is false.
            if (str == value)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 提供标准系统采用的 MD5 Hash。
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        public static string MD5(string str)
        {
            //将字符串按UTF8编码后Hash成128位的散列
            byte[] b = ((HashAlgorithm)System.Security.Cryptography.CryptoConfig.CreateFromName(RalreMex.Update.Bizlogic.b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(410))).ComputeHash(Encoding.UTF8.GetBytes(str));
            //实例化StringBuilder类(多次频繁的String字符串拼接，会造成资源浪费)
            StringBuilder Md5Str = new StringBuilder(16);
            // Each hash byte is appended formatted with the string from ZZjUuhaX4(420) under the
            // invariant culture, so the output does not depend on the machine's locale.
            for (int i = 0; i < b.Length; i++)
            {
                //将字节Byte数组进行十六进制String类型转换
                Md5Str.Append((b[i].ToString(RalreMex.Update.Bizlogic.b.jlu9VlUx8l7734CVMZ.ZZjUuhaX4(420), CultureInfo.InvariantCulture)));
            }
            string s = Md5Str.ToString();
            return s;
        }

    }
}
