/*
 * Reports the WebBrowser control's version when it is below 11 and no browser emulation registry
 * key exists. Every path, including an exception, returns rtnResut true, so the check only ever
 * adds a repair message.
 */
using Common;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IPCCheckServer.CheckBizlogic
{
    [CheckMethodAttribute(GName = CheckGroup.f手机证书检测, Des_CN = "当前IE版本检测", Xh = 75, AreaFlag = "MobileCert")]
    public class CheckIEVersion_alvelio : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            try
            {
                var vdws = new WebBrowser().Version.ToString();
                int verint = new WebBrowser().Version.Major;
                // For example, major version 9 with the key missing under both HKLM and HKCU
                // yields a message ending in 9. If the key exists under either hive, no message is
                // added.
                if (verint < 11)
                {
                    string featureBrowserEmulationSubKey = Const.SoftConst.FeatureBrowserEmulation;
                    RegistryKey keymachine = Registry.LocalMachine.OpenSubKey(featureBrowserEmulationSubKey);
                    RegistryKey keycurrent = Registry.CurrentUser.OpenSubKey(featureBrowserEmulationSubKey);
                    if (keymachine == null && keycurrent == null)
                    {
                        return new ChkMsg() { rtnResut = true, rtnExtends = new Dictionary<string, string>() { { ChkMsg.ExtendKey.RepaireMsg, "您的IE版本为" + verint } } };
                    }
                }                

                return new ChkMsg() { rtnResut=true};                
            }
            catch (Exception)
            {
                return new ChkMsg() { rtnResut = true};
            }
        }         
    }
}
