/*
 * Adapts a certificate COM library to the CommonCA contract: CAInit creates one shared certificate
 * collection, and CertInit uses it to load a signing certificate and an encryption certificate.
 * Each load takes the only match without asking, or lets the user pick when several match. Most
 * getters and the sign, verify and envelope methods load the needed certificate on first use. They
 * catch exceptions, log them, and return an empty or failure string instead of throwing. The rest
 * of the class emits fixed script and markup from the string table and app settings, and wraps two
 * ActiveX/COM controls for device number and PIN checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using AxIWEBOALib;
using CertificateLib;
using NorvoBex;

namespace App.ScriptBase
{
	internal class CertificateCaProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Null until LoadSignCertificate finds a certificate and again after CAClose; the getters
		/// test it for null to decide whether to load.
		/// </summary>
		private CertificateXClass signCertificate;
		private CertificateXClass encryptCertificate;
		/// <summary>
		/// Created by CAInit, or by DataVerifyOnServer when null; shared by both load methods and
		/// by every CreateCertificateBase64 call, so CAClose leaves those paths without a
		/// collection until CAInit runs again.
		/// </summary>
		private CertificateCollectionXClass certificateCollection;
		/// <summary>
		/// Two empty entries set by the constructor and returned by GetProgID as the same array
		/// instance.
		/// </summary>
		private string[] progIds;

		public override int CAType()
		{
			return 214;
		}

		/// <summary>
		/// An empty or missing app setting falls back to the string-table default, so the result is
		/// never the empty setting value itself.
		/// </summary>
		public override string GetIssuer()
		{
			string issuer = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1648308)];
			if (string.IsNullOrEmpty(issuer))
			{
				issuer = StringTable.StringTable.GetString2(1648332);
			}
			return issuer;
		}

		/// <summary>
		/// The ip argument is not used; returns 1 once the collection exists and 0 after logging if
		/// the COM object cannot be created.
		/// </summary>
		public override int CAInit(int ip)
		{
			try
			{
				certificateCollection = new CertificateCollectionXClass();
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649460) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return 0;
			}
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		public override void CAClose()
		{
			certificateCollection = null;
			signCertificate = null;
			encryptCertificate = null;
		}

		/// <summary>
		/// The filter properties are set on every call because LoadEncryptCertificate reuses the
		/// same collection with a different CF_KeyUsage value; without resetting, the previous
		/// load's filter would apply. A count of 0 returns false and leaves signCertificate as it
		/// was, 1 takes that certificate silently, and 2 or more open the selection dialog.
		/// </summary>
		public bool LoadSignCertificate()
		{
			certificateCollection.CryptoInterface = 1;
			certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1649512);
			certificateCollection.Quiet = 1;
			certificateCollection.CF_KeyUsage = 32;
			int certCount = certificateCollection.Load();
			if (certCount == 0)
			{
				return false;
			}
			if (certCount == 1)
			{
				signCertificate = (CertificateXClass)certificateCollection.GetAt(0);
				return true;
			}
			signCertificate = (CertificateXClass)certificateCollection.SelectCertificateDialog();
			return true;
		}

		/// <summary>
		/// Mirrors LoadSignCertificate except for the CF_KeyUsage value (16 instead of 32) and the
		/// field it fills.
		/// </summary>
		public bool LoadEncryptCertificate()
		{
			certificateCollection.CryptoInterface = 1;
			certificateCollection.ProviderModuleName = StringTable.StringTable.GetString2(1649512);
			certificateCollection.Quiet = 1;
			certificateCollection.CF_KeyUsage = 16;
			int certCount = certificateCollection.Load();
			if (certCount == 0)
			{
				return false;
			}
			if (certCount == 1)
			{
				encryptCertificate = (CertificateXClass)certificateCollection.GetAt(0);
				return true;
			}
			encryptCertificate = (CertificateXClass)certificateCollection.SelectCertificateDialog();
			return true;
		}

		/// <summary>
		/// mode, arg1 and arg2 are ignored; because of the short-circuit, the encryption
		/// certificate is only loaded after a signing certificate was found, and 1 is returned only
		/// when both loads succeed.
		/// </summary>
		public override int CertInit(int mode, string arg1, string arg2)
		{
			try
			{
				if (LoadSignCertificate() && LoadEncryptCertificate())
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649566) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// If the lazy load finds no certificate, the field stays null, the property read throws,
		/// and the catch turns that into a logged empty string; the other catch-wrapped getters
		/// below behave the same way.
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
				return signCertificate.SerialNumber;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649594) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// The friendly name is matched against a pattern from the string table; when at least one
		/// match exists, capture group 1 of the first match is returned, otherwise the whole
		/// friendly name is returned unchanged.
		/// </summary>
		public override string GetCertUnitName()
		{
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
				string unitName = signCertificate.FriendlyName;
				// The compiled regex is built anew on every call.
				Regex regex = new Regex(StringTable.StringTable.GetString2(1223154), RegexOptions.IgnoreCase | RegexOptions.Compiled);
				MatchCollection matchCollection = regex.Matches(unitName);
				if (matchCollection.Count > 0)
				{
					unitName = matchCollection[0].Groups[1].Value;
				}
				return unitName;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649626) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertValidDate()
		{
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
				return signCertificate.NotAfterSystemTime;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649660) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// The field argument is not used; the result is the signing certificate's Issuer, or empty
		/// on error.
		/// </summary>
		public override string GetCertDN(string field)
		{
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
				return signCertificate.Issuer;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649696) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Unlike the other getters there is no try block: a missing certificate gives an empty
		/// string through the null test, but exceptions from Load or the selection dialog reach the
		/// caller.
		/// </summary>
		public override string GetCertSubject()
		{
			if (signCertificate == null)
			{
				LoadSignCertificate();
			}
			return signCertificate == null ? "" : signCertificate.OrganizationCode;
		}

		public override string GetCertConext()
		{
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
				return signCertificate.Content;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649732) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// flag is ignored; the signature comes from PKCS1String of the signing certificate, and on
		/// failure the log message also contains the input data.
		/// </summary>
		public override string SignData(string data, short flag)
		{
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
				return signCertificate.PKCS1String(data);
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649770) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				return "";
			}
		}

		/// <summary>
		/// An empty certificate argument verifies against the loaded signing certificate; otherwise
		/// a certificate is built from the Base64 text. The verify result's string form equal to
		/// the 69826 entry yields the 11324 entry, and any other result or an exception yields the
		/// 69826 entry. extra and the three flags are unused.
		/// </summary>
		public override string DataVerify(string originalData, string certificate, string signedData, short flag1, string extra, short flag2, short flag3)
		{
			try
			{
				if (signCertificate == null)
				{
					LoadSignCertificate();
				}
				CertificateXClass verifyCertificate = string.IsNullOrEmpty(certificate) ? signCertificate : (CertificateXClass)certificateCollection.CreateCertificateBase64(certificate);
				if (verifyCertificate.PKCS1Verify(signedData, originalData).ToString() == StringTable.StringTable.GetString2(69826))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649792) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + originalData + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signedData);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		/// <summary>
		/// Does not touch signCertificate and creates the collection when null, so it works before
		/// CAInit or after CAClose. Starts from the 11324 entry and switches to 69826 when the
		/// verify result's string equals 69826; exceptions also give 69826.
		/// </summary>
		public override string DataVerifyOnServer(string originalData, string certificate, string signedData)
		{
			try
			{
				string result = StringTable.StringTable.GetString2(11324);
				if (certificateCollection == null)
				{
					certificateCollection = new CertificateCollectionXClass();
				}
				CertificateXClass verifyCertificate = (CertificateXClass)certificateCollection.CreateCertificateBase64(certificate);
				if (verifyCertificate.PKCS1Verify(signedData, originalData).ToString() == StringTable.StringTable.GetString2(69826))
				{
					result = StringTable.StringTable.GetString2(69826);
				}
				return result;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649814) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		/// <summary>
		/// Loads the encryption certificate lazily, as the signing getters do, and returns its
		/// Content.
		/// </summary>
		public override string GetCertEncrypt()
		{
			try
			{
				if (encryptCertificate == null)
				{
					LoadEncryptCertificate();
				}
				return encryptCertificate.Content;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649842) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Two paths: an existing file at certFilePath supplies a peer certificate, otherwise the
		/// own encryption certificate is reloaded on every call. Each path has its own catch
		/// returning an empty string.
		/// </summary>
		public override string GetEncryptSK(string sessionKey, string certFilePath)
		{
			string envelope = "";
			if (File.Exists(certFilePath))
			{
				try
				{
					ShowLog(StringTable.StringTable.GetString2(1649880));
					// Five string-table fragments are stripped from the file text before it is
					// treated as Base64. The file branch uses the shared collection, so CAInit
					// must have run.
					string certContext = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
					certContext = certContext.Replace(StringTable.StringTable.GetString2(80340), "");
					certContext = certContext.Replace(StringTable.StringTable.GetString2(80346), "");
					CertificateXClass peerCertificate = (CertificateXClass)certificateCollection.CreateCertificateBase64(certContext);
					envelope = peerCertificate.EnvSeal(sessionKey);
					return envelope;
				}
				catch (Exception ex)
				{
					WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649908) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
					return "";
				}
			}
			try
			{
				ShowLog(StringTable.StringTable.GetString2(1649938));
				LoadEncryptCertificate();
				envelope = encryptCertificate.EnvSeal(sessionKey);
				return envelope;
			}
			catch (Exception ex2)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649966) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex2.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// The encryption certificate is reloaded on every call, which can show the selection
		/// dialog again when several match. EnvOpen's result must be Base64: if FromBase64String
		/// throws, the outer catch logs and returns an empty string.
		/// </summary>
		public override string GetDecryptSK(string encryptedKey)
		{
			try
			{
				LoadEncryptCertificate();
				string openedKey = encryptCertificate.EnvOpen(encryptedKey);
				byte[] keyBytes = Convert.FromBase64String(openedKey);
				// If UTF-8 decoding throws, the Base64 text from EnvOpen is returned as it is.
				try
				{
					return Encoding.UTF8.GetString(keyBytes);
				}
				catch (Exception)
				{
					return openedKey;
				}
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1649996) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return "";
			}
		}

		public override StringBuilder EpClientJS()
		{
			string cid = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(544312)];
			string actionString = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1109760)];
			string sealUrlText = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1109792)];
			string encodedXml = "";
			if (!string.IsNullOrEmpty(sealUrlText))
			{
				string[] sealUrls = sealUrlText.Split('@');
				XmlDocument xmlDocument = new XmlDocument();
				XmlElement rootElement = xmlDocument.CreateElement(StringTable.StringTable.GetString2(1028294));
				xmlDocument.AppendChild(rootElement);
				foreach (var sealUrl in sealUrls)
				{
					XmlElement itemElement = xmlDocument.CreateElement(StringTable.StringTable.GetString2(1028322));
					rootElement.AppendChild(itemElement);
					XmlElement urlElement = xmlDocument.CreateElement(StringTable.StringTable.GetString2(1028348));
					urlElement.InnerText=sealUrl;
					itemElement.AppendChild(urlElement);
					XmlElement codeElement = xmlDocument.CreateElement(StringTable.StringTable.GetString2(1028364));
					codeElement.InnerText=StringTable.StringTable.GetString2(69820);
					itemElement.AppendChild(codeElement);
				}
				// The XML text is encoded with an encoding named in the string table, then
				// Base64-encoded; with no seal setting, encodedXml stays empty and is still
				// spliced into the script.
				byte[] bytes = Encoding.GetEncoding(StringTable.StringTable.GetString2(1028376)).GetBytes(xmlDocument.InnerXml.ToString());
				encodedXml = Convert.ToBase64String(bytes, 0, bytes.Length);
			}
			StringBuilder js = new StringBuilder();
			string url = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1605786)];
			if (string.IsNullOrEmpty(url))
			{
				url = StringTable.StringTable.GetString2(1605814);
			}
			// The lines are fixed and form one script, so their order matters; only three lines
			// splice in values: the URL twice, the action and encoded XML, and the cid.
			js.AppendLine(StringTable.StringTable.GetString2(1224254));
			js.AppendLine(StringTable.StringTable.GetString2(846156));
			js.AppendLine(StringTable.StringTable.GetString2(1650022));
			js.AppendLine(StringTable.StringTable.GetString2(1650964));
			js.AppendLine(StringTable.StringTable.GetString2(1478660));
			js.AppendLine(StringTable.StringTable.GetString2(1227002));
			js.AppendLine(StringTable.StringTable.GetString2(1451850));
			js.AppendLine(StringTable.StringTable.GetString2(1227882));
			js.AppendLine(StringTable.StringTable.GetString2(1228214));
			js.AppendLine(StringTable.StringTable.GetString2(1228548));
			js.AppendLine(StringTable.StringTable.GetString2(1228924));
			js.AppendLine(StringTable.StringTable.GetString2(1229286));
			js.AppendLine(StringTable.StringTable.GetString2(1452956) + url + StringTable.StringTable.GetString2(1452450) + url + StringTable.StringTable.GetString2(1651902));
			js.AppendLine(StringTable.StringTable.GetString2(1652228));
			js.AppendLine(StringTable.StringTable.GetString2(1230612));
			js.AppendLine(StringTable.StringTable.GetString2(1454592));
			js.AppendLine(StringTable.StringTable.GetString2(1652640));
			js.AppendLine(StringTable.StringTable.GetString2(1653116));
			js.AppendLine(StringTable.StringTable.GetString2(1653446) + actionString + StringTable.StringTable.GetString2(1109970) + encodedXml + StringTable.StringTable.GetString2(1653610));
			js.AppendLine(StringTable.StringTable.GetString2(1653916) + cid + StringTable.StringTable.GetString2(1654080));
			js.AppendLine(StringTable.StringTable.GetString2(1654514));
			js.AppendLine(StringTable.StringTable.GetString2(1655126));
			js.AppendLine(StringTable.StringTable.GetString2(1233652));
			js.AppendLine(StringTable.StringTable.GetString2(1655406));
			js.AppendLine(StringTable.StringTable.GetString2(1655586));
			return js;
		}

		/// <summary>
		/// Emits fixed markup lines only; no settings or certificate state are read.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(1235036));
			html.AppendLine(StringTable.StringTable.GetString2(1038612));
			html.AppendLine(StringTable.StringTable.GetString2(113762));
			html.AppendLine(StringTable.StringTable.GetString2(275910));
			html.AppendLine(StringTable.StringTable.GetString2(122704));
			return html;
		}

		/// <summary>
		/// Needs a current ASP.NET request: HttpContext.Current is read without a null check and
		/// nothing is caught here. Each line joins a fixed prefix, the application path plus a
		/// suffix, and a fixed file part.
		/// </summary>
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder js = new StringBuilder();
			string basePath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
			js.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1661834));
			js.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1661908));
			js.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1661968));
			js.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(1662042));
			js.AppendLine(StringTable.StringTable.GetString2(188918) + basePath + StringTable.StringTable.GetString2(684412));
			return js;
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		/// <summary>
		/// Returns the same string-table entry that EpClientJS writes into each XML code element.
		/// </summary>
		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		/// <summary>
		/// Creates a COM object by CLSID through late binding and invokes a named method with the
		/// single argument 0. A bad GUID string, a failed creation or a failed call is logged and
		/// gives an empty string.
		/// </summary>
		public override string GetDeviceNum()
		{
			object deviceControl = null;
			try
			{
				deviceControl = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1662120))));
				return deviceControl.GetType().InvokeMember(StringTable.StringTable.GetString2(1662196), BindingFlags.InvokeMethod, null, deviceControl, new object[1] { 0 }).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1662230) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return "";
			}
			finally
			{
				deviceControl = null;
			}
		}

		/// <summary>
		/// The control is hosted in a Form between BeginInit and EndInit so it is initialised
		/// before use. This setup runs outside the try, so its exceptions reach the caller. Returns
		/// 1 when the control returns 1, 0 for any other return, and 2 when the check throws.
		/// </summary>
		public override int CheckUserPin(string userPin)
		{
			AxDocEdit axDocEdit = new AxDocEdit();
			Form form = new Form();
			((ISupportInitialize)axDocEdit).BeginInit();
			form.Controls.Add(axDocEdit);
			((ISupportInitialize)axDocEdit).EndInit();
			try
			{
				if (axDocEdit.CheckUserPin(35, userPin, "") == 1)
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(1662266) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1649488) + ex.StackTrace);
				return 2;
			}
			finally
			{
				axDocEdit = null;
			}
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Returns the 11324 entry without inspecting any certificate; the catch gives 69826 only
		/// if the string lookup itself throws.
		/// </summary>
		public override string CheckCert()
		{
			try
			{
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception)
			{
				return StringTable.StringTable.GetString2(69826);
			}
		}

		/// <summary>
		/// Builds a new dictionary with three fixed pairs on every call, so callers may change it
		/// freely.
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
					StringTable.StringTable.GetString2(1424478)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(1427138)
				}
			};
		}

		/// <summary>
		/// Only the ProgID array is set up here; the certificate fields and the collection stay
		/// null until CAInit and CertInit or the lazy loads fill them.
		/// </summary>
		public CertificateCaProvider()
		{
			progIds = new string[2] { "", "" };
		}
	}
}
