/*
 * Each nested class here produces the HTML and JavaScript text that EpDocShowCtl writes out to
 * host a PDF viewer: markup for the embedded object, start-up statements, helper script, and the
 * names of its open, close and sign handlers. Most fragments come from StringTable entries joined
 * with parent.ID or parent.ObjId, so a page holding several controls gets separate identifiers for
 * each one. The IPdf members are answered locally with fixed values, an empty string or
 * NotSupportedException, except PDF87.GetSealCnt. That method asks a COM component for the seal
 * count.
 */
#define UNICODE
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;
using System.Web.UI.Design;
using log4net;
using System.Runtime.InteropServices;
using System.Security.Cryptography;


using System.ComponentModel.Design;
using System.Xml.Serialization;
using BCDataLib;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Configuration;
using EpSignature;
using System.Web.Configuration;
using log4net.Config;
using System.Data;
using Newtonsoft.Json;

namespace Alvorio.ZTB.WebControls
{
    public partial class EpDocShowCtl : WebControl
    {
        #region PDF86
        public partial class PDF86 : AbstractDoc, IPdf
        {
            /// <summary>
            /// The builder never receives text, so both Replace calls run on an empty string and
            /// the method always returns an empty string.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder() ;
                return sb.ToString().Replace("../w", "").Replace("../w", "");
            }

            /// <summary>
            /// Returns the fixed name "OpenFile". PDF88 returns "DocOpen" and PDF87 reads its name
            /// from the string table.
            /// </summary>
            public override string OpenScript()
            {
                return "OpenFile";
            }

            public override string CloseScript()
            {
                return "CloseFile";
            }
            /// <summary>
            /// Joins "call__", the object id, a table string, the object id again and another table
            /// string, so both id slots name the same embedded object.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return "call__" + parent.ObjId + StringTable.StringTable.GetString2(3628338) + parent.ObjId + StringTable.StringTable.GetString2(4180240);
            }
            /// <summary>
            /// Every emitted JavaScript global starts with parent.ID, so two controls on one page,
            /// such as "c1" and "c2", get separate c1_PDFDoc and c2_PDFDoc arrays instead of
            /// sharing state.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                sb.AppendLine(parent.ID + "_PDFTdoc = new Array();");
                sb.AppendLine(parent.ID + "_PDFDoc = new Array();");
                sb.AppendLine(parent.ID + "_PDFDocCount = 0;");
                sb.AppendLine(parent.ID + "_DocObj = null;");
                sb.AppendLine(parent.ID + "_DocObjECert = null;");
                sb.AppendLine(parent.ID + @"_gdAppIndex=0;");
                sb.AppendLine(parent.ID + @"_SaveFilePath='';");
                sb.AppendLine(parent.ID + @"_DocSeal=[];");
                // These three statements have no semicolon. AppendLine's line break lets
                // JavaScript's automatic semicolon insertion end each one.
                sb.AppendLine(parent.ID + @"_VideoSign = []");
                sb.AppendLine(parent.ID + @"_VideoOwner = []");
                sb.AppendLine(parent.ID + @"_AddSigArry = []");
                sb.AppendLine(parent.ID + @"_nclientName = '';");
                sb.AppendLine(parent.ID + @"_nclientID = '';");
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(3514862));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4411592));
                // When the setting is present, its first two '@'-separated parts, joined by a
                // table string, overwrite the empty _nclientName and _nclientID assigned above,
                // because the later assignment runs last in the script. For "abc@def", both get
                // 'abc', then the separator, then 'def'. A value without '@' makes Split return
                // one element, and [1] throws IndexOutOfRangeException.
                string sealExpireTimeCheck = ConfigurationManager.AppSettings["sealExpireTimeCheck"];
                if (!string.IsNullOrEmpty(sealExpireTimeCheck))
                {
                    sb.AppendLine(parent.ID + @"_nclientName = '" + sealExpireTimeCheck.Split('@')[0] + StringTable.StringTable.GetString2(1033536) + sealExpireTimeCheck.Split('@')[1] + @"';");
                    sb.AppendLine(parent.ID + @"_nclientID = '" + sealExpireTimeCheck.Split('@')[0] + StringTable.StringTable.GetString2(1033536) + sealExpireTimeCheck.Split('@')[1] + @"';");
                }
                return sb.ToString();
            }

            /// <summary>
            /// Returns a new, empty builder on every call.
            /// </summary>
            public StringBuilder CreateJSObject()
            {
                StringBuilder sb = new StringBuilder();
                return sb;
            }

            /// <summary>
            /// Throws NotSupportedException for any path. Callers needing a count must use a class
            /// such as PDF87.
            /// </summary>
            public int GetSealCnt(string pdfPath)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Returns false for any path.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                return false;
            }

            /// <summary>
            /// Returns an empty string whatever the index or key.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "";
            }

            /// <summary>
            /// Throws NotSupportedException for any key.
            /// </summary>
            public int GetImgCnt(string strLicenseKey)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// 签名验证
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey"></param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Returns true on every call. None of the three arguments is read.
                return true;
            }
            /// <summary>
            /// Builds a new dictionary on each call, so a caller that changes it does not affect
            /// later calls. Only the action_name value differs from PDF87.
            /// </summary>
            public Dictionary<string, string> T_PDFSignInfo()
            {
                return new Dictionary<string, string>()
                {
                    { "action_name", "SYJS_Primary_A1_Verify1112" },
                    { "手写签批数字", "" }
                };
            }
            /// <summary>
            /// Returns an empty string for any license string.
            /// </summary>
            public string GetQZEndTime(string strLic)
            {
                return "";
            }
        }
        #endregion

        #region PDF87
        /// <summary>
        /// Embeds the viewer through an OBJECT element built from table strings, and is the one
        /// class here that asks a COM component for the seal count.
        /// </summary>
        public class PDF87 : AbstractDoc, IPdf
        {
            /// <summary>
            /// Puts the object id, Width, Height (Unit.ToString, e.g. "600px") and parent.PDFTip
            /// between table fragments, then appends a class-code string made of two further table
            /// entries.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                string strClassCode = StringTable.StringTable.GetString2(4189038);
                strClassCode += StringTable.StringTable.GetString2(4189184);
                return "<OBJECT id=" + parent.ObjId + StringTable.StringTable.GetString2(4189324) + Width.ToString() + StringTable.StringTable.GetString2(3500424) + Height.ToString() + StringTable.StringTable.GetString2(3515640) + parent.PDFTip + StringTable.StringTable.GetString2(4189452) + strClassCode;
            }
            private string cachedText = "";
            /// <summary>
            /// Every emitted statement starts with ';'. This ends whatever script comes before it,
            /// so the visibility toggles cannot merge with a preceding expression.
            /// </summary>
            public override  string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                // 定位盖章数据
                if(!string.IsNullOrEmpty(parent.BZTCodeParam))
                {
                    Dictionary<string, string> dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(parent.BZTCodeParam);
                    string findStr = dic["findStr"];
                    string offsetX = dic["offsetX"];
                    string offsetY = dic["offsetY"];
                    string sealName = dic["sealName"].ToLower().Contains("cms") ? "spk_zzd" : "spk_dzyz";
                    string sealCode = dic.ContainsKey("sealCode") ? dic["sealCode"] : "";
                    // The positioning call is emitted only when sealCode is present. Its quoted
                    // arguments go in the order offsetY, sealCode, findStr, offsetX, sealName,
                    // which differs from the order they are read.
                    if(dic.ContainsKey ("sealCode"))
                    sb.Append(StringTable.StringTable.GetString2(4189588) + offsetY + @"','" + sealCode + @"','" + findStr + @"','" + offsetX + @"','" + sealName + StringTable.StringTable.GetString2(2479720));
                }
                // Appended whether or not the positioning call was written.
                sb.Append(@";");
                // CanOpenCloseFile shows or hides _nowXbase64ecm and _openxml together.
                if (parent.CanOpenCloseFile)
                {
                    sb.Append(@";_nowXbase64ecm.Visible = true;");
                    sb.Append(@";_openxml.Visible=true;");
                }
                else
                {
                    sb.Append(@";_openxml.Visible=false;");
                    sb.Append(@";_nowXbase64ecm.Visible=false;");
                }
                // CanSignFile shows or hides the four signing items together: _addseale,
                // _nowqianming, _xbase64ecm and _keyid.
                if (parent.CanSignFile)
                {
                    sb.Append(@";_addseale.Visible = true;");
                    sb.Append(@";_nowqianming.Visible = true;");
                    sb.Append(@";_xbase64ecm.Visible=true;");
                    sb.Append(@";_keyid.Visible = true;");
                }
                else
                {
                    sb.Append(@";_addseale.Visible = false;");
                    sb.Append(@";_nowqianming.Visible = false;");
                    sb.Append(@";_xbase64ecm.Visible=false;");
                    sb.Append(@";_keyid.Visible = false;");
                }
                // CanPrintFile alone controls printPdf.
                if (parent.CanPrintFile)
                {
                    sb.Append(@";printPdf.Visible=true;");
                }
                else
                {
                    sb.Append(@";printPdf.Visible=false;");
                }
                return sb.ToString() ;
            }

            /// <summary>
            /// Emits the NowQianMing function and related helper script one line at a time. The
            /// append order is the statement order in the browser, so reordering or removing a line
            /// changes the generated function body. Lines prefixed with parent.ID belong to this
            /// control instance. The others are the same for every control.
            /// </summary>
            public override string FunctionScript(EpDocShowCtl parent)
            {
                #region
                StringBuilder sb = new StringBuilder();
                #region "公共方法"
                sb.AppendLine(@"function NowQianMing()");
                sb.AppendLine(@"{");
                sb.AppendLine(@"    if(_signatureDlgFirst)");
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4195308));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4412914));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4413088));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4195726));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4195882));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4413262));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4196476));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4187180));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4196756));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4196854));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4196996));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197078));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197202));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197360));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197522));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197668));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197748));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197888));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4197976));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4198130));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4198258));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4198394));
                sb.AppendLine(StringTable.StringTable.GetString2(4198672));
                sb.AppendLine(StringTable.StringTable.GetString2(4199020));
                sb.AppendLine(StringTable.StringTable.GetString2(4199518));
                sb.AppendLine(StringTable.StringTable.GetString2(4200026));
                sb.AppendLine(StringTable.StringTable.GetString2(4200552));
                sb.AppendLine(StringTable.StringTable.GetString2(4201082));
                sb.AppendLine(StringTable.StringTable.GetString2(4201516));
                sb.AppendLine(StringTable.StringTable.GetString2(4202056));
                sb.AppendLine(StringTable.StringTable.GetString2(4203212));
                sb.AppendLine(StringTable.StringTable.GetString2(4203838));
                sb.AppendLine(StringTable.StringTable.GetString2(4204718));
                sb.AppendLine(StringTable.StringTable.GetString2(4205068));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4205316));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4206242));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4206804));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4206978));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(3515220));
                sb.AppendLine(parent.ID + StringTable.StringTable.GetString2(4413680));
                #endregion
                #endregion
                return sb.ToString();
            }

            /// <summary>
            /// Both handler names come from the string table, unlike the literal names used by
            /// PDF86 and PDF88.
            /// </summary>
            public override string OpenScript()
            {
                return StringTable.StringTable.GetString2(4207148);
            }

            public override string CloseScript()
            {
                return StringTable.StringTable.GetString2(4207254);
            }
            /// <summary>
            /// Uses the same "call__" pattern as PDF86, with different table entries around the
            /// repeated object id.
            /// </summary>
            public string SignEvent(EpDocShowCtl parent)
            {
                return "call__" + parent.ObjId + StringTable.StringTable.GetString2(4207290) + parent.ObjId + StringTable.StringTable.GetString2(4207448);
            }

            public StringBuilder CreateJSObject()
            {
                StringBuilder sb = new StringBuilder();
                
                return sb;
            }

            /// <summary>
            /// Creates the COM class by CLSID and passes the path as Base64 of its UTF-8 bytes:
            /// "a.pdf" becomes "YS5wZGY=". The reply is called late-bound by name, then turned into
            /// text and parsed with Convert.ToInt32.
            /// </summary>
            public int GetSealCnt(string pdfPath)
            {
                Object sc1 = null;
                try
                {
                    sc1 = Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("58F8D6C0-32E5-4De9-A953-3D848262B07A")));
                    string piPath = Convert.ToBase64String(Encoding.UTF8.GetBytes(pdfPath));
                    return Convert.ToInt32(sc1.GetType().InvokeMember("GetSealCnt", BindingFlags.InvokeMethod, null, sc1, new object[] { piPath }).ToString());
                }
                catch (Exception e1)
                {
                    return 0;
                }
                finally
                {
                    sc1 = null;
                }
            }



            /// <summary>
            /// Returns false for any path. It does not use GetSealCnt.
            /// </summary>
            public bool HasSeal(string PDFPath)
            {
                return false;
            }

            /// <summary>
            /// Returns the same fixed text whatever the index or key.
            /// </summary>
            public string GetImgStr(int idx, string strLicenseKey)
            {
                return "王小明";
            }

            /// <summary>
            /// Throws NotSupportedException for any key.
            /// </summary>
            public int GetImgCnt(string strLicenseKey)
            {
                throw new NotSupportedException();
            }

            /// <summary>
            /// 签名验证
            /// </summary>
            /// <param name="pdfPath"></param>
            /// <param name="pin"></param>
            /// <param name="LicenseKey"></param>
            /// <returns></returns>
            public bool SignCheck(string pdfPath, string pin, string LicenseKey)
            {
                // Throws NotSupportedException for every input, unlike PDF86, which returns true.
                throw new NotSupportedException();
            }
            /// <summary>
            /// Builds a new dictionary on each call, with a different action_name value from PDF86.
            /// </summary>
            public Dictionary <string,string> T_PDFSignInfo()
            {
                return new Dictionary<string, string>()
                {
                    { "action_name", "SYJS_Primary_A1_Verify" },
                    { "手写签批数字", "" }
                };
            }
            /// <summary>
            /// Returns an empty string for any license string.
            /// </summary>
            public string GetQZEndTime(string strLic) => "";
        }
        #endregion

        #region PDF88
        public partial class PDF88 : AbstractDoc, IDocRenderer, IPdf
        {
            public bool IsHtml5 = false;
            /// <summary>
            /// ApplicationPath has its trailing '/' trimmed before "/ClientCab" is added, so a root
            /// application "/" gives "/ClientCab/DesignCtlJd.cab#version=1,0,0,0" and "/app" gives
            /// "/app/ClientCab/…". The #version suffix on an ActiveX codebase tells Internet
            /// Explorer which cab version to install. Only Width goes into the markup. The
            /// eclient.js script tag uses a relative URL, so it resolves against the current page's
            /// address.
            /// </summary>
            public override string CreateObjScript(EpDocShowCtl parent, Unit Width, Unit Height)
            {
                // IE用的ocx
                string path = HttpContext.Current.Request.ApplicationPath.TrimEnd('/') + @"/ClientCab/DesignCtlJd.cab#version=1,0,0,0";
                string strClassCode = StringTable.StringTable.GetString2(4299742) +
                    Width.ToString() + @"'" +
                    @"classid=""CLSID:55350A53-A7E3-43DB-A93F-2FF317FB991A"" 
codebase=""" + path+@""" ></OBJECT>" + @"<script language='JavaScript' src='Alvorio.ZTB.WebControls/OffLine/eclient.js' type='text/javascript' ></script>" + StringTable.StringTable.GetString2(4301878);
                return strClassCode;
            }

            /// <summary>
            /// As in PDF86, the builder stays empty, so the result is always an empty string.
            /// </summary>
            public override string InitScript(EpDocShowCtl parent)
            {
                StringBuilder sb = new StringBuilder();
                return sb.ToString().Replace("../w", "").Replace("../w", "");
            }

            /// <summary>
            /// Returns the fixed name "DocOpen", where PDF86 uses "OpenFile".
            /// </summary>
            public override string OpenScript()
            {
                return "DocOpen";
            }

            /// <summary>
            /// Returns "CloseFile", the same literal PDF86 returns.
            /// </summary>
            public override string CloseScript()
            {
                return "CloseFile";
            }
        } 
        #endregion
    }
}
