/*
 * Generates the browser-side script and markup that a page writes out to reach a signing client,
 * with a different result depending on IsIEBrowser. When it is true, the script writes a set of
 * invisible object tags, each identified by class id. Otherwise, the script loads a script from a
 * local client over HTTP, using a host and port from app settings. It also checks that the client
 * has defined its entry function and, if not, shows install links. Each override builds a fresh
 * StringBuilder on every call, so nothing is shared between calls or requests.
 */
using System.Text;
using System.Security.Cryptography;
using System.Web;

using log4net;
using EpSignature;

namespace App.ClientScripts
{
    /// <summary>
    /// Supplies a fixed CA type code, the client script, the object tags and the extra script
    /// through the base class's overrides.
    /// </summary>
    class BrowserScriptAdapter : NorvoBex.HNHTCA.HNHTCAImp
    {       
        public override int CAType() { return 287; }  //CA类型基础编码
        public override bool URLProtocolSupport { get { return false; } } //客户端是否需要xap支持URL协议
        public override StringBuilder EpClientJS() //客户端的JS脚本
        {
            StringBuilder epClientJs = new StringBuilder();
            // The two branches never mix, so a caller receives either object tags or HTTP-loaded
            // scripts, never both.
            if (IsIEBrowser)
            {
                // These two page globals are only declared here, set to null, and are never
                // assigned in this output.
                epClientJs.AppendLine("var ep_8009_object = null;");
                epClientJs.AppendLine("var ayh4c_object = null;");
                epClientJs.AppendLine("document.write(\"<object id='epClient' classid='CLSID:9072B006-850E-4f88-8FFE-69B36A21DB17' width=0 height=0></object>\");");
                // This is the only object given a codeBase, so it is the only one the browser can
                // fetch from a download path if it is missing. Its param tags are appended as
                // separate lines inside the same string literal.
                epClientJs.AppendLine("document.write(\"<object id='t_js_epclient' codeBase='downloadWebFile/shuPro/SBClient.cab' classid='clsid:5F4EA3D3-6D80-4D0E-87B1-1D139465CC78' style='width: 0px; height: 0px;'>");
                epClientJs.AppendLine(" <param name='_Version' value='65536'>");
                epClientJs.AppendLine(" <param name='_ExtentX' value='100'>");
                epClientJs.AppendLine(" <param name='_ExtentY' value='100'>");
                epClientJs.AppendLine(" <param name='_StockProps' value='0'>");
                epClientJs.AppendLine("</object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_epclient' classid='CLSID:375BB420-4AC8-400C-8780-9BAB67A61DEA' style='width:0px; height:0px;'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_cryptengine' classid='CLSID:C1333B72-E4DE-419B-8FD7-AF835ACDAF81' style='width: 0px; height: 0px;'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_docservice' classid='CLSID:4D48221C-DF3B-4d06-9B52-0600EEB807DD' style='width: 0px; height: 0px;'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_signclient' classid='CLSID:6A21AB63-7FAB-4708-9382-4D9018829CF8' style='width: 0px; height: 0px;'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_StatsClient' classid='CLSID:E728B07F-9BC6-445B-A61A-CCC82E34A3E3' style='width: 0px; height: 0px;'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_OfficeSignSDK' classid='CLSID:1B85E4E2-E41F-41D0-BE9B-189114223428' style='width: 0px; height: 0px;'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_epsafeclient' classid='CLSID:FBF55566-7E69-43BE-BBB1-DAFB22686DE5' style='width: 0px; height: 0px;'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_kebclient' classid='CLSID:84260339-59B0-4741-8BDC-30DF9171BB91' style='width:0px; height: 0px'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_iWebOfficeSign2011' classid='CLSID:6B8428CC-49B7-48A2-AAAF-A003DAC860CD' style='width: 0px; height: 0px;'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_KeboEditor' classid='CLSID:4DA71C44-4494-49AA-8545-E8A9BBF92A35' style='width: 0px; height: 0px;'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_epponepdf' classid='CLSID:6C8A4633-2B3B-46B8-B201-CE6D0760365F' style='width: 0px; height: 0px;'></object>\");");
                epClientJs.AppendLine("document.write(\"<object id='ep_8009_iSignature_PDF_DLL' classid='CLSID:A882392F-0BB4-4C4F-9E09-A4FBEB994EE5' style='width: 0px; height: 0px;'></object>\");");
            }
            else
            {
                // A missing or empty setting falls back to the loopback default below, so a blank
                // value in config behaves like no entry at all.
                string hostname = System.Configuration.ConfigurationManager.AppSettings["gatherHttpPort"];
                if (string.IsNullOrEmpty(hostname))
                {
                    hostname = "127.0.0.1"; //默认回环地址
                }
                // For example, with no hostport setting the generated URL ends in ":36910/"
                // followed by the client path.
                string hostport = System.Configuration.ConfigurationManager.AppSettings["hostport"];
                if (string.IsNullOrEmpty(hostport))
                {
                    hostport = "36910"; //默认端口
                }
                // The host and port are baked into the emitted script as literal text at
                // generation time, so a config change takes effect only in scripts generated
                // afterwards.
                epClientJs.AppendLine("var SBClient_IP = \"" + hostname + "\";\r\nvar SBClient_Port = \"" + hostport + "\";\r\nvar SBClient_Url = \"http://\" + SBClient_IP + \":" + hostport + "/bjcaepclient\";");
                // The opening and closing script tags go into separate write calls, so neither
                // string holds a whole script element.
                epClientJs.AppendLine("document.write(\"<script id='idScript_epclient' language='javaScript' src='\"+SBClient_Url+\"'>\");");
                epClientJs.AppendLine("document.write(\"</script>\");");
                // The src here starts at the site root and omits the application path, unlike the
                // path built in EpClientJS4JS. jssubdirnamelb is read in the browser when this
                // runs, not in C#.
                epClientJs.AppendLine("document.write(\"<script id='idScript_epclient_loader' name='\"+ SBClient_Url +\"' language='javaScript' src='/\" +jssubdirnamelb+\"/js/ep.js'>\");");
                epClientJs.AppendLine("document.write(\"</script>\");");
                epClientJs.AppendLine("document.write(\"<script id='idScript_epclient_loader' name='js/esPlugin-weChat.js' language='javaScript' src='/\" +jssubdirnamelb+\"/js/esPlugin-weChat.js'>\");");
                epClientJs.AppendLine("document.write(\"</script>\");");
                epClientJs.AppendLine("document.write(\"<div name='div_epclient' id='ep8009_epo'>\");");
                epClientJs.AppendLine("document.write(\"</div>\");");
                epClientJs.AppendLine("document.write(\"<script language='javascript'>\");");
                // If the client script did not define oneGatherSoft as a function, the prompt text
                // goes into the ep8009_epo div and links go into htmlWarning. One link points to
                // the client URL and one to the .msi installer.
                epClientJs.AppendLine("document.write(\"   if(typeof(eval(oneGatherSoft))!='function'){\");");
                epClientJs.AppendLine("document.write(\"   document.getElementById('ep8009_epo').innerHTML = '<center>'+prompt+'</center>';\");");
                epClientJs.AppendLine("document.write(\"   document.getElementById('htmlWarning').innerHTML=\\\"温馨提示：如遇到签名异常，<a href='\" + SBClient_Url + \"'>点击此处</a>继续安装控件或启动客户端 &nbsp&nbsp<a href='/\" +jssubdirnamelb+\"/sys_client.msi' style='color:red' class='applyonpc-btn'>下载客户端安装程序（.msi)</a>\\\";\");");
                epClientJs.AppendLine("document.write(\"   }\");");
                epClientJs.AppendLine("document.write(\"</script>\");");
                // The for/event attributes tie this block to the document's readystatechange
                // event. formready becomes true only once readyState reaches 'complete'.
                epClientJs.AppendLine("document.write(\"<script language='javascript' for='document' event='onreadystatechange'>\");");
                epClientJs.AppendLine("document.write(\"if(document.readyState=='complete') {formready=true;}\");");
                epClientJs.AppendLine("document.write(\"</script>\");");
            }
            return epClientJs;
        }
        public override StringBuilder EpClientObj() //客户端的OBJ标签
        {
            StringBuilder epClientObj = new StringBuilder();
            // When IsIEBrowser is false, the method returns an empty builder and not null.
            if (IsIEBrowser)
            {
                epClientObj.AppendLine("<object id='hbca_8009_loginpage_block' style='DISPLAY:NONE; WIDTH: 1px; HEIGHT: 1px' classid='HBCA_UserLogin.htm' VIEWASTEXT></object>");
            }
            return epClientObj;
        }
        public override StringBuilder EpClientJS4JS() //客户端的JS4js脚本
        {
            StringBuilder epClientJs = new StringBuilder();
            // This is the reverse of the other two overrides: extra script is emitted only when
            // IsIEBrowser is false.
            if (!IsIEBrowser)
            {
                // Trimming the trailing slash turns a root application path "/" into "", so the
                // src starts "/" plus the subdirectory. An app path "/app" gives "/app/" plus
                // jssubdirnamelb plus "/js/8009SaveCert.js".
                string webPath = HttpContext.Current.Request.ApplicationPath.TrimEnd('/');
                epClientJs.AppendLine("document.write(\"<script id='__8009_SaveCert' language='javaScript' src='"+webPath+"/\"+ jssubdirnamelb+\"/js/8009SaveCert.js'>\");");
                epClientJs.AppendLine("document.write(\"</script>\");");
            }
            return epClientJs;
        }
    }
}
