/*
 * Adapts a COM certificate component to the NorvoBex.CommonCA contract. CAInit creates the COM
 * object from a CLSID held in ResourceStrings. Every certificate, signing, verification and key
 * operation then calls a method on that object through late-bound InvokeMember, with the method
 * names and fixed arguments also read from ResourceStrings. CertInit runs the sign and encrypt
 * initialisation calls once each and latches the outcome in two flags, which CAClose clears
 * together with the object. Most operations catch any exception, write its message and stack trace
 * through WriteLog, and return 0, "" or a resource string, while DataVerifyOnServer lets
 * exceptions reach its caller.
 */
using System;
using System.Collections.Generic;
using System.Text;
using NorvoBex;
using System.Windows.Forms;
using CaPluginBase = NorvoBex.CommonCA;
using Resources;
namespace CertificateBridge
{
	using ResourceStrings = global::Resources.ResourceStrings;
	/// <summary>
	/// Holds one COM instance per provider object, so all calls on one instance share the same
	/// object and the same initialisation state.
	/// </summary>
	class ComCertProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Returned by reference from GetProgID, so a caller that writes into the array changes
		/// what later calls see.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Null until CAInit succeeds and again after CAClose; while it is null, the wrapped
		/// methods throw inside their try blocks and return their failure value.
		/// </summary>
		private object comObject;

		/// <summary>
		/// True once the sign initialisation call has reported success; CertInit and SignData test
		/// it to skip repeating that call until CAClose resets it.
		/// </summary>
		private bool signInitDone;

		/// <summary>
		/// Latched like signInitDone but for the encrypt initialisation call; only CertInit sets
		/// it, and it never affects CertInit's return value.
		/// </summary>
		private bool encryptInitDone;

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ComCertProvider()
		{
			progIds = new string[] { "", "" };
		}

		/// <summary>
		/// Returns a constant type code.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 90;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		/// <summary>
		/// Returns 1 when the COM object is created and 0 when the CLSID parse, type lookup or
		/// activation throws. The parameter d is not read. On failure comObject keeps whatever it
		/// held before.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int d)
		{
			try
			{
				// Guid's constructor throws FormatException if the resource text is not a GUID,
				// and that exception lands in the catch below.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.GetString(2568234)));
				comObject = Activator.CreateInstance(typeFromCLSID);
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568310) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Drops the COM reference and both latches, so the next CertInit repeats both
		/// initialisation calls once CAInit has created a new object.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			comObject = null;
			signInitDone = false;
			encryptInitDone = false;
		}

		/// <summary>
		/// Returns 1 only when the sign latch is true. The encrypt call still runs afterwards, and
		/// if it throws, the catch returns 0 even though signInitDone stays true. iType, sConfig
		/// and sContainer are not passed on.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int iType, string sConfig, string sContainer)
		{
			int result;
			try
			{
				if (!signInitDone)
				{
					// The COM result goes through Convert.ToBoolean, so a null result becomes
					// false and the call is retried on the next CertInit.
					signInitDone = Convert.ToBoolean(comObject.GetType().InvokeMember(ResourceStrings.GetString(1564792), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4]
					{
						"",
						"",
						"",
						ResourceStrings.GetString(111096)
					}));
				}
				if (!encryptInitDone)
				{
					encryptInitDone = Convert.ToBoolean(comObject.GetType().InvokeMember(ResourceStrings.GetString(111204), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4]
					{
						"",
						"",
						"",
						ResourceStrings.GetString(111096)
					}));
				}
				// A false encrypt result is ignored here; only the sign latch decides the return
				// value.
				result = signInitDone ? 1 : 0;
			}
			catch (Exception ex)
			{
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568370) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		/// <summary>
		/// Reads one certificate attribute through the same query method that GetCertValidDate,
		/// GetCertDN and GetCertConext use; only the argument differs.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				object obj = comObject.GetType().InvokeMember(ResourceStrings.GetString(111290), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					ResourceStrings.GetString(178)
				});
				// A null COM result makes ToString throw, and the catch then returns "".
				result = obj.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568402) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Chooses one of two parsing rules by checking whether the upper-cased text from the DN
		/// query contains a fixed resource string.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				if (comObject.GetType().InvokeMember(ResourceStrings.GetString(111290), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					ResourceStrings.GetString(111490)
				}).ToString()
					.ToUpper()
					.Contains(ResourceStrings.GetString(667942)))
				{
					object obj = comObject.GetType().InvokeMember(ResourceStrings.GetString(111290), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1]
					{
						ResourceStrings.GetString(2568438)
					});
					// Returns the text after the first '=' in the first comma-separated part, for
					// example "X=abc,Y=def" gives "abc", and "X=a=b" gives "a" because only the
					// second piece is kept. A part with no '=' throws IndexOutOfRangeException,
					// which is caught.
					return obj.ToString().Split(new char[1]
					{
						','
					})[0].Split('=')[1];
				}
				object obj2 = comObject.GetType().InvokeMember(ResourceStrings.GetString(111290), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					ResourceStrings.GetString(2568438)
				});
				// Returns the text between the first '@' and the next '|', for example "u@org|x"
				// gives "org"; with no '@' the index throws and the method returns "".
				return obj2.ToString().Split(new char[1]
				{
					'@'
				})[1].Split('|')[0];
			}
			catch (Exception ex)
			{
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568460) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns the COM result's string form unchanged, with no date parsing.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				object obj = comObject.GetType().InvokeMember(ResourceStrings.GetString(111290), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					ResourceStrings.GetString(179202)
				});
				result = obj.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568498) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Issues the same query as the first call in GetCertUnitName; strCertID is not passed to
		/// the COM object.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertDN(string strCertID)
		{
			string result;
			try
			{
				result = comObject.GetType().InvokeMember(ResourceStrings.GetString(111290), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					ResourceStrings.GetString(111490)
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568538) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Uses the same resource argument as GetCertEncrypt but sends it to a different COM
		/// method.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				return comObject.GetType().InvokeMember(ResourceStrings.GetString(111290), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					ResourceStrings.GetString(111552)
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568578) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Runs the sign initialisation if the latch is unset, passing four empty strings where
		/// CertInit passes a resource string as the fourth. It then signs Plaintext with a fixed
		/// resource argument and false.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignData(string Plaintext, short iHashAlg)
		{
			try
			{
				if (!signInitDone)
				{
					// A false result leaves the latch unset, but the signing call below still
					// runs.
					signInitDone = Convert.ToBoolean(comObject.GetType().InvokeMember(ResourceStrings.GetString(1564792), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4]
					{
						"",
						"",
						"",
						""
					}));
				}
				return comObject.GetType().InvokeMember(ResourceStrings.GetString(111622), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[3]
				{
					Plaintext,
					ResourceStrings.GetString(191070),
					false
				}).ToString();
			}
			catch (Exception ex)
			{
				// The log entry ends with the full Plaintext after a resource separator.
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568620) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace + ResourceStrings.GetString(11418) + Plaintext);
				return "";
			}
		}

		/// <summary>
		/// Sends UniqueID and Plaintext to the verification method and maps a true result to the
		/// 4400 resource string. A false result or any exception maps to the 4504 string.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerify(string Plaintext, string Signature, string UniqueID, short iHashAlg, string sUnSignData, short iEncode, short iCertDigestAlg)
        {
            try
            {
                object obj = comObject.GetType().InvokeMember(ResourceStrings.GetString(816990), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2]
                {
                    UniqueID,
                    Plaintext
                });
                if (Convert.ToBoolean(obj))
                {
                    return ResourceStrings.GetString(4400);
                }
                return ResourceStrings.GetString(4504);
            }
            catch (Exception ex)
            {
                WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568646) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
                return ResourceStrings.GetString(4504);
            }
        }
		/// <summary>
		/// Has no try block, so activation and invocation errors propagate to the caller. If
		/// comObject is null, it builds the object the same way CAInit does, but it does not set
		/// either latch.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string Plaintext, string Signature, string UniqueID)
		{
			if (comObject == null)
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(ResourceStrings.GetString(2568234)));
				comObject = Activator.CreateInstance(typeFromCLSID);
			}
			object obj = comObject.GetType().InvokeMember(ResourceStrings.GetString(816990), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2]
			{
				UniqueID,
				Plaintext
			});
			// Maps a true result to the 4504 string and a false one to 4400, the reverse of the
			// mapping in DataVerify.
			if (Convert.ToBoolean(obj))
			{
				return ResourceStrings.GetString(4504);
			}
			return ResourceStrings.GetString(4400);
		}

		/// <summary>
		/// Returns the COM result's string form, or "" if the call throws or returns null.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				object obj = comObject.GetType().InvokeMember(ResourceStrings.GetString(111782), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					ResourceStrings.GetString(111552)
				});
				result = obj.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568672) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Treats sk as a file path. If the file exists, its text goes through the load branch;
		/// otherwise the method re-runs encrypt initialisation. Both branches end with the same key
		/// call on strCertID. The File.Exists, ReadAllText and ShowLog calls sit outside the try
		/// blocks.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string strCertID, string sk)
		{
			if (System.IO.File.Exists(sk))
			{
				ShowLog(ResourceStrings.GetString(2568714));
				// Removes every occurrence of four resource strings from the file text before
				// passing it to the COM object; an empty result is still passed on.
				string text = System.IO.File.ReadAllText(sk).Replace(ResourceStrings.GetString(752), "").Replace(ResourceStrings.GetString(810), "");
				text = text.Replace(ResourceStrings.GetString(864), "");
				text = text.Replace(ResourceStrings.GetString(870), "");
				try
				{
					// Only the call's side effect is used; its string form is discarded. A null
					// result throws and is caught.
					comObject.GetType().InvokeMember(ResourceStrings.GetString(2568746), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[1]
					{
						text
					}).ToString();
					return comObject.GetType().InvokeMember(ResourceStrings.GetString(1396022), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2]
					{
						strCertID,
						ResourceStrings.GetString(2568778)
					}).ToString();
				}
				catch (Exception ex)
				{
					WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568790) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
					return "";
				}
			}
			ShowLog(ResourceStrings.GetString(2568824));
			try
			{
				// The result is not checked and encryptInitDone is not updated, so a later
				// CertInit still makes its own encrypt call.
				comObject.GetType().InvokeMember(ResourceStrings.GetString(111204), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[4]
				{
					"",
					"",
					"",
					ResourceStrings.GetString(111096)
				});
				return comObject.GetType().InvokeMember(ResourceStrings.GetString(1396022), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					strCertID,
					ResourceStrings.GetString(2568778)
				}).ToString();
			}
			catch (Exception ex2)
			{
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568856) + ex2.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex2.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Passes GUID with a fixed resource argument and returns the COM result's string form, or
		/// "" on any exception.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string GUID)
		{
			string result;
			try
			{
				result = comObject.GetType().InvokeMember(ResourceStrings.GetString(1396102), System.Reflection.BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					GUID,
					ResourceStrings.GetString(111096)
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(global::NorvoBex.CABase.LogLevel.Error, ResourceStrings.GetString(2568890) + ex.Message + Environment.NewLine + ResourceStrings.GetString(2568342) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Builds nineteen lines of resource text. The first and fourth lines and the last six are
		/// the same in both branches, and UseCustomLayOut selects the other eleven. AppendLine adds
		/// Environment.NewLine after each line.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			if (UseCustomLayOut)
			{
				stringBuilder.AppendLine(ResourceStrings.GetString(2568920));
				stringBuilder.AppendLine(ResourceStrings.GetString(2568996));
				stringBuilder.AppendLine(ResourceStrings.GetString(2569296));
				stringBuilder.AppendLine(ResourceStrings.GetString(853538));
				stringBuilder.AppendLine(ResourceStrings.GetString(2569622));
				stringBuilder.AppendLine(ResourceStrings.GetString(2569948));
				stringBuilder.AppendLine(ResourceStrings.GetString(2570828));
				stringBuilder.AppendLine(ResourceStrings.GetString(2571136));
				stringBuilder.AppendLine(ResourceStrings.GetString(2571472));
				stringBuilder.AppendLine(ResourceStrings.GetString(27318));
				stringBuilder.AppendLine(ResourceStrings.GetString(2571732));
				stringBuilder.AppendLine(ResourceStrings.GetString(2571998));
				stringBuilder.AppendLine(ResourceStrings.GetString(2572312));
				stringBuilder.AppendLine(ResourceStrings.GetString(2572782));
				stringBuilder.AppendLine(ResourceStrings.GetString(2573164));
				stringBuilder.AppendLine(ResourceStrings.GetString(2573522));
				stringBuilder.AppendLine(ResourceStrings.GetString(119058));
				stringBuilder.AppendLine(ResourceStrings.GetString(2573856));
				stringBuilder.AppendLine(ResourceStrings.GetString(2574024));
			}
			else
			{
				stringBuilder.AppendLine(ResourceStrings.GetString(2568920));
				stringBuilder.AppendLine(ResourceStrings.GetString(2574232));
				stringBuilder.AppendLine(ResourceStrings.GetString(2574484));
				stringBuilder.AppendLine(ResourceStrings.GetString(853538));
				stringBuilder.AppendLine(ResourceStrings.GetString(2574762));
				stringBuilder.AppendLine(ResourceStrings.GetString(2575172));
				stringBuilder.AppendLine(ResourceStrings.GetString(2576088));
				stringBuilder.AppendLine(ResourceStrings.GetString(2576492));
				stringBuilder.AppendLine(ResourceStrings.GetString(2576924));
				stringBuilder.AppendLine(ResourceStrings.GetString(673854));
				stringBuilder.AppendLine(ResourceStrings.GetString(2577274));
				stringBuilder.AppendLine(ResourceStrings.GetString(2577618));
				stringBuilder.AppendLine(ResourceStrings.GetString(2578016));
				stringBuilder.AppendLine(ResourceStrings.GetString(2572782));
				stringBuilder.AppendLine(ResourceStrings.GetString(2573164));
				stringBuilder.AppendLine(ResourceStrings.GetString(2573522));
				stringBuilder.AppendLine(ResourceStrings.GetString(119058));
				stringBuilder.AppendLine(ResourceStrings.GetString(2573856));
				stringBuilder.AppendLine(ResourceStrings.GetString(2574024));
			}
			return stringBuilder;
		}

		/// <summary>
		/// Returns two fixed resource lines, each ending in a newline.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(ResourceStrings.GetString(2578656));
			stringBuilder.AppendLine(ResourceStrings.GetString(887498));
			return stringBuilder;
		}

		/// <summary>
		/// Always returns an empty string.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return ResourceStrings.GetString(20854);
		}

		/// <summary>
		/// Returns a new, empty StringBuilder on each call.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder result = new StringBuilder();
			return result;
		}

		/// <summary>
		/// Returns 2 whatever sPin holds; the PIN is not sent to the COM object.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string sPin)
		{
			return 2;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Builds a new dictionary on each call. Dictionary.Add throws ArgumentException on a
		/// repeated key, so the three key resource strings must differ.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add(ResourceStrings.GetString(21008), ResourceStrings.GetString(21020));
			dictionary.Add(ResourceStrings.GetString(21032), ResourceStrings.GetString(858800));
			dictionary.Add(ResourceStrings.GetString(23024), ResourceStrings.GetString(2578878));
			return dictionary;
		}
	}
}
