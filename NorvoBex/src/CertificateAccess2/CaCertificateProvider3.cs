/*
 * Wraps two COM objects, created from class IDs in CAInit, to find certificates, sign and verify
 * data, and encrypt or decrypt through an envelope object, all by late-bound reflection calls.
 * _certManager searches the store once per filter string set in the constructor. The signing and
 * encryption loaders then narrow those hits by key-usage bits and store them in _certificates,
 * which the certificate getters, SignData and GetEncryptSK read at index 0 after reloading. CAInit
 * must succeed before any of these calls, and CAClose drops both objects. Wrappers using them
 * afterwards fail inside their try blocks, log, and return an empty string or failure code.
 */
using System;
using System.Collections;
using System.Text;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Reflection;
namespace CertificateAccess2
{
	[Obsolete("作废，具体咨询CA组")]
	internal class CaCertificateProvider3 : NorvoBex.CommonCA
	{
		public override int CAType()
		{
			return 45;
		}

		public override string[] GetProgID()
		{
			return _progIds;
		}

		/// <summary>
		/// Used for certificate searches and signature verification; null until CAInit succeeds and
		/// again after CAClose.
		/// </summary>
		private object _certManager;

		/// <summary>
		/// Receives the recipient certificate and performs encryption and decryption in
		/// GetEncryptSK and GetDecryptSK.
		/// </summary>
		private object _envelope;

		private string[] _certFilters;

		private string[] _currentFilters;

		/// <summary>
		/// Holds the result of the latest load; every certificate method reloads it before reading,
		/// so nothing is cached between calls.
		/// </summary>
		private object[] _certificates;

		private string[] _progIds;
		/// <summary>
		/// Resolves each COM class from its GUID string and instantiates it, returning 1 on
		/// success. If either GUID parse or creation throws, for example when the component is not
		/// registered, it logs and returns 0. mode is not read.
		/// </summary>
		public override int CAInit(int mode)
		{
			try
			{
				Type certManagerType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(542008)));
				_certManager = Activator.CreateInstance(certManagerType);
				Type envelopeType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(542084)));
				_envelope = Activator.CreateInstance(envelopeType);
				return 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542160) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace);
				return 0;
			}
		}

		public override void CAClose()
		{
			// Until CAInit runs again, each method that uses these objects throws
			// NullReferenceException inside its try and returns its failure value.
			_certManager = null;
			_envelope = null;
		}

		/// <summary>
		/// Returns 1 for any arguments without touching state.
		/// </summary>
		public override int CertInit(int mode, string value, string option)
		{
			try
			{
				return 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542228) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Runs one store search per entry in filters and concatenates the hits in order, without
		/// removing duplicates. A certificate matched by two filters therefore appears twice, which
		/// makes the loaders' single-match check fail.
		/// </summary>
		private object[] FindCertificates(string[] filters, string validity, string usage)
		{
			ArrayList result = new ArrayList();
			// Stores a reference to the caller's array, not a copy.
			_currentFilters = filters;
			if (string.IsNullOrEmpty(usage))
			{
				usage = StringTable.StringTable.GetString2(69826) + usage;
			}
			// Convert.ToInt16 throws FormatException unless the first character is a digit,
			// aborting the whole search. When usage was empty, that character comes from the
			// prefixed table string.
			if (Convert.ToInt16(usage.Substring(0, 1)) > 7)
			{
				usage = StringTable.StringTable.GetString2(542264) + usage;
			}
			usage = usage.ToLower();
			for (int i = 0; i < _currentFilters.Length; i++)
			{
				// For each filter, the manager's filter object is fetched, a parameterless member
				// is invoked on it, and the filter string is assigned; only then is the
				// certificate collection read.
				object filter = _certManager.GetType().InvokeMember(StringTable.StringTable.GetString2(542272), BindingFlags.GetProperty, null, _certManager, new object[0] { });
				filter.GetType().InvokeMember(StringTable.StringTable.GetString2(542288), BindingFlags.InvokeMethod, null, filter, new object[0] { });
				filter.GetType().InvokeMember(StringTable.StringTable.GetString2(10094), BindingFlags.SetProperty, null, filter, new object[1] { _currentFilters[i] });
				object certs = _certManager.GetType().InvokeMember(StringTable.StringTable.GetString2(542302), BindingFlags.GetProperty, null, _certManager, new object[0] { });
				int count = Convert.ToInt32(certs.GetType().InvokeMember(StringTable.StringTable.GetString2(385736), BindingFlags.GetProperty, null, certs, new object[0] { }));
				DateTime referenceDate = default(DateTime);
				if (count > 0)
				{
					// Items are requested by 1-based index, from 1 through count inclusive.
					for (int j = 1; j <= count; j++)
					{
						object cert = certs.GetType().InvokeMember(StringTable.StringTable.GetString2(385824), BindingFlags.GetProperty, null, certs, new object[1] { j });
						object validFromValue = cert.GetType().InvokeMember(StringTable.StringTable.GetString2(542334), BindingFlags.GetProperty, null, cert, null);
						object validToValue = cert.GetType().InvokeMember(StringTable.StringTable.GetString2(320352), BindingFlags.GetProperty, null, cert, null);
						DateTime validFrom = Convert.ToDateTime(validFromValue);
						DateTime validTo = Convert.ToDateTime(validToValue);
						// The validity code selects a date test. The first code keeps every
						// certificate, and the second keeps those with referenceDate strictly
						// between validFrom and validTo. The third keeps those whose validTo is
						// after referenceDate but less than 30 days after it; with validTo on day
						// 100, that window is days 70 to 100, both exclusive. The fourth keeps
						// referenceDate outside the range, and any other code keeps all. Both
						// loaders pass the first code, so they never filter by date.
						if (!(validity == StringTable.StringTable.GetString2(69826)))
						{
							if (!(validity == StringTable.StringTable.GetString2(11324)))
							{
								if (!(validity == StringTable.StringTable.GetString2(69820)))
								{
									if (validity == StringTable.StringTable.GetString2(144))
									{
										if (referenceDate < validFrom || validTo < referenceDate)
										{
											result.Add(cert);
										}
									}
									else
									{
										result.Add(cert);
									}
								}
								else if (validTo.AddDays(-30.0) < referenceDate && referenceDate < validTo)
								{
									result.Add(cert);
								}
							}
							else if (validFrom < referenceDate && referenceDate < validTo)
							{
								result.Add(cert);
							}
						}
						else
						{
							result.Add(cert);
						}
					}
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Keeps certificates whose key-usage value has bit 0x80, digitalSignature in X.509
		/// KeyUsage, set, preserving input order. For example, 0xC0 passes and 0x30 does not.
		/// </summary>
		public object[] FilterSigningCertificates(object[] certs)
		{
			ArrayList result = new ArrayList();
			int digitalSignatureUsage = 128;
			for (int i = 0; i < certs.Length; i++)
			{
				if ((Convert.ToInt32(certs[i].GetType().InvokeMember(StringTable.StringTable.GetString2(542356), BindingFlags.GetProperty, null, certs[i], new object[0] { })) & digitalSignatureUsage) != 0)
				{
					result.Add(certs[i]);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Tests against the combined mask 0x30 for dataEncipherment or keyEncipherment. For
		/// example, 0x20 &amp; 0x30 = 0x20 passes, while 0x80 &amp; 0x30 = 0 fails.
		/// </summary>
		public object[] FilterEncryptionCertificates(object[] certs)
		{
			ArrayList result = new ArrayList();
			int dataEnciphermentUsage = 16;
			int keyEnciphermentUsage = 32;
			for (int i = 0; i < certs.Length; i++)
			{
				if ((Convert.ToInt32(certs[i].GetType().InvokeMember(StringTable.StringTable.GetString2(542356), BindingFlags.GetProperty, null, certs[i], new object[0] { })) & (dataEnciphermentUsage | keyEnciphermentUsage)) != 0)
				{
					result.Add(certs[i]);
				}
			}
			return result.ToArray();
		}

		/// <summary>
		/// Replaces _certificates with the signing certificates found. It returns true for zero or
		/// one match and false when more than one matches; several matches leave _certificates
		/// empty, so callers that ignore the result and read _certificates[0] throw on the empty
		/// array.
		/// </summary>
		public bool LoadSigningCertificates()
		{
			try
			{
				_certificates = FindCertificates(_certFilters, StringTable.StringTable.GetString2(69826), "");
				_certificates = FilterSigningCertificates(_certificates);
				if (_certificates.Length == 1)
				{
					return true;
				}
				if (_certificates.Length > 1)
				{
					_certificates = new object[0];
					throw new Exception(StringTable.StringTable.GetString2(542376));
				}
				return true;
			}
			catch (Exception)
			{
				_certificates = new object[0];
				return false;
			}
		}

		/// <summary>
		/// Mirrors LoadSigningCertificates with the encryption filter. Zero matches also return
		/// true with an empty array, so a true result does not guarantee that _certificates[0]
		/// exists.
		/// </summary>
		public bool LoadEncryptionCertificates()
		{
			try
			{
				_certificates = FindCertificates(_certFilters, StringTable.StringTable.GetString2(69826), "");
				_certificates = FilterEncryptionCertificates(_certificates);
				if (_certificates.Length == 1)
				{
					return true;
				}
				if (_certificates.Length > 1)
				{
					_certificates = new object[0];
					throw new Exception(StringTable.StringTable.GetString2(542376));
				}
				return true;
			}
			catch (Exception)
			{
				_certificates = new object[0];
				return false;
			}
		}

		/// <summary>
		/// Any load failure shows up as an exception when index 0 is read. That exception is logged
		/// and turned into an empty string, as in the getters below.
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				LoadSigningCertificates();
				return _certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(81956), BindingFlags.GetProperty, null, _certificates[0], new object[0] { }).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542416) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertUnitName()
		{
			try
			{
				LoadSigningCertificates();
				string subject = _certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(10156), BindingFlags.GetProperty, null, _certificates[0], new object[0] { }).ToString();
				// Starts 5 characters after the first marker match and stops one character before
				// the end of the subject. For a 40-character subject with the marker at 10, this
				// is Substring(15, 24), covering characters 15 through 38. If the marker is
				// absent, IndexOf returns -1 and the cut starts at index 4.
				subject = subject.Substring(subject.IndexOf(StringTable.StringTable.GetString2(293124)) + 5, subject.Length - subject.IndexOf(StringTable.StringTable.GetString2(293124)) - 6) + StringTable.StringTable.GetString2(81702);
				// Appending the terminator first guarantees that IndexOf finds it. When the
				// extracted text has no terminator, the whole text is returned instead of
				// Substring throwing on -1.
				return subject.Substring(0, subject.IndexOf(StringTable.StringTable.GetString2(81702)));
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542456) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Formats the signing certificate's end-of-validity value with DateTime.ToString, so the
		/// result follows the current culture.
		/// </summary>
		public override string GetCertValidDate()
		{
			try
			{
				LoadSigningCertificates();
				DateTime validTo = Convert.ToDateTime(_certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320352), BindingFlags.GetProperty, null, _certificates[0], null));
				return validTo.ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542498) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// field is not read. The loader does not touch _certFilters, so the result is always the
		/// first filter string set in the constructor.
		/// </summary>
		public override string GetCertDN(string field)
		{
			try
			{
				LoadSigningCertificates();
				return _certFilters[0].ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542542) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertConext()
		{
			try
			{
				LoadSigningCertificates();
				// The same member, called with argument 2, also supplies the certificate text
				// compared in DataVerify and loaded into the envelope in GetEncryptSK.
				return _certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, _certificates[0], new object[1] { 2 }).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542586) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace);
				return "";
			}
		}

		public override string SignData(string data, short signType)
		{
			try
			{
				LoadSigningCertificates();
				uint flags = 0u;
				// The value passed to the signing call is 4 | 0x80000000 | 0x40 = 0x80000044; the
				// initial 0 is overwritten before use.
				flags = 4u;
				flags |= 0x80000000u;
				flags |= 0x40u;
				return _certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320514), BindingFlags.InvokeMethod, null, _certificates[0], new object[2] { data, flags }).ToString();
			}
			catch (Exception ex)
			{
				// The failing input data is appended to the log entry.
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542632) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				return "";
			}
		}

		public override string DataVerify(string data, string certificate, string signature, short verifyType, string option, short flag1, short flag2)
		{
			try
			{
				LoadSigningCertificates();
				// A non-null result from the manager's verify call whose certificate matches the
				// supplied one counts as success; anything else or an exception returns the failure
				// code.
				object signer = _certManager.GetType().InvokeMember(StringTable.StringTable.GetString2(542662), BindingFlags.InvokeMethod, null, _certManager, new object[3] { data, signature, 1 });
				// Both certificate strings are split on whitespace and rejoined, so spaces and
				// line breaks are dropped before an ordinal, case-sensitive comparison. For
				// example, "AB\r\nCD" equals "ABCD".
				if (signer != null && string.Concat(signer.GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, signer, new object[1] { 2 }).ToString().Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) == string.Concat(certificate.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				// The log entry carries data, certificate and signature for the failed call.
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542696) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signature);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		public override string GetCertEncrypt()
		{
			try
			{
				// Follows GetCertConext but reads the encryption certificate.
				LoadEncryptionCertificates();
				return _certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, _certificates[0], new object[1] { 2 }).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542726) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// An existing file path takes precedence and supplies the recipient certificate from its
		/// text. Otherwise the encryption certificate from the store is used; File.Exists returns
		/// false for null or invalid paths. In both branches the certificate must be set on the
		/// envelope before the encryption member runs on data.
		/// </summary>
		public override string GetEncryptSK(string data, string certFile)
		{
			string result;
			if (File.Exists(certFile))
			{
				ShowLog(StringTable.StringTable.GetString2(542772));
				// Each Replace removes every occurrence of its table string from the file text
				// before it reaches the envelope.
				string certContent = File.ReadAllText(certFile).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				certContent = certContent.Replace(StringTable.StringTable.GetString2(80340), "");
				certContent = certContent.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					_envelope.GetType().InvokeMember(StringTable.StringTable.GetString2(542808), BindingFlags.InvokeMethod, null, _envelope, new object[1] { certContent });
					result = _envelope.GetType().InvokeMember(StringTable.StringTable.GetString2(542854), BindingFlags.InvokeMethod, null, _envelope, new object[1] { data }).ToString();
				}
				catch (Exception ex)
				{
					base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542886) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				ShowLog(StringTable.StringTable.GetString2(542924));
				try
				{
					LoadEncryptionCertificates();
					// Unlike the file branch, this passes the object returned for argument 2
					// directly, without converting it to a string.
					object certData = _certificates[0].GetType().InvokeMember(StringTable.StringTable.GetString2(320442), BindingFlags.InvokeMethod, null, _certificates[0], new object[1] { 2 });
					_envelope.GetType().InvokeMember(StringTable.StringTable.GetString2(542808), BindingFlags.InvokeMethod, null, _envelope, new object[1] { certData });
					result = _envelope.GetType().InvokeMember(StringTable.StringTable.GetString2(542854), BindingFlags.InvokeMethod, null, _envelope, new object[1] { data }).ToString();
				}
				catch (Exception ex2)
				{
					base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(542960) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		public override string GetDecryptSK(string data)
		{
			try
			{
				// _certificates is not read here, so the loader's outcome does not change the
				// decryption call, which receives only data.
				LoadEncryptionCertificates();
				return _envelope.GetType().InvokeMember(StringTable.StringTable.GetString2(542998), BindingFlags.InvokeMethod, null, _envelope, new object[1] { data }).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(543030) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(542196) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// This and the next two builders each return a new, empty StringBuilder on every call.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			return new StringBuilder();
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		public override StringBuilder EpClientObj()
		{
			return new StringBuilder();
		}

		public override int CheckUserPin(string pin)
		{
			// Returns 2 for any pin without examining it.
			return 2;
		}

		public override int GetCerType()
		{
			return 1;
		}
        /// <summary>
        /// Constructor
        /// </summary>
       public CaCertificateProvider3() {
// Both loaders search these three filters in this order and merge all their hits.
_certFilters = new string[3]{ StringTable.StringTable.GetString2(543064), StringTable.StringTable.GetString2(543166), StringTable.StringTable.GetString2(543260) };
// GetProgID returns this same array instance, so callers share and can modify it.
_progIds = new string[2]{ StringTable.StringTable.GetString2(113970), StringTable.StringTable.GetString2(543604) };
}

	}
}
