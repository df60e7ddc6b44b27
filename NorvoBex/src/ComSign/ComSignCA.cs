using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Configuration;
using System.Management;
using System.Diagnostics;
using NorvoBex;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using EpSignature;
using System.Windows.Forms;
using System.Web;
using CaContracts;


namespace ComSign
{
	internal class ComSignCA : NorvoBex.CommonCA
	{
		private string[] progIds;

		private object device;

		private string certInfo;

		private string[] certFields;

		private string subjectCertInfo;

		private string encryptCertInfo;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 97;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int iCRLCheck)
		{
			try
			{
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid("c9f4c382-459d-11d5-b4de-006008c0ce3c"));
				this.device = Activator.CreateInstance(typeFromCLSID);
				if (this.device == null)
				{
					this.ShowLog("创建设备失败！");
					return -1;
				}
				return 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "初始化ca时报错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			this.device = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InvokeCertProperty(string t)
		{
			if ("SD".Equals(t) && this.subjectCertInfo != null)
			{
				this.certFields = this.subjectCertInfo.Split(new string[]
				{
					"_"
				}, StringSplitOptions.None);
			}
			else
			{
				if ("KEY".Equals(t) && this.encryptCertInfo != null)
				{
					this.certFields = this.encryptCertInfo.Split(new string[]
					{
						"_"
					}, StringSplitOptions.None);
				}
				else
				{
					this.certInfo = "";
					this.device.GetType().InvokeMember("InitUsrInfo", BindingFlags.InvokeMethod, null, this.device, new object[]
					{
						t
					});
					object obj = this.device.GetType().InvokeMember("GetCertInfoByOid", BindingFlags.InvokeMethod, null, this.device, null);
					if (obj == null)
					{
						obj = this.device.GetType().InvokeMember("GetCertInfoByOid", BindingFlags.InvokeMethod, null, this.device, null);
						if (obj == null || "".Equals(obj))
						{
							this.ShowLog("证书信息错误！");
						}
					}
					this.certInfo = obj.ToString();
					if (t.Equals("SD"))
					{
						this.subjectCertInfo = this.certInfo;
					}
					else
					{
						if (t.Equals("KEY"))
						{
							this.encryptCertInfo = this.certInfo;
						}
						else
						{
							this.ShowLog("不支持的类型：");
						}
					}
					this.certFields = this.certInfo.Split(new string[]
					{
						"_"
					}, StringSplitOptions.None);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadSubjectFields()
		{
			this.InvokeCertProperty("SD");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadEncryptFields()
		{
			this.InvokeCertProperty("KEY");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int sCa, string sIp, string sPort)
		{
			try
			{
				return 1;
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "初始化证书时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
			}
			return 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string text;
			try
			{
				this.LoadSubjectFields();
				text = this.certFields[0];
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "获取证书颁发者中序列号时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
				text = "";
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				this.LoadSubjectFields();
				string text = this.certFields[1];
				if (!"".Equals(text))
				{
					foreach (string str in text.ToUpper().Split(new char[]
					{
						','
					}))
					{
						string text2 = str.Split(new char[]
						{
							'='
						})[0];
						string text3 = str.Split(new char[]
						{
							'='
						})[1];
						if ("O".Equals(text2))
						{
							return text3;
						}
					}
				}
				return null;
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "获取证书使用者中单位名称时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
				return "";
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				this.LoadSubjectFields();
				result = this.device.GetType().InvokeMember("GetCertTime", BindingFlags.InvokeMethod, null, this.device, new object[]
				{
					this.certFields[3],
					16
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "获取证书有效期时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string dnStr)
		{
			string result;
			try
			{
				this.LoadSubjectFields();
				result = this.device.GetType().InvokeMember("GetCertTime", BindingFlags.InvokeMethod, null, this.device, new object[]
				{
					this.certFields[3],
					5
				}).ToString();
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "获取证书DN时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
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
				this.LoadSubjectFields();
				result = this.certFields[3];
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "获取证书中context时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string strData, short alg)
		{
			try
			{
				object obj = this.device.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, this.device, new object[]
				{
					0
				});
				if (obj == null || "".Equals(obj))
				{
					this.ShowLog("证书信息错误！");
				}
				object obj2 = this.device.GetType().InvokeMember("SignMessageCMS", BindingFlags.InvokeMethod, null, this.device, new object[]
				{
					"",
					strData
				});
				string result;
				if (obj2 == null)
				{
					this.ShowLog("数据签名错误！");
					result = "";
				}
				else
				{
					result = obj2.ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "签名时发生错误。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace + Environment.NewLine + "参数：" + strData);
			}
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string strData2, string strData1, string strSignature, short alg1, string strCertificate, short alg2, short type)
		{
			string result;
			try
			{
				if (this.device.GetType().InvokeMember("VerifyMessageCMS", BindingFlags.InvokeMethod, null, this.device, new object[]
				{
					strSignature,
					strData2
				}).ToString() == "0")
				{
					result = "1";
				}
				else
				{
					result = "0";
				}
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "验证签名时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
				result = "0";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private Type LoadInteropType()
		{
			String appRoot = "";

			if (HttpContext.Current != null)
			{
				appRoot = HttpContext.Current.Server.MapPath("/");
			}
			else
			{
                appRoot = Application.StartupPath;
			}

			Assembly assembly;
			try
			{
                assembly = Assembly.LoadFile(appRoot + "/bin/ep_net_interop.dll");
			}
			catch
			{
				throw new AlvorioCAException(0, "加载COM组件dll文件出错。", null);
			}
			Type type = assembly.GetType("AlvorioInterop.cs2JS");
			if (type == null)
			{
				throw new AlvorioCAException(0, "创建实例时出错。", null);
			}
			return type;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string strData2, string strData1, string strSignature)
		{
			try
			{
				Type type = this.LoadInteropType();
				object obj = Activator.CreateInstance(type);
				MethodInfo method = type.GetMethod("InitSignatureOcx");
				if (method == null)
				{
					throw new AlvorioCAException(0, "创建实例时出错。", null);
				}
				string[] array = ConfigurationManager.AppSettings["QH_CNVALIDCA"].Split(new char[]
				{
					':'
				});
				object[] array2 = new object[]
				{
					array[0],
					Convert.ToInt32(array[1]),
					"CN=TEST_CA",
					30
				};
				if (Convert.ToInt32(method.Invoke(obj, array2)) == 0)
				{
					method = type.GetMethod("SetRevokeFlag");
					if (method == null)
					{
						throw new AlvorioCAException(0, "创建实例时出错。", null);
					}
					array2 = new object[]
					{
						"1"
					};
					method.Invoke(obj, array2);
				}
				method = type.GetMethod("UniCheckP7Signature");
				array2 = new object[]
				{
					strSignature
				};
				if (method == null)
				{
					throw new AlvorioCAException(0, "创建实例时出错。", null);
				}
				string result;
				if (method.Invoke(obj, array2) != null)
				{
					result = "0";
				}
				else
				{
					result = "1";
				}
				return result;
			}
			catch (TargetInvocationException ex)
			{
				throw new AlvorioCAException(0, "验签时出错。" + ex.InnerException.Message, null);
			}
			catch (COMException ex2)
			{
				throw new AlvorioCAException(0, "验签时出错。" + ex2.Message, null);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				this.LoadEncryptFields();
				result = this.certFields[3];
			}
			catch (Exception ex)
			{
				this.WriteLog(NorvoBex.CABase.LogLevel.Error, "获取加密证书时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string strData, string strBinkey)
		{
			string result = "";
			if (File.Exists(strBinkey))
			{
				string strCertificate = File.ReadAllText(strBinkey).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "");
				try
				{
					result = this.device.GetType().InvokeMember("PkcsEncrypt", BindingFlags.InvokeMethod, null, this.device, new object[]
					{
						strCertificate,
						strData
					}).ToString();
					return result;
				}
				catch (Exception ex)
				{
					this.WriteLog(NorvoBex.CABase.LogLevel.Error, "对数据加密时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
					return "";
				}
			}
			try
			{
				this.LoadEncryptFields();
				string text = this.certFields[3];
				result = this.device.GetType().InvokeMember("PkcsEncrypt", BindingFlags.InvokeMethod, null, this.device, new object[]
				{
					text,
					strData
				}).ToString();
			}
			catch (Exception ex2)
			{
				this.WriteLog(NorvoBex.CABase.LogLevel.Error, "对数据加密时出错。" + ex2.Message + Environment.NewLine + "详细：" + ex2.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string strEncData)
		{
			string result;
			try
			{
				this.LoadEncryptFields();
				string text = this.certFields[3];
				result = this.device.GetType().InvokeMember("PkcsDecrypt", BindingFlags.InvokeMethod, null, this.device, new object[]
				{
					strEncData
				}).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(NorvoBex.CABase.LogLevel.Error, "对数据解密时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			bool useCustomLayOut = this.UseCustomLayOut;
			if (useCustomLayOut)
			{
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(199042));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(744788));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(745002));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(745458));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(745582));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(745714));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(939300));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(746458));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(746714));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(746970));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(398994));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(747274));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(747654));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(747996));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(748378));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(748780));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(749290));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(940056));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(749732));
			}
			else
			{
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(199042));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(940516));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(940740));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(745458));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(745582));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(750756));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(941746));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(751664));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(752012));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(942598));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(752758));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(942960));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(943424));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(753922));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(748378));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(748780));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(749290));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(940056));
				stringBuilder.AppendLine(StringTable.StringTable.GetString2(749732));
			}
			return stringBuilder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(754448));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(754666));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(754878));
			stringBuilder.AppendLine(StringTable.StringTable.GetString2(943816));
			return stringBuilder;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return "WIN";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string strPin)
		{
			return 2;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{
					"Gxi3Oe",
					"<SIGN_INFO_VALUE_1>"
				},
				{
					"ZCEIDr",
					"<SIGN_INFO_VALUE_2>"
				},
				{
					"CN5qH0",
					"<SIGN_INFO_VALUE_3>"
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComSignCA()
		{
			this.progIds = new string[]
			{
				StringTable.StringTable.GetString2(277736),
				StringTable.StringTable.GetString2(761254)
			};
		}
	}
}
