// Stand-in for DrabeRiaSharp.text.pdf.security (renamed, extended iTextSharp 5): the PKCS#7 object,
// digests and the RFC 3161 timestamp client that LanvaNia calls. Verification of a signature read
// from a PDF hands on to iTextSharp.LGPLv2.Core's PdfPkcs7; building an SM2/SM3 PKCS#7 from an
// external signature, digests and timestamps are done on Portable.BouncyCastle.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Cms;
using Org.BouncyCastle.Asn1.X509;
using PkcsObjectIdentifiers = Org.BouncyCastle.Asn1.Pkcs.PkcsObjectIdentifiers;
using Org.BouncyCastle.Asn1.Nist;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Tsp;
using Org.BouncyCastle.X509;
using CmsAttributes = Org.BouncyCastle.Asn1.Cms.CmsAttributes;
using AttributeTable = Org.BouncyCastle.Asn1.Cms.AttributeTable;

namespace DrabeRiaSharp.text.pdf.security
{
    public static class DigestAlgorithms
    {
        public static byte[] Digest(Stream data, string hashAlgorithm)
        {
            IDigest digest = DigestUtilities.GetDigest(hashAlgorithm);
            byte[] buf = new byte[8192];
            int n;
            while ((n = data.Read(buf, 0, buf.Length)) > 0) digest.BlockUpdate(buf, 0, n);
            return DigestUtilities.DoFinal(digest);
        }
    }

    public class PdfPKCS7
    {
        private const string OidSm3 = "1.2.156.10197.1.401";
        private const string OidSm2Sign = "1.2.156.10197.1.501";
        private const string OidSm2Encrypt = "1.2.156.10197.1.301.1";

        private readonly iTextSharp.text.pdf.PdfPkcs7 _read;
        private readonly List<X509Certificate> _certs = new List<X509Certificate>();
        private readonly string _hashAlgorithm;
        private byte[] _digest;
        private string _encryptionAlgorithm;

        /// <summary>A PKCS#7 to build around an external signature.</summary>
        public PdfPKCS7(ICipherParameters privKey, ICollection<X509Certificate> certChain, string hashAlgorithm, bool hasRSAdata)
        {
            if (privKey != null) throw new NotSupportedException("Only external signatures are built here.");
            _certs.AddRange(certChain);
            _hashAlgorithm = hashAlgorithm;
        }

        /// <summary>A PKCS#7 read from a signed PDF.</summary>
        internal PdfPKCS7(iTextSharp.text.pdf.PdfPkcs7 read)
        {
            _read = read;
            if (read.SigningCertificate != null)
                _certs.Add(new X509CertificateParser().ReadCertificate(read.SigningCertificate.GetEncoded()));
        }

        // An SM2 PKCS#7 read from a signed PDF (iTextSharp.LGPLv2.Core reads no SM2/SM3).
        private SignerInfo _sm2Signer;
        private byte[] _sm2Range;
        private DateTime _signDate = DateTime.MinValue;
        private string _reason;

        /// <summary>True when the PKCS#7 is signed with SM2 (GM/T 0010): read it with ReadSm2.</summary>
        internal static bool IsSm2(byte[] contents)
        {
            SignerInfo si = FirstSigner(contents, out SignedData sd);
            string enc = si.DigestEncryptionAlgorithm.Algorithm.Id;
            return enc == OidSm2Sign || enc == OidSm2Encrypt;
        }

        private static SignerInfo FirstSigner(byte[] contents, out SignedData sd)
        {
            Asn1Object obj;
            using (Asn1InputStream input = new Asn1InputStream(contents)) obj = input.ReadObject();
            sd = SignedData.GetInstance(ContentInfo.GetInstance(obj).Content);
            return SignerInfo.GetInstance(sd.SignerInfos[0]);
        }

        /// <summary>An SM2 PKCS#7 read from a PDF, with the bytes its /ByteRange covers.</summary>
        internal static PdfPKCS7 ReadSm2(byte[] contents, byte[] signedRange, string reason)
        {
            SignedData sd;
            SignerInfo si = FirstSigner(contents, out sd);
            var pk = new PdfPKCS7(null, new X509Certificate[0], "SM3", false);
            pk._sm2Signer = si;
            pk._sm2Range = signedRange;
            pk._reason = reason;
            var parser = new X509CertificateParser();
            if (sd.Certificates != null)
                foreach (Asn1Encodable c in sd.Certificates) pk._certs.Add(parser.ReadCertificate(c.GetEncoded()));
            if (si.AuthenticatedAttributes != null)
            {
                var attr = new AttributeTable(si.AuthenticatedAttributes)[CmsAttributes.SigningTime];
                if (attr != null) pk._signDate = Org.BouncyCastle.Asn1.Cms.Time.GetInstance(attr.AttrValues[0]).Date;
            }
            return pk;
        }

        public X509Certificate SigningCertificate { get { return _certs.Count > 0 ? _certs[0] : null; } }
        public DateTime SignDate { get { return _read != null ? _read.SignDate : _signDate; } }
        public string Reason { get { return _read != null ? _read.Reason : _reason; } }

        /// <summary>Checks the signature over the signed range and the signer's key.</summary>
        public bool Verify()
        {
            if (_read != null) return _read.Verify();
            if (_sm2Signer == null || _sm2Signer.AuthenticatedAttributes == null || SigningCertificate == null) return false;
            var digestAttr = new AttributeTable(_sm2Signer.AuthenticatedAttributes)[CmsAttributes.MessageDigest];
            if (digestAttr == null) return false;
            byte[] expected = Asn1OctetString.GetInstance(digestAttr.AttrValues[0]).GetOctets();
            byte[] actual = DigestUtilities.CalculateDigest("SM3", _sm2Range);
            if (!Org.BouncyCastle.Utilities.Arrays.AreEqual(expected, actual)) return false;
            ISigner signer = SignerUtilities.GetSigner("SM3withSM2");
            signer.Init(false, SigningCertificate.GetPublicKey());
            byte[] attrs = _sm2Signer.AuthenticatedAttributes.GetEncoded(Asn1Encodable.Der);
            signer.BlockUpdate(attrs, 0, attrs.Length);
            return signer.VerifySignature(_sm2Signer.EncryptedDigest.GetOctets());
        }

        /// <summary>
        /// The vendor marked signatures made with a mobile (phone) certificate; none of those
        /// marks is known here, so no signature counts as one.
        /// </summary>
        public bool IsMobileShield() { return false; }
        public string GetMobileShieldSignatureInfo() { return ""; }
        public string GetMobileErrMsg() { return ""; }

        private Asn1Set SignedAttributes(byte[] hash, DateTime signingTime)
        {
            var v = new Asn1EncodableVector();
            v.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(CmsAttributes.ContentType, new DerSet(CmsObjectIdentifiers.Data)));
            v.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(CmsAttributes.SigningTime, new DerSet(new Org.BouncyCastle.Asn1.Cms.Time(signingTime))));
            v.Add(new Org.BouncyCastle.Asn1.Cms.Attribute(CmsAttributes.MessageDigest, new DerSet(new DerOctetString(hash))));
            return new DerSet(v);
        }

        /// <summary>The DER of the signed attributes that the external signer signs.</summary>
        public byte[] getAuthenticatedAttributeBytes(byte[] secondDigest, DateTime signingTime, byte[] ocsp, ICollection<byte[]> crlBytes, CryptoStandard sigtype)
        {
            return SignedAttributes(secondDigest, signingTime).GetEncoded(Asn1Encodable.Der);
        }

        public void SetExternalDigest(byte[] digest, byte[] rsaData, string digestEncryptionAlgorithm)
        {
            _digest = digest;
            _encryptionAlgorithm = digestEncryptionAlgorithm;
        }

        private string DigestOid()
        {
            if (string.Equals(_hashAlgorithm, "SM3", StringComparison.OrdinalIgnoreCase)) return OidSm3;
            return DigestUtilities.GetObjectIdentifier(_hashAlgorithm).Id;
        }

        private string EncryptionOid()
        {
            if (string.Equals(_encryptionAlgorithm, "SM2", StringComparison.OrdinalIgnoreCase)) return OidSm2Sign;
            return PkcsObjectIdentifiers.RsaEncryption.Id;
        }

        /// <summary>The PKCS#7 SignedData (detached) over the external signature set before.</summary>
        public byte[] GetEncodedPKCS7(byte[] secondDigest, DateTime signingTime, ITSAClient tsaClient, byte[] ocsp, ICollection<byte[]> crlBytes, CryptoStandard sigtype)
        {
            if (_digest == null) throw new InvalidOperationException("No external signature was set.");
            X509Certificate signer = SigningCertificate;
            var digestAlg = new AlgorithmIdentifier(new DerObjectIdentifier(DigestOid()), DerNull.Instance);
            var encAlg = new AlgorithmIdentifier(new DerObjectIdentifier(EncryptionOid()), DerNull.Instance);
            var sid = new SignerIdentifier(new IssuerAndSerialNumber(signer.IssuerDN, signer.SerialNumber));
            Asn1Set unsigned = null;
            if (tsaClient != null)
            {
                byte[] token = tsaClient.GetTimeStampToken(DigestUtilities.CalculateDigest(_hashAlgorithm, _digest));
                var attr = new Org.BouncyCastle.Asn1.Cms.Attribute(PkcsObjectIdentifiers.IdAASignatureTimeStampToken, new DerSet(Asn1Object.FromByteArray(token)));
                unsigned = new DerSet(attr);
            }
            var signerInfo = new SignerInfo(sid, digestAlg, SignedAttributes(secondDigest, signingTime), encAlg, new DerOctetString(_digest), unsigned);
            var certs = new Asn1EncodableVector();
            foreach (X509Certificate c in _certs) certs.Add(X509CertificateStructure.GetInstance(Asn1Object.FromByteArray(c.GetEncoded())));
            var signedData = new SignedData(new DerSet(digestAlg), new ContentInfo(CmsObjectIdentifiers.Data, null), new DerSet(certs), null, new DerSet(signerInfo));
            return new ContentInfo(CmsObjectIdentifiers.SignedData, signedData).GetEncoded(Asn1Encodable.Der);
        }
    }

    public interface ITSAClient
    {
        byte[] GetTimeStampToken(byte[] imprint);
    }

    /// <summary>RFC 3161 client: posts a timestamp request to the TSA's URL and returns the token.</summary>
    public class TSAClientBouncyCastle : ITSAClient
    {
        private readonly string _url, _user, _password;

        public TSAClientBouncyCastle(string url, string username, string password)
        {
            _url = url; _user = username; _password = password;
        }

        public byte[] GetTimeStampToken(byte[] imprint)
        {
            // The imprint's length names its digest: SHA-1 (20 bytes) or SHA-256 (32).
            string oid = imprint.Length == 32 ? NistObjectIdentifiers.IdSha256.Id : OiwObjectIdentifiers.IdSha1.Id;
            var generator = new TimeStampRequestGenerator();
            generator.SetCertReq(true);
            TimeStampRequest request = generator.Generate(oid, imprint, Org.BouncyCastle.Math.BigInteger.ValueOf(DateTime.Now.Ticks));
            byte[] body = request.GetEncoded();

            HttpWebRequest http = (HttpWebRequest)WebRequest.Create(_url);
            http.Method = "POST";
            http.ContentType = "application/timestamp-query";
            if (!string.IsNullOrEmpty(_user))
                http.Headers["Authorization"] = "Basic " + Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(_user + ":" + _password));
            http.ContentLength = body.Length;
            using (Stream s = http.GetRequestStream()) s.Write(body, 0, body.Length);
            byte[] answer;
            using (WebResponse resp = http.GetResponse())
            using (Stream s = resp.GetResponseStream())
            using (MemoryStream ms = new MemoryStream())
            {
                s.CopyTo(ms);
                answer = ms.ToArray();
            }
            var response = new TimeStampResponse(answer);
            response.Validate(request);
            if (response.TimeStampToken == null)
                throw new IOException("The TSA gave no timestamp: " + response.GetStatusString());
            return response.TimeStampToken.GetEncoded();
        }
    }
}
