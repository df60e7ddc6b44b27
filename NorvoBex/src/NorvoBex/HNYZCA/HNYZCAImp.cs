/*
 * Wraps a COM signing control, created from a fixed CLSID, behind the CommonCA overrides. The
 * server side drives it through late-bound InvokeMember calls, and the browser side gets an
 * <object> tag plus generated JavaScript that makes the same calls on the page. CAInit must run
 * first, because every path that creates certificate collections or Base64 helpers goes through
 * MainX. GetCert and GetEnCert look up the signing and encryption certificates on demand, require
 * exactly one match, and cache the result in SnCert or EnCert until CertInit clears them. The
 * public read, sign, verify and crypto methods log failures through ShowLog and return "" or "0"
 * instead of throwing.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;

namespace NorvoBex.HNYZCA
{
    /// <summary>
    /// 兼容性暂时不考虑Firefox、谷歌
    /// </summary>
    internal class HNYZCAImp : CommonCA
    {
        /// <summary>
        /// The COM control created by CAInit and set back to null by CAClose. Every method that
        /// needs a collection or Base64 helper dereferences it. If it is null, those calls throw
        /// NullReferenceException, which the wrapping catch blocks turn into an empty or "0"
        /// result.
        /// </summary>
        private object MainX;
        /// <summary>
        /// Lazily filled cache of the signing certificate object found by GetCert. Each
        /// signing-side getter and SignData checks it for null first, so the key is queried at most
        /// once until CertInit resets it.
        /// </summary>
        private object SnCert;
        /// <summary>
        /// Lazily filled cache of the encryption certificate object found by GetEnCert.
        /// GetCertEncrypt, GetDecryptSK and the key branch of GetEncryptSK share it.
        /// </summary>
        private object EnCert;

        /// <summary>
        /// Returns a fixed identifier for this implementation. The method takes no input.
        /// </summary>
        public override int CAType()
        {
            return 42;
        }
        /// <summary>
        /// 获取CAX控件的ProgID
        /// </summary>
        /// <returns></returns>
        public override string[] GetProgID()
        {
            // Returns the field array itself, not a copy, so a caller that writes into it changes
            // what every later call returns.
            return ProgIDS;
        }
        // 0是默认的 ， 1是SignerX.FormSigner
        private string[] ProgIDS = { "", "SignerX.FormSigner.1" }; 
        /// <summary>
        /// 初始化控件
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID hands back a COM wrapper type even for an unregistered CLSID. A
                // missing or broken registration therefore shows up as the exception from
                // Activator.CreateInstance on the next line.
                Type t = Type.GetTypeFromCLSID(new Guid("EC336339-69E2-411A-8DE3-7FF7798F8307"));
                // The CAType argument plays no part in creating the object. The same CLSID is
                // emitted into the page by EpClientObj.
                MainX = Activator.CreateInstance(t);
                // 1 signals success. The catch returns 0 after logging the message and stack
                // trace.
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HNYZCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }

        }
        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <param name="CertType"></param>
        /// <param name="szSignCert"></param>
        /// <param name="szEncCert"></param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try { 
            // Clearing both caches forces the next getter call to run GetCert or GetEnCert again,
            // so the certificates are re-read from whatever key is present. The parameters are not
            // consulted.
            SnCert = null;
            EnCert = null;
            return 1;
            }
            catch (Exception ex)
            {
                ShowLog("HNYZCA证书初始化异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        
        /// <summary>
        /// 控件关闭
        /// </summary>
        public override void CAClose()
        {
            // Only the control reference is dropped. SnCert and EnCert keep their objects, so a
            // later getter does not reload them while they remain set.
            MainX = null;
        }

        /// <summary>
        /// Loads the single signing certificate into SnCert. It throws AlvorioCAException when no
        /// key or more than one key is present. Callers rely on their own catch blocks to log that
        /// and return an empty string.
        /// </summary>
        public void GetCert()
        {
            // A fresh collection is created on each call. Nothing from an earlier lookup is
            // reused. A null MainX throws here, before any filter is set.
            object CCX = MainX.GetType().InvokeMember("CreateCertificateCollectionXInstance",
                                                        BindingFlags.InvokeMethod,
                                                        null, MainX, null);
            // Filter values are passed as strings. The matching JavaScript GetCert sets the same
            // key-usage value.
            CCX.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, CCX, new object[] { "33" });//获取签名证书
            // Quiet and DEBUG are set as string values before Load. The generated JavaScript sets
            // them after Load instead.
            CCX.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, CCX, new object[] { "0" });
            CCX.GetType().InvokeMember("DEBUG", BindingFlags.SetProperty, null, CCX, new object[] { "1" });
            // Limits Load to certificates whose issuer contains this fixed DN text. The JavaScript
            // copy filters on a shorter substring, so the browser may match certificates that this
            // server-side filter rejects.
            CCX.GetType().InvokeMember("CF_Issuer_Contains", BindingFlags.SetProperty, null, CCX, new object[] { "C=CN, S=湖南省, L=长沙市, O=湖南省数字认证服务中心有限公司, OU=HUNCA, CN=HUNCA" });
            // The value returned by Load is treated as the number of matching certificates.
            object tempObject = CCX.GetType().InvokeMember("Load", BindingFlags.InvokeMethod,
                                                        null, CCX, null);

            // Example: a count of 0 throws the "insert key" error and a count of 2 throws the
            // "more than one key" error. Only a count of exactly 1 reaches GetAt. The exceptions
            // propagate to the caller, whose catch logs them.
            if (Convert.ToInt32(tempObject) == 0)
            {
                throw new AlvorioCAException(1, "请检查锁是否已经插入！", null);
                
            }
            else if (Convert.ToInt32(tempObject) > 1)
            {
                throw new AlvorioCAException(1, "您插入了多把KEY，请拔掉一把！", null);
            }
            // Index 0 is the single matching entry guaranteed by the count check above.
            object tempObject2 = CCX.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod,
                                                        null, CCX, new object[] { 0 });//0:签名
            // The SHA-1 thumbprint read here is the key used by Find below to fetch the
            // certificate object.
            object tempObject3 = tempObject2.GetType().InvokeMember("ThumbprintSHA1", BindingFlags.GetProperty,
                                                        null, tempObject2, null);
            // The collection is loaded a second time before Find, and its return value is not
            // checked. Find then runs against this fresh load rather than the first one.
            CCX.GetType().InvokeMember("Load", BindingFlags.InvokeMethod,
                                                        null, CCX, null);
            // Whatever Find returns is cached as-is. If it returns null, SnCert stays null and the
            // getters' next member access throws inside their try blocks.
            SnCert = CCX.GetType().InvokeMember("Find", BindingFlags.InvokeMethod,
                                                        null, CCX, new object[] { tempObject3 });

        }

        /// <summary>
        /// Mirrors GetCert step for step but filters on the encryption key-usage value and stores
        /// into EnCert. It throws the same two count exceptions, so any change to the lookup
        /// usually has to be made in GetCert, here, and in both JavaScript copies.
        /// </summary>
        public void GetEnCert()
        {
            object CCX = MainX.GetType().InvokeMember("CreateCertificateCollectionXInstance",
                                                        BindingFlags.InvokeMethod,
                                                        null, MainX, null);
            // The key-usage value here is the only filter setting that differs from GetCert.
            CCX.GetType().InvokeMember("CF_KeyUsage", BindingFlags.SetProperty, null, CCX, new object[] { "31" });//获取加密证书
            CCX.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, CCX, new object[] { "0" });
            CCX.GetType().InvokeMember("DEBUG", BindingFlags.SetProperty, null, CCX, new object[] { "1" });
            CCX.GetType().InvokeMember("CF_Issuer_Contains", BindingFlags.SetProperty, null, CCX, new object[] { "C=CN, S=湖南省, L=长沙市, O=湖南省数字认证服务中心有限公司, OU=HUNCA, CN=HUNCA" });
            Object tempObject = CCX.GetType().InvokeMember("Load", BindingFlags.InvokeMethod,
                                                        null, CCX, null);
            // Same rule as GetCert: exactly one match is required, otherwise an exception reaches
            // the calling method's catch.
            if (Convert.ToInt32(tempObject) == 0)
            {
                throw new AlvorioCAException(1, "请检查锁是否已经插入！", null);
            }
            else if (Convert.ToInt32(tempObject) > 1)
            {
                throw new AlvorioCAException(1, "您插入了多把KEY，请拔掉一把！", null);
            }
            Object tempObject2 = CCX.GetType().InvokeMember("GetAt", BindingFlags.InvokeMethod,
                                                        null, CCX, new object[] { 0 });
            Object tempObject3 = tempObject2.GetType().InvokeMember("ThumbprintSHA1", BindingFlags.GetProperty,
                                                        null, tempObject2, null);
            CCX.GetType().InvokeMember("Load", BindingFlags.InvokeMethod,
                                                        null, CCX, null);
            // The cached object is used for reading Content, for EnvSeal and for EnvOpen.
            EnCert = CCX.GetType().InvokeMember("Find", BindingFlags.InvokeMethod,
                                                    null, CCX, new object[] { tempObject3 });

        }

        /// <summary>
        /// 读取证书序列号;
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try { 
            // Lazy load: the first call after CertInit triggers GetCert. Its exceptions land in
            // this method's catch, which returns "".
            if (SnCert == null)
            {
                GetCert();
            }
            //获取签名证书

            return SnCert.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty,
                                             null, SnCert, null).ToString();
            }
            catch (Exception ex)
            {
                // A null SerialNumber would make ToString throw, which also ends here and returns
                // "".
                ShowLog("HNYZCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取单位名称
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (SnCert == null)
                {
                    GetCert();
                }
                // Subject is read as a string from the cached certificate. The unit name is cut
                // out of it on the next line.
                string tempSubject = SnCert.GetType().InvokeMember("Subject", BindingFlags.GetProperty,
                                                    null, SnCert, null).ToString();
                // The name is taken as the text between the first "G=" and the first ", CN=".
                // Example: for "O=X, G=Acme, CN=Y", IndexOf("G=") is 5, so the start is 7, and
                // IndexOf(", CN=") is 11, so the length is 11-5-2=4, giving "Acme". The result
                // depends on both markers being present in that order. If Substring throws, the
                // method returns "". The JavaScript ClientSignCertCN uses the same rule.
                return tempSubject.Substring(tempSubject.IndexOf("G=") + 2, tempSubject.IndexOf(", CN=") - tempSubject.IndexOf("G=") - 2).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNYZCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            // Lazily loads the signing certificate like the other getters.
            try { 
            if (SnCert == null)
            {
                GetCert();
            }
            // NotAfterSystemTime is returned in the control's own string form. Unlike the
            // JavaScript CertYouXiaoQi, slashes are not replaced with dashes here.
            return SnCert.GetType().InvokeMember("NotAfterSystemTime", BindingFlags.GetProperty,
                                                    null, SnCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNYZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取证书颁发者.            
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try {
            // The method reads the Issuer of the cached signing certificate. WhichDN is not
            // consulted.
            if (SnCert == null)
            {
                GetCert();
            }
            return SnCert.GetType().InvokeMember("Issuer", BindingFlags.GetProperty,
                                                    null, SnCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNYZCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 读取签名证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (SnCert == null)
                {
                    GetCert();
                }

                // Returns the Content property of the signing certificate, the same property the
                // JavaScript SignCert returns and, in the default layout, writes to the PublicKey
                // field.
                return SnCert.GetType().InvokeMember("Content", BindingFlags.GetProperty,
                                                                 null, SnCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNYZCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="strData">要签名的数据</param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns></returns>
        public override string SignData(string strData, Int16 nDigest)
        {
            try
            {
                // The same cached signing certificate used by the getters performs the signature.
                if (SnCert == null)
                {
                    GetCert();
                }
                object tempObject;
                // PKCS1String receives the caller's string directly. No Base64 encoding is applied
                // first, unlike the verify and encrypt paths.
                tempObject = SnCert.GetType().InvokeMember("PKCS1String", BindingFlags.InvokeMethod,
                                                        null, SnCert, new object[] { strData });
                // A null result becomes "", so callers cannot tell a null signature from a caught
                // exception.
                if (tempObject != null)
                {
                    return tempObject.ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                // The log entry includes the full text that was to be signed.
                ShowLog("HNYZCA签名异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 签名数据验证
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <param name="nDigest"></param>
        /// <param name="strAddress"></param>
        /// <param name="intPort"></param>
        /// <param name="intSerVerify"></param>
        /// <returns>唯一：1或0</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, Int16 nDigest, string strAddress, Int16 intPort, Int16 intSerVerify)
        {
            // Verification does not use SnCert. It builds a certificate object from the caller's
            // strCer, so it works without a key present, as long as CAInit has created MainX.
            try
            {
                object tempObject;
                object tempObject2;
                object tempObject3;
                object tempObject4;
                object tempObject5;
                // The collection is only a factory here: no filters are set and Load is not
                // called. It is used just for CreateCertificateBase64 below.
                tempObject2 = MainX.GetType().InvokeMember("CreateCertificateCollectionXInstance",
                                                            BindingFlags.InvokeMethod,
                                                            null, MainX, null);
                tempObject2.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, tempObject2, new object[] { "0" });
                tempObject2.GetType().InvokeMember("DEBUG", BindingFlags.SetProperty, null, tempObject2, new object[] { "1" });

                tempObject3 = MainX.GetType().InvokeMember("CreateBase64XInstance",
                                                            BindingFlags.InvokeMethod,
                                                            null, MainX, null);
                // The original data is Base64-encoded before verification, while SignData signs
                // the raw string. PKCS1Verify receives the encoded form as its data argument.
                tempObject4 = tempObject3.GetType().InvokeMember("EncodeString", BindingFlags.InvokeMethod,
                                                                null, tempObject3, new object[] { strOrgData });
                // strCer is passed unchanged to CreateCertificateBase64, which is the same call
                // GetEncryptSK makes with the stripped PEM body.
                tempObject = tempObject2.GetType().InvokeMember("CreateCertificateBase64", BindingFlags.InvokeMethod,
                                                                null, tempObject2, new object[] { strCer });
                tempObject.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, tempObject, new object[] { "0" });
                tempObject.GetType().InvokeMember("DEBUG", BindingFlags.SetProperty, null, tempObject, new object[] { "1" });
                // Argument order is signature first, then the encoded data.
                tempObject5 = tempObject.GetType().InvokeMember("PKCS1Verify",
                                                                BindingFlags.InvokeMethod,
                                                                null, tempObject, new object[] { StrDs, tempObject4 });
                // A result that converts to 0 means the signature is valid and yields "1". Any
                // other number yields "0". Example: PKCS1Verify returning 0 gives "1".
                if (Convert.ToInt32(tempObject5) == 0)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                // Failures also return "0", the same value as a failed verification. The log
                // records the original data, the certificate and the signature value.
                ShowLog("HNYZCA验签异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// 读取加密证书公钥
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy load of the encryption certificate. A missing key or two keys end in the
                // catch with "".
                if (EnCert == null)
                {
                    GetEnCert();
                }
                return EnCert.GetType().InvokeMember("Content", BindingFlags.GetProperty,
                                                                 null, EnCert, null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("HNYZCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 公钥加密
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Stays "" unless one of the two branches completes EnvSeal. Both catch blocks also
            // return "".
            string reslut = "";
            // An existing file selects the file certificate branch. A null, empty or nonexistent
            // path makes File.Exists return false, which falls through to the key branch.
            if (System.IO.File.Exists(strCertPath))//软证书
            {
                ShowLog("\tHNYZCA使用软证书加密");
                // ReadAllText runs outside the try, so an I/O error while reading propagates to
                // the caller instead of being logged. The PEM header and footer lines are removed,
                // leaving the Base64 body.
                string cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                // CR and LF are removed so the Base64 body reaches CreateCertificateBase64 as one
                // unbroken string. Other whitespace is kept.
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");
                try
                {
                    object tempObject0;
                    object tempObject;
                    object tempObject2;
                    // The collection serves only as a factory for the certificate object built
                    // from the file.
                    tempObject0 = MainX.GetType().InvokeMember("CreateCertificateCollectionXInstance",
                                                            BindingFlags.InvokeMethod,
                                                            null, MainX, null);
                    tempObject = tempObject0.GetType().InvokeMember("CreateCertificateBase64",
                                                                    BindingFlags.InvokeMethod,
                                                                    null, tempObject0, new object[] { cert });

                    tempObject2 = MainX.GetType().InvokeMember("CreateBase64XInstance",
                                                               BindingFlags.InvokeMethod,
                                                               null, MainX, null);
                    // The plaintext is Base64-encoded before sealing. GetDecryptSK applies
                    // DecodeString after EnvOpen, which reverses this step.
                    object tempObject3 = tempObject2.GetType().InvokeMember("EncodeString", BindingFlags.InvokeMethod,
                                                                null, tempObject2, new object[] { strData });
                    // The sealed result is converted with ToString. A null return would throw here
                    // and be caught, giving "".
                    reslut = tempObject.GetType().InvokeMember("EnvSeal", BindingFlags.InvokeMethod,
                                                                null, tempObject, new object[] { tempObject3 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("HNYZCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else//硬证书
            {
                ShowLog("\tHNYZCA使用CA锁加密");
                try
                {
                    // The key branch seals with the encryption certificate from the inserted key,
                    // loaded on first use.
                    if (EnCert == null)
                    {
                        GetEnCert();
                    }
                    object tempObject2;
                    tempObject2 = MainX.GetType().InvokeMember("CreateBase64XInstance",
                                                               BindingFlags.InvokeMethod,
                                                               null, MainX, null);
                    object tempObject3 = tempObject2.GetType().InvokeMember("EncodeString", BindingFlags.InvokeMethod,
                                                                null, tempObject2, new object[] { strData });
                    // Same Base64-then-EnvSeal sequence as the file branch, but on EnEnCert's
                    // cached object EnCert.
                    reslut = EnCert.GetType().InvokeMember("EnvSeal", BindingFlags.InvokeMethod,
                                                                null, EnCert, new object[] { tempObject3 }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("HNYZCA读Key加密异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }

            }
            // The result is reached only when the active branch completed without an exception.
            return reslut;

        }

        /// <summary>
        /// 私钥解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Decryption needs the encryption certificate's private key, so a key with exactly
                // one matching certificate must be inserted.
                if (EnCert == null)
                {
                    GetEnCert();
                }
                // Quiet and DEBUG are set on the cached certificate each time this method runs, as
                // the JavaScript Decrypt also does.
                EnCert.GetType().InvokeMember("Quiet", BindingFlags.SetProperty, null, EnCert, new object[] { "0" });
                EnCert.GetType().InvokeMember("DEBUG", BindingFlags.SetProperty, null, EnCert, new object[] { "1" });
                object tempObject;
                object tempObject2;
                tempObject = MainX.GetType().InvokeMember("CreateBase64XInstance",
                                                           BindingFlags.InvokeMethod,
                                                           null, MainX, null);
                // strData goes to EnvOpen unchanged. It is expected to be the output of EnvSeal
                // from GetEncryptSK or from the page's Encrypt.
                tempObject2 = EnCert.GetType().InvokeMember("EnvOpen", BindingFlags.InvokeMethod,
                                                            null, EnCert, new object[] { strData });
                // Only a non-null opened value is Base64-decoded, reversing the EncodeString
                // applied before sealing. A null value returns "".
                if (tempObject2 != null)
                {
                    return tempObject.GetType().InvokeMember("DecodeString", BindingFlags.InvokeMethod,
                                                                null, tempObject, new object[] { tempObject2 }).ToString();
                }
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("HNYZCA数据解密异常：" + ex.Message + Environment.NewLine + "HNYZCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }



        /// <summary>
        /// Returns an empty builder. No extra script is produced for this CA.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();

            return sb;
        }

        /// <summary>
        /// Builds the page script that repeats the server-side certificate lookup and operations in
        /// the browser against the &lt;object&gt; with id MainX from EpClientObj. Both branches
        /// define the same functions. The non-custom branch also copies each result into form
        /// fields whose ids start with the literal text [PID]. The script keeps its own EnCert and
        /// SnCert caches, separate from this object's fields.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // UseCustomLayOut is inherited. When it is true, the functions only return values.
            // When it is false, they also assign them to form fields.
            if (UseCustomLayOut)
            {
                // Page-level caches that mirror SnCert and EnCert. InitClientCert resets them to
                // null, just as CertInit does on the server.
                sb.AppendLine("var EnCert ;var SnCert;");
                // Same exactly-one-certificate rule as the C# GetCert, with the error raised
                // through ThrowEx. The issuer filter here is a shorter substring than the
                // server-side one.
                sb.AppendLine("function GetCert() { var ccx=$$('MainX').CreateCertificateCollectionXInstance();ccx.CF_KeyUsage = '33';ccx.CF_Issuer_Contains='湖南';var count=ccx.Load();ccx.Quiet='0';ccx.DEBUG='1';if(count==0){ThrowEx('未检测到KEY，请您插入KEY！');} else if(count>1){ThrowEx('您插入了多把锁！');}var certID=ccx.GetAt(0).ThumbprintSHA1;ccx.Load();SnCert= ccx.Find(certID);}");
                sb.AppendLine("function GetEnCert() {var ccx=$$('MainX').CreateCertificateCollectionXInstance();ccx.CF_KeyUsage = '31';ccx.CF_Issuer_Contains='湖南';var count=ccx.Load();ccx.Quiet='0';ccx.DEBUG='1';if(count==0){ThrowEx('未检测到KEY，请您插入KEY！');} else if(count>1){ThrowEx('您插入了多把锁！');}var certID=ccx.GetAt(0).ThumbprintSHA1;ccx.Load();EnCert= ccx.Find(certID);}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SnCert = null; EnCert = null;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Each getter lazily calls GetCert when SnCert is falsy and turns any exception
                // into a ThrowEx message.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(!SnCert){GetCert();}return SnCert.SerialNumber; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{if(!SnCert){GetCert();}var sub= SnCert.Subject;var temp = sub.substring(sub.indexOf('G=') + 2, sub.indexOf(', CN='));return temp; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(!SnCert){GetCert();}return SnCert.Content; }catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{if(!EnCert){GetEnCert();}return EnCert.Content; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                // The C# escape becomes the literal U+F8F5 character in the emitted script.
                // ContainerName is split on it, and the second part is returned as the device
                // number.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{if(!SnCert){GetCert();}var devInfo = SnCert.ContainerName.split('\uF8F5');return devInfo[1]; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The JavaScript string replace changes only the first match, so it is called
                // twice. For example, a/b/c becomes a-b-c.
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(!SnCert){GetCert();}return SnCert.NotAfterSystemTime.replace('/','-').replace('/','-');}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");               
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{if(!SnCert){GetCert();}var reslut=SnCert.PKCS1String(OrgData);if(reslut != null){ return reslut; }else{return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Same steps as the C# DataVerify, but the result is a boolean from res==0 instead
                // of the strings "1" and "0".
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var ccx=$$('MainX').CreateCertificateCollectionXInstance();ccx.Quiet='0';ccx.DEBUG='1';var Base64X=$$('MainX').CreateBase64XInstance();var data=Base64X.EncodeString(OrgData);var cert=ccx.CreateCertificateBase64(SingCerInfo);cert.Quiet='0';cert.DEBUG='1';var res=cert.PKCS1Verify(SinInfo,data);return res==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(!EnCert){GetEnCert();}var Base64X=$$('MainX').CreateBase64XInstance();var data=Base64X.EncodeString(OrgData);return EnCert.EnvSeal(data);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!')}}");
                // Unlike the C# GetDecryptSK, this calls GetEnCert on every call and tests the
                // EnvOpen result against an empty string rather than null.
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{GetEnCert();EnCert.Quiet='0';EnCert.DEBUG='1';var Base64X=$$('MainX').CreateBase64XInstance();var result=EnCert.EnvOpen(JiaMiData);if(result!=''){return Base64X.DecodeString(result)}else{return '';}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(!SnCert){GetCert();}return SnCert.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Calls CheckUserPin on a separate page object with a fixed provider name. The
                // server-side CheckUserPin override does not contact the device.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            else
            {
                // Default layout: the same functions as above, each also writing its result into a
                // [PID]-prefixed form field.
                sb.AppendLine("var EnCert ;var SnCert;");
                sb.AppendLine("function GetCert() { var ccx=$$('MainX').CreateCertificateCollectionXInstance();ccx.CF_KeyUsage = '33';ccx.CF_Issuer_Contains='湖南';var count=ccx.Load();ccx.Quiet='0';ccx.DEBUG='1';if(count==0){ThrowEx('未检测到KEY，请您插入KEY！');} else if(count>1){ThrowEx('您插入了多把锁！');}var certID=ccx.GetAt(0).ThumbprintSHA1;ccx.Load();SnCert= ccx.Find(certID);}");
                sb.AppendLine("function GetEnCert() {var ccx=$$('MainX').CreateCertificateCollectionXInstance();ccx.CF_KeyUsage = '31';ccx.CF_Issuer_Contains='湖南';var count=ccx.Load();ccx.Quiet='0';ccx.DEBUG='1';if(count==0){ThrowEx('未检测到KEY，请您插入KEY！');} else if(count>1){ThrowEx('您插入了多把锁！');}var certID=ccx.GetAt(0).ThumbprintSHA1;ccx.Load();EnCert= ccx.Find(certID);}");
                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SnCert = null; EnCert = null;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // The serial number is stored in the SN field before being returned.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(!SnCert){GetCert();} var rtn = SnCert.SerialNumber; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{if(!SnCert){GetCert();} var sub= SnCert.Subject;var temp = sub.substring(sub.indexOf('G=') + 2, sub.indexOf(', CN='));var rtn = temp; $$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{if(!SnCert){GetCert();} var rtn = SnCert.Content; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function(){try{if(!EnCert){GetEnCert();} var rtn = EnCert.Content; $$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{if(!SnCert){GetCert();}var devInfo = SnCert.ContainerName.split('\uF8F5');var rtn = devInfo[1]; $$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = '';$$('[PID]CK').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = '';$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(!SnCert){GetCert();} var rtn = SnCert.NotAfterSystemTime.replace('/','-').replace('/','-');$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // OrgData is written to its field before signing, so it is stored even if GetCert
                // or PKCS1String then throws. A null signature clears the DS field.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; if(!SnCert){GetCert();} var reslut=SnCert.PKCS1String(OrgData);var rtn = reslut; if(rtn != null){ $$('[PID]DS').value=rtn; return rtn; }else{ $$('[PID]DS').value=''; return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var ccx=$$('MainX').CreateCertificateCollectionXInstance();ccx.Quiet='0';ccx.DEBUG='1';var Base64X=$$('MainX').CreateBase64XInstance();var data=Base64X.EncodeString(OrgData);var cert=ccx.CreateCertificateBase64(SingCerInfo);cert.Quiet='0';cert.DEBUG='1';var res=cert.PKCS1Verify(SinInfo,data);return res==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{if(!EnCert){GetEnCert();}var Base64X=$$('MainX').CreateBase64XInstance();var data=Base64X.EncodeString(OrgData);return EnCert.EnvSeal(data);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{GetEnCert();EnCert.Quiet='0';EnCert.DEBUG='1';var Base64X=$$('MainX').CreateBase64XInstance();var result=EnCert.EnvOpen(JiaMiData);if(result!=''){return Base64X.DecodeString(result)}else{return '';}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(!SnCert){GetCert();}return SnCert.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(16, pwd, 'HSIC SKF CSP For HD Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // A zero-size element whose CLSID matches CAInit and whose id MainX is what every
            // generated function looks up.
            sb.AppendLine("<object classid='clsid:EC336339-69E2-411A-8DE3-7FF7798F8307' height='0' width='0' id='MainX'></object>");
            return sb;
        }

        public override string EpClientAxdName()
        {
            // This implementation has no AXD name, so it returns an empty string.
            return "";
        }

        public override string ZhengShuType()
        {
            // Returns a fixed certificate type code as a string.
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            // The PIN is not checked here. A fixed 2 is returned for any input, including null.
            return 2;
        }

        public override int GetCerType()
        {
            // Returns a fixed type code of 1.
            return 1;
        }
    }
}
