/*
 * Runs bill-of-quantities tasks in the external AlvorioQingBiaoTool process: the main check,
 * reading error types, building a combined PDF and validating XML against an XSD. Each method
 * builds a string dictionary and serializes it to JSON as the ParamData of an InteraInfo. It sets
 * the TaskName and passes the InteraInfo to ZtbCommonProxy.ExecuteZtbTool. Results come back in a
 * QingBiaoInfo, whose ErrorInfo is set only on failure. Only GetErrorTypes copies the tool output
 * into Message. Tool failures and exceptions are caught and logged, so none of these methods
 * throws from the call.
 */
using System;
using System.Collections.Generic;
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
    public class ZtbQingBiaoProxy     
    {
        ZtbCommonProxy ztbCommonProxy = new ZtbCommonProxy();
        public ZtbQingBiaoProxy()
        {
            // Unlike the file proxy, this uses Application.StartupPath and has no fallback folder.
            ztbCommonProxy.ZtbToolPath = System.Windows.Forms.Application.StartupPath + "\\EpQingBiaoTool\\";
            ztbCommonProxy.ZtbToolExeName = "AlvorioQingBiaoTool.exe";
        }

        /// <summary>
        /// 调用清标服务
        /// </summary>
        /// <param name="QDHandAreaPath"></param>
        /// <param name="ZBQDPath"></param>
        /// <param name="TBQDPath"></param>
        /// <param name="DBPath"></param>
        /// <param name="BDQDPath"></param>
        /// <param name="EnableQBPersonalization"></param>
        /// <returns></returns>
        public QingBiaoInfo DoQingBiao(string QDHandAreaPath, string ZBQDPath, string TBQDPath, string DBPath,string BDQDPath="",bool EnableQBPersonalization = false)
        {
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("QDHandAreaPath", QDHandAreaPath);
            paramDic.Add("ZBQDPath", ZBQDPath);
            paramDic.Add("TBQDPath", TBQDPath);
            paramDic.Add("DBPath", DBPath);
            // BDQDPath is always sent, even as "" when omitted.
            paramDic.Add("BDQDPath", BDQDPath);
            if (EnableQBPersonalization)
            {
                // The key is added only when the flag is true; when false it is absent rather than
                // "0".
                paramDic.Add("EnableQBPersonalization", "1");
            }
            InteraInfo interaInfo = new InteraInfo();
            interaInfo.TaskName = "DoQingBiao";
            interaInfo.ParamData = JSONHelper.JsonSerializer(paramDic);
            QingBiaoInfo qingBiaoInfo = new QingBiaoInfo();
            try
            {
                // A result without the error prefix is not kept; the returned QingBiaoInfo stays
                // empty on success.
                var result = ztbCommonProxy.ExecuteZtbTool(interaInfo, 3000);
                if (result.StartsWith("调用服务出现异常，请联系系统管理员！"))
                {
                    qingBiaoInfo.ErrorInfo = result;
                    throw new Exception(qingBiaoInfo.ErrorInfo);
                }

            }
            catch (Exception ex)
            {
                // Replaces the ErrorInfo set above with the prefix plus the full exception, whose
                // message is the tool's own error text.
                qingBiaoInfo.ErrorInfo = "调用服务出现异常，请联系系统管理员！" + ex.ToString();
                Golobal.Log.Error("调用服务出现异常，请联系系统管理员！", ex);
            }
            return qingBiaoInfo;
        }

        /// <summary>
        /// 清标获取错误列表
        /// </summary>
        /// <param name="QDHandAreaPath"></param>
        /// <param name="DBPath"></param>
        /// <param name="Area"></param>
        /// <param name="BiaoDuanGuid"></param>
        /// <returns></returns>
        public QingBiaoInfo GetErrorTypes(string QDHandAreaPath, string DBPath, string Area = "", string BiaoDuanGuid="Test")
        {
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("QDHandAreaPath", QDHandAreaPath);
            paramDic.Add("Area", Area);
            // BiaoDuanGuid defaults to "Test" when the caller omits it.
            paramDic.Add("BiaoDuanGuid", BiaoDuanGuid);
            paramDic.Add("DBPath", DBPath);
            InteraInfo interaInfo = new InteraInfo();
            interaInfo.TaskName = "GetErrorTypes";
            interaInfo.ParamData = JSONHelper.JsonSerializer(paramDic);
            QingBiaoInfo qingBiaoInfo = new QingBiaoInfo();
            try
            {
                var result = ztbCommonProxy.ExecuteZtbTool(interaInfo, 3000);
                if (result.StartsWith("调用服务出现异常，请联系系统管理员！"))
                {
                    qingBiaoInfo.ErrorInfo = result;
                    throw new Exception(qingBiaoInfo.ErrorInfo);
                }
                //回到清标对象
                qingBiaoInfo.Message = result;

            }
            catch (Exception ex)
            {
                qingBiaoInfo.ErrorInfo = "调用服务出现异常，请联系系统管理员！" + ex.ToString();
                Golobal.Log.Error("调用服务出现异常，请联系系统管理员！", ex);
            }
            return qingBiaoInfo;
        }

        /// <summary>
        /// 清单生成PDF（整合封面）
        /// </summary>
        /// <param name="QDHandAreaPath"></param>
        /// <param name="QDPath"></param>
        /// <param name="SMPath"></param>
        /// <param name="CoverPath"></param>
        /// <param name="OutPath"></param>
        /// <returns></returns>
        public QingBiaoInfo ConvertQDPDF(string QDHandAreaPath, string QDPath, string SMPath, string CoverPath,  string OutPath, string ProjectType, string BiaoDuanType,string DQInfo,string FileType="TB", string addPdfPaths ="", string projectInfos ="", int timeout = 12000)
        {
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("QDHandAreaPath", QDHandAreaPath);
            paramDic.Add("QDPath", QDPath);
            paramDic.Add("SMPath", SMPath);
            paramDic.Add("CoverPath", CoverPath);
            paramDic.Add("OutPath", OutPath);
            paramDic.Add("ProjectType", ProjectType);
            paramDic.Add("BiaoDuanType", BiaoDuanType);
            paramDic.Add("FileType", FileType);
            paramDic.Add("DQInfo", DQInfo);
            paramDic.Add("AddPdfPath", addPdfPaths);
            paramDic.Add("ProjectInfo", projectInfos);
            InteraInfo interaInfo = new InteraInfo();
            interaInfo.TaskName = "ConvertQDPDF";
            interaInfo.ParamData = JSONHelper.JsonSerializer(paramDic);
            QingBiaoInfo qingBiaoInfo = new QingBiaoInfo();
            string result = "";
            try
            {                
                // Uses the caller's timeout, default 12000, where the other tasks here pass a
                // fixed 3000.
                result = ztbCommonProxy.ExecuteZtbTool(interaInfo, timeout);
                if (result.StartsWith("调用服务出现异常，请联系系统管理员！"))
                {
                    qingBiaoInfo.ErrorInfo = result;
                    throw new Exception(qingBiaoInfo.ErrorInfo);
                }

            }
            catch (Exception ex)
            {
                qingBiaoInfo.ErrorInfo = "调用服务出现异常，请联系系统管理员！" + ex.ToString();
                Golobal.Log.Error("调用服务出现异常，请联系系统管理员！", ex);
            }
            return qingBiaoInfo;
        }

        /// <summary>
        /// 系统清单XML，XSD格式验证
        /// </summary>
        /// <param name="QDHandAreaPath"></param>
        /// <param name="FilePath"></param>
        /// <param name="XSDName"></param>
        /// <returns></returns>
        public QingBiaoInfo CheckQDXSD(string QDHandAreaPath,  string FilePath, string XSDName="投标清单.xsd")
        {
            Dictionary<string, string> paramDic = new Dictionary<string, string>();
            paramDic.Add("QDHandAreaPath", QDHandAreaPath);
            paramDic.Add("FilePath", FilePath);
            // XSDName names the schema file and defaults to "投标清单.xsd".
            paramDic.Add("XSDName", XSDName);
            InteraInfo interaInfo = new InteraInfo();
            interaInfo.TaskName = "CheckQDXSD";
            interaInfo.ParamData = JSONHelper.JsonSerializer(paramDic);
            QingBiaoInfo qingBiaoInfo = new QingBiaoInfo();
            string result = "";
            try
            {
                result = ztbCommonProxy.ExecuteZtbTool(interaInfo, 3000);
                if (result.StartsWith("调用服务出现异常，请联系系统管理员！"))
                {
                    // Long errors are cut to 300 characters plus "...": a 450-character result
                    // becomes 303 characters before it is thrown.
                    if (result.Length > 300)
                        result = result.Substring(0,300) + "...";
                    qingBiaoInfo.ErrorInfo = result;
                    throw new Exception(qingBiaoInfo.ErrorInfo);
                }

            }
            catch (Exception ex)
            {
                qingBiaoInfo.ErrorInfo = "调用服务出现异常，请联系系统管理员！" + ex.ToString();
                Golobal.Log.Error("调用服务出现异常，请联系系统管理员！", ex);
            }
            return qingBiaoInfo;
        }
    }
        
}
