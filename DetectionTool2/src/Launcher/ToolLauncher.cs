/*
 * Picks and starts the tool's user interface from a mode string taken from the first command-line
 * argument. Run first refreshes the stored Key2 when it is missing or older than the application
 * version. It then tests the mode against looked-up strings to choose one of four paths: a
 * minimized main form, a silent job, a normal main form, or a shortcut path. The shortcut path
 * opens no form; when the named process is absent, it reads a registry entry for a target file,
 * launches it and then removes desktop shortcuts.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Text;
using MessageObject.Bizlogic;
using System.Diagnostics;
using Microsoft.Win32;
using System.IO;

using ExtensionBase;
using ResourceStrings;
using System.Runtime.CompilerServices;
using DetectionTool2.Forms;
using MessageObject;
using System;
using DetectionTool2.Bizlogic;

namespace Launcher
{    
    internal class ToolLauncher : Extension
    {
        /// <summary>
        /// Set by the constructor and sometimes rewritten by Run before being passed to frmMain.
        /// </summary>
        private string _mode;

        [DllImport("shfolder.dll", EntryPoint = "SHGetFolderPath", CharSet = CharSet.Auto)]
        private static extern int SHGetFolderPath(IntPtr owner, int folder, IntPtr token, int flags, StringBuilder path);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ToolLauncher(string[] args)
        {
          // The first character of the first argument is dropped, so an argument "/x" gives mode
          // "x"; an empty first argument makes Substring throw.
          if (args.Length > 0)
          {
            this._mode = args[0].Substring(1);
            return;
          }
          // With no arguments the mode falls back to the same string that later branches treat as
          // the normal main-form mode.
          this._mode = StringLookup.GetString(30056);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void Run()
        {
            // 升级内核
            if (RegHelper.GetKey2() == "" || RegHelper.GetKey2Version() < new System.Version(DetectionContext.Instance.AppVersion))
            {
                RegHelper.CreateAndSaveNewKey2();
            }
            // Visual styles and the text rendering default must be set before any window is
            // created, so this runs ahead of every Application.Run below.
            if (!_mode.Equals(StringLookup.GetString(30078)))
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
            }
            if (_mode.Equals(StringLookup.GetString(3140)))
            {
                // Only an exact match lands here; the form is wrapped so that it starts minimized.
                Application.Run(new MinimizedFormContext(new frmMain(StringLookup.GetString(3140))));
            }
            else if (_mode.IndexOf(StringLookup.GetString(30102)) >= 0)
            {
                // The silent job always runs in this branch; a form follows only when the mode
                // also contains the 30056 string, because these are substring tests.
                SilenceJob.Do();
                if (_mode.IndexOf(StringLookup.GetString(30056)) >= 0)
                {
                    Application.Run(new frmMain(_mode));
                }
            }
            else
            {
                if (_mode.IndexOf(StringLookup.GetString(30126)) >= 0)
                {
                    // Any mode containing this token is replaced by the default mode before the
                    // form is built.
                    _mode = StringLookup.GetString(30056);
                    Application.Run(new frmMain(_mode));
                }
                else if (_mode.IndexOf(StringLookup.GetString(16812)) >= 0)
                {
                    _mode = StringLookup.GetString(16812);
                    Application.Run(new frmMain(_mode));
                }
                //自动投标工具
                else if (!string.IsNullOrEmpty(MessageObject.DetectionContext.Instance.TouBiaoToolLnkName))
                {
                    // 投标系统 进程未启动情况下 处理lnk启动文件

                    bool processExists = false;
                    // Compares each running process name exactly and stops at the first match.
                    foreach (Process p in Process.GetProcesses())
                    {
                        if (p.ProcessName == StringLookup.GetString(30154))
                        {
                            processExists = true;
                            break;
                        }
                    }

                    if (!processExists)
                    {
                        string targetPath = GetLnkTargetPath();
                        // An empty path covers a missing registry key, a missing default value, or
                        // a target file that no longer exists.
                        if (string.IsNullOrEmpty(targetPath))
                        {
                            // lnk文件遭到破坏清空目录后也打开主程序
                            ProcessLauncher.ToolLauncher.RelaunchSelfVariant();
                        }
                        else
                        {
                            ProcessLauncher.ToolLauncher.LaunchFile(targetPath);
                            // Shortcut cleanup runs only after a resolved target has been
                            // launched, and DeleteReStart swallows its own errors.
                            DeleteReStart();
                        }
                    }
                    // No message loop was started in this branch, so Run returns without showing a
                    // form, whether or not anything was launched.
                    Application.Exit();
                }
                else
                {
                    if (_mode.IndexOf(StringLookup.GetString(16812)) >= 0)
                    {
                        _mode = StringLookup.GetString(16812);
                    }

                    Application.Run(new frmMain(_mode));
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLnkTargetPath()
        {
            try
            {
                string keyPath = "";

                if (DetectionContext.Instance.TouBiaoToolLnkName == StringLookup.GetString(30178))
                {
                    keyPath = StringLookup.GetString(30192);
                }
                else
                {
                    keyPath = StringLookup.GetString(30244);
                }
                // Opened read-only, so any registry error ends in the catch, which returns an
                // empty path.
                RegistryKey startKey = Registry.ClassesRoot.OpenSubKey(keyPath, false);

                if (startKey != null)
                {
                    // Reads the key's default value, removes the looked-up marker text and trims
                    // the result; if the default value is missing, ToString throws and the catch
                    // returns an empty path.
                    string targetPath = startKey.GetValue("").ToString().Replace(StringLookup.GetString(30314), "").Trim();
                    if (System.IO.File.Exists(targetPath))
                        return targetPath;
                    else
                        return "";
                }
                return "";
            }
            catch
            {
                return "";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetSpecialFolderPath()
        {
            StringBuilder pathBuffer = new StringBuilder(100000);
            // The returned status is not checked, so the method returns whatever the buffer holds
            // after the call.
            SHGetFolderPath(IntPtr.Zero, 25, IntPtr.Zero, 100000, pathBuffer);
            return pathBuffer.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DeleteReStart()
        {
            try
            {
                string shortcutPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + StringLookup.GetString(30326);
                if (File.Exists(shortcutPath))
                {
                    // Attributes are reset to Normal first because File.Delete throws on a
                    // read-only file.
                    File.SetAttributes(shortcutPath.Trim(), FileAttributes.Normal);
                    File.Delete(shortcutPath);
                }
                // The same shortcut name is then removed from the second folder; an exception on
                // the first file skips this one as well.
                shortcutPath = GetSpecialFolderPath() + StringLookup.GetString(30326);
                if (File.Exists(shortcutPath))
                {
                    File.SetAttributes(shortcutPath.Trim(), FileAttributes.Normal);
                    File.Delete(shortcutPath);
                }
            }
            catch (Exception)
            {
            }
        }

        internal class MinimizedFormContext : ApplicationContext
        {
            private Form _form;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public MinimizedFormContext(Form form)
            {
              this._form = form;
              // The form is minimized before it becomes MainForm, so Application.Run first shows
              // it minimized, and closing it ends the message loop.
              this._form.WindowState = FormWindowState.Minimized;
              this.MainForm = this._form;
            }
        }
    }
}
