using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using ResourceStrings;
using NorvoBex;
using NorvoBex.PHIDService;

namespace CaClient
{
    using StringTable = ResourceStrings.StringTable;
    /// <summary>
    /// Wraps a COM control created from a CLSID and called late-bound by member name; CAType,
    /// GetProgID and the EpClient* members give fixed values for this CA.
    /// </summary>
    class CaDeviceGateway : NorvoBex.CommonCA
	{
		public override int CAType()
		{
			return 133;
		}
		public override string[] GetProgID()
		{
			return progIds;
		}
		/// <summary>
		/// Returns 1 once the control is created, or 0 after logging the error; hWnd is not passed
		/// to the control.
		/// </summary>
		public override int CAInit(int hWnd)
		{
			try
			{
				Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(970842)));
				caControl = Activator.CreateInstance(comType);
				return 1;
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(970918) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
				return 0;
			}
		}
		public override void CAClose()
		{
			caControl = null;
		}
		/// <summary>
		/// Works with or without CAInit: a control created here is dropped in finally, so a control
		/// made by CAInit is never released by this call. Any failure returns an empty string.
		/// </summary>
		public override string GetDeviceNum()
		{
			bool createdHere = false;
			try
			{
				if (caControl == null)
				{
					Type comType = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(970842)));
					caControl = Activator.CreateInstance(comType);
					createdHere = true;
				}
				var hDeviceResult = caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(970978), BindingFlags.InvokeMethod, null, caControl, new object[] { }).ToString();
				return hDeviceResult;
			}
			catch
			{
				return "";
			}
			finally
			{
				if (createdHere)
				{
					caControl = null;
				}
			}
		}
		/// <summary>
		/// Precondition: CAInit has succeeded. With caControl null this throws, since there is no
		/// catch here.
		/// </summary>
		public override string CheckKey()
		{
			var comType = caControl.GetType();
			var methodResult = comType.InvokeMember(StringTable.uxNGTSVKIAB(971020), BindingFlags.InvokeMethod, null, caControl, new object[] { });
			return methodResult.ToString();
		}
		/// <summary>
		/// Clears the cached serial first, so the next certificate getter fetches it again from the
		/// control. Returns 1 only when the control's result equals that one table string;
		/// otherwise it makes a second call and returns 0.
		/// </summary>
		public override int CertInit(int hWnd, string userPin, string certSN)
		{
			try
			{
				certSerial = "";
				var comType = caControl.GetType();
				var methodResult = comType.InvokeMember(StringTable.uxNGTSVKIAB(971048), BindingFlags.InvokeMethod, null, caControl, new object[] { 1 }).ToString();
				if (methodResult == StringTable.uxNGTSVKIAB(4504))
				{
					return 1;
				}
				caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971076), BindingFlags.InvokeMethod, null, caControl, new object[] { });
				return 0;
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(971098) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
				return 0;
			}
		}
		/// <summary>
		/// The first call must come before the second, whose result is the value cached in
		/// certSerial.
		/// </summary>
		public string FetchCertSerial()
		{
			caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971130), BindingFlags.InvokeMethod, null, caControl, new object[] { });
			return caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971150), BindingFlags.InvokeMethod, null, caControl, new object[] { }).ToString();
		}

		/// <summary>
		/// Every certificate getter fills certSerial on first use when it is empty. GetCertSN and
		/// GetCertDN call the same member and differ only by selector, 2 or 7.
		/// </summary>
		public override string GetCertSN()
		{
			try
			{
				if (string.IsNullOrEmpty(certSerial)) 
				{
					certSerial = FetchCertSerial();
				}
				return caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971170), BindingFlags.InvokeMethod, null, caControl, new object[] { certSerial, 2 }).ToString();
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(971204) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
				return "";
			}
		}
		/// <summary>
		/// The serial is fetched before the try, so errors from that fetch reach the caller
		/// unlogged.
		/// </summary>
		public override string GetCertUnitName()
		{
			if (string.IsNullOrEmpty(certSerial)) 
			{
				certSerial = FetchCertSerial();
			}
			try
			{
				return caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971240), BindingFlags.InvokeMethod, null, caControl, new object[] { certSerial, StringTable.uxNGTSVKIAB(971278) }).ToString();
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(971308) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
				return "";
			}
		}
		public override string GetCertValidDate()
		{
			try
			{
				if (string.IsNullOrEmpty(certSerial)) 
				{
					certSerial = FetchCertSerial();
				}
				return caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971240), BindingFlags.InvokeMethod, null, caControl, new object[] { certSerial, StringTable.uxNGTSVKIAB(971346) }).ToString();
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(971376) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
				return "";
			}
		}
		public override string GetCertDN(string hex)
		{
			try
			{
				if (string.IsNullOrEmpty(certSerial)) 
				{
					certSerial = FetchCertSerial();
				}
				return caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971170), BindingFlags.InvokeMethod, null, caControl, new object[] { certSerial, 7 }).ToString();
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(971416) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
				return "";
			}
		}
		public override string GetCertConext()
		{
			try
			{
				return caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971456), BindingFlags.InvokeMethod, null, caControl, new object[] { }).ToString();
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(971494) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
				return "";
			}
		}
		/// <summary>
		/// CertUsedToSign is not passed on; the control always gets 33772, the same value
		/// DataVerify and DecryptDataOnServer pass.
		/// </summary>
		public override string SignData(string strDataToBeSigned, short CertUsedToSign)
		{
			try
			{
				// On failure the logged text includes the data to be signed.
				return caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971536), BindingFlags.InvokeMethod, null, caControl, new object[] { strDataToBeSigned, 33772 }).ToString();
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(971556) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace + StringTable.uxNGTSVKIAB(32656) + strDataToBeSigned);
				return "";
			}
		}
		/// <summary>
		/// Only a control result of 1 gives the first table string; any other result or any
		/// exception gives the second.
		/// </summary>
		public override string DataVerify(string strDataToBeVerified, string strSignedData, string strCert, short certType, string strSignatureAlgorithm, short base64Encoded, short encodingFormat)
		{
			try
			{
				// The control takes the signed data before the original data, the reverse of this
				// method's parameter order.
				var result = caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971582), BindingFlags.InvokeMethod, null, caControl, new object[] { strSignedData, strDataToBeVerified, strCert, 33772 });
				if (Convert.ToInt32(result)==1) 
				{
					return StringTable.uxNGTSVKIAB(4400);
				}
				return StringTable.uxNGTSVKIAB(4504);
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(971614) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace + StringTable.uxNGTSVKIAB(32818) + strDataToBeVerified + StringTable.uxNGTSVKIAB(32832) + strSignedData + StringTable.uxNGTSVKIAB(32854) + strCert);
				return StringTable.uxNGTSVKIAB(4504);
			}
		}
		/// <summary>
		/// Always returns the same string DataVerify returns when the control does not report 1.
		/// </summary>
		public override string DataVerifyOnServer(string strDataToBeVerified, string strSignedData, string strCert)
		{
			try
			{
				return StringTable.uxNGTSVKIAB(4504);
			}
			catch (Exception exception)
			{
				var infoVar = CABase.LogLevel.Info;
				WriteLog(infoVar, StringTable.uxNGTSVKIAB(971640) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
				return StringTable.uxNGTSVKIAB(4400);
			}
		}
		public override string GetCertEncrypt()
		{
			try
			{
				var result = caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971672), BindingFlags.InvokeMethod, null, caControl, new object[] { }).ToString();
				ShowLog(StringTable.uxNGTSVKIAB(971702) + result);
				return result;
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(971728) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
				return "";
			}
		}
		#region epcloud
		/// <summary>
		/// With a file at encryptSKPath, its text is used with four table strings removed and the
		/// certificate serial is passed as empty. Otherwise the control's own value and the serial
		/// are used.
		/// </summary>
		public override string GetEncryptSK(string pin, string encryptSKPath)
		{
			string encryptstring = string.Empty;
			if (File.Exists(encryptSKPath)) 
			{
				ShowLog(StringTable.uxNGTSVKIAB(971770));
				encryptstring = File.ReadAllText(encryptSKPath).Replace(StringTable.uxNGTSVKIAB(752), "").Replace(StringTable.uxNGTSVKIAB(810), "");
				encryptstring = encryptstring.Replace(StringTable.uxNGTSVKIAB(864), "");
				encryptstring = encryptstring.Replace(StringTable.uxNGTSVKIAB(870), "");

				try
				{
					// Makes the same call with 1 that CertInit makes; its result is not checked.
					caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971048), BindingFlags.InvokeMethod, null, caControl, new object[] { 1 }).ToString();
					return caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971802), BindingFlags.InvokeMethod, null, caControl, new object[] { pin, encryptstring, "", StringTable.uxNGTSVKIAB(971828), StringTable.uxNGTSVKIAB(971844) }).ToString();
				}
				catch (Exception exception)
				{
					ShowLog(StringTable.uxNGTSVKIAB(971856) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
					return "";
				}
			}
			else 
			{
				ShowLog(StringTable.uxNGTSVKIAB(971890));
				try
				{
					// GetCertEncrypt returns an empty string on failure, and the call below still
					// goes ahead with it.
					string encryptcert = GetCertEncrypt();

					if (string.IsNullOrEmpty(certSerial))
					{
						certSerial = FetchCertSerial();
					}
					// CA-> 证书原文
					// UserPin-> 用户PIN码
					// 默认SGD_SM2_1 0x00020100
					// 具体算法标识参见附录：SGD_SM2_1 0x00020100
					// 文件绝对路径+文件名 和 BASE64字串两种形式，在base64字串前需要加上"base64://"标识
					// ENCRYPT-SK=””
					return caControl.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971802), BindingFlags.InvokeMethod, null, caControl, new object[] { pin, encryptcert, certSerial, StringTable.uxNGTSVKIAB(971828), StringTable.uxNGTSVKIAB(971844) }).ToString();
				}
				catch (Exception exception)
				{
					ShowLog(StringTable.uxNGTSVKIAB(971922) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
					return "";
				}
			}
		}
		public override string GetDecryptSK(string pin)
		{
			try
			{
				return "";
			}
			catch (Exception exception)
			{
				ShowLog(StringTable.uxNGTSVKIAB(971956) + exception.Message + Environment.NewLine + StringTable.uxNGTSVKIAB(970950) + exception.StackTrace);
				return "";
			}
		}
		#endregion epcloud
		public override StringBuilder EpClientJS()
		{
			StringBuilder js = new StringBuilder();
			js.AppendLine(StringTable.uxNGTSVKIAB(93896));
			js.AppendLine(StringTable.uxNGTSVKIAB(971986));
			js.AppendLine(StringTable.uxNGTSVKIAB(972318));
			js.AppendLine(StringTable.uxNGTSVKIAB(972492));
			js.AppendLine(StringTable.uxNGTSVKIAB(972960));
			js.AppendLine(StringTable.uxNGTSVKIAB(973456));
			js.AppendLine(StringTable.uxNGTSVKIAB(973828));
			js.AppendLine(StringTable.uxNGTSVKIAB(974192));
			js.AppendLine(StringTable.uxNGTSVKIAB(134540));
			js.AppendLine(StringTable.uxNGTSVKIAB(95824));
			js.AppendLine(StringTable.uxNGTSVKIAB(974580));
			js.AppendLine(StringTable.uxNGTSVKIAB(975072));
			js.AppendLine(StringTable.uxNGTSVKIAB(975508));
			js.AppendLine(StringTable.uxNGTSVKIAB(975984));
			js.AppendLine(StringTable.uxNGTSVKIAB(976444));
			js.AppendLine(StringTable.uxNGTSVKIAB(976818));
			js.AppendLine(StringTable.uxNGTSVKIAB(97536));
			return js;
		}
		public override StringBuilder EpClientObj()
		{
			StringBuilder html = new StringBuilder();
			html.AppendLine(StringTable.uxNGTSVKIAB(97742));
			return html;
		}
		public override string EpClientAxdName()
		{
			return "";
		}
		public override string ZhengShuType()
		{
			return StringTable.uxNGTSVKIAB(13234);
		}
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder js = new StringBuilder();
			return js;
		}
		/// <summary>
		/// Uses its own control instance, separate from caControl and not released by CAClose.
		/// There is no catch here, so any COM or service error reaches the caller.
		/// </summary>
		public override string DecryptDataOnServer(string strWrapedEnvelopeData)
		{
			Type type = Type.GetTypeFromCLSID(new Guid(StringTable.uxNGTSVKIAB(970842)));
			object envelopeComObject = Activator.CreateInstance(type);

			string cert = envelopeComObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971150), BindingFlags.InvokeMethod, null, envelopeComObject, new object[] { }).ToString();

			// The serial read above must come first, because it is the key for this lookup.
			string wrapedkey = envelopeComObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971240), BindingFlags.InvokeMethod, null, envelopeComObject, new object[] { cert, StringTable.uxNGTSVKIAB(977214) }).ToString();
			
			string signeddata = envelopeComObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971536), BindingFlags.InvokeMethod, null, envelopeComObject, new object[] { wrapedkey, 33772 }).ToString();
			
			BusinesslicEnvelopeService businesslicEnvelopeService = new BusinesslicEnvelopeService();
			string wrapinfo = businesslicEnvelopeService.BusinessLicenceUnenvelop(cert, wrapedkey, signeddata);

			wrapinfo = businesslicEnvelopeService.BusinessLicenceRegisterandGetPubkey(cert, signeddata);
			// The value from the registration call is handed to the control before it is read with
			// the member GetCertEncrypt uses; that read follows this step.
			envelopeComObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(977244), BindingFlags.InvokeMethod, null, envelopeComObject, new object[] { wrapinfo });

			string enstring = envelopeComObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971672), BindingFlags.InvokeMethod, null, envelopeComObject, new object[] { }).ToString();

			string result = envelopeComObject.GetType().InvokeMember(StringTable.uxNGTSVKIAB(971802), BindingFlags.InvokeMethod, null, envelopeComObject, new object[] { 12345, enstring, cert, 131328, 1025 }).ToString();

			return businesslicEnvelopeService.BusinessLicenceUnenvelop(cert, signeddata, result);
		}
		
		public override int CheckUserPin(string userPin)
		{
			return 1;
		}

		public override int GetCerType()
		{
			return 1;
		}		


		public override bool NeedRootCheck() {
			return false;
		}


		/// <summary>
		/// Dictionary.Add throws on a repeated key, so the three keys must stay distinct.
		/// </summary>
		public override Dictionary<string, string> T_SignInfo()
		{
			var result = new Dictionary<string, string>();
			result.Add(StringTable.uxNGTSVKIAB(29190), StringTable.uxNGTSVKIAB(29202));
			result.Add(StringTable.uxNGTSVKIAB(29214), StringTable.uxNGTSVKIAB(97960));
			result.Add(StringTable.uxNGTSVKIAB(31974), StringTable.uxNGTSVKIAB(98212));
			return result;
		}

		public CaDeviceGateway()
		{
			progIds = new string[] { StringTable.uxNGTSVKIAB(98440) };
			// Starting empty makes the first certificate getter fetch the serial.
			certSerial = "";
		}
		private string[] progIds;
		private object caControl;
		private string certSerial;

	}
}
