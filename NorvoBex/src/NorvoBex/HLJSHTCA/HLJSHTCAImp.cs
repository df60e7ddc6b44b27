/*
 * Connects one certificate authority's USB key to the CommonCA interface through a COM certificate
 * collection, which loads a signing certificate and an encryption certificate from the key. CAInit
 * creates the shared collection. CertInit, or the first getter that finds a field empty, loads
 * SignCer and EncCer. Signing, certificate reads, encryption and decryption then use those cached
 * objects until CAClose clears them. Encryption splits text into 100-character pieces joined by
 * '★', and decryption splits on that same mark. The class also emits HTML object tags and browser
 * JavaScript that repeat the same certificate loading and chunking on the client side.
 */
using AxIWEBOALib;
using AxOCXTOCHENLib;
using static NorvoBex.CABase;
using HSICCERTXLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.HLJSHTCA
{
    /// <summary>
    /// 黑龙江省海泰CA
    /// </summary>
    class HLJSHTCAImp : CommonCA
    {
        /// <summary>
        /// Signing certificate cached by InitSignCer. While it is null, each getter reloads it
        /// before use. If loading fails it stays null, so the property read throws and the getter's
        /// catch returns an empty string.
        /// </summary>
        private CertificateLib.CertificateXClass SignCer;

        /// <summary>
        /// Encryption certificate, set by InitEncCer. GetEncryptSK's key branch and GetDecryptSK
        /// reload it on every call rather than trusting the cached value.
        /// </summary>
        private CertificateLib.CertificateXClass EncCer;

        /// <summary>
        /// One collection shared by both Init methods and the soft-certificate path. Each Load call
        /// overwrites its filter properties, so the filter of the most recent Init call is the one
        /// in effect.
        /// </summary>
        private CertificateLib.CertificateCollectionXClass CertificateCollectionX;

        /// <summary>
        /// CA类型返回黑龙江省海泰的编号
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            // Fixed type code for this implementation; callers compare against this exact integer.
            return 263;
        }

        /// <summary>
        /// 获取颁发者
        /// </summary>
        public override string GetIssuer()
        {
            // A configured issuer overrides the built-in default. The result is used as a
            // "contains" filter when certificates load, and it is also pasted into the generated
            // JavaScript.
            string issuer = ConfigurationManager.AppSettings["HLJSHTCAIssuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer= "CN=HeiLongJiang security CA, OU=HeiLongJiang Provincial Certificate Authority co.Ltd, O=HeiLongJiang Provincial Certificate Authority co.Ltd, L=HaErBin, S=HeiLongJiang, C=CN";
            }
            return issuer;
        }

        /// <summary>
        /// 在此函数中对主CADLL进行初始化，对于不初始化也能使用的CADLL可不进行操作直接返回。
        /// </summary>
        /// <param name="CAType"></param>
        /// <returns></returns>
        public override int CAInit(int CAType)
        {
            try
            {
                 // Every later certificate load depends on this object. If CAInit is skipped,
                 // InitSignCer and InitEncCer fail with a null reference, and that is caught and
                 // reported as false.
                 CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA驱动初始化异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }


        /// <summary>
        /// Returns the field's array itself, not a copy, so a caller that writes into it changes
        /// what later calls see.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// 此函数进行CA释放工作。
        /// </summary>
        public override void CAClose()
        {

            // Clears all three references. The next getter call then reloads a certificate, but
            // only after CAInit has created the collection again; otherwise the load fails and the
            // getter returns an empty string.
            CertificateCollectionX = null;
            SignCer = null;
            EncCer = null;

        }

        /// <summary>
        /// 初始化签名证书
        /// </summary>
        /// <returns></returns>
        public bool InitSignCer()
        {
            try
            {
                // Every filter and provider setting is assigned again before each Load, because
                // InitEncCer changes the same properties on the shared collection.
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CryptoInterface = 3;
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // The key-usage filter is the only setting that differs between this method and
                // InitEncCer (32 here, 16 there). It decides which of the key's certificates
                // match.
                CertificateCollectionX.CF_KeyUsage = 32;
                CertificateCollectionX.CF_Issuer_Contains = GetIssuer();
                // Load returns a match count. 0 means failure, 1 takes the only match directly,
                // and any larger count opens a selection dialog. A cancelled dialog can still
                // leave SignCer null while the method returns true.
                int rtn = CertificateCollectionX.Load();
                if (rtn == 0)
                {
                    return false;
                }
                else if (rtn == 1)
                {
                    SignCer = (CertificateLib.CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                else
                {
                    SignCer = (CertificateLib.CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                    return true;
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA签名证书初始化异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// 初始化加密证书
        /// </summary>
        /// <returns></returns>
        public bool InitEncCer()
        {
            try
            {
                CertificateCollectionX.Quiet = 1;
                CertificateCollectionX.CryptoInterface = 3;
                CertificateCollectionX.ProviderModuleName = "SKF_USBKeyAPI_Alvorio.dll";
                // Same sequence as InitSignCer, apart from the key-usage value. The result goes
                // into EncCer instead.
                CertificateCollectionX.CF_KeyUsage = 16;
                CertificateCollectionX.CF_Issuer_Contains = GetIssuer();

                int rtn = CertificateCollectionX.Load();
                if (rtn == 0)
                {
                    return false;
                }
                else if (rtn == 1)
                {
                    EncCer = (CertificateLib.CertificateXClass)CertificateCollectionX.GetAt(0);
                    return true;
                }
                else
                {
                    EncCer = (CertificateLib.CertificateXClass)CertificateCollectionX.SelectCertificateDialog();
                    return true;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "加密证书初始化异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return false;
            }
        }


        /// <summary>
        /// 证书初始化
        /// </summary>
        /// <returns></returns>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The && short-circuits, so if the signing certificate fails to load, the
                // encryption certificate is never tried. Both must load for the result to be 1.
                // The two string arguments are ignored.
                if (InitSignCer() && InitEncCer())
                {
                    return 1;
                }
                else
                {
                    return 0;
                }

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA证书初始化异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// 获取签名证书序列号
        /// </summary>
        /// <returns></returns>
        public override string GetCertSN()
        {

            try
            {
                if (SignCer == null)
                {
                    // The return value is ignored. Failure shows up as a null SignCer, whose
                    // property read below throws into the catch.
                    InitSignCer();
                }
                return SignCer.SerialNumber;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 在此函数中获取签名证书的持有者姓名。
        /// </summary>
        /// <returns></returns>
        public override string GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Reports the certificate's friendly name as the unit name.
                return SignCer.FriendlyName;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书有效期
        /// </summary>
        /// <returns></returns>
        public override string GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Returns the library's expiry text as it is, with no parsing or reformatting.
                return SignCer.NotAfterSystemTime;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 获取签名证书的DN属性，一般来说DN的属性最长有12个，主要可获取证书的颁发者相关信息：
        /// 在此函数中获取签名证书的相关属性
        /// </summary>
        /// <returns></returns>
        public override string GetCertDN(string WhichDN)
        {

            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Always returns the issuer, whatever WhichDN asks for.
                return SignCer.Issuer;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 获取签名证书中的信息，如公钥信息等。
        /// </summary>
        /// <returns></returns>
        public override string GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Content is the certificate text that callers use as the public key, for example
                // as strCer in DataVerify.
                return SignCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }


        /// <summary>
        /// 数据签名，主要使用到nDigest（摘要算法）和SignData（需要签名的原文数据），
        /// 在此函数中使用签名证书对原文进行签名，签名结果返回Base64编码的签名值
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="nDigest"></param>
        /// <returns></returns>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // nDigest is not passed on, so the library's default signing algorithm applies. On
                // failure, the log includes the original data, not the signature.
                return SignCer.PKCS1String(strData);
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA签名异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace + "HLJSHTCA验签原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// 这个函数中对以base64编码的签名数据进行解码，
        /// 用实现了数字签名算法的证书对象对签名数据进行验证（注意调用签名计算过程中的算法要与验证数据所用的算法一致），
        /// 返回验证的结果。
        /// </summary>
        /// <param name="strOrgData">原始数据</param>
        /// <param name="strCer"></param>
        /// <param name="StrDs">数字签名。</param>
        /// <param name="nDigest">HASH算法</param>
        /// <param name="strAddress">服务器地址</param>
        /// <param name="intPort">服务器端口</param>
        /// <param name="intSerVerify">是否采用服务器验证</param>
        /// <returns></returns>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort,
                                          short intSerVerify)
        {

            try
            {
                if (CertificateCollectionX == null)
                {
                    // Created on demand so that verification works without CAInit, since it needs
                    // no key, only a certificate parsed from base64.
                    CertificateCollectionX = new CertificateLib.CertificateCollectionXClass();
                }
                CertificateLib.CertificateXClass verifyCer = (CertificateLib.CertificateXClass)CertificateCollectionX.CreateCertificateBase64(strCer);
                // The library reports success as 0, which is mapped to "1". Any other code gives
                // "0", and an exception, such as unparseable certificate text, gives an empty
                // string. The address, port and server flag are not used.
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0") {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA验签异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 远程验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // A fixed "0" is returned without contacting any server.
            return "0";
        }

        /// <summary>
        /// 获取加密证书信息
        /// </summary>
        /// <returns></returns>
        public override string GetCertEncrypt()
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }
                // Returns the encryption certificate's text, loading it first if needed, and an
                // empty string if it cannot be loaded.
                return EncCer.Content;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        ///使用加密证书对数据进行加密，加密结果返回Base64编码后的加密结果
        /// </summary>
        /// <param name="strData"></param>
        /// <param name="strCertPath"></param>
        /// <returns></returns>
        public override string GetEncryptSK(string strData, string strCertPath)
        {

            List<string> strArr = new List<string>();
            string encryptSK;
            // Splits the text into 100-character pieces because each piece is encrypted
            // separately. For example, length 250 gives pieces of 100, 100 and 50, and length 100
            // takes the else branch as a single piece.
            if (strData.Length > 100)
            {
                string str = "";
                int i = 0;
                // Integer division counts the full pieces: 250/100 = 2. On exit, i is the start
                // index of any remainder.
                for (i = 0; i < strData.Length / 100; i++)
                {
                    str = strData.Substring(i * 100, 100);
                    strArr.Add(str);
                }
                // Adds the tail only when the length is not a multiple of 100. Length 200 gives
                // exactly two pieces and skips this.
                if (i * 100 < strData.Length)
                {
                    str = strData.Substring(i * 100, strData.Length - i * 100);
                    strArr.Add(str);
                }
            }
            else
            {
                strArr.Add(strData);
            }

            encryptSK = "";
            //证书文件加密
            if (System.IO.File.Exists(strCertPath))
            {

                try
                {

                    ShowLog("\tHLJSHTCA使用软证书加密");

                    // Strips the PEM header, footer and every line break, leaving the bare base64
                    // that CreateCertificateBase64 expects.
                    string base64Encryer = System.IO.File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    base64Encryer = base64Encryer.Replace("\r", "");
                    base64Encryer = base64Encryer.Replace("\n", "");

                    // Uses the shared collection without a null check, so this path needs CAInit
                    // to have run. Otherwise the catch returns an empty string.
                    CertificateLib.CertificateXClass fileCer = (CertificateLib.CertificateXClass)CertificateCollectionX.CreateCertificateBase64(base64Encryer);
                    foreach (string newStrData in strArr)
                    {
                        // Each piece's ciphertext is followed by '★'. GetDecryptSK splits on this
                        // mark, so the separator must stay identical on both sides.
                        encryptSK = encryptSK + fileCer.PublicEncrypt(newStrData) + "★";
                    }
                    // Drops the final separator, so three pieces give "c1★c2★c3".
                    encryptSK = encryptSK.TrimEnd('★');

                    return encryptSK;
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HLJSHTCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            //CA锁加密
            else
            {
                try
                {
                    ShowLog("\tHLJSHTCA使用CA锁加密");
               
                    // Reloads the encryption certificate from the key on every call. The return
                    // value is ignored, so a failed load throws at EncCer and is logged.
                    InitEncCer();
                    foreach (string newStrData in strArr)
                    {
                        encryptSK = encryptSK + EncCer.PublicEncrypt(newStrData) + "★";
                    }
                    return encryptSK.TrimEnd('★');
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "HLJSHTCA读Key加密异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }


        /// <summary>
        /// 使用加密证书对数据进行解密
        /// </summary>
        /// <param name="strData"></param>
        /// <returns></returns>
        public override string GetDecryptSK(string strData)
        {
            string getstrdata = "";
            string result = "";
            byte[] outputb = null;

            try
            {
                InitEncCer();

                // Splitting on '★' undoes GetEncryptSK's join. Empty input yields one empty piece,
                // which is passed to PrivateDecrypt as is.
                string[] OrgstrData = strData.Split(new string[] { "★" }, StringSplitOptions.None);
                foreach (string str in OrgstrData)
                {
                    // Any piece that decrypts to an empty string makes the whole result empty, so
                    // a partial plaintext is never returned.
                    getstrdata = EncCer.PrivateDecrypt(str);
                    if (getstrdata == "")
                    {
                        return "";
                    }
                    else
                    {
                        // Each decrypted piece is treated as base64 of UTF-8 bytes. Pieces are
                        // decoded on their own and concatenated in order, and an empty byte array
                        // adds nothing.
                        outputb = Convert.FromBase64String(getstrdata);
                        if (outputb != null && outputb.Length != 0)
                        {
                            result += Encoding.UTF8.GetString(outputb);
                        }

                    } 
                }

                return result;

            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA数据解密异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        /// <summary>
        /// 为JS部分生成JS代码，主要是根据证书类型，自动生成JS调用指定签名证书、加密证书的方法部分，并传入JS指定。
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {

            StringBuilder sb = new StringBuilder();

            // The licence key and issuer below are spliced into single-quoted JavaScript literals,
            // so they must not contain a single quote or backslash.
            string License = ConfigurationManager.AppSettings["HLJSHTCALicenseKey"];
            string Issuser = GetIssuer();

            if (string.IsNullOrEmpty(License))
            {
                License = "YOUR_LICENSE_KEY";
            }


            // Page-level variables that the generated functions share. Both certificates must be
            // loaded with InitClientCert before any getter or SignData is used.
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");

            // Browser-side base64 decoder. It returns an empty string if the length is not a
            // multiple of 4 or any character is outside the alphabet. Output is a
            // byte-per-character string, which Decrypt below turns into text.
            sb.AppendLine("function decode64(input){ var keyStr = \"ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=\"; var output = ''; var chr1, chr2, chr3 = ''; var enc1, enc2, enc3, enc4 = ''; var i = 0; if (input.length % 4 != 0) { return ''; } var base64test = /[^A-Za-z0-9\\+\\/\\=]/g; if (base64test.exec(input)) { return '';} " +
                          "do { enc1 = keyStr.indexOf(input.charAt(i++)); enc2 = keyStr.indexOf(input.charAt(i++)); enc3 = keyStr.indexOf(input.charAt(i++)); enc4 = keyStr.indexOf(input.charAt(i++)); chr1 = (enc1 << 2) | (enc2 >> 4); chr2 = ((enc2 & 15) << 4) | (enc3 >> 2); chr3 = ((enc3 & 3) << 6) | enc4;  " +
                          "output = output + String.fromCharCode(chr1);  if (enc3 != 64) { output += String.fromCharCode(chr2); } if (enc4 != 64) { output += String.fromCharCode(chr3); } chr1 = chr2 = chr3 = '';enc1 = enc2 = enc3 = enc4 = ''; } while (i < input.length); return output;}"
                         );

            // Same settings as the C# InitSignCer. The difference is that a Load result other than
            // 1, including 0, opens the selection dialog.
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX')" +
                              ".Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX')" +
                              ".CF_KeyUsage = '32';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuser + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}" +
                              "catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}"
                         );

            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX')" +
                                 ".Quiet = 1;$$('CertificateCollectionX').CryptoInterface = 3; $$('CertificateCollectionX')" +
                                 ".CF_KeyUsage = '16';$$('CertificateCollectionX').CF_Issuer_Contains = '" + Issuser + "';$$('CertificateCollectionX').ProviderModuleName = 'SKF_USBKeyAPI_Alvorio.dll'; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}" +
                                 "catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}"
                         );

            // Loads the signing certificate, then the encryption certificate. Any failure is
            // turned into ThrowEx with a browser and driver message.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // Each getter reads the loaded certificate, writes the value into a page element whose
            // id starts with the literal [PID] text, and returns it.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber;$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var cn = SignCer.FriendlyName; $$('[PID]CN').value=cn; return cn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The licence call is skipped when the key is empty or the text 'null'. The serial is
            // then read with argument 4, the same as GetDeviceNumWithLic.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var licensekey = '" + License + "';if(licensekey!='null' && licensekey!='') $$('JSAx').XSAddAboutLicense('" + License + "'); var rtn= $$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");


            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) { try{$$('JSAx').XSAddAboutLicense('" + License + "'); var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn; }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Mirrors DataVerify. It returns false for empty inputs or an unparsed certificate,
            // and true only when PKCS1Verify returns 0.
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false;return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            // Client-side chunking into 100-character pieces joined by '★', for the same format
            // GetDecryptSK reads. The last piece always takes the rest of the string.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); var SingLstSingLst = new Array(); if(OrgData.length>100){ var Small ='';var i = 0; for(i;i<OrgData.length/100-1;i++){ Small = OrgData.substring(i * 100, i * 100+100); SingLstSingLst[i] = Small;} Small = OrgData.substring(i * 100, OrgData.length); SingLstSingLst[i] = Small;} else SingLstSingLst[0] = OrgData; var rtn =''; for (var j=0;j<SingLstSingLst.length;j++) {var rtn1 = EncCer.PublicEncrypt(SingLstSingLst[j]); rtn = rtn+rtn1+'★';} rtn = rtn.substring(0,rtn.length - 1); return rtn;} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            // Decryption mirrors GetDecryptSK. escape followed by decodeURIComponent turns
            // decode64's byte string into UTF-8 text. Any empty piece makes the whole result
            // empty.
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{if (JiaMiData == '')return '';InitEncCer();var OrgstrData = new Array(); OrgstrData = JiaMiData.split('★');var rtn = ''; var result = '';for (var i = 0; i< OrgstrData.length; i++){var basertn = EncCer.PrivateDecrypt(OrgstrData[i]);if (basertn == '')return '';else{rtn = decode64(basertn);if (rtn != '')result += decodeURIComponent(escape(rtn));else return '';}}return result;} catch(ex) { ThrowEx('解密过程出现异常');}}");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");


            return sb;

        }

        /// <summary>
        /// 组织html中所用锁的控件
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // The ids here are the names that the generated script looks up with
            // $$('CertificateCollectionX') and $$('JSAx'), so the two must stay in step.
            sb.AppendLine("<object classid='clsid:68210AC9-5DD1-45E1-AAC8-631FCB55456F' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine("<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");

            return sb;
        }

        /// <summary>
        /// 写入会被手动调用的JS代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            // Nothing is emitted for manually called script.
            StringBuilder sb = new StringBuilder();
            return sb;
        }

        /// <summary>
        /// 获取当前所需的控件类名
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// 证书类型字符串
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            // Fixed certificate-type text, separate from GetCerType's integer.
            return "2";
        }

        /// <summary>
        /// 获取设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            try
            {
                CertXClass certX = new CertXClass();
                // Creates a new device object on each call and reads slot 0's serial as text.
                // Errors are logged and rethrown instead of being turned into an empty string.
                return certX.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCApin码异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {

            }
        }

        /// <summary>
        /// 获取设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOcxToChen axOcxToChen = null;
            try
            {
                // The ActiveX wrapper is placed on an unshown Form between BeginInit and EndInit,
                // because it must be sited in a container before its methods can be called.
                axOcxToChen = new AxOcxToChen();
                axOcxToChen.BeginInit();
                Form o_form = new Form();
                o_form.Controls.Add(axOcxToChen);
                axOcxToChen.EndInit();

                // The licence is applied before ReadSerial(4). A null serial is returned as an
                // empty string, and errors are rethrown after logging.
                axOcxToChen.XSAddAboutLicense(lic);
                string rtn= axOcxToChen.ReadSerial(4);
                // The control is disposed only on success. If a call throws, the catch rethrows
                // without disposing it.
                axOcxToChen.Dispose();
                if (rtn == null)
                {
                    rtn = "";
                }
                return rtn;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "HLJSHTCA介质号读取异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                throw ex;
            }
            finally
            {

            }
        }
        /// <summary>
        /// Reports that no root-chain check is needed, which matches CheckCert always returning
        /// "1".
        /// </summary>
        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// 输入密码缓存
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {

            try
            {
                // Hosted on a hidden Form in the same way as GetDeviceNumWithLic. The result is 1
                // when the library accepts the PIN, 0 when it does not, and 2 when any exception
                // occurs.
                AxDocEdit axDocEditUserPin = new AxDocEdit();
                Form o_UserPinFrom = new Form();
                axDocEditUserPin.BeginInit();
                o_UserPinFrom.Controls.Add(axDocEditUserPin);
                axDocEditUserPin.EndInit();

                //输入密码通过的时候才返回1
                if (axDocEditUserPin.CheckUserPin(28, strPwd, "") == 1)
                {
                    return 1;
                }
                else
                {

                    return 0;
                }
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "pin码异常：" + ex.Message + Environment.NewLine + "HLJSHTCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// 获取证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            // Fixed certificate-type code.
            return 1;
        }
        /// <summary>
        /// 验证证书是否在CA根证书链里面
        /// </summary>
        /// <returns></returns>
        public override string CheckCert()
        {
            // Always "1", regardless of which certificate is loaded.
            return "1";
        }


        /// <summary>
        /// 获取证书验签用的到的信息
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Fixed sample set of original data, certificate and signature, all base64. The keys
            // are literal Chinese labels, so a lookup must use them exactly.
            return new Dictionary<string, string>()
            {
                {"数据原文","MQ=="},
                {"数据公钥","MIICtjCCAlugAwIBAgIIIBkSIwBFiBAwCgYIKoEcz1UBg3UwgdcxITAfBgNVBAMMGEhlaUxvbmdKaWFuZyBzZWN1cml0eSBDQTE9MDsGA1UECww0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDE9MDsGA1UECgw0SGVpTG9uZ0ppYW5nIFByb3ZpbmNpYWwgQ2VydGlmaWNhdGUgQXV0aG9yaXR5IGNvLkx0ZDEQMA4GA1UEBwwHSGFFckJpbjEVMBMGA1UECAwMSGVpTG9uZ0ppYW5nMQswCQYDVQQGEwJDTjAeFw0xOTEyMjMwNTI4NDBaFw0yMDEyMjMwNTI4NDBaMIGWMSswKQYDVQQDDCLlk4jlsJTmu6jlhazlhbHotYTmupDmnLrmnoTmtYvor5U0MRUwEwYDVQQLDAzmtYvor5XmnLrmnoQxFTATBgNVBAoMDOa1i+ivleWNleS9jTEVMBMGA1UEBwwM5ZOI5bCU5ruo5biCMRUwEwYDVQQIDAzpu5HpvpnmsZ/nnIExCzAJBgNVBAYTAkNOMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEA4Skcq9dlfJtNjy2Pc/Kj6iQ/7/j0oFf45XlVlpEmS8VeSUJ/RgkccMa5o2g98OsoShXwhQVW04B3Ulgj2U+YqNQME4wDAYDVR0PBAUDAwf/gDAdBgNVHQ4EFgQUS+OTGqlViYrncKCYBvmy+WHXx5YwHwYDVR0jBBgwFoAUatRNsGB4mnK3lePla18I5cxdEwMwCgYIKoEcz1UBg3UDSQAwRgIhALNCUCQrXCla41xOF0pmh8mqX0HB58w1E6yhOMlw4GMpAiEAxSHmFSwxfC3/jR3N7RLg2Puo7SNmuSdSLBy7y4aEZCA="},
                {"数据签名值","AAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAADPZrvIMq02I6aC5YWnrUjR6Y/ZySyq/cSZOeS/A0/N6wAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAAtVpaiskjTpa6+D8HMiE3JLNt6SJuiqiw21fijxONozQ="}
            };
        }

        /// <summary>
        /// CA提供者ID
        /// </summary>
        private string[] ProgIDS = new string[] {"",""};
    }
}
