/*
 * Implements a certificate-authority provider on top of the CommonCA base class by sending
 * certificate, signing, verification and key operations to an HTTP service. Each of these
 * operations builds a request body from a string-table template with string.Format, posts it
 * through PostRequest, and reads one value out of the JSON reply. Operations that need a device
 * look up its id again by listing devices on every call. The user PIN is cached in userPin after
 * it is loaded from an encrypted registry value or entered in a dialog, and SignData and
 * GetDecryptSK only proceed once CheckUserPin accepts it. Errors are logged through base.WriteLog
 * and turned into an empty string, 2, or a string-table result instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using NorvoBex;
using Microsoft.Win32;
using PinDialogs;
using StringResources;
using CaProviderBase = NorvoBex.CommonCA;
using LogLevel = NorvoBex.CABase.LogLevel;

namespace CertificateClient
{
	using StringTable = global::StringResources.StringTable;
	internal class SealCertificateProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Returned unchanged by GetProgID; the constructor fills it with two empty strings.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Cached PIN shared by SignData, GetDecryptSK and GetUserPin; the empty string means no
		/// PIN is known yet, and those methods compare against "" rather than null.
		/// </summary>
		private string userPin;

		/// <summary>
		/// File whose presence tells GetUserPin to try the PIN saved in the registry before showing
		/// the dialog; built from Application.StartupPath in the constructor.
		/// </summary>
		private string savedPinMarkerPath;

		/// <summary>
		/// Registry subkey under HKEY_CURRENT_USER that holds saved PINs, one value per device id;
		/// set by the static constructor, and public and writable, so other code can change it.
		/// </summary>
		public static string RegistryPath;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 410;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int option)
		{
			int result;
			try
			{
				// Reports success (1) without doing any setup; the catch only matters if code that
				// can throw is added to the try.
				result = 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2228968) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int option, string parameter1, string parameter2)
		{
			int result;
			try
			{
				// Like CAInit, returns 1 and ignores option and both parameters.
				result = 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2229032) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				// First step of the lookup chain shared by the certificate getters: list the
				// devices, take a device id, fetch that device's certificate, then post it to a
				// parse endpoint.
				string listRequest = string.Format(StringTable.dxdjKx0orZx(2229066), new object[0]);
				string listResponse = this.PostRequest(StringTable.dxdjKx0orZx(2229098), listRequest, StringTable.dxdjKx0orZx(84580));
				// Stays empty if the device list is empty, in which case the certificate request
				// below is formatted with an empty id.
				string deviceId = "";
				// The loop overwrites deviceId on each pass, so when several devices are listed,
				// the id of the last one is used. If PostRequest failed and returned null, parsing
				// throws and control goes to the catch.
				foreach (JToken device in JArray.Parse(JObject.Parse(listResponse)[StringTable.dxdjKx0orZx(1216392)].ToString()))
				{
					deviceId = ((JObject)device)[StringTable.dxdjKx0orZx(2229174)].ToString();
				}
				string certRequest = string.Format(StringTable.dxdjKx0orZx(2229188), deviceId);
				string certContent = JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2229098), certRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)].ToString();
				// The certificate content and a fixed second table string fill the parse template;
				// the parsed fields come back under the same top-level key that every reply here
				// uses.
				string parseRequest = string.Format(StringTable.dxdjKx0orZx(2229290), certContent, StringTable.dxdjKx0orZx(2229356));
				// Serial number read three levels deep; a missing level gives a null token and an
				// indexer exception that the catch turns into "".
				result = (string)JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2229446), parseRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)][StringTable.dxdjKx0orZx(1271266)][StringTable.dxdjKx0orZx(2229530)];
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2229544) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			string result;
			try
			{
				string listRequest = string.Format(StringTable.dxdjKx0orZx(2229066), new object[0]);
				string listResponse = this.PostRequest(StringTable.dxdjKx0orZx(2229098), listRequest, StringTable.dxdjKx0orZx(84580));
				string deviceId = "";
				foreach (JToken device in JArray.Parse(JObject.Parse(listResponse)[StringTable.dxdjKx0orZx(1216392)].ToString()))
				{
					deviceId = ((JObject)device)[StringTable.dxdjKx0orZx(2229174)].ToString();
				}
				string certRequest = string.Format(StringTable.dxdjKx0orZx(2229188), deviceId);
				string certContent = JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2229098), certRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)].ToString();
				string parseRequest = string.Format(StringTable.dxdjKx0orZx(2229290), certContent, StringTable.dxdjKx0orZx(2229356));
				// Same chain as GetCertSN; only the keys walked in the parsed reply differ, and
				// key 894174 is also the last name part used by GetCertDN.
				result = (string)JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2229446), parseRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)][StringTable.dxdjKx0orZx(2229582)][StringTable.dxdjKx0orZx(2229530)][StringTable.dxdjKx0orZx(894174)];
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2229604) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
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
				string listRequest = string.Format(StringTable.dxdjKx0orZx(2229066), new object[0]);
				string listResponse = this.PostRequest(StringTable.dxdjKx0orZx(2229098), listRequest, StringTable.dxdjKx0orZx(84580));
				string deviceId = "";
				foreach (JToken device in JArray.Parse(JObject.Parse(listResponse)[StringTable.dxdjKx0orZx(1216392)].ToString()))
				{
					deviceId = ((JObject)device)[StringTable.dxdjKx0orZx(2229174)].ToString();
				}
				string certRequest = string.Format(StringTable.dxdjKx0orZx(2229188), deviceId);
				string certContent = JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2229098), certRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)].ToString();
				string parseRequest = string.Format(StringTable.dxdjKx0orZx(2229290), certContent, StringTable.dxdjKx0orZx(2229356));
				// Same chain again, reading a different sub-object and field of the parsed
				// certificate.
				result = (string)JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2229446), parseRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)][StringTable.dxdjKx0orZx(2062368)][StringTable.dxdjKx0orZx(2229530)][StringTable.dxdjKx0orZx(2229644)];
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2229672) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			string result;
			try
			{
				string listRequest = string.Format(StringTable.dxdjKx0orZx(2229066), new object[0]);
				string listResponse = this.PostRequest(StringTable.dxdjKx0orZx(2229098), listRequest, StringTable.dxdjKx0orZx(84580));
				string deviceId = "";
				foreach (JToken device in JArray.Parse(JObject.Parse(listResponse)[StringTable.dxdjKx0orZx(1216392)].ToString()))
				{
					deviceId = ((JObject)device)[StringTable.dxdjKx0orZx(2229174)].ToString();
				}
				string certRequest = string.Format(StringTable.dxdjKx0orZx(2229188), deviceId);
				string certContent = JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2229098), certRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)].ToString();
				string parseRequest = string.Format(StringTable.dxdjKx0orZx(2229290), certContent, StringTable.dxdjKx0orZx(2229356));
				JObject parseResponse = JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2229446), parseRequest, StringTable.dxdjKx0orZx(84580)));
				// All three parts come from one sub-object of a single parse reply, so the
				// certificate is fetched and parsed only once for the whole name.
				string dnPart1 = (string)parseResponse[StringTable.dxdjKx0orZx(1216392)][StringTable.dxdjKx0orZx(2229714)][StringTable.dxdjKx0orZx(2229530)][StringTable.dxdjKx0orZx(2229740)];
				string dnPart2 = (string)parseResponse[StringTable.dxdjKx0orZx(1216392)][StringTable.dxdjKx0orZx(2229714)][StringTable.dxdjKx0orZx(2229530)][StringTable.dxdjKx0orZx(1376314)];
				string unitName = (string)parseResponse[StringTable.dxdjKx0orZx(1216392)][StringTable.dxdjKx0orZx(2229714)][StringTable.dxdjKx0orZx(2229530)][StringTable.dxdjKx0orZx(894174)];
				// Joined as prefix + part1 + separator + part2 + separator + unit name; the field
				// argument is not used, so every call returns the same string.
				result = StringTable.dxdjKx0orZx(2229746) + dnPart1 + StringTable.dxdjKx0orZx(893194) + dnPart2 + StringTable.dxdjKx0orZx(2229754) + unitName;
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2229766) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			string result;
			try
			{
				string listRequest = string.Format(StringTable.dxdjKx0orZx(2229066), new object[0]);
				string listResponse = this.PostRequest(StringTable.dxdjKx0orZx(2229098), listRequest, StringTable.dxdjKx0orZx(84580));
				string deviceId = "";
				foreach (JToken device in JArray.Parse(JObject.Parse(listResponse)[StringTable.dxdjKx0orZx(1216392)].ToString()))
				{
					deviceId = ((JObject)device)[StringTable.dxdjKx0orZx(2229174)].ToString();
				}
				string certRequest = string.Format(StringTable.dxdjKx0orZx(2229188), deviceId);
				// Returns the raw certificate content from the device without the parse step that
				// the other getters use.
				result = JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2229098), certRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)].ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2229808) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string sourceData, short signType)
		{
			string result;
			try
			{
				// Fills the PIN cache if it is empty. GetUserPin may still leave it empty if the
				// dialog returns nothing, and CheckUserPin then decides.
				if (this.userPin == "")
				{
					this.GetUserPin();
				}
				// Anything other than 1 (CheckUserPin returns 2 on rejection or on error) clears
				// the cache, so the next call loads or asks for the PIN again instead of reusing a
				// rejected one.
				if (this.CheckUserPin(this.userPin) != 1)
				{
					this.userPin = "";
					result = "";
				}
				else
				{
					// One signing call makes at least four POSTs: a device list and a check in
					// CheckUserPin, a device list here, and the sign request itself, plus one more
					// list when GetUserPin reads the saved PIN.
					string deviceNum = this.GetDeviceNum();
					string signRequest = string.Format(StringTable.dxdjKx0orZx(2229852), deviceNum, this.userPin, sourceData);
					result = JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2230056), signRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)].ToString();
				}
			}
			catch (Exception ex)
			{
				// On failure the source data is written to the error log together with the
				// exception.
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2230140) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace + StringTable.dxdjKx0orZx(254270) + sourceData);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetUserPin()
		{
			string result;
			try
			{
				// When a PIN is already cached it is returned without asking again.
				if (this.userPin == "")
				{
					// The saved PIN is tried only while the marker file exists, so deleting the
					// file brings back the dialog.
					if (File.Exists(this.savedPinMarkerPath))
					{
						string deviceNum = this.GetDeviceNum();
						if (deviceNum == null)
						{
							return "";
						}
						string savedPin = "";
						// The device id is both the registry value name and the source of the
						// decryption key, so a PIN saved for one device is not found for another.
						savedPin = SealCertificateProvider.LoadSavedPin(deviceNum);
						if (!string.IsNullOrEmpty(savedPin))
						{
							this.userPin = savedPin;
							return this.userPin;
						}
					}
					// Reached when there is no marker file, when no saved PIN is found, or when
					// decryption gives an empty result. The dialog is modal, and whatever GetPin
					// returns, empty included, is cached.
					PinDialog pinDialog = new PinDialog();
					pinDialog.ShowDialog();
					this.userPin = pinDialog.GetPin();
				}
				result = this.userPin;
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LoadSavedPin(string deviceId)
		{
			string result;
			try
			{
				// ReadRegistryValue returns "" when the subkey or value is absent, and that skips
				// decryption below.
				string encryptedPin = SealCertificateProvider.ReadRegistryValue(Registry.CurrentUser, SealCertificateProvider.RegistryPath, deviceId);
				// The key is the device id padded on the right with '0' and cut to 8 characters,
				// for example "AB12" gives "AB120000" and "ABCDEFGHIJ" gives "ABCDEFGH". Any
				// decryption exception is caught and gives "".
				result = ((!(encryptedPin != "")) ? "" : ComFunction.Decrypt3DES(encryptedPin, deviceId.PadRight(8, '0').Substring(0, 8)));
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ReadRegistryValue(RegistryKey User, string fsPath, string keyName)
		{
			string value = "";
			// Opened with write access even though it is only read; a missing subkey gives null
			// and the method returns "".
			RegistryKey registryKey = User.OpenSubKey(fsPath, true);
			if (registryKey != null)
			{
				try
				{
					// GetValue returns null for a missing value name, so ToString throws and the
					// empty catch leaves value as "".
					value = registryKey.GetValue(keyName).ToString();
				}
				catch (Exception)
				{
				}
			}
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string signedData, string orgData, string serialNumber, short len, string AlgorithmID, short iCertificateIndex, short iPositionType)
		{
			string result;
			try
			{
				// Only orgData, serialNumber and signedData reach the service; len, AlgorithmID,
				// iCertificateIndex and iPositionType are ignored.
				string verifyRequest = string.Format(StringTable.dxdjKx0orZx(2230168), orgData, serialNumber, signedData);
				// When the status field equals table string 70480 the result is table string
				// 11934; any other status, and any exception, gives table string 70480. Callers
				// compare against these strings, not a bool.
				result = ((JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2230380), verifyRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216350)].ToString() == StringTable.dxdjKx0orZx(70480)) ? StringTable.dxdjKx0orZx(11934) : StringTable.dxdjKx0orZx(70480));
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2230464) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace + StringTable.dxdjKx0orZx(254392) + signedData + StringTable.dxdjKx0orZx(254406) + orgData + StringTable.dxdjKx0orZx(254428) + serialNumber);
				result = StringTable.dxdjKx0orZx(70480);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string signedData, string orgData, string serialNumber)
		{
			string result;
			try
			{
				// Performs no server call and returns table string 70480 for all inputs.
				result = StringTable.dxdjKx0orZx(70480);
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2230492) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2230532) + ex.StackTrace);
				result = StringTable.dxdjKx0orZx(11934);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				string listRequest = string.Format(StringTable.dxdjKx0orZx(2229066), new object[0]);
				string listResponse = this.PostRequest(StringTable.dxdjKx0orZx(2229098), listRequest, StringTable.dxdjKx0orZx(84580));
				string deviceId = "";
				foreach (JToken device in JArray.Parse(JObject.Parse(listResponse)[StringTable.dxdjKx0orZx(1216392)].ToString()))
				{
					deviceId = ((JObject)device)[StringTable.dxdjKx0orZx(2229174)].ToString();
				}
				// Differs from the certificate fetch in the other getters only by using template
				// 2230568 instead of 2229188; the reply's top-level value is returned as is.
				string certRequest = string.Format(StringTable.dxdjKx0orZx(2230568), deviceId);
				result = JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2229098), certRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)].ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2230670) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string sPlainSK, string sPath)
		{
			string result = "";
			// A certificate file at sPath takes priority; otherwise the certificate is fetched
			// from the device through GetCertEncrypt.
			if (File.Exists(sPath))
			{
				try
				{
					base.ShowLog(StringTable.dxdjKx0orZx(2230714));
					// Four substrings are removed from the file text so that only the certificate
					// body is placed into the request template.
					string certText = File.ReadAllText(sPath).Replace(StringTable.dxdjKx0orZx(85544), "").Replace(StringTable.dxdjKx0orZx(85602), "");
					certText = certText.Replace(StringTable.dxdjKx0orZx(82296), "");
					certText = certText.Replace(StringTable.dxdjKx0orZx(82302), "");
					string encryptRequest = string.Format(StringTable.dxdjKx0orZx(2230748), certText, sPlainSK);
					result = JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2230884), encryptRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)].ToString();
				}
				catch (Exception ex)
				{
					base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2230968) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				try
				{
					base.ShowLog(StringTable.dxdjKx0orZx(2231004));
					// If GetCertEncrypt fails it returns "", and that empty certificate is still
					// posted, so the service's reply decides the outcome.
					string certEncrypt = this.GetCertEncrypt();
					string encryptRequest = string.Format(StringTable.dxdjKx0orZx(2230748), certEncrypt, sPlainSK);
					result = JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2230884), encryptRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)].ToString();
				}
				catch (Exception ex2)
				{
					base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2231038) + ex2.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string sEncSK)
		{
			string result;
			try
			{
				if (this.userPin == "")
				{
					this.GetUserPin();
				}
				// Same PIN gate as SignData: a rejected PIN is cleared and the method returns ""
				// without trying to decrypt.
				if (this.CheckUserPin(this.userPin) != 1)
				{
					this.userPin = "";
					result = "";
				}
				else
				{
					string deviceNum = this.GetDeviceNum();
					string decryptRequest = string.Format(StringTable.dxdjKx0orZx(2231074), deviceNum, this.userPin, sEncSK);
					// The reply value is Base64, decoded to bytes and then read as UTF-8 text; a
					// malformed value throws FormatException and the catch returns "".
					byte[] bytes = Convert.FromBase64String(JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2231202), decryptRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216392)].ToString());
					result = Encoding.UTF8.GetString(bytes);
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2231286) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// Each of the five app settings falls back to a string-table default when missing or
			// empty, except the fourth, which falls back to "".
			string firstSetting = ConfigurationManager.AppSettings[StringTable.dxdjKx0orZx(1009472)];
			if (string.IsNullOrEmpty(firstSetting))
			{
				firstSetting = StringTable.dxdjKx0orZx(2231318);
			}
			string secondSetting = ConfigurationManager.AppSettings[StringTable.dxdjKx0orZx(1009532)];
			if (string.IsNullOrEmpty(secondSetting))
			{
				secondSetting = StringTable.dxdjKx0orZx(2231376);
			}
			string thirdSetting = ConfigurationManager.AppSettings[StringTable.dxdjKx0orZx(2231390)];
			if (string.IsNullOrEmpty(thirdSetting))
			{
				thirdSetting = StringTable.dxdjKx0orZx(2231422);
			}
			string fourthSetting = ConfigurationManager.AppSettings[StringTable.dxdjKx0orZx(2231432)];
			if (string.IsNullOrEmpty(fourthSetting))
			{
				fourthSetting = "";
			}
			string fifthSetting = ConfigurationManager.AppSettings[StringTable.dxdjKx0orZx(1009572)];
			if (string.IsNullOrEmpty(fifthSetting))
			{
				fifthSetting = StringTable.dxdjKx0orZx(1009596);
			}
			// The settings are placed into script lines: the first and third one time each here,
			// and the first, second (twice) and fifth again in the combined line below.
			script.AppendLine(StringTable.dxdjKx0orZx(2231470) + firstSetting + StringTable.dxdjKx0orZx(2231502));
			script.AppendLine(StringTable.dxdjKx0orZx(2231510) + thirdSetting + StringTable.dxdjKx0orZx(2231502));
			script.AppendLine(StringTable.dxdjKx0orZx(2231562) + fourthSetting + StringTable.dxdjKx0orZx(2231502));
			script.AppendLine(StringTable.dxdjKx0orZx(1013270) + firstSetting + StringTable.dxdjKx0orZx(1013334) + secondSetting + StringTable.dxdjKx0orZx(1013380) + secondSetting + StringTable.dxdjKx0orZx(1013396) + fifthSetting + StringTable.dxdjKx0orZx(1014624));
			script.AppendLine(StringTable.dxdjKx0orZx(2231620));
			script.AppendLine(StringTable.dxdjKx0orZx(2232072));
			script.AppendLine(StringTable.dxdjKx0orZx(2232502));
			// IWebCA, from the base class, is converted with ToString into this line and several
			// later ones.
			script.AppendLine(StringTable.dxdjKx0orZx(2232804) + IWebCA.ToString() + StringTable.dxdjKx0orZx(2232908));
			script.AppendLine(StringTable.dxdjKx0orZx(2233134));
			script.AppendLine(StringTable.dxdjKx0orZx(2233448));
			script.AppendLine(StringTable.dxdjKx0orZx(2233750));
			script.AppendLine(StringTable.dxdjKx0orZx(2234088));
			script.AppendLine(StringTable.dxdjKx0orZx(2234390));
			script.AppendLine(StringTable.dxdjKx0orZx(2234736));
			script.AppendLine(StringTable.dxdjKx0orZx(2235140));
			script.AppendLine(StringTable.dxdjKx0orZx(2235490) + IWebCA.ToString() + StringTable.dxdjKx0orZx(2235628));
			script.AppendLine(StringTable.dxdjKx0orZx(2236034) + IWebCA.ToString() + StringTable.dxdjKx0orZx(2236164) + IWebCA.ToString() + StringTable.dxdjKx0orZx(2236336) + IWebCA.ToString() + StringTable.dxdjKx0orZx(2236538));
			script.AppendLine(StringTable.dxdjKx0orZx(340254));
			script.AppendLine(StringTable.dxdjKx0orZx(340788));
			script.AppendLine(StringTable.dxdjKx0orZx(341318));
			script.AppendLine(StringTable.dxdjKx0orZx(341844));
			script.AppendLine(StringTable.dxdjKx0orZx(342374));
			script.AppendLine(StringTable.dxdjKx0orZx(342918));
			// Third and fourth settings are inserted a second time here, between fixed script
			// fragments.
			script.AppendLine(StringTable.dxdjKx0orZx(2236810) + thirdSetting + StringTable.dxdjKx0orZx(2237006) + fourthSetting + StringTable.dxdjKx0orZx(2237042));
			script.AppendLine(StringTable.dxdjKx0orZx(344196));
			script.AppendLine(StringTable.dxdjKx0orZx(344728));
			script.AppendLine(StringTable.dxdjKx0orZx(345510));
			script.AppendLine(StringTable.dxdjKx0orZx(2237490));
			script.AppendLine(StringTable.dxdjKx0orZx(346952));
			script.AppendLine(StringTable.dxdjKx0orZx(347590));
			script.AppendLine(StringTable.dxdjKx0orZx(348014));
			script.AppendLine(StringTable.dxdjKx0orZx(2238152));
			script.AppendLine(StringTable.dxdjKx0orZx(2238746));
			script.AppendLine(StringTable.dxdjKx0orZx(2239238));
			script.AppendLine(StringTable.dxdjKx0orZx(2239892));
			script.AppendLine(StringTable.dxdjKx0orZx(2240238));
			script.AppendLine(StringTable.dxdjKx0orZx(2240828));
			script.AppendLine(StringTable.dxdjKx0orZx(2241320));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return StringTable.dxdjKx0orZx(70474);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string sPin)
		{
			int result;
			try
			{
				string listRequest = string.Format(StringTable.dxdjKx0orZx(2229066), new object[0]);
				string listResponse = this.PostRequest(StringTable.dxdjKx0orZx(2229098), listRequest, StringTable.dxdjKx0orZx(84580));
				string deviceId = "";
				foreach (JToken device in JArray.Parse(JObject.Parse(listResponse)[StringTable.dxdjKx0orZx(1216392)].ToString()))
				{
					deviceId = ((JObject)device)[StringTable.dxdjKx0orZx(2229174)].ToString();
				}
				string pinRequest = string.Format(StringTable.dxdjKx0orZx(2241920), deviceId, sPin);
				// Returns 1 only when the status field equals table string 70480; any other
				// status, or any failure including a null reply, gives 2.
				result = ((JObject.Parse(this.PostRequest(StringTable.dxdjKx0orZx(2242026), pinRequest, StringTable.dxdjKx0orZx(84580)))[StringTable.dxdjKx0orZx(1216350)].ToString() == StringTable.dxdjKx0orZx(70480)) ? 1 : 2);
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2242110) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
				result = 2;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			string result;
			try
			{
				string listRequest = string.Format(StringTable.dxdjKx0orZx(2229066), new object[0]);
				string listResponse = this.PostRequest(StringTable.dxdjKx0orZx(2229098), listRequest, StringTable.dxdjKx0orZx(84580));
				string deviceId = "";
				// Same device-list scan as the getters: the last listed device wins, an empty list
				// gives "", and a failure is logged and also gives "".
				foreach (JToken device in JArray.Parse(JObject.Parse(listResponse)[StringTable.dxdjKx0orZx(1216392)].ToString()))
				{
					deviceId = ((JObject)device)[StringTable.dxdjKx0orZx(2229174)].ToString();
				}
				result = deviceId;
			}
			catch (Exception ex)
			{
				base.WriteLog(LogLevel.Error, StringTable.dxdjKx0orZx(2242146) + ex.Message + Environment.NewLine + StringTable.dxdjKx0orZx(2229002) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Fixed three-entry map of table strings; nothing in it depends on the device or on
			// state.
			return new Dictionary<string, string>
			{
				{
					StringTable.dxdjKx0orZx(282528),
					StringTable.dxdjKx0orZx(282540)
				},
				{
					StringTable.dxdjKx0orZx(282552),
					StringTable.dxdjKx0orZx(2242188)
				},
				{
					StringTable.dxdjKx0orZx(285376),
					StringTable.dxdjKx0orZx(2246320)
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string PostRequest(string urlSubmit, string content, string contentType)
		{
			string result;
			try
			{
				// These ServicePointManager settings are process-wide and are set again on every
				// request, so they also apply to any other HTTP traffic in the process.
				ServicePointManager.CheckCertificateRevocationList = true;
				ServicePointManager.DefaultConnectionLimit = 100;
				ServicePointManager.Expect100Continue = true;
				ServicePointManager.SecurityProtocol = (SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12);
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(urlSubmit);
				// HTTP method comes from the string table; every caller in this class passes
				// content type key 84580.
				request.Method = StringTable.dxdjKx0orZx(84568);
				request.ContentType = contentType;
				// The body is UTF-8 encoded and ContentLength is set from the byte count before
				// the stream is opened, which HttpWebRequest needs for a body of known length.
				byte[] requestBytes = Encoding.UTF8.GetBytes(content);
				request.ContentLength = (long)requestBytes.Length;
				using (Stream requestStream = request.GetRequestStream())
				{
					requestStream.Write(requestBytes, 0, requestBytes.Length);
				}
				string responseText;
				using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
				{
					using (Stream responseStream = response.GetResponseStream())
					{
						using (StreamReader reader = new StreamReader(responseStream, Encoding.UTF8))
						{
							responseText = reader.ReadToEnd();
							// Abort runs after the whole response has been read, so it does not
							// cut off the reply already in responseText.
							if (request != null)
							{
								request.Abort();
							}
							result = responseText;
						}
					}
				}
			}
			catch (Exception)
			{
				// Any network, HTTP-status or read error gives null rather than an exception;
				// callers then fail while parsing and log from their own catch.
				result = null;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetUnitOrgNum()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedRootCheck()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public SealCertificateProvider()
		{
			// Both ProgIDs are empty strings, and GetProgID returns this array.
			this.progIds = new string[]
			{
				"",
				""
			};
			// Starts the PIN cache empty so the first SignData or GetDecryptSK goes through
			// GetUserPin.
			this.userPin = "";
			// The marker file path is built from Application.StartupPath and a string-table
			// suffix, so it lives relative to the running program's folder.
			this.savedPinMarkerPath = Application.StartupPath + StringTable.dxdjKx0orZx(511678);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static SealCertificateProvider()
		{
			// Runs once before first use of the class, so LoadSavedPin (a static method) can read
			// RegistryPath without an instance.
			SealCertificateProvider.RegistryPath = StringTable.dxdjKx0orZx(527412);
		}
	}
}
