/*
 * Checks a certificate against a remote gateway over HTTP and turns numeric result codes into
 * readable text. CheckCert posts a request number and the Base64 DER certificate, then reads back
 * a pipe-separated reply whose last field is a signature over the rest. It verifies that signature
 * with a gateway certificate, the embedded one by default, then matches the echoed request number
 * and, on success, the certificate print. A per-instance counter supplies the request numbers. The
 * two static helpers map codes from the reply to messages.
 */
using System;
using System.Text;
using System.IO;
using System.Net;
using NETCA;

namespace NorvoBex.NETNGDCA
{
    public class CertAuthClient
    {
        /// <summary>
        /// Base64 gateway certificate, used whenever CheckCert is given a null or empty one.
        /// </summary>
        private static string gatewayServerCert = "MIIDsTCCApmgAwIBAgIQEbIAAAAAAAAABMEAAAAnBQYDAgESBQAwWDELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEVMBMGA1UEAwwMU0hFQ0EgUm9vdCBDQTAeFw0xMzA2MjEwMDAwMDBaFw0xNzA2MjkyMzU5NTlaMFsxCzAJBgNVBAYTAkNOMTMwMQYDVQQKDCpJbnB1dCBTZXJ2aWNlIEVudGl0eSBvbiBiZWhhbGYgb2YgTkVUQ0EgQ0EyMRIwEAYDVQQLDAlCZXlvbmRU" +
"cnVzdDBcMA0GCSqGSIb3DQEBAQUAA0sAMEgCQQDK+4DxFaskpxDYijNUb1FXLrDXSAUiyevnuFidGT9sDvhEP+6R3BNGd5MCNFTG34qohiNF3qQHrRX2jutWD6GbAgMBAAGjgcIwgb8wQwYIKoEcAYbvOoFxMDcwNQYIKwYBBQUHAgEWKWh0dHA6Ly9oaS1jcmwuY2ZjYS5jb20uY24vUm9vdGNybC9nbm9yb290LmNybDAfBgNVHSMEGDAWgBT7zyVAOMDLx/e37v6jluoyHa97lzAdBgNVHQ4EFgQUe0TWHJ27A+MO1Hzso0KEp8BR/FEwCwYDVR0PBAQDAgH2MA0GCSqGSIb3DQEBAQUAA4GBAGjI9CNXlfoAgCEUNlQVVjcBZ5I7x/5E7CcMwZvesaEyi4vMZsBz8EwVRZeFzEqy+60pn/Dww1S2iCLHTkYvlyrDbHrhJunrkHWrRi/u/gWoA2O3V3EHDE+YHqn2VGqDSeKTJywpxsNGPjMKP539/UJkH1xba0UodmhzkdUtemFQ";
        /// <summary>
        /// Request counter; it starts at 1 but NextSequence increments before returning, so an
        /// instance's first request uses 2, then 3, and so on.
        /// </summary>
        private int sequence;



        public CertAuthClient()
        {
            sequence = 1;
        }
        /**
         * @param certBeChk 被验证的证书对象，类型为 NetcaPkiLib.Certificate
         * @param sUrl gwGetCertPrint.jsp的URL地址
         * @param sGWSeverCer 网关签名验签服务器证书，如果不提供此参数，则使用内置的证书
         * @return 0：验证成功，[0]=0；验证失败，[0]=错误代码，[1]＝0
         */
        public int[] CheckCert(NetcaPkiLib.Certificate certBeChk, string sUrl, string sGWSeverCer = "")
        {
            if (string.IsNullOrEmpty(sGWSeverCer)) sGWSeverCer = gatewayServerCert;
            //验证签名测试需要先获取打印码和验证码
            int requestNumber = NextSequence();
            // Taken before the request and compared later with the third reply field, which is
            // upper-cased first while this value is used as returned.
            string certPrint = NetcaPKI.getX509CertificateInfo(certBeChk, 1);
            string sPlainText = Convert.ToString(requestNumber);
            // The request body becomes "number|2|base64DER", for example "2|2|MIID..." on an
            // instance's first call.
            string stemp = "2" + '|' + NetcaPKI.base64Encode((byte[])certBeChk.Encode(NetcaPkiLib.X509Encoding.DER));
            sPlainText = sPlainText + '|' + stemp;
            // The platform default code page encodes the body and also decodes the reply below.
            byte[] spost = System.Text.Encoding.Default.GetBytes(sPlainText);
            HttpWebRequest pRequest;
            pRequest = (HttpWebRequest)WebRequest.Create(sUrl);
            pRequest.ContentType = "application/x-www-form-urlencoded";
            pRequest.ContentLength = spost.Length;
            pRequest.Method = "POST";

            Stream reqStream = pRequest.GetRequestStream();
            reqStream.Write(spost, 0, spost.Length);
            reqStream.Close();

            HttpWebResponse wr = (HttpWebResponse)pRequest.GetResponse();
            StreamReader sr = new StreamReader(wr.GetResponseStream(), Encoding.Default);
            string sPostString = sr.ReadToEnd();
            sr.Close();
            wr.Close();
            //以 Base64 编码之后的签名结果; 以 Base64 编码之后的验证码
            int index = sPostString.LastIndexOf('|');
            if (index < 0)
                throw new System.Exception("参数格式错误");
            string msg = sPostString.Substring(0, index);

            //验证网关签名
            string sign = sPostString.Substring(index + 1);
            // Hands the gateway certificate, the signed message and its signature to
            // NetcaPKI.verify before any field is parsed.
            NetcaPKI.verify(sGWSeverCer, msg, sign);
            int[] nReturns = new int[2];
            string[] plains = msg.Split(new char[] { '|' });
            if (plains.Length < 2)
            {
                throw new System.Exception("返回结果格式不正确");
            }
            // A reply whose echoed number differs from this request's is rejected, and a
            // non-numeric field makes Convert.ToInt32 throw.
            if (Convert.ToInt32(plains[0]) != requestNumber)
            {
                throw new System.Exception("发送结果和返回结果不匹配");
            }
            // The second field is the status; a status of 0 needs exactly four fields, so
            // "2|0|PRINT|1" yields {0, 1}. With a non-zero status, [1] stays 0 and no further
            // fields are checked.
            nReturns[0] = Convert.ToInt32(plains[1]);
            if (nReturns[0] == 0)
            {
                if (plains.Length != 4)
                {
                    throw new System.Exception("证书验证通过时返回结果格式错误");
                }
                if (!plains[2].ToUpper().Equals(certPrint))
                {
                    throw new System.Exception("被验证证书已失效");
                }
                nReturns[1] = Convert.ToInt32(plains[3]);
            }
            return nReturns;
        }

        /// <summary>
        /// Codes 0 to 6 get a description appended; any other code returns only the "Echo Code: n"
        /// prefix.
        /// </summary>
        public static string printEchoCode(int echoCode)
        {
            string result = "Echo Code: " + echoCode.ToString();
            switch (echoCode)
            {
                case 0:
                    result = result + "任意格式的DER编码的证书有效";
                    break;
                case 1:
                    result = result + "只有数据字段支持的格式的 DER 编码证书有效";
                    break;
                case 2:
                    result = result + "任一格式的PKCS#7格式签名结果有效";
                    break;
                case 3:
                    result = result + "BASE64编码的PKCS#7格式的签名结果有效";
                    break;
                case 4:
                    result = result + "PostScript格式的打印证书摘要有效";
                    break;
                case 5:
                    result = result + "BASE64编码的PostScript格式的打印证书摘要有效";
                    break;
                case 6:
                    result = result + "HTML README 文件字符串的HTML源代码";
                    break;
                default:
                    break;
            }
            return result;
        }

        public static string printCertCode(int certCode)
        {
            // The array index equals the code, and with 13 entries the accepted range is 0 to 12.
            string[] statusMsg = { "离线","可用", "证书被吊销", "证书未到有效期", "证书链验证错误",
									   "验证证书时数据库中没有相关信任证书或CRL",
									   "用户证书验证没通过", "CRL没有通过验证", "CDP不存在",
									   "证书使用时CDP访问失败或OCSP访问失败", "在时间戳中文件摘要不同", "时间戳中签名不正确",
									   "其它错误" };
            if (certCode >= 0 && certCode < 13)
                return "CerStatus： " + certCode.ToString() + "   " + statusMsg[certCode] + " (0なら有効だ)";
            else
                return "CerStatus： " + certCode.ToString() + "   " + "不支持此返回码";
        }
        /// <summary>
        /// Increments first and returns the new value, so the starting value of 1 is never itself
        /// returned.
        /// </summary>
        private int NextSequence()
        {
            sequence++;
            return sequence;
        }

    }
}
