/*
 * A user control whose underlined middle label, when clicked, opens a download address in a
 * browser. The click handler takes the address from the "url" app setting, or a built-in one, and
 * hands it to DefaultBrowser. DefaultBrowser tries these in order: the user's chosen http handler
 * from the registry, the default value of the http class key, Internet Explorer, and finally the
 * shell. If any step throws, it shows a message and copies the address to the clipboard.
 */
using System;
using System.Configuration;
using System.Data;
using System.Diagnostics;
using System.Windows.Forms;

namespace NorvoBex.ALVELIO
{
    /// <summary>
    /// 验证失败后提示下载驱动用户控件
    /// </summary>
    public partial class DownloadTips : UserControl
    {
        /// <summary>
        /// 构造
        /// </summary>
        public DownloadTips()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 鼠标点击下载控件事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void lblTip2_MouseClick(object sender, MouseEventArgs e)
        {
            // A missing setting and an empty one both fall back to the built-in address, so the
            // config entry is optional.
            string str_DownloadUrl = ConfigurationManager.AppSettings["url"];
            if (string.IsNullOrEmpty(str_DownloadUrl))
            {
                str_DownloadUrl = @"http://download.hebca.com/EsealDL.aspx?SN=5871";
            }
            DefaultBrowser(str_DownloadUrl);
        }

        /// <summary>
        /// 默认浏览器打开链接
        /// </summary>
        /// <param name="IEPath"></param>
        private static void DefaultBrowser(string IEPath)
        {
            string _BrowserPath = "";
            try
            {
                //Classes 代表Registry.ClassesRoot
                //CurrentUser 代表Registry.CurrentUser
                Microsoft.Win32.RegistryKey Classes = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey("http");
                Microsoft.Win32.RegistryKey currentUser = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice");

                // The per-user UserChoice Progid is tried first because it is the browser the user
                // picked. Its open command is then read from HKEY_CLASSES_ROOT under that Progid.
                if (currentUser != null && currentUser.GetValue("Progid") != null)
                {
                    _BrowserPath = currentUser.GetValue("Progid").ToString();
                    string _String = Microsoft.Win32.Registry.GetValue(@"HKEY_CLASSES_ROOT\" + _BrowserPath + @"\shell\open\command", null, null) as string;
                    if (_String != null)
                    {
                        // For a command like "C:\b.exe" -- "%1", splitting on quotes gives an
                        // empty first item and the exe path second. An unquoted command yields a
                        // single item, so the path stays empty and the code moves on to the next
                        // step.
                        string[] Strings = _String.ToString().Split('"');
                        _String = Strings.Length >= 2 ? Strings[1] : "";
                        if (_String != "")
                        {
                            // Returning here keeps the later steps from opening a second browser
                            // window.
                            Process.Start(_String.ToString(), IEPath.ToString());
                            return;
                        }
                    }
                }
                if (Classes != null)
                {
                    _BrowserPath = Classes.GetValue("").ToString();
                    if (Classes.GetValue("") != null)
                    {
                        _BrowserPath = _BrowserPath.ToString();
                        // If neither casing is found, _ExeLength stays -1 and the IExplore.exe
                        // and shell fallbacks are used instead.
                        int _ExeLength = _BrowserPath.IndexOf(".exe", StringComparison.Ordinal);
                        if (_ExeLength == -1)
                        {
                            _ExeLength = _BrowserPath.IndexOf(".EXE", StringComparison.Ordinal);
                        }
                        // Substring skips the first character, taken to be an opening quote, and
                        // keeps everything through the extension. For "C:\b.exe" %1, ".exe" is at
                        // 5, so Substring(1, 8) gives C:\b.exe. Process.Start returns null when no
                        // new process is started, and that also sends control to the IExplore and
                        // shell steps.
                        if (_ExeLength == -1 || Process.Start(_BrowserPath.Substring(1, _ExeLength + 3), IEPath.ToString()) == null)
                        {
                            if (Process.Start("IExplore.exe", IEPath.ToString()) == null)
                            {
                                Process.Start(IEPath);
                            }
                        }
                    }
                }
                else
                {
                    if (Process.Start("IExplore.exe", IEPath.ToString()) == null)
                    {
                        Process.Start(IEPath);
                    }
                }
            }
            catch
            {
                // Any exception from registry access or from starting a process lands here. The
                // address is put on the clipboard so the user can paste it into a browser.
                MessageBox.Show("访问下载地址失败，请手动复制地址到浏览器下载驱动程序。");
                Clipboard.SetText(IEPath);
            }
        }
    }
}
