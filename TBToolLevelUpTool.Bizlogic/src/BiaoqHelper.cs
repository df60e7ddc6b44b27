/*
 * Asks a REST service whether this machine may take part, and later reports usage back to it. The
 * machine is identified by the MAC address of its first IP-enabled adapter. Each request builds a
 * parameter dictionary and signs it with GetSign: keys are sorted ordinally, joined as key=value
 * with &, and "&appSecret=…" is appended. The text is SM3-hashed and written as lowercase hex.
 * GetData serializes the dictionary to JSON, SM2-encrypts it by default with an embedded public
 * key and POSTs it. Replies are read as JSON with a State string and a Data object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Management;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZaldaLio.Common.GMCryptoUti;
using System.Runtime.CompilerServices;

namespace TBToolLevelUpTool.Bizlogic
{
	public class BiaoqHelper
	{
		protected static readonly log4net.ILog logger = log4net.LogManager.GetLogger("BiaoqHelper");

		private static string AppKey = "YOUR_APP_KEY";

		/// <summary>
		/// Read from appSettings on every access, so a configured RestUrl overrides the built-in
		/// fallback address.
		/// </summary>
		private static string RestUrl => System.Configuration.ConfigurationManager.AppSettings["RestUrl"] ?? "http://203.0.113.11:8080/zwzblinkRest/app/rest/v2/";

		private static string PlatFormCode = "JS";

		private static string AppSecret = "YOUR_APP_SECRET";

		private static string softguid = "YOUR_SOFT_GUID";

		/// <summary>
		/// 检查是否是幸运用户
		/// </summary>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool GetIsLuckyMan()
		{
			try
			{
				// Empty when no IP-enabled adapter is found or WMI fails; the empty value is still
				// sent.
				string mac = GetMACAddr();
				string url = RestUrl + "CACService/ApplyMacAddress";
				var dic = new Dictionary<string, string>();
				dic.Add("appKey", AppKey);
				dic.Add("TimeStamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
				dic.Add("PlatFormCode", PlatFormCode);
				dic.Add("MACAddress", mac);
				dic.Add("SoftGuid", softguid);
				// GetSign hashes only the five entries added above, because Sign is added after
				// GetSign returns.
				dic.Add("Sign", GetSign(dic, AppSecret));
				// GetData returns null on any network failure; parsing null throws, and the catch
				// below turns that into false.
				var response = JObject.Parse(GetData(url, dic));
				if (response["State"].ToString().ToUpper().Equals("OK"))
				{
					var Data = (JObject)response["Data"];
					var IsAllow = Data["IsAllow"].ToString();
					var IsProgress = Data["IsProgress"].ToString();
					// Both flags must read "true" in any letter case; any other combination gives
					// false.
					if (IsAllow.ToLower().Equals("true") && IsProgress.ToLower().Equals("true"))
					{
						return true;
					}
				}
				return false;
			}
			catch (Exception)
			{
				// Bad JSON, missing fields and network errors all end here, so false also means
				// "could not check".
				return false;

			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void PushUpdataStatus()
		{
			try
			{
				string mac = GetMACAddr();
				var url = RestUrl + "CACService/NotifyPurchaseStatus";
				var dic = new Dictionary<string, string>();
				dic.Add("appKey", AppKey);
				dic.Add("TimeStamp", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
				dic.Add("PlatFormCode", PlatFormCode);
				dic.Add("MACAddress", mac);
				dic.Add("SoftGuid", softguid);
				dic.Add("Sign", GetSign(dic, AppSecret));
				// Added after Sign, so UsedTime is sent but not part of the signed text.
				dic.Add("UsedTime", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
				var response = JObject.Parse(GetData(url, dic));
				var State = response["State"].ToString();
				if (State.ToUpper().Equals("OK"))
				{
					var Data = (JObject)response["Data"];
					var Result = Data["IsAllow"].ToString();
					// Only an explicit "false" is logged; any other IsAllow value passes silently.
					if (Result.ToLower().Equals("false"))
					{
						logger.Info("更新备份使用状态失败：" + State);
					}
				}
				else
				{
					logger.Info("更新备份使用状态失败：" + State);
				}
			}
			catch (Exception ex)
			{
				// Errors are logged and swallowed, so a failed report never interrupts the caller.
				logger.Error("使用反馈异常", ex);
			}
		}

		/// <summary>
		/// 获取签名
		/// </summary>
		/// <param name="paramsMap"></param>
		/// <param name="AppSecret"></param>
		/// <returns></returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetSign(Dictionary<string, string> paramsMap, string AppSecret)
		{
			// Example: {appKey=A, TimeStamp=T, PlatFormCode=P} becomes
			// "PlatFormCode=P&TimeStamp=T&appKey=A", because ordinal order puts uppercase before
			// lowercase; then "&appSecret=S" is added.
			string signText = convertTreeMap2String(paramsMap, "&");
			signText += "&appSecret=" + AppSecret;
			byte[] srcData = Encoding.UTF8.GetBytes(signText);
			// SM3 yields a 32-byte digest, so the signature is 64 hex characters.
			byte[] encryptResult = SM3Hash(srcData);
			StringBuilder sb = new StringBuilder();
			for (var i = 0; i < encryptResult.Length; i++)
			{
				sb.Append(byteToHexString(encryptResult[i]));
			}
			return sb.ToString();
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string convertTreeMap2String(Dictionary<string, string> treemap, string linkStr)
		{
			string resultstr = "";
			// Walks the key-sorted copy so the joined text follows the sorted key order.
			foreach (var item in AsciiDictionary(treemap))
			{
				string datakey = item.Key;
				string datavalue = item.Value;
				// The first pair gets no separator and each later pair is prefixed with linkStr;
				// an empty map returns "".
				if (resultstr != "")
				{
					resultstr += linkStr + datakey + "=" + datavalue;
				}
				else
				{
					resultstr += datakey + "=" + datavalue;
				}
			}
			return resultstr;

		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static byte[] SM3Hash(byte[] srcData)
		{
			SM3Digest digest = new SM3Digest();
			digest.BlockUpdate(srcData, 0, srcData.Length);
			byte[] hash = new byte[digest.GetDigestSize()];
			digest.DoFinal(hash, 0);
			return hash;
		}


		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string byteToHexString(byte ib)
		{
			char[] Digit =
			{
				'0','1','2','3','4','5','6','7','8','9','a','b','c','d','e','f'
			};
			char[] ob = new char[2];
			// The high nibble comes first, so 0xA7 becomes "a7", always two lowercase characters.
			ob[0] = Digit[(ib >> 4) & 0X0F];
			ob[1] = Digit[ib & 0X0F];
			String s = new String(ob);
			return s;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static Dictionary<string, string> AsciiDictionary(Dictionary<string, string> sArray)
		{
			Dictionary<string, string> newDic = new Dictionary<string, string>();
			string[] arrKeys = sArray.Keys.ToArray();
			// CompareOrdinal sorts by UTF-16 code values, independent of culture, so server and
			// client can reproduce the same order.
			Array.Sort(arrKeys, string.CompareOrdinal);

			foreach (string key in arrKeys)
			{
				string value = sArray[key];
				newDic.Add(key, value);
			}
			return newDic;
		}

		/// <summary>  
		/// 请求数据  
		/// </summary>  
		/// <returns></returns>  
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected static string GetData(string restUrl, Dictionary<string, string> paras, bool NeedSM2 = true)
		{
			string strSm2PublicKey = "04931FB477E9F65E07FEE60EBB5AAB21F79FDA4F5B91773AB760BA9395497C8B98C666400D427E5B9EA6C5384E910400530A3C6E218E1EFD5F33C540";
			WebClient webClient = new WebClient();
			// UTF-8 encoding keeps non-ASCII values intact in the request body.
			webClient.Headers["Content-Type"] = "application/json"; webClient.Encoding = System.Text.Encoding.UTF8;
			try
			{
				string paraJsonStr = JsonConvert.SerializeObject(paras);
				if (NeedSM2)
				{
					// With NeedSM2 (the default) the body is the SM2 ciphertext of the JSON, not
					// JSON itself, despite the header.
					paraJsonStr = SM2Utils.EncryptNew(paraJsonStr, strSm2PublicKey);
				}
				string result = webClient.UploadString(restUrl, "POST", paraJsonStr);
				webClient.Dispose();
				webClient = null;
				return result;
			}
			catch (Exception)
			{
				webClient.Dispose();
				webClient = null;
				// Failures return null instead of throwing; callers must handle null.
				return null;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static string GetMACAddr()
		{
			try
			{
				string macAddress = "";
				ManagementClass mc = new ManagementClass("Win32_NetworkAdapterConfiguration");
				// Takes the first adapter in WMI enumeration order with IPEnabled true; colons
				// become hyphens, e.g. "AA:BB:…" becomes "AA-BB-…".
				foreach (ManagementObject mo in mc.GetInstances())
				{
					if ((bool)mo["IPEnabled"] == true)
					{
						macAddress = mo["MacAddress"].ToString().Replace(":", "-");
						break;
					}
				}
				return macAddress;
			}
			catch
			{
				return "";
			}
		}

	}
}
