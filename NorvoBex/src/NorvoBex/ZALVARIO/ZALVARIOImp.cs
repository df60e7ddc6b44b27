/*
 * Adapts one certificate-key driver to the CommonCA contract in two ways: it calls a COM crypto
 * object late-bound through reflection, and it emits the HTML object tags and JavaScript that
 * drive the same controls in the browser. CAInit creates the COM instance that the certificate,
 * signing, verification and encryption methods share. CertInit, or the first SignData or
 * GetEncryptSK call, selects the signing and encryption certificates and caches the outcome in two
 * fields. CAClose clears those fields together with the instance. Most driver failures are logged
 * and turned into an empty string or zero. Device-number and PIN checks instead host separate
 * ActiveX controls inside a new Form.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Timers;
using AxIWEBOALib;
using System.Text;
using System.IO;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml.Serialization;
using AxiSignaturePortalLib;
namespace NorvoBex.ZALVARIO
{
    class ZALVARIOImp : CommonCA
    {
        public ZALVARIOImp()
        { }
        /// <summary>
        /// Late-bound COM instance used by the certificate, sign, verify and encrypt methods. It is
        /// null before CAInit and after CAClose; those methods then hit an exception that their
        /// catch turns into an empty or zero result, except DataVerifyOnServer, which recreates it.
        /// </summary>
        object CryptoAgent;
        /// <summary>
        /// GetProgID hands out this same array instance, so a caller that writes into it changes
        /// what later calls see.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };//驱动对象

        public override int CAType()
        {
            return 55;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Creates the driver from its class ID. Returns 1 on success; otherwise it logs and
        /// returns 0 and leaves CryptoAgent as it was.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // This class ID must match the CryptoAgent object tag in EpClientObj and the lazy
                // creation in DataVerifyOnServer, because all three address the same driver.
                Type mytype = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                CryptoAgent = Activator.CreateInstance(mytype);

                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO驱动初始化异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Drops the instance and clears both selection caches, so the next CertInit or SignData
        /// selects certificates again; afterwards only DataVerifyOnServer recreates the driver on
        /// its own.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        /// <summary>
        /// Cached result of selecting the signing certificate. Once true, CertInit and SignData
        /// skip selection until CAClose resets it.
        /// </summary>
        bool Istrue = false;
        /// <summary>
        /// Cached string returned by selecting the encryption certificate. An empty value counts as
        /// not yet selected, so CertInit and GetEncryptSK retry on each call until a non-empty
        /// value comes back.
        /// </summary>
        string Istrue1 = "";
        /// <summary>
        /// Sets the CSP name on every call, then selects the signing and encryption certificates
        /// with the same OU filter, each only while its cache is unset. The return value reflects
        /// only the signing selection: a true signing result with an empty encryption result still
        /// returns 1, and an exception at any step returns 0.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                object ret1 = CryptoAgent.GetType().InvokeMember("SetSM2CSPName", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "HSIC SKF CSP For HD Provider" }).ToString();
                // These two checks let repeated CertInit calls reuse an earlier selection; only a
                // false or empty result leads to another driver call.
                if (!Istrue)
                {
                    // Convert.ToBoolean turns the driver's return value into the cached flag; a
                    // value it cannot convert throws and is reported through the catch with a
                    // result of 0.
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "OU=sharesunsm2", "", "" }));
                }

                if (string.IsNullOrEmpty(Istrue1))
                {
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "OU=sharesunsm2", "", "" }).ToString();
                }
                return Istrue ? 1 : 0;
            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO证书初始化异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Reads the serial number of the selected signing certificate; the browser
                // ClientSignCertSN script reads the same field.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO证书获取序列号异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                // The subject CN is split on '@' and the unit name is picked by prefix. For
                // example, "041@x@Unit" starts with 041 and yields field 2, "Unit", while
                // "p@Unit@z" yields field 1, "Unit". A null CN or one with too few '@' parts
                // throws, and the catch returns an empty string. The browser ClientSignCertCN
                // applies the same rule, so change both together.
                object ret = CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" });
                if (ret.ToString().StartsWith("041"))
                {

                    return ret.ToString().Split('@')[2];
                }
                else
                {
                    return ret.ToString().Split('@')[1];

                }

            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO证书获取单位名称异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Returns the driver's end-of-validity text in whatever format the driver
                // supplies; no parsing happens here.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeTo" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // Returns the issuer DN of the signing certificate, the same field the browser
                // Bfjg function reads.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // Returns the signing certificate content as the driver encodes it; GetCertEncrypt
                // reads the same field from the encryption certificate.
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The selection here uses an empty filter, unlike the OU filter in CertInit. If
                // SignData runs first, the selection made without a filter is the one cached for
                // later calls.
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }

                // Produces a PKCS#7 signature of strData, passing SHA-1 as the digest name and
                // false as the third argument. The browser SignData makes the same call, so server
                // and client signatures are built with matching settings. On failure the original
                // text is logged and an empty string is returned.
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", false }).ToString();

            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO签名异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The argument order is signature, algorithm name, original text. The result maps
                // to "1" when the driver reports true and "0" when it reports false or throws; the
                // failure log also records the certificate and the signature.
                bool i = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "SM2", strOrgData }));
                if (i)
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
                ShowLog("ZALVARIO验签异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Creates the driver when CAInit was never called or CAClose cleared it. The new
                // instance stays in CryptoAgent for later calls.
                if (CryptoAgent == null)
                {
                    Type mytype = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                    CryptoAgent = Activator.CreateInstance(mytype);
                }
                // The codes here run opposite to DataVerify: "0" means the signature verified, and
                // "1" means it did not or an exception occurred. Errors go to WriteLog at error
                // level rather than ShowLog.
                bool i = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Ds, "SM2", OrgDate }));
                if (i)
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
                
            }
            catch (Exception ex)
            {

                WriteLog(LogLevel.Error, "ZALVARIO服务器验签异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return "1";
            }

        }

        public override string GetCertEncrypt()
        {
            try
            {
                // Reads the content of the encryption certificate; that certificate is selected by
                // CertInit or GetEncryptSK, not here.
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encryptData;

            // The path is chosen by whether strCertPath names an existing file: a file supplies a
            // PEM certificate to encrypt to, and otherwise the encryption certificate on the key
            // is used. A null or empty path makes File.Exists false and takes the key path. Both
            // paths build a CMS envelope with RC4 as the content cipher name and return an empty
            // string after logging on failure.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tZALVARIO使用软证书加密");
                // Removes the PEM header and footer, then every CR and LF, leaving only the Base64
                // body on one line. For example, a three-line PEM becomes just its middle line.
                String sertStr1 = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");


                sertStr1 = sertStr1.Replace("\r", "");
                sertStr1 = sertStr1.Replace("\n", "");
                try
                {
                    // Selection uses an empty filter here, whereas CertInit uses the OU filter.
                    // Whichever runs first with a non-empty result fixes the cached encryption
                    // certificate.
                    if (string.IsNullOrEmpty(Istrue1))
                    {

                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                    }


                    // Passes the cleaned certificate text, SM2 as the key algorithm name, the
                    // data, and RC4 as the content cipher name.
                    encryptData = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { sertStr1, "SM2", strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("ZALVARIO证书公钥加密异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }
            else
            {
                ShowLog("\tZALVARIO使用CA锁加密");
                try
                {
                    if (string.IsNullOrEmpty(Istrue1))
                    {

                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                    }

                    // Encrypts to the encryption certificate already selected on the key; only the
                    // data and the cipher name are passed.
                    encryptData = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {
                    ShowLog("ZALVARIO读Key加密异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                    return "";
                }
            }

            return encryptData;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Opens a CMS envelope, passing SM2 as the algorithm name. Unlike the browser
                // Decrypt function, no CSP name is set immediately before this call.
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", System.Reflection.BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SM2" }).ToString();
                
            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO数据解密异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// 返回客户端签署系统签名用脚本
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // Both branches define the same global flags, helpers and EpCaObj prototype methods.
            // The custom-layout branch only returns values, while the other branch also writes
            // each result into page fields whose ids begin with the literal [PID] token. The
            // scripts reach CryptoAgent, pObj and pExt by the ids that EpClientObj emits.
            StringBuilder Rtn = new StringBuilder();
            if (this.UseCustomLayOut)
            {


                // Browser-side copies of the two selection caches. They live as long as the page,
                // so SignInit and EncryInit select each certificate once and retry only after a
                // failed selection, which also raises ThrowEx.
                Rtn.AppendLine("var istrue =false;var istrue1='';");
                Rtn.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                Rtn.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                // Adds startWith to every string. It returns false when the prefix is null, empty
                // or longer than the string, or when the string is empty, and true when the
                // leading characters match. For example, '041@a'.startWith('041') is true and
                // '04'.startWith('041') is false.
                Rtn.AppendLine("String.prototype.startWith=function(s){ if(s==null||s==\"\"||this.length==0||s.length>this.length) return false; if(this.substr(0,s.length)==s) return true; else return false; return true; }");
                // Sets the fixed CSP name before the first signing selection; a missing or failing
                // object surfaces here as a thrown message about the browser and driver
                // installation.
                Rtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CryptoAgent').SetSM2CSPName('HSIC SKF CSP For HD Provider');SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                Rtn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // Same '@'-field rule as GetCertUnitName on the server: prefix 041 takes field 2,
                // anything else takes field 1.
                Rtn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');if(cn.toString().startWith(\"041\")) return cn.split('@')[2]; else return cn.split('@')[1];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

                Rtn.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                // EncryInit runs first, so reading the encryption certificate also selects it if
                // no earlier call did.
                Rtn.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // The device number uses the same WebGetKeySn call that GetDeviceNum makes on the
                // server.
                Rtn.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");


                Rtn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

               
                // SignInit runs first, so a page that skipped InitClientCert still selects a
                // signing certificate before signing.
                Rtn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                Rtn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // Sets the CSP name again before opening the envelope, and on failure appends the
                // driver's error description to the message.
                Rtn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CryptoAgent').SetSM2CSPName('HSIC SKF CSP For HD Provider');return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

                Rtn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Reads seals from pObj only when LoadSignature(true) returns a falsy value. An xh
                // of -1 takes every seal; any other value takes only the seal at that index. Each
                // seal appends 'n-name@@@image|||' with a one-based n. The image drops its first
                // 65 characters, goes through WebBase64Decode with the seal's SerialNumber, and is
                // re-encoded with the standard Base64 alphabet. The trailing separator is cut only
                // above 10 characters: 'AB' and 'XYZ' give '1-AB@@@XYZ|||' (13) and return
                // '1-AB@@@XYZ'.
                Rtn.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");

                // Uses the same fixed first argument and CSP name as CheckUserPin on the server,
                // through the iWebOA object.
                Rtn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'HSIC SKF CSP For HD Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                Rtn.AppendLine("var istrue =false;var istrue1='';");
                Rtn.AppendLine("function SignInit(){if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}");
                Rtn.AppendLine("function EncryInit(){if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}");
                Rtn.AppendLine("String.prototype.startWith=function(s){ if(s==null||s==\"\"||this.length==0||s.length>this.length) return false; if(this.substr(0,s.length)==s) return true; else return false; return true; }");
                Rtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CryptoAgent').SetSM2CSPName('HSIC SKF CSP For HD Provider');SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Writes the serial number into the [PID]SN field before returning it; the getters
                // that follow do the same for the CN, PublicKey, EPublicKey, DeviceNum, CK, QZ and
                // YXQ fields.
                Rtn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN'); var rtn = ''; if(cn.toString().startWith('041')) rtn = cn.split('@')[2]; else rtn =  cn.split('@')[1]; $$('[PID]CN').value=rtn;return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn1 = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn1;return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn2 = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn2;return rtn2;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn3 =$$('pExt').WebGetKeySn(); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value=''; return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn4 = ReadSealInfo(-1);$$('[PID]QZ').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

                Rtn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn5 = $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");$$('[PID]YXQ').value=rtn5;return rtn5; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                // Stores the original text in [PID]OrgData before signing and the signature in
                // [PID]DS after, so a failed signing leaves the text field filled and DS
                // unchanged.
                Rtn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn6 = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);$$('[PID]DS').value=rtn6; return rtn6;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");

                Rtn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                Rtn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CryptoAgent').SetSM2CSPName('HSIC SKF CSP For HD Provider');return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

                Rtn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

                Rtn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'HSIC SKF CSP For HD Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // ReadSealInfo sits at a different place in each branch; function declarations are
                // hoisted in the script, so the order has no effect on callers.
                Rtn.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }

            return Rtn;
        }

        /// <summary>
        /// 返回客户端驱动对象
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Emits zero-size object tags whose ids are the names the EpClientJS script looks up.
            // CryptoAgent carries the same class ID that CAInit creates on the server, pObj serves
            // ReadSealInfo, and pExt serves DeviceNum.
            StringBuilder Rtn = new StringBuilder();
            Rtn.AppendLine("<object classid='clsid:111F41A3-6D87-406C-941E-0275B5BFEBB9' width='0' height='0' id='CryptoAgent' ></object>");
            Rtn.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");

            Rtn.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return Rtn;

        }

        public override string EpClientAxdName()
        {
            return "";

        }
        /// <summary>
        /// 通过脚本获取驱动对象信息脚本
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {

            // Returns an empty builder, so this method contributes no script.
            return new StringBuilder();
        }

        /// <summary>
        /// 表单数据用存储类型
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";//GNCA证书类型
        }

        /// <summary>
        /// 校验证书用户密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            try
            {
                // Creates the DocEdit control and adds it to a new Form between BeginInit and
                // EndInit before calling it. It then checks strPwd with the same fixed first
                // argument and CSP name as the browser CheckPin and returns the control's result
                // unchanged. Any exception is logged and yields 0.
                AxIWEBOALib.AxDocEdit ax = new AxIWEBOALib.AxDocEdit();
                Form frm = new Form();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                frm.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
                return ax.CheckUserPin(19, strPwd, "HSIC SKF CSP For HD Provider");
            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO驱动密码校验失败：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return 0;
            }
            finally
            {
            }
        }

        /// <summary>
        /// 获取硬件设备号
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {

            AxiSignaturePortalLib.AxiSignaturePortal axiSign = null;
            try
            {
                // Assigned before BeginInit so that the finally block can dispose the control even
                // if initialization throws. The hosting steps mirror CheckUserPin.
                axiSign = new AxiSignaturePortalLib.AxiSignaturePortal();
                ((System.ComponentModel.ISupportInitialize)(axiSign)).BeginInit();
                Form frm = new Form();
                frm.Controls.Add(axiSign);

                ((System.ComponentModel.ISupportInitialize)(axiSign)).EndInit();

                // This call comes before the key serial number is read.
                axiSign.WebShowInternalMsg(false);

                // A null or empty serial and any exception both produce an empty string, so
                // callers cannot tell a missing key from a driver error by the result alone.
                string DeviceNum = axiSign.WebGetKeySn();
                if (!string.IsNullOrEmpty(DeviceNum))
                {
                    return DeviceNum;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception ex)
            {
                ShowLog("ZALVARIO驱动获取硬件介质号异常：" + ex.Message + Environment.NewLine + "ZALVARIO错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {
                if (axiSign != null)
                {
                    axiSign.Dispose();
                }
            }


        }

        /// <summary>
        /// CA证书类型
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// 签章获取验签接口使用（可返回原文DN编码格式信息、签名结果及可用于上层正确验签的原文基础编码格式数据）
        /// </summary>
        /// <returns></returns>
        public override Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary of three fixed Base64 values, keyed by original data,
            // certificate and signature value. Nothing is read from the driver, so every call
            // returns the same entries.
            Dictionary<string, string> Rtn = new Dictionary<string, string>();
            //原文
            Rtn.Add("数据原文", "MQ==");
            // These literals are returned exactly as written. Dictionary.Add throws on a duplicate
            // key, so each of the three keys must stay distinct.
            Rtn.Add("数据公钥", "MIICwDCCAmWgAwIBAgIFEAFDd1IwDAYIKoEcz1UBg3UFADBcMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRswGQYDVQQDDBJDRkNBIFRFU1QgU00yIE9DQTEwHhcNMTUwOTAxMDE1NTIyWhcNMTgwOTAxMDE1NTIyWjCBhDELMAkGA1UEBhMCQ04xEDAOBgNVBAoMB09DQTFTTTIxFDASBgNVBAsMC3NoYXJlc3Vuc20yMRkwFwYDVQQLDBBPcmdhbml6YXRpb25hbC0yMTIwMAYDVQQDDCllcG9pbnRA5rWL6K+V5Y2V5L2N5LmZQDQzMjA1ODI3MDQwNjg3MjJAMTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABCH0rsFTBEtSL38x6FtvsS6H4UDePGvKOdn1V5DpgwSCt2Rnx0xWegGbmnsSdBmPtGA5/pINz1LfyOWdocSB3RGjgegwgeUwHwYDVR0jBBgwFoAUa/4Y2o9COqa4bbMuiIM6NKLBMOEwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vdWNybC5jZmNhLmNvbS5jbi9TTTIvY3JsOTAxLmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFNl9/VlZFFgD2MH1GHj061PywvdgMBMGA1UdJQQMMAoGCCsGAQUFBwMCMAwGCCqBHM9VAYN1BQADRwAwRAIgar4nK+2sv376nLzG0nGpyv1kQwg6HOEKmtw0pHc1brgCIFQ4uJ0yBVnhBnYVLYSNzU7FzdXZDSCgpB2WNmNAw/7s");
            //驱动生成签名值
            Rtn.Add("数据签名值", "MIID0gYKKoEcz1UGAQQCAqCCA8IwggO+AgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIICxDCCAsAwggJloAMCAQICBRABQ3dSMAwGCCqBHM9VAYN1BQAwXDELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEbMBkGA1UEAwwSQ0ZDQSBURVNUIFNNMiBPQ0ExMB4XDTE1MDkwMTAxNTUyMloXDTE4MDkwMTAxNTUyMlowgYQxCzAJBgNVBAYTAkNOMRAwDgYDVQQKDAdPQ0ExU00yMRQwEgYDVQQLDAtzaGFyZXN1bnNtMjEZMBcGA1UECwwQT3JnYW5pemF0aW9uYWwtMjEyMDAGA1UEAwwpZXBvaW50QOa1i+ivleWNleS9jeS5mUA0MzIwNTgyNzA0MDY4NzIyQDEwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAAQh9K7BUwRLUi9/Mehbb7Euh+FA3jxryjnZ9VeQ6YMEgrdkZ8dMVnoBm5p7EnQZj7RgOf6SDc9S38jlnaHEgd0Ro4HoMIHlMB8GA1UdIwQYMBaAFGv+GNqPQjqmuG2zLoiDOjSiwTDhMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wNwYDVR0fBDAwLjAsoCqgKIYmaHR0cDovL3VjcmwuY2ZjYS5jb20uY24vU00yL2NybDkwMS5jcmwwCwYDVR0PBAQDAgPIMB0GA1UdDgQWBBTZff1ZWRRYA9jB9Rh49OtT8sL3YDATBgNVHSUEDDAKBggrBgEFBQcDAjAMBggqgRzPVQGDdQUAA0cAMEQCIGq+JyvtrL9++py8xtJxqcr9ZEMIOhzhCprcNKR3NW64AiBUOLidMgVZ4QZ2FS2Ejc1Oxc3V2Q0goKQdljZjQMP+7DGB0jCBzwIBATBlMFwxCzAJBgNVBAYTAkNOMTAwLgYDVQQKDCdDaGluYSBGaW5hbmNpYWwgQ2VydGlmaWNhdGlvbiBBdXRob3JpdHkxGzAZBgNVBAMMEkNGQ0EgVEVTVCBTTTIgT0NBMQIFEAFDd1IwDAYIKoEcz1UBgxEFADANBgkqgRzPVQGCLQEFAARGMEQCIEP8gMV4I+1FaapQskiwSj4SLGkX/rz7Hymvbr2y5r6pAiAlA0+X2s55L75nLYj/2VWn3kVvY4AZXJbiDCwIiDRLVA==");
            return Rtn;
        }
    }
}
