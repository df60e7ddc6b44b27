/*
 * Renders a document viewer as a server control whose settings live in ViewState and come back
 * with defaults when unset. At render time it builds a class name from DocumentType and
 * ControlType, creates that nested IDoc type, and writes the HTML and JavaScript that the type
 * returns. It passes itself as the parent, so the viewer reads this control's properties. A static
 * constructor prepares resources under the application root once. OnPreRender registers an extra
 * client script, but only for image documents. When the scan parameter asks for it, a load-time
 * block shows a QR image whose URL comes from the client object.
 */
using System;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Reflection;
using System.Collections.Generic;
using System.Diagnostics;
using EpSignature.epsignature.utils;
using System.Security.Cryptography.X509Certificates;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace Alvorio.ZTB.WebControls
{
    /// <summary>
    /// 文档查看控件用于查看PDF、WORD等文档
    /// </summary>
    [
    DefaultProperty("Text"),
    ToolboxData("<{0}:EpDocShowCtl runat=server></{0}:EpDocShowCtl>")
    ]
    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>
        /// 公章DLL
        /// </summary>
        /// <param name="srcFileName">PDF文件全路径</param>
        /// <param name="tmpFileName">临时文件全路径</param>
        [DllImportAttribute("XS_SealInfos_Dll.dll", EntryPoint = "XS_GetSealInfosInPDF")]
        public extern static int XS_GetSealInfosInPDF(string srcFileName, string tmpFileName);


        /// <summary>
        /// 文档类型
        /// </summary>
        [DefaultValue("PDF")]
        public DocType DocumentType
        {

            get
            {
                // With nothing stored this returns None, not the PDF named in DefaultValue, so
                // RenderContents then looks up a class whose name ends in "None" plus ControlType.
                if (ViewState["DocumentType"] == null)
                {
                    return DocType.None;
                }
                else
                {
                    // The stored value goes through ToString and Enum.Parse, so a boxed DocType
                    // and its name as a string both read back correctly.
                    return (DocType)Enum.Parse(typeof(DocType), ViewState["DocumentType"].ToString());
                }
            }
            set
            {
                ViewState["DocumentType"] = value;
            }
        }

        /// <summary>
        /// 控件类型
        /// </summary>
        [DefaultValue("1")]
        public string ControlType
        {

            get
            {
                // The default "1" matters because RenderContents appends this text to DocumentType
                // to form the viewer class name, so any new value needs a matching nested class.
                String s = (String)ViewState["ControlType"];
                return ((s == null) ? "1" : s);
            }
            set
            {
                ViewState["ControlType"] = value;
            }
        }

        public string RegisterKey
        {

            get
            {
                String s = (String)ViewState["RegisterKey"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["RegisterKey"] = value;
            }
        }


        /// <summary>
        /// 是否允许打开、关闭文件 
        /// </summary>
        [DefaultValue(false)]
        public bool CanOpenCloseFile
        {

            get
            {
                // The null test must come first, because unboxing a missing entry to bool would
                // throw; the other flag properties follow the same pattern with their own
                // defaults.
                if (ViewState["CanOpenCloseFile"] == null)
                {
                    return false;
                }
                return (bool)ViewState["CanOpenCloseFile"];
            }
            set
            {
                ViewState["CanOpenCloseFile"] = value;
            }
        }


        /// <summary>
        /// 是否允许打印 
        /// </summary>
        [DefaultValue(true)]
        public bool CanPrintFile
        {

            get
            {
                if (ViewState["CanPrintFile"] == null)
                {
                    // Printing is allowed by default, so a page has to set false explicitly to
                    // disable it.
                    return true;
                }
                return (bool)ViewState["CanPrintFile"];
            }
            set
            {
                ViewState["CanPrintFile"] = value;
            }
        }


        /// <summary>
        /// 是否允许盖章 
        /// </summary>
        [DefaultValue(false)]
        public bool CanSignFile
        {

            get
            {
                if (ViewState["CanSignFile"] == null)
                {
                    return false;
                }
                return (bool)ViewState["CanSignFile"];
            }
            set
            {
                ViewState["CanSignFile"] = value;
            }
        }

        /// <summary>
        /// 是否允许手写签名
        /// </summary>
        [DefaultValue(false)]
        public bool CanHandSignFile
        {

            get
            {
                if (ViewState["CanHandSignFile"] == null)
                {
                    return false;
                }
                return (bool)ViewState["CanHandSignFile"];
            }
            set
            {
                ViewState["CanHandSignFile"] = value;
            }
        }



        /// <summary>
        /// 是否允许删除图章 
        /// </summary>
        [DefaultValue(false)]
        public bool CanDelSignFile
        {

            get
            {
                if (ViewState["CanDelSignFile"] == null)
                {
                    return false;
                }
                return (bool)ViewState["CanDelSignFile"];
            }
            set
            {
                ViewState["CanDelSignFile"] = value;
            }
        }

        /// <summary>
        /// 是否允许验证图章 
        /// </summary>
        [DefaultValue(true)]
        public bool CanVerifySign
        {

            get
            {
                if (ViewState["CanVerifySign"] == null)
                {
                    // Like CanPrintFile, this defaults to true, unlike the other permission flags,
                    // which default to false.
                    return true;
                }
                return (bool)ViewState["CanVerifySign"];
            }
            set
            {
                ViewState["CanVerifySign"] = value;
            }
        }


        /// <summary>
        /// 是否允许全屏 
        /// </summary>
        [DefaultValue(false)]
        public bool CanFullScreen
        {

            get
            {
                if (ViewState["CanFullScreen"] == null)
                {
                    return false;
                }
                return (bool)ViewState["CanFullScreen"];
            }
            set
            {
                ViewState["CanFullScreen"] = value;
            }

        }

        /// <summary>
        /// 是否允许批注
        /// </summary>
        [DefaultValue(false)]
        public bool CanRemarkFile
        {

            get
            {
                if (ViewState["CanRemarkFile"] == null)
                {
                    return false;
                }
                return (bool)ViewState["CanRemarkFile"];
            }
            set
            {
                ViewState["CanRemarkFile"] = value;
            }
        }

        /// <summary>
        /// 是否需要验证XS图章
        /// </summary>
        [DefaultValue(false)]
        public bool IsXSStamp
        {

            get
            {
                if (ViewState["IsXSStamp"] == null)
                {
                    return false;
                }
                return (bool)ViewState["IsXSStamp"];
            }
            set
            {
                ViewState["IsXSStamp"] = value;
            }
        }

        /// <summary>
        /// 是否需要验证特殊情况单独盖章
        /// </summary>
        [DefaultValue(false)]
        public bool IsSpecialSign
        {

            get
            {
                if (ViewState["IsSpecialSign"] == null)
                {
                    return false;
                }
                return (bool)ViewState["IsSpecialSign"];
            }
            set
            {
                ViewState["IsSpecialSign"] = value;
            }
        }

        /// <summary>
        /// 控件插件地址
        /// </summary>
        public string CodeBase
        {

            get
            {
                String s = (String)ViewState["CodeBase"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["CodeBase"] = value;
            }
        }

        /// <summary>
        /// pdf预览时的链接地址
        /// </summary>
        public string PDFViewMode
        {
            get
            {
                String s = (String)ViewState["PDFViewMode"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["PDFViewMode"] = value;
            }
        }

        /// <summary>
        /// pdf预览时提示语句
        /// </summary>
        public string PDFTip
        {
            get
            {
                String s = (String)ViewState["PDFTip"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["PDFTip"] = value;
            }
        }

        /// <summary>
        /// 扫码参数
        /// </summary>
        public string BZTCodeParam
        {
            get
            {
                String s = (String)ViewState["BZTCodeParam"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["BZTCodeParam"] = value;
            }
        }

        public string DogNum
        {
            get
            {
                // Like the other string properties, an unset value reads as string.Empty, so the
                // viewer can concatenate it into script without a null check.
                String s = (String)ViewState["DogNum"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["DogNum"] = value;
            }
        }


        public string UnitOrgNum
        {
            get
            {
                String s = (String)ViewState["UnitOrgNum"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["UnitOrgNum"] = value;
            }
        }


        /// <summary>
        /// 远程手写签名地址
        /// </summary>
        public string ActionUrl
        {
            get
            {
                String s = (String)ViewState["ActionUrl"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["ActionUrl"] = value;
            }
        }

        public string CaType
        {
            get
            {
                String s = (String)ViewState["CaType"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["CaType"] = value;
            }
        }

        /// <summary>
        /// 是否批量用章
        /// </summary>
        [DefaultValue(false)]
        public bool isBZTBatchSign
        {
            get
            {
                if (ViewState["isBZTBatchSign"] == null)
                {
                    return false;
                }
                return (bool)ViewState["isBZTBatchSign"];
            }
            set
            {
                ViewState["isBZTBatchSign"] = value;
            }
        }

        public string Navigator
        {
            get
            {
                String s = (String)ViewState["Navigator"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["Navigator"] = value;
            }
        }

        [DefaultValue(false)]
        public bool canFileSave
        {
            get
            {
                if (ViewState["canFileSave"] == null)
                {
                    return false;
                }
                return (bool)ViewState["canFileSave"];
            }
            set
            {
                ViewState["canFileSave"] = value;
            }
        }

        [DefaultValue("")]
        public string H5Param
        {
            get
            {
                String s = (String)ViewState["H5Param"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["H5Param"] = value;
            }
        }


        /// <summary>
        /// 控件Id
        /// </summary>
        public string ObjId
        {
            // Derived from ID and not stored, e.g. ID "doc1" gives "doc1_Obj", the client object
            // that the _div1 onmouseover handler calls.
            get
            {
                return ID + "_Obj";
            }
        }
        /// <summary>
        /// 控件参数
        /// </summary>
        public string Controlparam
        {
            get
            {
                String s = (String)ViewState["Controlparam"];
                return ((s == null) ? string.Empty : s);
            }
            set
            {
                ViewState["Controlparam"] = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            // Registration needs a Page, so a control rendered without one skips it. Every
            // DocumentType other than IMG registers nothing here.
            if (this.Page != null)
            {
                switch (DocumentType)
                {
                    case DocType.IMG:
                        // The resource is looked up against AbstractDoc's assembly, so the script
                        // must be embedded in that assembly under this exact name.
                        Page.ClientScript.RegisterClientScriptResource(typeof(AbstractDoc), "Alvorio.Public.Lib.ImageViewer.jquery.booklet.latest.min.js");
                        break;
                }
            }
            base.OnPreRender(e);
        }

        /// <summary>
        /// Runs once per application domain before the control is first used. It maps "~/" through
        /// HttpContext.Current, so it relies on a request context existing at that moment. Any
        /// exception is discarded and the type still loads.
        /// </summary>
        static EpDocShowCtl()
        {
            try
            {
                var rs = new ResourceInit();
                rs.InitResource(System.Web.HttpContext.Current.Server.MapPath("~/"));
            }
            catch (Exception)
            {
            }

        }

        protected override void RenderContents(HtmlTextWriter output)
        {
            // The viewer class is found by name as a nested type of this control in the same
            // assembly: "EpDocShowCtl+" followed by DocumentType and ControlType. For example, PDF
            // with the default ControlType "1" looks up
            // "Alvorio.ZTB.WebControls.EpDocShowCtl+PDF1". When DocumentType was never set, the
            // name ends in "None1".
            Type t = GetType().Assembly.GetType(typeof(EpDocShowCtl).FullName + "+" + DocumentType + ControlType);

            // Thrown when no nested class matches; the message carries the combined name, e.g.
            // "PDF1", to show which class should exist.
            if ((t == null))
            {
                throw new Exception("未能找到文档查看类型“" + DocumentType + ControlType + "”对应的程序集，请确认是否注册");
            }

            // The matched type needs a public parameterless constructor and must implement IDoc.
            IDoc doc = Activator.CreateInstance(t) as IDoc;
            // Width and Height are the control's own WebControl sizes, passed so the viewer object
            // can be sized to match.
            output.Write(doc.CreateObjScript(this, Width, Height));
            // The three div ids all come from ID. _div1 stays open here and the last line of this
            // method closes it.
            output.Write("<div id=\"" + this.ID + "_div2\"></div><div id=\"" + this.ID + "_div3\"></div><div id=\"" + this.ID + "_div1\" onmouseover=\"var o=" + ObjId + ";if(o.isTouched){o.saveHistoryIfReady();}\"><script language=\"javascript\">");
            // _div1 is given a fixed 1600px height before the viewer's init script runs.
            output.WriteLine(this.ID + "_div1.style.height=\"1600px\";" + doc.InitScript(this) + ";\r\n");
            // The _div2 and _div3 elements are written before _div1, ahead of the statements that
            // refer to them.
            output.WriteLine(this.ID + "_div2.innerHTML=" + doc.OpenScript() + ";\r\n");
            output.WriteLine(this.ID + "_div3.innerHTML=" + doc.CloseScript() + ";\r\n");

            // The text test is only a quick check. The value must still parse as a JSON object of
            // string values with a "receiveBZTCode" key, or the lookup below throws.
            if (!string.IsNullOrEmpty(BZTCodeParam) && BZTCodeParam.Contains("receiveBZTCode"))
            {
                string codeurl = System.Configuration.ConfigurationManager.AppSettings["BZTCodeScanAddress"];
                // With no app setting, a relative "qrcode/createcode" path is used.
                if (string.IsNullOrEmpty(codeurl)) { codeurl = "qrcode/createcode"; }

                string codeid = "";
                codeid = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, string>>(BZTCodeParam)["receiveBZTCode"];

                // Ends the running script block and opens one bound to the window load event, so
                // the QR code is set up only after the page and client object exist.
                output.WriteLine("</script><script language=\"javascript\" for=\"window\" event=\"load\">");

                // With codeid "A1", every .ewm element fades out, "#A1_ewm" fades in, and its
                // .left part gets an img whose src is codeurl plus "?url=" and the client object's
                // GetBZTCodeParam() result. A click on any element whose class is not "sc" hides
                // the .ewm elements again.
                output.WriteLine(this.ID + @"_divqrid = " + "\"" + codeid + "\";" + @"$('.ewm').fadeOut(500);
                                        $('#" + codeid + @"_ewm').fadeIn(500).css('display','inline-block');
                                        $('.ewm .left').html('<img src=""" + codeurl + @"?url='+ " + this.ClientID + @"_Obj.GetBZTCodeParam() +'""/>');
                                        $('body').on('click', function (ev) { var ev = ev || window.event; var target = ev.target || ev.srcElement; if (target.className !== 'sc') { $('.ewm').fadeOut(500); } });");
            }

            string script = doc.FunctionScript(this);
            output.WriteLine(script);
            // If the viewer script defines no Save function, an empty ID_Save is written so that
            // calls to it do not fail. The match is on plain text, so any "_Save=function" in the
            // script counts.
            if (!script.Contains("_Save=function"))
            {
                output.WriteLine(this.ID + "_Save=function(){}");
            }
            // Closes the script and _div1 opened above.
            output.WriteLine("</script></div>");
        }



        public string GetResUrl(string resName)
        {
            // Frame 1 is the direct caller, so the resource is resolved against the calling
            // method's declaring type, e.g. a nested viewer class, and must be embedded in that
            // type's assembly. A Page is required.
            StackTrace st = new StackTrace();
            Type t = st.GetFrame(1).GetMethod().DeclaringType;
            return this.Page.ClientScript.GetWebResourceUrl(t, resName);
        }

        public string GetFileSignHash(string filePath)
        {
            // Hashing is handed to the sign combiner with this control's ControlType, so the same
            // file can give different results under different control types.
            var signService = new NorvoBex.WebControls.PDFSignCombiner();
            var hash = signService.GetFileSignHash(ControlType, filePath);
            return hash;
        }
        private static string FormatPrefix(string docPath, string controlType)
        {
            // Everything from "?version" onward is dropped first, e.g. "srv/doc.pdf?version=2"
            // becomes "srv/doc.pdf".
            int i = docPath.IndexOf("?version");
            string filePath = i >= 0 ? docPath.Substring(0, i) : docPath;
            string strpath = "";
            if (controlType == "05")
            {
                strpath = string.Format(@"http://{0}/SignatureSvs/printpdf/print.aspx", filePath);
            }
            return strpath;
        }

        public partial class AbstractDoc : IDoc
        {
            /// <summary>
            /// Defaults shared by the viewer classes. This returns empty, and RenderContents
            /// assigns the result to _div3's innerHTML.
            /// </summary>
            public virtual string CloseScript()
            {
                return "";
            }

            public StringBuilder CreateJSObject()
            {
                // Gives a new, empty builder on every call, so callers never share one.
                return new StringBuilder();
            }

            public virtual string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // An empty default writes no viewer object, so only the divs and script follow. In
                // that case the client object named by ObjId does not come from here.
                return "";
            }

            public virtual string FunctionScript(EpDocShowCtl parent)
            {
                // An empty default means no "_Save=function" text, so RenderContents adds its
                // empty Save stub for such viewers.
                return "";
            }
        }
    }
}
