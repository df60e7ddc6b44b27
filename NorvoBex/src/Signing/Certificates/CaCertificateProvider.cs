/*
 * Wraps COM certificate components as a certificate-authority provider. It loads a signing
 * certificate and an encryption certificate from the local store, then signs, verifies, encrypts
 * and decrypts with them, and reads subject details from the signing certificate. CAInit must run
 * first, because it creates the shared certificate collection that each Load method reconfigures
 * and reloads. The two loaded certificates are cached in fields, and most getters load the signing
 * one lazily while it is still null. Server-side verification and decryption hand over to
 * ServerVerifier when the local component fails. The class also emits client script and object
 * markup, and returns fixed answers for type, PIN-level and root-check queries.
 */
using EpCertToolLib;
using HSICCERTXLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using AxIWEBOALib;
using System.Diagnostics;
using NorvoBex;

namespace Signing.Certificates
{
    using ServerVerifier = NorvoBex.CQGGFWCA.CQGGFWCAImp;
    /// <summary>
    /// 烟草省中心
    /// </summary>
    class CaCertificateProvider : NorvoBex.CommonCA
    {
        //证书对象
        CertificateX objCertX;
        /// <summary>
        /// Encryption certificate cached by LoadEncryptCert and read by GetCertEncrypt,
        /// GetEncryptSK and GetDecryptSK.
        /// </summary>
        CertificateX objCertXEnc;
        /// <summary>
        /// Shared collection created by CAInit and cleared by CAClose. Each Load method overwrites
        /// its filter properties before loading, so the filter from the most recent Load stays set
        /// on it.
        /// </summary>
        CertificateCollectionX g_objCertColl;
        //文件名
        private string[] caList = new string[] { "lanrirel","meltavia" };
        //获取CA类型
        public override int CAType()
        {
            return 343;
        }

        /// <summary>
        /// 初始化CA组件
        /// </summary>
        /// <param name="iClientAdmin">1 联网版  0 单机版</param>
        /// <returns>1成功 其他数字为错误号 参见 错误编号对照表</returns>
        public override int CAInit(int iClientAdmin)
        {
            try
            {
                // The Load methods and the file branch of GetEncryptSK use this collection without
                // creating it, so this call is their precondition. iClientAdmin is not read. The
                // method returns 1 on success, or 0 after logging when the COM object cannot be
                // created.
                g_objCertColl = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception err)
            {
                ShowLog("初始化CA组件 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return 0;
            }
        }

        //获取Ca支持的项目列表
        public override string[] GetProgID()
        {
            // Returns the field's own array instance, so a caller that changes an element changes
            // the list this provider reports afterwards.
            return caList;
        }

        //关闭CA组件
        public override void CAClose()
        {
            // Until CAInit runs again, the lazy loads in the getters cannot reach a collection, so
            // those getters end in their catch blocks and return empty strings.
            g_objCertColl = null;
            objCertX = null;
            objCertXEnc = null;
        }

        //获取颁发者名称，单一
        public override string GetIssuer()
        {
            // The order decides the result: configured value first, then the default when it is
            // missing or empty, then the process-name override. For example, config "X" in a
            // process named "iisexpress" gives "sgcc", and the same config in "app" gives "X".
            string issuer = ConfigurationManager.AppSettings["issuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "省";
            }
            if (Process.GetCurrentProcess().ProcessName.ToLower().Contains("iis"))
            {
                issuer = "sgcc";
            }
            return issuer;
        }
        //获取签名证书对象
        public bool LoadSignCert()
        {
            try
            {
                //自动过滤
                g_objCertColl.Quiet = 1;
                g_objCertColl.CryptoInterface = 3;
                g_objCertColl.ProviderModuleName = "SGPKICSP.dll";
                g_objCertColl.CF_KeyUsage = 32;
                g_objCertColl.CF_Issuer_Contains = GetIssuer();
                // Load's result is treated as the number of matches: 0 fails, 1 takes the only
                // certificate, and anything larger asks the user to pick one. Any exception,
                // including one from an uninitialised collection, returns false and leaves
                // objCertX unchanged.
                int i = g_objCertColl.Load();
                if (i == 0)
                {
                    return false;
                }
                else if (i == 1)
                {
                    objCertX = g_objCertColl.GetAt(0);
                    objCertX.Quiet = 1;
                    return true;
                }
                else
                {
                    // Even with Quiet set on the collection, more than one match opens an
                    // interactive selection dialog, so this path needs a UI session.
                    objCertX = g_objCertColl.SelectCertificateDialog();
                    objCertX.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        //获取签名证书对象
        public bool LoadSignCertAnyIssuer()
        {
            try
            {
                //自动过滤
                g_objCertColl.Quiet = 1;
                g_objCertColl.CryptoInterface = 3;
                g_objCertColl.ProviderModuleName = "SGPKICSP.dll";
                g_objCertColl.CF_KeyUsage = 32;
                // Same as LoadSignCert except that the issuer filter is a fixed literal substring
                // instead of GetIssuer's configured value.
                g_objCertColl.CF_Issuer_Contains = "爱迪尔CA";
                int i = g_objCertColl.Load();
                if (i == 0)
                {
                    return false;
                }
                else if (i == 1)
                {
                    objCertX = g_objCertColl.GetAt(0);
                    objCertX.Quiet = 1;
                    return true;
                }
                else
                {
                    objCertX = g_objCertColl.SelectCertificateDialog();
                    objCertX.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        //获取加密证书对象
        public bool LoadEncryptCert()
        {
            try
            {
                g_objCertColl.Quiet = 1;
                g_objCertColl.CryptoInterface = 3;
                g_objCertColl.ProviderModuleName = "SGPKICSP.dll";
                // Differs from LoadSignCert only in the key-usage filter value (16 instead of 32)
                // and in storing the result in objCertXEnc.
                g_objCertColl.CF_KeyUsage = 16;
                g_objCertColl.CF_Issuer_Contains = GetIssuer();
                int i = g_objCertColl.Load();
                if (i == 0)
                {
                    return false;
                }
                else if (i == 1)
                {
                    objCertXEnc = g_objCertColl.GetAt(0);
                    objCertXEnc.Quiet = 1;
                    return true;
                }
                else
                {
                    objCertXEnc = g_objCertColl.SelectCertificateDialog();
                    objCertXEnc.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        //CA识别号初始化
        public override int CertInit(int iQuiet, string sCertDN, string sCertSN)
        {
            try
            {
                // The && short-circuits, so the encryption certificate is only loaded after the
                // signing one succeeds. iQuiet, sCertDN and sCertSN are not read.
                if (LoadSignCert() && LoadEncryptCert())
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception err)
            {
                ShowLog("CA识别号初始化 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return 0;
            }
        }

        //1.7获取证书序列号 
        public override string GetCertSN()
        {
            try
            {
                // LoadSignCert's result is ignored. If loading fails, objCertX stays null, the
                // property access throws, and the catch returns "".
                if (objCertX == null) { LoadSignCert(); }
                
                return objCertX.SerialNumber;
            }
            catch (Exception err)
            {
                ShowLog("获取证书序列号 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return "";
            }
        }

        //1.8取证书持有者名称    
        public override string GetCertUnitName()
        {
            try
            {
                string empName = "";
                // Goes through GetCertConext, so it triggers the same lazy load. If the content
                // comes back empty, the constructor throws and the method returns "".
                X509Certificate2 oCert = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                string fullName = oCert.Subject;
                if (!string.IsNullOrEmpty(fullName))
                {
                    // Worked example: the subject "CN=a@b@c" splits into ["CN=a","b","c"]. An
                    // issuer containing either marker picks index 2 ("c"), any other issuer picks
                    // index 1 ("b"). A subject with exactly one '@' has no index 2, so the first
                    // branch throws and returns "".
                    if (fullName.Split('@').Length > 1)
                    {
                        if (oCert.Issuer.ToUpper().Contains("SGCC") || oCert.Issuer.ToUpper().Contains("爱迪尔"))
                        {
                            empName = fullName.Split('@')[2];
                        }
                        else
                        {
                            empName = fullName.Split('@')[1];
                        }
                    }
                    else
                    {
                        // The greedy group takes everything after the first "CN=" to the end. For
                        // example, "CN=Li, O=Org" yields "Li, O=Org".
                        Match match = Regex.Match(fullName, @"CN=(.+)");
                        if (match.Success) { empName = match.Groups[1].Value.Trim(); }
                    }
                }
                return empName;
            }
            catch (Exception err)
            {
                WriteLog(CABase.LogLevel.Error, "从证书获取获取证书对应名称 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return "";
            }
        }
        //1.9取证书持有者单位     证书是公民身份号码和单位统一社会信用码，所以此方法返回单位统一社会信用码
        public override string GetCertSubject()
        {
            try
            {
                string empUnitName = "";
                X509Certificate2 oCert = new X509Certificate2(Encoding.UTF8.GetBytes(GetCertConext()));
                string fullName = oCert.Subject;
                if (!string.IsNullOrEmpty(fullName))
                {
                    // Index mapping is the reverse of GetCertUnitName: matching issuers take part
                    // 1, others part 2. With the earlier "CN=a@b@c" example, that gives "b" or
                    // "c". A subject without '@' has only one part, so the indexing throws and the
                    // method returns "".
                    if (oCert.Issuer.ToUpper().Contains("SGCC") || oCert.Issuer.ToUpper().Contains("爱迪尔"))
                    {
                        empUnitName = fullName.Split('@')[1];
                    }
                    else
                    {
                        empUnitName = fullName.Split('@')[2];
                    }
                }
                return empUnitName;
            }
            catch (Exception err)
            {
                ShowLog("JNCA获取证书持有者单位 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return "";
            }
        }
        // 1.10取证书有效期
        public override string GetCertValidDate()
        {
            try
            {
                if (objCertX == null) { LoadSignCert(); }
                // Returns the component's expiry value as its own string form, without
                // reformatting.
                return objCertX.NotAfterSystemTime;
            }
            catch (Exception err)
            {
                ShowLog("取证书有效期 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return "";
            }
        }

        // 1.11获取证书DN
        public override string GetCertDN(string sCertSN)
        {
            try
            {
                if (objCertX == null) { LoadSignCert(); }
                // Returns the issuer of the cached signing certificate. sCertSN is not used to
                // choose a certificate.
                return objCertX.Issuer;
            }
            catch (Exception err)
            {
                ShowLog("获取证书DN 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return "";
            }
        }

        // 1.12获取证书对象所代表的机构代码
        public override string GetUnitOrgNum()
        {
            try
            {
                if (objCertX == null) { LoadSignCert(); }
                return objCertX.OrganizationCode;
            }
            catch (Exception err)
            {
                ShowLog("获取证书对象所代表的机构代码 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return "";
            }
        }

        // 1.13获取签名证书字节流
        public override string GetCertConext()
        {
            try
            {
                if (objCertX == null) { LoadSignCert(); }
                // Raw content string that GetCertUnitName and GetCertSubject parse with
                // X509Certificate2.
                return objCertX.Content;
            }
            catch (Exception err)
            {
                ShowLog("获取签名证书字节流 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return "";
            }
        }

        // 1.14生成数据签名结果 
        public override string SignData(string sOriData, short iAlgorithm)
        {
            try
            {
                if (objCertX == null) { LoadSignCert(); }
                // iAlgorithm is not read. The signature always comes from the component's
                // PKCS1String over sOriData with the cached signing key.
                return objCertX.PKCS1String(sOriData);
            }
            catch (Exception err)
            {
                ShowLog("生成数据签名结果 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace + Environment.NewLine + "sOriData：" + sOriData);
                return "";
            }
        }

        /*1.15验证数据签名结果  
        *sSignature:	签名结果
        *sSignCert:     签名证书
        *sOriData :	原文数据
        *iAlgorithm:      签名方式
        *返回值:1为成功，0为失败
        */
        public override string DataVerify(string sSignature, string sSignCert, string sOriData, short iAlgorithm, string sIssuerDN, short iHashAlg, short LogType)
        {
            try
            {
                // Verification needs only the collection, not a loaded certificate: the signer's
                // certificate is built from the base64 text in sSignCert. The result is a string,
                // "1" or "0". sIssuerDN, iHashAlg and LogType are not read.
                if (g_objCertColl == null) { g_objCertColl = new CertificateCollectionXClass(); }
                CertificateX verifyCertX = g_objCertColl.CreateCertificateBase64(sSignCert);
                if (verifyCertX.PKCS1Verify((sOriData), (sSignature)).ToString() == "True")
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception err)
            {
                ShowLog("验证数据签名结果 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace + Environment.NewLine + "sSignature：" + sSignature + Environment.NewLine + "sSignCert：" + sSignCert + Environment.NewLine + "sOriData：" + sOriData);
                return "0";
            }
        }

        //验签方法----服务器端
        public override string DataVerifyOnServer(string sSignature, string sSignCert, string sOriData)
        {
            try
            {
                if (g_objCertColl == null) { g_objCertColl = new CertificateCollectionXClass(); }
                CertificateX verifyCertX = g_objCertColl.CreateCertificateBase64(sSignCert);
                // Quiet is set here but not in DataVerify. The success value here is "True" rather
                // than DataVerify's "1".
                verifyCertX.Quiet = 1;
                if (verifyCertX.PKCS1Verify((sOriData), (sSignature)).ToString() == "True")
                {
                    return "True";
                }
                else
                {
                    // A new ServerVerifier is built on each local failure, and its answer is
                    // returned as-is. The possible results are therefore "True", "0" from the
                    // catch, or whatever ServerVerifier returns.
                    return new ServerVerifier().DataVerifyOnServer(sSignature, sSignCert, sOriData);
                }
            }
            catch (Exception err)
            {
                ShowLog("验证数据签名结果 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace + Environment.NewLine + "sSignature：" + sSignature + Environment.NewLine + "sSignCert：" + sSignCert + Environment.NewLine + "sOriData：" + sOriData);
                return "0";
            }
        }
        //加密信息 得到加密证书
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazily loads the encryption certificate, then returns its content.
                if (objCertXEnc == null) { LoadEncryptCert(); }
                return objCertXEnc.Content;
            }
            catch (Exception err)
            {
                ShowLog("获取签名证书字节流 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return "";
            }
        }

        //加密信息
        public override string GetEncryptSK(string sOriData, string sCertAddress)
        {
            string sRet = "";
            // File.Exists is false for a missing, empty or null path, so each of those falls
            // through to the default encryption certificate.
            if (File.Exists(sCertAddress))
            {
                try
                {
                    ShowLog("加密密钥：使用证书路径");
                    // Strips the public-key markers and all line endings to leave one base64 line.
                    // "\r\n" goes first, then single "\r" and "\n". For example, "-----BEGIN
                    // PUBLIC KEY-----\nMIIB\n-----END PUBLIC KEY-----" becomes "MIIB".
                    string sCert = File.ReadAllText(sCertAddress).Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "").Replace("\r\n", "");
                    sCert = sCert.Replace("\r", "");
                    sCert = sCert.Replace("\n", "");
                    CertificateX fileCertX = g_objCertColl.CreateCertificateBase64(sCert);
                    sRet = fileCertX.PublicEncrypt(sOriData);
                }
                catch (Exception err)
                {
                    ShowLog("使用证书路径加密 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                    sRet = "";
                }
            }
            else
            {
                //使用默认选择证书加密
                try
                {
                    ShowLog("加密密钥：使用默认证书加密");
                    // Reloads on every call rather than reusing objCertXEnc, so a store with
                    // several matches shows the selection dialog again.
                    LoadEncryptCert();
                    sRet = objCertXEnc.PublicEncrypt(sOriData);
                }
                catch (Exception err)
                {
                    ShowLog("使用默认证书加密 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                    sRet = "";
                }
            }
            return sRet;
        }

        /// <summary>
        /// 信息解密
        /// </summary>
        /// <param name="sData">密文</param>
        /// <returns>成功返回明文，失败返回“”</returns>
        public override string GetDecryptSK(string sData)
        {
            string secretKey;
            try
            {
                // Reloads the encryption certificate on each call, as GetEncryptSK's default
                // branch does.
                LoadEncryptCert();
                string[] ciphertxts = null;
                // The "emios" separator wins whenever it appears; otherwise the other separator is
                // used. Input containing neither stays one chunk. For example, "AemiosB" gives
                // ["A","B"], and each chunk is decrypted and appended in order.
                if (sData.Contains("emios"))
                {
                    ciphertxts = sData.Split(new string[] { "emios" }, StringSplitOptions.None);
                }
                else
                {
                    ciphertxts = sData.Split(new string[] { "e/m+/i+/o+/s/" }, StringSplitOptions.None);
                }
                string result = "";
                for (int i = 0; i < ciphertxts.Length; i++)
                {
                    //单个解密
                    string temp = objCertXEnc.PrivateDecrypt(ciphertxts[i]);
                    // A single chunk that decrypts to empty discards everything already joined, so
                    // the result is all or nothing.
                    if (string.IsNullOrEmpty(temp))
                    {
                        //解密失败，改由另一种电子证书解密
                        result = "";
                        break;
                    }
                    else
                    {
                        //解密成功，进行拼接
                        result += temp;
                    }
                }
                // Any empty result, whether from a failed chunk or from plaintext that really is
                // empty, sends the whole original sData to ServerVerifier. If its CAInit(0) does
                // not return 1, the method returns "".
                if (string.IsNullOrEmpty(result))
                {
                    ServerVerifier zjcaHelper = new ServerVerifier();
                    if (zjcaHelper.CAInit(0) == 1)
                    {
                        result = zjcaHelper.GetDecryptSK(sData);
                    }
                }
                secretKey = result;
            }
            catch (Exception err)
            {
                ShowLog("信息解密 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                secretKey = "";
            }
            return secretKey;
        }

        //获取客户端js脚本集合
        public override StringBuilder EpClientJS()
        {
            // The same GetIssuer value fills both issuer filters in the script, so the client
            // filters on the issuer the server uses. A missing webCert setting concatenates as
            // empty, giving "CN=".
            StringBuilder js = new StringBuilder();
            string issuer = GetIssuer();
            string webCert = ConfigurationManager.AppSettings["webCert"];
            #region 初始化js对象
            js.AppendLine("var epClient = new tEpClient();");
            js.AppendLine("epClient.CF_Issuer_Contains = '" + issuer + "';");
            js.AppendLine("epClient.CF_Issuer_Contains_SignCert = '" + issuer + "';");
            js.AppendLine("epClient.Verify = true;");
            js.AppendLine("epClient.VerifyCtl = true;");
            js.AppendLine("epClient.Timestamp = false;");
            js.AppendLine("epClient.Hash = false;");
            js.AppendLine("epClient.ClientMod = false;");
            js.AppendLine("epClient.CtlInterface = 0;");
            js.AppendLine("epClient.CompatiblePolicy=0;");
            js.AppendLine("epClient.UIType=0;");
            js.AppendLine("epClient.ProviderModuleName = 'SGPKICSP.dll';");
            js.AppendLine("epClient.PKCS10_SubjectAttribs = 'CN="+ webCert + "';");
            js.AppendLine("epClient.QuietSigning = 1;");
            js.AppendLine("epClient.QuietSignData = 1;");
            js.AppendLine("epClient.QuietVerify=1;");
            js.AppendLine("epClient.QuietSeal=1;");
            js.AppendLine("epClient.QuietEnvelope=1;");
            js.AppendLine("epClient.QuietEncrypt = 0;");
            #endregion

            return js;
        }

        //客户端证书对象
        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Fixed markup: nothing from configuration is inserted, unlike EpClientJS.
            html.AppendLine("<object id=\"EpClient\" classid=\"CLSID:42F12232-FA61-43DA-8D3E-4D90CE70168C\" codebase=\"http://127.0.0.1:8181/Authorities.cab#4.0.0.2\">");
            html.AppendLine("</object>");
            return html;
        }

        //获取客户端js脚本集合（脚本调用方式）
        public override StringBuilder EpClientJS4JS()
        {
            // This provider supplies no script for the script-calling mode, only an empty builder.
            return new StringBuilder();
        }

        //获取客户端axd项目JS方法
        public override string EpClientAxdName()
        {
            // Returns an empty name, meaning this provider has no axd script entry.
            return "";
        }
        //证书类别
        public override string ZhengShuType()
        {
            return "软证书";
        }

        /// <summary>
        /// 获取设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Unlike the other getters, a failure here is logged and then rethrown, so callers
                // must handle the exception themselves.
                return new CertX().Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception err)
            {
                ShowLog("获取设备号 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                throw err;
            }
            finally { }
        }

        /// <summary>
        /// 验证证书密码
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string pin)
        {
            Form aForm = null;
            AxDocEdit axDoc = null;
            try
            {
                // Returns 1 when the control accepts the PIN, 0 when it rejects it, and 2 when
                // setting up or calling the control throws.
                axDoc = new AxDocEdit();
                aForm = new Form();
                axDoc.BeginInit();
                aForm.Controls.Add(axDoc);//DocEdit必须有一个父窗体
                axDoc.EndInit();
                if (axDoc.CheckUserPin(100, pin, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (Exception err)
            {
                ShowLog("获取设备号 出错：" + err.Message + Environment.NewLine + "StackTrace" + err.StackTrace);
                return 2;
            }
            finally
            {
                // Runs whether the check returned or threw. The null checks cover a failure before
                // the form or control was created.
                if (aForm != null)
                {
                    aForm.Close();
                }
                if (axDoc != null)
                {
                    axDoc.Dispose();
                }
            }
        }

        /// <summary>
        /// 取得证书类别
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;

        }


        /// <summary>
        /// 取得签章的证书里的签章人名和机构单位
        /// </summary>
        /// <returns>基本信息集合</returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Keys spell method names of this class, and values are the display labels for the
            // seal holder's details.
            return new Dictionary<string, string>()
            {
                { "GetCertValidDate","有效期" },
                { "GetCertUnitName","签章人" },
                { "GetCertSubject","持有者单位名称" }
            };
        }
        //验证PIN码，返回级别，是一个数字
        public override int CheckPinLevel()
        {
            // Fixed level. No PIN is read.
            return 9;
        }
        public override string CheckCert()
        {
            // The try body cannot throw, so this always returns "1" without inspecting any
            // certificate.
            try
            {
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }

        public override bool NeedRootCheck()
        {
            // Fixed answer: this provider never asks for a root-certificate check.
            return false;
        }
    }
}
