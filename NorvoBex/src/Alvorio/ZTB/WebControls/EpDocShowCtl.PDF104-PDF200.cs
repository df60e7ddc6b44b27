/*
 * Holds nested document renderers for the EpDocShowCtl web control that build the HTML and
 * JavaScript text used to show PDF documents in a page. Each renderer overrides some of the
 * AbstractDoc hooks (CreateObjScript, InitScript, OpenScript, CloseScript, FunctionScript), and
 * each hook returns a string. The IPdf seal queries either throw NotSupportedException or return
 * fixed empty values here. PDF106 emits a browse-mode control whose signing functions only show a
 * notice. PDF200 builds a JSON settings object from web.config with defaults, and its InitScript
 * stores the object id that its OpenScript and CloseScript reuse, so InitScript must run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
	/// <summary>
	/// 内容显示控件
	/// </summary>
	public partial class EpDocShowCtl : WebControl
	{
		/// <summary>
		/// HTML5签章控件
		/// </summary>
		public partial class PDF104 : AbstractDoc,IPdf
		{
			/// <summary>
			/// 增加与JS交互的函数
			/// </summary>
			/// <param name="parent"></param>
			/// <returns></returns>
			public override string InitScript(EpDocShowCtl parent)
            {
                // The script is eight fixed table strings, each on its own line, with no values
                // taken from the parent control.
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(StringTable.StringTable.GetString2(4454890));
                sb.AppendLine(StringTable.StringTable.GetString2(4454978));
                sb.AppendLine(StringTable.StringTable.GetString2(4455050));
                sb.AppendLine(StringTable.StringTable.GetString2(4455128));
                sb.AppendLine(StringTable.StringTable.GetString2(4455196));
                sb.AppendLine(StringTable.StringTable.GetString2(4455268));
                sb.AppendLine(StringTable.StringTable.GetString2(4455338));
                sb.AppendLine(StringTable.StringTable.GetString2(4455408));

                // Two replacements are applied in order to the whole joined text. PDF106 and
                // PDF200 use the same pair, so all three renderers post-process their init script
                // alike.
                return sb.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
			}
			/// <summary>
			/// 渲染打开的脚本
			/// </summary>
			/// <returns></returns>
			public override string OpenScript()
            {
                // Returns one fixed table string, so the open script is the same for every
                // instance.
                return StringTable.StringTable.GetString2(4455482);
			}
			/// <summary>
			/// 渲染闭合脚本
			/// </summary>
			/// <returns></returns>
			public override string CloseScript()
            {
                // DocumentTitle is placed inside a double-quoted JavaScript string, so it is
                // encoded for a JavaScript string literal first.
                return "var trans = \"" + HttpUtility.JavaScriptStringEncode(DocumentTitle) + StringTable.StringTable.GetString2(4394068);
            }
			/// <summary>
			/// 函数脚本
			/// </summary>
			/// <param name="parent"></param>
			/// <returns></returns>
			public override string FunctionScript(EpDocShowCtl parent)
            {
                // No extra functions are defined for this renderer; the result is always an empty
                // string.
                return new StringBuilder().ToString();
            }
            /// 获取印章数量
            /// <summary>
            /// 获取PDF的印章累计数量
            /// </summary>
            /// <param name="pdfPath"></param>
            public int GetSealCnt(string pdfPath)
            {
                // Seal queries are not available through this renderer, and calling any of them
                // throws NotSupportedException, so callers must not use them with PDF104.
                throw new NotSupportedException();
            }
            /// 校验印章是否超出PDF边界
            public bool HasSeal(string PDFPath)
            {
                throw new NotSupportedException();
            }

            /// 检查印章是否有效
            /// <summary>
            /// 检查印章是否有效（当印章存在时才有效）
            /// </summary>
            /// <param name="pdfPath">pdf文件地址</param>
            /// <param name="pin">印章KEYPIN码</param>
            /// <param name="LicenseKey">印章Licensekey</param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// 获取PDF文件的所有印章信息
            /// </summary>
            /// <returns>返回印章信息字典</returns>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                throw new NotSupportedException();
            }
            public string GetImgStr(int idx, string strLicenseKey)
            {
                throw new NotSupportedException();
            }
            public int GetImgCnt(string strLicenseKey)
            {
                throw new NotSupportedException();
            }
            public string GetQZEndTime(string strLic)
            {
                throw new NotSupportedException();
            }
        }
		/// <summary>
		/// Adds no members, so every hook and query behaves exactly as in PDF6.
		/// </summary>
		public class PDF105 : PDF6
        {
			
		}

		/// <summary>
		/// OEM发布版
		/// </summary>
		public class PDF106 : AbstractDoc,IPdf
		{
			/// <summary>
			/// 创建控件的脚本
			/// </summary>
			/// <param name="parent"></param>
			/// <param name="Width"></param>
			/// <param name="Height"></param>
			/// <returns></returns>
			public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Opens a div that carries the parent's ObjId and size and contains the parent's
                // PDFTip text. The div also holds a hidden zero-size iframe named editDocIframe.
                // Unit.ToString keeps the unit, so Unit.Pixel(600) gives "width:600px".
                return "<div id='" + parent.ObjId + "' style='width:" + Width.ToString() + ";height:" + Height.ToString() + "'>" + parent.PDFTip + "<iframe id=\"editDocIframe\"   name=\"editDocIframe\" style=\"display: none\"  width=\"0\" height=\"0\" frameborder=\"0\"></iframe>";
            }
			/// <summary>
			/// 增加与JS交互的函数
			/// </summary>
			/// <param name="parent"></param>
			/// <returns></returns>
			public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // CanSignFile picks which control script is loaded: CAInfoEx when signing is
                // allowed, CAInfoAx otherwise.
                if (parent.CanSignFile)
                {
                    // The text first closes the current script element and then opens an external
                    // one. It ends with "</", so whatever text follows it completes that tag.
                    sb.AppendLine("</script><script type=\"text/javascript\" src=\"Eptalk:CANCTL20.CAInfoEx\"></");
                }
                else
                {
                    sb.AppendLine("</script><script type=\"text/javascript\" src=\"Eptalk:CANCTL20.CAInfoAx\"></");
                }

                return sb.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));

     }
			/// <summary>
			/// 渲染打开的脚本
			/// </summary>
			/// <returns></returns>
			public override string OpenScript()
            {
                // A missing appSettings key yields null, and string concatenation treats null as
                // empty, so a missing setting leaves gaps in the script instead of throwing.
                string Epalk_control_name = System.Configuration.ConfigurationManager.AppSettings["_SYS_PLATFORM_URL_CONTROL_Name"];
                string Epalk_control_version = System.Configuration.ConfigurationManager.AppSettings["_SYS_PLATFORM_URL_CONTROL_VERSION"];
                string Eptalk_ocx_url = System.Configuration.ConfigurationManager.AppSettings["_SYS_PLATFORM_URL_OCX"];
                // The control name and version are each written twice, both times joined by the
                // same table string.
                return StringTable.StringTable.GetString2(4455974) + Epalk_control_name + StringTable.StringTable.GetString2(1033536) + Epalk_control_version + StringTable.StringTable.GetString2(4456072) + Eptalk_ocx_url + StringTable.StringTable.GetString2(4456124) + Epalk_control_name + StringTable.StringTable.GetString2(1033536) + Epalk_control_version + StringTable.StringTable.GetString2(4456372);
            }
			/// <summary>
			/// 渲染闭合脚本
			/// </summary>
			/// <returns></returns>
			public override string CloseScript()
            {
                return "";
            }

			/// <summary>
			/// 函数脚本
			/// </summary>
			/// <param name="parent"></param>
			/// <returns></returns>
			public string SignEvent(EpDocShowCtl parent)
            {
                // Builds a script fragment with the parent's ObjId inserted at two places. It is a
                // public method, not one of the overridden hooks.
                return StringTable.StringTable.GetString2(3521588) + parent.ObjId + StringTable.StringTable.GetString2(3628338) + parent.ObjId + StringTable.StringTable.GetString2(4180240);
            }
			/// <summary>
			/// 函数脚本
			/// </summary>
			/// <param name="parent"></param>
			/// <returns></returns>
			public override string FunctionScript(EpDocShowCtl parent)
            {
				StringBuilder sb=new StringBuilder();

                // Each global function name is prefixed with the server-side parent.ID, not ObjId.
                // With ID "doc1" this line defines doc1_OpenFile, and both opening and closing
                // route to CloseDocPad_.
                sb.AppendLine(parent.ID + "_OpenFile = function () {return CloseDocPad_();};");
                sb.AppendLine(parent.ID + "_CloseFile=function () {return CloseDocPad_();};");
                sb.AppendLine(parent.ID + "_FilePath = function () {return null;};");
                sb.AppendLine(parent.ID + "_ShowSignMark=function () {return null;};");
                sb.AppendLine(parent.ID + "_HideSignMark=function () { return null;};");
                sb.AppendLine(parent.ID + "_OpenSealManager=function () {return null;};");
                sb.AppendLine(parent.ID + "_SaveToFile = function () {return null;};");
                // Paging, page count and page index are stubs returning false, '' or null, so page
                // navigation in script always reports no data.
                sb.AppendLine(parent.ID + "_Paging = function () {return false;};");

                sb.AppendLine(parent.ID + "_PDFPageCount = function () {return '';};");
                sb.AppendLine(parent.ID + "_PDFPageIndex = function () {return null;};");
                sb.AppendLine(parent.ID + "_getPageCount = function () {return '';};");

                sb.AppendLine(parent.ID + "_SetTemplateInfo = function () {return SetTemplateInfo_();};");
                // Both signing entry points only show a notice that the control is in browse mode
                // and has no signing function.
                sb.AppendLine(parent.ID + "_SignPdf = function () {return ShowNofityInfo('此控件为浏览模式，没有签章功能。');};");
                sb.AppendLine(parent.ID + "_SignGW = function () {return ShowNofityInfo('此控件为浏览模式，没有签章功能。');};");
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4457418));
                sb.AppendLine(parent.ID + "_SetTemplateInfo = function () {return SetTemplateInfo_();};");

                return sb.ToString();
			}


            /// <summary>
            /// Returns a new empty builder on every call.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
               return new StringBuilder();
            }

            /// <summary>
            /// The count queries and the signature check throw NotSupportedException, while
            /// HasSeal, GetImgStr and GetQZEndTime return fixed results.
            /// </summary>
            public int GetSealCnt(string pdfPath)
            {
                throw new NotSupportedException();
            }

            public bool HasSeal(string PDFPath)
			{
				// Always reports no seal, whatever path is passed.
				return false;
			}

            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }


            public int GetImgCnt(string strLicenseKey)
            {
                throw new NotSupportedException();
            }

            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                throw new NotSupportedException();
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }

            public Dictionary<string, string> T_PDFSignInfo()
            {
                throw new NotSupportedException();
            }
        }
		public partial class PDF200 : AbstractDoc, IDocRenderer,IPdf
		{
			public bool IsH5 = false;

			/// <summary>
			/// Set only by InitScript and read by OpenScript and CloseScript. Until InitScript runs
			/// it is empty, so those scripts would assign an empty string to trans.
			/// </summary>
			private string objId = "";

			/// <summary>
			/// 创建控件的脚本
			/// </summary>
			/// <param name="parent"></param>
			/// <param name="Width"></param>
			/// <param name="Height"></param>
			/// <returns></returns>
			public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The script path is built from the application path. A trailing slash is trimmed,
                // so a site at the root, where ApplicationPath is "/", gives "/js".
                string path =System.Web.HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + "/js";
                // The empty div is the mount point that the loaded script uses, found by the same
                // ObjId.
                string html = "<div id='" + parent.ObjId + "' style='width:"+ Width.ToString() + ";height:"+Height.ToString() +";'></div>";
                // The script URL starts with the application's js folder, so an application at
                // "/app" loads from "/app/js". The ObjId is then embedded in the tag text.
                html += "<script src=\"" + path + StringTable.StringTable.GetString2(4392540) + parent.ObjId + StringTable.StringTable.GetString2(4392732);
                html += StringTable.StringTable.GetString2(4300268);
                html += StringTable.StringTable.GetString2(4301878);
                return html;
            }
			/// <summary>
			/// 增加与JS交互的函数
			/// </summary>
			/// <param name="parent"></param>
			/// <returns></returns>
			public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder dc = new StringBuilder();
                // Stores the id so that later calls to OpenScript and CloseScript on the same
                // instance refer to this element.
                objId = parent.ObjId;
                Dictionary<string, string> dictOpenFileParm = new Dictionary<string, string>();
                // An empty or missing host setting falls back to the fixed license host below.
                string strCAHost = System.Configuration.ConfigurationManager.AppSettings["_SYS_PLATFORM_URL_ESCALE"];

               //无传入则从web.config中获取
                string strLicense = System.Configuration.ConfigurationManager.AppSettings["LicenseKey"];
                //KEY为空使用默认的认证KEY
                if (String.IsNullOrEmpty(strCAHost)) strCAHost = "https://ca-license.example:443";
                // RegisterKey comes from the parent. A null value is serialized as JSON null.
                dictOpenFileParm.Add("RegisterKey", parent.RegisterKey);
                // A missing or empty LicenseKey setting is replaced by a fixed default key, so the
                // JSON always holds a non-empty license.
                if (String.IsNullOrEmpty(strLicense)) strLicense = "YOUR_LICENSE_KEY";
                dictOpenFileParm.Add("LicenseKey", strLicense);
                dictOpenFileParm.Add("AlvorioDomain", "http://localhost:8080");
                // Dictionary.Add throws ArgumentException on a repeated key, so every key added
                // here must differ from the others.
                dictOpenFileParm.Add(StringTable.StringTable.GetString2(4457546), StringTable.StringTable.GetString2(1581202));
                dictOpenFileParm.Add(StringTable.StringTable.GetString2(4392984), StringTable.StringTable.GetString2(69820));
                dictOpenFileParm.Add("LicenseServiceHost", strCAHost);

                // Serializes the entries into one JSON object, such as
                // {"RegisterKey":...,"LicenseKey":...}, which is embedded as a script literal.
                string jsonData = Newtonsoft.Json.JsonConvert.SerializeObject(dictOpenFileParm);
                // The id is written into a double-quoted JavaScript string, and objId then repeats
                // it through trans.
                dc.Append("var trans = \"" + objId + "\";");
                dc.Append("var objDoc;");
                dc.Append("var objId =trans;");

                // The same JSON text is embedded in two separate statements, each wrapped by its
                // own pair of table strings.
                dc.Append(StringTable.StringTable.GetString2(4393172) + jsonData + StringTable.StringTable.GetString2(4331574));
                dc.Append(StringTable.StringTable.GetString2(4393354) + jsonData + StringTable.StringTable.GetString2(4393412));
                return dc.ToString().Replace(StringTable.StringTable.GetString2(591690), StringTable.StringTable.GetString2(132)).Replace(StringTable.StringTable.GetString2(3501694), StringTable.StringTable.GetString2(3501708));
            }
			/// <summary>
			/// 渲染打开的脚本
			/// </summary>
			/// <returns></returns>
			public override string OpenScript()
            {
                // The notification manager and globalObject are set up only while globalObject is
                // null, so repeated open scripts do not register the element again. The element's
                // name is always reset to the current id.
                return "var trans = \"" + objId + "\";" +
                       "if(globalObject==null){" +
                       "gNotificationManager = Ep.Notification.NotificationManager.getInstance();" +
                       "globalObject = document.getElementById(\"" + objId + "\");" +
                       "gNotificationManager.registerByObject(globalObject);}" +
                       "globalObject.name = trans;";
            }
			/// <summary>
			/// 渲染闭合脚本
			/// </summary>
			/// <returns></returns>
			public override string CloseScript()
            {
                // Ends with the same table suffix as PDF104's CloseScript but puts the stored
                // object id in the quotes instead of an encoded title.
                return "var trans = \"" + objId + StringTable.StringTable.GetString2(4394068);
            }
		}
	}
}
