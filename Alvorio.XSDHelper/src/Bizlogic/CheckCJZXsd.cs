/*
 * Checks an uploaded package against XSD schemas. XSDCheckQD unzips the package into a fresh
 * temporary folder and reads the Version attribute of its 不动产登记.xml. It picks schema files under
 * BaseDirectory\areaCode\<version>XSD\ and validates the main file and the linked documents it
 * selects. Each validation goes through XsdCheck, which loads the file, attaches one schema and
 * lets Doc_Validate append a node path and message per event to the shared ValidateInfos list.
 * XSDCheckQD copies each returned list into its result text before the next call, because XsdCheck
 * clears that same list. The package passes only when no message was gathered.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System;
using System.Security.Cryptography;
using Alvorio.ZTBIntelligentEvaluation.Common;

namespace Alvorio.XSDHelper.Bizlogic
{
    public class CheckCJZXsd
    {
        /// <summary>
        /// Filled by Doc_Validate and cleared at the start of every XsdCheck call; XsdCheck returns
        /// this same list, so its contents last only until the next check on this instance.
        /// </summary>
        List<string> ValidateInfos;

        public CheckCJZXsd()
        {
            this.ValidateInfos = new List<string>();
        }

        /// <summary>
        /// 取得压缩包内文件的完整路径
        /// </summary>
        private static string GetPackageFilePath(string packageDir, string relativePath)
        {
            // Resolves a Link from the package manifest to an absolute path and throws IOException
            // for any path that leads outside the extracted folder; callers catch it per document
            // and report it as that link's error.
            string root = Path.GetFullPath(packageDir);
            // The trailing separator keeps the prefix test exact: with root C:\Temp\abc\ a
            // resolved path C:\Temp\abcd\x.xml does not match just because it begins with
            // C:\Temp\abc.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(packageDir + "\\" + relativePath);
            // Compared without regard to case; a link such as ..\..\x.xml resolves above root and
            // fails here.
            if (!fullPath.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("附件路径不在压缩包目录内: " + relativePath);
            }
            return fullPath;
        }

        /// <summary>
        /// 获取主文件的协议版本
        /// </summary>
        /// <param name="qdPath"></param>
        /// <returns></returns>
        private string GetZBQDVersion(string qdPath)
        {
            // Returns the Version attribute of Doc/Content in the extracted 不动产登记.xml, or an empty
            // string when the file, node or attribute is missing; the failure is only logged.
            string versions = "";
            try
            {
                string xmlPath = qdPath + "\\不动产登记.xml";
                XmlDocument qdXml = new XmlDocument();
                // With no resolver, loading fetches no external DTDs or entities.
                qdXml.XmlResolver = null;
                qdXml.Load(xmlPath);
                versions = qdXml.SelectSingleNode("//Doc/Content").Attributes["Version"].Value.ToString();//主文件协议版本号
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("获取主文件协议的版本异常!" + ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
            return versions;
        }

        /// <summary>
        /// 验证登记标准
        /// </summary>
        /// <param name="XMLPath"></param>
        /// <returns></returns>
        public bool XSDCheckQD(string XMLPath, string areaCode, string qdType)
        {
            // Collects every error text; any non-empty value makes the method return false.
            string result = "";
            // A new GUID per call gives each check its own directory, so the existence check below
            // normally finds nothing. The directory is removed once the checks finish.
            string qdFirstDir = AppDomain.CurrentDomain.BaseDirectory + "Temp\\" + System.Guid.NewGuid().ToString() + "\\";
            if (System.IO.Directory.Exists(qdFirstDir))//删除文件夹
            {
                System.IO.Directory.Delete(qdFirstDir, true);
            }
            // Extraction runs outside the try below, so an archive that cannot be extracted throws
            // to the caller instead of being reported in result.
            ZipFile.UnZipFile(XMLPath, qdFirstDir, "");//解压到临时文件夹
            // An empty version does not stop the check: the schema folder becomes areaCode\XSD\
            // and the else branch runs.
            string zbQdVer = this.GetZBQDVersion(qdFirstDir);//获取主文件的协议版本

            try
            {
                // Schemas are looked up under BaseDirectory\areaCode\<version>XSD\; e.g. area
                // DQZenbeNo with version 1.0 uses DQZenbeNo\1.0XSD\. An empty version gives "XSD\".
                string srcPath = areaCode + "\\" + zbQdVer + "XSD\\";

                // Both branches run the same three checks; they differ only in the schema used for
                // linked ZIP documents (不动产登记1.0.xsd here, the main-file schema in the else
                // branch).
                if (zbQdVer == "1.0")//主文件协议的版本为1.0时
                {
                    string xsdName;
                    // qdType 01 or 02 selects the application schema; every other value, including
                    // null, selects the attached-documents schema.
                    if (qdType == "01" || qdType == "02")  //外网不动产登记申请书1.2.xsd， 外网不动产登记附属证件1.0.xsd
                    {
                        xsdName = "不动产登记申请书1.2.xsd";
                    }
                    else
                    {
                        xsdName = "不动产登记附属证件1.0.xsd";
                    }
                    // The schema file is read fully into memory; a missing file throws and lands
                    // in the outer catch.
                    System.IO.Stream xsd = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(System.AppDomain.CurrentDomain.BaseDirectory + srcPath + xsdName));//验证汇总文件

                    //验证主文件
                    List<string> MessageInfos = this.XsdCheck(qdFirstDir + "\\不动产登记.xml", xsd);
                    if (MessageInfos.Count > 0)
                    {
                        foreach (string mess in MessageInfos)
                        {
                            result += mess + "\r\n";
                        }
                    }

                    //验证附件清单
                    string qdSecond = "";
                    List<string> MessageInfosDir = new List<string>();
                    string dirPath2 = System.AppDomain.CurrentDomain.BaseDirectory + srcPath + "不动产登记1.0.xsd";
                    // The manifest is loaded again as a DOM to list the documents it links to.
                    XmlDocument znsub1 = new XmlDocument();
                    znsub1.XmlResolver = null;
                    znsub1.Load(qdFirstDir + "\\不动产登记.xml");
                    System.IO.Stream xsdDir2 = null;
                    // Each Document of Type XML links to a file inside the package; its Link is
                    // checked to stay inside the folder, then validated.
                    foreach (XmlNode item in znsub1.SelectNodes("//Doc/Content/Document[@Type='XML']"))
                    {
                        // A Document without Name or Link throws here, outside the per-item try,
                        // so the outer catch ends all remaining checks.
                        string name_dir1 = item.Attributes["Name"].Value;
                        qdSecond = item.Attributes["Link"].Value;
                        try
                        {
                            // A fresh stream per document is needed because building the schema
                            // reader consumes the previous one.
                            xsdDir2 = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(dirPath2));
                            MessageInfosDir = this.XsdCheck(GetPackageFilePath(qdFirstDir, qdSecond), xsdDir2);
                            if (MessageInfosDir.Count > 0)
                            {
                                foreach (string mess3 in MessageInfosDir)
                                {
                                    result += mess3 + "\r\n";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Per-document failures, such as a missing linked file or a path
                            // outside the package, are recorded and the loop moves on.
                            result += qdSecond + "--" + ex.Message + "\r\n";
                        }
                        finally
                        {
                            if (xsdDir2 != null)
                                xsdDir2.Close();
                        }
                    }

                    //--验证汇总文件（金融不动产登记-金融不动产权证书（银行、非银行金融机构））
                    string qdThird = "";
                    List<string> MessageInfosDir1 = new List<string>();
                    string dirPath1 = System.AppDomain.CurrentDomain.BaseDirectory + srcPath + "不动产登记1.0.xsd";
                    System.IO.Stream xsdDir1 = null;
                    // Only ZIP documents whose Name is exactly 金融不动产登记 are checked, and the linked
                    // file itself is loaded as XML.
                    foreach (XmlNode item in znsub1.SelectNodes("//Doc/Content/Document[@Type='ZIP' and @Name='金融不动产登记']"))
                    {
                        string name_dir2 = item.Attributes["Name"].Value;
                        qdThird = item.Attributes["Link"].Value;
                        try
                        {
                            {
                                xsdDir1 = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(dirPath1));
                                MessageInfosDir1 = this.XsdCheck(GetPackageFilePath(qdFirstDir, qdThird), xsdDir1);
                                if (MessageInfosDir1.Count > 0)
                                {
                                    foreach (string mess2 in MessageInfosDir1)
                                    {
                                        result += mess2 + "\r\n";
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            result += qdThird + "--" + ex.Message + "\r\n";
                        }
                        finally
                        {
                            if (xsdDir1 != null)
                                xsdDir1.Close();
                        }
                    }
                }
                else//主文件版本不等于1.0
                {
                    string xsdName;
                    if (qdType == "01" || qdType == "02")//02是为了兼容旧的申请书
                    {
                        xsdName = "不动产登记申请书1.2.xsd";
                    }
                    else
                    {
                        xsdName = "不动产登记附属证件1.0.xsd";
                    }
                    System.IO.Stream xsd = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(System.AppDomain.CurrentDomain.BaseDirectory + srcPath + xsdName));//验证汇总文件

                    //验证主文件
                    List<string> MessageInfos = this.XsdCheck(qdFirstDir + "\\不动产登记.xml", xsd);
                    if (MessageInfos.Count > 0)
                    {
                        foreach (string mess in MessageInfos)
                        {
                            result += mess + "\r\n";
                        }
                    }

                    //验证附件清单
                    string qdSecond = "";
                    List<string> MessageInfosDir = new List<string>();
                    string dirPath2 = System.AppDomain.CurrentDomain.BaseDirectory + srcPath + "不动产登记1.0.xsd";
                    XmlDocument znsub1 = new XmlDocument();
                    znsub1.XmlResolver = null;
                    znsub1.Load(qdFirstDir + "\\不动产登记.xml");
                    System.IO.Stream xsdDir2 = null;
                    foreach (XmlNode item in znsub1.SelectNodes("//Doc/Content/Document[@Type='XML']"))
                    {
                        string name_dir1 = item.Attributes["Name"].Value;
                        qdSecond = item.Attributes["Link"].Value;
                        try
                        {
                            xsdDir2 = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(dirPath2));
                            MessageInfosDir = this.XsdCheck(GetPackageFilePath(qdFirstDir, qdSecond), xsdDir2);
                            if (MessageInfosDir.Count > 0)
                            {
                                foreach (string mess3 in MessageInfosDir)
                                {
                                    result += mess3 + "\r\n";
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            result += qdSecond + "--" + ex.Message + "\r\n";
                        }
                        finally
                        {
                            if (xsdDir2 != null)
                                xsdDir2.Close();
                        }
                    }

                    //--验证附件压缩包（金融不动产登记-金融不动产权证书（银行、非银行金融机构））
                    string qdThird = "";
                    List<string> MessageInfosDir1 = new List<string>();
                    // Unlike the 1.0 branch, linked ZIP documents here are validated against the
                    // main-file schema (xsdName).
                    string dirPath1 = System.AppDomain.CurrentDomain.BaseDirectory + srcPath + xsdName;
                    System.IO.Stream xsdDir1 = null;
                    foreach (XmlNode item in znsub1.SelectNodes("//Doc/Content/Document[@Type='ZIP' and @Name='金融不动产登记']"))
                    {
                        string name_dir2 = item.Attributes["Name"].Value;
                        qdThird = item.Attributes["Link"].Value;
                        try
                        {
                            {
                                xsdDir1 = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(dirPath1));
                                MessageInfosDir1 = this.XsdCheck(GetPackageFilePath(qdFirstDir, qdThird), xsdDir1);
                                if (MessageInfosDir1.Count > 0)
                                {
                                    foreach (string mess2 in MessageInfosDir1)
                                    {
                                        result += mess2 + "\r\n";
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            result += qdThird + "--" + ex.Message + "\r\n";
                        }
                        finally
                        {
                            if (xsdDir1 != null)
                                xsdDir1.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception that escapes the checks, such as a missing schema file or an
                // unreadable manifest, discards the messages gathered so far and leaves this fixed
                // text, so the method returns false.
                result = "程序自动删除不动产登记压缩包根目录上的'不动产登记.xml'和'不动产登记.xsd'文件后,包可正常导入成功!";
            }
            try
            {
                // The temporary folder is removed whatever the checks found; a failed delete is
                // only logged and does not change the outcome.
                if (System.IO.Directory.Exists(qdFirstDir))//删除文件夹
                {
                    System.IO.Directory.Delete(qdFirstDir, true);
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("删除临时文件夹异常!" + ex.Message + System.Environment.NewLine + ex.StackTrace);
            }
            if (!string.IsNullOrEmpty(result))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 验证文件
        /// </summary>
        /// <param name="XmlFilePath"></param>
        public List<string> XsdCheck(string XmlFilePath, Stream ss)
        {
            // Loads XmlFilePath and validates it against the single schema read from ss. Malformed
            // XML or an unreadable schema throws to the caller instead of adding messages.
            ValidateInfos.Clear();

            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            doc.Load(XmlFilePath);

            XmlReaderSettings settings = new XmlReaderSettings();
            // DTD markup inside the schema is accepted, while the null resolver keeps external
            // references from being fetched.
            settings.ProhibitDtd = false;
            settings.XmlResolver = null;
            using (XmlReader reader = XmlReader.Create(ss, settings))
            {
                XmlSchemaSet xsdSchemaSet = new XmlSchemaSet();
                // A null namespace argument makes the set use the schema's own targetNamespace.
                xsdSchemaSet.Add(null, reader);
                doc.Schemas = xsdSchemaSet;
                this.ValidateInfos.Clear();
                // Each error or warning raised during validation calls Doc_Validate, which appends
                // one message to ValidateInfos.
                doc.Validate(new ValidationEventHandler(Doc_Validate));
            }

            // A second pass reads the file through with a plain reader and closes it; nothing from
            // this pass goes into the returned list.
            XmlReader _xmlRead = XmlReader.Create(XmlFilePath);
            while (_xmlRead.Read())
            {
                if (_xmlRead.IsStartElement())
                {
                    _xmlRead.Read();
                }
            }
            _xmlRead.Close();

            // The caller gets the field itself, not a copy, so it must use the messages before
            // calling XsdCheck again.
            return ValidateInfos;
        }

        /// <summary>
        /// Turns a validation event into one message, prefixed with the element path when the event
        /// names a node. Example: an error on attribute Type of Doc/Content/Document walks
        /// Document, Content, Doc and #document to build #document\Doc\Content\Document\, which is
        /// cut to Doc\Content\Document, giving Doc\Content\Document--&lt;message&gt;.
        /// </summary>
        private void Doc_Validate(object sender, ValidationEventArgs e)
        {
            string nodePath = "";
            if (e.Exception is XmlSchemaValidationException)
            {
                var sourceObject = ((System.Xml.Schema.XmlSchemaValidationException)(e.Exception)).SourceObject;

                XmlNode node = null;
                // An attribute's ParentNode is null, so the walk starts from its owner element
                // instead.
                if (sourceObject is XmlAttribute)
                {
                    node = (sourceObject as XmlAttribute).OwnerElement;
                }
                else if (sourceObject is XmlNode)
                {
                    node = sourceObject as XmlNode;
                }

                while (node != null)
                {
                    nodePath = node.Name + "\\" + nodePath;
                    node = node.ParentNode;
                }

                // The document node is named #document; dropping it leaves a path that starts at
                // the root element.
                if (nodePath.StartsWith("#document\\"))
                {
                    nodePath = nodePath.Substring("#document\\".Length);
                }
                nodePath = nodePath.TrimEnd('\\');
            }

            string message = "";
            if (!string.IsNullOrEmpty(nodePath))
            {
                message = nodePath + "--" + e.Message;
            }
            else
            {
                // Events whose source is not a node keep only the parser message.
                message = e.Message;
            }
            ValidateInfos.Add(message);
        }
    }
}
