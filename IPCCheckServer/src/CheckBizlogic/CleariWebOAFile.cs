/*
 * Flags the web document cache folder when its total size goes over 10 MiB and lets Repair clear
 * it through the shared CheckCommon helpers. Unlike the device checks it carries no area flag and
 * no control-value gate.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using MessageObject.Bizlogic;
namespace IPCCheckServer.CheckBizlogic
{
    [CheckMethod(GName = CheckGroup.a建议修复项, Des_CN = "网页文档缓存检测", Xh = 5)]
    public class CleariWebOAFile : CheckBase
    {
        public override ChkMsg Check(object state)
        {
            try
            {
                long size = CheckCommon.GetDirectoryLength("\\WebOffice\\Temp\\");
                // 10485760 bytes is the limit; exactly that size still passes, and an exception
                // while measuring also passes.
                if (size > 1024 * 1024 * 10)
                {
                    ChkMsg msg1 = new ChkMsg();
                    msg1.rtnResut = false;
                    msg1.rtnExtends = new System.Collections.Generic.Dictionary<string, string>() { { "reason", "当前文件缓存达到限值，点击修复按钮清理本地缓存！" } };
                    return msg1;
                }
                ChkMsg msg = new ChkMsg();
                msg.rtnResut = true;
                return msg;
            }
            catch (Exception e)
            {
                ChkMsg msg1 = new ChkMsg();
                msg1.rtnResut = true;
                return msg1;
            }
        }

        public override ChkMsg Repair(object state)
        {
            // Returns success without measuring the folder again.
            CheckCommon.CleariWebOAFile("\\WebOffice\\Temp\\");
            ChkMsg msg = new ChkMsg();
            msg.rtnResut = true;
            return msg;
        }

    }
}
