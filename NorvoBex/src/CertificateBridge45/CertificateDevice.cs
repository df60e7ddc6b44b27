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
		private object device;

		private object lastResult;

		private string firstCertEntry;

		private string containerName;

		private string signCert;

		private string encryptCert;

		private string userPin;

		private string pinConfigPath;

		private string[] progIds;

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
			device = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool LoadCertificates(bool needLogin)
		{
			BindingFlags invokeMethod = BindingFlags.InvokeMethod;
			Binder binder = null;
			Type type = device.GetType();
			string methodName = StringTable.StringTable.GetString2(830922);
			object[] args = new object[2]
			{
				11,
				StringTable.StringTable.GetString2(830946)
			};
			lastResult = type.InvokeMember(methodName, invokeMethod, binder, device, args);
			if (Convert.ToInt16(lastResult) != 0)
			{
				return false;
			}
			BindingFlags invokeMethod2 = BindingFlags.InvokeMethod;
			Binder binder2 = null;
			Type type2 = device.GetType();
			string methodName2 = StringTable.StringTable.GetString2(79576);
			args = new object[0];
			string text = type2.InvokeMember(methodName2, invokeMethod2, binder2, device, args).ToString();
			BindingFlags invokeMethod3 = BindingFlags.InvokeMethod;
			Binder binder3 = null;
			Type type3 = device.GetType();
			string methodName3 = StringTable.StringTable.GetString2(830966);
			args = new object[0];
			lastResult = type3.InvokeMember(methodName3, invokeMethod3, binder3, device, args);
			if (Convert.ToInt16(lastResult) != 0)
			{
				ShowLog(StringTable.StringTable.GetString2(831002) + lastResult);
				return false;
			}
			if (text == "")
			{
				ShowLog(StringTable.StringTable.GetString2(831050));
				return false;
			}
			string[] array = text.Split(new string[1]
			{
				StringTable.StringTable.GetString2(450380)
			}, StringSplitOptions.RemoveEmptyEntries);
			firstCertEntry = array[0];
			string[] array2 = firstCertEntry.Split(new string[1]
			{
				StringTable.StringTable.GetString2(450390)
			}, StringSplitOptions.RemoveEmptyEntries);
			containerName = array2[1];
			BindingFlags invokeMethod4 = BindingFlags.InvokeMethod;
			Binder binder4 = null;
			Type type4 = device.GetType();
			string methodName4 = StringTable.StringTable.GetString2(79212);
			args = new object[1]
			{
				containerName
			};
			signCert = type4.InvokeMember(methodName4, invokeMethod4, binder4, device, args).ToString();
			BindingFlags invokeMethod5 = BindingFlags.InvokeMethod;
			Binder binder5 = null;
			Type type5 = device.GetType();
			string methodName5 = StringTable.StringTable.GetString2(830966);
			args = new object[0];
			lastResult = type5.InvokeMember(methodName5, invokeMethod5, binder5, device, args);
			if (Convert.ToInt16(lastResult) != 0)
			{
				ShowLog(StringTable.StringTable.GetString2(831152) + lastResult);
				return false;
			}
			BindingFlags invokeMethod6 = BindingFlags.InvokeMethod;
			Binder binder6 = null;
			Type type6 = device.GetType();
			string methodName6 = StringTable.StringTable.GetString2(79156);
			args = new object[1]
			{
				containerName
			};
			encryptCert = type6.InvokeMember(methodName6, invokeMethod6, binder6, device, args).ToString();
			BindingFlags invokeMethod7 = BindingFlags.InvokeMethod;
			Binder binder7 = null;
			Type type7 = device.GetType();
			string methodName7 = StringTable.StringTable.GetString2(830966);
			args = new object[0];
			lastResult = type7.InvokeMember(methodName7, invokeMethod7, binder7, device, args);
			if (Convert.ToInt16(lastResult) != 0)
			{
				ShowLog(StringTable.StringTable.GetString2(831216) + lastResult);
				return false;
			}
			if (needLogin)
			{
				if (userPin == "")
				{
					GetUserPin();
				}
				if (userPin == "" || userPin == StringTable.StringTable.GetString2(831296))
				{
					return false;
				}
				device.GetType().InvokeMember(StringTable.StringTable.GetString2(79692), BindingFlags.InvokeMethod, null, device, new object[2]
				{
					array2[1],
					userPin
				});
				BindingFlags invokeMethod8 = BindingFlags.InvokeMethod;
				Binder binder8 = null;
				Type type8 = device.GetType();
				string methodName8 = StringTable.StringTable.GetString2(830966);
				args = new object[0];
				lastResult = type8.InvokeMember(methodName8, invokeMethod8, binder8, device, args);
				if (Convert.ToInt32(lastResult) != 0)
				{
					userPin = "";
					BindingFlags invokeMethod9 = BindingFlags.InvokeMethod;
					Binder binder9 = null;
					Type type9 = device.GetType();
					string methodName9 = StringTable.StringTable.GetString2(831318);
					object[] obj = new object[1]
					{
						containerName
					};
					int code = Convert.ToInt16(type9.InvokeMember(methodName9, invokeMethod9, binder9, device, obj));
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
				if (userPin == "")
				{
					if (File.Exists(pinConfigPath))
					{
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
					PinDialog pinDialog = new PinDialog();
					pinDialog.ShowDialog();
					userPin = pinDialog.GetPin();
				}
				return userPin;
			}
			catch (Exception)
			{
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ReadSavedPin(string deviceNum)
		{
			try
			{
				string text = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, pinRegistryPath, deviceNum);
				if (text != "")
				{
					return NorvoBex.ComFunction.Decrypt3DES(text, deviceNum.PadRight(8, '0').Substring(0, 8));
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
			string text = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(831384)];
			if (string.IsNullOrEmpty(text))
			{
				text = StringTable.StringTable.GetString2(831402);
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				string result = "";
				if (GetIssuerIndex() == 0)
				{
					BindingFlags invokeMethod = BindingFlags.InvokeMethod;
					Binder binder = null;
					Type type = device.GetType();
					string methodName = StringTable.StringTable.GetString2(79316);
					object[] args = new object[2]
					{
						signCert,
						StringTable.StringTable.GetString2(69938)
					};
					result = type.InvokeMember(methodName, invokeMethod, binder, device, args).ToString().Replace(StringTable.StringTable.GetString2(834572), "");
				}
				else
				{
					BindingFlags invokeMethod2 = BindingFlags.InvokeMethod;
					Binder binder2 = null;
					Type type2 = device.GetType();
					string methodName2 = StringTable.StringTable.GetString2(79282);
					object[] args = new object[2]
					{
						signCert,
						2
					};
					result = type2.InvokeMember(methodName2, invokeMethod2, binder2, device, args).ToString();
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
				BindingFlags invokeMethod = BindingFlags.InvokeMethod;
				Binder binder = null;
				Type type = device.GetType();
				string methodName = StringTable.StringTable.GetString2(79282);
				object[] args = new object[2]
				{
					signCert,
					17
				};
				string text = type.InvokeMember(methodName, invokeMethod, binder, device, args).ToString();
				char[] separator = new char[1]
				{
					'@'
				};
				string[] issuer = GetIssuer().Split(separator);
				for (int i = 0; i < issuer.Length; i++)
				{
					string[] array = issuer[i].Split(new char[1]
					{
						';'
					});
					for (int j = 0; j < array.Length; j++)
					{
						if (text.Contains(array[j]))
						{
							return i;
						}
					}
				}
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
				BindingFlags invokeMethod = BindingFlags.InvokeMethod;
				Binder binder = null;
				Type type = device.GetType();
				string methodName = StringTable.StringTable.GetString2(79282);
				object[] args = new object[2]
				{
					signCert,
					50
				};
				return type.InvokeMember(methodName, invokeMethod, binder, device, args).ToString();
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
				BindingFlags invokeMethod = BindingFlags.InvokeMethod;
				Binder binder = null;
				Type type = device.GetType();
				string methodName = StringTable.StringTable.GetString2(79282);
				object[] args = new object[2]
				{
					signCert,
					34
				};
				return type.InvokeMember(methodName, invokeMethod, binder, device, args).ToString();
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
				if (LoadCertificates(true))
				{
					BindingFlags invokeMethod = BindingFlags.InvokeMethod;
					Binder binder = null;
					Type type = device.GetType();
					string methodName = StringTable.StringTable.GetString2(79980);
					object[] args = new object[2]
					{
						containerName,
						d
					};
					result = type.InvokeMember(methodName, invokeMethod, binder, device, args).ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(834794) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + d);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
		{
			try
			{
				BindingFlags invokeMethod = BindingFlags.InvokeMethod;
				Binder binder = null;
				Type type = device.GetType();
				string methodName = StringTable.StringTable.GetString2(80142);
				object[] args = new object[3]
				{
					e,
					d,
					i
				};
				lastResult = type.InvokeMember(methodName, invokeMethod, binder, device, args);
				if (Convert.ToBoolean(lastResult))
				{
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
			string text = "";
			if (File.Exists(e))
			{
				ShowLog(StringTable.StringTable.GetString2(834904));
				try
				{
					LoadCertificates(false);
					string text2 = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
					text2 = text2.Replace(StringTable.StringTable.GetString2(80340), "");
					text2 = text2.Replace(StringTable.StringTable.GetString2(80346), "");
					BindingFlags invokeMethod = BindingFlags.InvokeMethod;
					Binder binder = null;
					Type type = device.GetType();
					string methodName = StringTable.StringTable.GetString2(79088);
					object[] args = new object[2]
					{
						text2,
						d
					};
					text = type.InvokeMember(methodName, invokeMethod, binder, device, args).ToString();
				}
				catch (Exception ex)
				{
					ShowLog(StringTable.StringTable.GetString2(834932) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
					text = "";
				}
			}
			else
			{
				ShowLog(StringTable.StringTable.GetString2(834962));
				try
				{
					BindingFlags invokeMethod2 = BindingFlags.InvokeMethod;
					Binder binder2 = null;
					Type type2 = device.GetType();
					string methodName2 = StringTable.StringTable.GetString2(79088);
					object[] args = new object[2]
					{
						encryptCert,
						d
					};
					text = type2.InvokeMember(methodName2, invokeMethod2, binder2, device, args).ToString();
				}
				catch (Exception ex2)
				{
					ShowLog(StringTable.StringTable.GetString2(834990) + ex2.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex2.StackTrace);
					text = "";
				}
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string d)
		{
			try
			{
				string result = "";
				if (LoadCertificates(true))
				{
					BindingFlags invokeMethod = BindingFlags.InvokeMethod;
					Binder binder = null;
					Type type = device.GetType();
					string methodName = StringTable.StringTable.GetString2(79020);
					object[] args = new object[2]
					{
						containerName,
						d
					};
					result = type.InvokeMember(methodName, invokeMethod, binder, device, args).ToString();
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
			StringBuilder stringBuilder = new StringBuilder();
			string text = "";
			string text2 = ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(831384)];
			if (string.IsNullOrEmpty(text2))
			{
				text2 = GetClientSetting();
			}
			if (HttpContext.Current != null)
			{
				text = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond;
			}
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(835046));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(835316) + text + StringTable.StringTable.GetString2(836008));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(836532));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(837144));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(837756));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(838454));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(838832));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(839288));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(839578));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(840278));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(840590));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(841072));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(841664));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(842152));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(842504));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(843018));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(843388));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(843884));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(844274));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(845008));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(845460));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(845748));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(846156));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(847882));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(848202));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(849224) + text2 + StringTable.StringTable.GetString2(849408));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(849922));
			return stringBuilder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(850248));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(850458));
			return stringBuilder;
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
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
			dictionary.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(850716));
			dictionary.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(852600));
			return dictionary;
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
				userPin = d;
				if (device == null)
				{
					Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(830790)));
					device = Activator.CreateInstance(typeFromCLSID);
				}
				if (LoadCertificates(true))
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(855252) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(830708) + ex.StackTrace);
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
				string text = "";
				if (LoadCertificates(false))
				{
					if (GetIssuerIndex() == 0)
					{
						BindingFlags invokeMethod = BindingFlags.InvokeMethod;
						Binder binder = null;
						Type type = device.GetType();
						string methodName = StringTable.StringTable.GetString2(79316);
						object[] args = new object[2]
						{
							signCert,
							StringTable.StringTable.GetString2(69938)
						};
						text = type.InvokeMember(methodName, invokeMethod, binder, device, args).ToString().Replace(StringTable.StringTable.GetString2(834572), "");
					}
					else
					{
						BindingFlags invokeMethod2 = BindingFlags.InvokeMethod;
						Binder binder2 = null;
						Type type2 = device.GetType();
						string methodName2 = StringTable.StringTable.GetString2(79282);
						object[] args = new object[2]
						{
							signCert,
							2
						};
						text = type2.InvokeMember(methodName2, invokeMethod2, binder2, device, args).ToString();
					}
				}
				return text;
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
			pinRegistryPath = StringTable.StringTable.GetString2(370302);
		}
	}
}
