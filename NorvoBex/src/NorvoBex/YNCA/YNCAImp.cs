/*
 * Wraps a COM crypto component, created late-bound from its CLSID, behind the ZALVARIOImp contract
 * for signing, verifying, encrypting, decrypting and reading certificate fields. CAInit creates
 * the component and stores it in CryptoAgent, and the methods call into that one instance by
 * reflection, so CAInit must run first; only DataVerifyOnServer creates the instance itself when
 * it is missing. Two cached fields record whether the signing and encryption certificates have
 * been selected, so selection happens once until CAClose clears them. Failures are caught, logged
 * and turned into "", 0 or "0"/"1" results, except in GetDeviceNum, which lets them propagate.
 * EpClientJS and EpClientObj emit page script and object tags that make the same component calls
 * in the browser.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoBex.ZALVARIO;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using Alvorio.Ebpu.Api;
using System.Security.Cryptography;

namespace NorvoBex.YNCA
{
    /// <summary>
    /// Every crypto call goes through Type.InvokeMember on an object typed only as object, so a
    /// misspelled member name shows up only at run time, as an exception that the surrounding catch
    /// logs.
    /// </summary>
    class YNCAImp : ZALVARIOImp
    {
        /// <summary>
        /// COM instance set by CAInit, or lazily by DataVerifyOnServer, and nulled by CAClose.
        /// While it is null, every call of the form CryptoAgent.GetType() throws
        /// NullReferenceException, which the local catch turns into an empty or failure result.
        /// </summary>
        private object CryptoAgent;
        /// <summary>
        /// Holds the boolean result of SelectCertificate. Once it is true, CertInit and SignData
        /// skip the selection call; a false result leaves it false, so the next call tries again.
        /// </summary>
        private bool Istrue = false;
        /// <summary>
        /// Returned as-is by GetProgID; both entries are empty strings.
        /// </summary>
        private string[] ProgIDS = new string[] { "", "" };
        /// <summary>
        /// Holds the string returned by SelectEncryptCertificate. An empty value means no selection
        /// yet, so CertInit and GetEncryptSK call the selection again until it returns something
        /// non-empty.
        /// </summary>
        private string Istrue1 = "";

        public override int CAType()
        {
            return 62;
        }
        public override string[] GetProgID()
        {
            return ProgIDS;
        }

        /// <summary>
        /// The CAType argument is ignored. The method returns 1 when the COM object is created and
        /// 0 when creation fails, for example when the CLSID is not registered; the error is
        /// written through ShowLog.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                // GetTypeFromCLSID can return a type even for an unregistered CLSID, so a
                // registration failure surfaces from Activator.CreateInstance and lands in the
                // catch.
                Type CryptoAgentType = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                CryptoAgent = Activator.CreateInstance(CryptoAgentType);
                return 1;
            }
            catch (Exception ex)
            {

                ShowLog("YNCA驱动初始化异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }
        /// <summary>
        /// Resets all cached state, so after another CAInit both certificate selections run again.
        /// </summary>
        public override void CAClose()
        {
            CryptoAgent = null;
            Istrue = false;
            Istrue1 = "";
        }

        /// <summary>
        /// Selects the signing certificate, then the encryption certificate, each only if it is not
        /// already cached. The return value reflects only the signing selection: 1 if it succeeded,
        /// else 0. An empty encryption result does not change the return value. The CertType and
        /// certificate-string arguments are not used.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                if (!Istrue)
                {
                    // Convert.ToBoolean accepts the COM return whether it comes back as a bool or
                    // as a number; any non-zero number counts as true.
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                if (string.IsNullOrEmpty(Istrue1))
                {
                    // ToString() on a null return throws, and the catch then returns 0 even if the
                    // signing selection succeeded.
                    Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                }
                return Istrue ? 1 : 0;
            }
            catch (Exception ex)
            {

                ShowLog("YNCA证书初始化异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The four getters below differ only in the field name passed to GetSignCertInfo. Each
        /// returns "" on any failure, including an uninitialised CryptoAgent or a null result.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SerialNumber" }).ToString();
            }
            catch (Exception ex)
            {

                ShowLog("YNCA证书获取序列号异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertUnitName()
        {
            try
            {
                // Returns the segment after the first '@' in the subject CN. For "A@B@C" it yields
                // "B". For a CN with no '@', index [1] is out of range, so the catch logs the
                // error and the method returns "".
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "SubjectCN" }).ToString().Split(new char[] { '@' })[1];
            }
            catch (Exception ex)
            {

                ShowLog("YNCA证书获取单位名称异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertValidDate()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertTimeTo" }).ToString();
            }
            catch (Exception ex)
            {

                ShowLog("YNCA证书获取证书有效期异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// The WhichDN argument is not consulted: the method always asks for the issuer DN.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "IssuerDN" }).ToString();
            }
            catch (Exception ex)
            {

                ShowLog("YNCA证书获取证书颁发者异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        public override string GetCertConext()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetSignCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {
                ShowLog("YNCA证书获取签名证书公钥异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Signs with SHA-1 through SignMsgPKCS7, whatever nDigest holds, and returns the
        /// component's string result, or "" on an exception. If SelectCertificate returns false,
        /// signing is still attempted, and any failure comes from SignMsgPKCS7 itself.
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            try
            {
                if (!Istrue)
                {
                    Istrue = Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("SelectCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }));
                }
                // The false third argument is passed through unchanged, matching the SignData
                // function emitted in EpClientJS.
                return CryptoAgent.GetType().InvokeMember("SignMsgPKCS7", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SHA-1", false }).ToString();
            }
            catch (Exception ex)
            {

                ShowLog("YNCA签名异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strData);
                return "";
            }
        }
        /// <summary>
        /// Verifies a detached PKCS#7 signature StrDs over strOrgData. It returns "1" when the
        /// signature verifies and "0" when it does not or when an exception occurs. strCer, nDigest
        /// and the server arguments appear only in the log text.
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            try
            {
                // The argument order is signature, algorithm name, then original data; swapping
                // the first and third would make verification fail rather than throw.
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { StrDs, "SM2", strOrgData })))
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception ex)
            {

                ShowLog("YNCA验签异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace + "验签原文：" + strOrgData + "验签签名证书公钥：" + strCer + "验签签名值：" + StrDs);
                return "0";
            }
        }
        /// <summary>
        /// Uses the same detached verification as DataVerify but inverts the result strings: "0"
        /// when the signature verifies, "1" when it does not or when an exception occurs. Callers
        /// must read the result with that mapping. Errors go to WriteLog at Error level instead of
        /// ShowLog.
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            try
            {
                // Lets server-side verification run without a prior CAInit; the created instance
                // is then kept in CryptoAgent for later calls.
                if (CryptoAgent == null)
                {
                    Type CryptoAgentType = Type.GetTypeFromCLSID(new Guid("111F41A3-6D87-406C-941E-0275B5BFEBB9"));
                    CryptoAgent = Activator.CreateInstance(CryptoAgentType);
                }
                if (Convert.ToBoolean(CryptoAgent.GetType().InvokeMember("VerifyMsgSignaturePKCS7Detached", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { Ds, "SM2", OrgDate })))
                {
                    return "0";
                }
                else
                {
                    return "1";
                }
            }
            catch (Exception physicalException)
            {

                WriteLog(CABase.LogLevel.Error, "YNCA服务器验签异常：" + physicalException.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + physicalException.StackTrace);
                return "1";
            }
        }
        /// <summary>
        /// Reads the encryption certificate's content. The encryption certificate is not selected
        /// first, so callers are expected to have run CertInit or GetEncryptSK beforehand.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("GetEncryptCertInfo", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "CertContent" }).ToString();
            }
            catch (Exception ex)
            {

                ShowLog("YNCA证书获取加密证书公钥异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }
        /// <summary>
        /// Builds an encrypted envelope for strData. When strCertPath names an existing file, the
        /// recipient certificate is read from that PEM file. Otherwise the component's own envelope
        /// call is used with the selected encryption certificate. Either branch returns "" on
        /// failure. A null or empty path makes File.Exists false, which selects the second branch.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string strHaserText;
            if (File.Exists(strCertPath))
            {
                try
                {
                    ShowLog("\tZALVARIO使用软证书加密");
                    string certStr = File.ReadAllText(strCertPath);
                    // Strips the PEM armour and line breaks to leave bare base64. For example,
                    // "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END CERTIFICATE-----" becomes
                    // "MIIB". Other whitespace, such as spaces or tabs, is left in place.
                    certStr = certStr.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                    certStr = certStr.Replace("\r", "");
                    certStr = certStr.Replace("\n", "");
                    // Selects the encryption certificate even on this path, where the envelope is
                    // built from the file's certificate; a failure here skips the encryption and
                    // returns "".
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                    }
                    // Parameters are the base64 certificate, the certificate algorithm name, the
                    // data and the symmetric cipher name, in that order.
                    strHaserText = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx_ByCert", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { certStr, "SM2", strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {

                    ShowLog("YNCA证书公钥加密异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                    strHaserText = "";
                }
            }
            else
            {
                try
                {
                    ShowLog("\tZALVARIO使用CA锁加密");
                    if (string.IsNullOrEmpty(Istrue1))
                    {
                        Istrue1 = CryptoAgent.GetType().InvokeMember("SelectEncryptCertificate", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { "", "", "" }).ToString();
                    }
                    strHaserText = CryptoAgent.GetType().InvokeMember("EncryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "RC4" }).ToString();
                }
                catch (Exception ex)
                {

                    ShowLog("YNCA读Key加密异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                    strHaserText = "";
                }
            }


            return strHaserText;
        }
        /// <summary>
        /// Opens an envelope produced by either encryption path, using the SM2 algorithm name. It
        /// returns "" on any exception.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            try
            {
                return CryptoAgent.GetType().InvokeMember("DecryptMsgCMSEnvelopeEx", BindingFlags.InvokeMethod, null, CryptoAgent, new object[] { strData, "SM2" }).ToString();
            }
            catch (Exception ex)
            {

                ShowLog("YNCA数据解密异常：" + ex.Message + System.Environment.NewLine + "YNCA错误堆栈为：" + ex.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns JavaScript that defines the browser-side EpCaObj methods over the page objects
        /// emitted by EpClientObj. Both branches define the same functions. In the else branch,
        /// several getters and SignData also copy their results into page fields whose ids start
        /// with the literal [PID] prefix. The functions use $$ and ThrowEx from the host page.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbuilder = new StringBuilder();
            if (UseCustomLayOut)
            {
                // The page-side istrue and istrue1 flags mirror the Istrue and Istrue1 fields.
                // SignInit and EncryInit select with an 'OU=JCZH' filter, whereas the server side
                // passes empty strings.
                sbuilder.AppendLine("var istrue =false;var istrue1='';");
                sbuilder.AppendLine("function SignInit(){try{if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('OU=JCZH','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}catch(ex){ThrowEx('初始化签名证书失败！！');}}");
                sbuilder.AppendLine("function EncryInit(){try{if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('OU=JCZH','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}catch(ex){ThrowEx('初始化加密证书失败！！');}}");
                sbuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ return $$('CryptoAgent').GetSignCertInfo('SerialNumber');}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');return cn.split('@')[1];}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.SignCert = function () {try{return $$('CryptoAgent').GetSignCertInfo('CertContent');}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();return $$('CryptoAgent').GetEncryptCertInfo('CertContent');}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ return $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ SignInit(); return $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sbuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                // Seals are collected only when LoadSignature(true) returns a falsy value. xh = -1
                // takes every seal, and any other value takes only seal index xh. Each entry is
                // "n-name@@@data|||" with n counted from 1, and the trailing "|||" is cut off. For
                // seals X and Y: "1-X@@@dx|||2-Y@@@dy". A result of 10 characters or fewer becomes
                // ''. Each seal's image text has its first 65 characters dropped before
                // re-encoding.
                sbuilder.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
                sbuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
            }
            else
            {
                sbuilder.AppendLine("var istrue =false;var istrue1='';");
                sbuilder.AppendLine("function SignInit(){try{if(!istrue){istrue=$$('CryptoAgent').SelectCertificate('OU=JCZH','','');if(!istrue){ThrowEx('初始化签名证书失败！！');}}}catch(ex){ThrowEx('初始化签名证书失败！！');}}");
                sbuilder.AppendLine("function EncryInit(){try{if(istrue1==''){istrue1=$$('CryptoAgent').SelectEncryptCertificate('OU=JCZH','','');if(istrue1==''){ThrowEx('初始化加密证书失败！！');}}}catch(ex){ThrowEx('初始化加密证书失败！！');}}");
                sbuilder.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ SignInit(); return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                // SN, CN, PublicKey, EPublicKey, DeviceNum, CK, QZ, YXQ, OrgData and DS are the
                // field suffixes written in this branch, so the page must contain inputs with
                // those ids.
                sbuilder.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ var rtn = $$('CryptoAgent').GetSignCertInfo('SerialNumber'); $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ var cn = $$('CryptoAgent').GetSignCertInfo('SubjectCN');cn= cn.split('@')[1]; $$('[PID]CN').value=cn;return cn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.SignCert = function () {try{var rtn1 = $$('CryptoAgent').GetSignCertInfo('CertContent');$$('[PID]PublicKey').value = rtn1;return rtn1;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.EncCert = function () {try{EncryInit();var rtn2 = $$('CryptoAgent').GetEncryptCertInfo('CertContent'); $$('[PID]EPublicKey').value=rtn2;return rtn2;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn3 =$$('pExt').WebGetKeySn(); $$('[PID]DeviceNum').value=rtn3; return rtn3;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{$$('[PID]CK').value=''; return '';}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.QianZhangInfo =  function () {try{ var rtn4 = ReadSealInfo(-1);$$('[PID]QZ').value=rtn4; return rtn4;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ var rtn5 = $$('CryptoAgent').GetSignCertInfo(\"CertTimeTo\");$$('[PID]YXQ').value=rtn5;return rtn5; }catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.ReadQianZhangInfo = function (xh) {try{ return ReadSealInfo(xh);}catch(ex){ThrowEx('读取指定签章信息出现异常，请检查锁是否插好!');}}");
                // OrgData is written to its field before signing, so the field holds the data even
                // when signing then fails.
                sbuilder.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData;SignInit(); var rtn6 = $$('CryptoAgent').SignMsgPKCS7(OrgData, 'SHA-1', false);$$('[PID]DS').value=rtn6; return rtn6;}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{ return $$('CryptoAgent').VerifyMsgSignaturePKCS7Detached(SinInfo, 'SM2', OrgData);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{ EncryInit();return $$('CryptoAgent').EncryptMsgCMSEnvelopeEx(OrgData,'RC4');}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.Decrypt = function (JiaMiData) {try{ return $$('CryptoAgent').DecryptMsgCMSEnvelopeEx(JiaMiData, 'SM2');}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description);}}");
                sbuilder.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return $$('CryptoAgent').GetSignCertInfo('IssuerDN');}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(4, pwd, 'CFCA FOR UKEY CSP v1.1.0');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                sbuilder.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            return sbuilder;

        }


        /// <summary>
        /// The object ids CryptoAgent, pObj and pExt are the names the script from EpClientJS looks
        /// up through $$, so the ids must stay in step with it. The first CLSID is the same one
        /// CAInit instantiates.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder sbuilder = new StringBuilder();
            sbuilder.AppendLine("<object classid='clsid:111F41A3-6D87-406C-941E-0275B5BFEBB9' width='0' height='0' id='CryptoAgent' ></object>");
            sbuilder.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1E' width='0' height='0' id='pObj' ></object>");
            sbuilder.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E03' width='0' height='0' id='pExt'></object>");
            return sbuilder;
        }

        /// <summary>
        /// Checks a PIN through an ActiveX control. It returns 1 when the control reports 1, 0 for
        /// any other result, and 2 when the control cannot be created or throws.
        /// </summary>
        public override int CheckUserPin(string strPwd)
        {
            AxIWEBOALib.AxDocEdit IWebObject = null;
            try
            {
                // The control is placed on a Form that is never shown, giving it a container so
                // its underlying ActiveX instance can be created. BeginInit and EndInit bracket
                // the placement.
                IWebObject = new AxIWEBOALib.AxDocEdit();
                Form iwebFrom = new Form();
                IWebObject.BeginInit();
                iwebFrom.Controls.Add(IWebObject);
                IWebObject.EndInit();
                // The first argument, 4, and the trailing text string are passed through
                // unchanged, identical to the page-side CheckPin.
                if (IWebObject.CheckUserPin(4, strPwd, "CFCA FOR UKEY CSP v1.1.0") == 1)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception)
            {

                return 2;
            }
            finally
            {
                IWebObject = null;
            }
        }

        /// <summary>
        /// Reads the key's device serial through a temporarily hosted ActiveX control. Unlike the
        /// other methods, exceptions reach the caller, and the control is disposed in every case
        /// once it has been created.
        /// </summary>
        public override string GetDeviceNum()
        {
            AxiSignaturePortal_GTXDLib.AxiSignaturePortal_GTXD siWebOA = null;
            try
            {
                siWebOA = new AxiSignaturePortal_GTXDLib.AxiSignaturePortal_GTXD();


                siWebOA.BeginInit();
                Form iwebFrom = new Form();
                iwebFrom.Controls.Add(siWebOA);
                siWebOA.EndInit();
                // The false argument is passed to WebShowInternalMsg before the serial is read.
                siWebOA.WebShowInternalMsg(false);

                return siWebOA.WebGetKeySn();
            }
            catch (Exception ex)
            {

                // Rethrowing with throw ex resets the exception's stack trace to this line.
                throw ex;
            }
            finally
            {
                if (siWebOA != null)
                {
                    siWebOA.Dispose();
                }
            }
        }
        /// <summary>
        /// Returns three fixed base64 strings, keyed by labels for the original data, the public
        /// key and the signature value. Nothing in this class reads them, and a new dictionary is
        /// built on each call.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("数据原文", "MQ==");
            dic.Add("数据公钥", "MIICvDCCAl+gAwIBAgIFEAMBCAIwDAYIKoEcz1UBg3UFADBcMQswCQYDVQQGEwJDTjEwMC4GA1UECgwnQ2hpbmEgRmluYW5jaWFsIENlcnRpZmljYXRpb24gQXV0aG9yaXR5MRswGQYDVQQDDBJDRkNBIFRFU1QgU00yIE9DQTEwHhcNMTYwODA5MDMxMDIzWhcNMTcwODA5MDMxMDIzWjBuMQswCQYDVQQGEwJDTjENMAsGA1UECgwET0NBMTENMAsGA1UECwwESkNaSDEVMBMGA1UECwwMSW5kaXZpZHVhbC0yMSowKAYDVQQDDCFKQ1pIQOW8oOS4iUAwMzIwNTgyMTk2NTA3MjMwMjcyQDMwWTATBgcqhkjOPQIBBggqgRzPVQGCLQNCAATIW+/lsGKb+gPtwFSV3PV2czZEWfl1qu+Wtxi+9mR0NJQZLoOYPbHjgYxLXN3+R1+ISbhxa0nB3/FFmHbrTa6io4H5MIH2MB8GA1UdIwQYMBaAFGv+GNqPQjqmuG2zLoiDOjSiwTDhMEgGA1UdIARBMD8wPQYIYIEchu8qAQEwMTAvBggrBgEFBQcCARYjaHR0cDovL3d3dy5jZmNhLmNvbS5jbi91cy91cy0xNC5odG0wDAYDVR0TAQH/BAIwADA3BgNVHR8EMDAuMCygKqAohiZodHRwOi8vdWNybC5jZmNhLmNvbS5jbi9TTTIvY3JsOTg3LmNybDAOBgNVHQ8BAf8EBAMCBsAwHQYDVR0OBBYEFAZt/IVOn4DbZkPFFQo4GqI2qDe4MBMGA1UdJQQMMAoGCCsGAQUFBwMCMAwGCCqBHM9VAYN1BQADSQAwRgIhAOq58gW6YvCHlvdbbypCn98rGpg89P3SdgQJVrnt0AN+AiEAnSa496s3cihJ2KQ4TbvFsFTp2+PzBlbY1j44PMDddCw=");
            dic.Add("数据签名值", "MIID0AYKKoEcz1UGAQQCAqCCA8AwggO8AgEBMQ4wDAYIKoEcz1UBgxEFADAMBgoqgRzPVQYBBAIBoIICwDCCArwwggJfoAMCAQICBRADAQgCMAwGCCqBHM9VAYN1BQAwXDELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEbMBkGA1UEAwwSQ0ZDQSBURVNUIFNNMiBPQ0ExMB4XDTE2MDgwOTAzMTAyM1oXDTE3MDgwOTAzMTAyM1owbjELMAkGA1UEBhMCQ04xDTALBgNVBAoMBE9DQTExDTALBgNVBAsMBEpDWkgxFTATBgNVBAsMDEluZGl2aWR1YWwtMjEqMCgGA1UEAwwhSkNaSEDlvKDkuIlAMDMyMDU4MjE5NjUwNzIzMDI3MkAzMFkwEwYHKoZIzj0CAQYIKoEcz1UBgi0DQgAEyFvv5bBim/oD7cBUldz1dnM2RFn5darvlrcYvvZkdDSUGS6DmD2x44GMS1zd/kdfiEm4cWtJwd/xRZh2602uoqOB+TCB9jAfBgNVHSMEGDAWgBRr/hjaj0I6prhtsy6Igzo0osEw4TBIBgNVHSAEQTA/MD0GCGCBHIbvKgEBMDEwLwYIKwYBBQUHAgEWI2h0dHA6Ly93d3cuY2ZjYS5jb20uY24vdXMvdXMtMTQuaHRtMAwGA1UdEwEB/wQCMAAwNwYDVR0fBDAwLjAsoCqgKIYmaHR0cDovL3VjcmwuY2ZjYS5jb20uY24vU00yL2NybDk4Ny5jcmwwDgYDVR0PAQH/BAQDAgbAMB0GA1UdDgQWBBQGbfyFTp+A22ZDxRUKOBqiNqg3uDATBgNVHSUEDDAKBggrBgEFBQcDAjAMBggqgRzPVQGDdQUAA0kAMEYCIQDqufIFumLwh5b3W28qQp/fKxqYPPT90nYECVa57dADfgIhAJ0muPerN3IoSdikOE27xbBU6dvj8wZW2NY+ODzA3XQsMYHUMIHRAgEBMGUwXDELMAkGA1UEBhMCQ04xMDAuBgNVBAoMJ0NoaW5hIEZpbmFuY2lhbCBDZXJ0aWZpY2F0aW9uIEF1dGhvcml0eTEbMBkGA1UEAwwSQ0ZDQSBURVNUIFNNMiBPQ0ExAgUQAwEIAjAMBggqgRzPVQGDEQUAMA0GCSqBHM9VAYItAQUABEgwRgIhAK0M/hEUEke6IAQ5ofzhrh7eO0BqQbqPdJWBDNIegRdrAiEAjraavSDZxEsU9wzIB4qL5GOQtT3RNrndxAENM52HOnI=");
            return dic;
        }
    }
}
