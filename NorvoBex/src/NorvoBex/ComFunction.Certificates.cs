using System;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NorvoBex.TBFile;

namespace NorvoBex
{
    /// <summary>
    /// ComFunction, continued: certificates and their text forms, envelopes and signatures with a
    /// certificate, and the POST to the maker's services (see ComFunction.cs).
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>
        /// Decodes length bytes of Base64 text from source (from offset) into target; returns the
        /// number of bytes decoded.
        /// </summary>
        public static int Base64Dec(byte[] source, byte[] target, int length, int offset)
        {
            byte[] decoded = Convert.FromBase64String(Encoding.ASCII.GetString(source, offset, length));
            Array.Copy(decoded, target, decoded.Length);
            return decoded.Length;
        }

        /// <summary>The certificate in a file (DER, PEM or Base64 text); null when it cannot be read.</summary>
        public static X509Certificate2 GetCertFromFile(string path)
        {
            try
            {
                if (!File.Exists(path))
                {
                    return null;
                }
                return new X509Certificate2(Convert.FromBase64String(GetCertContent(path)));
            }
            catch (Exception ex)
            {
                ShowLog(CABase.LogLevel.Warn, "certificate " + path + ": " + ex.Message);
                return null;
            }
        }

        /// <summary>Certificate text with the PEM lines and line breaks taken off.</summary>
        public static string RemoveCertHeadTail(string cert)
        {
            return FormatCertText(cert);
        }

        /// <summary>Base64 certificate text as a PEM file's content (64 characters a line).</summary>
        public static string ToPemText(string cert)
        {
            string body = FormatCertText(cert);
            StringBuilder builder = new StringBuilder("-----BEGIN CERTIFICATE-----\r\n");
            for (int i = 0; i < body.Length; i += 64)
            {
                builder.Append(body.Substring(i, Math.Min(64, body.Length - i))).Append("\r\n");
            }
            return builder.Append("-----END CERTIFICATE-----").ToString();
        }

        /// <summary>Same as ToPemText: the form the drivers write certificate files in.</summary>
        public static string formatCertBase64(string cert)
        {
            return ToPemText(cert);
        }

        /// <summary>Same as ToPemText.</summary>
        public static string CertToText(string cert)
        {
            return ToPemText(cert);
        }

        /// <summary>A serial number without its leading zeros.</summary>
        public static string TrimLeadingZeros(string serial)
        {
            return serial == null ? null : serial.TrimStart('0');
        }

        /// <summary>
        /// Whether a certificate may encrypt the bid's session keys: it must allow key or data
        /// encipherment, and, where the driver checks expiry (IsCheckOverdue), be within its dates.
        /// </summary>
        public static RtnMsg IsQualificationEncryCert(CABase ca, X509Certificate2 cert)
        {
            if (cert == null)
            {
                return RtnMsg.Error("1", "证书为空");
            }
            if (ca.IsCheckOverdue() && (DateTime.Now > cert.NotAfter || DateTime.Now < cert.NotBefore))
            {
                return RtnMsg.Error("1", "证书不在有效期内：" + cert.NotBefore + " - " + cert.NotAfter);
            }
            foreach (X509Extension extension in cert.Extensions)
            {
                X509KeyUsageExtension usage = extension as X509KeyUsageExtension;
                if (usage != null && (usage.KeyUsages & (X509KeyUsageFlags.KeyEncipherment | X509KeyUsageFlags.DataEncipherment)) == 0)
                {
                    return RtnMsg.Error("1", "证书不能用于加密：" + usage.KeyUsages);
                }
            }
            return RtnMsg.Good;
        }

        /// <summary>Encrypts with the same PIN form as EncrySkByPin.</summary>
        public static string EncryptWithPin(string sk, string pin)
        {
            return EncrySkByPin(sk, pin);
        }

        /// <summary>A PKCS#7 envelope of the data for the certificate's holder, Base64 in RtnContent.</summary>
        public static RtnMsg EncryptWithCert(byte[] cert, byte[] data)
        {
            try
            {
                EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(data));
                envelope.Encrypt(new CmsRecipient(new X509Certificate2(cert)));
                return new RtnMsg("0", Convert.ToBase64String(envelope.Encode()));
            }
            catch (Exception ex)
            {
                return RtnMsg.Error("1", ex.Message);
            }
        }

        /// <summary>
        /// Checks an RSA signature of the data with the certificate's public key; the digest is
        /// the named one (SHA1 when none is named).
        /// </summary>
        public static RtnMsg VerifySignature(byte[] cert, byte[] data, byte[] signature, string hashName)
        {
            try
            {
                RSA key = new X509Certificate2(cert).GetRSAPublicKey();
                HashAlgorithmName name = new HashAlgorithmName(string.IsNullOrEmpty(hashName) ? "SHA1" : hashName.ToUpperInvariant());
                return key.VerifyData(data, signature, name, RSASignaturePadding.Pkcs1) ? RtnMsg.Good : RtnMsg.Error("1", "签名验证失败");
            }
            catch (Exception ex)
            {
                return RtnMsg.Error("1", ex.Message);
            }
        }

        /// <summary>
        /// POSTs the body (JSON, UTF-8) to a maker's service and gives back its answer: code "0"
        /// and the body on success, the HTTP status (or "-1" when there was no answer) and the
        /// error otherwise.
        /// </summary>
        public static RtnMsg PostMsg(string url, byte[] body)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json;charset=UTF-8";
                request.ContentLength = body.Length;
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                {
                    return new RtnMsg("0", reader.ReadToEnd());
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                return RtnMsg.Error(response == null ? "-1" : ((int)response.StatusCode).ToString(), ex.Message);
            }
        }
    }
}
