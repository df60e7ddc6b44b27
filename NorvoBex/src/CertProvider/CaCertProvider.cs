/*
 * Wraps a COM component, created from a CLSID held in the string table, behind the
 * NorvoBex.CommonCA overrides, and reaches each of its methods through late-bound
 * Type.InvokeMember calls. CAInit creates the instance into the signer field and CAClose drops it.
 * Every member that uses signer expects CAInit to have succeeded first, except DataVerifyOnServer,
 * which creates the instance itself when signer is null. Certificate queries share one call
 * sequence: open a session, make a selection call with 0 or 1, run a parameterless call, then read
 * a field chosen by an integer selector. Most failures are caught, logged and turned into an empty
 * string or a fixed value rather than thrown; the file read in GetEncryptSK is not caught.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using AxIWEBOALib;
using CaContracts;

namespace CertProvider
{
	/// <summary>
	/// Apart from the two fields below, the overrides keep no state between calls, so each
	/// certificate query repeats the full session and selection sequence.
	/// </summary>
	internal class CaCertProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Late-bound COM instance, null before CAInit and after CAClose. It is typed as object
		/// because every call goes through InvokeMember rather than a compiled interface.
		/// </summary>
		private object signer;

		/// <summary>
		/// Set once by the constructor to two string table entries. GetProgID hands out this same
		/// array, so a caller that writes into it changes what later callers see.
		/// </summary>
		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 18;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int flag)
		{
			try
			{
				// The CLSID string comes from the string table. A malformed GUID string makes the
				// Guid constructor throw, and an unregistered class makes Activator.CreateInstance
				// throw; either way the catch logs the error and returns 0.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(299220)));
				signer = Activator.CreateInstance(typeFromCLSID);
				// 1 means signer is ready; on failure, callers get 0 after the message and stack
				// trace are shown through ShowLog.
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(879154) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only releases the reference. Later calls that use signer fail into their catch
			// blocks until CAInit runs again, except DataVerifyOnServer, which recreates the
			// instance.
			signer = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void OpenSession()
		{
			try
			{
				// Calls the string-table member name with argument 1. Errors are logged and
				// swallowed, so callers go on and fail in their own later calls if this step did
				// not work.
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299348), BindingFlags.InvokeMethod, null, signer, new object[1] { 1 });
			}
			catch (Exception)
			{
				ShowLog(StringTable.StringTable.GetString2(299398));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int flag, string first, string second)
		{
			try
			{
				// Returns 1 for every flag and string pair; certificate access happens later in
				// the query methods.
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(879222) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// First of four steps shared by the certificate queries: OpenSession, a selection
				// call with 0, a parameterless call, then a read of field 4.
				OpenSession();
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), BindingFlags.InvokeMethod, null, signer, new object[1] { 0 });
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), BindingFlags.InvokeMethod, null, signer, null);
				// If the component returns null, ToString throws NullReferenceException, and the
				// catch turns that into an empty string.
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), BindingFlags.InvokeMethod, null, signer, new object[1] { 4 }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(879258) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				OpenSession();
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), BindingFlags.InvokeMethod, null, signer, new object[1] { 0 });
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), BindingFlags.InvokeMethod, null, signer, null);
				// Identical to GetCertSN except that field 8 is read.
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), BindingFlags.InvokeMethod, null, signer, new object[1] { 8 }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(879298) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				OpenSession();
				// Passes 1 rather than 0 to the selection call and reads field 6.
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), BindingFlags.InvokeMethod, null, signer, new object[1] { 1 });
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), BindingFlags.InvokeMethod, null, signer, null);
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), BindingFlags.InvokeMethod, null, signer, new object[1] { 6 }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(879340) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string certificate)
		{
			try
			{
				// Returns a fixed string table entry whatever certificate is passed; the component
				// is not consulted.
				return StringTable.StringTable.GetString2(299666);
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(879384) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				OpenSession();
				// Selection 0 with field 9. GetCertEncrypt reads the same field 9 after selection
				// 1, so the two methods differ only in that argument.
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), BindingFlags.InvokeMethod, null, signer, new object[1] { 0 });
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), BindingFlags.InvokeMethod, null, signer, null);
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), BindingFlags.InvokeMethod, null, signer, new object[1] { 9 }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(879428) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short mode)
		{
			try
			{
				// Opens the session directly rather than through OpenSession, so a failure here is
				// not swallowed and aborts signing through the outer catch.
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299348), BindingFlags.InvokeMethod, null, signer, new object[1] { 1 });
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), BindingFlags.InvokeMethod, null, signer, new object[1] { 0 });
				// Signing continues only if the parameterless call returns text equal to entry
				// 69826. Any other reply logs entry 299866 and returns an empty string.
				if (StringTable.StringTable.GetString2(69826) == signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), BindingFlags.InvokeMethod, null, signer, null).ToString())
				{
					// The data and entry 11324 go to the signing member, whose reply must also
					// equal entry 69826 before the result getter is read.
					if (StringTable.StringTable.GetString2(69826) == signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299824), BindingFlags.InvokeMethod, null, signer, new object[2] { data, StringTable.StringTable.GetString2(11324) }).ToString())
					{
						// The signature text comes from a separate parameterless getter, read only
						// after the signing call matched.
						return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299836), BindingFlags.InvokeMethod, null, signer, null).ToString();
					}
					ShowLog(StringTable.StringTable.GetString2(299866));
					return "";
				}
				ShowLog(StringTable.StringTable.GetString2(299866));
				return "";
			}
			catch (Exception ex)
			{
				// The logged message ends with the input data, so the failing payload appears in
				// the log.
				ShowLog(StringTable.StringTable.GetString2(879474) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signature, string certificate, short flag1, string extra, short flag2, short flag3)
		{
			try
			{
				// The verify member takes data, certificate and signature in that order, followed
				// by entries 11324 and 69826. A reply equal to 69826 makes this method return
				// 11324; any other reply makes it return 69826.
				if (signer.GetType().InvokeMember(StringTable.StringTable.GetString2(74376), BindingFlags.InvokeMethod, null, signer, new object[5] { data, certificate, signature, StringTable.StringTable.GetString2(11324), StringTable.StringTable.GetString2(69826) }).ToString() == StringTable.StringTable.GetString2(69826))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				// The log appends data, signature and certificate, each after its own string table
				// label.
				ShowLog(StringTable.StringTable.GetString2(879504) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + signature + StringTable.StringTable.GetString2(94796) + certificate);
				// Exceptions, including one caused by a null signer, return entry 69826, the same
				// value as a non-matching reply.
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string signature, string certificate)
		{
			try
			{
				// Unlike the other members, this one creates the component on demand, so it works
				// without CAInit; the instance is kept in signer for later calls.
				if (signer == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(299220)));
					signer = Activator.CreateInstance(typeFromCLSID);
				}
				// Same call as in DataVerify, but here a reply equal to 69826 returns 69826 and
				// any other reply returns 11324.
				if (signer.GetType().InvokeMember(StringTable.StringTable.GetString2(74376), BindingFlags.InvokeMethod, null, signer, new object[5] { data, certificate, signature, StringTable.StringTable.GetString2(11324), StringTable.StringTable.GetString2(69826) }).ToString() == StringTable.StringTable.GetString2(69826))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				// Logged through WriteLog at Error level instead of ShowLog; the method then
				// returns 11324.
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(879534) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return StringTable.StringTable.GetString2(11324);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				OpenSession();
				// Selection 1 with field 9; the fallback branch of GetEncryptSK repeats this same
				// read.
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), BindingFlags.InvokeMethod, null, signer, new object[1] { 1 });
				signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), BindingFlags.InvokeMethod, null, signer, null);
				return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), BindingFlags.InvokeMethod, null, signer, new object[1] { 9 }).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(879570) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string certFilePath)
		{
			string sessionKey = "";
			// An existing file at certFilePath is used first. Otherwise the certificate is read
			// from the component with selection 1 and field 9.
			if (File.Exists(certFilePath))
			{
				ShowLog(StringTable.StringTable.GetString2(879616));
				// Four string table substrings are removed from the file text before it is passed
				// on. File.ReadAllText sits outside the try, so read errors reach the caller.
				string certContent = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				certContent = certContent.Replace(StringTable.StringTable.GetString2(80340), "");
				certContent = certContent.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					// The encrypt member receives data, the stripped certificate text and entry
					// 11324. The key getter runs only when the reply equals entry 69826; otherwise
					// sessionKey stays empty.
					if (StringTable.StringTable.GetString2(69826) == signer.GetType().InvokeMember(StringTable.StringTable.GetString2(300018), BindingFlags.InvokeMethod, null, signer, new object[3] { data, certContent, StringTable.StringTable.GetString2(11324) }).ToString())
					{
						sessionKey = signer.GetType().InvokeMember(StringTable.StringTable.GetString2(300046), BindingFlags.InvokeMethod, null, signer, null).ToString();
					}
				}
				catch (Exception ex)
				{
					ShowLog(StringTable.StringTable.GetString2(879652) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
					return "";
				}
			}
			else
			{
				ShowLog(StringTable.StringTable.GetString2(879690));
				try
				{
					// The session, selection and parameterless calls are written out here instead
					// of calling OpenSession, so a failure in any of them returns an empty string.
					signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299348), BindingFlags.InvokeMethod, null, signer, new object[1] { 1 });
					signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299454), BindingFlags.InvokeMethod, null, signer, new object[1] { 1 });
					signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299492), BindingFlags.InvokeMethod, null, signer, null);
					string encryptCert = signer.GetType().InvokeMember(StringTable.StringTable.GetString2(299516), BindingFlags.InvokeMethod, null, signer, new object[1] { 9 }).ToString();
					// An empty certificate skips encryption and leaves sessionKey empty.
					if ("" != encryptCert && StringTable.StringTable.GetString2(69826) == signer.GetType().InvokeMember(StringTable.StringTable.GetString2(300018), BindingFlags.InvokeMethod, null, signer, new object[3] { data, encryptCert, StringTable.StringTable.GetString2(11324) }).ToString())
					{
						sessionKey = signer.GetType().InvokeMember(StringTable.StringTable.GetString2(300046), BindingFlags.InvokeMethod, null, signer, null).ToString();
					}
				}
				catch (Exception ex)
				{
					ShowLog(StringTable.StringTable.GetString2(879726) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
					return "";
				}
			}
			string result = sessionKey.ToString();
			if (result.Length > 0)
			{
				// Drops the last character, then trims trailing '=' characters. For example,
				// "abc==X" becomes "abc==" and then "abc". An empty key skips Substring and stays
				// empty.
				result = result.Substring(0, result.Length - 1);
			}
			return result.TrimEnd('=');
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encrypted)
		{
			try
			{
				// The encrypted text goes to the decrypt member. Only a reply equal to entry 69826
				// leads to reading the result with argument 0; any other reply yields an empty
				// string.
				string decryptResult = signer.GetType().InvokeMember(StringTable.StringTable.GetString2(300190), BindingFlags.InvokeMethod, null, signer, new object[1] { encrypted }).ToString();
				if (StringTable.StringTable.GetString2(69826) == decryptResult)
				{
					return signer.GetType().InvokeMember(StringTable.StringTable.GetString2(300218), BindingFlags.InvokeMethod, null, signer, new object[1] { 0 }).ToString();
				}
				return "";
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(879764) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Both layouts emit 16 lines. The first two and the last five entries are shared, and
			// the nine lines in between depend on UseCustomLayOut.
			StringBuilder script = new StringBuilder();
			if (UseCustomLayOut)
			{
				script.AppendLine(StringTable.StringTable.GetString2(199042));
				script.AppendLine(StringTable.StringTable.GetString2(300278));
				script.AppendLine(StringTable.StringTable.GetString2(254808));
				script.AppendLine(StringTable.StringTable.GetString2(300498));
				script.AppendLine(StringTable.StringTable.GetString2(255954));
				script.AppendLine(StringTable.StringTable.GetString2(256384));
				script.AppendLine(StringTable.StringTable.GetString2(562748));
				script.AppendLine(StringTable.StringTable.GetString2(172144));
				script.AppendLine(StringTable.StringTable.GetString2(226696));
				script.AppendLine(StringTable.StringTable.GetString2(257342));
				script.AppendLine(StringTable.StringTable.GetString2(301274));
				script.AppendLine(StringTable.StringTable.GetString2(258412));
				script.AppendLine(StringTable.StringTable.GetString2(301948));
				script.AppendLine(StringTable.StringTable.GetString2(302722));
				script.AppendLine(StringTable.StringTable.GetString2(303178));
				script.AppendLine(StringTable.StringTable.GetString2(879798));
			}
			else
			{
				// Default layout: the same opening and closing entries as above, with its own nine
				// middle lines.
				script.AppendLine(StringTable.StringTable.GetString2(199042));
				script.AppendLine(StringTable.StringTable.GetString2(300278));
				script.AppendLine(StringTable.StringTable.GetString2(303746));
				script.AppendLine(StringTable.StringTable.GetString2(304276));
				script.AppendLine(StringTable.StringTable.GetString2(304802));
				script.AppendLine(StringTable.StringTable.GetString2(305326));
				script.AppendLine(StringTable.StringTable.GetString2(627836));
				script.AppendLine(StringTable.StringTable.GetString2(98328));
				script.AppendLine(StringTable.StringTable.GetString2(628590));
				script.AppendLine(StringTable.StringTable.GetString2(306572));
				script.AppendLine(StringTable.StringTable.GetString2(307096));
				script.AppendLine(StringTable.StringTable.GetString2(258412));
				script.AppendLine(StringTable.StringTable.GetString2(301948));
				script.AppendLine(StringTable.StringTable.GetString2(302722));
				script.AppendLine(StringTable.StringTable.GetString2(303178));
				script.AppendLine(StringTable.StringTable.GetString2(879798));
			}
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Two fixed string table lines. A new builder is returned on each call, so callers can
			// append to it without affecting later calls.
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(307944));
			script.AppendLine(StringTable.StringTable.GetString2(308150));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			// An empty name; EpClientJS4JS below likewise returns an empty builder.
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
			// A fixed string table entry, independent of any loaded certificate.
			return StringTable.StringTable.GetString2(69820);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			try
			{
				// The ActiveX control is added to a new Form that is never shown, between
				// BeginInit and EndInit, which is the ISupportInitialize bracket used when hosting
				// an AxHost control before calling into it.
				AxDocEdit docEdit = new AxDocEdit();
				Form form = new Form();
				((ISupportInitialize)docEdit).BeginInit();
				form.Controls.Add(docEdit);
				((ISupportInitialize)docEdit).EndInit();
				// The PIN is checked with first argument 2 and an empty third argument. Only a
				// return of 1 counts as a match; other values give 0, and exceptions give 2.
				if (docEdit.CheckUserPin(2, pin, "") == 1)
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(880076) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(879190) + ex.StackTrace);
				return 2;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Builds a new dictionary with three fixed key/value pairs on every call, so callers
			// can change their copy freely.
			return new Dictionary<string, string>
			{
				{ StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
				{ StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(880114) },
				{ StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(883526) }
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CaCertProvider()
		{
			// Only progIds is set here; signer stays null until CAInit.
			progIds = new string[2] { StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(265534) };
		}
	}
}
