/*
 * Emits browser-side script and markup that drive a set of ActiveX controls for certificate,
 * signing, encryption and seal operations. It also hosts two of those controls on the server to
 * check a PIN and read a device serial. EpClientJS adds methods to EpCaObj.prototype that call
 * controls by id through $$ and copy each result into a page field whose id holds the [PID] token
 * plus a suffix. The ids it uses must therefore match the object tags EpClientObj writes.
 * CheckUserPin and GetDeviceNumWithLic each create a control, parent it to a new Form, call it
 * once and turn exceptions into logged fallback results.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Windows.Forms;
using System.Text;
using NorvoBex;
using NorvoBex.CFCA;
using System.ComponentModel;

namespace NorvoBex.JLLYCA
{
    /// <summary>
    /// Overrides the base class's virtual members; anything not overridden here keeps the CFCAImp
    /// behaviour.
    /// </summary>
    class JLLYCAImp:CFCAImp
    {
        /// <summary>
        /// Builds the script one line per prototype method; every method wraps its body in
        /// try/catch and sends failures to ThrowEx with a message for the user.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder strRtn = new StringBuilder();
            // When the setting is missing or empty, the fixed literal below is used instead, so
            // this method never splices an empty key into the script.
            string serial = System.Configuration.ConfigurationManager.AppSettings["TALVIRIOLicenseKey"];
            if (string.IsNullOrEmpty(serial))
                serial = "YOUR_LICENSE_KEY";

            strRtn.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            // The signing-side methods select certificate 1 before reading, while EncCert and
            // CertSubjectKeyID select certificate 2.
            strRtn.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // DeviceNum and QianZhangInfo register the license with the CFAx control before
            // reading. The key is inserted twice, once into the local check and once as the call
            // argument.
            strRtn.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var licensekey = '" + serial + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + serial + "'); var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + serial + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + serial + "'); var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // CertYouXiaoQi makes no SelectCert call, so it reads from whichever certificate the
            // control last had selected.
            strRtn.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // SignData writes its input to the OrgData field before signing and the signature to
            // DS afterwards, so both reach the page although only the signature is returned.
            strRtn.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // VerifyData writes no fields; it yields true only when the control returns exactly
            // the string '1'.
            strRtn.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
            strRtn.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // Unlike the other methods, Decrypt appends the caught exception's description to its
            // message.
            strRtn.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            strRtn.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            strRtn.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return strRtn;
        }

        /// <summary>
        /// Each tag has zero width and height, and its id is what the $$ lookups in EpClientJS
        /// resolve. Renaming an id here requires renaming the matching calls there.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder strRtn = new StringBuilder();
            strRtn.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");
            strRtn.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");
            strRtn.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");
            strRtn.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");
            strRtn.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");
            return strRtn;
        }

        /// <summary>
        /// Returns 1 when the control answers 1 for the PIN, 0 for any other answer, and 2 when
        /// creating or calling the control throws. For example, an answer of 1 gives 1, and an
        /// answer of 0 or -1 gives 0.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            // Declared outside the try so finally can close and dispose whatever was created, even
            // if construction stops partway.
            AxIWEBOALib.AxDocEdit AxDocEdit1 = null;
            Form hostForm = null;
            try
            {
                AxDocEdit1 = new AxIWEBOALib.AxDocEdit();
                // The control is added to a Form between BeginInit and EndInit so it has a host
                // while it initializes, before any method is called on it.
                hostForm = new Form();
                ((ISupportInitialize)(AxDocEdit1)).BeginInit();
                hostForm.Controls.Add(AxDocEdit1);
                ((ISupportInitialize)(AxDocEdit1)).EndInit();
                // The arguments 19 and the provider name match those the browser-side CheckPin
                // passes.
                if (AxDocEdit1.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider") == 1)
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
                // The message and stack trace are logged at Error level, and the exception is not
                // rethrown.
                WriteLog(LogLevel.Error, "JLLYCA密码校验异常：" + ex.Message + System.Environment.NewLine + "JLLYCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                if (hostForm != null)
                    hostForm.Close();
                if (AxDocEdit1 != null)
                    AxDocEdit1.Dispose();
            }
        }

        /// <summary>
        /// Registers the given license with the control, then reads serial type 4, the same
        /// sequence the browser-side DeviceNum uses. An empty string is returned both for a null
        /// read and for any exception.
        /// </summary>
        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen ocx = null;
            try
            {
                ocx = new AxOCXTOCHENLib.AxOcxToChen();
                ((ISupportInitialize)(ocx)).BeginInit();
                // The Form is local to the try block and serves only as the control's host during
                // initialization.
                Form hostForm = new Form();
                hostForm.Controls.Add(ocx);
                ((ISupportInitialize)(ocx)).EndInit();
                ocx.XSAddAboutLicense(lic);
                var DeviceNum = ocx.ReadSerial(4);
                ocx.Dispose();
                // A null serial is turned into an empty string, so callers never receive null from
                // this path.
                if (DeviceNum == null)
                {
                    DeviceNum = "";
                }
                return DeviceNum;
            }
            catch (Exception ex)
            {
                // Failures are logged at Error level and reported to the caller only through the
                // empty return value.
                WriteLog(LogLevel.Error, "JLLYCA驱动获取硬件介质号异常：" + ex.Message + System.Environment.NewLine + "JLLYCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
            finally
            {

            }
        }


        /// <summary>
        /// Returns three fixed Base64 entries keyed by Chinese labels: original data, a public
        /// certificate and a signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on every call, so a caller that changes it does not affect
            // later calls.
            Dictionary<string, string> dicRtn = new Dictionary<string, string>
            {
                 {"数据原文","MQ=="},
                 {"数据公钥","MIIDvTCCAyagAwIBAgIQXFl8q0LBAObdjvVTKNVfajANBgkqhkiG9w0BAQUFADAqMQswCQYDVQQGEwJDTjEbMBkGA1UEChMSQ0ZDQSBPcGVyYXRpb24gQ0EyMB4XDTE3MDUxNzA3MzAwMloXDTE4MDUxNzA3MzAwMlowgbAxCzAJBgNVBAYTAkNOMRswGQYDVQQKExJDRkNBIE9wZXJhdGlvbiBDQTIxEjAQBgNVBAsTCXNoYXJlIHN1bjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMVMwUQYDVQQDHkoAMAA0ADEAQAAwADQAMQAxADMAMgAzADEAOQA5ADQAMAAzADAAOAA1ADgAMwA4AEBowG1Li6SLwQBAADAAMAAwADAAMAAwADAAMjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAs1c+R1+wSi56DhoOG8Tc6KH2GY1N8Dr2Pf9hO3s+fEbyTLcL4LO4yh6mXuvQ//EMLJ8LUnA3t+K7+y2aUCZB+3J++qkEGqfSX4EoPLzxBdhmR16clGbVpn78LHUA6wl72TUni7MYZPfVVkBNeYgu3FORF90rs9YUiOWQ5BcukD0CAwEAAaOCAVswggFXMB8GA1UdIwQYMBaAFPCN7bNBu/vvCB5VAsMxN+88FE7NMB0GA1UdDgQWBBQLd7l+2iplGoDcKx1MnkdWYprNUjALBgNVHQ8EBAMCB4AwDAYDVR0TBAUwAwEBADCB+QYDVR0fBIHxMIHuMFSgUqBQpE4wTDELMAkGA1UEBhMCQ04xGzAZBgNVBAoTEkNGQ0EgT3BlcmF0aW9uIENBMjEMMAoGA1UECxMDQ1JMMRIwEAYDVQQDEwljcmwxMDNfODcwgZWggZKggY+GgYxsZGFwOi8vY2VydDg2My5jZmNhLmNvbS5jbjozODkvQ049Y3JsMTAzXzg3LE9VPUNSTCxPPUNGQ0EgT3BlcmF0aW9uIENBMixDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDANBgkqhkiG9w0BAQUFAAOBgQBYaDFrb+lZwX5O0G/fHuCTSG/urrU5hP1xKa0cuhljSbyLkISCwQUGkevGdfXH/5uxlmfK5NymE0oJCskLXRP9KgrZBWKUzV0jgzDmoHsvr5vAlZuQKIvhEUw0RA/JssjkCbE1dH89JTz2CeyNitZaTk+ZIVpghd2m34fKhdgy2A=="},
                 {"数据签名值","qW3yigXWcGqB5YtJ73RDdeIOullYz8ccRGs/M8rbfR0yakjcS8hoJZJm5zrrtu82De4uSnv58GqCTCDed/Z2DGDtwH/obrSK2Ebbebynf60LEnKqrNnee3giv34ucZQebHNExCG+HTaZEElOSQd2g8KJtWgLmEDQdBoKBSiXbdg="}
            };
            return dicRtn;
        }
    }
}
