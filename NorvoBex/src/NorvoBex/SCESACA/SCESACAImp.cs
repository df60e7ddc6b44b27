/*
 * Adapts a certificate device library, reached only through reflection, to the CommonCA driver
 * contract, and also emits the browser script and markup that do the same jobs in the client page.
 * CAInit must run first: it loads the assembly, caches the Type handles for the store, certificate
 * set, certificate and PKCS#7 classes, and applies a JSON configuration, and every other server
 * method invokes members on those cached types. CertInit, or the lazy InitSignCert and InitEncCert
 * calls inside the getters, fills the two shared certificate fields that the getters, SignData and
 * GetCertEncrypt read. Most failures are caught, logged through ShowLog and turned into 0, "" or
 * false; GetDeviceNumWithLic logs and rethrows instead.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace NorvoBex.SCESACA
{
    /// <summary>
    /// 天威诚信驱动
    /// </summary>
    class SCESACAImp : CommonCA
    {
        /// <summary>
        /// Signing certificate object from the reflected library, used by SignData and by the
        /// serial, subject, issuer, expiry and base64 getters. It stays null until CertInit or
        /// InitSignCert assigns it. The getters retry InitSignCert when it is null but ignore that
        /// call's result, so if it is still null the member invocation throws and the getter's
        /// catch returns "".
        /// </summary>
        private object signcertobj;
        /// <summary>
        /// Encryption certificate object read by GetCertEncrypt. When CertInit finds a single
        /// certificate with two key usages, this field and signcertobj refer to the same object.
        /// </summary>
        private object enccertobj;
        /// <summary>
        /// Assembly loaded by name in CAInit. It and the Type fields below stay null until CAInit
        /// succeeds, so calling any certificate method first ends in an exception that the method's
        /// catch turns into its failure value.
        /// </summary>
        private System.Reflection.Assembly ass;
        private Type type_CertStore;
        private Type type_TCA;
        private Type type_CertSet;
        private Type type_Certificate;
        private Type type_Pkcs7;

        /// <summary>
        /// 可以安装的控件
        /// </summary>
        string[] ProgIDS = { "", "" };
        /// <summary>
        /// Fixed driver code returned to the framework. Like CheckPinLevel and GetProgID below, it
        /// reads no state.
        /// </summary>
        public override int CAType()
        {
            return 229;
        }

        public override int CheckPinLevel()
        {
            return 1;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        //接口初始化
        public override int CAInit(int CAType)
        {
            try
            {
                // The license text is spliced into a single-quoted JSON-like string without
                // escaping, so a quote character in it would end the string early and corrupt the
                // configuration passed to config.
                string eipconfig = "<TOPESA_LICENSE>";
                string tconfig =@"{ 'license' : '" + eipconfig + @"', 'trustCa' : { 'caCertPath' : '', 'checkMode' : true, 'crlUrl' : '', 'retryPolicy' : [5, 10, 15] } }";
                // Assembly.Load throws when the assembly cannot be found; the catch below logs it
                // and CAInit returns 0.
                ass = System.Reflection.Assembly.Load("topesa-CSharp");
                // Assembly.GetType returns null for an unknown name instead of throwing. A missing
                // TCA type fails at the config call below, but a missing store, set, certificate
                // or Pkcs7 type only fails later, in whichever method first uses it.
                type_TCA = ass.GetType("topesa.topesa.TCA");
                type_CertStore = ass.GetType("topesa.topesa.CertStore");
                type_CertSet = ass.GetType("topesa.topesa.CertSet");
                type_Certificate = ass.GetType("topesa.topesa.Certificate");
                type_Pkcs7 = ass.GetType("topesa.topesa.Pkcs7");
                // config is static, so it is invoked with a null target. It runs only after every
                // type lookup, and CAInit returns 1 only if it completes without throwing.
                type_TCA.GetMethod("config").Invoke(null, new object[] { tconfig });
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("SCESACA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Decides which certificates to use from the store contents. One certificate whose
                // keyUsage list has exactly two entries becomes both the signing and the
                // encryption certificate. Two certificates are split by usage through InitSignCert
                // and InitEncCert. Any other case returns 0 without changing the fields.
                object objCertStore = type_CertStore.InvokeMember("listAllCerts", System.Reflection.BindingFlags.Public |
                                            System.Reflection.BindingFlags.Static |
                                            System.Reflection.BindingFlags.InvokeMethod,
                                            null, null, null);
                object objCertSetftxy = type_CertSet.InvokeMember("byValidity", System.Reflection.BindingFlags.InvokeMethod |
                                         System.Reflection.BindingFlags.Instance |
                                         System.Reflection.BindingFlags.Public,
                                         null, objCertStore, null);
                object objCertSetftxy1 = type_CertSet.InvokeMember("size", System.Reflection.BindingFlags.InvokeMethod |
                                           System.Reflection.BindingFlags.Instance |
                                           System.Reflection.BindingFlags.Public,
                                           null, objCertStore, null);
                object objCertSetftxy2 = type_CertSet.InvokeMember("get", System.Reflection.BindingFlags.InvokeMethod |
                                           System.Reflection.BindingFlags.Instance |
                                           System.Reflection.BindingFlags.Public,
                                           null, objCertStore, new object[] { 0 });
                object objCertSetftxy3 = type_Certificate.InvokeMember("keyUsage", System.Reflection.BindingFlags.InvokeMethod |
                                           System.Reflection.BindingFlags.Instance |
                                           System.Reflection.BindingFlags.Public,
                                           null, objCertSetftxy2, null);
                // Convert.ToInt16 throws OverflowException above 32767 and FormatException for
                // text that is not a number; both are caught and give 0.
                int ikcount = Convert.ToInt16(objCertSetftxy1);

                // The cast only succeeds if the library returns a List<string>. Any other type
                // raises InvalidCastException, which is caught and returns 0.
                List<string> keyUsage = (List<string>)objCertSetftxy3;

                // Example: size 1 with keyUsage of two entries fills both fields and returns 1.
                // Size 1 with one usage entry falls to the else branch and returns 0, and so does
                // size 3.
                if (ikcount == 1 && keyUsage.Count == 2)
                {
                    //认为内灌了一本证书，只有签名证书
                    signcertobj = objCertSetftxy2;
                    enccertobj = objCertSetftxy2;
                }
                else if (ikcount == 2)
                {
                    //认为内灌了两本证书，有加密和签名
                    return (InitSignCert() && InitEncCert()) ? 1 : 0;
                }
                else
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("SCESACA证书初始化异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 初始化签名证书
        /// </summary>
        /// <returns></returns>
        private bool InitSignCert()
        {
            try
            {
                // Re-lists the store on every call, keeps only certificates that pass byValidity,
                // narrows them with byKeyUsage(128), and takes the first match. Any exception,
                // including an empty result making get(0) fail, gives false and leaves signcertobj
                // unchanged.
                object objCertStore = type_CertStore.InvokeMember("listAllCerts", System.Reflection.BindingFlags.Public |
                                            System.Reflection.BindingFlags.Static |
                                            System.Reflection.BindingFlags.InvokeMethod,
                                            null, null, null);
                object objCertSet = type_CertSet.InvokeMember("byValidity", System.Reflection.BindingFlags.InvokeMethod |
                                         System.Reflection.BindingFlags.Instance |
                                         System.Reflection.BindingFlags.Public,
                                         null, objCertStore, null);
                object objCertSet1 = type_CertSet.InvokeMember("byKeyUsage", System.Reflection.BindingFlags.InvokeMethod |
                                          System.Reflection.BindingFlags.Instance |
                                          System.Reflection.BindingFlags.Public,
                                          null, objCertSet, new object[] { 128 });
                System.Reflection.MethodInfo getMethod = type_CertSet.GetMethod("get");
                // get is found by name on the set type and invoked on the filtered set, so element
                // 0 is the first certificate that passed both filters.
                signcertobj = getMethod.Invoke(objCertSet1, new object[] { 0 });
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// 初始化加密证书
        /// </summary>
        /// <returns></returns>
        private bool InitEncCert()
        {
            try
            {
                // Same pipeline as InitSignCert except that the key usage filter value is 32. The
                // result goes to enccertobj, and any failure returns false with the field
                // unchanged.
                object objCertStore = type_CertStore.InvokeMember("listAllCerts", System.Reflection.BindingFlags.Public |
                                            System.Reflection.BindingFlags.Static |
                                            System.Reflection.BindingFlags.InvokeMethod,
                                            null, null, null);
                object objCertSet = type_CertSet.InvokeMember("byValidity", System.Reflection.BindingFlags.InvokeMethod |
                                         System.Reflection.BindingFlags.Instance |
                                         System.Reflection.BindingFlags.Public,
                                         null, objCertStore, null);
                object objCertSet1 = type_CertSet.InvokeMember("byKeyUsage", System.Reflection.BindingFlags.InvokeMethod |
                                          System.Reflection.BindingFlags.Instance |
                                          System.Reflection.BindingFlags.Public,
                                          null, objCertSet, new object[] { 32 });
                System.Reflection.MethodInfo getMethod = type_CertSet.GetMethod("get");
                enccertobj = getMethod.Invoke(objCertSet1, new object[] { 0 });
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// CA关闭
        /// </summary>
        public override void CAClose()
        {
        }

        /// <summary>
        /// 取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Lazy fallback for callers that skipped CertInit. The bool result is not checked;
                // a still-null certificate makes the invocation below throw, and the catch returns
                // "".
                if (signcertobj == null) InitSignCert();
                object objword = type_Certificate.InvokeMember("serialNumber", System.Reflection.BindingFlags.InvokeMethod |
                                          System.Reflection.BindingFlags.Instance |
                                          System.Reflection.BindingFlags.Public,
                                          null, signcertobj, null);
                // The serial number is returned in whatever text form the library object's
                // ToString gives, with no reformatting.
                return objword.ToString();

            }
            catch (Exception e)
            {
                ShowLog("SCESACA证书获取序列号异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 取证书持有者信息，如果证书中没有CN段，请将此函数和取机构名称/签章人对换以保证系统正常运行
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (signcertobj == null) InitSignCert();

                // Subject and issuer are both read from the signing certificate: the subject gives
                // the name, and the issuer decides whether the name must be split further.
                System.Reflection.MethodInfo getMethod = type_Certificate.GetMethod("subject");
                object objword = getMethod.Invoke(signcertobj, null);
                getMethod = type_Certificate.GetMethod("issuer");
                object objIssWord = getMethod.Invoke(signcertobj, null);

                // The lazy pattern stops at the first comma after CN=. Appending "," lets a CN
                // that is the last component still match; for example "C=CN, O=Org, CN=ABC"
                // becomes "...CN=ABC," and group 1 is "ABC". With no CN the group value is "".
                System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"CN=(.+?),");
                string unitname = reg.Match(objword.ToString() + ",").Groups[1].Value;
                // For issuers containing the marker text, compared in upper case, the CN holds
                // '@'-separated parts and the third part is used, so "a@b@Name@c" yields "Name". A
                // CN with fewer than three parts throws IndexOutOfRangeException, which the catch
                // turns into "".
                if (objIssWord.ToString().ToUpper().Contains("CFCA"))
                {
                    //CFCA 的证书需要这么取
                    unitname = unitname.Split('@')[2];
                }
                return unitname;
            }
            catch (Exception e)
            {
                ShowLog("SCESACA证书获取单位名称异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (signcertobj == null) InitSignCert();
                object objword = type_Certificate.InvokeMember("notAfter", System.Reflection.BindingFlags.InvokeMethod |
                                           System.Reflection.BindingFlags.Instance |
                                           System.Reflection.BindingFlags.Public,
                                           null, signcertobj, null);
                // Removes a fixed time-zone suffix so DateTime.Parse, which uses the current
                // culture, can read the rest. Text it still cannot parse throws FormatException
                // and the method returns "".
                DateTime dt = DateTime.Parse(objword.ToString().Replace(" GMT+0800 (中国标准时间)", " "));
                // Parts are joined without zero padding, so month 3 and minute 5 appear as "3" and
                // "5", not "03" and "05". The client GMTToStr uses the same layout but with '-'
                // between the date parts.
                return dt.Year.ToString() + @"/" + dt.Month.ToString() + @"/" + dt.Day.ToString() + " " + dt.Hour.ToString() + ":" + dt.Minute.ToString() + ":" + dt.Second.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SCESACA证书获取证书有效期异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 取证书颁发者
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (signcertobj == null) InitSignCert();
                // The signing certificate's full issuer text is returned as the library gives it;
                // WhichDN does not select a field.
                object objword = type_Certificate.InvokeMember("issuer", System.Reflection.BindingFlags.InvokeMethod |
                                          System.Reflection.BindingFlags.Instance |
                                          System.Reflection.BindingFlags.Public,
                                          null, signcertobj, null);
                return objword.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SCESACA证书获取证书颁发者异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 取证书编码（Base64编码）
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (signcertobj == null) InitSignCert();
                // Gives the signing certificate as base64 text. DataVerify compares this same
                // library form of a signer certificate against the caller's certificate string.
                object objword = type_Certificate.InvokeMember("toBase64", System.Reflection.BindingFlags.InvokeMethod |
                                          System.Reflection.BindingFlags.Instance |
                                          System.Reflection.BindingFlags.Public,
                                          null, signcertobj, null);
                return objword.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SCESACA证书获取签名证书公钥异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// 签名
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Encoding to base64 and decoding again yields the plain UTF-8 bytes of strData,
                // which are what signP7 receives. The byte[] result is returned as base64.
                string tempData = Convert.ToBase64String(Encoding.UTF8.GetBytes(strData));
                // Unlike the getters, SignData does not call InitSignCert. If signcertobj is null
                // the invocation throws, and the catch logs the error and returns "".
                object objword = type_Certificate.InvokeMember("signP7", System.Reflection.BindingFlags.InvokeMethod |
                                          System.Reflection.BindingFlags.Instance |
                                          System.Reflection.BindingFlags.Public,
                                          null, signcertobj, new object[] { Convert.FromBase64String(tempData) });
                return Convert.ToBase64String((byte[])objword);
            }
            catch (Exception e)
            {
                ShowLog("SCESACA签名异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// 验证签名
        /// </summary>
        /// <param name="strOrgData"></param>
        /// <param name="strCer"></param>
        /// <param name="StrDs"></param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Invalid base64 in StrDs throws FormatException here, which the catch turns into
                // "". That is distinct from "0", which means the signature parsed but did not
                // verify or match.
                var ds = Convert.FromBase64String(StrDs);
                object objPkcs7 = Activator.CreateInstance(type_Pkcs7, new object[] { ds });
                // verify is expected to return the signer's certificate object, or null when there
                // is no valid signer.
                object objCert = type_Pkcs7.InvokeMember("verify", System.Reflection.BindingFlags.Public |
                                  System.Reflection.BindingFlags.Instance |
                                  System.Reflection.BindingFlags.InvokeMethod,
                                  null, objPkcs7, null);


                // "1" requires both a signer and equal certificates after both sides pass through
                // NormalizeCer. The signer's base64 comes from the library's toBase64, the same
                // form GetCertConext returns, so a client can send back the value that method
                // produced.
                if (objCert != null && NormalizeCer(type_Certificate.InvokeMember("toBase64", System.Reflection.BindingFlags.InvokeMethod |
                                          System.Reflection.BindingFlags.Instance |
                                          System.Reflection.BindingFlags.Public,
                                          null, objCert, null).ToString()) == NormalizeCer(strCer)) return "1";
                return "0";
            }
            catch (Exception e)
            {
                ShowLog("SCESACA验签异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "";
            }
        }

        /// <summary>
        /// 在线验证签名
        /// </summary>
        /// <param name="OrgData"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Online verification is not performed: every call returns "0".
            return "0";
        }
        /// <summary>
        /// 取证书编码（Base64编码）
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Lazy fallback like the signing getters; if InitEncCert fails, the null target
                // makes the invocation throw and the method returns "".
                if (enccertobj == null) InitEncCert();
                object objword = type_Certificate.InvokeMember("toBase64", System.Reflection.BindingFlags.InvokeMethod |
                                          System.Reflection.BindingFlags.Instance |
                                          System.Reflection.BindingFlags.Public,
                                          null, enccertobj, null);
                return objword.ToString();
            }
            catch (Exception e)
            {
                ShowLog("SCESACA证书获取加密证书公钥异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        private string encString(string b64Cert, string plainStr)
        {
            // Builds a certificate object from bare base64 through the type's single-string
            // constructor. encryptP7 encrypts the UTF-8 bytes of plainStr for it, and the result
            // comes back as base64. Exceptions propagate to GetEncryptSK, which catches them.
            object objCert = Activator.CreateInstance(type_Certificate, new object[] { b64Cert });
            byte[] oriBytes = System.Text.Encoding.UTF8.GetBytes(plainStr);
            object objbyte = type_Certificate.InvokeMember("encryptP7", System.Reflection.BindingFlags.InvokeMethod |
                                    System.Reflection.BindingFlags.Instance |
                                    System.Reflection.BindingFlags.Public,
                                    null, objCert, new object[] { oriBytes });
            return Convert.ToBase64String((byte[])objbyte);
        }
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string ret;
            // An existing file path selects a certificate file; any other value, including null or
            // "", falls back to the device encryption certificate from GetCertEncrypt.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("SCESACA使用软证书加密");
                // Strips the PEM header and footer and then CRLF, CR and LF separately, so files
                // with any line-ending style become one bare base64 line. The read happens outside
                // the try, so an I/O error here propagates to the caller.
                string b64Cert = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                b64Cert = b64Cert.Replace("\r", "");
                b64Cert = b64Cert.Replace("\n", "");
                try
                {
                    ret = encString(b64Cert, strData);
                }
                catch (Exception e)
                {
                    ShowLog("SCESACA证书公钥加密异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                    ret = "";
                }
            }
            else
            {
                ShowLog("SCESACA使用CA锁加密");
                try
                {
                    // GetCertEncrypt already catches its own failures and returns "". In that case
                    // encString gets an empty certificate string, and any exception it raises is
                    // logged here and gives "".
                    string b64Cert = GetCertEncrypt();
                    ret = encString(b64Cert, strData);
                }
                catch (Exception e)
                {
                    ShowLog("SCESACA读Key加密异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                    ret = "";
                }
            }
            return ret;
        }

        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Expects base64 of the PKCS#7 bytes, the form encString returns. decrypt's byte[]
                // result is read as UTF-8, mirroring the UTF-8 encoding done before encryption.
                byte[] cipherData = Convert.FromBase64String(strData);
                object objPkcs7 = Activator.CreateInstance(type_Pkcs7, new object[] { cipherData });
                object oriBytes = type_Pkcs7.InvokeMember("decrypt", System.Reflection.BindingFlags.Public |
                                        System.Reflection.BindingFlags.Instance |
                                        System.Reflection.BindingFlags.InvokeMethod,
                                        null, objPkcs7, null);
                return System.Text.Encoding.UTF8.GetString((byte[])oriBytes);
            }
            catch (Exception e)
            {
                ShowLog("SCESACA数据解密异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 返回客户端需要引入的js代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds client script that defines EpCaObj prototype methods and helper functions,
            // the browser-side counterparts of the server members above. It only assembles text
            // and touches none of the reflected types, so it works without CAInit.
            StringBuilder sbJS = new StringBuilder();

            // A missing or empty app setting falls back to the built-in key. The value is embedded
            // in single-quoted JavaScript literals, and the script passes it to XSAddAboutLicense
            // only when it is neither empty nor the text 'null'.
            string licensekey = System.Configuration.ConfigurationManager.AppSettings["GACALicenseKey"];
            if (string.IsNullOrEmpty(licensekey))
            {
                licensekey = "<GACA_LICENSE_KEY>";
            }
            // These page-level globals are shared by all the generated functions. cert and enccert
            // hold the signing and encryption certificates; InitClientCert resets both to null
            // before calling ready(). UnitSN, UnitCN, BfDN and CertData keep the last values read,
            // so a getter called while cert is null returns the previous value.
            sbJS.AppendLine("var signflag = 0;var encflag = 0;var UnitSN ='';var UnitCN='';var BfDN='';var CertData ='';var cert=null;var P7 = null;var enccerts=null;var certs=null;var enccert=null;var EncCer=null;");

            //初始化客户端证书
            sbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { cert=null;enccert=null;if(ready())return true;return false;}");

            //证书序列号
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(cert!=null){UnitSN = cert.serialNumber();}$$('[PID]SN').value=UnitSN;return UnitSN;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //单位CN
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{if(cert!=null){UnitCN = getCNFromSubject(cert);}if(cert.issuer().toUpperCase().lastIndexOf('CFCA')>0)UnitCN = UnitCN.split('@')[2];$$('[PID]CN').value=UnitCN;return UnitCN;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            // Picks the signing certificate with the same key usage filter value, 128, as
            // InitSignCert, but without the validity filter. Up to three matches are accepted and
            // the first is used; more than three call ThrowEx. The empty catch swallows every
            // error, leaving cert unchanged. SignData, Encrypt, Decrypt and SignDataP7 call
            // ready(), which runs TopESAConfig and then both Init functions before each operation.
            sbJS.AppendLine(@"function InitSignCer(){ try{certs = CertStore.listAllCerts().byKeyUsage(128);if(certs.size()>3) {ThrowEx('发现多本证书，请清理证书后重试！');}else {cert= certs.get(0);}}catch(ex){}}");
            // The encryption side uses forEncrypt instead of a usage value and is stricter: any
            // count above one calls ThrowEx, and an empty set leaves enccert unchanged because the
            // catch swallows the error.
            sbJS.AppendLine(@"function InitEncCer(){ try{enccerts = CertStore.listAllCerts().forEncrypt();if(enccerts.size()>1) {ThrowEx('发现多本证书，请清理证书后重试！');}else {enccert= enccerts.get(0);} }catch(ex){}}");


            //证书公钥
            sbJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(cert==null) InitSignCer();var rtn = cert.toBase64();$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //加密证书
            sbJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(enccert==null)InitEncCer(); var rtn = enccert.toBase64();$$('[PID]EPublicKey').value=enccert.toBase64();return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //扩展项中获取ca的subjectkey标识符
            sbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //得到设备硬件标识
            sbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('Ax').XSAddAboutLicense('" + licensekey + "'); var rtn= $$('Ax').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //签章信息
            sbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('Ax').XSAddAboutLicense('" + licensekey + "'); var rtn= $$('Ax').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //得到其有效期
            sbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(cert!=null){CertData = cert.notAfter();CertData=GMTToStr(CertData);}$$('[PID]YXQ').value=CertData;return CertData;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            //数字签名
            sbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ ready();$$('[PID]OrgData').value=OrgData; var signedData = cert.signMessage(OrgData);$$('[PID]DS').value=signedData;return signedData;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");


            //验证数字签名
            sbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var p7 = new Pkcs7(SinInfo);var signer = p7.verify();if(signer!=null){return true;}return false;}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //加密
            sbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ready();var rtn = enccert.encryptMessage(OrgData);return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            //解密
            sbJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ready();var P7 = new Pkcs7(JiaMiData);var rtn = P7.decryptMessage(); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            //得到颁发机构
            sbJS.AppendLine("EpCaObj.prototype.Bfjg = function () {if(cert!=null){BfDN =cert.issuer();}return BfDN;}");

            //初始化
            sbJS.AppendLine(@"function ready(){try{TopESAConfig();InitSignCer();InitEncCer();return true;}catch(e){return false;}}");

            //获取subject中CN字段
            sbJS.AppendLine("function getCNFromSubject(cert){try {var t = cert.subject().match(/(S(?!N)|L|O(?!U)|OU|SN|CN|E)=([^=]+)(?=, |$)/g);for (var i = 0; i < t.length; i++) {if (t[i].indexOf('CN=') === 0)return t[i].substr(3, t[i].length);}return null;} catch (e) {if (e instanceof TCACErr) {alert(e.toStr());} else {}}}");



            // Formats as year-month-day hour:minute:second with no zero padding. Str is assigned
            // without var, so it becomes a page global.
            sbJS.AppendLine("function GMTToStr(DateTime) {var date = new Date(DateTime);Str = date.getFullYear() + '-' +(date.getMonth() + 1) + '-' +date.getDate() + ' ' +date.getHours() + ':' +date.getMinutes() + ':' +date.getSeconds();return Str;}");

            //判断证书密码是否缓存ok，无密码返回false,否则返回true
            sbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{var selSign=null;var Result = false; if(pwd!='') {var SignCerttemp = PTA.filterSignCerts();if(SignCerttemp.length == 1) selSign=SignCerttemp[0];if(selSign) Result = selSign.CheckUKeyPIN(pwd);if(!Result){ return 0;}return 1;}else{return 2;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            //数字签名p7签名格式
            sbJS.AppendLine("EpCaObj.prototype.SignDataP7 = function (OrgData) {try{ ready();var signedData = cert.signLogondata(OrgData);return signedData;}catch(ex){ThrowEx('P7数据签名出现异常，请检查锁是否插好!');}}");

            //获取完整使用者信息
            sbJS.AppendLine("EpCaObj.prototype.ClientSignCertOrgCN = function () {try{if(cert!=null){UnitCN = getCNFromSubject(cert);}return UnitCN;}catch(ex){ThrowEx('读取完整使用者信息出现异常，请检查锁是否插好!');}}");

            // The script ends with CheckPin, which returns 2 for an empty PIN, 1 when the only
            // signing certificate accepts it, and 0 when the PIN is rejected or there is not
            // exactly one signing certificate. It also adds SignDataP7 and ClientSignCertOrgCN.
            // The caller injects the builder into the page.
            return sbJS;
        }


        /// <summary>
        /// 返回客户端需要的对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();
            // Emits a hidden, zero-size object element with id 'Ax'. The DeviceNum and
            // QianZhangInfo script functions reach it through $$('Ax') to apply the license and
            // read the serial and seal data.
            sbObj.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' width='0' height='0' id='Ax'></object>");
            return sbObj;
        }

        /// <summary>
        /// 返回客户端需要引入的js脚本,也可返回html脚本内容
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbJS = new StringBuilder();
            // ApplicationPath "/" becomes "/", and "/app" becomes "/app/", so the script URLs
            // always resolve under the application root. This requires HttpContext.Current, which
            // exists only while a web request is being handled. The scripts are emitted in load
            // order.
            string strApp = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            sbJS.AppendLine("<script type=\"text/javascript\" src=\"" + strApp + "JavaScript/topEsa.min.js\"></script>");
            sbJS.AppendLine("<script type=\"text/javascript\" src=\"" + strApp + "JavaScript/pta.js\"></script>");
            sbJS.AppendLine("<script type=\"text/javascript\" src=\"" + strApp + "JavaScript/jquery.min.js\"></script>");
            sbJS.AppendLine("<script type=\"text/javascript\" src=\"" + strApp + "JavaScript/itrusca.func.js\"></script>");
            sbJS.AppendLine("<script type=\"text/javascript\" src=\"" + strApp + "JavaScript/clientConf.js\"></script>");
            return sbJS;
        }

        /// <summary>
        /// 返回客户端签名组件的名称
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 返回证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "1";
        }

        /// <summary>
        /// 验证证书密码
        /// </summary>
        /// <param name="strPwd"></param>
        public override int CheckUserPin(string strPwd)
        {
            // Returns 1 without examining strPwd; the client CheckPin script is the one that
            // presents the PIN to the device.
            return 1;
        }

        public override int GetCerType()
        {
            return 1;
        }

        //返回的状态，1，通过。2，不通过。3，驱动异常。-1，驱动不支持
        public override string CheckCert()
        {
            //天威诚信
            return "1";
        }


        public override string GetDeviceNumWithLic(string lic)
        {
            // Reads the device serial on the server through the ActiveX wrapper instead of the
            // reflected library. The control is set up between BeginInit and EndInit and is
            // disposed once the serial is read. A null serial becomes "". Unlike the other
            // members, failures are logged and then rethrown to the caller.
            AxOCXTOCHENLib.AxOcxToChen axTopESA = null;
            try
            {
                //初始化
                axTopESA = new AxOCXTOCHENLib.AxOcxToChen();
                ((System.ComponentModel.ISupportInitialize)(axTopESA)).BeginInit();
                // The control is added to a Form so it has a parent container when EndInit runs;
                // the form is never shown.
                System.Windows.Forms.Form buf = new System.Windows.Forms.Form();
                buf.Controls.Add(axTopESA);
                ((System.ComponentModel.ISupportInitialize)(axTopESA)).EndInit();
                axTopESA.XSAddAboutLicense(lic);
                string devicenum = axTopESA.ReadSerial(4);
                axTopESA.Dispose();
                if (devicenum == null)
                {
                    devicenum = "";
                }
                return devicenum;
            }
            catch (Exception e)
            {
                ShowLog("SCESACA驱动获取硬件介质号异常：" + e.Message + System.Environment.NewLine + "SCESACA错误堆栈为：" + e.StackTrace);
                throw e;
            }
            finally
            {
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 客户端验证签名返回的数据格式
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Template of the field names a client verification result carries: original data as a
            // base64 value, then the signing certificate and the signature value, both empty here.
            // A new Dictionary is built on each call, so callers may change it without affecting
            // later calls.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "");
            dic.Add("数据签名值", "");
            return dic;
        }
    }
}
