using System;
using System.Collections.Generic;
using System.Text;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using NorvoBex;
using System.Windows.Forms;
using System.Security;
using System.Configuration;
using NorvoBex.TBFile;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace CaProviders
{
	/// <summary>
	/// Provider whose signing and encryption certificates come from a QR-code login dialog.
	/// Encryption, decryption and signature checks go through a control that is placed on a Windows
	/// Forms form. The control's connection settings come from app settings read in the constructor
	/// and read again in EpClientJS.
	/// </summary>
	internal class CaCertificateProvider3 : CertificateAdapter2.CaCertificateProvider3
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Fixed type code, returned unchanged.
			return 327;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			// Needs signCertificate, which only ProcessTBFileRequest loads. Before that the field
			// is null and this throws. SerialNumber is hex text, and the lowercasing gives callers
			// one letter case.
			return this.signCertificate.SerialNumber.ToLower();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			// Unlike the other certificate getters, this one returns an empty string when no
			// certificate has been loaded yet.
			if (this.signCertificate == null)
			{
				return "";
			}
			string result = "";
			string subject = this.signCertificate.Subject;
			// The +3 offsets below assume the subject-attribute prefix found here is three
			// characters long. The value starts right after that prefix.
			int startIndex = subject.IndexOf(StringTable.StringTable.GetString2(501734));
			if (startIndex == -1)
			{
				return result;
			}
			// The value ends at the next comma after the prefix, or at the end of the subject when
			// it is the last attribute.
			int commaIndex = subject.IndexOf(',', startIndex);
			if (commaIndex == -1)
			{
				// With a subject of length 30 and the prefix at 20, this is Substring(23, 7), the
				// rest of the subject.
				result = subject.Substring(startIndex + 3, subject.Length - startIndex - 3);
			}
			else
			{
				// With the prefix at 10 and the comma at 20, this is Substring(13, 7), characters
				// 13 through 19.
				result = subject.Substring(startIndex + 3, commaIndex - startIndex - 3);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			// NotAfter is local time, formatted with a pattern taken from the string table.
			return this.signCertificate.NotAfter.ToString(StringTable.StringTable.GetString2(70238));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string dnType)
		{
			// dnType is not consulted, and the result is always the issuer name of the signing
			// certificate.
			return this.signCertificate.Issuer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			// X509ContentType.Cert exports the DER bytes, which are then Base64-encoded.
			return Convert.ToBase64String(this.signCertificate.Export(X509ContentType.Cert));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			// Same export, for the encryption certificate loaded by ProcessTBFileRequest.
			return Convert.ToBase64String(this.encryptCertificate.Export(X509ContentType.Cert));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string signValue, string plainText, string certificate)
		{
			string result;
			try
			{
				// Returns a fixed string-table result without calling the control or any server.
				result = StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1680244) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1679306) + ex.StackTrace);
				result = StringTable.StringTable.GetString2(11324);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string plainText, string certificate)
		{
			string extInfoStr = StringTable.StringTable.GetString2(1680344);
			string cipherData = "";
			string emergencyCipherData = "";
			AxphEncAndDecAtvLib.AxphEncAndDecAtv axphEncAndDecAtv = null;
			Form form = null;
			this.ShowLog(StringTable.StringTable.GetString2(1680420));
			string result;
			try
			{
				// The control gets a host form as its parent and is created between BeginInit and
				// EndInit (the ISupportInitialize pattern) before its methods are called.
				axphEncAndDecAtv = new AxphEncAndDecAtvLib.AxphEncAndDecAtv();
				Form hostForm = new Form();
				axphEncAndDecAtv.BeginInit();
				hostForm.Controls.Add(axphEncAndDecAtv);
				axphEncAndDecAtv.EndInit();
				// The result code is checked first. Any non-zero code is logged and gives an empty
				// result, and outData is read only after a zero code.
				int resultCode = axphEncAndDecAtv.SOF_EncryptData(this.cryptoAppId, this.cryptoAppKey, extInfoStr, "", "", plainText, this.cryptoServerAddress, this.cryptoServerPort);
				if (resultCode != 0)
				{
					this.ShowLog(StringTable.StringTable.GetString2(3188286) + resultCode.ToString());
					result = "";
				}
				else
				{
					cipherData = axphEncAndDecAtv.outData;
					emergencyCipherData = axphEncAndDecAtv.outEmergencyData;
					// The normal and emergency ciphertexts are joined with a string-table
					// separator. GetDecryptSK expects its input as two parts split on '★':
					// ciphertext first, token second.
					result = cipherData + StringTable.StringTable.GetString2(1210556) + emergencyCipherData;
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1680610) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1679306) + ex.StackTrace);
				result = "";
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				// The control is disposed whether encryption returned normally or threw.
				if (axphEncAndDecAtv != null)
				{
					axphEncAndDecAtv.Dispose();
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
			// These splits run before the try. An input without '★' makes the [1] index throw
			// IndexOutOfRangeException to the caller instead of returning "".
			string encryptedData = encryptedKey.Split(new char[]
			{
				'★'
			})[0];
			string token = encryptedKey.Split(new char[]
			{
				'★'
			})[1];
			string decryptedData = "";
			string result;
			try
			{
				AxphEncAndDecAtvLib.AxphEncAndDecAtv axphEncAndDecAtv = new AxphEncAndDecAtvLib.AxphEncAndDecAtv();
				Form form = new Form();
				axphEncAndDecAtv.BeginInit();
				form.Controls.Add(axphEncAndDecAtv);
				axphEncAndDecAtv.EndInit();
				// First decryption, using the configured app id, key, server address and port.
				int resultCode = axphEncAndDecAtv.SOF_DecryptData(this.cryptoAppId, this.cryptoAppKey, encryptedData, this.cryptoServerAddress, this.cryptoServerPort);
				if (resultCode != 0)
				{
					this.ShowLog(StringTable.StringTable.GetString2(3188312) + resultCode.ToString());
					result = "";
				}
				else
				{
					decryptedData = axphEncAndDecAtv.outData;
					string bussId = "";
					string unisCid = "";
					// When the token verifies, its business id and cid feed the emergency
					// decryption. Otherwise that call gets empty strings.
					resultCode = axphEncAndDecAtv.SOF_VerifyToken(token);
					if (resultCode == 0)
					{
						bussId = axphEncAndDecAtv.outBussId;
						unisCid = axphEncAndDecAtv.outUnisCid;
					}
					// The emergency decryption acts as a cross-check. If it succeeds with
					// different output, the method returns "". If it fails with a non-zero code,
					// the first decryption's result is kept.
					resultCode = axphEncAndDecAtv.SOF_DecryptDataEmergency(encryptedData, token, bussId, unisCid);
					if (resultCode == 0)
					{
						string outData = axphEncAndDecAtv.outData;
						if (!decryptedData.Equals(outData))
						{
							this.ShowLog(StringTable.StringTable.GetString2(3188338));
							return "";
						}
					}
					result = decryptedData;
				}
			}
			catch (Exception ex)
			{
				// Any exception from the control is logged and gives an empty result.
				this.ShowLog(StringTable.StringTable.GetString2(1680816) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1679306) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// Reloads the same app-setting keys as the constructor. The port setting on the next
			// lines is read and thrown away, so cryptoServerPort keeps the constructor's value.
			this.cryptoAppId = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680846)];
			this.cryptoAppKey = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680878)];
			this.cryptoServerAddress = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680912)];
			_ = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3188416)];
			// eappId precedence: an ExtInfo entry wins over the app setting, which wins over the
			// string-table default.
			string eappId = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(12620)];
			if (string.IsNullOrEmpty(eappId))
			{
				eappId = StringTable.StringTable.GetString2(3188442);
			}
			string orgId = "";
			if (this.ExtInfo != null)
			{
				// ExtInfo keys set orgId or eappId. The second recognised key's value is converted
				// to a string and discarded.
				foreach (string extKey in this.ExtInfo.Keys)
				{
					if (extKey == StringTable.StringTable.GetString2(1272934))
					{
						orgId = this.ExtInfo[extKey].ToString();
					}
					else if (extKey == StringTable.StringTable.GetString2(1272966))
					{
						this.ExtInfo[extKey].ToString();
					}
					else if (extKey == StringTable.StringTable.GetString2(1272982))
					{
						eappId = this.ExtInfo[extKey].ToString();
					}
				}
			}
			// The script is built only when UseCustomLayOut is false. Otherwise the caller gets an
			// empty builder.
			if (!this.UseCustomLayOut)
			{
				script.AppendLine(StringTable.StringTable.GetString2(12668));
				// Embeds orgId, eappId, app id, app key, server address and port between fixed
				// string-table fragments of the client script.
				script.AppendLine(StringTable.StringTable.GetString2(1272994) + orgId + StringTable.StringTable.GetString2(1273274) + eappId + StringTable.StringTable.GetString2(3219960) + this.cryptoAppId + StringTable.StringTable.GetString2(1930722) + this.cryptoAppKey + StringTable.StringTable.GetString2(3200246) + this.cryptoServerAddress + StringTable.StringTable.GetString2(3200272) + this.cryptoServerPort.ToString() + StringTable.StringTable.GetString2(3200282));
				script.AppendLine(StringTable.StringTable.GetString2(1307478));
				script.AppendLine(StringTable.StringTable.GetString2(1311512));
				script.AppendLine(StringTable.StringTable.GetString2(1340378));
			}
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(3219714));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string signValue, string plainText, string certificate, short digestType, string extraData, short signFormat, short encodeType)
		{
			string result;
			try
			{
				// Passed to SOF_VerifySign as its algorithm argument. digestType, extraData,
				// signFormat and encodeType are not used.
				int ichpAlg = 1;
				AxphEncAndDecAtvLib.AxphEncAndDecAtv axphEncAndDecAtv = null;
				Form form = null;
				this.ShowLog(StringTable.StringTable.GetString2(1680420));
				try
				{
					axphEncAndDecAtv = new AxphEncAndDecAtvLib.AxphEncAndDecAtv();
					Form hostForm = new Form();
					axphEncAndDecAtv.BeginInit();
					hostForm.Controls.Add(axphEncAndDecAtv);
					axphEncAndDecAtv.EndInit();
					// A result code of 0 selects one string-table result. Non-zero codes and
					// exceptions select the other.
					int resultCode = axphEncAndDecAtv.SOF_VerifySign(plainText, certificate, signValue, ichpAlg);
					if (resultCode != 0)
					{
						this.ShowLog(StringTable.StringTable.GetString2(3188286) + resultCode.ToString());
						result = StringTable.StringTable.GetString2(69826);
					}
					else
					{
						result = StringTable.StringTable.GetString2(11324);
					}
				}
				catch (Exception ex)
				{
					this.ShowLog(StringTable.StringTable.GetString2(1680610) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1679306) + ex.StackTrace);
					result = StringTable.StringTable.GetString2(69826);
				}
				finally
				{
					if (form != null)
					{
						form.Close();
					}
					axphEncAndDecAtv.Dispose();
				}
			}
			catch (Exception ex2)
			{
				// The outer catch receives anything thrown outside the inner catch, including from
				// the inner finally block. It logs the signature, plain text and certificate along
				// with the error.
				this.ShowLog(StringTable.StringTable.GetString2(1680244) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1679306) + ex2.StackTrace + StringTable.StringTable.GetString2(94760) + signValue + StringTable.StringTable.GetString2(94774) + plainText + StringTable.StringTable.GetString2(94796) + certificate);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override ResultMessage ProcessTBFileRequest(TBFileCAContext rac)
		{
			ResultMessage result;
			try
			{
				// The dialog is shown modally, and the using block disposes it on every path.
				using (QrCodeLogin.QrLoginForm loginForm = new QrCodeLogin.QrLoginForm())
				{
					loginForm.FormBorderStyle = FormBorderStyle.None;
					Dictionary<string, string> qrExt = new Dictionary<string, string>();
					// rac.body and qrinfo must be non-null here. Otherwise the
					// NullReferenceException is caught below and returned as an error message.
					qrExt.Add(StringTable.StringTable.GetString2(1876736), StringTable.StringTable.GetString2(3231732));
					rac.body.qrinfo.ext = qrExt;
					loginForm.StartPosition = FormStartPosition.CenterParent;
					// AppName is overwritten before SetCaContext, so the dialog receives the new
					// value.
					rac.AppName = StringTable.StringTable.GetString2(3219938);
					loginForm.SetCaContext(rac);
					DialogResult dialogResult = loginForm.ShowDialog();
					if (dialogResult == DialogResult.OK)
					{
						// An OK result without certobject still returns Good and leaves the
						// certificates and other fields unchanged.
						if (rac.body != null && rac.body.qrinfo != null && rac.body.qrinfo.certobject != null)
						{
							// The certificate text is converted to UTF-8 bytes and passed to the
							// X509Certificate2 byte-array constructor.
							this.signCertificate = new X509Certificate2(Encoding.UTF8.GetBytes(rac.body.qrinfo.certobject.signcert));
							this.encryptCertificate = new X509Certificate2(Encoding.UTF8.GetBytes(rac.body.qrinfo.certobject.decryptcert));
							this.deviceNumber = rac.body.qrinfo.certobject.devicenum;
							this.appId = rac.AppId;
							this.appSecret = rac.AppSecret;
							// serviceUrl is overwritten with the formatted result, so a later
							// successful call formats the already filled URL rather than the
							// constructor's template.
							this.serviceUrl = string.Format(this.serviceUrl, rac.mp_serverurl);
						}
						result = ResultMessage.Good;
					}
					else
					{
						// Cancel, or any other non-OK dialog result, becomes an error message.
						result = ResultMessage.Error(ConfigStrings.StringResources.LookupString29, StringTable.StringTable.GetString2(2101974));
					}
				}
			}
			catch (Exception ex)
			{
				// Failures in the dialog or in certificate parsing come back as an error carrying
				// only the exception message.
				result = ResultMessage.Error("", ex.Message);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsNeedCheckCertEncrypt()
		{
			// This provider reports that no encryption-certificate check is needed.
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CaCertificateProvider3()
		{
			this.reservedValues = new string[]
			{
				"",
				""
			};
			this.deviceNumber = "";
			this.appId = "";
			this.appSecret = "";
			// Template whose placeholder is filled with rac.mp_serverurl in ProcessTBFileRequest.
			this.serviceUrl = StringTable.StringTable.GetString2(1876770);
			this.cryptoAppId = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680846)];
			this.cryptoAppKey = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680878)];
			this.cryptoServerAddress = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680912)];
			// A missing setting gives 0, because Convert.ToInt32 returns 0 for a null string. A
			// non-numeric value makes the constructor throw FormatException.
			this.cryptoServerPort = Convert.ToInt32(ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3188416)]);
		}

		private string[] reservedValues;

		/// <summary>
		/// Loaded only by ProcessTBFileRequest, and read by the serial, unit-name, expiry, issuer
		/// and export getters.
		/// </summary>
		private X509Certificate2 signCertificate;

		private X509Certificate2 encryptCertificate;

		private string deviceNumber;

		private string appId;

		private string appSecret;

		private string serviceUrl;

		/// <summary>
		/// The four crypto fields feed SOF_EncryptData and SOF_DecryptData and are written into
		/// EpClientJS's script.
		/// </summary>
		private string cryptoAppId;

		private string cryptoAppKey;

		private string cryptoServerAddress;

		private int cryptoServerPort;
	}
}
