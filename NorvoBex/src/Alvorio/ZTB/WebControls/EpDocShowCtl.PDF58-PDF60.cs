/*
 * Three nested document handlers produce the HTML and JavaScript a page uses to host a PDF viewer
 * object, and answer a few server-side questions about signatures in a PDF. Most script text comes
 * from StringTable entries, looked up by integer key and appended in array order. Many lines are
 * prefixed with the parent control's ID or ObjId, so each control instance on a page gets its own
 * names. PDF58 builds script and counts seals through a COM object reached by late binding. PDF59
 * builds the object tag, a permission setup script, and scans a PDF file for a signature marker.
 * PDF60 builds an object tag with another class ID.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Reflection;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        #region 访问 PDF
        public partial class PDF58 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Builds the script in four groups, one line per key. The first and third groups are
            /// appended as stored; the second and fourth are prefixed with parent.ID. Reordering
            /// the keys reorders the emitted lines.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                foreach (int key in new int[] { 4191174, 1836446, 3559556 })
                {
                    sb.AppendLine(StringTable.StringTable.GetString2(key));
                }
                foreach (int key in new int[] { 4195308, 4195462, 4195620, 4195726, 4195882, 4196038, 4196476, 4187180, 4196756, 4196854, 4196996, 4197078, 4197202, 4197360, 4197522, 4197668, 4197748, 4197888, 4197976, 4198130, 4198258, 4198394 })
                {
                    sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(key));
                }
                foreach (int key in new int[] { 4198672, 4199020, 4199518, 4200026, 4200552, 4201082, 4201516, 4202056, 4203212, 4203838, 4204718, 4205068 })
                {
                    sb.AppendLine(StringTable.StringTable.GetString2(key));
                }
                foreach (int key in new int[] { 4205316, 4206242, 4206804, 4206978, 3515220 })
                {
                    sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(key));
                }

                return sb.ToString();
            }
            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(4207148);
            }
            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(4207254);
            }
            /// <summary>
            /// Builds a JavaScript guard that returns early unless the load flag and the sign flag
            /// are both truthy. For ObjId "Ctl1" the result is "if(!Ctl1_FileLoaded ||
            /// !Ctl1SignParams.GetSignFlag()){return }".
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return "if(!" + parent.ObjId + "_FileLoaded || !" + parent.ObjId + "SignParams.GetSignFlag()){return }";
            }
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            /// <summary>
            /// Creates the COM class by CLSID and calls, by name, a method whose name comes from
            /// the string table. The path is passed as Base64 of its UTF-8 bytes, so "a.pdf"
            /// becomes "YS5wZGY=". The result is turned into text and parsed as an int. Any
            /// exception, such as an unregistered class, a null result or non-numeric text, makes
            /// the method return 0.
            /// </summary>
            public int GetSealCnt(string pdfPath)
            {
                object pdf = null;

                try
                {
                    Type objApiType = Type.GetTypeFromCLSID(new Guid("{036A0229-903F-4E15-81CD-5A96DC2884D5}"));

                    pdf = Activator.CreateInstance(objApiType);

                    string strPath = Convert.ToBase64String(Encoding.UTF8.GetBytes(pdfPath));

                    return Convert.ToInt32(pdf.GetType().InvokeMember(StringTable.StringTable.GetString2(4207614), BindingFlags.InvokeMethod, null, pdf, new object[] { strPath }).ToString());
                }
                catch (Exception)
                {
                    return 0;
                }
                finally
                {
                    pdf = null;
                }
            }

            public bool HasSeal(string PDFPath)
            {
                return false;
            }

            public string GetImgStr(int idx, string strLicenseKey)
            {
                return StringTable.StringTable.GetString2(81660);
            }

            public int GetImgCnt(string strLicenseKey)
            {
                return 0;
            }

            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return false;
            }

            /// <summary>
            /// The two keys are fixed text that callers must match exactly. The first holds a
            /// method name from the string table. SignNamespace is empty here but holds a namespace
            /// in PDF59.
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> oPDFSignInfo = new Dictionary<string, string>
                {
                    {"从DLL取信息的方法名",StringTable.StringTable.GetString2(4158292)},
                    {"SignNamespace",""}
                };

                return oPDFSignInfo;
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }

            /// <summary>
            /// Clears outputText, a field inherited from AbstractDoc.
            /// </summary>
            public PDF58() : base()
            {
                outputText = "";
            }
        }
        #endregion


        #region 访问 PDF
        public class PDF59 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Width and Height are concatenated through Unit.ToString, so a 600-pixel width
            /// becomes width=600px with no quotes. PDFTip goes inside the object element, where a
            /// browser shows it when the object cannot be created.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return "<object id=\"" + parent.ObjId + "\" classid=\"clsid:D10F0E42-74B5-4258-841C-37694B0BC546\" codebase=\"HebcaPdfLib.cab#version=2.0.0.57\" width=" + Width + " height=" + Height + ">" +
                       "<param name=\"Visible\" value=\"-1\">" +
                       parent.PDFTip +
                       "</object>";
            }
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();

                // Each appended fragment ends with ";" so the permission assignments form separate
                // JavaScript statements. The bool values print as "true" or "false" in lower case.
                sb.Append(StringTable.StringTable.GetString2(4207778) + parent.CanOpenCloseFile.ToString().ToLowerInvariant() + ";");
                sb.Append(StringTable.StringTable.GetString2(4207836) + parent.CanPrintFile.ToString().ToLowerInvariant() + ";");
                // This key and the next two all take their value from CanSignFile, so that one
                // flag controls three signing settings.
                sb.Append(StringTable.StringTable.GetString2(4207894) + parent.CanSignFile.ToString().ToLowerInvariant() + ";");
                sb.Append(StringTable.StringTable.GetString2(4207954) + parent.CanSignFile.ToString().ToLowerInvariant() + ";");
                sb.Append(StringTable.StringTable.GetString2(4208014) + parent.CanSignFile.ToString().ToLowerInvariant() + ";");
                // This last fragment gets no ";" added, so any terminator must come from the
                // stored text.
                sb.Append(StringTable.StringTable.GetString2(4208074));
                // Any "CaOffice_doc" or "CaOffice_xls" token in the assembled text is replaced
                // with the literal false.
                return sb.ToString().Replace("CaOffice_doc", "false").Replace("CaOffice_xls", "false");
            }

            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(4208136);
            }
            public override string CloseScript()
            {
                // Closes the script block whose opening text comes from OpenScript.
                return "</script>";
            }
            public string SignEvent(EpDocShowCtl parent)
            {
                // Same guard as PDF58's, but it reads FileLoaded and Signer.HasSignFg as
                // properties of the object itself.
                return "if(!" + parent.ObjId + ".FileLoaded || !" + parent.ObjId + ".Signer.HasSignFg){return }";
            }
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // Every line gets the parent.ID prefix. The last key, 3515220, also ends PDF58's
                // fourth group, so both handlers emit the same closing line.
                foreach (int key in new int[] { 3737426, 3737574, 4208330, 4208478, 4208638, 4208892, 4209162, 4209346, 4209636, 4209936, 4210080, 4210220, 3808464, 4210368, 3515220 })
                {
                    sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(key));
                }
                return sb.ToString();
            }
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            public int GetSealCnt(string pdfPath)
            {
                return 0;
            }

            /// <summary>
            /// Reads the file as text, line by line, and stops at the first line containing
            /// "/Type/Sig", the PDF marker for a signature dictionary. The match is on that exact
            /// text, with no space inside it. A missing or unreadable file makes the method return
            /// false instead of throwing.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                bool founded = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string line;
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (line.Contains("/Type/Sig"))
                        {
                            founded = true;
                            break;
                        }
                    }
                    return founded;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Runs on the success path and on the failure path, so the file handle is
                    // closed either way.
                    if (sr != null)
                    {
                        sr.Close();
                        sr = null;
                    }
                }
            }

            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }

            public int GetImgCnt(string strLicenseKey)
            {
                return 1;
            }

            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }

            public Dictionary<string, string> T_PDFSignInfo()
            {
                // The namespace given here is returned to callers together with the string-table
                // method name.
                Dictionary<string, string> oPDFSignInfo = new Dictionary<string, string>
                {
                    {"从DLL取信息的方法名",StringTable.StringTable.GetString2(3748896)},
                    {"SignNamespace","Alvorio.HotelRegister"}
                };

                return oPDFSignInfo;
            }
        }
        #endregion

        #region 访问 PDF

        public partial class PDF60 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Public and false by default, so callers may set it after construction; the three
            /// private fields start as null or false.
            /// </summary>
            public bool IsHtml5 = false;
            private bool signVerified;
            private string sealStatusText;
            private string licenseKey;

            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // Same markup shape as PDF59's CreateObjScript, differing only in the class ID and
                // the codebase archive.
                return "<object id=\"" + parent.ObjId + "\" classid=\"clsid:B21F48A9-2A51-477e-94E2-08C82E9A15F5\" codebase=\"HebcaPdfLibV3.cab#version=3.0.0.31\" width=" + Width + " height=" + Height + ">" +
                       "<param name=\"Visible\" value=\"-1\">" +
                       parent.PDFTip +
                       "</object>";
            }
        }

        #endregion
    }
}
