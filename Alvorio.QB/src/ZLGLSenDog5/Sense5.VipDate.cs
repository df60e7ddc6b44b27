namespace Alvorio.QB.ZLGLSenDog5
{
    using Newtonsoft.Json.Linq;
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The other half of Sense5 (missing from the first commit): the start and end dates of a licence.
    /// </summary>
    public partial class Sense5
    {
        /// <summary>
        /// Reads the start and end date of licence LicID from the first kept key that holds it: 0 on
        /// success, 1 when no key holds it, otherwise the runtime's error code (ErrMsg tells which call
        /// failed). The end date is shown one day earlier, as the last day of use.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static uint IsVipDateOk(uint LicID, ref string startTime, ref string endTime, ref string ErrMsg)
        {
            foreach (SENSE5_Key key in Sense5Keys)
            {
                if (!key.lstLicenseID.Contains(LicID))
                {
                    continue;
                }
                uint rv = 0;
                uint handle = LogInKey(LicID, key.KeyNum, ref rv);
                if (rv != 0)
                {
                    ErrMsg = "登录加密锁许可失败：" + rv;
                    return rv;
                }
                IntPtr info = IntPtr.Zero;
                rv = SlmRuntime.EPslm_get_info(handle, INFO_TYPE.LICENSE_INFO, INFO_FORMAT_TYPE.JSON, ref info);
                if (rv != 0)
                {
                    SlmRuntime.EPslm_logout(handle);
                    ErrMsg = "读取加密锁许可信息失败：" + rv;
                    return rv;
                }
                JObject license = JObject.Parse(Marshal.PtrToStringAnsi(info));
                SlmRuntime.EPslm_free(info);
                SlmRuntime.EPslm_logout(handle);
                startTime = GetTime(license.SelectToken("start_time").ToString());
                endTime = GetTime(license.SelectToken("end_time").ToString(), true);
                return 0;
            }
            ErrMsg = "加密锁中未设置该功能：" + LicID;
            return 1;
        }
    }
}
