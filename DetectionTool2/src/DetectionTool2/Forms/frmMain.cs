/*
 * Runs the main window's check flow. When the form is shown it picks a check mode, possibly asking
 * the user through a CAMode dialog, then starts a background worker. The worker launches a helper
 * process through IPCHelper and drains messages from the shared ChannelQueue.qMsg queue. Each
 * consumed message goes to ShowCheckResult on the UI thread via UiContext.Post, and collected
 * results are later evaluated to show a passed or failed view. RegisterIpcServer and
 * GetIpcClientQueue set up the two ends of the IPC channel, named after PRODUCT_NAME_EN.
 * CurrentMode, IsQuickMode and SessionKey choose the helper's arguments and which option groups
 * stay visible.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading;
using System.Windows.Forms;
using DetectionTool2.Bizlogic;
using DetectionTool2.UiLibrary;
using log4net;
using log4net.Config;
using Microsoft.Win32;
using MessageObject;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MessageObject.Helpers;
using MessageObject.Bizlogic;
using System.Globalization;
using System.Runtime.Remoting;
using EnvironmentCheck;

namespace DetectionTool2.Forms
{
	public partial class frmMain : BaseForm
	{
		/// <summary>
		/// Shows or hides the controls in OptionsPanel by their GroupName, with one rule set per
		/// style string. The first style that matches handles every control and returns. Only
		/// CheckOrFixUserControls and TitleUserControl children are touched, so other controls keep
		/// their visibility. The default branch covers the empty default argument and any unmatched
		/// style.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ApplyGroupVisibility(string strWinStyle = "")
		{
			// In the first style, item controls stay visible only for three groups, while title
			// controls are hidden for a different list of four groups and shown otherwise.
			if (strWinStyle == ResourceStrings.StringLookup.UDFpzHcC5w(17178))
			{
				foreach (Control control in OptionsPanel.Controls)
				{
					if (control is CheckOrFixUserControls)
					{
						if (((CheckOrFixUserControls)control).GroupName != ResourceStrings.StringLookup.UDFpzHcC5w(17190) && ((CheckOrFixUserControls)control).GroupName != ResourceStrings.StringLookup.UDFpzHcC5w(17208) && ((CheckOrFixUserControls)control).GroupName != ResourceStrings.StringLookup.UDFpzHcC5w(17014))
						{
							((CheckOrFixUserControls)control).Visible = false;
						}
						else
						{
							((CheckOrFixUserControls)control).Visible = true;
						}
					}
					else if (control is TitleUserControl)
					{
						if (((TitleUserControl)control).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17222) || ((TitleUserControl)control).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17244) || ((TitleUserControl)control).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17258) || ((TitleUserControl)control).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(16932))
						{
							((TitleUserControl)control).Visible = false;
						}
						else
						{
							((TitleUserControl)control).Visible = true;
						}
					}
				}
				// Returning here keeps the default rules at the end from overriding this style.
				return;
			}
			// The second style only hides two groups. Controls outside them keep whatever
			// visibility an earlier call left, so the result depends on the style applied before.
			if (strWinStyle == ResourceStrings.StringLookup.UDFpzHcC5w(17272))
			{
				foreach (Control control2 in OptionsPanel.Controls)
				{
					if (control2 is CheckOrFixUserControls)
					{
						if (((CheckOrFixUserControls)control2).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17190) || ((CheckOrFixUserControls)control2).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17222))
						{
							((CheckOrFixUserControls)control2).Visible = false;
						}
					}
					else if (control2 is TitleUserControl && (((TitleUserControl)control2).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17190) || ((TitleUserControl)control2).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17222)))
					{
						((TitleUserControl)control2).Visible = false;
					}
				}
				return;
			}
			// The third style hides one group. For titles it also re-shows every other group,
			// while item controls outside that group are left as they were.
			if (strWinStyle == ResourceStrings.StringLookup.UDFpzHcC5w(17292))
			{
				foreach (Control control3 in OptionsPanel.Controls)
				{
					if (control3 is CheckOrFixUserControls)
					{
						if (((CheckOrFixUserControls)control3).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17190))
						{
							((CheckOrFixUserControls)control3).Visible = false;
						}
					}
					else if (control3 is TitleUserControl)
					{
						if (((TitleUserControl)control3).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17190))
						{
							((TitleUserControl)control3).Visible = false;
						}
						else
						{
							((TitleUserControl)control3).Visible = true;
						}
					}
				}
				return;
			}
			// The fourth style hides two groups and, for titles only, re-shows every other group.
			if (strWinStyle == ResourceStrings.StringLookup.UDFpzHcC5w(17310))
			{
				foreach (Control control4 in OptionsPanel.Controls)
				{
					if (control4 is CheckOrFixUserControls)
					{
						if (((CheckOrFixUserControls)control4).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17190) || ((CheckOrFixUserControls)control4).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17244))
						{
							((CheckOrFixUserControls)control4).Visible = false;
						}
					}
					else if (control4 is TitleUserControl)
					{
						if (((TitleUserControl)control4).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17190) || ((TitleUserControl)control4).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17244))
						{
							((TitleUserControl)control4).Visible = false;
						}
						else
						{
							((TitleUserControl)control4).Visible = true;
						}
					}
				}
				return;
			}
			// In the default rules these checks run one after another rather than as else-if.
			// Controls in none of the named groups keep their current visibility.
			foreach (Control control5 in OptionsPanel.Controls)
			{
				if (control5 is CheckOrFixUserControls)
				{
					if (((CheckOrFixUserControls)control5).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17244))
					{
						// Quick mode hides this group, and the full mode shows it.
						if (IsQuickMode)
						{
							((CheckOrFixUserControls)control5).Visible = false;
						}
						else
						{
							((CheckOrFixUserControls)control5).Visible = true;
						}
					}
					if (((CheckOrFixUserControls)control5).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17190) || ((CheckOrFixUserControls)control5).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17222))
					{
						((CheckOrFixUserControls)control5).Visible = false;
					}
					if (((CheckOrFixUserControls)control5).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17258))
					{
						((CheckOrFixUserControls)control5).Visible = true;
					}
				}
				else if (control5 is TitleUserControl)
				{
					if (((TitleUserControl)control5).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17244))
					{
						if (IsQuickMode)
						{
							((TitleUserControl)control5).Visible = false;
						}
						else
						{
							((TitleUserControl)control5).Visible = true;
						}
					}
					if (((TitleUserControl)control5).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17190) || ((TitleUserControl)control5).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17222))
					{
						((TitleUserControl)control5).Visible = false;
					}
					if (((TitleUserControl)control5).GroupName == ResourceStrings.StringLookup.UDFpzHcC5w(17258))
					{
						((TitleUserControl)control5).Visible = true;
					}
				}
			}
		}

		/// <summary>
		/// Sets the failed and scanning flags and shows the failed view. It then asks a yes/no
		/// question with OK/Cancel button labels and lays out the panels as EvaluateCheckResults
		/// does. The answer from MessageBoxEx.Show is not read, so the layout runs whichever button
		/// is pressed.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ConfirmAndReset()
		{
			HasFailedCheck = true;
			IsScanning = true;
			// HasFailedCheck was set just above, so ShowFailedState is the branch taken.
			if (HasFailedCheck)
			{
				ShowFailedState();
			}
			else
			{
				ShowPassedState(0);
			}
			MessageBoxEx.Show(this, ResourceTable.ResourceStrings.NU0odTjH9e(), ResourceTable.ResourceStrings.BvwyzNfJc5(), MessageBoxButtons.YesNo, (object)new object[] { ResourceTable.ResourceStrings.确定, ResourceTable.ResourceStrings.取消 });
			// ResultPanel takes the full panel area at the origin and gets focus, while MainPanel
			// returns to its saved size and location.
			ResultPanel.Location = new Point(0, 0);
			ResultPanel.Size = FullPanelSize;
			ResultPanel.Focus();
			MainPanel.Size = MainPanelSize;
			MainPanel.Location = MainPanelLocation;
		}

		/// <summary>
		/// Recomputes HasFailedCheck from ResultMessages. An entry fails the run only if IsTrue()
		/// is false and its key is not one of five excluded keys. For example, if the only false
		/// entry has an excluded key, the passed view is shown. On a pass, a non-empty
		/// BZTRenewCertUrl leads to OfferCertRenewal.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EvaluateCheckResults()
		{
			// Resetting first stops a failure from an earlier run carrying over.
			HasFailedCheck = false;
			foreach (KeyValuePair<string, IpcMsg> item in ResultMessages)
			{
				if (!item.Value.IsTrue() && !item.Key.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(17142)) && !item.Key.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(17342)) && !item.Key.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(17364)) && !item.Key.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(17408)) && !item.Key.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(17450)))
				{
					// One failing non-excluded entry is enough, and later entries cannot clear the
					// flag.
					HasFailedCheck = true;
				}
			}
			if (HasFailedCheck)
			{
				ShowFailedState();
			}
			else
			{
				ShowPassedState(0);
				if (!string.IsNullOrEmpty(DetectionContext.Instance.BZTRenewCertUrl))
				{
					OfferCertRenewal();
				}
			}
			ResultPanel.Location = new Point(0, 0);
			ResultPanel.Size = FullPanelSize;
			ResultPanel.Focus();
			MainPanel.Size = MainPanelSize;
			MainPanel.Location = MainPanelLocation;
		}

		/// <summary>
		/// Starts the helper process with a looked-up prefix plus SessionKey. It then polls
		/// ChannelQueue.qMsg without pausing between passes, unlike RunIpcCheckWorker, and posts
		/// each dequeued message to ShowCheckResult.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RunIpcListenLoop()
		{
			ProcessRetryCount = 0;
			Process ipcProcess = null;
			// CallIPCServer fills ipcProcess by ref, so the started process is available to the
			// HasExited checks below.
			IPCHelper.CallIPCServer(ref ipcProcess, ResourceStrings.StringLookup.UDFpzHcC5w(17490) + SessionKey);
			bool listening = true;
			int listenCount = 0;
			while (listening)
			{
				// The queue is read fresh on every pass, and the null check covers the time before
				// the shared static queue exists.
				Queue<KeyValuePair<string, IpcMsg>> qMsg = ChannelQueue.qMsg;
				if (qMsg != null && qMsg.Count > 0)
				{
					CurrentIpcMessage = qMsg.Dequeue();
					if (CurrentIpcMessage.Key.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(3308)) && CurrentIpcMessage.Value.IsTrue())
					{
						// A true completion message breaks out at once, so here it is not posted,
						// unlike in the drain loop below.
						break;
					}
					UiContext.Post(ShowCheckResult, CurrentIpcMessage);
				}
				// After the helper exits, what is still queued is drained and posted. A true
				// completion message clears listening and ends the drain.
				if (ipcProcess.HasExited)
				{
					while (qMsg != null && listening && qMsg.Count > 0)
					{
						if (qMsg.Count > 0)
						{
							CurrentIpcMessage = qMsg.Dequeue();
							if (CurrentIpcMessage.Key.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(3308)) && CurrentIpcMessage.Value.IsTrue())
							{
								listening = false;
							}
							UiContext.Post(ShowCheckResult, CurrentIpcMessage);
						}
					}
					// Raising listenCount above MAXLISTEN makes the code after the loop skip
					// WaitForExit.
					listenCount = MAXLISTEN + 1;
					break;
				}
			}
			// listenCount changes only on the exit path, so after a completion message it is still
			// 0.
			if (listenCount < MAXLISTEN)
			{
				ipcProcess.WaitForExit();
			}
			else if (ipcProcess != null && !ipcProcess.HasExited)
			{
				// A helper that is still running is killed. A status text is then shown, and a
				// synthetic true result is posted under its own key.
				ipcProcess.Kill();
				SetSkinLabel4Info(Common.GetResourceString(ResourceStrings.StringLookup.UDFpzHcC5w(7132)));
				UiContext.Post(ShowCheckResult, new KeyValuePair<string, bool>(ResourceStrings.StringLookup.UDFpzHcC5w(3330), true));
			}
			// Manual repair buttons are re-enabled on the UI thread, while OnCheckFinished runs on
			// this thread.
			UiContext.Post(EnableManualRepairButtons, null);
			OnCheckFinished();
			IsScanning = true;
		}

		/// <summary>
		/// Exposes ChannelQueue as a remoting singleton on an IPC server channel whose port name is
		/// PRODUCT_NAME_EN. Access is limited to the current Windows user's name through
		/// authorizedGroup. An empty product name throws DeException before any channel is
		/// registered. Registering the same channel twice in one process makes ChannelServices
		/// throw, so call it once per process.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static void RegisterIpcServer()
		{
			string pRODUCT_NAME_EN = DetectionContext.Instance.PRODUCT_NAME_EN;
			if (pRODUCT_NAME_EN == "")
			{
				throw new DeException(ResourceStrings.StringLookup.UDFpzHcC5w(13382), ResourceTable.ResourceStrings.i6XogI75Mp());
			}
			Dictionary<string, object> channelProperties = new Dictionary<string, object>();
			channelProperties["portName"] = pRODUCT_NAME_EN;
			using (WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent())
			{
				// The identity is disposed straight away, and only its name string stays in the
				// properties.
				channelProperties["authorizedGroup"] = currentIdentity.Name;
			}
			// ensureSecurity false registers the channel without remoting's own encryption and
			// signing.
			ChannelServices.RegisterChannel(new IpcServerChannel(channelProperties, null), ensureSecurity: false);
			RemotingConfiguration.RegisterWellKnownServiceType(typeof(ChannelQueue), ResourceStrings.StringLookup.UDFpzHcC5w(17536), WellKnownObjectMode.Singleton);
		}

		/// <summary>
		/// Registers a client IPC channel and returns a proxy to ChannelQueue. The URL wraps
		/// PRODUCT_NAME_EN in two looked-up strings so it matches the server's port name.
		/// Activator.GetObject does not connect, so failures appear on the first call through the
		/// proxy.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static ChannelQueue GetIpcClientQueue()
		{
			ChannelServices.RegisterChannel(new IpcClientChannel(), ensureSecurity: false);
			return (ChannelQueue)Activator.GetObject(typeof(ChannelQueue), ResourceStrings.StringLookup.UDFpzHcC5w(17570) + DetectionContext.Instance.PRODUCT_NAME_EN + ResourceStrings.StringLookup.UDFpzHcC5w(17586));
		}

		/// <summary>
		/// Picks the check mode and starts it when the form appears. A non-null sender or the
		/// show-page argument leads through mode selection; otherwise ShouldRunCheck is set and
		/// RunProgressPhase starts directly. IsCheckDone stays false while this runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void OnMainFormShown(object sender, EventArgs e)
		{
			// LaunchIfNotRunning gets an empty style in quick mode and the full-mode style
			// otherwise.
			if (IsQuickMode)
			{
				LaunchIfNotRunning(string.Empty);
			}
			else
			{
				LaunchIfNotRunning(ResourceStrings.StringLookup.UDFpzHcC5w(17272));
			}
			// RunArgs is searched by substring, so any argument containing the flag text also
			// matches.
			bool showpage = RunArgs.IndexOf(ResourceStrings.StringLookup.UDFpzHcC5w(16812)) > -1;
			if (RunArgs.IndexOf(ResourceStrings.StringLookup.UDFpzHcC5w(17622)) > -1)
			{
				CurrentMode = ResourceStrings.StringLookup.UDFpzHcC5w(17292);
			}
			IsCheckDone = false;
			// The non-short-circuit | evaluates both sides, which for bools gives the same result
			// as ||.
			if ((sender != null) | showpage)
			{
				// Without a server URL, the mode choice is skipped and the local check is
				// scheduled.
				if (DetectionContext.Instance.MP_ServerURL != "")
				{
					string currentMode = CurrentMode;
					if (currentMode == ResourceStrings.StringLookup.UDFpzHcC5w(17178))
					{
						// Update mode returns early, so IsCheckDone is not set true on this path.
						OnUpdateCheckClick(null, null);
						return;
					}
					if (currentMode == ResourceStrings.StringLookup.UDFpzHcC5w(17272))
					{
						ScheduleCheck();
					}
					else
					{
						CAMode cAMode = new CAMode();
						cAMode.StartPosition = FormStartPosition.CenterParent;
						// Cancel ends the flow and No switches to update mode. Any other result
						// schedules the check mode.
						DialogResult dialogResult2 = cAMode.ShowDialog();
						if (dialogResult2 == DialogResult.Cancel)
						{
							IsCheckDone = true;
							return;
						}
						if (dialogResult2 == DialogResult.No)
						{
							StatusLabel.Text = ResourceStrings.StringLookup.UDFpzHcC5w(7954);
							ShowStatusLine();
							CurrentMode = ResourceStrings.StringLookup.UDFpzHcC5w(17178);
							OnUpdateCheckClick(null, null);
							return;
						}
						StatusLabel.Text = ResourceStrings.StringLookup.UDFpzHcC5w(15112);
						ShowStatusLine();
						CurrentMode = ResourceStrings.StringLookup.UDFpzHcC5w(17272);
						ScheduleCheck();
					}
				}
				else
				{
					CurrentMode = ResourceStrings.StringLookup.UDFpzHcC5w(17272);
					ScheduleCheck();
				}
			}
			else
			{
				ShouldRunCheck = true;
			}
			// ScheduleCheck paths also reach this point, so ShouldRunCheck decides whether the
			// progress phase starts there as well.
			if (ShouldRunCheck)
			{
				RunProgressPhase();
			}
			IsCheckDone = true;
		}

		/// <summary>
		/// ClearLastResults runs on a background thread, but Join blocks until it finishes, so old
		/// results are gone before the progress panel is laid out. The bar runs from 0 to 1000, and
		/// ProgressBarWidth is the container width less 24, e.g. 424 for a width of 448.
		/// StartBackgroundCheck returns once its thread starts, and ResetCheckView then runs while
		/// the check proceeds.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RunProgressPhase()
		{
			Thread thread = new Thread(ClearLastResults);
			thread.IsBackground = true;
			thread.Start();
			thread.Join();
			StatusPanel.Size = new Size(0, 0);
			StatusPanel.Location = MainPanelLocation;
			ProgressPanel.Location = ProgressPanelLocation;
			ProgressBar.Maximum = 1000;
			ProgressBar.Minimum = 0;
			ProgressBarWidth = ProgressContainer.Size.Width - 24;
			ProgressBar.Focus();
			RegHelper.SaveRecTime();
			StartBackgroundCheck(null);
			ResetCheckView();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void HandleStateChanged(object sender, bool NeedRedirect)
		{
		}

		/// <summary>
		/// Returns false as soon as any running process name contains the looked-up text, and true
		/// if none does. The match is a case-sensitive substring test on a fresh process snapshot.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsBlockingProcessAbsent()
		{
			Process[] processes = Process.GetProcesses();
			foreach (Process process in processes)
			{
				if (process.ProcessName.Contains(ResourceStrings.StringLookup.UDFpzHcC5w(14450)))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Clears IsScanning and passes a fixed state string to the worker. RunIpcCheckWorker
		/// compares its state to a looked-up string to decide whether OnCheckFinished runs.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartBackgroundCheck(object state)
		{
			IsScanning = false;
			StartWorkerThread(ResourceStrings.StringLookup.UDFpzHcC5w(17658));
		}

		/// <summary>
		/// Runs CheckWorker.Run, bound to this form and the given state, on a new background
		/// thread. Closing the app does not wait for that thread. A second call replaces the
		/// WorkerThread reference without stopping the earlier thread.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void StartWorkerThread(object state)
		{
			CheckWorker worker = new CheckWorker();
			worker.owner = this;
			worker.state = state;
			WorkerThread = new Thread(worker.Run);
			WorkerThread.IsBackground = true;
			WorkerThread.Start();
		}

		/// <summary>
		/// Sets this thread's UI culture from an app setting, then starts the helper with arguments
		/// chosen by CurrentMode and polls ChannelQueue.qMsg every 100 ms. A message is consumed
		/// only when its msgHead matches the expected header. All results are gathered by key for
		/// EnvironmentReporter.QueueReport.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RunIpcCheckWorker(object state)
		{
			Process ipcProcess = null;
			// CultureInfo throws if the setting is missing or not a valid culture name, which
			// stops the worker before the helper starts.
			Thread.CurrentThread.CurrentUICulture = new CultureInfo(ConfigurationManager.AppSettings[ResourceStrings.StringLookup.UDFpzHcC5w(2496)]);
			SetSkinLabel4Info(Common.GetResourceString(ResourceStrings.StringLookup.UDFpzHcC5w(7156)));
			bool listening = true;
			int listenCount = 0;
			ProcessRetryCount = 0;
			Dictionary<string, IpcMsg> iMsg = new Dictionary<string, IpcMsg>();
			SetSkinLabel4Info(Common.GetResourceString(ResourceStrings.StringLookup.UDFpzHcC5w(7190)));
			// Modes are tested with Contains in this order, so the first branch wins when
			// CurrentMode contains both texts.
			if (CurrentMode.Contains(ResourceStrings.StringLookup.UDFpzHcC5w(17178)))
			{
				IPCHelper.CallIPCServer(ref ipcProcess, ResourceStrings.StringLookup.UDFpzHcC5w(17672));
			}
			else if (CurrentMode.Contains(ResourceStrings.StringLookup.UDFpzHcC5w(17292)))
			{
				// Here the suffix depends on whether CurrentMode equals one exact mode, while the
				// default branch takes its suffix from IsQuickMode.
				IPCHelper.CallIPCServer(ref ipcProcess, ResourceStrings.StringLookup.UDFpzHcC5w(17712) + SessionKey + ((!(CurrentMode == ResourceStrings.StringLookup.UDFpzHcC5w(17310))) ? ResourceStrings.StringLookup.UDFpzHcC5w(17756) : ResourceStrings.StringLookup.UDFpzHcC5w(17764)));
			}
			else
			{
				IPCHelper.CallIPCServer(ref ipcProcess, ResourceStrings.StringLookup.UDFpzHcC5w(17490) + SessionKey + (IsQuickMode ? ResourceStrings.StringLookup.UDFpzHcC5w(17764) : ResourceStrings.StringLookup.UDFpzHcC5w(17756)));
			}
			while (listening)
			{
				Queue<KeyValuePair<string, IpcMsg>> qMsg = ChannelQueue.qMsg;
				if (qMsg != null && qMsg.Count > 0)
				{
					// Peek leaves a message with another header at the head of the queue, and the
					// loop sleeps and looks at it again.
					CurrentIpcMessage = qMsg.Peek();
					if (CurrentIpcMessage.Value.msgHead.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(17772)))
					{
						qMsg.Dequeue();
					}
					else
					{
						Thread.Sleep(100);
						continue;
					}
					UiContext.Post(ShowCheckResult, CurrentIpcMessage);
					if (CurrentIpcMessage.Key.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(3308)) && CurrentIpcMessage.Value.IsTrue())
					{
						listening = false;
					}
					// Add throws on a repeated key, while the drain loop below overwrites through
					// the indexer.
					iMsg.Add(CurrentIpcMessage.Key, CurrentIpcMessage.Value);
				}
				if (ipcProcess.HasExited)
				{
					while (qMsg != null && listening && qMsg.Count > 0)
					{
						if (qMsg.Count > 0)
						{
							CurrentIpcMessage = qMsg.Peek();
							if (CurrentIpcMessage.Value.msgHead.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(17772)))
							{
								qMsg.Dequeue();
							}
							else
							{
								Thread.Sleep(100);
								continue;
							}
							UiContext.Post(ShowCheckResult, CurrentIpcMessage);
							if (CurrentIpcMessage.Key.Equals(ResourceStrings.StringLookup.UDFpzHcC5w(3308)) && CurrentIpcMessage.Value.IsTrue())
							{
								listening = false;
							}
							iMsg[CurrentIpcMessage.Key] = CurrentIpcMessage.Value;
						}
						Thread.Sleep(100);
					}
					listenCount = MAXLISTEN + 1;
					break;
				}
				Thread.Sleep(100);
			}
			// The report is queued before the wait or kill below, so it holds only what arrived
			// while listening.
			EnvironmentReporter.QueueReport(iMsg);
			if (listenCount < MAXLISTEN)
			{
				ipcProcess.WaitForExit();
			}
			else if (ipcProcess != null && !ipcProcess.HasExited)
			{
				ipcProcess.Kill();
				SetSkinLabel4Info(Common.GetResourceString(ResourceStrings.StringLookup.UDFpzHcC5w(7132)));
				UiContext.Post(ShowCheckResult, new KeyValuePair<string, bool>(ResourceStrings.StringLookup.UDFpzHcC5w(3330), true));
			}
			UiContext.Post(EnableManualRepairButtons, null);
			// OnCheckFinished runs only when the worker's state matches the looked-up string.
			if (state.ToString().Equals(ResourceStrings.StringLookup.UDFpzHcC5w(17786)))
			{
				OnCheckFinished();
			}
			IsCheckDone = true;
			IsScanning = true;
		}

		/// <summary>
		/// Calls a non-public instance method of this form by name through reflection, with
		/// parameter as the argument array. An unknown name makes GetMethod return null, so the
		/// Invoke call throws NullReferenceException. Overloads with that name make GetMethod throw
		/// AmbiguousMatchException. Exceptions from the target arrive wrapped in
		/// TargetInvocationException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InvokePrivateMethod(string funName, object[] parameter)
		{
			GetType().GetMethod(funName, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(this, parameter);
		}
	}
}
