/*
 * Merges a list of signing data strings into an existing PDF at a given path, through several
 * interchangeable backends: the KGPdfHummer library, a native export reached through DllInvoke, a
 * COM object created from a CLSID, EpSignatureApi.WXMerge, BJCAPdfSealLib.BJCAPdfSealClass called
 * directly or by reflection, and an XML service over HTTP. Every routine takes the same pair of a
 * PDF path and a list of data strings, reports through RaiseLog and answers with a bool. Most
 * routines handle the entries one at a time in list order against the same path.
 * MergeWithSignatureApi instead passes the whole list in one call, and SendSignRequest stops at
 * the first entry the service accepts. Several routines work on GUID-named or fixed-name copies
 * placed beside the original, so the file can be read and overwritten in one pass, and
 * SignWithComObject2 keeps its COM object in the kingGridObject field shared with the rest of the
 * class.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Configuration;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using System.Xml;
using System.Security.Cryptography;
using System.Web.Security;
using System.Net;
using com.kinggrid.pdf;
using com.kinggrid.pdf.executes.customize.iwebpdf;
using System.Security.Cryptography.X509Certificates;

namespace NorvoBex.WebControls
{
    /// <summary>
    /// 多人签名的
    /// </summary>
    public partial class PDFSignCombiner
    {
        #region 金格合并印章方法
        #region 金格印章数据合并
        /// <summary>
        /// Applies each entry separately. The current PDF is opened, the seals parsed from the
        /// entry are stamped into a temporary file in the same folder, and that file is copied over
        /// the original, so the next entry starts from the already sealed document. Returns false
        /// as soon as the original is missing or anything throws. An empty list returns true
        /// without touching the file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool CombineWhithNewZALBEVANJinGe(string PDFPath, List<string> SingLst)
        {
            KGPdfHummer document = null;
            FileStream pdfNewStream = null;
            string strGuid = Guid.NewGuid().ToString();
            // The temporary name is made once per call, so every entry reuses the same file, which
            // FileMode.Create truncates each time; for example "D:\docs\a.pdf" gives "D:\docs\"
            // plus the GUID plus ".pdf".
            string pdfPathNew = Path.GetDirectoryName(PDFPath) + @"\" + strGuid + ".pdf";
            try
            {

                foreach (var signDatastr in SingLst)
                {
                    RaiseLog(LogLevel.Debug, "盖章数据:" + signDatastr);
                    List<string> signParamlst = new List<string>();
                    signParamlst.Add(signDatastr);

                    RaiseLog(LogLevel.Info, "pdfPath:" + PDFPath);
                    if (File.Exists(PDFPath))
                    {
                        pdfNewStream = new FileStream(pdfPathNew, FileMode.Create, FileAccess.ReadWrite);
                        //KGPdfHummer实例化，盖章后的pdf文件先生成在临时文件中
                        document = KGPdfHummer.CreateInstance(new FileStream(PDFPath, FileMode.Open), null, pdfNewStream, true);

                        // The list always holds just the current entry, so String.Join returns
                        // that entry unchanged and the parser sees one signing data string at a
                        // time.
                        List<KGSealInfo> signinfolistnew = KGiWebPdfParser.ParserSaveSignDataToLocal(String.Join(",", signParamlst.ToArray()));

                        List<KGSealInfo> signinfoJFZ = new List<KGSealInfo>();//非骑缝章
                        List<KGSealInfo> signinfoListJFZItem = new List<KGSealInfo>();//骑缝章
                        PdfElecSeal4SaveSignDataToLocal PID = new PdfElecSeal4SaveSignDataToLocal(null);
                        foreach (KGSealInfo item in signinfolistnew)
                        {
                            // A null getStraddleType() marks a standalone seal, collected for one
                            // shared execute after the loop. Other items accumulate in
                            // signinfoListJFZItem until one with a non-null getStraddleEnd()
                            // closes the group, which becomes its own
                            // PdfElecSeal4SaveSignDataToLocal execute. Example: standalone,
                            // straddle, straddle-with-end gives one two-seal straddle execute plus
                            // one standalone execute.
                            if (item.getStraddleType() == null)
                            {
                                signinfoJFZ.Add(item);
                            }
                            else
                            {
                                signinfoListJFZItem.Add(item);
                                if (item.getStraddleEnd() != null)
                                {

                                    PID.SetSealInfos(signinfoListJFZItem);
                                    document.AddExecute(PID);
                                    // Both the list and the execute are replaced after a group is
                                    // queued, so the next straddle group starts empty and does not
                                    // share state with the one already added.
                                    signinfoListJFZItem = new List<KGSealInfo>();
                                    PID = new PdfElecSeal4SaveSignDataToLocal(null);
                                }
                            }
                        }
                        // Standalone seals are queued after all straddle groups, and only when
                        // there is at least one, so an entry holding only straddle seals adds no
                        // empty execute.
                        if (signinfoJFZ.Count > 0)
                        {
                            PdfElecSeal4SaveSignDataToLocal id = new PdfElecSeal4SaveSignDataToLocal(null);
                            id.SetSealInfos(signinfoJFZ);
                            document.AddExecute(id);
                        }

                        // DoExecute runs the queued executes and writes the result into
                        // pdfNewStream; the copy on the next line then replaces the original, with
                        // overwrite allowed.
                        document.DoExecute();
                        File.Copy(pdfPathNew, PDFPath, true);
                    }
                    else
                    {
                        RaiseLog(LogLevel.Error, "文件不存在");
                        // A missing original ends the call with false even when earlier entries
                        // were already written into it.
                        return false;
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                RaiseLog(LogLevel.Error, "异常：" + ex.ToString() + "record:" + ex.StackTrace);
                return false;
            }
            finally
            {
                // The finally block runs on every exit, including the early false returns. Errors
                // from closing the output stream are swallowed so that document.Close and the
                // removal of the temporary file still run.
                if (pdfNewStream != null)
                {
                    try
                    {
                        pdfNewStream.Close();
                    }
                    catch { }
                }
                if (document != null)
                {
                    document.Close();
                }
                //删掉临时生成的pdf文件
                File.Delete(pdfPathNew);
            }
        }
        #endregion
        #region 金格印章数据合并（按签章数据类型）
        /// <summary>
        /// Picks a backend per entry from Signdatatype. A result of 1 goes to the
        /// GTXD_MergeSealByFileName1 export loaded through DllInvoke, 2 goes to
        /// GTXD_MergeSealByFileName, and 0 is logged and skipped. Each backend is handed the
        /// original path rather than a copy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool MergeSeals2(String PDFPath, List<string> SingLst)
        {
            try
            {
                // iRet starts at 1 so a list with no merged entry returns false; for example, two
                // entries both of type 0 log two errors, leave iRet at 1 and give false.
                int iRet = 1;
                bool failed = false;

                foreach (String s in SingLst)
                {
                    RaiseLog(LogLevel.Debug, "盖章数据:" + s);
                    int rettype = Signdatatype(s);
                    if (rettype == 0)
                    {
                        RaiseLog(LogLevel.Error, "印章类型错误");
                    }
                    else if (rettype == 1)
                    {
                        // The library is loaded again for each type-1 entry. A flag of 0 aborts
                        // the whole call with false, even after earlier entries were merged.
                        DllInvoke dll = new DllInvoke("GTXD_PDF_API.dll");
                        if (dll.flag == 0)//未找到dll
                        {
                            RaiseLog(LogLevel.Error, "服务器加载GTXD_PDF_API.dll失败");
                            return false;
                        }
                        // The export is bound to the GTXD_MergeSeal_API delegate, which takes the
                        // PDF path and the data string; the checks below treat 0 as success.
                        GTXD_MergeSeal_API gTXD_MergeSeal_API = (GTXD_MergeSeal_API)dll.Invoke("GTXD_MergeSealByFileName1", typeof(GTXD_MergeSeal_API));

                        if (gTXD_MergeSeal_API == null)
                        {
                            RaiseLog(LogLevel.Error, "调用【GTXD_MergeSealByFileName1】方法失败");
                            return false;
                        }
                        //调用规则为规范原文件放到服务器类似 c：/c：/test/test.pdf;第二个参数为签章数据
                        iRet = gTXD_MergeSeal_API(PDFPath, s);
                        if (iRet != 0) failed = true;
                        RaiseLog(LogLevel.Debug, "************************返回************************" + iRet.ToString());
                    }
                    else
                    {
                        // Type-2 entries go through GTXD_MergeSealByFileName, which receives the
                        // export name as its second argument; its return code is judged like the
                        // type-1 call.
                        iRet = GTXD_MergeSealByFileName(PDFPath, "GTXD_MergeSealByFileName", s);
                        if (iRet != 0) failed = true;
                        RaiseLog(LogLevel.Debug, "************************返回************************" + iRet.ToString());
                    }

                }
                // The result is true only if no merged entry returned a non-zero code. A non-zero
                // code from an earlier entry does not stop the loop.
                if (iRet == 0 && !failed)
                return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Any exception ends the call with false.
                return false;
            }
        }
        /// <summary>
        /// Classifies a signing data string by its top-level XML node names: 1 for "sign", 2 for
        /// "box", and 0 when neither appears or the text cannot be parsed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Signdatatype(String signdata)
        {
            int ret = 0;
            try
            {
                XmlDocument xmlData = ConvertStringToXmlDocument(signdata);
                // Only the document's top-level nodes are inspected, and a later match overwrites
                // an earlier one. Non-element top-level nodes match neither name.
                foreach (XmlNode node in xmlData)
                {
                    // Lowercasing makes the match case-insensitive, so "<Box>" gives 2 and
                    // "<SIGN>" gives 1.
                    string name = node.Name.ToLower();
                    if (name == "sign")
                    {
                        ret = 1;
                    }
                    if (name == "box") {
                        ret = 2;
                    }
                }
                return ret;
            }
            catch (Exception ex)
            {
                // A failure in ConvertStringToXmlDocument leaves ret at 0, which MergeSeals2 logs
                // as a type error and skips.
                RaiseLog(LogLevel.Error, "解析印章类型错误,默认按照印章类型");
                return ret;
            }

        }
        #endregion

        /// <summary>
        /// 通过C#调用金格外网c++ dll
        /// </summary>
        /// <param name="PDFPath"></param>
        /// <param name="SingLst"></param>
        /// <returns></returns>
        #region 通过C#调用金格外网c++ dll
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool SignWithComObject2(String PDFPath, List<String> SingLst)
        {
            // Creates the COM class registered under this CLSID and stores it in the
            // kingGridObject field. Both steps run before the try, so a creation failure
            // propagates to the caller instead of returning false.
            Type t = Type.GetTypeFromCLSID(new Guid("41214043-5184-49E6-9C42-133B2A5A8CD7"));
            bool signed = false;
            kingGridObject = Activator.CreateInstance(t);
            try
            {
                if (File.Exists(PDFPath))
                {
                    // Each entry runs the same late-bound sequence: InitEDS, FromFile(PDFPath),
                    // LoadDoc, Document_Add(entry), then SaveToFile, so the file is reloaded from
                    // PDFPath at the start of every entry. Any call whose result text is not
                    // "S_OK" ends the whole call with false.
                    foreach (String s in SingLst)
                    {
                        RaiseLog(LogLevel.Debug, "盖章数据:" + s);
                        kingGridObject.GetType().InvokeMember("InitEDS", System.Reflection.BindingFlags.InvokeMethod, null, kingGridObject, null);
                        object callResult = kingGridObject.GetType().InvokeMember("FromFile", System.Reflection.BindingFlags.InvokeMethod, null, kingGridObject, new object[] { PDFPath });
                        if (callResult.ToString() != "S_OK")
                        {
                            return false;
                        }
                        callResult = kingGridObject.GetType().InvokeMember("LoadDoc", System.Reflection.BindingFlags.InvokeMethod, null, kingGridObject, null);
                        if (callResult.ToString() != "S_OK")
                        {
                            return false;
                        }
                        callResult = kingGridObject.GetType().InvokeMember("Document_Add", System.Reflection.BindingFlags.InvokeMethod, null, kingGridObject, new object[] { s });
                        // This check tests the Document_Add result.
                        if (callResult.ToString() != "S_OK")
                        {
                            return false;
                        }
                        callResult = kingGridObject.GetType().InvokeMember("SaveToFile", System.Reflection.BindingFlags.InvokeMethod, null, kingGridObject, null);
                        RaiseLog(LogLevel.Debug, "************************返回************************" + (callResult != null ? callResult.ToString() : null));
                        if (callResult.ToString() != "S_OK")
                        {
                            return false;
                        }
                        // signed becomes true only after at least one full save, so an empty list
                        // returns false.
                        signed = true;
                    }
                    // Clearing the field drops the class's reference to the COM object once all
                    // entries are saved.
                    if (kingGridObject != null)
                    {
                        kingGridObject = null;
                    }
                    RaiseLog(LogLevel.Debug, "************************返回************************" + signed.ToString());
                    return signed;
                }
                else
                {
                    RaiseLog(LogLevel.Error, "需要盖章的文件不存在");
                    return false;
                }
            }
            catch (Exception ex)
            {
                RaiseLog(LogLevel.Error, "异常：" + ex.ToString() + "record:" + ex.StackTrace);
                return false;

            }
        }
        #endregion
        #endregion
        #region 新增合成方法
        /// <summary>
        /// 通过C#调用dll合成印章
        /// </summary>
        /// <param name="PDFPath">待签文件</param>
        /// <param name="SingLst">签章集合</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool MergeSealsViaDll(String PDFPath, List<String> SingLst)
        {
            try
            {
                // Runs the type-1 path of MergeSeals2 for every entry without classifying it. iRet
                // starts at 1, so an empty list returns false.
                int iRet = 1;
                bool failed = false;
                foreach (String s in SingLst)
                {
                    RaiseLog(LogLevel.Debug, "盖章数据:" + s);
                    // The library is loaded anew per entry; a flag of 0 stops the call with false
                    // at once.
                    DllInvoke dll = new DllInvoke("GTXD_PDF_API.dll");
                    if (dll.flag == 0)//未找到dll
                    {
                        RaiseLog(LogLevel.Error, "服务器加载GTXD_PDF_API.dll失败");
                        return false;
                    }
                    GTXD_MergeSeal_API gTXD_MergeSeal_API = (GTXD_MergeSeal_API)dll.Invoke("GTXD_MergeSealByFileName1", typeof(GTXD_MergeSeal_API));

                    if (gTXD_MergeSeal_API == null)
                    {
                        RaiseLog(LogLevel.Error, "调用【GTXD_MergeSealByFileName1】方法失败");
                        return false;
                    }
                    //调用规则为规范原文件放到服务器类似 c：/c：/test/test.pdf;第二个参数为签章数据
                    iRet = gTXD_MergeSeal_API(PDFPath, s);
                    // A non-zero code only sets failed, and the loop goes on merging later entries
                    // before false is returned.
                    if (iRet != 0) failed = true;
                    RaiseLog(LogLevel.Debug, "************************返回************************" + iRet.ToString());


                }
                // Example: codes 0, 3, 0 leave iRet at 0 but failed set to true, so the result is
                // false.
                if (iRet == 0 && !failed)
                    return true;
                else
                    return false;
            }
            catch (Exception ex)
            {
                // Any exception ends the call with false.
                return false;
            }
        }
        #endregion
        #region 签章接口合并印章
        /// <summary>
        /// 签章盖章
        /// </summary>
        /// <param name="PDFPath"></param>
        /// <param name="SingLst"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool MergeWithSignatureApi(String PDFPath, List<String> SingLst)
        {
            // The folder is everything before the last backslash, so "D:\docs\a.pdf" gives
            // "D:\docs" and the copy "D:\docs\copy_file.pdf". A path without a backslash makes
            // LastIndexOf return -1 and Substring throw before the try, so that exception reaches
            // the caller.
            String tempPath = PDFPath.Substring(0, PDFPath.LastIndexOf('\\'));
            // Reading from the fixed-name copy leaves the original free to be truncated and
            // rewritten while pdfStream is still open; an earlier copy_file.pdf is overwritten.
            File.Copy(PDFPath, tempPath + @"\copy_file.pdf", true);
            FileStream pdfStream = new FileStream(tempPath + @"\copy_file.pdf", FileMode.Open, FileAccess.Read);
            FileStream newpdfStream = null;
            try
            {
                Byte[] pdfCert = new byte[pdfStream.Length];
                pdfStream.Read(pdfCert, 0, (int)pdfStream.Length);
                // The whole file and the whole list go to WXMerge in one call; a null result is
                // treated as failure and leaves the original untouched.
                Byte[] pdfSealResult = EpSignature.epsignature.api.EpSignatureApi.WXMerge(pdfCert, SingLst);


                //文件写入至原文件
                if (pdfSealResult == null)
                {
                    RaiseLog(LogLevel.Debug, "无返回结果，pdfSealResult == null");
                    return false;
                }
                // FileMode.Create truncates the original, so it is replaced only after WXMerge has
                // produced a non-null result.
                using (newpdfStream = new FileStream(PDFPath, FileMode.Create, FileAccess.Write))
                {
                    newpdfStream.Write(pdfSealResult, 0, pdfSealResult.Length);
                }

                return true;

            }
            catch (Exception ex)
            {
                RaiseLog(LogLevel.Error, "异常：" + ex.ToString() + "record:" + ex.StackTrace);
                return false;
            }
            finally
            {
                if (newpdfStream != null)
                {
                    newpdfStream.Close();
                }
                if (pdfStream != null)
                {
                    pdfStream.Close();
                }
            }
        }
        #endregion
        #region BJCA印章合并 DLL
        /// <summary>
        /// 通过C#调用BJCA印章合并 dll
        /// </summary>
        /// <param name="PDFPath"></param>
        /// <param name="SingLst"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool PackPdfSealParts(String PDFPath, List<String> SingLst)
        {
            BJCAPdfSealLib.BJCAPdfSealClass pc = null;
            try
            {
                if (!File.Exists(PDFPath))
                {
                    RaiseLog(LogLevel.Error, "需要盖章的文件不存在");
                    return false;
                }
                // Each entry copies the current original to a GUID-named file beside it and passes
                // the copy's path, the original's path and the entry to Pdf_PackLastSignPart. The
                // copy is deleted before the return code is checked, and a non-zero code stops the
                // loop with false. An empty list returns true.
                foreach (String s in SingLst)
                {
                    string strGuid = Guid.NewGuid().ToString();
                    string pdfPathNew = Path.GetDirectoryName(PDFPath) + @"\" + strGuid + ".pdf";
                    File.Copy(PDFPath, pdfPathNew, true);
                    System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("gb2312");
                    Byte[] doubosstring = encoding.GetBytes(pdfPathNew);
                    // Paths are GB2312-encoded, then Base64-encoded; "C:\a.pdf" holds only ASCII
                    // characters, whose GB2312 bytes equal their ASCII codes, and becomes
                    // "QzpcYS5wZGY=".
                    string cApdata = Convert.ToBase64String(doubosstring, 0, doubosstring.Length);

                    Byte[] doubosstringo = encoding.GetBytes(PDFPath);
                    string cApdata1 = Convert.ToBase64String(doubosstringo, 0, doubosstringo.Length);
                    pc = new BJCAPdfSealLib.BJCAPdfSealClass();
                    //这里需要盖章的 章datas
                    RaiseLog(LogLevel.Debug, "盖章数据：" + s);
                    int j = pc.Pdf_PackLastSignPart(cApdata, cApdata1, s);
                    File.Delete(pdfPathNew);
                    if (j != 0)
                    {
                        RaiseLog(LogLevel.Error, "==================返回错误=====================" + j.ToString());
                        return false;
                    }

                }
                return true;
            }
            catch (Exception ex)
            {
                RaiseLog(LogLevel.Error, "异常：" + ex.ToString() + "record:" + ex.StackTrace);
                return false;
            }
            finally
            {
                if (pc != null)
                {
                    pc = null;
                }
            }

        }
        #endregion

        #region BJCA印章合并 ocx
        /// <summary>
        /// 通过C#调用BJCA印章合并 ocx
        /// </summary>
        /// <param name="PDFPath"></param>
        /// <param name="SingLst"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool PackPdfSealsViaAssembly(String PDFPath, List<String> SingLst)
        {
            // The existence check sits outside the try. The remaining work matches
            // PackPdfSealParts, except that BJCAPdfSealLib.BJCAPdfSealClass and its
            // Pdf_PackLastSignPart are found by name through reflection.
            if (!File.Exists(PDFPath))
            {
                RaiseLog(LogLevel.Error, "需要盖章的文件不存在");
                return false;
            }
            try
            {
                foreach (String s in SingLst)
                {
                    string strGuid = Guid.NewGuid().ToString();
                    string pdfPathNew = Path.GetDirectoryName(PDFPath) + @"\" + strGuid + ".pdf";
                    File.Copy(PDFPath, pdfPathNew, true);
                    System.Text.Encoding encoding = System.Text.Encoding.GetEncoding("gb2312");
                    Byte[] doubosstring = encoding.GetBytes(pdfPathNew);
                    string gbPdfPath = Convert.ToBase64String(doubosstring, 0, doubosstring.Length);

                    Byte[] doubosstringo = encoding.GetBytes(PDFPath);
                    string gbPdfPathOld = Convert.ToBase64String(doubosstringo, 0, doubosstringo.Length);
                    RaiseLog(LogLevel.Debug, "盖章数据：" + s);
                    // The assembly is loaded, the method looked up and a new instance created for
                    // every entry. A missing assembly, type or method raises an exception that the
                    // catch turns into false.
                    Type t = System.Reflection.Assembly.Load("BJCAPdfSealLib").GetType("BJCAPdfSealLib.BJCAPdfSealClass");

                    MethodInfo m = t.GetMethod("Pdf_PackLastSignPart");

                    object pdfSealer = Activator.CreateInstance(t);
                    // Arguments follow the order used in PackPdfSealParts: the copy's path, the
                    // original's path, then the signing data.
                    int i = (int)m.Invoke(pdfSealer, new object[] { gbPdfPath, gbPdfPathOld, s });
                    File.Delete(pdfPathNew);
                    if (Convert.ToInt32(i) != 0)
                    {
                        RaiseLog(LogLevel.Error, "==================返回错误=====================" + i.ToString());
                        return false;
                    }
                }



                return true;
            }
            catch (Exception ex)
            {
                RaiseLog(LogLevel.Error, "异常：" + ex.ToString() + "record:" + ex.StackTrace);
                return false;
            }
        }
        #endregion

        #region 调用外网接口
        /// <summary>
        /// 通过C#调用外网services
        /// </summary>
        /// <param name="PDFPath"></param>
        /// <param name="SingLst"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool MergeSealsWithFallback(String PDFPath, List<String> SingLst)
        {
            // Tries MergeSignatureFiles first and calls CheckPdfIntegrity with the same arguments
            // only when that returns false; the second call's result is then returned as is.
            bool ret = false;
            ret = MergeSignatureFiles(PDFPath, SingLst);
            if (!ret)
            {
                ret = CheckPdfIntegrity(PDFPath, SingLst);
                return ret;
            }
            return ret;
        }
        #endregion

        #region 组装XML
        /// <summary>
        /// 组装XML
        /// </summary>
        /// <param name="xd">文档</param>
        /// <param name="xn">节点</param>
        /// <param name="s">自定义节点名称</param>
        /// <param name="t">自定义节点值</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void AppendXmlElement(XmlDocument xd, XmlNode xn, String s, String t)
        {
            // Creates an element named s with no namespace and appends it as the last child of xn,
            // which must belong to xd for AppendChild to accept it. Setting InnerText escapes
            // characters such as < and &, so values are stored as text, not markup.
            XmlNode xNode = xd.CreateNode(XmlNodeType.Element, s, null);
            xNode.InnerText = t;
            xn.AppendChild(xNode);

        }
        #endregion
        #region 发起请求

        [MethodImpl(MethodImplOptions.NoInlining)]
        String PostXmlRequest(String XMLPosition, String url)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            // XMLPosition is sent as a UTF-8 text/xml POST body, and the whole response body is
            // read back as UTF-8.
            byte[] bs = System.Text.Encoding.GetEncoding("UTF-8").GetBytes(XMLPosition);

            request.Method = "POST";
            // ContentLength is the byte count after encoding, not the string length; "é" is one
            // character but two UTF-8 bytes.
            request.ContentLength = bs.Length;
            request.ContentType = "text/xml";
            // With AllowAutoRedirect on, at most one redirect is followed; a second redirect makes
            // GetResponse throw a WebException.
            request.MaximumAutomaticRedirections = 1;
            //url自动弹转
            request.AllowAutoRedirect = true;

            using (Stream reqStream = request.GetRequestStream())
            {
                reqStream.Write(bs, 0, bs.Length);
                reqStream.Close();
            }

            // GetResponse throws WebException for error status codes and network failures. Nothing
            // here catches it, so SendSignRequest's catch logs it and that call returns false.
            var response = (HttpWebResponse)request.GetResponse();

            StreamReader sr = new StreamReader(response.GetResponseStream(), System.Text.Encoding.UTF8);
            string retString = sr.ReadToEnd();
            sr.Close();
            response.Close();

            return retString;
        }

        #endregion
        #region 外网XML
        [MethodImpl(MethodImplOptions.NoInlining)]
        bool SendSignRequest(String PDFPath, List<String> SingLst)
        {
            // The service address comes from the appSettings key xtShijiUrl; an empty or missing
            // value ends with false before any file is touched.
            string Url = ConfigurationManager.AppSettings["xtShijiUrl"];
            if (string.IsNullOrEmpty(Url))
            {
                RaiseLog(LogLevel.Error, "外网客户端未配置印章服务地址");
                return false;
            }
            // The local named Path is in scope for the whole method body, so the class must be
            // written as System.IO.Path here; on the next line, Path is the folder string.
            String Path = System.IO.Path.GetDirectoryName(PDFPath);
            string pdfPathNew = Path + @"\" + Guid.NewGuid() + ".pdf";
            FileStream pdfStream = null;


            // The copy is made once, outside the try, so a copy failure reaches the caller. Every
            // entry below reads this unchanged copy rather than the original.
            File.Copy(PDFPath, pdfPathNew, true);
            try
            {

                foreach (String s in SingLst)
                {
                    // The entry is Base64-encoded from Encoding.Default bytes, so its byte form
                    // follows the platform's default encoding.
                    String xs = Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(s));
                    RaiseLog(LogLevel.Debug, "工具组装:" + pdfPathNew);
                    pdfStream = new FileStream(pdfPathNew, FileMode.Open);
                    byte[] fileConut = new byte[(int)pdfStream.Length];
                    pdfStream.Read(fileConut, 0, fileConut.Length);
                    pdfStream.Close();
                    String fileText = Convert.ToBase64String(fileConut);
                    //合并签章
                    XmlDocument xd = new XmlDocument();
                    //定义声明部分
                    XmlNode xn = xd.CreateXmlDeclaration("1.0", "UTF-8", "");
                    xd.AppendChild(xn);
                    XmlNode node = xd.CreateElement("request");
                    xd.AppendChild(node);
                    AppendXmlElement(xd, node, "action", "sign");
                    AppendXmlElement(xd, node, "file", fileText);
                    AppendXmlElement(xd, node, "data", xs);
                    String ret = xd.InnerXml;

                    String back = PostXmlRequest(ret, Url);
                    RaiseLog(LogLevel.Debug, "返回client的xml:" + back);
                    XmlDocument xml = new XmlDocument();
                    // With XmlResolver set to null, LoadXml resolves no external entities or DTDs
                    // named in the reply.
                    xml.XmlResolver = null;
                    xml.LoadXml(back);
                    XmlNode backData = xml.SelectSingleNode("response");
                    //请求状态
                    String code = backData.SelectSingleNode("code").InnerText;
                    String file = backData.SelectSingleNode("file").InnerText;
                    RaiseLog(LogLevel.Debug, "返回client:" + code);
                    // Only the exact text "0" counts as success. The decoded file then overwrites
                    // PDFPath and the method returns at once, so later entries are not sent.
                    if (code.CompareTo("0") == 0)
                    {
                        FileStream newfileStream = new FileStream(PDFPath, FileMode.Create);
                        Byte[] byteArray = Convert.FromBase64String(file);
                        newfileStream.Write(byteArray, 0, byteArray.Length);
                        newfileStream.Close();
                        return true;
                    }
                    else
                    {
                        // On any other code, the message is logged and the next entry is tried
                        // against the same unmodified copy.
                        String messege = backData.SelectSingleNode("message").InnerText;
                        RaiseLog(LogLevel.Error, "合并返回数据ERROR:" + messege);
                    }


                }

            }
            catch (Exception ex)
            {
                RaiseLog(LogLevel.Error, "合并返回数据ERROR:" + ex.Message);

            }
            finally
            {
                // The finally block closes the read stream if one was opened and deletes the copy
                // on every exit, including the early true return.
                if (pdfStream != null)
                {
                    pdfStream.Close();
                    pdfStream.Dispose();
                }
                File.Delete(pdfPathNew);
            }

            // Reached when the list is empty, every entry was refused, or an exception was caught.
            return false;
        }

        #endregion

    }
}
