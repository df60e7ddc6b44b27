using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Pkcs;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Security.Tests.Zenlanix
{
    /// <summary>Files the tests make at run time: a one-page PDF of text lines, a seal certificate in a PFX.</summary>
    internal static class TestFiles
    {
        public static void WritePdf(string path, IList<string> lines)
        {
            StringBuilder content = new StringBuilder("BT /F1 14 Tf 72 760 Td\n");
            foreach (string line in lines)
                content.Append("(" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj 0 -40 Td\n");
            content.Append("ET");
            string[] objects =
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            };
            StringBuilder pdf = new StringBuilder("%PDF-1.4\n");
            List<int> offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(pdf.Length);
                pdf.Append((i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
            }
            int xref = pdf.Length;
            pdf.Append("xref\n0 " + (objects.Length + 1) + "\n0000000000 65535 f \n");
            foreach (int o in offsets) pdf.Append(o.ToString("D10") + " 00000 n \n");
            pdf.Append("trailer\n<< /Size " + (objects.Length + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            File.WriteAllBytes(path, Encoding.ASCII.GetBytes(pdf.ToString()));
        }

        /// <summary>A self-signed RSA seal certificate with its key in a PFX; returns the certificate (DER).</summary>
        public static byte[] WritePfx(string path, string cn, string pin)
        {
            SecureRandom random = new SecureRandom();
            RsaKeyPairGenerator gen = new RsaKeyPairGenerator();
            gen.Init(new KeyGenerationParameters(random, 2048));
            AsymmetricCipherKeyPair pair = gen.GenerateKeyPair();
            X509V3CertificateGenerator cg = new X509V3CertificateGenerator();
            var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=" + cn);
            cg.SetSerialNumber(BigInteger.ValueOf(DateTime.Now.Ticks));
            cg.SetIssuerDN(name);
            cg.SetSubjectDN(name);
            cg.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            cg.SetNotAfter(DateTime.UtcNow.AddYears(1));
            cg.SetPublicKey(pair.Public);
            X509Certificate cert = cg.Generate(new Asn1SignatureFactory("SHA256WITHRSA", pair.Private, random));
            Pkcs12Store store = new Pkcs12StoreBuilder().Build();
            store.SetKeyEntry("seal", new AsymmetricKeyEntry(pair.Private), new[] { new X509CertificateEntry(cert) });
            using (FileStream fs = File.Create(path)) store.Save(fs, pin.ToCharArray(), random);
            return cert.GetEncoded();
        }
    }
}
