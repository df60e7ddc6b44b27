/*
 * Implements the CommonCA contract for the iWebNet client in two ways: server-side certificate
 * queries are answered from two certificates parsed from embedded Base64 literals, and
 * browser-side calls are forwarded by generated JavaScript to a local iWebNet HTTP service. CAInit
 * must run before any certificate getter, because it is the only path that fills cert_sign and
 * cert_encry. CAClose clears them again, and after that those getters dereference null.
 * Server-side signing, verifying, PIN checking and key wrapping return fixed values or add and
 * strip a marker string, with no cryptographic work. EpClientJS reads its endpoint, port, license
 * and message settings from appSettings on every call and inlines them into the emitted script.
 * EpClientJS4JS supplies the cookie plugin script tag that this generated code relies on.
 */
using System;
using System.Linq;
using System.Text;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;

namespace NorvoBex.iWebNetCA
{
    /// <summary>
    /// Server-side state is just the two certificates: every certificate getter reads cert_sign,
    /// except GetCertEncrypt, which reads cert_encry.
    /// </summary>
    class iWebNetCAImp : CommonCA
    {
        /// <summary>
        /// Signing certificate, set only by SCCertInit through CAInit and cleared by CAClose;
        /// GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN and GetCertConext read it
        /// without a null check.
        /// </summary>
        private X509Certificate2 cert_sign;
        /// <summary>
        /// Encryption certificate with the same lifecycle as cert_sign; only GetCertEncrypt reads
        /// it.
        /// </summary>
        private X509Certificate2 cert_encry;
        /// <summary>
        /// Two empty entries handed out by GetProgID; the method returns this array itself, so a
        /// caller that writes into it changes what later calls see.
        /// </summary>
        string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Overwritten with the argument of CAInit; CAType does not read it and returns its own
        /// literal instead.
        /// </summary>
        private int Bid_CA = 999;

        public override int CAType()
        {
            return (999);
        }
        public override string[] GetProgID()
        {
            return (ProgIDS);
        }
        /// <summary>
        /// Stores the type, clears both certificates, then reloads them. It returns 1 only if
        /// SCCertInit completes; an exception from the certificate constructor propagates to the
        /// caller and leaves one or both fields null.
        /// </summary>
        public override int CAInit(int CAType)
        {
            Bid_CA = CAType;
            cert_sign = null;
            cert_encry = null;
            SCCertInit();
            return (1);
        }

        //Ca证书关闭
        public override void CAClose()
        {
            // After this, every certificate getter throws NullReferenceException until CAInit is
            // called again.
            cert_sign = null;
            cert_encry = null;
        }

        /// <summary>
        /// Ignores all three arguments and reports success with 1; the certificates come only from
        /// SCCertInit.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            return (1);
        }

        /// <summary>
        /// Called only from CAInit; fills both fields that the getters read.
        /// </summary>
        private void SCCertInit()
        {
            string scCert = @"MIID5TCCAs2gAwIBAgIKHKC5owAAAAAW+zANBgkqhkiG9w0BAQUFADAmMRcwFQYKCZImiZPyLGQBGRYHZ3RpZ25ldzELMAkGA1UEAxMCQ0EwHhcNMTcwNDE0MDg1MTM2WhcNMzEwNjI0MDAzNDA2WjBXMS0wKwYDVQQKDCTmsZ/oi4/lm73ms7DmlrDngrnova/ku7bmnInpmZDlhazlj7gxEjAQBgNVBAsMCeW8gOWPkemDqDESMBAGA1UEAwwJ6buE5LyK6I65MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDo/9oJdf5eelRzNA3lqWymKFRTO2GyoLJ3kUIspz/aYcJfbswBobmkCjPKznQfyYpHDRCWdQqUEzMXU+NU+xciUfpQIBpjEX0RyE3egz939y47eQHD2UB210wDOgmAt0Fxhx0UEsmu0mp0XVur2L4Ahf46CPTxdG6HBGoALVeqpQIDAQABo4IBZjCCAWIwDgYDVR0PAQH/BAQDAgTwMEQGCSqGSIb3DQEJDwQ3MDUwDgYIKoZIhvcNAwICAgCAMA4GCCqGSIb3DQMEAgIAgDAHBgUrDgMCBzAKBggqhkiG9w0DBzAdBgNVHQ4EFgQU14CPL0iguPXLDgmvVEnYeMVpJVEwEwYDVR0lBAwwCgYIKwYBBQUHAwIwHwYDVR0jBBgwFoAUo0fMOdcmZCN/GIxQEHS9TZjrWpswSwYDVR0fBEQwQjBAoD6gPIYbaHR0cDovL2NhL0NlcnRFbnJvbGwvQ0EuY3Jshh1maWxlOi8vXFxDQVxDZXJ0RW5yb2xsXENBLmNybDBoBggrBgEFBQcBAQRcMFowKgYIKwYBBQUHMAKGHmh0dHA6Ly9jYS9DZXJ0RW5yb2xsL0NBX0NBLmNydDAsBggrBgEFBQcwAoYgZmlsZTovL1xcQ0FcQ2VydEVucm9sbFxDQV9DQS5jcnQwDQYJKoZIhvcNAQEFBQADggEBACBmr72H34kaspP2r/mJzHZZg3RuwPfa9X2XhurREoBjTOYehPfMxaOYXGgpDMOVHUcTkLSSyiEEE0Z1DzFHqW5chyoMTgq9zu6H+f6JNeSVu9QBOMZRDxl4dwP/ISylkcgHU4NFj1bNu165cXlUPQO9FKtpsOgAcWlEab1bWovsfPO1pcl4Le9/EWCAtnIWZr99Xh3iGXjX6DWYxSoaNfShuTju+asRPpbNFiFpbDLGC9PtsE6FVVRmSXsgUwnqG1OphUoia4yAUliF1kPs8qwpiSI6KGL2jfeO/DpV9JyJ2wjlnUcxk7uR5emxPBwLJu+Q5LOLd6DHKnuDkOm+H/M=";
            string scEncCert = @"MIID5TCCAs2gAwIBAgIKHKC5owAAAAAW+zANBgkqhkiG9w0BAQUFADAmMRcwFQYKCZImiZPyLGQBGRYHZ3RpZ25ldzELMAkGA1UEAxMCQ0EwHhcNMTcwNDE0MDg1MTM2WhcNMzEwNjI0MDAzNDA2WjBXMS0wKwYDVQQKDCTmsZ/oi4/lm73ms7DmlrDngrnova/ku7bmnInpmZDlhazlj7gxEjAQBgNVBAsMCeW8gOWPkemDqDESMBAGA1UEAwwJ6buE5LyK6I65MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDo/9oJdf5eelRzNA3lqWymKFRTO2GyoLJ3kUIspz/aYcJfbswBobmkCjPKznQfyYpHDRCWdQqUEzMXU+NU+xciUfpQIBpjEX0RyE3egz939y47eQHD2UB210wDOgmAt0Fxhx0UEsmu0mp0XVur2L4Ahf46CPTxdG6HBGoALVeqpQIDAQABo4IBZjCCAWIwDgYDVR0PAQH/BAQDAgTwMEQGCSqGSIb3DQEJDwQ3MDUwDgYIKoZIhvcNAwICAgCAMA4GCCqGSIb3DQMEAgIAgDAHBgUrDgMCBzAKBggqhkiG9w0DBzAdBgNVHQ4EFgQU14CPL0iguPXLDgmvVEnYeMVpJVEwEwYDVR0lBAwwCgYIKwYBBQUHAwIwHwYDVR0jBBgwFoAUo0fMOdcmZCN/GIxQEHS9TZjrWpswSwYDVR0fBEQwQjBAoD6gPIYbaHR0cDovL2NhL0NlcnRFbnJvbGwvQ0EuY3Jshh1maWxlOi8vXFxDQVxDZXJ0RW5yb2xsXENBLmNybDBoBggrBgEFBQcBAQRcMFowKgYIKwYBBQUHMAKGHmh0dHA6Ly9jYS9DZXJ0RW5yb2xsL0NBX0NBLmNydDAsBggrBgEFBQcwAoYgZmlsZTovL1xcQ0FcQ2VydEVucm9sbFxDQV9DQS5jcnQwDQYJKoZIhvcNAQEFBQADggEBACBmr72H34kaspP2r/mJzHZZg3RuwPfa9X2XhurREoBjTOYehPfMxaOYXGgpDMOVHUcTkLSSyiEEE0Z1DzFHqW5chyoMTgq9zu6H+f6JNeSVu9QBOMZRDxl4dwP/ISylkcgHU4NFj1bNu165cXlUPQO9FKtpsOgAcWlEab1bWovsfPO1pcl4Le9/EWCAtnIWZr99Xh3iGXjX6DWYxSoaNfShuTju+asRPpbNFiFpbDLGC9PtsE6FVVRmSXsgUwnqG1OphUoia4yAUliF1kPs8qwpiSI6KGL2jfeO/DpV9JyJ2wjlnUcxk7uR5emxPBwLJu+Q5LOLd6DHKnuDkOm+H/M=";

            // The constructor receives the UTF-8 bytes of the Base64 text itself, not
            // Convert.FromBase64String output, so parsing depends on X509Certificate2 recognising
            // Base64-encoded input.
            cert_sign = new X509Certificate2(Encoding.UTF8.GetBytes(scCert));
            cert_encry = new X509Certificate2(Encoding.UTF8.GetBytes(scEncCert));
        }

        public override string GetCertSN()
        {
            // SerialNumber is the hexadecimal string form of the certificate serial.
            return (cert_sign.SerialNumber);
        }

        public override string GetCertUnitName()
        {
            // Returns the whole subject distinguished name, not a single attribute taken from it.
            return (cert_sign.Subject);
        }

        public override string GetCertValidDate()
        {
            // Formats NotAfter, which .NET reports in local time, as a four-digit year, two-digit
            // month and day, and a 24-hour clock time; the fixed widths make these strings sort in
            // time order.
            return (cert_sign.NotAfter.ToString("yyyy-MM-dd HH:mm:ss"));
        }

        public override string GetCertDN(string WhichDN)
        {
            // WhichDN is not consulted; every call yields the issuer name of the signing
            // certificate.
            return (cert_sign.Issuer);
        }

        public override string GetCertConext()
        {
            // Exports the DER encoding without any private key and Base64-encodes it, giving a
            // single line with no PEM header.
            return (Convert.ToBase64String(cert_sign.Export(X509ContentType.Cert)));
        }

        public override string SignData(string strData, short nDigest)
        {
            // Returns the marker followed by the input unchanged, so "abc" yields "SignedStr+abc";
            // nDigest is not used.
            return ("SignedStr+" + strData);
        }

        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            // Returns "1" for any input, without looking at the data, certificate, signature,
            // address or port arguments.
            return ("1");
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            // Gives the same constant answer as DataVerify for every argument.
            return ("1");
        }


        public override string GetCertEncrypt()
        {
            // Same export as GetCertConext, applied to cert_encry; it throws if CAInit has not
            // run.
            return (Convert.ToBase64String(cert_encry.Export(X509ContentType.Cert)));
        }

        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // Wraps the key by prefixing the marker that GetDecryptSK splits on, so "k1" becomes
            // "iWebNetCA999k1"; strCertPath is not used.
            return ("iWebNetCA999" + strData);
        }

        public override string GetDecryptSK(string strData)
        {
            // Splitting with StringSplitOptions.None keeps the empty piece in front of a leading
            // marker, so "iWebNetCA999k1" gives ["", "k1"].
            string[] dates = strData.Split(new string[] { "iWebNetCA999" }, StringSplitOptions.None);
            // Returns only the piece after the first marker, so "iWebNetCA999aiWebNetCA999b"
            // yields "a". Input with no marker splits into one element, and this index then throws
            // IndexOutOfRangeException; null input throws on Split.
            return (dates[1]);
        }

        //验证用户输入的密码是否正确; 返回值: -1,用户取消密码输入;2,用户输入正确密码;0,用户输入密码错误超过3次(此时密钥锁失效,需厂家解锁)
        public override int CheckUserPin(string strPwd)
        {
            // Always returns 2, which the comment above defines as a correct PIN, whatever strPwd
            // holds.
            return (2);
        }

        public override int GetCerType()
        {
            // Constant 1. In the generated script, IsUnit treats only the value '2' from the
            // client-side GetCerType as true.
            return 1;
        }

        public override AlvorioCAType.EpCertType CertType()
        {
            // Fixed answer, independent of the loaded certificates.
            return AlvorioCAType.EpCertType.MPDoubleCert;
        }

        /// <summary>
        /// Builds browser script that adds methods to EpCaObj.prototype. These methods rely on the
        /// page helpers $$ and ThrowEx and on jQuery with its cookie plugin, none of which are
        /// defined here. The text '[PID]' stays literal in the element ids the script writes to.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            #region 微通iWebNet调用

            // Every setting is read on each call. A missing or empty IWebNetUrl falls back to the
            // loopback address, so the browser talks to a service on its own machine.
            string iWebNetUrl = ConfigurationManager.AppSettings["IWebNetUrl"];
            if (string.IsNullOrEmpty(iWebNetUrl))
            {
                iWebNetUrl = "http://127.0.0.1";
            }
            // The port is inlined without quotes as def_port and port in the script object, so the
            // setting must be a plain number.
            string iWebNetPort = ConfigurationManager.AppSettings["IWebNetPort"];
            if (string.IsNullOrEmpty(iWebNetPort))
            {
                iWebNetPort = "11345";
            }
            // The PDF type and license key have no fallback; a missing setting concatenates as an
            // empty string into the script.
            string iWebNetPDFType = ConfigurationManager.AppSettings["IWebNetPDFType"];
            string iWebNetLicenseKey = ConfigurationManager.AppSettings["IWebNetLicenseKey"];
            // Only the generated CheckCert sends this value; that script function's own lic
            // argument is not used.
            string iWebNetLicenseKey1 = ConfigurationManager.AppSettings["lic"];//企业服务密钥
            // Message that iWebNet.recon shows when the service cannot be reached; it falls back
            // to a built-in reinstall-and-restart hint.
            string iWebNetTip = ConfigurationManager.AppSettings["iWebNetTip"];
            if (string.IsNullOrEmpty(iWebNetTip))
            {
                iWebNetTip = "程序启动失败，请重装驱动后重启电脑尝试。";
            }

            // The flag is set to false right before the test, so the else branch, which talks to
            // the local iWebNet service, is the one emitted.
            this.IsIEBrowser = false;
            if (IsIEBrowser)
            {
                sb.AppendLine("var CAPICOM_CURRENT_USER_STORE = 2;var CAPICOM_ENCODE_BASE64 = 0;var CAPICOM_INFO_SUBJECT_SIMPLE_NAME = 0;var CAPICOM_CERTIFICATE_FIND_ISSUER_NAME = 2;var CAPICOM_STORE_OPEN_READ_ONLY = 0;var CAPICOM_AUTHENTICATED_ATTRIBUTE_SIGNING_TIME = 0;var CAPICOM_E_CANCELLED = -2138568446;var CAPICOM_VERIFY_SIGNATURE_ONLY = 0; var CAPICOM_VERIFY_SIGNATURE_AND_CERTIFICATE = 1;var CAPICOM_CERTIFICATE_FIND_TIME_VALID = 9;var CAPICOM_CERTIFICATE_FIND_SHA1_HASH = 0;var CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY = 6;var CERT_KEY_SPEC_PROP_ID = 6;var CAPICOM_CERTIFICATE_FIND_KEY_USAGE = 12;var CAPICOM_DIGITAL_SIGNATURE_KEY_USAGE = 0x00000080;var CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE = 16;var CAPICOM_HASH_ALGORITHM_SHA1 = 0; var Thumbprint; var DigitalCert;var KeyCert; var EpontIss ='CN=CA, DC=valtenia';");
                sb.AppendLine("function InitszThumbprint() {var szStore = 'my';if (typeof (MyStore) != 'object') {var MyStore = new ActiveXObject('CAPICOM.Store'); }try {MyStore.Open(CAPICOM_CURRENT_USER_STORE, szStore, CAPICOM_STORE_OPEN_READ_ONLY);}catch (e) {if (e.number != CAPICOM_E_CANCELLED) {alert('选择的证书有问题，请确认USBkey是否正确插入!');}}var Certificates = MyStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_KEY_USAGE, CAPICOM_DIGITAL_SIGNATURE_KEY_USAGE).Find(CAPICOM_CERTIFICATE_FIND_TIME_VALID); Thumbprint = Certificates.Item(1).Thumbprint;return Thumbprint;}");
                sb.AppendLine("function getDigitalCert() {  if(Thumbprint==null) Thumbprint = InitszThumbprint();var szThumbprint = InitszThumbprint();var MyStore = new ActiveXObject('CAPICOM.Store');try {MyStore.Open(CAPICOM_CURRENT_USER_STORE, 'My', CAPICOM_STORE_OPEN_READ_ONLY);}catch (e) {if (e.number != CAPICOM_E_CANCELLED) {alert('选择证书有问题，请确认USBkey正确插入!');return false;}}var FilteredCertificates = MyStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_SHA1_HASH, Thumbprint); for(i=1;i<=FilteredCertificates.Count;i++){ if (FilteredCertificates.Item(i).IssuerName != EpontIss) continue; else DigitalCert = FilteredCertificates.Item(i); } return DigitalCert;}");
                sb.AppendLine("function getKeyCert() {var MyStore = new ActiveXObject('CAPICOM.Store');try { MyStore.Open(CAPICOM_CURRENT_USER_STORE, 'My', CAPICOM_STORE_OPEN_READ_ONLY);}catch (e) {if (e.number != CAPICOM_E_CANCELLED) {alert('选择证书有问题，请确认USBkey正确插入!');return false;}}var Certificates = MyStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_KEY_USAGE, CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE);var SelectedCertificate = Certificates.Select();KeyCert = SelectedCertificate.Item(1);return KeyCert; }");
                sb.AppendLine("function GetHash(OrgData) {try {var HashedData = new ActiveXObject('CAPICOM.HashedData');HashedData.Algorithm = CAPICOM_HASH_ALGORITHM_SHA1;HashedData.Hash(OrgData);return HashedData.Value;} catch (e) {alert('获取hash失败：' + e.description);return false;}} ");


                sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { if(DigitalCert==null||DigitalCert==undefined) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.SerialNumber;$$('[PID]SN').value=rtn; return rtn; }");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN =function() { if(DigitalCert==null||DigitalCert==undefined) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.GetInfo(CAPICOM_INFO_SUBJECT_SIMPLE_NAME);$$('[PID]CN').value=rtn; return rtn; }");
                sb.AppendLine("EpCaObj.prototype.SignCert = function() { if(DigitalCert==null||DigitalCert==undefined) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.Export(CAPICOM_ENCODE_BASE64); $$('[PID]PublicKey').value=rtn; return rtn; }");
                sb.AppendLine("EpCaObj.prototype.EncCert =function() { if(KeyCert == null||KeyCert==undefined) KeyCert=getKeyCert(); var Certificates = KeyCert; var rtn = Certificates.Export(CAPICOM_ENCODE_BASE64);$$('[PID]EPublicKey').value=rtn; return rtn; }");
                sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var szResult = '';var isResult = true;if(KeyCert==null) KeyCert=getKeyCert();var Certificates = KeyCert;if (Certificates.Extensions() == null) {alert('获取使用者密钥标识符失败！');} else {for (var i = 1; i <= Certificates.Extensions().Count; i++) {if (Certificates.Extensions(i).OID.FriendlyName == '使用者密钥标识符') {szTmp = Certificates.Extensions(i).EncodedData.Format(isResult);for (var j = 0; j <= szTmp.length; j++) {szResult = szResult + szTmp.substr(j, 1);}}} var rtn = szResult.replace(/[ ]/g, '').replace('\\r', '').replace('\\n', ''); $$('[PID]CK').value=rtn; return rtn;}}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function() {try{ var Certificates = getDigitalCert();var d= new Date(Certificates.ValidToDate); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds(); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");

                sb.AppendLine("EpCaObj.prototype.SignData = function(OrgData) {try { $$('[PID]OrgData').value=OrgData; var SignedData = new ActiveXObject('CAPICOM.SignedData');var Signer = new ActiveXObject('CAPICOM.Signer');SignedData.Content = GetHash(OrgData);if (DigitalCert == null) DigitalCert = getDigitalCert();Signer.Certificate = DigitalCert; var rtn = SignedData.Sign(Signer, false, CAPICOM_ENCODE_BASE64); $$('[PID]DS').value=rtn; return rtn; }catch (e) {if (e.number != -2146893792) {alert('请确认USBkey是否正确插入或者IE安全设置是否正确。' + e.description);}return false;} }");


                sb.AppendLine("EpCaObj.prototype.VerifyData =  function(OrgData, SignCerInfo, SignInfo) {var SignedData = new ActiveXObject('CAPICOM.SignedData');try { SignedData.Verify(SignInfo, false, CAPICOM_VERIFY_SIGNATURE_ONLY);return (SignedData.Content==GetHash(OrgData)); }catch (e) {alert('数字签名验证失败！' + e.description);return false;}return true;}");

                //加密
                sb.AppendLine("EpCaObj.prototype.Encrypt =  function(OrgData) {if (OrgData != '') { if (KeyCert == null||KeyCert==undefined) KeyCert = getKeyCert();var Certificates = KeyCert;var EnvelopedData = new ActiveXObject('CAPICOM.EnvelopedData');try {EnvelopedData.Recipients.Add(Certificates);EnvelopedData.Content = OrgData;var szEnvelopedData = EnvelopedData.Encrypt(CAPICOM_ENCODE_BASE64);} catch (e) {if (e.number != -2146893792) {alert('请确认USBkey是否正确插入或者IE安全设置是否正确。' + e.description);}return '';}return szEnvelopedData; ;} else {alert('加密明文不能为空！');}}");
                //解密
                sb.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {if (JiaMiData != '') { if (KeyCert == null||KeyCert==undefined) KeyCert = getKeyCert();var Certificates = KeyCert;var EnvelopedData = new ActiveXObject('CAPICOM.EnvelopedData');EnvelopedData.Recipients.Add(Certificates);try {EnvelopedData.Decrypt(JiaMiData);var szEnvelopedData = EnvelopedData.Content;} catch (e) {if (e.number != -2146893792) {alert('请确认USBkey是否正确插入或者IE安全设置是否正确。' + e.description);}return '';} return szEnvelopedData; } else {alert('加密密文不能为空！');}}");

                sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(DigitalCert==null||DigitalCert==undefined) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; return Certificates.IssuerName;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            }
            else
            {
                // IsHttps receives the configured root URL string, not a boolean.
                sb.AppendLine("var IsHttps =\"" + iWebNetUrl + "\";");
                // Exposes the PDF type as a page global; the QianZhangInfo request below inlines
                // the same setting directly rather than reading this variable.
                sb.AppendLine("var strIWebNetPDFType =\"" + iWebNetPDFType + "\";");
                sb.AppendLine("var strIWebNetLicenseKey =\"" + iWebNetLicenseKey + "\";");
                // Init stores catype, prefers a port saved in the '<catype>_port' cookie, and
                // probes it with connect; a failed probe, or a reply whose CAType differs, leads
                // to recon. recon loops from def_port while below def_port+1, so it tries exactly
                // one port. On success the synchronous done sets i to 999999, the loop increment
                // makes it 1000000, and the later test reads that as success; otherwise showMsg
                // displays the tip. connect waits 150 ms and PostMsg 6000 ms, both with
                // async:false. PostMsg rethrows transport errors and otherwise returns the parsed
                // JSON.
                sb.AppendLine("var iWebNet={config:{rootUrl:\"" + iWebNetUrl + "\",catype:-1,def_port:" + iWebNetPort + ",port:" + iWebNetPort + "},Init:function(catype,port){if(!catype)return;iWebNet.config.catype=catype;csp=$.cookie(catype+'_port');if(csp){iWebNet.config.port=csp}if(port){iWebNet.config.def_port=port}iWebNet.connect(iWebNet.config).done(function(data){if(data.CAType==iWebNet.config.catype){$.cookie(catype+\"_port\",port)}else{iWebNet.recon(catype)}}).fail(function(data){iWebNet.recon(catype)})},recon:function(catype){var i=iWebNet.config.def_port;for(;i<iWebNet.config.def_port+1;i++){iWebNet.config.port=i;iWebNet.connect(iWebNet.config).done(function(data){i=999999;$.cookie(catype+\"_port\",i)})}if(i==1000000){}else{iWebNet.showMsg('" + iWebNetTip + "')}},connect:function(cfg){$.support.cors=true;return $.ajax({type:'get',dataType:'json',async:false,beforeSend: function(){},url:cfg.rootUrl+\":\"+cfg.port,timeout:150})},showMsg:function(s){if(!window.alvorio){alert(s)}else{alert(s)}},PostMsg:function(data){var rtn='';$.ajax({type:'post',dataType:'json',async:false,beforeSend: function(){},data:JSON.stringify(data),url:iWebNet.config.rootUrl+\":\"+iWebNet.config.port,timeout:6000}).done(function(d){rtn=d}).fail(function(jqXHR,textStatus,errorThrown){throw errorThrown;});return rtn},Prepare:function(qrtype){return{'body':{'qrinfo':{'qrcodetype':qrtype}}}}};");

                /*****00 获取MAC地址*****/
                sb.AppendLine("EpCaObj.prototype.iWebOAMacAddress = function (type) {var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'iWebOAMac'}}}; var iwmac = iWebNet.PostMsg(mddata); if(iwmac!='') return iwmac.body.qrinfo.ext['Mac']}");
                // Builds its own envelope because MacMode must sit under qrinfo.ext, which Prepare
                // does not create. It returns ext.Mac from the reply; an empty reply returns
                // undefined.
                sb.AppendLine("EpCaObj.prototype.MacAddress = function (type) {var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'Mac'}}}; var iwmac = iWebNet.PostMsg(mddata);  if(iwmac!='') return iwmac.body.qrinfo.ext['Mac']}");

                /***获取IP*****/
                sb.AppendLine("EpCaObj.prototype.iWebOAIP = function () {var iprtn = iWebNet.PostMsg(iWebNet.Prepare('iWebOAIp')); if(iprtn!='') return iprtn.body.qrinfo.ext['Ip']}");
                //获取操作系统的IP地址(服务器IP地址)，接口独立提出
                sb.AppendLine("EpCaObj.prototype.IP = function () {iWebNet.Init('" + this.IWebCA.ToString() + "'); var iprtn = iWebNet.PostMsg(iWebNet.Prepare('ActiveIp')); if(iprtn!='') return iprtn.body.qrinfo.ext['Ip']}");

                /*****04 获取计算机名******/
                sb.AppendLine("EpCaObj.prototype.HostName = function () {var hdrtn = iWebNet.PostMsg(iWebNet.Prepare('HostName')); if(hdrtn!='') return hdrtn.body.qrinfo.ext['HostName']}");

                /*****05 获取本地标识******/
                sb.AppendLine("EpCaObj.prototype.HardID = function () {var hnrtn = iWebNet.PostMsg(iWebNet.Prepare('HardID')); if(hnrtn!='') return hnrtn.body.qrinfo.ext['HardID']}");

                /*****06 获取磁盘序列号******/
                sb.AppendLine("EpCaObj.prototype.HardIDExt = function () {var hdrtnext = iWebNet.PostMsg(iWebNet.Prepare('HardDeskIDExt')); if(hdrtnext!='') return hdrtnext.body.qrinfo.ext['HDExt']}");
                //获取CPU标识
                sb.AppendLine("EpCaObj.prototype.CPUID = function () {var cpurtn = iWebNet.PostMsg(iWebNet.Prepare('CPUID')); if(cpurtn!='') return cpurtn.body.qrinfo.ext['CPUID']}");
                
                /*****08 获取CPU标识Plus******/
                sb.AppendLine("EpCaObj.prototype.CPUIDExt = function() { var rtnCPU=iWebNet.PostMsg(iWebNet.Prepare('CPUIDExt'));if (rtnCPU!='')return rtnCPU.body.qrinfo.ext['CPUIDExt'];else return '';}");

                //获取主板序列号
                sb.AppendLine("EpCaObj.prototype.MotherBoardSerialNumber = function () {var msnum = iWebNet.PostMsg(iWebNet.Prepare('MotherBoardSerialNumber')); if(msnum!='') return msnum.body.qrinfo.ext['MotherBoardSerialNumber']}");
                //WMI直接读取磁盘序列号
                sb.AppendLine("EpCaObj.prototype.HardDeskID4WMI = function () {var hdwmi = iWebNet.PostMsg(iWebNet.Prepare('HardDeskID4WMI')); if(hdwmi!='') return hdwmi.body.qrinfo.ext['HardDeskID4WMI']}");

                /*****18 获取驱动****/  
                sb.AppendLine("EpCaObj.prototype.DriverVersion = function (DQCode) {iWebNet.Init('" + this.IWebCA.ToString() + "');var dvdata={'body':{'qrinfo':{'ext':{'DQCode':DQCode },'qrcodetype':'DriverVersion'}}}; var dvversion = iWebNet.PostMsg(dvdata);  if(dvversion!='') return dvversion.body.qrinfo.ext['DriverVersion']}");

                /********* CA ********/
                sb.AppendLine("EpCaObj.prototype.InitClientCert=function(){try{ iWebNet.Init('" + this.IWebCA.ToString() + "'); var pDataChange=iWebNet.Prepare('CAType');pDataChange.body.qrinfo.platformcode='" + this.IWebCA.ToString() + "';iWebNet.PostMsg(pDataChange);var pData=iWebNet.Prepare('CAInit');pData.body.qrinfo.platformcode='" + this.IWebCA.ToString() + "';var rtn=iWebNet.PostMsg(pData);if(rtn.body.qrstatus=='1')return true;else return false}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!')}}\r\n");
                // Each request from here on is a Prepare envelope
                // {'body':{'qrinfo':{'qrcodetype':name}}} or a hand-built one of the same shape.
                // The value comes back in body.qrinfo.certobject or ext, and is copied into a
                // '[PID]'-prefixed form field and returned. These methods use whatever port
                // iWebNet.config holds, which Init may have replaced with the cookie value.
                sb.AppendLine("EpCaObj.prototype.ClientSignCertSN=function(){try{var rtnSN=iWebNet.PostMsg(iWebNet.Prepare('ClientSignCertSN'));if(rtnSN!=''){var rtn=rtnSN.body.qrinfo.certobject['sn'];$$('[PID]SN').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.ClientSignCertCN=function(){try{var rtnCN=iWebNet.PostMsg(iWebNet.Prepare('ClientSignCertCN'));if(rtnCN!=''){var rtn=rtnCN.body.qrinfo.certobject['cn'];$$('[PID]CN').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.SignCert=function(){try{var rtnSC=iWebNet.PostMsg(iWebNet.Prepare('SignCert'));if(rtnSC!=''){var rtn=rtnSC.body.qrinfo.certobject['signcert'];$$('[PID]PublicKey').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.EncCert=function(){try{var rtnEC=iWebNet.PostMsg(iWebNet.Prepare('EncCert'));if(rtnEC!=''){var rtn=rtnEC.body.qrinfo.certobject['decryptcert'];$$('[PID]EPublicKey').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.DeviceNum=function(){try{var rtnDCN=iWebNet.PostMsg(iWebNet.Prepare('DeviceNum'));if(rtnDCN!=''){var rtn=rtnDCN.body.qrinfo.certobject['devicenum'];$$('[PID]DeviceNum').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID=function(){try{var rtnCKID=iWebNet.PostMsg(iWebNet.Prepare('CertSubjectKeyID'));if(rtnCKID!=''){var rtn=rtnCKID.body.qrinfo.certobject['skid'];$$('[PID]CK').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!')}}");
                // Sends the configured PDF type and license key inside ext and returns ext.Image;
                // on an empty reply the QZ field is still set to ''.
                sb.AppendLine("EpCaObj.prototype.QianZhangInfo=function(){try{var CPData={ 'body':{'qrinfo':{'ext':{'PDFType':'" + iWebNetPDFType + "','LicenseKey':'" + iWebNetLicenseKey + @"'},'qrcodetype': 'QianZhangInfo'}}}; var rtnQZInfo=iWebNet.PostMsg(CPData);var rtn=''; if(rtnQZInfo!='') rtn=rtnQZInfo.body.qrinfo.ext['Image'];$$('[PID]QZ').value=rtn;return rtn}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!')}}");
                sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi=function(){try{var rtnYXQ=iWebNet.PostMsg(iWebNet.Prepare('CertYouXiaoQi'));if(rtnYXQ!=''){var rtn=rtnYXQ.body.qrinfo.certobject['yxq'];$$('[PID]YXQ').value=rtn;return rtn;}else return'';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!')}}");
                // The original text is written to the OrgData field before the request, so it is
                // set even when signing fails. Request and reply use a one-element
                // signatureobjects array, and the result is read from element 0's 'signed'.
                sb.AppendLine("EpCaObj.prototype.SignData= function(OrgData){$$('[PID]OrgData').value=OrgData;try{var SignData={'body':{'qrinfo':{'signatureobjects':[{'org':OrgData}],'qrcodetype':'SignData'}}};var rtnSigned=iWebNet.PostMsg(SignData);if(rtnSigned!=''){var rtn=rtnSigned.body.qrinfo.signatureobjects[0]['signed'];$$('[PID]DS').value=rtn;return rtn;}else return'';}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Returns true only when element 0's 'desc' equals '1'; an empty reply or any
                // other desc gives false.
                sb.AppendLine("EpCaObj.prototype.VerifyData =  function (OrgData, SingCerInfo, SinInfo) {try{var VerifyData={'body':{'qrinfo':{'signatureobjects':[{'org':OrgData,'signed':SinInfo,'cert':SingCerInfo}],'qrcodetype':'VerifyData'}}};var rtnVRRes=iWebNet.PostMsg(VerifyData);if(rtnVRRes!=''){if(rtnVRRes.body.qrinfo.signatureobjects[0]['desc']=='1')return true;}return false;}catch(ex){ThrowEx('数据验签出现异常!')}}");
                // Sends an empty CertPath in ext and reads 'encryed' from decryptobjects[0], or
                // returns '' on an empty reply.
                sb.AppendLine("EpCaObj.prototype.Encrypt=function(OrgData){try{var EncData={'body':{'qrinfo':{'ext':{'CertPath':''},'decryptobjects':[{'org':OrgData}],'qrcodetype':'Encrypt'}}};var rtnVRRes=iWebNet.PostMsg(EncData);if(rtnVRRes!=''){return rtnVRRes.body.qrinfo.decryptobjects[0]['encryed'];}else return'';}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!')}}");
                // Mirrors Encrypt: it sends the ciphertext as 'encryed' in decryptobjects[0] and
                // reads back 'org'.
                sb.AppendLine("EpCaObj.prototype.Decrypt= function(JiaMiData){try{var DecData={'body':{'qrinfo':{'decryptobjects':[{'encryed':JiaMiData}],'qrcodetype':'Decrypt'}}};var rtnDec=iWebNet.PostMsg(DecData);if(rtnDec!='')return rtnDec.body.qrinfo.decryptobjects[0]['org'];else return''}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.Bfjg=function(){try{var rtnBfjg=iWebNet.PostMsg(iWebNet.Prepare('Bfjg'));if(rtnBfjg!='')return rtnBfjg.body.qrinfo.certobject['dn'];else return''}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!')}}");
                // Returns ext.pwd from the reply as the service sends it, or 0 when the reply is
                // empty.
                sb.AppendLine("EpCaObj.prototype.CheckPin= function(pwd){try{var CPData={'body':{'qrinfo':{'ext':{'pwd':pwd },'qrcodetype':'CheckPin'}}};var rtnckp=iWebNet.PostMsg(CPData);if(rtnckp!=''){return rtnckp.body.qrinfo.ext['pwd']}return 0}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!')}}");
                // Sends area as DQCode and returns ext.DriverVersion, or '' on an empty reply.
                sb.AppendLine("EpCaObj.prototype.DriverVersion= function(area){try{var SSData={'body':{'qrinfo':{'ext':{'DQCode':area },'qrcodetype':'DriverVersion'}}};var rtndev=iWebNet.PostMsg(SSData);if(rtndev!=''){return rtndev.body.qrinfo.ext['DriverVersion']}return''}catch(ex){ThrowEx('获取版本号异常，可能的原因：'+ex.description)}}");
                sb.AppendLine("EpCaObj.prototype.DevCompany= function(){try{var rtnCpname = iWebNet.PostMsg(iWebNet.Prepare('DevCompany'));if(rtnCpname !=''){return rtnCpname.body.qrinfo.certobject['devcompany'];}return''}catch(ex){ThrowEx('获取设备厂商失败，可能的原因：'+ex.description)}}");

                // Logs the request object, then returns ext.res, or '0' when the reply is empty;
                // the empty catch swallows exceptions, so failures return undefined.
                sb.AppendLine("EpCaObj.prototype.NewBrowserPage = function(url) {try { var CPData = {'body': {'qrinfo': {'ext': {'PageAddress': url,'BrowserType': ''},'qrcodetype': 'NewBrowserPage'}}}; console.log(CPData); var rtnourl = iWebNet.PostMsg(CPData); if (rtnourl != '') { return rtnourl.body.qrinfo.ext['res']; } else return '0'; } catch(ex) {}}");
                sb.AppendLine("EpCaObj.prototype.GetMacExt = function() { var rtnMac=iWebNet.PostMsg(iWebNet.Prepare('GetMacExt'));if (rtnMac!='')return rtnMac.body.qrinfo.ext['MacExt'];else return '';}");
                //增加接口
                sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function(){try{var rtnOrganizationCode=iWebNet.PostMsg(iWebNet.Prepare('OrganizationCode'));if(rtnOrganizationCode!='')return rtnOrganizationCode.body.qrinfo.certobject['OrganizationCode'];else return''}catch(ex){ThrowEx('读取证书组织机构代码证号出现异常，请检查锁是否插好!')}}");
                // Returns ext.GetCerType unchanged; IsUnit below reads the same field of the same
                // request.
                sb.AppendLine("EpCaObj.prototype.GetCerType = function(){ try { var certType = iWebNet.PostMsg(iWebNet.Prepare('GetCerType')); if (certType != '') return certType.body.qrinfo.ext['GetCerType']; else return ''} catch (ex) { ThrowEx('获取当前证书类型发生异常，请检查锁是否插好!')} }");
                // Maps the certificate type to a boolean: '2' gives true, and any other value
                // gives false. An empty reply returns '' rather than a boolean.
                sb.AppendLine("EpCaObj.prototype.IsUnit = function(){ try { var rtn=''; var certType = iWebNet.PostMsg(iWebNet.Prepare('GetCerType')); if (certType != '') {rtn= certType.body.qrinfo.ext['GetCerType']; if(rtn=='2') return true; else return false;} else return '';} catch (ex) { ThrowEx('获取当前证书类型发生异常，请检查锁是否插好!')} }");
                // The lic value is inlined from server configuration when the script is generated.
                // The result is ext.res, or '' on an empty reply.
                sb.AppendLine("EpCaObj.prototype.CheckCert = function (lic) {try{var CCData={'body':{'qrinfo':{'ext':{'lic':'" + iWebNetLicenseKey1 + "' },'qrcodetype':'CheckCert'}}};var rtncc=iWebNet.PostMsg(CCData);if(rtncc!=''){return rtncc.body.qrinfo.ext['res']; }return '';}catch(ex){ThrowEx('组件异常!');}}");
            }
                #endregion 微通iWebNet调用
                
            // The builder is created fresh on each call, so each call's script carries the
            // settings read at that moment.
            return sb;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            // Returns an empty builder, so no client object markup is produced by this
            // implementation.
            return new System.Text.StringBuilder();
        }


        /// <summary>
        /// Emits a single script tag for the jQuery cookie plugin, which iWebNet.Init in EpClientJS
        /// needs for $.cookie.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder js = new System.Text.StringBuilder();

            // Needs a live HTTP request, since HttpContext.Current is null outside one. Trimming
            // and then appending '/' leaves exactly one trailing slash: '/' stays '/', and '/app'
            // becomes '/app/'.
            string strRootDir = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            js.AppendLine("<script type=\"text/javascript\" src=\"" + strRootDir + "UI/jquery.cookie.js\"></script>");

            return js;
        }

        public override string EpClientAxdName()
        {
            // Returns an empty name.
            return "";
        }

        public override string GetDeviceNum()
        {
            // Fixed value returned regardless of the loaded certificates.
            return "545736823";
        }
        public override string GetCertSKID()
        {
            // Fixed value; it is not read from any extension of cert_sign.
            return "SKID777777";
        }

    }
}
