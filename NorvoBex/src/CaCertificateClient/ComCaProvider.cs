/*
 * Connects the NorvoBex.CommonCA provider contract to a COM certificate component, so callers can
 * read certificate fields, sign, verify, build envelopes and decrypt through one object. Each COM
 * call is late-bound with InvokeMember on comClient, using method names looked up in StringTable.
 * The unit name is the exception: it comes from the native GetStrCertInfo export. comClient must
 * first be created by CAInit, CheckUserPin or GetDeviceNum. OpenCertificate or CheckUserPin then
 * sets certHandle, which most later calls pass back to the component, and certHex caches the
 * exported certificate text. Most methods catch exceptions, log them with WriteLog and return ""
 * or 0 instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using NorvoBex;
using CaProviderBase = NorvoBex.CommonCA;
using ResourceStrings;

namespace CaCertificateClient
{
    using StringTable = ResourceStrings.StringTable;
	internal class ComCaProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// GetCertUnitName calls this twice: first with a null buffer so that nOutBufLen reports
		/// the size needed, then with a buffer of that size. A return value of 0 is treated as
		/// success.
		/// </summary>
		[DllImport("getcertinfo.dll", EntryPoint = "GetStrCertInfo", CallingConvention = CallingConvention.StdCall)]
		public static extern short GetStrCertInfo(string BufCertSN, short nInfoType, byte[] pOutBuf, ref uint nOutBufLen, int nDevice);

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 207;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return this.progIds;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CAInit(int mode)
		{
			int result;
			try
			{
				// Creates the COM object from the CLSID text in StringTable. It also clears the
				// login flag, handle and cached hex so that nothing from an earlier object is
				// reused. Returns 1 on success, or logs and returns 0.
				var comType = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(1566642)));
				comClient = Activator.CreateInstance(comType);
				this.isLoggedIn = false;
				this.certHandle = "";
				this.certHex = "";
				result = 1;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1566718) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// Methods that use comClient need CAInit (or another method that creates it) to run
			// again after this.
			comClient = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CertInit(int mode, string certSn, string pin)
		{
			int result;
			try
			{
				// With checkDevice set, OpenCertificate queries the device status before opening
				// certificate type 2. The result is 1 only when both the open call and its status
				// check report 0.
				this.checkDevice = true;
				if (this.OpenCertificate(this.checkDevice, 2))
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
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1566778) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
				result = 0;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool OpenCertificate(bool checkDeviceFirst, int certType)
		{
			// The starting value is nonzero, so i can only be 0 after a COM call has actually
			// returned 0.
			uint i = uint.MaxValue;
			if (checkDeviceFirst)
			{
				// Convert.ToUInt16 throws OverflowException if the COM result is outside 0 to
				// 65535. The exception goes to the caller's catch block.
				i = Convert.ToUInt16(comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566810), BindingFlags.InvokeMethod, null, comClient, new object[0]));
			}
			// Opening goes ahead when the device check was skipped or returned 0. For example,
			// with (true, 2) and a device status of 5, the method returns false and certHandle is
			// left unchanged.
			if (!checkDeviceFirst || (checkDeviceFirst && i == 0U))
			{
				// The open call takes (0, certType), and its result overwrites certHandle as text,
				// whatever handle was held before.
				this.certHandle = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566840), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
				{
					0,
					certType
				}).ToString();
				// A separate status call decides success: only 0 returns true, even if a handle
				// string was already stored.
				i = Convert.ToUInt16(comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566868), BindingFlags.InvokeMethod, null, comClient, new object[0]));
				if (i == 0U)
				{
					return true;
				}
			}
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			string result;
			try
			{
				// GetCertSN, GetCertValidDate and GetCertDN share this COM method with arguments
				// (certHandle, 0, n) and differ only in n (1, 5 and 3).
				result = (comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566906), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
				{
					this.certHandle,
					0,
					1
				}).ToString());
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1566958) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			string unitName;
			try
			{
				byte[] infoBuffer = null;
				uint infoLength = 0U;
				short infoType = 20;
				// certHex is fetched once with (certHandle, 0) and then reused, including by
				// GetCertConext. Only the constructor, CAInit and CheckUserPin reset it.
				if (string.IsNullOrEmpty(this.certHex))
				{
					this.certHex = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566994), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
					{
						this.certHandle,
						0
					}).ToString();
				}
				int nDevice = 1;
				// First pass: a null buffer and a length of 0 ask only for the needed size. A
				// nonzero return gives "".
				short returnCode = ComCaProvider.GetStrCertInfo(this.certHex, infoType, infoBuffer, ref infoLength, nDevice);
				if (returnCode != 0)
				{
					unitName = "";
				}
				else
				{
					// Second pass: a buffer sized from the first pass is filled, and infoLength
					// may be updated.
					infoBuffer = new byte[(int)infoLength];
					returnCode = ComCaProvider.GetStrCertInfo(this.certHex, infoType, infoBuffer, ref infoLength, nDevice);
					// Exactly infoLength bytes are copied, as that value stands after the second
					// call, so the decoded text has that byte count.
					byte[] infoBytes = new byte[(int)infoLength];
					for (int i = 0; i < (int)infoLength; i++)
					{
						infoBytes[i] = infoBuffer[i];
					}
					// Encoding.Default is the system's default code page on .NET Framework. Trim
					// then strips surrounding whitespace.
					string infoText = Encoding.Default.GetString(infoBytes).Trim();
					unitName = infoText;
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567038) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
				unitName = "";
			}
			return unitName;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			string result;
			try
			{
				result = (comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566906), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
				{
					this.certHandle,
					0,
					5
				}).ToString());
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567076) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertDN(string certSn)
		{
			string result;
			try
			{
				result = (comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566906), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
				{
					this.certHandle,
					0,
					3
				}).ToString());
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567116) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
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
				// Shares the certHex cache with GetCertUnitName, then turns the hex into bytes and
				// the bytes into Base64. For example, "3082" becomes bytes 0x30 0x82 and then
				// "MII=".
				if (string.IsNullOrEmpty(this.certHex))
				{
					this.certHex = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566994), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
					{
						this.certHandle,
						0
					}).ToString();
				}
				byte[] data = this.HexToBytes(this.certHex);
				result = Convert.ToBase64String(data);
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567156) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] HexToBytes(string hex)
		{
			// Every occurrence of one StringTable text is removed. If the length is then odd, that
			// same text is appended before the string is parsed two characters at a time in base
			// 16.
			hex = hex.Replace(StringTable.uxNGTSVKIAB(1204), "");
			if (hex.Length % 2 != 0)
			{
				hex += StringTable.uxNGTSVKIAB(1204);
			}
			byte[] bytes = new byte[hex.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
			{
				// Each pair becomes one byte, for example "0A0B0C" gives 10, 11, 12. A non-hex
				// pair makes Convert.ToByte throw FormatException, which the callers catch.
				bytes[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
			}
			return bytes;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string SignData(string data, short flag)
		{
			string result;
			try
			{
				// Skipping the device check, the certificate is opened with type 0 only when no
				// login is recorded. After the first success, isLoggedIn lets later signing and
				// decryption reuse certHandle. Because an open failure returns early inside try,
				// it is not logged.
				this.checkDevice = false;
				if (!this.isLoggedIn)
				{
					if (!this.OpenCertificate(this.checkDevice, 0))
					{
						return "";
					}
					this.isLoggedIn = true;
				}
				// The length passed to the component is the GetDataLength result, not data.Length.
				int dataLength = this.GetDataLength(data);
				Type comType = comClient.GetType();
				string name = StringTable.uxNGTSVKIAB(1567198);
				BindingFlags invokeAttr = BindingFlags.InvokeMethod | BindingFlags.IgnoreCase;
				object target = comClient;
				object[] args = new object[]
				{
					this.certHandle,
					data,
					dataLength,
					0
				};
				string signature = comType.InvokeMember(name, invokeAttr, null, target, args).ToString();
				// The signature is kept only if the follow-up status call returns 0. Otherwise the
				// result is "".
				if (Convert.ToUInt16(comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566868), BindingFlags.InvokeMethod, null, comClient, new object[0])) == 0U)
				{
					result = signature;
				}
				else
				{
					result = "";
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567238) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace + StringTable.uxNGTSVKIAB(32656) + data);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetDataLength(string data)
		{
			// Matches of a StringTable pattern are replaced with another StringTable text, and the
			// length after replacement is returned. Every length argument sent to the component is
			// computed here. A new Regex is built on each call.
			Regex regex = new Regex(StringTable.uxNGTSVKIAB(1567264));
			string s = regex.Replace(data, StringTable.uxNGTSVKIAB(1567286));
			return s.Length;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerify(string data, string cert, string signature, short o, string p, short t, short u)
		{
			string result;
			try
			{
				// The certificate text comes from the component using the current handle, so
				// certHandle must already be set.
				string certText = Convert.ToString(comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1567294), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
				{
					this.certHandle,
					0
				}).ToString());
				// The certificate, signature and data are each followed by their GetDataLength
				// value, in that order, with 0 last.
				string verifyResult = Convert.ToString(comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1567342), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
				{
					this.certHandle,
					certText,
					this.GetDataLength(certText),
					signature,
					this.GetDataLength(signature),
					data,
					this.GetDataLength(data),
					0
				}).ToString());
				// A COM result equal to the text for key 4504 maps to the text for key 4400, and
				// any other result maps to 4504. An exception below also gives 4504.
				if (verifyResult == StringTable.uxNGTSVKIAB(4504))
				{
					result = StringTable.uxNGTSVKIAB(4400);
				}
				else
				{
					result = StringTable.uxNGTSVKIAB(4504);
				}
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567388) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace + StringTable.uxNGTSVKIAB(32818) + data + StringTable.uxNGTSVKIAB(32832) + cert + StringTable.uxNGTSVKIAB(32854) + signature);
				result = StringTable.uxNGTSVKIAB(4504);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string data, string cert, string signature)
		{
			string result;
			try
			{
				// Returns the text for key 4504 with no COM call.
				result = StringTable.uxNGTSVKIAB(4504);
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567414) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1567446) + ex.StackTrace);
				result = StringTable.uxNGTSVKIAB(4400);
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			string result;
			try
			{
				// The export call is the same as the one for certHex, but with 1 instead of 0 as
				// the second argument, and its result is not cached.
				string encryptCertHex = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566994), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
				{
					this.certHandle,
					1
				}).ToString();
				byte[] data = this.HexToBytes(encryptCertHex);
				result = Convert.ToBase64String(data);
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567476) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string data, string certFilePath)
		{
			// This open is outside any try block, so a COM exception here reaches the caller.
			// Unlike SignData, it does not set isLoggedIn.
			bool openFailed = !this.OpenCertificate(false, 2);
			string result;
			if (openFailed)
			{
				result = "";
			}
			else
			{
				int dataLength = -1;
				int certLength = -1;
				string recipientCert = "";
				// The recipient certificate comes from the file when it exists. Otherwise it is
				// read from the certificate already open.
				if (File.Exists(certFilePath))
				{
					this.ShowLog(StringTable.uxNGTSVKIAB(1567518));
					// Four StringTable texts are removed so that only Base64 remains.
					// Convert.FromBase64String throws FormatException on anything else, which the
					// catch turns into "".
					string certText = File.ReadAllText(certFilePath).Replace(StringTable.uxNGTSVKIAB(752), "").Replace(StringTable.uxNGTSVKIAB(810), "");
					certText = certText.Replace(StringTable.uxNGTSVKIAB(864), "");
					certText = certText.Replace(StringTable.uxNGTSVKIAB(870), "");
					try
					{
						// The decoded bytes are converted to hex and then passed, with 7, to a COM
						// conversion call. The length of that call's result becomes certLength.
						recipientCert = this.BytesToHex(Convert.FromBase64String(certText));
						dataLength = this.GetDataLength(data);
						recipientCert = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1567550), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
						{
							recipientCert,
							7
						}).ToString();
						certLength = this.GetDataLength(recipientCert);
						// The envelope call takes the handle, the recipient certificate and its
						// length, then the data and its length, and finally 0.
						string envelope = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1567602), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
						{
							this.certHandle,
							recipientCert,
							certLength,
							data,
							dataLength,
							0
						}).ToString();
						result = envelope;
					}
					catch (Exception ex)
					{
						this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567642) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
						result = "";
					}
				}
				else
				{
					this.ShowLog(StringTable.uxNGTSVKIAB(1567676));
					try
					{
						dataLength = this.GetDataLength(data);
						// Reads field 7 of the open certificate through the GetCertSN method, but
						// with 1 instead of 0 as the second argument.
						recipientCert = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566906), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
						{
							this.certHandle,
							1,
							7
						}).ToString();
						certLength = this.GetDataLength(recipientCert);
						string envelope = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1567602), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
						{
							this.certHandle,
							recipientCert,
							certLength,
							data,
							dataLength,
							0
						}).ToString();
						result = envelope;
					}
					catch (Exception ex2)
					{
						this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567708) + ex2.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex2.StackTrace);
						result = "";
					}
				}
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string BytesToHex(byte[] bytes)
		{
			string hex = "";
			if (bytes != null)
			{
				for (int i = 0; i < bytes.Length; i++)
				{
					// Each byte is formatted with a StringTable format string and appended. A null
					// array gives "".
					hex += bytes[i].ToString(StringTable.uxNGTSVKIAB(7154));
				}
			}
			return hex;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string data)
		{
			string result;
			try
			{
				// Uses the same login-once pattern as SignData: type 0 with no device check, then
				// isLoggedIn is set.
				this.checkDevice = false;
				if (!this.isLoggedIn)
				{
					if (!this.OpenCertificate(this.checkDevice, 0))
					{
						return "";
					}
					this.isLoggedIn = true;
				}
				int dataLength = this.GetDataLength(data);
				string plainKey = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1567742), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
				{
					this.certHandle,
					data,
					dataLength,
					0
				}).ToString();
				result = plainKey;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1567782) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			// Appends 20 StringTable lines in a fixed order, each followed by a newline. jsWriter
			// refers to the same builder as js.
			StringBuilder js = new StringBuilder();
			StringBuilder jsWriter = js;
			string line = StringTable.uxNGTSVKIAB(1567812);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1567872);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1568464);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1568872);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1569232);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1569672);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1570116);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1570494);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1570774);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1571146);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1571600);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1572628);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1573520);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1574252);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1575268);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1575602);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1576236);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1576792);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1577370);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1577724);
			jsWriter.AppendLine(line);
			return js;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			// Appends two StringTable lines.
			StringBuilder js = new StringBuilder();
			StringBuilder jsWriter = js;
			string line = StringTable.uxNGTSVKIAB(1578044);
			jsWriter.AppendLine(line);
			line = StringTable.uxNGTSVKIAB(1578262);
			jsWriter.AppendLine(line);
			return js;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder js = new StringBuilder();
			// HttpContext.Current is null outside an ASP.NET request, which would throw here.
			// Nothing in this method catches that exception.
			string basePath = HttpContext.Current.Request.ApplicationPath + StringTable.uxNGTSVKIAB(42144);
			js.AppendLine(StringTable.uxNGTSVKIAB(42150) + basePath + StringTable.uxNGTSVKIAB(1578488));
			return js;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ZhengShuType()
		{
			return StringTable.uxNGTSVKIAB(13234);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			int result;
			try
			{
				// Builds a new COM object and resets the login state and cached hex, as CAInit
				// does, then opens type 2 with the device check.
				var comType = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(1566642)));
				comClient = Activator.CreateInstance(comType);
				this.isLoggedIn = false;
				this.certHex = "";
				this.checkDevice = true;
				if (this.OpenCertificate(this.checkDevice, 2))
				{
					// The login call takes (0, pin), and its result replaces the handle that
					// OpenCertificate just stored.
					this.certHandle = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1578564), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
					{
						0,
						pin
					}).ToString();
					// Status 0 records the login, so SignData and GetDecryptSK skip their own
					// open. The method returns 1 here, 0 when the open or status check fails, and
					// 2 on an exception.
					if (Convert.ToUInt16(comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1566868), BindingFlags.InvokeMethod, null, comClient, new object[0])) == 0U)
					{
						this.isLoggedIn = true;
						result = 1;
						return result;
					}
				}
				result = 0;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1578594) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
				result = 2;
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
			string result;
			try
			{
				string deviceNum = string.Empty;
				// Also builds a new COM object, but does not reset isLoggedIn or certHex. It
				// returns "" when the certificate cannot be opened.
				var comType = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(1566642)));
				comClient = Activator.CreateInstance(comType);
				this.checkDevice = true;
				if (this.OpenCertificate(this.checkDevice, 2))
				{
					deviceNum = comClient.GetType().InvokeMember(StringTable.uxNGTSVKIAB(1578628), BindingFlags.InvokeMethod | BindingFlags.IgnoreCase, null, comClient, new object[]
					{
						this.certHandle
					}).ToString();
				}
				result = deviceNum;
			}
			catch (Exception ex)
			{
				this.WriteLog(CABase.LogLevel.Error, StringTable.uxNGTSVKIAB(1578660) + ex.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(1566750) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			Dictionary<string, string> signInfo = new Dictionary<string, string>();
			// Returns three fixed entries whose keys and values are all StringTable texts.
			signInfo.Add(StringTable.uxNGTSVKIAB(29190), StringTable.uxNGTSVKIAB(29202));
			signInfo.Add(StringTable.uxNGTSVKIAB(29214), StringTable.uxNGTSVKIAB(1578700));
			signInfo.Add(StringTable.uxNGTSVKIAB(31974), StringTable.uxNGTSVKIAB(1580864));
			return signInfo;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool NeedRootCheck()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComCaProvider()
		{
			// GetProgID returns this array itself, so changes made by a caller are seen by later
			// callers.
			this.progIds = new string[]
			{
				"",
				""
			};
			this.certHandle = "";
			this.certHex = "";
			// This is read only by OpenCertificate calls. CertInit, CheckUserPin and GetDeviceNum
			// set it to true just before opening, while SignData and GetDecryptSK set it to false.
			this.checkDevice = true;
		}

		private string[] progIds;

		/// <summary>
		/// Handle text returned by the open or login call. It is passed as the first argument to
		/// most COM methods.
		/// </summary>
		private string certHandle;

		/// <summary>
		/// Set only after a successful open in SignData and GetDecryptSK, or a successful login in
		/// CheckUserPin. CAInit and CheckUserPin clear it.
		/// </summary>
		private bool isLoggedIn;

		/// <summary>
		/// Late-bound COM object, created from the CLSID by CAInit, CheckUserPin or GetDeviceNum.
		/// Each creation replaces the previous one.
		/// </summary>
		private object comClient;

		/// <summary>
		/// Hex export of the certificate, filled lazily by GetCertUnitName or GetCertConext. An
		/// empty value means it has not been fetched yet.
		/// </summary>
		private string certHex;

		private bool checkDevice;
	}
}
