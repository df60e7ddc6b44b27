/*
 * Runs document tasks in the external EpZtbFileTool process: installing a printer, converting
 * files to PDF, and compressing documents and pictures. Every public method follows the same
 * pattern. It packs its arguments into a string dictionary, serializes that to JSON as the
 * ParamData of an InteraInfo, and names the job in TaskName. It then passes the InteraInfo to
 * ZtbCommonProxy.ExecuteZtbTool with a timeout value. The shared ztbCommonProxy gets its tool
 * folder and exe name once, in the constructor. An empty returned string means success, and a
 * non-empty one carries an error text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Web.Services.Protocols;

using ZaldaLio.Common;
using TorveRex.Bizlogic.Helper;

namespace TorveRex.Bizlogic.Common
{
    /// <summary>
    /// 调用ZTB进程
    /// </summary>
    public class ZtbFileExternalProxy     
    {
        /// <summary>
        /// Shared by all calls; its path and exe name must be set before ExecuteZtbTool runs, which
        /// the constructor does.
        /// </summary>
        ZtbCommonProxy ztbCommonProxy = new ZtbCommonProxy();
        public ZtbFileExternalProxy()
        {
            // With startup path S this is S\EpZtbFileTool\.
            ztbCommonProxy.ZtbToolPath =  TBContext.Instance.GetApplicationStartupPath() + "\\EpZtbFileTool\\";
            // If that folder is missing, the sibling S\..\EpZtbFileTool\ is used instead, with no
            // check that it exists.
            if (!System.IO.Directory.Exists(ztbCommonProxy.ZtbToolPath))
                ztbCommonProxy.ZtbToolPath = TBContext.Instance.GetApplicationStartupPath() + "\\..\\EpZtbFileTool\\";
            ztbCommonProxy.ZtbToolExeName = "EpZtbFileTool.exe";           
        }
         

        /// <summary>
        /// 是否支持该种格式文件
        /// </summary>
        /// <param name="tag"></param>
        /// <returns></returns>
        public bool IsSupportFile(string tag)
        {
            // The match is exact and case-sensitive: ".DOCX" or ".pdf" returns false.
            // ConvertFile2PDF lower-cases the extension before calling this. These 13 extensions
            // are exactly the ones the conversion branches below map to a task.
            if (tag == ".doc" || tag == ".docx" || tag == ".xls" || tag == ".xlsx" || tag == ".html" || tag == ".htm" || tag == ".jpg" || tag == ".png" || tag == ".jpeg" || tag == ".bmp" || tag == ".gif"  || tag == ".wps" || tag == ".et")
                return true;
            else 
                return false;            
        }
        
        /// <summary>
        /// 安装驱动
        /// </summary>
        public string  InstallPrinter()
        {
            InteraInfo interaInfo = new InteraInfo();           
            interaInfo.TaskName = "InstallPrinter";             
 
            // Sends only a task name, with no ParamData.
            return ztbCommonProxy.ExecuteZtbTool(interaInfo, 3000);
        }

        /// <summary>
        /// 文件转换为PDF
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="pdfPath"></param>
        /// <returns></returns>
        public string ConvertFile2PDF(string filePath, string pdfPath,bool ShowDialog=true,bool IsShowProcess = true)
        {
            // In mock mode the progress display is always turned off, whatever the caller passed.
            if (TBContext.Instance.IsMock)
                IsShowProcess = false;//模拟打开不显示转换进度 20190103
			//虚弱法防水印功能12
            if (TorveRex.Bizlogic.@global.BasicDB.Instance.ExistsWeakenedFunctionType("12") && TorveRex.Bizlogic.Helper.OptimizationHelper.CheckNeedOptimize(false))
            {
                // Runs only when BasicDB reports weakened function type "12" and
                // CheckNeedOptimize(false) is true; the optional delay happens before the
                // conversion starts.
                TorveRex.Bizlogic.Helper.OptimizationHelper.RanSleepByConfig("MaterialImport", "文档转换", null, TBContext.Instance, 0, 100);
            }
            // Both orientation and page-size flags are fixed to false; the other settings take the
            // long overload's defaults, including link notices on.
            return ConvertFile2PDF(filePath, pdfPath, false, false, ShowDialog, IsShowProcess);
        }
		public string ConvertFile2PDFWithoutLinkNotice(string filePath, string pdfPath)
        {
            // Passes IsNoticeLink as false, so a "WordHasLinks" result returns "" silently;
            // dialogs and progress are also off.
            return ConvertFile2PDF(filePath, pdfPath, false, false, false, false, "W001", 6000, false, false);
        }
        public string ConvertFile2PDF(string filePath, string pdfPath, bool Landscape, bool isPageSizeA3, bool ShowDialog=true, bool IsShowProcess = true, string msgCode="W001",int timeout=6000, bool IsConvertCheck=false, bool IsNoticeLink = true)
        {            
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            // filePath may hold several paths separated by ';'; the whole string is sent unchanged
            // as tmpFilePath.
            paramDic.Add("tmpFilePath", filePath);
            paramDic.Add("tmpPDFFilePath", pdfPath);
            paramDic.Add("IsShowProcess", IsShowProcess.ToString());

            // Every listed path must exist before the tool runs; the first missing one is logged,
            // shown and returned as the error text.
            foreach (var sfilepath in filePath.Split(';'))
            {
                
                if (!FileOpi.Exists(sfilepath))
                {
                    string errorMessage = "转换失败:" + sfilepath + "不存在！";
                    Golobal.Log.Error("转换出现异常", new Exception(errorMessage));
                    MsgBox.ShowWarning(errorMessage);
                    return errorMessage;
                }              
            }

            // Only the first path's extension picks the task. For "a.docx;b.png" that extension is
            // ".docx", so DocConvertPdf handles both files.
            string extenstion = new System.IO.FileInfo(filePath.Split(';')[0]).Extension.ToLower();
            if (!IsSupportFile(extenstion))
            {
                string errorMessage = "导入文件格式不支持！";
                Golobal.Log.Error("转换出现异常", new Exception(errorMessage));
                MsgBox.ShowWarning(errorMessage);
                
                return errorMessage;
            }

            string taskname = "";
            if (extenstion == ".doc" || extenstion == ".docx" || extenstion == ".wps")
            {
                // This converter is used when forced, or when enabled while editing is not allowed
                // and this is not a conversion check.
                if (TorveRex.Bizlogic.@global.BasicDB.Instance.ForceAsposeConvert || (TorveRex.Bizlogic.@global.BasicDB.Instance.EnableAsposeConvert && !SystemInfo.IsAllowEdit() && !IsConvertCheck))
                {
                    bool showDeclareForm = true;
                    string iniPath = TBContext.Instance.GetApplicationStartupPath() + "\\Setting.ini";
                    
                    // The declaration form is skipped only when Setting.ini exists and
                    // UserSetting/Disclaimer reads exactly "1".
                    if (File.Exists(iniPath))
                    {
                        var iniHelp = new global::ZaldaLio.Common.Ini(iniPath);
                        object disclaimer = iniHelp.GetValue("UserSetting", "Disclaimer", "");
                        if (disclaimer != null && disclaimer.ToString() == "1")
                        {
                            showDeclareForm = false;
                        }
                    }
                    
                    if (showDeclareForm)
                    {
                        var frm1 = new DeclareForm();
                        // If the user does not confirm the form, the method returns before the
                        // tool is ever called, so no PDF is produced.
                        if (frm1.ShowDialog() != DialogResult.OK)
                        {
                            return "用户不同意Aspose转换！";
                        }
                    }
                    
                    paramDic.Add("UseAsposeWords", "True");
                }
                else if (TorveRex.Bizlogic.@global.BasicDB.Instance.ExistsWeakenedFunctionType("15"))
                {    //虚弱法：禁用原生Word转PDF的标题功能
                    paramDic.Add("DisableSpireDoc", "True");
                }    
                taskname = "DocConvertPdf";
            }
            else if (extenstion == ".xls" || extenstion == ".xlsx" || extenstion == ".et")
            {
                // Page size applies only to spreadsheets; images and HTML get the Landscape flag
                // instead.
                paramDic.Add("isPageSizeA3",isPageSizeA3.ToString());
                taskname = "ExcelConvertPdf";               
            }
            else if (extenstion == ".jpg" || extenstion == ".png" || extenstion == ".jpeg" || extenstion == ".bmp" || extenstion == ".gif")
            {
                paramDic.Add("Landscape", Landscape.ToString());
                taskname = "ConvertImage2PDF";              
            }
            else if (extenstion == ".html" || extenstion == ".htm")
            {
                paramDic.Add("Landscape", Landscape.ToString());
                taskname = "ConvertHtml2PDF";
            }
            
            InteraInfo interaInfo = new InteraInfo();            
            interaInfo.TaskName = taskname;
            interaInfo.ParamData = JSONHelper.JsonSerializer(paramDic);

            var result1 = ztbCommonProxy.ExecuteZtbTool(interaInfo, timeout);          
            // "WordHasLinks" counts as success: the method returns "" without checking that the
            // PDF exists.
            if (result1.Equals("WordHasLinks")&& IsNoticeLink)
            {
                MsgBox.ShowInformation("友情提醒：系统已自动去除文档中的相关超链接，请您仔细核对PDF文件。");
                return "";
            }
            else if (result1.Equals("WordHasLinks") && !IsNoticeLink)
            {
                return "";
            }
            else
            {
                // A missing output PDF turns even an empty tool result into a failure message.
                if (!FileOpi.Exists(pdfPath))
                {
                    result1 = "转换失败:" + pdfPath + "未转换成功！";
                }
                if (!string.IsNullOrEmpty(result1) && ShowDialog)
                {
                    // Word and Excel failures show the MsgTips dialog for msgCode instead of the
                    // raw error text.
                    if (taskname.Equals("DocConvertPdf") || taskname.Equals("ExcelConvertPdf"))
                        new MsgTips(msgCode).ShowDialog();
                    else
                        MsgBox.ShowError(result1);
                }
                // Runs only after a successful conversion with UseAsposeWords and dialogs on. It
                // creates Setting.ini if needed, records AlreadyUsedAspose=1 and confirms success.
                if (paramDic.ContainsKey("UseAsposeWords") && string.IsNullOrEmpty(result1) && ShowDialog)
                {
                    string iniPath = System.Windows.Forms.Application.StartupPath + "\\Setting.ini";
                    if (!File.Exists(iniPath))
                        File.WriteAllText(iniPath, "");
                    var iniHelp = new global::ZaldaLio.Common.Ini(iniPath);
                    // The old entry is removed before the value is written again.
                    iniHelp.RemoveEntry("UserSetting", "AlreadyUsedAspose");
                    iniHelp.SetValue("UserSetting", "AlreadyUsedAspose", "1");
                    MsgBox.ShowOK("转换成功，请您仔细核对PDF内容!");
                    return "";
                }
                else return result1;
            }
        }
        /// <summary>
        /// 文档压缩
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="outFilePath"></param>
        /// <returns></returns>
        public string DoCompressWord(string filePath, string outFilePath)
        {
            // This overload sends only the two paths; compression settings are left to the tool.
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("FilePath", filePath);
            paramDic.Add("outFilePath", outFilePath);
            InteraInfo interaInfo = new InteraInfo();
            interaInfo.TaskName = "DoCompressWord";
            interaInfo.ParamData = JSONHelper.JsonSerializer(paramDic);
            try
            {
                var result = ztbCommonProxy.ExecuteZtbTool(interaInfo, 3000);
                // Any other tool output is ignored, and the method returns "".
                if (result.StartsWith("调用服务出现异常，请联系系统管理员！"))
                {
                    throw new Exception(result);
                }
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("调用服务出现异常，请联系系统管理员！", ex);
                // Exceptions thrown by ExecuteZtbTool land here as well, so failures come back as
                // text rather than as exceptions.
                return "调用服务出现异常，请联系系统管理员！" + ex.ToString();
            }
            return "";
        }

        public string DoCompressWord(string filePath, string outFilePath, string CompressMode, string MaxSize, string AI, bool DelCut = false, string SetDPI = "0", bool NeedProcessBar = true)
        {
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("FilePath", filePath);
            paramDic.Add("outFilePath", outFilePath);
            paramDic.Add("CompressMode", CompressMode);
            paramDic.Add("MaxSize", MaxSize);
            paramDic.Add("setAI", AI);
            // Booleans are sent as "1" or "0", unlike ConvertFile2PDF, which sends "True" or
            // "False".
            paramDic.Add("DelCut", DelCut ? "1" : "0");
            paramDic.Add("setDPI", SetDPI);
            paramDic.Add("NeedProcessBar", NeedProcessBar ? "1" : "0");
            InteraInfo interaInfo = new InteraInfo();
            interaInfo.TaskName = "DoCompressWord";
            interaInfo.ParamData = JSONHelper.JsonSerializer(paramDic);
            try
            {
                // The raw result is discarded unless it starts with the error prefix; success is
                // reported as "".
                var result = ztbCommonProxy.ExecuteZtbTool(interaInfo, 3000);
                if (result.StartsWith("调用服务出现异常，请联系系统管理员！"))
                {
                    throw new Exception(result);
                }
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("调用服务出现异常，请联系系统管理员！", ex);
                return "调用服务出现异常，请联系系统管理员！" + ex.ToString();
            }
            return "";
        }

        /// <summary>
        /// Takes the same parameters and keys as the detailed DoCompressWord, but runs the
        /// DoCompressPic task.
        /// </summary>
        public string DoCompressPic(string filePath, string outFilePath, string CompressMode, string MaxSize, string AI, bool DelCut = false, string SetDPI = "0", bool NeedProcessBar = true)
        {
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("FilePath", filePath);
            paramDic.Add("outFilePath", outFilePath);
            paramDic.Add("CompressMode", CompressMode);
            paramDic.Add("MaxSize", MaxSize);
            paramDic.Add("setAI", AI);
            paramDic.Add("DelCut", DelCut ? "1" : "0");
            paramDic.Add("setDPI", SetDPI);
            paramDic.Add("NeedProcessBar", NeedProcessBar ? "1" : "0");
            InteraInfo interaInfo = new InteraInfo();
            interaInfo.TaskName = "DoCompressPic";
            interaInfo.ParamData = JSONHelper.JsonSerializer(paramDic);
            try
            {
                var result = ztbCommonProxy.ExecuteZtbTool(interaInfo, 3000);
                if (result.StartsWith("调用服务出现异常，请联系系统管理员！"))
                {
                    throw new Exception(result);
                }
            }
            catch (Exception ex)
            {
                Golobal.Log.Error("调用服务出现异常，请联系系统管理员！", ex);
                // The returned text is the fixed prefix followed by the full exception, stack
                // trace included.
                return "调用服务出现异常，请联系系统管理员！" + ex.ToString();
            }
            return "";
        }
    }
}
