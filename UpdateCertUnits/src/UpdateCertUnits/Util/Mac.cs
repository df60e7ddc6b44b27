using System.Security.Cryptography;
using System.Text;

namespace UpdateCertUnits.Util
{
    /// <summary>
    /// The key pair behind a token: an access key (the token's first part) and a secret.
    /// SignWithData gives "accessKey@sign@encodedData", where encodedData is the URL-safe
    /// Base64 of the data and sign is the URL-safe Base64 of the HMAC-SHA1 of encodedData.
    /// TokenAuth.Check takes a token apart the same way and compares _sign of its third part.
    /// </summary>
    public class Mac
    {
        private readonly string accessKey;

        private readonly byte[] secretKey;

        public Mac(string accessKey, byte[] secretKey)
        {
            this.accessKey = accessKey;
            this.secretKey = secretKey;
        }

        public string _sign(byte[] data)
        {
            using (HMACSHA1 hmac = new HMACSHA1(secretKey))
            {
                return Base64URLSafe.Encode(hmac.ComputeHash(data));
            }
        }

        public string SignWithData(byte[] data)
        {
            string encodedData = Base64URLSafe.Encode(data);
            return accessKey + "@" + _sign(Encoding.UTF8.GetBytes(encodedData)) + "@" + encodedData;
        }
    }
}
