using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Alvorio.QB.QingBiaoHelper;
using Xunit;

namespace Security.Tests.AlvorioQB
{
    [Collection("Alvorio engine")]
    public class QBFileDecompressTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "qb-" + Guid.NewGuid().ToString("N"));
        private const string Bill = "<?xml version=\"1.0\" encoding=\"utf-8\"?><qdfile><Item Code=\"010101001001\" Price=\"12.5\" /></qdfile>";

        public QBFileDecompressTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        [Fact]
        public void A_zipped_tender_bill_is_recognised_and_unpacked()
        {
            string zip = Path.Combine(dir, "招标清单.zbqd");
            using (ZipArchive a = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (StreamWriter w = new StreamWriter(a.CreateEntry("qd.xml").Open(), new UTF8Encoding(false)))
                w.Write(Bill);

            var kind = new QBFileTypeHelper().JudgeQBFile(zip);
            Assert.True(kind.isSuccess);
            Assert.Equal(((int)QBFileTypeHelper.清标文件类型.Zip文件).ToString(), kind.msg);

            string unpacked = new QBFileDecompressHelper().GetDecompressFilePath("zip", zip, dir + "\\unzip", "");
            Assert.Equal(Bill, File.ReadAllText(unpacked));
        }

        [Fact]
        public void A_zlib_bill_with_a_length_prefix_is_recognised_and_inflated()
        {
            byte[] raw = Encoding.UTF8.GetBytes(Bill);
            MemoryStream packed = new MemoryStream();
            packed.Write(BitConverter.GetBytes(raw.Length), 0, 4);
            packed.WriteByte(0x78); packed.WriteByte(0x9C);
            using (DeflateStream d = new DeflateStream(packed, CompressionMode.Compress, true))
                d.Write(raw, 0, raw.Length);
            string file = Path.Combine(dir, "投标清单.tbqd");
            File.WriteAllBytes(file, packed.ToArray());

            var kind = new QBFileTypeHelper().JudgeQBFile(file);
            Assert.Equal(((int)QBFileTypeHelper.清标文件类型.Zlip文件).ToString(), kind.msg);

            string output = Path.Combine(dir, "qd.xml");
            Assert.Equal(output, new QBFileDecompressHelper().GetDecompressFilePath("zlip", file, "", output));
            Assert.Equal(Bill, File.ReadAllText(output));
        }

        [Fact]
        public void An_unencrypted_zipped_bid_gives_its_bill()
        {
            string zip = Path.Combine(dir, "投标文件.zip");
            using (ZipArchive a = ZipFile.Open(zip, ZipArchiveMode.Create))
            using (StreamWriter w = new StreamWriter(a.CreateEntry("QD.qd").Open(), new UTF8Encoding(false)))
                w.Write(Bill);

            string bill = new QBFileDecompressHelper().UnEncryptedTBDecompress(zip, Path.Combine(dir, "unzip"));

            Assert.Equal(Path.Combine(dir, "unzip", "QD.qd"), bill);
            Assert.Equal(Bill, File.ReadAllText(bill));
        }

        [Fact]
        public void A_missing_file_is_reported_not_thrown()
        {
            var kind = new QBFileTypeHelper().JudgeQBFile(Path.Combine(dir, "none.zbqd"));
            Assert.False(kind.isSuccess);
            Assert.Equal("文件不存在", kind.msg);
        }
    }
}
