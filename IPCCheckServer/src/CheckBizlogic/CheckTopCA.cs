/*
 * Counts the component as installed when its Uninstall key exists under HKLM in either the native
 * or Wow6432Node view; Repair opens an installer archive beside the running executable.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using MessageObject.Bizlogic;

namespace IPCCheckServer.CheckBizlogic
{
    [CheckMethod(GName = CheckGroup.a建议修复项, Des_CN = "天诚助手控件检测", Xh = 72, AreaFlag = "zalratix")]
    public class CheckTopCA : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            string LocalPath = @"Software\Microsoft\Windows\CurrentVersion\Uninstall\000678";//兼容32位程序
            string LocalPath64 = @"Software\Wow6432Node\Microsoft\Windows\CurrentVersion\Uninstall\000678";//64位程序

            RegistryKey regKey1 = Registry.LocalMachine.OpenSubKey(LocalPath);//兼容32位程序
            RegistryKey regKey2 = Registry.LocalMachine.OpenSubKey(LocalPath64);//兼容64位程序
            // Failing needs both keys absent; either one alone is enough to pass.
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
            // The archive is found by swapping the file name in the process path, which expects
            // the process to be IPCCheckClient.exe; success is returned once it starts, without
            // rechecking.
            string fileName = Process.GetCurrentProcess().MainModule.FileName.Replace("IPCCheckClient.exe", "TopCA.zip");
            Process.Start(fileName);

            ChkMsg msg = new ChkMsg();
            msg.rtnResut = true;
            return msg;
        }
    }
}
