/*
 * Adapts a certificate-collection toolkit and a COM component to the NorvoBex.CommonCA contract.
 * CAInit creates the shared certificate collection. CertInit fills the cached signing and
 * encryption certificates from that collection, and the getters, signing and envelope methods read
 * those two fields. Each of these methods reloads its certificate when the field is null, so it
 * also works without a prior CertInit as long as certStore exists. Verification builds a
 * certificate from Base64 on every call, and the server variant falls back to the COM component
 * when the local check fails. Builder methods assemble client text from a string table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CertificateLib;

namespace CaProviders
{
    class CertGearCloudCa : NorvoBex.CommonCA
    {
        /// <summary>
        /// Signing certificate picked by LoadSignCert; CAInit and CAClose reset it to null, which
        /// makes the getters reload it lazily.
        /// </summary>
        private CertificateXClass signCert;
        /// <summary>
        /// Encryption certificate picked by LoadEncryptCert; it is used for GetCertEncrypt, EnvSeal
        /// in GetEncryptSK and EnvOpen in GetDecryptSK.
        /// </summary>
        private CertificateXClass encryptCert;
        /// <summary>
        /// Shared collection whose provider, filter and quiet settings are overwritten by each
        /// Load* call. It also serves as the factory for certificates parsed from Base64, so it
        /// must be non-null before LoadSignCert, LoadEncryptCert or GetEncryptSK run.
        /// </summary>
        private CertificateCollectionXClass certStore;
        /// <summary>
        /// Holds the COM object most recently created by VerifyOnSignServer; each call replaces it
        /// with a fresh instance.
        /// </summary>
        private object verifyServer;
        private string[] progIds;

        public CertGearCloudCa()
        {
            // GetProgID hands out this same array instance, so a caller that writes into it
            // changes what later calls return.
            progIds = new string[] { "", "" };
        }

        public override int CAType()
        {
            return 240;
        }

        /// <summary>
        /// Reads the issuer text from the AlvorioCaIssuer app setting and falls back to a fixed
        /// name when it is missing or empty; both Load* methods and EpClientJS use the result.
        /// </summary>
        public override string GetIssuer()
        {
            //签发者必须配置 否则容易乱
            string slIssuer = System.Configuration.ConfigurationManager.AppSettings["AlvorioCaIssuer"];
            if (string.IsNullOrEmpty(slIssuer))
            {
                slIssuer = "HUAYU RSA OU Test CA";
            }
            return slIssuer;
        }

        public override int CheckPinLevel()
        {
            //0:不在ca基类检测PIN码 1.在ca基类检测PIN码
            return 1;
        }

        /// <summary>
        /// The timeout argument is not used; the method only clears both cached certificates and
        /// creates a new collection, returning 1 on success and 0 if construction throws.
        /// </summary>
        public override int CAInit(int nCaTimeOut)
        {
            signCert = null;
            encryptCert = null;
            try
            {
                certStore = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception err)
            {
                ShowLog("[CAInit]:CAInit成功" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// Clearing certStore means any later call that needs the collection (Load*, GetEncryptSK)
        /// fails until CAInit runs again. DataVerify and DataVerifyOnServer recreate it themselves.
        /// </summary>
        public override void CAClose()
        {
            //关闭证书库
            certStore = null;
            signCert = null;
            encryptCert = null;
        }

        /// <summary>
        /// Selects the signing certificate in two rounds. It first loads with the crypto2 provider
        /// module and a filter on key usage plus issuer text. A Load result of 0 means nothing was
        /// picked, 1 takes entry 0, and any other value opens the selection dialog. If the first
        /// round yields nothing, or the pick's upper-cased issuer lacks the fixed marker, the
        /// collection is reloaded with the other module and the pick is replaced. Returns false
        /// only when that second load gives 0.
        /// </summary>
        public bool LoadSignCert()
        {
            certStore.CryptoInterface = 3;
            certStore.ProviderModuleName = "certgear.cs.EUCP.crypto2";
            certStore.Quiet = 1;
            certStore.CF_KeyUsage = 0x20;//0x20: 不可抵赖（0x20）
            certStore.CF_Issuer_Contains = this.GetIssuer();

            // The filter properties set above stay on the shared collection, so the reloads below
            // reuse the same key-usage and issuer filters and change only the provider module.
            int iRet = certStore.Load();
            if (iRet == 0)
            {
                certStore.ProviderModuleName = "certgear.cs.EUCP.crypto";
                iRet = certStore.Load();
                if (iRet == 0)
                {
                    return false;
                }
                else if (iRet == 1)
                {
                    signCert = (CertificateXClass)certStore.GetAt(0);
                }
                else
                {
                    signCert = (CertificateXClass)certStore.SelectCertificateDialog();
                }
                return true;
            }
            else if (iRet == 1)
            {
                signCert = (CertificateXClass)certStore.GetAt(0);
                // The issuer test is case-insensitive because both sides are compared after
                // ToUpper. A certificate that passes keeps the first-round pick, and the second
                // module is never tried.
                if (signCert.Issuer.ToUpper().Contains("HUAYU"))
                {
                    //优先华宇jit
                }
                else
                {
                    //暗渡陈仓
                    certStore.ProviderModuleName = "certgear.cs.EUCP.crypto";
                    iRet = certStore.Load();
                    if (iRet == 0)
                    {
                        // signCert still holds the first-round certificate at this point even
                        // though false is returned.
                        return false;
                    }
                    else if (iRet == 1)
                    {
                        signCert = (CertificateXClass)certStore.GetAt(0);
                    }
                    else
                    {
                        signCert = (CertificateXClass)certStore.SelectCertificateDialog();
                    }
                }
                return true;
            }
            else
            {
                // Reached for any Load result other than 0 or 1, so the user chooses through the
                // dialog before the issuer check.
                signCert = (CertificateXClass)certStore.SelectCertificateDialog();
                if (signCert.Issuer.ToUpper().Contains("HUAYU"))
                {
                    //优先华宇jit
                }
                else
                {
                    //暗渡陈仓
                    certStore.ProviderModuleName = "certgear.cs.EUCP.crypto";
                    iRet = certStore.Load();
                    if (iRet == 0)
                    {
                        return false;
                    }
                    else if (iRet == 1)
                    {
                        signCert = (CertificateXClass)certStore.GetAt(0);
                    }
                    else
                    {
                        signCert = (CertificateXClass)certStore.SelectCertificateDialog();
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Mirrors LoadSignCert step for step, with key-usage filter 0x10 instead of 0x20 and
        /// encryptCert as the target. Because every filter property is reassigned here, calling it
        /// after LoadSignCert does not inherit the signing filter.
        /// </summary>
        public bool LoadEncryptCert()
        {
            certStore.CryptoInterface = 3;
            certStore.ProviderModuleName = "certgear.cs.EUCP.crypto2";
            certStore.Quiet = 1;
            certStore.CF_KeyUsage = 0x10; //0x10: 密钥加密（0x10）
            certStore.CF_Issuer_Contains = this.GetIssuer();

            int iRet = certStore.Load();
            if (iRet == 0)
            {
                certStore.ProviderModuleName = "certgear.cs.EUCP.crypto";
                iRet = certStore.Load();
                if (iRet == 0)
                {
                    return false;
                }
                else if (iRet == 1)
                {
                    encryptCert = (CertificateXClass)certStore.GetAt(0);
                }
                else
                {
                    encryptCert = (CertificateXClass)certStore.SelectCertificateDialog();
                }
                return true;
            }
            else if (iRet == 1)
            {
                encryptCert = (CertificateXClass)certStore.GetAt(0);
                if (encryptCert.Issuer.ToUpper().Contains("HUAYU"))
                {
                    //优先华宇jit
                }
                else
                {
                    //暗渡陈仓
                    certStore.ProviderModuleName = "certgear.cs.EUCP.crypto";
                    iRet = certStore.Load();
                    if (iRet == 0)
                    {
                        return false;
                    }
                    else if (iRet == 1)
                    {
                        encryptCert = (CertificateXClass)certStore.GetAt(0);
                    }
                    else
                    {
                        encryptCert = (CertificateXClass)certStore.SelectCertificateDialog();
                    }
                }
                return true;
            }
            else
            {
                encryptCert = (CertificateXClass)certStore.SelectCertificateDialog();
                if (encryptCert.Issuer.ToUpper().Contains("HUAYU"))
                {
                    //优先华宇jit
                }
                else
                {
                    //暗渡陈仓
                    certStore.ProviderModuleName = "certgear.cs.EUCP.crypto";
                    iRet = certStore.Load();
                    if (iRet == 0)
                    {
                        return false;
                    }
                    else if (iRet == 1)
                    {
                        encryptCert = (CertificateXClass)certStore.GetAt(0);
                    }
                    else
                    {
                        encryptCert = (CertificateXClass)certStore.SelectCertificateDialog();
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// The timeout, PIN and host arguments are not used. The &amp;&amp; short-circuits, so the
        /// encryption certificate is not loaded when the signing load returns false. Both must
        /// succeed for 1. An exception, for example a null certStore when CAInit was skipped, is
        /// logged and yields 0.
        /// </summary>
        public override int CertInit(int nCertTimeOut, string csPin, string starHost)
        {
            try
            {
                //打开证书库
                if ((this.LoadSignCert() && this.LoadEncryptCert()))
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception err)
            {
                ShowLog("[CertInit]:证书初始化失败" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // The bool from LoadSignCert is ignored. If no certificate was picked, signCert
                // stays null, the member access below throws, and the catch returns "".
                if (signCert == null)
                {
                    //如果是空还要去获取证书库 比如验签
                    this.LoadSignCert();
                }
                return signCert.SerialNumber;

            }
            catch (Exception err)
            {
                ShowLog("[GetCertSN]:读取证书序列号报错" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Returns the signing certificate's friendly name cut before a parenthesised number. For
        /// "ABC(6)" the regex's first group captures "ABC", and that is returned. A name without a
        /// "(digits)" part is returned unchanged. A null name makes Matches throw, which ends in
        /// "".
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (signCert == null)
                {
                    //如果是空还要去获取证书库 比如验签
                    this.LoadSignCert();
                }

                //解决 (6)这样的问题，只取括号前的
                string name = signCert.FriendlyName;
                //判断是否包含括号 
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"([^\(]*)\((\d+)\)\s*", System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.Compiled);
                System.Text.RegularExpressions.MatchCollection matches = regex.Matches(name);
                if (matches.Count > 0)
                {
                    // Only the first match counts, and group 1 is the text before that match's
                    // opening parenthesis; text after the closing parenthesis is dropped.
                    name = matches[0].Groups[1].Value;
                }
                return name;

            }
            catch (Exception err)
            {
                ShowLog("[GetCertUnitName]:读取证书所属报错" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return "";
            }

        }

        public override string GetCertValidDate()
        {
            try
            {
                if (signCert == null)
                {
                    //如果是空还要去获取证书库 比如验签
                    this.LoadSignCert();
                }
                //20190507 读到 20181114115959.000000+480 这样不解析
                //直接读系统时间吧
                return signCert.NotAfterSystemTime;

            }
            catch (Exception err)
            {
                ShowLog("[GetCertValidDate]:读取证书有效期报错" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The csValue argument is not consulted; the issuer of the signing certificate is returned
        /// whatever field is asked for.
        /// </summary>
        public override string GetCertDN(string csValue)
        {
            //异常报错也需要给返回值
            try
            {
                if (signCert == null)
                {
                    //如果是空还要去获取证书库 比如验签
                    this.LoadSignCert();
                }
                return signCert.Issuer;
            }
            catch (Exception err)
            {
                ShowLog("[GetCertDN]:读取证书Ca报错" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return "";
            }
        }

        public override string GetCertSubject()
        {
            // There is no try/catch here, unlike the sibling getters, so a failed load surfaces as
            // an exception to the caller; with no certificate it returns "".
            if (signCert == null)
            {
                //如果是空还要去获取证书库 比如验签
                this.LoadSignCert();
            }
            // The value returned is the certificate's OrganizationCode property, not its full
            // subject string.
            return signCert == null ? "" : signCert.OrganizationCode;
        }

        public override string GetCertConext()
        {
            try
            {
                if (signCert == null)
                {
                    //如果是空还要去获取证书库 比如验签
                    this.LoadSignCert();
                }
                // Content of the signing certificate as exposed by the toolkit, loading the
                // certificate first if needed.
                return signCert.Content;
            }
            catch (Exception err)
            {
                ShowLog("[GetCertConext]:读取证书内容报错" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// The algorithm mode argument is not used. PKCS1String signs inData with the signing
        /// certificate's key, and any failure, including a missing certificate, gives "".
        /// </summary>
        public override string SignData(string inData, Int16 nSignAlgMode)
        {
            try
            {
                if (signCert == null)
                {
                    //如果是空还要去获取证书库 比如验签
                    this.LoadSignCert();
                }
                return signCert.PKCS1String(inData);
            }
            catch (Exception err)
            {
                ShowLog("[SignData]:签名失败" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// Only sBase64src, sBase64signdata (the signer's certificate) and sBase64cert (the signature)
        /// are passed to the check; the remaining parameters do not affect the result.
        /// </summary>
        public override string DataVerify(string sBase64src, string sBase64signdata, string sBase64cert, Int16 nAlgType, string sDevModelType, Int16 nSignType, Int16 nVerfyMethod)
        {
            // Needs no loaded certificate: the signer's certificate arrives as Base64 and is
            // parsed through the collection, which is created here if CAInit was never called. The
            // return convention is "0" for a valid signature and "1" for invalid or error, the
            // reverse of DataVerifyOnServer.
            try
            {
                if (certStore == null)
                {
                    certStore = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCert = (CertificateXClass)certStore.CreateCertificateBase64(sBase64signdata);
                if (verifyCert.PKCS1Verify(sBase64cert, sBase64src).ToString() == "1")
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception err)
            {
                ShowLog("[DataVerify]:本地验签失败" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return "1";
            }
        }

        /// <summary>
        /// Tries the local PKCS#1 check first and, only when it does not return 1, asks the COM
        /// verifier through VerifyOnSignServer. Returns "1" for valid and "0" otherwise. Here
        /// sBase64cert is the certificate and sBase64signdata the signature. Errors from either
        /// path, including COM creation, land in the catch, which logs at Error level and returns
        /// "0".
        /// </summary>
        public override string DataVerifyOnServer(string sBase64src, string sBase64cert, string sBase64signdata)
        {
            try
            {
                string rtnResult = "0";
                if (certStore == null)
                {
                    //这个地方是为了证书初始化先执行的 
                    certStore = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCert = (CertificateXClass)certStore.CreateCertificateBase64(sBase64cert);
                // The toolkit's result is compared as text, so only a result whose string form is
                // "1" counts as verified.
                if (verifyCert.PKCS1Verify(sBase64signdata, sBase64src).ToString() == "1")
                {
                    rtnResult = "1";
                }
                else
                {
                    rtnResult = VerifyOnSignServer(sBase64src, sBase64cert, sBase64signdata);
                }
                return rtnResult;
            }
            catch (Exception err)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "[DataVerifyOnServer]:本地验签失败" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return "0";
            }

        }

        /// <summary>
        /// Creates the COM component by CLSID on every call and late-binds IF_DataVerifyMsg with
        /// the three Base64 strings plus fixed short and string arguments. The component's "0" is
        /// translated to this class's "1" (valid), and any other result to "0". Exceptions are not
        /// caught here, so they propagate to the caller.
        /// </summary>
        public string VerifyOnSignServer(string sBase64src, string sBase64cert, string sBase64signdata)
        {
            Type objType = Type.GetTypeFromCLSID(new Guid("9E389E09-9E53-46E6-AF1A-5C40466EFC5C"));
            this.verifyServer = Activator.CreateInstance(objType);//灯塔dll
            object verifyResult = this.verifyServer.GetType().InvokeMember("IF_DataVerifyMsg", System.Reflection.BindingFlags.InvokeMethod, null, this.verifyServer, new object[] { sBase64src, sBase64cert, sBase64signdata, (short)0, "", (short)0, (short)1 }).ToString();

            if (verifyResult != null && Convert.ToString(verifyResult) == "0")
            {
                return "1";
            }
            else
            {
                return "0";
            }
        }

        /// <summary>
        /// Content of the encryption certificate, loaded lazily. It returns "" if no certificate
        /// could be picked.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (encryptCert == null)
                {
                    //如果是空还要去获取证书库 比如验签
                    this.LoadEncryptCert();
                }
                return encryptCert.Content;
            }
            catch (Exception err)
            {
                ShowLog("[GetCertEncrypt]:读取加密证书内容报错" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Seals sharKey in an envelope. If certCerPath names an existing file, that certificate is
        /// used. Otherwise, including a null or empty path, for which File.Exists is false, the
        /// cached encryption certificate is used. Either branch returns "" on any exception.
        /// </summary>
        public override string GetEncryptSK(string sharKey, string certCerPath)
        {
            string encryptResult = "";
            if (System.IO.File.Exists(certCerPath))
            {
                try
                {
                    //如果传了公钥路径 那么就使用传递的证书 传的证书路径必须为.cer的证书
                    ShowLog("[GetEncryptSK]:读取到服务器端的公钥文件 正在进行加密");
                    string certConext = System.IO.File.ReadAllText(certCerPath);
                    // These replacements reduce a PEM file to its bare Base64 body. They remove
                    // the BEGIN and END lines, stray double quotes and, below, every CR and LF,
                    // because CreateCertificateBase64 is given one continuous Base64 string.
                    certConext = certConext.Replace(@"-----BEGIN CERTIFICATE-----", "").Replace(@"-----END CERTIFICATE-----", "").Replace(@"""", "");
                    certConext = certConext.Replace("\n", "");
                    certConext = certConext.Replace("\r", "");
                    // Uses certStore as the certificate factory without the null guard that
                    // DataVerify has, so this branch needs CAInit to have run.
                    CertificateXClass fileCert = (CertificateXClass)certStore.CreateCertificateBase64(certConext);
                    encryptResult = fileCert.EnvSeal(sharKey);
                }
                catch (Exception err)
                {
                    ShowLog("[GetEncryptSK]:更换公钥文件加密数据报错" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("[GetEncryptSK]:没有传入服务器端公钥文件 使用默认加密证书进行加密");
                    if (encryptCert == null)
                    {
                        //如果是空还要去获取证书库 比如验签
                        this.LoadEncryptCert();
                    }
                    encryptResult = encryptCert.EnvSeal(sharKey);
                }
                catch (Exception err)
                {
                    ShowLog("[GetEncryptSK]:加密报错" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                    return "";
                }
            }
            return encryptResult;
        }

        /// <summary>
        /// Opens an envelope with the encryption certificate. The plaintext comes back as Base64
        /// and is decoded to UTF-8, so an opened value of "aGk=" becomes "hi". Invalid Base64 or a
        /// missing certificate ends in the catch and returns "".
        /// </summary>
        public override string GetDecryptSK(string encryContent)
        {
            string rtnStr = "";//是null 会有问题
            string decText = "";
            try
            {
                if (encryptCert == null)
                {
                    //如果是空还要去获取证书库 比如验签
                    this.LoadEncryptCert();
                }
                //解密得到的是base64结果 必须再转一次换成正常值
                var encode = encryptCert.EnvOpen(encryContent);
                // A null or empty opened value returns "" before the Base64 decode runs.
                if (string.IsNullOrEmpty(encode))
                {
                    //切不可用decText.Length
                    return "";
                }
                byte[] bt = Convert.FromBase64String(encode);
                decText = Encoding.UTF8.GetString(bt);
                rtnStr = decText;
            }
            catch (Exception err)
            {
                ShowLog("[GetDecryptSK]:解密报错" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                rtnStr = "";
            }
            return rtnStr;
        }

        /// <summary>
        /// Builds client text line by line from string-table entries. The issuer name, the
        /// EpTopServerUrl setting and an application path are inserted between fixed entries. Line
        /// order is fixed by the sequence of AppendLine calls.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            var strBul = new System.Text.StringBuilder();
            string appPath = "";
            string ccName = GetIssuer();
            if (System.Web.HttpContext.Current != null)
            {
                // Outside an HTTP request appPath stays "". Otherwise the trailing slash is
                // trimmed and the current millisecond (0–999) is appended. For ApplicationPath
                // "/app" at millisecond 37 this gives "/app/37", and for a root path "/" it gives
                // "/37", so the value varies between calls.
                appPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/" + DateTime.Now.Millisecond.ToString();
            }
            string varEpTopUrl = System.Configuration.ConfigurationManager.AppSettings["EpTopServerUrl"];
            // A missing or empty setting falls back to a fixed local URL.
            if (string.IsNullOrEmpty(varEpTopUrl))
            {
                varEpTopUrl = "https://127.0.0.1:8020/";
            }

            strBul.AppendLine(StringTable.StringTable.GetString2(1487044));
            strBul.AppendLine(StringTable.StringTable.GetString2(846156));
            strBul.AppendLine(StringTable.StringTable.GetString2(1476606) + ccName + StringTable.StringTable.GetString2(1487180));
            strBul.AppendLine(StringTable.StringTable.GetString2(1477636) + ccName + StringTable.StringTable.GetString2(1487850));
            strBul.AppendLine(StringTable.StringTable.GetString2(1488510) + ccName + StringTable.StringTable.GetString2(1489080));
            strBul.AppendLine(StringTable.StringTable.GetString2(1489454) + ccName + StringTable.StringTable.GetString2(1490024));
            strBul.AppendLine(StringTable.StringTable.GetString2(1490398));
            strBul.AppendLine(StringTable.StringTable.GetString2(1227002));
            strBul.AppendLine(StringTable.StringTable.GetString2(1451850));
            strBul.AppendLine(StringTable.StringTable.GetString2(1227882));
            strBul.AppendLine(StringTable.StringTable.GetString2(1228214));
            strBul.AppendLine(StringTable.StringTable.GetString2(349376) + varEpTopUrl + StringTable.StringTable.GetString2(1478948));
            strBul.AppendLine(StringTable.StringTable.GetString2(1228924));
            strBul.AppendLine(StringTable.StringTable.GetString2(1229286));
            strBul.AppendLine(StringTable.StringTable.GetString2(1479364) + varEpTopUrl + StringTable.StringTable.GetString2(1479554));
            strBul.AppendLine(StringTable.StringTable.GetString2(1490882) + appPath + StringTable.StringTable.GetString2(1491076));
            strBul.AppendLine(StringTable.StringTable.GetString2(1230612));
            strBul.AppendLine(StringTable.StringTable.GetString2(1454592));
            strBul.AppendLine(StringTable.StringTable.GetString2(1492142) + appPath + StringTable.StringTable.GetString2(1492382));
            strBul.AppendLine(StringTable.StringTable.GetString2(1233652));
            strBul.AppendLine(StringTable.StringTable.GetString2(1493522));
            return strBul;
        }

        /// <summary>
        /// Three fixed string-table lines with no values inserted.
        /// </summary>
        public override System.Text.StringBuilder EpClientObj()
        {
            var strBul = new System.Text.StringBuilder();

            strBul.AppendLine(StringTable.StringTable.GetString2(1481514));
            strBul.AppendLine(StringTable.StringTable.GetString2(1494008));
            strBul.AppendLine(StringTable.StringTable.GetString2(1442804));
            return strBul;
        }

        /// <summary>
        /// This adapter supplies no extra text for these two hooks and returns an empty builder and
        /// an empty name.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            return new System.Text.StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override String ZhengShuType()
        {
            return "cd7cb665e55b928089d6296c2711deb2";
        }

        /// <summary>
        /// The sharKey argument is not used. It creates the ActiveX control and brackets its
        /// hosting on a Form that is never shown with BeginInit/EndInit, then calls ReadSerial with
        /// mode 4. A null serial becomes "". Exceptions are logged and rethrown rather than turned
        /// into a return value. The finally block closes the form and disposes the control
        /// whichever way the method exits.
        /// </summary>
        public override string GetDeviceNumWithLic(string sharKey)
        {
            //功能：获取证书ID号
            //输出：字符型，获取证书ID号是否成功
            AxOCXTOCHENLib.AxOcxToChen EmuchaChen = null;
            System.Windows.Forms.Form form = null;
            try
            {
                EmuchaChen = new AxOCXTOCHENLib.AxOcxToChen();//new 方式已经初始化了
                ((System.ComponentModel.ISupportInitialize)(EmuchaChen)).BeginInit();
                form = new System.Windows.Forms.Form();
                form.Controls.Add(EmuchaChen);
                ((System.ComponentModel.ISupportInitialize)(EmuchaChen)).EndInit();
                //极简模式
                var sch = EmuchaChen.ReadSerial(4);
                EmuchaChen.Dispose();
                if (sch == null)
                {
                    sch = "";
                }
                return sch;
            }
            catch (Exception err)
            {
                ShowLog("[GetDeviceNumWithLic]:初始化加密盘控件失败" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                throw err;
            }
            finally
            {
                if (form != null)
                {
                    form.Close();
                }
                EmuchaChen.Dispose();
            }

        }

        /// <summary>
        /// Late-binds IF_VerifyPIN on a COM object created by CLSID. It returns 1 when the call's
        /// result is "1", 0 for any other result and 2 when the call throws. The object is created
        /// before the try, so a creation failure propagates to the caller instead of returning 2.
        /// </summary>
        public override int CheckUserPin(string zhenshu)
        {
            //功能：验证用户指定证书的PIN码
            //输出: 整型型，0-比对不成功，1-比对成功,2-抛异常
            Object objectPR = null; 
            objectPR = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("9E389E09-9E53-46E6-AF1A-5C40466EFC5C")));//灯塔dll
            try
            {
                if (objectPR.GetType().InvokeMember("IF_VerifyPIN", System.Reflection.BindingFlags.InvokeMethod, null, objectPR, new object[] { zhenshu }).ToString() == "1")
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception err)
            {
                ShowLog("[CheckUserPin]:校验PIN码失败" + err.Message + System.Environment.NewLine + "详细：" + err.StackTrace);
                return 2;
            }
            finally
            {
                objectPR = null;
            }

        }

        /// <summary>
        /// Fixed answers for the base class: no root check, certificate type 1, and CheckCert
        /// always reports "0".
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override string CheckCert()
        {
            try
            {
                return "0";
            }
            catch (Exception)
            {
                return "1";
            }
        }

        /// <summary>
        /// Returns a new dictionary with three fixed key/value pairs on each call, so callers may
        /// modify it without affecting later calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> retDict = new Dictionary<string, string>();
            retDict.Add("identglphcode_T_SignInfo", "identglphcode_octoResultValueI");
            retDict.Add("identfivecode_T_SignInfo", "identfivecode_octoResultValueI");
            retDict.Add("identLastSign_T_SignInfo", "identLastSign_octoResultValueI");
            return retDict;
        }
    }
}
