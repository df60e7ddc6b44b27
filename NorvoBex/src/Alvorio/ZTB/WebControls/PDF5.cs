/*
 * Supplies the PDF5 variant, which embeds the reader as an OBJECT tag and drives it through page
 * script. CreateObjScript produces the tag fragment. InitScript settles on a reader key in this
 * order: the ePDFReaderKey app setting, a key validated by a locally created COM reader, and
 * finally parent.RegisterKey. It then emits plugin.* menu assignments. OpenScript and CloseScript
 * write page variables around the object. On the server, GetSealCnt loads the PDF into an AxPDF
 * control on an off-screen form, and HasSeal scans the text lines for a /Type line mentioning /Sig
 * after a "<<" line. Whatever key is used must have the form "first:second", because both parts
 * are read after a split on ':'.
 */
using System.Text;
using System.Collections.Generic;
using Alvorio.ZTB.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        public class PDF5 : AbstractDoc, IPdf
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, System.Web.UI.WebControls.Unit Width, System.Web.UI.WebControls.Unit Height)
            {
                // The fragment starts with + and a double-quoted string so it can be joined into a
                // larger script string expression. Inner quotes are escaped as \" so they survive
                // inside that string. Width and Height use Unit.ToString, for example "600px".
                return "+\"<OBJECT  ID=\\\"" + parent.ObjId +"\\\" WIDTH=\\\"" + Width.ToString() + "\\\" HEIGHT=\\\"" + Height.ToString() +"\\\"classid=\\\"" + parent.PDFTip + "\\\" codebase=\\\"GenPlugPkcs.dll\\\" type=\\\"application/x-oleobject; version=1,3,1,37\\\" VIEWASTEXT>\\r\\n\"";
            }
            
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder watermarkStr = new StringBuilder();
                // This is null when the setting is absent; later steps can replace it.
                string ePDFReaderKey = System.Configuration.ConfigurationManager.AppSettings["ePDFReaderKey"];
                try
                {
                    // The COM probe only runs when ePDFReader.dll sits in Application.StartupPath.
                    if (System.IO.File.Exists(System.Windows.Forms.Application.StartupPath + "\\ePDFReader.dll"))
                    {
                        // The reader is created late-bound from its CLSID. Every call goes through
                        // InvokeMember, so method names and argument counts are checked only at
                        // run time.
                        object epReaderType = System.Activator.CreateInstance(System.Type.GetTypeFromCLSID(new System.Guid("B760D95F-185F-4AF1-8BF2-7CF0ED2536E0")));
                        epReaderType.GetType().InvokeMember("initDLL", System.Reflection.BindingFlags.InvokeMethod, null, epReaderType, new object[] { 2, "EPDFREADER_LICENSE_PLACEHOLDER" });
                        epReaderType.GetType().InvokeMember("setProperty", System.Reflection.BindingFlags.InvokeMethod, null, epReaderType, new object[] { "showMenu", 3 });
                        // The queryRegInfo result is passed to checkPDFValid for every candidate.
                        string outString = epReaderType.GetType().InvokeMember("queryRegInfo", System.Reflection.BindingFlags.InvokeMethod, null, epReaderType, new object[] { "", 1, 0, "" }).ToString();
                        Dictionary<string, string> checkInfo = new Dictionary<string, string>();
                        checkInfo.Add("credutils.CheckValid", "LICENSE_PLACEHOLDER");
                        checkInfo.Add("netutils.CheckValid", "LICENSE_PLACEHOLDER");
                        checkInfo.Add("printutils.CheckValid", "LICENSE_PLACEHOLDER");
                        checkInfo.Add("ocropen.CheckValid", "LICENSE_PLACEHOLDER");
                        checkInfo.Add("conv2pdf.CheckValid", "LICENSE_PLACEHOLDER");
                        // Each candidate value is split on ':' and its first two parts go to
                        // CheckValid. A candidate is accepted only when CheckValid returns "1" and
                        // the checkPDFValid text does not contain "null". The first accepted value
                        // replaces ePDFReaderKey and ends the loop. A value without ':' throws on
                        // index [1], and the outer catch then ends the search.
                        foreach (KeyValuePair<string, string> pair in checkInfo)
                        {
                            string strValue = pair.Value.ToString();
                            if (epReaderType.GetType().InvokeMember("CheckValid", System.Reflection.BindingFlags.InvokeMethod, null, epReaderType, new object[] { strValue.Split(new char[] { ':' })[0], strValue.Split(new char[] { ':' })[1] }).ToString() == "1" && !(epReaderType.GetType().InvokeMember("checkPDFValid", System.Reflection.BindingFlags.InvokeMethod, null, epReaderType, new object[] { outString }).ToString()).Contains("null"))
                            {
                                ePDFReaderKey = strValue;
                                break;
                            }
                        }
                    }
                }
                catch (System.Exception)
                {
                }


                // Any failure during the probe above is swallowed, so resolution continues here.
                // An empty key falls back to parent.RegisterKey, and if that is empty too the
                // method throws.
                if (string.IsNullOrEmpty(ePDFReaderKey))
                {
                    ePDFReaderKey = parent.RegisterKey;
                    if (string.IsNullOrEmpty(ePDFReaderKey))
                    {
                        throw new System.Exception("ePDFReaderKey无法解析或未设置");
                    }
                }
                
                // bool.ToString yields "True" or "False", and that text is written into each menu
                // assignment.
                watermarkStr.Append("plugin.OpenFileMenu = " + parent.CanOpenCloseFile.ToString() + ";");
                if (parent.CanSignFile)
                {
                    // LoadAxctrlPlug is emitted only when signing is allowed. It receives the
                    // key's two ':'-separated parts, so a key with no ':' throws here.
                    watermarkStr.Append("plugin.LoadAxctrlPlug(\"" + ePDFReaderKey.Split(new char[] { ':' })[0] + "\",\"" + ePDFReaderKey.Split(new char[] { ':' })[1] + "\");");
                }
                watermarkStr.Append("plugin.CloseFileMenu = " + parent.CanOpenCloseFile.ToString() + ";");
                watermarkStr.Append("plugin.SaveFileMenu = " + parent.CanOpenCloseFile.ToString() + ";");
                watermarkStr.Append("plugin.PrintMenu = " + parent.CanPrintFile.ToString() + ";");
                watermarkStr.Append("plugin.SignFileMenu = " + parent.CanSignFile.ToString() + ";");
                watermarkStr.Append("plugin.VerifyMenu = " + parent.CanSignFile.ToString() + ";");
                watermarkStr.Append("plugin.ShowMenu(true);");
                // Appends a literal backslash-r backslash-n followed by a quote, a parenthesis and
                // a semicolon, so the output ends as a closed quoted argument.
                watermarkStr.Append("\\r\\n\");");
                // The first Replace turns every double quote into a single quote, for example
                // LoadAxctrlPlug("a","b") becomes LoadAxctrlPlug('a','b'). The second Replace
                // turns any +\'<OBJECT back into +"<OBJECT.
                return watermarkStr.ToString().Replace("\"", "\'").Replace("+\\\'<OBJECT", "+\"<OBJECT");
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // Writes the page variable strFileHTML_Head, so that variable must be defined
                // before this statement runs.
                return "document.write(strFileHTML_Head);";
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                // Writes strFileHTML_End, which is the counterpart of OpenScript.
                return "document.write(strFileHTML_End);";
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // Calls Sign on the element whose id is ObjId, then returns false to cancel the
                // default action.
                return parent.ObjId + ".Sign();return false;";
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder funcscript = new System.Text.StringBuilder();
                funcscript.AppendLine("function " + parent.ID + ".onComplete(strId)");
                funcscript.AppendLine("{");
                // The menu items are set only when JS_OpenDoc returns a truthy value: items 0 to 4
                // are marked true and item 5 false.
                funcscript.AppendLine("if (" + parent.ID + ".JS_OpenDoc(strId))");
                funcscript.AppendLine("{");
                funcscript.AppendLine("" + parent.ID + ".JS_MarkMenuItem(0,true);");
                funcscript.AppendLine("" + parent.ID + ".JS_MarkMenuItem(1,true);");
                funcscript.AppendLine("" + parent.ID + ".JS_MarkMenuItem(2,true);");
                funcscript.AppendLine("" + parent.ID + ".JS_MarkMenuItem(3,true);");
                funcscript.AppendLine("" + parent.ID + ".JS_MarkMenuItem(4,true);");
                funcscript.AppendLine("" + parent.ID + ".JS_MarkMenuItem(5,false);");
                funcscript.AppendLine("}");
                funcscript.AppendLine("}");
                funcscript.AppendLine("function " + parent.ID + ".initPlugin()");
                funcscript.AppendLine("{");
                // Only the first object element on the page is examined. It becomes the global
                // as_ActiveXObj when its tags text starts with "epdfreader", compared in lower
                // case.
                funcscript.AppendLine("var objPlugins = document.getElementsByTagName(\"object\");");
                funcscript.AppendLine("if (objPlugins != null && objPlugins.length > 0)");
                funcscript.AppendLine("{");
                funcscript.AppendLine("if (objPlugins.tags != \"undefined\" && objPlugins(0).tags.toLowerCase().indexOf(\"epdfreader\") == 0)");
                funcscript.AppendLine("{");
                funcscript.AppendLine("as_ActiveXObj = objPlugins(0);");
                funcscript.AppendLine("}");
                funcscript.AppendLine("}");
                funcscript.AppendLine("}");
                funcscript.AppendLine("function " + parent.ID + ".beginInit()");
                // Unlike PDF4, beginInit here stops after clientInit and sets no reader
                // properties.
                funcscript.AppendLine("{");
                funcscript.AppendLine("" + parent.ID + ".appMode = 1;");
                funcscript.AppendLine("" + parent.ID + ".initPlugin();");
                funcscript.AppendLine("" + parent.ID + ".generAppInfo();");
                funcscript.AppendLine("" + parent.ID + ".clientInit();");
                funcscript.AppendLine("}");
                return funcscript.ToString();
            }








            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            /// <summary>
            /// Hosts an AxPDF control in a visible form at (-12000,-12000) and loads pdfPath with
            /// an empty second argument. It reads CheckSealNum and then closes the document. If
            /// LoadPDF or CheckSealNum throws, CloseCurrentDoc is skipped and the exception is
            /// rethrown, while the finally block still closes the form and disposes the control.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                AxPlugInLib.AxPDF ePDFReader = null;
                try
                {
                    form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                    form.AutoSize = true;
                    form.Location = new System.Drawing.Point(-12000, -12000);
                    form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                    form.ShowInTaskbar = false;
                    form.Visible = true;                    
                    ePDFReader = new AxPlugInLib.AxPDF();
                    ePDFReader.Dock = System.Windows.Forms.DockStyle.Bottom;
                    ePDFReader.Enabled = true;
                    ePDFReader.Location = new System.Drawing.Point(3, 3);
                    ePDFReader.Name = "ePDFReader";
                    ePDFReader.Size = new System.Drawing.Size(637, 550);
                    form.Controls.Add(ePDFReader);
                    ePDFReader.LoadPDF(pdfPath, "");
                    int sealCnt = ePDFReader.CheckSealNum(pdfPath);
                    ePDFReader.CloseCurrentDoc();
                    return sealCnt;
                }
                catch (System.Exception e)
                {
                    throw e;
                }
                finally 
                {
                    if (form != null)
                    {
                        form.Close();
                    }
                    ePDFReader.Dispose();
                }
            }

            /// <summary>
            /// inDict turns true at the first line that is exactly "&lt;&lt;" and never resets.
            /// From then on, any line starting with "/Type" and containing "/Sig" returns true: for
            /// example a "&lt;&lt;" line followed by "/Type /Sig" matches. A "&lt;&lt;" that shares
            /// its line with other text does not set the flag. Read errors give false.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool found = false;
                bool inDict = false;
                System.IO.StreamReader ms = null;
                try
                {
                    ms = new System.IO.StreamReader(PDFPath);
                    string rt;
                    while ((rt = ms.ReadLine()) != null)
                    {
                        if (rt == "<<")
                        {
                            inDict = true;
                        }
                        else if (inDict && rt.StartsWith("/Type"))
                        {
                            if (rt.Contains("/Sig"))
                            {
                                found = true;
                                break;
                            }
                        }
                    }
                    return found;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    if (ms != null)
                    {
                        ms.Close();
                    }
                    ms = null;
                }
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // Returns an empty string for any input. GetImgCnt below does not call it.
                return "";
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                // Returns 1 without querying any control.
                return 1;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Returns true without reading its arguments.
                return true;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Holds the same two entries as the PDF4 variant.
                return new Dictionary<string, string>() { { PDFDocPickName, ".pdfpdf" }, { PDFDLName, "示范区招标采购平台电子印章(*" + pdfch + ")" } };
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                // Gives an empty string for any license.
                return "";
            }
        }
    }
}
