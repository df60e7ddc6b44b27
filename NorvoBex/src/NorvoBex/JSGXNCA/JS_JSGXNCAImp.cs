/*
 * Produces the client-side pieces a page needs for certificate operations: JavaScript methods
 * added to EpCaObj's prototype, hidden COM object tags, and a script include. The JavaScript calls
 * the ggzyPKI object and two of the objects declared in EpClientObj, so a page has to carry the
 * output of EpClientJS, EpClientObj and EpClientJS4JS together. A server encryption certificate
 * bundle, read from configuration or taken from a built-in JSON constant, is written into the
 * generated Encrypt function. Most other overrides return fixed values, and T_SignInfo returns a
 * fixed sample of original data, certificate and signature.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Web;

namespace NorvoBex.JSGXNCA
{
    class JS_JSGXNCAImp : CommonCA
    {
        /// 常量
        private string[] ProgIDS = new string[] { "XSPDFCOMSDKEP.ActiveXCtrl.1", "CaLib.CACrypt.1" };
        /// <summary>
        /// JSON object with the keys GXCA, YYCA and CFCA, and only GXCA has a value. The doubled
        /// quotes in the verbatim string become single double-quotes. EpClientJS places this text
        /// inside a single-quoted JavaScript string for JSON.parse, so it must not contain single
        /// quotes, backslashes or line breaks.
        /// </summary>
        private const string ServerEncCert = @"{""GXCA"":""MIIGWDCCBUCgAwIBAgIMZOAAAAANJU6r+ClFMA0GCSqGSIb3DQEBCwUAMHIxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsZ/oi4/nnIExEjAQBgNVBAcMCeWNl+S6rOW4gjERMA8GA1UECgwI5Zu95L+hQ0ExEjAQBgNVBAsMCeaKgOacr+mDqDEUMBIGA1UEAwwLR1hDQV9DQV9SU0EwHhcNMjAwNTIyMDY0NjQwWhcNMjEwNTIyMDY0NjQwWjBaMQ0wCwYDVQQKDAR0ZXN0MRIwEAYDVQQHDAnljZfkuqzluIIxEjAQBgNVBAgMCeaxn+iLj+ecgTELMAkGA1UEBhMCQ04xFDASBgNVBAMMC3Rlc3Ryc2ExMDI0MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCja/DLjeFC+XT9mLtlk5vK3PkbQ2XLvy0Gcb/5kun1sEqafrXP5Sb6Rg6Kr+XX/SzhRsFsJ/O8ap6e2zdDLolZE193gfyR/fD2caESqIAZG7LifLSmvEWb3WMB1uIPncEA5IMkoKm+Toj9fJowx/xFK9nWrbfyy4Js/cKa8z0kLQIDAQABo4IDiDCCA4QwDAYDVR0TBAUwAwEBADATBgNVHSUEDDAKBggrBgEFBQcDATALBgNVHQ8EBAMCAPAwEQYJYIZIAYb4QgEBBAQDAgBAMBMGCSsGAQUFBzABBQQGocspheckMB8GA1UdIwQYMBaAFAeLveoYjvyskUGuMwWFdGHhpBgDMIIBeAYDVR0fBIIBbzCCAWswgYyggYmggYaGgYNsZGFwOi8vL0NOPUdYQ0FfQ0FfUlNBLENOPUdYQ0FfQ0FfUlNBLG91PUNSTERpc3RyaWJ1dGVQb2ludHMsbz1neGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDCBn6CBnKCBmYaBlmxkYXA6Ly8xMC4xNjAuMzEuMjM3OjM4OS9DTj1HWENBX0NBX1JTQSxDTj1HWENBX0NBX1JTQSwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1neGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDA4oDagNIYyaHR0cDovLzEwLjE2MC4zMS4yMzg6ODg4MC9kb3dubG9hZC9HWENBX0NBX1JTQS5jcmwwggFsBggrBgEFBQcBAQSCAV4wggFaMIGABggrBgEFBQcwAoZ0bGRhcDovLy9DTj1HWENBX0NBX1JTQSxDTj1HWENBX0NBX1JTQSxPVT1jQUNlcnRpZmljYXRlcyxvPWd4Y2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwgZQGCCsGAQUFBzAChoGHbGRhcDovLzEwLjE2MC4zMS4yMzc6Mzg5L0NOPUdYQ0FfQ0FfUlNBLENOPUdYQ0FfQ0FfUlNBLCBPVT1jQUNlcnRpZmljYXRlcywgbz1neGNhP2NBQ2VydGlmaWNhdGU/YmFzZT9vYmplY3RDbGFzcz1jZXJ0aWZpY2F0aW9uQXV0aG9yaXR5MD4GCCsGAQUFBzAChjJodHRwOi8vMTAuMTYwLjMxLjIzODo4ODgwL2Rvd25sb2FkL0dYQ0FfQ0FfUlNBLmNlcjAdBgNVHQ4EFgQUmy2h7DSN1bdZnKMis2wtIQ9NeRUwDQYJKoZIhvcNAQELBQADggEBAHq3j/xkpoAYP4+5W4z+liarm6miUsvRW2N/aIBJFs5Gjz1DOjA1EwbJXd2mT0et0eD4nO5+2Z/BELaDqMfC067ATkTjX4cL3JCF5j7n6OghWF9Ttk6a8fV8qWDV+omnIzSXdzkhjynNaKqyKzA6vBQdrYKYJ1SsfI++iu5otVFX53Ct0z62038dsrHTAGbevt4RjrXVteTHsLE2SkMr6bCcfx8a6ASsITeiWRPlzvJ5pBzBSN7rsAlK2w312R8ToQqdW44XkS5GWYOWVSrrI2tujEn/mV8xq+L30DQxpE8Y2IwxU7PIUCGUEuF93o04oOUp/s6smsC35LJH2ltAXjU="",""YYCA"":"""",""CFCA"":""""}";
        /// 方法
        public override int CAType() { return 293; }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }
        /// <summary>
        /// 返回js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // A configured value replaces the constant and must have the same JSON shape, because
            // the generated Encrypt looks up the GXCA, YYCA and CFCA keys by name.
            string jSGXServerEncCert = ConfigurationManager.AppSettings["JSGXServerEncCert"];
            // Only a missing or empty setting falls back. A whitespace-only value is kept, and
            // JSON.parse then throws in the browser, which sends Encrypt into its catch.
            if (string.IsNullOrEmpty(jSGXServerEncCert))
            {
                jSGXServerEncCert = ServerEncCert;
            }
            // Each AppendLine emits one JavaScript statement. The '[PID]' prefix in element ids is
            // written literally, because this method does not replace it.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");           
            // The number passed to getCertInfo picks which certificate field is read. The value is
            // written to the matching [PID] element before it is returned, and the same pattern
            // repeats in the getters below.
            sb.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var ret =ggzyPKI.getCertInfo('',5); var rtn = ret.certinfo;$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var ret =ggzyPKI.getCertInfo('',1);var rtn = ret.certinfo;$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // The certificate is taken from the result of a signPkcs1 call on a fixed string. When
            // code is not '0', an empty string is stored and returned.
            sb.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn = '';var ret = ggzyPKI.signPkcs1('123');if (ret.code == '0') {rtn = ret.cert };$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // EncCert and CertSubjectKeyID store and return an empty string without calling the
            // device.
            sb.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn = ''; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            // Depends on the element with id CrypyAPI, which EpClientObj declares.
            sb.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn =$$('CrypyAPI').GGZY_GetKeySN();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Each seal becomes 'n-name@@@pic|||', and the final three characters are then cut
            // off. For example, seals A (pic p1) and B (pic p2) give '1-A@@@p1|||2-B@@@p2'. An
            // empty seallist leaves rtn as '', and substring(0,-3) still returns ''. An empty
            // reply skips parsing entirely.
            sb.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn ='';var ret = $$('PdfSealCtrl').GGZY_GetSealInfos(1); if(ret !=''){var objimg = JSON.parse(ret);for(var i=0;i<objimg.seallist.length;i++){ var xh=i+1; rtn = rtn + xh +'-'+objimg.seallist[i].sealname +'@@@'+objimg.seallist[i].sealpic+'|||';}rtn =rtn.substring(0,rtn.length-3);}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var ret =ggzyPKI.getCertInfo('',4); var rtn = ret.certinfo; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            // The input is written to the OrgData element before signing, so that element holds
            // the data even when signing fails and DS gets ''.
            sb.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var rtn  = '';$$('[PID]OrgData').value=OrgData;  var ret = ggzyPKI.signPkcs1(OrgData);if (ret.code == '0') {rtn = ret.signature };$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");
            // GetCAType selects the certificate: 0 or 1 use GXCA, 2 uses YYCA, 3 uses CFCA, and
            // any other value returns '' without encrypting. The same catype is then passed to
            // encryptSessionKey. With the built-in constant, types 2 and 3 pass an empty
            // certificate string.
            sb.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var desServerEncCert =''; var tempServerEncCert  = JSON.parse('" + jSGXServerEncCert + "');;var catype= GetCAType(); if(catype ==0||catype ==1){ desServerEncCert = tempServerEncCert['GXCA'];}else if(catype ==2){desServerEncCert = tempServerEncCert['YYCA'];}else if(catype ==3){desServerEncCert = tempServerEncCert['CFCA'];} else{return '';}var rtn =''; var ret = ggzyPKI.encryptSessionKey(OrgData,desServerEncCert,catype); if (ret.code == '0') {rtn = ret.encData; } return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            // The error message adds ex.description from the caught exception to the fixed text.
            sb.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ var rtn =''; var ret = ggzyPKI.decryptStr(JiaMiData); if (ret.code == '0') {rtn = ret.data; } return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            // Unlike the getters above, Bfjg and ClientOrganizationID return the field without
            // writing it to a page element.
            sb.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var ret =ggzyPKI.getCertInfo('',2); var rtn = ret.certinfo;return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            // FilePath is passed to computeHash as given. The digest is returned only when code is
            // '0', and '' otherwise.
            sb.AppendLine("EpCaObj.prototype.ComputeHashGX = function (FilePath) { try{var rtn =''; var ret = ggzyPKI.computeHash(FilePath); if(ret.code =='0') rtn = ret.digest;return rtn;}catch(ex){ThrowEx('获取hash异常，请检查锁是否插好!');}}");
            sb.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ var ret =ggzyPKI.getCertInfo('',6);  return ret.certinfo;}catch(ex){ThrowEx('获取组织机构代码异常，请检查锁是否插好!');}}");
            // GetCAType is a global function, not a prototype method, so Encrypt calls it without
            // an EpCaObj instance.
            sb.AppendLine("function GetCAType(){try{ var ret =ggzyPKI.getCAType(); return ret.caType;  }catch(ex){ThrowEx('获取CA类型失败!');}}");
            return sb;
        }
        /// <summary>
        /// 返回文档标记
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientObj()
        {
            // Zero-size object tags. The ids PdfSealCtrl and CrypyAPI are the ones the EpClientJS
            // code looks up through $$, while GXCAgKey is not referenced by that code.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("<object classid='clsid:4CF35A11-AA4C-4E61-996F-C0AC4A3AEBD6' height='0' width='0' id='GXCAgKey' ></object>");
            sb.AppendLine("<object classid='clsid:6F6DCF15-17D5-4C0F-A44D-4693EEA30C0F' height='0' width='0' id='PdfSealCtrl'  ></object>");
            sb.AppendLine("<object classid='clsid:D307DD68-2D7E-4EDE-943D-7A59C839740C' height='0' width='0' id='CrypyAPI' ></object>");
            return sb;
        }
        /// <summary>
        /// 返回空字符串
        /// </summary>
        /// <returns></returns>
        public override string EpClientAxdName()
        {
            return "";
        }
        /// <summary>
        /// 返回签名类型  2 是pdf
        /// </summary>
        /// <returns></returns>
        public override string ZhengShuType()
        {
            return "2";
        }
        /// <summary>
        /// 返回js
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder jsStr = new StringBuilder();
            // Trimming and re-adding '/' gives exactly one trailing slash. For example, a root
            // path '/' becomes '/' and '/app' becomes '/app/'. HttpContext.Current is null outside
            // a request, so this method only works while a request is being handled.
            string strApplicationPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";
            jsStr.AppendLine("<script type=\"text/javascript\" src=\"" + strApplicationPath + "JavaScript/ggzy-client-kits-1.1.0.js\"></script>");
            return jsStr;
        }
        /// <summary>
        /// 证书类型 0为单证书  1为双证书  2为金鼎签名 公钥 加密私钥和公钥 3为江苏省
        /// </summary>
        /// <returns></returns>
        public override int GetCerType()
        {
            return 0;
        }
        /// <summary>
        /// JS判断是否需要验证pin码 1为不需要 先置为1
        /// </summary>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {

            return 1;
        }
        /// <summary>
        /// Builds a new dictionary on every call, so callers may change it freely. The three keys
        /// are distinct, so Add does not throw.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> mySignInfo = new Dictionary<string, string>();
            // The values are fixed base64 strings: original data, a certificate and a signature
            // value.
            mySignInfo.Add("数据原文", "MQ==");
            mySignInfo.Add("数据公钥", "MIIFvTCCBKWgAwIBAgIMd6YAAAAAAuaYc23nMA0GCSqGSIb3DQEBCwUAMH4xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsZ/oi4/nnIExEjAQBgNVBAcMCeWNl+S6rOW4gjEaMBgGA1UECgwR5rGf6IuP55yB5Zu95L+hQ0ExGDAWBgNVBAsMD+WuieWFqOWnlOWRmOS8mjERMA8GA1UEAwwIR1hDQV9SU0EwHhcNMTkwNTA5MTAzNTIxWhcNMjQwNjAyMTYwMDAwWjCCAVoxETAPBgNVBC0MCGVudENlcnQyMR4wHAYJKoZIhvcNAQkBFg90ZXN0M0BlbWFpbC5jb20xHjAcBgNVBAoMFeWNl+S6rOW4guWFrOWFsei1hOa6kDEbMBkGA1UEKgwSMjIyMjIyMjIyMjIyMjIyMjIyMRgwFgYDVQQfDA81NTU1NTU1NTU1NTU1NTUxGjAYBgNVBAEMETQ0NDQ0NDQ0NDQ0NDQ0NDQ0MRswGQYDVQQPDBIzNDEyMjQxOTkyMDEwMjg0NTUxEjAQBgNVBBoMCem8k+alvOWMujESMBAGA1UEBwwJ5Y2X5Lqs5biCMRIwEAYDVQQIDAnmsZ/oi4/nnIExCzAJBgNVBAYTAkNOMQwwCgYDVQRYDAMwMDExDDAKBgNVBAsMAzAwNDEwMC4GA1UEAwwndGVzdOS8geS4mua1t+azsDAwM1JTQTEwMjQo5ZCr57+U5pmf77yJMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC7psh3qYDYWw4HUJ+lSqyUM9Zi4UbWht3b//MwKlMoF58a26VNcxQ02a01pPIQREgNU0pjCoj9jUYRdZEXiFdpEg34VXNRwSYdjmTMxiXAOKDheIEgc5d/tEByCXrwUwREFtyDVt7i+AihCwIwcjGtTpmxk9D0+9aKWCsqO2t+xQIDAQABo4IB3zCCAdswEQYJYIZIAYb4QgEBBAQDAgCAMAsGA1UdDwQEAwIAwDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYDVR0TBAUwAwEBADAfBgNVHSMEGDAWgBTiKsZTsYvTmY4PToMp8PPN5w/fRjCBpwYDVR0fBIGfMIGcMIGZoIGWoIGThoGQbGRhcDovLzE4MC45Ni4xMy4yMDA6Mzg5L0NOPUdYQ0FfUlNBLENOPUdYQ0FfUlNBLCBPVT1DUkxEaXN0cmlidXRlUG9pbnRzLCBvPWd4Y2E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MIGhBggrBgEFBQcBAQSBlDCBkTCBjgYIKwYBBQUHMAKGgYFsZGFwOi8vMTgwLjk2LjEzLjIwMDozODkvQ049R1hDQV9SU0EsQ049R1hDQV9SU0EsIE9VPWNBQ2VydGlmaWNhdGVzLCBvPWd4Y2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwHQYDVR0OBBYEFFd3I18hl5glBhG0LKMVNEobQihWMA0GCSqGSIb3DQEBCwUAA4IBAQAT3CtuXxbZ9yZ3iP+Nr8bzdYzQSYzFWofKqscA8exdL/n15BsO68PWwBDHCOQURqN2K+L1YRWrQoGdcjzA4KxDdf2FLQ+jO6Xzb7gc+0DDlRAbhCZfi+UMuRUtaXZhnaSoFpXRJcc+/O/Si9USYWkcd8VDM6TLP+0X/s7HWojujr/tOyvQSsPelbiNnW4BM4wonEz2yM2qoUiIRnyltPJF6p1qDi3lWgudxtv/Uu/KJDqOjZKDmLe+hLTKjsNhBtfjNWQJ20EDvVSrHm6JWr/rOFHy4Cw4dkxwsWMyoImt2/HL3MozwjOMGGmKaVJ4cZ9qdQV6TnlVtVlu6Ye0k4Gn");
            mySignInfo.Add("数据签名值", "k5eJhq3Q8ExTTCgPXA8rD+DX/VB7ItqVC++K/2IeKDJIcWtq/FcHmIISFG0Ev9ZtcTT+7w5yOLaqeCAkk8izrOSiFtigBf6W4IG8Qeir8pURmE4EpNUfQwRsIdeKj4Gu3FCy7WJtrVKCwH/Dpayb2YejizXa3qKoPAfc7g4c2Ag=");
            return mySignInfo;
        }
    }
}
