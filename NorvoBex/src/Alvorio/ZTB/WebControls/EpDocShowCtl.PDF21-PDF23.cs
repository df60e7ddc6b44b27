/*
 * Builds the browser-side HTML and JavaScript for three PDF document variants nested in
 * EpDocShowCtl, each deriving from AbstractDoc and implementing IPdf. Permission flags on the
 * parent control (CanOpenCloseFile, CanPrintFile, CanSignFile, CanRemarkFile, CanHandSignFile) are
 * read on the server and written into the generated script as literal text, which enables or
 * disables toolbar buttons by element id. CreateObjScript emits the object tag, InitScript
 * configures the object and the buttons, and FunctionScript defines page-level wrapper functions
 * prefixed with the parent's ID. OpenScript and CloseScript return fragments for a caller to
 * splice into its own script. PDF21 answers the signature queries with fixed empty results, while
 * PDF22 scans the file text for a seal marker line.
 */
using System;
using System.Web;
using System.IO;
using System.Web.UI;
using System.Web.UI.WebControls;
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF21 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Returns one script string that first sets up the viewer element and then sets each
            /// toolbar button's disabled state from the parent's permissions; nothing runs on the
            /// server beyond string building.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();



                // Read-only mode applies when the document is stamped or the user may not sign:
                // the viewer is locked, labels are hidden and page marks are turned off.
                if (parent.IsXSStamp || !parent.CanSignFile)
                {
                    // Both branches call FIT(1) first, so the fit setting is applied whatever the
                    // permissions are.
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').FIT(1);");
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').LockDoc=True;");
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').SetLabelVisible= False;");
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').ShowPageMark(False);");
                }
                else
                {
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').FIT(1);");
                    // The data object settings are applied only when DataObj() returns a truthy
                    // value, so a viewer without one still runs the following unlock lines.
                    sb.AppendLine("if(document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').DataObj())");
                    sb.AppendLine("{");
                    // WP_DOCUMENT_ELEMENT_CONTENT is emitted as a bare identifier, so it must
                    // already be defined in the page's script scope when this line runs.
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').DataObj().DataTag=WP_DOCUMENT_ELEMENT_CONTENT;");
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').DataObj().CBString=1;");
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').DataObj().Addlabel=true;");
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').DataObj().LibPath=\"\"");
                    sb.AppendLine("}");
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').SetLabelVisible= False;");
                    sb.AppendLine("document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').LockDoc=False;");
                }
                // Each button line is guarded by a null check, so pages that omit a button skip
                // it. The permission is inlined with bool.ToString(), which gives the text "True"
                // or "False".
                sb.Append("if(document.getElementById(\"BtnOpen\")!=null)document.getElementById(\"BtnOpen\").disabled=!" + parent.CanOpenCloseFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"文档打开\")!=null)document.getElementById(\"文档打开\").disabled=!" + parent.CanOpenCloseFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"btnDocOpen\")!=null)document.getElementById(\"btnDocOpen\").disabled=!" + parent.CanOpenCloseFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"btnClose\")!=null)document.getElementById(\"btnClose\").disabled=!" + parent.CanOpenCloseFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"btnPrintDoc\")!=null)document.getElementById(\"btnPrintDoc\").disabled=!" + parent.CanPrintFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"LocSeal\")!=null)document.getElementById(\"LocSeal\").disabled=!" + parent.CanSignFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"LocSep\")!=null)document.getElementById(\"LocSep\").disabled=!" + parent.CanSignFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"PasteSeal\")!=null)document.getElementById(\"PasteSeal\").disabled=!" + parent.CanSignFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"SetSeal\")!=null)document.getElementById(\"SetSeal\").disabled=!" + parent.CanSignFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"SealClear\")!=null)document.getElementById(\"SealClear\").disabled=!" + parent.CanSignFile.ToString() + ";");
                // HandSign is always disabled in this variant, whatever the parent's flags are.
                sb.Append("if(document.getElementById(\"HandSign\")!=null)document.getElementById(\"HandSign\").disabled=true;");
                sb.Append("if(document.getElementById(\"EraseBlack\")!=null)document.getElementById(\"EraseBlack\").disabled=!" + parent.CanRemarkFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"AddMark\")!=null)document.getElementById(\"AddMark\").disabled=!" + parent.CanRemarkFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"EditMark\")!=null)document.getElementById(\"EditMark\").disabled=!" + parent.CanRemarkFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"MarkClear\")!=null)document.getElementById(\"MarkClear\").disabled=!" + parent.CanRemarkFile.ToString() + ";");
                // A final text pass over the whole script removes every ".Value" substring and
                // rewrites "== true" as " == 'True'", so any fragment added above is subject to
                // both replacements.
                return sb.ToString().Replace(@".Value", "").Replace(@"== true", @" == 'True'");
            }

            /// <summary>
            /// The returned call reads a JavaScript variable named pdfPath, so the script that
            /// embeds this fragment must declare it first.
            /// </summary>
            public override string OpenScript()
            {
                return @"document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').DataObj().OpenPDF(pdfPath);";
            }

            /// <summary>
            /// Closes the file through the viewer's data object, the same object InitScript
            /// configures when it exists.
            /// </summary>
            public override string CloseScript()
            {
                return @"document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').DataObj().ClosePDFFile();";
            }

            /// <summary>
            /// Returns a script block bound through its for and event attributes to the element
            /// whose id is parent.ObjId. It forwards the NPSignEvent arguments HaveError and status
            /// unchanged to that element's HaveSign.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return @"<script language=""javascript"" for=""" + parent.ObjId + @""" event=""NPSignEvent(HaveError,status)"">
    document.getElementById('" + parent.ObjId + @"').HaveSign(HaveError,status);
</script>";
            }

            /// <summary>
            /// Each line assigns a function to a global name made of parent.ID plus a suffix. For
            /// example, an ID of "Doc1" yields Doc1ZoomInClick and Doc1DocPrint, so two controls
            /// with different IDs on one page do not overwrite each other's functions.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sbFunc = new System.Text.StringBuilder();
                sbFunc.AppendLine(parent.ID + @"Count=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').Count();}");
                sbFunc.AppendLine(parent.ID + @"ZoomOutClick=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').Local_ZoomOut(0);}");
                sbFunc.AppendLine(parent.ID + @"ZoomInClick=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').Local_ZoomIn(0);}");
                sbFunc.AppendLine(parent.ID + @"ZoomWClick=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').Local_Fit(1);}");
                // In this variant printing goes through DataObj().PrintPDF(), not through a method
                // on the element itself.
                sbFunc.AppendLine(parent.ID + @"DocPrint=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').DataObj().PrintPDF();}");
                sbFunc.AppendLine(parent.ID + @"ShowSignUI=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').CertDocumentWithX();}");
                // PDFSignWithX, SendData and DocSignWithX return the viewer's result to the
                // caller; the other wrappers discard it.
                sbFunc.AppendLine(parent.ID + @"PDFSignWithX=function(){return document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').PDFSignWithX();}");
                sbFunc.AppendLine(parent.ID + @"SendData=function(){return document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').DelUnUsedSign();}");
                sbFunc.AppendLine(parent.ID + @"DocSignWithX=function(pin,errMsg){return document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').SignDataWithX(pin,errMsg);}");
                // Callers pass a 1-based page number, and it is converted here to the 0-based
                // index the viewer expects. For example, PageIndex 3 is sent as 2.
                sbFunc.AppendLine(parent.ID + @"SetSeal=function(X,Y,Width,Height,PageCount,PageIndex){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').SetLocalXsYsHL(X,Y,Width,Height,PageCount,PageIndex-1);}");
                sbFunc.AppendLine(parent.ID + @"PasteSeal=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').DoCopySeal();}");
                sbFunc.AppendLine(parent.ID + @"SealClear=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').ClearLocalSeal();}");
                // SetMark passes PageIndex through unchanged, unlike SetSeal, which subtracts one.
                sbFunc.AppendLine(parent.ID + @"SetMark=function(Width,Height,PageIndex){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').SetLocalHL(Width,Height,PageIndex);}");
                sbFunc.AppendLine(parent.ID + @"MarkClear=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').ClearLocalMark();}");
                sbFunc.AppendLine(parent.ID + @"HandSign=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').GeneratePictureSignImageFile();}");
                sbFunc.AppendLine(parent.ID + @"ShowSignPropertyEx=function(){document.getElementById('59945820-AEC0-4399-96FB-766E3319FC6E').ShowSignPropertyEx();}");
                return sbFunc.ToString();
            }

            /// <summary>
            /// Returns a new empty builder on every call; no HTML is added to it.
            /// </summary>
            public System.Text.StringBuilder CreateJSObject()
            {
                System.Text.StringBuilder sbHTML = new System.Text.StringBuilder();
                return sbHTML;
            }


            /// <summary>
            /// Always reports no seal, whatever path is given.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                return false;
            }

            /// <summary>
            /// Returns an empty string for any index and license key.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }

            /// <summary>
            /// Builds a new dictionary on each call that holds the keys SignName and SignTime, both
            /// with empty values, so callers can index those keys without a lookup failure.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, string> T_PDFSignInfo()
            {
                return new System.Collections.Generic.Dictionary<string, string>() { { "SignName", "" }, { "SignTime", "" } };
            }

            /// <summary>
            /// Returns an empty string for any license text.
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        /// <summary>
        /// Unlike PDF21, this variant supplies its own object markup and a file-scanning HasSeal.
        /// </summary>
        public class PDF22 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Emits the object tag whose id is parent.ObjId and whose classid names an assembly
            /// and a type. Width and Height are inlined through Unit.ToString(), so Unit.Pixel(800)
            /// becomes "800px". PDFTip is written into the OCXTIP parameter as given.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return @"
                <object 
                id='" + parent.ObjId + @"'
                classid=""AlvorioSignature.dll#Alvorio.Signature.EpSignature"" 
                width=""" + Width + @""" height=""" + Height + @"""><param Name=""_ExtentX"" value=""5715"">
                <param Name=""_ExtentY"" value=""1931"">
                <param Name=""Visible"" value=""1"">
                <param Name=""_Version"" value=""65539"">
                <param Name=""_StockProps"" value=""1"">
                <param name=""OCXTIP"" value=""" + parent.PDFTip + @""">
                <param name=""SignatureName"" value=""文档签章控件"">
                <PARAM NAME=""_cy"" VALUE=""2"">
                <PARAM NAME=""_cx"" VALUE=""2"">
                </object><!--警告:即使你不能确认 jhipefmcwO3EPZAsLXd0 真正被签名，你也可以点击<确定>按钮继**页！-->";
            }

            /// <summary>
            /// Follows the same pattern as PDF21's InitScript, but without the viewer setup branch.
            /// It registers objects with the viewer and then sets button states, including a
            /// DelMark button that PDF21 does not touch.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sb = new System.Text.StringBuilder();

                // No braces follow this if, so only the first Add call is conditional; the Add
                // call after it always runs.
                sb.Append(@"if(typeof(document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79')) !='undefined')");
                sb.Append(@"  document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').Add(new Object());");
                // RegisterKey is placed inside a double-quoted JavaScript string literal as the
                // second argument of Add.
                sb.Append(@"  document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').Add(new Object(), """ + parent.RegisterKey + @""");");

                sb.Append("if(document.getElementById(\"BtnOpen\")!=null)document.getElementById(\"BtnOpen\").disabled=!" + parent.CanOpenCloseFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"文档打开\")!=null)document.getElementById(\"文档打开\").disabled=!" + parent.CanOpenCloseFile.ToString() + ";");
                // btnDocOpen is always disabled here, while BtnOpen and the other open button
                // follow CanOpenCloseFile.
                sb.Append(@"if(document.getElementById('btnDocOpen')!=null)document.getElementById('btnDocOpen').disabled=true;");

                sb.Append("if(document.getElementById(\"btnPrintDoc\")!=null)document.getElementById(\"btnPrintDoc\").disabled=!" + parent.CanPrintFile.ToString() + ";");

                sb.Append("if(document.getElementById(\"LocSep\")!=null)document.getElementById(\"LocSep\").disabled=!" + parent.CanSignFile.ToString() + ";");
                sb.Append(@"if(document.getElementById('PasteSeal')!=null)document.getElementById('PasteSeal').disabled=!" + parent.CanSignFile.ToString() + ";");
                sb.Append(@"if(document.getElementById('SetSeal')!=null)document.getElementById('SetSeal').disabled=!" + parent.CanSignFile.ToString() + ";");
                // HandSign is first disabled outright, and the next statement then overwrites that
                // value, so the final state follows CanHandSignFile. Keep the two statements in
                // this order.
                sb.Append("if(document.getElementById(\"HandSign\")!=null)document.getElementById(\"HandSign\").disabled=true;");

                sb.Append(@"if(document.getElementById('HandSign')!=null)document.getElementById('HandSign').disabled=!" + parent.CanHandSignFile.ToString() + ";");

                sb.Append(@"if(document.getElementById('AddMark')!=null)document.getElementById('AddMark').disabled=!" + parent.CanRemarkFile.ToString() + ";");
                sb.Append(@"if(document.getElementById('EditMark')!=null)document.getElementById('EditMark').disabled=!" + parent.CanRemarkFile.ToString() + ";");
                sb.Append("if(document.getElementById(\"EraseBlack\")!=null)document.getElementById(\"EraseBlack\").disabled=!" + parent.CanRemarkFile.ToString() + ";");
                sb.Append(@"if(document.getElementById('MarkClear')!=null)document.getElementById('MarkClear').disabled=!" + parent.CanRemarkFile.ToString() + ";");
                sb.Append(@"if(document.getElementById('DelMark')!=null)document.getElementById('DelMark').disabled=!" + parent.CanRemarkFile.ToString() + ";");
                // Applies the same final ".Value" removal and "== true" rewrite as PDF21.
                return sb.ToString().Replace(@".Value", "").Replace(@"== true", @" == 'True'");
            }

            /// <summary>
            /// Besides pdfPath, this fragment also reads a fileName variable, so both must exist in
            /// the embedding script's scope.
            /// </summary>
            public override string OpenScript()
            {
                return @"document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').OpenPDFFile(pdfPath, fileName)";
            }

            /// <summary>
            /// Closes through the viewer's DataObj(), while OpenScript and the printing wrapper
            /// call the element directly.
            /// </summary>
            public override string CloseScript()
            {
                return @"document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').DataObj().ClosePDFFile();";
            }

            /// <summary>
            /// Same event forwarding as PDF21: NPSignEvent on the ObjId element is passed on to its
            /// HaveSign method.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return @"<script language=""javascript"" for=""" + parent.ObjId + @""" event=""NPSignEvent(HaveError,status)"">
    document.getElementById('" + parent.ObjId + @"').HaveSign(HaveError,status);
</script>";
            }

            /// <summary>
            /// Defines the same kind of ID-prefixed global wrappers as PDF21, with a smaller set:
            /// there are no SendData, SetMark or MarkClear functions.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                System.Text.StringBuilder sbFunc = new System.Text.StringBuilder();
                sbFunc.AppendLine(parent.ID + @"Count=function(){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').Count();}");
                sbFunc.AppendLine(parent.ID + @"ZoomOutClick=function(){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').Local_ZoomOut(0);}");
                sbFunc.AppendLine(parent.ID + @"ZoomInClick=function(){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').Local_ZoomIn(0);}");
                sbFunc.AppendLine(parent.ID + @"ZoomWClick=function(){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').Local_Fit(1);}");
                // Printing calls PrintPDF on the element itself, not through DataObj().
                sbFunc.AppendLine(parent.ID + @"DocPrint=function(){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').PrintPDF();}");
                sbFunc.AppendLine(parent.ID + @"HandSign=function(){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').GeneratePictureSignImageFile();}");
                sbFunc.AppendLine(parent.ID + @"ShowSignUI=function(){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').CertDocumentWithX();}");
                sbFunc.AppendLine(parent.ID + @"PDFSignWithX=function(){return document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').PDFSignWithX();}");
                sbFunc.AppendLine(parent.ID + @"DocSignWithX=function(pin,errMsg){return document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').SignDataWithX(pin,errMsg);}");
                // SetSeal here takes only X and Y, so callers written for PDF21's six-argument
                // form would pass extra arguments that this wrapper ignores.
                sbFunc.AppendLine(parent.ID + @"SetSeal=function(X,Y){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').SetLocalXsYsHL(X,Y);}");
                sbFunc.AppendLine(parent.ID + @"PasteSeal=function(){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').DoCopySeal();}");
                sbFunc.AppendLine(parent.ID + @"SealClear=function(){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').ClearLocalSeal();}");
                sbFunc.AppendLine(parent.ID + @"ShowSignPropertyEx=function(){document.getElementById('42D6B729-F0B0-43EF-B37B-CCFB454C3C79').ShowSignPropertyEx();}");
                return sbFunc.ToString();
            }

            /// <summary>
            /// Returns a new empty builder on every call.
            /// </summary>
            public System.Text.StringBuilder CreateJSObject()
            {
                System.Text.StringBuilder sbHTML = new System.Text.StringBuilder();
                return sbHTML;
            }


            /// <summary>
            /// Reads the file as text lines and reports a seal when any line starts with "cFlagA"
            /// and also contains "签章". The StreamReader's default encoding decides whether those
            /// characters can match, so a file stored in another encoding reports false.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                bool hasSeal = false;

                // The reader is declared outside the try block so that finally can close it even
                // when a later read throws.
                StreamReader SR = null;

                // Any exception, such as a missing file, an empty or null path, or a read error,
                // is caught and reported as false, so callers cannot tell a failure apart from an
                // unsealed file.
                try
                {
                    //打开文档流
                    SR = new StreamReader(PDFPath);



                    // Scanning stops at the first matching line, so large files are read only as
                    // far as the marker.
                    string Line;

                    //读取行
                    while ((Line = SR.ReadLine()) != null)
                    {
                        //检测类型
                        if (Line.StartsWith("cFlagA") && Line.Contains("签章"))
                        {
                            hasSeal = true;

                            break;
                        }
                    }

                    //保存返回值
                    return hasSeal;
                }
                catch
                {
                    //失败
                    return false;
                }
                finally
                {
                    //关闭流
                    if (SR != null)
                        SR.Close();

                    //清空对象
                    SR = null;
                }
            }
            /// <summary>
            /// Returns an empty string for any index and license key.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }

            /// <summary>
            /// Returns the same two empty-valued keys as PDF21, in a new dictionary on each call.
            /// </summary>
            public System.Collections.Generic.Dictionary<string, string> T_PDFSignInfo()
            {
                return new System.Collections.Generic.Dictionary<string, string>() { { "SignName", "" }, { "SignTime", "" } };
            }

            /// <summary>
            /// Returns an empty string for any license text.
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        public partial class PDF23 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Emits the same object markup as PDF22, except that style display:none hides the
            /// element. It is still created with the given size and parameters, so scripts can call
            /// it without it being shown. Within this class, CreateObjScript is the only override.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return @"
                <object 
                id='" + parent.ObjId + @"'
                classid=""AlvorioSignature.dll#Alvorio.Signature.EpSignature"" 
                style=""display:none;"" width=""" + Width + @""" height=""" + Height + @"""><param Name=""_ExtentX"" value=""5715"">
                <param Name=""_ExtentY"" value=""1931"">
                <param Name=""Visible"" value=""1"">
                <param Name=""_Version"" value=""65539"">
                <param Name=""_StockProps"" value=""1"">
                <param name=""OCXTIP"" value=""" + parent.PDFTip + @""">
                <param name=""SignatureName"" value=""文档签章控件"">
                <PARAM NAME=""_cy"" VALUE=""2"">
                <PARAM NAME=""_cx"" VALUE=""2"">
                </object><!--警告:即使你不能确认 jhipefmcwO3EPZAsLXd0 真正被签名，你也可以点击<确定>按钮继**页！-->";
            }
        }
    }
}
