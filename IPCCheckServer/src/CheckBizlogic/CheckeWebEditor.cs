/*
 * Treats the editor control as installed when its Uninstall key is present under HKLM in either
 * the native or Wow6432Node view, and Repair opens an archive found beside the running executable
 * through the shell.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;
using MessageObject;
using MessageObject.Bizlogic;
using System.Security.Principal;
using System.Security.AccessControl;

namespace IPCCheckServer.CheckBizlogic
{
    [CheckMethod(GName = CheckGroup.a建议修复项, Des_CN = "网页编辑控件eWebEditor检测", Xh = 70, AreaFlag = "zalratix")]
    public class CheckeWebEditor : CheckBase
    {
        public override ChkMsg Check(object obj)
        {

            string LocalPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\eWebEditor ActiveX Control";//兼容32位程序
            string LocalPath64 = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\eWebEditor ActiveX Control";//兼容64位程序
            RegistryKey regKey1 = Registry.LocalMachine.OpenSubKey(LocalPath);//兼容32位程序
            RegistryKey regKey2 = Registry.LocalMachine.OpenSubKey(LocalPath64);//兼容64位程序
            // Both views are checked because a 32-bit install may be recorded under Wow6432Node;
            // absent from both means not installed, with no reason entry attached.
            if (regKey1 == null && regKey2 == null)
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
            // Process.Start on a non-executable path opens it with the file type's associated
            // program; Repair reports success without checking that the install happened.
            string fileName = Process.GetCurrentProcess().MainModule.FileName.Replace("IPCCheckClient.exe", "eWebEditor.rar");
            Process.Start(fileName);

            ChkMsg msg = new ChkMsg();
            msg.rtnResut = true;
            return msg;
        }
    }
}
