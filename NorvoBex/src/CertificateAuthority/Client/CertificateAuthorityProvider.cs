/*
 * Wraps an ActiveX security control, hosted on a container form, behind the CommonCA provider
 * interface. CAInit creates the container and stores its control in a static field that the
 * certificate, signing and encryption methods all go through, so CAInit must succeed before any of
 * them is used. CAClose disposes the container. Most certificate operations list the subject
 * names, open the matching certificate, then read a field, sign or encrypt; they log any exception
 * and return an empty string or 0. The class also emits page script and an OBJECT tag that drive a
 * similar control in the browser, and it reads a device serial through a second control.
 */
namespace CertificateAuthority.Client {
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using AxAXSECURITYLib;
using SecurityContainer = NorvoBex.NMCAFrm;

using NorvoBex;

/// <summary>
/// The Obsolete attribute makes every compile that references this class report a warning carrying
/// the attribute's message.
/// </summary>
[Obsolete("作废，具体咨询CA组")]
class CertificateAuthorityProvider : NorvoBex.CommonCA {
	/// <summary>
	/// This field is static, so all instances share one control. It stays null until CAInit
	/// succeeds, and methods that use it earlier fail inside their try blocks and report failure.
	/// </summary>
	static AxAXSecurity securityControl;
	/// <summary>
	/// CAClose disposes this container and sets it to null. A second CAClose does nothing because
	/// of the null check.
	/// </summary>
	static SecurityContainer container;
	private string[] progIds;

	public CertificateAuthorityProvider() {
		// Both program IDs are read from the resource table by numeric key. GetProgID returns this
		// same array instance, not a copy.
		progIds = new string[] { Resources.ResourceStrings.PegEaArn7r(349420), Resources.ResourceStrings.PegEaArn7r(1183998) };
	}

	public override int CAType() {
		return 9;
	}

	public override string[] GetProgID() {
		return progIds;
	}

	public override int CAInit(int page) {
		int l_iResult;

		try {
			// Building the container form also builds its hosted control, which is kept for all
			// later calls. The page argument is not read. The method returns 1 on success, or 0
			// after logging the exception.
			container = new SecurityContainer();
			securityControl = container.axAXSecurity1;

			l_iResult = 1;

		} catch (Exception ex) {
			WriteLog(CABase.LogLevel.Error, "CAInit failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
			l_iResult = 0;
		}

		return l_iResult;
	}

	public override int CertInit(int CertReason, string CertPath, string RootCertPath) {
		int l_iResult;
		string l_s;

		try {
			// GetAllDN's result is split on commas, and the number of parts picks what to open.
			// For example, "A,B" gives two parts and opens "CN=A" by name. Text with no comma
			// gives one part and returns 0. Three or more parts call OpenCert with selector 0 and
			// an empty name. CertReason, CertPath and RootCertPath are not read.
			l_s = securityControl.GetAllDN(1, "", (short)1);
			string[] subStr = l_s.Split(new char[1] {','});
			if (subStr.Length < 2) {
				l_iResult = 0;
				return l_iResult;
			} else if (subStr.Length == 2) {
				securityControl.OpenCert(1, "CN=" + subStr[0], (short)1);
			} else {
				securityControl.OpenCert(0, "",  1);
			}

			l_iResult = 1;

		} catch (Exception ex) {
			WriteLog(CABase.LogLevel.Error, "CertInit failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
			l_iResult = 0;
		}

		return l_iResult;
	}

	public override void CAClose() {
		if (null != container) {
			container.Dispose();
			container = null;
		}
	}

	/// <summary>
	/// This repeats CertInit's selection, reads info field 1 of the open certificate, and returns
	/// what tBvyvopQj makes of that text and key. Exceptions are not caught here, so the public
	/// callers below wrap the call in their own try.
	/// </summary>
	public string GetCertCommonName(string key) {
		string l_s;
		string[] subStr;
		string CDN;
		string l_str14;
		l_s = securityControl.GetAllDN(1, "", (short)1);

		subStr = l_s.Split(new char[1] {','});
		// Unlike CertInit, fewer than two parts does not stop the method. GetCertInfo then reads
		// whichever certificate is already open.
		if (1 < subStr.Length) {
			if (subStr.Length == 2) {
				securityControl.OpenCert(1, "CN=" + subStr[0], (short)1);
			} else {
				securityControl.OpenCert(0, "", (short)1);
			}
		}

		CDN = securityControl.GetCertInfo(1, "");

		l_str14 = tBvyvopQj(CDN, key);
		return l_str14;
	}

	public override string GetCertSN() {
		try {
			string l_str, l_str2;
			// The certificate is reopened by the common name just extracted before info field 2 is
			// read from it. Any failure is logged and yields an empty string.
			l_str = "CN=" + GetCertCommonName("CN=");
			securityControl.OpenCert(1, l_str, 1);
			l_str2 = securityControl.GetCertInfo(2, "");

			return l_str2;
		} catch (Exception ex) {
			WriteLog(CABase.LogLevel.Error, "GetCertSN failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
		}

		return "";
	}

	public override string GetCertUnitName() {
		try {
			string l_str;
			// This returns the same common-name value that GetCertSN and SignData build their
			// "CN=" selector from.
			l_str = GetCertCommonName("CN=");

			return l_str;
		} catch (Exception ex) {
			WriteLog(CABase.LogLevel.Error, "GetCertUnitName failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
		}
		return "";
	}

	public override string GetCertValidDate() {
		try {
			// The end date is turned into text with a plain ToString and no format argument.
			string l_str = securityControl.GetCertEndDate().ToString();

			return l_str;
		} catch (Exception ex) {
			WriteLog(CABase.LogLevel.Error, "GetCertValidDate failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
		}
		return "";
	}

	public override string GetCertDN(string key) {
		try {
			return "";
		} catch (Exception ex) {
			WriteLog(CABase.LogLevel.Error, "GetCertDN failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
		}

		return "";
	}

	public override string GetCertConext() {
		try {
			// No certificate is opened first, so field 5 comes from whatever the last OpenCert
			// call left open.
			string l_str = securityControl.GetCertInfo(5, "");

			return l_str;
		} catch (Exception ex) {
			WriteLog(CABase.LogLevel.Error, "GetCertConext failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
		}

		return "";
	}

	public override string SignData(string data, short resultType /* 未使用 */) {
		try {
			// The signer is chosen by the current common name, and data is signed with isHex
			// false. Afterward the same certificate is reopened with last argument 1. resultType
			// is not read. On failure the log entry also records the original data.
			string certDN = "CN=" + GetCertCommonName("CN=");
			securityControl.SetSignerCert(1, certDN);

			bool isHex = false;
			string l_str = securityControl.SignString(data, isHex);
			
			//结束使用
			securityControl.OpenCert(1, certDN, 1);
			
			return l_str;
		} catch (Exception ex) {
			WriteLog(CABase.LogLevel.Error, "SignData failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace + Environment.NewLine + "signdata Original --> " + data);
		}
		return "";
	}

	public override string DataVerify(string original, string signedUserDn, string signedData, short signedCert, string certDn, short hType, short resultType) {
		string l_str = "";
		try {
			bool HEX;

			// Only original, signedData and resultType are read. A resultType of 1 selects hex
			// input, and any other value selects non-hex. An empty return means verified, the
			// failure text means the check failed, and the system-error text means an exception,
			// so callers must test for an empty string.
			if (resultType == 1) {
				HEX = true;
			} else {
				HEX = false;
			}

			if (!securityControl.VerifyString(signedData, false, HEX, original)) {
				l_str = "验证失败";
			}
		} catch(Exception ex) {
			WriteLog(CABase.LogLevel.Error, "DataVerify failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
			l_str = "系统错误";
		}
		return l_str;
	}

	public override string DataVerifyOnServer(string original, string signedUserDn, string signedData) {
		// Every input gets the system-error text, so under DataVerify's convention a server check
		// never counts as verified.
		return "系统错误";
	}

	public override string GetCertEncrypt() {
		try {
			string l_str, l_str2;

			l_str = "CN=" + GetCertCommonName("CN=");

			// The certificate is opened with last argument 2, and the method returns an empty
			// string if that open fails. After field 5 is read, it is reopened with 1. Log entries
			// from this method are tagged EncryptMessage rather than the method name.
			if (!securityControl.OpenCert(1, l_str, 2)) {
				return "";
			}

			l_str2 = securityControl.GetCertInfo(5, "");

			//结束使用
			securityControl.OpenCert(1, l_str, 1);

			return l_str2;
		} catch (Exception ex) {
			WriteLog(CABase.LogLevel.Error, "EncryptMessage failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
		}

		return "";
	}

	public override string GetEncryptSK(string data, string certPath) {
		string l_str, l_str2, l_str3;

		// If a file exists at certPath, its certificate content is used for public-key encryption.
		// Otherwise data is encrypted to the current certificate, found by common name. Each
		// branch logs its own tag and returns an empty string on failure.
		if (File.Exists(certPath)) {
			//使用指定路径的证书公钥加密
			this.ShowLog("EncryptMessage -- 不支持公钥签名验证");
			try {
				l_str = ComFunction.GetCertContent(certPath);

				// Clearing the encodes first means only the certificate from certPath is used for
				// this encryption.
				securityControl.RemoveAllCertEncodes();
				securityControl.AddCertEncode(l_str);

				l_str3 = securityControl.PubKeyEncryptString(data);
			} catch (Exception ex) {
				WriteLog(CABase.LogLevel.Error, "GetEncryptSK Others failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
				l_str3 = "";
			}
		} else {
			//使用当前证书加密
			this.ShowLog("EncryptMessage -- 默认证书验证");
			try {
				l_str2 = "CN=" + GetCertCommonName("CN=");
				// The recipient is selected by the same "CN=" name that SignData and GetCertSN
				// use.
				securityControl.AddRecipientCert(1, l_str2);

				l_str3 = securityControl.EncryptString(data);
			} catch (Exception ex) {
				WriteLog(CABase.LogLevel.Error, "GetEncryptSK Default failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
				l_str3 = "";
			}
		}

		return l_str3;
	}

	public override string GetDecryptSK(string data) {
		try {
			string l_str;

			// Any exception yields an empty string, which callers cannot tell apart from an empty
			// decrypted result.
			l_str = securityControl.DecryptString(data);

			return l_str;
		} catch (Exception ex) {
			WriteLog(CABase.LogLevel.Error, "DecryptMessage failed --> " + ex.Message + Environment.NewLine + "StackTrace --> " + ex.StackTrace);
		}

		return "";
	}

	public override StringBuilder EpClientJS4JS() {
		StringBuilder l_sb = new StringBuilder();
		return l_sb;
	}

	/// <summary>
	/// The emitted script calls methods on the element with id signatureObj, which is the OBJECT
	/// that EpClientObj writes, so both must be placed on the same page. EpSign and EpVerifySign
	/// replace an empty PIN or data with fixed defaults.
	/// </summary>
	public override StringBuilder EpClientJS() {
		StringBuilder l_sb = new StringBuilder();

		l_sb.AppendLine("function EpSign(userpin, signdata, page, SeResult)");                    //签名
		l_sb.AppendLine("{");
		l_sb.AppendLine("	if ((userpin == null) || (userpin == \"\"))");
		l_sb.AppendLine("		userpin = \"111\"");
		l_sb.AppendLine("	if ((signdata == null) || (signdata == \"\"))");
		l_sb.AppendLine("		signdata = \"tiananmen\"");
		l_sb.AppendLine("	try{");
		// SeResult must equal "HEX" exactly. Any other value, including null, takes the base64
		// call.
		l_sb.AppendLine("		if (SeResult == \"HEX\") {");
		l_sb.AppendLine("			return signatureObj.SignStringHex(signdata, 4, false);");
		l_sb.AppendLine("		} else {");
		l_sb.AppendLine("			return signatureObj.SignStringBase64(signdata, false);");
		l_sb.AppendLine("		}");
		l_sb.AppendLine("	}catch(e){");
		l_sb.AppendLine("		return \"\";");
		l_sb.AppendLine("	}");
		l_sb.AppendLine("}");

		l_sb.AppendLine("function EpVerifySign(userpin, Original, signtype, signeddata, signedcert, HashAlg, SeResult) {");
		l_sb.AppendLine("	if ((userpin == null) || (userpin == \"\"))");
		l_sb.AppendLine("		userpin = \"111\"");

		l_sb.AppendLine("	if ((Original == null) || (Original == \"\"))");
		l_sb.AppendLine("		Original = \"天安门\"");

		l_sb.AppendLine("	var isVerifyContent;");
		l_sb.AppendLine("	isVerifyContent = true;   //SyVdcetY4m1vTzM4tJ==true, PK7==false");

		l_sb.AppendLine("	EpLog(\"EpVerify\", \"原文:\" + Original);");
		l_sb.AppendLine("	EpLog(\"EpVerify\", \"原文HMAC:\" + signtype);");

		l_sb.AppendLine("	if (SeResult == \"HEX\") {");
		l_sb.AppendLine("		return signatureObj.VerifySignStringHex(signeddata, false, isVerifyContent, Original);");
		l_sb.AppendLine("	} else {");
		l_sb.AppendLine("		return signatureObj.VerifySignStringBase64(signeddata, false, isVerifyContent, Original);");
		l_sb.AppendLine("	}");
		l_sb.AppendLine("}");

		// This returns the cn property that EpAutoAllEvent caches, so it has no value until that
		// function has run.
		l_sb.AppendLine("function EpGetCertdn(para) {                                               //获取证书DN信息");
		l_sb.AppendLine("	return signatureObj.cn");
		l_sb.AppendLine("}");
		
		l_sb.AppendLine("function EpGetCertdn4Version2(para, para1) {                                               //获取证书DN信息");
		// This queries the control directly with last argument 4, so unlike EpGetCertdn it does
		// not depend on EpAutoAllEvent.
		l_sb.AppendLine("	return signatureObj.GetAllDN(1,\"\",4)");
		l_sb.AppendLine("}");

		l_sb.AppendLine("function EpAutoAllEvent(){                                                  //自动化绑定所有事件");
		// When SignErrorCode is not 1, the name fields cn, cs, ss, ctype and c are cached from
		// GetAllDN with selectors 1, 3, 5, 7 and 9. When it is 1, a timed notice is shown instead.
		l_sb.AppendLine("if (signatureObj != null && signatureObj.SignErrorCode != 1) {");
		l_sb.AppendLine("	signatureObj.CrossOSState = 2;");
		l_sb.AppendLine("	signatureObj.cn =  signatureObj.GetAllDN(1, \"\", 2);");
		l_sb.AppendLine("	signatureObj.cs = signatureObj.GetAllDN(3, null, 2);");
		l_sb.AppendLine("	signatureObj.ss = signatureObj.GetAllDN(5, null, 2);");
		l_sb.AppendLine("	signatureObj.ctype = signatureObj.GetAllDN(7, null, 2);");
		l_sb.AppendLine("	signatureObj.c = signatureObj.GetAllDN(9, null, 2);");
		l_sb.AppendLine("}else{");
		l_sb.AppendLine("	EpSignalNotifications('ca.alvorio.com.cn', '加载关联文件失败，请关闭页面重新打开', 5000);");
		l_sb.AppendLine("}");

		l_sb.AppendLine("return;");
		l_sb.AppendLine("	try");
		l_sb.AppendLine("	{");
		l_sb.AppendLine("		var filds=[\"HASSETDICVALUE\", \"HASCERT\", \"GETCERTBASE64\", \"GETCERTSN\", \"GETCERTINFO\", \"SETCERT\", \"GETALLDN\", \"SEALAZIMG\", \"GETPUBKEYDATA\"]");
		l_sb.AppendLine("		for(var i = 0; i < filds.length; i++) {");
		l_sb.AppendLine("			document.getElementById(filds[i]).attachEvent('onfocus', function() {EpAutoOnEvent(445, event.srcElement.id, event.srcElement.accessKey, document);});");
		l_sb.AppendLine("			document.getElementById(filds[i]).attachEvent('onClick', function() {EpAutoOnEvent(445, event.srcElement.id, event.srcElement.accessKey, document);});");
		l_sb.AppendLine("		}");

		l_sb.AppendLine("	}");
		l_sb.AppendLine("	catch(e)");
		l_sb.AppendLine("	{");
		l_sb.AppendLine("		alert(\"验证onfocus失败\" + e.error);");
		l_sb.AppendLine("	}");

		l_sb.AppendLine("	try");
		l_sb.AppendLine("	{");
		l_sb.AppendLine("		var filds=[\"ADDCERT\", \"ADDCONTENT\", \"ADDSIGNEDDATA\", \"ADDSIGNEDCERT\", \"ADDRECIPIENTCERT\", \"ADDSIGNEDCERTHASH\"]");
		l_sb.AppendLine("		for(var i = 0; i < filds.length; i++) {");
		l_sb.AppendLine("			var fnd = \"document.\" + document.getElementById(filds[i]).tagName + \".window.document.all.\" + filds[i];");
		l_sb.AppendLine("			eval(fnd).attachEvent('onclick', function() {EpAutoOnEvent(3, document.window.event.srcElement.id, document.window.event.srcElement.accessKey, document);});");
		l_sb.AppendLine("		}");

		//自动绑定界面元素和Sbizjch(通用产品)元素的API关系
		l_sb.AppendLine("		var vSbizjchNeedProcessFields={");
		l_sb.AppendLine("			CRLCheck:{TrueValue:1},");
		l_sb.AppendLine("			FailReUpDn:{TrueValue:1},");
		l_sb.AppendLine("			GetFileOp:{TrueValue:1},");
		l_sb.AppendLine("			ReadCache:{TrueValue:1},");
		l_sb.AppendLine("			SaveToFile:{TrueValue:1},");
		l_sb.AppendLine("			ShenFenYZ:{TrueValue:1}");
		l_sb.AppendLine("		}");
		l_sb.AppendLine("		for(var o in vSbizjchNeedProcessFields){");
		l_sb.AppendLine("			if (typeof(document.getElementById(o)) != \"undefined\" && document.getElementById(o) != null && vSbizjchNeedProcessFields[o].TrueValue == document.getElementById(o).value) {document.getElementById(\"Sbizjch\").value = 1;}");
		l_sb.AppendLine("		}");


		l_sb.AppendLine("	}");
		l_sb.AppendLine("	catch(e)");
		l_sb.AppendLine("	{");
		l_sb.AppendLine("		alert(\"验证onclick失败\" + e.error);");
		l_sb.AppendLine("	}");

		l_sb.AppendLine("}");


		// When the page defines window.AbssOnEvent, the event is handed to it. When the page does
		// not define it, the call has no effect.
		l_sb.AppendLine("function EpAutoOnEvent(eventid, fieldid, accesskey, srcDoc) {");
		l_sb.AppendLine("	try {");
		l_sb.AppendLine("		if (typeof(window.AbssOnEvent) != \"undefined\") {");

		l_sb.AppendLine("			window.AbssOnEvent(eventid, fieldid, accesskey, srcDoc);");

		l_sb.AppendLine("			return;");

		l_sb.AppendLine("			var Field_Arr = new Array(4);");
		l_sb.AppendLine("			for (var i = 0; i < Field_Arr.length; i++) {");

		l_sb.AppendLine("				Field_Arr[i] = {");
		l_sb.AppendLine("					returnValue: \"\", 	//返回值，用于存对象值，返回值为字符型");
		l_sb.AppendLine("					ep: \"\", 	//AlvorioCa对象");
		l_sb.AppendLine("					returnObject: null, 	//返回值操作对象");
		l_sb.AppendLine("					processObject: null,	//传递值操作对象");
		l_sb.AppendLine("					elementType: \"\", 	//界面元素类型值");
		l_sb.AppendLine("					processValue: \"\" 	//界面元素传递值");
		l_sb.AppendLine("				}");

		l_sb.AppendLine("			}");
		l_sb.AppendLine("			Field_Arr[0].returnValue = \"Sbizjch\";");
		l_sb.AppendLine("			Field_Arr[0].ep = \"84\";");
		l_sb.AppendLine("			Field_Arr[0].returnObject = document.getElementById(Field_Arr[0].returnValue);");

		l_sb.AppendLine("			Field_Arr[1].returnValue = \"QCertsn\";");
		l_sb.AppendLine("			Field_Arr[1].ep = \"443\";");
		l_sb.AppendLine("			Field_Arr[1].returnObject = document.getElementById(Field_Arr[1].returnValue);");

		l_sb.AppendLine("			Field_Arr[2].returnValue = \"QCertField\";");
		l_sb.AppendLine("			Field_Arr[2].ep = 445;");
		l_sb.AppendLine("			Field_Arr[2].elementType = \"selected\";");
		l_sb.AppendLine("			Field_Arr[2].processValue = \"CN\";");
		l_sb.AppendLine("			Field_Arr[2].returnObject = document.getElementById(Field_Arr[2].returnValue);");
		l_sb.AppendLine("			Field_Arr[2].processObject = document.getElementById(document.getElementById(Field_Arr[1].returnValue).value);");

		l_sb.AppendLine("			Field_Arr[3].returnValue = \"QCertname\";");
		l_sb.AppendLine("			Field_Arr[3].ep = 445;");
		l_sb.AppendLine("			Field_Arr[3].returnObject = document.getElementById(Field_Arr[3].returnValue);");
		l_sb.AppendLine("			Field_Arr[3].processObject = document.getElementById(Field_Arr[1].returnValue);");
		l_sb.AppendLine("			for (var i = 0; i < Field_Arr.length; i++) {");
		l_sb.AppendLine("				Field_Arr[i].ep = new ActiveXObject(\"ESCryptCtl.Signer\");");
		l_sb.AppendLine("				Field_Arr[i].ep.SetWndHwnd(signatureObj.GetWndHwnd());");
		l_sb.AppendLine("				if (document.getElementById(Field_Arr[i].returnValue) != null) {");
		l_sb.AppendLine("					Field_Arr[i].ep.AddFieldSet(Field_Arr[i].returnValue, Field_Arr[i].returnObject.value);");
		l_sb.AppendLine("				}");
		l_sb.AppendLine("				if (Field_Arr[i].returnObject != null) {");
		l_sb.AppendLine("					if (\"onClick\" == eventid || 445 == eventid) { //onckick or onfocus");
		l_sb.AppendLine("						if (null != document.getElementById(Field_Arr[i].ep.returnValue) && (fieldid == Field_Arr[i].processObject.id || fieldid == Field_Arr[i].ep.returnValue)) {");
		l_sb.AppendLine("							if (\"selected\" == Field_Arr[i].elementType && (document.getElementById(Field_Arr[i].ep.returnValue).value.indexOf(Field_Arr[i].processObject.value + \"=\") != -1)) { //dolphin 948459 1766226");
		l_sb.AppendLine("								Field_Arr[i].returnObject.value = Field_Arr[i].ep.CertInfo(Field_Arr[i].processObject.value);");
		l_sb.AppendLine("							} else {");
		l_sb.AppendLine("								if (Field_Arr[i].elementType == \"selected\") {");
		l_sb.AppendLine("									Field_Arr[i].returnObject.value = Field_Arr[i].ep.CertInfo(Field_Arr[i].processValue);");
		l_sb.AppendLine("								} else {");
		l_sb.AppendLine("									if (Field_Arr[i].processValue != 0) {");
		l_sb.AppendLine("										Field_Arr[i].returnObject.value = Field_Arr[i].ep.CertInfo(Field_Arr[i].processValue);");
		l_sb.AppendLine("									} else {");
		l_sb.AppendLine("										Field_Arr[i].returnObject.value = Field_Arr[i].ep.CertInfo(Field_Arr[i].returnObject.value);");
		l_sb.AppendLine("									} //end if");
		l_sb.AppendLine("								} //end if");
		l_sb.AppendLine("							} //end if");
		l_sb.AppendLine("						} //end if");
		l_sb.AppendLine("					} //end if");
		l_sb.AppendLine("				} //end if");
		l_sb.AppendLine("			}");

		l_sb.AppendLine("		}");
		l_sb.AppendLine("	} catch (e) {");
		l_sb.AppendLine("		EpSignalNotifications(\"Pass\", \"处理元素关系出错请联系管理员\", 5000);");
		l_sb.AppendLine("	}");
		l_sb.AppendLine("}");

		return l_sb;
	}

	public override StringBuilder EpClientObj() 
	{
		StringBuilder l_sb = new StringBuilder();
		// The classid and codebase come from EpInterop. The id must stay signatureObj because the
		// script from EpClientJS refers to the element by that name.
		l_sb.AppendLine("    <OBJECT id=\"signatureObj\" classid=\"" + EpInterop.classId + "\" codebase=\"" + EpInterop.codeBase + "#version=8,0,18,1106\">");
		l_sb.AppendLine("    </OBJECT>");

		return l_sb;
	}

	public override string EpClientAxdName() 
	{
		return "";
	}

	public override int CheckUserPin(string userpin) 
	{
		// Every PIN gets 2, and the argument is not read.
		return 2;
	}
	
	public override int GetCerType() {
		return 1;
	}

	/// <summary>
	/// 获取设备号
	/// </summary>
	/// <returns></returns>
	public override string GetDeviceNum()
	{
		AxOCXTOCHENLib.AxOcxToChen ocx = null;
		Form f = null;

		try
		{
			// A second ActiveX control is put on a new form between BeginInit and EndInit, which
			// gives it a parent before ReadSerial(4) runs. The control is disposed after the read.
			// Exceptions are rethrown to the caller, not logged.
			ocx = new AxOCXTOCHENLib.AxOcxToChen();
			((ISupportInitialize)(ocx)).BeginInit();
			f = new Form();
			f.Controls.Add(ocx);
			((ISupportInitialize)(ocx)).EndInit();

			string dNum = ocx.ReadSerial(4);

			ocx.Dispose();

			return dNum;
		}
		catch (Exception ex)
		{
			throw ex;
		}
		finally
		{
			f = null;
		}
	}
}
}
