/*
 * Generates browser script and markup for three PDF viewer variants nested in the EpDocShowCtl web
 * control, and for PDF48 and PDF49 also does seal work on the server. PDF48 and PDF50 turn the
 * control's permission flags and app settings into calls on a page-level pdfreader_pPDFReader
 * object. PDF48 also emits a block of JavaScript functions named after the control's ID, and its
 * SignEvent script points the reader's sign hooks at two of those functions, so the function
 * script must be on the page first. PDF48's C# members count and detect seals, read stamp images
 * through COM and test-sign a file in a hidden ActiveX host. PDF49 returns fixed values and signs
 * by launching a custom URI, and PDF50 adds the object tag and a verify URL.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.UI.WebControls;
using System.Windows.Forms;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF48 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Builds one line of script that configures the reader from the parent's flags:
            /// open/close, print and sign visibility, the delete-all-seals switch, notes and
            /// licensing. It then hides the element whose id is the control ID plus "PDF".
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                if (parent.CanOpenCloseFile)
                {
                    sb.Append("pdfreader_pPDFReader.OpenCloseFileControlVisible(true);");
                }
                else
                {
                    sb.Append("pdfreader_pPDFReader.OpenCloseFileControlVisible(false);");
                }
                // The bool values are written in lower case so the script receives the JavaScript
                // literals true and false.
                sb.Append("pdfreader_pPDFReader.PrintFileVisible(" + parent.CanPrintFile.ToString().ToLowerInvariant() + ");");
                // SignFileVisible receives the flag directly, while the delete-all call below uses
                // its inverse.
                sb.Append("pdfreader_pPDFReader.SignFileVisible(" + parent.CanSignFile.ToString().ToLowerInvariant() + ");");
                // Delete-all-seals is disabled exactly when signing is allowed, so with
                // CanSignFile true the user can add seals but not remove them all at once.
                if (parent.CanSignFile)
                {
                    sb.Append("pdfreader_pPDFReader.DelAllSealEnable(false);");
                }
                else
                {
                    sb.Append("pdfreader_pPDFReader.DelAllSealEnable(true);");
                }
                // With remarks forbidden, notes are disabled; with remarks allowed a different
                // call, CommentVisible(true), is made instead, so NoteEnable is never set to true
                // here.
                if (!parent.CanRemarkFile)
                {
                    sb.Append("pdfreader_pPDFReader.NoteEnable(false);");
                }
                else
                {
                    sb.Append("pdfreader_pPDFReader.CommentVisible(true);");
                }
                // The license key is read from app settings on every call and kept in sealCache;
                // when the setting is missing or empty, none of the three licensing lines is
                // emitted.
                sealCache = ConfigurationManager.AppSettings["HebcaLicenseKey"];
                if (!string.IsNullOrEmpty(sealCache))
                {
                    sb.Append("pdfreader_pPDFReader.LicenseKey = \"" + sealCache + "\";");
                    sb.Append("pdfreader_pPDFReader.IsWebPDF = true;");
                    sb.Append("pdfreader_pPDFReader.LicenseKeyWebSignVerify = true;");
                }
                // For a control ID of doc1 this hides the element with id doc1PDF.
                sb.Append("document.getElementById(\"" + parent.ID + "PDF\").style.display = 'none';");
                // Removes every [CLRF] marker and turns the quoted placeholder "#{DLBM}" into the
                // bare identifier dlbm, so the script refers to a page variable of that name
                // rather than a string.
                return sb.ToString().Replace("[CLRF]", string.Empty).Replace("\"#{DLBM}\"", "dlbm");
            }
            /// <summary>
            /// Returns JavaScript that defines global functions prefixed with the control ID; with
            /// an ID of doc1 it defines doc1, doc1_PrintFile, doc1_OpenLocalFile and so on.
            /// SignEvent below refers to doc1_SignEvent and doc1_SignCheck by these names.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // The function named exactly like the control ID only clicks the element whose id
                // is the control ID plus "CheckSealStatus".
                sb.AppendLine(parent.ID + "=function(){");
                sb.AppendLine("          document.getElementById(\"" + parent.ID + "CheckSealStatus\").click();");
                sb.AppendLine("}");
                // _PrintFile is emitted with an empty body.
                sb.AppendLine(parent.ID + "_PrintFile=function(){");
                sb.AppendLine("   }");
                sb.AppendLine(parent.ID + "_OpenLocalFile=function(){");
                // Backslashes are doubled so that a Windows path survives as a JavaScript string
                // literal; the OpenScript method further down does the same.
                sb.AppendLine("				pdfreader_pPDFReader.WebOpenLocalFile(\"" + parent.FilePath.Replace(@"\", @"\\") + "\");");
                sb.AppendLine("   }");
                sb.AppendLine(parent.ID + "_OpenPDFFile=function(filePath){");
                sb.AppendLine("                pdfreader_pPDFReader.WebOpenLocalFile(filePath);");
                sb.AppendLine("   }");
                sb.AppendLine(parent.ID + "_ClosePDFFile=function(){");
                sb.AppendLine("                pdfreader_pPDFReader.WebClosePDFFile();");
                sb.AppendLine("   }");
                // The sign handler shows the control's iframe and container, stretches the mask
                // over the whole document, raises it to a high z-index, removes the document key
                // handlers and returns the string '0'.
                sb.AppendLine(parent.ID + "_SignEvent=function(index, flag,iframeid){");
                sb.AppendLine("                $(\"#" + parent.ObjId + "Iframe\").show();");
                sb.AppendLine("                $(\"#" + parent.ObjId + "pdfContainerDiv .pdfShowContainer\").addClass(\"show\");"); 
                sb.AppendLine("                $(\"#" + parent.ObjId + "mask_sign\").css(\"height\",$(document).height());");
                sb.AppendLine("                $(\"#" + parent.ObjId + "mask_sign\").css(\"width\",$(document).width());");
                sb.AppendLine("                $(\"#" + parent.ObjId + "mask_sign\").css(\"z-index\",555547);");
                sb.AppendLine("                $(\"#" + parent.ObjId + "mask_sign\").show();");
                // Each unbind sits in its own try, so a failure in one still lets the other and
                // the return run.
                sb.AppendLine("                try{$(document).unbind('keydown'); }catch(e){}");
                sb.AppendLine("                try{$(document).unbind('keypress'); }catch(e){}");
                sb.AppendLine("                return '0';");
                sb.AppendLine("   }");
                // _CreateJSObject returns an empty string, matching CreateJSObject on the server,
                // which returns an empty builder.
                sb.AppendLine(parent.ID + "_CreateJSObject=function(){");
                sb.AppendLine("                return \"\";");
                sb.AppendLine("		}");
                // The bodies from here to _GetQZEndTime carry the text of the C# members
                // GetSealCnt, HasSeal, GetImgStr, GetImgCnt, SignCheck, T_PDFSignInfo and
                // GetQZEndTime below, emitted as script functions.
                sb.AppendLine(parent.ID + "_GetSealCnt=function(pdfPath){");
                sb.AppendLine("                var ret=0;");
                sb.AppendLine("                try {        ");
                sb.AppendLine("                        var dllPath=System.Reflection.Assembly.GetExecutingAssembly().Location;");
                sb.AppendLine("			                  dllPath=dllPath.Substring(0,dllPath.LastIndexOf(\"\\\\\"));");
                sb.AppendLine("			                  if(string.IsNullOrEmpty(dllPath))");
                sb.AppendLine("			                  {       ");
                sb.AppendLine("				                  dllPath=System.Windows.Forms.Application.StartupPath;");
                sb.AppendLine("			                  }");
                sb.AppendLine("			 ");
                sb.AppendLine("                        var t = System.Reflection.Assembly.LoadFile(dllPath + \"\\\\NorvoBexCertVerify.DLL\").GetType(\"NorvoBex.CertVerify\");");
                sb.AppendLine("                        var type = t.GetMethod(\"PDFVerifySeal\", new Type[] { typeof(string), typeof(byte[]), typeof(bool) });");
                sb.AppendLine("                        var t1 = type.Invoke(null, new object[] { pdfPath, null, true });      ");
                sb.AppendLine("                        ret = (t1.GetType().InvokeMember(\"Count\"");
                sb.AppendLine("                        , System.Reflection.BindingFlags.InvokeMethod, null, t1, null) == null ? 0 : ((List<System.Security.Cryptography.X509Certificates.X509Certificate>)t1.GetType()");
                sb.AppendLine("                        .InvokeMember(\"Count\", System.Reflection.BindingFlags.InvokeMethod, null, t1, null)).Count);");
                sb.AppendLine("                } catch (Exception ex) {throw ex;}finally{ if(t1!=null) t1.GetType().InvokeMember(\"free\"");
                sb.AppendLine("                        , System.Reflection.BindingFlags.InvokeMethod, null, t1, null);}  return ret;");
                sb.AppendLine("    }");
                sb.AppendLine(parent.ID + "_HasSeal=function(PDFPath){");
                sb.AppendLine("                var result = false;");
                sb.AppendLine("			sr = new System.IO.StreamReader(PDFPath);");
                sb.AppendLine("			while ((str = sr.ReadLine()) != null)");
                sb.AppendLine("			{");
                sb.AppendLine("				if(str.Contains(\"/CAInfoObject\")){      ");
                sb.AppendLine("					result = true;");
                sb.AppendLine("					break;");
                sb.AppendLine("				}");
                sb.AppendLine("          } ");
                sb.AppendLine("			return false;                 ");
                sb.AppendLine("    }");
                sb.AppendLine(parent.ID + "_GetImgStr=function(idx,strLicenseKey){");
                sb.AppendLine("            try");
                sb.AppendLine("            {");
                sb.AppendLine("                var unityObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid(\"9D4D164C-B0F4-420F-B534-AFCC6322ED6A\")));");
                sb.AppendLine("                if(unityObject!=null)");
                sb.AppendLine("                {");
                sb.AppendLine("                    return unityObject.GetType().InvokeMember(\"GetStamp\", System.Reflection.BindingFlags.InvokeMethod, null, unityObject, null).ToString()+\",\";");
                sb.AppendLine("                }");
                sb.AppendLine("            }  catch (Exception ex){}");
                sb.AppendLine("            return \"\";");
                sb.AppendLine("    }");
                sb.AppendLine(parent.ID + "_GetImgCnt=function(strLicenseKey){");
                sb.AppendLine("        var ImgStr=" + parent.ID + "_GetImgStr(0,strLicenseKey);");
                sb.AppendLine("        if(ImgStr.length>10){");
                sb.AppendLine("          return Regex.Split(ImgStr,\",\").Length-1;");
                sb.AppendLine("        }");
                sb.AppendLine("        return 0;");
                sb.AppendLine("  }");
                sb.AppendLine(parent.ID + "_SignCheck=function(pdfPath,pin, LicenseKey) {           ");
                sb.AppendLine("            var f=new System.Windows.Forms.Form();");
                sb.AppendLine("         		f.FormBorderStyle = FormBorderStyle.None;");
                sb.AppendLine("         		f.AutoSize = true;");
                sb.AppendLine("         		f.Location = new Point(-12000, -12000);");
                sb.AppendLine("         		f.StartPosition = FormStartPosition.Manual;");
                sb.AppendLine("         		f.ShowInTaskbar = false;");
                sb.AppendLine("         		f.Visible = true;");
                sb.AppendLine("			try{");
                sb.AppendLine("				var AxPDFReader = new AxiWebPDF.AxPDFReader();");
                sb.AppendLine("				AxPDFReader.Dock = DockStyle.Fill;");
                sb.AppendLine("				AxPDFReader.Enabled = true;");
                sb.AppendLine("				AxPDFReader.Location = new Point(0, 0);");
                sb.AppendLine("				AxPDFReader.Name = \"pef\";");
                sb.AppendLine("				f.Controls.Add(AxPDFReader);	");
                sb.AppendLine("				var iRet=AxPDFReader.WebOpenLocalFile(pdfPath);");
                sb.AppendLine("                if(iRet==1) ");
                sb.AppendLine("                {               ");
                sb.AppendLine("				   iRet=AxPDFReader.CreateSignature(0,pin,1,0,\"\",\"\");");
                sb.AppendLine("				   if(iRet!=0){    return false;}");
                sb.AppendLine("                   if(AxPDFReader.SignatureCount() > 0) ");
                sb.AppendLine("                    { ");
                sb.AppendLine("                       return true; ");
                sb.AppendLine("			        } ");
                sb.AppendLine("                    return false; ");
                sb.AppendLine("                } ");
                sb.AppendLine("                return false; ");
                sb.AppendLine("            ");
                sb.AppendLine("             } ");
                sb.AppendLine("             catch (Exception e) ");
                sb.AppendLine("             {e.StackTrace.ToString();}");
                sb.AppendLine("            return false; ");
                sb.AppendLine("        } ");
                // Unlike the C# T_PDFSignInfo, which leaves SignDate empty, this script version
                // fills SignDate with a formatted current time.
                sb.AppendLine(parent.ID + "_T_PDFSignInfo=function(){ ");
                sb.AppendLine("var tempResult = { };");
                sb.AppendLine("tempResult.SignDNName = \"\";");
                sb.AppendLine("tempResult.SignDate = System.Runtime.Serialization.Json.DateTimeFormat(true, null).FormatDateTime(DateTime.Now);");
                sb.AppendLine("return tempResult; ");
                sb.AppendLine("}");
                sb.AppendLine(parent.ID + "_GetQZEndTime=function(strLic){");
                sb.AppendLine("                return  \"\";");
                sb.AppendLine("        }");
                return sb.ToString();
            }
            /// <summary>
            /// Reads the file path from the instance's parent member rather than a parameter;
            /// C:\docs\a.pdf is emitted as C:\\docs\\a.pdf inside the string.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return "pdfreader_pPDFReader.WebOpenLocalFile(\"" + this.parent.FilePath.Replace(@"\", @"\\") + "\");";
            }
            /// <summary>
            /// Emits the close call on the same page object that the init script configured.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return "pdfreader_pPDFReader.WebClosePDFFile();";
            }
            /// <summary>
            /// Attaches the generated ID_SignEvent and ID_SignCheck functions to the reader's
            /// OnSign and OnBeforeSign hooks, so the FunctionScript output must already be defined
            /// when this runs. It also gives the control's int_iframe element the tglmark toggle.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return "pdfreader_pPDFReader.OnSign=" + parent.ID + "_SignEvent;" +
                    "pdfreader_pPDFReader.OnBeforeSign=" + parent.ID + "_SignCheck;" +
                                      "document.getElementById(\"int_iframe" + parent.ObjId + "\").setAttribute(\"data-toggle\",\"tglmark\");";
            }
            /// <summary>
            /// Returns a new empty builder on each call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }
            /// <summary>
            /// Counts seals by loading the verifier assembly from this assembly's folder and
            /// invoking its static PDFVerifySeal(string, byte[], bool) with the path, a null byte
            /// array and true. The count is then read from the result through late binding.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                object verifyResult = null;
                int sealCount = 0;
                try
                {
                    string dllPath = this.GetType().Assembly.Location;
                    // The path is cut before its last backslash, so C:\app\bin\X.dll becomes
                    // C:\app\bin; when that leaves nothing, the Windows Forms startup path is used
                    // instead.
                    dllPath = dllPath.Substring(0, dllPath.LastIndexOf(@"\"));
			                  if(string.IsNullOrEmpty(dllPath))
			                  {
				                  dllPath= System.Windows.Forms.Application.StartupPath;
			                  }
			 
                    // The verifier is found by file name in that folder; if the file or the type
                    // is absent, the resulting exception reaches the catch and is thrown on to the
                    // caller.
                    var verifierType = Assembly.LoadFile(dllPath + @"\NorvoBexCertVerify.DLL").GetType("NorvoBex.CertVerify");
                    var verifySealMethod = verifierType.GetMethod("PDFVerifySeal", new Type[] { typeof(string), typeof(byte[]), typeof(bool) });
                    verifyResult = verifySealMethod.Invoke(null, new object[] { pdfPath, null, true });
                    // Count is invoked as a method on the result, its return value is cast to a
                    // list of certificates, and that list's Count becomes the seal count; a failed
                    // cast also propagates to the caller.
                    sealCount =  ((List<X509Certificate>)verifyResult.GetType().InvokeMember("Count",
                                   BindingFlags.InvokeMethod, null, verifyResult, null)).Count;
                }
                catch (Exception ex) { throw ex; }
                finally
                {
                    // "free" is invoked in finally so the verifier's result object is released on
                    // both the success and the exception path; it is skipped when PDFVerifySeal
                    // itself threw and verifyResult stayed null.
                    if (verifyResult != null) verifyResult.GetType().InvokeMember("free",
                                     BindingFlags.InvokeMethod, null, verifyResult, null);
                }
                return sealCount;
            }
            /// <summary>
            /// Treats a file as sealed when any line of its text contains /CAInfoObject, stopping
            /// at the first match. A missing or unreadable file, or any other exception, yields
            /// false instead of an error.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool result = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    String str;
                    // ReadLine splits the text at line breaks, so the marker is found only when it
                    // lies within a single line.
                    while ((str = sr.ReadLine()) != null)
                    {
                        if (str.Contains("/CAInfoObject"))
                        {
                            result = true;
                            break;
                        }
                    }
                    return result;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // The reader is closed on every path, including the returns inside try and
                    // catch.
                    if (sr != null) sr.Close();
                    sr = null;
                }
            }
            /// <summary>
            /// Creates the COM class registered under the given CLSID, calls its parameterless
            /// GetStamp method and returns the result with a trailing comma. Any failure, including
            /// a missing registration or a null stamp, returns an empty string.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx,string strLicenseKey)
            {
                try
                {
                    Object unityObject = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("9D4D164C-B0F4-420F-B534-AFCC6322ED6A")));
                    if(unityObject!=null)
                    {
                        // The appended comma leaves a separator after the last entry, which
                        // GetImgCnt accounts for when it subtracts one.
                        return unityObject.GetType().InvokeMember("GetStamp", System.Reflection.BindingFlags.InvokeMethod, null, unityObject, null).ToString()+",";
                    }
                }
                catch(Exception){return "";}

                return "";
            }
            /// <summary>
            /// Counts stamp entries in the GetImgStr result, and a result of ten characters or
            /// fewer counts as none. For "stampA,stampB," (14 characters) the split yields stampA,
            /// stampB and an empty last part, giving 3 - 1 = 2.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                string imgStr = GetImgStr(0, strLicenseKey);
                if(imgStr.Length>10)
                {
                  return  Regex.Split(imgStr, ",").Length - 1;
                }

                return 0;
            }
            /// <summary>
            /// Test-signs a file with the given PIN by hosting the reader control in a borderless
            /// form placed far off-screen and kept out of the taskbar. It returns true only when
            /// the file opens, CreateSignature returns 0 and the control then reports at least one
            /// signature.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                Form f = new Form();
                f.FormBorderStyle = FormBorderStyle.None;
                f.AutoSize = true;
                f.Location = new Point(-12000, -12000);
                f.StartPosition = FormStartPosition.Manual;
                f.ShowInTaskbar = false;
                f.Visible = true;
                try
                {
                    AxiWebPDF.AxPDFReader pdfreader = new AxiWebPDF.AxPDFReader();
                    pdfreader.Dock = DockStyle.Fill;
                    pdfreader.Enabled = true;
                    pdfreader.Location = new Point(0, 0);
                    pdfreader.Name = "pef";
                    f.Controls.Add(pdfreader);

                    // A return of 1 is treated as a successful open; any other value returns false
                    // without trying to sign.
                    long iRet = pdfreader.WebOpenLocalFile(pdfPath);

                    if (iRet == 1)
                    {
                        // Every argument except the PIN is fixed here, and LicenseKey is not
                        // passed to the control.
                        iRet = pdfreader.CreateSignature(0, pin, 1, 0, "", "");

                        if (iRet != 0)
                        {
                            return false;
                        }


                        if (pdfreader.SignatureCount() > 0)
                        {
                            return true;
                        }

                        return false;
                    }

                    return false;

                }
                catch (Exception ex)
                {
                    // Any exception from creating the control, opening the file or signing becomes
                    // a false result.
                    ex.StackTrace.ToString();
                    return false;
                }
                finally
                {
                    // Disposing the form also disposes the reader control it contains, on every
                    // return path.
                    f.Dispose();
                }
            }
            /// <summary>
            /// Returns both keys with empty values.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> r = new Dictionary<string, string>();
                r.Add("SignDNName", "");
                r.Add("SignDate", "");

                return r;
            }
            /// <summary>
            /// Returns an empty string for any license value.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }
        /// <summary>
        /// Variant with no embedded viewer: its script members return empty strings, its seal
        /// queries return fixed answers, and signing is handed to an external client through a
        /// custom URI.
        /// </summary>
        public class PDF49 : AbstractDoc, IPdf
        {
            /// <summary>
            /// No object tag is produced, so the page gets no viewer element from this class.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent,Unit Width,Unit Height)
            {
                return "";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                // Applying the placeholder replacements to an empty builder still yields an empty
                // string.
                return new StringBuilder().ToString().Replace("[CLRF]", string.Empty).Replace("\"#{DLBM}\"", "dlbm");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return  "";
            }
            /// <summary>
            /// Builds a request naming HandSelfSignData with the input and output paths and a stamp
            /// position of 0,0, encodes it and opens it as a custom-scheme URI.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SignPdf(string pdfpath, string pdfoutpath)
            {
                // Backslashes become %5C here and colons become @ below, so C:\in.pdf ends up as
                // C@%5Cin.pdf inside the request.
                pdfpath = pdfpath.Replace(@"\", "%5C");
                pdfoutpath = pdfoutpath.Replace(@"\", "%5C");

                string methodname = "HandSelfSignData";
                string parms = methodname + "?PDFpath=" + pdfpath + "&outpdfPath=" + pdfoutpath + "&stampx=0&stampy=0";

                // The colon replacement runs before the scheme prefix is added, so the only colon
                // left in the final URI is the one after the scheme name.
                parms = parms.Replace(":", "@");
                // The whole request is UTF-8 encoded and then Base64 encoded, so the client
                // receives a single token after the scheme.
                parms = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(parms));

                parms = "HebAlvorioSignClient:" + parms;

                // Process.Start is given a "HebAlvorioSignClient:" URI, so it depends on that
                // protocol being registered on the machine and returns without waiting for signing
                // to finish.
                System.Diagnostics.Process.Start(parms);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return "";
            }
            /// <summary>
            /// Only sets toggle attributes on the control's ext_iframe and ext_iframeColse
            /// elements; no reader hooks are attached here.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return " document.getElementById(\"ext_iframe" + parent.ObjId + "\").setAttribute(\"data-toggle\",\"tglmark\");" +
                                      "document.getElementById(\"ext_iframeColse" + parent.ObjId + "\").setAttribute(\"data-toggle\",\"tglmarkColse\");";
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                return new StringBuilder().ToString();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }
            /// <summary>
            /// GetSealCnt, HasSeal, GetImgCnt and SignCheck in this class return the fixed values
            /// 1, true, 1 and true whatever their arguments.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                return 1;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                try
                {
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return string.Empty;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                return 1;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> r = new Dictionary<string, string>();
                r.Add("SignDNName","");
                r.Add("SignDate","");
                return r;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }
        public partial class PDF50 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Last license key read by InitScript; overwritten on every call.
            /// </summary>
            private string _licenseKey;
            /// <summary>
            /// Last verify URL read from app settings by InitScript; overwritten on every call.
            /// </summary>
            private string cachedLabel;
            /// <summary>
            /// Returns an object tag whose id is ObjId plus "pdfreader", with the reader's class
            /// id, the given size and the parent's PDFTip as download location; Unit.ToString gives
            /// values such as 800px or 100%. The tag is followed by a closing div, so the caller's
            /// markup must have opened that div.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent,Unit Width,Unit Height)
            {
                return "<object id='" + parent.ObjId + "pdfreader' classid=\"clsid:18D574F9-8E87-4941-8B53-EC1CA8501785\" width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() +
                  "\" codebase=\"" + parent.PDFTip + "\"></object></div>";
            }
            /// <summary>
            /// Configures the reader like PDF48's InitScript, and additionally sets a verify URL
            /// when one is configured.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // Unlike PDF48, the open/close flag is written directly as a lower-case literal,
                // producing the same call with true or false.
                sb.Append("pdfreader_pPDFReader.OpenCloseFileControlVisible(" + parent.CanOpenCloseFile.ToString().ToLowerInvariant() + ");");
                sb.Append("pdfreader_pPDFReader.PrintFileVisible(" + parent.CanPrintFile.ToString().ToLowerInvariant() + ");");   
                sb.Append("pdfreader_pPDFReader.SignFileVisible(" + parent.CanSignFile.ToString().ToLowerInvariant() + ");");
                

                // In this class the delete-all switch follows CanDelSignFile and is turned on when
                // deleting is permitted; this differs from PDF48, where it follows
                // CanSignFile.
                if (!parent.CanDelSignFile)
                {
                    sb.Append("pdfreader_pPDFReader.DelAllSealEnable(false);");
                }
                else {
                    sb.Append("pdfreader_pPDFReader.DelAllSealEnable(true);");                
                }

                if (!parent.CanRemarkFile)
                {
                    sb.Append("pdfreader_pPDFReader.NoteEnable(false);");
                }
                else
                {
                    sb.Append("pdfreader_pPDFReader.CommentVisible(true);");
                }

                   
                _licenseKey = ConfigurationManager.AppSettings["HebcaLicenseKey"];
                if (!string.IsNullOrEmpty(_licenseKey))
                {
                    sb.Append("pdfreader_pPDFReader.LicenseKey = \"" + _licenseKey + "\";");
                    sb.Append("pdfreader_pPDFReader.IsWebPDF = true;");
                    sb.Append("pdfreader_pPDFReader.LicenseKeyWebSignVerify = true;");
                }
                // An empty or missing verify-URL setting leaves VerifyURL unset on the reader.
                cachedLabel = ConfigurationManager.AppSettings["HebVerifyURL"];
                if (!string.IsNullOrEmpty(cachedLabel))
                {
                    sb.Append("pdfreader_pPDFReader.VerifyURL = \"" + cachedLabel + "\";");
                }

                
                // Same placeholder removal and replacement as in PDF48's InitScript.
                return sb.ToString().Replace("[CLRF]", string.Empty).Replace("\"#{DLBM}\"", "dlbm");
            }
        }
    }
}
