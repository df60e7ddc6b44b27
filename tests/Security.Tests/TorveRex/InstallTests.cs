using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Security.Tests.TorveRexPart
{
    /// <summary>
    /// "TorveRex.exe Install" and "UnInstall" (026's Program): the file types and the program's
    /// keys are written to and removed from the registry, then the program exits 0. The program
    /// runs as installed: from its folder (out/, where Regedit.exe, the registry editor's stand-in,
    /// lies), with a registry of its own (MONO_REGISTRY_PATH) and a Windows folder (SystemRoot)
    /// whose Registration\*.reg files, the installer's, make HKCR\SOFTWARE\InstallInfo.
    /// </summary>
    public class InstallTests : IDisposable
    {
        private static readonly string OutDir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "out"));
        private readonly string work = Path.Combine(Path.GetTempPath(), "TorveRexInstall_" + Guid.NewGuid().ToString("N"));

        public InstallTests()
        {
            string registration = Path.Combine(work, "windows", Environment.Is64BitOperatingSystem ? "SysWOW64" : "System32", "Registration");
            Directory.CreateDirectory(registration);
            Directory.CreateDirectory(Path.Combine(work, "registry"));
            Directory.CreateDirectory(Path.Combine(work, "home"));
            File.WriteAllText(Path.Combine(registration, "ZBTool.reg"), "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CLASSES_ROOT\\SOFTWARE\\InstallInfo]\r\n@=\"\"\r\n");
            File.WriteAllText(Path.Combine(registration, "CHBidApp.reg"), "Windows Registry Editor Version 5.00\r\n");
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
        }

        private int Run(string argument)
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(OutDir, "TorveRex.exe") + "\" " + argument)
            {
                UseShellExecute = false,
                WorkingDirectory = OutDir,
            };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(work, "registry");
            start.EnvironmentVariables["HOME"] = Path.Combine(work, "home");
            start.EnvironmentVariables["SystemRoot"] = Path.Combine(work, "windows");
            using (Process p = Process.Start(start))
            {
                Assert.True(p.WaitForExit(120000), argument + " did not end");
                return p.ExitCode;
            }
        }

        /// <summary>
        /// The default value of HKEY_CLASSES_ROOT\<paramref name="key"/> in the program's registry;
        /// null when the key is not there. Read from the store Mono keeps it in (a folder per key,
        /// lower-cased, its values in values.xml): this process's own Registry keeps the store it
        /// opened first.
        /// </summary>
        private string ClassesRootValue(string key)
        {
            string folder = Path.Combine(work, "registry", "ClassesRoot", key.ToLowerInvariant().Replace('\\', Path.DirectorySeparatorChar));
            if (!Directory.Exists(folder))
                return null;
            string values = Path.Combine(folder, "values.xml");
            if (!File.Exists(values))
                return "";
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(values);
            System.Xml.XmlNode value = doc.SelectSingleNode("/values/value[@name='']");
            return value == null ? "" : value.InnerText;
        }

        [Fact]
        public void Install_registers_the_project_file_type_and_the_program_folder_and_UnInstall_removes_them()
        {
            Assert.Equal(0, Run("Install"));

            // The project file type (proPrefxFilter .byeectbp, named TorveRex) opens with the program.
            Assert.Equal("TorveRex", ClassesRootValue(".byeectbp"));
            Assert.Equal(Path.Combine(OutDir, "TorveRex.exe") + " \"%1\"", ClassesRootValue("TorveRex\\Shell\\Open\\command"));
            // The program's folder, for the other programs (lingkuiregkey TorveRex).
            Assert.Equal(OutDir, ClassesRootValue("SOFTWARE\\TorveRex"));
            // The install date, noted the first time.
            Assert.False(string.IsNullOrEmpty(ClassesRootValue("SOFTWARE\\InstallInfo\\.versionInfo")));

            Assert.Equal(0, Run("UnInstall"));

            Assert.Null(ClassesRootValue(".byeectbp"));
            Assert.Null(ClassesRootValue("TorveRex"));
            Assert.Null(ClassesRootValue("SOFTWARE\\TorveRex"));
        }
    }
}
