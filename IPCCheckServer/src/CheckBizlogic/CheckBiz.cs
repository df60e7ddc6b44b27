/*
 * Implements a set of environment checks, each a CheckBase subclass whose Check override returns a
 * ChkMsg with rtnResut set to pass or fail. Some results also carry a rtnExtends dictionary
 * holding a RuleErrorMsgTip text or a CertSn value. The certificate checks drive the static
 * AlvoRioCA wrapper: they initialise it from the numeric CAType in the shared DetectionContext
 * singleton, then sign, verify, encrypt or read certificate data, and some close it with
 * EpCAClose. The other checks query system state through SysUtils, TrustSiteHelper, the process
 * list, the file system or the Controls.CheckControl singleton, reading targets, versions and
 * flags from the same DetectionContext.
 */
using IPCCheckServer.Controls;
using log4net;
using MessageObject;
using MessageObject.Helpers;
using SysHelper = IPCCheckServer.Bizlogic.SysUtils;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Runtime.CompilerServices;
using System.Text;

namespace IPCCheckServer.CheckBizlogic
{
    /// <summary>
    /// Checks a user PIN against the CA component. Unlike most classes here it carries no
    /// CheckMethodAttribute and takes its input from the parameter rather than only from
    /// DetectionContext.
    /// </summary>
    public class CheckUserPin : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object obj)
        {
            // Delegates straight to CheckWithTimeOut. No time limit is applied in the code shown
            // here.
            return CheckWithTimeOut(obj);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ChkMsg CheckWithTimeOut(object obj)
        {
            // The parameter must be a string-to-string dictionary. Any other object makes the cast
            // throw InvalidCastException.
            Dictionary<string, string> dic = ((Dictionary<string, string>)obj);
            // A dictionary without a "Pin" entry throws KeyNotFoundException here, before the CA
            // is touched.
            string pin = dic["Pin"];
            string caType = MessageObject.DetectionContext.Instance.CAType;
            // CAType must parse as an integer. A non-numeric value throws FormatException, and the
            // CAInit return code is ignored, so the PIN check runs even if initialisation reports
            // failure.
            AlvoRioCA.CAInit(int.Parse(caType));
            int rtn = AlvoRioCA.Ep_CheckUserPin(pin);
            // Maps the CA return code: 1 passes, 0 fails silently, 2 fails with a message that
            // this CA type does not support the function. Any other code, for example -1, throws
            // with the code appended to the text, so the caller must handle the exception.
            if (rtn == 1)
            {
                return new ChkMsg() { rtnResut = true };
            }
            else if (rtn == 0)
            {
                return new ChkMsg() { rtnResut = false };
            }
            else if (rtn == 2)
            {
                return new ChkMsg() { rtnResut = false, rtnMsg = "此类型的CA不支持此功能！" };
            }
            else
            {
                throw new Exception("证书返回错误,错误码:" + rtn);
            }
        }
    }

    /// <summary>
    /// Passes only when CAInit with the context's CAType returns exactly 1. Any other code,
    /// including 0 or a negative value, gives a plain failure with no message.
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.b证书检测, Des_CN = "证书控件初始化检测", Xh = 2, AreaFlag = "nomoralCA")]
    public class CheckUnitInit : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            int rtnn = AlvoRioCA.CAInit(int.Parse(MessageObject.DetectionContext.Instance.CAType));
            if (rtnn == 1)
            {
                return new ChkMsg() { rtnResut = true };
            }
            else
            {
                return new ChkMsg() { rtnResut = false };
            }
        }
    }

    /// <summary>
    /// Initialises the CA and its certificate, optionally compares two certificates' subjects, and
    /// always reports the certificate serial number in CertSn, on success as well as on failure.
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.b证书检测, Des_CN = "证书初始化检测", Xh = 3, AreaFlag = "nomoralCA")]
    public class CheckInitCheck : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            string rtnSN = "";
            try
            {
                // Runs in two stages: EpCertInit is attempted only if CAInit returned 1. bInit
                // ends up true only when both stages return 1.
                bool bInit = AlvoRioCA.CAInit(int.Parse(MessageObject.DetectionContext.Instance.CAType)) == 1;
                if (bInit)
                    bInit = AlvoRioCA.EpCertInit(0, "", "") == 1;

                //如果是CA厂商是UKEY 那么进行证书是否匹配检测
                if (MessageObject.DetectionContext.Instance.CAType == "3")
                {
                    try
                    {
                        string encode = AlvoRioCA.GetCertEncrypt();
                        string sign = AlvoRioCA.GetCertConext();

                        // Both certificate strings are turned into bytes as UTF-8 before being
                        // parsed by X509Certificate2. An empty or unparsable string throws and
                        // lands in the inner catch.
                        X509Certificate2 encry_cer = new X509Certificate2(new UTF8Encoding().GetBytes(encode));
                        X509Certificate2 sign_cer = new X509Certificate2(new UTF8Encoding().GetBytes(sign));
                        // CompareTo is an ordinal-by-culture string comparison of the full subject
                        // text. Any difference in attribute order or spacing makes the subjects
                        // unequal and fails the check.
                        if (encry_cer.Subject.CompareTo(sign_cer.Subject) != 0)
                        {
                            return new ChkMsg()
                            {
                                rtnResut = false,
                                rtnExtends = new Dictionary<string, string>
                                {
                                    { "RuleErrorMsgTip", "证书类型检测失败" }
                                }
                            };
                        }
                    }
                    catch (Exception)
                    {
                        return new ChkMsg()
                        {
                            rtnResut = false,
                            rtnExtends = new Dictionary<string, string>
                                {
                                    { "RuleErrorMsgTip", "未识别到证书" }
                                }
                        };
                    }
                }

                // The serial number is read even when bInit is false, so a failed initialisation
                // still reports whatever GetCertSN returns.
                rtnSN = AlvoRioCA.GetCertSN();
                if (bInit)
                    return new ChkMsg()
                    {
                        rtnResut = true,
                        rtnExtends = new Dictionary<string, string>
                        {
                            { "CertSn", rtnSN }
                        }
                    };
                else
                    return new ChkMsg()
                    {
                        rtnResut = false,
                        rtnExtends = new Dictionary<string, string>
                        {
                            { "CertSn", rtnSN }
                        }
                    };
            }
            catch (Exception)
            {
                // Any exception outside the CAType "3" block, such as a FormatException from
                // int.Parse, ends here. CertSn holds the value read before the failure, or the
                // empty initial value if GetCertSN was never reached.
                return new ChkMsg()
                {
                    rtnResut = false,
                    rtnExtends = new Dictionary<string, string>
                    {
                        { "CertSn", rtnSN }
                    }
                };
            }
        }
    }

    /// <summary>
    /// Signs a fixed string and then verifies the signature against the signing certificate. It
    /// does not initialise the CA itself.
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.b证书检测, Des_CN = "签名验签检测", Xh = 4, AreaFlag = "nomoralCA")]
    public class CheckSignData : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            string SourceData = "赛峰100018";
            // An empty signature string counts as a signing failure and skips verification
            // entirely.
            string signRslt = AlvoRioCA.EpSignData(SourceData, 0);
            string bRslt = "";
            if (signRslt != "")
            {
                bRslt = AlvoRioCA.EpDataVerify(SourceData, AlvoRioCA.GetCertConext(), signRslt, 0, "", 0, 0);
                // Any verify result other than the exact string "0" counts as success, so an empty
                // string or an error text also passes. Both failure messages append the context's
                // CheckErrorMsgTip.
                if (bRslt != "0")
                {
                    return new ChkMsg()
                    {
                        rtnResut = true
                    };
                }
                else
                {
                    return new ChkMsg()
                    {
                        rtnResut = false,
                        rtnExtends = new Dictionary<string, string>
                        {
                            { "RuleErrorMsgTip", "验签服务器验签失败，"+MessageObject.DetectionContext.Instance.CheckErrorMsgTip }
                        }
                    };
                }
            }
            else
            {
                return new ChkMsg()
                {
                    rtnResut = false,
                    rtnExtends = new Dictionary<string, string>
                    {
                        { "RuleErrorMsgTip", "签名失败，"+MessageObject.DetectionContext.Instance.CheckErrorMsgTip }
                    }
                };
            }
        }
    }

    /// <summary>
    /// Encrypts a fixed string, decrypts the result and passes only if the round trip gives back
    /// the same text.
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.b证书检测, Des_CN = "加密解密检测", Xh = 5, AreaFlag = "nomoralCA")]
    public class CheckEncrypt : CheckBase
    {
        /// <summary>
        /// Plaintext for the round trip, set once in the constructor and never changed by Check.
        /// </summary>
        string EncryptData;

        public CheckEncrypt()
        {
            EncryptData = "赛峰100045";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            string enData = AlvoRioCA.GetEncryptSK(EncryptData, "");
            string deData = AlvoRioCA.GetDecryptSK(enData);
            // The CA is closed before the comparison, so any later CA operation has to initialise
            // again. A failure adds only the context's CheckErrorMsgTip.
            AlvoRioCA.EpCAClose();
            if (EncryptData.Equals(deData))
            {
                return new ChkMsg()
                {
                    rtnResut = true
                };
            }
            else
            {
                return new ChkMsg()
                {
                    rtnResut = false,
                    rtnExtends = new Dictionary<string, string>
                    {
                        { "RuleErrorMsgTip", MessageObject.DetectionContext.Instance.CheckErrorMsgTip }
                    }
                };
            }
        }
    }

    /// <summary>
    /// Re-registers every configured address as a trusted site and always reports success.
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.h系统检测, Des_CN = "可信站点检测", Xh = 4, AreaFlag = "nomoralsys")]
    public class CheckAddWebSite : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            // The whole list is passed to deleteTrustSite before any address is added again. Both
            // passes read the same AddressList.
            foreach (string addr in MessageObject.DetectionContext.Instance.AddressList)
            {
                TrustSiteHelper.deleteTrustSite(addr);
            }
            foreach (string addr in MessageObject.DetectionContext.Instance.AddressList)
            {
                TrustSiteHelper.addTrustSite(addr);
            }

            // If any process named iexplore is running, the result still passes but carries a tip
            // asking the user to restart the client to verify.
            var ie = Process.GetProcessesByName("iexplore");
            if (ie.Length > 0)
            {
                return new ChkMsg()
                {
                    rtnResut = true,
                    rtnExtends = new Dictionary<string, string>
                    {
                        { "RuleErrorMsgTip", "请重启客户端进行验证！" }
                    }
                };
            }

            return new ChkMsg()
            {
                rtnResut = true
            };
        }
    }

    /// <summary>
    /// Passes only if TrustSiteHelper confirms every address in AddressList is trusted.
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.h系统检测, Des_CN = "可信任站点检测", Xh = 24, AreaFlag = "zalratix")]
    public class CheckTrustSite : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object state)
        {
            bool bRtn = true;
            // Stops at the first address that fails. An empty list leaves bRtn true, so the check
            // passes.
            foreach (string addr in MessageObject.DetectionContext.Instance.AddressList)
            {
                bRtn = TrustSiteHelper.CheckTrustSite(addr);
                if (false == bRtn)
                {
                    break;
                }
            }
            if (true == bRtn)
            {
                return new ChkMsg()
                {
                    rtnResut = true
                };
            }
            else
            {
                return new ChkMsg()
                {
                    rtnResut = false,
                    rtnExtends = new Dictionary<string, string>
                    {
                        { "RuleErrorMsgTip", "可信任站点检查... 请添加安全站点！" }
                    }
                };
            }
        }
    }

    /// <summary>
    /// Fails when the CA or certificate cannot be initialised, when no end date is returned, or
    /// when the current time lies outside the start-to-end window.
    /// </summary>
    [CheckMethodAttribute(GName = CheckGroup.b证书检测, Des_CN = "证书有效期检测", Xh = 6, AreaFlag = "nomoralCA")]
    public class CheckCertValidDate : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            // Both initialisation calls must return 1. On any other result, or an empty end date,
            // control falls to the CA close and generic failure at the end.
            if (AlvoRioCA.CAInit(int.Parse(MessageObject.DetectionContext.Instance.CAType)) == 1 && AlvoRioCA.EpCertInit(0, "", "") == 1)
            {
                var rtnRifStr = AlvoRioCA.GetCertValidDate();
                if (!string.IsNullOrEmpty(rtnRifStr))
                {
                    DateTime nowDateTime = DateTime.Now;
                    // Convert.ToDateTime parses the date with the current culture. A string it
                    // cannot parse throws out of Check.
                    DateTime endDate = Convert.ToDateTime(rtnRifStr);
                    // The start date is the later of the two certificates' NotBefore values.
                    // Example: if the signing certificate starts one day after the encryption
                    // certificate, the signing certificate's start is used. An empty certificate
                    // yields DateTime.MinValue and so never wins.
                    DateTime startDate = DateTime.Compare(GetStartTime(AlvoRioCA.GetCertConext()), GetStartTime(AlvoRioCA.GetCertEncrypt())) > 0 ? GetStartTime(AlvoRioCA.GetCertConext()) : GetStartTime(AlvoRioCA.GetCertEncrypt());

                    // Fails if now is after the end date or before the start date. Both bounds are
                    // inclusive for passing: now equal to either date still passes.
                    if (DateTime.Compare(nowDateTime, endDate) > 0 || DateTime.Compare(startDate, nowDateTime) > 0)
                    {
                        // Both branches fail. Without a configured renew URL the message shows the
                        // start and end dates; with one it shows only the end date and asks for an
                        // update.
                        if (string.IsNullOrEmpty(MessageObject.DetectionContext.Instance.BZTRenewCertUrl))
                        {
                            return new ChkMsg()
                            {
                                rtnResut = false,
                                rtnExtends = new Dictionary<string, string>
                                {
                                    { "RuleErrorMsgTip", "未检测到有效数字证书,证书开始时间:"+startDate+",证书截止时间:"+endDate+"," + MessageObject.DetectionContext.Instance.CheckErrorMsgTip }
                                }
                            };
                        }
                        else
                        {
                            return new ChkMsg()
                            {
                                rtnResut = false,
                                rtnExtends = new Dictionary<string, string>
                                {
                                    { "RuleErrorMsgTip", "未检测到有效数字证书,证书截止时间:"+endDate+",请及时更新，"+MessageObject.DetectionContext.Instance.CheckErrorMsgTip }
                                }
                            };
                        }
                    }
                    // The success and out-of-window returns happen without calling EpCAClose; only
                    // the failure path below closes the CA.
                    return new ChkMsg() { rtnResut = true };
                }
            }
            AlvoRioCA.EpCAClose();
            return new ChkMsg()
            {
                rtnResut = false,
                rtnExtends = new Dictionary<string, string>
                {
                    { "RuleErrorMsgTip", MessageObject.DetectionContext.Instance.CheckErrorMsgTip }
                }
            };
        }

        /// <summary>
        /// 获取生效起始时间
        /// </summary>
        /// <param name="cert"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private DateTime GetStartTime(string cert)
        {
            // Returns DateTime.MinValue for a null or empty certificate, so the comparison in
            // Check picks the other certificate's start.
            if (string.IsNullOrEmpty(cert) || cert.Equals(""))
            {
                return DateTime.MinValue;
            }
            // Unlike CheckInitCheck, this uses Encoding.Default to get the certificate bytes.
            // Malformed data makes the X509Certificate2 constructor throw.
            X509Certificate2 c2 = new X509Certificate2(Encoding.Default.GetBytes(cert));
            return c2.NotBefore;
        }

        /// <summary>
        /// 检测生效起始时间是否正确
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool StartTimeIsTrue(string cert)
        {
            // Treats a missing certificate as valid and returns true.
            if (string.IsNullOrEmpty(cert) || cert.Equals(""))
            {
                // 返回true
                return true;
            }
            X509Certificate2 c2 = new X509Certificate2(Encoding.Default.GetBytes(cert));
            // Returns false only when NotBefore lies in the future, that is, when the time elapsed
            // since NotBefore is negative.
            if ((DateTime.Now - c2.NotBefore).TotalDays < 0)
            {
                return false;
            }
            return true;

        }
    }

    /// <summary>
    /// 检查打印服务
    /// </summary>
    public class CheckPaintService : CheckBase
    {
        /// <summary>
        /// Passes when SysUtils reports that the Windows "Spooler" service is started.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            if (SysHelper.IsServiceStart("Spooler"))
            {
                return new ChkMsg() { rtnResut = true };
            }
            else
            {
                return new ChkMsg() { rtnResut = false };
            }
        }
    }

    public class CheckSoapSDK : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            // Result mirrors SysUtils.IsSoapSDK directly, with no message on failure.
            if (SysHelper.IsSoapSDK())
            {
                return new ChkMsg() { rtnResut = true };
            }
            else
            {
                return new ChkMsg() { rtnResut = false };
            }
        }
    }

    public class CheckAccess : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            // Result mirrors SysUtils.IsRegedAccdb directly, with no message on failure.
            if (SysHelper.IsRegedAccdb())
            {
                return new ChkMsg() { rtnResut = true };
            }
            else
            {
                return new ChkMsg() { rtnResut = false };
            }
        }
    }

    public class CheckNSRgeistered : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            // Passes when the name "AlvoRioOffice.1" is reported as registered by
            // SysUtils.IsRegistered.
            if (SysHelper.IsRegistered("AlvoRioOffice.1"))
            {
                return new ChkMsg() { rtnResut = true };
            }
            else
            {
                return new ChkMsg() { rtnResut = false };
            }
        }
    }

    public class CheckNorvoBexVersion : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            // A missing "NorvoBex" key throws. Version parsing throws on a malformed version
            // string from either side.
            string goalVersion = MessageObject.DetectionContext.Instance.Versions["NorvoBex"].ToString();
            // Reads the file version of NorvoBex.dll from the application's startup folder. An
            // empty result counts as missing and fails.
            string currentVersion = SysHelper.GetFileVersion(System.Windows.Forms.Application.StartupPath + "\\NorvoBex.dll");
            if (string.IsNullOrEmpty(currentVersion) || (new Version(currentVersion) < new Version(goalVersion)))
            {
                return new ChkMsg() { rtnResut = false };
            }
            else
            {
                return new ChkMsg() { rtnResut = true };
            }
        }
    }

    public class CheckAlvorioCAVersion : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            // Same logic as the NorvoBex check, applied to the "AlvorioCa" entry and
            // AlvorioCa.dll. A missing key or a malformed version string throws.
            string goalVersion = MessageObject.DetectionContext.Instance.Versions["AlvorioCa"].ToString();
            string currentVersion = SysHelper.GetFileVersion(System.Windows.Forms.Application.StartupPath + "\\AlvorioCa.dll");
            if (string.IsNullOrEmpty(currentVersion) || (new Version(currentVersion) < new Version(goalVersion)))
            {
                return new ChkMsg() { rtnResut = false };
            }
            else
            {
                return new ChkMsg() { rtnResut = true };
            }
        }
    }

    public class CheckWord2Pdf : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            // Result mirrors SysUtils.IsWordSaveAsPdf directly, with no message on failure.
            if (SysHelper.IsWordSaveAsPdf())
            {
                return new ChkMsg() { rtnResut = true };
            }
            else
            {
                return new ChkMsg() { rtnResut = false };
            }
        }
    }

    public class CheckOfficeVersion : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            // A null or empty Office version fails.
            string version = SysHelper.GetOfficeVersion();
            if (string.IsNullOrEmpty(version))
            {
                return new ChkMsg() { rtnResut = false };
            }
            // Only the exact string "11.0" is rejected. Every other non-empty value passes,
            // including a string such as "11.0.0".
            if (version.Equals("11.0"))
            {
                return new ChkMsg() { rtnResut = false };
            }
            else
            {
                return new ChkMsg() { rtnResut = true };
            }
        }
    }

    public class CheckFramework : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            // Passes only if the hosts file exists under the system directory's drivers\etc
            // folder. Nothing else is inspected.
            if (System.IO.File.Exists(Environment.SystemDirectory + "\\drivers\\etc\\hosts"))
            {
                return new ChkMsg() { rtnResut = true };
            }
            else
            {
                return new ChkMsg() { rtnResut = false };
            }
        }
    }

    public class CheckControl : CheckBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override ChkMsg Check(object param)
        {
            bool chkRtn = false;
            // When the CheckControls dictionary has a "RootCA" entry equal to "是", the root check
            // is skipped entirely and the result stays false.
            Dictionary<string, string> checkControlsDic = MessageObject.DetectionContext.Instance.CheckControls;
            if (!checkControlsDic.ContainsKey("RootCA") || checkControlsDic["RootCA"] != "是")
            {
                // RootCA is split on commas, and only the first two entries are checked. An empty
                // RootCA string still yields one empty entry, which is passed to CheckRoot.
                string[] ary_root = MessageObject.DetectionContext.Instance.RootCA.Split(',');
                if (IPCCheckServer.Controls.CheckControl.Instance.CheckRoot(ary_root[0]))
                {
                    chkRtn = true;
                }
                else
                {
                    chkRtn = false;
                }
                // When a second entry exists, its result replaces the first. Example: "A,B" with A
                // found and B not found gives false; A not found and B found gives true.
                if (ary_root.Length > 1)
                {
                    if (IPCCheckServer.Controls.CheckControl.Instance.CheckRoot(ary_root[1]))
                    {
                        chkRtn = true;
                    }
                    else
                    {
                        chkRtn = false;
                    }
                }
            }
            return new ChkMsg() { rtnResut = chkRtn };
        }
    }
}
