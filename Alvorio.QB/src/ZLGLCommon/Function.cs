/*
 * Gathers independent client-side helpers for single-instance checks, image decoding, hashing,
 * timing, encrypted request values, file download and cleanup, token creation and dynamic SOAP
 * calls. Most methods keep no state between calls. The exception is the static freq field:
 * GetStartTick fills it and GetSpanSecond divides by it, so a start tick must be taken before any
 * span is measured. SaveFileFromUrl passes its open response to SaveBinaryFile for the actual
 * copy. InvokeWebService downloads, compiles and calls a proxy in one pass on every call.
 */
using System;
using System.Linq;
using System.Text;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Web.Services.Protocols;
using System.Web.Services.Description;
using System.Xml.Serialization;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Windows.Forms;
using Alvorio.ZTBIntelligentEvaluation.Common;
using System.Web;
using NorvoBex;
using Newtonsoft.Json;
using System.Drawing;
using System.Drawing.Imaging;
using Alvorio.QB.QingBiaoCommon;
using Newtonsoft.Json.Converters;
using AlvorioServiceSecurity.Auth;
using AlvorioServiceSecurity.Util;
using System.Xml;

namespace Alvorio.QB.ZLGLCommon
{
    public class Function
    {
        private const string AppKey = "<APP_KEY>";
        private const string AppSecret = "<APP_SECRET>";

        /// <summary>
        /// Win32 import used by ExistRunningInstance to bring the already running instance's window
        /// to the front.
        /// </summary>
        [DllImport("User32.dll", SetLastError = true)]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMachineKey()
        {
            try
            {
                // The iteration count is read from the "salt" section of Str.ini, resolved against
                // the current working directory rather than the executable folder. CAInit receives
                // that count before the key is requested.
                AlvoRioCA.CAInit(Convert.ToInt32(ini.ProfileReadValue("salt", "iterations", Path.GetFullPath("Str.ini"))));
                return AlvoRioCA.GetCurrentMachineKey2();
            }
            catch (Exception ee)
            {
                // Any failure, from a missing or non-numeric ini value or from either CA call, is
                // logged with its stack trace and replaced by a fixed key, so callers always get a
                // non-empty string.
                Log.Write2LogFiles("生成密匙时发生错误：" + ee.Message + System.Environment.NewLine + ee.StackTrace);
                return "SD456%%44g";
            }

        }

        /// <summary>
        /// 判断客户端是否已经启动
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool ExistRunningInstance()
        {
            // Other instances are found by process name only, so any process with the same
            // executable name counts as a running client.
            Process currentProcess = Process.GetCurrentProcess();

            //得到已经运行的同名进程数组
            Process[] processesByName = Process.GetProcessesByName(
              currentProcess.ProcessName);

            //如果有进程在运行，则切换到窗口并弹出提示框 
            foreach (Process process in processesByName)
            {
                // The current process also appears in the list and is skipped. The first other
                // match triggers the message, the window switch and a true result.
                if (process.Id != currentProcess.Id)
                {
                    MessageBox.Show("已打开一个登录界面！");
                    SetForegroundWindow(process.MainWindowHandle);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 二进制转图片
        /// </summary>
        /// <param name="byteArrayIn"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public System.Drawing.Image BytesToImage(byte[] byteArrayIn)
        {
            // Null or zero-length input yields null instead of an exception; Image.FromStream
            // would reject an empty stream.
            if (byteArrayIn == null || byteArrayIn.Count() == 0)
            {
                return null;
            }
            System.IO.MemoryStream ms = new System.IO.MemoryStream(byteArrayIn);
            {
                // FromStream throws ArgumentException when the bytes are not a recognised image
                // format; that exception reaches the caller.
                Image image = System.Drawing.Image.FromStream(ms);
                // The stream is left open on return because the Image keeps reading from it, which
                // GDI+ can require for some formats.
                ms.Flush();
                return image;
            }

        }
        /// <summary>
        /// 根据区域路径获取投标文件工具路径
        /// </summary>
        /// <param name="AreaSmallName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetTBExistExePath(string AreaSmallName)
        {
            // {0} appears twice, so the region name fills both the folder and the exe name, e.g.
            // "X" gives StartupPath\X投标文件制作工具\X投标文件制作工具.exe.
            string appPath = System.Windows.Forms.Application.StartupPath + @"\{0}投标文件制作工具\{0}投标文件制作工具.exe";
            string appPathNew = "";
            appPathNew = appPath;
            appPathNew = string.Format(appPathNew, AreaSmallName);
            if (System.IO.File.Exists(appPathNew))
            {
                return appPathNew;
            }
            // appPathNew still holds the formatted path from the previous try, so it is reset to
            // the template before the next suffix is inserted. Suffixes are tried in a fixed order
            // and the first existing file wins; "" means none of the four exists.
            appPathNew = appPath;
            appPathNew = string.Format(appPathNew, AreaSmallName + @"政府工程");
            if (System.IO.File.Exists(appPathNew))
            {
                return appPathNew;
            }
            appPathNew = appPath;
            appPathNew = string.Format(appPathNew, AreaSmallName + @"非政府工程");
            if (System.IO.File.Exists(appPathNew))
            {
                return appPathNew;
            }
            appPathNew = appPath;
            appPathNew = string.Format(appPathNew, AreaSmallName + @"工程");
            if (System.IO.File.Exists(appPathNew))
            {
                return appPathNew;
            }
            return "";
        }
        /// <summary>
        /// 判断type是否为baseType或者为其派生类
        /// </summary>
        /// <param name="tp"></param>
        /// <param name="baseType"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsBaseOfType(Type tp, Type baseType)
        {
            // Reaching null means the chain above an interface type or above object was exhausted
            // without a match.
            if (tp == null)
                return false;
            if (tp == baseType)
                return true;

            // GetInterface looks up baseType by its full name, so an interface implemented
            // anywhere in tp's hierarchy matches. A null baseType would throw here.
            if (!(tp.GetInterface(baseType.ToString()) == null))
                return true;

            if (tp == typeof(object))
                return false;

            // Walks one level up the class chain per call until tp equals baseType, implements it,
            // or reaches object.
            return IsBaseOfType(tp.BaseType, baseType);
        }
        /// <summary>
        /// 计算SHA1
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Sha1(string str)
        {
            // Returns the lowercase hex SHA1 of the UTF-8 bytes, always 40 characters; a null
            // string throws from GetBytes.
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
            byte[] hash = System.Security.Cryptography.SHA1.Create().ComputeHash(bytes);            
            System.Text.StringBuilder hasBuilder = new System.Text.StringBuilder();
            foreach (byte b in hash)
            {
                hasBuilder.Append(b.ToString("x2"));
            }            
            return hasBuilder.ToString();
        }        

        /// <summary>
        /// 计算SHA1
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string Sha1(byte[] fileInfo)
        {            
            // Hashes the raw bytes directly, so Sha1(s) equals Sha1(Encoding.UTF8.GetBytes(s)) for
            // any string s.
            byte[] hash = System.Security.Cryptography.SHA1.Create().ComputeHash(fileInfo);            
            System.Text.StringBuilder hasBuilder = new System.Text.StringBuilder();
            foreach (byte b in hash)
            {
                // This overload formats each byte with "x2", so every byte yields two hex digits
                // and a 20-byte hash gives 40 characters, like the string overload.
                hasBuilder.Append(b.ToString("x2"));
            }            
            return hasBuilder.ToString();
        }

        /// <summary>
        /// 获取日期间相差的天数
        /// </summary>
        /// <param name="DateTime1"></param>
        /// <param name="DateTime2"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double DateDiff(DateTime DateTime1, DateTime DateTime2)
        {
            // Result is DateTime1 minus DateTime2 in fractional days, negative when DateTime1 is
            // earlier; 36 hours apart gives 1.5. Ticks are compared directly, so the Kind of each
            // value is ignored.
            TimeSpan ts1 = new TimeSpan(DateTime1.Ticks);
            TimeSpan ts2 = new TimeSpan(DateTime2.Ticks);
            TimeSpan ts = ts1.Subtract(ts2);
            return ts.TotalDays;
        }
        /// <summary>
        /// 获取MD5指纹
        /// </summary>
        /// <param name="btBuf">文件流</param>
        /// <returns>MD5</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetMD5(byte[] btBuf)
        {
            // Unlike Sha1, the 16-byte digest is returned as Base64, which is always 24 characters
            // ending in "==".
            System.Security.Cryptography.MD5 md5Hasher = System.Security.Cryptography.MD5.Create();
            byte[] data = md5Hasher.ComputeHash(btBuf);
            return Convert.ToBase64String(data);
        }

        /// <summary>
        /// 检测字符串是否为有效Xml字符串
        /// </summary>
        /// <param name="xmlstring">被检测的字符串</param>
        /// <returns>true为合法，false不合法</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsXml(string xmlstring)
        {
            try
            {
                System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                // With no resolver, external DTDs and entities are not fetched, so validation
                // reads nothing beyond the given string.
                xml.XmlResolver = null;
                xml.LoadXml(xmlstring);
                return true;
            }
            catch { }
            // Any exception, including on null or empty input, is swallowed and reported as
            // invalid XML.
            return false;
        }
        
        /// <summary>
        /// Counter ticks per second, shared by all callers. It stays 0 until GetStartTick first
        /// runs, so GetSpanSecond returns a non-finite value if called before that.
        /// </summary>
        static long freq = 0;
        /// <summary>
        /// 获取开始秒
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long GetStartTick()
        {
            long t1 = 0;
            // The frequency is fixed while the system runs, so it is queried only once and reused.
            if (freq == 0)
                QueryPerformanceFrequency(ref freq);
            QueryPerformanceCounter(ref t1);
            return t1;
        }
        [DllImport("Kernel32.dll", SetLastError = true)]
        static extern bool QueryPerformanceCounter(ref long count);
        [DllImport("Kernel32.dll", SetLastError = true)]
        static extern bool QueryPerformanceFrequency(ref long count);

        /// <summary>
        /// 获取时间差值
        /// </summary>
        /// <param name="startTick"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double GetSpanSecond(long startTick)
        {
            long t2 = 0;
            QueryPerformanceCounter(ref t2);
            // Counter difference divided by ticks per second gives elapsed seconds, e.g. 5,000,000
            // ticks at a frequency of 10,000,000 gives 0.5.
            return ((t2 - startTick)) / (double)freq;
        }

        /// <summary>
        /// 计算传输速度
        /// </summary>
        /// <param name="size"></param>
        /// <param name="tms"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CalcSpead(int size, double tms)
        {
            string speedText = "";
            // size is taken as bytes and tms as seconds, as returned by GetSpanSecond, so avgkbs
            // is bytes per second despite its name.
            double avgkbs = size / tms;
            // Units switch only when strictly above 1, so exactly 1,048,576 B/s prints as
            // "1024.00KB/S". 3,145,728 bytes over 2 seconds gives 1.5 and prints "1.50MB/S".
            if (avgkbs / 1024 / 1024 > 1)
                speedText = speedText + (avgkbs / 1024 / 1024).ToString("0.00") + "MB/S";
            else if (avgkbs / 1024 > 1)
                speedText = speedText + (avgkbs / 1024).ToString("0.00") + "KB/S";
            else
                speedText = speedText + (avgkbs).ToString("0.00") + "B/S";

            return speedText;
        }
        /// <summary>
        /// 时间戳（从1970年1月1日到调用该方法的时间经过的毫秒数）
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getTimeStamp()
        {
            string Stamp = "";
            // Whole milliseconds since the Unix epoch in UTC, written as a decimal string.
            Stamp = Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds).ToString();
            // The digits are encrypted with the shared 192-bit key and then URL-encoded so the
            // ciphertext can travel in a query string.
            Stamp = QingBiaoCommon.TripleDES.DES3Encrypt(System.Text.Encoding.UTF8.GetBytes(Stamp), QingBiaoCommon.TripleDES.GetSK192());
            Stamp = System.Web.HttpUtility.UrlEncode(Stamp);
            return Stamp;
        }
        /// <summary>
        /// 获取当前加密锁编号
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string getDogNo()
        {
            // Same encrypt-then-URL-encode pipeline as getTimeStamp, applied to the serial number
            // held in GlobalCache.
            return System.Web.HttpUtility.UrlEncode(QingBiaoCommon.TripleDES.DES3Encrypt(System.Text.Encoding.UTF8.GetBytes(GlobalCache.Instance.SerialNo), QingBiaoCommon.TripleDES.GetSK192()));
        }
        /// <summary>
        /// 把url关联的文件，保存到指定文件名
        /// </summary>
        /// <param name="FileName"></param>
        /// <param name="Url"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static long SaveFileFromUrl(string FileName, string Url)
        {
            long FileLength = 0;
            try
            {
                // Any exception, from the request or from reading the length, makes the method
                // return 0 rather than throw.
                WebRequest MyWebRequest = HttpWebRequest.Create(Url);
                WebResponse MyWebResponse = MyWebRequest.GetResponse();
                Stream ReceiveStream = MyWebResponse.GetResponseStream();
                if (!SaveBinaryFile(MyWebResponse, FileName))
                    return 0;
                // Returns the server's Content-Length, not the bytes actually written; it is -1
                // when the header is absent and 0 on any exception. A failed SaveBinaryFile
                // returns 0.
                FileLength = MyWebResponse.ContentLength;
            }
            catch (Exception)
            {
                FileLength = 0;
            }

            return FileLength;
        }
        /// <summary>
        /// 把WebResponse.StreamReponse流保存到本地
        /// </summary>
        /// <param name="response"></param>
        /// <param name="FileName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool SaveBinaryFile(WebResponse response, string FileName)
        {
            bool Value = true;
            byte[] buffer = new byte[1024];

            try
            {
                // An existing file is removed first so the download fully replaces it instead of
                // merging with old content.
                if (File.Exists(FileName))
                {
                    File.Delete(FileName);
                }
                Stream outStream = File.Create(FileName);
                Stream inStream = response.GetResponseStream();

                int l;
                do
                {
                    // Copies in 1024-byte chunks until Read returns 0, which marks the end of the
                    // response body.
                    l = inStream.Read(buffer, 0, buffer.Length);
                    if (l > 0)
                        outStream.Write(buffer, 0, l);
                }
                while (l > 0);

                outStream.Close();
                inStream.Close();
            }
            catch
            {
                // Any I/O or network error reports false; the part of the file already written is
                // left on disk.
                Value = false;
            }
            return Value;
        }
        /// <summary>
        /// 删除过期文件
        /// </summary>
        /// <param name="fileDirect"></param>
        /// <param name="saveDay"></param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void DeleteFile(string fileDirect, int saveDay)
        {
            // A missing directory is ignored without error.
            if (Directory.Exists(fileDirect))
            {
                DirectoryInfo dir = new DirectoryInfo(fileDirect);
                DirectoryInfo[] dirs = dir.GetDirectories();
                FileInfo[] files = dir.GetFiles();

                //先遍历子文件夹
                if (dirs.Length != 0)
                {
                    foreach (DirectoryInfo d in dirs)
                    {
                        // TimeSpan.Days is truncated, so with saveDay 7 an entry aged 7 days 23
                        // hours is kept and one aged 8 days is deleted. Age is measured from
                        // creation time, not last write.
                        TimeSpan TS = DateTime.Now - d.CreationTime;
                        if (TS.Days > saveDay)
                            Directory.Delete(d.FullName, true);
                    }
                }
                //再遍历文件夹中的文件
                if (files.Length != 0)
                {
                    // Only files directly in fileDirect are checked; files inside kept subfolders
                    // are not examined.
                    foreach (FileInfo f in files)
                    {
                        if ((DateTime.Now - f.CreationTime).Days > saveDay)
                            File.Delete(f.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// 调用webservice时获得有时间限制的Token字符串
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string CreateToken()
        {
            // The Mac is built from fixed literals and passed to TokenAuth.CreateToken together
            // with 300. A new token is produced on every call.
            Mac mac = new Mac("hashkey", Encoding.UTF8.GetBytes("verifyKey"));
            return TokenAuth.CreateToken(mac, 300);
        }

        /// <summary>
        /// 执行WebService调用
        /// </summary>
        /// <param name="wsdl"></param>
        /// <param name="typename"></param>
        /// <param name="methodName"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static object InvokeWebService(string wsdl, string typename, string methodName, object[] parameters)
        {
            // ServicePointManager is process-wide, so disabling Expect: 100-continue here affects
            // every later HTTP request in the application.
            ServicePointManager.Expect100Continue = false;
            // The check is case-insensitive on the end of the URL, so "Svc.asmx" becomes
            // "Svc.asmx?WSDL" while "Svc.asmx?wsdl" is left unchanged.
            if (!wsdl.ToLower().EndsWith(@"wsdl"))
            {
                wsdl += "?WSDL";
            }
            object o = null;

            WebClient web = new WebClient();

            Stream stream = web.OpenRead(wsdl);
            ServiceDescription description = ServiceDescription.Read(stream);

            ServiceDescriptionImporter importer = new ServiceDescriptionImporter();
            importer.ProtocolName = "Soap";
            importer.Style = ServiceDescriptionImportStyle.Client;
            importer.CodeGenerationOptions = System.Xml.Serialization.CodeGenerationOptions.GenerateProperties | System.Xml.Serialization.CodeGenerationOptions.GenerateNewAsync;
            importer.AddServiceDescription(description, null, null);

            //生成客户端代理

            CodeNamespace nmspace = new CodeNamespace();
            // The importer writes client proxy classes into this unit, which is then compiled in
            // memory against the four referenced framework assemblies. The whole download, import
            // and compile sequence repeats on every call.
            CodeCompileUnit unit = new CodeCompileUnit();
            unit.Namespaces.Add(nmspace);
            importer.Import(nmspace, unit);
            CodeDomProvider proviter = CodeDomProvider.CreateProvider("CSharp");
            System.CodeDom.Compiler.CompilerParameters para = new CompilerParameters();
            para.GenerateExecutable = false;
            para.GenerateInMemory = true;
            para.ReferencedAssemblies.Add("System.dll");
            para.ReferencedAssemblies.Add("System.Xml.dll");
            para.ReferencedAssemblies.Add("System.Web.Services.dll");
            para.ReferencedAssemblies.Add("System.Data.dll");
            // On compile errors the invocation is skipped and null is returned, so a null result
            // can mean either failure or a method that returned null.
            CompilerResults results = proviter.CompileAssemblyFromDom(para, unit);
            if (!results.Errors.HasErrors)
            {
                Assembly asm = results.CompiledAssembly;
                Type type = null;
                foreach (var item in asm.GetTypes())
                {
                    // The first generated type whose name contains typename, ignoring case, is
                    // used, so a short name may match a data class before the proxy.
                    if (item.Name.ToLower().Contains(typename.ToLower()))
                    {
                        type = item;
                        break;
                    }
                }
                // If no type matched, type is null and CreateInstance throws
                // ArgumentNullException. GetMethod also throws if methodName is overloaded.
                object objectFromWebService = Activator.CreateInstance(type);
                MethodInfo mi = type.GetMethod(methodName);
                o = mi.Invoke(objectFromWebService, parameters);
            }
            // Holds the invoked method's return value, boxed for value types, or null if the
            // compile failed.
            return o;
        }

    }
}
