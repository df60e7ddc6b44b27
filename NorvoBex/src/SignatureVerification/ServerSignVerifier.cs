/*
 * Verifies a signature on the server through the GMService client, and otherwise supplies fixed
 * client script and settings much like CertificateChecker. DataVerifyOnServer reads app ID,
 * operator ID and service URL from app settings and gives the first two string-table defaults. It
 * then sends a signed-data check and, if that returns non-zero, a signed-message check. Any
 * exception is logged and mapped to the same entry as when both checks fail.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Web;
using NorvoBex;
using NorvoBex.GDCAGMService;
using CaProviders;



namespace SignatureVerification
{
	using StringTable = global::StringTable.StringTable;
	internal class ServerSignVerifier : CertificateDeviceProvider
	{

		public override int CAType()
		{
			return 255;
		}

		public override string DataVerifyOnServer(string orgdata, string cert, string signdata)
		{
			// A missing key yields null, which the IsNullOrEmpty checks below treat like an empty
			// value.
			string appID = System.Configuration.ConfigurationManager.AppSettings[StringTable.GetString2(3307060)];
			string operID = System.Configuration.ConfigurationManager.AppSettings[StringTable.GetString2(3307082)];
			string url = System.Configuration.ConfigurationManager.AppSettings[StringTable.GetString2(3307106)];
			// A missing app ID is logged before the fallback, but a missing operator ID below
			// falls back silently.
			if (string.IsNullOrEmpty(appID))
			{
				this.WriteLog(CABase.LogLevel.Info, StringTable.GetString2(3307136));
				appID = StringTable.GetString2(1365806);
			}
			if (string.IsNullOrEmpty(operID))
			{
				operID = StringTable.GetString2(856074);
			}
			try
			{
				// A new client is made on each call, and nothing is cached between verifications.
				GMService gMService = new GMService();
				var request = new VerifySDReq();
				// Without a configured URL the client keeps its built-in default Url.
				if (!string.IsNullOrEmpty(url))
				{
					gMService.Url = url;
				}
				request.appID = appID;
				request.operID = operID;
				// ASCIIEncoding.Default is the inherited Encoding.Default, so these bytes use the
				// platform default encoding, not strictly ASCII.
				request.orgData = System.Text.ASCIIEncoding.Default.GetBytes(orgdata);
				request.signerCert = cert;
				request.signedData = signdata;
				VerifySDResp response = gMService.VerifySignedData(request);
				// A zero result skips the fallback and goes straight to the final return.
				if (response.result != 0)
				{
					WriteLog(LogLevel.Info, StringTable.GetString2(3307184) + response.result.ToString());
					// The fallback sends only the signed data, without the original data or the
					// signer certificate.
					VerifySMReq messageRequest = new VerifySMReq();
					messageRequest.appID = appID;
					messageRequest.operID = operID;
					messageRequest.signedData = signdata;
					VerifySMResp messageResponse = gMService.VerifySignedMessage(messageRequest);
					// Only when both results are non-zero is the 11324 entry returned; a zero here
					// falls through to the same return as a first-try pass.
					if(messageResponse.result != 0)
					{
						WriteLog(LogLevel.Info, StringTable.GetString2(3307224) + messageResponse.result.ToString());
						return StringTable.GetString2(11324);
					}
				}
				return StringTable.GetString2(69826);
			}
			catch (System.Exception ex)
			{
				// This returns the same entry as a double rejection, so the return value alone
				// cannot tell a service error from a rejected signature.
				WriteLog(NorvoBex.CABase.LogLevel.Error, StringTable.GetString2(3307264) + ex.Message + Environment.NewLine + StringTable.GetString2(3307296) + ex.StackTrace);
				return StringTable.GetString2(11324);
			}
		}

		public override System.Text.StringBuilder EpClientJS()
		{
			StringBuilder buffer = new StringBuilder();
			string strApplicationPath = "";
			if (System.Web.HttpContext.Current != null)
			{
				// Appends the current millisecond (0–999) after a separator, so generated URLs
				// usually change between requests.
				strApplicationPath = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.GetString2(143306) + System.DateTime.Now.Millisecond.ToString();
			}
			buffer.AppendLine(StringTable.GetString2(1706314));
			buffer.AppendLine(StringTable.GetString2(1706522) + strApplicationPath + StringTable.GetString2(836008));
			buffer.AppendLine(StringTable.GetString2(836532));
			buffer.AppendLine(StringTable.GetString2(1707228));
			buffer.AppendLine(StringTable.GetString2(1707594));
			buffer.AppendLine(StringTable.GetString2(838454));
			buffer.AppendLine(StringTable.GetString2(838832));
			buffer.AppendLine(StringTable.GetString2(1707978));
			buffer.AppendLine(StringTable.GetString2(1708476));
			buffer.AppendLine(StringTable.GetString2(1709012));
			buffer.AppendLine(StringTable.GetString2(2246660));
			buffer.AppendLine(StringTable.GetString2(841072));
			buffer.AppendLine(StringTable.GetString2(3307324));
			buffer.AppendLine(StringTable.GetString2(1710156));
			buffer.AppendLine(StringTable.GetString2(842504));
			buffer.AppendLine(StringTable.GetString2(3307800));
			buffer.AppendLine(StringTable.GetString2(1710924));
			buffer.AppendLine(StringTable.GetString2(3308196));
			buffer.AppendLine(StringTable.GetString2(1711576));
			buffer.AppendLine(StringTable.GetString2(845008));
			buffer.AppendLine(StringTable.GetString2(845460));
			buffer.AppendLine(StringTable.GetString2(845748));
			return buffer;
		}

		public override System.Text.StringBuilder EpClientObj()
		{
			StringBuilder buffer = new StringBuilder();
			// Two fixed lines, whereas CertificateChecker returns an empty object builder.
			buffer.AppendLine(StringTable.GetString2(850248));
			buffer.AppendLine(StringTable.GetString2(265148));
			return buffer;
		}

		public override string EpClientAxdName()
		{
			return "";
		}

		public override System.Text.StringBuilder EpClientJS4JS()
		{
			StringBuilder buffer = new StringBuilder();
			return buffer;
		}

		public override string ZhengShuType()
		{
			return StringTable.GetString2(69820);
		}

		public override Dictionary<string, string> T_SignInfo()
		{
			// Same three keys as CertificateChecker.T_SignInfo, with different values for the
			// second and third, rebuilt on every call.
			return new Dictionary<string, string>() { {StringTable.GetString2(122908), StringTable.GetString2(122920)}, {StringTable.GetString2(122932), StringTable.GetString2(3308594)}, {StringTable.GetString2(125756), StringTable.GetString2(3311534)} };
		}

		public override bool NeedRootCheck()
		{
			return false;
		}

	}
}
