/*
 * Adapts a COM certificate component to the NorvoBex.CommonCA contract by invoking its methods
 * late-bound by name through InvokeMember. CAInit creates the component from a CLSID and stores it
 * in comObject. CertInit runs a setup call on it and chooses an identifier into CertId, which many
 * later queries, signing and key operations pass back to the component. Calls must therefore run
 * in the order CAInit, CertInit, then the certificate methods. Most failures are caught, written
 * through ShowLog, and turned into 0, an empty string or a fixed result key; the device-number
 * methods log and rethrow. The remaining members emit fixed client script or markup, or host
 * ActiveX controls on a new Form to check a PIN or read a device serial.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using CaContracts;

namespace CertificateBridge13
{
	/// <summary>
	/// Holds per-instance state (the COM object and chosen certificate id), so one instance serves
	/// one CAInit/CertInit session at a time.
	/// </summary>
	internal class ComCertificateProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Set by CAInit and cleared by CAClose. While it is null, every method that invokes on it
		/// throws NullReferenceException inside its try, so the call is logged and reported as a
		/// failure.
		/// </summary>
		private object comObject;

		/// <summary>
		/// Null until CertInit succeeds. Read by the certificate queries, SignData, GetCertEncrypt,
		/// the certificate branch of GetEncryptSK and GetDecryptSK.
		/// </summary>
		public string CertId;

		/// <summary>
		/// Filled with two fixed entries by the constructor and handed out by GetProgID.
		/// </summary>
		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Fixed type code reported to the CommonCA caller.
			return 194;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			// Returns the field's own array, so a caller that writes into it changes what later
			// calls see.
			return this.progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int mode)
		{
			int result;
			try
			{
				// The same CLSID key is used again by DataVerifyOnServer. A malformed GUID string
				// or a failed CreateInstance (for example, an unregistered class) falls into the
				// catch.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(528608)));
				this.comObject = Activator.CreateInstance(typeFromCLSID);
				// 1 signals success and 0 failure. The comObject from any earlier call is
				// replaced.
				result = 1;
			}
			catch (Exception ex)
			{
				// Each catch in this class builds its log text the same way: a method-specific
				// prefix, the exception message, a newline, a shared stack-trace label and the
				// stack trace.
				this.ShowLog(StringTable.StringTable.GetString2(1926260) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only the reference is dropped. Later certificate calls fail into their catch blocks
			// until CAInit runs again.
			this.comObject = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int mode, string param1, string param2)
		{
			int result;
			try
			{
				// Setup call with three fixed string arguments; its return value is ignored. It
				// must run before the list call below on the same object.
				this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1103452), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					StringTable.StringTable.GetString2(1103484),
					StringTable.StringTable.GetString2(1103500),
					StringTable.StringTable.GetString2(69826)
				});
				// Returns the available certificate identifiers as one object, which is read
				// through ToString. A null result throws here, CertInit returns 0 and CertId keeps
				// its previous value.
				object certList = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79576), BindingFlags.InvokeMethod, null, this.comObject, new object[0]);
				// IndexOf > 0 requires the separator to appear after the first character. A list
				// with no separator, or one that starts with it, is used whole as CertId.
				if (certList.ToString().IndexOf(StringTable.StringTable.GetString2(450380)) > 0)
				{
					// The separator is passed to Regex.Split as a pattern, matched without regard
					// to case.
					string[] certIds = System.Text.RegularExpressions.Regex.Split(certList.ToString(), StringTable.StringTable.GetString2(450380), System.Text.RegularExpressions.RegexOptions.IgnoreCase);
					// Defaults to the first entry, then takes the first entry that equals its
					// neighbour. Example: parts [X, Y, Y, Z] stop at t = 1 and give CertId Y.
					// Parts [X, Y, Z] have no equal pair and keep X.
					this.CertId = certIds[0];
					for (int t = 0; t < certIds.Length - 1; t++)
					{
						if (certIds[t] == certIds[t + 1])
						{
							this.CertId = certIds[t];
							break;
						}
					}
				}
				else
				{
					this.CertId = certList.ToString();
				}
				// 1 tells the caller CertId is now set.
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926320) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// First step shared with GetCertValidDate, GetCertDN and GetCertConext: resolve
				// CertId to a context value whose string form feeds the field query.
				object certContext = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					this.CertId
				});
				// The same field-query method serves GetCertValidDate and GetCertDN. Only the
				// integer selector differs: 2 here, 18 and 32 there.
				object serialNumber = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					certContext.ToString(),
					2
				});
				return serialNumber.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926352) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
			}
			// Reached only after a logged exception. A null COM result also ends here, because
			// calling ToString on it throws.
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				// Unlike the serial, date and DN queries, this one passes CertId directly with
				// selector 1 and skips the context lookup.
				object unitName = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79542), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					this.CertId,
					1
				});
				return unitName.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926388) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				object certContext = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					this.CertId
				});
				object validDate = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					certContext.ToString(),
					18
				});
				return validDate.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926426) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string item)
		{
			try
			{
				object certContext = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					this.CertId
				});
				object fieldValue = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					certContext.ToString(),
					32
				});
				return fieldValue.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926466) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				object certContext = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					this.CertId
				});
				// Returns the context string itself, the intermediate value the other certificate
				// queries build on.
				return certContext.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926506) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short flag)
		{
			try
			{
				// Signs with the certificate chosen by CertInit. Only CertId and data are passed
				// to the component.
				object signedData = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					this.CertId,
					data
				});
				return signedData.ToString();
			}
			catch (Exception ex)
			{
				// On failure the log line also carries the input data after a label.
				this.ShowLog(StringTable.StringTable.GetString2(1926548) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signature, string cert, short option1, string extra, short option2, short option3)
		{
			try
			{
				// Argument order is signature, data, cert. The result is cast to bool, so a
				// non-boolean return throws InvalidCastException and is handled as a failure.
				bool verified = (bool)this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					signature,
					data,
					cert
				});
				if (verified)
				{
					// Success key. The failure key below is also returned from the catch path and
					// is the same string key passed as the third setup argument in CertInit.
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926574) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + signature + StringTable.StringTable.GetString2(94796) + cert);
			}
			return StringTable.StringTable.GetString2(69826);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string signature, string cert)
		{
			try
			{
				// Builds its own instance from the CLSID instead of using comObject, so it does
				// not depend on CAInit or CertInit.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(528608)));
				object verifier = Activator.CreateInstance(typeFromCLSID);
				bool verified = (bool)verifier.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), BindingFlags.InvokeMethod, null, verifier, new object[]
				{
					signature,
					data,
					cert
				});
				// Here a true result maps to key 69826 and false or any exception maps to 11324;
				// DataVerify uses these two keys the other way round.
				if (verified)
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				// Logged through the base WriteLog at Error level rather than ShowLog.
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1926600) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
			}
			return StringTable.StringTable.GetString2(11324);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				// Fetches the encryption certificate for CertId. GetEncryptSK repeats this call
				// when no file path is usable.
				object encryptCert = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					this.CertId
				});
				return encryptCert.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926632) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string sessionKey, string certPath)
		{
			string result;
			// File.Exists returns false for a null, empty or missing path, which selects the
			// CertId-based branch below.
			if (File.Exists(certPath))
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926674));
				// The read happens before the try, so I/O errors reach the caller instead of being
				// logged. Two fixed marker strings are removed from the file text before it is
				// used.
				string certText = File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				try
				{
					// The file branch configures the component through a different method name,
					// with 4098, than the certificate branch (79898 with 257 or 785). The
					// configuration must precede the encrypt call on the same object.
					this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79942), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						4098
					});
					// Encrypts the session key with the certificate text taken from the file.
					object encryptedKey = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(529130), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						certText,
						sessionKey
					});
					result = encryptedKey.ToString();
					return result;
				}
				catch (Exception ex)
				{
					this.ShowLog(StringTable.StringTable.GetString2(1926706) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
					result = "";
					return result;
				}
			}
			// Fallback branch: encrypts the session key with the certificate chosen by CertInit.
			this.ShowLog(StringTable.StringTable.GetString2(1926740));
			try
			{
				object encryptCert = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					this.CertId
				});
				// Reads field selector 3 of the encryption certificate. Its string value picks
				// which setting is applied before encrypting.
				object certField = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					encryptCert.ToString(),
					3
				});
				// Matching the fixed key selects setting 257; any other value selects 785. Both
				// paths then run the same encrypt call.
				if (certField.ToString() == StringTable.StringTable.GetString2(81524))
				{
					this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79898), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						257
					});
					object encryptedSessionKey = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(529130), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						encryptCert.ToString(),
						sessionKey
					});
					result = encryptedSessionKey.ToString();
					return result;
				}
				this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79898), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					785
				});
				object encryptedKey = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(529130), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					encryptCert.ToString(),
					sessionKey
				});
				result = encryptedKey.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926772) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
				result = "";
			}
			// An empty string marks a logged failure in either branch.
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
			try
			{
				// Uses the private key of the CertId certificate to recover the session key.
				object decryptedKey = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(223216), BindingFlags.InvokeMethod, null, this.comObject, new object[]
				{
					this.CertId,
					encryptedKey
				});
				return decryptedKey.ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1926806) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientJS()
		{
			System.Text.StringBuilder script = new System.Text.StringBuilder();
			// AppSettings yields null for a missing key, so an absent or empty setting falls back
			// to the fixed default.
			string text = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1926836)];
			if (string.IsNullOrEmpty(text))
			{
				text = StringTable.StringTable.GetString2(1926874);
			}
			// Lines are appended in a fixed order, each ending in Environment.NewLine. The
			// configured value is inserted only into the one line between two fragments.
			script.AppendLine(StringTable.StringTable.GetString2(223328));
			script.AppendLine(StringTable.StringTable.GetString2(529314));
			script.AppendLine(StringTable.StringTable.GetString2(230896));
			script.AppendLine(StringTable.StringTable.GetString2(231552));
			script.AppendLine(StringTable.StringTable.GetString2(231990));
			script.AppendLine(StringTable.StringTable.GetString2(232438));
			script.AppendLine(StringTable.StringTable.GetString2(349376) + text + StringTable.StringTable.GetString2(1927440));
			script.AppendLine(StringTable.StringTable.GetString2(1105246));
			script.AppendLine(StringTable.StringTable.GetString2(317490));
			script.AppendLine(StringTable.StringTable.GetString2(234210));
			script.AppendLine(StringTable.StringTable.GetString2(530068));
			script.AppendLine(StringTable.StringTable.GetString2(532022));
			script.AppendLine(StringTable.StringTable.GetString2(227874));
			script.AppendLine(StringTable.StringTable.GetString2(228290));
			script.AppendLine(StringTable.StringTable.GetString2(228758));
			script.AppendLine(StringTable.StringTable.GetString2(229226));
			script.AppendLine(StringTable.StringTable.GetString2(530768));
			script.AppendLine(StringTable.StringTable.GetString2(531150));
			script.AppendLine(StringTable.StringTable.GetString2(1927856));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientObj()
		{
			System.Text.StringBuilder html = new System.Text.StringBuilder();
			// Two fixed markup lines, returned in this order.
			html.AppendLine(StringTable.StringTable.GetString2(235314));
			html.AppendLine(StringTable.StringTable.GetString2(235544));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			// Empty name and empty builder: this provider supplies nothing for these two hooks.
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientJS4JS()
		{
			return new System.Text.StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			// Fixed type string looked up from the table.
			return StringTable.StringTable.GetString2(69820);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			// Results have three states: 1 when the control reports 1, 0 for any other reply, and
			// 2 when an exception occurs.
			AxIWEBOALib.AxDocEdit axDocEdit = null;
			int result;
			try
			{
				axDocEdit = new AxIWEBOALib.AxDocEdit();
				Form form = new Form();
				((System.ComponentModel.ISupportInitialize)axDocEdit).BeginInit();
				form.Controls.Add(axDocEdit);
				((System.ComponentModel.ISupportInitialize)axDocEdit).EndInit();
				if (axDocEdit.CheckUserPin(33, pin, StringTable.StringTable.GetString2(178462)) == 1)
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
				this.ShowLog(StringTable.StringTable.GetString2(1928192) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
				result = 2;
			}
			finally
			{
				// The control is disposed on every path, including after an exception.
				if (axDocEdit != null)
				{
					((System.ComponentModel.Component)(object)axDocEdit).Dispose();
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			// A missing serial is returned as an empty string. Exceptions are logged and then
			// rethrown to the caller.
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			string result;
			try
			{
				axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)axOcxToChen).BeginInit();
				Form form = new Form();
				form.Controls.Add(axOcxToChen);
				((System.ComponentModel.ISupportInitialize)axOcxToChen).EndInit();
				string deviceNum = axOcxToChen.ReadSerial(4);
				((System.ComponentModel.Component)(object)axOcxToChen).Dispose();
				if (deviceNum == null)
				{
					deviceNum = "";
				}
				result = deviceNum;
				return result;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1928226) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
				throw ex;
			}
			finally
			{
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNumWithLic(string license)
		{
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			string result;
			try
			{
				axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)axOcxToChen).BeginInit();
				Form form = new Form();
				form.Controls.Add(axOcxToChen);
				((System.ComponentModel.ISupportInitialize)axOcxToChen).EndInit();
				// Registers the supplied license with the control before the serial is read.
				axOcxToChen.XSAddAboutLicense(license);
				string text = axOcxToChen.ReadSerial(4);
				// Both null and empty results come back as an empty string.
				if (string.IsNullOrEmpty(text))
				{
					result = "";
					return result;
				}
				result = text;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1928226) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1926292) + ex.StackTrace);
				throw ex;
			}
			finally
			{
				// Unlike GetDeviceNum, disposal here runs in finally, after a successful read, an
				// empty result or a rethrown exception.
				if (axOcxToChen != null)
				{
					((System.ComponentModel.Component)(object)axOcxToChen).Dispose();
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			// Fixed value reported for every instance.
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComCertificateProvider()
		{
			// These two entries are the array GetProgID returns.
			this.progIds = new string[]
			{
				StringTable.StringTable.GetString2(113970),
				StringTable.StringTable.GetString2(238364)
			};
		}
	}
}
