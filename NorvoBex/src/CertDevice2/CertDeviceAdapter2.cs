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
	internal class CertDeviceAdapter2 : NorvoBex.CommonCA
	{
		private object comObject;

		private static int loginState;

		private string userPin;

		private string autoPinFlagPath;

		private string[] progIds;

		public static string RegistryKeyPath;

		public override int CAType()
		{
			return 190;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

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

		public override void CAClose()
		{
			comObject = null;
			loginState = 0;
		}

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
					object obj = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
					{
						StringTable.StringTable.GetString2(427672),
						7
					});
					if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, null)) != 0)
					{
						return 1;
					}
					object obj2 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, new object[4]
					{
						obj,
						2,
						StringTable.StringTable.GetString2(773934),
						0
					});
					if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, null)) != 0)
					{
						return 1;
					}
					object obj3 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, comObject, new object[1]
					{
						obj2
					});
					ShowLog(obj3.ToString());
					if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, null)) != 0)
					{
						return 1;
					}
					if (obj3.ToString().Equals(StringTable.StringTable.GetString2(773956)) || obj3.ToString().Equals(StringTable.StringTable.GetString2(774016)))
					{
						comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, new object[4]
						{
							obj,
							2,
							StringTable.StringTable.GetString2(774084),
							0
						});
						int num = Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, null));
						comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, new object[4]
						{
							obj,
							2,
							StringTable.StringTable.GetString2(774114),
							0
						});
						int num2 = Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, null));
						if (num != 0)
						{
							return 4;
						}
						if (num == 0 && num2 != 0)
						{
							return 2;
						}
						if (num == 0 && num2 == 0)
						{
							return 3;
						}
					}
					if (obj3.ToString().Equals(StringTable.StringTable.GetString2(774144)) || obj3.ToString().Equals(StringTable.StringTable.GetString2(774212)))
					{
						string[] array = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, comObject, new object[2]
						{
							obj,
							7
						}).ToString().Split('\n');
						if (array[5].ToString() == "")
						{
							return 2;
						}
						if (array[3].ToString() == StringTable.StringTable.GetString2(774272))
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

		private bool LoginDevice(int mode)
		{
			if (loginState == 1 && Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427390), BindingFlags.InvokeMethod, null, comObject, new object[1]
			{
				2
			})) == 0)
			{
				return true;
			}
			comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, comObject, new object[0]);
			object[] o = new object[0];
			object obj = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, comObject, o);
			if (Convert.ToInt32(obj) < 0)
			{
				ShowLog(StringTable.StringTable.GetString2(427486));
				return false;
			}
			comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, comObject, new object[1]
			{
				obj
			});
			comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427548), BindingFlags.InvokeMethod, null, comObject, new object[0]);
			if (Convert.ToInt32(comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427582), BindingFlags.InvokeMethod, null, comObject, new object[0])) != 0)
			{
				object[] o2 = new object[0];
				comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427418), BindingFlags.InvokeMethod, null, comObject, o2);
				return false;
			}
			if (userPin == "")
			{
				ResolveUserPin();
			}
			if (userPin == "" || userPin == StringTable.StringTable.GetString2(831296))
			{
				return false;
			}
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
			MessageBox.Show(StringTable.StringTable.GetString2(427626));
			userPin = "";
			return false;
		}

		public override string GetCertSN()
		{
			try
			{
				object obj = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					obj,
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
				object obj = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				string text = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, new object[4]
				{
					obj,
					1,
					StringTable.StringTable.GetString2(427808),
					0
				}).ToString();
				if (text.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
				{
					text = text.Split('@')[2];
				}
				if (text.ToUpper().Contains(StringTable.StringTable.GetString2(395480)))
				{
					text = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, new object[4]
					{
						obj,
						1,
						StringTable.StringTable.GetString2(575534),
						0
					}).ToString();
				}
				return text;
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360318) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return "";
			}
		}

		public override string GetCertValidDate()
		{
			try
			{
				object obj = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427862),
					8
				});
				string text = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					obj,
					6
				}).ToString().Substring(14, 9);
				return text.Substring(0, 5) + StringTable.StringTable.GetString2(68788) + text.Substring(5, 2) + StringTable.StringTable.GetString2(68788) + text.Substring(7, 2);
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360354) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace);
				return "";
			}
		}

		public override string GetCertDN(string d)
		{
			return StringTable.StringTable.GetString2(427984);
		}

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

		public override string SignData(string d, short e)
		{
			try
			{
				object obj = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				object obj2 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					d
				});
				return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428364), BindingFlags.InvokeMethod, null, comObject, new object[4]
				{
					StringTable.StringTable.GetString2(427672),
					4,
					obj,
					obj2
				}).ToString();
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2360428) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(2360216) + exception.StackTrace + StringTable.StringTable.GetString2(94638) + d);
				return "";
			}
		}

		public override string DataVerify(string d, string e, string i, short o, string p, short t, short @as)
		{
			try
			{
				object obj = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428418), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					e,
					i
				});
				if (comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428454), BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					obj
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

		public override string GetEncryptSK(string d, string e)
		{
			try
			{
				string result;
				if (File.Exists(e))
				{
					ShowLog(StringTable.StringTable.GetString2(2360528));
					string value = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
					value = value.Replace(StringTable.StringTable.GetString2(80340), "");
					value = value.Replace(StringTable.StringTable.GetString2(80346), "");
					object obj = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, comObject, new object[1]
					{
						d
					});
					result = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, comObject, new object[3]
					{
						value,
						101,
						obj
					}).ToString();
				}
				else
				{
					ShowLog(StringTable.StringTable.GetString2(2360562));
					object obj2 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
					{
						StringTable.StringTable.GetString2(427862),
						8
					});
					object obj3 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, comObject, new object[1]
					{
						d
					});
					result = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428670), BindingFlags.InvokeMethod, null, comObject, new object[3]
					{
						obj2,
						101,
						obj3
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

		public override StringBuilder EpClientJS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string text = "";
			if (HttpContext.Current != null)
			{
				text = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond + StringTable.StringTable.GetString2(143346);
			}
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2360660));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2360730));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2360962) + text + StringTable.StringTable.GetString2(2362252));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2362850) + text + StringTable.StringTable.GetString2(2362252));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(430218));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(437838));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2364050));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(438892));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(439326));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(826400));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(440490));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(827214));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(441018));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(434806));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(441768));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(435580));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(828918));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2364924));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(829800));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2365404));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(151326));
			return stringBuilder;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(2365768));
			return stringBuilder;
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
				object obj = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, comObject, o2);
				if (Convert.ToInt32(obj) < 0)
				{
					ShowLog(StringTable.StringTable.GetString2(427486));
					return false;
				}
				comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427508), BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					obj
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

		public string ResolveUserPin()
		{
			try
			{
				if (userPin == "")
				{
					if (File.Exists(autoPinFlagPath))
					{
						string deviceNum = GetDeviceNum();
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

		public static string LoadDecryptedPin(string deviceNum)
		{
			try
			{
				string text = ReadRegistryValue(Registry.CurrentUser, RegistryKeyPath, deviceNum);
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

		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
			dictionary.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(2366068));
			dictionary.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(2369200));
			return dictionary;
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		public override bool IsNeedCheckGetCertSN()
		{
			return false;
		}

		public override bool IsPersionalKey()
		{
			Form form = new Form();
			form.Opacity = 0.0;
			form.FormBorderStyle = FormBorderStyle.None;
			form.Location = new Point(-22000, -22000);
			form.ShowInTaskbar = false;
			form.Visible = true;
			string text = StringTable.StringTable.GetString2(2373372);
			bool result = false;
			try
			{
				AxOCXTOCHENLib.AxOcxToChen axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				axOcxToChen.Dock = DockStyle.Fill;
				axOcxToChen.Location = new Point(0, 0);
				axOcxToChen.Name = StringTable.StringTable.GetString2(1235668);
				form.Controls.Add(axOcxToChen);
				if (!string.IsNullOrEmpty(text))
				{
					try
					{
						axOcxToChen.XSAddAboutLicense(text);
					}
					catch (Exception)
					{
					}
				}
				string text2 = axOcxToChen.ReadSealInfo();
				form.Visible = false;
				if (!string.IsNullOrEmpty(text2))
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

		public override string CreateLastTBFileNoEnCryt(string d, string e, string i, short o, string p, string t, string @as, string bs, string bt, string bu, string bv)
		{
			try
			{
				string text = string.Format(StringTable.StringTable.GetString2(84732), new object[0]);
				ShowLog(text);
				string text2 = e + StringTable.StringTable.GetString2(84834);
				FileStream fileStream = File.Open(e, FileMode.Create, FileAccess.Write);
				FileStream fileStream2 = File.Open(text2, FileMode.Create, FileAccess.Write);
				ShowLog(StringTable.StringTable.GetString2(84846));
				WriteUtf8Text(fileStream, StringTable.StringTable.GetString2(84862));
				WriteUtf8Text(fileStream, StringTable.StringTable.GetString2(84946));
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85078), p);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85108), t);
				ShowLog(StringTable.StringTable.GetString2(774724));
				text = ReadDeviceNumber();
				if (text == "")
				{
					ShowLog(StringTable.StringTable.GetString2(88884));
					fileStream.Close();
					fileStream2.Close();
					return StringTable.StringTable.GetString2(69826);
				}
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(774746), text);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85168), GetCertSN());
				text = string.Format(StringTable.StringTable.GetString2(85200), new object[0]);
				ShowLog(text);
				WriteUtf8Text(fileStream, StringTable.StringTable.GetString2(85254));
				byte[] array = new byte[777];
				byte[] array2 = new byte[1200];
				int count = 0;
				int num = 0;
				long length = new FileInfo(d).Length;
				FileStream fileStream3 = File.Open(d, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					count = fileStream3.Read(array, 0, 768);
					if (count == 0)
					{
						break;
					}
					num += count;
					count = NorvoBex.ComFunction.Base64Enc(array, array2, count);
					fileStream.Write(array2, 0, count);
					fileStream2.Write(array2, 0, count);
				}
				while (num < length);
				fileStream3.Close();
				fileStream2.Close();
				WriteUtf8Text(fileStream, StringTable.StringTable.GetString2(85412));
				text = string.Format(StringTable.StringTable.GetString2(85492), new object[0]);
				ShowLog(text);
				string text3 = SignFileWithSha1(d, o);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85630), text3);
				string content = NorvoBex.ComFunction.GetCertContent(i);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85724), content);
				string certEncrypt = GetCertEncrypt();
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85766), certEncrypt);
				string certConext = GetCertConext();
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85808), certConext);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85836), "");
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85914), @as);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85938), bs);
				string certUnitName = GetCertUnitName();
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85966), certUnitName);
				string text4 = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86028), text4);
				if (!o.Equals((short)97))
				{
					text = GetCurrentMachineKey();
				}
				else
				{
					text = StringTable.StringTable.GetString2(774774);
				}
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86052), text);
				text = text4 + text;
				text = NorvoBex.ComFunction.HashString(text);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86076), text);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86108), bt);
				text = text4 + bt;
				text = NorvoBex.ComFunction.HashString(text);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86126), text);
				string text5 = NorvoBex.ComFunction.HashFile(text2, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(text2);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86230), text5);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
				string d2 = text5 + StringTable.StringTable.GetString2(68794) + text3 + StringTable.StringTable.GetString2(68794) + @as + StringTable.StringTable.GetString2(68794) + bs + StringTable.StringTable.GetString2(68794) + certUnitName + StringTable.StringTable.GetString2(86272);
				string text6 = EncryptStr(StringTable.StringTable.GetString2(86306), d2);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86338), text6);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86356), bu);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86376), bv);
				text = text4 + bu + bv;
				text = NorvoBex.ComFunction.HashString(text);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86402), text);
				WriteUtf8Text(fileStream, StringTable.StringTable.GetString2(86436));
				fileStream.Flush();
				fileStream.Close();
				ShowLog(StringTable.StringTable.GetString2(87864));
				return StringTable.StringTable.GetString2(11324);
			}
			catch (Exception ex)
			{
				ShowLog(StringTable.StringTable.GetString2(86994) + ex.StackTrace + ex);
			}
			return StringTable.StringTable.GetString2(69826);
		}

		public override string CreateLastTBFile(string d, string e, string i, int o, short p, string t, string @as, string bs, string bt, string bu, string bv, string bw)
		{
			try
			{
				ShowLog(StringTable.StringTable.GetString2(83208));
				ShowLog(StringTable.StringTable.GetString2(83288));
				if (string.IsNullOrEmpty(d) || string.IsNullOrEmpty(e))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				ShowLog(StringTable.StringTable.GetString2(83346));
				ShowLog(StringTable.StringTable.GetString2(83464));
				string text = Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "") + Guid.NewGuid().ToString().Replace(StringTable.StringTable.GetString2(68788), "");
				ShowLog(StringTable.StringTable.GetString2(83562));
				string empty = string.Empty;
				o = (short)o;
				if (o == -1)
				{
					ShowLog(StringTable.StringTable.GetString2(84152));
					empty = GetEncryptSK(text, i);
				}
				else if (o == 0)
				{
					return CreateLastTBFileNoEnCryt(d, e, i, p, t, @as, bs, bt, bu, bw, bv);
				}
				if (o == 1)
				{
					ShowLog(StringTable.StringTable.GetString2(87262));
					empty = GetEncryptSK(text, "");
					ShowLog(StringTable.StringTable.GetString2(84324));
					if (GetDecryptSK(empty) != text)
					{
						ShowLog(StringTable.StringTable.GetString2(84366));
						return StringTable.StringTable.GetString2(69826);
					}
				}
				else if (o == 2)
				{
					ShowLog(StringTable.StringTable.GetString2(84428));
					string result = empty = GetEncryptSK(text, i);
					empty = GetEncryptSK(empty, null);
					if (GetDecryptSK(empty) != result)
					{
						ShowLog(StringTable.StringTable.GetString2(84366));
						return StringTable.StringTable.GetString2(69826);
					}
				}
				if (string.IsNullOrEmpty(empty))
				{
					ShowLog(StringTable.StringTable.GetString2(89994));
					return StringTable.StringTable.GetString2(69826);
				}
				string text2 = string.Format(StringTable.StringTable.GetString2(84732), new object[0]);
				ShowLog(text2);
				text2 = string.Format(StringTable.StringTable.GetString2(84732), new object[0]);
				ShowLog(text2);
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
				string text3 = e + StringTable.StringTable.GetString2(84834);
				FileStream fileStream = File.Open(e, FileMode.Create, FileAccess.Write);
				FileStream fileStream2 = File.Open(text3, FileMode.Create, FileAccess.Write);
				ShowLog(StringTable.StringTable.GetString2(84846));
				WriteUtf8Text(fileStream, StringTable.StringTable.GetString2(84862));
				WriteUtf8Text(fileStream, StringTable.StringTable.GetString2(84946));
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85078), t);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85108), @as);
				ShowLog(StringTable.StringTable.GetString2(774724));
				text2 = ReadDeviceNumber();
				if (text2 == "")
				{
					ShowLog(StringTable.StringTable.GetString2(88884));
					fileStream.Close();
					fileStream2.Close();
					return StringTable.StringTable.GetString2(69826);
				}
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(774746), text2);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85168), GetCertSN());
				text2 = string.Format(StringTable.StringTable.GetString2(85200), new object[0]);
				ShowLog(text2);
				WriteUtf8Text(fileStream, StringTable.StringTable.GetString2(85254));
				IntPtr phKeyExchKey = IntPtr.Zero;
				ShowLog(StringTable.StringTable.GetString2(85284));
				if (!CryptAcquireContextW(ref phKeyExchKey, null, null, AcquireFlagsPrimary, 0u) && !CryptAcquireContextW(ref phKeyExchKey, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackOne) && !CryptAcquireContextW(ref phKeyExchKey, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackTwo) && !CryptAcquireContextW(ref phKeyExchKey, null, null, AcquireFlagsPrimary, AcquireFlagsFallbackThree))
				{
					CryptAcquireContextW(ref phKeyExchKey, null, null, FallbackProviderType, AcquireFlagsFallbackThree);
				}
				ShowLog(StringTable.StringTable.GetString2(85308));
				IntPtr phKey = IntPtr.Zero;
				IntPtr phHash = IntPtr.Zero;
				CryptCreateHash(phKeyExchKey, HashAlgorithmId, 0u, 0u, ref phKey);
				byte[] array = new byte[128];
				for (int i2 = 0; i2 < text.Length; i2++)
				{
					array[i2] = (byte)text[i2];
				}
				CryptHashData(phKey, array, (uint)array.Length, 0u);
				CryptDeriveKey(phKeyExchKey, KeyAlgorithmId, phKey, 0u, ref phHash);
				CryptDestroyHash(phKey);
				if (phHash == IntPtr.Zero)
				{
					return AbandonTBFile(phKeyExchKey, fileStream, fileStream2, text3, e, StringTable.StringTable.GetString2(69826));
				}
				int num = 777;
				byte[] array2 = new byte[num];
				byte[] array3 = new byte[1200];
				int num2 = 0;
				int num3 = 0;
				long length = new FileInfo(d).Length;
				FileStream fileStream3 = File.Open(d, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					num2 = fileStream3.Read(array2, 0, 768);
					if (num2 == 0)
					{
						break;
					}
					num3 += num2;
					if (num3 < length)
					{
						CryptEncrypt(phHash, IntPtr.Zero, false, 0, array2, ref num2, num);
					}
					else
					{
						CryptEncrypt(phHash, IntPtr.Zero, true, 0, array2, ref num2, num);
					}
					num2 = NorvoBex.ComFunction.Base64Enc(array2, array3, num2);
					fileStream.Write(array3, 0, num2);
					fileStream2.Write(array3, 0, num2);
				}
				while (num3 < length);
				fileStream3.Close();
				fileStream2.Close();
				if (phHash != IntPtr.Zero)
				{
					CryptDestroyKey(phHash);
				}
				if (phKeyExchKey != IntPtr.Zero)
				{
					CryptReleaseContext(phKeyExchKey, 0u);
				}
				WriteUtf8Text(fileStream, StringTable.StringTable.GetString2(85412));
				text2 = string.Format(StringTable.StringTable.GetString2(85492), new object[0]);
				ShowLog(text2);
				string text4 = SignFileWithSha1(d, p);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85630), text4);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85672), NorvoBex.ComFunction.HashString(text4));
				string content = NorvoBex.ComFunction.GetCertContent(i);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85724), content);
				string certEncrypt = GetCertEncrypt();
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85766), certEncrypt);
				string certConext = GetCertConext();
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85808), certConext);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85836), empty);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85870), NorvoBex.ComFunction.HashString(empty));
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85914), bs);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85938), bt);
				string certUnitName = GetCertUnitName();
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(85966), certUnitName);
				string text5 = DateTime.Now.ToString(StringTable.StringTable.GetString2(85986));
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86028), text5);
				if (!p.Equals((short)97))
				{
					text2 = GetCurrentMachineKey();
				}
				else
				{
					text2 = StringTable.StringTable.GetString2(774774);
				}
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86052), text2);
				text2 = text5 + text2;
				text2 = NorvoBex.ComFunction.HashString(text2);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86076), text2);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86108), bu);
				text2 = text5 + bu;
				text2 = NorvoBex.ComFunction.HashString(text2);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86126), text2);
				string text6 = NorvoBex.ComFunction.HashFile(text3, NorvoBex.AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(text3);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86230), text6);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86244), StringTable.StringTable.GetString2(86264));
				string d2 = text6 + StringTable.StringTable.GetString2(68794) + text4 + StringTable.StringTable.GetString2(68794) + bs + StringTable.StringTable.GetString2(68794) + bt + StringTable.StringTable.GetString2(68794) + certUnitName + StringTable.StringTable.GetString2(86272);
				string text7 = EncryptStr(StringTable.StringTable.GetString2(86306), d2);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86338), text7);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86356), bw);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86376), bv);
				text2 = text5 + bw + bv;
				text2 = NorvoBex.ComFunction.HashString(text2);
				WriteXmlSection(fileStream, StringTable.StringTable.GetString2(86402), text2);
				WriteUtf8Text(fileStream, StringTable.StringTable.GetString2(86436));
				fileStream.Flush();
				fileStream.Close();
				ShowLog(StringTable.StringTable.GetString2(86458));
				text2 = string.Format(StringTable.StringTable.GetString2(86538), new object[0]);
				ShowLog(text2);
				try
				{
					string text8 = Application.StartupPath + StringTable.StringTable.GetString2(83610);
					ShowLog(StringTable.StringTable.GetString2(86568) + text8);
					if (File.Exists(text8))
					{
						ShowLog(StringTable.StringTable.GetString2(86582));
						string text9 = File.ReadAllText(text8);
						if (certEncrypt != text9)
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
				string text10 = certConext;
				string parentCACert = certEncrypt;
				string value = "";
				try
				{
					ShowLog(StringTable.StringTable.GetString2(90638) + text10);
					X509Certificate2 x509Certificate = new X509Certificate2(Encoding.Default.GetBytes(text10));
					string subject = x509Certificate.Subject;
					X509Certificate2 x509Certificate2 = new X509Certificate2(Encoding.Default.GetBytes(parentCACert));
					value = x509Certificate2.Subject;
					if (subject != value)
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
				string text11 = e + StringTable.StringTable.GetString2(86910);
				if (DecryptFile(e, text11, text, (string)null))
				{
					ShowLog(StringTable.StringTable.GetString2(86922));
					if (FileVerify(text11, certConext, text4, p, null, 0, 1) == StringTable.StringTable.GetString2(11324))
					{
						File.Delete(text11);
						ShowLog(StringTable.StringTable.GetString2(86952));
						text2 = string.Format(StringTable.StringTable.GetString2(86964), new object[0]);
						ShowLog(text2);
						return StringTable.StringTable.GetString2(11324);
					}
				}
				File.Delete(text11);
				ShowLog(StringTable.StringTable.GetString2(84798));
			}
			catch (Exception ex3)
			{
				ShowLog(StringTable.StringTable.GetString2(86994) + ex3.StackTrace + ex3);
			}
			return StringTable.StringTable.GetString2(69826);
		}

		private string ReadDeviceNumber()
		{
			try
			{
				ShowLog(StringTable.StringTable.GetString2(774786));
				string text = "";
				object obj = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, new object[2]
				{
					StringTable.StringTable.GetString2(427672),
					7
				});
				object[] array = new object[0];
				object obj2 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427448), BindingFlags.InvokeMethod, null, comObject, array);
				if (Convert.ToInt32(obj2) == 2)
				{
					object[] array2 = new object[4]
					{
						obj,
						2,
						StringTable.StringTable.GetString2(69938),
						0
					};
					return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, array2).ToString();
				}
				if (Convert.ToInt32(obj2) == 100100)
				{
					object[] array3 = new object[2]
					{
						StringTable.StringTable.GetString2(2373848),
						100
					};
					return comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427640), BindingFlags.InvokeMethod, null, comObject, array3).ToString();
				}
				object[] array4 = new object[4]
				{
					obj,
					2,
					StringTable.StringTable.GetString2(773934),
					0
				};
				object obj3 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, array4);
				object[] o2 = new object[1]
				{
					obj3
				};
				object obj4 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(428326), BindingFlags.InvokeMethod, null, comObject, o2);
				if (obj4.ToString().Equals(StringTable.StringTable.GetString2(773956)) || obj4.ToString().Equals(StringTable.StringTable.GetString2(774016)))
				{
					object[] array5 = new object[4]
					{
						obj,
						2,
						StringTable.StringTable.GetString2(427746),
						0
					};
					object obj5 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, array5);
					object[] array6 = new object[4]
					{
						obj,
						2,
						StringTable.StringTable.GetString2(69938),
						0
					};
					object obj6 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, array6);
					text = obj5.ToString() + obj6.ToString();
				}
				if (obj4.ToString().Equals(StringTable.StringTable.GetString2(774144)) || obj4.ToString().Equals(StringTable.StringTable.GetString2(774212)))
				{
					object[] o3 = new object[2]
					{
						obj,
						3
					};
					object value = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427898), BindingFlags.InvokeMethod, null, comObject, o3);
					object[] array7 = new object[4]
					{
						obj,
						2,
						StringTable.StringTable.GetString2(70896),
						0
					};
					object value2 = comObject.GetType().InvokeMember(StringTable.StringTable.GetString2(427708), BindingFlags.InvokeMethod, null, comObject, array7);
					if (value2 != null && value2.ToString() != "")
					{
						string text2 = value2.ToString();
						text = text2.Substring(2, text2.Length - 2);
					}
					else
					{
						text = value.ToString();
					}
				}
				return text;
			}
			catch (Exception exception)
			{
				WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2366034) + exception.Message + Environment.NewLine + StringTable.StringTable.GetString2(1385778) + exception.StackTrace);
				return "";
			}
		}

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
