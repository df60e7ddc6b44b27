/*
 * Implements the CommonCA operations on top of an ActiveX signing control taken from a Form1
 * instance in CAInit, which must run before the other calls because most of them use that stored
 * control. Most methods first select a certificate with SetCert, treating a return of 0 as
 * success, and then query or use it, so each call works on a freshly selected certificate rather
 * than cached data. Failures become neutral results: 0 from int methods, "0" from DataVerify and
 * an empty string elsewhere. Exceptions caught inside the try blocks are written through ShowLog
 * with their message and stack trace.
 */
using System;
using System.Text;
using NorvoBex;

namespace NorvoBex.BRAVOLIX
{
    class BRAVOLIXImp : CommonCA 
    {
        /// <summary>
        /// Set by CAInit and cleared by CAClose; while it is null, methods that use it throw inside
        /// their try blocks and return their failure value.
        /// </summary>
        public AxJITDSIGNLib.SELTATRO.AxJITDSign axJITDSign1;

        public override int CAType()
        {
            return 14;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Constructing Form1 creates the control, but only the control reference is kept; any
        /// exception during construction is logged and reported as 0.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Form1 f1 = new Form1();
                axJITDSign1 = f1.axJITDSign1;
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            axJITDSign1 = null;
        }

        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                // Selection mode 1 is set only here, before the first SetCert; the later SetCert
                // calls in other methods do not set it again.
                axJITDSign1.SetCertChooseType(1);
                // A SetCert result of 0 is mapped to 1 (success), and any other result to 0.
                if (axJITDSign1.SetCert("SC", "", "", "", "", "") == 0)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA证书初始化异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // The "SC" certificate is selected again on every call, so the returned value
                // comes from whichever certificate SetCert picks at that moment.
                if (axJITDSign1.SetCert("SC", "", "", "", "", "") == 0)
                {
                    return axJITDSign1.GetCertInfo("SC", 2, "");
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (axJITDSign1.SetCert("SC", "", "", "", "", "") == 0)
                {
                    // The text after the first "CN=" is returned, including anything that follows
                    // it. For "C=CN, CN=Foo", IndexOf gives 6 and the substring starts at 9,
                    // giving "Foo". If "CN=" is absent, IndexOf gives -1 and the substring starts
                    // at index 2.
                    return axJITDSign1.GetCertInfo("SC", 0, "").Substring(axJITDSign1.GetCertInfo("SC", 0, "").IndexOf("CN=") + 3);
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (axJITDSign1.SetCert("SC", "", "", "", "", "") == 0)
                {
                    return axJITDSign1.GetCertInfo("SC", 6, "");
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns a fixed issuer string whatever WhichDN holds, without calling the
                // control.
                return "CN = SDCA Root Authority C = CN";
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (axJITDSign1.SetCert("SC", "", "", "", "", "") == 0)
                {
                    return axJITDSign1.GetCertInfo("SC", 8, "");
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(String strData, Int16 nDigest)
        {
            try
            {
                if (axJITDSign1.SetCert("SC", "", "", "", "", "") == 0)
                {
                    // Produces a detached signature over strData with the certificate just
                    // selected. DataVerify checks such a value by passing it to VerifyDetachedSign
                    // with the same original text.
                    return axJITDSign1.DetachSign("", strData);
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA签名异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }

        }

        public override string DataVerify(String strOrgData, String strCer, String StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // No certificate is selected before verifying. A result of 0 becomes "1"; a
                // nonzero result or an exception becomes "0".
                if (axJITDSign1.VerifyDetachedSign(StrDs, strOrgData) == 0)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA验签异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }

        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Uses the "DC" certificate rather than "SC". GetEncryptSK and GetDecryptSK select
                // this same certificate.
                if (axJITDSign1.SetCert("DC", "", "", "", "", "") == 0)
                {
                    return axJITDSign1.GetCertInfo("DC", 8, "");
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(String strData, string strCertPath)
        {
            // An existing file at strCertPath chooses encryption to that file's certificate;
            // otherwise the envelope is encrypted to the key's own "DC" certificate.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tSDLYCA使用软证书加密");
                // Strips the PEM markers and line breaks. For example, a header, two base64 lines
                // and a footer become the two base64 lines joined into one string for SetCert.
                String strCert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                // The file is read before this try, so an I/O error while reading propagates to
                // the caller instead of being logged here.
                try
                {
                    // EncryptEnvelop runs only if loading the file certificate succeeded.
                    if (axJITDSign1.SetCert("EC", "", "", "", "", strCert) == 0)
                    {
                        return axJITDSign1.EncryptEnvelop("", strData);
                    }
                    return "";
                }
                catch (System.Exception ex)
                {
                    ShowLog("SDLYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tSDLYCA使用CA锁加密");
                try
                {
                    if (axJITDSign1.SetCert("DC", "", "", "", "", "") == 0)
                    {
                        // The "DC" certificate data read from the key is then loaded as the "EC"
                        // recipient certificate for EncryptEnvelop.
                        var strtDC = axJITDSign1.GetCertInfo("DC", 8, "");
                        if (axJITDSign1.SetCert("EC", "", "", "", "", strtDC) != 0) return "";
                        return axJITDSign1.EncryptEnvelop("", strData);
                    }
                }
                catch (System.Exception ex)
                {
                    ShowLog("SDLYCA读Key加密异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
                // Reached when the "DC" certificate cannot be selected.
                return "";
            }
        }

        public override string GetDecryptSK(String strData)
        {
            try
            {
                // The "DC" certificate must be selected before DecryptEnvelop runs.
                if (axJITDSign1.SetCert("DC", "", "", "", "", "") != 0)
                {
                    return "";
                }
                if (axJITDSign1.DecryptEnvelop(strData) == 0)
                {
                    // The plaintext is fetched by a separate GetData call after DecryptEnvelop
                    // returns 0.
                    return axJITDSign1.GetData();
                }
                else
                {
                    return "";
                }
            }
            catch (System.Exception ex)
            {
                ShowLog("SDLYCA数据解密异常：" + ex.Message + Environment.NewLine + "SDLYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Field initializer with two ProgIDs, returned as is by GetProgID.
        /// </summary>
        private string[] ProgIDS = {"Foxit.FoxitReaderSDKCtrl.3", "JITDSIGN.JITDSignCtrl.1"};

        /// <summary>
        /// EpClientJS, EpClientJS4JS and EpClientObj each return a new empty builder.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            return new StringBuilder();
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }

        /// <summary>
        /// Returns 2 for any strPwd without calling the control.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }
    }
}
