/*
 * Adapts a NetONEX certificate component to the NorvoBex CommonCA contract. It picks signing and
 * encryption certificates, reads their fields, signs and verifies data, and seals or opens session
 * keys. The signing certificate (usage filter 32) and the encryption certificate (filter 16) live
 * in fields set by SelectSignCertificate and SelectEncryptCertificate, so CertInit or another
 * selecting call must run before the getters, which otherwise log and return "". Private-key
 * operations go through EnsureUserPin, which caches a PIN in userPin once ValidatePin accepts it:
 * a registry-stored PIN is tried first when a file exists under the startup path, and the user is
 * prompted otherwise. CAClose drops the certificates and the cached PIN.
 */
namespace CertificateCaClient
{
	internal class CertificateAuthorityProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Set to two empty strings by the constructor; GetProgID returns this same array.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Read by GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN, GetCertConext and
		/// SignData; null until a selection runs and again after CAClose.
		/// </summary>
		private NetONEX.CertificateX signCertificate;

		/// <summary>
		/// Used by GetCertEncrypt, GetDecryptSK and the fallback branch of GetEncryptSK.
		/// </summary>
		private NetONEX.CertificateX encryptCertificate;

		/// <summary>
		/// Recreated before each use and cleared by CAClose; it holds no state between calls.
		/// </summary>
		private NetONEX.Base64XClass base64;

		/// <summary>
		/// Cached PIN, where "" means none. EnsureUserPin and CheckUserPin set it on success and
		/// clear it on every rejection; CAClose clears it too.
		/// </summary>
		private string userPin;

		/// <summary>
		/// Built from the caller's Base64 certificate and replaced on every DataVerify call.
		/// </summary>
		private NetONEX.CertificateX verifyCertificate;

		/// <summary>
		/// Subkey under HKEY_CURRENT_USER that ReadPinFromRegistry reads; assigned in the static
		/// constructor.
		/// </summary>
		public static string PinRegistryPath;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 258;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ValidatePin(string d)
		{
			// Both certificates are selected again on every call, so a store where Load does not
			// return 1 shows a selection dialog each time the PIN is checked.
			SelectSignCertificate();
			SelectEncryptCertificate();
			int pinResult = 0;
			// Only the signing certificate's algorithm and PIN are examined; the encryption
			// certificate is selected but not checked.
			string algorithm = signCertificate.Algorithm;
			// A null d passes this test and then throws at the length check, which is outside the
			// try, so the exception goes to the caller.
			if (d == "")
			{
				System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303406));
				return false;
			}
			// Bounds are inclusive: a 3-character PIN is rejected, while lengths 4 and 16 pass on
			// to the device check.
			if (d.Length < 4 || d.Length > 16)
			{
				System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303462));
				return false;
			}
			try
			{
				// Calls the certificate's PIN-check member by name through reflection. Any
				// exception is shown in full in a message box and treated as a rejection.
				pinResult = System.Convert.ToInt32(signCertificate.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(303520), System.Reflection.BindingFlags.InvokeMethod, null, signCertificate, new object[1] { d }));
			}
			catch (System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303542) + ex.ToString());
				return false;
			}
			// Results map as follows: -1 and any positive value reject, and every other value
			// accepts. For example, 0 and -2 both reach the final return true. A positive result
			// is placed between two fixed texts, so 3 gives text + "3" + text.
			if (algorithm == ResourceStrings.StringTable.uxNGTSVKIAB(303594) && pinResult == -1)
			{
				System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303604));
				return false;
			}
			if (algorithm == ResourceStrings.StringTable.uxNGTSVKIAB(303594) && pinResult > 0)
			{
				System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303710) + pinResult + ResourceStrings.StringTable.uxNGTSVKIAB(303774));
				return false;
			}
			if (algorithm != ResourceStrings.StringTable.uxNGTSVKIAB(303594) && pinResult == -1)
			{
				System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303790));
				return false;
			}
			if (algorithm != ResourceStrings.StringTable.uxNGTSVKIAB(303594) && pinResult > 0)
			{
				System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303710) + pinResult + ResourceStrings.StringTable.uxNGTSVKIAB(303774));
				return false;
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool EnsureUserPin()
		{
			// Returns true only after ValidatePin has accepted a PIN, which is then left in
			// userPin; every false path leaves userPin as "".
			try
			{
				string pin = "";
				// When the file exists, the registry PIN for this device replaces userPin, even
				// when it is "" because nothing is stored.
				if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + ResourceStrings.StringTable.uxNGTSVKIAB(90422)))
				{
					string deviceNum = GetDeviceNum();
					pin = ReadPinFromRegistry(deviceNum);
					userPin = pin;
				}
				// A cached PIN is checked again on each call, and that check also re-selects both
				// certificates through ValidatePin.
				if (userPin != "" && userPin != null)
				{
					// The cached PIN failed, so the user gets one prompt; there is no retry loop.
					if (!ValidatePin(userPin))
					{
						PinDialogs.PinEntryDialog dialog = new PinDialogs.PinEntryDialog();
						dialog.ShowDialog();
						pin = dialog.GetPin();
						// A fixed exit value means the dialog was dismissed; the method returns
						// false without a message.
						if (dialog.exit == ResourceStrings.StringTable.uxNGTSVKIAB(303940))
						{
							userPin = "";
							return false;
						}
						if (pin == "")
						{
							userPin = "";
							System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303952));
							return false;
						}
						// On rejection ValidatePin shows its own message, so the user sees that
						// message and then the one below.
						if (ValidatePin(pin))
						{
							userPin = pin;
							return true;
						}
						userPin = "";
						System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303978));
						return false;
					}
					return true;
				}
				// With no cached PIN the same prompt, empty check and validation sequence runs.
				PinDialogs.PinEntryDialog dialog2 = new PinDialogs.PinEntryDialog();
				dialog2.ShowDialog();
				pin = dialog2.GetPin();
				if (dialog2.exit == ResourceStrings.StringTable.uxNGTSVKIAB(303940))
				{
					userPin = "";
					return false;
				}
				if (pin == "")
				{
					userPin = "";
					System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303952));
					return false;
				}
				if (ValidatePin(pin))
				{
					userPin = pin;
					return true;
				}
				userPin = "";
				System.Windows.Forms.MessageBox.Show(ResourceStrings.StringTable.uxNGTSVKIAB(303978));
				return false;
			}
			catch (System.Exception)
			{
				userPin = "";
				return false;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SelectSignCertificate()
		{
			// Filter value 32 chooses the signing certificate; SelectEncryptCertificate is the
			// same except for the value 16.
			NetONEX.CertificateCollectionXClass certificateCollectionXClass = new NetONEX.CertificateCollectionXClass();
			certificateCollectionXClass.CF_KeyUsage = 32;
			certificateCollectionXClass.CryptoInterface = 1;
			// A Load result of exactly 1 takes the first entry with no prompt. Any other result
			// opens the selection dialog, and only a certificate picked there gets Quiet set here.
			if (certificateCollectionXClass.Load() == 1)
			{
				signCertificate = certificateCollectionXClass.GetAt(0);
			}
			else
			{
				signCertificate = certificateCollectionXClass.SelectCertificateDialog();
				signCertificate.Quiet = 1;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SelectEncryptCertificate()
		{
			NetONEX.CertificateCollectionXClass certificateCollectionXClass = new NetONEX.CertificateCollectionXClass();
			certificateCollectionXClass.CF_KeyUsage = 16;
			certificateCollectionXClass.CryptoInterface = 1;
			if (certificateCollectionXClass.Load() == 1)
			{
				encryptCertificate = certificateCollectionXClass.GetAt(0);
			}
			else
			{
				encryptCertificate = certificateCollectionXClass.SelectCertificateDialog();
				encryptCertificate.Quiet = 1;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int deviceType)
		{
			try
			{
				// No setup is done; certificates are selected later, in CertInit.
				return 1;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(348584) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return 0;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// userPin becomes "" rather than null so that the "" checks elsewhere still mean no
			// PIN.
			signCertificate = null;
			encryptCertificate = null;
			base64 = null;
			userPin = "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int ca, string t, string u)
		{
			try
			{
				// The arguments are ignored. Returns 1 once both selections finish, or logs and
				// returns 0 if either throws.
				SelectSignCertificate();
				SelectEncryptCertificate();
				return 1;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(348644) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return 0;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// Before any selection signCertificate is null; the resulting exception is logged
				// here and "" is returned, as in the other getters.
				return signCertificate.SerialNumber;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(348676) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				string unitName = "";
				// For the three fixed issuers, the unit name is what follows the last marker,
				// minus 3 characters. For any other issuer it lies between a 2-character marker
				// and the next separator.
				if (signCertificate.Issuer == ResourceStrings.StringTable.uxNGTSVKIAB(304220) || signCertificate.Issuer == ResourceStrings.StringTable.uxNGTSVKIAB(348712) || signCertificate.Issuer == ResourceStrings.StringTable.uxNGTSVKIAB(348852))
				{
					string unitPart = signCertificate.Subject.Substring(signCertificate.Subject.LastIndexOf(ResourceStrings.StringTable.uxNGTSVKIAB(92352)));
					// Example: a unitPart of "ABCName" (length 7) gives Substring(3, 4) = "Name".
					// A marker that is absent makes Substring(-1) throw, and the catch returns "".
					unitName = unitPart.Substring(3, unitPart.Length - 3);
				}
				else
				{
					string unitPart = signCertificate.Subject.Substring(signCertificate.Subject.IndexOf(ResourceStrings.StringTable.uxNGTSVKIAB(304330)));
					int endIndex = unitPart.IndexOf(ResourceStrings.StringTable.uxNGTSVKIAB(92362));
					// Example: "ABName,..." with the separator at 6 gives Substring(2, 4) =
					// "Name". A missing separator gives a negative length, which throws and yields
					// "".
					unitName = unitPart.Substring(2, endIndex - 2);
				}
				return unitName;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(349006) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				return signCertificate.NotAfterSystemTime;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(349044) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertDN(string a)
		{
			try
			{
				// The argument a is ignored; the issuer of the signing certificate is returned.
				return signCertificate.Issuer;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(349084) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				return signCertificate.Content;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(349124) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignData(string data, short certFlag)
		{
			try
			{
				// EnsureUserPin can replace signCertificate through ValidatePin. Quiet is set on
				// the instance current at this point, while UserPIN goes to the instance current
				// after the check.
				signCertificate.Quiet = 1;
				if (!EnsureUserPin())
				{
					return "";
				}
				signCertificate.UserPIN = userPin;
				// The certFlag argument is unused. On failure the data being signed is written
				// into the error log along with the exception.
				return signCertificate.PKCS1String(data).ToString();
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(349166) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32656) + data);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerify(string signature, string cert, string strData, short cryptoInterface, string algorithm, short hashMethod, short certFlag)
		{
			try
			{
				NetONEX.CertificateCollectionXClass certificateCollectionXClass = new NetONEX.CertificateCollectionXClass();
				// Only cert, signature and strData are used; the interface, algorithm, hash and
				// flag arguments are ignored.
				verifyCertificate = certificateCollectionXClass.CreateCertificateBase64(cert);
				base64 = new NetONEX.Base64XClass();
				// The signature text is passed through EncodeString before PKCS1Verify. A result
				// of 0 selects one string; any other result and every exception return the string
				// DataVerifyOnServer also returns.
				if (verifyCertificate.PKCS1Verify(strData, base64.EncodeString(signature)) == 0)
				{
					return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
				}
				return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(349192) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32818) + signature + ResourceStrings.StringTable.uxNGTSVKIAB(32832) + cert + ResourceStrings.StringTable.uxNGTSVKIAB(32854) + strData);
				return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string certContent, string strData, string SignedStr)
		{
			// Returns the fixed DataVerify non-zero result without looking at any argument.
			return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				return encryptCertificate.Content;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(349218) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string _strPlainText, string _CertContent)
		{
			string encryptedKey = "";
			// _CertContent is used only as a file path. When no such file exists its value is
			// ignored and the locally selected encryption certificate seals instead.
			if (System.IO.File.Exists(_CertContent))
			{
				try
				{
					ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(349260));
					// Four fixed substrings are removed from the file text so that what remains
					// can be passed to CreateCertificateBase64.
					string certText = System.IO.File.ReadAllText(_CertContent).Replace(ResourceStrings.StringTable.uxNGTSVKIAB(752), "").Replace(ResourceStrings.StringTable.uxNGTSVKIAB(810), "");
					certText = certText.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(864), "");
					certText = certText.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(870), "");
					NetONEX.CertificateCollectionXClass certificateCollectionXClass = new NetONEX.CertificateCollectionXClass();
					NetONEX.CertificateX fileCertificate = certificateCollectionXClass.CreateCertificateBase64(certText);
					base64 = new NetONEX.Base64XClass();
					// The plaintext is Base64-encoded before EnvSeal; GetDecryptSK decodes after
					// EnvOpen, so the pair round-trips the original text. Sealing needs no PIN.
					encryptedKey = fileCertificate.EnvSeal(base64.EncodeString(_strPlainText));
				}
				catch (System.Exception ex)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(349292) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
					return "";
				}
			}
			else
			{
				try
				{
					ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(349326));
					// Selection runs again on every call, so it may show a dialog.
					SelectEncryptCertificate();
					base64 = new NetONEX.Base64XClass();
					encryptedKey = encryptCertificate.EnvSeal(base64.EncodeString(_strPlainText));
				}
				catch (System.Exception ex2)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(349358) + ex2.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex2.StackTrace);
					return "";
				}
			}
			return encryptedKey;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string _strCipherText)
		{
			try
			{
				// Opening needs the private key, so the PIN is ensured first; EnsureUserPin also
				// re-selects encryptCertificate through ValidatePin.
				if (!EnsureUserPin())
				{
					return "";
				}
				encryptCertificate.UserPIN = userPin;
				string decryptedKey = encryptCertificate.EnvOpen(_strCipherText);
				base64 = new NetONEX.Base64XClass();
				// Reverses the EncodeString applied in GetEncryptSK before sealing.
				return base64.DecodeString(decryptedKey);
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(349392) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientJS()
		{
			System.Text.StringBuilder script = new System.Text.StringBuilder();
			string requestUrl = "";
			// Outside an ASP.NET request HttpContext.Current is null, and the last script line is
			// built with an empty URL.
			if (System.Web.HttpContext.Current != null)
			{
				// DateTime.Now.Millisecond adds a value from 0 to 999, so successive calls usually
				// produce different URLs.
				requestUrl = System.Web.HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringTable.uxNGTSVKIAB(33814) + System.DateTime.Now.Millisecond;
			}
			// Fixed script lines are appended in this order; only the final line embeds
			// requestUrl, between two fixed fragments.
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(349422));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(365326));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(394942));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(395142));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(395690));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(396124));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(396446));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(396764));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(309964));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(397088));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(311038));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(397582));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(398014));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(398830));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(399292));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(399610));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(400698));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(401020));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(401546));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(401970));
			script.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(318306) + requestUrl + ResourceStrings.StringTable.uxNGTSVKIAB(318462));
			return script;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientObj()
		{
			System.Text.StringBuilder html = new System.Text.StringBuilder();
			html.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(402320));
			return html;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return ResourceStrings.StringTable.uxNGTSVKIAB(13234);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			// Creates a COM object from a fixed CLSID and drives it only by late binding. The
			// creation is outside the try, so a failure there goes to the caller instead of
			// returning 2.
			System.Type typeFromCLSID = System.Type.GetTypeFromCLSID(new System.Guid(ResourceStrings.StringTable.uxNGTSVKIAB(319500)));
			object utility = System.Activator.CreateInstance(typeFromCLSID);
			object certificate = null;
			object collection = null;
			try
			{
				collection = utility.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(319576), System.Reflection.BindingFlags.InvokeMethod, null, utility, new object[0]);
				// Sets two collection properties, the first to 32, the same filter value that
				// SelectSignCertificate uses for signing.
				collection.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(319652), System.Reflection.BindingFlags.SetProperty, null, collection, new object[1] { 32 });
				collection.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(319678), System.Reflection.BindingFlags.SetProperty, null, collection, new object[1] { 2 });
				// A count below 1 returns 0 without changing userPin.
				int count = System.Convert.ToInt32(collection.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(319728), System.Reflection.BindingFlags.InvokeMethod, null, collection, new object[0]).ToString());
				if (count < 1)
				{
					return 0;
				}
				// With exactly one certificate entry 0 is taken; otherwise a different
				// parameterless member supplies the certificate.
				if (count == 1)
				{
					certificate = collection.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(319740), System.Reflection.BindingFlags.InvokeMethod, null, collection, new object[1] { 0 });
				}
				else
				{
					certificate = collection.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(319754), System.Reflection.BindingFlags.InvokeMethod, null, collection, new object[0]);
				}
				certificate.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(319804), System.Reflection.BindingFlags.SetProperty, null, certificate, new object[1] { 1 });
				int pinResult;
				try
				{
					// Calls the same PIN-check member as ValidatePin, but with no empty or length
					// checks and no message boxes.
					pinResult = System.Convert.ToInt32(certificate.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(303520), System.Reflection.BindingFlags.InvokeMethod, null, certificate, new object[1] { pin }).ToString());
				}
				catch (System.Exception)
				{
					userPin = "";
					return 0;
				}
				// The algorithm is read after the check here; it is compared with the same value
				// that ValidatePin uses.
				string algorithm = certificate.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(319818), System.Reflection.BindingFlags.GetProperty, null, certificate, new object[0]).ToString();
				// The four rejections mirror ValidatePin (result -1 or positive) and each returns
				// 0 silently after clearing userPin.
				if (algorithm == ResourceStrings.StringTable.uxNGTSVKIAB(303594) && pinResult == -1)
				{
					userPin = "";
					return 0;
				}
				if (algorithm == ResourceStrings.StringTable.uxNGTSVKIAB(303594) && pinResult > 0)
				{
					userPin = "";
					return 0;
				}
				if (algorithm != ResourceStrings.StringTable.uxNGTSVKIAB(303594) && pinResult == -1)
				{
					userPin = "";
					return 0;
				}
				if (algorithm != ResourceStrings.StringTable.uxNGTSVKIAB(303594) && pinResult > 0)
				{
					userPin = "";
					return 0;
				}
				// Return codes: 1 accepts and caches the PIN, 0 means no certificate or a rejected
				// PIN, and 2 means an unexpected exception was logged.
				userPin = pin;
				return 1;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(402526) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return 2;
			}
			finally
			{
				certificate = null;
				collection = null;
				utility = null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			// Hosts an ActiveX control on a Form that is never shown. The BeginInit, add-to-form,
			// EndInit order lets the control initialise before GetValue is called.
			AxHWPOSTILLib.AxHWPostil axHWPostil = null;
			System.Windows.Forms.Form form = null;
			try
			{
				axHWPostil = new AxHWPOSTILLib.AxHWPostil();
				((System.ComponentModel.ISupportInitialize)axHWPostil).BeginInit();
				form = new System.Windows.Forms.Form();
				form.Controls.Add(axHWPostil);
				((System.ComponentModel.ISupportInitialize)axHWPostil).EndInit();
				// A null value makes regex.IsMatch throw; the catch logs it and returns "".
				string deviceNum = axHWPostil.GetValue(ResourceStrings.StringTable.uxNGTSVKIAB(319874));
				System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(ResourceStrings.StringTable.uxNGTSVKIAB(319918));
				if (regex.IsMatch(deviceNum))
				{
					// When the pattern matches, the first two characters are dropped, so "ab1234"
					// becomes "1234".
					deviceNum = deviceNum.Substring(2, deviceNum.Length - 2);
				}
				// The control is disposed only on the success path.
				axHWPostil.Dispose();
				if (deviceNum == null)
				{
					deviceNum = "";
				}
				return deviceNum;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(402560) + ex.Message + System.Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(348616) + ex.StackTrace);
				return "";
			}
			finally
			{
				axHWPostil = null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
		{
			// Each call builds a new dictionary holding three fixed key and value pairs.
			System.Collections.Generic.Dictionary<string, string> signInfo = new System.Collections.Generic.Dictionary<string, string>();
			signInfo.Add(ResourceStrings.StringTable.uxNGTSVKIAB(29190), ResourceStrings.StringTable.uxNGTSVKIAB(29202));
			signInfo.Add(ResourceStrings.StringTable.uxNGTSVKIAB(29214), ResourceStrings.StringTable.uxNGTSVKIAB(319996));
			signInfo.Add(ResourceStrings.StringTable.uxNGTSVKIAB(31974), ResourceStrings.StringTable.uxNGTSVKIAB(323152));
			return signInfo;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string ReadPinFromRegistry(string s)
		{
			try
			{
				// The value name is the device number, so each device reads its own stored PIN.
				string encryptedPin = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, PinRegistryPath, s);
				if (encryptedPin != "")
				{
					// The key is the device number padded with '0' and cut to 8 characters:
					// "12345" becomes "12345000" and "ABCDEFGHIJ" becomes "ABCDEFGH". Any
					// exception gives "".
					string input = NorvoBex.ComFunction.Decrypt3DES(encryptedPin, s.PadRight(8, '0').Substring(0, 8));
					return input;
				}
				return "";
			}
			catch (System.Exception)
			{
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string ReadRegistryValue(Microsoft.Win32.RegistryKey s, string u, string v)
		{
			string result = "";
			// Opening with write access can throw SecurityException when the key is read-only to
			// the user; that happens outside the inner try, so ReadPinFromRegistry's catch handles
			// it.
			Microsoft.Win32.RegistryKey registryKey = s.OpenSubKey(u, writable: true);
			if (registryKey != null)
			{
				try
				{
					// A missing value makes GetValue return null, and ToString then throws; the
					// swallowed exception leaves the result as "". A missing subkey also returns
					// "".
					result = registryKey.GetValue(v).ToString();
				}
				catch (System.Exception)
				{
				}
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CertificateAuthorityProvider()
		{
			// userPin starts as "" so that the "no PIN" checks in EnsureUserPin hold before any
			// PIN is set.
			progIds = new string[2] { "", "" };
			userPin = "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static CertificateAuthorityProvider()
		{
			// Runs once, before the first use of the class, so ReadPinFromRegistry always sees the
			// path set.
			PinRegistryPath = ResourceStrings.StringTable.uxNGTSVKIAB(90574);
		}
	}
}
