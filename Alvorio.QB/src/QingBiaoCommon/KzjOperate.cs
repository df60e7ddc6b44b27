/*
 * Pulls one embedded file out of a control-price XML package. SeparateBDFile streams the text of
 * every filecontent element, minus spaces, into content.xml inside a new GUID folder under the
 * application's Temp directory, then Base64-decodes that into contentNew.xml. GetBDFileTender
 * turns the attachment, model and Excel entries of contentNew.xml into a DataView of names and
 * byte contents. The area method then picks one entry: for Fujian it writes a .dat file out, and
 * for Guangxi it writes an .exe entry as a zip and unpacks it. An empty string comes back when the
 * input is missing, the area is unknown or no entry matches.
 */
using Alvorio.ZTBIntelligentEvaluation.Common;
using AlvorioSplitZBFile;
using ElnoLia.Base64Encoding.FilesEncoding;
using System;
using System.Data;
using System.IO;
using System.Xml;

namespace Alvorio.QB.QingBiaoCommon
{
    public class KzjOperate
    {
        public string SeparateBDFile(string kzjFilePath, string areaCode = "DQGuangXi")
        {
            // A missing input returns "" before any temp folder is created.
            if (!File.Exists(kzjFilePath))
            {
                return "";
            }
            else
            {
                #region 替换换行换位
                string deXmlFileName = "content.xml";
                string deXmlFileNameZY = "contentNew.xml";
                string systemPath = AppDomain.CurrentDomain.BaseDirectory;
                // Each call writes into its own GUID-named folder under BaseDirectory\Temp, and
                // the area methods then read it by fixed file names; the folder is left in place
                // after the call.
                string tempPath = systemPath + @"Temp\" + Guid.NewGuid().ToString() + @"\";
                if (!Directory.Exists(tempPath))
                {
                    Directory.CreateDirectory(tempPath);
                }
                FileStream fs = File.Open(tempPath + @"\" + deXmlFileName, FileMode.Create);
                XmlReader reader = XmlReader.Create(kzjFilePath);
                // Every filecontent element in the document is appended to the same content.xml,
                // in document order.
                while (reader.Read())
                {
                    //节点类型是否位元素，且该节点是否为filecontent
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "filecontent")
                    {
                        //移动到下一个节点，即filecontent节点下的值节点
                        reader.Read();
                        Byte i;
                        int intCount;
                        char[] arrInChar = new char[1000];
                        // ReadValueChunk读取方法作用：将部分值读到缓冲区中。
                        while ((intCount = reader.ReadValueChunk(arrInChar, 0, 1000)) > 0)
                        {
                            for (int y = 0; y < intCount; y++)
                            {
                                // Each character is narrowed to one byte, which keeps Base64 text
                                // intact; a character above 255 makes Convert.ToByte throw.
                                i = Convert.ToByte(arrInChar[y]);
                                // Only the space (32) is dropped; tabs and line breaks are passed
                                // through to the decoder.
                                if (i != 32)
                                {
                                    fs.WriteByte(i);
                                }
                            }
                        }
                    }
                }
                // The output stream is closed before decoding so its bytes are flushed and the
                // decoder can open the file.
                fs.Close();
                reader.Close();
                #endregion
                new FilesBase64Decoder(tempPath + @"\" + deXmlFileName, tempPath + @"\" + deXmlFileNameZY).Decode();
                // Only the Fujian and Guangxi codes produce a file; any other area code gets ""
                // after the decode has already run.
                if (areaCode == Constant.AreaCode.DQFujian)
                {
                    return getFJKzjQD(tempPath);
                }
                else if (areaCode == Constant.AreaCode.DQGuangXi)//广西的是zip压缩的
                {
                    return getGXKzjQD(tempPath);
                }
                else
                {
                    return "";
                }
            }

        }

        /// <summary>
        /// Expects tempPath to already hold contentNew.xml from SeparateBDFile. It writes out the
        /// first entry whose name ends in exactly ".dat" and returns its path; the match is
        /// case-sensitive, so ".DAT" is skipped.
        /// </summary>
        public string getFJKzjQD(string tempPath)
        {
            DataView dv = GetBDFileTender(tempPath + "\\contentNew.xml");
            for (int i = 0; i < dv.Count; i++)
            {
                if (Path.GetExtension(dv[i]["FileName"].ToString()) == ".dat")
                {
                    Byte[] model_FileContent = dv[i]["FileContent"] as Byte[];
                    string fileName = dv[i]["FileName"].ToString();
                    // A name such as "..\x.dat" resolves outside tempPath and is skipped rather
                    // than written.
                    if (!IsInsideFolder(tempPath, tempPath + @"\" + fileName))
                    {
                        continue;
                    }
                    File.WriteAllBytes(tempPath + @"\" + fileName, model_FileContent);
                    return tempPath + "\\" + fileName;
                }
            }
            return "";
        }

        /// <summary>
        /// Picks the first ".exe" entry that resolves inside tempPath, writes its bytes as a zip
        /// and unpacks that zip into the same folder.
        /// </summary>
        public string getGXKzjQD(string tempPath)
        {
            DataView dv = GetBDFileTender(tempPath + "\\contentNew.xml");
            for (int i = 0; i < dv.Count; i++)
            {
                if (Path.GetExtension(dv[i]["FileName"].ToString()) == ".exe")
                {
                    Byte[] model_FileContent = dv[i]["FileContent"] as Byte[];
                    // For a stored name "qd_3.exe" the zip is written as "qd.exe", while the
                    // returned path is built from the stored name and ends in "qd_3.exe".
                    string fileName = dv[i]["FileName"].ToString().Replace("_3", "");
                    string zipfileName = tempPath + @"\" + fileName;
                    if (!IsInsideFolder(tempPath, zipfileName))
                    {
                        continue;
                    }
                    File.WriteAllBytes(zipfileName, model_FileContent);
                    ZipFile.UnZipFile(zipfileName, tempPath, "");
                    return tempPath + @"\" + dv[i]["FileName"].ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// Appending the separator keeps "C:\Temp\ab" from counting as inside "C:\Temp\a"; the
        /// prefix test ignores case.
        /// </summary>
        private static bool IsInsideFolder(string baseFolder, string filePath)
        {
            string basePath = Path.GetFullPath(baseFolder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(filePath).StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
        }

        public DataView GetBDFileTender(string BDXmlPath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(BDXmlPath);
            //回到 xml属性到 datatable列的转换
            DataView dv = new DataTable
            {
                Columns = { "FileID", "FileCode", "FileName", { "FileContent", typeof(Byte[]) } }
            }.DefaultView;
            // Attach, Model and Excel entries are added in that order, so the area methods'
            // first-match search prefers attachments. FileContent is the only typed column; the
            // other three hold strings. A node missing Key, FileCode or FileName throws a
            // NullReferenceException to the caller.
            foreach (XmlNode xn in xmlDoc.SelectNodes(@"/BiaodiFile/FileContent/Bus_File_Attach"))
            {
                DataRow row = dv.Table.NewRow();
                row["FileID"] = xn.Attributes["Key"].Value;
                row["FileCode"] = xn.Attributes["FileCode"].Value;
                row["FileName"] = xn.Attributes["FileName"].Value;
                // An entry with no child node keeps FileContent as DBNull, which the area methods'
                // "as Byte[]" reads as null.
                if (xn.FirstChild != null)
                {
                    //得到二进制数组
                    row["FileContent"] = Convert.FromBase64String(xn.FirstChild.InnerText);
                }
                dv.Table.Rows.Add(row);
            }
            foreach (XmlNode xn in xmlDoc.SelectNodes(@"/BiaodiFile/FileContent/Bus_File_Model"))
            {
                DataRow row = dv.Table.NewRow();
                row["FileID"] = xn.Attributes["Key"].Value;
                row["FileCode"] = xn.Attributes["FileCode"].Value;
                row["FileName"] = xn.Attributes["FileName"].Value;
                if (xn.FirstChild != null)
                {
                    //得到二进制数组
                    row["FileContent"] = Convert.FromBase64String(xn.FirstChild.InnerText);
                }
                dv.Table.Rows.Add(row);
            }
            foreach (XmlNode xn in xmlDoc.SelectNodes(@"/BiaodiFile/FileContent/Bus_Flow_Excel"))
            {
                DataRow row = dv.Table.NewRow();
                row["FileID"] = xn.Attributes["Key"].Value;
                row["FileCode"] = xn.Attributes["FileCode"].Value;
                row["FileName"] = xn.Attributes["FileName"].Value;
                if (xn.FirstChild != null)
                {
                    //得到二进制数组
                    row["FileContent"] = Convert.FromBase64String(xn.FirstChild.InnerText);
                }
                dv.Table.Rows.Add(row);
            }
            // AcceptChanges marks the new rows Unchanged; the default view shows them either way.
            dv.Table.AcceptChanges();
            return dv;
        }
    }
}
