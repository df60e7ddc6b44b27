/*
 * A test certificate-authority implementation of CommonCA that answers every call with fixed or
 * locally built results instead of contacting a device. CAInit stores the CA type and loads two
 * certificates from embedded base64 text into cert_sign and cert_encry. The certificate getters
 * read those fields, so CAInit must run first, and CAClose sets them back to null. Signing,
 * verifying, key wrapping and PIN checks return canned strings or numbers. EpClientJS and
 * EpClientJS4JS emit browser script, and the second supplies the cookie plugin that the first's
 * connection code calls.
 */
using System;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using NorvoBex;
using System.Web;

namespace NorvoBex.CATest1
{
    internal class CATest1Imp : CommonCA
    {
        /// <summary>
        /// Two empty program IDs. GetProgID returns this array itself, not a copy, so any change a
        /// caller makes to its elements persists in this instance.
        /// </summary>
        string[] ProgIDS = new string[2] {"", ""};
        /// <summary>
        /// Signing and encryption certificates. They are null from construction until CAInit calls
        /// SCCertInit, and null again after CAClose.
        /// </summary>
        X509Certificate2 cert_sign, cert_encry;
        /// <summary>
        /// CA type written into the emitted client script, both for iWebNet.Init and for the CAInit
        /// platform code. It starts at 1001 and CAInit replaces it with the caller's value.
        /// </summary>
        int Bid_CA = 1001;


        public CATest1Imp()
        {
        }

        /// <summary>
        /// Returns the constant 1001 for every instance, even after CAInit has stored a different
        /// value in Bid_CA.
        /// </summary>
        public override int CAType()
        {
            return 1001;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Stores the requested type for the client script, clears both certificates and reloads
        /// them. It returns 1 on every path that finishes. If SCCertInit throws, the exception
        /// propagates out of this method.
        /// </summary>
        public override int CAInit(int CAType)
        {
            
            Bid_CA = CAType;

            cert_sign = null;
            cert_encry = null;
            SCCertInit();

            return 1;
        }

        public override void CAClose()
        {
            cert_sign = null;
            cert_encry = null;
        }

        /// <summary>
        /// Accepts any certificate arguments, stores none of them and returns 1.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {

            return 1;
        }

        /// <summary>
        /// Builds both certificates from the embedded base64 text. cert_sign is assigned before
        /// cert_encry is built, so a failure on the second string leaves only cert_sign set.
        /// </summary>
        private void SCCertInit() {

            string _signomp = "MIID5TCCAs2gAwIBAgIKHKC5owAAAAAW+zANBgkqhkiG9w0BAQUFADAmMRcwFQYKCZImiZPyLGQBGRYHZ3RpZ25ldzELMAkGA1UEAxMCQ0EwHhcNMTcwNDE0MDg1MTM2WhcNMzEwNjI0MDAzNDA2WjBXMS0wKwYDVQQKDCTmsZ/oi4/lm73ms7DmlrDngrnova/ku7bmnInpmZDlhazlj7gxEjAQBgNVBAsMCeW8gOWPkemDqDESMBAGA1UEAwwJ6buE5LyK6I65MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDo/9oJdf5eelRzNA3lqWymKFRTO2GyoLJ3kUIspz/aYcJfbswBobmkCjPKznQfyYpHDRCWdQqUEzMXU+NU+xciUfpQIBpjEX0RyE3egz939y47eQHD2UB210wDOgmAt0Fxhx0UEsmu0mp0XVur2L4Ahf46CPTxdG6HBGoALVeqpQIDAQABo4IBZjCCAWIwDgYDVR0PAQH/BAQDAgTwMEQGCSqGSIb3DQEJDwQ3MDUwDgYIKoZIhvcNAwICAgCAMA4GCCqGSIb3DQMEAgIAgDAHBgUrDgMCBzAKBggqhkiG9w0DBzAdBgNVHQ4EFgQU14CPL0iguPXLDgmvVEnYeMVpJVEwEwYDVR0lBAwwCgYIKwYBBQUHAwIwHwYDVR0jBBgwFoAUo0fMOdcmZCN/GIxQEHS9TZjrWpswSwYDVR0fBEQwQjBAoD6gPIYbaHR0cDovL2NhL0NlcnRFbnJvbGwvQ0EuY3Jshh1maWxlOi8vXFxDQVxDZXJ0RW5yb2xsXENBLmNybDBoBggrBgEFBQcBAQRcMFowKgYIKwYBBQUHMAKGHmh0dHA6Ly9jYS9DZXJ0RW5yb2xsL0NBX0NBLmNydDAsBggrBgEFBQcwAoYgZmlsZTovL1xcQ0FcQ2VydEVucm9sbFxDQV9DQS5jcnQwDQYJKoZIhvcNAQEFBQADggEBACBmr72H34kaspP2r/mJzHZZg3RuwPfa9X2XhurREoBjTOYehPfMxaOYXGgpDMOVHUcTkLSSyiEEE0Z1DzFHqW5chyoMTgq9zu6H+f6JNeSVu9QBOMZRDxl4dwP/ISylkcgHU4NFj1bNu165cXlUPQO9FKtpsOgAcWlEab1bWovsfPO1pcl4Le9/EWCAtnIWZr99Xh3iGXjX6DWYxSoaNfShuTju+asRPpbNFiFpbDLGC9PtsE6FVVRmSXsgUwnqG1OphUoia4yAUliF1kPs8qwpiSI6KGL2jfeO/DpV9JyJ2wjlnUcxk7uR5emxPBwLJu+Q5LOLd6DHKnuDkOm+H/M=";
            string _encomp = "MIID5TCCAs2gAwIBAgIKHKC5owAAAAAW+zANBgkqhkiG9w0BAQUFADAmMRcwFQYKCZImiZPyLGQBGRYHZ3RpZ25ldzELMAkGA1UEAxMCQ0EwHhcNMTcwNDE0MDg1MTM2WhcNMzEwNjI0MDAzNDA2WjBXMS0wKwYDVQQKDCTmsZ/oi4/lm73ms7DmlrDngrnova/ku7bmnInpmZDlhazlj7gxEjAQBgNVBAsMCeW8gOWPkemDqDESMBAGA1UEAwwJ6buE5LyK6I65MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQDo/9oJdf5eelRzNA3lqWymKFRTO2GyoLJ3kUIspz/aYcJfbswBobmkCjPKznQfyYpHDRCWdQqUEzMXU+NU+xciUfpQIBpjEX0RyE3egz939y47eQHD2UB210wDOgmAt0Fxhx0UEsmu0mp0XVur2L4Ahf46CPTxdG6HBGoALVeqpQIDAQABo4IBZjCCAWIwDgYDVR0PAQH/BAQDAgTwMEQGCSqGSIb3DQEJDwQ3MDUwDgYIKoZIhvcNAwICAgCAMA4GCCqGSIb3DQMEAgIAgDAHBgUrDgMCBzAKBggqhkiG9w0DBzAdBgNVHQ4EFgQU14CPL0iguPXLDgmvVEnYeMVpJVEwEwYDVR0lBAwwCgYIKwYBBQUHAwIwHwYDVR0jBBgwFoAUo0fMOdcmZCN/GIxQEHS9TZjrWpswSwYDVR0fBEQwQjBAoD6gPIYbaHR0cDovL2NhL0NlcnRFbnJvbGwvQ0EuY3Jshh1maWxlOi8vXFxDQVxDZXJ0RW5yb2xsXENBLmNybDBoBggrBgEFBQcBAQRcMFowKgYIKwYBBQUHMAKGHmh0dHA6Ly9jYS9DZXJ0RW5yb2xsL0NBX0NBLmNydDAsBggrBgEFBQcwAoYgZmlsZTovL1xcQ0FcQ2VydEVucm9sbFxDQV9DQS5jcnQwDQYJKoZIhvcNAQEFBQADggEBACBmr72H34kaspP2r/mJzHZZg3RuwPfa9X2XhurREoBjTOYehPfMxaOYXGgpDMOVHUcTkLSSyiEEE0Z1DzFHqW5chyoMTgq9zu6H+f6JNeSVu9QBOMZRDxl4dwP/ISylkcgHU4NFj1bNu165cXlUPQO9FKtpsOgAcWlEab1bWovsfPO1pcl4Le9/EWCAtnIWZr99Xh3iGXjX6DWYxSoaNfShuTju+asRPpbNFiFpbDLGC9PtsE6FVVRmSXsgUwnqG1OphUoia4yAUliF1kPs8qwpiSI6KGL2jfeO/DpV9JyJ2wjlnUcxk7uR5emxPBwLJu+Q5LOLd6DHKnuDkOm+H/M=";

            // The UTF-8 bytes of the base64 text go straight to the X509Certificate2 byte-array
            // constructor, which throws CryptographicException on data it cannot parse.
            cert_sign = new X509Certificate2(Encoding.UTF8.GetBytes(_signomp));
            cert_encry = new X509Certificate2(Encoding.UTF8.GetBytes(_encomp));
        }

        /// <summary>
        /// Serial number of the signing certificate as the hex string X509Certificate2 reports it.
        /// Requires CAInit first.
        /// </summary>
        public override string GetCertSN()
        {
            return cert_sign.SerialNumber;
        }

        /// <summary>
        /// Full subject distinguished name of the signing certificate, not only its common name.
        /// </summary>
        public override string GetCertUnitName()
        {
            return cert_sign.Subject;
        }

        public override string GetCertValidDate()
        {
            // NotAfter is given in local time. The pattern gives a four-digit year, zero-padded
            // month, day, hour, minute and second, and a 24-hour clock because of HH.
            return cert_sign.NotAfter.ToString("yyyy-MM-dd HH:mm:ss");
        }

        public override string GetCertDN(string WhichDN)
        {
            // Returns the issuer distinguished name of the signing certificate.
            return cert_sign.Issuer;
        }

        public override string GetCertConext()
        {
            // DER export of the signing certificate, base64-encoded without PEM header lines. The
            // private key is not included.
            return Convert.ToBase64String(cert_sign.Export(X509ContentType.Cert));
        }
        /// <summary>
        /// Produces a marker string, not a signature. For example, "abc" becomes
        /// "CATest1SignedStr+abc".
        /// </summary>
        public override string SignData(string strData , short nDigest)
        {
            return "CATest1SignedStr+" + strData;
        }

        /// <summary>
        /// Reports verification success as the string "1" for every combination of arguments.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {

            return "1";
        }

        /// <summary>
        /// Returns "1" for any data, certificate and signature.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            return "1";
        }

        /// <summary>
        /// Same DER-then-base64 export as GetCertConext, applied to the encryption certificate.
        /// </summary>
        public override string GetCertEncrypt()
        {
            return Convert.ToBase64String(cert_encry.Export(X509ContentType.Cert));
        }

        /// <summary>
        /// Wraps data by prefixing the marker "CATest1". For example, "key" becomes "CATest1key".
        /// GetDecryptSK reverses this.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            return "CATest1" + strData;
        }

        /// <summary>
        /// Splits on the marker and keeps the second piece, so "CATest1key" gives ["", "key"] and
        /// returns "key". Input without the marker splits into one element, and index 1 then throws
        /// IndexOutOfRangeException. If the data itself contains the marker, only the text up to
        /// its next occurrence comes back: "CATest1aCATest1b" returns "a".
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            return strData.Split(new string[] { "CATest1" }, StringSplitOptions.None)[1];
        }

        public override int CheckUserPin(string strPwd)
        {
            // Returns 2 for every password.
            return 2;
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Reports the double-certificate kind, which matches the separate signing and encryption
        /// certificates this class holds.
        /// </summary>
        public override AlvorioCAType.EpCertType CertType() {

            return AlvorioCAType.EpCertType.MPDoubleCert;
        }

        /// <summary>
        /// Builds client script that attaches methods to EpCaObj.prototype. IsIEBrowser selects the
        /// script family: CAPICOM ActiveX calls against the user's certificate store, or JSON
        /// requests to a local HTTP service through iWebNet. Each getter writes its result into the
        /// element $$ finds for a "[PID]"-prefixed id and returns it.
        /// </summary>
        public override StringBuilder EpClientJS()
        {

            var SB = new StringBuilder();


            IsIEBrowser = false;
            if (IsIEBrowser)
            {

                SB.AppendLine("var CAPICOM_CURRENT_USER_STORE = 2;var CAPICOM_ENCODE_BASE64 = 0;var CAPICOM_INFO_SUBJECT_SIMPLE_NAME = 0;var CAPICOM_CERTIFICATE_FIND_ISSUER_NAME = 2;var CAPICOM_STORE_OPEN_READ_ONLY = 0;var CAPICOM_AUTHENTICATED_ATTRIBUTE_SIGNING_TIME = 0;var CAPICOM_E_CANCELLED = -2138568446;var CAPICOM_VERIFY_SIGNATURE_ONLY = 0; var CAPICOM_VERIFY_SIGNATURE_AND_CERTIFICATE = 1;var CAPICOM_CERTIFICATE_FIND_TIME_VALID = 9;var CAPICOM_CERTIFICATE_FIND_SHA1_HASH = 0;var CAPICOM_CERTIFICATE_FIND_EXTENDED_PROPERTY = 6;var CERT_KEY_SPEC_PROP_ID = 6;var CAPICOM_CERTIFICATE_FIND_KEY_USAGE = 12;var CAPICOM_DIGITAL_SIGNATURE_KEY_USAGE = 0x00000080;var CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE = 16;var CAPICOM_HASH_ALGORITHM_SHA1 = 0; var Thumbprint; var DigitalCert;var KeyCert; var EpontIss ='CN=CA, DC=sampledomain';");
                SB.AppendLine("function InitszThumbprint() {var szStore = 'my';if (typeof (MyStore) != 'object') {var MyStore = new ActiveXObject('CAPICOM.Store'); }try {MyStore.Open(CAPICOM_CURRENT_USER_STORE, szStore, CAPICOM_STORE_OPEN_READ_ONLY);}catch (e) {if (e.number != CAPICOM_E_CANCELLED) {alert('选择的证书有问题，请确认USBkey是否正确插入!');}}var Certificates = MyStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_KEY_USAGE, CAPICOM_DIGITAL_SIGNATURE_KEY_USAGE).Find(CAPICOM_CERTIFICATE_FIND_TIME_VALID); Thumbprint = Certificates.Item(1).Thumbprint;return Thumbprint;}");
                SB.AppendLine("function getDigitalCert() {  if(Thumbprint==null) Thumbprint = InitszThumbprint();var szThumbprint = InitszThumbprint();var MyStore = new ActiveXObject('CAPICOM.Store');try {MyStore.Open(CAPICOM_CURRENT_USER_STORE, 'My', CAPICOM_STORE_OPEN_READ_ONLY);}catch (e) {if (e.number != CAPICOM_E_CANCELLED) {alert('选择证书有问题，请确认USBkey正确插入!');return false;}}var FilteredCertificates = MyStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_SHA1_HASH, Thumbprint); for(i=1;i<=FilteredCertificates.Count;i++){ if (FilteredCertificates.Item(i).IssuerName != EpontIss) continue; else DigitalCert = FilteredCertificates.Item(i); } return DigitalCert;}");
                SB.AppendLine("function getKeyCert() {var MyStore = new ActiveXObject('CAPICOM.Store');try { MyStore.Open(CAPICOM_CURRENT_USER_STORE, 'My', CAPICOM_STORE_OPEN_READ_ONLY);}catch (e) {if (e.number != CAPICOM_E_CANCELLED) {alert('选择证书有问题，请确认USBkey正确插入!');return false;}}var Certificates = MyStore.Certificates.Find(CAPICOM_CERTIFICATE_FIND_KEY_USAGE, CAPICOM_DATA_ENCIPHERMENT_KEY_USAGE);var SelectedCertificate = Certificates.Select();KeyCert = SelectedCertificate.Item(1);return KeyCert; }");
                SB.AppendLine("function GetHash(OrgData) {try {var HashedData = new ActiveXObject('CAPICOM.HashedData');HashedData.Algorithm = CAPICOM_HASH_ALGORITHM_SHA1;HashedData.Hash(OrgData);return HashedData.Value;} catch (e) {alert('获取hash失败：' + e.description);return false;}} ");
                SB.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                SB.AppendLine("EpCaObj.prototype.ClientSignCertSN = function() { if(DigitalCert==null||DigitalCert==undefined) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.SerialNumber;$$('[PID]SN').value=rtn; return rtn; }");
                SB.AppendLine("EpCaObj.prototype.ClientSignCertCN =function() { if(DigitalCert==null||DigitalCert==undefined) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.GetInfo(CAPICOM_INFO_SUBJECT_SIMPLE_NAME);$$('[PID]CN').value=rtn; return rtn; }");
                SB.AppendLine("EpCaObj.prototype.SignCert = function() { if(DigitalCert==null||DigitalCert==undefined) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; var rtn = Certificates.Export(CAPICOM_ENCODE_BASE64); $$('[PID]PublicKey').value=rtn; return rtn; }");
                SB.AppendLine("EpCaObj.prototype.EncCert =function() { if(KeyCert == null||KeyCert==undefined) KeyCert=getKeyCert(); var Certificates = KeyCert; var rtn = Certificates.Export(CAPICOM_ENCODE_BASE64);$$('[PID]EPublicKey').value=rtn; return rtn; }");
                SB.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = $$('Ax').ReadSerial(4); $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ var szResult = '';var isResult = true;if(KeyCert==null) KeyCert=getKeyCert();var Certificates = KeyCert;if (Certificates.Extensions() == null) {alert('获取使用者密钥标识符失败！');} else {for (var i = 1; i <= Certificates.Extensions().Count; i++) {if (Certificates.Extensions(i).OID.FriendlyName == '使用者密钥标识符') {szTmp = Certificates.Extensions(i).EncodedData.Format(isResult);for (var j = 0; j <= szTmp.length; j++) {szResult = szResult + szTmp.substr(j, 1);}}} var rtn = szResult.replace(/[ ]/g, '').replace('\\r', '').replace('\\n', ''); $$('[PID]CK').value=rtn; return rtn;}}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = $$('Ax').ReadSealInfo(); $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function() {try{ var Certificates = getDigitalCert();var d= new Date(Certificates.ValidToDate); var rtn = d.getFullYear() + '-' + (d.getMonth() + 1) + '-' + d.getDate() + ' ' + d.getHours() + ':' + d.getMinutes() + ':' + d.getSeconds(); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('Ax').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.SignData = function(OrgData) {try { $$('[PID]OrgData').value=OrgData; var SignedData = new ActiveXObject('CAPICOM.SignedData');var Signer = new ActiveXObject('CAPICOM.Signer');SignedData.Content = GetHash(OrgData);if (DigitalCert == null) DigitalCert = getDigitalCert();Signer.Certificate = DigitalCert; var rtn = SignedData.Sign(Signer, false, CAPICOM_ENCODE_BASE64); $$('[PID]DS').value=rtn; return rtn; }catch (e) {if (e.number != -2146893792) {alert('请确认USBkey是否正确插入或者IE安全设置是否正确。' + e.description);}return false;} }");
                SB.AppendLine("EpCaObj.prototype.VerifyData =  function(OrgData, SignCerInfo, SignInfo) {var SignedData = new ActiveXObject('CAPICOM.SignedData');try { SignedData.Verify(SignInfo, false, CAPICOM_VERIFY_SIGNATURE_ONLY);return (SignedData.Content==GetHash(OrgData)); }catch (e) {alert('数字签名验证失败！' + e.description);return false;}return true;}");
                SB.AppendLine("EpCaObj.prototype.Encrypt =  function(OrgData) {if (OrgData != '') { if (KeyCert == null||KeyCert==undefined) KeyCert = getKeyCert();var Certificates = KeyCert;var EnvelopedData = new ActiveXObject('CAPICOM.EnvelopedData');try {EnvelopedData.Recipients.Add(Certificates);EnvelopedData.Content = OrgData;var szEnvelopedData = EnvelopedData.Encrypt(CAPICOM_ENCODE_BASE64);} catch (e) {if (e.number != -2146893792) {alert('请确认USBkey是否正确插入或者IE安全设置是否正确。' + e.description);}return '';}return szEnvelopedData; ;} else {alert('加密明文不能为空！');}}");
                SB.AppendLine("EpCaObj.prototype.Decrypt = function(JiaMiData) {if (JiaMiData != '') { if (KeyCert == null||KeyCert==undefined) KeyCert = getKeyCert();var Certificates = KeyCert;var EnvelopedData = new ActiveXObject('CAPICOM.EnvelopedData');EnvelopedData.Recipients.Add(Certificates);try {EnvelopedData.Decrypt(JiaMiData);var szEnvelopedData = EnvelopedData.Content;} catch (e) {if (e.number != -2146893792) {alert('请确认USBkey是否正确插入或者IE安全设置是否正确。' + e.description);}return '';} return szEnvelopedData; } else {alert('加密密文不能为空！');}}");
                SB.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ if(DigitalCert==null||DigitalCert==undefined) DigitalCert=getDigitalCert(); var Certificates = DigitalCert; return Certificates.IssuerName;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                SB.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else {


                // iWebNet's request helper merges its defaults (synchronous POST, JSON, 6000 ms
                // timeout) with the caller's options and parses the response text as JSON. Init
                // first tries the port saved in the cookie "<catype>_port". Otherwise recon probes
                // ports def_port through def_port+9, 11345 to 11354 by default. connect accepts a
                // port only when the reply's CAType equals the configured catype, and then saves
                // the port in that cookie. When every probe fails, callme loads an
                // "iWebNet<catype>://" URL in a hidden iframe. PostMsg sends the body as JSON text
                // and returns the parsed reply, or "" when no reply arrives.
                SB.AppendLine(@"var iWebNet=function(){var e=function(a){window.alvorio?alvorio.alert(a):alert(a)},g=function(){if(window.XMLHttpRequest)return new window.XMLHttpRequest;if(window.ActiveXObject)try{return new window.ActiveXObject(""Microsoft.XMLHTTP"")}catch(a){console.error(a),e(""Your browser does not support XMLHTTP."")}else e(""Your browser does not support XMLHTTP."");return null},h=function(a,b){if(Object.assign)return Object.assign({},a,b);var c={},d;for(d in a)c[d]=a[d];for(d in b)c[d]=b[d];return c},k={type:""post"",async:!1,dataType:""json"",timeout:6E3},f=function(a){a=h(k,a);a.url||(a.url=config.rooturl+"":""+config.port);var b=g();if(b){b.open(a.type,a.url,a.async);var c=function(){if(4==b.readyState&&c)if(c=null,200==b.status){if(a.done)return a.done(JSON.parse(b.responseText));if(!a.async)return JSON.parse(b.responseText)}else{if(a.fail)return a.fail(b,b.status,b.responseText);if(!a.async)return b}};a.async&&(b.onreadystatechange=c);try{""post""==a.type?(b.setRequestHeader(""Content-Type"",""application/x-www-form-urlencoded""),b.send(JSON.stringify(a.data))):b.send(null)}catch(d){console&&console.error(d)}if(!a.async||4==b.readyState)return c()}};return{config:{rootUrl:""http://127.0.0.1"",def_port:11345},Init:function(a,b){if(a){console.info(""my catype:""+a);iWebNet.config.catype=a;b&&(iWebNet.config.def_port=b);var c=$.cookie(a+""_port"");c&&iWebNet.connect(c)||iWebNet.recon()}},connect:function(a){var b=iWebNet.config.rootUrl+"":""+a;console.info(""connecting to ""+b);return f({type:""get"",url:b,timeout:150,done:function(b){console.info(""get catype:""+b.CAType);if(b.CAType==iWebNet.config.catype)return iWebNet.config.port=a,$.cookie(b.CAType+""_port"",a),console.info(""connected""),!0},fail:function(){console.info(""failed"")}})},recon:function(){for(var a=iWebNet.config.def_port;a<iWebNet.config.def_port+10;a++)if(iWebNet.connect(a))return!0;2<iWebNet.retried?e(""\u7a0b\u5e8f\u542f\u52a8\u5931\u8d25\uff0c\u8bf7\u91cd\u88c5\u9a71\u52a8\u540e\u91cd\u542f\u7535\u8111\u5c1d\u8bd5\u3002""):(iWebNet.retried=1,iWebNet.callme(iWebNet.config.catype))},callme:function(a){var b=document.createElement(""iframe"");b.src=""iWebNet""+a+""://CAType\x3d""+a;b.style.display=""none"";document.body.appendChild(b)},PostMsg:function(a){if(iWebNet.config.port||iWebNet.recon()){var b="""";f({data:a,url:iWebNet.config.rootUrl+"":""+iWebNet.config.port,done:function(a){b=a},fail:function(a,b,e){throw e;}});return b}},Prepare:function(a){return{body:{qrinfo:{qrcodetype:a}}}}}}();");
                // Runs when the script loads and uses $.cookie, so the jquery.cookie script from
                // EpClientJS4JS must already be on the page. With Bid_CA 1001 this emits
                // iWebNet.Init('1001') and uses the cookie "1001_port".
                SB.AppendLine("iWebNet.Init('" + Bid_CA.ToString() + "');");
                // Requests carry the operation in body.qrinfo.qrcodetype and extra arguments in
                // body.qrinfo.ext, and the answer is read back from the same ext object, here the
                // 'Mac' key.
                SB.AppendLine("EpCaObj.prototype.iWebOAMacAddress = function (type) {var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'iWebOAMac'}}}; var iwmac = iWebNet.PostMsg(mddata); if(iwmac!='') return iwmac.body.qrinfo.ext['Mac']}");
                SB.AppendLine("EpCaObj.prototype.MacAddress = function (type) {var mddata={'body':{'qrinfo':{'ext':{'MacMode':type },'qrcodetype':'Mac'}}}; var iwmac = iWebNet.PostMsg(mddata);  if(iwmac!='') return iwmac.body.qrinfo.ext['Mac']}");
                // Prepare builds the minimal request {body:{qrinfo:{qrcodetype:...}}} for
                // operations that take no arguments.
                SB.AppendLine("EpCaObj.prototype.iWebOAIP = function () {var iprtn = iWebNet.PostMsg(iWebNet.Prepare('iWebOAIp')); if(iprtn!='') return iprtn.body.qrinfo.ext['Ip']}");
                SB.AppendLine("EpCaObj.prototype.IP = function () {var iprtn = iWebNet.PostMsg(iWebNet.Prepare('ActiveIp')); if(iprtn!='') return iprtn.body.qrinfo.ext['Ip']}");
                SB.AppendLine("EpCaObj.prototype.HostName = function () {var hdrtn = iWebNet.PostMsg(iWebNet.Prepare('HostName')); if(hdrtn!='') return hdrtn.body.qrinfo.ext['HostName']}");
                SB.AppendLine("EpCaObj.prototype.HardID = function () {var hnrtn = iWebNet.PostMsg(iWebNet.Prepare('HardID')); if(hnrtn!='') return hnrtn.body.qrinfo.ext['HardID']}");
                SB.AppendLine("EpCaObj.prototype.DriverVersion = function (DQCode) {var dvdata={'body':{'qrinfo':{'ext':{'DQCode':DQCode },'qrcodetype':'DriverVersion'}}}; var dvversion = iWebNet.PostMsg(dvdata);  if(dvversion!='') return dvversion.body.qrinfo.ext['DriverVersion']}");
                // Adds platformcode, taken from Bid_CA, to the CAInit request. It returns true
                // only when the service replies with body.qrstatus equal to '1'.
                SB.AppendLine(@"EpCaObj.prototype.InitClientCert=function(){try{var pData=iWebNet.Prepare('CAInit');pData.body.qrinfo.platformcode='"+Bid_CA.ToString()+ "';var rtn=iWebNet.PostMsg(pData);if(rtn.body.qrstatus=='1')return true;else return false}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!')}}\r\n");
                // Certificate queries read their answer from body.qrinfo.certobject under a
                // per-operation key, here 'sn'. An empty reply returns '' and leaves the page
                // field unchanged.
                SB.AppendLine(@"EpCaObj.prototype.ClientSignCertSN=function(){try{var rtnSN=iWebNet.PostMsg(iWebNet.Prepare('ClientSignCertSN'));if(rtnSN!=''){var rtn=rtnSN.body.qrinfo.certobject['sn'];$$('[PID]SN').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!')}}");
                SB.AppendLine(@"EpCaObj.prototype.ClientSignCertCN=function(){try{var rtnCN=iWebNet.PostMsg(iWebNet.Prepare('ClientSignCertCN'));if(rtnCN!=''){var rtn=rtnCN.body.qrinfo.certobject['cn'];$$('[PID]CN').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!')}}");
                SB.AppendLine(@"EpCaObj.prototype.SignCert=function(){try{var rtnSC=iWebNet.PostMsg(iWebNet.Prepare('SignCert'));if(rtnSC!=''){var rtn=rtnSC.body.qrinfo.certobject['signcert'];$$('[PID]PublicKey').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!')}}");
                SB.AppendLine(@"EpCaObj.prototype.EncCert=function(){try{var rtnEC=iWebNet.PostMsg(iWebNet.Prepare('EncCert'));if(rtnEC!=''){var rtn=rtnEC.body.qrinfo.certobject['decryptcert'];$$('[PID]EPublicKey').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!')}}");
                SB.AppendLine(@"EpCaObj.prototype.DeviceNum=function(){try{var rtnDCN=iWebNet.PostMsg(iWebNet.Prepare('DeviceNum'));if(rtnDCN!=''){var rtn=rtnDCN.body.qrinfo.certobject['devicenum'];$$('[PID]DeviceNum').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!')}}");
                SB.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID=function(){try{var rtnCKID=iWebNet.PostMsg(iWebNet.Prepare('CertSubjectKeyID'));if(rtnCKID!=''){var rtn=rtnCKID.body.qrinfo.certobject['skid'];$$('[PID]CK').value=rtn;return rtn}else return''}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!')}}");
                // Makes no request: it blanks the QZ field and returns ''.
                SB.AppendLine(@"EpCaObj.prototype.QianZhangInfo=function(){try{var rtn='';$$('[PID]QZ').value=rtn;return rtn}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!')}}");
                SB.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi=function(){try{var rtnYXQ=iWebNet.PostMsg(iWebNet.Prepare('CertYouXiaoQi'));if(rtnYXQ!=''){var rtn=rtnYXQ.body.qrinfo.certobject['yxq'];$$('[PID]YXQ').value=rtn;return rtn;}else return'';}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!')}}");
                // The original text is written to the OrgData field before the request. Data to
                // sign goes in signatureobjects[0].org, and the signature comes back in
                // signatureobjects[0].signed.
                SB.AppendLine(@"EpCaObj.prototype.SignData= function(OrgData){$$('[PID]OrgData').value=OrgData;try{var SignData={'body':{'qrinfo':{'signatureobjects':[{'org':OrgData}],'qrcodetype':'SignData'}}};var rtnSigned=iWebNet.PostMsg(SignData);if(rtnSigned!=''){var rtn=rtnSigned.body.qrinfo.signatureobjects[0]['signed'];$$('[PID]DS').value=rtn;return rtn;}else return'';}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!')}}");
                // Sends data, signature and certificate together. It returns true only when the
                // first result's desc equals '1', and false for an empty reply or any other desc.
                SB.AppendLine(@"EpCaObj.prototype.VerifyData =  function (OrgData, SingCerInfo, SinInfo) {try{var VerifyData={'body':{'qrinfo':{'signatureobjects':[{'org':OrgData,'signed':SinInfo,'cert':SingCerInfo}],'qrcodetype':'VerifyData'}}};var rtnVRRes=iWebNet.PostMsg(VerifyData);if(rtnVRRes!=''){if(rtnVRRes.body.qrinfo.signatureobjects[0]['desc']=='1')return true;}return false;}catch(ex){ThrowEx('数据验签出现异常!')}}");
                // Returns '' locally without calling the service.
                SB.AppendLine(@"EpCaObj.prototype.Encrypt = function(OrgData) {try{return''}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!')}}");
                // Ciphertext goes in decryptobjects[0].encryed, and the plain text is read from
                // decryptobjects[0].org.
                SB.AppendLine(@"EpCaObj.prototype.Decrypt= function(JiaMiData){try{var DecData={'body':{'qrinfo':{'decryptobjects':[{'encryed':JiaMiData}],'qrcodetype':'Decrypt'}}};var rtnDec=iWebNet.PostMsg(DecData);if(rtnDec!='')return rtnDec.body.qrinfo.decryptobjects[0]['org'];else return''}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // The issuer name comes back under certobject 'dn'.
                SB.AppendLine(@"EpCaObj.prototype.Bfjg=function(){try{var rtnBfjg=iWebNet.PostMsg(iWebNet.Prepare('Bfjg'));if(rtnBfjg!='')return rtnBfjg.body.qrinfo.certobject['dn'];else return''}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!')}}");
                // Returns the ext.pwd value from the reply, or 0 when the reply is empty.
                SB.AppendLine(@"EpCaObj.prototype.CheckPin= function(pwd){try{var CPData={'body':{'qrinfo':{'ext':{'pwd':pwd },'qrcodetype':'CheckPin'}}};var rtnckp=iWebNet.PostMsg(CPData);if(rtnckp!=''){return rtnckp.body.qrinfo.ext['pwd']}return 0}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!')}}");

            }
            return SB;
        }

        /// <summary>
        /// Supplies no client object markup: the builder is empty.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            return new StringBuilder();
        }


        public override StringBuilder EpClientJS4JS()
        {
            // Needs a live request, since HttpContext.Current is read directly. A root application
            // "/" maps to "", so the script path is "/UI/jquery.cookie.js". An application at
            // "/app" gives "/app/UI/jquery.cookie.js".
            string appPath = HttpContext.Current.Request.ApplicationPath == "/" ? "" : HttpContext.Current.Request.ApplicationPath;

            var SB = new StringBuilder();


            // Loads the jQuery cookie plugin that iWebNet.Init and connect call as $.cookie.
            SB.AppendLine(@"<script type=""text/javascript"" src=""" + appPath + "/UI/jquery.cookie.js\"></script>");


            return SB;
        }

        public override string EpClientAxdName()
        {
            // No handler name is supplied; the result is an empty string.
            return "";
        }

        public override string GetDeviceNum()
        {
            // Returns a fixed device number string, whatever is plugged in.
            return "545736823";
        }

        public override string GetCertSKID()
        {
            // Returns a fixed subject key identifier string, not one read from cert_sign.
            return "SKID777777";

        }

    }
}
