/*
 * Adapts a COM certificate library to the NorvoBex.CommonCA contract. It loads a signing
 * certificate and an encryption certificate from one shared certificate collection, then uses them
 * to answer certificate queries, to sign data, and to seal or open data. CAInit must run first,
 * because it creates the collection that the loaders and GetEncryptSK use without a null check.
 * Most getters load their certificate on first use while its field is still null. Verification
 * parses a Base64 certificate and calls PKCS1Verify, and DataVerifyOnServer can fall back to a COM
 * object created by CLSID. Most methods catch exceptions, log the message and stack trace through
 * WriteLog, and return an empty string or a failure code.
 */
using NorvoBex;
using HSICCERTXLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Management;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace CertificateBridge7
{
	/// <summary>
	/// Keeps two cached certificates, one loaded with each key-usage filter value. Both come from
	/// the same collection object.
	/// </summary>
	internal class CertificateProvider13 : NorvoBex.CommonCA
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 174;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int lVType)
		{
			try
			{
                // Later calls depend on this step. LoadSignCertificate, LoadEncryptCertificate and
                // GetEncryptSK use certificateCollection directly, while DataVerify and
                // DataVerifyOnServer create it themselves when it is missing.
                certificateCollection = new CertificateLib.CertificateCollectionXClass();
				return 1;
			}
			catch (Exception ex)
			{
				// Returns 0 instead of throwing, and the field keeps its previous value.
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1959984) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Clears references only. The certificate getters reload on their next call, but
			// loading needs a collection again, which CAInit or one of the two verify methods
			// recreates.
			certificateCollection = null;
			signCertificate = null;
			encryptCertificate = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LoadSignCertificate()
		{
			// Each loader resets Quiet and the key-usage filter before Load. The collection's
			// contents therefore reflect whichever loader ran last, with 32 here and 16 in
			// LoadEncryptCertificate.
			certificateCollection.Quiet = 1;
			certificateCollection.CF_KeyUsage = 32;
            // Outcome by count: 0 leaves signCertificate unchanged and returns false, and 1 takes
            // the single entry. Any larger count opens the selection dialog; for example, with
            // three matches the user's pick is stored and true is returned.
            int certCount = certificateCollection.Load();
			bool result;
			if (certCount == 0)
			{
				result = false;
			}
			else
			{
				if (certCount == 1)
				{
                    signCertificate = (CertificateLib.CertificateXClass)certificateCollection.GetAt(0);
					result = true;
				}
				else
				{
                    signCertificate = (CertificateLib.CertificateXClass)certificateCollection.SelectCertificateDialog();
                    result = true;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LoadEncryptCertificate()
		{
			// Same pattern as LoadSignCertificate with filter 16, storing into encryptCertificate
			// instead.
			certificateCollection.Quiet = 1;
			certificateCollection.CF_KeyUsage = 16;
			int certCount = certificateCollection.Load();
			bool result;
			if (certCount == 0)
			{
				result = false;
			}
			else
			{
				if (certCount == 1)
				{
					encryptCertificate = (CertificateLib.CertificateXClass)certificateCollection.GetAt(0);
					result = true;
				}
				else
				{
					encryptCertificate = (CertificateLib.CertificateXClass)certificateCollection.SelectCertificateDialog();
					result = true;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int lVType, string Plain, string Bstrnull)
		{
			try
			{
				int result;
				// Both loads must succeed. The && short-circuits, so if no sign certificate
				// matches, the encrypt certificate is not loaded and no second dialog appears.
				if (this.LoadSignCertificate() && this.LoadEncryptCertificate())
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
				return result;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960044) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				// On first use the sign certificate is loaded. If nothing matches, the field stays
				// null, the property read throws, and the catch returns an empty string.
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
                result = signCertificate.SerialNumber;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960076) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			string result;
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
				string unitName = signCertificate.FriendlyName;
				// Matches a case-insensitive pattern from the string table against the friendly
				// name and keeps group 1 of the first match. If nothing matches, the full friendly
				// name is returned unchanged.
				Regex unitNamePattern = new Regex(StringTable.StringTable.GetString2(1223154), RegexOptions.IgnoreCase | RegexOptions.Compiled);
				MatchCollection unitNameMatches = unitNamePattern.Matches(unitName);
				if (unitNameMatches.Count > 0)
				{
					unitName = unitNameMatches[0].Groups[1].Value;
				}
				result = unitName;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960112) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
				// Passes the certificate's NotAfterSystemTime text through as-is, with no parsing
				// or reformatting.
				result = signCertificate.NotAfterSystemTime;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960150) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string CertPlain)
		{
			string result;
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
                result = signCertificate.Issuer;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960190) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSubject()
		{
			// This getter has no try block. The null check on the result covers the no-match case,
			// but exceptions thrown by the loader reach the caller.
			if (signCertificate == null)
			{
				LoadSignCertificate();
			}
            return signCertificate == null ? "" : signCertificate.OrganizationCode;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			string result;
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
                // Returns the sign certificate's Content property, loading the certificate on
                // first use like the other getters.
                result = signCertificate.Content;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960230) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string SourceData, short iProInfo)
		{
			string result;
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
                // The signature text comes from PKCS1String on the sign certificate. Any failure,
                // including a missing certificate, yields an empty string.
                result = signCertificate.PKCS1String(SourceData);
            }
			catch (Exception ex)
			{
                // Besides the message and stack trace, the log entry appends SourceData after an
                // extra string table label.
                WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960272) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + SourceData);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string strCert, string strUserCert, string strSource, short BSBase64, string strInfo, short sHashAlgFlag, short sKeyAlgFlag)
		{
			string result;
			try
			{
				// The collection is only needed here to build a certificate from text. It is
				// created if CAInit never ran or CAClose cleared it.
				if (certificateCollection == null)
				{
					certificateCollection = new CertificateLib.CertificateCollectionXClass();
				}
                // strUserCert is parsed as Base64 certificate text, and PKCS1Verify receives
                // strSource and strCert.
                CertificateLib.CertificateXClass verifyCertificate = (CertificateLib.CertificateXClass)certificateCollection.CreateCertificateBase64(strUserCert);
                // Both the comparison value and the two results are string table entries. A result
                // equal to entry 69826 yields entry 11324, and any other result yields 69826.
                if (verifyCertificate.PKCS1Verify(strSource, strCert).ToString() == StringTable.StringTable.GetString2(69826))
				{
					result = StringTable.StringTable.GetString2(11324);
				}
				else
				{
					result = StringTable.StringTable.GetString2(69826);
				}
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960298) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + strCert + StringTable.StringTable.GetString2(94774) + strUserCert + StringTable.StringTable.GetString2(94796) + strSource);
				// Any exception, such as malformed Base64 in strUserCert, returns entry 69826, the
				// same value as a non-matching comparison.
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string strCert, string strUserCert, string strSource)
		{
			string result;
			try
			{
				// Initial value. Every path that completes assigns verifyResult again before it is
				// returned.
				string verifyResult = StringTable.StringTable.GetString2(11324);
				if (certificateCollection == null)
				{
                    certificateCollection = new CertificateLib.CertificateCollectionXClass();
				}
                CertificateLib.CertificateXClass verifyCertificate = (CertificateLib.CertificateXClass)certificateCollection.CreateCertificateBase64(strUserCert);
                // If the local check returns entry 69826, that value is returned directly.
                // Otherwise the COM verifier decides.
                if (verifyCertificate.PKCS1Verify(strSource, strCert).ToString() == StringTable.StringTable.GetString2(69826))
				{
					verifyResult = StringTable.StringTable.GetString2(69826);
				}
				else
				{
					verifyResult = this.VerifyViaCom(strCert, strUserCert, strSource);
				}
				result = verifyResult;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960324) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
				// Errors here return entry 11324, whereas DataVerify returns entry 69826 on error.
				result = StringTable.StringTable.GetString2(11324);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string VerifyViaCom(string pin1, string pin1user, string sOriginal)
		{
			// The COM verifier is created once, from a CLSID stored in the string table, and
			// reused on later calls.
			if (verifyComObject == null)
			{
                Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866462)));
				verifyComObject = Activator.CreateInstance(typeFromCLSID);
			}
            // Late-bound call through reflection, with the method name taken from the string
            // table. The seven arguments follow the shape of DataVerify's parameter list, with
            // fixed values 0, empty string, 0 and 1 for the trailing four.
            object verifyResult = verifyComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105358), System.Reflection.BindingFlags.InvokeMethod, null, verifyComObject, new object[]
			{
				pin1,
				pin1user,
				sOriginal,
				(short)0,
				"",
				(short)0,
				(short)1
			}).ToString();
            // Maps the COM answer: entry 11324 becomes 69826, and any other value becomes 11324.
            // The result therefore stays within the same two entries the local check uses.
            if (verifyResult != null && Convert.ToString(verifyResult) == StringTable.StringTable.GetString2(11324))
            {
                return StringTable.StringTable.GetString2(69826);
            }
            else
            {
                return StringTable.StringTable.GetString2(11324);
            }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				// Loads the encrypt certificate on first use. If nothing matches, the Content read
				// throws and an empty string is returned.
				if (encryptCertificate == null)
				{
					LoadEncryptCertificate();
				}
                result = encryptCertificate.Content;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960356) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string Source, string PriPath)
		{
			string result = "";
			// The sealing certificate comes from one of two sources. If a file exists at PriPath,
			// its text has five string table markers removed and is parsed as Base64. Otherwise
			// the stored encryption certificate is used.
			if (File.Exists(PriPath))
			{
				ShowLog(StringTable.StringTable.GetString2(1960398));
                string certText = File.ReadAllText(PriPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
                    // Uses certificateCollection directly, so a null collection throws here. The
                    // exception is logged and the method returns an empty string.
                    CertificateLib.CertificateXClass fileCertificate = (CertificateLib.CertificateXClass)certificateCollection.CreateCertificateBase64(certText);
                    result = fileCertificate.EnvSeal(Source);
				}
				catch (Exception ex)
				{
					WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960430) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
					result = "";
					return result;
				}
			}
			else
			{
				ShowLog(StringTable.StringTable.GetString2(1960464));
				try
				{
					// This branch reloads the encrypt certificate on every call, so the selection
					// dialog can appear each time several certificates match.
					this.LoadEncryptCertificate();
                    result = encryptCertificate.EnvSeal(Source);
				}
				catch (Exception ex2)
				{
                    WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960496) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex2.StackTrace);
					result = "";
					return result;
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptSK)
		{
			try
			{
				// Reloads the encrypt certificate, then treats EnvOpen's output as Base64 and
				// decodes the bytes as UTF-8. Output that is not valid Base64 throws
				// FormatException and leads to an empty string.
				this.LoadEncryptCertificate();
				byte[] decryptedBytes = Convert.FromBase64String(encryptCertificate.EnvOpen(encryptSK));
				return Encoding.UTF8.GetString(decryptedBytes);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1960530) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Emits fixed lines, one string table entry per line, in this order. The output does
			// not depend on any field.
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(1224254));
			script.AppendLine(StringTable.StringTable.GetString2(846156));
			script.AppendLine(StringTable.StringTable.GetString2(1960560));
			script.AppendLine(StringTable.StringTable.GetString2(1961242));
			script.AppendLine(StringTable.StringTable.GetString2(1958546));
			script.AppendLine(StringTable.StringTable.GetString2(1227002));
			script.AppendLine(StringTable.StringTable.GetString2(1451850));
			script.AppendLine(StringTable.StringTable.GetString2(1227882));
			script.AppendLine(StringTable.StringTable.GetString2(1228214));
			script.AppendLine(StringTable.StringTable.GetString2(1228548));
			script.AppendLine(StringTable.StringTable.GetString2(1228924));
			script.AppendLine(StringTable.StringTable.GetString2(1229286));
			script.AppendLine(StringTable.StringTable.GetString2(1961920));
			script.AppendLine(StringTable.StringTable.GetString2(1230198));
			script.AppendLine(StringTable.StringTable.GetString2(1230612));
			script.AppendLine(StringTable.StringTable.GetString2(1231034));
			script.AppendLine(StringTable.StringTable.GetString2(1341704));
			script.AppendLine(StringTable.StringTable.GetString2(1231794));
			script.AppendLine(StringTable.StringTable.GetString2(1232438));
			script.AppendLine(StringTable.StringTable.GetString2(1232818));
			script.AppendLine(StringTable.StringTable.GetString2(1233652));
			script.AppendLine(StringTable.StringTable.GetString2(1035426));
			script.AppendLine(StringTable.StringTable.GetString2(1233884));
			script.AppendLine(StringTable.StringTable.GetString2(1163136));
			script.AppendLine(StringTable.StringTable.GetString2(1959246));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Builds fixed markup from seven string table entries, one per line. A new builder is
			// returned on each call.
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(1235036));
			html.AppendLine(StringTable.StringTable.GetString2(1038612));
			html.AppendLine(StringTable.StringTable.GetString2(113762));
			html.AppendLine(StringTable.StringTable.GetString2(142622));
			html.AppendLine(StringTable.StringTable.GetString2(275910));
			html.AppendLine(StringTable.StringTable.GetString2(973066));
			html.AppendLine(StringTable.StringTable.GetString2(1235278));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Both this method and EpClientAxdName return empty values, so callers receive no
			// extra script and no control name.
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
		public override string GetDeviceNum()
		{
			string result;
			try
			{
                // Reads a device serial number through a new CertXClass instance with argument 0.
                // Unlike most methods here, this one logs errors and then rethrows them.
                result = new CertXClass().Alvorio_GetDevSN(0).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1962274) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
                throw ex;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin1)
		{
			try
			{
                // The ActiveX control is added to a Form between BeginInit and EndInit, so it is
                // initialized before CheckUserPin is called. This method never shows the Form.
                AxIWEBOALib.AxDocEdit docEdit = new AxIWEBOALib.AxDocEdit();
				Form form = new Form();
				((System.ComponentModel.ISupportInitialize)docEdit).BeginInit();
				form.Controls.Add(docEdit);
				((System.ComponentModel.ISupportInitialize)docEdit).EndInit();
				// Return codes: 1 when the control answers 1, 0 for any other answer, and 2 when
				// an exception occurs.
				if (docEdit.CheckUserPin(28, pin1, "") == 1)
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1962314) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1960016) + ex.StackTrace);
				return 2;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CheckCert()
		{
			string result;
			try
			{
				// Returns entry 11324 unless reading the string table throws, in which case it
				// returns entry 69826.
				result = StringTable.StringTable.GetString2(11324);
			}
			catch (Exception)
			{
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Builds a new three-entry dictionary on each call, with keys and values taken from
			// the string table.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},

				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(799300)
				},

				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(802280)
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateProvider13()
		{
			// Holds two empty program IDs. GetProgID returns this same array instance, so a caller
			// that changes it affects later calls.
			this.progIds = new string[]
			{
				"",
				""
			};
		}

		/// <summary>
		/// Set by a successful LoadSignCertificate. It is null before that and after CAClose.
		/// </summary>
		private CertificateLib.CertificateXClass signCertificate;

		/// <summary>
		/// Set by a successful LoadEncryptCertificate, and cleared by CAClose.
		/// </summary>
		private CertificateLib.CertificateXClass encryptCertificate;

		/// <summary>
		/// Created by CAInit or on demand by the verify methods. Both loaders share it and change
		/// its filter before each Load.
		/// </summary>
		private CertificateLib.CertificateCollectionXClass certificateCollection;

		private object reservedComObject;

		/// <summary>
		/// Created on the first VerifyViaCom call and then reused. CAClose does not clear it.
		/// </summary>
		private object verifyComObject;

		private string[] progIds;
	}
}
