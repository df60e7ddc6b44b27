/*
 * Wraps a card-based signing component, loaded as a COM object by class id, behind the CommonCA
 * contract, and calls it by reflection for certificate reads, signing, verification, chunked
 * public-key encryption and private-key decryption. CAInit must create the eCert object before
 * most members run. DataVerifyOnServer and CheckUserPin create it themselves when it is missing.
 * SignInit and EncryInit fetch the signing and encryption certificates once, cache them in fields
 * until CAClose clears them, and the certificate readers build on that cache. EpClientJS and
 * EpClientObj emit browser script and object tags that repeat the same steps in the page, with the
 * object ids the script looks up.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace NorvoBex.NXXBCA
{
    /// <summary>
    /// Every component call goes through InvokeMember on eCert, so a method name or argument list
    /// that does not match the component shows up only at run time, as an exception that the
    /// calling method catches and logs.
    /// </summary>
    class NXXBCAImp : CommonCA
    {
        /// <summary>
        /// The component instance created from the class id. It is null until CAInit succeeds and
        /// again after CAClose. The methods that use it without creating it first throw
        /// NullReferenceException in that state, and their catch blocks turn that into "" or 0.
        /// </summary>
        private Object eCert;
        /// <summary>
        /// Cached result of GetPublicKeyFromCert_2 with selector 0. SignInit fills it and reuses
        /// it. CertParse receives this object as it is, and other callers receive its text.
        /// </summary>
        private Object SignCertType;
        /// <summary>
        /// Cached result of GetPublicKeyFromCert_2 with selector 1. EncryInit fills it, and
        /// GetEncryptSK and GetCertEncrypt read it.
        /// </summary>
        private Object EncryCertType;

        public override int CAType()
        {
            return 105;
        }

        /// <summary>
        /// Returns the same array instance on every call, so a caller that changes its elements
        /// changes what later callers see.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        private string[] ProgIDS =
{
    "",
    ""
};

        #region 证书初始化等基础函数
        /// <summary>
        /// CA客户端初始化
        /// </summary>
        /// <returns>0-初始化失败，1-初始化成功</returns>
        public override int CAInit(int CAType)
        {
            try
            {
                // Binds to the registered COM class by class id. If it is not registered, an
                // exception is thrown here, logged, and 0 is returned. Calling this again replaces
                // eCert but leaves the cached certificate fields as they were.
                Type t = Type.GetTypeFromCLSID(new Guid("2C9BABF1-EB08-4CCD-B53B-9DF52D5526A2"));
                eCert = Activator.CreateInstance(t);
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA驱动初始化异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 证书加载,移除驱动
        /// </summary>
        /// <returns></returns>
        public override void CAClose()
        {
            // Clearing both caches makes the next SignInit or EncryInit query the component again
            // instead of returning a certificate from the previous session.
            SignCertType = null;
            EncryCertType = null;
            eCert = null;
           
        }
        /// <summary>
        /// Queries the component only on the first call after construction or CAClose. Later calls
        /// return the cached value with every \r and \n removed. Exceptions are not caught here, so
        /// each caller's own catch handles a missing eCert or a missing key.
        /// </summary>
        public string SignInit()
        {
            if (SignCertType == null)
            {
                SignCertType = eCert.GetType().InvokeMember("GetPublicKeyFromCert_2", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { 0, "NXCA", "" });
                return trimRorN(SignCertType.ToString());
            }
            else
            {
                return trimRorN(SignCertType.ToString());
            }
        }
        /// <summary>
        /// Same caching pattern as SignInit, but with selector 1 in place of 0, and the result goes
        /// to EncryCertType.
        /// </summary>
        public string EncryInit()
        {
            if (EncryCertType == null)
            {
                EncryCertType = eCert.GetType().InvokeMember("GetPublicKeyFromCert_2", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { 1, "NXCA", "" });
                return trimRorN(EncryCertType.ToString());
            }
            else
            {
                return trimRorN(EncryCertType.ToString());
            }
        }

        /// <summary>
        /// Splits the subject on commas and each part on '='. It returns the text after '=' of the
        /// first part whose trimmed key equals sbj, or "" if none matches. For example, "CN=Foo,
        /// O=Bar" with sbj "CN" gives "Foo". The value is returned untrimmed and stops at the next
        /// '=' inside it.
        /// </summary>
        public string getDN(string subject, string sbj)
        {
            string rtn = "";
            string[] dn = subject.Split(',');
            foreach (string s in dn)
            {
                string[] sn = s.Split('=');
                if (sn[0].Trim() == sbj)
                {
                    rtn = sn[1];
                    return rtn;
                }
            }
            return rtn;
        }

        /// <summary>
        /// Returns the text between the first "&lt;Signature&gt;" and the first
        /// "&lt;/Signature&gt;". For "&lt;X&gt;&lt;Signature&gt;abc&lt;/Signature&gt;", the start
        /// is 3 + 11 = 14 and the length is 17 - 14 = 3, which gives "abc". If the opening tag is
        /// missing, the start becomes 10 and the length negative, so Substring throws and "" is
        /// returned.
        /// </summary>
        public string qmz(string cer)
        {
            try
            {
                //获取签名证书公钥
                int ie = cer.IndexOf("<Signature>");
                ie = ie + "<Signature>".Length;
                int ib = cer.IndexOf("</Signature>") - ie;
                return cer.Substring(ie, ib);
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Removes every carriage return and line feed, not just those at the ends, because
        /// Regex.Replace replaces all matches.
        /// </summary>
        private string trimRorN(string str)
        {
            string rtName = str;
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex("\\r");
            rtName = reg.Replace(rtName, "");
            System.Text.RegularExpressions.Regex reg1 = new System.Text.RegularExpressions.Regex("\\n");
            rtName = reg1.Replace(rtName, "");
            return rtName;
        }

        /// <summary>
        /// Encrypts the text in 117-character slices and joins the outputs. Dividing by a double
        /// makes a partial last slice count. For 300 characters, len is about 2.56, so the loop
        /// runs for i = 0, 1 and 2 and handles 117, 117 and 66 characters. For exactly 234
        /// characters it runs twice. For an empty string it does not run and returns "".
        /// </summary>
        public string fenc(string str, string cer)
        {
            string encrypted = "";
            string jia;
            double blockSize = 117;
            for (double i = 0, len = str.Length / blockSize; i < len; i++)
            {
                string block = str;
                // While more than 117 characters remain, the front slice is cut off and str keeps
                // the rest. Once 117 or fewer remain, the whole remainder is used as the block.
                if (str.Length > Convert.ToInt32(blockSize))
                {
                    block = str.Substring(0, Convert.ToInt32(blockSize));
                    str = str.Substring(block.Length);
                }
                jia = PublicKeyEncrypt(block, cer);
                encrypted += jia;
            }
            return encrypted;
        }

        /// <summary>
        /// Passes one slice and the base64 certificate text to the component. A null return from
        /// InvokeMember throws at ToString, and that exception reaches fenc's caller.
        /// </summary>
        public string PublicKeyEncrypt(string str1, string cer)
        {
            return eCert.GetType().InvokeMember("PublicKeyEncrypt", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { str1, cer }).ToString();
        }

        /// <summary>
        /// Splits ciphertext into 172-character blocks after removing line breaks. It decrypts each
        /// block and joins the results. Integer division means only whole blocks are processed: 344
        /// characters give two blocks, and 350 characters also give two.
        /// </summary>
        public string fdec(string str, string issuerCN, string ownerOU)
        {
            str = str.Replace("\r", "").Replace("\n", "");
            string decrypted = "";
            string jie = "";
            int blockSize = 172;
            for (int i = 0, len = str.Length / blockSize; i < len; i++)
            {
                string block = str.Substring(0, blockSize);
                // Removes every occurrence of the block's text from str. Doing so brings the next
                // block to the front for the following pass.
                str = str.Replace(block, "");
                jie = PrivateKeyDecrypt_2(block, issuerCN, ownerOU);
                // An empty result from any block makes the whole call return "" and discards
                // anything already decrypted.
                if (jie != "")
                {
                    decrypted += jie;
                }
                else
                {
                    return "";
                }
            }
            return decrypted;
        }

        /// <summary>
        /// Forwards one ciphertext block, together with the issuer and owner strings, to the
        /// component's private-key decrypt call and returns its text.
        /// </summary>
        public string PrivateKeyDecrypt_2(string cipMessage, string issuerCN, string ownerOU)
        {
            return eCert.GetType().InvokeMember("PrivateKeyDecrypt_2", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { cipMessage, issuerCN, ownerOU }).ToString();
        }
        /// <summary>
        /// CA证书初始化
        /// </summary>
        /// <param name="CertType">0-不区分签名证书和加密证书，1-区分签名证书（服务端使用）</param>
        /// <param name="szSignCert">签名证书路径</param>
        /// <param name="szEncCert">加密证书路径</param>
        /// <returns>0-证书初始化失败，1-证书初始化成功</returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Certificates come from the key through SignInit and EncryInit, so no work
                // happens here and 1 is always returned. The path arguments are not read.
                return 1;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA证书初始化异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// 获取证书序列号
        /// </summary>
        /// <returns>返回证书序列号</returns>
        public override string GetCertSN()
        {
            try
            {
                // Calls SignInit so a missing component or key throws inside this try block before
                // the serial number is requested.
                SignInit();
                Object serialNumber = eCert.GetType().InvokeMember("CertSerialNumber_2", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { 0, "NXCA", "" });
                // The serial number is trimmed of line breaks. An empty result returns "" without
                // trimming.
                if (!string.IsNullOrEmpty(serialNumber.ToString()))
                {
                    return trimRorN(serialNumber.ToString());
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA证书获取序列号异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书主体可识别名
        /// </summary>
        /// <returns>证书单位名</returns>
        public override string GetCertUnitName()
        {
            try
            {
                SignInit();
                // CertParse takes the cached certificate object and selector 4. getDN then
                // extracts the CN part, for example "Foo" from "CN=Foo, O=Bar".
                Object dn = eCert.GetType().InvokeMember("CertParse", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { SignCertType, 4 });
                return getDN(dn.ToString(), "CN");
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA证书获取单位名称异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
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
                // Returns CertParse's raw text for selector 2 without trimming or reformatting it.
                SignInit();
                return eCert.GetType().InvokeMember("CertParse", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { SignCertType, 2 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA证书获取证书有效期异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取证书颁发者名称
        /// </summary>
        /// <param name="WhichDN"></param>
        /// <returns>证书颁发者</returns>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                SignInit();
                // Makes the same CertParse call with selector 4 as GetCertUnitName but returns the
                // whole string rather than its CN part.
                return eCert.GetType().InvokeMember("CertParse", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { SignCertType, 4 }).ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        #endregion

        #region 证书数据及签名验签函数

        /// <summary>
        /// 获取签名证书的公钥信息
        /// </summary>
        /// <returns>base64编码签名证书公钥数据</returns>
        public override string GetCertConext()
        {
            try
            {
                // Returns the cached signing certificate text from SignInit, already stripped of
                // line breaks.
                return SignInit();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 数据签名
        /// </summary>
        /// <param name="strData">待签名数据,GB2312编码的字符串</param>
        /// <param name="nDigest">摘要算法：1-MD5，2-SHA1</param>
        /// <returns>签名后base64编码数据</returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // Signature_2 returns a wrapped document. qmz takes the text inside its Signature
                // element, and trimRorN removes line breaks. If the element is missing, qmz
                // already yields "", so "" is returned without reaching the catch block.
                return trimRorN(qmz(eCert.GetType().InvokeMember("Signature_2", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { strData, "NXCA", "" }).ToString()).ToString());
            }
            catch (Exception e)
            {
                // The log entry includes the data that was being signed.
                WriteLog(LogLevel.Error, "NXXBCA签名异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace + "签名原文：" + strData + "");
                return "";
            }
        }
        /// <summary>
        /// 验证签名数据
        /// </summary>
        /// <param name="strOrgData">原始数据,GB2312编码的字符串</param>
        /// <param name="strCer">签名者公钥证书，base64编码格式</param>
        /// <param name="StrDs">P7签名，base64编码格式</param>
        /// <param name="nDigest">摘要算法：1-MD5，2-SHA1</param>
        /// <param name="strAddress">服务器IP</param>
        /// <param name="intPort">服务器端口</param>
        /// <param name="intSerVerify">1:采用服务器验签，  0:客户端直接验签</param>
        /// <returns>1-验证签名通过，其他-验证签名失败</returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Rebuilds the same envelope that Signature_2 produces, putting the bare signature
                // and the certificate back in so the component's Verify can read both.
                string signature = "<AisinoSignature><Signature>" + StrDs + "</Signature><Certificate>" + strCer + "</Certificate></AisinoSignature>";
                var verifyResult = eCert.GetType().InvokeMember("Verify", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { signature, strOrgData }).ToString();
                // The component reports success as "0", and this method converts that to its own
                // "1" for pass. Any other result, or an exception, gives "0".
                if(verifyResult=="0")
                    return "1";
                return "0";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA验签异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值："+StrDs+"");
                return "0";
            }
        }

        /// <summary>
        /// Uses the reverse result convention from DataVerify. It returns "0" when the component's
        /// Verify returns "0", returns "1" otherwise, and also returns "1" on an exception.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the component when it is missing, so this method works without CAInit,
                // which lets it run on a server where no client session exists.
                if (eCert == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("2C9BABF1-EB08-4CCD-B53B-9DF52D5526A2"));
                    eCert = Activator.CreateInstance(t);
                }
                string signature = "<AisinoSignature><Signature>" + Ds + "</Signature><Certificate>" + Cer + "</Certificate></AisinoSignature>";
                var ret = eCert.GetType().InvokeMember("Verify", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { signature, OrgDate }).ToString();
                if (ret == "0")
                {
                    return "0";
                }
                return "1";
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA服务器验签异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        #endregion

        #region 证书加解密函数

        /// <summary>
        /// 获取加密证书的公钥信息
        /// </summary>
        /// <returns>加密证书公钥</returns>
        public override string GetCertEncrypt()
        {
            try
            {
                // Returns the cached encryption certificate text from EncryInit. Any exception is
                // logged and gives "".
                return EncryInit();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 数据加密
        /// </summary>
        /// <param name="strData">原始数据(utf-8编码格式)</param>
        /// <param name="strCertPath">证书路径</param>
        /// <returns>加密后的数据base64编码（GB2321编码格式转换）</returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strRe;
            // An existing file selects the software-certificate path. Any other value, including
            // null or empty, makes File.Exists return false and selects the key's encryption
            // certificate.
            if (System.IO.File.Exists(strCertPath))
            {
                ShowLog("\tNXXBCA使用软证书加密");
                // The PEM armour lines and all line breaks are removed so that only the base64
                // body is passed to PublicKeyEncrypt.
                string strCert = (System.IO.File.ReadAllText(strCertPath)).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    strRe = trimRorN(fenc(strData, strCert));
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "NXXBCA证书公钥加密异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace + "");
                    strRe = "";
                }
            }
            else
            {
                ShowLog("\tNXXBCA使用CA锁加密");
                try
                {
                    // The certificate must be loaded first because the next line reads
                    // EncryCertType, which would still be null otherwise.
                    EncryInit();
                    strRe = trimRorN(fenc(strData, EncryCertType.ToString()));
                }
                catch (Exception e)
                {
                    WriteLog(LogLevel.Error, "NXXBCA读Key加密异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace + "");
                    strRe = "";
                }
            }
            return strRe;
        }
        /// <summary>
        /// 解密数据
        /// </summary>
        /// <param name="strData">加密数据</param>
        /// <returns>解密数据GB2312编码</returns>
        public override string GetDecryptSK(string strData)
        {
            try
            {

                // Decrypts with the same issuer string that the signing and certificate calls use,
                // and an empty owner. An empty return can mean that a block failed or that the
                // input was shorter than 172 characters.
                return fdec(strData, "NXCA", "");
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA数据解密异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace + "");
                return "";
            }
        }
        #endregion

        /// <summary>
        /// Builds the client script as text. It returns a new builder each time and has no effect
        /// on the C# state.
        /// </summary>
        public override StringBuilder EpClientJS()
        {

            StringBuilder rtn = new StringBuilder();
            // The license key comes from the NXXBLicenseKey app setting. When that is missing or
            // empty, a fixed placeholder is substituted, so the generated QianZhangInfo never
            // receives an empty key from here.
            String licensekey = System.Configuration.ConfigurationManager.AppSettings["NXXBLicenseKey"];
            if (string.IsNullOrEmpty(licensekey))
            {
                licensekey = "YOUR_SEAL_LICENSE_KEY";
            }
            // These script variables mirror the C# cache fields. The generated EpCaObj methods
            // call SignInit or EncryInit, or read SignCertType, before using a certificate.
            rtn.AppendLine("var SignCertType=''; var EncryCertType='';");
            //签名证书初始化
            rtn.AppendLine("function SignInit(){SignCertType = $$('eCert').GetPublicKeyFromCert_2(0, 'NXCA', ''); }");
            //加密证书初始化
            rtn.AppendLine("function EncryInit(){EncryCertType = $$('eCert').GetPublicKeyFromCert_2(1, 'NXCA', ''); }");
            // Same extraction as the C# qmz, cutting the text between the first opening and
            // closing Signature tags.
            rtn.AppendLine("function qmz(cer){ var sd  = cer.substring(cer.indexOf(\"<Signature>\") + \"<Signature>\".length, cer.indexOf(\"</Signature>\")); return sd;}");
            // Script version of getDN, which trims the key and returns the first matching value or
            // ''.
            rtn.AppendLine("function getDN(subject,sbj){ var str = '';var sdn = subject.split(\",\");var ii;for (ii = 0; ii < sdn.length; ii++) {var stmp = (sdn[ii]).split(\"=\");if (trim(stmp[0])==sbj) { str = stmp[1]; return str; }} return str; }");
            rtn.AppendLine("function trim(str){ return str.replace(/(^\\s*)|(\\s*$)/g, ''); }");
            // A string pattern in the script's replace removes only the first \r and the first \n,
            // unlike the C# trimRorN.
            rtn.AppendLine("function trimRorN(str){ return str.replace('\\r', '').replace('\\n', ''); }");
            // Script version of fenc with 117-character slices. It advances by replacing the
            // slice's text rather than cutting it off by position.
            rtn.AppendLine("function fenc(str,cer){ var str2 ='';var jia;var flag = 117;var count =0;for(var i=0,len=str.length/flag;i<len;i++) {str1 = str.substr(0,flag); str = str.replace(str1,'');jia = PublicKeyEncrypt(str1,cer);str2+=jia;} return str2;  }");
            rtn.AppendLine("function PublicKeyEncrypt(fileAddress, base64Cert) { return $$('eCert').PublicKeyEncrypt(fileAddress, base64Cert); }");
            // Script version of fdec with 172-character blocks, returning '' as soon as any block
            // decrypts to ''.
            rtn.AppendLine("function fdec(str,issuerCN,ownerOU){  str = str = str.replace(/[\\r\\n]/g,\"\"); var str2 ='';var jie ='';var flag = 172;for(var i=0,len=str.length/flag;i<len;i++) {str1 = str.substr(0,flag);str = str.replace(str1,'');jie = PrivateKeyDecrypt_2(str1,issuerCN,ownerOU);if(jie != '')str2+=jie;else return ''; }return str2;}");
            rtn.AppendLine("function PrivateKeyDecrypt_2(cipMessage, issuerCN, ownerOU) { return $$('eCert').PrivateKeyDecrypt_2(cipMessage, issuerCN, ownerOU); }");
            //4初始化证书
            rtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            //5获取签名序列号
            rtn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('eCert').CertSerialNumber_2(0, 'NXCA', '');$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            //6获取签名CN
            rtn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var dn = $$('eCert').CertParse(SignCertType,4); var rtn = getDN(dn,'CN'); $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            //7获取签名证书公钥
            rtn.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = SignCertType; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            //8获取加密证书公钥
            rtn.AppendLine("EpCaObj.prototype.EncCert = function () {try{ EncryInit(); var rtn = EncryCertType; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            //9获取设备唯一标识符
            rtn.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('eCert').GetSerialNum();$$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            //10获取使用者密钥标识符
            rtn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ EncryInit(); var rtn = $$('eCert').CertParse(EncryCertType,16);$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            //10.5获取签章脱域数据
            rtn.AppendLine("EpCaObj.prototype.QianZhangInfo =  function (xh) {try{ var licensekey = '" + licensekey + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense(licensekey); var rtn = $$('CFAx').ReadSealInfo();if(rtn =='')rtn = $$('KG_HADR_FACE').ReadSignature();$$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            //11获取证书有效期
            rtn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('eCert').CertParse(SignCertType,2);$$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            //12数据签名
            rtn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn ='';var cishu = $$('eCert').GetUserPinRetryNum();if(cishu == 0) { alert ('CA锁口令已被锁死，请联系4000000000');}else{ var signdata = $$('eCert').Signature_2(OrgData, 'NXCA', ''); rtn = trimRorN(qmz(signdata));}$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            //13数据验签
            rtn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ var signdata = '<AisinoSignature><Signature>'+SinInfo+'</Signature><Certificate>'+SingCerInfo+'</Certificate></AisinoSignature>'; return $$('eCert').Verify(signdata, OrgData)==0;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            //14数据加密
            rtn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit(); return fenc(OrgData, EncryCertType);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            //15数据解密
            rtn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) { var cishu = $$('eCert').GetUserPinRetryNum();if(cishu == 0){alert ('CA锁口令已被锁死，请联系4000000000'); return '';}else{try{ return fdec(JiaMiData,'NXCA', '');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}}");
            //16获取证书颁发单位
            rtn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('eCert').CertParse(SignCertType,4);}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            //17读取电子印章脱域数据
            rtn.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

            // The script's CheckPin returns 1 when EnterPin reports 0. Otherwise it returns 2
            // after an alert if the retry count has reached 0, or 0 if retries remain, so its
            // codes line up with the C# CheckUserPin.
            rtn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ var rtn = $$('eCert').EnterPin(pwd);var cishu = $$('eCert').GetUserPinRetryNum();if(rtn == 0){ return 1;} else{ if(cishu ==0){alert ('CA锁口令已被锁死，请联系4000000000');return 2;}else return 0;}}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // The builder also holds ReadSealInfo, which joins entries as index-name@@@data with
            // ||| between them and cuts off the trailing separator when the text is longer than 10
            // characters.
            return rtn;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder rtn = new StringBuilder();
            // The ids eCert, pObj, CFAx and KG_HADR_FACE are the names the EpClientJS script looks
            // up, so renaming one here means renaming it there as well. The first class id is the
            // one CAInit loads.
            rtn.AppendLine("<object classid='clsid:2C9BABF1-EB08-4CCD-B53B-9DF52D5526A2' width='0' height='0' id='eCert' ></object>");//证书基础控件
            rtn.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            rtn.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            rtn.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            rtn.AppendLine("<object classid='clsid:101718EA-1CBC-41F4-9198-3E365FF77EA8' width='0' height='0' id='KG_HADR_FACE'></object>");
            return rtn;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns a new, empty builder on every call.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder rtn = new StringBuilder();
            return rtn;
        }
        /// <summary>
        /// 验证PIN值
        /// </summary>
        /// <param name="strPwd">PIN值字符串</param>
        /// <returns>1-验证通过，0-验证失败，2-验证异常</returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Creates the component when it is missing, so PIN checks work before CAInit or
                // after CAClose.
                if (eCert == null)
                {
                    Type t = Type.GetTypeFromCLSID(new Guid("2C9BABF1-EB08-4CCD-B53B-9DF52D5526A2"));
                    eCert = Activator.CreateInstance(t);
                }
                // EnterPin reporting 0 maps to 1, meaning accepted. Any other value maps to 0, and
                // any exception, including a failed conversion, maps to 2.
                if (Convert.ToInt32(eCert.GetType().InvokeMember("EnterPin", System.Reflection.BindingFlags.InvokeMethod, null, eCert, new object[] { strPwd })) == 0)
                    return 1;
                return 0;
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA驱动密码校验失败：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                return 2;
            }
        }

        public override string CheckCert()
        {
            return "1";
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        public override string GetDeviceNum()
        {
            CWCATSALib.CWCATSAClass sa = null;
            try
            {
                sa = new CWCATSALib.CWCATSAClass();
                // A reply made of one NUL character is treated as no device and returns "". Any
                // other reply comes from a second GetSerialNum call.
                if (sa.GetSerialNum().ToString() == "\0")
                {
                    return "";
                }
                return sa.GetSerialNum().ToString();
            }
            catch (Exception e)
            {
                WriteLog(LogLevel.Error, "NXXBCA驱动获取硬件介质号异常：" + e.Message + Environment.NewLine + "NXXBCA错误堆栈为：" + e.StackTrace);
                // The exception is logged and then thrown again, so unlike the other readers,
                // callers get the failure rather than "".
                throw e;
            }
            finally
            {
                sa = null;
            }
        }

        /// <summary>
        /// Returns a new dictionary holding one fixed data, certificate and signature set, keyed by
        /// original data, public key and signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                { "数据原文", "MQ=="},
                { "数据公钥", "MIICvzCCAiigAwIBAgIIKlpw07hM3mwwDQYJKoZIhvcNAQEFBQAwUDENMAsGA1UEAxMETlhDQTENMAsGA1UEChMEQ1dDQTERMA8GA1UEBxMIWWluY2h1YW4xEDAOBgNVBAgTB05pbmd4aWExCzAJBgNVBAYTAkNOMB4XDTE4MDIxMTA0MDMwNFoXDTE5MDIxMTA0MDMwNFowaDEZMBcGA1UEAx4QbUtlcHUoYpVoB1NVT00AQjERMA8GA1UEChMINjEwMTEyLTIxDTALBgNVBAceBJT2Xd0xDTALBgNVBAgeBFuBWQ8xDTALBgNVBAsTBEdHWlkxCzAJBgNVBAYTAkNOMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDNaQn19oLFAntC2lpq0X47QZKfWd5fQ4vnNvoob5tRTfQVw4cE6EcsxMr9Hz6vTULyb5mjhsIObsShQ05LglQ6pPXh9fuStgfVIFj0bPWj2WfdpVPAkPKNzDTSTW9UEdspI7Xf2UNzlng2wYiHynHXmUCJHnp57TN7n2hRAOcekwIDAQABo4GJMIGGMB8GA1UdIwQYMBaAFBP6HSXVGtZ/h+pBkGCstJ/x2k98MDcGA1UdHwQwMC4wLKAqoCiGJmh0dHA6Ly8yMDIuMTAwLjEwOC42OjgwODAvY3JsL2NybDEuY3JsMAsGA1UdDwQEAwIGwDAdBgNVHQ4EFgQUD5ILEQOCgaW+Ql3erBebTeDT+ycwDQYJKoZIhvcNAQEFBQADgYEAcq476tRoxye5wciIHvp5YbRECzYjrdVPjTVKRV6HWAk/LRHLZjN7Nhf3lYfOoIomWHR+hWCKJldnGQdpjk/0DoK94Jxh5gxbqi6jIJ3HBB5UY5CDSIhFbtxgWHnQp6o6Sugsz94cgS7dHT3IUWvEhnUhrcqPbE8Z4tyiITBZGxE="},
                { "数据签名值", "YwGjTzjUJosGSNx9DXHZwpIu8LYGZNkH0dZmtTCnrGoVq44eqgByBTBZUvn6R4zfj8JRwhZ4TCPDJUFS3Tm8VQLFYkAOlgSP5FWryxpjSb7ezR4ZOj9SCqVCyPjYtWlcwcNLSUR3xpfmQGrCnuwLOgsk7o7I6KjJMN2opLaiu4M="}
            };
        }
    }

}
