/*
 * Looks for a per-user configuration key under HKEY_USERS for the current Windows account to
 * decide whether the editor control is set up, and offers a repair that opens an installer archive
 * beside the running executable.
 */
using System;
using Microsoft.Win32;
using MessageObject.Bizlogic;
using System.Diagnostics;
using System.Security.Principal;

namespace IPCCheckServer.CheckBizlogic
{
    [CheckMethod(GName = CheckGroup.a建议修复项, Des_CN = "星海模板制作工具Word控件检测", Xh = 71, AreaFlag = "zalratix")]
    public class CheckeVallaTixordForm : CheckBase
    {

        public override ChkMsg Check(object obj)
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            string Sid = identity.User.ToString();//获取当前用户的SID  
            RegistryKey root = Registry.Users;
            string SubKeyPath = Sid + @"\Software\AboutTimes\WordEditor\config";
            // Opening with write access means a key the account can only read may throw rather
            // than return null; there is no catch here, so that exception reaches the caller.
            RegistryKey key = root.OpenSubKey(SubKeyPath, true);
            if (key == null)
            {
                //没有安装
                ChkMsg msg1 = new ChkMsg();
                msg1.rtnResut = false;
                return msg1;
            }
            else
            {
                //已安装
                ChkMsg msg = new ChkMsg();
                msg.rtnResut = true;
                return msg;
            }
        }

        public override ChkMsg Repair(object state)
        {
            string fileName = Process.GetCurrentProcess().MainModule.FileName.Replace("IPCCheckClient.exe", "Sys_AboutTimesAlvorioFormEditor.zip");
            Process.Start(fileName);

            ChkMsg msg = new ChkMsg();
            msg.rtnResut = true;
            return msg;
        }
    }
}
