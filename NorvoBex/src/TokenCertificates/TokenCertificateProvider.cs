/*
 * Wraps a COM-registered token device as one certificate provider of the CommonCA family, creating
 * it by CLSID and driving it only through late-bound InvokeMember calls by member name. CAInit,
 * CheckUserPin and GetDeviceNum create the COM instance. CertInit and CheckUserPin then go through
 * CheckDeviceStatus, which opens the device and logs in with a PIN; GetUserPin takes that PIN from
 * a decrypted registry value or from a dialog and caches it in userPin. Certificate queries and
 * signing mostly start by fetching a certificate object from the device and passing it back into
 * later calls. CreateLastTBFile and CreateLastTBFileNoEnCryt build an output file section by
 * section; the first encrypts the body through CryptoAPI with a random session key and then checks
 * its own output. CAClose drops the COM instance and resets the static login state shared by all
 * instances.
 */
using System;
using System.Reflection;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using log4net;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Web;
using System.Collections.Generic;
using NorvoBex;
using System.Security.Cryptography.X509Certificates;
using CaContracts;
using System.Runtime.CompilerServices;

namespace TokenCertificates
{
	/// <summary>
	/// Every device operation goes through comDevice by member name, so a wrong name or argument
	/// shape shows up only at run time as an exception. Most methods that call the device catch it,
	/// log it and turn it into 0, 1, 2 or an empty string.
	/// </summary>
	internal class TokenCertificateProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Null until CAInit, CheckUserPin or GetDeviceNum creates it, and null again after
		/// CAClose. Methods that call it without a null check, such as CertInit through
		/// CheckDeviceStatus, then hit a NullReferenceException, which their catch reports as a
		/// failure.
		/// </summary>
		private object comDevice;

		/// <summary>
		/// Static, so it is shared by every instance. CheckDeviceStatus skips the open-and-login
		/// sequence only when this equals 1 and the device's probe call with argument 2 returns 0.
		/// The static constructor and CAClose set it to 0.
		/// </summary>
		private static int loginState;

		/// <summary>
		/// Cached PIN, where empty means not yet known. CheckUserPin overwrites it with the
		/// caller's value, and GetUserPin fills it on first use, so later logins reuse it without
		/// asking again.
		/// </summary>
		private string userPin;

		private string[] progIds;

		/// <summary>
		/// Subkey under HKEY_CURRENT_USER that LoadPinFromRegistry reads; the static constructor
		/// sets it.
		/// </summary>
		public static string RegistryKeyPath;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public TokenCertificateProvider()
		{
			this.userPin = "";
			// GetProgID returns this same array instance, so a caller that writes into it changes
			// what later calls see.
			this.progIds = new string[2]
			{
				StringTable.StringTable.GetString2(113970),
				""
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 172;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int ulWaitTime)
		{
			// Returns 1 once the COM object is created. Any failure resolving the CLSID or
			// creating the instance is logged with its message and stack trace and reported as 0.
			try
			{
				// The CLSID text comes from entry 2373880. CheckUserPin and GetDeviceNum create
				// the instance from the same entry when comDevice is null, so all three paths
				// produce the same COM class.
				this.comDevice = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2373880))));
				return 1;
			}
			catch (Exception ex)
			{
				// Most catches in this class log in this shape: a per-method prefix, the message,
				// a newline, entry 1025712, then the stack trace.
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2373956)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace).ToString());
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only drops the reference. loginState is reset because it is static; left at 1, it
			// could let the next CheckDeviceStatus skip the login sequence for a new COM instance.
			this.comDevice = null;
			loginState = 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int ulWaitTime, string pszCertSN, string pszIssuerName)
		{
			// Maps device state to a code. It returns 0 on any exception, and 5 when the value
			// held as deviceCount is 29, 10 or 2. It returns 1 when the device cannot be opened or
			// logged in, when the marker file exists, when a status read fails, or when the
			// certificate type text matches none of the known values. The type-specific checks
			// below return 2, 3 or 4.
			try
			{
				if (this.CheckDeviceStatus(0))
				{
					// A file at the startup path plus entry 210056 ends the method with 1 before
					// any certificate is read. GetUserPin checks the same file to choose the
					// registry PIN over the dialog.
					if (File.Exists(new StringBuilder().Append(Application.StartupPath).Append(StringTable.StringTable.GetString2(210056)).ToString()))
					{
						return 1;
					}
					object deviceCount = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, this.comDevice, new object[0]);
					// The three values are tested in order, and any match returns 5 before the
					// signing certificate is fetched.
					if (Convert.ToInt32(deviceCount) == 29 || Convert.ToInt32(deviceCount) == 10 || Convert.ToInt32(deviceCount) == 2)
					{
						return 5;
					}
					// Fetches the certificate object with entry 427672 and 7. GetCertSN,
					// GetCertUnitName, GetCertConext, SignData and GetDeviceId pass the same
					// arguments.
					object signCert = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
					{
						StringTable.StringTable.GetString2(427672),
						7
					});
					// After each device call in this method the member named by entry 427582 is
					// read, and any nonzero result ends the method with 1.
					if (Convert.ToInt32(this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, this.comDevice, null)) != 0)
					{
						return 1;
					}
					// Reads a value from the certificate object with 2 and entry 773934.
					// GetDeviceId reads the same value to pick its branch, so the two methods must
					// compare against the same type texts.
					object typeValue = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, this.comDevice, new object[4]
					{
						signCert,
						2,
						StringTable.StringTable.GetString2(773934),
						0
					});
					if (Convert.ToInt32(this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, this.comDevice, null)) != 0)
					{
						return 1;
					}
					// The raw value is passed through the member named by entry 428326, which
					// SignData and GetEncryptSK also apply to their input. The resulting text is
					// logged and compared below.
					object typeText = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.comDevice, new object[1]
					{
						typeValue
					});
					ShowLog(typeText.ToString());
					if (Convert.ToInt32(this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, this.comDevice, null)) != 0)
					{
						return 1;
					}
					// For the first two type texts, two more values are read, and only the status
					// after each read matters. If the first status fails the result is 4; if the
					// first passes and the second fails it is 2; if both pass it is 3. Both reads
					// happen before any test, so the second status is taken even when the first
					// has already failed.
					if (typeText.ToString().Equals(StringTable.StringTable.GetString2(773956)) || typeText.ToString().Equals(StringTable.StringTable.GetString2(774016)))
					{
						this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, this.comDevice, new object[4]
						{
							signCert,
							2,
							StringTable.StringTable.GetString2(774084),
							0
						});
						int firstStatus = Convert.ToInt32(this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, this.comDevice, null));
						this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, this.comDevice, new object[4]
						{
							signCert,
							2,
							StringTable.StringTable.GetString2(774114),
							0
						});
						int secondStatus = Convert.ToInt32(this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, this.comDevice, null));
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
					// For the third type text, the field read with 7 is split on commas. Five or
					// fewer parts gives 2. Otherwise a fourth part (index 3) equal to entry
					// 2373986 gives 4, and anything else gives 3; for example "a,b,c,d,e,f" has
					// six parts and is judged by "d".
					if (typeText.ToString().Equals(StringTable.StringTable.GetString2(774144)))
					{
						string[] parts = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
						{
							signCert,
							7
						}).ToString().Split(new char[1]
						{
							','
						});
						if (parts.Length <= 5)
						{
							return 2;
						}
						if (parts[3] == StringTable.StringTable.GetString2(2373986))
						{
							return 4;
						}
						return 3;
					}
				}
				// Reached when the device check fails or the type text matches none of the three
				// known values.
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2374016)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace)
					.ToString());
				return 0;
			}
		}

		/// <summary>
		/// Makes sure the device is open and logged in, returning true on success. Exceptions are
		/// not caught here, so callers wrap it. A null comDevice throws as soon as the first device
		/// call is made.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool CheckDeviceStatus(int mode)
		{
			// Fast path: with loginState at 1, the probe call with argument 2 returning 0 is
			// enough, and nothing else is called.
			if (loginState == 1 && Convert.ToInt32(this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), BindingFlags.InvokeMethod, null, this.comDevice, new object[1]
			{
				2
			})) == 0)
			{
				return true;
			}
			// The member named by entry 427418 is called first. It is called again on the status
			// and login failure exits below, but not on the negative-value exit.
			this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, this.comDevice, new object[0]);
			object deviceCount = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, this.comDevice, new object[0]);
			// A negative value stops here with false. Zero and positive values are passed on
			// unchanged as the argument of the next call, as in OpenDevice.
			if (Convert.ToInt32(deviceCount) < 0)
			{
				ShowLog(StringTable.StringTable.GetString2(427486));
				return false;
			}
			this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, this.comDevice, new object[1]
			{
				deviceCount
			});
			this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), BindingFlags.InvokeMethod, null, this.comDevice, new object[0]);
			// A nonzero result from the entry 427582 member after the open step counts as failure.
			if (Convert.ToInt32(this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, this.comDevice, new object[0])) != 0)
			{
				this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, this.comDevice, new object[0]);
				return false;
			}
			// Only an empty cached PIN triggers GetUserPin, which may show a dialog. A PIN set
			// through CheckUserPin is used as given.
			if (this.userPin == "")
			{
				this.userPin = this.GetUserPin();
			}
			// Logs in with 2 and the PIN, and returns true only when the returned text equals
			// entry 69826 exactly. loginState is not changed here.
			if (this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427602), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
			{
				2,
				this.userPin
			}).ToString() == StringTable.StringTable.GetString2(69826))
			{
				return true;
			}
			// On login failure the cached PIN is kept, so the next call tries the same PIN again
			// instead of asking.
			this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, this.comDevice, new object[0]);
			ShowLog(StringTable.StringTable.GetString2(427626));
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// Returns the field read with argument 3 from the signing certificate object;
				// GetDeviceId falls back to the same field. Any failure, including a null
				// comDevice, is logged and yields an empty string.
				object signCert = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				return this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
				{
					signCert,
					3
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2374046)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace).ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				object signCert = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				string unitName = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, this.comDevice, new object[4]
				{
					signCert,
					1,
					StringTable.StringTable.GetString2(427808),
					0
				})
					.ToString();
				// When the upper-cased value read with 1 and entry 427808 contains entry 114344,
				// only the text between the second and third '@' is kept: "x@y@z@w" gives "z".
				// With fewer than two '@' the index throws, and the catch turns that into an empty
				// string.
				if (unitName.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
				{
					unitName = unitName.Split(new char[1]
					{
						'@'
					})[2];
				}
				return unitName;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2374080)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace).ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				// Uses the certificate fetched with entry 427862 and 8, the one GetCertEncrypt
				// returns, not the signing certificate.
				object encryptCert = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
				{
					StringTable.StringTable.GetString2(427862),
					8
				});
				// Takes the nine characters at offsets 14 to 22 of the field read with 6. A text
				// shorter than 23 characters throws and ends as an empty string.
				string validDate = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
				{
					encryptCert,
					6
				})
					.ToString()
					.Substring(14, 9);
				// Reinserts the entry 68788 text after the fifth and seventh characters of the
				// slice: "abcdefghi" becomes "abcde", separator, "fg", separator, "hi".
				return validDate.Substring(0, 5) + StringTable.StringTable.GetString2(68788) + validDate.Substring(5, 2) + StringTable.StringTable.GetString2(68788) + validDate.Substring(7, 2);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2374112)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace).ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string pszCertSN)
		{
			// Returns one fixed string table entry for any pszCertSN, without calling the device.
			return StringTable.StringTable.GetString2(427984);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				// Returns the text form of the signing certificate object. CreateLastTBFile writes
				// it into the output and later parses it with X509Certificate2, so that path
				// succeeds only when the constructor accepts these bytes.
				return this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2374142)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace).ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string pucInData, short uiInContentLen)
		{
			try
			{
				// Fetches the signing certificate, converts the whole pucInData with the entry
				// 428326 member, and passes entry 427672, 4, the certificate and the converted
				// data to the entry 428364 member. The text of that result is returned, and on
				// failure the input data is appended to the error log.
				object signCert = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				object convertedData = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.comDevice, new object[1]
				{
					pucInData
				});
				return this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428364), BindingFlags.InvokeMethod, null, this.comDevice, new object[4]
				{
					StringTable.StringTable.GetString2(427672),4,signCert,convertedData

				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2374178)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace)
					.Append(StringTable.StringTable.GetString2(94638))
					.Append(pucInData)
					.ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string pucInData, string pucSignValue, string pszCertSN, short usInContentLen, string pucinCert, short usInCertLen, short usSignAlg)
		{
			try
			{
				// The value the entry 428454 member recovers from the signature is compared with
				// pucInData as exact, case-sensitive text. Equal returns entry 11324, different
				// returns entry 69826, and an exception returns an empty string, so callers see
				// three outcomes.
				object verifyResult = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428418), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
				{
					pucSignValue,
					pszCertSN
				});
				if (this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428454), BindingFlags.InvokeMethod, null, this.comDevice, new object[1]
				{
					verifyResult
				}).ToString().Equals(pucInData))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2374206)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace)
					.Append(StringTable.StringTable.GetString2(94760))
					.Append(pucInData)
					.Append(StringTable.StringTable.GetString2(94774))
					.Append(pucSignValue)
					.Append(StringTable.StringTable.GetString2(94796))
					.Append(pszCertSN)
					.ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				// Text of the certificate fetched with entry 427862 and 8. CreateLastTBFile
				// compares it with a saved copy and with the signing certificate's subject.
				return this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
				{
					StringTable.StringTable.GetString2(427862),
					8
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2374234)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace).ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string pucSK, string pszMakeCertSN)
		{
			try
			{
				string encryptedSK;
				// pszMakeCertSN is treated as a file path. When such a file exists, its text with
				// four string table entries removed serves as the certificate. Otherwise,
				// including a null path, for which File.Exists returns false, the device's
				// encryption certificate is used.
				if (File.Exists(pszMakeCertSN))
				{
					ShowLog(StringTable.StringTable.GetString2(2374266));
					string encryptCertContent = File.ReadAllText(pszMakeCertSN).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
					encryptCertContent = encryptCertContent.Replace(StringTable.StringTable.GetString2(80340), "");
					encryptCertContent = encryptCertContent.Replace(StringTable.StringTable.GetString2(80346), "");
					// Both branches convert pucSK the same way and call the entry 428670 member
					// with the certificate, 101 and the converted key.
					object convertedData = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.comDevice, new object[1]
					{
						pucSK
					});
					encryptedSK = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, this.comDevice, new object[3]
					{
						encryptCertContent,
						101,
						convertedData
					})
						.ToString();
				}
				else
				{
					ShowLog(StringTable.StringTable.GetString2(2374296));
					object encryptCert = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
					{
						StringTable.StringTable.GetString2(427862),
						8
					});
					object convertedData = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.comDevice, new object[1]
					{
						pucSK
					});
					encryptedSK = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, this.comDevice, new object[3]
					{
						encryptCert,
						101,
						convertedData
					})
						.ToString();
				}
				return encryptedSK;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2374326)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace).ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string pucValue)
		{
			try
			{
				// Works with entry 427862 and mode 5. CreateLastTBFile compares this result with
				// the value it wrapped, to check the round trip.
				return this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428806), BindingFlags.InvokeMethod, null, this.comDevice, new object[3]
				{
					StringTable.StringTable.GetString2(427862),
					5,
					pucValue
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2374354)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace).ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Builds the client script from fixed string table lines in this order; only the
			// second line varies.
			StringBuilder script = new StringBuilder();
			string url = "";
			// Outside an ASP.NET request HttpContext.Current is null, and url stays empty.
			if (HttpContext.Current != null)
			{
				// Inside a request, the application path is followed by entry 143306, the current
				// millisecond (0 to 999) and entry 143346, so the line differs between calls.
				url = new StringBuilder().Append(HttpContext.Current.Request.ApplicationPath).Append(StringTable.StringTable.GetString2(143306)).Append(DateTime.Now.Millisecond)
					.Append(StringTable.StringTable.GetString2(143346))
					.ToString();
			}
			script.AppendLine(StringTable.StringTable.GetString2(143060));
			script.AppendLine(new StringBuilder().Append(StringTable.StringTable.GetString2(2374382)).Append(url).Append(StringTable.StringTable.GetString2(429702))
				.ToString());
			script.AppendLine(StringTable.StringTable.GetString2(430218));
			script.AppendLine(StringTable.StringTable.GetString2(437838));
			script.AppendLine(StringTable.StringTable.GetString2(2375206));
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
			script.AppendLine(StringTable.StringTable.GetString2(2375840));
			script.AppendLine(StringTable.StringTable.GetString2(829800));
			script.AppendLine(StringTable.StringTable.GetString2(2376476));
			script.AppendLine(StringTable.StringTable.GetString2(151326));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(2376788));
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
			return StringTable.StringTable.GetString2(69820);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pszPin)
		{
			// Stores the PIN first, so CheckDeviceStatus uses it and does not call GetUserPin.
			// Returns 1 when the device opens and the login matches, 0 when it does not, and 2
			// when a device call throws. Creating the COM instance sits outside the try, so a
			// failure there reaches the caller instead of returning 2.
			this.userPin = pszPin;
			if (this.comDevice == null)
			{
				this.comDevice = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2373880))));
			}
			try
			{
				if (this.CheckDeviceStatus(0))
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2377000)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712))
					.Append(ex.StackTrace)
					.ToString());
				return 2;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			try
			{
				// Creates the COM instance if needed, opens the device without logging in, and
				// returns GetDeviceId's result. Any exception gives an empty string.
				if (this.comDevice == null)
				{
					this.comDevice = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(2373880))));
				}
				if (!this.OpenDevice())
				{
					return "";
				}
				return this.GetDeviceId();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2377032)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1025712)).Append(ex.StackTrace)
					.ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool OpenDevice()
		{
			// Same open sequence as CheckDeviceStatus, without the PIN login and without
			// loginState. It runs only when the probe call with argument 2 returns nonzero; a
			// result of 0 returns true at once. Exceptions go to the caller.
			if (Convert.ToInt32(this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), BindingFlags.InvokeMethod, null, this.comDevice, new object[1]
			{
				2
			})) != 0)
			{
				this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, this.comDevice, new object[0]);
				object deviceCount = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, this.comDevice, new object[0]);
				if (Convert.ToInt32(deviceCount) < 0)
				{
					ShowLog(StringTable.StringTable.GetString2(427486));
					return false;
				}
				this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, this.comDevice, new object[1]
				{
					deviceCount
				});
				this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), BindingFlags.InvokeMethod, null, this.comDevice, new object[0]);
				if (Convert.ToInt32(this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, this.comDevice, new object[0])) != 0)
				{
					this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, this.comDevice, new object[0]);
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string ReadRegistryValue(RegistryKey rootKey, string subKeyPath, string valueName)
		{
			string registryValue = "";
			// Passing true asks for write access to the subkey. An exception from opening the key
			// is not caught here, but LoadPinFromRegistry catches it.
			RegistryKey registryKey = rootKey.OpenSubKey(subKeyPath, true);
			if (registryKey != null)
			{
				try
				{
					// A missing value name makes GetValue return null, and the ToString call then
					// throws into the empty catch, so the result stays empty.
					registryValue = registryKey.GetValue(valueName).ToString();
				}
				catch (Exception)
				{
				}
			}
			return registryValue;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetUserPin()
		{
			try
			{
				// The lookup runs only while no PIN is cached. The device number from GetDeviceNum
				// is both the registry value name and the source of the decryption key.
				if (this.userPin == "")
				{
					string projectPassword = this.GetDeviceNum();
					if (projectPassword == null)
					{
						return "";
					}
					string savedPin = "";
					// When the startup-folder marker file that CertInit checks is present, the PIN
					// comes from the registry with no prompt. Otherwise a modal PinDialog is shown
					// and its GetPin result is cached; an empty result leaves the cache empty, so
					// the next login asks again.
					if (File.Exists(new StringBuilder().Append(Application.StartupPath).Append(StringTable.StringTable.GetString2(210056)).ToString()))
					{
						savedPin = LoadPinFromRegistry(projectPassword);
						this.userPin = savedPin;
					}
					else
					{
						PinDialogs.PinDialog pinDialog = new PinDialogs.PinDialog();
						pinDialog.ShowDialog();
						this.userPin = pinDialog.GetPin();
					}
				}
				return this.userPin;
			}
			catch (Exception)
			{
				// Any exception, including one from the dialog, yields an empty PIN without
				// logging.
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string LoadPinFromRegistry(string projectPassword)
		{
			try
			{
				string encryptedPin = ReadRegistryValue(Registry.CurrentUser, TokenCertificateProvider.RegistryKeyPath, projectPassword);
				if (encryptedPin != "")
				{
					// The 3DES key text is the device number right-padded with '0' to eight
					// characters and cut to eight: "AB12" gives "AB120000", and "123456789" gives
					// "12345678".
					return ComFunction.Decrypt3DES(encryptedPin, projectPassword.PadRight(8, '0').Substring(0, 8));
				}
				// A missing registry value, or any exception in the read or the decryption,
				// returns an empty string.
				return "";
			}
			catch (Exception)
			{
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Three fixed key/value pairs from the string table. Each call builds a new
			// dictionary, so a caller's changes never reach later calls.
			return new Dictionary<string, string>
			{
				{
					StringTable.StringTable.GetString2(122908),
					StringTable.StringTable.GetString2(122920)
				},
				{
					StringTable.StringTable.GetString2(122932),
					StringTable.StringTable.GetString2(2366068)
				},
				{
					StringTable.StringTable.GetString2(125756),
					StringTable.StringTable.GetString2(2369200)
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedRootCheck()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsNeedCheckGetCertSN()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CreateLastTBFileNoEnCryt(string strInFilePath, string strOutFilePath, string pucSK, short usSignDevType, string pszCertContent, string strabbName, string strFgbbName, string strfgbbbuildidName, string bbName, string tbbName, string strsgbbbuildidName)
		{
			try
			{
				// Writes the output file in the same section order as CreateLastTBFile, but copies
				// the source unencoded by any cipher, leaves the session-key section empty and
				// omits the two extra hash sections. pucSK goes to ComFunction.GetCertContent, and
				// usSignDevType is passed as the signing algorithm. FileMode.Create truncates any
				// existing output.
				string message = string.Format(StringTable.StringTable.GetString2(84732));
				ShowLog(message);
				// The sibling temp file receives exactly the encoded body bytes written to the
				// output, so its SHA1 hash later covers the body alone.
				string tempFilePath = new StringBuilder().Append(strOutFilePath).Append(StringTable.StringTable.GetString2(84834)).ToString();
				FileStream tbFileStream = File.Open(strOutFilePath, FileMode.Create, FileAccess.Write);
				FileStream tempFile = File.Open(tempFilePath, FileMode.Create, FileAccess.Write);
				ShowLog(StringTable.StringTable.GetString2(84846));
				WriteUtf8Text(tbFileStream, StringTable.StringTable.GetString2(84862));
				WriteUtf8Text(tbFileStream, StringTable.StringTable.GetString2(84946));
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85078), pszCertContent);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85108), strabbName);
				ShowLog(StringTable.StringTable.GetString2(774724));
				// An empty device id closes both streams and returns entry 69826. The partly
				// written output and the temp file stay on disk.
				message = this.GetDeviceId();
				if (message == "")
				{
					ShowLog(StringTable.StringTable.GetString2(88884));
					tbFileStream.Close();
					tempFile.Close();
					return StringTable.StringTable.GetString2(69826);
				}
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(774746), message);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85168), this.GetCertSN());
				message = string.Format(StringTable.StringTable.GetString2(85200));
				ShowLog(message);
				WriteUtf8Text(tbFileStream, StringTable.StringTable.GetString2(85254));
				// Reads up to 768 bytes at a time into a 777-byte buffer. The loop ends on a
				// zero-length read or once the bytes read reach the length taken from FileInfo
				// before opening; a 2000-byte file is read as 768, 768 and 464.
				byte[] readBuffer = new byte[777];
				byte[] base64Buffer = new byte[1200];
				int readLen = 0;
				int readTotalLen = 0;
				long length = new FileInfo(strInFilePath).Length;
				FileStream sourceStream = File.Open(strInFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					readLen = sourceStream.Read(readBuffer, 0, 768);
					if (readLen == 0)
					{
						break;
					}
					readTotalLen += readLen;
					readLen = ComFunction.Base64Enc(readBuffer, base64Buffer, readLen);
					tbFileStream.Write(base64Buffer, 0, readLen);
					tempFile.Write(base64Buffer, 0, readLen);
				}
				while ((long)readTotalLen < length);
				sourceStream.Close();
				tempFile.Close();
				WriteUtf8Text(tbFileStream, StringTable.StringTable.GetString2(85412));
				message = string.Format(StringTable.StringTable.GetString2(85492));
				ShowLog(message);
				// The signature is computed over the source file, not over the encoded body
				// written above.
				string fileSignature = SignFileWithSha1(strInFilePath, usSignDevType);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85630), fileSignature);
				string certCt = ComFunction.GetCertContent(pucSK);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85724), certCt);
				string certEnc = this.GetCertEncrypt();
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85766), certEnc);
				string certContext = this.GetCertConext();
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85808), certContext);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85836), "");
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85914), strFgbbName);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85938), strfgbbbuildidName);
				string certUnitName = this.GetCertUnitName();
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85966), certUnitName);
				// One timestamp is used for the time section and for every hash below that
				// includes the time, so they all agree.
				string createTime = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86028), createTime);
				message = this.GetCurrentMachineKey();
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86052), message);
				// The machine-key hash covers createTime followed directly by the key, with no
				// separator.
				message = createTime + message;
				message = ComFunction.HashString(message);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86076), message);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86108), bbName);
				message = createTime + bbName;
				message = ComFunction.HashString(message);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86126), message);
				// The temp file was closed after the loop; it is hashed and then deleted before
				// its hash is written.
				string tempFileHash = ComFunction.HashFile(tempFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(tempFilePath);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86230), tempFileHash);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
				// Joins the body hash, the signature, the two name arguments and the unit name
				// with entry 68794 between them, and ends with entry 86272. EncryptStr then
				// encodes this with entry 86306.
				string checkSource = new StringBuilder().Append(tempFileHash).Append(StringTable.StringTable.GetString2(68794))
					.Append(fileSignature)
					.Append(StringTable.StringTable.GetString2(68794))
					.Append(strFgbbName)
					.Append(StringTable.StringTable.GetString2(68794))
					.Append(strfgbbbuildidName)
					.Append(StringTable.StringTable.GetString2(68794))
					.Append(certUnitName)
					.Append(StringTable.StringTable.GetString2(86272))
					.ToString();
				string checkValue = EncryptStr(StringTable.StringTable.GetString2(86306), checkSource);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86338), checkValue);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86356), tbbName);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86376), strsgbbbuildidName);
				message = createTime + tbbName + strsgbbbuildidName;
				message = ComFunction.HashString(message);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86402), message);
				WriteUtf8Text(tbFileStream, StringTable.StringTable.GetString2(86436));
				tbFileStream.Flush();
				tbFileStream.Close();
				ShowLog(StringTable.StringTable.GetString2(87864));
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				// Any exception is logged with its stack trace, and the method falls through to
				// return entry 69826.
				ShowLog(new StringBuilder().Append(StringTable.StringTable.GetString2(86994)).Append(ex.StackTrace).Append(ex.ToString())
					.ToString());
			}
			return StringTable.StringTable.GetString2(69826);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[Obsolete("\u4ee3\u7801\u6e05\u6d17")]
		public override string CreateLastTBFile(string strInFilePath, string strOutFilePath, string pszPin, int usSignDevType, short usSignAlg, string pszCertContent, string strabbName, string strFileName, string strFileNameSuff, string fgbbName, string bbName, string tbbName)
		{
			// Encrypts the source with a new session key, writes the wrapped key and certificate
			// data, then checks the result by comparing certificates and by decrypting and
			// verifying its own output. Entry 11324 is returned only when that final FileVerify
			// matches. Every other path, including a caught exception, returns entry 69826.
			try
			{
				ShowLog(StringTable.StringTable.GetString2(83208));
				ShowLog(StringTable.StringTable.GetString2(83288));
				if (string.IsNullOrEmpty(strInFilePath) || string.IsNullOrEmpty(strOutFilePath))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				ShowLog(StringTable.StringTable.GetString2(83346));
				// Only 0 or 1 is accepted; the value goes on to SignFileWithSha1 and FileVerify.
				if (usSignAlg < 0 || usSignAlg > 1)
				{
					return StringTable.StringTable.GetString2(69826);
				}
				ShowLog(StringTable.StringTable.GetString2(83464));
				// Four new GUIDs in their default text form, each with every entry 68788 substring
				// removed, concatenated. The key itself exists only in memory; the file stores it
				// only as wrapped by GetEncryptSK.
				string sessionKey = Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "");
				ShowLog(StringTable.StringTable.GetString2(83562));
				string encryptedSK = "";
				// Casting to short leaves values in the short range unchanged, while larger values
				// wrap: 65535 becomes -1 and selects the first branch.
				usSignDevType = (short)usSignDevType;
				// For -1, pszPin serves as a certificate file path for GetEncryptSK, with no
				// round-trip check.
				if (usSignDevType == -1)
				{
					ShowLog(StringTable.StringTable.GetString2(84152));
					encryptedSK = this.GetEncryptSK(sessionKey, pszPin);
				}
				else
				{
					if (usSignDevType == 0)
					{
						// For 0, the call goes to the unencrypted builder, with arguments mapped
						// by position. pszPin becomes pucSK, usSignAlg becomes the signing type,
						// and strFileName and strFileNameSuff fill the two name sections. fgbbName
						// becomes bbName, and bbName becomes strsgbbbuildidName.
						return this.CreateLastTBFileNoEnCryt(strInFilePath, strOutFilePath, pszPin, usSignAlg, pszCertContent, strabbName, strFileName, strFileNameSuff, fgbbName, tbbName, bbName);
					}
					if (usSignDevType == 1)
					{
						ShowLog(StringTable.StringTable.GetString2(87262));
						// For 1, the key is wrapped with the certificate file named by entry
						// 88896, or with the device certificate when no such file exists.
						// GetDecryptSK must then return the exact session key.
						encryptedSK = this.GetEncryptSK(sessionKey, StringTable.StringTable.GetString2(88896));
						ShowLog(StringTable.StringTable.GetString2(84324));
						if (this.GetDecryptSK(encryptedSK) != sessionKey)
						{
							ShowLog(StringTable.StringTable.GetString2(84366));
							return StringTable.StringTable.GetString2(69826);
						}
					}
					else if (usSignDevType == 2)
					{
						ShowLog(StringTable.StringTable.GetString2(84428));
						// For 2, the key is wrapped twice: first with pszPin as a path, then that
						// result with the device certificate through a null path. One GetDecryptSK
						// call must undo the outer layer, and the doubly wrapped text is what goes
						// into the file.
						string decryptSK = encryptedSK = this.GetEncryptSK(sessionKey, pszPin);
						encryptedSK = this.GetEncryptSK(encryptedSK, null);
						if (this.GetDecryptSK(encryptedSK) != decryptSK)
						{
							ShowLog(StringTable.StringTable.GetString2(84366));
							return StringTable.StringTable.GetString2(69826);
						}
					}
				}
				// Any other mode value stops here, as does a wrapping call that caught an error
				// and returned an empty string.
				if (string.IsNullOrEmpty(encryptedSK))
				{
					ShowLog(StringTable.StringTable.GetString2(89994));
					return StringTable.StringTable.GetString2(69826);
				}
				string message = string.Format(StringTable.StringTable.GetString2(84732));
				ShowLog(message);
				message = string.Format(StringTable.StringTable.GetString2(84732));
				ShowLog(message);
				// An existing output file is deleted first. If the delete fails, entry 69826 is
				// returned before any stream is opened.
				if (File.Exists(strOutFilePath))
				{
					ShowLog(StringTable.StringTable.GetString2(84760));
					try
					{
						File.Delete(strOutFilePath);
					}
					catch (Exception ex)
					{
						ShowLog(StringTable.StringTable.GetString2(84786));
						ShowLog(new StringBuilder().Append(StringTable.StringTable.GetString2(84798)).Append(ex.Message)
							.ToString());
						return StringTable.StringTable.GetString2(69826);
					}
				}
				string tempFilePath = strOutFilePath + StringTable.StringTable.GetString2(84834);
				FileStream tbFileStream = File.Open(strOutFilePath, FileMode.Create, FileAccess.Write);
				FileStream tempFile = File.Open(tempFilePath, FileMode.Create, FileAccess.Write);
				ShowLog(StringTable.StringTable.GetString2(84846));
				WriteUtf8Text(tbFileStream, StringTable.StringTable.GetString2(84862));
				WriteUtf8Text(tbFileStream, StringTable.StringTable.GetString2(84946));
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85078), pszCertContent);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85108), strabbName);
				ShowLog(StringTable.StringTable.GetString2(774724));
				message = this.GetDeviceId();
				if (message == "")
				{
					ShowLog(StringTable.StringTable.GetString2(88884));
					tbFileStream.Close();
					tempFile.Close();
					return StringTable.StringTable.GetString2(69826);
				}
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(774746), message);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85168), this.GetCertSN());
				message = string.Format(StringTable.StringTable.GetString2(85200));
				ShowLog(message);
				WriteUtf8Text(tbFileStream, StringTable.StringTable.GetString2(85254));
				IntPtr hCertCtx = IntPtr.Zero;
				ShowLog(StringTable.StringTable.GetString2(85284));
                // Tries CryptAcquireContextW with the primary provider and four flag values in
                // turn. The fallback provider type is tried only when all four fail, and its
                // result is not tested; a zero psgHashHandle after derivation is the one check
                // that catches failure anywhere in this chain.
                if (!TbFileBuilder.CryptAcquireContextW(ref hCertCtx, null, null, TbFileBuilder.AcquireFlagsPrimary, 0U) && !TbFileBuilder.CryptAcquireContextW(ref hCertCtx, null, null, TbFileBuilder.AcquireFlagsPrimary, TbFileBuilder.AcquireFlagsFallbackOne) && !TbFileBuilder.CryptAcquireContextW(ref hCertCtx, null, null, TbFileBuilder.AcquireFlagsPrimary, TbFileBuilder.AcquireFlagsFallbackTwo) && !TbFileBuilder.CryptAcquireContextW(ref hCertCtx, null, null, TbFileBuilder.AcquireFlagsPrimary, TbFileBuilder.AcquireFlagsFallbackThree))
				{
					TbFileBuilder.CryptAcquireContextW(ref hCertCtx, null, null, TbFileBuilder.FallbackProviderType, TbFileBuilder.AcquireFlagsFallbackThree);
				}
				ShowLog(StringTable.StringTable.GetString2(85308));
				IntPtr ph = IntPtr.Zero;
				IntPtr psgHashHandle = IntPtr.Zero;
				TbFileBuilder.CryptCreateHash(hCertCtx, TbFileBuilder.HashAlgorithmId, 0U, 0U, ref ph);
				// The key material is the session key's characters, each cast to a byte, in a
				// 128-byte buffer. The whole buffer is hashed, so a shorter key leaves trailing
				// zero bytes that become part of the hash, and a key longer than 128 characters
				// throws IndexOutOfRangeException.
				byte[] keyBytes = new byte[128];
				for (int i = 0; i < sessionKey.Length; i++)
				{
					keyBytes[i] = (byte)sessionKey[i];
				}
				TbFileBuilder.CryptHashData(ph, keyBytes, (uint)keyBytes.Length, 0U);
				TbFileBuilder.CryptDeriveKey(hCertCtx, TbFileBuilder.KeyAlgorithmId, ph, 0U, ref psgHashHandle);
				// The hash is destroyed right after the key is derived. A zero key handle makes
				// AbandonTBFile end the call, given the context, both streams, both paths and
				// entry 69826.
				TbFileBuilder.CryptDestroyHash(ph);
				if (psgHashHandle == IntPtr.Zero)
				{
					return AbandonTBFile(hCertCtx, tbFileStream, tempFile, tempFilePath, strOutFilePath, StringTable.StringTable.GetString2(69826));
				}
				// bufSize 777 is passed to CryptEncrypt as the buffer length while reads fill at
				// most 768 bytes. That leaves nine bytes in which the final call may lengthen the
				// last block, and readLen comes back as the encrypted length.
				int bufSize = 777;
				byte[] readBuffer = new byte[bufSize];
				byte[] base64Buffer = new byte[1200];
				int readLen = 0;
				int readTotalLen = 0;
				long length = new FileInfo(strInFilePath).Length;
				FileStream sourceStream = File.Open(strInFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					readLen = sourceStream.Read(readBuffer, 0, 768);
					if (readLen == 0)
					{
						break;
					}
					readTotalLen += readLen;
					// The final flag is true only for the read that brings the total up to the
					// source length; a 1536-byte source sets it on the second 768-byte read. An
					// empty source breaks at once, and CryptEncrypt is never called.
					if ((long)readTotalLen < length)
					{
						TbFileBuilder.CryptEncrypt(psgHashHandle, IntPtr.Zero, false, 0, readBuffer, ref readLen, bufSize);
					}
					else
					{
						TbFileBuilder.CryptEncrypt(psgHashHandle, IntPtr.Zero, true, 0, readBuffer, ref readLen, bufSize);
					}
					readLen = ComFunction.Base64Enc(readBuffer, base64Buffer, readLen);
					tbFileStream.Write(base64Buffer, 0, readLen);
					tempFile.Write(base64Buffer, 0, readLen);
				}
				while ((long)readTotalLen < length);
				sourceStream.Close();
				tempFile.Close();
				// Key and context are released only on this normal path; an exception before this
				// point goes to the outer catch.
				if (psgHashHandle != IntPtr.Zero)
				{
					TbFileBuilder.CryptDestroyKey(psgHashHandle);
				}
				if (hCertCtx != IntPtr.Zero)
				{
					TbFileBuilder.CryptReleaseContext(hCertCtx, 0U);
				}
				WriteUtf8Text(tbFileStream, StringTable.StringTable.GetString2(85412));
				message = string.Format(StringTable.StringTable.GetString2(85492));
				ShowLog(message);
				string fileSignature = SignFileWithSha1(strInFilePath, usSignAlg);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85630), fileSignature);
				// Unlike the unencrypted builder, this writes a hash of the signature here and a
				// hash of the wrapped key just after the key section.
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85672), ComFunction.HashString(fileSignature));
				string certCt = ComFunction.GetCertContent(pszPin);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85724), certCt);
				string certEnc = this.GetCertEncrypt();
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85766), certEnc);
				string certContext = this.GetCertConext();
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85808), certContext);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85836), encryptedSK);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85870), ComFunction.HashString(encryptedSK));
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85914), strFileName);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85938), strFileNameSuff);
				string certUnitName = this.GetCertUnitName();
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(85966), certUnitName);
				string createTime = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86028), createTime);
				message = this.GetCurrentMachineKey();
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86052), message);
				message = createTime + message;
				message = ComFunction.HashString(message);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86076), message);
				// Here fgbbName feeds the time hash section, and tbbName and bbName form the last
				// pair; the unencrypted builder gets these values through its renamed parameters.
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86108), fgbbName);
				message = createTime + fgbbName;
				message = ComFunction.HashString(message);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86126), message);
				string tempFileHash = ComFunction.HashFile(tempFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(tempFilePath);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86230), tempFileHash);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
				string checkSource = new StringBuilder().Append(tempFileHash).Append(StringTable.StringTable.GetString2(68794))
					.Append(fileSignature)
					.Append(StringTable.StringTable.GetString2(68794))
					.Append(strFileName)
					.Append(StringTable.StringTable.GetString2(68794))
					.Append(strFileNameSuff)
					.Append(StringTable.StringTable.GetString2(68794))
					.Append(certUnitName)
					.Append(StringTable.StringTable.GetString2(86272))
					.ToString();
				string checkValue = EncryptStr(StringTable.StringTable.GetString2(86306), checkSource);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86338), checkValue);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86356), tbbName);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86376), bbName);
				message = createTime + tbbName + bbName;
				message = ComFunction.HashString(message);
				WriteXmlSection(tbFileStream, StringTable.StringTable.GetString2(86402), message);
				WriteUtf8Text(tbFileStream, StringTable.StringTable.GetString2(86436));
				tbFileStream.Flush();
				tbFileStream.Close();
				ShowLog(StringTable.StringTable.GetString2(86458));
				message = string.Format(StringTable.StringTable.GetString2(86538));
				ShowLog(message);
				try
				{
					// If a certificate text is saved at the startup path plus entry 83610, it must
					// equal GetCertEncrypt's text exactly. A missing file only logs and continues,
					// while an error reading it fails the call.
					string certContentFilePath = Application.StartupPath + StringTable.StringTable.GetString2(83610);
					ShowLog(StringTable.StringTable.GetString2(86568) + certContentFilePath);
					if (File.Exists(certContentFilePath))
					{
						ShowLog(StringTable.StringTable.GetString2(86582));
						string savedCertContent = File.ReadAllText(certContentFilePath);
						if (certEnc != savedCertContent)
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
				string certCt2 = certContext;
				string certCt3 = certEnc;
				string encryptSubject = "";
				try
				{
					ShowLog(StringTable.StringTable.GetString2(90638) + certCt2);
					// Both certificate texts are turned into bytes with Encoding.Default and
					// parsed, and their subject strings must match. A parse failure also returns
					// entry 69826.
					X509Certificate2 x509Certificate = new X509Certificate2(Encoding.Default.GetBytes(certCt2));
					string subject = x509Certificate.Subject;
					X509Certificate2 x509Certificate2 = new X509Certificate2(Encoding.Default.GetBytes(certCt3));
					encryptSubject = x509Certificate2.Subject;
					if (subject != encryptSubject)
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
				string decryptedFilePath = strOutFilePath + StringTable.StringTable.GetString2(86910);
				// Decrypts the finished output with the in-memory session key into a sibling path,
				// and FileVerify checks the result against the signing certificate text and the
				// signature. Only a match returns entry 11324. In every other case the decrypted
				// copy is deleted and the output file stays on disk.
				if (this.DecryptFile(strOutFilePath, decryptedFilePath, sessionKey, null))
				{
					ShowLog(StringTable.StringTable.GetString2(86922));
					if (this.FileVerify(decryptedFilePath, certContext, fileSignature, usSignAlg, null, 0, 1) == StringTable.StringTable.GetString2(11324))
					{
						File.Delete(decryptedFilePath);
						ShowLog(StringTable.StringTable.GetString2(86952));
						message = string.Format(StringTable.StringTable.GetString2(86964));
						ShowLog(message);
						return StringTable.StringTable.GetString2(11324);
					}
				}
				File.Delete(decryptedFilePath);
				ShowLog(StringTable.StringTable.GetString2(84798));
			}
			catch (Exception ex3)
			{
				ShowLog(new StringBuilder().Append(StringTable.StringTable.GetString2(86994)).Append(ex3.StackTrace).Append(ex3.ToString())
					.ToString());
			}
			return StringTable.StringTable.GetString2(69826);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetDeviceId()
		{
			try
			{
				// Builds a device identifier from the signing certificate object. If the entry
				// 427448 call returns 2, the value read with entry 69938 is returned directly.
				// Otherwise the converted type text that CertInit also tests chooses the branch.
				ShowLog(StringTable.StringTable.GetString2(774786));
				string deviceId = "";
				object signCert = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				if (Convert.ToInt32(this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, this.comDevice, new object[0])) == 2)
				{
					return this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, this.comDevice, new object[4]
					{
						signCert,
						2,
						StringTable.StringTable.GetString2(69938),
						0
					})
						.ToString();
				}
				object typeValue = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, this.comDevice, new object[4]
				{
					signCert,
					2,
					StringTable.StringTable.GetString2(773934),
					0
				});
				object typeText = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, this.comDevice, new object[1]
				{
					typeValue
				});
				// The first two type texts join the values read with entry 427746 and entry 69938,
				// in that order and without a separator.
				if (typeText.ToString().Equals(StringTable.StringTable.GetString2(773956)) || typeText.ToString().Equals(StringTable.StringTable.GetString2(774016)))
				{
					object firstPart = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, this.comDevice, new object[4]
					{
						signCert,
						2,
						StringTable.StringTable.GetString2(427746),
						0
					});
					object secondPart = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, this.comDevice, new object[4]
					{
						signCert,
						2,
						StringTable.StringTable.GetString2(69938),
						0
					});
					deviceId = firstPart.ToString() + secondPart.ToString();
				}
				// The third type text prefers the value read with entry 70896, minus its first two
				// characters: "ABxyz" gives "xyz", and a one-character value throws and returns
				// empty. It falls back to the field read with 3, which GetCertSN also returns.
				if (typeText.ToString().Equals(StringTable.StringTable.GetString2(774144)))
				{
					object serialNumber = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, this.comDevice, new object[2]
					{
						signCert,
						3
					});
					object extensionValue = this.comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, this.comDevice, new object[4]
					{
						signCert,
						2,
						StringTable.StringTable.GetString2(70896),
						0
					});
					if (extensionValue != null && extensionValue.ToString() != "")
					{
						string rawDeviceId = extensionValue.ToString();
						deviceId = rawDeviceId.Substring(2, rawDeviceId.Length - 2);
					}
					else
					{
						deviceId = serialNumber.ToString();
					}
				}
				// An unmatched type text returns the empty string set at the start, which
				// CreateLastTBFile treats as failure.
				return deviceId;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, new StringBuilder().Append(StringTable.StringTable.GetString2(2377032)).Append(ex.Message).Append(Environment.NewLine).Append(StringTable.StringTable.GetString2(1385778))
					.Append(ex.StackTrace)
					.ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static TokenCertificateProvider()
		{
			// Runs once per process, before any instance or static member is used, and sets the
			// shared login state and the registry subkey path.
			loginState = 0;
			TokenCertificateProvider.RegistryKeyPath = StringTable.StringTable.GetString2(370302);
		}
	}
}
