/*
 * Adapts a COM certificate-token component to the NorvoBex.CommonCA contract, calling its methods
 * late-bound by name through reflection. CAInit creates the COM instance from a fixed CLSID.
 * CertInit then detects the token and stores its card unique ID, and the certificate getters,
 * signing and envelope methods reuse that shared instance and ID; CAClose clears both. Most
 * failures are logged through WriteLog and turned into an empty string or a failure code rather
 * than thrown. Some methods host ActiveX wrapper controls in a temporary Form, and others emit
 * client-side script and markup built partly from the string table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Configuration;
using System.IO;
using NorvoBex;

namespace CertificateBridge26
{
	internal class CaCertAdapter2 : NorvoBex.CommonCA
	{
		public CaCertAdapter2()
		{
			
			// Fills the two-entry array that GetProgID hands back unchanged.
			string[] names = new string[]{"",""};
			names[0] = ("");
			names[1] = ("");
			this.progIds = names;
			
		}
		
		/// <summary>
		/// Late-bound COM instance shared by every token call; it is null before CAInit and after
		/// CAClose, so calls made then throw inside their try blocks and take the logged failure
		/// path.
		/// </summary>
		private object caObject;
		/// <summary>
		/// Card unique ID captured by CertInit and passed as the first argument to GetSubjectInfo
		/// and SignatureEncode, so CertInit must run before those getters or signing.
		/// </summary>
		private string cardId;
		private string[] progIds;
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{	
			// Fixed type code for this adapter, returned as-is.
			return 155;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int mode)
		{	
			int result;
			try
			{
				// Resolves the COM class by CLSID rather than ProgID, so the component must be
				// registered on the machine; if it is not, creation fails and the method returns
				// 0.
				Type typeFromProgID = Type.GetTypeFromCLSID(new Guid("3FBF4BBD-7DDC-4BBC-9367-9D9706CE8543"));
				this.caObject = Activator.CreateInstance(typeFromProgID);
				result = 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "初始化函数方法出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
				result = 0;
			}
			return result;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{	
			return this.progIds;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			this.caObject = null;
			this.cardId = null;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int index, string container, string option)
		{
			int result;
			try
			{
				// Selects the token type before the card ID is read; the returned value is
				// converted to a string but not kept, so only an exception here counts as failure.
				this.caObject.GetType().InvokeMember("DetectToken", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					"RSA_HT_OF_CHZ_3"
				}).ToString();
				// Stores the card ID for later calls; if this throws, cardId keeps its previous
				// value and the method returns 0.
				this.cardId = this.caObject.GetType().InvokeMember("CardUniqueID", BindingFlags.InvokeMethod, null, this.caObject, null).ToString();
				result = 1;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "初始化证书出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
				result = 0;
			}
			return result;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// The subject-info getters differ only in the selector passed with cardId (5
				// here); any exception is logged and an empty string is returned.
				return this.caObject.GetType().InvokeMember("GetSubjectInfo", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					this.cardId,
					5
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "获取证书序列号出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
			}
			return "";
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				// Fetches the subject info as an '@'-separated string whose field position depends
				// on the provider.
				string subjectInfo = this.caObject.GetType().InvokeMember("GetSubjectInfo", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					this.cardId,
					2
				}).ToString();
				// The version check is case-insensitive because of ToUpper. For example, with
				// "a@b@c" an "SDA" provider gets "c" (index 2) and any other provider gets "b"
				// (index 1). Too few fields raises IndexOutOfRangeException, which is logged and
				// yields "".
				if (this.caObject.GetType().InvokeMember("GetProviderVersion", BindingFlags.InvokeMethod, null, this.caObject, null).ToString().ToUpper().Contains("SDA"))
				{
					return subjectInfo.Split(new char[]{'@'})[2];
				}
				return subjectInfo.Split(new char[]{'@'})[1];
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "获取证书单位名称出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
			}
			return "";
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				// Same call as the other getters with selector 4.
				return this.caObject.GetType().InvokeMember("GetSubjectInfo", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					this.cardId,
					4
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "获取证书有效期出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
			}
			return "";
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string container)
		{
			try
			{
				// The container argument is ignored; the DN comes from the stored cardId with
				// selector 1.
				return this.caObject.GetType().InvokeMember("GetSubjectInfo", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					this.cardId,
					1
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "获取证书DN出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
			}
			return "";
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				// Returns the card ID from CertInit, or null if CertInit never succeeded or
				// CAClose has run.
				return this.cardId;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "获取证书context出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
			}
			return "";
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short signType)
		{
			string result;
			try
			{
				// Signs data with the stored card ID; signType is not passed on, and the fixed
				// trailing arguments 0 and 1 go to the COM method as given.
				result = this.caObject.GetType().InvokeMember("SignatureEncode", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					data,
					this.cardId,
					0,
					1
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "进行普通签名出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace + "， 签名数据为：" + data);
				result = "";
			}
			return result;
		}

		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string signature, string certId, short certType, string dataLength, short flag1, short flag2)
		{
			string result;
			try
			{
				// Convert.ToBoolean accepts a boolean or a "True"/"False" string from the COM
				// call; any other value throws and lands in the catch.
				bool verified = Convert.ToBoolean(this.caObject.GetType().InvokeMember("VerifySignature", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					data,
					certId,
					0
				}));
				// Maps the boolean to one of two string-table entries, and the catch uses the same
				// entry as the false branch.
				result = (verified ? StringTable.StringTable.GetString2(11324) : StringTable.StringTable.GetString2(69826));
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "验证签名出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace + "， 签名数据为：" + data + "，签名结果为：" + signature + "，证书ID为：" + certId);
				result = StringTable.StringTable.GetString2(69826);
			}
			return result;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string signature, string certId)
		{
			string result;
			try
			{
				// Creates the COM instance on demand, so this method works without a prior CAInit.
				if (this.caObject == null)
				{
					Type typeFromProgID = Type.GetTypeFromCLSID(new Guid("3FBF4BBD-7DDC-4BBC-9367-9D9706CE8543"));
					this.caObject = Activator.CreateInstance(typeFromProgID);
				}
				// Token type comes from the TCSYKeyType app setting, falling back to the same
				// literal that CertInit uses when the setting is missing or empty.
				string keyType = ConfigurationManager.AppSettings.Get("TCSYKeyType");
				if (string.IsNullOrEmpty(keyType))
				{
					keyType = "RSA_HT_OF_CHZ_3";
				}
				this.caObject.GetType().InvokeMember("DetectToken", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					keyType
				});
				object verifyResult = this.caObject.GetType().InvokeMember("VerifySignature", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					data,
					certId,
					0
				});
				// An empty result string skips Convert.ToBoolean and takes the same entry as the
				// catch branch.
				if (!string.IsNullOrEmpty(verifyResult.ToString()))
				{
					result = ((Convert.ToBoolean(verifyResult) == true) ? StringTable.StringTable.GetString2(69826) : StringTable.StringTable.GetString2(11324));
				}
				else
				{
					result = StringTable.StringTable.GetString2(11324);
				}
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "验证签名出错" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
				result = StringTable.StringTable.GetString2(11324);
			}
			return result;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				// Returns the exchange container value straight from the COM call, or "" on
				// failure.
				return this.caObject.GetType().InvokeMember("GetExchangeContainer", BindingFlags.InvokeMethod, null, this.caObject, null).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "获取证书号出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
			}
			return "";
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string certFile)
		{
			string result;
			// File.Exists returns false for null or missing paths, so those cases fall through to
			// the container-based branch below.
			if (File.Exists(certFile))
			{
				this.ShowLog("证书文件存在，从文件名里读取");
				// Strips the PEM header and footer, then every line ending, leaving bare base64.
				// "\r\n" goes first and stray "\n" or "\r" after, so files with Windows, Unix or
				// lone-CR endings all reduce to one line, e.g. "-----BEGIN
				// CERTIFICATE-----\nMIIB\n-----END CERTIFICATE-----" becomes "MIIB".
				string certBase64 = File.ReadAllText(certFile).Replace("-----BEGIN CERTIFICATE-----", "").Replace("-----END CERTIFICATE-----", "").Replace("\r\n", "");
				certBase64 = certBase64.Replace("\n", "");
				certBase64 = certBase64.Replace("\r", "");
				try
				{
					result = this.caObject.GetType().InvokeMember("EnvelopeEncode", BindingFlags.InvokeMethod, null, this.caObject, new object[]
					{
						data,
						certBase64,
						0
					}).ToString();
					return result;
				}
				catch (Exception ex)
				{
					WriteLog(CABase.LogLevel.Error, "获取加密对称密钥出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
					result = "";
					return result;
				}
			}
			this.ShowLog("证书文件不存在，直接调用输出证书函数，读取证书");
			try
			{
				// Without a certificate file, the exchange container value from the token is used
				// as the recipient certificate for the envelope.
				string exchangeCert = this.caObject.GetType().InvokeMember("GetExchangeContainer", BindingFlags.InvokeMethod, null, this.caObject, null).ToString();
				result = this.caObject.GetType().InvokeMember("EnvelopeEncode", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					data,
					exchangeCert,
					0
				}).ToString();
			}
			catch (Exception ex2)
			{
				WriteLog(CABase.LogLevel.Error, "获取加密对称密钥出错：" + ex2.Message + Environment.NewLine + "错误栈：" + ex2.StackTrace);
				result = "";
			}
			return result;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string data)
		{
			try
			{
				// Opens an envelope produced by EnvelopeEncode on the inserted token; failures
				// return "".
				return this.caObject.GetType().InvokeMember("EnvelopeDecode", BindingFlags.InvokeMethod, null, this.caObject, new object[]
				{
					data,
					0
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "获取解密加密对称密钥出错：" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
			}
			return "";
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder script = new StringBuilder();
			string keyType = ConfigurationManager.AppSettings.Get("TCSYKeyType");
			if (string.IsNullOrEmpty(keyType))
			{
				keyType = "RSA_HT_OF_CHZ_3";
			}
			// Emits JavaScript globals, using the configured key type, for the page-side client
			// code.
			script.AppendLine("var CertType = \"" + keyType + "\";");
			script.AppendLine("var CertContainer = \"\";");
			script.AppendLine("var CertObjID = \"objTpsClient\";");
			script.AppendLine("var CurrentCert = null;");
			script.AppendLine("var CertMatch = new Array();");
			// The $(document).ready call means the page must provide a jQuery-style $. It injects
			// a hidden 0x0 object element with the same CLSID as CAInit, with id and name set to
			// the key type.
			script.AppendLine("$(document).ready(function(){ $(\"body\").append('<object id=\"" + keyType + "\" name=\"" + keyType + "\" classid=\"CLSID:3FBF4BBD-7DDC-4BBC-9367-9D9706CE8543\" width=\"0\" height=\"0\"></object>'); });");
			script.AppendLine("function InitOCX() {");
			script.AppendLine("return;try {");
			// The remaining lines concatenate string-table entries, two of them spliced around the
			// key type.
			script.AppendLine(StringTable.StringTable.GetString2(1452956) + keyType + "\" name=\"" + keyType + StringTable.StringTable.GetString2(1601682));
			script.AppendLine(StringTable.StringTable.GetString2(268398));
			script.AppendLine(StringTable.StringTable.GetString2(122220));
			script.AppendLine(StringTable.StringTable.GetString2(1664346));
			script.AppendLine(StringTable.StringTable.GetString2(1664678));
			script.AppendLine(StringTable.StringTable.GetString2(1034834) + keyType + StringTable.StringTable.GetString2(1665062));
			script.AppendLine(StringTable.StringTable.GetString2(1087586));
			script.AppendLine(StringTable.StringTable.GetString2(1665314));
			return script;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			// Opens a script block bound to the OnEvent event of an element with id
			// "emedresigner"; its body comes from the string table.
			html.AppendLine("<script language='javascript' for=\"emedresigner\" event=\"OnEvent(EventID, MsgID, wParam, lParam, Reserved )\">");
			html.AppendLine(StringTable.StringTable.GetString2(1665612));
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
		public override int CheckUserPin(string userPin)
		{
			
			AxIWEBOALib.AxDocEdit axDocEdit = null;
			Form form = null;
			int result;
			
			try
			{
				// The ActiveX wrapper is placed on a Form between BeginInit and EndInit so it is
				// sited and its control is created before use.
				axDocEdit = new AxIWEBOALib.AxDocEdit();
				form = new Form();
				axDocEdit.BeginInit();
				form.Controls.Add(axDocEdit);
				axDocEdit.EndInit();
				// Only a return of 1 from the control counts as a valid PIN. Any other value gives
				// 0, and an exception gives 2, letting callers tell a wrong PIN from a failed
				// check.
				if (axDocEdit.CheckUserPin(19, userPin, "") == 1)
				{
					result = 1;
				}
				else
				{
					result = 0;
				}
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "检查证书的Pin出错:" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
				result = 2;
			}
			finally
			{				
				// The temporary form is closed and the control disposed on every path, including
				// after an exception.
				if (form!= null)
				{
					form.Close();
				}
				if (axDocEdit != null)
				{
					axDocEdit.Dispose();
				}
			}
			return result;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}
		


		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			Form form = null;
			string result;
			
			try
			{
				axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				axOcxToChen.BeginInit();
				form = new Form();
				form.Controls.Add(axOcxToChen);
				axOcxToChen.EndInit();
				// Reads the serial with argument 4 and turns null into "", so callers never get
				// null on success.
				string deviceNum = axOcxToChen.ReadSerial(4);
				axOcxToChen.Dispose();
				if (deviceNum == null)
				{
					deviceNum = "";
				}
				result = deviceNum;
			}
			catch (Exception ex)
			{
				// Unlike most methods here, the error is logged and then rethrown, so callers see
				// the exception.
				WriteLog(CABase.LogLevel.Error, "获取设备编号出错" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
				throw ex;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				if (axOcxToChen != null)
				{
					axOcxToChen.Dispose();
				}
			}
			return result;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNumWithLic(string license)
		{
			AxOCXTOCHENLib.AxOcxToChen axOcxToChen = null;
			Form form = null;
			string result;
			try
			{
				axOcxToChen = new AxOCXTOCHENLib.AxOcxToChen();
				axOcxToChen.BeginInit();
				form = new Form();
				form.Controls.Add(axOcxToChen);
				axOcxToChen.EndInit();
				// Registers the supplied license with the control before the serial is read;
				// otherwise it matches GetDeviceNum.
				axOcxToChen.XSAddAboutLicense(license);
				string text = axOcxToChen.ReadSerial(4);
				axOcxToChen.Dispose();
				if (text == null)
				{
					text = "";
				}
				result = text;
			}
			catch (Exception ex)
			{
				WriteLog(CABase.LogLevel.Error, "获取设备编号出错" + ex.Message + Environment.NewLine + "错误栈：" + ex.StackTrace);
				throw ex;
			}
			finally
			{
				if (form != null)
				{
					form.Close();
				}
				if (axOcxToChen != null)
				{
					axOcxToChen.Dispose();
				}
			}
			return result;
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Builds a new dictionary on each call, so callers can change it without affecting
			// later calls.
			return new Dictionary<string, string>
			{
				{
					"CAServerIp",
					"127.0.0.1"
				},
				{
					"CAServerPort",
					"8000"
				},
				{
					"PingInterval",
					"5"
				}
			};
		}
		
		
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckPinLevel()
		{
			// Fixed PIN level returned as-is.
			return 9;
		}
		
	}
}
