/*
 * Renders the first pages of each bidder qualification PDF in the current section to JPEG files,
 * sends each image to an OCR service, and turns the response into a certificate name and expiry
 * date. GetQualificationInfo drives this: it empties the image folder, calls CreateZiZhiFile to
 * refill it through ConvertPDFToImage, then passes every image to GetQualificationInfoByImgPath.
 * Both OCR methods share ImgToBase64String and keep the latest date found in the OCR text. The
 * folder path is fixed in the constructor and shared by rendering and reading, so rendering must
 * finish before the folder is listed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Drawing.Imaging;
using O2S.Components.PDFRender4NET;
using System.Drawing;
using System.IO;
using itSub = iTextSharp2.text;
using itPdf = iTextSharp2.text.pdf;
using itPath = iTextSharp2.text.pdf.parser;
using System.Text.RegularExpressions;
using Alvorio.ZTBIntelligentEvaluation.Common;
using Alvorio.ZTBIntelligentEvaluation.DataBase.DBEntity;
using Alvorio.ZTBIntelligentEvaluation.Entity;
using Newtonsoft.Json;

namespace Alvorio.ZTBIntelligentEvaluation.Util
{
    public class QualificationExpDate
    {
        private ZTBIntelEvalHelper ztbHelper;
        private string ziZhiFilePath;
        public QualificationExpDate(ZTBIntelEvalHelper helper)
        {
            //证书文件的存放地址
            ziZhiFilePath = ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath + "\\DataFiles\\AsyncFileUpload\\tempdata\\BiaoDuanFiles\\ZiZhi";

            this.ztbHelper = helper;
        }

        /// <summary>
        /// 获取资质信息列表
        /// </summary>
        /// <returns></returns>
        public List<QualificationInfoEntity> GetQualificationInfo()
        {
            // Deleting and recreating the folder means only images from this run are read;
            // otherwise files from an earlier section would be scanned again.
            if (Directory.Exists(ziZhiFilePath))
            {
                Directory.Delete(ziZhiFilePath, true);
            }
            Directory.CreateDirectory(ziZhiFilePath);

            CreateZiZhiFile();

            List<QualificationInfoEntity> lstEntity = new List<QualificationInfoEntity>();
            // Every file in the folder is sent to OCR, one HTTP call per rendered page.
            string[] imgPathList = Directory.GetFiles(ziZhiFilePath);
            foreach (string item in imgPathList)
            {
                try
                {
                    QualificationInfoEntity entity = GetQualificationInfoByImgPath(item);
                    // A null result means the OCR text lacked the certificate words. Entries
                    // marked 长期 (long-term) are also left out, so only dated qualifications are
                    // returned.
                    if (entity != null)
                    {
                        if (entity.ZiZhiExpDate != "长期")
                        {
                            lstEntity.Add(entity);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // One failing image is logged and skipped, so the others are still processed.
                    Log.Write2LogFiles("获取资质信息出错：" + ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
            for (int i = 0; i < lstEntity.Count; i++)
            {
                lstEntity[i].Xu = i + 1;
            }
            return lstEntity;
        }

        public void CreateZiZhiFile()
        {
            // Queries bidder technical files with max_file_level=2 for the section GUID in the
            // global cache. As elsewhere, the first character of FilePath is dropped before
            // appending it to AppStartupPath.
            string BiaoDianFileSql = "max_file_level=2";
            List<PingBiao_TB_TechFile> ZiZhiFileList = PingBiao_TB_TechFile.QueryList(ztbHelper.DBOptBase, BiaoDianFileSql, new DBCmdParameter
            {
                FieldName = "tenderSectionGuidL",
                DbType = DbType.String,
                Value = ZTBIntelligentEvaluationGlobalCache.Instance.BiaoDuanGuid
            });

            if (ZiZhiFileList.Count > 0)
            {
                foreach (PingBiao_TB_TechFile item in ZiZhiFileList)
                {
                    string PdfPath = ZTBIntelligentEvaluationGlobalCache.Instance.AppStartupPath + item.FilePath.Substring(1);
                    string FileName = item.FileName;

                    // Renders at most pages 1 to 6 of each file as JPEG at 560 dpi (56 × Ten). The
                    // images are named FileName_ plus the page number plus .Jpeg, because
                    // ImageFormat.Jpeg.ToString() gives "Jpeg".
                    ConvertPDFToImage(PdfPath, ziZhiFilePath, FileName + "_", 1, 6, ImageFormat.Jpeg, Definition.Ten);
                }
            }
        }


        /// <summary>
        /// 清晰度值常量枚举，值越大，越清晰,但值越大，生成的图片大小越大，需要考虑在性能和图片清晰度方面取一个平衡
        /// </summary>
        private enum Definition
        {
            /// <summary>
            /// The render dpi is 56 times the member value, so Ten gives 560 dpi.
            /// </summary>
            One = 1, //56*1=56
            Two = 2,
            Three = 3,
            Four = 4,
            Five = 5,
            Six = 6,
            Seven = 7,
            Eight = 8,
            Nine = 9,
            Ten = 10
        }

        /// <summary>
        /// 将Pdf指定页码范围内的页转换成图片，图片生成规则为 imageName + 页码 + "." + imageFormat
        /// </summary>
        /// <param name="pdfInputPath">需要转换的Pdf文件的物理路径,如：C:\test.pdf</param>
        /// <param name="imageOutputPath">生成图片的输出物理路径(文件夹路径),如：C:\Images</param>
        /// <param name="imageName">生成图片的文件名，如：test,则生成的图片）</param>
        /// <param name="startPageNum">从Pdf哪一页开始转换，此参数从1开始</param>
        /// <param name="endPageNum">转换到Pdf哪一页，如果此值大于Pdf总页数，则实际转换到Pdf总页码数</param>
        /// <param name="imageFormat">想要生成的图片格式，如：ImageFormat.Jpeg</param>
        /// <param name="definition">清晰度,，值越大，越清晰，但值越大，生成的图片大小越大，需要考虑在性能和图片清晰度方面取一个平衡</param>
        private void ConvertPDFToImage(string pdfInputPath, string imageOutputPath, string imageName, int startPageNum, int endPageNum, ImageFormat imageFormat, Definition definition)
        {
            PDFFile pdfFile = PDFFile.Open(pdfInputPath);

            // Clamps the range to the document: for a 3-page PDF asked for pages 1 to 6,
            // endPageNum becomes 3. A reversed range is swapped rather than rejected.
            if (startPageNum <= 0)
                startPageNum = 1;
            if (endPageNum > pdfFile.PageCount)
                endPageNum = pdfFile.PageCount;

            if (startPageNum > endPageNum)
            {
                int tempPageNum = startPageNum;
                startPageNum = endPageNum;
                endPageNum = tempPageNum;
            }
            //循环得出每个页“写”入图片
            for (int i = startPageNum; i <= endPageNum; i++)
            {
                try
                {
                    //　调用Image GetPageImage(int pageNumber, int dpi);
                    System.Drawing.Bitmap pageImage = pdfFile.GetPageImage(i - 1, (float)(56 * (int)definition));
                    //转换后的图片
                    string fileName = imageOutputPath + "\\" + imageName + i.ToString() + "." + imageFormat.ToString();
                    pageImage.Save(fileName, imageFormat);
                    pageImage.Dispose();
                }
                catch { }
            }
            pdfFile.Dispose();
        }

        private void BytesToImage(Byte[] buffer, string imgName)
        {
            MemoryStream ms = new MemoryStream(buffer);
            Image image = Image.FromStream(ms);
            image.Save(ziZhiFilePath + "\\" + imgName);
        }

        private void RenderImage(itPath::ImageRenderInfo renderInfo, string imgName)
        {
            using (Image image = renderInfo.GetImage().GetDrawingImage())
            {
                if (image != null)
                {
                    using (MemoryStream stream = new MemoryStream())
                    {
                        image.Save(stream, System.Drawing.Imaging.ImageFormat.Tiff);
                        Bitmap netmapBitmap = new Bitmap(image);
                        netmapBitmap.Save(ziZhiFilePath + "\\" + imgName);
                    }
                }
            }
        }

        /// <summary>
        /// 由识别后的图片绝对地址获取里面的资质名称和资质有效期
        /// </summary>
        /// <param name="imgFilePath"></param>
        /// <returns></returns>
        public QualificationInfoEntity GetQualificationInfoByImgPath(string imgFilePath)
        {
            QualificationInfoEntity entity = null;
            Dictionary<string, object> param = new Dictionary<string, object>();
            string imgBase64String = ImgToBase64String(imgFilePath);
            param.Add("imgBase64String", imgBase64String);
            param.Add("picType", "4");
            string jsonParam = JsonConvert.SerializeObject(param);
            string postImgValidityResult = new Http().Post(System.Configuration.ConfigurationManager.AppSettings["ZTBIntelligentEvaluation.OcrUrl"] ?? "http://ocr-server.example/OcrService/GetImgValidityData", jsonParam, "application/json");
            // Only responses containing 证书, 许可 or 资质 produce an entity; anything else returns
            // null.
            if (postImgValidityResult.Contains("证书") || postImgValidityResult.Contains("许可") || postImgValidityResult.Contains("资质"))
            {
                entity = new QualificationInfoEntity();
                // The checks run in sequence and a later one overwrites an earlier one, so text
                // containing both ISO and CNAS gets the CNAS name. With none of the three,
                // ZiZhiName stays unset.
                if (postImgValidityResult.Contains("ISO"))
                {
                    entity.ZiZhiName = "ISO体系认证证书";
                }
                if (postImgValidityResult.Contains("CMA"))
                {
                    entity.ZiZhiName = "计量认证合格证书";
                }
                if (postImgValidityResult.Contains("CNAS"))
                {
                    entity.ZiZhiName = "实验室和检查机构资质认可证书";
                }
                if (postImgValidityResult.Contains("长期"))
                {
                    entity.ZiZhiExpDate = "长期";
                    entity.IfOutDate = false;
                }
                else
                {
                    // Matches Gregorian and Chinese-style dates with optional times. A match that
                    // cannot be read as a date is skipped.
                    Regex rg = new Regex(@"\d{4}[\-\/年]?((((0?[13578])|1[02]|十二|十一|正|一|三|七|八|十|闰一|闰三|闰八|闰十|闰冬|闰腊)[\-\/月]?((0?[1-9])|((1|2|1二)?[0-9])|30|31|初一|初二|初三|初四|初五|初六|初七|初八|初九|初十|十一|十二|十三|十四|十五|十六|十七|十八|十九|二十|廿一|廿二|廿三|廿四|廿五|廿六|廿七|廿八|廿九|三十|二三|二四|二五|二六|二七|二八|二九|三一)?[日号]?)|(((0?[469])|11|九|十一|四|十|闰四|闰九|闰十一)[\-\/月]?((0?[1-9])|((1|2|1二)?[0-9])|30|初一|初二|初三|初四|初五|初六|初七|初八|初九|初十|十一|十二|十三|十四|十五|十六|十七|十八|十九|二十|廿一|廿二|廿三|廿四|廿五|廿六|廿七|廿八|廿九|三十|二三|二四|二五|二六|二七|二八|二九)?[日号]?)|((0?2[\-\/月]?)((0?[1-9])|(1[0-9])|(2[0-8])|二|二一|二二|初一|初二|初三|初四|初五|初六|初七|初八|初九|初十|十一|十二|十三|十四|十五|十六|十七|十八|十九|二十|廿一|廿二|廿三|廿四|廿五|廿六|廿七|廿八|廿九)?[日号]?))((([0-1]?[0-9])|(2[0-3]))[:点时]([0-5]?[0-9])?([:分]([0-5]?[0-9])?)?秒?)?", RegexOptions.Singleline);
                    // TryParse leaves DateTime.MinValue on failure, so a first match that fails to
                    // parse seeds 0001-01-01. Later matches replace the stored date only when they
                    // parse and are later. For example, 2019-05-01 followed by 2024-12-31 keeps
                    // 2024-12-31.
                    MatchCollection mc = rg.Matches(postImgValidityResult);
                    DateTime biggestTime = (DateTime)new DateTime();
                    for (int i = 0; i < mc.Count; i++)
                    {
                        if (i == 0)
                        {
                            DateTime.TryParse(mc[i].Groups[0].Value, out biggestTime);
                        }
                        else
                        {
                            DateTime tempTime;
                            if (DateTime.TryParse(mc[i].Groups[0].Value, out tempTime) && DateTime.Compare(tempTime, biggestTime) > 0)
                            {
                                biggestTime = tempTime;
                            }
                        }
                    }
                    // With no parsable date the result is 0001-01-01, which always compares
                    // earlier than now, so IfOutDate becomes true.
                    entity.ZiZhiExpDate = biggestTime.ToString("yyyy-MM-dd");
                    // The comparison uses the formatted date, so the time of day is dropped and an
                    // expiry date of today counts as past once today has started.
                    entity.IfOutDate = DateTime.Compare(Convert.ToDateTime(entity.ZiZhiExpDate), DateTime.Now) < 0;
                }
            }
            return entity;
        }

        /// <summary>
        /// Sends picType 1 instead of 4 and applies no keyword filter: it returns the latest
        /// parsable date in any OCR response, or 0001-01-01 when none parses.
        /// </summary>
        public string GetExpDateByImgPath(string imgFilePath)
        {
            Dictionary<string, object> param = new Dictionary<string, object>();
            string imgBase64String = ImgToBase64String(imgFilePath);
            param.Add("imgBase64String", imgBase64String);
            param.Add("picType", "1");
            string jsonParam = JsonConvert.SerializeObject(param);
            string postImgValidityResult = new Http().Post(System.Configuration.ConfigurationManager.AppSettings["ZTBIntelligentEvaluation.OcrUrl"] ?? "http://ocr-server.example/OcrService/GetImgValidityData", jsonParam, "application/json");

            Regex rg = new Regex(@"\d{4}[\-\/年]?((((0?[13578])|1[02]|十二|十一|正|一|三|七|八|十|闰一|闰三|闰八|闰十|闰冬|闰腊)[\-\/月]?((0?[1-9])|((1|2|1二)?[0-9])|30|31|初一|初二|初三|初四|初五|初六|初七|初八|初九|初十|十一|十二|十三|十四|十五|十六|十七|十八|十九|二十|廿一|廿二|廿三|廿四|廿五|廿六|廿七|廿八|廿九|三十|二三|二四|二五|二六|二七|二八|二九|三一)?[日号]?)|(((0?[469])|11|九|十一|四|十|闰四|闰九|闰十一)[\-\/月]?((0?[1-9])|((1|2|1二)?[0-9])|30|初一|初二|初三|初四|初五|初六|初七|初八|初九|初十|十一|十二|十三|十四|十五|十六|十七|十八|十九|二十|廿一|廿二|廿三|廿四|廿五|廿六|廿七|廿八|廿九|三十|二三|二四|二五|二六|二七|二八|二九)?[日号]?)|((0?2[\-\/月]?)((0?[1-9])|(1[0-9])|(2[0-8])|二|二一|二二|初一|初二|初三|初四|初五|初六|初七|初八|初九|初十|十一|十二|十三|十四|十五|十六|十七|十八|十九|二十|廿一|廿二|廿三|廿四|廿五|廿六|廿七|廿八|廿九)?[日号]?))((([0-1]?[0-9])|(2[0-3]))[:点时]([0-5]?[0-9])?([:分]([0-5]?[0-9])?)?秒?)?", RegexOptions.Singleline);
            MatchCollection mc = rg.Matches(postImgValidityResult);
            DateTime biggestTime = (DateTime)new DateTime();
            for (int i = 0; i < mc.Count; i++)
            {
                if (i == 0)
                {
                    DateTime.TryParse(mc[i].Groups[0].Value, out biggestTime);
                }
                else
                {
                    DateTime tempTime;
                    if (DateTime.TryParse(mc[i].Groups[0].Value, out tempTime) && DateTime.Compare(tempTime, biggestTime) > 0)
                    {
                        biggestTime = tempTime;
                    }
                }
            }

            return biggestTime.ToString("yyyy-MM-dd");
        }

        private string ImgToBase64String(string imgFilePath)
        {
            // Re-encodes the image as JPEG whatever its source format, so the OCR service always
            // receives JPEG bytes. The bitmap is disposed before the stream is read back.
            MemoryStream ms = new MemoryStream();
            using (Bitmap bmp = new Bitmap(imgFilePath))
            {
                bmp.Save(ms, ImageFormat.Jpeg);
            }
            byte[] arr = new byte[ms.Length];
            ms.Position = 0;
            ms.Read(arr, 0, (int)ms.Length);
            ms.Close();
            return Convert.ToBase64String(arr);
        }
    }
}
