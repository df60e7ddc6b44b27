using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using NorvoBex.Bizlogic;
using Sm4Crypto;
using Xunit;

namespace Security.Tests.NorvoBex
{
    public class BidFileWriterTests
    {
        [Fact]
        public void EncryptedNodesAreEachEncryptedFromTheFirstIvAndDecryptBack()
        {
            byte[] key = Encoding.ASCII.GetBytes("0123456789abcdef");
            byte[] iv = Encoding.ASCII.GetBytes("fedcba9876543210");
            AesCipher sm4 = new AesCipher { Key = key, IV = iv, Mode = CipherMode.CBC };
            string path = Path.GetTempFileName();
            try
            {
                FileHelper writer = new FileHelper();
                using (writer.Write = new FileStream(path, FileMode.Create))
                {
                    writer.Transform = sm4.CreateEncryptor();
                    writer.IsEncrypt = "1";
                    writer.WriteXMLNode("UnitName", "投标单位 A");
                    writer.WriteXMLNode("UnitName", "投标单位 A");
                    writer.WriteXMLNode("Version", "3\u0001.0", null, false);
                }
                string text = File.ReadAllText(path, Encoding.UTF8);

                MatchCollection nodes = Regex.Matches(text, "<UnitName isEncrypt=\"1\">([^<]*)</UnitName>");
                Assert.Equal(2, nodes.Count);
                Assert.Equal(nodes[0].Groups[1].Value, nodes[1].Groups[1].Value);
                byte[] cipher = Convert.FromBase64String(nodes[0].Groups[1].Value);
                byte[] plain = sm4.CreateDecryptor().TransformFinalBlock(cipher, 0, cipher.Length);
                Assert.Equal("投标单位 A", Encoding.UTF8.GetString(plain));
                Assert.Contains("<Version>3.0</Version>", text);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
