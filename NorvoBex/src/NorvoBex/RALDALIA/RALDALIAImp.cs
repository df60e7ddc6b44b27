/*
 * Adapts one certificate-token driver to the CommonCA contract through the EpCertToolLib COM
 * objects, plus two ActiveX controls for PIN checks and seal images. CAInit creates the shared
 * certificate collection; the sign and enc certificate fields are then filled lazily by
 * InitSignCer and InitEncCer, which reload that collection with a key-usage filter. Signing,
 * verification, encryption and the info getters read those fields, and each one catches its own
 * failure, logs it, and returns an empty string or "0" rather than throwing. It also emits
 * browser-side script and object tags that repeat the same load-then-select flow on the client.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Configuration;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;

namespace NorvoBex.RALDALIA
{
    internal class RALDALIAImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID, so callers always receive a two-element array of empty
        /// strings.
        /// </summary>
        private String[] ProgIDS = { "", "" };
        private EpCertToolLib.CertificateX SignCer;
        private EpCertToolLib.CertificateX EncCer;
        /// <summary>
        /// Shared collection created by CAInit and reused by both Init methods and by the verify
        /// and encrypt paths. CAClose sets it to null, and only DataVerify recreates it.
        /// </summary>
        private EpCertToolLib.CertificateCollectionX certX;

        public override int CAType()
        {
            return 405;
        }
        public override int CAInit(int CAType)
        {
            try
            {
                // Success is reported as 1 and failure as 0 after logging, matching the int
                // convention that CertInit also uses.
                certX = new EpCertToolLib.CertificateCollectionXClass();
                return (1);
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA驱动初始化异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                return (0);
            }
        }

        public override String[] GetProgID()
        {
            return ProgIDS;
        }
        public override void CAClose()
        {
            // After this call the lazy getters run InitSignCer against a null collection. The
            // resulting exception is caught there and gives false, so the getters end up returning
            // "".
            certX = null;
            SignCer = null;
            EncCer = null;
        }
        public override String GetIssuer()
        {
            // An AppSettings value takes precedence, and an absent or empty setting falls back to
            // the built-in DN below.
            string issuer = System.Configuration.ConfigurationManager.AppSettings["RALDALIAIssuer"];
            if (string.IsNullOrEmpty(issuer))
            {
                issuer = "C=CN,O=北京天威诚信电子商务服务有限公司,OU=SM2证书系统,CN=天威诚信数字认证中心CA";
            }
            return issuer;
        }
        /// <summary>
        /// Picks the signing certificate. If the filtered Load finds none it returns false and
        /// leaves SignCer unchanged. With exactly one certificate it takes index 0 silently; with
        /// two or more it shows the library's selection dialog. Any exception, including one from a
        /// null collection, also yields false.
        /// </summary>
        public bool InitSignCer()
        {
            try
            {
                // 0x20 is 32, the same key-usage filter the generated script sets in its own
                // InitSignCer, so the server and the browser pick certificates the same way.
                this.certX.CF_KeyUsage = 0x20;
                this.certX.Quiet = 0;
                this.certX.DEBUG = 0;
                // Load is re-run on every call, so the filter set just above decides which
                // certificates are counted and indexed.
                int certCount = this.certX.Load();
                if (certCount == 0)
                {
                    return false;
                }
                if (certCount == 1)
                {
                    this.SignCer = this.certX.GetAt(0);
                    return true;
                }
                this.SignCer = this.certX.SelectCertificateDialog();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Same flow as InitSignCer, but with filter 0x10 (16, as in the script's InitEncCer), and
        /// it stores the result in EncCer. Because both methods reload the one shared collection,
        /// whichever ran last decides the collection's current contents.
        /// </summary>
        public bool InitEncCer()
        {
            try
            {
                this.certX.CF_KeyUsage = 0x10;
                this.certX.Quiet = 0;
                this.certX.DEBUG = 0;
                int certCount = this.certX.Load();
                if (certCount == 0)
                {
                    return false;
                }
                if (certCount == 1)
                {
                    this.EncCer = this.certX.GetAt(0);
                    return true;
                }
                this.EncCer = this.certX.SelectCertificateDialog();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// The CertType and the two certificate strings are not read. The result is 1 only when
        /// both certificates resolve. Short-circuiting means InitEncCer is skipped once InitSignCer
        /// returns false.
        /// </summary>
        public override int CertInit(int CertType, String szSignCert, String szEncCert)
        {
            try
            {
                if (InitSignCer() && InitEncCer())
                {
                    return (1);
                }
                else
                {
                    return (0);
                }
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA证书初始化异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                return (0);
            }
        }
        public override String GetCertSN()
        {
            try
            {
                // Lazy selection: the first getter call may open the selection dialog. If it still
                // leaves SignCer null, the property access below throws and the catch returns "".
                if (SignCer == null)
                {
                    InitSignCer();
                }
                return (SignCer.SerialNumber);
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA证书获取单位名称异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                return ("");
            }
        }
        public override String GetCertUnitName()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // FriendlyName of the signing certificate is what this driver reports as the unit
                // name.
                return (SignCer.FriendlyName);
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA证书获取证书有效期异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                return ("");
            }
        }

        public override String GetCertValidDate()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // The expiry comes straight from the library's NotAfterSystemTime string and is
                // not parsed or reformatted.
                return (SignCer.NotAfterSystemTime);
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA证书获取证书有效期异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                return ("");
            }
        }
        public override String GetCertDN(String WhichDN)
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Whatever WhichDN holds, the signing certificate's Issuer is returned.
                return (SignCer.Issuer);
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA证书获取证书有效期异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                return ("");
            }
        }
        public override String GetCertConext()
        {
            try
            {
                if (SignCer == null)
                {
                    InitSignCer();
                }
                // Content of the signing certificate is passed through unchanged as the
                // certificate text.
                return SignCer.Content;
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA证书获取签名证书公钥异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                return ("");
            }
        }
        /// <summary>
        /// Unlike the getters, this reselects on every call, so a multi-certificate token prompts
        /// each time. The bool from InitSignCer is ignored. If selection fails, a SignCer left over
        /// from an earlier call is still used, and if there is none the null access lands in the
        /// catch.
        /// </summary>
        public override String SignData(String strData, Int16 nDigest)
        {
            try
            {
                InitSignCer();
                return SignCer.PKCS1String(strData);
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA签名异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace + "验签原文：" + strData);
                return ("");
            }
        }
        /// <summary>
        /// strCer is a Base64 certificate and StrDs is the signature. The digest, address, port and
        /// server-verify arguments are not used.
        /// </summary>
        public override String DataVerify(String strOrgData, String strCer, String StrDs, Int16 nDigest, String strAddress, Int16 intPort, Int16 intSerVerify)
        {
            try
            {
                // Recreating the collection here lets verification work even after CAClose, since
                // it needs no token certificate.
                if (certX == null)
                {
                    certX = new EpCertToolLib.CertificateCollectionXClass();
                }
                EpCertToolLib.CertificateX verifyCer = this.certX.CreateCertificateBase64(strCer);
                // The library reports a good signature as 0. That 0 is mapped to "1", and any
                // other code maps to "0". An exception, for example from malformed Base64, also
                // yields "0".
                if (verifyCer.PKCS1Verify(StrDs, strOrgData).ToString() == "0")
                {
                    return "1";
                }
                return "0";
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA验签异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return ("0");
            }
        }
        public override String DataVerifyOnServer(String OrgDate, String Cer, String Ds)
        {
            // No server-side verification is done for this driver; the answer is always "0".
            return "0";
        }
        public override String GetCertEncrypt()
        {
            try
            {
                if (EncCer == null)
                {
                    InitEncCer();
                }
                return EncCer.Content;
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA证书获取加密证书公钥异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                return ("");
            }
        }
        /// <summary>
        /// A readable certificate file takes precedence over the token. File.Exists is false for a
        /// null, empty or missing path, so those cases fall through to the token branch.
        /// </summary>
        public override String GetEncryptSK(String strData, String strCertPath)
        {
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tRALDALIA使用软证书加密");
                    // The PEM text is turned into bare Base64. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\nAA==\r\n-----END CERTIFICATE-----" becomes
                    // "MIIBAA==". CRLF is stripped first, and the next two lines remove any lone
                    // CR or LF so Unix-style files also collapse to one line.
                    string v = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
                    v = v.Replace("\r", "");
                    v = v.Replace("\n", "");
                    // This uses certX without the null check that DataVerify has, so a closed
                    // driver fails here and returns "".
                    EpCertToolLib.CertificateX fileCer = this.certX.CreateCertificateBase64(v);
                    return fileCer.PublicEncrypt(strData);
                }
                catch (Exception Exp)
                {
                    ShowLog("RALDALIA证书公钥加密异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                    return ("");
                }
            }
            else
            {
                try
                {
                    ShowLog("\tRALDALIA使用CA锁加密");
                    // Reselects the encryption certificate on every call, as SignData does, and
                    // ignores the bool result.
                    InitEncCer();
                    return EncCer.PublicEncrypt(strData);
                }
                catch (Exception Exp)
                {
                    ShowLog("RALDALIA读Key加密异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                    return ("");
                }
            }

        }
        //传入密文后，利用加密秘钥解密
        public override String GetDecryptSK(String strData)
        {
            try
            {
                // Reselection happens before every decryption. Decryption needs the private key
                // that the token holds, so there is no file-based branch here.
                InitEncCer();
                return EncCer.PrivateDecrypt(strData);
            }
            catch (Exception Exp)
            {
                ShowLog("RALDALIA数据解密异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                return ("");
            }
        }
        /// <summary>
        /// Generates client-side JavaScript that mirrors the C# methods on EpCaObj.prototype. It
        /// uses the same filters (32 and 16), the same one-certificate-or-dialog rule, and the same
        /// verify convention, where a PKCS1Verify result of 0 means true. The [PID] tokens in
        /// element ids are emitted as literal text.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();
            // An AppSettings key takes precedence, and the fallback literal is used when the key
            // is absent or empty. The value is spliced verbatim inside single quotes in the
            // QianZhangInfo line. A key containing a quote or a backslash would therefore change
            // the generated script.
            String License_Key = System.Configuration.ConfigurationManager.AppSettings["RALDALIALicenseKey"];
            if(string.IsNullOrEmpty(License_Key))
            {
                License_Key = @"|LICENSE_KEY_PLACEHOLDER";
            }
            
            sb.AppendLine("var SignCer=null; var EncCer=null;var Encrycrtx='';");
            sb.AppendLine("function InitSignCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 32; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ SignCer = $$('CertificateCollectionX').GetAt(0);} else{ SignCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化签名证书选择模式失败！');}}");
            sb.AppendLine("function InitEncCer(){ try{ $$('CertificateCollectionX').CF_KeyUsage = 16; $$('CertificateCollectionX').Quiet = 0; $$('CertificateCollectionX').DEBUG = 0; var rtn = $$('CertificateCollectionX').Load(); if(rtn == 1){ EncCer = $$('CertificateCollectionX').GetAt(0);} else{ EncCer = $$('CertificateCollectionX').SelectCertificateDialog();}}catch(ex){ThrowEx('初始化加密证书选择模式失败！');}}");
            // Initialisation throws through ThrowEx instead of returning false, so page code sees
            // a failure as an exception.
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ InitSignCer(); InitEncCer(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () { try{ var rtn = SignCer.SerialNumber; $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () { try{ var rtn = SignCer.FriendlyName; $$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignCert = function () { try{ var rtn = SignCer.Content;  $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.EncCert = function () { try{ var rtn = EncCer.Content; $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () { try{ var rtn = $$('DeviceAx').Alvorio_GetDevSN(0); $$('[PID]DeviceNum').value=rtn; return rtn; }catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () { try{ var rtn = EncCer.CertSubjectKeyID; $$('[PID]CK').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () { try{ var rtn = SignCer.NotAfterSystemTime; $$('[PID]YXQ').value=rtn; return rtn; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // The seal is read at index 0, the same fixed index GetSealInfo uses on the server. An
            // empty result is replaced with an error text before it is written into the EpCa1_QZ
            // field.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function(xh) { try { var rtn = $$('EpH5Tool').ReadImgData(0, '" + License_Key + "'); if (rtn == '') { rtn = '签章报错'; } $$('EpCa1_QZ').value = rtn; return rtn; } catch (ex) { ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) { try{ $$('[PID]OrgData').value=OrgData; var rtn = SignCer.PKCS1String(OrgData);$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) { try{ if(SingCerInfo==''||SinInfo=='') return false;var VerCer = $$('CertificateCollectionX').CreateCertificateBase64(SingCerInfo);if(VerCer == null) return false; return VerCer.PKCS1Verify(SinInfo, OrgData)== 0; }catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ InitEncCer(); return EncCer.PublicEncrypt(OrgData); } catch(ex) { ThrowEx('加密出现异常，请检查锁是否插好!'); }}");
            sb.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData){try{ if (JiaMiData == '')return '';InitEncCer(); return EncCer.PrivateDecrypt(JiaMiData); }catch(ex) { ThrowEx('解密过程出现异常');}}");
            // Only code 28 is tried in the browser. The server-side CheckUserPin tries 36 first
            // and falls back to 28.
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(28, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return SignCer.Issuer;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            return sb;
        }
        /// <summary>
        /// Each zero-size object tag gets an id that the generated script looks up.
        /// CertificateCollectionX, DeviceAx and EpH5Tool are the ids EpClientJS calls into, so
        /// changing an id here requires the matching change in the script.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(@"<object classid='CLSID:CC2C2666-0F13-4B0D-A24C-CD1BD96163EB' width='0' height='0' id='CertificateCollectionX'></object>");
            sb.AppendLine(@"<object classid='clsid:F73069F8-F828-4837-A925-E1E030E24D7C' height='0' width='0' id='DeviceAx' ></object>");
            sb.AppendLine(@"<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='EpAx' ></object>");
            sb.AppendLine(@"<object classid='clsid:F6DC3803-99DF-4B17-B256-65848D61F723' height='0' width='0' id='EpAxHT' ></object>");
            sb.AppendLine(@"<object classid='clsid:F32F809F-EFD4-4AE2-962F-758F775D9FA3' height='0' width='0' id='EpH5Tool'></object>");
            return sb;
        }
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }
        public override String EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Hosts the ActiveX PIN checker in a hidden Form, which it needs as a container. BeginInit
        /// and EndInit bracket adding it to the form so the control is initialised before any call.
        /// Code 36 is tried first. A result of 1 is success, 0 triggers a second attempt with code
        /// 28 whose result is returned, and any other value passes through. An exception yields 2.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit axDocEdit = null;
            Form frm = null;
            try
            {
                axDocEdit = new AxIWEBOALib.AxDocEdit();
                frm = new Form();
                ((ISupportInitialize)(axDocEdit)).BeginInit();
                frm.Controls.Add(axDocEdit);
                ((ISupportInitialize)(axDocEdit)).EndInit();

                int r1 = axDocEdit.CheckUserPin(36, strPwd, "");
                if (r1 == 1)
                {
                    return 1;
                }
                else if (r1 == 0)
                {
                    return axDocEdit.CheckUserPin(28, strPwd, "");
                }
                else
                {
                    return r1;
                }
            }
            catch (Exception)
            {
                return 2;
            }
            finally
            {
                // Runs on every exit path, including the early returns, so the form and the
                // control are released even after a successful check.
                if (frm != null)
                {
                    frm.Close();
                }
                if (axDocEdit != null)
                {
                    axDocEdit.Dispose();
                }
            }
        }

        public override String GetDeviceNum()
        {
            try
            {
                // A new COM instance is created per call. Unlike the other methods, the error is
                // logged and then rethrown, so the caller must handle the failure.
                HSICCERTXLib.CertXClass dev = new HSICCERTXLib.CertXClass();
                return dev.Alvorio_GetDevSN(0).ToString();
            }
            catch (Exception Exp)
            {
                WriteLog(LogLevel.Error, "RALDALIA驱动获取硬件介质号异常：" + Exp.Message + Environment.NewLine + "RALDALIA错误堆栈为：" + Exp.StackTrace);
                throw Exp;
            }
        }
        public override Int32 GetCerType()
        {
            return 1;
        }
        /// <summary>
        /// Fixed sample values keyed by label: original data, certificate and signature value.
        /// These are shaped as the strOrgData, strCer and StrDs arguments of DataVerify.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                {
                    "数据原文", "MQ=="
                },
                {
                    "数据公钥", "MIID/zCCA6OgAwIBAgIIaeMAIwAL564wDAYIKoEcz1UBg3UFADB2MQswCQYDVQQGEwJDTjEOMAwGA1UECAwFQW5IdWkxDjAMBgNVBAcMBUhlRmVpMSYwJAYDVQQKDB1Bbkh1aSBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTENMAsGA1UECwwEQUhDQTEQMA4GA1UEAwwHQUhDQVNNMjAeFw0xODAzMjExNjAwMDBaFw0xOTAzMjExNTU5NTlaMG0xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnlronlvr3nnIExEjAQBgNVBAcMCem7hOWxseW4gjENMAsGA1UECgwEYWhjYTEMMAoGA1UECwwDMjQ5MRkwFwYDVQQDDBB0ZXN0MjAxODAzMjItMDA3MFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEhUjCLdQhnCHHJKoYcAtcskpCOftAwrzUxArGDFN8Xy/e7jDxlmnqN6fCPIKcY+RrynrWRmX+W86bxhA8AGdXWKOCAiAwggIcMAwGA1UdEwQFMAMBAQAwHQYDVR0lBBYwFAYIKwYBBQUHAwIGCCsGAQUFBwMEMAsGA1UdDwQEAwIAwDAfBgNVHSMEGDAWgBRGmbxhYuK6U6kMiNLNXZbAyDC6zzCBygYDVR0fBIHCMIG/MIG8oIG5oIG2hoGObGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1haGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludIYjaHR0cDovL3d3dy5haGVjYS5jbi9jcmwvQUhDQVNNMi5jcmwwgdIGCCsGAQUFBwEBBIHFMIHCMIGLBggrBgEFBQcwAoZ/bGRhcDovL2xkYXAuYWhlY2EuY246Mzg5L0NOPUFIQ0FTTTIsQ049QUhDQVNNMiwgT1U9Y0FDZXJ0aWZpY2F0ZXMsIG89YWhjYT9jQUNlcnRpZmljYXRlP2Jhc2U/b2JqZWN0Q2xhc3M9Y2VydGlmaWNhdGlvbkF1dGhvcml0eTAyBggrBgEFBQcwAoYmaHR0cDovL3d3dy5haGVjYS5jbi9jYWNlcnQvQUhDQVNNMi5jZXIwHQYDVR0OBBYEFA7vTF0heBg6AyYEzMMmESNSbGcsMAwGCCqBHM9VAYN1BQADSAAwRQIhAOevCSqx47MiaBxrkwMK+0BUwRg81eOICjAv9X2XqRenAiArH5viSYYLt36420Z7D6k+yzyhrjWFMKlKB9rUx0pS4g=="
                },
                {
                    "数据签名值", "MEQCIFSov5WuanmGeQUNUCvpNll/bDzWe9xHcHY89jMmAHnvAiBlbK7V8i25nSUf+GxOIvEuB+/SPVN0Q7FPfx2T6Ty93Q=="
                }
            };
        }
        public override string GetSealInfo(string sealinfoext)
        {
            // Same fallback literal as the script's license key, but here it is fixed and not read
            // from AppSettings.
            string jt = "|LICENSE_KEY_PLACEHOLDER";
            // Kept as a string and converted to 0 below, matching the index 0 that the generated
            // QianZhangInfo script reads.
            String SealIndex = "0";
            AxEpH5ToolLib.AxEpH5Tool device;
            Form frm = null;
            try
            {
                device = new AxEpH5ToolLib.AxEpH5Tool();
                frm = new Form();
                ((System.ComponentModel.ISupportInitialize)(device)).BeginInit();
                frm.Controls.Add(device);
                ((System.ComponentModel.ISupportInitialize)(device)).EndInit();
                // The sealinfoext argument is not used. A null or empty result and any exception
                // both come back as "".
                string SealInfo = device.ReadImgData(Convert.ToInt32(SealIndex), jt);
                return string.IsNullOrEmpty(SealInfo) ? "" : SealInfo;
            }
            catch (Exception)
            {
                return "";
            }
            finally
            {
                // Disposing the form also disposes the controls it contains, which is how the
                // hosted seal control gets released here.
                if (frm != null)
                {
                    frm.Dispose();
                }
                frm = null;
            }
        }
        /// <summary>
        /// Always false, so no root-certificate check is requested for this driver.
        /// </summary>
        public override Boolean NeedRootCheck()
        {
            return false;
        }
    }
}
