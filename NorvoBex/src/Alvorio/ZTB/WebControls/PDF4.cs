/*
 * Supplies the PDF4 variant of the document viewer for the enclosing EpDocShowCtl. On the client
 * side, FunctionScript emits JavaScript functions whose names are prefixed with the parent's ID,
 * and SignEvent emits an inline click handler. On the server side, HasSeal scans the PDF's text
 * lines for a signature type marker. GetImgCnt counts the "ImgData" pieces that GetImgStr reads
 * from an AxHWPostil control hosted on an off-screen form. GetSealCnt, SignCheck, GetQZEndTime and
 * CreateJSObject return fixed values without reading their arguments.
 */
using System;
using System.Text;
using System.Collections.Generic;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        public partial class PDF4 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Emits three functions: onComplete, initPlugin and beginInit. In beginInit the order
            /// is appMode, initPlugin, generAppInfo and clientInit, then the reader properties,
            /// comment and mark settings, installClient and process, with
            /// belveLioReader.launchTimer called between these steps.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder funcscript = new System.Text.StringBuilder();
                funcscript.AppendLine("function " + parent.ID + ".onComplete(strId)");
                funcscript.AppendLine("{");
                // onComplete restarts the reader timer before it opens the document whose id the
                // callback receives.
                funcscript.AppendLine("" + parent.ID + ".belveLioReader.launchTimer();");
                funcscript.AppendLine("" + parent.ID + ".JS_OpenDoc(strId);");
                funcscript.AppendLine("}");
                funcscript.AppendLine("function " + parent.ID + ".initPlugin()");
                funcscript.AppendLine("{");
                // initPlugin has an empty body in this variant, but beginInit still calls it so
                // the call sequence matches the other variants.
                funcscript.AppendLine("}");
                funcscript.AppendLine("function " + parent.ID + ".beginInit()");
                funcscript.AppendLine("{");
                funcscript.AppendLine("" + parent.ID + ".appMode = 1;");
                funcscript.AppendLine("" + parent.ID + ".initPlugin();");
                funcscript.AppendLine("" + parent.ID + ".generAppInfo();");
                funcscript.AppendLine("" + parent.ID + ".clientInit();");
                funcscript.AppendLine("" + parent.ID + ".belveLioReader.bOnlyRead = true;");
                funcscript.AppendLine("" + parent.ID + ".belveLioReader.launchTimer();");
                // These two use Append rather than AppendLine, so the updateView, controlBar and
                // calledJS calls end up on one output line. They stay separate statements because
                // each ends with a semicolon.
                funcscript.Append("" + parent.ID + ".belveLioReader.setProperty(\"updateView\",\"0\");");
                funcscript.Append("" + parent.ID + ".belveLioReader.setProperty(\"controlBar\", \"1\");");
                funcscript.AppendLine("" + parent.ID + ".belveLioReader.setProperty(\"calledJS\", \"1\");");
                funcscript.AppendLine("" + parent.ID + ".setCommentMode(2);");
                funcscript.AppendLine("" + parent.ID + ".selectText();");
                funcscript.AppendLine("" + parent.ID + ".showComment();");
                funcscript.AppendLine("" + parent.ID + ".setShowMarkFlag(false,false);");
                funcscript.AppendLine("" + parent.ID + ".belveLioReader.launchTimer();");
                funcscript.AppendLine("" + parent.ID + ".installClient();");
                funcscript.AppendLine("" + parent.ID + ".process();");
                funcscript.AppendLine("" + parent.ID + ".belveLioReader.launchTimer();");
                funcscript.AppendLine("}");
                return funcscript.ToString();
            }


            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            /// <summary>
            /// Uses parent.ObjId rather than parent.ID. The trailing "return false;" cancels the
            /// element's default action when this string is used as an inline event handler.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return "" + parent.ObjId + ".belveLioReader.postilBakSealSign();" + "" + parent.ObjId + ".belveLioReader.postilShowDigsWindow(0,1,1);return false;";
            }



            /// <summary>
            /// Returns 1 for any path; the file is never opened.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                return 1;
            }

            /// <summary>
            /// Reads the file as text, one line at a time, and returns true at the first line
            /// containing "Type /Sig" or "Type/Sig". The marker has to fall within a single line as
            /// split by ReadLine. Any exception, such as a missing file, yields false, and the
            /// finally block closes the reader on every path.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool found = false;
                System.IO.StreamReader reader = null;
                try
                {
                    reader = new System.IO.StreamReader(PDFPath);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Contains("Type /Sig") || line.Contains("Type/Sig"))
                        {
                            found = true;
                            break;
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
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    reader = null;
                }
            }

            /// <summary>
            /// Hosts the control in a borderless form that is Visible but placed at (-22000,-22000)
            /// and kept out of the taskbar. idx and strLicenseKey are not used. Any failure is
            /// replaced by an exception with a fixed message, and the form is closed and disposed
            /// in every case.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                form.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                form.AutoSize = true;
                form.Location = new System.Drawing.Point(-22000, -22000);
                form.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                form.ShowInTaskbar = false;
                form.Visible = true;
                try
                {
                    AxHWPOSTILLib.AxHWPostil postil = new AxHWPOSTILLib.AxHWPostil();
                    form.Controls.Add(postil);
                    // Asks the control for get_pageHasSignatures with page argument 0 and returns
                    // the result as text.
                    return postil.GetValueEx("ePDFReader.get_pageHasSignatures", 0, "", 0, "").ToString();
                }
                catch (System.Exception)
                {
                    throw new System.Exception("没有安装hwpostil签章控件，请使用ie模式");
                }
                finally
                {
                    form.Close();
                    form.Dispose();
                }
            }

            /// <summary>
            /// A null or empty result gives 0. Otherwise the count is the number of pieces left
            /// after splitting on "ImgData": for example "aImgDatabImgDatac" gives 3, and text
            /// without "ImgData" gives 1. Any exception, including the one GetImgStr throws,
            /// returns 1.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                try
                {
                    string retVal = GetImgStr(0, strLicenseKey);
                    if (string.IsNullOrEmpty(retVal))
                    {
                        return 0;
                    }
                    return System.Text.RegularExpressions.Regex.Split(retVal, "ImgData").Length;
                }
                catch
                {
                    return 1;
                }
            }

            /// <summary>
            /// Returns true without reading the path, PIN or license key.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }

            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // The two keys are the PDFDocPickName and PDFDLName members. The second value
                // embeds pdfch in a fixed label.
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
