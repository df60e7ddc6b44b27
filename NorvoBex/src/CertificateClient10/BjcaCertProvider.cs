/*
 * Wraps a COM certificate control, created from its CLSID, behind the CommonCA contract. It reads
 * the user's certificate, pulls fields from it, signs and verifies data, and wraps session keys;
 * it also emits the HTML and script that embed the same control in a page. Every call to the
 * control goes through late binding with InvokeMember, so member names are checked only at run
 * time. CAInit must run first to create certControl; most methods then call ReadCertId, which
 * fetches the certificate once and caches its base64 body in certData. Each method catches its own
 * failures, logs them and returns an empty string, "F", 0 or 2 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AxIWEBOALib;
using BJCA_SVS_CLIENTCOMLib;
using CaContracts;
using NorvoBex;

namespace CertificateClient10
{
    internal class BjcaCertProvider : NorvoBex.CommonCA
    {
		/// <summary>
		/// Empty means the certificate has not been loaded yet; each method that needs it tests
		/// IsNullOrEmpty and loads it through ReadCertId.
		/// </summary>
		private string certData;

		/// <summary>
		/// Null until CAInit or GetDeviceNum creates it, and null again after CAClose; any call
		/// made while it is null throws inside the method's try and yields that method's failure
		/// value.
		/// </summary>
		private object certControl;

		/// <summary>
		/// Set once in the constructor to a single identifier and handed out unchanged by
		/// GetProgID.
		/// </summary>
		private string[] progIds;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 198;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}
		/// <summary>
		/// Creates the control from its CLSID and clears certData so the next certificate read
		/// starts fresh; returns 1 on success, or logs and returns 0 if creation throws.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int d)
		{
			int result;
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("FF7D4BBD-915E-11D5-B38D-00C04F5B9B2C"));
				this.certControl = Activator.CreateInstance(typeFromCLSID);
				this.certData = "";
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog("BCCA_Init : " + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Drops the control reference without touching certData, so a cached certificate stays
		/// until the next CAInit resets it.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			this.certControl = null;
		}
		/// <summary>
		/// Does no work and reports success with 1 whatever arguments it is given.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int d, string e, string i)
		{
			int result;
			try
			{
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog("BCCertInit : " + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = 0;
			}
			return result;
		}
		/// <summary>
		/// Returns the cached certificate body. On the first call it instead asks the control's
		/// BCGetMyUserCertX for PEM text and keeps only what lies between the BEGIN and END
		/// markers.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ReadCertId()
		{
			this.ShowLog("BCCertLoad : start");
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certData))
				{
					string certText = this.certControl.GetType().InvokeMember("BCGetMyUserCertX", BindingFlags.InvokeMethod, null, this.certControl, new object[0]).ToString();
					this.ShowLog("BCCertLoad : Cert :" + certText);
					// If the END marker is absent, IndexOf returns -1 and Substring throws, so the
					// catch returns an empty string and certData stays empty for the next attempt.
					int endIndex = certText.IndexOf("-----END CERTIFICATE-----");
					string pemCert = certText.Substring(0, endIndex);
					// Example: for "-----BEGIN CERTIFICATE-----MIIB-----END CERTIFICATE-----" the
					// END marker is at 31, so pemCert holds the first 31 characters; skipping the
					// 27-character BEGIN marker leaves a length of 31 - 0 - 27 = 4, giving "MIIB".
					this.certData = pemCert.Substring(pemCert.IndexOf("-----BEGIN CERTIFICATE-----") + "-----BEGIN CERTIFICATE-----".Length, pemCert.Length - pemCert.IndexOf("-----BEGIN CERTIFICATE-----") - "-----BEGIN CERTIFICATE-----".Length);
				}
				result = this.certData;
			}
			catch (Exception ex)
			{
				this.ShowLog("BCCertLoad : exception" + ex.Message);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Loads the certificate if needed and converts it with BCGetBase64CertInfoByOID. It then
		/// passes that result with selector 2 to BCGetCertContextX. An empty conversion is logged
		/// and gives an empty string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				// ReadCertId already stores the value itself; when it fails it returns an empty
				// string, which is then passed to the control unchanged.
				if (string.IsNullOrEmpty(this.certData))
				{
					this.certData = this.ReadCertId();
				}
				object certInfo = this.certControl.GetType().InvokeMember("BCGetBase64CertInfoByOID", BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					this.certData
				});
				// ToString on a null result throws and is caught, so both a null and an empty
				// conversion end as an empty string.
				if (certInfo.ToString() == "")
				{
					this.ShowLog("BCGetBase64CertInfoByOID : Cert is null");
					result = "";
				}
				else
				{
					result = this.certControl.GetType().InvokeMember("BCGetCertContextX", BindingFlags.InvokeMethod, null, this.certControl, new object[]
					{
						certInfo,
						2
					}).ToString();
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertSN exception:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Follows the same two-step path as GetCertSN but asks BCGetCertContextX for selector 17.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certData))
				{
					this.certData = this.ReadCertId();
				}
				object certInfo = this.certControl.GetType().InvokeMember("BCGetBase64CertInfoByOID", BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					this.certData
				});
				if (certInfo.ToString() == "")
				{
					this.ShowLog("BCGetBase64CertInfoByOID : Cert is null");
					result = "";
				}
				else
				{
					result = this.certControl.GetType().InvokeMember("BCGetCertContextX", BindingFlags.InvokeMethod, null, this.certControl, new object[]
					{
						certInfo,
						17
					}).ToString();
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertUnitName exception:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Follows the same path with selector 12, then reshapes the first eight characters of the
		/// answer from YYYYMMDD into YYYY-MM-DD.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certData))
				{
					this.certData = this.ReadCertId();
				}
				object certInfo = this.certControl.GetType().InvokeMember("BCGetBase64CertInfoByOID", BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					this.certData
				});
				if (certInfo.ToString() == "")
				{
					this.ShowLog("BCGetBase64CertInfoByOID : Cert is null");
					result = "";
				}
				else
				{
					object validDate = this.certControl.GetType().InvokeMember("BCGetCertContextX", BindingFlags.InvokeMethod, null, this.certControl, new object[]
					{
						certInfo,
						12
					});
					// Needs at least eight characters; a shorter answer makes Substring throw, and
					// the catch turns that into an empty string.
					string year = validDate.ToString().Substring(0, 4);
					string month = validDate.ToString().Substring(4, 2);
					string day = validDate.ToString().Substring(6, 2);
					result = year + "-" + month + "-" + day;
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertValidDate exception:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Returns the fixed text "0" whatever is passed; the log label in the catch reads
		/// GetCertCN.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertDN(string d)
		{
			string result;
			try
			{
				result = "0";
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertCN exception:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Returns the BCGetBase64CertInfoByOID conversion of the cached certificate, the same
		/// intermediate value that GetCertSN and its siblings feed to BCGetCertContextX.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certData))
				{
					this.certData = this.ReadCertId();
				}
				result = this.certControl.GetType().InvokeMember("BCGetBase64CertInfoByOID", BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					this.certData
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("GetCertContext exception:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Signs the text d with the cached certificate through BCSignDataWithBase64EncodeCert and
		/// returns the control's answer as text. If signing fails, the log entry also carries the
		/// original text.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignData(string d, short e)
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certData))
				{
					this.certData = this.ReadCertId();
				}
				result = this.certControl.GetType().InvokeMember("BCSignDataWithBase64EncodeCert", BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					this.certData,
					d
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("SignData exception:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace + Environment.NewLine + "签名原文：" + d);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Verifies locally through BCVerifySignedPkcs7, passing e, d and i in that order; the
		/// failure log labels these as signed data, original text and certificate. The control's
		/// answer goes through Convert.ToBoolean and maps to "T" or "F", and any exception,
		/// including a missing control, also yields "F".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
		{
			string result;
			try
			{
				if (Convert.ToBoolean(this.certControl.GetType().InvokeMember("BCVerifySignedPkcs7", BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					e,
					d,
					i
				})))
				{
					result = "T";
				}
				else
				{
					result = "F";
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(string.Concat(new string[]
				{
					"BCDataVerify exception:",
					ex.Message,
					Environment.NewLine,
					Environment.NewLine,
					ex.StackTrace,
					Environment.NewLine,
					"签名原文：",
					d,
					Environment.NewLine,
					"signed_data:",
					e,
					Environment.NewLine,
					"certificate:",
					i
				}));
				result = "F";
			}
			return result;
		}
		/// <summary>
		/// Behaviour depends on the HasCallJWCA app setting. Only the exact value "1" runs
		/// BJCASVSEngineClass.VerifySignedData, where 0 gives "T" and any other code gives "F". A
		/// missing or different setting returns "T" with no verification call. Exceptions are
		/// logged through base.WriteLog at Error level rather than ShowLog, and give "F".
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string d, string e, string i)
		{
			string result;
			try
			{
				if (ConfigurationManager.AppSettings["HasCallJWCA"] != null && "1".Equals(ConfigurationManager.AppSettings["HasCallJWCA"]))
				{
					// Arguments go in the order e, d, i, the same order DataVerify gives
					// BCVerifySignedPkcs7.
					int verifyResult = new BJCASVSEngineClass().VerifySignedData(e, d, i);
					if (verifyResult == 0)
					{
						result = "T";
						return result;
					}
					result = "F";
					return result;
				}
				else
				{
					result = "T";
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "BCDataVerifyOnServer exception:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = "F";
			}
			return result;
		}
		/// <summary>
		/// Passes the cached certificate body alone to BCGetCertContext, with no selector, unlike
		/// the two-argument BCGetCertContextX calls above.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certData))
				{
					this.certData = this.ReadCertId();
				}
				result = this.certControl.GetType().InvokeMember("BCGetCertContext", BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					this.certData
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("BCGetCertEncrypt exception:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Wraps the key d with BCEncryptSecretKeyWithSM2SignCert. When e names an existing file,
		/// that file's text becomes the key input. Otherwise the key input is BCGetCertContext of
		/// the user's certificate. Each branch logs which path it took and returns an empty string
		/// on failure.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string d, string e)
		{
			string result;
			if (File.Exists(e))
			{
				this.ShowLog("BCGetEncryptSK:密钥文件存在");
				// Strips the PEM public-key markers and every CR and LF. For a file holding the
				// BEGIN line, one body line and the END line, only that body line is passed on.
				e = File.ReadAllText(e).Replace("-----BEGIN PUBLIC KEY-----", "").Replace("-----END PUBLIC KEY-----", "");
				e = e.Replace("\n", "");
				e = e.Replace("\r", "");
				try
				{
					result = this.certControl.GetType().InvokeMember("BCEncryptSecretKeyWithSM2SignCert", BindingFlags.InvokeMethod, null, this.certControl, new object[]
					{
						e,
						d
					}).ToString();
					return result;
				}
				catch (Exception ex)
				{
					this.ShowLog("BCGetEncryptSK 密钥加密发生异常:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
					result = "";
					return result;
				}
			}
			this.ShowLog("BCGetEncryptSK:密钥文件不存在");
			try
			{
				// Calls ReadCertId directly instead of checking certData first; ReadCertId returns
				// the cache when it is set, so the input is the same.
				object certContext = this.certControl.GetType().InvokeMember("BCGetCertContext", BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					this.ReadCertId()
				});
				result = this.certControl.GetType().InvokeMember("BCEncryptSecretKeyWithSM2SignCert", BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					certContext,
					d
				}).ToString();
			}
			catch (Exception ex2)
			{
				this.ShowLog("BCGetEncryptSK 密钥加密发生异常:" + ex2.Message + Environment.NewLine + Environment.NewLine + ex2.StackTrace);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Passes the cached certificate and the wrapped key d to BCDecryptSecretKeyWithEncryptCert
		/// and returns its answer as text, or an empty string on failure.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string d)
		{
			string result;
			try
			{
				if (string.IsNullOrEmpty(this.certData))
				{
					this.certData = this.ReadCertId();
				}
				result = this.certControl.GetType().InvokeMember("BCDecryptSecretKeyWithEncryptCert", BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					this.certData,
					d
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog("BCGetDecryptSK exception:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}
		/// <summary>
		/// Builds page markup: an object tag that embeds the same control under id C3M, and a
		/// script defining EpClient, which runs the signing flow in the browser instead of through
		/// this class. The form fields are passed in as elements and read or written through their
		/// value properties.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine("<object classid=\"clsid:FF7D4BBD-915E-11D5-B38D-00C04F5B9B2C\"");
			script.AppendLine(" id=\"C3M\"> _ ");
			script.AppendLine("</object>      ");
			script.AppendLine("<script defer=\"true\" type=\"text/javascript\">");
			script.AppendLine("        var sEncryptMethod = \"SM2\"; function EpClient(dtlRoot, dtlSessionID, dtlValueInput, dtlSignMessage, dtlEnvelopeDataMessage, dtlEncryptDataMessage)  ");
			script.AppendLine("        { ");
			script.AppendLine("            try ");
			script.AppendLine("            { ");
			script.AppendLine("                var uniqueNumber = dtlRoot.value; ");
			script.AppendLine("                var sessionID = dtlSessionID.value; ");
			script.AppendLine("                var inputValue = dtlValueInput.value; ");
			script.AppendLine("                var inputValuefinal = \"\"; ");
			// A blank input value stops the flow with an alert and false before the control is
			// touched.
			script.AppendLine("                if (inputValue== \"\") ");
			script.AppendLine("                { ");
			script.AppendLine("                    alert(\"验签值不能为空!\"); ");
			script.AppendLine("                    return false; ");
			script.AppendLine("                } ");
			script.AppendLine("                else ");
			script.AppendLine("                { ");
			// Each of the root, session and input values is followed by a semicolon; the
			// certificate field from BCGetCertContext with selector 2 is appended below. Example:
			// root "R", session "S", input "V" and field "N" give "R;S;V;N" as the signed text.
			script.AppendLine("                    inputValuefinal = uniqueNumber + \";\" + sessionID + \";\" + inputValue + \";\"; ");
			script.AppendLine("                } ");
			script.AppendLine("                var sCertData = document.all.item(\"C3M\").BCGetMyUserCertX(); ");
			script.AppendLine("                var appsignstr, envstr, encmessage; ");
			script.AppendLine("                var buserinfo; ");
			script.AppendLine("                buserinfo = document.all.item(\"C3M\").BCGetBase64CertInfoByOID(sCertData);  ");
			script.AppendLine("                if (buserinfo != null) ");
			script.AppendLine("                { ");
			script.AppendLine("                    var str = document.all.item(\"C3M\").BCGetCertContext(sCertData, 2); ");
			script.AppendLine("                    var dataA = inputValuefinal + str; ");
			script.AppendLine("                    var Sign = document.all.item(\"C3M\").BCSignDataWithBase64EncodeCert(sCertData, dataA); ");
			script.AppendLine("                    document.all.item(\"C3M\").BCVerifySignedData(Sign, dataA, sCertData); ");
			// The output field gets the input value, the certificate field and the signature
			// joined by semicolons, plus the fixed tag; for the example above it reads
			// "V;N;<signature>;sm2@HRSA".
			script.AppendLine("                    dtlSignMessage.value = inputValue + \";\" + str + \";\" + Sign + \";sm2@HRSA\"; ");
			script.AppendLine("                } ");
			script.AppendLine("                return true; ");
			script.AppendLine("            } ");
			script.AppendLine("            catch (e)  ");
			script.AppendLine("            { ");
			// On any script error the submit button is enabled again and the message is shown in
			// an alert.
			script.AppendLine("                document.getElementById(\"<%=btnSubmit.ClientID%>\").disabled = false; ");
			script.AppendLine("                alert(e.message); ");
			script.AppendLine("                return false;  ");
			script.AppendLine("            } ");
			script.AppendLine("        } ");
			script.AppendLine("</script>");
			return script;
		}
		/// <summary>
		/// Emits only the object tag for the control, without the script.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine("<object classid=\"clsid:FF7D4BBD-915E-11D5-B38D-00C04F5B9B2C\" id=\"C3M\"/> ");
			return html;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}
		/// <summary>
		/// Supplies no script for this variant, only an empty builder.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return "F";
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DecryptDataOnServer(string d)
		{
			return "";
		}
		/// <summary>
		/// Checks the PIN d through an AxDocEdit wrapper hosted on a new Form that is never shown.
		/// The BeginInit, add-to-form, EndInit sequence lets the wrapper set up its ActiveX control
		/// before CheckUserPin is called. Returns 1 when CheckUserPin answers 1, 0 for any other
		/// answer, and 2 if anything throws, so callers can tell a rejected PIN from a failure.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string d)
		{
			int result;
			try
			{
				AxDocEdit docEdit = new AxDocEdit();
				Form form = new Form();
				((System.ComponentModel.ISupportInitialize)docEdit).BeginInit();
				form.Controls.Add(docEdit);
				((System.ComponentModel.ISupportInitialize)docEdit).EndInit();
				if (docEdit.CheckUserPin(11, d, "") == 1)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			catch (Exception ex)
			{
				this.ShowLog("CheckUserPin 验证Xen口令发生异常：" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = 2;
			}
			return result;
		}
		/// <summary>
		/// Creates a fresh control instance, replacing any held one, then returns the text after
		/// the first comma of ReadCertId's result, or an empty string when there is no comma.
		/// Because ReadCertId returns certData when it is already set, the text examined is the
		/// cached body if one exists.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			string result;
			try
			{
				string deviceNum = "";
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("FF7D4BBD-915E-11D5-B38D-00C04F5B9B2C"));
				this.certControl = Activator.CreateInstance(typeFromCLSID);
				string certId = this.ReadCertId();
				if (certId.Contains(","))
				{
					// Example: "ABC,12" has its comma at 3, so the substring starts at 4 with
					// length 6 - 3 - 1 = 2, giving "12".
					deviceNum = certId.Substring(certId.IndexOf(",") + 1, certId.Length - certId.IndexOf(",") - 1);
				}
				result = deviceNum;
			}
			catch (Exception ex)
			{
				this.ShowLog("Alvorio_GetSKFDevNumber exception:" + ex.Message + Environment.NewLine + Environment.NewLine + ex.StackTrace);
				result = "";
			}
			return result;
		}
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}
		/// <summary>
		/// Builds a new dictionary on each call, so callers can change the returned mapping without
		/// affecting later calls.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{
					"SessionID",
					"Session"
				},
				{
					"signDNName",
					"subjectDN"
				},
				{
					"signCertSN",
					"signDn"
				}
			};
		}

		/// <summary>
		/// Starts certData empty so the first certificate read goes through ReadCertId, and sets
		/// the single program identifier that GetProgID returns.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BjcaCertProvider()
			: base()
		{
			this.certData = "";
			this.progIds = new string[]
			{
				"Alvorio.PunchCardNewDll"
			};
		}
	}
}
