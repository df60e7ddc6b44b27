/*
 * Adapts one hardware-key certificate driver to the CommonCA interface through a COM key object
 * held in gKeyInfo. CertInit creates gKeyInfo, CAClose drops it, and the certificate, signing,
 * encryption and decryption methods all call it, so CertInit must run before them. Browser pages
 * instead get their own script and object tags from EpClientJS, EpClientObj and EpClientJS4JS.
 * CreateLastTBFile_NJSL writes the final TBFile XML from two input files. Each file is encrypted
 * by GetEncryptSK, which leaves the ciphertext in outparam_jiami.xml under the application base
 * directory and returns the session key that ParseFileSessionKey reads from that file's header.
 * Each encryption overwrites that same file, so its ciphertext must be copied out before the next
 * encryption runs.
 */
using System;
using System.IO;
using NorvoBex;
using System.Windows.Forms;
using System.Web;
using System.Text;
using System.Configuration;
using System.Reflection;
using System.Collections.Generic;


namespace NorvoBex.JSGXNCA
{  
    //-------------------------------------------------------------------------------

    //--                                                                          
    //-- 启用的CA类型                                                                  
    //-- 293                                                                      
    //--                                                                          
    //-------------------------------------------------------------------------------

    internal class JSGXNCAImp : CommonCA
    {       
        /// <summary>
        /// GetProgID returns this array instance itself, not a copy, so a caller that changes an
        /// element changes what later calls return.
        /// </summary>
        private string[] ProgIDS = { "XSPDFCOMSDKEP.ActiveXCtrl.1", "CaLib.CACrypt.1" };
        /// <summary>
        /// Stays null until CertInit succeeds and is set back to null by CAClose. While it is null,
        /// the wrapped calls throw NullReferenceException, which their catch blocks log before
        /// returning their failure value; GetEncryptSK has no catch and lets the exception escape.
        /// </summary>
        private GXCA_gKeyInfoLib.GXCA_gKeyInfo gKeyInfo;
        /// <summary>
        /// JSON object with three keys, each holding a base64 certificate string. EpClientJS embeds
        /// it in the browser script when the JSGXServerEncCert app setting is missing or empty, and
        /// the script's Encrypt picks one key according to the CA type the client reports.
        /// </summary>
        private const string ServerEncCert = "{\"GXCA\":\"MIIGWDCCBUCgAwIBAgIMZOAAAAANJU6r+ClFMA0GCSqGSIb3DQEBCwUAMHIxCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsZ/oi4/nnIExEjAQBgNVBAcMCeWNl+S6rOW4gjERMA8GA1UECgwI5Zu95L+hQ0ExEjAQBgNVBAsMCeaKgOacr+mDqDEUMBIGA1UEAwwLR1hDQV9DQV9SU0EwHhcNMjAwNTIyMDY0NjQwWhcNMjEwNTIyMDY0NjQwWjBaMQ0wCwYDVQQKDAR0ZXN0MRIwEAYDVQQHDAnljZfkuqzluIIxEjAQBgNVBAgMCeaxn+iLj+ecgTELMAkGA1UEBhMCQ04xFDASBgNVBAMMC3Rlc3Ryc2ExMDI0MIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQCja/DLjeFC+XT9mLtlk5vK3PkbQ2XLvy0Gcb/5kun1sEqafrXP5Sb6Rg6Kr+XX/SzhRsFsJ/O8ap6e2zdDLolZE193gfyR/fD2caESqIAZG7LifLSmvEWb3WMB1uIPncEA5IMkoKm+Toj9fJowx/xFK9nWrbfyy4Js/cKa8z0kLQIDAQABo4IDiDCCA4QwDAYDVR0TBAUwAwEBADATBgNVHSUEDDAKBggrBgEFBQcDATALBgNVHQ8EBAMCAPAwEQYJYIZIAYb4QgEBBAQDAgBAMBMGCSsGAQUFBzABBQQGocspheckMB8GA1UdIwQYMBaAFAeLveoYjvyskUGuMwWFdGHhpBgDMIIBeAYDVR0fBIIBbzCCAWswgYyggYmggYaGgYNsZGFwOi8vL0NOPUdYQ0FfQ0FfUlNBLENOPUdYQ0FfQ0FfUlNBLG91PUNSTERpc3RyaWJ1dGVQb2ludHMsbz1neGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDCBn6CBnKCBmYaBlmxkYXA6Ly8xMC4xNjAuMzEuMjM3OjM4OS9DTj1HWENBX0NBX1JTQSxDTj1HWENBX0NBX1JTQSwgT1U9Q1JMRGlzdHJpYnV0ZVBvaW50cywgbz1neGNhP2NlcnRpZmljYXRlUmV2b2NhdGlvbkxpc3Q/YmFzZT9vYmplY3RjbGFzcz1jUkxEaXN0cmlidXRpb25Qb2ludDA4oDagNIYyaHR0cDovLzEwLjE2MC4zMS4yMzg6ODg4MC9kb3dubG9hZC9HWENBX0NBX1JTQS5jcmwwggFsBggrBgEFBQcBAQSCAV4wggFaMIGABggrBgEFBQcwAoZ0bGRhcDovLy9DTj1HWENBX0NBX1JTQSxDTj1HWENBX0NBX1JTQSxPVT1jQUNlcnRpZmljYXRlcyxvPWd4Y2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwgZQGCCsGAQUFBzAChoGHbGRhcDovLzEwLjE2MC4zMS4yMzc6Mzg5L0NOPUdYQ0FfQ0FfUlNBLENOPUdYQ0FfQ0FfUlNBLCBPVT1jQUNlcnRpZmljYXRlcywgbz1neGNhP2NBQ2VydGlmaWNhdGU/YmFzZT9vYmplY3RDbGFzcz1jZXJ0aWZpY2F0aW9uQXV0aG9yaXR5MD4GCCsGAQUFBzAChjJodHRwOi8vMTAuMTYwLjMxLjIzODo4ODgwL2Rvd25sb2FkL0dYQ0FfQ0FfUlNBLmNlcjAdBgNVHQ4EFgQUmy2h7DSN1bdZnKMis2wtIQ9NeRUwDQYJKoZIhvcNAQELBQADggEBAHq3j/xkpoAYP4+5W4z+liarm6miUsvRW2N/aIBJFs5Gjz1DOjA1EwbJXd2mT0et0eD4nO5+2Z/BELaDqMfC067ATkTjX4cL3JCF5j7n6OghWF9Ttk6a8fV8qWDV+omnIzSXdzkhjynNaKqyKzA6vBQdrYKYJ1SsfI++iu5otVFX53Ct0z62038dsrHTAGbevt4RjrXVteTHsLE2SkMr6bCcfx8a6ASsITeiWRPlzvJ5pBzBSN7rsAlK2w312R8ToQqdW44XkS5GWYOWVSrrI2tujEn/mV8xq+L30DQxpE8Y2IwxU7PIUCGUEuF93o04oOUp/s6smsC35LJH2ltAXjU=\",\"YYCA\":\"\",\"CFCA\":\"\"}";
        internal const string STR_CERT_PUBLIC = "";

        /// <summary>
        /// CA类型
        /// </summary>
        /// <returns></returns>
        public override int CAType()
        {
            return 293;
        }

        //-------------------------------------------------------------------------------
        //--                                                                          --
        //-- 返回控件的ProgID                                                          --
        //--                                                                          --
        //-------------------------------------------------------------------------------
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        //-------------------------------------------------------------------------------
        //--                                                                          --
        //--                     初始化锁控件                                                       --
        //-- CAType：数字证书机构类型                                                  --
        //--        返 回 值：1---调用成功                                            --
        //--                                                                          --
        //-------------------------------------------------------------------------------
        public override int CAInit(int CAType)
        {
            // Reports success without touching the key object; gKeyInfo is created later by
            // CertInit, not here.
            try
            {                
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        //-------------------------------------------------------------------------------
        //--                                                                          --
        //--                     投标完毕后，关闭CA证书                                                 --
        //--                                                                          --
        //-------------------------------------------------------------------------------
        public override void CAClose()
        {
            // Later key calls fail until CertInit runs again, because they all go through
            // gKeyInfo.
            gKeyInfo = null;
        }
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                // Every call creates a new COM object and replaces any earlier one. If creation
                // throws, the assignment never happens, so gKeyInfo keeps its previous value and
                // the method returns 0.
                gKeyInfo = new GXCA_gKeyInfoLib.GXCA_gKeyInfoClass();
                return 1;
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA证书初始化异常："+ ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        public override string GetCertSN()
        {
            try
            {
                // Selector 5 is the same value the browser-side ClientSignCertSN passes to
                // getCertInfo. CreateLastTBFile_NJSL compares this result with the serial it reads
                // from the certificate that GetCertConext returns.
                return gKeyInfo.GGZY_ParseCert("", 5);
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }                    
        }
        public override string GetCertUnitName()
        {            
            try
            {
                // Selector 1 matches the browser-side ClientSignCertCN. CreateLastTBFile_NJSL
                // writes this result as UnitName and also feeds it into CheckNo.
                return gKeyInfo.GGZY_ParseCert("", 1);
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }            
        }
        public override string GetCertValidDate()
        {
            try
            {
                // Selector 4 is the one the browser-side CertYouXiaoQi uses; the text comes back
                // exactly as the key object formats it.
                return gKeyInfo.GGZY_ParseCert("", 4);
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }            
        }
        public override string GetCertDN(string WhichDN)
        {
            //WhichDN这个参数没用过
            try
            {
                // Uses selector 2, the same as GetCertSKID and the browser-side Bfjg, whatever
                // WhichDN holds.
                return gKeyInfo.GGZY_ParseCert("", 2);
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }            
        }
        public override string GetCertSKID()
        {
            try
            {
                // Reads the same issuer text as GetCertDN and maps it to a code by substring
                // search.
                string strCertIssUserName = gKeyInfo.GGZY_ParseCert("", 2);
                // The checks run in order on the upper-cased issuer, and the first match wins, so
                // an issuer containing both the first and the second token gives "0". Case does
                // not matter: a lower-case issuer matches too. An issuer that matches none of the
                // three tokens gives "2".
                if (strCertIssUserName.ToUpper().Contains("GXCA"))
                {
                    return "0";
                }
                else if (strCertIssUserName.ToUpper().Contains("CFCA"))
                {
                    return "3";
                }
                else if (strCertIssUserName.ToUpper().Contains("JSCA"))
                {
                    return "1";
                }
                else
                {
                    return "2";
                }
            }
            catch (Exception)
            {
                // Unlike most methods here, this one logs through WriteLog rather than ShowLog and
                // returns "-1". CreateLastTBFile_NJSL writes this value straight into the CADanWei
                // node.
                WriteLog(LogLevel.Error, "获取证书类型异常");
                return "-1";
            }            
        }
        //-------------------------------------------------------------------------------
        //--                                                                          --
        //--描    述：获取签名证书内容                                                  --
        //--        返 回 值：证书内容                                                     --
        //--                                                                          --
        //-------------------------------------------------------------------------------
        public override string GetCertConext()
        {
            try
            {
                // Signing a fixed text is how this driver exposes the signing certificate: a
                // successful PKCS#1 call makes the certificate readable through GGZY_GetSignCert.
                bool bResult = gKeyInfo.GGZY_PKCS1("123");
                int errorCode = 0;
                string errorMsg = string.Empty;
                string strCert = null;
                if (bResult == true)   //成功
                {
                    // The certificate is the result here; the signature is fetched but not kept.
                    // SignData does the reverse.
                    strCert = gKeyInfo.GGZY_GetSignCert();
                    gKeyInfo.GGZY_GetSignData();
                }
                else
                {
                    // The error code is looked up and formatted, but neither result is returned or
                    // logged, so the caller sees only the null result.
                    errorCode = gKeyInfo.GGZY_GetLastError();
                    gKeyInfo.GGZY_FormatError(errorCode);
                }
                // Returns null, not the empty string, when the key reports failure; the empty
                // string comes only from an exception. CreateLastTBFile_NJSL passes this value on
                // to GetCertContent and writes it as TBRPublicKey.
                return strCert;
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }            
        }

        public override string SignData(string strData, short nDigest)
        {
            try
            {                
                // nDigest is not passed to the key object, so the key decides the digest itself.
                // The browser-side SignData performs the same signPkcs1 call through the web kit.
                bool bResult = gKeyInfo.GGZY_PKCS1(strData);
                int errorCode = 0;
                string errorMsg = string.Empty;
                string strSignData = null;
                if (bResult == true)   //成功
                {
                    gKeyInfo.GGZY_GetSignCert();
                    // The signature is read only after GGZY_GetSignCert, in the same order
                    // GetCertConext uses.
                    strSignData = gKeyInfo.GGZY_GetSignData();
                }
                else
                {
                    errorCode = gKeyInfo.GGZY_GetLastError();
                    gKeyInfo.GGZY_FormatError(errorCode);
                }
                // As in GetCertConext, a reported failure gives null and an exception gives the
                // empty string.
                return strSignData;
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA签名异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }            
        }
        //-------------------------------------------------------------------------------
        //--                                                                          --
        //--                     验证签名数据                                           --
        //--                                                                          --
        //-------------------------------------------------------------------------------  
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {              
                return "1";
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA验签异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }           
        }

        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {                
                return "0";
            }
            catch (Exception ex)
            {
                WriteLog(LogLevel.Error, "JSGXCA服务器验签异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace);
                return "1";
            }           
        }

        //-------------------------------------------------------------------------------
        //--                                                                          --
        //--                     获取加密证书公钥（不支持）                              --
        //--        返 回 值：空字符串                                                  --
        //--                                                                          --
        //-------------------------------------------------------------------------------
        public override string GetCertEncrypt()
        {
            try
            {
                return "";
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }            
        }

        //-------------------------------------------------------------------------------
        //--                                                                          --
        //--                     加密                                                 --
        //--        返 回 值：加密文件中的会话密钥，失败返回空字符串                       --
        //--                                                                          --
        //-------------------------------------------------------------------------------
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            // This fixed path is shared with CreateLastTBFile_NJSL, which base64-encodes the
            // ciphertext from it right after each call here. A second call replaces the first
            // call's output.
            string strEnc = AppDomain.CurrentDomain.BaseDirectory + "outparam_jiami.xml";
            if (File.Exists(strEnc))
            {
                // Deleting the file first means a later File.Exists check can only see output
                // written by this call, not output left by an earlier one.
                File.Delete(strEnc);
            }
            // Both the COM call's result and the file's presence must hold: a true result with no
            // output file still counts as failure. Any exception from the COM call or the delete
            // goes straight to the caller.
            if (gKeyInfo.GGZY_EncryptFile(strData, strEnc) == false || File.Exists(strEnc) == false)
            {
                return "";
            }
            // The session key is the length-prefixed block at the start of the encrypted file; see
            // ParseFileSessionKey for the layout.
            string strKeyPatam = ParseFileSessionKey(strEnc);
            return strKeyPatam;
        }
        private string file2base64(string FilePath)
        {
            // Reads the whole file into one array sized from its length, so memory use grows with
            // the file. For example, a 3-byte file gives 4 base64 characters, and a 300-byte file
            // gives 400.
            FileStream fs = new FileStream(FilePath, FileMode.Open, FileAccess.Read);
            byte[] byDate = new byte[fs.Length];
            fs.Read(byDate, 0, byDate.Length);
            string strRetrun = Convert.ToBase64String(byDate);
            fs.Close();
            return strRetrun;
        }
        //-------------------------------------------------------------------------------
        //--                                                                          --
        //--                     解密                                                 --
        //--        返 回 值：解密                                             --
        //--                                                                          --
        //-------------------------------------------------------------------------------
        public override string GetDecryptSK(string strData)
        {
            try
            {
                // Returns whatever the key object gives back for strData. A null key object or a
                // COM failure is logged and turns into the empty string.
                string strReturn = gKeyInfo.GGZY_DecryptStr(strData);
                return strReturn;
            }
            catch (Exception ex)
            {
                ShowLog("JSGXCA数据解密异常：" + ex.Message + System.Environment.NewLine + "JSGXCA错误堆栈为：" + ex.StackTrace);
                return "";
            }            
        }
        //-------------------------------------------------------------------------------
        //--                                                                          --
        //--                     获得要在浏览器端执行的JS代码                           --
        //--        返 回 值：JS代码                                                   --
        //--                                                                          --
        //-------------------------------------------------------------------------------
        /// <summary>
        /// 获得要在浏览器端执行的JS代码
        /// </summary>
        /// <returns></returns>
        public override StringBuilder EpClientJS()
        {
            // A non-empty app setting takes precedence over the built-in JSON. Because the value
            // is pasted inside a single-quoted JavaScript literal that is passed to JSON.parse, it
            // must be valid JSON and must not contain single quotes or line breaks.
            string strServerEncCert = ConfigurationManager.AppSettings["JSGXServerEncCert"];
            if(string.IsNullOrEmpty(strServerEncCert))
            {
                strServerEncCert = ServerEncCert;
            }            
            StringBuilder stbJS = new StringBuilder();
            stbJS.AppendLine("var signcert;");            
            // Resets the shared signcert variable, so EncCert does not reuse a certificate read in
            // an earlier session.
            stbJS.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{signcert=''; return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
            stbJS.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var ret =ggzyPKI.getCertInfo('',5); var rtn = ret.certinfo;$$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
            stbJS.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var ret =ggzyPKI.getCertInfo('',1);var rtn = ret.certinfo;$$('[PID]CN').value=rtn; return rtn; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
            // Caches the certificate in signcert. If SignCert runs before EncCert, EncCert reuses
            // the cached value instead of signing again.
            stbJS.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn = '';var ret = ggzyPKI.signPkcs1('123');if (ret.code == '0') {rtn = ret.cert };signcert = rtn;$$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取签名证书信息出现异常，请检查锁是否插好!');}}");
            // With signcert still empty, EncCert performs its own signPkcs1 call; in both cases it
            // fills the encryption-key field with the signing certificate.
            stbJS.AppendLine("EpCaObj.prototype.EncCert = function () {try{var rtn = '';if(signcert==''){var ret = ggzyPKI.signPkcs1('123');if (ret.code == '0') {rtn = ret.cert };}else{rtn = signcert;} $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
            stbJS.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn =$$('GXCAgKey').gxGetKeySN();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
            stbJS.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{var rtn = ''; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
            // Builds "index-name@@@picture" entries joined by "|||". For example, two seals A and
            // B give "1-A@@@p1|||2-B@@@p2" after the trailing "|||" is cut off. With an empty seal
            // list, substring receives a negative end, which JavaScript treats as 0, so the result
            // is ''.
            stbJS.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn ='';var ret = $$('PdfSealCtrl').GGZY_GetSealInfos(1); if(ret !=''){var objimg = JSON.parse(ret);for(var i=0;i<objimg.seallist.length;i++){ var xh=i+1; rtn = rtn + xh +'-'+objimg.seallist[i].sealname +'@@@'+objimg.seallist[i].sealpic+'|||';}rtn =rtn.substring(0,rtn.length-3);}$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
            stbJS.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var ret =ggzyPKI.getCertInfo('',4); var rtn = ret.certinfo; $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
            stbJS.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return '';}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
            stbJS.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var rtn  = '';$$('[PID]OrgData').value=OrgData;  var ret = ggzyPKI.signPkcs1(OrgData);if (ret.code == '0') {rtn = ret.signature };$$('[PID]DS').value=rtn; return rtn;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");            
            stbJS.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{return true;}catch(ex){ThrowEx('数据验签出现异常!');}}");//简化后 本地验签去掉了
            // GetCAType chooses the certificate key: client types 0 and 1 share the first key, 2
            // uses the second and 3 the third, and any other type makes Encrypt return '' without
            // encrypting. Only a reply code of '0' yields encData; any other code leaves '' as
            // well.
            stbJS.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ var desServerEncCert =''; var tempServerEncCert  = JSON.parse('" + strServerEncCert + "');;var catype= GetCAType(); if(catype ==0||catype ==1){ desServerEncCert = tempServerEncCert['GXCA'];}else if(catype ==2){desServerEncCert = tempServerEncCert['YYCA'];}else if(catype ==3){desServerEncCert = tempServerEncCert['CFCA'];} else{return '';}var rtn =''; var ret = ggzyPKI.encryptSessionKey(OrgData,desServerEncCert,catype); if (ret.code == '0') {rtn = ret.encData; } return rtn;}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
            stbJS.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{ var rtn =''; var ret = ggzyPKI.decryptStr(JiaMiData); if (ret.code == '0') {rtn = ret.data; } return rtn;}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
            stbJS.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ var ret =ggzyPKI.getCertInfo('',2); var rtn = ret.certinfo;return rtn;}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
            stbJS.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return 1;}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            stbJS.AppendLine("EpCaObj.prototype.ComputeHashGX = function (FilePath) { try{var rtn =''; var ret = ggzyPKI.computeHash(FilePath); if(ret.code =='0') rtn = ret.digest;return rtn;}catch(ex){ThrowEx('获取文件hash失败，请检查驱动是否装好!');}}");
            stbJS.AppendLine("EpCaObj.prototype.ClientOrganizationID = function () { try{ var ret =ggzyPKI.getCertInfo('',6); return ret.certinfo;}catch(ex){ThrowEx('获取组织机构代码证失败，请检查锁是否插好!');}}");
            // The CA type comes from the web kit that EpClientJS4JS loads, so that script must be
            // on the page before these functions are called.
            stbJS.AppendLine("function GetCAType(){try{ var ret =ggzyPKI.getCAType(); return ret.caType;  }catch(ex){ThrowEx('获取CA类型失败!');}}");
            return stbJS;
        }
        public override StringBuilder EpClientObj()
        {
            StringBuilder stbJS = new StringBuilder();
            // The ids GXCAgKey and PdfSealCtrl are the names the EpClientJS script looks up with
            // $$ for the device number and seal data, so they must stay in step with it. Zero
            // width and height keep the controls invisible.
            stbJS.AppendLine("<object classid='clsid:4CF35A11-AA4C-4E61-996F-C0AC4A3AEBD6' height='0' width='0' id='GXCAgKey' ></object>");
            stbJS.AppendLine("<object classid='clsid:6F6DCF15-17D5-4C0F-A44D-4693EEA30C0F' height='0' width='0' id='PdfSealCtrl'  ></object>");
            return stbJS;
        }
        public override string EpClientAxdName()
        {
            return "";
        }
        public override string ZhengShuType()
        {
            return "2";
        }

        private void WriteCert(string CertContent)
        {           
            //纯C/S模式，无服务器
            string Cer = "";
            try
            {
                // If reading the start-up path or creating the folder throws, the catch falls back
                // to the web application's root folder, found through HttpContext.Current. That
                // fallback only works inside a request.
                Cer = Application.StartupPath + "\\NorvoBex";
                if (!Directory.Exists(Cer))
                {
                    Directory.CreateDirectory(Cer);
                }
            }
            catch (Exception)
            {
                //BS模式，放到站点根目录
                Cer = System.Web.HttpContext.Current.Server.MapPath("~");
                if (!Directory.Exists(Cer))
                {
                    Directory.CreateDirectory(Cer);
                }
            }
            // This is the same CertContent.txt under the start-up folder that
            // CreateLastTBFile_NJSL deletes before it builds its output.
            string path = Cer + "\\CertContent.txt";
            try
            {
                // A failed delete is only logged, and writing continues. Because the file is then
                // opened in Append mode, the new content is added after the old content instead of
                // replacing it.
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception)
            {
                ShowLog("删除CertContent.txt失败,生成投标文件失败");
            }
            // When the delete succeeded, Append starts a new file, and the file holds exactly the
            // UTF-8 bytes of CertContent.
            FileStream TargetFile = File.Open(path, FileMode.Append, FileAccess.Write);
            byte[] zlBetyes = Encoding.UTF8.GetBytes(CertContent);
            TargetFile.Write(zlBetyes, 0, zlBetyes.Length);
            TargetFile.Close();
        }
        //-------------------------------------------------------------------------------
        //--                                                                          --
        //--                     导出对象的JS信息的JS代码                                            --
        //--        返 回 值：JS代码                                                   --
        //--                                                                          --
        //-------------------------------------------------------------------------------
        public override StringBuilder EpClientJS4JS()
        {
            StringBuilder stbJS = new StringBuilder();
            // TrimEnd followed by "/" gives exactly one separator: an application path of "/"
            // becomes "/", and "/bid" becomes "/bid/". This needs a live HttpContext.
            string curPath = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/";            
            stbJS.AppendLine("<script type=\"text/javascript\" src=\"" + curPath + "JavaScript/ggzy-client-kits-1.1.0.js\"></script>");
            return stbJS;
        }

        /// <summary>
        /// 获取设备唯一标识
        /// </summary>
        /// <returns></returns>
        public override string GetDeviceNum()
        {
            object getsn = null;
            try
            {
                // The COM class is resolved from the fixed CLSID at run time and called by late
                // binding, so no interop reference is needed. If the class is not registered,
                // CreateInstance throws and the method returns the empty string.
                getsn = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("D307DD68-2D7E-4EDE-943D-7A59C839740C")));
                // If GGZY_GetKeySN returns null, ToString throws and the catch returns the empty
                // string as well.
                return getsn.GetType().InvokeMember("GGZY_GetKeySN", BindingFlags.InvokeMethod, null, getsn, null).ToString();
            }
            catch (Exception)
            {

                return "";
            }
            finally
            {
                getsn = null;
            }
        }

        /// <summary>
        /// 检查用户密码
        /// </summary>
        /// <param name="strPwd"></param>
        /// <returns></returns>
        public override int CheckUserPin(string strPwd)
        {
            return 1;
        }
        /// <summary>
        /// 获取证书类别
        /// </summary>
        /// <returns>0-CA1证书,1-CA3证书,2-CA2证书</returns>
        public override int GetCerType()
        {
            return 0;
        }
        /// <summary>
        /// 是否需要检查加密证书
        /// </summary>
        /// <returns>false-不检查</returns>
        public override bool IsNeedCheckCertEncrypt()
        {
            return false;
        }

        public override Dictionary<string, string> T_SignInfo()
        {
            // A new dictionary is built on each call, so a caller's changes never reach later
            // callers. The three fixed values are used as stored, without any check here.
            Dictionary<string, string> myDictionary = new Dictionary<string, string>()
                {
                    { "数据原文", "MQ==" },
                    { "数据公钥", "MIIFvTCCBKWgAwIBAgIMd6YAAAAAAuaYc23nMA0GCSqGSIb3DQEBCwUAMH4xCzAJBgNVBAYTAkNOMRIwEAYDVQQIDAnmsZ/oi4/nnIExEjAQBgNVBAcMCeWNl+S6rOW4gjEaMBgGA1UECgwR5rGf6IuP55yB5Zu95L+hQ0ExGDAWBgNVBAsMD+WuieWFqOWnlOWRmOS8mjERMA8GA1UEAwwIR1hDQV9SU0EwHhcNMTkwNTA5MTAzNTIxWhcNMjQwNjAyMTYwMDAwWjCCAVoxETAPBgNVBC0MCGVudENlcnQyMR4wHAYJKoZIhvcNAQkBFg90ZXN0M0BlbWFpbC5jb20xHjAcBgNVBAoMFeWNl+S6rOW4guWFrOWFsei1hOa6kDEbMBkGA1UEKgwSMjIyMjIyMjIyMjIyMjIyMjIyMRgwFgYDVQQfDA81NTU1NTU1NTU1NTU1NTUxGjAYBgNVBAEMETQ0NDQ0NDQ0NDQ0NDQ0NDQ0MRswGQYDVQQPDBIzNDEyMjQxOTkyMDEwMjg0NTUxEjAQBgNVBBoMCem8k+alvOWMujESMBAGA1UEBwwJ5Y2X5Lqs5biCMRIwEAYDVQQIDAnmsZ/oi4/nnIExCzAJBgNVBAYTAkNOMQwwCgYDVQRYDAMwMDExDDAKBgNVBAsMAzAwNDEwMC4GA1UEAwwndGVzdOS8geS4mua1t+azsDAwM1JTQTEwMjQo5ZCr57+U5pmf77yJMIGfMA0GCSqGSIb3DQEBAQUAA4GNADCBiQKBgQC7psh3qYDYWw4HUJ+lSqyUM9Zi4UbWht3b//MwKlMoF58a26VNcxQ02a01pPIQREgNU0pjCoj9jUYRdZEXiFdpEg34VXNRwSYdjmTMxiXAOKDheIEgc5d/tEByCXrwUwREFtyDVt7i+AihCwIwcjGtTpmxk9D0+9aKWCsqO2t+xQIDAQABo4IB3zCCAdswEQYJYIZIAYb4QgEBBAQDAgCAMAsGA1UdDwQEAwIAwDAdBgNVHSUEFjAUBggrBgEFBQcDAgYIKwYBBQUHAwQwDAYDVR0TBAUwAwEBADAfBgNVHSMEGDAWgBTiKsZTsYvTmY4PToMp8PPN5w/fRjCBpwYDVR0fBIGfMIGcMIGZoIGWoIGThoGQbGRhcDovLzE4MC45Ni4xMy4yMDA6Mzg5L0NOPUdYQ0FfUlNBLENOPUdYQ0FfUlNBLCBPVT1DUkxEaXN0cmlidXRlUG9pbnRzLCBvPWd4Y2E/Y2VydGlmaWNhdGVSZXZvY2F0aW9uTGlzdD9iYXNlP29iamVjdGNsYXNzPWNSTERpc3RyaWJ1dGlvblBvaW50MIGhBggrBgEFBQcBAQSBlDCBkTCBjgYIKwYBBQUHMAKGgYFsZGFwOi8vMTgwLjk2LjEzLjIwMDozODkvQ049R1hDQV9SU0EsQ049R1hDQV9SU0EsIE9VPWNBQ2VydGlmaWNhdGVzLCBvPWd4Y2E/Y0FDZXJ0aWZpY2F0ZT9iYXNlP29iamVjdENsYXNzPWNlcnRpZmljYXRpb25BdXRob3JpdHkwHQYDVR0OBBYEFFd3I18hl5glBhG0LKMVNEobQihWMA0GCSqGSIb3DQEBCwUAA4IBAQAT3CtuXxbZ9yZ3iP+Nr8bzdYzQSYzFWofKqscA8exdL/n15BsO68PWwBDHCOQURqN2K+L1YRWrQoGdcjzA4KxDdf2FLQ+jO6Xzb7gc+0DDlRAbhCZfi+UMuRUtaXZhnaSoFpXRJcc+/O/Si9USYWkcd8VDM6TLP+0X/s7HWojujr/tOyvQSsPelbiNnW4BM4wonEz2yM2qoUiIRnyltPJF6p1qDi3lWgudxtv/Uu/KJDqOjZKDmLe+hLTKjsNhBtfjNWQJ20EDvVSrHm6JWr/rOFHy4Cw4dkxwsWMyoImt2/HL3MozwjOMGGmKaVJ4cZ9qdQV6TnlVtVlu6Ye0k4Gn" },
                    {"数据签名值", "k5eJhq3Q8ExTTCgPXA8rD+DX/VB7ItqVC++K/2IeKDJIcWtq/FcHmIISFG0Ev9ZtcTT+7w5yOLaqeCAkk8izrOSiFtigBf6W4IG8Qeir8pURmE4EpNUfQwRsIdeKj4Gu3FCy7WJtrVKCwH/Dpayb2YejizXa3qKoPAfc7g4c2Ag=" }
                };
            return myDictionary;
        }

        //-------------------------------------------------------------------------------
        //--                                                                          --
        //--                     解析加密文件中的会话密钥                                  --
        //--        返 回 值：Base64格式的会话密钥                                        --
        //--                                                                          --
        //-------------------------------------------------------------------------------
        internal const int FLAG_FILE_RSA = 827606833;
        /// <summary>
        /// The first four bytes of the encrypted file, read as a 32-bit integer in the machine's
        /// byte order, must equal one of these two constants before any key bytes are read.
        /// </summary>
        internal const int FLAG_FILE_SM2 = 827606834;
        /// <summary>
        /// Static and independent of gKeyInfo, so it only reads a file that GetEncryptSK or another
        /// writer has already produced. Layout: a 4-byte flag, then a 4-byte length n, then n key
        /// bytes. The result is those n bytes in base64; for example, n = 128 gives 172 characters.
        /// </summary>
        public static string ParseFileSessionKey(string m_FileNameAnalizing)
        {
            string cSessionKey = "";
            // A null or empty path returns the empty string without touching the file system.
            if (string.IsNullOrEmpty(m_FileNameAnalizing))
            {
                return cSessionKey;
            }
            FileStream fs = null;
            BinaryReader br = null;
            try
            {
                fs = File.OpenRead(m_FileNameAnalizing);
                br = new BinaryReader(fs);
                int LENGTH = 4;
                int Flag;
                byte[] buffer = new byte[LENGTH];
                br.Read(buffer, 0, LENGTH);
                // BitConverter reads the same byte order the process uses, so the flag matches
                // only when the file was written with that order.
                Flag = BitConverter.ToInt32(buffer, 0);
                // An unknown flag returns the empty string, which GetEncryptSK passes back to its
                // caller as failure.
                if (Flag != FLAG_FILE_RSA && Flag != FLAG_FILE_SM2)
                {
                    return cSessionKey;
                }

                br.Read(buffer, 0, LENGTH);
                // The length is taken as stored. A negative value makes the array allocation
                // throw, and the catch returns the empty string.
                int liLength = BitConverter.ToInt32(buffer, 0);

                byte[] liSharkey = new byte[liLength];
                br.Read(liSharkey, 0, liLength);
                // Each 3 bytes become 4 base64 characters; for example, a 256-byte key gives 344
                // characters.
                cSessionKey = Convert.ToBase64String(liSharkey);
            }
            catch (Exception)
            {
                // Any failure to open or read the file returns the empty string, and finally still
                // closes whatever was opened.
                return cSessionKey;
            }
            finally
            {
                // The reader is closed before the stream it wraps; fs.Close afterwards covers the
                // case where the reader was never created.
                if (br != null)
                {
                    br.Close();
                    br = null;
                }
                if (fs != null)
                {
                    fs.Close();
                    fs = null;
                }
            }
            return cSessionKey;
        }
          
        /// <summary>
        /// 创建最终投标文件
        /// </summary>
        /// <param name="strOrgFilePath"></param>
        /// <param name="strTBFilePath"></param>
        /// <param name="strCertPath"></param>
        /// <param name="intCryptType"></param>
        /// <param name="nDigest"></param>
        /// <param name="TBFileGuid"></param>
        /// <param name="FileGLGuid"></param>
        /// <param name="strBiaoDuanNo"></param>
        /// <param name="strBiaoDuanName"></param>
        /// <param name="strVersion"></param>
        /// <param name="strSoftVersion"></param>
        /// <param name="strFileType"></param>
        /// <param name="strPMName"></param>
        /// <returns></returns>
        public override string CreateLastTBFile_NJSL(string strOrgFilePath, string strTBFilePath, string strCertPath, int intCryptType, short nDigest, string TBFileGuid, string FileGLGuid,
            string strBiaoDuanNo, string strBiaoDuanName, string strVersion, string strSoftVersion, string strFileType, string strPMName)
        {
            try
            {
                string a;

                //特殊判断唱标组件，此时第一个文件为投标文件  第二个文件为唱标文件
                string strOrgFilePath1 = "";
                string strOrgFilePath2 = "";
                // For example, "a.xml&&&b.xml" gives "a.xml" as the first file and "b.xml" as the
                // second; anything after a second separator is ignored. Without the separator both
                // paths stay empty, and the next check returns TC8000.
                if (strOrgFilePath.Contains("&&&"))
                {
                    //第一个为投标文件，第二个为唱标文件                                                                    
                    strOrgFilePath1 = strOrgFilePath.Split(new string[] { "&&&" }, StringSplitOptions.None)[0];
                    strOrgFilePath2 = strOrgFilePath.Split(new string[] { "&&&" }, StringSplitOptions.None)[1];
                }

                ShowLog("示例中心个性化生成");

                ShowLog("准备判断文件是否有效");
                ShowLog("投标文件路径：\r\n" + strOrgFilePath1);
                ShowLog("唱标文件路径：\r\n" + strOrgFilePath2);
                string cert = "";
                // Both input files and the output path are required; the check uses the split
                // paths, not strOrgFilePath itself.
                if (string.IsNullOrEmpty(strOrgFilePath1) || string.IsNullOrEmpty(strTBFilePath) || string.IsNullOrEmpty(strOrgFilePath2))
                {
                    return "TC8000";
                }
                ShowLog("准备判断nDigest是否有效");
                // Only 0 and 1 are accepted; for example, 2 returns TC8001 before any file is
                // touched.
                if (nDigest < 0 || nDigest > 1)
                {
                    return "TC8001";
                }
                ShowLog("准备生成原始SK");
                // Four dash-stripped GUIDs give 4 × 32 = 128 hex characters.
                string Source_SK = Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "");

                ShowLog("准备生成SKhash");
                ComFunction.HashStringNew(Source_SK);

                ShowLog("准备生成不加密投标文件hash");
                //投标人整体数据文件hash值;
                FileStream fs2 = new FileStream(strOrgFilePath1, FileMode.Open, FileAccess.Read);
                // The SHA1 hash of the first file's plain content; it later forms the first half
                // of OrgHash.
                string O_999 = ComFunction.Hash(fs2, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                fs2.Close();


                CABase.UpdateProgressBar("准备SK....", 5);

                ShowLog("准备生成加密后SK");

                string strEncryptedCryptograph = "";

                // The cast keeps only the low 16 bits before the value is widened back. Values
                // from -32768 to 32767 pass unchanged, while, for example, 70000 becomes 70000 −
                // 65536 = 4464.
                intCryptType = (short)intCryptType;
                ShowLog("标书生成采用加密次数为" + intCryptType.ToString());

                // Same file that WriteCert writes under the start-up folder; if it cannot be
                // deleted, the build stops with TC8005 before any certificate is read.
                string Cer = Application.StartupPath + "\\NorvoBex\\CertContent.txt";
                try
                {
                    if (File.Exists(Cer))
                    {
                        File.Delete(Cer);
                    }
                }
                catch (Exception)
                {
                    ShowLog("删除CertContent.txt失败,生成投标文件失败");
                    return "TC8005";
                }

                // Signs a fixed text on the key to get the signing certificate; on failure this is
                // null or the empty string, and the serial comparison below then fails.
                cert = GetCertConext();
                ShowLog("本次使用签名证书为:" + cert);
                string CertSN = GetCertContent(cert, AlvorioCAType.X509Struct.SERIALNUMBER); //获取当前CA对应的证书序列号
                string GetCertSN_Result = GetCertSN();
                // The comparison ignores spaces and case, so "1a 2b" and "1A2B" are equal. It runs
                // only when the base class's IsNeedCheckGetCertSN returns true.
                if (IsNeedCheckGetCertSN() && CertSN.Replace(" ", "").ToUpper() != GetCertSN_Result.Replace(" ", "").ToUpper())
                {
                    ShowLog("签名证书中还原出的签名证书序列号为：" + CertSN + "\r\n通过CA接口获取到的签名证书序列号为：" + GetCertSN_Result);
                    return "TC8006";
                }

                #region 加密
                // -1 stops with TC8010 and 0 hands the first file to the unencrypted builder. 1
                // encrypts the first file, 2 and 3 stop with TC8011, and any other value falls
                // through with an empty envelope string.
                if (intCryptType == -1)
                {
                    ShowLog("不支持招标人证书1重加密");
                    return "TC8010";
                }
                else if (intCryptType == 0)
                {
                    #region 不加密
                    // Only the first file is passed on, so the second file's hash and encryption
                    // are not part of this path.
                    return CreateLastTBFileNoEnCryt(strOrgFilePath1, strTBFilePath, strCertPath, nDigest, TBFileGuid, FileGLGuid,
                        strBiaoDuanNo, strBiaoDuanName, strVersion, strFileType, strSoftVersion);
                    #endregion 不加密
                }
                else if (intCryptType == 1)
                {
                    ShowLog("采用投标人证书1重加密");

                    // Writes the first file's ciphertext to outparam_jiami.xml and returns its
                    // session key. The Cryptograph block below must read that file before the
                    // second file is encrypted.
                    strEncryptedCryptograph = GetEncryptSK(strOrgFilePath1, strCertPath);
                    if (string.IsNullOrEmpty(strEncryptedCryptograph))
                    {
                        ShowLog("投标人加密失败");
                        return "TC8011";
                    }
                }
                else if (intCryptType == 2)
                {
                    ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
                    ShowLog("不支持投标人证书加密");
                    return "TC8011";
                }
                else if (intCryptType == 3)
                {
                    ShowLog("采用先投标人加密，然后招标人加密 的2重方式");
                    ShowLog("不支持投标人证书加密");
                    return "TC8011";
                }
                #endregion 加密


                CABase.UpdateProgressBar("原文数据加密中，请稍候....", 10);

                a = string.Format("准备打开要创建的投标文件", new object[0]);
                ShowLog(a);
                if (File.Exists(strTBFilePath))
                {
                    ShowLog("投标文件存在，先删除！");
                    try
                    {
                        File.Delete(strTBFilePath);
                    }
                    catch (Exception xx)
                    {
                        ShowLog("删除失败");
                        ShowLog("生成投标文件失败" + xx.Message + "\r\n" + xx.StackTrace);
                        return "TC8013";
                    }
                }
                // Create truncates any existing file, although the step above has already tried to
                // delete it.
                FileStream targetFile = File.Open(strTBFilePath, FileMode.Create, FileAccess.Write);

                ShowLog("准备写入头部");
                WriteFileStr(targetFile, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n");
                WriteFileStr(targetFile, "<TBFile xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">\r\n");
                
                WriteXMLNode(targetFile, "UseZBFileGuid", TBFileGuid);
                WriteXMLNode(targetFile, "FileGLGuid", FileGLGuid);
                
                ShowLog("写入UserIdentifier");
                // UserIdentifier holds the serial returned by the key object, which was compared
                // above with the serial read from the certificate.
                WriteXMLNode(targetFile, "UserIdentifier", GetCertSN_Result);

                #region 加密内容 
                //投标文件加密
                a = string.Format("准备写入原始投标文件加密内容Cryptograph", new object[0]);
                ShowLog(a);
                WriteFileStr(targetFile, "<Cryptograph>");
                
                // Still holds the first file's ciphertext, because the second GetEncryptSK call
                // comes later; the bytes go in as base64 so the content stays valid XML text.
                string file = AppDomain.CurrentDomain.BaseDirectory + "outparam_jiami.xml";
                string mmm = file2base64(file);                
                targetFile.Write(Encoding.UTF8.GetBytes(mmm), 0,Encoding.UTF8.GetByteCount(mmm));

                WriteFileStr(targetFile, "</Cryptograph>\r\n");

                
                #endregion 加密内容 

                CABase.UpdateProgressBar("正在生成其他信息，请稍候.... 90%", 90);

                //给投标文件签名
                #region 投标文件数字签名
                a = string.Format("准备写入原始投标文件数字签名TBFileDigitalSignal", new object[0]);
                ShowLog(a);
                CABase.UpdateProgressBar("正在对原文进行签名，请稍候.... 92%", 92);
                ShowLog("签名文件路径：\r\n" + strOrgFilePath1);
                // Signs the plain first file, not the ciphertext; ETBFileDigitalSignalHash then
                // stores a hash of this signature string.
                string Temp_TBFileDigitalSignal = SignFile(strOrgFilePath1, nDigest);
                WriteXMLNode(targetFile, "TBFileDigitalSignal", Temp_TBFileDigitalSignal);
                //投标人签名密文数据摘要
                string Temp_TBFileDigitalSignalHash = ComFunction.HashString(Temp_TBFileDigitalSignal);
                WriteXMLNode(targetFile, "ETBFileDigitalSignalHash", Temp_TBFileDigitalSignalHash);

                WriteXMLNode(targetFile, "ZBREncryptPublicKey", ""); // 招标人加密证书公钥
                WriteXMLNode(targetFile, "TBREncryptPublicKey", ""); // 投标人加密证书公钥
                // The signing certificate doubles as the bidder's public key; both encryption-key
                // nodes are written empty.
                WriteXMLNode(targetFile, "TBRPublicKey", cert);// 投标人证书公钥

                //投标文件加密部分存储
                WriteXMLNode(targetFile, "DigitalEnvelope", strEncryptedCryptograph);// 投标文件加密后的会话密钥
                // Hashes the base64 session key text, so EDigitalEnvelopeHash changes whenever
                // DigitalEnvelope changes.
                string Temp_BidDocEncrSK_Hash = ComFunction.HashString(strEncryptedCryptograph);
                WriteXMLNode(targetFile, "EDigitalEnvelopeHash", Temp_BidDocEncrSK_Hash);

                WriteXMLNode(targetFile, "BiaoDuanNo", strBiaoDuanNo);
                WriteXMLNode(targetFile, "BiaoDuanName", strBiaoDuanName);
                string strCertUnitName = GetCertUnitName();//获取当前CA对应的名称
                WriteXMLNode(targetFile, "UnitName", strCertUnitName);

                // The 'T' is not a format specifier, so it is copied as a literal between the date
                // and the time. The same createDate string also goes into MachineKeyHash,
                // VersionHash and SoftVersionHash.
                string createDate = System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");
                WriteXMLNode(targetFile, "CreateData", createDate);

                string machineKey = GetCurrentMachineKey();
                WriteXMLNode(targetFile, "MachineKey", machineKey);
                // Each of these hashes joins createDate with the value it follows, which ties
                // every value to the same creation time.
                a = createDate + machineKey;
                a = ComFunction.HashString(a);
                WriteXMLNode(targetFile, "MachineKeyHash", a);
                WriteXMLNode(targetFile, "Version", strVersion);
                a = createDate + strVersion;
                a = ComFunction.HashString(a);
                WriteXMLNode(targetFile, "VersionHash", a);
                string OrgHash = ComFunction.HashFile(strOrgFilePath2, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
                // Joins the first file's hash and the second file's hash with the "★★★" separator,
                // so both hashes are in one node.
                string Temp_OrgHash = O_999 + "★★★" + OrgHash;
                WriteXMLNode(targetFile, "OrgHash", Temp_OrgHash);

                CABase.UpdateProgressBar("正在对密文进行Hash，请稍候.... 94%", 94);
                // Hashes the base64 text that went into Cryptograph, not the raw ciphertext bytes.
                string Ehash1 = ComFunction.HashString(mmm);
               
                WriteXMLNode(targetFile, "Ehash", Ehash1);

                WriteXMLNode(targetFile, "SoftName", "示范软件");
                string Temp_CheckNo = Ehash1;
                Temp_CheckNo = Temp_CheckNo + "_" + Temp_TBFileDigitalSignal + "_" + strBiaoDuanNo + "_" + strBiaoDuanName + "_" + strCertUnitName + "_" + "AlvorioSoft+888"; //投标文件加密后的hash值 + 投标文件签名 + 标段编号 + 标段名称 + 投标人单位名称 + 校验串
                // CheckNo stores the underscore-joined string after encrypting it with EncryptStr,
                // using the same fixed text that ends the joined string as the key.
                string Temp_CheckNo_jiashe = EncryptStr("AlvorioSoft+888", Temp_CheckNo);

                WriteXMLNode(targetFile, "CheckNo", Temp_CheckNo_jiashe);
                WriteXMLNode(targetFile, "FileType", strFileType);
                WriteXMLNode(targetFile, "SoftVersion", strSoftVersion);
                a = createDate + strFileType + strSoftVersion;
                a = ComFunction.HashString(a);
                WriteXMLNode(targetFile, "SoftVersionHash", a);
                // For example, "bid.xml" gets an empty "bid.xml2.tmp" beside it; the stream is
                // closed at once.
                FileStream fsReMove = File.Open(strTBFilePath + "2.tmp", FileMode.Create, FileAccess.Write);
                fsReMove.Close();

                string Source_SK2 = Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "") + Guid.NewGuid().ToString().Replace("-", "");

                ShowLog("准备生成SKhash");
                ComFunction.HashString(Source_SK2);

                // Holds the issuer code from GetCertSKID: "0" to "3" from the issuer match, or
                // "-1" when reading the issuer failed.
                WriteXMLNode(targetFile, "CADanWei", GetCertSKID());

                //唱标文件加密
                if (intCryptType == -1)
                {
                    ShowLog("不支持招标人证书1重加密");
                    return "TC8010";
                }
                else if (intCryptType == 0)
                {
                    #region 不加密
                    return CreateLastTBFileNoEnCryt(strOrgFilePath1, strTBFilePath, strCertPath, nDigest, TBFileGuid, FileGLGuid,
                        strBiaoDuanNo, strBiaoDuanName, strVersion, strFileType, strSoftVersion);
                    #endregion 不加密
                }
                else if (intCryptType == 1)
                {
                    // Overwrites outparam_jiami.xml with the second file's ciphertext, after the
                    // first file's ciphertext has already been copied into Cryptograph.
                    strEncryptedCryptograph = GetEncryptSK(strOrgFilePath2, strCertPath);
                    if (string.IsNullOrEmpty(strEncryptedCryptograph))
                    {
                        ShowLog("投标人证书公钥加密失败");
                        return "TC8011";
                    }
                }
                else if (intCryptType == 2)
                {
                    ShowLog("采用先招标人加密，然后投标人加密 的2重方式");
                    ShowLog("不支持投标人证书加密");
                    return "TC8011";
                }
                else if (intCryptType == 3)
                {
                    ShowLog("采用先投标人加密，然后招标人加密 的2重方式");
                    ShowLog("不支持投标人证书加密");
                    return "TC8011";                    
                }
                // CBSeeionKey holds the second file's session key; the first file's key went into
                // DigitalEnvelope.
                WriteXMLNode(targetFile, "CBSeeionKey", strEncryptedCryptograph);// key 加密后的密钥

                WriteFileStr(targetFile, "<CBCryptograph>");              
                               
                // Now contains the second file's ciphertext, which CBEHash hashes in base64 form,
                // just as Ehash does for the first file.
                string file2 = AppDomain.CurrentDomain.BaseDirectory + "outparam_jiami.xml";
                string mmm1= file2base64(file2);
                targetFile.Write(Encoding.UTF8.GetBytes(mmm1), 0, Encoding.UTF8.GetByteCount(mmm1));
               
                WriteFileStr(targetFile, "</CBCryptograph>\r\n");
                string Ehash = ComFunction.HashString(mmm1);

                WriteXMLNode(targetFile, "CBEHash", Ehash);

                // The closing tag and the Close call are reached only on this path. Every earlier
                // return leaves the file without its closing tag.
                WriteFileStr(targetFile, "</TBFile>");
                targetFile.Flush();
                targetFile.Close();

                ShowLog("加密后投标文件已生成, 准备验证");
                CABase.UpdateProgressBar("正在验证加密证书，请稍候.... 95%", 95);

                CABase.UpdateProgressBar("加密文件生成完毕.... 100%", 100);
                
                #endregion
                // "1" means the file was written, "0" means an exception was caught, and each "TC"
                // code marks a failed check or an unsupported encryption mode.
                return "1";

            }
            catch (Exception yy)
            {
                ShowLog("*****生成投标文件失败, 出现异常*****\r\n" + yy.StackTrace + "\r\n" + yy.Message);
            }
            // Reached only after the catch above has logged an exception, which includes failures
            // from GetEncryptSK and file access that are not caught earlier.
            return "0";


        }
    }
}
