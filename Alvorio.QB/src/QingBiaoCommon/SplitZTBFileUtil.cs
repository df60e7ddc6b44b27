/*
 * Unpacks Guangxi (Nanning) tender and bid packages into the paths of their parts.
 * SplitNXZBZipFile and SplitNXTBZipFile each read a directory XML, unzip beside the input and walk
 * the listed entries. Along the way they inflate the total-price and item-list parts into .dat
 * files. Each returns a dictionary whose isSuccess flag turns "true" only after the walk finishes.
 * GetZBQDFile first converts NZ/GZ packages through ZBFileInfo, and JudgeNXTBMultiQD tests a bid
 * directory XML for the multi-package marker. Errors in the split and judge methods are logged
 * through Log.Write2LogFiles rather than thrown.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using AlvorioSplitZBFile;
using ElnoLia;
using ElnoLia.Base64Encoding.FilesEncoding;
using NPOI.HSSF.UserModel;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using ZipFile = Alvorio.ZTBIntelligentEvaluation.Common.ZipFile;

namespace Alvorio.QB.QingBiaoCommon
{
    /// <summary>
    /// 用途：拆分暂存文件工具
    /// </summary>
    public class SplitZTBFileUtil
    {
        #region 公共方法=================================================

        #region 

        public string GetZBQDFile(string strZBFPath)
        {
            // The type is the last two characters in upper case, so "a.znz" gives "NZ" and "b.tgz"
            // gives "GZ"; a path shorter than two characters makes Substring throw.
            string fileType = strZBFPath.Substring(strZBFPath.Length - 2, 2).ToUpper();
            if (fileType == "NZ" || fileType == "GZ")
            {
                // Each conversion uses a new GUID folder under the startup Temp directory and
                // returns whatever path GetEcoXml yields; any other path passes through unchanged.
                ZBFileInfo ZBFile = new ZBFileInfo
                {
                    tmpPath = Application.StartupPath + "\\Temp\\" + Guid.NewGuid().ToString()
                };
                //临时文件目录不存在，则创建
                ElnoLia.DirectoryOpi.Exists(ZBFile.tmpPath, true);
                return ZBFile.GetEcoXml(strZBFPath);
            }
            else
            {
                return strZBFPath;
            }

        }


        #endregion

        #region 分离南宁市水利投标文件工具
        /// <summary>
        /// 分离南宁市投标文件工具
        /// </summary>
        /// <param name="zbQDZipFile">清单文件</param>
        /// <returns></returns>
        public Dictionary<string, string> SplitNXZBZipFile(string zbQDZipFile)
        {
            string tbXmlFile = "";//ZBQD.Xml
            string tbQDXmlFile = "";//ZBZF.Xml

            string sdgcFile = "";
            string fbfxFile = "";
            // isSuccess starts as "false" and the four path keys are added after the try, so every
            // return from this method carries all five keys, with paths filled only as far as the
            // run got.
            Dictionary<string, string> Result = new Dictionary<string, string>();
            Result.Add("isSuccess", "false");
            try
            {
                string strZBQDZipFile = GetZBQDFile(zbQDZipFile);//转换文件

                //解压ZIP文件
                string tempPath = Path.GetDirectoryName(strZBQDZipFile) + "\\";
                // The zip is unpacked into the folder of the converted file; for a path that
                // GetZBQDFile passed through unchanged, this is the input's own folder.
                ZipFile.UnZipFile(strZBQDZipFile, tempPath, "");
                tbXmlFile = tempPath + "ZBQD.Xml";
                string ZBZF = "";
                MemoryStream MS = new MemoryStream(File.ReadAllBytes(tbXmlFile));
                XmlDocument XmlDoc = new XmlDocument();
                XmlDoc.XmlResolver = null;
                XmlDoc.Load(MS);
                // A missing DirectoryList root, or a Directory without opreteType or Name, throws
                // and lands in the catch below, leaving isSuccess "false".
                foreach (XmlNode Node in XmlDoc.SelectSingleNode("DirectoryList").SelectNodes("Directory"))
                {
                    // opreteType picks the role: ZBZF marks the bid XML, ZBZJ the total price and
                    // GCLB the item list, while other values are ignored.
                    string opreteType = Node.Attributes["opreteType"].Value;
                    ZBZF = tempPath + Node.Attributes["Name"].Value;
                    //投标文件XML
                    if ("ZBZF".Equals(opreteType))
                    {
                        tbQDXmlFile = ZBZF;
                    }
                    //======================================投标总价=============================
                    else if ("ZBZJ".Equals(opreteType))
                    {
                        byte[] fileBytes = File.ReadAllBytes(ZBZF);
                        // Header bytes at offsets 3 to 5 decide whether the entry is inflated, and
                        // an entry that fails the test leaves sdgcFile empty. A file under five
                        // bytes throws here and ends in the outer catch.
                        if (fileBytes[3] == 0 && 120 == (int)fileBytes[4] || 120 == (int)fileBytes[4] && -100 == (int)fileBytes[5])
                        {//原文件为压缩文件
                            // A failed inflate is swallowed so the walk goes on with the next
                            // entry.
                            try { DelSole.DotZLibCompressor.DotZLib.Decompress(ZBZF, tempPath + "ZBZJ.dat"); }
                            catch (Exception) { ZBZF = ""; }
                            sdgcFile = tempPath + "ZBZJ.dat";
                        }
                    }
                    //======================================分部分析=============================
                    else if ("GCLB".Equals(opreteType))
                    {
                        byte[] fileBytes = File.ReadAllBytes(ZBZF);
                        if (fileBytes[3] == 0 && 120 == (int)fileBytes[4] || 120 == (int)fileBytes[4] && -100 == (int)fileBytes[5])
                        {//原文件为压缩文件
                            try { DelSole.DotZLibCompressor.DotZLib.Decompress(ZBZF, tempPath + "GCLB.dat"); }
                            catch (Exception) { ZBZF = ""; }
                            fbfxFile = tempPath + "GCLB.dat";
                        }
                    }
                }
                // Reached only after every Directory entry has been processed.
                Result["isSuccess"] = "true";
            }
            catch (Exception Error)
            {
                // The error is logged, and control falls through to add the paths collected so
                // far.
                Log.Write2LogFiles("规范转换失败：" + Error.Message + Environment.NewLine + Error.StackTrace);
            }
            //返回值
            Result.Add("tbXmlFile", tbXmlFile);
            Result.Add("tbQDXmlFile", tbQDXmlFile);
            Result.Add("sdgcFile", sdgcFile);
            Result.Add("fbfxFile", fbfxFile);
            return Result;
        }
        #endregion

        #region 分离南宁市投标文件工具
        /// <summary>
        /// 分离南宁市投标文件工具
        /// </summary>
        /// <param name="tbQDFile">NTQD文件</param>
        public Dictionary<string, string> SplitNXTBZipFile(string tbQDFile)
        {
            string tbXmlFile = "";
            string tbQDXmlFile = "";

            string sdgcFile = "";
            string fbfxFile = "";
            Dictionary<string, string> Result = new Dictionary<string, string>();
            Result.Add("isSuccess", "false");
            try
            {
                // This early return, and the one for a missing description file, leave the
                // dictionary with only isSuccess, since the path keys are added after the try.
                if (File.Exists(tbQDFile) == false)
                {
                    return Result;
                }
                // LP.zip and tmp_ZBQD are fixed names in the input's folder, so two inputs in one
                // folder use the same files.
                string sourcePath = Path.GetDirectoryName(tbQDFile);

                //=============提取NTQD目录下的NTLP+LPZIP文件===================
                string LP_NewFile = sourcePath + "\\LP.zip";
                MemoryStream MS=new MemoryStream(File.ReadAllBytes(tbQDFile));
                XmlDocument XmlDoc = new XmlDocument();
                XmlDoc.XmlResolver = null;
                XmlDoc.Load(MS);
                XmlNode LPNode = XmlDoc.SelectSingleNode("DirectoryList");
                // DirectoryList must carry isEncrypt; if it is missing, .Value throws and the
                // outer catch logs it. When the value is "true" in any case, the element's inner
                // XML is Base64 text of the zip, written to LP.zip after any old copy is deleted.
                // Otherwise nothing is written, and the unzip below uses whatever LP.zip already
                // exists.
                if (LPNode!=null && !string.IsNullOrEmpty(LPNode.Attributes["isEncrypt"].Value) && LPNode.Attributes["isEncrypt"].Value.ToLower() == "true")
                {
                    byte[] arrBytes = Convert.FromBase64String(LPNode.InnerXml);
                    FileStream fs = null;
                    BinaryWriter bw = null;
                    try
                    {
                        if (File.Exists(LP_NewFile))//已存在文件，则删除文件
                        {
                            File.Delete(LP_NewFile);
                        }
                        //新建文件
                        fs = new FileStream(LP_NewFile, FileMode.OpenOrCreate, FileAccess.Write);
                        bw = new BinaryWriter(fs);
                        bw.Write(arrBytes);
                    }
                    catch (Exception Error)
                    {
                        // A write failure is only logged; the unzip below still runs on whatever
                        // is at LP_NewFile.
                        Log.Write2LogFiles("NTLP文件生成失败：" + Error.Message + Environment.NewLine + Error.StackTrace);
                    }
                    finally
                    {
                        // Both are closed in finally, so LP.zip is flushed and released before the
                        // unzip reads it.
                        if (bw != null)
                            bw.Close();
                        if (fs != null)
                            fs.Close();
                    }
                }
                //===========解压 LP.zip 文件
                string LP_NewZip = sourcePath + "\\tmp_ZBQD\\";
                ZipFile.UnZipFile(LP_NewFile, LP_NewZip, "");
                // The clb description is preferred when both files exist.
                tbXmlFile = File.Exists(LP_NewZip + "投标文件描述clb.xml") ? LP_NewZip + "投标文件描述clb.xml" : LP_NewZip + "投标文件描述.xml";
                if (File.Exists(tbXmlFile) == false)
                {
                    Log.Write2LogFiles("提取临时文件NTLP异常，文件[投标文件描述clb.xml][投标文件描述.xml]不存在!!!");
                    return Result;
                }
                //===========获取每个子文件===========
                MS = new MemoryStream(File.ReadAllBytes(tbXmlFile));
                // The same XmlDocument is reused, and Load replaces its previous content.
                XmlDoc.Load(MS);
                LPNode = XmlDoc.SelectSingleNode("BiaodiFile/FileContent");
                // Entries are picked by FileCode: 101 is the bid XML, 102 the total price and
                // PRI101 the item list, matching ZBZF, ZBZJ and GCLB in SplitNXZBZipFile. A
                // missing BiaodiFile/FileContent leaves LPNode null and throws here.
                foreach (XmlNode Node in LPNode.SelectNodes("Bus_File_Attach"))
                {
                    string FileCode = Node.Attributes["FileCode"].Value;
                    string ZBZF = LP_NewZip + Node.Attributes["FileName"].Value;
                    //投标文件XML VINDEX=101
                    if ("101".Equals(FileCode))
                    {
                        tbQDXmlFile = ZBZF;
                    }
                    else if ("102".Equals(FileCode))
                    {
                        byte[] fileBytes = File.ReadAllBytes(ZBZF);
                        // Uses the same header test as SplitNXZBZipFile, but the inflated copy is
                        // written inside tmp_ZBQD.
                        if (fileBytes[3] == 0 && 120 == (int)fileBytes[4] || 120 == (int)fileBytes[4] && -100 == (int)fileBytes[5])
                        {//原文件为压缩文件
                            try { DelSole.DotZLibCompressor.DotZLib.Decompress(ZBZF, LP_NewZip + "ZBZJ.dat"); }
                            catch (Exception) { ZBZF = ""; }
                            sdgcFile = LP_NewZip + "ZBZJ.dat";
                        }
                    }
                    //======================================分部分析=============================
                    else if ("PRI101".Equals(FileCode))
                    {
                        byte[] fileBytes = File.ReadAllBytes(ZBZF);
                        if (fileBytes[3] == 0 && 120 == (int)fileBytes[4] || 120 == (int)fileBytes[4] && -100 == (int)fileBytes[5])
                        {//原文件为压缩文件
                            try { DelSole.DotZLibCompressor.DotZLib.Decompress(ZBZF, LP_NewZip + "GCLB.dat"); }
                            catch (Exception) { ZBZF = ""; }
                            fbfxFile = LP_NewZip + "GCLB.dat";
                        }
                    }
                }
                Result["isSuccess"] = "true";
            }
            catch (Exception Error)
            {
                Log.Write2LogFiles("规范转换失败：" + Error.Message + Environment.NewLine + Error.StackTrace);
            }
            //返回值
            Result.Add("tbXmlFile", tbXmlFile);
            Result.Add("tbQDXmlFile", tbQDXmlFile);
            Result.Add("sdgcFile", sdgcFile);
            Result.Add("fbfxFile", fbfxFile);
            return Result;
        }
        #endregion

        /// <summary>
        /// 判断是否是新版广西(南宁)投标文件清单--多子包文件清单
        /// </summary>
        /// <param name="tbQDFile">NTQD文件</param>
        public bool JudgeNXTBMultiQD(string tbQDFile)
        {
            #region 
            MemoryStream MS = null;
            try
            {
                // Returns true only when the file exists, parses as XML and has a DirectoryList
                // root whose tenderType is "multi" in any case. A missing file, a missing
                // attribute or a parse error all give false, and a parse error is also logged.
                if (File.Exists(tbQDFile) == false)
                {
                    return false;
                }
                MS = new MemoryStream(File.ReadAllBytes(tbQDFile));
                XmlDocument XmlDoc = new XmlDocument();
                XmlDoc.XmlResolver = null;
                XmlDoc.Load(MS);
                // The stream is closed right after Load, since the parsed document no longer needs
                // it.
                MS.Close();
                XmlNode LPNode = XmlDoc.SelectSingleNode("DirectoryList");
                if (LPNode == null || LPNode.Attributes["tenderType"] == null || LPNode.Attributes["tenderType"].Value.ToLower() != "multi")
                {
                    return false;
                }

            }
            catch (Exception Error)
            {
                Log.Write2LogFiles("规范转换失败：" + Error.Message + Environment.NewLine + Error.StackTrace);
                return false;
            }
            #endregion
            return true;
        }

        #endregion 
    }
}
