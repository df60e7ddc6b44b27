/*
 * Implements a CommonCA signing provider that drives COM components, creating each from a class ID
 * and calling it only through late-bound InvokeMember, so member names and arguments are resolved
 * at run time. CAInit creates the shared signed-data, signer, extra and store objects that
 * SignData and DataVerify reuse, so it must run first; DataVerifyOnServer alone creates its
 * signed-data object when it is missing. Signing hashes the input, puts the hash into the
 * signed-data object, attaches a lazily loaded certificate to the signer and returns the signing
 * result as text. Verification loads a signed message, reads its content back and compares it with
 * a fresh hash of the data. Most other overrides return fixed values or empty strings.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using NorvoBex;

namespace CaProviders
{
	/// <summary>
	/// All methods read and write the same fields, so state from one call, such as the cached
	/// certificate and thumbprint, carries over to later calls on the same instance.
	/// </summary>
	internal class CaSignProvider : NorvoBex.CommonCA
    {
		/// <summary>
		/// Created in CAInit or by DataVerifyOnServer; SignData sets the hash to sign on it, and
		/// the verify methods load incoming messages into it.
		/// </summary>
		private object signedDataObject;
		private object signerObject;
		private object extraObject;
		/// <summary>
		/// Stays empty until FindSigningCertificateThumbprint fills it, and LoadCertificate treats
		/// the empty value as the signal to search the store first. CAClose does not reset it, so
		/// later loads reuse the thumbprint already found.
		/// </summary>
		private string certificateThumbprint;
		/// <summary>
		/// Opened again by each load path before its certificate collection is read.
		/// </summary>
		private object certificateStore;
		/// <summary>
		/// Cached after the first successful load. It is null after construction and after CAClose,
		/// which makes the next SignData or GetCertConext call load it again.
		/// </summary>
		private object certificate;
		/// <summary>
		/// Set only by the constructor and returned as-is by GetProgID.
		/// </summary>
		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 145;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int mode)
		{
			try
			{
				// Each class ID comes from the string table, is resolved to a COM type and is
				// instantiated. The first failure aborts the remaining steps and leaves the later
				// fields null; the error is logged and 0 is returned.
				Type signedDataType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483624)));
				signedDataObject = Activator.CreateInstance(signedDataType);
				Type signerType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483700)));
				signerObject = Activator.CreateInstance(signerType);
				Type extraObjectType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483776)));
				extraObject = Activator.CreateInstance(extraObjectType);
				Type storeType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483548)));
				certificateStore = Activator.CreateInstance(storeType);
				// 1 means all four objects were created.
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2416742) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2416772) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only drops the references; the thumbprint keeps its value.
			signedDataObject = null;
			extraObject = null;
			signerObject = null;
			certificateStore = null;
			certificate = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int mode, string certInfo, string pin)
        {
            try {
                // Accepts every mode, certificate info and PIN without checking them and reports
                // 1.
                return 1;
            }
            catch
            {
                return 0;
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
            try {
                return "";
			}
			catch (Exception)
			{
				return "";
			}
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				// Lazy load: the first call pays for the store search, and later calls reuse the
				// cached object.
				if (certificate == null)
				{
					certificate = LoadCertificate();
				}
				object cert = certificate;
				// Calls a method on the certificate with the single argument 0 and returns its
				// result as text. Any failure, including a failed load, is logged and yields an
				// empty string.
				return cert.GetType().InvokeMember(StringTable.StringTable.GetString2(484656), BindingFlags.InvokeMethod, null, cert, new object[1] { 0 }).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2416798) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2416772) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ComputeHash(string data)
		{
			// A new hashing object is created on every call, so no hash state carries over between
			// inputs. Errors propagate to the caller's catch block.
			object hashedData = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2416838))));
			// Sets one property to 0 before hashing. Because every hash uses the same setting, a
			// hash recomputed during verification can be compared with the signed content.
			hashedData.GetType().InvokeMember(StringTable.StringTable.GetString2(1055028), BindingFlags.SetProperty, null, hashedData, new object[1] { 0 });
			hashedData.GetType().InvokeMember(StringTable.StringTable.GetString2(2416914), BindingFlags.InvokeMethod, null, hashedData, new object[1] { data });
			// Reads the result property as a string. The verify methods compare this text form, so
			// equal input must give equal text.
			return hashedData.GetType().InvokeMember(StringTable.StringTable.GetString2(484740), BindingFlags.GetProperty, null, hashedData, null).ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private object LoadCertificate()
		{
			// Trace: on the first call the thumbprint is "", so the store is searched and the
			// field is set; the store is then opened again below and searched by that thumbprint.
			// On later calls the search step is skipped.
			if (certificateThumbprint == "")
			{
				// The return value is not needed here because the method also writes the field.
				FindSigningCertificateThumbprint();
			}
			try
			{
				// Opens the store with 2, a table string and 0 before each read.
				certificateStore.GetType().InvokeMember(StringTable.StringTable.GetString2(484084), BindingFlags.InvokeMethod, null, certificateStore, new object[3] { 2, StringTable.StringTable.GetString2(68924), 0 });
				object certificates = certificateStore.GetType().InvokeMember(StringTable.StringTable.GetString2(484150), BindingFlags.GetProperty, null, certificateStore, null);
				// Filters the collection with criterion 0 and the thumbprint, then reads the item
				// at index 1. If nothing matches, that access throws and control reaches the catch
				// block.
				object matchingCertificates = certificates.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, certificates, new object[2] { 0, certificateThumbprint });
				certificate = matchingCertificates.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), BindingFlags.GetProperty, null, matchingCertificates, new object[1] { 1 });
				return certificate;
			}
			catch
			{
				// Every failure, including an empty match, is replaced by one AlvorioCAException
				// whose message comes from the string table; the caught exception is discarded.
				throw new AlvorioCAException(0, StringTable.StringTable.GetString2(484096), null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string FindSigningCertificateThumbprint()
		{
			try
			{
				// Opens the store with a different table string from the one LoadCertificate uses.
				certificateStore.GetType().InvokeMember(StringTable.StringTable.GetString2(484084), BindingFlags.InvokeMethod, null, certificateStore, new object[3] { 2, StringTable.StringTable.GetString2(484236), 0 });
				object certificates = certificateStore.GetType().InvokeMember(StringTable.StringTable.GetString2(484150), BindingFlags.GetProperty, null, certificateStore, null);
				// Narrows the collection in two steps, first with criterion 12 and value 128, then
				// with criterion 9 alone; the item at index 1 of the result is taken as the
				// signing certificate.
				object signingCertificates = certificates.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, certificates, new object[2] { 12, 128 });
				object validCertificates = signingCertificates.GetType().InvokeMember(StringTable.StringTable.GetString2(484178), BindingFlags.InvokeMethod, null, signingCertificates, new object[1] { 9 });
				object signingCertificate = validCertificates.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), BindingFlags.GetProperty, null, validCertificates, new object[1] { 1 });
				// Reads a property of that certificate as text and stores it in the field, which
				// LoadCertificate then uses as its search key.
				certificateThumbprint = signingCertificate.GetType().InvokeMember(StringTable.StringTable.GetString2(484212), BindingFlags.GetProperty, null, signingCertificate, null).ToString();
				return certificateThumbprint;
			}
			catch
			{
				throw new AlvorioCAException(0, StringTable.StringTable.GetString2(484096), null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short signType)
		{
            try {
                // Hashes first, so the signed content is the hash of data rather than data itself.
                // The verify methods rely on this by hashing their input the same way.
                string hash = ComputeHash(data);
                signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), BindingFlags.SetProperty, null, signedDataObject, new object[1] { hash });
                // Reuses the cached certificate. On the first call LoadCertificate runs, and any
                // exception it throws is caught below and turned into an empty result.
                if (certificate == null)
                {
                    certificate = LoadCertificate();
                }
                // The signer must carry the certificate before the signing method runs.
                signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(386306), BindingFlags.SetProperty, null, signerObject, new object[1] { certificate });
                // Invokes the signing method with the signer, false and 0, and returns its result
                // as a string.
                return signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(74092), BindingFlags.InvokeMethod, null, signedDataObject, new object[3] { signerObject, false, 0 }).ToString();
            }
            catch (Exception ex)
            {
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2416926) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2416772) + ex.StackTrace);
                return "";
			}
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string p7Sign, string signedMessage, short signType, string certContent, short verifyCert, short verifyFlag)
		{
			try
            {
				// Loads signedMessage into the shared object with false and 0, replacing any
				// content set by an earlier sign call.
				signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(386332), BindingFlags.InvokeMethod, null, signedDataObject, new object[3] { signedMessage, false, 0 });
				string signedContent = signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), BindingFlags.GetProperty, null, signedDataObject, null).ToString();
				string expectedHash = ComputeHash(data);
				// Ordinal string equality: the message is accepted only when its content text
				// exactly equals the recomputed hash. A match returns table string 11324; a
				// mismatch or any exception returns 69826.
				if (signedContent.Equals(expectedHash))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2416950) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2416772) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + p7Sign + StringTable.StringTable.GetString2(94796) + signedMessage);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string certContent, string signedMessage)
        {
            // Unlike DataVerify, this method creates the signed-data object itself, so it works
            // without a prior CAInit.
            if (signedDataObject == null)
			{
				Type signedDataType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(483624)));
				signedDataObject = Activator.CreateInstance(signedDataType);
			}
            try
            {
				signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(386332), BindingFlags.InvokeMethod, null, signedDataObject, new object[3] { signedMessage, false, 0 });
				string signedContent = signedDataObject.GetType().InvokeMember(StringTable.StringTable.GetString2(484710), BindingFlags.GetProperty, null, signedDataObject, null).ToString();
				string expectedHash = ComputeHash(data);
				// Uses the same comparison as DataVerify, but returns 69826 on a match and 11324
				// on a mismatch or failure.
				if (signedContent.Equals(expectedHash))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2416974) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2416772) + ex.StackTrace);
				return StringTable.StringTable.GetString2(11324);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string certContent)
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string data)
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Builds the text line by line; each string-table entry becomes one line, in this
			// fixed order.
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(2417004));
			script.AppendLine(StringTable.StringTable.GetString2(2418628));
			script.AppendLine(StringTable.StringTable.GetString2(2419722));
			script.AppendLine(StringTable.StringTable.GetString2(2421284));
			script.AppendLine(StringTable.StringTable.GetString2(2422260));
			script.AppendLine(StringTable.StringTable.GetString2(2422788));
			script.AppendLine(StringTable.StringTable.GetString2(2422918));
			script.AppendLine(StringTable.StringTable.GetString2(2423358));
			script.AppendLine(StringTable.StringTable.GetString2(2423856));
			script.AppendLine(StringTable.StringTable.GetString2(2424328));
			script.AppendLine(StringTable.StringTable.GetString2(2424768));
			script.AppendLine(StringTable.StringTable.GetString2(2425146));
			script.AppendLine(StringTable.StringTable.GetString2(2426354));
			script.AppendLine(StringTable.StringTable.GetString2(2426718));
			script.AppendLine(StringTable.StringTable.GetString2(2427460));
			script.AppendLine(StringTable.StringTable.GetString2(2427762));
			script.AppendLine(StringTable.StringTable.GetString2(2428876));
			script.AppendLine(StringTable.StringTable.GetString2(2429550));
			script.AppendLine(StringTable.StringTable.GetString2(2429876));
			script.AppendLine(StringTable.StringTable.GetString2(2430284));
			script.AppendLine(StringTable.StringTable.GetString2(2431348));
			script.AppendLine(StringTable.StringTable.GetString2(2432374));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Three table entries, each appended as its own line.
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(501060));
			html.AppendLine(StringTable.StringTable.GetString2(587336));
			html.AppendLine(StringTable.StringTable.GetString2(2432700));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Returns an empty builder rather than null, so callers can append to the result
			// directly.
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
			return StringTable.StringTable.GetString2(69820);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			// Returns 2 for every PIN without checking it.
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
			// Builds a new dictionary on every call with three fixed key/value pairs from the
			// string table. The collection initializer calls Add, so it would throw if two keys
			// resolved to the same text.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(2432910)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(2436450)
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CaSignProvider()
		{
			// The empty thumbprint makes the first certificate load search the store.
			certificateThumbprint = "";
			// Two entries, the second empty. GetProgID returns this same array, so a caller that
			// changes it affects later calls.
			progIds = new string[2] { "n7kpj46AWTVQBJ0L7HB.7yOwqXV50LUDmZhR3HT.bXv6bo2VI2ZMp8Mifz7", "" };
		}
	}
}
