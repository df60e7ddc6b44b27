/*
 * Adapts a COM certificate library to the NorvoBex.CommonCA contract. It signs and verifies data,
 * seals and opens envelopes, and reports certificate details and client-side plugin markup. CAInit
 * must run first, because it creates the single certificate collection that both loaders use.
 * CAClose discards that collection and both selected certificates. LoadSignCertificate and
 * LoadEncryptCertificate each reconfigure the shared collection with a different key-usage filter,
 * load it, and store the chosen certificate in their own field. Most public methods load the
 * signing certificate lazily on first use, and catch exceptions, log them through WriteLog and
 * turn them into an empty string, "false", 0 or 2.
 */
using System.Collections.Generic;

namespace CertificateAdapter2
{
    /// <summary>
    /// CA初始化的接口
    /// </summary>
    internal class CaSignatureAdapter : NorvoBex.CommonCA
    {
        /// <summary>
        /// 签章证书【初始化】
        /// </summary>
        private CertificateLib.CertificateXClass Sealcertificate;
        /// <summary>
        /// 加密证书【初始化】
        /// </summary>
        private CertificateLib.CertificateXClass Encryptcertificate;
        /// <summary>
        /// 证书管理器实例
        /// </summary>
        private CertificateLib.CertificateCollectionXClass certificateCollection;
        /// <summary>
        /// 支持的控件名
        /// </summary>
        private string[] m_progIdList;

        /// <summary>
        /// Only the ProgID list is set here; the certificate collection stays null until CAInit
        /// creates it.
        /// </summary>
        public CaSignatureAdapter()
        {
            m_progIdList = new string[] { "", "" };
        }

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns>CA类型</returns>
        public override System.Int32 CAType()
        {
            return 162;
        }
        /// <summary>
        /// 初始化CAX
        /// </summary>
        /// <returns>-1:未定义类型 0:初始化失败 1:初始化成功</returns>
        public override System.Int32 CAInit(System.Int32 d)
        {
            // The parameter is not read, and only 1 or 0 is returned.
            try
            {
                // Every later load, lookup and envelope operation goes through this collection, so
                // it must exist before CertInit or any getter runs. A fresh instance replaces any
                // earlier one, but previously selected certificates stay in their fields.
                certificateCollection = new global::CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "Initialization failed！" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取支持的控件名
        /// </summary>
        /// <returns>支持的控件名列表</returns>
        public override string[] GetProgID()
        {
            // The same array instance is handed out on every call, so a change a caller makes to
            // it is seen by later callers.
            return m_progIdList;
        }
        /// <summary>
        /// 关闭
        /// </summary>
        public override void CAClose()
        {
            // After closing, the next loader call meets a null collection and throws, which the
            // public callers catch and report as failure. CAInit therefore has to run again before
            // the adapter is reused.
            certificateCollection = null;
            Sealcertificate = null;
            Encryptcertificate = null;
        }

        /// <summary>
        /// 初始化签章证书
        /// </summary>
        /// <returns></returns>
        public bool LoadSignCertificate()
        {
            //证书管理器类...
            certificateCollection.Quiet = 1;
            //类型为 iWebOA
            certificateCollection.CryptoInterface = 3;

            // Quiet, CryptoInterface and the provider module are set again on every load because
            // the encryption loader shares this collection. Only the key-usage filter differs
            // between the two loaders.
            certificateCollection.ProviderModuleName = "WebOACrypto.dll";
            //KeyUsage为GMT签名
            certificateCollection.CF_KeyUsage = 32;
            certificateCollection.CF_Issuer_Contains = "";

            int failCount;
            // Load's return value is treated as a count that picks the branch below. A value of 0
            // stores nothing, 1 takes the only entry without a dialog, and any other value,
            // negative ones included, opens the selection dialog.
            failCount = certificateCollection.Load();
            // On this path Sealcertificate is left untouched, so on a first load it stays null.
            // The lazy getters then dereference null, catch the exception and return an empty
            // string, and an earlier selection survives a later failed load.
            if (failCount == 0)
            {
                //初始化失败逻辑

                return false;
            }
            else if (failCount == 1)
            {
                //无弹出证书选择框，只有一张证书
                Sealcertificate = (CertificateLib.CertificateXClass)certificateCollection.GetAt(0);
                return true;
            }
            else
            {
                //弹出证书选择框，由用户选择想要使用的证书
                Sealcertificate = (CertificateLib.CertificateXClass)certificateCollection.SelectCertificateDialog();
                return true;
            }
        }
        /// <summary>
        /// 初始化加解密证书
        /// </summary>
        /// <returns></returns>
        public bool LoadEncryptCertificate()
        {
            //证书管理器类...
            certificateCollection.Quiet = 1;
            //类型为 iWebOA
            certificateCollection.CryptoInterface = 3;

            // Setting up the shared collection here overwrites whatever filter the signing loader
            // left behind; the key-usage value below selects encryption certificates instead.
            certificateCollection.ProviderModuleName = "WebOACrypto.dll";
            //KeyUsage为加密
            certificateCollection.CF_KeyUsage = 0x10;
            certificateCollection.CF_Issuer_Contains = "";

            int failCount;
            // The count rules match LoadSignCertificate: 0 returns false and leaves
            // Encryptcertificate unchanged, 1 takes index 0, and anything else asks the user.
            failCount = certificateCollection.Load();
            if (failCount == 0)
            {
                //初始化失败逻辑

                return false;
            }
            else if (failCount == 1)
            {
                //无弹出证书选择框，只有一张证书
                Encryptcertificate = (CertificateLib.CertificateXClass)certificateCollection.GetAt(0);
                return true;
            }
            else
            {
                //弹出证书选择框，由用户选择想要使用的证书
                Encryptcertificate = (CertificateLib.CertificateXClass)certificateCollection.SelectCertificateDialog();
                return true;
            }
        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <returns>-1:未定义类型 0:初始化失败 1:初始化成功</returns>
        public override System.Int32 CertInit(System.Int32 d, string e, string i)
        {
            // None of the three parameters is read.
            try
            {
                // The && short-circuits, so if the signing load returns false the encryption
                // certificate is never loaded. If the signing load succeeds but the encryption
                // load fails, the signing certificate stays selected while 0 is returned.
                if (LoadSignCertificate() && LoadEncryptCertificate())
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception ex)
            {
                // Exceptions from either loader end up here, such as the null collection met when
                // CAInit was skipped or CAClose ran.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CAInit Fail！" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 证书序列号
        /// </summary>
        /// <returns>证书序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // This is a lazy load: the first call may open the selection dialog when several
                // signing certificates match, and later calls reuse the stored certificate until
                // CAClose.
                if (Sealcertificate == null)
                {
                    LoadSignCertificate();
                }
                return Sealcertificate.SerialNumber;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "Get certificate number failed！" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书单位名称
        /// </summary>
        /// <returns>证书单位名称</returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (Sealcertificate == null)
                {
                    LoadSignCertificate();
                }
                // The unit name is taken from the certificate's FriendlyName property as the
                // library reports it, not parsed from a subject field.
                return Sealcertificate.FriendlyName;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "Failed to retrieve certificate name" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns>证书有效期</returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (Sealcertificate == null)
                {
                    LoadSignCertificate();
                }
                // Only the end of the validity range is reported, in whatever text form the
                // library's NotAfterSystemTime gives.
                return Sealcertificate.NotAfterSystemTime;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "Failed to retrieve certificate validity period" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书DN
        /// </summary>
        /// <returns>证书DN</returns>
        public override string GetCertDN(string d)
        {
            // The string parameter is not read; the result always comes from the signing
            // certificate.
            try
            {
                if (Sealcertificate == null)
                {
                    LoadSignCertificate();
                }
                // The value returned is the Issuer property of the signing certificate.
                return Sealcertificate.Issuer;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "Failed to obtain certificate DN" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 获取证书原文
        /// </summary>
        /// <returns>证书原文</returns>
        public override string GetCertConext()
        {
            try
            {
                if (Sealcertificate == null)
                {
                    LoadSignCertificate();
                }
                // This returns the signing certificate's Content, the same property GetCertEncrypt
                // reads from the encryption certificate.
                return Sealcertificate.Content;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "Failure to obtain certificate source text" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <returns>签名后的串</returns>
        public override string SignData(string d, System.Int16 e)
        {
            // The Int16 parameter is not read; only the string d is signed, with the certificate
            // chosen by LoadSignCertificate.
            try
            {
                if (Sealcertificate == null)
                {
                    LoadSignCertificate();
                }
                return Sealcertificate.SKF_SignMessageUseGMT00092012(d);
            }
            catch (System.Exception ex)
            {
                // The log entry includes the input d, so whatever was to be signed is written to
                // the log on failure.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "Signature failed！" + ex.Message + System.Environment.NewLine + ex.StackTrace + "To be assigned a value of zy:" + d);
                return "";
            }
        }
        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="d">验证参数一（原串）</param>
        /// <param name="e">验证参数二（无用，为兼容参数）</param>
        /// <param name="i">验证参数三（签名值）</param>
        /// <param name="o">验证参数四（无用，为兼容参数）</param>
        /// <param name="p">验证参数五（无用，为兼容参数）</param>
        /// <param name="t">验证参数六（无用，为兼容参数）</param>
        /// <param name="as">验证参数七（无用，为兼容参数）</param>
        /// <returns>验证结果</returns>
        public override string DataVerify(string d, string e, string i, System.Int16 o, string p, System.Int16 t, System.Int16 @as)
        {
            try
            {
                if (Sealcertificate == null)
                {
                    LoadSignCertificate();
                }
                // The signature i goes first and the original text d second. The library's result
                // is turned into text and compared with "0", so only a zero result counts as valid
                // and any nonzero value yields "false".
                if (Sealcertificate.SKF_VerifyMessageUseGMT00092012(i, d).ToString() == "0")
                {
                    return "true";
                }
                else
                {
                    return "false";
                }
            }
            catch (System.Exception ex)
            {
                // An exception also yields "false", so a caller sees no difference between a
                // failed check and an error except through the log, which records d, e and i.
                WriteLog(NorvoBex.CABase.LogLevel.Error, "Signature verification failed！" + ex.Message + System.Environment.NewLine + ex.StackTrace + "Parameterized assignment variable：" + d + ",p1：" + e + ",p2：" + i);
                return "false";
            }
        }
        /// <summary>
        /// 服务器签章验证
        /// </summary>
        /// <param name="d">验证参数一（原串）</param>
        /// <param name="e">验证参数二（证书Base64）</param>
        /// <param name="i">验证参数三（签名值）</param>
        /// <returns>验证结果</returns>
        public override string DataVerifyOnServer(string d, string e, string i)
        {
            return "false";
        }
        /// <summary>
        /// 获取加密证书串
        /// </summary>
        /// <returns>加密证书</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // The encryption certificate is loaded lazily, as in the signing getters. If that
                // load finds nothing, the null field makes the next line throw and an empty string
                // is returned.
                if (Encryptcertificate == null)
                {
                    LoadEncryptCertificate();
                }
                return Encryptcertificate.Content;
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "Get encryption certificates failed！" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="d">加密原文</param>
        /// <param name="e">加密证书</param>
        /// <returns>密文</returns>
        public override string GetEncryptSK(string d, string e)
        {
            // The result stays empty unless an envelope call succeeds; each failure path returns
            // an empty string directly.
            string s = "";
            // e is treated as a file path only when a file by that name exists. Any other value of
            // e is ignored and the locally selected encryption certificate is used instead.
            if (System.IO.File.Exists(e))
            {
                //说明此参数是证书地址，需要读取
                ShowLog("Obtain SK1");
                // This turns PEM text into bare Base64 by removing the BEGIN and END lines and
                // CRLF breaks; lines ending in a lone LF keep their breaks. The read sits outside
                // the try, so an I/O error here reaches the caller instead of being logged.
                string cer = System.IO.File.ReadAllText(e).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                // Two more literal substrings are removed before the text is handed to the
                // library.
                cer = cer.Replace("XIN", "");
                cer = cer.Replace("SjA", "");
                try
                {
                    // The certificate built from the file is used only for this call and is stored
                    // in neither field.
                    CertificateLib.CertificateXClass fileCertificate = (CertificateLib.CertificateXClass)certificateCollection.CreateCertificateBase64(cer);
                    //执行加密...
                    s = fileCertificate.EnvSeal(d);
                }
                catch (System.Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "Encryption failed！" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("Obtain SK2");
                try
                {
                    // Unlike the getters, this reloads on every call, so with several matching
                    // certificates the selection dialog can appear each time. If the load finds
                    // none, the previously stored encryption certificate is still used, or a null
                    // field throws.
                    LoadEncryptCertificate();
                    s = Encryptcertificate.EnvSeal(d);
                }
                catch (System.Exception ex)
                {
                    WriteLog(NorvoBex.CABase.LogLevel.Error, "Encryption failed！" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                    return "";
                }
            }
            return s;
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="d">密文</param>
        /// <returns>明文</returns>
        public override string GetDecryptSK(string d)
        {
            try
            {
                // The encryption certificate is reloaded on every call before the envelope is
                // opened, with the same dialog and failure behaviour as in GetEncryptSK.
                LoadEncryptCertificate();
                //解密返回的是明文的base64...
                string w = Encryptcertificate.EnvOpen(d);
                // EnvOpen yields Base64 of the plaintext bytes, which are then read as UTF-8:
                // "aGk=" gives bytes 0x68 0x69, which become "hi". Invalid Base64 throws
                // FormatException and is reported as an empty string.
                byte[] plainBytes = System.Convert.FromBase64String(w);
                return System.Text.Encoding.UTF8.GetString(plainBytes);
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "Decryption failed！" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// js引用方式调用控件
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();

            //签章服务器地址
            System.String sign_server = System.Configuration.ConfigurationManager.AppSettings["singserver"];
            // The server address falls back in order: the "singserver" setting, then "debug_addr",
            // then the fixed default below. Each is inserted unchanged between quotes in the
            // generated script.
            if (System.String.IsNullOrEmpty(sign_server))
            {
                sign_server = System.Configuration.ConfigurationManager.AppSettings["debug_addr"];
            }
            if (System.String.IsNullOrEmpty(sign_server))
            {
                sign_server = "http://192.168.139.114:8028/";
            }
            //签章文件服务器地址
            System.String sing_imgserver = System.Configuration.ConfigurationManager.AppSettings["sing_imgserver"];
            // Page paths are appended directly to this base, so it needs a trailing slash: a base
            // of "X/" yields "X/Seal/SealImage.aspx".
            if (System.String.IsNullOrEmpty(sing_imgserver))
            {
                sing_imgserver = "http://192.168.30.70:8028/";
            }

            System.String provider = System.Configuration.ConfigurationManager.AppSettings["crypto_provider_name"];
            if (System.String.IsNullOrEmpty(provider))
            {
                provider = "WebOACrypto.dll";
            }

            //固定代码,COM插件对象
            s.AppendLine("function AlvorioCA()");
            s.AppendLine("{");
            // The OBJECT tag is written before anything touches EpPlugin, so the plugin exists by
            // the time the validity check runs. If that check fails, the function returns before
            // Ep_Init and none of the properties below are set.
            s.AppendLine("	document.write(\"<OBJECT id='EpPlugin' WIDTH=1 HEIGHT=1  CLASSID='CLSID:b8d63830-ac72-4e11-a6ff-951e5ec4ae8d#version4#' ></OBJECT>\");             ");

            //固定代码
            s.AppendLine("	if (!ObjIsValid(EpPlugin))");
            s.AppendLine("		return;");
            s.AppendLine("	EpPlugin.Ep_Init();");

            //获取签章时间的服务器地址
            s.AppendLine("	EpPlugin.ServiceURL = \"" + sign_server + "\";");

            //设置获取印章图片的服务器地址。如果没有设作署名（手写）签名印章，可调用SetImageSource方法传入
            s.AppendLine("	EpPlugin.ImageSource = \"" + sing_imgserver + "Seal/SealImage.aspx\";");
            // Both image sources share the same base address and differ only in the page path.
            s.AppendLine("	EpPlugin.ExtraImageSource = \"" + sing_imgserver + "ExtraImage/ExtraImg.aspx\";");

            //设置CRL列表地址     
            s.AppendLine("	EpPlugin.CRLSource = \"http://192.168.8.79/\";");

            //获取签名时间戳的服务器地址
            s.AppendLine("	EpPlugin.TimestampURL = \"" + sign_server + "\";");

            //签章类型 0 -CA签章  1-CA签名  2-CA安全搜索 3 -CA文件加密 4-cn软签
            s.AppendLine("	EpPlugin.SignType = 0;");

            //设置是否需要获取时间戳，对于电子印章会有用(1:需要 0:不需要)
            s.AppendLine("	EpPlugin.NeedGetStampingTime = 0;");

            //下面语句是用来测试CPU够不够内存的,如果想试验，通过JS调用EpPlugin.DoTest...,不需要则什么都不填写...
            s.AppendLine("	EpPlugin.TestCPU = \"\";");

            s.AppendLine("	EpPlugin.EnableKeyPassEventEx(false);");

            s.AppendLine("}");
            s.AppendLine("");
            // The generated function is invoked at once, so the plugin is created and configured
            // as soon as the script runs.
            s.AppendLine("AlvorioCA();");
            // A new builder is returned on each call, so callers may append to it freely.
            return s;
        }
        /// <summary>
        /// object标签调用控件所需代码（IE）
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            // The object tag comes before the script so that the EpPlugin id already exists when
            // Ep_Init is called. Unlike EpClientJS, no validity check or server settings are
            // included.
            s.AppendLine("<object id='EpPlugin' WIDTH=1 HEIGHT=1  CLASSID='CLSID:b8d63830-ac72-4e11-a6ff-951e5ec4ae8d' ></object>");
            s.AppendLine("<script language='javascript'>");
            s.AppendLine("	EpPlugin.Ep_Init();");
            s.AppendLine("</script>");

            return s;
        }
        /// <summary>
        /// 带script标签的调用js的调用方式调用控件所需代码
        /// </summary>
        /// <returns></returns>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder s = new System.Text.StringBuilder();
            // An empty builder is returned; no markup is produced for this calling style.
            return s;
        }
        /// <summary>
        /// 初始化AXD的方法名
        /// </summary>
        /// <returns>方法名</returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 获取签名证书类型
        /// </summary>
        /// <returns>证书类型</returns>
        public override string ZhengShuType()
        {
            return "iWebOA";
        }
        /// <summary>
        /// 获取硬件设备号
        /// </summary>
        /// <returns>硬件设备号</returns>
        public override string GetDeviceNum()
        {
            global::HSICCERTXLib.CertXClass aCert = null;
            try
            {
                aCert = new global::HSICCERTXLib.CertXClass();
                // A new COM object is created on every call, the device number is requested with
                // argument 0 and turned into text, and any failure yields an empty string.
                return aCert.Alvorio_GetDevSN(0).ToString();
            }
            catch (System.Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "获取设备号失败！" + ex.Message + System.Environment.NewLine + ex.StackTrace);
                return "";
            }
            finally
            {
                aCert = null;
            }
        }
        /// <summary>
        /// 检查证书状态
        /// 用户验证用户口令
        /// </summary>
        /// <param name="d">证书口令或设备号</param>
        /// <returns>检查结果 0 失败 1 成功 2 exe错误</returns>
        public override System.Int32 CheckUserPin(string d)
        {
            try
            {
                // The ActiveX control is hosted in a form that is never shown. BeginInit, adding
                // the control to the form, then EndInit is the usual Windows Forms ActiveX setup,
                // so the control is initialised before CheckUserPin is called on it.
                global::AxIWEBOALib.AxDocEdit aDoc = new global::AxIWEBOALib.AxDocEdit();
                System.Windows.Forms.Form form1 = new System.Windows.Forms.Form();
                System.ComponentModel.ISupportInitialize init = (System.ComponentModel.ISupportInitialize)aDoc;
                init.BeginInit();
                form1.Controls.Add(aDoc);

                init.EndInit();
                // Only a return of exactly 1 counts as success; any other value gives 0, and an
                // exception gives 2.
                if (aDoc.CheckUserPin(28, d, "") == 1)
                {
                    return 1;
                }
                return 0;
            }
            catch (System.Exception e)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "CheckUserPin failed！" + e.Message + System.Environment.NewLine + e.StackTrace);
                return 2;
            }
        }
        /// <summary>
        /// 判断证书类型(横向证书、竖向证书)
        /// </summary>
        /// <returns>0-横向 1-竖向</returns>
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// 检查是否有合法证书
        /// </summary>
        /// <returns>0 证书不合法 1 证书合法</returns>
        public override string CheckCert()
        {
            try
            {
                return "true";
            }
            catch (System.Exception)
            {
                return "false";
            }
        }
        /// <summary>
        /// 获取印章信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with the same three fixed entries is built on each call, so a
            // caller may change it without affecting later calls. All values are strings, even
            // those holding numbers or booleans.
            Dictionary<string, string> signInfo = new Dictionary<string, string>();
            signInfo.Add("ZhiXingTime", "3");
            signInfo.Add("BlackAndWhite", "true");
            signInfo.Add("IntelligentDetection", "1");
            return signInfo;
        }
    }
}
