/*
 * Implements a certificate provider on NorvoBex.CommonCA that does its work by sending text
 * requests to one service URL and reading JSON replies with Newtonsoft.Json. CertInit, or
 * CheckUserPin when nothing is cached yet, fetches the certificate list and stores the signing and
 * encryption entries in signCert and encryptCert. The getters, SignData, GetDecryptSK and
 * GetEncryptSK read fields from those cached objects, so one of those loading calls must run
 * first. The user PIN is kept in userPin after a dialog and cleared when the service rejects it,
 * and CAClose resets all cached state. Most calls go through CallService, which adds a fresh
 * random nonce, and many steps pause one second between requests.
 */
using Newtonsoft.Json.Linq;
using PinDialogs;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace CaClient
{
	internal class CaCertificateProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Reports the fixed type code 392 and reads no state.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 392;
		}

		/// <summary>
		/// Sends body to url and returns the reply text, or null on any failure. The request method
		/// and content type come from the string table. An optional headerValue is added under one
		/// fixed header name only when it is non-empty. Any exception, such as a network error or
		/// an unknown encoding name, is shown in a message box and becomes a null return, so every
		/// caller has to cope with null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string PostRequest(string url, string body, string headerValue = "")
		{
			string result;
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Method = ResourceHost.StringTable.t6FpsLk51uC(87968);
				// An empty body and a non-empty body get different content types.
				if (string.IsNullOrEmpty(body))
				{
					request.ContentType = ResourceHost.StringTable.t6FpsLk51uC(1241898);
				}
				else
				{
					request.ContentType = ResourceHost.StringTable.t6FpsLk51uC(87980);
				}
				// The length is the character count. With the ASCII writer below, each plain ASCII
				// character is written as one byte, so the two counts agree for such text. A null
				// body throws here, and the catch turns that into a null result.
				request.ContentLength = (long)body.Length;
				if (!string.IsNullOrEmpty(headerValue))
				{
					request.Headers.Add(ResourceHost.StringTable.t6FpsLk51uC(1314732), headerValue);
				}
				StreamWriter requestWriter = new StreamWriter(request.GetRequestStream(), Encoding.ASCII);
				requestWriter.Write(body);
				// Flushing moves the buffered text into the request stream before GetResponse is
				// called, so the whole body is sent ahead of the reply being read.
				requestWriter.Flush();
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				string encodingName = response.ContentEncoding;
				// A missing or empty Content-Encoding header falls back to a default encoding name
				// from the table.
				if (encodingName == null || encodingName.Length < 1)
				{
					encodingName = ResourceHost.StringTable.t6FpsLk51uC(1037276);
				}
				// Encoding.GetEncoding throws for a name it does not know, and that exception ends
				// in the catch below.
				StreamReader responseReader = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(encodingName));
				result = responseReader.ReadToEnd();
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.ToString());
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Does the same exchange as PostRequest, but the body is sent as UTF-8 bytes and the
		/// content length is the byte count. The request text, the reply and timestamps are also
		/// written to the console.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string PostRequestUtf8(string url, string body, string headerValue = "")
		{
			string result;
			try
			{
				WebRequest webRequest = WebRequest.Create(url);
				Console.WriteLine(ResourceHost.StringTable.t6FpsLk51uC(1314746) + DateTime.Now.ToString() + ResourceHost.StringTable.t6FpsLk51uC(1314770) + body);
				// Byte count and character count can differ. For example, "é" is one character but
				// two UTF-8 bytes, which is why the length at 84 uses bodyBytes.
				byte[] bodyBytes = Encoding.UTF8.GetBytes(body);
				webRequest.Method = ResourceHost.StringTable.t6FpsLk51uC(87968);
				if (string.IsNullOrEmpty(body))
				{
					webRequest.ContentType = ResourceHost.StringTable.t6FpsLk51uC(1241898);
				}
				else
				{
					webRequest.ContentType = ResourceHost.StringTable.t6FpsLk51uC(87980);
				}
				webRequest.ContentLength = (long)bodyBytes.Length;
				if (!string.IsNullOrEmpty(headerValue))
				{
					webRequest.Headers.Add(ResourceHost.StringTable.t6FpsLk51uC(1314732), headerValue);
				}
				Stream requestStream = webRequest.GetRequestStream();
				requestStream.Write(bodyBytes, 0, bodyBytes.Length);
				// Closing the request stream finishes the upload before the response is requested.
				requestStream.Close();
				WebResponse response = webRequest.GetResponse();
				Stream responseStream = response.GetResponseStream();
				// With no encoding given, StreamReader reads UTF-8 and detects a byte order mark
				// if one is present.
				StreamReader reader = new StreamReader(responseStream);
				string responseText = reader.ReadToEnd();
				Console.WriteLine(responseText);
				reader.Close();
				responseStream.Close();
				response.Close();
				string reply = responseText;
				Console.WriteLine(ResourceHost.StringTable.t6FpsLk51uC(1314746) + DateTime.Now.ToString() + ResourceHost.StringTable.t6FpsLk51uC(1314828) + reply);
				result = reply;
			}
			catch (Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ex.ToString());
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Builds a string of the requested length. Each character is picked from the alphabet
		/// using four bytes from the cryptographic random generator. A length of zero or less
		/// returns null, not an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateRandomString(int length)
		{
			if (length <= 0)
			{
				return null;
			}
			string alphabet = ResourceHost.StringTable.t6FpsLk51uC(1314892);
			string randomString = string.Empty;
			using (RandomNumberGenerator random = RandomNumberGenerator.Create())
			{
				byte[] buffer = new byte[4];
				for (int i = 0; i < length; i++)
				{
					random.GetBytes(buffer);
					// Index = random 32-bit value % alphabet length. For example, with a
					// 10-character alphabet, a value of 1003 gives index 3.
					int index = (int)(BitConverter.ToUInt32(buffer, 0) % (uint)alphabet.Length);
					randomString += alphabet[index].ToString();
				}
			}
			return randomString;
		}

		/// <summary>
		/// Waits one second, then wraps method, parameters and a new 32-character nonce in fixed
		/// text. It posts the result to serviceUrl with no extra header. Parameters are inserted
		/// exactly as given, so callers must pass text already in the form the service expects. The
		/// return is the raw reply, or null when PostRequest fails.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string CallService(string method, string parameters)
		{
			Thread.Sleep(1000);
			string nonce = CaCertificateProvider.GenerateRandomString(32);
			string requestBody = ResourceHost.StringTable.t6FpsLk51uC(1315020) + method + ResourceHost.StringTable.t6FpsLk51uC(1315154) + parameters + ResourceHost.StringTable.t6FpsLk51uC(1315182) + nonce + ResourceHost.StringTable.t6FpsLk51uC(1315206);
			return CaCertificateProvider.PostRequest(CaCertificateProvider.serviceUrl, requestBody, "");
		}

		/// <summary>
		/// Returns the array built in the constructor, which holds two empty strings. The same
		/// instance is returned on every call, so a caller that changes it changes later results.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		/// <summary>
		/// Always returns null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CheckKey()
		{
			return null;
		}

		/// <summary>
		/// Returns 1 whatever initType is. No connection or state is set up here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int initType)
		{
			int result;
			try
			{
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1315216) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Drops both cached certificates, the ids and the PIN. After this, the certificate getters
		/// return empty strings until certificates are loaded again, and the next SignData or
		/// GetDecryptSK shows the PIN dialog again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			this.signCert = null;
			this.encryptCert = null;
			this.containerId = "";
			this.deviceId = "";
			this.applicationId = "";
			this.userPin = "";
		}

		/// <summary>
		/// The three parameters are not used. It loads the certificate list and caches the signing
		/// and encryption entries. It returns 1 only when the list has exactly two entries and the
		/// follow-up service call reports the expected value. Any other outcome, or any exception,
		/// returns 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int uiSouKey, string pSignCert, string pEncryptCert)
		{
			int result;
			try
			{
				string certListJson = CaCertificateProvider.PostRequest(CaCertificateProvider.serviceUrl, CaCertificateProvider.certListRequest, "");
				// Both caches are reset before the reply is checked, so a failed call leaves them
				// null instead of keeping certificates from an earlier load.
				this.signCert = null;
				this.encryptCert = null;
				if (string.IsNullOrEmpty(certListJson))
				{
					result = 0;
				}
				else
				{
					JObject certListResponse = JObject.Parse(certListJson);
					// The JObject indexer returns null for a missing key, so a missing field makes
					// ToString throw. The catch below then returns 0.
					if (string.IsNullOrEmpty(certListResponse[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315288)].ToString()))
					{
						System.Windows.Forms.MessageBox.Show(ResourceHost.StringTable.t6FpsLk51uC(1315418));
						result = 0;
					}
					else
					{
						JArray certs = JArray.Parse(certListResponse[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315308)].ToString());
						// Exactly two entries are required, one meant for signing and one for
						// encryption.
						if (certs.Count != 2)
						{
							System.Windows.Forms.MessageBox.Show(ResourceHost.StringTable.t6FpsLk51uC(1315322));
							result = 0;
						}
						else
						{
							using (IEnumerator<JToken> enumerator = certs.GetEnumerator())
							{
								while (enumerator.MoveNext())
								{
									JToken certToken = enumerator.Current;
									JObject cert = (JObject)certToken;
									// An entry whose type field equals the fixed value goes to
									// signCert, and any other entry goes to encryptCert. If both
									// entries match the same case, the second one overwrites the
									// first and the other field stays null.
									if (cert[ResourceHost.StringTable.t6FpsLk51uC(1315350)].ToString() == ResourceHost.StringTable.t6FpsLk51uC(70508))
									{
										this.signCert = cert;
									}
									else
									{
										this.encryptCert = cert;
									}
								}
							}
							// The certificate list is accepted only if this fixed service call
							// reports the expected result value. A null reply makes JObject.Parse
							// throw, which ends in the catch.
							string serviceReply = this.CallService(ResourceHost.StringTable.t6FpsLk51uC(83996), ResourceHost.StringTable.t6FpsLk51uC(1315368));
							Thread.Sleep(1000);
							JObject serviceResult = JObject.Parse(serviceReply);
							if (serviceResult[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315386)][ResourceHost.StringTable.t6FpsLk51uC(1315402)].ToString() == ResourceHost.StringTable.t6FpsLk51uC(70514))
							{
								result = 1;
							}
							else
							{
								result = 0;
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1315434) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Reads one field of the cached signing certificate. A null signCert or a missing field
		/// throws, and the error is shown through ShowLog before an empty string is returned. The
		/// getters below follow the same pattern.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				result = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315462)].ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1315470) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Splits a field of the signing certificate on a regex pattern and returns the second
		/// piece, trimmed. If the pattern does not occur, there is no piece at index 1, and the
		/// exception leads to an empty result.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			string result;
			try
			{
				result = Regex.Split(this.signCert[ResourceHost.StringTable.t6FpsLk51uC(851608)].ToString(), ResourceHost.StringTable.t6FpsLk51uC(1315510))[1].Trim();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1315526) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				result = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315560)].ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1315568) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// pRelativeDN is not used; the whole field is returned as stored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string pRelativeDN)
		{
			string result;
			try
			{
				result = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(495240)].ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1315600) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// GetCertEncrypt and GetEncryptSK read this same field name from encryptCert.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			string result;
			try
			{
				result = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315636)].ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1315654) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// HashAlg is not used. If no PIN is cached, the dialog asks for one. A fixed service call
		/// is then made and its reply ignored. The PIN is checked by a direct PostRequest using the
		/// device and application ids of the signing certificate. Only when that check passes is
		/// orgData signed with the certificate's container id, and the service's result value is
		/// returned. An empty result means the PIN was rejected or an error occurred.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string orgData, short HashAlg)
		{
			string result;
			try
			{
				if (this.userPin == "")
				{
					// Unlike GetDecryptSK, an empty PIN from the dialog is not stopped here; it is
					// sent to the service for checking.
					PinEntryDialog dialog = new PinEntryDialog();
					dialog.ShowDialog();
					this.userPin = dialog.GetPin();
				}
				this.CallService(ResourceHost.StringTable.t6FpsLk51uC(83996), ResourceHost.StringTable.t6FpsLk51uC(1315368));
				Thread.Sleep(1000);
				this.deviceId = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315692)].ToString();
				this.applicationId = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315712)].ToString();
				string request = ResourceHost.StringTable.t6FpsLk51uC(1315732) + this.deviceId + ResourceHost.StringTable.t6FpsLk51uC(1315858) + this.applicationId + ResourceHost.StringTable.t6FpsLk51uC(1315894) + this.userPin + ResourceHost.StringTable.t6FpsLk51uC(1315206);
				JObject replyJson = JObject.Parse(CaCertificateProvider.PostRequest(CaCertificateProvider.serviceUrl, request, ""));
				string pinStatus = replyJson[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315930)].ToString();
				Thread.Sleep(1000);
				if (pinStatus != ResourceHost.StringTable.t6FpsLk51uC(1315948))
				{
					// Clearing the rejected PIN makes the next call show the dialog again instead
					// of resending the same PIN.
					this.userPin = "";
					System.Windows.Forms.MessageBox.Show(ResourceHost.StringTable.t6FpsLk51uC(1315992) + replyJson[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1316030)].ToString());
					result = "";
				}
				else
				{
					this.containerId = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315958)].ToString();
					// The data is sent as Base64 of its UTF-8 bytes. For example, "abc" becomes
					// "YWJj".
					string signReply = this.CallService(ResourceHost.StringTable.t6FpsLk51uC(84034), ResourceHost.StringTable.t6FpsLk51uC(1315966) + this.containerId + ResourceHost.StringTable.t6FpsLk51uC(1315974) + Convert.ToBase64String(Encoding.UTF8.GetBytes(orgData)) + ResourceHost.StringTable.t6FpsLk51uC(1315984));
					Thread.Sleep(1000);
					replyJson = JObject.Parse(signReply);
					result = replyJson[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315386)][ResourceHost.StringTable.t6FpsLk51uC(1315402)].ToString();
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1316056) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace + ResourceHost.StringTable.t6FpsLk51uC(266544) + orgData);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Sends orgData as given, the signature as Base64 of its UTF-8 bytes, and Signer to the
		/// service. It maps the reply to one of two table strings. An exception gives the same
		/// string as a non-matching reply. CertType, SerialNumber, IssuerPosition and HashAlg are
		/// not used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string UserSignValue, string orgData, string Signer, short CertType, string SerialNumber, short IssuerPosition, short HashAlg)
		{
			string result;
			try
			{
				string verifyReply = this.CallService(ResourceHost.StringTable.t6FpsLk51uC(84196), ResourceHost.StringTable.t6FpsLk51uC(1315966) + orgData + ResourceHost.StringTable.t6FpsLk51uC(1315974) + Convert.ToBase64String(Encoding.UTF8.GetBytes(UserSignValue)) + ResourceHost.StringTable.t6FpsLk51uC(1316078) + Signer + ResourceHost.StringTable.t6FpsLk51uC(1315984));
				Thread.Sleep(1000);
				result = ((JObject.Parse(verifyReply)[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315386)][ResourceHost.StringTable.t6FpsLk51uC(1315402)].ToString() == ResourceHost.StringTable.t6FpsLk51uC(495766)) ? ResourceHost.StringTable.t6FpsLk51uC(11968) : ResourceHost.StringTable.t6FpsLk51uC(70514));
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1316090) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace + ResourceHost.StringTable.t6FpsLk51uC(266666) + UserSignValue + ResourceHost.StringTable.t6FpsLk51uC(266680) + orgData + ResourceHost.StringTable.t6FpsLk51uC(266702) + Signer);
				result = ResourceHost.StringTable.t6FpsLk51uC(70514);
			}
			return result;
		}

		/// <summary>
		/// Does not contact the service. It returns the same table string that DataVerify gives for
		/// a non-matching reply.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string EncryptCert, string OrgData, string SignData)
		{
			string result;
			try
			{
				result = ResourceHost.StringTable.t6FpsLk51uC(70514);
			}
			catch (Exception ex)
			{
				this.WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(1316112) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = ResourceHost.StringTable.t6FpsLk51uC(11968);
			}
			return result;
		}

		/// <summary>
		/// Returns the content field of the cached encryption certificate, or an empty string if it
		/// is missing.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				result = this.encryptCert[ResourceHost.StringTable.t6FpsLk51uC(1315636)].ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1316140) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Has no try block, so a failed or null reply throws to the caller instead of returning an
		/// empty string. If pKeyContainer names an existing file, the file text with four fixed
		/// substrings removed is sent as the first parameter. Otherwise the content field of
		/// encryptCert is sent. pEncryptCert is always the second parameter, and the service's
		/// result value is returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string pEncryptCert, string pKeyContainer)
		{
			if (File.Exists(pKeyContainer))
			{
				string keyContainerText = File.ReadAllText(pKeyContainer).Replace(ResourceHost.StringTable.t6FpsLk51uC(88944), "").Replace(ResourceHost.StringTable.t6FpsLk51uC(89002), "");
				keyContainerText = keyContainerText.Replace(ResourceHost.StringTable.t6FpsLk51uC(85696), "");
				keyContainerText = keyContainerText.Replace(ResourceHost.StringTable.t6FpsLk51uC(85702), "");
				Thread.Sleep(1000);
				string envelopeReply = this.CallService(ResourceHost.StringTable.t6FpsLk51uC(83142), ResourceHost.StringTable.t6FpsLk51uC(1315966) + keyContainerText + ResourceHost.StringTable.t6FpsLk51uC(1315974) + pEncryptCert + ResourceHost.StringTable.t6FpsLk51uC(1315984));
				Thread.Sleep(1000);
				JObject envelopeResult = JObject.Parse(envelopeReply);
				return envelopeResult[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315386)][ResourceHost.StringTable.t6FpsLk51uC(1315402)].ToString();
			}
			else
			{
				string encryptCertContent = this.encryptCert[ResourceHost.StringTable.t6FpsLk51uC(1315636)].ToString();
				string envelopeReply = this.CallService(ResourceHost.StringTable.t6FpsLk51uC(83142), ResourceHost.StringTable.t6FpsLk51uC(1315966) + encryptCertContent + ResourceHost.StringTable.t6FpsLk51uC(1315974) + pEncryptCert + ResourceHost.StringTable.t6FpsLk51uC(1315984));
				Thread.Sleep(1000);
				JObject envelopeResult = JObject.Parse(envelopeReply);
				return envelopeResult[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315386)][ResourceHost.StringTable.t6FpsLk51uC(1315402)].ToString();
			}
		}

		/// <summary>
		/// Decrypts pEncryptCert through the service with the signing certificate's container id,
		/// after checking the PIN. It returns an empty string when the PIN is still empty after the
		/// dialog, when the service rejects the PIN, or on any exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string pEncryptCert)
		{
			string result;
			try
			{
				if (this.userPin == "")
				{
					PinEntryDialog dialog = new PinEntryDialog();
					dialog.ShowDialog();
					this.userPin = dialog.GetPin();
				}
				if (this.userPin == "")
				{
					return "";
				}
				this.deviceId = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315692)].ToString();
				this.applicationId = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315712)].ToString();
				Thread.Sleep(1000);
				string request = ResourceHost.StringTable.t6FpsLk51uC(1315732) + this.deviceId + ResourceHost.StringTable.t6FpsLk51uC(1315858) + this.applicationId + ResourceHost.StringTable.t6FpsLk51uC(1315894) + this.userPin + ResourceHost.StringTable.t6FpsLk51uC(1315206);
				string pinReply = CaCertificateProvider.PostRequest(CaCertificateProvider.serviceUrl, request, "");
				Thread.Sleep(1000);
				JObject replyJson = JObject.Parse(pinReply);
				if (replyJson[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315930)].ToString() == ResourceHost.StringTable.t6FpsLk51uC(1315948))
				{
					this.containerId = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315958)].ToString();
					string decryptReply = this.CallService(ResourceHost.StringTable.t6FpsLk51uC(83074), ResourceHost.StringTable.t6FpsLk51uC(1315966) + this.containerId + ResourceHost.StringTable.t6FpsLk51uC(1315974) + pEncryptCert + ResourceHost.StringTable.t6FpsLk51uC(1315984));
					Thread.Sleep(1000);
					replyJson = JObject.Parse(decryptReply);
					result = replyJson[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315386)][ResourceHost.StringTable.t6FpsLk51uC(1315402)].ToString();
				}
				else
				{
					// As in SignData, a rejected PIN is cleared so the next call prompts again.
					this.userPin = "";
					System.Windows.Forms.MessageBox.Show(ResourceHost.StringTable.t6FpsLk51uC(1315992) + replyJson[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1316030)].ToString());
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceHost.StringTable.t6FpsLk51uC(1316178) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Builds script text from fixed table lines. appPath is inserted in two of them.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder js = new StringBuilder();
			string appPath = "";
			// Outside a web request appPath stays empty. Inside one, it is the application path
			// plus a separator and the current millisecond, which changes between calls within the
			// range 0 to 999.
			if (HttpContext.Current != null)
			{
				appPath = HttpContext.Current.Request.ApplicationPath + ResourceHost.StringTable.t6FpsLk51uC(315200) + DateTime.Now.Millisecond.ToString();
			}
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1316208));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1317586));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(509062));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1317794));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1319050));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1320544));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1320894));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1321372));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1321724));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1322076));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1174364));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1322720));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1323018));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1323268));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(692112));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1323610) + appPath + ResourceHost.StringTable.t6FpsLk51uC(1324332));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1327386));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1328166));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1328482));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1329152));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1329384));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1330096) + appPath + ResourceHost.StringTable.t6FpsLk51uC(1330604));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1334180));
			js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1334436));
			return js.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(1335176));
		}

		/// <summary>
		/// Builds one markup line around the application path. Unlike EpClientJS, it does not check
		/// HttpContext.Current, so calling it outside a web request throws a
		/// NullReferenceException.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			string basePath = HttpContext.Current.Request.ApplicationPath + ResourceHost.StringTable.t6FpsLk51uC(265632);
			html.AppendLine(ResourceHost.StringTable.t6FpsLk51uC(265638) + basePath + ResourceHost.StringTable.t6FpsLk51uC(1335412));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		/// <summary>
		/// Returns the same table value that CertInit and CheckUserPin compare against to pick the
		/// signing certificate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return ResourceHost.StringTable.t6FpsLk51uC(70508);
		}

		/// <summary>
		/// Always returns an empty builder.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		/// <summary>
		/// Returns 1 when the service accepts pin, 0 when it rejects pin or no certificate list is
		/// available, and 2 on any exception. The given pin is only tested and is not stored in
		/// userPin.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			int result;
			try
			{
				// Certificates are loaded only if none are cached. Unlike CertInit, there is no
				// two-entry check and encryptCert is not reset beforehand.
				if (this.signCert == null)
				{
					string certListJson = CaCertificateProvider.PostRequest(CaCertificateProvider.serviceUrl, CaCertificateProvider.certListRequest, "");
					if (string.IsNullOrEmpty(certListJson))
					{
						return 0;
					}
					JObject certListResponse = JObject.Parse(certListJson);
					if (string.IsNullOrEmpty(certListResponse[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315288)].ToString()))
					{
						return 0;
					}
					using (IEnumerator<JToken> enumerator = JArray.Parse(certListResponse[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315308)].ToString()).GetEnumerator())
					{
						while (enumerator.MoveNext())
						{
							JToken certToken = enumerator.Current;
							JObject cert = (JObject)certToken;
							if (cert[ResourceHost.StringTable.t6FpsLk51uC(1315350)].ToString() == ResourceHost.StringTable.t6FpsLk51uC(70508))
							{
								this.signCert = cert;
							}
							else
							{
								this.encryptCert = cert;
							}
						}
					}
				}
				this.deviceId = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315692)].ToString();
				this.applicationId = this.signCert[ResourceHost.StringTable.t6FpsLk51uC(1315712)].ToString();
				string request = ResourceHost.StringTable.t6FpsLk51uC(1315732) + this.deviceId + ResourceHost.StringTable.t6FpsLk51uC(1315858) + this.applicationId + ResourceHost.StringTable.t6FpsLk51uC(1315894) + pin + ResourceHost.StringTable.t6FpsLk51uC(1315206);
				JObject pinResult = JObject.Parse(CaCertificateProvider.PostRequest(CaCertificateProvider.serviceUrl, request, ""));
				if (pinResult[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1315930)].ToString() == ResourceHost.StringTable.t6FpsLk51uC(1315948))
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(1335490) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				result = 2;
			}
			return result;
		}

		/// <summary>
		/// Returns a field of the first entry in the service's device list, or an empty string when
		/// the reply is null or empty. An empty list or a missing field throws; the error is logged
		/// and thrown again to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			string result;
			try
			{
				string deviceListJson = CaCertificateProvider.PostRequest(CaCertificateProvider.serviceUrl, CaCertificateProvider.deviceListRequest, "");
				if (!string.IsNullOrEmpty(deviceListJson))
				{
					result = JObject.Parse(deviceListJson)[ResourceHost.StringTable.t6FpsLk51uC(1315268)][ResourceHost.StringTable.t6FpsLk51uC(1335516)][0][ResourceHost.StringTable.t6FpsLk51uC(87488)].ToString();
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceHost.StringTable.t6FpsLk51uC(1335534) + ex.Message + Environment.NewLine + ResourceHost.StringTable.t6FpsLk51uC(1315244) + ex.StackTrace);
				throw ex;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedRootCheck()
		{
			return false;
		}

		/// <summary>
		/// Builds a new dictionary with three fixed entries on every call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{
					ResourceHost.StringTable.t6FpsLk51uC(294802),
					ResourceHost.StringTable.t6FpsLk51uC(294814)
				},
				{
					ResourceHost.StringTable.t6FpsLk51uC(294826),
					ResourceHost.StringTable.t6FpsLk51uC(1177940)
				},
				{
					ResourceHost.StringTable.t6FpsLk51uC(297650),
					ResourceHost.StringTable.t6FpsLk51uC(1181280)
				}
			};
		}

		/// <summary>
		/// Strings start empty so that the userPin == "" checks treat a new instance as having no
		/// PIN. The program id array holds two empty strings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CaCertificateProvider()
		{
			this.containerId = "";
			this.deviceId = "";
			this.applicationId = "";
			this.userPin = "";
			this.certList = new JArray();
			this.progIds = new string[]
			{
				"",
				""
			};
		}

		/// <summary>
		/// Runs once before the type is first used and sets the service URL and the two fixed
		/// request bodies that all instances share.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static CaCertificateProvider()
		{
			CaCertificateProvider.serviceUrl = ResourceHost.StringTable.t6FpsLk51uC(1335566);
			CaCertificateProvider.certListRequest = ResourceHost.StringTable.t6FpsLk51uC(1335612);
			CaCertificateProvider.deviceListRequest = ResourceHost.StringTable.t6FpsLk51uC(1335746);
		}

		private static string serviceUrl;

		private static string certListRequest;

		private static string deviceListRequest;

		private string containerId;

		private string deviceId;

		private string applicationId;

		/// <summary>
		/// An empty string means no PIN is held; SignData and GetDecryptSK then ask for one.
		/// </summary>
		private string userPin;

		private JArray certList;

		/// <summary>
		/// Null until CertInit or CheckUserPin loads the certificate list; most operations read ids
		/// and fields from it.
		/// </summary>
		private JObject signCert;

		private JObject encryptCert;

		private string[] progIds;
	}
}
