/*
 * Adapts a certificate library, loaded by reflection at runtime, to the CommonCA driver interface
 * for signing, verifying, encrypting and decrypting with a key-held or file certificate. CAInit
 * must run first: it loads the assembly, resolves the library's types and configures it, and every
 * later reflective call goes through those cached Type objects. CertInit, or the getters lazily
 * through InitSignCert and InitEncCert, chooses the signing and encryption certificates and keeps
 * them in two fields that SignData, the certificate getters and GetEncryptSK share. Server checks
 * go to a remote verification client with a local chain and PKCS#1 fallback, and a group of
 * methods emits the page script, object tags and script include that do the same work in the
 * browser.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
namespace NorvoBex.GSNHTCA
{
    /// <summary>
    /// Most public methods catch every exception, log it through ShowLog or WriteLog and return ""
    /// or 0 instead of throwing, so callers must treat those values as failure.
    /// </summary>
    internal class GSNHTCAImp : CommonCA
    {
        /// <summary>
        /// Library Certificate instance used for signing and for the serial, subject, issuer,
        /// validity and base64 getters; null until CertInit or a getter's lazy lookup fills it.
        /// </summary>
        private object signcertobj;
        /// <summary>
        /// Library Certificate instance used for encryption; CertInit sets it to the same object as
        /// signcertobj when a single certificate carries both usages.
        /// </summary>
        private object enccertobj;
        /// <summary>
        /// Loaded assembly and the types below are all set in CAInit; if CAInit fails they stay
        /// null, so later reflective calls throw and end in each method's catch.
        /// </summary>
        private Assembly ass;
        private Type type_CertStore;
        /// <summary>
        /// Used only for the static config call in CAInit.
        /// </summary>
        private Type type_TCA;
        private Type type_CertSet;
        private Type type_Certificate;
        /// <summary>
        /// Constructed from raw bytes in DataVerify and GetDecryptSK.
        /// </summary>
        private Type type_Pkcs7;
        /// <summary>
        /// Two empty entries, returned unchanged by GetProgID.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };

        public override int CAType()
        {
            return 223;
        }
        public override int CheckPinLevel()
        {
            return 1;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// Builds the configuration text, loads the library assembly by name, resolves its types
        /// and then invokes the static config method with that text; returns 1 on success and 0
        /// after logging any failure.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                String license = "<TOPESA_LICENSE>";
                // Configuration in single-quoted JSON-like form, passed unchanged to the library's
                // config method; the license value is placed between quotes by plain
                // concatenation.
                string configstr = "{ 'license' : '" + license + "', 'trustCa' : { 'caCertPath' : '', 'checkMode' : true, 'crlUrl' : '', 'retryPolicy' : [5, 10, 15] } }";
                // Assembly.Load resolves by name, so the library must be loadable from the
                // application's probing paths; otherwise the exception lands in the catch and 0 is
                // returned.
                ass = Assembly.Load("topesa-CSharp");
                type_TCA = ass.GetType("topesa.topesa.TCA");
                type_CertStore = ass.GetType("topesa.topesa.CertStore");
                type_CertSet = ass.GetType("topesa.topesa.CertSet");
                type_Certificate = ass.GetType("topesa.topesa.Certificate");
                type_Pkcs7 = ass.GetType("topesa.topesa.Pkcs7");
                // Invoked with a null target, so config has to be a static method on the TCA type.
                MethodInfo mi = type_TCA.GetMethod("config");
                mi.Invoke(null, new object[] { configstr });
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("GSNHTCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Lists the store's certificates and decides by count: one certificate with exactly two
        /// key usages fills both fields with that certificate, two certificates make InitSignCert
        /// and InitEncCert each pick one by usage filter, and any other count returns 0. Returns 1
        /// on success and 0 after logging an exception.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // listAllCerts is called with a null target, so it is static; size, get and
                // keyUsage below are instance calls.
                object certSet = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);
                // The empty Type array selects the parameterless byValidity overload.
                type_CertSet.GetMethod("byValidity", new Type[] { }, new ParameterModifier[] { }).Invoke(certSet, null);
                object iCount = type_CertSet.GetMethod("size").Invoke(certSet, null);
                // The first certificate and its key usages are read before the count is checked
                // and are used only in the single-certificate case.
                object certpub = type_CertSet.GetMethod("get").Invoke(certSet, new object[] { 0 });
                object CertUsages = type_Certificate.GetMethod("keyUsage").Invoke(certpub, null);
                int count = Convert.ToInt16(iCount);
                // Direct cast: if keyUsage returns anything other than a List<string>, the
                // InvalidCastException goes to the catch and 0 is returned.
                List<string> keyusages = (List<string>)CertUsages;
                // Example: a count of 1 with usages ["a","b"] fills both fields; a count of 1 with
                // one usage reaches the final else and returns 0, leaving both fields as they
                // were.
                if (count == 1 && keyusages.Count == 2)//只插了1张证书    
                {//判断是签名证书还是加密证书
                    signcertobj = certpub;
                    enccertobj = certpub;
                }
                else if (count == 2)//两张证书
                {
                    // Both lookups must succeed; if InitSignCert fails, && skips InitEncCert and 0
                    // is returned.
                    if (InitSignCert() && InitEncCert())
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                }
                else
                {
                    return 0;
                }
                // Reached only from the single-certificate branch.
                return 1;
            }
            catch (System.Exception ex)
            {
                ShowLog("GSNHTCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Re-lists the store, keeps what byValidity returns, filters that by key usage 128 and
        /// takes the first entry; true means every call completed, false means some step threw. The
        /// getters call it again whenever signcertobj is still null.
        /// </summary>
        private bool InitSignCert()
        {
            try
            {
                object certSet = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);
                object validCerts = type_CertSet.GetMethod("byValidity", new Type[] { }, new ParameterModifier[] { })
                    .Invoke(certSet, null);
                // The Type array holding int picks the one-integer byKeyUsage overload, applied to
                // the validity-filtered set rather than the raw list.
                object certsT = type_CertSet.GetMethod("byKeyUsage", new Type[] { typeof(int) }, new ParameterModifier[] { })
                    .Invoke(validCerts, new object[] { 128 });
                MethodInfo mi = type_CertSet.GetMethod("get");
                signcertobj = mi.Invoke(certsT, new object[] { 0 });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Same chain as InitSignCert with usage filter 32, storing into enccertobj; used by
        /// CertInit and lazily by GetCertEncrypt.
        /// </summary>
        private bool InitEncCert()
        {
            try
            {
                object certSet = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);
                object validCerts = type_CertSet.GetMethod("byValidity", new Type[] { }, new ParameterModifier[] { })
                    .Invoke(certSet, null);
                object certsT = type_CertSet.GetMethod("byKeyUsage", new Type[] { typeof(int) }, new ParameterModifier[] { })
                    .Invoke(validCerts, new object[] { 32 });
                MethodInfo mi = type_CertSet.GetMethod("get");
                enccertobj = mi.Invoke(certsT, new object[] { 0 });
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// 关闭驱动
        /// </summary>
        /// <returns></returns>
        public override void CAClose()
        {
        }
        /// <summary>
        /// Returns the signing certificate's serial number as text; if the lazy lookup fails the
        /// field stays null, invoking an instance method on a null target throws, and "" is
        /// returned after logging.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (signcertobj == null)
                {
                    InitSignCert();
                }
                return (type_Certificate.GetMethod("serialNumber").Invoke(signcertobj, null)).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GSNHTCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Extracts the subject's CN value; when the issuer contains either of two marker strings,
        /// the CN is split on @ and its third field is returned instead.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (signcertobj == null)
                {
                    InitSignCert();
                }
                MethodInfo subjectMethod = type_Certificate.GetMethod("subject");
                object subject = subjectMethod.Invoke(signcertobj, null);
                MethodInfo issuerMethod = type_Certificate.GetMethod("issuer");
                object issuer = issuerMethod.Invoke(signcertobj, null);
                // The lazy group stops at the first comma, and the appended comma lets a CN that
                // ends the subject still match. Example: "O=Org, CN=Unit" becomes "O=Org,
                // CN=Unit," and yields "Unit"; with no CN, Groups[1].Value is "".
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("CN=(.+?),");
                string ret = regex.Match(subject.ToString() + ",").Groups[1].Value;
                // The issuer test ignores case because the issuer is upper-cased before Contains.
                if (issuer.ToString().ToUpper().Contains("CFCA") || issuer.ToString().ToUpper().Contains("GMCA"))
                {
                    // Example: "a@b@Unit@01" splits into four parts and returns "Unit"; a CN with
                    // fewer than two @ signs throws IndexOutOfRangeException, which is logged and
                    // "" is returned.
                    ret = ret.Split('@')[2];
                }
                return ret;
            }
            catch (Exception ex)
            {
                ShowLog("GSNHTCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the signing certificate's notAfter time as year/month/day hour:minute:second,
        /// each part without zero padding.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                // This lazy lookup filters only by usage 128 and does not apply byValidity, unlike
                // InitSignCert.
                if (signcertobj == null)
                {
                    object certSet = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);
                    object certsT = type_CertSet.GetMethod("byKeyUsage", new Type[] { typeof(int) }, new ParameterModifier[] { })
                        .Invoke(certSet, new object[] { 128 });
                    MethodInfo mi = type_CertSet.GetMethod("get");
                    signcertobj = mi.Invoke(certsT, new object[] { 0 });
                }
                // If the text contains the fixed timezone suffix, it is replaced by a space so
                // DateTime.Parse sees a plain date and time; parsing follows the current culture,
                // and text it cannot read throws, so "" is returned.
                DateTime notAfter = DateTime.Parse(type_Certificate.GetMethod("notAfter")
                    .Invoke(signcertobj, null).ToString().Replace(" GMT+0800 (中国标准时间)", " "));
                // Example: month 3, day 5, hour 9, minute 7 and second 0 give "/3/5 9:7:0" after
                // the year, since the integer parts are concatenated without formatting.
                return notAfter.Year + "/" + notAfter.Month + "/" + notAfter.Day + " " + notAfter.Hour + ":" + notAfter.Minute + ":" + notAfter.Second;
            }
            catch (Exception ex)
            {
                ShowLog("GSNHTCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the signing certificate's full issuer string after the lazy lookup.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (signcertobj == null)
                {
                    InitSignCert();
                }
                return (type_Certificate.GetMethod("issuer").Invoke(signcertobj, null)).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GSNHTCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Returns the signing certificate encoded as base64 by the library's toBase64 method.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (signcertobj == null)
                {
                    InitSignCert();
                }
                return (type_Certificate.GetMethod("toBase64").Invoke(signcertobj, null)).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GSNHTCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// /签名数据
        /// </summary>
        /// <param name="strData">待签名数据</param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns>签名值</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Encoding to base64 and decoding again gives back exactly the UTF-8 bytes of
                // strData.
                byte[] orgBytes = Convert.FromBase64String(Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(strData)));//orgBytes 通常为订单原文
                // Signs those bytes with signP7 on the current signing certificate and
                // base64-encodes the result; there is no lazy lookup here, so with signcertobj
                // null the reflective call throws and "" is returned.
                return Convert.ToBase64String((byte[])type_Certificate.GetMethod("signP7", new Type[] { typeof(byte[]) }, new ParameterModifier[] { })
                    .Invoke(signcertobj, new object[] { orgBytes }));//对原文订单进行cms签名    
            }
            catch (Exception ex)
            {
                ShowLog("GSNHTCA签名异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData">原文</param>
        /// <param name="strCer">签名者公钥</param>
        /// <param name="StrDs">签名值</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">时间戳服务器IP</param>
        /// <param name="intPort">时间戳服务器端口</param>
        /// <param name="intSerVerify">服务器端验证还是本地验证</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest,
            string strAddress, short intPort, short intSerVerify)
        {
            // Parses the base64 signature into a Pkcs7 object and calls verify: a non-null result
            // gives "1", null gives "0", and bad base64 or any thrown error gives "" after logging
            // the inputs.
            try
            {
                byte[] bytesP7 = Convert.FromBase64String(StrDs);
                // Activator.CreateInstance picks the Pkcs7 constructor that accepts a byte array.
                object pkcs7 = Activator.CreateInstance(type_Pkcs7, new object[] { bytesP7 });
                object ret = type_Pkcs7.GetMethod("verify", new Type[] { }, new ParameterModifier[] { }).Invoke(pkcs7, null);
                if (ret != null)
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
                ShowLog("GSNHTCA验签异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }
        /// <summary>
        /// 服务器端验证
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Asks the remote verification service about the signature; here "0" means accepted
            // and "1" rejected. For a service error other than 501, a local chain check plus
            // PKCS#1 check can still accept.
            try
            {
                // Settings come from the application configuration; a missing key yields null,
                // which is not equal to "" and so passes the check below.
                String serverUrl = System.Configuration.ConfigurationManager.AppSettings["uapServerUrl"];
                String appkey = System.Configuration.ConfigurationManager.AppSettings["uapAppkey"];
                String secret = System.Configuration.ConfigurationManager.AppSettings["uapSecret"];
                // An empty setting returns "1" and logs the current values with the secret masked.
                if (serverUrl == "" || secret == "" || appkey == "")
                {
                    this.WriteLog(LogLevel.Info, "甘肃互认验签失败，请检查服务器配置！当前配置：uapServerUrl=" + serverUrl + "uapAppkey = " + appkey + "uapSecret =" + (string.IsNullOrEmpty(secret) ? "" : "******"));
                    return "1";
                }
                Scca.Api.DefaultSccaClient client = new Scca.Api.DefaultSccaClient(serverUrl, appkey, secret);//其中ServerUrl是校验服务接口地址，AppKey和Secret为在开放平台生成的访问密钥
                Scca.Api.Request.SccaUapVerifypkcs7Request req = new Scca.Api.Request.SccaUapVerifypkcs7Request();
                req.toSign = OrgDate;
                req.signedData = Ds;
                // Sends the original text and the signature; IsError false is taken as a verified
                // signature.
                Scca.Api.Response.SccaUapVerifypkcs7Response response = client.Execute(req);
                if (!response.IsError) {//验签成功
                    return "0";
                }
                // Code 501 returns "1" at once, without the local check.
                if (response.code == 501) {//证书已过期
                    this.WriteLog(LogLevel.Info, "甘肃互认验签失败，证书已过期！");
                    return "1";
                }
                // Local fallback for other service errors, parsing the same base64 certificate
                // text through a COM certificate collection.
                CertificateLib.CertificateCollectionXClass objcoll = new CertificateLib.CertificateCollectionXClass();
                CertificateLib.Certificate objcertbase64 = objcoll.CreateCertificateBase64(Cer);
                // Both checks must pass; && skips PKCS1Verify when X509Certificate2.Verify rejects
                // the chain. The certificate text is turned into bytes with Encoding.Default
                // before X509Certificate2 parses it.
                if (new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.Default.GetBytes(Cer)).Verify() && objcertbase64.PKCS1Verify(Ds, OrgDate).ToString() == "0") {
                    return "0";
                }
                // Logs the service's message, not the outcome of the local check.
                this.WriteLog(LogLevel.Info,"甘肃互认验签失败，错误信息："+response.message);
                return "1";
            }
            catch (Exception ex)
            {
                // Any exception, including a failing service call, returns "1".
                this.WriteLog(LogLevel.Error, "甘肃互认验签失败，错误信息：" + ex.Message);
                return "1";
            }
        }
        /// <summary>
        /// Returns the encryption certificate's base64 text, looking it up lazily through
        /// InitEncCert.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (enccertobj == null)
                {
                    InitEncCert();
                }
                return (type_Certificate.GetMethod("toBase64").Invoke(enccertobj, null)).ToString();
            }
            catch (System.Exception ex)
            {
                ShowLog("GSNHTCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds a library Certificate from base64 text, encrypts the UTF-8 bytes of plainStr with
        /// encryptP7 and returns the result as base64; it has no catch, so both callers in
        /// GetEncryptSK handle its exceptions.
        /// </summary>
        private string encString(string b64Cert, string plainStr)
        {

            object zsxjzsObj = Activator.CreateInstance(type_Certificate, new object[] { b64Cert });
            byte[] bytes = Encoding.UTF8.GetBytes(plainStr);
            return Convert.ToBase64String((byte[])type_Certificate.GetMethod("encryptP7", new Type[] { typeof(byte[]) }, new ParameterModifier[] { })
                .Invoke(zsxjzsObj, new object[] { bytes }));
        }

        /// <summary>
        /// Encrypts with a certificate file when strCertPath names an existing file, otherwise with
        /// the encryption certificate from the key; each path logs its choice and returns "" on
        /// failure.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string outdata;
            if (File.Exists(strCertPath))
            {
                ShowLog("GSNHTCA使用软证书加密");
                var x = File.ReadAllText(strCertPath);
                // Stripping the markers and every CR and LF leaves the single-line base64 body
                // encString needs. Example: "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\nAAA=\r\n-----END CERTIFICATE-----" becomes
                // "MIIBAAA=".
                x = x.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                x = x.Replace("\r", "");
                x = x.Replace("\n", "");
                try
                {
                    outdata = encString(x, strData);
                }
                catch (System.Exception ex)
                {
                    ShowLog("GSNHTCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                    outdata = "";
                }
            }
            else
            {
                ShowLog("GSNHTCA使用CA锁加密");
                try
                {
                    // GetCertEncrypt returns "" on its own failure, and that "" is then passed to
                    // encString.
                    string cert = GetCertEncrypt();
                    outdata = encString(cert, strData);
                }
                catch (System.Exception ex)
                {
                    ShowLog("GSNHTCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                    outdata = "";
                }
            }
            return outdata;
        }
        /// <summary>
        /// Base64-decodes the envelope, opens it as a library Pkcs7 and decrypts it, reading the
        /// result as UTF-8; decrypt takes no arguments, so the library itself chooses the key.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                byte[] enBytes = Convert.FromBase64String(strData);
                object p7 = Activator.CreateInstance(type_Pkcs7, new object[] { enBytes });
                byte[] orgBytes = (byte[])type_Pkcs7.GetMethod("decrypt", new Type[] { }, new ParameterModifier[] { }).Invoke(p7, null);
                return Encoding.UTF8.GetString(orgBytes);
            }
            catch (System.Exception ex)
            {
                ShowLog("GSNHTCA数据解密异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        #region 客户端JS函数生成
        /// <summary>
        /// 返回客户端JS
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Assembles the page script line by line: shared global state, the EpCaObj prototype
            // methods and helper functions. Names it does not define, such as $$, ThrowEx,
            // EpCaObj, CertStore, Pkcs7, TCACErr and TopESAConfig, must already exist in the page.
            StringBuilder sb = new StringBuilder();
            // Globals shared by every emitted function: cert and enccert cache the chosen
            // certificates, while UnitSN, UnitCN, BfDN and CertData keep the last value read, so
            // getters return it again when cert is null.
            sb.AppendLine("var signflag = 0;var encflag = 0;var UnitSN ='';var UnitCN='';var BfDN='';var CertData ='';var cert=null;var P7 = null;var enccerts=null;var certs=null;var enccert=null;var EncCer=null;");
            //对象初始化
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { cert=null;enccert=null;if(ready())return true;return false;}");
            //证书序列号
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(cert!=null){UnitSN = cert.serialNumber();}$$('[PID]SN').value=UnitSN;return UnitSN;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //使用者
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{if(cert!=null){UnitCN = getCNFromSubject(cert);}if(cert.issuer().toUpperCase().lastIndexOf('CFCA')>0 || cert.issuer().toUpperCase().lastIndexOf('GMCA SM2')>0) UnitCN = UnitCN.split('@')[2];$$('[PID]CN').value=UnitCN;return UnitCN;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //电子签名证书
            sb.AppendLine("function InitSignCer(){ try{certs = CertStore.listAllCerts().byValidity().byKeyUsage(128);if(certs.size()>3) {ThrowEx('发现多本证书，请清理证书后重试！');}else if(certs.size()==2){var tempDN =certs.get(0).issuer();var res = (tempDN.indexOf('成兴')>-1)||(tempDN.indexOf('文锐')>-1)||(tempDN.indexOf('szca')>-1)||(tempDN.indexOf('BJCA')>-1)||(tempDN.indexOf('CFCA')>-1)||(tempDN.indexOf('天威诚信')>-1);if(res)cert = certs.get(0);else cert = certs.get(1);}else{cert= certs.get(0);}}catch(ex){}}");
            //加密电子签名证书
            sb.AppendLine("function InitEncCer(){ try{enccerts = CertStore.listAllCerts().byValidity().forEncrypt();if(enccerts.size()>1) {ThrowEx('发现多本证书，请清理证书后重试！');}else {enccert= enccerts.get(0);} }catch(ex){}}");
            // Relies on InitSignCer, which throws past three valid signing certificates, takes the
            // first entry when there are one or three, and with exactly two prefers the first if
            // its issuer contains any listed marker, else the second. The base64 certificate is
            // written to the element id '[PID]PublicKey'.
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(cert==null) InitSignCer();var rtn = cert.toBase64();$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //加密电子签名证书
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(enccert==null)InitEncCer(); var rtn = enccert.toBase64();$$('[PID]EPublicKey').value=enccert.toBase64();return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //签名服务器设备唯一标识符
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn='';if(cert==null)InitSignCer(); BfDN =cert.issuer();if(BfDN.indexOf('BJCA')>-1){rtn=$$('XTXAppCOM').GetAllDeviceSN();var index = rtn.indexOf(';');rtn = rtn.substring(0,index);}else rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //签名服务器使用者密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //签章信息
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = '';rtn = $$('KG_HADR_FACE').ReadSignature();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常!');}}");
            // Reads notAfter only when cert is set, formats it with GMTToStr and writes it to the
            // YXQ field; with cert null the previous CertData is returned.
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(cert!=null){CertData = cert.notAfter();CertData=GMTToStr(CertData);}$$('[PID]YXQ').value=CertData;return CertData;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // Calls ready() first, so both certificates are selected again before every signature;
            // the original text and the signature are copied into page fields.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ ready();$$('[PID]OrgData').value=OrgData; var signedData = cert.signMessage(OrgData);$$('[PID]DS').value=signedData;return signedData;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Opens the signature as a Pkcs7 and returns true when verify yields a signer.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var p7 = new Pkcs7(SinInfo);var signer = p7.verify();if(signer!=null){return true;}return false;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Encrypts with enccert after ready() has selected it again.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ready();var rtn = enccert.encryptMessage(OrgData);return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Tries the Pkcs7 envelope first; on any exception it returns DecryptOld's result
            // instead.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ready();var P7 = new Pkcs7(JiaMiData);var rtn = P7.decryptMessage(); return rtn;}catch(ex){return DecryptOld(JiaMiData);ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            // Returns the issuer, refreshing BfDN only when cert is set.
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {if(cert!=null){BfDN =cert.issuer();}return BfDN;}");
            // Configures the client library and reselects both certificates; it returns false only
            // if a call throws out, and InitSignCer and InitEncCer catch their own errors.
            sb.AppendLine("function ready(){try{TopESAConfig();InitSignCer();InitEncCer();return true;}catch(e){return false;}}");
            // The lookaheads keep S from matching the start of SN and O the start of OU, and each
            // match runs to the next ", " or the end. Example: "O=Org, CN=Unit" gives ["O=Org",
            // "CN=Unit"] and returns "Unit"; with no CN it returns null.
            sb.AppendLine("function getCNFromSubject(cert){try {var t = cert.subject().match(/(S(?!N)|L|O(?!U)|OU|SN|CN|E)=([^=]+)(?=, |$)/g);for (var i = 0; i < t.length; i++) {if (t[i].indexOf('CN=') === 0)return t[i].substr(3, t[i].length);}return null;} catch (e) {if (e instanceof TCACErr) {alert(e.toStr());} else {}}}");
            // Formats a date as year-month-day hour:minute:second without zero padding; getMonth
            // is zero-based, hence the +1.
            sb.AppendLine("function GMTToStr(DateTime) {var date = new Date(DateTime);Str = date.getFullYear() + '-' +(date.getMonth() + 1) + '-' +date.getDate() + ' ' +date.getHours() + ':' +date.getMinutes() + ':' +date.getSeconds();return Str;}");
            // Always reports the PIN as accepted.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // Reads signatures from the pObj object when LoadSignature(true) returns a falsy
            // value; xh of -1 takes all, another value only that index. Each entry is
            // "number-name@@@data|||", each image value loses its first 65 characters before two
            // conversion calls, and the trailing "|||" is cut when the result exceeds ten
            // characters, else '' is returned.
            sb.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            //兼容旧版解密方法
            sb.AppendLine("function DecryptOld(JiaMiData) { try{ if(JiaMiData =='') return '';var rtn = '';if(!InitOldCer())return '';rtn = EncCer.EnvOpen(JiaMiData); if(rtn !=''){rtn = decode64(rtn); return rtn;}return rtn;} catch(ex){ThrowEx('解密过程出现异常');}}");
            // Older decryption path: sets the collection's key-usage filter to 0x10 and loads it;
            // a load result of 1 takes the first certificate, anything else opens a selection
            // dialog. Returns false only when a call throws.
            sb.AppendLine("function InitOldCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 0x10; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}return true;}catch(ex){return false;}}");
            // Plain base64 decoder returning one character per decoded byte; input whose length is
            // not a multiple of four, or that holds other characters, yields ''. Example: "TQ=="
            // gives enc1=19 and enc2=16, so chr1=(19<<2)|(16>>4)=77, 'M'; enc3 and enc4 are 64,
            // the '=' index, so nothing more is added.
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}");
            //P7签名
            sb.AppendLine("EpCaObj.prototype.SignDataP7 = function (OrgData) {try{ ready();var signedData = cert.signLogondata(OrgData);return signedData;}catch(ex){ThrowEx('P7数据签名出现异常，请检查锁是否插好!');}}");
            //证书完整证书主题名称
            sb.AppendLine("EpCaObj.prototype.ClientSignCertOrgCN = function () {try{if(cert!=null){UnitCN = getCNFromSubject(cert);}return UnitCN;}catch(ex){ThrowEx('读取完整使用者信息出现异常，请检查锁是否插好!');}}");

            return sb;
        }
        /// <summary>
        /// 返回客户端JS使用的OCX对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits zero-sized object tags whose ids the script reaches through $$: XTXAppCOM and
            // pExt in DeviceNum, pObj in ReadSealInfo, KG_HADR_FACE in QianZhangInfo and
            // CertificateCollectionX in InitOldCer.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:DD2257CE-4FEE-455A-AD8B-860BEEE25ED6' width='0' height='0' id='ienroll_ie'></object>");
            sb.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            sb.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            sb.AppendLine("<object classid='clsid:694AE80E-FD73-407A-B71A-F4825362A7CF' width='0' height='0' id='JRCtrl' ></object>");
            sb.AppendLine("<object classid='clsid:3F367B74-92D9-4C5E-AB93-234F8A91D5E6' width='0' height='0' id='XTXAppCOM' ></object>");
            sb.AppendLine("<object classid='clsid:05395F06-244C-4599-A359-5F442B857C28' width='0' height='0' id='itrusukey' ></object>");
            sb.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE' ></object>");
            return sb;
        }
        /// <summary>
        /// 返回客户端JS使用的JS文件，可以多个
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Example: an application path of "/" stays "/" and "/site" becomes "/site/", so
            // exactly one slash precedes the script folder. This needs a current HTTP request;
            // outside one, HttpContext.Current is null and the call throws.
            string _path = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + _path + "JavaScript/topEsa-20180810-3.6.0.2.js\"></script>");
            return sb;
        }
        /// <summary>
        /// 返回客户端JS使用的CA证书安全助手的Axd脚本
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        #endregion

        /// <summary>
        /// 是否有效时间内的证书
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "1";
        }

        /// <summary>
        /// 检测签名用户PIN码是否正确
        /// </summary>
        /// <param name="strPwd">密码</param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            // The password is not compared; 1 is returned for any input.
            return 1;
        }
        /// <summary>
        /// 获取签名证书的类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// 检测CA锁的有效性
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            return "1";
        }

        /// <summary>
        /// 获取CA设备硬件标识
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            // Declared outside the try so the finally block can dispose it after either return
            // path.
            AxiSignaturePortalLib.AxiSignaturePortal objKey = null;
            try
            {
                objKey = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(objKey)).BeginInit();
                // The control is added to a Windows Forms form between BeginInit and EndInit so it
                // is hosted before its methods are called.
                System.Windows.Forms.Form axForm = new System.Windows.Forms.Form();
                axForm.Controls.Add(objKey);
                ((System.ComponentModel.ISupportInitialize)(objKey)).EndInit();
                // Turns off the control's own message display before reading the key serial.
                objKey.WebShowInternalMsg(false);
                return objKey.WebGetKeySn();
            }
            catch (System.Exception ex)
            {
                ShowLog("GSNHTCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "GSNHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                if (objKey != null)
                {
                    objKey.Dispose();
                }
            }

        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Returns fixed sample data, all base64, keyed by labels for the original text, the public
        /// certificate and the signature value; nothing is read from a device.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dictonary = new Dictionary<string, string>
            {
                { "数据原文", "MQ==" }, { "数据公钥","MIIEJDCCAwygAwIBAgIFEYZ3QYcwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA3MTkwODUzMzNaFw0yMTExMTkwODUzMzNaMIGPMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMTkwNwYDVQQDDDAwNDFAWjQ0NDQ0NDQ0NDQ0NDQ0NDQ0NEDmtYvor5XkuKrkurrlm5tAMDAwMDAwMDgwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQCvjqtGgWx8y6CqtmtNrq+Ro6dOqA7o8Sk1l/c7ZLjQB4/8JOn4W2fUm86mUbMbqFk5Hn6Qz2X927xSQkhcAHwETy7zSoZhab7q9zBOiEdgzkQx0d6IeSfdPyE7pJPH4qEvHmWoraHTuv+J894O+QTcn11a/y2QqlvNR5fCZC81lbd9EpTzYvIJk5R+dUp+auSgGPzxwwVhs5TLhCM+BSQGqKWhrTUYDx9CPq05+pykY3whFj67gIE5ehyYtYio/E4xbINMitkfJvkEcRDDsfzb6+DRdrYGzho9X6FE7FLJdne6uTkfkZht+RPHaM2xW1tbqgJIG2HOPIu/Eoj/xRu3AgMBAAGjgfMwgfAwHwYDVR0jBBgwFoAU0dvpiILl3RqPTKoAjL588qsb9tkwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTA4BgNVHR8EMTAvMC2gK6AphidodHRwOi8vY3JsLmNmY2EuY29tLmNuL1JTQS9jcmwxNjA1OC5jcmwwCwYDVR0PBAQDAgPIMB0GA1UdDgQWBBTDMI1AcO1mz7RNlaREakK16XyJ8jAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDQYJKoZIhvcNAQEFBQADggEBAEA43cPzxlYyX6f6E01UkY8iMml/SB3baGCHtYB3c/8mRhp6ZIrMq2C7CoKi6CuS0sC9ygoqrLHIuzHo9l9ZbChAZ9rUZu/GapmqDbJl0Z3Gvo5s436hcI2rQPXEJM/t857uMO+aw3v60ONYxqVmLSYva994v1a6QD07Ype4UQAIf1bdN+0t9HzsP/DY7XJTxqOiZmc/MXvDgF43mGBBWBLHRYC7a3J20iZOBSmGCaecTCwesQ6uzU0zxul4ewCqlznKQQEim/5Dar3TpnqSyWSr72ZUjYh5IudCEJdERWpuMrslwnEYPddB4zc1CgTH+NSKZ6U2bGjR4HMXa4kTw7A=" },
                { "数据签名值","MIIFuQYJKoZIhvcNAQcCoIIFqjCCBaYCAQAxCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIIEKDCCBCQwggMMoAMCAQICBRGGd0GHMA0GCSqGSIb3DQEBBQUAMCExCzAJBgNVBAYTAkNOMRIwEAYDVQQKEwlDRkNBIE9DQTEwHhcNMTgwNzE5MDg1MzMzWhcNMjExMTE5MDg1MzMzWjCBjzELMAkGA1UEBhMCY24xEjAQBgNVBAoTCUNGQ0EgT0NBMTEUMBIGA1UECxMLc2hhcmVzdW5zbTIxGzAZBgNVBAsTEkJ1c2luZXNzIEN1c3RvbWVyczE5MDcGA1UEAwwwMDQxQFo0NDQ0NDQ0NDQ0NDQ0NDQ0NDRA5rWL6K+V5Liq5Lq65ZubQDAwMDAwMDA4MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAr46rRoFsfMugqrZrTa6vkaOnTqgO6PEpNZf3O2S40AeP/CTp+Ftn1JvOplGzG6hZOR5+kM9l/du8UkJIXAB8BE8u80qGYWm+6vcwTohHYM5EMdHeiHkn3T8hO6STx+KhLx5lqK2h07r/ifPeDvkE3J9dWv8tkKpbzUeXwmQvNZW3fRKU82LyCZOUfnVKfmrkoBj88cMFYbOUy4QjPgUkBqiloa01GA8fQj6tOfqcpGN8IRY+u4CBOXocmLWIqPxOMWyDTIrZHyb5BHEQw7H82+vg0Xa2Bs4aPV+hROxSyXZ3urk5H5GYbfkTx2jNsVtbW6oCSBthzjyLvxKI/8UbtwIDAQABo4HzMIHwMB8GA1UdIwQYMBaAFNHb6YiC5d0aj0yqAIy+fPKrG/bZMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jZmNhLmNvbS5jbi9SU0EvY3JsMTYwNTguY3JsMAsGA1UdDwQEAwIDyDAdBgNVHQ4EFgQUwzCNQHDtZs+0TZWkRGpCtel8ifIwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMA0GCSqGSIb3DQEBBQUAA4IBAQBAON3D88ZWMl+n+hNNVJGPIjJpf0gd22hgh7WAd3P/JkYaemSKzKtguwqCougrktLAvcoKKqyxyLsx6PZfWWwoQGfa1GbvxmqZqg2yZdGdxr6ObON+oXCNq0D1xCTP7fOe7jDvmsN7+tDjWMalZi0mL2vfeL9WukA9O2KXuFEACH9W3TftLfR87D/w2O1yU8ajomZnPzF7w4BeN5hgQVgSx0WAu2tydtImTgUphgmnnEwsHrEOrs1NM8bpeHsAqpc5ykEBIpv+Q2q906Z6kslkq+9mVI2IeSLnQhCXREVqbjK7JcJxGD3XQeM3NQoEx/jUimelNmxo0eBzF2uJE8OwMYIBUTCCAU0CAQEwKjAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExAgURhndBhzAJBgUrDgMCGgUAMA0GCSqGSIb3DQEBAQUABIIBAJOVqSnzfsMNL9G2Pqk6uMDuMPOvE62oP1+JRhYtDGbDGDEAq8a5hHtNO2EHZJLXrDfg5A6bAaLrje5aU4Mb8WrlEODGhNLfTLSPjTJ02FL+BM2AFROyARdYjmjXviisHqzS8EeyUrMiwhgfzgihZ6Y8wjxgG3t2FWOlzINeWyFgOQWXFSjp4L4b7cWOf+6aNpfbT0CTY6y+LgVrT9e4gaaiHyRaJar2JslGOmTES7jFmuH6SquerU5bHTQk9vrso9ZKhTSd1ZRXH+bTBaRHfZ2bgQW2AvV4hAgVq5lMEND9r941xD8rBD50ZThr6Qvq3vogcusxjpk6SCxN4bpG5K8=" }
            };
            return dictonary;
        }
    }
}
