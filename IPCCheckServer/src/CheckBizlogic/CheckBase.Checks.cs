using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Text;
using System.Diagnostics;
using Microsoft.Win32;
using MessageObject;
using MessageObject.Const;
using System.IO;
using System.Windows.Forms;
using MessageObject.Bizlogic;
using NorvoBex;
using System.ServiceProcess;
using System.Net;
using System.Net.Sockets;

namespace IPCCheckServer.CheckBizlogic
{
    /**
    * 控件载入检测
    * 检测方式：
    *   1、根据操作系统位数确定系统目录
    *   2、检测系统目录下的控件版本文件是否存在且包含指定版本号
    */
    [CheckMethodAttribute(GName = CheckGroup.e控件检测, Des_CN = "驱动安装检测", Xh = 22, AreaFlag = "zalratix")]
    public class CheckControlInit : CheckBase
    {
        public override ChkMsg Check(object param)
        {
            // When the context says there is no control, this check is skipped and reported as
            // passed. The other control checks do the same.
            if (!DetectionContext.Instance.HasControl.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.c.是")))
            {
                return new ChkMsg { rtnResut = true };
            }
            String OCX = string.Empty;
            ConnectionOptions conn = new ConnectionOptions();
            ManagementScope scope = new ManagementScope(MsgWFBank.b_客户端检测.setMsgValue("b.d.“\\\\\"+.“\\\\root\\cimv2\""), conn);
            ObjectQuery query = new ObjectQuery(MsgWFBank.b_客户端检测.setMsgValue("b.e.“select * from Win32_OperatingSystem”"));
            ManagementObjectSearcher objs = new ManagementObjectSearcher(scope, query);
            // If several instances are returned, the last one wins. If none are returned, OCX
            // stays empty and the 32-bit system directory is used.
            foreach (ManagementObject mo in objs.Get())
            {
                OCX = mo[MsgWFBank.b_客户端检测.setMsgValue("b.f.“OSArchitecture”")].ToString();//取版本号
            }
            string ocxPath;
            // Compared against a localized string, so the SysWOW64 branch is taken only on an
            // exact match with that text.
            if (OCX.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.ab.“64 位”")))//判断系统是64位还是32位
            {
                ocxPath = MsgWFBank.b_客户端检测.setMsgValue("b.ac.”C:\\Windows\\SysWOW64\\”");
            }
            else
            {
                ocxPath = MsgWFBank.b_客户端检测.setMsgValue("b.ad.”C:\\Windows\\system32\\”");
            }
            string ocxVerionFile = ocxPath + DetectionContext.Instance.OcxVersionFileName;
            if (!System.IO.File.Exists(ocxVerionFile))
            {
                return new ChkMsg { rtnResut = false };
            }
            // A substring match: any occurrence of the version text anywhere in the file passes.
            if (new System.IO.StreamReader(System.IO.File.OpenRead(ocxVerionFile)).ReadToEnd().IndexOf(DetectionContext.Instance.OcxVersion) < 0)
            {
                return new ChkMsg { rtnResut = false };
            }
            return new ChkMsg { rtnResut = true };
        }
    }
    /**
    * 浏览器兼容性视图检测
    * 检测方式：
    *   1、读取兼容性视图网站列表
    *   2、将指定网站加入列表并写回注册表
    */
    [CheckMethodAttribute(GName = CheckGroup.h系统检测, Des_CN = "兼容性视图检测", Xh = 23, AreaFlag = "zalratix")]
    public class CheckWebCompView : CheckBase
    {
        byte[] regbinary = new byte[0];
        byte[] header = new byte[] { 65, 31, 0, 0, 83, 8, 173, 186 };
        byte[] checksum = new byte[] { 255, 255, 255, 255 };
        byte[] delim_a = new byte[] { 0x01, 0x00, 0x00, 0x00 };
        byte[] delim_b = new byte[] { 0x0c, 0x00, 0x00, 0x00 };

        //root filler with a timestamp
        byte[] filler = BitConverter.GetBytes(DateTime.Now.ToBinary());

        public override ChkMsg Check(object param)
        {
            try
            {
                if (!DetectionContext.Instance.HasControl.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.c.是")))
                {
                    return new ChkMsg { rtnResut = true };
                }
                // Keeps the sites already in the list and appends only configured addresses not
                // yet present, so running the check again adds no duplicates.
                List<string> domainlist = new List<string>(GetDomains());
                foreach (string j in DetectionContext.Instance.AddressList)
                {
                    // Strips only that exact prefix. Any other scheme, or a trailing path, is
                    // stored as written.
                    string k = j.Replace(MsgWFBank.b_客户端检测.setMsgValue("b.ae.“http://”"), "");
                    if (!domainlist.Contains(k))
                    {
                        domainlist.Add(k);
                    }
                }
                int domaincount = domainlist.Count;
                byte[] data = new byte[0];
                foreach (string domain in domainlist)
                {
                    data = Combine(data, GetDomainEntry(domain));
                }


                // This header adds up to 24 bytes (8 + 4 + 4 + 4 + 4), which is the offset where
                // GetDomains starts reading entries. The domain count is written twice: once after
                // the header and once after delim_a.
                regbinary = header;
                regbinary = Combine(regbinary, BitConverter.GetBytes(domaincount));
                regbinary = Combine(regbinary, checksum);
                regbinary = Combine(regbinary, delim_a);
                regbinary = Combine(regbinary, BitConverter.GetBytes(domaincount));
                regbinary = Combine(regbinary, data);
                // Opened writable. GetDomains has already created this key if it was absent, so it
                // is not null here. A failure to open or write falls into the catch below.
                RegistryKey regkey = Registry.CurrentUser.OpenSubKey(MsgWFBank.b_客户端检测.setMsgValue("b.af.“Software\\Microsoft\\Internet Explorer\\BrowserEmulation\\ClearableListData”"), true);
                regkey.SetValue(MsgWFBank.b_客户端检测.setMsgValue("b.ag.“UserFilter”"), regbinary, RegistryValueKind.Binary);
                return new ChkMsg { rtnResut = true };
            }
            catch (Exception)
            {
                return new ChkMsg { rtnResut = false, rtnExtends = new Dictionary<string, string> { { MsgWFBank.b_客户端检测.setMsgValue("b.ah.“msg”"), MsgWFBank.b_客户端检测.setMsgValue("b.ai.“修改兼容性视图设置失败，没有创建名为OCX_CheckService的应用程序权限”") } } };
            }

        }

        string[] GetDomains()
        {
            string[] domains = new string[0];
            if (Registry.CurrentUser.OpenSubKey(MsgWFBank.b_客户端检测.setMsgValue("b.aj.“Software\\Microsoft\\Internet Explorer\\BrowserEmulation\\ClearableListData”")) == null)
            {
                Registry.CurrentUser.CreateSubKey(MsgWFBank.b_客户端检测.setMsgValue("b.ak.“Software\\Microsoft\\Internet Explorer\\BrowserEmulation\\ClearableListData”"));
            }
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(MsgWFBank.b_客户端检测.setMsgValue("b.al.“Software\\Microsoft\\Internet Explorer\\BrowserEmulation\\ClearableListData”")))
            {
                Object o = key.GetValue(MsgWFBank.b_客户端检测.setMsgValue("b.am.“UserFilter”"));
                if (o != null)
                {
                    byte[] bytes = o as byte[];
                    domains = GetDomains(bytes);
                }
            }
            return domains;
        }

        /// <summary>
        /// Parses the UserFilter blob that Check writes. The first 24 bytes are the fixed header: 8
        /// header bytes, a 4-byte count, a 4-byte checksum, delim_a and a second 4-byte count. Each
        /// entry then holds 16 bytes (delim_b, an 8-byte filler and delim_a), a 2-byte character
        /// count and the UTF-16 text. For example, "abc.com" has 7 characters, stored as 14 bytes,
        /// so the entry takes 18 + 14 = 32 bytes.
        /// </summary>
        string[] GetDomains(byte[] filter)
        {
            List<string> domains = new List<string>();
            int count;
            int j = 24;
            int size = filter.Length;
            while (j < size)
            {
                // The character count sits 16 bytes into the entry, right after delim_b, the
                // filler and delim_a.
                count = BitConverter.ToUInt16(filter, j + 16);
                domains.Add(Encoding.Unicode.GetString(filter, 18 + j, count * 2));
                // Moves to the next entry. This lines up only if every entry follows the layout
                // GetDomainEntry produces.
                j += 18 + (count * 2);
            }
            return domains.ToArray();
        }

        byte[] Combine(byte[] a, byte[] b)
        {
            byte[] c = new byte[a.Length + b.Length];
            Buffer.BlockCopy(a, 0, c, 0, a.Length);
            Buffer.BlockCopy(b, 0, c, a.Length, b.Length);
            return c;
        }

        /// <summary>
        /// Builds one entry in the layout GetDomains(byte[]) reads back: delim_b, filler, delim_a,
        /// a ushort character count, then the UTF-16LE text.
        /// </summary>
        byte[] GetDomainEntry(string domain)
        {
            byte[] data = new byte[0];
            // The count is in characters, not bytes. It is cast to ushort, so only its low 16 bits
            // are kept.
            byte[] count = BitConverter.GetBytes((ushort)domain.Length);
            byte[] ucncode = Encoding.Unicode.GetBytes(domain);
            data = Combine(data, delim_b);
            data = Combine(data, filler);
            data = Combine(data, delim_a);
            data = Combine(data, count);
            data = Combine(data, ucncode);
            return data;
        }

    }

    /**
    * CA锁台数检测
    */
    [CheckMethodAttribute(GName = CheckGroup.b证书检测, Des_CN = "本系统锁检测", Xh = 25)]
    public class CheckCAProjectNum : CheckBase
    {

        public override ChkMsg Check(object param)
        {
            CABase CaInstance = AlvoRioCA.GetCAInstance(Convert.ToInt32(DetectionContext.Instance.CAType));
            string CaCanBy = MsgWFBank.b_客户端检测.setMsgValue("b.ba.“208”");//加密机
            // A result of 1 from Repair4D2(2) fails the check before the device code is looked at.
            if (CaInstance.Repair4D2(2) == 1)
            {
                return new ChkMsg
                {
                    rtnResut = false,
                    rtnExtends = new Dictionary<string, string> { { MsgWFBank.b_客户端检测.setMsgValue("b.bb.“msg”"), MsgWFBank.b_客户端检测.setMsgValue("b.bc.“非系统认可设备,暂时无法获取本系统锁剩余台套数”") } }
                };
            }
            if (!CaCanBy.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.bd.“214”")) && !CaCanBy.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.be.“208”")) && !CaCanBy.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.bf.“212”")))
            {
                return new ChkMsg
                {
                    rtnResut = false,
                    rtnExtends = new Dictionary<string, string> { { MsgWFBank.b_客户端检测.setMsgValue("b.bg.“msg”"), MsgWFBank.b_客户端检测.setMsgValue("b.bh.“未检测到数字证书，无法获取本系统锁剩余台套数”")+ CaCanBy} }
                };
            }
            if (CaCanBy.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.bi.“214”")))
            {//未插加密机
                return new ChkMsg
                {
                    rtnResut = false,
                    rtnExtends = new Dictionary<string, string> { { MsgWFBank.b_客户端检测.setMsgValue("b.bj.“msg”"), MsgWFBank.b_客户端检测.setMsgValue("b.bk.“未插入数字证书，无法获取本系统锁剩余台套数”") } }
                };
            }
            if (CaCanBy.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.bl.“208”")))//汉柏
            {
                return new ChkMsg { rtnResut = true };
            }
            if (CaCanBy.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.bm.“212”")))
            {
                return new ChkMsg { rtnResut = true };
            }
            return new ChkMsg { rtnResut = true };
        }
    }

    /**
     * 计算机时间检测
     * 检测方法：
     *   1、本地计算机日期不得早于指定年份
     *   2、本地计算机时间与ntp网络时间的相差分钟数在5分钟内视为正常
     *   3、ntp网络时间不晚于基准时间时视为正常
     */
    [CheckMethodAttribute(GName = CheckGroup.h系统检测, Des_CN = "计算机时间校验", Xh = 26)]
    public class CheckTimeEnvironment : CheckBase
    {
        public override ChkMsg Check(object param)
        {
            try
            {
                DateTime dt = DateTime.Now;
                // The local date, as yyyy-MM-dd text, must not sort before the configured year.
                if (string.CompareOrdinal(dt.ToString(MsgWFBank.b_客户端检测.setMsgValue("b.bn.“yyyy-MM-dd”")), MsgWFBank.b_客户端检测.setMsgValue("b.bo.“2018”")) < 0)
                {
                    return new ChkMsg
                    {
                        rtnResut = false,
                        rtnExtends = new Dictionary<string, string> { { MsgWFBank.b_客户端检测.setMsgValue("b.bp.“msg”"), MsgWFBank.b_客户端检测.setMsgValue("b.bq.“系统日期不正确，无法创建CA证书”") } }
                    };
                }
                DateTime localTime = DateTime.Now;
                DateTime onlineTime = GetNTPTime(MsgWFBank.b_客户端检测.setMsgValue("b.br.“100.87.135.129”"), 123);
                // The absolute gap is rounded to whole minutes, so a gap of 4.6 minutes becomes 5
                // and fails.
                int xcs = Convert.ToInt32(Math.Abs((localTime - onlineTime).TotalMinutes));
                DateTime lianxuTime = Convert.ToDateTime(MsgWFBank.b_客户端检测.setMsgValue("b.bs.“2017-01-01 00:00:00”"));
                int onlineVer = DateTime.Compare(onlineTime, lianxuTime);
                // Passes when the clocks agree within 5 minutes, or when the server time is not
                // later than the baseline date.
                if ((xcs >= 0 && xcs < 5) || onlineVer != 1)
                {
                    return new ChkMsg { rtnResut = true };
                }
                else
                {
                    return new ChkMsg
                    {
                        rtnResut = false,
                        rtnExtends = new Dictionary<string, string> { { MsgWFBank.b_客户端检测.setMsgValue("b.bt.“msg”"), MsgWFBank.b_客户端检测.setMsgValue("b.bu.“和全局NTP时间误差:”") + xcs.ToString() + MsgWFBank.b_客户端检测.setMsgValue("b.bv.“分钟，系统时间不正确，请联系系统管理员调整”") } }
                    };
                }
            }
            catch (Exception)
            {
                return new ChkMsg { rtnResut = true };
            }
        }

        private DateTime GetNTPTime(string address, int port)
        {
            byte[] ntpDatas = new byte[48];
            IPEndPoint endPoint = new IPEndPoint(IPAddress.Parse(address), port);
            using (UdpClient client = new UdpClient())
            {
                // Receive waits at most 3000 ms. A timeout throws, and Check's catch reports a
                // pass.
                client.Client.ReceiveTimeout = 3000;
                client.Connect(endPoint);
                // The first byte 0x1B sets the NTP header to leap indicator 0, version 3 and mode
                // 3 (client). The rest of the 48-byte request stays zero.
                ntpDatas[0] = 0x1B;
                client.Send(ntpDatas, ntpDatas.Length);
                ntpDatas = client.Receive(ref endPoint);
                // Mode 4 in the low three bits marks a server reply. A short or non-server reply
                // throws, and Check turns that into a pass.
                if (ntpDatas.Length < 48 || (byte)(ntpDatas[0] & 0x7) != 4)
                    throw new Exception(MsgWFBank.b_客户端检测.setMsgValue("b.bw.“获取NTP时间出错，时间来源为:”") + address);
                ulong seconds = 0, fraction = 0;
                // Reads the 64-bit big-endian timestamp at bytes 32 to 39: 32 bits of whole
                // seconds since 1900, then 32 bits of fraction.
                for (int i = 0; i < 4; i++)
                    seconds = 256 * seconds + ntpDatas[32 + i];
                for (int i = 4; i < 8; i++)
                    fraction = 256 * fraction + ntpDatas[32 + i];
                // The fraction is converted to milliseconds by multiplying by 1000 and dividing by
                // 2^32. For example, 0x80000000 gives 500 ms.
                TimeSpan span = TimeSpan.FromMilliseconds(seconds * 1000 + fraction * 1000 / 0x100000000L);
                // NTP time is UTC. Adding the current local offset makes it comparable with
                // DateTime.Now in Check.
                TimeSpan gmt = TimeSpan.FromTicks(TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).Ticks);
                return new DateTime(1900, 1, 1) + span + gmt;
            }
        }
    }
    /**
     * 开标大厅大文件上传控件加载
     * 检测方式：
     *   1、尝试打开大文件上传控件
     */
    public class BigFileUpOCXOpen : CheckBase
    {
        public override ChkMsg Check(object param)
        {
            try
            {
                RegHelper.OpenBigFileUpOCX();
                return new ChkMsg { rtnResut = true };
            }
            catch (Exception ex)
            {
                return new ChkMsg { rtnResut = true, rtnMsg = "打开失败,初始化工作" + ex.Message + ex.StackTrace };
            }
        }
    }

    /**
    * 浏览器版本检测
    * 检测方式：
    *   1、获取当前浏览器的版本号
    *   2、比较版本号的新舊
    */
    [CheckMethodAttribute(GName = CheckGroup.g开标大厅配置检测, Des_CN = "当前IE版本检测", Xh = 3, AreaFlag = "OpenBid")]
    public class CheckIEVersion : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            try
            {
                System.Windows.Forms.WebBrowser wb = new System.Windows.Forms.WebBrowser();
                string ver = wb.Version.ToString();
                int version = wb.Version.Major;
                // Major versions 9 and 10 pass with a recommendation message, and below 8 fails.
                // Exactly 8 and 11 or later pass without a message.
                if (version < 11 && version > 8)
                {
                    return new ChkMsg
                    {
                        rtnResut = true
                        ,
                        rtnExtends = new Dictionary<string, string> { { "msg", "您当前的IE版本为:" + version.ToString() + "建议最新的IE11以上版本" } }
                    };
                }
                else
                {
                    if (version < 8)
                    {
                        return new ChkMsg
                        {
                            rtnResut = false
                            ,
                            rtnExtends = new Dictionary<string, string> { { "msg", "您当前的IE版本为:" + version.ToString() + "建议最新的IE11以上版本" } }
                        };
                    }
                    else
                    {
                        return new ChkMsg
                        {
                            rtnResut = true
                        };
                    }
                }
            }
            catch (Exception)
            {
                // If the browser control cannot be created, the check still passes.
                return new ChkMsg { rtnResut = true };
            }
        }
    }

    /**
   * 操作系统版本检测
   * 检测方式：
   *   1、获取操作系统版本信息
   */
    [CheckMethodAttribute(GName = CheckGroup.g开标大厅配置检测, Des_CN = "操作系统版本检测", Xh = 6, AreaFlag = "OpenBid")]
    public class CheckSysVersion : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            string sys = "";
            try
            {
                sys = Environment.OSVersion.Version.Major.ToString();
                // A major version of 0 is treated as an unreadable version and fails.
                if (sys == "" || sys == "0")
                {
                    return new ChkMsg
                    {
                        rtnResut = false
                        ,
                        rtnExtends = new Dictionary<string, string> { { "msg", "请确认安装了微软的有关操作系统补丁。" } }
                    };
                }
                else
                {
                    return new ChkMsg
                    {
                        rtnResut = true
                    };
                }
            }
            catch (Exception)
            {
                return new ChkMsg
                {
                    rtnResut = false
                    ,
                    rtnExtends = new Dictionary<string, string> { { "msg", "请确认安装了微软的有关操作系统补丁。" } }
                };
            }
        }
    }

    /**
   *检测海康网页视频插件是否安装
   *检测方式：
   *1、获取注册表项
   *2、如果相关数据为空提示检测失败
   */
    [CheckMethodAttribute(GName = CheckGroup.e控件检测, Des_CN = "网页视频控件检测", Xh = 66, AreaFlag = "zalratix")]
    public class CheckHKWS : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            if (!DetectionContext.Instance.HasControl.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.c.是")))
            {
                return new ChkMsg { rtnResut = true };
            }
            string reg_path1 = MsgWFBank.b_客户端检测.setMsgValue("b.bx.“SOFTWARE\\HCWebSDKPlugin”");
            string reg_path2 = MsgWFBank.b_客户端检测.setMsgValue("b.by.“SOFTWARE\\Wow6432Node\\HCWebSDKPlugin”");
            // The key may exist in either the native or the 32-bit registry view. Finding either
            // one is enough to pass.
            Microsoft.Win32.RegistryKey key_path = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_path1);
            Object ob = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_path2);
            if (key_path == null && ob == null)
            {
                return new ChkMsg
                {
                    rtnResut = false
                };
            }
            else
            {
                return new ChkMsg
                {
                    rtnResut = true
                };
            }
        }
    }

    /**
   *检测视频播放控件是否安装
   *检测方式：
   *1、获取注册表项
   *2、如果相关数据为空提示检测失败
   */
    [CheckMethodAttribute(GName = CheckGroup.e控件检测, Des_CN = "视频播放控件检测", Xh = 67, AreaFlag = "zalratix")]
    public class CheckEpdriver : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            if (!DetectionContext.Instance.HasControl.Equals(MsgWFBank.b_客户端检测.setMsgValue("b.c.是")))
            {
                return new ChkMsg { rtnResut = true };
            }
            string reg_path3 = MsgWFBank.b_客户端检测.setMsgValue("b.bz.“SOFTWARE\\bnszsoft\\bnscreen”");
            string reg_path4 = MsgWFBank.b_客户端检测.setMsgValue("b.ca.“SOFTWARE\\bnszsoft\\bua”");
            string reg_path5 = MsgWFBank.b_客户端检测.setMsgValue("b.cb.“SOFTWARE\\bnszsoft\\protect3”");
            string reg_path6 = MsgWFBank.b_客户端检测.setMsgValue("b.cc.“SOFTWARE\\bnszsoft\\bnscreenauth”");
            Microsoft.Win32.RegistryKey key_path3 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_path3);
            object o_path3 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_path4);
            object o_path4 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_path5);
            object o_path5 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(reg_path6);
            // Passes if any one of the four keys exists.
            if (key_path3 == null && o_path3 == null && o_path4 == null && o_path5 == null)
            {
                return new ChkMsg
                {
                    rtnResut = false
                };
            }
            else
            {
                return new ChkMsg
                {
                    rtnResut = true
                };
            }
        }
    }

    /**
  * Flash控件安装检测
  * 检测方式：
  *   1、检测Flash控件的注册表项是否存在
  */
    [CheckMethodAttribute(GName = CheckGroup.g开标大厅配置检测, Des_CN = "Flash控件安装检测", Xh = 68, AreaFlag = "OpenBid")]
    public class CheckFlashDrive : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            string flashRegPath = MsgWFBank.b_客户端检测.setMsgValue("b.cd.“SOFTWARE\\Macromedia\\FlashPlayerActiveX”");
            Microsoft.Win32.RegistryKey key_path = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(flashRegPath);

            if (key_path == null)
            {
                return new ChkMsg { rtnResut = false };
            }
            else
            {
                return new ChkMsg { rtnResut = true };
            }
        }

        public override ChkMsg Repair(object state)
        {
            // The installer path comes from this executable's own path by replacing the file name,
            // so the installer folder must sit next to the executable.
            Process.Start(
            Process.GetCurrentProcess().MainModule.FileName.Replace(MsgWFBank.b_客户端检测.setMsgValue("b.ce.“验证工具.exe”"), MsgWFBank.b_客户端检测.setMsgValue("b.cf.“安装包\\FlashPlayerActiveX-v27.exe”")));

            return new ChkMsg { rtnResut = true };
        }
    }
    /**
    * 系统内存量检测
    * 检测方式：
    *   1、获取系统内存信息
    *   2、比较内存大小
    */
    [CheckMethodAttribute(GName = CheckGroup.g开标大厅配置检测, Des_CN = "系统内存检测", Xh = 8, AreaFlag = "OpenBid")]
    public class CheckPhysicalMemory : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            Int64 sumSize = 0;
            try
            {
                ManagementClass MC = new ManagementClass(MsgWFBank.b_客户端检测.setMsgValue("b.cg.“Win32_PhysicalMemory”"));
                foreach (ManagementObject MO in MC.GetInstances())
                {
                    // Capacity is in bytes and is summed over all memory modules.
                    sumSize += Convert.ToInt64(MO[MsgWFBank.b_客户端检测.setMsgValue("b.ch.“Capacity”")]);
                }
                // The limit is in bytes, so the machine needs strictly more than 4,096,000,000
                // bytes in total to pass.
                if (sumSize > 4096000000)
                {
                    return new ChkMsg
                    {
                        rtnResut = true
                    };
                }
                else
                {
                    return new ChkMsg
                    {
                        rtnResut = false
                        ,
                        rtnExtends = new Dictionary<string, string> { { "msg", "请确保可用内存在2GB以上" } }
                    };
                }
            }
            catch (System.Exception)
            {
                return new ChkMsg { rtnResut = true };
            }
        }
    }

    /**
    * 手机证书检测
    * 检测方式：
    *   1、解析配置中的签名证书
    *   2、证书颁发者不为空则通过检测
    */
    [CheckMethodAttribute(Des_CN = "证书加解密检测", GName = CheckGroup.f手机证书检测, Xh = 73, AreaFlag = "MobileCert")]
    public class MobileCertCheck : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            try
            {
                string env = DetectionContext.Instance.MobileCertEnc;
                string signtxt = "";
                string issuer = "";
                // With no signing certificate configured, issuer stays empty and the check fails.
                if (DetectionContext.Instance.MobileCertSign != "")
                {
                    signtxt = DetectionContext.Instance.MobileCertSign;
                    var osstsign = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.Default.GetBytes(signtxt));
                    issuer = osstsign.Issuer;
                }

                if (issuer != "")
                {
                    return new ChkMsg { rtnResut = true };
                }
                else
                {
                    // 不通过
                    return new ChkMsg { rtnResut = false };
                }
            }
            catch
            {
                return new ChkMsg { rtnResut = true };
            }
        }
    }

    /**
    * 手机BA证书检测
    * 检测方式：
    *   1、读取BA证书文件
    *   2、验证证书有效时间
    */
    [CheckMethodAttribute(Des_CN = "证书有效期检测", GName = CheckGroup.f手机证书检测, Xh = 74, AreaFlag = "MobileCert")]
    public class MobileCertValidDate : CheckBase
    {
        public override ChkMsg Check(object obj)
        {
            string env = DetectionContext.Instance.MobileCertEnc;
            string certContent = "";
            // A missing certificate file is treated as a pass.
            if (File.Exists(env))
            {
                StreamReader sr = new StreamReader(env, Encoding.UTF8);
                certContent = sr.ReadToEnd();
                sr.Close();
                var osstenv = new System.Security.Cryptography.X509Certificates.X509Certificate2(System.Text.Encoding.Default.GetBytes(certContent));
                DateTime dtNow = DateTime.Now;
                // Fails only when now is strictly after NotAfter or strictly before NotBefore, so
                // the boundary instants themselves pass.
                if (DateTime.Compare(dtNow, osstenv.NotAfter) > 0 || DateTime.Compare(osstenv.NotBefore, dtNow) > 0)
                {
                    return new ChkMsg
                    {
                        rtnResut = false,
                        rtnExtends = new Dictionary<string, string> { { "msg", "生效时间为：" + osstenv.NotBefore.ToString() + "，失效时间为：" + osstenv.NotAfter.ToString() + "，已过期，请更换证书后继续使用" } }


                    };

                }
                else
                {
                    return new ChkMsg
                    {
                        rtnResut = true
                    };
                }
            }
            else
            {
                return new ChkMsg { rtnResut = true };
            }
        }
    }
}
