/*
 * Wraps a DS20SignCtlClass signing control and the certificates it exposes behind the CommonCA
 * interface, and emits the page script the client side runs. CertInit must run first: it creates
 * the control, applies two subject filters, and splits the control's certificates by CertType into
 * a signing list and an encryption list. Most certificate getters and SignData read element 0 of
 * the signing list through reflection; GetCertEncrypt and the fallback path of GetEncryptSK read
 * element 0 of the encryption list. Failures are logged and turned into empty strings or status
 * codes instead of being rethrown, except in GetDeviceNum. CAClose drops the control, and the
 * verify and encrypt paths recreate it on demand.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using DS20SignLib;
using NorvoBex;
namespace CertificateAdapters2
{
	using Certificates = DS20SignLib.Certificates;
	/// <summary>
	/// Adapter registered with the host through the CommonCA overrides; the control and both lists
	/// are per-instance state shared by every method below.
	/// </summary>
	internal class DS20CertificateProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Certificates whose CertType property reads "1", filled by CertInit; element 0 is the
		/// identity used for serial, organization, DN, content and signing.
		/// </summary>
		private ArrayList signCertificates;

		/// <summary>
		/// Every other certificate from the control, including those whose CertType is null;
		/// element 0 serves the encryption-related methods.
		/// </summary>
		private ArrayList encryptCertificates;

		private string[] progIds;

		/// <summary>
		/// Created by CertInit, DataVerifyOnServer or GetEncryptSK and cleared by CAClose; methods
		/// that use it without a null check need CertInit to have run.
		/// </summary>
		private DS20SignCtlClass signControl;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 58;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CheckKey()
		{
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int mode)
		{
			// The try only returns 1, so initialization always reports success.
			try
			{
				return 1;
			}
			catch (Exception ex)
			{
				this.ShowLog("CAInit方法异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			this.signControl = null;
		}

		/// <summary>
		/// Returns 1 when at least one certificate was loaded and sorted, 0 when there are none or
		/// any step throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int mode, string option1, string option2)
		{
			try
			{
				// A fresh control per call, with both lists emptied, so repeated CertInit calls
				// rebuild the sets instead of appending to them.
				this.signControl = new DS20SignCtlClass();
				this.signCertificates.Clear();
				this.encryptCertificates.Clear();
				// Filters must be applied before Certificates is read, because the collection read
				// on the next line reflects the control's current filter.
				this.LoadCertificates();
				ICertificates certificates = this.signControl.Certificates;
				int count = certificates.Count;
				this.ShowLog("证书个数:" + count.ToString());
				if (count == 0)
				{
					return 0;
				}
				for (int j = 0; j < count; j++)
				{
					object certificate = certificates[j];
					// CertType is read late-bound so the code does not depend on a typed
					// certificate interface; ToString makes a numeric or string value of 1 compare
					// equal to "1".
					object certType = certificate.GetType().InvokeMember("CertType", BindingFlags.GetProperty, null, certificate, null);
					if (certType != null && certType.ToString().Equals("1"))
					{
						this.signCertificates.Add(certificates[j]);
					}
					else
					{
						this.encryptCertificates.Add(certificates[j]);
					}
				}
				return 1;
			}
			catch (Exception ex)
			{
				this.ShowLog("CertInit方法异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFilter(string issuer, string subject, string serialNumber)
		{
			Filter filter = this.signControl.Filter;
			filter.Clear();
			if (issuer != null)
			{
				filter.Issuer = issuer;
			}
			if (subject != null)
			{
				filter.Subject = subject;
			}
			if (serialNumber != null)
			{
				filter.SerialNumber = serialNumber;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetFilterFromDn(string dn)
		{
			// Reverses the comma-separated parts of a DN, e.g. "A=1,B=2" becomes "B=2, A=1, " and,
			// after the final character is cut, "B=2, A=1,"; a DN without commas yields "X, " then
			// "X,".
			string[] dnParts = dn.ToString().Split(new char[]
			{
				','
			});
			string reversedDn = "";
			for (int i = dnParts.Length - 1; i >= 0; i--)
			{
				reversedDn = reversedDn + dnParts[i] + ", ";
			}
			reversedDn = reversedDn.Substring(0, reversedDn.Length - 1);
			// The reversed DN becomes the issuer criterion, with subject and serial number set to
			// empty strings.
			this.SetFilter(reversedDn, "", "");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadCertificates()
		{
			string dn = "Environment*0*systemOu";
			this.SetFilterFromDn(dn);
			Certificates certificates = this.signControl.Certificates;
			dn = "Environment*1*staffOu";
			this.SetFilterFromDn(dn);
			certificates = this.signControl.Certificates;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			// Each getter below shares one shape: take signing certificate 0, read a property
			// late-bound, and return "" from the catch when the list is empty or the member is
			// missing.
			try
			{
				object certificate = this.signCertificates[0];
				return certificate.GetType().InvokeMember("SerialNumber", BindingFlags.GetProperty, null, certificate, null).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertSN方法异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				object certificate = this.signCertificates[0];
				return certificate.GetType().InvokeMember("Organization", BindingFlags.GetProperty, null, certificate, null).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertUnitName方法异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				object certificate = this.signCertificates[0];
				return certificate.GetType().InvokeMember("NotAfter", BindingFlags.GetProperty, null, certificate, null).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertValidDate方法异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string part)
		{
			try
			{
				object certificate = this.signCertificates[0];
				object subjectName = certificate.GetType().InvokeMember("SubjectName", BindingFlags.GetProperty, null, certificate, null);
				// String.Contains is a substring test, so "", "0", "1", "2" and "," all return the
				// whole subject name.
				if (part == "" || "0,1,2".Contains(part))
				{
					return subjectName.ToString();
				}
				// Otherwise part is a zero-based index into the comma-split subject, returning the
				// text after the first '='; e.g. part "3" on "C=X,O=Y,OU=Z,CN=W" returns "W".
				return subjectName.ToString().Split(new char[]
				{
					','
				})[Convert.ToInt32(part)].Split(new char[]
				{
					'='
				})[1].ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertDN方法异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				object certificate = this.signCertificates[0];
				return certificate.GetType().InvokeMember("GetInfo", BindingFlags.InvokeMethod, null, certificate, null).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertConext方法异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string content, short flag)
		{
			try
			{
				object certificate = this.signCertificates[0];
				// The content string is passed as the only argument to SignMsg on the signing
				// certificate; flag is not used.
				return certificate.GetType().InvokeMember("SignMsg", BindingFlags.InvokeMethod, null, certificate, new object[]
				{
					content
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("SignData方法异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace + "\tcontent:" + content);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string content, string cert, string signData, short option1, string option2, short option3, short option4)
		{
			try
			{
				object signer = this.signControl.VerifyMsg(signData, 0, content);
				if (signer != null && IsSigner(signer, cert))
				{
					return "0";
				}
				return "1";
			}
			catch (Exception ex)
			{
				this.ShowLog("DataVerify方法异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace + "\tcontent:" + content + "\tcert1:" + cert + "\tsigndata:" + signData);
				return "1";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string content, string cert, string signData)
		{
			try
			{
				// Creates the control when CertInit has not run in this process, so verification
				// works without a loaded certificate list.
				if (this.signControl == null)
				{
					this.signControl = new DS20SignCtlClass();
				}
				object signer = this.signControl.VerifyMsg(signData, 0, content);
				if (signer != null && IsSigner(signer, cert))
				{
					return "1";
				}
				return "0";
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "DataVerifyOnServer方法异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return "0";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				object certificate = this.encryptCertificates[0];
				return certificate.GetType().InvokeMember("GetInfo", BindingFlags.InvokeMethod, null, certificate, null).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertEncrypt方法报错" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string certPath)
		{
			if (System.IO.File.Exists(certPath))
			{
				string knownIssuer = "XWCA SM2 OVCA TEST CA";
				string knownIssuerCode = "CA357527675";
				this.ShowLog("签名证书路径存在～");
				// Strips the PEM markers and line breaks, leaving a single line of Base64 text
				// that is both imported and passed to ExCertEncrypt.
				string certBase64 = System.IO.File.ReadAllText(certPath).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
				certBase64 = certBase64.Replace("\r", "");
				certBase64 = certBase64.Replace("\n", "");
				try
				{
					if (this.signControl == null)
					{
						this.signControl = new DS20SignCtlClass();
					}
					System.Security.Cryptography.X509Certificates.X509Certificate2 x509Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2();
					byte[] rawData = Encoding.UTF8.GetBytes(certBase64);
					x509Certificate.Import(rawData);
					string issuer = x509Certificate.Issuer;
					this.ShowLog("IssuerCaDN=" + issuer);
					// SimpleName with forIssuer set to true returns the issuer's simple name,
					// which must equal one of the two fixed names or the method returns "".
					string issuerName = x509Certificate.GetNameInfo(System.Security.Cryptography.X509Certificates.X509NameType.SimpleName, true);
					if (issuerName.Equals(knownIssuer) || issuerName.Equals(knownIssuerCode))
					{
						this.ShowLog("公钥证书 = " + certBase64);
						this.ShowLog("myRsaLib = " + this.signControl.ToString());
						return this.signControl.ExCertEncrypt(certBase64, data).ToString();
					}
					return "";
				}
				catch (Exception ex)
				{
					this.ShowLog("签名证书出错" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
					return "";
				}
			}
			this.ShowLog("签名证书路径不存在～");
			try
			{
				object certificate = this.encryptCertificates[0];
				// The second argument is the length of data after removing the PEM markers, e.g.
				// "-----BEGIN CERTIFICATE-----ABC-----END CERTIFICATE-----" gives 3.
				object[] args = new object[]
				{
					data,
					data.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Length
				};
				return certificate.GetType().InvokeMember("EncryptDataExt", BindingFlags.InvokeMethod, null, certificate, args).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("GetEncryptSK方法报错" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string data)
		{
			try
			{
				object certificate = this.encryptCertificates[0];
				// EnvelopedDecryptMsg gets data plus its length with PEM markers removed, the same
				// length rule as the encryption fallback.
				return this.signControl.EnvelopedDecryptMsg(data, data.Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Length).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("GetDecryptSK方法报错" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// The emitted functions copy the source sign info into two fields, then blank one of
			// them depending on hdn_verify: "1" clears txt_signInfos, "2" clears
			// txt_signInfosReplays.
			StringBuilder script = new StringBuilder();
			script.AppendLine("function ckReadokSignInfo(){");
			script.AppendLine("    window.document.getElementById('txt_signInfos').value = window.document.getElementById('txt_signInfoSources').value;");
			script.AppendLine("    window.document.getElementById('txt_signInfosReplays').value = window.document.getElementById('txt_signInfoSources').value;");
			script.AppendLine("    var hdn_verify = window.document.getElementById('hdn_verify').value;");
			script.AppendLine("    if(hdn_verify==\"1\"){window.document.getElementById('txt_signInfos').value= \"\";}");
			script.AppendLine("    if(hdn_verify==\"2\"){window.document.getElementById('txt_signInfosReplays').value = \"\";}");
			script.AppendLine("    return \"1\";");
			script.AppendLine("}");
			script.AppendLine("function OnMouseDown(){");
			// Base64 data is copied from BG into both fields only when BG.BioIdentify is true.
			script.AppendLine("    if(BG.BioIdentify==true){");
			script.AppendLine("        BG.base64 = BG.get_base64();");
			script.AppendLine("        window.document.getElementById('txt_base64').value = BG.base64;");
			script.AppendLine("        window.document.getElementById('txt_base64Replays').value = BG.base64;");
			script.AppendLine("    }");
			script.AppendLine("}");
			script.AppendLine("function OnMouseUp(){");
			script.AppendLine("    if(BG.BioIdentify==true){");
			script.AppendLine("    }");
			script.AppendLine("}");
			script.AppendLine("function alttxtAppSeal(boole){");
			script.AppendLine("    document.getElementById(\"txtAppSeal\").style.display=boole;");
			script.AppendLine("}");
			script.AppendLine("function alttxtAppSealReplays(sealDirection){");
			script.AppendLine("    var needSeal = false;");
			// A hdn_signatureType of "1" hides txtAppSeal through alttxtAppSeal("none"); any other
			// value shows it by clearing the display style.
			script.AppendLine("    if(window.document.getElementById('hdn_signatureType').value == \"1\"){");
			script.AppendLine("        alttxtAppSeal(\"none\");");
			script.AppendLine("        needSeal = true;");
			script.AppendLine("    }else{");
			script.AppendLine("        alttxtAppSeal(\"\");");
			script.AppendLine("    }");
			script.AppendLine("}");
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Generated page code that initializes the photo utility with a .png format and opens
			// the mark bitmap only when hdn_verify is "1" or "2".
			StringBuilder script = new StringBuilder();
			script.AppendLine("if(hdn_verify == \"1\" || hdn_verify == \"2\"){");
			script.AppendLine("var format=\".png\";");
			script.AppendLine("PhotoUtil_init(format);");
			script.AppendLine("alttxtAppSealReplays(00);");
			script.AppendLine("OpenMArkBitmap(BG.bitmap(1),BG.base64,BG.SignInfo,BG.BioIdentify)");
			script.AppendLine("}");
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
			return "1";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			AxIWEBOALib.AxDocEdit axDocEdit = null;
			Form form = null;
			int result;
			try
			{
				// The ActiveX control is placed in a hidden Form between BeginInit and EndInit so
				// it has a container before it is called.
				axDocEdit = new AxIWEBOALib.AxDocEdit();
				form = new Form();
				axDocEdit.BeginInit();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();
				if (axDocEdit.CheckUserPin(22, pin, "") != 1)
				{
					result = 0;
					return result;
				}
				result = 1;
				return result;
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "校验用户PIN码异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				result = 2;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				if (axDocEdit != null)
				{
					axDocEdit.Dispose();
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			AxHWPOSTILLib.AxHWPostil axHWPostil = null;
			Form form = null;
			string result;
			try
			{
				axHWPostil = new AxHWPOSTILLib.AxHWPostil();
				axHWPostil.BeginInit();
				form = new Form();
				form.Controls.Add(axHWPostil);
				axHWPostil.EndInit();
				string deviceId = axHWPostil.GetValue("EID");
				axHWPostil.Dispose();
				if (deviceId == null)
				{
					deviceId = "";
				}
				result = deviceId;
				return result;
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "获取设备序列号异常" + ex.Message + Environment.NewLine + "StackTrace：" + ex.StackTrace);
				throw ex;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				axHWPostil.Dispose();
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
			return new Dictionary<string, string>
			{
				{
					"signTime",
					"startTime"
				},
				{
					"signerName",
					"CN"
				},
				{
					"signId",
					"SerialNumber"
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DS20CertificateProvider()
		{
			// Both lists are created here so CertInit can call Clear on them the first time it
			// runs.
			this.signCertificates = new ArrayList();
			this.encryptCertificates = new ArrayList();
			this.progIds = new string[]
			{
				"",
				""
			};
		}
	}
}
