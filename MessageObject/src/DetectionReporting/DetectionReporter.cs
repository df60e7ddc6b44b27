/*
 * Builds a CommitDataEnity status record about this machine and the client, then hands it to
 * CommitData.CollectData to send. ReportException sends a "HEART" record. ReportCheckResults sends
 * a "SCANNED" record that also carries a dictionary of boolean check outcomes. Both fill the
 * Control, Machine and Custom sections the same way, from DeviceInfo, the "area" app setting,
 * DetectionContext, the assembly version that getEpcaVersion reads, and RegHelper. If any step
 * inside the try throws, including the send itself, the exception is logged and the same partly
 * filled record is sent once more with a new message type and the stack trace; a second failure is
 * only logged.
 */
using CommunicationUnits;
using MessageObject;
using MessageObject.Bizlogic;
using MessageObject.DateBean;
using log4net;
using System;
using System.Configuration;
using System.Reflection;
using System.Windows.Forms;

namespace DetectionReporting
{
    /// <summary>
    /// 数据采集（统计发送）类（提供各DLL之间使用）
    /// </summary>
    internal class DetectionReporter
    {
        //打印错误日志
        protected static readonly ILog log = LogManager.GetLogger("DetectionReporter");

        /// <summary>
        /// 统计插件启动的数据并发送到统计服务端
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReportException(Object o)
        {
            // The entity is created before the try so that the catch can resend whatever fields
            // were already filled; a failure in this constructor is not caught here.
            CommitDataEnity commitDataEnity = new CommitDataEnity();
            try
            {
                // "HH" is the 24-hour clock, so 13:05 and 01:05 show as 13:05 and
                // 01:05.
                commitDataEnity.Control.Date = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                // The message type for the normal path; the catch replaces it before the resend.
                commitDataEnity.Control.MsgType = "HEART";
                // Empty on the normal path; on failure the catch puts the stack trace here.
                commitDataEnity.Control.StatusCode = "";

                // DeviceInfo.Instance() is called once per field; if it throws, no Machine field
                // from that point on and no Custom field is set before the resend.
                commitDataEnity.Machine.EpGuid = DeviceInfo.Instance().EpGuid;
                commitDataEnity.Machine.IP = DeviceInfo.Instance().IP;
                commitDataEnity.Machine.CpuID = DeviceInfo.Instance().CpuID;
                commitDataEnity.Machine.DiskID = DeviceInfo.Instance().DiskID;
                commitDataEnity.Machine.MAC = DeviceInfo.Instance().MAC;
                commitDataEnity.Machine.OS = DeviceInfo.Instance().OS;
                commitDataEnity.Machine.CpuBit = DeviceInfo.Instance().CpuBit;

                // ConfigurationManager.AppSettings returns null for a missing "area" key rather
                // than throwing, so an absent setting is sent as null.
                commitDataEnity.Custom.area = System.Configuration.ConfigurationManager.AppSettings["area"];
                commitDataEnity.Custom.version = DetectionContext.Instance.AppVersion;
                commitDataEnity.Custom.PRODUCT_NAME_EN = DetectionContext.Instance.PRODUCT_NAME_EN;
                // Throws if pelsaraEPCApp.exe is not in the startup folder; the catch below then
                // resends the partly filled entity.
                commitDataEnity.Custom.epcaVersion = getEpcaVersion().ToString();
                // Set after epcaVersion, so it stays unset in the resend whenever the version
                // lookup throws.
                commitDataEnity.Custom.lastCheckTime = RegHelper.GetLoadRecTime();
                // A failure inside the send itself also lands in the catch, so the record is sent
                // a second time with the changed message type.
                CommitData.CollectData(commitDataEnity);
            }
            catch (Exception ex)
            {
                log.Error("设备数据发送失败：", ex);
                try
                {
                    // The resend keeps every field set before the failure and changes only MsgType
                    // and StatusCode; for example, if DeviceInfo threw on the IP line, EpGuid is
                    // sent, while IP and every later field keep the entity's defaults.
                    commitDataEnity.Control.MsgType = "SUCCESS";
                    // StatusCode carries the stack trace text of the first exception, not its
                    // message.
                    commitDataEnity.Control.StatusCode = ex.StackTrace.ToString();
                    CommitData.CollectData(commitDataEnity);
                }
                catch (Exception ex1)
                {
                    // A failed resend is only logged, so the caller sees neither exception.
                    log.Error("设备数据发送失败：", ex1);
                }
            }
        }


        /// <summary>
        /// 获取PC客户端的版本号
        /// </summary>
        /// <returns>PC客户端的版本号</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static Version getEpcaVersion()
        {
            Assembly asm = Assembly.LoadFile(Application.StartupPath + @"\sgsEPCApp.exe");
            Version ver = asm.GetName().Version;
            return ver;
        }

        /// <summary>
        /// 统计上次检查的数据并发送到统计服务端
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static void ReportCheckResults(System.Collections.Generic.Dictionary<string, bool> dictCollectData)
        {
            // Same layout as ReportException, except that check outcomes go into Detail and the
            // record is marked "SCANNED".
            CommitDataEnity commitDataEnity = new CommitDataEnity();

            try
            {

                commitDataEnity.Control.Date = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
                commitDataEnity.Control.MsgType = "SCANNED";
                commitDataEnity.Control.StatusCode = "";


                commitDataEnity.Machine.EpGuid = DeviceInfo.Instance().EpGuid;
                commitDataEnity.Machine.IP = DeviceInfo.Instance().IP;
                commitDataEnity.Machine.CpuID = DeviceInfo.Instance().CpuID;
                commitDataEnity.Machine.DiskID = DeviceInfo.Instance().DiskID;
                commitDataEnity.Machine.MAC = DeviceInfo.Instance().MAC;
                commitDataEnity.Machine.OS = DeviceInfo.Instance().OS;
                commitDataEnity.Machine.CpuBit = DeviceInfo.Instance().CpuBit;


                // These five keys and ENDTHREAD are read with the indexer, so the dictionary must
                // contain them. A missing key throws KeyNotFoundException and a null dictionary
                // throws NullReferenceException; either sends the record down the failure path
                // with only the detail fields read so far.
                commitDataEnity.Detail.RegCheck = dictCollectData["RegCheck"];
                commitDataEnity.Detail.SSLCheck = dictCollectData["SSLCheck"];
                commitDataEnity.Detail.TimeCheck = dictCollectData["TimeCheck"];
                commitDataEnity.Detail.CheckAddWebSite = dictCollectData["CheckAddWebSite"];
                commitDataEnity.Detail.WebSafeSet = dictCollectData["WebSafeSet"];
                // The remaining checks are optional: when a key is absent, the Detail field keeps
                // whatever default the entity gives it.
                if (dictCollectData.ContainsKey("CheckDeviceNum"))
                {
                    commitDataEnity.Detail.CheckDeviceNum = dictCollectData["CheckDeviceNum"];
                }

                if (dictCollectData.ContainsKey("CheckSignnatureControl"))
                {
                    commitDataEnity.Detail.CheckSignnatureControl = dictCollectData["CheckSignnatureControl"];
                }
                if (dictCollectData.ContainsKey("CheckDecryptControl"))
                {
                    commitDataEnity.Detail.CheckDecryptControl = dictCollectData["CheckDecryptControl"];
                }
                if (dictCollectData.ContainsKey("CheckKeyControl"))
                {
                    commitDataEnity.Detail.CheckKeyControl = dictCollectData["CheckKeyControl"];
                }
                if (dictCollectData.ContainsKey("CheckRootControl"))
                {
                    commitDataEnity.Detail.CheckRootControl = dictCollectData["CheckRootControl"];
                }
                if (dictCollectData.ContainsKey("CheckUnitInit"))
                {
                    commitDataEnity.Detail.CheckUnitInit = dictCollectData["CheckUnitInit"];
                }
                if (dictCollectData.ContainsKey("CheckInitCheck"))
                {
                    commitDataEnity.Detail.CheckInitCheck = dictCollectData["CheckInitCheck"];
                }
                if (dictCollectData.ContainsKey("CheckSignData"))
                {
                    commitDataEnity.Detail.CheckSignData = dictCollectData["CheckSignData"];
                }
                if (dictCollectData.ContainsKey("CheckEncrypt"))
                {
                    commitDataEnity.Detail.CheckEncrypt = dictCollectData["CheckEncrypt"];
                }
                if (dictCollectData.ContainsKey("CheckCertValidDate"))
                {
                    commitDataEnity.Detail.CheckCertValidDate = dictCollectData["CheckCertValidDate"];
                }
                if (dictCollectData.ContainsKey("SignatureCheck"))
                {
                    commitDataEnity.Detail.SignatureCheck = dictCollectData["SignatureCheck"];
                }
                if (dictCollectData.ContainsKey("CoreDllCheck"))
                {
                    commitDataEnity.Detail.CoreDllCheck = dictCollectData["CoreDllCheck"];
                }
                if (dictCollectData.ContainsKey("FIPSCheck"))
                {
                    commitDataEnity.Detail.FIPSCheck = dictCollectData["FIPSCheck"];
                }
                if (dictCollectData.ContainsKey("WordSaveAsPdfCheck"))
                {
                    commitDataEnity.Detail.WordSaveAsPdfCheck = dictCollectData["WordSaveAsPdfCheck"];
                }
                if (dictCollectData.ContainsKey("CommonFontCheck"))
                {
                    commitDataEnity.Detail.CommonFontCheck = dictCollectData["CommonFontCheck"];
                }
                if (dictCollectData.ContainsKey("CheckCAProjectNum"))
                {
                    commitDataEnity.Detail.CheckCAProjectNum = dictCollectData["CheckCAProjectNum"];
                }
                if (dictCollectData.ContainsKey("CheckTimeEnvironment"))
                {
                    commitDataEnity.Detail.CheckTimeEnvironment = dictCollectData["CheckTimeEnvironment"];
                }
                if (dictCollectData.ContainsKey("CheckIEVersion"))
                {
                    commitDataEnity.Detail.CheckIEVersion = dictCollectData["CheckIEVersion"];
                }
                if (dictCollectData.ContainsKey("CheckAudioExist"))
                {
                    commitDataEnity.Detail.CheckAudioExist = dictCollectData["CheckAudioExist"];
                }
                if (dictCollectData.ContainsKey("CheckVideoExist"))
                {
                    commitDataEnity.Detail.CheckVideoExist = dictCollectData["CheckVideoExist"];
                }
                if (dictCollectData.ContainsKey("CheckNetSpeed"))
                {
                    commitDataEnity.Detail.CheckNetSpeed = dictCollectData["CheckNetSpeed"];
                }
                if (dictCollectData.ContainsKey("CheckCardVersion"))
                {
                    commitDataEnity.Detail.CheckCardVersion = dictCollectData["CheckCardVersion"];
                }
                if (dictCollectData.ContainsKey("CheckSysVersion"))
                {
                    commitDataEnity.Detail.CheckSysVersion = dictCollectData["CheckSysVersion"];
                }
                if (dictCollectData.ContainsKey("CheckEpdriver"))
                {
                    commitDataEnity.Detail.CheckEpdriver = dictCollectData["CheckEpdriver"];
                }
                // CheckEpdriver2, 3 and 4 all write the same CheckEpdriver field, so the last key
                // present in this order wins; for example {CheckEpdriver: true, CheckEpdriver3:
                // false} sends false.
                if (dictCollectData.ContainsKey("CheckEpdriver2"))
                {
                    commitDataEnity.Detail.CheckEpdriver = dictCollectData["CheckEpdriver2"];
                }
                if (dictCollectData.ContainsKey("CheckEpdriver3"))
                {
                    commitDataEnity.Detail.CheckEpdriver = dictCollectData["CheckEpdriver3"];
                }
                if (dictCollectData.ContainsKey("CheckEpdriver4"))
                {
                    commitDataEnity.Detail.CheckEpdriver = dictCollectData["CheckEpdriver4"];
                }
                // ENDTHREAD is required and is read after all the optional keys, so if it is
                // missing every check result is already filled but the Custom section below is
                // not.
                commitDataEnity.Detail.ENDTHREAD = dictCollectData["ENDTHREAD"];
                commitDataEnity.Custom.PRODUCT_NAME_EN = DetectionContext.Instance.PRODUCT_NAME_EN;
                commitDataEnity.Custom.area = System.Configuration.ConfigurationManager.AppSettings["area"];
                commitDataEnity.Custom.version = DetectionContext.Instance.AppVersion;
                // As in ReportException, a missing pelsaraEPCApp.exe throws here after all check
                // results are filled, so the "FAILURE" resend still carries them.
                commitDataEnity.Custom.epcaVersion = getEpcaVersion().ToString();
                commitDataEnity.Custom.lastCheckTime = RegHelper.GetLoadRecTime();
                // As in ReportException, a failure in the send itself also triggers one resend.
                CommitData.CollectData(commitDataEnity);
            }
            catch (Exception ex)
            {
                log.Error("设备数据发送失败：", ex);
                try
                {
                    // Same recovery as in ReportException, except that the resend type is
                    // "FAILURE".
                    commitDataEnity.Control.MsgType = "FAILURE";
                    commitDataEnity.Control.StatusCode = ex.StackTrace.ToString();
                    CommitData.CollectData(commitDataEnity);
                }
                catch (Exception ex1)
                {
                    log.Error("设备数据发送失败：", ex1);
                }
            }
        }
    }
}
