/*
 * Generates the client-side JavaScript that wires a page control to a global onlineDoc object, and
 * answers the seal-related IPdf queries for PDF files. FunctionScript, OpenScript and CloseScript
 * each return script text for the hosting EpDocShowCtl to put on the page. FunctionScript attaches
 * functions to the client object named by the parent's ID, and each of them forwards to an
 * onlineDoc method. HasSeal reads a PDF from disk and looks for a marker line, and T_PDFSignInfo
 * returns fixed provider details. The class holds no fields, so the methods can be called in any
 * order and on any instance.
 */
namespace Alvorio.ZTB.WebControls
{
    using System;
    using System.IO;
    using System.Collections.Generic;
    using System.Xml.Xsl;
    using System.Xml.XPath;
    using System.Text;
    using System.Runtime.CompilerServices;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Alvorio.ZTB.WebControls;
    using log4net;

    public partial class EpDocShowCtl
    {
        /// <summary>
        /// 泰豪金格
        /// </summary>
        public partial class PDF82 : AbstractDoc, IPdf
        {
            /// <summary>
            /// 功能块脚本
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Each AppendLine adds one JavaScript statement followed by a newline. For a
                // parent with ID "doc1", the first statement is "doc1.setDocHidScript =
                // function(hidId){ onlineDoc.setHidId(hidId); }", which attaches the function to
                // that control's client object.
                System.Text.StringBuilder builder = new System.Text.StringBuilder();

                builder.AppendLine(parent.ID + ".setDocHidScript = function(hidId){ onlineDoc.setHidId(hidId); }");
                builder.AppendLine(parent.ID + ".setDocShowScript = function(showId){ onlineDoc.setDocShowId(showId); }");
                builder.AppendLine(parent.ID + ".showScript = function(){ onlineDoc.showInitialize(); }");

                builder.AppendLine(parent.ID + ".openScript = function(){ onlineDoc.open();  }");
                // These three table strings are emitted verbatim without the parent ID in front,
                // so they stand as complete statements of their own.
                builder.AppendLine(StringTable.StringTable.GetString2(4355464));
                builder.AppendLine(StringTable.StringTable.GetString2(4356580));
                builder.AppendLine(StringTable.StringTable.GetString2(4168670));

                // Each table string here is appended straight after parent.ID with no separator,
                // so the entry has to supply everything that follows the ID in the statement.
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4402258));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4402420));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4360672));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4153738));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4360816));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4402576));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4403004));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4360958));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4361132));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4361288));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4361462));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4361600));
                builder.AppendLine(parent.ID + StringTable.StringTable.GetString2(4196756));

                // 关闭
                builder.AppendLine(parent.ID + ".closeScript = function(){ onlineDoc.close(); }");
                return builder.ToString();
            }

            /// <summary>
            /// 打开OFFICE
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string OpenScript()
            {
                // This defines openIframeScript, which calls onlineDoc.open(true). The openScript
                // defined in FunctionScript calls open() with no argument, so the two entry points
                // are not interchangeable.
                return "onlineDoc.openIframeScript = function(){onlineDoc.open(true);}";
            }

            /// <summary>
            /// 关闭OFFICE
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public override string CloseScript()
            {
                // The iframe close hook calls the same onlineDoc.close() as the closeScript
                // defined in FunctionScript.
                return "onlineDoc.closeIframeScript = function(){ onlineDoc.close(); }";
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string SignEvent(EpDocShowCtl parent)
            {
                // The parent's ObjId appears twice: once as the script's for attribute and once
                // inside the script body, between the two table strings. The parent's ID is not
                // used here.
                return "<script for=\"" + parent.ObjId + StringTable.StringTable.GetString2(4403834) + parent.ObjId + StringTable.StringTable.GetString2(4403976);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
			public System.Text.StringBuilder CreateJSObject()
			{
                // Each call returns a new, empty builder, and nothing is appended to it.
                return new System.Text.StringBuilder();
			}

            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetSealCnt(string pdfPath)
            {
                throw new Exception();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public bool HasSeal(string PDFPath)
            {
                // HasSeal decodes the file as text with StreamReader and returns true at the first
                // line that contains the marker, stopping the read there. Any exception, such as a
                // missing file, a null path or denied access, returns false. A false result can
                // therefore mean either that there is no marker or that the file could not be
                // read.
                bool sealFound = false;
                StreamReader reader = null;
                try
                {
                    reader = new StreamReader(PDFPath);
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Contains(StringTable.StringTable.GetString2(3521930)))
                        {
                            sealFound = true;
                            break;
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
                    // The finally block runs after both return statements. The null check covers
                    // the case where the StreamReader constructor threw before reader was
                    // assigned.
                    if (reader != null)
                    {
                        reader.Close();
                    }
                    reader = null;
                }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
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
                // A new dictionary is built on each call, so callers may change it freely. Its two
                // keys are fixed literals, so Add cannot hit a duplicate.
                Dictionary<string, string> Singinfo = new Dictionary<string, string>();
                Singinfo.Add("T_FREE_TEXT", "泰豪金格");
                Singinfo.Add("T_PROVIDER_CODE", StringTable.StringTable.GetString2(3522200));
                return Singinfo;
            }

            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetQZEndTime(string strLic)
            {
                return "";
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public PDF82()
            {
            }
        }
    }
}
