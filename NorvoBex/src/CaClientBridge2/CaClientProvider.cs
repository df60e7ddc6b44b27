/*
 * Supplies a certificate provider for one CA type: a constant type code, client-side script and
 * object markup for the page, server-side signature checking, and a fixed field mapping for
 * signing. The script text comes from StringTable lookups, with the application path of the
 * current web request spliced in. Verification is handed to a Hunca instance, and its numeric code
 * is reduced to the strings "ok" or "error". No method keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;
using System.Windows.Forms;
using NorvoBex;
using HUNCA;

namespace CaClientBridge2
{
	/// <summary>
	/// Each override builds and returns a new object, so callers can change the returned builders
	/// or dictionary without affecting later calls.
	/// </summary>
	internal class CaClientProvider : CertificateBridge8.CertificateProvider13
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int CAType()
		{
			return 288;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientJS()
		{
			StringBuilder js = new StringBuilder();
			string requestUrl = "";
			js.AppendLine(StringTable.StringTable.GetString2(1045324));
			js.AppendLine(StringTable.StringTable.GetString2(958872));
			js.AppendLine(StringTable.StringTable.GetString2(1045540));
			js.AppendLine(StringTable.StringTable.GetString2(1046308));
			js.AppendLine(StringTable.StringTable.GetString2(960152));
			// Position matters here: entry i of names is joined with entry i of values and of both
			// line-id arrays in the final loop.
			int[] nameIds = new int[]
			{
				2884444, 2884710, 2884848, 2885326, 2885474,
				2885622, 2886032, 2886286, 2886500, 2886662,
				2887028, 2887340, 2887898, 2888686, 2888740
			};
			string[] names = new string[nameIds.Length];
			for (int index = 0; index < nameIds.Length; index++)
			{
				names[index] = StringTable.StringTable.GetString2(nameIds[index]);
			}
			js.AppendLine(StringTable.StringTable.GetString2(1052800));
			js.AppendLine(StringTable.StringTable.GetString2(1053224));
			// Outside a request, requestUrl stays empty and the line built from it is still written.
			if (System.Web.HttpContext.Current != null)
			{
				// The value appended at the end is only the current millisecond (0–999), not a
				// full timestamp, so two requests can produce the same suffix.
				requestUrl = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(143306) + DateTime.Now.Millisecond;
			}
			js.AppendLine(StringTable.StringTable.GetString2(2889040));
			js.AppendLine(StringTable.StringTable.GetString2(2893172));
			js.AppendLine(StringTable.StringTable.GetString2(2926368));
			js.AppendLine(StringTable.StringTable.GetString2(2985710));
			int[] valueIds = new int[]
			{
				2986002, 2986680, 2986884, 2987002, 2987136,
				2987268, 2987496, 2987604, 2987712, 2987936,
				2988476, 2988506, 2988562, 2988620, 2988776
			};
			string[] values = new string[valueIds.Length];
			for (int index = 0; index < valueIds.Length; index++)
			{
				values[index] = StringTable.StringTable.GetString2(valueIds[index]);
			}
			js.AppendLine(StringTable.StringTable.GetString2(2988960));
			js.AppendLine(StringTable.StringTable.GetString2(1786222) + requestUrl + StringTable.StringTable.GetString2(2495508));
			js.AppendLine(StringTable.StringTable.GetString2(2989300));
			js.AppendLine(StringTable.StringTable.GetString2(2989674));
			js.AppendLine(StringTable.StringTable.GetString2(2989892));
			int[] linePrefixIds = new int[]
			{
				2989924, 2990144, 2990288, 2990434, 2990564,
				2990692, 2990824, 2990970, 2991110, 2991250,
				2991394, 2991586, 2991726, 2991902, 2992024
			};
			int[] lineSuffixIds = new int[]
			{
				1803842, 1804108, 1804358, 1804586, 1804812,
				1805048, 1805300, 1805548, 1805784, 1806024,
				1806308, 1806524, 1806782, 1807018, 1807282
			};
			// The loop length comes from linePrefixIds, but the loop also indexes lineSuffixIds,
			// names and values. All four arrays must stay 15 entries long, or an
			// IndexOutOfRangeException is thrown.
			for (int index = 0; index < linePrefixIds.Length; index++)
			{
				// For index 0 the line is built in this order: prefix 0, names[0], the shared
				// separator from id 2990098, values[0], then suffix 0.
				js.AppendLine(StringTable.StringTable.GetString2(linePrefixIds[index]) + names[index] + StringTable.StringTable.GetString2(2990098) + values[index] + StringTable.StringTable.GetString2(lineSuffixIds[index]));
			}
			return js;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			// This markup is a fixed literal and does not depend on the request, unlike the script
			// from EpClientJS.
			html.AppendLine("<!-- HUNCA控件-->");
			html.AppendLine("<OBJECT classid=\"clsid:3630DA21-8A97-469E-B290-53997704A5E7\"");
			html.AppendLine("codebase=\"http://localhost/AddIn/Hunca_Setup.CAB#version=1,4,2,11\" ");
			html.AppendLine("width=\"14\" height=\"14\" id=\"Hunca\" name=\"Hunca\"></OBJECT>");
			return html;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string DataVerifyOnServer(string inData, string stripCert, string signature)
		{
			string result;
			try
			{
				this.WriteLog(CABase.LogLevel.Debug, "---进入VerifyUsingPKCS1细签名验证方法---");
				Hunca hunca = new Hunca();
				// A code of 200 is the only result treated as a match; any other value leads to a
				// second attempt.
				int verifyCode = hunca.HuncaVerify(stripCert, inData, signature);
				this.WriteLog(CABase.LogLevel.Debug, "---HuncaVerify细签名验证方法成功---" + verifyCode);
				if (verifyCode == 200)
				{
					result = "ok";
				}
				else
				{
					// The second attempt checks the signature against the Base64 of the UTF-8
					// bytes of inData. For example, "ab" becomes the bytes 61 62 and then "YWI=".
					// This lets signatures made over the encoded form still verify.
					byte[] dataBytes = Encoding.UTF8.GetBytes(inData);
					string inData2 = Convert.ToBase64String(dataBytes);
					verifyCode = hunca.HuncaVerify(stripCert, inData2, signature);
					if (verifyCode == 200)
					{
						result = "ok";
					}
					else
					{
						result = "error";
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception, including one from constructing Hunca or from the second attempt,
				// is logged with its message and stack trace and returned as "error" instead of
				// being rethrown.
				this.WriteLog(CABase.LogLevel.Error, StringTable.StringTable.GetString2(2995792) + ex.Message + Environment.NewLine + StringTable.StringTable.GetString2(2995838) + ex.StackTrace);
				result = "error";
			}
			return result;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override Dictionary<string, string> T_SignInfo()
		{
			// A new dictionary with the same three fixed key/value pairs is built on every call.
			return new Dictionary<string, string>
			{
				{
					"ckCert",
					"*.ckCert"
				},
				{
					"ckText",
					"*.ckText"
				},
				{
					"ckSignature",
					"*.ckAttachedSign"
				}
			};
		}
	}
}
