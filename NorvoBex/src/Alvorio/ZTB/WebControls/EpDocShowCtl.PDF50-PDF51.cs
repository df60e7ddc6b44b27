/*
 * Produces the browser-side script text for two PDF viewer variants nested in the page control,
 * plus server-side PDF and signature helpers for one of them. PDF50 and PDF51 both derive from
 * AbstractDoc and implement IPdf. Their script methods build strings from table entries and the
 * parent control's ID, ObjId, size, tip, register key and permission flags. PDF50 also inspects
 * PDF files for seals by text scan or by a reflection-loaded assembly, collects signature images
 * from ActiveX or COM sources, and attempts a signature through a hosted reader control. The
 * helpers share no state: each call creates its own objects and disposes or closes them before
 * returning.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Drawing;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text.RegularExpressions;
using System.Reflection;
using System.IO;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        public partial class PDF50 : AbstractDoc, IPdf
        {
            #region IDocShow 成员

            /// <summary>
            /// Sets both fields to empty strings rather than leaving them null.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public PDF50()
            {
                qW6LCbAnrcT = "";
                cachedLabel = "";
            }

            /// <summary>
            /// Emits 25 lines, each starting with parent.ID, so two controls on one page produce
            /// distinct text. The output order follows the call order below, and every line ends
            /// with a newline.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3516366));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3758996));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3517028));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3517186));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3750574));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3751332));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3518646));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3518958));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3519116));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3759952));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3752870));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3519280));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3519458));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3519580));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3519736));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3519900));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3520044));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3514862));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3753016));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4158304));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3755868));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3520344));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3520188));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4158444));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));
                return builder.ToString();
            }
            /// <summary>
            /// Returns a fixed call statement that does not depend on the parent control, unlike
            /// PDF51's table-built version.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                return "h47G63up9KxKLR93cNu();";
            }
            /// <summary>
            /// Fixed call statement, paired with OpenScript and independent of the parent.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return "GFOKf7HRwAYmXK0Blty();";
            }

            /// <summary>
            /// Builds a script function named from parent.ObjId. Its body first calls AddRemark on
            /// that object, then places the remark horizontally at the page body width minus the
            /// helper object's Left, at vertical 200. For example, a width of 1200 and a Left of
            /// 300 give 900.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                return @"function " + parent.ObjId + @"::SignEvent(Signature){
" + parent.ObjId + @".AddRemark();
jarrLMmWa3ii3RwpPWw.RemarkPosition((document.body).clientWidth-jarrLMmWa3ii3RwpPWw.Left, 200,true);
}";
            }

            /// <summary>
            /// Returns a new, empty builder, so this variant adds no object script.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public StringBuilder CreateJSObject()
            {
                StringBuilder builder = new StringBuilder();
                return builder;
            }
            /// <summary>
            /// 盖章的数量
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {

                // Declared dynamic and outside the try, so the finally block can close whatever
                // document the reflection call returned even when counting fails.
                dynamic adjustDoc = null;
                int sealCnt = 0;
                try
                {
                    //定义加载DLl路径
                    string dllPath = GetType().Assembly.Location;
                    //获取当前位置
                    dllPath = dllPath.Substring(0, dllPath.LastIndexOf(@"\"));
                    // The folder is the prefix before the last backslash of this assembly's
                    // location; if that prefix is empty, the application's startup folder is used
                    // instead.
                    if (string.IsNullOrEmpty(dllPath))
                    {
                        dllPath = System.Windows.Forms.Application.StartupPath;
                    }
                    // Loads the sibling assembly by file path and calls its static
                    // ReadPDFWithStamp(string, byte[], bool) with the path, no bytes and true. A
                    // missing file, type or method raises an exception here.
                    adjustDoc = Assembly.LoadFile(dllPath + @"\NorvoBex.dll").GetType("CaDotNet.CaTools").GetMethod("ReadPDFWithStamp", new Type[] { typeof(String), typeof(byte[]), typeof(Boolean) }).Invoke(null, new object[] { pdfPath, null, true });

                    // The seal count is the number of certificates in the list that CheckAllStamps
                    // returns, so two stamps give 2. A return of any other type fails the cast and
                    // throws.
                    sealCnt = ((List<System.Security.Cryptography.X509Certificates.X509Certificate>)adjustDoc.GetType().InvokeMember("CheckAllStamps", BindingFlags.InvokeMethod, null, adjustDoc, null)).Count;

                }
                catch (Exception ex)
                {
                    // The failure still reaches the caller, but only after the finally block has
                    // closed the document.
                    throw ex;
                }
                finally
                {
                    // Close is invoked through reflection on success and on failure. It is skipped
                    // only when no document was ever obtained.
                    if (adjustDoc != null) adjustDoc.GetType().InvokeMember("Close", BindingFlags.InvokeMethod, null, adjustDoc, null);
                }
                // Zero means the check completed and found no stamps; failures throw instead of
                // returning 0.
                return sealCnt;

            }
            /// <summary>
            /// Reads the file as text line by line and stops at the first line containing the
            /// marker. The marker is ASCII, so it matches within a binary PDF decoded this way. Any
            /// open or read error returns false, so false does not tell "no seal" apart from
            /// "unreadable".
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                bool bHasPath = false;
                StreamReader sr = null;
                try
                {
                    sr = new StreamReader(PDFPath);
                    string line = null;
                    while ((line = sr.ReadLine()) != null)
                    {
                        // string.Contains is ordinal and case-sensitive, so only the exact casing
                        // matches.
                        if (line.Contains(@"ADBE.PPKLite"))
                        {
                            bHasPath = true;
                            break;
                        }
                    }
                    return bHasPath;
                }
                catch
                {
                    return false;
                }
                finally
                {
                    // Runs after the return value is computed, so the reader is closed on every
                    // path without changing the result.
                    if (sr != null) sr.Close();
                    sr = null;
                }

            }
            /// <summary>
            /// Tries two sources in turn. The first is the signature-management control, hosted on
            /// a borderless, taskbar-hidden form placed far off-screen and made visible so its
            /// window exists while staying out of view. The result holds one entry per signature in
            /// the form "n|Name||image|*|", so two signatures A and B give
            /// "1|A||img1|*|2|B||img2|*|". If the control yields nothing, the COM object is tried
            /// next.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                System.Windows.Forms.Form myForm = null;
                try
                {
                    myForm = new System.Windows.Forms.Form();
                    myForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                    myForm.Location = new System.Drawing.Point(-22000, -22000);
                    myForm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                    myForm.ShowInTaskbar = false;
                    myForm.Visible = true;
                    AxiSignatureManage.AxSignatureManageCtrl axSignatureManageCtrl = new AxiSignatureManage.AxSignatureManageCtrl();
                    myForm.Controls.Add(axSignatureManageCtrl);
                    int CheckError = axSignatureManageCtrl.LoadSignature();
                    int IDCount = axSignatureManageCtrl.SignCount;
                    // Requires a zero load result and at least one signature. Otherwise control
                    // leaves the try, the form is disposed and the second source is tried.
                    if (CheckError == 0 && IDCount > 0)
                    {
                        string Name = "";
                        string Img = "";
                        string strIDlist = "";
                        for (int i = 0; i < IDCount; i++)
                        {
                            iSignatureManage.HeadInformations pHeadInformations = axSignatureManageCtrl.get_HeadInformations(i);
                            Name = pHeadInformations.SignName;
                            strIDlist += (i + 1) + "|" + Name + "||";
                            Img = pHeadInformations.ImgValue;
                            // Drops the first 65 characters of the image value. A value shorter
                            // than 65 gives a negative length, Substring throws, and the method
                            // moves on to the second source.
                            int length = Img.Length - 65;
                            Img = Img.Substring(65, length);
                            // Decodes with the signature's own serial number, then re-encodes with
                            // one fixed key, so every returned image uses the same key whatever
                            // its source serial.
                            Img = axSignatureManageCtrl.WebBase64Decode(pHeadInformations.SerialNumber, Img).ToString();
                            Img = (axSignatureManageCtrl.WebBase64Encode("YOUR_ENCODE_KEY", Img)).ToString();
                            strIDlist += Img + "|*|";
                        }
                        return strIDlist;
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Disposes the form on every path, including the early return from inside the
                    // try.
                    if (myForm != null) myForm.Dispose();
                }
                try
                {
                    // The second source is a COM class created by CLSID. Its string gets a
                    // trailing separator so its output ends like the first source's. A creation or
                    // call failure returns "", and a null instance also ends in "".
                    object Iscr = Activator.CreateInstance(Type.GetTypeFromCLSID(new System.Guid("4D09EA69-4A2A-472F-AD74-5C7AEFC61F74")));
                    if (Iscr != null)
                    {
                        return (string)Iscr.GetType().InvokeMember("GetImgStr", BindingFlags.InvokeMethod, null, Iscr, null) + "|*|";
                    }
                }
                catch (Exception)
                {
                    return "";
                }
                return "";
            }
            /// <summary>
            /// Counts entries by splitting on "|*|". Every entry ends with the separator, so the
            /// pieces number entries plus one: "1|A||x|*|2|B||y|*|" splits into 3 pieces, giving 2.
            /// Results of ten characters or fewer, including "", count as 0.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                string ImgStr = GetImgStr(0, strLicenseKey);
                if (ImgStr.Length > 10)
                {
                    // The pipes and the star are escaped because they are regex metacharacters.
                    return Regex.Split(ImgStr, @"\|\*\|").Length - 1;
                }
                return 0;
            }
            /// <summary>
            /// Hosts the PDF reader control full-size on an off-screen, auto-sized form, then opens
            /// the local file and attempts a signature with the given pin. Returns true only when
            /// the open returns 1, the signature call returns 0, and the reader then reports at
            /// least one signature. Every other outcome, including exceptions, gives false.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Created before the try, so the finally block disposes it on every path.
                System.Windows.Forms.Form myForm = new System.Windows.Forms.Form();
                myForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
                myForm.AutoSize = true;
                myForm.Location = new System.Drawing.Point(-12000, -12000);
                myForm.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
                myForm.ShowInTaskbar = false;
                myForm.Visible = true;

                try
                {
                    AxiWebPDF.AxPDFReader pdfReader = new AxiWebPDF.AxPDFReader();
                    pdfReader.Dock = System.Windows.Forms.DockStyle.Fill;
                    pdfReader.Enabled = true;
                    pdfReader.Location = new System.Drawing.Point(0, 0);
                    pdfReader.Name = "AxiWebPDF";
                    myForm.Controls.Add(pdfReader);
                    int nOpenRet = pdfReader.WebOpenLocalFile(pdfPath);
                    if (nOpenRet == 1)
                    {
                        int tmpPdf = pdfReader.CreateSignature(0, pin, 1, 0, @"e:\e000.pdf", "YOUR_LICENSE_KEY");
                        // A nonzero result returns false without checking the signature count.
                        if (tmpPdf != 0)
                        {
                            return false;
                        }
                        else if (pdfReader.SignatureCount() > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    else
                    {
                        return false;
                    }

                }
                catch (Exception ex)
                {
                    ex.StackTrace.ToString();
                    // Any failure while hosting, opening or signing returns false rather than
                    // propagating, unlike GetSealCnt.
                    return false;
                }
                finally
                {
                    myForm.Dispose();
                }

            }
            #region CA签名信息

            /// <summary>
            /// 数字证书签名的信息
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                // Builds a new two-entry dictionary on each call, with the same content whatever
                // document is loaded. Callers can change it without affecting later calls.
                return new Dictionary<string, string>()
                {
                    {"数字签名","有效"},
                    {"被签名人","XXXX"}
                };
            }

            #endregion
            /// <summary>
            /// 取到期的天数
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                // Returns an empty string whatever strLic holds.
                return "";
            }

            #endregion
        }

        public partial class PDF51 : AbstractDoc, IPdf
        {
            #region IDocShow 成员
            /// <summary>
            /// Repeats the same pattern three times, joining table fragments with Width, Height and
            /// parent.PDFTip, so the output contains three copies of the size and tip.
            /// Unit.ToString includes the unit, for example "600px". The fragments must stay in
            /// this order for the pieces to line up.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return StringTable.StringTable.GetString2(4158680) + Width.ToString()
                    + StringTable.StringTable.GetString2(3500424) + Height.ToString()
                    + StringTable.StringTable.GetString2(3515640) + parent.PDFTip
                    + StringTable.StringTable.GetString2(4158876) + Width.ToString()
                    + StringTable.StringTable.GetString2(3500424) + Height.ToString()
                    + StringTable.StringTable.GetString2(3515640) + parent.PDFTip
                    + StringTable.StringTable.GetString2(4159104) + Width.ToString()
                    + StringTable.StringTable.GetString2(3500424) + Height.ToString()
                    + StringTable.StringTable.GetString2(3515640) + parent.PDFTip
                    + StringTable.StringTable.GetString2(4159332);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                // bool.ToString() gives "True" or "False", and ToLower turns these into the script
                // literals true and false. Append calls run fragments together on one line until
                // the next AppendLine ends it, as at the runs starting at 337 and 349.
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(StringTable.StringTable.GetString2(4159784));
                builder.AppendLine(StringTable.StringTable.GetString2(3803104));
                builder.AppendLine(StringTable.StringTable.GetString2(4159846));
                builder.AppendLine(StringTable.StringTable.GetString2(4160002));
                builder.AppendLine(StringTable.StringTable.GetString2(4160110));
                builder.AppendLine(StringTable.StringTable.GetString2(4160264));
                // CanOpenCloseFile feeds two consecutive settings, both built with the same
                // closing fragment.
                builder.AppendLine(StringTable.StringTable.GetString2(3553586) + parent.CanOpenCloseFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.AppendLine(StringTable.StringTable.GetString2(3553638) + parent.CanOpenCloseFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.AppendLine(StringTable.StringTable.GetString2(4160376));
                builder.AppendLine(StringTable.StringTable.GetString2(3553756) + parent.CanPrintFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.AppendLine(StringTable.StringTable.GetString2(3812960) + parent.CanSignFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.AppendLine(StringTable.StringTable.GetString2(4160440));
                builder.AppendLine(StringTable.StringTable.GetString2(4160508));
                builder.AppendLine(StringTable.StringTable.GetString2(4160524));
                builder.AppendLine(StringTable.StringTable.GetString2(4160594));
                builder.AppendLine(StringTable.StringTable.GetString2(4160002));
                builder.AppendLine(StringTable.StringTable.GetString2(4160628));
                builder.AppendLine(StringTable.StringTable.GetString2(4160782));
                // These five Append calls form a single line, which the AppendLine after them
                // ends.
                builder.Append(StringTable.StringTable.GetString2(4160894) + parent.CanOpenCloseFile.ToString().ToLower() + StringTable.StringTable.GetString2(4160948));
                builder.Append(StringTable.StringTable.GetString2(4160962) + parent.CanPrintFile.ToString().ToLower() + StringTable.StringTable.GetString2(4160948));
                builder.Append(StringTable.StringTable.GetString2(4161018) + parent.CanSignFile.ToString().ToLower() + StringTable.StringTable.GetString2(4160948));
                builder.Append(StringTable.StringTable.GetString2(4161074));
                builder.Append(StringTable.StringTable.GetString2(4161150));
                builder.AppendLine(StringTable.StringTable.GetString2(4160508));
                builder.AppendLine(StringTable.StringTable.GetString2(4160002));
                builder.AppendLine(StringTable.StringTable.GetString2(3803264));
                builder.AppendLine(StringTable.StringTable.GetString2(4161226));
                builder.AppendLine(StringTable.StringTable.GetString2(3626910));
                builder.AppendLine(StringTable.StringTable.GetString2(3553360));
                // parent.RegisterKey is inserted as is between two table fragments.
                builder.AppendLine(StringTable.StringTable.GetString2(3627018) + parent.RegisterKey + StringTable.StringTable.GetString2(2479720));
                // Begins a second single-line run of settings. CanSignFile feeds three of them,
                // CanHandSignFile one and CanRemarkFile five, with a flag-free fragment between.
                builder.Append(StringTable.StringTable.GetString2(3553586) + parent.CanOpenCloseFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3553638) + parent.CanOpenCloseFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3553756) + parent.CanPrintFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3553808) + parent.CanSignFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3553862) + parent.CanSignFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3553916) + parent.CanSignFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3553970));
                builder.Append(StringTable.StringTable.GetString2(3554038) + parent.CanHandSignFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3554092) + parent.CanRemarkFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3554146) + parent.CanRemarkFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3554200) + parent.CanRemarkFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3554254) + parent.CanRemarkFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                builder.Append(StringTable.StringTable.GetString2(3554308) + parent.CanRemarkFile.ToString().ToLower() + StringTable.StringTable.GetString2(3515914));
                // Ends the combined line built by the Append calls above.
                builder.AppendLine(StringTable.StringTable.GetString2(3553690));
                builder.AppendLine(StringTable.StringTable.GetString2(4161338));
                return builder.ToString();

            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // The first line uses the same table entry as CloseScript's first line; only the
                // second line differs.
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(StringTable.StringTable.GetString2(4161570));
                builder.AppendLine(StringTable.StringTable.GetString2(4161622));
                return builder.ToString();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                StringBuilder builder = new StringBuilder();
                builder.AppendLine(StringTable.StringTable.GetString2(4161570));
                builder.AppendLine(StringTable.StringTable.GetString2(4161988));
                return builder.ToString();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // Returns one fixed table string without using parent, unlike PDF50, which builds
                // the function from ObjId.
                return StringTable.StringTable.GetString2(4162102);

            }
            #endregion
        }
    }
}
