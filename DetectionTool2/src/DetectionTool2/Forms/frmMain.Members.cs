// The members of the checker's main window (frmMain) that its three pieces call but that no
// piece holds: written from their call sites, names and comments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using DetectionTool2.Bizlogic;
using DetectionTool2.UiLibrary;
using MessageObject;
using MessageObject.Helpers;

namespace DetectionTool2.Forms
{
    public partial class frmMain
    {
        /// <summary>Runs one check on a worker thread: owner is the window, state the check's argument.</summary>
        private class CheckWorker
        {
            public frmMain owner;

            public object state;

            public void Run()
            {
                owner.RunIpcCheckWorker(state);
            }
        }

        /// <summary>Downloads the IE installer named IEname beside "_Download" and opens it.</summary>
        private class DownloadWorker
        {
            public frmMain owner;

            public string IEname;

            public void Run()
            {
                string url = Environment.Is64BitOperatingSystem ? DetectionContext.Instance.Download_UrlIEx64 : DetectionContext.Instance.Download_UrlIEx86;
                string target = Path.Combine(Application.StartupPath, "_Download") + IEname;
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.DownloadFile(url, target);
                    }
                }
                catch (Exception ex)
                {
                    owner.logger.Error("download " + url, ex);
                    return;
                }
                owner.WaitForFileAndOpen(new FileInfo(target).Length, IEname);
            }
        }

        /// <summary>Shows one check result as it arrives (posted to the UI thread).</summary>
        private void ShowCheckResult(object state)
        {
            if (!(state is KeyValuePair<string, IpcMsg>))
            {
                return;
            }
            KeyValuePair<string, IpcMsg> item = (KeyValuePair<string, IpcMsg>)state;
            ResultMessages[item.Key] = item.Value;
            ShowCheckRow(item);
            if (ProgressBar.Value < ProgressBar.Maximum - 50)
            {
                ProgressBar.Value += 50;
            }
        }

        /// <summary>Shows one repair result as it arrives (posted to the UI thread).</summary>
        private void HandleIpcMessage(object state)
        {
            if (state is KeyValuePair<string, IpcMsg>)
            {
                ShowCheckRow((KeyValuePair<string, IpcMsg>)state);
            }
        }

        /// <summary>The row of the check item.Key, made under its group's title when it is new.</summary>
        private void ShowCheckRow(KeyValuePair<string, IpcMsg> item)
        {
            if (item.Value == null)
            {
                return;
            }
            CheckOrFixUserControls row = null;
            bool hasTitle = false;
            string group = item.Value.msgType ?? "";
            foreach (Control control in OptionsPanel.Controls)
            {
                if (control is CheckOrFixUserControls && ((CheckOrFixUserControls)control).CheckName == item.Key)
                {
                    row = (CheckOrFixUserControls)control;
                }
                if (control is TitleUserControl && ((TitleUserControl)control).GroupName == group)
                {
                    hasTitle = true;
                }
            }
            if (row == null)
            {
                if (!hasTitle)
                {
                    OptionsPanel.Controls.Add(new TitleUserControl(group) { Width = OptionsPanel.Width - 25 });
                }
                row = new CheckOrFixUserControls(item.Key, group) { Width = OptionsPanel.Width - 25 };
                string checkItem = item.Key;
                row.RepairClick += (sender, e) => RepairOne(checkItem);
                OptionsPanel.Controls.Add(row);
            }
            row.SetResult(item.Value.IsTrue(), item.Value.rtnMsg);
        }

        /// <summary>
        /// Repairs the one check through IPCCheckServer's DoEnvironmentRepair_Single, off the UI
        /// thread, showing each result it sends until it ends.
        /// </summary>
        private void RepairOne(string checkItem)
        {
            new MelreZoTechnology.Utilities.QueueWorkEngine(1).EnqueueItem(() =>
            {
                System.Diagnostics.Process process = null;
                IPCHelper.CallIPCServer(ref process, "DoEnvironmentRepair_Single " + checkItem);
                while (process != null)
                {
                    Queue<KeyValuePair<string, IpcMsg>> qMsg = ChannelQueue.qMsg;
                    if (qMsg != null && qMsg.Count > 0)
                    {
                        KeyValuePair<string, IpcMsg> msg = qMsg.Dequeue();
                        if (msg.Key.Equals("exit") && msg.Value.IsTrue())
                        {
                            break;
                        }
                        UiContext.Post(HandleIpcMessage, msg);
                        continue;
                    }
                    if (process.HasExited)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                }
                UiContext.Post(EnableManualRepairButtons, null);
            });
        }

        /// <summary>The check has ended: the results are judged on the UI thread.</summary>
        private void OnCheckFinished()
        {
            UiContext.Post(delegate
            {
                ProgressBar.Value = ProgressBar.Maximum;
                EvaluateCheckResults();
            }, null);
        }

        /// <summary>Before a check (off the UI thread): forgets the last results and messages.</summary>
        private void ClearLastResults()
        {
            ResultMessages.Clear();
            if (ChannelQueue.qMsg != null)
            {
                ChannelQueue.qMsg.Clear();
            }
        }

        /// <summary>A check has started: empties the rows and the progress bar.</summary>
        private void ResetCheckView()
        {
            OptionsPanel.Controls.Clear();
            ProgressBar.Value = ProgressBar.Minimum;
            ProgressPanel.BringToFront();
        }

        /// <summary>Everything passed and a renewal page is set: offers the certificate renewal.</summary>
        private void OfferCertRenewal()
        {
            using (RenewCertMsgWeb renew = new RenewCertMsgWeb())
            {
                renew.ShowDialog(this);
            }
        }

        /// <summary>Brings the status line to the front after its text changed.</summary>
        private void ShowStatusLine()
        {
            StatusPanel.BringToFront();
            StatusLabel.Refresh();
        }

        /// <summary>The key check is chosen: the check runs once the window is shown.</summary>
        private void ScheduleCheck()
        {
            ShouldRunCheck = true;
        }

        /// <summary>Shows text on the status line, from any thread.</summary>
        private void SetSkinLabel4Info(string text)
        {
            UiContext.Post(delegate { StatusLabel.Text = text; }, null);
        }

        private void NoAlert(object sender, EventArgs e)
        {
            ResultPanel.Controls["lbwarn"].Visible = false;
        }

        /// <summary>The mode of the key that is plugged in: its CA type, or "" with no key.</summary>
        private void GetLink(object sender, EventArgs e)
        {
            CurrentMode = string.IsNullOrEmpty(DetectionContext.Instance.DeviceNum) ? "" : DetectionContext.Instance.CAType;
        }

        private void SelectCert()
        {
            certInfoControl.CurCertType = CertType.Personal;
        }

        private void CheckSuggest()
        {
            Common.StartIE(DetectionContext.Instance.FAQ_Url);
        }

        /// <summary>Reads the key's certificates the old way (GetCert_Old), on a worker thread.</summary>
        private void ReadLegacyCertData()
        {
            WaitForIpcSettings();
        }

        /// <summary>Reads the key's certificates through IPCCheckServer's GetCertInfo, on a worker thread.</summary>
        private void ReadCertData()
        {
            System.Diagnostics.Process process = null;
            IPCHelper.CallIPCServer(ref process, "GetCertInfo");
            for (int i = 0; process != null && i < MAXLISTEN; i++)
            {
                Queue<KeyValuePair<string, IpcMsg>> qMsg = ChannelQueue.qMsg;
                if (qMsg != null && qMsg.Count > 0 && qMsg.Peek().Value.msgHead == "GetCAInfo")
                {
                    certResults = qMsg.Dequeue().Value.rtnExtends ?? new Dictionary<string, string>();
                    break;
                }
                Thread.Sleep(200);
            }
        }

        private void btnCheckClick(object sender, EventArgs e)
        {
            OnMainFormShown(null, e);
        }

        private void initBaseCheck(object sender, EventArgs e)
        {
            btnCheckClick(null, null);
        }

        private void initTestItem(object sender, EventArgs e)
        {
            ProcessLauncher.ToolLauncher.LaunchBundledTool();
        }

        private void initMif(object sender, EventArgs e)
        {
            ProcessLauncher.ToolLauncher.LaunchSecondaryTool();
        }

        private void initKmTestTool(object sender, EventArgs e)
        {
            ProcessLauncher.ToolLauncher.LaunchThirdTool();
        }

        /// <summary>The resource classes follow the newly chosen language.</summary>
        private void AppLanguageSytemStringManager()
        {
            Properties.Resources.Culture = Thread.CurrentThread.CurrentUICulture;
            Localization.StringResources.Culture = Thread.CurrentThread.CurrentUICulture;
        }

        private void SetLogoImage()
        {
            pic_IE9.Image = Properties.Resources.bg_changeie;
        }

        private void setSysMenuProperty()
        {
            foreach (ToolStripItem item in menuTestTools.Items)
            {
                item.Text = item.Name;
            }
        }

        private void SetPageBtnWidth()
        {
            Btn_TestTools.Width = TextRenderer.MeasureText(Btn_TestTools.Text, Btn_TestTools.Font).Width + 16;
            Btn_SetMain.Width = TextRenderer.MeasureText(Btn_SetMain.Text, Btn_SetMain.Font).Width + 16;
        }

        private void RefreshLanguageTexts()
        {
            linkLabelNeedHelp.Text = Properties.Resources.NeedHelp;
            linkLabelUpdateIe.Text = Properties.Resources.UpdateIE;
            driverWarningLabel.Text = Properties.Resources.downloadTips;
        }
    }
}
