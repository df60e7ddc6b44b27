/*
 * Wraps the certificate service's remote operations as static calls. Each method copies its
 * arguments into a request entity, serializes it to JSON, posts it to a resource-string path
 * through CertificateClient.CertificateApi, and deserializes the reply into a ResultEnity.
 * getCertStatus, updateAndDownloadCert and doZhifu return the reply's custom payload only when
 * status.code converts to 200, and otherwise throw with the code and text. getCAStatus reports the
 * same check as a bool, while queryOrder skips it and reads a pay-status flag. Errors from
 * posting, parsing or converting are rethrown to the caller.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ResponseCodes;
using TokenGeneration;
using UpdateCertUnits.Util;

namespace UpdateCertUnits
{
	public class UpdateCert
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static CertStatusCustomEnity getCertStatus(string deviceNum, string signatureCert, string dogNum, string encryptionCert)
		{
			bool succeeded = false;
			int statusCode = 0;
			ResultEnity<CertStatusCustomEnity, StatusEnity> resultEnity = null;
			string responseJson = "";
			DeviceDataEnity deviceDataEnity = new DeviceDataEnity();
			deviceDataEnity.deviceNum = deviceNum;
			deviceDataEnity.signatureCert = signatureCert;
			deviceDataEnity.dogNum = dogNum;
			deviceDataEnity.encryptionCert = encryptionCert;
			string requestJson = JsonConvert.SerializeObject(deviceDataEnity);
			try
			{
				responseJson = CertificateClient.CertificateApi.PostCertRequest(Localization.StringResources.GetString(586), requestJson);
				// A reply that is the JSON literal null deserializes to null, so the next line
				// throws NullReferenceException, which the catch rethrows.
				resultEnity = (ResultEnity<CertStatusCustomEnity, StatusEnity>)JsonConvert.DeserializeObject(responseJson, typeof(ResultEnity<CertStatusCustomEnity, StatusEnity>));
				statusCode = Convert.ToInt32(resultEnity.status.code);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			// The cast accepts any int, so a code such as 404 becomes an unnamed ResultCode, fails
			// the comparison and leads to the throw below.
			CodeTable.ResultCode resultCode = (CodeTable.ResultCode)statusCode;
			succeeded = (resultCode == CodeTable.ResultCode.Success);
			if (succeeded)
			{
				return resultEnity.custom;
			}
			// The message joins two resource strings around the service's code and text;
			// resultEnity is non-null here because a null would already have thrown inside the
			// try.
			throw new Exception(Localization.StringResources.GetString(616) + resultEnity.status.code + Localization.StringResources.GetString(642) + resultEnity.status.text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static UpdateCertCustomEnity updateAndDownloadCert(string deviceNum, string signatureCert, string encryptionCert, string dogNum, string dn, string p10)
		{
			bool succeeded = false;
			int statusCode = 0;
			ResultEnity<UpdateCertCustomEnity, StatusEnity> resultEnity = null;
			string responseJson = "";
			// Uses the same device fields as getCertStatus plus the distinguished name and the P10
			// request string, and posts to a different resource path.
			DeviceDataEnity_P10 deviceDataEnity_P = new DeviceDataEnity_P10();
			deviceDataEnity_P.deviceNum = deviceNum;
			deviceDataEnity_P.signatureCert = signatureCert;
			deviceDataEnity_P.encryptionCert = encryptionCert;
			deviceDataEnity_P.dogNum = dogNum;
			deviceDataEnity_P.distinguishedName = dn;
			deviceDataEnity_P.P10Request = p10;
			string requestJson = JsonConvert.SerializeObject(deviceDataEnity_P);
			try
			{
				responseJson = CertificateClient.CertificateApi.PostCertRequest(Localization.StringResources.GetString(648), requestJson);
				resultEnity = (ResultEnity<UpdateCertCustomEnity, StatusEnity>)JsonConvert.DeserializeObject(responseJson, typeof(ResultEnity<UpdateCertCustomEnity, StatusEnity>));
				statusCode = Convert.ToInt32(resultEnity.status.code);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			CodeTable.ResultCode resultCode = (CodeTable.ResultCode)statusCode;
			succeeded = (resultCode == CodeTable.ResultCode.Success);
			if (succeeded)
			{
				return resultEnity.custom;
			}
			throw new Exception(Localization.StringResources.GetString(694) + resultEnity.status.code + Localization.StringResources.GetString(642) + resultEnity.status.text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static ZhiFuCustomEnity doZhifu(string deviceNum, string signatureCert, string encryptionCert, string dogNum, string dn, string renewalDuration, string paywaycode, string endtime)
		{
			bool succeeded = false;
			int statusCode = 0;
			ResultEnity<ZhiFuCustomEnity, StatusEnity> resultEnity = null;
			string responseJson = "";
			// Besides the device fields, the request carries renewalDuration, paywaycode and
			// endtime as strings that are passed on without parsing.
			ZhiFuDataEnity zhiFuDataEnity = new ZhiFuDataEnity
			{
				deviceNum = deviceNum,
				signatureCert = signatureCert,
				encryptionCert = encryptionCert,
				dogNum = dogNum,
				distinguishedName = dn,
				renewalDuration = renewalDuration,
				paywaycode = paywaycode,
				endtime = endtime
			};
			string requestJson = JsonConvert.SerializeObject(zhiFuDataEnity);
			try
			{
				// Posts through PostCertRequestAlt instead of PostCertRequest; doZhifu, queryOrder
				// and getCAStatus all take this route.
				responseJson = CertificateClient.CertificateApi.PostCertRequestAlt(Localization.StringResources.GetString(718), requestJson);
				resultEnity = (ResultEnity<ZhiFuCustomEnity, StatusEnity>)JsonConvert.DeserializeObject(responseJson, typeof(ResultEnity<ZhiFuCustomEnity, StatusEnity>));
				statusCode = Convert.ToInt32(resultEnity.status.code);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			CodeTable.ResultCode resultCode = (CodeTable.ResultCode)statusCode;
			succeeded = (resultCode == CodeTable.ResultCode.Success);
			if (succeeded)
			{
				return resultEnity.custom;
			}
			throw new Exception(Localization.StringResources.GetString(736) + resultEnity.status.code + Localization.StringResources.GetString(642) + resultEnity.status.text);
		}

		/// <summary>
		/// Looks up an order by merchant order number and pay-way code. No status code is checked,
		/// so any reply returns normally as long as status.paystatus converts to a bool.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static OrderCustomEnity queryOrder(string merchantorderno, string paywaycode)
		{
			bool flag = false;
			ResultEnity<PayStatusEnity> resultEnity = null;
			OrderCustomEnity orderCustomEnity = new OrderCustomEnity();
			string text = "";
			OrderDataEnity orderDataEnity = new OrderDataEnity();
			orderDataEnity.merchantorderno = merchantorderno;
			orderDataEnity.paywaycode = paywaycode;
			string text2 = JsonConvert.SerializeObject(orderDataEnity);
			try
			{
				text = CertificateClient.CertificateApi.PostCertRequestAlt(Localization.StringResources.GetString(754), text2);
				resultEnity = (ResultEnity<PayStatusEnity>)JsonConvert.DeserializeObject(text, typeof(ResultEnity<PayStatusEnity>));
				// A null paystatus converts to false instead of throwing.
				flag = Convert.ToBoolean(resultEnity.status.paystatus);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			orderCustomEnity.paystatus = flag;
			orderCustomEnity.text = resultEnity.status.text;
			return orderCustomEnity;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static bool getCAStatus(string status, string logs, string deviceNum, string signatureCert)
		{
			bool result = false;
			int statusCode = 0;
			ResultEnity<StatusEnity> resultEnity = null;
			string responseJson = "";
			CAStatusEnity caStatusEnity = new CAStatusEnity();
			caStatusEnity.status = status;
			caStatusEnity.logs = logs;
			caStatusEnity.deviceNum = deviceNum;
			caStatusEnity.signatureCert = signatureCert;
			string requestJson = JsonConvert.SerializeObject(caStatusEnity);
			try
			{
				responseJson = CertificateClient.CertificateApi.PostCertRequestAlt(Localization.StringResources.GetString(778), requestJson);
				resultEnity = (ResultEnity<StatusEnity>)JsonConvert.DeserializeObject(responseJson, typeof(ResultEnity<StatusEnity>));
				statusCode = Convert.ToInt32(resultEnity.status.code);
			}
			catch (Exception ex)
			{
				throw ex;
			}
			CodeTable.ResultCode resultCode = (CodeTable.ResultCode)statusCode;
			// Unlike the three methods above, a non-200 code yields false instead of an exception;
			// only failures to post or parse still throw.
			if (resultCode == CodeTable.ResultCode.Success)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public UpdateCert()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static UpdateCert()
		{
		}

		/// <summary>
		/// Set once when the type initializer runs, before the first static call. An exception in
		/// BuildToken surfaces as TypeInitializationException and leaves UpdateCert unusable for
		/// the rest of the process.
		/// </summary>
		private static string token = TokenFactory.BuildToken();
	}
}
