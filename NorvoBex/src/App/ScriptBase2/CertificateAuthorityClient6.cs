/*
 * Adapts a set of COM cryptography components to the NorvoBex.CommonCA contract. CAInit creates
 * three late-bound COM objects by CLSID (signer, verifier, encryptor) and a hosted ActiveX decrypt
 * control, and other calls reach them through Type.InvokeMember with member names looked up in
 * StringTable. Certificate reads and signing go through SignerComponent, verification through
 * VerifierComponent, secret-key wrapping through EncryptorComponent and unwrapping through
 * DecryptControl. CAInit is expected to run first: SignData, DataVerify, DataVerifyOnServer and
 * GetCertConext recreate a null component themselves, while the other getters hit a null reference
 * inside their try and return their failure value. Separate methods build ActiveX controls on a
 * throwaway Form for PIN checks and device serial reads.
 */
using CaContracts;
using NorvoBex;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows.Forms;
using CryptoComponentHost = NorvoBex.CFCA.Form1;

namespace App.ScriptBase2
{
	/// <summary>
	/// Instance state is the component fields filled by CAInit and cleared by CAClose, plus the
	/// progIds array fixed in the constructor.
	/// </summary>
	internal class CertificateAuthorityClient6 : NorvoBex.CommonCA
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			// Returns the constructor's array itself, not a copy, so a caller that writes into it
			// changes what later calls see.
			return this.progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int certType)
		{
			try
			{
				// Each CLSID string is parsed into a Guid and resolved through the registry; a
				// malformed string throws FormatException and an unregistered class makes
				// CreateInstance throw, both ending in the catch with 0 returned.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866356)));
				this.SignerComponent = Activator.CreateInstance(typeFromCLSID);
				Type typeFromCLSID2 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866462)));
				this.VerifierComponent = Activator.CreateInstance(typeFromCLSID2);
				Type typeFromCLSID3 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866572)));
				this.EncryptorComponent = Activator.CreateInstance(typeFromCLSID3);
				// DecryptControl is the control hosted inside this form instance, so the form is
				// kept in componentHost for as long as DecryptControl is used.
				this.componentHost = new CryptoComponentHost();
				this.DecryptControl = this.componentHost.axDeCryptAx1;
				return 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(883874) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only the references are dropped, with no explicit COM release; componentHost stays
			// set. Afterwards, getters that do not recreate their component fail inside their try
			// and return an empty string or 0.
			this.SignerComponent = null;
			this.VerifierComponent = null;
			this.EncryptorComponent = null;
			this.DecryptControl = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int type, string path, string pwd)
		{
			try
			{
				// Success depends solely on the parameterless signer member returning a non-empty
				// string; a null return makes ToString throw, which is logged and yields 0.
				if (this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105242), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[0]).ToString() != "")
				{
					return 1;
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(883902) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// The signer member 104928 is called with 1 before the read, as in GetCertConext;
				// GetCertEncrypt calls the same member with 2, so the argument is set again on
				// every call instead of being left over from an earlier one.
				this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(104928), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[]
				{
					1
				});
				return this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(104982), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(883930) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				// Reads straight from the signer without the 104928 call that GetCertSN makes
				// first.
				return this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105038), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(883962) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				return this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105108), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(883996) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string type)
		{
			try
			{
				return this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105182), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(884032) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				// Recreates the signer from the same CLSID as CAInit, so this method also works
				// before CAInit or after CAClose.
				if (this.SignerComponent == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866356)));
					this.SignerComponent = Activator.CreateInstance(typeFromCLSID);
				}
				this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(104928), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[]
				{
					1
				});
				// Same member as GetCertEncrypt; only the argument to the preceding 104928 call
				// differs (1 here, 2 there).
				return this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(552046), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(884068) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string content, short algorithm)
		{
			try
			{
				if (this.SignerComponent == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866356)));
					this.SignerComponent = Activator.CreateInstance(typeFromCLSID);
				}
				// content and algorithm are passed in that order as a string and a boxed short; if
				// the COM member rejects them, the exception is logged and an empty string is
				// returned.
				return this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105314), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[]
				{
					content,
					algorithm
				}).ToString();
			}
			catch (Exception ex)
			{
				// The log line ends with the full content that was being signed.
				this.ShowLog(StringTable.StringTable.GetString2(884106) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + content);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string cert, string signValueBase64String, string content, short cert_type, string strDnCn, short isRootHash, short dataFormat)
		{
			try
			{
				if (this.VerifierComponent == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866462)));
					this.VerifierComponent = Activator.CreateInstance(typeFromCLSID);
				}
				// All seven arguments are passed through in declaration order, and the verifier's
				// result is returned as its string form, unmapped.
				return this.VerifierComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105358), System.Reflection.BindingFlags.InvokeMethod, null, this.VerifierComponent, new object[]
				{
					cert,
					signValueBase64String,
					content,
					cert_type,
					strDnCn,
					isRootHash,
					dataFormat
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(884128) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + cert + StringTable.StringTable.GetString2(94774) + signValueBase64String + StringTable.StringTable.GetString2(94796) + content);
				// On failure, returns table entry 69826, the same value DataVerifyOnServer gives
				// when the verifier's result equals entry 11324.
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string cert, string signValueBase64String, string content)
		{
			try
			{
				if (this.VerifierComponent == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(866462)));
					this.VerifierComponent = Activator.CreateInstance(typeFromCLSID);
				}
				// Calls the same verifier member as DataVerify with fixed values: cert_type 0,
				// empty strDnCn, isRootHash 0 and dataFormat 1. The explicit casts make the
				// constants box as Int16, matching the short parameters DataVerify passes.
				object verifyResult = this.VerifierComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105358), System.Reflection.BindingFlags.InvokeMethod, null, this.VerifierComponent, new object[]
				{
					cert,
					signValueBase64String,
					content,
					(short)0,
					"",
					(short)0,
					(short)1
				}).ToString();
				// A result equal to table entry 11324 maps to entry 69826, and any other result
				// maps to 11324. Example: a verifier string equal to entry 11324 returns 69826,
				// and an empty string returns 11324.
				if (verifyResult != null && Convert.ToString(verifyResult) == StringTable.StringTable.GetString2(11324))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				// Unlike the other methods, this path logs through WriteLog at Error level and
				// then falls through to return entry 11324.
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(884150) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			return StringTable.StringTable.GetString2(11324);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				// Argument 2 here versus 1 in GetCertConext is the only difference between the two
				// reads.
				this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(104928), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[]
				{
					2
				});
				return this.SignerComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(552046), System.Reflection.BindingFlags.InvokeMethod, null, this.SignerComponent, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(884178) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string pwd, string cerpath)
		{
			// Two branches: an existing file at cerpath goes with pwd to one encryptor member.
			// Otherwise a different member takes only pwd, and its result passes through the
			// decrypt control to get certificate text, which WriteCertFile saves.
			string encryptedSK = "";
			if (File.Exists(cerpath))
			{
				this.ShowLog(StringTable.StringTable.GetString2(867062));
				try
				{
					encryptedSK = this.EncryptorComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(265664), System.Reflection.BindingFlags.InvokeMethod, null, this.EncryptorComponent, new object[]
					{
						pwd,
						cerpath
					}).ToString();
				}
				catch (Exception ex)
				{
					this.ShowLog(StringTable.StringTable.GetString2(884216) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
					return "";
				}
			}
			else
			{
				this.ShowLog(StringTable.StringTable.GetString2(867120));
				// This call sits outside any try, so an encryptor failure or a null result
				// propagates to the caller instead of producing an empty string.
				encryptedSK = this.EncryptorComponent.GetType().InvokeMember(StringTable.StringTable.GetString2(105716), System.Reflection.BindingFlags.InvokeMethod, null, this.EncryptorComponent, new object[]
				{
					pwd
				}).ToString();
				try
				{
					// If extracting or saving the certificate throws, the encryptedSK already
					// obtained is dropped and an empty string is returned.
					string certFromTwiceEncryptedSK = this.DecryptControl.GetCertFromTwiceEncryptedSK(encryptedSK);
					this.WriteCertFile(certFromTwiceEncryptedSK);
				}
				catch (Exception ex2)
				{
					this.ShowLog(StringTable.StringTable.GetString2(884246) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex2.StackTrace);
					return "";
				}
			}
			return encryptedSK;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string text)
		{
			try
			{
				// Unwrapping goes through the hosted decrypt control rather than a late-bound COM
				// object.
				return this.DecryptControl.GetDeCryptSK(text);
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(210930) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Builds script text from sixteen table entries, one per line, in a fixed order; each
			// call returns a fresh builder.
			return new StringBuilder().AppendLine(StringTable.StringTable.GetString2(199042)).AppendLine(StringTable.StringTable.GetString2(271666)).AppendLine(StringTable.StringTable.GetString2(278404)).AppendLine(StringTable.StringTable.GetString2(272748)).AppendLine(StringTable.StringTable.GetString2(273186)).AppendLine(StringTable.StringTable.GetString2(262946)).AppendLine(StringTable.StringTable.GetString2(273630)).AppendLine(StringTable.StringTable.GetString2(274082)).AppendLine(StringTable.StringTable.GetString2(274422)).AppendLine(StringTable.StringTable.GetString2(268398)).AppendLine(StringTable.StringTable.GetString2(274794)).AppendLine(StringTable.StringTable.GetString2(268986)).AppendLine(StringTable.StringTable.GetString2(269392)).AppendLine(StringTable.StringTable.GetString2(269676)).AppendLine(StringTable.StringTable.GetString2(269996)).AppendLine(StringTable.StringTable.GetString2(884276));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Same pattern as EpClientJS, with five entries.
			return new StringBuilder().AppendLine(StringTable.StringTable.GetString2(275236)).AppendLine(StringTable.StringTable.GetString2(275464)).AppendLine(StringTable.StringTable.GetString2(275688)).AppendLine(StringTable.StringTable.GetString2(275910)).AppendLine(StringTable.StringTable.GetString2(265148));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			// Returns a single table entry, fixed for this class.
			return StringTable.StringTable.GetString2(69820);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteCertFile(string strData)
		{
			string certDir = "";
			try
			{
				// First tries a folder under the executable's startup directory. If that throws,
				// it falls back to a path mapped through the current HTTP request, which throws
				// when there is no HttpContext.
				certDir = Application.StartupPath + StringTable.StringTable.GetString2(80438);
				if (!Directory.Exists(certDir))
				{
					Directory.CreateDirectory(certDir);
				}
			}
			catch (Exception)
			{
				certDir = HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(12050));
				if (!Directory.Exists(certDir))
				{
					Directory.CreateDirectory(certDir);
				}
			}
			// The file name is joined to the folder by plain string concatenation rather than
			// Path.Combine.
			string path = certDir + StringTable.StringTable.GetString2(279530);
			try
			{
				// Deleting first lets the Append-mode open below start from an empty file. If the
				// delete fails, only a message is logged, and the new bytes are appended after the
				// old content.
				if (File.Exists(path))
				{
					File.Delete(path);
				}
			}
			catch (Exception)
			{
				this.ShowLog(StringTable.StringTable.GetString2(83676));
			}
			FileStream fileStream = File.Open(path, FileMode.Append, FileAccess.Write);
			// Encoding.UTF8.GetBytes emits no byte-order mark, so the file holds only the text's
			// bytes.
			byte[] dataBytes = Encoding.UTF8.GetBytes(strData);
			fileStream.Write(dataBytes, 0, dataBytes.Length);
			fileStream.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			try
			{
				AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
				Form hostForm = new Form();
				((ISupportInitialize)axDocEdit).BeginInit();
				hostForm.Controls.Add(axDocEdit);
				((ISupportInitialize)axDocEdit).EndInit();
				// The control is added to a new Form between BeginInit and EndInit so that its
				// ActiveX instance exists before the call. Only a first result of 2 triggers a
				// second check with first argument 19 and another entry. Example: a first result
				// of 0 returns 0, and a first result of 2 returns whatever the second call gives.
				int pinResult = axDocEdit.CheckUserPin(1, pin, StringTable.StringTable.GetString2(265358));
				if (pinResult == 2)
				{
					pinResult = axDocEdit.CheckUserPin(19, pin, StringTable.StringTable.GetString2(884852));
				}
				return pinResult;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(884916) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
			}
			// An exception also yields 2, the same value that triggers the retry above.
			return 2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			Form hostForm = null;
			try
			{
				axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				((ISupportInitialize)axOcxToChen).BeginInit();
				hostForm = new Form();
				hostForm.Controls.Add(axOcxToChen);
				((ISupportInitialize)axOcxToChen).EndInit();
				// Reads with argument 4, and a null result is turned into an empty string.
				string deviceNum = axOcxToChen.ReadSerial(4);
				((Component)axOcxToChen).Dispose();
				if (deviceNum == null)
				{
					deviceNum = "";
				}
				return deviceNum;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(884946) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(210956) + ex.StackTrace);
				// Rethrows after logging; because it uses throw ex, the stack trace callers see
				// starts at this line.
				throw ex;
			}
			finally
			{
				// The host form is closed on success and on failure alike.
				if (hostForm != null)
				{
					hostForm.Close();
				}
				if (axOcxToChen != null)
				{
					((Component)axOcxToChen).Dispose();
				}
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
				((ISupportInitialize)axOcxToChen).BeginInit();
				Form form = new Form();
				form.Controls.Add(axOcxToChen);
				((ISupportInitialize)axOcxToChen).EndInit();
				try
				{
					// A failure to apply the license is swallowed, so the serial read still runs.
					axOcxToChen.XSAddAboutLicense(license);
				}
				catch (Exception)
				{
				}
				string text = axOcxToChen.ReadSerial(4);
				((Component)axOcxToChen).Dispose();
				if (text == null)
				{
					text = "";
				}
				result = text;
			}
			catch (Exception ex)
			{
				// Failures are rethrown without logging, unlike GetDeviceNum.
				throw ex;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Returns a new dictionary on each call, holding three fixed key/value pairs from the
			// table.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(884974)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(887546)
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateAuthorityClient6()
		{
			// The two program identifiers returned by GetProgID are fixed here once per instance.
			this.progIds = new string[]
			{
				StringTable.StringTable.GetString2(554286),
				StringTable.StringTable.GetString2(415376)
			};
		}

		/// <summary>
		/// Late-bound signer used by the certificate getters and SignData; set by CAInit, or
		/// created on demand by GetCertConext and SignData.
		/// </summary>
		protected object SignerComponent;

		/// <summary>
		/// Late-bound verifier shared by DataVerify and DataVerifyOnServer, both of which recreate
		/// it when null.
		/// </summary>
		protected object VerifierComponent;

		/// <summary>
		/// Used only by GetEncryptSK and never recreated there, so it needs CAInit to have run.
		/// </summary>
		protected object EncryptorComponent;

		/// <summary>
		/// Taken from componentHost rather than created on its own, and used by GetEncryptSK and
		/// GetDecryptSK.
		/// </summary>
		protected AxDECRYPTAXLib.AxDeCryptAx DecryptControl;

		/// <summary>
		/// Keeps the form that hosts DecryptControl alive; CAClose leaves this reference in place.
		/// </summary>
		private CryptoComponentHost componentHost;

		private string[] progIds;
	}
}
