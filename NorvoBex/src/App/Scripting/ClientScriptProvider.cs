/*
 * Supplies the browser-side script for a signing client as overrides of the base provider, with
 * text built through StringBuilder. EpClientJS emits a JavaScript function EpInitMsg that creates
 * an ActiveX signing object, limits it to two CA types, checks that a certificate list was passed
 * in, and then runs page-level setup calls in a fixed order. EpClientJS4JS emits tags that load
 * supporting scripts from the application's DOWN folder. The plugin download folder comes from app
 * settings.
 */
using System;
using System.Configuration;
using System.Text;
using System.Web;
using ScriptProviderBase = App.ScriptBase.CertificateCaProvider;

namespace App.Scripting
{
	internal class ClientScriptProvider : ScriptProviderBase
	{
		/// <summary>
		/// This type code is embedded in the generated script next to the base class's code.
		/// </summary>
		public override int CAType()
		{
			return 308;
		}

		public override StringBuilder EpClientJS()
		{
			StringBuilder js = new StringBuilder();
			// A missing or empty setting falls back to the default folder name, so the download
			// URL is never built with an empty segment.
			string pluginsPath = ConfigurationManager.AppSettings["AlvorioJSignPluginsPath"];
			if (string.IsNullOrEmpty(pluginsPath))
			{
				pluginsPath = "iSignatureHTML5_Alvorio4.0";
			}
			js.AppendLine("function EpInitMsg(param1, param2, param3) {");
			js.AppendLine("var eptokenver;");
			js.AppendLine("var epis4ver;");
			js.AppendLine("var cainfo=param1;");
			js.AppendLine("var cainfolistbuf=param2;");
			js.AppendLine("var cacertinfo = null;");
			// A fresh base instance supplies the base class's own CAType, and this override
			// supplies 308, so the script receives both joined by a comma, as in "<base>,308".
			js.AppendLine("// 调用客户端\r\nvar iSignSrvObj2 = new ActiveXObject(\"SZCA.SOF.PDF.HTML5.4.0.Support\");\r\n// 仅支持华夏\r\niSignSrvObj2.SetSupportCAType(\"" + new ScriptProviderBase().CAType() + "," + CAType() + "\");");
			js.AppendLine("// 2.取控件版本信息");
			js.AppendLine("window.document.getElementById(\"ClientObj\").data = iSignSrvObj2.GetVersion();");
			js.AppendLine("// 3.获取服务端随机数（取签署方证书时已经有了，直接取）");
			js.AppendLine("var randdata = param3;");
			js.AppendLine("if(randdata == '')\r\n{\r\nalert('randdata is null');\r\n}");
			js.AppendLine("// 4.UTF1编码处理");
			js.AppendLine("var UTF8ENCODE = 1;");
			js.AppendLine("// 5.获取签章图片的透明度");
			js.AppendLine("var imgtransref = 2;");
			js.AppendLine("// 6.铺满图片的范围是不是盖满印章（避免铺满时只盖了印章的1/4）");
			js.AppendLine("var xCoe = 1;");
			js.AppendLine("// 7.铺满图片的范围是不是盖满印章（避免铺满时只盖了印章的1/4）");
			js.AppendLine("var yCoe = 1;");
			js.AppendLine("// 8.判断当前华夏CA控件是否有证书可用");
			// The literal string 'null' is checked as well as the empty string, since param2 may
			// arrive as that text.
			js.AppendLine("if(cainfolistbuf == 'null' || cainfolistbuf == '')");
			js.AppendLine("{");
			js.AppendLine("alert(\"您尚未安装客户端控件插件！\\n请点击下载客户端控件！\");");
			// This URL is root-relative, so the folder resolves from the site root, not from the
			// application path.
			string value = "\twindow.top.location.href = \"/DOWN/" + pluginsPath + "/plugins.htm\";";
			js.AppendLine(value);
			js.AppendLine(@"                /*
                 if (window.confirm('尚未安装控件！\n请在IE浏览器上方的提示条上选择\n\'运行加载项\'->\'运行控件\'-\'CA登陆控件\'!\n请点击\'确定\'开始安装！'))
                 {
                    var filename = window.document.getElementById(""HandWriteObj"").data;
                    window.showModeLessDialog(filename, window, ""dialogWidth:520px;dialogHeight:590px;status:0;"");
                    window.top.location.href = window.top.location.href;
                 }
                 */");
			// Each failure exit returns its own code: -100 here, then -1, -2 and -3 for the three
			// setup calls, and 0 only when every step passes.
			js.AppendLine("return -100;");
			js.AppendLine("}");
			js.AppendLine("// 9.Appid,初始化，入口函数A");
			// SetLicense, SetXYValue, InitMsg and CheckSuperSeal are not defined in this text, so
			// the page must provide them before EpInitMsg runs.
			js.AppendLine("if(SetLicense(iSignSrvObj2) == -1) {\r\nreturn -1;\r\n}");
			js.AppendLine("// 10.设置签章坐标参数");
			js.AppendLine("if(SetXYValue(iSignSrvObj2) == -1) {\r\nreturn -2;\r\n}");
			js.AppendLine("// 11.初始化，入口函数B");
			js.AppendLine("if(InitMsg(iSignSrvObj2,cainfo)==-1) {\r\nreturn -3;\r\n}");
			js.AppendLine("// 12.批量打印签章判断");
			js.AppendLine("CheckSuperSeal(iSignSrvObj2);");
			js.AppendLine("");
			js.AppendLine("return 0;");
			js.AppendLine("}");
			return js;
		}

		public override StringBuilder EpClientObj()
		{
			// No object markup is needed for this provider, so an empty builder is returned.
			return new StringBuilder();
		}

		public override StringBuilder EpClientJS4JS()
		{
			StringBuilder js = new StringBuilder();
			// Trimming the trailing slash keeps the path single-slashed: an ApplicationPath of "/"
			// gives "/DOWN/", and "/app" gives "/app/DOWN/". HttpContext.Current must be set, so
			// this runs only during a request.
			string downloadPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/DOWN/";
			// The scripts are written in this order, so later files can use what earlier ones
			// define.
			js.AppendLine("document.write('<script type=\"text/javascript\" src=\"" + downloadPath + "AlvorioHTML5SignLibrary/Resource/egiletty4chack/hchacile/itsigneyamvocomw.js\"></script>');");
			js.AppendLine("document.write('<script type=\"text/javascript\" src=\"" + downloadPath + "AlvorioHTML5SignLibrary/Resource/common/Base64.js\"></script>');");
			js.AppendLine("document.write('<script type=\"text/javascript\" src=\"" + downloadPath + "AlvorioHTML5SignLibrary/Resource/common/comm.js\"></script>');");
			js.AppendLine("document.write('<script type=\"text/javascript\" src=\"" + downloadPath + "AlvorioHTML5SignLibrary/Resource/egiletty4chack/data/includeepdatas.js\"></script>');");
			js.AppendLine("document.write('<script type=\"text/javascript\" src=\"" + downloadPath + "AlvorioHTML5SignLibrary/js/HT5SignSjhmweb22.js\"></script>');");
			js.AppendLine("document.write('<script type=\"text/javascript\" src=\"" + downloadPath + "AlvorioHTML5SignLibrary/asxingwmbnhy/th4itcss4ra/chacile/sgdiw3e3x6gqputu4fit.js\"></script>');");
			return js;
		}
	}
}
