/*
 * Holds the PIN handling, fixed identity values and device-number reads for the driver whose
 * certificate and crypto calls are in the other partial files. CheckUserPin and HN_login both
 * select the provider through init and test a PIN with KS_CheckPIN. They share the pin field, so
 * SignData prompts only when no PIN is cached. The device-number methods create their own control
 * instance and drop it afterwards.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Windows.Forms;
using Brivetor.NetSign.Agent;

using System.Net.Sockets;

namespace NorvoBex.HNHTCA
{
    /// <summary>
    /// 河南省数安时代CA证书
    /// </summary>
    partial class HNHTCAImp : CommonCA
    {

        /// <summary>
        /// PIN stored by CheckUserPin after it is accepted, or entered in HN_login's dialog.
        /// HN_login clears it on rejection, and empty means the next HN_login prompts.
        /// </summary>
        string pin = "";
        //证书密码
        public override int CheckUserPin(string strPwd)
        {
            // Returns 1 and caches the PIN when init succeeds and KS_CheckPIN returns "0". Returns
            // 0 when either step fails, and 2 when a control call throws.
            try
            {
                if (init("GGZY", 0, "") && TCSafeTool.GetType().InvokeMember("KS_CheckPIN", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { strPwd }).ToString() == "0")
                {
                    pin = strPwd;
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "密码错误：" + ex.Message + Environment.NewLine + "错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// Shows the password dialog only when no PIN is cached, then checks the PIN. A rejected
        /// PIN is cleared so the next call prompts again. A failed init returns false and keeps the
        /// PIN.
        /// </summary>
        public bool HN_login()
        {
            if (pin == "")
            {
                frmPassWord frm = new frmPassWord();
                frm.ShowDialog();
                pin = frm.passText;
            }
            if (init("GGZY", 0, ""))
            {
                if (TCSafeTool.GetType().InvokeMember("KS_CheckPIN", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { pin }).ToString() == "0")
                {
                    return true;
                }
                else
                {
                    pin = "";
                    return false;
                }
            }
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed base64 samples of original data, a certificate and a signature, returned in a
            // new dictionary on each call.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic.Add("数据原文", "MQ==");

            dic.Add("数据公钥", "MIICrTCCAlGgAwIBAgIEAaE4YzAMBggqgRzPVQGDdQUAMIGKMQswCQYDVQQGEwJDTjEOMAwGA1UECAwFSGVOYW4xEjAQBgNVBAcMCVpoZW5nWmhvdTE3MDUGA1UECgwuSGVOYW4gUHJvdmluY2UgSW5mb3JtYXRpb24gRGV2ZWxvcG1lbnQgQ28uIEx0ZDEPMA0GA1UECwwGSE5YQUNBMQ0wCwYDVQQDDARYQUNBMB4XDTIwMDUyNzAyNTQ0N1oXDTIxMDUyNzAyNTQ0N1oweDELMAkGA1UEBhMCQ04xEjAQBgNVBAgMCeays+WNl+ecgTESMBAGA1UEBwwJ6YOR5bee5biCMRUwEwYDVQQKDAzmtYvor5XlupTnlKgxFzAVBgNVBAsMDua1i+ivleS4quS6ul83MREwDwYDVQQDDAgwMDAwMDAtNzBZMBMGByqGSM49AgEGCCqBHM9VAYItA0ICBEFljMTvRWusZoFV0Sa+LLCP0ROTdQhVeuYMd/NH1nMnJYIBE9omqjCseM9IdMainE8lJxLKQsg6WUYYvSS1YQyjgbMwgbAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMBMB8GA1UdIwQYMBaAFGzzTThKvwmyE7ZvprxLXJI4gVpbMDcGA1UdHwQwMC4wLKAqoCiGJmh0dHA6Ly9jcmwuaG54YWNhLmNvbS9jcmwveGFjYV9zbTIuY3JsMAsGA1UdDwQEAwIGwDAdBgNVHQ4EFgQUuHON9mNlcVUbfnuNHVmqi54y0bgwCQYDVR0TBAIwADAMBggqgRzPVQGDdQUAA0gAMEUCIDIuhmirZv4alIbiiM8xzhDfjeHcYVOEjTDrneADv5VVAiEAqD+CR96RULySecbwpEsLaYsAkVFR9KcXRwLkbqTJ5FI=");

            dic.Add("数据签名值", "MEUCIQCugxHP21dQaSMRrb07u2Fy/6vDADgLcjclDaKVdFLXvAIgcC3ZjAkIFBrKB6vRM+x3ZxrY2XrOe0Jdfo/hXeCnQNA=");
            return dic;
        }

        public override int CAType()
        {
            return 254;
        }

        public override string GetDeviceNum()
        {
            try
            {
                // Creates a new instance even when one is held, and init's CAInit reuses it. If
                // init fails, the empty devnum passes through CheckResult and comes back empty;
                // exceptions also return empty. The finally block then drops the instance.
                Type T = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B68"));
                TCSafeTool = Activator.CreateInstance(T);
                string devnum = "";
                if (init("GGZY", 0, ""))
                {
                    devnum = TCSafeTool.GetType().InvokeMember("KS_GetAllDeviceSerialNumber", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { }).ToString();
                }
                return CheckResult(devnum);
            }
            catch (Exception ex)
            {
                return "";
            }
            finally
            {
                TCSafeTool = null;
            }
        }
        public override string GetDeviceNumWithLic(string lic)
        {
            try
            {
                // Same steps and results as GetDeviceNum.
                Type T = Type.GetTypeFromCLSID(new Guid("17F8D3CF-857C-4D7C-9355-7A2398930B68"));
                TCSafeTool = Activator.CreateInstance(T);
                string devnum = "";
                if (init("GGZY", 0, ""))
                {
                    devnum = TCSafeTool.GetType().InvokeMember("KS_GetAllDeviceSerialNumber", BindingFlags.InvokeMethod, null, TCSafeTool, new object[] { }).ToString();
                }
                return CheckResult(devnum);
            }
            catch (Exception ex)
            {
                return "";
            }
            finally
            {
                TCSafeTool = null;
            }
        }
    }
}
