/*
 * Adapts an ActiveX crypto control to the CommonCA provider contract. CAInit creates the control,
 * places it on a new Form and keeps both in fields, and most later calls reach it through
 * reflection (InvokeMember) with method names and arguments looked up in StringTable. CAInit must
 * run before the certificate, signing and key methods, because they all dereference cryptoKit;
 * CAClose only drops the references. Failures are logged through WriteLog and turned into 0, an
 * empty string or the verify-failure string, except in GetDeviceNum, which rethrows. CheckUserPin
 * and GetDeviceNum build their own short-lived control and form, so they do not depend on CAInit.
 */
using CaContracts;
using NorvoBex;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace CertificateProvider14
{
	internal class AxCryptoCertProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// GetProgID returns this array itself rather than a copy, so a caller that changes an
		/// element changes what every later caller sees.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Set from the Boolean result of the control method that CertInit calls first. SignData
		/// calls that method again only while this is false, and CAInit and CAClose reset it.
		/// </summary>
		private bool certInitialized;

		/// <summary>
		/// Holds the string result of the second method CertInit calls. GetEncryptSK (when no file
		/// is found) and GetDecryptSK refresh it before they call the control.
		/// </summary>
		private string certSelection;

		/// <summary>
		/// Keeps the container form referenced for as long as the provider stays open, so the
		/// control keeps its parent between calls.
		/// </summary>
		private Form hostForm;

		private AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl cryptoKit;

		public AxCryptoCertProvider()
		{
			this.progIds = new string[]
			{
				"",
				""
			};
		}

		public override int CAType()
		{
			return 280;
		}

		public override string[] GetProgID()
		{
			return this.progIds;
		}

		/// <summary>
		/// Returns 1 once the control is initialized inside its form, or 0 after logging the
		/// exception. The mode argument is not read.
		/// </summary>
		public override int CAInit(int mode)
		{
			int result;
			try
			{
				this.certInitialized = false;
				this.certSelection = "";
				this.cryptoKit = new AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl();
				// Initialization is bracketed by BeginInit/EndInit, and the control is added to
				// the form's Controls in between, so it is already inside a container when EndInit
				// completes its setup.
				this.cryptoKit.BeginInit();
				this.hostForm = new Form();
				this.hostForm.Controls.Add(this.cryptoKit);
				this.cryptoKit.EndInit();
				result = 1;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498560) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// After this call, every method that uses cryptoKit throws a NullReferenceException inside
		/// its own try block. For example, GetCertSN then logs the error and returns "" until
		/// CAInit runs again.
		/// </summary>
		public override void CAClose()
		{
			this.cryptoKit = null;
			this.certInitialized = false;
			this.certSelection = "";
			this.hostForm = null;
		}

		/// <summary>
		/// certType, subject and password are not passed on. Both control calls get three
		/// empty-string arguments. Returns 1 on success. On failure it returns 0 and, unlike the
		/// other methods, also shows the logged text in a MessageBox.
		/// </summary>
		public override int CertInit(int certType, string subject, string password)
		{
			int result;
			try
			{
				// Convert.ToBoolean turns a null result into false and a nonzero numeric result
				// into true. This value decides whether SignData repeats the call.
				this.certInitialized = Convert.ToBoolean(this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					"",
					"",
					""
				}));
				// If the control returns null here, ToString throws and the method returns 0.
				// certInitialized keeps the value it was just given.
				this.certSelection = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					"",
					"",
					""
				}).ToString();
				result = 1;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498620) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				MessageBox.Show(StringTable.StringTable.GetString2(2498620) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN and GetCertConext all invoke the
		/// same control method. They differ only in the single string-table argument they pass to
		/// it.
		/// </summary>
		public override string GetCertSN()
		{
			string result;
			try
			{
				object certSN = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(81956)
				});
				// A null result makes ToString throw, and the catch returns "". An empty result
				// also comes back as "".
				if (!string.IsNullOrEmpty(certSN.ToString()))
				{
					result = certSN.ToString();
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498652) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns the text between the first and second '@' of the control's result. For example,
		/// "x@y@z" gives "y". A result without '@' splits into a single element, so parts[1] throws
		/// IndexOutOfRangeException, and the method logs it and returns "".
		/// </summary>
		public override string GetCertUnitName()
		{
			string[] parts;
			string result;
			try
			{
				parts = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(94336)
				}).ToString().Split(new char[]
				{
					'@'
				});
				result = parts[1];
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498688) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertValidDate()
		{
			string result;
			try
			{
				result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(94392)
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498726) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The field argument is not passed to the control. The selector is fixed, so every field
		/// value gets the same string back.
		/// </summary>
		public override string GetCertDN(string field)
		{
			string result;
			try
			{
				result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(94454)
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498766) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Uses the same selector argument that GetCertEncrypt passes to a different control
		/// method.
		/// </summary>
		public override string GetCertConext()
		{
			string result;
			try
			{
				result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94270), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(94510)
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498806) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns the control's signature string for data, or "" on failure. The mode argument is
		/// not read. The failure log includes the data that was being signed.
		/// </summary>
		public override string SignData(string data, short mode)
		{
			string result;
			try
			{
				// Repeats CertInit's first control call when CertInit never ran or that call
				// returned false. Signing is then attempted whatever the call returns this time.
				if (!this.certInitialized)
				{
					this.certInitialized = Convert.ToBoolean(this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94136), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
					{
						"",
						"",
						""
					}));
				}
				string signature = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94574), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					data
				}).ToString();
				result = signature;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498848) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Only signedData reaches the control. originalData and certificate appear only in the
		/// failure log. The result is one of two string-table values, and an exception yields the
		/// same value as a failed check.
		/// </summary>
		public override string DataVerify(string originalData, string certificate, string signedData, short mode, string extra, short option1, short option2)
		{
			string result;
			try
			{
				bool verified = Convert.ToBoolean(this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94672), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					signedData
				}));
				string verifyResult;
				if (verified)
				{
					verifyResult = StringTable.StringTable.GetString2(11324);
				}
				else
				{
					verifyResult = StringTable.StringTable.GetString2(69826);
				}
				result = verifyResult;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498874) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + originalData + StringTable.StringTable.GetString2(94774) + certificate + StringTable.StringTable.GetString2(94796) + signedData);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		/// <summary>
		/// Returns DataVerify's failure value for every input, without calling the control.
		/// </summary>
		public override string DataVerifyOnServer(string originalData, string certificate, string signedData)
		{
			return StringTable.StringTable.GetString2(69826);
		}

		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94850), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					StringTable.StringTable.GetString2(94510)
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498900) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Has two paths. If certFilePath names an existing file, the file text, with four
		/// string-table substrings removed, is the certificate passed with key. Otherwise the
		/// selection is refreshed and GetCertEncrypt's output is used. File.Exists is false for a
		/// null or empty path, so those take the second path.
		/// </summary>
		public override string GetEncryptSK(string key, string certFilePath)
		{
			string encryptedKey;
			if (File.Exists(certFilePath))
			{
				this.ShowLog(StringTable.StringTable.GetString2(2498942));
				// File.ReadAllText sits outside the try block, so a read error propagates to the
				// caller instead of returning "". The four removals run in the order written.
				string certText = File.ReadAllText(certFilePath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					encryptedKey = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
					{
						key,
						certText
					}).ToString();
				}
				catch (Exception ex)
				{
					this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2498974) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
					encryptedKey = "";
				}
			}
			else
			{
				this.ShowLog(StringTable.StringTable.GetString2(2499008));
				try
				{
					this.certSelection = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
					{
						"",
						"",
						""
					}).ToString();
					// GetCertEncrypt catches its own errors and returns "". In that case "" is
					// passed to the control here rather than an exception being raised.
					encryptedKey = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(95022), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
					{
						key,
						this.GetCertEncrypt()
					}).ToString();
				}
				catch (Exception ex)
				{
					this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2499040) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
					encryptedKey = "";
				}
			}
			return encryptedKey;
		}

		/// <summary>
		/// Refreshes the selection first, then passes encryptedKey to the control's decrypt method.
		/// Either step failing returns "".
		/// </summary>
		public override string GetDecryptSK(string encryptedKey)
		{
			string result;
			try
			{
				this.certSelection = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(94190), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					"",
					"",
					""
				}).ToString();
				result = this.cryptoKit.GetType().InvokeMember(StringTable.StringTable.GetString2(95170), BindingFlags.InvokeMethod, null, this.cryptoKit, new object[]
				{
					encryptedKey
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2499074) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Concatenates nineteen string-table entries in a fixed order, each followed by a newline.
		/// None of the script text is built or varied at run time.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(1428558));
			script.AppendLine(StringTable.StringTable.GetString2(170066));
			script.AppendLine(StringTable.StringTable.GetString2(170316));
			script.AppendLine(StringTable.StringTable.GetString2(1428632));
			script.AppendLine(StringTable.StringTable.GetString2(1428920));
			script.AppendLine(StringTable.StringTable.GetString2(2499104));
			script.AppendLine(StringTable.StringTable.GetString2(97148));
			script.AppendLine(StringTable.StringTable.GetString2(1430446));
			script.AppendLine(StringTable.StringTable.GetString2(1430852));
			script.AppendLine(StringTable.StringTable.GetString2(98328));
			script.AppendLine(StringTable.StringTable.GetString2(2499422));
			script.AppendLine(StringTable.StringTable.GetString2(98936));
			script.AppendLine(StringTable.StringTable.GetString2(2499780));
			script.AppendLine(StringTable.StringTable.GetString2(2500298));
			script.AppendLine(StringTable.StringTable.GetString2(2500656));
			script.AppendLine(StringTable.StringTable.GetString2(2501124));
			script.AppendLine(StringTable.StringTable.GetString2(1953084));
			script.AppendLine(StringTable.StringTable.GetString2(2501550));
			script.AppendLine(StringTable.StringTable.GetString2(2501948));
			return script;
		}

		/// <summary>
		/// Three string-table entries, one per line, in fixed order.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(2503300));
			html.AppendLine(StringTable.StringTable.GetString2(104264));
			html.AppendLine(StringTable.StringTable.GetString2(369008));
			return html;
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		/// <summary>
		/// Uses a control and form of its own, so it works without CAInit. Returns 0 when verifyPIN
		/// returns 0, 1 for any other return value, and 2 when an exception is logged. The finally
		/// block closes the form on every path.
		/// </summary>
		public override int CheckUserPin(string pin)
		{
			AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl axCryptoKitSDYCCtrl = null;
			Form form = null;
			int result;
			try
			{
				axCryptoKitSDYCCtrl = new AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl();
				axCryptoKitSDYCCtrl.BeginInit();
				form = new Form();
				form.Controls.Add(axCryptoKitSDYCCtrl);
				axCryptoKitSDYCCtrl.EndInit();
				if (axCryptoKitSDYCCtrl.verifyPIN(pin) == 0)
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2503522) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				result = 2;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
					form = null;
				}
				axCryptoKitSDYCCtrl = null;
			}
			return result;
		}

		/// <summary>
		/// Disposes its own control right after reading, and maps a null result to "". An exception
		/// is logged and then rethrown to the caller instead of becoming a default value. The
		/// finally block closes the form in both cases.
		/// </summary>
		public override string GetDeviceNum()
		{
			AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl axCryptoKitSDYCCtrl = null;
			Form form = null;
			string result;
			try
			{
				axCryptoKitSDYCCtrl = new AxCryptoKitSDYCCtrlLib.AxCryptoKitSDYCCtrl();
				axCryptoKitSDYCCtrl.BeginInit();
				form = new Form();
				form.Controls.Add(axCryptoKitSDYCCtrl);
				axCryptoKitSDYCCtrl.EndInit();
				string deviceNum = axCryptoKitSDYCCtrl.GetDevKeyNumInfo();
				axCryptoKitSDYCCtrl.Dispose();
				if (deviceNum == null)
				{
					deviceNum = "";
				}
				result = deviceNum;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2503556) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2498592) + ex.StackTrace);
				throw ex;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
					form = null;
				}
				axCryptoKitSDYCCtrl = null;
			}
			return result;
		}

		public override int GetCerType()
		{
			return 1;
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		/// <summary>
		/// Builds a new three-entry dictionary on each call, so a caller's changes do not carry
		/// over to later calls.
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
					StringTable.StringTable.GetString2(2503592)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(2505636)
				}
			};
		}
	}
}
