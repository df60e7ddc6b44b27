using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Xml.Linq;
using NorvoBex;
using NorvoBex.TBFile;
using SoftwareUsbKey;
using Xunit;

namespace Security.Tests.NorvoBex
{
    /// <summary>A bid (TB) file made from a folder of files through AlvoRioCA.CreateTBFile.</summary>
    public class BidFileCreationTests
    {
        private static string Hex(byte[] bytes)
        {
            return string.Concat(bytes.Select(b => b.ToString("X2")));
        }

        [Fact]
        public void BidFileFromAFolderIsWrittenWithItsNodes()
        {
            string folder = Path.Combine(Path.GetTempPath(), "tbfile-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            X509Certificate2 cert = SoftwareKeyDriverTests.MakeKeyCertificate("测试投标单位");
            SoftwareKey.PlugIn(cert, "123456");
            try
            {
                File.WriteAllText(Path.Combine(folder, "技术标.txt"), "技术标 第一章", Encoding.UTF8);
                File.WriteAllBytes(Path.Combine(folder, "商务标.bin"), Enumerable.Range(0, 3000).Select(i => (byte)(i * 7)).ToArray());
                string[] files = Directory.GetFiles(folder).OrderBy(f => f, StringComparer.Ordinal).ToArray();
                string tbFile = Path.Combine(folder, "bid.TB");

                Assert.Equal(1, AlvoRioCA.CAInit(AlvorioCAType.ConvertType("ZALDANIA")));
                Assert.Equal(1, AlvoRioCA.EpCertInit(1, "", ""));
                Dictionary<string, string> param = new Dictionary<string, string>
                {
                    { "OrgFilePath", string.Join(ComFunction.SPLITSTR_FILE_MULTI, files) },
                    { "TBFilePath", tbFile },
                    { "CryptType", "NONE" },
                    { "EncryMode", "AES" },
                    { "TBFileGuid", "7c1e4f7e-0000-4000-8000-000000000001" },
                    { "FileGLGuid", "7c1e4f7e-0000-4000-8000-000000000002" },
                    { "BiaoDuanNo", "BD-2026-001" },
                    { "BiaoDuanName", "一标段" },
                    { "Version", "3.0" },
                    { "SoftVersion", "1.0" },
                    { "FileType", "0" },
                    { "MachineKey", "MK-TEST" },
                };
                RtnMsg result = AlvoRioCA.CreateTBFile(param);

                // The file is written whole; the creator's own check then decrypts it back, and
                // stops where TbFileBuilder.SeekMarkerByte looks for the Cryptograph's start marker,
                // a hidden string (StringTable.GetString2(85254)): "marker not found" (90432).
                Assert.False(result.IsGood);
                Assert.Equal("A999", result.RtnCode); // EpCAErrorCode.ASSEMBLYER_UNKNOWN_EXCEPTION
                Assert.Contains("<hidden 90432>", result.RtnContent);

                string text = File.ReadAllText(tbFile, Encoding.UTF8);
                Assert.StartsWith("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n<TBFile ", text);
                Assert.EndsWith("</TBFile>", text);
                XDocument doc = XDocument.Parse(text);
                XElement root = doc.Root;
                Assert.Equal("7c1e4f7e-0000-4000-8000-000000000002", (string)root.Element("FileGLGuid"));
                Assert.Equal("2", (string)root.Element("FileGLGuid").Attribute("dt"));
                Assert.Equal("2", (string)root.Element("FileGLGuid").Attribute("ic"));
                Assert.Equal("BD-2026-001", (string)root.Element("BiaoDuanNo"));
                Assert.Equal("测试投标单位", (string)root.Element("UnitName"));
                Assert.Equal("MK-TEST", (string)root.Element("MachineKey"));

                // Ehash is the SHA-1 of the Cryptograph text; OrgHash ends with the files' own hashes.
                string cryptograph = (string)root.Element("Cryptograph");
                Assert.Equal(Hex(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(cryptograph))), (string)root.Element("Ehash"));
                string[] orgHash = ((string)root.Element("OrgHash")).Split(new[] { "★★★" }, StringSplitOptions.None);
                Assert.Equal(string.Join(ComFunction.SPLITSTR_FILE_MULTI, files.Select(f => Hex(SHA1.Create().ComputeHash(File.ReadAllBytes(f))))), orgHash[1]);

                // With CryptType NONE the envelope holds the keys themselves: each file's section
                // decrypts (AES, key and IV derived from its key) to the file.
                string[] split = { ComFunction.SPLITSTR_FILE_MULTI };
                string[] sections = cryptograph.Split(split, StringSplitOptions.None);
                string[] keys = ((string)root.Element("DigitalEnvelope")).Split(split, StringSplitOptions.None);
                Assert.Equal(files.Length, sections.Length);
                for (int i = 0; i < files.Length; i++)
                {
                    Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(keys[i], new byte[8]);
                    RijndaelManaged aes = new RijndaelManaged { Key = derived.GetBytes(16), IV = derived.GetBytes(16), Mode = CipherMode.CBC, Padding = PaddingMode.PKCS7 };
                    byte[] cipher = Convert.FromBase64String(sections[i]);
                    Assert.Equal(File.ReadAllBytes(files[i]), aes.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length));
                }

                // The front end's own decrypt member goes through the same reader and stops at the
                // same hidden start marker; no readable member decrypts a bid file back.
                string decrypted = Path.Combine(folder, "0.DEC");
                Exception stop = Assert.ThrowsAny<Exception>(() => AlvoRioCA.EpDecryptFile(tbFile, decrypted, keys[0], AlvorioCAType.EpCreateTBFileAlgorithm.AES, 0, files.Length));
                Assert.Equal("<hidden 90432>", stop.Message);
            }
            finally
            {
                SoftwareKey.Unplug();
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void BdFileIsWrittenFromASourceOpenForReading()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bdfile-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string source = Path.Combine(folder, "商务标.txt");
                File.WriteAllText(source, "商务标 第一章", Encoding.UTF8);
                string bdFile = Path.Combine(folder, "bid.BD");
                using (new FileStream(source, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    Assert.Equal(1, AlvoRioCA.EpCreateBDFile(source, bdFile, "BD-GUID", "USER", "", "SIGN", "HASH", "BD-2026-001", "一标段", "测试投标单位", "3.0", "Soft", "1", "P"));
                }
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void BdFileFromAMissingSourceLeavesNoSideFile()
        {
            string folder = Path.Combine(Path.GetTempPath(), "bdfile-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                string bdFile = Path.Combine(folder, "bid.BD");
                Assert.Equal(0, AlvoRioCA.EpCreateBDFile(Path.Combine(folder, "missing.txt"), bdFile, "BD-GUID", "USER", "", "SIGN", "HASH", "BD-2026-001", "一标段", "测试投标单位", "3.0", "Soft", "1", "P"));
                Assert.Equal(new[] { bdFile }, Directory.GetFiles(folder));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
