using System;
using System.IO;
using System.Linq;
using System.Threading;
using TorveRex.Bizlogic.Common;
using Xunit;

namespace Security.Tests.TorveRexBizlogicPart
{
    public class ZtbCommonProxyTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ZtbTool_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }

        /// <summary>
        /// A stand-in tool: it finds the exchange file from its argument, reads the task, and answers
        /// {"Message":…,"Content":"<task> <culture>"} in "<file>_Output". Mono splits the argument
        /// string the way a shell does, so the backslash the proxy puts before the file name does not
        /// reach the tool: the tool takes the file name (a GUID) from the end of the argument and
        /// looks for it in the log folder, under either name the backslash gives.
        /// </summary>
        private string MakeTool(int message)
        {
            Directory.CreateDirectory(dir);
            string tool = Path.Combine(dir, "EpZtbFileTool.exe");
            File.WriteAllText(tool,
                "#!/bin/sh\n" +
                "printf '%s' \"$1\" > \"$(dirname \"$0\")/args.txt\"\n" +
                "name=$(printf '%s' \"$1\" | sed 's/.*\\([0-9a-f-]\\{36\\}\\.json\\)$/\\1/')\n" +
                "logs=\"$(dirname \"$0\")/logs\"\n" +
                "f=\"$logs/$name\"; [ -f \"${f}_Input\" ] || f=\"$logs\\\\$name\"\n" +
                "task=$(sed -n 's/.*\"TaskName\":\"\\([^\"]*\\)\".*/\\1/p' \"${f}_Input\")\n" +
                "printf 'log text {\"Message\":" + message + ",\"Content\":\"%s %s\"}' \"$task\" \"$CUSTOM_CULTURE\" > \"${f}_Output\"\n");
            System.Diagnostics.Process.Start("chmod", "+x \"" + tool + "\"").WaitForExit();
            return tool;
        }

        private ZtbCommonProxy Proxy()
        {
            return new ZtbCommonProxy
            {
                ZtbToolPath = dir + Path.DirectorySeparatorChar,
                ZtbToolExeName = "EpZtbFileTool.exe",
                ZtbLogPath = Path.Combine(dir, "logs")
            };
        }

        [Fact]
        public void StartsTheToolWithTheExchangeFileAndReturnsItsContent()
        {
            MakeTool(1);
            InteraInfo info = new InteraInfo { TaskName = "DocConvertPdf", ParamData = "{\"FilePath\":\"a.doc\"}" };

            string answer = WithCulture(() => Proxy().ExecuteZtbTool(info));

            // Text before {"Message": is skipped; Message 1 gives the content; the culture goes to
            // the tool in CUSTOM_CULTURE.
            Assert.Equal("DocConvertPdf zh-CN", answer);
            // The only argument is the exchange file, a GUID-named .json in the log folder.
            string fileName = info.LogFilePath.Substring(info.LogFilePath.Length - "00000000-0000-0000-0000-000000000000.json".Length);
            Assert.True(Guid.TryParse(fileName.Substring(0, 36), out Guid unused));
            Assert.EndsWith(fileName, File.ReadAllText(Path.Combine(dir, "args.txt")));
            string input = Directory.GetFiles(dir, "*_Input", SearchOption.AllDirectories).Single();
            Assert.Contains("\"ParamData\":\"{\\\"FilePath\\\":\\\"a.doc\\\"}\"", File.ReadAllText(input));
        }

        [Fact]
        public void AFailureAnswerOrNoAnswerIsReportedAsAServiceError()
        {
            MakeTool(0);
            Assert.Equal("调用服务出现异常，请联系系统管理员！\r\nGetErrorTypes zh-CN",
                WithCulture(() => Proxy().ExecuteZtbTool(new InteraInfo { TaskName = "GetErrorTypes" })));

            // A tool that writes nothing.
            File.WriteAllText(Path.Combine(dir, "EpZtbFileTool.exe"), "#!/bin/sh\nexit 0\n");
            Assert.Equal("调用服务出现异常，请联系系统管理员！", Proxy().ExecuteZtbTool(new InteraInfo { TaskName = "InstallPrinter" }));
        }

        private static string WithCulture(Func<string> run)
        {
            System.Globalization.CultureInfo before = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("zh-CN");
            try
            {
                return run();
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }
        }
    }
}
