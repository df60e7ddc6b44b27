using System;
using System.Collections.Generic;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// The maker's helper programs that the main program hands work to, beside EpZtbFileTool
    /// (ZtbFileExternalProxy) (written for the build: the proxies below and ZtbCaExternalProxy.RecordData are called by 026, the
    /// first commit holds none of them). Each proxy runs its tool, EpZtb&lt;Name&gt;Tool.exe in the
    /// folder of that name beside the start folder (or one level up, as ZtbFileExternalProxy looks
    /// for its tool), through ZtbCommonProxy: the task and its parameters go in, the tool's answer
    /// comes back. When the tool is missing or fails, the answer is the failure's text.
    /// </summary>
    internal static class ZtbExternalTool
    {
        /// <summary>Runs task <paramref name="taskName"/> of tool <paramref name="toolName"/>; throws when the tool can't be run.</summary>
        internal static string Execute(string toolName, string taskName, Dictionary<string, string> paramDic, int timeout = 3000)
        {
            ZtbCommonProxy proxy = new ZtbCommonProxy();
            proxy.ZtbToolPath = TBContext.Instance.GetApplicationStartupPath() + "\\" + toolName + "\\";
            if (!System.IO.Directory.Exists(proxy.ZtbToolPath))
                proxy.ZtbToolPath = TBContext.Instance.GetApplicationStartupPath() + "\\..\\" + toolName + "\\";
            proxy.ZtbToolExeName = toolName + ".exe";
            InteraInfo info = new InteraInfo();
            info.TaskName = taskName;
            info.ParamData = JSONHelper.JsonSerializer(paramDic);
            return proxy.ExecuteZtbTool(info, timeout);
        }

        /// <summary>Whether <paramref name="result"/> is ZtbCommonProxy's failure answer.</summary>
        internal static bool IsFailure(string result)
        {
            return result.StartsWith("调用服务出现异常，请联系系统管理员！");
        }
    }

    /// <summary>The dongle tool (EpZtbAllOneTool), which reads the all-in-one dongles (SerialNo7Access…) for 026's Sense5.</summary>
    public class ZtbAllOneExternalProxy
    {
        /// <summary>
        /// Reads the dongle the module describes (<paramref name="dogNum"/>: the one wanted, "" for
        /// any): its number, company and validity date, as the tool answers them in JSON; with no
        /// tool or no dongle, ErrorInfo says why and nothing else is set.
        /// </summary>
        public AllOneInfo GetDogsInfo(Dictionary<string, string> module, string dogNum)
        {
            AllOneInfo info = new AllOneInfo();
            try
            {
                Dictionary<string, string> paramDic = new Dictionary<string, string>(module);
                paramDic["DogNum"] = dogNum;
                string result = ZtbExternalTool.Execute("EpZtbAllOneTool", "GetDogsInfo", paramDic);
                if (ZtbExternalTool.IsFailure(result))
                {
                    info.ErrorInfo = result;
                    return info;
                }
                return JSONHelper.DeserializeObject<AllOneInfo>(result) ?? info;
            }
            catch (Exception ex)
            {
                info.ErrorInfo = ex.Message;
                return info;
            }
        }
    }

    /// <summary>The save tool (EpZtbSaveTool): the file types and Office templates, and the plug-ins fetched in the background.</summary>
    public class ZtbSaveProxy
    {
        /// <summary>
        /// Has the save tool register the program's file types (name → extension, as the splash
        /// gathers them) with the Office template add-ins and Word templates given (Chinese, English
        /// and 标书通 versions). "" when done, else the failure's text; throws when the tool can't be run.
        /// </summary>
        public string InstallFile(Dictionary<string, string> dicFilter, string officeMsoFilePath, string wordTemplatePath, string officeMsoFilePathEN, string officeMsoFilePathBjt, string wordTemplatePathBjt, string wordTemplatePathEN)
        {
            Dictionary<string, string> paramDic = new Dictionary<string, string>
            {
                { "FileFilters", JSONHelper.JsonSerializer(dicFilter) },
                { "OfficeMsoFilepath", officeMsoFilePath },
                { "WordTemplatePath", wordTemplatePath },
                { "OfficeMsoFilepathEN", officeMsoFilePathEN },
                { "OfficeMsoFilepathBjt", officeMsoFilePathBjt },
                { "WordTemplatePathBjt", wordTemplatePathBjt },
                { "WordTemplatePathEN", wordTemplatePathEN }
            };
            string result = ZtbExternalTool.Execute("EpZtbSaveTool", "InstallFile", paramDic);
            return ZtbExternalTool.IsFailure(result) ? result : "";
        }

        /// <summary>Has the save tool fetch the newer plug-ins in the background (BasicDB.EnableSilentDownLoadAssembly); failures are logged.</summary>
        public void SilentDownLoadAssembly()
        {
            try
            {
                string result = ZtbExternalTool.Execute("EpZtbSaveTool", "SilentDownLoadAssembly", new Dictionary<string, string>());
                if (ZtbExternalTool.IsFailure(result))
                    Golobal.Log.Error(result);
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("静默下载组件时出现异常", ex);
            }
        }
    }
}
