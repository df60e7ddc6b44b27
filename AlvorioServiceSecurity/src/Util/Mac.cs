using System;
using System.Security.Cryptography;

namespace AlvorioServiceSecurity.Util
{
    /// <summary>
    /// An application's access key and secret. Signs data with HMAC-SHA1 under the secret; a token
    /// is "accessKey@sign@data", sign and data in URL-safe Base64, as the parts' TokenAuth.Check
    /// takes it apart.
    /// </summary>
    public class Mac
    {
        private readonly string AccessKey;

        private readonly byte[] SecretKey;

        public Mac(string accessKey, byte[] secretKey)
        {
            AccessKey = accessKey;
            SecretKey = secretKey;
        }

        public string _sign(byte[] data)
        {
            using (HMACSHA1 hmac = new HMACSHA1(SecretKey))
            {
                return UrlSafe(hmac.ComputeHash(data));
            }
        }

        public string SignWithData(byte[] data)
        {
            string encodedData = UrlSafe(data);
            return AccessKey + "@" + _sign(System.Text.Encoding.UTF8.GetBytes(encodedData)) + "@" + encodedData;
        }

        private static string UrlSafe(byte[] bytes)
        {
            return Convert.ToBase64String(bytes).Replace('+', '-').Replace('/', '_');
        }
    }
}
