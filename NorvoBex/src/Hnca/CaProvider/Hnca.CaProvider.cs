/*
 * Adapts a certificate ActiveX control to the NorvoBex.CommonCA contract, covering certificate
 * selection, certificate queries, detached signing and verification, and envelope encryption and
 * decryption. CAInit builds a HncaHostForm, which is never shown here, and keeps its control in
 * hncaCtrl. Every control-using method shares that field, so CAInit must run first, and CAClose
 * drops the reference. Most queries first call SetCert with a string-table key, then read one
 * field through GetCertInfo with a numeric index. Exceptions from control calls are caught,
 * written with WriteLog, and turned into 0, "" or "-1" rather than passed on.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using AxHncaCtrlLibN;
using Hnca.Ui;
using LogLevel = NorvoBex.CABase.LogLevel;

namespace Hnca.CaProvider
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class HncaCaProvider : NorvoBex.CommonCA
    {
        #region 实现
        /// <summary>
        /// 证书控件
        /// </summary>
        public AxHncaCtrl hncaCtrl;

        /// <summary>
        /// Two program identifiers are loaded from the string table in the constructor, and
        /// GetProgID hands out this same array instance.
        /// </summary>
        private string[] progIds;

        public HncaCaProvider()
        {
            progIds = new string[] { StringTable.StringTable.GetString2(277736), StringTable.StringTable.GetString2(742888) };
        }

        /// <summary>
        /// CA类型
        /// </summary>
        public override int CAType()
        {
            return 8;
        }

        /// <summary>
        /// 获取Key
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// CA初始化
        /// </summary>
        public override int CAInit(int data)
        {
            try
            {                
                // Constructing the form runs InitializeComponent, which creates the ActiveX
                // control and restores its saved state. Only the control is kept; the form itself
                // is not stored.
                var form = new HncaHostForm();
                hncaCtrl = form.hncaControl;

                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "初始化 Control 控件异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                // On this path hncaCtrl keeps its earlier value, so after a failed first init
                // later calls hit a null control and their own catch blocks log the
                // NullReferenceException.
                return 0;
            }
        }

        /// <summary>
        /// 关闭证书
        /// </summary>
        public override void CAClose()
        {
            // After this, every control-using method fails inside its try block on the null
            // reference and returns its failure value.
            hncaCtrl = null;
        }

        /// <summary>
        /// 打开证书界面
        /// </summary>
        /// <returns>成功返回1，失败返回0</returns>
        public override int CertInit(int certType, string condition, string extra)
        {
            try
            {
                hncaCtrl.SetCertChooseType(1);
                // The control reports success with 0, which maps to this provider's 1. Any other
                // SetCert result, or an exception, becomes 0.
                if (hncaCtrl.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "") == 0)
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "初始化手写签名控件MenuStrip发生异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取证书序列
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Selecting the certificate again before reading means this query does not depend
                // on CertInit having run earlier.
                hncaCtrl.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "");
                return hncaCtrl.GetCertInfo(2, "");
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "得到证书序列号Control 控件异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的持有者信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                hncaCtrl.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "");
                string subject = hncaCtrl.GetCertInfo(0, "");
                // Takes the text between the first "CN=" and ",OU=". For "CN=Alpha,OU=Unit", the
                // start is 0+3=3 and ",OU=" is at 8, so the length is 5, giving "Alpha". If ",OU="
                // is missing or comes before "CN=", the length is negative, Substring throws and
                // the catch returns "".
                return subject.Substring(subject.IndexOf("CN=") + 3, subject.IndexOf(",OU=") - (subject.IndexOf("CN=") + 3));
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "得到证书的持有者信息Control 控件异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 返回证书的有效期
        /// </summary>
        /// <returns>String型的证书有效期</returns>
        public override string GetCertValidDate()
        {
            try
            {
                // No SetCert call comes before this read, so the value comes from whichever
                // certificate an earlier call left selected in the control.
                return hncaCtrl.GetCertInfo(6, "");
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "返回证书的有效期Control 控件异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书的DN项
        /// </summary>
        /// <returns>当前证书的DN项</returns>
        public override string GetCertDN(string item)
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "获得CertDN失败异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 返回证书内容
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                hncaCtrl.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "");
                return hncaCtrl.GetCertInfo(8, "");
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "返回证书的序列号Control 控件异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 对原文进行签名
        /// </summary>
        /// <param name="data">明文</param>
        /// <param name="certLocation">证书位置</param>
        /// <returns>签名结果</returns>
        public override string SignData(string data, short certLocation)
        {
            try
            {
                // Only a negative SetCert result stops signing here, whereas CertInit treats any
                // nonzero result as failure.
                if (hncaCtrl.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "") < 0)
                {
                    ShowLog("初始化手写签名控件，　请开启服务，或重试！");
                    return "";
                }
                return hncaCtrl.DetachSign("", data).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "原文进行签名Control 控件异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "d:" + data);
            }
            // Reached only after an exception was caught, giving the same empty result as the
            // SetCert failure.
            return "";
        }

        /// <summary>
        /// 验证签名是否合法
        /// </summary>
        /// <param name="signature">签名</param>
        /// <param name="source">原文</param>
        /// <param name="certificate">证书</param>
        /// <returns>验证成功返回1，失败默认返回-1</returns>
        public override string DataVerify(string signature, string source, string certificate, short base64Encoding, string sourceEncoding, short verifyMode, short flag)
        {
            try
            {
                // A 0 from the control maps to "1". Any other result, or an exception, maps to
                // "-1".
                if (hncaCtrl.VerifyDetachedSign(certificate, signature) == 0)
                    return "1";
                else
                    return "-1";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "验证签名是否合法Control 控件异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace + "s:" + signature + "str:" + source + "enStr:" + certificate);
                return "-1";
            }
        }
        
        /// <summary>
        /// 获取加密证书
        /// </summary>
        /// <returns>加密证书</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // This uses a different string-table key from the signing-side methods, then reads
                // the same GetCertInfo index 8 as GetCertConext. The two methods differ only in
                // which certificate SetCert selects.
                hncaCtrl.SetCert(StringTable.StringTable.GetString2(308618), "", "", "", "", "");
                return hncaCtrl.GetCertInfo(8, "");
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "验证签名是否合法Control 控件异常：" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密Envelop包
        /// </summary>
        /// <param name="data">待加密数据</param>
        /// <param name="certPath">加密证书文件</param>
        /// <returns>Envelop包</returns>
        public override string GetEncryptSK(string data, string certPath)
        {
            //加密文件
            if (File.Exists(certPath))
            {
                // An existing certPath selects this file branch. File.Exists is false for null,
                // empty or missing paths, and all of those fall through to the
                // selected-certificate branch.
                ShowLog("文件加密功能：");
                // Removing the PEM header and footer, then every CR and LF, leaves the Base64 body
                // as one line. A file of BEGIN line, two body lines and END line becomes the two
                // body lines joined.
                string cert = File.ReadAllText(certPath).Replace("-----END CERTIFICATE-----", "").Replace("-----BEGIN CERTIFICATE-----", "");
                cert = cert.Replace("\n", "");
                cert = cert.Replace("\r", "");
                try
                {
                    return hncaCtrl.EncryptEnvelop(data, cert);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GetEncryptSK失败" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("文字加密功能：");
                try
                {
                    // Without a certificate file, the envelope is built for the certificate
                    // SetCert selects, read back through GetCertInfo index 8.
                    if (hncaCtrl.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "") < 0)
                        return "";
                    string cert = hncaCtrl.GetCertInfo(8, "");
                    return hncaCtrl.EncryptEnvelop(data, cert);
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "GetEncryptSK" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 解密Envelop包
        /// </summary>
        /// <param name="envelope">Envelop包</param>
        /// <returns>解密结果</returns>
        public override string GetDecryptSK(string envelope)
        {
            try
            {
                // Any control exception yields "", so callers cannot tell an empty plaintext from
                // a failure.
                return hncaCtrl.DecryptEnvelop(envelope);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "GetDecryptSK" + ex.Message + Environment.NewLine + "StackTrace:" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取得Client控件的类名和CLSID
        /// </summary>
        /// <returns>The JS 脚本</returns>
        public override StringBuilder EpClientJS()
        {
            StringBuilder jsBuilder = new StringBuilder();
            return jsBuilder;
        }

        /// <summary>
        /// EpClientJS4JS
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder jsBuilder = new StringBuilder();
            return jsBuilder;
        }

        /// <summary>
        /// OBJECT标签
        /// </summary>
        /// <returns>The JS 脚本</returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder jsBuilder = new StringBuilder();
            return jsBuilder;
        }

        /// <summary>
        /// 校验用户证书口令
        /// </summary>
        public override int CheckUserPin(string pin)
        {
            return 2;
        }

        /// <summary>
        /// Gets the type of the cer.
        /// </summary>
        /// <returns>1</returns>
        public override int GetCerType()
        {
            return 1;
        }       
        #endregion
    }
}
