/*
 * Wraps three COM objects, created from CLSIDs held in the string table, behind the
 * NorvoBex.CommonCA contract for reading certificate fields, signing, verifying, encrypting and
 * decrypting. CAInit must succeed first, since every other COM-backed method reaches certObject,
 * signObject or cryptObject through late-bound InvokeMember calls whose member names also come
 * from StringTable. Most certificate reads first call a selector member with an empty string, then
 * read an indexed value at 0. DataVerifyOnServer skips the COM objects and instead loads a
 * verifier type from an assembly on disk next to the web application or the executable. Any
 * exception inside a try block is written through ShowLog and turned into an empty string, 0, or
 * the failure string at 69826.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace CertificateBridge36
{
	/// <summary>
	/// The three COM references stay null until CAInit succeeds and go back to null after CAClose;
	/// a COM-backed method called outside that window hits a null reference inside its try block
	/// and takes its failure path.
	/// </summary>
	internal class CertificateProvider13 : NorvoBex.CommonCA
	{

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Returns a constant that nothing in this class derives or checks.
			return 29;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			// Hands out the array built in the constructor itself, so a caller that edits it
			// changes what later calls return.
			return this.progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int d)
		{
			int result;
			try
			{
				// A malformed CLSID string makes the Guid constructor throw, and a class that
				// cannot be created makes CreateInstance throw; both land in the catch and yield
				// 0.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(462088)));
				Type typeFromCLSID2 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(462164)));
				Type typeFromCLSID3 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(462240)));
				// Objects are assigned one at a time, so if a later creation throws, the earlier
				// fields keep their new objects while the rest keep their previous values.
				this.certObject = Activator.CreateInstance(typeFromCLSID);
				this.signObject = Activator.CreateInstance(typeFromCLSID2);
				this.cryptObject = Activator.CreateInstance(typeFromCLSID3);
				// The argument d is not used; 1 means all three objects were created.
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(462316) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only the references are cleared; the objects are not released explicitly here.
			this.certObject = null;
			this.signObject = null;
			this.cryptObject = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int d, string e, string i)
		{
			int result;
			try
			{
				// Always reports success without using d, e or i or touching any COM object.
				result = 1;
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(462368) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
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
				// The selector call comes before every read and is repeated in each getter, so no
				// getter depends on a call made earlier by another method.
				this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462396), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					""
				});
				// The value at index 0 is converted with ToString; a null return throws
				// NullReferenceException, which the catch turns into an empty string.
				result = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462432), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(462474) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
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
				this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462396), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					""
				});
				// Uses the same selector as GetCertSN, but reads a different member.
				result = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462506), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(462554) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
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
				// This selector string (462588) differs from the one used by GetCertSN and
				// GetCertUnitName, and matches the one used by GetCertEncrypt, GetEncryptSK and
				// GetDecryptSK.
				this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462588), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					""
				});
				result = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462626), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(462670) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string d)
		{
			string result;
			try
			{
				// Returns a fixed string whatever d is, without calling any COM object.
				result = StringTable.StringTable.GetString2(462706);
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(462808) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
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
				this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462396), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					""
				});
				// Member 462844 is also what SignData reads to get the first argument for its
				// signing call.
				result = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462844), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(462878) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string d, short e)
		{
			string result;
			try
			{
				this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462396), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					""
				});
				// The value is fetched fresh on every call rather than cached, so a change in what
				// the selector picks takes effect on the next signature.
				string certContext = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462844), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				}).ToString();
				// The sign member receives two arguments in this order: the value read above, then
				// the caller's data d. The argument e is not used.
				result = this.signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462916), BindingFlags.InvokeMethod, null, this.signObject, new object[]
				{
					certContext,
					d
				}).ToString();
			}
			catch (Exception ex)
			{
				// The input data d is appended after the stack trace in the log.
				this.ShowLog(StringTable.StringTable.GetString2(462934) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + d);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
		{
			string result;
			try
			{
				// Arguments go to the sign object in the order e, d, i, which differs from the
				// parameter order. Convert.ToBoolean turns a null result into false. The
				// parameters o, p, t and as are not used.
				if (Convert.ToBoolean(this.signObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462956), BindingFlags.InvokeMethod, null, this.signObject, new object[]
				{
					e,
					d,
					i
				})))
				{
					result = StringTable.StringTable.GetString2(11324);
				}
				else
				{
					// A mismatch and an exception both return the string at 69826, so callers
					// cannot tell a failed check from a failed call.
					result = StringTable.StringTable.GetString2(69826);
				}
			}
			catch (Exception ex)
			{
				// Unlike the log in DataVerifyOnServer, this one records all three inputs d, e and
				// i.
				this.ShowLog(StringTable.StringTable.GetString2(462990) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string d, string e, string i)
		{
			string result;
			try
			{
				// The verifier type is looked up again on every call, and a new instance is
				// created each time at 251.
				Type verifierType = this.LoadVerifierType();
				// If the name matches more than one overload, GetMethod throws
				// AmbiguousMatchException, which also ends in the failure string.
				MethodInfo method = verifierType.GetMethod(StringTable.StringTable.GetString2(462956));
				if (method == null)
				{
					throw new Exception(StringTable.StringTable.GetString2(195464));
				}
				// The verifier type needs a public parameterless constructor.
				object verifier = Activator.CreateInstance(verifierType);
				object[] parameters = new object[]
				{
					e,
					d,
					i
				};
				// Uses the same e, d, i argument order as DataVerify, so a caller gets the same
				// outcome from either path. A null result is treated as a failed check.
				object verifyResult = method.Invoke(verifier, parameters);
				if (verifyResult != null && Convert.ToBoolean(verifyResult))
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
				// Only the exception is logged here, not the inputs.
				this.ShowLog(StringTable.StringTable.GetString2(463012) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Type LoadVerifierType()
		{
			// Under ASP.NET the base directory comes from MapPath on a string-table entry;
			// otherwise it is the directory of the running executable.
			string path = "";
			if (HttpContext.Current != null)
			{
				path = HttpContext.Current.Server.MapPath(StringTable.StringTable.GetString2(195178));
			}
			else
			{
				path = Application.StartupPath;
			}
			Assembly assembly;
			try
			{
				// The file name is joined by plain concatenation, not Path.Combine, so the
				// directory and the appended string together must make a valid path. A load
				// failure is replaced by a fixed message, and the original exception is dropped.
				assembly = Assembly.LoadFile(path + StringTable.StringTable.GetString2(463040));
			}
			catch
			{
				throw new Exception(StringTable.StringTable.GetString2(463068));
			}
			// Assembly.GetType returns null for an unknown name, so that case is turned into an
			// exception here.
			Type verifierType = assembly.GetType(StringTable.StringTable.GetString2(463144));
			if (verifierType == null)
			{
				throw new Exception(StringTable.StringTable.GetString2(195378));
			}
			return verifierType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462588), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					""
				});
				// Reads member 463180, the same value GetEncryptSK and GetDecryptSK pass as the
				// first argument to the crypt object.
				result = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(463180), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(463216) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string d, string e)
		{
			string result;
			// If e names an existing file, its text takes the place of the certificate value.
			// File.Exists returns false for null, empty or inaccessible paths, and those cases
			// take the certificate branch.
			if (File.Exists(e))
			{
				this.ShowLog(StringTable.StringTable.GetString2(463254));
				// The read happens before the try block, so an I/O error here goes to the caller
				// instead of producing an empty string. Every occurrence of both strings is
				// removed before the text is used.
				string keyMaterial = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				try
				{
					// Both branches call the same crypt member with the arguments (material, d)
					// and differ only in where the material comes from.
					result = this.cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(463282), BindingFlags.InvokeMethod, null, this.cryptObject, new object[]
					{
						keyMaterial,
						d
					}).ToString();
				}
				catch (Exception ex)
				{
					this.ShowLog(StringTable.StringTable.GetString2(463320) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				this.ShowLog(StringTable.StringTable.GetString2(463350));
				try
				{
					this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462588), BindingFlags.InvokeMethod, null, this.certObject, new object[]
					{
						""
					});
					// The value is kept as an object; a null value fails at the ToString in the
					// next call and is caught.
					object localCertValue = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(463180), BindingFlags.InvokeMethod, null, this.certObject, new object[]
					{
						0
					});
					result = this.cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(463282), BindingFlags.InvokeMethod, null, this.cryptObject, new object[]
					{
						localCertValue.ToString(),
						d
					}).ToString();
				}
				catch (Exception ex2)
				{
					this.ShowLog(StringTable.StringTable.GetString2(463378) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex2.StackTrace);
					result = "";
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string d)
		{
			string result;
			try
			{
				this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(462588), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					""
				});
				object localCertValue = this.certObject.GetType().InvokeMember(StringTable.StringTable.GetString2(463180), BindingFlags.InvokeMethod, null, this.certObject, new object[]
				{
					0
				});
				// Decryption has no file option and always uses the certificate value, passed with
				// d to member 463408.
				result = this.cryptObject.GetType().InvokeMember(StringTable.StringTable.GetString2(463408), BindingFlags.InvokeMethod, null, this.cryptObject, new object[]
				{
					localCertValue.ToString(),
					d
				}).ToString();
			}
			catch (Exception ex)
			{
				this.ShowLog(StringTable.StringTable.GetString2(463446) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(462344) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			// Both branches start with entry 199042 and end with the same five entries: 466610,
			// 467954, 468402, 468868 and 118890. The custom branch emits 17 lines and adds 466966
			// after 466610; the default branch emits 15.
			if (this.UseCustomLayOut)
			{
				script.AppendLine(StringTable.StringTable.GetString2(199042));
				script.AppendLine(StringTable.StringTable.GetString2(463472));
				script.AppendLine(StringTable.StringTable.GetString2(463834));
				script.AppendLine(StringTable.StringTable.GetString2(464196));
				script.AppendLine(StringTable.StringTable.GetString2(464526));
				script.AppendLine(StringTable.StringTable.GetString2(464858));
				script.AppendLine(StringTable.StringTable.GetString2(172144));
				script.AppendLine(StringTable.StringTable.GetString2(465132));
				script.AppendLine(StringTable.StringTable.GetString2(465612));
				script.AppendLine(StringTable.StringTable.GetString2(466182));
				script.AppendLine(StringTable.StringTable.GetString2(466610));
				script.AppendLine(StringTable.StringTable.GetString2(466966));
				script.AppendLine(StringTable.StringTable.GetString2(467492));
				script.AppendLine(StringTable.StringTable.GetString2(467954));
				script.AppendLine(StringTable.StringTable.GetString2(468402));
				script.AppendLine(StringTable.StringTable.GetString2(468868));
				script.AppendLine(StringTable.StringTable.GetString2(118890));
			}
			else
			{
				script.AppendLine(StringTable.StringTable.GetString2(199042));
				script.AppendLine(StringTable.StringTable.GetString2(469174));
				script.AppendLine(StringTable.StringTable.GetString2(469610));
				script.AppendLine(StringTable.StringTable.GetString2(470052));
				script.AppendLine(StringTable.StringTable.GetString2(470482));
				script.AppendLine(StringTable.StringTable.GetString2(470914));
				script.AppendLine(StringTable.StringTable.GetString2(471286));
				script.AppendLine(StringTable.StringTable.GetString2(471606));
				script.AppendLine(StringTable.StringTable.GetString2(472168));
				script.AppendLine(StringTable.StringTable.GetString2(472824));
				script.AppendLine(StringTable.StringTable.GetString2(466610));
				script.AppendLine(StringTable.StringTable.GetString2(467954));
				script.AppendLine(StringTable.StringTable.GetString2(468402));
				script.AppendLine(StringTable.StringTable.GetString2(468868));
				script.AppendLine(StringTable.StringTable.GetString2(118890));
			}
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Emits four string-table entries, one per line, in a fixed order.
			return new StringBuilder().AppendLine(StringTable.StringTable.GetString2(473408)).AppendLine(StringTable.StringTable.GetString2(473618)).AppendLine(StringTable.StringTable.GetString2(473834)).AppendLine(StringTable.StringTable.GetString2(474060));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			// This provider supplies no name here.
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			// Returns a string-table constant that does not depend on the COM objects.
			return StringTable.StringTable.GetString2(69820);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Returns a new, empty builder on each call.
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string d)
		{
			// Returns a constant 2 whatever d is, without calling any COM object.
			return 2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			// Returns a constant.
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateProvider13()
		{
			// Only fills the ProgID list; the COM objects are created later, in CAInit.
			this.progIds = new string[]
			{
				StringTable.StringTable.GetString2(474270),
				StringTable.StringTable.GetString2(474336)
			};
		}

		/// <summary>
		/// Late-bound instances created in CAInit from the first, second and third CLSID strings.
		/// </summary>
		private object certObject;
		private object signObject;
		private object cryptObject;
		private string[] progIds;

	}
}
