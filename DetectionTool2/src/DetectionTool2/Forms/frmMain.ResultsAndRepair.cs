/*
 * Drives the results panel and the repair flow of the main form, and reads and exports
 * certificates. ShowFailedState and ShowPassedState set the panel's look and the action button's
 * text. btnInstalls_Click reads the same isOnline, isLimited, CAType and _checkPass flags to
 * decide whether the button opens a page, shows a login dialog or starts a repair. A repair checks
 * for blocking processes, registers the repair tool, launches the driver, then asks for a CA
 * confirmation and a PIN before queueing RunRepairInstall. RunRepairInstall relays helper-process
 * messages to the UI through UiContext.Post. Certificate reads fill certResults, which
 * certInfoControl and the export handlers then read.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DetectionTool2.Bizlogic;
using DetectionTool2.SkinControl;
using DetectionTool2.UiLibrary;
using DriverUpdate;
using Localization;
using MessageObject;
using MessageObject.Bizlogic;
using MessageObject.Helpers;
using DetectionTool2.Forms.BqUKeyForms;
using MelreZoTechnology.Utilities;

namespace DetectionTool2.Forms
{
    /// <summary>
    /// 主窗体
    /// </summary>
    public partial class frmMain : BaseForm
    {
        /// <summary>
        /// Switches the result panel to its failed look and picks the action button text from the
        /// CA type and the limited/online mode. btnInstalls_Click branches on the same flags, so a
        /// change here should be matched there.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowFailedState()
        {
            this.ResultPanel.Controls["linkLabelDownload3"].Visible = true;

            // The warning shows only when the form is neither limited nor online. For example,
            // isLimited=false with isOnline=true hides it.
            this.ResultPanel.Controls["lbwarn"].Visible = (!this.isLimited && !this.isOnline) ? true : false;

            // The x64 download link is shown only when its URL is set and the form is online.
            // Otherwise its visibility is left unchanged.
            if (DetectionContext.Instance.Download_UrlIEx64 != "" && this.isOnline == true) 
            {
                this.ResultPanel.Controls["linkLabelDownload"].Visible = true;
            }

            //根据带横线的ActiveX自动杀掉对话框弹窗进程
            MessageObject.Helpers.IPCHelper.KillSignPage();

            //绘制界面
            statusPicture.Image = statusImages.Images[1];
            // The font family comes from localized message 103, while the size (15) and bold style
            // are fixed.
            actionButton.Font = new Font(NorberelMessage.PageMessage.GetInfo(103).MessValue,15,FontStyle.Bold);
            // The cut_ca_19 check comes first, so that CA type gets the reset text even when the
            // form is limited or online.
            if (DetectionContext.Instance.CAType.Equals("cut_ca_19"))
            {
                actionButton.Text = "重置组件";
            }
            else if (this.isLimited || this.isOnline)
            {
                actionButton.Text = "需要帮助";
            }
            else
            {
                actionButton.Text = "一键修复";
            }
            
            statusLabel.Text = "检测不通过";
            statusLabel.ForeColor = Color.FromArgb(255, 248, 126, 128);
            ResultPanel.BackColor = Color.FromArgb(255, 251, 244, 254);
        }

        /// <summary>
        /// Sets the panel to its green look and re-centres the help link under the enlarged button.
        /// Clearing _checkPass makes the next action-button click take one of the _checkPass ==
        /// false branches in btnInstalls_Click (login page or LoginSwitch) rather than a repair. A
        /// level above zero selects the partial-problem text; zero or less selects the not-passed
        /// text. ConfirmRepairResult passes 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowPassedState(int level)
        {
            _checkPass = false;
            this.ResultPanel.Controls["linkLabelDownload3"].Visible = true;
            this.ResultPanel.Controls["lbwarn"].Visible = false;
            statusPicture.Image = statusImages.Images[0];
            actionButton.Font = new Font(NorberelMessage.PageMessage.GetInfo(103).MessValue, 15, FontStyle.Bold);
            actionButton.Text = "再试一次";
            actionButton.Size =new Size(165, 39);
            actionButton.Location = new Point(602,31);
            // Centres the link under the button. With the button at X=602 and width 165, a link 65
            // wide lands at X = 602 + (165-65)/2 = 652 and Y = 31 + 39 = 70.
            helpLink.Location = new Point(actionButton.Location.X + (actionButton.Width - helpLink.Width)/2,actionButton.Location.Y + actionButton.Height);
            actionButton.Focus();
            if(level >0)
            {
                statusLabel.Text = "您的电脑部分系统环境存在问题";
            }
            else
            {
                statusLabel.Text = "检测不通过";
            }
            // Recomputes the same centred position, only when the x86 URL is set and the form is
            // online.
            if (!DetectionContext.Instance.Download_UrlIEx86.Equals("") && isOnline == true)
            {
                var newX = actionButton.Location.X + (actionButton.Width - helpLink.Width) / 2;
                helpLink.Location = new Point(newX, actionButton.Location.Y + actionButton.Height);
            }
            statusLabel.ForeColor = Color.FromArgb(255, 44, 189, 40);
            ResultPanel.BackColor = Color.FromArgb(255, 241, 249, 241);


        }
        /// <summary>
        /// Shows InputForm modally. Any result other than OK shows message 101 and stops; on OK the
        /// PIN is read and message 102 is shown. Any exception is reported by showing its stack
        /// trace in a message box.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnEnterPinClick(object sender, EventArgs e)
        {
            try
            {
                var frmInput = new InputForm();
                frmInput.StartPosition = FormStartPosition.CenterParent;
                var dgr = frmInput.ShowDialog();
                if (dgr != DialogResult.OK)
                {
                    MessageBoxEx.Show(NorberelMessage.PageMessage.GetInfo(101).MessValue);
                    return;
                }
                var pin = frmInput.UserPin;
                MessageBoxEx.Show(NorberelMessage.PageMessage.GetInfo(102).MessValue);
            }
            catch (Exception ex)
            {
                MessageBoxEx.Show(ex.StackTrace);
            }
        }

        /// <summary>
        /// Maps true to 1 and false to 0.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private int BoolToInt(bool value)
        {
            return value ? 1 : 0;
        }

        /// <summary>
        /// Empty handler; attaching it to an event makes that event do nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void HandleNoOp(object sender, EventArgs e)
        {
        }
        /// <summary>
        /// 鼠标变为小手
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnLinkMouseEnter(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Hand;
        }
        /// <summary>
        /// 鼠标离开还原为默认
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnLinkMouseLeave(object sender, EventArgs e)
        {
            this.Cursor = Cursors.Default;
        }
        /// <summary>
        /// 连接网厅
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnLoginClick(object sender, EventArgs e)
        {

            //弹出公积金登录窗体
            if (DetectionContext.Instance.BidOpenUrl != "")
            {
                var frl = new LoginSwitch();
                frl.StartPosition = FormStartPosition.CenterParent;
                frl.ShowDialog();
                IsCheckDone = true;
            }
            else
            {
                Common.StartIE(DetectionContext.Instance.Login_Url);
            }
        }
        /// <summary>
        /// 一键修复
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void btnInstalls_Click(object sender, EventArgs e)
        {
            // For cut_ca_19, a click opens the login page unless _checkPass is true. In that case
            // the flag is cleared first, so a second click without a new pass goes to the login
            // page, and the check is rerun with null arguments.
            if (DetectionContext.Instance.CAType.Equals("cut_ca_19"))
            {
                if (_checkPass == false)
                {
                    DetectionTool2.Bizlogic.Common.StartIE(DetectionContext.Instance.Login_Url);
                    return;
                }
                else
                {
                    _checkPass = false;
                    btnCheckClick(null, null);
                    return;
                }
            }
            if (_checkPass == false && isOnline == false)
            {
                Common.StartIE(DetectionContext.Instance.Login_Url);
                return;
            }
            if (_checkPass == false && isOnline == true)
            {
                //弹出公积金登录窗体
                var frl = new LoginSwitch();
                frl.StartPosition = FormStartPosition.CenterParent;
                
                frl.ShowDialog();
                IsCheckDone = true;
                return;
            }
            // At this point _checkPass is true, because both false cases have returned. Any online
            // form therefore ends at the FAQ page, and the code below runs only when the form is
            // neither limited nor online.
            if (isLimited || isOnline == true)
            {
                Common.StartIE(DetectionContext.Instance.FAQ_Url);
                return;
            }
            // Since isOnline is false by this point, IsScanning ends up true exactly when
            // HasControl is "0".
            if (DetectionContext.Instance.HasControl.Equals("0") 
                || isOnline == true)
            {
                IsScanning = true;
            }
            else
            {
                IsScanning = false;
            }

            // Loops until no blocking process is found. Each Retry asks the tool's message window
            // to close and then checks again; Cancel sets IsCheckDone and abandons the repair.
            // There is no retry limit.
            while (1 == 1)
            {
                if (IsBlockingProcessAbsent())
                {
                    break;
                }
                if (MessageBoxEx.Show(this, NorberelMessage.PageMessage.GetInfo(104).MessValue, "",MessageBoxButtons.RetryCancel, new object[]{ResourceTable.ResourceStrings.重试, ResourceTable.ResourceStrings.取消}) == DialogResult.Cancel)
                {
                    IsCheckDone = true;
                    return;
                }
                new DetectionTool2.Bizlogic.MessageWM().TellToolMessageClose();
            }

            // Runs before the signature-file check and the driver launch, so the registration
            // happens even on the early-return path below.
            new MessageObject.Helpers.IPCHelper.ExecTools_i().DoRepairToolReg();

            string path = Application.StartupPath + "\\";
            string signFileName = DetectionContext.Instance.DriverVersions;
            // With HasControl "0" and no signature file in the startup directory, the repair stops
            // before launching the driver. The warning label is added to the panel, linkLabel2 is
            // shown and IsCheckDone is set.
            if (DetectionContext.Instance.HasControl == "0")
            {
                if (!File.Exists(path + signFileName))
                {
                    this.ResultPanel.Controls.Add(this.driverWarningLabel);
                    this.driverWarningLabel.Text = @"检测到您安装的校验控件需要签名文件，请插入密钥。如果您需要专业CA驱动，您可以到百度搜索CA驱动下载，然后安装。";
                    this.ResultPanel.Controls["linkLabel2"].Visible = true;
                    IsCheckDone = true;
                    return;
                }

            }

            // Reached for any HasControl value that passed the check above.
            var driverLauncher = new DriverLauncher();
            driverLauncher.LaunchDriver();

            //判断网厅中CA控件是否有被第三方软件控制
            if (DetectionContext.Instance.HasControl == "0")
            {
                return;
            }

            statusLabel.Text = "正在进行一键修复...";
            var frm = new CAExistForm();
            frm.StartPosition = FormStartPosition.CenterParent;
            var drg = frm.ShowDialog();
            // Only OK from CAExistForm leads to the PIN prompt, and only OK there stores the PIN
            // in SessionKey and enqueues the work items. The install item is enqueued before the
            // listen loop.
            if (drg == DialogResult.OK)
            {
                frm.Dispose();
                var frmInput = new InputForm();

                frmInput.StartPosition = FormStartPosition.CenterParent;
                var dgr = frmInput.ShowDialog();
                if (dgr == DialogResult.OK)
                {
                    SessionKey = frmInput.UserPin;
                    var engine = new QueueWorkEngine(1);
                    engine.EnqueueItem(RunRepairInstall);
                    engine.EnqueueItem(RunIpcListenLoop);
                }
            }

        }

        /// <summary>
        /// Starts the helper process with "Install" and polls ChannelQueue.qMsg, posting each
        /// message to HandleIpcMessage on the UI context. It stops on an "exit" message whose value
        /// is true, or when the helper exits. EnableManualRepairButtons is posted on every path
        /// that leaves the loop without an exception, and any exception is rethrown wrapped in
        /// DeException tagged "coreinstall".
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RunRepairInstall()
        {
            Process proc = null;
            try
            {
                MessageObject.Helpers.IPCHelper.CallIPCServer(ref proc, "Install");

                bool stillListen = true;
                int listenCounter = 0;

                while (stillListen)
                {
                    // The queue reference is read again on each pass.
                    var _qMsg = ChannelQueue.qMsg;
                    if (_qMsg != null && (_qMsg.Count > 0))
                    {
                        // A true "exit" message ends the loop without being posted to the UI; any
                        // other message, including a false "exit", is posted.
                        _lastIpcMessage = _qMsg.Dequeue();
                        if (_lastIpcMessage.Key.Equals("exit") && _lastIpcMessage.Value.IsTrue())
                        {
                            break;
                        }

                        UiContext.Post(HandleIpcMessage, _lastIpcMessage);
                    }
                    // After the helper process has exited, the remaining messages are drained
                    // until the exit message is seen or the queue is empty. listenCounter is then
                    // set past MAXLISTEN, which routes the code to the kill branch below. That
                    // branch does nothing because the process has already exited.
                    if (proc.HasExited == true)
                    {
                        while (_qMsg != null && stillListen != false && _qMsg.Count > 0)
                        {
                            if (_qMsg.Count > 0)
                            {
                                _lastIpcMessage = _qMsg.Dequeue();
                                if (_lastIpcMessage.Key.Equals("exit") && _lastIpcMessage.Value.IsTrue())
                                {
                                    stillListen = false;
                                }
                                UiContext.Post(HandleIpcMessage, _lastIpcMessage);
                            }
                        }
                        listenCounter = MAXLISTEN + 1;
                        break;
                    }
                }

                // listenCounter stays 0 unless the exited-process branch raised it, so leaving
                // through the exit message blocks here until the helper finishes.
                if (listenCounter < MAXLISTEN)
                {
                    proc.WaitForExit();
                }
                else
                {
                    if (proc != null && proc.HasExited == false)
                    {
                        proc.Kill();
                        // The IsUseActiveX notice is posted only when the helper had to be killed.
                        UiContext.Post(HandleIpcMessage, new KeyValuePair<string, bool>("IsUseActiveX", true));
                    }
                }

                UiContext.Post(EnableManualRepairButtons, null);
            }
            catch (Exception ex)
            {
                // The original exception becomes the inner exception, with an empty message.
                throw new MessageObject.Bizlogic.DeException("", "coreinstall", ex);
            }
        }

        /// <summary>
        /// Used to marshal ConfirmRepairResult onto the UI thread.
        /// </summary>
        private delegate void RepairResultCallback();

        /// <summary>
        /// Verifies the repair on the UI thread. A call from another thread waits for the window
        /// handle, returns quietly if the form is being disposed, and otherwise re-invokes itself
        /// synchronously. Any CheckOrFixUserControls in OptionsPanel with a Failed status throws
        /// message 245. The catch below turns that into a repair-failed status and a log entry;
        /// otherwise success message 105 is shown and the panel switches to the passed look at
        /// level 1.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ConfirmRepairResult()
        {
            if (this.InvokeRequired)
            {
                // Invoke needs a created handle, so this spins until the handle exists or the form
                // is going away.
                while (!this.IsHandleCreated)
                {
                    if (this.Disposing || this.IsDisposed)
                        return;
                }

                RepairResultCallback safe = ConfirmRepairResult;
                this.Invoke(safe);
                return;    
            }
            //验证结果
            try
            {
                foreach (Control c in OptionsPanel.Controls)
                {
                    if (c is DetectionTool2.UiLibrary.CheckOrFixUserControls)
                    {
                        if ((c as DetectionTool2.UiLibrary.CheckOrFixUserControls).CheckJobStatus.Equals(CheckOrFixStatus.Failed))
                        {
                            throw new Exception(NorberelMessage.PageMessage.GetInfo(245).MessValue);
                        }
                    }
                }
                MessageBoxEx.Show(null, NorberelMessage.PageMessage.GetInfo(105).MessValue, "", MessageBoxButtons.OK,
                              new object[] { ResourceTable.ResourceStrings.确定 });
            }
            catch (Exception ex)
            {
                statusLabel.Text = "修复失败,可能是由于存在第三方软件冲突";
                logger.Error("ReSetCAComponent", ex);
                return;
            }

            ShowPassedState(1);
        }

        /// <summary>
        /// Sets reportDir to the current directory plus "certLogs", creates it, and writes the
        /// content to &lt;fileName&gt;.txt. The file is then opened with its shell-associated
        /// program. For example, fileName "cert" produces certLogs\cert.txt.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void SaveAndOpenReport(string content, string fileName)
        {
            reportDir = MessageObject.Bizlogic.FileOpi.GetCurrentDir() + "\\certLogs";
            MessageObject.Bizlogic.FileOpi.CreateDir(reportDir, false);
            WriteReportFile(reportDir + "\\" + fileName + ".txt", content);

            System.Diagnostics.Process.Start(reportDir + "\\" + fileName + ".txt");
        }

        /// <summary>
        /// Wraps the content in PEM certificate markers unless it already starts with the
        /// 27-character BEGIN header. For example, "MIIB..." becomes the header, a newline,
        /// "MIIB...", a newline and the END footer. Any existing file is overwritten.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WriteReportFile(string filePath, string content)
        {
            //base64编码的格式
            if (content.Substring(0, 27) != "-----BEGIN CERTIFICATE-----")
            {
                content = "-----BEGIN CERTIFICATE-----" + System.Environment.NewLine + content + System.Environment.NewLine + "-----END CERTIFICATE-----";
            }
            File.WriteAllText(filePath, content);
        }

        /// <summary>
        /// exportMode "IEGetUserCert64" exports the Personal certificate and "IEGetUserCertint64"
        /// the Company one; any other mode does nothing. An empty certificate shows message 201
        /// instead. Both modes use the name from message 207, so exporting one overwrites a
        /// previous export of the other.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void OnExportClick(object sender, EventArgs e)
        {
            if (exportMode.Equals("IEGetUserCert64"))
            {
                if (certResults[CertType.Personal.ToString()].Equals(""))
                {
                    MessageBoxEx.Show(NorberelMessage.PageMessage.GetInfo(201).MessValue);
                    return;
                }

                SaveAndOpenReport(certResults[CertType.Personal.ToString()], NorberelMessage.PageMessage.GetInfo(207).MessValue);
            }
            else if (exportMode.Equals("IEGetUserCertint64"))
            {
                if (certResults[CertType.Company.ToString()].Equals(""))
                {
                    MessageBoxEx.Show(NorberelMessage.PageMessage.GetInfo(201).MessValue);
                    return;
                }

                SaveAndOpenReport(certResults[CertType.Company.ToString()], NorberelMessage.PageMessage.GetInfo(207).MessValue);
            }
        }


        /// <summary>
        /// Dispatches on the selected tab's name. Every listed case returns, so CollectGarbage runs
        /// only for tabs not named here, and modeFAQ does nothing.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void Main_SelectedIndexChanged(object sender, EventArgs e)
        {
            string tabName = mainTabs.SelectedTab.Name;
            switch (tabName)
            {
                case "modeSecurityCheck":
                    RefreshCertStatus(0);
                    return;
                case "modeSuggest":
                    ShowSettingsTab();
                    return;
                case "modeVerify":
                    //验证
                    ShowCaExistDialog();
                    return;
                case "modeFAQ":
                    return;
                case "modeMyCert":
                    ShowBqFaq();
                    return;
                // Same branching as OnLoginClick, but IsCheckDone is not set here.
                case "modeLogin":
                    //公积金登录
                    if (DetectionContext.Instance.BidOpenUrl != "")
                    {
                        var frl = new LoginSwitch();
                        frl.StartPosition = FormStartPosition.CenterParent;
                        frl.ShowDialog();
                    }
                    else
                    {
                        Common.StartIE(DetectionContext.Instance.Login_Url);
                    }
                    return;
                case "modeBidOpen":
                    //检测建议
                    CheckSuggest();
                    return;
            }

            CollectGarbage();
        }

        /// <summary>
        /// Forces a full garbage collection.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void CollectGarbage()
        {
            GC.Collect();
        }

        /// <summary>
        /// Shows CAExistForm in "PFX_USER" mode as a modal dialog.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowCaExistDialog()
        {
            CAExistForm caExistForm = new CAExistForm("PFX_USER");
            caExistForm.ShowDialog();
            var dgr = caExistForm.DialogResult;
        }

        /// <summary>
        /// 获取证书信息
        /// </summary>
        /// <param name="mode"></param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void RefreshCertStatus(int mode = 0)
        {
            if (certResults != null)
            {
                certResults.Clear();
            }

            if (DetectionContext.Instance.MP_ServerURL == "")//如果没有Server
            {
                // CurrentMode is kept between calls, so once it is "Old" or set by GetLink, later
                // calls skip the GetLink step.
                CurrentMode = "Old";
            }

            //重置

            certInfoControl.InitStatus();

            //如果Server不Null 且CurrentMode =""则调用GetLink
            if (DetectionContext.Instance.MP_ServerURL != "" && CurrentMode == "")
            {
                // Only a non-empty CurrentMode after these calls lets the method continue past the
                // check below.
                GetLink(null, null);

                //设置 系统中安装的CA厂商
                SetExSign.SetSwhere(ref StatusLabel, CurrentMode);
                SelectCert();
                //检测证书是否存在
                if (CurrentMode == "")
                {
                    //没有插入key
                    return;
                }                
            }

            if (CurrentMode == "Old")
            {                 
                //获取旧的方式获取证书
                CAExistForm2 legacyForm = new CAExistForm2();

                // 设置大小及透明属性
                legacyForm.StartPosition = FormStartPosition.CenterParent;
                // Zero opacity, no border, an off-screen position and no taskbar entry keep the
                // dialog invisible while ShowDialog blocks.
                legacyForm.Opacity = 0;
                legacyForm.FormBorderStyle = FormBorderStyle.None;
                legacyForm.Location = new Point(-22000, -22000);
                legacyForm.ShowInTaskbar = false;
                legacyForm.Visible = false;
                legacyForm.ShowDialog();
                if (legacyForm.DialogResult == DialogResult.OK)
                {
                    // The reader thread is started and joined at once, so the caller waits until
                    // it ends before reading certResults.
                    Thread t1 = new Thread(ReadLegacyCertData);
                    t1.IsBackground = true;
                    t1.Start();
                    t1.Join();


                    var personalCert = certResults[CertType.Personal.ToString()];
                    var companyCert = certResults[CertType.Company.ToString()];

                    logger.Debug(personalCert);
                    logger.Debug(companyCert);

                    //设置获取证书成功 
                    certInfoControl.CurCertType = CertType.Personal;
                    // Index 0 holds the personal certificate and index 1 the company one, with
                    // Personal selected as the current type.
                    certInfoControl.CertBase64 = new string[2] { personalCert, companyCert };
                }
                return;
            }

            CAExistForm caExistForm = new CAExistForm();
            caExistForm.ShowDialog();
            if (caExistForm.DialogResult == DialogResult.OK)
            {
                try
                {
                    Thread t1 = new Thread(ReadCertData);
                    t1.IsBackground = true;
                    t1.Start();
                    t1.Join();

                    var personalCert = certResults[CertType.Personal.ToString()];
                    var companyCert = certResults[CertType.Company.ToString()];

                    logger.Debug(personalCert);
                    logger.Debug(companyCert);


                    //设置获取证书成功 
                    certInfoControl.CurCertType = CertType.Personal;
                    certInfoControl.CertBase64 = new string[2] { personalCert, companyCert };
                }
                catch (Exception ex)
                {
                    // A failure is logged under the declaring type's name, and certInfoControl
                    // keeps the state InitStatus gave it.
                    logger.Error(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString(), ex);
                }
            }
        }

        /// <summary>
        /// 读取证书数据
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void WaitForIpcSettings()
        {
            Process proc = null;
            IpcMsg msg = null;
            MessageObject.Helpers.IPCHelper.CallIPCServer(ref proc, "GetCert_Old");
            //监听信息 直到获取到返回的证书信息
            bool stillListen = true;
            int listenCounter = 0;
            while (stillListen)
            {
                var QUEUE = ChannelQueue.qMsg;
                if (QUEUE != null && QUEUE.Count > 0)
                {
                    // The head is peeked to test its header, then dequeued in both branches, so
                    // every message is consumed exactly once.
                    msg = QUEUE.Peek().Value;
                    if (msg.msgHead.Equals("success"))
                        QUEUE.Dequeue();
                    else
                    {
                        QUEUE.Dequeue();
                        Thread.Sleep(100);
                        continue;
                    }
                    certResults = msg.rtnExtends;
                    stillListen = false;
                }
                Thread.Sleep(200);
                listenCounter++;
                if (listenCounter > MAXLISTEN)
                {
                    logger.Error("11111");
                    break;
                }
            }
            // A success on the pass that brings listenCounter to exactly MAXLISTEN fails this
            // test. That case falls through to the kill branch instead of waiting for the helper
            // to exit.
            if (listenCounter < MAXLISTEN)
            {
                proc.WaitForExit();
                return;
            }
            if (proc != null && proc.HasExited == false)
            {

                proc.Kill();
            }
        }


        /// <summary>
        /// 读取证书数据之后的事件
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ShowSettingsTab()
        {
            NoAlert(null, null);
            //跳转到证书信息那里去
            mainTabs.SelectTab(Convert.ToInt32(Localization.StringResources.CertInfoTabIndex()));
        }
    }
}
