/*
 * Adapts a set of late-bound COM components and two ActiveX controls to the NorvoBex.CommonCA
 * contract: certificate queries, signing, verification, key wrapping and unwrapping, PIN checks
 * and a device read. CAInit creates four COM objects from CLSIDs held in
 * ResourceStrings.StringTable. The members that use those objects call them through InvokeMember,
 * and the member names also come from that table. Certificate queries all go through certObject:
 * write a property, select an item by number, then read one result property. Because those
 * properties persist on the shared object, members that skip a setter run under whatever value an
 * earlier call left. Most failures are caught, logged and turned into an empty string or 0;
 * GetDeviceNum rethrows, and DataVerifyOnServer logs through WriteLog.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows.Forms;
using AxIWEBOALib;
using AxOCXTOCHENLib;

namespace CertificateBridge2
{
	/// <summary>
	/// Holds the four COM instances in fields. Any member that reaches a null field throws a
	/// NullReferenceException inside its own try block and returns its failure value.
	/// DataVerifyOnServer is the exception: it rebuilds verifyObject itself.
	/// </summary>
	internal class CaCertClient2 : NorvoBex.CommonCA
	{
		/// <summary>
		/// Target of CertInit and of every certificate query. GetCertEncrypt leaves property
		/// 1546122 at 1 and property 370444 at 0 on it, and later queries that do not set them
		/// inherit those values.
		/// </summary>
		private object certObject;

		/// <summary>
		/// Used only by SignData.
		/// </summary>
		private object signObject;

		/// <summary>
		/// Used by DataVerify and DataVerifyOnServer. DataVerifyOnServer recreates it from the same
		/// CLSID entry CAInit uses when it is null.
		/// </summary>
		private object verifyObject;

		/// <summary>
		/// Used by GetEncryptSK and GetDecryptSK. Its property 1546256 carries the input key before
		/// the call and holds the result after it.
		/// </summary>
		private object envelopeObject;

		/// <summary>
		/// Filled with two entries by the constructor.
		/// </summary>
		private string[] progIds;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 3;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			// Returns the field itself rather than a copy, so a caller that changes an element
			// changes what later callers see.
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int mode)
		{
			try
			{
				// Each CLSID is parsed from a table string. A malformed entry makes new Guid
				// throw, and a class that cannot be created makes CreateInstance throw; both end
				// in the catch.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(1545422)));
				certObject = Activator.CreateInstance(typeFromCLSID);
				Type typeFromCLSID2 = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(1545498)));
				signObject = Activator.CreateInstance(typeFromCLSID2);
				Type typeFromCLSID3 = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(727146)));
				verifyObject = Activator.CreateInstance(typeFromCLSID3);
				Type typeFromCLSID4 = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(1545574)));
				envelopeObject = Activator.CreateInstance(typeFromCLSID4);
				// 1 means all four objects were created. On failure, objects created before the
				// throwing line stay assigned and 0 is returned.
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1545650) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only drops the references. After this, members using these fields return their
			// failure value until CAInit runs again, apart from DataVerifyOnServer.
			certObject = null;
			signObject = null;
			verifyObject = null;
			envelopeObject = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int mode, string option, string value)
		{
			try
			{
				// Writes 0 to property 727222, the same reset that SignData, DataVerifyOnServer
				// and the envelope members apply to their own objects before working.
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(727222), BindingFlags.SetProperty, null, certObject, new object[1] { 0 });
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1545702) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// The query pattern: write 1 to property 370444, select item 7 through method
				// 1545730, then read property 1545760. ToString throws on a null result, and the
				// catch turns that into an empty string.
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(370444), BindingFlags.SetProperty, null, certObject, new object[1] { 1 });
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545730), BindingFlags.InvokeMethod, null, certObject, new object[1] { 7 });
				return certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545760), BindingFlags.GetProperty, null, certObject, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1545780) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				// Selects item 1, the same item number that GetCerType and GetCertDN select.
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(370444), BindingFlags.SetProperty, null, certObject, new object[1] { 1 });
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545730), BindingFlags.InvokeMethod, null, certObject, new object[1] { 1 });
				object certItem = certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545760), BindingFlags.GetProperty, null, certObject, new object[0]);
				// The test is LastIndexOf > 0, so a marker found only at position 0 counts as
				// absent. GetCerType applies the same two tests in the same order.
				if (certItem.ToString().LastIndexOf(ResourceStrings.StringTable.GetString(1348674)) > 0)
				{
					// Takes the text between the last start marker and the last end marker,
					// skipping two characters after the start. A start at 10 and an end at 25
					// gives Substring(12, 13). A negative length throws, and the catch yields an
					// empty string.
					return certItem.ToString().Substring(certItem.ToString().LastIndexOf(ResourceStrings.StringTable.GetString(279230)) + 2, certItem.ToString().LastIndexOf(ResourceStrings.StringTable.GetString(1348732)) - certItem.ToString().LastIndexOf(ResourceStrings.StringTable.GetString(279230)) - 2);
				}
				if (certItem.ToString().LastIndexOf(ResourceStrings.StringTable.GetString(1545812)) > 0)
				{
					return certItem.ToString().Substring(certItem.ToString().LastIndexOf(ResourceStrings.StringTable.GetString(334324)) + 2, certItem.ToString().LastIndexOf(ResourceStrings.StringTable.GetString(1504812)) - certItem.ToString().LastIndexOf(ResourceStrings.StringTable.GetString(334324)) - 2);
				}
				// Used when neither marker is found: returns the third '@'-separated piece. With
				// fewer than two '@' signs the index is out of range, and the catch returns an
				// empty string.
				return certItem.ToString().Split('@')[2].ToString();
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1545860) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				// Does not set property 370444 first, so item 5 is read under whatever value the
				// previous query left on certObject.
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545730), BindingFlags.InvokeMethod, null, certObject, new object[1] { 5 });
				object certItem = certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545760), BindingFlags.GetProperty, null, certObject, new object[0]);
				// Keeps the text before the first occurrence of the marker. With no marker,
				// IndexOf returns -1, Substring throws and the catch returns an empty string.
				return certItem.ToString().Substring(0, certItem.ToString().IndexOf(ResourceStrings.StringTable.GetString(1204)));
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1545894) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			string certDN = "";
			try
			{
				// Selects item 1 without setting property 370444, so the value left by the last
				// query applies.
				object selectResult = certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545730), BindingFlags.InvokeMethod, null, certObject, new object[1] { 1 });
				// Continues when the selection returns the success entry or returns nothing; any
				// other return gives an empty string.
				if (Convert.ToString(selectResult) == ResourceStrings.StringTable.GetString(4504) || selectResult == null)
				{
					certDN = certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545760), BindingFlags.GetProperty, null, certObject, new object[0]).ToString();
					if (!string.IsNullOrEmpty(field))
					{
						// With no match, or with a null or empty field, the whole text is returned
						// unchanged.
						int index = certDN.IndexOf(field);
						if (index >= 0)
						{
							certDN = certDN.Substring(index + field.Length);
							index = certDN.IndexOf(ResourceStrings.StringTable.GetString(279238));
							// Cuts only when the terminator lies at index 2 or later. Example:
							// field found at 5 with length 2 keeps the text from 7, and a
							// terminator at 3 in that remainder keeps three characters. A
							// terminator at 0 or 1, or none at all, leaves the remainder whole.
							if (index > 1)
							{
								certDN = certDN.Substring(0, index);
							}
						}
					}
					return certDN;
				}
				return "";
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1545930) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				// Same pattern as GetCertSN, using item 8 with property 370444 at 1.
				// GetCertEncrypt reads the same item with that property at 0.
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(370444), BindingFlags.SetProperty, null, certObject, new object[1] { 1 });
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545730), BindingFlags.InvokeMethod, null, certObject, new object[1] { 8 });
				return certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545760), BindingFlags.GetProperty, null, certObject, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1545966) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short flag)
		{
			try
			{
				signObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(727222), BindingFlags.SetProperty, null, signObject, new object[1] { 0 });
				// Invokes the sign method with the data and 1. Only a return equal to entry 4504
				// leads to reading result property 1546022; any other return gives an empty
				// string.
				if (Convert.ToString(signObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546004), BindingFlags.InvokeMethod, null, signObject, new object[2] { data, 1 })) == ResourceStrings.StringTable.GetString(4504))
				{
					return signObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546022), BindingFlags.GetProperty, null, signObject, new object[0]).ToString();
				}
				return "";
			}
			catch (Exception ex)
			{
				// The log line appends the input data after the stack trace.
				ShowLog(ResourceStrings.StringTable.GetString(1546050) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace + ResourceStrings.StringTable.GetString(11418) + data);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signedData, string cert, short mode, string extra, short hashType, short flags)
		{
			try
			{
				// Here a return equal to entry 4504 yields entry 4400, and any other return or an
				// exception yields entry 4504.
				if (Convert.ToString(verifyObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(727238), BindingFlags.InvokeMethod, null, verifyObject, new object[4] { data, signedData, cert, 1 })) == ResourceStrings.StringTable.GetString(4504))
				{
					return ResourceStrings.StringTable.GetString(4400);
				}
				return ResourceStrings.StringTable.GetString(4504);
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1546072) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace + ResourceStrings.StringTable.GetString(11418) + data + ResourceStrings.StringTable.GetString(24196) + signedData + ResourceStrings.StringTable.GetString(24218) + cert);
				return ResourceStrings.StringTable.GetString(4504);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string signedData, string cert)
		{
			try
			{
				// Recreates the verifier when CAClose has run or CAInit never did, so this member
				// works without CAInit.
				if (verifyObject == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.GetString(727146)));
					verifyObject = Activator.CreateInstance(typeFromCLSID);
				}
				verifyObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(727222), BindingFlags.SetProperty, null, verifyObject, new object[1] { 0 });
				object verifyResult = verifyObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(727238), BindingFlags.InvokeMethod, null, verifyObject, new object[4] { data, signedData, cert, 1 });
				// Only a non-null return equal to entry 4504 gives 4504. A null return, any other
				// value, or an exception gives 4400.
				if (verifyResult != null && verifyResult.ToString() == ResourceStrings.StringTable.GetString(4504))
				{
					return ResourceStrings.StringTable.GetString(4504);
				}
				return ResourceStrings.StringTable.GetString(4400);
			}
			catch (Exception ex)
			{
				// Logged through WriteLog at Error level, not through ShowLog.
				WriteLog(NorvoBex.CABase.LogLevel.Error, ResourceStrings.StringTable.GetString(1546094) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
				return ResourceStrings.StringTable.GetString(4400);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				// Writes 1 to property 1546122 and 0 to property 370444, then selects item 8.
				// Neither value is restored afterwards.
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546122), BindingFlags.SetProperty, null, certObject, new object[1] { 1 });
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(370444), BindingFlags.SetProperty, null, certObject, new object[1] { 0 });
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545730), BindingFlags.InvokeMethod, null, certObject, new object[1] { 8 });
				return certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545760), BindingFlags.GetProperty, null, certObject, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1546152) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string key, string certFile)
		{
			// Two paths. If the file exists, its text is loaded into the envelope object.
			// Otherwise the object runs without it, and property 1546386 is saved through
			// SaveCertFile. File.Exists returns false for a null or empty path, so those take the
			// second path.
			if (File.Exists(certFile))
			{
				ShowLog(ResourceStrings.StringTable.GetString(1546190));
				try
				{
					envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(727222), BindingFlags.SetProperty, null, envelopeObject, new object[1] { 0 });
					// Removes four table strings from the file text; each Replace removes every
					// occurrence, not just the first.
					string certText = File.ReadAllText(certFile).Replace(ResourceStrings.StringTable.GetString(752), "").Replace(ResourceStrings.StringTable.GetString(810), "");
					certText = certText.Replace(ResourceStrings.StringTable.GetString(864), "");
					certText = certText.Replace(ResourceStrings.StringTable.GetString(870), "");
					envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546218), BindingFlags.SetProperty, null, envelopeObject, new object[1] { certText });
					// Property 1546256 is both input and output: the key is written here, and
					// after a successful call the same property is read back as the result.
					envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546256), BindingFlags.SetProperty, null, envelopeObject, new object[1] { key });
					if (Convert.ToString(envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546286), BindingFlags.InvokeMethod, null, envelopeObject, new object[0])) == ResourceStrings.StringTable.GetString(4504))
					{
						object encryptedKey = envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546256), BindingFlags.GetProperty, null, envelopeObject, new object[0]).ToString();
						// Empties the file-text property after a successful wrap, so that text
						// does not remain on the shared envelope object.
						envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546218), BindingFlags.SetProperty, null, envelopeObject, new object[1] { "" });
						return encryptedKey.ToString();
					}
					return "";
				}
				catch (Exception ex)
				{
					ShowLog(ResourceStrings.StringTable.GetString(1546328) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
					return "";
				}
			}
			ShowLog(ResourceStrings.StringTable.GetString(1546358));
			try
			{
				envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(727222), BindingFlags.SetProperty, null, envelopeObject, new object[1] { 0 });
				envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546256), BindingFlags.SetProperty, null, envelopeObject, new object[1] { key });
				if (Convert.ToString(envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546286), BindingFlags.InvokeMethod, null, envelopeObject, new object[0])) == ResourceStrings.StringTable.GetString(4504))
				{
					// Saved before the key is read. If SaveCertFile throws, the catch returns an
					// empty string even though the envelope call succeeded.
					object encCert = envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546386), BindingFlags.GetProperty, null, envelopeObject, new object[0]).ToString();
					SaveCertFile(encCert.ToString());
					object encryptedKey = envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546256), BindingFlags.GetProperty, null, envelopeObject, new object[0]).ToString();
					return encryptedKey.ToString();
				}
				return "";
			}
			catch (Exception ex2)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1546418) + ex2.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex2.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
			try
			{
				envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(727222), BindingFlags.SetProperty, null, envelopeObject, new object[1] { 0 });
				envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546256), BindingFlags.SetProperty, null, envelopeObject, new object[1] { encryptedKey });
				// Uses the same in-out key property as GetEncryptSK, driven by method 1546448
				// instead of 1546286.
				if (Convert.ToString(envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546448), BindingFlags.InvokeMethod, null, envelopeObject, new object[0])) == ResourceStrings.StringTable.GetString(4504))
				{
					object decryptedKey = envelopeObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1546256), BindingFlags.GetProperty, null, envelopeObject, new object[0]).ToString();
					return decryptedKey.ToString();
				}
				return "";
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1546490) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.GetString(1545678) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Joins seventeen table strings in fixed order, each followed by a line break from
			// AppendLine. The caller receives the builder and may append more.
			StringBuilder script = new StringBuilder();
			script.AppendLine(ResourceStrings.StringTable.GetString(1546516));
			script.AppendLine(ResourceStrings.StringTable.GetString(1546796));
			script.AppendLine(ResourceStrings.StringTable.GetString(1547268));
			script.AppendLine(ResourceStrings.StringTable.GetString(1548378));
			script.AppendLine(ResourceStrings.StringTable.GetString(1548846));
			script.AppendLine(ResourceStrings.StringTable.GetString(1070958));
			script.AppendLine(ResourceStrings.StringTable.GetString(1549380));
			script.AppendLine(ResourceStrings.StringTable.GetString(1071734));
			script.AppendLine(ResourceStrings.StringTable.GetString(1549882));
			script.AppendLine(ResourceStrings.StringTable.GetString(1550370));
			script.AppendLine(ResourceStrings.StringTable.GetString(1550658));
			script.AppendLine(ResourceStrings.StringTable.GetString(1551284));
			script.AppendLine(ResourceStrings.StringTable.GetString(1551726));
			script.AppendLine(ResourceStrings.StringTable.GetString(1552290));
			script.AppendLine(ResourceStrings.StringTable.GetString(1552900));
			script.AppendLine(ResourceStrings.StringTable.GetString(1553214));
			script.AppendLine(ResourceStrings.StringTable.GetString(1554486));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Joins five table strings line by line, in the same way as EpClientJS.
			StringBuilder html = new StringBuilder();
			html.AppendLine(ResourceStrings.StringTable.GetString(1555034));
			html.AppendLine(ResourceStrings.StringTable.GetString(1555246));
			html.AppendLine(ResourceStrings.StringTable.GetString(732416));
			html.AppendLine(ResourceStrings.StringTable.GetString(1018376));
			html.AppendLine(ResourceStrings.StringTable.GetString(469636));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return ResourceStrings.StringTable.GetString(20854);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveCertFile(string content)
		{
			string certDir = "";
			try
			{
				// First choice is a folder under the application's startup directory. If that path
				// or creating the folder throws, the catch maps a path through the current HTTP
				// request instead. An exception raised there propagates to the caller.
				certDir = Application.StartupPath + ResourceStrings.StringTable.GetString(10530);
				if (!Directory.Exists(certDir))
				{
					Directory.CreateDirectory(certDir);
				}
			}
			catch (Exception)
			{
				certDir = HttpContext.Current.Server.MapPath(ResourceStrings.StringTable.GetString(128286));
				if (!Directory.Exists(certDir))
				{
					Directory.CreateDirectory(certDir);
				}
			}
			// The file-name entry is concatenated directly onto the folder, so the two entries
			// must form a valid path between them.
			string certFilePath = certDir + ResourceStrings.StringTable.GetString(128292);
			try
			{
				// A failed delete is only logged. The Append open below then writes the new text
				// after the old content.
				if (File.Exists(certFilePath))
				{
					File.Delete(certFilePath);
				}
			}
			catch (Exception)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1104));
			}
			FileStream certFileStream = File.Open(certFilePath, FileMode.Append, FileAccess.Write);
			// GetBytes emits no byte order mark, so the file holds only the UTF-8 bytes of the
			// content.
			byte[] contentBytes = Encoding.UTF8.GetBytes(content);
			certFileStream.Write(contentBytes, 0, contentBytes.Length);
			certFileStream.Close();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder script = new StringBuilder();
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			try
			{
				// The ActiveX wrapper needs a host, so it is added to a new Form's controls
				// between BeginInit and EndInit before any method is called.
				AxDocEdit axDocEdit = new AxDocEdit();
				Form form = new Form();
				((ISupportInitialize)(object)axDocEdit).BeginInit();
				((Control)form).Controls.Add((Control)(object)axDocEdit);
				((ISupportInitialize)(object)axDocEdit).EndInit();
				// Tries two checks in turn: first with 29 and an empty third argument, then with 1
				// and a table string. Either one returning 1 gives 1.
				if (axDocEdit.CheckUserPin(29, pin, "") == 1)
				{
					return 1;
				}
				if (axDocEdit.CheckUserPin(1, pin, ResourceStrings.StringTable.GetString(128328)) == 1)
				{
					return 1;
				}
				// 0 means both checks ran and neither returned 1. The 2 below means creating or
				// calling the control threw, so callers can tell a rejected PIN from a failure.
				return 0;
			}
			catch (Exception)
			{
				return 2;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			AxOcxToChen axOcxToChen = null;
			Form form = null;
			try
			{
				// Follows the same hosting sequence as CheckUserPin, except that BeginInit runs
				// before the Form is created.
				axOcxToChen = new AxOcxToChen();
				((ISupportInitialize)(object)axOcxToChen).BeginInit();
				form = new Form();
				form.Controls.Add((Control)(object)axOcxToChen);
				((ISupportInitialize)(object)axOcxToChen).EndInit();
				// Calls ReadSerial with 4 and returns its string unchanged.
				string result = axOcxToChen.ReadSerial(4);
				((Component)(object)axOcxToChen).Dispose();
				return result;
			}
			catch (Exception ex)
			{
				// Failures reach the caller here instead of being logged.
				throw ex;
			}
			finally
			{
				form = null;
				((Component)(object)axOcxToChen).Dispose();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			try
			{
				// Selects the same item and tests the same markers as GetCertUnitName. The result
				// names the branch that member parses: 1 for the first marker, 2 for the second, 0
				// for the '@' split or any failure.
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(370444), BindingFlags.SetProperty, null, certObject, new object[1] { 1 });
				certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545730), BindingFlags.InvokeMethod, null, certObject, new object[1] { 1 });
				object certItem = certObject.GetType().InvokeMember(ResourceStrings.StringTable.GetString(1545760), BindingFlags.GetProperty, null, certObject, new object[0]);
				if (certItem.ToString().LastIndexOf(ResourceStrings.StringTable.GetString(1348674)) > 0)
				{
					ShowLog(ResourceStrings.StringTable.GetString(1555462));
					return 1;
				}
				if (certItem.ToString().LastIndexOf(ResourceStrings.StringTable.GetString(1545812)) > 0)
				{
					ShowLog(ResourceStrings.StringTable.GetString(1555476));
					return 2;
				}
				ShowLog(ResourceStrings.StringTable.GetString(1555490));
				return 0;
			}
			catch (Exception)
			{
				ShowLog(ResourceStrings.StringTable.GetString(1555490));
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Three fixed pairs from the table. Add throws on a repeated key, so the three key
			// entries must differ.
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add(ResourceStrings.StringTable.GetString(21008), ResourceStrings.StringTable.GetString(21020));
			signInfo.Add(ResourceStrings.StringTable.GetString(21032), ResourceStrings.StringTable.GetString(1555510));
			signInfo.Add(ResourceStrings.StringTable.GetString(23024), ResourceStrings.StringTable.GetString(1555882));
			return signInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CaCertClient2()
		{
			// Runs on every construction, before the ProgID array is built.
			RuntimeInit.RuntimeBootstrap.Initialize();
			progIds = new string[2]
			{
				ResourceStrings.StringTable.GetString(23234),
				ResourceStrings.StringTable.GetString(683684)
			};
		}
	}
}
