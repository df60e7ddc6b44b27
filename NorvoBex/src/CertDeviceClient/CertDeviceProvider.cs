using CaContracts;
using NorvoBex;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Windows.Forms;
using PinDialogs;

namespace CertDeviceClient
{
	internal class CertDeviceProvider : NorvoBex.CommonCA
	{
		public override int CAType()
		{
			return 156;
		}

		public override string[] GetProgID()
		{
			return this.progIds;
		}

		private string[] progIds = new string[]
		{
			"",
			""
		};

		private string pin = "";

		private object deviceObject;

		private object signerObject;

		public static string RegistryPath = StringTable.StringTable.GetString2(370302);

		private string providerParam = StringTable.StringTable.GetString2(1733672);

		public override int CAInit(int d)
		{
			int result;
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1714498)));
				this.deviceObject = Activator.CreateInstance(typeFromCLSID);
				Type typeFromCLSID2 = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(353840)));
				this.signerObject = Activator.CreateInstance(typeFromCLSID2);
				result = 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1714574) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		public override void CAClose()
		{
			this.signerObject = null;
			this.deviceObject = null;
		}

		public override int CertInit(int d, string e, string i)
		{
			int result;
			try
			{
				this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1714634), BindingFlags.InvokeMethod, null, this.deviceObject, null);
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					this.providerParam
				});
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					1
				});
				result = 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1714672) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		public override string GetCertSN()
		{
			string result;
			try
			{
				result = this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1714708), BindingFlags.InvokeMethod, null, this.deviceObject, new object[]
				{
					this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1714744), BindingFlags.InvokeMethod, null, this.deviceObject, new object[]
					{
						0
					}),
					2
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1714780) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertUnitName()
		{
			string result;
			try
			{
				result = this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1714708), BindingFlags.InvokeMethod, null, this.deviceObject, new object[]
				{
					this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1714744), BindingFlags.InvokeMethod, null, this.deviceObject, new object[]
					{
						0
					}),
					17
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1714824) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertValidDate()
		{
			string result;
			try
			{
				result = this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1714708), BindingFlags.InvokeMethod, null, this.deviceObject, new object[]
				{
					this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1714744), BindingFlags.InvokeMethod, null, this.deviceObject, new object[]
					{
						0
					}),
					12
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1714858) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertDN(string d)
		{
			string result;
			try
			{
				bool flag = Convert.ToBoolean(this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					StringTable.StringTable.GetString2(308536),
					"",
					"",
					"",
					StringTable.StringTable.GetString2(1714898),
					""
				}));
				if (flag)
				{
					result = "";
				}
				else
				{
					result = this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
					{
						StringTable.StringTable.GetString2(308536),
						1,
						""
					}).ToString();
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1715114) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string GetCertConext()
		{
			string result;
			try
			{
				result = this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1714744), BindingFlags.InvokeMethod, null, this.deviceObject, new object[]
				{
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1715158) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override string SignData(string d, short e)
		{
			string result;
			try
			{
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					this.providerParam
				});
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					1
				});
				object obj = this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					StringTable.StringTable.GetString2(308536),
					"",
					"",
					"",
					StringTable.StringTable.GetString2(1714898),
					""
				});
				if (!StringTable.StringTable.GetString2(69826).Equals(obj.ToString()))
				{
					result = "";
				}
				else
				{
					this.pin = this.GetPin();
					if (!this.VerifyUserPin(this.pin))
					{
						this.pin = "";
						result = "";
					}
					else
					{
						string certDN = "";
						if (!Convert.ToBoolean(obj))
						{
							certDN = this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
							{
								StringTable.StringTable.GetString2(308536),
								1,
								""
							}).ToString();
						}
						else
						{
							result = "";
							return result;
						}
						if (certDN.ToString().IndexOf(StringTable.StringTable.GetString2(169840)) > 0)
						{
							this.pin = this.GetPin();
							if (!this.VerifyUserPin(this.pin))
							{
								this.pin = "";
								result = "";
								return result;
							}
						}
						if (this.pin != "")
						{
							this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(354562), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
							{
								this.pin
							});
						}
						string signature = this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308828), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
						{
							"",
							d
						}).ToString();
						this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715202), BindingFlags.InvokeMethod, null, this.signerObject, null);
						result = signature;
					}
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, string.Concat(new string[]
				{
					StringTable.StringTable.GetString2(1715222),
					ex.Message,
					Environment.NewLine,
					StringTable.StringTable.GetString2(1714606),
					ex.StackTrace,
					StringTable.StringTable.GetString2(94638),
					d
				}));
				result = "";
			}
			return result;
		}

		public string GetPin()
		{
			if (this.pin == "")
			{
				string puk = this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715256), BindingFlags.InvokeMethod, null, this.deviceObject, null).ToString();
				string storedPin = "";
				if (File.Exists(Application.StartupPath + StringTable.StringTable.GetString2(210056)))
				{
					storedPin = CertDeviceProvider.ReadStoredPin(puk);
					if (storedPin == "" || storedPin == null)
					{
						PinDialog pinDialog = new PinDialog();
						pinDialog.ShowDialog();
						this.pin = pinDialog.GetPin();
					}
					else
					{
						this.pin = storedPin;
					}
				}
				else
				{
					if (storedPin == "")
					{
						PinDialog pinDialog2 = new PinDialog();
						pinDialog2.ShowDialog();
						this.pin = pinDialog2.GetPin();
					}
					else
					{
						this.pin = storedPin;
					}
				}
			}
			return this.pin;
		}

		public bool VerifyUserPin(string m)
		{
			string verifyResult = this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715300), BindingFlags.InvokeMethod, null, this.deviceObject, new object[]
			{
				m
			}).ToString();
			bool pinInvalid = !verifyResult.Equals(StringTable.StringTable.GetString2(1176904));
			bool result;
			if (pinInvalid)
			{
				MessageBox.Show(StringTable.StringTable.GetString2(1715324));
				result = false;
			}
			else
			{
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(354562), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					m
				});
				result = true;
			}
			return result;
		}

		public override string DataVerify(string d, string e, string i, short o, string p, short t, short u)
		{
			string result;
			try
			{
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					this.providerParam
				});
				object verifyResult = this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308880), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					i,
					d
				});
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715202), BindingFlags.InvokeMethod, null, this.signerObject, null);
				if (verifyResult.ToString() == StringTable.StringTable.GetString2(69826))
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
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1715358) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + d + StringTable.StringTable.GetString2(94774) + e + StringTable.StringTable.GetString2(94796) + i);
				result = "";
			}
			return result;
		}

		public override string DataVerifyOnServer(string d, string e, string i)
		{
			return StringTable.StringTable.GetString2(69826);
		}

		public override string GetCertEncrypt()
		{
			return this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1714744), BindingFlags.InvokeMethod, null, this.deviceObject, new object[]
			{
				1
			}).ToString();
		}

		public override string GetEncryptSK(string d, string e)
		{
			if (File.Exists(e))
			{
				this.ShowLog(StringTable.StringTable.GetString2(1715390));
				string certText = File.ReadAllText(e).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80340), "");
				certText = certText.Replace(StringTable.StringTable.GetString2(80346), "");
				this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1714634), BindingFlags.InvokeMethod, null, this.deviceObject, null);
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					this.providerParam
				});
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					1
				});
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					StringTable.StringTable.GetString2(1715422),
					"",
					"",
					"",
					"",
					certText
				});
				string result = this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(309042), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					"",
					d
				}).ToString();
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715202), BindingFlags.InvokeMethod, null, this.signerObject, null);
				return result;
			}
			this.ShowLog(StringTable.StringTable.GetString2(1715432));
			this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
			{
				this.providerParam
			});
			this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
			{
				1
			});
			string result2;
			try
			{
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					StringTable.StringTable.GetString2(308618),
					"",
					"",
					"",
					StringTable.StringTable.GetString2(1714898),
					""
				});
				string encryptedKey = this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(309042), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					"",
					d
				}).ToString();
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715202), BindingFlags.InvokeMethod, null, this.signerObject, null);
				result2 = encryptedKey;
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1715464) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace);
				result2 = "";
			}
			return result2;
		}

		public override string GetDecryptSK(string d)
		{
			string result;
			try
			{
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(353972), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					this.providerParam
				});
				this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10944), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					1
				});
				object obj = this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10926), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
				{
					StringTable.StringTable.GetString2(308536),
					"",
					"",
					"",
					StringTable.StringTable.GetString2(1714898),
					""
				});
				if (!StringTable.StringTable.GetString2(69826).Equals(obj.ToString()))
				{
					result = "";
				}
				else
				{
					this.pin = this.GetPin();
					if (!this.VerifyUserPin(this.pin))
					{
						this.pin = "";
						result = "";
					}
					else
					{
						this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(354562), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
						{
							this.pin
						});
						if (!Convert.ToBoolean(obj))
						{
							this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(308626), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
							{
								StringTable.StringTable.GetString2(308536),
								1,
								""
							}).ToString();
						}
						else
						{
							result = "";
							return result;
						}
						this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715490), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
						{
							"",
							StringTable.StringTable.GetString2(11324)
						});
						obj = this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(10426), BindingFlags.InvokeMethod, null, this.signerObject, new object[]
						{
							d
						});
						if (obj.ToString() == StringTable.StringTable.GetString2(69826))
						{
							string decryptedKey = this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(309168), BindingFlags.InvokeMethod, null, this.signerObject, null).ToString();
							this.signerObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715202), BindingFlags.InvokeMethod, null, this.signerObject, null);
							result = decryptedKey;
						}
						else
						{
							result = "";
						}
					}
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, string.Concat(new string[]
				{
					StringTable.StringTable.GetString2(1715520),
					ex.Message,
					Environment.NewLine,
					StringTable.StringTable.GetString2(1714606),
					ex.StackTrace
				}));
				result = "";
			}
			return result;
		}

		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string clsidSetupPath = "";
			if (HttpContext.Current != null)
			{
				clsidSetupPath = HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond.ToString() + StringTable.StringTable.GetString2(143346);
			}
			script.AppendLine(StringTable.StringTable.GetString2(1715546));
			script.AppendLine(StringTable.StringTable.GetString2(1715596));
			script.AppendLine(StringTable.StringTable.GetString2(1717182));
			script.AppendLine(StringTable.StringTable.GetString2(1717642));
			script.AppendLine(StringTable.StringTable.GetString2(1718122));
			script.AppendLine(StringTable.StringTable.GetString2(1718554));
			script.AppendLine(StringTable.StringTable.GetString2(1719116));
			script.AppendLine(StringTable.StringTable.GetString2(1719482));
			script.AppendLine(StringTable.StringTable.GetString2(1719852));
			script.AppendLine(StringTable.StringTable.GetString2(201414));
			script.AppendLine(StringTable.StringTable.GetString2(1720234));
			script.AppendLine(StringTable.StringTable.GetString2(1720640));
			script.AppendLine(StringTable.StringTable.GetString2(1721114));
			script.AppendLine(StringTable.StringTable.GetString2(1721352));
			script.AppendLine(StringTable.StringTable.GetString2(1722606));
			script.AppendLine(StringTable.StringTable.GetString2(1723056));
			script.AppendLine(StringTable.StringTable.GetString2(1724352));
			script.AppendLine(StringTable.StringTable.GetString2(1726258));
			script.AppendLine(StringTable.StringTable.GetString2(1726874));
			script.AppendLine(StringTable.StringTable.GetString2(1728086) + clsidSetupPath + StringTable.StringTable.GetString2(1728220));
			script.AppendLine(StringTable.StringTable.GetString2(1728892));
			return script;
		}

		public override StringBuilder EpClientObj()
		{
			return new StringBuilder
			{
				Length = 0
			}.AppendLine(StringTable.StringTable.GetString2(1729756)).AppendLine(StringTable.StringTable.GetString2(368786)).AppendLine(StringTable.StringTable.GetString2(247480));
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

		public override string CheckCert()
		{
			return StringTable.StringTable.GetString2(11324);
		}

		public override int CheckUserPin(string puk)
		{
			int result;
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1714498)));
				this.deviceObject = Activator.CreateInstance(typeFromCLSID);
				bool pinInvalid = !this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715300), BindingFlags.InvokeMethod, null, this.deviceObject, new object[]
				{
					puk
				}).ToString().Equals(StringTable.StringTable.GetString2(1176904));
				if (pinInvalid)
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
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1729972) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace);
				result = 2;
			}
			return result;
		}

		public override string GetDeviceNum()
		{
			string result;
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(1714498)));
				this.deviceObject = Activator.CreateInstance(typeFromCLSID);
				result = this.deviceObject.GetType().InvokeMember(StringTable.StringTable.GetString2(1715256), BindingFlags.InvokeMethod, null, this.deviceObject, null).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(1730006) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(1714606) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		public override int GetCerType()
		{
			return 1;
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		public static string ReadStoredPin(string puk)
		{
			string result;
			try
			{
				string encryptedPin = CertDeviceProvider.ReadRegistryValue(Registry.CurrentUser, CertDeviceProvider.RegistryPath, puk);
				if (encryptedPin != "")
				{
					result = NorvoBex.ComFunction.Decrypt3DES(encryptedPin, puk.PadRight(8, '0').Substring(0, 8));
				}
				else
				{
					result = "";
				}
			}
			catch (Exception)
			{
				result = "";
			}
			return result;
		}

		public static string ReadRegistryValue(RegistryKey rootkey, string subkeys, string keyname)
		{
			string result = "";
			RegistryKey registryKey = rootkey.OpenSubKey(subkeys, true);
			if (registryKey != null)
			{
				try
				{
					result = registryKey.GetValue(keyname).ToString();
				}
				catch (Exception)
				{
				}
			}
			return result;
		}

		public override int CheckPinLevel()
		{
			return 2;
		}

		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			signInfo.Add(StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920));
			signInfo.Add(StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1730048));
			signInfo.Add(StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1731420));
			return signInfo;
		}
	}
}
