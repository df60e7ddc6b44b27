/*
 * Builds the page markup for a second ActiveX document viewer: CreateObjScript writes the object
 * tags, and InitScript writes the param tags that configure them. InitScript reads the parent
 * control's permission flags and an optional JSON string, BZTCodeParam, and turns them into fixed
 * param names with 1/0 values. Neither method keeps state between calls; each returns a fresh
 * string built only from the parent control passed in.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl
    {
        public partial class PDF58 : EpDocShowCtl.AbstractDoc, EpDocShowCtl.IPdf
        {
            string outputText = "";
            /// <summary>
            /// The viewer tag takes its id from parent.ObjId and its download location from
            /// parent.PDFTip; Width and Height go in unquoted.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                string strJS = string.Empty; 
                // A second object, ofdinit, is written right after the viewer object, so both load
                // together on the page.
                strJS += "<object id='ofdinit' classid='clsid:7186215B-EF3C-4E80-831D-33DE5CB87C73'> ";
                return "<OBJECT ID='" + parent.ObjId + "' width=" + Width + " height=" + Height + " " + "CLASSID='CLSID:24A7A38C-D7BF-49B3-9E28-04E451B74EE3' codebase='" + parent.PDFTip + "'></OBJECT>" + strJS;
            }
            /// <summary>
            /// Param tags are appended in a fixed order: the handler version first, if any, then
            /// the open/close, sign and print groups, with no enclosing element.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {

                System.Text.StringBuilder strJS = new System.Text.StringBuilder();
                // A null or empty BZTCodeParam skips the JSON block entirely, so no
                // BzWebHandlerVersion param is written.
                if (!string.IsNullOrEmpty(parent.BZTCodeParam))
                {
                    // BZTCodeParam must be a JSON object with ProjectNum, ProjectName, CompanyNum
                    // and uploadOrDown; if any of them is missing, a KeyNotFoundException is
                    // thrown.
                    Dictionary<string, string> aa = JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    string ProjectNum = aa["ProjectNum"];
                    string ProjectName = aa["ProjectName"];
                    string strData = aa["CompanyNum"];
                    // Any uploadOrDown value containing "download", in any letter case, sends
                    // "true".
                    string uploadOrDown = aa["uploadOrDown"].ToLower().Contains("download") ? "true" : "false";
                    string strVersion = "";
                    // Without a version key, the four required values are still read, but nothing
                    // is written for them.
                    if (aa.ContainsKey("version"))
                    {
                        strVersion = aa["version"];
                        // The fields are joined with pipes as company number, version, project
                        // number, project name, upload flag; for example, C1, 2, P9, Road and
                        // "Download" give 'C1|2|P9|Road|true'.
                        strJS.Append("<param name='BzWebHandlerVersion' value='" + strData + "|" + strVersion + "|" + ProjectNum + "|" + ProjectName + "|" + uploadOrDown + "'>");
                    }
                }
                // Opening and closing files, opening new files and showing stamps are turned on or
                // off together.
                if (parent.CanOpenCloseFile)
                {
                    strJS.Append("<param name='AS_CanOpenCloseFile' value='1'>");
                    strJS.Append("<param name='DS_CanOpenNewFile' value='1'>");
                    strJS.Append("<param name='DS_ShowStamp' value='1'>");
                }
                else
                {
                    strJS.Append("<param name='AS_CanOpenCloseFile' value='0'>");
                    strJS.Append("<param name='DS_CanOpenNewFile' value='0'>");
                    strJS.Append("<param name='DS_ShowStamp' value='0'>");
                }

                // SignInServerFlag is 0 whether or not signing is allowed; only the other three
                // sign params follow CanSignFile.
                if (parent.CanSignFile)
                {
                    strJS.Append("<param name='DS_CanSign' value='1'>");
                    strJS.Append("<param name='SignInServerFlag' value='0'>");
                    strJS.Append("<param name='AS_EnableSignMutex' value='1'>");
                    strJS.Append("<param name='DS_CanMarkSign' value='1''>");
                }
                else
                {
                    strJS.Append("<param name='DS_CanSign' value='0'>");
                    strJS.Append("<param name='SignInServerFlag' value='0'>");
                    strJS.Append("<param name='AS_EnableSignMutex' value='0'>");
                    strJS.Append("<param name='DS_CanMarkSign' value='0'>");
                }

                // Printing has its own flag, independent of the open/close and sign groups above.
                if (parent.CanPrintFile)
                {
                    strJS.Append("<param name='DS_CanPrint' value='1'>");
                }
                else
                {
                    strJS.Append("<param name='DS_CanPrint' value='0'>");
                }
                return strJS.ToString();
            }
        }

    }
}
