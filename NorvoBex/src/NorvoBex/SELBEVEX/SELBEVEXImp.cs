/*
 * Wraps a COM signing component, created from a fixed class id, behind the CommonCA contract, and
 * also emits the browser markup and script that drive the same component on the client. CAInit
 * creates the instance into the shared signx field and CAClose drops it. The certificate, signing,
 * verification and envelope methods reach that field through late-bound InvokeMember calls, so
 * CAInit must run first; DataVerifyOnServer is the exception and creates the instance itself when
 * the field is null. Most of these methods catch any exception, write it to the log and return a
 * neutral value such as an empty string, "0" or "1" instead of throwing. EpClientObj and
 * EpClientJS work as a pair: the first emits object tags with ids CAx and JSAx, and the second
 * defines EpCaObj prototype methods that look up those ids.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;
using System.Text;
using System.Reflection;

namespace NorvoBex.SELBEVEX
{
    /// <summary>
    /// 作废，具体咨询CA组
    /// </summary>
    [Obsolete("作废，具体咨询CA组")]
    class SELBEVEXImp : CommonCA
    {
        /// <summary>
        /// Returned by reference from GetProgID, so a caller that writes into the array changes
        /// what later calls see.
        /// </summary>
        private string[] ProgIDS = { "", "" };

        /// <summary>
        /// Late-bound COM instance. It is null before CAInit, after a failed CAInit and after
        /// CAClose; methods that read it then throw inside their try blocks and fall back to their
        /// default return value.
        /// </summary>
        private object signx;
        public override int CAType()
        {
            // Fixed type code reported to callers; CAInit receives a CAType argument but never
            // compares it with this value.
            return 75;
        }
        public override int CAInit(int CAType)
        {
            try
            {
                // Resolves the registered COM class by its class id. The same id appears in the
                // CAx object tag from EpClientObj, so the server and the browser use one component
                // type. A failure to resolve or instantiate is caught below and turns into 0.
                Type signxType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                signx = Activator.CreateInstance(signxType);
                return 1;
            }
            catch (Exception e)
            {
                // Logs the message and stack and reports 0; signx keeps its previous value, which
                // is null when the first call fails.
                this.WriteLog(LogLevel.Error, "SELBEVEX驱动初始化异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        public override void CAClose()
        {
            // Only drops the reference; nothing is released explicitly, so the COM object stays
            // alive until the runtime collects it. Until CAInit runs again, any later call except
            // DataVerifyOnServer ends in its fallback value.
            signx = null;
        }

        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // No certificate is selected here: the parameters are ignored and the result is 1
                // for any input, so this try block never reaches its catch.
                return 1;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX证书初始化异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // If the member returns null, ToString throws and lands in the catch, which gives
                // an empty string, just as a null signx does.
                return signx.GetType().InvokeMember("ESSClientSignCertSN", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX证书获取序列号异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertUnitName()
        {
            try
            {
                string cn = signx.GetType().InvokeMember("ESSClientSignCertCN", BindingFlags.InvokeMethod, null, signx, null).ToString();
                // The subject common name is read first. When the upper-cased issuer contains the
                // literal tested here, the name is treated as '@'-separated and its third field is
                // returned, so "a@b@Unit@c" yields "Unit". A name with fewer than three fields
                // makes the index throw, which the catch turns into an empty string.
                if (signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString().ToUpper().Contains("CFCA"))
                    return cn.Split('@')[2];
                else
                    return cn;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX证书获取单位名称异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                // Returned exactly as the component formats it; no date parsing happens here.
                return signx.GetType().InvokeMember("ESSGetCertDeadline", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX证书获取证书有效期异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertDN(string WhichDN)
        {
            try
            {
                // WhichDN is not consulted: the issuer string comes back for every argument value.
                return signx.GetType().InvokeMember("ESSGetCertIssuer", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX证书获取证书颁发者异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            try
            {
                // The signing certificate text from the key; SignData reads the same member again
                // before it signs.
                return signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX证书获取签名证书公钥异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {
                // The signer certificate is fetched fresh on each call. It is passed into the
                // signing member with the same two fixed trailing arguments that the browser
                // SignData script uses; nDigest is not forwarded.
                string strCer = signx.GetType().InvokeMember("ESSSignCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                string signature = signx.GetType().InvokeMember("ESSSignData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, strCer, 0, 1 }).ToString();
                return signature;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX签名异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace + "签名原文：" + strData);
                return "";
            }
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // Only the original data, the signature and a fixed 0 are passed; strCer, nDigest
                // and the server address, port and flag are ignored. Convert.ToBoolean treats a
                // null result as false. A value it cannot convert throws into the catch, which
                // reports "0".
                bool success = Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new object[] { strOrgData, StrDs, 0 }));
                // Here "1" means success and "0" means failure, the opposite encoding from
                // DataVerifyOnServer.
                if (success)
                    return "1";
                return "0";
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX验签异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Unlike the other methods, this one does not depend on CAInit. A missing instance
                // is created here and kept in signx for later calls, so calling this after CAClose
                // leaves an instance alive again.
                if (signx == null)
                {
                    Type signxType = Type.GetTypeFromCLSID(new Guid("42C168BC-7070-4734-8877-DA5C3447E7E2"));
                    signx = Activator.CreateInstance(signxType);
                }
                bool success = Convert.ToBoolean(signx.GetType().InvokeMember("ESSVerifyData", BindingFlags.InvokeMethod, null, signx, new object[] { OrgDate, Ds, 0 }));
                // Success maps to "0", while a failed check or any exception maps to "1".
                if (success)
                    return "0";
                else
                    return "1";
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX服务器验签异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                return "1";
            }
        }

        public override string GetCertEncrypt()
        {
            try
            {
                // The encryption certificate from the key; GetEncryptSK falls back to this same
                // member when no certificate file exists.
                return signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX证书获取加密证书公钥异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string ret = "";
            // A path to an existing file selects the software-certificate route. Any other value,
            // including null or a missing file, uses the encryption certificate on the key.
            if (File.Exists(strCertPath))
            {
                ShowLog("\tSELBEVEX使用软证书加密");
                // Turns a PEM file into bare base64 by removing the BEGIN and END lines, then
                // CRLF, lone CR and lone LF, so a body split into 64-character lines becomes one
                // continuous string. The file is read outside the try, so an I/O exception here
                // reaches the caller instead of the log.
                string cert = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                cert = cert.Replace("\r", "");
                cert = cert.Replace("\n", "");
                try
                {
                    // Envelopes the data to the file's certificate with a fixed trailing 0, the
                    // same call shape used by the key route below and by the browser Encrypt
                    // script.
                    string envelope = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, cert, 0 }).ToString();
                    ret = envelope;
                }
                catch (Exception e)
                {
                    this.WriteLog(LogLevel.Error, "SELBEVEX证书公钥加密异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                    ret = "";
                }
            }
            else
            {
                ShowLog("\tSELBEVEX使用CA锁加密");
                try
                {
                    // Two component calls in order: the encryption certificate is read from the
                    // key, then the envelope is built for it; a failure in either one empties the
                    // result.
                    var cert = signx.GetType().InvokeMember("ESSEncCert", BindingFlags.InvokeMethod, null, signx, null).ToString();
                    string envelope = signx.GetType().InvokeMember("ESSEnvelopEncData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, cert, 0 }).ToString();
                    ret = envelope;
                }
                catch (Exception e)
                {
                    this.WriteLog(LogLevel.Error, "SELBEVEX读Key加密异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                    ret = "";
                }
            }
            return ret;
        }

        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Passes the envelope and a fixed 0 to the component. An empty result signals
                // failure, which the caller cannot tell apart from an envelope that decrypts to
                // empty text.
                string decrypted = signx.GetType().InvokeMember("ESSEnvelopDecData", BindingFlags.InvokeMethod, null, signx, new object[] { strData, 0 }).ToString();
                return decrypted;
            }
            catch (Exception e)
            {
                this.WriteLog(LogLevel.Error, "SELBEVEX数据解密异常：" + e.Message + Environment.NewLine + "SELBEVEX错误堆栈为：" + e.StackTrace);
                return "";
            }
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // Both branches define the same prototype methods with the same component calls. The
            // non-custom branch also copies most read values, plus the data passed to SignData and
            // its result, into page elements whose ids begin with the literal [PID] token.
            if (UseCustomLayOut)
            {
                // Read from the application settings on every call and inserted into the script as
                // a quoted literal. A missing key yields null, which string concatenation turns
                // into an empty literal.
                var caVerifyUrl = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').GetCAModule('" + caVerifyUrl + "'); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CAx').ESSClientSignCertSN(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ return $$('CAx').ESSClientSignCertCN(); }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ return  $$('CAx').ESSSignCert();}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ return $$('CAx').ESSEncCert(); }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                // DeviceNum and QianZhangInfo call the JSAx object rather than CAx, so both object
                // tags from EpClientObj must be on the page.
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ return $$('JSAx').ReadSerial(-1);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return $$('CAx').ESSCertSubjectKeyID(); }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CAx').ESSGetCertDeadline();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // The xh argument is not passed on; ReadSealInfo is called without arguments.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ return $$('JSAx').ReadSealInfo(); }catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // Mirrors the server-side SignData: the signer certificate is read from the key
                // inside the same expression and passed with the trailing 0 and 1.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CAx').ESSEnvelopDecData(JiaMiData, 0); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // CheckPin resolves to 1 without touching the component, so the browser script
                // never checks a PIN.
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertIssuer();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            }
            else
            {
                var caVerifyUrl = System.Configuration.ConfigurationManager.AppSettings["CAVerifyURL"];

                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('CAx').GetCAModule('" + caVerifyUrl + "'); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // Makes the same call as the custom branch, but the result is also written into
                // the element with id [PID]SN before it is returned.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CAx').ESSClientSignCertSN();$$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = $$('CAx').ESSClientSignCertCN();$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = $$('CAx').ESSSignCert();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = $$('CAx').ESSEncCert();$$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('JSAx').ReadSerial(-1); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = $$('CAx').ESSCertSubjectKeyID();$$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = $$('CAx').ESSGetCertDeadline();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function (xh) {try{ var rtn = $$('JSAx').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // The original text is written into [PID]OrgData before signing, so that field is
                // set even if signing then throws; the signature reaches [PID]DS only on success.
                sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = $$('CAx').ESSSignData(OrgData, $$('CAx').ESSSignCert(), 0, 1);$$('[PID]DS').value=rtn; return rtn; }catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CAx').ESSVerifyData(OrgData, SinInfo, 0); }catch(ex){ThrowEx('数据验签出现异常!');}}");
                sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('CAx').ESSEnvelopEncData(OrgData, $$('CAx').ESSEncCert(), 0);} catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
                sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CAx').ESSEnvelopDecData(JiaMiData, 0); }catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CAx').ESSGetCertIssuer();}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            }
            return sb;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            // Zero-sized object tags. CAx uses the class id that CAInit also creates, and JSAx
            // uses a second id; both ids must match the $$('CAx') and $$('JSAx') lookups in
            // EpClientJS.
            sb.AppendLine("<object classid='CLSID:42C168BC-7070-4734-8877-DA5C3447E7E2' width='0' height='0' id='CAx'></object>");
            sb.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='JSAx' ></object>");
            return sb;
        }

        public override StringBuilder EpClientJS4JS()
        {
            // Returns an empty builder, so this method contributes no extra script.
            return new StringBuilder();
        }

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
            // Returns 2 for any password without contacting the component; strPwd is not used.
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call with the same three fixed entries, keyed by
            // Chinese labels for original data, public key certificate and signature value.
            // Nothing is read from the component.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIIEFzCCAv+gAwIBAgIFEWMYEVkwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0xODA0MDIwMzI3MDlaFw0yMzA0MDIwMzI3MDlaMIGCMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEOMAwGA1UECxMFVW5pdHMxOTA3BgNVBAMMMDA0MUBOMTIzNDU2Nzg5MDEyMzQ1Njc4QOa1i+ivleS8geS4muWbm0AwMDAwMDAwNjCCASIwDQYJKoZIhvcNAQEBBQADggEPADCCAQoCggEBALRbOLlVAU3okC4SYINMLO2l5y78uK0R8w4sLAYkIsTN3tb2Qfqt75+jrGHTxjCvR03yZ0z0pnPvfY+GYr1lB1cLuOFQm1c3A/Op9Hpj+pxScXyS+A2tSWDueg2xqeMZYPNa3GwjT6NMtRbCA66pUkZfcWm0a5Cxe4oSihy6h3QO1edi/O8kiS3fjLStLi1VhowlwFC2kcM752mf0a50fWkPz2B8RLPGU8kG30eIPVH8sgu84BB5m93UbyksCq+UHNP5TGmiw1JNDQlbTIsgctvFK5zVKFLH9AqsizcamMP1I0ptb0pl49LO8swUEhW2v+1cnO23M4wnttwkdJt/3ikCAwEAAaOB8zCB8DAfBgNVHSMEGDAWgBTR2+mIguXdGo9MqgCMvnzyqxv22TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMDgGA1UdHwQxMC8wLaAroCmGJ2h0dHA6Ly9jcmwuY2ZjYS5jb20uY24vUlNBL2NybDEzOTUyLmNybDALBgNVHQ8EBAMCA8gwHQYDVR0OBBYEFBfGpF/I4t0B/RmcK30oBexMfKrfMB0GA1UdJQQWMBQGCCsGAQUFBwMCBggrBgEFBQcDBDANBgkqhkiG9w0BAQUFAAOCAQEAj5xUK9ZVhPhtouaVkMmTlbB4Q/t85NmJTAuovYoKLPjQb4VSzpTNwFgdoEmigNtMKh+UFYweq4re6zgtQA/9pGvE2vXMkYVoYI/JR9kq9YzAQgfhV9G6pZuHe4Anjtxm1Bsx6KI9CLE8zb/6bHMMuNkbu5EWLz8/CeC4+HxuXiUHD08cmqGkIsQYCR16Bt/gtKgRIt1zo1zkeGVRFJ6q/b95bTV1iHJyftHgfc0Iqq+AmUNxWJzt3tdztwcLaQXpOo+rydRoYv/h6U1eLnmm0owshd1Y5k1vCzB6YT1PUrYtlaZdLC7P20sfk47U7gGpIPc7cF06HNhRz6Vu9PUKpg==");
            dic.Add("数据签名值", "MIIFtAYJKoZIhvcNAQcCoIIFpTCCBaECAQExDzANBgkqhkiG9w0BAQUFADATBgkqhkiG9w0BBwGgBgQETVE9PaCCBBswggQXMIIC/6ADAgECAgURYxgRWTANBgkqhkiG9w0BAQUFADAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExMB4XDTE4MDQwMjAzMjcwOVoXDTIzMDQwMjAzMjcwOVowgYIxCzAJBgNVBAYTAmNuMRIwEAYDVQQKEwlDRkNBIE9DQTExFDASBgNVBAsTC3NoYXJlc3Vuc20yMQ4wDAYDVQQLEwVVbml0czE5MDcGA1UEAwwwMDQxQE4xMjM0NTY3ODkwMTIzNDU2NzhA5rWL6K+V5LyB5Lia5ZubQDAwMDAwMDA2MIIBIjANBgkqhkiG9w0BAQEFAAOCAQ8AMIIBCgKCAQEAtFs4uVUBTeiQLhJgg0ws7aXnLvy4rRHzDiwsBiQixM3e1vZB+q3vn6OsYdPGMK9HTfJnTPSmc+99j4ZivWUHVwu44VCbVzcD86n0emP6nFJxfJL4Da1JYO56DbGp4xlg81rcbCNPo0y1FsIDrqlSRl9xabRrkLF7ihKKHLqHdA7V52L87ySJLd+MtK0uLVWGjCXAULaRwzvnaZ/RrnR9aQ/PYHxEs8ZTyQbfR4g9UfyyC7zgEHmb3dRvKSwKr5Qc0/lMaaLDUk0NCVtMiyBy28UrnNUoUsf0CqyLNxqYw/UjSm1vSmXj0s7yzBQSFba/7Vyc7bczjCe23CR0m3/eKQIDAQABo4HzMIHwMB8GA1UdIwQYMBaAFNHb6YiC5d0aj0yqAIy+fPKrG/bZMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wOAYDVR0fBDEwLzAtoCugKYYnaHR0cDovL2NybC5jZmNhLmNvbS5jbi9SU0EvY3JsMTM5NTIuY3JsMAsGA1UdDwQEAwIDyDAdBgNVHQ4EFgQUF8akX8ji3QH9GZwrfSgF7Ex8qt8wHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMA0GCSqGSIb3DQEBBQUAA4IBAQCPnFQr1lWE+G2i5pWQyZOVsHhD+3zk2YlMC6i9igos+NBvhVLOlM3AWB2gSaKA20wqH5QVjB6rit7rOC1AD/2ka8Ta9cyRhWhgj8lH2Sr1jMBCB+FX0bqlm4d7gCeO3GbUGzHooj0IsTzNv/pscwy42Ru7kRYvPz8J4Lj4fG5eJQcPTxyaoaQixBgJHXoG3+C0qBEi3XOjXOR4ZVEUnqr9v3ltNXWIcnJ+0eB9zQiqr4CZQ3FYnO3e13O3BwtpBek6j6vJ1Ghi/+HpTV4ueabSjCyF3VjmTW8LMHphPU9Sti2Vpl0sLs/bSx+TjtTuAakg9ztwXToc2FHPpW709QqmMYIBVTCCAVECAQEwKjAhMQswCQYDVQQGEwJDTjESMBAGA1UEChMJQ0ZDQSBPQ0ExAgURYxgRWTANBgkqhkiG9w0BAQUFADANBgkqhkiG9w0BAQEFAASCAQA2ACPKOFBcSNoZmfOezl241RHHW7vrJWIk0dbiktT60nNpNnUAKiLv7ZKLZ1uS+9ajp04N7bRoM0hpKZzjRb7HTR2Ev5w5L8ukVasHnf74wqPPKV5Y/+PmFpEYh4KaXZqfDs5c9+LQ//GyV/ZZtSIZHr3qF+tpjM48gWu1WimxYFlwxA+DqZUzzL4bJrAdoNqi7AXaF7uJFD2wPLHsPWweLH9jKkQxq+TQ/TFo8vnrjF4FPP4CMfCi+TyIi3v+TDajbCzP8VF7GBx/qDeWlwSCXOdNISTNGKNiOFc7vQlleOlcSefQz/jdUw1ManzZhLJ+dNhx2QN78DIuKLtM4uwp");

            return dic;
        }
    }
}
