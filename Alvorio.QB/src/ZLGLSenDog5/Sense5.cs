/*
 * Finds connected hardware license keys through SlmRuntime, keeps the ones that hold one of the
 * application's license IDs, and checks a requested license's dates before a feature may run. The
 * static constructor builds two wanted-ID lists from the GlobalQingBiao settings. GetSense5Key
 * then opens the runtime with a PIN built by InitPin, enumerates devices, and stores the matching
 * keys in Sense5Keys. IsRegsvredZY, GetNum and GetDWName read that shared list and return 1 while
 * it is empty, so GetSense5Key must run first. ReadValidate and DugeValidate build on IsRegsvredZY
 * and add date and clock checks.
 */
namespace Alvorio.QB.ZLGLSenDog5
{
    using DSkin.Forms;
    using Alvorio.CommonUI.Forms;
    using Alvorio.ZTBIntelligentEvaluation.Common;
    using Alvorio.QB.QingBiaoCommon;
    using Alvorio.QB.QingBiaoModel;
    using Alvorio.QB.QingBiaoService;
    using Alvorio.QB.ZLGLCommon;
    using Alvorio.QB.ZLGLEntity;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;

    public partial class Sense5
    {
        /// <summary>
        /// Keys kept by the latest GetSense5Key run; it is cleared at the start of each run.
        /// </summary>
        private static List<SENSE5_Key> Sense5Keys;
        /// <summary>
        /// Encoded PIN string; every runtime init passes it through InitPin and then StringToHex.
        /// </summary>
        private static string strUser_Pin;

        /// <summary>
        /// Native triple-DES routine that InitPin uses to turn the encoded PIN into its plain form.
        /// </summary>
        [DllImport("crypt.dll", EntryPoint="TDES")]
        private static extern uint TDES(byte[] key, int encrypt, byte[] output, byte[] input, int inputLen);

        /// <summary>
        /// Runs once, on first use of the class. The two key fields are assigned before the license
        /// lists are built, and GlobalQingBiao.gPro and gSet must already be loaded, because
        /// GetLicenseID reads them and may change gSet.LicenseID.
        /// </summary>
        static Sense5()
        {
            Sense5Keys = new List<SENSE5_Key>();
            strUser_Pin = "USER_PIN_PLACEHOLDER";
            // With a null type this call can replace gSet.LicenseID for "52" city codes, and the
            // next call then writes into that chosen object, so the two calls must stay in this
            // order.
            lstZlglLicenseID = GetLicenseID(null);
            lstLNZJZlglLicenseID = GetLicenseID("11");
        }

        /// <summary>
        /// Gathers numeric license IDs from settings. An empty type collects the service codes of
        /// gSet.LicenseID, and any non-empty type takes the ZaoJia path. Each code is parsed with
        /// Convert.ToUInt32, so a non-numeric code throws FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<uint> GetLicenseID(string licenseIDType = null)
        {
            List<uint> list = new List<uint>();
            if (string.IsNullOrEmpty(licenseIDType))
            {
                // For city codes starting with "52", the active LicenseID becomes the first entry
                // with no ZaoJia code, or null when there is none. In that case no ZaoJia ID is
                // added on this path.
                if (GlobalQingBiao.gPro.CityCode.StartsWith("52"))
                {
                    List<ZLGL_Set_LicenseID> collection = GlobalQingBiao.gSet.listLicenseID.Where<ZLGL_Set_LicenseID>(delegate (ZLGL_Set_LicenseID s) {
                        return string.IsNullOrEmpty(s.ZaoJiaServiceCode);
                    }).ToList<ZLGL_Set_LicenseID>();
                    GlobalQingBiao.gSet.LicenseID = (collection.Count > 0) ? collection.First<ZLGL_Set_LicenseID>() : null;
                }
                else if ((GlobalQingBiao.gSet.LicenseID != null) && !string.IsNullOrEmpty(GlobalQingBiao.gSet.LicenseID.ZaoJiaServiceCode))
                {
                    list.Add(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.ZaoJiaServiceCode));
                }
                // The remaining codes are appended in a fixed order, and any code that is empty is
                // skipped. For example, QingBiao "101" and AnBiao "202" with the rest empty give
                // [101, 202].
                if ((GlobalQingBiao.gSet.LicenseID != null) && !string.IsNullOrEmpty(GlobalQingBiao.gSet.LicenseID.QingBiaoServiceCode))
                {
                    list.Add(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.QingBiaoServiceCode));
                }
                if ((GlobalQingBiao.gSet.LicenseID != null) && !string.IsNullOrEmpty(GlobalQingBiao.gSet.LicenseID.AnBiaoServiceCode))
                {
                    list.Add(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoServiceCode));
                }
                if ((GlobalQingBiao.gSet.LicenseID != null) && !string.IsNullOrEmpty(GlobalQingBiao.gSet.LicenseID.AnBiaoSLServiceCode))
                {
                    list.Add(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoSLServiceCode));
                }
                if ((GlobalQingBiao.gSet.LicenseID != null) && !string.IsNullOrEmpty(GlobalQingBiao.gSet.LicenseID.ChengXiKuServiceCode))
                {
                    list.Add(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.ChengXiKuServiceCode));
                }
                if ((GlobalQingBiao.gSet.LicenseID != null) && !string.IsNullOrEmpty(GlobalQingBiao.gSet.LicenseID.AnBiaoJCServiceCode))
                {
                    list.Add(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoJCServiceCode));
                }
                if ((GlobalQingBiao.gSet.LicenseID != null) && !string.IsNullOrEmpty(GlobalQingBiao.gSet.LicenseID.AnBiaoJLServiceCode))
                {
                    list.Add(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoJLServiceCode));
                }
                return list;
            }
            // Other city codes get an empty list here, which GetSense5Key treats as "no
            // constraint".
            if (!GlobalQingBiao.gPro.CityCode.StartsWith("52"))
            {
                return list;
            }
            List<ZLGL_Set_LicenseID> list3 = GlobalQingBiao.gSet.listLicenseID.Where<ZLGL_Set_LicenseID>(delegate (ZLGL_Set_LicenseID s) {
                return !string.IsNullOrEmpty(s.ZaoJiaServiceCode);
            }).ToList<ZLGL_Set_LicenseID>();
            // Copies the ZaoJia code of the first entry that has one into the active LicenseID, or
            // sets "" when none has one. The returned list then holds at most one ID.
            GlobalQingBiao.gSet.LicenseID.ZaoJiaServiceCode = (list3.Count > 0) ? list3.First<ZLGL_Set_LicenseID>().ZaoJiaServiceCode : "";
            if (!string.IsNullOrEmpty(GlobalQingBiao.gSet.LicenseID.ZaoJiaServiceCode))
            {
                list.Add(Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.ZaoJiaServiceCode));
            }
            return list;
        }

        /// <summary>
        /// Rebuilds the PIN from its Base64 form. The decoded data must be at least 32 bytes long,
        /// since it is indexed up to [31] and also from its end.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string InitPin(string strPin)
        {
            byte[] buffer = Convert.FromBase64String(strPin);
            byte[] input = new byte[0x10];
            byte[] output = new byte[0x20];
            byte[] buffer4 = new byte[0x20];
            // The 16-byte TDES key is the last 16 decoded bytes XORed with the first 16.
            for (int i = 0; i < 0x10; i++)
            {
                input[i] = (byte) (buffer[buffer.Length - 0x10 + i] ^ buffer[i]);
            }
            // Each of the 32 data bytes is (buffer[j] - j) XOR key[j % 16], truncated to a byte.
            // For example, buffer[5] = 3 gives -2, whose low byte is 0xFE, before the XOR.
            for (int j = 0; j < output.Length; j++)
            {
                output[j] = (byte) ((buffer[j] - j) ^ input[j % 0x10]);
            }
            uint encrypt = Convert.ToUInt32(0);
            uint inputLen = Convert.ToUInt32(output.Length);
            TDES(input, Convert.ToInt32(encrypt), buffer4, output, Convert.ToInt32(inputLen));
            // The 32-byte result is read as text, and callers feed it to StringToHex, so it must
            // be hex digits.
            return Encoding.Default.GetString(buffer4);
        }

        /// <summary>
        /// Tests only that the runtime initializes. It returns the runtime's error code, or 0 on
        /// success.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint IsS5ServiceOK()
        {
            ST_INIT_PARAM initParam = default(ST_INIT_PARAM);
            initParam.password = StringToHex(InitPin(strUser_Pin));
            initParam.version = 2;
            uint num = SlmRuntime.EPslm_init(ref initParam);
            if (num != Convert.ToUInt32(0))
            {
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Rebuilds Sense5Keys. It returns 1 when init fails, 2 when device enumeration fails, 3
        /// when any device's license list fails to load, and 4 when no device matches. Otherwise it
        /// returns GetDWName's result, so differing unit names across keys give 5.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetSense5Key(callback pfn)
        {
            Sense5Keys.Clear();
            ST_INIT_PARAM initParam = default(ST_INIT_PARAM);
            // A non-null callback is registered with the runtime by setting flag to 1.
            if (pfn != null)
            {
                initParam.flag = 1;
                initParam.pfn = pfn;
            }
            initParam.version = 2;
            initParam.password = StringToHex(InitPin(strUser_Pin));
            uint num = SlmRuntime.EPslm_init(ref initParam);
            if (num != Convert.ToUInt32(0))
            {
                return 1;
            }
            IntPtr devicePtr = IntPtr.Zero;
            num = SlmRuntime.EPslm_enum_device(ref devicePtr);
            if (num != Convert.ToUInt32(0))
            {
                return 2;
            }
            // The runtime returns a JSON array of device descriptors; each one is passed as-is to
            // the license enumeration.
            JArray array = (JArray) JsonConvert.DeserializeObject(Marshal.PtrToStringAnsi(devicePtr));
            for (int num3 = 0; num3 < array.Count; num3++)
            {
                string dT = array[num3].ToString();
                IntPtr licensePtr = IntPtr.Zero;
                num = SlmRuntime.EPslm_enum_license_id(dT, ref licensePtr);
                if (num != Convert.ToUInt32(0))
                {
                    return 3;
                }
                List<uint> is2 = GetLicenseIDlist(Marshal.PtrToStringAnsi(licensePtr));
                bool flag = true;
                // A device matches a list when it holds at least one ID from that list, and an
                // empty list always matches. For example, wanted [A, B] and device [B] gives a
                // miss count of 1, not 2, so flag stays true.
                if (lstZlglLicenseID.Count > 0)
                {
                    int num4 = 0;
                    lstZlglLicenseID.ForEach(delegate (uint s_11) {
                        if (!is2.Contains(s_11))
                        {
                            num4++;
                        }
                    });
                    if (num4 == lstZlglLicenseID.Count)
                    {
                        flag = false;
                    }
                }
                bool flag2 = true;
                if (lstLNZJZlglLicenseID.Count > 0)
                {
                    int num5 = 0;
                    lstLNZJZlglLicenseID.ForEach(delegate (uint s_11) {
                        if (!is2.Contains(s_11))
                        {
                            num5++;
                        }
                    });
                    if (num5 == lstLNZJZlglLicenseID.Count)
                    {
                        flag2 = false;
                    }
                }
                // The device is dropped only when it fails both lists. The native license buffer
                // is freed on both branches.
                if (!flag && !flag2)
                {
                    SlmRuntime.EPslm_free(licensePtr);
                }
                else
                {
                    // KEY_GUID is stored as text and also as hex bytes, and the bytes later serve
                    // as the login serial.
                    string str3 = array[num3].SelectToken("KEY_GUID").ToString();
                    string str4 = array[num3].SelectToken("SHELL_INFO").SelectToken("SHELL_NUM").ToString();
                    byte[] keyNum = StringToHex(str3);
                    SENSE5_Key key = new SENSE5_Key();
                    key.KeyGuid = str3;
                    key.KeyShellnum = str4;
                    key.KeyNum = keyNum;
                    key.lstLicenseID = is2;
                    Sense5Keys.Add(key);
                    SlmRuntime.EPslm_free(licensePtr);
                }
            }
            // Device JSON is released only after the loop, because each array element was parsed
            // from it.
            SlmRuntime.EPslm_free(devicePtr);
            if (Sense5Keys.Count > 0)
            {
                string dwmc = "";
                uint num6 = GetDWName(ref dwmc);
                if (num6 != Convert.ToUInt32(0))
                {
                    return (int) num6;
                }
                return 0;
            }
            return 4;
        }

        /// <summary>
        /// Logs in to the given license on any stored key that lists it. It returns 0 on the first
        /// successful login and 1 when no keys are stored. Otherwise the result comes from the last
        /// key examined: 2 if that key lacks the ID, or the login error if it had the ID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint IsRegsvredZY(uint LicID)
        {
            if (Sense5Keys.Count == 0)
            {
                return 1;
            }
            uint rv = 0;
            foreach (SENSE5_Key key in Sense5Keys)
            {
                if (key.lstLicenseID.Contains(LicID))
                {
                    rv = 1;
                    LogInKey(LicID, key.KeyNum, ref rv);
                    if (rv != Convert.ToUInt32(0))
                    {
                        continue;
                    }
                    return 0;
                }
                // Any key without the ID overwrites an earlier login error. For example, key 1
                // fails login with 7 and key 2 lacks the ID, so the result is 2.
                rv = 2;
            }
            return rv;
        }

        /// <summary>
        /// Turns pairs of hex digits into bytes, so "0A1f" gives {0x0A, 0x1F}. An odd trailing
        /// character is ignored, and non-hex characters throw FormatException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static byte[] StringToHex(string HexString)
        {
            byte[] buffer = new byte[HexString.Length / 2];
            for (int i = 0; i < buffer.Length; i++)
            {
                buffer[i] = Convert.ToByte(HexString.Substring(i * 2, 2), 0x10);
            }
            return buffer;
        }

        /// <summary>
        /// Logs in to one key chosen by its serial bytes. The handle is returned, and the runtime
        /// status goes into rv. GetDWName passes license 0 to reach the key's user data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static uint LogInKey(uint license_id, byte[] sn, ref uint rv)
        {
            ST_LOGIN_PARAM loginParam = default(ST_LOGIN_PARAM);
            // The runtime gets the structure's own size in this field.
            loginParam.size = (uint) Marshal.SizeOf(loginParam);
            loginParam.license_id = license_id;
            loginParam.login_mode = 1;
            loginParam.login_flag = 8;
            loginParam.sn = sn;
            uint pHandle = 0;
            IntPtr auxData = IntPtr.Zero;
            rv = SlmRuntime.EPslm_login(ref loginParam, INFO_FORMAT_TYPE.STRUCT, ref pHandle, auxData);
            return pHandle;
        }

        /// <summary>
        /// Returns all stored shell numbers joined by "|" in list order, for example "S1|S2", plus
        /// the GUID of the first key only.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetNum(ref string strShellnum, ref string strLoclId)
        {
            if (Sense5Keys.Count == 0)
            {
                return 1;
            }
            string[] str = Sense5Keys.Select<SENSE5_Key, string>(delegate (SENSE5_Key s) {
                return s.KeyShellnum;
            }).ToArray<string>();
            strShellnum = string.Join("|", str);
            strLoclId = Sense5Keys[0].KeyGuid;
            return 0;
        }

        /// <summary>
        /// Applies an update file to the key with serial SN. It returns the first non-zero ERROR
        /// value from the JSON result array, or 0 when all entries report 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint DownLoadD2c(string SN, string D2cFile)
        {
            IntPtr resultPtr = IntPtr.Zero;
            SlmRuntime.EPslm_update_ex(StringToHex(SN), D2cFile, ref resultPtr);
            JArray array = (JArray) JsonConvert.DeserializeObject(Marshal.PtrToStringAnsi(resultPtr));
            for (int i = 0; i < array.Count; i++)
            {
                string pHex = array[i].SelectToken("ERROR").ToString();
                if (pHex != Convert.ToString(0))
                {
                    SlmRuntime.EPslm_free(resultPtr);
                    return uint.Parse(pHex);
                }
            }
            SlmRuntime.EPslm_free(resultPtr);
            return 0;
        }

        /// <summary>
        /// Maps each device's LIC_INFO.KEY_GUID to its SN. Any init or enumeration failure gives an
        /// empty dictionary. Dictionary.Add throws if two devices report the same GUID.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Dictionary<string, string> EnumKey()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            ST_INIT_PARAM initParam = default(ST_INIT_PARAM);
            initParam.password = StringToHex(InitPin(strUser_Pin));
            initParam.version = 2;
            if (SlmRuntime.EPslm_init(ref initParam) != Convert.ToUInt32(0))
            {
                return dictionary;
            }
            IntPtr devicePtr = IntPtr.Zero;
            if (SlmRuntime.EPslm_enum_device(ref devicePtr) != Convert.ToUInt32(0))
            {
                return dictionary;
            }
            JArray array = (JArray) JsonConvert.DeserializeObject(Marshal.PtrToStringAnsi(devicePtr));
            for (int i = 0; i < array.Count; i++)
            {
                string key = array[i].SelectToken("SN").ToString();
                string str3 = array[i].SelectToken("LIC_INFO").SelectToken("KEY_GUID").ToString();
                dictionary.Add(str3, key);
            }
            SlmRuntime.EPslm_free(devicePtr);
            return dictionary;
        }

        /// <summary>
        /// Converts a Unix timestamp in seconds to a short date string. Appending seven zeros
        /// multiplies the seconds by 10^7 to get ticks, so "86400" adds one day to the epoch.
        /// IsCut1Day subtracts one day.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetTime(string timeStamp, bool IsCut1Day = false)
        {
            DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(0x7b2, 1, 1));
            long ticks = long.Parse(timeStamp + "0000000");
            if (IsCut1Day)
            {
                ticks -= TimeSpan.TicksPerDay;
            }
            TimeSpan span = new TimeSpan(ticks);
            return time.Add(span).ToShortDateString();
        }

        /// <summary>
        /// Reads a 100-byte unit name from each key's ROM user data. It stops at the first error
        /// with the runtime code, or returns 4 for no data, 2 for under 100 bytes and 3 for a
        /// failed read. Dwmc ends up holding the last key's name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint GetDWName(ref string Dwmc)
        {
            List<string> source = new List<string>();
            uint num = 0;
            uint size = 0;
            if (Sense5Keys.Count == 0)
            {
                return 1;
            }
            foreach (SENSE5_Key key in Sense5Keys)
            {
                byte[] buf = new byte[0x64];
                uint pHandle = LogInKey(0, key.KeyNum, ref num);
                if (num != Convert.ToUInt32(0))
                {
                    return num;
                }
                num = SlmRuntime.EPslm_user_data_getsize(pHandle, LIC_USER_DATA_TYPE.ROM, ref size);
                if (num != Convert.ToUInt32(0))
                {
                    SlmRuntime.EPslm_logout(pHandle);
                    return num;
                }
                // Each early exit logs out first, so no handle stays open on these paths.
                if (size == 0)
                {
                    SlmRuntime.EPslm_logout(pHandle);
                    return 4;
                }
                if (size < 0x64)
                {
                    SlmRuntime.EPslm_logout(pHandle);
                    return 2;
                }
                num = SlmRuntime.EPslm_user_data_read(pHandle, LIC_USER_DATA_TYPE.ROM, buf, 0, 0x64);
                if (num != Convert.ToUInt32(0))
                {
                    SlmRuntime.EPslm_logout(pHandle);
                    return 3;
                }
                // Trim(new char[1]) removes padding NUL characters, which matter because the
                // buffer is a fixed 100 bytes.
                Dwmc = Encoding.Default.GetString(buf).Trim(new char[1]);
                SlmRuntime.EPslm_logout(pHandle);
                source.Add(Dwmc);
            }
            List<string> list = source.Distinct<string>().ToList<string>();
            // Returns 5 only when more than one key is stored and their names differ. For example,
            // two keys both reading "X" give 0.
            return ((Sense5Keys.Count <= 1) || (list.Count <= 1)) ? 0u : 5u;
        }

        /// <summary>
        /// Returns true when the license of the given type may be used, and shows a message on
        /// refusal when allowed to. Types matching no known service code pass once ReadValidate
        /// succeeds.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool DugeValidate(uint type, DSkinForm bsForm, bool isShowMessageForm = true)
        {
            KeyValidateEntity entity = ReadValidate(type);
            if (!entity.IfReadSuccess)
            {
                if (isShowMessageForm)
                {
                    new MessageForm(entity.ErrMsg, MessageFormType.OK).ShowDialog(bsForm);
                }
                return false;
            }
            string strKeyDate = entity.EndDate;
            // ChengXiKu and QingBiao licenses are checked against server time, not the local
            // clock, so they need network access.
            if ((type == Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.ChengXiKuServiceCode)) || (type == Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.QingBiaoServiceCode)))
            {
                if (!SysManage.NetWorkStatus())
                {
                    new MessageForm("当前电脑连接不到公网，请检查网络连结后再试", MessageFormType.OK).ShowDialog(bsForm);
                    return false;
                }
                string timeStamp = "";
                Service_GetCurrentTimeStamp cts = new Service_GetCurrentTimeStamp(new Dictionary<string, object>());
                if (!cts.GetTask().Result)
                {
                    timeStamp = cts.TimeStamp;
                }
                if (!string.IsNullOrEmpty(timeStamp))
                {
                    DateTime time = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(0x7b2, 1, 1));
                    long ticks = long.Parse(timeStamp + "0000000");
                    TimeSpan span = new TimeSpan(ticks);
                    DateTime time3 = time.Add(span);
                    // The server time is cached so that later AnBiao checks can spot a local clock
                    // set back behind it.
                    GlobalCache.Instance.SeverTime = Convert.ToString(time3);
                    // Expiry means the server time is after the key's end date; the message
                    // differs only by service type.
                    if (time3.CompareTo(Convert.ToDateTime(strKeyDate)) > 0)
                    {
                        if (type == Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.ChengXiKuServiceCode))
                        {
                            new MessageForm("同步过期，请联系软件供应商归档处理", MessageFormType.OK).ShowDialog();
                        }
                        else
                        {
                            new MessageForm("同步过期，请联系软件供应商报价处理", MessageFormType.OK).ShowDialog();
                        }
                        return false;
                    }
                }
                else
                {
                    new MessageForm("获取同步时间报错", MessageFormType.OK).ShowDialog();
                    return false;
                }
            }
            else if (((type == Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoServiceCode)) || (type == Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoSLServiceCode))) || ((type == Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoJCServiceCode)) || (type == Convert.ToUInt32(GlobalQingBiao.gSet.LicenseID.AnBiaoJLServiceCode))))
            {
                // For the AnBiao family, a local clock earlier than the executable's file creation
                // time is treated as wrong and refused.
                if (DateTime.Now < new FileInfo(Application.ExecutablePath).CreationTime)
                {
                    new MessageForm("当前计算机时间与系统时间不符，请先修改计算机系统时间再使用该系统", MessageFormType.OK).ShowDialog(bsForm);
                    return false;
                }
                if (!string.IsNullOrEmpty(GlobalCache.Instance.SeverTime))
                {
                    // Both sides are cut to whole dates, so a later time on the same day still
                    // passes.
                    DateTime time4 = Convert.ToDateTime(DateTime.Now.ToShortDateString());
                    DateTime time5 = Convert.ToDateTime(Convert.ToDateTime(GlobalCache.Instance.SeverTime).ToShortDateString());
                    if (time4 < time5)
                    {
                        new MessageForm("当前计算机时间与上次使用电脑系统时间不符，请先修改计算机系统时间再使用改系统！", MessageFormType.OK).ShowDialog(bsForm);
                        return false;
                    }
                }
                if (DateTime.Compare(Convert.ToDateTime(strKeyDate), DateTime.Now) < 0)
                {
                    new MessageForm("使用期已过期，请购买新的许可文件！", MessageFormType.OK).ShowDialog(bsForm);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns dates only when IsRegsvredZY finds and logs in to a key holding the type and
        /// IsVipDateOk then returns 0. Both failure kinds set a user message and write the detail
        /// to the log.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static KeyValidateEntity ReadValidate(uint type)
        {
            KeyValidateEntity entity = new KeyValidateEntity();
            uint num = IsRegsvredZY(type);
            if (num != Convert.ToUInt32(0))
            {
                entity.IfReadSuccess = false;
                entity.ErrMsg = "未检测到加密锁或加密锁中未设置该功能！";
                Log.Write2LogFiles("IsRegsvredZY方法返回：" + num);
                return entity;
            }
            string startTime = "";
            string endTime = "";
            string ErrMsg = "";
            uint num2 = IsVipDateOk(type, ref startTime, ref endTime, ref ErrMsg);
            if (num2 == Convert.ToUInt32(0))
            {
                entity.IfReadSuccess = true;
                entity.StartDate = startTime;
                entity.EndDate = endTime;
                return entity;
            }
            entity.IfReadSuccess = false;
            entity.ErrMsg = "读加密锁异常，请联系软件开发商！";
            Log.Write2LogFiles(ErrMsg);
            return entity;
        }

        /// <summary>
        /// Parses a bracketed, comma-separated list by dropping its first and last characters, so
        /// "[101,202]" gives [101, 202].
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static List<uint> GetLicenseIDlist(string strLicenseID)
        {
            string[] strArray = strLicenseID.Substring(1, strLicenseID.Length - 2).Split(new char[] { ',' });
            List<uint> list = new List<uint>();
            foreach (string str in strArray)
            {
                list.Add(uint.Parse(str));
            }
            return list;
        }

        /// <summary>
        /// Filled by the static constructor and public, so other code reads the same lists
        /// GetSense5Key matches against.
        /// </summary>
        public static List<uint> lstZlglLicenseID;
        public static List<uint> lstLNZJZlglLicenseID;
        /// <summary>
        /// One accepted device: its GUID text, the GUID bytes used as the login serial, its shell
        /// number, and the license IDs found on it.
        /// </summary>
        private class SENSE5_Key
        {
            private string keyGuid;
            private byte[] keyNum;
            private string keyShellnum;
            private List<uint> licenseIDs;

            public string KeyGuid
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.keyGuid;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.keyGuid = value;
                }
            }

            public byte[] KeyNum
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.keyNum;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.keyNum = value;
                }
            }

            public string KeyShellnum
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.keyShellnum;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.keyShellnum = value;
                }
            }

            public List<uint> lstLicenseID
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return this.licenseIDs;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    this.licenseIDs = value;
                }
            }
        }
    }
}
