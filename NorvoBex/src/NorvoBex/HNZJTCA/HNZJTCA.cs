/*
 * Verifies signatures on the server by calling a web service twice, first to check the certificate
 * and then to verify the signature. It also supplies client script and markup for a key-device
 * control. DataVerifyOnServer creates a SELLELIX wrapper per call and requires "0" from CheckCert
 * before calling Verify. It maps any other code or exception to "1" after logging it. The
 * EpClientJS script calls the WGUKey and Ax objects that EpClientObj emits. PIN checking,
 * encryption and decryption are answered with fixed values, matching the NoNeedCheck status
 * returned on the server side.
 */
using System;
namespace NorvoBex.HNZJTCA
{
    /// <summary>
    /// Thin wrapper owning one web service proxy; each call goes straight through and returns the
    /// service's string code unchanged.
    /// </summary>
    class SELLELIX
    {
        NorvoBex.SELLELIXService.WebService certUser;
        public SELLELIX()
        {
            certUser = new NorvoBex.SELLELIXService.WebService();
            // Timeout is fixed at 5000 for every instance, and any exception from the proxy is
            // caught by DataVerifyOnServer and reported as "1".
            certUser.Timeout = 5000;
        }
        public string CheckCert(string cert)
        {
            return certUser.CheckCert(cert);
        }
        public string Verify(string cert, string data, string signdata)
        {
            return certUser.Verify(cert, data, signdata);
        }
    }
    class HNZJTCAImp : CommonCA
    {
        private Object WGUKey;
        /// <summary>
        /// GetProgID returns this empty array, not null, so callers see no ProgIDs for this CA.
        /// </summary>
        private string[] ProgIDS = new string[0];
        public override int CAType()
        {
            return (int)EpConstant.CAType.CATYPE_SELLELIX;
        }

        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// Returns 1 for any CAType argument and performs no setup.
        /// </summary>
        public override int CAInit(int CAType)
        {

            return 1;

        }

        /// <summary>
        /// 服务器端验签
        /// </summary>
        /// <param name="OrgDate"></param>
        /// <param name="Cer"></param>
        /// <param name="Ds"></param>
        /// <returns></returns>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // A new wrapper, and with it a new proxy, is created for every verification.
                SELLELIX sellelix = new SELLELIX();
                // The certificate is checked on its own first. Only the exact string "0" passes,
                // so any other code, including null, is logged and returns "1" without calling
                // Verify.
                string rev = sellelix.CheckCert(Cer);
                if (rev != "0")
                {
                    WriteLog(LogLevel.Error, "HNZJTCA服务器证书校验失败，错误代码：" + rev);
                    return "1";
                }
                // The service receives the certificate, the original data and the signature in
                // that order, and "0" is again the only accepted reply.
                rev = sellelix.Verify(Cer, OrgDate, Ds);
                if (rev != "0")
                {
                    WriteLog(LogLevel.Error, "HNZJTCA服务器验签失败，错误代码：" + rev);
                    return "1";
                }

                return "0";
            }
            catch (Exception ex)
            {
                // Proxy and network exceptions give "1", the same code as a rejected signature, so
                // only the log distinguishes them.
                WriteLog(LogLevel.Error, "HNZJTCA服务器验签异常：" + ex.Message + Environment.NewLine + "HNZJTCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// GetCert and GetCertInfo read the control's Data1 property only when the call returns a
        /// truthy value, and return '' otherwise. GetCert(1) fills the PublicKey field and
        /// GetCert(2) fills EPublicKey, the reverse of the numbers HNXAOCAImp uses.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();

            script.AppendLine("var certBase64 = '';var enccertBase64 = '';");
            script.AppendLine("function GetCert(type){var base64 = '';var b = $$('WGUKey').UKReadCertData(type, 'WALLGREATSM2');if(b){base64 = $$('WGUKey').Data1;} return base64;}");
            script.AppendLine("function GetCertInfo(certtype,type){ var certInfo = '';var b = $$('WGUKey').UKGetUkeyCertInfo(certtype, type,'WALLGREATSM2');if(b){certInfo = $$('WGUKey').Data1;} return certInfo;}");

            // Returns the ConnectUK result as a boolean, so false means the control could not
            // connect.
            script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ var b = $$('WGUKey').ConnectUK('WALLGREAT');if(!b) return false; return true;}catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = '';rtn = GetCertInfo(1,5); $$('[PID]SN').value=rtn;return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var rtn = '';rtn = GetCertInfo(1,1);$$('[PID]CN').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.SignCert = function () {try{ var rtn = GetCert(1); $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.EncCert = function () {try{ var rtn = GetCert(2); $$('[PID]EPublicKey').value=rtn; return rtn; }catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // DeviceNum, CertSubjectKeyID, Encrypt, Decrypt and CheckPin return fixed values (''
            // or 1) without calling any control.
            script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{ var rtn = '';$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('[PID]CK').value='';return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn= $$('Ax').GetSignImage(3,'');$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            // CertYouXiaoQi returns info item 3 as the control gives it, with no date
            // reformatting.
            script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn = '';rtn = GetCertInfo(1,3); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            // OrgData is written to its field before signing, so the field holds the input even
            // when UKSignData fails and DS ends up ''.
            script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var rtn = ''; var b = $$('WGUKey').UKSignData('WALLGREAT', OrgData);if(b){rtn = $$('WGUKey').Data1;} $$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            // Passes the certificate, original data and signature to UKVerifyData and turns its
            // result into true or false.
            script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{var b = $$('WGUKey').UKVerifyData(SingCerInfo, OrgData, SinInfo, 0);if(!b) return false; return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var rtn = ''; return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ var rtn = ''; return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
            script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var rtn = '';rtn = GetCertInfo(1,0); return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            return script;
        }
        public override System.Text.StringBuilder EpClientObj()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // Append, not AppendLine, puts both tags on one line. The ids WGUKey and Ax match the
            // names the EpClientJS script looks up.
            script.Append("<object classid='CLSID:253AB5EE-B49D-402E-8A86-70FF92EAB89F' height='0' width='0' id='WGUKey'></object>");
            script.AppendLine("<object classid='clsid:3BCB99FC-44E6-407A-ACE8-9E20BFAA1A0F' width='0' height='0' id='Ax' ></object>");
            return script;
        }
        public override int CheckUserPin(string strPwd)
        {
            // Every password gets NoNeedCheck without inspecting strPwd, matching the client
            // CheckPin that always returns 1.
            return (int)EpConstant.ClientStatus.NoNeedCheck;
        }
        public override int GetCerType()
        {
            return (int)EpConstant.CertType.CERT_SIGN;
        }

        public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
        {
            // Builds a new dictionary on each call holding three fixed sample values, keyed as
            // original data, public key and signature value. The strings are stored as given, not
            // computed.
            return new System.Collections.Generic.Dictionary<string, string> { { "数据原文", "MQ==" }, { "数据公钥", "MIIDEzCCAregAwIBAgIFAQAA/+kwDAYIKoEcz1UBg3UFADApMQswCQYDVQQGEwJDTjEaMBgGA1UEAwwRREZDQSBTTTIgTkVXIFJPT1QwHhcNMjAwNTA3MTAzNjI0WhcNMjEwNTA3MTAzNjI0WjB8MQswCQYDVQQGEwJDTjESMBAGA1UECAwJ5YyX5Lqs5biCMRIwEAYDVQQHDAnkuJzln47ljLoxDTALBgNVBAoMBGFhYWExDTALBgNVBAsMBGFhYWExFjAUBgkqhkiG9w0BCQEWB2FAYS5jb20xDzANBgNVBAMMBuW8oOS4iTBZMBMGByqGSM49AgEGCCqBHM9VAYItA0IABC4MyDsZxwOmaxzNvTWt7K6wNRKMtG7GvAYE9d4LRnptWa19H+XJ0bfC8geZ/ght+Rf3RgyIGOiRlV6qdnFrWu2jggF1MIIBcTAdBgcqyritVQ4BBBIzMjA1ODIxOTY1MDcyMzAyNzIwCQYDVR0TBAIwADAdBgNVHQ4EFgQUW1nAcG4KcKtAslubpCNDn2rox/owHwYDVR0jBBgwFoAU4+WJUCcdPO1uy6I/BNzV0BTZua8wMwYDVR0fBCwwKjAooCagJIYiaHR0cDovL3d3dy5kZmNhLmNuL2xkYXAvc20yY3JsLmNybDBZBgNVHSAEUjBQME4GBFUdIAAwRjBEBggrBgEFBQcCARY4aHR0cDovL3d3dy5kZmNhLmNuL3VwZmlsZXMvaW5mb3JwaWMvMjAxNjA1LzIyMDcxNjUwMC5wZGYwZQYIKwYBBQUHAQEEWTBXMDAGCCsGAQUFBzAChiRodHRwOi8vd3d3LmRmY2EuY24vY2VydC9Sb290Q2VydC5jcnQwIwYIKwYBBQUHMAGGF2h0dHA6Ly93d3cuZGZjYS5jbjoyNDE1MA4GA1UdDwEB/wQEAwIGwDAMBggqgRzPVQGDdQUAA0gAMEUCIAgPEKf5g1SZjvb9bvl2f9A+eNJeMhCmLhVnIuYacqTWAiEA9xuO/0D1qRCEOmB3E8xj0/tolytbt70nMyb2QETLC+w=" }, { "数据签名值", "uC9f5QKYVvZJcJuXFAxicXuGsGLunTHNdfiklDMlyybkg94MmVLNTeLAygXHQxFs8H5ekerhKMDYwSBSiWTifw==" } };
        }
    }
}
