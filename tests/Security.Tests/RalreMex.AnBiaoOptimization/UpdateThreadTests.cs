using System;
using System.IO;
using System.Windows.Forms;
using RalreMex.AnBiaoOptimization.Bizlogic;
using Security.Tests.AlvorioXSDHelper;
using Xunit;

namespace Security.Tests.RalreMexAnBiaoOptimization
{
    /// <summary>The tool's 更新 button (023's btnUpdate) runs UpdateThread.SoftUpdate(true, the home window).</summary>
    public class UpdateThreadTests
    {
        /// <summary>Runs SoftUpdate as the button does; returns the command line of the process it started.</summary>
        public static string StartUpdater()
        {
            string seen = null;
            DateTime deadline = DateTime.Now.AddSeconds(60);
            using (Form form = new Form())
            using (var timer = new Timer { Interval = 10 })
            {
                string mark = "UPN001" + form.Handle + "Select";
                timer.Tick += (s, e) =>
                {
                    foreach (string process in Directory.GetDirectories("/proc"))
                    {
                        try
                        {
                            string line = File.ReadAllText(process + "/cmdline");
                            if (line.Contains(mark)) seen = line;
                        }
                        catch (Exception) { }
                    }
                    // SoftUpdate waits for the updater or for the window to go.
                    if (DateTime.Now > deadline) form.Dispose();
                };
                timer.Start();
                new UpdateThread().SoftUpdate(true, form);
            }
            return seen;
        }

        [Fact]
        public void The_update_button_starts_update_exe_beside_the_program_with_the_path_of_the_Ver_INI_there()
        {
            string exe = Path.Combine(Application.StartupPath, "update.exe");
            string ini = Path.Combine(Application.StartupPath, "Ver.INI");
            string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".config");
            string outFolder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "out"));
            string monoPath = Environment.GetEnvironmentVariable("MONO_PATH");
            File.WriteAllText(config, "<?xml version=\"1.0\"?><configuration><appSettings>"
                + "<add key=\"SysManage.NetWorkHosts\" value=\"127.0.0.1\" /><add key=\"Version\" value=\"1.00.18\" />"
                + "</appSettings></configuration>");
            File.Copy(Path.Combine(outFolder, "update.exe"), exe, true);
            File.WriteAllText(ini, "<root><title>升级</title><mainname>RalreMex</mainname><package>8</package><guid>abc</guid><url>AAAA</url></root>");
            // update.exe's assemblies are in out/, not beside the test host.
            Environment.SetEnvironmentVariable("MONO_PATH", outFolder);
            try
            {
                string[] started = ((string)InProgramFolder.RunWithConfig(config, GetType(), nameof(StartUpdater))).Split('\0');

                // Mono runs "mono <program> <argument>": the updater takes its folder from <program>
                // (a backslash-joined path gave the folder above, without its assemblies) and reads
                // the Ver.INI the argument ends with (Mono's argument parsing drops a backslash).
                Assert.Equal(exe, started[1]);
                Assert.EndsWith("Select1.00.18H" + ini, started[2]);
            }
            finally
            {
                Environment.SetEnvironmentVariable("MONO_PATH", monoPath);
                File.Delete(exe);
                File.Delete(ini);
                File.Delete(config);
            }
        }
    }
}
