/*
 * Adapts a USB-key ActiveX control, AxXTXApp, to the NorvoBex.CommonCA contract, so certificate
 * reading, signing, verification and session-key encryption and decryption all go through one
 * interface. CAInit must run first. It builds a hidden form and places the control on it, and
 * every device call in this class goes through that control field. CertInit then logs in with the
 * PIN set in the constructor and caches the exported signing and exchange certificates in
 * strSigCert and strEncCert, which the getters and GetEncryptSK read. Most methods catch
 * exceptions, log the message and stack trace, and return an empty string or a failure value
 * instead of throwing.
 */
namespace SealCertificateProvider
{
    using NorvoBex;
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;

    internal class SealCertProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID; the constructor sets it to a two-element array of empty
        /// strings, and nothing here changes it afterwards.
        /// </summary>
        private string[] Progid;
        private Assembly __assinst;
        /// <summary>
        /// PIN passed to every login, signing and private-key call on the device; it is set once in
        /// the constructor from the string table.
        /// </summary>
        private string usrPin;
        /// <summary>
        /// Signing certificate text exported by CertInit; every SOF_GetCertInfo query here reads
        /// it, and it is empty before CertInit, after CAClose or after a rejected export.
        /// </summary>
        private string strSigCert;
        /// <summary>
        /// Exchange certificate exported by CertInit; GetCertEncrypt returns it, and GetEncryptSK
        /// uses it when no key file exists.
        /// </summary>
        private string strEncCert;
        private Type __type;
        /// <summary>
        /// Created in CAInit; a call before CAInit raises NullReferenceException, which most
        /// methods catch and log.
        /// </summary>
        private AxXTXAppCOMLib.AxXTXApp axHitrusUsbKey1;
        /// <summary>
        /// Invisible window that hosts the control, created in CAInit.
        /// </summary>
        private Form FormHitrusUsbKey1;

        /// <summary>
        /// Fixed type code this provider reports to the host.
        /// </summary>
        public override int CAType()
        {
            return 423;
        }

        public override string[] GetProgID()
        {
            return Progid;
        }

        public override int CAInit(int nFlag)
        {
            try
            {
                // The form is made visible yet fully transparent, borderless, kept off the taskbar
                // and placed far off-screen, so the control hosted on it is created without any
                // window showing.
                FormHitrusUsbKey1 = new Form();

                //窗体的透明度
                FormHitrusUsbKey1.Opacity = 0;
                //关闭窗体右上角按钮、左上角图标,移除了菜单栏
                FormHitrusUsbKey1.FormBorderStyle = FormBorderStyle.None;
                //设置初始位置在屏幕外
                FormHitrusUsbKey1.Location = new Point(-22000, -22000);
                //是否显示任务栏中的图标
                FormHitrusUsbKey1.ShowInTaskbar = false;
                FormHitrusUsbKey1.Visible = true;
                //axHitrusUsbKey1
                axHitrusUsbKey1 = new AxXTXAppCOMLib.AxXTXApp();
                // Fills the hidden form; its size and position have no visible effect because the
                // form is never seen.
                axHitrusUsbKey1.Dock = DockStyle.Fill;
                axHitrusUsbKey1.Location = new Point(0, 0);
                axHitrusUsbKey1.Name = ResourceHost.StringTable.t6FpsLk51uC(477824);

                FormHitrusUsbKey1.Controls.Add(axHitrusUsbKey1);

                // 1 signals success and 0 failure, the same convention CertInit uses.
                return 1;
            }
            catch (Exception ex)
            {
                // The log text is a string-table prefix, the exception message, a newline, a
                // second label and the stack trace; every catch block below builds its message the
                // same way.
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(477852) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                return 0;
            }
        }

        public override void CAClose()
        {
            // Clears the cached certificates, so later getters query with an empty certificate
            // until CertInit runs again.
            strSigCert = "";
            strEncCert = "";
            __type = null;
            FormHitrusUsbKey1 = null;
        }

        /// <summary>初始化证书对象
        /// </summary>
        public override int CertInit(int nFlag, string strCert, string strOriginal)
        {
            try
            {
                // Logs out first so any earlier session on the key ends before logging in again
                // with the same PIN.
                axHitrusUsbKey1.SOF_Logout(usrPin);
                axHitrusUsbKey1.SOF_LoginEx(usrPin, ResourceHost.StringTable.t6FpsLk51uC(477920), 0);

                strSigCert = axHitrusUsbKey1.SOF_ExportUserCert(usrPin);
                // An export equal to this string-table value counts as no certificate. The field
                // is reset to empty and 0 is returned before the exchange export, so strEncCert
                // keeps whatever value it held before.
                if (strSigCert == ResourceHost.StringTable.t6FpsLk51uC(477936))
                {
                    strSigCert = "";
                    return 0;
                }
                // Only reached after a usable signing certificate; both exports use the
                // constructor's PIN.
                strEncCert = axHitrusUsbKey1.SOF_ExportExChangeUserCert(usrPin);
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(479348) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Queries the cached signing certificate with info code 2; GetDeviceNum sends the
                // same query.
                return axHitrusUsbKey1.SOF_GetCertInfo(strSigCert, 2);
            }
            catch (Exception ex)
            {
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(479384) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // Same pattern as GetCertSN with info code 17; any error gives an empty string.
                return axHitrusUsbKey1.SOF_GetCertInfo(strSigCert, 17);
            }
            catch (Exception ex)
            {
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(479424) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的有效日期
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                // The value is cut into digit groups of 4, 2, 2, 2, 2 and 2 characters joined by
                // string-table separators. For example, "12345678901234" yields 1234, 56, 78, 90,
                // 12 and 34. A value shorter than 14 characters makes Substring throw, which the
                // catch below turns into an empty string.
                string strValidDate = axHitrusUsbKey1.SOF_GetCertInfo(strSigCert, 12);
                return strValidDate.Substring(0, 4)
                              + ResourceHost.StringTable.t6FpsLk51uC(69476)
                              + strValidDate.Substring(4, 2)
                              + ResourceHost.StringTable.t6FpsLk51uC(69476)
                              + strValidDate.Substring(6, 2)
                              + ResourceHost.StringTable.t6FpsLk51uC(86252)
                              + strValidDate.Substring(8, 2)
                              + ResourceHost.StringTable.t6FpsLk51uC(85868)
                              + strValidDate.Substring(10, 2)
                              + ResourceHost.StringTable.t6FpsLk51uC(85868)
                              + strValidDate.Substring(12, 2);
            }
            catch (Exception ex)
            {
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(479466) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string strCert)
        {
            try
            {
                // Reads info code 34 from the cached signing certificate.
                return axHitrusUsbKey1.SOF_GetCertInfo(strSigCert, 34);
            }
            catch (Exception ex)
            {
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(479510) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the cached signing certificate as exported; it is empty before a
                // successful CertInit.
                return strSigCert;
            }
            catch (Exception ex)
            {
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(479554) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>对数据进行签名
        /// </summary>
        /// <param name="strData">待签名的原文</param>
        /// <param name="nFlag">此处没有用到</param>
        public override string SignData(string strData, short nFlag)
        {
            try
            {
                string Signed;
                // Signs on the device with the constructor's PIN, so CertInit must have logged in
                // first.
                Signed = axHitrusUsbKey1.SOF_SignData(usrPin, strData);
                return Signed;
            }
            catch (Exception ex)
            {
                // This failure log also appends the data being signed before an empty string is
                // returned.
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(479600) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace + ResourceHost.StringTable.t6FpsLk51uC(266666) + strData);
                return "";
            }

        }

        /// <summary>进行数字签名验证
        /// </summary>
        /// <param name="strOriginal">签名原文</param>
        /// <param name="encodedCert">签名证书</param>
        /// <param name="signed">签名数据</param>
        public override string DataVerify(string strOriginal, string encodedCert, string signed, short dataflag, string base64Signdata
            , short base64ParaByteRang, short base64SignByteRang)
        {
            try
            {
                // Verifies against the certificate passed in, not the cached one. One of two fixed
                // string-table results comes back, and an exception yields the same value as a
                // failed check.
                bool verify = axHitrusUsbKey1.SOF_VerifySignedData(encodedCert, strOriginal, signed);
                if (verify)
                {
                    return ResourceHost.StringTable.t6FpsLk51uC(11968);
                }
                return ResourceHost.StringTable.t6FpsLk51uC(70514);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(479630) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                return ResourceHost.StringTable.t6FpsLk51uC(70514);
            }
        }

        public override string DataVerifyOnServer(string data, string encodedCert, string base64Signature)
        {
            try
            {
                // Always returns the same value DataVerify gives for a failed check.
                return ResourceHost.StringTable.t6FpsLk51uC(70514);
            }
            catch (TargetInvocationException exTar)
            {
                throw new Exception(ResourceHost.StringTable.t6FpsLk51uC(434376) + exTar.InnerException.Message);
            }
            catch (COMException exCom)
            {
                throw new Exception(ResourceHost.StringTable.t6FpsLk51uC(434376) + exCom.InnerException.Message);
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the exchange certificate cached by CertInit, or empty before it runs.
                return strEncCert;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(479660) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string PublicKey, string strKeyFile)
        {
            string strEncData = "";
            // When strKeyFile names an existing file, that file's text is the key material;
            // otherwise the exchange certificate is used.
            if (System.IO.File.Exists(strKeyFile))//使用外部传入的公钥
            {
                try
                {
                    ShowLog(ResourceHost.StringTable.t6FpsLk51uC(479706));
                    string sePubKey = System.IO.File.ReadAllText(strKeyFile);
                    // Five string-table substrings are removed from the file text before it is
                    // handed to the control.
                    sePubKey = sePubKey.Replace(ResourceHost.StringTable.t6FpsLk51uC(88944), "").Replace(ResourceHost.StringTable.t6FpsLk51uC(89002), "").Replace(ResourceHost.StringTable.t6FpsLk51uC(81380), "");
                    sePubKey = sePubKey.Replace(ResourceHost.StringTable.t6FpsLk51uC(85696), "");
                    sePubKey = sePubKey.Replace(ResourceHost.StringTable.t6FpsLk51uC(85702), "");
                    // The PublicKey argument is the data being encrypted, while the cleaned file
                    // text is the key.
                    strEncData = axHitrusUsbKey1.SOF_PubKeyEncrypt(sePubKey, PublicKey);
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(479742) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                    strEncData = "";
                }
            }
            else
            {
                try
                {
                    ShowLog(ResourceHost.StringTable.t6FpsLk51uC(479780));
                    // Encrypts the same data with the exchange certificate cached by CertInit.
                    strEncData = axHitrusUsbKey1.SOF_PubKeyEncrypt(strEncCert, PublicKey);
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(479816) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                    strEncData = "";
                }
            }
            // Either branch leaves an empty string here if the control threw.
            return strEncData;
        }


        public override string GetDecryptSK(string strPriKeyData)
        {
            try
            {
                // Decrypts with the device's private key under the constructor's PIN; it returns
                // an empty string on failure.
                return axHitrusUsbKey1.SOF_PriKeyDecrypt(usrPin, strPriKeyData);
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(479854) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder stb = new StringBuilder();
            // Joins 29 string-table entries in a fixed order, each followed by a newline;
            // reordering these calls changes the emitted text.
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(479888));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(370846));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(480260));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(480454));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(480950));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(482718));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(482966));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(483216));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(483460));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(483698));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(484626));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(484972));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(485612));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(485968));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(486256));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(486538));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(486836));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(487132));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(487448));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(487734));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(488012));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(488442));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(488982));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(489424));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(489800));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(490190));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(491544));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(491696));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(491800));
            return stb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder stb = new StringBuilder();
            // Returns an empty builder; this provider emits nothing here.
            return stb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder stb = new StringBuilder();
            // Reads the current ASP.NET request's application path, so this works only during a
            // web request, because HttpContext.Current is null outside one. The two lines share a
            // prefix and this url and differ only in suffix.
            string url = System.Web.HttpContext.Current.Request.ApplicationPath + ResourceHost.StringTable.t6FpsLk51uC(265632);
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(265638) + url + ResourceHost.StringTable.t6FpsLk51uC(491958));
            stb.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(265638) + url + ResourceHost.StringTable.t6FpsLk51uC(492026));

            return stb;
        }

        public override string EpClientAxdName()
        {
            // Empty string; no name is supplied for this provider.
            return "";
        }

        public override string ZhengShuType()
        {
            // Fixed string-table value identifying the certificate kind.
            return ResourceHost.StringTable.t6FpsLk51uC(70508);
        }

        public override int CheckUserPin(string UsrPinOrPassWord)
        {
            // Reports 1 for any input; the PIN used at login is the fixed usrPin.
            return 1;
        }

        public override int GetCerType()
        {
            // Fixed certificate type of 1.
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary with three fixed pairs on each call, so a caller that
            // changes it does not affect later calls.
            return new Dictionary<string, string>()
            {
                {
                    ResourceHost.StringTable.t6FpsLk51uC(294802),
                    ResourceHost.StringTable.t6FpsLk51uC(294814)
                },
                {
                    ResourceHost.StringTable.t6FpsLk51uC(294826),
                    ResourceHost.StringTable.t6FpsLk51uC(492096)
                },
                {
                    ResourceHost.StringTable.t6FpsLk51uC(297650),
                    ResourceHost.StringTable.t6FpsLk51uC(493940)
                }
            };
        }

        public override string GetDeviceNum()
        {
            try
            {
                // Same query as GetCertSN, but after logging, the exception is passed on to the
                // caller instead of being turned into an empty string.
                return axHitrusUsbKey1.SOF_GetCertInfo(strSigCert, 2);
            }
            catch (Exception ex)
            {
                ShowLog(ResourceHost.StringTable.t6FpsLk51uC(494136) + ex.Message + System.Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(477888) + ex.StackTrace);
                throw ex;
            }
        }
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        public override string GetDeviceNumWithLic(string FlagData)
        {
            try
            {
                // Always returns an empty string, whatever FlagData holds.
                return "";
            }
            catch (Exception ex)
            {
                return "";
            }

        }

        public SealCertProvider()
            : base()
        {
            // Starts both certificates empty, so getters pass an empty certificate until CertInit
            // succeeds.
            Progid = new string[2] { "", "" };
            usrPin = ResourceHost.StringTable.t6FpsLk51uC(494180);
            strSigCert = "";
            strEncCert = "";
        }
    }
}
