/*
 * Wraps a COM certificate library so the host framework gets a signing certificate and an
 * encryption certificate, plus signing, signature checks, key wrapping and client-page markup.
 * CAInit creates the shared certificate collection, CertInit loads both certificates, and most
 * getters load the signing certificate on demand when it is still null; CAClose drops all three
 * references. Both loaders reuse the one collection and change its key-usage filter before each
 * Load. Most failures are caught, logged and turned into an empty string, 0, false or a fixed
 * table string rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using AxIWEBOALib;
using EpCertToolLib;
using NorvoBex;
using HSICCERTXLib;
namespace CertPlugin2
{
	internal class CertAuthorityProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Set by LoadSignCert to either the single match or the user's dialog pick; null until
		/// then and again after CAClose.
		/// </summary>
		private CertificateX signCert;

		/// <summary>
		/// Set by LoadEncryptCert in the same way as signCert, but under a different key-usage
		/// filter.
		/// </summary>
		private CertificateX encryptCert;

		/// <summary>
		/// Created in CAInit, or in DataVerify when missing; the loaders and GetEncryptSK's file
		/// path use it without a null check, so CAInit must run before them.
		/// </summary>
		private CertificateCollectionX certCollection;

		/// <summary>
		/// Filled in the constructor and returned by GetProgID as the same array reference, not a
		/// copy.
		/// </summary>
		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 275;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int flag)
		{
			try
			{
				// Only creates the collection; no certificate is chosen until CertInit or a getter
				// triggers a load.
				certCollection = new CertificateCollectionXClass();
				return 1;
			}
			catch (Exception ex)
			{
				// Any exception while creating the COM collection is logged with its stack trace
				// and reported to the host as 0.
				ShowLog(StringTable.StringTable.GetString2(1545784) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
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
			certCollection = null;
			signCert = null;
			encryptCert = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetIssuer()
		{
			// Issuer filter comes from app settings; a missing or empty setting falls back to a
			// fixed table string.
			string issuer = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1527790)];
			if (string.IsNullOrEmpty(issuer))
			{
				issuer = StringTable.StringTable.GetString2(1545860);
			}
			return issuer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LoadSignCert()
		{
			try
			{
				// The loaders set every filter property again on each call, because the collection
				// is shared and the other loader may have changed it.
				certCollection.Quiet = 1;
				certCollection.CryptoInterface = 3;
				certCollection.ProviderModuleName = StringTable.StringTable.GetString2(1223034);
				// 32 here and 16 in LoadEncryptCert is the only difference between the two
				// loaders.
				certCollection.CF_KeyUsage = 32;
				certCollection.CF_Issuer_Contains = GetIssuer();
				// The value from Load picks the case: 0 fails, 1 takes the first entry without
				// asking, and any other value opens the selection dialog.
				switch (certCollection.Load())
				{
				case 0:
					return false;
				case 1:
					signCert = certCollection.GetAt(0);
					signCert.Quiet = 1;
					return true;
				default:
					// If the dialog gives back null, setting Quiet throws and the catch below
					// returns false.
					signCert = certCollection.SelectCertificateDialog();
					signCert.Quiet = 1;
					return true;
				}
			}
			catch (System.Exception)
			{
				// No log is written here; callers see only false.
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool LoadEncryptCert()
		{
			try
			{
				certCollection.Quiet = 1;
				certCollection.CryptoInterface = 3;
				certCollection.ProviderModuleName = StringTable.StringTable.GetString2(1223034);
				certCollection.CF_KeyUsage = 16;
				certCollection.CF_Issuer_Contains = GetIssuer();
				switch (certCollection.Load())
				{
				case 0:
					return false;
				case 1:
					encryptCert = certCollection.GetAt(0);
					encryptCert.Quiet = 1;
					return true;
				default:
					encryptCert = certCollection.SelectCertificateDialog();
					encryptCert.Quiet = 1;
					return true;
				}
			}
			catch (System.Exception)
			{
				return false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int flag, string arg1, string arg2)
		{
			try
			{
				// Returns 1 only when both loads succeed; because of the short-circuit, a failed
				// signing load skips the encryption load entirely.
				if (LoadSignCert() && LoadEncryptCert())
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(1546084) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// LoadSignCert's result is ignored; if it fails and signCert stays null, the next
				// line throws and the catch returns an empty string.
				if (signCert == null)
				{
					LoadSignCert();
				}
				return signCert.SerialNumber;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(1546124) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				if (signCert == null)
				{
					LoadSignCert();
				}
				string unitName = signCert.FriendlyName;
				// The last six characters are trimmed only when the upper-cased issuer contains a
				// table marker and a table pattern matches the name, e.g. a 20-character name
				// becomes 14 characters; a name shorter than six would throw and end in the catch.
				if (signCert.Issuer.ToUpper().Contains(StringTable.StringTable.GetString2(1521104)) && new global::System.Text.RegularExpressions.Regex(StringTable.StringTable.GetString2(1528282), RegexOptions.IgnoreCase | RegexOptions.Compiled).Matches(unitName).Count > 0)
				{
					unitName = unitName.Substring(0, unitName.Length - 6);
				}
				return unitName;
			}
			catch (Exception ex)
			{
				// Logged at error level through WriteLog, unlike the ShowLog calls in the sibling
				// getters.
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1437054) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1437090) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				if (signCert == null)
				{
					LoadSignCert();
				}
				// Returns the expiry text exactly as NotAfterSystemTime supplies it.
				return signCert.NotAfterSystemTime;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(1546170) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			try
			{
				if (signCert == null)
				{
					LoadSignCert();
				}
				return signCert.Issuer;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(1546170) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				if (signCert == null)
				{
					LoadSignCert();
				}
				// Lazily loads like the other getters, so a failed load ends in the catch with an
				// empty string.
				return signCert.Content;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(1546218) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short mode)
		{
			try
			{
				if (signCert == null)
				{
					LoadSignCert();
				}
				// Signs through the signing certificate's PKCS1String; on failure the log also
				// includes the input data.
				return signCert.PKCS1String((object)data);
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(1546268) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string cert, string signature, short flag1, string extra, short flag2, short flag3)
		{
			try
			{
				// Recreating the collection lets verification run after CAClose or without CAInit,
				// since only the caller's certificate is needed.
				if (certCollection == null)
				{
					certCollection = new CertificateCollectionXClass();
				}
				CertificateX verifyCert = certCollection.CreateCertificateBase64(cert);
				// A PKCS1Verify result whose string form equals table entry 69826 yields entry
				// 11324; any other result, and any exception, yields entry 69826 itself.
				if (((object)verifyCert.PKCS1Verify((object)signature, (object)data)).ToString() == StringTable.StringTable.GetString2(69826))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(1546302) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signature);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string cert, string signature)
		{
			// Always gives the same string DataVerify returns for a mismatch or a failure.
			return StringTable.StringTable.GetString2(69826);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				// Loads lazily, so a repeat call reuses the certificate picked earlier.
				if (encryptCert == null)
				{
					LoadEncryptCert();
				}
				return encryptCert.Content;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(1546336) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string key, string certPath)
		{
			// An existing file at certPath takes priority; otherwise the loaded encryption
			// certificate wraps the key.
			if (System.IO.File.Exists(certPath))
			{
				try
				{
					ShowLog(StringTable.StringTable.GetString2(1546386));
					// Removes five table-supplied substrings from the file text so the remainder
					// can be passed to CreateCertificateBase64.
					string certText = System.IO.File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "")
						.Replace(StringTable.StringTable.GetString2(77326), "");
					certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
					certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
					CertificateX fileCert = certCollection.CreateCertificateBase64(certText);
					return fileCert.PublicEncrypt((object)key);
				}
				catch (System.Exception e2)
				{
					ShowLog(StringTable.StringTable.GetString2(1546426) + e2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + e2.StackTrace);
					return "";
				}
			}
			try
			{
				ShowLog(StringTable.StringTable.GetString2(1546468));
				// Reloads every time rather than lazily, so the filter and possibly the dialog run
				// again on each call.
				LoadEncryptCert();
				return encryptCert.PublicEncrypt((object)key);
			}
			catch (System.Exception e3)
			{
				ShowLog(StringTable.StringTable.GetString2(1546508) + e3.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + e3.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
			try
			{
				// Reloads the encryption certificate before each decryption, the same as the
				// fallback path of GetEncryptSK.
				LoadEncryptCert();
				return encryptCert.PrivateDecrypt((object)encryptedKey);
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(1546550) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string issuer = GetIssuer();
			// Client setting falls back to a table default when missing or empty, the same rule
			// GetIssuer applies.
			string clientSetting = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1546588)];
			if (string.IsNullOrEmpty(clientSetting))
			{
				clientSetting = StringTable.StringTable.GetString2(1546628);
			}
			// Lines are emitted in fixed order; the issuer is spliced in twice and the client
			// setting once, between table fragments.
			script.AppendLine(StringTable.StringTable.GetString2(1224254));
			script.AppendLine(StringTable.StringTable.GetString2(1342926) + issuer + StringTable.StringTable.GetString2(1343364));
			script.AppendLine(StringTable.StringTable.GetString2(1344042) + issuer + StringTable.StringTable.GetString2(1344478));
			script.AppendLine(StringTable.StringTable.GetString2(1345148));
			script.AppendLine(StringTable.StringTable.GetString2(1345434));
			script.AppendLine(StringTable.StringTable.GetString2(1550930));
			script.AppendLine(StringTable.StringTable.GetString2(1346122));
			script.AppendLine(StringTable.StringTable.GetString2(1346454));
			script.AppendLine(StringTable.StringTable.GetString2(1346788));
			script.AppendLine(StringTable.StringTable.GetString2(1347168));
			script.AppendLine(StringTable.StringTable.GetString2(1347530));
			script.AppendLine(StringTable.StringTable.GetString2(1534276) + clientSetting + StringTable.StringTable.GetString2(1551588));
			script.AppendLine(StringTable.StringTable.GetString2(1348160));
			script.AppendLine(StringTable.StringTable.GetString2(1348578));
			script.AppendLine(StringTable.StringTable.GetString2(1349220));
			script.AppendLine(StringTable.StringTable.GetString2(1551940));
			script.AppendLine(StringTable.StringTable.GetString2(1035426));
			script.AppendLine(StringTable.StringTable.GetString2(1233652));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			// Four fixed table lines, with no configuration spliced in.
			html.AppendLine(StringTable.StringTable.GetString2(1350012));
			html.AppendLine(StringTable.StringTable.GetString2(1038612));
			html.AppendLine(StringTable.StringTable.GetString2(1536564));
			html.AppendLine(StringTable.StringTable.GetString2(158718));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Both of these overrides return empty results.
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
			AxDocEdit axDocEdit = null;
			System.Windows.Forms.Form form = null;
			try
			{
				axDocEdit = new AxDocEdit();
				// Adding the control to a Form between BeginInit and EndInit gives it a container
				// before CheckUserPin is called on it.
				axDocEdit.BeginInit();
				form = new System.Windows.Forms.Form();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();
				int pinResult = axDocEdit.CheckUserPin(100, pin, "");
				// Any result, 1 or otherwise, is returned unchanged; only an exception maps to 2.
				if (pinResult == 1)
				{
					return 1;
				}
				return pinResult;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1552464) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
				return 2;
			}
			finally
			{
				// Closing the form and disposing the control in finally releases them whether the
				// check succeeded or threw.
				if (form != null)
				{
					form.Close();
				}
				((System.ComponentModel.Component)axDocEdit).Dispose();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			try
			{
				// Creates a new COM object on each call and reads the device serial with argument
				// 0; failures log and return an empty string.
				return new CertXClass().Alvorio_GetDevSN(0).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1552464) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
				return "";
			}
			finally
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNumWithLic(string license)
		{
			try
			{
				// Same steps as GetDeviceNum; the license argument is not passed to the device
				// call.
				return new CertXClass().Alvorio_GetDevSN(0).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1552464) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1545824) + ex.StackTrace);
				return "";
			}
			finally
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedRootCheck()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// A new dictionary with three fixed table pairs is built on every call.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(1443188)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(1446728)
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertAuthorityProvider()
		{
			// Filling progIds here means GetProgID returns two entries even before CAInit runs.
			progIds = new string[2] { StringTable.StringTable.GetString2(50290), StringTable.StringTable.GetString2(27768) };
		}
	}
}
