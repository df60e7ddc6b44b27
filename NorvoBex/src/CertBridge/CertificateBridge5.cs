/*
 * Wraps a late-bound COM certificate component and two ActiveX controls behind the
 * NorvoBex.CommonCA interface. CAInit creates the component from a CLSID. CertInit runs an init, a
 * login and a certificate fetch once, and the query, sign, verify, encrypt and decrypt methods
 * then call members on the component by name through reflection, taking every member name and
 * fixed argument from ResourceStrings.StringTable. The isLoggedIn, isInitialized and certContent
 * fields are shared by CertInit, SignData and the encryption methods, which lets CertInit and
 * SignData skip steps already done, and CAClose resets them. Most methods log failures through
 * ShowLog and return 0 or an empty string instead of throwing. PIN checks and device serial reads
 * host ActiveX controls on a throwaway Form, and the EpClient methods build page script and markup
 * from string-table lines.
 */
using AxIWEBOALib;
using AxOCXTOCHENLib;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace CertBridge
{
	internal class CertificateBridge5 : NorvoBex.CommonCA
	{
		/// <summary>
		/// Returned as is by GetProgID; the constructor fills it with two empty strings.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// The COM object created by CAInit, or null before CAInit succeeds and after CAClose; each
		/// call through it then throws NullReferenceException, which the caller's catch turns into
		/// 0 or "".
		/// </summary>
		private object caComponent;

		/// <summary>
		/// Cached result of the login call, shared by CertInit and SignData, so a successful login
		/// is not repeated until CAClose.
		/// </summary>
		private bool isLoggedIn;

		/// <summary>
		/// Certificate text fetched by CertInit or overwritten by GetEncryptSK and GetDecryptSK;
		/// CertInit only fetches when this is null or empty.
		/// </summary>
		private string certContent;

		/// <summary>
		/// Set from the init call's return value, so a false result leaves it false and the next
		/// CertInit retries the whole sequence.
		/// </summary>
		private bool isInitialized;

		public override int CAType()
		{
			return 219;
		}

		public override string[] GetProgID()
		{
			return this.progIds;
		}

		/// <summary>
		/// The mode argument is not read; 1 means the component object was created.
		/// </summary>
		public override int CAInit(int mode)
		{
			int result;
			try
			{
				// The CLSID text comes from the string table; a malformed GUID or a failed
				// creation is caught below, so the caller sees 0 and the log entry.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(272268)));
				this.caComponent = Activator.CreateInstance(typeFromCLSID);
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(272344) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		public override void CAClose()
		{
			// The reference is dropped and the login, init and certificate state is reset, so a
			// later CAInit followed by CertInit runs the init, login and certificate steps again.
			this.caComponent = null;
			this.isLoggedIn = false;
			this.isInitialized = false;
			this.certContent = "";
		}

		/// <summary>
		/// Returns 1 whenever no exception escapes, even if the init or login call returned false;
		/// only an exception yields 0, and the three arguments are not read.
		/// </summary>
		public override int CertInit(int mode, string first, string second)
		{
			int result;
			try
			{
				// The login and certificate steps sit inside this check, so once init has reported
				// true, later calls do nothing more, even if a later step threw on the earlier
				// call.
				if (!this.isInitialized)
				{
					this.isInitialized = Convert.ToBoolean(this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272408), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
					{
						ResourceStrings.StringTable.GetString(272438)
					}));
					// The login runs even when the init call just returned false.
					if (!this.isLoggedIn)
					{
						this.isLoggedIn = Convert.ToBoolean(this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272490), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
						{
							ResourceStrings.StringTable.GetString(272528),
							"",
							""
						}));
					}
					// The constructor sets certContent to "", so the first CertInit always
					// fetches; GetEncryptSK or GetDecryptSK may already have filled it before this
					// runs.
					if (string.IsNullOrEmpty(this.certContent))
					{
						this.certContent = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272546), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
						{
							ResourceStrings.StringTable.GetString(272528),
							"",
							""
						}).ToString();
					}
				}
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(272598) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Asks the component's info member for one string-table key and passes back its text, or
		/// "" when it is empty or any step throws.
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				object certSN = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272632), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
				{
					ResourceStrings.StringTable.GetString(178)
				});
				// If the component returns null, certSN.ToString() throws here and the catch below
				// turns it into "".
				if (!string.IsNullOrEmpty(certSN.ToString()))
				{
					return certSN.ToString();
				}
				return "";
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(272666) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Asks for another info key and takes the text after the first '@': for "a@b@c", Split
		/// gives ["a","b","c"] and the result is "b". Text with no '@' has no element [1], which
		/// throws IndexOutOfRangeException, logs, and returns "".
		/// </summary>
		public override string GetCertUnitName()
		{
			string result;
			try
			{
				object certInfo = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272632), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
				{
					ResourceStrings.StringTable.GetString(272704)
				});
				string unitName = certInfo.ToString().Split(new char[]
				{
					'@'
				})[1].ToString();
				// Substring(0) returns the same text as unitName.
				result = unitName.Substring(0);
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(272726) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns the component's answer for the valid-date key as text; a null answer throws on
		/// ToString and falls to "".
		/// </summary>
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				object validDate = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272632), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
				{
					ResourceStrings.StringTable.GetString(272766)
				});
				result = validDate.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(272790) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Passes a fixed string-table key to the info member; the field argument is not part of
		/// the call.
		/// </summary>
		public override string GetCertDN(string field)
		{
			string result;
			try
			{
				result = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272632), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
				{
					ResourceStrings.StringTable.GetString(272832)
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(272852) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Uses the same key that GetCertEncrypt sends to a different member.
		/// </summary>
		public override string GetCertConext()
		{
			string result;
			try
			{
				result = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272632), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
				{
					ResourceStrings.StringTable.GetString(272894)
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(272920) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Logs in first if no earlier login succeeded, then signs data with an empty second
		/// argument and true; the login result is not checked, so signing is tried even after a
		/// failed login. The mode argument is not read.
		/// </summary>
		public override string SignData(string data, short mode)
		{
			string result;
			try
			{
				if (!this.isLoggedIn)
				{
					this.isLoggedIn = Convert.ToBoolean(this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272490), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
					{
						ResourceStrings.StringTable.GetString(272528),
						"",
						""
					}));
				}
				object signature = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272964), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
				{
					data,
					"",
					true
				});
				result = signature.ToString();
			}
			catch (Exception ex)
			{
				// The log entry includes the full input data after the stack trace.
				this.ShowLog(ResourceStrings.StringTable.GetString(272992) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace + ResourceStrings.StringTable.GetString(32656) + data);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Sends only signedData and a fixed string-table value to the verify member; the other
		/// arguments appear only in the failure log. Any value the component returns is converted
		/// with Convert.ToBoolean, and a true result returns the success string.
		/// </summary>
		public override string DataVerify(string source, string cert, string signedData, short option1, string extra, short option2, short option3)
		{
			string result;
			try
			{
				object verifyResult = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(273020), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
				{
					signedData,
					ResourceStrings.StringTable.GetString(273086)
				});
				if (Convert.ToBoolean(verifyResult))
				{
					result = ResourceStrings.StringTable.GetString(4400);
				}
				else
				{
					result = ResourceStrings.StringTable.GetString(4504);
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(273096) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace + ResourceStrings.StringTable.GetString(32818) + source + ResourceStrings.StringTable.GetString(32832) + cert + ResourceStrings.StringTable.GetString(32854) + signedData);
				// An exception gives the same string as a failed check, so callers cannot tell the
				// two apart by the return value.
				result = ResourceStrings.StringTable.GetString(4504);
			}
			return result;
		}

		/// <summary>
		/// Returns the failure string that DataVerify uses, whatever the arguments are.
		/// </summary>
		public override string DataVerifyOnServer(string source, string cert, string signedData)
		{
			return ResourceStrings.StringTable.GetString(4504);
		}

		/// <summary>
		/// Returns the text of the component's answer for the same key that GetCertConext uses, or
		/// "" on any failure.
		/// </summary>
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				result = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(273124), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
				{
					ResourceStrings.StringTable.GetString(272894)
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(273164) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The path decides the route. An existing file is read, cleaned and passed to one
		/// component member together with data. Otherwise the certificate is fetched again and data
		/// is encrypted with a second member. Both routes overwrite certContent, and each one logs
		/// its own start message before calling the component.
		/// </summary>
		public override string GetEncryptSK(string data, string certPath)
		{
			string result;
			// The file is read outside the try below, so an I/O error while reading propagates to
			// the caller, unlike the component errors, which are caught.
			if (File.Exists(certPath))
			{
				// Four string-table values are each removed from the file text with Replace before
				// the text is passed on; a value that is absent leaves the text unchanged.
				string certText = File.ReadAllText(certPath).Replace(ResourceStrings.StringTable.GetString(752), "").Replace(ResourceStrings.StringTable.GetString(810), "");
				certText = certText.Replace(ResourceStrings.StringTable.GetString(864), "");
				certText = certText.Replace(ResourceStrings.StringTable.GetString(870), "");
				try
				{
					this.ShowLog(ResourceStrings.StringTable.GetString(273208));
					this.certContent = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(273236), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
					{
						certText,
						ResourceStrings.StringTable.GetString(273086),
						data,
						""
					}).ToString();
					// The certContent field receives the encrypted result here, not a certificate,
					// and CertInit sees it as non-empty.
					result = this.certContent;
				}
				catch (Exception ex)
				{
					this.ShowLog(ResourceStrings.StringTable.GetString(273300) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				try
				{
					this.ShowLog(ResourceStrings.StringTable.GetString(273336));
					// The same call CertInit uses to fetch the certificate, repeated here without
					// checking isInitialized or isLoggedIn.
					this.certContent = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272546), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
					{
						ResourceStrings.StringTable.GetString(272528),
						"",
						""
					}).ToString();
					object encryptedData = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(273368), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
					{
						data,
						""
					});
					result = encryptedData.ToString();
				}
				catch (Exception ex2)
				{
					this.ShowLog(ResourceStrings.StringTable.GetString(273418) + ex2.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Refetches the certificate into certContent, then decrypts data with a fixed second
		/// argument; either call throwing returns "".
		/// </summary>
		public override string GetDecryptSK(string data)
		{
			string result;
			try
			{
				this.certContent = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(272546), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
				{
					ResourceStrings.StringTable.GetString(272528),
					"",
					""
				}).ToString();
				object decryptedData = this.caComponent.GetType().InvokeMember(ResourceStrings.StringTable.GetString(273454), BindingFlags.InvokeMethod, null, this.caComponent, new object[]
				{
					data,
					ResourceStrings.StringTable.GetString(273086)
				});
				result = decryptedData.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(273504) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Builds a new script on each call. The app setting named by the string table is used when
		/// present and non-empty, otherwise a string-table default, and the value is spliced twice
		/// into each of two lines.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string configValue = ConfigurationManager.AppSettings[ResourceStrings.StringTable.GetString(273536)];
			if (string.IsNullOrEmpty(configValue))
			{
				configValue = ResourceStrings.StringTable.GetString(273580);
			}
			script.AppendLine(ResourceStrings.StringTable.GetString(274144));
			script.AppendLine(ResourceStrings.StringTable.GetString(274342));
			script.AppendLine(ResourceStrings.StringTable.GetString(274630));
			script.AppendLine(ResourceStrings.StringTable.GetString(274894));
			script.AppendLine(ResourceStrings.StringTable.GetString(275218));
			script.AppendLine(ResourceStrings.StringTable.GetString(275500));
			script.AppendLine(ResourceStrings.StringTable.GetString(275904));
			script.AppendLine(ResourceStrings.StringTable.GetString(276434));
			script.AppendLine(ResourceStrings.StringTable.GetString(276824));
			script.AppendLine(ResourceStrings.StringTable.GetString(277246) + configValue + ResourceStrings.StringTable.GetString(277380) + configValue + ResourceStrings.StringTable.GetString(277530));
			script.AppendLine(ResourceStrings.StringTable.GetString(213362));
			script.AppendLine(ResourceStrings.StringTable.GetString(277796) + configValue + ResourceStrings.StringTable.GetString(277380) + configValue + ResourceStrings.StringTable.GetString(277938));
			script.AppendLine(ResourceStrings.StringTable.GetString(278182));
			script.AppendLine(ResourceStrings.StringTable.GetString(278572));
			script.AppendLine(ResourceStrings.StringTable.GetString(278856));
			script.AppendLine(ResourceStrings.StringTable.GetString(279336));
			script.AppendLine(ResourceStrings.StringTable.GetString(279708));
			script.AppendLine(ResourceStrings.StringTable.GetString(280052));
			script.AppendLine(ResourceStrings.StringTable.GetString(280436));
			script.AppendLine(ResourceStrings.StringTable.GetString(280730));
			return script;
		}

		/// <summary>
		/// Returns a new two-line block of markup from the string table.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(ResourceStrings.StringTable.GetString(281056));
			html.AppendLine(ResourceStrings.StringTable.GetString(281264));
			return html;
		}

		/// <summary>
		/// Returns "" and builds no script, so callers get nothing from these members for this CA
		/// type.
		/// </summary>
		public override string EpClientAxdName()
		{
			return "";
		}

		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
			return script;
		}

		/// <summary>
		/// Returns a fixed string-table value.
		/// </summary>
		public override string ZhengShuType()
		{
			return ResourceStrings.StringTable.GetString(13234);
		}

		/// <summary>
		/// Returns 1 when the control reports a match, 0 for any other result code, and 2 when an
		/// exception is thrown, so callers can tell a wrong PIN from a failure.
		/// </summary>
		public override int CheckUserPin(string pin)
		{
			AxDocEdit docEdit = null;
			Form form = null;
			int result;
			try
			{
				docEdit = new AxDocEdit();
				form = new Form();
				((ISupportInitialize)docEdit).BeginInit();
				form.Controls.Add(docEdit);
				((ISupportInitialize)docEdit).EndInit();
				if (docEdit.CheckUserPin(4, pin, ResourceStrings.StringTable.GetString(272438)) == 1)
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
				this.ShowLog(ResourceStrings.StringTable.GetString(281484) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				result = 2;
			}
			finally
			{
				// The form is closed and the control disposed whether the check passed, failed or
				// threw.
				if (form != null)
				{
					form.Close();
				}
				if (docEdit != null)
				{
					docEdit.Dispose();
				}
			}
			return result;
		}

		/// <summary>
		/// Registers the license with the control before reading serial slot 4; null becomes "" and
		/// any exception is logged and returns "".
		/// </summary>
		public override string GetDeviceNumWithLic(string license)
		{
			string result;
			Form form = null;
			try
			{
				AxOcxToChen axOcxToChen = new AxOcxToChen();
				((ISupportInitialize)axOcxToChen).BeginInit();
				form = new Form();
				form.Controls.Add(axOcxToChen);
				((ISupportInitialize)axOcxToChen).EndInit();
				axOcxToChen.XSAddAboutLicense(license);
				string deviceNum = axOcxToChen.ReadSerial(4);
				axOcxToChen.Dispose();
				if (deviceNum == null)
				{
					deviceNum = "";
				}
				result = deviceNum;
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(281520) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(272378) + ex.StackTrace);
				result = "";
			}
			finally
			{
				form = null;
			}
			return result;
		}

		/// <summary>
		/// Same read as GetDeviceNumWithLic without a license step, but here an exception is logged
		/// and then thrown again instead of returning "".
		/// </summary>
		public override string GetDeviceNum()
		{
			string result;
			AxOcxToChen axOcxToChen = null;
			Form form = null;
			try
			{
				axOcxToChen = new AxOcxToChen();
				((ISupportInitialize)axOcxToChen).BeginInit();
				form = new Form();
				form.Controls.Add(axOcxToChen);
				((ISupportInitialize)axOcxToChen).EndInit();
				string deviceNum = axOcxToChen.ReadSerial(4);
				axOcxToChen.Dispose();
				// A null serial is turned into "", so callers get a string whenever no exception
				// is thrown.
				if (deviceNum == null)
				{
					deviceNum = "";
				}
				result = deviceNum;
			}
			catch (Exception ex)
			{
				this.ShowLog(ResourceStrings.StringTable.GetString(281562) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(281586) + ex.StackTrace);
				throw ex;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				axOcxToChen.Dispose();
			}
			return result;
		}

		/// <summary>
		/// Returns the success string that DataVerify uses.
		/// </summary>
		public override string CheckCert()
		{
			string result;
			try
			{
				result = ResourceStrings.StringTable.GetString(4400);
			}
			catch (Exception)
			{
				result = ResourceStrings.StringTable.GetString(4504);
			}
			return result;
		}

		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Builds a new dictionary with three fixed string-table pairs on each call.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{
					ResourceStrings.StringTable.GetString(29190),
					ResourceStrings.StringTable.GetString(29202)
				},
				{
					ResourceStrings.StringTable.GetString(29214),
					ResourceStrings.StringTable.GetString(281602)
				},
				{
					ResourceStrings.StringTable.GetString(31974),
					ResourceStrings.StringTable.GetString(283598)
				}
			};
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		/// <summary>
		/// Starts certContent as "" so the first CertInit fetches the certificate, and gives
		/// GetProgID two empty entries.
		/// </summary>
		public CertificateBridge5()
		{
			this.progIds = new string[]
			{
				"",
				""
			};
			this.certContent = "";
		}
	}
}
