/*
 * Builds the client-side JavaScript that EpDocShowCtl emits for each kind of document viewer, with
 * one AbstractDoc subclass per kind. Each subclass overrides some of the script hooks
 * (CreateObjScript, InitScript, OpenScript, CloseScript, FunctionScript) and returns text
 * assembled from the parent control's ID, ObjId, CodeBase and the requested Width and Height, plus
 * fragments fetched from StringTable by number. Office1 keeps per-instance state between hooks:
 * CreateObjScript records whether the parent control has a Page, and OpenScript reads that flag,
 * so CreateObjScript has to run first for the flag to take effect.
 */
using System;
using System.Text;
using System.Web.UI.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class AbstractDoc : IDoc
        {
            /// <summary>
            /// Default hook: a subclass that does not override InitScript contributes an empty
            /// string, so nothing is added to the page's init output.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public virtual string InitScript(EpDocShowCtl parent)
            {
                return "";
            }

            /// <summary>
            /// Default hook: an empty string means no open step is emitted for subclasses that do
            /// not override OpenScript.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public virtual string OpenScript()
            {
                return "";
            }
        }

        public class None1 : AbstractDoc
        {
            /// <summary>
            /// Returning an empty script means no client object is created for this document kind.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return @"";
            }

        }

        public class Download1 : AbstractDoc
        {
            /// <summary>
            /// The add call is made on the element named by parent.ObjId, while the DWG, DWF and
            /// EDC creators call add on parent.ID; Width and Height are not used here.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return @"var oHol="+parent.ObjId+@".add(""EW_Object"",""HOLOFFICE.PageOffice"",0);";
            }

            /// <summary>
            /// The open step is a single stored fragment with nothing from the parent inserted.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(3500238);
            }
        }

        /// <summary>
        /// 微软office类型
        /// </summary>
        public class Office1 : AbstractDoc
        {
            /// <summary>
            /// Starts true and is cleared only by CreateObjScript when the parent has no Page;
            /// nothing in this class sets it back, so it stays false for the rest of this
            /// instance's life.
            /// </summary>
            private bool pageAttached = true;
            /// <summary>
            /// The parent's Page is checked here rather than in OpenScript, so OpenScript gives the
            /// right answer only after this method has run on the same instance.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                if(parent.Page==null)
                {
                    pageAttached = false;
                }
                // Width and Height go through Unit.ToString, so Unit.Pixel(800) becomes "800px"
                // and Unit.Percentage(100) becomes "100%" in the width and height attributes; the
                // object is created on parent.ID but configured through parent.ObjId.
                string str = @"
var oHol=" + parent.ID + @".createObject(""HOLOFFICE.PageOffice"");
" + parent.ObjId + @".setAttribute(""id"",""" + parent.ObjId + @""");
" + parent.ObjId + @".setAttribute(""width"",""" + Width.ToString() + @""");
" + parent.ObjId + @".setAttribute(""height"", """ + Height.ToString() + @""");
" + parent.ObjId + @".setAttribute(""codeBase"", """ + parent.CodeBase + @"""); //指定使用的控件
";

                return str;
            }

            /***
             * 初始化脚本设置PageOffice参数。
             * */
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                // The shared init fragment is wrapped in a script element and a jQuery
                // document-ready handler, so it runs only after the DOM has loaded.
                StringBuilder str = new StringBuilder();
                str.Append( @"<script type=""text/javascript"">
$(document).ready(function() {");
                str.Append(StringTable.StringTable.GetString2(3501612));
                str.Append(@"});
</script> ");
                // Both replacements apply to the whole assembled text: the two-level relative path
                // prefix becomes a one-level prefix, and every occurrence of the convert-page
                // query prefix becomes another stored fragment.
                return str.ToString().Replace("../../pageoffice","../pageoffice").Replace("include/page_online_convert.jsp?",StringTable.StringTable.GetString2(3501708));
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // When the parent had no Page at CreateObjScript time, the open step is suppressed
                // by returning an empty string.
                if (pageAttached)
                {
                    return StringTable.StringTable.GetString2(3501722);
                }
                return "";
            }

            /// <summary>
            /// Office5 returns this same stored fragment from CloseScript.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(3501828);
            }

            /// <summary>
            /// Each fragment is prefixed with the parent's ID, so the generated script refers to
            /// this control instance; Append adds no separator, so the fragments are joined end to
            /// end.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder str = new StringBuilder();
                str.Append(parent.ID + StringTable.StringTable.GetString2(3501856));
                str.Append(parent.ID + StringTable.StringTable.GetString2(3502002));
                str.Append(parent.ID + StringTable.StringTable.GetString2(3502336));
                str.Append(parent.ID + StringTable.StringTable.GetString2(3502490));
                str.Append(parent.ID + StringTable.StringTable.GetString2(3502684));
                str.Append(parent.ID + StringTable.StringTable.GetString2(3502954));
                str.Append(parent.ID + StringTable.StringTable.GetString2(3503102));
                str.Append(parent.ID + StringTable.StringTable.GetString2(3503274));

                return str.ToString();
            }
        }
        /// <summary>
        /// 华康 office/pdf 控件
        /// </summary>
        public class Office5 : AbstractDoc
        {
            private bool pageAttached = true;
            /// <summary>
            /// Builds the creation markup in two parts: strAppendscript collects the sizes and
            /// key-code entries, and is then embedded whole inside the outer oDWGStringBuilder
            /// text.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                if (parent.Page == null)
                {
                    pageAttached = false;
                }
                string CodeBase = parent.CodeBase;

                string DefaultKeyCode = StringTable.StringTable.GetString2(3503392);
                string ParamKeyCode = StringTable.StringTable.GetString2(3503610);
                // When the parent gives no CodeBase, one is formed from the application's virtual
                // path, for example "/" at the site root or "/app" under a virtual directory,
                // followed by a stored suffix.
                if (string.IsNullOrEmpty(CodeBase))
                    CodeBase = System.Web.HttpContext.Current.Request.ApplicationPath + StringTable.StringTable.GetString2(3503628);

                // Controlparam only chooses between two stored key-code fragments: an empty or
                // null value selects the default one, and any other value selects the second one.
                string sKeyCode = parent.Controlparam;
                if (String.IsNullOrEmpty(sKeyCode))
                    sKeyCode = DefaultKeyCode;
                else
                    sKeyCode = ParamKeyCode;

                // The chosen fragment must split on ';' into at least four parts, because arr[0]
                // through arr[3] are read below and a shorter array throws
                // IndexOutOfRangeException.
                string[] arr = sKeyCode.Split(';');

                StringBuilder oDWGStringBuilder = new StringBuilder();
                StringBuilder strAppendscript = new StringBuilder();

                // The outer text opens with the object's id and the width; the height appears only
                // in the inner text.
                oDWGStringBuilder.Append(StringTable.StringTable.GetString2(3503706) + parent.ObjId + StringTable.StringTable.GetString2(3503728) + Width.ToString() + StringTable.StringTable.GetString2(3503772));

                strAppendscript.Append(StringTable.StringTable.GetString2(3503792) + parent.ObjId + StringTable.StringTable.GetString2(3503820));
                // Width and Height are rendered through Unit.ToString, so pixel or percentage
                // units keep their suffix in the script.
                strAppendscript.Append(StringTable.StringTable.GetString2(3504024) + Width.ToString() + StringTable.StringTable.GetString2(3504044) + Height.ToString() + StringTable.StringTable.GetString2(3504068));
                // The first four split entries are inserted in order, each between its own stored
                // prefix and a closing fragment; three of them share the same closing fragment.
                strAppendscript.Append(StringTable.StringTable.GetString2(3504124) + arr[0] + StringTable.StringTable.GetString2(3504198));
                strAppendscript.Append(StringTable.StringTable.GetString2(3504210) + arr[1] + StringTable.StringTable.GetString2(3504276));
                strAppendscript.Append(StringTable.StringTable.GetString2(3504286) + arr[2] + StringTable.StringTable.GetString2(3504276));
                strAppendscript.Append(StringTable.StringTable.GetString2(3504364) + arr[3] + StringTable.StringTable.GetString2(3504276));
                strAppendscript.Append(StringTable.StringTable.GetString2(3504434));
                strAppendscript.Append(StringTable.StringTable.GetString2(3504516));
                strAppendscript.Append(StringTable.StringTable.GetString2(3504600));
                strAppendscript.Append(StringTable.StringTable.GetString2(3504668));
                strAppendscript.Append(StringTable.StringTable.GetString2(3504820));

                oDWGStringBuilder.Append(StringTable.StringTable.GetString2(3504842));
                // CodeBase is inserted twice, first with a stored substring replaced and then
                // unchanged, followed by the inner script, two more references to ObjId and the
                // application path.
                oDWGStringBuilder.Append(StringTable.StringTable.GetString2(3504908) + parent.ObjId
                    + StringTable.StringTable.GetString2(3504984) + CodeBase.Replace(StringTable.StringTable.GetString2(3505338), StringTable.StringTable.GetString2(3505366))
                    + StringTable.StringTable.GetString2(3505400) + CodeBase
                    + StringTable.StringTable.GetString2(3505410) + strAppendscript.ToString()
                    + StringTable.StringTable.GetString2(3505454) + parent.ObjId
                    + StringTable.StringTable.GetString2(3505686) + parent.ObjId
                    + StringTable.StringTable.GetString2(3506116) + System.Web.HttpContext.Current.Request.ApplicationPath
                    + StringTable.StringTable.GetString2(3506194));
                // A stored closing fragment ends the outer text, so the returned string is
                // complete only after this append.
                oDWGStringBuilder.Append(StringTable.StringTable.GetString2(3506264));
                return oDWGStringBuilder.ToString();

            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                // Unlike Office1, the shared fragment is not wrapped in a script element or ready
                // handler here, and three more stored fragments follow it before the same two path
                // replacements are applied.
                StringBuilder str = new StringBuilder();

                str.Append(StringTable.StringTable.GetString2(3501612));
                str.Append(StringTable.StringTable.GetString2(3506286));
                str.Append(StringTable.StringTable.GetString2(3506326));
                str.Append(StringTable.StringTable.GetString2(3506368));
                return str.ToString().Replace("../../pageoffice", "../pageoffice").Replace("include/page_online_convert.jsp?", StringTable.StringTable.GetString2(3501708));
            }

            /// <summary>
            /// Office5 has no open step, so its pageAttached flag does not affect any script this
            /// class returns.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return "";
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(3501828);
            }

            /// <summary>
            /// AppendLine puts each fragment on its own line; a leading fragment without the ID
            /// prefix comes first, and the last ID-prefixed fragment differs from Office1's while
            /// the first seven match it.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder str = new StringBuilder();
                str.AppendLine(StringTable.StringTable.GetString2(3506548));
                str.AppendLine(parent.ID + StringTable.StringTable.GetString2(3501856));
                str.AppendLine(parent.ID + StringTable.StringTable.GetString2(3502002));
                str.AppendLine(parent.ID + StringTable.StringTable.GetString2(3502336));
                str.AppendLine(parent.ID + StringTable.StringTable.GetString2(3502490));
                str.AppendLine(parent.ID + StringTable.StringTable.GetString2(3502684));
                str.AppendLine(parent.ID + StringTable.StringTable.GetString2(3502954));
                str.AppendLine(parent.ID + StringTable.StringTable.GetString2(3503102));
                str.AppendLine(parent.ID + StringTable.StringTable.GetString2(3507032));
                return str.ToString();
            }
        }
        /// <summary>
        /// 图程软件DWG控件 
        /// </summary>
        public class DWG1 : AbstractDoc
        {
            /// <summary>
            /// Creates the object through add on parent.ID, passing ObjId and the width, then sets
            /// id, width and height on ObjId; CodeBase is written into the classid attribute,
            /// whereas Office1 writes it into codeBase.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                string str = @"
var oHol=" + parent.ID + @".add(""EW_Object"",""" + parent.ObjId + @""",""" + Width.ToString() + @""");
" + parent.ObjId + @".setAttribute(""id"",""" + parent.ObjId + @""");
" + parent.ObjId + @".setAttribute(""width"",""" + Width.ToString() + @""");
" + parent.ObjId + @".setAttribute(""height"", """ + Height.ToString() + @""");
" + parent.ObjId + @".setAttribute(""classid"", """ + parent.CodeBase + @"""); //指定使用的控件
";
                return str;
            }

            /// <summary>
            /// The open step is a single stored fragment with no values from the parent.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(3508038);
            }
        }
        /// <summary>
        /// 图程软件DWG控件 
        /// </summary>
        public class DWGNew1 : AbstractDoc
        {
            /// <summary>
            /// Produces the same creation script as DWG1; this class differs from it only in its
            /// open and close steps.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                string str = @"
var oHol=" + parent.ID + @".add(""EW_Object"",""" + parent.ObjId + @""",""" + Width.ToString() + @""");
" + parent.ObjId + @".setAttribute(""id"",""" + parent.ObjId + @""");
" + parent.ObjId + @".setAttribute(""width"",""" + Width.ToString() + @""");
" + parent.ObjId + @".setAttribute(""height"", """ + Height.ToString() + @""");
" + parent.ObjId + @".setAttribute(""classid"", """ + parent.CodeBase + @"""); //指定使用的控件
";
                return str;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // A new GUID is placed between stored fragments on every call, so two calls never
                // return the same open script.
                return StringTable.StringTable.GetString2(3508270) + StringTable.StringTable.GetString2(3508348) + Guid.NewGuid().ToString() + StringTable.StringTable.GetString2(3508506);
            }
            /// <summary>
            /// CloseScript here returns its own stored fragment, not the one shared by Office1 and
            /// Office5.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(3509030);
            }
        }
        /// <summary>
        /// 图程软件DWF控件 
        /// </summary>
        public class DWF1 : AbstractDoc
        {
            /// <summary>
            /// Produces the same creation script as DWG1, with CodeBase set as classid on the ObjId
            /// element.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                string str = @"
var oHol=" + parent.ID + @".add(""EW_Object"",""" + parent.ObjId + @""",""" + Width.ToString() + @""");
" + parent.ObjId + @".setAttribute(""id"",""" + parent.ObjId + @""");
" + parent.ObjId + @".setAttribute(""width"",""" + Width.ToString() + @""");
" + parent.ObjId + @".setAttribute(""height"", """ + Height.ToString() + @""");
" + parent.ObjId + @".setAttribute(""classid"", """ + parent.CodeBase + @"""); //指定使用的控件
";
                return str;
            }
            /// <summary>
            /// The open step is a single stored fragment, distinct from the DWG1 and EDC1 ones.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(3509222);
            }
        }
        /// <summary>
        /// 图程软件EDC控件 
        /// </summary>
        public class EDC1 : AbstractDoc
        {
            /// <summary>
            /// Produces the same creation script as DWG1 and DWF1; only the open fragment differs
            /// between these three classes.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                string str = @"
var oHol=" + parent.ID + @".add(""EW_Object"",""" + parent.ObjId + @""",""" + Width.ToString() + @""");
" + parent.ObjId + @".setAttribute(""id"",""" + parent.ObjId + @""");
" + parent.ObjId + @".setAttribute(""width"",""" + Width.ToString() + @""");
" + parent.ObjId + @".setAttribute(""height"", """ + Height.ToString() + @""");
" + parent.ObjId + @".setAttribute(""classid"", """ + parent.CodeBase + @"""); //指定使用的控件
";
                return str;
            }
            /// <summary>
            /// The open step is a single stored fragment with nothing from the parent inserted.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(3509394);
            }
        }

        public partial class IMG1 : AbstractDoc
        {
            private bool imageReady;
        }
    }
}
