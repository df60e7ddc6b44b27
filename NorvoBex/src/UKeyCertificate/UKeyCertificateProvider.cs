/*
 * Exposes a USB-key certificate through the CommonCA overrides by driving a JIT COM client
 * (jitClient) and, for some calls, a COM component created late-bound from a CLSID. It reads
 * certificate details, signs and verifies data, encrypts and decrypts envelopes, and builds
 * client-side script and markup. Most operations open a session on the shared jitClient with
 * Initialize(initConfig), SetCertChooseType(1) and SetCert, do their work, then call Finalize in a
 * finally block. Certificate details are cached in string fields that start empty, and an empty
 * field means the value has not been loaded yet. CAInit must run before any call that uses
 * jitClient, except CheckCert, which creates the client when it is null.
 */
using System;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows.Forms;
using CaContracts;
using NorvoBex;
using Newtonsoft.Json.Linq;
using JITComVCTKExLib;
using Microsoft.Win32;
using PinDialogs;

namespace UKeyCertificate
{
	internal class UKeyCertificateProvider : NorvoBex.CommonCA {
		/// <summary>
		/// Sets the shared registryKeyPath once per type load; ReadStoredPin reads stored PINs
		/// beneath this path in the current user's hive.
		/// </summary>
		static UKeyCertificateProvider() {
			registryKeyPath = StringTable.StringTable.GetString2(370302);
		}

		/// <summary>
		/// Every cached field starts as "" rather than null, because the getters and the PIN logic
		/// test for emptiness to decide whether to load a value.
		/// </summary>
		public UKeyCertificateProvider() {
			progIds = new string[]{StringTable.StringTable.GetString2(370314), StringTable.StringTable.GetString2(370334)};
			initConfig = StringTable.StringTable.GetString2(2204390);
			userPin = "";
			unitName = "";
			certSerialNumber = "";
			validDate = "";
			certDn = "";
			certContent = "";
			encryptCertContent = "";
		}

		public override int CAType() {
			return 168;
		}

		public override string[] GetProgID() {
			return progIds;
		}

		/// <summary>
		/// Creates the COM client and returns 1; if COM activation throws, it logs the error and
		/// returns 0, leaving jitClient null.
		/// </summary>
		public override int CAInit(int d) {
			int result;
			try {
				jitClient = new JITVCTKExClass();
				result = 1;
			}
			catch (Exception exception) {
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2186758) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Drops the client reference; any later call, other than CheckCert, that dereferences
		/// jitClient will throw until CAInit runs again.
		/// </summary>
		public override void CAClose() {
			jitClient = null;
		}

		/// <summary>
		/// Eagerly fills all cached certificate fields in one session. It returns 1 on success and
		/// 0 when SetCert fails or any call throws. The arguments are not read.
		/// </summary>
		public override int CertInit(int d, string e, string i) {
			try {
				base.ShowLog(StringTable.StringTable.GetString2(2186790));
				jitClient.Initialize(initConfig);
				jitClient.SetCertChooseType(1);
				// A SetCert result that converts to true is handled as failure here, so a nonzero
				// result aborts with 0 before any field is touched.
				if (Convert.ToBoolean(jitClient.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), ""))) {
					return 0;
				}
				// Runs inside the open session; GetUnitNameFromSubject calls SetCert again on the
				// same client before reading the subject.
				unitName = GetUnitNameFromSubject();
				certSerialNumber = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 2, "").ToLower();
				validDate = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 6, "");
				certDn = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 1, "");
				certContent = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 8, "");
				// Switches the selection to the second certificate selector so that the next
				// GetCertInfo reads that certificate's content into encryptCertContent. Its
				// SetCert result is not checked.
				jitClient.SetCert(StringTable.StringTable.GetString2(308618), "", "", "", StringTable.StringTable.GetString2(353996), "");
				encryptCertContent = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308618), 8, "");
				return 1;
			}
			catch (Exception exception) {
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2186804) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception.StackTrace);
				return 0;
			}
			finally {
				// Finalize runs on every exit, including the early return 0 and the catch path, so
				// each call leaves the client closed.
				jitClient.Finalize();
			}
		}

		/// <summary>
		/// Same sequence as CertInit; GetCertUnitName and GetCertDN use it to fill every cached
		/// field when the one they need is still empty.
		/// </summary>
		private int LoadCertificateInfo() {
			try {
				base.ShowLog(StringTable.StringTable.GetString2(2186790));
				jitClient.Initialize(initConfig);
				jitClient.SetCertChooseType(1);
				if (Convert.ToBoolean(jitClient.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), ""))) {
					return 0;
				}
				unitName = GetUnitNameFromSubject();
				certSerialNumber = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 2, "").ToLower();
				validDate = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 6, "");
				certDn = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 1, "");
				certContent = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 8, "");
				jitClient.SetCert(StringTable.StringTable.GetString2(308618), "", "", "", StringTable.StringTable.GetString2(353996), "");
				encryptCertContent = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308618), 8, "");
				return 1;
			}
			catch (Exception exception) {
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2186804) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception.StackTrace);
				return 0;
			}
			finally {
				jitClient.Finalize();
			}
		}

		/// <summary>
		/// Returns the cached serial, loading it in its own session when empty. On any exception it
		/// returns "" and leaves the cache unchanged, so the next call tries again.
		/// </summary>
		public override string GetCertSN() {
			try {
				if (string.IsNullOrEmpty(certSerialNumber)) {
					jitClient.Initialize(initConfig);
					jitClient.SetCertChooseType(1);
					jitClient.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "");
					certSerialNumber = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 2, "").ToLower();
				}
				return certSerialNumber;
			}
			catch {
				return "";
			}
			finally {
				jitClient.Finalize();
			}
		}

		/// <summary>
		/// Extracts a unit name from the subject text that GetCertInfo returns with argument 0. It
		/// finds one of two markers, skips a fixed number of characters past the marker's start and
		/// takes the text up to the next comma. It returns "" when SetCert fails or on error.
		/// </summary>
		private string GetUnitNameFromSubject() {
			string subjectUnitName;
			try {
				if (!Convert.ToBoolean(jitClient.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), ""))) {
					object certInfo = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 0, "");
					// The first marker takes priority; the second is used only when the first is
					// absent.
					if (certInfo.ToString().Contains(StringTable.StringTable.GetString2(293046))) {
						// Example: if the marker starts at index 10, start is 12, and for text
						// continuing "…Sales,…" at that point the result is "Sales".
						int start = certInfo.ToString().IndexOf(StringTable.StringTable.GetString2(293046)) + 2;
						subjectUnitName = certInfo.ToString().Substring(start).Split(new char[]{ ','})[0];
					}
					else {
						int start = certInfo.ToString().IndexOf(StringTable.StringTable.GetString2(501734)) + 3;
						subjectUnitName = certInfo.ToString().Substring(start).Split(new char[]{ ','})[0];
					}
				}
				else {
					subjectUnitName = "";
				}
			}
			catch (Exception exception) {
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2186840) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception.StackTrace);
				subjectUnitName = "";
			}
			return subjectUnitName;
		}

		/// <summary>
		/// Lazy getter: it triggers a full LoadCertificateInfo only when unitName is empty, and
		/// logs the value it returns, which is "" if loading failed.
		/// </summary>
		public override string GetCertUnitName() {
			if (string.IsNullOrEmpty(unitName)) {
				LoadCertificateInfo();
			}
			base.WriteLog(CABase.LogLevel.Info, StringTable.StringTable.GetString2(2186882) + unitName);
			return unitName;
		}

		/// <summary>
		/// Lazy getter for the validity string. Unlike the other getters, it lower-cases the value
		/// it loads itself, while CertInit stores it as returned.
		/// </summary>
		public override string GetCertValidDate() {
			if (string.IsNullOrEmpty(validDate)) {
				jitClient.Initialize(initConfig);
				jitClient.SetCertChooseType(1);
				jitClient.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "");
				validDate = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 6, "").ToLower();
			}
			return validDate;
		}

		/// <summary>
		/// The parameter is not read; the cached DN is filled through LoadCertificateInfo on first
		/// use.
		/// </summary>
		public override string GetCertDN(string d) {
			if (string.IsNullOrEmpty(certDn)) {
				LoadCertificateInfo();
			}
			return certDn;
		}

		/// <summary>
		/// Lazy getter for the certificate content from the first selector; it returns "" on error
		/// without caching the failure.
		/// </summary>
		public override string GetCertConext() {
			try {
				if (string.IsNullOrEmpty(certContent)) {
					jitClient.Initialize(initConfig);
					jitClient.SetCertChooseType(1);
					jitClient.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "");
					certContent = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 8, "");
				}
				return certContent;
			}
			catch {
				return "";
			}
			finally {
				jitClient.Finalize();
			}
		}

		/// <summary>
		/// Returns "" when the subkey does not exist or the value cannot be read; a missing value
		/// makes ToString throw, and the empty catch turns that into "".
		/// </summary>
		public static string ReadRegistryValue(RegistryKey rootKey, string subKeyPath, string valueName) {
			string registryValue = "";
			// The subkey is opened with write access even though it is only read.
			RegistryKey registryKey = rootKey.OpenSubKey(subKeyPath, true);
			if (registryKey != null) {
				try {
					registryValue = registryKey.GetValue(valueName).ToString();
				}
				catch (Exception) {
				}
			}
			return registryValue;
		}

		/// <summary>
		/// Resolves the PIN once and caches it. It first looks for a stored PIN when a file exists
		/// under the application start-up folder, then falls back to a modal PinDialog if the
		/// result is still empty.
		/// </summary>
		public string GetUserPin() {
			try {
				if (userPin == "") {
					if (File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(210056))) {
						string deviceNum = GetDeviceNum();
						// GetDeviceNum rethrows on failure, and the outer catch turns that into
						// ""; this check covers a null device number.
						if (deviceNum == null) {
							return "";
						}
						userPin = UKeyCertificateProvider.ReadStoredPin(deviceNum);
					}
					// Reached both when the file is absent and when the registry held no usable
					// PIN, so the dialog is the last source.
					if (userPin == "") {
						PinDialog pinDialog = new PinDialog();
						pinDialog.ShowDialog();
						userPin = pinDialog.GetPin();
					}
				}
				return userPin;
			}
			catch (Exception) {
				return "";
			}
		}

		/// <summary>
		/// Looks up the encrypted PIN under registryKeyPath using the device number as the value
		/// name, then decrypts it. Any failure gives "".
		/// </summary>
		public static string ReadStoredPin(string deviceNum) {
			try {
				string storedValue = UKeyCertificateProvider.ReadRegistryValue(Registry.CurrentUser, registryKeyPath, deviceNum);
				if (storedValue != "") {
					// The key is the device number right-padded with '0' and cut to 8 characters:
					// "A1B2" becomes "A1B20000", and "1234567890" becomes "12345678".
					return ComFunction.Decrypt3DES(storedValue, deviceNum.PadRight(8, '0').Substring(0, 8));
				}
				return "";
			}
			catch (Exception) {
				return "";
			}
		}

		/// <summary>
		/// Produces a detached signature over d with the first selector's certificate; it returns
		/// "" on failure and logs d.
		/// </summary>
		public override string SignData(string d, short e) {
			try {
				jitClient.Initialize(initConfig);
				jitClient.SetCertChooseType(1);
				jitClient.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), "");
				// The PIN is submitted only when one is cached and it differs from one excluded
				// value; otherwise signing proceeds without SetPinCode.
				if (userPin != "" && userPin != StringTable.StringTable.GetString2(831296)) {
					// Any result other than the expected code clears the cached PIN, so the next
					// GetUserPin will read or prompt for it again.
					if (jitClient.SetPinCode(userPin).ToString() != StringTable.StringTable.GetString2(69826)) {
						userPin = "";
					}
				}
				return jitClient.DetachSignStr("", d).ToString();
			}
			catch (Exception exception) {
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2186924) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception.StackTrace + StringTable.StringTable.GetString2(94638) + d);
				return "";
			}
			finally {
				jitClient.Finalize();
			}
		}

		/// <summary>
		/// Verifies signature i against data d. A client result equal to GetString2(69826) is
		/// mapped to GetString2(11324), and any other result is mapped to GetString2(69826). An
		/// exception gives "".
		/// </summary>
		public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as) {
			try {
				jitClient.Initialize(initConfig);
				if (jitClient.VerifyDetachedSignStr(i, d).ToString() == StringTable.StringTable.GetString2(69826)) {
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception exception) {
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2186950) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
				return "";
			}
			finally {
				jitClient.Finalize();
			}
		}

		/// <summary>
		/// The outcome depends only on whether the configured app setting is empty: empty gives
		/// GetString2(11324), and a non-empty setting gives GetString2(69826).
		/// </summary>
		public override string DataVerifyOnServer(string d, string e, string i) {
			base.WriteLog(CABase.LogLevel.Info, StringTable.StringTable.GetString2(2186976));
			if (string.IsNullOrEmpty(ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2187068)])) {
				return StringTable.StringTable.GetString2(11324);
			}
			return StringTable.StringTable.GetString2(69826);
		}

		/// <summary>
		/// Lazy getter for the second selector's certificate content, the same value CertInit
		/// stores in encryptCertContent.
		/// </summary>
		public override string GetCertEncrypt() {
			try {
				if (string.IsNullOrEmpty(encryptCertContent)) {
					jitClient.Initialize(initConfig);
					jitClient.SetCertChooseType(1);
					jitClient.SetCert(StringTable.StringTable.GetString2(308618), "", "", "", StringTable.StringTable.GetString2(353996), "");
					encryptCertContent = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308618), 8, "");
				}
				return encryptCertContent;
			}
			catch {
				return "";
			}
			finally {
				jitClient.Finalize();
			}
		}

		/// <summary>
		/// Envelope-encrypts d by one of two routes. If e names an existing file, the certificate
		/// in that file is used through the late-bound COM component. Otherwise the jitClient is
		/// used with the second selector's certificate.
		/// </summary>
		public override string GetEncryptSK(string d, string e) {
			string str1 = StringTable.StringTable.GetString2(69826);
			string algorithmName = StringTable.StringTable.GetString2(2187104);
			string str3 = StringTable.StringTable.GetString2(69826);
			string str4 = "";
			// The file branch returns from inside its own try, so the jitClient session and its
			// finally below are never entered on this route.
			if (File.Exists(e)) {
				base.ShowLog(StringTable.StringTable.GetString2(2187122));
				try {
					object certComponent = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(353840))));
					certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, certComponent, new object[]{initConfig});
					// Four substrings are removed from the file text before it is parsed, and the
					// same stripped text is later passed to the encryption call.
					string certFileContent = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
					certFileContent = certFileContent.Replace(StringTable.StringTable.GetString2(80340), "");
					certFileContent = certFileContent.Replace(StringTable.StringTable.GetString2(80346), "");
					// The public-key OID friendly name selects the algorithm argument; when it
					// matches the compared name after upper-casing, algorithmName is replaced.
					string keyAlgorithm = (new X509Certificate2(Encoding.UTF8.GetBytes(certFileContent))).PublicKey.Oid.FriendlyName.ToString();
					if (string.Equals(StringTable.StringTable.GetString2(94812), keyAlgorithm.ToUpper())) {
						algorithmName = StringTable.StringTable.GetString2(2187154);
					}
					// The six arguments are passed positionally as the certificate text, the data,
					// str1, the algorithm, an empty string and str3.
					return certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(2187182), BindingFlags.InvokeMethod, null, certComponent, new object[]{certFileContent, d, str1, algorithmName, str4, str3}).ToString();
				}
				catch (Exception exception) {
					base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2187220) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception.StackTrace);
					return "";
				}
			}
			base.ShowLog(StringTable.StringTable.GetString2(2187254));
			try {
				jitClient.Initialize(initConfig);
				jitClient.SetCertChooseType(1);
				// As in CertInit, a SetCert result that converts to true is handled as failure and
				// yields "".
				if (Convert.ToBoolean(jitClient.SetCert(StringTable.StringTable.GetString2(308618), "", "", "", StringTable.StringTable.GetString2(353996), ""))) {
					return "";
				}
				return jitClient.EncryptEnvelopStr("", d);
			}
			catch (Exception exception1) {
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2187286) + exception1.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception1.StackTrace);
				return "";
			}
			finally {
				jitClient.Finalize();
			}
		}

		/// <summary>
		/// Decrypts envelope d with the first selector's certificate and returns the recovered
		/// data, or "" when decryption does not return the expected code or an exception occurs.
		/// </summary>
		public override string GetDecryptSK(string d) {
			try {
				jitClient.Initialize(initConfig);
				jitClient.SetCertChooseType(1);
				// Unlike the other SetCert calls, the fifth argument here is empty.
				jitClient.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", "", "");
				if (userPin != "" && userPin != StringTable.StringTable.GetString2(831296)) {
					if (jitClient.SetPinCode(userPin).ToString() != StringTable.StringTable.GetString2(69826)) {
						userPin = "";
					}
				}
				// GetData is read only after DecryptEnvelop reports the expected code; the
				// decrypted content comes from that second call.
				if (jitClient.DecryptEnvelop(d).ToString() == StringTable.StringTable.GetString2(69826)) {
					return jitClient.GetData().ToString();
				}
				return "";
			}
			catch (Exception exception) {
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2187320) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception.StackTrace);
				return "";
			}
			finally {
				jitClient.Finalize();
			}
		}

		/// <summary>
		/// Builds the client script line by line from the string table and inserts applicationPath
		/// into two lines. HttpContext.Current must be non-null, so this only works during a web
		/// request.
		/// </summary>
		public override StringBuilder EpClientJS() {
			StringBuilder script = new StringBuilder();
			// The current millisecond (0–999) is embedded between two table strings, so the path
			// usually differs between calls.
			string applicationPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
			script.AppendLine(StringTable.StringTable.GetString2(2187354));
			script.AppendLine(StringTable.StringTable.GetString2(2187610));
			script.AppendLine(StringTable.StringTable.GetString2(2188052));
			script.AppendLine(StringTable.StringTable.GetString2(2189726));
			script.AppendLine(StringTable.StringTable.GetString2(2190122));
			script.AppendLine(StringTable.StringTable.GetString2(2191238));
			script.AppendLine(StringTable.StringTable.GetString2(2192380));
			script.AppendLine(StringTable.StringTable.GetString2(2193558));
			script.AppendLine(StringTable.StringTable.GetString2(2194776));
			script.AppendLine(StringTable.StringTable.GetString2(360848));
			script.AppendLine(StringTable.StringTable.GetString2(2195324));
			script.AppendLine(StringTable.StringTable.GetString2(2195798));
			script.AppendLine(StringTable.StringTable.GetString2(2196112) + applicationPath + StringTable.StringTable.GetString2(2196942));
			script.AppendLine(StringTable.StringTable.GetString2(2197680));
			script.AppendLine(StringTable.StringTable.GetString2(2198132));
			script.AppendLine(StringTable.StringTable.GetString2(2199114) + applicationPath + StringTable.StringTable.GetString2(2199506));
			script.AppendLine(StringTable.StringTable.GetString2(2200684));
			script.AppendLine(StringTable.StringTable.GetString2(2201980));
			script.AppendLine(StringTable.StringTable.GetString2(2202948));
			script.AppendLine(StringTable.StringTable.GetString2(645250));
			script.AppendLine(StringTable.StringTable.GetString2(2203688));
			script.AppendLine(StringTable.StringTable.GetString2(646490));
			script.AppendLine(StringTable.StringTable.GetString2(2203816));
			return script;
		}

		/// <summary>
		/// Returns three fixed lines of markup from the string table.
		/// </summary>
		public override StringBuilder EpClientObj() {
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(368786));
			html.AppendLine(StringTable.StringTable.GetString2(2204096));
			html.AppendLine(StringTable.StringTable.GetString2(104472));
			return html;
		}

		public override string EpClientAxdName() {
			return "";
		}

		public override string ZhengShuType() {
			return StringTable.StringTable.GetString2(69820);
		}

		public override StringBuilder EpClientJS4JS() {
			return new StringBuilder();
		}

		/// <summary>
		/// Every PIN passes this check, because it always returns 1 without inspecting d.
		/// </summary>
		public override int CheckUserPin(string d) {
			return 1;
		}

		public override int GetCerType() {
			return 1;
		}

		/// <summary>
		/// Creates the COM component from its CLSID, initializes it with initConfig and calls a
		/// method that returns JSON. The device number is taken from one property of the first
		/// array element. Errors are logged and rethrown.
		/// </summary>
		public override string GetDeviceNum() {
			try {
				object certComponent = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(353840))));
				certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, certComponent, new object[]{initConfig});
				// Throws if the JSON is not an array whose first element is an object, or if that
				// object lacks the property, since ToString is then called on null.
				string deviceNum = JObject.Parse(JArray.Parse(certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(2204320), BindingFlags.InvokeMethod, null, certComponent, null).ToString())[0].ToString())[StringTable.StringTable.GetString2(81956)].ToString();
				// This last call is skipped when parsing throws, because the exception leaves
				// before reaching it.
				certComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(1715202), BindingFlags.InvokeMethod, null, certComponent, null);
				return deviceNum;
			}
			catch (Exception exception) {
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2030892) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception.StackTrace);
				throw;
			}
		}

		/// <summary>
		/// Returns GetString2(11324) only when the first certificate is selected and its subject
		/// contains either marker. Selection failure, absent markers and exceptions all give
		/// GetString2(69826).
		/// </summary>
		public override string CheckCert() {
			try {
				// Lets this method run without CAInit by creating the client on demand.
				if (jitClient == null) {
					jitClient = new JITVCTKExClass();
				}
				jitClient.Initialize(initConfig);
				jitClient.SetCertChooseType(1);
				if (!Convert.ToBoolean(jitClient.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), ""))) {
					string certInfo = jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 0, "");
					if (certInfo.Contains(StringTable.StringTable.GetString2(369300)) || certInfo.Contains(StringTable.StringTable.GetString2(369318))) {
						return StringTable.StringTable.GetString2(11324);
					}
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception) {
				return StringTable.StringTable.GetString2(69826);
			}
			finally {
				jitClient.Finalize();
			}
		}

		/// <summary>
		/// True only when selection succeeds and the subject lacks the first marker that
		/// GetUnitNameFromSubject prefers. Selection failure and errors give false.
		/// </summary>
		public override bool IsPersionalKey() {
			try {
				jitClient.Initialize(initConfig);
				jitClient.SetCertChooseType(1);
				if (Convert.ToBoolean(jitClient.SetCert(StringTable.StringTable.GetString2(308536), "", "", "", StringTable.StringTable.GetString2(353996), ""))) {
					return false;
				}
				if (!jitClient.GetCertInfo(StringTable.StringTable.GetString2(308536), 0, "").ToString().Contains(StringTable.StringTable.GetString2(293046))) {
					return true;
				}
				return false;
			}
			catch (Exception exception) {
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2204350) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2030932) + exception.StackTrace);
				return false;
			}
			finally {
				jitClient.Finalize();
			}
		}

		public override bool NeedRootCheck() {
			return false;
		}

		/// <summary>
		/// Two entries set by the constructor and returned as-is by GetProgID.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Configuration string passed to every Initialize call on both COM objects.
		/// </summary>
		private string initConfig;

		/// <summary>
		/// Cached PIN. "" means not yet obtained or rejected, and it is cleared whenever SetPinCode
		/// returns anything other than the expected code.
		/// </summary>
		private string userPin;

		/// <summary>
		/// Cached certificate fields stay "" until loaded, and a failed load leaves them "" so
		/// later getters retry.
		/// </summary>
		private string unitName;

		private string certSerialNumber;

		private string validDate;

		private string certDn;

		private string certContent;

		private string encryptCertContent;

		/// <summary>
		/// Created by CAInit or CheckCert and set to null by CAClose. Concurrent callers share this
		/// one instance and its session state.
		/// </summary>
		private JITVCTKExClass jitClient;

		/// <summary>
		/// Public and static, so every instance and ReadStoredPin use the same registry path.
		/// </summary>
		public static string registryKeyPath;
	}
}
