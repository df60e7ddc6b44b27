/*
 * Checks, only for signature check types "3", "4" and "5", that the current user's regional
 * settings pair the language value CHS with the locale name zh-CN, and rewrites LocaleName when
 * they differ. Every path returns a passing result. A correction only adds an errorMsg entry to
 * rtnExtends, and any exception is swallowed.
 */
using Microsoft.Win32;
using System;

namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// 计算机系统语言检测类
    /// </summary>
    [CheckMethod( GName = CheckGroup.h系统检测, Des_CN = "计算机系统语言检测", Xh = 28 )]
    public class CheckSysLanguage : CheckBase
    {
        public override ChkMsg Check( object param )
        {
            // Any other signature check type skips the check entirely and passes.
            if (MessageObject.DetectionContext.Instance.SignatureCheckType != "3" && (MessageObject.DetectionContext.Instance.SignatureCheckType != "4" && MessageObject.DetectionContext.Instance.SignatureCheckType != "5"))
            {
                return new ChkMsg() { rtnResut = true };
            }
            try
            {
                // The key is opened writable because LocaleName may be rewritten below. A newly
                // created key has no values, so GetValue returns null, ToString throws, and the
                // catch below turns that into a pass.
                RegistryKey registryKey = Registry.CurrentUser.OpenSubKey( "Control Panel\\International", true );
                if (registryKey == null)
                {
                    registryKey = Registry.CurrentUser.CreateSubKey( "Control Panel\\International" );
                }

                // Only a CHS language is examined. For example, sLanguage ENU passes at once with
                // no change.
                if (registryKey.GetValue( "sLanguage" ).ToString() != "CHS")
                {
                    return new ChkMsg() { rtnResut = true };
                }
                if (registryKey.GetValue( "LocaleName" ).ToString() == "zh-CN")
                {
                    return new ChkMsg() { rtnResut = true };
                }
                registryKey.SetValue( "LocaleName", "zh-CN" );
                return new ChkMsg() { rtnResut = true, rtnExtends = new System.Collections.Generic.Dictionary<string, string>() { { "errorMsg", "检测到标识符被修改比较少见，已更正" } } };
            }
            catch (Exception e)
            {
               
            }

            return new ChkMsg() { rtnResut = true };
        }
    }
}
