// The maker's jobs of DetectionTool2 (DetectionTool2.Bizlogic: SilenceJob, MessageWM, SetExSign,
// FaqOperate), missing from the parts: written from the launcher and frmMain.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using MessageObject;
using MessageObject.Helpers;
using Newtonsoft.Json;

namespace DetectionTool2.Bizlogic
{
    /// <summary>The silent run ("taskmon"): the normal checks through IPCCheckServer, reported, with no window.</summary>
    public static class SilenceJob
    {
        public static void Do()
        {
            Process process = null;
            IPCHelper.CallIPCServer(ref process, "DoCheckAction_Normal");
            if (process == null)
            {
                return;
            }
            Dictionary<string, IpcMsg> results = new Dictionary<string, IpcMsg>();
            while (true)
            {
                Queue<KeyValuePair<string, IpcMsg>> qMsg = ChannelQueue.qMsg;
                if (qMsg != null && qMsg.Count > 0)
                {
                    KeyValuePair<string, IpcMsg> msg = qMsg.Dequeue();
                    if (msg.Key.Equals("exit") && msg.Value.IsTrue())
                    {
                        break;
                    }
                    results[msg.Key] = msg.Value;
                    continue;
                }
                if (process.HasExited)
                {
                    break;
                }
                Thread.Sleep(100);
            }
            EnvironmentCheck.EnvironmentReporter.QueueReport(results);
        }
    }

    /// <summary>Asks the tool that blocks a repair to close its window.</summary>
    public class MessageWM
    {
        public void TellToolMessageClose()
        {
            foreach (Process process in Process.GetProcesses())
            {
                if (process.ProcessName.Contains(ResourceStrings.StringLookup.UDFpzHcC5w(14450)))
                {
                    process.CloseMainWindow();
                }
            }
        }
    }

    /// <summary>Shows which CA's certificate is in use.</summary>
    public static class SetExSign
    {
        public static void SetSwhere(ref Label label, string mode)
        {
            label.Text = mode;
        }
    }

    public class FaqHelp
    {
        public string faqtitle { get; set; }

        public string faqtype { get; set; }

        public string faqurl { get; set; }
    }

    public class FaqInfo
    {
        public List<FaqHelp> faqhelp { get; set; }
    }

    /// <summary>Reads the FAQ list that DownloadSetup.DownFaqtxt fetched into the temp folder.</summary>
    public static class FaqOperate
    {
        /// <summary>The FAQ list, or null when the file is missing or unreadable.</summary>
        public static FaqInfo getfaqinfo()
        {
            try
            {
                string path = Path.Combine(Path.Combine(Application.StartupPath, DetectionContext.Instance.TEMP_NAME), DetectionContext.Instance.FAQ_NAME);
                if (!File.Exists(path))
                {
                    return null;
                }
                return JsonConvert.DeserializeObject<FaqInfo>(File.ReadAllText(path));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
