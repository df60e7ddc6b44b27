/*
 * Wraps two certificate back ends behind the NorvoBex.CommonCA contract. Mode 1 uses a SignX
 * engine that lists certificates through filters. Mode 2 uses a CertificateX collection that
 * selects certificates by a key-usage filter and shows a selection dialog when several match.
 * CAInit creates and loads the engine and the collection. CertInit probes a COM object to choose
 * the mode and loads a signing and an encryption certificate; the getters, SignData, DataVerify,
 * GetEncryptSK and GetDecryptSK then branch on that stored mode. Many methods catch exceptions,
 * log them and return an empty string or 0, and CAClose clears all shared state.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using CaProviderBase = NorvoBex.CommonCA;
using CertificateLib;
using NorvoBex;
using ResourceStrings;
using SignXLib;

namespace SignatureCaAdapter
{
	using StringTable = global::ResourceStrings.StringTable;
	/// <summary>
	/// Provider whose behaviour depends on providerMode: 1 routes calls through signX and the ICert
	/// fields, 2 through certCollection and the CertificateXClass fields, and any other value makes
	/// most operations return an empty string or a failure result.
	/// </summary>
	internal class CertificateCaProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Set to 1 once signX.LoadEngine has run and cleared to 0 to force a reload; SignData,
		/// GetDecryptSK and CAClose reset it.
		/// </summary>
		private int engineLoaded;

		/// <summary>
		/// Set to 1 once signX has been constructed; cleared together with engineLoaded so the next
		/// CreateSignEngine builds a fresh engine.
		/// </summary>
		private int engineCreated;

		private SignXObjectClass signX;

		/// <summary>
		/// Mode 1 signing certificate, taken from signCerts; it keeps its previous value when a
		/// listing finds nothing or throws.
		/// </summary>
		private ICert signCert;

		private ICerts signCerts;

		private ICert encryptCert;

		private ICerts encryptCerts;

		/// <summary>
		/// Mode 2 signing certificate; the getters load it on demand when it is still null.
		/// </summary>
		private CertificateXClass signCertX;

		private CertificateXClass encryptCertX;

		/// <summary>
		/// Shared mode 2 collection, created in CAInit; LoadSignX509Cert and LoadEncryptX509Cert
		/// reuse it with different key-usage filters.
		/// </summary>
		private CertificateCollectionXClass certCollection;

		/// <summary>
		/// 0 until CertInit runs DetectProviderMode, which returns 0 on failure; CAClose resets it
		/// to 0.
		/// </summary>
		private int providerMode;

		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Fixed type code reported to callers; the CAType argument that CAInit and CertInit
			// receive does not affect this value.
			return 257;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void CreateSignEngine()
		{
			// The guard makes repeated calls cheap, so CAInit and CheckUserPin can both call this
			// without creating a second engine.
			if (engineCreated == 0)
			{
				signX = new SignXObjectClass();
				engineCreated = 1;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadSignEngine()
		{
			// Requires signX to exist, so CreateSignEngine must run first; otherwise signX is null
			// and this call throws.
			if (engineLoaded == 0)
			{
				signX.LoadEngine((PROVIDER_TYPE)1, "", 1);
				engineLoaded = 1;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadSignCerts()
		{
			try
			{
				// Existing filters are cleared first so that the signing and encryption listings
				// do not combine their filters on the shared engine.
				signX.ClearCertFilters((PROVIDER_TYPE)0);
				signX.AddCertFilter(StringTable.uxNGTSVKIAB(834464), StringTable.uxNGTSVKIAB(807074), (PROVIDER_TYPE)1, (ENCODING)0);
				signCerts = signX.ListCerts((PROVIDER_TYPE)0);
				// ICerts is indexed from 1, hence i + 1; the loop leaves the last listed
				// certificate in signCert. With no matches the loop body never runs and signCert
				// keeps its earlier value.
				for (int i = 0; i < signCerts.Count; i++)
				{
					signCert = (ICert)signCerts[i + 1];
				}
			}
			catch (Exception)
			{
				// Failures are only shown, not rethrown, so CertInit goes on to load the
				// encryption certificates.
				ShowLog(StringTable.uxNGTSVKIAB(834484));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadEncryptCerts()
		{
			try
			{
				// Same steps as LoadSignCerts, but with a different filter value, and the results
				// go into encryptCerts and encryptCert.
				signX.ClearCertFilters((PROVIDER_TYPE)0);
				signX.AddCertFilter(StringTable.uxNGTSVKIAB(834464), StringTable.uxNGTSVKIAB(834506), (PROVIDER_TYPE)1, (ENCODING)0);
				encryptCerts = signX.ListCerts((PROVIDER_TYPE)0);
				for (int i = 0; i < encryptCerts.Count; i++)
				{
					encryptCert = (ICert)encryptCerts[i + 1];
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(834516) + ex.ToString());
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LoadSignX509Cert()
		{
			// Quiet and CF_KeyUsage are set on the shared collection before every Load, so the
			// filter from the previous call (16 or 32) does not carry over. GetAt here is 0-based,
			// unlike ICerts.
			certCollection.Quiet = 1;
			certCollection.CF_KeyUsage = 32;
			int count = certCollection.Load();
			// No match returns false and leaves signCertX unchanged.
			if (count == 0)
			{
				return false;
			}
			if (count == 1)
			{
				signCertX = (CertificateXClass)certCollection.GetAt(0);
				return true;
			}
			// With two or more matches the user chooses one in a dialog; the result is stored as
			// returned, so callers that read signCertX still check it for null.
			signCertX = (CertificateXClass)certCollection.SelectCertificateDialog();
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LoadEncryptX509Cert()
		{
			// Mirror of LoadSignX509Cert using key-usage filter 16 and storing into encryptCertX;
			// mode 2 encryption and decryption call it again on every use, so the dialog can
			// reappear.
			certCollection.Quiet = 1;
			certCollection.CF_KeyUsage = 16;
			int count = certCollection.Load();
			if (count == 0)
			{
				return false;
			}
			if (count == 1)
			{
				encryptCertX = (CertificateXClass)certCollection.GetAt(0);
				return true;
			}
			encryptCertX = (CertificateXClass)certCollection.SelectCertificateDialog();
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			// Returns the field's own array, not a copy; a caller that changes an element changes
			// what later calls see.
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int CAType)
		{
			try
			{
				// The engine must exist and be loaded before certificates can be listed; both
				// calls are no-ops if CAInit runs twice without CAClose.
				CreateSignEngine();
				LoadSignEngine();
				certCollection = new CertificateCollectionXClass();
				certCollection.CryptoInterface = 1;
				certCollection.ProviderModuleName = StringTable.uxNGTSVKIAB(44922);
				// The count returned here is ignored; the collection only needs to exist with its
				// interface and module settings for the later filtered loads.
				certCollection.Load();
				return 1;
			}
			catch (Exception ex)
			{
				// Failures are logged with the message and stack trace and reported as 0 rather
				// than thrown.
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834538) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int CAType, string Authenc_PfxString, string pin)
		{
			try
			{
				// The mode is recomputed on every CertInit, and every later dispatch reads the
				// stored value.
				providerMode = DetectProviderMode();
				if (providerMode == 1)
				{
					LoadSignCerts();
					LoadEncryptCerts();
					// Mode 1 succeeds if at least one of the two certificates was found, for
					// example a signing certificate alone.
					if (signCert == null && encryptCert == null)
					{
						return 0;
					}
					return 1;
				}
				if (providerMode == 2)
				{
					// Mode 2 needs both loads to return true; because && short-circuits, the
					// encryption certificate is not loaded when the signing load fails.
					if (LoadSignX509Cert() && LoadEncryptX509Cert())
					{
						// Covers the case where both selection dialogs returned null even though
						// matches were counted.
						if (signCertX == null && encryptCertX == null)
						{
							return 0;
						}
						return 1;
					}
					return 0;
				}
				// Mode 0, the DetectProviderMode failure value, falls through to 0.
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834598) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Everything is released and the flags are reset, so CreateSignEngine and
			// LoadSignEngine do real work again after the next CAInit.
			certCollection = null;
			signCertX = null;
			encryptCertX = null;
			signX = null;
			engineCreated = 0;
			engineLoaded = 0;
			signCert = null;
			signCerts = null;
			encryptCert = null;
			encryptCerts = null;
			providerMode = 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				if (providerMode == 1)
				{
					// The mode 1 serial number is lowercased; the mode 2 value is returned exactly
					// as CertificateX reports it.
					return signCert.GetItem(StringTable.uxNGTSVKIAB(834630), (ENCODING)0).ToLower();
				}
				if (providerMode == 2)
				{
					if (signCertX == null)
					{
						// If no certificate matches, signCertX stays null, and the property read
						// below throws and is caught, so the result is an empty string.
						LoadSignX509Cert();
					}
					return signCertX.SerialNumber;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834646) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				if (providerMode == 1)
				{
					return signCert.GetItem(StringTable.uxNGTSVKIAB(834682), (ENCODING)2);
				}
				if (providerMode == 2)
				{
					if (signCertX == null)
					{
						LoadSignX509Cert();
					}
					string friendlyName = signCertX.FriendlyName;
					// If the pattern matches, capture group 1 of the first match replaces the
					// friendly name; with no match the whole friendly name is returned unchanged.
					Regex regex = new Regex(StringTable.uxNGTSVKIAB(74114), RegexOptions.IgnoreCase | RegexOptions.Compiled);
					MatchCollection matchCollection = regex.Matches(friendlyName);
					if (matchCollection.Count > 0)
					{
						friendlyName = matchCollection[0].Groups[1].Value;
					}
					return friendlyName;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834706) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				if (providerMode == 1)
				{
					return signCert.GetItem(StringTable.uxNGTSVKIAB(834744), (ENCODING)0);
				}
				if (providerMode == 2)
				{
					if (signCertX == null)
					{
						LoadSignX509Cert();
					}
					// Mode 1 returns a GetItem field and mode 2 returns NotAfterSystemTime; the
					// two text formats come from different libraries.
					return signCertX.NotAfterSystemTime;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834764) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string yuanTag)
		{
			try
			{
				if (providerMode == 1)
				{
					// Mode 1 reads a GetItem field and replaces one string-table entry with
					// another inside it; mode 2 returns the Issuer property instead.
					return signCert.GetItem(StringTable.uxNGTSVKIAB(563606), (ENCODING)2).Replace(StringTable.uxNGTSVKIAB(42144), StringTable.uxNGTSVKIAB(92362));
				}
				if (providerMode == 2)
				{
					if (signCertX == null)
					{
						LoadSignX509Cert();
					}
					return signCertX.Issuer;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834804) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSubject()
		{
			// Unlike the other getters, this one has no try block, and mode 1 returns an empty
			// string without querying the certificate.
			if (providerMode == 1)
			{
				return "";
			}
			if (providerMode == 2)
			{
				if (signCertX == null)
				{
					LoadSignX509Cert();
				}
				// The null check keeps this method from throwing when no signing certificate could
				// be loaded.
				return signCertX == null ? "" : signCertX.OrganizationCode;
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				if (providerMode == 1)
				{
					// Returns the raw certificate content that DataVerify in mode 1 uses as its
					// fallback certificate.
					return signCert.GetContent((CERT_ENCODING)0);
				}
				if (providerMode == 2)
				{
					if (signCertX == null)
					{
						LoadSignX509Cert();
					}
					return signCertX.Content;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834844) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string sourstring, short safeFlag)
		{
			try
			{
				if (providerMode == 1)
				{
					// Clearing both flags forces a newly constructed and loaded engine and a fresh
					// certificate listing before each mode 1 signature, so signCert reflects the
					// certificates present at signing time.
					engineLoaded = 0;
					engineCreated = 0;
					CreateSignEngine();
					LoadSignEngine();
					LoadSignCerts();
					LoadEncryptCerts();
					return signCert.SignData(sourstring);
				}
				if (providerMode == 2)
				{
					if (signCertX == null)
					{
						LoadSignX509Cert();
					}
					// Mode 2 signs the string with PKCS1String on the signing certificate.
					return signCertX.PKCS1String(sourstring);
				}
				return "";
			}
			catch (Exception ex)
			{
				// The log entry includes the data that was being signed.
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834886) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace + StringTable.uxNGTSVKIAB(32656) + sourstring);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string tag, string signcert, string sign, short signType, string certTrustMethod, short certLogicType, short validFlag)
		{
			string result;
			try
			{
				string certContent;
				if (providerMode == 1)
				{
					// An empty or null certificate argument falls back to this provider's own mode
					// 1 signing certificate; mode 2 has no such fallback.
					certContent = string.IsNullOrEmpty(signcert) ? signCert.GetContent((CERT_ENCODING)0) : signcert;
					// The verifier's return value is passed back as its string form, with no
					// mapping.
					result = signX.VerifySignedData(sign, certContent, tag).ToString();
				}
				else if (providerMode == 2)
				{
					// Recreated when missing, for example after CAClose, because only a collection
					// can build a certificate from Base64.
					if (certCollection == null)
					{
						certCollection = new CertificateCollectionXClass();
					}
					CertificateXClass verifyCertX = (CertificateXClass)certCollection.CreateCertificateBase64(signcert);
					// Mode 2 maps results onto the two string-table entries: a PKCS1Verify result
					// whose text equals entry 4504 yields entry 4400, and any other result yields
					// 4504.
					if (verifyCertX.PKCS1Verify(sign, tag).ToString() == StringTable.uxNGTSVKIAB(4504))
					{
						result = StringTable.uxNGTSVKIAB(4400);
					}
					else
					{
						result = StringTable.uxNGTSVKIAB(4504);
					}
				}
				else
				{
					// Any mode other than 1 or 2, and any exception below, yields entry 4504.
					result = StringTable.uxNGTSVKIAB(4504);
				}
			}
			catch (Exception ex)
			{
				// The log entry includes the tag, the certificate and the signature that failed.
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834912) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace + StringTable.uxNGTSVKIAB(32818) + tag + StringTable.uxNGTSVKIAB(32832) + signcert + StringTable.uxNGTSVKIAB(32854) + sign);
				result = StringTable.uxNGTSVKIAB(4504);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string tag, string signCert, string sign)
		{
			try
			{
				// Returns the fixed entry 4504 without using its arguments.
				return StringTable.uxNGTSVKIAB(4504);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834938) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return StringTable.uxNGTSVKIAB(4400);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				if (providerMode == 1)
				{
					// Returns the mode 1 encryption certificate content; GetEncryptSK passes it to
					// EncryptMessage.
					return encryptCert.GetContent((CERT_ENCODING)0);
				}
				if (providerMode == 2)
				{
					if (encryptCertX == null)
					{
						LoadEncryptX509Cert();
					}
					return encryptCertX.Content;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(834970) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string source, string Sign_SerialNumber)
		{
			string result = "";
			// The second argument is treated as a file path. When that file exists, the data is
			// enveloped to the certificate in the file instead of this provider's encryption
			// certificate.
			if (File.Exists(Sign_SerialNumber))
			{
				try
				{
					ShowLog(StringTable.uxNGTSVKIAB(835012));
					// Five string-table entries are stripped from the file text before the
					// remainder is parsed as a certificate; if parsing fails, the catch below logs
					// the error and returns an empty string.
					string certText = File.ReadAllText(Sign_SerialNumber).Replace(StringTable.uxNGTSVKIAB(752), "").Replace(StringTable.uxNGTSVKIAB(810), "")
						.Replace(StringTable.uxNGTSVKIAB(2252), "");
					certText = certText.Replace(StringTable.uxNGTSVKIAB(864), "");
					certText = certText.Replace(StringTable.uxNGTSVKIAB(870), "");
					byte[] certBytes = Encoding.UTF8.GetBytes(certText);
					X509Certificate2 certificate = new X509Certificate2(certBytes);
					string issuer = certificate.Issuer;
					// The file certificate's issuer picks the back end: any issuer except table
					// entry 835044 is sealed through certCollection, which CAInit must have
					// created; that issuer is encrypted through signX.
					if (!(issuer == StringTable.uxNGTSVKIAB(835044)))
					{
						CertificateXClass fileCertX = (CertificateXClass)certCollection.CreateCertificateBase64(certText);
						return fileCertX.EnvSeal(source);
					}
					return signX.EncryptMessage(source, certText, 1u, (SYM_ALGOR)0, (ENCODING)2, 1);
				}
				catch (Exception ex)
				{
					WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(835172) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
					return "";
				}
			}
			try
			{
				ShowLog(StringTable.uxNGTSVKIAB(835206));
				if (providerMode == 1)
				{
					// Mode 1 encrypts to its own encryption certificate by passing its content
					// back into the engine.
					string certEncrypt = GetCertEncrypt();
					return signX.EncryptMessage(source, certEncrypt, 1u, (SYM_ALGOR)0, (ENCODING)2, 1);
				}
				if (providerMode == 2)
				{
					// Mode 2 reloads the encryption certificate on every call before sealing.
					LoadEncryptX509Cert();
					return encryptCertX.EnvSeal(source);
				}
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(835238) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return "";
			}
			// Reached only in a mode other than 1 or 2, and returns the initial empty string.
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string selope)
		{
			try
			{
				if (providerMode == 1)
				{
					// Same engine reset and certificate reload as SignData, so decryption uses the
					// encryption certificate present now.
					engineLoaded = 0;
					engineCreated = 0;
					CreateSignEngine();
					LoadSignEngine();
					LoadSignCerts();
					LoadEncryptCerts();
					return encryptCert.DecryptMessage(selope, (ENCODING)2, 1);
				}
				if (providerMode == 2)
				{
					LoadEncryptX509Cert();
					// EnvOpen's output is decoded from Base64 and then read as UTF-8 text; if the
					// output is not valid Base64, the outer catch logs the error and returns an
					// empty string.
					string opened = encryptCertX.EnvOpen(selope);
					byte[] openedBytes = Convert.FromBase64String(opened);
					try
					{
						return Encoding.UTF8.GetString(openedBytes);
					}
					catch (Exception)
					{
						// Falls back to the undecoded Base64 text.
						return opened;
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(835272) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int DetectProviderMode()
		{
			object activator = null;
			try
			{
				// Creates the COM object registered under a CLSID from the string table and
				// invokes one of its methods by name with argument 0.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(835302)));
				activator = Activator.CreateInstance(typeFromCLSID);
				// A non-empty result selects mode 2 and an empty result selects mode 1. A null
				// result makes ToString throw, which lands in the catch and gives 0.
				return !string.IsNullOrEmpty(activator.GetType().InvokeMember(StringTable.uxNGTSVKIAB(835378), BindingFlags.InvokeMethod, null, activator, new object[] { 0 }).ToString()) ? 2 : 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(835412) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// The configured value, or a string-table default when the setting is missing or
			// empty, is inserted twice into the ninth function body.
			string settingValue = ConfigurationManager.AppSettings[StringTable.uxNGTSVKIAB(835452)];
			if (string.IsNullOrEmpty(settingValue))
			{
				settingValue = StringTable.uxNGTSVKIAB(835488);
			}
			// The output follows the order of the AppendLine calls; where the string locals are
			// declared does not change the text.
			script.AppendLine(StringTable.uxNGTSVKIAB(46214));
			script.AppendLine(StringTable.uxNGTSVKIAB(46320));
			script.AppendLine(StringTable.uxNGTSVKIAB(836052));
			script.AppendLine(StringTable.uxNGTSVKIAB(836992));
			string functionBody1 = StringTable.uxNGTSVKIAB(837928);
			string functionBody2 = StringTable.uxNGTSVKIAB(838018);
			string functionBody3 = StringTable.uxNGTSVKIAB(838158);
			string functionBody4 = StringTable.uxNGTSVKIAB(838398);
			string functionBody5 = StringTable.uxNGTSVKIAB(838546);
			string functionBody6 = StringTable.uxNGTSVKIAB(838692);
			string functionBody7 = StringTable.uxNGTSVKIAB(838872);
			string functionBody8 = StringTable.uxNGTSVKIAB(839020);
			string functionBody9 = StringTable.uxNGTSVKIAB(839176) + settingValue + StringTable.uxNGTSVKIAB(839246) + settingValue + StringTable.uxNGTSVKIAB(839404);
			string functionBody10 = StringTable.uxNGTSVKIAB(839658);
			string functionBody11 = StringTable.uxNGTSVKIAB(839880);
			string functionBody12 = StringTable.uxNGTSVKIAB(840302);
			string functionBody13 = StringTable.uxNGTSVKIAB(840396);
			string functionBody14 = StringTable.uxNGTSVKIAB(840694);
			string functionBody15 = StringTable.uxNGTSVKIAB(840744);
			script.AppendLine(StringTable.uxNGTSVKIAB(840842));
			string functionName1 = StringTable.uxNGTSVKIAB(840882);
			script.AppendLine(StringTable.uxNGTSVKIAB(841088));
			script.AppendLine(StringTable.uxNGTSVKIAB(841562));
			string functionName2 = StringTable.uxNGTSVKIAB(842170);
			string functionName3 = StringTable.uxNGTSVKIAB(842380);
			string functionName4 = StringTable.uxNGTSVKIAB(842698);
			string functionName5 = StringTable.uxNGTSVKIAB(842896);
			string functionName6 = StringTable.uxNGTSVKIAB(843092);
			string functionName7 = StringTable.uxNGTSVKIAB(843256);
			string functionName8 = StringTable.uxNGTSVKIAB(843512);
			string functionName9 = StringTable.uxNGTSVKIAB(843750);
			script.AppendLine(StringTable.uxNGTSVKIAB(217480));
			string functionName10 = StringTable.uxNGTSVKIAB(843882);
			string functionName11 = StringTable.uxNGTSVKIAB(844136);
			string functionName12 = StringTable.uxNGTSVKIAB(844278);
			string functionName13 = StringTable.uxNGTSVKIAB(844712);
			string functionName14 = StringTable.uxNGTSVKIAB(844904);
			string functionName15 = StringTable.uxNGTSVKIAB(845072);
			script.AppendLine(StringTable.uxNGTSVKIAB(845270));
			script.AppendLine(StringTable.uxNGTSVKIAB(845370));
			// Each line is a per-function prefix, the function name, a shared separator (entry
			// 698950), the body and a per-function suffix.
			script.AppendLine(StringTable.uxNGTSVKIAB(698764) + functionName1 + StringTable.uxNGTSVKIAB(698950) + functionBody1 + StringTable.uxNGTSVKIAB(553444));
			script.AppendLine(StringTable.uxNGTSVKIAB(698998) + functionName2 + StringTable.uxNGTSVKIAB(698950) + functionBody2 + StringTable.uxNGTSVKIAB(553712));
			script.AppendLine(StringTable.uxNGTSVKIAB(699248) + functionName3 + StringTable.uxNGTSVKIAB(698950) + functionBody3 + StringTable.uxNGTSVKIAB(553964));
			script.AppendLine(StringTable.uxNGTSVKIAB(699396) + functionName4 + StringTable.uxNGTSVKIAB(698950) + functionBody4 + StringTable.uxNGTSVKIAB(554194));
			script.AppendLine(StringTable.uxNGTSVKIAB(699626) + functionName5 + StringTable.uxNGTSVKIAB(698950) + functionBody5 + StringTable.uxNGTSVKIAB(554422));
			script.AppendLine(StringTable.uxNGTSVKIAB(699860) + functionName6 + StringTable.uxNGTSVKIAB(698950) + functionBody6 + StringTable.uxNGTSVKIAB(554660));
			script.AppendLine(StringTable.uxNGTSVKIAB(845624) + functionName7 + StringTable.uxNGTSVKIAB(698950) + functionBody7 + StringTable.uxNGTSVKIAB(554914));
			// Name and body 9 are emitted before name and body 8.
			script.AppendLine(StringTable.uxNGTSVKIAB(845772) + functionName9 + StringTable.uxNGTSVKIAB(698950) + functionBody9 + StringTable.uxNGTSVKIAB(555164));
			script.AppendLine(StringTable.uxNGTSVKIAB(700528) + functionName8 + StringTable.uxNGTSVKIAB(698950) + functionBody8 + StringTable.uxNGTSVKIAB(555402));
			script.AppendLine(StringTable.uxNGTSVKIAB(700670) + functionName10 + StringTable.uxNGTSVKIAB(698950) + functionBody10 + StringTable.uxNGTSVKIAB(555644));
			script.AppendLine(StringTable.uxNGTSVKIAB(700816) + functionName11 + StringTable.uxNGTSVKIAB(698950) + functionBody11 + StringTable.uxNGTSVKIAB(555930));
			script.AppendLine(StringTable.uxNGTSVKIAB(845914) + functionName12 + StringTable.uxNGTSVKIAB(698950) + functionBody12 + StringTable.uxNGTSVKIAB(556148));
			script.AppendLine(StringTable.uxNGTSVKIAB(846056) + functionName13 + StringTable.uxNGTSVKIAB(698950) + functionBody13 + StringTable.uxNGTSVKIAB(556412));
			script.AppendLine(StringTable.uxNGTSVKIAB(701452) + functionName14 + StringTable.uxNGTSVKIAB(698950) + functionBody14 + StringTable.uxNGTSVKIAB(556650));
			script.AppendLine(StringTable.uxNGTSVKIAB(846244) + functionName15 + StringTable.uxNGTSVKIAB(698950) + functionBody15 + StringTable.uxNGTSVKIAB(556920));
			script.AppendLine(StringTable.uxNGTSVKIAB(846424));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			// Seven fixed string-table lines are emitted, with no configuration input.
			html.AppendLine(StringTable.uxNGTSVKIAB(57350));
			html.AppendLine(StringTable.uxNGTSVKIAB(28250));
			html.AppendLine(StringTable.uxNGTSVKIAB(28042));
			html.AppendLine(StringTable.uxNGTSVKIAB(220838));
			html.AppendLine(StringTable.uxNGTSVKIAB(412646));
			html.AppendLine(StringTable.uxNGTSVKIAB(220632));
			html.AppendLine(StringTable.uxNGTSVKIAB(846606));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
			// This provider contributes no script here and returns an empty builder.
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
			// Fixed type label taken from the string table.
			return StringTable.uxNGTSVKIAB(13234);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			object activator = null;
			AxiSignaturePortalLib.AxiSignaturePortal signaturePortal = null;
			Form form = null;
			try
			{
				// The ActiveX control is placed in a Form between BeginInit and EndInit so that it
				// is initialised before its methods are called.
				signaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();
				((ISupportInitialize)signaturePortal).BeginInit();
				form = new Form();
				form.Controls.Add(signaturePortal);
				((ISupportInitialize)signaturePortal).EndInit();
				signaturePortal.WebShowInternalMsg(false);
				string keySn = signaturePortal.WebGetKeySn();
				// If the control reports no key serial number, the method falls back to the same
				// COM object and method call that DetectProviderMode uses.
				if (string.IsNullOrEmpty(keySn))
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(835302)));
					activator = Activator.CreateInstance(typeFromCLSID);
					keySn = activator.GetType().InvokeMember(StringTable.uxNGTSVKIAB(835378), BindingFlags.InvokeMethod, null, activator, new object[] { 0 }).ToString();
				}
				return keySn;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(835412) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
				return "";
			}
			finally
			{
				activator = null;
				if (signaturePortal != null)
				{
					// The control is disposed whether the lookup succeeded or failed.
					signaturePortal.Dispose();
				}
				form = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string UserPin)
		{
			AxIWEBOALib.AxDocEdit axDocEdit = null;
			try
			{
				// Repeats the LoadSignCerts listing inline, so this method overwrites the shared
				// signCerts and signCert fields.
				CreateSignEngine();
				LoadSignEngine();
				signX.ClearCertFilters((PROVIDER_TYPE)0);
				signX.AddCertFilter(StringTable.uxNGTSVKIAB(834464), StringTable.uxNGTSVKIAB(807074), (PROVIDER_TYPE)1, (ENCODING)0);
				signCerts = signX.ListCerts((PROVIDER_TYPE)0);
				for (int i = 0; i < signCerts.Count; i++)
				{
					signCert = (ICert)signCerts[i + 1];
				}
				// A result of 1 from the signing certificate accepts the PIN; any other value goes
				// on to a second check through the DocEdit control.
				int pinResult = signCert.VerifyPIN(UserPin);
				if (pinResult == 1)
				{
					return 1;
				}
				axDocEdit = new AxIWEBOALib.AxDocEdit();
				Form form = new Form();
				((ISupportInitialize)axDocEdit).BeginInit();
				form.Controls.Add(axDocEdit);
				((ISupportInitialize)axDocEdit).EndInit();
				// The DocEdit check is called with the fixed argument 28 and an empty third
				// argument; 1 means accepted and anything else returns 0.
				if (axDocEdit.CheckUserPin(28, UserPin, "") == 1)
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				// If any step above throws, for example because signCert is null when no
				// certificate was listed, the DocEdit check is tried once more.
				try
				{
					axDocEdit = new AxIWEBOALib.AxDocEdit();
					Form form2 = new Form();
					((ISupportInitialize)axDocEdit).BeginInit();
					form2.Controls.Add(axDocEdit);
					((ISupportInitialize)axDocEdit).EndInit();
					if (axDocEdit.CheckUserPin(28, UserPin, "") == 1)
					{
						return 1;
					}
					return 0;
				}
				catch
				{
					// Only when the retry also fails is the first exception logged, and 2 is
					// returned to mark an error distinct from a rejected PIN.
					WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(846836) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(834570) + ex.StackTrace);
					return 2;
				}
			}
			finally
			{
				axDocEdit = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedRootCheck()
		{
			// Fixed answers: no root check, certificate type 1.
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CheckCert()
		{
			try
			{
				// Returns entry 4400 without inspecting any certificate.
				return StringTable.uxNGTSVKIAB(4400);
			}
			catch (Exception)
			{
				return StringTable.uxNGTSVKIAB(4504);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			// Three fixed key-value pairs, all taken from the string table.
			signInfo.Add(StringTable.uxNGTSVKIAB(29190), StringTable.uxNGTSVKIAB(29202));
			signInfo.Add(StringTable.uxNGTSVKIAB(29214), StringTable.uxNGTSVKIAB(846870));
			signInfo.Add(StringTable.uxNGTSVKIAB(31974), StringTable.uxNGTSVKIAB(849042));
			return signInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsCheckOverdue()
		{
			// Always asks callers to check certificate expiry.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateCaProvider()
		{
			// Both ProgIDs are empty strings, and GetProgID returns this array.
			progIds = new string[2] { "", "" };
		}
	}
}
