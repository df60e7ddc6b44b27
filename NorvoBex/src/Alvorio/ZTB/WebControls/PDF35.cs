/*
 * Builds the HTML and JavaScript text that embeds one in-page PDF plug-in object and drives it,
 * and adds a few server-side seal helpers. The host control passes itself in as parent.
 * CreateObjScript writes the object element under parent.ObjId, and InitScript, OpenScript and
 * CloseScript address it, so the element and those scripts must be emitted together.
 * FunctionScript binds its event handlers to parent.ID instead. InitScript throws before producing
 * anything when no service address can be found. Several IPdf members throw NotSupportedException
 * or return fixed values.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.IO;
using static NorvoBex.CABase;
using NorvoBex;
using System.Configuration;
using System.Runtime.CompilerServices;
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        #region InterSecForm
        /// <summary>
        /// Implements the abstract script members and the IPdf helpers for one plug-in type; it
        /// declares no fields of its own, so each result depends only on the arguments, the parent
        /// control and configuration.
        /// </summary>
        public class PDF35 : AbstractDoc, IPdf
        {
            #region IPdf Members

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent,
                System.Web.UI.WebControls.Unit Width,
                System.Web.UI.WebControls.Unit Height)
            {
                // Width and Height go through Unit.ToString, so a 600-pixel height is written as
                // "height:600px". The tip sits inside the object element, which a browser shows
                // only when the object cannot be created; it is concatenated as is.
                string tip = parent.PDFTip;
                return @"		
		<object id=""" + parent.ObjId + @""" 
			style=""height:" + Height.ToString() + @";width:" + Width.ToString() + @";""
			classid=""CLSID:A4A7732B-76CA-415C-B11E-4A0AA924440F"">		
			<span style=""color:red; text-align:center; font-size:20px;"">" + tip + @"</span>
		</object>
		";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // The DzwjServicePath app setting is checked first. The parent's RegisterKey is
                // used only when that setting is null or empty. When both are empty, the exception
                // below stops script generation entirely.
                string temppath = System.Configuration.ConfigurationManager.AppSettings["DzwjServicePath"];
                if (string.IsNullOrEmpty(temppath))
                {
                    temppath = parent.RegisterKey;
                    if (string.IsNullOrEmpty(temppath))
                    {
                        throw new Exception("InterSec控件需要电子文件中间服务地址或注册至web.config中或者密钥字段中。格式http://127.0.0.1:8888/sv.asmx。");
                    }
                }
                // Each statement is prefixed with two tabs and ends with a newline, and the
                // address is placed between double quotes unchanged; Silent is set after the
                // address on every call.
                sb.AppendLine("\t\t" + parent.ObjId + ".WebServiceAddress=\"" + temppath + "\";");
                sb.AppendLine("\t\t" + parent.ObjId + ".Silent=true;");
                // The parent's CanSignFile flag chooses the ControlDomain value: "canUDP" when
                // signing is allowed, otherwise "all".
                if (parent.CanSignFile)
                {
                    sb.AppendLine("\t\t" + parent.ObjId + ".ControlDomain=\"canUDP\";");
                }
                else
                {
                    sb.AppendLine("\t\t" + parent.ObjId + ".ControlDomain=\"all\";");
                }
                return (sb.ToString().Replace("%BasePath%", "/").Replace("%PDFPath%", "%3FPDFPath"));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // Refers to a page object named MYPDF and a page variable PDFPath, not to
                // parent.ObjId, so the page must define both names for this call to work.
                return "MYPDF.OpenFromURL(PDFPath);	";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                // Uploads only when the document is both changed and open and the page variable
                // canUDP is not the string 'False'; Close runs in every case, and the commented
                // line is emitted as a JavaScript comment.
                return @"if(MYPDF.IsChanged() && MYPDF.IsOpen() ){
			//CA登录才能保存
			if(canUDP!= 'False')
			{
				MYPDF.UploadToServer();
			}
		}
		MYPDF.Close();
//		canUDP=MYPDF.ReadOnly;
		";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // Produces two statements that set onmousemove and onmouseout attribute strings on
                // the object; for ObjId "pdf1" the first becomes "MouseMove(pdf1)".
                return @"	
	" + parent.ObjId + @".Attributes[""onmousemove""]=""MouseMove(" + parent.ObjId + @")"";
	" + parent.ObjId + @".Attributes[""onmouseout""]=""MuseOut(" + parent.ObjId + @")"";";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder html = new System.Text.StringBuilder();
                // Each block is tied to the plug-in through the for and event attributes using
                // parent.ID. The "<%=sealtype%>" text is emitted literally by this method. The
                // branch copies SealInfo or SignInfo through the form field sealinfo into
                // SealImageInfo or SignInfoEx, then calls InitForm and ConnectBase, and an empty
                // catch swallows errors.
                html.AppendLine("<script language=\"JavaScript\" for=\"" + parent.ID + "\" event=\"OnInputCert (SealImg)\">");
                html.AppendLine("	if(\"<%=sealtype%>\"==\"SealInfo\")//电子印章");
                html.AppendLine("	{");
                html.AppendLine("		try{");
                html.AppendLine("			document.forms(0).sealinfo.value = " + parent.ID + ".SealInfo;");
                html.AppendLine("			" + parent.ID + ".SealImageInfo =document.forms(0).sealinfo.value;");
                html.AppendLine("			"+parent.ID + ".InitForm();");
                html.AppendLine("			" + parent.ID + ".ConnectBase(); ");
                html.AppendLine("		}catch(e){}");
                html.AppendLine("	}");
                html.AppendLine("	else //脚章");
                html.AppendLine("	{");
                html.AppendLine("		try{");
                html.AppendLine("			document.forms(0).sealinfo.value = " + parent.ID + ".SignInfo;");
                html.AppendLine("			" + parent.ID + ".SignInfoEx =document.forms(0).sealinfo.value;");
                html.AppendLine("			"+parent.ID + ".InitForm(); ");
                html.AppendLine("			" + parent.ID + ".ConnectBase(); ");
                html.AppendLine("		}catch(e){}");
                html.AppendLine("	}");
                html.AppendLine("</script>");

                // When AddOK is truthy and the page variable readonlymode is false, saving is
                // switched off and ReSet is called; errors are swallowed.
                html.AppendLine("<script type=\"text/javascript\" event=\"While()\" for=\"" + parent.ID + "\">");
                html.AppendLine("	try{");
                html.AppendLine("		if (" + parent.ID + ".AddOK)");
                html.AppendLine("		{");
                html.AppendLine("			if(readonlymode==false)");
                html.AppendLine("			{");
                html.AppendLine("				" + parent.ID + ".AllowSave = false;");
                html.AppendLine("				" + parent.ID + ".ReSet();");
                html.AppendLine("			}");
                html.AppendLine("		}");
                html.AppendLine("	}catch(e){}");
                html.AppendLine("</script>");

                // The UploadSuc, saveso and savesofail handlers contain only comments, so those
                // events have no visible effect.
                html.AppendLine("<script type=\"text/javascript\" event=\"UploadSuc()\" for=\"" + parent.ID + "\">");
                html.AppendLine("	//alert(\"UploadSuc\");");
                html.AppendLine("</script>");

                html.AppendLine("<script type=\"text/javascript\" event=\"UploadFail()\" for=\"" + parent.ID + "\">");
                html.AppendLine("	//alert(\"UploadFail\");");
                // MessageFormat is placed inside a double-quoted JavaScript string and shown when
                // an upload fails.
                html.AppendLine("	alert(\"" + parent.MessageFormat + "\");");
                html.AppendLine("</script>");

                html.AppendLine("<script type=\"text/javascript\" event=\"saveso()\" for=\"" + parent.ID + "\">");
                html.AppendLine("	//alert(\"saveso\");");
                html.AppendLine("</script>");

                html.AppendLine("<script type=\"text/javascript\" event=\"savesofail()\" for=\"" + parent.ID + "\">");
                html.AppendLine("	//alert(\"savesofail\");");
                html.AppendLine("</script>");

                html.AppendLine("<script type=\"text/javascript\" event=\"WebLoado()\" for=\"" + parent.ID + "\">");
                html.AppendLine("	//try{");
                html.AppendLine("	//	if ("+parent.ID + ".StampLeft > 0)");
                html.AppendLine("	//	{");
                html.AppendLine("	//		"+parent.ID + ".StampLeft =  580;");
                html.AppendLine("	//		"+parent.ID + ".StampTop =  800;");
                html.AppendLine("	//	}");
                html.AppendLine("	//}catch(e){}");
                // WebLoado calls UploadToServer twice in a row. For the SealSign type, it then
                // copies the value of textSignName into SignInfoEx.
                html.AppendLine("	" + parent.ID + ".UploadToServer();");
                html.AppendLine("	" + parent.ID + ".UploadToServer();");
                html.AppendLine("	//alert(textSignName.value)");
                html.AppendLine("	if(\"<%=this.sealtype%>\"==\"SealSign\")");
                html.AppendLine("	{");
                html.AppendLine("		try");
                html.AppendLine("		{");
                html.AppendLine("			" + parent.ID + ".SignInfoEx = textSignName.value;");
                html.AppendLine("		}catch(e){}");
                html.AppendLine("	}");
                html.AppendLine("</script>");

                return html.ToString();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                // A new empty builder is returned on every call.
                return new StringBuilder();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                // GetSealCnt, GetImgCnt and SignCheck all throw NotSupportedException for this
                // plug-in type.
                throw new NotSupportedException();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                StreamReader sr = null;
                // Counts the lines whose entire text equals "/XSignature". The file is read as
                // text with StreamReader's default encoding, split at line breaks.
                int rts = 0;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line == "/XSignature")
                        {
                            rts += 1;
                        }
                    }

                    // True only for exactly one match: zero or two matching lines both give false.
                    // A missing or unreadable file also lands in the catch and gives false.
                    return rts == 1;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Closing in finally releases the file handle on every path, including the
                    // returns inside try and catch.
                    if (sr != null)
                    {
                        sr.Close();
                    }
                    sr = null;
                }
            }
            /// <summary>
            /// 读取印章图片StreamData
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                AxSSPViewsLib.AxSSPViews axSSPViews1 = null;
                try
                {
                    // Creates the viewer control and sets remoteServer to the license key and
                    // backServer to a fixed string, then returns whatever GetSealPic yields.
                    axSSPViews1 = new AxSSPViewsLib.AxSSPViews();
                    //内置控件axSSPViews1初始化  
                    ((System.ComponentModel.ISupportInitialize)(axSSPViews1)).BeginInit();
                    // The control is placed on a new Form between BeginInit and EndInit, before
                    // any property is set.
                    Form content = new Form();
                    content.Controls.Add(axSSPViews1);
                    //内置控件axSSPViews1初始化结束  
                    ((System.ComponentModel.ISupportInitialize)(axSSPViews1)).EndInit();
                    axSSPViews1.remoteServer = strLicenseKey;
                    axSSPViews1.backServer = "ClientSign";
                    string streamData = axSSPViews1.GetSealPic();
                    return streamData;
                }
                catch (Exception E)
                {
                    // The full exception text is logged at Info level, and the caller receives "",
                    // the same as an empty result.
                    ComFunction.ShowLog(LogLevel.Info, E.ToString());
                    return "";
                }
                finally
                {
                    if (axSSPViews1 != null)
                    {
                        // The control is disposed on every path, including after a failure.
                        axSSPViews1.Dispose();
                    }
                }
            }
            /// <summary>
            /// 读取印章个数
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                throw new NotSupportedException();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                throw new NotSupportedException();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Returns a new dictionary with two fixed entries whose keys and values carry
                // leading and trailing spaces. A lookup must therefore use " /Length ", not
                // "/Length".
                Dictionary<string, string> Data = new Dictionary<string, string>();
                Data.Add(" /Length ", " 3156 ");
                Data.Add(" /ByteRange ", " [0 616 3160 190] ");
                return Data;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                // Returns "" whatever license string is given.
                return "";
            }
            #endregion
        }
        #endregion
    }
}
