/*
 * Builds the client-side markup and script text for an embedded PDF viewer inside the EpDocShowCtl
 * web control, and answers the seal and certificate queries with fixed values. CreateObjScript
 * emits the object tag. InitScript adds param tags that hide toolbar buttons according to the
 * parent's permission flags, and OpenScript and CloseScript return the client calls that open and
 * close the file. FunctionScript and SignEvent join the parent's ID or ObjId with string-table
 * text, so their output changes with those identifiers. None of the IPdf members here read a file,
 * contact a device or call a service.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Net.Sockets;
using System.Web.UI.WebControls;
using System.Web.UI;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        /// <summary>
        /// A viewer in which most IPdf members return fixed values instead of querying a device.
        /// </summary>
        public class PDF71 : AbstractDoc, IPdf
        {
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The classid points the browser to a .NET assembly control; parent.PDFTip is
                // fallback content shown when the object cannot load.
                return "<object id=\"" + parent.ObjId + "\" classid=\"Loser.iSignaturePDFAX.dll#loser.iSignaturePDF.iSignaturePDF\" width=\""
                    + Width.ToString() + "\" height=\"" + Height.ToString() + "\" hspace=\"0\" vspace=\"0\">"
                    + parent.PDFTip + "</object>";
            }


            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();

                // Each permission flag that is false adds param tags that set the matching viewer
                // buttons to 0. When every flag is true, the result is an empty string. For
                // example, CanPrintFile false with the others true yields only the print-setting
                // param.
                if (!parent.CanOpenCloseFile)
                {
                    sb.Append("<param name=\"ShowOpenFileButton\" value=\"0\">");
                    sb.Append("<param name=\"ShowCloseFileButton\" value=\"0\">");
                }

                if (!parent.CanPrintFile)
                {
                    sb.Append("<param name=\"ShowPrintSettingButton\" value=\"0\">");
                }

                if (!parent.CanSignFile)
                {
                    sb.Append("<param name=\"ShowHandSignButton\" value=\"0\">");
                    sb.Append("<param name=\"ShowEnvelopeSignButton\" value=\"0\">");
                }

                if (!parent.CanSignFile)
                {
                    sb.Append("<param name=\"ShowSignatureListButton\" value=\"0\">");
                }

                // Double quotes become single quotes so the markup can sit inside a quoted script
                // string.
                return sb.ToString()
                    .Replace("\"", "'");

            }

            public override string OpenScript()
            {
                return "OpenFile();";
            }

            public override string CloseScript()
            {
                return "CloseFile();";
            }

            /// <summary>
            /// ObjId is inserted twice between two string-table pieces after the "function "
            /// keyword, so the generated declaration is tied to this object's id and differs for
            /// each control on the page.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return "function " + parent.ObjId + global::StringTable.StringTable.GetString2(3628338) + parent.ObjId + global::StringTable.StringTable.GetString2(4180240);
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Each line is parent.ID followed by one string-table entry, six lines in total,
                // so every generated line is prefixed with the control's server ID.
                StringBuilder sbScript = new StringBuilder();

                sbScript.AppendLine(parent.ID + global::StringTable.StringTable.GetString2(4343818));
                sbScript.AppendLine(parent.ID + global::StringTable.StringTable.GetString2(3737426));
                sbScript.AppendLine(parent.ID + global::StringTable.StringTable.GetString2(4344040));
                sbScript.AppendLine(parent.ID + global::StringTable.StringTable.GetString2(4095502));
                sbScript.AppendLine(parent.ID + global::StringTable.StringTable.GetString2(4344194));
                // This final line uses the same string-table entry that ends PDF70's script.
                sbScript.AppendLine(parent.ID + global::StringTable.StringTable.GetString2(3515220));

                return sbScript.ToString();
            }

            /// <summary>
            /// Each call returns a new, empty builder, so text a caller appends to one result does
            /// not carry over to later calls.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                StringBuilder sbObj = new StringBuilder();
                return sbObj;
            }


            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                // Returns false for any path without opening the file, whereas PDF70 scans the
                // file for a single signature marker.
                return false;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Returns an empty string for any index and key. PDF70's GetImgStr returns the
                // same empty string when a device, network or JSON step fails.
                return "";
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                // Always reports one image, whatever the key.
                return 1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Always reports the signature check as passed, without reading the file.
                return true;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // "first" is always "System" here, while PDF70 returns it empty.
                Dictionary<string, string> dic_Result = new Dictionary<string, string>()
                {{"first","System"},{"second",""}};
                return dic_Result;

            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string without reading any certificate. PDF70 returns this same
                // value when it cannot read the certificate's expiry date.
                return "";
            }

        }
    }
}
