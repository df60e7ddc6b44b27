/*
 * Plugs one CA provider into the NorvoBex CommonCA framework. Most overrides return constants, and
 * EpClientJS builds the page script that does the real work in the browser. On document ready that
 * script defines window.jingzhou_* functions, but only when gcertinfo.ctype is 'jingzhou321'. Each
 * function gets one shared JSSealServiceClient through jingzhou_GetSealList, which creates and
 * caches it, and forwards its arguments to the client's me object. The seal ID and key pair saved
 * by jingzhou_GetSealData go into window globals, so GetSealData must run before agreement
 * creation or CertIdPropverify for those values to be used.
 */
using NorvoBex;
using System;
using System.Collections.Generic;
using System.Text;
using CaContracts;

namespace CaProviders4
{
	//调用BcLib示例
	class CaClientProvider : NorvoBex.CommonCA
	{
		/// <summary>
		/// Starts empty and is never filled here, so GetProgID hands out zero plugin IDs.
		/// </summary>
		string[] m_progIDArr = new string[0];

		/// <summary>
		/// 控件初始化(找到对应的客户端控件，并返回对应标识)
		/// </summary>
		/// <returns></returns>
		public override int CAType()
		{
			//设备标识
			return 233;
		}
		//获取控件的插件ID
		public override string[] GetProgID()
		{
			// Returns the field itself rather than a new array, so every caller gets the same
			// empty array.
			return m_progIDArr;
		}
		public override int CAInit(int d)
		{
			// Reports success for any value of d; this provider does no initialisation of its own.
			return 1;
		}

		//数据签名 //上层业务调用
		public override string DataVerifyOnServer(string encdata, string orgdata, string keytype)
		{
			// Nothing in the try block can throw, so in practice the method always returns the
			// text below.
			try
			{
				// No verification is done; callers receive this fixed message instead of a result
				// code.
				return "Not support, SealClientLib debug without server";
			}
			catch (Exception ex)
			{
				// Logs both the message and the stack trace so a failure can be traced without a
				// debugger.
				WriteLog(CABase.LogLevel.Error, "#CaClientProvider_DataVerifyOnServer Exception:" + ex.Message + Environment.NewLine + "ex.StackTrace:" + ex.StackTrace);
				// "-1" is the string error code on the failure path, which differs from the text
				// returned on success.
				return "-1";
			}
		}

		/// <summary>
		/// EpClientJS
		/// </summary>
		/// <returns></returns>
		public override StringBuilder EpClientJS()
		{
			// Builds the page script one line at a time; the output is a complete script element
			// that can be placed straight into the page.
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("<script>");
			sb.AppendLine("var gud = \"\";"); //设备的UserDevIP信息
			// Everything that follows runs inside the jQuery ready callback, so the page must load
			// jQuery before this script runs.
			sb.AppendLine("$(document).ready(");
			sb.AppendLine("function(){");
			sb.AppendLine("var obj={};");


			sb.AppendLine("window.jingzhouobj=null;");//全局保存一个SealServiceClient的对象
			sb.AppendLine("window.jingzhouspsid='';");//全局保存一个印章ID
			sb.AppendLine("window.jingzhousecretkey='';");//全局保存一个印章的秘钥对

			// When the certificate type does not match, the callback returns early and none of the
			// window functions below are defined.
			sb.AppendLine("if(gcertinfo.ctype != 'jingzhou321') return obj;");

			// The tp argument is ignored. The client is created once and cached in
			// window.jingzhouobj, and every later call reuses it.
			sb.AppendLine("window.jingzhou_GetSealList = function(tp){");
			sb.AppendLine("if(!window.jingzhouobj || !window.jingzhouobj.me){");
			// When a jzdoGetJZObj function is already defined on the page, its result is used and
			// no new client is built.
			sb.AppendLine("if (typeof jzdoGetJZObj != 'undefined') {");
			sb.AppendLine("return jzdoGetJZObj(); //以前老规则静州的w变量为CAProgObj的现已不支持新增G变量");
			sb.AppendLine("}");
			//不存在JSSealServiceClient新建一个
			sb.AppendLine("try{");
			sb.AppendLine("window.jingzhouobj=new JSSealServiceClient(window.jzproxy,\"SealClientLib\");");
			// JNI must be set before StartInit, which runs immediately afterwards.
			sb.AppendLine("window.jingzhouobj.me.JNI = true;");
			// When initialisation fails, the cache is cleared so the next call tries to build the
			// client again instead of reusing a broken one.
			sb.AppendLine("if(!window.jingzhouobj.me.StartInit()){");
			sb.AppendLine("window.jingzhouobj=null;");
			sb.AppendLine("return null;");
			sb.AppendLine("}");
			sb.AppendLine("}catch(err){");
			sb.AppendLine("return null;");
			sb.AppendLine("}");
			sb.AppendLine("}");
			// Every wrapper below treats a null result as "no client" and returns its own empty
			// value.
			sb.AppendLine("return window.jingzhouobj;");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_GetSelectSeal = function(tp){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return \"\";");
			// The list is accepted only when it contains no "|" or exactly one, so it has at most
			// two parts. For example "a|b" is returned, while "a|b|c" falls through to "".
			sb.AppendLine("var o=v.me.GetSealList();");

			sb.AppendLine("if(o) {");
			sb.AppendLine("if(o.indexOf(\"|\")!=-1) {");
			sb.AppendLine("if(o.split(\"|\").length==2) {");
			sb.AppendLine("return o;");
			sb.AppendLine("}");
			sb.AppendLine("}");
			sb.AppendLine("if(o.indexOf(\"|\")==-1) {");
			sb.AppendLine("return o;");
			sb.AppendLine("}");
			sb.AppendLine("}");
			sb.AppendLine("return \"\";");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_GetSealData = function(tp,ss){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return 0;");
			// ss selects the seal whose data is fetched.
			sb.AppendLine("var o=v.me.GetSealData(ss);");
			sb.AppendLine("if(o){");
			// The seal data is kept only when the client's _c check on it is truthy; otherwise the
			// call returns 0 and the globals are left unchanged.
			sb.AppendLine("if(v.me._c(o)){");
			// These two values are read later by CreateNewAgreementEx and CertIdPropverify.
			sb.AppendLine("window.jingzhouspsid=v.me.spsid;");//全局保存一个印章ID
			sb.AppendLine("window.jingzhousecretkey=v.me.secretkey;");//全局保存一个印章的秘钥对
			sb.AppendLine("return o;");
			sb.AppendLine("}");
			sb.AppendLine("}");
			sb.AppendLine("return 0;");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_GetRealBmpWithTransparentBack = function(d,t){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return \"\";");
			sb.AppendLine("return v.me.GetRealBmpWithTransparentBack(d,t);");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_GetRealBmpWithWhiteBack = function(d,t){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return \"\";");
			sb.AppendLine("return v.me.GetRealBmpWithWhiteBack(d,t);");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_MakeSignRequest = function(s,d){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return \"\";");
			sb.AppendLine("return v.me.MakeSignRequest(s,d);");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_ParseLoginReply = function(s){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return false;");
			sb.AppendLine("return v.me.ParseLoginReply(s);");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_ParseSignReply = function(s){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return false;");
			sb.AppendLine("return v.me.ParseSignReply(s);");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_UnInit = function(){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return 0;");
			sb.AppendLine("return v.me.UnInit();");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_GetUserCertificateEx = function(t,y){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			// Coercion comes before the null check on v, so a malformed y still triggers the alert
			// even when no client exists.
			sb.AppendLine("try{");                 //新增这个在有些浏览器存在新增属性的时候为undefined不能作为加法项，所以两个都加上去
			sb.AppendLine("y.ykey.q=y.ykey.q+'';");//1024，2048...
			sb.AppendLine("y.ykey.k=y.ykey.k+'';");//16，8...
			sb.AppendLine("y.ykey.scanumber=y.ykey.scanumber+'';");//16，8...

			// A missing sign object is created so that its scanumber can be set without throwing.
			sb.AppendLine("if(!y.sign){");
			sb.AppendLine("y.sign={};");
			sb.AppendLine("}");
			// An absent scanumber becomes '' instead of being concatenated, while a present one is
			// stringified, for example 9 becomes "9".
			sb.AppendLine("y.sign.scanumber=(y.sign.scanumber?y.sign.scanumber:'')+'';");//8，9

			sb.AppendLine("}catch(err){");
			// A y without ykey throws above, and this shows the raw argument before the call gives
			// up with "".
			sb.AppendLine("alert(JSON.stringify(y));");
			sb.AppendLine("return \"\";");
			sb.AppendLine("}");

			// Like the other wrappers, this one returns "" when no client is available.
			sb.AppendLine("if(!v) return \"\";");
			// The second argument is always true, and y crosses to the client as a JSON string
			// rather than as an object.
			sb.AppendLine("var o=v.me.GetUserCertificateEx(t,true,JSON.stringify(y));");
			sb.AppendLine("if(!o) return \"\";");

			sb.AppendLine("return o;");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_QueryUnfinishedEx = function(s,nf){");
			// The argument passed to GetSealList has no effect because that function ignores tp.
			sb.AppendLine("var v=window.jingzhou_GetSealList(\"\");");
			sb.AppendLine("if(!v) return \"\";");
			sb.AppendLine("var o=v.me.QueryUnfinishedEx(s,nf);");
			sb.AppendLine("return o;");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_CreateNewAgreementEx = function(gb){");
			sb.AppendLine("var v=window.jingzhou_GetSealList('');");
			sb.AppendLine("if(!v) return '';");

			// These lines change the caller's gb object in place, turning each field into a
			// string, for example a GID_KeyCount of 2 becomes "2".
			sb.AppendLine("gb.GID_SvrHost=gb.GID_SvrHost+'';");
			sb.AppendLine("gb.GID_Method=gb.GID_Method+'';");
			sb.AppendLine("gb.GID_Param=gb.GID_Param+'';");
			sb.AppendLine("gb.GID_AftJSObj=gb.GID_AftJSObj+'';");
			sb.AppendLine("gb.GID_KeyCount=gb.GID_KeyCount+'';");
			sb.AppendLine("gb.GID_Random=gb.GID_Random+'';");

			// The key pair saved by GetSealData takes priority. Only when that global is still the
			// empty string does the caller's UID get used.
			sb.AppendLine("gb.UID=window.jingzhousecretkey||gb.UID;");
			sb.AppendLine("gb.SignTime=gb.SignTime+'';");
			sb.AppendLine("gb.BindCert=gb.BindCert+'';");
			sb.AppendLine("gb.BindCertType=gb.BindCertType+'';");
			sb.AppendLine("gb.SignAlgrithm=gb.SignAlgrithm+'';");

			//这三项用于PIV卡
			sb.AppendLine("gb.Seal_FileData=gb.Seal_FileData+'';");
			sb.AppendLine("gb.Seal_HostCert=gb.Seal_HostCert+'';");
			sb.AppendLine("gb.SPSID=window.jingzhouspsid||gb.SPSID;");//当前指定印章的ID

			// The prepared gb object is passed as an object here, unlike GetUserCertificateEx,
			// which sends JSON text.
			sb.AppendLine("var o=v.me.CreateNewAgreementEx(gb);");
			sb.AppendLine("if(!o) return '';");

			sb.AppendLine("return o;");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_GetSignBlob = function(){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return '';");

			sb.AppendLine("var o=v.me.GetSignBlob();");
			sb.AppendLine("return o;");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_ValidSourceData = function(digestalg, certdata, sourcedata, signdata){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return false;");

			sb.AppendLine("var o=v.me.ValidSourceData(digestalg, certdata, sourcedata, signdata);");
			sb.AppendLine("return o;");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_GetDigestValue = function(digestalg, sourcedata){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return '';");

			sb.AppendLine("var o=v.me.GetDigestValue(digestalg, sourcedata);");
			sb.AppendLine("return o;");
			sb.AppendLine("};");

			//<!-- 拿以前的 -->

			sb.AppendLine("window.jingzhou_My_CreatePKCSSign = function(d,t,qm,zs){");
			sb.AppendLine("var v=window.jingzhou_GetSealList();");
			sb.AppendLine("if(!v) return '';");

			sb.AppendLine("var o=v.me.CreatePKCSSign(d,t,qm,zs);");
			sb.AppendLine("return o;");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_My_GetObjectVersion = function(d){");
			sb.AppendLine("var o='';");
			// Unlike the other wrappers, this one takes the client object as its argument instead
			// of calling GetSealList.
			sb.AppendLine("if(!d) return o;");
			sb.AppendLine("return d.me.GetObjectVersion()");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_Get_qmSealData = function(){");
			// Always returns the empty string and never contacts the client.
			sb.AppendLine("return \"\"");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_SelectSealEx = function(s,gbxml){");
			// Passes the seal through unchanged and ignores gbxml.
			sb.AppendLine("return s");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_Decode = function(s){");
			sb.AppendLine("var v=window.jingzhou_GetSealList('');");
			sb.AppendLine("if(!v) return s;");

			// If the client has no Decode method, the input is returned unchanged instead of
			// throwing.
			sb.AppendLine("if(v.me.Decode) {");
			sb.AppendLine("return v.me.Decode(s);");
			sb.AppendLine("}");
			sb.AppendLine("return s;");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_Encode = function(s){");
			sb.AppendLine("var v=window.jingzhou_GetSealList('');");
			sb.AppendLine("if(!v) return s;");

			// Same fallback as Decode: without a client or without the method, s comes back as it
			// was.
			sb.AppendLine("if(v.me.Encode) {");
			sb.AppendLine("return v.me.Encode(s);");
			sb.AppendLine("}");

			sb.AppendLine("return s;");
			sb.AppendLine("};");
			//扩展模块
			{
				// The four extension wrappers share one pattern: each forwards all of its
				// arguments to the client method of the same name and turns a falsy result into
				// ''.
				sb.AppendLine("window.jingzhou_GetCAXC=function(pdfData, propArray) {");
				sb.AppendLine("var v=window.jingzhou_GetSealList('');");
				sb.AppendLine("if(!v) return '';");

				sb.AppendLine("var o=v.me.GetCAXC(pdfData, propArray);");
				sb.AppendLine("if(!o) return '';");

				sb.AppendLine("return o;");
				sb.AppendLine("};");

				sb.AppendLine("window.jingzhou_GetCAXE=function(pdfData, choice, userX, userY, userW, userH, word) {");
				sb.AppendLine("var v=window.jingzhou_GetSealList('');");
				sb.AppendLine("if(!v) return '';");

				sb.AppendLine("var o=v.me.GetCAXE(pdfData, choice, userX, userY, userW, userH, word);");
				sb.AppendLine("if(!o) return '';");

				sb.AppendLine("return o;");
				sb.AppendLine("};");

				sb.AppendLine("window.jingzhou_GetCAXK=function(stream, type) {");
				sb.AppendLine("var v=window.jingzhou_GetSealList('');");
				sb.AppendLine("if(!v) return '';");

				sb.AppendLine("var o=v.me.GetCAXK(stream, type);");
				sb.AppendLine("if(!o) return '';");

				sb.AppendLine("return o;");
				sb.AppendLine("};");

				sb.AppendLine("window.jingzhou_SavePolicyPropertyEx=function(pdfData, cert, signTime, sealID, xferRnd, Prop) {");
				sb.AppendLine("var v=window.jingzhou_GetSealList('');");
				sb.AppendLine("if(!v) return '';");

				sb.AppendLine("var o=v.me.SavePolicyPropertyEx(pdfData, cert, signTime, sealID, xferRnd, Prop);");
				sb.AppendLine("if(!o) return '';");

				sb.AppendLine("return o;");
				sb.AppendLine("};");
			}
			sb.AppendLine("//xckey10=PIN码");
			// Both PIN slots start empty; page code fills one of them before calling
			// CertIdPropverify, which clears both again after use.
			sb.AppendLine("window.jingzhou_xckey145=window.jingzhou_xckey146='';");
			sb.AppendLine("//对证书提到的真实性");
			//新增铠甲系改版了需要用户在安装时选择是否忽略证书校验（突然加入的接口没形参；只能全局变量）
			sb.AppendLine("window._NoCerVrl_Or_ExplorerSignCertChainVerifyFlags = false;");
			// The function always returns '' and works only through side effects on the client, so
			// callers cannot see whether it succeeded.
			sb.AppendLine("window.jingzhou_CertIdPropverify=function(data, certinfo, GBXML) {");
			sb.AppendLine("var v=window.jingzhou_GetSealList('');");
			sb.AppendLine("if(!v) return '';");

			sb.AppendLine("v.me.XCKEY10 = v.me.SwtString(window.jingzhou_xckey145 || window.jingzhou_xckey146);");//新增属性PIN码
			sb.AppendLine("if(GBXML && GBXML.GID_KeyCount!='1') v.me.XCKEY32 = '0';");//多印章选择结果
			sb.AppendLine("if(GBXML) {");
			sb.AppendLine("v.me.ExGBXML = JSON.stringify(GBXML)");//新增属性非印章协议
			sb.AppendLine("}");
			// The seal ID saved by GetSealData is passed when there is one; otherwise an empty
			// string is passed.
			sb.AppendLine("v.me.CombinationObjectEx(data, certinfo, 1, window.jingzhouspsid||'');");

			// The PIN is wiped from the globals straight after use, so every call needs the PIN to
			// be set again.
			sb.AppendLine("window.jingzhou_xckey145=window.jingzhou_xckey146='';");
			sb.AppendLine("return '';");
			sb.AppendLine("};");

			sb.AppendLine("window.jingzhou_SignText=function(pin,source,signcert,sealid) {");
			sb.AppendLine("var v=window.jingzhou_GetSealList('');");
			sb.AppendLine("if(!v) return '';");

			sb.AppendLine("signcert = bs64enc(v.me.SwtBytes(signcert));");//UTF8

			// Any exception from the signing call is turned into an empty result, so '' means both
			// "no client" and "signing failed".
			sb.AppendLine("try{");
			// The fourth argument is always 1; pin and source are passed in the reverse order of
			// this function's own parameters.
			sb.AppendLine("var o=v.me.HB_SignEx(source, pin, signcert, 1, sealid);");
			sb.AppendLine("return o;");
			sb.AppendLine("}catch(err){return '';};");

			sb.AppendLine("};");

			sb.AppendLine("window._jingzhou_GetPicSize = function(value){");
			sb.AppendLine("var v=window.jingzhou_GetSealList('');");
			sb.AppendLine("if(!v) return '';");

			sb.AppendLine("var o=v.me.GetPicSize(value);");
			sb.AppendLine("return o;");
			sb.AppendLine("};");

			// Hands the time string to the client's conversion method and returns its result
			// unchanged.
			sb.AppendLine("window._jingzhou_Time2QH = function(tls){");
			sb.AppendLine("var v=window.jingzhou_GetSealList('');");
			sb.AppendLine("if(!v) return '';");

			sb.AppendLine("var o=v.me.SwtTimeString2CrossTime(tls);");
			sb.AppendLine("return o;");
			sb.AppendLine("};");

			// Same call as jingzhou_GetDigestValue, except that it passes '' to GetSealList, which
			// ignores it.
			sb.AppendLine("window._jingzhou_Hash = function(digestalg, sourcedata){");
			sb.AppendLine("var v=window.jingzhou_GetSealList('');");
			sb.AppendLine("if(!v) return '';");

			sb.AppendLine("var o=v.me.GetDigestValue(digestalg, sourcedata);");
			sb.AppendLine("return o;");
			sb.AppendLine("};");
			// Closes the ready callback opened above; every window function is defined inside it.
			sb.AppendLine("})");
			sb.AppendLine("</script>");

			return sb;
		}

		/// <summary>
		/// EpClientObj
		/// </summary>
		/// <returns></returns>
		public override StringBuilder EpClientObj()
		{
			StringBuilder sb = new StringBuilder();
			// The id CAProgObj is the element name that page scripts use to reach this control; if
			// the download fails, the onerror handler shows an alert.
			sb.Append("<object id=\"CAProgObj\" codebase=\"" + "BcLibA32_fdp.cab#version=1,1,0,0\" classid=\"CLSID:4296ddd3-8dbb-434d-94f8-df6b69f868b7\" onerror=\"alert('下载控件失败');\"></object>");
			return sb;
		}
		/// <summary>
		/// CheckUserPin
		/// </summary>
		/// <param name="pin"></param>
		/// <returns></returns>
		public override int CheckUserPin(string pin)
		{
			// Returns 2 for every PIN; the pin argument is never examined.
			return 2;
		}

		public override int GetCerType()
		{
			return 1;
		}
		public override Dictionary<String, String> T_SignInfo()
		{
			// Builds a new dictionary on each call, so callers can change their copy without
			// affecting later calls.
			Dictionary<String, String> dic = new Dictionary<string, string>();
			// Each value is a ';'-separated list of key=value pairs, and the three keys differ, so
			// the Add calls cannot collide.
			dic.Add("UserCert", "EncAlgID=1.2.156.10197.1.301;HashAlgID=1.2.156.10197.1.401;GMOID=1.2.156.163.1");
			dic.Add("DigitalEnvelope", "EncAlgID=1.2.156.10197.1.301;CertID=RSA768");
			dic.Add("SignResult", "EncAlgID=1.2.156.10197.1.301;HashAlgID=1.2.156.10197.1.401;SealFile=seal/seal.esl;GMOID=2.16.156.10011.2.2.1");

			return dic;
		}
	}
}
