/*
 * Builds CommitDataEnity records that describe this machine and its check results, and passes them
 * to CommitData.CollectData. Both report methods fill the same control, machine and custom fields
 * from DeviceInfo.Instance(), DetectionContext.Instance, application settings and the registry
 * helper. They differ in message type, and ReportCheckResults also fills a Detail section from a
 * dictionary of named boolean results. If building or sending throws, each method logs it, sets a
 * different message type, puts the exception's stack trace in StatusCode and sends the partly
 * filled entity again; if that second send also fails, it is only logged.
 */
namespace SecurityCheck
{
    using lR2KGa6nQfEUU6ykRa;
    using log4net;
    using MessageObject;
    using MessageObject.Bizlogic;
    using MessageObject.DateBean;
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    internal class DetectionReporter
    {
        /// <summary>
        /// Set in the static constructor from a fixed logger name, not from the type.
        /// </summary>
        protected static readonly ILog Log;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReportEnvironment(object state)
        {
            // Created outside the try so the catch block can send the same entity, with whatever
            // fields were already set.
            CommitDataEnity entity = new CommitDataEnity();
            try
            {
                // Uses the same date format string as ReportCheckResults.
                entity.Control.Date = DateTime.Now.ToString(StringDecoder.ikhQPQs4TM(0x28ec));
                entity.Control.MsgType = StringDecoder.ikhQPQs4TM(0x28f2);
                // Empty on success; only the catch path puts text here.
                entity.Control.StatusCode = "";
                // DeviceInfo.Instance() is called again for each machine field.
                entity.Machine.EpGuid = DeviceInfo.Instance().EpGuid;
                entity.Machine.IP = DeviceInfo.Instance().IP;
                entity.Machine.CpuID = DeviceInfo.Instance().CpuID;
                entity.Machine.DiskID = DeviceInfo.Instance().DiskID;
                entity.Machine.MAC = DeviceInfo.Instance().MAC;
                entity.Machine.OS = DeviceInfo.Instance().OS;
                entity.Machine.CpuBit = DeviceInfo.Instance().CpuBit;
                // AppSettings returns null for a missing key, so area can be sent as null and no
                // exception is raised.
                entity.Custom.area = ConfigurationManager.AppSettings[StringDecoder.ikhQPQs4TM(0xe22)];
                entity.Custom.version = DetectionContext.Instance.AppVersion;
                entity.Custom.PRODUCT_NAME_EN = DetectionContext.Instance.PRODUCT_NAME_EN;
                // If the component assembly cannot be loaded, LoadFile throws here and the report
                // takes the error path.
                entity.Custom.epcaVersion = GetComponentVersion().ToString();
                entity.Custom.lastCheckTime = RegHelper.GetLoadRecTime();
                CommitData.CollectData(entity);
            }
            catch (Exception exception)
            {
                Log.Error(StringDecoder.ikhQPQs4TM(0x28fa), exception);
                try
                {
                    entity.Control.MsgType = StringDecoder.ikhQPQs4TM(0x2912);
                    entity.Control.StatusCode = exception.StackTrace.ToString();
                    CommitData.CollectData(entity);
                }
                catch (Exception exception2)
                {
                    Log.Error(StringDecoder.ikhQPQs4TM(0x291a), exception2);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Version GetComponentVersion() =>
    Assembly.LoadFile(Application.StartupPath + StringDecoder.ikhQPQs4TM(0x2934)).GetName().Version;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ReportCheckResults(Dictionary<string, bool> results)
        {
            CommitDataEnity entity = new CommitDataEnity();
            try
            {
                entity.Control.Date = DateTime.Now.ToString(StringDecoder.ikhQPQs4TM(0x28ec));
                entity.Control.MsgType = StringDecoder.ikhQPQs4TM(0x295e);
                entity.Control.StatusCode = "";
                entity.Machine.EpGuid = DeviceInfo.Instance().EpGuid;
                entity.Machine.IP = DeviceInfo.Instance().IP;
                entity.Machine.CpuID = DeviceInfo.Instance().CpuID;
                entity.Machine.DiskID = DeviceInfo.Instance().DiskID;
                entity.Machine.MAC = DeviceInfo.Instance().MAC;
                entity.Machine.OS = DeviceInfo.Instance().OS;
                entity.Machine.CpuBit = DeviceInfo.Instance().CpuBit;
                entity.Detail.RegCheck = results[StringDecoder.ikhQPQs4TM(0x2966)];
                entity.Detail.SSLCheck = results[StringDecoder.ikhQPQs4TM(0x297a)];
                entity.Detail.TimeCheck = results[StringDecoder.ikhQPQs4TM(0x298e)];
                // Each optional result is copied only when its key is present; otherwise that
                // Detail field keeps its default.
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x29a4)))
                {
                    entity.Detail.CheckAddWebSite = results[StringDecoder.ikhQPQs4TM(0x29a4)];
                }
                entity.Detail.WebSafeSet = results[StringDecoder.ikhQPQs4TM(0x29c6)];
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x29de)))
                {
                    entity.Detail.CheckDeviceNum = results[StringDecoder.ikhQPQs4TM(0x29de)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x29fe)))
                {
                    entity.Detail.CheckSignnatureControl = results[StringDecoder.ikhQPQs4TM(0x29fe)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2a2e)))
                {
                    entity.Detail.CheckDecryptControl = results[StringDecoder.ikhQPQs4TM(0x2a2e)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2a58)))
                {
                    entity.Detail.CheckKeyControl = results[StringDecoder.ikhQPQs4TM(0x2a58)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2a7a)))
                {
                    entity.Detail.CheckRootControl = results[StringDecoder.ikhQPQs4TM(0x2a7a)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2a9e)))
                {
                    entity.Detail.CheckUnitInit = results[StringDecoder.ikhQPQs4TM(0x2a9e)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2abc)))
                {
                    entity.Detail.CheckInitCheck = results[StringDecoder.ikhQPQs4TM(0x2abc)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2adc)))
                {
                    entity.Detail.CheckSignData = results[StringDecoder.ikhQPQs4TM(0x2adc)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2afa)))
                {
                    entity.Detail.CheckEncrypt = results[StringDecoder.ikhQPQs4TM(0x2afa)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2b16)))
                {
                    entity.Detail.CheckCertValidDate = results[StringDecoder.ikhQPQs4TM(0x2b16)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2b3e)))
                {
                    entity.Detail.SignatureCheck = results[StringDecoder.ikhQPQs4TM(0x2b3e)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2b5e)))
                {
                    entity.Detail.CoreDllCheck = results[StringDecoder.ikhQPQs4TM(0x2b5e)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2b7a)))
                {
                    entity.Detail.FIPSCheck = results[StringDecoder.ikhQPQs4TM(0x2b7a)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2b90)))
                {
                    entity.Detail.WordSaveAsPdfCheck = results[StringDecoder.ikhQPQs4TM(0x2b90)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2bb8)))
                {
                    entity.Detail.CommonFontCheck = results[StringDecoder.ikhQPQs4TM(0x2bb8)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2bda)))
                {
                    entity.Detail.CheckCAProjectNum = results[StringDecoder.ikhQPQs4TM(0x2bda)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2c00)))
                {
                    entity.Detail.CheckTimeEnvironment = results[StringDecoder.ikhQPQs4TM(0x2c00)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2c2c)))
                {
                    entity.Detail.CheckIEVersion = results[StringDecoder.ikhQPQs4TM(0x2c2c)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2c4c)))
                {
                    entity.Detail.CheckAudioExist = results[StringDecoder.ikhQPQs4TM(0x2c4c)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2c6e)))
                {
                    entity.Detail.CheckVideoExist = results[StringDecoder.ikhQPQs4TM(0x2c6e)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2c90)))
                {
                    entity.Detail.CheckNetSpeed = results[StringDecoder.ikhQPQs4TM(0x2c90)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2cae)))
                {
                    entity.Detail.CheckCardVersion = results[StringDecoder.ikhQPQs4TM(0x2cae)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2cd2)))
                {
                    entity.Detail.CheckSysVersion = results[StringDecoder.ikhQPQs4TM(0x2cd2)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2cf4)))
                {
                    // Four different keys write CheckEpdriver, and each present key overwrites the
                    // value before it. If the first is true and the last is false, the field ends
                    // up false.
                    entity.Detail.CheckEpdriver = results[StringDecoder.ikhQPQs4TM(0x2cf4)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2d12)))
                {
                    entity.Detail.CheckEpdriver = results[StringDecoder.ikhQPQs4TM(0x2d12)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2d28)))
                {
                    entity.Detail.CheckEpdriver = results[StringDecoder.ikhQPQs4TM(0x2d28)];
                }
                if (results.ContainsKey(StringDecoder.ikhQPQs4TM(0x2d52)))
                {
                    entity.Detail.CheckEpdriver = results[StringDecoder.ikhQPQs4TM(0x2d52)];
                }
                // A required key read last among the Detail fields, so if it is missing, every
                // earlier Detail field is already set in the error report.
                entity.Detail.ENDTHREAD = results[StringDecoder.ikhQPQs4TM(0x2d74)];
                // The custom fields are set after the Detail section, so any failure above leaves
                // them unset in the error report.
                entity.Custom.PRODUCT_NAME_EN = DetectionContext.Instance.PRODUCT_NAME_EN;
                entity.Custom.area = ConfigurationManager.AppSettings[StringDecoder.ikhQPQs4TM(0xe22)];
                entity.Custom.version = DetectionContext.Instance.AppVersion;
                entity.Custom.epcaVersion = GetComponentVersion().ToString();
                entity.Custom.lastCheckTime = RegHelper.GetLoadRecTime();
                CommitData.CollectData(entity);
            }
            catch (Exception exception)
            {
                // The same log message is used for this failure and for a failed second send
                // below.
                Log.Error(StringDecoder.ikhQPQs4TM(0x2d8a), exception);
                try
                {
                    entity.Control.MsgType = StringDecoder.ikhQPQs4TM(0x2da6);
                    // The stack trace of the original failure goes into StatusCode, taking the
                    // place of the empty string set earlier.
                    entity.Control.StatusCode = exception.StackTrace.ToString();
                    CommitData.CollectData(entity);
                }
                catch (Exception exception2)
                {
                    Log.Error(StringDecoder.ikhQPQs4TM(0x2d8a), exception2);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static DetectionReporter()
        {
            // A fixed name is used here, where IPCHelper names its logger after its own type.
            Log = LogManager.GetLogger(StringDecoder.ikhQPQs4TM(0x2dae));
        }
    }
}
