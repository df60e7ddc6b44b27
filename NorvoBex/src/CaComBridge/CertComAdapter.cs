/*
 * Adapts a COM signing component, created from a CLSID looked up in the string table, to the
 * NorvoBex.CommonCA contract. Each operation calls a component method by name through late-bound
 * reflection and returns its result as text. Any failure is logged with message and stack trace
 * and turned into an empty string or a fixed result key, so callers see no exceptions from these
 * calls. CAInit, or the first DataVerifyOnServer call, must store the component in comObject
 * before the other certificate calls can succeed, and CAClose clears it again. The class also
 * builds the fixed script and markup that a client page needs for this component.
 */
using System;
using XSSignatureframework;
namespace CaComBridge
{
	/// <summary>
	/// The false flag makes any use of this class a compiler warning, not an error, so existing
	/// callers still build.
	/// </summary>
	[Obsolete("作废，具体咨询CA组", false)]
	internal class CertComAdapter : NorvoBex.CommonCA
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Constant identifier for this adapter, returned whether or not the component has been
			// created.
			return 75;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int type)
		{
			try
			{
				// new Guid throws FormatException for text that is not GUID-shaped.
				// GetTypeFromCLSID does not fail for an unregistered class, so a missing
				// registration shows up as a COMException from CreateInstance instead. Both are
				// caught below.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
				this.comObject = Activator.CreateInstance(typeFromCLSID);
				// Returns 1 on success; the failure path logs and returns 0, leaving comObject
				// unchanged.
				return 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114080) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
			}
			return 0;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			// Hands out the array built in the constructor itself, so a caller that edits it
			// changes what later calls return.
			return this.progIds;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only drops the reference; the runtime wrapper is released when garbage collected.
			// Later getters then hit a NullReferenceException inside their try blocks and return
			// empty strings until CAInit runs again.
			this.comObject = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int type, string certInfo, string pin)
		{
			try
			{
				// Returns 1 without using the type, certificate or PIN and without touching the
				// component.
				return 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114148) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
			}
			return 0;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				// Late-bound call with no arguments. If the component returns null, ToString
				// throws, and the catch turns that into an empty result, like any COM error.
				result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114184), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114226) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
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
				// Reads the unit name and the subject, the same member GetCertDN reads, in two
				// separate component calls.
				string unitName = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114266), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
				string subject = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
				// The subject is upper-cased before the marker test, so the match ignores the case
				// of the subject.
				if (subject.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
				{
					// Takes the third '@' field, for example "a@b@c" gives "c". With fewer than
					// two '@' characters the index throws, and the catch returns an empty string.
					result = unitName.Split(new char[]
					{
						'@'
					})[2];
				}
				else
				{
					result = unitName;
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114356) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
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
				result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114398), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114438) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertDN(string item)
		{
			string result;
			try
			{
				// The item argument is not used; the whole subject text is returned whatever field
				// is asked for.
				result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114482) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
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
				// The same member SignData reads to get the signing certificate.
				result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114552) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignData(string data, short flag)
		{
			string result;
			try
			{
				// Signing first fetches the signing certificate text on each call, then passes
				// data, that certificate, 0 and 1 as positional boxed arguments.
				string signCert = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
				result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					data,
					signCert,
					0,
					1
				}).ToString();
			}
			catch (Exception ex)
			{
				// The failure log includes the input data after the stack trace.
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114624) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string certificate, string signature, short option1, string extra, short option2, short option3)
		{
			string result;
			try
			{
				// Only data and signature go to the component; certificate, extra and the short
				// options are not forwarded, and certificate appears only in the failure log.
				// Convert.ToBoolean accepts a bool, a nonzero number or "True"/"False" text from
				// the component.
				if (Convert.ToBoolean(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					data,
					signature,
					0
				})))
				{
					// A true result yields key 11324. False and any exception both yield key
					// 69826.
					result = StringTable.StringTable.GetString2(11324);
				}
				else
				{
					result = StringTable.StringTable.GetString2(69826);
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114684) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signature);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string certificate, string signature)
		{
			string result;
			try
			{
				// Creates the component on demand, so this call works without CAInit, and it keeps
				// the instance in comObject for later calls.
				if (this.comObject == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
					this.comObject = Activator.CreateInstance(typeFromCLSID);
				}
				if (Convert.ToBoolean(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					data,
					signature,
					0
				})))
				{
					// Here a true result yields key 69826, and false or any exception yields
					// 11324, a pairing opposite to DataVerify's, so callers must read the two
					// methods' results differently.
					result = StringTable.StringTable.GetString2(69826);
				}
				else
				{
					result = StringTable.StringTable.GetString2(11324);
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114714) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
				result = StringTable.StringTable.GetString2(11324);
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				// Same member the GetEncryptSK fallback uses to get the encryption certificate.
				result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114774) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string sessionKey, string certFilePath)
		{
			string text = "";
			string result;
			// Uses the certificate file when it exists; otherwise it falls back to the encryption
			// certificate held by the component.
			if (System.IO.File.Exists(certFilePath))
			{
				this.ShowLog(StringTable.StringTable.GetString2(114820));
				// Removes five fixed text fragments from the file content, so only the remaining
				// certificate body goes to the component. File reading sits outside the try, so an
				// I/O error here reaches the caller instead of being logged.
				string certText = System.IO.File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					// Passes the session key, the stripped certificate text and 0.
					result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						sessionKey,
						certText,
						0
					}).ToString();
					// Both branches of the file path return here, so execution never falls through
					// to the component certificate path below.
					return result;
				}
				catch (Exception ex)
				{
					base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114894) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
					result = "";
					return result;
				}
			}
			this.ShowLog(StringTable.StringTable.GetString2(114932));
			try
			{
				// Fetches the component's encryption certificate on every call, then wraps the
				// session key with it using the same member and argument order as the file path.
				string encryptCert = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, null).ToString();
				result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					sessionKey,
					encryptCert,
					0
				}).ToString();
			}
			catch (Exception ex2)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(114968) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex2.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
			string result;
			try
			{
				// Passes the encrypted key and 0; any failure, including a null comObject, gives
				// an empty string.
				result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), System.Reflection.BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					encryptedKey,
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(115044) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(114116) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientJS()
		{
			System.Text.StringBuilder js = new System.Text.StringBuilder();
			// Both layouts start with the same line built around the configured value and end with
			// the same five lines; only the nine lines between them differ.
			if (base.UseCustomLayOut)
			{
				// AppSettings gives null for a missing key, and concatenating null adds nothing,
				// so the first line is still written without the value.
				string appSetting = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
				js.AppendLine(StringTable.StringTable.GetString2(115078) + appSetting + StringTable.StringTable.GetString2(115236));
				js.AppendLine(StringTable.StringTable.GetString2(115364));
				js.AppendLine(StringTable.StringTable.GetString2(115654));
				js.AppendLine(StringTable.StringTable.GetString2(115940));
				js.AppendLine(StringTable.StringTable.GetString2(116192));
				js.AppendLine(StringTable.StringTable.GetString2(116444));
				js.AppendLine(StringTable.StringTable.GetString2(116710));
				js.AppendLine(StringTable.StringTable.GetString2(117006));
				js.AppendLine(StringTable.StringTable.GetString2(117282));
				js.AppendLine(StringTable.StringTable.GetString2(117556));
				js.AppendLine(StringTable.StringTable.GetString2(117892));
				js.AppendLine(StringTable.StringTable.GetString2(118226));
				js.AppendLine(StringTable.StringTable.GetString2(118568));
				js.AppendLine(StringTable.StringTable.GetString2(118890));
				js.AppendLine(StringTable.StringTable.GetString2(119096));
			}
			else
			{
				string appSetting = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
				js.AppendLine(StringTable.StringTable.GetString2(115078) + appSetting + StringTable.StringTable.GetString2(115236));
				js.AppendLine(StringTable.StringTable.GetString2(119356));
				js.AppendLine(StringTable.StringTable.GetString2(119724));
				js.AppendLine(StringTable.StringTable.GetString2(120088));
				js.AppendLine(StringTable.StringTable.GetString2(120430));
				js.AppendLine(StringTable.StringTable.GetString2(120776));
				js.AppendLine(StringTable.StringTable.GetString2(121136));
				js.AppendLine(StringTable.StringTable.GetString2(121512));
				js.AppendLine(StringTable.StringTable.GetString2(121868));
				js.AppendLine(StringTable.StringTable.GetString2(122220));
				js.AppendLine(StringTable.StringTable.GetString2(117892));
				js.AppendLine(StringTable.StringTable.GetString2(118226));
				js.AppendLine(StringTable.StringTable.GetString2(118568));
				js.AppendLine(StringTable.StringTable.GetString2(118890));
				js.AppendLine(StringTable.StringTable.GetString2(119096));
			}
			return js;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientObj()
		{
			System.Text.StringBuilder html = new System.Text.StringBuilder();
			// Two fixed markup lines, the same on every call.
			html.AppendLine(StringTable.StringTable.GetString2(122704));
			html.AppendLine(StringTable.StringTable.GetString2(113762));
			return html;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientJS4JS()
		{
			// Returns a new empty builder, so callers always get their own instance and can append
			// to it.
			return new System.Text.StringBuilder();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			// Fixed key, with no call to the component.
			return StringTable.StringTable.GetString2(69820);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			// Returns 2 for every PIN without checking it or calling the component.
			return 2;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			// Constant result, not read from the certificate.
			return 1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Collections.Generic.Dictionary<string, string> T_SignInfo()
		{
			// Builds a new dictionary with three fixed pairs on each call, so callers can change
			// it without affecting other calls.
			return new System.Collections.Generic.Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(122944)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(125770)
				}
			};
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CertComAdapter()
		{
			// Only the ProgID list is set here; comObject stays null until CAInit or
			// DataVerifyOnServer creates the component.
			this.progIds = new string[]
			{
				StringTable.StringTable.GetString2(123114),
				StringTable.StringTable.GetString2(123152)
			};
		}

		/// <summary>
		/// Late-bound handle to the component, shared by every call on this instance with no
		/// locking, and null before initialization or after CAClose.
		/// </summary>
		private object comObject;

		/// <summary>
		/// Set once in the constructor and returned as is by GetProgID.
		/// </summary>
		private string[] progIds;
	}
}
