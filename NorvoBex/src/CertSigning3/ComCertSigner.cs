/*
 * Adapts a COM-based certificate device to the NorvoBex.CommonCA contract. CAInit creates the COM
 * instance from a CLSID, and every later call reaches it through late-bound InvokeMember, with
 * member names read from StringTable.GetString2. Most certificate, signing and key methods call
 * InitializeDevice before touching the certificate, and SignData and GetDecryptSK also pass
 * through VerifyPin, which keeps the user's PIN in cachedPin between calls. Errors are logged
 * through ShowLog and returned as an empty string, zero or a status string. The remaining members
 * return fixed values or client-page script and markup.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Web;
using CaContracts;

namespace CertSigning3
{
	/// <summary>
	/// All device access goes through the single comObject created in CAInit, so CAInit must
	/// succeed before any other device method can return anything but an empty or failure result.
	/// </summary>
	internal class ComCertSigner : NorvoBex.CommonCA
	{
		public override int CAType()
		{
			return 5;
		}

		/// <summary>
		/// Resolves the COM type from a CLSID string and creates an instance of it. A malformed
		/// Guid or a failed creation lands in the catch, which logs the message and stack trace and
		/// returns 0; success returns 1.
		/// </summary>
		public override int CAInit(int d)
		{
			int result;
			try
			{
				Type t2 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(427234)));
				this.comObject = Activator.CreateInstance(t2);
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(724544) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		public override string[] GetProgID()
		{
			return this.progIds;
		}

		/// <summary>
		/// Only drops the reference, and the COM instance is released when the runtime collects it.
		/// After this call, device methods fail with a NullReferenceException inside their try
		/// blocks and return their failure values.
		/// </summary>
		public override void CAClose()
		{
			this.comObject = null;
		}

		/// <summary>
		/// Calls one parameterless member on the device and reports 1 on success or 0 after logging
		/// any exception.
		/// </summary>
		public override int CertInit(int d, string e, string i)
		{
			int result;
			try
			{
				this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(724600), BindingFlags.InvokeMethod, null, this.comObject, new object[0]);
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(724626) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Runs a fixed three-call sequence: the first call's return value is passed straight into
		/// the second call, and then the third call runs. The -1 check comes only after all three
		/// calls, so the second call still receives -1 on failure. A null first result converts to
		/// 0 and counts as success. Exceptions are not caught here and reach the caller's try
		/// block.
		/// </summary>
		public bool InitializeDevice()
		{
			object deviceCount = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, this.comObject, new object[0]);
			this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, this.comObject, new object[]
			{
				deviceCount
			});
			this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), BindingFlags.InvokeMethod, null, this.comObject, new object[0]);
			bool result;
			if (Convert.ToInt32(deviceCount) == -1)
			{
				this.ShowLog(StringTable.StringTable.GetString2(724656));
				result = false;
			}
			else
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Returns true only when the device's verify call returns exactly 0. Any other result logs
		/// a message, calls the same cleanup member used in GetDecryptSK, and returns false.
		/// </summary>
		public bool VerifyPin()
		{
			int verifyResult = -1;
			string pin = "";
			bool result;
			// A nonzero answer to this query with argument 2 discards the cached PIN, so the user
			// is prompted again instead of reusing it.
			if (Convert.ToInt32(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), BindingFlags.InvokeMethod, null, this.comObject, new object[]
			{
				2
			})) != 0)
			{
				this.cachedPin = "";
			}
			if (this.cachedPin == "")
			{
				// The dialog is modal, and whatever GetPin returns afterwards is submitted as-is,
				// including an empty string.
				PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
				pinDialog.ShowDialog();
				pin = pinDialog.GetPin();
			}
			else
			{
				pin = this.cachedPin;
			}
			verifyResult = Convert.ToInt32(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427602), BindingFlags.InvokeMethod, null, this.comObject, new object[]
			{
				2,
				pin
			}));
			// A positive result is written into the log message. For example, a result of 3
			// produces a message built around "3", and the method returns false without touching
			// cachedPin.
			if (verifyResult > 0)
			{
				this.ShowLog(StringTable.StringTable.GetString2(724680) + verifyResult.ToString() + StringTable.StringTable.GetString2(724712));
				this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, this.comObject, new object[0]);
				result = false;
			}
			else if (verifyResult != 0 && verifyResult < 0)
			{
				this.ShowLog(StringTable.StringTable.GetString2(724720));
				this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, this.comObject, new object[0]);
				result = false;
			}
			else
			{
				// Only a PIN that verified with result 0 is stored, and later calls reuse it
				// without prompting until the query above resets it.
				this.cachedPin = pin;
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Fetches the certificate text fresh from the device with a fixed key and 7, then parses
		/// it with selector 3 and returns the string form. If the device fails to initialize or any
		/// call throws, the result is an empty string.
		/// </summary>
		public override string GetCertSN()
		{
			string result;
			try
			{
				if (!this.InitializeDevice())
				{
					result = "";
				}
				else
				{
					object certText = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						StringTable.StringTable.GetString2(427672),
						7
					}).ToString();
					object serialNumber = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						certText,
						3
					});
					result = serialNumber.ToString();
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(724740) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Fetches and parses the certificate the same way as GetCertSN but keeps the selector-7
		/// result. An error-state query then decides whether that result is used.
		/// </summary>
		public override string GetCertUnitName()
		{
			string result;
			try
			{
				if (!this.InitializeDevice())
				{
					result = "";
				}
				else
				{
					string certText = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						StringTable.StringTable.GetString2(427672),
						7
					}).ToString();
					this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						certText,
						3
					});
					object certInfo = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						certText,
						7
					});
					// A nonzero error state after parsing means the parsed text is not used; the
					// method logs a message and returns an empty string.
					if (Convert.ToInt32(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, this.comObject, new object[0])) != 0)
					{
						this.ShowLog(StringTable.StringTable.GetString2(724774));
						result = "";
					}
					else
					{
						// Returns the fourth line (index 3). For "a\nb\nc\nd" the result is "d".
						// Text with fewer than four lines throws IndexOutOfRangeException, which
						// the catch turns into an empty string. With "\r\n" line endings, the
						// returned line keeps its trailing '\r'.
						result = certInfo.ToString().Split(new char[]
						{
							'\n'
						})[3];
					}
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(724796) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertValidDate()
		{
			string result;
			try
			{
				if (!this.InitializeDevice())
				{
					result = "";
				}
				else
				{
					object certText = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						StringTable.StringTable.GetString2(427672),
						7
					});
					// Takes the 8 characters starting at index 15 of the selector-6 text. Text
					// shorter than 23 characters throws ArgumentOutOfRangeException, which becomes
					// an empty result.
					string validDate = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						certText,
						6
					}).ToString().Substring(15, 8);
					// Splits the eight characters 4/2/2 and puts the table separator between the
					// parts. For example, "abcdefgh" becomes "abcd", separator, "ef", separator,
					// "gh".
					result = validDate.Substring(0, 4) + StringTable.StringTable.GetString2(68788) + validDate.Substring(4, 2) + StringTable.StringTable.GetString2(68788) + validDate.Substring(6, 2);
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(724832) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns a fixed table string without contacting the device and without reading d.
		/// </summary>
		public override string GetCertDN(string d)
		{
			string result;
			try
			{
				result = StringTable.StringTable.GetString2(724870);
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(725066) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Returns the same raw certificate text that the other query methods fetch and then parse.
		/// </summary>
		public override string GetCertConext()
		{
			string result;
			try
			{
				if (!this.InitializeDevice())
				{
					result = "";
				}
				else
				{
					result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						StringTable.StringTable.GetString2(427672),
						7
					}).ToString();
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(725104) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// The &amp;&amp; short-circuits, so no PIN dialog appears when the device fails to
		/// initialize. The data is converted by one device member and then signed with the
		/// certificate text and fixed numeric arguments. Any failure gives an empty string.
		/// </summary>
		public override string SignData(string d, short e)
		{
			string result;
			try
			{
				if (this.InitializeDevice() && this.VerifyPin())
				{
					string certText = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						StringTable.StringTable.GetString2(427672),
						7
					}).ToString();
					object convertedData = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						d
					});
					result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(725144), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						StringTable.StringTable.GetString2(427672),
						4,
						certText,
						convertedData,
						32772,
						0
					}).ToString();
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				// The log entry ends with the full input data d, so logged failures include the
				// data that was being signed.
				this.ShowLog(StringTable.StringTable.GetString2(725182) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + d);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Produces one of two table strings: the 69826 string for every failure path and the 11324
		/// string only for success. Checks run in order: device initialization, non-empty signature
		/// i, non-empty data d, conversion, then verification.
		/// </summary>
		public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
		{
			string result;
			try
			{
				if (!this.InitializeDevice())
				{
					result = StringTable.StringTable.GetString2(69826);
				}
				else
				{
					string orgData = "";
					string signature = i;
					if (signature == "")
					{
						this.ShowLog(StringTable.StringTable.GetString2(725206));
						result = StringTable.StringTable.GetString2(69826);
					}
					else
					{
						orgData = d;
						if (orgData == "")
						{
							this.ShowLog(StringTable.StringTable.GetString2(725236));
							result = StringTable.StringTable.GetString2(69826);
						}
						else
						{
							object convertedData = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.comObject, new object[]
							{
								orgData
							});
							// The conversion step is checked through the device's error-state
							// query rather than through its return value.
							if (Convert.ToInt32(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, this.comObject, new object[0])) != 0)
							{
								result = StringTable.StringTable.GetString2(69826);
							}
							else
							{
								// The verify call's own return value is ignored. Success is judged
								// only by the error-state query that follows it.
								this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(725282), BindingFlags.InvokeMethod, null, this.comObject, new object[]
								{
									e,
									convertedData,
									signature,
									32772,
									0
								});
								if (Convert.ToInt32(this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, this.comObject, new object[0])) != 0)
								{
									result = StringTable.StringTable.GetString2(69826);
								}
								else
								{
									result = StringTable.StringTable.GetString2(11324);
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(725324) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		/// <summary>
		/// Uses the same fetch member as the signing paths, but with a different key and selector
		/// 8, and returns that certificate text unparsed.
		/// </summary>
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				if (!this.InitializeDevice())
				{
					result = "";
				}
				else
				{
					result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						StringTable.StringTable.GetString2(427862),
						8
					}).ToString();
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(725348) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// If a file exists at path e, its text, with four table strings removed, is used as the
		/// certificate. Otherwise the certificate comes from the device. Both branches encrypt the
		/// converted data d with selector 101, and any failure returns an empty string.
		/// </summary>
		public override string GetEncryptSK(string d, string e)
		{
			string result;
			if (File.Exists(e))
			{
				this.ShowLog(StringTable.StringTable.GetString2(725388));
				// File.ReadAllText runs outside the try, so an I/O error here reaches the caller
				// instead of becoming an empty string.
				string fileCertText = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				fileCertText = fileCertText.Replace(StringTable.StringTable.GetString2(80340), "");
				fileCertText = fileCertText.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					// This branch never calls InitializeDevice and uses comObject directly.
					object convertedData = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						d
					});
					result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						fileCertText,
						101,
						convertedData
					}).ToString().ToString();
				}
				catch (Exception ex)
				{
					this.ShowLog(StringTable.StringTable.GetString2(725418) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				this.ShowLog(StringTable.StringTable.GetString2(725450));
				try
				{
					if (this.InitializeDevice())
					{
						object encryptCert = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comObject, new object[]
						{
							StringTable.StringTable.GetString2(427862),
							8
						});
						object convertedData = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.comObject, new object[]
						{
							d
						});
						result = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, this.comObject, new object[]
						{
							encryptCert,
							101,
							convertedData
						}).ToString().ToString();
					}
					else
					{
						result = "";
					}
				}
				catch (Exception ex2)
				{
					this.ShowLog(StringTable.StringTable.GetString2(725480) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Needs both device initialization and a verified PIN, then decrypts d with the same key
		/// used by GetCertEncrypt and selector 5.
		/// </summary>
		public override string GetDecryptSK(string d)
		{
			string result;
			try
			{
				if (this.InitializeDevice() && this.VerifyPin())
				{
					object decryptedKey = this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428806), BindingFlags.InvokeMethod, null, this.comObject, new object[]
					{
						StringTable.StringTable.GetString2(427862),
						5,
						d
					});
					// The cleanup member runs after a successful decrypt. If the decrypt call
					// throws, the cleanup is skipped and only the log entry is written.
					this.comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, this.comObject, new object[0]);
					result = decryptedKey.ToString();
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(725512) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(724574) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Builds the client script line by line from table strings. Only the line at 521 varies,
		/// and it receives the application-path prefix.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(725540));
			string pathPrefix = "";
			// Outside an HTTP request, HttpContext.Current is null and the prefix stays empty, so
			// the script line is built without an application path.
			if (HttpContext.Current != null)
			{
				pathPrefix = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(725570);
			}
			script.AppendLine(StringTable.StringTable.GetString2(199042));
			script.AppendLine(StringTable.StringTable.GetString2(725602));
			script.AppendLine(StringTable.StringTable.GetString2(728412));
			script.AppendLine(StringTable.StringTable.GetString2(728892) + pathPrefix + StringTable.StringTable.GetString2(729236));
			script.AppendLine(StringTable.StringTable.GetString2(729844));
			script.AppendLine(StringTable.StringTable.GetString2(730594));
			script.AppendLine(StringTable.StringTable.GetString2(731664));
			script.AppendLine(StringTable.StringTable.GetString2(732158));
			script.AppendLine(StringTable.StringTable.GetString2(732652));
			script.AppendLine(StringTable.StringTable.GetString2(733814));
			script.AppendLine(StringTable.StringTable.GetString2(734164));
			script.AppendLine(StringTable.StringTable.GetString2(317490));
			script.AppendLine(StringTable.StringTable.GetString2(391392));
			script.AppendLine(StringTable.StringTable.GetString2(735056));
			script.AppendLine(StringTable.StringTable.GetString2(736144));
			script.AppendLine(StringTable.StringTable.GetString2(737918));
			script.AppendLine(StringTable.StringTable.GetString2(738424));
			script.AppendLine(StringTable.StringTable.GetString2(739034));
			script.AppendLine(StringTable.StringTable.GetString2(118890));
			return script;
		}

		/// <summary>
		/// Returns two fixed markup lines in a new builder on each call.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(152078));
			html.AppendLine(StringTable.StringTable.GetString2(307944));
			return html;
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		/// <summary>
		/// This is virtual rather than an override, and it returns a new empty builder on each
		/// call.
		/// </summary>
		public virtual StringBuilder CreateScriptBuffer()
		{
			return new StringBuilder();
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		/// <summary>
		/// Returns 2 without reading d. The actual PIN check happens in VerifyPin.
		/// </summary>
		public override int CheckUserPin(string d)
		{
			return 2;
		}

		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Builds a new dictionary of three fixed table-string pairs on each call, so a caller's
		/// changes don't affect later calls.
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
					StringTable.StringTable.GetString2(739434)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(741878)
				}
			};
		}

		/// <summary>
		/// Setting cachedPin to "" makes the first VerifyPin call prompt the user. GetProgID
		/// returns the progIds array itself, so callers that modify it change this instance's list.
		/// </summary>
		public ComCertSigner()
		{
			this.cachedPin = "";
			this.progIds = new string[]
			{
				StringTable.StringTable.GetString2(113970),
				StringTable.StringTable.GetString2(587574)
			};
		}

		/// <summary>
		/// Holds the last PIN that verified successfully. It is empty when a prompt is needed.
		/// </summary>
		private string cachedPin;

		/// <summary>
		/// Holds the late-bound COM instance. It is null before CAInit succeeds and after CAClose.
		/// </summary>
		private object comObject;

		/// <summary>
		/// Holds two table strings, set in the constructor and returned by GetProgID.
		/// </summary>
		private string[] progIds;
	}
}
