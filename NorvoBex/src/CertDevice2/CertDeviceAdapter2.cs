/*
 * Adapts a COM component, created from a CLSID read from the string table and called late-bound by
 * method name through InvokeMember, to the CommonCA operations. These operations cover device
 * login, certificate queries, signing and verification, session-key encryption and decryption, and
 * packaging a source file into a sectioned output file. All methods share comObject: CAInit
 * creates it, and so do CheckUserPin, GetCerType and GetDeviceNum when it is null. The user PIN is
 * cached in userPin between calls. LoginDevice must succeed before the certificate calls are
 * meaningful. CreateLastTBFile ties the pieces together: it derives a session key, encrypts it
 * with a certificate, encrypts and Base64-encodes the file, writes signed sections, then decrypts
 * and verifies its own output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows.Forms;
using NorvoBex;
using Microsoft.Win32;

namespace CertDevice2
{
	/// <summary>
	/// Each instance keeps its own COM reference, PIN and flag path. loginState and RegistryKeyPath
	/// are static, so every instance in the process shares them.
	/// </summary>
	internal class CertDeviceAdapter2 : NorvoBex.CommonCA
	{
		/// <summary>
		/// Null until CAInit or a lazily creating method sets it; CAClose nulls it again. Methods
		/// that do not create it throw a NullReferenceException inside their try blocks and return
		/// their empty or zero result instead.
		/// </summary>
		private object comObject;

		/// <summary>
		/// LoginDevice skips the full open-and-PIN sequence only while this equals 1; the static
		/// constructor and CAClose set it to 0.
		/// </summary>
		private static int loginState;

		/// <summary>
		/// An empty string means no PIN is known yet. LoginDevice then asks ResolveUserPin to fill
		/// it, and it clears the field again after the device rejects a PIN, so the next login
		/// starts over.
		/// </summary>
		private string userPin;

		/// <summary>
		/// If this file exists, the PIN is taken from the registry instead of a dialog, and
		/// CertInit returns 1 right after login without detecting the certificate type.
		/// </summary>
		private string autoPinFlagPath;

		/// <summary>
		/// Always two entries; the second is an empty string.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Subkey under HKEY_CURRENT_USER where LoadDecryptedPin looks for a value named by the
		/// device number.
		/// </summary>
		public static string RegistryKeyPath;

		public override int CAType()
		{
			return 190;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		/// <summary>
		/// The parameter is ignored. Returns 1 once the instance exists and 0 after logging if the
		/// CLSID cannot be resolved or the object cannot be created. CheckUserPin, GetCerType and
		/// GetDeviceNum create an instance from the same CLSID string.
		/// </summary>
		public override int CAInit(int d)
		{
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2360106)));
				comObject = Activator.CreateInstance(typeFromCLSID);
				return 1;
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.StringTable.GetString2(2360182) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Once comObject is null, the lazily creating methods build a fresh instance. With
		/// loginState at 0, the next LoginDevice runs the full open and PIN check.
		/// </summary>
		public override void CAClose()
		{
			comObject = null;
			loginState = 0;
		}

		/// <summary>
		/// Result codes: 0 on any exception. 1 when login fails, the flag file exists, a status
		/// query after a lookup is nonzero, or the type text matches neither known pair. 2, 3 or 4
		/// come from the branches below. All three parameters are unused.
		/// </summary>
		public override int CertInit(int d, string e, string i)
		{
			try
			{
				if (LoginDevice(0))
				{
					if (File.Exists(autoPinFlagPath))
					{
						return 1;
					}
					object[] o = new object[0];
					// When the count query returns 100100, the type is read by a direct call with
					// an empty handle argument and 102. Each of three known texts maps to 4, 2 or
					// 3. Any other text falls through to the handle-based detection below.
					if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, comObject, o)) == 100100)
					{
						string text = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, comObject, new object[2]
						{
							"",
							102
						}).ToString();
						if (text == StringTable.StringTable.GetString2(11324))
						{
							return 4;
						}
						if (text == StringTable.StringTable.GetString2(144))
						{
							return 2;
						}
						if (text == StringTable.StringTable.GetString2(69820))
						{
							return 3;
						}
					}
					// The same key string and 7 are used by GetCertSN, GetCertUnitName, SignData
					// and ReadDeviceNumber to get this handle.
					object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
					{
						StringTable.StringTable.GetString2(427672),
						7
					});
					// This status call reports on the call just before it. Any nonzero value ends
					// detection with 1, and the same check follows each lookup below.
					if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, null)) != 0)
					{
						return 1;
					}
					// Reads an item of the certificate by name (category 2). The result then goes
					// through the same conversion call that SignData applies to its input, and
					// that text decides the branch.
					object typeValue = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, new object[4]
					{
						certHandle,
						2,
						StringTable.StringTable.GetString2(773934),
						0
					});
					if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, null)) != 0)
					{
						return 1;
					}
					object typeText = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, comObject, new object[1]
					{
						typeValue
					});
					ShowLog(typeText.ToString());
					if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, null)) != 0)
					{
						return 1;
					}
					// Two more item lookups are made, and only their status codes matter. First
					// status nonzero gives 4. First zero and second nonzero gives 2, for example 0
					// and 5. Both zero gives 3. The three tests cover every combination, so this
					// branch always returns.
					if (typeText.ToString().Equals(StringTable.StringTable.GetString2(773956)) || typeText.ToString().Equals(StringTable.StringTable.GetString2(774016)))
					{
						comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, new object[4]
						{
							certHandle,
							2,
							StringTable.StringTable.GetString2(774084),
							0
						});
						int firstStatus = Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, null));
						comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, new object[4]
						{
							certHandle,
							2,
							StringTable.StringTable.GetString2(774114),
							0
						});
						int secondStatus = Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, null));
						if (firstStatus != 0)
						{
							return 4;
						}
						if (firstStatus == 0 && secondStatus != 0)
						{
							return 2;
						}
						if (firstStatus == 0 && secondStatus == 0)
						{
							return 3;
						}
					}
					// Field 7 of the certificate is split on '\n' and needs at least six lines;
					// fewer throws IndexOutOfRangeException, which the catch turns into 0. An
					// empty sixth line gives 2. A fourth line equal to a fixed string gives 4.
					// Otherwise the result is 3.
					if (typeText.ToString().Equals(StringTable.StringTable.GetString2(774144)) || typeText.ToString().Equals(StringTable.StringTable.GetString2(774212)))
					{
						string[] parts = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, comObject, new object[2]
						{
							certHandle,
							7
						}).ToString().Split('\n');
						if (parts[5].ToString() == "")
						{
							return 2;
						}
						if (parts[3].ToString() == StringTable.StringTable.GetString2(774272))
						{
							return 4;
						}
						return 3;
					}
				}
				return 1;
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360246) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// The mode argument is unused. The function returns true on the fast path or when the
		/// device accepts the PIN. Every failure after the device is opened also issues the reset
		/// call again, leaving the device as the start of the next attempt expects.
		/// </summary>
		private bool LoginDevice(int mode)
		{
			// Fast path: loginState must be 1, and a status check with argument 2 must return 0.
			if (loginState == 1 && Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), BindingFlags.InvokeMethod, null, comObject, new object[1]
			{
				2
			})) == 0)
			{
				return true;
			}
			// Reset, count, open with that count, a follow-up call, then a status check.
			// EnsureDeviceReady repeats this exact sequence without the PIN steps.
			comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, comObject, new object[0]);
			object[] o = new object[0];
			object deviceCount = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, comObject, o);
			// A negative count stops here with a logged message; zero and positive counts
			// continue.
			if (Convert.ToInt32(deviceCount) < 0)
			{
				ShowLog(StringTable.StringTable.GetString2(427486));
				return false;
			}
			comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, comObject, new object[1]
			{
				deviceCount
			});
			comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), BindingFlags.InvokeMethod, null, comObject, new object[0]);
			if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, new object[0])) != 0)
			{
				object[] o2 = new object[0];
				comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, comObject, o2);
				return false;
			}
			// With the flag file present, ResolveUserPin reaches GetDeviceNum and so
			// EnsureDeviceReady. At this point the device has already been opened by the steps
			// above.
			if (userPin == "")
			{
				ResolveUserPin();
			}
			// A PIN that is still empty (no registry value, or the dialog returned nothing), or
			// one equal to a fixed string, fails without any device call and without a message
			// box.
			if (userPin == "" || userPin == StringTable.StringTable.GetString2(831296))
			{
				return false;
			}
			// Verification passes 2 and the PIN. Only a result text equal to the fixed success
			// string counts as a successful login.
			if (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427602), BindingFlags.InvokeMethod, null, comObject, new object[2]
			{
				2,
				userPin
			}).ToString() == StringTable.StringTable.GetString2(69826))
			{
				return true;
			}
			object[] o3 = new object[0];
			comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, comObject, o3);
			// A rejected PIN shows a message and clears the cache. The next call then prompts
			// again or rereads the registry instead of reusing the bad value.
			MessageBox.Show(StringTable.StringTable.GetString2(427626));
			userPin = "";
			return false;
		}

		/// <summary>
		/// Returns field 3 of the certificate handle as text. Any failure, including a null
		/// comObject, is logged and yields "".
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					certHandle,
					3
				}).ToString();
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360280) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return "";
			}
		}

		public override string GetCertUnitName()
		{
			try
			{
				object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				// Reads the item named by a fixed string from category 1 of the certificate.
				string unitName = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, new object[4]
				{
					certHandle,
					1,
					StringTable.StringTable.GetString2(427808),
					0
				}).ToString();
				// The upper-cased copy is used only for the test; the returned text keeps its
				// case. With a match, the third '@'-separated segment is kept, so "a@b@c@d" gives
				// "c". Fewer than three segments throw, and the method returns "".
				if (unitName.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
				{
					unitName = unitName.Split('@')[2];
				}
				// If the text, possibly already narrowed, contains a second marker, it is replaced
				// outright by another named item from category 1.
				if (unitName.ToUpper().Contains(StringTable.StringTable.GetString2(395480)))
				{
					unitName = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, new object[4]
					{
						certHandle,
						1,
						StringTable.StringTable.GetString2(575534),
						0
					}).ToString();
				}
				return unitName;
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360318) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Uses the second handle key with 8, the same pair GetCertEncrypt uses, and not the
		/// signing handle.
		/// </summary>
		public override string GetCertValidDate()
		{
			try
			{
				object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427862),
					8
				});
				// Takes 9 characters starting at index 14 of field 6, so the field must be at
				// least 23 characters long. A shorter value throws, and the method returns "".
				string validDate = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					certHandle,
					6
				}).ToString().Substring(14, 9);
				// The 9 characters are split 5 + 2 + 2 with a fixed separator between the pieces.
				// For example "ABCDEFGHI" becomes "ABCDE", separator, "FG", separator, "HI".
				return validDate.Substring(0, 5) + StringTable.StringTable.GetString2(68788) + validDate.Substring(5, 2) + StringTable.StringTable.GetString2(68788) + validDate.Substring(7, 2);
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360354) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Ignores d and always returns the same fixed string.
		/// </summary>
		public override string GetCertDN(string d)
		{
			return StringTable.StringTable.GetString2(427984);
		}

		/// <summary>
		/// Returns the text form of the signing certificate handle. CreateLastTBFile writes this
		/// text into the output and later loads it as an X509Certificate2.
		/// </summary>
		public override string GetCertConext()
		{
			try
			{
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				}).ToString();
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360388) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// e is unused. d is converted with the same call CertInit uses on type values, then signed
		/// with the signing key string, mode 4 and the handle. Exceptions return "", and the log
		/// line includes d.
		/// </summary>
		public override string SignData(string d, short e)
		{
			try
			{
				object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				object encodedData = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					d
				});
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428364), BindingFlags.InvokeMethod, null, comObject, new object[4]
				{
					StringTable.StringTable.GetString2(427672),
					4,
					certHandle,
					encodedData
				}).ToString();
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360428) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace + StringTable.StringTable.GetString2(94638) + d);
				return "";
			}
		}

		/// <summary>
		/// Only d, e and i are used. The call on e and i produces a result that is converted to
		/// text and compared with d: equal returns the success string, unequal returns the failure
		/// string, and an exception returns "". The other four parameters are ignored.
		/// </summary>
		public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
		{
			try
			{
				object verifyResult = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428418), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					e,
					i
				});
				if (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428454), BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					verifyResult
				}).ToString().Equals(d))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360460) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
				return "";
			}
		}

		/// <summary>
		/// Text form of the handle for the second key string and 8. CreateLastTBFile compares it
		/// with an optional file and parses it as a certificate.
		/// </summary>
		public override string GetCertEncrypt()
		{
			try
			{
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427862),
					8
				}).ToString();
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360492) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Encrypts d (after conversion) with mode 101 under one of two certificates. If e names an
		/// existing file, that file's text, with four fixed substrings removed, is used. Otherwise
		/// the device handle for the second key is used. A null or empty e makes File.Exists false,
		/// which is how CreateLastTBFile chooses the device certificate.
		/// </summary>
		public override string GetEncryptSK(string d, string e)
		{
			try
			{
				string result;
				if (File.Exists(e))
				{
					ShowLog(StringTable.StringTable.GetString2(2360528));
					string certContent = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
					certContent = certContent.Replace(StringTable.StringTable.GetString2(80340), "");
					certContent = certContent.Replace(StringTable.StringTable.GetString2(80346), "");
					object encodedKey = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, comObject, new object[1]
					{
						d
					});
					result = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, comObject, new object[3]
					{
						certContent,
						101,
						encodedKey
					}).ToString();
				}
				else
				{
					ShowLog(StringTable.StringTable.GetString2(2360562));
					object encryptCert = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
					{
						StringTable.StringTable.GetString2(427862),
						8
					});
					object encodedKey = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, comObject, new object[1]
					{
						d
					});
					result = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, comObject, new object[3]
					{
						encryptCert,
						101,
						encodedKey
					}).ToString();
				}
				return result;
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360596) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Decrypts d with the second key string and mode 5. CreateLastTBFile uses it to check that
		/// GetEncryptSK round-trips.
		/// </summary>
		public override string GetDecryptSK(string d)
		{
			try
			{
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428806), BindingFlags.InvokeMethod, null, comObject, new object[3]
				{
					StringTable.StringTable.GetString2(427862),
					5,
					d
				}).ToString();
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360628) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Builds a fixed sequence of script lines from the string table. Two of the lines wrap a
		/// path built from the web application path, the current millisecond (0 to 999) and fixed
		/// text. With no HttpContext that path is empty, and the two lines keep only their fixed
		/// parts.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string clsidSetupPath = "";
			if (HttpContext.Current != null)
			{
				clsidSetupPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond + StringTable.StringTable.GetString2(143346);
			}
			script.AppendLine(StringTable.StringTable.GetString2(2360660));
			script.AppendLine(StringTable.StringTable.GetString2(2360730));
			script.AppendLine(StringTable.StringTable.GetString2(2360962) + clsidSetupPath + StringTable.StringTable.GetString2(2362252));
			script.AppendLine(StringTable.StringTable.GetString2(2362850) + clsidSetupPath + StringTable.StringTable.GetString2(2362252));
			script.AppendLine(StringTable.StringTable.GetString2(430218));
			script.AppendLine(StringTable.StringTable.GetString2(437838));
			script.AppendLine(StringTable.StringTable.GetString2(2364050));
			script.AppendLine(StringTable.StringTable.GetString2(438892));
			script.AppendLine(StringTable.StringTable.GetString2(439326));
			script.AppendLine(StringTable.StringTable.GetString2(826400));
			script.AppendLine(StringTable.StringTable.GetString2(440490));
			script.AppendLine(StringTable.StringTable.GetString2(827214));
			script.AppendLine(StringTable.StringTable.GetString2(441018));
			script.AppendLine(StringTable.StringTable.GetString2(434806));
			script.AppendLine(StringTable.StringTable.GetString2(441768));
			script.AppendLine(StringTable.StringTable.GetString2(435580));
			script.AppendLine(StringTable.StringTable.GetString2(828918));
			script.AppendLine(StringTable.StringTable.GetString2(2364924));
			script.AppendLine(StringTable.StringTable.GetString2(829800));
			script.AppendLine(StringTable.StringTable.GetString2(2365404));
			script.AppendLine(StringTable.StringTable.GetString2(151326));
			return script;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine(StringTable.StringTable.GetString2(2365768));
			return script;
		}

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
		/// Stores d before logging in, so LoginDevice verifies it instead of prompting; an empty d
		/// makes LoginDevice fall back to ResolveUserPin. The COM creation here runs outside the
		/// try, so a failure there reaches the caller instead of returning 2. Returns 1 on
		/// successful login, 0 on failure and 2 on an exception.
		/// </summary>
		public override int CheckUserPin(string d)
		{
			userPin = d;
			if (comObject == null)
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2360106)));
				comObject = Activator.CreateInstance(typeFromCLSID);
			}
			try
			{
				if (LoginDevice(0))
				{
					return 1;
				}
				return 0;
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2365980) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return 2;
			}
		}

		/// <summary>
		/// Returns 0 only when login succeeds and the count query returns 100100. A failed login,
		/// any other count, or an exception all give 1.
		/// </summary>
		public override int GetCerType()
		{
			try
			{
				if (comObject == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2360106)));
					comObject = Activator.CreateInstance(typeFromCLSID);
				}
				if (LoginDevice(0))
				{
					if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, comObject, new object[0])) == 100100)
					{
						return 0;
					}
					return 1;
				}
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(2366016) + ex);
				return 1;
			}
		}

		/// <summary>
		/// Returns "" when EnsureDeviceReady fails or anything throws; otherwise returns the value
		/// ReadDeviceNumber builds. No PIN is checked on this path.
		/// </summary>
		public override string GetDeviceNum()
		{
			try
			{
				if (comObject == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2360106)));
					comObject = Activator.CreateInstance(typeFromCLSID);
				}
				if (!EnsureDeviceReady())
				{
					return "";
				}
				return ReadDeviceNumber();
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2366034) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Assumes comObject is not null. A zero status check with argument 2 means the device is
		/// already usable, and the function returns true at once. Otherwise it reopens the device
		/// exactly as LoginDevice does, returning false on a negative count or a nonzero status
		/// after opening.
		/// </summary>
		public bool EnsureDeviceReady()
		{
			if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), BindingFlags.InvokeMethod, null, comObject, new object[1]
			{
				2
			})) != 0)
			{
				object[] o = new object[0];
				comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, comObject, o);
				object[] o2 = new object[0];
				object deviceCount = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, comObject, o2);
				if (Convert.ToInt32(deviceCount) < 0)
				{
					ShowLog(StringTable.StringTable.GetString2(427486));
					return false;
				}
				comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					deviceCount
				});
				comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), BindingFlags.InvokeMethod, null, comObject, new object[0]);
				if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, new object[0])) != 0)
				{
					object[] o3 = new object[0];
					comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, comObject, o3);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// The key is opened writable even though it is only read. A missing key gives "". A
		/// missing value makes GetValue return null, so ToString throws a NullReferenceException,
		/// which is swallowed and also gives "". Exceptions from opening the key are not caught
		/// here.
		/// </summary>
		public static string ReadRegistryValue(RegistryKey root, string subKey, string valueName)
		{
			string result = "";
			using (RegistryKey registryKey = root.OpenSubKey(subKey, writable: true))
			{
				if (registryKey != null)
				{
					try
					{
						return registryKey.GetValue(valueName).ToString();
					}
					catch (Exception)
					{
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Acts only while the cached PIN is empty and otherwise returns it unchanged. With the
		/// flag file present, the PIN comes from the registry through the device number. Without
		/// it, a modal dialog asks for the PIN. Any exception returns "" and leaves userPin as it
		/// was.
		/// </summary>
		public string ResolveUserPin()
		{
			try
			{
				if (userPin == "")
				{
					if (File.Exists(autoPinFlagPath))
					{
						string deviceNum = GetDeviceNum();
						// GetDeviceNum returns "" rather than null on failure. An empty number
						// still goes on to the registry lookup, which then uses an empty value
						// name.
						if (deviceNum == null)
						{
							return "";
						}
						string pin = "";
						pin = LoadDecryptedPin(deviceNum);
						userPin = pin;
					}
					else
					{
						PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
						pinDialog.ShowDialog();
						userPin = pinDialog.GetPin();
					}
				}
				return userPin;
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// Looks up the encrypted PIN under RegistryKeyPath by device number and decrypts it with
		/// 3DES. The key is the device number right-padded with '0' and cut to 8 characters:
		/// "12345" becomes "12345000", and "ABCDEFGHIJ" becomes "ABCDEFGH". A missing value or any
		/// exception returns "".
		/// </summary>
		public static string LoadDecryptedPin(string deviceNum)
		{
			try
			{
				string encryptedPin = ReadRegistryValue(Registry.CurrentUser, RegistryKeyPath, deviceNum);
				if (encryptedPin != "")
				{
					return NorvoBex.ComFunction.Decrypt3DES(encryptedPin, deviceNum.PadRight(8, '0').Substring(0, 8));
				}
				return "";
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// Returns a new dictionary with three fixed key and value pairs from the string table on
		/// every call.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
			signInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2366068));
			signInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2369200));
			return signInfo;
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		public override bool IsNeedCheckGetCertSN()
		{
			return false;
		}

		/// <summary>
		/// Hosts an ActiveX control in a form with zero opacity and no border, placed at (-22000,
		/// -22000) and kept out of the taskbar. The form is made visible before the control is
		/// added and hidden after the read. Returns true only when ReadSealInfo yields a non-empty
		/// string; any exception gives false. The form is disposed in finally on every path.
		/// </summary>
		public override bool IsPersionalKey()
		{
			Form form = new Form();
			form.Opacity = 0.0;
			form.FormBorderStyle = FormBorderStyle.None;
			form.Location = new Point(-22000, -22000);
			form.ShowInTaskbar = false;
			form.Visible = true;
			string licenseKey = StringTable.StringTable.GetString2(2373372);
			bool result = false;
			try
			{
				AxOCXTOCHENLib.AxOcxToChen axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				axOcxToChen.Dock = DockStyle.Fill;
				axOcxToChen.Location = new Point(0, 0);
				axOcxToChen.Name = StringTable.StringTable.GetString2(1235668);
				form.Controls.Add(axOcxToChen);
				if (!string.IsNullOrEmpty(licenseKey))
				{
					try
					{
						// A failure to add the license is ignored, and the seal read is still
						// attempted.
						axOcxToChen.XSAddAboutLicense(licenseKey);
					}
					catch (Exception)
					{
					}
				}
				string sealInfo = axOcxToChen.ReadSealInfo();
				form.Visible = false;
				if (!string.IsNullOrEmpty(sealInfo))
				{
					result = true;
				}
			}
			catch (Exception)
			{
			}
			finally
			{
				if (form != null)
				{
					form.Dispose();
				}
				form = null;
			}
			return result;
		}

		/// <summary>
		/// Writes output file e as a header, sections, and a Base64 body of source file d, without
		/// encryption. Each Base64 chunk is also copied to a temp file whose SHA1 becomes a
		/// section. o is the signing mode, i the certificate source for GetCertContent, and the
		/// string parameters fill sections. Returns the success string, or the failure string on an
		/// empty device number or any exception.
		/// </summary>
		public override string CreateLastTBFileNoEnCryt(string d, string e, string i, short o, string p, string t, string @as, string bs, string bt, string bu, string bv)
		{
			try
			{
				string message = string.Format(StringTable.StringTable.GetString2(84732), new object[0]);
				ShowLog(message);
				string tempFile = e + StringTable.StringTable.GetString2(84834);
				// FileMode.Create truncates existing files, so an earlier output or temp file with
				// these names is overwritten.
				FileStream targetStream = File.Open(e, FileMode.Create, FileAccess.Write);
				FileStream tempStream = File.Open(tempFile, FileMode.Create, FileAccess.Write);
				ShowLog(StringTable.StringTable.GetString2(84846));
				WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(84862));
				WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(84946));
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85078), p);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85108), t);
				ShowLog(StringTable.StringTable.GetString2(774724));
				// An empty device number closes both streams and returns the failure string before
				// the body is written.
				message = ReadDeviceNumber();
				if (message == "")
				{
					ShowLog(StringTable.StringTable.GetString2(88884));
					targetStream.Close();
					tempStream.Close();
					return StringTable.StringTable.GetString2(69826);
				}
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(774746), message);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85168), GetCertSN());
				message = string.Format(StringTable.StringTable.GetString2(85200), new object[0]);
				ShowLog(message);
				WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(85254));
				// Reads 768 bytes at a time. 768 is 256 × 3, and standard Base64 turns that into
				// 1024 characters, which fits the 1200-byte output buffer.
				byte[] readBuffer = new byte[777];
				byte[] encodedBuffer = new byte[1200];
				int count = 0;
				int totalRead = 0;
				// The length is taken before the file is opened. The loop ends when totalRead
				// reaches it or a read returns 0.
				long fileLength = new FileInfo(d).Length;
				FileStream sourceStream = File.Open(d, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					count = sourceStream.Read(readBuffer, 0, 768);
					if (count == 0)
					{
						break;
					}
					totalRead += count;
					count = NorvoBex.ComFunction.Base64Enc(readBuffer, encodedBuffer, count);
					targetStream.Write(encodedBuffer, 0, count);
					tempStream.Write(encodedBuffer, 0, count);
				}
				while (totalRead < fileLength);
				sourceStream.Close();
				tempStream.Close();
				WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(85412));
				message = string.Format(StringTable.StringTable.GetString2(85492), new object[0]);
				ShowLog(message);
				// Signs the plain source file with mode o, unlike the body, which is only encoded.
				string fileSignature = SignFileWithSha1(d, o);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85630), fileSignature);
				string content = NorvoBex.ComFunction.GetCertContent(i);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85724), content);
				string certEncrypt = GetCertEncrypt();
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85766), certEncrypt);
				string certConext = GetCertConext();
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85808), certConext);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85836), "");
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85914), @as);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85938), bs);
				string certUnitName = GetCertUnitName();
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85966), certUnitName);
				string timeStamp = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86028), timeStamp);
				// Mode 97 writes a fixed string where other modes write the current machine key.
				if (!o.Equals((short)97))
				{
					message = GetCurrentMachineKey();
				}
				else
				{
					message = StringTable.StringTable.GetString2(774774);
				}
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86052), message);
				// Each hash section below hashes the shared timestamp followed by the value just
				// written, so every check is tied to the same moment. For example, timeStamp "T"
				// and value "K" hash "TK".
				message = timeStamp + message;
				message = NorvoBex.ComFunction.HashString(message);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86076), message);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86108), bt);
				message = timeStamp + bt;
				message = NorvoBex.ComFunction.HashString(message);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86126), message);
				// The temp file holds exactly the Base64 bytes written to the body, so this hash
				// covers the body alone. The temp file is deleted right after hashing.
				string fileHash = NorvoBex.ComFunction.HashFile(tempFile, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(tempFile);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86230), fileHash);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
				// Joins the body hash, the signature, @as, bs and the unit name with a fixed
				// separator, appends a fixed suffix, and encrypts the result with a fixed key
				// string.
				string checkText = fileHash + StringTable.StringTable.GetString2(68794) + fileSignature + StringTable.StringTable.GetString2(68794) + @as + StringTable.StringTable.GetString2(68794) + bs + StringTable.StringTable.GetString2(68794) + certUnitName + StringTable.StringTable.GetString2(86272);
				string checkValue = EncryptStr(StringTable.StringTable.GetString2(86306), checkText);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86338), checkValue);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86356), bu);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86376), bv);
				message = timeStamp + bu + bv;
				message = NorvoBex.ComFunction.HashString(message);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86402), message);
				WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(86436));
				targetStream.Flush();
				targetStream.Close();
				ShowLog(StringTable.StringTable.GetString2(87864));
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(86994) + ex.StackTrace + ex);
			}
			return StringTable.StringTable.GetString2(69826);
		}

		/// <summary>
		/// Key handling depends on o. -1 encrypts the session key with the certificate source i. 0
		/// hands the whole job to CreateLastTBFileNoEnCryt. 1 encrypts with the device certificate
		/// and checks a decrypt round trip. 2 encrypts with i, then encrypts that result with the
		/// device certificate, and checks the outer layer. Any other value leaves the encrypted key
		/// empty and fails.
		/// </summary>
		public override string CreateLastTBFile(string d, string e, string i, int o, short p, string t, string @as, string bs, string bt, string bu, string bv, string bw)
		{
			try
			{
				ShowLog(StringTable.StringTable.GetString2(83208));
				ShowLog(StringTable.StringTable.GetString2(83288));
				// A null or empty source or output path fails before any device or file work.
				if (string.IsNullOrEmpty(d) || string.IsNullOrEmpty(e))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				ShowLog(StringTable.StringTable.GetString2(83346));
				ShowLog(StringTable.StringTable.GetString2(83464));
				// The session key is four random GUID strings concatenated, with every occurrence
				// of a fixed string removed. It must be 128 characters or fewer to fit keyBytes
				// below.
				string sessionKey = Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "");
				ShowLog(StringTable.StringTable.GetString2(83562));
				string encryptedKey = string.Empty;
				// Casting to short and back keeps only the low 16 bits, so 65535 becomes -1 and
				// 65536 becomes 0.
				o = (short)o;
				if (o == -1)
				{
					ShowLog(StringTable.StringTable.GetString2(84152));
					encryptedKey = GetEncryptSK(sessionKey, i);
				}
				else if (o == 0)
				{
					// Arguments are passed by position, so here p is the signing mode, t and @as
					// are the two header sections, bs and bt fill the later pair, and bu, bw, bv
					// fill the last three string parameters in that order.
					return CreateLastTBFileNoEnCryt(d, e, i, p, t, @as, bs, bt, bu, bw, bv);
				}
				if (o == 1)
				{
					ShowLog(StringTable.StringTable.GetString2(87262));
					encryptedKey = GetEncryptSK(sessionKey, "");
					ShowLog(StringTable.StringTable.GetString2(84324));
					// Decrypting the encrypted key must give back the exact session key; any
					// difference fails before the output file is touched.
					if (GetDecryptSK(encryptedKey) != sessionKey)
					{
						ShowLog(StringTable.StringTable.GetString2(84366));
						return StringTable.StringTable.GetString2(69826);
					}
				}
				else if (o == 2)
				{
					ShowLog(StringTable.StringTable.GetString2(84428));
					// The first encryption result is kept, because the check below decrypts only
					// the outer layer and compares it with that inner value.
					string firstEncryptedKey = encryptedKey = GetEncryptSK(sessionKey, i);
					encryptedKey = GetEncryptSK(encryptedKey, null);
					if (GetDecryptSK(encryptedKey) != firstEncryptedKey)
					{
						ShowLog(StringTable.StringTable.GetString2(84366));
						return StringTable.StringTable.GetString2(69826);
					}
				}
				// Reached for -1, 1 and 2. An empty result from GetEncryptSK, including the ""
				// returned on its exceptions, fails here.
				if (string.IsNullOrEmpty(encryptedKey))
				{
					ShowLog(StringTable.StringTable.GetString2(89994));
					return StringTable.StringTable.GetString2(69826);
				}
				string message = string.Format(StringTable.StringTable.GetString2(84732), new object[0]);
				ShowLog(message);
				message = string.Format(StringTable.StringTable.GetString2(84732), new object[0]);
				ShowLog(message);
				// An existing output is deleted first. If the delete throws, the method logs the
				// message and returns the failure string.
				if (File.Exists(e))
				{
					ShowLog(StringTable.StringTable.GetString2(84760));
					try
					{
						File.Delete(e);
					}
					catch (Exception ex)
					{
						ShowLog(StringTable.StringTable.GetString2(84786));
						ShowLog(StringTable.StringTable.GetString2(84798) + ex.Message);
						return StringTable.StringTable.GetString2(69826);
					}
				}
				string tempFile = e + StringTable.StringTable.GetString2(84834);
				FileStream targetStream = File.Open(e, FileMode.Create, FileAccess.Write);
				FileStream tempStream = File.Open(tempFile, FileMode.Create, FileAccess.Write);
				ShowLog(StringTable.StringTable.GetString2(84846));
				WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(84862));
				WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(84946));
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85078), t);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85108), @as);
				ShowLog(StringTable.StringTable.GetString2(774724));
				message = ReadDeviceNumber();
				if (message == "")
				{
					ShowLog(StringTable.StringTable.GetString2(88884));
					targetStream.Close();
					tempStream.Close();
					return StringTable.StringTable.GetString2(69826);
				}
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(774746), message);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85168), GetCertSN());
				message = string.Format(StringTable.StringTable.GetString2(85200), new object[0]);
				ShowLog(message);
				WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(85254));
				IntPtr cspHandle = IntPtr.Zero;
				ShowLog(StringTable.StringTable.GetString2(85284));
				// Tries provider type AcquireFlagsPrimary with flags 0, then with each of three
				// fallback flag values, and finally FallbackProviderType. The result of the last
				// attempt is not checked, so cspHandle may stay zero.
				if (!CryptAcquireContextW(ref cspHandle, null, null, AcquireFlagsPrimary, 0u) && !CryptAcquireContextW(ref cspHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne) && !CryptAcquireContextW(ref cspHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo) && !CryptAcquireContextW(ref cspHandle, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
				{
					CryptAcquireContextW(ref cspHandle, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
				}
				ShowLog(StringTable.StringTable.GetString2(85308));
				IntPtr hashHandle = IntPtr.Zero;
				IntPtr keyHandle = IntPtr.Zero;
				CryptCreateHash(cspHandle, HashAlgorithmId, 0u, 0u, ref hashHandle);
				byte[] keyBytes = new byte[128];
				// Each character is cast to a byte, keeping its low 8 bits. Unused positions stay
				// 0, and all 128 bytes are hashed, so a shorter key is effectively zero-padded.
				for (int index = 0; index < sessionKey.Length; index++)
				{
					keyBytes[index] = (byte)sessionKey[index];
				}
				CryptHashData(hashHandle, keyBytes, (uint)keyBytes.Length, 0u);
				CryptDeriveKey(cspHandle, KeyAlgorithmId, hashHandle, 0u, ref keyHandle);
				CryptDestroyHash(hashHandle);
				// Only a zero key handle is treated as failure here; AbandonTBFile receives the
				// context, both streams and both paths, together with the failure string.
				if (keyHandle == IntPtr.Zero)
				{
					return AbandonTBFile(cspHandle, targetStream, tempStream, tempFile, e, StringTable.StringTable.GetString2(69826));
				}
				int bufferSize = 777;
				byte[] readBuffer = new byte[bufferSize];
				byte[] encodedBuffer = new byte[1200];
				int count = 0;
				int totalRead = 0;
				long fileLength = new FileInfo(d).Length;
				FileStream sourceStream = File.Open(d, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					count = sourceStream.Read(readBuffer, 0, 768);
					if (count == 0)
					{
						break;
					}
					totalRead += count;
					// The final flag is true only for the chunk that brings totalRead up to
					// fileLength, so only that chunk is finalized. The buffer capacity of 777
					// leaves 9 bytes beyond a full 768-byte chunk for anything the final call
					// appends. count is updated by ref to the encrypted length before encoding.
					if (totalRead < fileLength)
					{
						CryptEncrypt(keyHandle, IntPtr.Zero, false, 0, readBuffer, ref count, bufferSize);
					}
					else
					{
						CryptEncrypt(keyHandle, IntPtr.Zero, true, 0, readBuffer, ref count, bufferSize);
					}
					count = NorvoBex.ComFunction.Base64Enc(readBuffer, encodedBuffer, count);
					targetStream.Write(encodedBuffer, 0, count);
					tempStream.Write(encodedBuffer, 0, count);
				}
				while (totalRead < fileLength);
				sourceStream.Close();
				tempStream.Close();
				// Key and context are released once the body is done; the sections that follow
				// need neither.
				if (keyHandle != IntPtr.Zero)
				{
					CryptDestroyKey(keyHandle);
				}
				if (cspHandle != IntPtr.Zero)
				{
					CryptReleaseContext(cspHandle, 0u);
				}
				WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(85412));
				message = string.Format(StringTable.StringTable.GetString2(85492), new object[0]);
				ShowLog(message);
				string fileSignature = SignFileWithSha1(d, p);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85630), fileSignature);
				// The encrypted variant also writes a hash of the signature here, and a hash of
				// the encrypted key after it, sections the unencrypted variant does not write.
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85672), NorvoBex.ComFunction.HashString(fileSignature));
				string content = NorvoBex.ComFunction.GetCertContent(i);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85724), content);
				string certEncrypt = GetCertEncrypt();
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85766), certEncrypt);
				string certConext = GetCertConext();
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85808), certConext);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85836), encryptedKey);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85870), NorvoBex.ComFunction.HashString(encryptedKey));
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85914), bs);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85938), bt);
				string certUnitName = GetCertUnitName();
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(85966), certUnitName);
				string timeStamp = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86028), timeStamp);
				if (!p.Equals((short)97))
				{
					message = GetCurrentMachineKey();
				}
				else
				{
					message = StringTable.StringTable.GetString2(774774);
				}
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86052), message);
				message = timeStamp + message;
				message = NorvoBex.ComFunction.HashString(message);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86076), message);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86108), bu);
				message = timeStamp + bu;
				message = NorvoBex.ComFunction.HashString(message);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86126), message);
				string fileHash = NorvoBex.ComFunction.HashFile(tempFile, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(tempFile);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86230), fileHash);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
				string checkText = fileHash + StringTable.StringTable.GetString2(68794) + fileSignature + StringTable.StringTable.GetString2(68794) + bs + StringTable.StringTable.GetString2(68794) + bt + StringTable.StringTable.GetString2(68794) + certUnitName + StringTable.StringTable.GetString2(86272);
				string checkValue = EncryptStr(StringTable.StringTable.GetString2(86306), checkText);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86338), checkValue);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86356), bw);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86376), bv);
				message = timeStamp + bw + bv;
				message = NorvoBex.ComFunction.HashString(message);
				WriteXmlSection(targetStream, StringTable.StringTable.GetString2(86402), message);
				WriteUtf8Text(targetStream, StringTable.StringTable.GetString2(86436));
				targetStream.Flush();
				targetStream.Close();
				ShowLog(StringTable.StringTable.GetString2(86458));
				message = string.Format(StringTable.StringTable.GetString2(86538), new object[0]);
				ShowLog(message);
				try
				{
					// If a check file exists in the startup directory, its whole text must equal
					// the encryption certificate text exactly. A missing file is only logged, and
					// a read error fails the method.
					string checkCertFile = Application.StartupPath + StringTable.StringTable.GetString2(83610);
					ShowLog(StringTable.StringTable.GetString2(86568) + checkCertFile);
					if (File.Exists(checkCertFile))
					{
						ShowLog(StringTable.StringTable.GetString2(86582));
						string checkCertContent = File.ReadAllText(checkCertFile);
						if (certEncrypt != checkCertContent)
						{
							ShowLog(StringTable.StringTable.GetString2(86608));
							return StringTable.StringTable.GetString2(69826);
						}
					}
					else
					{
						ShowLog(StringTable.StringTable.GetString2(86722));
					}
				}
				catch (Exception ex2)
				{
					ShowLog(StringTable.StringTable.GetString2(86750));
					ShowLog(StringTable.StringTable.GetString2(86760) + ex2.Message);
					return StringTable.StringTable.GetString2(69826);
				}
				ShowLog(StringTable.StringTable.GetString2(90198));
				string signCertText = certConext;
				string parentCACert = certEncrypt;
				string encryptSubject = "";
				try
				{
					ShowLog(StringTable.StringTable.GetString2(90638) + signCertText);
					// The texts from GetCertConext and GetCertEncrypt are loaded as certificates
					// from their Encoding.Default bytes. Their subject names must be identical,
					// and a parse failure also returns the failure string.
					X509Certificate2 signX509 = new X509Certificate2(Encoding.Default.GetBytes(signCertText));
					string signSubject = signX509.Subject;
					X509Certificate2 encryptX509 = new X509Certificate2(Encoding.Default.GetBytes(parentCACert));
					encryptSubject = encryptX509.Subject;
					if (signSubject != encryptSubject)
					{
						ShowLog(StringTable.StringTable.GetString2(90678));
						return StringTable.StringTable.GetString2(69826);
					}
				}
				catch (Exception)
				{
					ShowLog(StringTable.StringTable.GetString2(90758));
					return StringTable.StringTable.GetString2(69826);
				}
				ShowLog(StringTable.StringTable.GetString2(86890));
				// Self-check: the finished output is decrypted with the session key into a second
				// file, which is verified against the signing certificate text and signature with
				// mode p. Success deletes that file and returns the success string. Otherwise the
				// file is deleted and the failure string is returned, while output e stays on disk
				// either way.
				string decryptedFile = e + StringTable.StringTable.GetString2(86910);
				if (DecryptFile(e, decryptedFile, sessionKey, (string)null))
				{
					ShowLog(StringTable.StringTable.GetString2(86922));
					if (FileVerify(decryptedFile, certConext, fileSignature, p, null, 0, 1) == StringTable.StringTable.GetString2(11324))
					{
						File.Delete(decryptedFile);
						ShowLog(StringTable.StringTable.GetString2(86952));
						message = string.Format(StringTable.StringTable.GetString2(86964), new object[0]);
						ShowLog(message);
						return StringTable.StringTable.GetString2(11324);
					}
				}
				File.Delete(decryptedFile);
				ShowLog(StringTable.StringTable.GetString2(84798));
			}
			catch (Exception ex3)
			{
				ShowLog(StringTable.StringTable.GetString2(86994) + ex3.StackTrace + ex3);
			}
			return StringTable.StringTable.GetString2(69826);
		}

		/// <summary>
		/// Builds the device number from the device's count and certificate data. A count of 2
		/// reads one named item. A count of 100100 uses a different handle key with 100 and returns
		/// its text. Otherwise the type text is detected as in CertInit. A type outside both known
		/// pairs returns "".
		/// </summary>
		private string ReadDeviceNumber()
		{
			try
			{
				ShowLog(StringTable.StringTable.GetString2(774786));
				string deviceNumber = "";
				object certHandle = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				object[] noArgs = new object[0];
				object deviceCount = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, comObject, noArgs);
				if (Convert.ToInt32(deviceCount) == 2)
				{
					object[] deviceNumberArgs = new object[4]
					{
						certHandle,
						2,
						StringTable.StringTable.GetString2(69938),
						0
					};
					return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, deviceNumberArgs).ToString();
				}
				if (Convert.ToInt32(deviceCount) == 100100)
				{
					object[] deviceNumberArgs = new object[2]
					{
						StringTable.StringTable.GetString2(2373848),
						100
					};
					return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, deviceNumberArgs).ToString();
				}
				object[] typeArgs = new object[4]
				{
					certHandle,
					2,
					StringTable.StringTable.GetString2(773934),
					0
				};
				object typeValue = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, typeArgs);
				object[] typeTextArgs = new object[1]
				{
					typeValue
				};
				object typeText = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, comObject, typeTextArgs);
				// The first type pair concatenates two named items, in the order read.
				if (typeText.ToString().Equals(StringTable.StringTable.GetString2(773956)) || typeText.ToString().Equals(StringTable.StringTable.GetString2(774016)))
				{
					object[] firstPartArgs = new object[4]
					{
						certHandle,
						2,
						StringTable.StringTable.GetString2(427746),
						0
					};
					object firstPart = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, firstPartArgs);
					object[] secondPartArgs = new object[4]
					{
						certHandle,
						2,
						StringTable.StringTable.GetString2(69938),
						0
					};
					object secondPart = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, secondPartArgs);
					deviceNumber = firstPart.ToString() + secondPart.ToString();
				}
				// The second type pair prefers a named extension without its first two characters,
				// so "XY1234" gives "1234"; an extension shorter than two characters throws and
				// returns "". A null or empty extension falls back to field 3 of the certificate.
				if (typeText.ToString().Equals(StringTable.StringTable.GetString2(774144)) || typeText.ToString().Equals(StringTable.StringTable.GetString2(774212)))
				{
					object[] serialArgs = new object[2]
					{
						certHandle,
						3
					};
					object serialNumber = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, comObject, serialArgs);
					object[] extensionArgs = new object[4]
					{
						certHandle,
						2,
						StringTable.StringTable.GetString2(70896),
						0
					};
					object extensionValue = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, extensionArgs);
					if (extensionValue != null && extensionValue.ToString() != "")
					{
						string extensionText = extensionValue.ToString();
						deviceNumber = extensionText.Substring(2, extensionText.Length - 2);
					}
					else
					{
						deviceNumber = serialNumber.ToString();
					}
				}
				return deviceNumber;
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2366034) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(1385778) + exception.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// The flag path is fixed from the startup directory when the instance is built, and the
		/// PIN starts empty, so the first login resolves it.
		/// </summary>
		public CertDeviceAdapter2()
		{
			userPin = "";
			autoPinFlagPath = Application.StartupPath + StringTable.StringTable.GetString2(210056);
			progIds = new string[2]
			{
				StringTable.StringTable.GetString2(113970),
				""
			};
		}

		static CertDeviceAdapter2()
		{
			loginState = 0;
			RegistryKeyPath = StringTable.StringTable.GetString2(370302);
		}
	}
}
