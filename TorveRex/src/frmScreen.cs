/*
 * Runs the application's startup sequence behind a themed splash window and hands back a main form
 * when it finishes. The constructor picks the background image and theme styling, and Load fills
 * the labels from configuration and BasicDB. Load may also start the background thread tdOperation
 * (PostInfo), but only for the new tool in the advanced edition. Shown then runs disk, update,
 * component, font, registration, conversion and plug-in checks in order, reporting progress after
 * each one. It then builds Program.MainForm, waits for tdOperation, sets DialogResult.OK and
 * closes. The worker threads share the TBContext, NetConnect, prefectureJsonPath and ReceiveParm
 * state with the UI thread, and many failures end the process through Environment.Exit instead of
 * returning.
 */
using DSkin.Controls;
using DSkin.DirectUI;
using DSkin.Forms;
using AlvorioCtlDSkin;
using AlvorioCtlDSkin.Entities;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.@global;
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.Entities;
using TorveRex.Bizlogic.EntityPro;
using static TorveRex.Bizlogic.Golobal;
using TorveRex.Bizlogic.Helper;
using TorveRex.Bizlogic.Profile;
using TorveRex.Bizlogic.Properties;
using TorveRex.Bizlogic.Service;
using TorveRex.Pro.Base;
using TorveRex.Pro.ProForm;
using TorveRex.Pro.ProForm.Platform;
using LorroLin.CheckPoint;
using ZaldaLio.Common;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ElnoLia;
using Ini = TorveRex.Bizlogic.Ini;

namespace TorveRex
{
    /// <summary>
    /// Borderless 720x470 splash form. Every method reaches shared state through the TBContext
    /// property. DialogResult.OK is set only when Shown runs to the end; other outcomes either
    /// leave the form without a result or terminate the process.
    /// </summary>
    public class frmScreen : DSkinForm
    {
        /// <summary>
        /// Parameterless callback type used to marshal form-showing work (the platform chooser and
        /// the agreement page) onto the UI thread with BeginInvoke.
        /// </summary>
        private delegate void ShowFormDel();

        /// <summary>
        /// Message callback type. It lets the PostInfo worker thread show ShowMsg or
        /// ShowCountDownMsg through Invoke (waits) or BeginInvoke (does not wait).
        /// </summary>
        private delegate void ShowMsgDel(string msg);

        /// <summary>
        /// Assigned only by the static constructor, before any instance exists; it is static and
        /// protected, so subclasses see the same value.
        /// </summary>
        protected static string ProductCode;

        /// <summary>
        /// Path of the encrypted prefecture cache. GetPlatformInfo assigns it before it starts
        /// DoSavePrefecture, which writes to whatever this holds, so the assignment must come
        /// first.
        /// </summary>
        private string prefectureJsonPath = "";

        /// <summary>
        /// Starts true. GetPlatformInfo clears it on the worker thread when no network is found.
        /// DoAutoLogin, PostLog and PostHardWare read it and skip their network work when it is
        /// false.
        /// </summary>
        private bool NetConnect = true;

        /// <summary>
        /// Backing field for the TBContext property. Load, Shown and nearly every helper
        /// dereference it, so it must be assigned before the form loads.
        /// </summary>
        private TBContext bj;

        /// <summary>
        /// Counts DoCheckWord2PDF runs. The repair-and-retry branch fires only when this equals 1,
        /// so the retry happens at most once per form instance.
        /// </summary>
        private int ckeckNum = 0;

        /// <summary>
        /// Stays null unless ThreadOperation starts PostInfo. Shown joins it at the 95% step before
        /// closing.
        /// </summary>
        private Thread tdOperation;

        /// <summary>
        /// Written by WndProc when it handles certain window messages. Shown and AutoRepair compare
        /// it with 10424192 right after an update call to decide whether to stop.
        /// </summary>
        private int ReceiveParm;

        /// <summary>
        /// Designer container. It owns the tooltip and is disposed in Dispose.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Shows "v" plus the version number. Load places it directly to the right of lblAreaName.
        /// </summary>
        protected DSkinLabel lblVersion;

        /// <summary>
        /// Receives the first ★-separated segment of the sCopyRight setting in Load.
        /// </summary>
        protected DSkinLabel lbltechSupport;

        /// <summary>
        /// Shows the area name, or the area alias plus a fixed suffix when no area name is set.
        /// </summary>
        protected DSkinLabel lblAreaName;

        /// <summary>
        /// Progress text that ReportProgress rewrites on each step.
        /// </summary>
        protected DSkinLabel lblProgressMsg;

        /// <summary>
        /// Project name. It auto-ellipsizes, so Load also puts the full name in dSkinToolTip1.
        /// </summary>
        protected DSkinLabel lblPrjName;

        /// <summary>
        /// Receives the last ★-separated segment of the sCopyRight setting.
        /// </summary>
        protected DSkinLabel lblPhone;

        /// <summary>
        /// Logo image. Load hides it when the configured resource does not resolve, and theme "10"
        /// restyles it.
        /// </summary>
        protected DSkinPictureBox picLogo;

        /// <summary>
        /// Driven only through ReportProgress, which clamps its value to 0–100.
        /// </summary>
        protected DSkinProgressBar progressBar1;

        /// <summary>
        /// Holds the tooltip that shows the full, possibly truncated project name.
        /// </summary>
        protected DSkinToolTip dSkinToolTip1;

        /// <summary>
        /// Builds the background image, then the controls, then applies the theme.
        /// InitializeComponent must run before SetThemeView, because SetThemeView restyles controls
        /// that InitializeComponent creates.
        /// </summary>
        public frmScreen()
        {
            // The default Config\Screen.jpg is loaded unconditionally, so a missing file makes
            // Image.FromFile throw and the form is never built.
            Image img = Image.FromFile(Path.Combine(TBContext.Instance.GetApplicationStartupPath(), "Config", "Screen.jpg"));
            ResourceCulture.LanguageType type = ResourceCulture.GetDefaultLanguageType();
            string streamScreenEN = Path.Combine(Application.StartupPath, "Config\\ScreenEN.jpg");
            // The English image replaces the default only when the default language is English and
            // the file exists; otherwise the default stays.
            if (type == ResourceCulture.LanguageType.英文 && File.Exists(streamScreenEN))
            {
                img = Image.FromFile(streamScreenEN);
            }
            InitializeComponent();
            // SetThemeView returns either a theme-specific image or the image it was given,
            // unchanged.
            img = SetThemeView(img);
            Text = BasicDB.Instance.ProjectName;
            BackgroundImage = img;
            BackgroundImageLayout = ImageLayout.Center;
            // User painting with double buffering, so the full-size background image is not
            // redrawn with flicker while progress updates repaint the form.
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.DoubleBuffer, true);
        }

        /// <summary>
        /// Fills labels and icons from configuration and BasicDB, lays out the area/version pair,
        /// and starts the optional background thread last. By Load the window handle exists, so
        /// that thread's Invoke and BeginInvoke calls have a target. It is virtual, so subclasses
        /// can replace this population step.
        /// </summary>
        protected virtual void frmScreen_Load(object sender, EventArgs e)
        {
            // In the advanced edition an App.ico file replaces the designer icon. A logo32
            // resource below can replace it again.
            if (TBContext.BasicDB.AdvancedEdition && File.Exists(Application.StartupPath + "App.ico"))
            {
                base.Icon = new Icon(Application.StartupPath + "App.ico");
            }
            // WelcomeImg falls back to logo. The picture box stays visible only if ResourceHelper
            // returns an image for the name; when neither key is set, picLogo keeps its designer
            // state.
            string welcomeImg = AppSetting.ConfigGetValue("WelcomeImg");
            if (string.IsNullOrEmpty(welcomeImg))
            {
                welcomeImg = AppSetting.ConfigGetValue("logo");
            }
            if (!string.IsNullOrEmpty(welcomeImg))
            {
                Image image = ResourceHelper.getImageFromResource(welcomeImg);
                picLogo.BackgroundImage = image;
                picLogo.Visible = (image != null);
            }
            if (!string.IsNullOrEmpty(AppSetting.ConfigGetValue("logo32")))
            {
                Icon icon = ResourceHelper.getIconFromResource(AppSetting.ConfigGetValue("logo32"));
                if (icon != null)
                {
                    base.Icon = icon;
                }
            }
            Invalidate();
            // Requires sCopyRight in the app settings: if it is missing, Text becomes null and
            // Replace throws. Entity line breaks are removed, and lone carriage-return entities
            // become "*".
            lbltechSupport.Text = ConfigurationManager.AppSettings["sCopyRight"];
            lbltechSupport.Text = lbltechSupport.Text.Replace("&#13;&#10;", "").Replace("&#13;", "*");
            // For "A★B★C", lbltechSupport gets "A" and lblPhone gets "C", and the middle part is
            // not shown. With no ★, both labels get the same whole text.
            string[] strCopyRight = lbltechSupport.Text.Split('★');
            lbltechSupport.Text = strCopyRight[0];
            lblPhone.Text = strCopyRight[strCopyRight.Length - 1];
            lblPrjName.Text = BasicDB.Instance.ProjectName;
            Text = lblPrjName.Text;
            dSkinToolTip1.SetToolTip(lblPrjName, lblPrjName.Text);
            if (!string.IsNullOrEmpty(BasicDB.Instance.T_Area_Name))
            {
                lblAreaName.Text = BasicDB.Instance.T_Area_Name;
            }
            else
            {
                lblAreaName.Text = BasicDB.Instance.AreaAliasName + "电子交易管理系统";
            }
            lblVersion.Text = "v" + BasicDB.Instance.BanBenHao;
            // Centres the area label and version label together as a pair. For example, with a 720
            // width, a 300-wide area label and a 60-wide version label, the area label goes to
            // x=(720-300-60)/2=180 and the version label to x=480. Both keep their own Y values.
            if (lblAreaName.Location.Y > 0)
            {
                lblAreaName.Location = new Point((base.Width - lblAreaName.Width - lblVersion.Width) / 2, lblAreaName.Location.Y);
                lblVersion.Location = new Point(lblAreaName.Location.X + lblAreaName.Width, lblVersion.Location.Y);
            }
            // Theme "1" uses a version background image, so the label gets bottom padding and 8x4
            // extra size, and is refreshed to apply them.
            if (BasicDB.Instance.ThemeType == "1")
            {
                lblVersion.TextInnerPadding = new Padding(0, 0, 0, 4);
                lblVersion.Size = new Size(lblVersion.Width + 8, lblVersion.Height + 4);
                lblVersion.Refresh();
            }
            ResourceCulture.SetUIChanges(this);
            // Any OpenModel other than 0 starts the splash minimised; the checks in Shown still
            // run.
            if (TBContext.OpenModel != 0)
            {
                base.WindowState = FormWindowState.Minimized;
            }
            // Runs last, so PostInfo starts only after the labels and layout are set.
            ThreadOperation();
        }

        /// <summary>
        /// Context shared with the main form, dialogs and helper threads. It must be set before
        /// Load.
        /// </summary>
        public TBContext TBContext
        {
            get
            {
                return bj;
            }
            set
            {
                bj = value;
            }
        }

        /// <summary>
        /// Returns false to block start-up and true to allow it. The checks run in this order: the
        /// dongle (Sense4, then Sense5); clock checks, only when no valid dongle was found and this
        /// is not the new tool; a repository notice; and the dongle's own validity period. IsStart
        /// enables only the near-expiry warning. Several branches show a dialog before returning
        /// false.
        /// </summary>
        internal static bool CheckSoft(bool IsStart, TBContext TBContext)
        {
            bool CheckOk = false;
            bool SenseUSB = false;
            bool needCheckUSB = false;
            Dictionary<string, string> dic = TBContext.GetSense5Module();
            // needCheckUSB is true only when a module dictionary exists and has neither a VIDPID
            // key nor a Serial_number key. A null dictionary leaves it false.
            if (dic != null && !dic.ContainsKey("VIDPID") && !dic.ContainsKey("Serial_number"))
            {
                needCheckUSB = true;
            }
            if (TBContext.IsNeedDog())
            {
                SenseUSB = true;
                string dogNum = "";
                // Sense4 throwing is treated as a missing driver. If the user agrees, the
                // installer starts and the method returns false. If the user declines, execution
                // continues to the Sense5 attempt with CheckOk still false.
                try
                {
                    CheckOk = Sense4.GetDogsInfo(ref dogNum, TBContext.GetDogNum());
                }
                catch
                {
                    if (MsgBox.ShowQuestion("软件需要加密锁,您尚未安装加密锁驱动，是否安装锁的驱动程序?"))
                    {
                        Process.Start(Application.StartupPath + "\\HardwarePci\\SuperSetup.exe");
                        return false;
                    }
                }
                if (!CheckOk)
                {
                    try
                    {
                        // Sense5 is tried only after Sense4 fails. When needCheckUSB is set, a
                        // Sense5 failure returns false at once and skips the clock checks below.
                        CheckOk = Sense5.GetDogsInfo(ref dogNum, dic);//转换为 sense5 加密锁，获取序列号
                        if (needCheckUSB && CheckOk == false)
                        {
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Info("获取Sense5加密锁出错：" + ex.ToString());
                        if (ex.Message.Contains("没有找到"))
                        {
                            MsgBox.ShowInformation("软件需要加密锁,请连接加密锁");
                        }
                        return false;
                    }
                }
                // IsValidVersion is cleared only on failure, never set to true here. DogNum is
                // stored even when empty.
                if (!CheckOk)
                {
                    TBContext.IsValidVersion = false;
                }
                TBContext.DogNum = dogNum;
            }


            // When IsNeedDog() is false, CheckOk stays false, so this clock-based block also runs
            // for installations that need no dongle (unless IsNewBQTool).
            if (!CheckOk && !TBContext.IsNewBQTool)
            {
                // GetTime() must return a parseable date; DateTime.Parse throws out of CheckSoft
                // otherwise. A current time past that date ends the check with the context's tip
                // text.
                if (DateTime.Now > DateTime.Parse(TBContext.GetTime()))
                {
                    MsgBox.ShowInformation(TBContext.GetTips());
                    return false;
                }
                // A clock earlier than the executable's creation time means the clock is behind
                // the install, so start-up is refused.
                if (DateTime.Now < new FileInfo(Application.ExecutablePath).CreationTime)
                {
                    new MsgTipsForStart(MsgTipsForStart.MsgType.CheckTime).ShowDialog();
                    return false;
                }
                // Reads the default value of a fixed CLSID subkey. If that value parses to a date
                // later than now, start-up is refused. A value that fails to parse leaves
                // DateTime.MinValue, which passes.
                RegistryKey subKey = Registry.ClassesRoot.OpenSubKey("CLSID", true).OpenSubKey("{5D45B8C6-69C1-41a7-98F7-D91F880D12E9}", true);
                if (subKey != null)
                {
                    object GetTimeData = subKey.GetValue("");
                    if (GetTimeData != null)
                    {
                        DateTime value;
                        DateTime.TryParse(GetTimeData.ToString(), out value);
                        if (DateTime.Now < value)
                        {
                            new MsgTipsForStart(MsgTipsForStart.MsgType.CheckTime).ShowDialog();
                            return false;
                        }
                    }
                }
                // Builds a path under the Windows directory's drivers folder. An existing,
                // non-empty file there holds an encoded date that is checked like the registry
                // value.
                string timePath = ComFunction.GetWinDir() + "\\" + "System32\\drivers\\etc\\DeleteThis".Replace("This", "");
                if (File.Exists(timePath))
                {
                    string timeString = File.ReadAllText(timePath);
                    if (!string.IsNullOrEmpty(timeString))
                    {
                        try
                        {
                            timeString = CryptData.DecodeJson(timeString, "AlvorioID");
                            DateTime timeDate = DateTime.Now;
                            // timeDate starts at Now, but a failed TryParse overwrites it with
                            // DateTime.MinValue, so unparsable content passes the comparison.
                            DateTime.TryParse(timeString, out timeDate);
                            if (DateTime.Now < timeDate)
                            {
                                new MsgTipsForStart(MsgTipsForStart.MsgType.CheckTime).ShowDialog();
                                return false;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("check drivers Encode file error", ex);
                            File.Delete(timePath);
                            timeString = CryptData.EncodeJson(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), "AlvorioID");
                            File.WriteAllText(timePath, timeString);
                        }
                    }
                }
                // Only with a network connection. If the local clock is more than 5 days behind
                // server time (for example, local day 4 against server day 10, and 4 < 10-5), the
                // system date is set to server time and start-up still returns false.
                if (ComFunction.IsNetConnect())
                {
                    DateTime dt = ComFunction.DataStandardTime(5);
                    if (DateTime.Now < dt.AddDays(-5.0))
                    {
                        new MsgTipsForStart(MsgTipsForStart.MsgType.CheckTime).ShowDialog();
                        ComFunction.SetSysDate(dt);
                        return false;
                    }
                }
                // Days truncates, so an expiry 4 days 23 hours away gives 4 and triggers the
                // warning. The non-short-circuit & evaluates both operands, and only calls with
                // IsStart true warn.
                TimeSpan checkTime = DateTime.Parse(TBContext.GetTime()) - DateTime.Now;
                if ((checkTime.Days < 5) & IsStart)
                {
                    MsgBox.ShowInformation("软件即将失效，请联系我们！");
                }
                // Reached only when the dongle path ran and failed, and the module dictionary had
                // an identifying key.
                if (SenseUSB && !needCheckUSB)
                {
                    MsgBox.ShowInformation("加密锁有效期即将到期！");
                }
            }

            // A non-empty repository notice is shown, but it never blocks start-up.
            string need_Msg_ProjectMst = ComFunction.GetRepositoryFile();
            if (!string.IsNullOrEmpty(need_Msg_ProjectMst))
            {
                MsgBox.ShowInformation(need_Msg_ProjectMst);
            }
            // Checks the dongle's own validity period (YXQ) through Sense5 first. An empty Sense5
            // result allows start-up at once. A Sense5 exception falls back to Sense4, where an
            // empty result blocks with either the module's ErrorTips2 text or a fixed error.
            if (TBContext.IsNeedCheckYXQ() && !needCheckUSB)
            {
                string yxq;
                Dictionary<string, string> dic2 = TBContext.GetSense5Module();
                try
                {
                    yxq = new Sense5().GetProductYXQ(dic2);
                    if (string.IsNullOrEmpty(yxq))
                    {
                        return true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Info(ex.ToString());
                    yxq = new Sense4().GetProductYXQ(TBContext.GetDogNum(), false);
                    if (string.IsNullOrEmpty(yxq))
                    {
                        if (dic2 != null && dic2.ContainsKey("ErrorTips2"))
                        {
                            MsgBox.ShowError(dic2["ErrorTips2"]);
                        }
                        else
                        {
                            MsgBox.ShowError("获取加密锁自身的有效期为空！");
                        }
                        return false;
                    }
                }
                DateTime dtYxq = DateTime.Now;
                // A YXQ string that fails to parse becomes DateTime.MinValue and is rejected as
                // already expired.
                DateTime.TryParse(yxq, out dtYxq);
                if (dtYxq < DateTime.Now)
                {
                    MsgBox.ShowError("该加密锁自身的有效期小于当前时间");
                    return false;
                }
                // Inside the last 30 days it warns and still allows start-up. The day count is
                // truncated, so 12.7 days left is shown as 12.
                if (dtYxq < DateTime.Now.AddDays(30.0))
                {
                    int checkTime2 = (int)(dtYxq - DateTime.Now).TotalDays;
                    MsgBox.ShowWarning("该加密锁自身的有效期将在" + checkTime2.ToString() + "天后到期，请尽快联系客服续期！");
                    return true;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs the ordered start-up pipeline on the UI thread, reporting fixed percentages. Early
        /// returns leave the form open with no DialogResult. Each later step relies on an earlier
        /// one: SetDSkinConfig sets the theme type and LoadAssembly fills FormTypelst before
        /// SetMainFormInstance builds the main form.
        /// </summary>
        private void frmScreen_Shown(object sender, EventArgs e)
        {
            // excludeBq=true skips the agreement for the new tool here; for that tool
            // GetPlatformInfo shows it later.
            ShowAgreementPage(true);
            // Hardware posting and the word-conversion and registration checks run on their own
            // threads and are not awaited. Only tdOperation is joined below.
            ThreadPostHardWare();
            PostWindowsBugLog();
            if (TBContext.BasicDB.IfStartGetPerConditions)
            {
                PerCondition perCondition = new PerCondition();
                perCondition.Init(TBContext);
                perCondition.GetMsgPerConfig("", "");
            }
            ReportProgress(5, "正在检查磁盘空间...");
            CheckDiskSize();
            ReportProgress(10, "正在检查程序全量更新...");
            // Full update check. If ReceiveParm holds 10424192 afterwards, the silent-download
            // marker section is removed and Shown stops without a result.
            new UpdateThread().SoftUpdate("-update -p", TBContext.Area, this);
            if (ReceiveParm == 10424192)
            {
                DeleteIniSilenceId();
                return;
            }
            ReportProgress(20, "正在检查程序部分组件...");
            // When the version check fails, the method returns early, so fonts, plug-ins and the
            // main form are never set up.
            if (!CheckInstallationIntegrity())
            {
                return;
            }
            ReportProgress(25, "正在检查更新字体文件...");
            ComFunction.InstallFont("Config\\Font.txt", "Client\\Font");
            ComFunction.InstallFont("Config\\FontBold.txt", "Client\\FontBold");
            ReportProgress(28, "正在检查注册文件服务...");
            CheckRegFileService();
            SetDSkinConfig();
            ReportProgress(50, "正在检查Word组件文件...");
            try
            {
                // The flag is cleared before the worker thread starts and only that thread sets it
                // to true, so anything that reads it before the check completes sees false. The
                // catch swallows any failure to start the thread.
                ComFunction.CanWord2PDF = false;
                CheckWord2PDFService();
            }
            catch (Exception) { }
            ReportProgress(60, "正在加载插件信息...");
            // Must precede GenControlHtml and SetMainFormInstance, which consume the FormTypelst
            // and ThemeTypelst registrations it fills.
            LoadAssembly();
            ReportProgress(70, "正在初始生成Html程序...");
            TBContext.GenControlHtml();
            ReportProgress(80, "正在加载主程序界面...");
            SetMainFormInstance();
            // Polls Join every 50 ms and pumps messages between polls. PostInfo calls Invoke,
            // which waits on the UI thread, so a blocking Join here would stall both threads.
            if (tdOperation != null)
            {
                ReportProgress(95, "正在完成登录...");
                while (!tdOperation.Join(50))
                {
                    Application.DoEvents();
                }
            }
            ReportProgress(100, "完成");
            base.DialogResult = DialogResult.OK;
            Close();
        }

        /// <summary>
        /// Creates the main form instance in Program.MainForm. The advanced edition may first
        /// attempt automatic or token login and, for the light edition, load the VIP area list from
        /// the service or its encrypted cache. It then picks frmHomeTab for the new tool and
        /// frmHomePro otherwise; the basic edition gets frmHome.
        /// </summary>
        private void SetMainFormInstance()
        {
            if (TBContext.BasicDB.AdvancedEdition)
            {
                // Automatic login is attempted here only when it is enabled, the edition is not
                // the light one, and no explicit start-up login is required.
                if (BasicDB.Instance.NeedAutoLogin && !BasicDB.Instance.IfLightPro && !BasicDB.Instance.NeedStartLogin)
                {
                    DoAutoLogin();
                }
                if (BasicDB.Instance.IfLightPro)
                {
                    Service_LoginPro service_LoginPro = new Service_LoginPro(new Dictionary<string, object>
					{
						{
							"Operation",
							"GetAllArea"
						}
					});
                    // The same App.ini cache file is read by GetPlatformInfo as a PrefectureInfo.
                    // Here it is deserialised as a list of VipProductInfo, and any failure is
                    // swallowed, leaving the list null.
                    string prefectureJson = Application.StartupPath + "\\Config\\App.ini";
                    Log.Error("查询需要登录公共平台的城市VIP");
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    TBContext.AllVipProduct = service_LoginPro.GetAllAreaVipList();
                    sw.Stop();
                    // TimeoutSecond is in seconds. With 10, a call that takes 10000 ms or longer
                    // counts as a timeout even if it returned data, and DoAutoLogin then runs
                    // whatever the earlier conditions were.
                    if (sw.ElapsedMilliseconds >= BasicDB.Instance.TimeoutSecond * 1000)
                    {
                        TBContext.IfInterfaceFail = true;
                        Log.Error("查询需要登录公共平台的城市VIP,耗时超时");
                        DoAutoLogin();
                    }
                    if (TBContext.AllVipProduct == null)
                    {
                        try
                        {
                            if (File.Exists(prefectureJson))
                            {
                                string temp = File.ReadAllText(prefectureJson);
                                string decryptstring = new Trip3DES().DecryptString(temp, "Alvorio3DesKey");
                                TBContext.AllVipProduct = JSONHelper.DeserializeObject<List<VipProductInfo>>(decryptstring);
                            }
                        }
                        catch { }
                    }
                    // Exits only when no list could be obtained, the interface is marked failed,
                    // and either login did not fail or timeout-to-free mode is off.
                    if (TBContext.AllVipProduct == null && TBContext.IfInterfaceFail && (!TBContext.LoginInterfaceFail || !BasicDB.Instance.Timeout2Free))
                    {
                        MsgBox.ShowInformation("服务器连接超时，请检查您的网络是否正常！");
                        Environment.Exit(0);
                    }
                    // Runs after the VIP list is loaded, so a pending token is consumed here
                    // unless DoAutoLogin already cleared it.
                    if (!string.IsNullOrEmpty(TBContext.LoginToken))
                    {
                        DoTokenLogin();
                    }
                }
                if (TBContext.IsNewBQTool)
                {
                    Program.MainForm = new frmHomeTab(TBContext);
                    return;
                }
                Program.MainForm = new frmHomePro(TBContext);
                return;
            }
            else
            {
                Program.MainForm = new frmHome(TBContext);
            }
        }

        /// <summary>
        /// Single-use token login. The token is decrypted and cleared before the user lookup, so
        /// later calls skip it even if the lookup fails. If decryption itself throws, the token
        /// stays set and the error is only logged.
        /// </summary>
        protected void DoTokenLogin()
        {
            if (!string.IsNullOrEmpty(TBContext.LoginToken))
            {
                try
                {
                    string tempToken = new Trip3DES().DecryptString(TBContext.LoginToken, "Alvorio3DesKey");
                    TBContext.LoginToken = string.Empty;
                    string message = "";
                    if (ProLoginHelper.GetUserDetail(tempToken, "", "", ref message))
                    {
                        // A successful lookup marks the global user as logged in with fixed
                        // CAOrUserLog "1" and LoginType "0".
                        TBTool_User gUser = AdvanceTBGlobalInfo.gUser;
                        gUser.CAOrUserLog = "1";
                        gUser.LoginType = "0";
                        AdvanceTBGlobalInfo.gUser.IsLogin = true;
                    }
                }
                catch (Exception ex)
                {
                    Log.Error("Token登录失败:", ex);
                }
            }
        }

        /// <summary>
        /// Tries the token, then cached user info, then saved credentials from Global\Login.ini.
        /// Each stage returns early, and all but the token stage need NetConnect.
        /// </summary>
        protected void DoAutoLogin()
        {
            DoTokenLogin();
            // The cache path sets CAOrUserLog and LoginType but not IsLogin, and returns before
            // the saved-credential path.
            if (BasicDB.Instance.IsUseCacheInfo && CacheUserHelper.GetCacheUserInfo())
            {
                TBTool_User gUser = AdvanceTBGlobalInfo.gUser;
                gUser.CAOrUserLog = "1";
                gUser.LoginType = "0";
                return;
            }
            if (!NetConnect)
            {
                return;
            }
            string path = AppDomain.CurrentDomain.BaseDirectory + "Global\\Login.ini";
            // An AutoLogin value of "0" is what enables the saved-credential path; any other value
            // skips it.
            if (RWIniHelper.ReadValue("Global", "AutoLogin", path) == "0")
            {
                string dicStirng = RWIniHelper.ReadAllValue("Global", "AutoLoginContent", path);
                if (!(dicStirng == ""))
                {
                    // Deserialisation and the three key lookups sit outside the try, so malformed
                    // JSON or a missing XZQHDM, LoginName or PassWord key escapes to the caller.
                    Dictionary<string, string> dic = JSONHelper.DeserializeObject<Dictionary<string, string>>(dicStirng);
                    string xzqhdm = dic["XZQHDM"];
                    string loginName = dic["LoginName"];
                    string passWord = dic["PassWord"];
                    try
                    {
                        string message = "";
                        if (!ProLoginHelper.GetUserDetail(xzqhdm, loginName, "", ref message))
                        {
                            return;
                        }
                        // The stored password must equal the PassWord value fetched for the user
                        // exactly, or login stops silently.
                        if (!(AdvanceTBGlobalInfo.gUser.Password == passWord))
                        {
                            return;
                        }
                        if (BasicDB.Instance.NeedCheckLogin)
                        {
                            string iLineStatus = "";
                            string iStatusCode = "";
                            // When the check is enabled, a line status of "0" aborts the login.
                            ProLoginHelper.CheckLoginStatus(xzqhdm, ref iLineStatus, ref iStatusCode);
                            if (iLineStatus == "0")
                            {
                                return;
                            }
                        }
                        TBTool_User gUser = AdvanceTBGlobalInfo.gUser;
                        gUser.CAOrUserLog = "1";
                        gUser.LoginType = "0";
                        AdvanceTBGlobalInfo.gUser.IsLogin = true;
                        string iReMsg = "";
                        string iStatus = "";
                        ProLoginHelper.RecordUserLoginTime(xzqhdm, ref iReMsg, ref iStatus);
                        // Only when binding is required and the logged-in user has neither a
                        // confirmation nor a company name. If the binding dialog still leaves both
                        // missing, the user is logged out again.
                        if (TBContext.BasicDB.IsCheckCompanyNameBind && AdvanceTBGlobalInfo.gUser.IsLogin && !AdvanceTBGlobalInfo.gUser.BQCompanyConfirm && string.IsNullOrEmpty(AdvanceTBGlobalInfo.gUser.BQCompanyName))
                        {
                            frmBindCompany frmBindCompany = TBContext.GetExtType<frmBindCompany>();
                            frmBindCompany.TBContext = TBContext;
                            frmBindCompany.ShowDialog(this);
                            if (AdvanceTBGlobalInfo.gUser.IsLogin && !AdvanceTBGlobalInfo.gUser.BQCompanyConfirm && string.IsNullOrEmpty(AdvanceTBGlobalInfo.gUser.BQCompanyName))
                            {
                                string userGuid = AdvanceTBGlobalInfo.gUser.UserGuid;
                                string logoutMessage = "";
                                ProLoginHelper.UserLogout(userGuid, ref logoutMessage);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("自动登录异常" + ex.Message.ToString());
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the form-type registry from DLLs in the start-up folder and then in the area
        /// subfolder. Directory.GetFiles throws if the area folder does not exist. Types that
        /// derive from BaseForm or IRunner and carry TBUIAttribute are registered by DisplayType.
        /// Progress moves from 60 towards 70 without delays.
        /// </summary>
        private void LoadAssembly()
        {
            TBContext.FormTypelst.Clear();
            ArrayList files = new ArrayList();
            files.AddRange(Directory.GetFiles(Application.StartupPath, "*.dll", SearchOption.TopDirectoryOnly));
            files.AddRange(Directory.GetFiles(Application.StartupPath + "\\" + TBContext.Area, "*.dll", SearchOption.TopDirectoryOnly));
            int i = 0;
            foreach (string dllPath in files)
            {
                // i grows by the rounded 100/Count per file. With 3 files the step is 33 and the
                // reports are 60, 63 and 66. Convert.ToInt32 rounds half to even, so 40 files give
                // a step of 2.
                ReportProgress(60 + i / 10, "正在加载插件信息...", false);
                i += Convert.ToInt32(100.0 / (double)files.Count);
                // Only files whose name starts with the fixed prefix are loaded, and paths
                // containing the excluded library name are skipped.
                if (!dllPath.Contains("公共规范文档库") && Path.GetFileName(dllPath).StartsWith("投标文件制作"))
                {
                    try
                    {
                        Type[] types = Assembly.LoadFrom(dllPath).GetTypes();
                        foreach (Type type in types)
                        {
                            if (ComFunction.IsBaseOfType(type, typeof(BaseForm)) || ComFunction.IsBaseOfType(type, typeof(IRunner)))
                            {
                                object[] objAttrs = type.GetCustomAttributes(typeof(TBUIAttribute), inherit: true);
                                if (objAttrs == null || objAttrs.Length == 0)
                                {
                                    continue;
                                }
                                object[] uiAttributes = objAttrs;
                                for (int j = 0; j < uiAttributes.Length; j++)
                                {
                                    TBUIAttribute uiAttribute = (TBUIAttribute)uiAttributes[j];
                                    string displayType = uiAttribute.DisplayType;
                                    // The first type to claim a DisplayType wins, unless a later
                                    // attribute sets ReplaceBZB. Start-up-folder DLLs are
                                    // enumerated first, so an area DLL can override a default only
                                    // through ReplaceBZB.
                                    if (!TBContext.FormTypelst.ContainsKey(displayType))
                                    {
                                        TBContext.FormTypelst.Add(displayType, type);
                                    }
                                    else if (uiAttribute.ReplaceBZB)
                                    {
                                        TBContext.FormTypelst[displayType] = type;
                                    }
                                }
                            }
                            // Every file reaching here already starts with this text, so every
                            // type in a loaded assembly, not only registered forms, is passed to
                            // LoadThemeType.
                            if (Path.GetFileName(dllPath).Contains("投标文件制作"))
                            {
                                LoadThemeType(type);
                            }
                        }
                    }
                    catch (Exception ex2)
                    {
                        // Errors whose message contains the assembly-load text are skipped
                        // silently; others are logged. One bad DLL stops only the rest of that
                        // file.
                        if (!ex2.Message.Contains("加载程序集"))
                        {
                            Log.Error("加载程序集异常：", ex2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Compares the installed certificate driver version, read from an ini file in the Windows
        /// directory, with T_Driver_Version. It acts only when T_Driver_Check is empty. A bundled
        /// installer is launched and the process exits; without the installer, a dialog is shown
        /// and the result is Cancel.
        /// </summary>
        private void CheckCAControl()
        {
            string driverPath = ComFunction.GetWinDir() + "\\" + TBContext.BasicDB.T_Driver_Name;
            string downLoadPath = Application.StartupPath + "\\Driver\\立方体_国密driverTool.exe";
            if (string.IsNullOrEmpty(TBContext.BasicDB.T_Driver_Check))
            {
                if (File.Exists(driverPath))
                {
                    Ini ini1 = new Ini(driverPath);
                    // "V1.2.3" becomes "1.2.3" before parsing. An empty or malformed Version entry
                    // makes the Version constructor throw.
                    string oldDriverVersion = ini1.GetValue("Version", "Version", "").ToString().ToLower()
                            .Replace("v", "");
                    string newDriverVersion = TBContext.BasicDB.T_Driver_Version;
                    newDriverVersion = newDriverVersion.ToLower().Replace("v", "");
                    if (new Version(oldDriverVersion) < new Version(newDriverVersion))
                    {
                        if (FileOpi.Exists(downLoadPath))
                        {
                            MsgBox.ShowWarning("检验到当前数字证书驱动版本偏低，请重新安装~");
                            Process process = new Process();
                            process.StartInfo.FileName = downLoadPath;
                            process.Start();
                            Environment.Exit(0);
                        }
                        else
                        {
                            Hide();
                            new InstallNewQD().ShowDialog();
                            DialogResult = DialogResult.Cancel;
                        }
                        return;
                    }
                }
                else
                {
                    if (FileOpi.Exists(downLoadPath))
                    {
                        MsgBox.ShowWarning("检测到当前环境未安装数字证书驱动，请重新安装~");
                        Process installerProcess = new Process();
                        installerProcess.StartInfo.FileName = downLoadPath;
                        installerProcess.Start();
                        Environment.Exit(0);
                        return;
                    }
                    MsgBox.ShowWarning("检测到当前环境未安装数字证书驱动，请重新安装~");
                    Hide();
                    new InstallQD().ShowDialog();
                    DialogResult = DialogResult.Cancel;
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false only when the basic database version check fails. When VerifyNew succeeds,
        /// repair runs in the background and true is returned at once; otherwise the repair result
        /// is awaited.
        /// </summary>
        private bool CheckInstallationIntegrity()
        {
            if (!CheckVerHelper.CheckBasicDBVersion())
            {
                return false;
            }
            if (CheckVerHelper.VerifyNew())
            {
                Task.Factory.StartNew(AutoRepair);
                return true;
            }
            return AutoRepair();
        }

        /// <summary>
        /// Incremental update ("-n"). Exceptions are logged and still return true, so start-up
        /// continues. When ReceiveParm shows 10424192 afterwards, the process exits.
        /// </summary>
        private bool AutoRepair()
        {
            try
            {
                new UpdateThread().SoftUpdate("-update -n", TBContext.Area, this);
                if (ReceiveParm == 10424192)
                {
                    Environment.Exit(0);
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                Log.Error("更新组件库异常：" + ex.ToString());
                return true;
            }
        }

        /// <summary>
        /// Starts the conversion check in a single-threaded apartment and does not wait for it.
        /// CanWord2PDF is updated later from that thread.
        /// </summary>
        private void CheckWord2PDFService()
        {
            Thread checkWordThread = new Thread(DoCheckWord2PDF);
            checkWordThread.SetApartmentState(ApartmentState.STA);
            checkWordThread.Start();
        }

        /// <summary>
        /// Writes the embedded empty document to a GUID-named temp file in Client and converts it
        /// to PDF with conversion timeout 3000. An empty error string means success. Both temp
        /// files are deleted afterwards whatever the outcome.
        /// </summary>
        private void DoCheckWord2PDF()
        {
            string guid = Guid.NewGuid().ToString();
            string tempPath = Application.StartupPath + "\\Client\\";
            string tempDocPath = tempPath + guid + ".doc";
            string tempPDFPath = tempPath + guid + ".pdf";
            try
            {
                DirectoryOpi.Exists(tempPath, isCreate: true);
                ckeckNum++;
                File.WriteAllBytes(tempDocPath, Resources.EmptyDoc);
                string convertError = new ZtbFileExternalProxy().ConvertFile2PDF(tempDocPath, tempPDFPath, Landscape: false, isPageSizeA3: false, ShowDialog: false, IsShowProcess: false, "doc", 3000, IsConvertCheck: true, IsNoticeLink: true);
                if (!string.IsNullOrEmpty(convertError))
                {
                    ComFunction.CanWord2PDF = false;
                    Log.Error("软件启动前期试用Word服务，检测失败，原因：" + convertError);
                }
                else
                {
                    ComFunction.CanWord2PDF = true;
                }
            }
            catch (Exception ex2)
            {
                Log.Error("软件启动前期试用Word服务，检测失败，原因：" + ex2.ToString());
            }
            finally
            {
                Log.Info("第" + ckeckNum.ToString() + "次：检测Word转PDF 是否成功:" + ComFunction.CanWord2PDF.ToString());
                try
                {
                    FileOpi.Delete(tempDocPath);
                    FileOpi.Delete(tempPDFPath);
                }
                catch (Exception)
                {
                }
            }
            // On the first failure only, it runs the repair tool with "-cw", waits for it, and
            // repeats the whole check once. ckeckNum is then 2, so the repeat cannot recurse
            // again.
            if (!ComFunction.CanWord2PDF && ckeckNum == 1)
            {
                try
                {
                    Process proc = new Process();
                    string exeName = Application.StartupPath + "\\CAControl" + "\\立方体修复工具.exe";
                    proc.StartInfo.FileName = exeName;
                    proc.StartInfo.Arguments = "-cw";
                    proc.Start();
                    proc.WaitForExit();
                    proc.Close();
                    proc.Dispose();
                    DoCheckWord2PDF();
                }
                catch (Exception ex)
                {
                    Log.Error("Word组件检查出错：" + ex.ToString());
                }
            }
            // When Office is mandatory and conversion still fails, the error dialog is shown
            // modally from this worker thread.
            if (TBContext.BasicDB.IsMustOffice && !ComFunction.CanWord2PDF)
            {
                new OfficeError().ShowDialog();
            }
        }

        /// <summary>
        /// Starts the file-association registration on a single-threaded-apartment thread that
        /// Shown does not wait for.
        /// </summary>
        private void CheckRegFileService()
        {
            Thread checkRegFileThread = new Thread(DoCheckRegFile);
            checkRegFileThread.SetApartmentState(ApartmentState.STA);
            checkRegFileThread.Start();
        }

        /// <summary>
        /// Resolves each template path, falling back to its _Win10 variant when the primary file is
        /// absent; the fallback's existence is not checked. Builds a display-name-to-extension
        /// filter map and hands everything to the installer. Any exception is logged at info level
        /// and swallowed.
        /// </summary>
        private void DoCheckRegFile()
        {
            try
            {
                string OfficeMsoFilepath = Application.StartupPath + "\\Config\\OfficeTemplate.dll";
                if (!File.Exists(OfficeMsoFilepath))
                {
                    OfficeMsoFilepath = Application.StartupPath + "\\Config\\OfficeTemplate_Win10.dll";
                }
                string WordTemplatePath = Application.StartupPath + "\\Config\\WordTemplate.mso";
                if (!File.Exists(WordTemplatePath))
                {
                    WordTemplatePath = Application.StartupPath + "\\Config\\WordTemplate_Win10.mso";
                }
                string OfficeMsoFilepathEN = Application.StartupPath + "\\Config\\OfficeTemplateEN.dll";
                if (!File.Exists(OfficeMsoFilepathEN))
                {
                    OfficeMsoFilepathEN = Application.StartupPath + "\\Config\\OfficeTemplateEN_Win10.dll";
                }
                string WordTemplatePathEN = Application.StartupPath + "\\Config\\WordTemplateEN.mso";
                if (!File.Exists(WordTemplatePathEN))
                {
                    WordTemplatePathEN = Application.StartupPath + "\\Config\\WordTemplateEN_Win10.mso";
                }
                string OfficeMsoFilepathBjt = Application.StartupPath + "\\Config\\OfficeTemplate_Bjt.dll";
                if (!File.Exists(OfficeMsoFilepathBjt))
                {
                    OfficeMsoFilepathBjt = Application.StartupPath + "\\Config\\OfficeTemplate_Bjt_Win10.dll";
                }
                string WordTemplatePathBjt = Application.StartupPath + "\\Config\\WordTemplate_Bjt.mso";
                if (!File.Exists(WordTemplatePathBjt))
                {
                    WordTemplatePathBjt = Application.StartupPath + "\\Config\\WordTemplate_Bjt_Win10.mso";
                }
                Dictionary<string, string> dicfilter = new Dictionary<string, string>();
                // The area's own filter, if any, goes in first under the area alias, so a later
                // row with the same name cannot replace it.
                if (!string.IsNullOrEmpty(BasicDB.Instance.FileFilter))
                {
                    dicfilter.Add(BasicDB.Instance.AreaAliasName, BasicDB.Instance.FileFilter);
                }
                DataView dvFilters = BasicDB.Instance.GetFileSuffixs();
                foreach (DataRowView item in dvFilters)
                {
                    string extends = item["Extend"].ToString();
                    if (!string.IsNullOrEmpty(extends))
                    {
                        string bName = item["BName"].ToString();
                        // Temporarily narrows the view to rows that share this extension, with
                        // quotes doubled so the filter expression stays valid, to collect their
                        // distinct non-empty BName values. The filter is reset afterwards.
                        dvFilters.RowFilter = "Extend='" + extends.Replace("'", "''") + "'";
                        List<string> lst = new List<string>();
                        foreach (DataRowView item2 in dvFilters)
                        {
                            if (!string.IsNullOrEmpty(item2["BName"].ToString()) && !lst.Contains(item2["BName"].ToString()))
                            {
                                lst.Add(item2["BName"].ToString());
                            }
                        }
                        // With several names, for example "A" and "B" for one extension, the key
                        // becomes "A，B，". TrimEnd removes only '/' characters, so the trailing
                        // full-width comma stays.
                        if (lst.Count > 1)
                        {
                            bName = "";
                            foreach (string item3 in lst)
                            {
                                bName += item3 + "，";
                            }
                            bName = bName.TrimEnd('/');
                        }
                        dvFilters.RowFilter = "";
                        // Duplicate names keep their first extension.
                        if (!dicfilter.ContainsKey(bName))
                        {
                            dicfilter.Add(bName, extends);
                        }
                    }
                }
                new ZtbSaveProxy().InstallFile(dicfilter, OfficeMsoFilepath, WordTemplatePath, OfficeMsoFilepathEN, OfficeMsoFilepathBjt, WordTemplatePathBjt, WordTemplatePathEN);
                // When the adapter executable exists, browser emulation is configured for it.
                if (File.Exists(Application.StartupPath + "HardwarePci\\XGAdapter.exe"))
                {
                    ComFunction.SetIEEmulation("XGAdapter.exe");
                }
            }
            catch (Exception ex)
            {
                Log.Info(ex.Message);
            }
        }

        /// <summary>
        /// Decides whether the agreement must be shown. With excludeBq set, the new tool is
        /// skipped. ShowAgreement "2" never shows it. "0" shows it only when the State section of
        /// AlvorioID.ini has no entries. Any other value always shows it.
        /// </summary>
        private void ShowAgreementPage(bool excludeBq = false)
        {
            if (TBContext.IsNewBQTool && excludeBq)
            {
                return;
            }
            string iniPath = Application.StartupPath + "\\AlvorioID.ini";
            if (BasicDB.Instance.ShowAgreement == "2")
            {
                return;
            }
            if (BasicDB.Instance.ShowAgreement == "0")
            {
                if (!File.Exists(iniPath))
                {
                    // Creates the ini file with a State section holding an empty PolicyCode line
                    // before the section is read.
                    File.WriteAllText(iniPath, "[State]\r\nPolicyCode=");
                }
                Ini aesKey = new Ini(iniPath);
                string[] sections = aesKey.GetEntryNames("State");
                if (sections != null && sections.Length != 0)
                {
                    return;
                }
            }
            OpenAgreementPageForm();
        }

        /// <summary>
        /// The DiskSize setting is used in GB, as the message text states, and defaults to 1. A
        /// non-numeric value makes Convert.ToInt32 throw. After the cleanup dialog, free space is
        /// measured again, and the process exits if it is still below the threshold.
        /// </summary>
        private void CheckDiskSize()
        {
            string SoftWare = Application.StartupPath;
            long leftlen = ComFunction.GetDiskFreeSize(MainStartUpPath: Application.StartupPath);
            long checklen = string.IsNullOrEmpty(AppSetting.ConfigGetValue("DiskSize")) ? 1 : Convert.ToInt32(AppSetting.ConfigGetValue("DiskSize"));
            if (leftlen < checklen)
            {
                new DiskClearForm().ShowDialog();
                if (ComFunction.GetDiskFreeSize(MainStartUpPath: Application.StartupPath) < checklen)
                {
                    MsgBox.ShowInformation(Path.GetPathRoot(SoftWare) + "盘空间不足" + checklen.ToString() + "GB，投标文件制作将关闭！");
                    Environment.Exit(0);
                }
            }
        }

        /// <summary>
        /// Only the new tool in the advanced edition gets the PostInfo thread. Otherwise
        /// tdOperation stays null and Shown does not wait.
        /// </summary>
        private void ThreadOperation()
        {
            if (TBContext.IsNewBQTool && TBContext.BasicDB.AdvancedEdition)
            {
                tdOperation = new Thread(PostInfo);
                tdOperation.SetApartmentState(ApartmentState.STA);
                tdOperation.IsBackground = true;
                tdOperation.Start();
            }
        }

        /// <summary>
        /// Background thread, so hardware posting cannot keep the process alive after the UI exits.
        /// </summary>
        private void ThreadPostHardWare()
        {
            Thread hardwareThread = new Thread(PostHardWare);
            hardwareThread.SetApartmentState(ApartmentState.STA);
            hardwareThread.IsBackground = true;
            hardwareThread.Start();
        }

        /// <summary>
        /// Order matters: GetPlatformInfo may clear NetConnect, and PostLog reads it afterwards.
        /// </summary>
        private void PostInfo()
        {
            GetPlatformInfo();
            PostLog();
            ThreadSilentDownLoadAssembly();
        }

        /// <summary>
        /// Runs on the tdOperation worker. Offline, it loads the cached prefecture and returns.
        /// Online, it syncs the clock, queries prefecture info for the area, falls back to the
        /// cache, saves fresh data, and picks the platform. Every unrecoverable path ends with a
        /// message on the UI thread and Environment.Exit. Nothing it throws leaves the method.
        /// </summary>
        private void GetPlatformInfo()
        {
            if (!TBContext.IsNewBQTool)
            {
                return;
            }
            try
            {
                Service_Platform service_Platform = new Service_Platform(new Dictionary<string, object>());
                if (!ComFunction.IsNetConnect())
                {
                    NetConnect = false;
                    string netDetectFile = Application.StartupPath + "\\AlvorioID.ini";
                    // Only when the ini exists with more than the default template content is the
                    // no-connection countdown shown, worded for the internal or public network.
                    // Otherwise the agreement page is shown (excludeBq false).
                    if (File.Exists(netDetectFile) && File.ReadAllText(netDetectFile) != "[State]\r\nPolicyCode=")
                    {
                        if (!TBContext.BasicDB.IsNoNetShowDel)
                        {
                            if (TBContext.BasicDB.IfProjectCheckVip)
                            {
                                base.BeginInvoke(new ShowMsgDel(ShowCountDownMsg), "内网服务器连接失败！");
                            }
                            else
                            {
                                base.BeginInvoke(new ShowMsgDel(ShowCountDownMsg), "互联网连接失败！");
                            }
                        }
                    }
                    else
                    {
                        ShowAgreementPage(excludeBq: false);
                    }
                    // Empty objects are set first, so the context is never left null offline. The
                    // cached PrefectureInfo replaces them only if it decrypts and parses. Every
                    // offline path returns here.
                    TBContext.PrefectureInfo = new PrefectureInfo();
                    TBContext.PrefecturePlatformInfo = new PrefecturePlatform();
                    prefectureJsonPath = Application.StartupPath + "\\Config\\App.ini";
                    try
                    {
                        if (File.Exists(prefectureJsonPath))
                        {
                            string temp2 = File.ReadAllText(prefectureJsonPath);
                            string decryptstring2 = new Trip3DES().DecryptString(temp2, "Alvorio3DesKey");
                            TBContext.PrefectureInfo = JSONHelper.DeserializeObject<PrefectureInfo>(decryptstring2);
                        }
                        return;
                    }
                    catch { return; }
                }
                DateTime dt = new SystemHelper().NowTime();
                TimeSpan checkSysTimespan = dt - DateTime.Now;
                // Clock sync. A drift of 120 s or more sets the system date to server time. If the
                // drift is still 120 s or more after that (for example, a 150 s gap the set could
                // not change), a modal message is shown and the process exits.
                if (Math.Abs(checkSysTimespan.TotalSeconds) >= 120.0)
                {
                    ComFunction.SetSysDate(dt);
                    if (Math.Abs((dt - DateTime.Now).TotalSeconds) >= 120.0)
                    {
                        base.Invoke(new ShowMsgDel(ShowMsg), "系统检测本机时间与服务器时间偏差大于2分钟，请手动设置计算机时间为正确的时间后再重启投标文件制作");
                        Environment.Exit(0);
                    }
                }
                string zhqGuid = BasicDB.Instance.ZhQ_Guid;
                string localFile = Application.StartupPath + "\\AlvorioID.ini";
                if (File.Exists(localFile))
                {
                    // A non-empty XZQHDM under SysFarea in AlvorioID.ini overrides the configured
                    // area GUID.
                    string guid = new Ini(localFile).GetValue("SysFarea", "XZQHDM").ToString();
                    if (!string.IsNullOrEmpty(guid))
                    {
                        zhqGuid = guid;
                    }
                }

                PrefectureInfo prefectureInfo = null;
                prefectureJsonPath = Application.StartupPath + "\\Config\\App.ini";
                // The service is queried unless the interface already failed and a cache file
                // exists. A call that takes TimeoutSecond or longer marks the interface failed but
                // keeps any result it returned.
                if (!TBContext.IfInterfaceFail || !File.Exists(prefectureJsonPath))
                {
                    Stopwatch sw = new Stopwatch();
                    sw.Start();
                    prefectureInfo = service_Platform.getprefectureinfo(zhqGuid);
                    sw.Stop();
                    if (sw.ElapsedMilliseconds >= BasicDB.Instance.TimeoutSecond * 1000)
                    {
                        TBContext.IfInterfaceFail = true;
                        Log.Error("获取市级平台信息:耗时超时");
                        if (prefectureInfo != null)
                        {
                            Log.Error("获取市级平台信息:耗时超时，市级平台为网络通讯获取的！");
                        }
                    }
                }
                if (prefectureInfo != null)
                {
                    TBContext.PrefectureInfo = prefectureInfo;
                }
                string temp = "";
                if (prefectureInfo == null)
                {
                    // For the IfYBT configuration a missing result just returns, leaving
                    // PrefectureInfo as it was and skipping the agreement and platform steps.
                    if (TBContext.BasicDB.IfYBT)
                    {
                        return;
                    }
                    try
                    {
                        if (File.Exists(prefectureJsonPath))
                        {
                            // The countdown is posted before the cache is read, so it shows even
                            // when the cache then fails to decrypt. A missing cache throws into
                            // the catch below, which exits.
                            base.BeginInvoke(new ShowMsgDel(ShowCountDownMsg), "税务信息服务异常，市级平台保存数据偏差。启动倒计时退出软件！");
                            temp = File.ReadAllText(prefectureJsonPath);
                            prefectureInfo = JSONHelper.DeserializeObject<PrefectureInfo>(new Trip3DES().DecryptString(temp, "Alvorio3DesKey"));
                        }
                        else
                        {
                            throw new Exception();
                        }
                    }
                    catch
                    {
                        base.Invoke(new ShowMsgDel(ShowMsg), "税务信息服务异常，无法正常启动软件，请联系相关技术。");
                        Environment.Exit(0);
                    }
                }
                else
                {
                    // Saves fresh data on its own thread. DoSavePrefecture reads
                    // TBContext.PrefectureInfo, which was assigned above before this thread
                    // starts.
                    Thread th2 = new Thread(DoSavePrefecture);
                    th2.SetApartmentState(ApartmentState.STA);
                    th2.Start();
                }
                TBContext.PrefectureInfo = prefectureInfo;
                // A cache that deserialised to null is thrown into the outer catch, which exits.
                if (prefectureInfo == null)
                {
                    throw new Exception();
                }
                // The list is fetched only when no timeout was recorded.
                if (!TBContext.IfInterfaceFail)
                {
                    TBContext.bqbkList = service_Platform.GetBqbkinformationList();
                }
                // Uses the default excludeBq=false, so the new tool gets its agreement check here.
                // OpenAgreementPageForm marshals with BeginInvoke, so this thread does not wait
                // for the answer.
                ShowAgreementPage();
                PrefecturePlatform platformInfo = new ProPlatformHistory().GetNowPlatformInfo(prefectureInfo);
                // When no current platform is found and selection is not waived, the chooser is
                // posted to the UI thread. Otherwise the found platform, possibly null, is stored.
                if (!BasicDB.Instance.IsNoNeedSelectPlatform && platformInfo == null)
                {
                    base.BeginInvoke(new ShowFormDel(ShowPlatformChoosePage));
                }
                else
                {
                    TBContext.PrefecturePlatformInfo = platformInfo;
                }
            }
            catch (Exception)
            {
                base.Invoke(new ShowMsgDel(ShowMsg), "市级平台的信息获取异常，软件无法启动");
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// Only for the new tool with network. It posts the access log and records the current time
        /// as the last login time.
        /// </summary>
        private void PostLog()
        {
            if (!TBContext.IsNewBQTool)
            {
                return;
            }
            if (!NetConnect)
            {
                return;
            }
            AccessLogHelper logHelper = new AccessLogHelper();
            logHelper.DoPostLog();
            logHelper.AddToolLog("LastLoginTime", DateTime.Now.ToString());
        }

        /// <summary>
        /// Posts machine identifiers only when enabled and online. GetCLSIDInfo2 must return at
        /// least two entries, the software GUID and the install date; fewer throws into the catch
        /// and is only logged.
        /// </summary>
        private void PostHardWare()
        {
            try
            {
                if (!BasicDB.Instance.PostHardInfo)
                {
                    return;
                }
                if (!NetConnect)
                {
                    return;
                }
                List<string> guides = ComFunction.GetCLSIDInfo2();
                string softguid = guides[0];
                string netMacAddress = ComFunction.GetLoginMacAddress();
                string fileMakeToolInfoFile = Application.StartupPath + "\\AlvorioID.ini";
                // An empty AlvorioID.ini is created if missing, so later ini reads find a file.
                if (!File.Exists(fileMakeToolInfoFile))
                {
                    File.WriteAllText(fileMakeToolInfoFile, "");
                }
                HardwareInfo hardwareInfo = new HardwareInfo();
                hardwareInfo.ip = NorvoBex.ComFunction.GetActiveIp();
                hardwareInfo.cpuid = SystemHelper.GetCpuID();
                hardwareInfo.diskid = SystemHelper.GetHardDiskID();
                hardwareInfo.os = SystemHelper.GetOSVersion();
                hardwareInfo.cpubit = SystemHelper.GetCpuBit();
                // epguid is freshly generated on every post.
                hardwareInfo.epguid = Guid.NewGuid().ToString();
                hardwareInfo.operationdate = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
                hardwareInfo.toolname = TBContext.GetTitle();
                hardwareInfo.xiaqucode = BasicDB.GetBMByName(TBContext.BasicDB.SoftWareArea);
                hardwareInfo.mac = netMacAddress;
                hardwareInfo.softguid = softguid;
                hardwareInfo.installdate = guides[1];
                hardwareInfo.version = BasicDB.Instance.BanBenHao;
                new Service_Platform(new Dictionary<string, object>()).PostHardwareInfo(hardwareInfo);
            }
            catch (Exception ex)
            {
                Log.Error(ex);
            }
        }

        /// <summary>
        /// Runs synchronously in Shown, so the 36000 limit passed to ExecuteZtbTool can delay
        /// start-up. A result that starts with the error marker, or a null result, ends up logged
        /// through the catch.
        /// </summary>
        private void PostWindowsBugLog()
        {
            if (!TBContext.BasicDB.IsUploadBugLog)
            {
                return;
            }
            ZtbCommonProxy ztbToolProxy = new ZtbCommonProxy();
            ztbToolProxy.ZtbToolPath = TBContext.Instance.GetApplicationStartupPath() + "\\";
            ztbToolProxy.ZtbLogPath = TBContext.Instance.GetApplicationStartupPath() + "Client\\Log";
            ztbToolProxy.ZtbToolExeName = "\\立方体clr调用填充子程序.exe";
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("Method", "UploadErrorLog");
            InteraInfo info = new InteraInfo();
            info.TaskName = "UploadErrorLog";
            info.ParamData = JSONHelper.JsonSerializer(dic);
            try
            {
                string result = ztbToolProxy.ExecuteZtbTool(info, 36000);
                if (result.StartsWith("[!ERROR!]"))
                {
                    throw new Exception(result);
                }
            }
            catch (Exception ex)
            {
                Log.Error("[!ERROR!]", ex);
            }
        }

        /// <summary>
        /// Shown modally and on top, without its top panel. SourceFlag tells the page it was opened
        /// from this form.
        /// </summary>
        private void ShowPlatformChoosePage()
        {
            PlatformChoosePage frm = TBContext.GetExtType<PlatformChoosePage>();
            frm.TBContext = TBContext;
            frm.TopMost = true;
            frm.panTop.Visible = false;
            frm.SourceFlag = "frmScreen";
            frm.ShowDialog();
        }

        /// <summary>
        /// Re-posts itself to the UI thread when called from the worker. Any answer other than Yes
        /// ends the process.
        /// </summary>
        private void OpenAgreementPageForm()
        {
            if (base.InvokeRequired)
            {
                ShowFormDel d = OpenAgreementPageForm;
                BeginInvoke(d);
                return;
            }
            frmAgree agreementForm = TBContext.GetExtType<frmAgree>();
            agreementForm.tbContext = TBContext;
            agreementForm.TopMost = true;
            agreementForm.ShowDialog();
            if (agreementForm.DialogResult != DialogResult.Yes)
            {
                Environment.Exit(0);
            }
        }

        private void ShowMsg(string msg)
        {
            MsgBox.ShowInformation(msg);
        }

        /// <summary>
        /// Message box with a 10-second countdown that defaults to OK.
        /// </summary>
        private void ShowCountDownMsg(string msg)
        {
            MsgBox.ShowCountDownInformation(msg, null, "信息提示", 10, DialogResult.OK, "倒计时{0}秒后关闭", "");
        }

        /// <summary>
        /// Starts the silent download on a foreground STA thread when enabled; nothing waits for
        /// it.
        /// </summary>
        public void ThreadSilentDownLoadAssembly()
        {
            if (TBContext.BasicDB.EnableSilentDownLoadAssembly)
            {
                Thread downloadThread = new Thread(SilentDownLoadAssembly);
                downloadThread.SetApartmentState(ApartmentState.STA);
                downloadThread.Start();
            }
        }

        public void SilentDownLoadAssembly()
        {
            new ZtbSaveProxy().SilentDownLoadAssembly();
        }

        /// <summary>
        /// When silent download is enabled, removes the New section from IZIP.ini if the file
        /// exists and the section has entries.
        /// </summary>
        public void DeleteIniSilenceId()
        {
            if (TBContext.BasicDB.EnableSilentDownLoadAssembly)
            {
                string izipPath = Path.Combine(Application.StartupPath, "IZIP.ini");
                if (File.Exists(izipPath))
                {
                    Ini izip = new Ini(izipPath);
                    if (izip.GetEntryNames("New") != null)
                    {
                        izip.RemoveSection("New");
                    }
                }
            }
        }

        /// <summary>
        /// Looks up ThemeConfigJson in a resource set named after ThemeType in the area assembly. A
        /// missing resource set or entry returns without changing anything. Otherwise the parsed
        /// config is stored in both TBContext.Instance and ThemeEntity.
        /// </summary>
        private void LoadThemeConfig(Assembly assembly)
        {
            ResourceManager resourceManager = new ResourceManager("TorveRex.Resources.ThemeConfig_" + BasicDB.Instance.ThemeType, assembly);
            string jsonString;
            try
            {
                jsonString = (resourceManager.GetObject("ThemeConfigJson") as string);
                if (jsonString == null)
                {
                    return;
                }
            }
            catch (Exception)
            {
                return;
            }
            ThemeConfig themeConfigEn = JSONHelper.DeserializeObject<ThemeConfig>(jsonString);
            TBContext.Instance.ThemeConfig = themeConfigEn;
            ThemeEntity.ThemeConfig = themeConfigEn;
        }

        /// <summary>
        /// Registers HomeDeskCtlBase subclasses under the single fixed key. Each later match
        /// overwrites the earlier one, so the last type loaded wins, unlike FormTypelst.
        /// </summary>
        private void LoadThemeType(Type tp)
        {
            if (ComFunction.IsBaseOfType(tp, typeof(HomeDeskCtlBase)))
            {
                string targetExtType = "01_General";
                if (!TBContext.ThemeTypelst.ContainsKey(targetExtType))
                {
                    TBContext.ThemeTypelst.Add(targetExtType, tp);
                }
                else
                {
                    TBContext.ThemeTypelst[targetExtType] = tp;
                }
            }
        }

        /// <summary>
        /// Must run before the main form is built, so DSkin controls read the right theme type.
        /// </summary>
        private void SetDSkinConfig()
        {
            ThemeEntity.ThemeType = TBContext.BasicDB.ThemeType;
            CommonConfig.IsAutomation = ComFunction.AutomationCefDebugMode();
        }

        /// <summary>
        /// Virtual, and called from the constructor, so overrides run before the subclass's own
        /// constructor body. It loads the area DLL's theme config when present.
        /// TBContext.Instance.ThemeConfig and its FrmScreen must be non-null here, because IsNeed
        /// is read unconditionally. IsNeed "1" applies the config-driven layout. Otherwise
        /// hard-coded styling is chosen by ThemeType. It returns the image to use as background.
        /// </summary>
        public virtual Image SetThemeView(Image img)
        {
            string strPath = Application.StartupPath + "\\" + BasicDB.Instance.AreaName + ".dll";
            if (File.Exists(strPath))
            {
                Assembly assembly = Assembly.LoadFrom(strPath);
                LoadThemeConfig(assembly);
            }
            if (TBContext.Instance.ThemeConfig.FrmScreen.IsNeed == "1")
            {
                ThemeScreenProperty tp = TBContext.Instance.ThemeConfig.FrmScreen;
                lblProgressMsg.ForeColor = ComFunction.GetThemeConfigColor(tp.ProgFontColor, Color.White);
                // Each Get helper falls back to the given default, which matches the designer
                // layout, when the config value is missing or unusable.
                progressBar1.Location = ComFunction.GetThemeConfigPoint(tp.ProgLocation, new Point(205, 318));
                progressBar1.Size = ComFunction.GetThemeConfigSize(tp.ProgSize, new Size(310, 5));
                progressBar1.ForeImage = ResourceHelper.GetThemeResource("Resources.loadImage.png", BasicDB.Instance.ThemeType);
                progressBar1.BackgroundImageLayout = ImageLayout.Center;
                progressBar1.ForeImageDrawMode = ForeImageDrawModes.Center;
                progressBar1.BackgroundImage = ResourceHelper.GetThemeResource("Resources.loadImageBk.png", BasicDB.Instance.ThemeType);
                progressBar1.BackColor = Color.Transparent;
                progressBar1.DuiBackgroundRender.RenderBorders = false;
                // The message label sits 30 px above the bar; with the default bar at (205,318),
                // that puts it at (205,288).
                lblProgressMsg.Location = new Point(progressBar1.Location.X, progressBar1.Location.Y - 30);
                lblPrjName.Height = 50;
                lblPrjName.Location = ComFunction.GetThemeConfigPoint(tp.PrjNameLocation, new Point(10, 170));
                lblPrjName.ForeColor = ComFunction.GetThemeConfigColor(tp.PrjNameFontColor, Color.White);
                lbltechSupport.ForeColor = (lblPhone.ForeColor = ComFunction.GetThemeConfigColor(tp.BottomFontColor, Color.White));
                lblAreaName.Location = ComFunction.GetThemeConfigPoint(tp.AreaLocation, lblAreaName.Location);
                lblAreaName.ForeColor = ComFunction.GetThemeConfigColor(tp.AreaFontColor, lblAreaName.ForeColor);
                lblVersion.Location = ComFunction.GetThemeConfigPoint(tp.VersionLocation, lblVersion.Location);
                lblVersion.ForeColor = ComFunction.GetThemeConfigColor(tp.VersionFontColor, lblVersion.ForeColor);
                lblVersion.BackgroundImage = ResourceHelper.GetThemeResource("Resources.Version.png", BasicDB.Instance.ThemeType);
                img = ResourceHelper.GetThemeResource("screen.jpg", BasicDB.Instance.ThemeType);
            }
            else
            {
                // Base styling for the advanced edition; the switch below may override it for
                // specific theme types. Types that no case matches keep this or the designer
                // styling, and the image passed in, or skin\Screen.jpg when that exists.
                if (BasicDB.Instance.AdvancedEdition && BasicDB.Instance.ThemeType != "10")
                {
                    lblProgressMsg.ForeColor = Color.FromArgb(68, 68, 68);
                    lblVersion.ForeColor = Color.FromArgb(13, 126, 229);
                    lblAreaName.ForeColor = (lblPrjName.ForeColor = Color.FromArgb(34, 34, 34));
                    lbltechSupport.ForeColor = (lblPhone.ForeColor = Color.FromArgb(119, 178, 192));
                    lblVersion.BackColor = Color.Transparent;
                    lblVersion.DuiBackgroundRender.BorderColor = Color.Transparent;
                    lblVersion.BackgroundImageLayout = ImageLayout.Stretch;
                    progressBar1.ForeColors = new Color[1] { Color.FromArgb(13, 126, 229) };
                    progressBar1.BackColor = Color.FromArgb(187, 221, 255);
                    progressBar1.Size = new Size(310, 8);
                    progressBar1.DuiBackgroundRender.Radius = 2;
                    if (File.Exists(TBContext.Instance.GetApplicationStartupPath() + "skin\\Screen.jpg"))
                    {
                        img = Image.FromFile(TBContext.Instance.GetApplicationStartupPath() + "skin\\Screen.jpg");
                    }
                }
                switch (BasicDB.Instance.ThemeType)
                {
                    case "1":
                        lblProgressMsg.ForeColor = Color.FromArgb(68, 68, 68);
                        lblVersion.ForeColor = Color.FromArgb(13, 126, 229);
                        lblAreaName.ForeColor = (lblPrjName.ForeColor = Color.FromArgb(34, 34, 34));
                        lbltechSupport.ForeColor = (lblPhone.ForeColor = Color.FromArgb(119, 178, 192));
                        lblVersion.BackgroundImage = ResourceHelper.GetThemeResource("Resources.Version.png", "1");
                        lblVersion.BackColor = Color.Transparent;
                        lblVersion.DuiBackgroundRender.BorderColor = Color.Transparent;
                        lblVersion.BackgroundImageLayout = ImageLayout.Stretch;
                        progressBar1.ForeColors = new Color[1] { Color.FromArgb(13, 126, 229) };
                        progressBar1.BackColor = Color.FromArgb(187, 221, 255);
                        progressBar1.Size = new Size(310, 8);
                        progressBar1.DuiBackgroundRender.Radius = 2;
                        img = ResourceHelper.GetThemeResource("screen.jpg", "1");
                        break;
                    case "3":
                        lblPrjName.ForeColor = Color.FromArgb(13, 94, 250);
                        lblPrjName.Font = new Font("微软雅黑 Medium", 32f, FontStyle.Regular, GraphicsUnit.Pixel);
                        lblVersion.ForeColor = (lblAreaName.ForeColor = Color.FromArgb(111, 130, 167));
                        lbltechSupport.ForeColor = (lblPhone.ForeColor = Color.FromArgb(154, 171, 203));
                        lblVersion.BackColor = Color.FromArgb(228, 239, 255);
                        lblVersion.DuiBackgroundRender.BorderColor = Color.FromArgb(201, 219, 255);
                        lblProgressMsg.ForeColor = Color.FromArgb(39, 47, 55);
                        lblPrjName.Location = new Point(lblPrjName.Location.X, 100);
                        // Version and area sit 8 px below the project name. With the designer
                        // height of 92 and Y=100, both go to Y=200; Load then re-centres them
                        // horizontally.
                        lblVersion.Location = new Point(lblVersion.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        lblAreaName.Location = new Point(lblAreaName.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        progressBar1.ForeColors = new Color[2]
                        {
                    Color.FromArgb(195, 251, 255),
                    Color.FromArgb(63, 163, 255)
                        };
                        progressBar1.BackColor = Color.FromArgb(227, 244, 245);
                        progressBar1.Size = new Size(310, 5);
                        progressBar1.DuiBackgroundRender.Radius = 2;
                        // Theme "3" requests its resources with the key "03", while most cases
                        // pass ThemeType unchanged.
                        img = ResourceHelper.GetThemeResource("screen.jpg", "03");
                        break;
                    case "4":
                        lblPrjName.ForeColor = (lblAreaName.ForeColor = (lblProgressMsg.ForeColor = Color.White));
                        lblVersion.ForeColor = Color.FromArgb(205, 186, 156);
                        lbltechSupport.ForeColor = (lblPhone.ForeColor = Color.FromArgb(135, 132, 127));
                        lblVersion.BackColor = Color.FromArgb(23, 21, 21);
                        lblVersion.DuiBackgroundRender.BorderColor = Color.FromArgb(116, 111, 103);
                        lblPrjName.Location = new Point(lblPrjName.Location.X, 100);
                        lblVersion.Location = new Point(lblVersion.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        lblAreaName.Location = new Point(lblAreaName.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        progressBar1.ForeColors = new Color[2]
                        {
                    Color.FromArgb(97, 79, 59),
                    Color.FromArgb(218, 184, 133)
                        };
                        progressBar1.BackColor = Color.FromArgb(80, 82, 85);
                        progressBar1.Size = new Size(310, 6);
                        progressBar1.DuiBackgroundRender.Radius = 2;
                        img = ResourceHelper.GetThemeResource("screen.jpg", "04");
                        break;
                    case "5":
                        lblPrjName.ForeColor = (lblAreaName.ForeColor = (lblProgressMsg.ForeColor = Color.White));
                        lblVersion.ForeColor = Color.FromArgb(238, 205, 255);
                        lbltechSupport.ForeColor = (lblPhone.ForeColor = Color.FromArgb(139, 120, 163));
                        lblVersion.BackColor = Color.Transparent;
                        lblVersion.DuiBackgroundRender.BorderColor = Color.FromArgb(176, 99, 214);
                        lblVersion.BackgroundImage = ResourceHelper.GetThemeResource("Resources.Version.png", BasicDB.Instance.ThemeType);
                        lblVersion.BackgroundImageLayout = ImageLayout.Stretch;
                        lblPrjName.Location = new Point(lblPrjName.Location.X, 100);
                        lblVersion.Location = new Point(lblVersion.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        lblAreaName.Location = new Point(lblAreaName.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        progressBar1.ForeColors = new Color[2]
                        {
                    Color.FromArgb(75, 32, 138),
                    Color.FromArgb(212, 111, 255)
                        };
                        progressBar1.BackColor = Color.FromArgb(51, 27, 81);
                        progressBar1.Size = new Size(310, 6);
                        progressBar1.DuiBackgroundRender.Radius = 0;
                        img = ResourceHelper.GetThemeResource("screen.jpg", BasicDB.Instance.ThemeType);
                        break;
                    case "6":
                        lblPrjName.ForeColor = (lblAreaName.ForeColor = (lblProgressMsg.ForeColor = Color.White));
                        lbltechSupport.ForeColor = (lblPhone.ForeColor = Color.White);
                        lblVersion.BackgroundImage = ResourceHelper.GetThemeResource("Resources.Version.png", BasicDB.Instance.ThemeType);
                        lblVersion.BackgroundImageLayout = ImageLayout.Stretch;
                        lblVersion.DuiBackgroundRender.Radius = 8;
                        lblVersion.ForeColor = (lblVersion.DuiBackgroundRender.BorderColor = Color.FromArgb(205, 186, 156));
                        lblPrjName.Location = new Point(lblPrjName.Location.X, 100);
                        lblVersion.Location = new Point(lblVersion.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        lblAreaName.Location = new Point(lblAreaName.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        progressBar1.ForeImage = ResourceHelper.GetThemeResource("Resources.loadImage.png", BasicDB.Instance.ThemeType);
                        progressBar1.BackgroundImage = ResourceHelper.GetThemeResource("Resources.loadImageBk.png", BasicDB.Instance.ThemeType);
                        progressBar1.Size = new Size(310, 6);
                        img = ResourceHelper.GetThemeResource("screen.jpg", BasicDB.Instance.ThemeType);
                        break;
                    case "7":
                        lblPrjName.ForeColor = (lblAreaName.ForeColor = (lblProgressMsg.ForeColor = Color.White));
                        lbltechSupport.ForeColor = (lblPhone.ForeColor = Color.FromArgb(157, 185, 247));
                        lblVersion.ForeColor = Color.FromArgb(13, 126, 229);
                        lblVersion.BackColor = Color.White;
                        lblVersion.DuiBackgroundRender.Radius = 8;
                        lblVersion.DuiBackgroundRender.BorderColor = Color.White;
                        lblPrjName.Location = new Point(lblPrjName.Location.X, 100);
                        lblVersion.Location = new Point(lblVersion.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        lblAreaName.Location = new Point(lblAreaName.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        // Theme 7 assigns loadImage as the background and loadImageBk as the fore
                        // image, the opposite of themes 6, 8 and 9.
                        progressBar1.BackgroundImage = ResourceHelper.GetThemeResource("Resources.loadImage.png", BasicDB.Instance.ThemeType);
                        progressBar1.ForeImage = ResourceHelper.GetThemeResource("Resources.loadImageBk.png", BasicDB.Instance.ThemeType);
                        progressBar1.Size = new Size(310, 6);
                        img = ResourceHelper.GetThemeResource("screen.jpg", BasicDB.Instance.ThemeType);
                        break;
                    case "8":
                        lblPrjName.ForeColor = (lblAreaName.ForeColor = (lblProgressMsg.ForeColor = Color.White));
                        lblVersion.ForeColor = Color.White;
                        lbltechSupport.ForeColor = (lblPhone.ForeColor = Color.FromArgb(51, 51, 51));
                        lblVersion.BackgroundImage = ResourceHelper.GetThemeResource("Resources.Version.png", BasicDB.Instance.ThemeType);
                        lblVersion.BackgroundImageLayout = ImageLayout.Stretch;
                        lblVersion.DuiBackgroundRender.Radius = 8;
                        lblVersion.DuiBackgroundRender.BorderColor = Color.FromArgb(106, 175, 237);
                        lblPrjName.Location = new Point(lblPrjName.Location.X, 80);
                        lblVersion.Location = new Point(lblVersion.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        lblAreaName.Location = new Point(lblAreaName.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        progressBar1.ForeImage = ResourceHelper.GetThemeResource("Resources.loadImage.png", BasicDB.Instance.ThemeType);
                        progressBar1.BackgroundImage = ResourceHelper.GetThemeResource("Resources.loadImageBk.png", BasicDB.Instance.ThemeType);
                        progressBar1.Size = new Size(310, 6);
                        // Theme 8 also moves the message label to Y=230 and the bar to Y=260,
                        // keeping their X.
                        lblProgressMsg.Location = new Point(progressBar1.Location.X, 230);
                        progressBar1.Location = new Point(progressBar1.Location.X, 260);
                        img = ResourceHelper.GetThemeResource("screen.jpg", BasicDB.Instance.ThemeType);
                        break;
                    case "9":
                        lblPrjName.ForeColor = (lblAreaName.ForeColor = (lblVersion.ForeColor = Color.FromArgb(255, 255, 177)));
                        lblProgressMsg.ForeColor = Color.White;
                        lbltechSupport.ForeColor = (lblPhone.ForeColor = Color.FromArgb(255, 255, 209));
                        lblPrjName.Location = new Point(lblPrjName.Location.X, 107);
                        lblVersion.Location = new Point(lblVersion.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        lblAreaName.Location = new Point(lblAreaName.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        progressBar1.ForeImage = ResourceHelper.GetThemeResource("Resources.loadImage.png", BasicDB.Instance.ThemeType);
                        progressBar1.BackgroundImage = ResourceHelper.GetThemeResource("Resources.loadImageBk.png", BasicDB.Instance.ThemeType);
                        progressBar1.Size = new Size(310, 14);
                        progressBar1.BackColor = Color.Transparent;
                        lblProgressMsg.Location = new Point(progressBar1.Location.X, 260);
                        progressBar1.Location = new Point(progressBar1.Location.X, 290);
                        img = ResourceHelper.GetThemeResource("screen.jpg", BasicDB.Instance.ThemeType);
                        break;
                    case "02":
                        lblPrjName.ForeColor = (lblAreaName.ForeColor = (lblProgressMsg.ForeColor = Color.Black));
                        lblVersion.ForeColor = Color.White;
                        lblVersion.BackgroundImage = ResourceHelper.GetThemeResource("Resources.Version.png", BasicDB.Instance.ThemeType);
                        lblVersion.BackgroundImageLayout = ImageLayout.Stretch;
                        lblVersion.DuiBackgroundRender.Radius = 8;
                        lblVersion.DuiBackgroundRender.BorderColor = Color.FromArgb(214, 104, 44);
                        lblPrjName.Location = new Point(lblPrjName.Location.X, 100);
                        lblVersion.Location = new Point(lblVersion.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        lblAreaName.Location = new Point(lblAreaName.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        progressBar1.BackColor = Color.FromArgb(234, 85, 4);
                        progressBar1.ForeColors = new Color[1] { Color.White };
                        progressBar1.Size = new Size(310, 6);
                        progressBar1.DuiBackgroundRender.Radius = 2;
                        img = ResourceHelper.GetThemeResource("screen.jpg", "02");
                        break;
                    case "08":
                        lblPrjName.ForeColor = (lblAreaName.ForeColor = (lblProgressMsg.ForeColor = Color.Black));
                        lblVersion.ForeColor = Color.White;
                        lblVersion.BackgroundImage = ResourceHelper.GetThemeResource("Resources.Version.png", BasicDB.Instance.ThemeType);
                        lblVersion.BackgroundImageLayout = ImageLayout.Stretch;
                        lblVersion.DuiBackgroundRender.Radius = 8;
                        lblVersion.DuiBackgroundRender.BorderColor = Color.FromArgb(104, 14, 14);
                        lblPrjName.Location = new Point(lblPrjName.Location.X, 100);
                        lblVersion.Location = new Point(lblVersion.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        lblAreaName.Location = new Point(lblAreaName.Location.X, lblPrjName.Location.Y + lblPrjName.Height + 8);
                        progressBar1.BackColor = Color.FromArgb(104, 14, 14);
                        progressBar1.ForeColors = new Color[1] { Color.White };
                        progressBar1.Size = new Size(310, 6);
                        progressBar1.DuiBackgroundRender.Radius = 2;
                        img = ResourceHelper.GetThemeResource("screen.jpg", "08");
                        break;
                    case "10":
                        // Theme 10 hides version and area, shrinks the logo to 26x26, and places
                        // the name 30 px right of it across the remaining width. The bar is
                        // widened to 635x18 at (42,355).
                        lblVersion.Visible = (lblAreaName.Visible = false);
                        lblPrjName.TextAlign = ContentAlignment.MiddleLeft;
                        lblPrjName.Font = new Font("微软雅黑 Medium", 14f, FontStyle.Bold, GraphicsUnit.Pixel);
                        lblPrjName.Location = new Point(picLogo.Location.X + 30, picLogo.Location.Y);
                        picLogo.Image = ResourceHelper.GetThemeResource("logo", BasicDB.Instance.ThemeType);
                        picLogo.SizeMode = PictureBoxSizeMode.StretchImage;
                        picLogo.Size = new Size(26, 26);
                        lblPrjName.Size = new Size(base.Width - picLogo.Location.X - picLogo.Width - 30, picLogo.Height);
                        progressBar1.ForeImage = ResourceHelper.GetThemeResource("Resources.loadImage.png", BasicDB.Instance.ThemeType);
                        progressBar1.BackgroundImage = null;
                        progressBar1.BackColor = Color.Transparent;
                        progressBar1.Size = new Size(635, 18);
                        progressBar1.Location = new Point(42, 355);
                        progressBar1.DuiBackgroundRender.Radius = 4;
                        lblProgressMsg.Location = new Point(40, 335);
                        img = ResourceHelper.GetThemeResource("screen.jpg", BasicDB.Instance.ThemeType);
                        lbltechSupport.ForeColor = (lblPhone.ForeColor = Color.FromArgb(153, 153, 153));
                        break;
                }
            }
            return img;
        }

        /// <summary>
        /// Updates the bar, label and external progress feed, then pumps messages so the UI
        /// repaints during blocking start-up work. It then applies the per-step delay unless
        /// NeedDelay is false, as LoadAssembly passes per file.
        /// </summary>
        private void ReportProgress(int percentProgress, string Message, bool NeedDelay = true)
        {
            // Clamps only the bar value, for example 120 becomes 100. PushTBProgressInfo below
            // still receives the raw value.
            if (percentProgress < 0)
            {
                progressBar1.Value = 0;
            }
            else if (percentProgress > 100)
            {
                progressBar1.Value = 100;
            }
            else
            {
                progressBar1.Value = percentProgress;
            }
            // The text is localised without its "..." and the ellipsis is appended again, so
            // "X..." and "X" both display as the translation of X followed by "...".
            lblProgressMsg.Text = ResourceCulture.GetString(Message.Replace("...", "")) + "...";
            lblProgressMsg.Invalidate();
            TBContext.TalmeLiaContext.PushTBProgressInfo(percentProgress, Message);
            Application.DoEvents();
            if (NeedDelay)
            {
                TBContext.PerDelay(GetType().Name, Message);
            }
        }

        /// <summary>
        /// Intercepts two messages before default handling. WM_CLOSE (16) with LParam 10424192
        /// records the value, reports it and exits; WM_CLOSE with any other LParam closes normally.
        /// Message 1031 records its value and exits. Exceptions from default processing are
        /// swallowed.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            switch (m.Msg)
            {
                case 16:
                    {
                        if (m.LParam == (IntPtr)10424192)
                        {
                            TBContext.TalmeLiaContext.PushTBProgressInfo(100, " 请主程序重新启动更新程序");
                            Log.Info("\r\n 请主程序重新启动更新程序");
                            ReceiveParm = 10424192;
                            Application.DoEvents();
                            Environment.Exit(0);
                        }
                        break;
                    }
                case 1031:
                    Log.Info("3.主程序成功拉起，关闭闪屏");
                    ReceiveParm = 1031;
                    Application.DoEvents();
                    Environment.Exit(0);
                    break;
            }
            try
            {
                base.WndProc(ref m);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs on its own thread. It serialises, encrypts and writes the current PrefectureInfo to
        /// the cache path. Exceptions are not caught here.
        /// </summary>
        private void DoSavePrefecture()
        {
            string serString = JSONHelper.JsonSerializer(TBContext.PrefectureInfo);
            string encString = new Trip3DES().EncryptString(serString, "Alvorio3DesKey");
            File.WriteAllText(prefectureJsonPath, encString);
        }


        /// <summary>
        /// Disposes the designer container, and with it the tooltip, before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Load and SetThemeView override many of these values, and the bar shows
        /// 50 until the first ReportProgress call.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblVersion = new DSkin.Controls.DSkinLabel();
            this.lbltechSupport = new DSkin.Controls.DSkinLabel();
            this.lblAreaName = new DSkin.Controls.DSkinLabel();
            this.lblProgressMsg = new DSkin.Controls.DSkinLabel();
            this.lblPrjName = new DSkin.Controls.DSkinLabel();
            this.lblPhone = new DSkin.Controls.DSkinLabel();
            this.picLogo = new DSkin.Controls.DSkinPictureBox();
            this.progressBar1 = new DSkin.Controls.DSkinProgressBar();
            this.dSkinToolTip1 = new DSkin.Controls.DSkinToolTip(this.components);
            this.SuspendLayout();
            // 
            // lblVersion
            // 
            this.lblVersion.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(69)))), ((int)(((byte)(124)))), ((int)(((byte)(252)))));
            this.lblVersion.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.lblVersion.DuiBackgroundRender.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(93)))), ((int)(((byte)(143)))), ((int)(((byte)(255)))));
            this.lblVersion.DuiBackgroundRender.Radius = 1;
            this.lblVersion.DuiBackgroundRender.RenderBorders = true;
            this.lblVersion.Font = new System.Drawing.Font("微软雅黑 Medium", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblVersion.ForeColor = System.Drawing.Color.White;
            this.lblVersion.Location = new System.Drawing.Point(285, 229);
            this.lblVersion.Name = "lblVersion";
            this.lblVersion.Size = new System.Drawing.Size(2, 19);
            this.lblVersion.TabIndex = 9;
            this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.lblVersion.TextInnerPadding = new System.Windows.Forms.Padding(0, 2, 0, 2);
            // 
            // lbltechSupport
            // 
            this.lbltechSupport.AutoSize = false;
            this.lbltechSupport.Font = new System.Drawing.Font("微软雅黑 Medium", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lbltechSupport.ForeColor = System.Drawing.Color.White;
            this.lbltechSupport.Location = new System.Drawing.Point(30, 408);
            this.lbltechSupport.Name = "lbltechSupport";
            this.lbltechSupport.Size = new System.Drawing.Size(660, 21);
            this.lbltechSupport.TabIndex = 8;
            this.lbltechSupport.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblAreaName
            // 
            this.lblAreaName.Font = new System.Drawing.Font("微软雅黑 Medium", 15F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblAreaName.ForeColor = System.Drawing.Color.White;
            this.lblAreaName.Location = new System.Drawing.Point(240, 229);
            this.lblAreaName.Name = "lblAreaName";
            this.lblAreaName.Size = new System.Drawing.Size(2, 20);
            this.lblAreaName.TabIndex = 7;
            this.lblAreaName.TextInnerPadding = new System.Windows.Forms.Padding(0, 2, 4, 0);
            // 
            // lblProgressMsg
            // 
            this.lblProgressMsg.Font = new System.Drawing.Font("微软雅黑 Medium", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblProgressMsg.ForeColor = System.Drawing.Color.White;
            this.lblProgressMsg.Location = new System.Drawing.Point(205, 295);
            this.lblProgressMsg.Name = "lblProgressMsg";
            this.lblProgressMsg.Size = new System.Drawing.Size(2, 18);
            this.lblProgressMsg.TabIndex = 11;
            this.lblProgressMsg.TextAlign = System.Drawing.ContentAlignment.BottomCenter;
            // 
            // lblPrjName
            // 
            this.lblPrjName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblPrjName.AutoEllipsis = true;
            this.lblPrjName.AutoSize = false;
            this.lblPrjName.Font = new System.Drawing.Font("微软雅黑 Medium", 32F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.lblPrjName.ForeColor = System.Drawing.Color.White;
            this.lblPrjName.Location = new System.Drawing.Point(10, 130);
            this.lblPrjName.Name = "lblPrjName";
            this.lblPrjName.Size = new System.Drawing.Size(700, 92);
            this.lblPrjName.TabIndex = 33;
            this.lblPrjName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblPhone
            // 
            this.lblPhone.AutoSize = false;
            this.lblPhone.Font = new System.Drawing.Font("微软雅黑 Medium", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            this.lblPhone.ForeColor = System.Drawing.Color.White;
            this.lblPhone.Location = new System.Drawing.Point(30, 429);
            this.lblPhone.Name = "lblPhone";
            this.lblPhone.Size = new System.Drawing.Size(660, 21);
            this.lblPhone.TabIndex = 35;
            this.lblPhone.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // picLogo
            // 
            this.picLogo.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.picLogo.Image = null;
            this.picLogo.Images = null;
            this.picLogo.Location = new System.Drawing.Point(10, 10);
            this.picLogo.Name = "picLogo";
            this.picLogo.Size = new System.Drawing.Size(49, 17);
            this.picLogo.TabIndex = 36;
            // 
            // progressBar1
            // 
            this.progressBar1.AutoSize = false;
            this.progressBar1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(87)))), ((int)(((byte)(138)))), ((int)(((byte)(255)))));
            this.progressBar1.DuiBackgroundRender.BorderColor = System.Drawing.Color.Transparent;
            this.progressBar1.DuiBackgroundRender.Radius = 1;
            this.progressBar1.DuiBackgroundRender.RenderBorders = true;
            this.progressBar1.ForeColors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(89)))), ((int)(((byte)(198)))), ((int)(((byte)(255))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(108)))), ((int)(((byte)(223)))), ((int)(((byte)(253))))),
        System.Drawing.Color.FromArgb(((int)(((byte)(134)))), ((int)(((byte)(255)))), ((int)(((byte)(251)))))};
            this.progressBar1.ForeColorsAngle = 360F;
            this.progressBar1.Location = new System.Drawing.Point(205, 318);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(310, 5);
            this.progressBar1.TabIndex = 37;
            this.progressBar1.Text = "dSkinProgressBar1";
            this.progressBar1.Value = 50;
            // 
            // dSkinToolTip1
            // 
            this.dSkinToolTip1.AutoPopDelay = 5000;
            this.dSkinToolTip1.InitialDelay = 500;
            this.dSkinToolTip1.OwnerDraw = true;
            this.dSkinToolTip1.ReshowDelay = 800;
            this.dSkinToolTip1.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            // 
            // frmScreen
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Transparent;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.CanResize = false;
            this.CaptionHeight = 4;
            this.CaptionShowMode = DSkin.TextShowModes.Hide;
            this.ClientSize = new System.Drawing.Size(720, 470);
            this.Controls.Add(this.progressBar1);
            this.Controls.Add(this.picLogo);
            this.Controls.Add(this.lblPhone);
            this.Controls.Add(this.lblProgressMsg);
            this.Controls.Add(this.lblVersion);
            this.Controls.Add(this.lbltechSupport);
            this.Controls.Add(this.lblAreaName);
            this.Controls.Add(this.lblPrjName);
            this.DoubleClickMaximized = false;
            this.DrawIcon = false;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = global::TorveRex.Properties.Resources.App;
            this.Name = "frmScreen";
            this.Padding = new System.Windows.Forms.Padding(0);
            this.ShadowColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(224)))), ((int)(((byte)(224)))));
            this.ShowShadow = true;
            this.ShowSystemButtons = false;
            this.Text = "";
            this.Load += new System.EventHandler(this.frmScreen_Load);
            this.Shown += new System.EventHandler(this.frmScreen_Shown);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        /// <summary>
        /// Runs once before the first use of the type and fixes the product code shared by all
        /// instances.
        /// </summary>
        static frmScreen()
        {
            ProductCode = "TBMakeTool";
        }
    }
}
