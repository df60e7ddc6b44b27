/*
 * Exposes a certificate provider for the CommonCA base by creating a COM object from a CLSID in
 * CAInit and calling its members by name through reflection. Most certificate queries and SignData
 * fill sSignCertSN from that object on first use and reuse it afterwards. CAClose clears both the
 * object and the cached value. Until CAInit succeeds, or after CAClose, any method that touches
 * ywt throws inside its try block, logs the error and returns its fallback value. Key encryption
 * splits the input into 100-character chunks and joins the encrypted chunks with a table separator
 * that GetDecryptSK splits on again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Reflection;
using System.Configuration;
using System.IO;

using static NorvoBex.CABase;
using EpSignature;
using log4net;
namespace CertificateSigning
{
    class ComCertificateProvider : NorvoBex.CommonCA
    {
		#region 变量

		//云证通COM接口
		private object ywt;

		//返回证书的SN
		private string sSignCertSN ;

		/// <summary>
		/// Filled in the constructor with two copies of the same table string; GetProgID hands out
		/// this same array, not a copy.
		/// </summary>
		private string[] ProgID ;

		#endregion

		#region 基本功能


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			// Fixed type code for this provider; nothing in this class reads it.
			return 177;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAInit(int iPromtType)
		{
			// Returns 1 when the COM object is created and 0 when the CLSID lookup or activation
			// throws, leaving ywt unchanged in that case.
			try
			{
				Guid guid = new Guid(StringTable.StringTable.GetString2(104796));
				Type t = Type.GetTypeFromCLSID(guid);
				ywt = Activator.CreateInstance(t);
				return 1;
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339328) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return 0;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string[] GetProgID()
		{
			return ProgID;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override void CAClose()
		{
			// After this, every method that uses ywt fails into its catch block until CAInit runs
			// again; clearing sSignCertSN forces the next query to fetch the identifier afresh.
			ywt = null;
			sSignCertSN = null;
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CertInit(int index, string sign, string decrypt)
		{
			// Two COM calls are made in order; only the second decides the result, 1 when its
			// string is non-empty and 0 otherwise. A null return makes ToString throw, which also
			// yields 0.
			try
			{
				// Its argument is the same table string that EpClientJS uses as the default client
				// port.
				ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(543636), BindingFlags.InvokeMethod, null, ywt, new object[] { StringTable.StringTable.GetString2(2207030) }).ToString();
				if (!string.IsNullOrEmpty(ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(543660), BindingFlags.InvokeMethod, null, ywt, new object[] { StringTable.StringTable.GetString2(1976474) }).ToString()))
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339388) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return 0;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertSN()
		{
			try
			{
				// The cache test is IsNullOrEmpty, so an empty identifier from the COM object is
				// fetched again on every call rather than kept.
				if (string.IsNullOrEmpty(sSignCertSN))
				{
					sSignCertSN = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), BindingFlags.InvokeMethod, null, ywt, null).ToString();
				}
				// The same COM member is used by GetCertUnitName, GetCertValidDate and GetCertDN
				// with the same identifier; only the integer selector differs (5 here).
				return ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, ywt, new object[] { sSignCertSN, (int)5 }).ToString();
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339420) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return StringTable.StringTable.GetString2(2284358);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertUnitName()
		{
			try
			{
				// Fills the same cache as GetCertSN, so either method can run first.
				if (string.IsNullOrEmpty(sSignCertSN))
				{
					sSignCertSN = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), BindingFlags.InvokeMethod, null, ywt, null).ToString();
				}
				string strDN = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, ywt, new object[] { sSignCertSN, (int)2 }).ToString();

				// A second COM call decides which '@'-separated field of the subject string to
				// return.
				string certInfo = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114308), BindingFlags.InvokeMethod, null, ywt, null).ToString();
				// The comparison is case-insensitive on the COM side only, because certInfo is
				// upper-cased before Contains. For "a@b@c" the result is "c" when the marker is
				// found and "b" otherwise. A string with too few '@' parts throws
				// IndexOutOfRangeException, which the catch turns into the fallback string.
				if (certInfo.ToUpper().Contains(StringTable.StringTable.GetString2(114344)))
				{
					return strDN.Split('@')[2];
				}
				else
				{
					return strDN.Split('@')[1];
				}
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339456) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return StringTable.StringTable.GetString2(2284358);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertValidDate()
		{
			try
			{
				if (string.IsNullOrEmpty(sSignCertSN))
				{
					sSignCertSN = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), BindingFlags.InvokeMethod, null, ywt, null).ToString();
				}
				// Selector 4 with the cached identifier; failures return the same fallback string
				// as GetCertSN.
				return ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, ywt, new object[] { sSignCertSN, 4 }).ToString();
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339494) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return StringTable.StringTable.GetString2(2284358);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertDN(string key)
		{
			try
			{
				if (string.IsNullOrEmpty(sSignCertSN))
				{
					sSignCertSN = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), BindingFlags.InvokeMethod, null, ywt, null).ToString();
				}
				// The key parameter is not passed on; the call always uses selector 1 with the
				// cached identifier.
				return ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(152712), BindingFlags.InvokeMethod, null, ywt, new Object[] { sSignCertSN, (int)1 }).ToString();
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339534) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return StringTable.StringTable.GetString2(2284358);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertConext()
		{
			try
			{
				if (string.IsNullOrEmpty(sSignCertSN))
				{
					sSignCertSN = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), BindingFlags.InvokeMethod, null, ywt, null).ToString();
				}
				// Unlike the other certificate queries, failure here returns an empty string
				// rather than the table fallback.
				return sSignCertSN;
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339574) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string SignData(string strOriginal, short type)
		{
			try
			{
				if (string.IsNullOrEmpty(sSignCertSN))
				{
					sSignCertSN = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114526), BindingFlags.InvokeMethod, null, ywt, null).ToString();
				}
				// Arguments are the original text, the cached identifier, then 0 and 1; the type
				// parameter does not reach the call. On failure the log records strOriginal and
				// the method returns "".
				return ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114598), BindingFlags.InvokeMethod, null, ywt, new object[] { strOriginal, sSignCertSN, 0, 1 }).ToString();
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339616) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace + StringTable.StringTable.GetString2(94638) + strOriginal);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerify(string strOriginal, string strContent, string strSignData, short strCertType, string userName, short IsSignOrgType, short IsAttached)
		{
			try
			{
				// The COM result is converted with Convert.ToBoolean, so the call must return
				// something convertible to bool. The verify call receives strOriginal, strSignData
				// and 0; strContent appears only in the failure log.
				if (Convert.ToBoolean(ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114654), BindingFlags.InvokeMethod, null, ywt, new object[] { strOriginal, strSignData, 0 })))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				else
				{
					return StringTable.StringTable.GetString2(69826);
				}
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339642) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace + StringTable.StringTable.GetString2(94760) + strOriginal + StringTable.StringTable.GetString2(94774) + strContent + StringTable.StringTable.GetString2(94796) + strSignData);
				// An exception returns the same string as a failed verification, so callers cannot
				// tell the two apart.
				return StringTable.StringTable.GetString2(69826);
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string strOriginal, string strContent, string strSignData)
		{
			// Returns the same string DataVerify uses for a failed check, without calling the COM
			// object.
			return StringTable.StringTable.GetString2(69826);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetCertEncrypt()
		{
			try
			{
				// The same COM member supplies the key in GetEncryptSK when no key file exists.
				return ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), BindingFlags.InvokeMethod, null, ywt, null).ToString();
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339668) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return "";
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetEncryptSK(string strSymAlgID, string KeyContainerName)
		{
			// Input of 100 characters or fewer is one chunk, including the empty string. For a
			// length of 250, the loop takes [0,100) and [100,200), then the remainder check adds
			// the last 50 characters. For 200, it takes exactly two chunks and adds nothing more.
			List<string> chunks = new List<string>();
			#region
			if (strSymAlgID.Length > 100)
			{
				string subStr = "";
				int i;
				for (i = 0; i < strSymAlgID.Length / 100; i++)
				{
					subStr = strSymAlgID.Substring(i * 100, 100);
					chunks.Add(subStr);
				}
				// After the loop, i equals Length / 100, so this substring starts at the first
				// character not yet taken and runs to the end; it is added only if any remain.
				if (i * 100 < strSymAlgID.Length)
				{
					subStr = strSymAlgID.Substring(i * 100, strSymAlgID.Length - (i * 100));
					chunks.Add(subStr);
				}
			}
			else
			{
				chunks.Add(strSymAlgID);
			}

			#endregion
			string getResult = "";
			string HisPublicKey;
			// KeyContainerName is tested as a file path. If the file exists, its text, with five
			// table strings removed, is used as the key. Otherwise the key comes from the COM
			// object.
			if (System.IO.File.Exists(KeyContainerName))
			{
				ShowLog(StringTable.StringTable.GetString2(2339710));
				HisPublicKey = File.ReadAllText(KeyContainerName).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "").Replace(StringTable.StringTable.GetString2(77326), "");
				HisPublicKey = HisPublicKey.Replace(StringTable.StringTable.GetString2(80340), "");
				HisPublicKey = HisPublicKey.Replace(StringTable.StringTable.GetString2(80346), "");
				try
				{
					// Each chunk is encrypted separately, and a table separator is appended after
					// each result.
					foreach (string chunk in chunks)
					{
						string temp = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), BindingFlags.InvokeMethod, null, ywt, new object[] { chunk, HisPublicKey, 0 }).ToString();
						getResult += temp + StringTable.StringTable.GetString2(1210556);
					}
					// Removes trailing '★' characters from the joined result.
					getResult = getResult.TrimEnd('★');
				}
				catch (Exception ex)
				{

					WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339742) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + ex.StackTrace);
					// Any failing chunk discards all chunks already encrypted and returns "".
					getResult = "";
				}
			}
			else
			{
				ShowLog(StringTable.StringTable.GetString2(2339776));
				try
				{
					foreach (string chunk in chunks)
					{
						// The key is fetched again for every chunk, each time through the same
						// member as GetCertEncrypt.
						string publicKey = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114750), BindingFlags.InvokeMethod, null, ywt, null).ToString();
						string temp = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(114856), BindingFlags.InvokeMethod, null, ywt, new object[] { chunk, publicKey, 0 }).ToString();
						getResult += temp + StringTable.StringTable.GetString2(1210556);
					}
					getResult = getResult.TrimEnd('★');
				}
				catch (Exception ex)
				{
					WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339808) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + ex.StackTrace);
					getResult = "";
				}
			}
			return getResult;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDecryptSK(string strSymAlgEnc)
		{
			try
			{
				string DecResult = "";
				// Splits on the same table separator that GetEncryptSK appends, so the input must
				// be in that joined format. An empty input yields one empty piece that is still
				// passed to the COM call.
				string[] sp = strSymAlgEnc.Split(new string[] { StringTable.StringTable.GetString2(1210556) }, StringSplitOptions.None);
				for (int i = 0; i < sp.Length; i++)
				{
					string tmp = ywt.GetType().InvokeMember(StringTable.StringTable.GetString2(115006), BindingFlags.InvokeMethod, null, ywt, new object[] { sp[i], 0 }).ToString();
					// A single piece that decrypts to "" makes the whole result "", so a partly
					// decrypted value is never returned.
					if (tmp == "")
					{
						return "";
					}
					if (tmp != "")
					{
						// Decrypted pieces are joined with no separator, which restores the
						// chunked plaintext in its original order.
						DecResult = DecResult + tmp;
					}
				}
				return DecResult;
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2339842) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return "";
			}
		}

		#endregion

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public  ComCertificateProvider()
		{
			// Both entries hold the same table string.
			ProgID = new string[2];
			ProgID[0] = StringTable.StringTable.GetString2(447386);
			ProgID[1] = StringTable.StringTable.GetString2(447386);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder s = new StringBuilder();
			// The port comes from an appSettings key, with a table default when the key is missing
			// or empty. It is read before the UseCustomLayOut check, so it is looked up even when
			// the method returns an empty builder.
			string ref_clientPort = System.Configuration.ConfigurationManager.AppSettings[StringTable.StringTable.GetString2(2207002)];
			if (string.IsNullOrEmpty(ref_clientPort))
			{
				ref_clientPort = StringTable.StringTable.GetString2(2207030);
			}
			if (UseCustomLayOut)
			{
				return s;
			}
			s.AppendLine(StringTable.StringTable.GetString2(2339872));
            // The port is spliced into this line and into the two lines near the end; the
            // remaining lines are fixed table text.
            s.AppendLine(StringTable.StringTable.GetString2(2339930) + ref_clientPort + StringTable.StringTable.GetString2(2340074));
            s.AppendLine(StringTable.StringTable.GetString2(2340312));
            s.AppendLine(StringTable.StringTable.GetString2(2340776));
            s.AppendLine(StringTable.StringTable.GetString2(2341350));
            s.AppendLine(StringTable.StringTable.GetString2(2341848));
            s.AppendLine(StringTable.StringTable.GetString2(2342186));
            s.AppendLine(StringTable.StringTable.GetString2(2342538));
            s.AppendLine(StringTable.StringTable.GetString2(2343006));
            s.AppendLine(StringTable.StringTable.GetString2(274082));
            s.AppendLine(StringTable.StringTable.GetString2(268398));
            s.AppendLine(StringTable.StringTable.GetString2(2343462));
            s.AppendLine(StringTable.StringTable.GetString2(1664346));
            s.AppendLine(StringTable.StringTable.GetString2(2051738) + ref_clientPort + StringTable.StringTable.GetString2(2344028));
            s.AppendLine(StringTable.StringTable.GetString2(2052126) + ref_clientPort + StringTable.StringTable.GetString2(2211042));
            s.AppendLine(StringTable.StringTable.GetString2(2345352));
            s.AppendLine(StringTable.StringTable.GetString2(2345628));
			// Returns the builder with every script line appended, each ended by AppendLine's
			// newline.
			return s;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder s = new StringBuilder();
			// Two fixed table lines; this method has no configuration or layout checks.
			s.AppendLine(StringTable.StringTable.GetString2(554006));
			s.AppendLine(StringTable.StringTable.GetString2(1979296));
			return s;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS4JS()
		{
			// Returns an empty builder, so callers get no extra script from this provider.
			return new StringBuilder();

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string EpClientAxdName()
		{
			return "";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string GetDeviceNum()
		{
			#region
			AxOCXTOCHENLib.AxOcxToChen show4ocx = null;
			try
			{
				// The ActiveX wrapper is initialized between BeginInit and EndInit and added to a
				// new Form's control collection before EndInit, which gives it a parent container.
				show4ocx = new AxOCXTOCHENLib.AxOcxToChen();
				show4ocx.BeginInit();
				System.Windows.Forms.Form OperatorForm = new System.Windows.Forms.Form();
				OperatorForm.Controls.Add(show4ocx);
				show4ocx.EndInit();
				// The control is disposed right after the read; a null serial becomes "", and so
				// does any exception, so callers only ever get a string.
				string Return_deviceNum = show4ocx.ReadSerial(4);
				show4ocx.Dispose();
				if (Return_deviceNum == null)
				{
					Return_deviceNum = "";
				}
				return Return_deviceNum;
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2345914) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return "";
			}
			finally
			{ }
			#endregion
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CheckUserPin(string pin)
		{
			try
			{
				// Hosts the ActiveX control in a new Form the same way GetDeviceNum does, then
				// checks the PIN.
				AxIWEBOALib.AxDocEdit ocx = new AxIWEBOALib.AxDocEdit();
				System.Windows.Forms.Form OperatorForm_4checkpin = new System.Windows.Forms.Form();
				ocx.BeginInit();
				OperatorForm_4checkpin.Controls.Add(ocx);
				ocx.EndInit();
				// The result has three values: 1 when the control reports 1, 0 for any other
				// reply, and 2 when creation or the call throws.
				if (ocx.CheckUserPin(19, pin, StringTable.StringTable.GetString2(884852)) == 1)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			catch (Exception e)
			{
				WriteLog(LogLevel.Error, StringTable.StringTable.GetString2(2345954) + e.Message + Environment.NewLine + StringTable.StringTable.GetString2(2339360) + e.StackTrace);
				return 2;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetCerType()
		{
			// Fixed value; no COM call is made.
			return 1;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// Builds a new dictionary on each call with three fixed key/value pairs from the
			// string table, so changes a caller makes do not carry over.
			return new Dictionary<string, string>()
            {
                { StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
                { StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(1979578) },
                { StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(1981430) }
            };
		}


    }
}
