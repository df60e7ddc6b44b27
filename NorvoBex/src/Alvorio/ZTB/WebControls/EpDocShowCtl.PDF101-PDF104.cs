/*
 * Nested PDF viewer variants PDF101 to PDF104, each an AbstractDoc that also implements IPdf,
 * build HTML and JavaScript text as plain strings. Most of that text comes from string-table
 * entries fetched by number, mixed with settings from the parent EpDocShowCtl such as ObjId, ID,
 * PDFTip and the Can*File permission flags. Each variant returns text rather than writing it, so
 * the caller decides where the markup and scripts go. PDF102 and PDF103 flatten their init scripts
 * and swap in the object id, while their handler scripts stay multi-line and get parent.ID as a
 * prefix.
 */
using log4net;
using SealServiceClientLib;
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Configuration;
using System.Linq;
using System.Data.Common;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Windows.Forms;
using Alvorio.ZTB.WebControls;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        #region PDF101
        /// <summary>
        /// 不含PDF操作
        /// </summary>
        public partial class PDF101 : AbstractDoc , IPdf
        {
            /// <summary>
            /// Ignores both arguments and returns the same stored string every time.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return StringTable.StringTable.GetString2(81660);
            }

            /// <summary>
            /// Builds a new dictionary on each call, with CertFrom read from the string table and
            /// StrTime left empty.
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                return new Dictionary<string,string>() { 
                     {"CertFrom", StringTable.StringTable.GetString2(3625800)} //申请本次时间签名证书的CA
                    ,{"StrTime",""} //签名时间   
                };
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }
        #endregion
        #region PDF102
        /// <summary>
        /// Viewer variant that embeds a bare OBJECT element and configures it through script
        /// globals built from the parent's permission flags.
        /// </summary>
        public class PDF102 : AbstractDoc , IPdf
        {
            public bool IsH5 = false;

            private bool m_CA_PACK_MODE = false;
            private string ExtraScript = "";
            private string SealText = "";


            /// <summary>
            /// 创建js对象
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // For example, ObjId "1" with sizes 600px and 400px gives <OBJECT id=obj1
                // width="600px" height="400px" title="..." ></OBJECT>. PDFTip is placed between
                // the title quotes exactly as given.
                return "<OBJECT id=obj" + parent.ObjId
                    + " width=\"" + Width.ToString() + "\" height=\"" + Height.ToString() + "\""
                    + " title=\"" + parent.PDFTip + "\" "
                    + " ></OBJECT>";

            }

            /// <summary>
            /// 初始化Script（创建和初始化js对象）
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                // Statements are appended with no newlines between them, so the script is built as
                // one run of code.
                StringBuilder sb = new StringBuilder();
                // With signing allowed, the three password settings are written into oServerInfo
                // as string literals. Otherwise oServerInfo is declared with no value, so the name
                // exists either way.
                if (parent.CanSignFile)
                {
                    //取得PDF服务器安全选项
                    string ReadPSW = ConfigurationManager.AppSettings["PDFSecurityOpenPassword"];
                    string RemarkPSW = ConfigurationManager.AppSettings["PDFSecurityRemarkPassword"];
                    string SignPSW = ConfigurationManager.AppSettings["PDFSecuritySignPassword"];

                    sb.Append("var oServerInfo = new Object();");
                    sb.Append("oServerInfo.OpenCorrectPassW = \"" + ReadPSW + "\";"); //是否设置阅读密码，及密码是什么
                    sb.Append("oServerInfo.SignCorrectPassW = \"" + SignPSW + "\";"); //是否数字签名限制，及密码是什么
                    sb.Append("oServerInfo.RemarkCorrectPassW = \"" + RemarkPSW + "\";"); //是否批注限制，及密码是什么           
                    sb.Append(StringTable.StringTable.GetString2(4449294));
                    // The read password is also placed between two stored fragments.
                    sb.Append(StringTable.StringTable.GetString2(4449480) + ReadPSW + StringTable.StringTable.GetString2(4449648));
                }
                else
                {
                    sb.Append("var oServerInfo;");
                }

                sb.Append("var oFileInfo = new Object();");
                sb.Append(StringTable.StringTable.GetString2(4252744));
                // Writes the lowercase JavaScript literals true and false, which bool.ToString
                // would not produce ("True"/"False").
                sb.Append(string.Format("oFileInfo.ReadEnable = {0};   ", (!parent.CanOpenCloseFile) ? "false" : "true"));
                sb.Append(string.Format("oFileInfo.PrintEnable = {0};  ", (!parent.CanPrintFile) ? "false" : "true"));

                sb.Append("var oCurrentUserInfo = new Object();");
                // Review mode is always off in this variant, whatever the parent's flags are.
                sb.Append("oCurrentUserInfo.IsReview = false;  ");
                if (!parent.CanRemarkFile)
                {
                    sb.Append("oCurrentUserInfo.IsRemark = false;");
                }
                else
                {
                    sb.Append("oCurrentUserInfo.IsRemark = true;");
                }
                sb.Append("var oFunction = new Object();");

                // Turns each newline into a backslash followed by n, so the result is a single
                // line, and swaps the {$Object_ID$} placeholder for parent.ObjId.
                return sb.ToString().Replace("\n", "\\n").Replace("{$Object_ID$}", parent.ObjId);
            }

            /// <summary>
            /// 事件响应方法名称编号
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                // Each of the 26 numbers picks a stored handler fragment. Each fragment gets
                // parent.ID as a prefix and goes on its own line, in array order.
                int[] handlerScriptIds = new int[] {
                    4253996, 4254154, 4254396, 4254658, 4449664, 4450490, 4256612,
                    4256774, 4256954, 4257140, 4258044, 4258212, 4258412, 4258556,
                    4258734, 4258920, 4259086, 3514862, 4259252, 4260676, 4260826,
                    4261004, 4261878, 3515220, 4262716, 4263518
                };

                StringBuilder sb = new StringBuilder();
                foreach (int scriptId in handlerScriptIds)
                {
                    sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(scriptId));
                }
                // These two trailing fragments are added without the parent.ID prefix.
                sb.AppendLine(StringTable.StringTable.GetString2(4264162));
                sb.AppendLine(StringTable.StringTable.GetString2(4265154));
                return sb.ToString();

            }

            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(4266464);
            }

            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(4266866);
            }


            public string SignEvent(EpDocShowCtl parent)
            {
                // ObjId is placed three times, between four stored fragments.
                return StringTable.StringTable.GetString2(3521588) + parent.ObjId
                    + StringTable.StringTable.GetString2(3521664) + parent.ObjId
                    + StringTable.StringTable.GetString2(3701106) + parent.ObjId
                    + StringTable.StringTable.GetString2(4266920);
            }

            /// <summary>
            /// Returns a new, empty builder on each call.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                return new StringBuilder();
            }

            /// <summary>
            /// Reports one image whatever the license key is.
            /// </summary>
            public int GetImgCnt(string strLicenseKey)
            {
                return 1;
            }

            /// <summary>
            /// Returns true without looking at the path, PIN or license key.
            /// </summary>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                return true;
            }

            public Dictionary<string, string> T_PDFSignInfo()
            {

                // Here CertFrom is a fixed English literal rather than a string-table entry.
                return new Dictionary<string, string>() { 
                     {"CertFrom","Certifying Authority:Beijing Zhonglizhong Science and Technology Co.,LTD"} //申请本次时间签名证书的CA
                    ,{"StrTime",""} //签名时间   
                };
            }

            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }

        #endregion

        #region PDF103
        /// <summary>
        /// Viewer variant whose embed markup and handlers come entirely from stored fragments, with
        /// only size and permission flags mixed in.
        /// </summary>
        public class PDF103 : AbstractDoc , IPdf
        {
            public bool IsH5 = false;

            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // The markup depends only on Width and Height; parent is not read. Several of
                // these fragment numbers are reused by PDF104.
                return StringTable.StringTable.GetString2(4299742) + Width.ToString()
                    + StringTable.StringTable.GetString2(4299872) + Height.ToString()
                    + StringTable.StringTable.GetString2(4299892)
                    + StringTable.StringTable.GetString2(4451346)
                    + StringTable.StringTable.GetString2(4300268)
                    + StringTable.StringTable.GetString2(4301878)
                    + StringTable.StringTable.GetString2(4451724);

            }

            public override string InitScript(EpDocShowCtl parent)
            {                
                StringBuilder sb = new StringBuilder();
                // AppendLine ends each declaration with a newline, which the final Replace turns
                // into a literal \n.
                if (parent.CanPrintFile)
                {
                    sb.AppendLine("var blnIsPrint = true;");
                }
                else
                {
                    sb.AppendLine("var blnIsPrint = false;");
                }
                if (parent.CanSignFile)
                {
                    sb.AppendLine("var blnIsSign = true;");
                    // Only added when signing is allowed: usblist starts undefined and usbcount
                    // starts at 0.
                    sb.Append("var usblist,usbcount=0;");
                }
                else
                {
                    sb.AppendLine("var blnIsSign = false;");
                }
                // Same flattening and placeholder substitution as in PDF102.
                return sb.ToString().Replace("\n", "\\n").Replace("{$Object_ID$}", parent.ObjId);
            }

            public override string OpenScript()
            {
                // Opening is a single fixed function call, and CloseScript returns nothing for
                // this variant.
                return "DZQMOpenFile();";
                
            }

            public override string CloseScript()
            {
                return "";
            }

            public override string FunctionScript(EpDocShowCtl parent)
            {
                // 17 stored handler fragments, each with the parent.ID prefix. Two numbers,
                // 3514862 and 3515220, also appear in PDF102's list, and no unprefixed trailing
                // fragments follow.
                int[] handlerScriptIds = new int[] {
                    4424990, 4453250, 4305044, 4454476, 4305696, 4425304,
                    4425408, 4425508, 3514862, 4425622, 4307654, 4307972,
                    4425716, 4308542, 4308636, 4425846, 3515220
                };

                StringBuilder sb = new StringBuilder();
                foreach (int scriptId in handlerScriptIds)
                {
                    sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(scriptId));
                }

                return sb.ToString();
            }

            public string SignEvent(EpDocShowCtl parent)
            {
                // Starts with the same fragment as PDF102's SignEvent but places ObjId only twice,
                // between three fragments.
                return StringTable.StringTable.GetString2(3521588) + parent.ObjId
                    + StringTable.StringTable.GetString2(3628338) + parent.ObjId
                    + StringTable.StringTable.GetString2(3805356);
            }
        }
        #endregion

        #region PDF104
        public partial class PDF104 : AbstractDoc,IPdf
        {
            public bool IsH5 = false;
            private string DocumentTitle;

            /// <summary>
            /// Shares the middle size and body fragments with PDF103 but uses different opening and
            /// closing fragments and leaves out 4451346.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                return StringTable.StringTable.GetString2(4454568) + Width.ToString()
                    + StringTable.StringTable.GetString2(4299872) + Height.ToString()
                    + StringTable.StringTable.GetString2(4299892)
                    + StringTable.StringTable.GetString2(4300268)
                    + StringTable.StringTable.GetString2(4301878)
                    + StringTable.StringTable.GetString2(4454694);

            }
        }
        #endregion
    }
}
