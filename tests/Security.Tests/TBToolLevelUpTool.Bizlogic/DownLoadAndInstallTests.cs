using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TBToolLevelUpTool.Bizlogic;
using Xunit;

namespace Security.Tests.TBToolLevelUpToolPart
{
    public class DownLoadAndInstallTests
    {
        /// <summary>Runs in the configured domain.</summary>
        public class Runner : MarshalByRefObject
        {
            public string StartupPath { get { return Application.StartupPath; } }

            public string[] Dojob()
            {
                List<string> events = new List<string>();
                DownLoadAndInstall job = new DownLoadAndInstall();
                job.UpdateUIDelegate += (step, name) => events.Add("ui " + step + " " + name);
                job.TaskCallBack += (end, msg) => events.Add("task " + end + " " + msg);
                try
                {
                    job.dojob(null);
                }
                catch (Exception ex)
                {
                    events.Add("throws " + ex.GetType().Name);
                }
                return events.ToArray();
            }
        }

        private static string StubFolder()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "msiexec", "msiexec.exe"))) dir = dir.Parent;
            return Path.Combine(dir.FullName, "stubs", "msiexec");
        }

        [Fact]
        public void DojobDownloadsThePackageTheServerNamesAndStartsMsiexecWithIt()
        {
            string log = Path.Combine(Path.GetTempPath(), "msiexec_" + Guid.NewGuid().ToString("N") + ".log");
            string path = Environment.GetEnvironmentVariable("PATH");
            string logVar = Environment.GetEnvironmentVariable("MSIEXEC_LOG");
            string msi = null;
            try
            {
                Environment.SetEnvironmentVariable("PATH", StubFolder() + Path.PathSeparator + path);
                Environment.SetEnvironmentVariable("MSIEXEC_LOG", log);
                using (UpdateServer server = new UpdateServer())
                using (ConfiguredDomain domain = new ConfiguredDomain(server.RestUrl))
                {
                    Runner runner = domain.Create<Runner>();
                    msi = runner.StartupPath + "\\BackTools.msi";
                    string[] events = runner.Dojob();

                    Assert.Equal(new[] { "POST /zwzblinkRest/app/rest/v2/UploadAndDownRest/DownloadApkNew", "GET /files/withsafeSetup_2.0.0.110.msi" }, server.Requests);
                    Assert.Equal(UpdateServer.PackageBytes("withsafeSetup_2.0.0.110.msi"), File.ReadAllBytes(msi));
                    Assert.Equal(new[] { "/i " + msi + " /qn" }, File.ReadAllLines(log));
                    // IsNetConnect asks winInet.dll, a Windows DLL this machine lacks: "no network" is
                    // reported and the download goes on. After msiexec the job ends in an exception here:
                    // either the scan for a running TBToolLevelUpTool meets a process that has just exited
                    // (Mono reads process names late), or the all-users desktop lookup needs shfolder.dll.
                    Assert.Equal(new[] { "task False 无网络连接！", "ui 50 正在下载..." }, events.Take(2));
                    Assert.StartsWith("throws ", events.Last());
                }

                // A server that cannot be reached names no package: nothing is installed.
                File.Delete(log);
                using (ConfiguredDomain domain = new ConfiguredDomain("http://127.0.0.1:1/zwzblinkRest/app/rest/v2/"))
                {
                    Assert.Equal(new[] { "task False 网络异常！" }, domain.Create<Runner>().Dojob());
                    Assert.False(File.Exists(log));
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("MSIEXEC_LOG", logVar);
                File.Delete(log);
                if (msi != null) File.Delete(msi);
            }
        }
    }
}
