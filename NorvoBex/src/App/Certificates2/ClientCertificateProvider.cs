/*
 * Adapts a certificate collection from CertificateLib to the NorvoBex.CommonCA contract: it picks
 * an authentication certificate and an encryption certificate and uses them to sign, verify,
 * encrypt and decrypt strings. CAInit creates the shared collection and must run before the Select
 * methods, which reset that collection's filters and reload it on every call. Most getters select
 * a certificate lazily when none is held yet. Failures are logged and returned as empty strings,
 * "error", 0, 2 or false, except in GetDeviceNumWithLic, which rethrows. The class also emits page
 * markup and script wrappers that forward browser calls to an embedded object whose id is the
 * issuer keyword.
 */
using System;
using System.Collections.Generic;
using System.Text;
using CertificateLib;
using static NorvoBex.CABase;
using CaContracts;
using System.Windows.Forms;
using System.Security.Cryptography;
using TXCASignServer;
using System.Runtime.InteropServices;
using System.Data.Common;
using System.Management;
using System.Security.Cryptography.X509Certificates;
using System.IO;
using System.Diagnostics;

namespace App.Certificates2
{
    internal class ClientCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// 认证证书
        /// </summary>
        private CertificateXClass authCert = null;
        /// <summary>
        /// 加密证书
        /// </summary>
        private CertificateXClass encryptCert = null;
        //证书队列
        private CertificateCollectionXClass certCollection;

        /// <summary>
        /// Set once in the constructor. It is used as the issuer filter when loading certificates,
        /// and again as the HTML object id and script name in EpClientJS and EpClientObj, so those
        /// two outputs only match each other while this value is the same.
        /// </summary>
        private string issuerContains; //IssuerContains 要模糊查找的域

        public override int CAType()
        {
            return 324;
        }

        /// <summary>
        /// iCAServerType is not read. Both held certificates are cleared, so the next getter call
        /// has to select again.
        /// </summary>
        public override int CAInit(int iCAServerType)
        {
            authCert = null;
            encryptCert = null;
            try
            {
                // Without this collection, SelectAuthCert and SelectEncryptCert throw
                // NullReferenceException, which they catch and turn into false.
                certCollection = new CertificateCollectionXClass();
                return 1;
            }
            catch (Exception e)
            {
                ShowLog("CAInit方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return 0;
            }
        }

        private string[] progIds;

        /// <summary>
        /// Returns the field itself, not a copy, so a caller that edits the array changes what
        /// later calls return.
        /// </summary>
        public override string[] GetProgID()
        {
            return progIds;
        }

        /// <summary>
        /// After this, the Select methods fail until CAInit runs again. DataVerify,
        /// DataVerifyOnServer and GetEncryptSK recreate the collection on their own.
        /// </summary>
        public override void CAClose()
        {
            certCollection = null;
            authCert = null;
            encryptCert = null;
        }

        /// <summary>
        /// 选择认证证书
        /// </summary>
        public bool SelectAuthCert()
        {
            // Differs from SelectEncryptCert only in the key-usage filter value, 32 here and 16
            // there. On success the chosen certificate is written to authCert.
            try
            {
                certCollection.CryptoInterface = 3;
                certCollection.ProviderModuleName = "";
                certCollection.Quiet = 1;
                certCollection.CF_KeyUsage = 32;
                certCollection.CF_Issuer_Contains = issuerContains;
                // When Load returns 1, the first certificate in the collection is taken; for any
                // other result the user picks one in the collection's dialog. The method still
                // returns true whatever the dialog yields, so authCert can stay null after a true
                // result.
                if (certCollection.Load() == 1)
                {
                    authCert = (CertificateXClass)certCollection.GetAt(0);
                }
                else
                {
                    authCert = (CertificateXClass)certCollection.SelectCertificateDialog();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 选择加密证书
        /// </summary>
        public bool SelectEncryptCert()
        {
            try
            {
                // Sets the same filters as SelectAuthCert except the key-usage value, and writes
                // its result to encryptCert.
                certCollection.CryptoInterface = 3;
                certCollection.ProviderModuleName = "";
                certCollection.Quiet = 1;
                certCollection.CF_KeyUsage = 16;
                certCollection.CF_Issuer_Contains = issuerContains;
                if (certCollection.Load() == 1)
                {
                    encryptCert = (CertificateXClass)certCollection.GetAt(0);
                }
                else
                {
                    encryptCert = (CertificateXClass)certCollection.SelectCertificateDialog();
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 证书初始化
        /// </summary>
        public override int CertInit(int iCAServerType, string sCertifyID, string sSealName)
        {
            try
            {
                // The && short-circuits, so the encryption certificate is not selected when
                // selecting the authentication certificate returns false. sCertifyID and sSealName
                // are not read.
                if (SelectAuthCert() && SelectEncryptCert())
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception e)
            {
                ShowLog("CertInit方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return 0;
            }
        }

        public override string GetCertSN()
        {
            try
            {
                // Lazy selection: if no certificate is chosen, or selection fails, authCert is
                // still null, the property read below throws, and the catch returns "". Every
                // authentication getter below follows this pattern.
                if (authCert == null)
                {
                    this.SelectAuthCert();
                }
                return this.authCert.SerialNumber;
            }
            catch (Exception e)
            {
                ShowLog("GetCertSN方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }
        
        public override string GetCertUnitName()
        {
            try
            {
                if (authCert == null)
                {
                    this.SelectAuthCert();
                }
                return this.authCert.FriendlyName;
            }
            catch (Exception e)
            {
                // The only getter here that logs through WriteLog at error level instead of
                // ShowLog.
                WriteLog(LogLevel.Error, "GetCertUnitName方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertValidDate()
        {
            try
            {
                if (authCert == null)
                {
                    this.SelectAuthCert();
                }
                return this.authCert.NotAfterSystemTime;
            }
            catch (Exception e)
            {
                ShowLog("GetCertValidDate方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// strType is not read. The result is always the Issuer property of the authentication
        /// certificate.
        /// </summary>
        public override string GetCertDN(string strType)
        {
            try
            {
                if (authCert == null)
                {
                    this.SelectAuthCert();
                }
                return this.authCert.Issuer;
            }
            catch (Exception e)
            {
                ShowLog("GetCertValidDate方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        public override string GetCertConext()
        {
            //返回BASE64证书
            try
            {
                if (authCert == null)
                {
                    this.SelectAuthCert();
                }
                // Content is the value the existing comment above describes as the Base64
                // certificate. Unlike GetCertEncrypt, this reads from authCert.
                return this.authCert.Content;
            }
            catch (Exception e)
            {
                ShowLog("GetCertConext方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// bAddSrc is not read. The input string goes straight to PKCS1String on the authentication
        /// certificate.
        /// </summary>
        public override string SignData(string sInDataB64, short bAddSrc)
        {
            try
            {
                if (authCert == null)
                {
                    this.SelectAuthCert();
                }
                return authCert.PKCS1String(sInDataB64);
            }
            catch (Exception e)
            {
                // The log entry includes the full input data.
                ShowLog("SignData方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace + Environment.NewLine + "sData:" + sInDataB64);
                return "";
            }
        }

        /// <summary>
        /// Builds a certificate from the Base64 text the caller supplies rather than from a held
        /// one, so this works without any prior selection. bIsClient, strContainer, bIsRootCert and
        /// bNeedCheckTrust are not read.
        /// </summary>
        public override string DataVerify(string sData, string sX509CertB64, string sSig, short bIsClient, string strContainer, short bIsRootCert, short bNeedCheckTrust)
        {
            try
            {
                if (certCollection == null)
                {
                    certCollection = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCert = (CertificateXClass)certCollection.CreateCertificateBase64(sX509CertB64);
                // Only a result whose string form is exactly "true" gives "true". Any other
                // result, or an exception, gives "error".
                if ((verifyCert.PKCS1Verify(sSig, sData)).ToString() == "true")
                {
                    return "true";
                }
                else
                {
                    return "error";
                }
            }
            catch (Exception e)
            {
                ShowLog("DataVerify方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace + Environment.NewLine + "sData:" + sData + Environment.NewLine + "sX509CertB64:" + sX509CertB64 + Environment.NewLine + "sSig:" + sSig);
                return "error";
            }
        }

        /// <summary>
        /// Same steps as DataVerify, with only the three inputs that DataVerify actually reads.
        /// </summary>
        public override string DataVerifyOnServer(string sData, string sX509CertB64, string sSig)
        {
            try
            {
                if (certCollection == null)
                {
                    certCollection = new CertificateCollectionXClass();
                }
                CertificateXClass verifyCert = (CertificateXClass)certCollection.CreateCertificateBase64(sX509CertB64);
                if ((verifyCert.PKCS1Verify(sSig, sData)).ToString() == "true")
                {
                    return "true";
                }
                else
                {
                    return "error";
                }
            }
            catch (Exception e)
            {
                ShowLog("DataVerifyOnServer方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace + Environment.NewLine + "sData:" + sData + Environment.NewLine + "sX509CertB64:" + sX509CertB64 + Environment.NewLine + "sSig:" + sSig);
                return "error";
            }
        }

        /// <summary>
        /// Lazily selects the encryption certificate, then returns its Content; returns "" when
        /// selection leaves encryptCert null or anything throws.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (encryptCert == null)
                {
                    SelectEncryptCert();
                }
                return encryptCert.Content;
            }
            catch (Exception e)
            {
                ShowLog("GetCertEncrypt方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Two sources: if sPath names an existing file, the certificate is read from that file;
        /// otherwise a fresh selection from the device collection is used. Both paths return the
        /// PublicEncrypt result, or "" on error.
        /// </summary>
        public override string GetEncryptSK(string sSourceStr, string sPath)
        {
            if (File.Exists(sPath))
            {
                try
                {
                    ShowLog("检索文件证书EncryptSK");
                    // Turns PEM text into bare Base64. For example, "-----BEGIN
                    // CERTIFICATE-----\r\nMIIB\r\nQQ==\r\n-----END CERTIFICATE-----" becomes
                    // "MIIBQQ==" once the markers, carriage returns and line feeds are removed.
                    string pB = File.ReadAllText(sPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r", "");
                    pB = pB.Replace("\r", "");
                    pB = pB.Replace("\n", "");
                    if (certCollection == null)
                    {
                        certCollection = new CertificateCollectionXClass();
                    }
                    CertificateXClass fileCert = (CertificateXClass)certCollection.CreateCertificateBase64(pB);
                    return fileCert.PublicEncrypt(sSourceStr);
                }
                catch (Exception e)
                {
                    ShowLog("GetEncryptSK方法(文件):" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                    return "";
                }
            }
            else
            {
                try
                {
                    ShowLog("设备证书EncryptSK");
                    // This branch reselects on every call, even when encryptCert is already set,
                    // so the collection reloads each time.
                    SelectEncryptCert();
                    return encryptCert.PublicEncrypt(sSourceStr);
                }
                catch (Exception e)
                {
                    ShowLog("GetEncryptSK方法(设备):" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                    return "";
                }

            }
        }

        public override string GetDecryptSK(string sEncriptSK)
        {
            try
            {
                // Always reselects before decrypting, unlike GetCertEncrypt, which reuses a held
                // certificate.
                SelectEncryptCert();
                // The PrivateDecrypt result is read as Base64 and its bytes are decoded as UTF-8.
                // A result that is not valid Base64 throws, and the catch returns "".
                byte[] bytes = Convert.FromBase64String(encryptCert.PrivateDecrypt(sEncriptSK));
                if (bytes != null && bytes.Length > 0)
                {
                    return Encoding.UTF8.GetString(bytes);
                }
                else
                {
                    return "";
                }
            }
            catch (Exception e)
            {
                ShowLog("GetDecryptSK方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Emits script that wraps each method of the embedded object. Each wrapper returns "" when
        /// Init equals 0, except DataVerify and DataVerifyOnServer, which return "error", matching
        /// the server-side failure values.
        /// </summary>
        public override StringBuilder EpClientJS()
        {
            StringBuilder sbJS = new StringBuilder();
            sbJS.AppendLine("window.onload = function () {");
            // The issuer keyword is inserted both as a quoted element id here and as a bare script
            // name on the next line, so it must be usable as both.
            sbJS.AppendLine("    EpClient = document.getElementById(\"" + issuerContains + "\");");
            // Init is only set 3000 ms after load. Until then it is undefined, which does not
            // equal 0 in script, so the wrappers call through to EpClient.
            sbJS.AppendLine("    setTimeout(function () {");
            sbJS.AppendLine("        Init =  " + issuerContains + ".Init();");
            sbJS.AppendLine("    }, 3000);");

            sbJS.AppendLine("}");
            sbJS.AppendLine("    var EpClient;");
            sbJS.AppendLine("        var Init;");
            sbJS.AppendLine("    function ClientInit() {");
            sbJS.AppendLine("");
            sbJS.AppendLine("    }");
            sbJS.AppendLine("");
            sbJS.AppendLine("    function GetCertSN() {");
            sbJS.AppendLine("");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"\";");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("        else {");
            sbJS.AppendLine("            return EpClient.GetCertSN();");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("    }");
            sbJS.AppendLine("");
            sbJS.AppendLine("    function GetCertSN_HG() {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"\";");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("        else {");
            sbJS.AppendLine("            return EpClient.GetCertSN_HG();");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("    }");
            sbJS.AppendLine("");
            sbJS.AppendLine("    function GetCertUnitName() {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"\";");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("        else {");
            sbJS.AppendLine("            return EpClient.GetCertUnitName();");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("    }");
            sbJS.AppendLine("");

            sbJS.AppendLine("    function GetCertValidDate() {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"\";");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("        else {");
            sbJS.AppendLine("            return EpClient.GetCertValidDate();");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("    }");
            sbJS.AppendLine(" function GetCertDN() {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"\";");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("        else {");
            sbJS.AppendLine("            return EpClient.GetCertDN();");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("    }");
            sbJS.AppendLine(" function GetCertContext() {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"\";");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("        else {");
            sbJS.AppendLine("            return EpClient.GetCertContext();");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("    }");
            sbJS.AppendLine(" function SignData(sInDataB64, bAddSrc) {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"\";");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("        else {");
            sbJS.AppendLine("            return EpClient.SignData(sInDataB64, bAddSrc);");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("    }");
            sbJS.AppendLine(" function DataVerify(sData, sX509CertB64, sSig, bIsClient, strContainer, bIsRootCert, bNeedCheckTrust) {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"error\";");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("        else {");
            sbJS.AppendLine("            return EpClient.DataVerify(sData, sX509CertB64, sSig, bIsClient, strContainer, bIsRootCert, bNeedCheckTrust);");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("    }");
            sbJS.AppendLine(" function DataVerifyOnServer(sData, sX509CertB64, sSig) {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"error\";");
            sbJS.AppendLine("        } else {");
            sbJS.AppendLine("            return EpClient.DataVerifyOnServer(sData, sX509CertB64, sSig);");
            sbJS.AppendLine("        }");
            sbJS.AppendLine(" }");
            sbJS.AppendLine(" function GetCertEncrypt() {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"\";");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("        else {");
            sbJS.AppendLine("            return EpClient.GetCertEncrypt();");

            sbJS.AppendLine("        }");
            sbJS.AppendLine("    }");
            sbJS.AppendLine(" function GetEncryptSK(sSourceStr, sPath) {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"\";");
            sbJS.AppendLine("        }");
            sbJS.AppendLine("        else {");
            sbJS.AppendLine("            return EpClient.GetEncryptSK(sSourceStr, sPath);");

            sbJS.AppendLine("        }");
            sbJS.AppendLine("    }");
            sbJS.AppendLine(" function GetDecryptSK(sEncriptSK) {");
            sbJS.AppendLine("        if (Init == 0) {");
            sbJS.AppendLine("            return \"\";");
            sbJS.AppendLine("        } else {");
            sbJS.AppendLine("            return EpClient.GetDecryptSK(sEncriptSK);");
            sbJS.AppendLine("        }");
            sbJS.AppendLine(" }");
            return sbJS;
        }

        public override StringBuilder EpClientObj()
        {
            StringBuilder sbObj = new StringBuilder();
            // Hosts the object at zero size, with the issuer keyword as its id, so that EpClientJS
            // can find it with getElementById.
            sbObj.AppendLine("<object id=\"" + issuerContains + "\" classid=\"CLSID:F83F8ADF-3617-4349-8C10-2C11CF96285F\"  height=\"0px\" width=\"0px\"></object>");

            sbObj.AppendLine("<div style='display: none;' ><input type=\"text\" id=\"text1\" value=\"\" style=\"display:none\"/></div>");
            return sbObj;
        }

        public override StringBuilder EpClientJS4JS()
        {
            return new StringBuilder();
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "0";
        }

        /// <summary>
        /// 获取设备专用序列号
        /// </summary>
        /// <param name="strBoxLicense">licence原文</param>
		public override string GetDeviceNumWithLic(string strBoxLicense)
		{
            // strBoxLicense is not read. The serial comes only from the ReadSerial call on the
            // control.
            AxOCXTOCHENLib.AxOcxToChen myocxtochen = null;
			Form form = null;
			try
			{
				myocxtochen = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)(myocxtochen)).BeginInit();

				form = new Form();
				form.Controls.Add(myocxtochen);

				((System.ComponentModel.ISupportInitialize)(myocxtochen)).EndInit();

				// A null serial becomes "" before it is returned.
				string deviceNum = myocxtochen.ReadSerial(4);
				myocxtochen.Dispose();
				if (deviceNum == null)
				{
					deviceNum = "";
				}
				return deviceNum;
			}
			catch (Exception e)
			{
				ShowLog("GetDeviceNumWithLic方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
				// Unlike the other methods here, this logs and then rethrows instead of returning
				// a failure value. The finally block still closes the form and disposes the
				// control.
				throw e;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				if (myocxtochen != null)
				{
					myocxtochen.Dispose();
				}
			}
		}

        /// <summary>
        /// 校验USBKEY的密码是否正确
        /// </summary>
        /// <param name="pin">用户密码</param>
        /// <returns>0 失败 1 成功 2 控件有问题</returns>
        public override int CheckUserPin(string pin)
		{
			object myocxTOCHEN = null;

            try
			{
				// Late binding by CLSID and InvokeMember means no compile-time reference to the
				// control's type is needed. A wrong member name shows up only at run time, as the
				// 2 result.
				myocxTOCHEN = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("{4CF0822D-756B-4772-B1A4-CAD634E26964}")));
				string retVal = myocxTOCHEN.GetType().InvokeMember("CheckUserPin", System.Reflection.BindingFlags.InvokeMethod,
				null, myocxTOCHEN, new object[] { pin }).ToString();
				if (retVal.Equals("true"))
				{
					return 1;
				}
				else
				{
					return 0;
				}

			}
			catch (Exception e)
			{
				ShowLog("CheckUserPin方法:" + e.Message + Environment.NewLine + "StackTrace:" + e.StackTrace);
				return 2;
			}
			finally
			{
				myocxTOCHEN = null;
			}

		}
        public override int GetCerType()
        {
            return 1;
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Builds a new dictionary on each call, so callers can change it without affecting later
        /// calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            return new Dictionary<string, string>()
            {
                //不包含签章数据
                {"T_WriteCertType","0" },
                {"T_WriteCertData","" },
                {"T_T1_SignCert",T_Constants.SignCertValue }
            };
        }


        public ClientCertificateProvider()
        {
            // Both values come from T_Constants when the object is built. progIds holds two empty
            // strings, which GetProgID returns.
            issuerContains = T_Constants.IssuerKeyword;
            progIds = new string[] { "", "" };
        }
    }
}
