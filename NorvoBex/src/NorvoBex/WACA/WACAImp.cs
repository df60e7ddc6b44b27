/*
 * Supplies the browser-side parts of a certificate provider: JavaScript that attaches methods to
 * EpCaObj.prototype, the hidden ActiveX object tags those methods reach through $$('id'), and a
 * fixed sample of data, certificate and signature. The script and the tags work as a pair, since
 * most script methods call a control by an id that EpClientObj declares, so a page needs both. The
 * license key read from configuration is spliced into the generated script as a string literal.
 */
#region

using System.Collections.Generic;
using System.Configuration;
using System.Text;

#endregion

namespace NorvoBex.WACA
{
    internal class WACAImp : CFCA.CFCAImp
    {
        /// <summary>
        /// Returns a fixed numeric type code and reads no state.
        /// </summary>
        public override int CAType()
        {
            return 250;
        }

        /// <summary>
        /// Builds the client script one line per method. Most methods call a control, copy its
        /// result into the page field named [PID] plus a suffix, and return it. A script exception
        /// becomes a ThrowEx call with a Chinese message, usually asking the user to check that the
        /// key device is plugged in.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sb = new StringBuilder();

            // A missing or empty WACALicenseKey setting falls back to the fixed default below, so
            // the generated script always embeds a non-empty key.
            string licenseKey = ConfigurationManager.AppSettings["WACALicenseKey"];

            if (string.IsNullOrEmpty(licenseKey))
            {
                licenseKey =
                    "YOUR_WACA_LICENSE_KEY";
            }

            // Performs no device check and always returns true.
            sb.AppendLine(
                "EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // SelectCert(1) runs before each read from the signing certificate, while EncCert and
            // CertSubjectKeyID select 2 instead.
            sb.AppendLine(
                "EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // The license is registered with CFAx only when the embedded literal is neither 'null'
            // nor empty. If registration or the first read throws, ReadSerial(4) is retried once
            // without it, and only a failure of that retry reaches ThrowEx.
            sb.AppendLine(
                "EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';var licensekey = '" + licenseKey +
                "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + licenseKey +
                "');rtn = $$('CFAx').ReadSerial(4);}catch(ex){ rtn = $$('CFAx').ReadSerial(4);} $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + licenseKey +
                "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + licenseKey +
                "'); var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Calls no SelectCert, so it reads whichever certificate an earlier call last
            // selected.
            sb.AppendLine(
                "EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + licenseKey +
                "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + licenseKey +
                "');rtn = $$('CFAx').ReadSealInfo();}catch(ex){ rtn = $$('CFAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // Stores the original text in the OrgData field before signing, so the page holds both
            // the input and the signature written to the DS field.
            sb.AppendLine(
                "EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Returns true only when DataVerify yields '1'. Any other result returns false without
            // raising an error.
            sb.AppendLine(
                "EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            sb.AppendLine(
                "EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            // Returns a fixed issuer string without touching the device.
            sb.AppendLine(
                "EpCaObj.prototype.Bfjg = function () { try{ return 'O = O=CFCA OCA1, C=CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            // Tries the PIN against the first provider with code 19. The second provider, with
            // code 1, is tried only when that check fails, and 1 is returned if it succeeds.
            // Otherwise the first provider's result is returned.
            sb.AppendLine(
                "EpCaObj.prototype.CheckPin = function (pwd) { try{var rtn1;var rtn2; var rtn1= $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');if(rtn1!=1) {var rtn2 = $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');if(rtn2==1)return 1;}return rtn1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            return sb;
        }

        /// <summary>
        /// Emits zero-sized object tags whose ids must match the names the script passes to $$, or
        /// those calls fail inside their try blocks.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine(
                "<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            sb.AppendLine(
                "<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            sb.AppendLine(
                "<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            sb.AppendLine(
                "<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            sb.AppendLine(
                "<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return sb;
        }

        /// <summary>
        /// Builds a new dictionary on every call, so a caller can change it without affecting later
        /// calls. Its keys are Chinese labels for original data, public-key certificate and
        /// signature value, and the values are base64 text.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>
                   {
                       {"数据原文", "MQ=="},
                       {
                           "数据公钥",
                           "MIIDoDCCAoigAwIBAgIFEodiUEEwDQYJKoZIhvcNAQEFBQAwITELMAkGA1UEBhMCQ04xEjAQBgNVBAoTCUNGQ0EgT0NBMTAeFw0yMDA1MTQxMDIwMDlaFw0yMTA1MTQxMDIwMDlaMIGPMQswCQYDVQQGEwJjbjESMBAGA1UEChMJQ0ZDQSBPQ0ExMRQwEgYDVQQLEwtzaGFyZXN1bnNtMjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMTkwNwYDVQQDDDAwNDFAWjMyMDY4MTE5OTY1MjU0NDU1NEDmtYvor5XkuKrkurrkuoxAMDAwMDAwMDEwgZ8wDQYJKoZIhvcNAQEBBQADgY0AMIGJAoGBAOuMo1X2XzyymUgXXqVqc/Vzfx6a13ktupQ6mUcuU3YoXksrqedoaaQgTPcNlRKkKVIH6RBuR/8xzwK+qFaK3Zom0Tu7Jlxm9XAyrX+uilQog2MKbrthDzVEq3//te21diQyY08nUgMFqRYew332daqAsEkQeHt042jmf35ggPnnAgMBAAGjgfMwgfAwHwYDVR0jBBgwFoAU0dvpiILl3RqPTKoAjL588qsb9tkwSAYDVR0gBEEwPzA9BghggRyG7yoBATAxMC8GCCsGAQUFBwIBFiNodHRwOi8vd3d3LmNmY2EuY29tLmNuL3VzL3VzLTE0Lmh0bTA4BgNVHR8EMTAvMC2gK6AphidodHRwOi8vY3JsLmNmY2EuY29tLmNuL1JTQS9jcmwyNDQwMy5jcmwwCwYDVR0PBAQDAgPIMB0GA1UdDgQWBBRZROVRVu1SeSoL9G4srg78t6Ol8zAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDQYJKoZIhvcNAQEFBQADggEBAJhYObgLZih8QtgV6Q0I3HdAuruxDO+2VuRl7392jCV8yNPgc8jB4eCH3XX6H+gSY0JAnJEBk/YzRoPW5WI6f3pypMt/xMVn/ASOVAxtpeWbofv4jQnn1n++zBi9SysJNRo9WCcn3DmI8rOnSNggcMfeBd5jujsyDVDYUdgUkIQ47loDPqbt4dSnNXdI87tYm1TB8zi4LbPVyubm6WYUbxSXbNno0fpGrkN0vjKTNX6tMeKY+oU6zEW/05iYVTV+MAj1JJvqQ3iwtQYFaWISvfToQXmJ55bGF2hEV4uNaBZZUliF8+yebKitmfeWs2jHc7PMMftbi8zMuAkDsNh1UTs="
                       },
                       {"数据签名值", "MLwQUcWLe/J6eAxsqYAqMcJxONcDU1NnWZlR81t4j332dGN9V2pQImUs9C1YfpEBvOx8gXv0L6Y1mMzyurrnTFYmI0iDv3mjY24xazBgrRae80K8k52rovtZW/9fb3LsrZP7Ce+ewIkwRzp7lDUwG8Nasi72WlalXdH9liwqdio="}
                   };
        }
    }
}
