using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using LanvaNia;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Cms;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using Org.BouncyCastle.X509.Store;
using Xunit;

namespace Security.Tests.LanvaNiaPart
{
    public class PDFSignImplTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "lanvania-" + Guid.NewGuid().ToString("N"));

        public PDFSignImplTests() { Directory.CreateDirectory(_dir); }

        public void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>Writes a plain one-page PDF with a blue square (padded past 2 KB, as LanvaNia
        /// reads a revision's first 2048 bytes in one call).</summary>
        private string MakePdf(string name)
        {
            string content = "0 0 1 rg 100 100 200 200 re f\n%" + new string('x', 2048);
            var objs = new List<string>
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objs.Count; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append(i + 1).Append(" 0 obj\n").Append(objs[i]).Append("\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 ").Append(objs.Count + 1).Append("\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("D10")).Append(" 00000 n \n");
            pdf.Append("trailer\n<< /Size ").Append(objs.Count + 1).Append(" /Root 1 0 R >>\nstartxref\n").Append(xref).Append("\n%%EOF\n");
            string path = Path.Combine(_dir, name);
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes(pdf.ToString()));
            return path;
        }

        /// <summary>A software certificate with its RSA key, made for this run.</summary>
        private static X509Certificate MakeCertificate(out AsymmetricKeyParameter key)
        {
            var gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
            AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
            var name = new X509Name("CN=Test Seal Holder,O=Test");
            var certGen = new X509V3CertificateGenerator();
            certGen.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            certGen.SetIssuerDN(name);
            certGen.SetSubjectDN(name);
            certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certGen.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certGen.SetPublicKey(pair.Public);
            key = pair.Private;
            return certGen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private));
        }

        private static string SealData(string certB64)
        {
            string png;
            using (var bmp = new Bitmap(60, 60))
            {
                using (var g = Graphics.FromImage(bmp))
                {
                    g.Clear(Color.White);
                    g.DrawEllipse(new Pen(Color.Red, 4), 4, 4, 52, 52);
                }
                using (var ms = new MemoryStream())
                {
                    bmp.Save(ms, ImageFormat.Png);
                    png = Convert.ToBase64String(ms.ToArray());
                }
            }
            string seal = "<Seal><Header><ID>ES</ID><version>1</version><Vid>T</Vid><length>1</length></Header>"
                + "<SealInfo><esID>1</esID><PropertyInfo><type>1</type><name>Test Seal</name><cert>" + certB64 + "</cert></PropertyInfo>"
                + "<PictrueInfo><type>png</type><data>" + png + "</data><width>60</width><height>60</height></PictrueInfo></SealInfo>"
                + "<SignInfo><cert>" + certB64 + "</cert><signatureAlgorithm>SHA256WITHRSA</signatureAlgorithm><signData>AA==</signData><signDate>2026-01-01 00:00:00</signDate></SignInfo></Seal>";
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(seal));
        }

        /// <summary>The host's part: signs the SHA-1 hash as PKCS#7 with the data inside (adbe.pkcs7.sha1).</summary>
        private static string HostSign(string hashB64, X509Certificate cert, AsymmetricKeyParameter key)
        {
            var gen = new CmsSignedDataGenerator();
            gen.AddSigner(key, cert, CmsSignedGenerator.DigestSha1);
            gen.AddCertificates(X509StoreFactory.Create("Certificate/Collection", new X509CollectionStoreParameters(new[] { cert })));
            CmsSignedData signed = gen.Generate(new CmsProcessableByteArray(Convert.FromBase64String(hashB64)), true);
            return Convert.ToBase64String(signed.GetEncoded());
        }

        /// <summary>The two-step signing, as a host drives it: LanvaNia hashes, the host signs.</summary>
        private string Sign(string src, string dest, X509Certificate cert, AsymmetricKeyParameter key)
        {
            string certB64 = Convert.ToBase64String(cert.GetEncoded());
            var impl = new PDFSignImpl();
            Assert.Equal(0, impl.SetReader(src, ""));
            Assert.Equal(0, impl.SetSignatureInfo("<signInfo><signType>1</signType><sid>S-001</sid><certB64>" + certB64
                + "</certB64><posPage>1</posPage><posX>300</posX><posY>400</posY><sealData>" + SealData(certB64) + "</sealData></signInfo>"));
            Assert.Equal(0, impl.CreateSignStamper());
            string hashB64 = impl.GetFileContentHash();
            Assert.False(string.IsNullOrEmpty(hashB64));
            Assert.Equal(0, impl.AddSignData(HostSign(hashB64, cert, key), hashB64));
            Assert.Equal(0, impl.SetOutputToPdf(dest));
            return hashB64;
        }

        [Fact]
        public void SignsInTwoSteps_ListsAndVerifiesTheSignature_AndRefusesATamperedFile()
        {
            AsymmetricKeyParameter key;
            X509Certificate cert = MakeCertificate(out key);
            string signedPath = Path.Combine(_dir, "signed.pdf");
            string hashB64 = Sign(MakePdf("in.pdf"), signedPath, cert, key);

            var reader = new PDFSignImpl();
            string all = reader.GetAllSignature(signedPath);
            Assert.Contains("<verify>1</verify>", all);
            Assert.Contains("<certcn>Test Seal Holder</certcn>", all);
            Assert.Contains("<signId>S-001</signId>", all);
            // The signed range read back from the file hashes to what the host signed.
            int xrefId = int.Parse(System.Text.RegularExpressions.Regex.Match(all, "<xrefId>(\\d+)</xrefId>").Groups[1].Value);
            Assert.Equal(hashB64, reader.GetFileContentHashEx(signedPath, xrefId));

            // One byte of the signed page content changed: blue becomes red.
            byte[] bytes = File.ReadAllBytes(signedPath);
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(bytes);
            int at = text.IndexOf("0 0 1 rg", StringComparison.Ordinal);
            bytes[at] = (byte)'1';
            bytes[at + 4] = (byte)'0';
            string tampered = Path.Combine(_dir, "tampered.pdf");
            File.WriteAllBytes(tampered, bytes);

            string checkedAgain = reader.GetAllSignature(tampered);
            Assert.Contains("<verify>0</verify>", checkedAgain);
        }

        [Fact]
        public void DeleteSignature_OfTheLastSignature_GivesBackTheDocumentAsItWasBefore()
        {
            AsymmetricKeyParameter key;
            X509Certificate cert = MakeCertificate(out key);
            string src = MakePdf("in.pdf");
            string signedPath = Path.Combine(_dir, "signed.pdf");
            Sign(src, signedPath, cert, key);
            var impl = new PDFSignImpl();
            string all = impl.GetAllSignature(signedPath);
            int xrefId = int.Parse(System.Text.RegularExpressions.Regex.Match(all, "<xrefId>(\\d+)</xrefId>").Groups[1].Value);

            Assert.Equal(0, impl.DeleteSignature(signedPath, xrefId, Convert.ToBase64String(cert.GetEncoded())));

            Assert.Equal(File.ReadAllBytes(src), File.ReadAllBytes(signedPath));
            Assert.Equal(0, impl.GetSignNum(signedPath));
        }

        [Fact]
        public void SignsWithSM2_AndVerifiesTheSM2Signature()
        {
            var gen = new Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator();
            var curve = Org.BouncyCastle.Asn1.GM.GMNamedCurves.GetByName("sm2p256v1");
            gen.Init(new Org.BouncyCastle.Crypto.Parameters.ECKeyGenerationParameters(
                new Org.BouncyCastle.Crypto.Parameters.ECDomainParameters(curve.Curve, curve.G, curve.N, curve.H), new SecureRandom()));
            AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
            AsymmetricKeyParameter caKey;
            X509Certificate ca = MakeCertificate(out caKey);
            var certGen = new X509V3CertificateGenerator();
            certGen.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            certGen.SetIssuerDN(ca.SubjectDN);
            certGen.SetSubjectDN(new X509Name("CN=SM2 Seal Holder"));
            certGen.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certGen.SetNotAfter(DateTime.UtcNow.AddDays(1));
            certGen.SetPublicKey(pair.Public);
            X509Certificate cert = certGen.Generate(new Asn1SignatureFactory("SHA256WITHRSA", caKey));
            string certB64 = Convert.ToBase64String(cert.GetEncoded());
            string signedPath = Path.Combine(_dir, "sm2.pdf");

            var impl = new PDFSignImpl();
            Assert.Equal(0, impl.SetReader(MakePdf("in.pdf"), ""));
            Assert.Equal(0, impl.SetSignatureInfo("<signInfo><signType>1</signType><algType>2</algType><sid>S-002</sid><certB64>" + certB64
                + "</certB64><posPage>1</posPage><posX>300</posX><posY>400</posY><sealData>" + SealData(certB64) + "</sealData></signInfo>"));
            Assert.Equal(0, impl.CreateSignStamper());
            // For SM2 LanvaNia hands out the signed attributes; the host signs them with SM3withSM2.
            byte[] toSign = Convert.FromBase64String(impl.GetFileContentHash());
            ISigner signer = SignerUtilities.GetSigner("SM3withSM2");
            signer.Init(true, pair.Private);
            signer.BlockUpdate(toSign, 0, toSign.Length);
            Assert.Equal(0, impl.AddSignData(Convert.ToBase64String(signer.GenerateSignature()), ""));
            Assert.Equal(0, impl.SetOutputToPdf(signedPath));

            string all = new PDFSignImpl().GetAllSignature(signedPath);
            Assert.Contains("_SM2</name><verify>1</verify>", all);
            Assert.Contains("<certcn>SM2 Seal Holder</certcn>", all);
        }

        [Fact]
        public void AddQRCode_PutsAQRCodeFieldOnThePage()
        {
            string src = MakePdf("in.pdf");
            var impl = new PDFSignImpl();

            string b64 = impl.AddQRCode(src, "https://verify.invalid/?id=S-001", 1, 100, 700, 0);

            Assert.False(string.IsNullOrEmpty(b64));
            string withCode = Path.Combine(_dir, "qr.pdf");
            File.WriteAllBytes(withCode, Convert.FromBase64String(b64));
            Assert.True(impl.IsQRCode(withCode));
            Assert.False(impl.IsQRCode(src));
        }

        [Fact]
        public void SigningSteps_AnswerWithTheirErrorCodes()
        {
            var impl = new PDFSignImpl();
            Assert.Equal(1001, impl.SetReader("", ""));
            Assert.Equal(1002, impl.SetReader(Path.Combine(_dir, "missing.pdf"), ""));
            Assert.Equal(1010, impl.CreateSignStamper());
            Assert.Equal(1009, impl.SetSignatureInfo(""));
            Assert.Equal(1009, impl.SetSignatureInfo("<signInfo><signType>1</signType></signInfo>"));
        }
    }
}
