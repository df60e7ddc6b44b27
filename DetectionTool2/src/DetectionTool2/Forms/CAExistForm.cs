// The checker's "insert your USB key" dialog (DetectionTool2.Forms.CAExistForm), missing from the
// parts: written from frmMain and from its QR twin CAExistForm2. It asks IPCCheckServer's
// CheckExistCA (011's DoJob) for the key's device number and closes with OK when a key answers,
// Cancel when none does or the server cannot be started.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MessageObject;
using MessageObject.Helpers;

namespace DetectionTool2.Forms
{
    public class CAExistForm : Form
    {
        private readonly string mode;

        private Process ipcProcess;

        public CAExistForm() : this("")
        {
        }

        /// <summary>mode names the certificate the caller wants (such as "PFX_USER").</summary>
        public CAExistForm(string mode)
        {
            this.mode = mode;
            Text = mode;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(320, 90);
            Controls.Add(new Label { AutoSize = false, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, Text = "CheckExistCA" });
            Shown += (sender, e) => new Thread(WaitForKey) { IsBackground = true }.Start();
        }

        public string Mode
        {
            get { return mode; }
        }

        private void WaitForKey()
        {
            DialogResult result = DialogResult.Cancel;
            IPCHelper.CallIPCServer(ref ipcProcess, "CheckExistCA");
            while (ipcProcess != null)
            {
                Queue<KeyValuePair<string, IpcMsg>> qMsg = ChannelQueue.qMsg;
                if (qMsg != null && qMsg.Count > 0 && qMsg.Peek().Value.msgHead == "CheckCertificates_SZData")
                {
                    IpcMsg msg = qMsg.Dequeue().Value;
                    if (msg.rtnResut == "0")
                    {
                        DetectionContext.Instance.DeviceNum = msg.rtnMsg;
                        result = DialogResult.OK;
                    }
                    break;
                }
                if (ipcProcess.HasExited && (qMsg == null || qMsg.Count == 0))
                {
                    break;
                }
                Thread.Sleep(100);
            }
            if (IsHandleCreated && !IsDisposed)
            {
                BeginInvoke(new Action(() => DialogResult = result));
            }
        }
    }
}
