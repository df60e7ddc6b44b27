/*
 * Adapts two COM components to the CommonCA driver interface. CAInit creates them by CLSID, and
 * every later server-side call reaches them through late-bound reflection. Before each operation
 * the server-side methods activate a component: AtvInit on PkiCom for certificate reading, signing
 * and verification, or Init on g4bpki for envelope encryption. They then read the signing or
 * encryption certificate from the key and cut fields out of the tagged text that GetCertInfo
 * returns, by searching for tag strings. Most methods log an exception through WriteLog and return
 * an empty string or zero instead of throwing. EpClientObj and EpClientJS emit browser markup and
 * script that embed the same two objects as PkiCom and g4bpki and repeat the same parsing on the
 * client.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Management;

namespace NorvoBex.GDTYCA
{
    /// <summary>
    /// GDTYCA驱动实现类
    /// </summary>
    class GDTYCAImp : CommonCA
    {
        /// <summary>
        /// Both entries are empty strings. GetProgID returns this array itself, not a copy, so a
        /// caller that changes an element changes what every later call returns.
        /// </summary>
        string[] ProgIDS = { "", "" };

        public override int CAType()
        {
            // Fixed identifier for this driver. The CAType argument passed to CAInit is never
            // compared with it.
            return 153;
        }

        /// <summary>
        /// Activation (AtvInit), certificate info (GetCertInfo), signing and verification go
        /// through this object. It is null before CAInit succeeds and after CAClose, so calls made
        /// then fail inside the catch blocks.
        /// </summary>
        object PkiCom;
        /// <summary>
        /// Init, certificate reading by index (GetCertEx) and the envelope seal/open calls go
        /// through this object. It is null before CAInit and after CAClose, the same as PkiCom.
        /// </summary>
        object g4bpki;

        public override int CAInit(int CAType)
        {
            try
            {
                // The CAType argument is not used. Returns 1 only when both instances are created.
                // If the second creation throws, PkiCom stays set, g4bpki stays null and 0 is
                // returned. The same two CLSIDs appear in EpClientObj, so server and browser talk
                // to the same components.
                Type pki = Type.GetTypeFromCLSID(new Guid("0DC9CA0C-ED42-4C87-A335-1B0BD043FC70"));
                PkiCom = Activator.CreateInstance(pki);
                g4bpki = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("A8019E30-7F4A-40D8-910D-02DC7E571A4E")));
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA驱动初始化异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns the shared field directly; see the note on ProgIDS.
        /// </summary>
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override void CAClose()
        {
            // Only the references are dropped here. Any later call dereferences null and ends in
            // its catch block, or reaches the caller, until CAInit runs again.
            PkiCom = null;
            g4bpki = null;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // The certificate arguments are ignored. Both initializations always run before
                // the check, and success means both results print as "0". For example, Init
                // returning 0 and AtvInit returning 5 gives 0.
                object initResult = g4bpki.GetType().InvokeMember("Init", BindingFlags.InvokeMethod, null, g4bpki, new object[] { });
                object atvInitResult = PkiCom.GetType().InvokeMember("AtvInit", BindingFlags.InvokeMethod, null, PkiCom, new object[] { });
                if (initResult.ToString() != "0" || atvInitResult.ToString() != "0")
                {
                    return 0;
                }
                return 1;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA证书初始化异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Gate used by the certificate, signing and verification methods, which go on only when
        /// this returns "0". Exceptions are not caught here; they reach the caller's catch block.
        /// </summary>
        public string AtvInit()
        {
            return PkiCom.GetType().InvokeMember("AtvInit", BindingFlags.InvokeMethod, null, PkiCom, new object[] { }).ToString();
        }

        /// <summary>
        /// Gate for the envelope methods GetEncryptSK and GetDecryptSK, with the same "0" rule as
        /// AtvInit.
        /// </summary>
        public string init()
        {
            return g4bpki.GetType().InvokeMember("Init", BindingFlags.InvokeMethod, null, g4bpki, new object[] { }).ToString(); ;
        }

        public string getSignCert()
        {
            // Index 0 yields the signing certificate text. GetCertSN, GetCertUnitName,
            // GetCertValidDate, GetCertDN and GetCertConext read it, and DataVerify falls back to
            // it.
            return g4bpki.GetType().InvokeMember("GetCertEx", BindingFlags.InvokeMethod, null, g4bpki, new object[] { 0 }).ToString();
        }

        public string getExCert()
        {
            // Index 1 yields the encryption certificate, used by GetCertEncrypt and by the
            // key-based branch of GetEncryptSK. The browser Encrypt script reads the same index.
            return g4bpki.GetType().InvokeMember("GetCertEx", BindingFlags.InvokeMethod, null, g4bpki, new object[] { 1 }).ToString(); ;
        }

        public override string GetCertSN()
        {
            try
            {
                if (AtvInit() != "0")
                {
                    return "";
                }
                string cert = getSignCert();
                // GetCertInfo turns the certificate text into tagged text. Each field is the text
                // between an opening and a closing tag.
                object certInfo = PkiCom.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, PkiCom, new object[] { cert });
                // 11 is the length of "<serialnum>". Example: "<serialnum>" at 20 and
                // "</serialnum>" at 37 give length 37-20-11=6, read from 31. If both tags are
                // missing the length is -11, Substring throws, and the catch returns "".
                int valueLength = certInfo.ToString().IndexOf("</serialnum>") - certInfo.ToString().IndexOf("<serialnum>") - 11;
                return certInfo.ToString().Substring(certInfo.ToString().IndexOf("<serialnum>") + 11, valueLength).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                if (AtvInit() != "0")
                {
                    return "";
                }
                string cert = getSignCert();
                object certInfo = PkiCom.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, PkiCom, new object[] { cert });
                // This reads the second dn_cn element: each IndexOf restarts just past the first
                // match, 7 being the length of "<dn_cn>". Example: a second "<dn_cn>" at 300 and a
                // second "</dn_cn>" at 310 give start 307 and length 3. The browser
                // ClientSignCertCN script makes the same search.
                int valueLength = certInfo.ToString().IndexOf("</dn_cn>", certInfo.ToString().IndexOf("</dn_cn>") + 7) - (certInfo.ToString().IndexOf("<dn_cn>", certInfo.ToString().IndexOf("<dn_cn>") + 7) + 7);
                object result = certInfo.ToString().Substring(certInfo.ToString().IndexOf("<dn_cn>", certInfo.ToString().IndexOf("<dn_cn>") + 7) + 7, valueLength);
                // When the second CN value is empty, the second dn_o element is used instead,
                // found by the same restart-after-first search; 6 is the length of "<dn_o>".
                if (result.ToString() == "" || result.ToString() == null)
                {
                    valueLength = certInfo.ToString().IndexOf("</dn_o>", certInfo.ToString().IndexOf("</dn_o>") + 6) - (certInfo.ToString().IndexOf("<dn_o>", certInfo.ToString().IndexOf("<dn_o>") + 6) + 6);
                    result = certInfo.ToString().Substring(certInfo.ToString().IndexOf("<dn_o>", certInfo.ToString().IndexOf("<dn_o>") + 6) + 6, valueLength);
                }
                return result.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (AtvInit() != "0")
                {
                    return "";
                }
                string cert = getSignCert();
                object certInfo = PkiCom.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, PkiCom, new object[] { cert });
                // 10 is the length of "<notafter>"; the value between the tags is read as in
                // GetCertSN.
                int valueLength = certInfo.ToString().IndexOf("</notafter>") - certInfo.ToString().IndexOf("<notafter>") - 10;
                // The year and month markers become hyphens and the day marker is removed, so text
                // shaped Y年M月D日 comes back as Y-M-D. The browser CertYouXiaoQi script does the
                // same replacements.
                return certInfo.ToString().Substring(certInfo.ToString().IndexOf("<notafter>") + 10, valueLength).Replace("年", "-").Replace("月", "-").Replace("日", "");
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// WhichDN is not used; the same full string is returned for any argument.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                if (AtvInit() != "0")
                {
                    return "";
                }
                string cert = getSignCert();
                object certInfo = PkiCom.GetType().InvokeMember("GetCertInfo", BindingFlags.InvokeMethod, null, PkiCom, new object[] { cert });
                // Unlike GetCertUnitName, every field here comes from the first occurrence of its
                // tag; 6 and 7 are the tag lengths. A missing tag makes one Substring throw, so
                // the whole result becomes "".
                int num_C = certInfo.ToString().IndexOf("</dn_c>") - certInfo.ToString().IndexOf("<dn_c>") - 6;
                string c = certInfo.ToString().Substring(certInfo.ToString().IndexOf("<dn_c>") + 6, num_C);

                int num_S = certInfo.ToString().IndexOf("</dn_s>") - certInfo.ToString().IndexOf("<dn_s>") - 6;
                string s = certInfo.ToString().Substring(certInfo.ToString().IndexOf("<dn_s>") + 6, num_S);

                int num_L = certInfo.ToString().IndexOf("</dn_l>") - certInfo.ToString().IndexOf("<dn_l>") - 6;
                string l = certInfo.ToString().Substring(certInfo.ToString().IndexOf("<dn_l>") + 6, num_L);

                int num_O = certInfo.ToString().IndexOf("</dn_o>") - certInfo.ToString().IndexOf("<dn_o>") - 6;
                string o = certInfo.ToString().Substring(certInfo.ToString().IndexOf("<dn_o>") + 6, num_O);

                int num_OU = certInfo.ToString().IndexOf("</dn_ou>") - certInfo.ToString().IndexOf("<dn_ou>") - 7;
                string ou = certInfo.ToString().Substring(certInfo.ToString().IndexOf("<dn_ou>") + 7, num_OU);

                int num_CN = certInfo.ToString().IndexOf("</dn_cn>") - certInfo.ToString().IndexOf("<dn_cn>") - 7;
                string cn = certInfo.ToString().Substring(certInfo.ToString().IndexOf("<dn_cn>") + 7, num_CN);
                // Fields are joined in CN, OU, O, L, S, C order with two spaces between them. This
                // is the same string the browser Bfjg script builds.
                return "CN=" + cn + "  " + "OU=" + ou + "  " + "O=" + o + "  " + "L=" + l + "  " + "S=" + s + "  " + "C=" + c;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                if (AtvInit() != "0")
                {
                    return "";
                }
                // The signing certificate text is returned exactly as GetCertEx gives it.
                return getSignCert();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (AtvInit() != "0")
                {
                    return "";
                }
                // nDigest is ignored; the constants 32772 and 0 are passed on every call, matching
                // the browser SignData script. An activation failure or an exception both give "".
                object result = PkiCom.GetType().InvokeMember("SignData", BindingFlags.InvokeMethod, null, PkiCom, new object[] { strData, (int)32772, (int)0 });
                return result.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA签名异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        /// <summary>
        /// nDigest, strAddress, intPort and intSerVerify are not used. The algorithm constants are
        /// the same as in SignData.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                if (AtvInit() != "0")
                {
                    return "";
                }
                string CeriData = string.IsNullOrEmpty(strCer) ? getSignCert() : strCer;
                // The certificate passed to VerifySign is strCer, or the signing certificate read
                // from the key when strCer is empty. The result is the component's own return
                // value, turned into a string.
                object result = PkiCom.GetType().InvokeMember("VerifySign", BindingFlags.InvokeMethod, null, PkiCom, new object[] { CeriData, strOrgData, StrDs, (int)32772, (int)0 });
                return result.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA验签异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                // An exception returns "0", while a failed activation returns "". Callers see
                // both. In the browser VerifyData script a VerifySign result of 1 is treated as
                // success.
                return "0";
            }
        }

        /// <summary>
        /// All arguments are ignored and no component is called.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            //不开放服务端验签接口
            return "0";
        }

        public override string GetCertEncrypt()
        {
            try
            {
                if (AtvInit() != "0")
                {
                    return "";
                }
                // This reads index 1 of GetCertEx, the encryption certificate, not the signing
                // certificate.
                string cert = getExCert();
                return cert;
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }

        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // This gate sits outside any try. An exception from Init, such as one thrown when
            // CAInit has not run, reaches the caller without being logged.
            if (init() != "0")
            {
                return "";
            }

            string encryptData = "";
            // An existing file at strCertPath supplies the certificate. Otherwise the encryption
            // certificate is read from the key.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tGDTYCA使用软证书加密");
                // The PEM armour lines and all CR/LF characters are removed, so only the base64
                // body is passed on. Example: the three lines BEGIN, "MIIB", END become "MIIB".
                string cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");
                try
                {
                    // SealEnvelope receives the certificate, the constant 26115, the data and the
                    // still-empty encryptData. Its return value is not checked. The envelope comes
                    // from the separate GetEnvelope call that follows, the same order as the
                    // browser Encrypt script.
                    g4bpki.GetType().InvokeMember("SealEnvelope", BindingFlags.InvokeMethod, null, g4bpki, new object[] { cert, (int)26115, strData, encryptData });
                    encryptData = g4bpki.GetType().InvokeMember("GetEnvelope", BindingFlags.InvokeMethod, null, g4bpki, new object[] { }).ToString();
                    return encryptData;
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "GDTYCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tGDTYCA使用CA锁加密");
                string cert = "";
                try
                {
                    // Same seal-then-GetEnvelope sequence as the file branch. getExCert is inside
                    // the try, so a failed key read is logged and gives "".
                    cert = getExCert();
                    g4bpki.GetType().InvokeMember("SealEnvelope", BindingFlags.InvokeMethod, null, g4bpki, new object[] { cert, (int)26115, strData, encryptData });
                    encryptData = g4bpki.GetType().InvokeMember("GetEnvelope", BindingFlags.InvokeMethod, null, g4bpki, new object[] { }).ToString();
                    return encryptData;
                }
                catch (Exception ex)
                {
                    WriteLog(CABase.LogLevel.Error, "GDTYCA读Key加密异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Here the Init gate is inside the try, so a failure is logged, unlike in
                // GetEncryptSK.
                if (init() != "0")
                {
                    return "";
                }
                string decryptedData = "";
                // OpenEnvelope must return "0". The decrypted text is then fetched by a separate
                // GetDecryptData call, the same order as the browser Decrypt script.
                object openResult = g4bpki.GetType().InvokeMember("OpenEnvelope", BindingFlags.InvokeMethod, null, g4bpki, new object[] { strData, decryptedData });
                if (openResult.ToString().ToString() != "0")
                {
                    return "";
                }
                object result = g4bpki.GetType().InvokeMember("GetDecryptData", BindingFlags.InvokeMethod, null, g4bpki, new object[] { });                
                return result.ToString();
            }
            catch (Exception ex)
            {
                WriteLog(CABase.LogLevel.Error, "GDTYCA数据解密异常：" + ex.Message + Environment.NewLine + "GDTYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            // Each AppendLine adds one script function. GetCert activates PkiCom, then maps
            // certType 1 to GetCert(2) and 2 to GetCert(1), and gives null for any other value.
            // The prototype methods parse GetCertInfo output with the same tag offsets as the
            // server methods and write their results into page elements whose ids start with the
            // literal [PID]. Signing and verification use PkiCom, with SignData calling Logout
            // after signing; encryption and decryption use g4bpki.
            StringBuilder js = new StringBuilder();

            #region 公共函数

            //获取私钥操作对象
            js.AppendLine("function GetCert(certType){var rt= $$('PkiCom').AtvInit();if (rt!=0){alert('证联数字证书客户端初始化错误！请确认是否已经正常安装证联数字证书客户端。');return null;}" +
                                                "if(certType==1){return $$('PkiCom').GetCert(2);}else if(certType==2){return $$('PkiCom').GetCert(1);}else{return null;}}");

            //初始化客户端CA控件
            js.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            //获取证书信息
            js.AppendLine("function GetCertInfo(base64cert){var rt= $$('PkiCom').AtvInit();if (rt!=0){alert('证联数字证书客户端初始化错误！请确认是否已经正常安装证联数字证书客户端。');return null;}return $$('PkiCom').GetCertInfo(base64cert);}");

            //设置时选择证书对话框
            js.AppendLine("function InitDialogMode(){try{}catch(ex){ThrowEx('初始化证书选择模式失败！');}}");

            #endregion

            #region 客户端CA控件接口实现

            //1.获取签名证书序列号
            js.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var cert=GetCert(1);var certInfo=GetCertInfo(cert);var rtn = certInfo.substring(certInfo.indexOf('<serialnum>')+11,certInfo.indexOf('</serialnum>'));$$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            //2.获取签名证书使用者
            js.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cert=GetCert(1);var certInfo=GetCertInfo(cert);var str=certInfo.substring(certInfo.indexOf('<dn_cn>',certInfo.indexOf('<dn_cn>')+7)+7,certInfo.indexOf('</dn_cn>',certInfo.indexOf('</dn_cn>')+8));if(str==''||str==null){str=certInfo.substring(certInfo.indexOf('<dn_o>',certInfo.indexOf('<dn_o>')+6)+6,certInfo.indexOf('</dn_o>',certInfo.indexOf('</dn_o>')+7));}$$('[PID]CN').value=str;return str;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            //3.获取签名证书公钥
            js.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = GetCert(1);$$('[PID]PublicKey').value=rtn;return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");

            //4.获取加密证书公钥
            js.AppendLine("EpCaObj.prototype.EncCert = function(){try{ var rtn = GetCert(2);$$('[PID]EPublicKey').value=rtn;return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");

            //5.获取设备唯一标识符
            js.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = '';$$('[PID]DeviceNum').value=rtn;return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            //6.获取签名证书密钥标识符
            js.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var cert=GetCert(1);var certInfo=GetCertInfo(cert);var str=certInfo.substring(certInfo.indexOf('主体密钥标识符')+32,certInfo.indexOf('主体密钥标识符')+32+100);str=str.split('<')[0];$$('[PID]CK').value=str;return str;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            //7.获取签章信息
            js.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = '';$$('[PID]QZ').value=rtn;return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            //8.获取证书有效期至
            js.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var certInfo=GetCertInfo(GetCert(1));var after=certInfo.substring(certInfo.indexOf('<notafter>')+10,certInfo.indexOf('</notafter>'));after=after.replace('年','-');after=after.replace('月','-');after=after.replace('日','');$$('[PID]YXQ').value=after;return after;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            //9.基于Base64的串签名
            js.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{$$('[PID]OrgData').value=OrgData;var rt= $$('PkiCom').AtvInit();if (rt!=0){alert('证联数字证书客户端初始化错误！请确认是否已经正常安装证联数字证书客户端。');return null;}var signValue = $$('PkiCom').SignData(OrgData,32772,0);$$('PkiCom').Logout();$$('[PID]DS').value=signValue;return signValue;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");

            //10.基于Base64的串验签
            js.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData,SingCerInfo,SinInfo){try{var rt= $$('PkiCom').AtvInit();if (rt!=0){alert('证联数字证书客户端初始化错误！请确认是否已经正常安装证联数字证书客户端。');return null;}var visign =$$('PkiCom').VerifySign(SingCerInfo,OrgData,SinInfo,32772,0);if(visign==1){return 'true';}else{return 'false'}}catch(ex){ThrowEx('数据验签出现异常!');}}");

            //11.基于Base64接口实现文本数据的加密
            js.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{var ret = -1;ret = $$('g4bpki').Init();if (ret !=0) {alert('pkiapi初始化失败');return ret;}var envelope = '';var outBase64Cert = $$('g4bpki').GetCertEx(1);ret = $$('g4bpki').SealEnvelope(outBase64Cert,26115,OrgData,envelope);envelope = $$('g4bpki').GetEnvelope();return envelope;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!')}}");

            //12.基于Base64接口实现文本数据的解密
            js.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{var ret = -1;ret = $$('g4bpki').Init();if (ret !=0) {alert('pkiapi初始化失败');return ret;}var inData =JiaMiData ;var decryptdata = '';ret = $$('g4bpki').OpenEnvelope(JiaMiData,decryptdata);if(ret!=0){return '';}decryptdata = $$('g4bpki').GetDecryptData();return decryptdata;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

            //13.个人密码输入类
            js.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            //14.证书颁发者
            js.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var cert=GetCert(1);var certInfo=GetCertInfo(cert);var c=certInfo.substring(certInfo.indexOf('<dn_c>')+6,certInfo.indexOf('</dn_c>'));var s=certInfo.substring(certInfo.indexOf('<dn_s>')+6,certInfo.indexOf('</dn_s>'));var l=certInfo.substring(certInfo.indexOf('<dn_l>')+6,certInfo.indexOf('</dn_l>'));var o=certInfo.substring(certInfo.indexOf('<dn_o>')+6,certInfo.indexOf('</dn_o>'));var ou=certInfo.substring(certInfo.indexOf('<dn_ou>')+7,certInfo.indexOf('</dn_ou>'));var cn=certInfo.substring(certInfo.indexOf('<dn_cn>')+7,certInfo.indexOf('</dn_cn>'));var banfa='CN='+cn+'  OU='+ou+'  O='+o+'  L='+l+'  S='+s+'  C='+c;return banfa;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // In the script, DeviceNum and QianZhangInfo always produce empty strings, CheckPin
            // always returns 1, and InitClientCert always returns true.
            return js;

            #endregion
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder html = new StringBuilder();
            // Zero-size object elements with the same CLSIDs that CAInit uses. Their ids, PkiCom
            // and g4bpki, are the names the emitted script looks up with $$.
            html.AppendLine("<object classid='clsid:0DC9CA0C-ED42-4C87-A335-1B0BD043FC70' width='0' height='0' id='PkiCom' ></object>");
            html.AppendLine("<object classid='clsid:A8019E30-7F4A-40D8-910D-02DC7E571A4E' width='0' height='0' id='g4bpki' ></object>");

            return html;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // No extra script is emitted for this driver.
            return new StringBuilder();
        }

        /// <summary>
        /// 返回在线客户端锁的驱动名
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "2";
        }

        public override int CheckUserPin(string strPwd)
        {
            // The PIN is not checked and no component is called; the fixed value 2 is returned for
            // any input.
            return 2;
        }

        /// <summary>
        /// 返回1表示使用CA证书，2表示客户端证书
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        public override string GetDeviceNum()
        {
            // Always empty, matching the browser DeviceNum script.
            return "";
        }

        /// <summary>
        /// 统一收集线上支付接口需要的验签参数。第一个参数为：数据原文；第二个参数为：数据公钥;第三个参数为：数据签名值 
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Built fresh on each call from literal strings. Nothing is read from the key or the
            // components, so the values are the same whatever key is inserted.
            Dictionary<string, string> ds = new Dictionary<string, string>();
            ds.Add("数据原文", "MQ==");
            ds.Add("数据公钥", "MIID4jCCA0ugAwIBAgIPBwACIBcHBxEAAAAIFohSMA0GCSqGSIb3DQEBBQUAMIIBJDENMAsGA1UEBh4EAEMATjEbMBkGA1UECB4SAEcAdQBhAG4AZwBkAG8AbgBnMRswGQYDVQQHHhIARwB1AGEAbgBnAHoAaABvAHUxPTA7BgNVBAoeNABHAEQAQwBBACAAQwBlAHIAdABpAGYAaQBjAGEAdABlACAAQQB1AHQAaABvAHIAaQB0AHkxRzBFBgNVBAsePgBHAHUAYQBuAGcAZABvAG4AZwAgAEMAZQByAHQAaQBmAGkAYwBhAHQAZQAgAEEAdQB0AGgAbwByAGkAdAB5MVEwTwYDVQQDHkgARwBEAEMAQQAgAEcAdQBhAG4AZwBkAG8AbgBnACAAQwBlAHIAdABpAGYAaQBjAGEAdABlACAAQQB1AHQAaABvAHIAaQB0AHkwHhcNMTcwNzA2MTYwMDAwWhcNMTgwMTA2MTYwMDAwWjCBijENMAsGA1UEBh4EAEMATjEPMA0GA1UECB4GXn9OHHcBMQ8wDQYDVQQHHgZef13eXgIxITAfBgNVBAoeGILPXd6R0Wg8mN5ZKQBSAFMAQW1Li9UANTERMA8GA1UECx4IAEcARABDAEExITAfBgNVBAMeGILPXd6R0Wg8mN5ZKQBSAFMAQW1Li9UANTCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA2xkdye2oaf9EEeg873OA1624u5qxZhGYJoBX6SZ754svGdbmQikLdvohM1DY71T7A2Igm9J4NujzEVIRTb2MqjerFNhMrGojNMmbkK1QmTizuCUKNowPMzPlnzk6qRJRsuLTJe5d0e51zeZSNDksxMP9RV2k2n/Lq1+ON2qbim0CAwEAAaOBrDCBqTAfBgNVHSMEGDAWgBR3QwkQ9xWLOrAR0kx7B5QE8BRURjAdBgNVHQ4EFgQUDJEV8FUgWmEcOwHL5UkjUWhghMowCwYDVR0PBAQDAgbAMBUGBSpWCwcDBAwTCjIwMTcwNzA3MDUwJAYGKlYLB4F/BBoMGOS9m+WxseWFrOWFsei1hOa6kOa1i+ivlTAdBgUqVhUBAwQUDBIwMDcwMjIwMTcwNzA3NDE1ODUwDQYJKoZIhvcNAQEFBQADgYEAGZ0sd8EvRyiIM3RTs0ir5uEDvGzEwxAamgHrIDdKCDnSi0xzXud6N7GDdLhm8LVHkh8OHsx1+DyEO+zqQTzOdCdj+wzuYbM2XHlMGNTVAqgnmmYCKaI26kbKhHEL8EuscKGz575jDMkrmjuiKF+50gIS9RpgibDbDVW4QGJvrcE=");
            ds.Add("数据签名值", "IJmVDqK1ZWwdrQbTwfQOq+fd8dz0I4sJjJaMpEHL/jqyaxQiRUR1lZpuyubvnmKKGC8e62XqwrfEKyN6Wg1babu6r/nD6ajYolspgDuJxHwiM8CladvjzFc46kAlbL1+Xz6rFsJbeXRcx9CWs4LqkKwT69EJLLAn18w32B/Mc5g=");

            return ds;
        }
    }
}
