/*
 * Wraps a certificate device that is reached through a COM object created from a CLSID, and serves
 * it through the CommonCA interface: login, certificate queries, signing, enveloping keys and
 * building output files. Every device operation calls a member on _certObject by name through
 * reflection, and the member names come from Strings.yLYBDxJR3d. _certObject must exist before any
 * query runs; CAInit, CheckUserPin and GetDeviceNum create it. LoginDevice opens the device and
 * logs in with _userPin, which it fetches through GetUserPin from the registry or a dialog when it
 * is empty. CreateLastTBFile writes an XML-style file with 3DES-encrypted, Base64 content. It then
 * checks the result by decrypting the file and verifying it.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Collections.Generic;
using Microsoft.Win32;
using NorvoBex;
using Strings = I70cPtrbjCQQLjOu2nO.IyGF36rIPmCueAbT2LA;
namespace CaProviders
{
	/// <summary>
	/// Device-specific CA provider; nearly every method reaches the device by calling InvokeMember
	/// on _certObject with a member name from Strings.yLYBDxJR3d, so a wrong name only fails at run
	/// time, as a caught exception.
	/// </summary>
	internal class ComDeviceCA : NorvoBex.CommonCA
	{
		/// <summary>
		/// Late-bound COM instance behind every device call; it stays null until CAInit,
		/// CheckUserPin or GetDeviceNum creates it, and CAClose sets it back to null, after which
		/// the query methods end in their catch blocks.
		/// </summary>
		private object _certObject;
		/// <summary>
		/// Static, so all instances share it; CAClose resets it to 0, and LoginDevice only takes
		/// its short login check when it holds 1.
		/// </summary>
		private static int _loginState = 0;
		/// <summary>
		/// Cached PIN, where "" means not yet known; CheckUserPin and GetUserPin set it, and a
		/// failed login in LoginDevice clears it so the next attempt fetches it again.
		/// </summary>
		private string _userPin = "";
		/// <summary>
		/// GetProgID hands back this same array instance, so a caller that changes an element also
		/// changes it here.
		/// </summary>
		private string[] _progIds = new string[] { Strings.yLYBDxJR3d(165162), "" };
		/// <summary>
		/// Subkey under HKEY_CURRENT_USER that ReadSavedPin reads, with the device number as the
		/// value name.
		/// </summary>
		public static string PinRegistryPath = Strings.yLYBDxJR3d(140386);

		public override int CAType()
		{
			return 172;
		}

		public override string[] GetProgID()
		{
			return _progIds;
		}

		/// <summary>
		/// The argument d is ignored; returns 1 once the COM instance exists, or 0 after logging
		/// when creation throws, for example because the class is not registered.
		/// </summary>
		public override int CAInit(int d)
		{
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(Strings.yLYBDxJR3d(145186)));
				_certObject = Activator.CreateInstance(typeFromCLSID);
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(145262) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(145292) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Drops the COM reference and resets the shared login flag; it makes no device call, so
		/// the device itself gets no close request here.
		/// </summary>
		public override void CAClose()
		{
			_certObject = null;
			_loginState = 0;
		}

		/// <summary>
		/// Returns 0 on exception and 1 when the login fails, when the marker file exists or when a
		/// device status check is nonzero; 5, 4, 3 or 2 depend on the device type code and on
		/// certificate fields, as traced below.
		/// </summary>
		public override int CertInit(int d, string e, string i)
		{
			try
			{
				if (LoginDevice(0))
				{
					// When the file at the startup path plus key 125604 exists, no certificate is
					// read and the result is 1; GetUserPin tests the same file before it reads a
					// saved PIN.
					if (File.Exists(Application.StartupPath + Strings.yLYBDxJR3d(125604)))
					{
						return 1;
					}
					object deviceType = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145318), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
					// Device type codes 29, 10 and 2 return 5 at once, without reading the
					// certificate.
					if (Convert.ToInt32(deviceType) == 29 || Convert.ToInt32(deviceType) == 10 || Convert.ToInt32(deviceType) == 2)
					{
						return 5;
					}
					// Gets the certificate handle with the key-145388 string and 7; GetCertSN,
					// GetCertUnitName, GetCertConext, SignData and GetDeviceSerial fetch it with
					// the same arguments.
					object signCert = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
					{
						Strings.yLYBDxJR3d(145388),
						7
					});
					// Member 145424 is read after a device call as a status value; any nonzero
					// status ends CertInit with 1.
					int errorCode = Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, null));
					if (errorCode != 0)
					{
						return 1;
					}
					object authorityKeyId = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
					{
						signCert,
						2,
						Strings.yLYBDxJR3d(145482),
						0
					});
					errorCode = Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, null));
					if (errorCode != 0)
					{
						return 1;
					}
					object authorityKeyIdBase64 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145504), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
					{
						authorityKeyId
					});
					ShowLog(authorityKeyIdBase64.ToString());
					errorCode = Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, null));
					if (errorCode != 0)
					{
						return 1;
					}
					// For either of the two accepted values, two more extension lookups run, each
					// followed by its own status read. The three tests below cover every pair of
					// statuses, so this branch always returns.
					if (authorityKeyIdBase64.ToString().Equals(Strings.yLYBDxJR3d(145542)) || authorityKeyIdBase64.ToString().Equals(Strings.yLYBDxJR3d(145602)))
					{
						_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
						{
							signCert,
							2,
							Strings.yLYBDxJR3d(145670),
							0
						});
						int ouError = Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, null));
						_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
						{
							signCert,
							2,
							Strings.yLYBDxJR3d(145700),
							0
						});
						int ouPersonError = Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, null));
						// Example: ouError 0 with ouPersonError 5 gives 2; both 0 gives 3; ouError
						// nonzero gives 4 whatever the second status is.
						if (ouError != 0)
						{
							return 4;
						}
						if (ouError == 0 && ouPersonError != 0)
						{
							return 2;
						}
						if (ouError == 0 && ouPersonError == 0)
						{
							return 3;
						}
					}
					// For this third value the certificate info is split on commas. Example:
					// "a,b,c,X,d,e" has 6 parts, so part 3 ("X") is compared with the key-145848
					// string, giving 4 on a match and 3 otherwise; 5 parts or fewer give 2.
					if (authorityKeyIdBase64.ToString().Equals(Strings.yLYBDxJR3d(145730)))
					{
						string certInfo = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145798), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
						{
							signCert,
							7
						}).ToString();
						string[] certInfoParts = certInfo.Split(',');
						if (certInfoParts.Length <= 5)
						{
							return 2;
						}
						if (certInfoParts[3] == Strings.yLYBDxJR3d(145848))
						{
							return 4;
						}
						return 3;
					}
				}
				// Reached when login fails, or when the authority value matches none of the three
				// compared strings.
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(145878) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(145292) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Returns true when the device is logged in. The argument d is ignored. Apart from the
		/// short check, it runs an open sequence in a fixed order: a reset call, a type query, a
		/// call with that type, an open call and a status read. The login call comes only after all
		/// of these succeed.
		/// </summary>
		public bool LoginDevice(int d)
		{
			// Short path, taken only when the shared flag is 1 and the check member called with 2
			// returns 0; otherwise the full open and login sequence runs.
			if (_loginState == 1)
			{
				object loginCheck = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145908), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					2
				});
				if (Convert.ToInt32(loginCheck) == 0)
				{
					return true;
				}
			}
			// The key-145936 call runs first so that the type query and open start from the same
			// point each time; it runs again on every failure path below.
			_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145936), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
			object deviceType = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145318), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
			// A negative type code means no usable device; the method logs a message and stops
			// before any open call.
			if (Convert.ToInt32(deviceType) < 0)
			{
				ShowLog(Strings.yLYBDxJR3d(145966));
				return false;
			}
			_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145988), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
			{
				deviceType
			});
			_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146028), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
			// A nonzero status after the open call is treated as a failed open; the key-145936
			// call runs again before returning false.
			if (Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0])) != 0)
			{
				_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145936), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
				return false;
			}
			// GetUserPin may read a PIN saved in the registry or show a dialog, so LoginDevice can
			// block on user input here.
			if (_userPin == "")
			{
				_userPin = GetUserPin();
			}
			object loginResult = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146062), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
			{
				2,
				_userPin
			});
			// Login counts as successful only when the result's text equals the key-4504 string.
			if (loginResult.ToString() == Strings.yLYBDxJR3d(4504))
			{
				return true;
			}
			// On a rejected PIN the device gets the key-145936 call and the cache is cleared, so
			// the next login asks GetUserPin again instead of reusing the bad PIN.
			_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145936), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
			_userPin = "";
			ShowLog(Strings.yLYBDxJR3d(146086));
			return false;
		}

		/// <summary>
		/// Reads field 3 of the certificate info; any failure, including a null _certObject, is
		/// logged and gives "".
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				object signCert = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(145388),
					7
				});
				object certSN = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145798), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					signCert,
					3
				});
				return certSN.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146100) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Reads the extension named by key 146124 with mode 1. When the uppercase text contains
		/// the key-44170 string, the third '@'-separated part is kept: "a@b@c@d" becomes "c". Text
		/// with fewer than three parts throws, and the catch returns "".
		/// </summary>
		public override string GetCertUnitName()
		{
			try
			{
				object signCert = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(145388),
					7
				});
				object unitNameInfo = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
				{
					signCert,
					1,
					Strings.yLYBDxJR3d(146124),
					0
				});
				string unitName = unitNameInfo.ToString();
				if (unitName.ToUpper().Contains(Strings.yLYBDxJR3d(44170)))
				{
					unitName = unitName.Split('@')[2];
				}
				return unitName;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146144) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Reads field 6 of the certificate that GetCertEncrypt also returns (key-146176 string,
		/// 8), then reformats 9 characters of it.
		/// </summary>
		public override string GetCertValidDate()
		{
			try
			{
				object encCert = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(146176),
					8
				});
				object certInfo = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145798), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					encCert,
					6
				});
				// Characters 14 to 22 are taken and split as 5, 2 and 2: "abcdefghi" becomes
				// "abcde-fg-hi". Text shorter than 23 characters throws, and the catch returns "".
				string endTime = certInfo.ToString().Substring(14, 9);
				return endTime.Substring(0, 5) + '-' + endTime.Substring(5, 2) + '-' + endTime.Substring(7, 2);
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146212) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns the same fixed string whatever d holds, and makes no device call.
		/// </summary>
		public override string GetCertDN(string d)
		{
			return Strings.yLYBDxJR3d(146242);
		}

		/// <summary>
		/// Returns the certificate handle's text; CreateLastTBFile parses it as a certificate later
		/// on.
		/// </summary>
		public override string GetCertConext()
		{
			try
			{
				object signCert = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(145388),
					7
				});
				return signCert.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146510) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Converts d with member 145504, then signs it with member 146546, the signing certificate
		/// and mode 4; the argument e is not used.
		/// </summary>
		public override string SignData(string d, short e)
		{
			try
			{
				object signCert = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(145388),
					7
				});
				object dataBase64 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145504), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					d
				});
				object signedData = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146546), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
				{
					Strings.yLYBDxJR3d(145388),
					4,
					signCert,
					dataBase64
				});
				return signedData.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146578) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Only d, e and i are used. Member 146606 is called with (e, i), member 146642 extracts
		/// the content from that result, and an ordinal comparison with d picks the key-4400 string
		/// on equality or the key-4504 string otherwise; "" means an exception.
		/// </summary>
		public override string DataVerify(string d, string e, string i, short o, string p, short t, short u)
		{
			try
			{
				object signedContent = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146606), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					e,
					i
				});
				string originalData = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146642), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					signedContent
				}).ToString();
				if (originalData.Equals(d))
				{
					return Strings.yLYBDxJR3d(4400);
				}
				return Strings.yLYBDxJR3d(4504);
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146680) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns the certificate fetched with (key-146176 string, 8), the same one that
		/// GetCertValidDate and the device branch of GetEncryptSK use.
		/// </summary>
		public override string GetCertEncrypt()
		{
			try
			{
				object encCert = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(146176),
					8
				});
				return encCert.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146708) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Envelopes d with member 146770 and mode 101. The recipient certificate comes from the
		/// file at path e when one exists, and from the device otherwise; File.Exists gives false
		/// for a null, empty or invalid path, so such values take the device branch.
		/// </summary>
		public override string GetEncryptSK(string d, string e)
		{
			try
			{
				if (File.Exists(e))
				{
					ShowLog(Strings.yLYBDxJR3d(146740));
					// Four fixed strings are removed from the file text before it is passed on as
					// the recipient certificate.
					string certText = File.ReadAllText(e).Replace(Strings.yLYBDxJR3d(752), "").Replace(Strings.yLYBDxJR3d(810), "");
					certText = certText.Replace(Strings.yLYBDxJR3d(864), "");
					certText = certText.Replace(Strings.yLYBDxJR3d(870), "");
					object fileDataBase64 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145504), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
					{
						d
					});
					object fileEnvelope = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146770), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[3]
					{
						certText,
						101,
						fileDataBase64
					});
					return fileEnvelope.ToString();
				}
				// Device branch, used whenever e does not name an existing file.
				ShowLog(Strings.yLYBDxJR3d(146818));
				object encCert = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(146176),
					8
				});
				object dataBase64 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145504), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					d
				});
				object envelope = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146770), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[3]
				{
					encCert,
					101,
					dataBase64
				});
				return envelope.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146848) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Opens an envelope made by GetEncryptSK with member 146876, the key-146176 string and
		/// mode 5; CreateLastTBFile compares this output with the original key to check a round
		/// trip.
		/// </summary>
		public override string GetDecryptSK(string d)
		{
			try
			{
				object decryptedKey = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146876), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[3]
				{
					Strings.yLYBDxJR3d(146176),
					5,
					d
				});
				return decryptedKey.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146924) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Builds client script text line by line from fixed strings; only the second line has
		/// variable content.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string pwdUrl = "";
			// pwdUrl is built only inside a web request. It puts the current millisecond (0 to
			// 999) between two fixed strings, so calls in different milliseconds produce different
			// URLs. Outside a request it stays "", and the second line holds only its fixed parts.
			if (HttpContext.Current != null)
			{
				pwdUrl = HttpContext.Current.Request.ApplicationPath + Strings.yLYBDxJR3d(13190) + DateTime.Now.Millisecond + Strings.yLYBDxJR3d(13230);
			}
			script.AppendLine(Strings.yLYBDxJR3d(146952));
			script.AppendLine(Strings.yLYBDxJR3d(147198) + pwdUrl + Strings.yLYBDxJR3d(148022));
			script.AppendLine(Strings.yLYBDxJR3d(148538));
			script.AppendLine(Strings.yLYBDxJR3d(149802));
			script.AppendLine(Strings.yLYBDxJR3d(150322));
			script.AppendLine(Strings.yLYBDxJR3d(150956));
			script.AppendLine(Strings.yLYBDxJR3d(151390));
			script.AppendLine(Strings.yLYBDxJR3d(151824));
			script.AppendLine(Strings.yLYBDxJR3d(152140));
			script.AppendLine(Strings.yLYBDxJR3d(152668));
			script.AppendLine(Strings.yLYBDxJR3d(152968));
			script.AppendLine(Strings.yLYBDxJR3d(153718));
			script.AppendLine(Strings.yLYBDxJR3d(153952));
			script.AppendLine(Strings.yLYBDxJR3d(154640));
			script.AppendLine(Strings.yLYBDxJR3d(155112));
			script.AppendLine(Strings.yLYBDxJR3d(155602));
			script.AppendLine(Strings.yLYBDxJR3d(156238));
			script.AppendLine(Strings.yLYBDxJR3d(156624));
			script.AppendLine(Strings.yLYBDxJR3d(156936));
			return script;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder script = new StringBuilder();
			script.AppendLine(Strings.yLYBDxJR3d(157408));
			return script;
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			return Strings.yLYBDxJR3d(24144);
		}

		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		/// <summary>
		/// Caches d as the PIN, then tries to log in: 1 for success, 0 for a rejected login, 2 when
		/// the login throws. Creating the COM instance happens outside the try, so a failure there
		/// reaches the caller.
		/// </summary>
		public override int CheckUserPin(string d)
		{
			_userPin = d;
			if (_certObject == null)
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(Strings.yLYBDxJR3d(145186)));
				_certObject = Activator.CreateInstance(typeFromCLSID);
			}
			try
			{
				if (LoginDevice(0))
				{
					return 1;
				}
				return 0;
			}
			catch (Exception)
			{
				return 2;
			}
		}

		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// Creates the COM instance if needed and opens the device without logging in. It returns
		/// "" when the open fails or throws, and the GetDeviceSerial value otherwise.
		/// </summary>
		public override string GetDeviceNum()
		{
			try
			{
				if (_certObject == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(Strings.yLYBDxJR3d(145186)));
					_certObject = Activator.CreateInstance(typeFromCLSID);
				}
				if (!OpenDeviceIfNeeded())
				{
					return "";
				}
				return GetDeviceSerial();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(157620) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Runs the same open sequence as LoginDevice, minus the PIN login, and only when the check
		/// member called with 2 returns nonzero; a zero check is taken as the device already being
		/// open.
		/// </summary>
		public bool OpenDeviceIfNeeded()
		{
			object loginCheck = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145908), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
			{
				2
			});
			if (Convert.ToInt32(loginCheck) != 0)
			{
				_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145936), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
				object deviceType = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145318), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
				if (Convert.ToInt32(deviceType) < 0)
				{
					ShowLog(Strings.yLYBDxJR3d(145966));
					return false;
				}
				_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145988), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					deviceType
				});
				_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146028), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
				if (Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0])) != 0)
				{
					_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145936), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Opens subkey e of d with write access. A missing subkey returns "" directly; a missing
		/// value makes GetValue return null, and the exception from ToString is caught, so that
		/// also gives "".
		/// </summary>
		public static string ReadRegistryValue(RegistryKey d, string e, string i)
		{
			string empty = string.Empty;
			RegistryKey registryKey = d.OpenSubKey(e, writable: true);
			if (registryKey != null)
			{
				try
				{
					empty = registryKey.GetValue(i).ToString();
				}
				catch (Exception)
				{
				}
			}
			return empty;
		}

		/// <summary>
		/// Returns the cached PIN when one is set. Otherwise it tries the registry, but only when
		/// the marker file exists, and then a modal password dialog; any exception gives "".
		/// </summary>
		public string GetUserPin()
		{
			try
			{
				if (_userPin == "")
				{
					// GetDeviceNum can rerun the device open sequence, and this can happen in the
					// middle of LoginDevice.
					string deviceNum = GetDeviceNum();
					if (deviceNum == null)
					{
						return "";
					}
					string savedPin = "";
					if (File.Exists(Application.StartupPath + Strings.yLYBDxJR3d(125604)))
					{
						savedPin = ReadSavedPin(deviceNum);
						_userPin = savedPin;
					}
					// Reached when the marker file is absent or the registry gives no PIN;
					// whatever the dialog holds on close becomes the cached PIN, even if it is
					// empty.
					if (string.IsNullOrEmpty(_userPin))
					{
						NorvoBex.frmPassWord pinDialog = new NorvoBex.frmPassWord();
						pinDialog.ShowDialog();
						_userPin = pinDialog.passText;
					}
				}
				return _userPin;
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// Reads the value named by device number d and decrypts it with 3DES, using d cut or
		/// padded to 8 characters as the key: "12345" gives "12345000", and "ABCDEFGHIJ" gives
		/// "ABCDEFGH". A missing value or any exception gives "".
		/// </summary>
		public static string ReadSavedPin(string d)
		{
			try
			{
				string encryptedPin = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, PinRegistryPath, d);
				if (encryptedPin != "")
				{
					return ComFunction.Decrypt3DES(encryptedPin, d.PadRight(8, '0').Substring(0, 8));
				}
				return "";
			}
			catch (Exception)
			{
				return "";
			}
		}

		/// <summary>
		/// Dictionary.Add throws ArgumentException if two of the key lookups return the same text.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add(Strings.yLYBDxJR3d(24150), Strings.yLYBDxJR3d(24162));
			signInfo.Add(Strings.yLYBDxJR3d(24174), Strings.yLYBDxJR3d(157650));
			signInfo.Add(Strings.yLYBDxJR3d(26166), Strings.yLYBDxJR3d(160782));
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
		/// Writes the output file with plain Base64 content: the same node order as
		/// CreateLastTBFile, but with an empty key node, no hash nodes for the signature or key,
		/// and no check after writing. It returns the key-4400 string on success and the key-4504
		/// string otherwise.
		/// </summary>
		public override string CreateLastTBFileNoEnCryt(string oldFilePathName, string destFilePath, string certBase64string, short IsAddOriginHashValue, string identifyNumber, string linkman
			, string linkmanMobile, string projName, string unitAccountType, string identifyMode, string isEncryptContent)
		{
			try
			{
				string result = string.Format(Strings.yLYBDxJR3d(2166));
				ShowLog(result);
				string tempFilePath = destFilePath + Strings.yLYBDxJR3d(2276);
				// FileMode.Create truncates an existing file. The temp copy receives the same
				// Base64 bytes so that they can be hashed after the loop.
				FileStream stream = File.Open(destFilePath, FileMode.Create, FileAccess.Write);
				FileStream tempFile = File.Open(tempFilePath, FileMode.Create, FileAccess.Write);
				ShowLog(Strings.yLYBDxJR3d(2288));
				WriteFileStr(stream, Strings.yLYBDxJR3d(2304));
				WriteFileStr(stream, Strings.yLYBDxJR3d(2388));
				WriteXMLNode(stream, Strings.yLYBDxJR3d(2520), identifyNumber);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(2550), linkman);
				ShowLog(Strings.yLYBDxJR3d(164954));
				// An empty serial stops the method before any content is written; both streams are
				// closed first.
				result = GetDeviceSerial();
				if (result == "")
				{
					ShowLog(Strings.yLYBDxJR3d(6364));
					stream.Close();
					tempFile.Close();
					return Strings.yLYBDxJR3d(4504);
				}
				WriteXMLNode(stream, Strings.yLYBDxJR3d(164976), result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(2610), GetCertSN());
				result = string.Format(Strings.yLYBDxJR3d(2642));
				ShowLog(result);
				WriteFileStr(stream, Strings.yLYBDxJR3d(2696));
				int bufferSize = 777;
				byte[] readBuffer = new byte[bufferSize];
				byte[] base64Buffer = new byte[1200];
				int readLength = 0;
				int totalRead = 0;
				long length = new FileInfo(oldFilePathName).Length;
				FileStream origFile = File.Open(oldFilePathName, FileMode.Open, FileAccess.Read, FileShare.Read);
				// Reads up to 768 bytes at a time and writes each chunk's encoded bytes to both
				// streams. The loop ends on a zero read or once totalRead reaches the length
				// measured beforehand; an empty source writes nothing between the markers.
				do
				{
					readLength = origFile.Read(readBuffer, 0, 768);
					if (readLength == 0)
					{
						break;
					}
					totalRead += readLength;
					readLength = ComFunction.Base64Enc(readBuffer, base64Buffer, readLength);
					stream.Write(base64Buffer, 0, readLength);
					tempFile.Write(base64Buffer, 0, readLength);
				}
				while (totalRead < length);
				origFile.Close();
				tempFile.Close();
				WriteFileStr(stream, Strings.yLYBDxJR3d(2854));
				result = string.Format(Strings.yLYBDxJR3d(2934));
				ShowLog(result);
				// The signature over the source file is written here and also feeds checkSource
				// below.
				string fileSignature = SignFile(oldFilePathName, IsAddOriginHashValue);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3072), fileSignature);
				string certContent = ComFunction.GetCertContent(certBase64string);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3166), certContent);
				string certEncrypt = GetCertEncrypt();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3208), certEncrypt);
				string certConext = GetCertConext();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3250), certConext);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3278), "");
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3356), linkmanMobile);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3380), projName);
				string certUnitName = GetCertUnitName();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3408), certUnitName);
				string timeStamp = DateTime.Now.ToString(Strings.yLYBDxJR3d(3428));
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3470), timeStamp);
				result = GetCurrentMachineKey();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3494), result);
				// Each hash node hashes the timestamp joined to the value or values written just
				// before it; here it is the machine key, then unitAccountType, then identifyMode
				// with isEncryptContent.
				result = timeStamp + result;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3518), result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3550), unitAccountType);
				result = timeStamp + unitAccountType;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3568), result);
				// The SHA1 of the Base64 copy is taken before the temp file is deleted, so the
				// deletion must stay after this call.
				string tempFileHash = ComFunction.HashFile(tempFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(tempFilePath);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3672), tempFileHash);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3686), Strings.yLYBDxJR3d(3706));
				// Joins the content hash, signature, mobile, project name and unit name with the
				// key-3714 separator, adds the key-3720 suffix, and encrypts the result with
				// EncryptStr under the key-3754 string.
				string checkSource = tempFileHash + Strings.yLYBDxJR3d(3714) + fileSignature + Strings.yLYBDxJR3d(3714) + linkmanMobile + Strings.yLYBDxJR3d(3714) + projName + Strings.yLYBDxJR3d(3714) + certUnitName + Strings.yLYBDxJR3d(3720);
				string checkCode = EncryptStr(Strings.yLYBDxJR3d(3754), checkSource);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3786), checkCode);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3804), identifyMode);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3824), isEncryptContent);
				result = timeStamp + identifyMode + isEncryptContent;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3850), result);
				WriteFileStr(stream, Strings.yLYBDxJR3d(3884));
				stream.Flush();
				stream.Close();
				ShowLog(Strings.yLYBDxJR3d(5344));
				return Strings.yLYBDxJR3d(4400);
			}
			catch (Exception ex)
			{
				ShowLog(Strings.yLYBDxJR3d(4448) + ex.StackTrace + ex.ToString());
			}
			return Strings.yLYBDxJR3d(4504);
		}

		/// <summary>
		/// Builds the output file with 3DES-encrypted content. It then checks the result against a
		/// stored encryption certificate and matching certificate subjects, and finally decrypts
		/// the file and verifies it. Every early exit returns the key-4504 string; only a verified
		/// result returns the key-4400 string.
		/// </summary>
		[Obsolete("代码清洗")]
		public override string CreateLastTBFile(string oldFilePathName, string destFilePath, string certBase64string, int encryptMode, short IsAddOriginHashValue, string identifyNumber, string linkman, string linkmanMobile, string projName, string unitAccountType, string isEncryptContent
			, string identifyMode)
		{
			try
			{
				ShowLog(Strings.yLYBDxJR3d(512));
				ShowLog(Strings.yLYBDxJR3d(592));
				// Both paths must be non-empty, and IsAddOriginHashValue must be 0 or 1, before
				// any key or file work begins.
				if (string.IsNullOrEmpty(oldFilePathName) || string.IsNullOrEmpty(destFilePath))
				{
					return Strings.yLYBDxJR3d(4504);
				}
				ShowLog(Strings.yLYBDxJR3d(650));
				if (IsAddOriginHashValue < 0 || IsAddOriginHashValue > 1)
				{
					return Strings.yLYBDxJR3d(4504);
				}
				ShowLog(Strings.yLYBDxJR3d(892));
				// The session key joins four new GUID strings with the key-122 text removed from
				// each; it feeds the envelope and, byte by byte, the 3DES key derivation.
				Guid guid = Guid.NewGuid();
				string guidPart1 = guid.ToString().Replace(Strings.yLYBDxJR3d(122), "");
				guid = Guid.NewGuid();
				string guidPart2 = guid.ToString().Replace(Strings.yLYBDxJR3d(122), "");
				guid = Guid.NewGuid();
				string guidPart3 = guid.ToString().Replace(Strings.yLYBDxJR3d(122), "");
				guid = Guid.NewGuid();
				string sessionKey = guidPart1 + guidPart2 + guidPart3 + guid.ToString().Replace(Strings.yLYBDxJR3d(122), "");
				ShowLog(Strings.yLYBDxJR3d(990));
				string encryptedKey = "";
				// Mode -1 envelopes the key with GetEncryptSK, passing certBase64string as its
				// path argument, so the device certificate is used unless a file exists at that
				// path. Mode 0 hands off to the unencrypted writer. Modes 1 and 2 check a round
				// trip. Any other value leaves encryptedKey empty, which fails at the empty check
				// below.
				short mode = (short)encryptMode;
				if (mode == -1)
				{
					ShowLog(Strings.yLYBDxJR3d(1586));
					encryptedKey = GetEncryptSK(sessionKey, certBase64string);
				}
				else
				{
					if (mode == 0)
					{
						return CreateLastTBFileNoEnCryt(oldFilePathName, destFilePath, certBase64string, IsAddOriginHashValue, identifyNumber, linkman, linkmanMobile, projName, unitAccountType, identifyMode
						, isEncryptContent);
					}
					// Mode 1 envelopes with the device certificate and fails unless decrypting the
					// envelope gives back the session key.
					if (mode == 1)
					{
						ShowLog(Strings.yLYBDxJR3d(4722));
						encryptedKey = GetEncryptSK(sessionKey, "");
						ShowLog(Strings.yLYBDxJR3d(1758));
						string decryptSK = GetDecryptSK(encryptedKey);
						if (!(decryptSK == sessionKey))
						{
							ShowLog(Strings.yLYBDxJR3d(1800));
							return Strings.yLYBDxJR3d(4504);
						}
					}
					else if (mode == 2)
					{
						// Mode 2 nests two envelopes: the inner one from GetEncryptSK with
						// certBase64string as its path, the outer one with the device certificate
						// (a null path never exists). Decrypting the outer envelope must give back
						// the inner one exactly.
						ShowLog(Strings.yLYBDxJR3d(1862));
						string innerEnvelope = encryptedKey = GetEncryptSK(sessionKey, certBase64string);
						encryptedKey = GetEncryptSK(encryptedKey, null);
						string decryptSK2 = GetDecryptSK(encryptedKey);
						if (decryptSK2 != innerEnvelope)
						{
							ShowLog(Strings.yLYBDxJR3d(1800));
							return Strings.yLYBDxJR3d(4504);
						}
					}
				}
				if (string.IsNullOrEmpty(encryptedKey))
				{
					ShowLog(Strings.yLYBDxJR3d(7506));
					return Strings.yLYBDxJR3d(4504);
				}
				string result = string.Format(Strings.yLYBDxJR3d(2166));
				ShowLog(result);
				result = string.Format(Strings.yLYBDxJR3d(2166));
				ShowLog(result);
				// An existing output file is deleted first; if deletion throws, the method fails
				// before opening any stream.
				if (File.Exists(destFilePath))
				{
					ShowLog(Strings.yLYBDxJR3d(2194));
					try
					{
						File.Delete(destFilePath);
					}
					catch (Exception ex)
					{
						ShowLog(Strings.yLYBDxJR3d(2220));
						ShowLog(Strings.yLYBDxJR3d(2232) + ex.Message);
						return Strings.yLYBDxJR3d(4504);
					}
				}
				string tempFilePath = destFilePath + Strings.yLYBDxJR3d(2276);
				FileStream stream = File.Open(destFilePath, FileMode.Create, FileAccess.Write);
				FileStream tempFile = File.Open(tempFilePath, FileMode.Create, FileAccess.Write);
				ShowLog(Strings.yLYBDxJR3d(2288));
				WriteFileStr(stream, Strings.yLYBDxJR3d(2304));
				WriteFileStr(stream, Strings.yLYBDxJR3d(2388));
				WriteXMLNode(stream, Strings.yLYBDxJR3d(2520), identifyNumber);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(2550), linkman);
				ShowLog(Strings.yLYBDxJR3d(164954));
				result = GetDeviceSerial();
				if (result == "")
				{
					ShowLog(Strings.yLYBDxJR3d(6364));
					stream.Close();
					tempFile.Close();
					return Strings.yLYBDxJR3d(4504);
				}
				WriteXMLNode(stream, Strings.yLYBDxJR3d(164976), result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(2610), GetCertSN());
				result = string.Format(Strings.yLYBDxJR3d(2642));
				ShowLog(result);
				WriteFileStr(stream, Strings.yLYBDxJR3d(2696));
				IntPtr cryptProvider = IntPtr.Zero;
				ShowLog(Strings.yLYBDxJR3d(2726));
				// The && chain stops at the first call that succeeds: it tries the RSA SChannel
				// provider with no flags, then with CRYPT_NEWKEYSET, CRYPT_MACHINE_KEYSET and
				// CRYPT_VERIFYCONTEXT, and falls back to the DH SChannel provider only after all
				// four fail.
				if (!CryptAcquireContext(ref cryptProvider, null, null, PROV_RSA_SCHANNEL, 0u) && !CryptAcquireContext(ref cryptProvider, null, null, PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET) && !CryptAcquireContext(ref cryptProvider, null, null, PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET) && !CryptAcquireContext(ref cryptProvider, null, null, PROV_RSA_SCHANNEL, CRYPT_VERIFYCONTEXT))
				{
					CryptAcquireContext(ref cryptProvider, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT);
				}
				ShowLog(Strings.yLYBDxJR3d(2750));
				IntPtr sha1Hash = IntPtr.Zero;
				IntPtr desKey = IntPtr.Zero;
				CryptCreateHash(cryptProvider, CALG_SHA1, 0u, 0u, ref sha1Hash);
				// The whole 128-byte buffer is hashed, so any bytes past the key's length stay
				// zero and still count in the hash. Each char keeps only its low 8 bits, and a key
				// longer than 128 chars throws into the outer catch.
				byte[] keyBytes = new byte[128];
				for (int i = 0; i < sessionKey.Length; i++)
				{
					keyBytes[i] = (byte)sessionKey[i];
				}
				CryptHashData(sha1Hash, keyBytes, (uint)keyBytes.Length, 0u);
				// CryptDeriveKey turns the SHA1 hash of the key bytes into a 3DES key; the hash
				// object is no longer needed after this call.
				CryptDeriveKey(cryptProvider, CALG_3DES, sha1Hash, 0u, ref desKey);
				CryptDestroyHash(sha1Hash);
				// A zero key handle means derivation failed; AbandonTBFile receives the provider,
				// both streams and both paths, together with the failure string.
				if (desKey == IntPtr.Zero)
				{
					return AbandonTBFile(cryptProvider, stream, tempFile, tempFilePath, destFilePath, Strings.yLYBDxJR3d(4504));
				}
				// Reads stay at 768 bytes, a multiple of the 8-byte 3DES block, so chunks before
				// the last need no padding. The last chunk is padded up to the next block: 100
				// bytes become 104, and a full 768 becomes 776, which still fits the 777-byte
				// buffer passed as capacity.
				int bufferSize = 777;
				byte[] readBuffer = new byte[bufferSize];
				byte[] base64Buffer = new byte[1200];
				int readLength = 0;
				int totalRead = 0;
				long length = new FileInfo(oldFilePathName).Length;
				FileStream origFile = File.Open(oldFilePathName, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					readLength = origFile.Read(readBuffer, 0, 768);
					if (readLength == 0)
					{
						break;
					}
					totalRead += readLength;
					// final is true only for the chunk that brings totalRead to the measured
					// length, so CryptEncrypt adds padding exactly once, at the end.
					if (totalRead < length)
					{
						CryptEncrypt(desKey, IntPtr.Zero, false, 0, readBuffer, ref readLength, bufferSize);
					}
					else
					{
						CryptEncrypt(desKey, IntPtr.Zero, true, 0, readBuffer, ref readLength, bufferSize);
					}
					readLength = ComFunction.Base64Enc(readBuffer, base64Buffer, readLength);
					stream.Write(base64Buffer, 0, readLength);
					tempFile.Write(base64Buffer, 0, readLength);
				}
				while (totalRead < length);
				origFile.Close();
				tempFile.Close();
				// The key and provider handles are released once encryption ends. The early exit
				// for a missing serial above returns before these handles are created.
				if (desKey != IntPtr.Zero)
				{
					CryptDestroyKey(desKey);
				}
				if (cryptProvider != IntPtr.Zero)
				{
					CryptReleaseContext(cryptProvider, 0u);
				}
				WriteFileStr(stream, Strings.yLYBDxJR3d(2854));
				result = string.Format(Strings.yLYBDxJR3d(2934));
				ShowLog(result);
				string certHash = SignFile(oldFilePathName, IsAddOriginHashValue);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3072), certHash);
				// Unlike the unencrypted writer, hashes of the signature and of the enveloped key
				// are stored next to them.
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3114), ComFunction.HashString(certHash));
				string certContent = ComFunction.GetCertContent(certBase64string);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3166), certContent);
				string certEncrypt = GetCertEncrypt();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3208), certEncrypt);
				string certConext = GetCertConext();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3250), certConext);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3278), encryptedKey);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3312), ComFunction.HashString(encryptedKey));
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3356), linkmanMobile);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3380), projName);
				string certUnitName = GetCertUnitName();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3408), certUnitName);
				string timeStamp = DateTime.Now.ToString(Strings.yLYBDxJR3d(3428));
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3470), timeStamp);
				result = GetCurrentMachineKey();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3494), result);
				result = timeStamp + result;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3518), result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3550), unitAccountType);
				result = timeStamp + unitAccountType;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3568), result);
				string tempFileHash = ComFunction.HashFile(tempFilePath, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(tempFilePath);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3672), tempFileHash);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3686), Strings.yLYBDxJR3d(3706));
				string checkSource = tempFileHash + Strings.yLYBDxJR3d(3714) + certHash + Strings.yLYBDxJR3d(3714) + linkmanMobile + Strings.yLYBDxJR3d(3714) + projName + Strings.yLYBDxJR3d(3714) + certUnitName + Strings.yLYBDxJR3d(3720);
				string checkCode = EncryptStr(Strings.yLYBDxJR3d(3754), checkSource);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3786), checkCode);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3804), identifyMode);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3824), isEncryptContent);
				result = timeStamp + identifyMode + isEncryptContent;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3850), result);
				WriteFileStr(stream, Strings.yLYBDxJR3d(3884));
				stream.Flush();
				stream.Close();
				ShowLog(Strings.yLYBDxJR3d(3906));
				result = string.Format(Strings.yLYBDxJR3d(3986));
				ShowLog(result);
				// When a file at the startup path plus key 1038 exists, its whole text must equal
				// the encryption certificate just written; a missing file only logs a message and
				// continues.
				try
				{
					string path = Application.StartupPath + Strings.yLYBDxJR3d(1038);
					ShowLog(Strings.yLYBDxJR3d(4016) + path);
					if (File.Exists(path))
					{
						ShowLog(Strings.yLYBDxJR3d(4030));
						string savedCertEncrypt = File.ReadAllText(path);
						if (certEncrypt != savedCertEncrypt)
						{
							ShowLog(Strings.yLYBDxJR3d(4056));
							return Strings.yLYBDxJR3d(4504);
						}
					}
					else
					{
						ShowLog(Strings.yLYBDxJR3d(4170));
					}
				}
				catch (Exception ex2)
				{
					ShowLog(Strings.yLYBDxJR3d(4198));
					ShowLog(Strings.yLYBDxJR3d(4208) + ex2.Message);
					return Strings.yLYBDxJR3d(4504);
				}
				ShowLog(Strings.yLYBDxJR3d(7710));
				string s = certConext;
				string encodeCert = certEncrypt;
				string subject = "";
				string subject2 = "";
				try
				{
					ShowLog(Strings.yLYBDxJR3d(8012) + s);
					// Both certificate texts are turned into bytes with the system default code
					// page and parsed as certificates; their Subject strings must be equal, and a
					// parse failure counts as a mismatch.
					byte[] rawData = Encoding.Default.GetBytes(s);
					X509Certificate2 x509Certificate = new X509Certificate2(rawData);
					subject = x509Certificate.Subject;
					byte[] rawData2 = Encoding.Default.GetBytes(encodeCert);
					x509Certificate = new X509Certificate2(rawData2);
					subject2 = x509Certificate.Subject;
					if (subject != subject2)
					{
						ShowLog(Strings.yLYBDxJR3d(8052));
						return Strings.yLYBDxJR3d(4504);
					}
				}
				catch (Exception)
				{
					ShowLog(Strings.yLYBDxJR3d(8132));
					return Strings.yLYBDxJR3d(4504);
				}
				ShowLog(Strings.yLYBDxJR3d(4338));
				string decryptedFilePath = destFilePath + Strings.yLYBDxJR3d(4358);
				// Decrypts the new file with the same session key into a side file, then verifies
				// that file against the signing certificate and signature. Only when both succeed
				// is the side file deleted and success returned.
				if (DecryptFile(destFilePath, decryptedFilePath, sessionKey, (string)null))
				{
					ShowLog(Strings.yLYBDxJR3d(4370));
					if (FileVerify(decryptedFilePath, certConext, certHash, IsAddOriginHashValue, null, 0, 1) == Strings.yLYBDxJR3d(4400))
					{
						File.Delete(decryptedFilePath);
						result = string.Format(Strings.yLYBDxJR3d(4418));
						ShowLog(result);
						return Strings.yLYBDxJR3d(4400);
					}
				}
				// Reached when decryption or verification fails: the side file is deleted and the
				// method falls through to the failure return.
				File.Delete(decryptedFilePath);
				ShowLog(Strings.yLYBDxJR3d(2232));
			}
			catch (Exception ex3)
			{
				ShowLog(Strings.yLYBDxJR3d(4448) + ex3.StackTrace + ex3.ToString());
			}
			return Strings.yLYBDxJR3d(4504);
		}

		/// <summary>
		/// Picks the identifier from certificate fields. Device type 2 returns one extension
		/// directly; otherwise the authority value chooses among the two-field join, the trimmed
		/// extension, or the serial number. No match gives "", which CreateLastTBFile treats as a
		/// failure.
		/// </summary>
		public string GetDeviceSerial()
		{
			try
			{
				ShowLog(Strings.yLYBDxJR3d(165004));
				string result = "";
				object signCert = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(145388),
					7
				});
				// The type is queried again here rather than passed in, so it reflects the device
				// as it is at this call.
				if (Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145318), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0])) == 2)
				{
					object serviceId = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
					{
						signCert,
						2,
						Strings.yLYBDxJR3d(165048),
						0
					});
					return serviceId.ToString();
				}
				object authorityKeyId = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
				{
					signCert,
					2,
					Strings.yLYBDxJR3d(145482),
					0
				});
				object authorityKeyIdBase64 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145504), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					authorityKeyId
				});
				// For either of the first two authority values, the result is the key-165078
				// extension text followed directly by the key-165048 extension text, with no
				// separator.
				if (authorityKeyIdBase64.ToString().Equals(Strings.yLYBDxJR3d(145542)) || authorityKeyIdBase64.ToString().Equals(Strings.yLYBDxJR3d(145602)))
				{
					object value = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
					{
						signCert,
						2,
						Strings.yLYBDxJR3d(165078),
						0
					});
					object personValue = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
					{
						signCert,
						2,
						Strings.yLYBDxJR3d(165048),
						0
					});
					result = value.ToString() + personValue.ToString();
				}
				if (authorityKeyIdBase64.ToString().Equals(Strings.yLYBDxJR3d(145730)))
				{
					object certSN = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145798), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
					{
						signCert,
						3
					});
					object extensionValue = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
					{
						signCert,
						2,
						Strings.yLYBDxJR3d(165108),
						0
					});
					// The first two characters of a non-empty extension value are dropped:
					// "XY1234" becomes "1234". A one-character value throws, and the catch returns
					// "". An empty or null value falls back to the certificate serial (field 3).
					if (extensionValue != null && extensionValue.ToString() != "")
					{
						string hexValue = extensionValue.ToString();
						result = hexValue.Substring(2, hexValue.Length - 2);
					}
					else
					{
						result = certSN.ToString();
					}
				}
				return result;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(157620) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}
	}
}
