/*
 * Produces the browser markup and script for a PDF plug-in viewer: an object tag with a fallback
 * tip, an init script that turns the plug-in's layout modes on or off from the parent's permission
 * flags, and open and close scripts. The open and close scripts share the page field NoOpen. The
 * open script sets it to "1" when the file fails to open, and the close script resets it to "0".
 * These scripts expect the page script names MYPDF, PDFPath, NoOpen and InitStamp to exist when
 * they run.
 */
using System;
using System.Text;
using System.Windows.Forms;
using static NorvoBex.CABase;
using System.Configuration;
using NorvoBex;
using System.Runtime.CompilerServices;
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        #region 绿盟
        #region IPdf Members
        public partial class PDF36: AbstractDoc, IPdf
        {
            /// <summary>
            /// This holds the last read of the debug-log setting and is overwritten on every
            /// InitScript call.
            /// </summary>
            private string sealLicenseKey;
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent,
                System.Web.UI.WebControls.Unit Width,
                System.Web.UI.WebControls.Unit Height)
            {
                string tip = parent.PDFTip;
                // The Webserver block is inside an HTML comment, so the browser ignores it. Only
                // the span is shown, as fallback content of the object tag.
                return @"		
		<object id=""" + parent.ObjId + @""" 
			style=""height:" + Height.ToString() + @";width:" + Width.ToString() + @";""
			classid=""CLSID:A37C4B87-3B5F-466B-98F6-C5B23B4C7DED"">
			<!--Webserver>
				<webserver flag=""通信方式"" value=""1""/> <1>.TCP通讯方式>=4.0
				<webserver flag=""TCP通讯方式"" value=""URL""/><NetBus或URL,必须配置>
			</Webserver-->			
			<span style=""color:red; text-align:center; font-size:20px;"">" + tip + @"</span>
		</object>
		";
            }
            /// <summary>
            /// The returned statements address the control by ObjId, so they can only work once the
            /// object tag from CreateObjScript is in the page.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // Each layout mode is switched on or off from one permission flag: open/close
                // rights, print rights, sign rights and remark rights. The flags are written as
                // lowercase script boolean literals.
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutInsertMode(" + parent.CanOpenCloseFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutEditTextMode(" + parent.CanOpenCloseFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutCommonMode(" + parent.CanOpenCloseFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutEditTableMode(" + parent.CanOpenCloseFile.ToString().ToLowerInvariant() + ");\r\n");
                // Print mode is the only mode driven by CanPrintFile. Design, annotate, sign-seal,
                // pen and XSign modes all follow CanSignFile.
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutPrintMode(" + parent.CanPrintFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutDesignMode(" + parent.CanSignFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutAnnotateMode(" + parent.CanSignFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutSignSealMode(" + parent.CanSignFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutPenMode(" + parent.CanSignFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutXSignMode(" + parent.CanSignFile.ToString().ToLowerInvariant() + ");\r\n");

                // Remarks, text, same-letter and check modes all follow CanRemarkFile, so a viewer
                // without remark rights gets all four switched off.
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutRemarksMode(" + parent.CanRemarkFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutTextMode(" + parent.CanRemarkFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutSameLetterMode(" + parent.CanRemarkFile.ToString().ToLowerInvariant() + ");\r\n");
                sb.Append("\t\t" + parent.ObjId + ".XS_API_SetLayeoutCheckMode(" + parent.CanRemarkFile.ToString().ToLowerInvariant() + ");\r\n");
                // The plug-in's resulting layout script is logged to the client only when this
                // setting is exactly "1".
                sealLicenseKey = System.Configuration.ConfigurationManager.AppSettings["ChushengUseZjgScript"];
                if (!string.IsNullOrEmpty(sealLicenseKey) && sealLicenseKey == "1")
                {
                    // This statement is appended with no tabs or line break. It runs in the
                    // browser after the layout calls above, reads the resulting layout script back
                    // from the plug-in, and passes it to NorvoBex.EpCALogOut.
                    sb.Append("NorvoBex.EpCALogOut(\"3.6 InitScript is: \" + "+parent.ObjId + ".XS_API_GetLayeoutScriptEx());");
                }
                // The same placeholder substitution as the other viewers.
                return (sb.ToString().Replace("%BasePath%", "/").Replace("%PDFPath%", "%3FPDFPath"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // A failed open only sets NoOpen to "1". The signature-type, annotation-type and
                // document-status calls and InitStamp still run whether or not the open succeeded.
                return @"
if( MYPDF.XS_API_OpenFileFromWeb(PDFPath))
		{
//		alert(""此把锁只能配128号章。"");
		}
		else
		{
			NoOpen.value = ""1"";
//			alert(""文件打开错误！"");
		}
		MYPDF.XS_API_SetCurrentSignatureType(10000);
		MYPDF.XS_API_SetCurrentAnnotateType(0);
		MYPDF.XS_API_SetCurrentDocStatus(2);
		InitStamp();
";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                // The file is saved to the server only when it holds at least one signature, so
                // changes without a signature are not saved by this script. Close and the NoOpen
                // reset run after the save check every time.
                return @"
		if(MYPDF.XS_API_GetCurrentSignatureCount() > 0 )
		{
			MYPDF.XS_API_SaveFileToWeb();
		}
		MYPDF.XS_API_CloseFile();
		NoOpen.value = ""0"";
";
            }
        }
        #endregion
        #endregion
    }
}
