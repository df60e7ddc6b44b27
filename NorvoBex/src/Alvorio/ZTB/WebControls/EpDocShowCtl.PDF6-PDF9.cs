/*
 * Generates the client-side JavaScript and markup that two nested PDF viewer variants of
 * EpDocShowCtl place on a page, plus a few server-side helpers. PDF6 turns app settings and the
 * parent control's flags (CanPrintFile, CanSignFile, BZTCodeParam, ID, ObjId) into viewer setup,
 * open, close, signing and function-wrapping scripts. It also checks a file's text for a marker,
 * fetches an image from a local HTTP service as a data URI, and returns fixed values from two
 * stubs. PDF9 sizes the viewer element and picks one of five loader scripts from the request's
 * user agent and two app settings. Each method returns text that the parent control places into
 * the page.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.IO;
using System.Text;

using ThoughtWorks.QRCode.Codec;

using NorvoBex;

namespace Alvorio.ZTB.WebControls
{
	public partial class EpDocShowCtl : System.Web.UI.WebControls.WebControl
	{
		public partial class PDF6 : AbstractDoc, IPdf
		{
			/// <summary>
			/// Builds statements that set properties on the client-side settingMe object, in a
			/// fixed order: the mmString key, print and toolbar flags, then the seal setup when
			/// BZTCodeParam is present. The finished text goes through two Replace calls before it
			/// is returned, so every inserted value is affected by them too.
			/// </summary>
			public override string InitScript(EpDocShowCtl parent)
			{
				StringBuilder script = new StringBuilder();

				// The exportPdfKey setting is written into a single-quoted JavaScript string
				// literal as it stands; when the setting is missing or empty, no mmString line is
				// emitted at all.
				string mmPwd = System.Configuration.ConfigurationManager.AppSettings["exportPdfKey"];
				if (!String.IsNullOrEmpty(mmPwd))
				{
					script.Append("settingMe.mmString = '");
					script.Append(mmPwd);
					script.Append("';\r\n");
				}

				// CanPrint is always emitted, either true or false, so the viewer never falls back
				// to its own default for printing.
				if (parent.CanPrintFile)
				{
					script.Append("settingMe.Documents.CanPrint = true;\r\n");
				}
				else
				{
					script.Append("settingMe.Documents.CanPrint = false;\r\n");
				}
				script.Append("settingMe.Documents.CanUnderline = true;\r\n");
				script.Append("settingMe.Documents.ShowBottomToolBar = false;\r\n");
				// The right draw toolbar is hidden whenever signing is not allowed. Only the
				// BZTCodeParam block below can switch it on.
				if (!parent.CanSignFile)
				{
					script.Append("settingMe.Documents.ShowRightDrawModelToolBar = false;\r\n");
				}

				// BZTCodeParam must be a JSON object whose values are strings. A parse failure
				// from DeserializeObject is not caught in this method and passes to the caller.
				if (!string.IsNullOrEmpty(parent.BZTCodeParam))
				{
					if (!parent.CanSignFile)
					{
						script.Append("settingMe.Documents.ShowRightDrawModelToolBar = false;\r\n");
					}
					else
					{
						// This is the only path that shows the right draw toolbar: BZTCodeParam
						// must be non-empty and CanSignFile must be true.
						script.Append("settingMe.Documents.ShowRightDrawModelToolBar = true;\r\n");
					}
					// 有保障通编码,获取保障通相关信息
					var dic = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
					// The indexer throws KeyNotFoundException when a key is absent, so code, name,
					// type and CA are all required keys. StampName below is the only optional one.
					var rCode = dic["code"];
					var SealName = dic["name"];
					var type = dic["type"];
					var authorizedCode = dic["CA"];

					// When exportPdfThemeColor is missing or empty, the fixed default color is
					// used and passed to AddSealByBZT as its fourth argument.
					var themeColor = System.Configuration.ConfigurationManager.AppSettings["exportPdfThemeColor"]; // pdf主题色
					if (string.IsNullOrEmpty(themeColor))
					{
						themeColor = "#287DFA"; // 默认值
					}

					var stampName = "";
					// A missing StampName key leaves stampName as an empty string, so the emitted
					// assignment becomes stampName = ''.
					if (dic.ContainsKey("StampName"))
					{
						stampName = dic["StampName"];
					}

					// 1.设置印章属性
					var exportBZTseal = @"
settingMe.webOffice.activex.RemoteSignNew = function(rs)
{
    var chks = rs.totalCnt;
    for(var i=0; i<parseInt(chks); i++){
        rs.AddSealByBZT('" + rCode + "', '" + SealName + "', '', '" + themeColor + @"');  // 编码，印章名称，印章属性，主题色
    }

    return true;
};";
					// The appended JavaScript assigns stampName and sealType, then defines
					// RemoteSignNew. That function calls AddSealByBZT once per unit of
					// rs.totalCnt, after parseInt. For example, totalCnt "3" gives three calls,
					// each with code, name, an empty property and the theme color, and then it
					// returns true.
					script.Append("settingMe.Sign.stampName = '" + stampName + "';settingMe.Sign.sealType = '" + type + "';" + exportBZTseal + "\r\n");
				}

				// Every double quote becomes a single quote and every occurrence of undefined
				// becomes two single quotes. This includes text inside the inserted values, so a
				// seal name "A"B" comes out as 'A'B'.
				return script.ToString().Replace("\"","'").Replace("undefined","''");
			}
			/// <summary>
			/// Returns a single fixed call. The client page is expected to define openDocument.
			/// </summary>
			public override string OpenScript()
			{
				return "openDocument();" ;
			}
			public override string CloseScript()
			{
                // Three client-side branches run in order, using hidden fields in the JavaScript
                // parent window. If hidDLID has a value, saveExamine runs with hidAccessor's
                // value, or '' when that field is absent. Otherwise, if hiddExamineLinkID has a
                // value, an alert is shown and the page moves to the audit list with that id.
                // Otherwise, the optional resetSignReportEleStatus runs and the parent window
                // reloads.
                return @"if (parent.document.getElementById('hidDLID') && parent.document.getElementById('hidDLID').value != '') {
                                saveExamine(parent.document.getElementById('hidDLID').value, parent.document.getElementById('hidAccessor') ? parent.document.getElementById('hidAccessor').value : '');
                            }
                            else if(parent.document.getElementById('hiddExamineLinkID') && parent.document.getElementById('hiddExamineLinkID').value != '')
                            {
                                alert('正在审核，请稍后查看公告！');
                                window.location.href = 'dataaudit/list.jsp?dsLinkId=' + parent.document.getElementById('hiddExamineLinkID').value;
                            }
                            else
                            {
                                if(parent.window.resetSignReportEleStatus) parent.window.resetSignReportEleStatus();
                                parent.window.location.reload();
                            };";
			}

            /// <summary>
            /// First stores ObjId in the parent's hidDLID field, then posts a parameterised query
            /// for VERSIONSIGNFILE of that id and parses the reply with eval. If the call succeeds,
            /// hidAccessor is '1' and EQUALSIGNFILE is truthy, saveExamine is called. Otherwise the
            /// signed-file URL is built from ShowDocPathAct plus VERSIONSIGNFILE and init(true)
            /// reloads the viewer. A failed call shows data.msg.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent) {

                return "parent.document.getElementById('hidDLID').value = '" + parent.ObjId +
                    "';var msg = '正在审核,请稍候', x = 250, y = 250, killselect = false;$.post(\"/rest/commondaoservice/executesqlsync\", {ds:\"default\",json:'{\"sql\":\"select VERSIONSIGNFILE from " +
                    "t_datalink datalink where id = #{id}\",\"params\":{\"id\":\"" + parent.ObjId + "\"}}'}, function(data) {data = eval(\"(\"+data+\")\");if(data.success){" +
                    "var jsonobj = data.custom; jsonobj = eval(\"(\" + jsonobj + \")\"); if (parent.document.getElementById('hidAccessor').value == '1' && jsonobj.EQUALSIGNFILE) {saveExamine(parent.document.getElementById('hidDLID').value);}else" +
                    "{window.isSignalOk = false; window.iShowSignUrl = ShowDocPathAct+jsonobj.VERSIONSIGNFILE;init(true); }}else{alert(data.msg);}});";
            }
			/// <summary>
			/// Emits one line per statement, with every name prefixed by the control's ID. The
			/// first five lines keep the current global functions under ID_Name aliases. The next
			/// six define new functions named ID plus the name with no underscore. For ID "Doc1",
			/// this gives Doc1_SaveDoc = saveDoc; followed by Doc1saveDoc = function(){...}.
			/// </summary>
			public override string FunctionScript(EpDocShowCtl parent)
			{
				StringBuilder script = new StringBuilder();

				script.AppendLine(parent.ID + "_AddAutoSeal = addAutoSeal;");
				script.AppendLine(parent.ID + "_SaveTimeDoc = saveTimeDoc;");//记录正常saveTimeDoc操作
				script.AppendLine(parent.ID + "_SaveDoc = saveDoc;");//记录正常saveDoc操作
				script.AppendLine(parent.ID + "_GetSealIDList = getSealIDList;");//外部方法getSealIDList操作
				script.AppendLine(parent.ID + "_CommonCall = commonCall;");
				// The time-based save replacement does nothing and always reports success by
				// returning true.
				script.AppendLine(parent.ID + "saveTimeDoc = function(){ return true; };");
				// Calls the global getSealId to clear the seal bookmark first, then returns the
				// negation of showTips(). The caller therefore sees true only when showTips
				// returns a falsy value.
				script.AppendLine(parent.ID + "saveDoc = function(){ getSealId(); var msg = '正在保存,请稍候', x = 250, y = 250, killselect = false; return !showTips(); };");
				// Clears the seal bookmark through getSealId and returns false, so no automatic
				// seal is added through this function.
				script.AppendLine(parent.ID + "addAutoSeal = function(){ getSealId(); return false; };");
				// Touches the SealIdBM2 bookmark only when its value is exactly '1', and then
				// resets it to an empty string. Any other value is left as it is.
				script.AppendLine(parent.ID + "getSealId = function(){ if (settingMe.webOffice.activex.GetBookmarkValue(window.SealIdBM2)=='1'){ settingMe.webOffice.activex.SetBookmarkValue(window.SealIdBM2,''); } };");
				// Skips null entries and joins each signature as
				// Name;SignDatetime;PosPage;PosX;PosY, with '|' between signatures. Two signs give
				// "A;t1;1;10;20|B;t2;2;30;40". When there are no signs, '1' is returned instead of
				// an empty string.
				script.AppendLine(parent.ID + "getSealIDList = function(){ var signList=settingMe.webOffice.activex.Sign.Signs; var strret = ''; for (j=0;j<signList.length;j++){ if (signList[j] != null){ if (strret != '') strret += '|'; strret += signList[j].Name + ';' + signList[j].SignDatetime +';'+signList[j].PosPage +';'+signList[j].PosX+';'+signList[j].PosY; } } if (strret=='') return '1'; return strret; };");
				// getDocModify returns false only when modFlag is false and txtMsg is false, '' or
				// 'false'. getVI returns return_html_rev or '0'. setSealId writes txtMsg into the
				// bookmark only while it holds '1'. saveTimeDoc delegates to the global
				// saveTimeDoc. Any other uType returns undefined.
				script.AppendLine(parent.ID + "commonCall = function(uType,txtMsg){ switch (uType){ case 'getDocModify': if (window.modFlag==false && (txtMsg==false || txtMsg=='' || txtMsg=='false')){ return false; }else return true; break; case 'getVI': if (window.return_html_rev && window.return_html_rev !== '') { return window.return_html_rev; }else return '0'; break; case 'setSealId': if (settingMe.webOffice.activex.GetBookmarkValue(window.SealIdBM2)=='1'){ settingMe.webOffice.activex.SetBookmarkValue(window.SealIdBM2,txtMsg); } break; case 'saveTimeDoc': return saveTimeDoc(); } };");

				return script.ToString();
			}
			/// <summary>
			/// Returns a new, empty builder, so this variant adds no JavaScript object definition.
			/// </summary>
			public StringBuilder CreateJSObject()
			{
                return new StringBuilder();		
			}

            /// <summary>
            /// Reads the file as text, line by line, and stops at the first line containing the
            /// literal &lt;AS&gt;. Any exception, such as a missing file, a bad path or denied
            /// access, returns false in the same way as "not found". The finally block closes the
            /// reader on every path.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {

                bool sealFound = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    String line;

                    while ((line = sr.ReadLine()) != null)
                    {

                        if (line.Contains("<AS>"))
                        {

                            sealFound = true;
                            break;
                        }
                    }

                    return sealFound;
                }
                catch
                {
                    return false;

                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }

                    sr = null;
                }
            }
            /// <summary>
            /// Sends a fixed GetImage command to a local service with a 10-second timeout. A new
            /// GUID without dashes (32 hex characters) is used as the random field, and image
            /// number 0 is requested.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                try
                {
                    System.Net.HttpWebRequest Req = (System.Net.HttpWebRequest)System.Net.WebRequest.Create("http://localhost:5841/");
                    Req.Method = "POST";
                    Req.Timeout = 10000;
                    string sRandom = System.Guid.NewGuid().ToString().Replace("-", "");
                    string strData = "{\"cmdtype\":\"GetImage\",\"random\":\"" + sRandom + "\",\"imgNo\":\"0\"}";
                    // The length is counted in UTF-8 bytes. The StreamWriter below also writes
                    // UTF-8 without a preamble, so the declared length matches the bytes sent.
                    Req.ContentLength = System.Text.Encoding.UTF8.GetBytes(strData).Length;
                    using (System.IO.StreamWriter swp = new System.IO.StreamWriter(Req.GetRequestStream()))
                    {
                        swp.Write(strData);
                        swp.Flush();
                    }

                    System.Net.HttpWebResponse Rsp = (System.Net.HttpWebResponse)Req.GetResponse();
                    string coding = Rsp.ContentEncoding;
                    // When the response header is empty, the reader falls back to UTF-8 to decode
                    // the body.
                    if (coding == null || coding.Length < 1)
                    {
                        coding = "UTF-8";
                    }
                    string ret;
                    using (System.IO.StreamReader rdr = new System.IO.StreamReader(Rsp.GetResponseStream(), System.Text.Encoding.GetEncoding(coding)))
                    {
                        ret = rdr.ReadToEnd();
                    }
                    Rsp.Close();
                    Newtonsoft.Json.Linq.JObject jJsonResult = Newtonsoft.Json.Linq.JObject.Parse(ret);

                    // The outer reply's custom field holds JSON as a string, so it is parsed a
                    // second time to reach the imagedata array.
                    Newtonsoft.Json.Linq.JToken jJsonVal = Newtonsoft.Json.Linq.JObject.Parse(jJsonResult["custom"].ToString())["imagedata"];

                    string strReturn = "";

                    // Only the first array element is used. For example, [{"encodeimg":"AAA"}]
                    // returns data:image/png;base64,AAA, and an empty array leaves the result as
                    // "".
                    foreach (Newtonsoft.Json.Linq.JToken temp in jJsonVal) //遍历JArray对象
                    {
                        strReturn = "data:image/png;base64," + temp["encodeimg"].ToString();
                        break;
                    }

                    return strReturn;

                }
                catch (Exception ex)
                {
                    // Any failure is logged at Info level and turns into an empty string: no
                    // connection, a timeout, bad JSON, or a missing custom, imagedata or encodeimg
                    // field.
                    ComFunction.ShowLog(CABase.LogLevel.Info, ex.ToString());
                    return "";
                }
            }
            /// <summary>
            /// Always returns the same two entries: results set to "1" and an empty SignInfo.
            /// </summary>
            public Dictionary<String, String> T_PDFSignInfo()
            {
                Dictionary<String, String> retV = new Dictionary<String, String>();

                retV.Add("results", "1");
                retV.Add("SignInfo", "");

                return retV;
            }
            /// <summary>
            /// Always returns an empty string, whatever strLic holds.
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        public partial class PDF9 : AbstractDoc, IPdf
        {
            /// <summary>
            /// SealConfigValue holds the pdfSignTip setting and AltSealConfigValue holds
            /// PdfSignVer. Both are reassigned on each non-mobile call to CreateObjScript.
            /// </summary>
            private string SealConfigValue;
            private string ReservedValue;

            private string AltSealConfigValue;
            /// <summary>
            /// Branches are tested in order: Android user agent, HarmonyOS user agent, pdfSignTip
            /// set, PdfSignVer set, then the default. Every result starts by setting the ObjId
            /// element's width and height and ends with PDFTip and a closing div.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // On Android the element is only resized, and loadComponent runs 1000 ms later. No
                // desktop viewer setup is emitted.
                if (parent.Page != null && parent.Page.Request.UserAgent.ToLower().Contains("android"))
                {
                    return "Ext.get('" + parent.ObjId + "').setStyle({\"width\":\"" + Width + "\",\"height\":\"" + Height + "\"});" +
                             @"setTimeout(function(){
                                            loadComponent();
                                        }, 1000);" + parent.PDFTip + " </div>";
                }

                // On HarmonyOS, loadComponent runs after 1000 ms. Another 1000 ms later, listeners
                // for scroll inside the shadow root of element ttt and for touchmove on the
                // document and mainContainer each set parent.bfb to false. These elements must
                // exist by then.
                if (parent.Page != null && parent.Page.Request.UserAgent.ToLower().Contains("harmonyos"))
                {
                    return "Ext.get('" + parent.ObjId + "').setStyle({\"width\":\"" + Width + "\",\"height\":\"" + Height + "\"});" +
                             @"setTimeout(function(){
                                            loadComponent();
                                            setTimeout(function() {
                                                document.getElementById('ttt').shadowRoot.getElementById('viewerContainer').addEventListener('scroll', function() {
                                                    parent.bfb = false;
                                                });
                                                
                                                document.addEventListener('touchmove', function(){
                                                    parent.bfb = false;
                                                });
                                                
                                                document.getElementById('mainContainer').addEventListener('touchmove', function(){
                                                    parent.bfb = false;
                                                });
                                            }, 1000);
                                        }, 1000);" + parent.PDFTip + " </div>";
                }

                // Both settings are read before either is tested. pdfSignTip is checked first, so
                // it wins when both are set.
                AltSealConfigValue = System.Configuration.ConfigurationManager.AppSettings["PdfSignVer"];

                SealConfigValue = System.Configuration.ConfigurationManager.AppSettings["pdfSignTip"];

                if (!String.IsNullOrEmpty(SealConfigValue))
                {
                    // Leaves the component URL empty and sets a nested download menu. For an
                    // old-version viewer, the after-open callback adds the download and
                    // full-screen items. It also switches each document to single layout when the
                    // version string is at least 8.17.1004, compared as strings, so '8.2' counts
                    // as greater. Otherwise it polls GetSignatures up to 100 times and schedules a
                    // retry after 100 ms while the first ten characters equal the error prefix.
                    // The file opens with parent.EPAPI, or when neither hiddSealName nor hidDLID
                    // exists.
                    return "Ext.get('" + parent.ObjId + "').setStyle({\"width\":\"" + Width + "\",\"height\":\"" + Height + "\"});" +
                        @"setTimeout(function() {
                                                EpDocShowDA5A843A_8C37EXE.URL='" + "';" +
                        @"
                    //EpDocShowDA5A843A_8C37EXE.IP='.'; 
                    EpDocShowDA5A843A_8C37EXE.btnMenu = [{label : '下载到本地',command : 'demo:demo',submenu : [{label : '下载电子签章PC端',command : 'demo:demo',children : [{label:'AssumeSealSDKSWBJSKU1',click:function(){}}], iconSVG : 'assets/react.svg'},{label : '下载国产电子签章控件  Windows',command : 'demo:demo',children : [{label:'AssumeSealSDKSWBJSKU1'},{label:'AssumeSealSDKSWIE'},{label:'AssumeSealSDKSW'},{label:'AssumeSealSDKSW3400'},{label:'AssumeSealSDKSW2400'},{label:'AssumeSealSDKSW3800'}], iconSVG : 'assets/angular.svg'},{label : '下载H3C电子签章控件  Windows',command : 'demo:demo',children : [{label:'AssumeSealSDKH3CIE'},{label:'AssumeSealSDKH3CPC'},{label:'AssumeSealSDKH3C2400'},{label:'AssumeSealSDKH3C3400'}], iconSVG : 'assets/node.svg'},{label : '下载工商银行 电子签章控件  Windows',command : 'demo:demo',children : [{label:'AssumeSealSDKICBCPC'},{label:'AssumeSealSDKICBCPC3400'},{label:'AssumeSealSDKICBCSZIE'},{label:'AssumeSealSDKICBCSZ'}], iconSVG : 'assets/angular.svg'},{label : '下载国产雄安电子签章控件  Windows',command : 'demo:demo',children : [{label:'AssumeSeal35SWTS20230320A'},{label:'AssumeSeal3400SW_ZZYZHYD20230320A'},{label:'AssumeSealSWZNH5C20230622'}], iconSVG : 'assets/electron.svg'},{label : '下载中金电子签章控件  Windows',command : 'demo:demo',children : [{label:'AssumeSealSDKDA2023'}], iconSVG : 'assets/angular.svg'}], iconSVG : 'assets/react.svg'}, {label : '全屏', command : 'demo:demo',iconSVG : 'assets/node.svg'}];
                    EpDocShowDA5A843A_8C37EXE.cbFn = {
                    cbAfterOpenFile : function viewerCtrl() { if (EpDocShowDA5A843A_8C37EXE.bOldVer) { setTimeout(function(){
                        var signDate = new Date();
                        var renderDate = new Date();                
                        var viewerBrowser = EpDocShowDA5A843A_8C37EXE.WebbrowserObject;
if (viewerBrowser != null) {
viewerBrowser.AddMenu(1000001, '下载到本地', '', true);
viewerBrowser.AddToolBtn(1000001, 'pdf-save', 'btnSave_Click', '保存');
viewerBrowser.AddMenu(1000002, '电子印章下载', '', true, 0, 4294902015);
viewerBrowser.AddToolBtn(1000002, 'pdf-save', 'btnSave_Click', '保存', 4294902015);
                        } try { viewerBrowser.AddMenu(1000001, '全屏', '', true); viewerBrowser.AddToolBtn(1000001, 'pdf-fullscreen', 'setFullScreen', '全屏'); if (viewerBrowser.Documents && viewerBrowser.Documents.GetVersion) { var iVersion = viewerBrowser.Documents.GetVersion(); if (iVersion >= '8.17.1004') { for (var i = 0; i < viewerBrowser.Documents.Count; i++) { var documentEx = viewerBrowser.Documents.Item(i); if(!documentEx){continue;} if(viewerBrowser.Documents.Count==1 && !documentEx.FromMultiFile) {viewerBrowser.Documents.Add2(documentEx.PdfUrl,true, 0, 0, 0, 0);} documentEx.Layout2('single');}}}} catch (err) {console.log(err.message);} } else { var iCnt = 0; for (let index = 0; index < 100; index++) { iCnt = EpDocShowDA5A843A_8C37EXE.WebbrowserObject.Pdf.GetSignatures(); var ss = iCnt.length; if (ss >= 10 && iCnt.substring(0, 10) === 'ERR:PDFERR') {setTimeout(function () {viewerCtrl();}, 100);} else { break;}}}}, 1,
                    OpenSignDocCtrlUrl : ""http://127.0.0.1:5841/servernew2.aspx""
                    }';
                if (parent.EPAPI) {
                    EpDocShowDA5A843A_8C37EXE.useEpAPI = parent.EPAPI;
                    EpDocShowDA5A843A_8C37EXE.OpenFile();
                } else if(document.getElementById('hiddSealName') == null && document.getElementById('hidDLID') == null){
                    EpDocShowDA5A843A_8C37EXE.OpenFile();
                }
    </script>
    <script src=" + "/document-online/document-component-10.0.47.js?objName=" + " type='text/javascript' id='script1'></script> " + parent.PDFTip + " </div>";
                }
                else if (!String.IsNullOrEmpty(AltSealConfigValue))
                {
                    // Uses the same menu, open logic and version-based layout change as the
                    // pdfSignTip branch. The old-version callback differs: it adds only the
                    // full-screen menu item and button, not the download menu and save buttons.
                    return "Ext.get('" + parent.ObjId + "').setStyle({\"width\":\"" + Width + "\",\"height\":\"" + Height + "\"});" +
                        @"setTimeout(function() {
                                                EpDocShowDA5A843A_8C37EXE.URL='" + "';" +
                        @"
                    //EpDocShowDA5A843A_8C37EXE.IP='.'; 
                    EpDocShowDA5A843A_8C37EXE.btnMenu = [{label : '下载到本地',command : 'demo:demo',submenu : [{label : '下载电子签章PC端',command : 'demo:demo',children : [{label:'AssumeSealSDKSWBJSKU1',click:function(){}}], iconSVG : 'assets/react.svg'},{label : '下载国产电子签章控件  Windows',command : 'demo:demo',children : [{label:'AssumeSealSDKSWBJSKU1'},{label:'AssumeSealSDKSWIE'},{label:'AssumeSealSDKSW'},{label:'AssumeSealSDKSW3400'},{label:'AssumeSealSDKSW2400'},{label:'AssumeSealSDKSW3800'}], iconSVG : 'assets/angular.svg'},{label : '下载H3C电子签章控件  Windows',command : 'demo:demo',children : [{label:'AssumeSealSDKH3CIE'},{label:'AssumeSealSDKH3CPC'},{label:'AssumeSealSDKH3C2400'},{label:'AssumeSealSDKH3C3400'}], iconSVG : 'assets/node.svg'},{label : '下载工商银行 电子签章控件  Windows',command : 'demo:demo',children : [{label:'AssumeSealSDKICBCPC'},{label:'AssumeSealSDKICBCPC3400'},{label:'AssumeSealSDKICBCSZIE'},{label:'AssumeSealSDKICBCSZ'}], iconSVG : 'assets/angular.svg'},{label : '下载国产雄安电子签章控件  Windows',command : 'demo:demo',children : [{label:'AssumeSeal35SWTS20230320A'},{label:'AssumeSeal3400SW_ZZYZHYD20230320A'},{label:'AssumeSealSWZNH5C20230622'}], iconSVG : 'assets/electron.svg'},{label : '下载中金电子签章控件  Windows',command : 'demo:demo',children : [{label:'AssumeSealSDKDA2023'}], iconSVG : 'assets/angular.svg'}], iconSVG : 'assets/react.svg'}, {label : '全屏', command : 'demo:demo',iconSVG : 'assets/node.svg'}];
                    EpDocShowDA5A843A_8C37EXE.cbFn = {
                    cbAfterOpenFile : function viewerCtrl() { if (EpDocShowDA5A843A_8C37EXE.bOldVer) { setTimeout(function(){
                        var signDate = new Date();
                        var renderDate = new Date();                
                        var viewerBrowser = EpDocShowDA5A843A_8C37EXE.WebbrowserObject;
                        if (viewerBrowser != null) {
                        try { viewerBrowser.AddMenu(1000001, '全屏', '', true); viewerBrowser.AddToolBtn(1000001, 'pdf-fullscreen', 'setFullScreen', '全屏'); if (viewerBrowser.Documents && viewerBrowser.Documents.GetVersion) { var iVersion = viewerBrowser.Documents.GetVersion(); if (iVersion >= '8.17.1004') { for (var i = 0; i < viewerBrowser.Documents.Count; i++) { var documentEx = viewerBrowser.Documents.Item(i); if(!documentEx){continue;} if(viewerBrowser.Documents.Count==1 && !documentEx.FromMultiFile) {viewerBrowser.Documents.Add2(documentEx.PdfUrl,true, 0, 0, 0, 0);} documentEx.Layout2('single');}}}} catch (err) {console.log(err.message);}} } else { var iCnt = 0; for (let index = 0; index < 100; index++) { iCnt = EpDocShowDA5A843A_8C37EXE.WebbrowserObject.Pdf.GetSignatures(); var ss = iCnt.length; if (ss >= 10 && iCnt.substring(0, 10) === '>ERR:PDFERR') {setTimeout(function () {viewerCtrl();}, 100);} else { break;}}}}, 1,
                    OpenSignDocCtrlUrl : ""http://127.0.0.1:5841/servernew2.aspx""
                    }';
                if (parent.EPAPI) {
                    EpDocShowDA5A843A_8C37EXE.useEpAPI = parent.EPAPI;
                    EpDocShowDA5A843A_8C37EXE.OpenFile();
                } else if(document.getElementById('hiddSealName') == null && document.getElementById('hidDLID') == null){
                    EpDocShowDA5A843A_8C37EXE.OpenFile();
                }
    </script>
    <script src=" + "/document-online/document-component-10.0.47.js?objName=" + " type='text/javascript' id='script1'></script> " + parent.PDFTip + " </div>";

                }
                // Default loader used when neither setting is set. Its download menu is shorter,
                // with three groups and different labels. Its old-version callback adds only
                // full-screen controls before applying the same version-based single layout.
                return "Ext.get('" + parent.ObjId + "').setStyle({\"width\":\"" + Width + "\",\"height\":\"" + Height + "\"});" +
                       @"setTimeout(function() {
                                               EpDocShowDA5A843A_8C37EXE.URL='" + "';" +
                       @"
                   //EpDocShowDA5A843A_8C37EXE.IP='.'; 
                   EpDocShowDA5A843A_8C37EXE.btnMenu = [{label : '下载到本地',command : 'demo:demo',submenu : [{label : '下载电子印章',command : 'demo:demo',children : [{label:'AssumeSealSDKSWBJSKU1',click:function(){}}], iconSVG : 'assets/react.svg'},{label : '下载电子签章控件',command : 'demo:demo',children : [{label:'AssumeSealSDKSWIE'},{label:'AssumeSealSDKSW'},{label:'AssumeSealSDKSW3400'},{label:'AssumeSealSDKSW2400'},{label:'AssumeSealSDKSW3800'}], iconSVG : 'assets/angular.svg'},{label : '下载电子签章IE控件',command : 'demo:demo',children : [{label:'AssumeSealSDKH3CIE'},{label:'AssumeSealSDKH3CPC'},{label:'AssumeSealSDKH3C2400'},{label:'AssumeSealSDKH3C3400'},{label:'AssumeSealSDKH3C2400'}], iconSVG : 'assets/node.svg'}], iconSVG : 'assets/react.svg'}, {label : '全屏', command : 'demo:demo',iconSVG : 'assets/node.svg'}];
                   EpDocShowDA5A843A_8C37EXE.cbFn = {
                   cbAfterOpenFile : function viewerCtrl() { if (EpDocShowDA5A843A_8C37EXE.bOldVer) { setTimeout(function(){
                   var viewerBrowser = EpDocShowDA5A843A_8C37EXE.WebbrowserObject;
                       if (viewerBrowser != null) {
                       try { viewerBrowser.AddMenu(1000001, '全屏', '', true); viewerBrowser.AddToolBtn(1000001, 'pdf-fullscreen', 'setFullScreen', '全屏'); if (viewerBrowser.Documents && viewerBrowser.Documents.GetVersion) { var iVersion = viewerBrowser.Documents.GetVersion(); if (iVersion >= '8.17.1004') { for (var i = 0; i < viewerBrowser.Documents.Count; i++) { var documentEx = viewerBrowser.Documents.Item(i); if(!documentEx){continue;} if(viewerBrowser.Documents.Count==1 && !documentEx.FromMultiFile) {viewerBrowser.Documents.Add2(documentEx.PdfUrl,true, 0, 0, 0, 0);} documentEx.Layout2('single');}}}} catch (err) {console.log(err.message);}} } else { var iCnt = 0; for (let index = 0; index < 100; index++) { iCnt = EpDocShowDA5A843A_8C37EXE.WebbrowserObject.Pdf.GetSignatures(); var ss = iCnt.length; if (ss >= 10 && iCnt.substring(0, 10) === '>ERR:PDFERR') {setTimeout(function () {viewerCtrl();}, 100);} else { break;}}}}, 1,
                   OpenSignDocCtrlUrl : ""http://127.0.0.1:5841/servernew2.aspx""
                    }';
                if (parent.EPAPI) {
                    EpDocShowDA5A843A_8C37EXE.useEpAPI = parent.EPAPI;
                    EpDocShowDA5A843A_8C37EXE.OpenFile();
                } else if(document.getElementById('hiddSealName') == null && document.getElementById('hidDLID') == null){
                    EpDocShowDA5A843A_8C37EXE.OpenFile();
                }
    </script>
    <script src=" + "/document-online/document-component-10.0.47.js?objName=" + " type='text/javascript' id='script1'></script> " + parent.PDFTip + " </div>";
            }
        }
    }
}
