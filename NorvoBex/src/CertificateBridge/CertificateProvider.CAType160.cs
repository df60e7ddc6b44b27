/*
 * Wraps a late-bound signing COM object behind the CertificateProviderBase contract for CA type
 * 160. CAInit creates the object from a CLSID and stores it in signServer, and every certificate,
 * signing and encryption method calls its members by name through reflection. CAInit must
 * therefore run before those methods, and CAClose drops the reference again. Most wrappers catch
 * any failure, write the message and stack trace to the log, and return an empty string or the
 * failure table entry instead of throwing. The EpClient methods build fixed page-script text,
 * taking parts from configuration and the string table.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using static NorvoBex.CABase;
using NorvoBex.NMDCA;
using AxOCXTOCHENLib;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using U7E1eRi3VI8psEWMEK;
using Y06ZukjDxyiDQNNJxLn;

namespace CertificateBridge
{
	/// <summary>
	/// Each public wrapper turns a COM failure, or a null signServer before CAInit or after
	/// CAClose, into a logged failure result. GetCertificateData and GetSignCertificate are the
	/// exceptions and let errors reach their caller.
	/// </summary>
	internal class CertificateProvider : CertificateProviderBase
	{
		/// <summary>
		/// The COM instance from CAInit. It is null before initialisation and after CAClose, and
		/// each InvokeMember call on it then throws, which the calling wrapper catches.
		/// </summary>
		private object signServer;
		/// <summary>
		/// Set to two empty strings by the constructor and handed out as the same array instance by
		/// GetProgID.
		/// </summary>
		private string[] progIds;

		// 返回 CA 类型
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 160;
		}

		// 初始化签名服务 COM 对象，返回 1 表示成功，0 表示失败
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int d)
		{
			try
			{
				// Both the GUID parse and instance creation sit inside the try, so a bad CLSID
				// string or an unregistered class both end in the logged 0 result.
				Type typeFromCLSID = Type.GetTypeFromCLSID(new Guid(StringTable.o7oUlc1uaB(11750)));
				this.signServer = Activator.CreateInstance(typeFromCLSID);
				return 1;
			}
			catch (Exception ex)
			{
				// The log entry joins the exception message, a newline, a table prefix and the
				// stack trace. The other wrappers use the same layout.
				this.WriteLog(LogLevel.Fail, "初始化失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				return 0;
			}
		}

		// 获取 ProgID 列表
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		// 关闭连接，释放资源
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			this.signServer = null;
		}

		// 修改访问密码，返回 1 表示成功
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int d, string e, string i)
		{
			try
			{
				// Whatever arguments are passed, SetAccessPass always receives the fixed string
				// "CTR".
				string text = "CTR";
				this.signServer.GetType().InvokeMember(
					"SetAccessPass",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					this.signServer,
					new object[] { text });
				return 1;
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "修改访问密码失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				return 0;
			}
		}

		// 当前证书 CertId
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetCertificateData()
		{
			// There is no catch here, so a COM error or a null result (ToString on null) throws to
			// the caller. Most callers wrap this call in their own try.
			return this.signServer.GetType().InvokeMember(
				"GetCurrUserCertId",
				System.Reflection.BindingFlags.InvokeMethod,
				null,
				this.signServer,
				new object[0]).ToString();
		}

		// 获取当前证书的公钥
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSignCertificate()
		{
			// Like GetCertificateData, this throws on failure. GetCertEncrypt and the second
			// branch of GetEncryptSK catch it.
			return this.signServer.GetType().InvokeMember(
				"ExportPublicKey",
				System.Reflection.BindingFlags.InvokeMethod,
				null,
				this.signServer,
				new object[0]).ToString();
		}

		// 获取证书序列号
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				// This runs two COM calls: it first fetches the current cert id, then asks
				// GetSubjectInfo for item selector 5 of that id. A failure in either call gives
				// "".
				result = this.signServer.GetType().InvokeMember(
					"GetSubjectInfo",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					this.signServer,
					new object[] { this.GetCertificateData(), 5 }).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "获取证书的序列号失败～" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		// 获取证书所属单位
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				return this.signServer.GetType().InvokeMember(
					"GetSubjectOrgName",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					this.signServer,
					new object[0]).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "获取证书所属单位失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				return "";
			}
		}

		// 获取当前证书失效时间
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				// The same GetSubjectInfo call as GetCertSN, with selector 4. Only the text before
				// the first space is kept, so a result "A B" returns "A", and a result with no
				// space is returned whole.
				result = this.signServer.GetType().InvokeMember(
					"GetSubjectInfo",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					this.signServer,
					new object[] { this.GetCertificateData(), 4 }).ToString().Split(new char[] { ' ' })[0];
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "获取证书失效时间失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		// 获取证书DN
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string d)
		{
			string result;
			try
			{
				// The d argument is not passed on; the DN comes from GetSubjectInfo with selector
				// 1 for the current cert id.
				result = this.signServer.GetType().InvokeMember(
					"GetSubjectInfo",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					this.signServer,
					new object[] { this.GetCertificateData(), 1 }).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "获取证书DN失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		// 获取证书内容
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				return this.GetCertificateData();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "获取证书内容失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				return "";
			}
		}

		// 数字签名
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string d, short e)
		{
			string result;
			try
			{
				// Signs d with the current cert id, passing the fixed trailing arguments 0 and 1,
				// and returns the COM result as text.
				result = this.signServer.GetType().InvokeMember(
					"SignDataBase64",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					this.signServer,
					new object[] { d, this.GetCertificateData(), 0, 1 }).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "签名失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		// 验证签名
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string d, string e, string i, short o, string p, short @as, short bq)
		{
			string result;
			try
			{
				// Only d and i are forwarded to the COM verify call, with a fixed 0.
				result = this.signServer.GetType().InvokeMember(
					"VerifySignDataBase64",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					this.signServer,
					new object[] { d, i, 0 }).ToString();
				// The comparison is exact and case-sensitive, so any other text, including "True",
				// maps to the failure entry, as an exception does.
				if (result == "true")
					return StringTable.o7oUlc1uaB(4274);
				return StringTable.o7oUlc1uaB(1326);
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "验证失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				return StringTable.o7oUlc1uaB(1326);
			}
		}

		// 服务器验证
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string d, string e, string i)
		{
			// Always reports the same failure entry that DataVerify uses, without calling the COM
			// object.
			return StringTable.o7oUlc1uaB(1326);
		}

		// 获取公钥
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				return this.GetSignCertificate();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "获取公钥失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				return "";
			}
		}

		// 加密密钥
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string d, string e)
		{
			string result;
			// If e names an existing file, its text is used as the key material. Otherwise the
			// public key exported from the current certificate is used.
			if (File.Exists(e))
			{
				// 从证书内容获取公钥
				try
				{
					this.ShowLog(StringTable.o7oUlc1uaB(532950));
					// Four string-table fragments are removed from the file text before it is
					// passed as the key.
					string text = File.ReadAllText(e)
						.Replace(StringTable.o7oUlc1uaB(4596), "")
						.Replace(StringTable.o7oUlc1uaB(4654), "");
					string text2 = "";
					text = text.Replace(StringTable.o7oUlc1uaB(4708), "");
					text = text.Replace(StringTable.o7oUlc1uaB(4714), "");
					// The cleaned text goes to EncryptData as the key, and the ciphertext is both
					// shown in the log window and returned.
					text2 = this.signServer.GetType().InvokeMember(
						"EncryptData",
						System.Reflection.BindingFlags.InvokeMethod,
						null,
						this.signServer,
						new object[] { d, text, 0 }).ToString();
					this.ShowLog(text2);
					result = text2;
				}
				catch (Exception ex)
				{
					this.WriteLog(LogLevel.Fail, "加密秘钥失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
					result = "";
				}
			}
			else
			{
				// 从证书ID获取公钥
				try
				{
					this.ShowLog(StringTable.o7oUlc1uaB(533012));
					// If exporting the public key throws, the same catch logs it and returns "".
					result = this.signServer.GetType().InvokeMember(
						"EncryptData",
						System.Reflection.BindingFlags.InvokeMethod,
						null,
						this.signServer,
						new object[] { d, this.GetSignCertificate(), 0 }).ToString();
				}
				catch (Exception ex)
				{
					this.WriteLog(LogLevel.Fail, "加密秘钥失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
					result = "";
				}
			}
			return result;
		}

		// 解密密钥
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string d)
		{
			string result;
			try
			{
				// Decrypts d with a fixed trailing argument 0, and returns "" on any COM failure.
				result = this.signServer.GetType().InvokeMember(
					"DecryptData",
					System.Reflection.BindingFlags.InvokeMethod,
					null,
					this.signServer,
					new object[] { d, 0 }).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "解密秘钥失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		// 返回客户端JS
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder sb = new StringBuilder();
			// A missing key gives null, which the string concatenations below treat as empty text.
			string text = System.Configuration.ConfigurationManager.AppSettings[
				"EpClientSetting.uses_ax_sign"];

			// The configured value is spliced into the script here, and again into the CLASSID and
			// codeBase attributes further down.
			sb.AppendLine(StringTable.o7oUlc1uaB(13276) + text + StringTable.o7oUlc1uaB(13432));

			// The script opens a block guarded by the page variable Y7b4dsf. The variable is set
			// to true at the end, so a page that includes the script twice writes the objects only
			// once.
			sb.AppendLine("if (!Y7b4dsf) {");
			sb.AppendLine("    document.write('<object id=\"12\" classid=\"6\" style=\"LEFT: 0px; TOP: 0px\" >');");
			sb.AppendLine("    document.write('<object id=\"10\" classid=\"2\" style=\"LEFT: 0px; TOP: 0px\" >');");
			sb.AppendLine(StringTable.o7oUlc1uaB(534238));
			sb.AppendLine(StringTable.o7oUlc1uaB(534568));
			sb.AppendLine(StringTable.o7oUlc1uaB(534914));
			sb.AppendLine(StringTable.o7oUlc1uaB(535324));
			sb.AppendLine(StringTable.o7oUlc1uaB(535656));
			sb.AppendLine("    document.write('<param name=\"CertTypes\" value=\"6, 1, 4, 8\" />');");
			sb.AppendLine(StringTable.o7oUlc1uaB(107132));
			sb.AppendLine("document.write(");
			sb.AppendLine("'<object ID=\"TPSignClient1\" WIDTH=0 HEIGHT=0 ' +");
			sb.AppendLine("'CLASSID=\"CLSID:" + text + StringTable.o7oUlc1uaB(536778));
			sb.AppendLine("codeBase=\"" + text + StringTable.o7oUlc1uaB(537014));
			sb.AppendLine(StringTable.o7oUlc1uaB(537230));
			sb.AppendLine(StringTable.o7oUlc1uaB(54586));

			sb.AppendLine("Y7b4dsf = true;");

			return sb;
		}

		// 返回客户端对象
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder sb = new StringBuilder();
			// Returns the same three fixed lines on every call.
			sb.AppendLine("1111");
			sb.AppendLine("CertId : TPSignClient1.Certs(0).Value(\"CERTID\")");
			sb.AppendLine("OK");
			return sb;
		}

		// 返回JS4JS(空字符串)
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			return new StringBuilder();
		}

		// 返回Axd(空字符串)
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		// 返回证书类型
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return StringTable.o7oUlc1uaB(34224);
		}

		// 验证PIN码
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string d)
		{
			// Always returns 2 without looking at the PIN passed in.
			return 2;
		}

		// 获取设备号
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			AxOcxToChen axOcxToChen = null;
			// A Form2 is created only to reach its ActiveX control. The finally block disposes the
			// control even when ReadSerial throws.
			Form2 form = new Form2();
			try
			{
				axOcxToChen = form.axOcxToChen1;
				return axOcxToChen.ReadSerial(4).ToString();
			}
			catch (Exception ex)
			{
				this.WriteLog(LogLevel.Fail, "获取设备号失败，" + ex.Message + Environment.NewLine + StringTable.o7oUlc1uaB(531462) + ex.StackTrace);
				return "";
			}
			finally
			{
				if (axOcxToChen != null)
				{
					axOcxToChen.Dispose();
				}
				form = null;
			}
		}

		// 获取证书印模类型
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			return 1;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string CheckCert()
		{
			// Returns the same table entry that DataVerify returns on a successful verify, without
			// any check.
			return StringTable.o7oUlc1uaB(4274);
		}

		// 获取签章信息
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Builds a new dictionary on each call, holding three fixed keys whose values come
			// from the string table.
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			dictionary.Add("签章者", StringTable.o7oUlc1uaB(19638));
			dictionary.Add("签章时间", StringTable.o7oUlc1uaB(538146));
			dictionary.Add("存储信息", StringTable.o7oUlc1uaB(540246));
			return dictionary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CertificateProvider()
		{
			// Starts with two empty entries, so GetProgID never returns null.
			this.progIds = new string[] { "", "" };
		}
	}
}
