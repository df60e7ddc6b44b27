/*
 * Bridges PDF signing and sealing between managed code and outside providers. MergeSignatureFile
 * reads the current output PDF through a temporary copy and sends it Base64-encoded, with the
 * flattened signature items, to an HTTP service through PostRequest. It then writes the returned
 * PDF back over the same path and reports failures through RaiseLog with a LogLevel. The nested
 * classes declare entry points of several native libraries, TZSigInfo pulls tagged fields out of a
 * text reply, and DllInvoke loads a library at run time and turns an export into a delegate such
 * as GTXD_MergeSeal_API.
 */
using System;
using System.Data;
using System.Xml.Serialization;
using log4net;
using System.Collections.Generic;

using System.Text;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Management;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using System.Web.Services;

namespace NorvoBex.WebControls {
    //PDF签章合并接口
    public partial class PDFSignCombiner {
        /// <summary>
        /// Passes the path as UTF-16 and gets a string back; the default marshaller copies the
        /// returned native string and then frees its buffer with CoTaskMemFree.
        /// </summary>
        private class NativeFileHash {
            [DllImport("MergeSignature.dll", EntryPoint = "Ep_GetFileHashOnServer", CharSet = CharSet.Unicode)]
            public static extern string Ep_GetFileHashOnServer(string psPDFFilePath);
        }

        /// <summary>
        /// Delegate shape for a two-string native merge export obtained through DllInvoke.Invoke;
        /// the native function's parameters and return type must match this exactly for the call to
        /// work.
        /// </summary>
        public delegate int GTXD_MergeSeal_API(string SourcePDF, string SignData);

        public delegate void loginDelegate(LogLevel loglevel, string info);

        /// <summary>
        /// Returns true only when the service answers with success "true" and the new PDF has been
        /// written to strSaveFile; a false answer or any exception returns false, and exceptions
        /// are logged first.
        /// </summary>
        private bool MergeSignatureFile(string strSaveFile, List<string> pTuples) {
            try {
                // A GUID name keeps the temporary copy from clashing with other files in the same
                // directory while it is read.
                string tmpFile = Guid.NewGuid().ToString();
                string tmpSaveFile = Path.GetDirectoryName(strSaveFile) + "\\" + tmpFile + ".pdf";
                if (File.Exists(strSaveFile)){
                    File.Copy(strSaveFile, tmpSaveFile);
                }
                FileStream objPDF = null;
                string pdfFileStreamBase64 = "";
                // The whole copy is read into one buffer sized from the stream length, so a file
                // larger than int range cannot be handled here.
                using (objPDF = new FileStream(tmpSaveFile, FileMode.Open)) {
                    byte[] fileByte = new byte[(int)objPDF.Length];
                    objPDF.Read(fileByte, 0, fileByte.Length);
                    pdfFileStreamBase64 = Convert.ToBase64String(fileByte);
                }
                // The temporary copy is removed right after reading; strSaveFile itself is left as
                // it was until a successful reply overwrites it.
                File.Delete(tmpSaveFile);
                List<string> tmpPList = new List<string>();
                // Each item may hold several values separated by '|'; they are flattened in order
                // and empty parts are dropped, so {"a|b", "|c"} becomes ["a","b","c"].
                foreach (string item in pTuples) {
                    string[] iteminfo = item.Split('|');
                    foreach (string part in iteminfo) {
                        if (!String.IsNullOrEmpty(part))
                            tmpPList.Add(part);
                    }
                }
                string postdatetime = Newtonsoft.Json.JsonConvert.SerializeObject(tmpPList);
                string url = "http://signservice.example/";
                // The Base64 alphabet has no quotes or backslashes, so the text can sit inside a
                // JSON string literal unescaped; requestDataJson is inserted as a raw JSON array,
                // not as a string.
                string postdata = "{\"pdfFileStreamBase64\":\"" + pdfFileStreamBase64 + "\",\"requestDataJson\":" + postdatetime + "}";
                Newtonsoft.Json.Linq.JObject o = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(PostRequest(url, postdata));
                // Compares the textual form of the success token; any other value leads to false
                // without touching the output file.
                if (o["success"].ToString() == "true") {
                    // The PDF comes back Base64-encoded under ret.pdfStreamBase64 and replaces
                    // strSaveFile completely through FileMode.Create.
                    MemoryStream ms = new MemoryStream(Convert.FromBase64String(o["ret"]["pdfStreamBase64"].ToString()));
                    FileStream s = new FileStream(strSaveFile, FileMode.Create, FileAccess.Write);
                    byte[] by = ms.ToArray();
                    s.Write(by, 0, by.Length);
                    s.Close();
                    return true;
                } else
                    return false;
            } catch (Exception ex) {
                // Both the message and the stack trace go to the error log, so the caller sees
                // only the false result.
                RaiseLog(LogLevel.Error, "从网络获取PDF出错：" + ex.ToString() + "\t\n  StackTrace:" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Copies the file into memory in 1024-byte chunks and decodes the whole content as UTF-8,
        /// so non-UTF-8 bytes become replacement characters in the returned text.
        /// </summary>
        private string ReadFileText(string strPDFFile) {
            string result = "";
            string path = strPDFFile;
            byte[] allByte = null;
            byte[] buffer = new byte[1024];

            using (MemoryStream ms = new MemoryStream()) {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read)) {
                    int len = 0;
                    while ((len = fs.Read(buffer, 0, buffer.Length)) > 0) {
                        ms.Write(buffer, 0, len);
                    }
                    allByte = ms.ToArray();
                }
            }
            if (allByte != null) {
                result = Encoding.UTF8.GetString(allByte);
            }
            string[] signArray = result.Split('\r');

            return result;
        }

        /// <summary>
        /// Sends postdatetime as a UTF-8 POST body and returns the response body as text, or an
        /// empty string when the response has no stream.
        /// </summary>
        private string PostRequest(string url, string postdatetime) {

            //创建一个HTTP请求  
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            //Post请求方式  
            request.Method = "POST";

            // With a null or empty payload no body is written and ContentLength is not set.
            if (!string.IsNullOrEmpty(postdatetime)) {
                Encoding encoding = new UTF8Encoding();
                byte[] buffer = System.Text.Encoding.UTF8.GetBytes(postdatetime);
                // ContentLength must be set before GetRequestStream and must equal the byte count,
                // not the character count, since UTF-8 can use several bytes per character.
                request.ContentLength = buffer.Length;
                using (Stream reqstream = request.GetRequestStream()) {
                    reqstream.Write(buffer, 0, buffer.Length);
                }
            }

            using (System.Net.HttpWebResponse Response = (System.Net.HttpWebResponse)request.GetResponse()) {
                var result = string.Empty;
                // Any status other than 200 is turned into an ApplicationException, which
                // MergeSignatureFile catches and logs.
                if (Response.StatusCode != System.Net.HttpStatusCode.OK) {
                    throw new ApplicationException(string.Format("请求PDF失败：{0}", Response.StatusCode));
                }
                using (System.IO.Stream s = Response.GetResponseStream()) {
                    if (s != null) {
                        using (System.IO.StreamReader readStream = new System.IO.StreamReader(s)) {
                            result = readStream.ReadToEnd();
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Severity passed to RaiseLog and to loginDelegate callbacks.
        /// </summary>
        public enum LogLevel {
            Info,
            Warn,
            Debug,
            Error
        }

        /// <summary>
        /// 调用PDF操作类
        /// </summary>
        public class PDFSerSign {
            //判断该PDF已经签章的数量
            [DllImport("PDFManage.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int GetSignCount(string FileName);
            //判断该PDF已经盖章的数量
            [DllImport("PDFManage.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int GetSealCount(string FileName);
            //判断章是否有效
            [DllImport("PDFManage.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int VerifySign(string FileName, int Index);
            //把签名合并到PDF
            [DllImport("PDFManage.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int AdobeMerge(string SourcePDF, string SignData);
            //合并为完整的PDF
            [DllImport("PDFManage.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int MergeFile(string SourcePDF, string OriginPDF);
            //把印章合并到PDF
            [DllImport("PDFManage.dll",CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int MergeSeal(string SourcePDF, string SignData);
            //计算PDF的哈希值
            [DllImport("PDFManage.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int FileHash(string SourcePDF, StringBuilder HashData);
            //根据文件名把印章合并到PDF
            [DllImport("PDFManage.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.StdCall)]
            public static extern int MergeSealByFileName(string SourcePDF, string FileName, string SealData);
        }

        /// <summary>
        /// With no CharSet or calling convention given, strings are marshalled as ANSI and the call
        /// uses the platform default; the bool result is read as a 4-byte Win32 BOOL.
        /// </summary>
        public class PDFSerSign_TZWY {
            [DllImport("MergeSignature.dll", EntryPoint = "MergeRealSignature")]
            public static extern bool MergeRealSignature(string fileName, string signInfo);
        }

        /// <summary>
        /// Same marshalling as PDFSerSign_TZWY, but bound to a separate library file with the same
        /// entry point name.
        /// </summary>
        public class PDFSerSign_AZT {
            [DllImport("MergeRealSignature.dll", EntryPoint = "MergeRealSignature")]
            public static extern bool MergeRealSignature(string fileName, string signInfo);
        }

        /// <summary>
        /// Same default ANSI string and BOOL result marshalling as the other single-function
        /// classes.
        /// </summary>
        public class PDFSerSign4FJ {
            [DllImport("pdfTookit.dll", EntryPoint = "InsertXMLFromFileToFile")]
            public static extern bool InsertXMLFromFileToFile(string inFile, string outFile, string strXML);
        }

        /// <summary>
        /// All four exports use Cdecl and ANSI strings, and each returns an unsigned status or
        /// count.
        /// </summary>
        public class EDCCom {
            [DllImport("EDCCom.dll", EntryPoint = "Com_EdcToCom", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint Com_EdcToCom(string strEdcPath, string strSummaryPath);

            [DllImport("EDCCom.dll", EntryPoint = "Com_PdfCom", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint Com_PdfCom(string strPdfPath, string strSummaryPath, string strNewEDCPath);

            [DllImport("EDCCom.dll", EntryPoint = "Com_EdcCom", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint Com_EdcCom(string strPdfPath, string strSummaryPath, string strNewEDCPath);

            [DllImport("EDCCom.dll", EntryPoint = "Com_GetSealCount", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
            public static extern uint Com_GetSealCount(string strEdcPath);
        }

        /// <summary>
        /// Holds the fields of a reply whose values sit between &lt;i:name&gt; and &lt;/i:name&gt;
        /// tags; each field starts as an empty string and can be changed through the Java-style
        /// setters.
        /// </summary>
        public class TZSigInfo {
            private string errcode;
            private string errmsg;
            private string uuid;
            private string hashhex;
            private string sighex;
            private string pdfbytes;

            /// <summary>
            /// For each tag the field takes the text between the first opening tag and the first
            /// closing tag; for "&lt;i:uuid&gt;ab&lt;/i:uuid&gt;", start is 0+8=8, end is 10, count
            /// is 2, so uuid becomes "ab".
            /// </summary>
            public TZSigInfo(string info) {
                this.errcode = "";
                this.errmsg = "";
                this.uuid = "";
                this.hashhex = "";
                this.sighex = "";
                this.pdfbytes = "";

                int start = 0;
                int end = 0;
                int count = 0;

                // An empty reply leaves every field as an empty string.
                if (info == "") {
                    return;
                }

                start = info.IndexOf("<i:errcode>") + "<i:errcode>".Length;
                end = info.IndexOf("</i:errcode>");
                count = end - start;
                if (start != -1 && end != -1) {
                    errcode = info.Substring(start, count);
                }

                start = info.IndexOf("<i:errmsg>") + "<i:errmsg>".Length;
                end = info.IndexOf("</i:errmsg>");
                count = end - start;
                if (start != -1 && end != -1) {
                    errmsg = info.Substring(start, count);
                }

                start = info.IndexOf("<i:uuid>") + "<i:uuid>".Length;
                end = info.IndexOf("</i:uuid>");
                count = end - start;
                if (start != -1 && end != -1) {
                    uuid = info.Substring(start, count);
                }

                start = info.IndexOf("<i:hashhex>") + "<i:hashhex>".Length;
                end = info.IndexOf("</i:hashhex>");
                count = end - start;
                if (start != -1 && end != -1) {
                    hashhex = info.Substring(start, count);
                }

                start = info.IndexOf("<i:sighex>") + "<i:sighex>".Length;
                end = info.IndexOf("</i:sighex>");
                count = end - start;
                if (start != -1 && end != -1) {
                    sighex = info.Substring(start, count);
                }

                start = info.IndexOf("<i:pdfbytes>") + "<i:pdfbytes>".Length;
                end = info.IndexOf("</i:pdfbytes>");
                count = end - start;
                if (start != -1 && end != -1) {
                    pdfbytes = info.Substring(start, count);
                }
            }

            public string getErrcode() {
                return errcode;
            }

            public void setErrcode(String errcode) {
                this.errcode = errcode;
            }

            public string getErrmsg() {
                return errmsg;
            }

            public void setErrmsg(String errmsg) {
                this.errmsg = errmsg;
            }

            public string getUuid() {
                return uuid;
            }

            public void setUuid(String uuid) {
                this.uuid = uuid;
            }

            public string getHashhex() {
                return hashhex;
            }

            public void setHashhex(String hashhex) {
                this.hashhex = hashhex;
            }

            public string getSighex() {
                return sighex;
            }

            public void setSighex(String sighex) {
                this.sighex = sighex;
            }

            public string getPdfbytes() {
                return pdfbytes;
            }

            public void setPdfbytes(String pdfbytes) {
                this.pdfbytes = pdfbytes;
            }
        }

        /// <summary>
        /// Loads a native library at run time and hands out delegates for its exports by name,
        /// which allows calling a DLL whose path is known only at run time.
        /// </summary>
        public class DllInvoke {
            #region 定义外部方法库函数

            [DllImport("Kernel32.dll")]
            private static extern IntPtr LoadLibrary(string path);
            [DllImport("Kernel32.dll")]
            private static extern IntPtr GetProcAddress(IntPtr lib, string funcName);
            [DllImport("Kernel32.dll")]
            private static extern bool FreeLibrary(IntPtr lib);

            #endregion

            #region 属性、构造函数、析构函数

            /// <summary>
            /// Module handle from LoadLibrary; IntPtr.Zero means the load failed, and it is
            /// released only by the finalizer.
            /// </summary>
            private IntPtr hLib;
            //如果调用的dll加载成功则为1，否则为0
            public int flag;

            /// <summary>
            /// Loading failures do not throw; callers have to check flag before calling Invoke.
            /// </summary>
            public DllInvoke(string DLLPath) {
                // constructor
                this.hLib = LoadLibrary(DLLPath);
                if (this.hLib == IntPtr.Zero) {
                    this.flag = 0;
                } else {
                    this.flag = 1;
                }
            }
            /// <summary>
            /// The library is freed only when the object is finalized, so a reference must be kept
            /// for as long as any delegate from Invoke is still used.
            /// </summary>
            ~DllInvoke() {
                // destructor
                if (this.hLib != IntPtr.Zero) {
                    FreeLibrary(this.hLib);
                    this.hLib = IntPtr.Zero;
                }
            }

            #endregion

            /// <summary>
            /// Returns null when the export is not found; otherwise t must be a non-generic
            /// delegate type whose signature matches the export, such as GTXD_MergeSeal_API.
            /// </summary>
            public Delegate Invoke(string APIName, Type t) {
                IntPtr api = GetProcAddress(this.hLib, APIName);
                if (api == IntPtr.Zero) {
                    return null;
                }
                return Marshal.GetDelegateForFunctionPointer(api, t);
            }
        }
    }
}
