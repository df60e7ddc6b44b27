/*
 * Adapts a certificate library, loaded by reflection from the topesa-CSharp assembly, to the
 * CommonCA contract. CAInit resolves the library types and applies the embedded configuration.
 * Certificate operations then list every certificate in the store and let FilterCert put one
 * signing certificate, and possibly one encryption certificate, into two shared fields. GetCertSN,
 * GetCertUnitName and the other getters read whatever the latest filter chose, while SignData,
 * DataVerify, GetDecryptSK and GetDeviceNum run the filter again first. Most failures are logged
 * and returned as 0 or an empty string, and the class also emits browser script that repeats the
 * same issuer filtering in JavaScript.
 */
using System;
using System.Text;
using System.Data;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

namespace NorvoBex.CYSANO
{
    /// <summary>
    /// 加密锁Com驱动类
    /// </summary>
    internal class CYSANOImp:CommonCA
    {
        /// <summary>
        /// 设置证书属性的标识类型
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        //签名证书
        private object signcertobj=null;
        //加密证书
        private object encrycertobj = null;

        /// <summary>
        /// Holds the loaded library assembly, and the type_* fields below hold types resolved from
        /// it by CAInit, or again by GetDeviceNum. Every other member reflects through these
        /// fields, so CAInit must run first. Otherwise those methods hit a NullReferenceException,
        /// which their catch blocks turn into 0 or "".
        /// </summary>
        private Assembly ass;
        /** topesa类相关属性 **/
        private Type type_CertStore;
        /// <summary>
        /// Used only to reach the static config method in CAInit.
        /// </summary>
        private Type type_TCA;
        private Type type_CertSet;
        private Type type_Certificate;
        /// <summary>
        /// Used only on the fallback paths of DataVerify and GetDecryptSK, where the input bytes
        /// are parsed as a PKCS#7 object.
        /// </summary>
        private Type type_Pkcs7;
        /// <summary>
        /// FilterCert uses this to read key-usage bits from a certificate's base64 form.
        /// </summary>
        private Type type_CertInfo;

        #region IEpCACom 成员
        //config是topesa设置授权文件的方法参数，是一个字符串
        private const string config = @"{ 'license' : 'MIIGLAYJKoZIhvcNAQcCoIIGHTCCBhkCAQExDjAMBggqgRzPVQGDEQUAMIIBcQYJKoZIhvcNAQcBoIIBYgSCAV57Iklzc3VlciI6IigoKC4qQ049Q0E1LWRlbW8gRW50ZXJwcmlzZSBDQSBSU0EuKil8KC4qT1U96L+Q57u05Lit5b+DLiopfCguKk895aSp5aiB6K+a5L+h5pWw5a2X6K6k6K+B5Lit5b+DLiopfCguKkM9Q04uKikpezR9fCgoLipDTj1DQTUtZGVtbyBFbnRlcnByaXNlIENBIFNNMi4qKXwoLipPVT3ov5Dnu7TkuK3lv4MuKil8KC4qTz3lpKnlqIHor5rkv6HmlbDlrZforqTor4HkuK3lv4MuKil8KC4qQz1DTi4qKSl7NH0pIiwidmVyc2lvbiI6IjEuMC4wLjEiLCJzb2Z0VmVyc2lvbiI6IjMuMS4wLjAiLCJub3RhZnRlciI6IjIwMzMtMDYtMDkiLCJub3RiZWZvcmUiOiIyMDIzLTA2LTA5Iiwibm9BbGVydCI6InRydWUifaCCA0QwggNAMIIC5aADAgECAhRfJZzazIK7fvMFswB7i47Jvfm18jAMBggqgRzPVQGDdQUAMFUxJjAkBgNVBAMMHeWkqeivmuWuieS/oea1i+ivlVNNMueUqOaIt0NBMQ4wDAYDVQQLDAVUT1BDQTEOMAwGA1UECgwFVE9QQ0ExCzAJBgNVBAYTAkNOMB4XDTE0MDkyNjA3NDYwOFoXDTE1MDkyNjA3NDYwOFowMTEYMBYGA1UEAwwPU2lnbkVTQTIwMTQwOTI3MRUwEwYDVQQKDAzlpKnor5rlronkv6EwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAASWFnhS5iMvZk7nfmotCwXi6MYYJzuh3EBm7EIZeH73ic6FcdAss7f8b1mOcu5d6gMHefQGyPiJuhbZf8ADkoWJo4IBszCCAa8wCQYDVR0TBAIwADALBgNVHQ8EBAMCBsAwgYoGCCsGAQUFBwEBBH4wfDB6BggrBgEFBQcwAoZuaHR0cDovL1lvdXJfU2VydmVyX05hbWU6UG9ydC9Ub3BDQS91c2VyRW5yb2xsL2NhQ2VydD9jZXJ0U2VyaWFsTnVtYmVyPTVBNDdFQ0YxMDU4MDRBNUM2QTVCMjI5MjlCNzVERjBERkJDMEQ3OTYwVwYDVR0uBFAwTjBMoEqgSIZGUG9ydC9Ub3BDQS9wdWJsaWMvaXRydXNjcmw/Q0E9NUE0N0VDRjEwNTgwNEE1QzZBNUIyMjkyOUI3NURGMERGQkMwRDc5NjBvBgNVHR8EaDBmMGSgYqBghl5odHRwOi8vWW91cl9TZXJ2ZXJfTmFtZTpQb3J0L1RvcENBL3B1YmxpYy9pdHJ1c2NybD9DQT01QTQ3RUNGMTA1ODA0QTVDNkE1QjIyOTI5Qjc1REYwREZCQzBENzk2MB8GA1UdIwQYMBaAFD2JxkfLcYWw2TvWSLCJ2ef+79rZMB0GA1UdDgQWBBRLO+1/h4KGh6ASkrEu5gAl2LURADAMBggqgRzPVQGDdQUAA0cAMEQCIL201xfMjR+Y7Gxuq+1y+SxLqSXfJfMfWpM/K4TuV2GCAiDoPocZ+ReODefsGqhvtQ27OpvcYiA/N1ZB55qbXTKEezGCAUUwggFBAgEBMG0wVTEmMCQGA1UEAwwd5aSp6K+a5a6J5L+h5rWL6K+VU00y55So5oi3Q0ExDjAMBgNVBAsMBVRPUENBMQ4wDAYDVQQKDAVUT1BDQTELMAkGA1UEBhMCQ04CFF8lnNrMgrt+8wWzAHuLjsm9+bXyMAwGCCqBHM9VAYMRBQCgaTAYBgkqhkiG9w0BCQMxCwYJKoZIhvcNAQcBMBwGCSqGSIb3DQEJBTEPFw0yMzA2MDkxMTA3MjlaMC8GCSqGSIb3DQEJBDEiBCAXN3+mQZ49yEQiBbGrrg2gMGt/TdpfpagCygvGdTFPXjAMBggqgRzPVQGCLQUABEYwRAIgH2+fet8kMbyY5B0LCwXOlB3EP+jeHjUYyh/x3R87NIkCICCXjuyvP3dtJFHzRsbKAW191UcZ4zurhbZpzSlEEap1', 'trustCa' : { 'caCertPath' : '', 'checkMode' : true, 'crlUrl' : '', 'retryPolicy' : [5, 10, 15] } }";

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns>CA类型编号</returns>
        public override int CAType()
        {
            // Fixed type number that identifies this driver to the caller.
            return 236;
        }

        /// <summary>
        /// 检查签名密码
        /// </summary>
        /// <returns></returns>
        public override int CheckPinLevel()
        {
            // Constant level; this driver never asks for a PIN check (CheckUserPin also always
            // returns 1).
            return 1;
        }

        public override string[] GetProgID()
        {
            // Returns the same two-element array of empty strings each time, so any change a
            // caller makes to it persists for later callers.
            return ProgIDS;
        }
        /// <summary>
        /// 颁发者
        /// </summary>
        public override string GetIssuer()
        {
            // The issuer list comes from the ZALTERIACerDN app setting and falls back to the
            // built-in list when the setting is missing or empty. FilterCert and EpClientJS split
            // the result on ';'.
            string strCQSCerDN = System.Configuration.ConfigurationManager.AppSettings["ZALTERIACerDN"];
            if (string.IsNullOrEmpty(strCQSCerDN))
            {
                // Seven issuer DNs joined by ';'. Order matters: FilterCert lets only positions 5
                // and 6 (the last two here) hold two certificates, so reordering or inserting
                // entries changes which issuers may supply a signing/encryption pair.
                strCQSCerDN = "C=CN, O=iTrusChina, OU=China Trust Network, CN=iTrusChina Class 2 Enterprise Subscriber CA - G3;C=CN, O=UniTrust, CN=SHECA G2;CN=宝华招投标用户CA, OU=测试部试用, O=天诚安信试用;C=CN, S=安徽, L=合肥市, O=AHCA, OU=AHCA, CN=AHCARSA;C=CN, O=iTrusChina, OU=Test, CN=iTrusChina RSA Test User CA;C=CN, O=北京天威诚信电子商务服务有限公司, OU=SM2证书系统, CN=天威诚信数字认证中心CA;CN=CA5-demo Enterprise CA SM2, OU=运维中心, O=天威诚信数字认证中心, C=CN";
            }
            return strCQSCerDN;
        }

        /// <summary>
        /// CA驱动初始化
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Assembly.Load resolves the assembly by simple name and throws if it cannot be
                // found; the catch then reports 0.
                ass = Assembly.Load("topesa-CSharp");
                type_TCA = ass.GetType("topesa.topesa.TCA");
                type_CertStore = ass.GetType("topesa.topesa.CertStore");
                type_CertSet = ass.GetType("topesa.topesa.CertSet");
                type_Certificate = ass.GetType("topesa.topesa.Certificate");
                type_Pkcs7 = ass.GetType("topesa.topesa.Pkcs7");
                type_CertInfo = ass.GetType("topesa.topesa.CertInfo");

                //配置证书授权
                type_TCA.GetMethod("config").Invoke(null, new object[] { config });

                // 1 means the assembly loaded and the static config call ran without throwing.
                // Assembly.GetType returns null for an unknown name, so a missing type other than
                // TCA is not caught here and fails only when a later method uses it.
                return 1;
            }
            catch (Exception ex)
            { 
                // Errors go to the log together with the stack trace; callers only see the 0
                // result.
                ShowLog("SHBHCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 证书初始化 
        /// </summary>
        /// <param name="CertType">0 签名1</param>
        /// <param name="szSignCert">签名证书</param>
        /// <param name="szEncCert">加密证书</param>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                //获取证书集
                object objcerts = type_CertStore.GetMethod("listAllCerts").Invoke(null,null);
                // Returns 1 only when FilterCert finds exactly one issuer whose certificate set
                // qualifies. Its choice is stored in signcertobj/encrycertobj for later getters.
                return FilterCert(objcerts) ? 1 : 0;
            }
            catch (Exception ex)
            {
                ShowLog("SHBHCA证书初始化异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 过滤证书，只能有一本证书
        /// </summary>
        /// <returns></returns>
        private bool FilterCert(object objcerts)
        {
            // Checks each configured issuer against the full store. An issuer qualifies when it
            // owns exactly one certificate, or exactly two when it sits at index 5 or 6. For
            // example, with the default seven-entry list, a store holding one certificate from
            // issuer 0 and two from issuer 3 gives j = 1 (issuer 3 fails with two certificates)
            // and selects issuer 0.
            string strCQSCerDN = GetIssuer();
            string[] Issuer = strCQSCerDN.Split(';');
            int j = 0;
            object certset = null;
            MethodInfo method = null;
            int certcount = 0;
            for (int i = 0; i < Issuer.Length; i++)
            {
                method = type_CertSet.GetMethod("byIssuer");
                object temp = method.Invoke(objcerts, new object[] { Issuer[i] });
                // Convert.ToInt16 takes the library's size value; the count decides whether this
                // issuer qualifies.
                certcount = Convert.ToInt16(type_CertSet.GetMethod("size").Invoke(temp, null)); 
                // When several issuers qualify, certset keeps the last one, but j above 1 makes
                // the method return false anyway.
                if (certcount == 1 || (certcount == 2 && i == 5)||(certcount == 2 && i == 6))
                {
                    j++;
                    certset = temp;
                }  
            }
            // Selection goes ahead only when exactly one issuer qualified. Zero matches or more
            // than one both end up returning false.
            if (j == 1)
            {
                certcount = Convert.ToInt16(type_CertSet.GetMethod("size").Invoke(certset, null));
                // With two certificates, each is sorted by its key-usage bits, read by converting
                // the certificate to base64 and parsing it with CertInfoByB64.
                if (certcount == 2)
                {
                    method = type_CertSet.GetMethod("get");
                    object cert1 = method.Invoke(certset, new object[] { 0 });
                    long temp_GetKeyUsage = 0;
                    string b64str = type_Certificate.GetMethod("toBase64").Invoke(cert1, null).ToString();
                    object certinfo=type_CertInfo.GetMethod("CertInfoByB64", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null).Invoke(null, new object[] { b64str });
                    temp_GetKeyUsage = Convert.ToInt64(type_CertInfo.GetMethod("getKeyUsage").Invoke(certinfo,null));
                    long temp_GetKeyUsage2 = 0;
                    object cert2 = method.Invoke(certset, new object[] { 1 });
                    string b64str2 = type_Certificate.GetMethod("toBase64").Invoke(cert2, null).ToString();
                    object certinfo2 = type_CertInfo.GetMethod("CertInfoByB64", BindingFlags.Public | BindingFlags.Static, null, new Type[] { typeof(string) }, null).Invoke(null, new object[] { b64str2 });
                    temp_GetKeyUsage2 = Convert.ToInt64(type_CertInfo.GetMethod("getKeyUsage").Invoke(certinfo2, null));
                    // Bit 128 marks the signing certificate and bit 32 the encryption one, as the
                    // branches label them. Bit 128 is tested first, so a certificate with both
                    // bits counts as signing. cert2 is checked after cert1, so if both carry bit
                    // 128, cert2 becomes signcertobj. If a certificate has neither bit, neither
                    // field changes.
                    if ((temp_GetKeyUsage & 128) == 128)
                    {
                        Console.WriteLine("签名证书");
                        signcertobj = cert1;
                    }
                    else if ((temp_GetKeyUsage & 32) == 32)
                    {
                        Console.WriteLine("加密证书");
                        encrycertobj = cert1;
                    }
                    if ((temp_GetKeyUsage2 & 128) == 128)
                    {
                        Console.WriteLine("签名证书");
                        signcertobj = cert2;
                    }
                    else if ((temp_GetKeyUsage2 & 32) == 32)
                    {
                        Console.WriteLine("加密证书");
                        encrycertobj = cert2;
                    }
                }
                else
                {
                    // With a single certificate it is taken as the signing certificate, and
                    // encrycertobj is left as it was.
                    method = type_CertSet.GetMethod("get");
                    signcertobj = method.Invoke(certset, new object[] { 0 });
                }
                
                return true;
            }
            else
            {
                // Neither field is reset on this path, so getters keep returning the certificate
                // chosen by an earlier successful filter.
                return false;
            }

        }

        /// <summary>
        /// Lists and filters like CertInit, but it does not pass on FilterCert's result. It returns
        /// true whenever nothing throws and false only on an exception.
        /// </summary>
        private bool InitCert()
        {
            try
            {
                //获取证书集
                object objcerts = type_CertStore.GetMethod("listAllCerts").Invoke(null,null);
                FilterCert(objcerts);
                return true;
            }
            catch
            {
                return false;
            }

        }

        /// <summary>
        /// CA驱动关闭 
        /// </summary>
        public override void CAClose()
        {

        }

        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {
            try
            {
                // Reads the serial number from the signing certificate chosen by the last filter;
                // if none was ever chosen, the invoke fails and "" is returned.
                return type_Certificate.GetMethod("serialNumber").Invoke(signcertobj,null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SHBHCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书单位
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                object temp = type_Certificate.GetMethod("subject").Invoke(signcertobj,null);

                // Matches the first "CN=value" that is followed by ", " or by the end of the
                // subject. The greedy [^=]+ backtracks to the ", " before the next attribute.
                System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"(CN)=([^=]+)(?=, |$)");

                System.Text.RegularExpressions.Match m = r.Match(temp.ToString());

                // Drops the three characters "CN=" and strips double quotes. For a subject such as
                // CN="Acme Ltd", O=X this gives Acme Ltd. With no CN, the match is empty and
                // Substring(3, -3) throws, so the catch returns "".
                return m.ToString().Substring(3, m.ToString().Length - 3).Replace("\"","");
            }
            catch (Exception ex)
            {
                ShowLog("SHBHCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                // The library's notAfter text has its timezone suffix swapped for a space so
                // DateTime.Parse can read it. The fields are then joined without zero padding, so
                // hour 9, minute 5, second 0 come out as "9:5:0".
                DateTime dt = DateTime.Parse(type_Certificate.GetMethod("notAfter").Invoke(signcertobj,null).ToString().Replace((" GMT+0800 (中国标准时间)"), " "));
                string strValidDate;
                strValidDate = dt.Year.ToString() + "/" + dt.Month.ToString() + "/" + dt.Day.ToString() + " "
                              + dt.Hour.ToString() + ":" + dt.Minute.ToString() + ":" + dt.Second.ToString();
                return strValidDate;
            }
            catch (Exception ex)
            {
                ShowLog("SHBHCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Always returns the issuer DN of the signing certificate, whatever WhichDN says.
                return type_Certificate.GetMethod("issuer").Invoke(signcertobj,null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SHBHCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 获取签名证书公钥
        /// </summary>
        /// <returns>base64证书公钥</returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the library's base64 form of the signing certificate; GetCertEncrypt
                // returns the same value when no encryption certificate was found.
                return type_Certificate.GetMethod("toBase64").Invoke(signcertobj,null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SHBHCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 签名数据
        /// </summary>
        /// <param name="strData">签名原文base64</param>
        /// <param name="nDigest">摘要算法</param>
        /// <returns>签名值或签名错误</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                //获取证书集
                object objcerts = type_CertStore.GetMethod("listAllCerts").Invoke(null,null);
                FilterCert(objcerts);
                // strData is encoded as UTF-8 text as it stands; it is not base64-decoded first,
                // so the raw signature covers the characters of the string.
                byte[] bt = System.Text.Encoding.UTF8.GetBytes(strData);
                
                // The store is re-listed and filtered just above, so the signature uses the key's
                // current signing certificate. signRaw returns bytes, which are sent back as
                // base64.
                string strDs = System.Convert.ToBase64String((byte[])type_Certificate.GetMethod("signRaw", new Type[] { typeof(byte[]) }).Invoke(signcertobj, new object[] { bt }));
                return strDs;
            }
            catch (Exception ex)
            {
                ShowLog("SHBHCA签名异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace+"签名原文："+strData);
                return "";
            }
        }

        /// <summary>
        /// 验证签名数据
        /// </summary>
        /// <param name="strOrgData">原文base64</param>
        /// <param name="strCer">签名证书公钥base64</param>
        /// <param name="StrDs">签名值base64</param>
        /// <param name="nDigest">摘要算法</param>
        /// <param name="strAddress">验签地址</param>
        /// <param name="intPort">验签端口</param>
        /// <param name="intSerVerify">是否本地验签</param>
        /// <returns>1:true 0: false</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // CAInit runs on every verification, so the types are reloaded and the
                // configuration reapplied even if CAInit was called before; its own failures are
                // swallowed and only logged.
                CAInit(0);
                //获取证书集
                object objcerts = type_CertStore.GetMethod("listAllCerts").Invoke(null,null);
                FilterCert(objcerts);
                // An empty signature returns "0" before any library call is made.
                if (string.IsNullOrEmpty(StrDs))
                {
                    return "0";
                }
                // With no certificate supplied, verification uses the signing certificate just
                // picked from the key; otherwise a Certificate is built from the base64 text in
                // strCer.
                object vercert = string.IsNullOrEmpty(strCer) ? signcertobj : System.Activator.CreateInstance(type_Certificate, new object[] { strCer });
                string b64str = type_Certificate.GetMethod("toBase64").Invoke(vercert,null).ToString();
                string publicKeyAlg = type_Certificate.GetMethod("publicKeyAlg").Invoke(vercert,null).ToString();
                // The algorithm code passed to verify depends on publicKeyAlg: exactly "RSA" gives
                // 49, and an empty or any other value gives 33. The match is case-sensitive, so
                // "rsa" also gives 33.
                int temp = 33;
                if (string.IsNullOrEmpty(publicKeyAlg))
                {
                    temp = 33;
                }
                else if (publicKeyAlg.Equals("RSA"))
                {
                    temp = 49;
                }
                else
                {
                    temp = 33;
                }
                // Looks up the static ComBrg.verify overload by its exact nine parameter types.
                // The arguments below must stay in that order and keep those types.
                MethodInfo method = ass.GetType("topesa.topesa.ComBrg").GetMethod("verify", new Type[] { typeof(string), typeof(bool), typeof(bool), typeof(int), typeof(int), typeof(int), typeof(string),typeof(int), typeof(string) });
                // The original text is UTF-8 encoded and then base64-encoded before it is handed
                // over, unlike SignData, which signs the UTF-8 bytes directly.
                string base64 = Convert.ToBase64String(Encoding.UTF8.GetBytes(strOrgData));
                object[] parameters = new object[] { b64str, false, false, temp, 34, 131073, StrDs, 131073, base64 };
                // verify returns JSON text. A parse error here is not a TargetInvocationException,
                // so it is not caught below and reaches the caller.
                Newtonsoft.Json.Linq.JObject map = Newtonsoft.Json.Linq.JObject.Parse(method.Invoke(null, parameters).ToString());
                
                // "1" only when verifyResult exists and is true; a missing key or false gives "0".
                if ((object)map["verifyResult"] != null && (bool)map["verifyResult"])
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Only TargetInvocationException, the wrapper reflection puts around exceptions
                // thrown by an invoked method, leads to this second attempt. Other exception types
                // leave DataVerify uncaught.
                ShowLog("SHBHCA验签异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace+"验签原文："+strOrgData+ "验签签名证书公钥："+ strCer + "验签签名值："+ StrDs);
                try
                {
                    if (string.IsNullOrEmpty(StrDs))
                    {
                        return "0";
                    }
                    // The fallback treats the signature as a PKCS#7 object and counts any non-null
                    // result from its parameterless verify as success. strOrgData and strCer are
                    // not used in this path.
                    byte[] bytes= Convert.FromBase64String(StrDs);
                    object pk7 = System.Activator.CreateInstance(type_Pkcs7, new object[] { bytes });
                    object cer2= type_Pkcs7.GetMethod("verify", new Type[] {}).Invoke(pk7, null);
                    
                    if (cer2 != null)
                    {
                        return "1";
                    }
                    else
                    {
                        return "0";
                    }
                }
                catch (Exception ex2)
                {
                    // A failure in the fallback, including base64 that cannot be decoded, is
                    // logged and reported as "0".
                    ShowLog("SHBHCA验签异常2：" + ex2.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex2.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                    return "0";
                }
            }
        }
        /// <summary>
        /// 服务器验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // The value "0" is returned straight from the try block, with no call made.
            string rtn = "0";
            try
            {
                return rtn;
            }
            catch (Exception e)
            {

               WriteLog( LogLevel.Error,"SHBHCA服务器验签异常：" + e.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + e.StackTrace);
                rtn = "1";
            }

            return rtn;
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // The encryption certificate is preferred. In single-certificate mode, or when no
                // certificate had bit 32, the signing certificate's base64 is returned.
                if (encrycertobj != null)
                {
                    return type_Certificate.GetMethod("toBase64").Invoke(encrycertobj, null).ToString();
                }
                else
                {
                    return type_Certificate.GetMethod("toBase64").Invoke(signcertobj, null).ToString();
                }
            }
            catch (Exception ex)
            {
                ShowLog("SHBHCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Builds a Certificate from base64 text and encrypts the UTF-8 bytes of plainStr with
        /// encryptRaw, returning the result as base64. Every exception is swallowed into "", so
        /// callers see failure only as an empty string.
        /// </summary>
        private string encString(string b64Cert, string plainStr)
        {
            try
            {
                object cert = System.Activator.CreateInstance(type_Certificate, new object[] { b64Cert });
                byte[] bytes = Encoding.UTF8.GetBytes(plainStr);

                string B64str = Convert.ToBase64String((byte[])type_Certificate.GetMethod("encryptRaw", new Type[] { typeof(byte[]) }).Invoke(cert, new object[] { bytes }));
                
                return B64str;
            }
            catch (Exception)
            {
                return "";
            }
        }

        /// <summary>
        /// 加密SK
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strHexData;
            // A path to an existing file selects file-based encryption. File.Exists returns false
            // for null, empty or missing paths, so those cases use the certificate on the key.
            if (File.Exists(strCertPath))
            {//使用软证书加密
                ShowLog("SHBHCA使用软证书加密");
                // Removes the PEM header and footer and every CR and LF, leaving bare base64 for
                // the Certificate constructor. A DER binary file would not survive ReadAllText.
                string b64Cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                b64Cert = b64Cert.Replace("\r", "");
                b64Cert = b64Cert.Replace("\n", "");
                try
                {
                    strHexData = encString(b64Cert, strData);
                }
                catch (Exception ex)
                {
                    ShowLog("SHBHCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                    strHexData = "";
                }
            }
            else
            {//使用CA锁加密
                ShowLog("SHBHCA使用CA锁加密");
                try
                {
                    // Does not refresh the store; it uses whichever certificates the last
                    // FilterCert call left in the fields.
                    string EncryptCert = GetCertEncrypt();
                    strHexData = encString(EncryptCert, strData);
                }
                catch (Exception ex)
                {
                    ShowLog("SHBHCA读Key加密异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                    strHexData = "";
                }
            }
            return strHexData;
        }
        
        /// <summary>
        /// 解密SK
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            string OriginData;
            
            try
            {
                //获取证书集
                object objcerts = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);
                // Re-filters so decryption uses the key's current certificates; FilterCert's
                // return value is not checked.
                FilterCert(objcerts);
                // strData must be base64. A FormatException here also fails the same decode in the
                // fallback, so the end result is "".
                byte[] bt = Convert.FromBase64String(strData);
                MethodInfo method = type_Certificate.GetMethod("decryptRaw", new Type[] { typeof(byte[]) });

                // The encryption certificate is tried first, then the signing one. The base64
                // round-trip leaves the decrypted bytes unchanged before UTF-8 decoding.
                if (encrycertobj != null)
                {
                    byte[] tempbyte = Convert.FromBase64String(Convert.ToBase64String((byte[])method.Invoke(encrycertobj, new object[] { bt })));
                    OriginData = System.Text.Encoding.UTF8.GetString(tempbyte);
                }
                else {
                    byte[] tempbyte = Convert.FromBase64String(Convert.ToBase64String((byte[])method.Invoke(signcertobj, new object[] { bt })));
                    OriginData = System.Text.Encoding.UTF8.GetString(tempbyte);
                }
            }
            catch (Exception ex)
            {
                // Any failure above, including a failed raw decryption, falls through to treating
                // the input as a PKCS#7 envelope and decrypting that.
                ShowLog("SHBHCA数据解密异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);

                try
                {
                    byte[] bytes = Convert.FromBase64String(strData);
                    object pk7 = System.Activator.CreateInstance(type_Pkcs7, new object[] { bytes });
                    byte[] enbytes = (byte[])type_Pkcs7.GetMethod("decrypt", new Type[] { }).Invoke(pk7, null);
                    OriginData = Encoding.UTF8.GetString(enbytes);
                }
                catch (Exception ex2)
                {
                    
                    ShowLog("SHBHCA数据解密异常：" + ex2.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex2.StackTrace);

                    OriginData = "";
                }
            }

            return OriginData;
        }


        /// <summary>
        /// 返回EpClient.JS文件内容
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Builds the browser-side script as text. The issuer list and license key are written
            // into JavaScript string literals, so their values end up inside the page.
            StringBuilder sb = new StringBuilder();
            string strCQSCerDN = System.Configuration.ConfigurationManager.AppSettings["ZALTERIACerDN"];
            if (string.IsNullOrEmpty(strCQSCerDN))
            {
                strCQSCerDN = GetIssuer();
            }
            // Read from the ZALTERIALicenseKey setting, with the built-in value used when the
            // setting is empty. The generated QianZhangInfo passes it to the EpAx object's
            // ReadImgData.
            string strLicenseKey = System.Configuration.ConfigurationManager.AppSettings["ZALTERIALicenseKey"];
            if (string.IsNullOrEmpty(strLicenseKey))
            {
                strLicenseKey = "|ZXBvaW50LWxpY2Vuc2UDMzY1eyJzcGxpdE1hcmsiOiJDRkE9IiwiYXBwbHlUaW1lIjoxNjI5NzE5NDY4MDY1LCJwdWJsaWNLZXlzIjoiTUlHZk1BMEdDU3FHU0liM0RRRUJBUVVBQTRHTkFEQ0JpUUtCZ1FDd2I4bkxpQ0xoQzZGZXZMa2tEUTFFdmNCQVdjOG5oYzZrTDArdDBpNDhSa2RSek5PTmQyZG9RVkhJQXd2MXQ3SXM2MXJ6VG5vaE50a0tBSENxK0xKSWdoclBFdE5yTE9BTFl3eGlaV2xrYzFwWU1ndUtYT2tpQnNWL3hVM1F2K3d2RTN6YnZvd2NKakNEUHJLTm9pNG5MTzQ4VjQ1ekx1YmVLV0pjRk5ERXpRSURBUUFCIiwiZXhwaXJlVGltZSI6MzMxODY2MjgyNjc5OTUsIm1kNSI6ImQxYjM5Y2MzZDUxOTA5Mzg5OWZlMzIyN2I3YjRhNWQzIiwic291cmNlRGF0YSI6bnVsbH0NMTYyOTcxOTQ2ODA2NQ4zMzE4NjYyODI2Nzk5NQMxNjIwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBALBvycuIIuELoV68uSQNDUS9wEBZzyeFzqQvT63SLjxGR1HM0413Z2hBUcgDC/W3sizrWvNOeiE22QoAcKr4skiCGs8S02ss4AtjDGJlaWRzWlgyC4pc6SIGxX/FTdC/7C8TfNu+jBwmMIM+so2iLics7jxXjnMu5t4pYlwU0MTNAgMBAAGAHUxD1TZ/INm9yAK8V/XjKDDajKFu2mdCTPIcGj+yhgYj0QiT21haiJ6IF/8LbZhekJR0w0S9GQV6tfybaMRUfnVfIe8+jeKxCtxWgvn1U+BKzMqbEqSknyuuXjSL3n3zPcarWK3LUPWKuxRiG16LiBiHV87B1kmx7jb1XJ4dpUmAqksufwlAKKP4H7A6KuVRr5xTOs8OAk6KZzzu/kFSBqg7wPxmbtlUuLWEHzrjnX8GUPSTPLKdWliGBw4CSiivUVWxut+ed3Rn4nFtxH5NvUZdtsUU9PsbDmBqiUgFNmmZfX9mH2JSYvhBxRUHKrBP3cUjGLIqqbWmoTrPNXHOsmiAUK9/StxlKWdLlv0xSn61gzk6vVskoycsxjJuRj9urorXx7Ce01BCkQfvrJFRxTnRd0UMO6h9ouAJhcKUq6Fm+6e/isqUdtNtnb1ndaCTNWW+1g3USGprRRjQgreQsOwkkqp9ovxP3FPsh2aHid8bMRaMtuyxC1+0siwjFd8FbzeAORaYKb64vxz3xqEmKAMgNwjnT014TBljO+8Ed1kEYtOykiHdhIApgeEkuln3rpbuAqUW6Hkw3VpdA6JHVV3HyEg3YCDluXQUnvVD9BBfAFbVIUGkv5JJmqLPnUTcyKDblMTTbE/alAyPWUFI8+95NDcavIz5U51kdue5z88ojEqAMbUTWk3RV1o8z6GkSaicsYS7fF9FNhTubNCN/+F4by8qoQojcO6bhvcNX+8Fw7ke7yhPAzxFdqrNdGusTaRZ9KJKRqFJuvFwWq8VIQNNVCvBnqetGX/WJ0HxxLfmAF2eoc4NlkqelunNqajRc6cgtNBsWY7uM4fA/vEMWhUnPFmAioRAxYlQLCuLnmRQ222/S34+Jx88EPa4rMYy1PAAUUqETToTGZ8VAadpde2ykQ/S07EVrOfZX5e8zj9ozaOOuT/G1wZT7K1prZepegV6COGldN6WrDZoVrakzXbVLpCm10etgsNcBSd+I5e5kjF3qtI2b4uOw644DVkMGjyu3beAJk0a+yJKro9oev05exKs+Qas8m9TCTTjKsZld87uk2eGYPlLALsvm6yUKaZktfxm4thutrz/nrRVSQPILvTmITw5Gw6dsGFI5xVnQWJ11avUOOC8yESFvKDUBX1fsFYHqOYTUL4uF4s7komgXIXGdrGSgsUyuChcqsEmXIvp5JGAPSknAXgZ7OBTUJON+xUREqpqHFyiyTG35Dyj9BhhfbkAP79cbtD4VeQ5cCDY2XiNz9NHaVuvOTPxH5lZQPNufYYhOSCSQ5prNODNg82pkK6/zsgjMqKuRAYZJIjmnjPToz2I7PgnhFrGtAsy0DNRKVkP37yxAfY14KOqy2l7rRqAoKFSQtneuSVA2gfeMNXadf6oHQamaKbxWP4GCGwj72lx5MbFhRMmLuiYk6DoitgOXBxZVLJ9/+vQY4cx8zJFwzyt3qa7tK3y0StRGmFzCvcAAEprflbZieijKVc2O0diy0QJflwVSZvAVTxw6jPx5kzEZiUO1wTxO6VpiJ88gGOAJxyp34ohKS49fbmMcoQk+C1Ci9IWeSq3ChIQZRAqyrQB3EV6LZP/SZkr3aAzCk4LG9iTCKPLisLsbFC5xGpLtjZN9awXkB4X6hnCZpyWHOX1OE0Fy8cvphy/8olPHiDDOEqxK2bxoyjfbFqH3/fhUdL2J+bJEpGstccDX6g32laAkj0P4oYQS1ENleoUkxL4QRRjTkwbwKMHNDaSaldYXshFRYnf8UvfLs2AtlZ3HV9zcQHR9R0PZYrBOq7wlOM313y38pnJ04Df6p4eCljMPb3lnYJ+mKZpTBGSEn5z7/BWqq+75vX1rFNi0mSvzrWsfBOZ+0zdA7zys/h2TDVEhqIA";
            }

            //全局变量
            sb.AppendLine("var UnitSN ='';var BfDN='';var CertData ='';var cert=null;var encert=null;var P7 = null;var enccerts=null;var certs=null;var enccert=null;var EncCer=null;");
            
            // The generated functions share page-level variables: cert holds the signing
            // certificate and encert the encryption certificate, both set by filterCert, and the
            // other methods read them. InitClientCert clears cert and then calls ready, which runs
            // TopESAConfig and InitCer.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { cert=null;enccert=null;if(ready()){return true;}else{return false;}}");
            
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{if(cert!=null){UnitSN = cert.serialNumber();}$$('[PID]SN').value=UnitSN;return UnitSN;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            // Unlike GetCertUnitName, this loops over every regex match and keeps the last one
            // that starts with "CN=", then strips quotes.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{var rtn;if(cert!=null){UnitCN = cert.subject().match(/(CN)=([^=]+)(?=, |$)/g);for (var i = 0; i < UnitCN.length; i++) {if (UnitCN[i].indexOf(\"CN=\") === 0)rtn = UnitCN[i].substr(3, UnitCN[i].length);}rtn = rtn.replace(/\"/g,\"\");$$('[PID]CN').value=rtn;return rtn;}}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");


            // InitCer lists all store certificates and lets filterCert fill cert/encert.
            // Exceptions are swallowed, so the function returns undefined on failure.
            sb.AppendLine("function InitCer(){ try{ certs = CertStore.listAllCerts(); var rtn = filterCert(certs);return rtn;}catch(ex){}}");
            //获取签名证书 base64
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ if(cert==null) InitCer();var rtn = cert.toBase64();$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            //获取加密证书 base64
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ if(cert==null)InitCer(); var rtn = cert.toBase64(); if(encert!=null){rtn = encert.toBase64();}  $$('[PID]EPublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            
            //获取KEY的唯一标识
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{  var rtn = $$('DeviceAx').Alvorio_GetDevSN(0);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            
            //获取使用者密钥标识符
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            //获取签章图片
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var licensekey = '" + strLicenseKey + "';if(licensekey!='null' && licensekey!='') var rtn = $$('EpAx').ReadImgData(0,licensekey); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

            //证书有效期
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{if(cert!=null){CertData = cert.notAfter();CertData=GMTToStr(CertData);}$$('[PID]YXQ').value=CertData;return CertData;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            //数字签名
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var signedData = cert.signMessageRaw(OrgData);$$('[PID]DS').value=signedData;return signedData;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            //数字验证
            sb.AppendLine("EpCaObj.prototype.VerifyData =  function (OrgData, SingCerInfo, SinInfo) {try {return cert.verifyRaw(SinInfo, OrgData);} catch (ex) { try {var p7 = new Pkcs7(SinInfo);var signer = p7.verify();if (signer != null) { return true;}return false;}catch (ex2) {ThrowEx('数据验签出现异常!'); }}}");
            
            //数字加密
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ ready(); var rtn = cert.encryptMessageRaw(OrgData);if(encert!=null){rtn = encert.encryptMessageRaw(OrgData);}  return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            
            //数字解密
            sb.AppendLine("EpCaObj.prototype.Decrypt =  function (JiaMiData) {try {ready(); var P7 = new Pkcs7(JiaMiData);var rtn = P7.decryptMessage(); return rtn;} catch (ex) {try {var rtn=''; if(encert!=null){ rtn = encert.decryptMessageRaw(JiaMiData);}else{var rtn = cert.decryptMessageRaw(JiaMiData);}  return rtn;} catch (ex) {ThrowEx('解密过程出现异常，可能的原因：' + ex.description);}}}");
            
            //颁发者(用于显示证书信息使用)
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () {if(cert!=null){BfDN =cert.issuer();}return BfDN;}");

            //准备就绪
            sb.AppendLine("function ready(){try{TopESAConfig();if(InitCer())return true;return fasle;}catch(e){return false;}}");

            //格林威治时间转换
            sb.AppendLine("function GMTToStr(DateTime) {var date = new Date(DateTime);Str = date.getFullYear() + '-' +(date.getMonth() + 1) + '-' +date.getDate() + ' ' +date.getHours() + ':' +date.getMinutes() + ':' +date.getSeconds();return Str;}");

            //检查pin码
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            //过滤证书
            sb.AppendLine("function filterCert(certs) {try {var rtn;var r = certs;var temp;var issuer = new Array();var strCQSCerDN = '" + strCQSCerDN + "';issuer = strCQSCerDN.split(';');var j = 0;var certcount = 0;for (var i = 0; i < issuer.length; i++) {r = certs.byIssuer(issuer[i]);certcount = r.size();if (r.size() == 1 || (r.size() == 2 && i == 5)|| (r.size() == 2 && i == 6)) {j++; temp = r;}}if (j > 1) {ThrowEx('发现多本证书，请清理证书后重试！');rtn = false;}else if (j == 1) {if (temp.size() == 2) {var cert1 = temp.get(0);if ((cert1.getkeyusage() & 128) === 128) {cert = cert1;} else if ((cert1.getkeyusage() & 32) === 32) {encert = cert1;}var cert2 = temp.get(1);if ((cert2.getkeyusage() & 128) === 128) {cert = cert2;} else if ((cert2.getkeyusage() & 32) === 32) {encert = cert2; }rtn = true;}else {rtn = true;cert = temp.get(0);}}else {rtn = false;}return rtn;} catch (e) {ThrowEx('设置过滤项出现异常，原因为：' + e.description);}}");
            // The filterCert script appended above mirrors FilterCert: issuers at index 5 or 6 may
            // hold two certificates, key-usage bits 128/32 pick cert/encert, and a single
            // certificate becomes cert. When more than one issuer qualifies, however, it raises an
            // error through ThrowEx instead of quietly returning false.
            return sb;
        }
        /// <summary>
        /// 返回EpClient.JSP文件内容
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits two zero-size ActiveX object tags. The generated script reaches them by id:
            // DeviceAx for DeviceNum and EpAx for QianZhangInfo.
            StringBuilder sb = new StringBuilder();
            //EpToken加密锁控件
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpAx' ></object>");
            return sb;
        }
        /// <summary>
        /// 返回反向连接JS方法
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sb = new StringBuilder();
            // Ensures a trailing slash before the relative script path. An ApplicationPath of "/"
            // is kept, and "/app" becomes "/app/", giving "/app/JavaScript/topEsa-ZALTERIA.js".
            // HttpContext.Current must be non-null, so this only works inside a web request.
            string path = System.Web.HttpContext.Current.Request.ApplicationPath.Equals("/") ? System.Web.HttpContext.Current.Request.ApplicationPath : System.Web.HttpContext.Current.Request.ApplicationPath+"/";
            sb.AppendLine("<script type=\"text/javascript\" src=\"" + path + "JavaScript/topEsa-ZALTERIA.js\"></script>");
            return sb;
        }

        /// <summary>
        /// 获得CLSID
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            // No control identifier is given for this driver; the object tags come from
            // EpClientObj instead.
            return "";
        }
        /// <summary>
        /// 获得证书类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed certificate-type code for this driver.
            return "1";
        }

        /// <summary>
        /// 校验PIN码
        /// </summary>
        /// <param name="strPwd">Pin码</param>
        /// <returns>true：一致</returns>
        public override int CheckUserPin(string strPwd)
        {
            // Any PIN is accepted; the string is not checked.
            return 1;
        }
        /// <summary>
        /// 获得证书类型 单证书1  双证书2
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Always reports single-certificate mode, even when FilterCert found a
            // signing/encryption pair.
            return 1;
        }


        /// <summary>
        ///为获得反向连接的签名信息是否有证书 "0":没有证书,"1":有证书,"2":未知
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            // Always reports that a certificate is present, without checking the store.
            return "1";
        }

        /// <summary>
        ///获取硬件介质号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                // Reloads the library types like CAInit but skips the config call. This lets the
                // method run without an earlier CAInit.
                ass = Assembly.Load("topesa-CSharp");
                type_TCA = ass.GetType("topesa.topesa.TCA");
                type_CertStore = ass.GetType("topesa.topesa.CertStore");
                type_CertSet = ass.GetType("topesa.topesa.CertSet");
                type_Certificate = ass.GetType("topesa.topesa.Certificate");
                type_Pkcs7 = ass.GetType("topesa.topesa.Pkcs7");
                type_CertInfo = ass.GetType("topesa.topesa.CertInfo");
                object objcerts = type_CertStore.GetMethod("listAllCerts").Invoke(null, null);
                FilterCert(objcerts);
                // The device number is the signing certificate's serial number, the same value
                // GetCertSN returns after the same filter.
                return type_Certificate.GetMethod("serialNumber").Invoke(signcertobj,null).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("SHBHCA驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "SHBHCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }
        /// <summary>
        /// 如果是数字签名的情况下，一定要去掉换行符和空格。公钥和签名值都和base64互相转换。
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {

            //数据原文：包含验证数字签名的原数据的Base64串。
            //数据公钥：签名证书的Base64串。
            //数据签名值：经过证书签名后的Base64串。

            Dictionary<string,string> dic=new Dictionary<string,string>();
            // Fixed sample values keyed by the labels the caller expects: original data, signing
            // certificate and signature value, all base64 as the summary requires.
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIDbzCCAlegAwIBAgIUfcBQ9eFFtuIsrtJapn86rbqXK60wDQYJKoZIhvcNAQELBQAwWTEgMB4GA1UEAwwX5a6d5Y2O5oub5oqV5qCH55So5oi3Q0ExGDAWBgNVBAsMD+a1i+ivlemDqOivleeUqDEbMBkGA1UECgwS5aSp6K+a5a6J5L+h6K+V55SoMB4XDTE5MTAyOTAyMDU0M1oXDTI0MTAyNzAyMDU0M1owLjEPMA0GA1UEAwwG5byg5LqUMRswGQYDVQQEDBIyMjAxMDUxOTY4MDcyMzg2MjIwggEiMA0GCSqGSIb3DQEBAQUAA4IBDwAwggEKAoIBAQCqNBlCyPY6kI5fBbEQ75HTBXJLz3YTZEqmY5B46VeiRxKmvFpcL1XF+jVgA63qFDtAID1vtfI/skP3JmIQ1RHHLPFJ6TbfVPcEhcXB2lYlJ6I6vOE08it8NGiMe0kyojwIYBAlpUzsD/y5OuIJmE0q7JO/Qsv39jJ1WQUSDYNH3ZDe8rNwLkojNO67a/Z422wGEGCqMJj0Bf2sdqnbNnldupvrOaokR8qMw82dosZ9mp8qAd8Tp2D6Yt4KU45bJSGq7vUlIoGSTkz51T/q4SH981+I51dsFsbG/zVnvhEhQTwTETXRY8Nb4cLTtinOUa32TGllPaPsseJAE4E9GvUxAgMBAAGjWjBYMAkGA1UdEwQCMAAwCwYDVR0PBAQDAgbAMB8GA1UdIwQYMBaAFKngQQJTW3+2OY51zJHlDl8o/V2RMB0GA1UdDgQWBBQBNT4Uc6MNBFguopcT3MncJ/NDUjANBgkqhkiG9w0BAQsFAAOCAQEAGjcMZbMKMAt/GPHfMlhJNqeR2BM5or5/PVSn/Pr9t1bAqfMMdXZRw38jWQ/Poceox0xdRRwj4z5uu9NiYeJWSp0OdiPaxFwQzHpkyHHmxiGIEwGEVerg2gUQbj1CAN9JmYWnYVFQ8lTfG1Wkl1ZLNL89iKgXmSV3Spk6bp+uf5kAs6gqBz16+Ecg8MFTQTAxkmiNgu+D7o4BVhCVErgql6sOPUkl3/3j79oKS9ek9jPTfS/uuUfHhJsDYJZ7TIAKCQ+pbSf6mL7lrRl4WWjv1BTWKs06uGtXYmnEuJL2/jT1RR0iiIpnnbkUU3dHNNmPA8owVKhuV4H2TQHa65BwUg==");
            dic.Add("数据签名值", "MIIFSwYJKoZIhvcNAQcCoIIFPDCCBTgCAQAxCzAJBgUrDgMCGgUAMBMGCSqGSIb3DQEHAaAGBARNUT09oIIDczCCA28wggJXoAMCAQICFH3AUPXhRbbiLK7SWqZ/Oq26lyutMA0GCSqGSIb3DQEBCwUAMFkxIDAeBgNVBAMMF+WuneWNjuaLm+aKleagh+eUqOaIt0NBMRgwFgYDVQQLDA/mtYvor5Xpg6jor5XnlKgxGzAZBgNVBAoMEuWkqeivmuWuieS/oeivleeUqDAeFw0xOTEwMjkwMjA1NDNaFw0yNDEwMjcwMjA1NDNaMC4xDzANBgNVBAMMBuW8oOS6lDEbMBkGA1UEBAwSMjIwMTA1MTk2ODA3MjM4NjIyMIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAqjQZQsj2OpCOXwWxEO+R0wVyS892E2RKpmOQeOlXokcSprxaXC9Vxfo1YAOt6hQ7QCA9b7XyP7JD9yZiENURxyzxSek231T3BIXFwdpWJSeiOrzhNPIrfDRojHtJMqI8CGAQJaVM7A/8uTriCZhNKuyTv0LL9/YydVkFEg2DR92Q3vKzcC5KIzTuu2v2eNtsBhBgqjCY9AX9rHap2zZ5Xbqb6zmqJEfKjMPNnaLGfZqfKgHfE6dg+mLeClOOWyUhqu71JSKBkk5M+dU/6uEh/fNfiOdXbBbGxv81Z74RIUE8ExE10WPDW+HC07YpzlGt9kxpZT2j7LHiQBOBPRr1MQIDAQABo1owWDAJBgNVHRMEAjAAMAsGA1UdDwQEAwIGwDAfBgNVHSMEGDAWgBSp4EECU1t/tjmOdcyR5Q5fKP1dkTAdBgNVHQ4EFgQUATU+FHOjDQRYLqKXE9zJ3CfzQ1IwDQYJKoZIhvcNAQELBQADggEBABo3DGWzCjALfxjx3zJYSTankdgTOaK+fz1Up/z6/bdWwKnzDHV2UcN/I1kPz6HHqMdMXUUcI+M+brvTYmHiVkqdDnYj2sRcEMx6ZMhx5sYhiBMBhFXq4NoFEG49QgDfSZmFp2FRUPJU3xtVpJdWSzS/PYioF5kld0qZOm6frn+ZALOoKgc9evhHIPDBU0EwMZJojYLvg+6OAVYQlRK4KperDj1JJd/94+/aCkvXpPYz030v7rlHx4SbA2CWe0yACgkPqW0n+pi+5a0ZeFlo79QU1irNOrhrV2JpxLiS9v409UUdIoiKZ525FFN3RzTZjwPKMFSobleB9k0B2uuQcFIxggGYMIIBlAIBATBxMFkxIDAeBgNVBAMMF+WuneWNjuaLm+aKleagh+eUqOaIt0NBMRgwFgYDVQQLDA/mtYvor5Xpg6jor5XnlKgxGzAZBgNVBAoMEuWkqeivmuWuieS/oeivleeUqAIUfcBQ9eFFtuIsrtJapn86rbqXK60wCQYFKw4DAhoFADANBgkqhkiG9w0BAQEFAASCAQAyAqFIEixBLeth9o2PptpoO4EsQ1TzaTJ5z9+9lFbfSeWPVLtBCGe21eI1J9viwTJqdhgx2io1IvYnNe3zj8ntvn4yH0k54JnN7FWNA/izCMsYcJRgpTGe8p8yY5nD728T0e7IOJdXW1fzOVK53cr1wcWapoZZBqh9ZwgCvJi7gSjiKMae7k5Z9xIkDiVmZ+fACZvjXq4km9lyQaMq5bTIYt8C+h/7ICp83YtCTil80izzry60vyJnaxWi2kEKtIskiEu/k9e5t+W8bGmJUgOnSV8CI+JvagJtqsIIgG+5oXy2ThHTe9tu08Ts4+qFKuu3iH46vhG1pAMVxl6sbDHp");

            return dic;
        }
        #endregion

        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }
    }
}
