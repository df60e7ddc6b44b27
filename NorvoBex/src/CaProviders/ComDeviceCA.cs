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
	internal class ComDeviceCA : NorvoBex.CommonCA
	{
		private object _certObject;
		private static int _loginState = 0;
		private string _userPin = "";
		private string[] _progIds = new string[] { Strings.yLYBDxJR3d(165162), "" };
		public static string PinRegistryPath = Strings.yLYBDxJR3d(140386);

		public override int CAType()
		{
			return 172;
		}

		public override string[] GetProgID()
		{
			return _progIds;
		}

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

		public override void CAClose()
		{
			_certObject = null;
			_loginState = 0;
		}

		public override int CertInit(int d, string e, string i)
		{
			try
			{
				if (LoginDevice(0))
				{
					if (File.Exists(Application.StartupPath + Strings.yLYBDxJR3d(125604)))
					{
						return 1;
					}
					object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145318), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
					if (Convert.ToInt32(obj) == 29 || Convert.ToInt32(obj) == 10 || Convert.ToInt32(obj) == 2)
					{
						return 5;
					}
					object obj2 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
					{
						Strings.yLYBDxJR3d(145388),
						7
					});
					int num = Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, null));
					if (num != 0)
					{
						return 1;
					}
					object obj3 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
					{
						obj2,
						2,
						Strings.yLYBDxJR3d(145482),
						0
					});
					num = Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, null));
					if (num != 0)
					{
						return 1;
					}
					object obj4 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145504), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
					{
						obj3
					});
					ShowLog(obj4.ToString());
					num = Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, null));
					if (num != 0)
					{
						return 1;
					}
					if (obj4.ToString().Equals(Strings.yLYBDxJR3d(145542)) || obj4.ToString().Equals(Strings.yLYBDxJR3d(145602)))
					{
						_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
						{
							obj2,
							2,
							Strings.yLYBDxJR3d(145670),
							0
						});
						int num2 = Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, null));
						_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
						{
							obj2,
							2,
							Strings.yLYBDxJR3d(145700),
							0
						});
						int num3 = Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, null));
						if (num2 != 0)
						{
							return 4;
						}
						if (num2 == 0 && num3 != 0)
						{
							return 2;
						}
						if (num2 == 0 && num3 == 0)
						{
							return 3;
						}
					}
					if (obj4.ToString().Equals(Strings.yLYBDxJR3d(145730)))
					{
						string text = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145798), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
						{
							obj2,
							7
						}).ToString();
						string[] array = text.Split(',');
						if (array.Length <= 5)
						{
							return 2;
						}
						if (array[3] == Strings.yLYBDxJR3d(145848))
						{
							return 4;
						}
						return 3;
					}
				}
				return 1;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(145878) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(145292) + ex.StackTrace);
				return 0;
			}
		}

		public bool LoginDevice(int d)
		{
			if (_loginState == 1)
			{
				object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145908), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					2
				});
				if (Convert.ToInt32(obj) == 0)
				{
					return true;
				}
			}
			_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145936), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
			object obj2 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145318), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
			if (Convert.ToInt32(obj2) < 0)
			{
				ShowLog(Strings.yLYBDxJR3d(145966));
				return false;
			}
			_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145988), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
			{
				obj2
			});
			_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146028), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
			if (Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145424), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0])) != 0)
			{
				_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145936), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
				return false;
			}
			if (_userPin == "")
			{
				_userPin = GetUserPin();
			}
			object obj3 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146062), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
			{
				2,
				_userPin
			});
			if (obj3.ToString() == Strings.yLYBDxJR3d(4504))
			{
				return true;
			}
			_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145936), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
			_userPin = "";
			ShowLog(Strings.yLYBDxJR3d(146086));
			return false;
		}

		public override string GetCertSN()
		{
			try
			{
				object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(145388),
					7
				});
				object obj2 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145798), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					obj,
					3
				});
				return obj2.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146100) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertUnitName()
		{
			try
			{
				object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(145388),
					7
				});
				object obj2 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
				{
					obj,
					1,
					Strings.yLYBDxJR3d(146124),
					0
				});
				string text = obj2.ToString();
				if (text.ToUpper().Contains(Strings.yLYBDxJR3d(44170)))
				{
					text = text.Split('@')[2];
				}
				return text;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146144) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertValidDate()
		{
			try
			{
				object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(146176),
					8
				});
				object obj2 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145798), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					obj,
					6
				});
				string text = obj2.ToString().Substring(14, 9);
				return text.Substring(0, 5) + '-' + text.Substring(5, 2) + '-' + text.Substring(7, 2);
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146212) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertDN(string d)
		{
			return Strings.yLYBDxJR3d(146242);
		}

		public override string GetCertConext()
		{
			try
			{
				object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(145388),
					7
				});
				return obj.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146510) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		public override string SignData(string d, short e)
		{
			try
			{
				object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(145388),
					7
				});
				object obj2 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145504), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					d
				});
				object obj3 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146546), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
				{
					Strings.yLYBDxJR3d(145388),
					4,
					obj,
					obj2
				});
				return obj3.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146578) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		public override string DataVerify(string d, string e, string i, short o, string p, short t, short u)
		{
			try
			{
				object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146606), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					e,
					i
				});
				string text = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146642), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					obj
				}).ToString();
				if (text.Equals(d))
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

		public override string GetCertEncrypt()
		{
			try
			{
				object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(146176),
					8
				});
				return obj.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146708) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		public override string GetEncryptSK(string d, string e)
		{
			try
			{
				if (File.Exists(e))
				{
					ShowLog(Strings.yLYBDxJR3d(146740));
					string text = File.ReadAllText(e).Replace(Strings.yLYBDxJR3d(752), "").Replace(Strings.yLYBDxJR3d(810), "");
					text = text.Replace(Strings.yLYBDxJR3d(864), "");
					text = text.Replace(Strings.yLYBDxJR3d(870), "");
					object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145504), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
					{
						d
					});
					object obj2 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146770), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[3]
					{
						text,
						101,
						obj
					});
					return obj2.ToString();
				}
				ShowLog(Strings.yLYBDxJR3d(146818));
				object obj3 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(146176),
					8
				});
				object obj4 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145504), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					d
				});
				object obj5 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146770), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[3]
				{
					obj3,
					101,
					obj4
				});
				return obj5.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146848) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		public override string GetDecryptSK(string d)
		{
			try
			{
				object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(146876), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[3]
				{
					Strings.yLYBDxJR3d(146176),
					5,
					d
				});
				return obj.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.FATAL, Strings.yLYBDxJR3d(146924) + ex.Message + Environment.NewLine + Strings.yLYBDxJR3d(35566) + ex.StackTrace);
				return "";
			}
		}

		public override StringBuilder EpClientJS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			string text = "";
			if (HttpContext.Current != null)
			{
				text = HttpContext.Current.Request.ApplicationPath + Strings.yLYBDxJR3d(13190) + DateTime.Now.Millisecond + Strings.yLYBDxJR3d(13230);
			}
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(146952));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(147198) + text + Strings.yLYBDxJR3d(148022));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(148538));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(149802));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(150322));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(150956));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(151390));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(151824));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(152140));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(152668));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(152968));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(153718));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(153952));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(154640));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(155112));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(155602));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(156238));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(156624));
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(156936));
			return stringBuilder;
		}

		public override StringBuilder EpClientObj()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(Strings.yLYBDxJR3d(157408));
			return stringBuilder;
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

		public bool OpenDeviceIfNeeded()
		{
			object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145908), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
			{
				2
			});
			if (Convert.ToInt32(obj) != 0)
			{
				_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145936), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
				object obj2 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145318), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0]);
				if (Convert.ToInt32(obj2) < 0)
				{
					ShowLog(Strings.yLYBDxJR3d(145966));
					return false;
				}
				_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145988), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					obj2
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

		public string GetUserPin()
		{
			try
			{
				if (_userPin == "")
				{
					string deviceNum = GetDeviceNum();
					if (deviceNum == null)
					{
						return "";
					}
					string text = "";
					if (File.Exists(Application.StartupPath + Strings.yLYBDxJR3d(125604)))
					{
						text = ReadSavedPin(deviceNum);
						_userPin = text;
					}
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

		public static string ReadSavedPin(string d)
		{
			try
			{
				string text = ReadRegistryValue(Microsoft.Win32.Registry.CurrentUser, PinRegistryPath, d);
				if (text != "")
				{
					return ComFunction.Decrypt3DES(text, d.PadRight(8, '0').Substring(0, 8));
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
			dictionary.Add(Strings.yLYBDxJR3d(24150), Strings.yLYBDxJR3d(24162));
			dictionary.Add(Strings.yLYBDxJR3d(24174), Strings.yLYBDxJR3d(157650));
			dictionary.Add(Strings.yLYBDxJR3d(26166), Strings.yLYBDxJR3d(160782));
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

		public override string CreateLastTBFileNoEnCryt(string oldFilePathName, string destFilePath, string certBase64string, short IsAddOriginHashValue, string identifyNumber, string linkman
			, string linkmanMobile, string projName, string unitAccountType, string identifyMode, string isEncryptContent)
		{
			try
			{
				string result = string.Format(Strings.yLYBDxJR3d(2166));
				ShowLog(result);
				string text = destFilePath + Strings.yLYBDxJR3d(2276);
				FileStream stream = File.Open(destFilePath, FileMode.Create, FileAccess.Write);
				FileStream fileStream = File.Open(text, FileMode.Create, FileAccess.Write);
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
					fileStream.Close();
					return Strings.yLYBDxJR3d(4504);
				}
				WriteXMLNode(stream, Strings.yLYBDxJR3d(164976), result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(2610), GetCertSN());
				result = string.Format(Strings.yLYBDxJR3d(2642));
				ShowLog(result);
				WriteFileStr(stream, Strings.yLYBDxJR3d(2696));
				int num = 777;
				byte[] array = new byte[num];
				byte[] array2 = new byte[1200];
				int num2 = 0;
				int num3 = 0;
				long length = new FileInfo(oldFilePathName).Length;
				FileStream fileStream2 = File.Open(oldFilePathName, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					num2 = fileStream2.Read(array, 0, 768);
					if (num2 == 0)
					{
						break;
					}
					num3 += num2;
					num2 = ComFunction.Base64Enc(array, array2, num2);
					stream.Write(array2, 0, num2);
					fileStream.Write(array2, 0, num2);
				}
				while (num3 < length);
				fileStream2.Close();
				fileStream.Close();
				WriteFileStr(stream, Strings.yLYBDxJR3d(2854));
				result = string.Format(Strings.yLYBDxJR3d(2934));
				ShowLog(result);
				string text2 = SignFile(oldFilePathName, IsAddOriginHashValue);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3072), text2);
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
				string text3 = DateTime.Now.ToString(Strings.yLYBDxJR3d(3428));
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3470), text3);
				result = GetCurrentMachineKey();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3494), result);
				result = text3 + result;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3518), result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3550), unitAccountType);
				result = text3 + unitAccountType;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3568), result);
				string text4 = ComFunction.HashFile(text, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(text);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3672), text4);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3686), Strings.yLYBDxJR3d(3706));
				string text5 = text4 + Strings.yLYBDxJR3d(3714) + text2 + Strings.yLYBDxJR3d(3714) + linkmanMobile + Strings.yLYBDxJR3d(3714) + projName + Strings.yLYBDxJR3d(3714) + certUnitName + Strings.yLYBDxJR3d(3720);
				string text6 = EncryptStr(Strings.yLYBDxJR3d(3754), text5);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3786), text6);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3804), identifyMode);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3824), isEncryptContent);
				result = text3 + identifyMode + isEncryptContent;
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

		[Obsolete("代码清洗")]
		public override string CreateLastTBFile(string oldFilePathName, string destFilePath, string certBase64string, int encryptMode, short IsAddOriginHashValue, string identifyNumber, string linkman, string linkmanMobile, string projName, string unitAccountType, string isEncryptContent
			, string identifyMode)
		{
			try
			{
				ShowLog(Strings.yLYBDxJR3d(512));
				ShowLog(Strings.yLYBDxJR3d(592));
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
				Guid guid = Guid.NewGuid();
				string text = guid.ToString().Replace(Strings.yLYBDxJR3d(122), "");
				guid = Guid.NewGuid();
				string text2 = guid.ToString().Replace(Strings.yLYBDxJR3d(122), "");
				guid = Guid.NewGuid();
				string text3 = guid.ToString().Replace(Strings.yLYBDxJR3d(122), "");
				guid = Guid.NewGuid();
				string text4 = text + text2 + text3 + guid.ToString().Replace(Strings.yLYBDxJR3d(122), "");
				ShowLog(Strings.yLYBDxJR3d(990));
				string text5 = "";
				short mode = (short)encryptMode;
				if (mode == -1)
				{
					ShowLog(Strings.yLYBDxJR3d(1586));
					text5 = GetEncryptSK(text4, certBase64string);
				}
				else
				{
					if (mode == 0)
					{
						return CreateLastTBFileNoEnCryt(oldFilePathName, destFilePath, certBase64string, IsAddOriginHashValue, identifyNumber, linkman, linkmanMobile, projName, unitAccountType, identifyMode
						, isEncryptContent);
					}
					if (mode == 1)
					{
						ShowLog(Strings.yLYBDxJR3d(4722));
						text5 = GetEncryptSK(text4, "");
						ShowLog(Strings.yLYBDxJR3d(1758));
						string decryptSK = GetDecryptSK(text5);
						if (!(decryptSK == text4))
						{
							ShowLog(Strings.yLYBDxJR3d(1800));
							return Strings.yLYBDxJR3d(4504);
						}
					}
					else if (mode == 2)
					{
						ShowLog(Strings.yLYBDxJR3d(1862));
						string text6 = text5 = GetEncryptSK(text4, certBase64string);
						text5 = GetEncryptSK(text5, null);
						string decryptSK2 = GetDecryptSK(text5);
						if (decryptSK2 != text6)
						{
							ShowLog(Strings.yLYBDxJR3d(1800));
							return Strings.yLYBDxJR3d(4504);
						}
					}
				}
				if (string.IsNullOrEmpty(text5))
				{
					ShowLog(Strings.yLYBDxJR3d(7506));
					return Strings.yLYBDxJR3d(4504);
				}
				string result = string.Format(Strings.yLYBDxJR3d(2166));
				ShowLog(result);
				result = string.Format(Strings.yLYBDxJR3d(2166));
				ShowLog(result);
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
				string text7 = destFilePath + Strings.yLYBDxJR3d(2276);
				FileStream stream = File.Open(destFilePath, FileMode.Create, FileAccess.Write);
				FileStream fileStream = File.Open(text7, FileMode.Create, FileAccess.Write);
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
					fileStream.Close();
					return Strings.yLYBDxJR3d(4504);
				}
				WriteXMLNode(stream, Strings.yLYBDxJR3d(164976), result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(2610), GetCertSN());
				result = string.Format(Strings.yLYBDxJR3d(2642));
				ShowLog(result);
				WriteFileStr(stream, Strings.yLYBDxJR3d(2696));
				IntPtr zero = IntPtr.Zero;
				ShowLog(Strings.yLYBDxJR3d(2726));
				if (!CryptAcquireContext(ref zero, null, null, PROV_RSA_SCHANNEL, 0u) && !CryptAcquireContext(ref zero, null, null, PROV_RSA_SCHANNEL, CRYPT_NEWKEYSET) && !CryptAcquireContext(ref zero, null, null, PROV_RSA_SCHANNEL, CRYPT_MACHINE_KEYSET) && !CryptAcquireContext(ref zero, null, null, PROV_RSA_SCHANNEL, CRYPT_VERIFYCONTEXT))
				{
					CryptAcquireContext(ref zero, null, null, PROV_DH_SCHANNEL, CRYPT_VERIFYCONTEXT);
				}
				ShowLog(Strings.yLYBDxJR3d(2750));
				IntPtr zero2 = IntPtr.Zero;
				IntPtr zero3 = IntPtr.Zero;
				CryptCreateHash(zero, CALG_SHA1, 0u, 0u, ref zero2);
				byte[] array = new byte[128];
				for (int i = 0; i < text4.Length; i++)
				{
					array[i] = (byte)text4[i];
				}
				CryptHashData(zero2, array, (uint)array.Length, 0u);
				CryptDeriveKey(zero, CALG_3DES, zero2, 0u, ref zero3);
				CryptDestroyHash(zero2);
				if (zero3 == IntPtr.Zero)
				{
					return AbandonTBFile(zero, stream, fileStream, text7, destFilePath, Strings.yLYBDxJR3d(4504));
				}
				int num = 777;
				byte[] array2 = new byte[num];
				byte[] array3 = new byte[1200];
				int num2 = 0;
				int num3 = 0;
				long length = new FileInfo(oldFilePathName).Length;
				FileStream fileStream2 = File.Open(oldFilePathName, FileMode.Open, FileAccess.Read, FileShare.Read);
				do
				{
					num2 = fileStream2.Read(array2, 0, 768);
					if (num2 == 0)
					{
						break;
					}
					num3 += num2;
					if (num3 < length)
					{
						CryptEncrypt(zero3, IntPtr.Zero, false, 0, array2, ref num2, num);
					}
					else
					{
						CryptEncrypt(zero3, IntPtr.Zero, true, 0, array2, ref num2, num);
					}
					num2 = ComFunction.Base64Enc(array2, array3, num2);
					stream.Write(array3, 0, num2);
					fileStream.Write(array3, 0, num2);
				}
				while (num3 < length);
				fileStream2.Close();
				fileStream.Close();
				if (zero3 != IntPtr.Zero)
				{
					CryptDestroyKey(zero3);
				}
				if (zero != IntPtr.Zero)
				{
					CryptReleaseContext(zero, 0u);
				}
				WriteFileStr(stream, Strings.yLYBDxJR3d(2854));
				result = string.Format(Strings.yLYBDxJR3d(2934));
				ShowLog(result);
				string certHash = SignFile(oldFilePathName, IsAddOriginHashValue);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3072), certHash);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3114), ComFunction.HashString(certHash));
				string certContent = ComFunction.GetCertContent(certBase64string);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3166), certContent);
				string certEncrypt = GetCertEncrypt();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3208), certEncrypt);
				string certConext = GetCertConext();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3250), certConext);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3278), text5);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3312), ComFunction.HashString(text5));
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3356), linkmanMobile);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3380), projName);
				string certUnitName = GetCertUnitName();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3408), certUnitName);
				string text8 = DateTime.Now.ToString(Strings.yLYBDxJR3d(3428));
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3470), text8);
				result = GetCurrentMachineKey();
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3494), result);
				result = text8 + result;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3518), result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3550), unitAccountType);
				result = text8 + unitAccountType;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3568), result);
				string text9 = ComFunction.HashFile(text7, AlvorioCAType.EpCreateTBFileHashMode.SHA1);
				File.Delete(text7);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3672), text9);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3686), Strings.yLYBDxJR3d(3706));
				string text10 = text9 + Strings.yLYBDxJR3d(3714) + certHash + Strings.yLYBDxJR3d(3714) + linkmanMobile + Strings.yLYBDxJR3d(3714) + projName + Strings.yLYBDxJR3d(3714) + certUnitName + Strings.yLYBDxJR3d(3720);
				string text11 = EncryptStr(Strings.yLYBDxJR3d(3754), text10);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3786), text11);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3804), identifyMode);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3824), isEncryptContent);
				result = text8 + identifyMode + isEncryptContent;
				result = ComFunction.HashString(result);
				WriteXMLNode(stream, Strings.yLYBDxJR3d(3850), result);
				WriteFileStr(stream, Strings.yLYBDxJR3d(3884));
				stream.Flush();
				stream.Close();
				ShowLog(Strings.yLYBDxJR3d(3906));
				result = string.Format(Strings.yLYBDxJR3d(3986));
				ShowLog(result);
				try
				{
					string path = Application.StartupPath + Strings.yLYBDxJR3d(1038);
					ShowLog(Strings.yLYBDxJR3d(4016) + path);
					if (File.Exists(path))
					{
						ShowLog(Strings.yLYBDxJR3d(4030));
						string text12 = File.ReadAllText(path);
						if (certEncrypt != text12)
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
				string text13 = destFilePath + Strings.yLYBDxJR3d(4358);
				if (DecryptFile(destFilePath, text13, text4, (string)null))
				{
					ShowLog(Strings.yLYBDxJR3d(4370));
					if (FileVerify(text13, certConext, certHash, IsAddOriginHashValue, null, 0, 1) == Strings.yLYBDxJR3d(4400))
					{
						File.Delete(text13);
						result = string.Format(Strings.yLYBDxJR3d(4418));
						ShowLog(result);
						return Strings.yLYBDxJR3d(4400);
					}
				}
				File.Delete(text13);
				ShowLog(Strings.yLYBDxJR3d(2232));
			}
			catch (Exception ex3)
			{
				ShowLog(Strings.yLYBDxJR3d(4448) + ex3.StackTrace + ex3.ToString());
			}
			return Strings.yLYBDxJR3d(4504);
		}

		public string GetDeviceSerial()
		{
			try
			{
				ShowLog(Strings.yLYBDxJR3d(165004));
				string result = "";
				object obj = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145356), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
				{
					Strings.yLYBDxJR3d(145388),
					7
				});
				if (Convert.ToInt32(_certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145318), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[0])) == 2)
				{
					object obj3 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
					{
						obj,
						2,
						Strings.yLYBDxJR3d(165048),
						0
					});
					return obj3.ToString();
				}
				object obj4 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
				{
					obj,
					2,
					Strings.yLYBDxJR3d(145482),
					0
				});
				object obj5 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145504), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[1]
				{
					obj4
				});
				if (obj5.ToString().Equals(Strings.yLYBDxJR3d(145542)) || obj5.ToString().Equals(Strings.yLYBDxJR3d(145602)))
				{
					object value = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
					{
						obj,
						2,
						Strings.yLYBDxJR3d(165078),
						0
					});
					object obj6 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
					{
						obj,
						2,
						Strings.yLYBDxJR3d(165048),
						0
					});
					result = value.ToString() + obj6.ToString();
				}
				if (obj5.ToString().Equals(Strings.yLYBDxJR3d(145730)))
				{
					object obj7 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145798), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[2]
					{
						obj,
						3
					});
					object obj8 = _certObject.GetType().InvokeMember(Strings.yLYBDxJR3d(145444), System.Reflection.BindingFlags.InvokeMethod, null, _certObject, new object[4]
					{
						obj,
						2,
						Strings.yLYBDxJR3d(165108),
						0
					});
					if (obj8 != null && obj8.ToString() != "")
					{
						string text = obj8.ToString();
						result = text.Substring(2, text.Length - 2);
					}
					else
					{
						result = obj7.ToString();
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
