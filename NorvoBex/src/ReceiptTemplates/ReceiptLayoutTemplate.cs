/*
 * Builds the browser-side script and object markup for a seal-signing control, as overrides of
 * CaCertificateProvider3. EpClientJS picks one of two script variants by UseCustomLayOut. In both,
 * Init logs in the control and calls SelectCert, which fills the selEseal list with one option per
 * seal and copies the first seal's properties into page fields. EpClientObj emits the object tag
 * with id "Obj" that most of these script functions call into, so that tag must be on the page
 * before Init runs. The remaining overrides return fixed values.
 */
using System;
using System.Web;
using System.Text;
using log4net;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using log4net.Layout;
using log4net.Core;
using log4net.Util;
using log4net.Repository.Hierarchy;
using System.Windows.Forms;
using Microsoft.Win32;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.Crypto.Parameters;
using CertificateAuthority2;

namespace ReceiptTemplates
{
	/// <summary>
	/// 作废，具体咨询CA组
	/// </summary>
	[Obsolete("作废，具体咨询CA组")]
	class ReceiptLayoutTemplate : CaCertificateProvider3
	{

		/// <summary>
		/// Returns the fixed code 92 without reading any state.
		/// </summary>
		public override int CAType()
		{
			return 92;
		}
		
		/// <summary>
		/// Returns a new, empty builder, so a caller that appends this output adds nothing to the
		/// page.
		/// </summary>
		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder sb = new StringBuilder();
			return sb;
		}
		public override StringBuilder EpClientJS()
		{
			StringBuilder sb = new StringBuilder();
			// The first variant is emitted only when UseCustomLayOut is true; any other value
			// takes the else branch. Both variants share most functions and differ in SelectCert
			// and ExpandPage.
			if (this.UseCustomLayOut == true)
			{ 

sb.AppendLine("/* 初始化证书控件，使用插件方式请导入md5.js和epclient.js,使用json插入Object方式请导入md5.js和epclientjson.js*/ ");
// Init calls login and then SelectCert, which calls login again before reading the seal count.
sb.AppendLine("function Init() { ");
sb.AppendLine("	document.all.Obj.login(); ");
sb.AppendLine("	SelectCert();	 ");
sb.AppendLine("} ");


sb.AppendLine("/* 选择登录签章锁，控件接口参数说明参照：http://203.0.113.10:8000/secapi/report.asp?id=121 */ ");
sb.AppendLine("function SelectCert(){ ");
sb.AppendLine("	document.getElementById(\"Obj\").login(); ");
// SealCount is parsed with radix 10. A non-numeric value gives NaN, and NaN>0 is false, so the
// script alerts and shows the placeholder option. For example, "3" gives options with values 0, 1
// and 2.
sb.AppendLine("	sealCount=parseInt(document.getElementById(\"Obj\").SealCount,10); ");
sb.AppendLine("	strDesc=\"\"; ");
sb.AppendLine("	if (sealCount>0) ");
sb.AppendLine("	{ ");
sb.AppendLine("		for (i=0;i<sealCount;i++) ");
sb.AppendLine("		{ ");
// Only index 0 copies properties into fields, so the fields show the first seal by default.
// CurrSealPosition is assigned before the Seal* properties are read, so those reads follow seal i.
sb.AppendLine("			if(i==0){//默认显示第一个证书序列号 ");
sb.AppendLine("				document.getElementById(\"Obj\").ClearPfxCertPwd(); ");
sb.AppendLine("				document.getElementById(\"Obj\").CurrSealPosition = i; ");
sb.AppendLine("				document.getElementById(\"tataName\").setAttribute(\"value\",document.getElementById(\"Obj\").SealSignerName); ");
sb.AppendLine("				document.getElementById(\"t_strSN\").setAttribute(\"value\",document.getElementById(\"Obj\").SealSN); ");
sb.AppendLine("				document.getElementById(\"t_hexString\").setAttribute(\"value\",document.getElementById(\"Obj\").SealIssuerSN); ");
sb.AppendLine("				document.getElementById(\"t_bas64String\").setAttribute(\"value\",document.getElementById(\"Obj\").SealEncodeCert); ");

// The same four values go into a second set of fields, so both sets hold identical copies of the
// first seal's data.
sb.AppendLine("				document.getElementById(\"t\").setAttribute(\"value\",document.getElementById(\"Obj\").SealSignerName); ");
sb.AppendLine("				document.getElementById(\"t_strSN2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealSN); ");
sb.AppendLine("				document.getElementById(\"t_hexString2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealIssuerSN); ");
sb.AppendLine("				document.getElementById(\"t_bas64String2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealEncodeCert); ");

sb.AppendLine("			} ");
// The position is set again for every i, including 0, so each option's text is read after moving
// to that seal.
sb.AppendLine("			document.getElementById(\"Obj\").CurrSealPosition = i; ");
sb.AppendLine("			strDesc=document.getElementById(\"Obj\").SealSignerName; ");
// The option text is the signer name and its value is the index i, so the selected value maps back
// to CurrSealPosition.
sb.AppendLine("			document.all.selEseal.options[i]=new Option(strDesc,i);		 ");
sb.AppendLine("		} ");
sb.AppendLine("	} ");
sb.AppendLine("	else ");
sb.AppendLine("	{ 		 ");
sb.AppendLine("		alert(\"检测不到签章锁，请检查驱动和设备连接情况\"); ");
// With no seals, index 0 gets a placeholder whose value is "---" rather than a number.
sb.AppendLine("		document.all.selEseal.options[0]=new Option(\"----请插入印章控件----\",\"---\"); ");
sb.AppendLine("		return;		 ");
sb.AppendLine("	} ");
sb.AppendLine("} ");


sb.AppendLine("function eseal_ClosePdfDoc() ");
sb.AppendLine("{ ");
sb.AppendLine("	document.all.Obj.closeDoc(); ");
sb.AppendLine("} ");


sb.AppendLine("function eseal_VerifyPdf() ");
sb.AppendLine("{ ");
sb.AppendLine("	document.all.Obj.VerifyDoc(); ");
sb.AppendLine("} ");


sb.AppendLine("function eseal_Sign() ");
sb.AppendLine("{ ");
// parseInt is called on t_keyWord without a radix. t_keyWord is normally filled by eseal_ShowPdf
// from the dialog result.
sb.AppendLine("	document.all.Obj.PageSignature(parseInt(document.all.t_keyWord.value));	 ");
sb.AppendLine("} ");

sb.AppendLine("function ExpandPage() { ");
sb.AppendLine("} ");
sb.AppendLine("function eseal_ShowPdf() { ");

// The dialog URL is a path relative to the current page, with the control's server object appended
// as the serverObj query value.
sb.AppendLine("    var url = \"AlvorioDigitalSign/KeyWordSelPage.aspx?serverObj=\"+document.all.Obj.getPDFServerObj(); ");

// showModalDialog blocks until the dialog closes. A falsy result, such as a cancel, returns early
// and leaves t_keyWord unchanged.
sb.AppendLine("	var result = window.showModalDialog(url,\"\",\"dialogWidth=1000px;status=no\");		 ");
sb.AppendLine("	if(!result) return;  ");
sb.AppendLine("	document.all.t_keyWord.value = result[0]; ");
sb.AppendLine("} ");


sb.AppendLine("function eseal_VerifyPDFSignaturefoDigest() { ");
// This uses loose equality, so a return of false or 0 triggers the alert, and any other value
// shows nothing.
sb.AppendLine("	if(false == document.all.Obj.VerifyPDFSignaturefoDigest()) ");
sb.AppendLine("	{ ");
sb.AppendLine("		alert(\"检测到非法电子签名，该文件的签名验证失败，可能是因为P7非国密、被修改。\"); ");
sb.AppendLine("	} ");
sb.AppendLine("} ");

			}
			else
			{ 

// This else variant repeats Init, the close, verify, sign and show functions, and the digest check
// from the first variant.
sb.AppendLine("/* 初始化证书控件，使用插件方式请导入md5.js和epclient.js,使用json插入Object方式请导入md5.js和epclientjson.js*/ ");
sb.AppendLine("function Init() { ");
sb.AppendLine("	document.all.Obj.login(); ");
sb.AppendLine("	SelectCert();	 ");
sb.AppendLine("} ");


sb.AppendLine("/* 选择登录签章锁，控件接口参数说明参照：http://203.0.113.10:8000/secapi/report.asp?id=121 */ ");
sb.AppendLine("function SelectCert(){ ");
sb.AppendLine("	document.getElementById(\"Obj\").login(); ");
sb.AppendLine("	sealCount=parseInt(document.getElementById(\"Obj\").SealCount,10); ");
sb.AppendLine("	strDesc=\"\"; ");
sb.AppendLine("	if (sealCount>0) ");
sb.AppendLine("	{ ");
sb.AppendLine("		for (i=0;i<sealCount;i++) ");
sb.AppendLine("		{ ");
sb.AppendLine("			if(i==0){//默认显示第一个证书序列号 ");
sb.AppendLine("				document.getElementById(\"Obj\").ClearPfxCertPwd(); ");
sb.AppendLine("				document.getElementById(\"Obj\").CurrSealPosition = i; ");
// Fourteen properties go into t1 to t8 and the six named seal fields; the same fourteen are then
// mirrored into the ids with the _2 suffix.
sb.AppendLine("				document.getElementById(\"t1\").setAttribute(\"value\",document.getElementById(\"Obj\").SealSignerName); ");
sb.AppendLine("				document.getElementById(\"t2\").setAttribute(\"value\",document.getElementById(\"Obj\").EsealName); ");
sb.AppendLine("				document.getElementById(\"t3\").setAttribute(\"value\",document.getElementById(\"Obj\").SealApplication); ");
sb.AppendLine("				document.getElementById(\"t4\").setAttribute(\"value\",document.getElementById(\"Obj\").SealChipPrivateSN); ");
sb.AppendLine("				document.getElementById(\"t5\").setAttribute(\"value\",document.getElementById(\"Obj\").SealSerialNumber); ");
sb.AppendLine("				document.getElementById(\"t6\").setAttribute(\"value\",document.getElementById(\"Obj\").SealIssuer); ");
sb.AppendLine("				document.getElementById(\"t7\").setAttribute(\"value\",document.getElementById(\"Obj\").SealExpireTime); ");
sb.AppendLine("				document.getElementById(\"t8\").setAttribute(\"value\",document.getElementById(\"Obj\").SealEsealImage); ");

sb.AppendLine("				document.getElementById(\"sealHexSerial\").setAttribute(\"value\",document.getElementById(\"Obj\").SealHexSerial); ");
sb.AppendLine("				document.getElementById(\"isSafeSignKey\").setAttribute(\"value\",document.getElementById(\"Obj\").IsSafeSignKey); ");
sb.AppendLine("				document.getElementById(\"sealCertSN\").setAttribute(\"value\",document.getElementById(\"Obj\").SealSN); ");
sb.AppendLine("				document.getElementById(\"sealCertIssuerSN\").setAttribute(\"value\",document.getElementById(\"Obj\").SealIssuerSN); ");
sb.AppendLine("				document.getElementById(\"sealCertEncodeCert\").setAttribute(\"value\",document.getElementById(\"Obj\").SealEncodeCert); ");
sb.AppendLine("				document.getElementById(\"sealSignerCert\").setAttribute(\"value\",document.getElementById(\"Obj\").SealCertificate); ");

sb.AppendLine("				document.getElementById(\"t1_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealSignerName); ");
sb.AppendLine("				document.getElementById(\"t2_2\").setAttribute(\"value\",document.getElementById(\"Obj\").EsealName); ");
sb.AppendLine("				document.getElementById(\"t3_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealApplication); ");
sb.AppendLine("				document.getElementById(\"t4_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealChipPrivateSN); ");
sb.AppendLine("				document.getElementById(\"t5_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealSerialNumber); ");
sb.AppendLine("				document.getElementById(\"t6_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealIssuer); ");
sb.AppendLine("				document.getElementById(\"t7_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealExpireTime); ");
sb.AppendLine("				document.getElementById(\"t8_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealEsealImage); ");

sb.AppendLine("				document.getElementById(\"sealHexSerial_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealHexSerial); ");
sb.AppendLine("				document.getElementById(\"isSafeSignKey_2\").setAttribute(\"value\",document.getElementById(\"Obj\").IsSafeSignKey); ");
sb.AppendLine("				document.getElementById(\"sealCertSN_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealSN); ");
sb.AppendLine("				document.getElementById(\"sealCertIssuerSN_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealIssuerSN); ");
sb.AppendLine("				document.getElementById(\"sealCertEncodeCert_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealEncodeCert); ");
sb.AppendLine("				document.getElementById(\"sealSignerCert_2\").setAttribute(\"value\",document.getElementById(\"Obj\").SealCertificate); ");
sb.AppendLine("			} ");
sb.AppendLine("			document.getElementById(\"Obj\").CurrSealPosition = i; ");
// Here the option text is EsealName, whereas the first variant uses SealSignerName.
sb.AppendLine("			strDesc=document.getElementById(\"Obj\").EsealName; ");
sb.AppendLine("			document.all.selEseal.options[i]=new Option(strDesc,i);		 ");
sb.AppendLine("		} ");
sb.AppendLine("	} ");
sb.AppendLine("	else ");
sb.AppendLine("	{ 		 ");
sb.AppendLine("		alert(\"检测不到签章锁，请检查驱动和设备连接情况\"); ");
sb.AppendLine("		document.all.selEseal.options[0]=new Option(\"----请插入印章控件----\",\"---\"); ");
sb.AppendLine("		return;		 ");
sb.AppendLine("	} ");
sb.AppendLine("} ");


sb.AppendLine("function eseal_ClosePdfDoc() ");
sb.AppendLine("{ ");
sb.AppendLine("	document.all.Obj.closeDoc(); ");
sb.AppendLine("} ");


sb.AppendLine("function eseal_VerifyPdf() ");
sb.AppendLine("{ ");
sb.AppendLine("	document.all.Obj.VerifyDoc(); ");
sb.AppendLine("} ");


sb.AppendLine("function eseal_Sign() ");
sb.AppendLine("{ ");
sb.AppendLine("	document.all.Obj.PageSignature(parseInt(document.all.t_keyWord.value));	 ");
sb.AppendLine("} ");
sb.AppendLine("function ExpandPage() { ");

// eseal_Sign2 is declared inside ExpandPage's body, so under JavaScript scoping it is local to
// that function. It reads t_listsign rather than t_keyWord.
sb.AppendLine("	function eseal_Sign2() ");
sb.AppendLine("	{ ");
sb.AppendLine("		document.all.Obj.PageSignature2(parseInt(document.all.t_listsign.value));	 ");
sb.AppendLine("	} ");
sb.AppendLine("} ");
sb.AppendLine("function eseal_ShowPdf() { ");

sb.AppendLine("    var url = \"AlvorioDigitalSign/KeyWordSelPage.aspx?serverObj=\"+document.all.Obj.getPDFServerObj(); ");

sb.AppendLine("	var result = window.showModalDialog(url,\"\",\"dialogWidth=1000px;status=no\");		 ");
sb.AppendLine("	if(!result) return;  ");
sb.AppendLine("	document.all.t_keyWord.value = result[0]; ");
sb.AppendLine("} ");


sb.AppendLine("function eseal_VerifyPDFSignaturefoDigest() { ");
sb.AppendLine("	if(false == document.all.Obj.VerifyPDFSignaturefoDigest()) ");
sb.AppendLine("	{ ");
sb.AppendLine("		alert(\"检测到非法电子签名，该文件的签名验证失败，可能是因为P7非国密、被修改。\"); ");
sb.AppendLine("	} ");
sb.AppendLine("} ");

			}
	
			// Every script line was added with AppendLine, so each line ends with
			// Environment.NewLine in the returned text.
			return sb;
		}

		public override StringBuilder EpClientObj()
		{
			// The ID "Obj" is the name the scripts look up through document.all.Obj and
			// getElementById("Obj"). Renaming it here would break every one of those calls.
			StringBuilder sbResult = new StringBuilder();
			sbResult.AppendLine("<Object ID=\"Obj\"");
			sbResult.AppendLine("	classid=\"clsid:C00B09E8-4EC3-400A-AA4D-CF861BC8D3F1\"");
			sbResult.AppendLine("	CODEBASE=\"/alvorio.cab#version=########\"></Object>");
			return sbResult;
		}

		/// <summary>
		/// Returns an empty name instead of null.
		/// </summary>
		public override string EpClientAxdName()
		{
			return "";
		}

		public override string ZhengShuType()
		{
			// Returns the fixed type string "alvorio" on every call.
			return "alvorio";
		}

		public override int CheckUserPin(string pin)
		{
			// Returns 2 for any pin, including null or empty, without reading the argument.
			return 2;
		}
	}
}
