/*
 * Wraps a COM component, created from a class ID held in the string table, behind the
 * NorvoBex.CommonCA overrides so that callers can read certificate fields, sign and verify data,
 * and wrap or unwrap keys through late-bound InvokeMember calls. CAInit must succeed first: it
 * stores the instance in ComObject, which the field, signing, verifying and key methods use, and
 * CAClose drops it again. A fixed four-call setup sequence produces a handle string that is cached
 * in CertInfo. CertInit fills that cache, and the readers reload it through LoadCertInfo whenever
 * it is empty. Most wrappers catch, log and return an empty or fixed value, while LoadCertInfo,
 * ReadCertField, ReadSubjectField, GetCertSubject and GetDeviceNum let exceptions reach the
 * caller.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Configuration;
using System.Reflection;
namespace CertificateAuthority3
{
	/// <summary>
	/// One instance holds one COM object and one cached handle. If members run before CAInit
	/// succeeds, ComObject is null and InvokeMember throws NullReferenceException; the catching
	/// wrappers turn that into their failure values.
	/// </summary>
	internal class CaClient6 : NorvoBex.CommonCA
	{
		/// <summary>
		/// Set by CAInit and cleared by CAClose. It is null before the first successful CAInit and
		/// after CAClose.
		/// </summary>
		private object ComObject { get; set; }

		/// <summary>
		/// Holds the handle string returned by the fourth setup call. The constructor sets it to
		/// empty so that the IsNullOrEmpty checks load it on first use. An empty result stays
		/// empty, so the next reader runs the setup again.
		/// </summary>
		private string CertInfo { get; set; }

		/// <summary>
		/// Built in the constructor as two elements: a string-table entry followed by an empty
		/// string. GetProgID hands out this same array, so a caller that writes into it changes
		/// what later calls see.
		/// </summary>
		private string[] ProgIds { get; set; }

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// A constant returned unchanged on every call.
			return 159;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.ProgIds;
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CAInit(int d)
		{
			int result;
			try
			{
				// Resolves the COM class from the CLSID text and creates it. A malformed GUID
				// string throws in the Guid constructor, and a class that cannot be created makes
				// CreateInstance throw. Both cases end in the catch below.
				var comType = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1028956)));
				ComObject = Activator.CreateInstance(comType);
				// Returns 1 for success and 0 for failure. The parameter d is not used.
				result = 1;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1256786) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only the reference is dropped. No explicit COM release is made, so the object goes
			// away when the runtime collects its wrapper. Later calls that use ComObject throw
			// until CAInit runs again.
			ComObject = null;
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CertInit(int d, string e, string i)
		{
			int result;
			try
			{
				// The setup sequence that LoadCertInfo, CheckUserPin and GetDeviceNum repeat. One
				// call passes 2 and a string, two calls to a second method pass pairs of values,
				// and a final call returns the handle. The parameters d, e and i are not used.
				ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1256846), BindingFlags.InvokeMethod, null, ComObject, new object[]
				{
					2,
					StringTable.StringTable.GetString2(1256890)
				});
				ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1256964), BindingFlags.InvokeMethod, null, ComObject, new object[]
				{
					StringTable.StringTable.GetString2(144),
					3
				});
				ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1256964), BindingFlags.InvokeMethod, null, ComObject, new object[]
				{
					StringTable.StringTable.GetString2(69826),
					StringTable.StringTable.GetString2(69794)
				});
				// If the COM method returns null, ToString throws NullReferenceException, and the
				// catch turns that into 0.
				CertInfo = ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1256994), BindingFlags.InvokeMethod, null, ComObject, new object[]
				{
					"",
					1,
					0,
					""
				}).ToString();
				// An empty handle counts as failure but is still stored. Because CertInfo stays
				// empty, later readers retry the setup through LoadCertInfo.
				if (string.IsNullOrEmpty(CertInfo))
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257026) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string LoadCertInfo()
		{
			ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1256846), BindingFlags.InvokeMethod, null, ComObject, new object[]
			{
				2,
				StringTable.StringTable.GetString2(1256890)
			});
			ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1256964), BindingFlags.InvokeMethod, null, ComObject, new object[]
			{
				StringTable.StringTable.GetString2(144),
				3
			});
			ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1256964), BindingFlags.InvokeMethod, null, ComObject, new object[]
			{
				StringTable.StringTable.GetString2(69826),
				StringTable.StringTable.GetString2(69794)
			});
			return ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1256994), BindingFlags.InvokeMethod, null, ComObject, new object[]
			{
				"",
				1,
				0,
				""
			}).ToString();
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadCertField(int d)
		{
			// Lazy load. The handle is fetched only when CertInfo is empty, so after a successful
			// CertInit no setup calls repeat.
			if (string.IsNullOrEmpty(CertInfo))
			{
				CertInfo = LoadCertInfo();
			}
			// Works in two steps: the handle is turned into a context string, then that context
			// and the index d go to a second method. For example, GetCertSN passes d = 2 and
			// returns that method's answer for index 2 as text.
			string certContext = ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, ComObject, new object[]
			{
					CertInfo
			}).ToString();
			return ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), BindingFlags.InvokeMethod, null, ComObject, new object[]
			{
				certContext,
				d
			}).ToString();
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSN()
		{
			try
			{
				// Any exception from ReadCertField is logged and turned into an empty string,
				// including the one thrown for a null ComObject.
				return this.ReadCertField(2);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257058) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
			}
			return "";
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertUnitName()
		{
			try
			{
				// Same pattern as GetCertSN, but with index 23.
				return this.ReadCertField(23);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257094) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
			}
			return "";
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertValidDate()
		{
			try
			{
				// Keeps only the text before the first space, so "X Y" gives "X". A result with no
				// space is returned whole, and an empty result gives an empty string.
				return this.ReadCertField(18).Split(new char[]
				{
					' '
				})[0];
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257132) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
			}
			return "";
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertDN(string dName)
		{
			try
			{
				// dName is ignored. Every call reads index 8.
				return this.ReadCertField(8);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257172) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
			}
			return "";
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertConext()
		{
			try
			{
				if (string.IsNullOrEmpty(CertInfo))
				{
					CertInfo = LoadCertInfo();
				}
				// Returns the first step of ReadCertField on its own, without a field lookup.
				string certContext = ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), BindingFlags.InvokeMethod, null, ComObject, new object[]
				{
					CertInfo
				}).ToString();
				if (certContext != null)
				{
					return certContext;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257212) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
				return "";
			}
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string SignData(string inData, short isDetached)
		{
			try
			{
				if (string.IsNullOrEmpty(CertInfo))
				{
					CertInfo = LoadCertInfo();
				}
				// The length passed is the UTF-16 character count of inData. A null inData throws
				// here, and the catch returns an empty string.
				int dataLength = inData.Length;
				string signedData = ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), BindingFlags.InvokeMethod, null, ComObject, new object[]
				{
					CertInfo,
					inData,
					dataLength
				}).ToString();
				// A result equal to entry 69826 is treated as failure and mapped to an empty
				// string. DataVerify returns the same entry when verification fails.
				if (signedData != StringTable.StringTable.GetString2(69826))
				{
					return signedData;
				}
				return "";
			}
			catch (Exception ex)
			{
				// The log line also carries the full inData text after the stack trace.
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257254) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + inData);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerify(string inData, string derCert, string signature, short isBase64, string CrlStr, short CrlIsBase64, short CrlChecked)
		{
			try
			{
				// Only derCert, inData, its length and signature reach the COM call. isBase64,
				// CrlStr, CrlIsBase64 and CrlChecked are not used.
				int dataLength = inData.Length;
				// The COM answer is compared with entry 11324. A match returns that entry;
				// anything else returns entry 69826. Callers therefore only ever see these two
				// strings, and an exception also yields 69826.
				if (ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), BindingFlags.InvokeMethod, null, ComObject, new object[]
				{
					derCert,
					inData,
					dataLength,
					signature
				}).ToString() == StringTable.StringTable.GetString2(11324))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257280) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + inData + StringTable.StringTable.GetString2(94774) + derCert + StringTable.StringTable.GetString2(94796) + signature);
				return StringTable.StringTable.GetString2(69826);
			}
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string DataVerifyOnServer(string inData, string derCert, string signature)
		{
			// Makes no call and always returns the same value as a failed DataVerify.
			return StringTable.StringTable.GetString2(69826);
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertEncrypt()
		{
			try
			{
				if (string.IsNullOrEmpty(CertInfo))
				{
					CertInfo = LoadCertInfo();
				}
				// Follows the pattern of GetCertConext, but applies a different COM method to the
				// handle.
				string encryptCert = ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, ComObject, new object[]
				{
					CertInfo
				}).ToString();
				if (encryptCert != null)
				{
					return encryptCert;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257306) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
				return "";
			}
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetEncryptSK(string SKText, string keyPath)
		{
			// Starts empty and is returned as is if neither branch assigns it.
			string result = "";
			// The certificate used to wrap SKText comes from one of two sources: the file at
			// keyPath when it exists, otherwise the one obtained from the cached handle.
			if (File.Exists(keyPath))
			{
				try
				{
					ShowLog(StringTable.StringTable.GetString2(1257348));
					// Four string-table markers are stripped from the file text before it is
					// passed on. Each Replace removes every occurrence, and the order of removal
					// does not change the outcome unless one marker contains another.
					string certText = File.ReadAllText(keyPath).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
					certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
					certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
					// A read error or a null COM result throws, and the catch below returns an
					// empty string.
					result = ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79806), BindingFlags.InvokeMethod, null, ComObject, new object[]
					{
						certText,
						SKText
					}).ToString();
				}
				catch (Exception ex)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257380) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
					return "";
				}
			}
			else
			{
				try
				{
					// This branch runs when keyPath does not exist, including when it is null or
					// empty, because File.Exists returns false for those.
					ShowLog(StringTable.StringTable.GetString2(1257414));
					if (string.IsNullOrEmpty(CertInfo))
					{
						CertInfo = LoadCertInfo();
					}
					string encryptCert = ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), BindingFlags.InvokeMethod, null, ComObject, new object[]
					{
						CertInfo
					}).ToString();
					if (encryptCert != null)
					{
						// The certificate obtained from the handle is wrapped around SKText the
						// same way the file text is in the other branch.
						result = ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79806), BindingFlags.InvokeMethod, null, ComObject, new object[]
						{
							encryptCert,
							SKText
						}).ToString();
					}
				}
				catch (Exception ex2)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257446) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex2.StackTrace);
					return "";
				}
			}
			return result;
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDecryptSK(string EncData)
		{
			try
			{
				if (string.IsNullOrEmpty(CertInfo))
				{
					CertInfo = LoadCertInfo();
				}
				// EncData is passed together with the handle. An empty or null result maps to an
				// empty string, as does any exception.
				string decryptedKey = ComObject.GetType().InvokeMember(StringTable.StringTable.GetString2(79714), BindingFlags.InvokeMethod, null, ComObject, new object[]
				{
					CertInfo,
					EncData
				}).ToString();
				if (decryptedKey != "" && decryptedKey != null)
				{
					return decryptedKey;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1257480) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
				return "";
			}
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS()
		{
			// Builds a script from fixed string-table lines, appended in order with one AppendLine
			// each. Only one line includes values from configuration.
			var script = new StringBuilder();
			// The five empty defaults keep settingParts[0] and settingParts[1] valid when the setting is missing
			// or empty.
			string[] settingParts = new string[]
			{
				"",
				"",
				"",
				"",
				""
			};
			// Read from appSettings under a string-table key. A missing key gives null, which
			// keeps the five empty defaults.
			string configValue = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(1210)];
			if (!string.IsNullOrEmpty(configValue))
			{
				// A configured value needs at least one ':' so that settingParts[1] exists. For example,
				// "a:b" gives settingParts[0] = "a" and settingParts[1] = "b". Any parts after the second are
				// ignored.
				settingParts = configValue.Split(new char[]
				{
					':'
				});
			}
			script.AppendLine(StringTable.StringTable.GetString2(1257510));
			script.AppendLine(StringTable.StringTable.GetString2(371372));
			script.AppendLine(StringTable.StringTable.GetString2(1257586));
			script.AppendLine(StringTable.StringTable.GetString2(379494));
			script.AppendLine(StringTable.StringTable.GetString2(1257946));
			script.AppendLine(StringTable.StringTable.GetString2(1258212));
			script.AppendLine(StringTable.StringTable.GetString2(1258554));
			script.AppendLine(StringTable.StringTable.GetString2(1258880));
			script.AppendLine(StringTable.StringTable.GetString2(1259328));
			script.AppendLine(StringTable.StringTable.GetString2(1259788));
			script.AppendLine(StringTable.StringTable.GetString2(1260324));
			// Places the two configured parts between fixed fragments. A configured value with no
			// ':' splits into a single element, so settingParts[1] throws
			// IndexOutOfRangeException, and this method does not catch it.
			script.AppendLine(StringTable.StringTable.GetString2(1260632) + settingParts[0] + StringTable.StringTable.GetString2(375312) + settingParts[1] + StringTable.StringTable.GetString2(1261064));
			script.AppendLine(StringTable.StringTable.GetString2(1261606));
			script.AppendLine(StringTable.StringTable.GetString2(1261954));
			script.AppendLine(StringTable.StringTable.GetString2(1262178));
			script.AppendLine(StringTable.StringTable.GetString2(1262412));
			script.AppendLine(StringTable.StringTable.GetString2(1263044));
			script.AppendLine(StringTable.StringTable.GetString2(1263580));
			script.AppendLine(StringTable.StringTable.GetString2(1264080));
			script.AppendLine(StringTable.StringTable.GetString2(1264628));
			script.AppendLine(StringTable.StringTable.GetString2(1264860));
			script.AppendLine(StringTable.StringTable.GetString2(1265344));
			script.AppendLine(StringTable.StringTable.GetString2(1265464));
			script.AppendLine(StringTable.StringTable.GetString2(379742));
			// Each call returns a new builder, so callers can append to it without affecting other
			// calls.
			return script;
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientObj()
		{
			var html = new StringBuilder();
			// A single fixed line from the string table.
			html.AppendLine(StringTable.StringTable.GetString2(380386));
			return html;
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string EpClientAxdName()
		{
			// Returns an empty string on every call.
			return "";
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ZhengShuType()
		{
			// A fixed string-table entry.
			return StringTable.StringTable.GetString2(69820);
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override StringBuilder EpClientJS4JS()
		{
			// Returns a new empty builder, so callers get nothing to emit.
			return new StringBuilder();
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckPinLevel()
		{
			// A constant 1 on every call.
			return 1;
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int CheckUserPin(string UserPin)
		{
			// Creates its own COM instance instead of using ComObject, so it needs no CAInit and
			// leaves CertInfo untouched. The creation sits outside the try, so a bad GUID or a
			// creation failure reaches the caller instead of returning 2.
			var comInstance = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1028956))));
			try
			{
				comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(1256846), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					2,
					StringTable.StringTable.GetString2(1256890)
				});
				comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(1256964), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					StringTable.StringTable.GetString2(144),
					3
				});
				comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(1256964), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					StringTable.StringTable.GetString2(69826),
					StringTable.StringTable.GetString2(69794)
				});
				// The handle is fetched fresh on each call and is not cached.
				string certHandle = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(1256994), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					"",
					1,
					0,
					""
				}).ToString();
				// Has three outcomes: 1 when the check call returns entry 81660, 0 for any other
				// answer, and 2 when any step throws.
				if (comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(79692), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					certHandle,
					UserPin
				}).ToString() == StringTable.StringTable.GetString2(81660))
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1265804) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
				return 2;
			}
			finally
			{
				// Clears only the local reference. The instance is released when the runtime
				// collects it.
				comInstance = null;
			}
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetDeviceNum()
		{
			// Like CheckUserPin, it uses a private instance created outside the try, so creation
			// errors propagate without being logged here.
			var comInstance = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1028956))));
			try
			{
				comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(1256846), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					2,
					StringTable.StringTable.GetString2(1256890)
				});
				comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(1256964), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					StringTable.StringTable.GetString2(144),
					3
				});
				comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(1256964), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					StringTable.StringTable.GetString2(69826),
					StringTable.StringTable.GetString2(69794)
				});
				string certHandle = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(1256994), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					"",
					1,
					0,
					""
				}).ToString();
				// A chain of three results: the handle, one call on the handle, then a second call
				// with that result and index 0. The last result is returned.
				string text2 = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(1265838), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					certHandle
				}).ToString();
				string deviceNum = comInstance.GetType().InvokeMember(StringTable.StringTable.GetString2(1265880), BindingFlags.InvokeMethod, null, comInstance, new object[]
				{
					text2,
					0
				}).ToString();
				return deviceNum;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(1265918) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1256818) + ex.StackTrace);
				// Unlike the other wrappers, this one logs the exception and then rethrows it, so
				// callers must handle the failure.
				throw ex;
			}
			finally
			{
				comInstance = null;
			}
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetCerType()
		{
			// A constant 1 on every call.
			return 1;
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string CheckCert()
		{
			// Returns the entry that DataVerify gives on a match, without running any check.
			return StringTable.StringTable.GetString2(11324);
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override Dictionary<string, string> T_SignInfo()
		{
			// Each call builds a new dictionary of three fixed string-table pairs. The initializer
			// calls Add, so duplicate keys would throw ArgumentException.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(1265958)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(1269642)
				}
			};
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string ReadSubjectField()
		{
			// Identical to GetCertSubject: it reads index 57 and does not catch exceptions.
			return this.ReadCertField(57);
		}

        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetCertSubject()
		{
			// Reads index 57 through ReadCertField. Unlike the other getters it has no catch, so
			// COM errors reach the caller.
			return this.ReadCertField(57);
		}

		[System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CaClient6()
		{
			// An empty CertInfo makes the first reader load the handle.
			CertInfo = "";
			// The trailing empty string is part of what GetProgID returns, so callers see two
			// entries.
			ProgIds = new string[]
			{
				StringTable.StringTable.GetString2(395248),
				""
			};
		}
	}
}
