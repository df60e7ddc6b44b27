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
	internal class CaCertificateProvider3 : CertificateAdapter2.CaCertificateProvider3
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 327;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			// This expects a completed login. signCertificate stays null until
			// ProcessTBFileRequest stores one, and only GetCertUnitName guards against null.
			return this.signCertificate.SerialNumber.ToLower();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			if (this.signCertificate == null)
			{
				return "";
			}
			string result = "";
			string subject = this.signCertificate.Subject;
			int num = subject.IndexOf(StringTable.StringTable.GetString2(501734));
			if (num == -1)
			{
				return result;
			}
			int num2 = subject.IndexOf(',', num);
			if (num2 == -1)
			{
				// The unit name starts 3 characters after the matched attribute marker and runs to
				// the next comma or to the end of the subject.
				result = subject.Substring(num + 3, subject.Length - num - 3);
			}
			else
			{
				result = subject.Substring(num + 3, num2 - num - 3);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			return this.signCertificate.NotAfter.ToString(StringTable.StringTable.GetString2(70238));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string dnType)
		{
			// The issuer is returned whatever dnType asks for.
			return this.signCertificate.Issuer;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			return Convert.ToBase64String(this.signCertificate.Export(X509ContentType.Cert));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			return Convert.ToBase64String(this.encryptCertificate.Export(X509ContentType.Cert));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string signValue, string plainText, string certificate)
		{
			string result;
			try
			{
				// This always returns the same string that DataVerify returns on a nonzero verify
				// code.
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
			string text = StringTable.StringTable.GetString2(1680344);
			string data = "";
			string data2 = "";
			AxphEncAndDecAtvLib.AxphEncAndDecAtv axphEncAndDecAtv = null;
			Form form = null;
			this.ShowLog(StringTable.StringTable.GetString2(1680420));
			string result;
			try
			{
				// The ActiveX control must be created inside a container between BeginInit and
				// EndInit before its SOF_ methods can be called. The host form is never shown.
				axphEncAndDecAtv = new AxphEncAndDecAtvLib.AxphEncAndDecAtv();
				Form form2 = new Form();
				axphEncAndDecAtv.BeginInit();
				form2.Controls.Add(axphEncAndDecAtv);
				axphEncAndDecAtv.EndInit();
				// A nonzero return code means failure. outData and outEmergencyData are only read
				// on success, and every failure returns "".
				int num = axphEncAndDecAtv.SOF_EncryptData(this.cryptoAppId, this.cryptoAppKey, text, "", "", plainText, this.cryptoServerAddress, this.cryptoServerPort);
				if (num != 0)
				{
					this.ShowLog(StringTable.StringTable.GetString2(3188286) + num.ToString());
					result = "";
				}
				else
				{
					data = axphEncAndDecAtv.outData;
					data2 = axphEncAndDecAtv.outEmergencyData;
					// The two ciphertexts are joined so that GetDecryptSK can split them again.
					// The separator here and the split character there must stay the same.
					result = data + StringTable.StringTable.GetString2(1210556) + data2;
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
			// The input must hold the primary ciphertext and the token joined by '★', the form
			// GetEncryptSK builds when its separator is that character. With no '★' the [1] index
			// throws here, before the try block, so the exception reaches the caller instead of
			// returning "".
			string encryptedData = encryptedKey.Split(new char[]
			{
				'★'
			})[0];
			string text = encryptedKey.Split(new char[]
			{
				'★'
			})[1];
			string text2 = "";
			string result;
			try
			{
				AxphEncAndDecAtvLib.AxphEncAndDecAtv axphEncAndDecAtv = new AxphEncAndDecAtvLib.AxphEncAndDecAtv();
				Form form = new Form();
				axphEncAndDecAtv.BeginInit();
				form.Controls.Add(axphEncAndDecAtv);
				axphEncAndDecAtv.EndInit();
				int num = axphEncAndDecAtv.SOF_DecryptData(this.cryptoAppId, this.cryptoAppKey, encryptedData, this.cryptoServerAddress, this.cryptoServerPort);
				if (num != 0)
				{
					this.ShowLog(StringTable.StringTable.GetString2(3188312) + num.ToString());
					result = "";
				}
				else
				{
					text2 = axphEncAndDecAtv.outData;
					string text3 = "";
					string text4 = "";
					// A failed token check is not fatal: the emergency decrypt below then runs
					// with empty business and Cid values.
					num = axphEncAndDecAtv.SOF_VerifyToken(text);
					if (num == 0)
					{
						text3 = axphEncAndDecAtv.outBussId;
						text4 = axphEncAndDecAtv.outUnisCid;
					}
					// The emergency path only cross-checks the result. If it fails (nonzero code)
					// the primary plaintext is still returned, and only a successful but different
					// emergency result rejects the key.
					num = axphEncAndDecAtv.SOF_DecryptDataEmergency(encryptedData, text, text3, text4);
					if (num == 0)
					{
						string outData = axphEncAndDecAtv.outData;
						if (!text2.Equals(outData))
						{
							this.ShowLog(StringTable.StringTable.GetString2(3188338));
							return "";
						}
					}
					result = text2;
				}
			}
			catch (Exception ex)
			{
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
			StringBuilder stringBuilder = new StringBuilder();
			// The id, key and address are read again from configuration on every call. The port is
			// not, so it keeps the value read in the constructor.
			this.cryptoAppId = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680846)];
			this.cryptoAppKey = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680878)];
			this.cryptoServerAddress = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680912)];
			_ = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3188416)];
			string text = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(12620)];
			if (string.IsNullOrEmpty(text))
			{
				// This is the default when the configuration value is null or empty. An ExtInfo
				// entry under the matching key overrides it below.
				text = StringTable.StringTable.GetString2(3188442);
			}
			string text2 = "";
			if (this.ExtInfo != null)
			{
				foreach (string text3 in this.ExtInfo.Keys)
				{
					if (text3 == StringTable.StringTable.GetString2(1272934))
					{
						text2 = this.ExtInfo[text3].ToString();
					}
					else if (text3 == StringTable.StringTable.GetString2(1272966))
					{
						this.ExtInfo[text3].ToString();
					}
					else if (text3 == StringTable.StringTable.GetString2(1272982))
					{
						text = this.ExtInfo[text3].ToString();
					}
				}
			}
			// With a custom layout the builder is returned empty, although the crypto fields above
			// have still been refreshed.
			if (!this.UseCustomLayOut)
			{
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(12668));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(1272994) + text2 + StringTable.StringTable.GetString2(1273274) + text + StringTable.StringTable.GetString2(3219960) + this.cryptoAppId + StringTable.StringTable.GetString2(1930722) + this.cryptoAppKey + StringTable.StringTable.GetString2(3200246) + this.cryptoServerAddress + StringTable.StringTable.GetString2(3200272) + this.cryptoServerPort.ToString() + StringTable.StringTable.GetString2(3200282));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(1307478));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(1311512));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(1340378));
			}
			return stringBuilder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(3219714));
			return stringBuilder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string signValue, string plainText, string certificate, short digestType, string extraData, short signFormat, short encodeType)
		{
			string result;
			try
			{
				int ichpAlg = 1;
				AxphEncAndDecAtvLib.AxphEncAndDecAtv axphEncAndDecAtv = null;
				Form form = null;
				this.ShowLog(StringTable.StringTable.GetString2(1680420));
				try
				{
					axphEncAndDecAtv = new AxphEncAndDecAtvLib.AxphEncAndDecAtv();
					Form form2 = new Form();
					axphEncAndDecAtv.BeginInit();
					form2.Controls.Add(axphEncAndDecAtv);
					axphEncAndDecAtv.EndInit();
					// The algorithm flag is always 1, so the digestType, signFormat and encodeType
					// arguments have no effect.
					int num = axphEncAndDecAtv.SOF_VerifySign(plainText, certificate, signValue, ichpAlg);
					if (num != 0)
					{
						this.ShowLog(StringTable.StringTable.GetString2(3188286) + num.ToString());
						// A nonzero code and an exception both map to the same result string. Only
						// code 0 gives the other value.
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
				using (QrCodeLogin.QrLoginForm loginForm = new QrCodeLogin.QrLoginForm())
				{
					loginForm.FormBorderStyle = FormBorderStyle.None;
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					dictionary.Add(StringTable.StringTable.GetString2(1876736), StringTable.StringTable.GetString2(3231732));
					// The ext dictionary must be attached and AppName set before SetCaContext,
					// because the form receives the context at that point.
					rac.body.qrinfo.ext = dictionary;
					loginForm.StartPosition = FormStartPosition.CenterParent;
					rac.AppName = StringTable.StringTable.GetString2(3219938);
					loginForm.SetCaContext(rac);
					DialogResult dialogResult = loginForm.ShowDialog();
					if (dialogResult == DialogResult.OK)
					{
						// A dialog that returns OK without a certificate object still yields Good,
						// and the earlier certificate fields stay unchanged.
						if (rac.body != null && rac.body.qrinfo != null && rac.body.qrinfo.certobject != null)
						{
							// The certificate fields hold encoded text, so the UTF-8 bytes of that
							// text are passed to the certificate constructor.
							this.signCertificate = new X509Certificate2(Encoding.UTF8.GetBytes(rac.body.qrinfo.certobject.signcert));
							this.encryptCertificate = new X509Certificate2(Encoding.UTF8.GetBytes(rac.body.qrinfo.certobject.decryptcert));
							this.deviceNumber = rac.body.qrinfo.certobject.devicenum;
							this.appId = rac.AppId;
							this.appSecret = rac.AppSecret;
							// This overwrites the template set in the constructor with the
							// formatted URL. A later call formats the already formatted string,
							// not the template.
							this.serviceUrl = string.Format(this.serviceUrl, rac.mp_serverurl);
						}
						result = ResultMessage.Good;
					}
					else
					{
						result = ResultMessage.Error(ConfigStrings.StringResources.LookupString29, StringTable.StringTable.GetString2(2101974));
					}
				}
			}
			catch (Exception ex)
			{
				result = ResultMessage.Error("", ex.Message);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsNeedCheckCertEncrypt()
		{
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
			this.serviceUrl = StringTable.StringTable.GetString2(1876770);
			this.cryptoAppId = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680846)];
			this.cryptoAppKey = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680878)];
			this.cryptoServerAddress = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1680912)];
			// A missing setting gives a port of 0 through Convert.ToInt32(null). A non-numeric
			// value throws here, while the provider is being built.
			this.cryptoServerPort = Convert.ToInt32(ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(3188416)]);
		}

		private string[] reservedValues;

		private X509Certificate2 signCertificate;

		private X509Certificate2 encryptCertificate;

		private string deviceNumber;

		private string appId;

		private string appSecret;

		private string serviceUrl;

		private string cryptoAppId;

		private string cryptoAppKey;

		private string cryptoServerAddress;

		private int cryptoServerPort;
	}
}
