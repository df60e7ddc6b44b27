/*
 * Loads the program's settings from a SQLite configuration database (ZJOpenGC.db3) and from the
 * application settings, and serves them to the rest of the program through one shared instance.
 * Instance builds that instance once. The private constructor first copies the server addresses
 * from the application settings. InitDB then finds the database, reads each Frame_Config row
 * through DecryptString into properties, and closes the connection. The T_ properties and several
 * later properties skip this cache: each read goes back to the application settings, or to
 * Frame_Config through ConfigValue. Area lookups parse an embedded XML list into a DataView, and a
 * second, public constructor opens another installed edition's database so GetIsSupportExe can
 * tell whether that edition opens a project's region.
 */
using TorveRex.Bizlogic.Common;
using ZaldaLio.Common;
using Alvorio.Data;
using System;
using System.Data;
using System.IO;
using System.Xml;
using ElnoLia;

namespace TorveRex.Bizlogic.global
{
    /// <summary>
    /// Most properties are filled once by InitDB and keep their values until InitDB or
    /// ReloadBasinInfo runs again; the rest are computed on each read.
    /// </summary>
    public class BasicDB
    {
        /// <summary>
        /// The shared object Instance creates on first access; objects made with the path
        /// constructor are never stored here.
        /// </summary>
        private static BasicDB m_instance;
        /// <summary>
        /// Default CA type, kept when the BZT_CAType row is empty; InitDB passes the same 195 as
        /// its fallback, so both paths agree.
        /// </summary>
        private int m_BZT_CAType = 195;
        private int m_WebServiceTimeout = 120;
        /// <summary>
        /// Stored values behind OrgIWebNetMode and BZT_IWebNetMode; their getters return them only
        /// while IWebNetMode is false.
        /// </summary>
        private bool m_OrgIWebNetMode = false;
        private bool m_BZT_IWebNetMode = false;
        private bool m_IsNeedShowCatalog = true;
        private string m_SmartSignType = "0";

        public string isNewSign = "";
        /// <summary>
        /// The connection wrapper every query uses. InitDB, ReloadBasinInfo and the path
        /// constructor each replace it with a new DB on the file they found, so later queries on
        /// that object go to the file opened last.
        /// </summary>
        private DB db = null;
        private bool m_IfHideCADUrlShowCtl = false;

        private string m_FrmHomeType ="0";

        /// <summary>
        /// Runs ReadCreditServerSettings before Instance calls InitDB, so the server addresses are
        /// already set when the database load starts.
        /// </summary>
        private BasicDB()
        {
            ReadCreditServerSettings();
        }
        public static BasicDB Instance
        {
            get
            {
                // Lazy creation with a plain null check: the first access pays for the file search
                // and every Frame_Config query.
                if (m_instance == null)
                {
                    m_instance = new BasicDB();
                    // m_instance is assigned before InitDB runs. If InitDB throws, the exception
                    // reaches this first caller, and later reads of Instance return the same
                    // object without loading again.
                    m_instance.InitDB();
                }
                return m_instance;
            }
        }

        /// <summary>
        /// Finds the database, reads every Frame_Config row into the properties, then reads the
        /// main program's rows through ReadMainProgramSettings. The connection is closed in
        /// finally. A second call reloads everything and replaces db.
        /// </summary>
        public void InitDB()
        {
            #region 初始化数据库
            // First candidate is the BasicDB folder beside the startup folder. With the program
            // started from C:\App\Bin this is C:\App\BasicDB\ZJOpenGC.db3; only when that file is
            // absent is C:\App\Bin\BasicDB tried.
            string dbFile = TBContext.Instance.GetApplicationStartupPath() + "\\..\\BasicDB\\ZJOpenGC.db3";
            if (!System.IO.File.Exists(dbFile))
            {
                dbFile = TBContext.Instance.GetApplicationStartupPath() + "\\BasicDB\\ZJOpenGC.db3";
            }

            // Neither location has the file. This exception is thrown before the try, so it is not
            // wrapped as 读取配置库失败.
            if (!File.Exists(dbFile))
            {
                throw new Exception("未找到数据库文件");
            }

            db = new DB(dbFile, "AlvorioBZBTB", ProviderType.SQLite);
            // Any exception from a query, a decode or a parse below is rethrown as 读取配置库失败 with
            // the original as its inner exception. The finally closes the connection on both
            // paths.
            try
            {
                string configValue;
                // Each row is fetched with its name written into the SQL text. DecryptString
                // decodes it, taking that same name as its second argument; an empty value gives
                // the default instead of a decode.
                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='FileFilter'");
                // With no FileFilter text, the filter is built from SoftWareAreaPrefix with a dot
                // in front. A prefix that decodes to abc gives .abc, and an empty prefix gives
                // just a dot.
                if (string.IsNullOrEmpty(configValue))
                {
                    configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='SoftWareAreaPrefix'");
                    this.FileFilter = "." + DecryptString(configValue.ToString(), "SoftWareAreaPrefix");
                }
                else
                {
                    this.FileFilter = DecryptString(configValue.ToString(), "FileFilter");
                }
                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='Bid_CA类型'");
                // A required row. An empty value makes DecryptString return "", int.Parse then
                // throws FormatException, and the whole load fails as 读取配置库失败.
                Bid_CAType = int.Parse(DecryptString(configValue, "Bid_CA类型"));

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='PDF显示码'");
                PdfDisplayCode = DecryptString(configValue, "PDF显示码");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='PDF打开方式'");
                // OrgPdfOpenType keeps the value as loaded (an opened project sets both). Only
                // PdfOpenType is later rewritten by SwitchPdfOpenType, so the original stays
                // available.
                OrgPdfOpenType = this.PdfOpenType = DecryptString(configValue, "PDF打开方式");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='BZT_CAType'");
                // Unlike Bid_CAType, this one has a fallback: an empty row gives 195, which
                // parses, so a missing row does not stop the load.
                BZT_CAType = int.Parse(DecryptString(configValue, "BZT_CAType", "195"));

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='BZT_PdfOpenType'");
                // An empty row gives the text 195 here, passed through DecryptString's default.
                this.BZT_PdfOpenType = DecryptString(configValue, "BZT_PdfOpenType","195");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='SoftWareArea'");
                // SoftWareArea also names the folder handled at the end of this load, and it is
                // the region GetIsSupportExe compares a project with.
                SoftWareArea = DecryptString(configValue, "SoftWareArea");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='EconZBFileFilter'");
                // These three call Trip3DES directly and only when the row has text, so a missing
                // row leaves the property null rather than "".
                if (!string.IsNullOrEmpty(configValue))
                    EconZBFileFilter = new Trip3DES().DecryptString(configValue, "EconZBFileFilter");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='EconTBFileFilter'");
                if (!string.IsNullOrEmpty(configValue))
                    EconTBFileFilter = new Trip3DES().DecryptString(configValue, "EconTBFileFilter");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='EconBDFileFilter'");
                if (!string.IsNullOrEmpty(configValue))
                    EconBDFileFilter = new Trip3DES().DecryptString(configValue, "EconBDFileFilter");

                
                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='CADType'");
                // CADType falls back to 1 when its row is empty.
                CADType = DecryptString(configValue, "CADType", "1");

                
                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='AreaAliasName'");
                AreaAliasName = DecryptString(configValue, "AreaAliasName");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='IsShowPBBF'");
                // The loaded value, which ReloadBasinInfo may later replace for a region.
                IsShowPBBF = DecryptString(configValue, "IsShowPBBF");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='WordToPdfUrl'");
                WordToPdfUrl = DecryptString(configValue, "WordToPdfUrl");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='ViewHtmlURL'");
                ViewHtmlURL = DecryptString(configValue, "ViewHtmlURL");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='IWebNetMode'");
                // Flags compare the decoded text with "1" exactly: "1" is true, while "0", "",
                // "true" or " 1" are all false.
                IWebNetMode = DecryptString(configValue, "IWebNetMode") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='SignMode'");
                SignMode = DecryptString(configValue, "SignMode");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='BZT_SignMode'");
                BZT_SignMode = DecryptString(configValue, "BZT_SignMode");

                

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='OrgIWebNetMode'");
                // Only the stored parts of OrgIWebNetMode and BZT_IWebNetMode are set here. Their
                // getters still return true whenever IWebNetMode, read above, is true.
                OrgIWebNetMode = DecryptString(configValue, "OrgIWebNetMode") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='BZT_IWebNetMode'");
                BZT_IWebNetMode = DecryptString(configValue, "BZT_IWebNetMode") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='IsSetSignTime'");
                IsSetSignTime = DecryptString(configValue, "IsSetSignTime") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='SwitchSignMode'");
                SwitchSignMode = DecryptString(configValue, "SwitchSignMode");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='AdvancedEdition'");
                AdvancedEdition = DecryptString(configValue, "AdvancedEdition") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='ShowExportZB'");
                ShowExportZB = DecryptString(configValue, "ShowExportZB") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='EnableOFD'");
                EnableOFD = DecryptString(configValue, "EnableOFD") == "1";


                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='ForceStartNancy'");
                ForceStartNancy = DecryptString(configValue, "ForceStartNancy") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='H5CommonSetButton'");
                H5CommonSetButton = DecryptString(configValue, "H5CommonSetButton");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='ThemeType'");
                ThemeType = DecryptString(configValue, "ThemeType");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='FrmHomeType'");
                FrmHomeType = DecryptString(configValue, "FrmHomeType");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='IsSupportBatchSign'");
                IsSupportBatchSign = DecryptString(configValue, "IsSupportBatchSign");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='InitH5PdfOpenType'");
                InitH5PdfOpenType = DecryptString(configValue, "InitH5PdfOpenType");

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='GenDirectoryByFileCatalog'");
                GenDirectoryByFileCatalog = DecryptString(configValue, "GenDirectoryByFileCatalog") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='H5HideLogo'");
                H5HideLogo = DecryptString(configValue, "H5HideLogo") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='IsDraveTroProject'");
                IsDraveTroProject = DecryptString(configValue, "IsDraveTroProject") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='EnableCallEdgeFirst'");
                EnableCallEdgeFirst = DecryptString(configValue, "EnableCallEdgeFirst") == "1";


                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='EnableIWebNetThread'");
                EnableIWebNetThread = DecryptString(configValue, "EnableIWebNetThread") == "1";




                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='IsShowChangBiao'");
                // The explicit "0" default compares as false, just as the "" default of the other
                // flags does.
                IsShowChangBiao = DecryptString(configValue, "IsShowChangBiao", "0") == "1";


                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='IsPreSignValid'");
                IsPreSignValid = DecryptString(configValue, "IsPreSignValid") == "1";

                configValue = db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName='IfHideCADUrlShowCtl'");
                IfHideCADUrlShowCtl = DecryptString(configValue, "IfHideCADUrlShowCtl", "0") == "1";

                // Runs inside the same try, so its queries use this connection, and any failure in
                // them is wrapped and followed by the close in finally.
                ReadMainProgramSettings();


                // Called only after SoftWareArea is loaded, with the startup folder joined to it.
                // When SoftWareArea is "", the path ends in a backslash right after the startup
                // folder.
                DirectoryOpi.Exists(TBContext.Instance.GetApplicationStartupPath() + "\\" + SoftWareArea, true);
                
            }
            catch (Exception exp)
            {
                throw new Exception("读取配置库失败", exp);
            }
            finally
            {
                // Closes on success and failure alike.
                db.CloseConn();
            }
            #endregion
        }

        /// <summary>
        /// 重新加载监测工具信息
        /// </summary>
        /// <param name="DQInfo">监测工具编码</param>
        public void ReloadBasinInfo(string DQInfo,string UseZBTempCode="")
        {
                
            
            // The same two-place search as InitDB. The found file replaces db on this object, and
            // the error text differs, so the two loads can be told apart.
            string dbFile = TBContext.Instance.GetApplicationStartupPath() + "\\..\\BasicDB\\ZJOpenGC.db3";
            if (!System.IO.File.Exists(dbFile))
            {
                dbFile = TBContext.Instance.GetApplicationStartupPath() + "\\BasicDB\\ZJOpenGC.db3";
            }

            if (!File.Exists(dbFile))
            {
                throw new Exception("加载DBBasicInfo时未找到数据库文件");
            }

            db = new DB(dbFile, "AlvorioBZBTB", ProviderType.SQLite);
            try
            {
                // Finds the row whose SoftWare equals DQInfo through a bound parameter. With no
                // row it returns at once, every setting stays as InitDB left it, and finally still
                // closes the connection.
                DataView dv = db.ExecuteDataView("select * from DQBasicInfo where SoftWare=@SoftWare", new P<string>(DQInfo));
                if (dv.Count == 0) return;

                // Only IsShowPBBF is overridden, and only when the table has that column and the
                // first row's value is non-empty. The value is used as stored, without
                // DecryptString, unlike InitDB's copy of the same setting.
                if (dv.ToTable().Columns.Contains("IsShowPBBF") && !string.IsNullOrEmpty(dv[0]["IsShowPBBF"].ToString())) IsShowPBBF = dv[0]["IsShowPBBF"].ToString();
            }
            catch (Exception exp)
            {
                throw new Exception("读取DBBasicInfo数据库信息时失败", exp);
            }
            finally
            {
                db.CloseConn();
            }
        }
        /// <summary>
        /// Tries the short name over all rows before the full name, so a short-name match wins even
        /// when another row's full name matches too. A null name becomes "" and matches only rows
        /// with an empty name.
        /// </summary>
        public static string GetDetectionToolCodeByAreaName(string AreaName)
        {
            DataView dv = GetdvAreaSouse();
            // Doubling single quotes keeps the name inside the RowFilter literal: A'B becomes
            // A''B, which the filter reads back as A'B.
            string escapedName = AreaName == null ? "" : AreaName.Replace("'", "''");
            dv.RowFilter = "AreaSmallName='" + escapedName + "'";
            if (dv.Count == 0)
                dv.RowFilter = "AreaName='" + escapedName + "'";
            // The first row in view order gives the code; "" when neither filter matched.
            if (dv.Count == 0)
                return "";
            else
                return dv[0]["DetectionToolCode"].ToString();
        }
        /// <summary>
        /// Builds a new table from the embedded Area XML on every call, so each caller gets its own
        /// view and can change its RowFilter without affecting others.
        /// </summary>
        public static DataView GetdvAreaSouse()
        {
            DataTable dt = new DataTable();
            dt.Columns.Add("AreaSmallName");
            dt.Columns.Add("AreaCode");
            dt.Columns.Add("AreaBM");
            dt.Columns.Add("AreaName");
            dt.Columns.Add("PlatFormGuid");
            dt.Columns.Add("DetectionToolCode");
            dt.Columns.Add("TelPhone");//服务热线

            XmlDocument xd = new XmlDocument();
            // The XML is the Area resource string. LoadXml throws XmlException if that text is not
            // well-formed, and no row is built.
            xd.LoadXml(RalroTec.Properties.Resources.Area);
            // Each Area element under the ArrayOfArea root becomes one row, in document order.
            XmlNodeList nl = xd.SelectNodes("ArrayOfArea/Area");
            foreach (XmlNode node in nl)
            {
                DataRow dr = dt.NewRow();

                // A child missing from an Area element leaves that column "" through GetNodeValue.
                dr["AreaSmallName"] = GetNodeValue(node, "AreaSmallName");
                dr["AreaCode"] = GetNodeValue(node, "AreaCode");
                dr["AreaName"] = GetNodeValue(node, "AreaName");
                dr["PlatFormGuid"] = GetNodeValue(node, "PlatFormGuid");
                dr["AreaBM"] = GetNodeValue(node, "AreaBM");
                dr["DetectionToolCode"] = GetNodeValue(node, "DetectionToolCode");
                dr["TelPhone"] = GetNodeValue(node, "TelPhone");
                dt.Rows.Add(dr);
            }
            return dt.DefaultView;
        }

        public string GetAllFileFilter(string[] endFilter, bool IsUnJMFile=true)
        {
            return "" ;
        }
        /// <summary>
        /// Null and empty input both skip the decode and give DefaultVal, so an empty string is
        /// never decoded. Other text goes to Trip3DES.DecryptString with Key, and whatever that
        /// throws reaches the caller.
        /// </summary>
        private string DecryptString(object val, string Key, string DefaultVal="")
        {
            if (val == null)
                return DefaultVal;
            else if (string.IsNullOrEmpty(val.ToString()))
                return DefaultVal;
            else
                return new Trip3DES().DecryptString(val.ToString(), Key);
        }
        /// <summary>
        /// Matches child element names without regard to case, by lowering both sides, and returns
        /// the first match's InnerText. A null node or no matching child gives "".
        /// </summary>
        private static string GetNodeValue(XmlNode node,string NodeName)
        {
            if (node == null)
                return "";
            else
            {
                foreach (XmlNode xn in node.ChildNodes)
                {
                    if (xn.Name.ToLower().Equals(NodeName.ToLower()))
                        return xn.InnerText;
                }
                return "";
            }
        }
        /// <summary>
        /// Any query failure yields an empty DataView instead of an exception.
        /// </summary>
        public DataView OpenFBList()
        {
            try
            {
                DataView dr = db.ExecuteDataView("select * from AllowFBList");
                return dr;
            }
            catch
            {
                return new DataView();
            }
            finally
            {
            }
        }

        /// <summary>
        /// Closes the connection after a successful read. On failure it returns an empty view, and
        /// SwitchPdfOpenType then changes nothing.
        /// </summary>
        public DataView GetPdfOpenTypeSwitch()
        {
            try
            {
                DataView dr = db.ExecuteDataView("select * from PdfOpenTypeSwitch");
                db.CloseConn();
                return dr;
            }
            catch
            {
                return new DataView();
            }
        }

        /// <summary>
        /// Applies the PdfOpenTypeSwitch rows to PdfOpenType in view order. A row replaces the
        /// current value when its ReplacedPdfOpenType matches, and OrgPdfOpenType is left
        /// untouched.
        /// </summary>
        public void SwitchPdfOpenType()
        {
            DataView dv = GetPdfOpenTypeSwitch();

            foreach (DataRowView dr in dv)
            {
                // The test uses the value as earlier rows changed it, so rows chain. With rows A
                // to B then B to C, A ends as C; in the reverse order, A ends as B. A DBNull cell
                // never equals the string.
                if (this.PdfOpenType.Equals(dr["ReplacedPdfOpenType"]))
                {
                    this.PdfOpenType = dr["NewPdfOpenType"].ToString();
                }
            }
        }

        #region 属性
        /// <summary>
        /// Plain holders. InitDB, ReloadBasinInfo and ReadCreditServerSettings fill some of them;
        /// any not assigned there start as null, false or 0.
        /// </summary>
        public string T_Hide_HandSign { get; set; }
        public string T_SHOW_QUrl { get; set; }
        public string FileFilter { get; set; }
        public string PdfDisplayCode { get; set; }
        public string PdfOpenType { get; set; }
        public int BZT_CAType
        {
            get { return m_BZT_CAType; }
            set { m_BZT_CAType = value; }
        }


        public string BZT_PdfOpenType { get; set; }
        public string OrgPdfOpenType { get; set; }

        public string EBUS_PdfOpenType { get; set; }
        public string SoftWareArea{get;set; }
        public string EconZBFileFilter { get; set; }
        public string EconTBFileFilter { get; set; }
        public string EconBDFileFilter { get; set; }
        public string T_CADDriver_Url { get; set; }
        public string CADType { get; set; }
        /// <summary>
        /// Filled from the WebServiceIP application setting by the private constructor, "" when
        /// absent. The path constructor leaves it null.
        /// </summary>
        public string WebServiceIP { get; set; }
        /// <summary>
        /// ShowZhiLiaoIP and HuiYuanIP have private setters, and only ReadCreditServerSettings
        /// assigns them.
        /// </summary>
        public string ShowZhiLiaoIP { get; private set; }
        public string HuiYuanIP { get; private set; }
        /// <summary>
        /// A missing row does not leave this at 0: InitDB fails instead, because the value goes
        /// straight to int.Parse.
        /// </summary>
        public int Bid_CAType { get; set; }
        public bool IsShowChangBiao { get; set; }
        public string ThemeType { get; set; }
        public string AreaAliasName { get; private set; }
        public string IsShowPBBF { get; private set; }
        public string WordToPdfUrl { get; private set; }
        public string MP_ServerURL { get; private set; }
        public string AppKey { get; private set; }
        public string AppSecret { get; private set; }
        public string MP_ActiveCodeURL { get; private set; }
        public string XiaQuCode { get; private set; }
        public bool IsSMAlgorithm { get; private set; }
        public string ViewHtmlURL { get; private set; }
        public string T_SHOW_Devtools { get; private set; }
        /// <summary>
        /// Default 120 comes from its backing field.
        /// </summary>
        public int WebServiceTimeout
        {
            get { return m_WebServiceTimeout; }
            set { m_WebServiceTimeout = value; }
        }
        public string T_H5_SignTip { get; private set; }

        /// <summary>
        /// Master switch: while it is true, OrgIWebNetMode and BZT_IWebNetMode read true whatever
        /// was loaded for them.
        /// </summary>
        public bool IWebNetMode { get;private set; }
        public string SignMode { get; set; }

        public string BZT_SignMode { get; set; }
        public bool H5BatchSign { get; private set; }
        public bool H5SaveAsButton { get; private set; }
        public bool EnableOFD { get; private set; }
        public bool OrgIWebNetMode
        {
            get
            {
                //如果全局智能签章，其余接口就都是智能签章
                if (IWebNetMode)
                    return true;
                else
                    return m_OrgIWebNetMode;
            }
            // The setter stores the value even while IWebNetMode is true, so the stored value
            // shows again once IWebNetMode is false after a reload.
            private set
            {
                m_OrgIWebNetMode = value;
            }
        }
        public bool BZT_IWebNetMode
        {
            get
            {
                if (IWebNetMode)
                    return true;
                else
                    return m_BZT_IWebNetMode;
            }
            private set
            {
                m_BZT_IWebNetMode = value;
            }
        }
        public bool IsSetSignTime { get; private set; }
        public string SwitchSignMode { get; private set; }
        public bool AdvancedEdition { get; private set; }

        public bool ShowExportZB { get; private set; }
        public bool EnableAsposeConvert { get; private set; }
        public bool IsNeedShowCatalog
        {
            get { return m_IsNeedShowCatalog; }
            private set { m_IsNeedShowCatalog = value; }
        }
        public bool ForceStartNancy { get; private set; }

        public bool H5HiddenSignContent { get; private set; }
        public string H5CommonSetButton{ get; private set; }
        public bool EnableWPSSuffix { get; set; }

        public string IsSupportBatchSign { get; private set; }
        public bool BatchSignPositionSelect { get; private set; }
        public bool IsDraveTroProject { get; private set; }
        public string InitH5PdfOpenType { get; set; }
        /// <summary>
        /// Each T_ property below reads its application setting afresh on every access and decodes
        /// it with CryptData.DeCode, passing the setting name. An empty setting gives a fixed
        /// default instead, "" for this one.
        /// </summary>
        public  string T_ConfigCompanyName
        {
            get
            {
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_ConfigCompanyName")) ? "" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_ConfigCompanyName"), "T_ConfigCompanyName");
            }
        }
        public string T_IsShowKBinfo
        {
            get
            {
                // An empty setting reads "0"; the next three use the same default.
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_IsShowKBinfo")) ? "0" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_IsShowKBinfo"), "T_IsShowKBinfo");
            }
        }
        public string T_IsShowZBCertName
        {
            get
            {
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_IsShowZBCertName")) ? "0" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_IsShowZBCertName"), "T_IsShowZBCertName");
            }
        }
        public string T_IsShowCACertNo
        {
            get
            {
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_IsShowCACertNo")) ? "0" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_IsShowCACertNo"), "T_IsShowCACertNo");
            }
        }
        
        public string T_IsShowZQName
        {
            get
            {
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_IsShowZQName")) ? "0" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_IsShowZQName"), "T_IsShowZQName");
            }
        }

        public string T_ZBExp
        {
            get
            {
                // An empty setting reads "1", here and for T_BDExp.
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_ZBExp")) ? "1" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_ZBExp"), "T_ZBExp");
            }
        }
        public string T_BDExp
        {
            get
            {
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_BDExp")) ? "1" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_BDExp"), "T_BDExp");
            }
        }

        public string T_ZBFilter
        {
            get
            {
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_ZBFilter")) ? "" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_ZBFilter"), "T_ZBFilter");
            }
        }

        public string T_DYFilter
        {
            get
            {
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_DYFilter")) ? "" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_DYFilter"), "T_DYFilter");
            }
        }

        public string T_BDFilter
        {
            get
            {
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_BDFilter")) ? "" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_BDFilter"), "T_BDFilter");
            }
        }

        public string T_TBFilter
        {
            get
            {
                return string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_TBFilter")) ? "" : new CryptData().DeCode(AppSetting.ConfigGetValue("T_TBFilter"), "T_TBFilter");
            }
        }
        public bool T_HidePrintTBFile
        {
            get
            {
                // False for an empty setting or one that decodes to "0". Any other decoded text,
                // "" included, gives true.
                if (string.IsNullOrEmpty(AppSetting.ConfigGetValue("T_HidePrintTBFile")) || new CryptData().DeCode(AppSetting.ConfigGetValue("T_HidePrintTBFile"), "T_HidePrintTBFile") == "0")
                    return false;
                else
                    return true;
            }
        }
        /// <summary>
        /// The raw setting is parsed without decoding, and the int is widened to long. Empty gives
        /// 1; text that is not a whole number makes Convert.ToInt32 throw FormatException on each
        /// read.
        /// </summary>
        public long MinDiskSize
        {
            get
            {
                if (string.IsNullOrEmpty(AppSetting.ConfigGetValue("MinDiskSize")))
                    return 1;
                else
                    return Convert.ToInt32(AppSetting.ConfigGetValue("MinDiskSize"));
            }
        }

        public bool IfMultipleOpen
        {
            get
            {
                // Compares the raw setting with "1" without decoding, so only the plain text 1
                // turns it on.
                return Convert.ToString(AppSetting.ConfigGetValue("IfMultipleOpen")) == "1" ? true : false;
            }
        }
        public bool GenDirectoryByFileCatalog { get; set; }

        public string InitKeyWord { get; set; }
        public string SmartSignKeyWord { get; set; }
        /// <summary>
        /// Backed by a field starting at "0", unlike the auto-properties, which start null.
        /// </summary>
        public string SmartSignType
        {
            get { return m_SmartSignType; }
            set { m_SmartSignType = value; }
        }

        public bool SpireDocConvert { get; set; }
        public string SmartSignPageRange { get; set; }


        public bool H5HideLogo { get; set; }
        public bool EnableCallEdgeFirst { get; set; }
        public bool EnableIWebNetThread { get; set; }

        /// <summary>
        /// 是否弱化指定功能
        /// </summary>
        /// <param name="type">功能类型</param>
        /// <returns></returns>
        public bool ExistsWeakenedFunctionType(string type)
        {
            return false;
        }
        public bool IsPreSignValid { get; set; }
        /// <summary>
        /// InitDB sets this with a "0" default, so an empty row gives false.
        /// </summary>
        public bool IfHideCADUrlShowCtl 
        {
            get { return m_IfHideCADUrlShowCtl; }
            set { m_IfHideCADUrlShowCtl = value; }
        }

        public bool EnableCultureChange { get; set; }
        /// <summary>
        /// Starts at "0", but InitDB overwrites it with the decoded row, "" when the row is empty.
        /// So the "0" survives only on objects where InitDB did not run, such as those made by the
        /// path constructor.
        /// </summary>
        public string FrmHomeType
        {
            get { return m_FrmHomeType; }
            set { m_FrmHomeType = value; }
        }

        public bool IgnoreBZTCodeParam { get; set; }
        private bool _IfZnSignSizeFixed = false;
        public bool IfZnSignSizeFixed
        {
            get { return _IfZnSignSizeFixed; }
            set { _IfZnSignSizeFixed = value; }
        }
        private bool _forceAsposeConvert = false;
        public bool ForceAsposeConvert
        {
            get { return _forceAsposeConvert; }
            set { _forceAsposeConvert = value; }
        }
        public string ZZ_TradingSystemCode { get; set; }
        public string ZZ_ServiceUrl { get; set; }
        public string ZZ_ClientId { get; set; }
        public string ZZ_ClientSecret { get; set; }
        public string ZZ_SignatureSecret { get; set; }
        public string ZZ_CallBackRequestUrl { get; set; }
        public bool IsEnableGZT { get; set; }
        public string GZTXiaQuCode { get; set; }
        public bool EnableZZAfterSign { get; set; }
        public bool ForceUseWsdlUrl { get; set; }
        #endregion

        #region 主程序调用的成员
        // Members that the main program (026) calls, written from its calls.

        /// <summary>The region and bid template of a project file (the main program reads them from its T_ProjectInfo).</summary>
        public class ProjectInfo
        {
            public string DQInfo { get; set; }
            public string UseZBTempCode { get; set; }
        }

        /// <summary>Whether the user chose the CA mode.</summary>
        public enum CAModeSelected
        {
            NoSelected,
            Off
        }

        /// <summary>
        /// The area code (AreaBM) of an area, by its short name first and then its full name, as
        /// GetDetectionToolCodeByAreaName finds the tool code; "" when no area matches.
        /// </summary>
        public static string GetBMByName(string AreaName)
        {
            DataView dv = GetdvAreaSouse();
            string escapedName = AreaName == null ? "" : AreaName.Replace("'", "''");
            dv.RowFilter = "AreaSmallName='" + escapedName + "'";
            if (dv.Count == 0)
                dv.RowFilter = "AreaName='" + escapedName + "'";
            // The view comes fresh from GetdvAreaSouse, so the RowFilter set above affects no
            // other caller.
            return dv.Count == 0 ? "" : dv[0]["AreaBM"].ToString();
        }

        /// <summary>
        /// Like the other T_ settings: decoded from the application setting on every read, ""
        /// when the setting is empty.
        /// </summary>
        public string T_Area_Name
        {
            get { return DecodeSetting("T_Area_Name"); }
        }

        public string T_SHOW_Logo
        {
            get { return DecodeSetting("T_SHOW_Logo"); }
        }

        public string T_Driver_Name
        {
            get { return DecodeSetting("T_Driver_Name"); }
        }

        public string T_Driver_Version
        {
            get { return DecodeSetting("T_Driver_Version"); }
        }

        public string T_Driver_Check
        {
            get { return DecodeSetting("T_Driver_Check"); }
        }

        /// <summary>
        /// The main program's switches (true only for a row that decrypts to "1") and texts, read
        /// by InitDB from Frame_Config like the settings above; a missing row gives false or "".
        /// TimeoutSecond is a number of seconds, 0 when missing.
        /// </summary>
        public bool IfLightPro { get; private set; }
        public bool IfProjectCheckVip { get; private set; }
        public bool IsShowHomepageNotice { get; private set; }
        public bool NeedStartLogin { get; private set; }
        public bool IfShowTopContact { get; private set; }
        public bool EnableSilentDownLoadAssembly { get; private set; }
        public bool PostHardInfo { get; private set; }
        public bool NeedCheckLogin { get; private set; }
        public bool NeedAutoLogin { get; private set; }
        public bool IsUseCacheInfo { get; private set; }
        public bool IsUploadBugLog { get; private set; }
        public bool IsShowQiaoFaq { get; private set; }
        public bool IsShowCAMode { get; private set; }
        public bool IsNoNetShowDel { get; private set; }
        public bool IsNoNeedSelectPlatform { get; private set; }
        public bool IsMustOffice { get; private set; }
        public bool IsCheckCompanyNameBind { get; private set; }
        public bool IfYBT { get; private set; }
        public bool IfStartGetPerConditions { get; private set; }
        public bool IfNewVIPSystem { get; private set; }
        public bool EnableNationalSupport { get; private set; }
        public bool Timeout2Free { get; private set; }
        public bool IfFailLogin2OutLine { get; private set; }
        public string AdvancedLoginType { get; private set; }
        public string ProjectName { get; private set; }
        public string ExtendFileName { get; private set; }
        public string BQ_OrderUrl { get; private set; }
        public string AdvancedRollImagePath { get; private set; }
        public string BQ_ProductGuid { get; private set; }
        public string ZhQ_Guid { get; private set; }
        public string LightCompareRegName { get; private set; }
        public string BanBenHao { get; private set; }
        public string ZfTBTool { get; private set; }
        public string ToolIcoPath { get; private set; }
        public string ShowAgreement { get; private set; }
        public string ProductMainExe { get; private set; }
        public string BkTitle { get; private set; }
        public string BkDetail { get; private set; }
        public string BkContent { get; private set; }
        public string BQ_Url { get; private set; }
        public string AutoSaveNum { get; private set; }
        public string TopContactUrl { get; private set; }
        public string SysName { get; private set; }
        public string SWB_SoftName { get; private set; }
        public string LightType { get; private set; }
        public string HomeDeskExtInfo { get; private set; }
        public string BqbkAllUrl { get; private set; }
        public string BQ_ToolOrderUrl { get; private set; }
        /// <summary>The name of the region's assembly in the start folder (AreaName.dll) that holds its theme (026's splash).</summary>
        public string AreaName { get; private set; }
        /// <summary>
        /// Text that is not a whole number gives 0 as well, not only a missing row.
        /// </summary>
        public int TimeoutSecond { get; private set; }
        /// <summary>Whether the EpReadFile tool reads the files (Install then has the CA proxy record it).</summary>
        public bool IsUseEpReadFile { get; private set; }

        /// <summary>
        /// The other bid-file types this edition opens besides its own FileFilter, one row each
        /// from the table FileSuffixs: FileFilter (the registry key path of the type), ProjectPrefx
        /// (the region alias its keys are named after), Extend (the extension) and BName (its
        /// name). A fresh view on each call, so callers may set RowFilter.
        /// </summary>
        public DataView GetFileSuffixs()
        {
            try
            {
                // Closes the connection in finally even when the query throws. The exception still
                // reaches the caller, unlike OpenFBList, which swallows it.
                return db.ExecuteDataView("select FileFilter, ProjectPrefx, Extend, BName from FileSuffixs");
            }
            finally
            {
                db.CloseConn();
            }
        }

        private string ConfigValue(string name)
        {
            return DecryptString(db.ExecuteToString("select ConfigValue from Frame_Config where ConfigName=@ConfigName", new P<string>(name)), name);
        }

        /// <summary>
        /// Reads its rows one query at a time on the connection InitDB opened. It has no try of its
        /// own and is called only inside InitDB's try, which wraps its failures and closes the
        /// connection.
        /// </summary>
        private void ReadMainProgramSettings()
        {
            // A flag is true only when the decoded text is exactly "1".
            IfLightPro = ConfigValue("IfLightPro") == "1";
            IfProjectCheckVip = ConfigValue("IfProjectCheckVip") == "1";
            IsShowHomepageNotice = ConfigValue("IsShowHomepageNotice") == "1";
            NeedStartLogin = ConfigValue("NeedStartLogin") == "1";
            IfShowTopContact = ConfigValue("IfShowTopContact") == "1";
            EnableSilentDownLoadAssembly = ConfigValue("EnableSilentDownLoadAssembly") == "1";
            PostHardInfo = ConfigValue("PostHardInfo") == "1";
            NeedCheckLogin = ConfigValue("NeedCheckLogin") == "1";
            NeedAutoLogin = ConfigValue("NeedAutoLogin") == "1";
            IsUseCacheInfo = ConfigValue("IsUseCacheInfo") == "1";
            IsUploadBugLog = ConfigValue("IsUploadBugLog") == "1";
            IsShowQiaoFaq = ConfigValue("IsShowQiaoFaq") == "1";
            IsShowCAMode = ConfigValue("IsShowCAMode") == "1";
            IsNoNetShowDel = ConfigValue("IsNoNetShowDel") == "1";
            IsNoNeedSelectPlatform = ConfigValue("IsNoNeedSelectPlatform") == "1";
            IsMustOffice = ConfigValue("IsMustOffice") == "1";
            IsCheckCompanyNameBind = ConfigValue("IsCheckCompanyNameBind") == "1";
            IfYBT = ConfigValue("IfYBT") == "1";
            IfStartGetPerConditions = ConfigValue("IfStartGetPerConditions") == "1";
            IfNewVIPSystem = ConfigValue("IfNewVIPSystem") == "1";
            EnableNationalSupport = ConfigValue("EnableNationalSupport") == "1";
            Timeout2Free = ConfigValue("Timeout2Free") == "1";
            IfFailLogin2OutLine = ConfigValue("IfFailLogin2OutLine") == "1";
            AdvancedLoginType = ConfigValue("AdvancedLoginType");
            ProjectName = ConfigValue("ProjectName");
            ExtendFileName = ConfigValue("ExtendFileName");
            BQ_OrderUrl = ConfigValue("BQ_OrderUrl");
            AdvancedRollImagePath = ConfigValue("AdvancedRollImagePath");
            BQ_ProductGuid = ConfigValue("BQ_ProductGuid");
            ZhQ_Guid = ConfigValue("ZhQ_Guid");
            LightCompareRegName = ConfigValue("LightCompareRegName");
            BanBenHao = ConfigValue("BanBenHao");
            ZfTBTool = ConfigValue("ZfTBTool");
            ToolIcoPath = ConfigValue("ToolIcoPath");
            ShowAgreement = ConfigValue("ShowAgreement");
            ProductMainExe = ConfigValue("ProductMainExe");
            BkTitle = ConfigValue("BkTitle");
            BkDetail = ConfigValue("BkDetail");
            BkContent = ConfigValue("BkContent");
            BQ_Url = ConfigValue("BQ_Url");
            AutoSaveNum = ConfigValue("AutoSaveNum");
            TopContactUrl = ConfigValue("TopContactUrl");
            SysName = ConfigValue("SysName");
            SWB_SoftName = ConfigValue("SWB_SoftName");
            LightType = ConfigValue("LightType");
            HomeDeskExtInfo = ConfigValue("HomeDeskExtInfo");
            BqbkAllUrl = ConfigValue("BqbkAllUrl");
            BQ_ToolOrderUrl = ConfigValue("BQ_ToolOrderUrl");
            AreaName = ConfigValue("AreaName");
            int seconds;
            // TryParse keeps a bad row from failing the load: "30" gives 30, while "" or "abc"
            // give 0.
            TimeoutSecond = int.TryParse(ConfigValue("TimeoutSecond"), out seconds) ? seconds : 0;
            IsUseEpReadFile = ConfigValue("IsUseEpReadFile") == "1";
        }

        /// <summary>
        /// Reads the setting twice, once for the empty check and once to decode; the name is also
        /// the second argument to DeCode.
        /// </summary>
        private static string DecodeSetting(string name)
        {
            return string.IsNullOrEmpty(AppSetting.ConfigGetValue(name)) ? "" : new CryptData().DeCode(AppSetting.ConfigGetValue(name), name);
        }
        #endregion

        #region 024's pages
        // Members that 024's plug-in pages read, written from those reads.

        /// <summary>
        /// Whether the 清标 work database is a SQLite file (123.db3) rather than an Access one
        /// (123.mdb): the Frame_Config row IsSpliteQB decrypting to "1", as the settings above.
        /// </summary>
        public bool IsSpliteQB
        {
            // Each read runs a new query through ConfigValue on the current db instead of using a
            // value cached at load.
            get { return ConfigValue("IsSpliteQB") == "1"; }
        }

        /// <summary>
        /// The XSD standard that the bid's bill of quantities is checked against ("" for none): the
        /// open project's XSDCode setting (ProjectFileInfo.OpenProject sets it).
        /// </summary>
        public string XSDCheckArea { get; set; } = "";

        /// <summary>
        /// The largest document a page imports, in MB: the Frame_Config row FileSize, as the
        /// settings above; 0 (no document) when the row is missing or not a number.
        /// </summary>
        public int FileSize
        {
            get
            {
                int size;
                // "20" gives 20, while "", "20MB" or a missing row give 0.
                return int.TryParse(ConfigValue("FileSize"), out size) ? size : 0;
            }
        }

        /// <summary>
        /// The encryption level of the bid file (2 and above: the bid is sealed to the tenderer's
        /// encryption certificate, which a project's tender must then carry): the Frame_Config row
        /// JiaMi, as the settings above; 0 when missing.
        /// </summary>
        public int JiaMi
        {
            get
            {
                int level;
                // "2" gives 2 and so counts as sealed; a missing or non-numeric row gives 0.
                return int.TryParse(ConfigValue("JiaMi"), out level) ? level : 0;
            }
        }

        /// <summary>
        /// The region (AreaName) of an area given by its short or full name in the area list
        /// (GetdvAreaSouse); the name itself when no area matches.
        /// </summary>
        public static string GetSoftWareArea(string area, DataView dvArea)
        {
            DataRow row = FindArea(area, dvArea);
            // A null area matches no row and comes back as "" through the ?? operator.
            return row == null ? (area ?? "") : row["AreaName"].ToString();
        }

        /// <summary>The name of the bid-making tool of an area (its AreaName in the area list); "" when no area matches.</summary>
        public static string GetSoftWareName(string area, DataView dvArea)
        {
            DataRow row = FindArea(area, dvArea);
            return row == null ? "" : row["AreaName"].ToString();
        }

        /// <summary>
        /// Walks the view in its current order and under its current RowFilter, testing each row's
        /// short and full names together, without regard to case; the first row matching either
        /// wins. With row 1 named X in full and row 2 short-named X, this returns row 1, whereas
        /// GetBMByName, which tries short names over all rows first, picks row 2.
        /// </summary>
        private static DataRow FindArea(string area, DataView dvArea)
        {
            foreach (DataRowView drv in dvArea)
            {
                if (string.Equals(drv["AreaSmallName"].ToString(), area, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(drv["AreaName"].ToString(), area, StringComparison.OrdinalIgnoreCase))
                    return drv.Row;
            }
            return null;
        }

        /// <summary>The regions (SoftWare) whose projects this tool opens: the rows of DQBasicInfo.</summary>
        public DataView GetSoftWares()
        {
            return db.ExecuteDataView("select * from DQBasicInfo");
        }
        #endregion

        #region 027's credit-data server
        // Settings that 027's GetHuiYuanInfo and ZDYZiLiaoInfo read, written for the build from
        // their reads: the credit (member library) servers are reached through application
        // settings (appSettings of the program's config) of these names; none is set by default.

        /// <summary>
        /// Which key the credit server knows the bidder by: "1" the CA certificate's serial number,
        /// "3" the white dongle's number, "0" none asked beforehand.
        /// </summary>
        public string IsNeedCADogNum { get; set; }

        /// <summary>The certificate kind of the bidder's CA key (as the CA driver takes it).</summary>
        public string Bid_KeyType { get; set; }

        /// <summary>The bid-file upload server; a SOAP one (".asmx") also gives the project's extra fields.</summary>
        public string TBFileUploadIP { get; set; }

        /// <summary>Reads the credit servers' settings: WebServiceIP, ShowZhiLiaoIP, HuiYuanIP, IsNeedCADogNum, Bid_KeyType, TBFileUploadIP.</summary>
        private void ReadCreditServerSettings()
        {
            // The ?? operator turns a missing setting into "", so these six start non-null on the
            // shared instance. Only the private constructor runs this, and it runs before InitDB.
            WebServiceIP = AppSetting.ConfigGetValue("WebServiceIP") ?? "";
            ShowZhiLiaoIP = AppSetting.ConfigGetValue("ShowZhiLiaoIP") ?? "";
            HuiYuanIP = AppSetting.ConfigGetValue("HuiYuanIP") ?? "";
            IsNeedCADogNum = AppSetting.ConfigGetValue("IsNeedCADogNum") ?? "";
            Bid_KeyType = AppSetting.ConfigGetValue("Bid_KeyType") ?? "";
            TBFileUploadIP = AppSetting.ConfigGetValue("TBFileUploadIP") ?? "";
        }
        #endregion

        #region 主程序的版本查找 (026's Program: which installed edition opens a project)
        /// <summary>
        /// The settings of another installed edition of the program, named by its start program
        /// (Start.exe, in the edition's folder or its Lib folder, as Program.GetAllInstalledTools
        /// finds it): the region database of that edition's folder, looked for as InitDB does
        /// (..\BasicDB first, then BasicDB). Only what GetIsSupportExe reads is loaded.
        /// </summary>
        public BasicDB(string startExePath)
        {
            // Quotes are stripped from both ends, and the folder is everything before the last \
            // or /. "C:\Tools\A\Start.exe" gives C:\Tools\A, so C:\Tools\BasicDB is tried before
            // C:\Tools\A\BasicDB. With no separator, Math.Max turns -1 into 0, the folder is "",
            // and both paths start with a backslash.
            string exe = startExePath.Trim('"');
            string folder = exe.Substring(0, Math.Max(0, exe.LastIndexOfAny(new char[] { '\\', '/' })));
            string dbFile = folder + "\\..\\BasicDB\\ZJOpenGC.db3";
            if (!File.Exists(dbFile))
            {
                dbFile = folder + "\\BasicDB\\ZJOpenGC.db3";
            }
            if (!File.Exists(dbFile))
            {
                throw new Exception("未找到数据库文件");
            }
            // This object gets its own DB on the other edition's file; the shared instance's db is
            // not touched.
            db = new DB(dbFile, "AlvorioBZBTB", ProviderType.SQLite);
            try
            {
                // Only these two rows are read, and a failed read propagates unwrapped, since
                // there is no catch. Other properties keep their field defaults (BZT_CAType 195,
                // FrmHomeType "0") or null, and the credit-server settings are not read.
                SoftWareArea = ConfigValue("SoftWareArea");
                AreaAliasName = ConfigValue("AreaAliasName");
            }
            finally
            {
                db.CloseConn();
            }
        }

        /// <summary>
        /// Whether the edition whose settings <paramref name="basicDB"/> holds opens a project of
        /// the region <paramref name="info"/> names (T_ProjectInfo.DQInfo). Program.Main asks each
        /// installed edition twice: first (<paramref name="currentVer"/> false) for the region's own
        /// edition (its SoftWareArea is the region), then for an edition that lists the region
        /// among the ones it also opens (a DQBasicInfo row, the table ReloadBasinInfo reads). A
        /// project without a region is opened by none.
        /// </summary>
        public bool GetIsSupportExe(ProjectInfo info, BasicDB basicDB, bool currentVer)
        {
            // Checked before either branch, so a null info or an empty region gives false in both
            // modes.
            if (info == null || string.IsNullOrEmpty(info.DQInfo))
            {
                return false;
            }
            if (!currentVer)
            {
                // An exact, case-sensitive comparison with the edition's loaded SoftWareArea; no
                // query runs on this path.
                return info.DQInfo == basicDB.SoftWareArea;
            }
            try
            {
                // Queries the other edition's db, not this object's, and closes that connection in
                // finally; any matching row counts.
                return basicDB.db.ExecuteDataView("select SoftWare from DQBasicInfo where SoftWare=@SoftWare", new P<string>(info.DQInfo)).Count > 0;
            }
            finally
            {
                basicDB.db.CloseConn();
            }
        }
        #endregion

        #region 024's GenTouBiaoFile
        /// <summary>
        /// How many encrypted files a bid split into economic and technical parts makes ("1" one for
        /// both, "2" one each): the Frame_Config row TBFileCount, as the settings above.
        /// </summary>
        public string TBFileCount
        {
            // Re-read on each access. A missing row gives "", which equals neither "1" nor "2".
            get { return ConfigValue("TBFileCount"); }
        }

        /// <summary>The version of the bid file's data standard ("V1.0"): the Frame_Config row DataFileVersion.</summary>
        public string DataFileVersion
        {
            // Re-read on each access, "" when the row is missing or empty.
            get { return ConfigValue("DataFileVersion"); }
        }

        /// <summary>Whether the encrypted bid file carries the bidder's certificate information: the Frame_Config row IsNeedTBRCertInfo ("" when the region says nothing).</summary>
        public string IsNeedTBRCertInfo
        {
            get { return ConfigValue("IsNeedTBRCertInfo"); }
        }
        #endregion
    }
}
