/*
 * Bridges the shared CommonCA contract to a COM-based PTA client, which reads certificates from
 * its personal store and performs signing, verification, encryption and decryption.
 * LoadCertificates creates the client lazily and refills the shared certificates list.
 * SelectSignerCertificate and SelectEncryptCertificate then narrow that list by key-usage bits
 * into the signCertificate and encryptCertificate fields. The certificate getters run a select
 * method first and read from the chosen certificate; failures are logged through WriteLog and
 * turned into an empty string or false. CAClose drops the client and cached certificates, so the
 * next call rebuilds them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using AxiSignaturePortalLib;
using PTALib;
using CaContracts;
using NorvoBex;

namespace CertificateAuthorityBridge4
{
	internal class PtaCaProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Null until the first LoadCertificates call and null again after CAClose; DataVerify and
		/// GetDecryptSK check it to decide whether they must load first.
		/// </summary>
		private iTrusPTAExtClass ptaClient;

		/// <summary>
		/// Ends up holding the client's own Filter object; FilterCertificates clears it and sets
		/// its Issuer before each read of MyCertificates.
		/// </summary>
		private CertFilterClass certFilter;

		/// <summary>
		/// Re-read from the client on every issuer pass, so it reflects the filter that is current
		/// at that moment.
		/// </summary>
		private CertificatesClass myCertificates;

		/// <summary>
		/// Stays null unless exactly one loaded certificate has key-usage bit 128. SignData reuses
		/// it across calls, while the GetCert getters reselect each time.
		/// </summary>
		private ICertificate signCertificate;

		/// <summary>
		/// Set only by SelectEncryptCertificate, which chooses it by key-usage bits 16 and 32.
		/// </summary>
		private ICertificate encryptCertificate;

		/// <summary>
		/// Shared result list; LoadCertificates clears it, and FilterCertificates appends to it and
		/// returns the same instance.
		/// </summary>
		private ArrayList certificates;

		/// <summary>
		/// Issuer names searched by FilterCertificates, one pass per entry; only one is configured
		/// here.
		/// </summary>
		private string[] issuers;

		/// <summary>
		/// GetProgID returns this array itself rather than a copy, so a caller that changes an
		/// element changes it for later calls too.
		/// </summary>
		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public PtaCaProvider()
		{
			certificates = new ArrayList();
			issuers = new string[1] { StringTable.StringTable.GetString2(2131054) };
			progIds = new string[2] {
				StringTable.StringTable.GetString2(2131088),
				StringTable.StringTable.GetString2(2131196)
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 150;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int initType)
		{
			try
			{
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2110906) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Clearing ptaClient is what makes the next LoadCertificates build a new client,
			// filter and certificate collection.
			ptaClient = null;
			certFilter = null;
			myCertificates = null;
			signCertificate = null;
			encryptCertificate = null;
			// A new list replaces the old one rather than clearing it, so a list a caller obtained
			// earlier keeps its contents.
			certificates = new ArrayList();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int certType, string certInfo, string password)
		{
			try
			{
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2110966) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadCertificates()
		{
			if (ptaClient == null)
			{
				ptaClient = new iTrusPTAExtClass();
				certFilter = new CertFilterClass();
				// The CertFilterClass created on the previous line is replaced here by the
				// client's own filter, which is the one that affects MyCertificates.
				certFilter = (CertFilterClass)ptaClient.Filter;
				myCertificates = (CertificatesClass)ptaClient.MyCertificates;
			}
			// With an empty serial number, the normalization branch in FilterCertificates is
			// skipped.
			string serialNumber = "";
			string subject = StringTable.StringTable.GetString2(11324);
			// Clearing before the call matters because FilterCertificates appends into this same
			// list; without it, each reload would add duplicates.
			certificates.Clear();
			certificates = FilterCertificates(issuers, serialNumber, subject);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private ArrayList FilterCertificates(string[] issuerNames, string serialNumber, string subject)
		{
			// Normalization pads an odd-length serial with a prefix, then adds a second prefix
			// when the first digit is above 7, and finally lowercases it. For example, "9AB" is
			// odd, so it gets the first prefix; "9A" is even but starts with 9, so it gets the
			// second.
			if (serialNumber != "")
			{
				if (serialNumber.Length % 2 == 1)
				{
					serialNumber = StringTable.StringTable.GetString2(69826) + serialNumber;
				}
				// The first character must parse as a decimal number, or Convert.ToUInt32 throws
				// FormatException.
				if (Convert.ToUInt32(serialNumber.Substring(0, 1)) > 7u)
				{
					serialNumber = StringTable.StringTable.GetString2(542264) + serialNumber;
				}
				serialNumber = serialNumber.ToLower();
			}
			for (int j = 0; j < issuerNames.Length; j++)
			{
				certFilter.Clear();
				// A configured substring is removed from the issuer name before it is set as the
				// filter's Issuer.
				certFilter.Issuer = issuerNames[j].Replace(StringTable.StringTable.GetString2(1019734), "");
				myCertificates = (CertificatesClass)ptaClient.MyCertificates;
				// The COM collection is indexed from 1, so the loop runs from 1 to Count
				// inclusive.
				for (int k = 1; k <= myCertificates.Count; k++)
				{
					ICertificate certificate = (ICertificate)myCertificates[k];
					certificates.Add(certificate);
				}
			}
			return certificates;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SelectSignerCertificate()
		{
			try
			{
				signCertificate = null;
				LoadCertificates();
				ArrayList arrayList = new ArrayList();
				if (certificates.Count > 0 && certificates.Count <= 2)
				{
					for (int i = 0; i < certificates.Count; i++)
					{
						ICertificate certificate = (ICertificate)certificates[i];
						if (certificate.CommonName != null || certificate.CommonName != "")
						{
							// Example: two certificates with KeyUsage 0xC0 and 0x30. Only the
							// first has bit 128 set, so the list holds one entry and it becomes
							// signCertificate.
							if (((int)certificate.KeyUsage & 128) == 128)
							{
								arrayList.Add(certificate);
							}
						}
					}
					if (arrayList.Count == 1)
					{
						signCertificate = (ICertificate)arrayList[0];
					}
					return true;
				}
				if (certificates.Count > 2)
				{
					throw new AlvorioCAException(1, StringTable.StringTable.GetString2(542376), null);
				}
				if (certificates.Count == 0)
				{
					throw new AlvorioCAException(1, StringTable.StringTable.GetString2(1981876), null);
				}
				return false;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2110998) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool SelectEncryptCertificate()
		{
			try
			{
				encryptCertificate = null;
				LoadCertificates();
				ArrayList arrayList = new ArrayList();
				if (certificates.Count == 1)
				{
					ICertificate onlyCertificate = (ICertificate)certificates[0];
					if (onlyCertificate.CommonName != null || onlyCertificate.CommonName != "")
					{
						if (((int)onlyCertificate.KeyUsage & 32) == 32)
						{
							encryptCertificate = (ICertificate)certificates[0];
						}
					}
					return true;
				}
				if (certificates.Count == 2)
				{
					ArrayList keyOnlyList = new ArrayList();
					for (int i = 0; i < certificates.Count; i++)
					{
						ICertificate certificate = (ICertificate)certificates[i];
						if (certificate.CommonName != null || certificate.CommonName != "")
						{
							// The else-if places a certificate with bit 16 only in the preferred
							// list, never in both. For example, with 0x30 and 0x20, the first goes
							// to arrayList and the second to keyOnlyList, so the first is chosen.
							if (((int)certificate.KeyUsage & 16) == 16)
							{
								arrayList.Add(certificates[i]);
							}
							else if (((int)certificate.KeyUsage & 32) == 32)
							{
								keyOnlyList.Add(certificates[i]);
							}
						}
					}
					if (arrayList.Count == 0)
					{
						// The fallback list is used only when no certificate had bit 16. If it too
						// holds two entries, encryptCertificate stays null.
						arrayList = keyOnlyList;
					}
					if (arrayList.Count == 1)
					{
						encryptCertificate = (ICertificate)arrayList[0];
					}
					return true;
				}
				if (certificates.Count > 2)
				{
					throw new AlvorioCAException(1, StringTable.StringTable.GetString2(542376), null);
				}
				if (certificates.Count == 0)
				{
					throw new AlvorioCAException(1, StringTable.StringTable.GetString2(1981876), null);
				}
				return false;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111034) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// If no single signing certificate was selected, the next line throws on a null
				// reference, and the catch returns an empty string. The same pattern applies to
				// the other getters below.
				SelectSignerCertificate();
				return signCertificate.SerialNumber;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111070) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				SelectSignerCertificate();
				return signCertificate.CommonName;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111106) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				SelectSignerCertificate();
				DateTime validTo = signCertificate.ValidTo;
				return validTo.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111144) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			try
			{
				SelectSignerCertificate();
				// Returns the issuer whatever value of field is passed.
				return signCertificate.Issuer;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111184) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				SelectSignerCertificate();
				// Exports the certificate as Base64 with line breaks, the same encoding DataVerify
				// compares against.
				return signCertificate.GetEncodedCert(CERT_ENCODING.XENroll_Base64_Encode_With_New_Line);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111224) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short mode)
		{
			try
			{
				// Selects only when nothing is cached, so later calls keep signing with the same
				// certificate until CAClose clears it.
				if (signCertificate == null)
				{
					SelectSignerCertificate();
				}
				return signCertificate.SignMessage(data, OPTION.CertSKI | OPTION.SessionCert);
			}
			catch (Exception ex)
			{
				// The log entry also carries the input data after a string-table separator.
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111262) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string signedData, string certText, string originalData, short option1, string extra, short option2, short option3)
		{
			try
			{
				if (ptaClient == null)
				{
					LoadCertificates();
				}
				// The client returns the signer's certificate object; a signature that fails to
				// verify surfaces as an exception and ends in the catch.
				CertificateClass signer = (CertificateClass)ptaClient.VerifySignature(signedData, originalData, OPTION.CertSKI | OPTION.Base64Decode);
				string commonName = signer.CommonName;
				// certText is the expected signer certificate (CABase's strCer); when given, the
				// signer must be that certificate.
				if (!string.IsNullOrEmpty(certText) && string.Concat(signer.GetEncodedCert(CERT_ENCODING.XENroll_Base64_Encode_With_New_Line).Split((char[])null, StringSplitOptions.RemoveEmptyEntries)) != string.Concat(certText.Split((char[])null, StringSplitOptions.RemoveEmptyEntries)))
				{
					return "";
				}
				if (commonName != null || commonName != "")
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111288) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + signedData + StringTable.StringTable.GetString2(94774) + certText + StringTable.StringTable.GetString2(94796) + originalData);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string signedData, string certText, string originalData)
		{
			// Returns a fixed string-table value without contacting any server.
			return StringTable.StringTable.GetString2(69826);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				SelectEncryptCertificate();
				return encryptCertificate.GetEncodedCert(CERT_ENCODING.XENroll_Base64_Encode_With_New_Line);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111314) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Chooses the recipient certificate. If certPath names an existing file, that file's
		/// certificate text is stripped of several configured substrings, loaded and used.
		/// Otherwise the locally selected encryption certificate in self is used. Both paths
		/// encrypt with the same options and return an empty string on failure.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string certPath)
		{
			SelectEncryptCertificate();
			// Built before the file check so that the fallback path at the end can encrypt to the
			// locally selected certificate.
			CertificatesClass self = new CertificatesClass();
			self.Add(encryptCertificate);
			if (File.Exists(certPath))
			{
				ShowLog(StringTable.StringTable.GetString2(1413380));
				string certBase64 = File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(80340), "");
				certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(80346), "");
				certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(81638), "");
				try
				{
					ShowLog(certBase64.ToString());
					CertificateClass certificateClass = new CertificateClass();
					certificateClass.CreateFromStream(certBase64);
					CertificatesClass collection = new CertificatesClass();
					collection.Add(certificateClass);
					string encryptedKey = collection.EncryptMessage(data, OPTION.CertSKI | OPTION.SessionCert);
					ShowLog(StringTable.StringTable.GetString2(1982302) + encryptedKey);
					return encryptedKey;
				}
				catch (Exception ex)
				{
					WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111356) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
					return "";
				}
			}
			ShowLog(StringTable.StringTable.GetString2(2111390));
			GetCertEncrypt();
			try
			{
				return self.EncryptMessage(data, OPTION.CertSKI | OPTION.SessionCert);
			}
			catch (Exception ex2)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111410) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex2.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string data)
		{
			try
			{
				if (ptaClient == null)
				{
					LoadCertificates();
				}
				// Decryption is done by the client itself with its own key store; no certificate
				// from this class is passed in.
				return ptaClient.DecryptMessage(data, OPTION.Base64Encode);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2111444) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(2111474));
			script.AppendLine(StringTable.StringTable.GetString2(2111752));
			script.AppendLine(StringTable.StringTable.GetString2(2112982));
			script.AppendLine(StringTable.StringTable.GetString2(2113258));
			script.AppendLine(StringTable.StringTable.GetString2(2113894));
			script.AppendLine(StringTable.StringTable.GetString2(2114248));
			script.AppendLine(StringTable.StringTable.GetString2(2115056));
			script.AppendLine(StringTable.StringTable.GetString2(2115650));
			script.AppendLine(StringTable.StringTable.GetString2(2016452));
			script.AppendLine(StringTable.StringTable.GetString2(404566));
			script.AppendLine(StringTable.StringTable.GetString2(155922));
			script.AppendLine(StringTable.StringTable.GetString2(99328));
			script.AppendLine(StringTable.StringTable.GetString2(2116244));
			script.AppendLine(StringTable.StringTable.GetString2(2116642));
			script.AppendLine(StringTable.StringTable.GetString2(2117108));
			script.AppendLine(StringTable.StringTable.GetString2(2117592));
			script.AppendLine(StringTable.StringTable.GetString2(2117932));
			script.AppendLine(StringTable.StringTable.GetString2(2118310));
			script.AppendLine(StringTable.StringTable.GetString2(102530));
			script.AppendLine(StringTable.StringTable.GetString2(118890));
			script.AppendLine(StringTable.StringTable.GetString2(2118552));
			script.AppendLine(StringTable.StringTable.GetString2(2121582));
			script.AppendLine(StringTable.StringTable.GetString2(2122902));
			script.AppendLine(StringTable.StringTable.GetString2(2123860));
			script.AppendLine(StringTable.StringTable.GetString2(2124180));
			script.AppendLine(StringTable.StringTable.GetString2(2124394));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(104264));
			script.AppendLine(StringTable.StringTable.GetString2(104472));
			script.AppendLine(StringTable.StringTable.GetString2(2125904));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			// Declared outside the try so that the finally block can dispose the control whichever
			// way the method exits.
			AxiSignaturePortal axiSignaturePortal = null;
			try
			{
				axiSignaturePortal = new AxiSignaturePortal();
				((ISupportInitialize)axiSignaturePortal).BeginInit();
				Form form = new Form();
				form.Controls.Add(axiSignaturePortal);
				((ISupportInitialize)axiSignaturePortal).EndInit();
				// Passing false suppresses the control's own message display before reading the
				// key serial number.
				axiSignaturePortal.WebShowInternalMsg(false);
				string keySn = axiSignaturePortal.WebGetKeySn();
				ShowLog(StringTable.StringTable.GetString2(2030858) + keySn);
				return keySn;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2126118) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2110938) + ex.StackTrace);
				// Unlike the other members, this one logs and then rethrows instead of returning
				// an empty value.
				throw ex;
			}
			finally
			{
				if (axiSignaturePortal != null)
				{
					axiSignaturePortal.Dispose();
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			// Returns 1 for any pin; no check is made here.
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Builds a new dictionary with three fixed string-table pairs on each call, so callers
			// can modify it without affecting later results.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(2126158)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(2128162)
				}
			};
		}
	}
}
