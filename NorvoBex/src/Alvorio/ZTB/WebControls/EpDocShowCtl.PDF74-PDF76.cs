/*
 * Three document variants nested in EpDocShowCtl build the HTML and JavaScript text that the
 * parent control writes into the page for an embedded viewer OBJECT. PDF75 and PDF76 supply the
 * OBJECT tag, an init script, Open/Close calls and a Sign() event block. PDF74 supplies its own
 * Sign() block and sign info, plus checks on disk for a fixed marker in a file. Every method reads
 * its settings from the parent passed in (ObjId, ID, Navigator, BZTCodeParam, PDFTip and the Can*
 * permission flags) or returns constants, and builds a fresh string on each call. None of these
 * classes keeps fields, so call order among them does not matter.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Alvorio.ZTB.WebControls;
using Alvorio.ZTB.WebControls;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : System.Web.UI.WebControls.WebControl
    {
        public partial class PDF74 : AbstractDoc, IPdf
        {
            #pragma warning disable 1591

            /// <summary>
            /// Builds a script block bound to the Sign() event of the page object whose id is
            /// parent.ObjId. The text between the three ObjId insertions comes from StringTable, so
            /// it differs from the literal handler that PDF75 and PDF76 emit.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return "<SCRIPT LANGUAGE=\"JavaScript\" FOR=\"" + parent.ObjId + "\" EVENT=\"Sign()\">\r\nvar ReturnVal = " + parent.ObjId + StringTable.StringTable.GetString2(3701106) + parent.ObjId + StringTable.StringTable.GetString2(4363338) + parent.ObjId + StringTable.StringTable.GetString2(4363480);
            }



            /// <summary>
            /// Returns a new empty builder on every call, so callers that append to it start from
            /// nothing.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }



            /// <summary>
            /// Every call throws a plain Exception, whatever path is passed.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                throw new Exception();
            }



            /// <summary>
            /// Scans the file as text, line by line, and returns true at the first line that
            /// contains the fixed marker. A file with no such line returns false after a full read.
            /// Any exception, such as a missing or locked file, also returns false, so callers
            /// cannot tell an unreadable file from an unmarked one.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool sealFound = false;

                StreamReader sr = null;
                try
                { 
                    sr = new StreamReader(PDFPath);
                    string line;

                    // ReadLine returns null at end of file, which ends the loop. The marker must
                    // lie within one line; text split by a line break does not match.
                    while ((line = sr.ReadLine()) != null)  
                    {
                        if (line.Contains("PGLvPGltYWdlIHByaW50PSJ0cnVlIiBwYWludD0idHJ1ZSI"))
                        {
                            // Stops at the first hit, so a file holding the marker in its first
                            // line costs one read only.
                            sealFound = true; break;
                        }
                    }

                    return sealFound;

                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Runs after the return inside the try or the catch, so the file handle is
                    // released on every path, including a constructor failure where sr is still
                    // null.
                    if (sr != null)
                        sr.Close();
                    sr = null;
                }            
            }

            /// <summary>
            /// Returns an empty string for any index or key.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }


            /// <summary>
            /// Reports one image regardless of the key, while GetImgStr yields empty text for it.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                return 1;
            }


            /// <summary>
            /// Accepts any path, PIN and key and always returns true.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }


            /// <summary>
            /// Returns the id and classid that callers place on the signing OBJECT; the id here is
            /// "EbDoc", not the "EpDoc" of PDF75.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> retDict = new Dictionary<string, string>();
                retDict["ObjValue_id"] = "EbDoc";
                retDict["ObjValue_classid"] = "clsid:DE739886-72CB-40FF-A943-6F95CDF3AC48";
                return retDict;
            }


            /// <summary>
            /// Returns an empty string for any license value.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
			#pragma warning restore 1591
        }
        /// <summary>
        /// Drives the viewer through the object named EpDoc, with permission flags from the parent
        /// written into the init script.
        /// </summary>
        public class PDF75 : AbstractDoc, IPdf
        {
            #pragma warning disable 1591

            /// <summary>
            /// Navigator holds a JSON object. When its "Safari" entry contains "safari" in any
            /// case, the tag gets the first classid; otherwise the default one. Example:
            /// {"Safari":"Mozilla/5.0 ... Safari/605.1"} matches, and a Unit width of 600px gives
            /// width=600px in the tag. A Navigator without a "Safari" key makes the indexer throw
            /// KeyNotFoundException. An empty Navigator skips parsing and uses the default.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                if (parent.Navigator != "") { 
                    
                    Dictionary<string, string> T = JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.Navigator);
                    string safariStr = T["Safari"];
                    if (!string.IsNullOrEmpty(safariStr) && safariStr.ToLower().Contains("safari"))
                    {
                        return "<OBJECT  id=\"" + parent.ObjId + "\" classid=\"clsid:238F6F83-B8B4-11CF-8771-00A024541EE3\" width=" + Width.ToString() + " height=" + Height.ToString() + "></OBJECT>";
                    }
                }
                return "<OBJECT  id=\"" + parent.ObjId + "\" classid=\"clsid:AF92947F-8862-418d-863A-B10151C1CB3D\" width=" + Width.ToString() + " height=" + Height.ToString() + "></OBJECT>";
            }

       
            /// <summary>
            /// With BZTCodeParam set, the JSON must carry the keys Id, Check, GongSi and
            /// SeriesNumber, or the indexer throws. Their values are written between double quotes
            /// as they stand. Without it, fixed table text is used instead. Both branches then
            /// share the same tail.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder strScript = new StringBuilder();
                if (parent.BZTCodeParam != "")
                {

                    Dictionary<string, string> T = JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    string IdStr = T["Id"];
                    string Check = T["Check"];
                    string GongSi = T["GongSi"];
                    string SeriesNumber = T["SeriesNumber"];
                    // Reads the same "Id" entry as IdStr, so KeyCode and UserCode receive the same
                    // value.
                    string Id = T["Id"];
                    strScript.Append("EpDoc.KeyCode = \"" + IdStr + "\";\n");
                    strScript.Append("EpDoc.UserCompany = \"" + GongSi + "\";\n");
                    strScript.Append("EpDoc.CertUniqueID = \"" + SeriesNumber + "\";\n");
                    strScript.Append("EpDoc.SignAlgFlag = \"" + Check + "\";\n");
                    strScript.Append("EpDoc.UserCode = \"" + Id + "\";\n");
                    // MarkMode is the inverse of CanSignFile. Lowercasing turns bool's
                    // "True"/"False" into the JavaScript literals true/false; with CanSignFile
                    // false, this emits EpDoc.MarkMode=true;.
                    strScript.Append("EpDoc.MarkMode=" + (!parent.CanSignFile ? true.ToString().ToLower() : false.ToString().ToLower()) + ";\n");
                    strScript.Append("EpDoc.SetParaValue(\"HXSyncThreads\", 1);\r\n");
                }
                else {
                    strScript.Append("EpDoc.SetParaValue(\"HXSyncThreads\", 1);\r\n");
                    strScript.Append("EpDoc.MarkMode=" + (!parent.CanSignFile ? true.ToString().ToLower() : false.ToString().ToLower()) + ";\n");
                    strScript.Append(StringTable.StringTable.GetString2(4253008));
                    strScript.Append(StringTable.StringTable.GetString2(4365980));
                }

                strScript.Append(StringTable.StringTable.GetString2(4268126));
                strScript.Append(StringTable.StringTable.GetString2(4366070));
                strScript.Append(StringTable.StringTable.GetString2(4366138));
                // The open/close flag is inverted, so CanOpenCloseFile true emits false between
                // the two table fragments.
                strScript.Append(StringTable.StringTable.GetString2(4253342) + (!parent.CanOpenCloseFile ? true.ToString().ToLower() : false.ToString().ToLower()) + StringTable.StringTable.GetString2(2479720));
                // NoPrint is the inverse of CanPrintFile: printing allowed gives NoPrint=false.
                strScript.Append("EpDoc.NoPrint=" + (parent.CanPrintFile ? false.ToString().ToLower() : true.ToString().ToLower()) + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(4253516));
                strScript.Append(StringTable.StringTable.GetString2(4253598));
                // Exactly one of two table fragments is added, chosen by CanRemarkFile.
                if (!parent.CanRemarkFile)
                {
                    strScript.Append(StringTable.StringTable.GetString2(4253680));
                }
                else
                {
                    strScript.Append(StringTable.StringTable.GetString2(4253764));
                }

                // Runs on the whole assembled text after all appends, so any "<OBJECT" inside the
                // table fragments gets the EpDoc id and classid. Every CRLF directly before a
                // closing SCRIPT tag is removed.
                return strScript.ToString().Replace("<OBJECT", "<OBJECT id=\"EpDoc\" classid=\"clsid:AF92947F-8862-418d-863A-B10151C1CB3D\"").Replace("\r\n</SCRIPT>", "</SCRIPT>");
            }

      
            /// <summary>
            /// Every line starts with parent.ID, the control's server ID, rather than ObjId, and
            /// AppendLine ends each with Environment.NewLine. The first line passes the page
            /// variable EbDocType to SetDocType.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder strScript = new StringBuilder();
                strScript.AppendLine(parent.ID + ".SetDocType(EbDocType);");
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4366208));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4366380));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4254658));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4254898));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4255678));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4256612));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4256774));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4256954));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4257140));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4258044));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4258212));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4258412));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4258556));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4258734));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4258920));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4259086));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(3514862));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4259252));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4260676));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(4260826));
                strScript.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));
                return strScript.ToString();
            }
			
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // Calls the viewer through the "callfromjavascript" function name; PDF76 uses
                // "callfromjscript" instead.
                return "EpDoc.Document.Function(\"callfromjavascript\",\"Open()\")";
            }
			
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return "EpDoc.Document.Function(\"callfromjavascript\",\"Close()\")";
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // Runs when the object raises Sign(). It asks the document for "beforesign" and
                // calls SignCallBack only when the returned string is non-empty, so an empty reply
                // cancels the callback.
                return "<SCRIPT LANGUAGE=\"JavaScript\" FOR=\"" + parent.ObjId + "\" EVENT=\"Sign()\">\r\nvar ReturnVal = " + parent.ObjId + ".Document.Function(\"beforesign\",\"\");\r\nif (ReturnVal.length>0){\r\nSignCallBack(ReturnVal);\r\n}\r\n</SCRIPT>";
            }

            /// <summary>
            /// Returns a new empty builder on every call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }


            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // The id and classid match the EpDoc object named in InitScript's replacement and
                // the default tag in CreateObjScript; the same classid literal appears in all
                // three places in this class.
                Dictionary<string, string> retDict = new Dictionary<string, string>();
                retDict["ObjValue_id"] = "EpDoc";
                retDict["ObjValue_classid"] = "clsid:AF92947F-8862-418d-863A-B10151C1CB3D";
                return retDict;
            }


            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string for any license value.
                return "";
            }
			#pragma warning restore 1591
        }
        public partial class PDF76 : AbstractDoc, IPdf
        {
            #pragma warning disable 1591


            /// <summary>
            /// The PDFTip text sits inside the OBJECT element. Under HTML rules, a browser shows
            /// that content only when it cannot render the object.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return "<OBJECT  id=\"" + parent.ObjId + "\" classid=\"clsid:AF92947F-8862-418d-863A-B10151C1CB3D\" width=" + Width.ToString() + " height=" + Height.ToString() + ">" + parent.PDFTip + "</OBJECT>";
            }


            /// <summary>
            /// Starts by setting FormatCapability to -1. Each permission flag is then appended
            /// after a StringTable prefix as bool.ToString() output, "True" or "False", with no
            /// inversion. CanOpenCloseFile feeds four lines, CanSignFile five and CanRemarkFile
            /// four.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder strScript = new StringBuilder();
                strScript.Append("EpDoc.SetParaValue(\"FormatCapability\", -1);\r\n");
                strScript.Append(StringTable.StringTable.GetString2(3553586) + parent.CanOpenCloseFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3553638) + parent.CanOpenCloseFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3804874) + parent.CanOpenCloseFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3804926) + parent.CanOpenCloseFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3553756) + parent.CanPrintFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3804978) + parent.CanSignFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3553808) + parent.CanSignFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3805032) + parent.CanSignFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3805086) + parent.CanSignFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3805140) + parent.CanSignFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3553970));
                strScript.Append(StringTable.StringTable.GetString2(3554200) + parent.CanRemarkFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3805194) + parent.CanRemarkFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3805248) + parent.CanRemarkFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(3805302) + parent.CanRemarkFile.ToString() + ";\n");
                strScript.Append(StringTable.StringTable.GetString2(4390216));
                // Applied to the full text, as in PDF75, so any OBJECT tag in the table fragments
                // gets the EpDoc id and classid.
                return strScript.ToString().Replace("<OBJECT", "<OBJECT id=\"EpDoc\" classid=\"clsid:AF92947F-8862-418d-863A-B10151C1CB3D\"").Replace("\r\n</SCRIPT>", "</SCRIPT>");
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // Uses the "callfromjscript" function name, unlike PDF75's "callfromjavascript".
                return "EpDoc.Document.Function(\"callfromjscript\",\"Open()\")";
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return "EpDoc.Document.Function(\"callfromjscript\",\"Close()\")";
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // Emits the same beforesign handler as PDF75: SignCallBack runs only when the
                // document returns a non-empty string.
                return "<SCRIPT LANGUAGE=\"JavaScript\" FOR=\"" + parent.ObjId + "\" EVENT=\"Sign()\">\r\nvar ReturnVal = " + parent.ObjId + ".Document.Function(\"beforesign\",\"\");\r\nif (ReturnVal.length>0){\r\nSignCallBack(ReturnVal);\r\n}\r\n</SCRIPT>";
            }
			#pragma warning restore 1591
        }
    }
}
