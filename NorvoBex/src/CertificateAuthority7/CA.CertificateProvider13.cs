/*
 * Wraps a COM certificate store as a CommonCA provider. It reads certificates for a fixed list of
 * issuers into the shared certList, picks a signing certificate and an encryption certificate by
 * key-usage bits, and serves their fields, signing, verification, encryption and decryption
 * through the base-class overrides. The certificate getters rerun selection on every call, and
 * each run builds a new ptaExt and reloads certList. SignData, DataVerify and GetDecryptSK reuse
 * existing state when it is present. Most failures are logged and become empty strings, false, 0
 * or 2, but the device-serial reads log and rethrow.
 */
using PTALib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Text;
using System.Windows.Forms;
using NorvoBex;
using AxOCXTOCHENLib;
using System.Web;
using System.Security.Cryptography.X509Certificates;
using System.IO;
namespace CertificateAuthority7
{
	internal class CertificateProvider13 : NorvoBex.CommonCA
	{
		/// <summary>
		/// Stays null until LoadCertificates runs and is reset by CAClose; DataVerify and
		/// GetDecryptSK test for null to load it on first use.
		/// </summary>
		private iTrusPTAExtClass ptaExt = null;

		private CertFilterClass certFilter = null;

		private CertificatesClass certificates = null;

		private ICertificate signCert = null;

		private ICertificate encryptCert = null;

		/// <summary>
		/// Shared result of FindCertificates, holding every certificate found across all issuer
		/// passes; both selection methods read it right after loading.
		/// </summary>
		private ArrayList certList = new ArrayList();

		private iTrusPTAClass pta;

		/// <summary>
		/// Issuer names tried in this order as filters, so this order sets the order of entries in
		/// certList.
		/// </summary>
		private string[] issuers = new string[8]
		{
			StringTable.StringTable.GetString2(571250),
			StringTable.StringTable.GetString2(571460),
			StringTable.StringTable.GetString2(543260),
			StringTable.StringTable.GetString2(543064),
			StringTable.StringTable.GetString2(571668),
			StringTable.StringTable.GetString2(571850),
			StringTable.StringTable.GetString2(572060),
			StringTable.StringTable.GetString2(572238)
		};

		private string[] progIds = new string[2]
		{
			"",
			""
		};

		public override int CAType()
		{
			return 167;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		/// <summary>
		/// Returns 1 once the store object is created, or 0 after logging the exception.
		/// </summary>
		public override int CAInit(int type)
		{
			try
			{
				pta = new iTrusPTAClass();
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1981778) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Drops the cached certificates so the next getter or signing call reloads from the store;
		/// pta, created in CAInit, is kept.
		/// </summary>
		public override void CAClose()
		{
			ptaExt = null;
			certFilter = null;
			certificates = null;
			signCert = null;
			encryptCert = null;
			certList = new ArrayList();
		}

		public override int CertInit(int type, string username, string password)
		{
			try
			{
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1981842) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Builds a new ptaExt on every call, so each selection reads the store's current contents;
		/// the serial filter is empty, so FindCertificates skips its serial normalisation.
		/// </summary>
		private void LoadCertificates()
		{
			ptaExt = new iTrusPTAExtClass();
			certFilter = new CertFilterClass();
			// The filter taken from ptaExt replaces the instance made on the line above, and
			// FindCertificates sets Issuer on it before reading MyCertificates from that same
			// ptaExt.
			certFilter = (CertFilterClass)ptaExt.Filter;
			certificates = new CertificatesClass();
			string serialFilter = "";
			string nameFilter = StringTable.StringTable.GetString2(11324);

			
			// FindCertificates appends to this same list and returns it, so clearing first stops
			// repeated loads from piling up entries.
			certList.Clear();
			certList = FindCertificates(issuers, serialFilter, nameFilter);
		}

		private ArrayList FindCertificates(string[] Provincee, string SN, string X509Namee)
		{
			// Normalises a non-empty serial by prefixing one fixed string when its length is odd
			// and another when its first character, read as a number, is above 7, then lower-cases
			// it; for "812A" the length is even but 8 > 7, so the second prefix is added, and a
			// non-digit first character makes Convert.ToUInt32 throw.
			if (SN != "")
			{
				if (SN.Length % 2 == 1)
				{
					SN = StringTable.StringTable.GetString2(69826) + SN;
				}
				if (Convert.ToUInt32(SN.Substring(0, 1)) > 7u)
				{
					SN = StringTable.StringTable.GetString2(542264) + SN;
				}
				SN = SN.ToLower();
			}

			
			for (int i = 0; i < Provincee.Length; i++)
			{
				// Clearing before each issuer keeps the previous pass's filter settings out of
				// this one.
				certFilter.Clear();
				certFilter.Issuer = Provincee[i].Replace(StringTable.StringTable.GetString2(1019734), "");
				certificates = (CertificatesClass)ptaExt.MyCertificates;
				// The collection is read from index 1 to Count inclusive, so it is 1-based.
				for (int j = 1; j <= certificates.Count; j++)
				{
					ICertificate iCertificate = (ICertificate)certificates[j];
					// No duplicate check is made, so a certificate returned under two issuer
					// passes appears twice in certList.
					certList.Add(iCertificate);
				}
			}
			return certList;
		}

		/// <summary>
		/// Returns true when one or two certificates were found, even if no unique signer was
		/// chosen; more than two or none throws, which is logged and turned into false.
		/// </summary>
		public bool SelectSigningCertificate()
		{
			try
			{
				signCert = null;
				LoadCertificates();
				ArrayList signingCerts = new ArrayList();
				// With two certificates where only one has key-usage bit 0x80 and a non-empty
				// common name, signCert becomes that one; if both qualify, signingCerts holds 2
				// and signCert stays null.
				if (certList.Count > 0 && certList.Count <= 2)
				{
					for (int i = 0; i < certList.Count; i++)
					{
						ICertificate iCertificate = (ICertificate)certList[i];
						if (iCertificate.CommonName != null && iCertificate.CommonName != "")
						{
							if (((uint)iCertificate.KeyUsage & 0x80u) == 128)
							{
								signingCerts.Add(iCertificate);
							}
						}
					}
					if (signingCerts.Count == 1)
					{
						signCert = (ICertificate)signingCerts[0];
					}
					return true;
				}
				if (certList.Count > 2)
				{
					throw new AlvorioCAException(1, StringTable.StringTable.GetString2(542376), null);
				}
				if (certList.Count == 0)
				{
					throw new AlvorioCAException(1, StringTable.StringTable.GetString2(1981876), null);
				}
				return false;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1981890) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Fills encryptCert under the same counting rules as signing selection; with one
		/// certificate it needs bit 0x20, and with two it prefers bit 0x10.
		/// </summary>
		public bool SelectEncryptionCertificate()
		{
			try
			{
				encryptCert = null;
				LoadCertificates();
				ArrayList encryptionCerts = new ArrayList();
				if (certList.Count == 1)
				{
					ICertificate iCertificate = (ICertificate)certList[0];
					if (iCertificate.CommonName != null && iCertificate.CommonName != "")
					{
						if (((uint)iCertificate.KeyUsage & 0x20u) == 32)
						{
							encryptCert = (ICertificate)certList[0];
						}
					}
					return true;
				}
				if (certList.Count == 2)
				{
					ArrayList keyOnlyList = new ArrayList();
					for (int i = 0; i < certList.Count; i++)
					{
						ICertificate iCertificate = (ICertificate)certList[i];
						if (iCertificate.CommonName != null && iCertificate.CommonName != "")
						{
							// Because of the else-if, a certificate with both 0x10 and 0x20 set
							// goes only into encryptionCerts.
							if (((uint)iCertificate.KeyUsage & 0x10u) == 16)
							{
								encryptionCerts.Add(certList[i]);
							}
							else if (((uint)iCertificate.KeyUsage & 0x20u) == 32)
							{
								keyOnlyList.Add(certList[i]);
							}
						}
					}
					// Example: if neither certificate has 0x10 but exactly one has 0x20, the
					// fallback list holds one entry and that certificate is chosen.
					if (encryptionCerts.Count == 0)
					{
						encryptionCerts = keyOnlyList;
					}
					if (encryptionCerts.Count == 1)
					{
						encryptCert = (ICertificate)encryptionCerts[0];
					}
					return true;
				}
				if (certList.Count > 2)
				{
					throw new AlvorioCAException(1, StringTable.StringTable.GetString2(542376), null);
				}
				if (certList.Count == 0)
				{
					throw new AlvorioCAException(1, StringTable.StringTable.GetString2(1981876), null);
				}
				return false;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1981928) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return false;
			}
		}

		/// <summary>
		/// Like the other certificate getters, reselects first; if selection leaves signCert null,
		/// the dereference throws and the catch returns an empty string.
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				SelectSigningCertificate();
				return signCert.SerialNumber;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1981966) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertUnitName()
		{
			try
			{
				SelectSigningCertificate();
				return signCert.CommonName;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1982004) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertValidDate()
		{
			try
			{
				SelectSigningCertificate();
				DateTime validTo = signCert.ValidTo;
				return validTo.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1982044) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertDN(string unitname)
		{
			try
			{
				SelectSigningCertificate();
				// Returns the issuer name of the selected signing certificate.
				return signCert.Issuer;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1982086) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertConext()
		{
			try
			{
				SelectSigningCertificate();
				return signCert.GetEncodedCert(CERT_ENCODING.CERT_ENCODING_DER);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1982128) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Reselects only when no signer is cached, so a certificate chosen earlier keeps being
		/// used until CAClose or another selection replaces it; the signature is returned in
		/// base64.
		/// </summary>
		public override string SignData(string SignString, short type)
		{
			try
			{
				if (signCert == null)
				{
					SelectSigningCertificate();
				}
				return signCert.SignMessage(SignString, OPTION.OUTPUT_BASE64);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1982168) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + SignString);
				return "";
			}
		}

		/// <summary>
		/// Returns the fixed success string only when the signature checks out, the signer has a
		/// non-empty common name and, if SignString is given, the signer matches it; any other
		/// outcome, including a thrown exception, gives an empty string.
		/// </summary>
		public override string DataVerify(string Plain, string SignString, string EventID, short type, string Issuer, short nSN, short dll_Flag)
		{
			try
			{
				if (ptaExt == null)
				{
					LoadCertificates();
				}
				// Plain is passed as the signature input in base64 form, together with EventID,
				// and the certificate that signed it is returned.
				CertificateClass signer = (CertificateClass)ptaExt.VerifySignature(Plain, EventID, OPTION.INPUT_BASE64);
				string commonName = signer.CommonName;
				// SignString is the expected signer certificate (CABase's strCer); when given, the
				// signer must be that certificate.
				if (!string.IsNullOrEmpty(SignString) && string.Concat(signer.GetEncodedCert(CERT_ENCODING.CERT_ENCODING_DER).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) != string.Concat(SignString.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
				{
					return "";
				}
				// The success value is the same fixed string LoadCertificates uses as its name
				// filter.
				if (commonName != null && commonName != "")
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1982196) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + Plain + StringTable.StringTable.GetString2(94774) + SignString + StringTable.StringTable.GetString2(94796) + EventID);
				return "";
			}
		}

		/// <summary>
		/// Returns a fixed string without checking anything.
		/// </summary>
		public override string DataVerifyOnServer(string Plain, string SignString, string EventID)
		{
			return StringTable.StringTable.GetString2(69826);
		}

		public override string GetCertEncrypt()
		{
			try
			{
				SelectEncryptionCertificate();
				return encryptCert.GetEncodedCert(CERT_ENCODING.CERT_ENCODING_DER);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1982224) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Encrypts Plain in base64 output, either to a certificate read from filename when that
		/// file exists or else to the selected encryption certificate; certs is built before the
		/// branch from whatever encryptCert selection left.
		/// </summary>
		public override string GetEncryptSK(string Plain, string filename)
		{
			SelectEncryptionCertificate();
			CertificatesClass certs = new CertificatesClass();
			certs.Add(encryptCert);
			if (File.Exists(filename))
			{
				ShowLog(StringTable.StringTable.GetString2(1982268));
				// Strips several fixed substrings from the file text and passes what is left to
				// CreateFromStream as the certificate.
				string certBase64 = File.ReadAllText(filename).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(80340), "");
				certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(80346), "");
				certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(81638), "");
				try
				{
					CertificateClass fileCert = new CertificateClass();
					fileCert.CreateFromStream(certBase64);
					CertificatesClass fileCerts = new CertificatesClass();
					fileCerts.Add(fileCert);
					string encryptedMessage = fileCerts.EncryptMessage(Plain, OPTION.OUTPUT_BASE64);
					ShowLog(StringTable.StringTable.GetString2(1982302) + encryptedMessage);
					return encryptedMessage;
				}
				catch (Exception ex)
				{
					WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1982326) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
					return "";
				}
			}
			// Reached only when the file is missing.
			ShowLog(StringTable.StringTable.GetString2(1982362));
			GetCertEncrypt();
			try
			{
				return certs.EncryptMessage(Plain, OPTION.OUTPUT_BASE64);
			}
			catch (Exception ex2)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1982396) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex2.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Loads the store on first use, then lets ptaExt decrypt the base64 input; failures are
		/// logged and return an empty string.
		/// </summary>
		public override string GetDecryptSK(string EncryptMess)
		{
			try
			{
				if (ptaExt == null)
				{
					LoadCertificates();
				}
				return ptaExt.DecryptMessage(EncryptMess, OPTION.INPUT_BASE64);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1982432) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return "";
			}
		}

		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// The configured setting falls back to a fixed default when it is missing or empty,
			// and the value is written twice into each of the next two script lines.
			string text = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1982464)];
			if (string.IsNullOrEmpty(text))
			{
				text = StringTable.StringTable.GetString2(1982496);
			}
			script.AppendLine(StringTable.StringTable.GetString2(1982508));
			script.AppendLine(StringTable.StringTable.GetString2(1982622));
			script.AppendLine(StringTable.StringTable.GetString2(1982878));
			script.AppendLine(StringTable.StringTable.GetString2(1983166));
			script.AppendLine(StringTable.StringTable.GetString2(1983440));
			script.AppendLine(StringTable.StringTable.GetString2(1983834));
			script.AppendLine(StringTable.StringTable.GetString2(1984232));
			script.AppendLine(StringTable.StringTable.GetString2(1984632));
			script.AppendLine(StringTable.StringTable.GetString2(349376) + text + StringTable.StringTable.GetString2(1985068) + text + StringTable.StringTable.GetString2(1985214));
			script.AppendLine(StringTable.StringTable.GetString2(1358264) + text + StringTable.StringTable.GetString2(1985068) + text + StringTable.StringTable.GetString2(1985476));
			script.AppendLine(StringTable.StringTable.GetString2(1985716));
			script.AppendLine(StringTable.StringTable.GetString2(1986028));
			script.AppendLine(StringTable.StringTable.GetString2(530068));
			script.AppendLine(StringTable.StringTable.GetString2(1986700));
			script.AppendLine(StringTable.StringTable.GetString2(1987188));
			script.AppendLine(StringTable.StringTable.GetString2(1987518));
			script.AppendLine(StringTable.StringTable.GetString2(1987974));
			script.AppendLine(StringTable.StringTable.GetString2(1988760));
			script.AppendLine(StringTable.StringTable.GetString2(1989044));
			return script;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(570830));
			return html;
		}

		/// <summary>
		/// Reads HttpContext.Current, so it must run inside an ASP.NET request, where it builds
		/// three lines around the application path plus a fixed suffix.
		/// </summary>
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
			string basePath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
			script.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1661908));
			script.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1661968));
			script.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1662042));
			return script;
		}

		/// <summary>
		/// Hosts the control on a form that is never shown, registers the licence, reads serial 4
		/// and maps a null result to an empty string.
		/// </summary>
		public override string GetDeviceNumWithLic(string deviceLic)
		{
			AxOcxToChen ocxToChen = null;
			try
			{
				ocxToChen = new AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)ocxToChen).BeginInit();
				Form form = new Form();
				// The control is added to the form between BeginInit and EndInit, before any of
				// its methods are called.
				form.Controls.Add(ocxToChen);
				((System.ComponentModel.ISupportInitialize)ocxToChen).EndInit();
				ocxToChen.XSAddAboutLicense(deviceLic);
				string text = ocxToChen.ReadSerial(4);
				((System.ComponentModel.Component)ocxToChen).Dispose();
				if (text == null)
				{
					text = "";
				}
				return text;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1989514) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				// Unlike most members here, logs and then rethrows, so callers must handle the
				// exception.
				throw ex;
			}
		}

		/// <summary>
		/// Same control sequence as GetDeviceNumWithLic but with no licence step.
		/// </summary>
		public override string GetDeviceNum()
		{
			AxOcxToChen ocxToChen = null;
			try
			{
				ocxToChen = new AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)ocxToChen).BeginInit();
				Form form = new Form();
				form.Controls.Add(ocxToChen);
				((System.ComponentModel.ISupportInitialize)ocxToChen).EndInit();
				string deviceNum = ocxToChen.ReadSerial(4);
				((System.ComponentModel.Component)ocxToChen).Dispose();
				if (deviceNum != null)
				{
					return deviceNum;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1989514) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				throw ex;
			}
		}

		/// <summary>
		/// Returns 1 when the PIN check passes on the selected signing certificate, 0 when it
		/// fails, and 2 on any exception, including when no signing certificate was selected.
		/// </summary>
		public override int CheckUserPin(string pin)
		{
			try
			{
				SelectSigningCertificate();
				if (signCert.CheckUKeyPIN(pin))
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1989548) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1981812) + ex.StackTrace);
				return 2;
			}
		}

		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Builds a new dictionary of three fixed key/value pairs from the string table on each
		/// call.
		/// </summary>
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
					StringTable.StringTable.GetString2(1989584)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(1993468)
				}
			};
		}
	}
}
