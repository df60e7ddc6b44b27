/*
 * Supplies the script text and PDF helpers for the PDF31 document kind of its parent EpDocShowCtl.
 * Nearly all output text is fetched from the string table by numeric key. The parent's permission
 * flags decide which init lines appear, and the parent's ID or ObjId is spliced into the function
 * and sign-event text. Other members read a PDF on disk looking for a marker line, or read a value
 * from a newly created AxHWNJPostil control and count the pieces it splits into.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        public partial class PDF31 : AbstractDoc, IPdf
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string InitScript(EpDocShowCtl parent)
            {
                // Only permissions the parent lacks add text, because each check is negated. A
                // parent allowed to open/close, print and sign therefore gets an empty string. A
                // parent denied all three gets seven lines.
                System.Text.StringBuilder script = new System.Text.StringBuilder();
                // A missing open/close permission contributes five lines, more than either of the
                // other two flags.
                if (!parent.CanOpenCloseFile)
                {
                    script.AppendLine(StringTable.StringTable.GetString2(3558774));
                    script.AppendLine(StringTable.StringTable.GetString2(3558818));
                    script.AppendLine(StringTable.StringTable.GetString2(3558862));
                    script.AppendLine(StringTable.StringTable.GetString2(3558906));
                    script.AppendLine(StringTable.StringTable.GetString2(3558950));
                }
                if (!parent.CanPrintFile)
                {
                    script.AppendLine(StringTable.StringTable.GetString2(3559380));
                }
                if (!parent.CanSignFile)
                {
                    script.AppendLine(StringTable.StringTable.GetString2(3559426));
                }
                return script.ToString();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // Takes no parent, so the open script is identical for every control instance.
                // CloseScript below behaves the same way.
                return StringTable.StringTable.GetString2(3559480);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(3559520);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // ObjId is inserted twice, between three fixed table strings. PDF32's SignEvent
                // uses the same opening key 3521588 with different later keys.
                return StringTable.StringTable.GetString2(3521588) + parent.ObjId + StringTable.StringTable.GetString2(3565064) + parent.ObjId + StringTable.StringTable.GetString2(3565264);
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder script = new StringBuilder();
                // Every entry starts with parent.ID followed by fixed table text, so only the ID
                // varies between controls. Entries come out in the order they are appended.
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3559946));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3560094));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3560266));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3556688));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3560758));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3561264));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3561770));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3561940));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3563378));
                // This entry uses Append, not AppendLine, so no line break follows it. The next
                // entry's parent.ID prefix continues on the same line.
                script.Append(parent.ID + StringTable.StringTable.GetString2(3563526));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3563806));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3563968));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3893646));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3564296));
                // The keys 3514862 and 3515220 are also the last two entries of PDF32's
                // FunctionScript.
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3514862));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3893796));
                script.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));
                return script.ToString();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public System.Text.StringBuilder CreateJSObject()
            {
                return new System.Text.StringBuilder();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                // Starts false, so a file read to its end without a matching line reports no seal.
                bool result = false;
                System.IO.StreamReader reader = null;
                try
                {
                    // The catch turns any failure opening or reading the path into false instead
                    // of an exception. Examples are a null path (ArgumentNullException) or a
                    // missing file.
                    reader = new System.IO.StreamReader(PDFPath);
                    string line;
                    // Reads the PDF as text with StreamReader's default encoding and stops at the
                    // first line containing the marker. A marker broken across a line break is not
                    // matched.
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Contains(StringTable.StringTable.GetString2(3565394)))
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
                    // The finally block runs after either return and closes the reader. The null
                    // check covers a constructor that threw before the assignment.
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    reader = null;
                }
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                // A fresh control is created on every call. It is initialized inside a
                // BeginInit/EndInit pair and added to a new Form before GetValueEx is queried. It
                // is disposed after the value is read.
                AxHWNJPOSTILLib.AxHWNJPostil axHWNJPostil = new AxHWNJPOSTILLib.AxHWNJPostil();
                ((System.ComponentModel.ISupportInitialize)axHWNJPostil).BeginInit();
                System.Windows.Forms.Form form = new System.Windows.Forms.Form();
                form.Controls.Add(axHWNJPostil);
                ((System.ComponentModel.ISupportInitialize)axHWNJPostil).EndInit();
                string result = axHWNJPostil.GetValueEx(StringTable.StringTable.GetString2(3565446), 0, StringTable.StringTable.GetString2(3565486), 0, "");
                axHWNJPostil.Dispose();
                return result;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public int GetImgCnt(string strLicenseKey)
            {
                // Uses GetImgStr with index 0. A null or empty result counts as zero images, so
                // the split below is skipped.
                string imgStr = GetImgStr(0, strLicenseKey);
                if (string.IsNullOrEmpty(imgStr))
                {
                    return 0;
                }
                // The count is the number of pieces Regex.Split yields around the table-supplied
                // pattern. Two matches give 3, a non-empty string with no match gives 1, and a
                // trailing separator adds an empty final piece that is still counted.
                return System.Text.RegularExpressions.Regex.Split(imgStr, StringTable.StringTable.GetString2(3522138)).Length;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public Dictionary<string, string> T_PDFSignInfo()
            {
                Dictionary<string, string> signInfo = new Dictionary<string, string>();
                // The single entry's value is these two table strings joined with no separator.
                // PDF32 maps the same key 3515498 to an empty string.
                string text = StringTable.StringTable.GetString2(3893936);
                string text2 = StringTable.StringTable.GetString2(3940976);
                signInfo.Add(StringTable.StringTable.GetString2(3515498), text + text2);
                return signInfo;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }
    }
}
