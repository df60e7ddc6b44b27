/*
 * Signs or seals a PDF file, once for each entry in a list of seal strings, through several
 * interchangeable back ends: numbered InternalCmd commands, a SignSeal method reached by
 * reflection on a separately deployed assembly, an HTTP JSON service named in appSettings, native
 * EDCCom and PDFSerSign calls, and a SealServiceClientLib client. Each signing method takes the
 * PDF path and the list, checks that the file exists, works through the entries in order, reduces
 * the outcome to a bool and logs through RaiseLog. The success code differs by back end: 1 for
 * InternalCmd, 0 for SignSeal, EDCCom and PDFSerSign, and 200 for the HTTP service. Most of these
 * methods judge success by the last entry's code alone. PostRequest2 and SaveBase64File serve only
 * the HTTP path.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Data.OleDb;
using Newtonsoft.Json;



namespace NorvoBex.WebControls
{
    /// <summary>
    /// 合并PDF工具
    /// </summary>
    public partial class PDFSignCombiner
    {
        /// <summary>
        /// 方法描述：HUAWEN印章等UsbKeySign
        /// </summary>
        /// <param name="spdfpath">PDF文件路径</param>
        /// <param name="hwalllist">印章信息串的集合 结构为:印章唯一标识,印章名称,用户密码,业务id@印章唯一标识,印章名称,用户密码,业务id</param>
        /// <returns></returns>
        private bool SignPdfViaOcx(string spdfpath, List<string> hwalllist)
        {
            // Any exception, including a null entry in the list, ends the whole loop and returns
            // false, so items after the failing one are not tried.
            try
            {
                // Starts at 0. Success requires exactly 1, so an empty list, or one holding only
                // empty strings, ends with false.
                int nReturn = 0;
                if (File.Exists(spdfpath))
                {
                    foreach (var item in hwalllist)
                    {
                        // Empty entries are skipped and leave nReturn unchanged.
                        if (item.Length > 0)
                        {
                            RaiseLog(LogLevel.Debug, "印章信息长度：" + item.Length.ToString());
                            // The delimiter picks the command sequence. An item that contains both
                            // '&' and '@' takes this branch because '&' is tested first.
                            if (item.Contains("&"))
                            {
                                #region demo test
                                // The id returned by this first call is passed to the three calls
                                // after it. Only the result of the call that hands over the item
                                // is kept in nReturn.
                                int m_id = InternalCmd(500001, 0, spdfpath, "", null);
                                InternalCmd(500006, m_id, "PrepareSealType", "4", null);
                                nReturn = InternalCmd(500008, m_id, "param", item, null);
                                InternalCmd(500003, m_id, spdfpath, "", null);

                                #endregion
                            }
                            else if (item.Contains("@"))
                            {
                                #region demo1 test
                                int m_id = InternalCmd(500001, 0, spdfpath, "", null);
                                InternalCmd(500006, m_id, "PrepareSealType", "4", null);
                                // Only the text before the first '@' is sent. For example,
                                // "abc@def" sends "abc" and drops the rest.
                                nReturn = InternalCmd(500008, m_id, "1.3.6.1.4.1.23177.1.1", item.Split('@')[0].ToString(), null);
                                InternalCmd(500003, m_id, spdfpath, "", null);
                                #endregion
                            }
                            else
                            {
                                // Items with neither delimiter go through a single call that takes
                                // the item and the PDF path, with no session id.
                                nReturn = InternalCmd(930188, 0, item, spdfpath, null);
                            }
                            RaiseLog(LogLevel.Debug, "InternalCmd返回值：" + nReturn.ToString());
                        }
                    }
                    //为了避免错误出现误差，只确定值是1的输出true;
                    if (nReturn == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    RaiseLog(LogLevel.Error, "传入的PDF文件路径出错");
                    return false;
                }
            }
            catch (Exception e)
            {
                RaiseLog(LogLevel.Error, "华文签章错误异常：" + e.ToString() + "异常堆栈:" + e.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 方法描述：华文CTO印章等UsbKeySign
        /// </summary>
        /// <param name="spdfpath">PDF文件路径</param>
        /// <param name="hwalllist">印章信息串的集合 结构为:印章唯一标识,印章名称,用户密码,业务id@印章唯一标识,印章名称,用户密码,业务id</param>
        /// <returns></returns>
        private bool SignFilesViaOcx(string spdfpath, List<string> hwalllist)
        {
            // Follows the same flow as SignPdfViaOcx, except that every non-empty item takes the
            // session path with one extra setting call, and the item is sent whole rather than
            // split on '@'.
            try
            {
                int nReturn = 0;
                if (File.Exists(spdfpath))
                {
                    foreach (var item in hwalllist)
                    {
                        if (item.Length > 0)
                        {
                            RaiseLog(LogLevel.Debug, "印章信息长度：" + item.Length.ToString());
                            #region demo test
                            int m_id = InternalCmd(500001, 0, spdfpath, "", null);
                            InternalCmd(500006, m_id, "PrepareSealType", "4", null);
                            // Extra setting on the same session, sent before the item.
                            // SignPdfViaOcx does not send it.
                            InternalCmd(500008, m_id, "CERTTYPE", "Alvorio_KeyDriver", null);
                            nReturn = InternalCmd(500008, m_id, "1.3.6.1.4.1.23177.1.1", item, null);
                            InternalCmd(500003, m_id, spdfpath, "", null);
                            // The item is applied through the prepared session first. The direct
                            // call is used only when the session did not return 1.
                            if (nReturn != 1)
                                nReturn = InternalCmd(930188, 0, item, spdfpath, null);
                            RaiseLog(LogLevel.Debug, "InternalCmd返回值：" + nReturn.ToString());
                            #endregion

                        }
                    }
                    //为了避免错误出现误差，只确定值是1的输出true;
                    if (nReturn == 1)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    RaiseLog(LogLevel.Error, "传入的PDF文件路径出错");
                    return false;
                }
            }
            catch (Exception e)
            {
                RaiseLog(LogLevel.Error, "华文签章错误异常：" + e.ToString() + "异常堆栈:" + e.StackTrace);
                return false;
            }
        }
        /// <summary>
        /// 方法描述：北信源印章UsbKeySign
        /// </summary>
        /// <param name="spdfpath">PDF文件路径</param>
        /// <param name="hwalllist">印章信息串的集合 结构为:印章唯一标识,印章名称,用户密码,业务id@印章唯一标识,印章名称,用户密码,业务id</param>
        /// <returns></returns>
        private bool InvokeRemoteSigner(string spdfpath, List<string> hwalllist)
        {
            //这个地方，我们考虑试下反射 因为反射要强类型不知道是否适用于我们的控件
            string sPath = "";
            // Inside a web request the site's bin directory is used. Otherwise, as in a WinForms
            // host, the executable's folder is used.
            if (HttpContext.Current != null)
            {
                sPath = HttpContext.Current.Server.MapPath("~/bin/");
            }
            else
            {
                sPath = Application.StartupPath;
            }
            // This only checks that the file is present. Assembly.Load resolves by assembly name
            // through the normal probing rules, not from sPath.
            if (File.Exists(sPath + "\\ExtendUsbKeySign.dll"))
            {

                // The type and method are looked up by name. A missing type makes GetType return
                // null and the next line throw. No try surrounds these lines, so the exception
                // reaches the caller.
                Assembly assembly = Assembly.Load("ExtendUsbKeySign");
                Type sealSignerType = assembly.GetType("ExtendUsbKeySign.SignerSealCtrl");
                MethodInfo method_signSeal = sealSignerType.GetMethod("SignSeal");
                // One instance is created per call and reused for every item.
                Object sealSigner = Activator.CreateInstance(sealSignerType);

                // Starts at 1, so an empty list returns false, because SignSeal signals success
                // with 0.
                int nReturn = 1;
                if (File.Exists(spdfpath))
                {
                    foreach (var item in hwalllist)
                    {
                        try
                        {
                            RaiseLog(LogLevel.Debug, "印章信息长度：" + item.Length.ToString());
                            // The same path is passed as the first and fourth arguments. Only the
                            // last item's result survives the loop, so an earlier failure followed
                            // by a success still returns true.
                            nReturn = (int)method_signSeal.Invoke(sealSigner, new object[] { spdfpath, "", item, spdfpath });
                        }
                        catch (Exception ex)
                        {
                            // A failure on one item is logged and the loop moves on to the next
                            // item. nReturn is set to a failure value for that item.
                            nReturn = 1;
                            RaiseLog(LogLevel.Error, "UsbKeySign反射调用错误：" + ex.ToString());
                        }
                    }
                    RaiseLog(LogLevel.Debug, "返回结果：" + nReturn.ToString());
                    if (nReturn == 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    RaiseLog(LogLevel.Error, "传入的PDF文件路径出错");
                    return false;
                }
            }
            else
            {
                RaiseLog(LogLevel.Error, "extendusbkeysign.dll项目bin目录下找不到ExtendUsbKeySign.dll文件，请引用控件并且复制ExtendUsbKeySign.dll文件到bin目录下！");
                return false;
            }
        }


        /// <summary>
        /// 方法描述：北信源印章UsbKeySign（印章信息为Base64编码）
        /// </summary>
        /// <param name="spdfpath">PDF文件路径</param>
        /// <param name="hwalllist">印章信息串的集合</param>
        /// <returns></returns>
        private bool SignWithDecodedPayloads(string spdfpath, List<string> hwalllist)
        {
            //这个地方，我们考虑试下反射 因为反射要强类型不知道是否适用于我们的控件
            string sPath = "";
            // Holds the decoded text of the current item so that a suffix can be appended for the
            // second attempt.
            string sSealInfo = "";
            if (HttpContext.Current != null)
            {
                sPath = HttpContext.Current.Server.MapPath("~/bin/");
            }
            else
            {
                sPath = Application.StartupPath;
            }
            // Path.Combine adds a separator only when the folder path does not already end in
            // one, so both MapPath and a WinForms StartupPath are handled.
            if (File.Exists(System.IO.Path.Combine(sPath, "ExtendUsbKeySign.dll")))
            {

                Assembly assembly = Assembly.Load("ExtendUsbKeySign");
                Type sealSignerType = assembly.GetType("ExtendUsbKeySign.SignerSealCtrl");
                MethodInfo method_signSeal = sealSignerType.GetMethod("SignSeal");
                Object sealSigner = Activator.CreateInstance(sealSignerType);

                // Same convention as InvokeRemoteSigner: 0 means success and the empty list
                // returns false.
                int nReturn = 1;
                if (File.Exists(spdfpath))
                {
                    foreach (var item in hwalllist)
                    {
                        try
                        {
                            // Trims the item and applies three replacements, whose strings come
                            // from StringTable, before base64 decoding.
                            string strBase64 = item.Trim().Replace(StringTable.StringTable.GetString2(85406), "").Replace(StringTable.StringTable.GetString2(81702), "").Replace(StringTable.StringTable.GetString2(80896), StringTable.StringTable.GetString2(1176760));
                            // Base64 needs a length that is a multiple of 4. For example, a
                            // 10-character string gives 10 % 4 = 2 and is padded to 10 + 4 - 2 =
                            // 12 characters with two '='.
                            if (strBase64.Length % 4 > 0)
                            {
                                strBase64 = strBase64.PadRight(strBase64.Length + 4 - strBase64.Length % 4, '=');
                            }
                            byte[] bytes = Convert.FromBase64String(strBase64);
                            // On .NET Framework, Encoding.Default is the system ANSI code page, so
                            // the decoded text depends on the server's regional settings.
                            string strSealInfo = System.Text.Encoding.Default.GetString(bytes);
                            sSealInfo = strSealInfo;
                            nReturn = (int)method_signSeal.Invoke(sealSigner, new object[] { spdfpath, "", strSealInfo, spdfpath });
                            // A zero result moves straight to the next item. Otherwise one retry
                            // is made with a StringTable suffix appended to the decoded text, and
                            // the retry's result replaces nReturn.
                            if (nReturn == 0)
                            {
                                continue;
                            }
                            sSealInfo += StringTable.StringTable.GetString2(81604);
                            nReturn = (int)method_signSeal.Invoke(sealSigner, new object[] { spdfpath, "", sSealInfo, spdfpath });
                        }
                        catch (Exception ex)
                        {
                            // An exception skips the rest of this item and leaves nReturn at its
                            // value from the previous item, or at 1 if there was none.
                            RaiseLog(LogLevel.Error, "UsbKeySign反射调用错误：" + ex.ToString());
                        }
                    }
                    RaiseLog(LogLevel.Debug, "返回结果：" + nReturn.ToString());
                    if (nReturn == 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    RaiseLog(LogLevel.Error, "传入的PDF文件路径出错");
                    return false;
                }
            }
            else
            {
                RaiseLog(LogLevel.Error, "extendusbkeysign项目bin目录下找不到ExtendUsbKeySign.dll文件，请引用控件并且复制ExtendUsbKeySign.dll文件到bin目录下！");
                return false;
            }
        }

        /// <summary>
        /// 方法描述：北信源印章UsbKeySign（印章信息为Base64编码，控件与当前程序集同目录）
        /// </summary>
        /// <param name="spdfpath">PDF文件路径</param>
        /// <param name="hwalllist">印章信息串的集合</param>
        /// <returns></returns>
        private bool SignWithBase64Payloads(string spdfpath, List<string> hwalllist)
        {
            //这个地方，我们考虑试下反射 因为反射要强类型不知道是否适用于我们的控件
            string sPath = "";

            // Unlike the other reflection methods, this one looks for the DLL next to the assembly
            // of this object's type. For example, a Location ending in \bin\Lib.dll yields the
            // folder ending in \bin.
            sPath = this.GetType().Assembly.Location;
            sPath = sPath.Substring(0, sPath.LastIndexOf("\\"));


            if (File.Exists(sPath + "\\ExtendUsbKeySign.dll"))
            {

                Assembly assembly = Assembly.Load("ExtendUsbKeySign");
                Type sealSignerType = assembly.GetType("ExtendUsbKeySign.SignerSealCtrl");
                MethodInfo method_signSeal = sealSignerType.GetMethod("SignSeal");
                Object sealSigner = Activator.CreateInstance(sealSignerType);

                int nReturn = 1;
                if (File.Exists(spdfpath))
                {
                    foreach (var item in hwalllist)
                    {
                        try
                        {
                            // The item is decoded as it is, with no trimming or padding. A length
                            // that is not a multiple of 4 throws FormatException, which is logged
                            // below and skips that item.
                            string strBase64 = item;
                            byte[] bytes = Convert.FromBase64String(strBase64);
                            string strProvinceName = System.Text.Encoding.Default.GetString(bytes);
                            // nReturn keeps only the result of the last item that did not throw,
                            // and that result decides the outcome.
                            nReturn = (int)method_signSeal.Invoke(sealSigner, new object[] { spdfpath, "", strProvinceName, spdfpath });
                        }
                        catch (Exception ex)
                        {
                            RaiseLog(LogLevel.Error, "UsbKeySign反射调用错误：" + ex.ToString());
                        }
                    }
                    RaiseLog(LogLevel.Debug, "返回结果：" + nReturn.ToString());
                    if (nReturn == 0)
                    {
                        return true;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    RaiseLog(LogLevel.Error, "传入的PDF文件路径出错");
                    return false;
                }
            }
            else
            {
                RaiseLog(LogLevel.Error, "extendusbkeysign.dll项目bin目录下找不到ExtendUsbKeySign.dll文件，请引用控件并且复制ExtendUsbKeySign.dll文件到bin目录下！");
                return false;
            }
        }

        /// <summary>
        /// Post方式请求数据
        /// </summary>
        /// <param name="RequestUrl"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        private string PostRequest2(string RequestUrl, string content)
        {
            // The body is UTF-8, and ContentLength is set from the byte count, not the character
            // count, before the request stream is opened.
            byte[] data = System.Text.Encoding.UTF8.GetBytes(content);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(RequestUrl);
            request.Method = "POST";
            request.ContentType = "application/json; charset=UTF-8";

            request.ContentLength = data.Length;
            Stream requestStream = request.GetRequestStream();
            requestStream.Write(data, 0, data.Length);
            requestStream.Close();

            // GetResponse throws WebException for HTTP error statuses. Nothing here catches it, so
            // it reaches the caller.
            HttpWebResponse response = (HttpWebResponse)request.GetResponse();
            StreamReader reader = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
            String srereturn = reader.ReadToEnd();


            return srereturn;
        }

        /// <summary>
        /// base64 保存为文件
        /// </summary>
        /// <param name="base64"></param>
        /// <param name="path"></param>
        private bool SaveBase64File(string base64, string path)
        {
            // Any failure, whether invalid base64 or an I/O error, is swallowed and reported only
            // as false.
            bool bflag = false;
            try
            {
                MemoryStream mes = new MemoryStream(Convert.FromBase64String(base64));
                // OpenOrCreate does not truncate an existing file. The caller passes a new
                // GUID-suffixed path, so the file starts empty.
                FileStream fos = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
                byte[] buffer = mes.ToArray();
                fos.Write(buffer, 0, buffer.Length);
                fos.Close();
                bflag = true;
            }
            catch (Exception)
            {
            }
            return bflag;
        }


        /// <summary>
        /// 斯凯沃ACCARD签章方法
        /// </summary>
        /// <param name="spdfpath">PDF文件绝对路径</param>
        /// <param name="hwalllist">签章数据集合</param>
        /// <returns></returns>
        private bool ConvertFilesRemotely(string spdfpath, List<string> hwalllist)
        {
            Newtonsoft.Json.Linq.JObject p_array;

            // Starts at -1 so that an empty list returns false. 200 means success, and -100 marks
            // a failed save.
            int nReturn = -1;
            // A missing service URL throws rather than returning false, and nothing in this method
            // catches it.
            string strIKeySignServer = System.Configuration.ConfigurationManager.AppSettings["ikey_server_service"];
            if (string.IsNullOrEmpty(strIKeySignServer))
            {
                throw new Exception("ikey_server_service没有配置");
            }
            if (!File.Exists(spdfpath))
            {
                RaiseLog(LogLevel.Error, "传入的PDF文件路径出错");
                return false;
            }
            foreach (var item in hwalllist)
            {
                string pdfFileContent = "";//读取PDF原始文件
                string TmpPdfPath = "";//PDF临时文件
                string sParams = "";//集合数组（这里是ikey_signs的结构） base64字符串
                // The whole PDF is reread on each pass, so each item is sent the file as the
                // previous item's saved result left it.
                using (FileStream fs = new FileStream(spdfpath, FileMode.Open))
                {
                    byte[] bt = new byte[fs.Length];
                    fs.Read(bt, 0, bt.Length);
                    pdfFileContent = Convert.ToBase64String(bt);
                    fs.Close();
                }

                // A GUID suffix gives each pass its own temporary path beside the source.
                TmpPdfPath = spdfpath + "_" + Guid.NewGuid().ToString();

                // The JSON is built by concatenation, with the item as DocFile, the base64 PDF as
                // SrcPdfFile and a fixed AppID. Values are not escaped, so the item must contain
                // no character that JSON needs escaped.
                sParams = "{\"DocFile\":" + "\"" + item + "" +
                                "\",\"SrcPdfFile\":" + "\"" + pdfFileContent + "" +
                                "\",\"AppID\":\"" + "doSealByKeys2" + "" +
                                "\"}";

                // The response must be JSON with a "code" field. A missing field or a non-numeric
                // code throws out of the method.
                p_array = JObject.Parse(PostRequest2(strIKeySignServer, sParams));

                string sCode = p_array["code"].ToString();

                // Any code other than 200 stops the loop. nReturn then holds that code, so the
                // method returns false.
                if (Convert.ToInt32(sCode) != 200)
                {
                    nReturn = Convert.ToInt32(sCode);
                    break;
                }

                // On code 200, the "result" field is taken as the base64 form of the signed PDF.
                string retPdf = p_array["result"].ToString();

                if (!SaveBase64File(retPdf, TmpPdfPath))
                {
                    nReturn = -100;
                    RaiseLog(LogLevel.Warn, "保存PDF文件出错：" + nReturn.ToString());
                    break;
                }
                else
                {
                    nReturn = Convert.ToInt32(sCode);
                    // The signed copy overwrites the source and the temporary file is removed, so
                    // the next item starts from the signed file.
                    File.Copy(TmpPdfPath, spdfpath, true);
                    File.Delete(TmpPdfPath);
                }
            }

            if (nReturn == 200)
            {
                return true;
            }
            else
            {
                RaiseLog(LogLevel.Warn, "调用服务端方法出错，返回结果：" + nReturn.ToString());
                return false;
            }
        }
        /// <summary>
        /// 华澄签章方式函数
        /// </summary>
        /// <param name="spdfpath"></param>
        /// <param name="hwalllist"></param>
        /// <returns></returns>
        private bool CombineFilesLocked(string spdfpath, List<string> hwalllist)
        {
            // Holds LockObject for the whole method, so callers that lock the same object run the
            // EDCCom calls one at a time.
            lock (LockObject)
            {
                bool stamped = false;
                String pdffromOfficeServer = "";
                if (File.Exists(spdfpath))
                {
                    RaiseLog(LogLevel.Debug, "pdf路径：" + spdfpath);
                    FileStream pdfStream = null;
                    BinaryReader binaryReader = null;

                    try
                    {
                        pdfStream = new FileStream(spdfpath, FileMode.Open, FileAccess.Read);
                        binaryReader = new BinaryReader(pdfStream);
                        // Reads the first two bytes and appends their decimal values as text. For
                        // example, bytes 37 and 80 give "3780", the form compared against below.
                        for (int i = 0; i < 2; i++)
                        {
                            pdffromOfficeServer += binaryReader.ReadByte().ToString();
                        }

                    }
                    catch (Exception)
                    {
                        RaiseLog(LogLevel.Error, StringTable.StringTable.GetString2(1590370));
                        stamped = false;
                    }
                    binaryReader.Close();
                    pdfStream.Close();
                    RaiseLog(LogLevel.Debug, "获取pdf文件前两位ASCII码结果：" + pdffromOfficeServer);
                    foreach (string s in hwalllist)
                    {
                        string inputfilepath = "";
                        RaiseLog(LogLevel.Debug, "印章数据：" + s);
                        string guidSystem = System.Guid.NewGuid().ToString();
                        String parentpath = System.IO.Path.GetDirectoryName(spdfpath);
                        // The copy is named .pdf only when the two bytes read as "3780", and .edc
                        // otherwise. The chosen name feeds the sealtype test below.
                        if (pdffromOfficeServer != "3780")
                        {
                            inputfilepath = parentpath + "\\" + guidSystem + "-inputApp.edc";
                            File.Copy(spdfpath, inputfilepath, true);
                        }
                        else
                        {
                            inputfilepath = parentpath + "\\" + guidSystem + "-inputApp.pdf";
                            File.Copy(spdfpath, inputfilepath, true);
                        }
                        RaiseLog(LogLevel.Debug, "copy文件到：" + inputfilepath);

                        String pathStr = parentpath + "\\" + guidSystem + "-sealComFile.edc";
                        //base64解码  
                        byte[] arr = Convert.FromBase64String(s);
                        // The decoded seal data goes into its own GUID-named file.
                        // FileMode.CreateNew throws if that path already exists.
                        System.IO.FileStream fs = new FileStream(pathStr, FileMode.CreateNew, FileAccess.Write);
                        BinaryWriter writer = new BinaryWriter(fs);
                        writer.Write(arr, 0, arr.Length);
                        writer.Close();
                        fs.Close();

                        // Joins a StringTable prefix with the lower-cased text after the first '.'
                        // of the copy's file name. A GUID contains no '.', so that text is the
                        // extension.
                        string sealtype = StringTable.StringTable.GetString2(834572) + System.IO.Path.GetFileName(inputfilepath).Split('.')[1].ToLower().ToString();
                        String outputfilepath = parentpath + "\\" + guidSystem + "-ouputPdf.pdf";
                        uint u = 0;
                        //判断输入文件是PDF文件还是EDC文件
                        if (sealtype.Equals("-inputApp.pdf"))
                        {
                            // This branch runs only when sealtype equals "-inputApp.pdf" exactly.
                            // Every other value goes to Com_EdcCom.
                            u = EDCCom.Com_PdfCom(inputfilepath, pathStr, outputfilepath);
                        }
                        else
                        {
                            u = EDCCom.Com_EdcCom(inputfilepath, pathStr, outputfilepath);
                        }
                        RaiseLog(LogLevel.Debug, "盖章调用结果：" + u.ToString());
                        // Only a zero result copies the output over the source. A later non-zero
                        // result resets stamped to false even if an earlier seal was already
                        // applied to the file.
                        if (u == 0)
                        {
                            File.Copy(outputfilepath, spdfpath, true);
                            stamped = true;
                        }
                        else
                        {
                            stamped = false;
                        }
                        // The three temporary files are removed after each item, whether or not
                        // the seal succeeded.
                        File.Delete(inputfilepath);
                        File.Delete(pathStr);
                        File.Delete(outputfilepath);

                    }


                }
                else
                {
                    RaiseLog(LogLevel.Error, "传入的PDF路径无效");
                    stamped = false;
                }
                return stamped;
            }
        }


        /// <summary>
        /// 上海CA合章方法
        /// </summary>
        /// <param name="spdfpath">PDF文件路径</param>
        /// <param name="hwalllist">印章信息集合</param>
        /// <returns></returns>
        private bool MergeSeals(string spdfpath, List<string> hwalllist)
        {
            if (File.Exists(spdfpath))
            {
                // Starts at 1 so that an empty list returns false. MergeSeal signals success with
                // 0, and only the last item's result is kept.
                int result = 1;
                foreach (var item in hwalllist)
                {
                    RaiseLog(LogLevel.Debug, "印章数据：" + item);
                    result = PDFSerSign.MergeSeal(spdfpath, item);
                }

                if (result == 0)
                {
                    return true;
                }
                else
                {
                    RaiseLog(LogLevel.Debug, "盖章调用结果：" + result.ToString());
                    return false;
                }
            }
            else
            {
                RaiseLog(LogLevel.Error, "传入的PDF路径无效");
                return false;
            }
        }

        /// <summary>
        /// CFCA合章方法
        /// </summary>
        /// <param name="spdfpath">PDF文件路径</param>
        /// <param name="hwalllist">印章信息集合</param>
        /// <returns></returns>
        private bool MergeSealsViaService(string spdfpath, List<string> hwalllist)
        {
            // Any exception, including the missing-setting exception thrown below, is caught and
            // turned into false.
            try
            {
                string strIKeySignServer = System.Configuration.ConfigurationManager.AppSettings["ikey_server_service"];
                if (string.IsNullOrEmpty(strIKeySignServer))
                {
                    throw new Exception("ikey_server_service没有配置");
                }
                byte[] spdfbyte = null;
                if (File.Exists(spdfpath))
                {
                    byte[] a = null;
                    foreach (var item in hwalllist)
                    {
                        RaiseLog(LogLevel.Debug, "印章数据：" + item);
                        //先base64解码
                        string sSealArr = System.Text.Encoding.Default.GetString(Convert.FromBase64String(item));
                        SealServiceClientLib.ISealServiceClient seal_client;
                        //CFCA印章数据是json字符串
                        seal_client = SealServiceClientLib.SealServiceClientFactory.Instance;
                        // Square brackets are dropped, braces become backslashes and the text is
                        // split on '@'. For example, "[{a}@{b}]" yields "\a\" and "\b\", and each
                        // is sent as one seal.
                        string[] sealarr = sSealArr.Replace("[", "").Replace("]", "").Replace("{", "\\").Replace("}", "\\").Split('@');
                        foreach (var sital in sealarr)
                        {
                            // The PDF is reread in 10 KB chunks before every entry, so each entry
                            // is merged into the file as the previous entry rewrote it.
                            using (FileStream file = new FileStream(spdfpath, FileMode.Open))
                            {
                                MemoryStream memorystream = new MemoryStream();
                                int fileBuffer = 10 * 1024;
                                byte[] fileByteArray = new byte[fileBuffer];
                                int count = 0;
                                long offset = 0;
                                count = file.Read(fileByteArray, (int)offset, fileBuffer);
                                while (count > 0)
                                {
                                    memorystream.Write(fileByteArray, 0, count);
                                    offset = offset + count;
                                    count = file.Read(fileByteArray, 0, fileBuffer);
                                }
                                spdfbyte = memorystream.ToArray();
                                memorystream.Close();
                            }
                            if (!string.IsNullOrEmpty(sital))
                            {
                                // Up to five attempts are made, and an empty result counts as
                                // failure. If all five are empty the method returns false, with
                                // earlier entries already written to the file.
                                for (int i = 0; i < 5; ++i)
                                {
                                    a = seal_client.CallServiceMergeSeal(strIKeySignServer, spdfbyte, sital, 5);

                                    if (a.Length > 0)
                                        break;
                                }
                                if (a.Length == 0)
                                    return false;

                                // FileMode.Create truncates the file, so it ends up holding
                                // exactly the returned bytes.
                                using (FileStream pdfStream = new FileStream(spdfpath, FileMode.Create))
                                {
                                    pdfStream.Write(a, 0, a.Length);
                                    pdfStream.Flush();
                                    RaiseLog(LogLevel.Debug, "输出结果");
                                }
                            }
                        }

                    }

                    // Reached only when every non-empty entry of every item returned data. This
                    // includes the case of an empty list.
                    return true;
                }
                else
                {
                    RaiseLog(LogLevel.Error, "传入的pdf文件路径无效");
                    return false;
                }
            }
            catch (Exception e)
            {
                RaiseLog(LogLevel.Error, "CFCA盖章错误：" + e.ToString() + "异常堆栈:" + e.StackTrace);
                return false;
            }
        }
    }
}
