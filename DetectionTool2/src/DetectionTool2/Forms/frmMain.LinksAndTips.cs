/*
 * Configures the main form from app settings, swaps hover images, switches the UI language, and
 * wires the help, IE-download and FAQ links. ApplyConfiguredVisibility reads the "flag" and
 * "isHiddenNav" settings. A semicolon list of indexes in "isHiddenNav" picks which pic_ icons,
 * their name labels and test-tool menu items are shown, and lays them out relative to picline. The
 * IE path runs OnDownloadLinkClick, then GetOsArchitecture, then StartIEDownload, which either
 * starts a background DownloadWorker or launches a file already in the _Download folder.
 * LoadFaqTips fills dicFaqPrint and starts printTimer, whose ticks advance indexprint; the tooltip
 * and OpenCurrentFaq read the same index, so all three stay on the same tip.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Management;
using System.Threading;
using System.Timers;
using System.Windows.Forms;
using DetectionTool2.Bizlogic;
using DetectionTool2.Forms.BqUKeyForms;
using DetectionTool2.Properties;
using DetectionTool2.UiLibrary;
using DetectionTool2.Updata;
using log4net;
using MessageObject;
using MessageObject.Bizlogic;
using MessageObject.DateBean;
using MessageObject.Helpers;
using Control = System.Windows.Forms.Control;

namespace DetectionTool2.Forms
{
    public partial class frmMain : BaseForm
    {
        /// <summary>
        /// Any non-empty "flag" setting reveals the settings and account buttons. An "isHiddenNav"
        /// of exactly "0" shows all six navigation controls. Any other value hides three buttons
        /// and is read as an index list that reveals and positions only the listed icons.
        /// </summary>
        private void ApplyConfiguredVisibility()
        {
            if (!string.IsNullOrEmpty(ConfigurationManager.AppSettings["flag"]))
            {
                btn_Setting.Visible = true;
                btn_account.Visible = true;
            }
            string hiddenNav = ConfigurationManager.AppSettings["isHiddenNav"];
            if (hiddenNav == "0")
            {
                MifUsbNav.Visible = true;
                KmTestTool.Visible = true;
                GxNav.Visible = true;
                BjCaTestTool.Visible = true;
                OaSeal.Visible = true;
                WtTestTool.Visible = true;
            }
            else
            {
                btn_Member_ph.Visible = false;
                btn_Advertise.Visible = false;
                btn_CAExist.Visible = false;
                string navIndexes = hiddenNav;
                string[] navNames = new string[]
                {
                    MifUsbNav.Name, GxNav.Name, OaSeal.Name, KmTestTool.Name, BjCaTestTool.Name
                };
                // The trailing separator is trimmed first, so "1;3;" splits into ["1","3"] and not
                // into a list that ends with an empty entry.
                string[] shownIcons = navIndexes.TrimEnd(new char[]
                {
                    ';'
                }).Split(new char[]
                {
                    ';'
                });
                foreach (string index in shownIcons)
                {
                    // Find searches nested child controls as well, and [0] expects a control named
                    // pic_{index} to exist; if none matches, the empty result array throws
                    // IndexOutOfRangeException.
                    this.Controls.Find($"pic_{index}", true)[0].Visible = true;
                    this.Controls.Find($"pic_{index}_Name", true)[0].Visible = true;
                    // The entry is used as a 1-based index into navNames, so "1" selects
                    // MifUsbNav.Name and "5" selects BjCaTestTool.Name; a value outside 1..5
                    // throws, and text that is not a number makes Convert.ToInt16 throw.
                    menuTestTools.Items.Find(navNames[Convert.ToInt16(index) - 1], true)[0].Visible = true;
                }
                // Horizontal (leftOffsets) and vertical (topOffsets) offsets from picline for each visible
                // icon, in list order; the five slots fit the most entries that have a layout.
                int[] leftOffsets = new int[5];
                int[] topOffsets = new int[5];
                // Only counts 2 to 5 get offsets. With a single entry both offsets stay 0, so the
                // icon sits at picline's top-left corner. With more than five entries,
                // leftOffsets[j] runs past the array and throws.
                if (shownIcons.Length == 2)
                {
                    leftOffsets[0] = 80;
                    leftOffsets[1] = 15;
                    topOffsets[0] = 8;
                    topOffsets[1] = 87;
                }
                else if (shownIcons.Length == 3)
                {
                    leftOffsets[0] = 80;
                    leftOffsets[1] = 15;
                    leftOffsets[2] = 80;
                    topOffsets[0] = 8;
                    topOffsets[1] = 87;
                    topOffsets[2] = 164;
                }
                else if (shownIcons.Length == 4)
                {
                    leftOffsets[0] = 89;
                    leftOffsets[1] = 49;
                    leftOffsets[2] = 49;
                    leftOffsets[3] = 89;
                    topOffsets[0] = 15;
                    topOffsets[1] = 55;
                    topOffsets[2] = 117;
                    topOffsets[3] = 156;
                }
                else if (shownIcons.Length == 5)
                {
                    leftOffsets[0] = 97;
                    leftOffsets[1] = 57;
                    leftOffsets[2] = 40;
                    leftOffsets[3] = 57;
                    leftOffsets[4] = 97;
                    topOffsets[0] = 8;
                    topOffsets[1] = 39;
                    topOffsets[2] = 87;
                    topOffsets[3] = 134;
                    topOffsets[4] = 165;
                }
                // Each icon's offsets are taken in list order. The name label is placed so its
                // right edge meets the icon's left edge, 7 pixels lower. Example: picline.Left
                // 100, offset 80, label width 60 gives icon Left 180 and label Left 120.
                for (int j = 0; j < shownIcons.Length; j++)
                {
                    this.Controls.Find($"pic_{shownIcons[j]}", true)[0].Left = picline.Left + leftOffsets[j];
                    this.Controls.Find($"pic_{shownIcons[j]}", true)[0].Top = picline.Top + topOffsets[j];
                    this.Controls.Find($"pic_{shownIcons[j]}_Name", true)[0].Left = picline.Left + leftOffsets[j] - base.Controls.Find($"pic_{shownIcons[j]}_Name", true)[0].Width;
                    this.Controls.Find($"pic_{shownIcons[j]}_Name", true)[0].Top = picline.Top + topOffsets[j] + 7;
                }
            }
        }

        /// <summary>
        /// Sets pic_IE9 to the clicked image; ShowAltBannerImage restores the normal image. Each
        /// pair of handlers below swaps one control between its normal and "over" image in the same
        /// way.
        /// </summary>
        private void ShowBannerImage(object a, EventArgs b)
        {
            pic_IE9.Image = Resources.bg_changeieCLICK;
        }

        private void ShowAltBannerImage(object a, EventArgs b)
        {
            pic_IE9.Image = Resources.bg_changeie;
        }

        /// <summary>
        /// Normal image for MifUsbNav; ShowStatusIconTwo sets the "over" variant.
        /// </summary>
        private void ShowStatusIconOne(object a, EventArgs b)
        {
            MifUsbNav.Image = Resources.bg_Personal_Maintenance_Function;
        }

        private void ShowStatusIconTwo(object a, EventArgs b)
        {
            MifUsbNav.Image = Resources.bg_Personal_Maintenance_Function_over;
        }

        /// <summary>
        /// Normal image for GxNav; ShowLinkIconTwo sets the "over" variant.
        /// </summary>
        private void ShowLinkIconOne(object a, EventArgs b)
        {
            GxNav.Image = Resources.bg_Cert_residence;
        }

        private void ShowLinkIconTwo(object a, EventArgs b)
        {
            GxNav.Image = Resources.bg_Cert_residence_over;
        }

        /// <summary>
        /// Normal image for OaSeal; ShowUpdateIconTwo sets the "over" variant.
        /// </summary>
        private void ShowUpdateIconOne(object a, EventArgs b)
        {
            OaSeal.Image = Resources.bg_Advertise;
        }

        private void ShowUpdateIconTwo(object a, EventArgs b)
        {
            OaSeal.Image = Resources.bg_Advertise_over;
        }

        /// <summary>
        /// Normal image for btn_langue; ShowHelpIconTwo sets the "over" variant.
        /// </summary>
        private void ShowHelpIconOne(object a, EventArgs b)
        {
            btn_langue.Image = Resources.langue;
        }

        private void ShowHelpIconTwo(object a, EventArgs b)
        {
            btn_langue.Image = Resources.langue_over;
        }

        /// <summary>
        /// These three relays pass the same sender and arguments straight on to initTestItem,
        /// initMif and initKmTestTool.
        /// </summary>
        private void RelayFirstAction(object a, EventArgs b)
        {
            initTestItem(a, b);
        }

        private void RelaySecondAction(object a, EventArgs b)
        {
            initMif(a, b);
        }

        private void RelayThirdAction(object a, EventArgs b)
        {
            initKmTestTool(a, b);
        }

        /// <summary>
        /// Toggles between "zh-CN" and "en-us" after the user confirms, saves the choice, and
        /// rebuilds every language-dependent text in place without restarting the form.
        /// </summary>
        private void ChangeLanguage(object a, EventArgs b)
        {
            string language = ConfigurationManager.AppSettings["Language"];
            // A Language value other than these two keys, or a cancelled dialog, leaves language
            // unchanged, so the same culture is written back and reapplied.
            switch (language)
            {
                case "zh-CN":
                    if (MessageBoxEx.Show(this, DetectionTool2.Properties.Resources.QH_Restart2Eng, DetectionTool2.Properties.Resources.Tips, MessageBoxButtons.OKCancel, new object[]
                    {
                        EpShield.UIService.MessageUtil.Buttons.确定, EpShield.UIService.MessageUtil.Buttons.取消
                    }) == DialogResult.OK)
                    {
                        language = "en-us";
                    }
                    break;
                case "en-us":
                    if (MessageBoxEx.Show(this, DetectionTool2.Properties.Resources.QH_RestartEng2, DetectionTool2.Properties.Resources.Tips, MessageBoxButtons.OKCancel, new object[]
                    {
                        EpShield.UIService.MessageUtil.Buttons.确定, EpShield.UIService.MessageUtil.Buttons.取消
                    }) == DialogResult.OK)
                    {
                        language = "zh-CN";
                    }
                    break;
            }
            // Pnl is sized to languageSwitch and shown as a cover while the texts are rebuilt,
            // then hidden again once certInfoControl has been updated.
            Pnl.Width = languageSwitch.Width;
            Pnl.Height = languageSwitch.Height;
            Pnl.Visible = true;
            // The setting is saved before the culture changes. The culture is then set on the
            // current thread so that every resource lookup in the refresh calls that follow
            // returns strings in the new language; refreshing before this line would reload the
            // old texts.
            SysHelper.ModifyAppSettings("Language", language);
            Thread.CurrentThread.CurrentUICulture = new global::System.Globalization.CultureInfo(language);
            AppLanguageSytemStringManager();
            SetLogoImage();
            setSysMenuProperty();
            SetPageBtnWidth();
            RefreshLanguageTexts();
            certInfoControl.SetUCCertInfo4Language();
            Pnl.Visible = false;
        }

        /// <summary>
        /// Handler that deliberately does nothing.
        /// </summary>
        private void OnNoOpEvent(object a, EventArgs b)
        {
        }

        /// <summary>
        /// The base check runs to completion before the notice box is shown.
        /// </summary>
        private void ShowMessageAfterBase(object a, EventArgs b)
        {
            initBaseCheck(a, b);
            MessageBoxEx.Show(this, DetectionTool2.Properties.Resources.DIANZIQIAN, "", MessageBoxButtons.OK, new object[]
            {
                EpShield.UIService.MessageUtil.Buttons.确定
            });
        }

        /// <summary>
        /// Adjusts positions and font only when the display scale is not 1. Example: at scale 1.25,
        /// bmpIcon moves to slideImage.Right × 1.25, truncated to an int, and a 12pt notice font
        /// becomes 9.6pt to offset the system scaling.
        /// </summary>
        private void ApplyDpiLayout()
        {
            double dpi = RegHelper.getDpi();
            if (dpi != Convert.ToDouble(1))
            {
                bmpIcon.Left = (int)((double)slideImage.Right * dpi);
                bmpIconBQ.Left = plusTtText.Left + (int)((double)plusTtText.Width * dpi);
                noticeInformation.Font = new Font("微软雅黑", noticeInformation.Font.Size / (float)dpi);
                // Btn_TestTools is right-aligned against a fixed width of 919, leaving room for
                // Btn_SetMain and pic_TestTools.
                Btn_TestTools.Left = 919 - Btn_SetMain.Width - pic_TestTools.Width;
                Btn_SetMain.Left = pic_TestTools.Width;
            }
        }

        /// <summary>
        /// Creates the "need help" link in ResultPanel on the same row as statusLabel, directly to
        /// its right, and opens FAQ_Url on click.
        /// </summary>
        private void InitializeHelpLink()
        {
            linkLabelNeedHelp.Name = "linkLabelNeedHelp";
            linkLabelNeedHelp.LinkColor = Color.FromArgb(102, 102, 102);
            linkLabelNeedHelp.Font = new Font("微软雅黑", 11f, FontStyle.Bold);
            linkLabelNeedHelp.ActiveLinkColor = Color.Orange;
            ResultPanel.Controls.Add(linkLabelNeedHelp);
            linkLabelNeedHelp.TextAlign = ContentAlignment.MiddleLeft;
            linkLabelNeedHelp.Text = DetectionTool2.Properties.Resources.NeedHelp;
            linkLabelNeedHelp.AutoSize = true;
            linkLabelNeedHelp.Location = new Point(statusLabel.Location.X + statusLabel.Width, statusLabel.Location.Y);
            linkLabelNeedHelp.Click += OnHelpLinkClick;
        }

        private void InitializeUpdateAndTipLinks()
        {
            linkLabelUpdateIe.Name = "linkLabelUpdateIe";
            linkLabelUpdateIe.LinkColor = Color.Silver;
            linkLabelUpdateIe.ActiveLinkColor = Color.Orange;
            ResultPanel.Controls.Add(linkLabelUpdateIe);
            linkLabelUpdateIe.TextAlign = ContentAlignment.MiddleLeft;
            linkLabelUpdateIe.Text = DetectionTool2.Properties.Resources.UpdateIE;
            linkLabelUpdateIe.AutoSize = true;
            // The text and AutoSize are set before this line, so Width is already the label's real
            // width and its right edge ends at helpLink's X, 5 pixels lower. The link starts
            // hidden.
            linkLabelUpdateIe.Location = new Point(helpLink.Location.X - linkLabelUpdateIe.Width, helpLink.Location.Y + 5);
            linkLabelUpdateIe.Visible = false;
            linkLabelUpdateIe.Click += OnDownloadLinkClick;
            // driverWarningLabel is only configured here; StartIEDownload adds it to ResultPanel
            // when a download actually starts.
            driverWarningLabel.Name = "lab_DownloadTips";
            driverWarningLabel.ForeColor = Color.FromArgb(102, 102, 102);
            driverWarningLabel.TextAlign = ContentAlignment.MiddleLeft;
            driverWarningLabel.Text = DetectionTool2.Properties.Resources.downloadTips;
            driverWarningLabel.AutoSize = true;
            driverWarningLabel.Location = new Point(Width / 2 - 75, linkLabelUpdateIe.Location.Y);
        }

        /// <summary>
        /// IsScanning is set before any check, so it stays true even when the OS check returns
        /// early.
        /// </summary>
        private void OnDownloadLinkClick(object a, EventArgs b)
        {
            IsScanning = true;
            string installerName = "";
            string left = "";
            left = Environment.OSVersion.Version.Major.ToString();
            // Windows major version 5 gets an information message and no download.
            if (left == "" || left == "5")
            {
                MessageBoxEx.Show(this, DetectionTool2.Properties.Resources.ieVersioninfo1, "", MessageBoxButtons.OK, new object[]
                {
                    EpShield.UIService.MessageUtil.Buttons.确定
                });
                return;
            }
            // When WMI fails, or reports a value that does not begin with "32" or "64",
            // nothing is downloaded.
            string osArchitecture = GetOsArchitecture();
            if (osArchitecture.StartsWith("32"))
            {
                // The installer name is the file name of the configured URL with ".exe" removed,
                // e.g. ".../setup.exe" becomes "setup"; Replace removes every ".exe" occurrence,
                // not only a trailing one.
                installerName = Path.GetFileName(DetectionContext.Instance.Download_UrlIEx86).Replace(".exe", "");
                StartIEDownload(installerName);
                return;
            }
            if (osArchitecture.StartsWith("64"))
            {
                installerName = Path.GetFileName(DetectionContext.Instance.Download_UrlIEx64).Replace(".exe", "");
                StartIEDownload(installerName);
            }
        }

        /// <summary>
        /// If the installer file is absent, shows the download warning, marks the check as done and
        /// runs worker.Run on a new thread; otherwise starts the existing file. Any exception is
        /// logged and not rethrown.
        /// </summary>
        private void StartIEDownload(string ieInstaller)
        {
            DownloadWorker worker = new DownloadWorker();
            worker.owner = this;
            worker.IEname = ieInstaller;
            try
            {
                string downloadDir = Path.Combine(Application.StartupPath, "_Download");
                if (!File.Exists(downloadDir + worker.IEname))
                {
                    ResultPanel.Controls.Add(driverWarningLabel);
                    IsCheckDone = true;
                    (WorkerThread = new Thread(worker.Run)).IsBackground = true;
                    WorkerThread.Start();
                }
                else
                {
                    Process.Start(downloadDir + worker.IEname);
                }
            }
            catch (Exception value)
            {
                logger.Error("点击修复IE9浏览器出错：" + value);
            }
        }

        /// <summary>
        /// Polls File.Exists with no pause or timeout, blocking the calling thread until the file
        /// appears, and then starts it.
        /// </summary>
        private void WaitForFileAndOpen(long obj, string IEname)
        {
            string downloadDir = Path.Combine(Application.StartupPath, "_Download");
            while (!File.Exists(downloadDir + IEname))
            {
            }
            Process.Start(downloadDir + IEname);
        }

        private void OnHelpLinkClick(object a, EventArgs b)
        {
            Common.StartIE(DetectionContext.Instance.FAQ_Url);
        }

        /// <summary>
        /// Queries Win32_OperatingSystem on the local machine over WMI and returns its
        /// OSArchitecture text, e.g. "64-bit". If several objects come back, the last one wins. No
        /// results or any exception give an empty string.
        /// </summary>
        private string GetOsArchitecture()
        {
            try
            {
                string result = string.Empty;
                ConnectionOptions options = new ConnectionOptions();
                ManagementScope scope = new ManagementScope("\\\\localhost", options);
                ObjectQuery query = new ObjectQuery("select * from win32_OperatingSystem");
                ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(scope, query);
                foreach (ManagementBaseObject managementBaseObject in managementObjectSearcher.Get())
                {
                    result = ((ManagementObject)managementBaseObject)["OSArchitecture"].ToString();
                }
                return result;
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// The group visibility for CurrentMode is applied before the launch attempt, so it takes
        /// effect even if the launch fails. DetectionToolkit.exe starts only when it exists in the
        /// startup folder and no process with that name is running. Errors are logged.
        /// </summary>
        private void LaunchIfNotRunning(string position = "")
        {
            ApplyGroupVisibility(CurrentMode);
            try
            {
                string toolPath = Path.Combine(Application.StartupPath, "DetectionToolkit.exe");
                Process[] processesByName = Process.GetProcessesByName("DetectionToolkit");
                if (File.Exists(toolPath) && processesByName.Length == 0)
                {
                    Process.Start(toolPath);
                }
            }
            catch (Exception arg)
            {
                logger.Error("DetectionToolkit start fail. the exception as follows.", arg);
            }
        }

        /// <summary>
        /// Only CheckOrFixUserControls in OptionsPanel that are manual checks and already show a
        /// repair button get that button enabled; other controls are left unchanged.
        /// </summary>
        private void EnableManualRepairButtons(object a)
        {
            foreach (Control control in OptionsPanel.Controls)
            {
                if (control is CheckOrFixUserControls && ((CheckOrFixUserControls)control).ismanualcheck && ((CheckOrFixUserControls)control).GetRepairVisible())
                {
                    ((CheckOrFixUserControls)control).SetRepairEnable(true);
                }
            }
        }

        /// <summary>
        /// With no FAQ data, lab_QA is hidden and dicFaqPrint is left empty without starting the
        /// timer. Otherwise every entry is stored as [display title, type].
        /// </summary>
        private void LoadFaqTips()
        {
            try
            {
                typFAQ = FaqOperate.getfaqinfo();
                if (typFAQ == null)
                {
                    lab_QA.Visible = false;
                }
                dicFaqPrint = new Dictionary<int, List<string>>();
                if (typFAQ == null)
                {
                    return;
                }
                for (int i = 0; i < typFAQ.faqhelp.Count; i++)
                {
                    string title = typFAQ.faqhelp[i].faqtitle;
                    // Long titles are cut to FaqPrintTxtLength and given "...": with a limit of
                    // 20, a 25-character title shows its first 20 characters plus "...".
                    // UpdateFaqTooltip later shows the full title.
                    if (typFAQ.faqhelp[i].faqtitle.Length > FaqPrintTxtLength)
                    {
                        title = title.Substring(0, FaqPrintTxtLength) + "...";
                    }
                    dicFaqPrint.Add(i, new List<string>(2)
                    {
                        title,
                        typFAQ.faqhelp[i].faqtype
                    });
                }
                // An empty faqhelp list makes this lookup throw KeyNotFoundException, which the
                // catch handles by hiding lab_QA. A type of "1" marks a new tip with a prefix and
                // orange-red text.
                List<string> firstTip = dicFaqPrint[0];
                if (firstTip[1] == "1")
                {
                    lab_print.Text = "【新】" + firstTip[0];
                    lab_print.ForeColor = Color.OrangeRed;
                }
                else
                {
                    lab_print.Text = firstTip[0];
                    lab_print.ForeColor = SystemColors.Highlight;
                }
                // The tip rotates every 4 seconds. RotateFaqTip is subscribed before
                // UpdateFaqTooltip, so each tick advances indexprint first and the tooltip then
                // describes the newly shown tip.
                printTimer.Interval = 4000;
                printTimer.Start();
                printTimer.Tick += RotateFaqTip;
                printTimer.Tick += UpdateFaqTooltip;
            }
            catch (Exception arg)
            {
                lab_QA.Visible = false;
                logger.Error("DateOperateForfaq Exception", arg);
            }
        }

        /// <summary>
        /// A tooltip is set only when the title was truncated; passing null removes any earlier
        /// tooltip.
        /// </summary>
        private void UpdateFaqTooltip(object a, EventArgs b)
        {
            string title = typFAQ.faqhelp[indexprint].faqtitle;
            toolTip.SetToolTip(lab_print, (title.Length > FaqPrintTxtLength) ? title : null);
        }

        private void RotateFaqTip(object sender, EventArgs e1)
        {
            // The index wraps around by modulo: with 3 tips, index 2 goes back to 0.
            indexprint = (indexprint + 1) % dicFaqPrint.Count;
            List<string> tip = dicFaqPrint[indexprint];
            if (tip[1] == "1")
            {
                lab_print.Text = "【新】" + tip[0];
                lab_print.ForeColor = Color.OrangeRed;
            }
            else
            {
                lab_print.Text = tip[0];
                lab_print.ForeColor = SystemColors.Highlight;
            }
        }

        /// <summary>
        /// Opens the tip currently on screen, because indexprint is the same index RotateFaqTip
        /// last displayed.
        /// </summary>
        private void OpenCurrentFaq(object a, EventArgs b)
        {
            Common.StartIE(typFAQ.faqhelp[indexprint].faqurl);
        }

        /// <summary>
        /// OpenFaqHome and OpenFaqHomeAlt open the same FAQ_Url.
        /// </summary>
        private void OpenFaqHome(object a, EventArgs b)
        {
            Common.StartIE(DetectionContext.Instance.FAQ_Url);
        }

        private void OpenFaqHomeAlt(object a, EventArgs b)
        {
            Common.StartIE(DetectionContext.Instance.FAQ_Url);
        }

        private void ShowBqFaq()
        {
            ucMemberHomePage.DisplayBqFAQ();
        }

        /// <summary>
        /// Switches to quick mode before rerunning the form-shown logic, so that run uses the quick
        /// path.
        /// </summary>
        private void OnRecheckClick(object a, EventArgs b)
        {
            IsQuickMode = true;
            OnMainFormShown(a, b);
        }

        /// <summary>
        /// Sets the certification mode and tries to launch the toolkit, then checks network access;
        /// without a connection it shows a message and returns with IsCheckDone still false.
        /// </summary>
        private void OnUpdateCheckClick(object a, EventArgs b)
        {
            CurrentMode = "DigitalCertification_Enter_DetectionTool2_Page";
            LaunchIfNotRunning("DigitalCertification_Enter_DetectionTool2_Page");
            IsCheckDone = false;
            isLimited = true;
            if (!UpdateThread.IsNetConnect())
            {
                MessageBoxEx.Show(this, DetectionTool2.Properties.Resources.OpenWorldWide2, "", MessageBoxButtons.OK, new object[]
                {
                    EpShield.UIService.MessageUtil.Buttons.确定
                });
                return;
            }
            // CAExistForm2 runs as a modal dialog but stays invisible: opacity 0, no border or
            // taskbar entry, and placed far off-screen. OK continues into RunProgressPhase; any
            // other result marks the check as done.
            if (new CAExistForm2
            {
                StartPosition = FormStartPosition.CenterParent,
                Opacity = 0.0,
                FormBorderStyle = FormBorderStyle.None,
                Location = new Point(-22000, -22000),
                ShowInTaskbar = false,
                Visible = false
            }.ShowDialog() == DialogResult.OK)
            {
                RunProgressPhase();
                isLimited = true;
                return;
            }
            IsCheckDone = true;
        }
    }
}
