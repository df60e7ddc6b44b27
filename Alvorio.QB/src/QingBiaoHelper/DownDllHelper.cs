/*
 * Keeps downloaded plugin DLLs current: each updater reads the local file version with GetVersion,
 * compares it to the version a download service reports with CompareVersion, and only when the
 * server's is newer fetches a base64 zip payload, writes it under the application base directory,
 * extracts it and deletes the zip. DownQDPDFWriterDlg checks four DLLs for one area in a single
 * service call, while the other updaters each handle one DLL in two calls, a query first and a
 * fetch second. Every updater, and ZipFileOperate, catches any exception and writes it to the log
 * file instead of rethrowing.
 */
using System;
using Alvorio.ZTBIntelligentEvaluation.Common;
using System.IO;
using System.Collections.Generic;
using Alvorio.QB.QingBiaoModel;
using System.Linq;
using DSkin.DirectUI;
using Alvorio.QB.QingBiaoService;
using System.Diagnostics;

namespace Alvorio.QB.QingBiaoHelper
{
    public class DownDllHelper
    {
        /// <summary>
        /// 下载清标插件
        /// </summary>
        public static void DownQDPDFWriterDlg()
        {
            try
            {
                //区划代码不优先，因为dll比较独立，如果有一个地方区划代码一样那么就更新（目前的解决方案）
                string downDllAreaCode = string.IsNullOrEmpty(GlobalQingBiao.gPro.DllAreaCode) ? GlobalQingBiao.gPro.AreaCode : GlobalQingBiao.gPro.DllAreaCode;
                // Takes the first configured entry whose AreaCode matches; if none does, nothing
                // is downloaded and only a log line is written.
                var qbInfo = GlobalQingBiao.gInfo.listQingBiaoInfo.Where(p => p.AreaCode == downDllAreaCode).FirstOrDefault();
                if (qbInfo != null)
                {
                    string version1 = GetVersion(AppDomain.CurrentDomain.BaseDirectory + "plugins\\" + qbInfo.AreaCode + "Alvorio.KF11b.DQTool.Reporting.Plugin.dll");
                    string version2 = GetVersion(AppDomain.CurrentDomain.BaseDirectory + "\\Alvorio.PingBiao.QingBiao.dll");
                    string version3 = GetVersion(AppDomain.CurrentDomain.BaseDirectory + "\\Alvorio.ZTB.Core.dll");
                    string version4 = GetVersion(AppDomain.CurrentDomain.BaseDirectory + "\\AlvorioXSDCheck.dll");
                    //版本比较
                    bool isA =CompareVersion(qbInfo.DllVersion, version1);
                    // Each flag is true when the server version in qbInfo is newer than the local
                    // one, or when either string is empty.
                    bool isB = CompareVersion(qbInfo.PingBiaoQingBiaoVersion, version2);
                    bool isC = CompareVersion(qbInfo.ZTBCoreVersion, version3);
                    bool isD= CompareVersion(qbInfo.XsdCheckVersion, version4);
                    // One request covers all four DLLs and is made only if at least one is
                    // outdated; payloads for up-to-date DLLs are ignored.
                    if ( isA||isB||isC || isD)
                    {
                        Service_DownQB down = new Service_DownQB(new Dictionary<string, object>() { { "AreaCode", qbInfo.AreaCode } });
                        // .Result blocks the calling thread until the service finishes; a false
                        // result skips all extraction, and a faulted task throws into the outer
                        // catch.
                        if (down.GetTask().Result)
                        {
                            // Every returned item is unpacked in turn, into the same target
                            // folders, for each flag that is set.
                            foreach (var item in down.DllInfos)
                            {
                                if (isA)
                                {
                                    byte[] bytes = Convert.FromBase64String(item.Base64);
                                    // The area plugin goes into the plugins folder; the other
                                    // three payloads below are extracted into the base directory
                                    // itself.
                                    ZipFileOperate(AppDomain.CurrentDomain.BaseDirectory + "qb_plugins_" + qbInfo.AreaCode + ".zip", AppDomain.CurrentDomain.BaseDirectory + "plugins\\", bytes);
                                }
                                if (isB)
                                {
                                    byte[] bytes = Convert.FromBase64String(item.PingBiaoQingBiaoInfo);
                                    ZipFileOperate(AppDomain.CurrentDomain.BaseDirectory + "DQTool_PingBiao.zip", AppDomain.CurrentDomain.BaseDirectory, bytes);
                                    
                                }

                                if (isC)
                                {
                                    byte[] bytes = Convert.FromBase64String(item.ZTBCoreInfo);
                                    ZipFileOperate(AppDomain.CurrentDomain.BaseDirectory + "DQTool_ZTBCore.zip", AppDomain.CurrentDomain.BaseDirectory, bytes);
                                }
                                if (isD)
                                {
                                    byte[] bytes = Convert.FromBase64String(item.XsdCheckInfo);
                                    ZipFileOperate(AppDomain.CurrentDomain.BaseDirectory + "Alvorio_XsdCheck.zip", AppDomain.CurrentDomain.BaseDirectory, bytes);
                                }
                              
                              
                                
                            }
                        } 
                    }
                }
                else
                {
                    Log.Write2LogFiles("没有找到清标对应的地区代码");
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("下载清标插件报错：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// 清标插件解压与删除
        /// </summary>
        /// <param name="zipPath">清标插件名称</param>
        /// <param name="unZipPath">解压路径</param>
        /// <param name="c">数据流</param>
        public static void ZipFileOperate(string zipPath, string unZipPath, byte[] c)
        {
            try
            {
                // The zip is written first, extracted, then deleted; if writing or extracting
                // throws, the delete is skipped and the zip file stays on disk.
                File.WriteAllBytes(zipPath, c);
                ZipFile.UnZipFile(zipPath, unZipPath, "");
                File.Delete(zipPath);
            }
            catch (Exception e)
            {
                // Errors are logged and swallowed, so a failing payload in DownQDPDFWriterDlg does
                // not stop the remaining ones.
                Log.Write2LogFiles("下载文件：" + zipPath + " 报错：" + e.Message + Environment.NewLine + e.StackTrace);
            }
        }

        /// <summary>
        /// 下载评标清标插件
        /// </summary>
        public static void DownPingBiaoQingBiao()
        {
            try
            {
                Service_DownPingBiaoQingBiao down = new Service_DownPingBiaoQingBiao(new Dictionary<string, object> ());
                down.isWithOutCnt = "1"; //采用查询模式
                string version = GetVersion(AppDomain.CurrentDomain.BaseDirectory + "\\Alvorio.PingBiao.QingBiao.dll");
                // Only the version is read from the first request; the fetch below runs only when
                // that version is newer than the local DLL, or when either version string is
                // empty.
                if (down.GetTask().Result && CompareVersion(down.PingBiaoQingBiaoVersion, version))
                {
                    // A fresh instance is made rather than reusing the query one, so the second
                    // request carries an empty isWithOutCnt.
                    down = new Service_DownPingBiaoQingBiao(new Dictionary<string, object>());
                    down.isWithOutCnt = ""; //产生新鉴权
                    if(down.GetTask().Result)
                    {
                        byte[] bytes = Convert.FromBase64String(down.PingBiaoQingBiaoInfo);
                        string zipPath = AppDomain.CurrentDomain.BaseDirectory + "DQTool_PingBiao.zip";
                        // This writes, extracts and deletes inline instead of calling
                        // ZipFileOperate, so an extraction failure lands in the outer catch and
                        // leaves DQTool_PingBiao.zip behind.
                        File.WriteAllBytes(zipPath, bytes);
                        ZipFile.UnZipFile(zipPath, AppDomain.CurrentDomain.BaseDirectory, "");
                        File.Delete(zipPath);
                    }
                }
                
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("下载评标清标插件报错：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// 下载ZTBCore插件
        /// </summary>
        public static void DownZTBCore()
        {
            try
            {
                Service_DownZTBCore down = new Service_DownZTBCore(new Dictionary<string, object>());
                down.isWithOutCnt = "1"; //采用查询模式
                string version = GetVersion(AppDomain.CurrentDomain.BaseDirectory + "\\Alvorio.ZTB.Core.dll");
                // Same query-then-fetch sequence as DownPingBiaoQingBiao, against
                // Alvorio.ZTB.Core.dll.
                if (down.GetTask().Result && CompareVersion(down.ZTBCoreVersion, version))
                {
                    down = new Service_DownZTBCore(new Dictionary<string, object>());
                    down.isWithOutCnt = ""; //产生新鉴权
                    if (down.GetTask().Result)
                    {
                        byte[] bytes = Convert.FromBase64String(down.ZTBCoreInfo);
                        string zipPath = AppDomain.CurrentDomain.BaseDirectory + "DQTool_ZTBCore.zip";
                        File.WriteAllBytes(zipPath, bytes);
                        ZipFile.UnZipFile(zipPath, AppDomain.CurrentDomain.BaseDirectory, "");
                        File.Delete(zipPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("下载ZTBCore报错：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// 下载EpointXSDCheck插件
        /// </summary>
        public static void DownAlvorioXSDCheck()
        {
            try
            {
                Service_DownXSD down = new Service_DownXSD(new Dictionary<string, object>());
                down.isWithOutCnt = "1"; //采用查询模式
                string version = GetVersion(AppDomain.CurrentDomain.BaseDirectory + "\\AlvorioXSDCheck.dll");
                // Same sequence again for AlvorioXSDCheck.dll, using XSDVersion for the comparison
                // and XSDInfo as the payload.
                if (down.GetTask().Result && CompareVersion(down.XSDVersion, version))
                {
                    down = new Service_DownXSD(new Dictionary<string, object>());
                    down.isWithOutCnt = ""; 
                    if (down.GetTask().Result)
                    {
                        byte[] bytes = Convert.FromBase64String(down.XSDInfo);
                        string zipPath = AppDomain.CurrentDomain.BaseDirectory + "Alvorio_XsdCheck.zip";
                        File.WriteAllBytes(zipPath, bytes);
                        ZipFile.UnZipFile(zipPath, AppDomain.CurrentDomain.BaseDirectory, "");
                        File.Delete(zipPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("下载EpointXSDCheck报错：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }
        /// <summary>
        /// 下载清标工具安标插件
        /// </summary>
        public static void DownQBToolAnBiao(string areaCode)
        {
            try
            {
                // The same dictionary is passed to both requests, so the query and the fetch ask
                // for the same area.
                Dictionary<string, object> d = new Dictionary<string, object>() { { "AreaCode", areaCode } };
                Service_DownQBToolAnBiao down = new Service_DownQBToolAnBiao(d);
                down.isWithOutCnt = "1"; //采用查询模式
                // The local version comes from AlvorioAnBiaoCJC.dll; the payload is staged as
                // PDFTemplate.zip and extracted into the base directory.
                string version = GetVersion(AppDomain.CurrentDomain.BaseDirectory + "\\AlvorioAnBiaoCJC.dll");
                if (down.GetTask().Result && CompareVersion(down.AnBiaoVersion, version))
                {
                    down = new Service_DownQBToolAnBiao(d);
                    down.isWithOutCnt = ""; //产生新鉴权
                    if(down.GetTask().Result)
                    {
                        byte[] bytes = Convert.FromBase64String(down.AnBiaoInfo);
                        string zipPath = AppDomain.CurrentDomain.BaseDirectory + "PDFTemplate.zip";
                        File.WriteAllBytes(zipPath, bytes);
                        ZipFile.UnZipFile(zipPath, AppDomain.CurrentDomain.BaseDirectory, "");
                        File.Delete(zipPath);
                    }
                }
                
            }
            catch (Exception ex)
            {
                Log.Write2LogFiles("下载清标工具安标报错：" + ex.Message + Environment.NewLine + ex.StackTrace);
            }
        }


        /// <summary>
        /// 获取文件的版本
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string GetVersion(string path)
        {
            if (File.Exists(path))
            {
               // FileVersion comes from the file's version resource and can be null when the file
               // has none; CompareVersion then treats the null as empty and reports an update.
               return FileVersionInfo.GetVersionInfo(path).FileVersion;
            }
            // A missing file reports the lowest four-part version, so any parsable higher server
            // version triggers a download.
            return "0.0.0.0";
        }

        /// <summary>
        /// 版本比较
        /// </summary>
        /// <param name="v1Num">版本1</param>
        /// <param name="v2Num">版本2</param>
        /// <returns></returns>
        public static bool CompareVersion(string v1Num, string v2Num)
        {
            //检查版本信息是否合法
            try
            {
                //空的话按照不是最新版本处理
                if (string.IsNullOrEmpty(v1Num) || string.IsNullOrEmpty(v2Num))
                {
                    // True here means an update is needed, so a missing version on either side
                    // forces a download.
                    return true;
                }

                ///对字符串进行处理，然后转换成Version对象
                v1Num = v1Num.Replace("-", ".").Replace("rel", "0");
                // Normalises suffixed builds, e.g. 1.2-rel3 becomes 1.2.rel3 and then 1.2.03,
                // which Version reads as 1.2.3.
                v2Num = v2Num.Replace("-", ".").Replace("rel", "0");
                // Version needs two to four numeric parts, so text such as 5 or abc throws and the
                // catch returns false, meaning no update.
                Version v1 = new Version(v1Num);
                Version v2 = new Version(v2Num);
                var r = v1 > v2;
                if (r)
                {
                    return r;
                }
                else
                {
                    return false;
                }
            }
            catch 
            {
                // Any parse failure, including a part outside Int32 range, means no update, the
                // opposite of the empty-string case above.
                return false;
            }
        }
        
    }
}
