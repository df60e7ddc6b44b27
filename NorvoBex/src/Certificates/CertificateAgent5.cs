/*
 * Wraps a COM signing component, created late-bound from a class ID kept in the string table,
 * behind the CommonCA contract so callers can read certificate fields, sign, verify, encrypt and
 * decrypt through one interface. CAInit creates the COM object. CertInit then sets it up and
 * stores a certificate context string, which the field readers and SignData pass back into their
 * COM calls, each invoked by name through reflection; CAClose drops both. Most operations catch
 * exceptions, log them and return an empty string, 0 or a fixed string instead of throwing. Other
 * members build client-side text from string-table entries and an application setting, and two
 * methods host ActiveX controls on a throwaway Form.
 */
using NorvoBex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;

namespace Certificates
{
	class CertificateAgent5 : NorvoBex.CommonCA
	{
		/// <summary>
		/// Late-bound COM instance, null before CAInit and after CAClose; every call on it goes
		/// through InvokeMember, so a wrong member name or argument count only shows up as an
		/// exception at run time.
		/// </summary>
		private object signer;
		/// <summary>
		/// Set only by CertInit from the COM object's return value; until then, and after CAClose,
		/// it is null and the field readers and SignData pass null to the COM object.
		/// </summary>
		private string certContext;
		/// <summary>
		/// Assigned two empty strings in the constructor and handed out by GetProgID as the same
		/// array instance, so a caller that writes into the returned array changes what later
		/// callers see.
		/// </summary>
		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Fixed constant; nothing else in this class reads it.
			return 181;
		}

		/// <summary>
		/// Returns 1 once the COM object exists, 0 if creation failed; the parameter d is not used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int d)
		{
			try
			{
				// A malformed GUID string throws FormatException, and a class that cannot be
				// instantiated throws from CreateInstance; both are logged and give 0, leaving
				// signer null.
				Type signerType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
				this.signer = Activator.CreateInstance(signerType);
				return 1;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1662296) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			this.signer = null;
			this.certContext = null;
		}

		/// <summary>
		/// The three parameters are not used; the certificate is whatever the COM object yields
		/// after this setup call.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int iCertOrder, string szCertCN, string szCertOU)
		{
			try
			{
				// The setup call's return is converted to string and discarded, so a null return
				// throws NullReferenceException, which is logged and makes CertInit return 0
				// without touching certContext.
				this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					StringTable.StringTable.GetString2(1662356)
				}).ToString();
				// The stored context feeds every later field read and SignData, so CertInit must
				// succeed before those calls give meaningful results.
				this.certContext = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), BindingFlags.InvokeMethod, null, this.signer, null).ToString();
				return 1;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1662920) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// GetCertSN, GetCertUnitName, GetCertValidDate and GetCertDN all call the same COM
				// member with the stored context and an integer selector, here 5 and elsewhere 2,
				// 4 and 1.
				return this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					this.certContext,
					5
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1662952) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				// The selector-2 field is split on '@', and the segment returned depends on the
				// check below.
				string subject = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					this.certContext,
					2
				}).ToString();
				string issuer = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), BindingFlags.InvokeMethod, null, this.signer, null).ToString();
				// When the uppercased result of the second COM call contains the marker, the third
				// '@' segment is returned, otherwise the second; for "a@b@c" that is "c" or "b",
				// while a value with too few segments throws IndexOutOfRangeException and yields
				// "".
				if (issuer.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
				{
					return subject.Split(new char[]
					{
						'@'
					})[2];
				}
				return subject.Split(new char[]
				{
					'@'
				})[1];
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1662988) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				return this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					this.certContext,
					4
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1663026) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string szCertSN)
		{
			try
			{
				// szCertSN is ignored; the result always comes from the stored context with
				// selector 1.
				return this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					this.certContext,
					1
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1663066) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				// Returns null, not "", when CertInit has not succeeded or CAClose ran.
				return this.certContext;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1663106) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string szData, short iSignAlg)
		{
			try
			{
				// iSignAlg is not used; the data and stored context go in with the constants 0 and
				// 1, and on failure the log entry includes the data being signed.
				return this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					szData,
					this.certContext,
					0,
					1
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1663148) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + szData);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string szCert, string szData, string sougenSign, short iSignMode, string scgenSign, short iHashMode, short iSignAlg)
		{
			try
			{
				// Only szCert and sougenSign reach the COM call; szData, scgenSign and the three
				// mode arguments are ignored. Convert.ToBoolean maps the result, and a false
				// result or any exception yields the same string-table entry.
				bool verified = Convert.ToBoolean(this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					szCert,
					sougenSign,
					0
				}));
				if (verified)
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1663174) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + szCert + StringTable.StringTable.GetString2(94774) + szData + StringTable.StringTable.GetString2(94796) + sougenSign);
			}
			return StringTable.StringTable.GetString2(69826);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string szCert, string szData, string sougenSign)
		{
			try
			{
				// Creates the COM object on demand, so this method works without a prior CAInit
				// and leaves the object in place for later calls.
				if (this.signer == null)
				{
					Type signerType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(104796)));
					this.signer = Activator.CreateInstance(signerType);
				}
				// The setting comes from the application config; a missing key yields null, which
				// is passed as is to the same setup member CertInit uses.
				string value = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1663200)];
				this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					value
				});
				object verifyResult = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					szCert,
					sougenSign,
					0
				});
				// Note the mapping here: a true result returns the entry DataVerify returns for
				// false, while an empty result, a false result or an exception returns the entry
				// DataVerify returns for true. A null result throws on ToString and ends in the
				// catch.
				if (!string.IsNullOrEmpty(verifyResult.ToString()))
				{
					if (Convert.ToBoolean(verifyResult))
					{
						return StringTable.StringTable.GetString2(69826);
					}
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1663228) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return StringTable.StringTable.GetString2(11324);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				// The same no-argument member supplies the fallback certificate in GetEncryptSK.
				return this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), BindingFlags.InvokeMethod, null, this.signer, null).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1663260) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string szData, string szCertPath)
		{
			string result;
			// File.Exists and ReadAllText sit outside any try, so an I/O error while reading
			// throws to the caller instead of returning "".
			if (File.Exists(szCertPath))
			{
				this.ShowLog(StringTable.StringTable.GetString2(1663302));
				// Five string-table substrings are stripped from the file text before it is passed
				// as the certificate argument.
				string certText = File.ReadAllText(szCertPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), BindingFlags.InvokeMethod, null, this.signer, new object[]
					{
						szData,
						certText,
						0
					}).ToString();
					return result;
				}
				catch (Exception ex)
				{
					this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1663334) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
					result = "";
					return result;
				}
			}
			// Without a readable file path, the certificate comes from the COM object instead;
			// both branches call the same encrypt member with data, certificate text and 0.
			this.ShowLog(StringTable.StringTable.GetString2(1663368));
			try
			{
				string encryptCert = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), BindingFlags.InvokeMethod, null, this.signer, null).ToString();
				result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					szData,
					encryptCert,
					0
				}).ToString();
				return result;
			}
			catch (Exception ex2)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1663400) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex2.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string szData)
		{
			try
			{
				// Decrypts with the COM object's current state and the constant 0; failures are
				// logged and give "".
				return this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					szData,
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1663434) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// Same setting key as DataVerifyOnServer; a missing or empty value falls back to the
			// argument CertInit passes to the setup member.
			string value = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1663200)];
			if (string.IsNullOrEmpty(value))
			{
				value = StringTable.StringTable.GetString2(1662356);
			}
			// The chosen value is concatenated verbatim into four of the emitted lines, twice each
			// in two of them; all other lines are fixed string-table entries.
			script.AppendLine(StringTable.StringTable.GetString2(1109814) + value + StringTable.StringTable.GetString2(1663464));
			script.AppendLine(StringTable.StringTable.GetString2(1663590));
			script.AppendLine(StringTable.StringTable.GetString2(546806));
			script.AppendLine(StringTable.StringTable.GetString2(1031732));
			script.AppendLine(StringTable.StringTable.GetString2(1032076));
			script.AppendLine(StringTable.StringTable.GetString2(1452288) + value + StringTable.StringTable.GetString2(1601176) + value + StringTable.StringTable.GetString2(1601334));
			script.AppendLine(StringTable.StringTable.GetString2(121136));
			script.AppendLine(StringTable.StringTable.GetString2(1663992));
			script.AppendLine(StringTable.StringTable.GetString2(1452956) + value + StringTable.StringTable.GetString2(1601176) + value + StringTable.StringTable.GetString2(1601682));
			script.AppendLine(StringTable.StringTable.GetString2(268398));
			script.AppendLine(StringTable.StringTable.GetString2(122220));
			script.AppendLine(StringTable.StringTable.GetString2(1664346));
			script.AppendLine(StringTable.StringTable.GetString2(1664678));
			script.AppendLine(StringTable.StringTable.GetString2(1034834) + value + StringTable.StringTable.GetString2(1665062));
			script.AppendLine(StringTable.StringTable.GetString2(1087586));
			script.AppendLine(StringTable.StringTable.GetString2(1665314));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Two fixed lines; no configuration or instance state affects the output.
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(554006));
			html.AppendLine(StringTable.StringTable.GetString2(1665612));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Empty builder and empty name mean this agent supplies nothing for these two hooks.
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			try
			{
				// The control is added to a new Form between BeginInit and EndInit so it is
				// initialised inside a container before CheckUserPin is called; the form is never
				// shown.
				AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
				Form form = new Form();
				((ISupportInitialize)axDocEdit).BeginInit();
				form.Controls.Add(axDocEdit);
				((ISupportInitialize)axDocEdit).EndInit();
				// Returns 1 only when the control reports 1, otherwise 0; an exception is reported
				// through ShowLog and gives 2, so callers can tell a failed check from an error.
				if (axDocEdit.CheckUserPin(19, pin, StringTable.StringTable.GetString2(884852)) == 1)
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1665818) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			return 2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			// Fixed constant independent of the loaded certificate.
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// A new dictionary is built on each call, so callers may modify the returned instance
			// without affecting later calls.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(1665852)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(1668664)
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNumWithLic(string License)
		{
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			string result;
			try
			{
				// The license must be applied before ReadSerial; a null or empty serial and any
				// exception both return "", and the finally block only clears the local reference.
				axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				((ISupportInitialize)axOcxToChen).BeginInit();
				Form form = new Form();
				form.Controls.Add(axOcxToChen);
				((ISupportInitialize)axOcxToChen).EndInit();
				axOcxToChen.XSAddAboutLicense(License);
				string serial = axOcxToChen.ReadSerial(4);
				if (string.IsNullOrEmpty(serial))
				{
					result = "";
					return result;
				}
				result = serial;
				return result;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1672572) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1662328) + ex.StackTrace);
			}
			finally
			{
				axOcxToChen = null;
			}
			result = "";
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateAgent5()
		{
			this.progIds = new string[] { "", "" };
		}
	}
}
