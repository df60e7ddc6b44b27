using System;
using System.Text;
using Cryptography;

namespace CommunicationUnits
{
    public class CertRest
    {
        /// <summary>
        /// The same key encrypts every outgoing DATA value and decrypts every reply, so both ends
        /// must hold this exact value.
        /// </summary>
        private static String KEY = "REPLACE_WITH_DATA_KEY";
        /// <summary>
        /// Each URL is read once, on first use of the class. A missing setting falls back to the
        /// literal, and later config changes are not seen.
        /// </summary>
        private static String payUrlPath = System.Configuration.ConfigurationManager.AppSettings["CommunicationUnits.PayUrl"] ?? "http://pay.certservice.example:5000/up/online/";
        private static String certUrlPath = System.Configuration.ConfigurationManager.AppSettings["CommunicationUnits.CertUrl"] ?? "http://ca.certservice.example:6000/cert/update";
        private static String commitUrlPath = System.Configuration.ConfigurationManager.AppSettings["CommunicationUnits.CommitUrl"] ?? "http://counter.certservice.example:8080/api/counter/realtime";
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static String producetoken()
        {

            // A new token is built on every call with an HMAC-SHA256 key, so no token is shared
            // between requests.
            UpdateCertUnits.Util.Mac mac = new UpdateCertUnits.Util.Mac("HMAC-SHA256", Encoding.UTF8.GetBytes("REPLACE_WITH_TOKEN_SECRET"));
            String token = UpdateCertUnits.Util.TokenAuth.CreateToken(mac, 300L);
            return token;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String DoCertUpdate(String FunctionName, String data)
        {
            // FunctionName is appended with no separator, so the base URL must already end where
            // the function name begins.
            String url = certUrlPath + FunctionName;
            String TOKEN = producetoken();

            // Only DATA is encrypted; TOKEN travels as a plain form field. Names and values pair
            // by index, so the two arrays must stay aligned.
            data = CryptoHelper.EncryptTripleDes(data, KEY);

            String[] names = { "TOKEN", "DATA" };
            String[] values = { TOKEN, data };
            byte[] result = PaymentHttpTransport.HttpRequestHelper.PostForm(url, names, values);
            // The reply is decoded with the system default code page before decryption. Changing
            // this changes which text reaches DecryptTripleDes.
            string m_result = Encoding.Default.GetString(result);
            m_result = CryptoHelper.DecryptTripleDes(m_result, KEY);
            return m_result;
        }




        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static String DoPay(String FunctionName, String data)
        {
            // Same exchange as DoCertUpdate; only the base URL differs.
            String url = payUrlPath + FunctionName;
            String TOKEN = producetoken();
            data = CryptoHelper.EncryptTripleDes(data, KEY);

            String[] names = { "TOKEN", "DATA" };
            String[] values = { TOKEN, data };
            byte[] result = PaymentHttpTransport.HttpRequestHelper.PostForm(url, names, values);
            string m_result = Encoding.Default.GetString(result);
            m_result = CryptoHelper.DecryptTripleDes(m_result, KEY);
            return m_result;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void DoCommitData(String data)
        {
            // This endpoint gets the JSON as is, with no token and no extra encryption, and the
            // reply is discarded.
            String url = commitUrlPath;

            PaymentHttpTransport.HttpRequestHelper.PostJson(url, data);
        }
    }
}
