/*
 * Parses a base64 seal document into header, seal and signature parts, and turns the embedded seal
 * picture into PDF images. LoatByXML decodes the base64 text as UTF-8 XML and passes the root to
 * SES_Header, SES_SealInfo and SES_SignInfo in that order, stopping at the first part that returns
 * a nonzero code. SES_SealInfo loads its property part and then its picture part. The picture part
 * keeps the base64 image and fits its display size to the image's aspect ratio, which may shrink
 * the image through the native library. GetImage later applies alpha and an optional watermark,
 * then tries native transparency with a PNG fallback, recording the rendered PNG in base64 for
 * GetXMLStr.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml;
using System.Drawing.Imaging;
using System.IO;
using LanvaNia.draberia.util;
using System.Runtime.InteropServices;

namespace LanvaNia.draberia.seal
{
    /// <summary>
    /// Root of a loaded seal. The constructor creates all three parts, so GetXMLStr and the loaders
    /// can dereference them without null checks, even before anything has been loaded.
    /// </summary>
    class SESeal
    {
        SES_Header header;
        SES_SealInfo sealInfo;
        SES_SignInfo signInfo;
        /// <summary>
        /// Holds the base64 text passed to LoatByXML. It is assigned only after every part loads,
        /// so it stays null (or keeps an earlier value) after a failed load.
        /// </summary>
        string data;//自定义多个印章

        public string Data
        {
            get { return data; }
        }
        public SES_SealInfo SealInfo
        {
            get { return sealInfo; }
        }

        public SESeal(){
            header = new SES_Header();
            sealInfo = new SES_SealInfo();
            signInfo = new SES_SignInfo();
        }

        /// <summary>
        /// Wraps the three parts' XML in a Seal element and base64-encodes the UTF-8 bytes, the
        /// same encoding LoatByXML decodes. Field values are appended as-is, with no XML escaping.
        /// </summary>
        public string GetXMLStr()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Seal>");
            sb.Append(header.GetXMLStr());
            sb.Append(sealInfo.GetXMLStr());
            sb.Append(signInfo.GetXMLStr());
            sb.Append("</Seal>");
            return Convert.ToBase64String(new UTF8Encoding().GetBytes(sb.ToString()));
        }


        /// <summary>
        /// Passes isBlock 0, so the picture is later drawn through the alpha colour matrix in
        /// opacityImgalpha.
        /// </summary>
        public int LoatByXML(string sealData, XmlElement wmEle)
        {
            return LoatByXML(sealData, wmEle, 0);
        }



        /// <summary>
        /// Return codes: 0 success, 2 header failed, 3 seal info failed, 4 signature failed, 9 for
        /// any exception such as invalid base64 or malformed XML. Parts loaded before the failing
        /// one keep their new values.
        /// </summary>
        public int LoatByXML(string sealData,XmlElement wmEle,int isBlock)
        {
            try
            {
                //解base64
                byte[] data = Convert.FromBase64String(sealData);
                
                XmlElement root = null;
                XmlDocument doc = new XmlDocument();
                // With no resolver, LoadXml does not fetch external DTDs or entities referenced by
                // the seal XML.
                doc.XmlResolver = null;

                //加载原始印章XML
                doc.LoadXml(new UTF8Encoding().GetString(data));
                root = doc.DocumentElement;

                //加载印章头部信息
                if (header.LoadByXML(root) > 0) 
                    return 2;
                
                //加载印章信息
                if (sealInfo.LoadByXML(root, wmEle, isBlock) > 0) 
                    return 3;
                
                //加载印章签名信息
                if (signInfo.LoadByXML(root) > 0) 
                    return 4;

                // Reached only when all three parts returned 0.
                this.data = sealData;
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return 9;
            }

            return 0;
        }

        /// <summary>
        /// Returns the signDate text exactly as read from the XML, not the parsed DateTime that
        /// SES_SignInfo serializes.
        /// </summary>
        public String GetDateTime()
        {
            return signInfo.GetDateTime();
        }

    }

    /// <summary>
    /// Picture part of a seal. data holds the source image in base64, width and height hold its
    /// display size, and picDataB64 holds the PNG produced during rendering, which is what
    /// GetXMLStr emits.
    /// </summary>
    class SES_ESPictrueInfo
    {
        string type = "";
        string data = "";
        float width = 0;
        float height = 0;
        /// <summary>
        /// Set only through ProjectFlag; GetXMLStr does not write it.
        /// </summary>
        Int32 m_ProjectFlag = 0;//0 图章  1签批
        /// <summary>
        /// Filled by GetBitmapB64Str; split renders are joined with '|' in strip order.
        /// </summary>
        string picDataB64 = "";
        int isSealToGray = 0;
        SES_WaterMark wm;
        /// <summary>
        /// 0 makes opacityImgalpha apply the alpha matrix to the picture; any other value copies
        /// the pixels unchanged.
        /// </summary>
        int isBlock;

        /// <summary>
        /// Native helper taking a source PNG path, a destination PNG path and a scale. Callers
        /// ignore its return value, treat lRes == 0 as success and only then read the destination
        /// file.
        /// </summary>
        [DllImport("TGImageTools.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern Int64 FormartTransparent(String sourceFile, String despFile, float scale, ref Int64 lRes);

        /// <summary>
        /// Writes picDataB64 rather than data, so the data element stays empty until GetImage or
        /// GetBitmapB64Str has run.
        /// </summary>
        public string GetXMLStr()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<PictrueInfo>");
            sb.Append("<type>");
            sb.Append(type);
            sb.Append("</type>");

            sb.Append("<data>");
            sb.Append(picDataB64);
            sb.Append("</data>");

            sb.Append("<width>");
            sb.Append(width.ToString());
            sb.Append("</width>");

            sb.Append("<height>");
            sb.Append(height.ToString());
            sb.Append("</height>");
            sb.Append("</PictrueInfo>");

            return sb.ToString();
        }

        public SES_ESPictrueInfo()
        {
        }

        public SES_ESPictrueInfo(string imgB64)
        {
            this.data = imgB64;
        }

        public string Data
        {
            get { return data; }
            set { data = value; }
        }

        public float Width
        {
            get { return width; }
            set { width = value; }
        }

        public float Height
        {
            get { return height; }
            set { height = value; }
        }

        /// <summary>
        ///  工程标识。（0：印章。1：签批）
        /// </summary>
        public Int32 ProjectFlag
        {
            get { return m_ProjectFlag; }
            set { m_ProjectFlag = value; }
        }

        //印章转换为灰度图标表示
        public int IsSealToGray
        {
            get { return isSealToGray; }
            set { isSealToGray = value; }
        }

        public SES_WaterMark WaterMark
        {
            get { return wm; }
            set { wm = value; }
        }

        #region "获取印章的BASE64编码列表"

        /// <summary>
        /// Treats data as base64 images separated by '|'. A single image yields a one-element
        /// array, and empty data yields one empty string.
        /// </summary>
        public string[] PicDataB64List()
        {
            return data.Split('|');
        }
       
        #endregion

        /// <summary>
        /// 重新设定印章的尺寸
        /// </summary>
        /// <returns></returns>
        public int ReSetSealSize()
        {
            //(印章图片尺寸/显示尺寸)比例。用于重设printScale。
            try
            {
                //解base64文件
                byte[] data = Convert.FromBase64String(this.data);
                // The decoded bytes are read as an image only to get its pixel size for the fit
                // below.
                MemoryStream ms = new MemoryStream(data, 0, data.Length);
                //生成图片对象
                System.Drawing.Image img = System.Drawing.Image.FromStream(ms);
                //显示控件的尺寸: width，height
                //图片的尺寸: w,h
                float w = img.Width;
                float h = img.Height;
                //计算比例
                float xScal = w / width;
                float yScal = h / height;
                //宽度优先
                if (xScal > yScal)
                {
                    height = h / xScal;
                }
                else
                {
                    width = w / yScal;
                }

                //计算可调节的缩小最终大小。
                float defalutScaleTo = 8;
                // The scale is clamped to at most 1, so the image is only ever shrunk. In the
                // 400x200 example, min(8/4, 8/2) = 2 is clamped to 1 and nothing happens; a
                // 1600x1600 image in a 100x100 box gives 8/16 = 0.5, so GetPicThumbnail(0.5)
                // replaces data.
                float scale = Math.Min(defalutScaleTo / xScal, defalutScaleTo / yScal);
                if (scale > 1) scale = 1;
                if (1 > scale)
                {
                    GetPicThumbnail(scale);
                }

            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
            }
            // Always returns 0; a decode or native failure is only logged and leaves the fields as
            // they were at that point.
            return 0;
        }

        /// <summary>
        /// Returns 2 if PictrueInfo or any of type, data, width or height is missing or empty, 1 on
        /// an exception such as a non-numeric size, and 0 otherwise. Fields assigned before a
        /// failing check keep their new values.
        /// </summary>
        public int LoadByXML(XmlElement sealInfo, XmlElement wmEle, int isBlock)
        {

            try
            {
                XmlElement item = null;
                string value = null;

                item = XmlUtil.GetElement(sealInfo, "PictrueInfo");
                if (null == item) 
                    return 2;

                value = XmlUtil.GetElementText(item, "type");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.type = value;

                value = XmlUtil.GetElementText(item, "data");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.data = value;

                value = XmlUtil.GetElementText(item, "width");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                // Convert.ToSingle parses using the current culture, so the decimal separator in
                // width and height must match it.
                this.width = Convert.ToSingle(value);

                value = XmlUtil.GetElementText(item, "height");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.height = Convert.ToSingle(value);

                XmlElement xmlPropertyInfo = null;
                xmlPropertyInfo = XmlUtil.GetElement(sealInfo, "PropertyInfo");
                // PropertyInfo is optional here. When it is absent, IsSealToGray keeps its current
                // value, initially 0.
                if (null != xmlPropertyInfo)
                {
                    int propertyType = 0;
                    value = XmlUtil.GetElementText(xmlPropertyInfo, "type");
                    if (!string.IsNullOrEmpty(value))
                    {
                        propertyType = Convert.ToInt32(value);
                    }

                    value = XmlUtil.GetElementText(xmlPropertyInfo, "isSealToGray");
                    // An explicit isSealToGray wins. Otherwise a property type of 1 defaults to 1
                    // and every other type defaults to 0.
                    if (!string.IsNullOrEmpty(value))
                        this.IsSealToGray = Convert.ToInt32(value);
                    else if (1 == propertyType)
                        this.IsSealToGray = 1;//手签的PNG图像不是灰度图像，暂时处理
                    else
                        this.IsSealToGray = 0;
                    
                }

                //加载水印
                if (null != wmEle)
                {
                    wm = new SES_WaterMark();
                    // The watermark's return code is not checked, so wm is kept even when its load
                    // returned 2. It is then drawn with whatever fields it did read.
                    wm.LoadByXML(wmEle);
                }

                // Stored before resizing so that later rendering calls see the block mode.
                this.isBlock = isBlock;

                //重设印章大小
                this.ReSetSealSize();
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return 1;
            }

            return 0;
        }

        /// <summary>
        /// 重绘图片，调节透明度   
        /// </summary>   
        /// <param name="image">原始图片</param>   
        /// <param name="alpha">透明度 值为0.1-1之间 值越小越透明</param>   
        /// <returns></returns>   
        public Bitmap opacityImgalpha(System.Drawing.Image image, int width, int height, int srcX, int srcY, float alpha = 0.9f)
        {
            // Identity matrix except the alpha row, so only transparency changes. With the default
            // 0.9, a fully opaque pixel (A 255) comes out at about 230, while RGB stays the same.
            float[][] matrixItems =
            {
              new float[] {1, 0, 0, 0, 0},//red
              new float[] {0, 1, 0, 0, 0},//green
              new float[] {0, 0, 1, 0, 0},//blue
              new float[] {0, 0, 0, alpha, 0},//透明度
              new float[] {0, 0, 0, 0, 1}};
            //ImageAttributes 类包含有关在呈现时如何操作位图和图元文件颜色的信息。   
            var colorMatrix = new System.Drawing.Imaging.ColorMatrix(matrixItems);
            var attr = new System.Drawing.Imaging.ImageAttributes();
            //ColorMatrixFlag 枚举指定在进行颜色调整以及灰度缩放或颜色反转等其他图像操作时要使用的颜色。  
            //ColorAdjustType 枚举指定用于颜色调整的类别(例如包围色调整、图像调整)。   
            attr.SetColorMatrix(colorMatrix, System.Drawing.Imaging.ColorMatrixFlag.Default, System.Drawing.Imaging.ColorAdjustType.Bitmap);

            // Source and destination rectangles are both width x height, so the region starting at
            // (srcX, srcY) is copied without scaling into a new 32-bit ARGB bitmap.
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            //从指定的 System.Drawing.Image 创建新的 System.Drawing.Graphics  
            Graphics g = System.Drawing.Graphics.FromImage(bitmap);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;

            // Only block mode 0 passes the alpha attributes; other modes copy the pixels
            // unchanged.
            if (isBlock == 0)
                g.DrawImage(image,
                    new System.Drawing.Rectangle(0, 0, width, height), // Dest rect  
                    srcX, srcY,    // Source rect  
                    width, height,
                    GraphicsUnit.Pixel, attr);
            else
                g.DrawImage(image,
                    new System.Drawing.Rectangle(0, 0, width, height), // Dest rect  
                    srcX, srcY,    // Source rect  
                    width, height,
                    GraphicsUnit.Pixel);


            if (null != wm)
            {
                // The watermark is sized from the source image's dimensions, not the width and
                // height arguments. GetImage passes the full image size, so the two match there.
                // The same alpha attributes also apply to image watermarks.
                wm.DrawWaterMark(g, image.Width, image.Height, attr);
            }

            // The caller owns the returned bitmap.
            g.Dispose();
            return bitmap;
        }
       
        /// <summary>
        /// 获取印章图片，png位图
        /// </summary>
        /// <returns>印章图片</returns>
        public DrabeRiaSharp.text.Image GetTransparentImage(System.Drawing.Bitmap bmpTmp)
        {
            // Returns null when the native step reports failure or anything throws, which is the
            // signal callers use to fall back to a plain PNG instance.
            DrabeRiaSharp.text.Image itextImageTransparent = null;
            string tempPath = Path.GetTempPath();
            string pngSuffix = ".png";
            string sourceFileTemp = tempPath + "\\sourceFile" + Environment.TickCount + pngSuffix;
            string despFileTemp = tempPath + "\\despFile" + Environment.TickCount + pngSuffix;
            try
            {
                // The native helper works only on files, so the bitmap is written to a temporary
                // PNG first.
                bmpTmp.Save(sourceFileTemp);

                Int64 lRes = 0;
                FormartTransparent(sourceFileTemp, despFileTemp, 1.0f, ref lRes);

                if (0 == lRes)
                {
                    itextImageTransparent = DrabeRiaSharp.text.Image.GetInstance(despFileTemp);
                }
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
            }
            finally
            {
                // Runs on success and failure alike. File.Delete does not throw when a file was
                // never created.
                File.Delete(sourceFileTemp);
                File.Delete(despFileTemp);
            }
            return itextImageTransparent;
        }
    
        #region "灰度转换"
        /// <summary>
        /// Overwrites bmp in place and returns the same instance. It uses weights of 0.3, 0.59 and
        /// 0.11 and keeps each pixel's alpha; for example, pure red (255,0,0) becomes 76, since
        /// 76.5 is truncated.
        /// </summary>
        public static Bitmap ToGray(Bitmap bmp)
        {
            for (int i = 0; i < bmp.Width; i++)
            {
                for (int j = 0; j < bmp.Height; j++)
                {
                    Color originColor = bmp.GetPixel(i, j);
                    int grayColor = (int)((originColor.R * 0.3) + (originColor.G * 0.59) + (originColor.B * 0.11));
                    Color newColor = Color.FromArgb(originColor.A,grayColor, grayColor, grayColor);
                    bmp.SetPixel(i, j, newColor);
                }
            }
            return bmp;
        }
        #endregion

        /// <summary>
        /// An index of 0 or 1 replaces picDataB64 and a larger index appends '|' plus the new
        /// base64. Three strips rendered with indexes 1, 2 and 3 therefore give "A|B|C". Returns 1
        /// on exception and 0 otherwise, including when the temp file is not found.
        /// </summary>
        public int GetBitmapB64Str(System.Drawing.Bitmap bmp, int index = 0)
        {
            try
            {
                //保存正常印章图片源文件
                string tempPath = Path.GetTempPath();
                string pngSuffix = ".png";
                string sealpathtempPath = tempPath + "\\bmpFile" + Environment.TickCount + pngSuffix;
                // The bitmap goes through a temporary PNG file, so the stored base64 is PNG data
                // whatever format the source had.
                bmp.Save(sealpathtempPath);

                //设置印章BASE64数据
                if (System.IO.File.Exists(sealpathtempPath))
                {
                    Stream sealstream = new FileStream(sealpathtempPath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    if (null != sealstream)
                    {
                        byte[] sealbytearray = new byte[sealstream.Length];
                        int len = sealstream.Read(sealbytearray, 0, (int)sealstream.Length);
                        if (index <= 1)
                        {
                            this.picDataB64 = Convert.ToBase64String(sealbytearray);
                        }
                        else
                        {
                            this.picDataB64 += "|";
                            this.picDataB64 += Convert.ToBase64String(sealbytearray);
                        }
                        sealstream.Close();
                    }

                    // The file is deleted only when it existed; an exception thrown before this
                    // point leaves it in the temp folder.
                    File.Delete(sealpathtempPath);
                }

            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return 1;
            }
            return 0;
        }

        /// <summary>
        /// Renders the whole seal as one image. The order is: decode data, apply alpha and
        /// watermark, record the PNG in picDataB64 as a single value (index 0), then try native
        /// transparency. Returns null for empty data or on any failure.
        /// </summary>
        public DrabeRiaSharp.text.Image GetImage()
        {
            if (null == data || data.Equals("")) return null;
            DrabeRiaSharp.text.Image imgTG = null;
            try
            {
                //解base64
                byte[] sealImgByte = Convert.FromBase64String(data);
                MemoryStream sealMs = new MemoryStream(sealImgByte, 0, sealImgByte.Length);

                //生成图片对象
                System.Drawing.Image img = System.Drawing.Image.FromStream(sealMs);

                //调节透明度
                var bitmap = opacityImgalpha(img, (int)img.Width, (int)img.Height, 0, 0);
                 
                //保存正常印章图片源文件
                GetBitmapB64Str(bitmap, 0);

                //调节颜色的alpha透明信道
                if (null == (imgTG = GetTransparentImage(bitmap)))
                {
                    // Fallback when the native transparency step returned null: the rendered
                    // bitmap is embedded as PNG.
                    imgTG = DrabeRiaSharp.text.Image.GetInstance(bitmap, System.Drawing.Imaging.ImageFormat.Png);
                }
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return null;
            }

            return imgTG;

        }

        /// <summary>
        /// Same crop as opacityImgalpha's block-mode branch, without alpha attributes or watermark,
        /// so strips cut from an already rendered image are not faded twice.
        /// </summary>
        private Bitmap DivisionBmp(Bitmap fullBmp, int width, int height, int srcX, int srcY)
        {
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            //从指定的 System.Drawing.Image 创建新的 System.Drawing.Graphics  
            Graphics g = System.Drawing.Graphics.FromImage(bitmap);
            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
            g.DrawImage(fullBmp,
                    new System.Drawing.Rectangle(0, 0, width, height), // Dest rect  
                    srcX, srcY,    // Source rect  
                    width, height,
                    GraphicsUnit.Pixel);

            g.Dispose();
            return bitmap;
        }

        /// <summary>
        /// Splits the seal into sealCount vertical strips of equal width. Returns null on any
        /// failure, including a sealCount of 0, where the division throws.
        /// </summary>
        public List<DrabeRiaSharp.text.Image> GetImage(int sealCount)
        {
            List<DrabeRiaSharp.text.Image> imageList = new List<DrabeRiaSharp.text.Image>();  
            try
            {
                //解base64
                byte[] sealImgByte = Convert.FromBase64String(data);
                MemoryStream sealMs = new MemoryStream(sealImgByte, 0, sealImgByte.Length);

                //生成图片对象
                System.Drawing.Image img = System.Drawing.Image.FromStream(sealMs);

                // Integer division drops the remainder: a width of 301 split 3 ways gives
                // 100-pixel strips at x = 0, 100 and 200, so column 300 is not in any strip.
                int dividtionWidthSeal = (int)(img.Width / sealCount);

                // Alpha and watermark are applied once to the full image, so a watermark centred
                // on the whole seal spans several strips.
                var bitmapFull = opacityImgalpha(img, (int)img.Width, (int)img.Height, 0, 0, 0.9f);

                //分块印章的位图
                Bitmap divisionBitmap = null;
                DrabeRiaSharp.text.Image imgTG;
                for (int i = 0; i < sealCount; i++)
                {
                    #region "印章图像铺开"

                    //分块获取印章
                    divisionBitmap = DivisionBmp(
                        bitmapFull,
                        dividtionWidthSeal,
                        img.Height,
                        dividtionWidthSeal * i,
                        0);

                    // Passing i + 1 makes the first strip reset picDataB64 and the later strips
                    // append to it.
                    GetBitmapB64Str(divisionBitmap, i + 1);
                     
                    //调节颜色的alpha透明信道
                    if (null == (imgTG = GetTransparentImage(divisionBitmap)))
                    {
                        imgTG = DrabeRiaSharp.text.Image.GetInstance(divisionBitmap, System.Drawing.Imaging.ImageFormat.Png);
                    }
                    // The list order matches the left-to-right strip order and the '|' order in
                    // picDataB64.
                    imageList.Add(imgTG);

                    #endregion
                    
                }
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return null;
            }

            return imageList;

        }

        /// <summary>
        /// 使用c++
        /// </summary>
        /// <param name="scale"></param>
        /// <returns></returns>
        public bool GetPicThumbnail(float scale)
        {
            // Rescales data through the native helper. It returns true and replaces data with the
            // helper's output only when lRes is 0; otherwise data is left unchanged.
            bool bRet = false;
            string tempPath = Path.GetTempPath();
            string pngSuffix = ".png";
            string sourceFileTemp = tempPath + "\\sourceFile" + Environment.TickCount + pngSuffix;
            string despFileTemp = tempPath + "\\despFile" + Environment.TickCount + pngSuffix;

            try
            {
                Int64 lRes = 0;
                //解base64
                byte[] sealImgByte = Convert.FromBase64String(data);
                MemoryStream sealMs = new MemoryStream(sealImgByte, 0, sealImgByte.Length);

                //生成图片对象
                System.Drawing.Image img = System.Drawing.Image.FromStream(sealMs);

                // The bytes were already decoded into an Image above, so data that is not a
                // readable image throws before any file is written.
                System.IO.File.WriteAllBytes(sourceFileTemp, sealImgByte);

                FormartTransparent(sourceFileTemp, despFileTemp, scale, ref lRes);

                if (0 == lRes)
                {
                    data = Convert.ToBase64String(System.IO.File.ReadAllBytes(despFileTemp));
                    bRet = true;
                }
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
            }
            finally
            {
                File.Delete(sourceFileTemp);
                File.Delete(despFileTemp);
            }

            return bRet;

        }

    }

    /// <summary>
    /// Property part of a seal. type and name are required; cert, createDate and isSealToGray are
    /// optional, and isSealToGray is kept as text.
    /// </summary>
    class SES_ESPropertyInfo
    {
        string type = "";
        string name = "";
        string cert = "";
        string isSealToGray = "0";
        DateTime createDate;

        public string GetXMLStr()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<PropertyInfo>");

            sb.Append("<type>");
            sb.Append(type);
            sb.Append("</type>");

            sb.Append("<name>");
            sb.Append(name);
            sb.Append("</name>");

            sb.Append("<cert>");
            sb.Append(cert);
            sb.Append("</cert>");

            sb.Append("<createDate>");
            // Uses the current culture's format. When no createDate was loaded it prints
            // DateTime's default value.
            sb.Append(createDate.ToString());
            sb.Append("</createDate>");

            sb.Append("<isSealToGray>");
            sb.Append(isSealToGray);
            sb.Append("</isSealToGray>");

            sb.Append("</PropertyInfo>");

            return sb.ToString();
        }


        public string Name
        {
            get { return name; }
        }

        public string Type
        {
            get { return type; }
        }

        public string IsSealToGray
        {
            get { return isSealToGray; }
        }


        public int LoadByXML(XmlElement sealInfo)
        {

            try
            {
                XmlElement item = null;
                string value = null;


                item = XmlUtil.GetElement(sealInfo, "PropertyInfo");
                if (null == item) 
                    return 2;

                value = XmlUtil.GetElementText(item, "type");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.type = value;

                value = XmlUtil.GetElementText(item, "name");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.name = value;

                value = XmlUtil.GetElementText(item, "cert");
                // cert may be null or empty here. StringBuilder.Append of a null string appends
                // nothing, so GetXMLStr then writes an empty cert element.
                this.cert = value;

                value = XmlUtil.GetElementText(item, "createDate");
                if (!string.IsNullOrEmpty(value))
                    this.createDate = Convert.ToDateTime(value);

                value = XmlUtil.GetElementText(item, "isSealToGray");
                if (!string.IsNullOrEmpty(value))
                    this.isSealToGray = value;
                else if ("1" == this.type)
                    this.isSealToGray = "1";//手签的PNG图像不是灰度图像，暂时处理
                else
                    this.isSealToGray = "0";

            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return 1;
            }

            return 0;
        }
    }

    /// <summary>
    /// Header part. ID, version and Vid are required and length is optional.
    /// </summary>
    class SES_Header
    {
        string ID = "";
        string version = "";
        string Vid = "";
        string length = "";

        public string GetXMLStr()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Header>");

            sb.Append("<ID>");
            sb.Append(ID);
            sb.Append("</ID>");

            sb.Append("<version>");
            sb.Append(version);
            sb.Append("</version>");

            sb.Append("<Vid>");
            sb.Append(Vid);
            sb.Append("</Vid>");

            sb.Append("<length>");
            sb.Append(length);
            sb.Append("</length>");

            sb.Append("</Header>");

            return sb.ToString();
        }

        /// <summary>
        /// Returns 2 if Header or a required field is missing or empty, 1 on exception and 0 on
        /// success. length keeps its earlier value when absent.
        /// </summary>
        public int LoadByXML(XmlElement root)
        {

            try
            {
                XmlElement item = null;
                string value = null;


                item = XmlUtil.GetElement(root, "Header");
                if (null == item) 
                    return 2;

                value = XmlUtil.GetElementText(item, "ID");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.ID = value;

                value = XmlUtil.GetElementText(item, "version");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.version = value;

                value = XmlUtil.GetElementText(item, "Vid");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.Vid = value;

                value = XmlUtil.GetElementText(item, "length");
                if (!string.IsNullOrEmpty(value))
                    this.length = value;
            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return 1;
            }

            return 0;
        }
    }

    /// <summary>
    /// Seal-info part combining an optional esID with the property part and the picture part.
    /// </summary>
    class SES_SealInfo
    {
        string esID = "";

        SES_ESPropertyInfo property;
        SES_ESPictrueInfo picture;

        public string GetXMLStr()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<SealInfo>");

            //印章ID
            sb.Append("<esID>");
            sb.Append(esID);
            sb.Append("</esID>");

            //get SES_ESPropertyInfo XML Str
            sb.Append(property.GetXMLStr());

            //get SES_ESPictrueInfo
            sb.Append(picture.GetXMLStr());

            sb.Append("</SealInfo>");

            return sb.ToString();
        }

        public SES_SealInfo()
        {
            property = new SES_ESPropertyInfo();
            picture = new SES_ESPictrueInfo();
        }

        public SES_ESPictrueInfo Picture
        {
            get { return picture; }
        }

        public SES_ESPropertyInfo Property
        {
            get { return property; }
        }

        /// <summary>
        /// Returns 2 if SealInfo is missing, 3 if the property part fails, 4 if the picture part
        /// fails, 1 on exception and 0 on success. The watermark element and block mode go only to
        /// the picture part, which is loaded after the property part.
        /// </summary>
        public int LoadByXML(XmlElement root, XmlElement wmEle, int isBlock)
        {


            try
            {
                XmlElement item = null;
                string value = null;


                item = XmlUtil.GetElement(root, "SealInfo");
                if (null == item) 
                    return 2;

                value = XmlUtil.GetElementText(item, "esID");
                if (!string.IsNullOrEmpty(value))
                    this.esID = value;

                if (this.property.LoadByXML(item) > 0) 
                    return 3;

                if (this.picture.LoadByXML(item, wmEle, isBlock) > 0) 
                    return 4;

            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return 1;
            }

            return 0;
        }
    }

    /// <summary>
    /// Signature part. cert, signatureAlgorithm, signData and signDate are all required.
    /// </summary>
    class SES_SignInfo
    {
        string cert = "";
        string signatureAlgorithm = "";
        string signData = "";
        /// <summary>
        /// The signDate text as read, kept apart from the parsed signDate that GetXMLStr writes, so
        /// GetDateTime returns the original text.
        /// </summary>
        string signDatestr = "";
        DateTime signDate;

        public string GetXMLStr()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<SignInfo>");

            sb.Append("<cert>");
            sb.Append(cert);
            sb.Append("</cert>");

            sb.Append("<signatureAlgorithm>");
            sb.Append(signatureAlgorithm);
            sb.Append("</signatureAlgorithm>");

            sb.Append("<signData>");
            sb.Append(signData);
            sb.Append("</signData>");

            sb.Append("<signDate>");
            sb.Append(signDate.ToString());
            sb.Append("</signDate>");

            sb.Append("</SignInfo>");

            return sb.ToString();
        }

        public String GetDateTime()
        {
            return signDatestr;
        }


        public int LoadByXML(XmlElement root)
        {

            XmlElement item = null;
            string value = null;

            try
            {
                item = XmlUtil.GetElement(root, "SignInfo");
                if (null == item) 
                    return 2;

                value = XmlUtil.GetElementText(item, "cert");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.cert = value;

                value = XmlUtil.GetElementText(item, "signatureAlgorithm");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.signatureAlgorithm = value;

                value = XmlUtil.GetElementText(item, "signData");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.signData = value;

                value = XmlUtil.GetElementText(item, "signDate");
                if (string.IsNullOrEmpty(value)) 
                    return 2;
                this.signDatestr = value;

                // An unparseable date does not fail the load; signDate falls back to the current
                // time while signDatestr keeps the original text.
                try
                {
                    this.signDate = Convert.ToDateTime(value);
                }
                catch (Exception ex)
                {
                    
                    this.signDate = System.DateTime.Now;
                }

            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return 1;
            }

            return 0;

        }


    }

    /// <summary>
    /// Watermark definition: type 1 draws text and type 2 draws an image from a file path. Any
    /// other type loads but draws nothing.
    /// </summary>
    class SES_WaterMark
    {

        private int type = 1;//1 文字 2 图片

        public int Type
        {
            get { return type; }
        }
        private string content;//文字的内容
        private string imgPath;// 图片的路径
        private int red;
        private int green;
        private int blue;

        /// <summary>
        /// Becomes true only when LoadByXML completes without an early return or exception.
        /// </summary>
        private bool isUseWM = false;
        /// <summary>
        /// Returns null until a load has succeeded, so callers can tell whether a watermark is in
        /// use.
        /// </summary>
        public string GetWaterMarkInfo()
        {
            if (!isUseWM) return null;
            StringBuilder sb = new StringBuilder();
            sb.Append("<type>").Append(type).Append("</type>");
            sb.Append("<content>").Append(content).Append("</content>");
            sb.Append("<imgPath>").Append(imgPath).Append("</imgPath>");
            sb.Append("<red>").Append(red).Append("</red>");
            sb.Append("<green>").Append(green).Append("</green>");
            sb.Append("<blue>").Append(blue).Append("</blue>");
            return sb.ToString();
        }

        /// <summary>
        /// Returns 2 for a null element, for type 1 without content, or for type 2 without imgPath;
        /// returns 1 for non-numeric numbers. Color components are not range-checked here, but
        /// Color.FromArgb throws during drawing when a component is outside 0 to 255.
        /// </summary>
        public int LoadByXML(XmlElement wmEle)
        {
            try
            {
                isUseWM = false;
                string value = null;
                if (null == wmEle) 
                    return 2;

                value = XmlUtil.GetElementText(wmEle, "type");
                if (!string.IsNullOrEmpty(value)) 
                    this.type = Convert.ToInt32(value);

                value = XmlUtil.GetElementText(wmEle, "content");
                if (!string.IsNullOrEmpty(value)) 
                    this.content = value;
                if (this.type == 1 && string.IsNullOrEmpty(content)) 
                    return 2;

                value = XmlUtil.GetElementText(wmEle, "imgPath");
                if (!string.IsNullOrEmpty(value)) 
                    this.imgPath = value;
                if (this.type == 2 && string.IsNullOrEmpty(imgPath)) 
                    return 2;                

                value = XmlUtil.GetElementText(wmEle, "red");
                if (!string.IsNullOrEmpty(value)) 
                    this.red = Convert.ToInt32(value);

                value = XmlUtil.GetElementText(wmEle, "green");
                if (!string.IsNullOrEmpty(value))
                    this.green = Convert.ToInt32(value);

                value = XmlUtil.GetElementText(wmEle, "blue");
                if (!string.IsNullOrEmpty(value))
                    this.blue = Convert.ToInt32(value);

            }
            catch (Exception ex)
            {
                belneRel.logWrite(ex.Message);
                return 1;
            }
            isUseWM = true;
            return 0;
        }

        public void DrawWaterMark(System.Drawing.Graphics grap, int width, int height, System.Drawing.Imaging.ImageAttributes imageAtt)
        {
            if (type == 1)
                DrawWMString(grap, width, height);
            if (type == 2)
                DrawWMImage(grap, width, height, imageAtt);
        }

        /// <summary>
        /// Draws the text centred on the width x height area in a brush with alpha 50 out of 255,
        /// so it appears faint.
        /// </summary>
        private void DrawWMString(System.Drawing.Graphics grap, int width, int height)
        {
            // Sizes run from largest to smallest, so the loop keeps the first one whose measured
            // text is narrower than width. If the text measures 320 wide at size 48 and 280 at 46
            // for a width of 300, it uses 46. If no size fits, the last size, 4, is used.
            int[] ii = new int[] { 90, 80, 70, 60, 50, 48, 46, 44, 42, 40, 38, 36, 34, 32, 30, 28, 26, 24, 22, 20, 18, 16, 14, 12, 10, 8, 6, 4 };//字体大小数组	
            System.Drawing.Font font = null;
            System.Drawing.SizeF size = new System.Drawing.SizeF();
            for (int i = 0; i < ii.Length; i++)
            {
                font = new System.Drawing.Font("Arial Black", ii[i], System.Drawing.FontStyle.Bold);
                size = grap.MeasureString(content, font);
                if ((ushort)size.Width < (ushort)width)
                {
                    break;
                }
            }
            System.Drawing.Brush brush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(50, red, green, blue));
            grap.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
            grap.DrawString(content, font, brush, (width - size.Width)/2, height/2 - size.Height/2, System.Drawing.StringFormat.GenericDefault);
            
        }


        /// <summary>
        /// Draws nothing when imgPath does not name an existing file.
        /// </summary>
        private void DrawWMImage(System.Drawing.Graphics grap, int width, int height, System.Drawing.Imaging.ImageAttributes imageAtt)
        {
            if (System.IO.File.Exists(imgPath))
            {
                using(System.Drawing.Image img = System.Drawing.Image.FromFile(imgPath))
                {
                    System.Drawing.Bitmap logo = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(logo);
                    // The logo is scaled into the top-left width/2 x height/2 quarter of a
                    // transparent canvas.
                    g.DrawImage(img, 
                        new System.Drawing.Rectangle(0, 0, width / 2, height / 2), 
                        new System.Drawing.Rectangle(0, 0, img.Width, img.Height), 
                        System.Drawing.GraphicsUnit.Pixel);
                    g.Dispose();

                    // Pure white pixels become transparent, in addition to the canvas area that
                    // was never drawn on.
                    logo.MakeTransparent(System.Drawing.Color.White);
                    //插入的位置是中间插。
                    grap.DrawImage(logo, 
                        new System.Drawing.Rectangle(height / 4, height / 4, height / 2, height / 2), 
                        0, 0, height / 2, height / 2,  System.Drawing.GraphicsUnit.Pixel,  imageAtt);
                    
                    img.Dispose();
                }
             }
        }
    }
}
