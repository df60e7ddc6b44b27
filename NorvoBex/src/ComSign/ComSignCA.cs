/*
 * Wraps a COM signing device, created from a fixed CLSID, behind the CommonCA contract so callers
 * can read certificate details, sign, verify, encrypt and decrypt. CAInit must run before any
 * method that talks to the device, and CAClose drops it again. Certificate text fetched from the
 * device is split on underscores into certFields, where index 0 is the serial number, index 1 the
 * subject DN and index 3 the certificate content. The subject and encryption strings are cached
 * after their first fetch so later reads skip the device. Server-side verification instead loads
 * an interop assembly from the application's bin folder and drives it through reflection, using a
 * host and port from app settings.
 */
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
	/// <summary>
	/// Each device call is late-bound through InvokeMember on the COM object, so method names and
	/// argument order must match the device's interface exactly; a mismatch only shows up at run
	/// time.
	/// </summary>
	internal class ComSignCA : NorvoBex.CommonCA
	{
		/// <summary>
		/// Filled by the constructor with two string-table entries and handed out unchanged by
		/// GetProgID.
		/// </summary>
		private string[] progIds;

		/// <summary>
		/// Null until CAInit succeeds and again after CAClose; every device call below reads this
		/// field.
		/// </summary>
		private object device;

		/// <summary>
		/// Raw text of the last certificate string fetched from the device, before splitting.
		/// </summary>
		private string certInfo;

		/// <summary>
		/// Shared by all getters and overwritten by each load, so every getter reloads the subject
		/// or encryption certificate right before indexing into it.
		/// </summary>
		private string[] certFields;

		/// <summary>
		/// Cache of the "SD" string; once set, later subject loads split it again instead of
		/// calling the device. CAClose does not clear it.
		/// </summary>
		private string subjectCertInfo;

		/// <summary>
		/// Cache of the "KEY" string, used the same way for the encryption certificate.
		/// </summary>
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

		/// <summary>
		/// Returns 1 when the device object is created, -1 when Activator yields null, and 0 when
		/// an exception is thrown, for example when the CLSID is not registered on the machine.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int iCRLCheck)
		{
			try
			{
				// Looks the COM class up in the registry by CLSID; CreateInstance then starts the
				// component.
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
			// Only the reference is released; cached certificate strings survive, and later device
			// calls fail inside the callers' try blocks, which return their fallback values.
			this.device = null;
		}

		/// <summary>
		/// Expects "SD" or "KEY". On a cache hit it splits the cached string without touching the
		/// device. StringSplitOptions.None keeps empty pieces so positions stay fixed: "A__C"
		/// splits into "A", "" and "C", and index 2 is still C.
		/// </summary>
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
					// InitUsrInfo receives the type first, and GetCertInfoByOid is called without
					// arguments after it, so this order must be kept.
					this.device.GetType().InvokeMember("InitUsrInfo", BindingFlags.InvokeMethod, null, this.device, new object[]
					{
						t
					});
					object certInfoByOid = this.device.GetType().InvokeMember("GetCertInfoByOid", BindingFlags.InvokeMethod, null, this.device, null);
					if (certInfoByOid == null)
					{
						// A null first answer is retried once before the error is shown.
						certInfoByOid = this.device.GetType().InvokeMember("GetCertInfoByOid", BindingFlags.InvokeMethod, null, this.device, null);
						if (certInfoByOid == null || "".Equals(certInfoByOid))
						{
							this.ShowLog("证书信息错误！");
						}
					}
					this.certInfo = certInfoByOid.ToString();
					// Stores the string in the cache for its type; any other type is reported
					// through ShowLog, but its fields are still split below.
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

		/// <summary>
		/// Reports success with 1 without touching the device; device setup happens in CAInit.
		/// </summary>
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

		/// <summary>
		/// Field 0 of the subject string. A string without underscores still yields one piece, so
		/// index 0 always exists once a string is loaded; other errors are logged and give "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string serialNumber;
			try
			{
				this.LoadSubjectFields();
				serialNumber = this.certFields[0];
			}
			catch (Exception ex)
			{
				base.WriteLog(CABase.LogLevel.Error, "获取证书颁发者中序列号时出错。" + ex.Message + Environment.NewLine + "详细：" + ex.StackTrace);
				serialNumber = "";
			}
			return serialNumber;
		}

		/// <summary>
		/// Field 1 holds a comma-separated DN. It is upper-cased before the search, so the returned
		/// organisation is upper case: "CN=Li,O=Acme" becomes "CN=LI,O=ACME" and returns "ACME".
		/// Returns null for an empty DN or no O part, and "" when an exception is thrown.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				this.LoadSubjectFields();
				string subject = this.certFields[1];
				if (!"".Equals(subject))
				{
					foreach (string rdnPart in subject.ToUpper().Split(new char[]
					{
						','
					}))
					{
						// A part without "=" makes index 1 below throw, which sends control to the
						// catch and returns "". A value that contains a second "=" is cut at it.
						string attrName = rdnPart.Split(new char[]
						{
							'='
						})[0];
						string attrValue = rdnPart.Split(new char[]
						{
							'='
						})[1];
						if ("O".Equals(attrName))
						{
							return attrValue;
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
				// Passes the certificate content (field 3) and the selector 16 to the device;
				// GetCertDN makes the same call with 5.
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
				// Same device call as GetCertValidDate, differing only in the second argument.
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
				// Returns the certificate content as it appears in field 3, without further
				// decoding.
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
				// The DN read only feeds the check below; ShowLog does not stop the method, so
				// signing goes ahead even when the DN is empty.
				object certDN = this.device.GetType().InvokeMember("GetCertDN", BindingFlags.InvokeMethod, null, this.device, new object[]
				{
					0
				});
				if (certDN == null || "".Equals(certDN))
				{
					this.ShowLog("证书信息错误！");
				}
				// CMS signing of strData, with an empty string as the first argument; a null
				// result is shown and returned as "".
				object signature = this.device.GetType().InvokeMember("SignMessageCMS", BindingFlags.InvokeMethod, null, this.device, new object[]
				{
					"",
					strData
				});
				string result;
				if (signature == null)
				{
					this.ShowLog("数据签名错误！");
					result = "";
				}
				else
				{
					result = signature.ToString();
				}
				return result;
			}
			catch (Exception ex)
			{
				// The log entry includes the data that was being signed.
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
				// The device answers "0" for a valid signature, which maps to "1" here; any other
				// answer, or an exception, gives "0".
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

		/// <summary>
		/// Chooses the application root from HttpContext under a web host, or from the startup path
		/// in a desktop process, then loads bin/ep_net_interop.dll from it. A load failure is
		/// rethrown as AlvorioCAException without the original error.
		/// </summary>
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
			Type interopType = assembly.GetType("AlvorioInterop.cs2JS");
			if (interopType == null)
			{
				throw new AlvorioCAException(0, "创建实例时出错。", null);
			}
			return interopType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string strData2, string strData1, string strSignature)
		{
			try
			{
				Type interopType = this.LoadInteropType();
				object verifier = Activator.CreateInstance(interopType);
				MethodInfo method = interopType.GetMethod("InitSignatureOcx");
				if (method == null)
				{
					throw new AlvorioCAException(0, "创建实例时出错。", null);
				}
				// The setting is "host:port". For example "signhost:9000" splits into "signhost"
				// and "9000", and the port is parsed with Convert.ToInt32. A missing setting or
				// port throws an exception that neither catch below handles.
				string[] serverParts = ConfigurationManager.AppSettings["QH_CNVALIDCA"].Split(new char[]
				{
					':'
				});
				object[] args = new object[]
				{
					serverParts[0],
					Convert.ToInt32(serverParts[1]),
					"CN=TEST_CA",
					30
				};
				// Only when initialisation returns 0 is SetRevokeFlag called with "1"; any other
				// return skips that call and verification still runs.
				if (Convert.ToInt32(method.Invoke(verifier, args)) == 0)
				{
					method = interopType.GetMethod("SetRevokeFlag");
					if (method == null)
					{
						throw new AlvorioCAException(0, "创建实例时出错。", null);
					}
					args = new object[]
					{
						"1"
					};
					method.Invoke(verifier, args);
				}
				method = interopType.GetMethod("UniCheckP7Signature");
				args = new object[]
				{
					strSignature
				};
				if (method == null)
				{
					throw new AlvorioCAException(0, "创建实例时出错。", null);
				}
				string result;
				// A non-null result from UniCheckP7Signature maps to "0", and a null result to
				// "1".
				if (method.Invoke(verifier, args) != null)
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
				// Field 3 of the encryption ("KEY") certificate, which is loaded separately from
				// the subject certificate.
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
			// strBinkey is treated as a file path. If the file exists, its PEM text, with the
			// BEGIN and END markers removed, is the recipient certificate, and the method returns
			// from inside that branch.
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
				// Without that file, data is encrypted to the device's own encryption certificate.
				this.LoadEncryptFields();
				string encryptCert = this.certFields[3];
				result = this.device.GetType().InvokeMember("PkcsEncrypt", BindingFlags.InvokeMethod, null, this.device, new object[]
				{
					encryptCert,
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
				string encryptCert = this.certFields[3];
				// The device decrypts from the ciphertext alone; the load before it runs
				// InitUsrInfo with "KEY" on the first call and reuses the cache afterwards.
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
			// Two script variants chosen by UseCustomLayOut; several string-table entries appear
			// in both, in the same relative order.
			StringBuilder script = new StringBuilder();
			bool useCustomLayOut = this.UseCustomLayOut;
			if (useCustomLayOut)
			{
				script.AppendLine(StringTable.StringTable.GetString2(199042));
				script.AppendLine(StringTable.StringTable.GetString2(744788));
				script.AppendLine(StringTable.StringTable.GetString2(745002));
				script.AppendLine(StringTable.StringTable.GetString2(745458));
				script.AppendLine(StringTable.StringTable.GetString2(745582));
				script.AppendLine(StringTable.StringTable.GetString2(745714));
				script.AppendLine(StringTable.StringTable.GetString2(939300));
				script.AppendLine(StringTable.StringTable.GetString2(746458));
				script.AppendLine(StringTable.StringTable.GetString2(746714));
				script.AppendLine(StringTable.StringTable.GetString2(746970));
				script.AppendLine(StringTable.StringTable.GetString2(398994));
				script.AppendLine(StringTable.StringTable.GetString2(747274));
				script.AppendLine(StringTable.StringTable.GetString2(747654));
				script.AppendLine(StringTable.StringTable.GetString2(747996));
				script.AppendLine(StringTable.StringTable.GetString2(748378));
				script.AppendLine(StringTable.StringTable.GetString2(748780));
				script.AppendLine(StringTable.StringTable.GetString2(749290));
				script.AppendLine(StringTable.StringTable.GetString2(940056));
				script.AppendLine(StringTable.StringTable.GetString2(749732));
			}
			else
			{
				script.AppendLine(StringTable.StringTable.GetString2(199042));
				script.AppendLine(StringTable.StringTable.GetString2(940516));
				script.AppendLine(StringTable.StringTable.GetString2(940740));
				script.AppendLine(StringTable.StringTable.GetString2(745458));
				script.AppendLine(StringTable.StringTable.GetString2(745582));
				script.AppendLine(StringTable.StringTable.GetString2(750756));
				script.AppendLine(StringTable.StringTable.GetString2(941746));
				script.AppendLine(StringTable.StringTable.GetString2(751664));
				script.AppendLine(StringTable.StringTable.GetString2(752012));
				script.AppendLine(StringTable.StringTable.GetString2(942598));
				script.AppendLine(StringTable.StringTable.GetString2(752758));
				script.AppendLine(StringTable.StringTable.GetString2(942960));
				script.AppendLine(StringTable.StringTable.GetString2(943424));
				script.AppendLine(StringTable.StringTable.GetString2(753922));
				script.AppendLine(StringTable.StringTable.GetString2(748378));
				script.AppendLine(StringTable.StringTable.GetString2(748780));
				script.AppendLine(StringTable.StringTable.GetString2(749290));
				script.AppendLine(StringTable.StringTable.GetString2(940056));
				script.AppendLine(StringTable.StringTable.GetString2(749732));
			}
			return script;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Builds the client-side object markup from four string-table entries.
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.StringTable.GetString2(754448));
			html.AppendLine(StringTable.StringTable.GetString2(754666));
			html.AppendLine(StringTable.StringTable.GetString2(754878));
			html.AppendLine(StringTable.StringTable.GetString2(943816));
			return html;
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
			// Returns the constant 2 without looking at strPin.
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
			// Returns a new dictionary with the same three fixed entries on every call, so callers
			// may change it freely.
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
