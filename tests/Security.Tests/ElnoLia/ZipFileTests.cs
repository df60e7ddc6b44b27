using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Xunit;

namespace Security.Tests.ElnoLiaPart
{
    public class ZipFileTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ElnoLiaZip_" + Guid.NewGuid().ToString("N"));
        private string zip;
        private readonly int codePage = ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage;

        public void Dispose()
        {
            if (Directory.Exists(root)) Directory.Delete(root, true);
            if (zip != null && File.Exists(zip)) File.Delete(zip);
            ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = codePage;
        }

        // MakeZipFile takes only a drive ("C:\...") or UNC ("\\server\...") target. With MONO_IOMAP=all
        // (as runs set it) "\\tmp\x" is /tmp/x; without it, a file of that name in the current folder.
        private static string AsUnc(string path)
        {
            return @"\\" + Path.GetFullPath(path).TrimStart('/').Replace('/', '\\');
        }

        [Fact]
        public void ZipsAFolderWithPasswordAndUnzipsItWithItsChineseNames()
        {
            string src = Path.Combine(root, "标书");
            Directory.CreateDirectory(Path.Combine(src, "技术标"));
            File.WriteAllText(Path.Combine(src, "投标函.txt"), "报价 100 万元");
            File.WriteAllText(Path.Combine(src, "技术标", "施工方案.txt"), "方案");
            zip = AsUnc(Path.Combine(root, "标书.zip"));
            // Whatever code page the process has (437 where SharpZipLib finds none), MakeZipFile must
            // write the names in GBK, the code page UnZipFile reads them in.
            ICSharpCode.SharpZipLib.Zip.ZipConstants.DefaultCodePage = 437;

            string msg = ElnoLia.ZipFile.Instance.MakeZipFile(src, new[] { src }, zip, 6, "to:/", "");
            Assert.Equal("", msg);

            string dest = Path.Combine(root, "解压");
            Assert.ThrowsAny<Exception>(() => ElnoLia.ZipFile.Instance.UnZipFile(zip, dest, "wrong"));
            ElnoLia.ZipFile.Instance.UnZipFile(zip, dest, "to:/");

            Assert.Equal("报价 100 万元", File.ReadAllText(Path.Combine(dest, "投标函.txt")));
            Assert.Equal("方案", File.ReadAllText(Path.Combine(dest, "技术标", "施工方案.txt")));
        }

        [Fact]
        public void AFailedUnzipIntoAnExistingFolderKeepsTheFilesThatWereThere()
        {
            string src = Path.Combine(root, "标书");
            Directory.CreateDirectory(src);
            File.WriteAllText(Path.Combine(src, "投标函.txt"), "报价 100 万元");
            zip = AsUnc(Path.Combine(root, "标书.zip"));
            Assert.Equal("", ElnoLia.ZipFile.Instance.MakeZipFile(src, new[] { src }, zip, 6, "to:/", ""));
            string dest = Path.Combine(root, "项目");
            Directory.CreateDirectory(dest);
            File.WriteAllText(Path.Combine(dest, "项目.xml"), "<项目 />");

            Assert.ThrowsAny<Exception>(() => ElnoLia.ZipFile.Instance.UnZipFile(zip, dest, "wrong"));

            Assert.Equal("<项目 />", File.ReadAllText(Path.Combine(dest, "项目.xml")));
        }

        [Fact]
        public void UnzipReadsGbkNamesOfAZipWithoutTheUnicodeFlag()
        {
            // As a zip tool on a Chinese Windows writes it: names in code page 936, no UTF-8 flag.
            Directory.CreateDirectory(root);
            string gbkZip = Path.Combine(root, "gbk.zip");
            using (var archive = new ZipArchive(File.Create(gbkZip), ZipArchiveMode.Create, false, Encoding.GetEncoding(936)))
            using (var w = new StreamWriter(archive.CreateEntry("清单/工程量清单.txt").Open()))
                w.Write("清单");

            string dest = Path.Combine(root, "out");
            ElnoLia.ZipFile.Instance.UnZipFile(gbkZip, dest);

            Assert.Equal("清单", File.ReadAllText(Path.Combine(dest, "清单", "工程量清单.txt")));
        }
    }
}
