/*
 * Decides whether a revalidation is due and injects delays. CheckNeedOptimize can first test the
 * last character of a registry value against a character set that changes by the week
 * (CheckValid). It then compares an encrypted expiry date in ini.ini with GetNowD, which uses
 * network time when a connection exists and the local date otherwise. The RanSleep methods block
 * the calling thread only when the encrypted TBUnitDT flag in the same ini file decodes to "True"
 * after its first '@'. Some of them also report progress through TBContext.FireDoProcess.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TorveRex.Bizlogic.Entities;
using System.Windows.Forms;
using TorveRex.Bizlogic.Profile;
using TorveRex.Bizlogic.@global;
using ZaldaLio.Common;
using System.Configuration;
using Microsoft.Win32;

namespace TorveRex.Bizlogic.Helper
{
    public class OptimizationHelper
    {
        /// <summary>
        /// 是否需要进行升级
        /// </summary>
        /// <param name="IsOpenProject"></param>
        /// <returns></returns>
        public static bool CheckNeedOptimize(bool IsOpenProject = false)
        {
            // All methods here read the same ini.ini file, located beside the executable.
            string iniPath = Application.StartupPath + "\\ini.ini";

            // The registry test can only cause an early false. Passing it falls through to the ini
            // check below.
            if (IsOpenProject)
            {
                object keyOP = null;
                Microsoft.Win32.RegistryKey hkml = Microsoft.Win32.Registry.ClassesRoot;
                Microsoft.Win32.RegistryKey software = hkml.OpenSubKey("CLSID", true);
                Microsoft.Win32.RegistryKey aimdir = software.OpenSubKey("{BB6188B8-1C4E-4AF8-A9BA-518D4E4B10AD}", true);

                if (aimdir != null)
                {
                    keyOP = aimdir.GetValue("key");
                }
                string bglast = keyOP.ToString().Substring(keyOP.ToString().Length - 1, 1).ToLower();
                if (!CheckValid(bglast))
                {
                    return false;
                }
            }

            // When ini.ini is missing, isNext stays false and no revalidation is reported.
            bool isNext = false;
            if (File.Exists(iniPath))
            {
                try
                {
                    Ini ini = new Ini(iniPath);
                    string keyValue = ini.GetValue("KPLE", "KPLE").ToString();
                    // An empty KPLE value counts as needing revalidation.
                    if (string.IsNullOrEmpty(keyValue))
                    {
                        return true;
                    }
                    keyValue = new CryptData().DeCode(keyValue, "T_YH_Span");
                    // The decoded value is a date. If it is day D, a GetNowD of D+1 returns true,
                    // while D itself returns false.
                    if (string.IsNullOrEmpty(keyValue) || OptimizationHelper.GetNowD() > Convert.ToDateTime(keyValue))
                    {
                        //超过时间需要重新验证
                        isNext = true;
                    }
                }
                catch (Exception ex)
                {
                    // Any failure to read, decode or parse the value is logged and treated as
                    // needing revalidation.
                    Golobal.Log.Info(ex.Message + Environment.NewLine + ex.StackTrace);
                    return true;
                }
            }
            return isNext;
        }

        /// <summary>
        /// 单用户和主机版本 -> 标段系统
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool CheckValid(string key)
        {
            string s = "";
            // ts is the number of days between today and the date decoded from the T_YH_Span app
            // setting.
            TimeSpan ts = OptimizationHelper.GetNowD() - Convert.ToDateTime(new CryptData().DeCode(ConfigurationManager.AppSettings["T_YH_Span"], "T_YH_Span")).Date;
            // For the first 7 days the result is always false.
            if (ts.Days - 7 < 0) return false;
            // m counts whole weeks after the first week, and m % 10 cycles through five two-week
            // bands. For example, 20 days gives 13/7 = 1, which is the first band. 77 days gives
            // 70/7 = 10, and 10 % 10 = 0, so it returns to the first band.
            int m = (ts.Days - 7) / 7; //判断使用周期
            switch (m % 10)
            {
                case 0:
                case 1:
                    s = "05afkpu";
                    break;
                case 2:
                case 3:
                    s = "16bglqv";
                    break;
                case 4:
                case 5:
                    s = "27chmrw";
                    break;
                case 6:
                case 7:
                    s = "38dinsx";
                    break;
                case 8:
                case 9:
                    s = "49ejotyz";
                    break;
            }
            // The key passes when it occurs in the current band's string.
            if (s.Contains(key)) { return true; }
            else return false;
        }

        /// <summary>
        /// Returns a date with no time part. Any exception, including one from the network-time
        /// call, falls back to the local date.
        /// </summary>
        public static DateTime GetNowD()
        {
            try
            {
                DateTime ctimeN = new DateTime();
                if (ComFunction.IsNetConnect())
                {
                    ctimeN = ComFunction.DataStandardTime(5).Date;
                }
                else
                {
                    ctimeN = DateTime.Now.Date;
                }

                return ctimeN;
            }
            catch (Exception)
            {
                return DateTime.Now.Date;
            }
        }

        /// <summary>
        /// 每节点随机等待
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool RanSleep(int x, int y)
        {
            string iniPath = Application.StartupPath + "\\ini.ini";
            Ini ini = new Ini(iniPath);

            string keyValue = ini.GetValue("TBUnitDT", "TBUnitDT").ToString();
            if (!string.IsNullOrEmpty(keyValue))
            {
                // The flag is the text after the first '@' in the decoded value.
                keyValue = new CryptData().DeCode(keyValue, "TBUnitDT").Split('@')[1];
                if (keyValue == "True")
                {
                    //随机等待几秒
                    Random r = new Random();
                    // Random.Next excludes its upper bound, so x = 2 and y = 5 sleeps 2 to 4
                    // seconds.
                    int s1 = r.Next(x, y);
                    System.Threading.Thread.Sleep(1000 * (s1));
                }
            }
            return true;
        }

        /// <summary>
        /// 增加进度
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public static bool RanSleepM(int x, int y, string msg, TBContext tx)
        {
            string iniPath = Application.StartupPath + "\\ini.ini";
            Ini ini = new Ini(iniPath);
            string keyValue = ini.GetValue("TBUnitDT", "TBUnitDT").ToString();
            if (!string.IsNullOrEmpty(keyValue))
            {
                keyValue = new CryptData().DeCode(keyValue, "TBUnitDT").Split('@')[1];
                if (keyValue == "True")
                {
                    //随机等待几秒
                    Random r = new Random();
                    int s1 = r.Next(x, y);
                    // Integer division is used here. When s1 = 3, m = 25, and the loop runs four
                    // one-second steps that report 0, 25, 50 and 75, never 100.
                    int m = 100 / (s1 + 1);
                    for (int i = 0; i <= s1; i++)
                    {
                        System.Threading.Thread.Sleep(1000);
                        tx.FireDoProcess(msg, i * m, "", -1, false);
                    }
                }
            }
            return true;
        }

        public static bool RanSleepM(int x, int y, string msg, TBContext tx, int MinValue, int MaxValue)
        {
            string iniPath = Application.StartupPath + "\\ini.ini";
            Ini ini = new Ini(iniPath);
            string keyValue = ini.GetValue("TBUnitDT", "TBUnitDT").ToString();
            if (!string.IsNullOrEmpty(keyValue))
            {
                keyValue = new CryptData().DeCode(keyValue, "TBUnitDT").Split('@')[1];
                if (keyValue == "True")
                {
                    //随机等待几秒
                    Random r = new Random();
                    int s1 = r.Next(x, y);
                    // The progress is mapped into the range from MinValue to MaxValue. With
                    // MinValue = 20, MaxValue = 60 and s1 = 3, mTot = 40 and m = 10, so the steps
                    // report 20, 30, 40 and 50.
                    int mTot = MaxValue - MinValue; //总进度
                    int m = (mTot) / (s1 + 1);
                    for (int i = 0; i <= s1; i++)
                    {
                        System.Threading.Thread.Sleep(1000);
                        tx.FireDoProcess(msg, (i * m) + MinValue, "", -1, false);
                    }
                }
            }
            return true;
        }

        public static bool RanSleepByConfig(string TypeName, string FuncName, string msg, TBContext tx, int MinValue = 0, int MaxValue = 100)
        {
            string iniPath = Application.StartupPath + "\\ini.ini";
            Ini ini = new Ini(iniPath);

            string keyValue = ini.GetValue("TBUnitDT", "TBUnitDT").ToString();
            if (!string.IsNullOrEmpty(keyValue))
            {
                keyValue = new CryptData().DeCode(keyValue, "TBUnitDT").Split('@')[1];
                if (keyValue == "True")
                {
                    // The delay table is loaded lazily on the shared TBContext and stays there for
                    // later calls.
                    if (tx.DelayConfig == null) { tx.InitDelayconfig(); }
                    if (tx.DelayConfig == null || !BasicDB.Instance.ExistsWeakenedFunctionType("7"))//如果配置文件有问题，就退出，不采用混沌方法
                        throw new Exception();
                    // The type lookup ignores case because both sides are lowercased. A missing
                    // type throws.
                    DelayEntity de = tx.DelayConfig.Find(p => p.TypeName.ToLower() == TypeName.ToLower());

                    if (de == null) { throw new Exception(); }
                    int sleepTime = 0;  //最终延时时间
                    Dictionary<string, int[]> delay = de.FuncDelay;
                    // If FuncName is absent or its array is empty, sleepTime stays 0. The loop
                    // then runs once and reports MinValue.
                    if (delay.ContainsKey(FuncName))
                    {
                        int[] dtValue = delay[FuncName];
                        // With two or more bounds, the first two give a random value from the
                        // first bound up to, but not including, the second. With one bound, that
                        // bound is used as a fixed delay.
                        if (dtValue.Length > 1)
                        {
                            //有限时延时间
                            Random r = new Random();
                            sleepTime = r.Next(dtValue[0], dtValue[1]);
                        }
                        else if (dtValue.Length == 1)
                        {
                            sleepTime = dtValue[0];
                        }
                    }

                    int mTot = MaxValue - MinValue; //总进度
                    // With the default range of 0 to 100 and sleepTime = 4, m = 20, and the steps
                    // report 0, 20, 40, 60 and 80.
                    int m = (mTot) / (sleepTime + 1);

                    //等待过程中添加进度条
                    for (int i = 0; i <= sleepTime; i++)
                    {
                        ComFunction.Delay(10);
                        // A null msg waits through the same steps without reporting any progress.
                        if (msg != null)
                            tx.FireDoProcess(msg, (i * m) + MinValue, "", -1, false);
                    }
                }
            }
            return true;
        }
    }
}
