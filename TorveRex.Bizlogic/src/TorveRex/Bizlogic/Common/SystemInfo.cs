/*
 * Probes the registry and file system for installed Word and WPS, turns the result into edit
 * permissions and file-dialog filters, and reports machine details: OS build, MAC addresses, MDAC
 * version, ACE OLEDB support and a hashed listing of component files. GetOfficeVersion asks
 * GetInstallWordVersion, which reads slot 0 of GetInstallWordFilePathAndVersion, and falls back to
 * GetInstallWPSVersion. IsAllowEdit, AllowEditMsg and GetSupportOfficePrefx all build on that
 * version string. Nothing is cached, so every call reads the registry again. Several answers also
 * depend on ComFunction.CanWord2PDF and BasicDB.Instance settings.
 */
using Microsoft.Win32;
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Linq;
using System.Management;
using System.Text;
using System.Text.RegularExpressions;
using TorveRex.Bizlogic.@global;

namespace TorveRex.Bizlogic.Common
{
    public class SystemInfo
    {
        /// <summary>
        /// 获取当前Office版本
        /// </summary>
        /// <returns></returns>
        public static string GetOfficeVersion()
        {
            try
            {
                // Word is checked before WPS, so a machine with both reports Word. The two-digit
                // code is appended to "Office20", so "10" becomes "Office2010", while an empty
                // code falls through to the WPS check.
                string OfficeVersion = GetInstallWordVersion();
                if (!String.IsNullOrEmpty(OfficeVersion))
                    return "Office20" + OfficeVersion;

                // WPS detection only ever yields "Office", so this branch returns "WPSOffice". Any
                // exception is logged and ends in the empty string below.
                OfficeVersion = GetInstallWPSVersion();
                if (!String.IsNullOrEmpty(OfficeVersion))
                    return "WPS" + OfficeVersion;
            }
            catch(Exception ex)
            {
                Golobal.Log.Error("获取当前Office版本出错", ex);
            }
            return "";
        }

        /// <summary>
        /// Editing needs the Word-to-PDF switch on and a detected Office code other than
        /// "Office2003", or any WPS. No detection at all gives false.
        /// </summary>
        public static bool IsAllowEdit()
        {
            if (!ComFunction.CanWord2PDF)  return false;
            string OfficeVersion = GetOfficeVersion();
            if (String.IsNullOrEmpty(OfficeVersion) || OfficeVersion=="Office2003")
                return false;
            return true;
        }

        /// <summary>
        /// Returns the empty string when editing is allowed and the upgrade notice otherwise, so
        /// callers can test the message for emptiness.
        /// </summary>
        public static string AllowEditMsg()
        {
            string Msg = "";
            if (!IsAllowEdit())
                Msg = "您的office版本不支持此功能，请安装Office2007及以上版本或WPS Office企业版";
            return Msg;
        }

        /// <summary>
        /// 获取Word安装版本
        /// </summary>
        public static string GetInstallWordVersion()
        {
            // Both getters run the full registry probe on every call. Slot 0 holds the two-digit
            // version code and slot 1 the WINWORD.exe path.
            string[] VersionPath = GetInstallWordFilePathAndVersion();
            return VersionPath[0];
        }

        public static string GetInstallWordPath()
        {
            string[] VersionPath = GetInstallWordFilePathAndVersion();
            return VersionPath[1];
        }

        /// <summary>
        /// Probes in a fixed order and returns the first hit as {version code, WINWORD.exe path}.
        /// The order is: the per-user 16.0 Word key, the 32-bit-view machine 16.0 InstallRoot, then
        /// 15.0 the same two ways, then machine 14.0, 12.0 and 11.0, and finally the Winword App
        /// Paths entry. Both 16.0 and 15.0 report "13". A key counts only when its Path value plus
        /// "WINWORD.exe" names an existing file.
        /// </summary>
        public static string[] GetInstallWordFilePathAndVersion()
        {
            RegistryKey CurrentMachineKey = Registry.LocalMachine;
            RegistryKey CurrentKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Office\\16.0\\Word");
            if (CurrentKey != null)
            {
                // Path is joined to "WINWORD.exe" with no separator, so it must end in a
                // backslash. A missing value tests File.Exists(""), which is false, so the probe
                // moves on.
                if(File.Exists(CurrentKey.GetValue("Path")==null?"":CurrentKey.GetValue("Path").ToString()+"WINWORD.exe"))
                    return new string[] { "13", CurrentKey.GetValue("Path").ToString()+"WINWORD.exe" };
            }

            CurrentKey = CurrentMachineKey.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Office\\16.0\\Word\\InstallRoot\\");
            if (CurrentKey != null)
            {
                if (File.Exists(CurrentKey.GetValue("Path") == null ? "" : CurrentKey.GetValue("Path").ToString() + "WINWORD.exe"))
                    return new string[] { "13", CurrentKey.GetValue("Path").ToString() + "WINWORD.exe" };
            }

            // The per-user 15.0 key decides the branch. When it exists but points at no
            // WINWORD.exe, the 32-bit-view machine 15.0 entry is never tried.
            RegistryKey CurrentUserKey15 = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Office\\15.0\\Word");
            if (CurrentUserKey15 != null)
            {
                if (File.Exists(CurrentUserKey15.GetValue("Path") == null ? "" : CurrentUserKey15.GetValue("Path").ToString() + "WINWORD.exe"))
                    return new string[] { "13", CurrentUserKey15.GetValue("Path").ToString() + "WINWORD.exe" };
            }
            else
            {
            //默认13
                CurrentKey = CurrentMachineKey.OpenSubKey("SOFTWARE\\Wow6432Node\\Microsoft\\Office\\15.0\\Word\\InstallRoot\\");
                if (CurrentKey != null)
                {
                    if (File.Exists(CurrentKey.GetValue("Path") == null ? "" : CurrentKey.GetValue("Path").ToString() + "WINWORD.exe"))
                        return new string[] { "13", CurrentKey.GetValue("Path").ToString() + "WINWORD.exe" };
                }
            }
            // Older releases are probed only in the native machine view: 14.0 maps to "10", 12.0
            // to "07" and 11.0 to "03".
            CurrentKey = CurrentMachineKey.OpenSubKey("SOFTWARE\\Microsoft\\Office\\14.0\\Word\\InstallRoot\\");
            if (CurrentKey != null)
            {
                if (File.Exists(CurrentKey.GetValue("Path") == null ? "" : CurrentKey.GetValue("Path").ToString() + "WINWORD.exe"))
                    return new string[] { "10", CurrentKey.GetValue("Path").ToString() + "WINWORD.exe" };
            }
            CurrentKey = CurrentMachineKey.OpenSubKey("SOFTWARE\\Microsoft\\Office\\12.0\\Word\\InstallRoot\\");
            if (CurrentKey != null)
            {
                if (File.Exists(CurrentKey.GetValue("Path") == null ? "" : CurrentKey.GetValue("Path").ToString() + "WINWORD.exe"))
                    return new string[] { "07", CurrentKey.GetValue("Path").ToString() + "WINWORD.exe" };
            }
            CurrentKey = CurrentMachineKey.OpenSubKey("SOFTWARE\\Microsoft\\Office\\11.0\\Word\\InstallRoot\\");
            if (CurrentKey != null)
            {
                if (File.Exists(CurrentKey.GetValue("Path") == null ? "" : CurrentKey.GetValue("Path").ToString() + "WINWORD.exe"))
                    return new string[] { "03", CurrentKey.GetValue("Path").ToString() + "WINWORD.exe" };
            }

            // As a last resort, the Winword App Paths entry is read, and its version comes from
            // the name of the install folder rather than from a registry version key.
            CurrentKey = CurrentMachineKey.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\Winword.exe\\");
            if (CurrentKey != null)
            {
                if (File.Exists(CurrentKey.GetValue("Path") == null ? "" : CurrentKey.GetValue("Path").ToString() + "WINWORD.exe"))
                {
                    string version = "10";
                    try
                    {
                        // For example, "...\Office16\" is trimmed to "...\Office16". Its last
                        // segment "Office16" is lowercased and stripped of "office", leaving "16".
                        string versionInfo = CurrentKey.GetValue("Path").ToString().TrimEnd('\\');
                        //C:\Program Files\Microsoft Office\Office16\
                        version = versionInfo.Substring(versionInfo.LastIndexOf("\\") + 1).ToLower().Replace("office", "");
                        // Through this route "16" stays "16", giving "Office2016" upstream. Folder
                        // names outside the table keep their stripped text, and an exception keeps
                        // the default "10".
                        switch (version)
                        {
                            case "16":
                                version = "16";
                                break;
                            case "15":
                                version = "13";
                                break;
                            case "14":
                                version = "10";
                                break;
                            case "12":
                                version = "07";
                                break;
                            case "11":
                                version = "03";
                                break;
                            default:
                                break;
                        }
                    }
                    catch { }

                    return new string[] { version, CurrentKey.GetValue("Path").ToString() + "WINWORD.exe" }; 
                }
            }
            // Both slots empty means no Word was found; callers test slot 0 with IsNullOrEmpty.
            return new string[] { "", "" };
        }

        /// <summary>
        /// 获取WPS安装版本
        /// </summary>
        public static string GetInstallWPSVersion()
        {
            // A key counts only when it has at least one subkey. The machine hive is tried first,
            // then the user hive.
            RegistryKey LocalMachineKey = Registry.LocalMachine;
            RegistryKey CurrentKey = LocalMachineKey.OpenSubKey("SOFTWARE\\Kingsoft\\Office\\6.0\\common\\");
            if (CurrentKey == null || CurrentKey.SubKeyCount == 0)
            {
                CurrentKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Kingsoft\\Office\\6.0\\common\\");
            }
            if (CurrentKey == null || CurrentKey.SubKeyCount == 0)
            {
                //no more
                return "";
            }
            else
                return "Office";
        }

        /// <summary>
        /// 获取WPS安装路径
        /// </summary>
        public static string GetInstallWPSPath()
        {
            RegistryKey LocalMachineKey = Registry.LocalMachine;
            string WpsPath;
            try
            {
                RegistryKey CurrentKey = LocalMachineKey.OpenSubKey("SOFTWARE\\Kingsoft\\Office\\6.0\\common\\");
                if (CurrentKey == null || CurrentKey.SubKeyCount == 0)
                {
                    CurrentKey = Registry.CurrentUser.OpenSubKey("SOFTWARE\\Kingsoft\\Office\\6.0\\common\\");
                }
                if (CurrentKey == null || CurrentKey.SubKeyCount == 0)
                {
                    //no more
                    return "";
                }

                // InstallRoot is joined with "\office6\wps.exe". A missing value throws on
                // ToString and the catch turns that into "", as does a built path that does not
                // exist.
                WpsPath = CurrentKey.GetValue("InstallRoot").ToString() + "\\office6\\wps.exe";
                if (!System.IO.File.Exists(WpsPath))
                    WpsPath = "";
            }
            catch
            {
                return "";
            }
            return WpsPath;
        }

        /// <summary>
        /// 获取新版的wps文件路径
        /// </summary>
        /// <returns></returns>
        public static string GetRegularWpsPath()
        {
            // Matches folder names of four dot-separated groups of 1 to 5 digits each, such as
            // "11.1.0.12345".
            string pattern = @"^\d{1,5}\.\d{1,5}\.\d{1,5}\.\d{1,5}$";
            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            path = Path.Combine(path, @"Kingsoft\WPS Office\");
            // Directory.GetDirectories and GetFiles throw when their folder is missing, and that
            // exception reaches the caller. Folders are visited in the order the file system
            // returns them, and the first one holding office6\wps.exe wins.
            string[] directories = Directory.GetDirectories(path);
            foreach (string d in directories)
            {
                string subfolder = Path.GetFileName(d);
                if (Regex.IsMatch(subfolder, pattern))
                {
                    string versionfolder = Path.Combine(d, @"office6\");
                    // Only an exact, case-sensitive "wps.exe" file name matches.
                    var subfiles = Directory.GetFiles(versionfolder).ToList().Where(a => Path.GetFileName(a) == "wps.exe").ToList();
                    if (subfiles.Count > 0)
                    {
                        return subfiles[0];
                    }
                }
            }
            return "";
        }
        /// <summary>
        /// 获取支持编辑类型的前缀
        /// </summary>
        /// <returns></returns>
        public static string GetSupportOfficePrefx()
        {
            // Prefx reaches the caller only on the early return when Word-to-PDF is off. The later
            // branches return fixed lists that already include doc and docx.
            string Prefx = "";
            if (BasicDB.Instance.EnableAsposeConvert)
                Prefx = "*.doc;*.docx;";

            if (!ComFunction.CanWord2PDF) return Prefx;
            string OfficeVersion = GetOfficeVersion();

            // "Office2003", any other unlisted Office code or no Office at all lands in the else
            // branch. For example, "Office2013" with EnableWPSSuffix on gives
            // "*.doc;*.docx;*.xls;*.xlsx;*.wps;*.et;".
            if (OfficeVersion == "Office2007" || OfficeVersion == "Office2010" || OfficeVersion == "Office2013" || OfficeVersion == "Office2016" || OfficeVersion.StartsWith("WPS"))
            {
                if (BasicDB.Instance.EnableWPSSuffix)
                    return "*.doc;*.docx;*.xls;*.xlsx;*.wps;*.et;";
                else
                    return "*.doc;*.docx;*.xls;*.xlsx;";
            }
            else
            {
                if (BasicDB.Instance.EnableWPSSuffix)
                    return "*.doc;*.docx;*.wps;";
                else
                    return "*.doc;*.docx;";
            }
        }
        /// <summary>
        ///  待选区域显示的OFFICE文件类型
        /// </summary>
        /// <returns></returns>
        public static string GetFilter(string otherFilter)
        {
            string OfficePrefx =  GetSupportOfficePrefx();
            string filter = OfficePrefx + otherFilter;
            // This builds a dialog filter in "description|pattern" form. Prefix "*.doc;*.docx;"
            // plus "*.pdf;" gives "<label>(*.doc,*.docx,*.pdf,)|*.doc;*.docx;*.pdf;", where commas
            // replace semicolons only in the description.
            return ResourceCulture.GetString("支持文件类型") + "(" + filter.Replace(";", ",") + ")|" + filter;
        }
        /// <summary>
        /// word是否支持另存为PDF
        /// </summary>
        /// <returns></returns>
        public static bool IsWordSaveAsPdf()
        {
            // Only Word is checked, not WPS. Version "03" or no Word means Save as PDF is treated
            // as unavailable.
            string OfficeVersion = GetInstallWordVersion();
            if (String.IsNullOrEmpty(OfficeVersion) || OfficeVersion == "03")
                return false;
            return true;
        }


        /// <summary>
        /// 判断机器是否注册了access
        /// </summary>
        /// <returns></returns>
        public static bool IsRegedAccdb(string TestAccess, string passWord)
        {
            
            // Returns true only when the ACE OLEDB 12.0 provider is registered and the file opens
            // with the given password. InvalidOperationException and OleDbException map to false;
            // other exceptions reach the caller. The finally block closes the connection on every
            // path.
            RegistryKey LocalMachineKey = Registry.LocalMachine;
            // Registration is judged by the provider's key under the machine hive's
            // SOFTWARE\Classes. Without that key no connection is tried.
            RegistryKey CurrentKey = LocalMachineKey.OpenSubKey("SOFTWARE\\Classes\\Microsoft.ACE.OLEDB.12.0\\");
            if (CurrentKey != null)
            {
                OleDbConnection con = null;
                try
                {
                    // The path and password go through the connection string builder, which quotes
                    // values as needed, instead of being concatenated by hand.
                    OleDbConnectionStringBuilder builder = new OleDbConnectionStringBuilder();
                    builder.Provider = "Microsoft.ACE.OLEDB.12.0";
                    builder["Data Source"] = TestAccess;
                    builder["Jet OLEDB:Database Password"] = passWord;
                    string strCon = builder.ConnectionString;
                    con = new OleDbConnection();
                    con.ConnectionString = strCon;
                    con.Open();//打开数据库
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
                catch (OleDbException)
                {
                    return false;
                }
                finally
                {
                    if (con != null)
                        con.Close();
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        public static string GetCAType()
        {
            BasicDB db = BasicDB.Instance;   
            string caType = "";
            // Codes 1 to 3 map to fixed names. Any other code, including 0, is returned as its
            // decimal text, so 7 gives "7".
            switch (db.Bid_CAType)
            {
                case 1:
                    caType = "LNCA";
                    break;
                case 2:
                    caType = "CFCA";
                    break;
                case 3:
                    caType = "JSCA";
                    break;
                default:
                    caType = db.Bid_CAType.ToString();
                    break;
            }
            return caType;
        }

        /// <summary>
        /// 获取文件服务url
        /// </summary>
        /// <returns></returns>
        public static string GetTBFileServiceUrl()
        {
            // The three URL getters return BasicDB.Instance settings as stored, with no fallback.
            return BasicDB.Instance.WebServiceIP;
        }
        /// <summary>
        /// 获取会议评分系统url
        /// </summary>
        /// <returns></returns>
        public static string GetTBHySystemUrl()
        {
            return BasicDB.Instance.HuiYuanIP;
        }

        /// <summary>
        /// 获取清标地址
        /// </summary>
        /// <returns></returns>
        public static string GetTBZhiLiaoUrl()
        {
            return BasicDB.Instance.ShowZhiLiaoIP;
        }

        public static string GetProductName()
        {
            RegistryKey rk;
            string ProductName = "";
            string BuildVersion = "";
            try
            {
                // The result looks like "<ProductName>(<CurrentBuild>)". A missing key or value
                // throws inside the try, and the exception is rethrown to the caller.
                rk = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Windows NT\CurrentVersion");
                ProductName = rk.GetValue("ProductName").ToString();
                BuildVersion = rk.GetValue("CurrentBuild").ToString();
            }
            catch (Exception ex)
            {
                ProductName = "";
                throw ex;
            }

            return ProductName + "(" + BuildVersion + ")";
        }

        public static string GetMac()
        {
            String MacAddress = String.Empty; ;
            try
            {
                // Each IP-enabled adapter's MAC is appended with three spaces after it, so two
                // adapters give "A   B   ". No adapter gives the empty string, and WMI errors are
                // rethrown.
                ManagementClass MyMc = new ManagementClass("Win32_NetworkAdapterConfiguration");
                ManagementObjectCollection MyMoc = MyMc.GetInstances();
                foreach (ManagementObject Mo in MyMoc)
                {
                    if ((bool)Mo["IPEnabled"])
                    {
                        MacAddress += Mo["MacAddress"].ToString() + "   ";
                    }
                }
            }
            catch (Exception ex1)
            {
                MacAddress = "";
                throw ex1;
            }
            return MacAddress;
        }

        public static string GetComponent(string dllPath,string[] ExpPath)
        {
            DirectoryInfo folder = new DirectoryInfo(dllPath);
            if (folder == null) return "";

            // Lists every file under dllPath recursively, one line each, then prepends a header
            // holding the MD5 of the whole listing.
            string[] allFilePath = System.IO.Directory.GetFiles(dllPath, "*.*", System.IO.SearchOption.AllDirectories);
            string SimpleValues = "";
            foreach (string filePath in allFilePath)
            {
                // The relative path is whatever follows dllPath's length. A dllPath ending in a
                // separator gives names like "bin\a.dll", without one "\bin\a.dll". A file is
                // excluded when any ExpPath entry occurs anywhere in its relative path.
                string relativePath = filePath.Substring(dllPath.Length);
                bool IsContinue = false;
                foreach (string ExPath in ExpPath)
                {
                    if (relativePath.Contains(ExPath))
                    {
                        IsContinue = true;
                        break;
                    }
                }
                if (IsContinue)
                    continue;
                SimpleValues += relativePath;
                if (relativePath.ToLower().EndsWith(".dll"))
                {
                    SimpleValues += "(" + System.Diagnostics.FileVersionInfo.GetVersionInfo(filePath).FileVersion + ")";
                }
                SimpleValues += ":";
                try
                {
                    SimpleValues += FileOpi.HashFile(filePath);
                }
                catch
                {
                    SimpleValues += " ";
                }
                SimpleValues += "\r\n";
                
            }
            // The MD5 is computed before the header is prepended, so it covers only the per-file
            // lines.
            string listingMd5 = ComFunction.GetMD5(SimpleValues);
            SimpleValues = ResourceCulture.GetString("所有文件的md5:") + listingMd5 + "\r\n" + SimpleValues;
            GC.Collect();
            return SimpleValues;
        }

        /// <summary>
        /// 获取MDAC版本信息
        /// </summary>
        /// <returns></returns>
        public static string GetMDAC()
        {
            RegistryKey rk;
            string MDACVersion = "";
            try
            {
                // Any failure, including a missing key that leaves rk null, yields "".
                rk = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\DataAccess");
                MDACVersion = rk.GetValue("Version").ToString();
            }
            catch
            {
                MDACVersion = "";
            }

            return MDACVersion;
        }

        /// <summary>
        /// 获取使用的模板编号
        /// </summary>
        /// <returns></returns>
        public static string GetUseTemplateCode()
        {
            // FbCode starts null, so a list with no rows returns null rather than "". A row with a
            // null FBCode still adds a bare line break.
            string FbCode= null;
            DataView dv=  BasicDB.Instance.OpenFBList();       
            foreach (DataRowView row in dv)
            {
                FbCode += row["FBCode"]?.ToString() + "\r\n";
            }
            return FbCode;
        }
    }
}
