/*
 * Implements a CommonCA driver by late-binding to four COM objects, created from fixed CLSIDs in
 * CAInit, and setting their properties and calling their methods through reflection. Every
 * certificate query goes through the shared reader object: it optionally sets CertType, calls
 * gtGetCertInfo with a selector number, then reads the CertInfo property, so a query that skips
 * CertType runs with whatever the previous call left. Signing, verifying and session-key
 * encryption each use their own object, and most methods log failures and return an empty string
 * or zero instead of throwing. EpClientObj and EpClientJS emit page markup and script that create
 * the same objects by element id and repeat the same call sequences in the browser. CheckUserPin
 * and GetDeviceNum instead host ActiveX controls in a Form to reach the key device directly.
 */
using AxiSignaturePortalLib;
using System;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace NorvoBex.QHCA
{
    /// <summary>
    /// The four object fields are null until CAInit succeeds and again after CAClose; every method
    /// that uses them depends on that order, except DataVerifyOnServer, which recreates the
    /// verifier when it is null.
    /// </summary>
    internal class QHCAImp : CommonCA
    {
        /// <summary>
        /// Returned as-is by GetProgID; CAInit creates its objects from CLSIDs, not from these
        /// identifiers.
        /// </summary>
        private string[] ProgIDS = new string[] { "iWebPDF.PDFReader", "CaLib.CACrypt.1" };
        /// <summary>
        /// Reader object shared by every certificate query, so CertType and SelCertAlways values
        /// set by one query stay in effect for the next.
        /// </summary>
        private object JSReadInfo;
        /// <summary>
        /// Signing object; gtPKCS1 fills its B64Signature property.
        /// </summary>
        private object JSsign;
        /// <summary>
        /// Verifying object, used by DataVerify and DataVerifyOnServer.
        /// </summary>
        private object JSverify;
        /// <summary>
        /// Session-key object whose B64SessionKey property carries the input in and the result out.
        /// </summary>
        private object JsEnDecrypt;

        /// <summary>
        /// Fixed driver type code reported to the base class.
        /// </summary>
        public override int CAType()
        {
            return 49;
        }

        public override string[] GetProgID()
        {
            return this.ProgIDS;
        }

        /// <summary>
        /// Creates the four objects one after another; if a CLSID cannot be instantiated, the
        /// exception stops the sequence, fields already assigned keep their objects, the rest stay
        /// as they were, and 0 is returned after logging.
        /// </summary>
        public override int CAInit(int CAType)
        {
            try
            {
                Type readInfoType = Type.GetTypeFromCLSID(new Guid("5CFC9864-E612-41D0-B564-F7872562F5D7"));
                this.JSReadInfo = Activator.CreateInstance(readInfoType);
                Type signType = Type.GetTypeFromCLSID(new Guid("13BAEB81-CE23-40EE-911A-04550079D820"));
                this.JSsign = Activator.CreateInstance(signType);
                Type verifyType = Type.GetTypeFromCLSID(new Guid("DB61A0CF-C62F-454F-AA74-9235C8A08EDB"));
                this.JSverify = Activator.CreateInstance(verifyType);
                Type enDecryptType = Type.GetTypeFromCLSID(new Guid("F11BC838-0D56-47F4-8984-99325F03B6BB"));
                this.JsEnDecrypt = Activator.CreateInstance(enDecryptType);
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new string[] { "QHCA驱动初始化异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace }));
                return 0;
            }
        }

        /// <summary>
        /// Only drops the references; later calls that use these fields hit a null reference, which
        /// the methods with try blocks log before returning their failure value.
        /// </summary>
        public override void CAClose()
        {
            this.JSReadInfo = null;
            this.JSsign = null;
            this.JSverify = null;
            this.JsEnDecrypt = null;
        }

        /// <summary>
        /// Only sets the reader's Debug_ property to 0; returns 1 on success, or 0 when the reader
        /// is null or the property set throws.
        /// </summary>
        public override int CertInit(int CertType, string szSignCert, string szEncCert)
        {
            try
            {
                this.JSReadInfo.GetType().InvokeMember("Debug_", BindingFlags.SetProperty, null, this.JSReadInfo, new object[] { 0 });
                return 1;
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new string[] { "QHCA证书初始化异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace }));
                return 0;
            }
        }

        /// <summary>
        /// Uses CertType 1 and selector 7, then returns CertInfo as text. The status that
        /// gtGetCertInfo returns is ignored, so the result is whatever CertInfo holds after the
        /// call.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                this.JSReadInfo.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.JSReadInfo, new object[] { 1 });
                this.JSReadInfo.GetType().InvokeMember("gtGetCertInfo", BindingFlags.InvokeMethod, null, this.JSReadInfo, new object[] { 7 });
                return this.JSReadInfo.GetType().InvokeMember("CertInfo", BindingFlags.GetProperty, null, this.JSReadInfo, null).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new string[] { "QHCA证书获取序列号异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace }));
                return "";
            }
        }

		/// <summary>
		/// Reads the CertInfo text for selector 1 under CertType 1, then picks the unit name out of
		/// it with one of three text rules chosen by a marker in the string.
		/// </summary>
		public override string GetCertUnitName()
		{
			try
			{
				this.JSReadInfo.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.JSReadInfo, new object[] { 1 });
				this.JSReadInfo.GetType().InvokeMember("gtGetCertInfo", BindingFlags.InvokeMethod, null, this.JSReadInfo, new object[] { 1 });
				object name = this.JSReadInfo.GetType().InvokeMember("CertInfo", BindingFlags.GetProperty, null, this.JSReadInfo, null);
				// LastIndexOf must be greater than 0, so a marker at the very first character does
				// not count and falls through to the next rule.
				if (name.ToString().LastIndexOf("OID.2.5.4.45=entCert2") > 0)
				{
					// Takes the text between the last "O=" and the last ", OU=". Example: in
					// "CN=x, O=Acme, OU=y, OID.2.5.4.45=entCert2" the start is just past "O=", and
					// the length runs up to ", OU=", giving "Acme".
					return name.ToString().Substring(name.ToString().LastIndexOf("O=") + 2, name.ToString().LastIndexOf(", OU=") - name.ToString().LastIndexOf("O=") - 2);
				}
				else if (name.ToString().LastIndexOf("OID.2.5.4.45=userCert2") > 0)
				{
					// Takes the text between the last "G=" and the last ", CN=", computed the same
					// way as the branch above.
					return name.ToString().Substring(name.ToString().LastIndexOf("G=") + 2, name.ToString().LastIndexOf(", CN=") - name.ToString().LastIndexOf("G=") - 2);
				}
				else
				{
					// Returns the third '@'-separated part; with fewer than three parts the index
					// throws, and the catch returns "".
					return name.ToString().Split('@')[2].ToString();
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("QHCA证书获取单位名称异常：" + ex.Message + Environment.NewLine + "QHCA错误堆栈为：" + ex.StackTrace);
				return "";
			}
		}

        /// <summary>
        /// Calls selector 5 without setting CertType, so it reads with the CertType left by the
        /// previous query.
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                this.JSReadInfo.GetType().InvokeMember("gtGetCertInfo", BindingFlags.InvokeMethod, null, this.JSReadInfo, new object[] { 5 });
                object certInfo = this.JSReadInfo.GetType().InvokeMember("CertInfo", BindingFlags.GetProperty, null, this.JSReadInfo, null);
                // Keeps the text before the first space. Example: "A B" gives "A". Without a space
                // IndexOf is -1, Substring throws, and the catch returns "".
                return certInfo.ToString().Substring(0, certInfo.ToString().IndexOf(" "));
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new string[] { "QHCA证书获取证书有效期异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace }));
                return "";
            }
        }

        /// <summary>
        /// Uses selector 1 without setting CertType and, unlike the other queries, checks the
        /// status: only 0 leads to reading CertInfo. An empty or null WhichDN, or one not found in
        /// the text, returns the whole CertInfo.
        /// </summary>
        public override string GetCertDN(string WhichDN)
        {
            string certInfo = "";
            string str1;
            try
            {
                if (Convert.ToInt32(this.JSReadInfo.GetType().InvokeMember("gtGetCertInfo", BindingFlags.InvokeMethod, null, this.JSReadInfo, new object[] { 1 })) == 0)
                {
                    certInfo = this.JSReadInfo.GetType().InvokeMember("CertInfo", BindingFlags.GetProperty, null, this.JSReadInfo, null).ToString();
                    if (!string.IsNullOrEmpty(WhichDN))
                    {
                        // Cuts everything up to and including the requested prefix. Example: with
                        // WhichDN "CN=" on "CN=abc, O=x", the text becomes "abc, O=x", the comma
                        // is at 3, and the result is "abc".
                        int position = certInfo.IndexOf(WhichDN);
                        if (position >= 0)
                        {
                            certInfo = certInfo.Substring(position + WhichDN.Length);
                            position = certInfo.IndexOf(",");
                            // The comma must be past index 1 for the cut. Example: WhichDN "C=" on
                            // "C=A, O=x" leaves "A, O=x" with the comma at 1, so the whole
                            // remainder is returned.
                            if (position > 1)
                            {
                                certInfo = certInfo.Substring(0, position);
                            }
                        }
                    }
                    return certInfo;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new string[] { "QHCA证书获取证书颁发者异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace }));
                str1 = "";
            }
            // Reached only from the catch; the try returns directly on every other path.
            return str1;
        }

        /// <summary>
        /// Same sequence as GetCertSN with selector 8 under CertType 1; the status of gtGetCertInfo
        /// is ignored.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                this.JSReadInfo.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.JSReadInfo, new object[] { 1 });
                this.JSReadInfo.GetType().InvokeMember("gtGetCertInfo", BindingFlags.InvokeMethod, null, this.JSReadInfo, new object[] { 8 });
                return this.JSReadInfo.GetType().InvokeMember("CertInfo", BindingFlags.GetProperty, null, this.JSReadInfo, null).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new string[] { "QHCA证书获取签名证书公钥异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace }));
                return "";
            }
        }

        /// <summary>
        /// Sets Debug_ to 0, signs strData with gtPKCS1 and a fixed second argument of 1, and
        /// returns B64Signature only when the status is 0; any other status gives "".
        /// </summary>
        public override string SignData(string strData, short nDigest)
        {
            string signature;
            try
            {
                this.JSsign.GetType().InvokeMember("Debug_", BindingFlags.SetProperty, null, this.JSsign, new object[] { 0 });
                if (Convert.ToInt32(this.JSsign.GetType().InvokeMember("gtPKCS1", BindingFlags.InvokeMethod, null, this.JSsign, new object[] { strData, 1 })) == 0)
                {
                    return this.JSsign.GetType().InvokeMember("B64Signature", BindingFlags.GetProperty, null, this.JSsign, null).ToString();
                }
                else
                {
                    return "";
                }
            }
            catch (Exception exception)
            {
                // The log text includes the original data that was being signed.
                this.ShowLog(string.Concat(new string[] { "QHCA签名异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace, "签名原文：", strData }));
                signature = "";
            }
            return signature;
        }

        /// <summary>
        /// Returns "1" when gtVerifySignatrue reports 0, and "0" for any other status or an
        /// exception. Unlike DataVerifyOnServer, it does not recreate a null verifier; the
        /// resulting exception ends in "0".
        /// </summary>
        public override string DataVerify(string strOrgData, string strCer, string StrDs, short nDigest, string strAddress, short intPort, short intSerVerify)
        {
            string verifyResult;
            try
            {
                if (Convert.ToInt32(this.JSverify.GetType().InvokeMember("gtVerifySignatrue", BindingFlags.InvokeMethod, null, this.JSverify, new object[] { strOrgData, strCer, StrDs, 1 })) == 0)
                {
                    return "1";
                }
                else
                {
                    return "0";
                }
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new string[] { "QHCA验签异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace, "验签原文：", strOrgData, "验签签名证书公钥：", strCer, "验签签名值：", StrDs }));
                verifyResult = "0";
            }
            return verifyResult;
        }

        /// <summary>
        /// Uses the opposite text convention to DataVerify: a call result whose text is "0" returns
        /// "0", and a null result, any other value, or an exception returns "1".
        /// </summary>
        public override string DataVerifyOnServer(string OrgDate, string Cer, string Ds)
        {
            string verifyResult;
            try
            {
                // Recreates the verifier from the same CLSID as CAInit, so this method also works
                // after CAClose or a failed init.
                if (this.JSverify == null)
                {
                    Type verifyType = Type.GetTypeFromCLSID(new Guid("DB61A0CF-C62F-454F-AA74-9235C8A08EDB"));
                    this.JSverify = Activator.CreateInstance(verifyType);
                }
                this.JSverify.GetType().InvokeMember("Debug_", BindingFlags.SetProperty, null, this.JSverify, new object[] { 0 });
                object callResult = this.JSverify.GetType().InvokeMember("gtVerifySignatrue", BindingFlags.InvokeMethod, null, this.JSverify, new object[] { OrgDate, Cer, Ds, 1 });
                // Compares the result's text rather than converting it to a number, so a null
                // result takes the "1" branch instead of throwing.
                if (callResult == null || !(callResult.ToString() == "0"))
                {
                    verifyResult = "1";
                }
                else
                {
                    verifyResult = "0";
                }
            }
            catch (Exception exception)
            {
                // Logs through WriteLog at error level, not ShowLog as the other methods do.
                this.WriteLog(CABase.LogLevel.Error, string.Concat(new string[] { "QHCA服务器验签失败：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace }));
                verifyResult = "1";
            }
            return verifyResult;
        }

        /// <summary>
        /// Sets SelCertAlways to 1 and CertType to 0 on the shared reader before selector 8. Both
        /// values stay set afterwards, so GetCertValidDate and GetCertDN, which set no CertType,
        /// then read under CertType 0. SelCertAlways is not set back anywhere in these methods.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                this.JSReadInfo.GetType().InvokeMember("SelCertAlways", BindingFlags.SetProperty, null, this.JSReadInfo, new object[] { 1 });
                this.JSReadInfo.GetType().InvokeMember("CertType", BindingFlags.SetProperty, null, this.JSReadInfo, new object[] { 0 });
                this.JSReadInfo.GetType().InvokeMember("gtGetCertInfo", BindingFlags.InvokeMethod, null, this.JSReadInfo, new object[] { 8 });
                return this.JSReadInfo.GetType().InvokeMember("CertInfo", BindingFlags.GetProperty, null, this.JSReadInfo, null).ToString();
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new string[] { "QHCA证书获取加密证书公钥异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace }));
                return "";
            }
        }

        /// <summary>
        /// Encrypts strData as a session key: if strCertPath names an existing file, it uses that
        /// certificate; otherwise it uses the object without setting a certificate. Both paths
        /// return the base64 result, or "" on a non-zero status or an exception.
        /// </summary>
        public override string GetEncryptSK(string strData, string strCertPath)
        {
            string encryptedKey;
            if (File.Exists(strCertPath))
            {
                this.ShowLog("\tQHCA使用软证书加密");
                // This call, and the file read below it, sit outside the try, so an exception from
                // them reaches the caller instead of being logged.
                this.JsEnDecrypt.GetType().InvokeMember("Debug_", BindingFlags.SetProperty, null, this.JsEnDecrypt, new object[] { 0 });
                // Strips the PEM header and footer and then all line breaks to give one base64
                // line. Example: "-----BEGIN CERTIFICATE-----\r\nMIIB\r\n-----END
                // CERTIFICATE-----" becomes "MIIB".
                string certText = File.ReadAllText(strCertPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
                certText = certText.Replace("\r", "");
                certText = certText.Replace("\n", "");
                try
                {
                    this.JsEnDecrypt.GetType().InvokeMember("Base64Certificate", BindingFlags.SetProperty, null, this.JsEnDecrypt, new object[] { certText });
                    // The input goes into B64SessionKey, and gtEncryptSessionKey replaces it with
                    // the encrypted value that is read back below.
                    this.JsEnDecrypt.GetType().InvokeMember("B64SessionKey", BindingFlags.SetProperty, null, this.JsEnDecrypt, new object[] { strData });
                    if (Convert.ToInt32(this.JsEnDecrypt.GetType().InvokeMember("gtEncryptSessionKey", BindingFlags.InvokeMethod, null, this.JsEnDecrypt, null)) == 0)
                    {
                        object sessionKey = this.JsEnDecrypt.GetType().InvokeMember("B64SessionKey", BindingFlags.GetProperty, null, this.JsEnDecrypt, null).ToString();
                        // Clears the certificate on the shared object after success, so later
                        // calls on it do not carry this file's certificate.
                        this.JsEnDecrypt.GetType().InvokeMember("Base64Certificate", BindingFlags.SetProperty, null, this.JsEnDecrypt, new object[] { "" });
                        return sessionKey.ToString();
                    }
                    else
                    {
                        return "";
                    }
                }
                catch (Exception exception)
                {
                    this.ShowLog(string.Concat(new string[] { "QHCA证书公钥加密异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace }));
                    encryptedKey = "";
                }
                return encryptedKey;
            }
            // No certificate file was found, so Base64Certificate is not set on this path.
            this.ShowLog("\tQHCA使用CA锁加密");
            try
            {
                this.JsEnDecrypt.GetType().InvokeMember("Debug_", BindingFlags.SetProperty, null, this.JsEnDecrypt, new object[] { 0 });
                this.JsEnDecrypt.GetType().InvokeMember("B64SessionKey", BindingFlags.SetProperty, null, this.JsEnDecrypt, new object[] { strData });
                if (Convert.ToInt64(this.JsEnDecrypt.GetType().InvokeMember("gtEncryptSessionKey", BindingFlags.InvokeMethod, null, this.JsEnDecrypt, null)) == 0L)
                {
                    // The second ToString is a no-op on a string.
                    encryptedKey = this.JsEnDecrypt.GetType().InvokeMember("B64SessionKey", BindingFlags.GetProperty, null, this.JsEnDecrypt, null).ToString().ToString();
                }
                else
                {
                    encryptedKey = "";
                }
            }
            catch (Exception exception1)
            {
                this.ShowLog(string.Concat(new string[] { "QHCA读Key加密异常：", exception1.Message, Environment.NewLine, "QHCA错误堆栈为：", exception1.StackTrace }));
                encryptedKey = "";
            }
            return encryptedKey;
        }

        /// <summary>
        /// Mirror of the lock branch of GetEncryptSK: the encrypted key goes in through
        /// B64SessionKey, gtDecryptSessionKey replaces it, and it is read back only on status 0.
        /// </summary>
        public override string GetDecryptSK(string strData)
        {
            string decryptedKey;
            try
            {
                this.JsEnDecrypt.GetType().InvokeMember("Debug_", BindingFlags.SetProperty, null, this.JsEnDecrypt, new object[] { 0 });
                this.JsEnDecrypt.GetType().InvokeMember("B64SessionKey", BindingFlags.SetProperty, null, this.JsEnDecrypt, new object[] { strData });
                if (Convert.ToInt64(this.JsEnDecrypt.GetType().InvokeMember("gtDecryptSessionKey", BindingFlags.InvokeMethod, null, this.JsEnDecrypt, null)) == 0L)
                {
                    decryptedKey = this.JsEnDecrypt.GetType().InvokeMember("B64SessionKey", BindingFlags.GetProperty, null, this.JsEnDecrypt, null).ToString();
                }
                else
                {
                    decryptedKey = "";
                }
            }
            catch (Exception exception)
            {
                this.ShowLog(string.Concat(new string[] { "QHCA数据解密异常：", exception.Message, Environment.NewLine, "QHCA错误堆栈为：", exception.StackTrace }));
                decryptedKey = "";
            }
            return decryptedKey;
        }

        /// <summary>
        /// Builds the client-side EpCaObj methods. Both variants make the same device calls; the
        /// non-custom variant also writes each result into a page field whose id is the [PID] token
        /// plus a suffix. Each $$ lookup uses an element id emitted by EpClientObj.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder script = new StringBuilder();
            if (this.UseCustomLayOut)
            {
                script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('ReadInfo').Debug_ = 0;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                // JavaScript substring takes an end index rather than a length, so this produces
                // the same text as the C# rules in GetCertUnitName.
                script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo; if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ return fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU='));} else if (fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0){ return fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); }else { return fname.split('@')[2]; }}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo; }catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{return $$('pExt').WebGetKeySn();}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();return $$('ReadInfo').CertInfo;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ return ReadSealInfo(-1);}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; return dt.substring(0,dt.indexOf(' '));}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // In the custom layout a failed signature returns '' without touching any page
                // field.
                script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ var b = $$('JSsign').gtPKCS1(OrgData, 1);if (b == 0) {return $$('JSsign').B64Signature;}else {return '';}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                // A non-zero status is thrown as an Error carrying the status, so the message
                // passed to ThrowEx includes it through ex.description.
                script.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                // Returns a fixed issuer text instead of reading it from the certificate.
                script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
				script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(13, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                // Collects seals from the pObj control when LoadSignature(true) is falsy. For each
                // index, or only xh unless it is -1, it appends "n-name@@@" plus the re-encoded
                // image and "|||", then drops the final "|||". Example: one seal named A gives
                // "1-A@@@<image>".
                script.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            else
            {
                // Same functions as the custom layout, but each result is also stored in its
                // [PID]-prefixed field before being returned.
                script.AppendLine("EpCaObj.prototype.InitClientCert = function () { try{ $$('ReadInfo').Debug_ = 0;return true; }catch(ex){ThrowEx('请使用IE浏览器，并确保驱动已正确安装!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertSN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(7);var rtn = $$('ReadInfo').CertInfo; $$('[PID]SN').value=rtn; return rtn;}catch(ex){ThrowEx('读取证书序列号信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.ClientSignCertCN = function () {try{ $$('ReadInfo').CertType = 1;$$('ReadInfo').gtGetCertInfo(1);var fname = $$('ReadInfo').CertInfo;  if(fname.lastIndexOf('OID.2.5.4.45=entCert2') > 0){ var rtn=fname.substring(fname.lastIndexOf('O=') + 2, fname.lastIndexOf(', OU=')); $$('[PID]CN').value=rtn;  return rtn;} else if(fname.lastIndexOf('OID.2.5.4.45=userCert2') > 0) {var rtn1=fname.substring(fname.lastIndexOf('G=') + 2, fname.lastIndexOf(', CN=')); $$('[PID]CN').value=rtn1;  return rtn1; } else {var rtn2=  fname.split('@')[2]; $$('[PID]CN').value=rtn2;  return rtn2; }}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.SignCert = function () {try{ $$('ReadInfo').CertType = 1; $$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]PublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.EncCert = function () {try{ $$('ReadInfo').SelCertAlways = 1;$$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertInfo(8);var rtn = $$('ReadInfo').CertInfo; $$('[PID]EPublicKey').value=rtn; return rtn;}catch(ex){ThrowEx('读取加密证书信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.DeviceNum = function () {try{var rtn = $$('pExt').WebGetKeySn();$$('[PID]DeviceNum').value=rtn; return rtn;}catch(ex){ThrowEx('读取设备唯一标识符信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertSubjectKeyID = function () {try{ $$('ReadInfo').CertType = 0;$$('ReadInfo').gtGetCertSubjectIdentifier();var rtn = $$('ReadInfo').CertInfo; $$('[PID]CK').value=rtn; return rtn;}catch(ex){ThrowEx('读取使用者密钥标识符信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.QianZhangInfo = function () {try{ var rtn = ReadSealInfo(-1);$$('[PID]QZ').value=rtn; return rtn;}catch(ex){ThrowEx('读取签章信息出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.CertYouXiaoQi = function () {try{ $$('ReadInfo').gtGetCertInfo(5);var dt = $$('ReadInfo').CertInfo; var rtn=dt.substring(0,dt.indexOf(' ')); $$('[PID]YXQ').value=rtn; return rtn;}catch(ex){ThrowEx('读取有效期信息出现异常，请检查锁是否插好!');}}");
                // Stores the original data in [PID]OrgData, and the signature, or '' on a non-zero
                // status, in [PID]DS.
                script.AppendLine("EpCaObj.prototype.SignData = function (OrgData) {try{ $$('[PID]OrgData').value=OrgData; var b = $$('JSsign').gtPKCS1(OrgData, 1); var rtn=''; if (b == 0) { rtn=$$('JSsign').B64Signature; $$('[PID]DS').value=rtn; return rtn; }else {$$('[PID]DS').value=rtn; return rtn;}}catch(ex){ThrowEx('数据签名出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.VerifyData = function (OrgData, SingCerInfo, SinInfo) {try{$$('JSverify').Debug_ = 0; return ($$('JSverify').gtVerifySignatrue(OrgData, SingCerInfo, SinInfo, 1) == 0);}catch(ex){ThrowEx('数据验签出现异常!');}}");
                script.AppendLine("EpCaObj.prototype.Encrypt = function (OrgData) {try{$$('JsEnDecrypt').Debug_ = 0; $$('JsEnDecrypt').B64SessionKey = OrgData;if ($$('JsEnDecrypt').gtEncryptSessionKey() == 0) {return $$('JsEnDecrypt').B64SessionKey;}else {ThrowEx('加密失败！');}}catch(ex){ThrowEx('加密出现异常，请检查锁是否插好!');}}");
                script.AppendLine("EpCaObj.prototype.Decrypt=function(JiaMiData){try{$$('JsEnDecrypt').Debug_=0;$$('JsEnDecrypt').B64SessionKey=JiaMiData;var rtn=$$('JsEnDecrypt').gtDecryptSessionKey();if(rtn==0){return $$('JsEnDecrypt').B64SessionKey}else{throw(new Error(-1,rtn));}}catch(ex){ThrowEx('解密过程出现异常，可能的原因：'+ex.description)}}");
                script.AppendLine("EpCaObj.prototype.Bfjg = function () { try{ return 'CN = JSCA_CA OU = JSCA O = 江苏省电子商务证书认证中心有限责任公司 C = CN';}catch(ex){ThrowEx('读取证书颁发者信息出现异常，请检查锁是否插好!');}}");
				script.AppendLine("EpCaObj.prototype.CheckPin = function (pwd) { try{ return $$('iWebOA').CheckUserPin(13, pwd, '');}catch(ex){ThrowEx('密码缓存异常，请检查锁是否插好!');}}");
                script.AppendLine("function ReadSealInfo(xh) { var iframe = $$('pObj'); if (!iframe.LoadSignature(true)) { var sn, si; var sign = ''; for (var i = 0; i < iframe.SignCount; i++) { if (xh != -1 && xh != i) { continue } var h = iframe.HeadInformations(i); sn = h.SignName; sign += (i + 1) + '-' + sn + '@@@'; si = h.ImgValue; si = si.substring(65, si.length); si = iframe.WebBase64Decode(h.SerialNumber, si); si = iframe.WebBase64Encode('ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/=', si); sign += si + '|||' } if (sign.length > 10) { return sign.substring(0, sign.length - 3) } } return '' }");
            }
            return script;
        }

        /// <summary>
        /// Emits zero-size object tags whose ids are the names EpClientJS looks up; the first four
        /// CLSIDs are the same ones CAInit instantiates.
        /// </summary>
        public override StringBuilder EpClientObj()
        {
            StringBuilder script = new StringBuilder();
            script.AppendLine("<object classid='clsid:13BAEB81-CE23-40EE-911A-04550079D820' height='0' width='0' id='JSsign' ></object>");
            script.AppendLine("<object classid='clsid:DB61A0CF-C62F-454F-AA74-9235C8A08EDB' height='0' width='0' id='JSverify' ></object>");
            script.AppendLine("<object classid='clsid:F11BC838-0D56-47F4-8984-99325F03B6BB' height='0' width='0' id='JsEnDecrypt' ></object>");
            script.AppendLine("<object classid='clsid:5CFC9864-E612-41D0-B564-F7872562F5D7' height='0' width='0' id='ReadInfo' ></object>");
            script.AppendLine("<object classid='clsid:E5C44C76-610A-4C1F-9083-6CE933E3DC1D' width='0' height='0' id='pObj' ></object>");
            script.AppendLine("<object classid='clsid:C044E18E-417C-441C-8156-91D9F5544E02' width='0' height='0' id='pExt'></object>");
            return script;
        }

        /// <summary>
        /// This driver has no separate script for this hook and returns an empty builder.
        /// </summary>
        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        /// <summary>
        /// Fixed certificate type code returned as text.
        /// </summary>
        public override string ZhengShuType()
        {
            return "2";
        }

		/// <summary>
		/// Returns 1 when the control's CheckUserPin reports 1, 0 for any other result, and 2 when
		/// creating or calling the control throws.
		/// </summary>
		public override int CheckUserPin(string strPwd)
		{
			try
			{
				AxIWEBOALib.AxDocEdit iWebOA = new AxIWEBOALib.AxDocEdit();
				// The control is placed in a Form between BeginInit and EndInit before
				// CheckUserPin is called, the same hosting steps GetDeviceNum uses.
				Form xxxx = new Form();
				((ISupportInitialize)(iWebOA)).BeginInit();
				xxxx.Controls.Add(iWebOA);
				((ISupportInitialize)(iWebOA)).EndInit();
				if (iWebOA.CheckUserPin(13, strPwd, "") == 1)
				{
					return 1;
				}
				else//密码错误
				{
					return 0;
				}
			}
			catch (Exception exception)
			{
				this.ShowLog("QHCA驱动密码校验失败：" + exception.Message + Environment.NewLine + "QHCA错误堆栈为：" + exception.StackTrace);
				return 2;
			}
		}
		/// <summary>
		/// Hosts the portal control in a new Form, turns off its internal messages, and returns
		/// WebGetKeySn. The control is disposed in finally on every path.
		/// </summary>
		public override string GetDeviceNum()
		{
			AxiSignaturePortal axiSignaturePortal = null;
			try
			{
				axiSignaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();
				((ISupportInitialize)(axiSignaturePortal)).BeginInit();

				Form xxxx = new Form();
				xxxx.Controls.Add(axiSignaturePortal);

				((ISupportInitialize)(axiSignaturePortal)).EndInit();
				axiSignaturePortal.WebShowInternalMsg(false);
				return axiSignaturePortal.WebGetKeySn();
			}
			catch (Exception exception)
			{
				this.ShowLog("QHCA驱动获取硬件介质号异常：" + exception.Message + Environment.NewLine + "QHCA错误堆栈为：" + exception.StackTrace);
				// Unlike the other methods, this one logs and then rethrows, so the caller sees
				// the failure.
				throw exception;
			}
			finally
			{
				if (axiSignaturePortal != null)
				{
					axiSignaturePortal.Dispose();
				}
			}
		}
        /// <summary>
        /// Fixed value reported to the base class.
        /// </summary>
        public override int GetCerType()
        {
            return 1;
        }
    }
}
