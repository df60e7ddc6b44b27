/*
 * Wraps a COM component, created from a class ID taken from the string table, as one more
 * certificate provider on the NorvoBex.CommonCA base class. Every device operation calls members
 * by name through late-bound InvokeMember on the shared certControl field. Most operations follow
 * the same sequence: SetConnectionParams sets the name, port and option; a connect member receives
 * those values; then the real call runs; then a status member is read. The public overrides wrap
 * these helpers in try/catch, log any failure through WriteLog or ShowLog, and return an empty
 * string or an error code instead of throwing. CAInit, or the lazy creation in DataVerifyOnServer,
 * must give certControl a value before the helpers run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;

namespace CertificateAuthority5 
{
	class CaCertProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Set by CAInit, GetDeviceNum, CheckUserPin and DataVerifyOnServer. Cleared by CAClose,
		/// and by CheckUserPin when it finishes; GetDeviceNum puts back the one it found.
		/// </summary>
		private object certControl;

		/// <summary>
		/// Filled once in the constructor with two string-table entries, and returned by reference
		/// from GetProgID.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Starts as an empty string. Only a non-empty name in SetConnectionParams replaces it.
		/// </summary>
		private string deviceName;

		/// <summary>
		/// Starts as a string-table default from the constructor. Every caller in this class passes
		/// an empty option, so that default is what reaches the connect member.
		/// </summary>
		private string deviceOption;

		/// <summary>
		/// Never assigned in the constructor, so it starts at 0. SetConnectionParams overwrites it
		/// on every call.
		/// </summary>
		private int devicePort;

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Fixed identifier that this provider reports to the base class.
			return 85;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int d)
		{
			int result;
			try
			{
				// The GUID string must parse, otherwise the Guid constructor throws
				// FormatException. GetTypeFromCLSID returns a COM type even when the class is not
				// registered, so a missing component usually shows up later, at CreateInstance,
				// and lands in the catch block.
				Type typeFromCLSID = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(194496)));
				this.certControl = System.Activator.CreateInstance(typeFromCLSID);
				result = 1;
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(713634) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only drops the reference; no member of the COM object is called here. A later helper
			// call on this instance throws until CAInit runs again.
			certControl = null;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int d, string e, string i)
		{
			int result;
			try
			{
				// Does nothing and always returns 1, so the catch block below cannot be reached.
				result = 1;
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(713694) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void SetConnectionParams(string name, int port, string option)
		{
            // A null or empty name leaves the previous deviceName in place, so one call cannot
            // blank it.
            if (name != null && name != "")
            {
                this.deviceName = name;
            }
            // An int's string form is never empty, so this check always passes and the port is
            // replaced on every call; passing 0 sets devicePort to 0.
            if (port.ToString() != "")
            {
                this.devicePort = port;
            }
            if (option != null && option != "")
            {
                this.deviceOption = option;
            }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ReadCertificate(int certType)
		{
			object certContent = "";
			// The connect member receives the stored name, port and option, and its return value
			// is read as an int status. Zero lets the operation go ahead; anything else stops it.
			// Convert.ToInt32 throws if the returned value can't be converted, and the caller's
			// catch handles that.
			int status = System.Convert.ToInt32(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
			{
				this.deviceName, 
				this.devicePort, 
				this.deviceOption
			}));
			// On a nonzero status, the text from another COM member is shown through ShowLog, and
			// the method returns the initial empty string without calling the read member.
			if (status != 0)
			{
				base.ShowLog(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194694), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null).ToString());
				return certContent.ToString();
			}
			// certType chooses which certificate the device returns. The callers here pass 2 for
			// the certificate that the Get*Cert field methods parse, and 1 in GetCertEncrypt and
			// GetEncryptSK.
			certContent = this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194734), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
			{
				certType
			});
			// A status is read after the read call. A nonzero value is only shown; certContent is
			// still returned, so the caller cannot tell this failure from a success.
			status = System.Convert.ToInt32(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194758), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null));
			if (status != 0)
			{
				base.ShowLog(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194694), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null).ToString());
			}
			return certContent.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetCertField(string cert, int fieldId)
		{
			object fieldValue = "";
			// Opens the device connection again even though the caller has usually just done so in
			// ReadCertificate. Each helper stands alone and does not assume an earlier connection.
			int status = System.Convert.ToInt32(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
			{
				this.deviceName, 
				this.devicePort, 
				this.deviceOption
			}));
			if (status != 0)
			{
				base.ShowLog(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194694), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null).ToString());
				return fieldValue.ToString();
			}
			// The certificate text and a numeric field selector go to the parse member. Callers
			// use 2, 12, 15 and 20, and the result is returned as a string.
			fieldValue = this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194800), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
			{
				cert, 
				fieldId
			});
			status = System.Convert.ToInt32(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194758), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null));
			if (status != 0)
			{
				base.ShowLog(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194694), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null).ToString());
			}
			return fieldValue.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string SignWithDevice(string data, int flag)
		{
			object signedData = "";
			// Same connect-and-check guard as ReadCertificate: a nonzero status returns an empty
			// string before anything is signed.
			int status = System.Convert.ToInt32(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
			{
				this.deviceName, 
				this.devicePort, 
				this.deviceOption
			}));
			if (status != 0)
			{
				base.ShowLog(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194694), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null).ToString());
				return signedData.ToString();
			}
			// Before signing, a setter member gets two fixed string-table arguments. Its return
			// value is ignored, so a failure here shows only if it throws.
			this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(713726), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
			{
				StringTable.StringTable.GetString2(713752), 
				StringTable.StringTable.GetString2(713772)
			});
			// data and flag go to the signing member, and its result is returned as text whatever
			// the status check below reports.
			signedData = this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194832), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
			{
				data, 
				flag
			});
			status = System.Convert.ToInt32(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194758), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null));
			if (status != 0)
			{
				base.ShowLog(this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194694), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, null).ToString());
			}
			return signedData.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string VerifySignature(string data, string signature, string cert, int flag)
		{
			// Unlike the other helpers, the connect status is not checked, so verification goes
			// ahead even when the connection fails.
			this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
			{
				this.deviceName, 
				this.devicePort, 
				this.deviceOption
			});
			// Only the signature argument reaches the COM member. The result's ToString() is the
			// verdict string that DataVerify compares.
			object verifyResult = this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(713786), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
			{
				signature
			});
			return verifyResult.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				// Resets the name to a string-table value, the port to 0 and leaves the option
				// unchanged, then reads certificate type 2.
				this.SetConnectionParams(StringTable.StringTable.GetString2(713828), 0, "");
				object signCert = this.ReadCertificate(2);
				// Field selector 2 is applied to the certificate text. If the device read failed,
				// the empty string is passed on to the parse member.
				result = this.GetCertField(signCert.ToString(), 2);
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(713840) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			string result;
			try
			{
				this.SetConnectionParams(StringTable.StringTable.GetString2(713828), 0, "");
				object signCert = this.ReadCertificate(2);
				// Same path as GetCertSN, but with field selector 15.
				result = this.GetCertField(signCert.ToString(), 15);
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(713876) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				this.SetConnectionParams(StringTable.StringTable.GetString2(713828), 0, "");
				object signCert = this.ReadCertificate(2);
				// Substring(0, 6) throws ArgumentOutOfRangeException when the field is shorter
				// than 6 characters. The catch then logs the error and returns "".
				string shortDate = this.GetCertField(signCert.ToString(), 12).Substring(0, 6);
				// A fixed string-table prefix is put in front of the six characters. The slicing
				// below needs fullDate to have at least 8 characters, so the prefix must be at
				// least 2 long.
				string fullDate = StringTable.StringTable.GetString2(194986) + shortDate;
				// Cuts the string into 4, 2 and 2 characters joined by a string-table separator.
				// For example, if the field starts 250131 and the prefix were the hypothetical AB,
				// fullDate is AB250131 and the parts are AB25, 01 and 31.
				result = fullDate.Substring(0, 4) + StringTable.StringTable.GetString2(68788) + fullDate.Substring(4, 2) + StringTable.StringTable.GetString2(68788) + fullDate.Substring(6, 2);
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(713914) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertDN(string d)
		{
			string result;
			try
			{
				this.SetConnectionParams(StringTable.StringTable.GetString2(713828), 0, "");
				object signCert = this.ReadCertificate(2);
				// The d parameter is not used. The result always comes from field selector 20 of
				// certificate type 2.
				result = this.GetCertField(signCert.ToString(), 20);
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(713954) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			string result;
			try
			{
				this.SetConnectionParams(StringTable.StringTable.GetString2(713828), 0, "");
				// Returns the raw text of certificate type 2 as the device gives it, or "" when
				// the connect status is nonzero.
				result = this.ReadCertificate(2);
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(713994) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignData(string d, short e)
		{
			string result;
			try
			{
				this.SetConnectionParams(StringTable.StringTable.GetString2(713828), 0, "");
				// The short parameter e is not passed on; SignWithDevice always gets flag 0.
				result = this.SignWithDevice(d, 0);
			}
			catch (System.Exception ex)
			{
				// The failure log also includes the input data d after a string-table separator.
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(714036) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + d);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
		{
			string result;
			try
			{
				this.SetConnectionParams(StringTable.StringTable.GetString2(713828), 0, "");
				// The arguments are passed as (data, signature=i, cert=e). When the returned text
				// equals string-table entry 69826, the result is entry 11324; any other text, or
				// an exception, gives 69826.
				if (this.VerifySignature(d, i, e, 0) == StringTable.StringTable.GetString2(69826))
				{
					result = StringTable.StringTable.GetString2(11324);
				}
				else
				{
					result = StringTable.StringTable.GetString2(69826);
				}
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(714062) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string d, string e, string i)
		{
			string result;
			try
			{
				// Creates the COM object lazily when CAInit has not run or CAClose has cleared it.
				// The new instance stays in certControl after the method returns.
				if (this.certControl == null)
				{
					Type typeFromCLSID = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(194496)));
					this.certControl = System.Activator.CreateInstance(typeFromCLSID);
				}
				this.SetConnectionParams(StringTable.StringTable.GetString2(713828), 0, "");
				// The connection defaults just stored are not used here. The connect member
				// instead gets a different string-table name, port 0 and a string-table option,
				// and its status is ignored.
				this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					StringTable.StringTable.GetString2(714088), 
					0, 
					StringTable.StringTable.GetString2(714106)
				});
				// Only i, the signature argument, is verified. Matching entry 69826 returns 69826;
				// anything else returns 11324.
				if (this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(713786), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					i
				}).ToString() == StringTable.StringTable.GetString2(69826))
				{
					result = StringTable.StringTable.GetString2(69826);
				}
				else
				{
					result = StringTable.StringTable.GetString2(11324);
				}
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(714124) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				// An exception returns 11324, the same value as a failed verification.
				result = StringTable.StringTable.GetString2(11324);
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				this.SetConnectionParams(StringTable.StringTable.GetString2(713828), 0, "");
				result = this.ReadCertificate(1);
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(714156) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string d, string e)
		{
			string encryptedKey;
			// When e names an existing file, the certificate comes from that file, and the device
			// connection is neither configured nor opened on this branch.
			if (System.IO.File.Exists(e))
			{
				base.ShowLog(StringTable.StringTable.GetString2(714198));
				// ReadAllText loads the file, and four string-table substrings are removed one
				// after another, each Replace running on the result of the one before. The
				// stripped text is what the encrypt member receives as the certificate.
				string certBase64 = System.IO.File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(80340), "");
				certBase64 = certBase64.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					// d and the certificate text go to the encrypt member. Any exception,
					// including a null certControl, gives an empty string.
					encryptedKey = this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(195732), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
					{
						d, 
						certBase64
					}).ToString();
				}
				catch (System.Exception ex)
				{
					base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(714230) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
					encryptedKey = "";
				}
			}
			else
			{
				base.ShowLog(StringTable.StringTable.GetString2(714264));
				try
				{
					// When no file is found, certificate type 1 is read from the device instead. A
					// nonzero connect status makes it "", which is then passed on to the encrypt
					// member.
					this.SetConnectionParams(StringTable.StringTable.GetString2(713828), 0, "");
					string encryptCert = this.ReadCertificate(1).ToString();
					encryptedKey = this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(195732), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
					{
						d, 
						encryptCert
					}).ToString();
				}
				catch (System.Exception ex)
				{
					base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(714296) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
					encryptedKey = "";
				}
			}
			return encryptedKey;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string d)
		{
			string result;
			try
			{
				// d goes to the decrypt member without any connection setup, so this relies on a
				// certControl already created and connected by an earlier call.
				result = this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(195872), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					d
				}).ToString();
			}
			catch (System.Exception ex)
			{
				base.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(714330) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Builds the client script from 23 string-table lines in a fixed order, each ended by
			// AppendLine, and returns the same builder.
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(195938));
			script.AppendLine(StringTable.StringTable.GetString2(196114));
			script.AppendLine(StringTable.StringTable.GetString2(714360));
			script.AppendLine(StringTable.StringTable.GetString2(715014));
			script.AppendLine(StringTable.StringTable.GetString2(715712));
			script.AppendLine(StringTable.StringTable.GetString2(716524));
			script.AppendLine(StringTable.StringTable.GetString2(199042));
			script.AppendLine(StringTable.StringTable.GetString2(716898));
			script.AppendLine(StringTable.StringTable.GetString2(717354));
			script.AppendLine(StringTable.StringTable.GetString2(717810));
			script.AppendLine(StringTable.StringTable.GetString2(718182));
			script.AppendLine(StringTable.StringTable.GetString2(718552));
			script.AppendLine(StringTable.StringTable.GetString2(201414));
			script.AppendLine(StringTable.StringTable.GetString2(719036));
			script.AppendLine(StringTable.StringTable.GetString2(719378));
			script.AppendLine(StringTable.StringTable.GetString2(202726));
			script.AppendLine(StringTable.StringTable.GetString2(720062));
			script.AppendLine(StringTable.StringTable.GetString2(720518));
			script.AppendLine(StringTable.StringTable.GetString2(720920));
			script.AppendLine(StringTable.StringTable.GetString2(721356));
			script.AppendLine(StringTable.StringTable.GetString2(721916));
			script.AppendLine(StringTable.StringTable.GetString2(722274));
			return script.AppendLine(StringTable.StringTable.GetString2(102530));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			// Two string-table lines of client object markup, returned in a new builder on each
			// call.
			html.AppendLine(StringTable.StringTable.GetString2(206034));
			return html.AppendLine(StringTable.StringTable.GetString2(206252));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// This provider supplies no script, so callers get an empty builder.
			return new StringBuilder();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			// An empty string means this provider has no client handler name.
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(69820);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			// Saves the current object so the finally block can restore it, even if CreateInstance
			// or a later call throws.
			object previous = certControl;
			string result;
			try
			{
				Type typeFromCLSID = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(194496)));
				// A new instance is used only for this query. The connect call that follows
				// hard-codes the string-table name, port 0 and an empty option, and ignores its
				// status.
				this.certControl = System.Activator.CreateInstance(typeFromCLSID);
				this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
				{
					StringTable.StringTable.GetString2(713828), 
					0, 
					""
				});
				result = this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(722748), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[0]).ToString().ToString();
			}
			catch (System.Exception ex)
			{
				base.ShowLog(StringTable.StringTable.GetString2(722800) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				result = "";
			}
			finally
			{
				// Restoring here means the temporary instance is dropped, and the caller's
				// connected object, or null, is in place again for later helper calls.
				certControl = previous;
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string d)
		{
			object previous = certControl;
			int result;
			try
			{
				Type typeFromCLSID = System.Type.GetTypeFromCLSID(new System.Guid(StringTable.StringTable.GetString2(194496)));
				this.certControl = System.Activator.CreateInstance(typeFromCLSID);
				// A null or empty PIN returns 0 without contacting the device. The new instance
				// was still created, and the finally block still discards it.
				if (string.IsNullOrEmpty(d))
				{
					result = 0;
				}
				else
				{
					this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(194670), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
					{
						StringTable.StringTable.GetString2(713828), 
						0, 
						""
					});
					// The PIN goes to the check member. A returned text equal to entry 69826 gives
					// 1, and any other text gives 0.
					if (this.certControl.GetType().InvokeMember(StringTable.StringTable.GetString2(206456), System.Reflection.BindingFlags.InvokeMethod, null, this.certControl, new object[]
					{
						d
					}).ToString() == StringTable.StringTable.GetString2(69826))
					{
						result = 1;
					}
					else
					{
						result = 0;
					}
				}
			}
			catch (System.Exception ex)
			{
				base.ShowLog(StringTable.StringTable.GetString2(722840) + ex.Message + System.Environment.NewLine + StringTable.StringTable.GetString2(713666) + ex.StackTrace);
				// 2 is the exception case, kept apart from 0 so callers can tell a failed call
				// from a rejected or missing PIN.
				result = 2;
			}
			finally
			{
				// Puts back the instance that was active before the call, so checking a PIN never
				// replaces the caller's connection.
				certControl = previous;
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			// Constant value reported to the base class; no device call is made.
			return 1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// A new dictionary of three string-table pairs is built on each call. If two of the
			// keys were equal, the initializer's Add would throw ArgumentException.
			return new System.Collections.Generic.Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(722874)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(723626)
				}
			};
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CaCertProvider()
		{
			// Both entries come from the string table. GetProgID returns this array itself, so a
			// caller that changes an element changes it for this instance.
			this.progIds = new string[]
			{
				StringTable.StringTable.GetString2(209538),
				StringTable.StringTable.GetString2(209576)
			};
			this.deviceName = "";
			// The default option is set once here. SetConnectionParams only replaces it with a
			// non-empty value, and no caller in this class passes one.
			this.deviceOption = StringTable.StringTable.GetString2(209634);
		}
	}
}
