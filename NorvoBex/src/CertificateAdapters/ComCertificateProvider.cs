/*
 * Adapts a COM certificate component, created from a class id, to the NorvoBex.CommonCA contract.
 * Callers get signing, verification, certificate fields and session-key encryption through
 * late-bound InvokeMember calls. CAInit must run first, because it creates the shared comClient
 * that every component call goes through, and CAClose drops it. Most operations first ask
 * GetCertificateId for the id, then pass it to the component to fetch a certificate or act on it.
 * They turn any exception into a logged error and an empty string, or into the failure string for
 * verification.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using CaContracts;

namespace CertificateAdapters
{
	/// <summary>
	/// Holds only the COM object and the prog id list that the constructor builds, so the other
	/// members derive everything else per call.
	/// </summary>
	internal class ComCertificateProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Null before CAInit and after CAClose. Any member that calls through it then throws
		/// inside its try block and returns its fallback value instead of crashing.
		/// </summary>
		private object comClient;

		/// <summary>
		/// Filled once by the constructor. GetProgID hands out this same array, so a caller that
		/// changes its elements changes what later callers see.
		/// </summary>
		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Constant type code; nothing about the component is consulted.
			return 121;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int d)
		{
			try
			{
				// The Guid constructor throws on a malformed id string, and CreateInstance throws
				// if the class is not registered. The catch below turns either case into a logged
				// error and 0.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1121904)));
				comClient = Activator.CreateInstance(typeFromCLSID);
				// 1 reports success and 0 reports failure; comClient is set only on the success
				// path.
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1121980) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only the reference is cleared and no explicit COM release is made, so the underlying
			// object goes away when the runtime collects its wrapper.
			comClient = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int d, string certName, string option)
		{
			try
			{
				// No work is done here, so the result is 1 whatever d, certName and option are.
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122040) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetCertificateId()
		{
			string certificateId = "";
			try
			{
				// The id is always empty here, so the component is queried on every call. Each
				// certificate accessor below therefore makes a fresh round trip through
				// GetCertificateId.
				if (string.IsNullOrEmpty(certificateId))
				{
					// The component's no-argument method returns the raw text that holds the id. A
					// null result makes ToString throw, and the catch handles that.
					string value = comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79576), BindingFlags.InvokeMethod, null, comClient, new object[0]).ToString();
					ShowLog(StringTable.StringTable.GetString2(918092) + value);
					// If this marker is missing, IndexOf gives -1 and Substring(0, -1) throws, so
					// the method returns an empty id.
					int length = value.IndexOf(StringTable.StringTable.GetString2(450380));
					string prefix = value.Substring(0, length);
					// Takes what follows the second marker, skipping two characters from where it
					// starts. For a 10-character prefix with the marker at index 3, the id is the
					// 5 characters from index 5 (10 - 3 - 2). A missing marker gives -1, so
					// everything after the first character is taken.
					certificateId = prefix.Substring(prefix.IndexOf(StringTable.StringTable.GetString2(450390)) + 2, prefix.Length - prefix.IndexOf(StringTable.StringTable.GetString2(450390)) - 2);
				}
				return certificateId;
			}
			catch (Exception ex)
			{
				// Failures here go to ShowLog, not WriteLog, and the empty id is still passed on
				// to the component by callers.
				ShowLog(StringTable.StringTable.GetString2(918132) + ex.Message);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// The first call fetches a certificate object for the id. An empty string form
				// means no certificate, so no field query is made.
				object certificate = comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comClient, new object[1] { GetCertificateId() });
				if (certificate.ToString() == "")
				{
					return "";
				}
				// The second method reads one field of the certificate chosen by the number. The
				// accessors differ only in this selector: 2 here, 17, 12 and 34 below.
				return comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comClient, new object[2] { certificate, 2 }).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122072) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				object certificate = comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comClient, new object[1] { GetCertificateId() });
				if (certificate.ToString() == "")
				{
					return "";
				}
				// Same two-step lookup as GetCertSN with field selector 17.
				return comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comClient, new object[2] { certificate, 17 }).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122108) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				object certificate = comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comClient, new object[1] { GetCertificateId() });
				if (certificate.ToString() == "")
				{
					return "";
				}
				object validDate = comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comClient, new object[2] { certificate, 12 });
				// The field must be at least 8 characters laid out as 4+2+2. For "ABCDEFGH" the
				// result is "ABCD", separator, "EF", separator, "GH". A shorter value throws, and
				// the method logs it and returns "".
				string year = validDate.ToString().Substring(0, 4);
				string month = validDate.ToString().Substring(4, 2);
				string day = validDate.ToString().Substring(6, 2);
				return year + StringTable.StringTable.GetString2(68788) + month + StringTable.StringTable.GetString2(68788) + day;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122146) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string certName)
		{
			try
			{
				object certificate = comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comClient, new object[1] { GetCertificateId() });
				// Unlike the other field accessors, this one has no empty-certificate check, and
				// certName is not used. An empty certificate is passed straight to the field query
				// with selector 34.
				return comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, comClient, new object[2] { certificate, 34 }).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122186) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				// Returns the certificate fetched for the id in its string form, without any field
				// query.
				return comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, comClient, new object[1] { GetCertificateId() }).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122226) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string content, short signType)
		{
			try
			{
				// Signs content with the certificate id; signType is not used. On failure the log
				// line includes the full content.
				return comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), BindingFlags.InvokeMethod, null, comClient, new object[2] { GetCertificateId(), content }).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122268) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + content);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string content, string cert, string signedData, short mode, string extraData, short option, short flags)
		{
			try
			{
				// The component's result is read with Convert.ToBoolean. Only cert, content and
				// signedData are passed, while mode, extraData, option and flags are ignored.
				if (Convert.ToBoolean(comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), BindingFlags.InvokeMethod, null, comClient, new object[3] { cert, content, signedData })))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				// The false result and the exception path return the same string, so callers
				// cannot tell a failed check from a failed call.
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122294) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + content + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signedData);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string content, string cert, string signedData)
		{
			// Returns the same string as a failed local verification, whatever the arguments.
			return StringTable.StringTable.GetString2(69826);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				// Fetches the encryption certificate for the current id; the same method feeds the
				// component path of GetEncryptSK.
				return comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, comClient, new object[1] { GetCertificateId() }).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122320) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string keyFilePath)
		{
			string value;
			// File.Exists is false for a null or empty path, so such calls take the component path
			// below. ReadAllText sits outside any try, so a read error reaches the caller.
			if (System.IO.File.Exists(keyFilePath))
			{
				ShowLog(StringTable.StringTable.GetString2(1122362));
				// Four substrings are stripped from the file text before the rest is used as the
				// certificate argument for encryption.
				value = System.IO.File.ReadAllText(keyFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				value = value.Replace(StringTable.StringTable.GetString2(80340), "");
				value = value.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					value = comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), BindingFlags.InvokeMethod, null, comClient, new object[2] { value, data }).ToString();
					return value;
				}
				catch (Exception ex)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122394) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace);
					value = "";
					return value;
				}
			}
			// Without a key file, the encryption certificate comes from the component for the
			// current id.
			ShowLog(StringTable.StringTable.GetString2(1122428));
			try
			{
				// The object returned is passed as is, not its string form, to the same encryption
				// method used with the file text.
				object encryptCert = comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, comClient, new object[1] { GetCertificateId() });
				value = comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), BindingFlags.InvokeMethod, null, comClient, new object[2] { encryptCert, data }).ToString();
			}
			catch (Exception ex2)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122460) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex2.StackTrace);
				value = "";
			}
			return value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string data)
		{
			try
			{
				// Decrypts data with the certificate id; any failure is logged and gives "".
				return comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(79020), BindingFlags.InvokeMethod, null, comClient, new object[2] { GetCertificateId(), data }).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1122494) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1122012) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// Both branches emit 20 lines. They share the first three lines, the seventh line and
			// the last seven, and differ in the rest, so a change to a shared line must be made in
			// both branches.
			if (UseCustomLayOut)
			{
				script.AppendLine(StringTable.StringTable.GetString2(199042));
				script.AppendLine(StringTable.StringTable.GetString2(1122524));
				script.AppendLine(StringTable.StringTable.GetString2(1122598));
				script.AppendLine(StringTable.StringTable.GetString2(1123366));
				script.AppendLine(StringTable.StringTable.GetString2(1123860));
				script.AppendLine(StringTable.StringTable.GetString2(1124284));
				script.AppendLine(StringTable.StringTable.GetString2(1124578));
				script.AppendLine(StringTable.StringTable.GetString2(1125076));
				script.AppendLine(StringTable.StringTable.GetString2(107334));
				script.AppendLine(StringTable.StringTable.GetString2(1125382));
				script.AppendLine(StringTable.StringTable.GetString2(1125734));
				script.AppendLine(StringTable.StringTable.GetString2(1126002));
				script.AppendLine(StringTable.StringTable.GetString2(1126700));
				script.AppendLine(StringTable.StringTable.GetString2(1127008));
				script.AppendLine(StringTable.StringTable.GetString2(1127394));
				script.AppendLine(StringTable.StringTable.GetString2(1127788));
				script.AppendLine(StringTable.StringTable.GetString2(1128280));
				script.AppendLine(StringTable.StringTable.GetString2(1128730));
				script.AppendLine(StringTable.StringTable.GetString2(1129176));
				script.AppendLine(StringTable.StringTable.GetString2(1129582));
			}
			else
			{
				script.AppendLine(StringTable.StringTable.GetString2(199042));
				script.AppendLine(StringTable.StringTable.GetString2(1122524));
				script.AppendLine(StringTable.StringTable.GetString2(1122598));
				script.AppendLine(StringTable.StringTable.GetString2(1129954));
				script.AppendLine(StringTable.StringTable.GetString2(1130528));
				script.AppendLine(StringTable.StringTable.GetString2(1131032));
				script.AppendLine(StringTable.StringTable.GetString2(1124578));
				script.AppendLine(StringTable.StringTable.GetString2(1131418));
				script.AppendLine(StringTable.StringTable.GetString2(1131820));
				script.AppendLine(StringTable.StringTable.GetString2(1132918));
				script.AppendLine(StringTable.StringTable.GetString2(1133350));
				script.AppendLine(StringTable.StringTable.GetString2(1134434));
				script.AppendLine(StringTable.StringTable.GetString2(1135212));
				script.AppendLine(StringTable.StringTable.GetString2(1127008));
				script.AppendLine(StringTable.StringTable.GetString2(1127394));
				script.AppendLine(StringTable.StringTable.GetString2(1127788));
				script.AppendLine(StringTable.StringTable.GetString2(1128280));
				script.AppendLine(StringTable.StringTable.GetString2(1128730));
				script.AppendLine(StringTable.StringTable.GetString2(1129176));
				script.AppendLine(StringTable.StringTable.GetString2(1129582));
			}
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			// Two fixed lines of page markup; nothing depends on provider state.
			script.AppendLine(StringTable.StringTable.GetString2(1135666));
			script.AppendLine(StringTable.StringTable.GetString2(1135872));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			// No name is supplied, and EpClientJS4JS likewise returns an empty builder.
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			// Fixed string, independent of any certificate.
			return StringTable.StringTable.GetString2(69820);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			// The pin is never checked, and 2 is returned for every input.
			return 2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// A new dictionary with three fixed pairs is built on each call, so callers may change
			// it without affecting later calls.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(1136084)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(1138752)
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComCertificateProvider()
		{
			// The array is built once here and reused by GetProgID on every call.
			progIds = new string[3] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(114026), StringTable.StringTable.GetString2(587574) };
		}
	}
}
