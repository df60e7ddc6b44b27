/*
 * Checks for an update on a background thread when the form loads, then lets the user download and
 * launch the newest package. CheckHasUpdate fills updatelst from Http.GetUpdateList, and index 0
 * of that list drives both the shown version and the download. The button handler starts
 * DownloadPackage on a second thread. DownloadPackage calls DownloadFile, which resumes a partial
 * file, checks its MD5 and is tried twice. After the download it may close the calling
 * application's window, starts the downloaded executable and closes this form through CloseFrm.
 * formControlShow switches the visible controls between numbered states, and worker threads call
 * it as well.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using DSkin;
using DSkin.Controls;
using DSkin.Forms;
using Alvorio.CommonUI.Controls;
using Alvorio.CommonUI.Forms;
using Alvorio.QB.QingBiaoHelper;
using RalreMex.Update.Bizlogic;
using RalreMex.Update.Properties;

namespace RalreMex.Update;

public class MainForm : DSkinForm
{
    private delegate void CheckUpdateDlg();

    private delegate void CloseFrmDlg();

    private Thread tCheckVersion;

    /// <summary>
    /// Set from updatelst[0] when the user starts the upgrade; DownloadPackage reads its Version,
    /// Size and Md5.
    /// </summary>
    protected CompleteInfo use_LnUpdatePackage;

    private Thread tDownload;

    private bool IsCloseFromCommand;

    /// <summary>
    /// Switches which controls are shown for a numbered state. In this file 4 is used on load, 5
    /// when there is no network, 6 when there is no update, 3 when an update is found and 2 when a
    /// download starts.
    /// </summary>
    private DskinFormControlShow formControlShow;

    /// <summary>
    /// Holds the last result of CheckHasUpdate, which may be null. It is read from both the UI
    /// thread and the worker threads.
    /// </summary>
    private List<CompleteInfo> updatelst;

    /// <summary>
    /// 16 is the Win32 WM_CLOSE message code, sent to the calling application's window by
    /// CloseCaller.
    /// </summary>
    private int WM_CLOSE;

    private System.ComponentModel.IContainer components;

    private DSkinLabel lblSoftVersion;

    private DSkinLabel lblDqbb;

    private DSkinPictureBox pboxFinished;

    private DSkinLabel lblShow;

    private DSkinButton btnBG;

    private DSkinButton btnNoBG;

    private DSkinPictureBox pboxDowning;

    private DSkinPictureBox pboxNew;

    private DSkinProgressBar pbarDown;

    private DSkinLabel lblPercent;

    private System.Windows.Forms.Label lblUpdatePic;

    private DSkinLabel lblTitle;

    [DllImport("User32.dll", EntryPoint = "SetForegroundWindow")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("User32.dll", EntryPoint = "SendMessageA")]
    private static extern int SendMessage(IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam);

    public MainForm()
    {
        tCheckVersion = null;
        tDownload = null;
        IsCloseFromCommand = false;
        formControlShow = new DskinFormControlShow();
        updatelst = null;
        WM_CLOSE = 16;
        components = null;
        InitializeComponent();
    }

    private void lblClose_MouseClick(object sender, MouseEventArgs e)
    {
        if (e.Button == MouseButtons.Left)
        {
            Close();
        }
    }

    private void MainForm_Load(object sender, EventArgs e)
    {
        lblSoftVersion.Text = UpConfig.Instance.CurrentVersion;
        // Shows the initial state before the background check has produced any result.
        formControlShow.SetUpdateForm(pboxFinished, pboxDowning, pboxNew, btnNoBG, btnBG, pbarDown, lblPercent, lblShow,
            lblUpdatePic, 4, "");
        // The network check runs off the UI thread so that the form can paint while it waits.
        tCheckVersion = new Thread(CheckUpdate);
        tCheckVersion.Start();
    }

    private void btnBG_MouseClick(object sender, MouseEventArgs e)
    {
        if (e.Button != MouseButtons.Left)
        {
            return;
        }

        // The button caption decides the action: the two download captions start a download, and
        // the exit caption closes the form.
        if (btnBG.Text == "立即升级" || btnBG.Text == "重新下载")
        {
            // Fetches the list again so that updatelst[0] is current and non-empty before it is
            // indexed.
            if (CheckHasUpdate())
            {
                use_LnUpdatePackage = updatelst[0];
                formControlShow.SetUpdateForm(pboxFinished, pboxDowning, pboxNew, btnNoBG, btnBG, pbarDown, lblPercent,
                    lblShow, lblUpdatePic, 2);
                tDownload = new Thread(DownloadPackage);
                tDownload.Start();
            }
            else
            {
                new MessageForm("抱歉，没有找到可升级的更新。", 1);
            }
        }
        else if (btnBG.Text == "退出升级")
        {
            Close();
        }
    }

    private void btnNoBG_MouseClick(object sender, MouseEventArgs e)
    {
    }

    private void CheckUpdate()
    {
        if (UpConfig.Instance.ConfigPath != null)
        {
            // Leading spaces are stripped first, so a path of only spaces becomes empty and falls
            // back to the startup directory below.
            UpConfig.Instance.ConfigPath = UpConfig.Instance.ConfigPath.TrimStart(' ');
        }

        if (string.IsNullOrEmpty(UpConfig.Instance.ConfigPath))
        {
            UpConfig.Instance.ConfigPath = Application.StartupPath + "\\";
        }

        // If the configuration cannot be initialised, the form closes without any network check.
        if (!UpConfig.Instance.Init())
        {
            Close();
        }
        else
        {
            Log2.InsertLog("开始检测是否连网...");
            Http http = new Http();
            if (!http.CheckNetWork())
            {
                formControlShow.SetUpdateForm(pboxFinished, pboxDowning, pboxNew, btnNoBG, btnBG, pbarDown, lblPercent,
                    lblShow, lblUpdatePic, 5);
            }
            else
            {
                try
                {
                    // Exceptions rethrown by CheckHasUpdate end up in the catch below, which shows
                    // a message and logs the details.
                    bool hasUpdate = CheckHasUpdate();
                    Thread.Sleep(1000);
                    if (!hasUpdate)
                    {
                        formControlShow.SetUpdateForm(pboxFinished, pboxDowning, pboxNew, btnNoBG, btnBG, pbarDown,
                            lblPercent, lblShow, lblUpdatePic, 6);
                    }
                    else
                    {
                        // A true result already means the list has at least one entry; the count
                        // check only guards the indexing.
                        if (updatelst.Count > 0)
                        {
                            formControlShow.SetUpdateForm(pboxFinished, pboxDowning, pboxNew, btnNoBG, btnBG, pbarDown,
                                lblPercent, lblShow, lblUpdatePic, 3, updatelst[0].Version);
                        }
                    }
                }
                catch (Exception ex)
                {
                    new MessageForm("检测更新失败，请尝试重启或重新安装", 2);
                    Log2.InsertLog("检查升级文件错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
                }
            }
        }
    }

    /// <summary>
    /// Returns true only for a non-null, non-empty list. A null list also clears UpConfig.IsUpdate,
    /// while an empty list returns false and leaves that flag alone. Exceptions are logged and
    /// rethrown to the caller.
    /// </summary>
    public bool CheckHasUpdate()
    {
        try
        {
            Log2.InsertLog("开始检测更新清单...");
            updatelst = new Http().GetUpdateList();
            if (updatelst == null)
            {
                UpConfig.Instance.IsUpdate = false;
                return false;
            }

            if (updatelst.Count > 0)
            {
                return true;
            }

            return false;
        }
        catch (Exception ex)
        {
            Log2.InsertLog("获取更新清单时CheckHasUpdate错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
            throw ex;
        }
    }

    protected void DownloadPackage()
    {
        formControlShow.SetProgressBar(pbarDown, lblShow, lblPercent, 0, "下载中.请稍候...");
        try
        {
            // For example, version 2.1 gives the folder StartupPath\SetUp2.1 and the file
            // SetUp2.1\2.1.exe.
            string packagePath = Application.StartupPath + "\\SetUp" + use_LnUpdatePackage.Version;
            if (!Directory.Exists(packagePath))
            {
                Directory.CreateDirectory(packagePath);
            }

            packagePath = packagePath + "\\" + use_LnUpdatePackage.Version + ".exe";
            bool downloaded = DownloadFile(Convert.ToInt32(use_LnUpdatePackage.Size), packagePath, use_LnUpdatePackage.Md5);
            if (!downloaded)
            {
                // DownloadFile deletes the file when the hash does not match, so this second
                // attempt starts again from byte zero.
                downloaded = DownloadFile(Convert.ToInt32(use_LnUpdatePackage.Size), packagePath, use_LnUpdatePackage.Md5);
                if (!downloaded)
                {
                    new MessageForm("下载失败，请检查您的网络或者前往示例公司下载文件", 2);
                    CloseFrm();
                    return;
                }
            }

            formControlShow.SetProgressBar(pbarDown, lblShow, lblPercent, 100, "完成！");
            // The caller's window is closed only when a handle was configured, and this happens
            // before the installer starts.
            if (!string.IsNullOrEmpty(UpConfig.Instance.MainHandle))
            {
                CloseCaller();
            }

            formControlShow.SetProgressBar(pbarDown, lblShow, lblPercent, 100, "即将完成！");
            Invalidate();
            Process.Start(packagePath);
        }
        catch (ThreadAbortException)
        {
        }
        catch (Exception ex)
        {
            new MessageForm("下载失败，请尝试重启或重新安装", 2);
            Log2.InsertLog("DownloadPackage错误：" + ex.Message + Environment.NewLine + ex.StackTrace);
        }

        // Reached after a launch, after an error or after a swallowed thread abort, so the form
        // closes in each of these cases.
        CloseFrm();
        Thread.Sleep(100);
    }

    /// <summary>
    /// Resumes from the length of an existing file. For example, with maxSize 1000 and 400 bytes on
    /// disk, the percent is 40, the request asks for bytes from offset 400 onward and writing
    /// starts at position 400. A file that is already complete, or an empty RowGuid, skips the
    /// transfer, and only the hash check runs.
    /// </summary>
    protected bool DownloadFile(long maxSize, string exePath, string md5check)
    {
        formControlShow.SetProgressBar(pbarDown, lblShow, lblPercent, 5, "准备下载..");
        int bufferSize = UpConfig.Instance.PackageSize * 1024;
        long downloadedBytes = 0L;
        if (File.Exists(exePath))
        {
            formControlShow.SetProgressBar(pbarDown, lblShow, lblPercent, 10, "分析文件...");
            downloadedBytes = new FileInfo(exePath).Length;
        }
        else
        {
            File.Create(exePath).Close();
        }

        string rowGuid = updatelst[0].RowGuid;
        // The division is on long values before the conversion to double, so 399 bytes of 1000
        // gives 39. A maxSize of zero throws DivideByZeroException.
        double percent = downloadedBytes * 100 / maxSize;
        if (percent != 100.0 && !string.IsNullOrEmpty(rowGuid))
        {
            string updateListUrl = UpConfig.Instance.UpdateListUrl;
            // Builds the download address by replacing "FileNew" in the entry's path with the
            // configured update list URL.
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(updatelst[0].Path.Replace("FileNew", updateListUrl));
            if (downloadedBytes > 0)
            {
                // Sets an HTTP Range header so that the server sends only the bytes the local file
                // does not yet have.
                request.AddRange((int)downloadedBytes);
            }

            Stream responseStream = request.GetResponse().GetResponseStream();
            int bytesRead = 0;
            byte[] buffer = new byte[bufferSize];
            formControlShow.SetProgressBar(pbarDown, lblShow, lblPercent, (int)percent, "开始下载...");
            FileStream fileStream = new FileStream(exePath, FileMode.Open, FileAccess.Write);
            fileStream.Position = downloadedBytes;
            try
            {
                while (true)
                {
                    bytesRead = responseStream.Read(buffer, 0, buffer.Length);
                    if (bytesRead == 0)
                    {
                        break;
                    }

                    fileStream.Write(buffer, 0, bytesRead);
                    downloadedBytes += bytesRead;
                    percent = downloadedBytes * 100 / maxSize;
                    formControlShow.SetProgressBar(pbarDown, lblShow, lblPercent, (int)percent, "正在下载...");
                }
            }
            catch (Exception ex)
            {
                Log2.InsertLog("下载异常：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
            finally
            {
                fileStream.Close();
                responseStream.Close();
            }
        }

        FileStream hashStream = File.Open(exePath, FileMode.Open, FileAccess.Read, FileShare.Read);
        byte[] fileHash = MD5.Create().ComputeHash(hashStream);
        hashStream.Close();
        formControlShow.SetProgressBar(pbarDown, lblShow, lblPercent, 100, "升级下载中...");
        // Md5 is compared against the Base64 text of the raw MD5 digest, not a hex string.
        if (md5check.Equals(Convert.ToBase64String(fileHash)))
        {
            return true;
        }

        File.Delete(exePath);
        return false;
    }

    /// <summary>
    /// Acts only while a process named TargetName is running. An unparsable or zero MainHandle
    /// returns early. Otherwise it brings that window to the front, sends WM_CLOSE and polls for up
    /// to 50 × 100 ms, which is 5 seconds, for the process to exit.
    /// </summary>
    private void CloseCaller()
    {
        if (IsExitMainProcess())
        {
            int mainHandle = 0;
            int.TryParse(UpConfig.Instance.MainHandle, out mainHandle);
            if (mainHandle == 0)
            {
                return;
            }

            IntPtr mainWindow = new IntPtr(mainHandle);
            SetForegroundWindow(mainWindow);
            SendMessage(mainWindow, WM_CLOSE, IntPtr.Zero, (IntPtr)194571952);
            for (int i = 0; i < 50 && IsExitMainProcess(); i++) Thread.Sleep(100);
        }
    }

    /// <summary>
    /// Returns true when any running process's name equals TargetName exactly. Process names carry
    /// no file extension, so TargetName must match without ".exe".
    /// </summary>
    protected bool IsExitMainProcess()
    {
        bool processRunning = false;
        string targetName = UpConfig.Instance.TargetName;
        Process[] processes = Process.GetProcesses();
        for (int i = 0; i < processes.Length; i++)
        {
            Process process = processes[i];
            if (targetName == process.ProcessName)
            {
                processRunning = true;
                break;
            }
        }

        return processRunning;
    }

    /// <summary>
    /// The download thread calls this method, so it re-enters itself on the UI thread through
    /// Invoke before it sets the dialog result and closes.
    /// </summary>
    private void CloseFrm()
    {
        if (InvokeRequired)
        {
            CloseFrmDlg method = CloseFrm;
            Invoke(method);
        }
        else
        {
            IsCloseFromCommand = true;
            base.DialogResult = DialogResult.OK;
            Close();
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Lays out the fixed-size form. The progress bar, percent label, state icons and both buttons
    /// start hidden and are shown later by formControlShow. The method also wires up the Load and
    /// button click handlers.
    /// </summary>
    private void InitializeComponent()
    {
        this.lblSoftVersion = new DSkin.Controls.DSkinLabel();
        this.lblDqbb = new DSkin.Controls.DSkinLabel();
        this.pboxFinished = new DSkin.Controls.DSkinPictureBox();
        this.lblShow = new DSkin.Controls.DSkinLabel();
        this.btnBG = new DSkin.Controls.DSkinButton();
        this.btnNoBG = new DSkin.Controls.DSkinButton();
        this.pboxDowning = new DSkin.Controls.DSkinPictureBox();
        this.pboxNew = new DSkin.Controls.DSkinPictureBox();
        this.pbarDown = new DSkin.Controls.DSkinProgressBar();
        this.lblPercent = new DSkin.Controls.DSkinLabel();
        this.lblUpdatePic = new System.Windows.Forms.Label();
        this.lblTitle = new DSkin.Controls.DSkinLabel();
        this.SuspendLayout();
        // 
        // lblSoftVersion
        // 
        this.lblSoftVersion.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
        this.lblSoftVersion.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(165)))), ((int)(((byte)(216)))), ((int)(((byte)(249)))));
        this.lblSoftVersion.Location = new System.Drawing.Point(563, 133);
        this.lblSoftVersion.Name = "lblSoftVersion";
        this.lblSoftVersion.Size = new System.Drawing.Size(15, 24);
        this.lblSoftVersion.TabIndex = 10;
        this.lblSoftVersion.Text = "-";
        // 
        // lblDqbb
        // 
        this.lblDqbb.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
        this.lblDqbb.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(165)))), ((int)(((byte)(216)))), ((int)(((byte)(249)))));
        this.lblDqbb.Location = new System.Drawing.Point(488, 133);
        this.lblDqbb.Name = "lblDqbb";
        this.lblDqbb.Size = new System.Drawing.Size(76, 24);
        this.lblDqbb.TabIndex = 9;
        this.lblDqbb.Text = "当前版本：";
        // 
        // pboxFinished
        // 
        this.pboxFinished.BackgroundImage = global::RalreMex.Update.Properties.Resources.up_finished;
        this.pboxFinished.Image = null;
        this.pboxFinished.Images = null;
        this.pboxFinished.Location = new System.Drawing.Point(168, 185);
        this.pboxFinished.Name = "pboxFinished";
        this.pboxFinished.Size = new System.Drawing.Size(27, 27);
        this.pboxFinished.TabIndex = 72;
        this.pboxFinished.Text = "dskinPictureBox1";
        this.pboxFinished.Visible = false;
        // 
        // lblShow
        // 
        this.lblShow.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
        this.lblShow.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(102)))), ((int)(((byte)(102)))), ((int)(((byte)(102)))));
        this.lblShow.Location = new System.Drawing.Point(208, 186);
        this.lblShow.Name = "lblShow";
        this.lblShow.Size = new System.Drawing.Size(150, 27);
        this.lblShow.TabIndex = 73;
        this.lblShow.Text = "清标系统升级";
        // 
        // btnBG
        // 
        this.btnBG.AdaptImage = true;
        this.btnBG.BaseColor = System.Drawing.Color.FromArgb(((int)(((byte)(61)))), ((int)(((byte)(146)))), ((int)(((byte)(245)))));
        this.btnBG.ButtonBorderColor = System.Drawing.Color.Gray;
        this.btnBG.ButtonBorderWidth = 1;
        this.btnBG.Cursor = System.Windows.Forms.Cursors.Hand;
        this.btnBG.DialogResult = System.Windows.Forms.DialogResult.None;
        this.btnBG.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
        this.btnBG.ForeColor = System.Drawing.Color.White;
        this.btnBG.HoverColor = System.Drawing.Color.Empty;
        this.btnBG.HoverImage = null;
        this.btnBG.IsPureColor = true;
        this.btnBG.Location = new System.Drawing.Point(498, 261);
        this.btnBG.Margin = new System.Windows.Forms.Padding(0);
        this.btnBG.Name = "btnBG";
        this.btnBG.NormalImage = null;
        this.btnBG.PressColor = System.Drawing.Color.Empty;
        this.btnBG.PressedImage = null;
        this.btnBG.Radius = 3;
        this.btnBG.ShowButtonBorder = false;
        this.btnBG.Size = new System.Drawing.Size(102, 36);
        this.btnBG.TabIndex = 118;
        this.btnBG.Text = "立即升级";
        this.btnBG.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.btnBG.TextPadding = 0;
        this.btnBG.Visible = false;
        this.btnBG.MouseClick += new System.Windows.Forms.MouseEventHandler(btnBG_MouseClick);
        // 
        // btnNoBG
        // 
        this.btnNoBG.AdaptImage = true;
        this.btnNoBG.BaseColor = System.Drawing.Color.Transparent;
        this.btnNoBG.Borders.AllColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(187)))), ((int)(((byte)(239)))));
        this.btnNoBG.Borders.BottomColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(187)))), ((int)(((byte)(239)))));
        this.btnNoBG.Borders.LeftColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(187)))), ((int)(((byte)(239)))));
        this.btnNoBG.Borders.RightColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(187)))), ((int)(((byte)(239)))));
        this.btnNoBG.Borders.TopColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(187)))), ((int)(((byte)(239)))));
        this.btnNoBG.ButtonBorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(169)))), ((int)(((byte)(187)))), ((int)(((byte)(239)))));
        this.btnNoBG.ButtonBorderWidth = 1;
        this.btnNoBG.Cursor = System.Windows.Forms.Cursors.Hand;
        this.btnNoBG.DialogResult = System.Windows.Forms.DialogResult.None;
        this.btnNoBG.Font = new System.Drawing.Font("微软雅黑", 16F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
        this.btnNoBG.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(141)))), ((int)(((byte)(179)))));
        this.btnNoBG.HoverColor = System.Drawing.Color.Empty;
        this.btnNoBG.HoverImage = null;
        this.btnNoBG.IsPureColor = true;
        this.btnNoBG.Location = new System.Drawing.Point(40, 261);
        this.btnNoBG.Margin = new System.Windows.Forms.Padding(0);
        this.btnNoBG.Name = "btnNoBG";
        this.btnNoBG.NormalImage = null;
        this.btnNoBG.PressColor = System.Drawing.Color.Empty;
        this.btnNoBG.PressedImage = null;
        this.btnNoBG.Radius = 3;
        this.btnNoBG.ShowButtonBorder = false;
        this.btnNoBG.Size = new System.Drawing.Size(102, 36);
        this.btnNoBG.TabIndex = 119;
        this.btnNoBG.Text = "退出升级";
        this.btnNoBG.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.btnNoBG.TextPadding = 0;
        this.btnNoBG.Visible = false;
        this.btnNoBG.MouseClick += new System.Windows.Forms.MouseEventHandler(btnNoBG_MouseClick);
        // 
        // pboxDowning
        // 
        this.pboxDowning.BackgroundImage = global::RalreMex.Update.Properties.Resources.up_downing;
        this.pboxDowning.Image = null;
        this.pboxDowning.Images = null;
        this.pboxDowning.Location = new System.Drawing.Point(116, 183);
        this.pboxDowning.Name = "pboxDowning";
        this.pboxDowning.Size = new System.Drawing.Size(35, 25);
        this.pboxDowning.TabIndex = 120;
        this.pboxDowning.Text = "dskinPictureBox1";
        this.pboxDowning.Visible = false;
        // 
        // pboxNew
        // 
        this.pboxNew.BackgroundImage = global::RalreMex.Update.Properties.Resources.up_new;
        this.pboxNew.Image = null;
        this.pboxNew.Images = null;
        this.pboxNew.Location = new System.Drawing.Point(31, 185);
        this.pboxNew.Name = "pboxNew";
        this.pboxNew.Size = new System.Drawing.Size(41, 23);
        this.pboxNew.TabIndex = 121;
        this.pboxNew.Text = "dskinPictureBox2";
        this.pboxNew.Visible = false;
        // 
        // pbarDown
        // 
        this.pbarDown.AutoSize = false;
        this.pbarDown.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(215)))), ((int)(((byte)(224)))), ((int)(((byte)(240)))));
        this.pbarDown.ForeColors = new System.Drawing.Color[] {
        System.Drawing.Color.FromArgb(((int)(((byte)(59)))), ((int)(((byte)(202)))), ((int)(((byte)(116)))))};
        this.pbarDown.ForeColorsAngle = 90F;
        this.pbarDown.Location = new System.Drawing.Point(18, 164);
        this.pbarDown.Name = "pbarDown";
        this.pbarDown.Size = new System.Drawing.Size(636, 8);
        this.pbarDown.TabIndex = 122;
        this.pbarDown.Text = "dskinProgressBar1";
        this.pbarDown.Visible = false;
        // 
        // lblPercent
        // 
        this.lblPercent.Font = new System.Drawing.Font("微软雅黑", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
        this.lblPercent.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(150)))), ((int)(((byte)(252)))));
        this.lblPercent.Location = new System.Drawing.Point(406, 187);
        this.lblPercent.Name = "lblPercent";
        this.lblPercent.Size = new System.Drawing.Size(34, 27);
        this.lblPercent.TabIndex = 123;
        this.lblPercent.Text = "90%";
        this.lblPercent.Visible = false;
        // 
        // lblUpdatePic
        // 
        this.lblUpdatePic.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(241)))), ((int)(((byte)(246)))), ((int)(((byte)(254)))));
        this.lblUpdatePic.Image = global::RalreMex.Update.Properties.Resources.circle;
        this.lblUpdatePic.Location = new System.Drawing.Point(188, 241);
        this.lblUpdatePic.Name = "lblUpdatePic";
        this.lblUpdatePic.Size = new System.Drawing.Size(28, 25);
        this.lblUpdatePic.TabIndex = 124;
        // 
        // lblTitle
        // 
        this.lblTitle.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
        this.lblTitle.Cursor = System.Windows.Forms.Cursors.Default;
        this.lblTitle.Font = new System.Drawing.Font("微软雅黑", 33F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
        this.lblTitle.ForeColor = System.Drawing.Color.White;
        this.lblTitle.Location = new System.Drawing.Point(43, 66);
        this.lblTitle.Margin = new System.Windows.Forms.Padding(0);
        this.lblTitle.Name = "lblTitle";
        this.lblTitle.Size = new System.Drawing.Size(453, 48);
        this.lblTitle.TabIndex = 125;
        this.lblTitle.Text = "示例工程清标";
        // 
        // MainForm
        // 
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
        this.BackColor = System.Drawing.Color.Transparent;
        this.BackgroundImage = global::RalreMex.Update.Properties.Resources.aboutBg;
        this.CanResize = false;
        this.ClientSize = new System.Drawing.Size(672, 331);
        this.Controls.Add(this.lblTitle);
        this.Controls.Add(this.lblUpdatePic);
        this.Controls.Add(this.lblPercent);
        this.Controls.Add(this.pbarDown);
        this.Controls.Add(this.pboxNew);
        this.Controls.Add(this.pboxDowning);
        this.Controls.Add(this.btnNoBG);
        this.Controls.Add(this.btnBG);
        this.Controls.Add(this.lblShow);
        this.Controls.Add(this.pboxFinished);
        this.Controls.Add(this.lblSoftVersion);
        this.Controls.Add(this.lblDqbb);
        this.DoubleClickMaximized = false;
        this.EnableAnimation = false;
        this.Name = "MainForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.ShowSystemButtons = false;
        this.Text = "";
        this.Load += new System.EventHandler(this.MainForm_Load);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
}
