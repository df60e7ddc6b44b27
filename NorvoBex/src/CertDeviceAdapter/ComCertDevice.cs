/*
 * Adapts a COM certificate component, created from a CLSID read from the string table, to the
 * NorvoBex.CommonCA contract by calling its methods through late-bound reflection. CAInit or
 * CheckUserPin creates the instance and stores it in comDevice, which all later calls share;
 * CAClose drops it, so queries made before init or after close fail on a null reference and end in
 * their catch blocks. Most certificate queries follow one chain: GetContainerName parses a
 * container identifier from the component's container listing, GetCertProperty fetches the
 * certificate for that identifier, and GetCertField reads one field from it. The overrides that
 * call the component log failures through WriteLog and return an empty string, zero or a
 * string-table value instead of throwing. Browser script and object markup for the page side are
 * also assembled from string-table entries.
 */
namespace CertDeviceAdapter
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;
    using System.Windows.Forms;
    using CaContracts;

	internal class ComCertDevice : NorvoBex.CommonCA
	{
		/// <summary>
		/// The late-bound component instance used by every device call; null until CAInit,
		/// CheckUserPin or ValidateSignature creates it, and set back to null by CAClose.
		/// </summary>
		private object comDevice;

		/// <summary>
		/// Filled by the constructor with two string-table entries and handed out by GetProgID as
		/// the same array instance, so a caller that edits it changes what later calls return.
		/// </summary>
		private string[] progIds;



		/// <summary>
		/// Fixed code 102, returned whether or not the component has been created.
		/// </summary>
		public override int CAType()
		{
			return 102;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		/// <summary>
		/// nAPPMode is not used. Returns 1 once the instance exists, or 0 if the GUID text is
		/// malformed or creation throws, for example when nothing is registered under that CLSID.
		/// Calling it again replaces the earlier instance.
		/// </summary>
		public override int CAInit(int nAPPMode)
		{
			try
			{
				Type typeFromProgID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(450212)));
				comDevice = Activator.CreateInstance(typeFromProgID);

				return 1;

			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782150) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Only drops the reference; the COM object is not explicitly released here, so its wrapper
		/// goes away when the garbage collector collects it.
		/// </summary>
		public override void CAClose()
		{
 			comDevice = null;
		}

		/// <summary>
		/// Reports success without touching the component; none of the arguments are used.
		/// </summary>
		public override int CertInit(int nSignOrEncrypt, string CAID, string CertSN)
		{
			try
			{
  				return 1;
			}
			catch (Exception ex)
			{

				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782206) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return 0;
			}

		}

		/*得到容器名称*/
		public string GetContainerName()
		{
			try
			{
				// Calls a parameterless component method and treats its result as text.
				object containerInfo = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79576), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { });

				// Keeps the text before the first occurrence of the first marker. If that marker
				// is absent, IndexOf returns -1, Substring throws, and the catch below returns "".
				int nchabie = (containerInfo.ToString().IndexOf(StringTable.StringTable.GetString2(450380)));
				string castr = (containerInfo.ToString().Substring(0, nchabie));

				// Skips from the second marker's position plus two characters to the end of the
				// prefix. Example: with a 20-character prefix and the marker at index 5, the
				// result is characters 7 through 19, which is 20-5-2 = 13 characters. If the
				// marker is missing, IndexOf gives -1, so the start becomes 1 and the prefix loses
				// only its first character.
				return castr.Substring(castr.IndexOf(StringTable.StringTable.GetString2(450390)) + 2, castr.Length - castr.IndexOf(StringTable.StringTable.GetString2(450390)) - 2); //获取证书容器UID
			}
			catch (Exception)
			{
 				// Any failure, including a null comDevice, yields "". Callers then pass that empty
 				// identifier on to the component.
 				return "";
			}
		}

		/// <summary>
		/// Chooses a component method by matching typestr against three string-table values; any
		/// other typestr returns "". There is no try/catch here, so component exceptions, and a
		/// null result reaching ToString, propagate to the caller's handler.
		/// </summary>
		public string GetCertProperty(string prosid, string typestr)
		{
			if (typestr == StringTable.StringTable.GetString2(69826))
			{
				return comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { prosid }).ToString();
			}
			else if (typestr == StringTable.StringTable.GetString2(11324))
			{
				object GetSign = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79212), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { prosid });
				// This call still runs and has whatever effect it has on the component, although
				// only the result of the call above is returned.
				object GetEncrypt = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { prosid });
				return GetSign.ToString();
			}
			else if (typestr == StringTable.StringTable.GetString2(69820))
			{
				return comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79156), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { prosid }).ToString();
			}
			else
			{

				return "";
			}
		}

		/// <summary>
		/// For one special valType, calls the same component method with three field selectors in
		/// turn and returns the first non-empty result. Example: if the first gives "" and the
		/// second gives "ABC", the method returns "ABC" without making the third call. If the first
		/// two are empty, the third result is returned, even when it is empty. Any other valType is
		/// passed straight through to a second method.
		/// </summary>
		public string GetCertField(string targetprosid, string valType)
		{

			if (valType == StringTable.StringTable.GetString2(782236))
			{
				object certsn = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79316), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { targetprosid,
                    StringTable.StringTable.GetString2(782244) });

				if (certsn.ToString() != "")
				{
					return certsn.ToString();
				}

				certsn = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79316), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { targetprosid,
                    StringTable.StringTable.GetString2(782278) });

				if (certsn.ToString() != "")
				{
					return certsn.ToString();
				}

				return comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79316), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { targetprosid,
                    StringTable.StringTable.GetString2(782320) }).ToString();
			}
			else
			{
				return comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79282), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { targetprosid, valType }).ToString();

			}
		}

		/// <summary>
		/// Looks up the certificate with the selector that calls both property methods. If that
		/// comes back empty, it retries with the selector that calls only the first method, then
		/// reads a field from the certificate. Failures are logged and return "".
		/// </summary>
		public override string GetCertSN()
		{
 			try
			{

                string unistr = GetContainerName();
				string ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(11324));
				if (ptrident == "")
				{
					ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(69826));
				}

				//获取序列号
				return GetCertField(ptrident, StringTable.StringTable.GetString2(69820));
			}
			catch (Exception ex)
			{
 				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782368) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Uses the same container and certificate lookup as GetCertSN and differs only in the
		/// field key passed to GetCertField.
		/// </summary>
		public override string GetCertUnitName()
		{
 			try
			{

                string unistr = GetContainerName();
				string ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(11324));
				if (ptrident == "")
				{
					ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(69826));
				}

				//获取颁发者名称
				return GetCertField(ptrident, StringTable.StringTable.GetString2(782402));
			}
			catch (Exception ex)
			{
 				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782410) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return "";
			}
		}

		public override string GetCertValidDate()
		{
 			try
			{
                string dateTime = "";

				string unistr = GetContainerName();
				string ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(11324));
				if (ptrident == "")
				{
					ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(69826));
				}
				// The field text must have at least 14 characters; a shorter value makes Substring
				// throw, and the catch returns "".
				dateTime = GetCertField(ptrident, StringTable.StringTable.GetString2(782446));
				// Splits the text into fixed positions (4 year characters, then 2 each for month,
				// day, hour, minute and second) and joins them with string-table separators.
				// Leading zeros are trimmed from month and day only, so month "03" becomes "3"
				// while hour "08" stays "08". A month of "00" trims to an empty piece.
				dateTime = dateTime.Substring(0, 4) + StringTable.StringTable.GetString2(68788) + dateTime.Substring(4, 2).TrimStart('0') + StringTable.StringTable.GetString2(68788) + dateTime.Substring(6, 2).TrimStart('0') + StringTable.StringTable.GetString2(80896) + dateTime.Substring(8, 2) + StringTable.StringTable.GetString2(80512) + dateTime.Substring(10, 2) + StringTable.StringTable.GetString2(80512) + dateTime.Substring(12, 2);
				return dateTime;
			}
			catch (Exception ex)
			{
 				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782454) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// CertDNType is not used; the field key is fixed, so every call returns the same field.
		/// </summary>
		public override string GetCertDN(string CertDNType)
		{
 			try
			{
				string unistr = GetContainerName();
				string ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(11324));
				if (ptrident == "")
				{
					ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(69826));
				}

				//得到证书CN
				return GetCertField(ptrident, StringTable.StringTable.GetString2(782492));

			}
			catch (Exception ex)
			{
 				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782500) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns the certificate text itself from the two-step lookup, with no field extraction.
		/// </summary>
		public override string GetCertConext()
		{
 			try
			{
                string unistr = GetContainerName();
				string ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(11324));

				if (ptrident == "")
				{
					ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(69826));
				}

				return ptrident;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782538) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// nAlgId is not used. The component signs inData for the parsed container. An empty
		/// signature is mapped to a string-table value, while an exception returns "", so callers
		/// see two different failure results. The exception log appends inData.
		/// </summary>
		public override string SignData(string inData, short nAlgId)
		{
 			try
			{
                string unistr = GetContainerName();
				object ptrident = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79980), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] {
                unistr, inData });
				if (ptrident.ToString() == "")
				{
					return StringTable.StringTable.GetString2(69826);
				}
				return ptrident.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782578) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace + StringTable.StringTable.GetString2(94638) + inData);
				return "";
			}
		}

		/// <summary>
		/// Takes the certificate from the first-method selector with no fallback. Only that
		/// certificate, the signature and UniqueID reach the component; srcStr, certtype, pwd,
		/// nSignFormat and nSignIndex are used only in the error log or not at all.
		/// </summary>
		public override string DataVerify(string signdataStr, string srcStr, string UniqueID, short certtype, string pwd, short nSignFormat, short nSignIndex)
		{
 			try
			{
                string unistr = GetContainerName();
				string ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(69826));
				// A result matching the string-table value returns the 11324 value. Anything else,
				// or an exception, returns the 69826 value.
				if (comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] {
                    ptrident, signdataStr, UniqueID}).ToString() == StringTable.StringTable.GetString2(591690))
				{
					return StringTable.StringTable.GetString2(11324);
				}
				else
				{
					return StringTable.StringTable.GetString2(69826);
				}

			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782602) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace + StringTable.StringTable.GetString2(94760) + signdataStr + StringTable.StringTable.GetString2(94774) + srcStr + StringTable.StringTable.GetString2(94796) + UniqueID);
				return StringTable.StringTable.GetString2(69826);
			}
		}

		/// <summary>
		/// Creates the component on demand when it is null, so this works without CAInit. It does
		/// no certificate lookup and passes srcStr, inData and UniqueID directly. A match returns
		/// the 69826 value and anything else returns the 11324 value, the opposite pairing to
		/// DataVerify, so callers must check which of the two methods produced a result.
		/// </summary>
		public string ValidateSignature(string inData, string srcStr, string UniqueID, short certtype, string pwd, short nSignFormat, short nSignIndex)
		{
 			try
			{
				if (comDevice == null)
				{
					Type typeFromProgID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(450212)));
					comDevice = Activator.CreateInstance(typeFromProgID);
				}
				if (comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(80142), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] {
                    srcStr, inData, UniqueID}).ToString() == StringTable.StringTable.GetString2(591690))
				{
					return StringTable.StringTable.GetString2(69826);
				}
				else
				{
					return StringTable.StringTable.GetString2(11324);
				}

			}
			catch (Exception ex)
			{
 				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782626) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return StringTable.StringTable.GetString2(11324);
			}
		}

		/*脱网加解密获取证书*/
		public override string GetCertEncrypt()
		{
 			try
			{
				string unistr = GetContainerName();
				string ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(69820));
				if (ptrident == "")
				{
					ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(69826));
				}
				return ptrident;
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782656) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return "";
			}
		}

		/*加密*/
		public override string GetEncryptSK(string pUniqueID, string EncCerFilePath)
		{
            string encryptsk;
			if (File.Exists(EncCerFilePath))
			{
				try
				{
					ShowLog(StringTable.StringTable.GetString2(782696));
					// Removes two string-table substrings from the file text before passing it to
					// the component.
					string strencert = (File.ReadAllText(EncCerFilePath)).Replace(StringTable.StringTable.GetString2(82702), "").Replace(StringTable.StringTable.GetString2(82760), "");

					// The certificate's field 144 decides which of two fixed codes is sent to the
					// component's setting method. That call comes before the encrypt call on the
					// same instance; keep that order when changing the sequence.
					if (GetCertField(strencert, StringTable.StringTable.GetString2(144)) == StringTable.StringTable.GetString2(169840))
					{
						comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79898), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { 1026 });
					}
					else
					{
						comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79898), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { 
						8194 });
					}

					object GetEncrypt = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { strencert,
                        pUniqueID });

					// The value from this parameterless call is only written to the display log,
					// not returned.
					object dwLen = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79414), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { });

					ShowLog(StringTable.StringTable.GetString2(782726) + dwLen.ToString());

					encryptsk = GetEncrypt.ToString();

				}
				catch (Exception ex)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782740) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
					encryptsk = "";

				}

			}
			else
			{
				try
				{
					//调用库函数
					ShowLog(StringTable.StringTable.GetString2(782772));

                    string unistr = GetContainerName();
					string strencert = GetCertProperty(unistr, StringTable.StringTable.GetString2(69820));
					if (strencert == "")
					{
						strencert = GetCertProperty(unistr, StringTable.StringTable.GetString2(69826));
					}

					// Same code choice as the file branch, made from the device's certificate
					// instead.
					if (GetCertField(strencert, StringTable.StringTable.GetString2(144)) == StringTable.StringTable.GetString2(169840))
					{
						comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79898), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] {
                            1026 });
					}
					else
					{
						comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79898), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] {
                            8194 });
					}

					object GetEncrypt = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79088), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { strencert, pUniqueID });
					object dwLen = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79414), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { });

					ShowLog(StringTable.StringTable.GetString2(782726) + dwLen.ToString());

					encryptsk = GetEncrypt.ToString();

				}
				catch (Exception ex)
				{
					WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782802) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
					encryptsk = "";

				}
			}

			return encryptsk;

		}

		/// <summary>
		/// Repeats GetCertEncrypt's lookup and the code choice used in GetEncryptSK, then decrypts
		/// encryptsk for the parsed container. The parameterless call after decryption has its
		/// result discarded. Failures are logged and return "".
		/// </summary>
		public override string GetDecryptSK(string encryptsk)
		{
 			try
			{

				string unistr = GetContainerName();
				string ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(69820));
				if (ptrident == "")
				{
					ptrident = GetCertProperty(unistr, StringTable.StringTable.GetString2(69826));
				}

				string algtype = GetCertField(ptrident, StringTable.StringTable.GetString2(144));

				if (algtype == StringTable.StringTable.GetString2(169840))
				{
					comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79898), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { 1026 });
				}
				else
				{
					comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79898), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { 
					8194 });
				}

				object discrpen = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79020), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { unistr,
                    encryptsk }).ToString();

				comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79414), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] {});

				return discrpen.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(782834) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return "";
			}

		}

		/*获取控件JS调用*/
		public override StringBuilder EpClientJS()
		{
			StringBuilder EpClientJsStr = new StringBuilder();

			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(782862));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(783680));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(784534));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(784838));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(785888));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(786920));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(787900));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(788882));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(789238));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(140788));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(790224));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(791312));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(792252));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(793262));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(794372));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(795674));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(797156));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(798062));
			EpClientJsStr.AppendLine(StringTable.StringTable.GetString2(798552));

			return EpClientJsStr;
		}

		public override string EpClientAxdName()
		{
 			return "";
		}

		/// <summary>
		/// Returns the same string-table value that GetCertProperty uses as its both-methods
		/// selector.
		/// </summary>
		public override string ZhengShuType()
		{
			return StringTable.StringTable.GetString2(11324);
		}

		/// <summary>
		/// Three string-table entries, each followed by a newline.
		/// </summary>
		public override StringBuilder EpClientObj()
		{

			StringBuilder ObjStr = new StringBuilder();
			ObjStr.AppendLine(StringTable.StringTable.GetString2(798806));

			ObjStr.AppendLine(StringTable.StringTable.GetString2(799016));
			ObjStr.AppendLine(StringTable.StringTable.GetString2(113762));

			return ObjStr;
		}

		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder EpClientJsStr = new StringBuilder();
			return EpClientJsStr;
		}

		/// <summary>
		/// Recreates the component on every call, replacing any instance from CAInit, and parses
		/// the container identifier inline, the same way GetContainerName does. Here a parse
		/// failure lands in the catch and returns 0. An empty identifier returns 0. A component
		/// check returning 1 short-circuits; otherwise the result comes from an ActiveX control
		/// hosted in a new Form.
		/// </summary>
		public override int CheckUserPin(string pwd)
		{
 			try
			{
				Type typeFromProgID = Type.GetTypeFromCLSID(new Guid(StringTable.StringTable.GetString2(450212)));
				comDevice = Activator.CreateInstance(typeFromProgID);

				object pro_container = comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79576), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { });
				int nchabie = (pro_container.ToString().IndexOf(StringTable.StringTable.GetString2(450380)));
				string castr = (pro_container.ToString().Substring(0, nchabie));
				//获取证书容器UID

				string hastrpid = (castr.Substring(castr.IndexOf(StringTable.StringTable.GetString2(450390)) + 2, castr.Length - castr.IndexOf(StringTable.StringTable.GetString2(450390)) - 2));

				if (string.IsNullOrEmpty(hastrpid))
				{
					return 0;
				}

				//和证书口令进行比对
				int RetPIN = this.VerifyPin(hastrpid, pwd);

				if (RetPIN == 1)
				{
					return 1;
				}

				// BeginInit and EndInit bracket adding the control to the Form, so it is
				// initialized before CheckUserPin is called on it.
				AxIWEBOALib.AxDocEdit waigaiCtl = new AxIWEBOALib.AxDocEdit();
				Form f = new Form();
				((System.ComponentModel.ISupportInitialize)(waigaiCtl)).BeginInit();

				f.Controls.Add(waigaiCtl);

				((System.ComponentModel.ISupportInitialize)(waigaiCtl)).EndInit();

				return waigaiCtl.CheckUserPin(5, pwd, "");

			}
			catch (Exception ex)
			{

				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(799230) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return 0;

			}
		}

		/// <summary>
		/// When called from CheckUserPin, valType carries the PIN. The component result is cast to
		/// bool, so a non-boolean result throws InvalidCastException and a null result throws
		/// NullReferenceException. Neither is caught here.
		/// </summary>
		public int VerifyPin(string targetprosid, string valType)
		{

 			if ((bool)comDevice.GetType().InvokeMember(StringTable.StringTable.GetString2(79692), System.Reflection.BindingFlags.InvokeMethod, null, comDevice, new Object[] { targetprosid, valType }))
			{

				return 1;

			}
			return 0;
		}

		/// <summary>
		/// Hosts an ActiveX control in a new Form, reads a serial with argument 4, and disposes the
		/// control. A null or empty serial, or any exception, returns "".
		/// </summary>
		public override string GetDeviceNum()
		{
 			AxOCXTOCHENLib.AxOcxToChen waigaiCtl = null;
 			try
			{
				waigaiCtl = new AxOCXTOCHENLib.AxOcxToChen();
				((System.ComponentModel.ISupportInitialize)(waigaiCtl)).BeginInit();

				Form f = new Form();

				f.Controls.Add(waigaiCtl);

				((System.ComponentModel.ISupportInitialize)(waigaiCtl)).EndInit();

				string number = waigaiCtl.ReadSerial(4);

				waigaiCtl.Dispose();

				if (!string.IsNullOrEmpty(number))
				{
					return number;
				}
				return "";
			}
			catch (Exception ex)
			{
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.StringTable.GetString2(799262) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(782180) + ex.StackTrace);
				return "";
			}
		}

		public override int GetCerType()
		{
			return 1;
		}

		/// <summary>
		/// A new dictionary is built on each call, so callers can change it without affecting later
		/// calls.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{ StringTable.StringTable.GetString2(122908), StringTable.StringTable.GetString2(122920) },
				{ StringTable.StringTable.GetString2(122932), StringTable.StringTable.GetString2(799300) },
				{ StringTable.StringTable.GetString2(125756), StringTable.StringTable.GetString2(802280) }
			};
		}

		public override bool IsNeedCheckCertEncrypt()
		{
 			return false;
		}
		/// <summary>
		/// Fills only progIds. The component is not created here, so certificate calls need CAInit
		/// or CheckUserPin first.
		/// </summary>
		public ComCertDevice()
		{
progIds = new string[]
			{
			StringTable.StringTable.GetString2(474270), 
			StringTable.StringTable.GetString2(474336)
            };


		}
	}
}
