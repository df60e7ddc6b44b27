/*
 * Downloads installer packages, starts client executables and fetches a list of files, with URLs,
 * names and paths taken from DetectionContext.Instance. The public methods take an unused object
 * state argument, which matches the WaitCallback shape. GetSetup picks an x86 or x64 package from
 * the WMI-reported OS architecture, and DownFile saves each package into
 * WebDriver\temp\temp_setup, unzips it with UnZip and copies the resulting .exe up into
 * WebDriver\temp. The only shared state is the static logger and the folders under the application
 * directory. Entry points catch exceptions and log them instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using System.Diagnostics;
using System.Windows.Forms;
using System.Management;
using log4net;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Web;
using System.Web.Script.Serialization;

namespace MessageObject.Bizlogic
{
    public class DownloadSetup
    {
        /// <summary>
        /// Every method reports its failures through this one logger.
        /// </summary>
        protected static readonly ILog logger = LogManager.GetLogger("DownloadSetup");
        /// <summary>
        ///    下载Seal驱动程序
        /// </summary>
        /// <param name="state"></param>
        public static void GetSetup(object state)
        {
            try
            {
                // GetIeVersionEx runs a fresh WMI query on each call, so it may run twice here.
                // "32-bit" matches the first branch and "64-bit" the second. An empty result from
                // a failed query returns before anything is downloaded, including the control
                // package.
                if (GetIeVersionEx().Contains("32"))
                {   //特征值判断
                    DownFile(DetectionContext.Instance.Download_UrlIEx86);
                }
                else if (GetIeVersionEx().Contains("64"))
                {
                    DownFile(DetectionContext.Instance.Download_UrlIEx64);
                }
                else
                {
                    return;
                }
                // The control package is fetched only after one of the architecture packages has
                // been handled without throwing.
                DownFile(DetectionContext.Instance.Download_UrlControl);
            }
            catch (Exception ex)
            {
                // If the first download throws, the second is never attempted.
                logger.Error("Download Fail!", ex);
            }
        }
        /// <summary>
        /// 下载驱动
        /// </summary>
        /// <param name="Spath"> 下载路径</param>
        private static void DownFile(string Spath)
        {
            // A null or empty URL is ignored without logging.
            if (Spath != "" && Spath != null)
            {
                WebClient client = new WebClient();
                string Dpath = "";
                // Path.GetFileName keeps the text after the last slash, so a URL ending in
                // "/pkg/driver.zip" gives "driver.zip".
                string Vpath = Path.GetFileName(Spath);//获得下载文件的名称
                string TempPath = Path.Combine(Application.StartupPath, @"WebDriver\temp");//目标路径
                if (Vpath != "" && Vpath != null)
                {
                    Dpath = TempPath + @"\temp_setup\";//本地目录    
                }
                else
                {
                    return;
                }
                // The marker for an installed package is "<name>.exe" already present in
                // WebDriver\temp, for example driver.zip becomes driver.exe. When it exists,
                // nothing is downloaded. Replace changes every ".zip" in the name, not just the
                // extension.
                if (!File.Exists(TempPath + @"\" + Vpath.Replace(".zip", ".exe")))//如果没安装seal客户端，则执行如下
                {
                    // The staging folder is deleted recursively and recreated, so leftovers from
                    // an earlier run cannot mix with the new download.
                    if (Directory.Exists(TempPath + @"\temp_setup"))//如果存在下载文件的临时目录，则删除该临时目录
                    {
                        Directory.Delete(TempPath + @"\temp_setup", true);
                    }
                    Directory.CreateDirectory(TempPath + @"\temp_setup");//创建下载文件的临时目录

                    // The download is synchronous, and a network failure throws up to GetSetup's
                    // catch.
                    client.DownloadFile(Spath, Dpath + Vpath);//把需要下载的文件存储到temp下

                    // Only names containing ".zip" are unzipped. If UnZip fails, the method
                    // returns and leaves the staged files in place.
                    if (Vpath.Contains(".zip") && !UnZip(Dpath + Vpath, Dpath, Vpath))//如果需要下载的文件中含有.zip,则解压(需下载的文件名要和驱动文件名配置一致)
                    {
                        return;
                    }
                    // Copy is called without overwrite, which is fine because the check above
                    // showed the destination absent.
                    File.Copy(Dpath + Vpath.Replace(".zip", ".exe"), TempPath + @"\" + Vpath.Replace(".zip", ".exe")); //把从服务器上下载的.exe文件拷贝进temp文件夹下
                    // For a name without ".zip", both deletes target the same downloaded file, and
                    // File.Delete does not throw when the second finds it gone.
                    File.Delete(Dpath + Vpath);                                             //删除解压后的.zip文件
                    File.Delete(Dpath + Vpath.Replace(".zip", ".exe"));              //删除.exe文件
                }// end if
            }
        }

        /// <summary>
        ///  获得操作系统位数
        /// </summary>
        /// <returns></returns>
        private static string GetIeVersionEx()
        {
            // The result is the OSArchitecture text of the last Win32_OperatingSystem instance
            // returned. Any WMI error turns into an empty string instead of an exception.
            try
            {
                string result = string.Empty;//创建用于存储结果的变量
                ConnectionOptions mConnOption = new ConnectionOptions();//创建连接对象
                // The scope path has no machine name, so the query runs against the local machine.
                ManagementScope mMs = new ManagementScope(@"\root\CIMV2", mConnOption);//创建WMI查询范围对象
                ObjectQuery mQuery = new ObjectQuery("select * from Win32_OperatingSystem");//创建查询语句
                ManagementObjectSearcher mSearcher = new ManagementObjectSearcher(mMs, mQuery);//创建对象查询对象}
                foreach (ManagementObject mObject in mSearcher.Get())//获得操作系统版本
                {
                    result = mObject["OSArchitecture"].ToString();//获取实例的myItem对应的值
                }//end foreach
                return result;//返回结果
            }
            catch
            {
                return string.Empty;//返回空值
            }//end try
        }//end 

        /// <summary>
        /// 解压文件
        /// </summary>
        /// <param name="fileToUnZip"></param>
        /// <param name="zipedFolder"></param>
        /// <param name="driverName"></param>
        /// <returns></returns>
        public static bool UnZip(string fileToUnZip, string zipedFolder,string driverName)
        {
            // Every non-empty entry is written to the same target, zipedFolder plus driverName
            // with ".zip" changed to ".exe". File.Create truncates, so a later entry replaces an
            // earlier one.
            bool result = true;
            FileStream fs = null;
            ZipInputStream zipStream = null;
            ZipEntry ze = null;
            if (!File.Exists(fileToUnZip))
            {
                logger.Info("Can't unzip file:" + fileToUnZip);
                return false;
            }
            if (!Directory.Exists(zipedFolder))
            {
                Directory.CreateDirectory(zipedFolder);
            }
            try
            {
                zipStream = new ZipInputStream(File.OpenRead(fileToUnZip));
                while ((ze = zipStream.GetNextEntry()) != null)
                {
                    if (!string.IsNullOrEmpty(ze.Name))
                    {
                        string fileName = Path.Combine(zipedFolder, driverName.Replace(".zip", ".exe"));
                        fileName = fileName.Replace('/', '\\');
                        //create directory
                        if (ze.Name.LastIndexOf('/') != -1 || fileName.EndsWith("\\"))
                        {
                            string dir = (ze.Name.LastIndexOf('/') != -1 ? fileName.Substring(0, fileName.LastIndexOf('\\')) : fileName) + "\\";
                            if (!Directory.Exists(dir))
                            {
                                Directory.CreateDirectory(dir);
                            }
                            if (dir == fileName)
                            {
                                continue;
                            }
                        }
                        // The stream for the previous entry is closed before the same path is
                        // created again.
                        if (fs != null)
                        {
                            fs.Close();
                        }
                        fs = File.Create(fileName);

                        int size = 2048;
                        byte[] data = new byte[size];
                        while (true)
                        {

                            // ZipInputStream.Read returns 0 at the end of the current entry, which
                            // ends this copy loop.
                            size = zipStream.Read(data, 0, data.Length);
                            if (size > 0)
                            {
                                fs.Write(data, 0, size);
                            }
                            else
                            {
                                break;
                            }
                        }//end while
                    }
                }
            }
            catch
            {
                // Any exception becomes false without being logged, and the caller then leaves the
                // staged files in place.
                result = false;
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
                if (zipStream != null)
                {
                    zipStream.Close();
                    zipStream.Dispose();
                }
                if (ze != null)
                {
                    ze = null;
                }
                // The method forces a full collection and then a generation-1 collection after
                // each extraction.
                GC.Collect();
                GC.Collect(1);

            }
            return result;
        }

        /// <summary>
        /// Downloads the file from Download_UrlFAQ to &lt;startup&gt;\TEMP_NAME\FAQ_NAME, creating
        /// the folder on demand.
        /// </summary>
        public static void DownFaqtxt(object state)
        {
            try
            {
                string RootPath = System.Windows.Forms.Application.StartupPath;

                string Spath = DetectionContext.Instance.Download_UrlFAQ;

                string TempPath = RootPath + @"\" + DetectionContext.Instance.TEMP_NAME;

                string Vpath = DetectionContext.Instance.FAQ_NAME;

                string Dpath = TempPath + @"\" + Vpath;
                // Only the empty string is screened here. A null URL reaches DownloadFile, throws
                // and is logged by the catch below.
                if (Spath != "")
                {
                    if (!Directory.Exists(TempPath))
                    {
                        Directory.CreateDirectory(TempPath);//创建下载文件的临时目录
                    }
                    WebClient client = new WebClient();
                    client.DownloadFile(Spath, Dpath);//把需要下载的文件存储到temp下
                    File.Copy(Dpath, TempPath, true);
                    File.Delete(Dpath);
                }
            }
            catch (Exception)
            {
                // Only a fixed message is logged, and the exception details are dropped.
                logger.Error("downloadfaqfail");
            }
        }

        /// <summary>
        /// 启动证书客户端
        /// </summary>
        /// <param name="state"></param>
        public static void StartCAClient(object state) {
            // Two launches are tried independently. The first starts the configured client when no
            // process named CSPName runs, and the second starts the bundled executable when no
            // ICClient process runs.
            string rootpath = Path.Combine(Application.StartupPath, @"WebDriver\ICClient_Win32-x64\ICClient.exe");
            string CSPName = DetectionContext.Instance.CSPName;
            string CAClientPath = DetectionContext.Instance.CAClientPath;
            try
            {
                // GetProcessesByName matches names without ".exe". If the first launch throws, the
                // second is skipped.
                if (CAClientPath != "" && CSPName != "" && Process.GetProcessesByName(CSPName).Length == 0)
                {
                    Process.Start(CAClientPath);
                }
                if (File.Exists(rootpath) && Process.GetProcessesByName("ICClient").Length == 0)
                {
                    Process.Start(rootpath);
                }
            }
            catch (Exception ex)
            {
                logger.Error("启动证书客户端失败!",ex);
            }
        }

        /// <summary>
        /// 启动驱动程序
        /// </summary>
        /// <param name="state"></param>
        public static void StartCADriver(object state)
        {
            // The executable path is read from a fixed Uninstall subkey under HKEY_LOCAL_MACHINE,
            // using CSPName as the value name.
            string path= @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\360EntClient2";
            string name = DetectionContext.Instance.CSPName;
            if (name=="")
            {
                return;
            }
            try
            {
                // A missing key or value yields "", and File.Exists("") is false, so nothing
                // starts.
                string exePath = GetRegistryData(Registry.LocalMachine, path, name);
                if (File.Exists(exePath) && Process.GetProcessesByName(name).Length == 0)
                {
                    Process.Start(exePath);
                }
            } catch (Exception ex)
            {
                logger.Error("启动证书客户端失败!", ex);
            }
        }

        /// <summary>
        ///  通过注册表获取路径
        /// </summary>
        /// <param name="root"></param>
        /// <param name="subkey"></param>
        /// <returns></returns>
        public static string GetRegistryData(RegistryKey root, string subkey, string name)
        {
            // Returns "" when the subkey is missing. A missing value makes GetValue return null,
            // so ToString throws, the error is logged and "" is returned.
            string path = "";
            RegistryKey newsubkey = root.OpenSubKey(subkey, false);    //在HKEY_LOCAL_MACHINE\SOFTWARE下打开名为subkey的子项
            if (newsubkey != null)
            {
                try
                {
                    path = newsubkey.GetValue(name).ToString();       //打开subkey 下的键
                }
                catch (Exception e)
                {
                    logger.Error("未找到注册表路径", e);
                }
            }
            return path;
        }

        public static void StartiWebNet(object state)
        {
            string path = Path.Combine(Application.StartupPath, @"WebDriver\keyctlSetup2008.5\DigiRose2008V5_5_setup.exe");
            // For example, CAType "abc" gives the argument
            // "/Native/NativeLibrary/WIN10-X64/abc.dll".
            string nativeLibraryPath = string.Format("/Native/NativeLibrary/WIN10-X64/{0}.dll", DetectionContext.Instance.CAType);
            try {
                if (File.Exists(path))
                {
                    // All processes with the fixed name are ended before the setup starts. If a
                    // Kill throws, the catch logs it and the setup is not started.
                    foreach (Process p in Process.GetProcesses())
                    {
                        if (p.ProcessName == "iWebNet")
                        {
                            p.Kill();
                        }
                    }
                    Process.Start(path, nativeLibraryPath);
                }

            }catch(Exception e)
            {
                logger.Error("start iwebnet fail!", e);
            }
        }

        /// <summary>
        /// 下载AD信息
        /// </summary>
        /// <param name="state"></param>
        public static void DownADInfo(object state)
        {
            try
            {
                // BQADInfo must be Base64 of UTF-8 JSON holding an array of objects with string
                // values. Bad Base64 or bad JSON falls to the outer catch, and then data.json is
                // not written.
                byte[] infoBytes = Convert.FromBase64String(DetectionContext.Instance.BQADInfo);
                string infoJson = Encoding.UTF8.GetString(infoBytes);

                JavaScriptSerializer serializer = new JavaScriptSerializer();
                List<Dictionary<string, string>> infoList = serializer.Deserialize<List<Dictionary<string, string>>>(infoJson);

                // Files go under the app domain base directory, not Application.StartupPath as in
                // the other methods.
                string downDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "id");
                if (!Directory.Exists(downDir)) Directory.CreateDirectory(downDir);

                HashSet<string> serverFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                Dictionary<string, string> fileDictionary = new Dictionary<string, string>();

                using (WebClient client = new WebClient())
                {
                    foreach (Dictionary<string, string> info in infoList)
                    {
                        // Entries missing either key are skipped silently.
                        if (info.ContainsKey("Url") && info.ContainsKey("Filename"))
                        {
                            string url = info["Url"];
                            string filename = info["Filename"];
                            try
                            {
                                // A relative or malformed Url throws here and is logged per entry.
                                // That entry is left out of the map, and the remaining entries
                                // still run.
                                Uri fileUri = new Uri(url);
                                string file = Path.GetFileName(fileUri.LocalPath);
                                serverFiles.Add(file);
                                // The local name is taken from the URL path, so "/img/b.png" with
                                // Filename "Banner" maps "b.png" to "Banner". If two URLs end in
                                // the same name, the last Filename wins.
                                fileDictionary[file] = filename;
                                string localFile = Path.Combine(downDir, file);
                                // A file already on disk is never fetched again, even if the
                                // server copy changed.
                                if (!File.Exists(localFile))
                                    client.DownloadFile(url, localFile);
                            }
                            catch (Exception ex)
                            {
                                logger.Error("下载Url: " + url + "时发生错误: " + ex.Message);
                            }
                        }
                    }
                }

                // data.json is rewritten on each run. It includes files whose download failed
                // after their name was added to the map.
                string jsonPath = Path.Combine(downDir, "data.json");
                string json = serializer.Serialize(fileDictionary);
                File.WriteAllText(jsonPath, json);


            }
            catch (Exception)
            {

                logger.Error("downloadADfail");
            }
        }
    }
}
