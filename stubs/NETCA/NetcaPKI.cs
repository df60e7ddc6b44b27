// Stands in for NETCA's helper class NETCA.NetcaPKI (shipped with the NETCA PKI SDK beside
// NetcaPkiLib), which the drivers call to read certificates, list the plugged keys, seal and open
// PKCS#7 envelopes and verify signatures. This machine has no key plugged in: getKeySerial finds
// none and work that needs a key's private key fails. Work on given certificates is done for real.
// The numbers of getX509CertificateInfo are read from the callers (0 the Base64 certificate, 1 the
// SHA-1 digest, 2 the serial number, 4 the subject DN, 6 the end of validity, 8 "1" for an RSA key,
// 9 the number of the key holding it, 11 the subject's common name, 13 its organisation).
// Some drivers name the same helper after their own folders (NewNETCA.NetcaPKI,
// NETNGDYGCA.NetcaPKI): their using lines are pointed at NETCA. Only the members the drivers call.
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using NetcaPkiLib;

namespace NETCA
{
    public static class NetcaPKI
    {
        private static COMException Fail(string what)
        {
            return new COMException("NETCA: " + what, unchecked((int)0x80004005));
        }

        private static X509Certificate2 Of(Certificate cert)
        {
            CertificateClass c = cert as CertificateClass;
            if (c == null)
                throw Fail("no certificate");
            return c.Required;
        }

        /// <summary>A certificate from its Base64 (or PEM) text.</summary>
        public static Certificate getX509Certificate(string encoded)
        {
            string body = encoded.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "")
                .Replace("\r", "").Replace("\n", "").Trim();
            return new CertificateClass { Cert = new X509Certificate2(Convert.FromBase64String(body)) };
        }

        /// <summary>The certificate on a plugged key that matches filter: null, no key is plugged in.</summary>
        public static Certificate getX509Certificate(int selectType, string filter)
        {
            return null;
        }

        /// <summary>The certificate on a plugged key of the kind selectType names ("Device") that matches filter: null, no key is plugged in.</summary>
        public static Certificate getX509Certificate(string selectType, string filter)
        {
            return null;
        }

        public static string getX509CertificateInfo(Certificate cert, int type)
        {
            X509Certificate2 c = Of(cert);
            switch (type)
            {
                case 0: return Convert.ToBase64String(c.RawData);
                case 1: return c.Thumbprint.ToUpperInvariant();
                case 2: return c.SerialNumber;
                case 4: return c.Subject;
                case 6: return c.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");
                case 8: return c.GetRSAPublicKey() != null ? "1" : "2";
                case 9: return "";
                case 11: return c.GetNameInfo(X509NameType.SimpleName, false);
                case 13: return SubjectPart(c, "O");
                default: throw Fail("unknown certificate item " + type);
            }
        }

        private static string SubjectPart(X509Certificate2 c, string key)
        {
            foreach (string part in c.SubjectName.Decode(X500DistinguishedNameFlags.UseNewLines).Split('\n'))
            {
                string p = part.Trim();
                if (p.StartsWith(key + "=", StringComparison.OrdinalIgnoreCase))
                    return p.Substring(key.Length + 1);
            }
            return "";
        }

        /// <summary>The serial numbers of the plugged keys: none, no key is plugged in.</summary>
        public static ArrayList getKeySerial()
        {
            return new ArrayList();
        }

        public static string base64Encode(byte[] data)
        {
            return Convert.ToBase64String(data);
        }

        public static byte[] base64Decode(string data)
        {
            return Convert.FromBase64String(data);
        }

        /// <summary>The bytes as hexadecimal text (upper case).</summary>
        public static string convertHex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", "");
        }

        public static byte[] convertByte(string data)
        {
            return Encoding.UTF8.GetBytes(data);
        }

        public static string convertString(byte[] data)
        {
            return Encoding.UTF8.GetString(data);
        }

        /// <summary>Seals data in a PKCS#7 envelope to cert; Base64.</summary>
        public static string envelopedData(Certificate cert, byte[] data)
        {
            EnvelopedCms envelope = new EnvelopedCms(new ContentInfo(data));
            envelope.Encrypt(new CmsRecipient(SubjectIdentifierType.IssuerAndSerialNumber, Of(cert)));
            return Convert.ToBase64String(envelope.Encode());
        }

        /// <summary>Opens a PKCS#7 envelope: needs the recipient's private key on a plugged key.</summary>
        public static byte[] developedData(string envelope)
        {
            throw Fail("no key plugged in");
        }

        /// <summary>Signs data with the key of cert: needs a plugged key.</summary>
        public static string signedDataByCertificate(Certificate cert, string data, bool detached, string password)
        {
            throw Fail("no key plugged in");
        }

        /// <summary>Verifies an attached or detached PKCS#7 signature (Base64) over data (UTF-8): the signer's certificate, or null.</summary>
        public static Certificate verifySignedData(string data, string signature)
        {
            try
            {
                SignedCms signed = new SignedCms(new ContentInfo(Encoding.UTF8.GetBytes(data)), true);
                signed.Decode(Convert.FromBase64String(signature));
                signed.CheckSignature(true);
                return new CertificateClass { Cert = signed.SignerInfos[0].Certificate };
            }
            catch (FormatException)
            {
                return null;
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        /// <summary>
        /// Checks that signature (Base64, PKCS#1, SHA-1 or SHA-256) over text (UTF-8) is cert's (Base64);
        /// throws when it is not (the callers let the exception tell that the check failed).
        /// </summary>
        public static void verify(string cert, string text, string signature)
        {
            bool valid;
            try
            {
                RSA rsa = Of(getX509Certificate(cert)).GetRSAPublicKey();
                byte[] sig = Convert.FromBase64String(signature);
                byte[] data = Encoding.UTF8.GetBytes(text);
                valid = rsa != null
                    && (rsa.VerifyData(data, sig, HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1)
                        || rsa.VerifyData(data, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
            catch (FormatException ex)
            {
                throw Fail("the signature can't be read: " + ex.Message);
            }
            catch (CryptographicException ex)
            {
                throw Fail("the signature can't be checked: " + ex.Message);
            }
            if (!valid)
                throw Fail("the signature does not verify");
        }
    }
}
