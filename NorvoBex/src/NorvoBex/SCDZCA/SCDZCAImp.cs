/*
 * Wraps a COM signing component, created by CLSID, behind the CommonCA contract. CAInit stores the
 * instance in the shared signx field, registers a license and loads a CA module list. Most later
 * certificate, sign, verify, encrypt and decrypt calls then invoke a named method on that same
 * object through late-bound reflection. Nearly every such call catches exceptions, writes an error
 * log and returns an empty string, "0" or 0 instead of throwing, so callers must test for those
 * values. CAInit must run before the others; after CAClose those calls fall through to the
 * fallback values until CAInit runs again. The EpClient methods emit HTML object tags and
 * JavaScript that drive the same component in the browser, under the element ids the tags declare.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace NorvoBex.SCDZCA
{
    /// <summary>
    /// Several overrides return fixed values or empty results without touching signx, so only the
    /// reflective members depend on CAInit having succeeded.
    /// </summary>
    class SCDZCAImp : CommonCA
    {
        /// <summary>
        /// Used only by CAInit on the server side; EpClientJS instead reads the SCDZLicenseKey app
        /// setting, so the server and browser paths do not necessarily use the same key.
        /// </summary>
        private string strSCDZLicenseKey = @"YOUR_LICENSE_KEY";

        /// <summary>
        /// Late-bound COM instance shared by all reflective calls. It is null before CAInit and
        /// after CAClose, so any call made then throws NullReferenceException inside its try block
        /// and returns that method's fallback value.
        /// </summary>
        private object signx;

        /// <summary>
        /// GetProgID hands out this same array instance on every call, so a caller that writes into
        /// it changes what later callers receive.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        
        public override int CAType() {
            return 83;
        }
        /// <summary>
        /// Returns 1 on success and 0 on any failure. GetTypeFromCLSID yields a type even when the
        /// class is not registered; the failure then surfaces from CreateInstance as a
        /// COMException, which the catch turns into 0.
        /// </summary>
        public override int CAInit( int CAType ){
           
            try
            {
                // Same CLSID as the CAx object tag written by EpClientObj, so server and browser
                // drive one component.
                Type t = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(t);
                // The license is registered before the module list is requested, the same order
                // the generated InitClientCert script uses.
                signx.GetType().InvokeMember("AddLicense", BindingFlags.InvokeMethod, null,
                            signx, new object[] { strSCDZLicenseKey });
                signx.GetType().InvokeMember("GetCAModule", BindingFlags.InvokeMethod, null,
                                signx, new object[] { "http://203.0.113.10:9890/calist/CaList" });
                // If AddLicense or GetCAModule throws, signx has already been assigned and stays
                // set even though 0 is returned.
                return 1;
            }
            catch(Exception ex){
                WriteLog(LogLevel.Error, "SCDZCA驱动初始化异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string[] GetProgID() {
           return ProgIDS;
        }
        /// <summary>
        /// Only drops the reference; a later CAInit creates a fresh instance and registers the
        /// license again.
        /// </summary>
        public override void CAClose() {
            signx = null;
        }
        /// <summary>
        /// Repeats the module-list request and treats any non-empty string result as success. If
        /// the component returns null, ToString throws, and the catch plus the final return give 0.
        /// </summary>
        public override int CertInit( int CertType, string szSignCert, string szEncCert ){
            try
            {
                string strCNSZ = signx.GetType().InvokeMember("GetCAModule", BindingFlags.InvokeMethod, null,
                            signx, new object[] { "http://203.0.113.10:9890/calist/CaList" }).ToString();
                if (!string.IsNullOrEmpty(strCNSZ))
                    return 1;
                else
                    return 0;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCDZCA证书初始化异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
            }
            return 0;
        }
        /// <summary>
        /// Passing null as the argument array calls the component method with no parameters. A null
        /// result makes ToString throw, which is logged and turned into an empty string, as in the
        /// getters below.
        /// </summary>
        public override string GetCertSN() {
            try
            {
                return signx.GetType().InvokeMember("ESSClientSignCertSN", BindingFlags.InvokeMethod, null,
                            signx, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCDZCA证书获取序列号异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }
        /// <summary>
        /// Splits the common name on '@' and keeps the third field, matching the browser
        /// ClientSignCertCN script. For example, "x@y@Unit@z" gives "Unit"; a name with fewer than
        /// three fields throws IndexOutOfRangeException, which is logged, and "" is returned.
        /// </summary>
        public override string GetCertUnitName() {
            try
            {
                return signx.GetType().InvokeMember("ESSClientSignCertCN", BindingFlags.InvokeMethod, null,
                            signx, null).ToString().Split('@')[2].ToString(); ;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCDZCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }
        /// <summary>
        /// Returns the deadline exactly as the component formats it; no date parsing happens here.
        /// </summary>
        public override string GetCertValidDate() {
            try
            {
                return signx.GetType().InvokeMember("ESSGetCertDeadline", BindingFlags.InvokeMethod, null,
                            signx, null).ToString(); 
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCDZCA证书获取证书有效期异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }
        /// <summary>
        /// Every path returns the issuer text from the component or "" on failure.
        /// </summary>
        public override string GetCertDN( string WhichDN ) {
            try
            {
                return signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null,
                            signx, null).ToString(); ;
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCDZCA证书获取证书颁发者异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }
        /// <summary>
        /// Returns the same signing-certificate text that SignData fetches before signing.
        /// </summary>
        public override string GetCertConext() {
            try
            {
                return signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null,
                            signx, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCDZCA证书获取签名证书公钥异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }
        /// <summary>
        /// Reads the signing certificate first and then signs with it, so a missing device fails at
        /// the first call. The constants 0 and 1 are the same ones the browser SignData script
        /// passes.
        /// </summary>
        public override string SignData( string strData, short nDigest ) {
            try
            {
                string sign_cert = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null,
                            signx, null).ToString();
                return signx.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null,
                            signx, new object[] { strData, sign_cert, 0, 1 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCDZCA签名异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace + "签名原文：" + strData);
            }
            return "";
        }

        /// <summary>
        /// Returns "1" or "0" as strings. Convert.ToBoolean maps a boolean result directly and a
        /// numeric result as nonzero-is-true. A string result other than "True" or "False" (for
        /// example "1") throws FormatException and yields "0". Because exceptions also give "0", a
        /// "0" does not tell a bad signature from a failed call.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                bool ssll = Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null,
                            signx, new object[] { strOrgData, StrDs, 0 }));
                if (ssll)
                    return "1";
                else
                    return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCDZCA验签异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Returns "0" without contacting the component or any server.
        /// </summary>
        public override string DataVerifyOnServer( string OrgDate, string Cer, string Ds ) {
            return "0";
        }
        /// <summary>
        /// Reads the encryption certificate from the device, which is the certificate the
        /// device-key branch of GetEncryptSK encrypts to.
        /// </summary>
        public override string GetCertEncrypt() {
           
            try
            {
                return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null,
                            signx, null).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCDZCA证书获取加密证书公钥异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }

        /// <summary>
        /// Envelopes strData either to a certificate read from a file, when strCertPath names an
        /// existing file, or to the encryption certificate read from the device. Both branches pass
        /// 0 as the last argument and return "" if the component call fails. File.ReadAllText runs
        /// outside the try block, so a read error reaches the caller instead of being logged.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encData;
            // File.Exists returns false for null, empty or invalid paths, so those inputs fall
            // through to the device-key branch.
            if (System.IO.File.Exists(strCertPath)) //使用证书
            {
                ShowLog("\tSCDZCA使用软证书加密");
                // Reduces a PEM file to its bare base64 body. For example, "-----BEGIN
                // CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----\r\n" becomes "MIIB". The
                // later "\r" and "\n" removals handle files that do not use Windows line endings.
                string strCert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                strCert = strCert.Replace("\r", "");
                strCert = strCert.Replace("\n", "");
                try
                {
                    encData = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null,
                             signx, new object[] { strData, strCert, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCDZCA证书公钥加密异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
                    encData = "";
                }
            }
            else       //不使用证书
            {
                ShowLog("\tSCDZCA使用CA锁加密");
                try
                {
                    // Reading the certificate and enveloping share one try block, so a failure in
                    // either step gives "".
                    string strEncCer = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null,
                            signx, null).ToString();
                    encData = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null,
                            signx, new object[] { strData, strEncCer, 0 }).ToString();
                }
                catch (Exception ex)
                {
                    WriteLog(LogLevel.Error, "SCDZCA读Key加密异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
                    encData = "";
                }
            }
            return encData;
        }
        /// <summary>
        /// Decrypts with the key held by the device. The constant 0 matches the second argument of
        /// the browser Decrypt script.
        /// </summary>
        public override string GetDecryptSK( string strData ) {
            try
            {
                return signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null,
                            signx, new object[] { strData, 0 }).ToString();
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "SCDZCA数据解密异常：" + ex.Message + Environment.NewLine + "SCDZCA错误堆栈为：" + ex.StackTrace);
            }
            return "";
        }
        /// <summary>
        /// Builds JavaScript that defines methods on EpCaObj.prototype. Each method wraps one or
        /// two calls on the CAx or JSAx element and reports failures through ThrowEx with a
        /// user-facing message. Config values are spliced into single-quoted JavaScript literals,
        /// so they must not contain a single quote or a line break.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            // AppSettings returns null for a missing key, and string concatenation then inserts
            // nothing, so the generated AddLicense call receives an empty literal.
            string SCDZLicenseKey = System.Configuration.ConfigurationManager
                                    .AppSettings["SCDZLicenseKey"];
            StringBuilder sruUseJS = new StringBuilder();
            // When UseCustomLayOut is true, the functions only return component values. Otherwise
            // most getters and SignData also copy their results into page fields whose ids are the
            // literal token [PID] followed by a suffix, such as [PID]SN or [PID]DS; this method
            // emits that token unchanged.
            if (UseCustomLayOut)
            {
                // Used only by the generated Decrypt function, which reloads the module list from
                // this address before each decryption and alerts when the result is empty.
                string CAVerifyURL = System.Configuration.ConfigurationManager
                                            .AppSettings["CAVerifyURL"];
                //客户端证书初始化
                sruUseJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  $$('CAx').AddLicense('" + SCDZLicenseKey + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/CaList'); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //客户端签名证书序列号
                sruUseJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CAx').ESSClientSignCertSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //客户端CN
                sruUseJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN(); rtn = rtn.split('@')[2]; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //客户端签名证书
                sruUseJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return  $$('CAx').ESSSignCert();}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                //客户端加密证书
                sruUseJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('CAx').ESSEncCert(); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //设备唯一标识符
                sruUseJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('JSAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //证书唯一标识符
                sruUseJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('CAx').ESSCertSubjectKeyID(); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //有效期
                sruUseJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CAx').ESSGetCertDeadline();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //签章
                sruUseJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('JSAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //源签名(二进制)
                sruUseJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //源验签 3个参数
                sruUseJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                //源签名(文件)   
                sruUseJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSSignData(hashvalue, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                //源签名(文件) 3个参数
                sruUseJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSVerifyData(hashvalue, SinInfo, 0); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                //加密
                sruUseJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                //解密
                sruUseJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').GetCAModule('" + CAVerifyURL + "');var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn=='') alert('解密失败！'); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                // The browser PIN check returns 1 without calling the component, while the
                // server-side CheckUserPin returns 2.
                sruUseJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

                //证书颁发者
                sruUseJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertIssuer();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            }
            else
            {
                //此地址用于解密动态取得个人私钥
                string CAVerifyURL = System.Configuration.ConfigurationManager
                            .AppSettings["CAVerifyURL"];
                //客户端证书初始化
                sruUseJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{  $$('CAx').AddLicense('" + SCDZLicenseKey + "'); $$('CAx').GetCAModule('http://203.0.113.10:9890/calist/CaList'); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                //客户端证书序列号
                sruUseJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSClientSignCertSN();$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                //客户端CN
                sruUseJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN().split('@')[2];$$('[PID]CN').value=rtn; if (rtn.length==0) alert(\"单位名称获取失败\"); else return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                //客户端签名证书
                sruUseJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                //客户端加密证书
                sruUseJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert();$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                //设备唯一标识符
                sruUseJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('JSAx').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                //证书唯一标识符
                sruUseJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                //有效期
                sruUseJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                //签章
                sruUseJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                //源签名(二进制)
                sruUseJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                //源验签 3个参数
                sruUseJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                //源签名(文件)
                sruUseJS.AppendLine("EpCaObj.prototype.SignFile = function (FilePath) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSSignData(hashvalue, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('文件签名出现异常，请检查锁是否插好!');}}");
                //源签名(文件) 3个参数
                sruUseJS.AppendLine("EpCaObj.prototype.VerifyFile = function (FilePath, SingCerInfo, SinInfo) {try{ var hashvalue=$$('iWebOA').HashFile(FilePath); return $$('CAx').ESSVerifyData(hashvalue, SinInfo, 0); }catch(ex){ThrowEx('文件验签出现异常!');}}");
                //加密
                sruUseJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                //后台证书系统解密
                sruUseJS.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ $$('CAx').GetCAModule('" + CAVerifyURL + "');var rtn = $$('CAx').ESSEnvelopDecData(JiaMiData, 0); if(rtn=='') alert('解密失败！'); return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");

                // Same PIN stub as the custom-layout branch; the VerifyData, SignFile, VerifyFile
                // and Encrypt functions in this branch write no page fields.
                sruUseJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

                //证书颁发者
                sruUseJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertIssuer();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            }
            // Returns a new builder on each call, so callers can append to it freely.
            return sruUseJS;
        }
        /// <summary>
        /// Declares the two zero-size ActiveX objects whose ids, CAx and JSAx, are the names the
        /// generated scripts look up with $$. Both scripts depend on these tags being on the page.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strOBject = new StringBuilder();
            strOBject.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            strOBject.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return strOBject;
        }

        /// <summary>
        /// Emits no extra script, so callers get an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        /// <summary>
        /// Supplies no control name; callers receive an empty string.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Returns the constant "1" regardless of device or certificate state.
        /// </summary>
        public override string ZhengShuType()
        {
            return "1";
        }

        /// <summary>
        /// Returns the constant 2 for every password; the PIN is never passed to the component.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        /// <summary>
        /// Fixed value; it does not depend on signx or on CAInit having run.
        /// </summary>
        public override int GetCerType() { return 1; }

        /// <summary>
        /// Builds a new dictionary on each call holding three fixed base64 samples, keyed in
        /// Chinese as original data, certificate public key and signature value. These match
        /// DataVerify's strOrgData, strCer and StrDs inputs.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>(){
            {"数据原文","MQ==" },
            {"数据公钥","MIIDvTCCAyagAwIBAgIQeTkXir/3guoQ/LbdVDiPZzANBgkqhkiG9w0BAQUFADAqMQswCQYDVQQGEwJDTjEbMBkGA1UEChMSQ0ZDQSBPcGVyYXRpb24gQ0EyMB4XDTE3MDUxNzA3MzExN1oXDTE4MDUxNzA3MzExN1owgbAxCzAJBgNVBAYTAkNOMRswGQYDVQQKExJDRkNBIE9wZXJhdGlvbiBDQTIxEjAQBgNVBAsTCXNoYXJlIHN1bjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMVMwUQYDVQQDHkoAMAA0ADEAQAAwADQAMQAxADMAMgAzADEAOQA5ADQAMAAzADAAOAA1ADgAMwA4AEBowG1Li6SLwQBAADAAMAAwADAAMAAwADAAMzCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEA5ZguuaiRoK2iq/vSZOH+53s+3/FNEonPJ5b7ysVDAbFLOAnJuZ/UeTAKCjrHBPCLFNegr0vo8hGeJWCV4f7BpblEHPrGvSHeILym/zxYaDG2JGKYJnGgk9uzQF+4G6yTuC+Tf22Fs80YBDwv9+ARZFlwIuOc5Chq+OeXh0+oMkMCAwEAAaOCAVswggFXMB8GA1UdIwQYMBaAFPCN7bNBu/vvCB5VAsMxN+88FE7NMB0GA1UdDgQWBBQZ6+KfYkRs3x15S53lh5OCsbtX1DALBgNVHQ8EBAMCB4AwDAYDVR0TBAUwAwEBADCB+QYDVR0fBIHxMIHuMFSgUqBQpE4wTDELMAkGA1UEBhMCQ04xGzAZBgNVBAoTEkNGQ0EgT3BlcmF0aW9uIENBMjEMMAoGA1UECxMDQ1JMMRIwEAYDVQQDEwljcmwxMDNfODcwgZWggZKggY+GgYxsZGFwOi8vY2VydDg2My5jZmNhLmNvbS5jbjozODkvQ049Y3JsMTAzXzg3LE9VPUNSTCxPPUNGQ0EgT3BlcmF0aW9uIENBMixDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDANBgkqhkiG9w0BAQUFAAOBgQCjtbh34BNNB41Ng3arsOxk8ZPsEB9GLh946i3DHzTB5szRUf0pC4lpJ+0aPPMt8wbXBS6+6VY5OXUwo7MrFk81uwTbUYkV5rx00FL0Zew7Dd0VamYYMeBO//V6I3HiwL1NqhBLEww+11mmZxbHouhhpl18XzUvapxrma0F2eYhUw=="},
            {"数据签名值","RidhsKibrdKwDNqJlRQJ2weQI2LxKqdcqo4+LRfl1ngWJJIOJdTShMOLGzUxoSTqU8nGMAtpkRJ/U5a5mX/NzfFQiYJpyZ/+sFJJzyU8IlvIybkR95CD6X6jjmXqxzX+7R2qwi0RZGvtitSCiG89G/M8r4H1cFllJvw4zFpg2Jw="}};
        }
    }
}
