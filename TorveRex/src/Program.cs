/*
 * Starts the Windows Forms client and also acts as its own installer and uninstaller for shell
 * file associations. Main sends a single "Install" or "UnInstall" argument to the registry
 * routines and exits. Otherwise it allows one instance per executable path, hooks the global
 * exception handlers and an assembly resolver, and registers associations on first run. It then
 * turns command-line flags into a TBContext, may pass a project file to another installed edition,
 * and shows the splash dialog before running MainForm. Install and UnInstall build the same key
 * names through InsTallFile/UnInStallFile, RegFile/RmRegFile, GetProjectFilter and
 * GetProjectRegName, so a key added on one side needs the matching change on the other.
 */
using DSkin.Forms;
using TorveRex.Bizlogic;
using TorveRex.Bizlogic.Common;
using TorveRex.Bizlogic.EntityPro;
using TorveRex.Bizlogic.@global;
using TorveRex.Bizlogic.Service;
using ZaldaLio.Common;
using Microsoft.CSharp.RuntimeBinder;
using Microsoft.Win32;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using DirectoryOpi = ElnoLia.DirectoryOpi;


namespace TorveRex
{
    /// <summary>
    /// 应用程序的主入口点。
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Lazily created lookup used by CurrentDomain_AssemblyResolve, keyed by "&lt;simple
        /// name&gt;.dll". A hit returns the stored path before any of the folder rules below are
        /// tried.
        /// </summary>
        private static Hashtable tbl = null;
        /// <summary>
        /// Dynamic, so CurrentProjectPath, TBContext, Icon, BackColor and VersionInfo are bound at
        /// run time. A member that does not exist fails with a RuntimeBinderException at the call,
        /// not at compile time. DealException checks it for null before reading it, because
        /// exceptions can arrive before a main form exists.
        /// </summary>
        internal static dynamic MainForm;

        /// <summary>
        /// 显示指定窗口
        /// </summary>
        /// <param name="hWnd">窗口句柄</param>
        /// <param name="cmdShow">指定的窗口如何显示。查看允许值列表，请查阅ShowWindowAsync函数的nCmdShow参数的描述。</param>
        /// <returns>如果函数原来可见，返回值为非零；如果函数原来被隐藏，返回值为零。</returns>
        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        /// <summary>
        /// 检查窗口状态
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        private static extern bool IsZoomed(IntPtr hWnd);

        /// <summary>
        /// 设置窗口激活
        /// </summary>
        /// <param name="hWnd"></param>
        /// <returns></returns>
        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        /// <summary>
        /// Used by Install and UnInstall only after every association key has been written or
        /// removed.
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern void SHChangeNotify(uint wEventId, uint uFlags, IntPtr dwItem1, IntPtr dwItem2);

        /// <summary>
        /// Windows Forms and the shell dialogs need a single-threaded apartment on the UI thread.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            try
            {
                // Install mode needs exactly one argument spelled "Install", matched
                // case-sensitively. Environment.Exit ends the process here, so no UI or logging
                // setup runs in this mode.
                if (args != null && args.Length == 1 && args[0] == "Install")
                {
                    // Runs before log4net is configured, so errors logged by the registry helpers
                    // in this mode go to whatever logger state exists at that point.
                    Install();
                    Environment.Exit(0);
                    return;
                }
                if (args != null && args.Length == 1 && args[0] == "UnInstall")
                {
                    // Removes the keys that Install created, using the same grouping of file
                    // suffixes, then exits without starting the UI.
                    UnInstall();
                    Environment.Exit(0);
                    return;
                }
                // Visual styles must be switched on before any window is created, including the
                // MsgTipsForStart prompt that ExistRunningInstance may show.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                //当前进程运行时直接退出
                if (ExistRunningInstance())
                {
                    // Another copy from the same executable path was brought to the front, so this
                    // process ends quietly.
                    Environment.Exit(0);
                    return;
                }
                // The handlers are attached only after the single-instance check. Anything thrown
                // earlier reaches only the catch block at the end of Main.
                Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
                // Registered before BasicDB.Instance is first touched, so dependency DLLs kept in
                // the region folder or the bin folder can be located while business objects load.
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
                // The log configuration file is named after the executable plus ".log4.config",
                // for example "TorveRex.exe.log4.config" in the install folder.
                log4net.Config.XmlConfigurator.Configure(new FileInfo(Application.ExecutablePath + ".log4.config"));
                Golobal.Log.Info("开始进入软件！");
                // First-run check: it looks in HKCR for a key named area alias +
                // GetProjectRegName(). With default settings and an area alias "AB", that key is
                // "ABTorveRex". If it is missing, the full association setup runs before the UI
                // starts.
                if (!IsReged(BasicDB.Instance.AreaAliasName))
                {
                    Install();
                }
                // Makes sure the browser-host registration is present before any window that may
                // need it is shown.
                JudgeFox();

                // Rebuilds the project path from every argument except the login token, joined by
                // single spaces. A path the shell split at a space, such as "D:\my" and "bid.tbp",
                // becomes "D:\my bid.tbp" again.
                string strArgs = "";

                foreach (string str in args)
                {
                    if (!str.StartsWith("/loginToken:"))
                    {
                        strArgs += str + " ";
                    }
                }

                // Removes the trailing separator left by the loop. With no arguments the result
                // stays an empty string.
                strArgs = strArgs.TrimEnd(' ');
                TBContext.OCType tbOpenType = TBContext.OCType.None;
                string strCreateId = "";
                string zbFilePath = "";
                string prjFilePath = "";
                string notesData = "";
                string loginToken = string.Empty;
                // Only the first "/loginToken:" argument counts. "/loginToken:abc" gives "abc",
                // and the prefix length is cut off exactly.
                foreach (string str in args)
                {
                    if (str.StartsWith("/loginToken:"))
                    {
                        loginToken = str.Substring("/loginToken:".Length);
                        break;
                    }
                }
                //招投标文件生成工具  for 二版
                if (args.Length > 2 && args[0].Equals("/new2019GenType"))
                {
                    //设置创建的投标文件
                    if (args[1].Equals("/2019LoadPrj"))
                    {
                        // Form "/new2019GenType /2019LoadPrj <path> [/isadvoption]". The path
                        // replaces strArgs, so the File.Exists handoff check and
                        // MainForm.CurrentProjectPath both use it.
                        tbOpenType = TBContext.OCType.Loadprj;
                        notesData = args[2].TrimEnd(' ');
                        strArgs = notesData;
                        // The switch is honoured only as a fourth argument, and only when there
                        // are exactly four arguments.
                        if (args.Length == 4 && args[3].Equals("/isadvoption"))
                        {
                            tbOpenType = TBContext.OCType.DecompilePrj;
                        }
                    }
                    //打开投标文件制作工具
                    else if (args[1].Equals("/2019genbidfile"))
                    {
                        // Form "/new2019GenType /2019genbidfile <createId> <tender file> <project
                        // file>", which reads positions 2 to 4. strArgs is cleared, so the edition
                        // handoff below is skipped and the main form gets an empty project path.
                        tbOpenType = TBContext.OCType.New2019GenType;
                        strCreateId = args[2];
                        zbFilePath = args[3].TrimEnd(' ');
                        prjFilePath = args[4].TrimEnd(' ');
                        strArgs = "";
                    }
                }

                // The edition handoff runs only when the joined arguments name an existing file.
                // An empty or non-existent path skips straight to UI setup.
                if (File.Exists(strArgs))
                {
                    // Several HKCR keys can point into the same install folder, so duplicate
                    // Start.exe paths are removed before each is tried.
                    string[] prefxs = GetAllInstalledTools().Distinct().ToArray();
                    if (prefxs.Length > 0)
                    {
                        // Unzips the project to read its region and template code, which
                        // GetIsSupportExe then compares against each installed edition.
                        var prjDQInfo = GetProjectDQInfo(strArgs);

                        bool isCurrentExe = false;
                        var currentVer = false;
                        // Runs at most two passes over the editions: first with currentVer false,
                        // then with it true. After the second pass the flag flips back to false
                        // and the loop ends.
                        do
                        {
                            foreach (var pfx in prefxs)
                            {
                                // Each candidate gets its own BasicDB built from its Start.exe
                                // path. That object decides whether it accepts the project in the
                                // current pass.
                                var db = new BasicDB(pfx);
                                if (!db.GetIsSupportExe(prjDQInfo, db, currentVer))
                                {
                                    continue;
                                }

                                // Turns a Start.exe path into the main executable path. The text
                                // is lowercased, "shell\open\command" and "start.exe" are
                                // stripped, and ProductMainExe from this process's
                                // BasicDB.Instance (not the candidate's db) is appended. Example:
                                // "C:\T\Lib\Start.exe" becomes "c:\t\lib\" plus that name.
                                string isntallExePath = pfx.ToLower().Replace("shell\\open\\command", "").Replace("start.exe", "") + BasicDB.Instance.ProductMainExe;

                                // Compared without case. A match means this process is the right
                                // edition, so it keeps running instead of starting a copy of
                                // itself.
                                if (isntallExePath.ToLower() == Application.ExecutablePath.ToLower())
                                {
                                    isCurrentExe = true;
                                    break;
                                }
                                // Starts the matching edition with the same argument string, then
                                // ends this process. Because of Environment.Exit, the loop never
                                // moves on to another candidate.
                                Process p = new Process();
                                p.StartInfo.FileName = isntallExePath;
                                p.StartInfo.Arguments = strArgs;
                                p.Start();
                                Environment.Exit(0);
                            }
                            if (isCurrentExe)
                            {
                                break;
                            }
                            currentVer = !currentVer;
                        } while (currentVer);
                        // Neither pass found an edition that accepts the file. The user is told
                        // which region's tool to install and Main returns without showing any
                        // window.
                        if (!isCurrentExe)
                        {
                            MsgBox.ShowError("请安装" + prjDQInfo.DQInfo + "对应【投标制作软件】！");
                            return;
                        }
                    }
                }

                // The skin and UI culture must be set before the first form is built, or that form
                // starts with the defaults.
                AppSetting.SkinName = AppSetting.ConfigGetValue("defaultSkin");
                ResourceCulture.SetCurrentCulture(ResourceCulture.GetDefaultLanguageType());
                // The context is created before frmScreen is requested through TBContext.Instance,
                // and it is later shared by the splash dialog and the main form.
                TBContext tbtx = TBContext.CreateInstance();
                // With an empty strArgs the extension is empty and the check passes. Only a
                // ".byebidf" file on a non-advanced edition stops start-up here.
                if (!CheckExtension(strArgs))
                {
                    Environment.Exit(0);
                    return;
                }
                // The local PDF service starts when either configured PDF open type is a CEF type,
                // or when ForceStartNancy is set.
                PDFShowHelper pdf = new PDFShowHelper();
                if (pdf.IsCefPdfType(BasicDB.Instance.OrgPdfOpenType) ||
                    pdf.IsCefPdfType(BasicDB.Instance.BZT_PdfOpenType) ||
                    BasicDB.Instance.ForceStartNancy)
                {
                    pdf.StartService();
                }

                if (BasicDB.Instance.EnableNationalSupport)
                {
                    HistoryService.CopyRecordDB();
                }

                //获取存储是否开启专业版标识
                if (BasicDB.Instance.AdvancedEdition)
                {
                    AdvanceTBGlobalInfo.InitAdvTBGlobalInfo();
                }
                //弹出程序入口页
                frmScreen frm = TBContext.Instance.GetExtType<frmScreen>(null);
                // The open mode and token are always copied. The generation fields are copied only
                // in New2019GenType mode and otherwise keep the context's own values.
                tbtx.OpenModel = tbOpenType;
                tbtx.LoginToken = loginToken;
                if (tbOpenType == TBContext.OCType.New2019GenType)
                {
                    tbtx.CreateGuid = strCreateId;
                    tbtx.ZbFilePathName = zbFilePath;
                    tbtx.ProjectFilePathName = prjFilePath;
                }
                frm.TBContext = tbtx;

                // Any result other than OK, including closing the splash window, ends the
                // application before the main form is touched.
                if (frm.ShowDialog() != DialogResult.OK)
                {
                    Environment.Exit(0);
                    return;
                }

                // MainForm is read only after the splash returns OK. It receives the same context
                // object and the possibly empty project path, then becomes the message loop's
                // form.
                MainForm.CurrentProjectPath = strArgs;
                MainForm.TBContext = tbtx;
                Application.Run(MainForm);
            }
            catch (Exception ex)
            {
                // Start-up failures are matched on message substrings. The outer test is
                // case-insensitive, but the "ExceptionMessage" branch below is case-sensitive, so
                // a lower-case match falls to the general Start prompt. Any other error shows its
                // full text.
                Golobal.Log.Error("tooltip:" + ex.ToString());
                if (ex.Message.ToLower().Contains("sqlite") ||
                    ex.Message.ToLower().Contains("不能为null".ToLower()) ||
                    ex.Message.Contains("146232832") ||
                    ex.Message.ToLower().Contains("未能加载文件或程序集".ToLower()) ||
                    ex.Message.Contains("-2147467259") ||
                    ex.Message.ToLower().Contains("此应用无法在你的电脑上运行".ToLower()) ||
                    ex.Message.ToLower().Contains("ExceptionMessage".ToLower())
                    )
                {
                    if (ex.Message.Contains("ExceptionMessage"))
                    {
                        new MsgTipsForStart(MsgTipsForStart.MsgType.StartNoDB).ShowDialog();
                    }
                    else
                    {
                        new MsgTipsForStart(MsgTipsForStart.MsgType.Start).ShowDialog();
                    }
                }
                else
                    MsgBox.ShowError("tooltip:" + ex.ToString());
            }
        }

        /// <summary>
        /// Called by the runtime for each assembly it cannot find. The rules are tried in order:
        /// the tbl cache, the fixed names loaded from the region folder, then the TorveRex
        /// assemblies. Returning null lets the load fail normally.
        /// </summary>
        static System.Reflection.Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            if (tbl == null) tbl = new Hashtable();
            string assName = args.Name.Substring(0, args.Name.IndexOf(" ")).Trim(',').Trim(' ') + ".dll";
            // Any name containing "movie" is not resolved here and comes back as a failed load.
            if (assName.Contains("movie")) return null;

            string assPath = "";
            if (tbl.ContainsKey(assName))
                assPath = tbl[assName].ToString();

            if (!string.IsNullOrEmpty(assPath))
            {
                return Assembly.LoadFile(assPath); //动态加载
            }
            // "PublicStyleBuilder" requests are excluded from the AlvorioCtlSkin rule, so they
            // fall through to the later checks. These region-folder loads rely on BasicDB.Instance
            // being usable inside the resolver.
            if (args.Name.Contains("AlvorioCtlSkin") && !args.Name.Contains("PublicStyleBuilder"))
                return Assembly.LoadFile(Application.StartupPath + "\\" + BasicDB.Instance.SoftWareArea + "\\AlvorioCtlSkin.dll");
            // Checked after the AlvorioCtlSkin rule. "Alvorio.CtlSkin", with a dot, is a separate
            // file in the same region folder under StartupPath\<SoftWareArea>.
            if (args.Name.Contains("Alvorio.CtlSkin"))
                return Assembly.LoadFile(Application.StartupPath + "\\" + BasicDB.Instance.SoftWareArea + "\\Alvorio.CtlSkin.dll");
            if (args.Name.Contains("AlvorioZBTool"))
                return Assembly.LoadFile(Application.StartupPath + "\\" + BasicDB.Instance.SoftWareArea + "\\AlvorioZBTool.dll");
            if (args.Name.Contains("ZaldaLio.Common"))
                return Assembly.LoadFile(Application.StartupPath + "\\" + BasicDB.Instance.SoftWareArea + "\\ZaldaLio.Common.dll");

            // TorveRex assemblies are loaded from the "bin" subfolder of the base directory when
            // the file is there. Otherwise they come from the base directory itself.
            if (args.Name.Contains("TorveRex"))
            {
                string s = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "bin\\" + assName);
                if (!File.Exists(s))
                {
                    return Assembly.LoadFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assName));
                }
                else
                {
                    return Assembly.LoadFile(s);
                }
            }

            // A null result makes the runtime report the original load failure to the requesting
            // code.
            return null;
        }
        /// <summary>
        /// IE CEF内核参数设置
        /// 检查注册表所设置的参数
        /// </summary>
        private static void JudgeFox()
        {
            // The copy of CHBidApp.exe beside this executable is preferred. Its presence also
            // makes the path check below stricter.
            string execuationPath = Application.StartupPath + "\\CHBidApp.exe";

            // The default value of the CHBidApp.Bidder open command decides whether the
            // browser-host registration must be re-imported. It counts as present when the value
            // mentions "browser_subprocess_path". When CHBidApp.exe exists beside this exe, the
            // value must also contain that exe's path, ignoring case.
            RegistryKey regBidKey = Registry.ClassesRoot.OpenSubKey(@"CHBidApp.Bidder\Shell\open\command");

            bool haveSettting = false;
            if (regBidKey != null)
            {
                object regValue = regBidKey.GetValue("");
                if (regValue != null)
                {
                    if (regValue.ToString().ToLower().Contains("browser_subprocess_path"))
                    {
                        haveSettting = true;
                    }
                    if (File.Exists(execuationPath))
                    {
                        if (!regValue.ToString().ToLower().Contains(execuationPath.ToLower()))
                        {
                            haveSettting = false;
                        }
                    }

                }
            }

            if (!haveSettting)
            {
                // When the local copy is missing, the copy in the Windows directory is used. The
                // .reg file always comes from the Registration folder under the Windows directory.
                string winDir = ComFunction.GetWinDir();
                if (!File.Exists(execuationPath))
                {
                    execuationPath = winDir + "\\CHBidApp.exe";
                }
                // Nothing is imported when neither copy of the executable exists, so the
                // registration is left as it was.
                if (File.Exists(execuationPath))
                {
                    Process cmdProc = new Process();
                    cmdProc.StartInfo.FileName = "Regedit.exe";
                    // The registration script is handed to Regedit in silent mode.
                    // Regedit is started without waiting for it.
                    cmdProc.StartInfo.Arguments = "/s  \"" + winDir + "\\Registration\\CHBidApp.reg\"";
                    cmdProc.Start();
                }
            }
        }

        /// <summary>
        /// Errors raised while reporting an error are swallowed, so this handler never throws again
        /// inside the runtime's unhandled-exception path.
        /// </summary>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs ex)
        {
            try
            {
                DealException(ex.ExceptionObject as Exception);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Swaps raw error text for a missing-driver notice using the iedrive entries in the
        /// OCXInfo resource. Each node whose "key" attribute occurs in the text replaces the whole
        /// text with the notice plus the node's "child" value. After the first replacement, later
        /// keys are matched against the notice, not the original text.
        /// </summary>
        private static string ReplaseDriverSS(string ss)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(Properties.Resources.OCXInfo);
            var nl = doc.SelectNodes("root/clsids/iedrive");
            foreach (XmlNode item in nl)
            {
                // Example: for a node with key "K" and child "D", any message containing "K"
                // becomes the missing-driver heading, a line break, then "D".
                if (ss.Contains(item.Attributes["key"].Value.ToString()))
                {
                    if (string.IsNullOrEmpty(item.Attributes["child"].Value.ToString()))
                    {
                        ss = "产生异常缺失驱动程序：\r\n";
                    }
                    else
                    {
                        ss = "产生异常缺失驱动程序：\r\n" + item.Attributes["child"].Value.ToString();
                    }
                }

            }
            return ss;
        }
        /// <summary>
        /// Exceptions from the UI thread come here. With this handler attached, Windows Forms does
        /// not show its own crash dialog, so DealException is the only report.
        /// </summary>
        static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs ex)
        {
            try
            {
                DealException(ex.Exception);
            }
            catch
            { }
        }
        /// <summary>
        /// Turns an exception into a user-facing reaction. The tests run in order and the first
        /// match wins, so a message matching two rules gets only the earlier reaction. Only the
        /// ignored disposed-object case returns before logging; every other case is logged at error
        /// level first.
        /// </summary>
        private static void DealException(Exception e)
        {
            // Disposed-object errors coming from DiskAllocation or ImageTable are dropped without
            // being logged or shown.
            if (e.Message.Contains("Cannot access a disposed object"))
            {
                if (e.Message.Contains("DiskAllocation") || e.Message.Contains("ImageTable"))
                {
                    return;
                }
            }
            Golobal.Log.Error("客户端异常记录：", e);
            Type t = e.GetType();
            // The type is compared by simple name only, so an exception class named UseException
            // in any namespace shows just its message.
            if (t.Name == "UseException")
            {
                MsgBox.ShowError(e.Message);
            }
            else if (t.Name == "InteropException" || e.Message.Contains("System.Runtime.InteropServices.ExternalException"))
            {
                // Interop failures go to ComFunction.DoDetection instead of a dialog here. The
                // message text is passed along and false is the second argument.
                ComFunction.DoDetection(e.Message, false);
            }
            else if (e.StackTrace.Contains("ZbFileEngTools") && e.Message.Contains("发生运行时错误"))
            {
                MsgBox.ShowInformation("请检查是否已经安装.NET Framework 3.5");
            }
            else if (e.StackTrace.Contains("GetCursorPos"))
            {
                MsgBox.ShowInformation("请尝试勾选【其它设置】中【保存时去除自然人数字签名】选项");
            }
            else if (e.StackTrace.ToLower().Contains("opencontainertype,flags,specificcontainer") ||
                e.StackTrace.Contains("CryptAcquireContext") ||
                e.StackTrace.Contains("CspParameters"))
            {
                MsgBox.ShowInformation("读取UKEY密钥容器时发生异常\r\n1.请更换高版本驱动\r\n2.请在配置文件中的appSettings节内增加如下配置项（认证服务器标识为：mishujscssp1,请按实际提供微软官方认证服务器标识值进行配置）\r\n《add key=\"mishujscssp1\" value=\"1\"/》");
            }
            else if (e.Message.Contains("倒数第5个参数,为非link"))
            {
                new MsgTipsForStart(MsgTipsForStart.MsgType.VCredist).ShowDialog();
            }
            else if (e.Message.ToLower().Contains("sqlite") ||
                e.Message.ToLower().Contains("不能为null".ToLower()) ||
                e.Message.Contains("146232832") ||
                e.Message.ToLower().Contains("未能加载文件或程序集".ToLower()) ||
                e.Message.Contains("-2147467259") ||
                e.Message.ToLower().Contains("此应用无法在你的电脑上运行".ToLower())
                )
            {
                new MsgTipsForStart(MsgTipsForStart.MsgType.Start).ShowDialog();
            }
            else if (e.StackTrace.ToLower().Contains("System.Windows.Forms.VisualStyles.VisualStyleRenderer.GetBackgroundContentRectangle(IDeviceContext".ToLower()))
            {
                MsgBox.ShowInformation("软件未安装dotNet4.0运行库，请先安装dotNet4.0，再进行软件安装与使用。");
            }
            else if (e.StackTrace.ToLower().Contains("System.Windows.Forms.VisualStyles.VisualStyleRenderer.DrawImage".ToLower()))
            {
                MsgBox.ShowInformation("可能您的驱动未升级,请升级您的显卡驱动，再进行软件安装与使用。");
            }
            else if (e.Message.Contains("关闭的对象") || e.StackTrace.Contains("关闭的对象") ||
                 e.Message.Contains("VisualStyleRenderer") || e.StackTrace.Contains("VisualStyleRenderer") ||
                 e.Message.Contains("无法分析 CSS 值。") || e.StackTrace.Contains("无法分析 CSS 值。") ||
                 e.Message.Contains("句柄无效") || e.StackTrace.Contains("句柄无效") ||
                 e.Message.Contains("参数无效"))
            {
                Golobal.Log.Info(e);
                return;
            }
            else
            {
                // Fallback: the error-report dialog with the message run through ReplaseDriverSS.
                // An empty message becomes "出现未知错误".
                ErrorSender eSender = new ErrorSender();
                string errMsg = "";
                errMsg = e.Message;
                if (string.IsNullOrEmpty(errMsg)) errMsg = "出现未知错误";
                eSender.ErrorInfo = ReplaseDriverSS(errMsg);
                // Project path, version text, log file and colours are filled in only when a main
                // form exists. The log name uses the current date as two-digit year, month and
                // day, for example "log\MyLog" plus six digits plus ".txt".
                if (MainForm != null)
                {
                    ((DSkinForm)eSender).Icon = MainForm.Icon;
                    eSender.ProjectFilePath = MainForm.TBContext.ProjectFilePathName;
                    eSender.SysNameAndVersion = TorveRex.Bizlogic.@global.BasicDB.Instance.SysName + " V" + MainForm.TBContext.VersionInfo.MainVersion + "\\" + MainForm.TBContext.VersionInfo.SubVersion;
                    eSender.LogFile = Application.StartupPath + "\\log\\MyLog" + DateTime.Now.ToString("yyMMdd", DateTimeFormatInfo.InvariantInfo) + ".txt";
                    eSender.BackColor = MainForm.BackColor;
                }
                eSender.ShowDialog();
            }
        }
        /// <summary>
        /// Reads the region and template code stored inside a zipped project file. The archive is
        /// extracted to a new GUID-named folder under the system temp directory, the data file is
        /// opened and its first T_ProjectInfo row is read. The folder is then deleted. On any
        /// failure the caller gets a ProjectInfo with its default values.
        /// </summary>
        private static TorveRex.Bizlogic.@global.BasicDB.ProjectInfo GetProjectDQInfo(string strFilePath)
        {
            TorveRex.Bizlogic.@global.BasicDB.ProjectInfo info = new TorveRex.Bizlogic.@global.BasicDB.ProjectInfo();
            string tmpFilePath = strFilePath.Trim();
            FileInfo fi = new FileInfo(tmpFilePath);
            string tmpDir = ComFunction.GetSysTempDir() + "\\" + System.Guid.NewGuid().ToString();
            DirectoryOpi.TruncateDirPath(tmpDir, true);
            new ZipFile().UnZipFile(tmpFilePath, tmpDir + "\\", "to:/");
            // Only the top level of the extracted folder is searched. If several files end in
            // ".db" or ".tbp", the last one listed wins.
            string[] files = Directory.GetFiles(tmpDir);
            string dataPath = "";
            foreach (var item in files)
            {
                if (item.ToLower().EndsWith(".db") || item.ToLower().EndsWith(".tbp"))
                {
                    dataPath = item;
                }
            }

            // No data file found leaves dataPath empty, so File.Exists is false and the
            // damaged-file message is shown.
            if (!File.Exists(dataPath))
            {
                MsgBox.ShowInformation("打开失败\n 文件已经被损坏，无法正确打开!");
                return info;
            }
            #region 获取省份
            string prefix = Path.GetFileNameWithoutExtension(dataPath);
            // A data file whose base name is longer than ten characters is opened through a copy
            // named "byezbtools". Example: "abcdefghijk.db" (eleven characters) is copied to
            // "byezbtools.db" in the same folder.
            if (prefix.Length > 10)
            {
                string dataPath1 = dataPath.Replace(prefix, "byezbtools");
                File.Copy(dataPath, dataPath1);
                dataPath = dataPath1;
            }

            ProjectDB mydb = new ProjectDB(dataPath);
            try
            {
                // Only the first row is used. An empty table leaves DQInfo and UseZBTempCode at
                // their defaults.
                DataView dvT_ProjectInfo = mydb.ExecuteDataView("SELECT * FROM T_ProjectInfo", null);
                if (dvT_ProjectInfo.Count > 0)
                {
                    info.DQInfo = dvT_ProjectInfo[0]["DQInfo"].ToString();
                    info.UseZBTempCode = dvT_ProjectInfo[0]["UseZBTempCode"].ToString();
                }
            }
            catch
            {
                MsgBox.ShowInformation("解压文件有误，请尝试解压原文件");
            }
            #endregion 获取省份

            try
            {
                // Cleanup errors, such as a file still locked by the database, are ignored so the
                // caller still gets the info that was read.
                DirectoryOpi.TruncateDirPath(tmpDir, false);
            }
            catch
            {
            }
            return info;
        }

        /// <summary>
        /// 获取已安装的投标文件制作工具路径
        /// </summary>
        private static string[] GetAllInstalledTools()
        {
            // Scans every HKCR key name, so the cost grows with the size of the classes root. The
            // result is one Start.exe path per matching key, in registry order, and duplicates are
            // possible.
            RegistryKey root = Registry.ClassesRoot;
            RegistryKey regCommand = null;
            ArrayList al = new ArrayList();

            foreach (string subRoot in root.GetSubKeyNames())
            {
                // Every HKCR key ending in this tool's project registration name counts as an
                // installed edition, region-prefixed or not. The tool folder is taken as the
                // command text up to its last directory separator.
                if (subRoot.EndsWith(Program.GetProjectRegName(), StringComparison.OrdinalIgnoreCase))
                {
                    regCommand = root.OpenSubKey(subRoot + @"\Shell\open\command");
                    if (regCommand != null)
                    {
                        string strCmd = Convert.ToString(regCommand.GetValue(null));
                        if (strCmd.IndexOf(Path.DirectorySeparatorChar) >= 0)
                        {
                            // Keeps the command up to and including its last directory separator.
                            // Example: RegFile writes commands like C:\T\TorveRex.exe "%1", which
                            // gives "C:\T\". A command with no separator is skipped.
                            string dirPath = strCmd.Substring(0, strCmd.LastIndexOf(Path.DirectorySeparatorChar) + 1);

                            string exePath = Path.Combine(dirPath, "Start.exe");
                            // Falls back to the Lib subfolder. The fallback path is added even
                            // when it does not exist either, and a later Process.Start on it would
                            // fail.
                            if (!File.Exists(exePath))
                            {
                                exePath = Path.Combine(dirPath, "Lib\\Start.exe");
                            }
                            al.Add(exePath);
                        }
                    }
                }
            }
            // Copies the ArrayList into a string array, keeping its order.
            string[] ret = new string[al.Count];
            for (int i = 0; i < al.Count; i++)
            {
                ret[i] = al[i].ToString();
            }
            return ret;
        }
        /// <summary>
        /// 检查工程文件扩展名是否可由本版本打开
        /// </summary>
        /// <param name="prjPath"></param>
        /// <returns></returns>
        private static bool CheckExtension(string prjPath)
        {
            // The advanced edition opens every extension, so the .byebidf test applies only to the
            // standard edition.
            if (BasicDB.Instance.AdvancedEdition)
            {
                return true;
            }
            if (Path.GetExtension(prjPath).ToLower().Equals(".byebidf"))
            {
                MsgBox.ShowInformation("本版本无法打开专业版投标文件");
                return false;
            }
            return true;
        }
        /// <summary>
        /// 判断当前进程存在
        /// </summary>
        /// <returns></returns>
        private static bool ExistRunningInstance()
        {
            Process currentProcess = Process.GetCurrentProcess();
            foreach (Process process in Process.GetProcessesByName(currentProcess.ProcessName))
            {
                if (process.Id != currentProcess.Id)
                {
                    // Reading MainModule of another process can throw, for example across
                    // elevation levels. Such processes are logged and skipped, which counts them
                    // as not running.
                    try
                    {
                        if (process.MainModule.FileName == currentProcess.MainModule.FileName)
                        {
                            if (new MsgTipsForStart(MsgTipsForStart.MsgType.Process).ShowDialog() == DialogResult.Retry)
                            {
                                return ExistRunningInstance();
                            }

                            if (!IsZoomed(process.MainWindowHandle))
                            {
                                ShowWindowAsync(process.MainWindowHandle, 4);
                            }
                            SetForegroundWindow(process.MainWindowHandle);
                            return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Golobal.Log.Info(ex.ToString());
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Full association setup, in this order: FIPS flag, DPI compatibility flag, icon paths,
        /// associations for each suffix row, associations for the current area, the shell
        /// notification, two silent .reg imports that are waited on one after the other, version
        /// keys and file, exePath.config, optional CA record, and control HTML. Exceptions from
        /// SetAppDPI or the version-key steps propagate to the caller.
        /// </summary>
        private static void Install()
        {
            SetFipsValue();
            SetAppDPI();
            BasicDB db = BasicDB.Instance;
            // Each icon is looked for beside the executable first and then in the Lib subfolder.
            // The Lib path is used even if it does not exist there either.
            string zbIcon = Application.StartupPath + "\\ProjectViewIcon1.ico";
            if (!File.Exists(zbIcon)) zbIcon = Application.StartupPath + "\\Lib\\ProjectViewIcon1.ico";
            string dyIcon = Application.StartupPath + "\\ProjectViewIcon2.ico";
            if (!File.Exists(dyIcon)) dyIcon = Application.StartupPath + "\\Lib\\ProjectViewIcon2.ico";
            string bdIcon = Application.StartupPath + "\\ProjectViewIcon3.ico";
            if (!File.Exists(bdIcon)) bdIcon = Application.StartupPath + "\\Lib\\ProjectViewIcon3.ico";
            DataView FileSuffixs = db.GetFileSuffixs();
            if (FileSuffixs.Count > 0)

            {
                // Rows are indexed by position in the view. The RowFilter set below is cleared
                // again before the next pass, or Count and the row order would change under the
                // loop.
                for (int j = 0; j < FileSuffixs.Count; j++)
                {
                    string projPreFix = FileSuffixs[j]["FileFilter"].ToString();
                    if (!string.IsNullOrEmpty(projPreFix))
                    {
                        string proFilter = FileSuffixs[j]["ProjectPrefx"].ToString();
                        // Single quotes are doubled so that a suffix containing a quote still
                        // forms a valid filter expression.
                        FileSuffixs.RowFilter = "FileFilter='" + projPreFix.Replace("'", "''") + "'";
                        List<string> lstPrj = new List<string>();
                        foreach (DataRowView dlvArea in FileSuffixs)
                        {
                            if (!string.IsNullOrEmpty(dlvArea["ProjectPrefx"].ToString()) && !lstPrj.Contains(dlvArea["ProjectPrefx"].ToString()))
                            {
                                lstPrj.Add(dlvArea["ProjectPrefx"].ToString());
                            }
                        }

                        // When one suffix is shared by several project prefixes, all of them are
                        // joined with "/" and used as the area alias. Example: rows (".x","P1")
                        // and (".x","P2") both register under "P1/P2". A single prefix keeps the
                        // row's own value.
                        if (lstPrj.Count > 1)
                        {
                            proFilter = "";
                            foreach (string s in lstPrj)
                            {
                                proFilter += s + "/";
                            }
                            proFilter = proFilter.TrimEnd('/');
                        }
                        FileSuffixs.RowFilter = "";
                        InsTallFile(proFilter, zbIcon, dyIcon, bdIcon, projPreFix);
                    }
                }
            }

            // The current area is registered last. Any key it shares with a suffix row ends up
            // with this call's values.
            InsTallFile(db.AreaAliasName, zbIcon, dyIcon, bdIcon, db.FileFilter);

            SHChangeNotify(0x8000000, 0x1000, IntPtr.Zero, IntPtr.Zero);
            string winDir = ComFunction.GetWinDir();
            Process cmdProc = new Process();
            cmdProc.StartInfo.FileName = "Regedit.exe";
            cmdProc.StartInfo.Arguments = "/s  \"" + winDir + "\\Registration\\CHBidApp.reg\"";
            cmdProc.Start();
            // Each import is waited on, so the ZBTool registration always runs after the CHBidApp
            // one has finished.
            cmdProc.WaitForExit();
            cmdProc.Close();
            cmdProc.Dispose();
            Process cmdProc1 = new Process();
            cmdProc1.StartInfo.FileName = "Regedit.exe";
            cmdProc1.StartInfo.Arguments = "/s  \"" + winDir + "\\Registration\\ZBTool.reg\"";
            cmdProc1.Start();
            cmdProc1.WaitForExit();
            cmdProc1.Close();
            cmdProc1.Dispose();
            // The HKCR\SOFTWARE\InstallInfo key is opened for writing and must already exist for
            // the lines below to work.
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(@"SOFTWARE\InstallInfo", true);
            RegistryKey rk2 = rk.OpenSubKey(@".versionInfo", true);
            // The install time is written only when .versionInfo is first created. The "igauid"
            // GUID is kept across reinstalls and is only added when it is missing.
            if (rk2 == null)
            {
                rk2 = rk.CreateSubKey(@".versionInfo");
                rk2.SetValue("", System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo));
                rk2.SetValue("igauid", System.Guid.NewGuid());//国密应用id，os控件用于校验软件组合正确解密国密bin文件
            }
            //guid不存在时自动新增
            else if (rk2.GetValue("igauid") == null)
            {
                rk2.SetValue("igauid", System.Guid.NewGuid());
            }

            string versionPath = ComFunction.GetWinDir() + "\\Registration\\\\DMZJSBidApp.versionInfo";
            if (File.Exists(versionPath))
            {
                File.Delete(versionPath);
            }
            // The version file is deleted and rewritten on each install with the current time,
            // encoded by CryptData.EncodeJson using the given key string.
            string result = ZaldaLio.Common.CryptData.EncodeJson(System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo), "alvorio");
            File.WriteAllText(versionPath, result);
            string path = Application.StartupPath + "\\config\\exePath.config";
            if (File.Exists(path))
            {
                string strPathInfo = File.ReadAllText(path);

                // Only the exact empty exePath element is replaced, with the install folder plus a
                // trailing backslash. A file that already holds a value or uses other spacing is
                // left unchanged.
                strPathInfo = strPathInfo.Replace("<add key=\"exePath\" value=\"\" />",
                    "<add key=\"exePath\" value=\"" + Application.StartupPath + "\\\" />");
                File.WriteAllText(path, strPathInfo);
            }

            if (db.IsUseEpReadFile)
            {
                new ZtbCaExternalProxy().RecordData(false);
            }

            // Failures while generating the control HTML do not stop the installation.
            try
            {
                new TBContext().GenControlHtml();
            }
            catch
            {
            }

        }
        /// <summary>
        /// Registers every shell association for one area. FileFilter is usually a key path such as
        /// ".x\Shell\Open". The Replace calls rely on that shape: ".x\Shell\Open" gives the Create
        /// variant ".x\Shell\Create\Shell\Open_CA". Most entries get a ProgID named area alias plus
        /// a fixed suffix, with Start.exe as the open command.
        /// </summary>
        private static void InsTallFile(string areaAliasName, string zbIcon, string dyIcon, string bdIcon, string FileFilter)
        {
            #region 招标书
            //招标文件默认图标
            RegFile(FileFilter + "\\Shell\\Open", areaAliasName + "ZBNew2019OpenType", zbIcon, Application.StartupPath + "\\Start.exe");
            //提交版投标文件默认图标
            RegFile(FileFilter + ".TJ\\Shell\\Open", areaAliasName + "TJNew2019OpenType", zbIcon, Application.StartupPath + "\\Start.exe");
            RegFile(FileFilter + ".TJ\\Shell\\Edit", areaAliasName + "TJNew2019EditType", zbIcon, Application.StartupPath + "\\Start.exe");
            //代理投标文件默认图标
            RegFile(FileFilter + ".DY\\Shell\\Open", areaAliasName + "DYNew2019OpenType", dyIcon, Application.StartupPath + "\\Start.exe");
            RegFile(FileFilter + ".DY\\Shell\\Edit", areaAliasName + "DYNew2019EditType", dyIcon, Application.StartupPath + "\\Start.exe");
            //报价文件打开时的图标
            RegFile(FileFilter + ".BJ\\Shell\\Open", areaAliasName + "BJNew2019OpenType", bdIcon, Application.StartupPath + "\\Start.exe");

            string proExe = Application.StartupPath + "\\TenderTool_2019.exe";
            if (!File.Exists(proExe)) proExe = Application.StartupPath + "\\Lib\\TenderTool_2019.exe";

            // The project-file ProgID uses the TenderTool executable as its icon and this
            // executable as its open command.
            string regProPrefx = GetProjectFilter();
            string regProName = GetProjectRegName(regProPrefx);
            //投标文件工程文件
            RegFile(regProPrefx, areaAliasName + regProName, proExe, Application.ExecutablePath);
            //投标文件工程文件 不带省份全称
            RegFile(regProPrefx, regProName, proExe, Application.ExecutablePath);

            //工程文件个人件证书打开
            string zbCaIcon = Application.StartupPath + "\\ProjectViewIcon4.ico";
            if (!File.Exists(zbCaIcon)) zbCaIcon = Application.StartupPath + "\\Lib\\ProjectViewIcon4.ico";
            // Open_CA and Edit_CA share one ProgID name, so the second call rebuilds that ProgID.
            // Since both calls pass the same icon and command, the result is the same.
            RegFile(FileFilter + "\\Shell\\Open_CA", areaAliasName + "ZBNew2019OpenType_CA", zbCaIcon, Application.StartupPath + "\\Start.exe");
            RegFile(FileFilter + "\\Shell\\Edit_CA", areaAliasName + "ZBNew2019OpenType_CA", zbCaIcon, Application.StartupPath + "\\Start.exe");
            RegFile(FileFilter.Replace("\\Shell\\Open", "\\Shell\\Create") + "\\Shell\\Open_CA", areaAliasName + "ZBNew2019OpenType_CA", zbCaIcon, Application.StartupPath + "\\Start.exe");
            #endregion
            //通过注册表统一增加后缀
            #region 后缀默认图标

            RegFile(@".CHBidFileApp\Shell\Open", areaAliasName + "ZBNew2019OpenType", zbIcon, Application.StartupPath + "\\Start.exe");
            RegFile(@".CHBidFileApp\Shell\Open_CA", areaAliasName + "ZBNew2019OpenType_CA", zbCaIcon, Application.StartupPath + "\\Start.exe");
            RegFile(@".DB\Shell\Open", areaAliasName + "databaseNew2019OpenType", zbCaIcon, Application.StartupPath + "\\Start.exe");
            RegFile(@".tbp\Shell\Open", areaAliasName + "tbpAppOpenType", zbCaIcon, Application.StartupPath + "\\Start.exe");
            #endregion

            #region 后缀增加自定义图标

            //注册表增加
            RegFileByAppSettings(ConfigurationManager.AppSettings["zbFileFilter"], areaAliasName + "ZBNew2019OpenType", zbIcon);
            RegFileByAppSettings(ConfigurationManager.AppSettings["dyFileFilter"], areaAliasName + "DYNew2019OpenType", dyIcon);
            RegFileByAppSettings(ConfigurationManager.AppSettings["tjFileFilter"], areaAliasName + "TJNew2019OpenType", zbIcon);
            RegFileByAppSettings(ConfigurationManager.AppSettings["dyEditFileFilter"], areaAliasName + "DYNew2019EditType", dyIcon);
            RegFileByAppSettings(ConfigurationManager.AppSettings["bdFileFilter"], areaAliasName + "BJNew2019OpenType", bdIcon);
            RegFileByAppSettings(ConfigurationManager.AppSettings["caFileFilter"], areaAliasName + "ZBNew2019OpenType_CA", zbCaIcon);

            // The optional "other app" settings add a further ProgID under the same TJ, DY or
            // Edit_CA key. That replaces the extension's default value set above.
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["tjOtherAppPrefx"]))
            {
                RegFileByAppSettings(FileFilter + ".TJ\\Shell\\Open", areaAliasName + ConfigurationManager.AppSettings["tjOtherAppPrefx"], zbIcon);
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["dyOtherAppPrefx"]))
            {
                RegFileByAppSettings(FileFilter + ".DY\\Shell\\Open", areaAliasName + ConfigurationManager.AppSettings["dyOtherAppPrefx"], dyIcon);
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["caOtherAppPrefx"]))
            {
                RegFileByAppSettings(FileFilter + "\\Shell\\Edit_CA", areaAliasName + ConfigurationManager.AppSettings["caOtherAppPrefx"], zbCaIcon);
            }
            #endregion

            #region 招投标零星工程
            string regZBTool = Application.StartupPath + "\\ZBTools.exe";
            if (!File.Exists(regZBTool)) regZBTool = Application.StartupPath + "\\Lib\\ZBTools.exe";

            // The OpenLR and Unload variants reuse the ZBTools executable as their icon while
            // still opening through Start.exe.
            RegFile(FileFilter.Replace("\\Shell\\Open", "\\Shell\\OpenLR") + "\\Shell\\Edit_CA", areaAliasName + "LRZBOpenType", regZBTool, Application.StartupPath + "\\Start.exe");
            RegFile(FileFilter.Replace("\\Shell\\Open", "\\Shell\\OpenLR") + "\\Shell\\Open_CA", areaAliasName + "LRDYOpenType", regZBTool, Application.StartupPath + "\\Start.exe");
            RegFile(FileFilter.Replace("\\Shell\\Open", "\\Shell\\Unload") + "\\Shell\\Open_CA", areaAliasName + "LRDYOpenType", regZBTool, Application.StartupPath + "\\Start.exe");
            //投标文件生成工具
            RegFile(FileFilter + "\\Shell\\genbidtools", areaAliasName + "GenBidTools", Application.StartupPath + "\\Lib\\TBExplor.exe", Application.StartupPath + "\\Start.exe");
            RegFileByAppSettings(ConfigurationManager.AppSettings["lrZbFileFilter"], areaAliasName + "LRZBOpenType", regZBTool);
            RegFileByAppSettings(ConfigurationManager.AppSettings["lrDyFileFilter"], areaAliasName + "LRDYOpenType", regZBTool);
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["lrOtherAppPrefx"]))
            {
                RegFileByAppSettings(FileFilter.Replace("\\Shell\\Open", "\\Shell\\OpenLR") + "\\Shell\\Edit_CA", areaAliasName + ConfigurationManager.AppSettings["lrOtherAppPrefx"], regZBTool);
            }
            #endregion

            // Writes the install folder to the registry last, so other tools can find it once the
            // associations exist.
            RegLocPath();

        }

        /// <summary>
        /// Checks the same key that GetAllInstalledTools can match, built as area alias plus
        /// project registration name. The key is opened for writing.
        /// </summary>
        private static bool IsReged(string Area)
        {

            return Registry.ClassesRoot.OpenSubKey(Area + GetProjectRegName(), true) != null;
        }


        /// <summary>
        /// 修改本地标记
        /// </summary>
        private static void SetFipsValue()
        {
            // Sets the LSA FipsAlgorithmPolicy "Enabled" value to 0 when it reads "1". A missing
            // key or value, or no write access to HKLM, ends up in the catch block, where it is
            // only logged.
            try
            {
                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Lsa\FipsAlgorithmPolicy", true);
                if (rk.GetValue("Enabled").ToString() == "1")
                {
                    rk.SetValue("Enabled", 0);
                }
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("客户端异常记录1671:", ex);
            }
        }


        /// <summary>
        /// 注册表操作,注册文件打开拓展名
        /// </summary>
        /// <param name="prefx">拓展名</param>
        /// <param name="Name">注册表Key名</param>
        /// <param name="Icon">图标路径</param>
        /// <param name="ExePath">打开程序路径</param>
        private static void RegFile(string prefx, string Name, string Icon, string ExePath)
        {
            // Replaces one association. The extension key is deleted and recreated with its
            // default value set to Name. The Name key is rebuilt with a DefaultIcon and a
            // shell\open\command of the form ExePath "%1". Example: (".x\Shell\Open",
            // "ABZBNew2019OpenType", "C:\i.ico", "C:\T\Start.exe") gives a command of
            // C:\T\Start.exe "%1". Errors are logged, not thrown.
            try
            {
                // Optional clean-up of per-user class values, which Windows merges over the
                // machine-wide entries seen through HKCR.
                DeleteRegistry(prefx);
                RegistryKey regPrefx = Registry.ClassesRoot.OpenSubKey(prefx, true);

                if (regPrefx != null)
                {
                    Registry.ClassesRoot.DeleteSubKeyTree(prefx);
                }
                regPrefx = Registry.ClassesRoot.CreateSubKey(prefx);
                regPrefx.SetValue("", Name);

                RegistryKey regName = Registry.ClassesRoot.OpenSubKey(Name, true);
                // When the "otherAppPrefx" setting is non-empty, an existing ProgID is kept as it
                // is. Only the extension key was rewritten in that case, and the icon and command
                // are left untouched.
                if (regName != null)
                {
                    if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["otherAppPrefx"]))
                    {
                        return;
                    }
                    //删除子项的目录
                    Registry.ClassesRoot.DeleteSubKeyTree(Name);
                }
                regName = Registry.ClassesRoot.CreateSubKey(Name);
                regName.SetValue("", Name);
                //图标地址
                regName.CreateSubKey(@"DefaultIcon").SetValue("", Icon);
                //打开方式
                if (!string.IsNullOrEmpty(ExePath))
                {
                    // The executable path is written without quotes. An empty ExePath gives a
                    // ProgID with an icon but no open command.
                    regName.CreateSubKey("Shell").CreateSubKey("Open").CreateSubKey("command").SetValue("", ExePath + " \"%1\"");
                }
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("注册文件打开拓展名时出现错误", ex);
            }

        }
        /// <summary>
        /// 清理注册表
        /// </summary>
        /// <param name="prefx">拓展名</param>
        /// <param name="Name">注册表Key名</param>
        private static void RmRegFile(string prefx, string Name)
        {
            // Deletes the extension key tree and then the ProgID tree. Either may be missing. The
            // first error stops the rest of this call and is logged.
            try
            {
                RegistryKey regPrefx = Registry.ClassesRoot.OpenSubKey(prefx, true);

                if (regPrefx != null)
                {
                    //删除子项的目录
                    Registry.ClassesRoot.DeleteSubKeyTree(prefx);
                }
                RegistryKey regName = Registry.ClassesRoot.OpenSubKey(Name, true);
                if (regName != null)
                {
                    Registry.ClassesRoot.DeleteSubKeyTree(Name);
                }


            }
            catch (Exception ex)
            {
                Golobal.Log.Error("清理注册表时出现错误", ex);
            }

        }
        /// <summary>
        /// 反初始化
        /// </summary>
        private static void UnInstall()
        {
            // Mirrors Install's grouping of suffix rows. UnInStallFile is called twice for each
            // row, once with the row's own prefix and once with the joined "P1/P2" name, so either
            // form of ProgID name is removed.
            BasicDB db = BasicDB.Instance;
            DataView FileSuffixs = db.GetFileSuffixs();
            if (FileSuffixs.Count > 0)
            {
                for (int j = 0; j < FileSuffixs.Count; j++)
                {
                    string projPreFix = FileSuffixs[j]["FileFilter"].ToString();
                    if (!string.IsNullOrEmpty(projPreFix))
                    {
                        string proFilter = FileSuffixs[j]["ProjectPrefx"].ToString();
                        UnInStallFile(proFilter, projPreFix);

                        FileSuffixs.RowFilter = "FileFilter='" + projPreFix.Replace("'", "''") + "'";
                        List<string> lstPrj = new List<string>();
                        foreach (DataRowView dlvArea in FileSuffixs)
                        {
                            if (!string.IsNullOrEmpty(dlvArea["ProjectPrefx"].ToString()) && !lstPrj.Contains(dlvArea["ProjectPrefx"].ToString()))
                            {
                                lstPrj.Add(dlvArea["ProjectPrefx"].ToString());
                            }
                        }

                        if (lstPrj.Count > 1)
                        {
                            proFilter = "";
                            foreach (string s in lstPrj)
                            {
                                proFilter += s + "/";
                            }
                            proFilter = proFilter.TrimEnd('/');
                        }
                        // The filter is cleared before the next index is read, as in Install.
                        FileSuffixs.RowFilter = "";
                        UnInStallFile(proFilter, projPreFix);
                    }
                }
            }

            // The current area is cleaned last. The location key and the shell notification
            // follow, once all association keys are gone.
            UnInStallFile(db.AreaAliasName, db.FileFilter);

            RmRegLocPath();
            SHChangeNotify(0x8000000, 0x1000, IntPtr.Zero, IntPtr.Zero);


        }
        /// <summary>
        /// Removes the keys that InsTallFile writes for one area, using the same key paths and
        /// ProgID names. The project-file entries are removed both with and without the area
        /// prefix.
        /// </summary>
        private static void UnInStallFile(string areaAliasName, string FileFilter)
        {
            RmRegFile(FileFilter + "\\Shell\\Open", areaAliasName + "ZBNew2019OpenType");
            RmRegFile(FileFilter + ".TJ\\Shell\\Edit", areaAliasName + "TJNew2019EditType");
            RmRegFile(FileFilter.Replace("\\Shell\\Open", "\\Shell\\Create") + "\\Shell\\Open_CA", areaAliasName + "ZBNew2019OpenType_CA");
            RmRegFile(FileFilter + ".DY\\Shell\\Open", areaAliasName + "DYNew2019OpenType");
            RmRegFile(FileFilter + ".TJ\\Shell\\Open", areaAliasName + "TJNew2019OpenType");
            RmRegFile(FileFilter + ".DY\\Shell\\Edit", areaAliasName + "DYNew2019EditType");
            RmRegFile(FileFilter + ".BJ\\Shell\\Open", areaAliasName + "BJNew2019OpenType");
            RmRegFile(FileFilter + "\\Shell\\Open_CA", areaAliasName + "ZBNew2019OpenType_CA");
            RmRegFile(FileFilter + "\\Shell\\Edit_CA", areaAliasName + "ZBNew2019OpenType_CA");
            RmRegFile(FileFilter.Replace("\\Shell\\Open", "\\Shell\\OpenLR") + "\\Shell\\Open_CA", areaAliasName + "LRDYOpenType");
            RmRegFile(FileFilter.Replace("\\Shell\\Open", "\\Shell\\OpenLR") + "\\Shell\\Edit_CA", areaAliasName + "LRZBOpenType");

            RmRegFile(@".CHBidFileApp\Shell\Open", areaAliasName + "ZBNew2019OpenType");
            RmRegFile(@".CHBidFileApp\Shell\Open_CA", areaAliasName + "ZBNew2019OpenType_CA");
            RmRegFile(FileFilter + "\\Shell\\genbidtools", areaAliasName + "GenBidTools");
            RmRegFile(@".DB\Shell\Open", areaAliasName + "databaseNew2019OpenType");
            RmRegFile(@".tbp\Shell\Open", areaAliasName + "tbpAppOpenType");

            //清空后缀注册表关联
            RmRegFileByAppSettings(ConfigurationManager.AppSettings["zbFileFilter"], areaAliasName + "ZBNew2019OpenType");
            RmRegFileByAppSettings(ConfigurationManager.AppSettings["dyFileFilter"], areaAliasName + "DYNew2019OpenType");
            RmRegFileByAppSettings(ConfigurationManager.AppSettings["tjFileFilter"], areaAliasName + "TJNew2019OpenType");
            RmRegFileByAppSettings(ConfigurationManager.AppSettings["dyEditFileFilter"], areaAliasName + "DYNew2019EditType");
            RmRegFileByAppSettings(ConfigurationManager.AppSettings["lrZbFileFilter"], areaAliasName + "LRZBOpenType");
            RmRegFileByAppSettings(ConfigurationManager.AppSettings["bdFileFilter"], areaAliasName + "BJNew2019OpenType");
            RmRegFileByAppSettings(ConfigurationManager.AppSettings["caFileFilter"], areaAliasName + "ZBNew2019OpenType_CA");
            RmRegFileByAppSettings(ConfigurationManager.AppSettings["lrDyFileFilter"], areaAliasName + "LRDYOpenType");

            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["tjOtherAppPrefx"]))
            {
                RmRegFileByAppSettings(FileFilter + ".TJ\\Shell\\Open", areaAliasName + ConfigurationManager.AppSettings["tjOtherAppPrefx"]);
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["dyOtherAppPrefx"]))
            {
                RmRegFileByAppSettings(FileFilter + ".DY\\Shell\\Open", areaAliasName + ConfigurationManager.AppSettings["dyOtherAppPrefx"]);
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["caOtherAppPrefx"]))
            {
                RmRegFileByAppSettings(FileFilter + "\\Shell\\Edit_CA", areaAliasName + ConfigurationManager.AppSettings["caOtherAppPrefx"]);
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["lrOtherAppPrefx"]))
            {
                RmRegFileByAppSettings(FileFilter.Replace("\\Shell\\Open", "\\Shell\\OpenLR") + "\\Shell\\Edit_CA", areaAliasName + ConfigurationManager.AppSettings["lrOtherAppPrefx"]);
            }

            // The filter and name are computed here exactly as during installation. A change in
            // the proPrefxFilter or projectName settings since install means different keys are
            // targeted.
            string ProjectFilter = GetProjectFilter();
            string ProRegName = GetProjectRegName(ProjectFilter);
            //工程文件 增加省份名称
            RmRegFile(ProjectFilter, areaAliasName + ProRegName);
            //工程文件
            RmRegFile(ProjectFilter, ProRegName);
        }

        /// <summary>
        /// 格局注册表参数批量新增删除文件
        /// </summary>
        /// <param name="AppSettings">注册表参数</param>
        /// <param name="Name">Key名</param>
        /// <param name="Icon">图标路径</param>
        public static void RegFileByAppSettings(string AppSettings, string Name, string Icon)
        {
            // A semicolon-separated setting registers each entry in turn. Example: ".a;.b" calls
            // RegFile for ".a" and then ".b". A value without a semicolon is registered as it is,
            // and an empty or missing setting does nothing.
            if (!string.IsNullOrEmpty(AppSettings))
            {
                if (AppSettings.Contains(";"))
                {
                    foreach (var item in AppSettings.Split(';'))
                    {
                        RegFile(item, Name, Icon, Application.StartupPath + "\\Start.exe");
                    }
                    return;
                }
                RegFile(AppSettings, Name, Icon, Application.StartupPath + "\\Start.exe");
            }
        }
        /// <summary>
        /// 格局注册表参数批量删除文件
        /// </summary>
        /// <param name="AppSettings">注册表参数</param>
        /// <param name="Name">Key名</param>
        public static void RmRegFileByAppSettings(string AppSettings, string Name)
        {
            // Splits the setting the same way as RegFileByAppSettings, so the same entries are
            // removed.
            if (!string.IsNullOrEmpty(AppSettings))
            {
                if (AppSettings.Contains(";"))
                {
                    foreach (var item in AppSettings.Split(';'))
                    {
                        RmRegFile(item, Name);
                    }
                    return;
                }
                RmRegFile(AppSettings, Name);
            }
        }
        /// <summary>
        /// 在location中注册,用于其它程序工程中lib启动时获取软件安装目录
        /// </summary>
        private static void RegLocPath()
        {
            // Writes HKCR\SOFTWARE\<lingkuiregkey>\<area alias>\ with the install folder as its
            // default value. An existing key is deleted first, so only the newest location
            // remains. Errors are logged and do not stop Install.
            try
            {
                //这里新增省份文件后的Key的名称
                string strKey = ZaldaLio.Common.AppSetting.ConfigGetValue("lingkuiregkey") + "\\" + TorveRex.Bizlogic.@global.BasicDB.Instance.AreaAliasName + "\\";
                string location = Application.StartupPath;
                RegistryKey regAD;
                regAD = Registry.ClassesRoot.OpenSubKey("SOFTWARE", true);
                if (regAD == null)
                {
                    regAD = Registry.ClassesRoot.CreateSubKey("SOFTWARE", RegistryKeyPermissionCheck.ReadWriteSubTree);
                }
                if (regAD.OpenSubKey(strKey, true) != null)
                {
                    regAD.DeleteSubKeyTree(strKey);
                }

                regAD.CreateSubKey(strKey, RegistryKeyPermissionCheck.ReadWriteSubTree).SetValue("", location);
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("设置启动工具目录地址时异常", ex);

            }
        }
        /// <summary>
        /// 在location中注册,用于其它程序工程中lib启动时获取软件安装目录
        /// </summary>
        private static void RmRegLocPath()
        {
            //这里新增省份文件后的Key的名称
            string strKey = ZaldaLio.Common.AppSetting.ConfigGetValue("lingkuiregkey") + "\\" + TorveRex.Bizlogic.@global.BasicDB.Instance.AreaAliasName + "\\";

            // Nothing is removed when HKCR\SOFTWARE cannot be opened. Unlike RegLocPath, errors
            // here are not caught.
            RegistryKey regAD;
            regAD = Registry.ClassesRoot.OpenSubKey("SOFTWARE", true);
            if (regAD == null)
            {
                return;
            }
            if (regAD.OpenSubKey(strKey, true) != null)
            {
                regAD.DeleteSubKeyTree(strKey);
            }
        }

        /// <summary>
        /// 获取当前工具注册表标识
        /// </summary>
        /// <param name="projectFilter"></param>
        /// <returns></returns>
        private static string GetProjectRegName(string projectFilter = "")
        {
            // An empty argument falls back to GetProjectFilter(). Example: the default filter
            // ".byeectbp" matches neither case, so the result is the "projectName" setting, or
            // "TorveRex" when that setting is empty.
            if (string.IsNullOrEmpty(projectFilter))
            {
                projectFilter = GetProjectFilter();
            }
            // ".tbp" and ".byebidf" have fixed names. Any other filter uses the "projectName"
            // setting if one is given, and otherwise "TorveRex".
            switch (projectFilter.ToLower())
            {
                case ".tbp":
                    return "TorveRex.Project";
                case ".byebidf":
                    return "TorveRex.File";
            }
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["projectName"]))
            {
                return ConfigurationManager.AppSettings["projectName"];
            }

            return "TorveRex";
        }
        /// <summary>
        /// 获取当前系统工程后缀文件
        /// </summary>
        /// <returns></returns>
        private static string GetProjectFilter()
        {
            // The "proPrefxFilter" setting overrides the built-in extension. An empty or missing
            // setting keeps ".byeectbp".
            string proFilter = ".byeectbp";
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["proPrefxFilter"]))
            {
                proFilter = ConfigurationManager.AppSettings["proPrefxFilter"];
            }
            return proFilter;
        }

        /// <summary>
        /// 刷新程序使用的dpi
        /// </summary>
        private static void SetAppDPI()
        {
            // Marks this executable as DPI-unaware in the current user's AppCompatFlags layers,
            // keyed by its full path. The catch block rethrows, so a failure here aborts Install.
            try
            {
                //需要配置的程序路径
                string exePath = Application.ExecutablePath;
                RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\Windows NT\CurrentVersion\AppCompatFlags\Layers");

                //配置为注销后生效
                key.SetValue(exePath, "DPIUNAWARE", RegistryValueKind.String);
                key.Close();
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// 删除注册表信息
        /// </summary>
        private static void DeleteRegistry(string prefx)
        {
            // Runs only when the "autoDeleteReg" setting is exactly "1". A missing setting leaves
            // the per-user keys alone.
            if (ConfigurationManager.AppSettings["autoDeleteReg"] != "1")
            {
                return;
            }

            // Only values under the per-user Open, Edit and Create keys for this extension are
            // cleared. Subkeys stay, and errors are ignored.
            List<string> regFixes = new List<string>()
            {
                $"Software\\Classes\\{prefx}\\Shell\\Open",
                $"Software\\Classes\\{prefx}\\Shell\\Edit",
                $"Software\\Classes\\{prefx}\\Shell\\Create",
            };
            try
            {
                foreach (var item in regFixes)
                {
                    using (RegistryKey regOpenKey = Registry.CurrentUser.OpenSubKey(item, true))
                    {

                        if (regOpenKey != null)
                        {
                            foreach (var file in regOpenKey.GetValueNames())
                            {
                                regOpenKey.DeleteValue(file, false);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
        }
    }
}
