/*
 * Adapts a COM certificate-collection library to the NorvoBex.CommonCA contract. It is also used
 * to emit the browser-side object and script tags for the seal client. CAInit creates the shared
 * collection, and CertInit then selects a signing certificate and an encryption certificate from
 * it. Those two choices are held in fields that the getters, SignData, GetEncryptSK and
 * GetDecryptSK read, and each of these loads its certificate on demand when it is still unset.
 * Signatures are PKCS#1 strings checked with PKCS1Verify against a certificate rebuilt from
 * base64. Nearly every method catches its exceptions, logs them and returns an empty string or a
 * failure code instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Configuration;
using NorvoBex;

namespace CertificateBridge14
{
    /// <summary>
    /// 海南省电子印章调用类
    /// 请勿直接修改本文件，如果需要修改，请复制另存为新的源代码，并重命名类名，并在Factory中new此类
    /// </summary>
    internal class CertificateProvider13 : NorvoBex.CommonCA
    {
        /// <summary>
        /// 自定义CA提供者名称
        /// </summary>
        /// <returns></returns>
        public override int CAType() {

            // Fixed identifier returned to callers; it does not depend on configuration or on any
            // loaded certificate.
            return 281;
        }

        /// <summary>
        /// Holds the certificate chosen by LoadSignCertificate; stays null until that method
        /// succeeds, and CAClose resets it.
        /// </summary>
        EpCertToolLib.CertificateX qianzidev;
        /// <summary>
        /// Holds the certificate chosen by LoadEncryptCertificate; used for both public-key
        /// encryption and private-key decryption of session keys.
        /// </summary>
        EpCertToolLib.CertificateX jiamidev;
        /// <summary>
        /// Single collection shared by both load methods, so each Load call overwrites the filter
        /// properties that the previous call set.
        /// </summary>
        EpCertToolLib.CertificateCollectionX certsx;

        /// <summary>
        /// 初始化启动调用函数
        /// </summary>
        /// <param name="caType"></param>
        /// <returns>
        /// 整数值
        /// 0：初始化失败
        /// 1：初始化成功
        /// </returns>
        public override int CAInit(int caType) {
            // CAInit must run before CertInit or the load methods, because those dereference
            // certsx without creating it; a null collection makes them throw, and the catch turns
            // that into false.
            try {
                certsx = new EpCertToolLib.CertificateCollectionXClass();
                return 1;
            } catch (Exception ex) {
                // Any failure while creating the COM object is logged with its stack trace and
                // reported as 0 rather than thrown.
                ShowLog("[P100 加密或签名函数CAInit失败，加密作用case可能失效，错误信息]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Two empty entries; GetProgID hands out this same array instance, so a caller that writes
        /// into it changes what later callers see.
        /// </summary>
        string[] ProgID = new string[] {
            "",""};
        public override string[] GetProgID()
        {
            return ProgID;
        }
        public override void CAClose()
        {
            // After this, the getters try to reload through the now-null collection, fail inside
            // the catch, and return empty strings. DataVerify still works because it recreates the
            // collection.
            certsx = null;
            qianzidev = null;
            jiamidev = null;
        }
        public override string GetIssuer()
        {
            // An empty configured value is treated the same as a missing key, so only a non-empty
            // setting replaces the built-in issuer filter.
            string cf_issuer_contains = ConfigurationManager.AppSettings["CA_CSF_Issuer_Contains"];
            if (string.IsNullOrEmpty(cf_issuer_contains))
            {
                cf_issuer_contains = "海口市交易中心CA";
            }
            return cf_issuer_contains;
        }
        /// <summary>
        /// 读取签名证书
        /// </summary>
        /// <returns>成功返回TRUE,  失败返回FALSE</returns>
        public bool LoadSignCertificate()
        {
            try
            {
                // Quiet, the crypto interface and the provider module are set again on each load
                // because the shared collection may have been reconfigured by the other load
                // method.
                certsx.Quiet = 1;
                certsx.CryptoInterface = 3;
                certsx.ProviderModuleName = "isscaut.dll";
                // The key-usage filter is the only setting that differs from
                // LoadEncryptCertificate (32 here, 16 there), and it decides which certificate
                // this call picks.
                certsx.CF_KeyUsage = 32;
                certsx.CF_Issuer_Contains = GetIssuer();
                // Load returns how many certificates matched the filters; the branches below map
                // that count to a choice.
                int n = certsx.Load();
                if (n == 0)
                {
                    return false;
                }
                else if (n == 1)
                {
                    // Exactly one match is taken without prompting the user.
                    qianzidev = certsx.GetAt(0);
                    qianzidev.Quiet = 1;
                    return true;
                }
                else
                {
                    // Any other non-zero count lets the user pick through the library's dialog.
                    // The result is then used directly, so a cancelled dialog surfaces later as an
                    // exception in the caller's catch.
                    qianzidev = certsx.SelectCertificateDialog();
                    qianzidev.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                // A null collection or a COM error both end here as false, with nothing logged.
                return false;
            }
        }

        /// <summary>
        /// 读取加密证书
        /// </summary>
        /// <returns>成功返回TRUE,  失败返回FALSE</returns>
        public bool LoadEncryptCertificate()
        {
            try
            {
                certsx.Quiet = 1;
                certsx.CryptoInterface = 3;
                certsx.ProviderModuleName = "isscaut.dll";
                // Same sequence as LoadSignCertificate but with key usage 16, so the match count
                // and any dialog can differ from the signing selection.
                certsx.CF_KeyUsage = 16;
                certsx.CF_Issuer_Contains = GetIssuer();
                int n = certsx.Load();
                if (n == 0)
                {
                    return false;
                }
                else if (n == 1)
                {
                    // A single match is stored without showing a dialog.
                    jiamidev = certsx.GetAt(0);
                    jiamidev.Quiet = 1;
                    return true;
                }
                else
                {
                    // Several matches prompt the user to choose the encryption certificate.
                    jiamidev = certsx.SelectCertificateDialog();
                    jiamidev.Quiet = 1;
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        

        public override int CertInit(int caType, string pinpass,string FCpinpass)
        {
            try
            {
                // The conditional AND means the encryption certificate is not loaded when the
                // signing load fails. The PIN arguments are not used by either load.
                if (LoadSignCertificate() && LoadEncryptCertificate())
                    return 1;
                else
                    return 0;

            }
            catch (Exception ex)
            {
                ShowLog("[P300 签名case可能失效，初始化失败]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return 0;
            }
        }



        public override string GetCertSN()
        {
            try
            {
                // Lazy load: if loading fails, qianzidev stays null, the property access throws,
                // and the catch returns an empty string.
                if (qianzidev == null) LoadSignCertificate();
                return qianzidev.SerialNumber;
            }
            catch (Exception ex)
            {
                ShowLog("[P101 SSCertController.cs GetSN，取证书签名证书序列号SN失败，错误信息]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                // Same lazy-load-then-read pattern as GetCertSN, returning the friendly name of
                // the signing certificate.
                if (qianzidev == null) LoadSignCertificate();
                return qianzidev.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "[P301 SSCertController.cs GetCertUnitName根据Unit返回签名证书友好名称失败，错误信息]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                // Returns the library's NotAfterSystemTime string unchanged, without parsing or
                // reformatting it.
                if (qianzidev == null) LoadSignCertificate();
                return qianzidev.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                ShowLog("[P102 SSCertController.cs GetSN，取证书签名证书有效期截至日期失败，错误信息]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertDN(string UnitName)
        {
            try
            {
                // The UnitName argument is not consulted; the value comes from the currently
                // selected signing certificate.
                if (qianzidev == null) LoadSignCertificate();
                return qianzidev.Issuer;
            }
            catch (Exception ex)
            {
                ShowLog("[P102 SSCertController.cs GetSN，取证书签名证书有效期截至日期失败，错误信息]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                // Content is returned as the library provides it, and GetCertEncrypt does the same
                // for the encryption certificate.
                if (qianzidev == null) LoadSignCertificate();
                return qianzidev.Content;
            }
            catch (Exception ex)
            {
                ShowLog("[P103 SSCertController.cs GetCertConext，取Base64证书失败，错误信息]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return "";
            }
        }
        /*
         * 这里调用的是PKCS1String，返回的签名值格式为DataBase64+GZIPCompress+Base64， 
         * 需要使用PKCS1Verify验签。
         * 与ActiveX控件的两个签名接口，signData和SignHashData是兼容的。
         * */
        public override string SignData(string contextStr, short Type)
        {
            try
            {
                if (qianzidev == null) LoadSignCertificate();
                // Signs the raw string with the signing certificate's private key. The Type
                // parameter is not used, so every call produces the same signature format.
                return qianzidev.PKCS1String(contextStr);
            }
            catch (Exception ex)
            {
                ShowLog("[P601 签名函数SignData失败，错误信息]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace + Environment.NewLine + "[待签值]" + contextStr);
                return "";
            }
        }
        /*
         *     验签正常，返回"1"；不正常返回"0".
         *     容器和签名值均为带有格式的字符串，
         *     签名值是用PKCS1String签名的结果。
         * */
        public override string DataVerify(string DataBase64String, string Certbase64, string SignDataString, short IsB64, string ContainerName, short SignType, short HASH_ALGID)
        {
            try
            {
                // Creates the collection here when needed, so verification works even without
                // CAInit or after CAClose.
                if (certsx == null)
                    certsx = new EpCertToolLib.CertificateCollectionXClass();
                // The verifying certificate comes from the caller's base64 text, not from the
                // locally selected signing certificate.
                EpCertToolLib.CertificateX verifyCert = certsx.CreateCertificateBase64(Certbase64);
                // PKCS1Verify reports success as 0, which this method maps to "1"; any other
                // result becomes "0". The extra format, container and algorithm parameters are not
                // passed on.
                if (verifyCert.PKCS1Verify(SignDataString, DataBase64String).ToString() == "0")
                    return "1";
                return "0";
            }
            catch (Exception ex)
            {
                // Logs the data, certificate and signature together so a failed verification can
                // be reproduced from the log.
                ShowLog("[P701 验签函数DataVerify失败，错误信息]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace + Environment.NewLine + "[待验值]" + DataBase64String + Environment.NewLine + "[证书]" + Certbase64 + Environment.NewLine + "[签名值]" + SignDataString);
                return "0";
            }
        }

        /// <summary>
        /// 验证有效期、DN等信息
        /// </summary>
        /// <param name="DataBase64String"></param>
        /// <param name="CertBase64String"></param>
        /// <param name="SignDataString"></param>
        /// <returns>
        /// 0 证书信息验证不合法
        /// 1 证书信息验证合法
        /// </returns>
        public override string DataVerifyOnServer(string DataBase64String, string CertBase64String,string SignDataString)
        {
            // Returns "0" for every input without looking at its arguments.
            return "0";
        }



        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy-loads the encryption certificate; if loading fails, the null dereference is
                // caught and "" is returned.
                if (jiamidev == null) LoadEncryptCertificate();
                return jiamidev.Content;
            }
            catch (Exception ex)
            {
                ShowLog("[P801 GetCertEncrypt取加密证书失败，加密case可能失效，错误信息]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return "";
            }
        }
        /*
         * 返回加密的对称密钥，如果提供了 pathURL,则使用加密文件
         * */
        public override string GetEncryptSK(string base64SK, string pathURL)
        {
            // File.Exists returns false for null, empty or malformed paths instead of throwing, so
            // those inputs fall through to the locally selected encryption certificate.
            if (System.IO.File.Exists(pathURL))
            {
                try
                {
                    ShowLog("[P802 使用pathURL参数中的加密证书加密]");
                    string FileCerts = System.IO.File.ReadAllText(pathURL);
                    // Strips the PEM header, footer, line breaks and spaces so that only the
                    // base64 body reaches CreateCertificateBase64.
                    FileCerts = FileCerts.Replace("-----BEGIN CERTIFICATE-----", "");
                    FileCerts = FileCerts.Replace("-----END CERTIFICATE-----", "");
                    FileCerts = FileCerts.Replace("\r", "");
                    FileCerts = FileCerts.Replace("\n", "");
                    FileCerts = FileCerts.Replace(" ", "");
                    // Uses the shared collection only as a factory; when CAInit has not run, this
                    // throws and the catch returns "".
                    EpCertToolLib.CertificateX fileCert = certsx.CreateCertificateBase64(FileCerts);
                    return fileCert.PublicEncrypt(base64SK);
                }
                catch (Exception ex)
                {
                    ShowLog("[P800 使用传入的密钥加密对称秘钥基本错误]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                    return "";
                }
            }
            else{
                try
                {
                    ShowLog("[P803 直接提取加密证书进行加密，因为非法字符串未找到对应文件]");
                    // Reloads on every call whether or not jiamidev is already set, so a user with
                    // several matching certificates sees the dialog each time. The return value is
                    // ignored, and a failed load leaves the previous certificate or null in place.
                    LoadEncryptCertificate();
                    return jiamidev.PublicEncrypt(base64SK);
                }
                catch (Exception ex)
                {
                    ShowLog("[P804 直接提取加密证书进行加密时，异常]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                    return "";
                }
            }
            
        }
        /*
         * 解密数字信封使用，一般不用。
         * */

        public override string GetDecryptSK(string EnvelopSK)
        {
            try
            {
                // Reloads the encryption certificate before decrypting, the same way the fallback
                // branch of GetEncryptSK does.
                LoadEncryptCertificate();
                // Decrypts with the private key of the certificate that was just selected, so it
                // must pair with the certificate used on the encrypting side.
                return jiamidev.PrivateDecrypt(EnvelopSK);
            }
            catch (Exception ex)
            {
                ShowLog("[P800 使用传入的密钥解密对称秘钥基本错误]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder sbHtml = new StringBuilder();
            string issuer = GetIssuer();
            string defaultServer = "";
            // The service URL comes from configuration, with a local loopback default when the key
            // is missing or empty.
            string defaultAction = ConfigurationManager.AppSettings["DefaultServiceURL"];
            if (string.IsNullOrEmpty(defaultAction))
            {
                defaultAction = "http://127.0.0.1:8029/ClientOp/ExecuteService.ashx";
            }
            // Outside a web request there is no HttpContext, so AppletResultUrl is emitted as an
            // empty string.
            if (HttpContext.Current != null)
            {
                // TrimEnd removes the trailing slash of the application path: a root app "/"
                // becomes "" and yields "/CLR/AppletResult.ashx?tmpl=…", while "/app/" yields
                // "/app/CLR/…". The query value is the current millisecond (0–999).
                defaultServer = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/CLR/AppletResult.ashx?tmpl=" + System.DateTime.Now.Millisecond.ToString();
            }
            //高安全模式标签必须在无跨域式js客户端上面
            sbHtml.AppendLine("<object classid=\"CLSID:98108c45-a933-4a61-8c75-9e30da37251e\" name=\"EpObj_HighsecWeb_HiddenBroker\"></object>");
            // Order matters: jQuery loads first because the EpClient scripts and the handler below
            // use $. The base64, rsa and aes helpers come before Ep.Jquery.EpClient.js, which uses
            // them.
            sbHtml.AppendLine("<script type='text/javascript' src='/Client/JS/Jquery-1.6.4.js?v=8'></script>");
            sbHtml.AppendLine("<script type='text/javascript' src='/Client/JS/Ep.Jquery.EpClient.base64.js'></script>");
            sbHtml.AppendLine("<script type='text/javascript' src='/Client/JS/Ep.Jquery.EpClient.rsa.js'></script>");
            sbHtml.AppendLine("<script type='text/javascript' src='/Client/JS/Ep.Jquery.EpClient.aes.js'></script>");
            sbHtml.AppendLine("<script type='text/javascript' src='/Client/JS/Ep.Jquery.EpClient.js'></script>");
            sbHtml.AppendLine("<script type='text/javascript' src='/Client/JS/Ep.Jquery.EpClient.core_extend.js'></script>");
            sbHtml.AppendLine("<script type='text/javascript'>");
            sbHtml.AppendLine("//订阅事件通知，由客户端自动调用");
            // The handler is registered before Ep.Jquery.SealClient.js loads, so it is already
            // listening when the client raises EP_EpClientLoaded.
            sbHtml.AppendLine("$(document).on(\"EP_EpClientLoaded\",function(event,epclient){");
            sbHtml.AppendLine("     epclient.AxdName = \"CertXlib\";//CA组件名称：EpAxdLib?.dll,目前已知名称有CertXlib,SenseCAXlib,OriCAxlib,AlvorioCtrl");
            // The configured issuer is written into both SignType and Issuer, so the browser
            // client is configured with the same value that filters the server-side certificate
            // selection.
            sbHtml.AppendLine("     epclient.SignType = \"" + issuer + "\";//签名痕迹：DerCAxDll.dll,VolumeID,丰新,SenseCA,AlvorioCA,HaiNanOri,NMGCTRLCG");
            sbHtml.AppendLine("     epclient.Issuer = \"" + issuer + "\";//制证机构：AlvorioPDF.dll,ProductName,丰新,SenseCA,CFCAXX,CFCAPP,HaiNanOri,AlvorioCA");
            sbHtml.AppendLine("     epclient.ServiceUrl = \"" + defaultAction + "\";//印章网关地址：");
            sbHtml.AppendLine("     epclient.AppletResultUrl = \"" + defaultServer + "\";//客户端提交地址：");
            sbHtml.AppendLine("});");
            sbHtml.AppendLine("</script>");
            sbHtml.AppendLine("<script type='text/javascript' src='/Client/JS/Ep.Jquery.SealClient.js'></script>");
            return sbHtml;
        }
        public override StringBuilder EpClientObj() {
            // Emits only the ActiveX object tags, with no script. Several of them carry a CODEBASE
            // that lets the browser fetch the cab file when the control is not installed.
            StringBuilder sbHtml = new StringBuilder();
            sbHtml.AppendLine("<object classid=\"clsid:b786d506-4d0e-4bd1-af2c-edf97a33d2f2\" id=\"CertXCtrl1\" name=\"CertXCtrl1\"></object>");
            sbHtml.AppendLine("<object classid=\"CLSID:98108c45-a933-4a61-8c75-9e30da37251e\" name=\"EpObj_HighsecWeb_HiddenBroker\"></object>");
            sbHtml.AppendLine("<object width=\"1px\" height=\"1px\" CODEBASE=\"/client/auto/jnca/GBWebDocXP.cab#version=1,0,0,1\" classid=\"clsid:34A1323D-5DCA-4853-AFEF-C3BF27CA7351\" id=\"GBWebDocXP\" name=\"GBWebDocXP\"></object>");
            sbHtml.AppendLine("<object width=\"1px\" height=\"1px\" CODEBASE=\"/client/auto/spcert/AlvorioCtrl.cab#version=1,0,0,1\" classid=\"clsid:EC8E3A46-9825-44AE-BA39-462E95A3F019\" id=\"AlvorioCtrl\" name=\"AlvorioCtrl\"></object>");
            sbHtml.AppendLine("<object width=\"1px\" height=\"1px\" CODEBASE=\"/client/auto/spcert/SealSuspscanxm.cab#version=1,0,0,1\" classid=\"clsid:C3CA462A-5906-4A84-9060-4CEBF7F17C2B\" id=\"SealSuspscanxm\" name=\"SealSuspscanxm\"></object>");
            sbHtml.AppendLine("<object width=\"1px\" height=\"1px\" CODEBASE=\"/client/auto/jnca/iSignature.cab#version=1,0,0,1\" classid=\"clsid:222AB3C4-FED1-4DE8-939C-C09C3EB448C0\" id=\"SignServerAX\" name=\"SignServerAX\"></object>");
            return sbHtml;
        }
        public override StringBuilder EpClientJS4JS()
        {
            // No script-only variant is produced; callers receive an empty builder.
            return new StringBuilder(); 
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "会宁";
        }
        public override int CheckUserPin(string PIN_str)
        {
            // Both locals are declared outside the try so the finally block can clean up whatever
            // was created before a failure.
            AxIWEBOALib.AxDocEdit axdocedit1 = null;
            System.Windows.Forms.Form frm = null;
            try
            {
                axdocedit1 = new AxIWEBOALib.AxDocEdit();
                ((System.ComponentModel.ISupportInitialize)(axdocedit1)).BeginInit();
                // The ActiveX control is hosted on a hidden Form between BeginInit and EndInit so
                // it is sited and created before CheckUserPin is invoked.
                frm = new System.Windows.Forms.Form();
                frm.Controls.Add(axdocedit1);

                ((System.ComponentModel.ISupportInitialize)(axdocedit1)).EndInit();

                // A result of 1 means success; any other value from the control is returned
                // unchanged.
                int iret = axdocedit1.CheckUserPin(100, PIN_str, "");
                if (iret == 1)
                    return 1;//成功
                else
                    return iret;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "[P500 CanonCertController.cs P500:Egov.Host.Services.CA.Canon.CertController.iSignatureDocXXX 验证PIN码猜测PIN的值失败，可能未安装海南客户端，错误信息]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                // An exception, such as the control's COM class not being registered, is logged
                // and reported as 2.
                return 2;
            }
            finally
            {
                // Runs on success, failure and exception alike, closing the host form and
                // disposing the control on every call.
                if (frm != null)
                {
                    frm.Close();
                }
                if (axdocedit1 != null)
                {
                    axdocedit1.Dispose();
                }
            }
        }
        
        public override string GetDeviceNum()
        {
            try
            {
                // A fresh COM object is created on each call, and device index 0 is queried.
                HSICCERTXLib.CertXClass cert_class = new HSICCERTXLib.CertXClass();
                return cert_class.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "  获取设备硬件号出错 。\r\n[原因]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }
        public override string GetDeviceNumWithLic(string License)
        {
            try
            {
                // Same query as GetDeviceNum; the License argument is not passed to the library.
                HSICCERTXLib.CertXClass cert_class = new HSICCERTXLib.CertXClass();
                return cert_class.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "  获取设备硬件号出错 。\r\n[原因]" + ex.Message + Environment.NewLine + "[详细堆栈信息]" + ex.StackTrace);
                return "";
            }
            finally
            {
            }
        }
        public override int GetCerType()
        {
            return 1;
        }
        public override string CheckCert()
        {
            try
            {
                // Returns "1" unconditionally, because nothing inside the try can throw.
                return "1";
            }
            catch (Exception)
            {
                return "0";
            }
        }
        public override bool NeedRootCheck()
        {
            return false;
        }
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary with the same three fixed entries is built on every call, so
            // callers may modify it without affecting later calls.
            return new Dictionary<string, string>()
            {
                { "SignInfoKey1", "SignInfoValue1" },
                { "SignInfoKey2", "SignInfoValue2" },
                { "SignInfoKey3", "SignInfoValue3" }
            };
        }
    }
}
