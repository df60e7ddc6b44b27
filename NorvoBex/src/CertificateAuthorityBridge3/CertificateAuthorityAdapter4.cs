/*
 * Adapts the NorvoBex.CommonCA contract to a device bridge: nearly every override builds a fresh
 * CertificateNativeBridge, calls one of its methods and passes the result back. Failures are
 * caught and logged, and the caller gets a fallback such as "", 0 or a failure string from the
 * table. Only two fields are shared across calls: the PIN last entered and the ProgID list set in
 * the constructor. SignData and GetDecryptSK use the same PIN step: when the bridge reports no
 * login, a dialog asks for a PIN, which is checked through the bridge before the real work runs.
 * DataVerifyOnServer alone leaves the bridge and calls a web service, while the EpClient methods
 * only build client-side text.
 */
namespace CertificateAuthorityBridge3
{
    using System;
    using System.Text;
    using CaContracts;
    using Helpers;

    /// <summary>
    /// Keeps no bridge instance between calls, so each method gets its own CertificateNativeBridge
    /// and shares no device state through this object.
    /// </summary>
    internal class CertificateAuthorityAdapter4 : NorvoBex.CommonCA
    {
        /// <summary>
        /// Starts empty from the constructor; each PIN prompt in SignData or GetDecryptSK
        /// overwrites it with the value typed in the dialog.
        /// </summary>
        private string userPin;
        /// <summary>
        /// Filled once in the constructor with two table strings and returned by GetProgID.
        /// </summary>
        private string[] progIds;

        /// <summary>
        /// 返回证书类型
        /// </summary>
        /// <returns>CA类型</returns>
        public override int CAType()
        {
            // Fixed value with no device access, so it can be called before any initialisation.
            return 139;
        }

        /// <summary>
        /// 获取支持的ProgID列表
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the array itself, not a copy, so callers share the same instance the
            // constructor built and a change to one of its elements shows up on later calls.
            return this.progIds;
        }

        /// <summary>
        /// CA实现类初始化
        /// </summary>
        /// <param name="nCertPurpose"></param>
        /// <returns></returns>
        public override int CAInit(int nCertPurpose)
        {
            try
            {
                // Reports success (1) without any device work; 0 is the value for the failure
                // path.
                return 1;
            }
            catch (Exception ex)
            {
                // Same log layout used by every catch in this class: a method-specific table
                // prefix, the exception message, a newline, a shared table label, then the stack
                // trace.
                ShowLog(StringTable.StringTable.GetString2(1760698) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 证书类释放资源
        /// </summary>
        public override void CAClose()
        {
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="nCertPurpose"></param>
        /// <param name="strStoreName"></param>
        /// <param name="strCertFromWhere"></param>
        /// <returns></returns>
        public override int CertInit(int nCertPurpose, string strStoreName, string strCertFromWhere)
        {
            try
            {
                // A new bridge per call; nothing from a previous call carries over.
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                string @__DN = @__dev.zpHToIIh7I();
                // Three outcomes: 0 when zpHToIIh7I returns null or anything throws, 2 when the
                // returned text contains a certain table substring, and 1 for any other non-null
                // text.
                if (@__DN == null)
                {
                    return 0;
                }
                if (@__DN.Contains(StringTable.StringTable.GetString2(1760754)))
                {
                    return 2;
                }
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1760762) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 加载签章证书并获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                // The bridge result is passed through unchanged, so a null from jlCTsMtsUI reaches
                // the caller as null; GetDeviceNum makes the same call but turns null into "".
                return @__dev.jlCTsMtsUI();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1760792) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签章证书机构名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                // Every occurrence of a table substring is stripped from the unit name. If
                // V7KT9dDfd4 returned null, Replace would throw NullReferenceException, which the
                // catch turns into "".
                return @__dev.V7KT9dDfd4().Replace(StringTable.StringTable.GetString2(1749860), "");
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1760826) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签章证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                // Passes the bridge text through as is, with no parsing or reformatting here.
                return @__dev.QyETp4CNLP();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1760862) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取证书机构代码及姓名与《CA安全认证系统X509证书规范》一致
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string b64)
        {
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                // The subject text comes from the bridge's vGcTytRLvk and is returned unchanged.
                return @__dev.vGcTytRLvk();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1760900) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 证书设备编号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                // Same bridge call as GetCertSN; the only difference is that null is mapped to ""
                // below, so callers of this method never see null on the normal path.
                string @__str = @__dev.jlCTsMtsUI();
                if (@__str == null)
                {
                    return "";
                }
                return @__str;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1760938) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书上下文
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                // Passed through unchanged; "" only when an exception is caught.
                return @__dev.YrlTYkSgbh();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1760976) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 通过证书进行签名
        /// </summary>
        /// <param name="b64"></param>
        /// <param name="nAlgType"></param>
        /// <returns></returns>
        public override string SignData(string b64, short nAlgType)
        {
            // Filled through ref by rLkTjV2LGD and shown to the user when the PIN check fails.
            int errorCode = 0;
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                string message = string.Empty;
                string signature;
                // The PIN step runs only when UOdThGkapg returns false; when it returns true,
                // signing goes straight to WcyTqHLsdI with no dialog.
                if (!@__dev.UOdThGkapg())
                {
                    PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
                    pinDialog.ShowDialog();
                    this.userPin = pinDialog.GetPin();
                    // Either a particular table string or an empty entry counts as no PIN, and the
                    // method returns "" before any device call is made with it.
                    if (this.userPin == StringTable.StringTable.GetString2(831296) || this.userPin == "")
                    {
                        return "";
                    }
                    // A return of 0 means the PIN was rejected: a message box shows the table text
                    // followed by errorCode, so a code of 5 is shown with "5" appended, and "" is
                    // returned. The third argument differs from the one GetDecryptSK passes.
                    if (@__dev.rLkTjV2LGD(this.userPin, ref errorCode, StringTable.StringTable.GetString2(299824)) == 0)
                    {
                        System.Windows.Forms.MessageBox.Show(StringTable.StringTable.GetString2(1761016) + errorCode.ToString());
                        return "";
                    }
                }
                // The bridge reports its status through message; the signature is returned only
                // when message equals a particular table string, otherwise "" comes back even if
                // signature holds text.
                signature = @__dev.WcyTqHLsdI(b64, ref message);
                if (message == StringTable.StringTable.GetString2(1585864))
                {
                    return signature;
                }
                return "";
            }
            catch (Exception ex)
            {
                // Unlike most catches here, the log also appends the input b64 after a table
                // label.
                ShowLog(StringTable.StringTable.GetString2(1761044) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + b64);
                return "";
            }
        }

        /// <summary>
        /// 验证签名字符串是否通过
        /// </summary>
        /// <param name="strInData">原文</param>
        /// <param name="strSignData">签名字符串</param>
        /// <param name="strSignCert">签名证书，base64编码</param>
        /// <param name="nSignCertType">签名证书格式，1是PEM，2是DER</param>
        /// <param name="strNoSignCert">签验证书(通常是验签方证书的根证书或者是上一级的中级CA证书)，base64编码</param>
        /// <param name="nNoSignCertType">签验证书格式，1是PEM，2是DER</param>
        /// <param name="nAlgType">签名值算法：1、RSA算法，2、SM2算法（G002=硬件，G003=软件）</param>
        /// <returns></returns>
        public override string DataVerify(string strInData, string strSignData, string strSignCert, short nSignCertType, string strNoSignCert, short nNoSignCertType, short nAlgType)
        {
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                // Returns one of two table strings: GetString2(11324) when hvyTZpbxKA is true, and
                // GetString2(69826) when it is false or an exception is caught. DataVerifyOnServer
                // uses the same pair for pass and fail.
                if (@__dev.hvyTZpbxKA(strSignCert))
                {
                    return StringTable.StringTable.GetString2(11324);
                }
                return StringTable.StringTable.GetString2(69826);
            }
            catch (Exception ex)
            {
                // The log carries the original data, the signature and the signing certificate,
                // each after its own table label.
                ShowLog(StringTable.StringTable.GetString2(1761068) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + strInData + StringTable.StringTable.GetString2(94774) + strSignData + StringTable.StringTable.GetString2(94796) + strSignCert);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 验证签名字符串是否通过
        /// </summary>
        /// <param name="strInData">原文</param>
        /// <param name="strSignData">签名字符串</param>
        /// <param name="strSignCert">签名证书，base64编码</param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string strInData, string strSignData, string strSignCert)
        {
            try
            {
                bool wrongcert;
                bool valid;
                // A new web-service proxy for every call; its Timeout is set to 5000 before the
                // request, and any exception from the call, timeout included, ends in the catch
                // and the failure string.
                NorvoBex.SNNCAService.CertificateAuthorityServices server = new NorvoBex.SNNCAService.CertificateAuthorityServices();
                server.Timeout = 5000;
                // An app setting, looked up under a table key, can replace the proxy's Url; when
                // it is missing or empty, the Url already set on the proxy is kept.
                string config = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1761092)];
                if (!string.IsNullOrEmpty(config))
                {
                    server.Url = config;
                }
                // Passes only when wrongcert is false and valid is true; for example
                // wrongcert=false with valid=false still returns the failure string.
                server.checkSNCAPKCS7Certificate(strSignCert, out wrongcert, out valid);
                if (wrongcert || !valid)
                {
                    return StringTable.StringTable.GetString2(69826);
                }
                return StringTable.StringTable.GetString2(11324);
            }
            catch (Exception ex)
            {
                // This catch writes through WriteLog at LogLevel.Error rather than ShowLog, and
                // adds the original data to the entry.
                this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1761124) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + strInData);
                return StringTable.StringTable.GetString2(69826);
            }
        }

        /// <summary>
        /// 取加密证书
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                // The encryption certificate text comes straight from l2eTApjLGd; "" only on
                // exception.
                return @__dev.l2eTApjLGd();
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1761154) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 加密生成随机对称密钥
        /// </summary>
        /// <param name="strBase64Cert"></param>
        /// <param name="strBase64SymKey"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strBase64Cert, string strBase64SymKey)
        {
            // strBase64SymKey is first tried as a file path. If a file exists there, its text,
            // with two table substrings removed, is the first argument to G4CTkInIIG; otherwise
            // the bridge's own certificate from fvWTVobjGl is used. ReadAllText runs outside the
            // try, so an error while reading the file reaches the caller instead of returning "".
            if (System.IO.File.Exists(strBase64SymKey))
            {
                ShowLog(StringTable.StringTable.GetString2(1761194));
                string certText = System.IO.File.ReadAllText(strBase64SymKey).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
                try
                {
                    CertificateNativeBridge @__dev = new CertificateNativeBridge();
                    string message = string.Empty;
                    // The certificate text goes first and strBase64Cert second; message is filled
                    // by the bridge but not looked at here.
                    return @__dev.G4CTkInIIG(certText, strBase64Cert, ref message);
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(1761224) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog(StringTable.StringTable.GetString2(1761256));
                try
                {
                    // An empty strBase64Cert ends this branch with a log entry and "", without
                    // creating a bridge.
                    if (strBase64Cert != "")
                    {
                        CertificateNativeBridge @__dev2 = new CertificateNativeBridge();
                        string message = string.Empty;
                        string encryptCert = @__dev2.fvWTVobjGl(ref message);
                        // message is reset so the second bridge call starts from an empty value
                        // rather than the first call's output.
                        message = string.Empty;
                        return @__dev2.G4CTkInIIG(encryptCert, strBase64Cert, ref message);
                    }
                    ShowLog(StringTable.StringTable.GetString2(485040));
                    return "";
                }
                catch (Exception ex)
                {
                    ShowLog(StringTable.StringTable.GetString2(1761286) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                    return "";
                }
            }
        }

        /// <summary>
        /// 解密对称密钥
        /// </summary>
        /// <param name="EncSymKey"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string EncSymKey)
        {
            string message = string.Empty;
            int errorCode = 0;
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                // Same PIN step as SignData: prompt only when UOdThGkapg is false, reject a table
                // value or empty input, then check through rLkTjV2LGD with this method's own third
                // argument.
                if (!@__dev.UOdThGkapg())
                {
                    PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
                    pinDialog.ShowDialog();
                    this.userPin = pinDialog.GetPin();
                    if (this.userPin == StringTable.StringTable.GetString2(831296) || this.userPin == "")
                    {
                        return "";
                    }
                    if (@__dev.rLkTjV2LGD(this.userPin, ref errorCode, StringTable.StringTable.GetString2(1735520)) == 0)
                    {
                        System.Windows.Forms.MessageBox.Show(StringTable.StringTable.GetString2(1761016) + errorCode.ToString());
                        return "";
                    }
                }
                // Whatever JsAT06sWcN returns is handed back; unlike SignData, the message it sets
                // is not checked.
                return @__dev.JsAT06sWcN(EncSymKey, ref message);
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1761318) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 输出客户端js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            //返回客户端js
            StringBuilder sb = new StringBuilder();
            string path = "";
            // HttpContext.Current exists only while serving an ASP.NET request; outside one, path
            // stays "" and the script line below gets nothing inserted.
            if (System.Web.HttpContext.Current != null)
            {
                // The current millisecond (0–999) goes between two table strings, so at
                // 12:00:00.347 the text "347" sits after the application path.
                path = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + System.DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
            }
            // The script is emitted as table lines appended in a fixed order; moving or dropping
            // one changes the script the client receives.
            sb.AppendLine(StringTable.StringTable.GetString2(1761346));
            sb.AppendLine(StringTable.StringTable.GetString2(1761578));
            sb.AppendLine(StringTable.StringTable.GetString2(1761914));
            sb.AppendLine(StringTable.StringTable.GetString2(1762386));
            sb.AppendLine(StringTable.StringTable.GetString2(1762728));
            sb.AppendLine(StringTable.StringTable.GetString2(1763118));
            sb.AppendLine(StringTable.StringTable.GetString2(1763516));
            sb.AppendLine(StringTable.StringTable.GetString2(1763996));
            sb.AppendLine(StringTable.StringTable.GetString2(1764540));
            sb.AppendLine(StringTable.StringTable.GetString2(1764892));
            sb.AppendLine(StringTable.StringTable.GetString2(1765498));
            sb.AppendLine(StringTable.StringTable.GetString2(1766736));
            sb.AppendLine(StringTable.StringTable.GetString2(1767150));
            sb.AppendLine(StringTable.StringTable.GetString2(1767732));
            sb.AppendLine(StringTable.StringTable.GetString2(1768462));
            sb.AppendLine(StringTable.StringTable.GetString2(1768732));
            // The only line with run-time content: path is spliced between two table strings.
            sb.AppendLine(StringTable.StringTable.GetString2(1769094) + path + StringTable.StringTable.GetString2(1744414));
            sb.AppendLine(StringTable.StringTable.GetString2(1769412));
            sb.AppendLine(StringTable.StringTable.GetString2(1769822));
            sb.AppendLine(StringTable.StringTable.GetString2(1770156));
            sb.AppendLine(StringTable.StringTable.GetString2(1772270));
            sb.AppendLine(StringTable.StringTable.GetString2(1772828));
            sb.AppendLine(StringTable.StringTable.GetString2(1749136));
            sb.AppendLine(StringTable.StringTable.GetString2(1773064));
            sb.AppendLine(StringTable.StringTable.GetString2(1773528));
            return sb;
        }

        /// <summary>
        /// 输出obj标签
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The object markup is a single table line; no runtime values are added.
            sb.AppendLine(StringTable.StringTable.GetString2(1757802));
            return sb;
        }

        /// <summary>
        /// 返回服务器端Axd名
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // Empty, so no server-side handler name is given for this adapter.
            return "";
        }

        /// <summary>
        /// 取得JS4JS返回的字符串
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // An empty builder each call; no extra script is produced.
            return new StringBuilder();
        }

        /// <summary>
        /// 返回当前新体系的证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Constant table string; no device access.
            return StringTable.StringTable.GetString2(69820);
        }

        /// <summary>
        /// 客户端检查是否需要校验PIN
        /// </summary>
        /// <param name="b64"></param>
        /// <returns></returns>
        public override int CheckUserPin(string b64)
        {
            try
            {
                CertificateNativeBridge @__dev = new CertificateNativeBridge();
                // Maps the bridge value to three codes: 1 when fo2TRQ4oLG returns 1, 0 for any
                // other value (a return of 3 gives 0), and 2 when an exception is caught.
                if (@__dev.fo2TRQ4oLG(b64) == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception ex)
            {
                ShowLog(StringTable.StringTable.GetString2(1773900) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1760728) + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 返回值1 单证书 2 双证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Constant; the bridge is not asked how many certificates are present.
            return 1;
        }

        /// <summary>
        /// Constant false, with no device access.
        /// </summary>
        public override bool IsNeedCheckGetCertSN()
        {
            return false;
        }

        /// <summary>
        /// 获取企业签名数据中的企业信息
        /// </summary>
        /// <param name="b64"></param>
        /// <returns></returns>
        public override string GetSignatureInfo(string b64)
        {
            try
            {
                // The only place the bridge is built with the false argument; any exception is
                // swallowed without a log entry and "" is returned.
                CertificateNativeBridge @__dev = new CertificateNativeBridge(false);
                return @__dev.mM7T3ggSPm(b64);
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// Sets the starting state: an empty PIN and a two-entry ProgID list taken from the table,
        /// which GetProgID later returns as is.
        /// </summary>
        public CertificateAuthorityAdapter4()
        {
            this.userPin = "";
            this.progIds = new string[]{
                StringTable.StringTable.GetString2(277736),
                StringTable.StringTable.GetString2(501482)
            };
        }
    }
}
