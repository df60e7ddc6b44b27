/*
 * Exposes a COM component, created from a CLSID held in the string table, through the
 * NorvoBex.CommonCA overrides, so callers can load a certificate, read its fields, sign, verify
 * and encrypt or decrypt keys. Every component call is late-bound through InvokeMember on
 * cspObject, with the member name and fixed arguments taken from the string table. CAInit has to
 * run first, because most methods use cspObject without creating it; only DataVerifyOnServer
 * creates it on its own. CAClose drops the object and resets the cached load flag and certificate
 * text. Each method catches its own exceptions, logs the message and stack trace, and returns 0,
 * an empty string or the string-table failure value instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using AxiSignaturePortalLib;
using AxIWEBOALib;
using Bootstrap;
using CaProviderBase = NorvoBex.CommonCA;
using NorvoBex;
using ResourceStrings;

namespace CertificateCaClient2
{
	using StringTable = global::ResourceStrings.StringTable;
	/// <summary>
	/// Holds one component instance per provider, plus a flag and a cached string that let
	/// CertInit, SignData and GetEncryptSK skip repeated load and read calls until CAClose.
	/// </summary>
	internal class CaCertProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Set to two empty strings in the constructor. GetProgID returns this same array, so a
		/// caller that writes into it changes what later calls see.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Null until CAInit or DataVerifyOnServer, and null again after CAClose. While it is null,
		/// component calls throw NullReferenceException inside each try, so the failure value is
		/// returned.
		/// </summary>
		private object cspObject;

		/// <summary>
		/// Takes Convert.ToBoolean of the load call's return value. While it stays false, the next
		/// CertInit or SignData repeats the load.
		/// </summary>
		private bool isCertLoaded;

		/// <summary>
		/// Starts as "" and is reset to "" by CAClose. An empty value from the read call leaves it
		/// empty, so the read runs again on the next CertInit or GetEncryptSK.
		/// </summary>
		private string certContent;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 55;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int option)
		{
			try
			{
				// If the string is not a GUID, new Guid throws. If the class is not registered,
				// Activator.CreateInstance throws. Both cases reach the catch and return 0.
				Type typeFromProgID = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(272268)));
				cspObject = Activator.CreateInstance(typeFromProgID);
				// Returns 1 on success. The option argument is not used.
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1487956) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Clearing all three fields means a later CAInit followed by CertInit loads and reads
			// the certificate again rather than reusing the earlier state.
			cspObject = null;
			isCertLoaded = false;
			certContent = "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int option, string param1, string param2)
		{
			int result;
			try
			{
				// Runs on every CertInit, unlike the load and read steps below. Its result is
				// converted to a string and discarded, so only its effect on the component
				// matters; an exception from it skips the remaining steps.
				cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272408), BindingFlags.InvokeMethod, null, cspObject, new object[1]
				{
					StringTable.uxNGTSVKIAB(1488020)
				}).ToString();
				// Loading happens at most once per CAInit. After isCertLoaded becomes true, the
				// load call is skipped here and in SignData until CAClose.
				if (!isCertLoaded)
				{
					// Passes one string-table value and two empty strings. SignData makes the same
					// load call with three empty strings.
					isCertLoaded = Convert.ToBoolean(cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272490), BindingFlags.InvokeMethod, null, cspObject, new object[3]
					{
						StringTable.uxNGTSVKIAB(1488080),
						"",
						""
					}));
				}
				// certContent is read only while empty, so the first successful read is kept
				// until CAClose.
				if (string.IsNullOrEmpty(certContent))
				{
					certContent = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272546), BindingFlags.InvokeMethod, null, cspObject, new object[3]
					{
						StringTable.uxNGTSVKIAB(1488080),
						"",
						""
					}).ToString();
				}
				// Reports 1 whenever no call threw, even if the load returned false and
				// isCertLoaded is still false.
				result = 1;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488112) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				// GetCertSN, GetCertUnitName, GetCertValidDate, GetCertDN and GetCertConext all
				// call the same component member. Only the selector argument differs between them.
				result = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272632), BindingFlags.InvokeMethod, null, cspObject, new object[1]
				{
					StringTable.uxNGTSVKIAB(178)
				}).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488146) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			string result;
			try
			{
				string unitInfo = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272632), BindingFlags.InvokeMethod, null, cspObject, new object[1]
				{
					StringTable.uxNGTSVKIAB(272704)
				}).ToString();
				// The unit text is split on '@'. With the prefix, a value shaped like "prefix@x@y"
				// gives "y"; without it, "x@y" gives "y". Too few segments throws
				// IndexOutOfRangeException, which the catch turns into "".
				if (unitInfo.StartsWith(StringTable.uxNGTSVKIAB(1488184)))
				{
					result = unitInfo.Split('@')[2];
				}
				else
				{
					result = unitInfo.Split('@')[1];
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488194) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				result = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272632), BindingFlags.InvokeMethod, null, cspObject, new object[1]
				{
					StringTable.uxNGTSVKIAB(272766)
				}).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488234) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string field)
		{
			string result;
			try
			{
				// The field argument is not passed on, so every call returns the same item
				// whatever field is requested.
				result = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272632), BindingFlags.InvokeMethod, null, cspObject, new object[1]
				{
					StringTable.uxNGTSVKIAB(272832)
				}).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488276) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			string result;
			try
			{
				// GetCertEncrypt sends this same selector to a different member.
				result = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272632), BindingFlags.InvokeMethod, null, cspObject, new object[1]
				{
					StringTable.uxNGTSVKIAB(272894)
				}).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488318) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short signType)
		{
			string result;
			try
			{
				// Loads the certificate on demand when CertInit has not succeeded. The load result
				// is not checked before signing, so a failed load shows up only through the sign
				// call.
				if (!isCertLoaded)
				{
					isCertLoaded = Convert.ToBoolean(cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272490), BindingFlags.InvokeMethod, null, cspObject, new object[3]
					{
						"",
						"",
						""
					}));
				}
				// Passes the data, a fixed string-table value and false. The signType argument is
				// not used.
				result = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272964), BindingFlags.InvokeMethod, null, cspObject, new object[3]
				{
					data,
					StringTable.uxNGTSVKIAB(914508),
					false
				}).ToString();
			}
			catch (Exception ex)
			{
				// The log line includes the full input data after the stack trace.
				ShowLog(StringTable.uxNGTSVKIAB(1488362) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace + StringTable.uxNGTSVKIAB(32656) + data);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string cert, string signature, short dataFormat, string extraInfo, short signFormat, short hashType)
		{
			try
			{
				// Only signature and data reach the component. cert, dataFormat, extraInfo,
				// signFormat and hashType are not used. A true result maps to one string-table
				// value; false or an exception maps to the other.
				return (Convert.ToBoolean(cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1488390), BindingFlags.InvokeMethod, null, cspObject, new object[3]
				{
					signature,
					StringTable.uxNGTSVKIAB(273086),
					data
				}))) ? StringTable.uxNGTSVKIAB(4400) : StringTable.uxNGTSVKIAB(4504);
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488456) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace + StringTable.uxNGTSVKIAB(32818) + data + StringTable.uxNGTSVKIAB(32832) + cert + StringTable.uxNGTSVKIAB(32854) + signature);
				return StringTable.uxNGTSVKIAB(4504);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string cert, string signature)
		{
			try
			{
				// Creates the component when none exists, so server verification works without
				// CAInit. The new object stays in cspObject and later calls reuse it until
				// CAClose.
				if (cspObject == null)
				{
					Type typeFromProgID = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(272268)));
					cspObject = Activator.CreateInstance(typeFromProgID);
				}
				return (Convert.ToBoolean(cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1488390), BindingFlags.InvokeMethod, null, cspObject, new object[3]
				{
					signature,
					StringTable.uxNGTSVKIAB(273086),
					data
				}))) ? StringTable.uxNGTSVKIAB(4400) : StringTable.uxNGTSVKIAB(4504);
			}
			catch (Exception ex)
			{
				// Logs through WriteLog at ERROR level, where the other methods use ShowLog, and
				// leaves the inputs out of the message.
				WriteLog(CABase.LogLevel.ERROR, StringTable.uxNGTSVKIAB(1488484) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				return StringTable.uxNGTSVKIAB(4504);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				result = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(273124), BindingFlags.InvokeMethod, null, cspObject, new object[1]
				{
					StringTable.uxNGTSVKIAB(272894)
				}).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488518) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string certFile)
		{
			string result;
			// Picks between two encryption calls depending on whether certFile exists.
			// File.ReadAllText runs outside any try, so a read error after the existence check
			// goes to the caller.
			if (File.Exists(certFile))
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488562));
				// Removes four fixed substrings from the file text before passing it to the
				// component.
				string certText = File.ReadAllText(certFile).Replace(StringTable.uxNGTSVKIAB(752), "").Replace(StringTable.uxNGTSVKIAB(810), "");
				certText = certText.Replace(StringTable.uxNGTSVKIAB(864), "");
				certText = certText.Replace(StringTable.uxNGTSVKIAB(870), "");
				try
				{
					// Fills the shared certContent cache if it is empty, using three empty
					// arguments where CertInit passes a string-table value. The cached text itself
					// is not passed to the encryption call.
					if (string.IsNullOrEmpty(certContent))
					{
						certContent = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272546), BindingFlags.InvokeMethod, null, cspObject, new object[3]
						{
							"",
							"",
							""
						}).ToString();
					}
					// File branch: sends the cleaned certificate text, a fixed value, the data and
					// a second fixed value.
					result = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(273236), BindingFlags.InvokeMethod, null, cspObject, new object[4]
					{
						certText,
						StringTable.uxNGTSVKIAB(273086),
						data,
						StringTable.uxNGTSVKIAB(914730)
					}).ToString();
					return result;
				}
				catch (Exception ex2)
				{
					ShowLog(StringTable.uxNGTSVKIAB(1488596) + ex2.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex2.StackTrace);
					return "";
				}
			}
			ShowLog(StringTable.uxNGTSVKIAB(1488632));
			try
			{
				if (string.IsNullOrEmpty(certContent))
				{
					certContent = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(272546), BindingFlags.InvokeMethod, null, cspObject, new object[3]
					{
						"",
						"",
						""
					}).ToString();
				}
				// No-file branch: calls a different member with only the data and the same
				// trailing fixed value, so no external certificate text is supplied.
				result = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(273368), BindingFlags.InvokeMethod, null, cspObject, new object[2]
				{
					data,
					StringTable.uxNGTSVKIAB(914730)
				}).ToString();
				return result;
			}
			catch (Exception ex3)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488666) + ex3.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex3.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string encryptedKey)
		{
			string result;
			try
			{
				// Passes the encrypted key with the same fixed value used by DataVerify and the
				// encryption calls. Any failure returns "".
				result = cspObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(273454), BindingFlags.InvokeMethod, null, cspObject, new object[2]
				{
					encryptedKey,
					StringTable.uxNGTSVKIAB(273086)
				}).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1488702) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// Both branches append 21 string-table lines, each followed by a newline. They share
			// their first five lines and several later ones, but differ in the middle, and their
			// last two lines come in opposite order.
			if (UseCustomLayOut)
			{
				script.AppendLine(StringTable.uxNGTSVKIAB(1488734));
				script.AppendLine(StringTable.uxNGTSVKIAB(1488804));
				script.AppendLine(StringTable.uxNGTSVKIAB(1489054));
				script.AppendLine(StringTable.uxNGTSVKIAB(1489338));
				script.AppendLine(StringTable.uxNGTSVKIAB(1489718));
				script.AppendLine(StringTable.uxNGTSVKIAB(1490098));
				script.AppendLine(StringTable.uxNGTSVKIAB(1490422));
				script.AppendLine(StringTable.uxNGTSVKIAB(1490918));
				script.AppendLine(StringTable.uxNGTSVKIAB(1491218));
				script.AppendLine(StringTable.uxNGTSVKIAB(1491548));
				script.AppendLine(StringTable.uxNGTSVKIAB(1210350));
				script.AppendLine(StringTable.uxNGTSVKIAB(1491810));
				script.AppendLine(StringTable.uxNGTSVKIAB(1492058));
				script.AppendLine(StringTable.uxNGTSVKIAB(278572));
				script.AppendLine(StringTable.uxNGTSVKIAB(1492368));
				script.AppendLine(StringTable.uxNGTSVKIAB(1492716));
				script.AppendLine(StringTable.uxNGTSVKIAB(919416));
				script.AppendLine(StringTable.uxNGTSVKIAB(1493108));
				script.AppendLine(StringTable.uxNGTSVKIAB(280436));
				script.AppendLine(StringTable.uxNGTSVKIAB(217480));
				script.AppendLine(StringTable.uxNGTSVKIAB(1493594));
			}
			else
			{
				script.AppendLine(StringTable.uxNGTSVKIAB(1488734));
				script.AppendLine(StringTable.uxNGTSVKIAB(1488804));
				script.AppendLine(StringTable.uxNGTSVKIAB(1489054));
				script.AppendLine(StringTable.uxNGTSVKIAB(1489338));
				script.AppendLine(StringTable.uxNGTSVKIAB(1489718));
				script.AppendLine(StringTable.uxNGTSVKIAB(275500));
				script.AppendLine(StringTable.uxNGTSVKIAB(1493930));
				script.AppendLine(StringTable.uxNGTSVKIAB(1494526));
				script.AppendLine(StringTable.uxNGTSVKIAB(1494926));
				script.AppendLine(StringTable.uxNGTSVKIAB(1495356));
				script.AppendLine(StringTable.uxNGTSVKIAB(1495716));
				script.AppendLine(StringTable.uxNGTSVKIAB(1496000));
				script.AppendLine(StringTable.uxNGTSVKIAB(1496332));
				script.AppendLine(StringTable.uxNGTSVKIAB(278572));
				script.AppendLine(StringTable.uxNGTSVKIAB(1496728));
				script.AppendLine(StringTable.uxNGTSVKIAB(1492716));
				script.AppendLine(StringTable.uxNGTSVKIAB(919416));
				script.AppendLine(StringTable.uxNGTSVKIAB(1493108));
				script.AppendLine(StringTable.uxNGTSVKIAB(280436));
				script.AppendLine(StringTable.uxNGTSVKIAB(1493594));
				script.AppendLine(StringTable.uxNGTSVKIAB(217480));
			}
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			// Always returns the same three lines. No instance state is read.
			html.AppendLine(StringTable.uxNGTSVKIAB(1497226));
			html.AppendLine(StringTable.uxNGTSVKIAB(220838));
			html.AppendLine(StringTable.uxNGTSVKIAB(220632));
			return html;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Returns a new, empty builder on each call.
			StringBuilder script = new StringBuilder();
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return StringTable.uxNGTSVKIAB(13234);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			AxDocEdit axDocEdit = null;
			Form form = null;
			try
			{
				// An ActiveX wrapper has to be added to a container between BeginInit and EndInit
				// before its methods can be called. That is the only reason a Form is created
				// here, and the form is never shown.
				axDocEdit = new AxDocEdit();
				form = new Form();
				axDocEdit.BeginInit();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();
				// The control's integer result is returned unchanged. Any exception, including one
				// raised while the control is created, returns 0.
				return axDocEdit.CheckUserPin(19, pin, StringTable.uxNGTSVKIAB(1488020));
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1497448) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				return 0;
			}
			finally
			{
				form = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			AxiSignaturePortalLib.AxiSignaturePortal axiSignaturePortal = null;
			Form form = null;
			try
			{
				axiSignaturePortal = new AxiSignaturePortalLib.AxiSignaturePortal();
				axiSignaturePortal.BeginInit();
				form = new Form();
				form.Controls.Add(axiSignaturePortal);
				axiSignaturePortal.EndInit();
				// Turns off the control's own messages before the key serial is read.
				axiSignaturePortal.WebShowInternalMsg(isshow: false);
				string keySn = axiSignaturePortal.WebGetKeySn();
				// A null or empty serial is returned as "".
				if (!string.IsNullOrEmpty(keySn))
				{
					return keySn;
				}
				return "";
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.uxNGTSVKIAB(1497484) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1487990) + ex.StackTrace);
				return "";
			}
			finally
			{
				// Disposes the control in every case, including after an exception. The null check
				// covers a failure in its constructor.
				axiSignaturePortal?.Dispose();
				form = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// A new dictionary with three fixed pairs is built on each call. Dictionary.Add throws
			// on a duplicate key, so the three key strings must stay distinct.
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add(StringTable.uxNGTSVKIAB(29190), StringTable.uxNGTSVKIAB(29202));
			signInfo.Add(StringTable.uxNGTSVKIAB(29214), StringTable.uxNGTSVKIAB(1497526));
			signInfo.Add(StringTable.uxNGTSVKIAB(31974), StringTable.uxNGTSVKIAB(1499418));
			return signInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CaCertProvider()
		{
			// Runs before any field is assigned. The fields set below match the state that CAClose
			// leaves, apart from cspObject, which CAInit still has to create.
			RuntimeInitializer.Initialize();
			progIds = new string[2]
			{
				"",
				""
			};
			certContent = "";
		}
	}
}
