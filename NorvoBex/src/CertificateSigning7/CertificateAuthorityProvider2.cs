/*
 * Adapts a certificate COM component (NetONEX) to the base CA provider's operations: reading
 * fields of a signing certificate, signing and verifying data, sealing and opening session keys,
 * and checking a user PIN. Two certificates are loaded on demand from a filtered collection, a
 * signing one (key usage 32) and an encryption one (key usage 16); if Load returns 1 the first
 * entry is taken, otherwise a selection dialog is shown. Signing and key opening share PIN state:
 * the per-instance pinState, set by PromptPin and reset on empty reads or cancellation, and the
 * static pinVerified, which only CheckUserPin sets and which lets every instance skip the prompt.
 * CAInit must succeed before ReadPin can work, since it creates the pinReader object.
 */
using HUNCA;
namespace CertificateSigning7
{
	internal class CertificateAuthorityProvider2 : CertificateProvider5.CaCertificateProvider3
	{
		/// <summary>
		/// Returned as-is by GetProgID; the constructor fills it with two empty strings and nothing
		/// else here changes it.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Used for signing and by every certificate field getter; null until CertInit or PromptPin
		/// loads it, and set back to null by CAClose.
		/// </summary>
		private NetONEX.CertificateX signCertificate;

		/// <summary>
		/// Encryption certificate. GetDecryptSK reloads it on every call, and GetEncryptSK reloads
		/// it when no certificate file is given, so it need not be the one CertInit loaded.
		/// </summary>
		private NetONEX.CertificateX encryptCertificate;

		/// <summary>
		/// Recreated by each method that encodes or decodes, so no method depends on an earlier one
		/// having set it.
		/// </summary>
		private NetONEX.Base64XClass base64;

		/// <summary>
		/// Late-bound COM object created in CAInit; ReadPin invokes two methods on it by name. It
		/// stays null if CAInit was never called or failed, and ReadPin then throws.
		/// </summary>
		private object pinReader;

		/// <summary>
		/// Holds the PIN last read from pinReader or typed in the dialog; reset to an empty string
		/// by the constructor and by CAClose.
		/// </summary>
		private string pin;

		/// <summary>
		/// 1 after PromptPin accepted a PIN, 2 after the user left the dialog, and 0 initially,
		/// after an empty ReadPin result, and after a cancelled sign or key-open. The prompting
		/// loops run while it is neither 1 nor 2.
		/// </summary>
		private int pinState;

		/// <summary>
		/// Static, so shared by all instances; only CheckUserPin sets it (to 1) and nothing here
		/// resets it, so after one successful check the prompting loops are skipped from then on.
		/// </summary>
		private static int pinVerified;

		/// <summary>
		/// Built from the caller's base64 certificate in DataVerify and used only there.
		/// </summary>
		private NetONEX.CertificateX verifyCertificate;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 118;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ReadPin()
		{
			// The first method's result is stored in pin as well as returned, so later reads of
			// the field see it. A null result from either call throws at ToString.
			pin = pinReader.GetType().InvokeMember(StringTable.StringTable.GetString2(1044512), System.Reflection.BindingFlags.InvokeMethod, null, pinReader, new object[0]).ToString();
			if (pinReader.GetType().InvokeMember(StringTable.StringTable.GetString2(1044540), System.Reflection.BindingFlags.InvokeMethod, null, pinReader, new object[0]).ToString() == StringTable.StringTable.GetString2(69826) && pin == "")
			{
				return "";
			}
			return pin;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool ValidatePin(string d)
		{
			// Algorithm is read before any check, so a null signCertificate throws out of this
			// method; only the COM call below has its own catch, and PromptPin catches the rest.
			int pinCheckResult = 0;
			string algorithm = signCertificate.Algorithm;
			// Empty and out-of-range PINs are rejected with a message before the certificate's PIN
			// check runs: 3 or 17 characters fail, while 4 through 16 pass on to the check.
			if (d == "")
			{
				System.Windows.Forms.MessageBox.Show(StringTable.StringTable.GetString2(2303222));
				return false;
			}
			if (d.Length < 4 || d.Length > 16)
			{
				System.Windows.Forms.MessageBox.Show(StringTable.StringTable.GetString2(2303278));
				return false;
			}
			try
			{
				// Invokes a PIN-check method by name on the signing certificate; any exception
				// from it is shown with its full text and counts as a failed PIN.
				pinCheckResult = System.Convert.ToInt32(signCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(9940), System.Reflection.BindingFlags.InvokeMethod, null, signCertificate, new object[1] { d }));
			}
			catch (System.Exception ex)
			{
				System.Windows.Forms.MessageBox.Show(StringTable.StringTable.GetString2(2303336) + ex.ToString());
				return false;
			}
			// Of the check results, -1 and every positive value fail, and 0 or any other negative
			// value passes. The algorithm comparison only picks the message for -1; a positive
			// result gives the same message either way, with the number inserted, e.g. 3 gives the
			// prefix, "3", then the suffix.
			if (algorithm == StringTable.StringTable.GetString2(94812) && pinCheckResult == -1)
			{
				System.Windows.Forms.MessageBox.Show(StringTable.StringTable.GetString2(2303388));
				return false;
			}
			if (algorithm == StringTable.StringTable.GetString2(94812) && pinCheckResult > 0)
			{
				System.Windows.Forms.MessageBox.Show(StringTable.StringTable.GetString2(2303494) + pinCheckResult.ToString() + StringTable.StringTable.GetString2(2303558));
				return false;
			}
			if (algorithm != StringTable.StringTable.GetString2(94812) && pinCheckResult == -1)
			{
				System.Windows.Forms.MessageBox.Show(StringTable.StringTable.GetString2(2303574));
				return false;
			}
			if (algorithm != StringTable.StringTable.GetString2(94812) && pinCheckResult > 0)
			{
				System.Windows.Forms.MessageBox.Show(StringTable.StringTable.GetString2(2303494) + pinCheckResult.ToString() + StringTable.StringTable.GetString2(2303558));
				return false;
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool PromptPin()
		{
			try
			{
				// The typed PIN is stored before the exit check, so even a cancelled dialog
				// overwrites the pin field.
				PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
				pinDialog.ShowDialog();
				pin = pinDialog.GetPin();
				// This exit value marks cancellation; pinState 2 ends the prompting loops in
				// SignData and GetDecryptSK.
				if (pinDialog.exit == StringTable.StringTable.GetString2(93762))
				{
					pinState = 2;
					return false;
				}
				// Both certificates are loaded here if missing, because ValidatePin reads
				// signCertificate.Algorithm and would otherwise throw.
				if (signCertificate == null)
				{
					LoadSignCertificate2();
				}
				if (encryptCertificate == null)
				{
					LoadEncryptCertificate2();
				}
				// A rejected PIN leaves pinState unchanged, so a calling loop shows the dialog
				// again.
				if (ValidatePin(pin))
				{
					pinState = 1;
					return true;
				}
				return false;
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			// Returns the field's array itself, so a caller that changes its elements changes what
			// later calls return.
			return progIds;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void LoadSignCertificate2()
		{
			NetONEX.CertificateCollectionXClass certCollection = new NetONEX.CertificateCollectionXClass();
			// The key-usage value 32 is what separates this from LoadEncryptCertificate2, which
			// uses 16 with the same interface and issuer filter.
			certCollection.CF_KeyUsage = 32;
			certCollection.CryptoInterface = 3;
			certCollection.CF_Issuer_Contains = StringTable.StringTable.GetString2(1044624);
			// Only the certificate picked in the dialog gets Quiet set here; SignData sets Quiet
			// itself before signing.
			if (certCollection.Load() == 1)
			{
				signCertificate = certCollection.GetAt(0);
				return;
			}
			signCertificate = certCollection.SelectCertificateDialog();
			signCertificate.Quiet = 1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void LoadEncryptCertificate2()
		{
			// Same filter as LoadSignCertificate2 but with key usage 16; GetEncryptSK and
			// GetDecryptSK repeat this selection inline.
			NetONEX.CertificateCollectionXClass certCollection = new NetONEX.CertificateCollectionXClass();
			certCollection.CF_KeyUsage = 16;
			certCollection.CryptoInterface = 3;
			certCollection.CF_Issuer_Contains = StringTable.StringTable.GetString2(1044624);
			if (certCollection.Load() == 1)
			{
				encryptCertificate = certCollection.GetAt(0);
				return;
			}
			encryptCertificate = certCollection.SelectCertificateDialog();
			encryptCertificate.Quiet = 1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int caType)
		{
			int result;
			try
			{
				// Creates pinReader by CLSID through late binding. Returns 1 on success, or logs
				// and returns 0; the caType argument is not read.
				System.Type typeFromCLSID = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(1044632)));
				pinReader = System.Activator.CreateInstance(typeFromCLSID);
				result = 1;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2303644) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// pinReader, pinState and the static pinVerified keep their values, so a later
			// SignData still uses pinReader and may skip the prompt.
			signCertificate = null;
			encryptCertificate = null;
			base64 = null;
			pin = "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int certType, string certValue, string extra)
		{
			int result;
			try
			{
				// Loads whichever certificate is still missing; the arguments are not read.
				// Returns 1 on success, or logs and returns 0.
				if (signCertificate == null)
				{
					LoadSignCertificate2();
				}
				if (encryptCertificate == null)
				{
					LoadEncryptCertificate2();
				}
				result = 1;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2303704) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				// If no signing certificate is loaded, the null access is caught, logged and
				// turned into an empty string; the other getters follow the same pattern.
				result = signCertificate.SerialNumber;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2303736) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			string result;
			try
			{
				// Takes the subject from the first occurrence of a marker string, then returns
				// what lies between its third character and the first separator. E.g. with the
				// separator at index 10 of the tail, characters 2 to 9 are returned. A missing
				// marker or separator gives a negative index or length, so Substring throws and
				// the result is empty.
				string subjectTail = signCertificate.Subject.Substring(signCertificate.Subject.IndexOf(StringTable.StringTable.GetString2(293116)));
				int separatorIndex = subjectTail.IndexOf(StringTable.StringTable.GetString2(81702));
				result = subjectTail.Substring(2, separatorIndex - 2);
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2303772) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				// Returned in whatever string form the component gives for the certificate's end
				// of validity.
				result = signCertificate.NotAfterSystemTime;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2303810) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			string result;
			try
			{
				// Always returns the signing certificate's issuer; the field argument is not read.
				result = signCertificate.Issuer;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2303850) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			string result;
			try
			{
				// Content of the signing certificate; GetCertEncrypt returns the same property of
				// the encryption certificate.
				result = signCertificate.Content;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2303890) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignData(string data, short flag)
		{
			try
			{
				// An empty PIN source forces a prompt by resetting pinState. A non-empty one keeps
				// the earlier state, so after one accepted PIN later calls sign without a dialog.
				if (ReadPin() == "")
				{
					pinState = 0;
				}
				signCertificate.Quiet = 1;
				// Loops until a PIN is accepted (1), the user cancels (2), or CheckUserPin has
				// succeeded at some point. A wrong PIN keeps the loop going, so the user is asked
				// again until right or cancelled.
				while (pinState != 1 && pinState != 2)
				{
					if (pinVerified == 1)
					{
						break;
					}
					PromptPin();
				}
				// Cancel without a prior CheckUserPin success returns an empty signature; the
				// finally block then resets pinState so the next call prompts again.
				if (pinState != 1 && pinVerified == 0)
				{
					return "";
				}
				// The PIN used for signing is read again from pinReader rather than taken from the
				// dialog; the dialog only decides whether signing goes ahead.
				pin = ReadPin();
				signCertificate.UserPIN = pin;
				return signCertificate.PKCS1String(data).ToString();
			}
			catch (System.Exception ex)
			{
				// The logged message includes the input data.
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2303932) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				return "";
			}
			finally
			{
				// Runs on every exit path but resets only the cancelled state; an accepted state
				// (1) persists for later calls.
				if (pinState == 2)
				{
					pinState = 0;
				}
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string certificate, string signature, short signType, string extra, short flagA, short flagB)
		{
			try
			{
				NetONEX.CertificateCollectionXClass certCollection = new NetONEX.CertificateCollectionXClass();
				// The data is base64-encoded before PKCS1Verify, while the signature is passed as
				// given. signType, extra and both flags are not read.
				verifyCertificate = certCollection.CreateCertificateBase64(certificate);
				base64 = new NetONEX.Base64XClass();
				// A verify result of 0 returns the string 11324; any other result returns string
				// 69826, which is also what the exception path returns.
				if (verifyCertificate.PKCS1Verify(signature, base64.EncodeString(data)) == 0)
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2303958) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signature);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string certificate, string signature)
		{
			try
			{
				// Verification here goes through the Hunca client rather than the local
				// certificate component.
				WriteLog(NorvoBex.CABase.LogLevel.Debug, StringTable.StringTable.GetString2(2303984));
				Hunca hunca = new Hunca();
				int verifyCode = hunca.HuncaVerify(certificate, data, signature);
				WriteLog(NorvoBex.CABase.LogLevel.Debug, StringTable.StringTable.GetString2(2304016) + verifyCode.ToString());
				// Code 200 maps to string 69826, and any other code or an exception maps to string
				// 11324, the reverse of DataVerify's mapping for 0 and non-zero.
				if (verifyCode == 200)
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2304054) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				return StringTable.StringTable.GetString2(11324);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				result = encryptCertificate.Content;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2304096) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string key, string certPath)
		{
			// Stays empty when sealing returns nothing; either branch returns an empty string on
			// an exception.
			string sealedKey = "";
			ShowLog(certPath);
			if (System.IO.File.Exists(certPath))
			{
				try
				{
					ShowLog(StringTable.StringTable.GetString2(2304138));
					// An existing file is read as text and four fixed strings are stripped before
					// the rest is decoded as a base64 certificate. This branch never touches the
					// encryptCertificate field.
					string encryptCertContent = System.IO.File.ReadAllText(certPath);
					encryptCertContent = encryptCertContent.Replace(StringTable.StringTable.GetString2(82702), "");
					encryptCertContent = encryptCertContent.Replace(StringTable.StringTable.GetString2(82760), "");
					encryptCertContent = encryptCertContent.Replace(StringTable.StringTable.GetString2(80340), "");
					encryptCertContent = encryptCertContent.Replace(StringTable.StringTable.GetString2(80346), "");
					base64 = new NetONEX.Base64XClass();
					NetONEX.CertificateCollectionXClass certCollection = new NetONEX.CertificateCollectionXClass();
					NetONEX.CertificateX fileCertificate = certCollection.CreateCertificateBase64(encryptCertContent);
					// The key is base64-encoded before sealing; GetDecryptSK decodes after
					// opening, so the two round-trip.
					sealedKey = fileCertificate.EnvSeal(base64.EncodeString(key));
				}
				catch (System.Exception ex)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2304170) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
					return "";
				}
			}
			else
			{
				try
				{
					// With no file at certPath, the encryption certificate is selected from the
					// store with the same filter as LoadEncryptCertificate2, replacing the field.
					ShowLog(StringTable.StringTable.GetString2(2304204));
					NetONEX.CertificateCollectionXClass certCollection = new NetONEX.CertificateCollectionXClass();
					base64 = new NetONEX.Base64XClass();
					certCollection.CF_KeyUsage = 16;
					certCollection.CryptoInterface = 3;
					certCollection.CF_Issuer_Contains = StringTable.StringTable.GetString2(1044624);
					if (certCollection.Load() == 1)
					{
						encryptCertificate = certCollection.GetAt(0);
					}
					else
					{
						encryptCertificate = certCollection.SelectCertificateDialog();
						encryptCertificate.Quiet = 1;
					}
					sealedKey = encryptCertificate.EnvSeal(base64.EncodeString(key));
				}
				catch (System.Exception ex2)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2304236) + ex2.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex2.StackTrace);
					return "";
				}
			}
			return sealedKey;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string envelope)
		{
			try
			{
				// Same PIN reset as SignData: an empty PIN source forces the prompt loop below.
				if (ReadPin() == "")
				{
					pinState = 0;
				}
				// The encryption certificate is selected again on every call, before any prompt,
				// so a multi-certificate store shows the selection dialog each time.
				NetONEX.CertificateCollectionXClass certCollection = new NetONEX.CertificateCollectionXClass();
				base64 = new NetONEX.Base64XClass();
				certCollection.CF_KeyUsage = 16;
				certCollection.CryptoInterface = 3;
				certCollection.CF_Issuer_Contains = StringTable.StringTable.GetString2(1044624);
				if (certCollection.Load() == 1)
				{
					encryptCertificate = certCollection.GetAt(0);
				}
				else
				{
					encryptCertificate = certCollection.SelectCertificateDialog();
					encryptCertificate.Quiet = 1;
				}
				// Same loop as SignData: ends on an accepted PIN, a cancel, or an earlier
				// CheckUserPin success.
				while (pinState != 1 && pinState != 2)
				{
					if (pinVerified == 1)
					{
						break;
					}
					PromptPin();
				}
				// With no finally here, the cancel state is reset inline before returning the
				// empty result.
				if (pinState == 2 && pinVerified == 0)
				{
					pinState = 0;
					return "";
				}
				pin = ReadPin();
				encryptCertificate.UserPIN = pin;
				// EnvOpen yields the key in base64, which is decoded to undo the encoding done by
				// GetEncryptSK.
				string keyBase64 = encryptCertificate.EnvOpen(envelope);
				return base64.DecodeString(keyBase64);
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2304270) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientJS()
		{
			// A new builder is filled with fixed script lines in a set order each call, so callers
			// may append to it freely.
			System.Text.StringBuilder script = new System.Text.StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(1045324));
			script.AppendLine(StringTable.StringTable.GetString2(958872));
			script.AppendLine(StringTable.StringTable.GetString2(1045540));
			script.AppendLine(StringTable.StringTable.GetString2(1046308));
			script.AppendLine(StringTable.StringTable.GetString2(960152));
			script.AppendLine(StringTable.StringTable.GetString2(2304300));
			script.AppendLine(StringTable.StringTable.GetString2(1047630));
			script.AppendLine(StringTable.StringTable.GetString2(1047978));
			script.AppendLine(StringTable.StringTable.GetString2(1048660));
			script.AppendLine(StringTable.StringTable.GetString2(1048994));
			script.AppendLine(StringTable.StringTable.GetString2(327186));
			script.AppendLine(StringTable.StringTable.GetString2(1049336));
			script.AppendLine(StringTable.StringTable.GetString2(1049804));
			script.AppendLine(StringTable.StringTable.GetString2(982308));
			script.AppendLine(StringTable.StringTable.GetString2(1050214));
			script.AppendLine(StringTable.StringTable.GetString2(1050772));
			script.AppendLine(StringTable.StringTable.GetString2(963928));
			script.AppendLine(StringTable.StringTable.GetString2(1051312));
			script.AppendLine(StringTable.StringTable.GetString2(965444));
			script.AppendLine(StringTable.StringTable.GetString2(1052318));
			script.AppendLine(StringTable.StringTable.GetString2(1052800));
			script.AppendLine(StringTable.StringTable.GetString2(1053224));
			return script;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientObj()
		{
			System.Text.StringBuilder script = new System.Text.StringBuilder();
			// Same pattern as EpClientJS with three fixed lines.
			script.AppendLine(StringTable.StringTable.GetString2(973066));
			script.AppendLine(StringTable.StringTable.GetString2(332520));
			script.AppendLine(StringTable.StringTable.GetString2(1054750));
			return script;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string userPin)
		{
			// Created outside the try, so a failure to create this COM object throws to the caller
			// instead of returning 2.
			object comObject = System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(691944))));
			object selectedCert = null;
			object certCollection = null;
			try
			{
				// All calls are late-bound by name. The filter uses 32, the signing key-usage
				// value, and the same issuer string as the other loads, but sets 2 where the other
				// loads set CryptoInterface to 3.
				certCollection = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(692112), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[0]);
				certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692188), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[1] { 32 });
				certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(1054968), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[1] { 2 });
				certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692250), System.Reflection.BindingFlags.SetProperty, null, certCollection, new object[1] { StringTable.StringTable.GetString2(1044624) });
				int certCount = System.Convert.ToInt32(certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692408), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[0]).ToString());
				// No matching certificate returns 0, the same code as a wrong PIN, and leaves
				// pinVerified unchanged.
				if (certCount < 1)
				{
					return 0;
				}
				// Exactly one match is taken directly; more than one invokes the collection's
				// selection method.
				if (certCount == 1)
				{
					selectedCert = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(692482), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[1] { 0 });
				}
				else
				{
					selectedCert = certCollection.GetType().InvokeMember(StringTable.StringTable.GetString2(1054978), System.Reflection.BindingFlags.InvokeMethod, null, certCollection, new object[0]);
				}
				selectedCert.GetType().InvokeMember(StringTable.StringTable.GetString2(692222), System.Reflection.BindingFlags.SetProperty, null, selectedCert, new object[1] { 1 });
				int pinCheckResult;
				try
				{
					// Same PIN-check method as ValidatePin; if the call throws, the result is 0
					// and no message is shown.
					pinCheckResult = System.Convert.ToInt32(selectedCert.GetType().InvokeMember(StringTable.StringTable.GetString2(9940), System.Reflection.BindingFlags.InvokeMethod, null, selectedCert, new object[1] { userPin }).ToString());
				}
				catch (System.Exception)
				{
					return 0;
				}
				string algorithm = selectedCert.GetType().InvokeMember(StringTable.StringTable.GetString2(1055028), System.Reflection.BindingFlags.GetProperty, null, selectedCert, new object[0]).ToString();
				// Same outcome rule as ValidatePin but silent: -1 or any positive result returns
				// 0, e.g. 2 gives 0, while 0 reaches the success path.
				if (algorithm == StringTable.StringTable.GetString2(94812) && pinCheckResult == -1)
				{
					return 0;
				}
				if (algorithm == StringTable.StringTable.GetString2(94812) && pinCheckResult > 0)
				{
					return 0;
				}
				if (algorithm != StringTable.StringTable.GetString2(94812) && pinCheckResult == -1)
				{
					return 0;
				}
				if (algorithm != StringTable.StringTable.GetString2(94812) && pinCheckResult > 0)
				{
					return 0;
				}
				// Only this path sets the static flag, after which SignData and GetDecryptSK in
				// every instance stop prompting.
				pinVerified = 1;
				return 1;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2304766) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				// Other failures return 2, which keeps errors apart from a missing certificate or
				// wrong PIN (0).
				return 2;
			}
			finally
			{
				// Runs after the return value is fixed and only drops the local references.
				selectedCert = null;
				certCollection = null;
				comObject = null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			// The ActiveX control is added to a new form before EndInit so it can finish
			// initialising; it is disposed only on the success path.
			AxHWNJPOSTILLib.AxHWNJPostil axHWNJPostil = new AxHWNJPOSTILLib.AxHWNJPostil();
			axHWNJPostil.BeginInit();
			try
			{
				System.Windows.Forms.Form form = new System.Windows.Forms.Form();
				form.Controls.Add(axHWNJPostil);
				axHWNJPostil.EndInit();
				string deviceNum = axHWNJPostil.GetValue(StringTable.StringTable.GetString2(332896));
				System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(StringTable.StringTable.GetString2(332940));
				// When the value matches the table pattern, its first two characters are dropped,
				// e.g. a 10-character value becomes its last 8.
				if (regex.IsMatch(deviceNum))
				{
					deviceNum = deviceNum.Substring(2, deviceNum.Length - 2);
				}
				axHWNJPostil.Dispose();
				if (deviceNum == null)
				{
					deviceNum = "";
				}
				return deviceNum;
			}
			catch (System.Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(2304800) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(2303676) + ex.StackTrace);
				return "";
			}
			finally
			{
				axHWNJPostil = null;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
		{
			// A new dictionary with three fixed key/value pairs is built each call, so callers get
			// their own instance.
			return new System.Collections.Generic.Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(1089112)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(2304840)
				}
			};
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CertificateAuthorityProvider2()
		{
			// pin starts empty rather than null, so the empty-string comparisons in ReadPin and
			// ValidatePin behave before the first read; pinState starts at 0.
			progIds = new string[2] { "", "" };
			pin = "";
		}
	}
}
