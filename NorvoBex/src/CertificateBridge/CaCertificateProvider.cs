/*
 * Adapts a certificate SDK to the CommonCA base contract. It finds the current user identifier by
 * splitting the SDK's user list on "&", exports that user's signing and exchange certificates, and
 * reads certificate attributes through a certificate collection created on first use. Signing and
 * key decryption first get a PIN, either from a registry value decrypted with a device-derived key
 * or from a dialog, before calling the SDK's crypto object. Results are kept in the public fields
 * and the private PIN cache so later calls reuse them. Most methods catch failures, log them and
 * return "", "False", 0 or 2 instead of throwing. It also builds the page script callbacks and can
 * post a JSON verification request to a server.
 */
using System;
using System.Collections.Generic;
using System.Text;

using NorvoBex;
using System.Security.Cryptography.X509Certificates;
using Microsoft.Win32;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Windows.Forms;
using static NorvoBex.CABase;
using CaProviders;
using SOFSDK;
using PinDialogs;

namespace CertificateBridge
{
    internal class CaCertificateProvider : NorvoBex.CommonCA
    {
        /// <summary>
        /// Taken as the second "&amp;"-separated field of the SDK user list. Most methods reload it
        /// only when it is null or empty, but LoadUserId, CheckUserPin and GetDeviceNum reread the
        /// list and overwrite it whenever the list splits into exactly two fields.
        /// </summary>
        public string UserId;

        /// <summary>
        /// Exported signing certificate text. TryExportUserCert and GetCertConext fill it;
        /// GetCertUnitName and GetCertSKID export it only while it is null or empty and otherwise
        /// reuse it.
        /// </summary>
        public string UserCertificate;

        /// <summary>
        /// Exported exchange certificate text. TryExportExchangeCert and GetCertEncrypt fill it;
        /// GetEncryptSK encrypts it when no licence file is given.
        /// </summary>
        public string ExchangeCertificate;

        public string SignedData;

        public string EncryptedData;

        /// <summary>
        /// Shared by all certificate getters and created by whichever of them runs first.
        /// </summary>
        private SOFSDK.ICertificateCollectionX certificateCollection;

        private string[] progIds;

        /// <summary>
        /// Empty means no PIN yet, so SignData and GetDecryptSK call GetPin. CheckUserPin clears it
        /// after a failed login, which makes the next call ask again.
        /// </summary>
        private string cachedPin;

        /// <summary>
        /// GetPin looks for a saved registry PIN only when a file exists at this path.
        /// </summary>
        private string pinFilePath;

        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that holds saved PINs, one value per device number.
        /// </summary>
        private static string pinRegistryPath;

        public CaCertificateProvider()
        {
            this.progIds = new string[] { "", "" };
            this.cachedPin = "";
            this.pinFilePath = Application.StartupPath + "";
        }

        static CaCertificateProvider()
        {
            pinRegistryPath = "";
        }

        public override int CAType()
        {
            return 372;
        }

        /// <summary>
        /// Does no setup for any certId and reports success as 1.
        /// </summary>
        public override int CAInit(int certId)
        {
            try
            {
                return 1;
            }
            catch (System.Exception exception)
            {
                this.ShowLog("Ӫ㷨ʧܣ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Returns the array built in the constructor itself, not a copy, so a caller that changes
        /// an element changes it for every later call.
        /// </summary>
        public override string[] GetProgID()
        {
            return this.progIds;
        }

        public override void CAClose()
        {
        }

        /// <summary>
        /// Reads the CAName application setting; a missing or empty setting falls back to the value
        /// assigned below.
        /// </summary>
        public override string GetIssuer()
        {
            string appSetting = System.Configuration.ConfigurationManager.AppSettings["CAName"];
            if (System.String.IsNullOrEmpty(appSetting))
            {
                appSetting = "";
            }
            return appSetting;
        }

        /// <summary>
        /// Makes sure UserId and the collection exist, then exports the signing certificate. It
        /// returns true whenever the SDK call does not throw, even if the exported text is empty.
        /// An exception returns false and leaves UserCertificate as it was.
        /// </summary>
        public bool TryExportUserCert()
        {
            try
            {
                if (this.UserId == "" || this.UserId == null)
                {
                    this.LoadUserId();
                }
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new ICertificateCollectionX();
                }
                this.UserCertificate = this.certificateCollection.SOF_ExportUserCert(this.UserId);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Same steps as TryExportUserCert, but it exports the exchange certificate into
        /// ExchangeCertificate.
        /// </summary>
        public bool TryExportExchangeCert()
        {
            try
            {
                if (this.UserId == "" || this.UserId == null)
                {
                    this.LoadUserId();
                }
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new ICertificateCollectionX();
                }
                this.ExchangeCertificate = this.certificateCollection.SOF_ExportExChangeUserCert(this.UserId);
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Splits the SDK user list on "&amp;" and drops empty pieces. Only an exact two-piece
        /// result is used: "A&amp;B" gives UserId "B", while "A&amp;B&amp;C" or "A" leave UserId
        /// unchanged. Returns 1 when UserId is non-null afterwards, and 0 when it is null or the
        /// SDK throws.
        /// </summary>
        public int LoadUserId()
        {
            try
            {
                int loadResult = 1;
                SOFSDK.User user = new SOFSDK.User();
                string userList = user.SOF_GetUserList();
                string[] separator = new string[]
                {
                    "&"
                };
                string[] userFields = userList.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
                if (userFields.Length == 2)
                {
                    this.UserId = userFields[1];
                }
                // This tests the field, not whether this call found a match, so an identifier
                // loaded by an earlier call still counts as success.
                if (this.UserId == null)
                {
                    loadResult = 0;
                }
                return loadResult;
            }
            catch (System.Exception exception)
            {
                this.ShowLog("տȺȡ֤ȣ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// Ignores certId, the PIN and the user name; the result comes only from loading the user
        /// identifier.
        /// </summary>
        public override int CertInit(int certId, string strPin, string m_UserName)
        {
            try
            {
                return this.LoadUserId();
            }
            catch (System.Exception exception)
            {
                this.ShowLog("ʼ֤ʧܣ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return 0;
            }
        }

        /// <summary>
        /// The serial number comes from the collection's own signing-certificate info, not from
        /// UserCertificate or UserId.
        /// </summary>
        public override string GetCertSN()
        {
            try
            {
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new ICertificateCollectionX();
                }
                return this.certificateCollection.GetSignCertInfo().SerialNumber;
            }
            catch (System.Exception exception)
            {
                this.ShowLog("տȡ֤кŴ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Parses the cached or newly exported UserCertificate and returns its subject common name.
        /// Failures go to WriteLog at error level instead of ShowLog.
        /// </summary>
        public override string GetCertUnitName()
        {
            try
            {
                if (this.UserCertificate == "" || this.UserCertificate == null)
                {
                    this.TryExportUserCert();
                }
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new ICertificateCollectionX();
                }
                return this.certificateCollection.SOF_GetCertInfo(this.UserCertificate).SubjectCN;
            }
            catch (System.Exception exception)
            {
                this.WriteLog(LogLevel.Error, "տȡ֤кŴ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Returns the NotAfter time of the collection's signing certificate. Any exception is
        /// logged and gives "".
        /// </summary>
        public override string GetCertValidDate()
        {
            try
            {
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new ICertificateCollectionX();
                }
                return this.certificateCollection.GetSignCertInfo().NotAfterSystemTime;
            }
            catch (System.Exception exception)
            {
                this.ShowLog("տȡ֤Чڴ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// The certid argument is ignored; the result is the issuer of the collection's signing
        /// certificate.
        /// </summary>
        public override string GetCertDN(string certid)
        {
            try
            {
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new ICertificateCollectionX();
                }
                return this.certificateCollection.GetSignCertInfo().Issuer;
            }
            catch (System.Exception exception)
            {
                this.ShowLog("տȡ֤Чڴ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Always exports again and overwrites UserCertificate, unlike GetCertUnitName, which
        /// reuses a cached value.
        /// </summary>
        public override string GetCertConext()
        {
            try
            {
                if (this.UserId == "" || this.UserId == null)
                {
                    this.LoadUserId();
                }
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new ICertificateCollectionX();
                }
                this.UserCertificate = this.certificateCollection.SOF_ExportUserCert(this.UserId);
                return this.UserCertificate;
            }
            catch (System.Exception exception)
            {
                this.ShowLog("ȡ֤Ĵ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Runs four steps in order: get a PIN, reject "" or "-1", confirm the PIN by logging in
        /// through CheckUserPin, then sign strIn for UserId. Any failed step returns "". isUTF8 is
        /// not used. A failed login clears the cached PIN, so the next call prompts again.
        /// </summary>
        public override string SignData(string strIn, short isUTF8)
        {
            try
            {
                if (this.cachedPin == "")
                {
                    // The return value is not used; GetPin works by filling cachedPin, which the
                    // next check reads.
                    this.GetPin();
                }
                if (this.cachedPin == "" || this.cachedPin == "-1")
                {
                    return "";
                }
                if (this.CheckUserPin(this.cachedPin) != 1)
                {
                    return "";
                }
                if (this.UserId == "" || this.UserId == null)
                {
                    this.LoadUserId();
                }
                SOFSDK.Crypto crypto = new SOFSDK.Crypto(); ;
                // The signature is also kept in SignedData so it can be read again later.
                this.SignedData = crypto.SOF_SignData(this.UserId, strIn);
                return this.SignedData;
            }
            catch (System.Exception exception)
            {
                this.ShowLog("Ϣǩʧܣ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace + System.Environment.NewLine + "ǩ֤" + strIn);
                return "";
            }
        }

        /// <summary>
        /// Verifies using only strInData, strCert and strSignature; the Base64, canonicalisation,
        /// encoding and PKCS1 arguments are not used. The result is the text "True" or "False", and
        /// an exception also gives "False".
        /// </summary>
        public override string DataVerify(string strCert, string strInData, string strSignature, short IsBase64, string str_C14Nalgorithm, short lEncodingMethod, short IsPKCS1)
        {
            try
            {
                SOFSDK.Crypto crypto = new SOFSDK.Crypto();
                if (crypto.SOF_VerifySignedData(strInData, strCert, strSignature))
                    return "True";
                else
                    return "False";
            }
            catch (System.Exception exception)
            {
                this.ShowLog("ݹСǩ֤ܣ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace + System.Environment.NewLine + "ǩ֤" + strCert +
                    System.Environment.NewLine + "ǩ" + strInData + System.Environment.NewLine + "ݣ" + strSignature);
                return "False";
            }
        }

        /// <summary>
        /// Sends body as a UTF-8 JSON POST and returns the whole response body as text.
        /// </summary>
        public static string PostRequest(string url, string body)
        {
            System.Net.HttpWebRequest request = (System.Net.HttpWebRequest)System.Net.WebRequest.Create(url);
            request.Method = "POST";
            request.ContentType = "application/json";
            string content = body;
            byte[] data = System.Text.Encoding.UTF8.GetBytes(content);
            request.ContentLength = data.Length;
            System.IO.Stream requestStream;
            try
            {
                requestStream = request.GetRequestStream();
            }
            catch (System.Exception)
            {
                requestStream = null;
            }
            requestStream.Write(data, 0, data.Length);
            requestStream.Close();
            System.Net.HttpWebResponse response;
            try
            {
                response = (System.Net.HttpWebResponse)request.GetResponse();
            }
            catch (System.Net.WebException webException)
            {
                // A non-success HTTP status raises WebException; taking its Response lets the
                // server's error body be read the same way as a normal reply.
                response = webException.Response as System.Net.HttpWebResponse;
            }
            System.IO.StreamReader reader = new System.IO.StreamReader(response.GetResponseStream());
            string responseText = reader.ReadToEnd();
            reader.Close();
            return responseText;
        }

        /// <summary>
        /// Uses Encoding.Default, the process default code page, so the bytes for non-ASCII text
        /// depend on the machine, unlike the UTF-8 used by PostRequest.
        /// </summary>
        public string EncodeBase64(string text)
        {
            return System.Convert.ToBase64String(System.Text.Encoding.Default.GetBytes(text));
        }

        /// <summary>
        /// Builds a JSON request: the method name DataVerify, the signature, the Base64 of
        /// strDataSource as data, and objXMLCert as skKey. It posts this to the configured URL and
        /// maps the numeric "result" field to a verdict.
        /// </summary>
        public override string DataVerifyOnServer(string strDataSource, string strSignature, string objXMLCert)
        {
            try
            {
                System.String serverurlTxt = System.Configuration.ConfigurationManager.AppSettings["serverurlTxt"];
                if (System.String.IsNullOrEmpty(serverurlTxt))
                {
                    // Used only when the serverurlTxt setting is missing or empty.
                    serverurlTxt = "http://127.0.0.1:8090/httpws/HttpWSService?wsdl";
                }

                int result = 0;
                string cert = EncodeBase64(strDataSource);
                string sendMSg = new Newtonsoft.Json.Linq.JObject
                    {
                         {"method", "DataVerify"},
                         {"ver", 1},
                         {"sign", strSignature},
                         {"data", cert},
                         {"ext", "jsrequest"},
                         {"skKey", objXMLCert},
                         {"action",0}
                    }.ToString();
                string respMsg = PostRequest(serverurlTxt, sendMSg);

                Newtonsoft.Json.Linq.JObject json = Newtonsoft.Json.Linq.JObject.Parse(respMsg);
                if (json != null)
                {
                    // If the reply has no "result" key, GetValue returns null and ToString throws,
                    // so the catch below returns "False".
                    result = Convert.ToInt32(json.GetValue("result").ToString());
                    string msg = json.GetValue("msg").ToString();
                    string err = json.GetValue("err").ToString();
                }

                // A result of 1 gives "False"; any other number, including the starting 0, gives
                // "True".
                if (result == 1)
                {
                    return "False";
                }
                return "True";
            }
            catch (System.Exception ex)
            {
                this.ShowLog("ݹСǩ֤ܣ" + ex.Message + System.Environment.NewLine + "ջϢ" + ex.StackTrace + System.Environment.NewLine + "ǩ֤" + strDataSource +
                    System.Environment.NewLine + "ǩ" + strSignature + System.Environment.NewLine + "ݣ" + objXMLCert);
                return "False";
            }
        }

        /// <summary>
        /// Always exports the exchange certificate again, overwriting ExchangeCertificate, and
        /// returns it.
        /// </summary>
        public override string GetCertEncrypt()
        {
            try
            {
                if (this.UserId == "" || this.UserId == null)
                {
                    this.LoadUserId();
                }
                if (this.certificateCollection == null)
                {
                    this.certificateCollection = new ICertificateCollectionX();
                }
                this.ExchangeCertificate = this.certificateCollection.SOF_ExportExChangeUserCert(this.UserId);
                return this.ExchangeCertificate;
            }
            catch (System.Exception exception)
            {
                this.ShowLog("ȡ֤빹ܣ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Has two paths. If SkFileURL names an existing file, its body is encrypted with pinCode.
        /// Otherwise the exchange certificate text, exported if not yet cached, is encrypted
        /// instead. Both paths store the result in EncryptedData and return "" on an exception.
        /// </summary>
        public override string GetEncryptSK(string pinCode, string SkFileURL)
        {
            string result;
            if (System.IO.File.Exists(SkFileURL))
            {
                this.ShowLog("bsofע");
                string skFileText = System.IO.File.ReadAllText(SkFileURL);
                // Removes the licence marker lines and then all line breaks, leaving the body as
                // one string.
                skFileText = skFileText.Replace("-----BEGIN LICENSE-----", System.String.Empty).Replace("-----END LICENSE-----", System.String.Empty);
                // CRLF is removed before a lone LF. Doing it the other way would turn "\r\n" into
                // "\r" and leave stray carriage returns. A lone "\r" is not removed.
                skFileText = skFileText.Replace("\r\n", "");
                skFileText = skFileText.Replace("\n", "");
                try
                {
                    SOFSDK.Crypto rC2Crypto = new SOFSDK.Crypto();
                    rC2Crypto.SOF_SetEncryptMethod(1025);
                    this.EncryptedData = rC2Crypto.SOF_EncryptData(skFileText, pinCode);

                    result = this.EncryptedData;
                }
                catch (System.Exception ex)
                {
                    this.WriteLog(LogLevel.Error, "빩ܷܣ" + ex.Message + System.Environment.NewLine + "ջϢ" + ex.StackTrace);
                    result = "";
                }
                return result;
            }
            try
            {
                if (this.ExchangeCertificate == "" || this.ExchangeCertificate == null)
                {
                    this.TryExportExchangeCert();
                }
                SOFSDK.Crypto rC2Crypto = new SOFSDK.Crypto();
                rC2Crypto.SOF_SetEncryptMethod(1025);
                this.EncryptedData = rC2Crypto.SOF_EncryptData(this.ExchangeCertificate, pinCode);

                result = this.EncryptedData;
            }
            catch (System.Exception exception)
            {
                this.ShowLog("빩ܷܣ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                result = "";
            }
            return result;
        }
		
		/// <summary>
		/// Reads the value named by the device number and decrypts it with a key built from that
		/// number: pad right with '0' to at least 8 characters, then take the first 8. For example,
		/// "12345" gives "12345000" and "ABCDEFGHIJ" gives "ABCDEFGH". An empty value or any
		/// exception returns "".
		/// </summary>
		private static string ReadSavedPin(string deviceNum)
		{
			string result;
			try
			{
				string encryptedPin = ReadRegistryValue(Registry.CurrentUser, CaCertificateProvider.pinRegistryPath, deviceNum);
				if (encryptedPin != "")
				{
					result = ComFunction.Decrypt3DES(encryptedPin, deviceNum.PadRight(8, '0').Substring(0, 8));
				}
				else
				{
					result = "";
				}
			}
            catch (Exception)
			{
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Opens the subkey with write access requested although it only reads. A missing subkey
		/// returns "". A missing value makes GetValue return null, and the ToString exception that
		/// follows is swallowed, so that also returns "".
		/// </summary>
		private static string ReadRegistryValue(RegistryKey c, string subKeyName, string getKeyName)
		{
			string result = "";
			RegistryKey registryKey = c.OpenSubKey(subKeyName, true);
			if (registryKey != null)
			{
				try
				{
					result = registryKey.GetValue(getKeyName).ToString();
				}
				catch (Exception)
				{
				}
			}
			return result;
		}
		/// <summary>
		/// Returns the cached PIN if there is one. Otherwise it tries the saved registry PIN, which
		/// needs the PIN file to exist, a non-empty device number and a non-empty decrypted value.
		/// Failing that, it shows PinEntryDialog modally and caches whatever the dialog returns.
		/// Callers treat "" and "-1" as no PIN.
		/// </summary>
		private string GetPin()
		{
			string result;
			try
			{
				if (this.cachedPin == "")
				{
					if (System.IO.File.Exists(this.pinFilePath))
					{
						// GetDeviceNum also rereads the user list and may overwrite UserId as a
						// side effect.
						string deviceNum = this.GetDeviceNum();
						if (!System.String.IsNullOrEmpty(deviceNum))
						{
							string input = "";
							input = CaCertificateProvider.ReadSavedPin(deviceNum);
							if (!System.String.IsNullOrEmpty(input))
							{
								this.cachedPin = input;
								result = this.cachedPin;
								return result;
							}
						}
					}
					PinEntryDialog rabForm = new PinEntryDialog();
					rabForm.ShowDialog();
					this.cachedPin = rabForm.GetEnteredPin();
				}
				result = this.cachedPin;
			}
			catch (System.Exception)
			{
				result = "";
			}
			return result;
		}

        /// <summary>
        /// Uses the same PIN steps as SignData but skips the CheckUserPin login. It passes UserId,
        /// the cached PIN and encryptedData to SOF_DecryptData; a missing PIN or an exception gives
        /// "".
        /// </summary>
        public override string GetDecryptSK(string encryptedData)
        {
            string result;
            try
            {
                if (this.cachedPin == "")
                {
                    this.GetPin();
                }
                if (this.cachedPin == "" || this.cachedPin == "-1")
                {
                    result = "";
                }
                else
                {
                    if (this.UserId == "" || this.UserId == null)
                    {
                        this.LoadUserId();
                    }
                    SOFSDK.Crypto rC2Crypto = new SOFSDK.Crypto();
                    rC2Crypto.SOF_SetEncryptMethod(1025);
                    result = rC2Crypto.SOF_DecryptData(this.UserId, this.cachedPin, encryptedData);
                }
            }
            catch (System.Exception exception)
            {
                this.ShowLog("Ϣⲿܣ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                result = "";
            }
            return result;
        }

        /// <summary>
        /// Emits a script block of page callbacks. Most return ep.ep_value unchanged, and both
        /// verify callbacks always return 'True' on the client. The seal, signing and encryption
        /// callbacks write into the elements s_sealUUID, s_signature and s_auth and set the globals
        /// isSign, isSignatrue and isCert, so the page must provide these.
        /// </summary>
        public override System.Text.StringBuilder EpClientJS()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            script.AppendLine("<script>");
            script.AppendLine("function GetPin_CallBack(strPin,status){");
            script.AppendLine("return strPin;");
            script.AppendLine("};");
            script.AppendLine("function SetWaterMark_CallBack(rtnValue,status){");
            script.AppendLine("if(rtnValue == false){alert('ˮʧ');return;}");
            script.AppendLine("if(rtnValue){ var ele = document.getElementById('s_sealUUID'); ele.value = rtnValue; isSign = true;}");
            script.AppendLine("else{isSign = false;}");
            script.AppendLine("};");

            script.AppendLine("function EnableOrDisableWaterMark_CallBack(rtnValue,status){");
            script.AppendLine("return rtnValue;");
            script.AppendLine("};");

            script.AppendLine("function DataVerifyOnServer_CallBack(strData, funData, funPin, strCallBack, strSignature, objXMLCert) {");
            script.AppendLine("return 'True';");
            script.AppendLine("};");

            script.AppendLine("function DataVerify_CallBack(strCert, strInData, strSignature, Isbase64, strC14Nalgorithm, lEncodingMethod, IsPKCS1) {");
            script.AppendLine("return 'True';");
            script.AppendLine("};");
            

            script.AppendLine("function Crypt_CallBack(ep) {");
            script.AppendLine("var rtnValue = ep.ep_value;");
            // An empty or false value shows an alert and returns 'False'; anything else is stored
            // in s_signature and returns 'True'.
            script.AppendLine("if (rtnValue == '' || rtnValue ==false ){alert('ǩʧܣ');return 'False';}");
            script.AppendLine("else {var ele = document.getElementById('s_signature'); ele.value = rtnValue; isSignatrue = true; return 'True';}");
            script.AppendLine("};");

            script.AppendLine("function GetEncryptSK_CallBack(ep) {");
            script.AppendLine("var rtnValue = ep.ep_value;");
            // On failure the alert message includes the current value of the page's 'pin' element.
            script.AppendLine("if (rtnValue == '' ||rtnValue == false){alert('ܴ룺'+document.getElementById('pin').value);return 'False';}");
            script.AppendLine("var ele = document.getElementById('s_auth'); ele.value = rtnValue; isCert = true; return 'True';");
            script.AppendLine("};");




            script.AppendLine("function GetDecryptSK_CallBack(ep) {");
            script.AppendLine("var rtnValue = ep.ep_value;");
            script.AppendLine("return rtnValue;");
            script.AppendLine("};");


            script.AppendLine("function GetCertConext_CallBack(ep) {");
            script.AppendLine("var rtnValue = ep.ep_value;");

            script.AppendLine("return rtnValue;");
            script.AppendLine("};");

            script.AppendLine("function GetCertEncrypt_CallBack(ep) {");
            script.AppendLine("var rtnValue = ep.ep_value;");
            script.AppendLine("return rtnValue;");
            script.AppendLine("};");

            script.AppendLine("function TimeStamp_CallBack(ep){");
            script.AppendLine("return ep.ep_value;");
            script.AppendLine("};");
            script.AppendLine("</script>");
            return script;
        }

        public override System.Text.StringBuilder EpClientObj()
        {
            // No object markup is produced for this provider; callers get an empty builder.
            System.Text.StringBuilder html = new System.Text.StringBuilder();

           

            return html;
        }

        public override System.Text.StringBuilder EpClientJS4JS()
        {
            System.Text.StringBuilder script = new System.Text.StringBuilder();
            // Needs HttpContext.Current, so it works only during a web request. TrimEnd prevents a
            // double slash: ApplicationPath "/" gives "/jsp/assist.jsp", and "/app/" gives
            // "/app/jsp/assist.jsp".
            String cAssist = System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
            cAssist = cAssist + "/jsp/assist.jsp";
            script.AppendLine("<script src='" + cAssist + "'></script>");
            return script;
        }

        public override string EpClientAxdName()
        {
            return "";
        }

        public override string ZhengShuType()
        {
            return "usercert";
        }

        /// <summary>
        /// Rereads UserId from the user list first. Returns 2 and clears the PIN when there is no
        /// user, and 1 when SOF_Login accepts strPin. On a rejected login it asks a web service
        /// client for the PIN retry count, shows it in a message box, clears the PIN and returns 2.
        /// </summary>
        public override int CheckUserPin(string strPin)
        {
            try
            {
                SOFSDK.User user = new SOFSDK.User();

                string userList = user.SOF_GetUserList();
                string[] separator = new string[]
                {
                    "&"
                };
                string[] userFields = userList.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
                if (userFields.Length == 2)
                {
                    this.UserId = userFields[1];
                }
                int result;
                if (this.UserId == null)
                {
                    this.cachedPin = "";
                    result = 2;
                    return result;
                }
                if (user.SOF_Login(this.UserId, strPin))
                {
                    result = 1;
                    return result;
                }

                // The client type is loaded by assembly name at run time. If loading or invoking
                // fails, the catch returns 2 without a message box and without clearing cachedPin.
                Type T = System.Reflection.Assembly.Load("HebcaSvsClient").GetType("HebcaSvsClient.WebServiceClient");
                object serviceClient = System.Activator.CreateInstance(T);
                object invokeobj = T.GetMethod("getPinRetryCount").Invoke(serviceClient, new object[] { this.UserId });
                if (invokeobj is int)
                {
                    int retrycou = (int)invokeobj;
                    // A count of -1 gets its own fixed message; any other value, including a
                    // non-int result, is appended to the message text.
                    if (retrycou == -1)
                    {
                        MessageBox.Show("PINͣܿԱϵͳάȡ״̬");
                    }
                    else
                    {
                        MessageBox.Show("PIN" + invokeobj);
                    }
                }
                else
                {
                    MessageBox.Show("PIN" + invokeobj);
                }
                this.cachedPin = "";
                result = 2;
                return result;
            }
            catch (System.Exception exception)
            {
                this.WriteLog(LogLevel.Error, "տȡ豸żƴ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return 2;
            }
        }

        /// <summary>
        /// Rereads UserId like LoadUserId, then asks the device for info item 520 for that user.
        /// Returns "" when there is no user or the SDK throws.
        /// </summary>
        public override string GetDeviceNum()
        {
            try
            {
                SOFSDK.User user = new SOFSDK.User();
                string userList = user.SOF_GetUserList();

                string[] separator = new string[]
                {
                    "&"
                };
                string[] userFields = userList.Split(separator, System.StringSplitOptions.RemoveEmptyEntries);
                if (userFields.Length == 2)
                {
                    this.UserId = userFields[1];
                }
                if (this.UserId == null)
                {
                    return "";
                }
                return new SOFSDK.Device().SOF_GetDeviceInfo(this.UserId, 520);
            }
            catch (System.Exception exception)
            {
                this.WriteLog(LogLevel.Error, "տȡ豸żƴ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Queries the same device info item as GetDeviceNum but reloads UserId only when it is
        /// missing; pinCode is not used.
        /// </summary>
        public override string GetDeviceNumWithLic(string pinCode)
        {
            try
            {
                if (this.UserId == "" || this.UserId == null)
                {
                    this.LoadUserId();
                }
                return new SOFSDK.Device().SOF_GetDeviceInfo(this.UserId, 520);
            }
            catch (System.Exception exception)
            {
                this.WriteLog(LogLevel.Error, "տȡ豸żƴ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return "";
            }
        }

        /// <summary>
        /// Same device query as GetDeviceNumWithLic with a different info item code.
        /// </summary>
        public override string GetDevCompany()
        {
            try
            {
                if (this.UserId == "" || this.UserId == null)
                {
                    this.LoadUserId();
                }
                return new SOFSDK.Device().SOF_GetDeviceInfo(this.UserId, 516);
            }
            catch (System.Exception exception)
            {
                this.WriteLog(LogLevel.Error, "տȡ豸ƣ" + exception.Message + System.Environment.NewLine + "ջϢ" + exception.StackTrace);
                return "";
            }
        }

        public override int GetCerType()
        {
            return 1;
        }

        /// <summary>
        /// Performs no check and always reports "True".
        /// </summary>
        public override string CheckCert()
        {
            try
            {
                return "True";
            }
            catch (System.Exception)
            {
                return "False";
            }
        }

        public override bool NeedRootCheck()
        {
            return false;
        }

        /// <summary>
        /// Builds a new dictionary on each call, so a caller's changes do not carry over to later
        /// calls.
        /// </summary>
        public override Dictionary<string, string> T_SignInfo()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>(){
                {"SignArith","SM2-3"},
                {"HashAlgOID","1.2.156.10197.1.401"},
                {"SignAlgOID","0.0.0.0"}
            };
            return dict;
        }

        /// <summary>
        /// Unlike the other getters it has no try/catch, so SDK exceptions, such as those from
        /// parsing an empty certificate after a failed export, reach the caller.
        /// </summary>
        public override string GetCertSKID()
        {
            if (this.UserCertificate == "" || this.UserCertificate == null)
            {
                this.TryExportUserCert();
            }
            if (this.certificateCollection == null)
            {
                this.certificateCollection = new ICertificateCollectionX();
            }
            return this.certificateCollection.SOF_GetCertInfo(this.UserCertificate).SubjectKeyIDEntifier;
        }
    }
}
