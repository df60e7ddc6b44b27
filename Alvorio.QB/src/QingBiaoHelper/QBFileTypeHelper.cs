/*
 * Classifies a 清标 file into one of five numbered formats and reports the number as a string in
 * ReturnInfo.msg. It combines two XML structure probes with two header-byte tests. All four tests
 * run on every file, then the first match wins in the order xmlCjz, xmlZip, zlib, zip, with 1
 * (other) as the fallback. The byte tests are public and work on a header array the caller
 * supplies.
 */
namespace Alvorio.QB.QingBiaoHelper
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Xml;
    using Alvorio.ZTBIntelligentEvaluation.Common;
    using Alvorio.QB.QingBiaoModel;

    /// <summary>
    /// 清标文件类型辅助类
    /// </summary>
    public class QBFileTypeHelper
    {
        /// <summary>
        /// 清标文件类型
        /// </summary>
        public enum 清标文件类型
        {
            /// <summary>
            /// 1其它类型文件
            /// </summary>
            其它类型文件 = 1,

            /// <summary>
            /// 2zip文件
            /// </summary>
            Zip文件,

            /// <summary>
            /// 3zlip文件
            /// </summary>
            Zlip文件,

            /// <summary>
            /// 4xmlCjz文件
            /// </summary>
            xmlCjz文件,

            /// <summary>
            /// 5xmlZip文件
            /// </summary>
            xmlZip文件
        }

        /// <summary>
        /// 判断清标文件类型
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>判断结果，msg为文件类型编号</returns>
        public ReturnInfo JudgeQBFile(string filePath)
        {
            // isSuccess stays true unless the file is missing or an exception is caught.
            ReturnInfo ret = new ReturnInfo();
            ret.isSuccess = true;
            if (!File.Exists(filePath))
            {
                ret.isSuccess = false;
                ret.msg = "文件不存在";
                return ret;
            }

            FileStream fs = null;
            byte[] bzipTest = null;
            try
            {
                fs = File.OpenRead(filePath);
                bzipTest = new byte[6];
                // Read may return fewer than six bytes; the unread entries stay zero, so a 3-byte
                // file is tested with bytes 3 to 5 as 0x00.
                fs.Read(bzipTest, 0, 6);

                bool bIsXmlCjzPackData = false;
                bool bIsXmlZipPackData = false;
                bool bIsZlibFile = false;
                bool bIsZipFile = false;

                // Both XML probes load the file through XmlHelper, independently of fs, and any
                // exception they raise lands in the catch and marks the result as failed.
                bIsXmlCjzPackData = IsXmlCjz(filePath);
                bIsXmlZipPackData = IsXmlZip(filePath);
                bIsZlibFile = IsZlibFile(bzipTest);
                bIsZipFile = IsZipFile(bzipTest);

                // Priority order decides the outcome when several tests are true.
                if (bIsXmlCjzPackData)
                {
                    // msg carries the enum's numeric value, e.g. "4" for xmlCjz.
                    ret.msg = Convert.ToString((int)清标文件类型.xmlCjz文件);
                }
                else if (bIsXmlZipPackData)
                {
                    ret.msg = Convert.ToString((int)清标文件类型.xmlZip文件);
                }
                else if (bIsZlibFile)
                {
                    ret.msg = Convert.ToString((int)清标文件类型.Zlip文件);
                }
                else if (bIsZipFile)
                {
                    ret.msg = Convert.ToString((int)清标文件类型.Zip文件);
                }
                else
                {
                    ret.msg = Convert.ToString((int)清标文件类型.其它类型文件);
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles(@"JudgeQBFile判断清标文件类型出现错误信息：" + ex.Message + Environment.NewLine + ex.StackTrace);
                ret.isSuccess = false;
                ret.msg = "清标文件类型异常";
            }
            finally
            {
                // The stream is closed on every path once it has been opened.
                if (fs != null)
                {
                    fs.Close();
                }
            }

            return ret;
        }

        /// <summary>
        /// 是否是xmlCjz文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>true：是；false：否</returns>
        private bool IsXmlCjz(string filePath)
        {
            // This is the same SubFiles/IsCompress test that XMLCjzDecompress applies before
            // decoding.
            var xH = new XmlHelper(filePath);

            var myNode = xH.doc.SelectSingleNode("/StandardZTB/SubFiles");
            if (myNode != null)
            {
                XmlElement myXEle = (XmlElement)myNode;
                string isCompress = myXEle.GetAttribute("IsCompress");
                if (!string.IsNullOrEmpty(isCompress) && isCompress.ToLower() == "true")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 是否XML格式的压缩文件
        /// </summary>
        /// <param name="filePath">文件路径</param>
        /// <returns>true：是；false：否</returns>
        private bool IsXmlZip(string filePath)
        {
            var xH = new XmlHelper(filePath);

            // Same test as IsXmlCjz, but under the qdfile root, matching XMLZipDecompress.
            var myNode = xH.doc.SelectSingleNode("/qdfile/SubFiles");
            if (myNode != null)
            {
                XmlElement myXEle = (XmlElement)myNode;
                string isCompress = myXEle.GetAttribute("IsCompress");
                if (!string.IsNullOrEmpty(isCompress) && isCompress.ToLower() == "true")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断定文件是否为Zlib文件
        /// </summary>
        /// <param name="bts">字节流文件</param>
        /// <returns>true、false</returns>
        public bool IsZlibFile(byte[] bts)
        {
            // Only non-emptiness is checked, yet bytes 3 to 5 are read, so six bytes are needed;
            // JudgeQBFile always passes six. The test matches either byte 3 = 0x00 with byte 4 =
            // 0x78, or byte 4 = 0x78 followed by 0x01, 0x9C or 0xDA, the usual zlib header pairs,
            // at offset 4. For example, 00 00 00 00 78 9C is true.
            if (bts != null && bts.Length > 0)
            {
                ////zlib文件一般前两位是78 xx，从Int转过来就是120 xx
                if ((bts[3] == 0x00 && bts[4] == 0x78) ||
                    (bts[4] == 0x78 && (bts[5] == 0x01 || bts[5] == 0x9C || bts[5] == 0xDA)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// 判断文件是否是Zip文件
        /// </summary>
        /// <param name="bts">字节流文件</param>
        /// <returns>true、false</returns>
        public bool IsZipFile(byte[] bts)
        {
            // 0x50 0x4B is ASCII "PK", the start of a zip local header; any file beginning with
            // those two bytes is accepted.
            if (bts != null && bts.Length > 0)
            {
                ////zip文件一般前两位是50 4B
                if (bts[0] == 0x50 && bts[1] == 0x4B)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
