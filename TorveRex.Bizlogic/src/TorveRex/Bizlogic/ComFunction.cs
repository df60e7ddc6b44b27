using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Web.Services.Description;
using System.Windows.Forms;

namespace TorveRex.Bizlogic
{
    /// <summary>
    /// The library's shared helpers (written for the build: the first commit calls
    /// TorveRex.Bizlogic.ComFunction from FileViewHistory, PDFShowHelper, OptimizationHelper,
    /// FileOpi, SystemInfo, DownLoadFile … but holds no copy). Only the members those callers use,
    /// with the behaviour their calls and comments imply; the hashes hand on to NorvoBex.ComFunction.
    /// </summary>
    public static partial class ComFunction
    {
        /// <summary>Whether Word files can be turned into PDF here; the main program sets it after its check.</summary>
        public static bool CanWord2PDF { get; set; }

        [DllImport("wininet.dll")]
        public static extern bool InternetGetConnectedState(ref int dwFlag, int dwReserved);

        /// <summary>Whether the machine reports a connection (false where the system call is missing).</summary>
        public static bool IsNetConnect()
        {
            try
            {
                int connectionFlags = 0;
                return InternetGetConnectedState(ref connectionFlags, 0);
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// The standard time: the Date header of the time server named by the setting
        /// StandardTimeUrl, waiting at most <paramref name="timeoutSeconds"/> seconds. Throws when
        /// no server is set or none answers (callers then take the local time).
        /// </summary>
        public static DateTime DataStandardTime(int timeoutSeconds)
        {
            string url = ConfigurationManager.AppSettings["StandardTimeUrl"];
            if (string.IsNullOrEmpty(url))
                throw new InvalidOperationException("no time server set (StandardTimeUrl)");
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "HEAD";
            req.Timeout = timeoutSeconds * 1000;
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
                return DateTime.Parse(resp.Headers["Date"], CultureInfo.InvariantCulture).ToLocalTime();
        }

        /// <summary>Waits <paramref name="milliseconds"/> ms while the window messages keep being handled.</summary>
        public static void Delay(int milliseconds)
        {
            DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(1);
            }
        }

        public static string EncodeBase64(string text)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(text ?? ""));
        }

        public static string DecodeBase64(string base64)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(base64 ?? ""));
        }

        /// <summary>
        /// Makes a Base64 text usable as an INI entry name: "=" (which ends the name) becomes "#3D#",
        /// "[" "]" and ";" likewise; RevertFormatIniStr undoes it.
        /// </summary>
        public static string GetFormatIniStr(string text)
        {
            return (text ?? "").Replace("=", "#3D#").Replace("[", "#5B#").Replace("]", "#5D#").Replace(";", "#3B#");
        }

        public static string RevertFormatIniStr(string text)
        {
            return (text ?? "").Replace("#3D#", "=").Replace("#5B#", "[").Replace("#5D#", "]").Replace("#3B#", ";");
        }

        public static byte[] ConvertFileToByte(string fileName)
        {
            return File.ReadAllBytes(fileName);
        }

        /// <summary>Writes the whole stream (from its start) to the file, then closes the stream.</summary>
        public static void FileStreamToFile(Stream stream, string fileName)
        {
            try
            {
                stream.Seek(0, SeekOrigin.Begin);
                using (FileStream fs = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                    stream.CopyTo(fs);
            }
            finally
            {
                stream.Close();
            }
        }

        /// <summary>The page count of a PDF file.</summary>
        public static int GetPDFPages(string pdfPath)
        {
            iTextSharp.text.pdf.PdfReader reader = new iTextSharp.text.pdf.PdfReader(pdfPath);
            try
            {
                return reader.NumberOfPages;
            }
            finally
            {
                reader.Close();
            }
        }

        /// <summary>The parts of <paramref name="text"/> between the separators, empty parts left out.</summary>
        public static List<string> GetSplitList(string text, char separator)
        {
            return (text ?? "").Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        /// <summary>
        /// "key:value" pairs separated by "," or ";" (e.g. H5CommonSetButton "6-10:0,11:1") as a map;
        /// a pair without ":" maps to "".
        /// </summary>
        public static Dictionary<string, string> GetMapVal(string text)
        {
            Dictionary<string, string> map = new Dictionary<string, string>();
            foreach (string pair in (text ?? "").Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int at = pair.IndexOf(':');
                string key = (at < 0 ? pair : pair.Substring(0, at)).Trim();
                if (key.Length == 0) continue;
                map[key] = at < 0 ? "" : pair.Substring(at + 1).Trim();
            }
            return map;
        }

        /// <summary>A name usable as a file name: characters a file name may not hold become "_", cut to <paramref name="maxLength"/>.</summary>
        public static string ReplaceAndSubFileName(string name, int maxLength)
        {
            StringBuilder sb = new StringBuilder();
            char[] invalid = Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            foreach (char c in (name ?? "").Trim())
                sb.Append(invalid.Contains(c) ? '_' : c);
            string result = sb.ToString();
            return result.Length > maxLength ? result.Substring(0, maxLength) : result;
        }

        /// <summary>Escapes a file name or path for an XML attribute or element (&amp; &lt; &gt; ' ").</summary>
        public static string ReplaceZhunYiFileName(string name)
        {
            return (name ?? "").Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("'", "&apos;").Replace("\"", "&quot;");
        }

        /// <summary>Deletes a folder with everything under it; a missing folder is no error.</summary>
        public static void DeleteFolder(string path)
        {
            if (Directory.Exists(path))
                Directory.Delete(path, true);
        }

        /// <summary>Starts a program with arguments; <paramref name="useShell"/> lets the shell find it (as for "Explorer").</summary>
        public static void CallAppExRun(string fileName, string arguments, bool useShell)
        {
            ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
            info.UseShellExecute = useShell;
            Process.Start(info);
        }

        /// <summary>
        /// The rows of a view in the order of their hidden numeric key "Ord" + <paramref name="column"/>
        /// (PBBF fills OrdXH from XH, "1.2.3" as 1.23, unnumbered rows last), then of the column's
        /// text; the view's filter is kept.
        /// </summary>
        public static DataView TransformationDV(DataView dv, string column)
        {
            DataView ordered = new DataView(dv.Table);
            ordered.RowFilter = dv.RowFilter;
            ordered.Sort = (dv.Table.Columns.Contains("Ord" + column) ? "Ord" + column + " ASC, " : "") + column + " ASC";
            return ordered;
        }

        /// <summary>
        /// The same order for the review method read from the file's XML (PBBF.GetPBBFTable); its
        /// one caller shows no difference from TransformationDV.
        /// </summary>
        public static DataView TransformationDV2(DataView dv, string column)
        {
            return TransformationDV(dv, column);
        }

        /// <summary>Starts the browser engine of the viewer once per process.</summary>
        public static void InitializeCef()
        {
            if (!CefSharp.Cef.IsInitialized)
                CefSharp.Cef.Initialize(new CefSharp.CefSettings());
        }

        public static string GetMD5(string data)
        {
            return NorvoBex.ComFunction.GetMD5(data);
        }

        public static string HashFile(string fileName, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode mode)
        {
            return NorvoBex.ComFunction.HashFile(fileName, mode);
        }
        /// <summary>
        /// The items joined with <paramref name="separator"/> (FileViewZBInfor shows a tender's lots
        /// as "1标段、2标段"). Both callers pass false for the last flag and no caller shows what true
        /// would change, so it changes nothing here.
        /// </summary>
        public static string ConvertArrayToString(string[] items, string separator, bool flag)
        {
            return string.Join(separator, items ?? new string[0]);
        }

        /// <summary>
        /// Calls a method of a SOAP web service whose WSDL is at <paramref name="url"/> (url + "?WSDL"
        /// unless it ends in "wsdl"), through a client proxy built from the WSDL at run time; the
        /// proxy class is the first generated class whose name holds <paramref name="className"/>.
        /// </summary>
        public static object InvokeWebService(string url, string className, string methodName, object[] args)
        {
            object service;
            MethodInfo method = BeginInvokeWebService(url, className, methodName, out service);
            return method.Invoke(service, args);
        }

        /// <summary>
        /// Builds the client proxy of InvokeWebService once and hands back the service object and the
        /// method, so that a caller calls it many times (FileViewHelper downloads a file in blocks);
        /// null when the proxy does not compile or has no such method.
        /// </summary>
        public static MethodInfo BeginInvokeWebService(string url, string className, string methodName, out object WebService)
        {
            WebService = null;
            ServicePointManager.Expect100Continue = false;
            string wsdl = url.ToLower().EndsWith("wsdl") ? url : url + "?WSDL";
            ServiceDescription description;
            using (WebClient web = new WebClient())
            using (Stream stream = web.OpenRead(wsdl))
                description = ServiceDescription.Read(stream);
            ServiceDescriptionImporter importer = new ServiceDescriptionImporter();
            importer.ProtocolName = "Soap";
            importer.Style = ServiceDescriptionImportStyle.Client;
            importer.CodeGenerationOptions = System.Xml.Serialization.CodeGenerationOptions.GenerateProperties;
            importer.AddServiceDescription(description, null, null);
            CodeNamespace space = new CodeNamespace();
            CodeCompileUnit unit = new CodeCompileUnit();
            unit.Namespaces.Add(space);
            importer.Import(space, unit);
            CompilerParameters para = new CompilerParameters();
            para.GenerateExecutable = false;
            para.GenerateInMemory = true;
            para.ReferencedAssemblies.Add("System.dll");
            para.ReferencedAssemblies.Add("System.Xml.dll");
            para.ReferencedAssemblies.Add("System.Web.Services.dll");
            para.ReferencedAssemblies.Add("System.Data.dll");
            CompilerResults results = CodeDomProvider.CreateProvider("CSharp").CompileAssemblyFromDom(para, unit);
            if (results.Errors.HasErrors)
                return null;
            Type type = results.CompiledAssembly.GetTypes().FirstOrDefault(t => t.Name.ToLower().Contains(className.ToLower()));
            if (type == null)
                return null;
            MethodInfo method = type.GetMethod(methodName);
            if (method == null)
                return null;
            WebService = Activator.CreateInstance(type);
            return method;
        }
    }
}
