/*
 * Wraps a COM component, created from a CLSID in the string table, behind the CommonCA interface,
 * calling its members late-bound through reflection with member names also taken from the string
 * table. CAInit creates the shared instance in comClient, and CertInit then stores a device
 * identifier and certificate text that the query, signing, verification and key-encryption methods
 * reuse, so both must run first. Signing and decryption go through EnsureLoggedIn, which can show
 * a PIN dialog. Most methods catch exceptions, log them and return a failure value such as 0 or an
 * empty string. The remaining members return fixed values or build script text from string-table
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using NorvoBex;
using System.Reflection;
using System.Windows.Forms;
using System.Web;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Security.Certificates2 {
	internal class CertificateAgent5 : NorvoBex.CommonCA {
		/// <summary>
		/// Device identifier read in CertInit and passed as the first argument to the certificate,
		/// sign, verify, login and key calls. The constructor sets it to an empty string.
		/// </summary>
		private string deviceId;

		/// <summary>
		/// COM instance created by CAInit and released by CAClose. All late-bound calls except
		/// those in CheckUserPin and GetDeviceNum go through it, and with it null those calls throw
		/// inside their handlers.
		/// </summary>
		private object comClient;

		/// <summary>
		/// Certificate text fetched with argument 1, in CertInit or later by EnsureCertContent. The
		/// field-extraction calls pass it back to the component.
		/// </summary>
		private string certContent;

		private string[] progIds;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override int CAType()
		{
			// Fixed type code this agent reports to callers.
			return 232;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string[] GetProgID()
		{
			// Returns the array built in the constructor, not a copy, so changes a caller makes to
			// it persist in this instance.
			return this.progIds;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override int CAInit(int mode)
		{
			try
			{
				// Type.GetTypeFromCLSID resolves the registered COM class, and
				// Activator.CreateInstance throws if it cannot be created. That exception is
				// logged and turned into 0.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3151174)));
				object instance = Activator.CreateInstance(typeFromCLSID);
				this.comClient = instance;
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162446) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				return 0;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override void CAClose()
		{
			// Only drops the reference. CAInit must run again before any method that uses
			// comClient.
			this.comClient = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override int CertInit(int mode, string filter, string option)
		{
			try
			{
				// An empty identifier means there is no device, and CertInit then returns 0
				// without fetching the certificate. A null result would throw on ToString and also
				// end in 0.
				this.deviceId = this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151310), BindingFlags.InvokeMethod, null, this.comClient, null).ToString();
				if (string.IsNullOrEmpty(this.deviceId))
				{
					return 0;
				}
				// Fetches the certificate text for this device with argument 1. GetCertEncrypt
				// calls the same member with 0 and does not store the result.
				this.certContent = this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151334), BindingFlags.InvokeMethod, null, this.comClient, new object[2]
				{
					this.deviceId,
					1
				}).ToString();
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162514) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				return 0;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private bool EnsureCertContent(string content)
		{
			// Callers pass certContent itself. Non-empty text returns true at once. Otherwise the
			// certificate is fetched again, and the field is replaced only when the new text is
			// non-empty, so a failed fetch leaves it unchanged and returns false.
			if (string.IsNullOrEmpty(content))
			{
				content = this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151334), BindingFlags.InvokeMethod, null, this.comClient, new object[2]
				{
					this.deviceId,
					1
				}).ToString();
				if (!string.IsNullOrEmpty(content))
				{
					this.certContent = content;
					return true;
				}
				return false;
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string GetCertSN()
		{
			try
			{
				if (this.EnsureCertContent(this.certContent))
				{
					// One component member extracts a value from the certificate text, with the
					// integer choosing which one. This method passes 2, and GetCertUnitName,
					// GetCertValidDate and GetCertDN pass 49, 6 and 33.
					return this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151392), BindingFlags.InvokeMethod, null, this.comClient, new object[2]
					{
						this.certContent,
						2
					}).ToString();
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162550) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string GetCertUnitName()
		{
			try
			{
				if (this.EnsureCertContent(this.certContent))
				{
					return this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151392), BindingFlags.InvokeMethod, null, this.comClient, new object[2]
					{
						this.certContent,
						49
					}).ToString();
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162590) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string GetCertValidDate()
		{
			try
			{
				if (this.EnsureCertContent(this.certContent))
				{
					return this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151392), BindingFlags.InvokeMethod, null, this.comClient, new object[2]
					{
						this.certContent,
						6
					}).ToString();
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162632) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string GetCertDN(string field)
		{
			try
			{
				if (this.EnsureCertContent(this.certContent))
				{
					return this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151392), BindingFlags.InvokeMethod, null, this.comClient, new object[2]
					{
						this.certContent,
						33
					}).ToString();
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162676) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string GetCertConext()
		{
			try
			{
				// Returns the cached text, or the freshly fetched text when the cache was empty.
				// If neither is available it returns an empty string.
				if (this.EnsureCertContent(this.certContent))
				{
					return this.certContent;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162720) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string SignData(string data, short mode)
		{
			try
			{
				// When EnsureLoggedIn returns false, the caller gets an empty string and the
				// component is not asked to sign.
				if (this.EnsureLoggedIn())
				{
					// The component receives only the device identifier and the data, and its
					// result is returned as text.
					return this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151620), BindingFlags.InvokeMethod, null, this.comClient, new object[2]
					{
						this.deviceId,
						data
					}).ToString();
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162766) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + data);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		private bool EnsureLoggedIn()
		{
			// The component reports whether the device is already logged in, and Convert.ToBoolean
			// turns that result into a bool. A true result skips the PIN prompt.
			if (Convert.ToBoolean(this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151664), BindingFlags.InvokeMethod, null, this.comClient, new object[1]
			{
				this.deviceId
			})))
			{
				return true;
			}
			// Shows a modal PIN dialog and reads the entered PIN after it closes. The dialog is
			// created on whatever thread calls this method.
			PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
			pinDialog.ShowDialog();
			string pin = pinDialog.GetPin();
			// Login succeeds when the component's text result equals string-table entry 69826, the
			// same success value that DataVerify and CheckUserPin compare against.
			if (this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151696), BindingFlags.InvokeMethod, null, this.comClient, new object[2]
			{
				this.deviceId,
				pin
			}).ToString() == StringTable.StringTable.GetString2(69826))
			{
				return true;
			}
			// A failed login shows a message box and returns false, so SignData and GetDecryptSK
			// return empty strings.
			MessageBox.Show(StringTable.StringTable.GetString2(3151732));
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string DataVerify(string data, string cert, string signedData, short mode, string extra, short option1, short option2)
		{
			try
			{
				// The verify result is compared with entry 69826. A match returns entry 11324. Any
				// other result, or an exception, returns entry 69826 itself, so the meaning of the
				// return value is reversed from the component's.
				if (this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151758), BindingFlags.InvokeMethod, null, this.comClient, new object[3]
				{
					this.deviceId,
					data,
					signedData
				}).ToString() == StringTable.StringTable.GetString2(69826))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162796) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + data + StringTable.StringTable.GetString2(94774) + cert + StringTable.StringTable.GetString2(94796) + signedData);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string DataVerifyOnServer(string data, string cert, string signedData)
		{
			// Returns the same fixed entry without contacting the component.
			return StringTable.StringTable.GetString2(69826);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string GetCertEncrypt()
		{
			try
			{
				// Same member as CertInit but with argument 0. The result is not cached, and each
				// call goes to the component.
				return this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151334), BindingFlags.InvokeMethod, null, this.comClient, new object[2]
				{
					this.deviceId,
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162826) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string GetEncryptSK(string data, string certPath)
		{
			List<string> chunks = new List<string>();
			// Only data longer than 200 characters is split. For example, 450 characters becomes
			// pieces of 200, 200 and 50, and each piece is encrypted separately.
			if (data.Length > 200)
			{
				string chunk = "";
				int i;
				// The loop takes every full 200-character piece, and the line after it adds the
				// remainder. When the length is an exact multiple of 200, such as 400, there is
				// no remainder and no third piece is added.
				for (i = 0; i < data.Length / 200; i++)
				{
					chunk = data.Substring(i * 200, 200);
					chunks.Add(chunk);
				}
				if (i * 200 < data.Length)
				{
					chunk = data.Substring(i * 200, data.Length - i * 200);
					chunks.Add(chunk);
				}
			}
			else
			{
				// Data of 200 characters or fewer, including an empty string, goes to the
				// component as a single piece.
				chunks.Add(data);
			}
			string encryptedSK = "";
			string result;
			// When certPath names an existing file, pieces are encrypted against that file's
			// certificate text. Otherwise a different member is used that takes deviceId and the
			// argument 0 instead of certificate text.
			if (File.Exists(certPath))
			{
				ShowLog(StringTable.StringTable.GetString2(3162872));
				// Four string-table substrings are removed from the file text, and only what
				// remains is passed to the component.
				string certConext = File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				certConext = certConext.Replace(StringTable.StringTable.GetString2(80340), "");
				certConext = certConext.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					foreach (string piece in chunks)
					{
						// A string array is stored in an object array variable through array
						// covariance, which InvokeMember accepts as its argument list.
						object[] args = new string[2]
						{
							piece,
							certConext
						};
						// Each encrypted piece is followed by separator entry 1210556, and
						// GetDecryptSK splits on the same entry. TrimEnd('★') removes trailing
						// star characters from the joined result.
						encryptedSK = encryptedSK + this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3151888), BindingFlags.InvokeMethod, null, this.comClient, args).ToString() + StringTable.StringTable.GetString2(1210556);
					}
					return encryptedSK.TrimEnd('★');
				}
				catch (Exception ex)
				{
					WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162908) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
					return "";
				}
				finally
				{
					// Runs after the file branch on both success and failure, deleting a fixed
					// file under the application's startup directory.
					File.Delete(Application.StartupPath + StringTable.StringTable.GetString2(3151966));
				}
			}
			ShowLog(StringTable.StringTable.GetString2(3162946));
			try
			{
				foreach (string piece in chunks)
				{
					object[] args2 = new object[3]
					{
						this.deviceId,
						piece,
						0
					};
					// The pieces are processed in order, so the joined output keeps the same piece
					// order that GetDecryptSK relies on.
					encryptedSK = encryptedSK + this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3152018), BindingFlags.InvokeMethod, null, this.comClient, args2).ToString() + StringTable.StringTable.GetString2(1210556);
				}
				return encryptedSK.TrimEnd('★');
			}
			catch (Exception ex2)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3162982) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex2.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string GetDecryptSK(string data)
		{
			string decryptedPiece = "";
			string decryptedSK = "";
			string result;
			try
			{
				// Decryption needs a logged-in device, and a failed login returns an empty string
				// without sending any pieces.
				if (this.EnsureLoggedIn())
				{
					// StringSplitOptions.None keeps empty segments, so any empty text between or
					// after separators is still sent to the component as its own piece.
					string[] pieces = data.Split(new string[1]
					{
						StringTable.StringTable.GetString2(1210556)
					}, StringSplitOptions.None);
					foreach (string piece in pieces)
					{
						object[] args = new object[3]
						{
							this.deviceId,
							piece,
							0
						};
						decryptedPiece = this.comClient.GetType().InvokeMember(StringTable.StringTable.GetString2(3152092), BindingFlags.InvokeMethod, null, this.comClient, args).ToString();
						// Decrypted pieces are joined in order, which reverses the splitting in
						// GetEncryptSK. For example, three encrypted pieces give three decrypted
						// strings concatenated into one.
						decryptedSK += decryptedPiece;
					}
					return decryptedSK;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3163020) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override StringBuilder EpClientJS()
		{
			string appPath = "";
			// HttpContext.Current is null outside a web request, and appPath then stays empty.
			// Inside a request, the path gets the current millisecond (0 to 999) between two
			// string-table pieces.
			if (HttpContext.Current != null)
			{
				appPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond + StringTable.StringTable.GetString2(143346);
			}
			StringBuilder script = new StringBuilder();
			// Script lines are appended in a fixed order from string-table entries, and only the
			// last one includes appPath.
			script.AppendLine(StringTable.StringTable.GetString2(3152200));
			script.AppendLine(StringTable.StringTable.GetString2(3152360));
			script.AppendLine(StringTable.StringTable.GetString2(3152832));
			script.AppendLine(StringTable.StringTable.GetString2(3153248));
			script.AppendLine(StringTable.StringTable.GetString2(3153662));
			script.AppendLine(StringTable.StringTable.GetString2(3153978));
			script.AppendLine(StringTable.StringTable.GetString2(3163054));
			script.AppendLine(StringTable.StringTable.GetString2(3154720));
			script.AppendLine(StringTable.StringTable.GetString2(3163402));
			script.AppendLine(StringTable.StringTable.GetString2(3155526));
			script.AppendLine(StringTable.StringTable.GetString2(3155940));
			script.AppendLine(StringTable.StringTable.GetString2(3156392));
			script.AppendLine(StringTable.StringTable.GetString2(3156752));
			script.AppendLine(StringTable.StringTable.GetString2(3157946));
			script.AppendLine(StringTable.StringTable.GetString2(3158728));
			script.AppendLine(StringTable.StringTable.GetString2(3158968));
			script.AppendLine(StringTable.StringTable.GetString2(3159366) + appPath + StringTable.StringTable.GetString2(3159516));
			return script;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			// Builds two fixed lines of client markup from the string table.
			script.AppendLine(StringTable.StringTable.GetString2(2010510));
			script.AppendLine(StringTable.StringTable.GetString2(3159876));
			return script;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string EpClientAxdName()
		{
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
			// Unlike EpClientJS, this reads HttpContext.Current without a null check, so it needs
			// an active web request.
			string appPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(188912);
			script.AppendLine(StringTable.StringTable.GetString2(188918) + appPath + StringTable.StringTable.GetString2(3160082));
			return script;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override int CheckUserPin(string pin)
		{
			try
			{
				// Creates its own COM instance instead of using comClient, so it works without
				// CAInit or CertInit. It does not change deviceId.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3151174)));
				object comInstance = Activator.CreateInstance(typeFromCLSID);
				string keyId = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(3151310), BindingFlags.InvokeMethod, null, comInstance, null).ToString();
				if (string.IsNullOrEmpty(keyId))
				{
					return 0;
				}
				// Tries the login member with the given PIN and shows no dialog. It returns 1 only
				// when the result equals entry 69826, and 0 for an empty device identifier, a
				// mismatch or an exception.
				if (comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(3151696), BindingFlags.InvokeMethod, null, comInstance, new object[2]
				{
					keyId,
					pin
				}).ToString().Equals(StringTable.StringTable.GetString2(69826)))
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3163020) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				return 0;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override string GetDeviceNum()
		{
			try
			{
				// Also uses a separate COM instance and only reads the device identifier. It
				// returns an empty string when there is none or when the call fails.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(3151174)));
				object comInstance = Activator.CreateInstance(typeFromCLSID);
				string deviceNum = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(3151310), BindingFlags.InvokeMethod, null, comInstance, null).ToString();
				if (string.IsNullOrEmpty(deviceNum))
				{
					return "";
				}
				return deviceNum;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(3163700) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(3162482) + ex.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override int GetCerType()
		{
			return 2;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override Dictionary<string, string> T_SignInfo()
		{
			// Builds a new dictionary with three fixed key-value pairs from the string table on
			// each call.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(3160222)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(3162202)
				}
			};
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override bool IsCheckOverdue()
		{
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public override bool NeedRootCheck()
		{
			return false;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]

		public CertificateAgent5() : base()
		{
			// Fields start as empty strings rather than null, so EnsureCertContent treats an unset
			// certificate as missing and tries to fetch it.
			this.deviceId = "";
			this.certContent = "";
			// The two string-table entries returned by GetProgID.
			this.progIds = new string[2]
			{
				StringTable.StringTable.GetString2(554286),
				StringTable.StringTable.GetString2(3162398)
			};
		}
	}
}
