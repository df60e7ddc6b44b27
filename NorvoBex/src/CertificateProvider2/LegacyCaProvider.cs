/*
 * Wraps a COM certificate component behind the NorvoBex.CommonCA overrides, so callers can read
 * certificate fields, sign and verify data, wrap and unwrap session keys, and get client-side
 * script text. CAInit creates the component from a CLSID. Most certificate methods first call
 * ReadInvokeResult to take a certificate id from the component's user list, then make further
 * late-bound InvokeMember calls whose member names come from ResourceStrings.StringTable. SignData
 * and GetDecryptSK share the PIN cached in userPin; they show the entry dialog only when it is
 * empty, and CertInit or a failed login clears it. CAInit must run before the certificate calls;
 * while caComObject is null they throw inside their own try blocks, which log and return ""
 * (DataVerify returns its failure string).
 */
using System;
using System.Web;

namespace CertificateProvider2
{
	/// <summary>
	/// Holds one COM instance and one cached PIN; each override maps one CommonCA operation onto
	/// one or more reflection calls on that instance.
	/// </summary>
	[System.Obsolete("作废，具体咨询CA组")]
	internal class LegacyCaProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// PIN typed by the user and kept between calls. The value "" means none has been entered
		/// yet, which makes SignData and GetDecryptSK open the PIN dialog.
		/// </summary>
		private string userPin;

		/// <summary>
		/// Late-bound COM instance, set by CAInit and set to null by CAClose. Every member call
		/// goes through GetType().InvokeMember on it, so a null here surfaces as an exception
		/// inside each method's try block.
		/// </summary>
		private object caComObject;

		/// <summary>
		/// Set once by the constructor to two table strings; GetProgID returns this same array.
		/// </summary>
		private string[] progIds;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 39;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		/// <summary>
		/// Ignores mode. It builds the type from the CLSID text in the table and creates one
		/// instance, returning 1 on success. A malformed GUID string or a failed COM activation is
		/// caught, logged with its stack trace, and gives 0, leaving caComObject as it was.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int mode)
		{
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(1093434)));
				caComObject = Activator.CreateInstance(typeFromCLSID);
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447126) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Drops only the reference. Later certificate calls then fail inside their try blocks
		/// until CAInit runs again.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			caComObject = null;
		}

		/// <summary>
		/// Ignores all three arguments and only resets the cached PIN, so the next SignData or
		/// GetDecryptSK asks the user again. It returns 1 on the normal path.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int mode, string certArg, string pinArg)
		{
			try
			{
				userPin = "";
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447186) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Calls a parameterless member for the user list, cuts off the first entry at the first
		/// separator, and returns the text that starts two characters after a marker inside that
		/// entry. Any failure shows a message to the user and returns "", which GetEncryptSK and
		/// GetDecryptSK test for.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ReadInvokeResult()
		{
			try
			{
				string userList = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141320), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[0]).ToString();
				// If the separator is absent, IndexOf returns -1 and Substring(0, -1) throws, so
				// the catch returns "".
				int firstEntryEnd = userList.IndexOf(ResourceStrings.StringTable.GetString(141540));
				string firstEntry = userList.Substring(0, firstEntryEnd);
				// Example: with the marker at index 5 in a 20-character entry, the start is 7 and
				// the length is 20 - 5 - 2 = 13, which runs to the end of the entry. If the marker
				// is absent, IndexOf gives -1, the start becomes 1 and the length becomes the
				// entry length minus 1, so the result is the whole entry except its first
				// character.
				string certId = firstEntry.Substring(firstEntry.IndexOf(ResourceStrings.StringTable.GetString(141550)) + 2, firstEntry.Length - firstEntry.IndexOf(ResourceStrings.StringTable.GetString(141550)) - 2);
				return certId.ToString();
			}
			catch (Exception)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1764668));
				return "";
			}
		}

		/// <summary>
		/// Fetches the certificate object for the current id, then asks the component for one field
		/// of it using selector 2.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				object userCert = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141558), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					this.ReadInvokeResult()
				});
				// An empty certificate string is treated as "no certificate". It is shown to the
				// user rather than logged, and the field query is skipped.
				bool certEmpty = userCert.ToString() == "";
				string result;
				if (certEmpty)
				{
					this.ShowLog(ResourceStrings.StringTable.GetString(1093686));
					result = "";
				}
				else
				{
					object serialNumber = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141940), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
					{
						userCert,
						2
					});
					result = serialNumber.ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447218) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Same flow as GetCertSN, but with selector 14 and its own log prefix.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				object userCert = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141558), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					this.ReadInvokeResult()
				});
				bool certEmpty = userCert.ToString() == "";
				string result;
				if (certEmpty)
				{
					this.ShowLog(ResourceStrings.StringTable.GetString(1093686));
					result = "";
				}
				else
				{
					object unitName = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141940), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
					{
						userCert,
						14
					});
					result = unitName.ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447254) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Unlike GetCertSN, it has no check for an empty certificate before the field query with
		/// selector 12.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				object userCert = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141558), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					this.ReadInvokeResult()
				});
				object endDate = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141940), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					userCert,
					12
				});
				// Splits the answer into characters 0–3, 4–5 and 6–7 and puts the same table
				// separator between the groups. For example, "ABCDEFGH" gives "ABCD", sep, "EF",
				// sep, "GH". Text shorter than eight characters makes Substring throw, which is
				// logged and gives "".
				return endDate.ToString().Substring(0, 4) + ResourceStrings.StringTable.GetString(122) + endDate.ToString().Substring(4, 2) + ResourceStrings.StringTable.GetString(122) + endDate.ToString().Substring(6, 2);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447292) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// The field argument is not read. The returned text is the component's answer for selector
		/// 34 on the current certificate.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			try
			{
				object userCert = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141558), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					this.ReadInvokeResult()
				});
				caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141940), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					userCert,
					12
				});
				return caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141940), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					userCert,
					34
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447332) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns the string form of the certificate object for the current id, with no check for
		/// emptiness.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				object userCert = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141558), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					this.ReadInvokeResult()
				});
				return userCert.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447372) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Order: read the certificate id, ask for the PIN only if none is cached, log in with (id,
		/// PIN), then sign data with the id. The flag argument is not used.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignData(string data, short flag)
		{
			try
			{
				string certId = this.ReadInvokeResult();
				bool pinMissing = this.userPin == "";
				if (pinMissing)
				{
					PinDialogs.PinEntryDialog pinDialog = new PinDialogs.PinEntryDialog();
					pinDialog.ShowDialog();
					this.userPin = pinDialog.GetPin();
				}
				// The login result is passed through Convert.ToBoolean. On false, the PIN is
				// cleared so the next call prompts again instead of reusing a rejected PIN.
				bool loginFailed = !Convert.ToBoolean(caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141820), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					certId,
					this.userPin
				}));
				string result;
				if (loginFailed)
				{
					ShowLog(ResourceStrings.StringTable.GetString(2149784));
					userPin = "";
					result = "";
				}
				else
				{
					object signature = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(142170), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
					{
						certId,
						data
					});
					result = signature.ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				// On failure the log entry also carries the input data after the stack trace.
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447414) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace + ResourceStrings.StringTable.GetString(32656) + data);
				return "";
			}
		}

		/// <summary>
		/// Only data, signedData and cert are used, and they are passed to the component in the
		/// order signedData, data, cert. The four option arguments are not read.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signedData, string cert, short option1, string option2, short option3, short option4)
		{
			try
			{
				object verifyResult = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(142224), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					signedData,
					data,
					cert
				});
				// A result that Convert.ToBoolean cannot convert throws into the catch. The catch
				// returns the same table string as a false result, so the return value alone does
				// not tell an error from a failed check.
				bool verified = Convert.ToBoolean(verifyResult);
				string result;
				if (verified)
				{
					result = ResourceStrings.StringTable.GetString(4400);
				}
				else
				{
					result = ResourceStrings.StringTable.GetString(4504);
				}
				return result;
			}
			catch (Exception ex)
			{
				// On failure the log entry carries the data, the signature and the certificate,
				// each after its own table label.
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447440) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace + ResourceStrings.StringTable.GetString(32818) + data + ResourceStrings.StringTable.GetString(32832) + signedData + ResourceStrings.StringTable.GetString(32854) + cert);
				return ResourceStrings.StringTable.GetString(4504);
			}
		}

		/// <summary>
		/// Returns the string form of the object from the member that GetEncryptSK's token branch
		/// also uses to get the certificate for wrapping.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				object exchangeCert = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141662), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
				{
					this.ReadInvokeResult()
				});
				return exchangeCert.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447466) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Wraps sessionKey with one of two certificates. If certPath names an existing file, it
		/// uses that file's text; otherwise it uses the certificate the component returns for the
		/// current id. Each branch has its own try, log text and "" on failure.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string sessionKey, string certPath)
		{
			// File.Exists returns false for a null, empty or unreadable path, so those cases take
			// the token branch.
			bool certFileExists = System.IO.File.Exists(certPath);
			string result;
			if (certFileExists)
			{
				ShowLog(ResourceStrings.StringTable.GetString(3447508));
				// The read and the four Replace calls run outside any try, so an I/O error here
				// reaches the caller instead of being logged. Each of the four table strings is
				// removed before the text goes to the encrypt member.
				string certText = System.IO.File.ReadAllText(certPath).Replace(ResourceStrings.StringTable.GetString(752), "").Replace(ResourceStrings.StringTable.GetString(810), "");
				certText = certText.Replace(ResourceStrings.StringTable.GetString(864), "");
				certText = certText.Replace(ResourceStrings.StringTable.GetString(870), "");
				try
				{
					object encryptedKey = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(142400), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
					{
						certText,
						sessionKey
					});
					result = encryptedKey.ToString();
				}
				catch (Exception ex)
				{
					WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447540) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				ShowLog(ResourceStrings.StringTable.GetString(3447574));
				try
				{
					string certId = this.ReadInvokeResult();
					// An empty id, which is what ReadInvokeResult returns on any failure, stops
					// here with a message and no COM call.
					if (certId == "")
					{
						this.ShowLog(ResourceStrings.StringTable.GetString(1806772));
						result = "";
					}
					else
					{
						object exchangeCert = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141662), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
						{
							certId
						});
						// Passes the certificate object as returned, whereas the file branch
						// passes the cleaned string.
						object encryptedKey = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(142400), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
						{
							exchangeCert,
							sessionKey
						});
						result = encryptedKey.ToString();
					}
				}
				catch (Exception ex2)
				{
					WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447606) + ex2.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		/// <summary>
		/// Unwraps a session key. Unlike SignData, it asks for a missing PIN before reading the
		/// certificate id, then checks the id, logs in with (id, PIN), and calls the decrypt member
		/// with (id, encryptedKey).
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
			try
			{
				bool pinMissing = this.userPin == "";
				if (pinMissing)
				{
					PinDialogs.PinEntryDialog pinDialog = new PinDialogs.PinEntryDialog();
					pinDialog.ShowDialog();
					this.userPin = pinDialog.GetPin();
				}
				string certId = this.ReadInvokeResult();
				bool noCertId = certId == "";
				string result;
				if (noCertId)
				{
					this.ShowLog(ResourceStrings.StringTable.GetString(1806772));
					result = "";
				}
				else
				{
					bool loginFailed = !Convert.ToBoolean(caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(141820), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
					{
						certId,
						this.userPin
					}));
					if (loginFailed)
					{
						// Clears the cached PIN as SignData does, but shows a different message.
						this.ShowLog(ResourceStrings.StringTable.GetString(1009684));
						this.userPin = "";
						result = "";
					}
					else
					{
						result = caComObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(142534), System.Reflection.BindingFlags.InvokeMethod, null, caComObject, new object[]
						{
							certId,
							encryptedKey
						}).ToString();
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.crit, ResourceStrings.StringTable.GetString(3447640) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(3447158) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns two fixed table lines, each ending with a line break.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientObj()
		{
			return new System.Text.StringBuilder().AppendLine(ResourceStrings.StringTable.GetString(402320)).AppendLine(ResourceStrings.StringTable.GetString(1771278));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		/// <summary>
		/// Builds the client script as lines from the table, with the application path spliced into
		/// two of them.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientJS()
		{
			string appPath = "";
			// Without an HTTP context, appPath stays "", so the two spliced lines hold only their
			// table parts.
			bool hasHttpContext = !object.ReferenceEquals(HttpContext.Current, null);
			if (hasHttpContext)
			{
				// DateTime.Now.Millisecond (0–999) is placed between two table strings, so this
				// text can change from one request to the next.
				appPath = HttpContext.Current.Request.ApplicationPath + ResourceStrings.StringTable.GetString(33814) + DateTime.Now.Millisecond + ResourceStrings.StringTable.GetString(33854);
			}
			// UseCustomLayOut chooses one of two sequences. The custom one has 18 lines and the
			// default has 17. They share the first three lines and the last stretch, including the
			// second spliced line, and the custom sequence adds one more line near its end.
			bool useCustomLayOut = UseCustomLayOut;
			System.Text.StringBuilder result;
			if (useCustomLayOut)
			{
				result = new System.Text.StringBuilder().AppendLine(ResourceStrings.StringTable.GetString(3447670)).AppendLine(ResourceStrings.StringTable.GetString(3448176)).AppendLine(ResourceStrings.StringTable.GetString(62018)).AppendLine(ResourceStrings.StringTable.GetString(3448210)).AppendLine(ResourceStrings.StringTable.GetString(3448698)).AppendLine(ResourceStrings.StringTable.GetString(3449182)).AppendLine(ResourceStrings.StringTable.GetString(3449472)).AppendLine(ResourceStrings.StringTable.GetString(1224458)).AppendLine(ResourceStrings.StringTable.GetString(1210350)).AppendLine(ResourceStrings.StringTable.GetString(2140388)).AppendLine(ResourceStrings.StringTable.GetString(3449774)).AppendLine(ResourceStrings.StringTable.GetString(3450408) + appPath + ResourceStrings.StringTable.GetString(3450584)).AppendLine(ResourceStrings.StringTable.GetString(1769228)).AppendLine(ResourceStrings.StringTable.GetString(3451134)).AppendLine(ResourceStrings.StringTable.GetString(3451680) + appPath + ResourceStrings.StringTable.GetString(3451856)).AppendLine(ResourceStrings.StringTable.GetString(3452524)).AppendLine(ResourceStrings.StringTable.GetString(3453056)).AppendLine(ResourceStrings.StringTable.GetString(3453524));
			}
			else
			{
				result = new System.Text.StringBuilder().AppendLine(ResourceStrings.StringTable.GetString(3447670)).AppendLine(ResourceStrings.StringTable.GetString(3448176)).AppendLine(ResourceStrings.StringTable.GetString(62018)).AppendLine(ResourceStrings.StringTable.GetString(3453882)).AppendLine(ResourceStrings.StringTable.GetString(3454450)).AppendLine(ResourceStrings.StringTable.GetString(1766580)).AppendLine(ResourceStrings.StringTable.GetString(1766966)).AppendLine(ResourceStrings.StringTable.GetString(2531252)).AppendLine(ResourceStrings.StringTable.GetString(134540)).AppendLine(ResourceStrings.StringTable.GetString(3455018)).AppendLine(ResourceStrings.StringTable.GetString(1768028)).AppendLine(ResourceStrings.StringTable.GetString(3455432) + appPath + ResourceStrings.StringTable.GetString(3455676)).AppendLine(ResourceStrings.StringTable.GetString(1769228)).AppendLine(ResourceStrings.StringTable.GetString(3451134)).AppendLine(ResourceStrings.StringTable.GetString(3451680) + appPath + ResourceStrings.StringTable.GetString(3451856)).AppendLine(ResourceStrings.StringTable.GetString(3453056)).AppendLine(ResourceStrings.StringTable.GetString(3453524));
			}
			return result;
		}

		/// <summary>
		/// Returns an empty builder, so this provider adds nothing through this path.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override System.Text.StringBuilder EpClientJS4JS()
		{
			return new System.Text.StringBuilder();
		}

		/// <summary>
		/// Ignores pin and returns 2 for every input.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			return 2;
		}

		/// <summary>
		/// Returns 1 for every instance.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Starts with an empty PIN, so the first signing or decrypting call prompts. The two
		/// ProgID strings are loaded here once.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LegacyCaProvider()
		{
			this.userPin = "";
			this.progIds = new string[]
			{
				ResourceStrings.StringTable.GetString(996076),
				ResourceStrings.StringTable.GetString(1104720)
			};
		}
	}
}
