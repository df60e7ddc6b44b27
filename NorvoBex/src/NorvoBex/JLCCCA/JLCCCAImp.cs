/*
 * Builds the browser-side pieces of a CFCA-style certificate integration and runs two checks on
 * the server. EpClientObj emits the hidden ActiveX objects, and EpClientJS emits the EpCaObj
 * prototype methods that look those objects up by id to read certificate fields, sign, verify,
 * encrypt, decrypt and check the PIN. Most getters write their result into a page element named
 * from a [PID]-prefixed id before returning it. On the server, CheckUserPin and
 * GetDeviceNumWithLic each host a control in a throwaway Form so it is initialised before use.
 * T_SignInfo returns a fixed original/certificate/signature triple.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Text;
using System.Windows.Forms;
using NorvoBex.CFCA;

namespace NorvoBex.JLCCCA
{
    #region 吉林省CCCA数字证书品牌实现

    internal class JLCCCAImp : CFCAImp
    {
        /// <summary>
        /// Fixed type code this implementation reports in place of the base class value.
        /// </summary>
        public override int CAType()
        {
            return 137;
        }

        public override StringBuilder EpClientJS()
        {
            StringBuilder strRet = new StringBuilder();

            // The license is read on every call and written as literal text into the generated
            // script in several places.
            string license = ConfigurationManager.AppSettings["CCCALicenseKey"];
            if (string.IsNullOrEmpty(license))
            {
                //为兼容CCCA标准版，未配置KEY时，使用默认值
                license="YOUR_CCCA_LICENSE_KEY";
            }

            #region 浏览器端对外接口

            // Reports success without touching any plugin, so it fails only if the try block
            // itself throws.
            strRet.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");

            // SelectCert(1) picks the signing certificate before each signing-side read. The
            // encryption-side reads below use SelectCert(2).
            strRet.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertSn(); $$('[PID]SN').value=rtn; return rtn; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");

            strRet.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn = $$('DigitalSignOCX').GetCertUnitName();$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");

            strRet.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('DigitalSignOCX').SelectCert(1); var rtn= $$('DigitalSignOCX').GetCertConext();$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名信息出现异常，请检查锁是否插好!');}}");

            strRet.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertEncrypt();$$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");

            // Tries to register the license and read the serial. If either step throws, the inner
            // catch reads the serial again without the license, so a bad license does not block
            // the device number.
            strRet.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';var licensekey = '" + license + "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + license + "');rtn = $$('CFAx').ReadSerial(4);}catch(ex){ rtn = $$('CFAx').ReadSerial(4);} $$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");

            strRet.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('DigitalSignOCX').SelectCert(2); var rtn= $$('DigitalSignOCX').GetCertKeyID(); $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");

            strRet.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var licensekey = '" + license + "';if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + license + "'); var rtn= $$('CFAx').ReadSealInfo();$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            // Calls no SelectCert, so the validity date comes from whichever certificate was
            // selected last.
            strRet.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn= $$('DigitalSignOCX').GetCertValidDate();$$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");

            // Assigning QianZhangInfo a second time replaces the version above when the script
            // runs. Callers get this one, which retries ReadSealInfo without the license if the
            // licensed read throws.
            strRet.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{var rtn = ''; var licensekey = '" + license + "';try{if(licensekey!='null' && licensekey!='') $$('CFAx').XSAddAboutLicense('" + license + "');rtn = $$('CFAx').ReadSealInfo();}catch(ex){ rtn = $$('CFAx').ReadSealInfo();}var rtn= $$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");

            // The original data is stored in the page before signing, so the form carries both the
            // input and the signature.
            strRet.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;var rtn= $$('DigitalSignOCX').SignData(OrgData, '0');$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");

            // Returns true only when DataVerify returns the string '1'. Any other value gives
            // false rather than an exception.
            strRet.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return ($$('DSVerifyOCX').DataVerify(OrgData, SingCerInfo, SinInfo, 0, '', 0, 1) == '1');}catch(ex){ThrowEx('数据验签出现异常!');}}");

            strRet.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ return $$('EncryptOCX').GetEnCryptSK(OrgData);}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");

            strRet.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('DeCryptOCX').GetDeCryptSK(JiaMiData);}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");

            // Returns a fixed issuer string instead of reading the certificate.
            strRet.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'O = CFCA Operation CA2. C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");

            // Checks the PIN against provider type 19 first. Only if that does not return 1 does
            // it try provider type 1, returning 1 on success and otherwise the first result. The
            // server-side CheckUserPin tries only type 19.
            strRet.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{var rtn1;var rtn2; var rtn1= $$('iWebOA').CheckUserPin(19, pwd, 'USBKey SKF CSP For XS Provider');if(rtn1!=1) {var rtn2 = $$('iWebOA').CheckUserPin(1, pwd, 'CIDC Cryptographic Service Provider For CFCA v1.0');if(rtn2==1)return 1;}return rtn1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");

            #endregion

            return strRet;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder strRet = new StringBuilder();

            #region 客户端 扩展插件

            // Each object is zero-sized and carries one of the ids that EpClientJS looks up
            // through $$. Renaming an id here breaks the matching script calls.
            strRet.AppendLine("<object classid='clsid:5E15EC85-8A67-4420-A8BC-4E0D0FEF58AA' height='0' width='0' id='DigitalSignOCX' ></object>");

            strRet.AppendLine("<object classid='clsid:1251A5BD-8972-47E8-8BBC-78C70EAF12A6' height='0' width='0' id='DSVerifyOCX'  ></object>");

            strRet.AppendLine("<object classid='clsid:0316BA2A-ED6C-45A3-996C-407E44976EAE' height='0' width='0' id='EncryptOCX'  ></object>");

            strRet.AppendLine("<object classid='clsid:701E42AC-2274-4703-8CE4-68D74C61315C' height='0' width='0' id='DeCryptOCX'  ></object>");

            strRet.AppendLine("<object classid='clsid:172D96D5-E22E-4029-81FB-B9294A899AFA' height='0' width='0' id='CFAx'  ></object>");

            #endregion

            return strRet;
        }

        /// <summary>
        /// Returns 1 when the PIN is accepted, 0 when it is rejected, and 2 when creating or
        /// calling the control throws. The exception is logged before 2 is returned.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit iwebOca = null;
            Form form = null;
            try
            {
                iwebOca = new AxIWEBOALib.AxDocEdit();
                // The control must sit in a Form between BeginInit and EndInit before its methods
                // can be called. The same pattern is used in GetDeviceNumWithLic.
                form = new Form();
                ((ISupportInitialize) (iwebOca)).BeginInit();
                form.Controls.Add(iwebOca);
                ((ISupportInitialize) (iwebOca)).EndInit();

                // Only the type-19 provider is checked here. Any result other than 1 maps to 0.
                if (iwebOca.CheckUserPin(19, strPwd, "USBKey SKF CSP For XS Provider") == 1)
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
                WriteLog(NorvoBex.CABase.LogLevel.Error,"JLCCCA密码校验异常：" + ex.Message +Environment.NewLine+ "JLCCCA错误堆栈为：" + ex.StackTrace);
                return 2;
            }
            finally
            {
                // The finally block runs on every path, including the early returns, so the form
                // is closed and the control disposed whether the check succeeds, fails or throws.
                if (form != null)
                {
                    form.Close();
                }
                if (iwebOca != null)
                {
                    iwebOca.Dispose();
                }
            }
        }

        public override string GetDeviceNumWithLic(string lic)
        {
            AxOCXTOCHENLib.AxOcxToChen payAx = null;
            try
            {
                payAx = new AxOCXTOCHENLib.AxOcxToChen();
                ((ISupportInitialize) (payAx)).BeginInit();
                var form = new Form();
                form.Controls.Add(payAx);
                ((ISupportInitialize) (payAx)).EndInit();

                // The license is registered before ReadSerial(4). Unlike the script's DeviceNum,
                // there is no retry without it: an exception goes straight to the catch and yields
                // "".
                payAx.XSAddAboutLicense(lic);
                string strRet = payAx.ReadSerial(4);
                payAx.Dispose();

                // A null serial is turned into "", so callers get an empty string on both the null
                // path and the exception path.
                if (strRet == null)
                {
                    strRet = "";
                }

                return strRet;
            }
            catch (Exception ex)
            {
                WriteLog(NorvoBex.CABase.LogLevel.Error, "JLCCCA驱动获取硬件介质号异常：" + ex.Message +  Environment.NewLine + "JLCCCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // The three values are fixed Base64 texts used as a sample: the original data, the
            // certificate, and the signature over that data.
            string szOrg = "MQ==";
            const string szCert =
                "MIIDvTCCAyagAwIBAgIQXFl8q0LBAObdjvVTKNVfajANBgkqhkiG9w0BAQUFADAqMQswCQYDVQQGEwJDTjEbMBkGA1UEChMSQ0ZDQSBPcGVyYXRpb24gQ0EyMB4XDTE3MDUxNzA3MzAwMloXDTE4MDUxNzA3MzAwMlowgbAxCzAJBgNVBAYTAkNOMRswGQYDVQQKExJDRkNBIE9wZXJhdGlvbiBDQTIxEjAQBgNVBAsTCXNoYXJlIHN1bjEbMBkGA1UECxMSQnVzaW5lc3MgQ3VzdG9tZXJzMVMwUQYDVQQDHkoAMAA0ADEAQAAwADQAMQAxADMAMgAzADEAOQA5ADQAMAAzADAAOAA1ADgAMwA4AEBowG1Li6SLwQBAADAAMAAwADAAMAAwADAAMjCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAs1c+R1+wSi56DhoOG8Tc6KH2GY1N8Dr2Pf9hO3s+fEbyTLcL4LO4yh6mXuvQ//EMLJ8LUnA3t+K7+y2aUCZB+3J++qkEGqfSX4EoPLzxBdhmR16clGbVpn78LHUA6wl72TUni7MYZPfVVkBNeYgu3FORF90rs9YUiOWQ5BcukD0CAwEAAaOCAVswggFXMB8GA1UdIwQYMBaAFPCN7bNBu/vvCB5VAsMxN+88FE7NMB0GA1UdDgQWBBQLd7l+2iplGoDcKx1MnkdWYprNUjALBgNVHQ8EBAMCB4AwDAYDVR0TBAUwAwEBADCB+QYDVR0fBIHxMIHuMFSgUqBQpE4wTDELMAkGA1UEBhMCQ04xGzAZBgNVBAoTEkNGQ0EgT3BlcmF0aW9uIENBMjEMMAoGA1UECxMDQ1JMMRIwEAYDVQQDEwljcmwxMDNfODcwgZWggZKggY+GgYxsZGFwOi8vY2VydDg2My5jZmNhLmNvbS5jbjozODkvQ049Y3JsMTAzXzg3LE9VPUNSTCxPPUNGQ0EgT3BlcmF0aW9uIENBMixDPUNOP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDANBgkqhkiG9w0BAQUFAAOBgQBYaDFrb+lZwX5O0G/fHuCTSG/urrU5hP1xKa0cuhljSbyLkISCwQUGkevGdfXH/5uxlmfK5NymE0oJCskLXRP9KgrZBWKUzV0jgzDmoHsvr5vAlZuQKIvhEUw0RA/JssjkCbE1dH89JTz2CeyNitZaTk+ZIVpghd2m34fKhdgy2A==";
            const string szSign =
                "qW3yigXWcGqB5YtJ73RDdeIOullYz8ccRGs/M8rbfR0yakjcS8hoJZJm5zrrtu82De4uSnv58GqCTCDed/Z2DGDtwH/obrSK2Ebbebynf60LEnKqrNnee3giv34ucZQebHNExCG+HTaZEElOSQd2g8KJtWgLmEDQdBoKBSiXbdg=";

            Dictionary<string, string> kvs = new Dictionary<string, string>();
            // Keys are the Chinese labels for original data, public key and signature value, in
            // that order. Callers look the values up by these exact strings.
            kvs.Add("数据原文",szOrg);
            kvs.Add("数据公钥", szCert);
            kvs.Add("数据签名值", szSign);

            return kvs;
        }
    }

    #endregion
}
