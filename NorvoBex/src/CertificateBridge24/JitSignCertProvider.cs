/*
 * Adapts a late-bound COM signing component to the NorvoBex.CommonCA overrides. CAInit creates the
 * COM object from a CLSID and stores it in signer. The certificate, signing, verification and key
 * methods then reach it by reflection through InvokeMember, using method names looked up in the
 * string table. Those methods expect CAInit to have run first, except DataVerifyOnServer, which
 * creates the object itself when signer is null. Failures are caught, logged and turned into an
 * empty string, 0 or a table value instead of being thrown.
 */
using CaContracts;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;

namespace CertificateBridge24
{
	/// <summary>
	/// Several overrides ignore their parameters and return constants (CAType, GetCerType,
	/// CheckUserPin, EpClientAxdName), so only the members that touch signer depend on the COM
	/// component being registered.
	/// </summary>
	internal class JitSignCertProvider : NorvoBex.CommonCA
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			// Returns the field array itself, not a copy, so a caller that changes an element
			// changes what later calls return.
			return this.progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int nOption)
		{
			try
			{
				// new Guid throws FormatException if the table string is not a valid GUID, and
				// Activator.CreateInstance throws if no class is registered for that CLSID; both
				// land in the catch, which returns 0.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(624702)));
				this.signer = Activator.CreateInstance(typeFromCLSID);
				return 1;
			}
			catch (Exception ex)
			{
				// Every handler in the class builds its log text the same way: a per-method
				// prefix, the exception message, a newline, one table string they all share, then
				// the stack trace.
				ShowLog(StringTable.StringTable.GetString2(624778) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only drops the reference; afterwards any method that uses signer without recreating
			// it throws NullReferenceException inside its try and falls back to its failure value.
			this.signer = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int nCertType, string SourceInfo, string Pin)
		{
			int initResult;
			try
			{
				// nCertType, SourceInfo and Pin are not passed on; the COM method always gets the
				// single argument 0. A result of 0 maps to 1 and anything else to 0, and
				// Convert.ToInt32 reads a null return as 0, so null also counts as success.
				if (Convert.ToInt32(this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(624830), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					0
				})) != 0)
				{
					initResult = 0;
				}
				else
				{
					initResult = 1;
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(624866) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
				initResult = 0;
			}
			return initResult;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				object certSn = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(624894), BindingFlags.InvokeMethod, null, this.signer, new object[0]);
				// A null return gives an empty string instead of an exception.
				if (certSn != null)
				{
					result = certSn.ToString();
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(624930) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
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
				object unitName = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(624962), BindingFlags.InvokeMethod, null, this.signer, new object[0]);
				if (unitName != null)
				{
					result = unitName.ToString();
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(624998) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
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
				// The COM method gets the argument 1. There is no null check here, so a null
				// return makes ToString throw inside the try and the catch returns an empty
				// string.
				result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625032), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					1
				}).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(625082) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string szOIDInfo)
		{
			string result;
			try
			{
				// szOIDInfo is not used and signer is not touched: the result is always the same
				// table string, and the catch runs only if the table lookup itself throws.
				result = StringTable.StringTable.GetString2(625118);
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(625348) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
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
				// A null return throws in ToString and ends in the catch, giving an empty string.
				result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625384), BindingFlags.InvokeMethod, null, this.signer, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(625416) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string Data, short nBase64Code)
		{
			string result;
			try
			{
				// Seven positional arguments go to the COM method: the caller's Data, a table
				// string, 0, 0, another table string, 0 and an empty string. nBase64Code is not
				// forwarded, so only these fixed arguments set the output form.
				result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625454), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					Data,
					StringTable.StringTable.GetString2(625478),
					0,
					0,
					StringTable.StringTable.GetString2(625508),
					0,
					""
				}).ToString();
			}
			catch (Exception ex)
			{
				// The input Data is appended after the stack trace, so a long payload makes the
				// log entry long.
				ShowLog(StringTable.StringTable.GetString2(625562) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + Data);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string SignResultdata, string SourceData, string UniqueID, short nbase64code, string HashData, short nHashType, short nCerttype)
		{
			string result;
			try
			{
				// Verification takes two calls on the same COM object: the first, given SourceData
				// and an empty second argument, must return 1; then the second, given
				// SignResultdata, UniqueID and 4, must return a non-empty string. nbase64code,
				// HashData, nHashType and nCerttype are not used.
				if (Convert.ToInt32(this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625584), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					SourceData,
					""
				})) != 1)
				{
					// Any failing step yields table string 69826, including a null first result,
					// which Convert.ToInt32 reads as 0; only both steps passing yields 11324.
					result = StringTable.StringTable.GetString2(69826);
				}
				else if (string.IsNullOrEmpty(Convert.ToString(this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(74400), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					SignResultdata,
					UniqueID,
					4
				}))))
				{
					result = StringTable.StringTable.GetString2(69826);
				}
				else
				{
					result = StringTable.StringTable.GetString2(11324);
				}
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(625614) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + SignResultdata + StringTable.StringTable.GetString2(94774) + SourceData + StringTable.StringTable.GetString2(94796) + UniqueID);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string SignResultdata, string SourceData, string UniqueID)
		{
			string result;
			try
			{
				// Creates the COM object on demand with the same CLSID as CAInit, so this method
				// works even if CAInit never ran or CAClose cleared signer; the new object stays
				// in signer for later calls.
				if (this.signer == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(624702)));
					this.signer = Activator.CreateInstance(typeFromCLSID);
				}
				// Runs the same two calls as DataVerify, but here a failing check returns 11324
				// and both checks passing returns 69826, the opposite pairing from DataVerify.
				if (Convert.ToInt32(this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625584), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					SourceData,
					""
				})) != 1)
				{
					result = StringTable.StringTable.GetString2(11324);
				}
				else if (string.IsNullOrEmpty(Convert.ToString(this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(74400), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					SignResultdata,
					UniqueID,
					4
				}))))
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
				// Logs through WriteLog at Error level instead of ShowLog, and returns 11324, the
				// same value as a failed check.
				this.WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(625636) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
				result = StringTable.StringTable.GetString2(11324);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				// A null return throws in ToString and ends in the catch, giving an empty string.
				result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625664), BindingFlags.InvokeMethod, null, this.signer, new object[0]).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(625694) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string KEK, string enKey)
		{
			// Stays empty when the file branch's check does not return 2, since that path sets no
			// other value.
			string result = "";
			// enKey is treated as a file path: when the file exists its contents feed the key
			// call, otherwise the key is produced from KEK alone.
			if (File.Exists(enKey))
			{
				ShowLog(StringTable.StringTable.GetString2(625732));
				try
				{
					// The whole file is read and two table strings are stripped from it before it
					// is passed on; an unreadable file throws into the catch below.
					string Key = File.ReadAllText(enKey).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
					// The method used for verification is called here with an empty first argument
					// and the cleaned key text second; only a result of 2 continues.
					if (Convert.ToInt32(this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625584), BindingFlags.InvokeMethod, null, this.signer, new object[]
					{
						"",
						Key
					})) == 2)
					{
						// This call with 1 precedes the key call in both branches; the branches
						// differ only in the mode argument, 3 with a key file and 1 without.
						this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625760), BindingFlags.InvokeMethod, null, this.signer, new object[]
						{
							1
						});
						result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625806), BindingFlags.InvokeMethod, null, this.signer, new object[]
						{
							KEK,
							3,
							StringTable.StringTable.GetString2(625836)
						}).ToString();
					}
				}
				catch (Exception ex)
				{
					ShowLog(StringTable.StringTable.GetString2(625876) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				ShowLog(StringTable.StringTable.GetString2(625906));
				try
				{
					this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625760), BindingFlags.InvokeMethod, null, this.signer, new object[]
					{
						1
					});
					// Same call as the file branch but with mode 1; a null return throws in
					// ToString and the catch returns an empty string.
					result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625806), BindingFlags.InvokeMethod, null, this.signer, new object[]
					{
						KEK,
						1,
						StringTable.StringTable.GetString2(625836)
					}).ToString();
				}
				catch (Exception ex2)
				{
					ShowLog(StringTable.StringTable.GetString2(625934) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string strPIN)
		{
			string result;
			try
			{
				// Passes strPIN and 0; a null return throws in ToString and falls into the catch,
				// giving an empty string.
				result = this.signer.GetType().InvokeMember(StringTable.StringTable.GetString2(625964), BindingFlags.InvokeMethod, null, this.signer, new object[]
				{
					strPIN,
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(625994) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(624806) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Returns an empty builder, so this provider adds no script here.
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Builds the script from 16 table strings; AppendLine adds Environment.NewLine after
			// each, and the call order is the line order in the output.
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(626020));
			script.AppendLine(StringTable.StringTable.GetString2(626332));
			script.AppendLine(StringTable.StringTable.GetString2(626716));
			script.AppendLine(StringTable.StringTable.GetString2(627094));
			script.AppendLine(StringTable.StringTable.GetString2(627464));
			script.AppendLine(StringTable.StringTable.GetString2(627836));
			script.AppendLine(StringTable.StringTable.GetString2(628192));
			script.AppendLine(StringTable.StringTable.GetString2(628590));
			script.AppendLine(StringTable.StringTable.GetString2(628930));
			script.AppendLine(StringTable.StringTable.GetString2(391392));
			script.AppendLine(StringTable.StringTable.GetString2(629320));
			script.AppendLine(StringTable.StringTable.GetString2(629878));
			script.AppendLine(StringTable.StringTable.GetString2(630448));
			script.AppendLine(StringTable.StringTable.GetString2(630790));
			script.AppendLine(StringTable.StringTable.GetString2(631354));
			script.AppendLine(StringTable.StringTable.GetString2(118890));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Two table strings, each followed by a newline.
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(631788));
			script.AppendLine(StringTable.StringTable.GetString2(632014));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string szPin)
		{
			// Returns 2 for any szPin without consulting the component.
			return 2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Three fixed entries, all from the table. The collection initializer calls Add, so if
			// two keys resolved to the same string it would throw ArgumentException.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(632218)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(634878)
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public JitSignCertProvider()
		{
			// Fills the array that GetProgID returns; nothing else assigns it.
			this.progIds = new string[]
			{
				StringTable.StringTable.GetString2(113970),
				StringTable.StringTable.GetString2(636114)
			};
		}

		/// <summary>
		/// Late-bound COM instance, typed as object so every call goes through InvokeMember; null
		/// until CAInit or DataVerifyOnServer creates it, and again after CAClose.
		/// </summary>
		private object signer;

		private string[] progIds;
	}
}
