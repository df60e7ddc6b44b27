using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using DalleRen;
using ImageConverter = DalleRen.ImageConverter;
using Xunit;

namespace Security.Tests.DalleRenPart
{
    /// <summary>027's pieces that compile without the main program's BaseForm: the image watermarker
    /// and the dependency installer window.</summary>
    public class DalleRenTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "dalleren-" + Guid.NewGuid().ToString("N"));

        public DalleRenTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        // The converter takes Windows paths: it splits at the last backslash and its copy and save
        // run through GDI+, which (unlike the managed file calls under MONO_IOMAP=all) reads a
        // backslash as part of a name. The image lies in the folder "k"; the names "k\\<file>" beside
        // it are links into that folder, so both readings reach the same file.
        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkpath);

        private string WinPath(string name)
        {
            string sub = Path.Combine(dir, "k");
            Directory.CreateDirectory(sub);
            string ext = name.Substring(name.LastIndexOf('.') + 1);
            string raw = name.Substring(0, name.LastIndexOf('.')) + "_Raw." + ext.ToUpper();
            foreach (string file in new[] { name, raw })
                Assert.Equal(0, symlink("k/" + file, dir + "/k\\" + file));
            return dir + "/k\\" + name;
        }

        private string MakeWhiteImage(string name, int width, int height, ImageFormat format)
        {
            string path = WinPath(name);
            using (Bitmap bmp = new Bitmap(width, height))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.White);
                bmp.Save(Path.Combine(dir, "k", name), format);
            }
            return path;
        }

        private static bool AnyDarkPixel(Bitmap bmp, Rectangle area)
        {
            for (int x = area.Left; x < area.Right; x++)
                for (int y = area.Top; y < area.Bottom; y++)
                    if (bmp.GetPixel(x, y).GetBrightness() < 0.9f)
                        return true;
            return false;
        }

        [Fact]
        public void MakeThumbnail_And_AddWaterMark_shrinks_a_scan_to_the_width_and_writes_the_text_bottom_left()
        {
            string scan = MakeWhiteImage("scan.bmp", 1000, 500, ImageFormat.Bmp);

            ImageConverter.MakeThumbnail_And_AddWaterMark(scan, 400, 0, "", "GXQuality");

            using (Bitmap result = new Bitmap(Path.Combine(dir, "k", "scan.bmp")))
            {
                Assert.Equal(400, result.Width);
                Assert.Equal(200, result.Height);
                Assert.True(AnyDarkPixel(result, new Rectangle(0, 150, 200, 50)));
                Assert.False(AnyDarkPixel(result, new Rectangle(0, 0, 400, 100)));
            }
        }

        [Fact]
        public void MakeThumbnail_And_AddWaterMark_stretches_an_image_watermark_over_the_scan_from_10_10_bottom_left()
        {
            string scan = MakeWhiteImage("scan.jpg", 300, 200, ImageFormat.Jpeg);
            string mark = Path.Combine(dir, "mark.bmp");
            using (Bitmap bmp = new Bitmap(40, 20))
            {
                using (Graphics g = Graphics.FromImage(bmp))
                    g.Clear(Color.Black);
                bmp.Save(mark, ImageFormat.Bmp);
            }

            ImageConverter.MakeThumbnail_And_AddWaterMark(scan, mark, "GXQuality");

            using (Bitmap result = new Bitmap(Path.Combine(dir, "k", "scan.jpg")))
            {
                Assert.Equal(300, result.Width);
                // The watermark, at 30% opacity, covers all but a 10px strip on the left and at the bottom.
                Assert.InRange(result.GetPixel(150, 100).GetBrightness(), 0.6f, 0.8f);
                Assert.False(AnyDarkPixel(result, new Rectangle(0, 0, 6, 200)));
                Assert.False(AnyDarkPixel(result, new Rectangle(0, 194, 300, 6)));
            }
        }

        [Fact]
        public void MakeThumbnail_And_AddWaterMark_leaves_a_png_as_it_is()
        {
            string scan = MakeWhiteImage("scan.png", 300, 200, ImageFormat.Png);
            byte[] before = File.ReadAllBytes(Path.Combine(dir, "k", "scan.png"));

            ImageConverter.MakeThumbnail_And_AddWaterMark(scan, 100, 0, "", "GXQuality");

            Assert.Equal(before, File.ReadAllBytes(Path.Combine(dir, "k", "scan.png")));
        }

        [Fact]
        public void InstallDependence_for_access_starts_the_access_driver_installer_quietly_and_closes()
        {
            // The installer is a stand-in script under Driver beside the start folder that records its arguments.
            string driver = Path.Combine(Application.StartupPath, "Driver");
            bool made = !Directory.Exists(driver);
            Directory.CreateDirectory(driver);
            string installer = Path.Combine(driver, "Access2007驱动.exe");
            string log = Path.Combine(dir, "installer.log");
            File.WriteAllText(installer, "#!/bin/sh\necho \"$@\" > '" + log + "'\n");
            Process.Start("chmod", "+x '" + installer + "'").WaitForExit();
            try
            {
                using (InstallDependence form = new InstallDependence("access"))
                {
                    bool closed = false;
                    form.FormClosed += (s, e) => closed = true;
                    form.Show();
                    DateTime until = DateTime.Now.AddSeconds(20);
                    while (!closed && DateTime.Now < until)
                    {
                        Application.DoEvents();
                        Thread.Sleep(20);
                    }
                    Assert.True(closed);
                    Assert.Equal("初始化环境配置（数据引擎）中...", form.Text);
                }
                Assert.Equal("/quiet", File.ReadAllText(log).Trim());
            }
            finally
            {
                File.Delete(installer);
                if (made) Directory.Delete(driver);
            }
        }
    }
}
