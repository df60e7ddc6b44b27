/*
 * Drives a COM certificate component, created from a class ID held in the string table, by calling
 * its methods by name through reflection, and so implements the CommonCA contract.
 * LoadCertificates is the central step: it runs a setup call, reads the certificate list, takes
 * the container name from the first entry, caches the signing and encryption certificates in
 * fields and, on request, logs in with a PIN. SignData, GetDecryptSK and CheckUserPin reload
 * through it with login, while the certificate queries read the cached fields, so a load must have
 * succeeded first. The PIN comes from the userPin field, a registry value decrypted with the
 * device number, or a dialog, and it is cleared when login fails.
 */
using CaContracts;
using PinDialogs;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Web;
using System.Windows.Forms;

namespace CertificateBridge45
{
	internal class CertificateDevice : NorvoBex.CommonCA
	{
		/// <summary>
		/// COM instance that every reflective call targets; it is created in CAInit, and also in
		/// CheckUserPin or GetDeviceNum when null, so LoadCertificates throws if none of these has
		/// run.
		/// </summary>
		private object device;

		/// <summary>
		/// Result of the latest status check; any nonzero value is treated as failure.
		/// </summary>
		private object lastResult;

		/// <summary>
		/// First entry of the device's certificate list from the latest load; later entries are
		/// ignored.
		/// </summary>
		private string firstCertEntry;

		/// <summary>
		/// Second part of that entry; it is passed to the certificate, signing, decryption and
		/// login calls.
		/// </summary>
		private string containerName;

		/// <summary>
		/// Signing certificate text cached by LoadCertificates; the serial, issuer, unit name and
		/// DN queries read it, and GetCertConext returns it.
		/// </summary>
		private string signCert;

		/// <summary>
		/// Encryption certificate text cached by LoadCertificates; GetCertValidDate parses it, and
		/// GetEncryptSK uses it when no certificate file is given.
		/// </summary>
		private string encryptCert;

		/// <summary>
		/// Empty means no PIN is known yet; it must never be null, since the checks compare it with
		/// "" and a null would go straight to the login call.
		/// </summary>
		private string userPin;

		/// <summary>
		/// Only the existence of this file matters: it enables the saved-PIN lookup, and the file's
		/// content is never read.
		/// </summary>
		private string pinConfigPath;

		private string[] progIds;

		/// <summary>
		/// Current-user registry subkey whose values hold saved PINs, each named by a device
		/// number.
		/// </summary>
		private static string pinRegistryPath;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 80;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int d)
		{
			try
			{
				// On failure, the catch logs and returns 0; success returns 1 without loading any
				// certificate.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(830790)));
				device = Activator.CreateInstance(typeFromCLSID);
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(830866) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int d, string e, string i)
		{
			try
			{
				// Loads without login; it returns 0 both when a status check fails and when the
				// load throws, for example because CAInit never created the device.
				if (LoadCertificates(false))
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(830894) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Only the COM reference is dropped; the cached certificates and the PIN survive, and
			// later calls that reach the device throw until it is recreated.
			device = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LoadCertificates(bool needLogin)
		{
			// Each device call below is followed by the same status method, and a nonzero result
			// aborts the load, so the fields can be left partly refreshed.
			Type deviceType = device.GetType();
			string methodName = StringTable.StringTable.GetString2(830922);
			object[] args = new object[2]
			{
				11,
				StringTable.StringTable.GetString2(830946)
			};
			lastResult = deviceType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, device, args);
			// A failure of this first setup call returns false without logging, unlike the later
			// checks.
			if (Convert.ToInt16(lastResult) != 0)
			{
				return false;
			}
			Type deviceType2 = device.GetType();
			string methodName2 = StringTable.StringTable.GetString2(79576);
			args = new object[0];
			string certList = deviceType2.InvokeMember(methodName2, BindingFlags.InvokeMethod, null, device, args).ToString();
			Type deviceType3 = device.GetType();
			string methodName3 = StringTable.StringTable.GetString2(830966);
			args = new object[0];
			lastResult = deviceType3.InvokeMember(methodName3, BindingFlags.InvokeMethod, null, device, args);
			if (Convert.ToInt16(lastResult) != 0)
			{
				ShowLog(StringTable.StringTable.GetString2(831002) + lastResult);
				return false;
			}
			// An empty list logs and fails; a list made only of separators yields no entries, so
			// the [0] index below throws to the caller's catch.
			if (certList == "")
			{
				ShowLog(StringTable.StringTable.GetString2(831050));
				return false;
			}
			string[] certEntries = certList.Split(new string[1]
			{
				StringTable.StringTable.GetString2(450380)
			}, StringSplitOptions.RemoveEmptyEntries);
			firstCertEntry = certEntries[0];
			string[] entryParts = firstCertEntry.Split(new string[1]
			{
				StringTable.StringTable.GetString2(450390)
			}, StringSplitOptions.RemoveEmptyEntries);
			// An entry needs at least two parts; for parts X, Y, Z the container is Y.
			containerName = entryParts[1];
			Type deviceType4 = device.GetType();
			string methodName4 = StringTable.StringTable.GetString2(79212);
			args = new object[1]
			{
				containerName
			};
			signCert = deviceType4.InvokeMember(methodName4, BindingFlags.InvokeMethod, null, device, args).ToString();
			Type deviceType5 = device.GetType();
			string methodName5 = StringTable.StringTable.GetString2(830966);
			args = new object[0];
			lastResult = deviceType5.InvokeMember(methodName5, BindingFlags.InvokeMethod, null, device, args);
			if (Convert.ToInt16(lastResult) != 0)
			{
				ShowLog(StringTable.StringTable.GetString2(831152) + lastResult);
				return false;
			}
			Type deviceType6 = device.GetType();
			string methodName6 = StringTable.StringTable.GetString2(79156);
			args = new object[1]
			{
				containerName
			};
			encryptCert = deviceType6.InvokeMember(methodName6, BindingFlags.InvokeMethod, null, device, args).ToString();
			Type deviceType7 = device.GetType();
			string methodName7 = StringTable.StringTable.GetString2(830966);
			args = new object[0];
			lastResult = deviceType7.InvokeMember(methodName7, BindingFlags.InvokeMethod, null, device, args);
			if (Convert.ToInt16(lastResult) != 0)
			{
				ShowLog(StringTable.StringTable.GetString2(831216) + lastResult);
				return false;
			}
			// The certificate fields are refreshed whether or not login is requested.
			if (needLogin)
			{
				if (userPin == "")
				{
					// GetUserPin fills userPin from the registry or the dialog; its path through
					// GetDeviceNum loads with needLogin false, which keeps this branch from
					// re-entering.
					GetUserPin();
				}
				// A PIN that is still empty, or equals the table value treated as no PIN, fails
				// before any device call.
				if (userPin == "" || userPin == StringTable.StringTable.GetString2(831296))
				{
					return false;
				}
				// The login call's own return is ignored; its outcome is read from the status call
				// that follows.
				device.GetType().InvokeMember(StringTable.StringTable.GetString2(79692), BindingFlags.InvokeMethod, null, device, new object[2]
				{
					entryParts[1],
					userPin
				});
				Type deviceType8 = device.GetType();
				string methodName8 = StringTable.StringTable.GetString2(830966);
				args = new object[0];
				lastResult = deviceType8.InvokeMember(methodName8, BindingFlags.InvokeMethod, null, device, args);
				if (Convert.ToInt32(lastResult) != 0)
				{
					// Clearing the PIN makes the next login look it up again, so a rejected PIN is
					// not reused.
					userPin = "";
					Type deviceType9 = device.GetType();
					string methodName9 = StringTable.StringTable.GetString2(831318);
					object[] containerArgs = new object[1]
					{
						containerName
					};
					// A further device call for the container supplies the code shown to the user;
					// Convert.ToInt16 throws if the result lies outside the short range.
					int code = Convert.ToInt16(deviceType9.InvokeMember(methodName9, BindingFlags.InvokeMethod, null, device, containerArgs));
					MessageBox.Show(StringTable.StringTable.GetString2(831362) + code);
					return false;
				}
			}
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ReadRegistryValue(Microsoft.Win32.RegistryKey rootKey, string subKeyName, string valueName)
		{
			string result = "";
			// A missing subkey gives "", and a missing value makes ToString throw, which the empty
			// catch also turns into "".
			Microsoft.Win32.RegistryKey registryKey = rootKey.OpenSubKey(subKeyName, true);
			if (registryKey != null)
			{
				try
				{
					result = registryKey.GetValue(valueName).ToString();
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetUserPin()
		{
			try
			{
				// A known PIN is returned unchanged without touching the registry or the dialog.
				if (userPin == "")
				{
					if (File.Exists(pinConfigPath))
					{
						// The device number is both the registry value name and the source of the
						// decryption key.
						string deviceNum = GetDeviceNum();
						if (!string.IsNullOrEmpty(deviceNum))
						{
							string savedPin = "";
							savedPin = ReadSavedPin(deviceNum);
							if (!string.IsNullOrEmpty(savedPin))
							{
								userPin = savedPin;
								return userPin;
							}
						}
					}
					// Reached when the file is absent, the device number is empty or no saved PIN
					// decrypts; whatever GetPin returns becomes the cached PIN.
					PinDialog pinDialog = new PinDialog();
					pinDialog.ShowDialog();
					userPin = pinDialog.GetPin();
				}
				return userPin;
			}
			catch (Exception)
			{
				// On an exception userPin keeps its earlier value, while the caller sees "".
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ReadSavedPin(string deviceNum)
		{
			try
			{
				string encryptedPin = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, pinRegistryPath, deviceNum);
				if (encryptedPin != "")
				{
					// The 3DES key is the device number padded with '0' and cut to eight
					// characters: "12345" gives "12345000", and "ABCDEFGHIJ" gives "ABCDEFGH".
					return NorvoBex.ComFunction.Decrypt3DES(encryptedPin, deviceNum.PadRight(8, '0').Substring(0, 8));
				}
				return "";
			}
			catch (Exception)
			{
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetClientSetting()
		{
			// Falls back to a table default when the app setting is missing or empty.
			string clientSetting = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(831384)];
			if (string.IsNullOrEmpty(clientSetting))
			{
				clientSetting = StringTable.StringTable.GetString2(831402);
			}
			return clientSetting;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				string result = "";
				// Issuer group 0 uses a different device method and strips a table substring;
				// every other index, including the no-match value 5, reads attribute 2.
				// GetDeviceNum computes the same value, so this serial also keys the saved PIN.
				if (GetIssuerIndex() == 0)
				{
					Type deviceType = device.GetType();
					string methodName = StringTable.StringTable.GetString2(79316);
					object[] args = new object[2]
					{
						signCert,
						StringTable.StringTable.GetString2(69938)
					};
					result = deviceType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, device, args).ToString().Replace(StringTable.StringTable.GetString2(834572), "");
				}
				else
				{
					Type deviceType2 = device.GetType();
					string methodName2 = StringTable.StringTable.GetString2(79282);
					object[] args = new object[2]
					{
						signCert,
						2
					};
					result = deviceType2.InvokeMember(methodName2, BindingFlags.InvokeMethod, null, device, args).ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(834578) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetIssuerIndex()
		{
			try
			{
				Type deviceType = device.GetType();
				string methodName = StringTable.StringTable.GetString2(79282);
				object[] args = new object[2]
				{
					signCert,
					17
				};
				// The issuer text is read from the cached signing certificate, so a load must have
				// run.
				string certIssuer = deviceType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, device, args).ToString();
				char[] separator = new char[1]
				{
					'@'
				};
				// GetIssuer is split into '@'-separated groups of ';'-separated names; for "A;B@C"
				// and an issuer containing "C", the result is 1. An empty name matches any issuer,
				// because Contains("") is true.
				string[] issuer = GetIssuer().Split(separator);
				for (int i = 0; i < issuer.Length; i++)
				{
					string[] issuerNames = issuer[i].Split(new char[1]
					{
						';'
					});
					for (int j = 0; j < issuerNames.Length; j++)
					{
						if (certIssuer.Contains(issuerNames[j]))
						{
							return i;
						}
					}
				}
				// 5 stands for no match and is also returned on error.
				return 5;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(834610) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return 5;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				Type deviceType = device.GetType();
				string methodName = StringTable.StringTable.GetString2(79282);
				object[] args = new object[2]
				{
					signCert,
					50
				};
				return deviceType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, device, args).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(834650) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				// The cached encryption certificate's text is encoded as UTF-8 bytes and parsed;
				// NotAfter is formatted with the current culture.
				System.Security.Cryptography.X509Certificates.X509Certificate2 certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(encryptCert));
				DateTime dateTime = certificate.NotAfter;
				return dateTime.ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(834684) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string d)
		{
			try
			{
				Type deviceType = device.GetType();
				string methodName = StringTable.StringTable.GetString2(79282);
				object[] args = new object[2]
				{
					signCert,
					34
				};
				return deviceType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, device, args).ToString();
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(834720) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				// Returns the cache without a device call, so it may be stale or null before a
				// load.
				return signCert;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(834756) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string d, short e)
		{
			try
			{
				string result = "";
				// Each signature reloads and logs in; a failed login returns "" without a log
				// entry.
				if (LoadCertificates(true))
				{
					Type deviceType = device.GetType();
					string methodName = StringTable.StringTable.GetString2(79980);
					object[] args = new object[2]
					{
						containerName,
						d
					};
					result = deviceType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, device, args).ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				// The data being signed is written into the log text.
				ShowLog(StringTable.StringTable.GetString2(834794) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + d);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
		{
			try
			{
				Type deviceType = device.GetType();
				string methodName = StringTable.StringTable.GetString2(80142);
				// The device receives e, d and i in that order, which differs from the parameter
				// order.
				object[] args = new object[3]
				{
					e,
					d,
					i
				};
				lastResult = deviceType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, device, args);
				if (Convert.ToBoolean(lastResult))
				{
					// The device result is read as a boolean; false and any exception both yield
					// the failure string.
					return StringTable.StringTable.GetString2(11324);
				}
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(834816) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string d, string e, string i)
		{
			try
			{
				// Always returns the same string that DataVerify returns for a failed check.
				return StringTable.StringTable.GetString2(69826);
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(834838) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return StringTable.StringTable.GetString2(11324);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				return encryptCert;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(834866) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string d, string e)
		{
			string encryptedKey = "";
			// When e names an existing file, that file's certificate is used; otherwise the cached
			// encryption certificate is used.
			if (File.Exists(e))
			{
				ShowLog(StringTable.StringTable.GetString2(834904));
				try
				{
					// The load result is ignored; it only refreshes the device's state before the
					// encryption call.
					LoadCertificates(false);
					// Four table substrings are stripped from the file text before the device
					// receives it.
					string certText = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
					certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
					certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
					Type deviceType = device.GetType();
					string methodName = StringTable.StringTable.GetString2(79088);
					object[] args = new object[2]
					{
						certText,
						d
					};
					encryptedKey = deviceType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, device, args).ToString();
				}
				catch (Exception ex)
				{
					ShowLog(StringTable.StringTable.GetString2(834932) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
					encryptedKey = "";
				}
			}
			else
			{
				ShowLog(StringTable.StringTable.GetString2(834962));
				try
				{
					Type deviceType2 = device.GetType();
					string methodName2 = StringTable.StringTable.GetString2(79088);
					object[] args = new object[2]
					{
						encryptCert,
						d
					};
					encryptedKey = deviceType2.InvokeMember(methodName2, BindingFlags.InvokeMethod, null, device, args).ToString();
				}
				catch (Exception ex2)
				{
					ShowLog(StringTable.StringTable.GetString2(834990) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex2.StackTrace);
					encryptedKey = "";
				}
			}
			return encryptedKey;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string d)
		{
			try
			{
				string result = "";
				// Like SignData, it logs in on every call and returns "" on a failed login.
				if (LoadCertificates(true))
				{
					Type deviceType = device.GetType();
					string methodName = StringTable.StringTable.GetString2(79020);
					object[] args = new object[2]
					{
						containerName,
						d
					};
					result = deviceType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, device, args).ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(835020) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string requestUrl = "";
			string clientSetting = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(831384)];
			if (string.IsNullOrEmpty(clientSetting))
			{
				// GetClientSetting repeats the same lookup, so here it only supplies its default.
				clientSetting = GetClientSetting();
			}
			if (HttpContext.Current != null)
			{
				// Outside a web request the URL stays empty; inside one, the application path is
				// followed by a table string and DateTime.Now.Millisecond, a value from 0 to 999.
				requestUrl = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond;
			}
			// The script is built from fixed table lines in a set order; only two of them embed
			// computed values.
			script.AppendLine(StringTable.StringTable.GetString2(835046));
			script.AppendLine(StringTable.StringTable.GetString2(835316) + requestUrl + StringTable.StringTable.GetString2(836008));
			script.AppendLine(StringTable.StringTable.GetString2(836532));
			script.AppendLine(StringTable.StringTable.GetString2(837144));
			script.AppendLine(StringTable.StringTable.GetString2(837756));
			script.AppendLine(StringTable.StringTable.GetString2(838454));
			script.AppendLine(StringTable.StringTable.GetString2(838832));
			script.AppendLine(StringTable.StringTable.GetString2(839288));
			script.AppendLine(StringTable.StringTable.GetString2(839578));
			script.AppendLine(StringTable.StringTable.GetString2(840278));
			script.AppendLine(StringTable.StringTable.GetString2(840590));
			script.AppendLine(StringTable.StringTable.GetString2(841072));
			script.AppendLine(StringTable.StringTable.GetString2(841664));
			script.AppendLine(StringTable.StringTable.GetString2(842152));
			script.AppendLine(StringTable.StringTable.GetString2(842504));
			script.AppendLine(StringTable.StringTable.GetString2(843018));
			script.AppendLine(StringTable.StringTable.GetString2(843388));
			script.AppendLine(StringTable.StringTable.GetString2(843884));
			script.AppendLine(StringTable.StringTable.GetString2(844274));
			script.AppendLine(StringTable.StringTable.GetString2(845008));
			script.AppendLine(StringTable.StringTable.GetString2(845460));
			script.AppendLine(StringTable.StringTable.GetString2(845748));
			script.AppendLine(StringTable.StringTable.GetString2(846156));
			script.AppendLine(StringTable.StringTable.GetString2(847882));
			script.AppendLine(StringTable.StringTable.GetString2(848202));
			script.AppendLine(StringTable.StringTable.GetString2(849224) + clientSetting + StringTable.StringTable.GetString2(849408));
			script.AppendLine(StringTable.StringTable.GetString2(849922));
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(850248));
			html.AppendLine(StringTable.StringTable.GetString2(850458));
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
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CheckCert()
		{
			try
			{
				// Always returns the string that DataVerify uses for success.
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception)
			{
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// A new dictionary is built on each call from three fixed pairs; Add would throw if
			// two keys were equal.
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
			signInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(850716));
			signInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(852600));
			return signInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsNeedCheckGetCertSN()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string d)
		{
			try
			{
				// The candidate PIN is stored before loading, so LoadCertificates tries it
				// directly; an empty candidate falls back to GetUserPin. A rejected PIN leaves
				// userPin empty.
				userPin = d;
				if (device == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(830790)));
					device = Activator.CreateInstance(typeFromCLSID);
				}
				// Returns 1 for an accepted PIN and 0 for a rejected one or a failed load.
				if (LoadCertificates(true))
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(855252) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
				// 2 is returned for an exception, so callers can tell it apart from a rejected PIN
				// (0).
				return 2;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsNeedCheckCertEncrypt()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			try
			{
				if (device == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(830790)));
					device = Activator.CreateInstance(typeFromCLSID);
				}
				string deviceNum = "";
				// Loads without login, so it never prompts; a failed load returns "".
				if (LoadCertificates(false))
				{
					if (GetIssuerIndex() == 0)
					{
						Type deviceType = device.GetType();
						string methodName = StringTable.StringTable.GetString2(79316);
						object[] args = new object[2]
						{
							signCert,
							StringTable.StringTable.GetString2(69938)
						};
						deviceNum = deviceType.InvokeMember(methodName, BindingFlags.InvokeMethod, null, device, args).ToString().Replace(StringTable.StringTable.GetString2(834572), "");
					}
					else
					{
						Type deviceType2 = device.GetType();
						string methodName2 = StringTable.StringTable.GetString2(79282);
						object[] args = new object[2]
						{
							signCert,
							2
						};
						deviceNum = deviceType2.InvokeMember(methodName2, BindingFlags.InvokeMethod, null, device, args).ToString();
					}
				}
				return deviceNum;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(855282) + ex.ToString());
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateDevice()
		{
			// Starts with no PIN, so the first login looks one up.
			userPin = "";
			pinConfigPath = Application.StartupPath + StringTable.StringTable.GetString2(210056);
			progIds = new string[2]
			{
				StringTable.StringTable.GetString2(855302),
				StringTable.StringTable.GetString2(855350)
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static CertificateDevice()
		{
			// Runs once per type and sets the registry subkey that ReadSavedPin reads.
			pinRegistryPath = StringTable.StringTable.GetString2(370302);
		}
	}
}
