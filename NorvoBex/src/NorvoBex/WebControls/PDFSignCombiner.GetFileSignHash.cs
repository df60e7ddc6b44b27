/*
 * Produces a signing digest for a PDF file, writes seals into signed PDFs, and applies a seal
 * template through a timestamp service client, choosing the method for each task by a PDF type
 * code. GetFileSignHash, CombineComment and WebPDFSign each compare the type string against fixed
 * lists and hand the path to one of several hashing or signing routines. These routines include
 * native calls, reflection over assemblies loaded by name, a web service and the .NET SHA-1
 * provider. Every public method logs its start, logs any exception and rethrows it, and rejects an
 * unrecognised type with an exception.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using System.IO;
using EpSignature.epsignature.utils;
using System.Security.Cryptography;
using System.Web;
using NorvoBex.TZWY_WebReference;
using System.Data;
namespace NorvoBex.WebControls
{
    public partial class PDFSignCombiner
    {
        #region public methods
        /// <summary>
        /// 生成摘要
        /// </summary>
        /// <param name="PDFType">PDF类型</param>
        /// <param name="filePath">文件路径</param>
        /// <returns>摘要</returns>
        public string GetFileSignHash(string PDFType, string filePath)
        {
            try
            {
                // The else-if chain is tested top to bottom, so when a type code appears in more
                // than one list, the first list that contains it decides which digest is produced.
                RaiseLog(LogLevel.Info, "开始生成签章hash:" + PDFType + "," + filePath);
                if (PDFType == "boccs" ||
                    PDFType == "bocha" ||
                    PDFType == "bocmt" ||
                    PDFType == "boctm" ||
                    PDFType == "boctw")
                {
                    // This group takes the digest from ComputeServerHash, and its string is
                    // returned unchanged.
                    return ComputeServerHash(filePath);
                }
                else if (PDFType == "bocpa" ||
                    PDFType == "bockv" ||
                    PDFType == "boccv" ||
                    PDFType == "bochv" ||
                    PDFType == "bocmtv" ||
                    PDFType == "bocov" ||
                    PDFType == "bodov" ||
                    PDFType == "bocda")
                {
                    // This group returns the same literal string for every file, without opening
                    // or reading it.
                    return "naive.base64.data";
                }
                else if (PDFType == "bocsc" ||
                 PDFType == "bocdr" ||
                    PDFType == "bodrs" ||
                    PDFType == "bocua" ||
                 PDFType == "bocol" ||
                 PDFType == "bodov" ||
                 PDFType == "bocda" ||
                    PDFType == "server")
                {
                    // The native command writes ASCII text into this 128-byte buffer and returns
                    // the number of bytes used. Only that prefix is decoded, so a returned size
                    // that is negative or larger than 128 would make GetString throw.
                    byte[] recordData = new byte[128];
                    var size = InternalCmd(500009, 0, "[filename]" + filePath, "", recordData);
                    return ((new ASCIIEncoding()).GetString(recordData, 0, size)); ;
                }
                else if (PDFType == "bochamt")
                {
                    // These types get an empty digest and never touch the file.
                    return "";
                }
                else if (PDFType == "bosir" || PDFType == "bosirv")
                {
                    // The builder starts holding "&" with capacity 40 and is passed to FileHash to
                    // be filled. The builder's full content is then returned.
                    StringBuilder sb = new StringBuilder("&", 40);
                    PDFSignCombiner.PDFSerSign.FileHash(filePath, sb);
                    return sb.ToString(0, sb.Length);
                }
                else if (PDFType == "bocnw")
                {
                    // The file is opened read-only and the stream is disposed when the block ends,
                    // even when the return happens inside it.
                    using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        var hashValue = new SHA1CryptoServiceProvider();
                        string d = Convert.ToBase64String(hashValue.ComputeHash(fs));
                        // The result has the form base64(SHA-1) & file name & byte length. A
                        // 20-byte SHA-1 encodes to 28 base64 characters, so a 1024-byte a.pdf
                        // gives a 28-character hash followed by "&a.pdf&1024". fs.Length is the
                        // file size, not the read position, so it is still correct after
                        // ComputeHash has consumed the stream.
                        return d + "&" + Path.GetFileName(filePath) + "&" + fs.Length.ToString();

                    }
                }
                else if (PDFType == "bocqk")
                {
                    if (System.Web.HttpContext.Current != null)
                    {
                        string baseDir = System.Web.HttpContext.Current.Server.MapPath(".");
                    }
                    else
                    {
                        string path = System.Windows.Forms.Application.StartupPath;
                    }
                    // The security assembly is loaded by name and its type is created late-bound.
                    // createEmptyEnvelope is called on the same instance before parseEnvelope gets
                    // the file path, and the parse result's ToString() is the digest.
                    Assembly asm = Assembly.Load("AXSecurityLib");
                    Type myType = asm.GetType("AXSecurityLib.TCBcs");
                    object myinstance = Activator.CreateInstance(myType);
                    myType.GetMethod("createEmptyEnvelope").Invoke(myinstance, null);
                    MethodInfo myMethod = myType.GetMethod("parseEnvelope");
                    object[] args = { filePath };
                    return myMethod.Invoke(myinstance, args).ToString();
                }
                else if (PDFType == "boccs" ||
                    PDFType == "bocvs" ||
                    PDFType == "boccv" ||
                    PDFType == "bockv" ||
                    PDFType == "bocov" ||
                    PDFType == "bocma" ||
                    PDFType == "bocda")
                {
                    StringBuilder sb = new StringBuilder();
                    if (System.Web.HttpContext.Current != null)
                    {
                        string baseDir = System.Web.HttpContext.Current.Server.MapPath(".");
                    }
                    else
                    {
                        string path = System.Windows.Forms.Application.StartupPath;
                    }
                    object ESBase = null;
                    object doce = null;
                    // msPdf receives the PDF output that OpenFile produces for filePath. After
                    // SetDOCO and PrepareBeforeHash, that output is copied over the original file,
                    // and the digests are read from the same DOCOImpl instance.
                    MemoryStream msPdf = new MemoryStream();

                    Assembly asm = Assembly.Load("AlvorioInterop");
                    ESBase = asm.GetType("Itrus.PdfObject.PDFFactory").GetMethod("OpenFile", new Type[] { typeof(string), typeof(byte[]), typeof(bool), typeof(Stream), typeof(bool) })
                        .Invoke(null, new object[] { filePath, null, false, msPdf, true });
                    doce = asm.CreateInstance("AlvorioInterop.DOCOImpl");
                    try
                    {
                        ESBase.GetType().GetMethod("SetDOCO").Invoke(ESBase, new object[] { doce });
                        ESBase.GetType().GetMethod("PrepareBeforeHash").Invoke(ESBase, null);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                    finally
                    {
                        // The document object is closed whether or not the preparation succeeds.
                        // This happens before msPdf is read, so the copied bytes reflect the
                        // finished output.
                        if (ESBase != null)
                        {
                            ESBase.GetType().GetMethod("Close").Invoke(ESBase, null);
                        }
                    }
                    // FileMode.Create truncates the input file and replaces it with the prepared
                    // bytes, so this branch changes the file on disk as well as returning a
                    // digest. If msPdf is empty, the file ends up empty.
                    FileStream fs = new FileStream(filePath, FileMode.Create, FileAccess.Write);
                    byte[] msPdfbuf = msPdf.ToArray();
                    fs.Write(msPdfbuf, 0, msPdfbuf.Length);
                    fs.Close();

                    // GetDocDigests is read from doce only after the rewritten file has been
                    // saved.
                    return doce.GetType().GetMethod("GetDocDigests").Invoke(doce, null).ToString();

                }
                else if (PDFType == "badur")
                {
                    try
                    {
                        // The digest comes straight from the native server-side hash function.
                        return PDFSignCombiner.NativeFileHash.Ep_GetFileHashOnServer(filePath);
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }

                }


                else if (PDFType == "bocga")
                {
                    try
                    {
                        // GTXD_FileHash fills this 60-character builder with the file hash text.
                        // sb is never null here, so hashText is always the builder's content.
                        StringBuilder sb = new StringBuilder("", 60);
                        GTXD_FileHash(filePath, sb);
                        string separator = "&";
                        string hashText = sb == null ? null : sb.ToString();
                        // The hash is framed as "&" + hash + "1.1.2" and placed after a fixed
                        // SealInfo XML prefix, with a trailing "&". A hash H therefore yields
                        // "<SealInfo>…</SealInfo>&H1.1.2&".
                        string content = separator + hashText + "1.1.2";
                        return "<SealInfo><Package SealSN=\"SEAL_SN_PLACEHOLDER\" Type=\"PKCS\"/> <Stamp><Mode>1</Mode><Side>1</Side></Stamp></SealInfo>" + content + "&";
                    }
                    catch
                    {
                        RaiseLog(LogLevel.Error, "冠捷（攀途）生成摘要失败");
                        return "";
                    }
                }
                else if ( PDFType == "bocwn")
                {
                    try
                    {
                        TZWY_WebReference.TZGMBatchSign sh = new TZWY_WebReference.TZGMBatchSign();
                        // The file bytes from TZRead are sent to the web service, and the reply
                        // string is both the status carrier and the digest.
                        byte[] docs = TZRead(filePath);
                        string strHash = sh.GetDifferenceFileHash(docs);
                        TZSigInfo pTZSigInfo = new TZSigInfo(strHash);
                        // Success needs the error code to equal "true" after lower-casing. Any
                        // other value logs the message and returns an empty digest, while success
                        // returns the raw service reply.
                        if (pTZSigInfo.getErrcode().ToLower().CompareTo("true") != 0)
                        {
                            RaiseLog(LogLevel.Error, "调用卧牛摘要函数manager:" + pTZSigInfo.getErrmsg());
                            return "";
                        }
                        else
                        {
                            return strHash;
                        }
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else if (PDFType == "bocma")
                {
                    if (System.Web.HttpContext.Current != null)
                    {
                        string baseDir = System.Web.HttpContext.Current.Server.MapPath(".");
                    }
                    else
                    {
                        string path = System.Windows.Forms.Application.StartupPath;
                    }
                    Assembly asm = Assembly.Load("AXSecurityLib");
                    object myinstance = Activator.CreateInstance(asm.GetType("AXSecurityLib.TCBcs"));
                    // This does the same envelope sequence as the reflection branch above,
                    // createEmptyEnvelope first and then parseEnvelope with the path, but calls
                    // through InvokeMember.
                    myinstance.GetType().InvokeMember("createEmptyEnvelope", BindingFlags.InvokeMethod, null, myinstance, null);
                    return myinstance.GetType().InvokeMember("parseEnvelope", BindingFlags.InvokeMethod, null, myinstance, new object[] { filePath }).ToString();
                }
                else if (PDFType == "tzwn")
                {
                    return "";
                }
                else if (PDFType == "qarnc" ||
                    PDFType == "qarnh" ||
                    PDFType == "qarnch" ||
                    PDFType == "hbrcuna")
                {
                    byte[] docs = null;
                    using (System.IO.FileStream f = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                    {
                        // The buffer is sized to the file length so that the whole file is read
                        // into memory before it is digested.
                        docs = new byte[f.Length];
                        f.Read(docs, 0, docs.Length);
                    }
                    // degist4PDFSign receives the file bytes and the algorithm name "bx.SHA1". Its
                    // byte result is turned into text with Encoding.Default, which is the system
                    // ANSI code page on .NET Framework.
                    return System.Text.Encoding.Default.GetString(EpSignature.epsignature.utils.PDFMergeUtil.degist4PDFSign(docs, "bx.SHA1"));
                }
                else
                {
                    // An unknown type is logged here, then logged again by the outer catch before
                    // the exception reaches the caller.
                    RaiseLog(LogLevel.Error, "生成摘要失败:" + PDFType + "类型错误");
                    throw new Exception("生成摘要失败:" + PDFType + "类型错误");
                }
            }
            catch (Exception e)
            {
                RaiseLog(LogLevel.Error, "生成摘要失败:" + PDFType + "," + e.ToString());
                throw e;
            }
        }
        /// <summary>
        /// 合并PDF骑缝章
        /// </summary>
        /// <param name="PDFType">PDF类型</param>
        /// <param name="PDFPath">PDF路径</param>
        /// <param name="SingLst">签名对象</param>
        /// <returns>是否成功</returns>
        public bool CombineComment(string PDFType, string PDFPath, List<string> SingLst)
        {
            try
            {
                // SingLst.Count is read for the log line, so a null list fails at this point and
                // is reported through the catch below.
                RaiseLog(LogLevel.Info, "CombineComment开始写骑缝信息:" + PDFType + "," + PDFPath + "," + SingLst.Count.ToString());
                // Only these six types support writing the seal across the PDF pages, and
                // InitializeAndAddFiles does the work for all of them.
                if (PDFType == "bocpa" ||
                    PDFType == "boccs" ||
                    PDFType == "bocvs" ||
                    PDFType == "bocmtv" ||
                    PDFType == "bocma" ||
                    PDFType == "bocda")
                {
                    return InitializeAndAddFiles(PDFPath, SingLst);
                }
                else
                {
                    RaiseLog(LogLevel.Error, "CombineComment生成摘要失败:" + PDFType + "类型错误");
                    throw new Exception("生成摘要失败:" + PDFType + "类型错误");
                }
            }
            catch (Exception e)
            {
                RaiseLog(LogLevel.Error, "CombineComment生成摘要失败:" + PDFType + "," + e.ToString());
                throw e;
            }
        }
        /// <summary>
        /// 合并PDF
        /// </summary>
        /// <param name="PDFType">PDF类型</param>
        /// <param name="PDFPath">PDF路径</param>
        /// <param name="SingLst">签名对象</param>
        /// <returns>是否成功</returns>
        public bool WebPDFSign(string PDFType, string PDFPath, List<string> SingLst)
        {
            try
            {
                RaiseLog(LogLevel.Info, "开始写pdf文内信息:" + PDFType + "," + PDFPath);
                // Each type code maps to exactly one seal-writing routine, and all of them receive
                // the same path and seal list. Types not listed are rejected after being logged.
                if (PDFType == "bocpa" ||
                    PDFType == "boccs")
                {
                    return SignPdfWithSeals(PDFPath, SingLst);
                }
                else if (PDFType == "bocol")
                {
                    return SealPdfDocument(PDFPath, SingLst);
                }
                else if (PDFType == "bocha" ||
                    PDFType == "boctm" ||
                    PDFType == "boctw" ||
                    PDFType == "bocma")
                {
                    return ApplyEncodedSeals(PDFPath, SingLst);
                }
                else if (PDFType == "bocnw")
                {
                    return SignPdfOnServer(PDFPath, SingLst);
                }
                else if (PDFType == "bockv")
                {
                    return SignPdfWithJsonResult(PDFPath, SingLst);
                }
                else if (PDFType == "bocga")
                {
                    return SignPdfWithCertificate(PDFPath, SingLst);
                }
                else
                {
                    RaiseLog(LogLevel.Error, "生成摘要失败:" + PDFType + "类型错误");
                    throw new Exception("生成摘要失败:" + PDFType + "类型错误");
                }
            }
            catch (Exception e)
            {
                RaiseLog(LogLevel.Error, "生成摘要失败:" + PDFType + "," + e.ToString() + ",trace" + e.StackTrace);
                throw e;
            }
        }
        #endregion
        #region private methods
        private bool VerifySignatureList(string pdfPath, List<string> signList)
        {
            object client = null;
            try
            {
                String curDirPath = "";
                // The base directory is the web application's current directory when an HTTP
                // request is active, and otherwise the desktop application's startup folder.
                if (System.Web.HttpContext.Current != null)
                {
                    curDirPath = System.Web.HttpContext.Current.Server.MapPath(".");
                }
                else
                {
                    curDirPath = System.Windows.Forms.Application.StartupPath;
                }
                // UserInfo.ini must exist in that directory before any client is created. Without
                // it, the method logs an error and returns false.
                if (File.Exists(curDirPath + "\\UserInfo.ini"))
                {
                    // The timestamp client is created by a static factory found through reflection
                    // and bound to pdfPath. This happens before the file's existence is checked.
                    client = Assembly.Load("SealServiceClientLib").GetType("TimeStamp.PDFTimestampClient").
                           GetMethod("InitPDFTimestampService").Invoke(null, new object[] { pdfPath });
                    RaiseLog(LogLevel.Info, "InitPDFTimestampService pdf路径:" + pdfPath);
                    if (File.Exists(pdfPath))
                    {
                        string content = "";
                        // Every seal entry is followed by "&", so ["a","b"] becomes "a&b&" and an
                        // empty list sends an empty string.
                        foreach (string item in signList)
                        {
                            RaiseLog(LogLevel.Debug, "加印内容:" + item);
                            content = content + item + "&";
                        }
                        // The late-bound call returns a boxed bool that is unboxed directly, and
                        // that value is the method's result.
                        bool result = (bool)client.GetType().GetMethod("ComSignToPDFByteForTemplate")
                                  .Invoke(client, new object[] { content });
                        RaiseLog(LogLevel.Debug, "加印结果:" + result.ToString());
                        return result;
                    }
                    else
                    {
                        RaiseLog(LogLevel.Error, "加印失败,pdf文件不存在");
                        return false;
                    }
                }
                else
                {
                    RaiseLog(LogLevel.Error, "加印失败,\\UserInfo.ini");
                    return false;
                }
            }
            catch (Exception ex)
            {
                RaiseLog(LogLevel.Error, string.Concat("加印失败(WebPDFSignTimeout)", ex.ToString(), ",trace:", ex.StackTrace));
                throw ex;
            }
            finally
            {
                // The client is closed on every exit once it exists, including the false return
                // and the exception path.
                if (client != null)
                {
                    client.GetType().GetMethod("Close").Invoke(client, null);
                }
            }
        }
        #endregion
    }
}
