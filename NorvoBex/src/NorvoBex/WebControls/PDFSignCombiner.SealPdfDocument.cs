/*
 * Drives external sealing components to add seals and merge signatures into the PDF at docPath,
 * each method reading a list of location strings. Most entries are fields joined by ★ and read by
 * position, while ApplyXmlSignatures reads XML strings instead. SealPdfDocument works through the
 * AUTOSEALCOMCLTLib client; ComputeServerHash, MergeSignatureFiles and ApplyEncodedSeals create a
 * COM object from one class ID, and ApplyEncodedSeals calls it late-bound by member name.
 * Temporary files are written beside docPath. The sealing and merging methods log through RaiseLog
 * and turn exceptions into a false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Xml;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Runtime.CompilerServices;

namespace NorvoBex.WebControls
{
    /// <summary>
    /// PDF文件绑定识别码的服务（用于第一次添加印章）
    /// </summary>
    public partial class PDFSignCombiner
    {
        /// <summary>
        /// 模拟添加验章识别码1
        /// </summary>
        /// <param name="docPath"></param>
        /// <param name="listLocation"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool SealPdfDocument(string docPath, List<string> listLocation)
        {
            AUTOSEALCOMCLTLib.SealCltClass o_SealCltClass = null;
            string u_server_url = "";
            string o_errdescription = "";
            string u_usbkeysn = "";
            string u_epointusbkeysn = "";
            int i_error_code = 0;
            bool b_success = false;
            string lastBarCode = "";
            // Working copy path: directory, file name without extension, then "codetmp", with no
            // extension; e.g. C:\d\a.pdf gives C:\d\acodetmp. The client is initialised on this
            // copy, while docPath itself goes to the final conversion.
            string barCodeTemp = Path.GetDirectoryName(docPath) + @"\" + Path.GetFileNameWithoutExtension(docPath) + "codetmp";
            // The service URL comes from the XSURL app setting; when it is missing or empty, the
            // fixed URL below is used instead.
            string seb_url = ConfigurationManager.AppSettings["XSURL"]; 
            RaiseLog(LogLevel.Debug, "串联加锁操作Begin，当前value 为：" + docPath);
            RaiseLog(LogLevel.Debug, "串联加锁操作Begin，当前tmp为：" + barCodeTemp);            
            if (string.IsNullOrEmpty(seb_url))
            {
                seb_url = "http://203.0.113.10:8012/WebService/XSSeal4Kis/AutoSeal_KIS.asmx";
            }
            // Each entry is split on ★ and must have at least six fields, since index 5 is read.
            // Fields 0 and 4 are not used. Later entries overwrite earlier ones, so only the last
            // entry's values take effect. With an empty list, all four values stay empty strings.
            foreach (string lookLocation in listLocation)
            {
                string[] position = lookLocation.Split('★');
                lastBarCode = position[1];
                u_server_url = position[2];
                u_usbkeysn = position[3];
                u_epointusbkeysn = position[5];
            }

            try
            {
                // Creating the client, copying the file and initialising all happen inside the
                // try, so a failure in any of them is logged and returns false.
                o_SealCltClass = new AUTOSEALCOMCLTLib.SealCltClass();
                File.Copy(docPath, barCodeTemp, true);
                // The copy must exist before this call because its path is passed here as the
                // document to work on.
                o_SealCltClass.initilize_set_ex(seb_url, u_server_url, u_usbkeysn, barCodeTemp,null,null, 1);
                // Both | and ★ separate codes: | is first turned into ★, so "A|B★C" gives the
                // codes A, B and C, each added in turn.
                if (lastBarCode.Contains("|"))
                {
                    lastBarCode = lastBarCode.Replace("|", "★");
                    // b_success is passed by ref on every call. The loop stops at the first failure,
                    // so that failure reaches the check below.
                    foreach (string barCode in lastBarCode.Split(new char[] { '★' }))
                    {

                        RaiseLog(LogLevel.Debug, "串联加锁操作Begin，当前expression24为：" + barCode);
                        o_SealCltClass.first_add_seal_by_key(u_epointusbkeysn, barCode, false, 0, 0, true, ref b_success);
                        if (!b_success) break;
                    }
                }
                else
                {
                    RaiseLog(LogLevel.Debug, "串联加锁操作Begin，当前lastBarCode为：" + lastBarCode);
                    // A single code, even an empty one, is added with one call.
                    o_SealCltClass.first_add_seal_by_key(u_epointusbkeysn, lastBarCode, false, 0, 0, true, ref b_success);
                }
                if (!b_success)
                {
                    // On failure the client's last error text is read into o_errdescription and
                    // logged before returning false.
                    o_SealCltClass.get_last_error_description(ref o_errdescription);
                    RaiseLog(LogLevel.Error, "错误信息" + o_errdescription);
                    return false;
                }
                //最终转换
                o_SealCltClass.final_convert_document_x(docPath, false, true, ref i_error_code);
                // A nonzero code from the final conversion is handled like a failed seal, and its
                // error text is read from the same client.
                if (i_error_code != 0)
                {
                    o_SealCltClass.get_last_error_description(ref o_errdescription);
                    RaiseLog(LogLevel.Error, "错误信息" + o_errdescription);
                    return false;
                }
                return true;

            }
            catch (Exception e)
            {
                RaiseLog(LogLevel.Error, "错误信息" + e.ToString() + "。" + e.StackTrace);
                return false;
            }
            finally
            {
                o_SealCltClass = null;
            }
        }

        /// <summary>
        /// 析服务计算摘要
        /// </summary>
        /// <returns>计算后的摘要</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string ComputeServerHash(string digest)
        {
            Type serverType = null;
            XSServerSignatureLib.IServerSignature xsServer = null;
            try
            {
                // The server object is created from its COM class ID, and the digest goes to
                // XSCalcHash, whose result is returned unchanged.
                serverType = Type.GetTypeFromCLSID(new Guid("{A6020917-EAB6-4DB5-9605-09FCFC9FDB1D}"));
                xsServer = (XSServerSignatureLib.IServerSignature)Activator.CreateInstance(serverType);

                return xsServer.XSCalcHash(digest);

            }
            catch (Exception)
            {
                // Any exception, including a failure to create the object, gives an empty string
                // instead of an error.
                return "";
            }
            finally
            {
                if (xsServer != null)
                {
                    xsServer = null;
                }
                if (serverType != null)
                {
                    serverType = null;
                }
            }

        }

        /// <summary>
        /// 串联加锁2KISV8需调用接口---插入服务器
        /// </summary>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool MergeSignatureFiles(string docPath, List<string> listLocation)
        {
            Type serverType = null;
            XSServerSignatureLib.IServerSignature xsServer = null;
            // error starts at -1, so the method returns true only when a merge call actually
            // reports 0.
            int error = -1;
            try
            {
                serverType = Type.GetTypeFromCLSID(new Guid("{A6020917-EAB6-4DB5-9605-09FCFC9FDB1D}"));
                xsServer = (XSServerSignatureLib.IServerSignature)Activator.CreateInstance(serverType);

                // The first entry decides the mode. If it contains ★, it is read as a two-field
                // record and any other entries are ignored. Otherwise every entry is passed whole
                // as merge data.
                if (listLocation.Count > 0 && listLocation[0].Contains("★"))
                {
                    RaiseLog(LogLevel.Debug, "串联加锁操作Begin，当前value 为：" + listLocation[0]);
                    // Needs at least two fields; field 0 and field 1 are each written to their own
                    // new file.
                    string[] position = listLocation[0].Split('★');
                    RaiseLog(LogLevel.Info, "文件路径" + docPath);
                    if (File.Exists(docPath))
                    {
                        string tmpFile1, tmpFile2;
                        // The temporary data files are created in the document's directory. Each
                        // file holds one field, written as one line.
                        tmpFile1 = Path.GetDirectoryName(docPath) + @"\" + Guid.NewGuid().ToString();
                        AppendLineToFile(tmpFile1, position[0]);

                        tmpFile2 = Path.GetDirectoryName(docPath) + @"\" + Guid.NewGuid().ToString();
                        AppendLineToFile(tmpFile2, position[1]);

                        // Both files are registered as merge data before XSMergeSignatureEx merges
                        // into docPath. Its return value becomes the result, with 0 meaning
                        // success.
                        xsServer.XSAddMergeDataFromFileEx(tmpFile1, tmpFile2);
                        error = xsServer.XSMergeSignatureEx(docPath, "");
                        RaiseLog(LogLevel.Debug, "串联加锁操作End，当前value 为：" + error);

                        // The temporary files are removed whatever the merge returned.
                        File.Delete(tmpFile1);
                        File.Delete(tmpFile2);
                    }
                    else
                    {
                        RaiseLog(LogLevel.Error, "串联加锁操作，文件不存在");
                        return false;
                    }
                }
                else
                {
                    // RemoveAll runs before the entries are added and again after the merge
                    // attempts.
                    xsServer.RemoveAll();
                    foreach (string lookLocation in listLocation)
                    {
                        RaiseLog(LogLevel.Debug, "锁信息" + lookLocation);
                        xsServer.AddMergeData(lookLocation);
                    }

                    // MergeFile is tried up to five times and stops at the first 0; e.g. results
                    // 3, 3, 0 end after the third try. A missing file at any attempt returns false
                    // at once. With an empty list, MergeFile still runs with no data added.
                    for (int i = 0; i < 5; i++)
                    {
                        RaiseLog(LogLevel.Info, "串联加锁操作，文件" + docPath + "");
                        if (File.Exists(docPath))
                        {
                            error = xsServer.MergeFile(docPath, "");
                            RaiseLog(LogLevel.Debug, "返回信息：" + error);
                            if (error == 0)
                            {
                                break;
                            }
                        }
                        else
                        {
                            RaiseLog(LogLevel.Error, "文件不存在");
                            return false;
                        }
                    }


                    xsServer.RemoveAll();
                }

                //如果成功返回true
                if (error == 0)
                    return true;

                // Reached when the last merge code was nonzero; that code is logged before
                // returning false.
                RaiseLog(LogLevel.Warn, "串联加锁操作，加锁失败：" + error);
                return false;

            }
            catch (Exception e1)
            {
                RaiseLog(LogLevel.Error, "错误信息" + e1.ToString() + "。" + e1.StackTrace);
                return false;
            }
            finally
            {
                if (xsServer != null)
                {
                    xsServer = null;
                }
                if (serverType != null)
                {
                    serverType = null;
                }
            }
        }

        /// <summary>
        /// Appends the text plus a line terminator to the file, creating the file if it is absent.
        /// Exceptions reach the caller.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AppendLineToFile(string filePath, string azm)
        {
            using (System.IO.FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    try
                    {
                        // OpenOrCreate starts at position 0, so without this seek an existing file
                        // would be overwritten from its first byte.
                        sw.BaseStream.Seek(0, SeekOrigin.End);
                        sw.WriteLine(azm);

                        return;
                    }
                    catch
                    {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// 新串联加锁接口
        /// </summary>
        /// <param name="listLocation"></param>
        /// <returns>成功/失败</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ApplyEncodedSeals(string docPath, List<string> listLocation)
        {
            // A fresh GUID prefix keeps the backup and decoded-file names distinct for each call.
            string suiji = Guid.NewGuid().ToString();
            string dir = Path.GetDirectoryName(docPath);
            // tempOldFile is a backup of docPath and is also the first field of every request; at
            // the end its contents are copied back over docPath.
            string tempOldFile = dir + @"\" + suiji + "old.pdf";
            string tempDocFile = dir + @"\" + suiji + "mergetemp.pdf";
            string fileName;
            string xian;
            string org;
            string id;
            string entUrl;
            string entData;
            string templatePath;
            string ret = "";
            Object xsServer = null;
            try
            {
                //待合章前先备份
                File.Copy(docPath, tempOldFile, true);

                // Entries with eight or more ★ fields use the long layout (id 0, file 4, xian 5,
                // org 9, template 10). Shorter ones use the short layout (file 0, id 1, xian 2,
                // org 3, template 4).
                foreach (string location in listLocation)
                {
                    string[] position = location.Split('★');
                    if (position.Length >= 8)
                    {
                        id = position[0];
                        fileName = position[4];
                        xian = position[5];
                        org = position[9];
                        templatePath = position[10];
                        // An id without XS8020_ is read as Base64 file content. It is decoded into
                        // tempDocFile, and that path replaces the id; invalid Base64 throws, and
                        // the method returns false. Every entry reuses the same tempDocFile.
                        if (!id.Contains("XS8020_"))
                        {
                            byte[] bt = Convert.FromBase64String(id);
                            File.WriteAllBytes(tempDocFile, bt);
                            id = tempDocFile;
                        }
                        // Exactly twelve fields select the plaintext form, which sends its last
                        // field in place of org, template and URL data through AddFirstSealHttp.
                        // Any other long length uses the URL form.
                        if (position.Length == 12)
                        {
                            String mingwen = position[11];
                            // The request is the fields joined by ★ with a trailing ★, e.g.
                            // tempOldFile★f★id★x★m★. It is then encoded with the system default
                            // code page and Base64.
                            String plain = tempOldFile + "★" + fileName + "★" + id + "★" + xian + "★" + mingwen + "★";
                            // Both files must exist before the plaintext request is sent. A
                            // missing one returns false straight away, before docPath is restored
                            // and the backup is deleted.
                            if (!File.Exists(fileName))
                            {
                                RaiseLog(LogLevel.Info, "文件不存在" + fileName);
                                return false;
                            }
                            if (!File.Exists(id))
                            {
                                RaiseLog(LogLevel.Info, "文件不存在" + id);
                                return false;
                            }

                            plain = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(plain));
                            // A new server object is created for each entry and pointed at the
                            // XS8020URL app setting. It is then called by member name, and the
                            // text of its reply is kept in ret.
                            Type serverType = Type.GetTypeFromCLSID(new Guid("{A6020917-EAB6-4DB5-9605-09FCFC9FDB1D}"));
                            xsServer = Activator.CreateInstance(serverType);
                            xsServer.GetType().InvokeMember("setWebServiceURL", System.Reflection.BindingFlags.InvokeMethod, null, xsServer, new object[] { ConfigurationManager.AppSettings[@"XS8020URL"] });
                            ret = xsServer.GetType().InvokeMember("AddFirstSealHttp", System.Reflection.BindingFlags.InvokeMethod, null, xsServer, new object[] { plain }).ToString();
                            RaiseLog(LogLevel.Info, "返回信息" + ret);
                        }
                        else
                        {
                            // The URL form reads the URL and its data from fields 2 and 3, adds
                            // org and the template path to the request, and calls
                            // AddFirstSealHttpWithEntUrl.
                            entUrl = position[2];
                            entData = position[3];
                            RaiseLog(LogLevel.Info, "KIS领取URL方式" + entUrl + "|xuyao" + entData);
                            String plain = tempOldFile + "★" + fileName + "★" + id + "★" + xian + "★" + org + "★" + templatePath + "★" + entUrl + "★" + entData + "★";
                            plain = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(plain));
                            RaiseLog(LogLevel.Info, "组合json" + plain);
                            Type serverType = Type.GetTypeFromCLSID(new Guid("{A6020917-EAB6-4DB5-9605-09FCFC9FDB1D}"));
                            xsServer = Activator.CreateInstance(serverType);
                            xsServer.GetType().InvokeMember("setWebServiceURL", System.Reflection.BindingFlags.InvokeMethod, null, xsServer, new object[] { ConfigurationManager.AppSettings[@"XS8020URL"] });
                            ret = xsServer.GetType().InvokeMember("AddFirstSealHttpWithEntUrl", System.Reflection.BindingFlags.InvokeMethod, null, xsServer, new object[] { plain }).ToString();
                            RaiseLog(LogLevel.Info, "返回信息" + ret);
                        }
                    }
                    else
                    {
                        fileName = position[0];
                        xian = position[2];
                        org = position[3];
                        id = position[1];
                        templatePath = position[4];
                        if (!id.Contains("XS8020_"))
                        {
                            byte[] bt = Convert.FromBase64String(id);
                            File.WriteAllBytes(tempDocFile, bt);
                            id = tempDocFile;
                        }
                        // In the short layout, six fields select the plaintext form. Otherwise
                        // fields 5 and 6 carry the URL and its data, so at least seven fields are
                        // needed.
                        if (position.Length == 6)//明文
                        {
                            String mingwen = position[5];
                            String plain = tempOldFile + "★" + fileName + "★" + id + "★" + xian + "★" + mingwen + "★";
                            if (!File.Exists(fileName))
                            {
                                RaiseLog(LogLevel.Info, "文件不存在" + fileName);
                                return false;
                            }
                            if (!File.Exists(id))
                            {
                                RaiseLog(LogLevel.Info, "文件不存在" + id);
                                return false;
                            }
                            plain = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(plain));
                            RaiseLog(LogLevel.Error, "组合json" + plain);
                            Type serverType = Type.GetTypeFromCLSID(new Guid("{A6020917-EAB6-4DB5-9605-09FCFC9FDB1D}"));
                            xsServer = Activator.CreateInstance(serverType);
                            xsServer.GetType().InvokeMember("setWebServiceURL", System.Reflection.BindingFlags.InvokeMethod, null, xsServer, new object[] { ConfigurationManager.AppSettings[@"XS8020URL"] });
                            ret = xsServer.GetType().InvokeMember("AddFirstSealHttp", System.Reflection.BindingFlags.InvokeMethod, null, xsServer, new object[] { plain }).ToString();
                            RaiseLog(LogLevel.Error, "返回信息" + ret);
                        }
                        else
                        {
                            entUrl = position[5];
                            entData = position[6];
                            String plain = tempOldFile + "★" + fileName + "★" + id + "★" + xian + "★" + org + "★" + templatePath + "★" + entUrl + "★" + entData + "★";
                            plain = System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(plain));
                            RaiseLog(LogLevel.Info, "组合json" + plain);
                            Type serverType = Type.GetTypeFromCLSID(new Guid("{A6020917-EAB6-4DB5-9605-09FCFC9FDB1D}"));
                            xsServer = Activator.CreateInstance(serverType);
                            xsServer.GetType().InvokeMember("setWebServiceURL", System.Reflection.BindingFlags.InvokeMethod, null, xsServer, new object[] { ConfigurationManager.AppSettings[@"XS8020URL"] });
                            ret = xsServer.GetType().InvokeMember("AddFirstSealHttpWithEntUrl", System.Reflection.BindingFlags.InvokeMethod, null, xsServer, new object[] { plain }).ToString();

                            RaiseLog(LogLevel.Info, "返回信息" + ret);
                        }
                    }
                }

                // The backup, named as the first field of every request, replaces docPath and is
                // then deleted.
                File.Copy(tempOldFile, docPath, true);
                File.Delete(tempOldFile);

                // ret holds only the last entry's reply, so the result reflects the last call. An
                // empty list leaves ret empty and returns false after docPath is restored from its
                // own copy.
                return ret == "true";

            }
            catch (Exception e)
            {
                RaiseLog(LogLevel.Error, "错误信息" + e.ToString() + "。" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 探针串联
        /// </summary>
        /// <returns>是否成功</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ApplyXmlSignatures(string docPath, List<string> listLocation)
        {
            RaiseLog(LogLevel.Info, "探针串联，文件：" + docPath);
            bool merged = false;
            // The directory is everything before the last backslash. A path without one makes
            // Substring throw, and the method returns false.
            string dir = docPath.Substring(0, docPath.LastIndexOf('\\'));
            try
            {
                foreach (string location in listLocation)
                {
                    // Each entry must be an XML string with ControlInfo, ControlInfoLength and
                    // SignatureLength elements. A missing element or a non-numeric length throws,
                    // and the method returns false.
                    XmlDocument xmlDoc = ConvertStringToXmlDocument(location);
                    string controlInfo = xmlDoc.GetElementsByTagName("ControlInfo")[0].InnerText;
                    string controlInfoLength = xmlDoc.GetElementsByTagName("ControlInfoLength")[0].InnerText;
                    string signatureLength = xmlDoc.GetElementsByTagName("SignatureLength")[0].InnerText;
                    string infoFile = dir + @"\controlinfo.txt";
                    // Only the &lt; and &gt; entities are turned back into angle brackets before
                    // the control info is written.
                    controlInfo = controlInfo.Replace("&lt;", "<").Replace("&gt;", ">");
                    // controlinfo.txt is overwritten for each entry, so it holds only the current
                    // entry's control info.
                    StreamWriter writer = new StreamWriter(infoFile, false);
                    writer.Write(controlInfo);
                    writer.Close();
                    // Each pass copies the current docPath to signedtemp.pdf before merging, and
                    // after a successful merge that working copy replaces docPath, so the next pass
                    // builds on it. A failed merge ends the loop. With an empty list, the copy at
                    // the end throws and the method returns false.
                    File.Copy(docPath, dir + @"\signedtemp.pdf", true);
                    // The merge receives docPath, the control info file and the two lengths
                    // converted to int, with signedtemp.pdf as the working copy.
                    merged = XS_API_MergeSignature(docPath, infoFile, Convert.ToInt32(controlInfoLength), dir + @"\signedtemp.pdf", Convert.ToInt32(signatureLength));
                    RaiseLog(LogLevel.Info, "串联结果：" + merged.ToString());
                    if (!merged) break;
                    File.Copy(dir + @"\signedtemp.pdf", docPath, true);
                }
                // This copy also runs after a break, so docPath receives the working copy whatever
                // the last merge returned. Both temporary files are then deleted.
                File.Copy(dir + @"\signedtemp.pdf", docPath, true);
                File.Delete(dir + @"\signedtemp.pdf");
                File.Delete(dir + @"\controlinfo.txt");
                return merged;
            }
            catch (Exception e)
            {
                RaiseLog(LogLevel.Error, "错误信息" + e.ToString() + "。" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Parses the string with LoadXml. Malformed XML throws XmlException, which
        /// ApplyXmlSignatures catches.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlDocument ConvertStringToXmlDocument(string xmlString)
        {
            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.LoadXml(xmlString);
            return xmlDocument;
        }
    }
}
