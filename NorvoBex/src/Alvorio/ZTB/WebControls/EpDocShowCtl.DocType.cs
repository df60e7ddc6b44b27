/*
 * Declares the document types the viewer control can show, the script-producing IDoc contract and
 * the IPdf seal and signature queries, and two renderers that emit browser JavaScript as strings.
 * The host EpDocShowCtl places each renderer's output in the page. CreateObjScript writes markup
 * and InitScript creates or configures the viewer object. OpenScript and CloseScript return member
 * names to call, and FunctionScript defines global wrapper functions named after the host
 * control's ID. PDF209 saves the host's ObjId during InitScript and reuses it in its other
 * methods, so InitScript must be called first on an instance. OFD3 instead works through one page
 * global, obj, bound to the element objPageViewCtl.
 */
using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Hosting;
using System.Collections.Generic;
using System.Text;
using System.Web.Configuration;
using Newtonsoft.Json;

namespace Alvorio.ZTB.WebControls
{
	/// <summary>
	/// 将信封原文件使用CAJ浏览器显示出来。 
	/// </summary>
	public partial class EpDocShowCtl : WebControl
	{
		/// <summary>
		/// 文件类型
		/// </summary>
		public enum DocType
		{
			/// <summary>
			/// 未指定类型
			/// </summary>
			None,
			/// <summary>
			/// PDF文件
			/// </summary>
			PDF,
			/// <summary>
			/// OFFICE文档
			/// </summary>
			Office,
			/// <summary>
			/// AutoCAD图纸
			/// </summary>
			DWG,
			/// <summary>
			/// 硕正AutoCAD图纸
			/// </summary>
			DWF,
			/// <summary>
			/// 图片
			/// </summary>
			IMG,
			/// <summary>
			/// 电子监察文件
			/// </summary>
			EDC,
			/// <summary>
			/// 直接下载
			/// </summary>
			Download,
			DWGNew,
			// Newer types that 019's viewer (FileShowCtl) sets; this version of the control shows them as
			// it shows a type it has no viewer for.
			OFD,
			XFD,
			UEditorPlus,
			TRS,
			/// <summary>
			/// Members take implicit values in declaration order starting at 0 for None, so
			/// inserting a member above this one shifts the numeric value of every member after it.
			/// </summary>
			NoDocType
		}

		/// <summary>
		/// 文件操作接口
		/// </summary>
		public interface IDoc
		{
			/// <summary>
			/// 设置界面脚本
			/// </summary>
			/// <param name="parent">宿主的EpDocShowCtl对象</param>
			/// <param name="Width">文件显示的宽度</param>
			/// <param name="Height">文件显示的高度</param>
			/// <returns>脚本</returns>
			string CreateObjScript(EpDocShowCtl parent,Unit Width,Unit Height);
			
			/// <summary>
			/// 初始化文件操作控件的脚本
			/// </summary>
			/// <param name="parent">宿主的EpDocShowCtl对象</param>
			/// <returns>脚本</returns>
			string InitScript(EpDocShowCtl parent);
			
			/// <summary>
			/// 打开文件脚本
			/// </summary>
			/// <returns>脚本</returns>
			string OpenScript();
			
			/// <summary>
			/// 关闭文件操作控件的脚本
			/// </summary>
			/// <returns>脚本</returns>
			string CloseScript();
			
			/// <summary>
			/// 操作文件操作控件时使用的脚本函数
			/// </summary>
			/// <param name="parent">宿主的EpDocShowCtl对象</param>
			/// <returns>脚本</returns>
			string FunctionScript(EpDocShowCtl parent);
			
			/// <summary>
			/// PDF签章的事件处理代码
			/// </summary>
			/// <param name="parent">宿主的EpDocShowCtl对象</param>
			/// <returns>脚本</returns>
			[Obsolete("应该用IPdf")]
			string PDFSignEvent(EpDocShowCtl parent);
			
			/// <summary>
			/// 创建文件操作控件的JS Object
			/// </summary>
			/// <returns>脚本</returns>
			[Obsolete("应该用IPdf")]
			StringBuilder CreateJSObject();
		}

		/// <summary>
		/// PDF文档操作扩展接口
		/// </summary>
		public interface IPdf
		{
			/// <summary>
			/// 印章数量
			/// </summary>
			/// <param name="pdfPath">要操作的PDF文件物理路径。</param>
			/// <returns></returns>
			int GetSealCnt(string pdfPath);

			/// <summary>
			/// 是否包含印章
			/// </summary>
			/// <param name="PDFPath">要操作的PDF文件物理路径。</param>
			/// <returns></returns>
			bool HasSeal(string PDFPath);


			/// <summary>
			///章图片序列数量
			/// </summary>
			/// <param name="strLicenseKey">授权序列号。</param>
			/// <returns></returns>
			int GetImgCnt(string strLicenseKey);

			/// <summary>
			/// 返回章图片信息串
			/// </summary>
			/// <param name="idx">印章所在的序号。</param>
			/// <param name="strLicenseKey">授权序列号。</param>
			/// <returns></returns>
			string GetImgStr(int idx,string strLicenseKey);

			/// <summary>
			/// 获取签字服务结束时间
			/// </summary>
			/// <param name="strLic">授权序列号。</param>
			/// <returns></returns>
			string GetQZEndTime(string strLic);

			/// <summary>
			/// 签名验证
			/// </summary>
			/// <param name="LicenseKey">授权序列号。</param>
			/// <returns></returns>
			bool SignCheck(string pdfPath, string pin, string LicenseKey);

			/// <summary>
			/// Unlike the other IPdf members, this takes no PDF path or license key.
			/// </summary>
			Dictionary<string, string> T_PDFSignInfo();
		}

		#region 1.1.2版（浏览器控件接入标注）

		/// <summary>
		/// PDF文档操作扩展
		/// </summary>
		public partial class PDF209:AbstractDoc,IDocRenderer,IPdf
		{
			/// <summary>
			/// 设置界面脚本
			/// </summary>
			/// <param name="parent">宿主的EpDocShowCtl对象</param>
			/// <returns>脚本</returns>
			public override string InitScript(EpDocShowCtl parent)
			{
				// Builds the script that declares and constructs the page-side viewer object from
				// the host's BZTCodeParam settings plus the entries added here.
				StringBuilder scriptBuilder = new StringBuilder();
				// BZTCodeParam must be a JSON object whose values deserialize as strings, because
				// the result is read as a string-to-string dictionary.
				Dictionary<string, string> param = JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
				// The indexer overwrites any BZTSSLFlag that came from BZTCodeParam rather than
				// throwing, so this flag is always "1".
				param["BZTSSLFlag"] = "1";

				string check = "https://clientdownload.cajviewer.cnki.net/BZTSign/";
				// checkver is only defaulted, so a value already supplied in BZTCodeParam is kept.
				if (!param.ContainsKey("checkver"))
				{
					param.Add("checkver", check);
				}
                // Dictionary.Add throws on a duplicate key, so BZTCodeParam must not already
                // contain APIservicetoken, APIservice or ver-1, or building the script fails.
                param.Add("APIservicetoken", "");
                param.Add("APIservice", "https://clientdownload.cajviewer.cnki.net/BZTSign/APIservice/aes.dll");
                param.Add("ver-1", "https://clientdownload.cajviewer.cnki.net/BZTSign/Signver/2016/bzts_pdf_2.2.3.0.dll");

                // The dictionary is serialized once and the same text is embedded twice below, as
                // the param_ global and as the constructor argument.
                string json = JsonConvert.SerializeObject(param);

				// objId is kept on the instance because OpenScript, CloseScript and FunctionScript
				// take no parent and build their variable name from it; for ObjId "doc1" they
				// produce "obj_doc1.LoadFile" and "obj_doc1.DestroyWindow".
				objId = parent.ObjId;
				scriptBuilder.Append("var obj_"+ objId +"=null;");
				// The JSON text is inserted unquoted, so the page reads it as an object literal.
				scriptBuilder.Append("var param_="+ json +";");
				// The object is assigned to the declared variable, which OpenScript, CloseScript
				// and FunctionScript all name as "obj_" plus objId.
				scriptBuilder.Append("obj_"+ objId +"=new EpSmartTools.EpSmartPDFProj("+ json +");");
				// Carriage-return/line-feed pairs become bare line feeds and tabs become four
				// spaces before the script is handed back.
				return scriptBuilder.ToString().Replace("\r\n","\n").Replace("\t","    "); 
			}

			/// <summary>
			/// 打开文件脚本
			/// </summary>
			/// <returns>脚本</returns>
			public override string OpenScript()
			{
				// Only the member reference is returned; the caller supplies the call and its
				// arguments.
				return "obj_"+ objId +".LoadFile";
			}
			

			/// <summary>
			/// 关闭文件操作控件的脚本
			/// </summary>
			/// <returns>脚本</returns>
			public override string CloseScript()
			{
				// Like OpenScript, this returns the method name without parentheses, so callers
				// can treat the two the same way.
				return "obj_"+ objId +".DestroyWindow";
			}
			
			/// <summary>
			/// 操作文件操作控件时使用的脚本函数
			/// </summary>
			/// <param name="parent">宿主的EpDocShowCtl对象</param>
			/// <returns>脚本</returns>
			public override string FunctionScript(EpDocShowCtl parent)
			{
				StringBuilder sb=new StringBuilder();
				// Every wrapper below forwards to the object InitScript created, through this
				// "obj_<objId>." prefix.
				string py="obj_"+ objId +".";
				// Returns early when sKey is empty, then saves only when the first comma-separated
				// field of sData is '0'; for "0,abc" SaveFile runs, for "1,abc" nothing happens.
				sb.AppendLine(parent.ID+@"_docshowctl_DataHandler=function(sKey,sData){if(!sKey) return;var datas=sData.split(',');if(datas[0]=='0')"+py+"SaveFile();}");
				
				// Each wrapper is assigned to a global named after parent.ID, so two controls on
				// one page get distinct names. The setters forward only truthy arguments, so 0 or
				// an empty string is skipped, yet they still return true.
				sb.AppendLine(parent.ID+@"_docshowctl_SetPageLayOut=function(layout){if(layout)"+py+"SetPrePageLayout(layout);return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_SetPageScale=function(scale){if(scale)"+py+"SetPreZoom(scale);return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_SetZoomMode=function(mode){if(mode)"+py+"SetPreZoomMode(mode);return true;};");		
				sb.AppendLine(parent.ID+@"_docshowctl_SetMouseMode=function(mode){if(mode)"+py+"SetMouseMode(mode);return true;};");		
				sb.AppendLine(parent.ID+@"_docshowctl_SetRotate=function(option){if(option)"+py+"SetRotate(option);return true;};");	
				sb.AppendLine(parent.ID+@"_docshowctl_FirstPage=function(){"+py+"FirstPage();return true;};");	
				sb.AppendLine(parent.ID+@"_docshowctl_PreviousPage=function(){"+py+"PreviousPage();return true;};");	
				sb.AppendLine(parent.ID+@"_docshowctl_NextPage=function(){"+py+"NextPage();return true;};");	
				sb.AppendLine(parent.ID+@"_docshowctl_LastPage=function(){"+py+"LastPage();return true;};");	
				sb.AppendLine(parent.ID+@"_docshowctl_GotoPage=function(page){if(page)"+py+"GotoPage(page);return true;};");	
				sb.AppendLine(parent.ID+@"_docshowctl_Undo=function(){"+py+"Undo();return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_Redo=function(){"+py+"Redo();return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_FitToHeight=function(){"+py+"FitToHeight();return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_FitToWidth=function(){"+py+"FitToWidth();return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_IncreaseZoom=function(){"+py+"IncreaseZoom();return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_decreaseZoom=function(){"+py+"decreaseZoom();return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_Find=function(){"+py+"Find();return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_FindNext=function(){"+py+"FindNext();return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_FindPrevious=function(){"+py+"FindPrevious();return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_DrawText=function(text){if(text)"+py+"DrawText(text);return true;};");
				// Signing runs in three steps: clear the client's signed state, sign the viewer's
				// FilePath, then set the signed state again. The first failing step makes the
				// wrapper return false; the two state calls must return 0 to count as success.
				sb.AppendLine(parent.ID+@"_docshowctl_Sign=function(pin){if(XSSetClientIsSigned(false)!=0) return false;if(!XSSignFile("+py+"FilePath)) return false;if(XSSetClientIsSigned(true)!=0) return false;return true;};");
				// Returns whatever XSGetSealMaxNoByDocGuid yields, without checking it.
				sb.AppendLine(parent.ID+@"_docshowctl_SealFileByDocGuid=function(pin,docguid){var seal=XSGetSealMaxNoByDocGuid(pin, docguid);return seal;};");
				// FileName is read as a property, not called.
				sb.AppendLine(parent.ID+@"_docshowctl_GetFileName=function(){return "+py+"FileName;}");
				sb.AppendLine(parent.ID+@"_docshowctl_GetWindow=function(){return "+py+"GetWindowViewT();};");
				sb.AppendLine(parent.ID+@"_docshowctl_GetFrame=function(){return "+py+"GetFrameWindow();};");
				
				// These wrappers return the viewer's own result, unlike the setters and navigation
				// wrappers, which always return true.
				sb.AppendLine(parent.ID+@"_docshowctl_AddSignInfo=function(name,value,auth){return "+py+"AddSignInfo(name,value,auth);};");
				sb.AppendLine(parent.ID+@"_docshowctl_SetSignInfo=function(name,value){if(name)"+py+"SetSignInfo(name,value);return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_SaveFile=function(){"+py+"SaveFile();return true;};");
				sb.AppendLine(parent.ID+@"_docshowctl_SaveAs=function(name){return "+py+"SaveAs(name);};");
				sb.AppendLine(parent.ID+@"_docshowctl_SaveAsEx=function(name,type,zipped){return "+py+"SaveAsEx(name,type,zipped);};");
				
				// No line-ending normalization is applied here, unlike InitScript, so AppendLine's
				// newlines pass through unchanged.
				return sb.ToString(); 
			}
		}
		#endregion



		#region 3.1.0版(OFD系列接口)

		/// <summary>
		/// OFD文档操作扩展
		/// </summary>
		public class OFD3:AbstractDoc,IDoc
		{

			/// <summary>
			/// 设置界面脚本
			/// </summary>
			/// <param name="parent">宿主的EpDocShowCtl对象</param>
			/// <param name="Width">文件显示的宽度</param>
			/// <param name="Height">文件显示的高度</param>
			/// <returns>脚本</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
			public override string CreateObjScript(EpDocShowCtl parent,Unit Width,Unit Height)
			{
				// TrimEnd turns a root application path "/" into "", so the joined path never
				// starts with a double slash; HttpContext.Current must be available, so this runs
				// only during a request.
				string vsep=HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + PageHelper.VIRTUAL_FILE_PATH;
				// Unit.ToString supplies the unit, for example "600px" or "100%". The fixed id
				// objPageViewCtl is how FunctionScript later finds this element.
				string scripts="<object id=objPageViewCtl style='HEIGHT:" + Height.ToString()+ ";WIDTH:" + Width.ToString() + "' codeBase='"+vsep+"oebarttl.cab#version=,3,2,1,0' ";
				// The classid names a type inside the DLL under the same virtual file path as the
				// cab.
				scripts += " classid='" + vsep + "PageBarTTLs.dll#ZWTYJG.KDPageViewCtl' VIEWASTEXT>";
				scripts += "<PARAM NAME='Activate' VALUE='2'>";
				scripts += "<PARAM NAME='BorderStyle' VALUE='1'>";
				scripts += "<PARAM NAME='BackColor' VALUE='#cccccc'>";
				scripts += "<PARAM NAME='_Version' VALUE='65635'>";
				scripts += "</OBJECT>";

				return scripts;
			}
			
			/// <summary>
			/// 初始化文件操作控件的脚本
			/// </summary>
			/// <param name="parent">宿主的EpDocShowCtl对象</param>
			/// <returns>脚本</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
			public override string InitScript(EpDocShowCtl parent)
			{
				// The assignments use the global obj that FunctionScript's output declares, so
				// that script must have run for them to reach the control.
				StringBuilder scriptBuilder=new StringBuilder();
				scriptBuilder.Append("try{");
				scriptBuilder.Append("obj.PDFSignSupport=true;");
				// The flags are lowercased so JavaScript reads them as the literals true and
				// false; CanOpenCloseFile drives all four open/close flags.
				scriptBuilder.Append("obj.CanOpenCloseFile=" + parent.CanOpenCloseFile.ToString().ToLower() + ";");
				scriptBuilder.Append("obj.CanOpenCloseFileDirect=" + parent.CanOpenCloseFile.ToString().ToLower() + ";");
				scriptBuilder.Append("obj.CanOpenCloseFileDesign=" + parent.CanOpenCloseFile.ToString().ToLower() + ";");

				scriptBuilder.Append("obj.CanCloseFile=" + parent.CanOpenCloseFile.ToString().ToLower() + ";");
				// Print and sign permissions have their own host flags, separate from the
				// open/close flags above.
				scriptBuilder.Append("obj.CanPrintFile=" + parent.CanPrintFile.ToString().ToLower() + ";");
				scriptBuilder.Append("obj.CanSignFile=" + parent.CanSignFile.ToString().ToLower() + ";");
				return scriptBuilder.ToString().Replace("\r\n","\n").Replace("\t","    "); 
			}
		
			/// <summary>
			/// 打开文件脚本
			/// </summary>
			/// <returns>脚本</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
			public override string OpenScript()
			{
				// Like PDF209, only the member name is returned, here on the shared obj global
				// rather than a per-ID variable.
				return "obj.OpenDoc";
			}

			/// <summary>
			/// 关闭文件操作控件的脚本
			/// </summary>
			/// <returns>脚本</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
			public override string CloseScript()
			{
				// Pairs with OpenScript: both name members of the same obj global and leave the
				// call to the caller.
				return "obj.CloseDoc";
			}
		
			/// <summary>
			/// 操作文件操作控件时使用的脚本函数
			/// </summary>
			/// <param name="parent">宿主的EpDocShowCtl对象</param>
			/// <returns>脚本</returns>
            [MethodImpl(MethodImplOptions.NoInlining)]
			public override string FunctionScript(EpDocShowCtl parent)
			{
				// Builds obj and a set of page-layout and navigation wrappers for the OFD control;
				// there are no save or sign wrappers here.
				StringBuilder script=new StringBuilder();

				// The element is looked up once, when this script runs, so the object tag from
				// CreateObjScript must already be in the page. Otherwise obj is null, and every
				// wrapper's call throws and is caught.
				script.Append("var obj=document.getElementById(\"objPageViewCtl\");");

				// Every wrapper here catches exceptions and returns false, so a missing or failing
				// control is reported to the caller instead of raising an error.
				script.Append(parent.ID + "_docshowctl_SetPageLayOut=function(layout){try{if(layout)obj.SetPageMode(layout);return true;}catch(e){return false;};};");
				script.Append(parent.ID + "_docshowctl_SetPageScale=function(scale){try{if(scale)obj.Zoom=scale;return true;}catch(e){return false;};};");
				// Either ratio may be omitted; only truthy values are written, so
				// SetPageRatio(150) changes the double-page percent alone.
				script.Append(parent.ID + "_docshowctl_SetPageRatio=function(doubleRatio,singleRatio){try{if(doubleRatio)obj.DoublePagePercent=doubleRatio;if(singleRatio)obj.SinglePagePercent=singleRatio;return true;}catch(e){return false;};};");
				script.Append(parent.ID + "_docshowctl_SetImgPageLayout=function(imgPageLayout){try{if(imgPageLayout)obj.ImageItemStyle=imgPageLayout;return true;}catch(e){return false;};};");
				// Zoom mode, mouse mode and rotation are set by assigning control properties
				// rather than by calling methods.
				script.Append(parent.ID + "_docshowctl_SetZoomMode=function(mode){try{if(mode)obj.ZoomMode=mode;return true;}catch(e){return false};};");		
				script.Append(parent.ID + "_docshowctl_SetMouseMode=function(mode){try{if(mode)obj.MouseMode=mode;return true;}catch(e){return false};};");  
				script.Append(parent.ID + "_docshowctl_SetRotate=function(option){try{if(option)obj.CurorRotation=option;return true;}catch(e){return false};};");	
				script.Append(parent.ID + "_docshowctl_FirstPage=function(){try{ obj.GoFirstPage();return true;}catch(e){return false};};");	
				script.Append(parent.ID + "_docshowctl_PreviousPage=function(){try{ obj.GoPrevPage();return true;}catch(e){return false};};");	
				script.Append(parent.ID + "_docshowctl_NextPage=function(){try{ obj.GoNextPage();return true;}catch(e){return false};};");	
				script.Append(parent.ID + "_docshowctl_LastPage=function(){try{ obj.GoLastPage();return true;}catch(e){return false};};");	
				// Append adds no separators, so all wrappers arrive as one line joined by their
				// trailing semicolons.
				return script.ToString(); 
			}
		}
		#endregion

    }
}
