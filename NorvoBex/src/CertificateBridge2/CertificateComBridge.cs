/*
 * Connects the NorvoBex.CommonCA contract to a COM component created from a CLSID in the string
 * table, so callers can read certificate data, sign, verify, check a PIN and wrap or unwrap
 * session keys. CAInit stores the instance in comObject, and most device work then goes through
 * late-bound InvokeMember calls on it. The private helpers ReadCertificate, GetCertInfo and
 * SignOnDevice share one sequence: open with the provider fields set by SetOpenParameters, call
 * one member, then query an error member. The device-facing overrides mostly catch exceptions, log
 * them and return an empty string or a fixed result code. DataVerifyOnServer instead verifies
 * through a server connection read from app settings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows.Forms;
using NorvoBex;
using System.Reflection;
using System.IO;
using Newtonsoft.Json.Linq;
using System.Configuration;
namespace CertificateBridge2
{ 
/// <summary>
/// Keeps one COM instance and one set of provider fields per bridge object, and every device method
/// reads that shared state.
/// </summary>
internal class CertificateComBridge : NorvoBex.CommonCA
	{
		/// <summary>
		/// Created by CAInit and replaced by CheckUserPin and GetDeviceNum. While it is null, every
		/// comObject.GetType() call throws, and the public overrides' catch blocks turn that into
		/// their failure return.
		/// </summary>
		private object comObject = null;

		/// <summary>
		/// Filled in the constructor with two string-table ProgIDs and returned unchanged by
		/// GetProgID.
		/// </summary>
		private string[] progIds = null;

		/// <summary>
		/// Assigned only by LoadProviderType from Assembly.LoadFile.
		/// </summary>
		private Assembly loadedAssembly = null;

		/// <summary>
		/// Name, index and option passed to the COM open member before each helper call;
		/// SetOpenParameters is the only code that changes them after construction.
		/// </summary>
		private string providerName;

		private string providerOption;

		private int providerIndex;

		/// <summary>
		/// providerIndex keeps its default 0 until SetOpenParameters sets it.
		/// </summary>
		public CertificateComBridge()
		{
			progIds = new string[]
			{
				ResourceStrings.StringTable.uxNGTSVKIAB(348466),
				ResourceStrings.StringTable.uxNGTSVKIAB(348504)
			};
			providerName = "";
			providerOption = ResourceStrings.StringTable.uxNGTSVKIAB(348562);
		}

		public override int CAType()
		{
			return 231;
		}

		public override string[] GetProgID()
		{
			return progIds;
		}

		/// <summary>
		/// Returns 1 once the COM object exists. A malformed GUID string or a failed activation is
		/// logged and gives 0, and comObject keeps its previous value.
		/// </summary>
		public override int CAInit(int flag)
		{
			try
			{
				Type type = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(402600)));
				comObject = Activator.CreateInstance(type);
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434284) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Only drops the reference; device calls fail until CAInit runs again.
		/// </summary>
		public override void CAClose()
		{
			comObject = null;
		}

		/// <summary>
		/// Needs no per-certificate setup and returns 1 whatever the arguments are.
		/// </summary>
		public override int CertInit(int flag, string certName, string option)
		{
			try
			{
				return 1;
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434352) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return 0;
			}
		}

		/// <summary>
		/// Each argument replaces its field only when it differs from string-table entry 3770, the
		/// same value the helpers use as their "nothing read" result. Name and option must also be
		/// non-null. The call SetOpenParameters(n, 0, &lt;entry 3770&gt;) therefore sets the name
		/// and index and leaves providerOption as it was.
		/// </summary>
		private void SetOpenParameters(string name, int index, string option)
		{
			if (name != null && name != ResourceStrings.StringTable.uxNGTSVKIAB(3770))
			{
				providerName = name;
			}
			// The int is compared through its decimal text, so it is stored unless that text
			// equals entry 3770.
			if (index.ToString() != ResourceStrings.StringTable.uxNGTSVKIAB(3770))
			{
				providerIndex = index;
			}
			if (option != null && option != ResourceStrings.StringTable.uxNGTSVKIAB(3770))
			{
				providerOption = option;
			}
		}

		/// <summary>
		/// Reads the device certificate of the requested kind: type 2 for most getters and type 1
		/// for the encryption-certificate paths. It returns entry 3770 when the open fails or when
		/// the certificate's DN matches the filter below.
		/// </summary>
		private string ReadCertificate(int certType)
		{
			object obj = ResourceStrings.StringTable.uxNGTSVKIAB(3770);
			// A nonzero open result is treated as failure: the member 335932 call runs and the
			// sentinel comes back without reading.
			if (Convert.ToInt32(comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[3]
			{
				providerName,
				providerIndex,
				providerOption
			})) != 0)
			{
				comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335932), BindingFlags.InvokeMethod, null, comObject, null);
				return obj.ToString();
			}
			obj = comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(336106), BindingFlags.InvokeMethod, null, comObject, new object[1]
			{
				certType
			});
			// Member 335932 runs only when the error member reports nonzero. After a successful
			// read it is not called here.
			if (Convert.ToInt32(comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(336064), BindingFlags.InvokeMethod, null, comObject, null)) != 0)
			{
				comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335932), BindingFlags.InvokeMethod, null, comObject, null);
			}
			// This filter calls GetCertInfo with info type 20, which opens the device a second
			// time. A DN containing entry 434388 makes the whole read count as empty.
			if (GetCertInfo(obj.ToString(), 20).Contains(ResourceStrings.StringTable.uxNGTSVKIAB(434388)))
			{
				obj = ResourceStrings.StringTable.uxNGTSVKIAB(3770);
			}
			return obj.ToString();
		}

		/// <summary>
		/// Same open/call/error-check sequence as ReadCertificate, but it calls member 336130 with
		/// the certificate text and an info code. The codes used here are 2 (GetCertSN), 12
		/// (GetCertValidDate), 15 (GetCertUnitName) and 20 (DN and the filter checks).
		/// </summary>
		private string GetCertInfo(string cert, int infoType)
		{
			object result = ResourceStrings.StringTable.uxNGTSVKIAB(3770);
			if (Convert.ToInt32(comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[3]
			{
				providerName,
				providerIndex,
				providerOption
			})) != 0)
			{
				comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335932), BindingFlags.InvokeMethod, null, comObject, null);
				return result.ToString();
			}
			result = comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(336130), BindingFlags.InvokeMethod, null, comObject, new object[2]
			{
				cert,
				infoType
			});
			if (Convert.ToInt32(comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(336064), BindingFlags.InvokeMethod, null, comObject, null)) != 0)
			{
				comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335932), BindingFlags.InvokeMethod, null, comObject, null);
			}
			return result.ToString();
		}

		/// <summary>
		/// Signs data with the given mode through member 336376, following the same open and
		/// error-check sequence. A failed open returns entry 3770.
		/// </summary>
		private string SignOnDevice(string data, int mode)
		{
			object result = ResourceStrings.StringTable.uxNGTSVKIAB(3770);
			if (Convert.ToInt32(comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[3]
			{
				providerName,
				providerIndex,
				providerOption
			})) != 0)
			{
				comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335932), BindingFlags.InvokeMethod, null, comObject, null);
				return result.ToString();
			}
			result = comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(336376), BindingFlags.InvokeMethod, null, comObject, new object[2]
			{
				data,
				mode
			});
			if (Convert.ToInt32(comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(336064), BindingFlags.InvokeMethod, null, comObject, null)) != 0)
			{
				comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335932), BindingFlags.InvokeMethod, null, comObject, null);
			}
			return result.ToString();
		}

		/// <summary>
		/// Unlike the other helpers, the open result is overwritten without being checked, and
		/// neither the error member nor member 335932 is called. The verify member's result goes
		/// back as text, and DataVerify interprets it.
		/// </summary>
		private string VerifyOnDevice(string data, string cert, string signedData, int mode)
		{
			object obj = comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[3]
			{
				providerName,
				providerIndex,
				providerOption
			});
			obj = comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(336430), BindingFlags.InvokeMethod, null, comObject, new object[4]
			{
				data,
				cert,
				signedData,
				mode
			});
			return obj.ToString();
		}

		/// <summary>
		/// Only this getter checks ReadCertificate's sentinel and returns "" before asking for
		/// field 2.
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				SetOpenParameters(ResourceStrings.StringTable.uxNGTSVKIAB(402676), 0, ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				object obj = ReadCertificate(2);
				if (obj.ToString() != ResourceStrings.StringTable.uxNGTSVKIAB(3770))
				{
					return GetCertInfo(obj.ToString(), 2);
				}
				return "";
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434400) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Passes ReadCertificate's result to GetCertInfo without a sentinel check, so an unread
		/// certificate still reaches the COM member.
		/// </summary>
		public override string GetCertUnitName()
		{
			try
			{
				SetOpenParameters(ResourceStrings.StringTable.uxNGTSVKIAB(402676), 0, ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				object obj = ReadCertificate(2);
				return GetCertInfo(obj.ToString(), 15);
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434440) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Takes the first 6 characters of info type 12 and puts string-table entry 336240 in
		/// front. The first 8 characters of that text then become year-month-day parts:
		/// "ABCDEFGH..." becomes "ABCD-EF-GH". An info string shorter than 6 characters, or a
		/// combined text shorter than 8, throws and is logged, and the method returns "".
		/// </summary>
		public override string GetCertValidDate()
		{
			try
			{
				SetOpenParameters(ResourceStrings.StringTable.uxNGTSVKIAB(402676), 0, ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				object obj = ReadCertificate(2);
				string text = GetCertInfo(obj.ToString(), 12).Substring(0, 6);
				string text2 = ResourceStrings.StringTable.uxNGTSVKIAB(336240) + text;
				string text3 = text2.Substring(0, 4) + '-' + text2.Substring(4, 2) + '-' + text2.Substring(6, 2);
				return text3;
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434482) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns info type 20 of the type-2 certificate whatever field names.
		/// </summary>
		public override string GetCertDN(string field)
		{
			try
			{
				SetOpenParameters(ResourceStrings.StringTable.uxNGTSVKIAB(402676), 0, ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				object obj = ReadCertificate(2);
				return GetCertInfo(obj.ToString(), 20);
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434526) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Returns the raw type-2 certificate text from ReadCertificate, which is entry 3770 when
		/// nothing was read or the DN filter matched.
		/// </summary>
		public override string GetCertConext()
		{
			try
			{
				SetOpenParameters(ResourceStrings.StringTable.uxNGTSVKIAB(402676), 0, ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				return ReadCertificate(2);
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434570) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// Opens with the fixed provider name 402676 and signs with mode 0. On failure the log
		/// message also carries the input data.
		/// </summary>
		public override string SignData(string data, short mode)
		{
			try
			{
				SetOpenParameters(ResourceStrings.StringTable.uxNGTSVKIAB(402676), 0, ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				return SignOnDevice(data, 0);
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434616) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32656) + data);
				return "";
			}
		}

		/// <summary>
		/// The device result is mapped: exactly entry 4504 yields entry 4400, any other value
		/// yields 4504, and an exception also yields 4504 after logging the inputs.
		/// </summary>
		public override string DataVerify(string data, string signedData, string cert, short mode, string extra, short option, short flag)
		{
			try
			{
				SetOpenParameters(ResourceStrings.StringTable.uxNGTSVKIAB(402676), 0, ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				string text = VerifyOnDevice(data, cert, signedData, 0);
				if (text == ResourceStrings.StringTable.uxNGTSVKIAB(4504))
				{
					return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
				}
				return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
			}
			catch (Exception ex)
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434646) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace + ResourceStrings.StringTable.uxNGTSVKIAB(32818) + data + ResourceStrings.StringTable.uxNGTSVKIAB(32832) + signedData + ResourceStrings.StringTable.uxNGTSVKIAB(32854) + cert);
				return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
			}
		}

		/// <summary>
		/// Uses the web application's mapped path when running under an HTTP request and the
		/// executable's startup folder otherwise, then appends the file name from entry 337420. A
		/// load failure and a missing type both become AlvorioCAException with code 0.
		/// </summary>
		private Type LoadProviderType()
		{
			string text = "";
			if (HttpContext.Current != null)
			{
				text = HttpContext.Current.Server.MapPath(ResourceStrings.StringTable.uxNGTSVKIAB(337406));
			}
			else
			{
				text = Application.StartupPath;
			}
			try
			{
				loadedAssembly = Assembly.LoadFile(text + ResourceStrings.StringTable.uxNGTSVKIAB(337420));
			}
			catch
			{
				throw new AlvorioCAException(0, ResourceStrings.StringTable.uxNGTSVKIAB(402688), null);
			}
			Type type = loadedAssembly.GetType(ResourceStrings.StringTable.uxNGTSVKIAB(337150));
			if (type == null)
			{
				throw new AlvorioCAException(0, ResourceStrings.StringTable.uxNGTSVKIAB(337562), null);
			}
			return type;
		}

		/// <summary>
		/// Checks only the outer shape after trimming CR, LF and spaces, so "  {}\r\n" is true
		/// while "{" and "[1}" are false. The content is not validated, so JObject.Parse can still
		/// throw on a true result, and the caller's catch handles that.
		/// </summary>
		private bool IsJson(string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				string text = value;
				char[] trimChars = new char[3]
				{
					'\r',
					'\n',
					' '
				};
				value = text.Trim(trimChars);
				if (value.Length > 1)
				{
					char c = value[0];
					char c2 = value.ElementAt(value.Length - 1);
					return (c == '{' && c2 == '}') || (c == '[' && c2 == ']');
				}
			}
			return false;
		}

		/// <summary>
		/// The connection target comes from an app setting in "host:port" form, split on ':'. For
		/// "ca-host:6000" the host is "ca-host" and the port is 6000, which replaces the defaults
		/// set just above. A missing setting, a value with no ':' or a non-numeric port throws, and
		/// control goes straight to the fallback in the catch block.
		/// </summary>
		public override string DataVerifyOnServer(string data, string certBase64, string signedData)
		{
			string text = ResourceStrings.StringTable.uxNGTSVKIAB(415874);
			int num = 50010;
			string text2 = signedData;
			CIAL9dZ4mnftE6k6SYd.CryptoResult cryptoResult = null;
			try
			{
				string text3 = ResourceStrings.StringTable.uxNGTSVKIAB(3770);
				if (ConfigurationManager.AppSettings[ResourceStrings.StringTable.uxNGTSVKIAB(434676)] != null)
				{
					text3 = ConfigurationManager.AppSettings[ResourceStrings.StringTable.uxNGTSVKIAB(434676)];
					string[] array = text3.Split(':');
					text = array[0];
					num = Convert.ToInt32(array[1]);
				}
				else
				{
					throw new AlvorioCAException(0, ResourceStrings.StringTable.uxNGTSVKIAB(336496), null);
				}
				wyLtSRZOIisIobIYwHK.ServerConnection connection = wyLtSRZOIisIobIYwHK.ServerConnection.Bp7eZYEv3o(text, num);
				tW29CmZy01e4wSAP274.CaApi.fvMeJ9F3dy(connection);
				// JSON input carries two properties: one is unpacked by av7evVbFgK and the other
				// is checked by hycexhvtBI. In this branch only a negative DLQZHbEW7K result
				// counts as failure, so a result of 0 passes.
				if (IsJson(signedData))
				{
					JObject jObject = JObject.Parse(signedData);
					string signedValue = jObject[ResourceStrings.StringTable.uxNGTSVKIAB(415904)].ToString();
					string text4 = jObject[ResourceStrings.StringTable.uxNGTSVKIAB(415930)].ToString();
					cryptoResult = tW29CmZy01e4wSAP274.CaApi.av7evVbFgK(signedValue, ResourceStrings.StringTable.uxNGTSVKIAB(3770), false);
					if (Convert.ToInt32(cryptoResult.DLQZHbEW7K()) < 0)
					{
						return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
					}
					byte[] array2 = cryptoResult.E32Wo5408v();
					// The unpacked bytes are decoded with the system default code page and must
					// equal data exactly, character for character.
					string @string = Encoding.Default.GetString(array2);
					if (!data.Equals(@string))
					{
						return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
					}
					byte[] bytes = array2;
					// The certificate bytes for the second check come from string-table entry
					// 415956, not from the caller's argument. Because the parameter itself is
					// reassigned, a later exception sends that value to the fallback too.
					certBase64 = ResourceStrings.StringTable.uxNGTSVKIAB(415956);
					byte[] certBytes = Convert.FromBase64String(certBase64);
					cryptoResult = tW29CmZy01e4wSAP274.CaApi.hycexhvtBI(bytes, text4, (string)null, certBytes);
					if (Convert.ToInt32(cryptoResult.DLQZHbEW7K()) < 0)
					{
						return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
					}
					return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
				}
				// The non-JSON path needs DLQZHbEW7K to be strictly positive, unlike the JSON
				// branch. A result of 0 returns entry 4400 here.
				cryptoResult = tW29CmZy01e4wSAP274.CaApi.av7evVbFgK(text2, ResourceStrings.StringTable.uxNGTSVKIAB(3770), false);
				int num2 = cryptoResult.DLQZHbEW7K();
				if (num2 > 0)
				{
					byte[] array3 = cryptoResult.E32Wo5408v();
					string string2 = Encoding.Default.GetString(array3);
					if (data.Equals(string2))
					{
						return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
					}
					return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
				}
				return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
			}
			catch (Exception ex)
			{
				// The fallback rebuilds data's bytes through Encoding.Default (bytes to string to
				// bytes) and checks the original signedData against certBase64 with hycexhvtBI.
				// Only a positive result turns the earlier failure into entry 4504.
				try
				{
					byte[] bytes2 = Encoding.Default.GetBytes(data);
					string text5 = Encoding.Default.GetString(bytes2);
					byte[] bytes3 = Encoding.Default.GetBytes(text5);
					byte[] certBytes2 = Convert.FromBase64String(certBase64);
					cryptoResult = tW29CmZy01e4wSAP274.CaApi.hycexhvtBI(bytes3, text2, (string)null, certBytes2);
					if (Convert.ToInt32(cryptoResult.DLQZHbEW7K()) > 0)
					{
						return ResourceStrings.StringTable.uxNGTSVKIAB(4504);
					}
				}
				catch (Exception ex2)
				{
					// If the fallback itself throws, its own exception is logged, not the first
					// one.
					WriteLog(LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(434706) + ex2.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex2.StackTrace);
					return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
				}
				WriteLog(LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(434706) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return ResourceStrings.StringTable.uxNGTSVKIAB(4400);
			}
		}

		/// <summary>
		/// Same as GetCertConext but reads certificate type 1.
		/// </summary>
		public override string GetCertEncrypt()
		{
			try
			{
				SetOpenParameters(ResourceStrings.StringTable.uxNGTSVKIAB(402676), 0, ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				return ReadCertificate(1);
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(434742) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return "";
			}
		}

		/// <summary>
		/// A readable certFile takes priority over the device. Its text loses four string-table
		/// substrings before use. That branch does not call SetOpenParameters, so the DN check
		/// opens the device with whatever provider fields were set last.
		/// </summary>
		public override string GetEncryptSK(string sessionKey, string certFile)
		{
			string result;
			if (File.Exists(certFile))
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434788));
				string text = File.ReadAllText(certFile).Replace(ResourceStrings.StringTable.uxNGTSVKIAB(752), ResourceStrings.StringTable.uxNGTSVKIAB(3770)).Replace(ResourceStrings.StringTable.uxNGTSVKIAB(810), ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				text = text.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(864), ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				text = text.Replace(ResourceStrings.StringTable.uxNGTSVKIAB(870), ResourceStrings.StringTable.uxNGTSVKIAB(3770));
				try
				{
					// A certificate whose DN contains entry 434388 is rejected with "", matching
					// the filter in ReadCertificate.
					if (GetCertInfo(text, 20).Contains(ResourceStrings.StringTable.uxNGTSVKIAB(434388)))
					{
						ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434824));
						return "";
					}
					// Member 337666 receives the session key and the cleaned certificate text, and
					// its result is returned as text.
					result = comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(337666), BindingFlags.InvokeMethod, null, comObject, new object[2]
					{
						sessionKey,
						text
					}).ToString();
				}
				catch (Exception ex)
				{
					WriteLog(LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(434882) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
					return "";
				}
			}
			else
			{
				ShowLog(ResourceStrings.StringTable.uxNGTSVKIAB(434920));
				try
				{
					// Without a file, the device's type-1 certificate is used. If ReadCertificate
					// returned entry 3770, that value is still passed to member 337666.
					SetOpenParameters(ResourceStrings.StringTable.uxNGTSVKIAB(402676), 0, ResourceStrings.StringTable.uxNGTSVKIAB(3770));
					string text2 = ReadCertificate(1);
					result = comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(337666), BindingFlags.InvokeMethod, null, comObject, new object[2]
					{
						sessionKey,
						text2
					}).ToString();
				}
				catch (Exception ex2)
				{
					WriteLog(LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(434956) + ex2.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex2.StackTrace);
					return "";
				}
			}
			return result;
		}

		/// <summary>
		/// Calls member 337806 directly, without the open call the other helpers make. Any COM
		/// failure is logged and gives "".
		/// </summary>
		public override string GetDecryptSK(string encryptedKey)
		{
			string result;
			try
			{
				result = comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(337806), BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					encryptedKey
				}).ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(434994) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				result = "";
			}
			return result;
		}

		/// <summary>
		/// Emits a fixed sequence of string-table lines into a new builder. The current
		/// DateTime.Now tick count is spliced between entries 420538 and 425538, so two calls
		/// produce different text.
		/// </summary>
		public override StringBuilder EpClientJS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			long ticks = DateTime.Now.Ticks;
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(421720));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(403020));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(435028));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(404122));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(418048));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(418700));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(62018));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(421854));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(406404));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(422312));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(422682));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(407602));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(423052));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(435810));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(423362));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(436136));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(419726));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(420180));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(410260));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(410696));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(411256));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(411614));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(424352));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(420538) + ticks + ResourceStrings.StringTable.uxNGTSVKIAB(425538));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(425752));
			return stringBuilder;
		}

		/// <summary>
		/// Returns a new builder holding two fixed string-table lines.
		/// </summary>
		public override StringBuilder EpClientObj()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(412428));
			stringBuilder.AppendLine(ResourceStrings.StringTable.uxNGTSVKIAB(220838));
			return stringBuilder;
		}

		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder stringBuilder = new StringBuilder();
			return stringBuilder;
		}

		public override string EpClientAxdName()
		{
			return ResourceStrings.StringTable.uxNGTSVKIAB(3770);
		}

		public override string ZhengShuType()
		{
			return ResourceStrings.StringTable.uxNGTSVKIAB(13234);
		}

		/// <summary>
		/// Creates a fresh COM instance outside the try block, so a failed activation propagates to
		/// the caller. The new instance permanently replaces comObject. The result is 1 when the
		/// PIN member returns entry 4504, 0 for any other reply and 2 when the open or PIN call
		/// throws.
		/// </summary>
		public override int CheckUserPin(string pin)
		{
			Type type = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(402600)));
			comObject = Activator.CreateInstance(type);
			try
			{
				comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[3]
				{
					ResourceStrings.StringTable.uxNGTSVKIAB(402676),
					0,
					ResourceStrings.StringTable.uxNGTSVKIAB(3770)
				});
				string text = comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(412850), BindingFlags.InvokeMethod, null, comObject, new object[1]
				{
					pin
				}).ToString();
				if (text == ResourceStrings.StringTable.uxNGTSVKIAB(4504))
				{
					return 1;
				}
				return 0;
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(436422) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return 2;
			}
		}

		public override int GetCerType()
		{
			return 1;
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

		/// <summary>
		/// Builds a new dictionary of three fixed string-table pairs on each call.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			return new Dictionary<string, string>
			{
				{
					ResourceStrings.StringTable.uxNGTSVKIAB(29190),
					ResourceStrings.StringTable.uxNGTSVKIAB(29202)
				},
				{
					ResourceStrings.StringTable.uxNGTSVKIAB(29214),
					ResourceStrings.StringTable.uxNGTSVKIAB(412912)
				},
				{
					ResourceStrings.StringTable.uxNGTSVKIAB(31974),
					ResourceStrings.StringTable.uxNGTSVKIAB(415484)
				}
			};
		}

		/// <summary>
		/// Works on a temporary fresh COM instance opened with the fixed provider name, index 0 and
		/// entry 3770. It returns member 348408's reply as text, or "" after logging a failure.
		/// </summary>
		public override string GetDeviceNum()
		{
			object previousComObject = comObject;
			try
			{
				Type type = Type.GetTypeFromCLSID(new Guid(ResourceStrings.StringTable.uxNGTSVKIAB(402600)));
				comObject = Activator.CreateInstance(type);
				comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(335908), BindingFlags.InvokeMethod, null, comObject, new object[3]
				{
					ResourceStrings.StringTable.uxNGTSVKIAB(402676),
					0,
					ResourceStrings.StringTable.uxNGTSVKIAB(3770)
				});
				string text = comObject.GetType().InvokeMember(ResourceStrings.StringTable.uxNGTSVKIAB(348408), BindingFlags.InvokeMethod, null, comObject, new object[0]).ToString();
				return text.ToString();
			}
			catch (Exception ex)
			{
				WriteLog(LogLevel.Error, ResourceStrings.StringTable.uxNGTSVKIAB(436460) + ex.Message + Environment.NewLine + ResourceStrings.StringTable.uxNGTSVKIAB(434320) + ex.StackTrace);
				return "";
			}
			finally
			{
				// Restores the earlier instance. If there was none, for example before CAInit ran,
				// the instance created here stays in comObject.
				comObject = previousComObject ?? comObject;
			}
		}
	}
}
