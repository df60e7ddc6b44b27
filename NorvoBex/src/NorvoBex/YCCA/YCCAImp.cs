/*
 * Builds the browser-side script and markup for one certificate-device implementation by
 * overriding CFCAImp. EpClientObj emits hidden ActiveX object tags, and EpClientJS emits
 * JavaScript that attaches methods to EpCaObj.prototype. Those methods look up the objects by id
 * through $$(), so the ids in both methods must stay in step. UseCustomLayOut chooses the script
 * variant: one variant only returns device values, while the other also copies them into page
 * fields. The remaining overrides return fixed values or empty results, and T_SignInfo supplies a
 * constant sample of original data, certificate and signature.
 */
using NorvoBex.CFCA;
using System.Collections.Generic;
using System.Text;

namespace NorvoBex.YCCA
{
    /// <summary>
    /// Implementation selected by its CAType value; it inherits UseCustomLayOut and the virtual
    /// members it overrides from CFCAImp.
    /// </summary>
    class YCCAImp : CFCAImp
    {
        /// <summary>
        /// Returns a fixed constant; nothing here computes it.
        /// </summary>
        public override int CAType()
        {
            return 103;
        }

        /// <summary>
        /// Returns a new builder on each call, holding one line of script per EpCaObj method. Every
        /// generated method wraps its device call in try/catch and reports failures through ThrowEx
        /// with a message for the user.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbRtn = new StringBuilder();
            // When true, the methods only return values to the caller. When false, the proxy
            // variant below also writes most results into page elements.
            if (UseCustomLayOut)
            {
                //JS方式生成
                sbRtn.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // SelectCert(1) runs before each read of the signing certificate (SN, CN,
                // SignCert). Removing it would leave the read on whichever certificate the control
                // last selected.
                sbRtn.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertSn(); }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertUnitName();}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); return $$('DigitalSignOCX').GetCertConext();}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
                // EncCert and CertSubjectKeyID call SelectCert(2) first, so these reads use a
                // different certificate slot than the signing reads.
                sbRtn.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertEncrypt();}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ return $$('CFAx').ReadSerial(4);}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); return $$('DigitalSignOCX').GetCertKeyID();}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ return $$('CFAx').ReadSealInfo();}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                // Unlike the reads above, this one makes no SelectCert call before
                // GetCertValidDate.
                sbRtn.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('DigitalSignOCX').GetCertValidDate();}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ return $$('DigitalSignOCX').SignData(OrgData, '0');}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                // The result is compared as a string, so only a returned '1' yields true. Any
                // other return value yields false, while an exception goes to ThrowEx.
                sbRtn.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // This is the only handler that adds the exception's description to its message;
                // the others use fixed text.
                sbRtn.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                // Returns a constant issuer string without touching any device object.
                sbRtn.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'YCRA01 CSP v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                //代理类方式生成
                sbRtn.AppendLine(@"EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // In this variant each read stores its result in an element whose id is '[PID]'
                // plus a suffix, such as SN, CN, PublicKey, EPublicKey, DeviceNum, CK, QZ, YXQ,
                // OrgData or DS. The result is still returned. Those elements must exist, or the
                // assignment throws and the catch reports a device error.
                sbRtn.AppendLine(@"EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.DeviceNum = function () {try{ var rtn= $$('CFAx').ReadSerial(4);$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // ReadQianZhangInfo, VerifyData, Encrypt, Decrypt, Bfjg and CheckPin write no page
                // fields, and their script matches the first variant.
                sbRtn.AppendLine(@"EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return $$('CFAx').ReadInfoByType(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // OrgData is written to its field before signing, so if SignData throws,
                // [PID]OrgData already holds the input while [PID]DS keeps its old value.
                sbRtn.AppendLine(@"EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sbRtn.AppendLine(@"EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'YCRA01 CSP v1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }

            return sbRtn;
        }

        /// <summary>
        /// Each id emitted here (DigitalSignOCX, DSVerifyOCX, EncryptOCX, DeCryptOCX, CFAx) is one
        /// that EpClientJS looks up by name. Renaming an id breaks the matching script methods.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbRtn = new StringBuilder();
            // The objects are given height and width 0, so they load without showing anything on
            // the page.
            sbRtn.AppendLine(@"<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>"); //驱动程序1 DigitalSignOCX
            sbRtn.AppendLine(@"<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>"); //数字验签控件 DSVerifyOCX
            sbRtn.AppendLine(@"<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>"); //加密控件 用于对数据进行加密操作  EncryptOCX
            sbRtn.AppendLine(@"<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>"); //加密控件 用于对数据进行解密操作 DeCryptOCX
            sbRtn.AppendLine(@"<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>"); //签章控件

            return sbRtn;
        }

        /// <summary>
        /// Returns an empty name for this implementation.
        /// </summary>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// Returns an empty builder, so this implementation adds no script through this path.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder sbRtn = new StringBuilder();

            return sbRtn;
        }
        /// <summary>
        /// Returns the constant "2" as this implementation's certificate type.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

        /// <summary>
        /// Returns 2 for any strPwd without calling a device.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            return 2;
        }

        /// <summary>
        /// Builds a new dictionary on each call with three fixed entries, keyed by Chinese labels
        /// for original data, public key (a base64 certificate) and signature value.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {

            return new Dictionary<string, string>() { { "数据原文","MQ=="},  { "数据公钥", "MIIDvTCCAyagAwIBAgIQXFl8q0LBAObdjvVTKNVfajANBgkqhkiG9w0BAQUFADAqMQswCQYDVQQGEwJDTjEbMBkGA1UEChMSQ0ZDQSBPcGVyYXRpb24gQ0EyMB4XDTE3MDUxNzA3MzAwMloXDTE4MDUxNzA3MzAwMlowgbAxCzAJBgNVBAYTAkNOMRswGQYDVQQKExJDRkNBIE9wZXJhdGlvbiBDQTIxEjAQBgNVBAsTCXNoYXJlIHN1bjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMVMwUQYDVQQDHkoAMAA0ADEAQAAwADQAMQAxADMAMgAzADEAOQA5ADQAMAAzADAAOAA1ADgAMwA4AEBowG1Li6SLwQBAADAAMAAwADAAMAAwADAAMjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAs1c+R1+wSi56DhoOG8Tc6KH2GY1N8Dr2Pf9hO3s+fEbyTLcL4LO4yh6mXuvQ//EMLJ8LUnA3t+K7+y2aUCZB+3J++qkEGqfSX4EoPLzxBdhmR16clGbVpn78LHUA6wl72TUni7MYZPfVVkBNeYgu3FORF90rs9YUiOWQ5BcukD0CAwEAAaOCAVswggFXMB8GA1UdIwQYMBaAFPCN7bNBu/vvCB5VAsMxN+88FE7NMB0GA1UdDgQWBBQLd7l+2iplGoDcKx1MnkdWYprNUjALBgNVHQ8EBAMCB4AwDAYDVR0TBAUwAwEBADCB+QYDVR0fBIHxMIHuMFSgUqBQpE4wTDELMAkGA1UEBhMCQ04xGzAZBgNVBAoTEkNGQ0EgT3BlcmF0aW9uIENBMjEMMAoGA1UECxMDQ1JMMRIwEAYDVQQDEwljcmwxMDNfODcwgZWggZKggY+GgYxsZGFwOi8vY2VydDg2My5jZmNhLmNvbS5jbjozODkvQ049Y3JsMTAzXzg3LE9VPUNSTCxPPUNGQ0EgT3BlcmF0aW9uIENBMixDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDANBgkqhkiG9w0BAQUFAAOBgQBYaDFrb+lZwX5O0G/fHuCTSG/urrU5hP1xKa0cuhljSbyLkISCwQUGkevGdfXH/5uxlmfK5NymE0oJCskLXRP9KgrZBWKUzV0jgzDmoHsvr5vAlZuQKIvhEUw0RA/JssjkCbE1dH89JTz2CeyNitZaTk+ZIVpghd2m34fKhdgy2A=="}, {"数据签名值","qW3yigXWcGqB5YtJ73RDdeIOullYz8ccRGs/M8rbfR0yakjcS8hoJZJm5zrrtu82De4uSnv58GqCTCDed/Z2DGDtwH/obrSK2Ebbebynf60LEnKqrNnee3giv34ucZQebHNExCG+HTaZEElOSQd2g8KJtWgLmEDQdBoKBSiXbdg="}};
        }
    }
}
