using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using log4net;
using Newtonsoft.Json.Linq;

namespace MessageObject
{
    /// <summary>
    /// The settings of one run of the checking tools (DetectionTool2, IPCCheckServer,
    /// SignCheckApp), shared through Instance, which reads the INI when first made (if the file is
    /// there); InitConfigParam fills them from the product's INI
    /// file, whose path is the setting "MessageObject.ConfigIni" (default Config.ini in the start
    /// folder); the sections are those that SignCheckApp's ReadConfigure reads: [Setup] gives
    /// the string settings by name and, whole, Controls; [ServerAddress] the trusted addresses;
    /// [Login] URL; [INIT_DATA] CheckControls; [SignCtrl] Name; [SignCtrlWindow] Versions.
    /// UpdateIniByBQ writes the cloud's product settings into [Setup] and reads the file again.
    /// </summary>
    public class DetectionContext
    {
        private static DetectionContext instance;

        private static readonly object sync = new object();

        public static DetectionContext Instance
        {
            get
            {
                lock (sync)
                {
                    if (instance == null)
                    {
                        instance = new DetectionContext();
                        // IPCCheckServer never calls InitConfigParam: the settings come from the
                        // INI when they are first asked for, where there is one.
                        if (File.Exists(IniPath))
                        {
                            instance.InitConfigParam();
                        }
                    }
                    return instance;
                }
            }
        }

        public DetectionContext()
        {
            foreach (PropertyInfo property in typeof(DetectionContext).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.PropertyType == typeof(string) && property.CanWrite)
                {
                    property.SetValue(this, "", null);
                }
            }
            Controls = new Dictionary<string, string>();
            CheckControls = new Dictionary<string, string>();
            Versions = new Dictionary<string, string>();
            TrueWebAddress = new string[0];
            AddressList = new List<string>();
            OBAddressList = new List<string>();
            NoCheckDes_CN = new List<string>();
            LogLevel = log4net.Core.Level.Info;
            runMode = RunMode.Normal;
            // Upper-case program names of 011 and 012, as IPCHelper compares them with
            // ProcessName.ToUpper(); never "", which every process name contains.
            IPCSERVER_NAME = "IPCCHECKSERVER";
            SHOWSIGNPAGE_NAME = "SIGNCHECKAPP";
        }

        // ---- run state, set by the programs ----
        public bool DebugFlag { get; set; }
        public bool UseIPCMode { get; set; }
        public RunMode runMode { get; set; }
        public log4net.Core.Level LogLevel { get; set; }
        public ILog myLogger { get; set; }
        public string DeviceNum { get; set; }
        public string MobileCertEnc { get; set; }
        public string MobileCertSign { get; set; }

        // ---- product and tool ----
        public string PRODUCT_NAME_EN { get; set; }
        public string TOOL_NAME { get; set; }
        public string AppVersion { get; set; }
        public string IPCSERVER_NAME { get; set; }
        public string SHOWSIGNPAGE_NAME { get; set; }
        public string TEMP_NAME { get; set; }
        public string TouBiaoToolLnkName { get; set; }
        public string LicenseKey { get; set; }
        public string RegisterKey { get; set; }

        // ---- CA, key and controls ----
        public string CAType { get; set; }
        public string KeyType { get; set; }
        public string CSPName { get; set; }
        public string CAClientPath { get; set; }
        public string PersonalCA { get; set; }
        public string RootCA { get; set; }
        public string SpecialCerts { get; set; }
        public string SpecialControls { get; set; }
        public string ControlType { get; set; }
        public string HasControl { get; set; }
        public string HasSign { get; set; }
        public string SignatureName { get; set; }
        public string SignatureCheckType { get; set; }
        public string OcxVersion { get; set; }
        public string OcxVersionFileName { get; set; }
        public string DriverVersions { get; set; }
        public string UninstallInfo { get; set; }
        public string CheckErrorMsgTip { get; set; }
        public Dictionary<string, string> Controls { get; set; }
        public Dictionary<string, string> CheckControls { get; set; }
        public Dictionary<string, string> Versions { get; set; }
        public List<string> NoCheckDes_CN { get; set; }

        // ---- addresses and downloads ----
        public string[] TrueWebAddress { get; set; }
        public List<string> AddressList { get; set; }
        public List<string> OBAddressList { get; set; }
        public string SAddress { get; set; }
        public string LAddress { get; set; }
        public string Login_Url { get; set; }
        public string MP_ServerURL { get; set; }
        public string BZTRenewCertUrl { get; set; }
        public string BidOpenUrl { get; set; }
        public string FAQ_Url { get; set; }
        public string FAQ_NAME { get; set; }
        public string Download_UrlFAQ { get; set; }
        public string Download_UrlIEx86 { get; set; }
        public string Download_UrlIEx64 { get; set; }
        public string Download_UrlControl { get; set; }
        public string BQADInfo { get; set; }

        /// <summary>
        /// The INI file that InitConfigParam reads and UpdateIniByBQ writes.
        /// </summary>
        public static string IniPath
        {
            get
            {
                string path = ConfigurationManager.AppSettings["MessageObject.ConfigIni"];
                if (string.IsNullOrEmpty(path))
                {
                    path = "Config.ini";
                }
                return Path.IsPathRooted(path) ? path : Path.Combine(Application.StartupPath, path);
            }
        }

        /// <summary>
        /// Reads the INI file into the settings. A missing file throws FileNotFoundException and
        /// leaves the settings as they were; a key the file lacks keeps its value.
        /// </summary>
        public void InitConfigParam()
        {
            Dictionary<string, Dictionary<string, string>> ini = ReadIni(IniPath);
            Dictionary<string, string> setup = Section(ini, "Setup");
            foreach (KeyValuePair<string, string> entry in setup)
            {
                PropertyInfo property = typeof(DetectionContext).GetProperty(entry.Key, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                if (property != null && property.PropertyType == typeof(string) && property.CanWrite)
                {
                    property.SetValue(this, entry.Value, null);
                }
            }
            if (setup.ContainsKey("NoCheckDes_CN"))
            {
                NoCheckDes_CN = SplitList(setup["NoCheckDes_CN"]);
            }
            Controls = setup;
            CheckControls = Section(ini, "INIT_DATA");
            Versions = Section(ini, "SignCtrlWindow");
            TrueWebAddress = new List<string>(Section(ini, "ServerAddress").Keys).ToArray();
            AddressList = new List<string>(TrueWebAddress);
            Dictionary<string, string> login = Section(ini, "Login");
            if (login.ContainsKey("URL"))
            {
                Login_Url = login["URL"];
            }
            Dictionary<string, string> signCtrl = Section(ini, "SignCtrl");
            if (signCtrl.ContainsKey("Name"))
            {
                SignatureName = signCtrl["Name"];
            }
        }

        /// <summary>
        /// Writes each property of the cloud's "custom" object (SynFenlaRex.InitSys) as a key of
        /// [Setup] and reads the file again, so the running tool takes the new values.
        /// </summary>
        public static void UpdateIniByBQ(JObject custom)
        {
            string path = IniPath;
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path)) : new List<string>();
            foreach (JProperty property in custom.Properties())
            {
                SetIniValue(lines, "Setup", property.Name, property.Value.ToString());
            }
            File.WriteAllLines(path, lines.ToArray(), new UTF8Encoding(false));
            Instance.InitConfigParam();
        }

        /// <summary>
        /// Whether the check named des_CN runs: mobile-certificate checks (isCACheck false)
        /// always do; the others unless [Setup] NoCheckDes_CN names them.
        /// </summary>
        public static bool IsCheckDes_CN(bool isCACheck, string des_CN)
        {
            if (!isCACheck)
            {
                return true;
            }
            return !Instance.NoCheckDes_CN.Contains(des_CN);
        }

        private static List<string> SplitList(string value)
        {
            List<string> entries = new List<string>();
            foreach (string item in value.Split(new char[] { ',', '，', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (item.Trim() != "")
                {
                    entries.Add(item.Trim());
                }
            }
            return entries;
        }

        private static Dictionary<string, string> Section(Dictionary<string, Dictionary<string, string>> ini, string name)
        {
            Dictionary<string, string> section;
            return ini.TryGetValue(name, out section) ? section : new Dictionary<string, string>();
        }

        /// <summary>
        /// "[Section]" lines open a section; "key=value" lines (split at the first '=') fill it;
        /// lines starting with ';' or '#', and lines outside a section, are skipped. Section
        /// names are matched without regard to case.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> ReadIni(string path)
        {
            Dictionary<string, Dictionary<string, string>> ini = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> section = null;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line == "" || line.StartsWith(";") || line.StartsWith("#"))
                {
                    continue;
                }
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!ini.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>();
                        ini[name] = section;
                    }
                    continue;
                }
                int eq = line.IndexOf('=');
                if (section != null && eq > 0)
                {
                    section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return ini;
        }

        private static void SetIniValue(List<string> lines, string section, string key, string value)
        {
            int start = -1;
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (start < 0)
                {
                    if (line.Equals("[" + section + "]", StringComparison.OrdinalIgnoreCase))
                    {
                        start = i;
                    }
                    continue;
                }
                if (line.StartsWith("["))
                {
                    lines.Insert(i, key + "=" + value);
                    return;
                }
                int eq = line.IndexOf('=');
                if (eq > 0 && line.Substring(0, eq).Trim() == key)
                {
                    lines[i] = key + "=" + value;
                    return;
                }
            }
            if (start < 0)
            {
                lines.Add("[" + section + "]");
            }
            lines.Add(key + "=" + value);
        }
    }
}
