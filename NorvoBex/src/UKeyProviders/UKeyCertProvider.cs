/*
 * Wraps the first USB key reported by the szca_crypto_com engine as a CommonCA provider. CAInit
 * creates the engine and crypto objects, and CertInit then reads certificate slots 0 and 1 into
 * the signing and encryption readers. The certificate queries read those cached readers. Signing
 * and decryption go through the key and require a PIN login, prompted for with a modal dialog.
 * Encryption and verification use PKCrypto against a certificate string. Every call relies on
 * these shared fields, so CAInit followed by CertInit must run first. Failures are logged through
 * ShowLog and returned as an empty string or 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using szca_crypto_comLib;
using System.IO;
using System.Threading;
using System.Web;
using StringTable;

namespace UKeyProviders
{
	internal class UKeyCertProvider : NorvoBex.CommonCA
	{
		private UKeyEngines ukeyEngines;
		private KeyObject keyObject = null;
		private PKCrypto pkCrypto;
		private X509Reader signCertReader = new X509ReaderClass();
		private X509Reader encryptCertReader = new X509ReaderClass();
		private string signCertData = null;
		private string encryptCertData = null;
		private object state;

		private String[] progIds = new String[] { };
		public override int CAType()
		{
			return 330;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		public override int CAInit(int d)
		{
			try
			{
				// If either COM object cannot be created, the exception is logged and 0 is
				// returned; 1 means both exist.
				ukeyEngines = new UKeyEnginesClass();
				pkCrypto = new PKCryptoClass();
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354598) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace);
				return 0;
			}
		}

		public override void CAClose()
		{
			// Only the engine and key are dropped. Until CertInit runs again, EnsureLogin throws
			// and signing and decryption return empty strings.
			ukeyEngines = null;
			keyObject = null;
		}

		public override int CertInit(int d, string UserPin, string DeviceId)
		{
			try
			{
				// Waits one second before polling for keys. Without CAInit, ukeyEngines is null,
				// and the resulting exception is logged and returns 0.
				Thread.Sleep(1000);
				if (ukeyEngines.GetUKeyCount() > 0)
				{
					// Only key index 0 is used, even when several are plugged in. Slot 0 is taken
					// as the signing certificate and slot 1 as the encryption certificate.
					keyObject = ukeyEngines.GetUKey(0);
					signCertData = keyObject.GetCertificateData(0);
					encryptCertData = keyObject.GetCertificateData(1);
					signCertReader.Decode(signCertData);
					encryptCertReader.Decode(encryptCertData);
					return 1;
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354658) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace);
			}
			return 0;
		}

		public override string GetCertSN()
		{
			try
			{
				// Every occurrence of the resolved substring is removed from the serial, not only
				// the first.
				return signCertReader.GetSerialNumber().Replace(StringResolver.vsB5DaRCKrK(82852), "");
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354690) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertUnitName()
		{
			try
			{
				// The subject is split on commas, and the first component containing the resolved
				// marker wins. Its value is the text between the first and second '='. If no
				// component matches, the result is empty.
				string[] certArr = signCertReader.GetSubject(0xFF).Split(',');
				foreach (string s in certArr)
				{
					if (s.Contains(StringResolver.vsB5DaRCKrK(717604)))
					{
						return s.Split('=')[1];
					}
				}
				return "";
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354726) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Removes the last opening bracket, ASCII or full-width, and the first closing bracket
		/// after it. For example, "Acme(East)(B)" becomes "Acme(East)". An unmatched opening
		/// bracket leaves the name unchanged.
		/// </summary>
		public static string StripParentheses(string name)
		{
			int start = name.LastIndexOfAny(new char[] { '(', '（' });
			if (start >= 0)
			{
				int end = name.IndexOfAny(new char[] { ')', '）' }, start);
				if (end > start)
				{
					return name.Remove(start, end - start + 1);
				}
			}
			return name;
		}

		public override string GetCertValidDate()
		{
			try
			{
				// The expiry is seconds since 1970, shifted by 8 × 3600 = 28800 seconds. An expiry
				// of 0 therefore becomes 1970-01-01 08:00:00, formatted with the current culture.
				double unix_full_time = signCertReader.GetExpdateEnd() + 3600 * 8.0;
				DateTime start = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);
				DateTime date = start.AddSeconds(unix_full_time);
				return date.ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354764) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertDN(string part)
		{
			try
			{
				// Returns the issuer string of the signing certificate.
				return signCertReader.GetIssuer(0xFF);
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354804) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace);
				return "";
			}
		}

		private bool EnsureLogin()
		{
			// keyObject must already be set by CertInit or GetDeviceNum. If it is null, this
			// throws into the caller's catch block.
			if (keyObject.IsLogin())
				return true;

			PasswordPrompt.PasswordDialog loguserpin = new PasswordPrompt.PasswordDialog();
			loguserpin.ShowDialog();
			String userpin = loguserpin.GetPassword();
			// A failed login shows a message box and returns false, and callers then return an
			// empty string. Only one attempt is made per call.
			if (keyObject.Login(userpin))
			{
				return true;
			}
			else
			{
				MessageBox.Show(StringResolver.vsB5DaRCKrK(3880152));
				return false;
			}
		}

		public override string GetCertConext()
		{
			try
			{
				return signCertData;
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354844) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace);
				return "";
			}
		}

		public override string SignData(string src, short hash)
		{
			try
			{
				if (EnsureLogin())
				{
					// The text is turned into bytes with the system default code page and
					// Base64-encoded, because SignP1 takes Base64 input.
					String indata = Convert.ToBase64String(Encoding.Default.GetBytes(src));
					return keyObject.SignP1(indata);
				}
				return "";
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354886) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace + StringResolver.vsB5DaRCKrK(296530) + src);
				return "";
			}
		}

		public override string DataVerify(string OriginalText, string signValue, string certValue, short nFlags, string InData, short encode, short verifytype)
		{
			try
			{
				// A fresh PKCryptoClass replaces the shared field on every call. Only
				// OriginalText, signValue and certValue are read; the other parameters are
				// ignored.
				pkCrypto = new PKCryptoClass();
				string P1 = Convert.ToBase64String(Encoding.Default.GetBytes(OriginalText));
				VerifyInfo bVerify = pkCrypto.VerifySignatureP1(P1, certValue, signValue);
				if (bVerify.IsValid())
				{
					// Both outcomes are returned as resolved strings rather than as a bool, so
					// callers compare text.
					return StringResolver.vsB5DaRCKrK(11934);
				}
				else
				{
					return StringResolver.vsB5DaRCKrK(70480);
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354912) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace + StringResolver.vsB5DaRCKrK(296652) + OriginalText + StringResolver.vsB5DaRCKrK(296666) + signValue + StringResolver.vsB5DaRCKrK(296688) + certValue);
				return StringResolver.vsB5DaRCKrK(70480);
			}
		}

		public override string DataVerifyOnServer(string OriginalText, string signValue, string certValue)
		{
			try
			{
				pkCrypto = new PKCryptoClass();
				string P1 = Convert.ToBase64String(Encoding.Default.GetBytes(OriginalText));
				VerifyInfo bVerify = pkCrypto.VerifySignatureP1(P1, certValue, signValue);
				if (bVerify.IsValid())
				{
					return StringResolver.vsB5DaRCKrK(70480);
				}
				else
				{
					return StringResolver.vsB5DaRCKrK(11934);
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354912) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace + StringResolver.vsB5DaRCKrK(296652) + OriginalText + StringResolver.vsB5DaRCKrK(296666) + signValue + StringResolver.vsB5DaRCKrK(296688) + certValue);
				return StringResolver.vsB5DaRCKrK(70480);
			}
		}

		public override string GetCertEncrypt()
		{
			try
			{
				return encryptCertData;
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(4354938) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4354630) + ex.StackTrace);
				return "";
			}
		}

		public override string GetEncryptSK(string src, string BackUpCerPath)
		{
			// Encoded the same way as SignData: default code page, then Base64.
			String insrc = Convert.ToBase64String(Encoding.Default.GetBytes(src));
			String Decryptdata;
			// When the backup file exists, its text has several resolved substrings removed before
			// it is used as the certificate. Otherwise the encryption certificate read by CertInit
			// is used.
			if (File.Exists(BackUpCerPath))
			{
				try
				{
					ShowLog(StringResolver.vsB5DaRCKrK(4354980));
					string certStr = File.ReadAllText(BackUpCerPath).Replace(StringResolver.vsB5DaRCKrK(85724), "").Replace(StringResolver.vsB5DaRCKrK(85782), "").Replace(StringResolver.vsB5DaRCKrK(77980), "");
					certStr = certStr.Replace(StringResolver.vsB5DaRCKrK(82296), "");
					certStr = certStr.Replace(StringResolver.vsB5DaRCKrK(82302), "");
					// pkCrypto comes from CAInit or the last verify call. Any failure in either
					// branch is logged and yields an empty string.
					Decryptdata = pkCrypto.Encrypt(insrc, certStr);
				}
				catch (Exception ex)
				{
					ShowLog(StringResolver.vsB5DaRCKrK(4355012) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4355046) + ex.StackTrace);
					Decryptdata = "";
				}
			}
			else
			{
				try
				{
					ShowLog(StringResolver.vsB5DaRCKrK(1817070));
					Decryptdata = pkCrypto.Encrypt(insrc, encryptCertData);
				}
				catch (Exception ex)
				{
					ShowLog(StringResolver.vsB5DaRCKrK(4355076) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(4355046) + ex.StackTrace);
					Decryptdata = "";
				}
			}
			return Decryptdata;
		}

		public override string GetDecryptSK(string src)
		{
			try
			{
				if (EnsureLogin())
				{
					// The key's output is Base64-decoded and then read as UTF-8. An empty result,
					// a failed login or an exception all return an empty string.
					byte[] res = Convert.FromBase64String(keyObject.Decrypt(src));
					if (res != null && res.Length > 0)
					{
						return Encoding.UTF8.GetString(res);
					}
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringResolver.vsB5DaRCKrK(1817168) + ex.Message + Environment.NewLine + StringResolver.vsB5DaRCKrK(1816516) + ex.StackTrace);
			}
			return "";
		}

		/// <summary>
		/// Builds the same resolved lines as the other provider. It also needs an active
		/// HttpContext, and the millisecond suffix varies per call.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			String js = System.Web.HttpContext.Current.Request.ApplicationPath + StringResolver.vsB5DaRCKrK(345186) + System.DateTime.Now.Millisecond.ToString();
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4355110));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4355244) + js + StringResolver.vsB5DaRCKrK(4355500));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4356032));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4356798));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4357222));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4357832));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4358148));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4358466));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4358814));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4359424));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4359746));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4360444));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4360700));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4361206));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4361748));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4362114));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4362562));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(1078130));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(1078278));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(1078468));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(1078688));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(1078852));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4362910));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4364330));
			return sb;
		}

		public override StringBuilder EpClientObj()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4366098));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4366328));
			sb.AppendLine(StringResolver.vsB5DaRCKrK(4366562));
			return sb;
		}

		public override String EpClientAxdName()
		{
			return "";
		}

		public override String ZhengShuType()
		{
			return StringResolver.vsB5DaRCKrK(70474);
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		public override int CheckUserPin(string UserPin)
		{
			// The PIN is ignored; the actual check happens later, when EnsureLogin prompts for it.
			return 1;
		}

		public override string GetDeviceNum()
		{
			// This creates its own engine, so it works without CAInit. It also overwrites
			// keyObject with key 0, which later logins then use.
			UKeyEngines engine = new UKeyEnginesClass();
			if (engine.GetUKeyCount() > 0)
			{
				keyObject = engine.GetUKey(0);
				return keyObject.GetKeyID();
			}
			// An empty string means no key is plugged in.
			return "";
		}

		public override bool IsNeedCheckGetCertSN()
		{
			return false;
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		public override int GetCerType()
		{
			return 1;
		}
	}
}
