/*
 * Builds one detection report from a dictionary of check results keyed by looked-up strings, then
 * hands it to CommitData on a pool thread. QueueReport queues a work item and returns at once. The
 * work item unpacks the dictionary and calls RunReport, which calls SendReport. SendReport fills
 * the control, machine, detail and custom parts of a CommitDataEnity, turning each check's
 * rtnResut into a boolean, and commits it. If any step throws, the partly filled entity is sent
 * again with an error message type and the stack trace as status code, and a second failure is
 * only logged.
 */
using log4net;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using Newtonsoft.Json.Linq;
using log4net.Repository.Hierarchy;
using log4net.Core;
using System.Windows.Forms;
using MessageObject;
using MessageObject.DateBean;
using MessageObject.Bizlogic;
using CommunicationUnits;

namespace EnvironmentCheck
{
    /// <summary>
    /// 检测结果收集
    /// </summary>
    class EnvironmentReporter
    {
        private static string reportName = ResourceStrings.StringLookup.GetString(31642);

        /// <summary>
        /// Data folder under the application's startup directory; ResourceExtractor builds its
        /// target paths with the same looked-up suffix.
        /// </summary>
        private static string dataDirectory = Application.StartupPath + ResourceStrings.StringLookup.GetString(4874);

        /// <summary>
        /// Shared logger, used in this class only by the two catch blocks of SendReport.
        /// </summary>
        protected static readonly ILog Logger = LogManager.GetLogger(ResourceStrings.StringLookup.GetString(31666));

        /// <summary>
        /// 收集结果
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void QueueReport(Dictionary<string,IpcMsg> msg)
        {
            // The dictionary is passed as element 0 of an object array because WaitCallback takes
            // a single object. The caller gets control back before the report is built, and the
            // dictionary is read later on a pool thread, so the caller should not change it after
            // queuing.
            ThreadPool.QueueUserWorkItem(delegate(object m){ RunReport((Dictionary<string, IpcMsg>)((object[])m)[0]); }, new object[] { msg });
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RunReport(Dictionary<string, IpcMsg> m)
        {
            // Does no work of its own; it only forwards to SendReport.
            SendReport(m);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void SendReport(Dictionary<string, IpcMsg> msg)
        {
            // Created outside the try so that the catch block can send again whatever fields were
            // set before the failure.
            CommitDataEnity data = new CommitDataEnity();
            try
            {
                data.Control.Date = DateTime.Now.ToString(ResourceStrings.StringLookup.GetString(30494));
                // The three checks run in order and the last match wins. If the first key is
                // present and the end key is absent, the first type is set. If the first key is
                // absent, the second type is set. Whenever the end key is present, the third type
                // overwrites either one, so both keys present gives the third type.
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30500))  
                    && (!msg.ContainsKey(ResourceStrings.StringLookup.GetString(30538))) )//流程未结束
                {
                    data.Control.MsgType = ResourceStrings.StringLookup.GetString(30580);
                }
                if (!msg.ContainsKey(ResourceStrings.StringLookup.GetString(30500)))//未开启功能检测
                {
                    data.Control.MsgType = ResourceStrings.StringLookup.GetString(30588);
                }
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30538)))//流程结束
                {
                    data.Control.MsgType = ResourceStrings.StringLookup.GetString(30596);
                }
                data.Control.StatusCode = ResourceStrings.StringLookup.GetString(32); //服务端需要输入默认状态码;
                // DeviceInfo.Instance() is called again for each machine field rather than once.
                data.Machine.EpGuid = MessageObject.DeviceInfo.Instance().EpGuid;
                data.Machine.IP = MessageObject.DeviceInfo.Instance().IP;
                data.Machine.CpuID = MessageObject.DeviceInfo.Instance().CpuID;
                data.Machine.DiskID = MessageObject.DeviceInfo.Instance().DiskID;
                data.Machine.MAC = MessageObject.DeviceInfo.Instance().MAC;
                data.Machine.OS = MessageObject.DeviceInfo.Instance().OS;
                data.Machine.CpuBit = MessageObject.DeviceInfo.Instance().CpuBit;

                // These lookups have no ContainsKey guard, so the dictionary must hold these keys.
                // A missing one throws KeyNotFoundException and sends the report down the catch
                // path. Each flag is true only when rtnResut equals the same looked-up comparison
                // string.
                data.Detail.RegCheck = msg[ResourceStrings.StringLookup.GetString(30604)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868));
                data.Detail.SSLCheck = msg[ResourceStrings.StringLookup.GetString(30624)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868));
                data.Detail.TimeCheck = msg[ResourceStrings.StringLookup.GetString(30644)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868));
                // Optional checks are guarded with ContainsKey. When a key is absent, its flag
                // keeps whatever value CommitDataEnity starts with.
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30666)))
                {
                    data.Detail.CheckAddWebSite = msg[ResourceStrings.StringLookup.GetString(30666)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868));
                }
                data.Detail.WebSafeSet = msg[ResourceStrings.StringLookup.GetString(30700)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868));
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30724))) { data.Detail.CheckDeviceNum = msg[ResourceStrings.StringLookup.GetString(30724)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30756))) { data.Detail.CheckSignnatureControl = msg[ResourceStrings.StringLookup.GetString(30756)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30804))) { data.Detail.CheckDecryptControl = msg[ResourceStrings.StringLookup.GetString(30804)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30846))) { data.Detail.CheckKeyControl = msg[ResourceStrings.StringLookup.GetString(30846)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30880))) { data.Detail.CheckRootControl = msg[ResourceStrings.StringLookup.GetString(30880)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30916))) { data.Detail.CheckUnitInit = msg[ResourceStrings.StringLookup.GetString(30916)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30946))) { data.Detail.CheckInitCheck = msg[ResourceStrings.StringLookup.GetString(30946)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30978))) { data.Detail.CheckSignData = msg[ResourceStrings.StringLookup.GetString(30978)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31008))) { data.Detail.CheckEncrypt = msg[ResourceStrings.StringLookup.GetString(31008)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//12
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(17450))) { data.Detail.CheckCertValidDate = msg[ResourceStrings.StringLookup.GetString(17450)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//13
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31036))) { data.Detail.SignatureCheck = msg[ResourceStrings.StringLookup.GetString(31036)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//14
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31068))) { data.Detail.CoreDllCheck = msg[ResourceStrings.StringLookup.GetString(31068)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//15
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31096))) { data.Detail.FIPSCheck = msg[ResourceStrings.StringLookup.GetString(31096)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//16
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31118))) { data.Detail.WordSaveAsPdfCheck = msg[ResourceStrings.StringLookup.GetString(31118)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//17
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31158))) { data.Detail.CommonFontCheck = msg[ResourceStrings.StringLookup.GetString(31158)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//18
                // This is the same key that chooses the message type above, so whenever this flag
                // is set the message type is not the second one.
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30500)))
                {//19
                    data.Detail.CheckCAProjectNum = msg[ResourceStrings.StringLookup.GetString(30500)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868));
                }
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31192))) { data.Detail.CheckTimeEnvironment = msg[ResourceStrings.StringLookup.GetString(31192)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//20
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31236))) { data.Detail.CheckNetSpeed = msg[ResourceStrings.StringLookup.GetString(31236)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//20-网速
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31266))) { data.Detail.CheckAudioExist = msg[ResourceStrings.StringLookup.GetString(31266)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//20-音频
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31300))) { data.Detail.CheckVideoExist = msg[ResourceStrings.StringLookup.GetString(31300)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//20-视频
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31334))) { data.Detail.CheckIEVersion = msg[ResourceStrings.StringLookup.GetString(31334)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//21
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31366))) { data.Detail.CheckCardVersion = msg[ResourceStrings.StringLookup.GetString(31366)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//22
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31402))) { data.Detail.CheckSysVersion = msg[ResourceStrings.StringLookup.GetString(31402)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//23
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31436))) { data.Detail.CheckHKWS = msg[ResourceStrings.StringLookup.GetString(31436)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//24
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31458))) { data.Detail.CheckEpdriver = msg[ResourceStrings.StringLookup.GetString(31458)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//25
                // Three different keys all write CheckEpdriver. When several are present, the
                // later line overwrites the value from the earlier one.
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30538))) { data.Detail.CheckEpdriver = msg[ResourceStrings.StringLookup.GetString(30538)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//25
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(31488))) { data.Detail.CheckEpdriver = msg[ResourceStrings.StringLookup.GetString(31488)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868)); }//25;
                // Also unguarded. If this key is missing, the whole report is sent with the error
                // message type instead.
                data.Detail.ENDTHREAD = msg[ResourceStrings.StringLookup.GetString(3308)].rtnResut.Equals(ResourceStrings.StringLookup.GetString(5868));

                // AppSettings returns null for a key that is not configured, so area can be null.
                data.Custom.area = System.Configuration.ConfigurationManager.AppSettings[ResourceStrings.StringLookup.GetString(16614)];
                data.Custom.version = DetectionContext.Instance.AppVersion;
                data.Custom.PRODUCT_NAME_EN = DetectionContext.Instance.PRODUCT_NAME_EN;
                // Loads an assembly file only to read its version. If that file is missing or
                // cannot be loaded, the exception lands in the catch block.
                data.Custom.epcaVersion = CollectionIpcMessage().ToString();
                data.Custom.lastCheckTime = RegHelper.GetLoadRecTime();
                

                // dogNum comes from the extends of the same result that sets CheckInitCheck, read
                // under a separate looked-up key.
                if (msg.ContainsKey(ResourceStrings.StringLookup.GetString(30946))) { data.Custom.dogNum = msg[ResourceStrings.StringLookup.GetString(30946)].rtnExtends[ResourceStrings.StringLookup.GetString(31522)]; }//22

                CommitData.CollectData(data);
            }
            catch (Exception ex)
            {
                Logger.Error(ResourceStrings.StringLookup.GetString(31538), ex);

                try
                {
                    // Sends the same entity again, keeping every field set before the exception.
                    // It is marked with an error message type, and the stack trace replaces the
                    // default status code.
                    data.Control.MsgType = ResourceStrings.StringLookup.GetString(31564);
                    data.Control.StatusCode = ex.StackTrace.ToString();
                    CommitData.CollectData(data);
                }
                catch(Exception ex2)
                {
                    // A failure while sending the error report is only logged and not rethrown, so
                    // the pool thread ends without further handling.
                    Logger.Error(ResourceStrings.StringLookup.GetString(31572), ex2);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Version CollectionIpcMessage()
        {         
            // Assembly.LoadFile loads the file at the startup path plus a looked-up name into the
            // current process on every call. Only the Version from its assembly name is returned.
            return System.Reflection.Assembly.LoadFile(Application.StartupPath + ResourceStrings.StringLookup.GetString(31600)).GetName().Version;        
        }
    }
}
