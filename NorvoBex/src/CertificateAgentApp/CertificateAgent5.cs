/*
 * Wraps a COM certificate component created from a CLSID. CAInit creates that component and most
 * other members call methods on it by name through InvokeMember. The certificate identifier is
 * parsed lazily: any getter that finds certId empty calls ParseCertId first. SignData and
 * GetDecryptSK share one PIN flow that checks a cached or stored PIN against the component,
 * prompts with a dialog when needed, and keeps the last accepted PIN in cachedPin. GetDeviceNum
 * uses a second COM component, and ReadStoredPin decrypts a registry value keyed by that device
 * number. CAInit must run before most calls, since only DataVerifyOnServer recreates the component
 * itself.
 */
using Microsoft.Win32;
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace CertificateAgentApp
{
	/// <summary>
	/// Reports type 142 and cert type 1. It also supplies client-side script text for pages that
	/// host this agent.
	/// </summary>
	internal class CertificateAgent5 : NorvoBex.CommonCA
	{
		/// <summary>
		/// Last PIN that the component accepted; "" means none. SignData and GetDecryptSK both read
		/// and replace it, and CertInit clears it.
		/// </summary>
		private string cachedPin;

		/// <summary>
		/// Identifier passed to most component calls; "" means not yet parsed, which makes the
		/// getters call ParseCertId.
		/// </summary>
		private string certId;

		/// <summary>
		/// Set by CAInit, or lazily by DataVerifyOnServer; CAClose drops it, after which most calls
		/// throw and return their failure value.
		/// </summary>
		private object certComObject;

		private string[] progIds;

		/// <summary>
		/// Registry path under HKEY_CURRENT_USER where stored PINs are looked up; the static
		/// constructor sets it.
		/// </summary>
		public static string registryKeyPath;

		public override int CAType()
		{
			return 142;
		}

		public override string[] GetProgID()
		{
			return this.progIds;
		}

		/// <summary>
		/// Returns 1 when the component was created and 0 after logging the exception; the argument
		/// is not read.
		/// </summary>
		public override int CAInit(int d)
		{
			int result;
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(105406)));
				this.certComObject = Activator.CreateInstance(typeFromCLSID);
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391098) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		public override void CAClose()
		{
			this.certComObject = null;
		}

		/// <summary>
		/// Resets the PIN cache and identifier so the next getter parses a fresh identifier and the
		/// next signing asks for or reloads a PIN; the arguments are not read.
		/// </summary>
		public override int CertInit(int d, string e, string i)
		{
			int result;
			try
			{
				this.cachedPin = "";
				this.certId = "";
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391158) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Asks the component for its certificate info string and cuts the identifier out of it. It
		/// returns the identifier, or "" on any exception, leaving certId as it was.
		/// </summary>
		public string ParseCertId()
		{
			this.ShowLog(StringTable.StringTable.GetString2(918034));
			string result;
			try
			{
				string certInfo = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918066), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[0]).ToString();
				this.ShowLog(StringTable.StringTable.GetString2(918092) + certInfo);
				// If the separator is absent, IndexOf gives -1 and Substring throws, so the method
				// logs and returns "".
				int separatorIndex = certInfo.IndexOf(StringTable.StringTable.GetString2(450380));
				string certIdPart = certInfo.Substring(0, separatorIndex);
				// The identifier starts two characters past the marker and runs to the end of the
				// part. With the separator at index 10 and the marker at index 3, the part is
				// characters 0–9 and the identifier is characters 5–9, since the length is
				// 10-3-2=5. If the marker is absent, IndexOf gives -1, so the result is the part
				// minus its first character.
				this.certId = certIdPart.Substring(certIdPart.IndexOf(StringTable.StringTable.GetString2(450390)) + 2, certIdPart.Length - certIdPart.IndexOf(StringTable.StringTable.GetString2(450390)) - 2);
				result = this.certId;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(918132) + ex.Message);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Fetches the certificate content for certId, then reads field 2 of it through a second
		/// component method. Returns "" if the content is empty or any call fails.
		/// </summary>
		public override string GetCertSN()
		{
			string result;
			try
			{
				// The same lazy parse guards every getter below; if parsing fails, certId stays ""
				// and is passed to the component as is.
				if (this.certId == "")
				{
					this.ParseCertId();
				}
				object certContent = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918144), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
				{
					this.certId
				});
				if (certContent.ToString() == "")
				{
					this.ShowLog(StringTable.StringTable.GetString2(450442));
					result = "";
				}
				else
				{
					result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
					{
						certContent,
						2
					}).ToString();
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391190) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertUnitName()
		{
			string result;
			try
			{
				if (this.certId == "")
				{
					this.ParseCertId();
				}
				// Unlike the serial and validity getters, this passes the identifier itself, not
				// the fetched content, with selector 1.
				result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918208), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
				{
					this.certId,
					1
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391226) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertValidDate()
		{
			string result;
			try
			{
				if (this.certId == "")
				{
					this.ParseCertId();
				}
				object certContent = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918144), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
				{
					this.certId
				});
				// Same lookup as GetCertSN but with selector 12 and without the empty-content
				// check.
				result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10724), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
				{
					certContent,
					12
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391264) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns a fixed string and ignores the argument; only a string lookup failure could
		/// reach the catch.
		/// </summary>
		public override string GetCertDN(string d)
		{
			string result;
			try
			{
				result = StringTable.StringTable.GetString2(1391304);
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391378) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns the same content that GetCertSN and GetCertValidDate fetch before reading their
		/// fields.
		/// </summary>
		public override string GetCertConext()
		{
			string result;
			try
			{
				if (this.certId == "")
				{
					this.ParseCertId();
				}
				result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918144), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
				{
					this.certId
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391418) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Signs inData with the component's key for certId once a PIN has been accepted. Returns
		/// the component's signature text, or "" on cancel, on an empty or rejected PIN, or on any
		/// exception.
		/// </summary>
		public override string SignData(string inData, short ASignFlag)
		{
			string result;
			try
			{
				if (this.certId == "")
				{
					this.ParseCertId();
				}
				string pin = "";
				// When a file of that name exists next to the executable, the stored PIN for the
				// current device replaces the cache, even when that stored PIN is "", which then
				// forces the dialog below.
				if (File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(210056)))
				{
					pin = CertificateAgent5.ReadStoredPin(this.GetDeviceNum());
					this.cachedPin = pin;
				}
				// A cached PIN is rechecked on every call. Only when the component rejects it does
				// the user get the dialog.
				if (this.cachedPin != "" && this.cachedPin != null)
				{
					string checkResult = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918452), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
					{
						this.certId,
						this.cachedPin
					}).ToString();
					// Any result other than the accepting value counts as rejection.
					if (checkResult != StringTable.StringTable.GetString2(11324))
					{
						PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
						pinDialog.ShowDialog();
						pin = pinDialog.GetPin();
						// A dialog closed through its exit value returns "" with no message and
						// clears the cache.
						if (pinDialog.exit == StringTable.StringTable.GetString2(93762))
						{
							this.cachedPin = "";
							result = "";
							return result;
						}
						if (pin == "")
						{
							this.cachedPin = "";
							MessageBox.Show(StringTable.StringTable.GetString2(1365702));
							result = "";
							return result;
						}
						checkResult = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918452), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
						{
							this.certId,
							pin
						}).ToString();
						// An accepted PIN is cached, so the next SignData or GetDecryptSK call
						// skips the dialog.
						if (checkResult == StringTable.StringTable.GetString2(11324))
						{
							this.cachedPin = pin;
						}
						else
						{
							this.cachedPin = "";
							MessageBox.Show(StringTable.StringTable.GetString2(1365728));
							result = "";
							return result;
						}
					}
				}
				else
				{
					// Same dialog steps as above, used when nothing is cached.
					PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
					pinDialog.ShowDialog();
					pin = pinDialog.GetPin();
					if (pinDialog.exit == StringTable.StringTable.GetString2(93762))
					{
						this.cachedPin = "";
						result = "";
						return result;
					}
					if (pin == "")
					{
						this.cachedPin = "";
						MessageBox.Show(StringTable.StringTable.GetString2(1365702));
						result = "";
						return result;
					}
					string checkResult = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918452), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
					{
						this.certId,
						pin
					}).ToString();
					if (checkResult == StringTable.StringTable.GetString2(11324))
					{
						this.cachedPin = pin;
					}
					else
					{
						this.cachedPin = "";
						MessageBox.Show(StringTable.StringTable.GetString2(1365728));
						result = "";
						return result;
					}
				}
				// Reached only after a PIN was accepted in this call or the cached one passed its
				// recheck.
				result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(105314), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
				{
					this.certId,
					inData
				}).ToString();
			}
			catch (Exception ex)
			{
				// The logged text includes inData.
				this.ShowLog(StringTable.StringTable.GetString2(1391460) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + inData);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Asks the component to verify with the arguments in the order signature, data, public
		/// key. Maps the result to the accepting value or the failure value, and exceptions also
		/// give the failure value.
		/// </summary>
		public override string DataVerify(string inData, string SignData, string inPubKey, short ASignFlag, string Cert, short CertID, short HashAlgID)
		{
			string result;
			try
			{
				if (this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918496), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
				{
					SignData,
					inData,
					inPubKey
				}).ToString() == StringTable.StringTable.GetString2(11324))
				{
					result = StringTable.StringTable.GetString2(11324);
				}
				else
				{
					result = StringTable.StringTable.GetString2(69826);
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391486) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + inData + StringTable.StringTable.GetString2(94774) + SignData + StringTable.StringTable.GetString2(94796) + inPubKey);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		/// <summary>
		/// Can run without CAInit, because it creates the component when it is null. That object
		/// stays in certComObject for later calls.
		/// </summary>
		public override string DataVerifyOnServer(string SignData, string inData, string inPubKey)
		{
			string result;
			try
			{
				if (this.certComObject == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(105406)));
					this.certComObject = Activator.CreateInstance(typeFromCLSID);
				}
				object verifyResult = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918496), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
				{
					SignData,
					inData,
					inPubKey
				});
				// A null reply counts as failure. Convert.ToString is used so a null cannot throw
				// here.
				if (verifyResult != null && Convert.ToString(verifyResult) == StringTable.StringTable.GetString2(11324))
				{
					result = StringTable.StringTable.GetString2(11324);
				}
				else
				{
					result = StringTable.StringTable.GetString2(69826);
				}
			}
			catch (Exception ex)
			{
				// Logs through WriteLog at Error level rather than ShowLog.
				this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1391512) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		/// <summary>
		/// Returns the encryption certificate that the component holds for certId, or "" on
		/// failure.
		/// </summary>
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				if (this.certId == "")
				{
					this.ParseCertId();
				}
				result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918582), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
				{
					this.certId
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391544) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Encrypts inData to a certificate. That certificate comes from the file at certPath when
		/// it exists, otherwise from the component's encryption certificate for certId. Returns the
		/// component's result, or "".
		/// </summary>
		public override string GetEncryptSK(string inData, string certPath)
		{
			string result;
			if (File.Exists(certPath))
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391586));
				// Four fixed substrings are removed from the file text before it is passed on.
				// Reading the file happens outside the try, so a read error reaches the caller.
				string certContent = File.ReadAllText(certPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				certContent = certContent.Replace(StringTable.StringTable.GetString2(80340), "");
				certContent = certContent.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918696), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
					{
						certContent,
						inData
					}).ToString();
				}
				catch (Exception ex)
				{
					this.ShowLog(StringTable.StringTable.GetString2(1391618) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391652));
				this.ShowLog(StringTable.StringTable.GetString2(918800) + this.certId);
				if (this.certId == "")
				{
					this.ParseCertId();
				}
				try
				{
					// The certificate object goes straight into the encrypt call without
					// conversion to a string.
					object encryptCert = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918582), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
					{
						this.certId
					});
					result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918696), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
					{
						encryptCert,
						inData
					}).ToString();
				}
				catch (Exception ex2)
				{
					this.ShowLog(StringTable.StringTable.GetString2(1391684) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Runs the same PIN flow as SignData but never consults the stored-PIN file. It then asks
		/// the component to decrypt inData with certId's key, and returns "" on any failure.
		/// </summary>
		public override string GetDecryptSK(string inData)
		{
			string result;
			try
			{
				if (this.certId == "")
				{
					this.ParseCertId();
				}
				string pin = "";
				if (this.cachedPin != "" && this.cachedPin != null)
				{
					string checkResult = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918452), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
					{
						this.certId,
						this.cachedPin
					}).ToString();
					if (checkResult != StringTable.StringTable.GetString2(11324))
					{
						PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
						pinDialog.ShowDialog();
						pin = pinDialog.GetPin();
						if (pinDialog.exit == StringTable.StringTable.GetString2(93762))
						{
							this.cachedPin = "";
							result = "";
							return result;
						}
						if (pin == "")
						{
							this.cachedPin = "";
							MessageBox.Show(StringTable.StringTable.GetString2(1365702));
							result = "";
							return result;
						}
						checkResult = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918452), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
						{
							this.certId,
							pin
						}).ToString();
						if (checkResult == StringTable.StringTable.GetString2(11324))
						{
							this.cachedPin = pin;
						}
						else
						{
							this.cachedPin = "";
							MessageBox.Show(StringTable.StringTable.GetString2(1365728));
							result = "";
							return result;
						}
					}
				}
				else
				{
					PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
					pinDialog.ShowDialog();
					pin = pinDialog.GetPin();
					if (pinDialog.exit == StringTable.StringTable.GetString2(93762))
					{
						this.cachedPin = "";
						result = "";
						return result;
					}
					if (pin == "")
					{
						this.cachedPin = "";
						MessageBox.Show(StringTable.StringTable.GetString2(1365702));
						result = "";
						return result;
					}
					string checkResult = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918452), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
					{
						this.certId,
						pin
					}).ToString();
					if (checkResult == StringTable.StringTable.GetString2(11324))
					{
						this.cachedPin = pin;
					}
					else
					{
						this.cachedPin = "";
						MessageBox.Show(StringTable.StringTable.GetString2(1365728));
						result = "";
						return result;
					}
				}
				this.ShowLog(StringTable.StringTable.GetString2(918858) + this.certId);
				// Checked only after the PIN step, so with no identifier the user may still be
				// prompted before getting "".
				if (this.certId == "")
				{
					this.ShowLog(StringTable.StringTable.GetString2(450866));
					result = "";
				}
				else
				{
					this.ShowLog(StringTable.StringTable.GetString2(918858) + this.certId);
					result = this.certComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(918884), System.Reflection.BindingFlags.InvokeMethod, null, this.certComObject, new object[]
					{
						this.certId,
						inData
					}).ToString();
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1391718) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Builds the client script as fixed lines plus one line that embeds a script URL.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string scriptUrl = "";
			// Without an HTTP context the URL stays "", and the line is built with nothing between
			// its two fixed parts.
			if (HttpContext.Current != null)
			{
				// The current millisecond (0–999) goes into the URL, so calls at different moments
				// usually produce different URLs.
				scriptUrl = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(1391748);
			}
			script.AppendLine(StringTable.StringTable.GetString2(1391794));
			script.AppendLine(StringTable.StringTable.GetString2(919086));
			script.AppendLine(StringTable.StringTable.GetString2(199042));
			script.AppendLine(StringTable.StringTable.GetString2(925362));
			script.AppendLine(StringTable.StringTable.GetString2(925910));
			script.AppendLine(StringTable.StringTable.GetString2(926290));
			script.AppendLine(StringTable.StringTable.GetString2(926664));
			script.AppendLine(StringTable.StringTable.GetString2(1391828));
			script.AppendLine(StringTable.StringTable.GetString2(98328));
			script.AppendLine(StringTable.StringTable.GetString2(155922));
			script.AppendLine(StringTable.StringTable.GetString2(927052));
			script.AppendLine(StringTable.StringTable.GetString2(434806));
			script.AppendLine(StringTable.StringTable.GetString2(1392458));
			script.AppendLine(StringTable.StringTable.GetString2(922690));
			script.AppendLine(StringTable.StringTable.GetString2(923068));
			script.AppendLine(StringTable.StringTable.GetString2(1393260));
			script.AppendLine(StringTable.StringTable.GetString2(1394078));
			script.AppendLine(StringTable.StringTable.GetString2(1394356));
			script.AppendLine(StringTable.StringTable.GetString2(1394804));
			script.AppendLine(StringTable.StringTable.GetString2(1375470) + scriptUrl + StringTable.StringTable.GetString2(1375584));
			script.AppendLine(StringTable.StringTable.GetString2(102530));
			return script;
		}

		/// <summary>
		/// Returns four fixed lines of markup text.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(104264));
			script.AppendLine(StringTable.StringTable.GetString2(104472));
			script.AppendLine(StringTable.StringTable.GetString2(928534));
			script.AppendLine(StringTable.StringTable.GetString2(450968));
			return script;
		}

		/// <summary>
		/// This agent uses no handler name, so the empty string is its answer.
		/// </summary>
		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		/// <summary>
		/// Checks docPin through a hosted ActiveX control. Returns 1 if it reports 1, 0 for any
		/// other reply, and 2 if the call throws.
		/// </summary>
		public override int CheckUserPin(string docPin)
		{
			AxIWEBOALib.AxDocEdit axDocEdit = new AxIWEBOALib.AxDocEdit();
			Form form = new Form();
			((ISupportInitialize)axDocEdit).BeginInit();
			form.Controls.Add(axDocEdit);
			((ISupportInitialize)axDocEdit).EndInit();
			int result;
			try
			{
				if (axDocEdit.CheckUserPin(11, docPin, "") == 1)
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
				this.ShowLog(StringTable.StringTable.GetString2(1395194) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = 2;
			}
			finally
			{
				axDocEdit = null;
			}
			return result;
		}

		/// <summary>
		/// Asks a second COM component for its device count and returns the first entry that is not
		/// "". For entries "", "X", "Y" it returns "X" at index 1. A count of 0 gives "", and
		/// exceptions in the loop give "".
		/// </summary>
		public override string GetDeviceNum()
		{
			// Created outside the try, so a failure to create this component reaches the caller.
			object deviceComObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(450212))));
			string result;
			try
			{
				string deviceNum = "";
				int deviceCount = Convert.ToInt32(deviceComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1395228), System.Reflection.BindingFlags.InvokeMethod, null, deviceComObject, new object[0]).ToString());
				for (int i = 0; i < deviceCount; i++)
				{
					string currentDevice = deviceComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1395260), System.Reflection.BindingFlags.InvokeMethod, null, deviceComObject, new object[]
					{
						i
					}).ToString();
					// deviceNum is "" on every pass, so this test only skips empty entries.
					if (deviceNum != currentDevice)
					{
						deviceNum = currentDevice;
						result = deviceNum;
						return result;
					}
				}
				result = deviceNum;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(1395300) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1391130) + ex.StackTrace);
				result = "";
			}
			finally
			{
				deviceComObject = null;
			}
			return result;
		}

		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Reads the encrypted PIN stored under the device number and decrypts it with 3DES.
		/// Returns "" when nothing is stored or on any exception.
		/// </summary>
		public static string ReadStoredPin(string deviceNum)
		{
			string result;
			try
			{
				string encryptedPin = CertificateAgent5.ReadRegistryValue(Registry.CurrentUser, CertificateAgent5.registryKeyPath, deviceNum);
				if (encryptedPin != "")
				{
					// The key is the device number padded with '0' to eight characters, then cut
					// to eight. "1234" gives "12340000", and "ABCDEFGHIJ" gives "ABCDEFGH".
					result = NorvoBex.ComFunction.Decrypt3DES(encryptedPin, deviceNum.PadRight(8, '0').Substring(0, 8));
				}
				else
				{
					result = "";
				}
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns the named value as text, or "" when the subkey is missing. A missing value makes
		/// ToString throw on null, and the empty catch turns that into "" as well.
		/// </summary>
		public static string ReadRegistryValue(RegistryKey parentKey, string subKeyPath, string valueName)
		{
			string result = "";
			// The subkey is opened writable, though it is only read here.
			RegistryKey registryKey = parentKey.OpenSubKey(subKeyPath, true);
			if (registryKey != null)
			{
				try
				{
					result = registryKey.GetValue(valueName).ToString();
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateAgent5()
		{
			this.cachedPin = "";
			this.certId = "";
			// The two ProgIDs that GetProgID reports for this agent.
			this.progIds = new string[]
			{
				StringTable.StringTable.GetString2(113970),
				StringTable.StringTable.GetString2(1395340)
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static CertificateAgent5()
		{
			// Runs once before first use, so ReadStoredPin has a path to read.
			CertificateAgent5.registryKeyPath = StringTable.StringTable.GetString2(370302);
		}
	}
}
