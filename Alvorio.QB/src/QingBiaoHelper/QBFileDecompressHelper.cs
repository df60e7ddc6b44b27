/*
 * Unpacks 清标 input files packed as zip, as zlib, as base64 inside an XML element, or as a zip
 * inside XML, and reports where the unpacked result lies. GetDecompressFilePath dispatches on a
 * type string to one routine per format. The xmlZip route writes the embedded zip to disk,
 * extracts it through GetHuiZongBiaoQD, which reads index.xml to map FormType codes to file paths,
 * and then MergeDicQD flattens that map into one string. SeparateTB splits a TB file, either a zip
 * or an XML stream, into separate files; UnEncryptedTBDecompress keeps only its QD path, and
 * FileDecode strips a 256-byte head and tail before extracting. XMLCjzDecompress,
 * XMLZipDecompress, ZipDecompress, ZlibDecompress and UnEncryptedTBDecompress catch exceptions and
 * return an empty result, while GetHuiZongBiaoQD, SeparateTB and FileDecode let them propagate.
 */
namespace Alvorio.QB.QingBiaoHelper
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using DelSole.DotZLibCompressor;
    using Alvorio.ZTBIntelligentEvaluation.Common;
    using Alvorio.ZTBIntelligentEvaluation.Common;

    /// <summary>
    /// 清标文件解压算法
    /// </summary>
    public class QBFileDecompressHelper
    {
        /// <summary>
        /// 初始化解压QD文件的方法
        /// </summary>
        /// <param name="fileType">文件类型</param>
        /// <param name="tmpQDFile">文件路径</param>
        /// <param name="unZipPath">解压路径（zip）</param>
        /// <param name="decompressedPath">解压路径（zlip）</param>
        /// <returns>返回值</returns>
        public string GetDecompressFilePath(string fileType, string tmpQDFile, string unZipPath, string decompressedPath)
        {
            string filePath = "";
            // Matching is exact and case-sensitive, so any other string, such as "Zip", falls to
            // the default and returns the input path unchanged.
            switch (fileType)
            {
                case "zip":
                    filePath = ZipDecompress(tmpQDFile, unZipPath);
                    break;

                case "zlip":
                    filePath = ZlibDecompress(tmpQDFile, decompressedPath);
                    break;

                case "xmlCjz":
                    filePath = XMLCjzDecompress(tmpQDFile, decompressedPath);
                    break;

                case "xmlZip":
                    // For xmlZip the result is not a file path but the merged string, e.g.
                    // INCLUSION*C:\t\qd\a.xml|ORDINARY*|HOPE*|Remark*|, with entries in the
                    // dictionary's enumeration order.
                    Dictionary<string, string> mergeDic = XMLZipDecompress(tmpQDFile);
                    filePath = MergeDicQD(mergeDic);
                    break;

                default:
                    filePath = tmpQDFile;
                    break;
            }

            return filePath;
        }

        /// <summary>
        /// XMLCjz文件解压
        /// </summary>
        /// <param name="tmpQDFile">解压文件路径</param>
        /// <param name="decompressedPath">解压路径</param>
        /// <returns>解压成功，返回QD文件路径，解压失败则返回空</returns>
        private string XMLCjzDecompress(string tmpQDFile, string decompressedPath)
        {
            // Any failure, such as unparsable XML, bad base64 or a write error, is logged and
            // yields "".
            try
            {
                var xH = new XmlHelper(tmpQDFile);

                var myNode = xH.doc.SelectSingleNode("/StandardZTB/SubFiles");
                if (myNode != null)
                {
                    XmlElement myXEle = (XmlElement)myNode;
                    string isCompress = myXEle.GetAttribute("IsCompress");
                    // IsCompress is compared case-insensitively, so "True" and "TRUE" pass; a
                    // missing attribute reads as "" and fails.
                    if (!string.IsNullOrEmpty(isCompress) && isCompress.ToLower() == "true")
                    {
                        FileInfo fileInfo = new FileInfo(tmpQDFile);
                        // The output is always tmpQD.qd in the input's own folder, overwriting any
                        // earlier file of that name, so calls on inputs in the same folder share
                        // that one file.
                        string dcTmpQDFile = fileInfo.Directory.ToString() + @"\tmpQD.qd";
                        // The element's inner text holds the base64 payload, and its decoded bytes
                        // are written as they are, with no further decompression here.
                        var imgdata = Convert.FromBase64String(myXEle.InnerText);
                        File.WriteAllBytes(dcTmpQDFile, imgdata);
                        return dcTmpQDFile;
                    }
                }

                // Reached when SubFiles is absent or not flagged as compressed.
                return "";
            }
            catch(Exception ex)
            {
                Log.Write2LogFiles(@"abc" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
            
        }

        /// <summary>
        /// XML格式的压缩文件解压
        /// </summary>
        /// <param name="tmpQDFile">文件路径</param>
        /// <returns>返回集合</returns>
        public Dictionary<string, string> XMLZipDecompress(string tmpQDFile)
        {
            try
            {
                var xH = new XmlHelper(tmpQDFile);
            // The same test as XMLCjzDecompress, but under the qdfile root, and here the decoded
            // payload is a zip archive.
            var myNode = xH.doc.SelectSingleNode("/qdfile/SubFiles");
            if (myNode != null)
            {
                XmlElement myXEle = (XmlElement)myNode;
                string isCompress = myXEle.GetAttribute("IsCompress");
                if (!string.IsNullOrEmpty(isCompress) && isCompress.ToLower() == "true")
                {
                    FileInfo fileInfo = new FileInfo(tmpQDFile);
                    // The decoded zip lands as tmpQD.zip beside the input, replacing any earlier
                    // one.
                    string dcTmpQDFile = fileInfo.Directory.ToString() + @"\tmpQD.zip";
                    var imgdata = Convert.FromBase64String(myXEle.InnerText);
                    File.WriteAllBytes(dcTmpQDFile, imgdata);

                    // The extraction folder is the literal appended directly to the input's
                    // directory name. The label "非成交原因原始数据" makes GetHuiZongBiaoQD read
                    // qd\index.xml and take each form's WorkingFile attribute.
                    return GetHuiZongBiaoQD(Path.GetDirectoryName(tmpQDFile) + @"templatesTempPath\", dcTmpQDFile, "非成交原因原始数据");
                }
            }

            // An empty dictionary here makes MergeDicQD return "".
            return new Dictionary<string, string>();
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles(@"abc XMLZipDecompress" + ex.Message + Environment.NewLine + ex.StackTrace);
                return new Dictionary<string, string>();
            }
        }

        /// <summary>
        /// 把字典的值根据key合并
        /// </summary>
        /// <param name="mergeDic">字典集合</param>
        /// <returns>返回str</returns>
        private string MergeDicQD(Dictionary<string, string> mergeDic)
        {
            string mergedText = "";
            foreach (KeyValuePair<string, string> kv in mergeDic)
            {
                // Each entry becomes key*value|, so {INCLUSION: a.xml, HOPE: ""} gives
                // "INCLUSION*a.xml|HOPE*|". An empty dictionary gives "".
                mergedText = mergedText + kv.Key + "*" + kv.Value + "|";
            }

            return mergedText;
        }

        /// <summary>
        /// 解压汇总表和清单文件到指定（暂时解压zip格式的文件）
        /// </summary>
        /// <param name="tempPath">解压路径</param>
        /// <param name="ztbFilePath">清单文件路径</param>
        /// <param name="fileType">清单文件类型</param>
        /// <returns>返回集合</returns>
        public Dictionary<string, string> GetHuiZongBiaoQD(string tempPath, string ztbFilePath, string fileType)
        {
            // All four keys are always present. Remark starts with an error message and is cleared
            // only after an index file has been read.
            Dictionary<string, string> filedic = new Dictionary<string, string>();
            filedic.Add("INCLUSION", "");
            filedic.Add("ORDINARY", "");
            filedic.Add("HOPE", "");
            filedic.Add("Remark", "上报文件有误不能包含两份汇总表");
            QBFileDecompressHelper qb = new QBFileDecompressHelper();
            // Extraction runs through a fresh instance and its result is ignored; since
            // ZipDecompress swallows failures, a failed extraction shows up only as a missing
            // index file.
            qb.ZipDecompress(ztbFilePath, tempPath);

            string indexFilePath = "";
            // Only these two labels set an index location; any other label leaves the path empty,
            // File.Exists fails, and the dictionary comes back with the Remark message.
            if (fileType == "非价格因素原始数据")
            {
                indexFilePath = tempPath + "index.xml";
            }
            else if (fileType == "非成交原因原始数据")
            {
                indexFilePath = tempPath + @"qd\index.xml";
            }

            string fileName = "";
            if (File.Exists(indexFilePath))
            {
                // A forward-only reader; each FormId element is handled on its own, wherever it
                // sits in the document.
                XmlReader reader = XmlReader.Create(indexFilePath);
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "FormId")
                    {
                        string fileTypeFlag = reader.GetAttribute("FormType");
                        string filePath;
                        if (fileType == "非成交原因原始数据")
                        {
                            // Forms under this label are located by the WorkingFile attribute
                            // instead of File.
                            filePath = reader.GetAttribute("WorkingFile");
                        }
                        else
                        {
                            filePath = reader.GetAttribute("File");
                        }
                        
                        // Entry paths are resolved under tempPath\qd\ for both labels, even though
                        // the other label's index.xml sits at tempPath itself.
                        fileName = tempPath + @"qd\" + filePath;
                        // An entry that resolves outside the qd folder, such as ..\..\x.xml, is
                        // skipped without being recorded.
                        if (!IsInsideFolder(tempPath + @"qd\", fileName))
                        {
                            continue;
                        }

                        // SH, GH and HP fill INCLUSION, ORDINARY and HOPE; a later FormId of the
                        // same type overwrites an earlier one.
                        switch (fileTypeFlag)
                        {
                            case "SH":
                                filedic["INCLUSION"] = fileName;
                                break;
                            case "GH":
                                filedic["ORDINARY"] = fileName;
                                break;
                            case "HP":
                                filedic["HOPE"] = fileName;
                                break;
                            default:
                                // Here continue moves on to the next Read, ignoring unknown
                                // FormType codes.
                                continue;
                        }
                    }
                }

                // Remark is cleared even when no FormId matched, so an empty Remark means the
                // index was read, not that forms were found.
                filedic["Remark"] = string.Empty;
                reader.Close();
            }

            return filedic;
        }

        /// <summary>
        /// 判断路径是否位于指定目录之内
        /// </summary>
        /// <param name="baseFolder">目录</param>
        /// <param name="candidate">路径</param>
        /// <returns>true：在目录内；false：不在</returns>
        private static bool IsInsideFolder(string baseFolder, string candidate)
        {
            try
            {
                // An empty base folder stands for the current directory.
                string root = Path.GetFullPath(string.IsNullOrEmpty(baseFolder) ? "." : baseFolder);
                // The trailing separator keeps a root of C:\t\qd from accepting C:\t\qd2\x.xml by
                // prefix.
                if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                {
                    root += Path.DirectorySeparatorChar;
                }

                // GetFullPath collapses "..", so C:\t\qd\..\x.xml becomes C:\t\x.xml, which does
                // not start with C:\t\qd\ and is rejected.
                string full = Path.GetFullPath(candidate);
                return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
            }
            catch (Exception)
            {
                // Paths that GetFullPath cannot resolve, for example because of invalid
                // characters, count as outside.
                return false;
            }
        }

        /// <summary>
        /// Zip格式解压缩
        /// </summary>
        /// <param name="tmpQDFile">文件路径</param>
        /// <param name="unZipPath">解压路径</param>
        /// <returns>返回路径</returns>
        public string ZipDecompress(string tmpQDFile, string unZipPath)
        {
            try
            {
                if (File.Exists(tmpQDFile))
                {
                    ZipFile.UnZipFile(tmpQDFile, unZipPath, "");
                    DirectoryInfo TheFolder = new DirectoryInfo(unZipPath);

                    // Returns the first file lying directly in the target folder, with no defined
                    // order and no subfolders. If the folder has no files, the null from
                    // FirstOrDefault throws, and the catch turns that into "".
                    return unZipPath + @"\" + TheFolder.GetFiles().FirstOrDefault().Name;
                }

                return "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// zlib解压方法
        /// </summary>
        /// <param name="tmpQDFile">文件路径</param>
        /// <param name="decompressedPath">解压路径</param>
        /// <returns>返回路径</returns>
        public string ZlibDecompress(string tmpQDFile, string decompressedPath)
        {
            try
            {
                if (File.Exists(tmpQDFile))
                {
                    // The method returns decompressedPath as passed in; it does not check the
                    // output.
                    DotZLib.Decompress(tmpQDFile, decompressedPath);
                    return decompressedPath;
                }

                return "";
            }
            catch (Exception ex)
            {
                // The failure is logged, then "" is returned like the missing-file case.
                Log.Write2LogFiles(@"" + ex.Message + Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 解压TB文件（不涉及算法的TB文件）
        /// </summary>
        /// <param name="tbFilePath">文件路径</param>
        /// <param name="tbFileTempPath">临时路径</param>
        /// <returns>返回路径</returns>
        public string UnEncryptedTBDecompress(string tbFilePath, string tbFileTempPath)
        {
            string resultPath = "";

            try
            {
                if (File.Exists(tbFilePath))
                {
                    // SeparateTB returns a dynamic object, so qdPath is bound at run time.
                    dynamic tbFileObj = SeparateTB(tbFilePath, tbFileTempPath);
                    resultPath = tbFileObj.qdPath;
                    // The path must exist and contain uppercase "QD" anywhere in its full text
                    // (case-sensitive). The zip branch's ...\QD.qd passes.
                    if (!File.Exists(resultPath) || !resultPath.Contains("QD"))
                    {
                        resultPath = "";
                    }

                    return resultPath;
                }

                return resultPath;
            }
            catch (Exception)
            {
                // Any exception, including from SeparateTB or from dynamic binding, yields "".
                return resultPath;
            }
        }

        /// <summary>
        /// 清标结果文件
        /// </summary>
        /// <param name="tbFile">TB文件</param>
        /// <param name="tempPath">临时路径</param>
        /// <returns>路径</returns>
        public dynamic SeparateTB(string tbFile, string tempPath)
        {
            string qdTempFile = "";
            string CljgTempFile = "";
            string ZbFwTempFile = "";
            FileStream fs = File.OpenRead(tbFile);
            byte[] bzipTest = new byte[2];
            // Only the first two bytes are read, enough for the zip signature 0x50 0x4B ("PK").
            fs.Read(bzipTest, 0, 2);
            fs.Close();

            // In the zip branch the qd and zbfw paths both point at QD.qd, and cljg points at
            // qd\index.xml. These names are assumed to exist inside the archive; nothing checks
            // them.
            if (bzipTest[0] == 0x50 && bzipTest[1] == 0x4B)
            {
                ZipFile.UnZipFile(tbFile, tempPath, "");
                qdTempFile = Path.Combine(tempPath, "QD.qd");
                CljgTempFile = Path.Combine(tempPath, "qd", "index.xml");
                ZbFwTempFile = Path.Combine(tempPath, "QD.qd");
            }
            else
            {
                // A non-zip input is treated as a stream of XML fragments, and the input itself is
                // reported as the zbfw path.
                ZbFwTempFile = tbFile;
                // Outputs go to a TBFile_ subfolder, created if needed.
                tempPath = Path.Combine(tempPath, "TBFile_");

                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                
                CljgTempFile = Path.Combine(tempPath, "CljgTempFile.xml");
                if (File.Exists(CljgTempFile))
                {
                    // Stale outputs from an earlier run are removed before new writers are opened.
                    File.Delete(CljgTempFile);
                }

                qdTempFile = Path.Combine(tempPath, "ZbFwTempFile.xml");
                if (File.Exists(qdTempFile))
                {
                    File.Delete(qdTempFile);
                }

                var settings = new XmlReaderSettings();
                // Fragment conformance lets the input hold several top-level elements.
                settings.ConformanceLevel = ConformanceLevel.Fragment;
                settings.IgnoreWhitespace = true;
                settings.IgnoreComments = true;
                var reader = XmlReader.Create(tbFile, settings);
                var _writer = new XmlTextWriter(CljgTempFile, System.Text.Encoding.UTF8);
                var writer1 = new XmlTextWriter(qdTempFile, System.Text.Encoding.UTF8);
                while (reader.Read())
                {
                    if (reader.NodeType == XmlNodeType.Element)
                    {
                        // On a CljgTempFile element, both outputs get an XML declaration and a
                        // copy of that element with all its attributes. This wrapper has to be
                        // written before any subtree, because the WriteEndElement after each
                        // copied subtree closes it.
                        if (reader.Name == "CljgTempFile")
                        {
                            string _NodeName = reader.Name;
                            System.Collections.Specialized.NameValueCollection _nvc = new System.Collections.Specialized.NameValueCollection();
                            // The attributes are gathered first, then written identically to both
                            // writers.
                            while (reader.MoveToNextAttribute())
                            {
                                string _Key = reader.Name;
                                string _Value = reader.Value;
                                _nvc.Add(_Key, _Value);
                            }

                            _writer.WriteRaw("<?xml version=\"1.0\"?>\r\n");
                            writer1.WriteRaw("<?xml version=\"1.0\"?>\r\n");
                            _writer.WriteStartElement(_NodeName);
                            writer1.WriteStartElement(_NodeName);
                            foreach (string _Key in _nvc)
                            {
                                writer1.WriteAttributeString(_Key, _nvc[_Key]);
                                _writer.WriteAttributeString(_Key, _nvc[_Key]);
                            }
                        }

                        if (reader.Name == "ZbFwInfoFile")
                        {
                            // The whole ZbFwInfoFile subtree goes into the qd output (the file
                            // named ZbFwTempFile.xml), and the wrapper is then closed.
                            writer1.WriteNode(reader.ReadSubtree(), true);
                            writer1.WriteEndElement();
                        }
                        else if (reader.Name == "CljgTempFileFile")
                        {
                            // The CljgTempFileFile subtree goes into CljgTempFile.xml, and the
                            // wrapper is closed.
                            _writer.WriteNode(reader.ReadSubtree(), true);
                            _writer.WriteEndElement();
                        }
                    }
                }

                reader.Close();
                // Closing the writers flushes their output to disk.
                _writer.Close();
                writer1.Close();
            }

            // An ExpandoObject carrying three paths. Callers read the members by name, as
            // UnEncryptedTBDecompress does with qdPath.
            dynamic d = new System.Dynamic.ExpandoObject();
            d.qdPath = qdTempFile;
            d.cljgPath = CljgTempFile;
            d.zbfwPath = ZbFwTempFile;

            return d;
        }

        /// <summary>
        /// 文件解密
        /// </summary>
        /// <param name="oldfs">旧文件</param>
        /// <param name="tempPath">临时路径</param>
        /// <param name="fileType">类型</param>
        /// <returns>返回路径</returns>
        public string FileDecode(byte[] oldfs, string tempPath, string fileType)
        {
            // Drops 256 bytes from each end: a 1000-byte input keeps bytes 256 to 743, which is
            // 488 bytes. An input shorter than 512 bytes gives a negative length, which throws.
            byte[] zipArry = new byte[oldfs.Length - 256 - 256];
            Array.Copy(oldfs, 256, zipArry, 0, zipArry.Length);
            // The file name is concatenated directly, so tempPath must end with a separator.
            File.WriteAllBytes(tempPath + "temp.share", zipArry);

            string targetFolder = "";
            if (!File.Exists(tempPath + fileType))
            {
                Directory.CreateDirectory(tempPath + fileType);
                targetFolder = tempPath + fileType;
            }

            // Removing an old QD.qd ensures the existence check below reflects this extraction.
            File.Delete(targetFolder + @"\QD.qd");
            ZipFile.XceedUnZipFile(tempPath + @"temp.share", targetFolder, "<zip-password>", "true");
            targetFolder += @"\QD.qd";

            // Without QD.qd after extraction, the method throws instead of returning a path.
            if (!File.Exists(targetFolder))
            {
                throw new Exception("QD解密不成功，ce2文件不是这个QD解密后的文件");
            }

            return targetFolder;
        }
    }
}
