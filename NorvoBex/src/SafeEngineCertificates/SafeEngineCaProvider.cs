/*
 * Connects a SafeEngine ActiveX control to the NorvoBex.CommonCA contract, so the host can sign,
 * verify, seal and open envelopes, and read certificate details from a plugged-in device. CAInit
 * creates the control on an unseen Form and opens a session without a PIN. CertInit then fills
 * signCert and encryptCert from the device's certificate list, and the detail getters and
 * GetEncryptSK read those fields. SignData and GetDecryptSK first call EnsureLoggedIn, which takes
 * a PIN from SetPin, from the registry or from a PinDialog and opens a PIN session.
 * DataVerifyOnServer posts to a configured URL through PostRequest, and CAClose drops the control
 * and clears the cached certificates and PINs.
 */
using CaContracts;
using PinDialogs;
using SealServiceClientLib;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows.Forms;
using AxSAFEENGINECOMLib;
namespace SafeEngineCertificates
{
	internal class SafeEngineCaProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Target URL for DataVerifyOnServer. It is read again from the app settings on every call,
		/// so the constructor's empty value only lasts until the first call.
		/// </summary>
		private string verifyUrl;

		/// <summary>
		/// Two form values sent by DataVerifyOnServer. Each is read from the app settings, or falls
		/// back to a fixed default when the setting is missing or empty.
		/// </summary>
		private string verifySetting1;

		private string verifySetting2;

		/// <summary>
		/// Two-entry array built in the constructor and returned unchanged by GetProgID.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Shared control created lazily by CAInit or DataVerify and set to null by CAClose.
		/// Methods that dereference it while it is null throw, and their catch blocks log the error
		/// and return an empty or failure value.
		/// </summary>
		private AxSafeEngineCtl safeEngine;

		/// <summary>
		/// Sign and encryption certificate strings taken from the device list by CertInit. They
		/// stay empty until CertInit succeeds, and CAClose clears them again.
		/// </summary>
		private string signCert;

		private string encryptCert;

		/// <summary>
		/// Device type and parameter passed to every PIN session and to the device serial query.
		/// They are set once in the constructor.
		/// </summary>
		private int deviceType;

		private string deviceParam;

		/// <summary>
		/// PIN that last opened a session, tried first by EnsureLoggedIn. It is cleared on every
		/// failed or cancelled login.
		/// </summary>
		private string currentPin;

		/// <summary>
		/// Preset PIN and its companion value from SetPin. A non-empty presetPin replaces
		/// currentPin each time EnsureLoggedIn runs.
		/// </summary>
		private string presetPin;

		private string presetPinExtra;

		/// <summary>
		/// Registry subkey under HKEY_CURRENT_USER that LoadSavedPin reads; it is set by the static
		/// constructor.
		/// </summary>
		public static string registryPath;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 261;
		}

		/// <summary>
		/// Opens a device session with the given PIN. It reports success only when the control's
		/// ErrorCode is 0 afterwards.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool TryOpenSession(string pin)
		{
			safeEngine.ESE_InitialSession(deviceType, deviceParam, pin, 0, 2, "", "");
			if (safeEngine.ErrorCode == 0)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Makes sure a PIN session is open before a private-key operation and returns whether it
		/// is. It tries, in order: the preset PIN, the current PIN, and a PIN from the registry
		/// when currentPin is empty and the executable path contains a fixed string. If none of
		/// these works, the user is prompted once. Every failure path clears currentPin, so the
		/// next call starts again from the preset or prompt.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool EnsureLoggedIn()
		{
			try
			{
				string pin = "";
				// A null presetPin also passes this test and sets currentPin to null. The null
				// check below then sends control to the dialog path.
				if (presetPin != "")
				{
					currentPin = presetPin;
				}
				if (currentPin == "" && Application.ExecutablePath.Contains(StringTable.StringTable.GetString2(1773932)))
				{
					// The registry value is keyed and decrypted by the device serial number, so
					// this path needs GetDeviceNum to succeed.
					pin = LoadSavedPin(GetDeviceNum());
					currentPin = pin;
				}
				if (currentPin != "" && currentPin != null)
				{
					// A known PIN that no longer opens a session is not reused. The user gets a
					// single dialog attempt instead.
					if (!TryOpenSession(currentPin))
					{
						PinDialog dialog = new PinDialog();
						dialog.ShowDialog();
						pin = dialog.GetPin();
						// The dialog's exit value is compared with a fixed string to detect
						// cancelling. That case returns false without showing a message, unlike an
						// empty PIN or a rejected PIN.
						if (dialog.exit == StringTable.StringTable.GetString2(93762))
						{
							currentPin = "";
							return false;
						}
						if (pin == "")
						{
							currentPin = "";
							MessageBox.Show(StringTable.StringTable.GetString2(1365702));
							return false;
						}
						if (TryOpenSession(pin))
						{
							currentPin = pin;
							return true;
						}
						currentPin = "";
						MessageBox.Show(StringTable.StringTable.GetString2(1365728));
						return false;
					}
					return true;
				}
				// Reached when no PIN is known at all. It uses the same single-prompt handling as
				// above.
				PinDialog dialog2 = new PinDialog();
				dialog2.ShowDialog();
				pin = dialog2.GetPin();
				if (dialog2.exit == StringTable.StringTable.GetString2(93762))
				{
					currentPin = "";
					return false;
				}
				if (pin == "")
				{
					currentPin = "";
					MessageBox.Show(StringTable.StringTable.GetString2(1365702));
					return false;
				}
				if (TryOpenSession(pin))
				{
					currentPin = pin;
					return true;
				}
				currentPin = "";
				MessageBox.Show(StringTable.StringTable.GetString2(1365728));
				return false;
			}
			catch (Exception)
			{
				currentPin = "";
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		/// <summary>
		/// Creates the control if needed and opens a session with device type 2 and an empty PIN.
		/// It returns 1 when that session opens and 0 otherwise, including on an exception, which
		/// is logged. The option argument is not used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int option)
		{
			try
			{
				// Preset PINs are cleared on every init. currentPin is cleared only when the
				// executable path contains a fixed string, so elsewhere a PIN accepted earlier
				// survives re-initialisation.
				presetPinExtra = "";
				presetPin = "";
				if (Application.ExecutablePath.Contains(StringTable.StringTable.GetString2(1773972)))
				{
					currentPin = "";
				}
				if (safeEngine == null)
				{
					// The AxHost wrapper is added to a Form's controls between BeginInit and
					// EndInit so the ActiveX control is sited in a container before any ESE call.
					// The Form is never shown.
					safeEngine = new AxSafeEngineCtl();
					Form form = new Form();
					((System.ComponentModel.ISupportInitialize)safeEngine).BeginInit();
					form.Controls.Add(safeEngine);
					((System.ComponentModel.ISupportInitialize)safeEngine).EndInit();
				}
				safeEngine.ESE_InitialSession(2, "", "", 0, 2, "", "");
				if (safeEngine.ErrorCode == 0)
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1773998) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Only the reference is dropped; the control is not disposed here. DataVerify can recreate
		/// it, while methods such as SignData need CAInit to run again.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			safeEngine = null;
			signCert = "";
			encryptCert = "";
			presetPinExtra = "";
			presetPin = "";
			currentPin = "";
		}

		/// <summary>
		/// Reads the device certificate list and splits it in two at the first occurrence of a
		/// fixed separator string. Each half is parsed as a JSON object, and one named field from
		/// each becomes signCert and encryptCert. Square brackets are first turned into spaces, so
		/// the list's array brackets do not reach the JSON parser. It returns 1 when ErrorCode is 0
		/// after parsing, and 0 on an exception, for example a missing separator making Substring
		/// throw.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int option, string param1, string param2)
		{
			try
			{
				string certList = safeEngine.ESE_ListCertInPlugDevice(3);
				certList = certList.Replace('[', ' ').Replace(']', ' ');
				// The first half is the text before the separator, with a fixed suffix appended so
				// it parses as a complete object.
				string certJson = certList.Substring(0, certList.IndexOf(StringTable.StringTable.GetString2(1774062))) + StringTable.StringTable.GetString2(1184);
				Newtonsoft.Json.Linq.JObject certEntry = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(certJson);
				signCert = ((object)certEntry[StringTable.StringTable.GetString2(1271248)]).ToString();
				// With list length n, separator index i and suffix length s, the second half
				// starts at i+2 and takes n-(i+s)-2 characters. For n=100 and i=40 it starts at 42
				// and takes 58-s characters.
				certJson = certList.Substring(certList.IndexOf(StringTable.StringTable.GetString2(1774062)) + 2, certList.Length - certJson.Length - 2);
				certEntry = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(certJson);
				encryptCert = ((object)certEntry[StringTable.StringTable.GetString2(1271248)]).ToString();
				if (safeEngine.ErrorCode == 0)
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774072) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Returns control detail 2 of the sign certificate, or "" if the control call throws. Like
		/// the getters below, it reads signCert, so CertInit must have run first.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				return safeEngine.ESE_GetCertDetail(signCert, 2);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774106) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				return safeEngine.ESE_GetCertDetail(signCert, 17);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774144) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Reformats the first eight characters of detail 12 as 4+2+2 characters joined by a fixed
		/// separator. For example, "abcdefgh..." becomes "abcd", separator, "ef", separator, "gh".
		/// Anything shorter than eight characters makes Substring throw, and the method then
		/// returns "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				string validDate = safeEngine.ESE_GetCertDetail(signCert, 12).Substring(0, 8);
				string yearPart = validDate.Substring(0, 4) + StringTable.StringTable.GetString2(68788);
				string monthPart = validDate.Substring(4, 2) + StringTable.StringTable.GetString2(68788);
				string dayPart = validDate.Substring(6, 2);
				return yearPart + monthPart + dayPart;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774184) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// The name argument is ignored; the method always returns detail 8 of the sign
		/// certificate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string name)
		{
			try
			{
				return safeEngine.ESE_GetCertDetail(signCert, 8);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774226) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Joins the two values stored by SetPin with a fixed separator. It does not include
		/// currentPin.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetPin()
		{
			return presetPin + StringTable.StringTable.GetString2(1586260) + presetPinExtra;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void SetPin(string pin, string pinExtra)
		{
			presetPin = pin;
			presetPinExtra = pinExtra;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				return signCert;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774268) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Signs data under a PIN session using a fixed algorithm string, then clears the session
		/// and reopens the PIN-less one that CAInit uses. This means each signature needs
		/// EnsureLoggedIn again, which usually reuses currentPin without prompting. The mode
		/// argument is ignored. A failed login or an exception returns "", and the log entry then
		/// includes the input data.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short mode)
		{
			try
			{
				if (!EnsureLoggedIn())
				{
					return "";
				}
				string result = safeEngine.ESE_SignData(data, StringTable.StringTable.GetString2(81524));
				safeEngine.ESE_ClearSession();
				safeEngine.ESE_InitialSession(2, "", "", 0, 2, "", "");
				return result;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774312) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				return "";
			}
		}

		/// <summary>
		/// Verifies a signature locally and returns one of two fixed result strings: 11324 when
		/// ErrorCode is 0 after ESE_VerifySignData, and 69826 otherwise. Unlike the other methods,
		/// it creates the control and opens its PIN-less session itself when none exists, so it
		/// works without CAInit. The four option arguments are ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signValue, string certValue, short option1, string option2, short option3, short option4)
		{
			try
			{
				if (safeEngine == null)
				{
					safeEngine = new AxSafeEngineCtl();
					Form form = new Form();
					((System.ComponentModel.ISupportInitialize)safeEngine).BeginInit();
					form.Controls.Add(safeEngine);
					((System.ComponentModel.ISupportInitialize)safeEngine).EndInit();
					safeEngine.ESE_InitialSession(2, "", "", 0, 2, "", "");
					if (safeEngine.ErrorCode != 0)
					{
						return StringTable.StringTable.GetString2(69826);
					}
				}
				safeEngine.ESE_VerifySignData(data, StringTable.StringTable.GetString2(81524), certValue, signValue);
				if (safeEngine.ErrorCode == 0)
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774340) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + signValue + StringTable.StringTable.GetString2(94796) + certValue);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		/// <summary>
		/// Sends the signature, data and certificate, each URL-encoded as UTF-8, as one form body
		/// to the configured URL. It then reads one field of the JSON reply. The method returns the
		/// failure string 69826 only when that field equals it or an exception occurs; any other
		/// field value yields the success string. A null reply from PostRequest, or a reply without
		/// the field, throws during parsing and so ends as failure.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string signValue, string certValue)
		{
			try
			{
				verifyUrl = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
				verifySetting1 = (string.IsNullOrEmpty(ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1774368)]) ? StringTable.StringTable.GetString2(1774402) : ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1774368)]);
				verifySetting2 = (string.IsNullOrEmpty(ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1774420)]) ? StringTable.StringTable.GetString2(950996) : ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1774420)]);
				// Encoding each value before concatenation stops characters such as '&' or '='
				// inside signatures or data from splitting the form fields.
				signValue = HttpUtility.UrlEncode(signValue, Encoding.UTF8);
				data = HttpUtility.UrlEncode(data, Encoding.UTF8);
				certValue = HttpUtility.UrlEncode(certValue, Encoding.UTF8);
				string body = StringTable.StringTable.GetString2(1774452) + verifySetting1 + StringTable.StringTable.GetString2(1774472) + verifySetting2 + StringTable.StringTable.GetString2(1176868) + signValue + StringTable.StringTable.GetString2(1774492) + data + StringTable.StringTable.GetString2(1774546) + certValue;
				if (Newtonsoft.Json.Linq.JObject.Parse(PostRequest(verifyUrl, body, StringTable.StringTable.GetString2(1176954)))[StringTable.StringTable.GetString2(1594662)].ToString() == StringTable.StringTable.GetString2(69826))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774570) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774610) + ex.StackTrace);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				return encryptCert;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774646) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Seals data in an SM2 envelope using two fixed parameter strings. If certFilePath names
		/// an existing file, its text is the recipient certificate after four fixed substrings are
		/// removed. Otherwise the cached encryptCert from CertInit is used, and File.Exists returns
		/// false for a null path, so that case also takes the cached certificate. Any exception is
		/// logged and yields "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string certFilePath)
		{
			string encryptedSK = "";
			if (File.Exists(certFilePath))
			{
				try
				{
					ShowLog(StringTable.StringTable.GetString2(1774690));
					// The removed substrings are fixed strings taken out before the certificate
					// text is passed to ESE_Envelope_SM2.
					string encryptCertContent = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
					encryptCertContent = encryptCertContent.Replace(StringTable.StringTable.GetString2(80340), "");
					encryptCertContent = encryptCertContent.Replace(StringTable.StringTable.GetString2(80346), "");
					encryptedSK = safeEngine.ESE_Envelope_SM2(data, StringTable.StringTable.GetString2(1774724), StringTable.StringTable.GetString2(1774766), encryptCertContent);
				}
				catch (Exception ex)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774812) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
					return "";
				}
			}
			else
			{
				try
				{
					ShowLog(StringTable.StringTable.GetString2(1774848));
					encryptedSK = safeEngine.ESE_Envelope_SM2(data, StringTable.StringTable.GetString2(1774724), StringTable.StringTable.GetString2(1774766), encryptCert);
				}
				catch (Exception ex2)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774882) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex2.StackTrace);
					return "";
				}
			}
			return encryptedSK;
		}

		/// <summary>
		/// Opening an envelope needs the private key, so a PIN session is required first. There is
		/// no session reset afterwards, unlike SignData.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string envelope)
		{
			try
			{
				if (!EnsureLoggedIn())
				{
					return "";
				}
				return safeEngine.ESE_DecodeEnvelope_SM2(envelope);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1774918) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Builds client-side script text from stored string fragments. It wraps the application
		/// path in two fragments and appends 22 lines that each join a name and a code with the
		/// same separator fragment. appPath stays empty outside a web request.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string appPath = "";
			if (HttpContext.Current != null)
			{
				// DateTime.Now.Millisecond is 0 to 999, so the appended number changes from
				// request to request.
				appPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString();
			}
			script.AppendLine(StringTable.StringTable.GetString2(1774950));
			script.AppendLine(StringTable.StringTable.GetString2(1775098));
			string name1 = StringTable.StringTable.GetString2(1775190);
			string name2 = StringTable.StringTable.GetString2(1775278);
			string name3 = StringTable.StringTable.GetString2(1776026);
			string name4 = StringTable.StringTable.GetString2(1776202);
			string name5 = StringTable.StringTable.GetString2(1776448);
			string name6 = StringTable.StringTable.GetString2(1776610);
			string name7 = StringTable.StringTable.GetString2(1777346);
			string name8 = StringTable.StringTable.GetString2(1780196);
			string name9 = StringTable.StringTable.GetString2(1780630);
			string name10 = StringTable.StringTable.GetString2(1780834);
			string name11 = StringTable.StringTable.GetString2(1781042);
			string name12 = StringTable.StringTable.GetString2(1781180);
			string name13 = StringTable.StringTable.GetString2(1781324);
			string name14 = StringTable.StringTable.GetString2(1781562);
			string name15 = StringTable.StringTable.GetString2(1781668);
			string name16 = StringTable.StringTable.GetString2(1782150);
			string name17 = StringTable.StringTable.GetString2(1782254);
			string name18 = StringTable.StringTable.GetString2(1783346);
			string name19 = StringTable.StringTable.GetString2(1783702);
			string name20 = StringTable.StringTable.GetString2(1784044);
			string name21 = StringTable.StringTable.GetString2(1784996);
			string name22 = StringTable.StringTable.GetString2(1785124);
			script.AppendLine(StringTable.StringTable.GetString2(1785476));
			script.AppendLine(StringTable.StringTable.GetString2(1785876));
			script.AppendLine(StringTable.StringTable.GetString2(1786222) + appPath + StringTable.StringTable.GetString2(1786378));
			script.AppendLine(StringTable.StringTable.GetString2(1787000));
			script.AppendLine(StringTable.StringTable.GetString2(1787094));
			script.AppendLine(StringTable.StringTable.GetString2(1787706));
			script.AppendLine(StringTable.StringTable.GetString2(1788454));
			script.AppendLine(StringTable.StringTable.GetString2(1788866));
			string code1 = StringTable.StringTable.GetString2(1789410);
			string code2 = StringTable.StringTable.GetString2(1789674);
			string code3 = StringTable.StringTable.GetString2(1791006);
			string code4 = StringTable.StringTable.GetString2(1792242);
			string code5 = StringTable.StringTable.GetString2(1792684);
			script.AppendLine(StringTable.StringTable.GetString2(1793140));
			string code6 = StringTable.StringTable.GetString2(1793922);
			string code7 = StringTable.StringTable.GetString2(1796122);
			script.AppendLine(StringTable.StringTable.GetString2(1798462));
			// Several code values are empty strings, so their generated lines carry only the name
			// and the surrounding fragments.
			string code8 = "";
			string code9 = StringTable.StringTable.GetString2(1798496);
			string code10 = StringTable.StringTable.GetString2(1798638);
			string code11 = StringTable.StringTable.GetString2(1798800);
			string code12 = StringTable.StringTable.GetString2(1798930);
			string code13 = StringTable.StringTable.GetString2(1799068);
			string code14 = StringTable.StringTable.GetString2(1799188);
			string code15 = StringTable.StringTable.GetString2(1799290);
			string code16 = StringTable.StringTable.GetString2(1782150);
			string code17 = "";
			string code18 = "";
			string code19 = "";
			string code20 = "";
			string code21 = StringTable.StringTable.GetString2(1799464);
			string code22 = "";
			script.AppendLine(StringTable.StringTable.GetString2(1799582));
			script.AppendLine(StringTable.StringTable.GetString2(1799678));
			script.AppendLine(StringTable.StringTable.GetString2(1799972) + appPath + StringTable.StringTable.GetString2(1800382));
			script.AppendLine(StringTable.StringTable.GetString2(1801602));
			script.AppendLine(StringTable.StringTable.GetString2(1801632));
			script.AppendLine(StringTable.StringTable.GetString2(1801836));
			script.AppendLine(StringTable.StringTable.GetString2(1801900) + name1 + StringTable.StringTable.GetString2(1802058) + code1 + StringTable.StringTable.GetString2(1802102));
			script.AppendLine(StringTable.StringTable.GetString2(1802112) + name1 + StringTable.StringTable.GetString2(1802058) + code1 + StringTable.StringTable.GetString2(1802102));
			script.AppendLine(StringTable.StringTable.GetString2(1802296) + name1 + StringTable.StringTable.GetString2(1802058) + code1 + StringTable.StringTable.GetString2(1802102));
			script.AppendLine(StringTable.StringTable.GetString2(1802464) + name2 + StringTable.StringTable.GetString2(1802058) + code2 + StringTable.StringTable.GetString2(1802102));
			script.AppendLine(StringTable.StringTable.GetString2(1802624) + name3 + StringTable.StringTable.GetString2(1802058) + code3 + StringTable.StringTable.GetString2(1802102));
			script.AppendLine(StringTable.StringTable.GetString2(1802874) + name4 + StringTable.StringTable.GetString2(1802058) + code4 + StringTable.StringTable.GetString2(1802102));
			script.AppendLine(StringTable.StringTable.GetString2(1803102) + name5 + StringTable.StringTable.GetString2(1802058) + code5 + StringTable.StringTable.GetString2(1802102));
			script.AppendLine(StringTable.StringTable.GetString2(1803272) + name6 + StringTable.StringTable.GetString2(1802058) + code6 + StringTable.StringTable.GetString2(1802102));
			script.AppendLine(StringTable.StringTable.GetString2(1803442) + name7 + StringTable.StringTable.GetString2(1802058) + code7 + StringTable.StringTable.GetString2(1802102));
			script.AppendLine(StringTable.StringTable.GetString2(1803674) + name8 + StringTable.StringTable.GetString2(1802058) + code8 + StringTable.StringTable.GetString2(1803842));
			script.AppendLine(StringTable.StringTable.GetString2(1803966) + name9 + StringTable.StringTable.GetString2(1802058) + code9 + StringTable.StringTable.GetString2(1804108));
			script.AppendLine(StringTable.StringTable.GetString2(1804214) + name10 + StringTable.StringTable.GetString2(1802058) + code10 + StringTable.StringTable.GetString2(1804358));
			script.AppendLine(StringTable.StringTable.GetString2(1804458) + name11 + StringTable.StringTable.GetString2(1802058) + code11 + StringTable.StringTable.GetString2(1804586));
			script.AppendLine(StringTable.StringTable.GetString2(1804686) + name12 + StringTable.StringTable.GetString2(1802058) + code12 + StringTable.StringTable.GetString2(1804812));
			script.AppendLine(StringTable.StringTable.GetString2(1804918) + name13 + StringTable.StringTable.GetString2(1802058) + code13 + StringTable.StringTable.GetString2(1805048));
			script.AppendLine(StringTable.StringTable.GetString2(1805156) + name14 + StringTable.StringTable.GetString2(1802058) + code14 + StringTable.StringTable.GetString2(1805300));
			script.AppendLine(StringTable.StringTable.GetString2(1805410) + name16 + StringTable.StringTable.GetString2(1802058) + code16 + StringTable.StringTable.GetString2(1805548));
			script.AppendLine(StringTable.StringTable.GetString2(1805646) + name15 + StringTable.StringTable.GetString2(1802058) + code15 + StringTable.StringTable.GetString2(1805784));
			script.AppendLine(StringTable.StringTable.GetString2(1805882) + name17 + StringTable.StringTable.GetString2(1802058) + code17 + StringTable.StringTable.GetString2(1806024));
			script.AppendLine(StringTable.StringTable.GetString2(1806118) + name18 + StringTable.StringTable.GetString2(1802058) + code18 + StringTable.StringTable.GetString2(1806308));
			script.AppendLine(StringTable.StringTable.GetString2(1806386) + name19 + StringTable.StringTable.GetString2(1802058) + code19 + StringTable.StringTable.GetString2(1806524));
			script.AppendLine(StringTable.StringTable.GetString2(1806612) + name20 + StringTable.StringTable.GetString2(1802058) + code20 + StringTable.StringTable.GetString2(1806782));
			script.AppendLine(StringTable.StringTable.GetString2(1806898) + name21 + StringTable.StringTable.GetString2(1802058) + code21 + StringTable.StringTable.GetString2(1807018));
			script.AppendLine(StringTable.StringTable.GetString2(1807120) + name22 + StringTable.StringTable.GetString2(1802058) + code22 + StringTable.StringTable.GetString2(1807282));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(1807370));
			return html;
		}

		/// <summary>
		/// Returns two lines, each joining a fixed prefix, the application path with a suffix, and
		/// a fixed ending. HttpContext.Current is read without a null check, so this must run
		/// inside a web request.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
			string appPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
			script.AppendLine(StringTable.StringTable.GetString2(188918) + appPath + StringTable.StringTable.GetString2(1807586));
			script.AppendLine(StringTable.StringTable.GetString2(188918) + appPath + StringTable.StringTable.GetString2(1807662));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		/// <summary>
		/// Tests a PIN on a separate, temporary control, so the shared control's session is left
		/// untouched. It returns 1 if a session opens, 0 if it is refused, and 2 on an exception.
		/// currentPin takes the given PIN in both the 1 and 0 cases, so EnsureLoggedIn tries that
		/// PIN next.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			AxSafeEngineCtl axSafeEngineCtl = null;
			try
			{
				axSafeEngineCtl = new AxSafeEngineCtl();
				Form form = new Form();
				((System.ComponentModel.ISupportInitialize)axSafeEngineCtl).BeginInit();
				form.Controls.Add(axSafeEngineCtl);
				((System.ComponentModel.ISupportInitialize)axSafeEngineCtl).EndInit();
				axSafeEngineCtl.ESE_InitialSession(deviceType, deviceParam, pin, 0, 2, "", "");
				if (axSafeEngineCtl.ErrorCode == 0)
				{
					currentPin = pin;
					return 1;
				}
				currentPin = pin;
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1807734) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return 2;
			}
			finally
			{
				// Clearing the local only drops this method's reference to the temporary control.
				axSafeEngineCtl = null;
			}
		}

		/// <summary>
		/// Reads the device serial number through a temporary control that has a PIN-less session.
		/// On any exception it returns "". LoadSavedPin uses the result as both the registry value
		/// name and the key source.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			AxSafeEngineCtl axSafeEngineCtl = null;
			try
			{
				axSafeEngineCtl = new AxSafeEngineCtl();
				Form form = new Form();
				((System.ComponentModel.ISupportInitialize)axSafeEngineCtl).BeginInit();
				form.Controls.Add(axSafeEngineCtl);
				((System.ComponentModel.ISupportInitialize)axSafeEngineCtl).EndInit();
				axSafeEngineCtl.ESE_InitialSession(2, "", "", 0, 2, "", "");
				return axSafeEngineCtl.GetDeviceSerialNumber(deviceType, deviceParam);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1807770) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1774032) + ex.StackTrace);
				return "";
			}
			finally
			{
				axSafeEngineCtl = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Returns a new dictionary of three fixed key/value pairs on every call, so callers may
		/// change it without affecting later results.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(1807812)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(1811944)
				}
			};
		}

		/// <summary>
		/// Reads the encrypted PIN stored under registryPath in HKEY_CURRENT_USER and decrypts it
		/// with 3DES. The value name is the device number, and the 8-character key is the device
		/// number right-padded with '0' and cut to eight characters. For example, "12345" gives
		/// "12345000" and "ABCDEFGHIJ" gives "ABCDEFGH". A missing value, a null device number or a
		/// decryption failure all return "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LoadSavedPin(string deviceNumber)
		{
			try
			{
				string encryptedPin = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, registryPath, deviceNumber);
				if (encryptedPin != "")
				{
					return NorvoBex.ComFunction.Decrypt3DES(encryptedPin, deviceNumber.PadRight(8, '0').Substring(0, 8));
				}
				return "";
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// Returns the named value as a string, or "" when the subkey is missing or the value is
		/// absent. GetValue returns null in that case, and the ToString exception is swallowed.
		/// OpenSubKey sits outside the try, so an exception it raises reaches the caller, where
		/// LoadSavedPin catches it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ReadRegistryValue(Microsoft.Win32.RegistryKey root, string subKey, string valueName)
		{
			string result = "";
			Microsoft.Win32.RegistryKey registryKey = root.OpenSubKey(subKey, writable: true);
			if (registryKey != null)
			{
				try
				{
					result = registryKey.GetValue(valueName).ToString();
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		/// <summary>
		/// Sends body in a single request with a 10-second timeout and returns the reply text, or
		/// null after logging any exception at Debug level. The default content type depends on
		/// whether the body is empty, and a non-empty contentType argument replaces it.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string PostRequest(string url, string body, string contentType = "")
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				request.Method = StringTable.StringTable.GetString2(82436);
				request.Timeout = 10000;
				if (string.IsNullOrEmpty(body))
				{
					request.ContentType = StringTable.StringTable.GetString2(1270608);
				}
				else
				{
					request.ContentType = StringTable.StringTable.GetString2(1812636);
				}
				if (!string.IsNullOrEmpty(contentType))
				{
					request.ContentType = contentType;
				}
				// The length is the UTF-8 byte count, which matches what the StreamWriter writes,
				// since its default encoding is UTF-8 without a byte-order mark. A null body
				// throws here and ends as a null result.
				request.ContentLength = Encoding.UTF8.GetBytes(body).Length;
				StreamWriter requestWriter = new StreamWriter(request.GetRequestStream());
				requestWriter.Write(body);
				requestWriter.Flush();
				requestWriter.Close();
				HttpWebResponse response = (HttpWebResponse)request.GetResponse();
				// The ContentEncoding header is used as the charset name for decoding, with a
				// fixed fallback when it is missing. An unknown name makes Encoding.GetEncoding
				// throw, which also ends as null.
				string contentEncoding = response.ContentEncoding;
				if (contentEncoding == null || contentEncoding.Length < 1)
				{
					contentEncoding = StringTable.StringTable.GetString2(1270678);
				}
				string result = new StreamReader(response.GetResponseStream(), Encoding.GetEncoding(contentEncoding)).ReadToEnd();
				response.Close();
				return result;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Debug, ex.ToString());
				return null;
			}
		}

		/// <summary>
		/// Sets every string field to a non-null value, so the equality checks elsewhere start from
		/// empty strings. It also fixes the device type and parameter used for PIN sessions and
		/// serial lookups.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SafeEngineCaProvider()
		{
			verifyUrl = "";
			verifySetting1 = "";
			verifySetting2 = "";
			progIds = new string[2]
			{
				StringTable.StringTable.GetString2(0),
				StringTable.StringTable.GetString2(1)
			};
			signCert = "";
			encryptCert = "";
			deviceType = 65577;
			deviceParam = StringTable.StringTable.GetString2(1812700);
			currentPin = "";
			presetPin = "";
			presetPinExtra = "";
		}

		/// <summary>
		/// Sets the shared registry subkey once per process, before any instance or static member
		/// is used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static SafeEngineCaProvider()
		{
			registryPath = StringTable.StringTable.GetString2(370302);
		}
	}
}
