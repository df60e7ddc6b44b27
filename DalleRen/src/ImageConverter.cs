/*
 * Image helpers built on System.Drawing. They test file extensions, convert between Image objects,
 * byte arrays and Base64, and resize and watermark an image file in place. The watermark routine
 * copies the source to a side file and loads from that copy. It draws an optionally width-scaled
 * version onto a new bitmap, then stamps either a semi-transparent image or a shadowed text
 * watermark at the bottom-left. It saves over the original path in a format picked from the
 * extension. The two private watermark helpers only draw onto the Graphics they are given; the
 * caller creates and disposes it, and load or draw errors are shown in a message box rather than
 * thrown.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DalleRen
{
    /// <summary>
    /// 把图片转为二进制数组的类
    /// </summary>
    public class ImageConverter
    {
        /// <summary>
        /// 判断是否为图片格式文件
        /// </summary>
        public static bool IsImage(string str)
        {
            // A case-insensitive suffix test that never opens the file; only .jpg, .jpeg, .bmp and
            // .gif pass, so "A.JPG" gives true and "a.png" gives false.
            str = str.ToLower();
            return str.EndsWith(".jpg") || str.EndsWith(".jpeg") || str.EndsWith(".bmp") || str.EndsWith(".gif");
        }

        /// <summary>
        /// 读取二进制数组为图片
        /// </summary>
        /// <param name="bytes">由图片转成的二进制数组</param>
        /// <returns>转后的图片</returns>
        public static Image ReadImage(byte[] bytes)
        {
            // The stream is not closed because Image.FromStream needs its stream to stay open for
            // the whole lifetime of the returned Image.
            Stream MyStream = new MemoryStream(bytes, 0, bytes.Length);
            Image MyObject = Image.FromStream(MyStream);
            return MyObject;
        }

        /// <summary>
        /// 把图片转为二进制数组
        /// </summary>
        /// <param name="image">要转化的图片</param>
        /// <returns>转化后的二进制数组</returns>
        public static byte[] ConvertImage(Image image)
        {
            MemoryStream MyStream = new MemoryStream();
            // Always encodes as PNG whatever the source format was, so the bytes carry no extra
            // lossy compression and ReadImage can load them back.
            image.Save(MyStream, ImageFormat.Png);
            // ToArray still works on a closed MemoryStream, so closing before reading out the
            // buffer does not lose the data.
            MyStream.Close();
            return MyStream.ToArray();
        }

        /// <summary>
        /// 将文件转换为Base64编码
        /// </summary>
        /// <param name="filePath">源文件的路径</param>
        public static string FileToBase64(string filePath)
        {
            FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // Reads the whole file in one call; the length goes through a string-to-int
            // conversion, so a file longer than int.MaxValue bytes makes Convert.ToInt32 throw
            // OverflowException.
            Byte[] bytes = br.ReadBytes(Convert.ToInt32(fs.Length.ToString()));
            // Closing the BinaryReader also closes the FileStream it wraps.
            br.Close();
            return Convert.ToBase64String(bytes);
        }

        /// <summary>
        /// 添加图片水印和添加图片文字水印
        /// </summary>
        /// <param name="originalImagePath">源图物理路径</param>
        /// <param name="watermarkImagePath">水印图片路径</param>
        /// <param name="watermarkText">水印文字</param>
        public static void MakeThumbnail_And_AddWaterMark(string originalImagePath, string watermarkImagePath, string watermarkText)
        {
            // Passing width 0 fails the imgWidth > 0 test in the overload, so the image keeps its
            // size and is only watermarked in place.
            MakeThumbnail_And_AddWaterMark(originalImagePath, 0, 0, watermarkImagePath, watermarkText);
        }
        /// <summary>
        ///  添加图片水印和添加图片文字水印
        /// </summary>
        /// <param name="originalImagePath">源图物理路径</param>
        /// <param name="imgWidth">图片宽度</param>
        /// <param name="imgHeight">图片高度</param>
        /// <param name="watermarkImagePath">水印图片路径</param>
        /// <param name="watermarkText">水印文字</param>
        public static void MakeThumbnail_And_AddWaterMark(string originalImagePath, int imgWidth, int imgHeight, string watermarkImagePath, string watermarkText)
        {
            // Files whose extension fails IsImage are left untouched and nothing is reported.
            if (IsImage(originalImagePath) == false)
            {
                return;
            }
            string SourceExt;//原图扩展名
            // The extension is the text after the last dot, upper-cased for the format switch; the
            // directory and name are split at the last backslash, so a full Windows path is
            // expected. For example, C:\pics\a.jpg gives JPG, C:\pics and a, and the working copy
            // C:\pics\a_Raw.JPG.
            SourceExt = originalImagePath.Substring(originalImagePath.LastIndexOf(".") + 1).ToUpper();
            string SourceDir;//原图物理目录
            SourceDir = originalImagePath.Substring(0, originalImagePath.LastIndexOf("\\"));
            string SourceFileName;//原图文件名
            SourceFileName = originalImagePath.Substring(originalImagePath.LastIndexOf("\\") + 1).Replace("." + SourceExt.ToLower(), "");
            string TempSourceFileName;
            TempSourceFileName = SourceDir + "\\" + SourceFileName + "_Raw." + SourceExt;
            // Image.FromFile keeps its file locked until disposal, so the image is loaded from
            // this copy and the result can be saved back over originalImagePath; an existing copy
            // is overwritten.
            File.Copy(originalImagePath,TempSourceFileName,true);           
            string SavePath;//保存路径
            SavePath = originalImagePath;
            try
            {
                using (Image MyImage = Image.FromFile(TempSourceFileName))
                {//添加水印图片
                    //读取原图信息
                    int FromWidth = 0, FromHeight = 0;//原图左上角开始截图的坐标
                    int OldWidth, OldHeight; //原图宽高
                    OldWidth = MyImage.Width;

                    OldHeight = MyImage.Height;

                    //计算缩略图 缩略图等于原图或按比例缩小
                    int NewWidth, NewHeight;
                    NewWidth = OldWidth;
                    NewHeight = OldHeight;
                    // The image is only ever shrunk: width 0, or a width at or above the source
                    // width, keeps the original size. Height follows the width ratio, multiplied
                    // before the integer division, so 1000x750 with imgWidth 400 gives 400x300.
                    if (imgWidth > 0 && imgWidth < OldWidth)
                    {//只根据宽度按比例缩小
                        NewWidth = imgWidth;
                        NewHeight = (OldHeight * imgWidth) / OldWidth;
                    }

                    //截取原图并缩略图
                    Image NewImage = null;
                    Graphics MyG = null;
                    try
                    {
                        // Drawing goes onto a fresh Bitmap rather than the loaded image, so the
                        // source's pixel format does not limit Graphics.FromImage; the Clear to
                        // Transparent below leaves any undrawn pixel transparent.
                        NewImage = new Bitmap(NewWidth, NewHeight);
                        MyG = Graphics.FromImage(NewImage);

                        //设置高质量插值法
                        MyG.InterpolationMode = InterpolationMode.High;
                        //设置高质量,低速度呈现平滑程度
                        MyG.SmoothingMode = SmoothingMode.HighQuality;
                        //清空画布并以透明背景色填充
                        MyG.Clear(Color.Transparent);
                        //在指定位置并且按指定大小绘制原图片的指定部分
                        MyG.DrawImage(MyImage, new Rectangle(0, 0, NewWidth, NewHeight), new Rectangle(FromWidth, FromHeight, OldWidth, OldHeight), GraphicsUnit.Pixel);


                        //水印处理
                        if (watermarkImagePath != "")
                        {
                            // An image watermark takes precedence; the text is drawn only when
                            // watermarkImagePath is exactly "". Both are drawn through MyG, so
                            // they land on NewImage before it is saved.
                            addWatermarkImage(MyG, NewWidth, NewHeight,watermarkImagePath, WaterMarkPosition.BOTTOM_LEFT);
                        }
                        else
                        {
                            if (watermarkText != "")
                            {
                                addWatermarkText(MyG, NewWidth, NewHeight, watermarkText, WaterMarkPosition.BOTTOM_LEFT);
                            }
                        }
                        //按原图格式保存缩略图，未知格式以jpg保存
                        switch (SourceExt)
                        {
                            // SourceExt is upper case here, so any casing of the input extension
                            // matches these labels; any other extension is written as JPEG.
                            case "JPG":
                            case "JPEG":
                                NewImage.Save(SavePath, ImageFormat.Jpeg);
                                break;
                            case "GIF":
                                NewImage.Save(SavePath, ImageFormat.Gif);
                                break;
                            case "PNG":
                                NewImage.Save(SavePath, ImageFormat.Png);
                                break;
                            case "BMP":
                                NewImage.Save(SavePath, ImageFormat.Bmp);
                                break;
                            default:
                                NewImage.Save(SavePath, ImageFormat.Jpeg);
                                break;
                        }
                    }
                    catch
                    {
                        // A failure while drawing or saving is reported and swallowed; the finally
                        // block still runs before this return.
                        MessageBox.Show(originalImagePath + "图片已损坏，请检查！");
                        return;
                    }
                    finally
                    {
                        // MyImage is disposed here, ahead of the using block's own Dispose, so the
                        // lock on the _Raw copy is released before File.Delete runs below.
                        if (MyImage != null) MyImage.Dispose();
                        if (NewImage != null) NewImage.Dispose();
                        if (MyG != null) MyG.Dispose();

                        // This must follow the disposals; while MyImage is alive the copy is still
                        // locked and cannot be deleted.
                        File.Delete(TempSourceFileName);
                    }
                }
            }
            catch
            {
                // Catches failures outside the drawing block, mainly Image.FromFile on a copy that
                // is not a readable image.
                MessageBox.Show(originalImagePath + "图片已损坏，请检查！");
            }
        }

        /// <summary>
        /// 向目标图片加水印文字
        /// </summary>
        /// <param name="picture">目标图片</param>
        /// <param name="width">图片的宽</param>
        /// <param name="height">图片的高</param>
        /// <param name="watermarkText">水印文字</param>
        /// <param name="pos">水印生成位置</param>
        private static void addWatermarkText(Graphics picture, int width, int height, string watermarkText, WaterMarkPosition pos)
        {
            // Tries font sizes from 16 down to 4 and keeps the first whose measured width is under
            // the canvas width; if none fits, the size-4 font from the last pass is used.
            int[] sizes = new int[] { 16, 14, 12, 10, 8, 6, 4 };
            Font crFont = null;
            SizeF crSize = new SizeF();
            for (int i = 0; i < 7; i++)
            {
                crFont = new Font("arial", sizes[i], FontStyle.Bold);
                crSize = picture.MeasureString(watermarkText, crFont);
                if ((ushort)crSize.Width < (ushort)width)
                    break;
            }

            // The text is drawn centred on xpos (Alignment.Center), so half its width is added or
            // subtracted to put its left or right edge at 1% or 99% of the width. For example,
            // bottom-left on 800x600 with text measuring 200x20 gives xpos = 8 + 100 = 108, so the
            // text spans 8 to 208, and ypos = 594 - 20 = 574.
            float xpos = 0;
            float ypos = 0;
            switch (pos)
            {
                case WaterMarkPosition.TOP_LEFT:
                    xpos = (float)width * (float).01 + (crSize.Width / 2);
                    ypos = (float)height * (float).01;
                    break;
                case WaterMarkPosition.TOP_RIGHT:
                    xpos = ((float)width * (float).99) - crSize.Width / 2;
                    ypos = (float)height * (float).01;
                    break;
                case WaterMarkPosition.BOTTOM_RIGHT:
                    xpos = ((float)width * (float).99) - crSize.Width / 2;
                    ypos = ((float)height * (float).99) - crSize.Height;
                    break;
                case WaterMarkPosition.BOTTOM_LEFT:
                    xpos = ((float)width * (float).01) + (crSize.Width / 2);
                    ypos = ((float)height * (float).99) - crSize.Height;
                    break;
            }
            StringFormat StrFormat = new StringFormat();
            StrFormat.Alignment = StringAlignment.Center;

            // A 60%-opaque black copy (alpha 153 of 255) offset by one pixel is drawn first as a
            // drop shadow. The same text is then drawn in 60%-opaque white on top, so it stays
            // readable on light and dark areas.
            SolidBrush semiTransBrush2 = new SolidBrush(Color.FromArgb(153, 0, 0, 0));
            picture.DrawString(watermarkText, crFont, semiTransBrush2, xpos + 1, ypos + 1, StrFormat);

            SolidBrush semiTransBrush = new SolidBrush(Color.FromArgb(153, 255, 255, 255));
            picture.DrawString(watermarkText, crFont, semiTransBrush, xpos, ypos, StrFormat);

            semiTransBrush2.Dispose();
            semiTransBrush.Dispose();
        }

        /// <summary>
        /// 向目标图片添加水印图片
        /// </summary>
        /// <param name="picture">目标图片对象</param>
        /// <param name="width">图片的宽</param>
        /// <param name="height">图片的高</param>
        /// <param name="watermarkImagePath">水印图片路径</param>
        /// <param name="Pos">图片水印生成位置</param>
        private static void addWatermarkImage(Graphics picture,int width, int height, string watermarkImagePath, WaterMarkPosition Pos)
        {
            //加载水印图片
            if (File.Exists(watermarkImagePath) == false)
            {
                // A missing watermark file is ignored and nothing is drawn.
                return;
            }
            System.Drawing.Image watermarkImage = new Bitmap(watermarkImagePath);

            ImageAttributes imageAttributes = new ImageAttributes();
            ColorMap colorMap = new ColorMap();
            // Opaque pure green in the watermark is remapped to fully transparent, so it acts as a
            // colour key.
            colorMap.OldColor = Color.FromArgb(255, 0, 255, 0);
            colorMap.NewColor = Color.FromArgb(0, 0, 0, 0);
            ColorMap[] remapTable = { colorMap };
            imageAttributes.SetRemapTable(remapTable, ColorAdjustType.Bitmap);
            // The identity matrix except for the alpha row, which is scaled to 0.3, so every
            // remaining watermark pixel is drawn at 30% of its own opacity.
            float[][] colorMatrixElements = { 
                        new float[] {1.0f,  0.0f,  0.0f,  0.0f, 0.0f},
                        new float[] {0.0f,  1.0f,  0.0f,  0.0f, 0.0f},
                        new float[] {0.0f,  0.0f,  1.0f,  0.0f, 0.0f},
                        new float[] {0.0f,  0.0f,  0.0f,  0.3f, 0.0f},
                        new float[] {0.0f,  0.0f,  0.0f,  0.0f, 1.0f}
                    };
            ColorMatrix wmColorMatrix = new ColorMatrix(colorMatrixElements);
            imageAttributes.SetColorMatrix(wmColorMatrix, ColorMatrixFlag.Default,
                               ColorAdjustType.Bitmap);

            int xpos = 0;
            int ypos = 0;
            int NewWidth = 0;
            int NewHeight = 0;

            // The destination size equals the width and height passed in, so the watermark is
            // stretched over that area; each position below is a 10-pixel offset worked out
            // against that same size.
            NewWidth = Convert.ToInt32(width);
            NewHeight = Convert.ToInt32(height);
            //水印位置
            switch (Pos)
            {
                case WaterMarkPosition.TOP_LEFT:
                    xpos = 10;
                    ypos = 10;
                    break;
                case WaterMarkPosition.TOP_RIGHT:
                    xpos = (int)(width - NewWidth - 10);
                    ypos = 10;
                    break;
                case WaterMarkPosition.BOTTOM_RIGHT:
                    xpos = (int)(width - NewWidth - 10);
                    ypos = (int)(height - NewHeight) - 10;
                    break;
                case WaterMarkPosition.BOTTOM_LEFT:
                    xpos = 10;
                    ypos = (int)(height - NewHeight) - 10;
                    break;
            }

            //在图片中添加水印
            picture.DrawImage(watermarkImage, new Rectangle(xpos, ypos, NewWidth, NewHeight),
                              0, 0, watermarkImage.Width, watermarkImage.Height, GraphicsUnit.Pixel, imageAttributes);
            watermarkImage.Dispose();
            imageAttributes.Dispose();
        }


        /// <summary>
        /// 获取图像图片的格式
        /// </summary>
        public static System.Drawing.Imaging.ImageFormat GetImageFormat(string imageName)
        {
            System.Drawing.Imaging.ImageFormat imageFormat;
            // Takes the text after the last dot, in lower case; a name with no dot is compared as
            // a whole, and any unlisted extension maps to MemoryBmp.
            string strExtion = imageName.Substring(imageName.LastIndexOf('.') + 1).ToLower();
            switch (strExtion)
            {
                case "bmp":
                    imageFormat = System.Drawing.Imaging.ImageFormat.Bmp;
                    break;
                case "emf":
                    imageFormat = System.Drawing.Imaging.ImageFormat.Emf;
                    break;
                case "exif":
                    imageFormat = System.Drawing.Imaging.ImageFormat.Exif;
                    break;
                case "gif":
                    imageFormat = System.Drawing.Imaging.ImageFormat.Gif;
                    break;
                case "icon":
                    imageFormat = System.Drawing.Imaging.ImageFormat.Icon;
                    break;
                case "jpeg":
                case "jpg":
                    imageFormat = System.Drawing.Imaging.ImageFormat.Jpeg;
                    break;
                case "png":
                    imageFormat = System.Drawing.Imaging.ImageFormat.Png;
                    break;
                case "tiff":
                    imageFormat = System.Drawing.Imaging.ImageFormat.Tiff;
                    break;
                case "wmf":
                    imageFormat = System.Drawing.Imaging.ImageFormat.Wmf;
                    break;
                default:
                    imageFormat = System.Drawing.Imaging.ImageFormat.MemoryBmp;
                    break;
            }
            return imageFormat;
        }

    }
}
